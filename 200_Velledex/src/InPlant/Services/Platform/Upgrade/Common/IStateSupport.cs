/*
 * Contract for a component whose State can be read, reloaded and watched for changes.
 */
using System;

namespace Velledex.InPlant.Services.Platform.Upgrade.Common
{
    public interface IStateSupport
    {
        event EventHandler StateChanged;
        State Current { get; }
        void Load(State state);
    }
}
