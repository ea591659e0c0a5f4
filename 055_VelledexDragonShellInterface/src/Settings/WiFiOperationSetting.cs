/*
 * Holds a WiFi operation setting's active, locked and level values alongside the base name;
 * protected setters let only this class and its subclasses change them.
 */
using Velledex.Dragon.Scheduler.Periodic.Interface;

namespace Velledex.Dragon.Shell.Interface.Settings
{
    public class WiFiOperationSetting : OperationSetting, IWiFiOperationSetting
    {
        private bool active;
        private bool locked;
        private WiFiLevel level;

        public bool Active { get { return active; } protected set { active = value; } }
        public bool Locked { get { return locked; } protected set { locked = value; } }
        public WiFiLevel Level { get { return level; } protected set { level = value; } }

        /// <summary>
        /// Arguments come as active, name, locked, level; the name goes to the base constructor,
        /// which runs before the other three are assigned.
        /// </summary>
        public WiFiOperationSetting(bool active, string name, bool locked, WiFiLevel level) : base(name)
        {
            Active = active;
            Level = level;
            Locked = locked;
        }
    }
}
