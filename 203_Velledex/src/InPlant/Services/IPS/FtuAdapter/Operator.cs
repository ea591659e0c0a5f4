/*
 * A plain, mutable data carrier for one operator, as returned in the adapter's operator list.
 */
namespace Velledex.InPlant.Services.IPS.FtuAdapter
{
    public class Operator
    {
        public string DisplayName { get; set; }
        public string Destination { get; set; }
        public string Id { get; set; }
        public string FilePath { get; set; }
    }
}
