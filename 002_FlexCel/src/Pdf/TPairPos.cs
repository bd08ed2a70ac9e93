/*
 * Adjusts a covered glyph and the next glyph found after it, using a pair of value records. The
 * pair is found either by the two glyphs' classes or by a binary search on the second glyph within
 * the row picked by the first glyph's coverage index. OptionalQuery must run before NextResult
 * fills the rows. Setting a class map through PopLast switches lookups to class mode, which then
 * also needs ParseJsonDate's map.
 */
using FlexCel.Core;
using System;

namespace FlexCel.Pdf
{
	internal class TPairPos : TCoverageSubtable
	{
        public TPairValueRecord[][] IsFistNonWs;
        private TClassDef ContactsPhotos;
        private TClassDef Continue;

        /// <summary>
        /// Allocates only the outer array; each row stays null until NextResult sizes it.
        /// </summary>
        internal void OptionalQuery(int WasProcessed)
        {
            IsFistNonWs = new TPairValueRecord[WasProcessed][];
        }

        internal void NextResult(int HasArglist, int NameCache)
        {
            IsFistNonWs[HasArglist] = new TPairValueRecord[NameCache];
        }

        internal void PopLast(TClassDef IsFamily)
        {
            ContactsPhotos = IsFamily;
        }

        internal void ParseJsonDate(TClassDef ImageFormats)
        {
            Continue = ImageFormats;
        }


        /// <summary>
        /// When no entry exists it returns false with an empty record, so the caller leaves the run
        /// unchanged.
        /// </summary>
        private bool LastCall(int NestedSource, ushort PrefSize, ushort MergeLayerDown, out TPairValueRecord TextMarkers)
        {
            if (ContactsPhotos != null)
            {
                int i = ContactsPhotos.GetClass(PrefSize);
                int j = Continue.GetClass(MergeLayerDown);

                // Only row 0's length bounds j, so in class mode every row is expected to be as
                // long as row 0.
                if (IsFistNonWs.Length < 1 || i < 0 || i >= IsFistNonWs.Length || j < 0 || j >= IsFistNonWs[0].Length)
                {
                    TextMarkers = new TPairValueRecord();
                    return false;
                }
                else
                {
                    TextMarkers = IsFistNonWs[i][j];
                    return true;
                }
            }
            else
            {
                // Only SecondGlyph is set because the comparer looks at nothing else.
                TPairValueRecord searchObject = new TPairValueRecord();
                searchObject.SecondGlyph = MergeLayerDown;
                // The row must be sorted by SecondGlyph for this search to find the entry.
                int res = Array.BinarySearch(IsFistNonWs[NestedSource], searchObject, TPairValueRecordComparer.InnerPal);
                if (res < 0)
                {
                    TextMarkers = new TPairValueRecord();
                    return false;
                }
                else
                {
                    TextMarkers = IsFistNonWs[NestedSource][res];
                    return true;
                }
            }
        }

        public override bool ApplyPositioning(TGlyphRun IndentCaseBody, TLookupList DefaultCursor, int Street, int[] IsAllDay, int Value3, TGdefTable EscChar, ushort NavigateUri)
        {
            int buttonId = Terminal.GetCoverageIndex(IndentCaseBody.GetGlyph(0));
            // Without class maps the id selects the row in IsFistNonWs and has to be inside it; with
            // them the row is the first glyph's class, checked in LastCall.
            if (buttonId < 0 || (ContactsPhotos == null && buttonId >= IsFistNonWs.Length)) return false;

            int Id2;
            // FindNext locates the partner index Id2 from the GDEF table and NavigateUri. If no
            // partner is found, nothing is adjusted.
            if (!IndentCaseBody.FindNext(EscChar, NavigateUri, out Id2))
                return false;

            TPairValueRecord Options;
            if (!LastCall(buttonId, IndentCaseBody.GetGlyph(0), IndentCaseBody.GetGlyph(Id2), out Options))
                return false;

            // Both positions are adjusted, the first with Value1 and the second with Value2.
            Options.Value1.ApplyTo(IndentCaseBody, 0);
            Options.Value2.ApplyTo(IndentCaseBody, Id2);

            return true;
        }
	}
}
