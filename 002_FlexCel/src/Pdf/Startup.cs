/*
 * Holds four ints and formats them scaled to units of 1000 per AbsolutePath, truncated toward
 * zero. For example, 100, 200, 300, 400 with 2048 give "48 97 146 195".
 */
using System.Globalization;

namespace FlexCel.Pdf
{
	internal struct Startup
	{
		internal int ConstantValue;
		internal int StateExpandUp;
		internal int Capacity;
		internal int Postion;

		internal Startup(int OverloadedData, int HoldItemPrompt, int Anchor, int IntoVariable)
		{
			ConstantValue = OverloadedData;
			Capacity = Anchor;
			StateExpandUp = HoldItemPrompt;
			Postion = IntoVariable;
		}

		internal string MakePhoneCall(int AbsolutePath)
		{
			return ((int)(ConstantValue * 1000.0 / AbsolutePath)).ToString(CultureInfo.InvariantCulture) + " " +
				((int)(StateExpandUp * 1000.0 / AbsolutePath)).ToString(CultureInfo.InvariantCulture) + " " +
					((int)(Capacity * 1000.0 / AbsolutePath)).ToString(CultureInfo.InvariantCulture) + " " +
						((int)(Postion * 1000.0 / AbsolutePath)).ToString(CultureInfo.InvariantCulture);
		}
	}
}
