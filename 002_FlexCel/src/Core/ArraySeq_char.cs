using System.Text;
namespace FlexCel.Core
{
    /// <summary>
    /// This is a instance for the concatenate function
    /// </summary>
    internal sealed class ArraySeq_char : TFunctionToken
    {
        /// <summary>
        /// When true the function behaves as plain concatenation, with no separator or range
        /// arguments to read.
        /// </summary>
        private readonly bool SingleWrite;

        internal ArraySeq_char(int realArgCount, TParsedTokenKind args, TFunctionAndCache function, bool ignoreEmptys): base(realArgCount, args, function)
        {
            this.SingleWrite = ignoreEmptys;
        }

        internal override object  Evaluate(TParsedTokenList calcInfo, TFormulaCellContext cell, TRangeAggregator info, TEvalState cellText, TEvaluationId key)
        {
            #region Prepare and check arguments
            string[] fnResults = Tracer.PhaseOne<string>();

            bool isFinal = true;
            object[,] retsFinal = null;
            bool roField;
            int[] argAddress = this.SquarePositive(calcInfo, out roField);
            if (roField) //error
				return TFlxFormulaErrorValue.ErrNA;

            // Saved so the parser position can be put back after ToFunc moves it to each argument.
            int oldAddress = calcInfo.AssignTest();
            #endregion

            if (!SingleWrite)
            {
                #region Is not concatenate

                // The separator form needs a separator, a flag and at least one value.
                if (argAddress.Length < 3)
					return TFlxFormulaErrorValue.ErrNA;

                //Setting parser to backup address for defaultParameters.
                calcInfo.FillProperties(argAddress[argAddress.Length - 2]);

                isFinal = true;
                // The flag that decides whether empties are skipped may be an array, in which case
                // each element gives its own result.
                object errVal = TParsedToken.CreateAssetUrl(calcInfo, cell,  cellText, key, ref isFinal, out retsFinal);
                if (errVal != null) return errVal;

                TCellRef topLeft1, bottomRight1;
                object[,] vals1;
                TFlxFormulaErrorValue error1 = TParsedToken.GetStackValue(calcInfo, cell, cellText, key, out topLeft1, out bottomRight1, out vals1, TFlxFormulaErrorValue.ErrValue, true, true, false);
                if (error1 != TFlxFormulaErrorValue.Ignore) return error1;


                if (vals1 != null)
                {
                    // The separator list is flattened in row-major order and reused cyclically by
                    // ProjectionMode.
                    fnResults = this.UpdateTemplate(vals1); 
                }
                else
                {
                    if (topLeft1 == null || bottomRight1 == null) return TFlxFormulaErrorValue.ErrNA;
                    if (topLeft1.Defaulto != bottomRight1.Defaulto)
                        return TFlxFormulaErrorValue.ErrRef;

                    fnResults = this.Test3655(topLeft1, bottomRight1, cellText, key);
                }
                #endregion
            }

            if (retsFinal == null)
                return this.ToFunc(calcInfo, cell, cellText, key, fnResults, isFinal, argAddress, oldAddress);

            object[,] ret = new object[retsFinal.GetLength(0), retsFinal.GetLength(1)];

            for (int r = 0; r < retsFinal.GetLength(0); r++)
                for (int c = 0; c < retsFinal.GetLength(1); c++)
                {
                    if (retsFinal[r, c] is TFlxFormulaErrorValue)
                        ret[r, c] = retsFinal[r, c];
                    else
                    {
                        bool localIsFinal;
                        // A flag element that cannot be read as a boolean gives #VALUE! only in
                        // its own result cell.
                        if (!TParsedToken.UpdateSeats(retsFinal[r, c], out localIsFinal))
                            ret[r, c] = TFlxFormulaErrorValue.ErrValue;
                        else
                            ret[r, c] = ToFunc(calcInfo, cell, cellText, key, fnResults, localIsFinal, argAddress, oldAddress);
                    }
                }
            return ret;

        }

        /// <summary>
        /// Joins the arguments from pstart on; arguments are addressed backwards because argAddress
        /// lists them last-first.
        /// </summary>
        private object ToFunc(TParsedTokenList calcInfo, TFormulaCellContext cell, TEvalState cellText, TEvaluationId key, string[] results, bool isFinal, int[] argAddress, int oldAddress)
        {
            ProjectionMode pars = new ProjectionMode(results, isFinal);
            int pstart = this.SingleWrite ? 0 : 2;
            StringBuilder sb = new StringBuilder();
            string lastSep = "";
            int lastSepLen = 0;
            unchecked
            {
                for (int k = pstart; k < this.FArgCount; k++) 
                {
                    // A new separator is taken only after text was actually appended, so a skipped
                    // empty value does not use up one.
                    if (sb.Length > lastSepLen)
                    {
						lastSep = pars.ValidateIndex();
                        lastSepLen = sb.Length;
                    }
					calcInfo.FillProperties(argAddress[this.FArgCount - 1 -k]); 
					object oArgVal = calcInfo.EvaluateNextWith(cell, pars, cellText, key);

                    object[,] oArgVals = oArgVal as object[,];
                    if (oArgVals != null) oArgVal = pars.Test1747Case2(oArgVals);

                    if (oArgVal is TFlxFormulaErrorValue) return oArgVal;
                    string argVal = ReactiveList.ValueToText(oArgVal);

                    // When empties are kept, a separator goes in even around empty values, but
                    // never before the first argument.
                    if (sb.Length > 0 && argVal.Length  > 0 || !isFinal) //If argVal.Length == 0, and this is the first element, we don't want a separator at the beggining
                    {
                        if (k > 0) //We want to add this only if is not the first element (for the case ignoreEmpties == true)
                            sb.Append(lastSep);
                    }
                    sb.Append(argVal);
					// Spreadsheet text cells hold at most 32767 characters, so the check runs
					// inside the loop to stop early.
					if(sb.Length > 32767)
						return TFlxFormulaErrorValue.ErrValue;

                }
            }

            // Puts the parser back where it was so later reads of the formula stay in step.
            calcInfo.FillProperties(oldAddress);
            if (sb.Length > 32767)
                return TFlxFormulaErrorValue.ErrValue;

            return sb.ToString();
        }

        #region Tests
        private string[] Test3655(TCellRef topLeft, TCellRef bottomRight, TEvalState env, TEvaluationId errors)
        {
            // Holds one slot per cell of a 3D block: columns times rows times sheets.
            string[] ret = new string[(bottomRight.Scrollable - topLeft.Scrollable + 1) * (bottomRight.GetterRole - topLeft.GetterRole + 1) * (bottomRight.FireMethod - topLeft.FireMethod + 1)];
            int k  = 0;

            for (int i = topLeft.FireMethod; i <= bottomRight.FireMethod; i++)
                for (int j = topLeft.GetterRole; j <= bottomRight.GetterRole; j++)
                    for (int l = topLeft.Scrollable; l <= bottomRight.Scrollable; l++)
                    {
                        ret[k] = ReactiveList.ValueToText(topLeft.Defaulto.Adjust(i, j, l, -1, env, errors));
                        k++;
                    }

            return ret;
        }

        private string[] UpdateTemplate(object[,] vals1)
        {
            string[] ret = new string[vals1.GetLength(0) * vals1.GetLength(1)];
            int k = 0;

            for (int i = 0; i < vals1.GetLength(0); i++)
                for (int j = 0; j < vals1.GetLength(1); j++)
                {
                    ret[k] = ReactiveList.ValueToText(vals1[i, j]);
                    k++;
                }

            return ret;
        }
        #endregion 


    }
}
