/*
 * Evaluates a statistic over a grid. GetFileNameFor fills per-cell values and a skip mask, the
 * unmasked values are summed, and TTokenCache.PostCommit receives half the degrees of freedom and
 * half the sum.
 */
namespace FlexCel.Core
{
    internal sealed class Workspace: Action3
    {
        internal Workspace(TParsedTokenKind Formats, TFunctionAndCache HasCoordinates): base(2, Formats, HasCoordinates, true)
        {
        }

        protected override double VisitKeywords(double BtmRightPoint)
        {
            return BtmRightPoint;
        }

        protected override double SplitLines(double BuildNumber, double ImageSource)
        {
            // The term is (second - first)^2 / first, so a first value of 10 with a second value
            // of 13 gives 9 / 10 = 0.9.
            return (ImageSource - BuildNumber) * (ImageSource - BuildNumber) / BuildNumber;
        }


        internal override object Evaluate(TParsedTokenList MoveLayerUp, TFormulaCellContext CorStepper, TRangeAggregator NewMember, TEvalState AllocSize, TEvaluationId NodeView)
        {

            double[,] ExpectedReport = null;
            bool[,] StringBuffer = null;

            object errResult = GetFileNameFor(MoveLayerUp, CorStepper, AllocSize, NodeView, ref StringBuffer, ref ExpectedReport);
            if (errResult != null) return errResult;

            double SumValid = 0;
            int Rows = ExpectedReport.GetLength(0);
            int Columns = ExpectedReport.GetLength(1);

            for (int r = 0; r < Rows; r++)
            {
                for (int c = 0; c < Columns; c++)
                {
                    if (!StringBuffer[r, c])
                    {
                        SumValid += ExpectedReport[r, c];
                    }
                }
            }
            

            if (double.IsInfinity(SumValid)) return TFlxFormulaErrorValue.ErrDiv0;
            // A zero total over more than one cell returns 1.0 before the degrees of freedom are
            // worked out.
            if (SumValid == 0 && (Rows > 1 || Columns > 1)) return 1.0;

            // A 2 by 3 grid gives 2 degrees of freedom. A single row or column uses its length
            // minus 1, so 1 by 4 gives 3, and a single cell gives ErrNA.
            double df = (Rows - 1) * (Columns - 1);
            if (Rows <= 1)
            {
                if (Columns > 1)
                {
                    df = Columns - 1;
                }
                else
                {
                    return TFlxFormulaErrorValue.ErrNA;
                }
            }
            else
            {
                if (Columns <= 1)
                {
                    df = Rows - 1;
                }
            }
            
            double X = TTokenCache.PostCommit(df / 2, SumValid / 2);
            if (double.IsInfinity(X) || double.IsNaN(X)) return TFlxFormulaErrorValue.ErrNum;
            return X;
        }

    }
}
