namespace FlexCel.Core
{
	// The part of TUIColorBlend that reads the gradient stops of a drawing fill.
	public partial class TUIColorBlend
	{
		/// <summary>
		/// True when the stops of a drawing gradient can't be drawn as a plain two-color gradient
		/// from the first color at 0 to the last at 1: there are more than two stops, or the first
		/// doesn't sit at 0 or the last at 1.
		/// </summary>
		public static bool HasInterpolationColors(TDrawingGradientStop[] stops)
		{
			if (stops == null || stops.Length < 2) return false;
			if (stops.Length > 2) return true;
			return stops[0].Position != 0 || stops[1].Position != 1;
		}
	}
}
