/*
 * Schedules one check of the device's registration flag, five seconds after construction, run by a
 * System.Threading.Timer on a thread-pool thread. Both constructor arguments are required. Dispose
 * releases the timer, and disposing it before the five seconds pass cancels the pending check.
 */
using System;
using System.Threading;
using Velledex.Dragon.Licensing;
using Velledex.Dragon.Utility;

namespace Velledex.InPlant.Services.Platform.Upgrade
{
    public class ActivationChecker : IDisposable
    {
        private readonly IDeviceActivationStatus _deviceActivationStatus;
        private readonly IUserInteraction _userInteraction;
        private readonly Timer _timer;

        public ActivationChecker(IDeviceActivationStatus deviceActivationStatus, IUserInteraction userInteraction)
        {
            if (deviceActivationStatus == null)
            {
                throw new ArgumentNullException("deviceActivationStatus");
            }
            if (userInteraction == null)
            {
                throw new ArgumentNullException("userInteraction");
            }
            _deviceActivationStatus = deviceActivationStatus;
            _userInteraction = userInteraction;
            // A period of Timeout.Infinite makes the callback fire once. Holding the timer in a
            // field keeps it from being collected before it fires.
            _timer = new Timer(timerCallback, null, 5000, Timeout.Infinite);
        }

        private void timerCallback(object state)
        {
            _deviceActivationStatus.GetRegistrationFlag();
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}
