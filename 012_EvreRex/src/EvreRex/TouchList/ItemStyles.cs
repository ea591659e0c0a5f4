/*
 * Holds the ItemStyle objects of a list as a typed CollectionBase and reports changes through the
 * internal Changed event. The CollectionBase hooks subscribe to each style's PropertyChanged when
 * it enters the list and unsubscribe when it leaves. Style edits become ContentChanged, while
 * inserts, removals and clears get their own change types. Clearing, directly or through Dispose,
 * also disposes every style in the list.
 */
using System;
using System.ComponentModel;
using System.Collections;
using EvreRex.Common.Layout;
using System.Drawing;
namespace EvreRex.TouchList
{
    /// <summary>
    /// Strongly typed collection of ItemStyle.
    /// </summary>
    public class ItemStyles : System.Collections.CollectionBase, IDisposable
    {

        #region Events
        internal event RowItemChangedEventHandler Changed;
        #endregion
        
        #region Methods
        #region Constructors

        /// <summary>
        /// Initializes a new instance of <see cref="ItemStyles"/>
        /// </summary>
        public ItemStyles()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="ItemStyles"/>
        /// </summary>
        public ItemStyles(int capacity)
            : base(capacity)
        {
        }

        #endregion

        #region Indexer
        /// <summary>
        /// Indexer. Returns null if the index is out of range.
        /// </summary>
        public ItemStyle this[int index]
        {
            get
            {
                // An out-of-range read gives null instead of throwing; the setter has no such
                // check, so an invalid index there throws from the underlying list.
                if (index < 0 || index >= List.Count) return null;
                return List[index] as ItemStyle;
            }
            set
            {
                List[index] = value;
            }
        }
        #endregion

        #region Strongly-type Methods

        /// <summary>
        /// Goes through CollectionBase, so the insert hooks below run and Changed fires with
        /// RowItemInserted; CollectionBase's default validation rejects a null style.
        /// </summary>
        public int Add(ItemStyle anItem)
        {
            return List.Add(anItem);
        }

        public virtual bool Contains(ItemStyle anItem)
        {
            return List.Contains(anItem);
        }

        public virtual int IndexOf(ItemStyle anItem)
        {
            return List.IndexOf(anItem);
        }

        public virtual void Insert(int index, ItemStyle anItem)
        {
            List.Insert(index, anItem);
        }

        /// <summary>
        /// Removes only the first match and does not dispose the style, which stays with the
        /// caller.
        /// </summary>
        public virtual void Remove(ItemStyle anItem)
        {
            List.Remove(anItem);
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Runs before the list is emptied, while the styles are still in it: each one is unhooked
        /// and disposed, so a cleared collection takes its styles with it. A style stored twice is
        /// disposed twice.
        /// </summary>
        protected override void OnClear()
        {
            base.OnClear();
            foreach (object val in List)
            {
                ItemStyle anItem = val as ItemStyle;
                if (anItem != null)
                {
                    anItem.PropertyChanged -= new PropertyChangedEventHandler(item_PropertyChanged);
                    if (anItem != null)
                        anItem.Dispose();
                }
            }
        }

        protected override void OnClearComplete()
        {
            base.OnClearComplete();

            OnItemChanged(this, new ItemChangedEventArgs(ItemChangeType.AllRowItemsRemoved));
        }

        /// <summary>
        /// Replacing an entry through the indexer moves the subscription to the new style but
        /// raises no Changed event and does not dispose the old style.
        /// </summary>
        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            ItemStyle oldItem = oldValue as ItemStyle;
            if (oldItem != null)
                oldItem.PropertyChanged -= new PropertyChangedEventHandler(item_PropertyChanged);
            ItemStyle newItem = newValue as ItemStyle;
            if (newItem != null)
                newItem.PropertyChanged += new PropertyChangedEventHandler(item_PropertyChanged);

            base.OnSetComplete(index, oldValue, newValue);
        }

        /// <summary>
        /// Adding the same style twice subscribes it twice, so each of its property changes raises
        /// ContentChanged twice.
        /// </summary>
        protected override void OnInsertComplete(int index, object value)
        {
            ItemStyle anItem = value as ItemStyle;
            if (anItem != null)
                anItem.PropertyChanged += new PropertyChangedEventHandler(item_PropertyChanged);

            base.OnInsertComplete(index, value);

            OnItemChanged(this, new ItemChangedEventArgs(ItemChangeType.RowItemInserted));
        }

        /// <summary>
        /// The collection, not the edited style, is reported as the sender.
        /// </summary>
        private void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Changed != null) Changed(this, new ItemChangedEventArgs(ItemChangeType.ContentChanged));

        }

        protected override void OnRemoveComplete(int index, object value)
        {
            ItemStyle anItem = value as ItemStyle;
            if (anItem != null)
            {
                anItem.PropertyChanged -= new PropertyChangedEventHandler(item_PropertyChanged);
            }
            base.OnRemoveComplete(index, value);

            OnItemChanged(this, new ItemChangedEventArgs(ItemChangeType.OneRowItemRemoved));
        }

        private void OnItemChanged(object sender, ItemChangedEventArgs e)
        {
            if (Changed != null) Changed(sender, e);
        }

        #endregion

        #region Clone/Dispose
        private bool m_bDisposed = false;
        /// <summary>
        /// Disposes the object.
        /// </summary>
        protected virtual void Dispose(bool bDisposing)
        {
            if (!m_bDisposed)
            {
                if (bDisposing)
                {
                    // Clear goes through OnClear and OnClearComplete, so disposing the collection
                    // disposes all styles and raises AllRowItemsRemoved; the finalizer path skips
                    // this.
                    base.Clear();
                }

                m_bDisposed = true;
            }
        }

        /// <summary>
        /// Disposes the object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~ItemStyles()
        {
            Dispose(false);
        }

        #endregion

        /// <summary>
        /// Forwards to each style in list order; what actually changes is up to each style's own
        /// Scale and Resize.
        /// </summary>
        public void ScaleItems(SizeF scaleFactor)
        {
            foreach (ItemStyle item in List)
            {
                item.Scale(scaleFactor);
            }
        }

        public void ResizeItems(float dW, float dH)
        {
            foreach (ItemStyle item in List)
            {
                item.Resize(dW, dH);
            }
        }
        #endregion
    }
}
