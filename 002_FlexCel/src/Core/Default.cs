/*
 * Evaluates an operand, turns it into a positive whole count, and runs a second evaluation with
 * that count to get one double or an error value. When the operand is an array, each cell gives
 * its own count, and the results are written into the array that AddPoint produced. The flag given
 * to the constructor is stored and passed to every DocumentQuery built for the second evaluation.
 */
namespace FlexCel.Core
{
    internal abstract class Default: RootAuto 
    {
        private bool Bubbles;

        protected Default(bool Jobgroup, SessionTypes NewLine, SparkleConfig JustAInt32)
            : base(2, NewLine, JustAInt32)
        { Bubbles = Jobgroup; }

        internal override object VerifyMembers(ComplexEntity FirstName, Subscriptions AsBsonDocument, FrameRelSym CallZone, RegExNode ClientPassword, LeafBArray IndentEnumBody)
        {
            return GetStreamCount(Bubbles, FirstName, AsBsonDocument, ClientPassword, IndentEnumBody);
        }

        internal static object GetStreamCount(bool CanToggle, ComplexEntity CorILFrame, Subscriptions JumpOrigins, RegExNode SessionState, LeafBArray Indent)
        {
            object p3 = CorILFrame.IsNewLine(JumpOrigins, SessionState, Indent);
            if (p3 is TFlxFormulaErrorValue) return p3;

            int Instances;
            object[,] FileStat;
            object[,] InChars;

            TFlxFormulaErrorValue ResultingEvent;
            if (!Service2.AddPoint(p3, out FileStat, out InChars))
            {
                if (!Service2.LogCustomEvent(p3, out Instances, out ResultingEvent)) return ResultingEvent;

                // A count of zero or less, such as 0 or -3, gives ErrNum and skips the second
                // evaluation.
                if (Instances <= 0) return TFlxFormulaErrorValue.ErrNum;
            }
            else
            {
                int ResultV = CorILFrame.NotACmd();
                // The loop bounds come from FileStat but the counts are read from InChars, so
                // InChars must be at least as large in both dimensions.
                for (int r = 0; r < FileStat.GetLength(0); r++)
                    for (int c = 0; c < FileStat.GetLength(1); c++)
                    {
                        if (!Service2.LogCustomEvent(InChars[r, c], out Instances, out ResultingEvent)) return ResultingEvent;

                        // One non-positive cell count makes the whole result ErrNum, and any cells
                        // already computed are dropped.
                        if (Instances <= 0) return TFlxFormulaErrorValue.ErrNum;
                        
                        // Before each cell's evaluation, this call gets the value that NotACmd
                        // returned before the loop.
                        CorILFrame.Test1x0(ResultV);
                        FileStat[r, c] = GoToFile2(CanToggle, CorILFrame, JumpOrigins, Instances, SessionState, Indent);
                    }
                
                return Service2.DecodeHex(FileStat);
            }

            return GoToFile2(CanToggle, CorILFrame, JumpOrigins, Instances, SessionState, Indent);

        }


        private static object GoToFile2(bool BehaviorId, ComplexEntity Topics, Subscriptions IsDead, int LogMessages, RegExNode LeaseStatus, LeafBArray RequiredInput)
        {
            DocumentQuery Select = new DocumentQuery(LogMessages, BehaviorId);
            object p3 = Topics.SetSchema(IsDead, Select, LeaseStatus, RequiredInput);
            object[,] DeadEvent = p3 as object[,];
            if (DeadEvent != null) p3 = Select.GetCtorTypes(DeadEvent);

            p3 = Service2.PeekUpperChar(p3);

            // With a count of 1 the ReadonlyField check is skipped. For any other count, a query
            // that has not set ReadonlyField gives ErrNum. This check runs before the error test,
            // so ErrNum wins over an error value from the evaluation.
            if (!Select.ReadonlyField && LogMessages != 1)
                return TFlxFormulaErrorValue.ErrNum;

            if (p3 is TFlxFormulaErrorValue) return p3;

            if (p3 is double) return p3;
            double d2;
            // A value that is not a double and that CountInCommon cannot convert gives ErrValue.
            if (!Service2.CountInCommon(p3, out d2)) return TFlxFormulaErrorValue.ErrValue;

            return d2;
        }
    }
}
