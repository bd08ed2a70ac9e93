/*
 * Keeps an ordered list of EventLogTarget objects and forwards each operation to every item in
 * list order. Items are added, removed or replaced directly, and the loop methods keep no state
 * beyond the list. GetRevert is the one loop that can stop early.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class Seqable
    {
        /// <summary>
        /// readonly fixes only the reference; the items change through the methods below.
        /// </summary>
        protected readonly List<EventLogTarget> RequestContext;

        internal Seqable()
        {
            RequestContext = new List<EventLogTarget>();
        }

        internal void EnumTest(EventLogTarget Scheme)
        {
            RequestContext.Add(Scheme);
        }

        /// <summary>
        /// List.Remove drops only the first matching item and does nothing if the item is absent.
        /// </summary>
        internal void TestAddRange(EventLogTarget HasCookies)
        {
            RequestContext.Remove(HasCookies);
        }

        protected void MoveSelection(EventLogTarget DataDirectory, int IsNested)
        {
            // Needs an existing index; an index outside 0 to Count-1 throws
            // ArgumentOutOfRangeException.
            RequestContext[IsNested] = DataDirectory;
        }

        internal EventLogTarget this[int IsSorted]
        {
            get { return RequestContext[IsSorted]; }
            set { MoveSelection(value, IsSorted); }
        }

        internal int ResizePalette
        {
            get { return RequestContext.Count; }
        }

        internal void SelectOverload()
        {
            // Count is read again on every pass, so any items a callee adds during the loop are
            // visited too.
            for (int i = 0; i < ResizePalette; i = checked(i + 1))
                RequestContext[i].TestDefaults();
        }

        internal void FixtureSetup(int LuisServiceIds, int HasInput, HorzJoinRec ResponseUri)
        {
            for (int i = 0; i < ResizePalette; i = checked(i + 1))
                RequestContext[i].PrintMagnitude(LuisServiceIds, HasInput, ResponseUri);
        }

        internal void RemoveMapFor(TXlsCellRange FakeContainer, int RParToken, int NullableEnum, HorzJoinRec FieldType)
        {
            for (int i = 0; i < ResizePalette; i = checked(i + 1))
                RequestContext[i].CacheLongTime(FakeContainer, RParToken, NullableEnum, FieldType);
        }

        internal void SplitHelper(TXlsCellRange IsBsonDateTime, int AnythingElse, int ItemConverter, HorzJoinRec LParToken)
        {
            for (int i = 0; i < ResizePalette; i = checked(i + 1))
                RequestContext[i].Subtract(IsBsonDateTime, AnythingElse, ItemConverter, LParToken);
        }

        internal void SetAcl(string FoundRoutes, string NewListName)
        {
            for (int i = 0; i < ResizePalette; i = checked(i + 1))
                RequestContext[i].SetDescription(FoundRoutes, NewListName);
        }

        internal void SetupFixture(HorzJoinRec ShowEventIndex)
        {
            for (int i = 0; i < ResizePalette; i = checked(i + 1))
                RequestContext[i].ReadStream(ShowEventIndex);
        }

        internal bool GetRevert()
        {
            // Stops at the first item whose Forward1 returns true, so later items are not called;
            // an empty list gives false.
            for (int i = 0; i < ResizePalette; i = checked(i + 1))
                if (RequestContext[i].Forward1()) return true;
            return false;
        }

        internal void GetReturnTo(TrackedSegment LogsDir)
        {
            for (int i = 0; i < ResizePalette; i = checked(i + 1))
                RequestContext[i].GetJsonWrite(LogsDir);
        }
    }
}
