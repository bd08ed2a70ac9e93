/*
 * Exposes a record's four stored values as a relative chart rectangle, plus flag bits and a
 * numeric setting derived from its child records. A child InNamespaceFn is looked up lazily and
 * cached in UriRegex, and PopIndent and CloseClick both go through that cache. When that child is
 * missing or unusable, PopIndent falls back to a PosMap child or to byte 16 of ConsumerId.
 */
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.XlsAdapter
{
    internal class ETagTuple : AccountStrings
    {
        /// <summary>
        /// Null until SelectTrigger finds an InNamespaceFn child; if none exists, it stays null and
        /// the lookup repeats on every call.
        /// </summary>
        [Borrower]
        private InNamespaceFn UriRegex;

        internal ETagTuple(int NewReference, byte[] ActivityType, OptionValue ColorReference): base(NewReference, ActivityType, ColorReference)
        {

        }


        private bool SelectTrigger()
        {
            if (UriRegex != null) return true;

            UriRegex = SetLength<InNamespaceFn>();
            if (UriRegex == null) return false;

            return true;
        }

        internal long ConferenceName
        {
            get { return SetTextLength(0); }
        }

        internal long InnerText
        {
            get { return SetTextLength(4); }
        }

        internal long RequestDate
        {
            get { return SetTextLength(8); }
        }

        internal long UniversalTime
        {
            get { return SetTextLength(12); }
        }

        internal int PopIndent(JaggedArray NodeType)
        {
            // The fallback is used both when no child exists and when the child's SetRhc reports
            // false.
            if (!SelectTrigger()) return ReadLineInfo();
            if (!UriRegex.SetRhc()) return ReadLineInfo();
            return UriRegex.VerifyMatch();
        }

        private byte ReadLineInfo()
        {
            PosMap formatType = SetLength<PosMap>();
            // If CreateRoot gives 0x02, bit 0 is clear and the result is 7; if it gives 0x03, the
            // byte at ConsumerId[16] is returned.
            if (formatType != null && (formatType.CreateRoot() & 0x01) == 0)
                return 7;

            return ConsumerId[16];
        }

        internal bool ReplaceChar3(JaggedArray DayEntryHTML)
        {
            for (int i = 0; i < IsEverAssigned.Changing; i++)
            {
                UrlCategory brick = IsEverAssigned[i] as UrlCategory;
                // The first UrlCategory meeting every test decides the result; bytes 22 and 23 are
                // read as one little-endian 16-bit value that must equal 47.
                if (brick != null && brick.BaseAdress >= 10 && brick.RawOptions == 0x0F && brick.ConsumerId[20] == 2 && FlexCel.Core.LittleEndian.GetUInt16(brick.ConsumerId, 22) == 47) return brick.ConsumerId[24] == 1;
            }

            // With no matching UrlCategory, the result is true only when PopIndent yields exactly
            // 7.
            if (PopIndent(DayEntryHTML) != 7) return false;
            return true;
        }

        internal int SpecificName
        {
            get
            {
                return RenderZoomIn(0x12);
            }
        }

        public int Arbiters
        {
            get
            {
                // Returns the masked value (4 or 0), not a bool; SpecificName 0x0C gives Arbiters
                // 4 and AutoReload 8.
                return (SpecificName & 0x04);
            }
        }

        public int AutoReload
        {
            get
            {
                return (SpecificName & 0x08);
            }
        }

        public TChartRelativeRectangle DefineLabel()
        {

            // Each stored value is divided by 4000, so a stored 2000 becomes 0.5.
            return new TChartRelativeRectangle(TChartLayoutMode.Edge, TChartLayoutMode.Edge, TChartLayoutMode.Factor, TChartLayoutMode.Factor,
                ConferenceName / 4000.0,
                InnerText / 4000.0,
                RequestDate / 4000.0,
                UniversalTime / 4000.0);
        }

        public TChartRelativeRectangle? CloseClick()
        {
            // Returns null when no InNamespaceFn child exists.
            if (!SelectTrigger()) return null;

            return UriRegex.GetDiskIo();
        }
    }
}
