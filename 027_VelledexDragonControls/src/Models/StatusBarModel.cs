/*
 * Abstract base for status bar models: subclasses set Label and implement Fill.
 */
using Velledex.Dragon.Controls.Interface;

namespace Velledex.Dragon.Controls.Models
{
    public abstract class StatusBarModel : IStatusBarModel
    {
        public string Label { get; protected set; }

        protected StatusBarModel()
        {

        }

        public abstract void Fill();
    }
}
