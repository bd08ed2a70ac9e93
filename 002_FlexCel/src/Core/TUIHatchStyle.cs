namespace FlexCel.Core
{
	/// <summary>
	/// Pattern of a hatch brush. The values are those of System.Drawing.Drawing2D.HatchStyle.
	/// </summary>
	public enum TUIHatchStyle
	{
		/// <summary>
		/// Pattern: horizontal.
		/// </summary>
		Horizontal = 0,

		/// <summary>
		/// Pattern: vertical.
		/// </summary>
		Vertical = 1,

		/// <summary>
		/// Pattern: forward diagonal.
		/// </summary>
		ForwardDiagonal = 2,

		/// <summary>
		/// Pattern: backward diagonal.
		/// </summary>
		BackwardDiagonal = 3,

		/// <summary>
		/// Pattern: cross.
		/// </summary>
		Cross = 4,

		/// <summary>
		/// Pattern: diagonal cross.
		/// </summary>
		DiagonalCross = 5,

		/// <summary>
		/// Pattern: percent 05.
		/// </summary>
		Percent05 = 6,

		/// <summary>
		/// Pattern: percent 10.
		/// </summary>
		Percent10 = 7,

		/// <summary>
		/// Pattern: percent 20.
		/// </summary>
		Percent20 = 8,

		/// <summary>
		/// Pattern: percent 25.
		/// </summary>
		Percent25 = 9,

		/// <summary>
		/// Pattern: percent 30.
		/// </summary>
		Percent30 = 10,

		/// <summary>
		/// Pattern: percent 40.
		/// </summary>
		Percent40 = 11,

		/// <summary>
		/// Pattern: percent 50.
		/// </summary>
		Percent50 = 12,

		/// <summary>
		/// Pattern: percent 60.
		/// </summary>
		Percent60 = 13,

		/// <summary>
		/// Pattern: percent 70.
		/// </summary>
		Percent70 = 14,

		/// <summary>
		/// Pattern: percent 75.
		/// </summary>
		Percent75 = 15,

		/// <summary>
		/// Pattern: percent 80.
		/// </summary>
		Percent80 = 16,

		/// <summary>
		/// Pattern: percent 90.
		/// </summary>
		Percent90 = 17,

		/// <summary>
		/// Pattern: light downward diagonal.
		/// </summary>
		LightDownwardDiagonal = 18,

		/// <summary>
		/// Pattern: light upward diagonal.
		/// </summary>
		LightUpwardDiagonal = 19,

		/// <summary>
		/// Pattern: dark downward diagonal.
		/// </summary>
		DarkDownwardDiagonal = 20,

		/// <summary>
		/// Pattern: dark upward diagonal.
		/// </summary>
		DarkUpwardDiagonal = 21,

		/// <summary>
		/// Pattern: wide downward diagonal.
		/// </summary>
		WideDownwardDiagonal = 22,

		/// <summary>
		/// Pattern: wide upward diagonal.
		/// </summary>
		WideUpwardDiagonal = 23,

		/// <summary>
		/// Pattern: light vertical.
		/// </summary>
		LightVertical = 24,

		/// <summary>
		/// Pattern: light horizontal.
		/// </summary>
		LightHorizontal = 25,

		/// <summary>
		/// Pattern: narrow vertical.
		/// </summary>
		NarrowVertical = 26,

		/// <summary>
		/// Pattern: narrow horizontal.
		/// </summary>
		NarrowHorizontal = 27,

		/// <summary>
		/// Pattern: dark vertical.
		/// </summary>
		DarkVertical = 28,

		/// <summary>
		/// Pattern: dark horizontal.
		/// </summary>
		DarkHorizontal = 29,

		/// <summary>
		/// Pattern: dashed downward diagonal.
		/// </summary>
		DashedDownwardDiagonal = 30,

		/// <summary>
		/// Pattern: dashed upward diagonal.
		/// </summary>
		DashedUpwardDiagonal = 31,

		/// <summary>
		/// Pattern: dashed horizontal.
		/// </summary>
		DashedHorizontal = 32,

		/// <summary>
		/// Pattern: dashed vertical.
		/// </summary>
		DashedVertical = 33,

		/// <summary>
		/// Pattern: small confetti.
		/// </summary>
		SmallConfetti = 34,

		/// <summary>
		/// Pattern: large confetti.
		/// </summary>
		LargeConfetti = 35,

		/// <summary>
		/// Pattern: zig zag.
		/// </summary>
		ZigZag = 36,

		/// <summary>
		/// Pattern: wave.
		/// </summary>
		Wave = 37,

		/// <summary>
		/// Pattern: diagonal brick.
		/// </summary>
		DiagonalBrick = 38,

		/// <summary>
		/// Pattern: horizontal brick.
		/// </summary>
		HorizontalBrick = 39,

		/// <summary>
		/// Pattern: weave.
		/// </summary>
		Weave = 40,

		/// <summary>
		/// Pattern: plaid.
		/// </summary>
		Plaid = 41,

		/// <summary>
		/// Pattern: divot.
		/// </summary>
		Divot = 42,

		/// <summary>
		/// Pattern: dotted grid.
		/// </summary>
		DottedGrid = 43,

		/// <summary>
		/// Pattern: dotted diamond.
		/// </summary>
		DottedDiamond = 44,

		/// <summary>
		/// Pattern: shingle.
		/// </summary>
		Shingle = 45,

		/// <summary>
		/// Pattern: trellis.
		/// </summary>
		Trellis = 46,

		/// <summary>
		/// Pattern: sphere.
		/// </summary>
		Sphere = 47,

		/// <summary>
		/// Pattern: small grid.
		/// </summary>
		SmallGrid = 48,

		/// <summary>
		/// Pattern: small checker board.
		/// </summary>
		SmallCheckerBoard = 49,

		/// <summary>
		/// Pattern: large checker board.
		/// </summary>
		LargeCheckerBoard = 50,

		/// <summary>
		/// Pattern: outlined diamond.
		/// </summary>
		OutlinedDiamond = 51,

		/// <summary>
		/// Pattern: solid diamond.
		/// </summary>
		SolidDiamond = 52
	}
}
