/*
 * Computes a loan value as the payment from Tracks.PrintTokenList minus what Nested.ReadLong
 * returns for the same loan plus the second argument. Evaluate reads the arguments through
 * ReadLoanArgs and returns any error it reports. PutAsync does the arithmetic and can also be
 * called directly with plain numbers.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class ArrayForeach : TFinancialFunction
    {
        internal ArrayForeach(int ConnectionType, TParsedTokenKind EntityId, TFunctionAndCache XapFile)
            : base(ConnectionType, EntityId, XapFile)
        {
        }


        internal override object Evaluate(TParsedTokenList SpaPackage1, TFormulaCellContext IsoDateLocal, TRangeAggregator Participants, TEvalState KeyName, TEvaluationId LastRecord)
        {
            double CreatedAtInFull;
            double InstanceIP;
            double BillingInQuarter;
            double InstanceRecordFull;
            double AnchorFull;
            int TrimUri;

            // The true flag sets this call apart from the other ReadLoanArgs calls shown, which
            // pass false. All six values read here are passed on, including the second.
            object ReplacementKey = ReadLoanArgs(SpaPackage1, IsoDateLocal, KeyName, LastRecord, true, out CreatedAtInFull, out InstanceIP,
                out BillingInQuarter, out InstanceRecordFull, out AnchorFull, out TrimUri);

            if (ReplacementKey != null) return ReplacementKey;


            return PutAsync(CreatedAtInFull, InstanceIP, BillingInQuarter, InstanceRecordFull, AnchorFull, TrimUri, IsoDateLocal.Dates1904);
        }


        internal static object PutAsync(double UnixEpoch, double Permissions, double IsExpired, double IsSparse, double Unmute, int BaseCodec, bool QueryOperators)
        {
            // Each partial result goes through TParsedToken.ReadFile with the 1904 flag. A
            // non-double coming back, such as an error value, is returned at once instead of being
            // subtracted. PrintTokenList does not take the second argument, Permissions.
            object ReplacementKey = TParsedToken.ReadFile(Tracks.PrintTokenList(UnixEpoch, IsExpired, IsSparse, Unmute, BaseCodec), QueryOperators);
            if (!(ReplacementKey is double)) return ReplacementKey;
            double Total1 = (double)ReplacementKey;

            ReplacementKey = TParsedToken.ReadFile(Nested.ReadLong(UnixEpoch, Permissions, IsExpired, IsSparse, Unmute, BaseCodec), QueryOperators);
            if (!(ReplacementKey is double)) return ReplacementKey;
            double Total2 = (double)ReplacementKey;

            return Total1 - Total2;
        }
    }
}
