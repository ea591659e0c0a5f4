using System;

namespace Velledex.InPlant.Services.Platform.Upgrade.Common
{
    /// <summary>
    /// One key/value detail of a content manifest, such as IsCore or DdRevision.
    /// </summary>
    [Serializable]
    public class ContentDetail
    {
        public string Key { get; set; }

        public string Value { get; set; }

        public override string ToString()
        {
            return string.Format("{0}={1}", Key, Value);
        }
    }
}
