using System;

namespace EvreRex.LineChart
{
	/// <summary>
	/// LimitLine with DateTime value
	/// </summary>
	public class LimitLineDateTime : LimitLine
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="LimitLineDateTime"/> class.
		/// </summary>
		public LimitLineDateTime()
			: base() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="LimitLineDateTime"/> class.
		/// </summary>
		/// <param name="limitValue">The limit value.</param>
        public LimitLineDateTime(DateTime limitValue)
        {
            // When no colour or width is given, the default limit line colour and a width of 3 px
            // are used.
            LimitValue = limitValue;
            Color = Settings.KDefaultLimitLineColor;
            Width = Settings.KDefaultLimitLineWidth;
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="LimitLineDateTime"/> class.
		/// </summary>
		/// <param name="limitValue">The limit value.</param>
		/// <param name="aColor">The line color.</param>
		/// <param name="aWidth">The width in pixels.</param>
        public LimitLineDateTime(DateTime limitValue, System.Drawing.Color aColor, int aWidth)
        {
            LimitValue = limitValue;
            Color = aColor;
            Width = aWidth;
        }

		#region Public Methods and Properties...
		/// <summary>
		/// Gets or sets the value of the limit line. (dataValue)
		/// </summary>
		/// <value></value>
		public virtual DateTime LimitValue
		{
            get
            {
                // Reading a null value stores default(DateTime) as a side effect, so afterwards
                // the line is no longer skipped by null checks.
                if (CorrespondingValue == null) CorrespondingValue = default(DateTime);
                    
                return (DateTime) CorrespondingValue;
            }
            set
			{
                // Compares with the getter, which may first replace a null value with the default.
                // Setting the default then raises no change notice.
                if (LimitValue != value)
				{
                    CorrespondingValue = value;
					OnPropertyChanged("LimitValue");
				}
			}
		}

		/// <summary>
        /// Determines whether [should serialize limit value].
		/// </summary>
		/// <returns>
        /// 	<c>true</c> if [should serialize limit value]; otherwise, <c>false</c>.
		/// </returns>
		protected virtual bool ShouldSerializeLimitValue()
		{
			return LimitValue != default(DateTime);
		}

		/// <summary>
		/// Resets the limit value.
		/// </summary>
		protected virtual void ResetLimitValue()
		{
            LimitValue = default(DateTime);
		}
		#endregion		
	}
}
