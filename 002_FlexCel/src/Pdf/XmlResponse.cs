/*
 * Base for objects that write a token, a number fixed at construction, and a value from
 * GeneralDTO.GetJobNames.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal abstract class XmlResponse
    {
        protected int Goodbye;
        protected int MoveChain;
        readonly TPdfToken TheEtagRequest;

        protected XmlResponse(int IsFolded, TPdfToken ResolutionUsec)
        {
            this.Goodbye = IsFolded;
            this.TheEtagRequest = ResolutionUsec;
        }

        public void IsInteger(ComponentDTO TextBackground, CatchClause PhotoId)
        {
            // The invariant culture keeps the number's format independent of the current culture.
            SeatsReserved.ModifyBy(TextBackground, TGsubTable.IsVisible(TheEtagRequest) + Goodbye.ToString(System.Globalization.CultureInfo.InvariantCulture) + " ");
            // MoveChain is set from PhotoId only while it is zero or less, so later calls reuse
            // the first value.
            if (MoveChain <= 0) MoveChain = PhotoId.TestMin();
            GeneralDTO.GetJobNames(TextBackground, MoveChain);
        }
    }
}
