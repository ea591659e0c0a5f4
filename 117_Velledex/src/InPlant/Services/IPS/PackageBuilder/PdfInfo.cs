namespace Velledex.InPlant.Services.IPS.PackageBuilder
{
    /// <summary>
    /// What PdfBuilder packs: one PDF file (Location) and its identity, written to OutputPath.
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
