/*
 * Carries an activation key string together with the start date and integer duration it applies
 * from, all set through the constructor.
 */
using System;

namespace Velledex.InPlant.Common.DataTransferObjects
{
    public class ActivationKey
    {
        public ActivationKey(string key, DateTime startDate, int duration)
        {
            Key = key;
            StartDate = startDate;
            Duration = duration;
        }

        public string Key { get; set; }
        public DateTime StartDate { get; set; }
        public int Duration { get; set; }
    }
}
