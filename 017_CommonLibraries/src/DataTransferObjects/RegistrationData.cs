/*
 * Gathers one registration record: timestamp, time zone and regional settings as raw strings, a
 * system identifier, nested SystemAttribute and Software objects, and a boolean flag. Every
 * accessor passes values straight to its field without validation, so the record holds exactly
 * what the caller assigned.
 */
using System;

namespace CommonLibraries.DataTransferObjects
{
    [Serializable]
    public class RegistrationData
    {
        string _timeStamp;
        string _timeZone;
        string _regionalSettings;
        string _systemId;
        /// <summary>
        /// The setter stores the caller's own SystemAttribute reference, not a copy, so later
        /// changes made through that reference also show up here.
        /// </summary>
        SystemAttribute _systemAttributes;
        Software _software;
        /// <summary>
        /// Defaults to false until set, so an unset record reads as not flagged.
        /// </summary>
        bool _registrationFlag;

        public string TimeStamp
        {
            get { return _timeStamp; }
            set { _timeStamp = value; }
        }

        public string TimeZone
        {
            get { return _timeZone; }
            set { _timeZone = value; }
        }

        public string RegionalSettings
        {
            get { return _regionalSettings; }
            set { _regionalSettings = value; }
        }

        public string SystemId
        {
            get { return _systemId; }
            set { _systemId = value; }
        }

        public SystemAttribute SystemAttributes
        {
            get { return _systemAttributes; }
            set { _systemAttributes = value; }
        }

        public Software Software
        {
            get { return _software; }
            set { _software = value; }
        }

        public bool RegistrationFlag
        {
            get { return _registrationFlag; }
            set { _registrationFlag = value; }
        }

        /// <summary>
        /// Leaves every string and object field null and the flag false until the caller fills them
        /// in.
        /// </summary>
        public RegistrationData() { }
    }
}
