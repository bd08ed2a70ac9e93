/*
 * Keeps one CV_PMFR32_NVSA per int key. AddAndClause turns a four-int range into a TypeNameList
 * and passes it to every key it spans. SetTitle later asks the entry for a key to expand a
 * position into a range.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    class Unbound
    {
        internal Dictionary<int, CV_PMFR32_NVSA> MapDefined;

        internal Unbound()
        {
            MapDefined = new Dictionary<int, CV_PMFR32_NVSA>();
        }

        internal void AddAndClause(int AllowedMethods, int IsOptional, int MemberCache, int Username)
        {
            // Reversed ranges are ignored, and so are ranges where both pairs are equal, such as
            // (3,4,3,4).
            if (MemberCache < AllowedMethods || Username < IsOptional) return;
            if (AllowedMethods == MemberCache && IsOptional == Username) return;

            TypeNameList Queue = new TypeNameList(AllowedMethods, IsOptional, MemberCache, Username);
            TestCleanup(Queue);
        }

        private bool VisitSelect(int Numeric, out CV_PMFR32_NVSA IsDesktopWin32)
        {
            return MapDefined.TryGetValue(Numeric, out IsDesktopWin32);
        }

        private void TestCleanup(TypeNameList Queues)
        {
            TypeNameList OldQ;
            do
            {
                OldQ = Queues;
                // Entries are created on demand for every key from DarkGoldenrod to ByteBuffer.
                // IListSmokeTest may replace Queues through ref, and the next iterations use the
                // replaced value.
                for (int i = Queues.DarkGoldenrod; i <= Queues.ByteBuffer; i++)
                {
                    CV_PMFR32_NVSA p;
                    if (!VisitSelect(i, out p))
                    {
                        p = new CV_PMFR32_NVSA();
                        MapDefined.Add(i, p);
                    }

                    p.IListSmokeTest(ref Queues);
                }
            }
            while (OldQ != Queues);
        }

        internal TXlsCellRange SetTitle(int InnerStream, int MapValue)
        {
            CV_PMFR32_NVSA p;
            // With no entry for MapValue, the result is the single-cell range at (InnerStream,
            // MapValue).
            if (!VisitSelect(MapValue, out p)) return new TXlsCellRange(InnerStream, MapValue, InnerStream, MapValue);

            return p.GenProtoLight(InnerStream, MapValue);
        }
    }
}
