/*
 * Counts values: each ReadIdent call adds one, and MakeVariable adds Predecessors minus
 * Surrounding when SetMargins(null) returns true (10 and 3 add 7). ForApplication returns the
 * count as a double.
 */
namespace FlexCel.Core
{
    internal class TcpAuthRequest : BoolConstant
    {
        internal TcpAuthRequest(TParsedTokenKind Issuer, TFunctionAndCache PrimaryAddress)
            : base(2, Issuer, PrimaryAddress)
        {
        }

        protected override void ReadIdent(double AutoIndexId, bool DataPath, ref SomeRegistry InvalidDSig)
        {
            InvalidDSig.Count++;
        }

        protected override void MakeVariable(long Surrounding, long Predecessors, ref SomeRegistry Typeface, IntIComparer IsPrimary)
        {
            if (IsPrimary.SetMargins(null)) Typeface.Count += Predecessors - Surrounding;
        }

        protected override object ForApplication(SomeRegistry IsSane)
        {
            return (double)IsSane.Count;
        }
    }
}
