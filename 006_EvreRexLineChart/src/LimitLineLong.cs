namespace EvreRex.LineChart
{
	/// <summary>
	/// LimitLine with long value
	/// </summary>
	public class LimitLineLong : LimitLine
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="LimitLineLong"/> class.
		/// </summary>
		public LimitLineLong()
			: base() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="LimitLineLong"/> class.
		/// </summary>
		/// <param name="limitValue">The limit value.</param>
		public LimitLineLong(long limitValue)
		{
            // When no colour or width is given, the default colour and a width of 3 px are used.
            LimitValue = limitValue;
            Color = Settings.KDefaultLimitLineColor;
            Width = Settings.KDefaultLimitLineWidth;
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="LimitLineLong"/> class.
		/// </summary>
		/// <param name="limitValue">The limit value.</param>
		/// <param name="aColor">The line color.</param>
		/// <param name="aWidth">The width in pixels.</param>
        public LimitLineLong(long limitValue, System.Drawing.Color aColor, int aWidth)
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
		public virtual long LimitValue
		{
            get
            {
                // Reading a null value stores 0L as a side effect, so the line then counts as
                // valid and is drawn at 0.
                if (CorrespondingValue == null) CorrespondingValue = 0L;

                return (long) CorrespondingValue;
            }
            set
			{
                // Compares with the getter, which may replace null with 0 first, so setting 0
                // raises no change notice.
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
			return LimitValue != 0;
		}

		/// <summary>
		/// Resets the limit value.
		/// </summary>
		protected virtual void ResetLimitValue()
		{
            LimitValue = 0;
		}
		#endregion		
	}
}
