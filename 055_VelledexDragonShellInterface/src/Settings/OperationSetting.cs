/*
 * Abstract base holding an operation setting's name: derived constructors pass it in, and only
 * subclasses can reassign it.
 */
namespace Velledex.Dragon.Shell.Interface.Settings
{
    public abstract class OperationSetting : IOperationSetting // define a operation setting (name).
    {
        private string name;
        public string Name { get { return name; } protected set { name = value; } }

        protected OperationSetting(string name)
        {
            Name = name;
        }
    }
}
