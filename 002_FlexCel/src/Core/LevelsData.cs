/*
 * Mutable holder for the thirteen values passed to the TDrawingTextProperties constructor, so they
 * can be set one field at a time before the object is built. MimeType gives a starting value
 * copied field by field from TDrawingTextProperties.Empty, and SqlType packs the current fields
 * into a new TDrawingTextProperties.
 */
namespace FlexCel.Core
{
    internal struct LevelsData
    {
        public TFillStyle OnError;
        public TLineStyle ReadType;
        public TEffectProperties TypeMode;
        public TDrawingColor? ScopedQueue;
        public TDrawingUnderline Webhook;

        public TThemeTextFont? UserOnly;
        public TThemeTextFont? SpinOutHigh;
        public TThemeTextFont? ClientId;
        public TThemeTextFont? StateArray;
        public TDrawingHyperlink Provider;

        public TDrawingHyperlink Average;

        public bool AttributeRole;

        public TDrawingTextAttributes ClassOrStruct;

        public TDrawingTextProperties SqlType()
        {
            // Arguments are positional. Swapping two of the four TThemeTextFont? fields, or the
            // two TDrawingHyperlink fields, would still compile but hand each value to the other's
            // parameter.
            return new TDrawingTextProperties(OnError, ReadType, TypeMode, ScopedQueue, Webhook, UserOnly, SpinOutHigh, ClientId, StateArray, Provider, Average, AttributeRole, ClassOrStruct);
        }
        public static LevelsData MimeType
        {
            get
            {
                TDrawingTextProperties tp = TDrawingTextProperties.Empty;
                // Each get builds a new struct, so changing the returned copy leaves Empty and
                // other callers' copies untouched.
                return new LevelsData()
                {
                    OnError = tp.Fill,
                    ReadType = tp.Line,
                    TypeMode = tp.Effects,
                    ScopedQueue = tp.Highlight,
                    Webhook = tp.Underline,

                    UserOnly = tp.Latin,
                    SpinOutHigh = tp.EastAsian,
                    ClientId = tp.ComplexScript,
                    StateArray = tp.Symbol,
                    Provider = tp.HyperlinkClick,

                    Average = tp.HyperlinkMouseOver,

                    AttributeRole = tp.RightToLeft,

                    ClassOrStruct = tp.Attributes
                };
            }
        }
    }
}
