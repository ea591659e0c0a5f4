using System;

namespace Velledex.Dragon.Security
{
    /// <summary>
    ///     Represents a security resource, the target of an authorization check.
    /// </summary>
    [Serializable]
    public class Resource
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public Resource()
        {
        }

        public Resource(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public override string ToString()
        {
            return string.Format(Localization.ResourceDescription, Name, Id);
        }
    }
}
