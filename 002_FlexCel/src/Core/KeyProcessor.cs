/*
 * Maps each drawing shape type to its preset geometry name string and back again. NestedClass is
 * the forward table, filled from a literal initializer. ViewProvider is the reverse table, built
 * by walking the shape type values and looking each one up in NestedClass. Both are static fields,
 * so they are built once when the type is first used, and building ViewProvider needs NestedClass
 * to be filled already. A shape type with no NestedClass entry has no name and no reverse mapping.
 */
using System.Collections.Generic;
using System.Drawing;
using FlexCel.Render;
using FlexCel.Pdf;

namespace FlexCel.Core
{
    /// <summary>
    /// Holds no instance data, only the two static tables and the methods that build them.
    /// </summary>
    internal struct KeyProcessor
    {
        /// <summary>
        /// Must stay declared before ViewProvider: static initializers run in text order and
        /// CreateShapeTypes reads this field. With the two declarations swapped it would still be
        /// null there, and the type initializer would throw.
        /// </summary>
        internal static Dictionary<TShapeType, string> NestedClass = CreateShapeNames();

        /// <summary>
        /// Keys must be unique, because the collection initializer calls Add, which throws on a
        /// repeated key. Names may repeat: Arrow and RightArrow both give "rightArrow".
        /// </summary>
        private static Dictionary<TShapeType, string> CreateShapeNames()
        {
            // Names do not always follow the enum names: Seal4 gives "star4", Star gives "star5",
            // IsocelesTriangle gives "triangle" and WedgeRRectCallout gives
            // "wedgeRoundRectCallout". A name therefore has to come from this table, not from the
            // enum text. NotPrimitive has no entry here.
            return new Dictionary<TShapeType, string>
			{
	#region Names
        	{TShapeType.Line, 		"line"},
	        {TShapeType.LineInv, 		"lineInv"},
 
			{TShapeType.IsocelesTriangle,  	"triangle"},
			{TShapeType.RightTriangle,  	"rtTriangle"},
			{TShapeType.Rectangle,    	"rect"},
			{TShapeType.Diamond,    	"diamond"},
			{TShapeType.Parallelogram,    	"parallelogram"},
			{TShapeType.Trapezoid2007,    	"trapezoid"},
			{TShapeType.NonIsoscelesTrapezoid,    	"nonIsoscelesTrapezoid"},
			
			{TShapeType.Pentagon,    	"pentagon"},
			{TShapeType.Hexagon,    	"hexagon"},
			{TShapeType.Heptagon,    	"heptagon"},
			{TShapeType.Octagon,    	"octagon"},
			{TShapeType.Decagon,    	"decagon"},
			{TShapeType.Dodecagon,    	"dodecagon"},

			{TShapeType.Seal4,  		"star4"},
			{TShapeType.Star,  		"star5"},
			{TShapeType.Star6,  		"star6"},
			{TShapeType.Star7,  		"star7"},
			{TShapeType.Seal8,  		"star8"},
			{TShapeType.Star10,  		"star10"},
			{TShapeType.Star12,  		"star12"},
			{TShapeType.Seal16,  		"star16"},
			{TShapeType.Seal24,  		"star24"},
			{TShapeType.Seal32,  		"star32"},
			
			{TShapeType.RoundRectangle,  	"roundRect"},
			{TShapeType.Round1Rect,  	"round1Rect"},
			{TShapeType.Round2SameRect,  	"round2SameRect"},
			{TShapeType.Round2DiagRect,  	"round2DiagRect"},
			{TShapeType.SnipRoundRect,  	"snipRoundRect"},
			{TShapeType.Snip1Rect,  	"snip1Rect"},
			{TShapeType.Snip2SameRect,  	"snip2SameRect"},
			{TShapeType.Snip2DiagRect,  	"snip2DiagRect"},
			{TShapeType.Plaque,	    	"plaque"},
			{TShapeType.Ellipse,    	"ellipse"},
			{TShapeType.Teardrop,    	"teardrop"},
			
			{TShapeType.HomePlate,    	"homePlate"},
			{TShapeType.Chevron,    	"chevron"},
			{TShapeType.PieWedge,    	"pieWedge"},
			{TShapeType.Pie,	    	"pie"},
			{TShapeType.BlockArc,    	"blockArc"},
			{TShapeType.Donut,    		"donut"},
			{TShapeType.NoSmoking,    	"noSmoking"},
			{TShapeType.Arrow,    		"rightArrow"},
			{TShapeType.RightArrow,    	"rightArrow"},
			{TShapeType.LeftArrow,    	"leftArrow"},
			{TShapeType.UpArrow,    	"upArrow"},
			{TShapeType.DownArrow,    	"downArrow"},
			{TShapeType.StripedRightArrow,  "stripedRightArrow"},
			{TShapeType.NotchedRightArrow,  "notchedRightArrow"},
			{TShapeType.BentUpArrow,    	"bentUpArrow"},
			{TShapeType.LeftRightArrow,  	"leftRightArrow"},
			{TShapeType.UpDownArrow,    	"upDownArrow"},
			{TShapeType.LeftUpArrow,    	"leftUpArrow"},
			{TShapeType.LeftRightUpArrow,  	"leftRightUpArrow"},
			{TShapeType.QuadArrow,    	"quadArrow"},
			{TShapeType.LeftArrowCallout,   "leftArrowCallout"},
			{TShapeType.RightArrowCallout,  "rightArrowCallout"},
			{TShapeType.UpArrowCallout,    	"upArrowCallout"},
			{TShapeType.DownArrowCallout,    "downArrowCallout"},
			{TShapeType.LeftRightArrowCallout, "leftRightArrowCallout"},
   			{TShapeType.UpDownArrowCallout,    "upDownArrowCallout"},
			{TShapeType.QuadArrowCallout,    "quadArrowCallout"},
			{TShapeType.BentArrow,    	"bentArrow"},
			{TShapeType.UturnArrow,    	"uturnArrow"},
			{TShapeType.CircularArrow,  	"circularArrow"},
			{TShapeType.LeftCircularArrow,  "leftCircularArrow"},
			{TShapeType.LeftRightCircularArrow, "leftRightCircularArrow"},
			{TShapeType.CurvedRightArrow,   "curvedRightArrow"},
			{TShapeType.CurvedLeftArrow,    "curvedLeftArrow"},
			{TShapeType.CurvedUpArrow,    	"curvedUpArrow"},
			{TShapeType.CurvedDownArrow,    "curvedDownArrow"},
			{TShapeType.SwooshArrow,    	"swooshArrow"},
			
			{TShapeType.Cube,    		"cube"},
			{TShapeType.Can,    		"can"},
			{TShapeType.LightningBolt,    	"lightningBolt"},
			{TShapeType.Heart,    		"heart"},
			{TShapeType.Sun,    		"sun"},
			{TShapeType.Moon,    		"moon"},
			{TShapeType.SmileyFace,    	"smileyFace"},
			{TShapeType.IrregularSeal1,    	"irregularSeal1"},
			{TShapeType.IrregularSeal2,    	"irregularSeal2"},
			{TShapeType.FoldedCorner,    	"foldedCorner"},
			{TShapeType.Bevel,    		"bevel"},
			{TShapeType.Frame,    		"frame"},
			{TShapeType.HalfFrame,    	"halfFrame"},
			{TShapeType.Corner,    		"corner"},
			{TShapeType.DiagStripe,   	"diagStripe"},
			{TShapeType.Chord,    		"chord"},
			{TShapeType.Arc,    		"arc"},
			{TShapeType.LeftBracket,   	 "leftBracket"},
			{TShapeType.RightBracket,   	"rightBracket"},
			{TShapeType.LeftBrace,    	"leftBrace"},
			{TShapeType.RightBrace,    	"rightBrace"},
			{TShapeType.BracketPair,   	"bracketPair"},
			{TShapeType.BracePair,    	"bracePair"},
			{TShapeType.StraightConnector1, "straightConnector1"},
			{TShapeType.BentConnector2,    	"bentConnector2"},
			{TShapeType.BentConnector3,    	"bentConnector3"},
			{TShapeType.BentConnector4,    	"bentConnector4"},
			{TShapeType.BentConnector5,    	"bentConnector5"},
			{TShapeType.CurvedConnector2,   "curvedConnector2"},
			{TShapeType.CurvedConnector3,   "curvedConnector3"},
			{TShapeType.CurvedConnector4,   "curvedConnector4"},
			{TShapeType.CurvedConnector5,   "curvedConnector5"},
			{TShapeType.Callout1,    	"callout1"},
			{TShapeType.Callout2,    	"callout2"},
			{TShapeType.Callout3,    	"callout3"},
			{TShapeType.AccentCallout1,    	"accentCallout1"},
			{TShapeType.AccentCallout2,    	"accentCallout2"},
			{TShapeType.AccentCallout3,    	"accentCallout3"},
			{TShapeType.BorderCallout1,    	"borderCallout1"},
			{TShapeType.BorderCallout2,    	"borderCallout2"},
			{TShapeType.BorderCallout3,    	"borderCallout3"},
			{TShapeType.AccentBorderCallout1, "accentBorderCallout1"},
			{TShapeType.AccentBorderCallout2, "accentBorderCallout2"},
			{TShapeType.AccentBorderCallout3, "accentBorderCallout3"},
			{TShapeType.WedgeRectCallout,   "wedgeRectCallout"},
			{TShapeType.WedgeRRectCallout,  "wedgeRoundRectCallout"},
			{TShapeType.WedgeEllipseCallout,"wedgeEllipseCallout"},
			{TShapeType.CloudCallout,    	"cloudCallout"},
			{TShapeType.Cloud,    		"cloud"},
			{TShapeType.Ribbon,    		"ribbon"},
			{TShapeType.Ribbon2,    	"ribbon2"},
			{TShapeType.EllipseRibbon,    	"ellipseRibbon"},
			{TShapeType.EllipseRibbon2,    	"ellipseRibbon2"},
			{TShapeType.LeftRightRibbon,    "leftRightRibbon"},
			{TShapeType.VerticalScroll,    	"verticalScroll"},
			{TShapeType.HorizontalScroll,   "horizontalScroll"},
			{TShapeType.Wave,    		"wave"},
			{TShapeType.DoubleWave,    	"doubleWave"},
			{TShapeType.Plus,    		"plus"},
			{TShapeType.FlowChartProcess,   "flowChartProcess"},
			{TShapeType.FlowChartDecision,  "flowChartDecision"},
			{TShapeType.FlowChartInputOutput,  "flowChartInputOutput"},
			{TShapeType.FlowChartPredefinedProcess, "flowChartPredefinedProcess"},
			{TShapeType.FlowChartInternalStorage,  "flowChartInternalStorage"},
			{TShapeType.FlowChartDocument,   "flowChartDocument"},
			{TShapeType.FlowChartMultidocument, "flowChartMultidocument"},
			{TShapeType.FlowChartTerminator,  "flowChartTerminator"},
			{TShapeType.FlowChartPreparation,  "flowChartPreparation"},
			{TShapeType.FlowChartManualInput,  "flowChartManualInput"},
			{TShapeType.FlowChartManualOperation, "flowChartManualOperation"},
			{TShapeType.FlowChartConnector,  "flowChartConnector"},
			{TShapeType.FlowChartPunchedCard, "flowChartPunchedCard"},
			{TShapeType.FlowChartPunchedTape, "flowChartPunchedTape"},
			{TShapeType.FlowChartSummingJunction, "flowChartSummingJunction"},
			{TShapeType.FlowChartOr,    	"flowChartOr"},
			{TShapeType.FlowChartCollate,    "flowChartCollate"},
			{TShapeType.FlowChartSort,    	"flowChartSort"},
			{TShapeType.FlowChartExtract,    "flowChartExtract"},
 			{TShapeType.FlowChartMerge,    	"flowChartMerge"},
		    {TShapeType.FlowChartOfflineStorage, "flowChartOfflineStorage"},
		    {TShapeType.FlowChartOnlineStorage, "flowChartOnlineStorage"},
		    {TShapeType.FlowChartMagneticTape, "flowChartMagneticTape"},
		    {TShapeType.FlowChartMagneticDisk, "flowChartMagneticDisk"},
		    {TShapeType.FlowChartMagneticDrum, "flowChartMagneticDrum"},
		    {TShapeType.FlowChartDisplay, "flowChartDisplay"},
		    {TShapeType.FlowChartDelay, "flowChartDelay"},
		    {TShapeType.FlowChartAlternateProcess, "flowChartAlternateProcess"},
		    {TShapeType.FlowChartOffpageConnector, "flowChartOffpageConnector"},
		    {TShapeType.ActionButtonBlank, "actionButtonBlank"},
		    {TShapeType.ActionButtonHome, "actionButtonHome"},
		    {TShapeType.ActionButtonHelp, "actionButtonHelp"},
		    {TShapeType.ActionButtonInformation, "actionButtonInformation"},
		    {TShapeType.ActionButtonForwardNext, "actionButtonForwardNext"},
		    {TShapeType.ActionButtonBackPrevious, "actionButtonBackPrevious"},
		    {TShapeType.ActionButtonEnd, "actionButtonEnd"},
		    {TShapeType.ActionButtonBeginning, "actionButtonBeginning"},
		    {TShapeType.ActionButtonReturn, "actionButtonReturn"},
		    {TShapeType.ActionButtonDocument, "actionButtonDocument"},
		    {TShapeType.ActionButtonSound, "actionButtonSound"},
		    {TShapeType.ActionButtonMovie, "actionButtonMovie"},
		    {TShapeType.Gear6, "gear6"},
		    {TShapeType.Gear9, "gear9"},
		    {TShapeType.Funnel, "funnel"},
		    {TShapeType.MathPlus, "mathPlus"},
		    {TShapeType.MathMinus, "mathMinus"},
		    {TShapeType.MathMultiply, "mathMultiply"},
		    {TShapeType.MathDivide, "mathDivide"},
		    {TShapeType.MathEqual, "mathEqual"},
		    {TShapeType.MathNotEqual, "mathNotEqual"},
		    {TShapeType.CornerTabs, "cornerTabs"},
		    {TShapeType.SquareTabs, "squareTabs"},
		    {TShapeType.PlaqueTabs, "plaqueTabs"},
		    {TShapeType.ChartX, "chartX"},
		    {TShapeType.ChartStar, "chartStar"},
		    {TShapeType.ChartPlus, "chartPlus"},
	#endregion
			};
        }

