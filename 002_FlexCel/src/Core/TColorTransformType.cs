using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Changes applied to a drawing color, in order (as in DrawingML).
	/// </summary>
	public enum TColorTransformType
	{
		Tint = 0,

		Shade = 1,

		Complement = 2,

		Inverse = 3,

		Gray = 4,

		Alpha = 5,

		AlphaOff = 6,

		AlphaMod = 7,

		Hue = 8,

		HueOff = 9,

		HueMod = 10,

		Sat = 11,

		SatOff = 12,

		SatMod = 13,

		Lum = 14,

		LumOff = 15,

		LumMod = 16,

		Red = 17,

		RedOff = 18,

		RedMod = 19,

		Green = 20,

		GreenOff = 21,

		GreenMod = 22,

		Blue = 23,

		BlueOff = 24,

		BlueMod = 25,

		Gamma = 26,

		InvGamma = 27
	}
}
