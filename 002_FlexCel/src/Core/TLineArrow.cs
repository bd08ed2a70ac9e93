namespace FlexCel.Core
{
	/// <summary>
	/// The arrow at one end of a line: its shape, length and width.
	/// </summary>
	public struct TLineArrow
	{
		#region Variables
		private readonly TArrowStyle FStyle;
		private readonly TArrowLen FLen;
		private readonly TArrowWidth FWidth;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates an arrow.
		/// </summary>
		public TLineArrow(TArrowStyle aStyle, TArrowLen aLen, TArrowWidth aWidth)
		{
			FStyle = aStyle;
			FLen = aLen;
			FWidth = aWidth;
		}

		/// <summary>
		/// No arrow.
		/// </summary>
		public static TLineArrow None { get { return new TLineArrow(TArrowStyle.None, TArrowLen.Medium, TArrowWidth.Medium); } }
		#endregion

		#region Properties
		/// <summary>
		/// Shape of the arrow.
		/// </summary>
		public TArrowStyle Style { get { return FStyle; } }

		/// <summary>
		/// Length of the arrow.
		/// </summary>
		public TArrowLen Len { get { return FLen; } }

		/// <summary>
		/// Width of the arrow.
		/// </summary>
		public TArrowWidth Width { get { return FWidth; } }
		#endregion
	}
}
