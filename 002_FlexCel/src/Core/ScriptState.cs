using System;
#if FRAMEWORK40
using Expression=System.Linq.Expressions.Expression;
#endif

namespace FlexCel.Core
{
    /// <summary>
    /// Base common for covar and pearson.
    /// </summary>
    internal abstract class ScriptState : KeyedAuto
    {
        #region Constructors
        protected ScriptState(TParsedTokenKind funcType, TFunctionAndCache onFailure):base(2, funcType, onFailure, true)
		{
		}
		#endregion
	    
		protected override double ShowNextEvent(double Sum_X)
		{
			return Sum_X;
		}

		protected override double GuessType(double Sum_XSquare, double Sum_Y)
		{
			return Sum_Y;
		}

        internal object CreatableTypes(TParsedTokenList LabelOld, TFormulaCellContext BeingResolved, TEvalState DataMemberPort,
            TEvaluationId Suppresses, out double Item, out double RowsFilled, out double RowIndex, out double BrokenLinksSheets, out double LeftToLearn, out double Sum_Y)
        {
            /*
             * Without correction:
             * s_xy = sum((x - avgX)*(Y - avgY)) / (count -1)
             * s_xx = sum((x - avgX)^2) / (count -1)
             * s_yy = sum((Y - avgY)^2) / (count -1)
             * 
             * With correction:
             * s_xy = sum((x - avgX)*(Y - avgY))
             * s_xx = sum((x - avgX)^2)
             * s_yy = sum((Y - avgY)^2)
             */

            Item = 0; 
            RowsFilled = 0; 
            RowIndex = 0;
            BrokenLinksSheets = 0;
            LeftToLearn = 0;
            Sum_Y = 0;
            double[,] Value = null;
            double[,] ValuesAndOffset = null;
            bool[,] disabled = null;

            object r0 = ConvertToAst(LabelOld, BeingResolved, DataMemberPort, Suppresses, ref disabled, ref ValuesAndOffset, ref Value, true);
            if (r0 != null)
                return r0;

            int rows = ValuesAndOffset.GetLength(0);
            int cols = ValuesAndOffset.GetLength(1);

            Item = 0;
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    if (!disabled[i, j])
                    {
                        Sum_Y += Value[i, j];
                        LeftToLearn += ValuesAndOffset[i, j];
                        Item++;
                    }
                }
            }
            if (Item == 0) return TFlxFormulaErrorValue.ErrValue;

            Sum_Y /= Item;
            LeftToLearn /= Item;


            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    if (!disabled[i, j])
                    {
                        BrokenLinksSheets += (Value[i, j] - Sum_Y) * (ValuesAndOffset[i, j] - LeftToLearn);
                        double tmp = ValuesAndOffset[i, j] - LeftToLearn;
                        RowsFilled += tmp * tmp;
                        tmp = Value[i, j] - Sum_Y;
                        RowIndex += tmp * tmp;
                    }
                }
            }
            

            if (Double.IsInfinity(BrokenLinksSheets))
                return TFlxFormulaErrorValue.ErrDiv0;

            return null;
        }
    }
}
