/*
 * Holds everything one sheet's HTML export gathers and shares between its steps. This covers the
 * images keyed by cell, the header or footer pictures waiting for an MHTML archive, the link
 * targets, the CSS writer, the sheet selector and the sender of font events. A new state is built
 * for each sheet that is prepared, so nothing gathered for one sheet leaks into another.
 */
using System.IO;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class THtmlExportState
    {
        internal ArrayComparer MemStream;
        internal FirstChrome GoodUri;
        internal TypeOfMember PendingEvents;
        internal ArrayNode Addend;
        internal ClientMessage DispatchFn;
        [Borrower]
        internal ResolvedEvent Verisign;
        internal TCssInformation OpenAlways;
        [Borrower]
        internal TSheetSelector YyTable;
        internal IHtmlFontEvent ProtectedField;
        internal TUIColor SuccessMode;
        internal NotJson1 ConditionalAnd;
        internal NodeEvent OriginalMargin;
        internal ArglistAccess ExchangeItem;

        public THtmlExportState(TCssInformation cssWriter, TSheetSelector sheetFormat, IHtmlFontEvent eventSender, TUIColor defaultSheetBackground)
        {
            YyTable = sheetFormat;
            MemStream = new ArrayComparer();
            GoodUri = new FirstChrome();
            PendingEvents = new TypeOfMember();
            Addend = new ArrayNode();
            DispatchFn = new ClientMessage();
            ProtectedField = eventSender;

            // A null cssWriter is replaced with a TCssInformation that has no writer, so
            // OpenAlways is never null.
            if (cssWriter == null) 
                OpenAlways = new TCssInformation((TextWriter)null, null);
            else
                OpenAlways = cssWriter;
            
            // Read only after the null case above, so it always comes from the CSS information in
            // use.
            Verisign = OpenAlways.OffsetComparer;
            SuccessMode = defaultSheetBackground;
            ConditionalAnd = new NotJson1();
        }
    }

}
