/*
 * Draws a PngImage into the given bounds when one is loaded, and draws nothing otherwise. The
 * image comes from a file path or a resource name, and both properties share m_Image, so setting
 * either one disposes and replaces what the other loaded. Disposal follows the standard pattern,
 * with a finalizer as a fallback.
 */
using System;
using System.Drawing;
using System.Reflection;
using EvreRex.Common;
using EvreRex.Common.Drawing;

namespace EvreRex.TransparentControls.Primitives
{
    public class ImagePrimitive : PrimitiveBase, IDisposable
    {
        /// <summary>
        /// Null when no image is loaded; the getters then report an empty string.
        /// </summary>
        private PngImage    m_Image;

        public string ImageFromFile
        {
            get
            {
                if (m_Image != null)
                    return m_Image.ImageFromFile;
                else
                    return string.Empty;
            }
            set
            {
                // The old image is disposed before any replacement, so an empty value simply
                // clears it.
                if (m_Image != null)
                {
                    m_Image.Dispose();
                    m_Image = null;
                }

                if (string.IsNullOrEmpty(value) == false)
                {
                    m_Image = new PngImage();
                    m_Image.ImageFromFile = value;
                }

                // Called on every set, even when the value is unchanged or empty.
                OnChanged(EventArgs.Empty);
            }
        }
        /// <summary>
        /// ShouldSerialize and Reset pairs follow the designer naming pattern; here a property is
        /// serialized only while it returns a non-empty name.
        /// </summary>
        protected virtual bool ShouldSerializeImageFromFile()
        {
            return (string.IsNullOrEmpty(ImageFromFile) == false);
        }
        protected virtual void ResetImageFromFile()
        {
            ImageFromFile = string.Empty;
        }

        public string ImageFromResx
        {
            get
            {
                if (m_Image != null)
                    return m_Image.ImageFromResx;
                else
                    return string.Empty;
            }
            set
            {
                if (m_Image != null)
                {
                    m_Image.Dispose();
                    m_Image = null;
                }

                if (string.IsNullOrEmpty(value) == false)
                {
                    m_Image = new PngImage();
					// GetCallingAssembly resolves to the assembly whose code invoked this setter,
					// so the resource name is looked up in that assembly.
					m_Image.SetImageFromResx(Assembly.GetCallingAssembly(), value);
                }

                OnChanged(EventArgs.Empty);
            }
        }
        protected virtual bool ShouldSerializeImageFromResx()
        {
            return (string.IsNullOrEmpty(ImageFromResx) == false);
        }
        protected virtual void ResetImageFromResx()
        {
            ImageFromResx = string.Empty;
        }

        protected override void DrawContent(Graphics graphics, Color color, Rectangle myGfxBounds)
        {
            if (m_Image != null)
            {
                m_Image.Draw(graphics, myGfxBounds);
            }
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool disposed = false;
        /// <summary>
        /// With disposing false, as from the finalizer, m_Image is left alone because it may
        /// already be finalized; the flag makes repeat calls harmless.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (m_Image != null)
                    {
                        m_Image.Dispose();
                        m_Image = null;
                    }
                }
                disposed = true;
            }
        }

        ~ImagePrimitive()
        {
            Dispose(false);
        }

    }
}
