/*
 * Reads the numeric arguments of a formula function into six out values and returns null when all
 * of them convert, or the first formula error it meets. The optional trailing arguments are
 * checked against FArgCount before the required ones are read, so the token list yields the last
 * argument first. With SourcePath set there is one extra required argument, which shifts the
 * optional counts by one and adds a range check against the value read just before it.
 */
namespace FlexCel.Core
{
    abstract internal class BsonChunkPool: TFunctionToken
    {
        protected BsonChunkPool(int PurgeStorage, TParsedTokenKind LinkedId, TFunctionAndCache EndTime): base(PurgeStorage, LinkedId, EndTime)
        {
        }

        /// <summary>
        /// Each out value starts at 0, so a skipped optional argument keeps that default. A failed
        /// conversion returns ErrValue, and an error value found in an argument is passed back
        /// unchanged.
        /// </summary>
        protected object ReadLoanArgs(TParsedTokenList TravelTime, TFormulaCellContext IsMethodOwned, TEvalState SmallThumbnail, TEvaluationId ReplyEmails, bool SourcePath,
            out double VirtualMember, out double EventNumber, out double MinRange, out double CancelAdjust, out double HasText, out int CharValue)
        {
            VirtualMember = 0;
            MinRange = 0;
            CancelAdjust = 0;
            HasText = 0;
            CharValue = 0;
            EventNumber = 0;

            // i counts the extra argument. With SourcePath false, 5 arguments bring in the flag
            // and 4 bring in HasText; with SourcePath true these thresholds become 6 and 5.
            int i = SourcePath ? 1 : 0;

            if (FArgCount >= i + 5)
            {
                double num;
                object mVar = TravelTime.EvaluateNext(IsMethodOwned, SmallThumbnail, ReplyEmails);
                if (mVar is TFlxFormulaErrorValue) return mVar;
                if (!TParsedToken.CheckIdle(mVar, out num, IsMethodOwned.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

                // The flag is stored as 1 or 0 rather than as the number itself, so 2.5 and -1
                // both give 1.
                if (num != 0) CharValue = 1;
            }

            if (FArgCount >= i + 4)
            {
                object xVar = TravelTime.EvaluateNext(IsMethodOwned, SmallThumbnail, ReplyEmails);
                if (xVar is TFlxFormulaErrorValue) return xVar;
                if (!TParsedToken.Whitespace(xVar, out HasText, IsMethodOwned.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            }

            object frVar = TravelTime.EvaluateNext(IsMethodOwned, SmallThumbnail, ReplyEmails);
            if (frVar is TFlxFormulaErrorValue) return frVar;
            if (!TParsedToken.Whitespace(frVar, out CancelAdjust, IsMethodOwned.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

            object toVar = TravelTime.EvaluateNext(IsMethodOwned, SmallThumbnail, ReplyEmails);
            if (toVar is TFlxFormulaErrorValue) return toVar;
            if (!TParsedToken.Whitespace(toVar, out MinRange, IsMethodOwned.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

            if (SourcePath)
            {
                object trVar = TravelTime.EvaluateNext(IsMethodOwned, SmallThumbnail, ReplyEmails);
                if (trVar is TFlxFormulaErrorValue) return trVar;
                if (!TParsedToken.Whitespace(trVar, out EventNumber, IsMethodOwned.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
                // EventNumber must lie in the open interval (0, MinRange + 1); with MinRange 10, a
                // value of 10.5 passes, while 0 or 11 gives ErrNum.
                if (EventNumber <= 0 || EventNumber >= MinRange + 1) return TFlxFormulaErrorValue.ErrNum;
            }

            object vinVar = TravelTime.EvaluateNext(IsMethodOwned, SmallThumbnail, ReplyEmails);
            if (vinVar is TFlxFormulaErrorValue) return vinVar;
            if (!TParsedToken.Whitespace(vinVar, out VirtualMember, IsMethodOwned.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

            return null;
        }
    }
}
