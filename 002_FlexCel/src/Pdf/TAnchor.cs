/*
 * Holds an anchor's format and its two coordinates, and maps each known format to a fixed number.
 * It also moves glyph 0 of a run so that this anchor, on an earlier glyph, and another anchor
 * meet.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal struct TAnchor
    {
        public static TAnchor AssemblyNames;
        public IndexOptions SButton;
        public short QuoteChar;
        public short ReportErrors;
        public ushort Permission;

        #region Members
        #region Internal
        /// <summary>
        /// Any other format raises an internal error instead of giving a number.
        /// </summary>
        internal int TestIsColor()
        {
            switch (SButton)
            {
                case IndexOptions.MethCallConv: return 0;
                case IndexOptions.ForceLogLevel: return 6;
                case IndexOptions.OnCompleted: return 8;
                case IndexOptions.Flattener: return 10;
                default:
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    return -1;
            }
        }

        internal void Return(TAnchor InnerStream, TGlyphRun LocalBinding, double NIndexesWas, double WriteConcern, int EventMinute)
        {
            if ((int)SButton == 0 || (int)InnerStream.SButton == 0) return;

            TGlyphPosition prevEntry = LocalBinding.GetPosition(EventMinute);
            TGlyphPosition thisEntry = LocalBinding.GetPosition(0);

            // Offsets are measured from the earlier glyph. For example, with its XOffset 0,
            // NIndexesWas 500, this X 300 and the other X 50, glyph 0 gets XOffset 0 - (500 - 300
            // + 50) = -250; Y follows the same pattern with WriteConcern.
            thisEntry.XOffset = prevEntry.XOffset - (NIndexesWas - QuoteChar + InnerStream.QuoteChar);
            thisEntry.YOffset = prevEntry.YOffset - (WriteConcern - ReportErrors + InnerStream.ReportErrors);

            LocalBinding.SetPosition(0, thisEntry);
        }
        #endregion Internal
        #endregion Members
    }
}
