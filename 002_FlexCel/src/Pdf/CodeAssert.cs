/*
 * Stores Joiner records, each holding two RatPack values, and uses them to position the item at
 * position 0 relative to an earlier item. OperatorNN looks up position 0 in Scanned, finds a
 * second position through MessageTest and looks that item up too. It then calls PathCombine with
 * the second record's Scavenged and the first record's PolyType.
 */
using System;

using FlexCel.Core;

using FlexCel.Pdf;



namespace FlexCel.Pdf

{

    internal class CodeAssert : DTOObject

    {




        /// <summary>
        /// One record per Scanned index; IntConst must allocate it before ApplyAndSwap or
        /// AssertMapCore fill slots.
        /// </summary>
        private Joiner[] SomeValue;
        internal void IntConst(int Secure)
        {
            SomeValue = new Joiner[Secure];
        }

        internal void ApplyAndSwap(int TheInt2, RatPack GridFSSettings)
        {
            SomeValue[TheInt2].PolyType = GridFSSettings;
        }

        internal void AssertMapCore(int WrappedMap, RatPack IsAutoInc)
        {
            SomeValue[WrappedMap].Scavenged = IsAutoInc;
        }





        public override bool OperatorNN(MatcherHelpers LoggingRules, SomeEndpoint SymReader, int Images, int[] RootPath, int RootClass, MvxException Component1, UInt16 WrittenEvents)
        {
            int coverageIndex = Scanned.ForOpenType(LoggingRules.LoadFileData(0));
            // A negative result means position 0 is not in Scanned; the upper check guards the
            // array.
            if (coverageIndex < 0 || coverageIndex >= SomeValue.Length) { return false; }

            int basePos;
            if (!LoggingRules.MessageTest(Component1, WrittenEvents, out basePos)) { return false; }
            int PrevIndex = Scanned.ForOpenType(LoggingRules.LoadFileData(basePos));
            if (PrevIndex < 0 || PrevIndex >= SomeValue.Length) return false;

            // StepRange's result is computed from the item at basePos, and basePos is also passed
            // on as PathCombine's reference position.
            SomeValue[PrevIndex].Scavenged.PathCombine(SomeValue[coverageIndex].PolyType, LoggingRules, DatabaseHelper.StepRange(LoggingRules.LoadFileData(basePos), RootPath), RootClass, basePos);
            return true;
        }


    }

}
