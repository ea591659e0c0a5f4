/*
 * Draws a push button in a table cell from a PngImageList. One index selects the image shown
 * normally and another the image shown while the cell is pressed. A pressed index of -1 falls back
 * to the normal image. GetImageDestRect places the chosen image by Alignment or stretches it to
 * the bounds. The mouse-down, mouse-up and click handlers all return true, OnDrag returns false,
 * and no row data is read or changed.
 */
using System.Drawing;
using System.ComponentModel;

using EvreRex.Common;
using EvreRex.Common.Layout;

namespace EvreRex.TouchList
{
    #region ItemStyleImageButton
    /// <summary>
    /// An ItemStyleImageButton is used to draw user-defined images
    /// using the filling policies defined in the base class
    /// </summary>
    public class ItemStyleImageButton : ItemStyle
    {
        #region Default values
        /// <summary>
        /// Index 0 is drawn normally and index 1 while pressed. The Reset and ShouldSerialize
        /// methods use the same defaults.
        /// </summary>
        private PngImageList m_ImageList = null;
        private int m_ImageIndexNormal = 0;
        private int m_ImageIndexPressed = 1;
        private bool m_StretchImage = false;
        #endregion

        #region Public properties
        public PngImageList ImageList
        {
            get
            {
                return m_ImageList;
            } 
            set
            {
                // Compared by reference, so reassigning the same list raises no event.
                if (!ReferenceEquals(m_ImageList, value))
                {
                    m_ImageList = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("ImageList"));
                }
            }
        }

        protected virtual bool ShouldSerializeImageList()
        {
            return (ImageList != null && ImageList.Images.Count > 0);
        }

        protected virtual void ResetImageList()
        {
            ImageList = null;
        }

