namespace Velledex.Dragon.IO
{
    using System.Collections.Generic;
    using System.Drawing;
    using Interface;

    public class EditType : IEditType
    {
        public string Name { get; set; }
        public Size Dimension { get; set; }
        public string Path { get; set; }
        public string PrimaryKb { get; set; }
        public List<string> Keyboards { get; set; }
    }
}
