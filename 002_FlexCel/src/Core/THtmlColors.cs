using System.Globalization;

namespace FlexCel.Core
{
	/// <summary>
	/// Writes colors the way HTML and CSS read them.
	/// </summary>
	public static class THtmlColors
	{
		/// <summary>
		/// Returns the color as "#RRGGBB". The alpha channel is not written.
		/// </summary>
		/// <param name="color">Color to write.</param>
		public static string GetColor(TUIColor color)
		{
			return "#" + color.R.ToString("X2", CultureInfo.InvariantCulture)
				+ color.G.ToString("X2", CultureInfo.InvariantCulture)
				+ color.B.ToString("X2", CultureInfo.InvariantCulture);
		}
	}
}
