#nullable disable

#if  (!FRAMEWORK20  && !MONOANDROID && !XAMARINIOS && !NETSTANDARD2_0 && !NETSTANDARD2_1 && !XAMARINMAC)
#define GRAPHICS
#else
#define NOGRAPHICS
#endif
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;


using System.Security.Cryptography;









using System.Xml.Serialization;

using FlexCel.Core;

namespace FlexCel.Core
{
    internal struct NullProcessor
    {
        static System.Collections.Generic.Dictionary<string, TShapeType> StringCompare()
        {
            System.Collections.Generic.Dictionary<string, TShapeType> dicShapeTypes = new System.Collections.Generic.Dictionary<string, TShapeType>();
            foreach (TShapeType t in BaseType.EnumGetValues<TShapeType>())
                switch(t)
                {
                    case TShapeType.NotPrimitive:
                    case TShapeType.Arrow:
                        break;
                    default:
                        string memberName;
                        if (NullProcessor.ConfirmEmail.TryGetValue(t, out memberName))
                            dicShapeTypes.Add(memberName, t);
                        break;
                }
            return dicShapeTypes;
        }
        static System.Collections.Generic.Dictionary<TShapeType, string> IsOwnerOf()
        {
            return new System.Collections.Generic.Dictionary<TShapeType, string> { 
		        {TShapeType.Line, "line"}, 
		        {TShapeType.LineInv, "lineInv"}, 
		        {TShapeType.IsocelesTriangle, "triangle"}, 
		        {TShapeType.RightTriangle, "rtTriangle"}, 
		        {TShapeType.Rectangle, "rect"}, 
		        {TShapeType.Diamond, "diamond"}, 
		        {TShapeType.Parallelogram, "parallelogram"}, 
		        {TShapeType.Trapezoid2007, "trapezoid"}, 
		        {TShapeType.NonIsoscelesTrapezoid, "nonIsoscelesTrapezoid"}, 
		        {TShapeType.Pentagon, "pentagon"}, 
		        {TShapeType.Hexagon, "hexagon"}, 
		        {TShapeType.Heptagon, "heptagon"}, 
		        {TShapeType.Octagon, "octagon"}, 
		        {TShapeType.Decagon, "decagon"}, 
		        {TShapeType.Dodecagon, "dodecagon"}, 
		        {TShapeType.Seal4, "star4"}, 
		        {TShapeType.Star, "star5"}, 
		        {TShapeType.Star6, "star6"}, 
		        {TShapeType.Star7, "star7"}, 
		        {TShapeType.Seal8, "star8"}, 
		        {TShapeType.Star10, "star10"}, 
		        {TShapeType.Star12, "star12"}, 
		        {TShapeType.Seal16, "star16"}, 
		        {TShapeType.Seal24, "star24"}, 
		        {TShapeType.Seal32, "star32"}, 
		        {TShapeType.RoundRectangle, "roundRect"}, 
		        {TShapeType.Round1Rect, "round1Rect"}, 
		        {TShapeType.Round2SameRect, "round2SameRect"}, 
		        {TShapeType.Round2DiagRect, "round2DiagRect"}, 
		        {TShapeType.SnipRoundRect, "snipRoundRect"}, 
		        {TShapeType.Snip1Rect, "snip1Rect"}, 
		        {TShapeType.Snip2SameRect, "snip2SameRect"}, 
		        {TShapeType.Snip2DiagRect, "snip2DiagRect"}, 
		        {TShapeType.Plaque, "plaque"}, 
		        {TShapeType.Ellipse, "ellipse"}, 
		        {TShapeType.Teardrop, "teardrop"}, 
		        {TShapeType.HomePlate, "homePlate"}, 
		        {TShapeType.Chevron, "chevron"}, 
		        {TShapeType.PieWedge, "pieWedge"}, 
		        {TShapeType.Pie, "pie"}, 
		        {TShapeType.BlockArc, "blockArc"}, 
		        {TShapeType.Donut, "donut"}, 
		        {TShapeType.NoSmoking, "noSmoking"}, 
		        {TShapeType.Arrow, "rightArrow"}, 
		        {TShapeType.RightArrow, "rightArrow"}, 
		        {TShapeType.LeftArrow, "leftArrow"}, 
		        {TShapeType.UpArrow, "upArrow"}, 
		        {TShapeType.DownArrow, "downArrow"}, 
		        {TShapeType.StripedRightArrow, "stripedRightArrow"}, 
		        {TShapeType.NotchedRightArrow, "notchedRightArrow"}, 
		        {TShapeType.BentUpArrow, "bentUpArrow"}, 
		        {TShapeType.LeftRightArrow, "leftRightArrow"}, 
		        {TShapeType.UpDownArrow, "upDownArrow"}, 
		        {TShapeType.LeftUpArrow, "leftUpArrow"}, 
		        {TShapeType.LeftRightUpArrow, "leftRightUpArrow"}, 
		        {TShapeType.QuadArrow, "quadArrow"}, 
		        {TShapeType.LeftArrowCallout, "leftArrowCallout"}, 
		        {TShapeType.RightArrowCallout, "rightArrowCallout"}, 
		        {TShapeType.UpArrowCallout, "upArrowCallout"}, 
		        {TShapeType.DownArrowCallout, "downArrowCallout"}, 
		        {TShapeType.LeftRightArrowCallout, "leftRightArrowCallout"}, 
		        {TShapeType.UpDownArrowCallout, "upDownArrowCallout"}, 
		        {TShapeType.QuadArrowCallout, "quadArrowCallout"}, 
		        {TShapeType.BentArrow, "bentArrow"}, 
		        {TShapeType.UturnArrow, "uturnArrow"}, 
		        {TShapeType.CircularArrow, "circularArrow"}, 
		        {TShapeType.LeftCircularArrow, "leftCircularArrow"}, 
		        {TShapeType.LeftRightCircularArrow, "leftRightCircularArrow"}, 
		        {TShapeType.CurvedRightArrow, "curvedRightArrow"}, 
		        {TShapeType.CurvedLeftArrow, "curvedLeftArrow"}, 
		        {TShapeType.CurvedUpArrow, "curvedUpArrow"}, 
		        {TShapeType.CurvedDownArrow, "curvedDownArrow"}, 
		        {TShapeType.SwooshArrow, "swooshArrow"}, 
		        {TShapeType.Cube, "cube"}, 
		        {TShapeType.Can, "can"}, 
		        {TShapeType.LightningBolt, "lightningBolt"}, 
		        {TShapeType.Heart, "heart"}, 
		        {TShapeType.Sun, "sun"}, 
		        {TShapeType.Moon, "moon"}, 
		        {TShapeType.SmileyFace, "smileyFace"}, 
		        {TShapeType.IrregularSeal1, "irregularSeal1"}, 
		        {TShapeType.IrregularSeal2, "irregularSeal2"}, 
		        {TShapeType.FoldedCorner, "foldedCorner"}, 
		        {TShapeType.Bevel, "bevel"}, 
		        {TShapeType.Frame, "frame"}, 
		        {TShapeType.HalfFrame, "halfFrame"}, 
		        {TShapeType.Corner, "corner"}, 
		        {TShapeType.DiagStripe, "diagStripe"}, 
		        {TShapeType.Chord, "chord"}, 
		        {TShapeType.Arc, "arc"}, 
		        {TShapeType.LeftBracket, "leftBracket"}, 
		        {TShapeType.RightBracket, "rightBracket"}, 
		        {TShapeType.LeftBrace, "leftBrace"}, 
		        {TShapeType.RightBrace, "rightBrace"}, 
		        {TShapeType.BracketPair, "bracketPair"}, 
		        {TShapeType.BracePair, "bracePair"}, 
		        {TShapeType.StraightConnector1, "straightConnector1"}, 
		        {TShapeType.BentConnector2, "bentConnector2"}, 
		        {TShapeType.BentConnector3, "bentConnector3"}, 
		        {TShapeType.BentConnector4, "bentConnector4"}, 
		        {TShapeType.BentConnector5, "bentConnector5"}, 
		        {TShapeType.CurvedConnector2, "curvedConnector2"}, 
		        {TShapeType.CurvedConnector3, "curvedConnector3"}, 
		        {TShapeType.CurvedConnector4, "curvedConnector4"}, 
		        {TShapeType.CurvedConnector5, "curvedConnector5"}, 
		        {TShapeType.Callout1, "callout1"}, 
		        {TShapeType.Callout2, "callout2"}, 
		        {TShapeType.Callout3, "callout3"}, 
		        {TShapeType.AccentCallout1, "accentCallout1"}, 
		        {TShapeType.AccentCallout2, "accentCallout2"}, 
		        {TShapeType.AccentCallout3, "accentCallout3"}, 
		        {TShapeType.BorderCallout1, "borderCallout1"}, 
		        {TShapeType.BorderCallout2, "borderCallout2"}, 
		        {TShapeType.BorderCallout3, "borderCallout3"}, 
		        {TShapeType.AccentBorderCallout1, "accentBorderCallout1"}, 
		        {TShapeType.AccentBorderCallout2, "accentBorderCallout2"}, 
		        {TShapeType.AccentBorderCallout3, "accentBorderCallout3"}, 
		        {TShapeType.WedgeRectCallout, "wedgeRectCallout"}, 
		        {TShapeType.WedgeRRectCallout, "wedgeRoundRectCallout"}, 
		        {TShapeType.WedgeEllipseCallout, "wedgeEllipseCallout"}, 
		        {TShapeType.CloudCallout, "cloudCallout"}, 
		        {TShapeType.Cloud, "cloud"}, 
		        {TShapeType.Ribbon, "ribbon"}, 
		        {TShapeType.Ribbon2, "ribbon2"}, 
		        {TShapeType.EllipseRibbon, "ellipseRibbon"}, 
		        {TShapeType.EllipseRibbon2, "ellipseRibbon2"}, 
		        {TShapeType.LeftRightRibbon, "leftRightRibbon"}, 
		        {TShapeType.VerticalScroll, "verticalScroll"}, 
		        {TShapeType.HorizontalScroll, "horizontalScroll"}, 
		        {TShapeType.Wave, "wave"}, 
		        {TShapeType.DoubleWave, "doubleWave"}, 
		        {TShapeType.Plus, "plus"}, 
		        {TShapeType.FlowChartProcess, "flowChartProcess"}, 
		        {TShapeType.FlowChartDecision, "flowChartDecision"}, 
		        {TShapeType.FlowChartInputOutput, "flowChartInputOutput"}, 
		        {TShapeType.FlowChartPredefinedProcess, "flowChartPredefinedProcess"}, 
		        {TShapeType.FlowChartInternalStorage, "flowChartInternalStorage"}, 
		        {TShapeType.FlowChartDocument, "flowChartDocument"}, 
		        {TShapeType.FlowChartMultidocument, "flowChartMultidocument"}, 
		        {TShapeType.FlowChartTerminator, "flowChartTerminator"}, 
		        {TShapeType.FlowChartPreparation, "flowChartPreparation"}, 
		        {TShapeType.FlowChartManualInput, "flowChartManualInput"}, 
		        {TShapeType.FlowChartManualOperation, "flowChartManualOperation"}, 
		        {TShapeType.FlowChartConnector, "flowChartConnector"}, 
		        {TShapeType.FlowChartPunchedCard, "flowChartPunchedCard"}, 
		        {TShapeType.FlowChartPunchedTape, "flowChartPunchedTape"}, 
		        {TShapeType.FlowChartSummingJunction, "flowChartSummingJunction"}, 
		        {TShapeType.FlowChartOr, "flowChartOr"}, 
		        {TShapeType.FlowChartCollate, "flowChartCollate"}, 
		        {TShapeType.FlowChartSort, "flowChartSort"}, 
		        {TShapeType.FlowChartExtract, "flowChartExtract"}, 
		        {TShapeType.FlowChartMerge, "flowChartMerge"}, 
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
		        {TShapeType.ChartPlus, "chartPlus"}};
        }

