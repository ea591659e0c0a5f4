/*
 * Describes one machine in eight string properties: name, model, serial and tag numbers, BIOS
 * version, processor, memory and disk drive. Each property reads and writes its own field directly
 * with no parsing, so every value stays as the text the caller supplied.
 */
using System;

namespace CommonLibraries.DataTransferObjects
{
    [Serializable]
    public class SystemAttribute
    {
        string _name;
        string _model;
        string _serialNumber;
        string _tagNumber;
        string _biosVersion;
        string _processor;
        /// <summary>
        /// Memory and disk drive are strings, not numbers, so units and format are not fixed, and
        /// comparing or adding them would first require parsing.
        /// </summary>
        string _memory;
        string _diskDrive;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Model
        {
            get { return _model; }
            set { _model = value; }
        }

        public string SerialNumber
        {
            get { return _serialNumber; }
            set { _serialNumber = value; }
        }

        public string TagNumber
        {
            get { return _tagNumber; }
            set { _tagNumber = value; }
        }

        public string BiosVersion
        {
            get { return _biosVersion; }
            set { _biosVersion = value; }
        }

        public string Processor
        {
            get { return _processor; }
            set { _processor = value; }
        }

        public string Memory
        {
            get { return _memory; }
            set { _memory = value; }
        }

        public string DiskDrive
        {
            get { return _diskDrive; }
            set { _diskDrive = value; }
        }
        /// <summary>
        /// Leaves all eight fields null, so any property that is never set stays null, including
        /// after serialization.
        /// </summary>
        public SystemAttribute() { }
    }
}
