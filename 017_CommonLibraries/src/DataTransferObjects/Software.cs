/*
 * Serializable snapshot of installed software: the operating system plus a list of applications.
 */
using System;
using System.Collections.Generic;


namespace CommonLibraries.DataTransferObjects
{
    [Serializable()]
    public class Software
    {
        public Os InstalledOs { get; set; }

        public List<Application> Applications { get; set; }
    }
}
