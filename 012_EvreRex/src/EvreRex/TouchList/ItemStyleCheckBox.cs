/*
 * Draws a checkbox in a table cell from a boolean row value and flips that value when the cell is
 * clicked. The checked or unchecked state selects an index into an optional PngImageList. When the
 * index cannot be used, built-in checked and unchecked images from the assembly's resources are
 * drawn instead. GetImageDestRect places the image inside the style's bounds, either stretched or
 * according to Alignment. The image list is shared by reference between a style and its clones,
 * and Dispose only marks the style so that later reads of ImageList throw.
 */
using System;
using System.Drawing;
using System.ComponentModel;

using EvreRex.Common;
using EvreRex.Common.Layout;

namespace EvreRex.TouchList
{
    #region ItemStyleCheckBox
    /// <summary>
    /// An ItemStyleCheckBox is used to draw user-defined images
    /// using the filling policies defined in the base class
    /// </summary>
    public class ItemStyleCheckBox : ItemStyle
    {
        #region Instance attributes
        private bool m_bDisposed = false;
        #endregion

        #region Default values
        /// <summary>
        /// Index 0 is the unchecked image and index 1 the checked one. The constructor and the
        /// Reset and ShouldSerialize methods use the same defaults.
        /// </summary>
        PngImageList m_ImageList = null;
        int m_ImageIndexUnChecked = 0;
        int m_ImageIndexChecked = 1;
        bool m_StretchImage = false;
        #endregion

        #region Public properties
        public PngImageList ImageList
        {
            get
            {
                // After Dispose this throws, and the guards in Draw and DrawInDesigner that read
                // ImageList throw with it.
                if (m_bDisposed)
                    throw new ObjectDisposedException("ImageList is already disposed.");
                return m_ImageList;
            }
            set
            {
                // Compared by reference, so assigning the same list again raises no event.
                if (!ReferenceEquals(m_ImageList, value))
                {
                    m_ImageList = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("ImageList"));
                }
            }
        }

        protected virtual bool ShouldSerializeImageList()
        {
            // An empty list is treated like no list and is not serialised.
            return (ImageList != null && ImageList.Images.Count > 0);
        }

        protected virtual void ResetImageList()
        {
            ImageList = null;
        }

