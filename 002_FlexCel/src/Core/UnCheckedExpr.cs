/*
 * Computes the present value of a series of level payments plus a future amount. Evaluate reads
 * arguments with ReadLoanArgs, returns any error, and passes the rate and the third to sixth
 * values read to TestPolygon3D; the second value read is not used.
 */
using FlexCel.Core;
using System;

namespace FlexCel.Core
{
    internal sealed class UnCheckedExpr : TFinancialFunction
    {
        internal UnCheckedExpr(int KeyRemapMode, TParsedTokenKind Calendarname, TFunctionAndCache Conversation)
            : base(KeyRemapMode, Calendarname, Conversation)
        {
        }


        internal override object Evaluate(TParsedTokenList BottomFrames, TFormulaCellContext Expiration, TRangeAggregator Altitude, TEvalState NamespaceURI, TEvaluationId RequestTraces)
        {
            double InternetAddress;
            double OpenCommand;
            double ServerVar;
            double ServerPager;
            double ServerName;
            int Routername;

            object ReplacementKey = ReadLoanArgs(BottomFrames, Expiration, NamespaceURI, RequestTraces, false, out InternetAddress, out OpenCommand,
                out ServerVar, out ServerPager, out ServerName, out Routername);

            if (ReplacementKey != null) return ReplacementKey;


            return TestPolygon3D(InternetAddress, ServerVar, ServerPager, ServerName, Routername);
        }


        internal static object TestPolygon3D(double TargetType, double TableMappings, double DroppedDups, double ClientName, int CreateStream)
        {
            // With a zero rate the terms just add, so payment -25 over 4 periods and fv 0 give
            // 100.
            if (TargetType == 0) return -ClientName - DroppedDups * TableMappings;



            double Multiplier = 1;
            if (CreateStream != 0)
                Multiplier += TargetType;

            // Pow discounts the future value and the accumulated payments back to the start, and a
            // nonzero flag raises the payment part by (1 + rate).
            double Pow = Math.Pow(1 + TargetType, TableMappings);

            // Example: rate 0.1, 2 periods, payment -57.619 and fv 0 give 57.619 * 2.1 / 1.21 =
            // 100, the inverse of the Tracks example.
            return (-ClientName - DroppedDups * Multiplier * (Pow - 1) / TargetType) / Pow;

        }
    }
}
