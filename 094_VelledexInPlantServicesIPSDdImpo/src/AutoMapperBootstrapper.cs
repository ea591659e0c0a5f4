using System;
using System.Collections.Generic;
using AutoMapper;
using Velledex.Dragon.DevicePackageSupport.DevicePackageIM;

namespace Velledex.InPlant.Services.IPS.DdImportService
{
    /// <summary>
    /// Holds the maps of the static AutoMapper Mapper. A second Mapper.Initialize replaces the
    /// first, so every caller hands its maps to Initialize here, and each initialization holds the
    /// maps of all callers so far.
    /// </summary>
    public static class AutoMapperBootstrapper
    {
        private static readonly List<Action<IMapperConfigurationExpression>> Maps = new List<Action<IMapperConfigurationExpression>>();

        /// <summary>
        /// The maps the DD import needs: device package certificates and author information are
        /// copied between device package versions.
        /// </summary>
        public static void Bootstrap()
        {
            Initialize(cfg =>
            {
                cfg.CreateMap<DevicePackageCertificate, DevicePackageCertificate>();
                cfg.CreateMap<DevicePackageAuthorInfo, DevicePackageAuthorInfo>();
            });
        }

        /// <summary>
        /// Adds the given maps and initializes the Mapper with all maps added so far.
        /// </summary>
        public static void Initialize(Action<IMapperConfigurationExpression> maps)
        {
            lock (Maps)
            {
                Maps.Add(maps);
                Mapper.Reset();
                Mapper.Initialize(cfg => Maps.ForEach(map => map(cfg)));
            }
        }
    }
}