        public int ImageIndexUnChecked
        {
            get
            {
                return m_ImageIndexUnChecked;
            }
            set
            {
                if (m_ImageIndexUnChecked != value)
                {
                    m_ImageIndexUnChecked = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("ImageIndexUnChecked"));
                }
            }
        }

        protected virtual bool ShouldSerializeImageIndexUnChecked()
        {
            return (ImageIndexUnChecked != 0);
        }

        protected virtual void ResetImageIndexUnChecked()
        {
            ImageIndexUnChecked = 0;
        }

        public int ImageIndexChecked
        {
            get
            {
                return m_ImageIndexChecked;
            }
            set
            {
                if (m_ImageIndexChecked != value)
                {
                    m_ImageIndexChecked = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("ImageIndexChecked"));
                }
            }
        }

        protected virtual bool ShouldSerializeImageIndexChecked()
        {
            return (ImageIndexChecked != 1);
        }

        protected virtual void ResetImageIndexChecked()
        {
            ImageIndexChecked = 1;
        }

        /// <summary>
        /// It the bounds of the image should be the same as the bounds
        /// defined for the item style
        /// </summary>
        public bool StretchImage
        {
            get
            {
                return m_StretchImage;
            }
            set
            {
                m_StretchImage = value;
                // Raises PropertyChanged even when the value is unchanged.
                OnPropertyChanged(new PropertyChangedEventArgs("StretchImage"));
            }
        }
        protected virtual bool ShouldSerializeStretchImage()
        {
            return StretchImage;
        }
        protected virtual void ResetStretchImage()
        {
            StretchImage = false;
        }
        #endregion

        #region Constructors
        public ItemStyleCheckBox()
            : base()
        {
            ImageIndexChecked = 1;
            ImageIndexUnChecked = 0;
        }

        /// <summary>
        /// The image list is copied by reference, so the clone and the original draw from the same
        /// PngImageList.
        /// </summary>
        public ItemStyleCheckBox(ItemStyleCheckBox original)
            : base(original)
        {
            DisplayMember = original.DisplayMember;
            ImageIndexChecked = original.ImageIndexChecked;
            ImageIndexUnChecked = original.ImageIndexUnChecked;
            StretchImage = original.StretchImage;
            ImageList = original.ImageList;
        }
        #endregion

        #region Default draw methods
        /// <summary>
        /// Returns the full bounds when stretching. Otherwise it returns an image-sized rectangle
        /// placed by Alignment. Example: bounds (10,20,100,40), a 16x16 image and MiddleCenter give
        /// x=(100-16)/2=42 and y=(40-16)/2=12, so (52,32,16,16). An image larger than the bounds
        /// gets negative offsets and spills past the left or top edge.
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
            switch (Alignment)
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

            // Offsets are relative to the bounds' origin. TopLeft and any unlisted alignment keep
            // 0,0.
            ret = new Rectangle(aBounds.X + x, aBounds.Y + y, anImgWidth, anImgHeight);
            return ret;
        }

        
        public override void DrawInDesigner(Graphics gr, Point anOffset)
        {
            base.DrawInDesigner(gr, anOffset);

            // The designer always previews the checked state.
            int nImageId = ImageIndexChecked;

            // An index of -1 suppresses the preview completely, including the background fill.
            if (nImageId == -1)
                return;

            FillItemBackground(gr, anOffset);

            // Falls back to the built-in checked bitmap for a negative index, no list, an index
            // past the end, or an empty slot.
            if (nImageId < 0 ||
                ImageList == null ||
                nImageId >= ImageList.Images.Count ||
                ImageList.Images[nImageId] == null)
            {
                Bitmap bmp = global::EvreRex.TouchList.Properties.Resources._02checked;
                
                Rectangle rcPos = GetImageDestRect(new Rectangle(Bounds.X + anOffset.X, Bounds.Y + anOffset.Y, Bounds.Width, Bounds.Height), bmp.Size.Width, bmp.Size.Height);

                gr.DrawImage(bmp, rcPos, new Rectangle(0, 0, bmp.Width, bmp.Height), GraphicsUnit.Pixel);
            }
            else
            {
                Rectangle rcPos = GetImageDestRect(new Rectangle(Bounds.X + anOffset.X, Bounds.Y + anOffset.Y, Bounds.Width, Bounds.Height), ImageList.Images[nImageId].Size.Width, ImageList.Images[nImageId].Size.Height);
                ImageList.Images[nImageId].Draw(gr, rcPos);
            }
        }

        public override void Draw(Graphics gr, RowItem rowItem, Point offset, bool pressed)
        {
            // No background is drawn when there is no row or no value.
            if (rowItem == null || rowItem.Data == null)
                return;

            // Data is expected to be a bool here; any other non-null type makes the cast throw.
            int nImageId = (bool)rowItem.Data == true ? ImageIndexChecked : ImageIndexUnChecked;

            FillItemBackground(gr, offset);

            PngImage image;
            // Same fallback rule as the designer, except that the built-in image is loaded by
            // resource name and chosen from the actual value.
            if (nImageId < 0 || ImageList == null || nImageId >= ImageList.Images.Count || ImageList.Images[nImageId] == null)
            {
                image = new PngImage();
                if ((bool) rowItem.Data == true)
                {
                    image.ImageFromResx ="EvreRex.TouchList.Resources.02checked.png" ;
                }
                else
                {
                    image.ImageFromResx ="EvreRex.TouchList.Resources.02unchecked.png" ;
                }
            }
            else
            {
                image = ImageList.Images[nImageId];
            }
            Rectangle rcPos = GetImageDestRect(new Rectangle(Bounds.X + offset.X, Bounds.Y + offset.Y, Bounds.Width, Bounds.Height), image.Size.Width, image.Size.Height);
            image.Draw(gr, rcPos);

            // Reached on both the list path and the fallback path, after the image is drawn.
            base.Draw(gr, rowItem, offset, pressed);
        }

        private Color BackgroundImageColor(Bitmap aBmp)
        {
            // Reads the colour of the top-left pixel of the given bitmap.
            return aBmp.GetPixel(0, 0);
        }

        #endregion

        #region Event handling

        public override bool OnClick(RowItem rowItem)
        {
            // Only bool data is toggled; other data is left alone, but the click is still reported
            // as handled by returning true.
            if (rowItem.Data is bool)
                rowItem.Data = !(bool) rowItem.Data;
            return true;
        }

        #endregion

        #region Methods

        public override object Clone()
        {
            return new ItemStyleCheckBox(this);
        }

        protected override void Dispose(bool bDisposing)
        {
            // Only sets the flag. The shared image list is not disposed, so clones that share it
            // keep working.
            m_bDisposed = true;
            base.Dispose(bDisposing);
        }
        #endregion
    }
    #endregion
}
