/*
 * Carries the fields of a swappable module behind ISwappable as plain settable properties;
 * Applications stays null until a caller assigns a list.
 */
using System.Collections.Generic;
using Velledex.InPlant.Application.Fred.Common.Interfaces;

namespace Velledex.InPlant.Application.Fred.DataAccessServices.Test.Mocks
{
    public class DragonSwappable : ISwappable
    {
        public string SerialNumber { get; set; }
        public string ModuleType { get; set; }
        public string ModelName { get; set; }
        public string ModelRevision { get; set; }
        public List<IContent> Applications { get; set; }
    }
}