        internal static System.Collections.Generic.Dictionary<TShapeType, string> ConfirmEmail = IsOwnerOf();
        internal static System.Collections.Generic.Dictionary<string, TShapeType> MemberNames = StringCompare();
    }

    internal struct DerivedType
    {
        public TFillStyle PostalCode;
        public TLineStyle FromType;
        public TEffectProperties Intensity;
        public TDrawingColor? Property2;
        public TDrawingUnderline BargeWaitTicks;
        public TThemeTextFont? QuotedRegEx;
        public TThemeTextFont? AutoShowDelay;
        public TThemeTextFont? RequiredIn20;
        public TThemeTextFont? IfMatch;
        public TDrawingHyperlink Children;
        public TDrawingHyperlink DragPos;
        public bool HiddenForm;
        public TDrawingTextAttributes AuthInfo;

        public TDrawingTextProperties AnalyzeSymbol()
        {
            return new TDrawingTextProperties(PostalCode, FromType, Intensity, Property2, BargeWaitTicks, QuotedRegEx, AutoShowDelay, RequiredIn20, IfMatch, Children, DragPos, HiddenForm, AuthInfo);
        }

        public static DerivedType IsStarted
        {
            get
            {
                TDrawingTextProperties empty = TDrawingTextProperties.Empty;


                return new DerivedType() {
                    PostalCode = empty.Fill,
                    FromType = empty.Line,
                    Intensity = empty.Effects,
                    Property2 = empty.Highlight,
                    BargeWaitTicks = empty.Underline,
                    QuotedRegEx = empty.Latin,
                    AutoShowDelay = empty.EastAsian,
                    RequiredIn20 = empty.ComplexScript,
                    IfMatch = empty.Symbol,
                    Children = empty.HyperlinkClick,
                    DragPos = empty.HyperlinkMouseOver,
                    HiddenForm = empty.RightToLeft,
                    AuthInfo = empty.Attributes};
            }
        }
    }

