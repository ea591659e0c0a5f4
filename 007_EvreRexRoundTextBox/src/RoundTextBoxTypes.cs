namespace EvreRex.RoundTextBox
{
	/// <summary>
	/// Horizontal placement of the text in the box.
	/// </summary>
	public enum TextAlignment
	{
		Left,
		Center,
		Right
	}

	/// <summary>
	/// What the box accepts; each kind but All and Custom sets a matching pattern, Custom keeps
	/// the pattern given in InputRegexString.
	/// </summary>
	public enum InputType
	{
		All,
		WholeNumbers,
		PositiveWholeNumbers,
		NegativeWholeNumbers,
		DecimalOnly,
		Custom
	}

	/// <summary>
	/// The way the text scrolls while a selection is dragged past an edge.
	/// </summary>
	internal enum ScrollDirection
	{
		None,
		Left,
		Right
	}

	/// <summary>
	/// The caret: its place in the text and where it is drawn.
	/// </summary>
	internal struct CursorData
	{
		public int Position;
		public int X;
		public int Y;
		public int Height;
	}
}
