namespace EvreRex.LineChart
{
	/// <summary>
	/// LimitLine with float value
	/// </summary>
	public class LimitLineFloat : LimitLine
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="LimitLineFloat"/> class.
		/// </summary>
		public LimitLineFloat()
			: base() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="LimitLineFloat"/> class.
		/// </summary>
		/// <param name="limitValue">The limit value.</param>
		public LimitLineFloat(float limitValue)
		{
            // When no colour or width is given, the default colour and a width of 3 px are used.
            LimitValue = limitValue;
            Color = Settings.KDefaultLimitLineColor;
            Width = Settings.KDefaultLimitLineWidth;
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="LimitLineFloat"/> class.
		/// </summary>
		/// <param name="limitValue">The limit value.</param>
		/// <param name="aColor">The line color.</param>
		/// <param name="aWidth">The width in pixels.</param>
        public LimitLineFloat(float limitValue, System.Drawing.Color aColor, int aWidth)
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
		public virtual float LimitValue
		{
            get
            {
                // Reading a null value stores 0.0f, after which a logarithmic axis maps the line
                // to int.MaxValue.
                if (CorrespondingValue == null) CorrespondingValue = 0.0f;

                return (float) CorrespondingValue;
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
			return LimitValue != 0.0f;
		}

		/// <summary>
		/// Resets the limit value.
		/// </summary>
		protected virtual void ResetLimitValue()
		{
            LimitValue = 0.0f;
		}
		#endregion		
	}
}
