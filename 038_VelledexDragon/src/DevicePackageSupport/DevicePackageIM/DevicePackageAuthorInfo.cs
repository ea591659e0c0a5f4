namespace Velledex.Dragon.DevicePackageSupport.DevicePackageIM
{
    /// <summary>
    ///     Class DevicePackageAuthorInfo: who made the package, stored with its manifest.
    /// </summary>
    public class DevicePackageAuthorInfo
    {
        public string Author { get; set; }
        public string Company { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Country { get; set; }
        public string Telephone { get; set; }
        public string Email { get; set; }
    }
}
