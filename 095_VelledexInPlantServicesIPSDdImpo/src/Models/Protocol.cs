/*
 * Two static protocol name strings, one for Foundation Fieldbus and one for HART.
 */
namespace Velledex.InPlant.Services.IPS.DdImportService.Models
{
    public static class Protocol
    {
        public static string FF = "FoundationFieldbus";
        public static string Hart = "HART";
    }
}
