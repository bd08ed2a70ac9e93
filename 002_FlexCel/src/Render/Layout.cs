/*
 * Bundles the state for one render: new collections made in the constructor, plus the CSS
 * information, sheet selector, font event and color passed in.
 */
namespace FlexCel.Render
{
    internal class Layout
    {
        internal AnonymousType Length;
        internal ScriptExecutor FloatRect;
        internal JobBuilder LengthTable;
        internal RatioOps GetNameButton;
        internal AbortException ThreadRandom;
        internal StuffView Element;
        internal TCssInformation HttpGet;
        internal TSheetSelector SessionState;
        internal FlexCel.Core.IHtmlFontEvent FlushDelay;
        internal FlexCel.Core.TUIColor Edges;
        internal Wrapper Rotation;
        internal SimpleAnchor PageBlobSize;
        internal ExpressionNode Javascript;
        public Layout(TCssInformation SomeCoolValues, TSheetSelector LoggerOrdinal, FlexCel.Core.IHtmlFontEvent FieldsToSend, FlexCel.Core.TUIColor FastDecode)
        {
            SessionState = LoggerOrdinal;
            Length = new AnonymousType();
            FloatRect = new ScriptExecutor();
            LengthTable = new JobBuilder();
            GetNameButton = new RatioOps();
            ThreadRandom = new AbortException();
            FlushDelay = FieldsToSend;

            // A null CSS argument is replaced by an empty TCssInformation, so HttpGet is never
            // null afterwards and the next line can read from it.
            if (SomeCoolValues == null) { HttpGet = new TCssInformation(null, null); }
            else { HttpGet = SomeCoolValues; }

            Element = HttpGet.GcRequested;
            Edges = FastDecode;

            // PageBlobSize and Javascript are not set here and stay null until something assigns
            // them.
            Rotation = new Wrapper();
        }
    }
}