        public int ImageIndexNormal
        {
            get
            {
                return m_ImageIndexNormal;
            }
            set
            {
                if (m_ImageIndexNormal != value)
                {
                    m_ImageIndexNormal = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("ImageIndexNormal"));
                }
            }
        }

        protected virtual bool ShouldSerializeImageIndexNormal()
        {
            return (ImageIndexNormal != 0);
        }

        protected virtual void ResetImageIndexNormal()
        {
            ImageIndexNormal = 0;
        }

        public int ImageIndexPressed
        {
            get
            {
                return m_ImageIndexPressed;
            }
            set
            {
                if (m_ImageIndexPressed != value)
                {
                    m_ImageIndexPressed = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("ImageIndexPressed"));
                }
            }
        }

        protected virtual bool ShouldSerializeImageIndexPressed()
        {
            return (ImageIndexPressed != 1);
        }

        protected virtual void ResetImageIndexPressed()
        {
            ImageIndexPressed = 1;
        }
        /// <summary>
        /// If the bounds of the image should be the same as the bounds
        /// defined for the item style
        /// </summary>
        public bool StretchImage
        {
            get
            {
                return this.m_StretchImage;
            }
            set
            {
                // Raises PropertyChanged even when the value is unchanged.
                this.m_StretchImage = value;
                OnPropertyChanged(new PropertyChangedEventArgs("StretchImage"));
            }
        }
        protected virtual bool ShouldSerializeStretchImage()
        {
            return this.StretchImage;
        }
        protected virtual void ResetStretchImage()
        {
            this.StretchImage = false;
        }
        #endregion
        #region Constructors
        public ItemStyleImageButton()
            : base()
        {
        }

        public ItemStyleImageButton(ItemStyleImageButton original)
            : base(original)
        {
            this.DisplayMember = original.DisplayMember;
            this.ImageIndexNormal = original.ImageIndexNormal;
            this.ImageIndexPressed = original.ImageIndexPressed;
            this.StretchImage = original.StretchImage;
            // The list is copied by reference, so the clone draws from the same images.
            this.ImageList = original.ImageList;
        }
        #endregion

        #region Default draw methods
        /// <summary>
        /// Returns the full bounds when stretching. Otherwise it returns an image-sized rectangle
        /// offset by Alignment. Example: bounds (0,0,40,40), a 24x24 image and TopCenter give
        /// x=(40-24)/2=8 and y=0, so (8,0,24,24).
        /// </summary>
        internal virtual Rectangle GetImageDestRect(Rectangle aBounds, int anImgWidth, int anImgHeight)
        {
            Rectangle ret;
            int x = 0;
            int y = 0;

            if (StretchImage)
            {
                ret = new Rectangle(aBounds.X, aBounds.Y, aBounds.Width, aBounds.Height);
                return ret;
            }
            switch (this.Alignment)
            {
                case Alignment.TopLeft:
                    break;

                case Alignment.TopCenter:
                    x = (aBounds.Width - anImgWidth) / 2;
                    break;

                case Alignment.TopRight:
                    x = aBounds.Width - anImgWidth;
                    break;

                case Alignment.MiddleLeft:
                    y = (aBounds.Height - anImgHeight) / 2;
                    break;

                case Alignment.MiddleCenter:
                    x = (aBounds.Width - anImgWidth) / 2;
                    y = (aBounds.Height - anImgHeight) / 2;
                    break;

                case Alignment.MiddleRight:
                    x = aBounds.Width - anImgWidth;
                    y = (aBounds.Height - anImgHeight) / 2;
                    break;

                case Alignment.BottomLeft:
                    y = aBounds.Height - anImgHeight;
                    break;

                case Alignment.BottomCenter:
                    x = (aBounds.Width - anImgWidth) / 2;
                    y = aBounds.Height - anImgHeight;
                    break;

                case Alignment.BottomRight:
                    x = aBounds.Width - anImgWidth;
                    y = aBounds.Height - anImgHeight;
                    break;
            }

            ret = new Rectangle(aBounds.X + x, aBounds.Y + y, anImgWidth, anImgHeight);
            return ret;
        }

       
        public override void DrawInDesigner(Graphics gr, Point anOffset)
        {
            base.DrawInDesigner(gr, anOffset);

            // The designer previews only the normal state.
            int nImageId = ImageIndexNormal;

            // -1 means no image, and even the background fill is skipped.
            if (nImageId == -1)
                return;

            FillItemBackground(gr, anOffset);

            // A missing list or an index past the end leaves only the background.
            if (ImageList == null || nImageId >= ImageList.Images.Count || ImageList.Images[nImageId] == null)
                return;

            Rectangle rcPos = GetImageDestRect(new Rectangle(Bounds.X + anOffset.X, Bounds.Y + anOffset.Y, Bounds.Width, Bounds.Height), ImageList.Images[nImageId].Size.Width, ImageList.Images[nImageId].Size.Height);
            ImageList.Images[nImageId].Draw(gr, rcPos);
        }

        public override void Draw(Graphics gr, RowItem rowItem, Point anOffset, bool pressed)
        {
            // Example: with normal 0 and pressed 1, a pressed cell draws image 1. If the pressed
            // index is set to -1, the pressed cell draws image 0.
            int nImageId = pressed? ImageIndexPressed : ImageIndexNormal;
            
            if ((pressed == true) && (ImageIndexPressed == -1))
            {
                nImageId = ImageIndexNormal;
            }

            if (nImageId == -1)
                return;

            FillItemBackground(gr, anOffset);

            // When the image cannot be drawn, the background is already filled but base.Draw is
            // skipped.
            if (ImageList == null || nImageId >= ImageList.Images.Count || ImageList.Images[nImageId] == null)
                return;

            Rectangle rcPos = GetImageDestRect(new Rectangle(Bounds.X + anOffset.X, Bounds.Y + anOffset.Y, Bounds.Width, Bounds.Height), ImageList.Images[nImageId].Size.Width, ImageList.Images[nImageId].Size.Height);
            ImageList.Images[nImageId].Draw(gr, rcPos);

            // Called only after the image has been drawn successfully.
            base.Draw(gr, rowItem, anOffset, pressed);
        }


        private Color BackgroundImageColor(Bitmap aBmp)
        {
            // Reads the colour of the top-left pixel of the given bitmap.
            return aBmp.GetPixel(0, 0);
        }
        #endregion

        #region Event handling

        /// <summary>
        /// The button reports true for mouse down, mouse up and click, and false for drag. Clicking
        /// never changes the row's data.
        /// </summary>
        public override bool OnMouseDown()
        {
            return true;
        }

        public override bool OnMouseUp()
        {
            return true;
        }

        public override bool OnClick(RowItem rowItem)
        {
            return true;
        }

        public override bool OnDrag()
        {
            return false;
        }
        #endregion

        #region Methods
        public override object Clone()
        {
            return new ItemStyleImageButton(this);
        }
        #endregion
    }
    #endregion
}
