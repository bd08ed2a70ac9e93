/*
 * Builds two static lookup tables between TShapeType values and their shape-name strings. SetWhere
 * fills TimeoutState, the value-to-name direction, from a literal table. GetColors then derives
 * Refire, the name-to-value direction, by enumerating every TShapeType value and looking it up in
 * TimeoutState. Both tables are built once by the type initializer, and the order in which they
 * are built matters.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal struct StaticVisitor
	{
		/// <summary>
		/// Shape values with no entry in TimeoutState are left out, so looking up Refire by their
		/// name fails. Dictionary.Add throws ArgumentException on a repeated key, so every name
		/// kept must be unique or type initialization fails.
		/// </summary>
		static private Dictionary<string, TShapeType> GetColors()
		{
			Dictionary<string, TShapeType> Result = new Dictionary<string, TShapeType>();

            // The values come from Address.CreateStore(typeof(TShapeType)). Each value that passes
            // the filter adds one name-to-value pair.
            foreach (TShapeType Ts in Address.CreateStore(typeof(TShapeType)))
            {
                switch (Ts)
                {
                    // Arrow shares "rightArrow" with RightArrow. Skipping Arrow avoids a duplicate
                    // Add and makes Refire["rightArrow"] return RightArrow, while
                    // TimeoutState[Arrow] still gives "rightArrow". NotPrimitive has no entry in
                    // the table, so the ContainsKey test would skip it anyway.
                    case TShapeType.NotPrimitive:
                    case TShapeType.Arrow:
                        break;

                    default:
                        // ContainsKey is tested first because the indexer throws
                        // KeyNotFoundException for a value with no name.
                        if (TimeoutState.ContainsKey(Ts))
                            Result.Add(TimeoutState[Ts], Ts);
                        break;
                }
            }

			return Result;
		}

		/// <summary>
		/// Builds the value-to-name table. The collection initializer calls Add, so a repeated key
		/// would throw during type initialization. Names may repeat here (Arrow and RightArrow),
		/// but any other repeated name would also have to be excluded in GetColors.
		/// </summary>
		static private Dictionary<TShapeType, string> SetWhere()
		{
			// Some names differ from their enum members: Trapezoid2007 maps to "trapezoid", Seal4
			// to "star4", Star to "star5" and WedgeRRectCallout to "wedgeRoundRectCallout".
			// Lookups use the default string comparer, which is case-sensitive, so "Rect" does not
			// find "rect".
			return new Dictionary<TShapeType, string>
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
				{ TShapeType.Snip1Rect, "snip1Rect"},
				{ TShapeType.Snip2SameRect, "snip2SameRect" },
				{ TShapeType.Snip2DiagRect, "snip2DiagRect" },
				{ TShapeType.Plaque, "plaque" },
				{ TShapeType.Ellipse, "ellipse" },
				{ TShapeType.Teardrop, "teardrop" },
				{ TShapeType.HomePlate, "homePlate" }	,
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
		}


		/// <summary>
		/// Static field initializers run in textual order, so TimeoutState is filled before
		/// GetColors reads it for Refire. Swapping these two lines would make GetColors read a null
		/// TimeoutState, and the first use of the type would fail with TypeInitializationException.
		/// </summary>
		static internal Dictionary<TShapeType, string> TimeoutState = SetWhere();
		/// <summary>
		/// For example, Refire["star5"] gives Star and Refire["rightArrow"] gives RightArrow, while
		/// a name outside the table throws KeyNotFoundException from the indexer.
		/// </summary>
		static internal Dictionary<string, TShapeType> Refire = GetColors();
	}
}
