/*
 * Holds four margin sides stored unscaled and kept non-negative. Each side is reported multiplied
 * by a ScaleFactor shared by every instance: Width for left and right, Height for top and bottom.
 * The constructor's values are kept as defaults, which the ShouldSerialize and Reset methods
 * compare against and restore. Setting a side raises PropertyChanged with the side's name.
 * Changing ScaleFactor alters every instance's reported values without raising any event.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace EvreRex.Common.Layout
{
    public class Margins
        : INotifyPropertyChanged, ICloneable
    {
        #region Constructors
        public Margins()
            : this(0, 0, 0, 0)
        {

        }

        public Margins(int aLeft, int aTop, int aRight, int aBottom)
        {
            SetDefaultValues(aLeft, aTop, aRight, aBottom);
        }

        /// <summary>
        /// Copies only the other instance's defaults, not its current sides; Clone keeps both.
        /// </summary>
        public Margins(Margins aMargins)
            : this(aMargins.m_nDefaultLeft, aMargins.m_nDefaultTop, aMargins.m_nDefaultRight, aMargins.m_nDefaultBottom)
        {
        }
        #endregion

        #region Defaults
        /// <summary>
        /// Defaults are stored as given, even if negative, while the current sides pass through the
        /// setters and are clamped at 0.
        /// </summary>
        private void SetDefaultValues(int aLeft, int aTop, int aRight, int aBottom)
        {
            m_nDefaultBottom = aBottom;
            m_nDefaultLeft = aLeft;
            m_nDefaultRight = aRight;
            m_nDefaultTop = aTop;

            Left = aLeft;
            Top = aTop;
            Right = aRight;
            Bottom = aBottom;
        }
        #endregion

        #region Layout
        #region Left
        public int Left
        {
            get
            {
                // Truncates after scaling: with m_left at 10, a width factor of 1.5 reads 15 and a
                // factor of 0.33 reads 3.
                return (int)(m_left * m_scaleFactor.Width);
            }

            set
            {
                // Compares against the stored, unscaled value. Negative values clamp to 0, and a
                // non-positive value on a side already at 0 is ignored. For example, 4 then -5
                // stores 0 and raises "Left", but 0 then -5 does nothing.
                if (value != m_left)
                {
                    if (m_left == 0 && value <= 0)
                    {
                        return;
                    }
                    if (value > 0)
                    {
                        m_left = value;
                    }
                    else
                    {
                        m_left = 0;
                    }

                    OnPropertyChanged(new PropertyChangedEventArgs("Left"));
                }
            }
        }

        protected virtual bool ShouldSerializeLeft()
        {
            // True when the scaled value differs from the constructor default; with a factor of 1
            // and a default of 8, setting Left to 8 makes it false.
            return !(this.Left == this.m_nDefaultLeft);
        }

        protected virtual void ResetLeft()
        {
            // Goes through the setter, so a negative default restores 0.
            this.Left = m_nDefaultLeft;
        }
        #endregion

        #region Right
        public int Right
        {
            get
            {
                return (int)(m_right * m_scaleFactor.Width);
            }

            set
            {
                if (value != m_right)
                {
                    if (m_right == 0 && value <= 0)
                    {
                        return;
                    }
                    if (value > 0)
                    {
                        m_right = value;
                    }
                    else
                    {
                        m_right = 0;
                    }

                    OnPropertyChanged(new PropertyChangedEventArgs("Right"));
                }
            }
        }

        protected virtual bool ShouldSerializeRight()
        {
            return !(this.Right == this.m_nDefaultRight);
        }

        protected virtual void ResetRight()
        {
            this.Right = m_nDefaultRight;
        }
        #endregion

        #region Top
        public int Top
        {
            get
            {
                // Top and Bottom scale by the factor's Height, Left and Right by its Width.
                return (int)(m_top * m_scaleFactor.Height);
            }

            set
            {
                if (value != m_top)
                {
                    if (m_top == 0 && value <= 0)
                    {
                        return;
                    }
                    if (value > 0)
                    {
                        m_top = value;
                    }
                    else
                    {
                        m_top = 0;
                    }

                    OnPropertyChanged(new PropertyChangedEventArgs("Top"));
                }
            }
        }

        protected virtual bool ShouldSerializeTop()
        {
            return !(this.Top == this.m_nDefaultTop);
        }

        protected virtual void ResetTop()
        {
            this.Top = m_nDefaultTop;
        }
        #endregion

        #region Bottom
        public int Bottom
        {
            get
            {
                return (int)(m_bottom * m_scaleFactor.Height);
            }

            set
            {
                if (value != m_bottom)
                {
                    if (m_bottom == 0 && value <= 0)
                    {
                        return;
                    }
                    if (value > 0)
                    {
                        m_bottom = value;
                    }
                    else
                    {
                        m_bottom = 0;
                    }

                    OnPropertyChanged(new PropertyChangedEventArgs("Bottom"));
                }
            }
        }

        protected virtual bool ShouldSerializeBottom()
        {
            return !(this.Bottom == this.m_nDefaultBottom);
        }

        protected virtual void ResetBottom()
        {
            this.Bottom = m_nDefaultBottom;
        }
        #endregion
        #endregion

        #region Methods
        public override string ToString()
        {
            // Scaled sides in bottom, left, right, top order: Left 1, Top 4, Right 3, Bottom 2 at
            // factor 1 gives "2;1;3;4".
            return Bottom.ToString() + ";" + Left.ToString() + ";" + Right.ToString() + ";" + Top.ToString();
        }

        public override bool Equals(object obj)
        {
            if (obj is Margins)
            {
                Margins aMargins = obj as Margins;
                // Equal when all four scaled sides match; any other object falls back to the base
                // comparison.
                return aMargins.Bottom == this.Bottom && aMargins.Top == this.Top && aMargins.Left == this.Left && aMargins.Right == this.Right;
            }
            return base.Equals(obj);
        }


        public static SizeF ScaleFactor
        {
            get
            {
                return m_scaleFactor;
            }
            set
            {
                // The value is not checked, so a zero factor makes every side read 0.
                m_scaleFactor = value;
            }
        }

        #region Event Handlers
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }
        #endregion Event Handlers

        /// <summary>
        /// IClonable implementation.
        /// Creates a copy of this instance.
        /// </summary>
        /// <returns></returns>
        public virtual object Clone()
        {
            // Starts from the same defaults, then copies the unscaled sides through the setters so
            // the copy reads the same under the shared factor.
            Margins aMargins = new Margins(this.m_nDefaultLeft, this.m_nDefaultTop, this.m_nDefaultRight, this.m_nDefaultBottom);
            aMargins.Left = this.m_left;
            aMargins.Right = this.m_right;
            aMargins.Top = this.m_top;
            aMargins.Bottom = this.m_bottom;
            return aMargins;
        }
        #endregion

        #region Members
        private int m_top = 0;
        private int m_left = 0;
        private int m_right = 0;
        private int m_bottom = 0;

        private int m_nDefaultTop;
        private int m_nDefaultBottom;
        private int m_nDefaultRight;
        private int m_nDefaultLeft;

        /// <summary>
        /// At 1 by 1, sides read exactly as stored until ScaleFactor is set.
        /// </summary>
        private static SizeF m_scaleFactor = new SizeF(1.0F, 1.0F);
        #endregion
    }
}
