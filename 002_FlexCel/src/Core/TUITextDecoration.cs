namespace FlexCel.Core
{
	/// <summary>
	/// Underline and strikeout of a text run. They are kept apart from the font, so one font can be
	/// drawn with any decoration.
	/// </summary>
	public struct TUITextDecoration
	{
		#region Variables
		private readonly TUIUnderline FUnderline;
		private readonly TUIStrikeout FStrikeout;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a decoration.
		/// </summary>
		public TUITextDecoration(TUIUnderline aUnderline, TUIStrikeout aStrikeout)
		{
			FUnderline = aUnderline;
			FStrikeout = aStrikeout;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Underline of the text.
		/// </summary>
		public TUIUnderline Underline { get { return FUnderline; } }

		/// <summary>
		/// Line through the text.
		/// </summary>
		public TUIStrikeout Strikeout { get { return FStrikeout; } }

		/// <summary>
		/// True when the text has neither underline nor strikeout.
		/// </summary>
		public bool IsEmpty { get { return FUnderline == TUIUnderline.None && FStrikeout == TUIStrikeout.None; } }
		#endregion

		#region Methods
		/// <summary>
		/// Returns this decoration with another underline.
		/// </summary>
		public TUITextDecoration WithUnderline(TUIUnderline aUnderline)
		{
			return new TUITextDecoration(aUnderline, FStrikeout);
		}

		/// <summary>
		/// Returns this decoration with another strikeout.
		/// </summary>
		public TUITextDecoration WithStrikeout(TUIStrikeout aStrikeout)
		{
			return new TUITextDecoration(FUnderline, aStrikeout);
		}
		#endregion
	}
}
