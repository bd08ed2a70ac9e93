/*
 * Collects small internal helpers that mostly stand alone. One builds a two-way map between
 * TShapeType values and shape name strings, and another is a palette with no colors. One checks
 * whether a cached color still matches a palette and its theme, and another is a reference-counted
 * font cache. ProviderTypes records positions found while scanning a string, cuts that string into
 * parts, and splits a number into whole, numerator and denominator values. The rest are a stack
 * wrapper and plain holder types, two of which carry an ExcelFile.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	#region ReplDelegate
	internal struct ReplDelegate
	{
		/// <summary>
		/// Builds the name-to-shape lookup by walking every TShapeType value and looking up its
		/// name in MfcIndex. Values with no name in MfcIndex are left out. Arrow is skipped because
		/// it shares "rightArrow" with RightArrow, and Dictionary.Add would throw on the second
		/// key. With the skip, "rightArrow" reads back as RightArrow. Any other two shapes given
		/// the same name in WriteRID would also make this method throw.
		/// </summary>
		static Dictionary<string, TShapeType> AppendChange()
		{
			Dictionary<string, TShapeType> ret = new Dictionary<string, TShapeType>();

			foreach (TShapeType st in BaseType.EnumGetValues<TShapeType>())
			{
				switch (st)
				{
					case TShapeType.NotPrimitive:
					case TShapeType.Arrow:
						continue;
				}

				string numPlates;
				if (MfcIndex.TryGetValue(st, out numPlates))
				{
					ret.Add(numPlates, st);
				}
			}
			return ret;
		}

		/// <summary>
		/// Forward table from shape type to name string. Each name listed here must be unique,
		/// except for the Arrow/RightArrow pair that AppendChange skips, or building the reverse
		/// map fails.
		/// </summary>
		static Dictionary<TShapeType, string> WriteRID()
		{
			Dictionary<TShapeType, string> ret = new Dictionary<TShapeType, string>
			{
				{ TShapeType.Line, "line" },
				{ TShapeType.LineInv, "lineInv" },
				{ TShapeType.IsocelesTriangle, "triangle" },
				{ TShapeType.RightTriangle, "rtTriangle" },
				{ TShapeType.Rectangle, "rect" },
				{ TShapeType.Diamond, "diamond" },
				{ TShapeType.Parallelogram, "parallelogram" },
				{ TShapeType.Trapezoid2007, "trapezoid" },
				{ TShapeType.NonIsoscelesTrapezoid, "nonIsoscelesTrapezoid" },
				{ TShapeType.Pentagon, "pentagon" },
				{ TShapeType.Hexagon, "hexagon" },
				{ TShapeType.Heptagon, "heptagon" },
				{ TShapeType.Octagon, "octagon" },
				{ TShapeType.Decagon, "decagon" },
				{ TShapeType.Dodecagon, "dodecagon" },
				{ TShapeType.Seal4, "star4" },
				{ TShapeType.Star, "star5" },
				{ TShapeType.Star6, "star6" },
				{ TShapeType.Star7, "star7" },
				{ TShapeType.Seal8, "star8" },
				{ TShapeType.Star10, "star10" },
				{ TShapeType.Star12, "star12" },
				{ TShapeType.Seal16, "star16" },
				{ TShapeType.Seal24, "star24" },
				{ TShapeType.Seal32, "star32" },
				{ TShapeType.RoundRectangle, "roundRect" },
				{ TShapeType.Round1Rect, "round1Rect" },
				{ TShapeType.Round2SameRect, "round2SameRect" },
				{ TShapeType.Round2DiagRect, "round2DiagRect" },
				{ TShapeType.SnipRoundRect, "snipRoundRect" },
				{ TShapeType.Snip1Rect, "snip1Rect" },
				{ TShapeType.Snip2SameRect, "snip2SameRect" },
				{ TShapeType.Snip2DiagRect, "snip2DiagRect" },
				{ TShapeType.Plaque, "plaque" },
				{ TShapeType.Ellipse, "ellipse" },
				{ TShapeType.Teardrop, "teardrop" },
				{ TShapeType.HomePlate, "homePlate" },
				{ TShapeType.Chevron, "chevron" },
				{ TShapeType.PieWedge, "pieWedge" },
				{ TShapeType.Pie, "pie" },
				{ TShapeType.BlockArc, "blockArc" },
				{ TShapeType.Donut, "donut" },
				{ TShapeType.NoSmoking, "noSmoking" },
				{ TShapeType.Arrow, "rightArrow" },
				{ TShapeType.RightArrow, "rightArrow" },
				{ TShapeType.LeftArrow, "leftArrow" },
				{ TShapeType.UpArrow, "upArrow" },
				{ TShapeType.DownArrow, "downArrow" },
				{ TShapeType.StripedRightArrow, "stripedRightArrow" },
				{ TShapeType.NotchedRightArrow, "notchedRightArrow" },
				{ TShapeType.BentUpArrow, "bentUpArrow" },
				{ TShapeType.LeftRightArrow, "leftRightArrow" },
				{ TShapeType.UpDownArrow, "upDownArrow" },
				{ TShapeType.LeftUpArrow, "leftUpArrow" },
				{ TShapeType.LeftRightUpArrow, "leftRightUpArrow" },
				{ TShapeType.QuadArrow, "quadArrow" },
				{ TShapeType.LeftArrowCallout, "leftArrowCallout" },
				{ TShapeType.RightArrowCallout, "rightArrowCallout" },
				{ TShapeType.UpArrowCallout, "upArrowCallout" },
				{ TShapeType.DownArrowCallout, "downArrowCallout" },
				{ TShapeType.LeftRightArrowCallout, "leftRightArrowCallout" },
				{ TShapeType.UpDownArrowCallout, "upDownArrowCallout" },
				{ TShapeType.QuadArrowCallout, "quadArrowCallout" },
				{ TShapeType.BentArrow, "bentArrow" },
				{ TShapeType.UturnArrow, "uturnArrow" },
				{ TShapeType.CircularArrow, "circularArrow" },
				{ TShapeType.LeftCircularArrow, "leftCircularArrow" },
				{ TShapeType.LeftRightCircularArrow, "leftRightCircularArrow" },
				{ TShapeType.CurvedRightArrow, "curvedRightArrow" },
				{ TShapeType.CurvedLeftArrow, "curvedLeftArrow" },
				{ TShapeType.CurvedUpArrow, "curvedUpArrow" },
				{ TShapeType.CurvedDownArrow, "curvedDownArrow" },
				{ TShapeType.SwooshArrow, "swooshArrow" },
				{ TShapeType.Cube, "cube" },
				{ TShapeType.Can, "can" },
				{ TShapeType.LightningBolt, "lightningBolt" },
				{ TShapeType.Heart, "heart" },
				{ TShapeType.Sun, "sun" },
				{ TShapeType.Moon, "moon" },
				{ TShapeType.SmileyFace, "smileyFace" },
				{ TShapeType.IrregularSeal1, "irregularSeal1" },
				{ TShapeType.IrregularSeal2, "irregularSeal2" },
				{ TShapeType.FoldedCorner, "foldedCorner" },
				{ TShapeType.Bevel, "bevel" },
				{ TShapeType.Frame, "frame" },
				{ TShapeType.HalfFrame, "halfFrame" },
				{ TShapeType.Corner, "corner" },
				{ TShapeType.DiagStripe, "diagStripe" },
				{ TShapeType.Chord, "chord" },
				{ TShapeType.Arc, "arc" },
				{ TShapeType.LeftBracket, "leftBracket" },
				{ TShapeType.RightBracket, "rightBracket" },
				{ TShapeType.LeftBrace, "leftBrace" },
				{ TShapeType.RightBrace, "rightBrace" },
				{ TShapeType.BracketPair, "bracketPair" },
				{ TShapeType.BracePair, "bracePair" },
				{ TShapeType.StraightConnector1, "straightConnector1" },
				{ TShapeType.BentConnector2, "bentConnector2" },
				{ TShapeType.BentConnector3, "bentConnector3" },
				{ TShapeType.BentConnector4, "bentConnector4" },
				{ TShapeType.BentConnector5, "bentConnector5" },
				{ TShapeType.CurvedConnector2, "curvedConnector2" },
				{ TShapeType.CurvedConnector3, "curvedConnector3" },
				{ TShapeType.CurvedConnector4, "curvedConnector4" },
				{ TShapeType.CurvedConnector5, "curvedConnector5" },
				{ TShapeType.Callout1, "callout1" },
				{ TShapeType.Callout2, "callout2" },
				{ TShapeType.Callout3, "callout3" },
				{ TShapeType.AccentCallout1, "accentCallout1" },
				{ TShapeType.AccentCallout2, "accentCallout2" },
				{ TShapeType.AccentCallout3, "accentCallout3" },
				{ TShapeType.BorderCallout1, "borderCallout1" },
				{ TShapeType.BorderCallout2, "borderCallout2" },
				{ TShapeType.BorderCallout3, "borderCallout3" },
				{ TShapeType.AccentBorderCallout1, "accentBorderCallout1" },
				{ TShapeType.AccentBorderCallout2, "accentBorderCallout2" },
				{ TShapeType.AccentBorderCallout3, "accentBorderCallout3" },
				{ TShapeType.WedgeRectCallout, "wedgeRectCallout" },
				{ TShapeType.WedgeRRectCallout, "wedgeRoundRectCallout" },
				{ TShapeType.WedgeEllipseCallout, "wedgeEllipseCallout" },
				{ TShapeType.CloudCallout, "cloudCallout" },
				{ TShapeType.Cloud, "cloud" },
				{ TShapeType.Ribbon, "ribbon" },
				{ TShapeType.Ribbon2, "ribbon2" },
				{ TShapeType.EllipseRibbon, "ellipseRibbon" },
				{ TShapeType.EllipseRibbon2, "ellipseRibbon2" },
				{ TShapeType.LeftRightRibbon, "leftRightRibbon" },
				{ TShapeType.VerticalScroll, "verticalScroll" },
				{ TShapeType.HorizontalScroll, "horizontalScroll" },
				{ TShapeType.Wave, "wave" },
				{ TShapeType.DoubleWave, "doubleWave" },
				{ TShapeType.Plus, "plus" },
				{ TShapeType.FlowChartProcess, "flowChartProcess" },
				{ TShapeType.FlowChartDecision, "flowChartDecision" },
				{ TShapeType.FlowChartInputOutput, "flowChartInputOutput" },
				{ TShapeType.FlowChartPredefinedProcess, "flowChartPredefinedProcess" },
				{ TShapeType.FlowChartInternalStorage, "flowChartInternalStorage" },
				{ TShapeType.FlowChartDocument, "flowChartDocument" },
				{ TShapeType.FlowChartMultidocument, "flowChartMultidocument" },
				{ TShapeType.FlowChartTerminator, "flowChartTerminator" },
				{ TShapeType.FlowChartPreparation, "flowChartPreparation" },
				{ TShapeType.FlowChartManualInput, "flowChartManualInput" },
				{ TShapeType.FlowChartManualOperation, "flowChartManualOperation" },
				{ TShapeType.FlowChartConnector, "flowChartConnector" },
				{ TShapeType.FlowChartPunchedCard, "flowChartPunchedCard" },
				{ TShapeType.FlowChartPunchedTape, "flowChartPunchedTape" },
				{ TShapeType.FlowChartSummingJunction, "flowChartSummingJunction" },
				{ TShapeType.FlowChartOr, "flowChartOr" },
				{ TShapeType.FlowChartCollate, "flowChartCollate" },
				{ TShapeType.FlowChartSort, "flowChartSort" },
				{ TShapeType.FlowChartExtract, "flowChartExtract" },
				{ TShapeType.FlowChartMerge, "flowChartMerge" },
				{ TShapeType.FlowChartOfflineStorage, "flowChartOfflineStorage" },
				{ TShapeType.FlowChartOnlineStorage, "flowChartOnlineStorage" },
				{ TShapeType.FlowChartMagneticTape, "flowChartMagneticTape" },
				{ TShapeType.FlowChartMagneticDisk, "flowChartMagneticDisk" },
				{ TShapeType.FlowChartMagneticDrum, "flowChartMagneticDrum" },
				{ TShapeType.FlowChartDisplay, "flowChartDisplay" },
				{ TShapeType.FlowChartDelay, "flowChartDelay" },
				{ TShapeType.FlowChartAlternateProcess, "flowChartAlternateProcess" },
				{ TShapeType.FlowChartOffpageConnector, "flowChartOffpageConnector" },
				{ TShapeType.ActionButtonBlank, "actionButtonBlank" },
				{ TShapeType.ActionButtonHome, "actionButtonHome" },
				{ TShapeType.ActionButtonHelp, "actionButtonHelp" },
				{ TShapeType.ActionButtonInformation, "actionButtonInformation" },
				{ TShapeType.ActionButtonForwardNext, "actionButtonForwardNext" },
				{ TShapeType.ActionButtonBackPrevious, "actionButtonBackPrevious" },
				{ TShapeType.ActionButtonEnd, "actionButtonEnd" },
				{ TShapeType.ActionButtonBeginning, "actionButtonBeginning" },
				{ TShapeType.ActionButtonReturn, "actionButtonReturn" },
				{ TShapeType.ActionButtonDocument, "actionButtonDocument" },
				{ TShapeType.ActionButtonSound, "actionButtonSound" },
				{ TShapeType.ActionButtonMovie, "actionButtonMovie" },
				{ TShapeType.Gear6, "gear6" },
				{ TShapeType.Gear9, "gear9" },
				{ TShapeType.Funnel, "funnel" },
				{ TShapeType.MathPlus, "mathPlus" },
				{ TShapeType.MathMinus, "mathMinus" },
				{ TShapeType.MathMultiply, "mathMultiply" },
				{ TShapeType.MathDivide, "mathDivide" },
				{ TShapeType.MathEqual, "mathEqual" },
				{ TShapeType.MathNotEqual, "mathNotEqual" },
				{ TShapeType.CornerTabs, "cornerTabs" },
				{ TShapeType.SquareTabs, "squareTabs" },
				{ TShapeType.PlaqueTabs, "plaqueTabs" },
				{ TShapeType.ChartX, "chartX" },
				{ TShapeType.ChartStar, "chartStar" },
				{ TShapeType.ChartPlus, "chartPlus" }
			};
			return ret;
		}

		/// <summary>
		/// Static fields are set in the order they are declared, so MfcIndex is filled before
		/// AppendChange reads it. If the two lines are swapped, AppendChange calls TryGetValue on a
		/// null dictionary and the type initializer throws.
		/// </summary>
		internal static Dictionary<TShapeType, string> MfcIndex = WriteRID();
		internal static Dictionary<string, TShapeType> MethodImpl = AppendChange();
	}
	#endregion

	#region StdScheduler
	/// <summary>
	/// A palette with no colors and no theme content, shared through the single Antelope instance
	/// since the constructor is private. Every lookup reports no match: NearestColorIndex returns
	/// -1, colors are TUIColor.Empty, the count and version are 0, and the theme match is None with
	/// a distance of 0.
	/// </summary>
	internal class StdScheduler : IFlexCelPalette
	{
		public static StdScheduler Antelope = new StdScheduler();

		private StdScheduler() { }

		/// <summary>
		/// A single theme object handed out by GetThemeNoClone to every caller. Any change made to
		/// it through one caller is seen by all later callers.
		/// </summary>
		private static readonly TTheme Timestamp = new TTheme();

		public TThemeColor NearestColorTheme(TUIColor CanTimeout, out double Background)
		{
			Background = 0;
			return TThemeColor.None;
		}

		public int NearestColorIndex(TUIColor Aggregator)
		{
			return -1;
		}

		public TDrawingColor GetColorTheme(TThemeColor Groups)
		{
			return TUIColor.Empty;
		}

		public TUIColor GetColorPalette(int TotalTime)
		{
			return TUIColor.Empty;
		}

		public int ColorPaletteCount { get { return 0; }}

		public bool PaletteContainsColor(TExcelColor XmlSerializer)
		{
			return false;
		}

		/// <summary>
		/// Returns a new TTheme on every call, so callers may change it. GetThemeNoClone returns
		/// the shared instance instead.
		/// </summary>
		public TTheme GetTheme()
		{
			return new TTheme();
		}

		public TTheme GetThemeNoClone()
		{
			return Timestamp;
		}

		public int GetColorPaletteVersion()
		{
			return 0;
		}
	}
	#endregion

	#region Utility
	/// <summary>
	/// One cached color result plus the palette state it was computed against: the requested color,
	/// the palette index, the palette color's ARGB value, the theme color and the palette version.
	/// </summary>
	internal struct Utility
    {
		internal TExcelColor LoggerName;
		internal int StateExpanded;
		internal TDrawingColor RuntimeCtor;
		internal int Managed;
		internal int HresizeCursor;

		/// <summary>
		/// Returns true only while the cached result is still valid. The palette version must be
		/// unchanged, the index must fall in 1..56, the requested color must equal LoggerName, and
		/// the palette entry's ARGB must still equal StateExpanded. For theme colors, the theme's
		/// current color must also equal RuntimeCtor.
		/// </summary>
		internal bool MiLightGreen(TExcelColor RequestedScope, IFlexCelPalette CorFunction)
		{
			if (HresizeCursor != CorFunction.GetColorPaletteVersion()) return false;
			// Indexes below 1 are shifted up by 8, so 0 becomes 8 and -7 becomes 1. An index of -8
			// becomes 0 and is rejected by the next check.
			int e = Managed < 1 ? Managed + 8 : Managed;
			if (e <= 0 || e > 56) return false;
			if (LoggerName != RequestedScope) return false;
			TUIColor cl = CorFunction.GetColorPalette(e);
			if (RequestedScope.ColorType == TColorType.Theme && CorFunction.GetColorTheme(RequestedScope.Theme) != RuntimeCtor) return false;
			return cl.ToArgb() == StateExpanded;
		}
    }
	#endregion

	#region UshortParser
	/// <summary>
	/// A font cache keyed by height, name and style, with a use count that starts at 1 for the
	/// creator. The cache owns every font it creates and disposes them all when it is cleared or
	/// disposed.
	/// </summary>
	internal class UshortParser : IDisposable
	{
		private readonly Model7 Target;
		int NameTable;
		const int ByteArray = 20;

		internal UshortParser()
		{
			this.Target = new Model7();
			this.NameTable = 1;
		}

		/// <summary>
		/// Disposes each cached font, then empties the map. Any TUIFont handed out earlier is
		/// disposed after this runs.
		/// </summary>
		internal void BindCommand()
		{
			foreach (CompletionData hash in this.Target.Values)
			{
				hash.Dispose();
			}
			this.Target.Clear();
		}

		internal void PauseForEvent()
		{
			NameTable++;
		}

		/// <summary>
		/// Releases one use and never drops the count below 0. When the count reaches 0 the cache
		/// disposes itself and returns null, so the caller can replace its reference with the
		/// result.
		/// </summary>
		internal UshortParser EnsureActivity()
		{
			if (NameTable > 0) NameTable--;
			if (NameTable == 0)
			{
				Dispose();

				return null;
			}
			else
				return this;
		}

		/// <summary>
		/// Height is the point size (Size20 / 20) times the scale. For example, Size20 220 with
		/// scale 1.5 gives 11 × 1.5 = 16.5. Heights under 1 are raised to 1. On a cache hit, the
		/// entry's AttributeCount is incremented and the stored font is returned. On a miss, a new
		/// font is created and stored.
		/// </summary>
		internal TUIFont TestTwoInts(TFlxFont StartDateTime, double CartIdReprompt)
		{
			double HeightFactor = (StartDateTime.Size20 / 20.0) * CartIdReprompt;
			if (HeightFactor < 1) HeightFactor = 1;
			TUIFontStyle fontStyle = ExcelFont.ConvertFontStyle(StartDateTime);

			SubClassMap FontKey = new SubClassMap(HeightFactor, StartDateTime.Name, fontStyle);
			CompletionData mapped;
			if (this.Target.TryGetValue(FontKey, out mapped))
			{
				mapped.AttributeCount++;
				return mapped.CreateChunk;
			}

			TUIFont ret = ExcelFont.CreateFont(StartDateTime.Name, HeightFactor, fontStyle);
			this.Target[FontKey] = new CompletionData(ret);
			return ret;
		}

		public void Dispose()
		{
			BindCommand();
			GC.SuppressFinalize(this);
		}
	}
	#endregion

	#region MessageBase
	/// <summary>
	/// A list whose Actual value depends only on its last element and its count.
	/// </summary>
	internal sealed class MessageBase : List<HomeEndpoint>
	{
		public int Actual
		{
			get
			{
				// For example, 3 entries whose last DeleteRoles is 10 give 10 + 4 × 3 = 22. An
				// empty list gives 0.
				if (this.Count > 0)
					return  this[this.Count - 1].DeleteRoles + (4 * this.Count);
				else
					return 0;
			}
		}
	}
	#endregion

	#region CleanupExpired
	internal sealed class CleanupExpired : List<THtmlTag>
	{
		internal bool Cookies;
		internal bool WriterField;

		/// <summary>
		/// List.ToArray returns a new array, so changes to the result do not affect the list.
		/// </summary>
		internal THtmlTag[] GetExpectedSet()
		{
			return ToArray();
		}

	}	
	#endregion

	#region EnumUtils
	/// <summary>
	/// Two ints where 0 means unset. The read properties replace 0 with 10 and 11, so
	/// default(EnumUtils) reads as 10 and 11, and a stored 0 can never be read back.
	/// </summary>
	internal struct EnumUtils
	{
		public int Tagger;

		public int FdReservedMask;

		public EnumUtils(int ArrayItemCount, int CurrentSchema)
		{
			this.Tagger = ArrayItemCount;
			this.FdReservedMask = CurrentSchema;
		}

		public int SourceTypeID
		{
			get
			{
				if (this.Tagger == 0) return 10;
				return this.Tagger;
			}
		}

		public int IsConstant
		{
			get
			{
				if (this.FdReservedMask == 0) return 11;
				return this.FdReservedMask;
			}
		}
	}
	#endregion

	#region ProviderTypes
	/// <summary>
	/// Scans a string starting at offset EmailRow and records character positions reported by
	/// BuildQuery, ReadLongFixed and ParseType. A value of -1 means no position was reported. The
	/// string properties then cut AddBraces at those positions.
	/// </summary>
	internal class ProviderTypes
	{
		public string AddBraces;
		public int EmailRow;

		public int FnDo20 = -1;
		public int Compressed = -1;
		public int FieldMapped = -1;
		public int StartingFrom = -1;
		/// <summary>
		/// Set by BuildQuery when two of its positions are not adjacent. It changes how NoElement
		/// cuts the string and how InstallPackage splits a number.
		/// </summary>
		public bool Suceeded;
		public int CreationDate = -1;

		//Numeric
		public double RequestedType = -1;
		public double TheHash;
		public double Payment;
		public double LoadedState;


		public ProviderTypes(string MatchCase, int CurrentLocale)
		{
			AddBraces = MatchCase;
			EmailRow = CurrentLocale;
		}

		public bool IsThreadSafe { get { return StartingFrom >= 0; } }

		public bool MarginSize { get { return Compressed >= 0; } }

		public bool AllEvents1 { get { return FnDo20 >= 0; } }

		/// <summary>
		/// One less than ten to the power of the length of the first run of ReadLongFixed
		/// positions. For example, Compressed 5 and FieldMapped 7 give 3 digits, so 999. If neither
		/// field is set, the length is -1 - (-1) + 1 = 1, giving 9.
		/// </summary>
		public double ShowArguments
		{
			get
			{
				int ndigits = FieldMapped - Compressed + 1;

				return Math.Pow(10, ndigits) - 1;
			}
		}

		public bool ChildProperty { get { return AllEvents1; } }

		//Functions to find strings
		public string MaxQueueSize
		{
			get
			{
				// StartingFrom must be set and not before EmailRow. Substring throws when the
				// computed length is negative.
				return AddBraces.Substring(this.EmailRow, StartingFrom - this.EmailRow);
			}
		}

		public string NoElement
		{
			get
			{
				// After a gap, the text runs from the second group's start up to FnDo20. Otherwise
				// it runs from EmailRow up to FnDo20.
				if (Suceeded)
					return AddBraces.Substring(this.StartingFrom, this.FnDo20 - this.StartingFrom);
				else
					return AddBraces.Substring(this.EmailRow, this.FnDo20 - this.EmailRow);
			}
		}

		public string ObjectName
		{
			get
			{
				// Empty when ReadLongFixed was never called or its first position comes before
				// FnDo20.
				if (this.Compressed < this.FnDo20 || this.Compressed < 0) return "";
				// With a fixed denominator, returns the text between FnDo20 and Compressed, both
				// excluded, followed by "#". Otherwise returns the text after FnDo20 through
				// FieldMapped, both ends included. For example, FnDo20 4 and FieldMapped 7 give
				// the characters at 5, 6 and 7.
				if (this.ListBox)
					return AddBraces.Substring(this.FnDo20 + 1, this.Compressed - this.FnDo20 - 1) + "#";
				else
					return AddBraces.Substring(this.FnDo20 + 1, this.FieldMapped - this.FnDo20);
			}
		}

		public string BirthYear
		{
			get
			{
				// When FieldMapped is the last index, Substring at Length returns an empty string.
				if (this.FieldMapped < 0 || this.FieldMapped >= AddBraces.Length) return "";
				return AddBraces.Substring(this.FieldMapped + 1);
			}
		}

		//Upper functions
		public string AllDayLower
		{
			get
			{
				return MaxQueueSize.ToUpperInvariant();
			}
		}

		public string Endpoints
		{
			get
			{
				return NoElement.ToUpperInvariant();
			}
		}

		public string Capped
		{
			get
			{
				return ObjectName.ToUpperInvariant();
			}
		}

		public string UtcInstance
		{
			get
			{
				return BirthYear.ToUpperInvariant();
			}
		}

		//split functions
		internal void BuildQuery(int RepeatInterval)
		{
			if (CreationDate >= 0 && CreationDate != RepeatInterval - 1)
			{
				Suceeded = true;
				StartingFrom = RepeatInterval;
			}

			if (StartingFrom < 0)
				StartingFrom = RepeatInterval;

			CreationDate = RepeatInterval;
		}

		/// <summary>
		/// Compressed keeps the first position. FieldMapped grows only while positions are
		/// adjacent: 5, 6, 7 leave it at 7, and a later 9 leaves it at 7.
		/// </summary>
		internal void ReadLongFixed(int IncludeLength)
		{
			if (Compressed < 0)
				Compressed = IncludeLength;

			if (FieldMapped < 0 || FieldMapped == IncludeLength - 1)
				FieldMapped = IncludeLength;
		}

		/// <summary>
		/// Only the first position is kept. Later calls are ignored.
		/// </summary>
		internal void ParseType(int OutputFiles)
		{
			if (FnDo20 < 0)
				FnDo20 = OutputFiles;
		}

		/// <summary>
		/// Fills TheHash with the whole part, Payment with the numerator and LoadedState with the
		/// denominator.
		/// </summary>
		internal void InstallPackage(double Squirrel)
		{
			if (this.ListBox)
			{
				LoadedState = RequestedType;
				if (Suceeded)
				{
					//Recreate mantissa and integer parts of the number.
					TheHash = Math.Floor(Squirrel);
					Payment = Math.Round((Squirrel - TheHash) * LoadedState);
					if (Payment >= LoadedState)
					{
						TheHash++;
						Payment -= LoadedState;
					}
				}
				else
				{
					// With no split, the whole value goes into the numerator, and TheHash keeps
					// whatever value it held before.
					Payment = Math.Round(Squirrel * LoadedState);
				}
			}
			else
			{
				// Without a fixed denominator, the split is delegated to
				// ArrayChunk.LoadDialogRoot, with ShowArguments as the limit.
				ArrayChunk.LoadDialogRoot(Squirrel, ShowArguments, Suceeded, out Payment, out LoadedState, out TheHash);
			}
		}

		public bool ListBox { get { return RequestedType > 0; } }

		public bool OfficeLocation { get { return ListBox && !Suceeded; } }
	}
	#endregion

	#region GraphVizGraph
	/// <summary>
	/// A thin wrapper over a stack of EventPrompt values. Pop and Peek throw
	/// InvalidOperationException on an empty stack, so EvenModTwoPow can be used to check the depth
	/// before taking items.
	/// </summary>
	internal class GraphVizGraph
	{
		readonly Stack<EventPrompt> AllModifiers;

		public GraphVizGraph()
		{
			this.AllModifiers = new Stack<EventPrompt>();
		}

		public int IsPointer { get { return this.AllModifiers.Count; } }

		public bool EvenModTwoPow(int Producers)
		{
			return this.AllModifiers.Count >= Producers;
		}

		public virtual void EmitNull(EventPrompt Reason)
		{
			this.AllModifiers.Push(Reason);
		}

		public EventPrompt OnEnterScript()
		{
			return this.AllModifiers.Pop();
		}

		/// <summary>
		/// Needs at least one item. If the top item's FinishTask or LastResponse is positive, it is
		/// replaced by a new EventPrompt built from those two values and the two FakeScheduler
		/// constants. Otherwise the stack is left as it is.
		/// </summary>
		internal void IsStartToken()
		{
			EventPrompt ear = this.AllModifiers.Peek();

			if (ear.FinishTask > 0 || ear.LastResponse > 0)
			{
				this.AllModifiers.Pop();
				this.AllModifiers.Push(new EventPrompt(ear.LastResponse, FakeScheduler.GenericFailure, ear.FinishTask, FakeScheduler.Shipped));
			}
		}
	}
	
	#endregion

	#region LeafMethodList
	/// <summary>
	/// Carries an ExcelFile plus integer and flag settings. ExtraLow must match the file's
	/// OptionsDates1904, which is why both the constructor and NotFound set it together with
	/// Executors.
	/// </summary>
	internal class LeafMethodList
	{
		[Borrower]
		internal ExcelFile Executors;
		internal int IdentitySym;
		internal int Disconnected;
		internal int ProxyDefault;
		internal int VarName;
		internal int BlinkTimer;
		internal int TenantTypeName;
		internal int CallConvMask;
		internal int RedirectUrl;
		internal bool ModifyRoutes;
		internal bool FormData;
		[Borrower]
		internal FakeTableIndex UsedNamespaces;
		internal int DataReplay;
		internal bool ExtraLow;

		/// <summary>
		/// RedirectUrl starts at 0. UsedNamespaces, DataReplay and FormData are not set here, so
		/// they keep their defaults: null, 0 and false. ExtraLow is false when no file is given.
		/// </summary>
		internal LeafMethodList(ExcelFile Publisher, int Flushes, int LocalType, int ServiceBus, int ConnectionId, int ExpiresColumn, int IsManaged, int MissingElement, bool RetrieveRowKey)
		{
			Executors = Publisher;
			IdentitySym = Flushes;
			Disconnected = LocalType;
			ProxyDefault = ServiceBus;
			VarName = ConnectionId;
			BlinkTimer = ExpiresColumn;
			TenantTypeName = IsManaged;
			CallConvMask = MissingElement;
			RedirectUrl = 0;
			ModifyRoutes = RetrieveRowKey;

			ExtraLow = Publisher == null ? false : Publisher.OptionsDates1904;
		}

		/// <summary>
		/// MemberwiseClone gives a shallow copy. The clone shares the same ExcelFile and
		/// FakeTableIndex objects but gets its own copies of the ints and flags.
		/// </summary>
		internal LeafMethodList RunSingle()
		{
			return (LeafMethodList)MemberwiseClone();
		}

		/// <summary>
		/// Forwards to the file's GetCommitPoint. With no file attached, the call has no effect.
		/// </summary>
		internal void CleanName(TUnsupportedFormulaErrorType DumbName, string DataUnitType)
		{
			if (Executors != null)
			{
				Executors.GetCommitPoint(DumbName, DataUnitType);
			}
		}

		/// <summary>
		/// Replaces the file and refreshes ExtraLow from it. Passing null throws when
		/// OptionsDates1904 is read.
		/// </summary>
		internal void NotFound(ExcelFile CacheKey)
		{
			Executors = CacheKey;
			ExtraLow = CacheKey.OptionsDates1904;
		}
	}
	#endregion

	#region ResolveResult
	/// <summary>
	/// A holder for an ExcelFile reference, an optional string and three ints.
	/// </summary>
	internal class ResolveResult
	{
		[Borrower]
		public ExcelFile TheCache;
		internal string LockErr;
		internal int RemoveFirst;
		internal int Constants;
		internal int SignRequest;

		/// <summary>
		/// Chains to the five-argument constructor with LockErr set to null.
		/// </summary>
		internal ResolveResult(ExcelFile VirtualPaths, int WhenExpression, int IsString, int UpperBound)
			: this(VirtualPaths, null, WhenExpression, IsString, UpperBound)
		{		
		}

		internal ResolveResult(ExcelFile MessageOrdinal, string TextView, int FirstChild, int ElementType, int WebsiteUrl)
		{
			TheCache = MessageOrdinal;
			LockErr = TextView;
			RemoveFirst = FirstChild;
			Constants = ElementType;
			SignRequest = WebsiteUrl;
		}
	}
	#endregion


}//FlexCel.Core
