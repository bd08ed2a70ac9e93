/*
 * Keeps two static lookup tables between TShapeType values and the strings used to write shapes.
 * StartElement maps each listed shape to its string, and TicksPerMs maps those strings back to
 * shapes. SetQueue fills StartElement entry by entry. CheckObject then builds the reverse table:
 * it walks the enum values yielded by SearchMode.VisitDeepAlias and keeps those found in
 * StartElement. Static field initializers run in textual order, and CheckObject reads
 * StartElement, so the two fields depend on their declaration order. Both tables use the default
 * string comparer, so reverse lookups are case-sensitive.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
    /// <summary>
    /// Defines a shape in the drawing layer.
    /// </summary>
    internal struct Launchpad3
    {
        /// <summary>
        /// Information about the strings used to write a shape to an output stream. 
        /// </summary>
        internal static Dictionary<TShapeType, string> StartElement = SetQueue();

        /// <summary>
        /// Walks the enum values rather than StartElement, so a shape with no string gets no
        /// reverse entry. A string reached from two shapes would make Add throw ArgumentException
        /// unless one of them is skipped below. For example, Star yields the pair ("star5", Star).
        /// </summary>
        private static Dictionary<string, TShapeType> CheckObject()
        {
            Dictionary<string, TShapeType> d = new Dictionary<string, TShapeType>();
            
            // The foreach casts each yielded element to TShapeType. If the same value were yielded
            // twice and it has an entry in StartElement, the second Add would throw.
            foreach(TShapeType s in SearchMode.VisitDeepAlias(typeof(TShapeType)))
            {
                switch (s)
                {
                    // Arrow shares the string "rightArrow" with RightArrow, so skipping it keeps
                    // the duplicate key out and "rightArrow" reads back as RightArrow.
                    // NotPrimitive is skipped here whether or not StartElement holds it.
                    case TShapeType.NotPrimitive:
                    case TShapeType.Arrow:
                        continue;
                    default:
                        // ContainsKey comes first because the StartElement indexer throws
                        // KeyNotFoundException for a shape that was never added.
                        if (StartElement.ContainsKey(s))
                        {
                            d.Add(StartElement[s], s);
                        }                       
                        continue;
                }
            }
            return d;
        }

        /// <summary>
        /// Each Add throws ArgumentException on a repeated key, so every TShapeType may appear only
        /// once. Values may repeat, as "rightArrow" does for Arrow and RightArrow. Any such repeat
        /// needs a matching skip in CheckObject, or building TicksPerMs fails.
        /// </summary>
        private static Dictionary<TShapeType, string> SetQueue()
        {
            Dictionary<TShapeType, string> d= new Dictionary<TShapeType,string>();

            // Line and LineInv get separate strings, so they stay distinct shapes when read back
            // through TicksPerMs.
            d.Add(TShapeType.Line, "line");
            d.Add(TShapeType.LineInv, "lineInv");
            // Stored strings need not follow the enum names. IsocelesTriangle is written as
            // "triangle" and RightTriangle as "rtTriangle", so turning the enum name into text
            // would not give the same string as this table.
            d.Add(TShapeType.IsocelesTriangle, "triangle");
            d.Add(TShapeType.RightTriangle, "rtTriangle");
            d.Add(TShapeType.Rectangle, "rect");
            d.Add(TShapeType.Diamond, "diamond");
            d.Add(TShapeType.Parallelogram, "parallelogram");
            // Trapezoid2007 carries "trapezoid" while NonIsoscelesTrapezoid carries its own name,
            // so reading "trapezoid" back through TicksPerMs gives Trapezoid2007.
            d.Add(TShapeType.Trapezoid2007, "trapezoid");
            d.Add(TShapeType.NonIsoscelesTrapezoid, "nonIsoscelesTrapezoid");
            d.Add(TShapeType.Pentagon, "pentagon");
            d.Add(TShapeType.Hexagon, "hexagon");
            d.Add(TShapeType.Heptagon, "heptagon");
            d.Add(TShapeType.Octagon, "octagon");
            d.Add(TShapeType.Decagon, "decagon");
            d.Add(TShapeType.Dodecagon, "dodecagon");
            // The enum side mixes Seal and Star names, but every string follows one "star" plus
            // number pattern: Seal4 is "star4", Star is "star5", Seal8 is "star8" and Seal32 is
            // "star32".
            d.Add(TShapeType.Seal4, "star4");
            d.Add(TShapeType.Star, "star5");
            d.Add(TShapeType.Star6, "star6");
            d.Add(TShapeType.Star7, "star7");
            d.Add(TShapeType.Seal8, "star8");
            d.Add(TShapeType.Star10, "star10");
            d.Add(TShapeType.Star12, "star12");
            d.Add(TShapeType.Seal16, "star16");
            d.Add(TShapeType.Seal24, "star24");
            d.Add(TShapeType.Seal32, "star32");
            // RoundRectangle is shortened to "roundRect", while the rounded and snipped rectangle
            // variants that follow keep their enum names with a lower-case first letter.
            d.Add(TShapeType.RoundRectangle, "roundRect");
            d.Add(TShapeType.Round1Rect, "round1Rect");
            d.Add(TShapeType.Round2SameRect, "round2SameRect");
            d.Add(TShapeType.Round2DiagRect, "round2DiagRect");
            d.Add(TShapeType.SnipRoundRect, "snipRoundRect");
            d.Add(TShapeType.Snip1Rect, "snip1Rect");
            d.Add(TShapeType.Snip2SameRect, "snip2SameRect");
            d.Add(TShapeType.Snip2DiagRect, "snip2DiagRect");
            d.Add(TShapeType.Plaque, "plaque");
            d.Add(TShapeType.Ellipse, "ellipse");
            d.Add(TShapeType.Teardrop, "teardrop");
            d.Add(TShapeType.HomePlate, "homePlate");
            d.Add(TShapeType.Chevron, "chevron");
            d.Add(TShapeType.PieWedge, "pieWedge");
            d.Add(TShapeType.Pie, "pie");
            d.Add(TShapeType.BlockArc, "blockArc");
            d.Add(TShapeType.Donut, "donut");
            d.Add(TShapeType.NoSmoking, "noSmoking");
            // Arrow and RightArrow both store "rightArrow", so writing either shape emits the same
            // text. CheckObject skips Arrow, so reading that text back gives RightArrow, and a
            // round trip turns Arrow into RightArrow.
            d.Add(TShapeType.Arrow, "rightArrow"); 
            d.Add(TShapeType.RightArrow, "rightArrow"); 
            d.Add(TShapeType.LeftArrow, "leftArrow");
            d.Add(TShapeType.UpArrow, "upArrow");
            d.Add(TShapeType.DownArrow, "downArrow");
            d.Add(TShapeType.StripedRightArrow, "stripedRightArrow");
            d.Add(TShapeType.NotchedRightArrow, "notchedRightArrow");
            d.Add(TShapeType.BentUpArrow, "bentUpArrow");
            d.Add(TShapeType.LeftRightArrow, "leftRightArrow");
            d.Add(TShapeType.UpDownArrow, "upDownArrow");
            d.Add(TShapeType.LeftUpArrow, "leftUpArrow");
            d.Add(TShapeType.LeftRightUpArrow, "leftRightUpArrow");
            d.Add(TShapeType.QuadArrow, "quadArrow");
            d.Add(TShapeType.LeftArrowCallout, "leftArrowCallout");
            d.Add(TShapeType.RightArrowCallout, "rightArrowCallout");
            d.Add(TShapeType.UpArrowCallout, "upArrowCallout");
            d.Add(TShapeType.DownArrowCallout, "downArrowCallout");
            d.Add(TShapeType.LeftRightArrowCallout, "leftRightArrowCallout");
            d.Add(TShapeType.UpDownArrowCallout, "upDownArrowCallout");
            d.Add(TShapeType.QuadArrowCallout, "quadArrowCallout");
            d.Add(TShapeType.BentArrow, "bentArrow");
            d.Add(TShapeType.UturnArrow, "uturnArrow");
            d.Add(TShapeType.CircularArrow, "circularArrow");
            d.Add(TShapeType.LeftCircularArrow, "leftCircularArrow");
            d.Add(TShapeType.LeftRightCircularArrow, "leftRightCircularArrow");
            d.Add(TShapeType.CurvedRightArrow, "curvedRightArrow");
            d.Add(TShapeType.CurvedLeftArrow, "curvedLeftArrow");
            d.Add(TShapeType.CurvedUpArrow, "curvedUpArrow");
            d.Add(TShapeType.CurvedDownArrow, "curvedDownArrow");
            d.Add(TShapeType.SwooshArrow, "swooshArrow");
            d.Add(TShapeType.Cube, "cube");
            d.Add(TShapeType.Can, "can");
            d.Add(TShapeType.LightningBolt, "lightningBolt");
            d.Add(TShapeType.Heart, "heart");
            d.Add(TShapeType.Sun, "sun");
            d.Add(TShapeType.Moon, "moon");
            d.Add(TShapeType.SmileyFace, "smileyFace");
            d.Add(TShapeType.IrregularSeal1, "irregularSeal1");
            d.Add(TShapeType.IrregularSeal2, "irregularSeal2");
            d.Add(TShapeType.FoldedCorner, "foldedCorner");
            d.Add(TShapeType.Bevel, "bevel");
            d.Add(TShapeType.Frame, "frame");
            d.Add(TShapeType.HalfFrame, "halfFrame");
            d.Add(TShapeType.Corner, "corner");
            d.Add(TShapeType.DiagStripe, "diagStripe");
            d.Add(TShapeType.Chord, "chord");
            d.Add(TShapeType.Arc, "arc");
            d.Add(TShapeType.LeftBracket, "leftBracket");
            d.Add(TShapeType.RightBracket, "rightBracket");
            d.Add(TShapeType.LeftBrace, "leftBrace");
            d.Add(TShapeType.RightBrace, "rightBrace");
            d.Add(TShapeType.BracketPair, "bracketPair");
            d.Add(TShapeType.BracePair, "bracePair");
            d.Add(TShapeType.StraightConnector1, "straightConnector1");
            d.Add(TShapeType.BentConnector2, "bentConnector2");
            d.Add(TShapeType.BentConnector3, "bentConnector3");
            d.Add(TShapeType.BentConnector4, "bentConnector4");
            d.Add(TShapeType.BentConnector5, "bentConnector5");
            d.Add(TShapeType.CurvedConnector2, "curvedConnector2");
            d.Add(TShapeType.CurvedConnector3, "curvedConnector3");
            d.Add(TShapeType.CurvedConnector4, "curvedConnector4");
            d.Add(TShapeType.CurvedConnector5, "curvedConnector5");
            d.Add(TShapeType.Callout1, "callout1");
            d.Add(TShapeType.Callout2, "callout2");
            d.Add(TShapeType.Callout3, "callout3");
            d.Add(TShapeType.AccentCallout1, "accentCallout1");
            d.Add(TShapeType.AccentCallout2, "accentCallout2");
            d.Add(TShapeType.AccentCallout3, "accentCallout3");
            d.Add(TShapeType.BorderCallout1, "borderCallout1");
            d.Add(TShapeType.BorderCallout2, "borderCallout2");
            d.Add(TShapeType.BorderCallout3, "borderCallout3");
            d.Add(TShapeType.AccentBorderCallout1, "accentBorderCallout1");
            d.Add(TShapeType.AccentBorderCallout2, "accentBorderCallout2");
            d.Add(TShapeType.AccentBorderCallout3, "accentBorderCallout3");
            d.Add(TShapeType.WedgeRectCallout, "wedgeRectCallout");
            // WedgeRRectCallout is written as "wedgeRoundRectCallout", so looking up
            // "wedgeRRectCallout" in TicksPerMs finds nothing.
            d.Add(TShapeType.WedgeRRectCallout, "wedgeRoundRectCallout");
            d.Add(TShapeType.WedgeEllipseCallout, "wedgeEllipseCallout");
            d.Add(TShapeType.CloudCallout, "cloudCallout");
            d.Add(TShapeType.Cloud, "cloud");
            d.Add(TShapeType.Ribbon, "ribbon");
            d.Add(TShapeType.Ribbon2, "ribbon2");
            d.Add(TShapeType.EllipseRibbon, "ellipseRibbon");
            d.Add(TShapeType.EllipseRibbon2, "ellipseRibbon2");
            d.Add(TShapeType.LeftRightRibbon, "leftRightRibbon");
            d.Add(TShapeType.VerticalScroll, "verticalScroll");
            d.Add(TShapeType.HorizontalScroll, "horizontalScroll");
            d.Add(TShapeType.Wave, "wave");
            d.Add(TShapeType.DoubleWave, "doubleWave");
            d.Add(TShapeType.Plus, "plus");
            // The flow chart strings match their enum names with a lower-case first letter,
            // including the lower-case d in FlowChartMultidocument and "flowChartMultidocument".
            d.Add(TShapeType.FlowChartProcess, "flowChartProcess");
            d.Add(TShapeType.FlowChartDecision, "flowChartDecision");
            d.Add(TShapeType.FlowChartInputOutput, "flowChartInputOutput");
            d.Add(TShapeType.FlowChartPredefinedProcess, "flowChartPredefinedProcess");
            d.Add(TShapeType.FlowChartInternalStorage, "flowChartInternalStorage");
            d.Add(TShapeType.FlowChartDocument, "flowChartDocument");
            d.Add(TShapeType.FlowChartMultidocument, "flowChartMultidocument");
            d.Add(TShapeType.FlowChartTerminator, "flowChartTerminator");
            d.Add(TShapeType.FlowChartPreparation, "flowChartPreparation");
            d.Add(TShapeType.FlowChartManualInput, "flowChartManualInput");
            d.Add(TShapeType.FlowChartManualOperation, "flowChartManualOperation");
            d.Add(TShapeType.FlowChartConnector, "flowChartConnector");
            d.Add(TShapeType.FlowChartPunchedCard, "flowChartPunchedCard");
            d.Add(TShapeType.FlowChartPunchedTape, "flowChartPunchedTape");
            d.Add(TShapeType.FlowChartSummingJunction, "flowChartSummingJunction");
            d.Add(TShapeType.FlowChartOr, "flowChartOr");
            d.Add(TShapeType.FlowChartCollate, "flowChartCollate");
            d.Add(TShapeType.FlowChartSort, "flowChartSort");
            d.Add(TShapeType.FlowChartExtract, "flowChartExtract");
            d.Add(TShapeType.FlowChartMerge, "flowChartMerge");
            d.Add(TShapeType.FlowChartOfflineStorage, "flowChartOfflineStorage");
            d.Add(TShapeType.FlowChartOnlineStorage, "flowChartOnlineStorage");
            d.Add(TShapeType.FlowChartMagneticTape, "flowChartMagneticTape");
            d.Add(TShapeType.FlowChartMagneticDisk, "flowChartMagneticDisk");
            d.Add(TShapeType.FlowChartMagneticDrum, "flowChartMagneticDrum");
            d.Add(TShapeType.FlowChartDisplay, "flowChartDisplay");
            d.Add(TShapeType.FlowChartDelay, "flowChartDelay");
            d.Add(TShapeType.FlowChartAlternateProcess, "flowChartAlternateProcess");
            d.Add(TShapeType.FlowChartOffpageConnector, "flowChartOffpageConnector");
            d.Add(TShapeType.ActionButtonBlank, "actionButtonBlank");
            d.Add(TShapeType.ActionButtonHome, "actionButtonHome");
            d.Add(TShapeType.ActionButtonHelp, "actionButtonHelp");
            d.Add(TShapeType.ActionButtonInformation, "actionButtonInformation");
            d.Add(TShapeType.ActionButtonForwardNext, "actionButtonForwardNext");
            d.Add(TShapeType.ActionButtonBackPrevious, "actionButtonBackPrevious");
            d.Add(TShapeType.ActionButtonEnd, "actionButtonEnd");
            d.Add(TShapeType.ActionButtonBeginning, "actionButtonBeginning");
            d.Add(TShapeType.ActionButtonReturn, "actionButtonReturn");
            d.Add(TShapeType.ActionButtonDocument, "actionButtonDocument");
            d.Add(TShapeType.ActionButtonSound, "actionButtonSound");
            d.Add(TShapeType.ActionButtonMovie, "actionButtonMovie");
            d.Add(TShapeType.Gear6, "gear6");
            d.Add(TShapeType.Gear9, "gear9");
            d.Add(TShapeType.Funnel, "funnel");
            d.Add(TShapeType.MathPlus, "mathPlus");
            d.Add(TShapeType.MathMinus, "mathMinus");
            d.Add(TShapeType.MathMultiply, "mathMultiply");
            d.Add(TShapeType.MathDivide, "mathDivide");
            d.Add(TShapeType.MathEqual, "mathEqual");
            d.Add(TShapeType.MathNotEqual, "mathNotEqual");
            d.Add(TShapeType.CornerTabs, "cornerTabs");
            d.Add(TShapeType.SquareTabs, "squareTabs");
            d.Add(TShapeType.PlaqueTabs, "plaqueTabs");
            d.Add(TShapeType.ChartX, "chartX");
            d.Add(TShapeType.ChartStar, "chartStar");
            d.Add(TShapeType.ChartPlus, "chartPlus");

            // A TShapeType not added in this method, such as NotPrimitive, has no string here.
            // Indexing StartElement with it throws, so callers unsure of the shape need
            // ContainsKey or TryGetValue.
            return d;
        }

        /// <summary>
        /// This field must stay below StartElement: CheckObject reads StartElement, which would
        /// still be null if this initializer ran first. Lookups are case-sensitive, so "Rect" finds
        /// nothing while "rect" gives Rectangle.
        /// </summary>
        internal static Dictionary<string, TShapeType> TicksPerMs = CheckObject();
    }
}