    internal struct NamedModule
    {
        internal TExcelColor ContextType;
        internal int CurrentTab;
        internal TDrawingColor ActiveTypes;
        internal int CharPos;
		internal int SELECT;
		
        internal bool DisposeScript(TExcelColor PersonType, IFlexCelPalette Adapter)
        {
			if (this.SELECT != Adapter.GetColorPaletteVersion()) return false;
			
            int index = this.CharPos < 1 ? this.CharPos + 8 : this.CharPos;
            if (index <= 0 || index > 56) return false;
			
            if (this.ContextType != PersonType) return false;

            TUIColor color = Adapter.GetColorPalette(index);
			if (PersonType.ColorType == TColorType.Theme && Adapter.GetColorTheme(PersonType.Theme) != this.ActiveTypes) return false;
            return color.ToArgb() == this.CurrentTab;
        }
    }

    internal class BsonUndefined : IDisposable
	{
        internal TUIFont StateNormal;
        internal int LogsDirectory;

		internal BsonUndefined(TUIFont font)
		{
			StateNormal = font;
        }

		#region IDisposable Members

		/// <summary>
		/// Disposes this object.
		/// </summary>
		public void Dispose()
		{
			Dispose(true); // Called from Dispose, so managed objects can be released.
			GC.SuppressFinalize(this); //Dispose has already done the cleanup for this object, so finalization is not needed.
		}

		/// <summary>
		/// Disposes this object.
		/// </summary>
		/// <param name="disposing">True if called from Dispose, false if called from the finalizer</param>
		protected virtual void Dispose(bool disposing)
		{
			if(disposing) // If called from the Finalizer, do NOT dispose managed objects, since they may already have been destroyed.
			{
				if(StateNormal != null)
					StateNormal.Dispose();

				StateNormal = null;
			}
		}

        #endregion

    }
}
