/*
 * Presents a region's untyped start and end values as float properties. Each getter turns a null
 * value into 0f before unboxing, and each setter writes the base value and raises a change notice
 * only when the new float differs from the current one. The ShouldSerialize and Reset pairs treat
 * 0f as the default.
 */
using System.Drawing;
using EvreRex.Common.Layout;

namespace EvreRex.LineChart
{
    public class RegionFloat : Region
    {
        public RegionFloat()
        {
        }

        public RegionFloat(string Name)
            : base(Name)
        {
        }

        public virtual float RegionStart
        {
            get
            {
                // Reading an unset region writes 0f back into StartValue, so a getter call changes
                // the base state.
                if (StartValue == null)
                    StartValue = 0f;

                return (float)StartValue;
            }
            set
            {
                // Comparing through the getter means a first set on a null start stores 0f before
                // the check, so setting 0f then raises no notice.
                if (this.RegionStart != value)
                {
                    base.StartValue = value;
                    OnPropertyChanged("RegionStart");
                }    
            }
        }

        protected virtual bool ShouldSerializeRegionStart()
        {
            return (this.RegionStart != 0f);
        }

        protected virtual void ResetRegionStart()
        {
            this.RegionStart = 0f;
        }

        public virtual float RegionEnd
        {
            get
            {
                if (EndValue == null)
                    EndValue = 0f;

                return (float)EndValue;
            }
            set
            {
                if (this.RegionEnd != value)
                {
                    base.EndValue = value;
                    OnPropertyChanged("RegionEnd");
                }
            }
        }

        protected virtual bool ShouldSerializeRegionEnd()
        {
            return (this.RegionEnd != 0f);
        }

        protected virtual void ResetRegionEnd()
        {
            this.RegionEnd = 0f;
        }

        /// <summary>
        /// Gives a new empty RegionFloat rather than a base Region, keeping the float type.
        /// </summary>
        internal override Region NewInstance
        {
            get
            {
                return new RegionFloat();
            }
        }
    }
}
