/*
 * Serializable key/value entry with an extra detail string, used for content details.
 */
using System;

namespace Velledex.InPlant.Common.DataTransferObjects
{
    [Serializable]
    public class Data
    {
        public string Key { get; set; }

        public string Value { get; set; }

        public string Detail { get; set; }
    }
}
