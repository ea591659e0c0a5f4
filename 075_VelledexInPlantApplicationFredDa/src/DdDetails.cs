/*
 * Serializable data holder implementing IDdDetails with three string properties: protocol, device
 * model info and DdRevision.
 */
namespace Velledex.InPlant.Application.Fred.DataAccessServices
{
    using System;
    using Common.Interfaces;

    [Serializable]
    public class DdDetails : IDdDetails
    {
        public string Protocol { get; set; }

        public string DeviceModelInfo { get; set; }

        public string DdRevision { get; set; }
    }
}
