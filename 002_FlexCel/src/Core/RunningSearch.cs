/*
 * Maps shape kinds to their preset names and back again, using two static dictionaries filled by
 * static field initializers. TypeUri is a fixed table from TShapeType to a case-sensitive name
 * such as "rect". EnterBusy builds EventLog from it by walking the values that
 * ActionCallBase.IsAliasUsed returns for TShapeType, adding the reverse pair for each one found in
 * TypeUri. Dictionary.Add throws on a duplicate key, so the reverse map can be built only while no
 * two kept shape kinds share a name. Arrow is skipped because it shares a name with RightArrow.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal struct RunningSearch
	{
		/// <summary>
		/// Every name in the result comes from TypeUri. A shape kind missing from TypeUri gets no
		/// reverse entry, so looking up its name in EventLog fails.
		/// </summary>
		private static Dictionary<string, TShapeType> EnterBusy()
		{
			Dictionary<string, TShapeType> ret = new Dictionary<string, TShapeType>();
			// Only the values that IsAliasUsed yields are considered. A TypeUri entry whose kind
			// it does not yield gets no reverse entry.
			foreach (TShapeType st in ActionCallBase.IsAliasUsed(typeof(TShapeType)))
			{
				switch (st)
				{
					// NotPrimitive is left out of the reverse map.
					case TShapeType.NotPrimitive: continue;
					// Arrow and RightArrow both map to "rightArrow" in TypeUri. Skipping Arrow
					// makes the name resolve to RightArrow and keeps Add from throwing on the
					// duplicate key.
					case TShapeType.Arrow: continue;
				}

				// Checking ContainsKey before using the indexer avoids a KeyNotFoundException for
				// kinds that have no name. If IsAliasUsed yielded the same kind twice, Add would
				// throw here.
				if (TypeUri.ContainsKey(st))
					ret.Add(TypeUri[st], st);
			}
			return ret;
		}

		/// <summary>
		/// A fixed forward table. Add throws on a repeated shape kind, so each kind may appear only
		/// once. A name may repeat only where EnterBusy skips all but one of the kinds that use it.
		/// </summary>
		private static Dictionary<TShapeType, string> UpdateTemplate()
		{


			Dictionary<TShapeType, string> ret = new Dictionary<TShapeType, string>();
			ret.Add(TShapeType.Line, "line");
			ret.Add(TShapeType.LineInv, "lineInv");
			// Names need not match the enum member names. IsocelesTriangle maps to "triangle" and
			// RightTriangle maps to "rtTriangle".
			ret.Add(TShapeType.IsocelesTriangle, "triangle");
			ret.Add(TShapeType.RightTriangle, "rtTriangle");
			ret.Add(TShapeType.Rectangle, "rect");
			ret.Add(TShapeType.Diamond, "diamond");
			ret.Add(TShapeType.Parallelogram, "parallelogram");
			// Trapezoid2007 owns "trapezoid", so a reverse lookup of that name gives
			// Trapezoid2007.
			ret.Add(TShapeType.Trapezoid2007, "trapezoid");
			ret.Add(TShapeType.NonIsoscelesTrapezoid, "nonIsoscelesTrapezoid");
			ret.Add(TShapeType.Pentagon, "pentagon");
			ret.Add(TShapeType.Hexagon, "hexagon");
			ret.Add(TShapeType.Heptagon, "heptagon");
			ret.Add(TShapeType.Octagon, "octagon");
			ret.Add(TShapeType.Decagon, "decagon");
			ret.Add(TShapeType.Dodecagon, "dodecagon");
			// The Seal and Star kinds share one "starN" naming, so "star4" resolves back to Seal4
			// and "star5" resolves back to Star.
			ret.Add(TShapeType.Seal4, "star4");
			ret.Add(TShapeType.Star, "star5");
			ret.Add(TShapeType.Star6, "star6");
			ret.Add(TShapeType.Star7, "star7");
			ret.Add(TShapeType.Seal8, "star8");
			ret.Add(TShapeType.Star10, "star10");
			ret.Add(TShapeType.Star12, "star12");
			ret.Add(TShapeType.Seal16, "star16");
			ret.Add(TShapeType.Seal24, "star24");
			ret.Add(TShapeType.Seal32, "star32");
			ret.Add(TShapeType.RoundRectangle, "roundRect");
			ret.Add(TShapeType.Round1Rect, "round1Rect");
			ret.Add(TShapeType.Round2SameRect, "round2SameRect");
			ret.Add(TShapeType.Round2DiagRect, "round2DiagRect");
			ret.Add(TShapeType.SnipRoundRect, "snipRoundRect");
			ret.Add(TShapeType.Snip1Rect, "snip1Rect");
			ret.Add(TShapeType.Snip2SameRect, "snip2SameRect");
			ret.Add(TShapeType.Snip2DiagRect, "snip2DiagRect");
			ret.Add(TShapeType.Plaque, "plaque");
			ret.Add(TShapeType.Ellipse, "ellipse");
			ret.Add(TShapeType.Teardrop, "teardrop");
			ret.Add(TShapeType.HomePlate, "homePlate");
			ret.Add(TShapeType.Chevron, "chevron");
			ret.Add(TShapeType.PieWedge, "pieWedge");
			ret.Add(TShapeType.Pie, "pie");
			ret.Add(TShapeType.BlockArc, "blockArc");
			ret.Add(TShapeType.Donut, "donut");
			ret.Add(TShapeType.NoSmoking, "noSmoking");
			// The same name as RightArrow on the next line. A forward lookup of Arrow works, but
			// EnterBusy skips Arrow, so the name maps back only to RightArrow.
			ret.Add(TShapeType.Arrow, "rightArrow");
			ret.Add(TShapeType.RightArrow, "rightArrow");
			ret.Add(TShapeType.LeftArrow, "leftArrow");
			ret.Add(TShapeType.UpArrow, "upArrow");
			ret.Add(TShapeType.DownArrow, "downArrow");
			ret.Add(TShapeType.StripedRightArrow, "stripedRightArrow");
			ret.Add(TShapeType.NotchedRightArrow, "notchedRightArrow");
			ret.Add(TShapeType.BentUpArrow, "bentUpArrow");
			ret.Add(TShapeType.LeftRightArrow, "leftRightArrow");
			ret.Add(TShapeType.UpDownArrow, "upDownArrow");
			ret.Add(TShapeType.LeftUpArrow, "leftUpArrow");
			ret.Add(TShapeType.LeftRightUpArrow, "leftRightUpArrow");
			ret.Add(TShapeType.QuadArrow, "quadArrow");
			ret.Add(TShapeType.LeftArrowCallout, "leftArrowCallout");
			ret.Add(TShapeType.RightArrowCallout, "rightArrowCallout");
			ret.Add(TShapeType.UpArrowCallout, "upArrowCallout");
			ret.Add(TShapeType.DownArrowCallout, "downArrowCallout");
			ret.Add(TShapeType.LeftRightArrowCallout, "leftRightArrowCallout");
			ret.Add(TShapeType.UpDownArrowCallout, "upDownArrowCallout");
			ret.Add(TShapeType.QuadArrowCallout, "quadArrowCallout");
			ret.Add(TShapeType.BentArrow, "bentArrow");
			ret.Add(TShapeType.UturnArrow, "uturnArrow");
			ret.Add(TShapeType.CircularArrow, "circularArrow");
			ret.Add(TShapeType.LeftCircularArrow, "leftCircularArrow");
			ret.Add(TShapeType.LeftRightCircularArrow, "leftRightCircularArrow");
			ret.Add(TShapeType.CurvedRightArrow, "curvedRightArrow");
			ret.Add(TShapeType.CurvedLeftArrow, "curvedLeftArrow");
			ret.Add(TShapeType.CurvedUpArrow, "curvedUpArrow");
			ret.Add(TShapeType.CurvedDownArrow, "curvedDownArrow");
			ret.Add(TShapeType.SwooshArrow, "swooshArrow");
			ret.Add(TShapeType.Cube, "cube");
			ret.Add(TShapeType.Can, "can");
			ret.Add(TShapeType.LightningBolt, "lightningBolt");
			ret.Add(TShapeType.Heart, "heart");
			ret.Add(TShapeType.Sun, "sun");
			ret.Add(TShapeType.Moon, "moon");
			ret.Add(TShapeType.SmileyFace, "smileyFace");
			ret.Add(TShapeType.IrregularSeal1, "irregularSeal1");
			ret.Add(TShapeType.IrregularSeal2, "irregularSeal2");
			ret.Add(TShapeType.FoldedCorner, "foldedCorner");
			ret.Add(TShapeType.Bevel, "bevel");
			ret.Add(TShapeType.Frame, "frame");
			ret.Add(TShapeType.HalfFrame, "halfFrame");
			ret.Add(TShapeType.Corner, "corner");
			ret.Add(TShapeType.DiagStripe, "diagStripe");
			ret.Add(TShapeType.Chord, "chord");
			ret.Add(TShapeType.Arc, "arc");
			ret.Add(TShapeType.LeftBracket, "leftBracket");
			ret.Add(TShapeType.RightBracket, "rightBracket");
			ret.Add(TShapeType.LeftBrace, "leftBrace");
			ret.Add(TShapeType.RightBrace, "rightBrace");
			ret.Add(TShapeType.BracketPair, "bracketPair");
			ret.Add(TShapeType.BracePair, "bracePair");
			ret.Add(TShapeType.StraightConnector1, "straightConnector1");
			ret.Add(TShapeType.BentConnector2, "bentConnector2");
			ret.Add(TShapeType.BentConnector3, "bentConnector3");
			ret.Add(TShapeType.BentConnector4, "bentConnector4");
			ret.Add(TShapeType.BentConnector5, "bentConnector5");
			ret.Add(TShapeType.CurvedConnector2, "curvedConnector2");
			ret.Add(TShapeType.CurvedConnector3, "curvedConnector3");
			ret.Add(TShapeType.CurvedConnector4, "curvedConnector4");
			ret.Add(TShapeType.CurvedConnector5, "curvedConnector5");
			ret.Add(TShapeType.Callout1, "callout1");
			ret.Add(TShapeType.Callout2, "callout2");
			ret.Add(TShapeType.Callout3, "callout3");
			ret.Add(TShapeType.AccentCallout1, "accentCallout1");
			ret.Add(TShapeType.AccentCallout2, "accentCallout2");
			ret.Add(TShapeType.AccentCallout3, "accentCallout3");
			ret.Add(TShapeType.BorderCallout1, "borderCallout1");
			ret.Add(TShapeType.BorderCallout2, "borderCallout2");
			ret.Add(TShapeType.BorderCallout3, "borderCallout3");
			ret.Add(TShapeType.AccentBorderCallout1, "accentBorderCallout1");
			ret.Add(TShapeType.AccentBorderCallout2, "accentBorderCallout2");
			ret.Add(TShapeType.AccentBorderCallout3, "accentBorderCallout3");
			ret.Add(TShapeType.WedgeRectCallout, "wedgeRectCallout");
			// The key is WedgeRRectCallout, but the name spells out "wedgeRoundRectCallout". The
			// reverse lookup needs the full spelling.
			ret.Add(TShapeType.WedgeRRectCallout, "wedgeRoundRectCallout");
			ret.Add(TShapeType.WedgeEllipseCallout, "wedgeEllipseCallout");
			ret.Add(TShapeType.CloudCallout, "cloudCallout");
			ret.Add(TShapeType.Cloud, "cloud");
			ret.Add(TShapeType.Ribbon, "ribbon");
			ret.Add(TShapeType.Ribbon2, "ribbon2");
			ret.Add(TShapeType.EllipseRibbon, "ellipseRibbon");
			ret.Add(TShapeType.EllipseRibbon2, "ellipseRibbon2");
			ret.Add(TShapeType.LeftRightRibbon, "leftRightRibbon");
			ret.Add(TShapeType.VerticalScroll, "verticalScroll");
			ret.Add(TShapeType.HorizontalScroll, "horizontalScroll");
			ret.Add(TShapeType.Wave, "wave");
			ret.Add(TShapeType.DoubleWave, "doubleWave");
			ret.Add(TShapeType.Plus, "plus");
			ret.Add(TShapeType.FlowChartProcess, "flowChartProcess");
			ret.Add(TShapeType.FlowChartDecision, "flowChartDecision");
			ret.Add(TShapeType.FlowChartInputOutput, "flowChartInputOutput");
			ret.Add(TShapeType.FlowChartPredefinedProcess, "flowChartPredefinedProcess");
			ret.Add(TShapeType.FlowChartInternalStorage, "flowChartInternalStorage");
			ret.Add(TShapeType.FlowChartDocument, "flowChartDocument");
			ret.Add(TShapeType.FlowChartMultidocument, "flowChartMultidocument");
			ret.Add(TShapeType.FlowChartTerminator, "flowChartTerminator");
			ret.Add(TShapeType.FlowChartPreparation, "flowChartPreparation");
			ret.Add(TShapeType.FlowChartManualInput, "flowChartManualInput");
			ret.Add(TShapeType.FlowChartManualOperation, "flowChartManualOperation");
			ret.Add(TShapeType.FlowChartConnector, "flowChartConnector");
			ret.Add(TShapeType.FlowChartPunchedCard, "flowChartPunchedCard");
			ret.Add(TShapeType.FlowChartPunchedTape, "flowChartPunchedTape");
			ret.Add(TShapeType.FlowChartSummingJunction, "flowChartSummingJunction");
			ret.Add(TShapeType.FlowChartOr, "flowChartOr");
			ret.Add(TShapeType.FlowChartCollate, "flowChartCollate");
			ret.Add(TShapeType.FlowChartSort, "flowChartSort");
			ret.Add(TShapeType.FlowChartExtract, "flowChartExtract");
			ret.Add(TShapeType.FlowChartMerge, "flowChartMerge");
			ret.Add(TShapeType.FlowChartOfflineStorage, "flowChartOfflineStorage");
			ret.Add(TShapeType.FlowChartOnlineStorage, "flowChartOnlineStorage");
			ret.Add(TShapeType.FlowChartMagneticTape, "flowChartMagneticTape");
			ret.Add(TShapeType.FlowChartMagneticDisk, "flowChartMagneticDisk");
			ret.Add(TShapeType.FlowChartMagneticDrum, "flowChartMagneticDrum");
			ret.Add(TShapeType.FlowChartDisplay, "flowChartDisplay");
			ret.Add(TShapeType.FlowChartDelay, "flowChartDelay");
			ret.Add(TShapeType.FlowChartAlternateProcess, "flowChartAlternateProcess");
			ret.Add(TShapeType.FlowChartOffpageConnector, "flowChartOffpageConnector");
			ret.Add(TShapeType.ActionButtonBlank, "actionButtonBlank");
			ret.Add(TShapeType.ActionButtonHome, "actionButtonHome");
			ret.Add(TShapeType.ActionButtonHelp, "actionButtonHelp");
			ret.Add(TShapeType.ActionButtonInformation, "actionButtonInformation");
			ret.Add(TShapeType.ActionButtonForwardNext, "actionButtonForwardNext");
			ret.Add(TShapeType.ActionButtonBackPrevious, "actionButtonBackPrevious");
			ret.Add(TShapeType.ActionButtonEnd, "actionButtonEnd");
			ret.Add(TShapeType.ActionButtonBeginning, "actionButtonBeginning");
			ret.Add(TShapeType.ActionButtonReturn, "actionButtonReturn");
			ret.Add(TShapeType.ActionButtonDocument, "actionButtonDocument");
			ret.Add(TShapeType.ActionButtonSound, "actionButtonSound");
			ret.Add(TShapeType.ActionButtonMovie, "actionButtonMovie");
			ret.Add(TShapeType.Gear6, "gear6");
			ret.Add(TShapeType.Gear9, "gear9");
			ret.Add(TShapeType.Funnel, "funnel");
			ret.Add(TShapeType.MathPlus, "mathPlus");
			ret.Add(TShapeType.MathMinus, "mathMinus");
			ret.Add(TShapeType.MathMultiply, "mathMultiply");
			ret.Add(TShapeType.MathDivide, "mathDivide");
			ret.Add(TShapeType.MathEqual, "mathEqual");
			ret.Add(TShapeType.MathNotEqual, "mathNotEqual");
			ret.Add(TShapeType.CornerTabs, "cornerTabs");
			ret.Add(TShapeType.SquareTabs, "squareTabs");
			ret.Add(TShapeType.PlaqueTabs, "plaqueTabs");
			ret.Add(TShapeType.ChartX, "chartX");
			ret.Add(TShapeType.ChartStar, "chartStar");
			ret.Add(TShapeType.ChartPlus, "chartPlus");

            return ret;
        }

        /// <summary>
        /// Static initializers run in textual order, so TypeUri is filled before EnterBusy reads
        /// it. Placing EventLog above this line would make EnterBusy see a null TypeUri and throw
        /// while the type is being initialized.
        /// </summary>
        internal static Dictionary<TShapeType, string> TypeUri = UpdateTemplate();

		/// <summary>
		/// Reverse lookups use the default case-sensitive string comparer, so "rect" is found but
		/// "Rect" is not.
		/// </summary>
		internal static Dictionary<string, TShapeType> EventLog = EnterBusy();
    }
}
