/*
 * Keeps a two-way lookup between TShapeType values and shape name strings. Configuration builds
 * the type-to-name table by hand, and NestedTypes inverts it into the name-to-type table, so the
 * forward table must exist before the reverse one is built. Both tables are built once, before the
 * type is first used, and are then shared through static fields. An exception while building
 * either one surfaces as a TypeInitializationException, and every later access to the type throws
 * again.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
	/// <summary>
	/// Holds no instance state; every member is static, so an instance of this struct carries
	/// nothing.
	/// </summary>
	internal struct LinesRenderer
	{
		/// <summary>
		/// Forward table from type to name, and it must stay declared above ShouldEmbedUrl. Static
		/// field initializers run in textual order, so swapping the two lines would make
		/// NestedTypes read a null TextBlock and throw NullReferenceException inside the type
		/// initializer.
		/// </summary>
		static internal Dictionary<TShapeType, string> TextBlock = Configuration();
		/// <summary>
		/// Reverse table from name to type. Keys use the default case-sensitive string comparer, so
		/// "rect" finds Rectangle, while "Rect" finds nothing and the indexer throws
		/// KeyNotFoundException.
		/// </summary>
		static internal Dictionary<string, TShapeType> ShouldEmbedUrl = NestedTypes();

		/// <summary>
		/// Builds the reverse table by walking TShapeType values rather than the forward table
		/// itself, so each enum value decides on its own whether it gets a reverse entry; a value
		/// with no forward entry simply gets none. Each call returns a new dictionary, and the
		/// static initializer is its only caller.
		/// </summary>
		static private Dictionary<string, TShapeType> NestedTypes()
		{
			Dictionary<string, TShapeType> result = new Dictionary<string, TShapeType>();

			// If the sequence yields the same value twice, the second Add throws ArgumentException
			// for the repeated key.
			foreach (TShapeType prst in QSimReset.GetPercentile(typeof(TShapeType)))
			{
				switch (prst)
				{
					// NotPrimitive has no forward entry, so the ContainsKey test below would leave
					// it out as well.
					case TShapeType.NotPrimitive:
					// Arrow and RightArrow both map to "rightArrow", and adding both would throw
					// ArgumentException on the repeated key. Skipping Arrow makes "rightArrow"
					// invert to RightArrow. Traced: TextBlock[Arrow] is "rightArrow" and
					// ShouldEmbedUrl["rightArrow"] is RightArrow, so a round trip turns Arrow into
					// RightArrow.
					case TShapeType.Arrow:
						continue;
					default:
						// Any other pair of types that share one name in Configuration must join
						// the skip list above, or Add throws here and the whole type fails to
						// initialize. Checking ContainsKey before the indexer avoids
						// KeyNotFoundException for types the table lacks.
						if (TextBlock.ContainsKey(prst)) result.Add(TextBlock[prst], prst);
						break;
				}
			}

			// Holds one entry for each forward entry the enumeration reached, minus Arrow. If
			// every enum value is reached once, that is one fewer than TextBlock.Count.
			return result;
		}

		/// <summary>
		/// Hand-written forward table from shape type to name. The names cannot be derived from
		/// enum member names: Seal4 maps to "star4", Star to "star5", Trapezoid2007 to "trapezoid"
		/// and WedgeRRectCallout to "wedgeRoundRectCallout". A new shape type needs its own line
		/// here before either table knows it.
		/// </summary>
		static private Dictionary<TShapeType, string> Configuration()
		{
			// The collection initializer calls Add once per pair, so a repeated key throws
			// ArgumentException during type initialization. A repeated value is allowed here but
			// must also be skipped in NestedTypes. For a type left out of the table, such as
			// NotPrimitive, TextBlock's indexer throws KeyNotFoundException.
			return new Dictionary<TShapeType, string>
				{
					{ TShapeType.Line, "line"},
					{ TShapeType.LineInv, "lineInv"},
					{ TShapeType.IsocelesTriangle, "triangle"},
					{ TShapeType.RightTriangle, "rtTriangle"},
					{ TShapeType.Rectangle, "rect"},
					{ TShapeType.Diamond, "diamond"},
					{ TShapeType.Parallelogram, "parallelogram"},
					{ TShapeType.Trapezoid2007, "trapezoid"},
					{ TShapeType.NonIsoscelesTrapezoid, "nonIsoscelesTrapezoid"},
					{ TShapeType.Pentagon, "pentagon"},
					{ TShapeType.Hexagon, "hexagon"},
					{ TShapeType.Heptagon, "heptagon"},
					{ TShapeType.Octagon, "octagon"},
					{ TShapeType.Decagon, "decagon"},
					{ TShapeType.Dodecagon, "dodecagon"},
					{ TShapeType.Seal4, "star4"},
					{ TShapeType.Star, "star5"},
					{ TShapeType.Star6, "star6"},
					{ TShapeType.Star7, "star7"},
					{ TShapeType.Seal8, "star8"},
					{ TShapeType.Star10, "star10"},
					{ TShapeType.Star12, "star12"},
					{ TShapeType.Seal16, "star16"},
					{ TShapeType.Seal24, "star24"},
					{ TShapeType.Seal32, "star32"},
					{ TShapeType.RoundRectangle, "roundRect"},
					{ TShapeType.Round1Rect, "round1Rect"},
					{ TShapeType.Round2SameRect, "round2SameRect"},
					{ TShapeType.Round2DiagRect, "round2DiagRect"},
					{ TShapeType.SnipRoundRect, "snipRoundRect"},
					{ TShapeType.Snip1Rect, "snip1Rect"},
					{ TShapeType.Snip2SameRect, "snip2SameRect"},
					{ TShapeType.Snip2DiagRect, "snip2DiagRect"},
					{ TShapeType.Plaque, "plaque"},
					{ TShapeType.Ellipse, "ellipse"},
					{ TShapeType.Teardrop, "teardrop"},
					{ TShapeType.HomePlate, "homePlate"},
					{ TShapeType.Chevron, "chevron"},
					{ TShapeType.PieWedge, "pieWedge"},
					{ TShapeType.Pie, "pie"},
					{ TShapeType.BlockArc, "blockArc"},
					{ TShapeType.Donut, "donut"},
					{ TShapeType.NoSmoking, "noSmoking"},
					{ TShapeType.Arrow, "rightArrow"},
					{ TShapeType.RightArrow, "rightArrow"},
					{ TShapeType.LeftArrow, "leftArrow"},
					{ TShapeType.UpArrow, "upArrow"},
					{ TShapeType.DownArrow, "downArrow"},
					{ TShapeType.StripedRightArrow, "stripedRightArrow"},
					{ TShapeType.NotchedRightArrow, "notchedRightArrow"},
					{ TShapeType.BentUpArrow, "bentUpArrow"},
					{ TShapeType.LeftRightArrow, "leftRightArrow"},
					{ TShapeType.UpDownArrow, "upDownArrow"},
					{ TShapeType.LeftUpArrow, "leftUpArrow"},
					{ TShapeType.LeftRightUpArrow, "leftRightUpArrow"},
					{ TShapeType.QuadArrow, "quadArrow"},
					{ TShapeType.LeftArrowCallout, "leftArrowCallout"},
					{ TShapeType.RightArrowCallout, "rightArrowCallout"},
					{ TShapeType.UpArrowCallout, "upArrowCallout"},
					{ TShapeType.DownArrowCallout, "downArrowCallout"},
					{ TShapeType.LeftRightArrowCallout, "leftRightArrowCallout"},
					{ TShapeType.UpDownArrowCallout, "upDownArrowCallout"},
					{ TShapeType.QuadArrowCallout, "quadArrowCallout"},
					{ TShapeType.BentArrow, "bentArrow"},
					{ TShapeType.UturnArrow, "uturnArrow"},
					{ TShapeType.CircularArrow, "circularArrow"},
					{ TShapeType.LeftCircularArrow, "leftCircularArrow"},
					{ TShapeType.LeftRightCircularArrow, "leftRightCircularArrow"},
					{ TShapeType.CurvedRightArrow, "curvedRightArrow"},
					{ TShapeType.CurvedLeftArrow, "curvedLeftArrow"},
					{ TShapeType.CurvedUpArrow, "curvedUpArrow"},
					{ TShapeType.CurvedDownArrow, "curvedDownArrow"},
					{ TShapeType.SwooshArrow, "swooshArrow"},
					{ TShapeType.Cube, "cube"},
					{ TShapeType.Can, "can"},
					{ TShapeType.LightningBolt, "lightningBolt"},
					{ TShapeType.Heart, "heart"},
					{ TShapeType.Sun, "sun"},
					{ TShapeType.Moon, "moon"},
					{ TShapeType.SmileyFace, "smileyFace"},
					{ TShapeType.IrregularSeal1, "irregularSeal1"},
					{ TShapeType.IrregularSeal2, "irregularSeal2"},
					{ TShapeType.FoldedCorner, "foldedCorner"},
					{ TShapeType.Bevel, "bevel"},
					{ TShapeType.Frame, "frame"},
					{ TShapeType.HalfFrame, "halfFrame"},
					{ TShapeType.Corner, "corner"},
					{ TShapeType.DiagStripe, "diagStripe"},
					{ TShapeType.Chord, "chord"},
					{ TShapeType.Arc, "arc"},
					{ TShapeType.LeftBracket, "leftBracket"},
					{ TShapeType.RightBracket, "rightBracket"},
					{ TShapeType.LeftBrace, "leftBrace"},
					{ TShapeType.RightBrace, "rightBrace"},
					{ TShapeType.BracketPair, "bracketPair"},
					{ TShapeType.BracePair, "bracePair"},
					{ TShapeType.StraightConnector1, "straightConnector1"},
					{ TShapeType.BentConnector2, "bentConnector2"},
					{ TShapeType.BentConnector3, "bentConnector3"},
					{ TShapeType.BentConnector4, "bentConnector4"},
					{ TShapeType.BentConnector5, "bentConnector5"},
					{ TShapeType.CurvedConnector2, "curvedConnector2"},
					{ TShapeType.CurvedConnector3, "curvedConnector3"},
					{ TShapeType.CurvedConnector4, "curvedConnector4"},
					{ TShapeType.CurvedConnector5, "curvedConnector5"},
					{ TShapeType.Callout1, "callout1"},
					{ TShapeType.Callout2, "callout2"},
					{ TShapeType.Callout3, "callout3"},
					{ TShapeType.AccentCallout1, "accentCallout1"},
					{ TShapeType.AccentCallout2, "accentCallout2"},
					{ TShapeType.AccentCallout3, "accentCallout3"},
					{ TShapeType.BorderCallout1, "borderCallout1"},
					{ TShapeType.BorderCallout2, "borderCallout2"},
					{ TShapeType.BorderCallout3, "borderCallout3"},
					{ TShapeType.AccentBorderCallout1, "accentBorderCallout1"},
					{ TShapeType.AccentBorderCallout2, "accentBorderCallout2"},
					{ TShapeType.AccentBorderCallout3, "accentBorderCallout3"},
					{ TShapeType.WedgeRectCallout, "wedgeRectCallout"},
					{ TShapeType.WedgeRRectCallout, "wedgeRoundRectCallout"},
					{ TShapeType.WedgeEllipseCallout, "wedgeEllipseCallout"},
					{ TShapeType.CloudCallout, "cloudCallout"},
					{ TShapeType.Cloud, "cloud"},
					{ TShapeType.Ribbon, "ribbon"},
					{ TShapeType.Ribbon2, "ribbon2"},
					{ TShapeType.EllipseRibbon, "ellipseRibbon"},
					{ TShapeType.EllipseRibbon2, "ellipseRibbon2"},
					{ TShapeType.LeftRightRibbon, "leftRightRibbon"},
					{ TShapeType.VerticalScroll, "verticalScroll"},
					{ TShapeType.HorizontalScroll, "horizontalScroll"},
					{ TShapeType.Wave, "wave"},
					{ TShapeType.DoubleWave, "doubleWave"},
					{ TShapeType.Plus, "plus"},
					{ TShapeType.FlowChartProcess, "flowChartProcess"},
					{ TShapeType.FlowChartDecision, "flowChartDecision"},
					{ TShapeType.FlowChartInputOutput, "flowChartInputOutput"},
					{ TShapeType.FlowChartPredefinedProcess, "flowChartPredefinedProcess"},
					{ TShapeType.FlowChartInternalStorage, "flowChartInternalStorage"},
					{ TShapeType.FlowChartDocument, "flowChartDocument"},
					{ TShapeType.FlowChartMultidocument, "flowChartMultidocument"},
					{ TShapeType.FlowChartTerminator, "flowChartTerminator"},
					{ TShapeType.FlowChartPreparation, "flowChartPreparation"},
					{ TShapeType.FlowChartManualInput, "flowChartManualInput"},
					{ TShapeType.FlowChartManualOperation, "flowChartManualOperation"},
					{ TShapeType.FlowChartConnector, "flowChartConnector"},
					{ TShapeType.FlowChartPunchedCard, "flowChartPunchedCard"},
					{ TShapeType.FlowChartPunchedTape, "flowChartPunchedTape"},
					{ TShapeType.FlowChartSummingJunction, "flowChartSummingJunction"},
					{ TShapeType.FlowChartOr, "flowChartOr"},
					{ TShapeType.FlowChartCollate, "flowChartCollate"},
					{ TShapeType.FlowChartSort, "flowChartSort"},
					{ TShapeType.FlowChartExtract, "flowChartExtract"},
					{ TShapeType.FlowChartMerge, "flowChartMerge"},
					{ TShapeType.FlowChartOfflineStorage, "flowChartOfflineStorage"},
					{ TShapeType.FlowChartOnlineStorage, "flowChartOnlineStorage"},
					{ TShapeType.FlowChartMagneticTape, "flowChartMagneticTape"},
					{ TShapeType.FlowChartMagneticDisk, "flowChartMagneticDisk"},
					{ TShapeType.FlowChartMagneticDrum, "flowChartMagneticDrum"},
					{ TShapeType.FlowChartDisplay, "flowChartDisplay"},
					{ TShapeType.FlowChartDelay, "flowChartDelay"},
					{ TShapeType.FlowChartAlternateProcess, "flowChartAlternateProcess"},
					{ TShapeType.FlowChartOffpageConnector, "flowChartOffpageConnector"},
					{ TShapeType.ActionButtonBlank, "actionButtonBlank"},
					{ TShapeType.ActionButtonHome, "actionButtonHome"},
					{ TShapeType.ActionButtonHelp, "actionButtonHelp"},
					{ TShapeType.ActionButtonInformation, "actionButtonInformation"},
					{ TShapeType.ActionButtonForwardNext, "actionButtonForwardNext"},
					{ TShapeType.ActionButtonBackPrevious, "actionButtonBackPrevious"},
					{ TShapeType.ActionButtonEnd, "actionButtonEnd"},
					{ TShapeType.ActionButtonBeginning, "actionButtonBeginning"},
					{ TShapeType.ActionButtonReturn, "actionButtonReturn"},
					{ TShapeType.ActionButtonDocument, "actionButtonDocument"},
					{ TShapeType.ActionButtonSound, "actionButtonSound"},
					{ TShapeType.ActionButtonMovie, "actionButtonMovie"},
					{ TShapeType.Gear6, "gear6"},
					{ TShapeType.Gear9, "gear9"},
					{ TShapeType.Funnel, "funnel"},
					{ TShapeType.MathPlus, "mathPlus"},
					{ TShapeType.MathMinus, "mathMinus"},
					{ TShapeType.MathMultiply, "mathMultiply"},
					{ TShapeType.MathDivide, "mathDivide"},
					{ TShapeType.MathEqual, "mathEqual"},
					{ TShapeType.MathNotEqual, "mathNotEqual"},
					{ TShapeType.CornerTabs, "cornerTabs"},
					{ TShapeType.SquareTabs, "squareTabs"},
					{ TShapeType.PlaqueTabs, "plaqueTabs"},
					{ TShapeType.ChartX, "chartX"},
					{ TShapeType.ChartStar, "chartStar"},
					{ TShapeType.ChartPlus, "chartPlus"},
				};
		}
	}
}
