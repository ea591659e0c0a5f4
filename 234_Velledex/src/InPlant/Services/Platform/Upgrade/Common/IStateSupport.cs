using System;
using System.Diagnostics.CodeAnalysis;

namespace Velledex.InPlant.Services.Platform.Upgrade.Common
{
    /// <summary>
    /// Describes the requirement of State Support interface.
    /// </summary>
    public interface IStateSupport
    {
        /// <summary>
        /// Occurs when the state has changed.
        /// </summary>
        event EventHandler StateChanged;

        /// <summary>
        /// Gets the current state.
        /// </summary>
        /// <value>The current state.</value>
        State Current { get; }

        /// <summary>
        /// Loads the specified state.
        /// </summary>
        /// <param name="state">The state.</param>
        void Load(State state);
    }
}
