/*
 * Adjusts a pair of items: the one at position 0 and a second one found by RandomShuffle.
 * ColorCompare picks a HtmlElement for the pair, then its Binary adjustment is applied at position
 * 0 and its WritesQueue adjustment at the second position. The pair is chosen in one of two modes.
 * If RxPair is set, both items are mapped through ReactiveLists and used as row and column.
 * Otherwise the row is the Scanned index and the second item is binary-searched by Disposed.
 */
using System;

using FlexCel.Core;

using FlexCel.Pdf;



namespace FlexCel.Pdf

{



    internal class MapEquivalence : DTOObject

    {



        /// <summary>
        /// Jagged table: LookupFile allocates the rows, then GetJsonText sizes each row before it
        /// is filled.
        /// </summary>
        public HtmlElement[][] GatewayTimeout;
        private ReactiveList RxPair;
        private ReactiveList IsLifted;
        internal void LookupFile(int UselessOption2)
        {
            GatewayTimeout = new HtmlElement[UselessOption2][];
        }

        internal void GetJsonText(int Compilation, int EventStreamId)
        {
            GatewayTimeout[Compilation] = new HtmlElement[EventStreamId];
        }

        /// <summary>
        /// RxPair and IsLifted must be set together: ColorCompare checks only RxPair and then calls
        /// IsLifted as well.
        /// </summary>
        internal void TestMinutes(ReactiveList BearerToken)
        {
            RxPair = BearerToken;
        }
        internal void RouteDefault(ReactiveList CanSet)
        {
            IsLifted = CanSet;
        }

        private bool ColorCompare(int HoldItemPrompt, UInt16 InstanceType, UInt16 NeedDuration, out HtmlElement Int64Value)
        {

            if (RxPair != null)
            {
                int i = RxPair.GetTableOk(InstanceType);
                int j = IsLifted.GetTableOk(NeedDuration);
                // In mapped mode HoldItemPrompt is ignored. Any out-of-range row or column means
                // the pair does not match.
                if (GatewayTimeout.Length < 1 || i < 0 || i >= GatewayTimeout.Length || j < 0 || j >= GatewayTimeout[i].Length)
                {
                    Int64Value = default(HtmlElement);
                    return false;
                }
                Int64Value = GatewayTimeout[i][j];
                return true;
            }

            // The comparer reads only Disposed, so only that field is set in the key.
            HtmlElement key = default(HtmlElement);
            key.Disposed = NeedDuration;
            // The row must be sorted by Disposed ascending. A negative result means no entry for
            // the second item.
            int Int8Value = System.Array.BinarySearch(GatewayTimeout[HoldItemPrompt], key, SparkleShare.PricingService);
            if (Int8Value < 0)
            {
                Int64Value = default(HtmlElement);
                return false;
            }

            Int64Value = GatewayTimeout[HoldItemPrompt][Int8Value];


            return true;
        }



        public override bool OperatorNN(MatcherHelpers LastName, SomeEndpoint ParsedName, int NewImageWidth, int[] FilterString, int CorModule2, MvxException Employee, UInt16 ModulesFolder)
        {
            int coverageIndex = Scanned.ForOpenType(LastName.LoadFileData(0));
            if (coverageIndex < 0 || coverageIndex >= GatewayTimeout.Length) { return false; }


            int secondPos;
            // The second position has to be found before the pair can be looked up.
            if (!LastName.RandomShuffle(Employee, ModulesFolder, out secondPos)) { return false; }


            HtmlElement pair;
            if (!ColorCompare(coverageIndex, LastName.LoadFileData(0), LastName.LoadFileData(secondPos), out pair)) { return false; }

            // Both adjustments are applied only after a pair is found, so a miss changes nothing.
            pair.Binary.ReadFromQueue(LastName, 0);
            pair.WritesQueue.ReadFromQueue(LastName, secondPos);

            return true;
        }







    }

}
