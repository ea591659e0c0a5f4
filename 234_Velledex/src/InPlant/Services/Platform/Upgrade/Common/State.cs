namespace Velledex.InPlant.Services.Platform.Upgrade.Common
{
    using System.Collections.Generic;

    /// <summary>
    /// A state class
    /// </summary>
    public class State
    {
        #region Fields

        private readonly Dictionary<string, object> _componentData;

        private readonly Dictionary<string, State> _substates;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public State()
        {
            _componentData = new Dictionary<string, object>();
            _substates = new Dictionary<string, State>();
        }

        /// <summary>
        /// Gets a dictionary which represents the data managed by the component
        /// </summary>
        public Dictionary<string, object> ComponentData
        {
            // The same dictionary instance is returned every time, so callers change the stored
            // state directly.
            get
            {
                return _componentData;
            }
        }

        /// <summary>
        /// Gets a dictionary which maps ids to substates
        /// </summary>
        public Dictionary<string, State> Substates
        {
            get
            {
                // Substates are keyed by an ID; adding a key that is already present throws, as
                // Dictionary does.
                return _substates;
            }
        }
    }
}
