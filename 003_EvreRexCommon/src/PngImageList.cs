/*
 * Wraps a PngImageCollection in a Component so that a set of images can be held by a container,
 * and passes the collection's PropertyChanged events on to its own listeners unchanged. The
 * constructor creates a collection and subscribes to it. Replacing Images moves the subscription
 * to the new collection, and disposing the component disposes the collection and, through it, the
 * images.
 */
using System;
using System.ComponentModel;

namespace EvreRex.Common
{
    public class PngImageList : Component, INotifyPropertyChanged
    {
        #region "Class Members"

        private PngImageCollection m_Images;
        private bool m_bDisposed;

        #endregion

        #region "Events"

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }

        #endregion

        #region "Constructors / Destructor"

        public PngImageList()
            : base()
        {
            m_Images = new PngImageCollection();
            m_Images.PropertyChanged += new PropertyChangedEventHandler(OnPngImagePropertyChanged);
            m_bDisposed = false;
        }


        #endregion

        #region "Public Interface"

        public PngImageCollection Images
        {
            get 
            { 
                return m_Images; 
            }
            // The old collection is only unsubscribed, not disposed, so it and its images stay
            // alive for the caller.
            set
            {
                // If we're re-setting the images object, remove the event handler from 
                // the old one and reset the event handler on the new one
                if (m_Images != null)
                    m_Images.PropertyChanged -= new PropertyChangedEventHandler(OnPngImagePropertyChanged);
                
                m_Images = value;
                m_Images.PropertyChanged += new PropertyChangedEventHandler(OnPngImagePropertyChanged);
            }
        }

        #endregion

        #region "Base Class Overrides"

        /// <summary>
        /// Component cleanup runs first. Then, on an explicit dispose only, the collection is
        /// unhooked, disposed (which disposes its images) and dropped, so a second call finds null
        /// and skips this block.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Dispose of base class resource in PngImageCollection
            if (disposing && m_Images != null)
            {
                m_Images.PropertyChanged -= new PropertyChangedEventHandler(OnPngImagePropertyChanged);
                m_Images.Dispose();
                m_Images = null;
            }
        }

        #endregion

        #region "Private Methods"

        /// <summary>
        /// Passes the original sender and arguments through, so listeners see the collection as the
        /// sender and names such as "OnInsertComplete" or "PngImage.X", not this component.
        /// </summary>
        private void OnPngImagePropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // Notify ancestors that a PngImage changed (we are exposing its members too)
            if (PropertyChanged != null)
                PropertyChanged(sender, e);
        }

        #endregion
    }
}
