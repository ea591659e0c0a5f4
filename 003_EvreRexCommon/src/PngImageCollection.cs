/*
 * Keeps an ordered list of PngImage objects that it owns and reports changes to them through one
 * PropertyChanged event. Adds and inserts pass through the CollectionBase hooks, which subscribe
 * to each new image's PropertyChanged event. Removes, clears and indexer replacements unsubscribe
 * the image that leaves and dispose it. A change inside any held image is raised again with its
 * property name prefixed by "PngImage.", and disposing the collection disposes every image still
 * in it.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace EvreRex.Common
{
    #region "PngImageCollection Class"

    public class PngImageCollection : CollectionBase, INotifyPropertyChanged, IDisposable
    {
        #region "Class Members"

        /// <summary>
        /// Guards Dispose(bool) so that calling Dispose more than once disposes the held images
        /// only once.
        /// </summary>
        private bool m_bDisposed;

        #endregion

        #region "Events"

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with this collection as the sender; while no listener is attached
        /// the call does nothing.
        /// </summary>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }

        #endregion

        #region "Constructors / Destructor"

        public PngImageCollection()
            : base()
        {
            m_bDisposed = false;
        }

        #endregion

        #region "Public Interface"

        public int Add(PngImage value)
        {
            // List.Add runs the CollectionBase hooks, so OnInsertComplete subscribes to the image;
            // the returned int is its zero-based position.
            return List.Add(value);
        }

        public int IndexOf(PngImage value)
        {
            return List.IndexOf(value);
        }

        public void Insert(int index, PngImage value)
        {
            List.Insert(index, value);
        }

        public bool Contains(PngImage value)
        {
            return List.Contains(value);
        }

        /// <summary>
        /// Typed access with an explicit bounds check: with three images, indexes 0 to 2 are valid,
        /// and 3 or -1 throws ArgumentOutOfRangeException.
        /// </summary>
        public PngImage this[int index]
        {
            get
            {
                if ((index >= 0) && (index < List.Count))
                    return (PngImage)List[index];
                else
                    throw new ArgumentOutOfRangeException();
            }
            set
            {
                if ((index >= 0) && (index < List.Count))
                {
                    // Replacing an item through List does not pass through OnInsertComplete or
                    // OnRemoveComplete, so this setter hooks and unhooks the event itself.
                    PngImage old = List[index] as PngImage;
                    List[index] = value;
                    // If the same instance is assigned again, its subscription is left as it is;
                    // otherwise the outgoing image is unhooked and disposed, because the
                    // collection owns it, and the incoming image is hooked.
                    if (!Object.ReferenceEquals(old, value))
                    {
                        if (old != null)
                        {
                            old.PropertyChanged -= new PropertyChangedEventHandler(OnPngImagePropertyChanged);
                            old.Dispose();
                        }
                        if (value != null)
                            value.PropertyChanged += new PropertyChangedEventHandler(OnPngImagePropertyChanged);
                    }
                }
                else
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion

        #region "Base Class Overrides"

        protected override void OnClear()
        {
            // Remove event handers in case we are subscribed to PngImage.PropertyChanged events
            foreach(Object pngImage in List)
            {
               // Each image is unhooked and disposed before the underlying list is emptied, so
               // Clear also releases every image.
               PngImage png = pngImage as PngImage;
               if(png != null)
               {
                 png.PropertyChanged -= new PropertyChangedEventHandler(OnPngImagePropertyChanged);
                 png.Dispose();
                 png = null;
               }
            }

            // Notify base class that collection is being cleared
            base.OnClear();
        }

        /// <summary>
        /// Raised once per Clear, after the list is empty, with the hook's name as the property
        /// name.
        /// </summary>
        protected override void OnClearComplete()
        {
            // Notify property changed listeners
            OnPropertyChanged(new PropertyChangedEventArgs("OnClearComplete"));
        }

        protected override void OnInsertComplete(int index, object value)
        {
            // Add and Insert both end here; listeners see "OnInsertComplete" only after the image
            // is in the list and hooked.
            PngImage png = value as PngImage;
            if (png != null)
            {
                // Listen for changes to the image's members
                png.PropertyChanged += new PropertyChangedEventHandler(OnPngImagePropertyChanged);

                // Notify property changed listeners
                OnPropertyChanged(new PropertyChangedEventArgs("OnInsertComplete"));
            }          
            base.OnInsertComplete(index, value);

        }

        protected override void OnRemoveComplete(int index, object value)
        {
          // Covers Remove and RemoveAt: a removed image is disposed, so an image should not be
          // used after it is taken out of the collection.
          PngImage png = value as PngImage;
          if(png != null)
          {
            // We're not going to listen for events anymore
            png.PropertyChanged -= new PropertyChangedEventHandler(OnPngImagePropertyChanged);
            png.Dispose();
            png = null;

            // Notify property changed listeners
            OnPropertyChanged(new PropertyChangedEventArgs("OnRemoveComplete"));
          }
          
          base.OnRemoveComplete(index, value);
        }

        #endregion

        #region "IDisposable Interface"

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With bDisposing false, which is the finalizer path, the images are left alone because
        /// they are managed objects that may already have been finalized; only an explicit Dispose
        /// disposes them.
        /// </summary>
        protected virtual void Dispose(bool bDisposing)
        {
            if (!m_bDisposed)
            {
                if (bDisposing)
                {
                    // Dispose of base class resource in PngImage
                    foreach (IDisposable disposable in this)
                    {
                        disposable.Dispose();
                    }
                }

                m_bDisposed = true;
            }
        }

        ~PngImageCollection()
        {
            Dispose(false);
        }

        #endregion

        #region "Private Methods"

        /// <summary>
        /// Raises a held image's change again from the collection: an image that reports property X
        /// becomes "PngImage.X", with the collection as the sender.
        /// </summary>
        private void OnPngImagePropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // Notify ancestors that a PngImage changed
            OnPropertyChanged(new PropertyChangedEventArgs("PngImage." + e.PropertyName));
        }

        #endregion
    }

    #endregion
}
