/*
 * Maps a ushort through a table of SafeMode entries that IsValidUrl sizes and SendCommand fills.
 * It returns a shifted value for the entry found, or -1 if there is none.
 */
using System;

namespace FlexCel.Pdf
{
	internal class WindowShell : SetupFixture
    {
        private SafeMode[] NextTask;
        public void IsValidUrl(int AddedItems)
        {
            NextTask = new SafeMode[AddedItems];
        }

        public override int Normalize(ushort SomeProp)
        {
            // The probe carries the value in both its first and second fields; NextTask must be
            // sorted in the order of the FlagsHandle.ObjectId comparer for the binary search to
            // work.
            SafeMode Jumps = new SafeMode(SomeProp , SomeProp, 0);
            int RangeRow1 = Array.BinarySearch<SafeMode>(NextTask, Jumps, FlagsHandle.ObjectId);
            if (RangeRow1 < 0)
            {
                return -1;
            }

            unchecked
            {
                // The result is Lighting plus the distance from FieldValue; for example, Lighting
                // 10, FieldValue 100 and input 103 give 13. The unchecked block lets the sum wrap
                // instead of throwing.
                return NextTask[RangeRow1].Lighting + SomeProp - NextTask[RangeRow1].FieldValue;
            }
        }

        internal void SendCommand(int OpenMethods, ushort TagCacheData, ushort RequestHeaders, ushort IsRejected)
        {
            NextTask[OpenMethods] = new SafeMode(TagCacheData, RequestHeaders, IsRejected);
        }
	}
}
