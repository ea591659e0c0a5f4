/*
 * Wraps a settable platform id string, and Any hands out instances that carry a fixed sentinel id.
 */
namespace Velledex.InPlant.Services.IPS.ConnectionService.Common
{
    public class PlatformIdentifier
    {
        private const string AnyPlatform = "ANY_PLATFORM";

        public PlatformIdentifier()
        { }

        public PlatformIdentifier(string id)
        {
            this.Id = id;
        }

        public string Id { get; set; }

        /// <summary>
        /// Each read creates a new instance, so two Any results are distinct objects, and changing
        /// the Id of one leaves later results unchanged.
        /// </summary>
        public static PlatformIdentifier Any
        {
            get
            {
                return new PlatformIdentifier(AnyPlatform);
            }
        }
    }
}
