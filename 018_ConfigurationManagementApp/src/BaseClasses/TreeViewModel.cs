/*
 * Models one named node of a checkable tree: a display name, a tooltip, a parent root node and a
 * list of config child nodes, with checked and enabled state that raises change events. Setting
 * IsChecked stores the value through SetIsChecked, asks the parent root to re-evaluate its own
 * state, and then raises NodeCheckedStatus. InitializeItem must run after Children is filled so
 * that every child gets its parent link. CompareTo gives a natural sort by names, so numbered
 * labels order by numeric value.
 */
namespace ConfigurationManagementApp.BaseClasses
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Text;

    using ConfigurationManagementApp.Properties;

    using Velledex.Dragon.Application.FieldCommunicator.DeviceConfigToc;

    /// <summary>
    /// View model for a tree view item.
    /// </summary>
    public class TreeViewModel : TreeBaseViewModel, INotifyPropertyChanged, IComparable<TreeViewModel>
    {
        public MemoryType RootNodeMemoryType;
        public delegate void NodeCheckEventHandler(object sender);

        /// <summary>
        /// Nullable, so the checked state can also be null as well as true or false; it starts
        /// unchecked.
        /// </summary>
        bool? _isChecked = false;
        bool _isEnabled = true;
        

        /// <summary>
        /// Initializes a new instance of the <see cref="TreeViewModel"/> class.
        /// </summary>
        /// <param name="name">The label which is to be displayed for this treeview item.</param>
        public TreeViewModel(string name)
        {
            ToolTipText = null;
            Name = name;
            this.Children = new List<TreeConfigViewModel>();
        }
        public List<TreeConfigViewModel> Children { get; private set; }
        public TreeRootViewModel Parent { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        
        public event NodeCheckEventHandler NodeCheckedStatus;

        /// <summary>
        /// Copying is not needed here; handlers get this node as sender.
        /// </summary>
        protected virtual void OnNodeCheckedStatus()
        {
            if (NodeCheckedStatus != null)
            {
                NodeCheckedStatus(this);
            }
        }

        public string Name { get; private set; }
        public string ToolTipText { get; set; }
        public override bool? IsChecked
        {
            get { return _isChecked; }
            // NodeCheckedStatus is raised on every set, even when SetIsChecked ignored the value
            // because it was unchanged or the node is disabled.
            set
            {
                SetIsChecked(value, true);
                OnNodeCheckedStatus();
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { SetIsEnabled(value); }
        }

        public bool IsInitiallySelected { get; set; }

        public bool IsInitiallyExpanded
        {
            get { return false; }
        }

        /// <summary>
        /// Wires each child's Parent back to this node and then lets the child initialize itself,
        /// so it has to be called after Children is populated.
        /// </summary>
        public void InitializeItem()
        {
            foreach (TreeConfigViewModel htvm in this.Children)
            {
                htvm.Parent = this;
                htvm.InitializeItem();
            }
        }

        /// <summary>
        /// Splits both names into runs of digits and runs of non-digits and compares them pair by
        /// pair. Names that are equal up to the end of the shorter one sort the shorter first. A
        /// null name on either side makes the two compare equal.
        /// </summary>
        public int CompareTo(TreeViewModel other)
        {
            String thisName = this.Name;
            String otherName = other.Name;

            if (thisName == null || otherName == null)
            {
                return 0;
            }

            // Handle strings with numbers so that XXX2 will come before XXX10.
            int x1 = 0, x2 = 0;
            while (x1 < thisName.Length || x2 < otherName.Length)
            {
                if (x1 >= thisName.Length)
                {
                    return -1;
                }

                if (x2 >= otherName.Length)
                {
                    return 1;
                }

                char ch1 = thisName[x1];
                char ch2 = otherName[x2];

                StringBuilder sb1 = new StringBuilder();
                StringBuilder sb2 = new StringBuilder();
                // Collects the next run: its first character decides whether the run is numeric,
                // and it grows until a character of the other kind appears.
                while (x1 < thisName.Length && (0 == sb1.Length || IsChunk(ch1, sb1[0])))
                {
                    sb1.Append(ch1);
                    x1++;
                    if (x1 < thisName.Length)
                    {
                        ch1 = thisName[x1];
                    }
                }

                while (x2 < otherName.Length && (0 == sb2.Length || IsChunk(ch2, sb2[0])))
                {
                    sb2.Append(ch2);
                    x2++;
                    if (x2 < otherName.Length)
                    {
                        ch2 = otherName[x2];
                    }
                }

                int result = 0;
                if (Char.IsDigit(sb1[0]) && Char.IsDigit(sb2[0]))
                {
                    // Numeric runs drop leading zeros and then compare by length first, so "2"
                    // against "10" gives 1 < 2 and returns -1. "007" against "7" becomes "7"
                    // against "7", which is equal, so comparison moves on to the next run.
                    string num1 = sb1.ToString().TrimStart('0');
                    string num2 = sb2.ToString().TrimStart('0');

                    result = num1.Length != num2.Length
                        ? num1.Length.CompareTo(num2.Length)
                        : Math.Sign(string.CompareOrdinal(num1, num2));
                }
                else
                {
                    // Non-numeric runs, or a digit run against a letter run, compare ordinally and
                    // ignore case, so "abc" equals "ABC".
                    result = string.Compare(sb1.ToString(), sb2.ToString(), StringComparison.OrdinalIgnoreCase);
                }

                if (result != 0)
                {
                    return result;
                }
            }

            return 0;
        }

        /// <summary>
        /// Does nothing when the value is unchanged or the node is disabled. Otherwise it stores
        /// the value, optionally lets the parent root recompute its state, and then notifies
        /// listeners.
        /// </summary>
        public void SetIsChecked(bool? value, bool updateParent)
        {
            if (value == _isChecked)
            {
                return;
            }

            if (IsEnabled == false)
            {
                return;
            }

            _isChecked = value;
            if (updateParent && Parent != null)
            {
                Parent.VerifyCheckedState();
            }

            // Listeners receive the property name held in Resources.IsChecked.
            NotifyPropertyChanged(Resources.IsChecked);
        }

        void SetIsEnabled(bool value)
        {
            if (value == _isEnabled)
            {
                return;
            }

            _isEnabled = value;
            NotifyPropertyChanged(Resources.IsEnabled);
        }

        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        private enum ChunkType { AlphaNumeric, Numeric }
        /// <summary>
        /// Returns true when ch is the same kind as otherCh, the first character of the current
        /// run: both digits or both non-digits.
        /// </summary>
        private bool IsChunk(char ch, char otherCh)
        {
            ChunkType cType = ChunkType.AlphaNumeric;
            if (Char.IsDigit(otherCh))
            {
                cType = ChunkType.Numeric;
            }

            if ((cType == ChunkType.AlphaNumeric && Char.IsDigit(ch))
                || (cType == ChunkType.Numeric && !Char.IsDigit(ch)))
            {
                return false;
            }

            return true;
        }
        
    }
}
