/*
 * Numbers the kinds of shape a drawing can hold, in two blocks: 0 to 202, where each value is the
 * xls shape type number, and 1000 to 1058. Every member has an explicit value, so adding a member
 * shifts no other. A new member must take a value that no other member uses.
 */
using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Shape types. The values up to 202 are the shape types of xls drawings; the rest, from 1000 (a shape record keeps its type in 12 bits), are xlsx preset geometries that xls files do not have.
	/// </summary>
	public enum TShapeType
	{
		/// <summary>
		/// A free form shape (no preset geometry).
		/// </summary>
		NotPrimitive = 0,

		/// <summary>
		/// From here the values run without gaps up to TextBox at 202, so a valid xls shape type
		/// always has a member.
		/// </summary>
		Rectangle = 1,

		RoundRectangle = 2,

		Ellipse = 3,

		Diamond = 4,

		IsocelesTriangle = 5,

		RightTriangle = 6,

		Parallelogram = 7,

		Trapezoid = 8,

		Hexagon = 9,

		Octagon = 10,

		Plus = 11,

		Star = 12,

		Arrow = 13,

		ThickArrow = 14,

		HomePlate = 15,

		Cube = 16,

		Balloon = 17,

		Seal = 18,

		Arc = 19,

		/// <summary>
		/// LineInv at 1001 is a separate member with its own value, not an alias of this one.
		/// </summary>
		Line = 20,

		Plaque = 21,

		Can = 22,

		Donut = 23,

		TextSimple = 24,

		TextOctagon = 25,

		TextHexagon = 26,

		TextCurve = 27,

		TextWave = 28,

		TextRing = 29,

		TextOnCurve = 30,

		TextOnRing = 31,

		/// <summary>
		/// The straight, bent and curved connectors take 32 to 40. The digit at the end of each
		/// name is part of the name and does not match its value; for example, BentConnector3 is
		/// 34.
		/// </summary>
		StraightConnector1 = 32,

		BentConnector2 = 33,

		BentConnector3 = 34,

		BentConnector4 = 35,

		BentConnector5 = 36,

		CurvedConnector2 = 37,

		CurvedConnector3 = 38,

		CurvedConnector4 = 39,

		CurvedConnector5 = 40,

		/// <summary>
		/// The twelve callouts from 41 to 52 come in four groups of three. The four matching "90"
		/// callouts are separate members, from 178 to 181.
		/// </summary>
		Callout1 = 41,

		Callout2 = 42,

		Callout3 = 43,

		AccentCallout1 = 44,

		AccentCallout2 = 45,

		AccentCallout3 = 46,

		BorderCallout1 = 47,

		BorderCallout2 = 48,

		BorderCallout3 = 49,

		AccentBorderCallout1 = 50,

		AccentBorderCallout2 = 51,

		AccentBorderCallout3 = 52,

		Ribbon = 53,

		Ribbon2 = 54,

		Chevron = 55,

		Pentagon = 56,

		NoSmoking = 57,

		Seal8 = 58,

		Seal16 = 59,

		Seal32 = 60,

		WedgeRectCallout = 61,

		WedgeRRectCallout = 62,

		WedgeEllipseCallout = 63,

		Wave = 64,

		FoldedCorner = 65,

		LeftArrow = 66,

		DownArrow = 67,

		UpArrow = 68,

		LeftRightArrow = 69,

		UpDownArrow = 70,

		IrregularSeal1 = 71,

		IrregularSeal2 = 72,

		LightningBolt = 73,

		Heart = 74,

		/// <summary>
		/// An image.
		/// </summary>
		PictureFrame = 75,

		QuadArrow = 76,

		LeftArrowCallout = 77,

		RightArrowCallout = 78,

		UpArrowCallout = 79,

		DownArrowCallout = 80,

		LeftRightArrowCallout = 81,

		UpDownArrowCallout = 82,

		QuadArrowCallout = 83,

		Bevel = 84,

		LeftBracket = 85,

		RightBracket = 86,

		LeftBrace = 87,

		RightBrace = 88,

		LeftUpArrow = 89,

		BentUpArrow = 90,

		BentArrow = 91,

		Seal24 = 92,

		StripedRightArrow = 93,

		NotchedRightArrow = 94,

		BlockArc = 95,

		SmileyFace = 96,

		VerticalScroll = 97,

		HorizontalScroll = 98,

		CircularArrow = 99,

		NotchedCircularArrow = 100,

		UturnArrow = 101,

		CurvedRightArrow = 102,

		CurvedLeftArrow = 103,

		CurvedUpArrow = 104,

		CurvedDownArrow = 105,

		CloudCallout = 106,

		EllipseRibbon = 107,

		EllipseRibbon2 = 108,

		/// <summary>
		/// The flow chart shapes take 109 to 135. Two more, FlowChartAlternateProcess and
		/// FlowChartOffpageConnector, are at 176 and 177, after the text shapes.
		/// </summary>
		FlowChartProcess = 109,

		FlowChartDecision = 110,

		FlowChartInputOutput = 111,

		FlowChartPredefinedProcess = 112,

		FlowChartInternalStorage = 113,

		FlowChartDocument = 114,

		FlowChartMultidocument = 115,

		FlowChartTerminator = 116,

		FlowChartPreparation = 117,

		FlowChartManualInput = 118,

		FlowChartManualOperation = 119,

		FlowChartConnector = 120,

		FlowChartPunchedCard = 121,

		FlowChartPunchedTape = 122,

		FlowChartSummingJunction = 123,

		FlowChartOr = 124,

		FlowChartCollate = 125,

		FlowChartSort = 126,

		FlowChartExtract = 127,

		FlowChartMerge = 128,

		FlowChartOfflineStorage = 129,

		FlowChartOnlineStorage = 130,

		FlowChartMagneticTape = 131,

		FlowChartMagneticDisk = 132,

		FlowChartMagneticDrum = 133,

		FlowChartDisplay = 134,

		FlowChartDelay = 135,

		/// <summary>
		/// The text shapes from 136 to 175 form one run; TextSimple to TextOnRing (24 to 31) form a
		/// second. PlainText at 1049 has a different value from this member.
		/// </summary>
		TextPlainText = 136,

		TextStop = 137,

		TextTriangle = 138,

		TextTriangleInverted = 139,

		TextChevron = 140,

		TextChevronInverted = 141,

		TextRingInside = 142,

		TextRingOutside = 143,

		TextArchUpCurve = 144,

		TextArchDownCurve = 145,

		TextCircleCurve = 146,

		TextButtonCurve = 147,

		TextArchUpPour = 148,

		TextArchDownPour = 149,

		TextCirclePour = 150,

		TextButtonPour = 151,

		TextCurveUp = 152,

		TextCurveDown = 153,

		TextCascadeUp = 154,

		TextCascadeDown = 155,

		TextWave1 = 156,

		TextWave2 = 157,

		TextWave3 = 158,

		TextWave4 = 159,

		TextInflate = 160,

		TextDeflate = 161,

		TextInflateBottom = 162,

		TextDeflateBottom = 163,

		TextInflateTop = 164,

		TextDeflateTop = 165,

		TextDeflateInflate = 166,

		TextDeflateInflateDeflate = 167,

		TextFadeRight = 168,

		TextFadeLeft = 169,

		TextFadeUp = 170,

		TextFadeDown = 171,

		TextSlantUp = 172,

		TextSlantDown = 173,

		TextCanUp = 174,

		TextCanDown = 175,

		FlowChartAlternateProcess = 176,

		FlowChartOffpageConnector = 177,

		Callout90 = 178,

		AccentCallout90 = 179,

		BorderCallout90 = 180,

		AccentBorderCallout90 = 181,

		LeftRightUpArrow = 182,

		Sun = 183,

		Moon = 184,

		BracketPair = 185,

		BracePair = 186,

		Seal4 = 187,

		DoubleWave = 188,

		/// <summary>
		/// The twelve action buttons fill 189 to 200, just before the two members at the end of the
		/// xls block.
		/// </summary>
		ActionButtonBlank = 189,

		ActionButtonHome = 190,

		ActionButtonHelp = 191,

		ActionButtonInformation = 192,

		ActionButtonForwardNext = 193,

		ActionButtonBackPrevious = 194,

		ActionButtonEnd = 195,

		ActionButtonBeginning = 196,

		ActionButtonReturn = 197,

		ActionButtonDocument = 198,

		ActionButtonSound = 199,

		ActionButtonMovie = 200,

		/// <summary>
		/// A form control.
		/// </summary>
		HostControl = 201,

		/// <summary>
		/// A text box.
		/// </summary>
		TextBox = 202,

		/// <summary>
		/// A preset geometry of xlsx files with no xls shape type.
		/// </summary>
		Trapezoid2007 = 1000,

		/// <summary>
		/// The second block starts after Trapezoid2007 at 1000 and ends at 1058. That is far above
		/// 202, the largest xls value, so no value is in both blocks. It also stays below 4096, the
		/// first number that needs more than 12 bits: 1058 is 0x422.
		/// </summary>
		LineInv = 1001,

		NonIsoscelesTrapezoid = 1002,

		Heptagon = 1003,

		Decagon = 1004,

		Dodecagon = 1005,

		Star6 = 1006,

		Star7 = 1007,

		Star10 = 1008,

		Star12 = 1009,

		Round1Rect = 1010,

		Round2SameRect = 1011,

		Round2DiagRect = 1012,

		SnipRoundRect = 1013,

		Snip1Rect = 1014,

		Snip2SameRect = 1015,

		Snip2DiagRect = 1016,

		Teardrop = 1017,

		PieWedge = 1018,

		Pie = 1019,

		LeftCircularArrow = 1020,

		LeftRightCircularArrow = 1021,

		SwooshArrow = 1022,

		Frame = 1023,

		HalfFrame = 1024,

		Corner = 1025,

		DiagStripe = 1026,

		Chord = 1027,

		Cloud = 1028,

		LeftRightRibbon = 1029,

		Gear6 = 1030,

		Gear9 = 1031,

		Funnel = 1032,

		MathPlus = 1033,

		MathMinus = 1034,

		MathMultiply = 1035,

		MathDivide = 1036,

		MathEqual = 1037,

		MathNotEqual = 1038,

		CornerTabs = 1039,

		SquareTabs = 1040,

		PlaqueTabs = 1041,

		ChartX = 1042,

		ChartStar = 1043,

		ChartPlus = 1044,

		/// <summary>
		/// This member and WedgeRoundRectangleCallout (1046) have different values, and
		/// WedgeRRectCallout at 62 has a third. Code that tests for one of them does not match the
		/// other two.
		/// </summary>
		WedgeRoundRectCallout = 1045,

		WedgeRoundRectangleCallout = 1046,

		SmartArtLinear = 1047,

		SmartArtContinous3DCycle = 1048,

		PlainText = 1049,

		Adjust9Text = 1050,

		TextFrame = 1051,

		CallOutLineAccentBar = 1052,

		CallOutRightAngleLine = 1053,

		/// <summary>
		/// Nil, Null, Group and Undefined take 1054 to 1057. RightArrow comes after them at 1058,
		/// so the block has no gap.
		/// </summary>
		Nil = 1054,

		Null = 1055,

		Group = 1056,

		/// <summary>
		/// Any new member of this block goes after RightArrow at 1059 or above, so every value
		/// already in use keeps its meaning.
		/// </summary>
		Undefined = 1057,

		/// <summary>
		/// The xlsx preset of a block arrow that points right.
		/// </summary>
		RightArrow = 1058
	}
}
