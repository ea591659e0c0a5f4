/*
 * Keeps an ordered list of IGraphicsElement objects that it owns. On insert, the collection
 * subscribes to each element's Changed event. On removal, replacement or clearing, it unsubscribes
 * the element and disposes it if it implements IDisposable. Insertions, removals, clears and
 * element changes are reported through PropertyChanged, using the hook name or "IGraphicsElement"
 * as the property name. Draw paints the elements in list order with one shared offset.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EvreRex.Common.Drawing
{
    public class GraphicsElementCollection : System.Collections.CollectionBase, System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, e);
        }

        public GraphicsElementCollection()
        {
            m_bDisposed = false;
        }

        /// <summary>
        /// Returns the new element's index; OnInsertComplete then subscribes to it.
        /// </summary>
        public int Add(IGraphicsElement value)
        {
            return List.Add(value);
        }


        public int IndexOf(IGraphicsElement value)
        {
            return List.IndexOf(value);
        }

        public void Insert(int index, IGraphicsElement value)
        {
            List.Insert(index, value);
        }

        public bool Contains(IGraphicsElement value)
        {

            return List.Contains(value);
        }

        public IGraphicsElement this[int index]
        {
            get
            {
                // Negative or too-large indexes throw ArgumentOutOfRangeException before List is
                // touched.
                if ((index >= 0) && (index < List.Count))
                {
                    return (IGraphicsElement)List[index];
                }
                else
                {
                    throw new ArgumentOutOfRangeException();
                }
            }
            set
            {
                if ((index >= 0) && (index < List.Count))
                {
                    List[index] = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException();
                }
            }
        }

        #region IList members

        /// <summary>
        /// Runs before the list is emptied, so the elements can still be enumerated; each is
        /// unsubscribed and disposed, so callers must not keep using elements after Clear.
        /// </summary>
        protected override void OnClear()
        {
            foreach (object obj in this.List)
            {
                IGraphicsElement e = obj as IGraphicsElement;
                if (e != null)
                {
                    e.Changed -= new EventHandler(OnGraphicsElementChanged);
                    if (e is IDisposable)
                    {
                        (e as IDisposable).Dispose();
                    }
                }
            }
            base.OnClear();
        }

        protected override void OnClearComplete()
        {
            base.OnClear();

            OnPropertyChanged(new PropertyChangedEventArgs("OnClearComplete"));
        }

        protected override void OnInsertComplete(int index, object value)
        {
            IGraphicsElement e = value as IGraphicsElement;

            if (e != null)
            {
                e.Changed += new EventHandler(OnGraphicsElementChanged);
                OnPropertyChanged(new PropertyChangedEventArgs("OnInsertComplete"));
            }

            base.OnInsertComplete(index, value);
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            IGraphicsElement e = value as IGraphicsElement;

            // Null entries raise no event. A removed element is disposed, so moving it into
            // another collection would hand over a disposed object.
            if (e != null)
            {
                e.Changed -= new EventHandler(OnGraphicsElementChanged);
                if (e is IDisposable)
                {
                    (e as IDisposable).Dispose();
                }
                e = null;
                OnPropertyChanged(new PropertyChangedEventArgs("OnRemoveComplete"));
            }
            base.OnRemoveComplete(index, value);
        }

        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            // Replacing an item with a different reference counts as a removal followed by an
            // insertion: the old element is disposed and the new one subscribed. Assigning the
            // same reference does nothing.
            if (oldValue != newValue)
            {
                OnRemoveComplete(index, oldValue);
                OnInsertComplete(index, newValue);
            }
        }

        #endregion

        #region IDisposable Implementation

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool bDisposing)
        {
            // The flag turns repeated Dispose calls into no-ops. Only an explicit Dispose
            // (bDisposing true) touches the elements; the finalizer path skips them because they
            // may already be finalized.
            if (!m_bDisposed)
            {
                if (bDisposing)
                {
                    IDisposable coll;
                    System.Collections.IEnumerator ee = GetEnumerator();

                    try
                    {
                        while (ee.MoveNext())
                        {
                            coll = (IDisposable)ee.Current;
                            coll.Dispose();
                        }
                    }
                    finally
                    {
                        IDisposable disposableObject = ee as IDisposable;

                        if (null != disposableObject)
                            disposableObject.Dispose();

                    }

                }
                m_bDisposed = true;
            }
        }
        ~GraphicsElementCollection()
        {
            Dispose(false);
        }

        #endregion

        private bool m_bDisposed;

        /// <summary>
        /// Forwards any element's Changed event as a single collection-level PropertyChanged,
        /// without naming which element changed.
        /// </summary>
        private void OnGraphicsElementChanged(object sender, System.EventArgs e)
        {
            OnPropertyChanged(new PropertyChangedEventArgs("IGraphicsElement"));
        }

        public void Draw(Graphics gfx, Point parentOffset)
        {
            // Elements are drawn in list order, so later ones paint over earlier ones; each gets
            // the same parent offset.
            foreach (IGraphicsElement element in this)
                element.Draw(gfx, parentOffset);
        }
    }
}
