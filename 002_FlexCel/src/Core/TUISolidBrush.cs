namespace FlexCel.Core
{
	/// <summary>
	/// A brush that fills with one color.
	/// </summary>
	public abstract class TUISolidBrush: TUIBrush
	{
		/// <summary>
		/// Creates a solid brush of this build's graphics.
		/// </summary>
		public static TUISolidBrush Create(TUIColor aColor)
		{
			return new FlexCel.Draw.TGdipUISolidBrush(aColor);
		}

		/// <summary>
		/// The fill color.
		/// </summary>
		public abstract TUIColor Color { get; }
	}
}
