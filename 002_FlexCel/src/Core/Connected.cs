/*
 * Holds image settings and copies them onto a TObjectProperties in NestedArray.
 */
namespace FlexCel.Core
{
    internal class Connected : TBaseImageProperties
    {

        internal byte[] IsReadMode;

        internal string InString;

        internal string ErrorText;

        internal string ErrorCount;

        internal string FieldOffsets;

        internal string WordRight;

        internal bool OrderingRole;
        internal bool InvalidBlockId;
        internal bool Incoming;

        internal bool Distribution;

        public string IsFolded;
        public TClientAnchor SyncObject;

        /// <summary>
        /// Lock, size, print, disabled, macro and alt-text values are overwritten unconditionally;
        /// only the fill, the LoadCalled hook text and the anchor are guarded.
        /// </summary>
        internal void NestedArray(TObjectProperties Dashes)
        {
            Dashes.LastLeft = Distribution;

            // A fill is built only when image bytes exist, with no compression and ErrorText
            // passed as the blip's last argument; otherwise the existing TypeMaps is kept.
            if (IsReadMode != null)
            {
                Dashes.TypeMaps = new TBlipFill(0, false, new TBlip(TBlipCompression.None, IsReadMode, null,
                        ErrorText), null, null);
            }

            Dashes.Lock = OrderingRole;

            Dashes.DefaultSize = DefaultSize;
            Dashes.Print = Print;

            Dashes.Disabled = Disabled;
            Dashes.LoggerName = LoggerName;
            Dashes.NonceLength = NonceLength;
            Dashes.CountyName = CountyName;
            Dashes.Macro = Macro;
            Dashes.AltText = ErrorCount;
            Dashes.FLinkedFmla = IsFolded;

            if (Dashes.LoadCalled != null)
                Dashes.LoadCalled.HookFormSubmit = WordRight;

            // The anchor is replaced only when both exist, so a null SyncObject never clears an
            // anchor, and no anchor is created where there was none.
            if (SyncObject != null && Dashes.Anchor != null) Dashes.Anchor = SyncObject;
        }

    }
}
