namespace FlexCel.Core
{
	/// <summary>
	/// A brush that fills with a two-color pattern.
	/// </summary>
	public abstract class TUIHatchBrush: TUIBrush
	{
		/// <summary>
		/// Creates a hatch brush of this build's graphics.
		/// </summary>
		public static TUIHatchBrush Create(TUIHatchStyle aHatchStyle, TUIColor aForegroundColor, TUIColor aBackgroundColor)
		{
			return new FlexCel.Draw.TGdipUIHatchBrush(aHatchStyle, aForegroundColor, aBackgroundColor);
		}

		/// <summary>
		/// Color of the pattern lines.
		/// </summary>
		public abstract TUIColor ForegroundColor { get; }

		/// <summary>
		/// Color between the pattern lines.
		/// </summary>
		public abstract TUIColor BackgroundColor { get; }

		/// <summary>
		/// The pattern.
		/// </summary>
		public abstract TUIHatchStyle HatchStyle { get; }
	}
}
