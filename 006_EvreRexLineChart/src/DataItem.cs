namespace EvreRex.LineChart
{
    /// <summary>
    /// Saves the <c>X</c> and <c>Y</c> values
    /// and the <c>PatternIndex</c> of a data point.
    /// </summary>
    public abstract class DataItem
    {
        #region Private Fields
        /// <summary>
        /// PatternIndex is set only internally; the default is 0.
        /// </summary>
        private int m_nPatternIndex;
        #endregion
        #region Constructors...
        #endregion  
        #region Public Methods and Properties...
        /// <summary>
        /// Gets the x-value of the data item. (dataXAxis)
        /// </summary>
        /// <value></value>
        public abstract object X { get; }

        /// <summary>
        /// Gets the y-value of the data item. (dataYAxis)
        /// </summary>
        /// <value></value>
        public abstract object Y { get; }

		#endregion
		#region internal methods
		/// <summary>
		/// Gets the index of the pattern.
		/// </summary>
		/// <value>The index of the pattern.</value>
		internal int PatternIndex
        {
            get
            {
                return m_nPatternIndex;
            }
            set
            {
                m_nPatternIndex = value;
            }
        }
        #endregion
        #region Internal Methods the basic class overrides ...
        #endregion
    }
}
