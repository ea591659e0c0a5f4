/*
 * Root node of a check-box tree of TreeViewModel children; it keeps its own tri-state IsChecked in
 * step with them and raises change notifications. Checking the root pushes a definite true or
 * false down to every child and raises NodeCheckedStatusChanged. VerifyCheckedState works in the
 * other direction and sets the root to the children's common state, or to indeterminate.
 * InitializeItem links the children back to this root once Children has been filled. CompareTo
 * orders roots by Name in natural order, so digit runs compare by numeric value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using ConfigurationManagementApp.Properties;

namespace ConfigurationManagementApp.BaseClasses
{
    #region TreeRootViewModel Class

    public class TreeRootViewModel : TreeBaseViewModel, INotifyPropertyChanged, IComparable<TreeRootViewModel>
    {
        #region Private Memebers

        private bool? _isChecked = false;
        private bool _isEnabled = true;

        #endregion Private Memebers

        #region Constructors

        public TreeRootViewModel(string name)
        {
            Name = name;
            Children = new List<TreeViewModel>();
        }

        #endregion Constructors

        #region Properties

        public List<TreeViewModel> Children { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// The setter raises NodeCheckedStatusChanged on every call, even when SetIsChecked changes
        /// nothing because the value is equal or the node is disabled.
        /// </summary>
        public override bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                SetIsChecked(value, true);
                OnNodeCheckedStatusChanged();
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                SetIsEnabled(value);
            }
        }

        /// <summary>
        /// Gets or sets whether this is to be marked initially selected
        /// </summary>
        public bool IsInitiallySelected { get; set; }

        /// <summary>
        /// Gets whether this is to be marked initially expanded
        /// </summary>
        public bool IsInitiallyExpanded
        {
            get { return true; }
        }

        #endregion Properties

        #region Public Functions

        /// <summary>
        /// Assigns Parent to all the children & Calls InitializeItem for each child
        /// </summary>
        public void InitializeItem()
        {
            // Must run after Children is filled, since the constructor starts with an empty list;
            // each child gets this node as Parent before its own InitializeItem runs.
            foreach (TreeViewModel tree in Children)
            {
                tree.Parent = this;
                tree.InitializeItem();
            }
        }

        /// <summary>
        /// Names are split into alternating runs of digits and non-digits and compared run by run.
        /// For example, "Item2" against "Item10" gives equal "Item" runs, then "2" against "10"
        /// with lengths 1 and 2, so the result is -1. A null Name on either side counts as equal.
        /// </summary>
        public int CompareTo(TreeRootViewModel other)
        {
            string thisName = Name;
            string thatName = other.Name;

            if (thisName == null || thatName == null)
                return 0;

            int thisMarker = 0;
            int thatMarker = 0;

            while (thisMarker < thisName.Length || thatMarker < thatName.Length)
            {
                // When every run compared so far is equal and this name runs out first, it sorts
                // earlier, e.g. "Item" before "Item2".
                if (thisMarker >= thisName.Length)
                    return -1;
                if (thatMarker >= thatName.Length)
                    return 1;
                char thisCh = thisName[thisMarker];
                char thatCh = thatName[thatMarker];
                StringBuilder thisChunk = new StringBuilder();
                StringBuilder thatChunk = new StringBuilder();

                // A run keeps growing while each next character is of the same kind as the run's
                // first character, as IsChunk decides.
                while ((thisMarker < thisName.Length) && (thisChunk.Length == 0 || IsChunk(thisCh, thisChunk[0])))
                {
                    thisChunk.Append(thisCh);
                    thisMarker++;

                    if (thisMarker < thisName.Length)
                        thisCh = thisName[thisMarker];
                }

                while ((thatMarker < thatName.Length) && (thatChunk.Length == 0 || IsChunk(thatCh, thatChunk[0])))
                {
                    thatChunk.Append(thatCh);
                    thatMarker++;

                    if (thatMarker < thatName.Length)
                        thatCh = thatName[thatMarker];
                }

                int result = 0;
                if (char.IsDigit(thisChunk[0]) && char.IsDigit(thatChunk[0]))
                {
                    // "007" equals "7". Digit runs of any length compare by magnitude.
                    string thisNumericChunk = thisChunk.ToString().TrimStart('0');
                    string thatNumericChunk = thatChunk.ToString().TrimStart('0');

                    // With leading zeros dropped, a longer digit string is the larger number;
                    // equal lengths fall back to ordinal order, which matches numeric order for
                    // digits. An all-zero run becomes empty and ranks lowest.
                    result = thisNumericChunk.Length.CompareTo(thatNumericChunk.Length);

                    if (result == 0)
                        result = Math.Sign(String.CompareOrdinal(thisNumericChunk, thatNumericChunk));
                }
                else
                {
                    // Non-digit runs, and a digit run against a non-digit run, compare ordinally
                    // ignoring case, so "a" equals "A".
                    result = String.Compare(thisChunk.ToString(), thatChunk.ToString(), StringComparison.OrdinalIgnoreCase);
                }

                if (result != 0)
                    return result;
            }

            return 0;
        }

        /// <summary>
        /// This function loops through all the children and updates the 
        /// IsChecked property of this node
        /// </summary>
        public void VerifyCheckedState()
        {
            // With no children the state stays null, so the root becomes indeterminate. Children
            // that all share one value give that value, and any mismatch gives null.
            bool? state = null;
            for (int i = 0; i < Children.Count; ++i)
            {
                bool? current = Children[i].IsChecked;
                if (i == 0)
                {
                    state = current;
                }
                else if (state != current)
                {
                    state = null;
                    break;
                }
            }
            // updateChildren is false so the children's states read above are not overwritten;
            // NodeCheckedStatusChanged is not raised from here.
            SetIsChecked(state, false);
        }

        #endregion Public Functions

        #region Event Handlers

        /// <summary>
        /// Delegate for the event to check the ischecked status of the node
        /// </summary>
        /// <param name="sender"></param>
        public delegate void NodeCheckEventHandler(object sender);

        /// <summary>
        /// Event that informs that ischecked status of the node is changed
        /// </summary>
        public event NodeCheckEventHandler NodeCheckedStatusChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Event Handlers

        #region Protected Functions

        protected virtual void OnNodeCheckedStatusChanged()
        {
            if (NodeCheckedStatusChanged != null)
                NodeCheckedStatusChanged(this);
        }

        #endregion Protected Functions

        #region Private Functions

        /// <summary>
        /// Set the IsEnabled property to true/False
        /// </summary>
        /// <param name="value"></param>
        private void SetIsEnabled(bool value)
        {
            if (value == _isEnabled) return;
            _isEnabled = value;
            NotifyPropertyChanged(Resources.IsEnabled);
        }

        /// <summary>
        /// Sets the isChecked property of each child to true/false/indeterminate
        /// if their parent is clicked
        /// </summary>
        /// <param name="value"></param>
        /// <param name="updateChildren"></param>
        private void SetIsChecked(bool? value, bool updateChildren)
        {
            // A disabled node ignores every check change, including ones coming from
            // VerifyCheckedState.
            if (value == _isChecked || !IsEnabled)
                return;

            _isChecked = value;

            // Only a definite true or false is copied down; an indeterminate value changes the
            // root alone.
            if (updateChildren && _isChecked.HasValue)
                Children.ForEach(c => c.SetIsChecked(_isChecked, false));

            NotifyPropertyChanged(Resources.IsChecked);
        }

        void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        private bool IsChunk(char ch, char otherCh)
        {
            ChunkType chunkType = ChunkType.AlphaNumeric;

            // The kind of a run is set by its first character: a digit starts a numeric run and
            // anything else an alphanumeric run, and a character continues the run only if it is
            // of the same kind.
            if (char.IsDigit(otherCh))
                chunkType = ChunkType.Numeric;

            if ((chunkType == ChunkType.AlphaNumeric && char.IsDigit(ch)) ||
                 (chunkType == ChunkType.Numeric && !char.IsDigit(ch)))
            {
                return false;
            }

            return true;
        }

        #endregion Private Functions

        #region Enums

        private enum ChunkType {AlphaNumeric, Numeric};

        #endregion Enums
    }

    #endregion TreeRootViewModel Class
}