        /// <summary>
        /// Lookups use the default string comparer, so they are case sensitive: "rightArrow" finds
        /// RightArrow, while "RightArrow" finds nothing.
        /// </summary>
        internal static Dictionary<string, TShapeType> ViewProvider = CreateShapeTypes();

        /// <summary>
        /// Inverts NestedClass. Because names can repeat, not every forward entry can come back,
        /// and the skip list below decides which type a shared name resolves to.
        /// </summary>
        private static Dictionary<string, TShapeType> CreateShapeTypes()
        {
            Dictionary<string, TShapeType> d = new Dictionary<string, TShapeType>();

            // Only values that have a NestedClass entry reach the result; the TryGetValue check
            // passes over all others.
            foreach (TShapeType sh in KVPair.EnumGetValues<TShapeType>())
            {
                // Any new shape whose name repeats an existing one must be skipped here, or the
                // first use of this type throws.
                switch (sh)
                {
	                // NotPrimitive has no NestedClass entry, so TryGetValue would pass over it
	                // anyway.
	                case TShapeType.NotPrimitive:
    	                // Skipping Arrow makes "rightArrow" map back to RightArrow alone; without
    	                // the skip, the second d.Add of that name would throw ArgumentException.
    	                case TShapeType.Arrow:
		                continue;
	            }
                string s;
                // Add is used instead of the indexer, so a repeated name throws rather than
                // quietly keeping the last type seen.
                if (NestedClass.TryGetValue(sh, out s))
                    d.Add(s, sh);
            }
            // Holds one entry per distinct name in NestedClass, each pointing to a single
            // TShapeType.
            return d;
        }
    }

}
