namespace Velledex.Dragon.Common.UI.Interface
{
    /// <summary>
    /// Used in collections on touchable list choosers, can contain the modified 
    /// text from resources as well as a Boolean value to take the place of 
    /// the value integers used in desktop dragon 
    /// Added for use with TouchListChooser
    /// </summary>
    public class TouchListChooserItem
    {
        #region User Defined Variables
        string textValue;
        bool selected;
        #endregion

        #region Properties
        //Text to be displayed - resource string
        public string Text
        {
            get { return textValue; }
            set { textValue = value; }
        }
        //If this is the current value for this particular item
        public bool Selected
        {
            // Setting this never clears other items' flags, so one-selected-per-list is the
            // caller's job.
            get { return selected; }
            set { selected = value; }
        }
        #endregion

        #region Constructs
        /// <summary>
        /// Assigns through the properties, so setter logic also runs at construction. newText is
        /// stored as given, even if null or empty.
        /// </summary>
        public TouchListChooserItem(string newText, bool newSelected)
        {
            Text = newText;
            Selected = newSelected;
        }
        #endregion
    }
}
