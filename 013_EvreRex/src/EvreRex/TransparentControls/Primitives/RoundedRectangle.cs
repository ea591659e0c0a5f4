/*
 * Fills a rounded rectangle with a gradient from an InkColor and strokes its border, handing the
 * drawing to DrawingHelper.FillRoundedRect. Each value setter calls OnChanged only when the value
 * actually differs. Edits inside the InkColor reach OnChanged through its PropertyChanged
 * subscription, so one handler must stay attached to exactly the current instance. The color
 * passed to DrawContent is not used; fill, border color, width, radius and direction all come from
 * these properties.
 */
using System;
using System.Drawing;
using EvreRex.Common.Drawing;
using System.ComponentModel;

namespace EvreRex.TransparentControls.Primitives
{
    public class RoundedRectangle : PrimitiveBase
    {
        public RoundedRectangle()
            : base()
        {
            // The field initializer has already created an InkColor, so this branch runs and gives
            // it the default gradient colors and the change subscription.
            if (GradientBackground != null)
            {
                GradientBackground.SetDefaultValues(Color.FromArgb(177, 216, 233)
                    , Color.FromArgb(57    , 99    , 175)
                    , Color.FromArgb(  0   , 64    , 128)
                    , Color.FromArgb( 57   , 99    , 175));
                GradientBackground.PropertyChanged += new PropertyChangedEventHandler(GradientBackground_PropertyChanged);
            }
        }
        void GradientBackground_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnChanged(EventArgs.Empty);
        }

        private InkColor m_GradientBackground = new InkColor();

        public InkColor GradientBackground
        {
            get { return m_GradientBackground; }
            // Unlike the other setters, swapping the instance itself does not call OnChanged.
            set
            {
                // Detaching from the outgoing instance stops its later edits from still triggering
                // OnChanged here; removing a freshly created delegate works because delegates
                // compare by target and method.
                if (m_GradientBackground != null)
                    m_GradientBackground.PropertyChanged -= new PropertyChangedEventHandler(GradientBackground_PropertyChanged);

                m_GradientBackground = value;

                if (m_GradientBackground != null)
                {
                    // A replacement receives the same four default colors the constructor applies;
                    // assigning null leaves nothing to draw, since DrawContent skips a null
                    // background.
                    m_GradientBackground.SetDefaultValues(Color.FromArgb(177, 216, 233)
                        , Color.FromArgb(57, 99, 175)
                        , Color.FromArgb(0, 64, 128)
                        , Color.FromArgb(57, 99, 175));
                    m_GradientBackground.PropertyChanged += new PropertyChangedEventHandler(GradientBackground_PropertyChanged);
                }
            }
        }
        /// <summary>
        /// Any non-null instance is serialized, whatever its colors.
        /// </summary>
        protected virtual bool ShouldSerializeGradientBackground()
        {
            return (GradientBackground != null);
        }

        /// <summary>
        /// The defaults 5, 1, the border color and TopToBottom each appear in the field
        /// initializer, ShouldSerialize and Reset; changing one means changing all three.
        /// </summary>
        private int m_CornerRadius = 5;
        public int CornerRadius
        {
            get
            {
                return m_CornerRadius;
            }
            set
            {
                if (m_CornerRadius != value)
                {
                    m_CornerRadius = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }
        protected virtual bool ShouldSerializeCornerRadius()
        {
            return (CornerRadius != 5);
        }
        protected virtual void ResetCornerRadius()
        {
            CornerRadius = 5;
        }

        private Color m_BorderColor = Color.FromArgb(28, 81, 157);
        public Color BorderColor
        {
            get
            {
                return m_BorderColor;
            }
            set
            {
                // Color.Equals also compares name and known-color state, so a named color with the
                // same ARGB value counts as different and calls OnChanged.
                if (m_BorderColor.Equals(value) == false)
                {
                    m_BorderColor = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }
        protected virtual bool ShouldSerializeBorderColor()
        {
            return (BorderColor.Equals(Color.FromArgb(28, 81, 157)) == false);
        }
        protected virtual void ResetBorderColor()
        {
            BorderColor = Color.FromArgb(28, 81, 157);
        }

        private int m_BorderWidth = 1;
        public int BorderWidth
        {
            get
            {
                return m_BorderWidth;
            }
            set
            {
                if (m_BorderWidth != value)
                {
                    m_BorderWidth = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }
        protected virtual bool ShouldSerializeBorderWidth()
        {
            return (BorderWidth != 1);
        }
        protected virtual void ResetBorderWidth()
        {
            BorderWidth = 1;
        }

        /// <summary>
        /// No access modifier, so this field is private like the others.
        /// </summary>
        GradientFillDirection m_GradientDirection = GradientFillDirection.TopToBottom;
        public GradientFillDirection GradientDirection
        {
            get
            {
                return m_GradientDirection;
            }
            set
            {
                if (m_GradientDirection != value)
                {
                    m_GradientDirection = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }
        protected virtual bool ShouldSerializeGradientDirection()
        {
            return (GradientDirection != GradientFillDirection.TopToBottom);
        }
        protected virtual void ResetGradientDirection()
        {
            GradientDirection = GradientFillDirection.TopToBottom;
        }

        protected override void DrawContent(Graphics graphics, Color color, Rectangle actualGfxBounds)
        {
            if (GradientBackground != null)
            {
                // The helper is created per paint and disposed right after the single
                // FillRoundedRect call.
                using (DrawingHelper helper = new DrawingHelper())
                {
                    helper.FillRoundedRect(
                        graphics, 
                        actualGfxBounds, 
                        CornerRadius, 
                        GradientBackground, 
                        BorderColor, 
                        BorderWidth, 
                        GradientDirection);
                }
            }
        }


    }

}
