using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Dash styles of lines of drawings (the values of the lineDashing shape option).
	/// </summary>
	public enum TLineDashing
	{
		Solid = 0,

		DashSys = 1,

		DotSys = 2,

		DashDotSys = 3,

		DashDotDotSys = 4,

		DotGEL = 5,

		DashGEL = 6,

		LongDashGEL = 7,

		DashDotGEL = 8,

		LongDashDotGEL = 9,

		LongDashDotDotGEL = 10
	}
}
