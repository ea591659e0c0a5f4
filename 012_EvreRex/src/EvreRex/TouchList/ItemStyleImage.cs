/*
 * Draws one image from a PngImageList into a table cell, with ImageIndex as the selector. When a
 * row's data is any built-in numeric type, Draw first overwrites ImageIndex with that number. A
 * numeric column can therefore pick a different picture per row. GetImageDestRect places the image
 * inside the style's bounds by Alignment or stretches it. In the designer, a placeholder picture
 * from the assembly's resources stands in when no usable image is configured.
 */
using System;
using System.Drawing;
using System.ComponentModel;

using EvreRex.Common;
using EvreRex.Common.Layout;

namespace EvreRex.TouchList
{
    #region ItemStyleImage
    /// <summary>
    /// An ItemStyleImage is used to draw user-defined images
    /// using the filling policies defined in the base class
    /// </summary>
    public class ItemStyleImage : ItemStyle
    {
        #region Private attributes
        private bool m_StretchImage = false;

        private PngImageList m_ImageList;

        /// <summary>
        /// -1 means no image. The constructor sets it, and ShouldSerializeImageIndex and
        /// ResetImageIndex treat it as the default.
        /// </summary>
        private int m_ImageIndex;
        #endregion

        #region Public accessors
        public PngImageList ImageList
        {
            get
            {
                return this.m_ImageList;
            }
            set
            {
                if (this.m_ImageList != value)
                {
                    this.m_ImageList = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("ImageList"));
                }

            }
        }

        protected virtual bool ShouldSerializeImageList()
        {
            return this.ImageList != null;
        }
        protected virtual void ResetImageList()
        {
            this.ImageList = null;
        }

        public int ImageIndex
        {
            get
            {
                return this.m_ImageIndex;
            }
            set
            {
                // No PropertyChanged event is raised for this property, unlike ImageList and
                // StretchImage.
                if (this.m_ImageIndex != value)
                {
                    this.m_ImageIndex = value;
                }

            }
        }
        protected virtual bool ShouldSerializeImageIndex()
        {
            return this.ImageIndex != -1;
        }
        protected virtual void ResetImageIndex()
        {
            this.ImageIndex = -1;
        }

        /// <summary>
        /// It the bounds of the image should be the same as the bounds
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
                if (this.m_StretchImage != value)
                {
                    this.m_StretchImage = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("StretchImage"));
                }

            }
        }
        protected virtual bool ShouldSerializeStretchImage()
        {
            return this.StretchImage == true;
        }
        protected virtual void ResetStretchImage()
        {
            this.StretchImage = false;
        }
        #endregion

        #region Constructors
        public ItemStyleImage() : base()
        {
            this.m_ImageIndex = -1;
            this.m_ImageList = null;
        }

        public ItemStyleImage(ItemStyleImage original)
            : base (original)
        {
            this.DisplayMember = original.DisplayMember;
            this.ImageIndex = original.ImageIndex;
            // The list is shared by reference with the original, not duplicated.
            this.ImageList = original.ImageList;
            this.StretchImage = original.StretchImage;
        }
        #endregion

        #region Default draw methods
        /// <summary>
        /// Returns the full bounds when stretching. Otherwise it returns an image-sized rectangle
        /// offset by Alignment. Example: bounds (0,0,50,30), a 20x20 image and BottomRight give
        /// x=30 and y=10, so (30,10,20,20). TopLeft and unlisted values leave the image at the
        /// origin.
        /// </summary>
        internal virtual Rectangle GetImageDestRect(Rectangle aBounds, int anImgWidth, int anImgHeight)
        {
            Rectangle ret;
            int x = 0;
            int y = 0;

            if (this.StretchImage)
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

            FillItemBackground(gr, anOffset);

            // A valid index draws the real image; otherwise a placeholder is drawn.
            if(ImageList != null && (ImageIndex >= 0 && ImageIndex < ImageList.Images.Count) )
            {
                Rectangle rcPos = this.GetImageDestRect(new Rectangle(Bounds.X + anOffset.X, Bounds.Y + anOffset.Y, Bounds.Width, Bounds.Height), ImageList.Images[ImageIndex].Size.Width, ImageList.Images[ImageIndex].Size.Height);  
                ImageList.Images[ImageIndex].Draw(gr, rcPos);
            }
            else
            {
                Bitmap bmp;
                // A 32-pixel-wide slot or wider gets the larger placeholder, and narrower slots
                // get the 16-pixel one.
                if(Bounds.Width >= 32)
                {
                    bmp = global::EvreRex.TouchList.Properties.Resources.picture32;
                }
                else
                {
                    bmp = global::EvreRex.TouchList.Properties.Resources.picture16;
                }
                
                if (bmp != null)
                {
                    int nWidth = bmp.Size.Width;
                    int nHeight = bmp.Size.Height;

                    Rectangle rcDest = this.GetImageDestRect(new Rectangle(Bounds.X + anOffset.X, Bounds.Y + anOffset.Y, Bounds.Width, Bounds.Height), nWidth, nHeight);
                    Rectangle rcOrigin = new Rectangle(0, 0, bmp.Width, bmp.Height);
                    gr.DrawImage(bmp, rcDest, rcOrigin, GraphicsUnit.Pixel);
                }
            }
        }

        public override void Draw(Graphics gr, RowItem rowItem, Point anOffset, bool pressed)
        {
            // The number is stored on the style itself, not used only for this call. A later row
            // whose Data is null or not numeric draws with whatever index the previous call left.
            // Convert.ToInt32 rounds fractional values, so 2.5 becomes 2, and it throws
            // OverflowException for values outside Int32.
            if (rowItem.Data != null && IsNumber(rowItem.Data))
                ImageIndex = Convert.ToInt32(rowItem.Data);

            // With no index, nothing is drawn, not even the background.
            if (ImageIndex == -1)
                return;

            FillItemBackground(gr, anOffset);
            // An unusable index still leaves the background filled, but the image and base.Draw
            // are skipped.
            if (ImageList == null || ImageIndex < 0 || ImageIndex >= ImageList.Images.Count || ImageList.Images[ImageIndex] == null)
                return;

            Rectangle rcPos = this.GetImageDestRect(
                new Rectangle(Bounds.X + anOffset.X, Bounds.Y + anOffset.Y, Bounds.Width, Bounds.Height),
                ImageList.Images[ImageIndex].Size.Width,
                ImageList.Images[ImageIndex].Size.Height);
            ImageList.Images[ImageIndex].Draw(gr, rcPos);

            base.Draw(gr, rowItem, anOffset, pressed);
        }


        private Color BackgroundImageColor(Bitmap aBmp)
        {
            // Reads the colour of the top-left pixel of the given bitmap.
            return aBmp.GetPixel(0, 0);
        }

        /// <summary>
        /// Recognises only the boxed built-in integer, floating-point and decimal types. Numeric
        /// strings and enums do not count.
        /// </summary>
        private bool IsNumber(object value)
        {
            return value is sbyte
                   || value is byte
                   || value is short
                   || value is ushort
                   || value is int
                   || value is uint
                   || value is long
                   || value is ulong
                   || value is float
                   || value is double
                   || value is decimal;
        }

        protected bool IsDesignMode
        {
            get
            {
                // True on any platform other than Windows CE. Any desktop run therefore counts as
                // design mode.
                return Environment.OSVersion.Platform != PlatformID.WinCE;
            }
        }
        #endregion

        #region Methods
        public override object Clone()
        {
            // Shares the image list with the original through the copy constructor.
            return new ItemStyleImage(this);
        }
        #endregion
    }
    #endregion
}
