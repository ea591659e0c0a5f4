/*
 * Forms a tree of stored values: each State holds string-keyed component values and string-keyed
 * child States, so nested parts can keep their data apart.
 */
using System.Collections.Generic;

namespace Velledex.InPlant.Services.Platform.Upgrade.Common
{
    public class State
    {
        private readonly Dictionary<string, object> _componentData;
        private readonly Dictionary<string, State> _substates;

        public State()
        {
            _componentData = new Dictionary<string, object>();
            _substates = new Dictionary<string, State>();
        }

        /// <summary>
        /// Returns the same dictionary each time, not a copy, so callers fill and read it directly;
        /// the readonly field keeps the reference itself fixed.
        /// </summary>
        public Dictionary<string, object> ComponentData
        {
            get { return _componentData; }
        }
        public Dictionary<string, State> Substates
        {
            get { return _substates; }
        }
    }
}
