/*
 * Serializable key/value string pair used as an application detail.
 */
using System;

namespace Velledex.InPlant.Common.DataTransferObjects
{
    [Serializable]
    public class ContentDetail
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
