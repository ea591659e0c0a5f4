namespace EvreRex.LineChart
{
	/// <summary>
	/// This enumeration type is used to describe the type of animation used to update the screen.
	/// </summary>
	public enum AnimationMode 
	{
		/// <summary>
		/// New data is added onto the right hand side of the chart and the old data scroll off the left hand edge of the chart.
		/// </summary>
		Scope,
		/// <summary>
		/// The old visible data is turned off, new data is introduced at the left side of the chart progressing to the right.
		/// </summary>
		Strip,
		/// <summary>
		/// This is similar to strip mode, however, the new data is connected to the old data.
		/// </summary>
		Sweep,
		/// <summary>
		/// No animation.  In this mode you would have to manually call RedrawChart after the data is updated.
		/// </summary>
		None
	};

	/// <summary>
	/// This enumeration type describes the shape of the chart symbol to be drawn at each data point.
	/// </summary>
	public enum ChartBullet 
	{
		/// <summary>
		/// A diamond-shaped symbol drawn at each data point.  (Default)
		/// </summary>
		Diamond,
		/// <summary>
		/// A square-shaped symbol drawn at each data point.  
		/// </summary>
		Square,
		/// <summary>
		/// A triangular-shaped symbol drawn at each data point.  
		/// </summary>
		Triangle, 
		/// <summary>
		/// An X-shaped symbol drawn at each data point.  
		/// </summary>
		X, 
		/// <summary>
		/// A star-shaped symbol drawn at each data point.  
		/// </summary>
		Star,
		/// <summary>
		/// A circular symbol drawn at each data point.  
		/// </summary>
		Circle,
		/// <summary>
		/// A plus sign (+) drawn at each data point.  
		/// </summary>
		Plus
	};

	/// <summary>
	/// This enumeration type describes the method used to connect consecutive data points.
	/// </summary>
	public enum InterpolationMode 
	{
		/// <summary>
		/// Draw a straight line between two points.
		/// </summary>
		Straight, 
		/// <summary>
		/// Draw a two section line between two points.  First the Y axis is adjusted to meet the next point, then the X axis to meet the next point (Default)
		/// </summary>
		Angled, 
		/// <summary>
		/// The line point at the current point.  No line is drawn.
		/// </summary>
		Point 
	};

	/// <summary>
	/// This enumeration type describes the possible mouse interactions the chart can perform when the mouse is pressed on the chart.
	/// </summary>
	public enum MouseMode 
	{
		/// <summary>
		/// Move the chart when mouse is pressed and moved.
		/// </summary>
		Scroll, 
		/// <summary>
		/// Zoom-in on the chart when mouse is pressed and moved. (Default)
		/// </summary>
		Zoom, 
		/// <summary>
		/// Highlight the closest point to the mouse when the mouse is clicked.
		/// </summary>
		HighlightPrecise,
		/// <summary>
		/// Highlight the closest point to the mouse along the X axis when the mouse is clicked.
		/// </summary>
		HighlightNearest,
		/// <summary>
		/// Highlight the closest series to the mouse when the mouse clicked.
		/// </summary>
		HighlightSeries, 
		/// <summary>
		/// No mouse interaction with the chart.
		/// </summary>
		None
	};

	/// <summary>
	/// This enumeration type describes the possible orientation for an axis.  Axes can be vertically or horizontally placed.
	/// </summary>
	public enum Orientation 
	{
		/// <summary>
		/// Horizontal orientation of the axis.
		/// </summary>
		Horizontal, 
		/// <summary>
		/// Vertical orientation of the axis.
		/// </summary>
		Vertical
	};

	/// <summary>
	/// This enumeration type describes the scale mode of an axis.
	/// </summary>
	internal enum ScaleMode 
	{
		/// <summary>
		/// The axis is linearly proportional.
		/// </summary>
		Linear, 
		/// <summary>
		/// The axis is logarithmetically proportional..
		/// </summary>
		Logarithmic
	};

	/// <summary>
	/// This enumeration type describes the allowed directions for continuously scrolling charts.
	/// </summary>
	public enum ScrollDirection 
	{
		/// <summary>
		/// Allow displaced data to shift into both axes directions.
		/// </summary>
		Both, 
		/// <summary>
		/// Shift drag-displaced data in horizontal direction only.
		/// </summary>
		Horizontal, 
		/// <summary>
		/// Shift drag-displaced data vertically only.
		/// </summary>
		Vertical
	};

	/// <summary>
	/// This enumeration type describes the possible placement for the Y axis.
	/// </summary>
	public enum YPosition
	{
		/// <summary>
		/// The Y axis will be drawn on the left side of the chart.  (Default)
		/// </summary>
		Left, 
		/// <summary>
		/// The Y axis will be drawn on the right side of the chart.
		/// </summary>
		Right
	};
}
