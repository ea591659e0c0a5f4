namespace Velledex.InPlant.Application.Fred.Common.Interfaces.Models
{
    /// <summary>
    /// A PDF document to be packed as a content package.
    /// </summary>
    public class PdfInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public string OutputPath { get; set; }
    }
}
