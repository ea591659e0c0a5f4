using System;

namespace Velledex.Dragon.Security
{
    /// <summary>
    /// Something access is granted to, such as an application or a setting, named by its id.
    /// </summary>
    [Serializable]
    public class Resource
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public Resource()
        {
        }

        public Resource(Guid id, string name)
        {
            Id = id;
            Name = name;
        }

        public override string ToString()
        {
            return string.Format(Localization.ResourceDescription, Name, Id.ToString("B"));
        }
    }
}
