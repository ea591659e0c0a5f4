/*
 * Passes content to a matching builder, using one PdfBuilder that is created with the instance and
 * reused for each call.
 */
using Velledex.InPlant.Common.DataTransferObjects.Types;

namespace Velledex.InPlant.Services.IPS.PackageBuilder
{
    public class PackageBuilder
    {
        private PdfBuilder _pdfbuilder;

        public PackageBuilder()
        {
            _pdfbuilder = new PdfBuilder();
        }

        /// <summary>
        /// Only PdfFiles is handled, and item must then be a PdfInfo or the cast throws; other
        /// types do nothing.
        /// </summary>
        public void CreatePackage(ContentType type, object item)
        {
            if (type == ContentType.PdfFiles)
            {
                _pdfbuilder.Create((PdfInfo)item);
            }
        }
    }
}
