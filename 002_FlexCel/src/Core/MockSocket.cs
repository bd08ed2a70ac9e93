/*
 * A mutable, field-by-field builder for TDrawingTextProperties. Producers starts from a copy of
 * every property of TDrawingTextProperties.Empty, callers overwrite the fields they need, and
 * VisitKeywords passes all the fields to the TDrawingTextProperties constructor.
 */
namespace FlexCel.Core
{
    internal struct MockSocket
    {
        /// <summary>
        /// Producers shows which property each field holds: for example, FirstPrepareId is Fill,
        /// JsonData2 is Underline and ResultCount is Attributes.
        /// </summary>
        public TFillStyle FirstPrepareId;
        public TLineStyle InsertionPoint;
        public TEffectProperties Radius;
        public TDrawingColor? Consumer;
        public TDrawingUnderline JsonData2;
        public TThemeTextFont? DatabaseStatus; public TThemeTextFont? SlotToken;
        public TThemeTextFont? TabPage2; public TThemeTextFont? ParseOnly;
        public TDrawingHyperlink NoEmailContent; public TDrawingHyperlink Dockable;
        public bool LastChain;
        public TDrawingTextAttributes ResultCount;

        public TDrawingTextProperties VisitKeywords()
        {
            return new TDrawingTextProperties(FirstPrepareId, InsertionPoint, Radius, Consumer, JsonData2, DatabaseStatus, SlotToken, TabPage2, ParseOnly, NoEmailContent, Dockable, LastChain, ResultCount);
        }

        /// <summary>
        /// MockSocket is a struct, so each read returns a new value, and assigning its fields never
        /// changes another result.
        /// </summary>
        public static MockSocket Producers
        {
            get
            {
                TDrawingTextProperties p = TDrawingTextProperties.Empty;
                return new MockSocket()
                {
                    FirstPrepareId = p.Fill, InsertionPoint = p.Line, Radius = p.Effects, Consumer = p.Highlight, JsonData2 = p.Underline,
                    DatabaseStatus = p.Latin, SlotToken = p.EastAsian, TabPage2 = p.ComplexScript, ParseOnly = p.Symbol, NoEmailContent = p.HyperlinkClick, Dockable = p.HyperlinkMouseOver,
                    LastChain = p.RightToLeft, ResultCount = p.Attributes
                };
            }
        }
    }

}
