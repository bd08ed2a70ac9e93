/*
 * Holds a box as xmin, ymin, xmax and ymax, and prints it scaled by 1000 / logFontEm, space
 * separated, in invariant culture.
 */
namespace FlexCel.Pdf
{
	internal struct MyController
	{
		internal int Notifications;
		internal int WrapNoEncrypt;
		internal int RefName;
		internal int TargetSize;

		internal MyController(int xmin, int ymin, int xmax, int ymax)
		{
			Notifications = xmin;
			RefName = xmax;
			WrapNoEncrypt = ymin;
			TargetSize = ymax;
		}

		/// <summary>
		/// Integer division truncates toward zero, so an xmin of -205 with a logFontEm of 2048
		/// gives -100. A zero logFontEm throws.
		/// </summary>
		internal string SaveToMemory(int logFontEm)
		{
			return ((Notifications * 1000) / logFontEm).ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + ((WrapNoEncrypt * 1000) / logFontEm).ToString((System.Globalization.CultureInfo.InvariantCulture)) + " " + ((RefName * 1000) / logFontEm).ToString((System.Globalization.CultureInfo.InvariantCulture)) + " " + ((TargetSize * 1000) / logFontEm).ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
