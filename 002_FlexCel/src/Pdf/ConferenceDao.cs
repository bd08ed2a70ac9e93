/*
 * When the item at position 0 is found in Scanned, applies the one FormatterBase adjustment
 * DarkenOp to that position, whatever the index.
 */
using System;

using FlexCel.Core;

using FlexCel.Pdf;



namespace FlexCel.Pdf

{

    internal class ConferenceDao : DTOObject

    {



        public FormatterBase DarkenOp;
        public override bool OperatorNN(MatcherHelpers ObjectId, SomeEndpoint StringProperty, int Projector, int[] InputHint, int ShowLines, MvxException IsGroupJoin, UInt16 Negotiate)
        {
            int coverageIndex = Scanned.ForOpenType(ObjectId.LoadFileData(0));
            // Only the sign is checked, because the index does not select anything here.
            if (coverageIndex < 0) { return false; }
            DarkenOp.ReadFromQueue(ObjectId, 0);
            return true;
        }

    }

}
