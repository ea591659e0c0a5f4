/*
 * A tree item holding text fixed at construction and a settable parent link. It never starts
 * expanded or selected, and InitializeItem does nothing.
 */
namespace ConfigurationManagementApp.BaseClasses
{
    public class TreeConfigViewModel
    {
        public string Info { get; private set; }

        public TreeViewModel Parent { get; set; }

        public bool IsInitiallyExpanded
        {
            get { return false; }
        }

        public bool IsInitiallySelected
        {
            get { return false; }
        }
        public TreeConfigViewModel(string info)
        {
            Info = info;
        }
        public void InitializeItem()
        { }
        
    }
}
