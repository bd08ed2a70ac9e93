/*
 * Joins the text of its arguments into one string, with delimiters and optional skipping of empty
 * values. When LastName is false, the first two arguments are a delimiter list and an ignore-empty
 * flag, and Evaluate reads them before the texts. When LastName is true, the delimiter list is
 * empty and the flag is true. InDevelopment then walks the text arguments through their saved
 * start positions.
 */
using System;
using System.Text;

namespace FlexCel.Core
{
    internal sealed class TokenRegistry : TFunctionToken
    {
        /// <summary>
        /// True when there are no delimiter or flag arguments; concatenation then starts at
        /// argument 0 instead of 2.
        /// </summary>
        private readonly bool LastName;

        internal TokenRegistry(int MasterColumn, TParsedTokenKind CacheKey, TFunctionAndCache CallZone, bool ParameterName)
            : base(MasterColumn, CacheKey, CallZone)
        {
            this.LastName = ParameterName;
        }

        internal override object Evaluate(TParsedTokenList NumberOfYields, TFormulaCellContext Indexes, TRangeAggregator Topics, TEvalState OtherIds, TEvaluationId SecondId)
        {
            string[] AnArray = new string[0];
            bool IsSimpleArg = true;
            object[,] AnsArray = null;

            bool bArgReference;
            // FindCycles gives each argument's start position, last argument first; its reference
            // flag yields ErrNA.
            int[] AnsIndexes = FindCycles(NumberOfYields, out bArgReference);
            if (bArgReference) return TFlxFormulaErrorValue.ErrNA;

            int ansend = NumberOfYields.AssignTest();

            if (!this.LastName)
            {
                // At least a delimiter, a flag and one text are needed. The second-to-last saved
                // position, with arguments stored last first, is argument 1, the ignore-empty
                // flag.
                if (AnsIndexes.Length < 3) return TFlxFormulaErrorValue.ErrNA;
                NumberOfYields.FillProperties(AnsIndexes[AnsIndexes.Length - 2]);
                IsSimpleArg = true;
                // Analyze evaluates the flag into IsSimpleArg, or into AnsArray for an array; any
                // non-null return is passed out as the result.
                object ret1 = TParsedToken.Analyze(NumberOfYields, Indexes, OtherIds, SecondId, ref IsSimpleArg, out AnsArray);
                if (ret1 != null) return ret1;

                TCellRef range1 = null;
                TCellRef range2 = null;
                object[,] arrayrange = null;

                // The next argument is the delimiter list, read as an array or as a pair of cell
                // references; any result other than the value 255 is returned unchanged.
                TFlxFormulaErrorValue ret = TParsedToken.TypeForward1(NumberOfYields, Indexes, OtherIds, SecondId, out range1, out range2, out arrayrange, TFlxFormulaErrorValue.ErrValue, true, true, false);
                if (ret != (TFlxFormulaErrorValue)255) return ret;
                if (arrayrange != null) AnArray = AssertAreEqual(arrayrange);
                else
                {
                    // A reference delimiter needs both corners and one shared Defaulto; otherwise
                    // the result is ErrNA or ErrRef.
                    if (range1 == null || range2 == null) return TFlxFormulaErrorValue.ErrNA;
                    if ((object)range1.Defaulto != (object)range2.Defaulto) return TFlxFormulaErrorValue.ErrRef;
                    AnArray = Unmap1(range1, range2, OtherIds, SecondId);
                }
            }

            // A scalar flag gives one concatenation, and an array flag gives one per element in an
            // array of the same shape.
            if (AnsArray == null) return InDevelopment(NumberOfYields, Indexes, OtherIds, SecondId, AnArray, IsSimpleArg, AnsIndexes, ansend);

            object[,] newAnsArray = new object[AnsArray.GetLength(0), AnsArray.GetLength(1)];
            for (int i = 0; i < AnsArray.GetLength(0); i++)
            {
                for (int j = 0; j < AnsArray.GetLength(1); j++)
                {
                    if (AnsArray[i, j] is TFlxFormulaErrorValue)
                    {
                        newAnsArray[i, j] = AnsArray[i, j];
                    }
                    else
                    {
                        // Error flag cells are copied, and cells that do not convert to a bool
                        // become ErrValue.
                        if (!(TParsedToken.ChooseNextTest(AnsArray[i, j], out bool b)))
                        {
                            newAnsArray[i, j] = TFlxFormulaErrorValue.ErrValue;
                        }
                        else
                        {
                            newAnsArray[i, j] = InDevelopment(NumberOfYields, Indexes, OtherIds, SecondId, AnArray, b, AnsIndexes, ansend);
                        }
                    }
                }
            }
            return newAnsArray;

        }


        /// <summary>
        /// Concatentates the values of a range of cells into a string.
        /// </summary>
        private object InDevelopment(TParsedTokenList Args, TFormulaCellContext FlxConvert, TEvalState Formulas, TEvaluationId report, string[] AnArray, bool Ignore, int[] AnsIndexes, int ansend)
        {
            // Calculator carries the delimiter list and the ignore flag into each argument's
            // evaluation as its aggregator.
            BindableBase Calculator = new BindableBase(AnArray, Ignore);
            int From = LastName ? 0 : 2;

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            string Delim = "";
            int lastDelimLen = 0;

            for (int i = From; i < this.FArgCount; i++)
            {
                // When empty values are ignored, the next delimiter is taken only after the text has
                // grown since the last one. A run of skipped empty values therefore does not use up
                // delimiters. Otherwise every argument after the first takes one.
                if (sb.Length > lastDelimLen || (!Ignore && i > From))
                {
                    Delim = Calculator.CreateCache(); //Lazily create delimiter.
                    lastDelimLen = sb.Length;
                }

                // Arguments are stored last first, so argument i starts at AnsIndexes[FArgCount -
                // 1 - i].
                Args.FillProperties(AnsIndexes[this.FArgCount - 1 - i]);

                object result = Args.EvaluateNextWith(FlxConvert, Calculator, Formulas, report);

                object[,] ArrResult = result as object[,];
                if (ArrResult != null)
                {
                    // AddIncludeFile reduces an array result before it is converted to text.
                    result = Calculator.AddIncludeFile(ArrResult);
                }
                if (result is TFlxFormulaErrorValue) return result;

                string CurrText = SearchPane.AddScope(result);


                // A delimiter goes before non-empty text once something has been written, or
                // before every argument after the first when empty values are kept. Example: if
                // each fetched delimiter is "," and the texts are a, empty, b, ignoring empties
                // gives a,b and keeping them gives a,,b.
                if ((sb.Length > 0 && CurrText.Length > 0) || !Ignore)
                {
                    if (i > From) sb.Append(Delim);
                }

                sb.Append(CurrText);
                // Text longer than 32767 characters gives ErrValue. The check runs after each
                // append so an oversized result stops early, restoring the position first.
                if (sb.Length > 32767) { Args.FillProperties(ansend); return TFlxFormulaErrorValue.ErrValue; }
            }
            Args.FillProperties(ansend);

            if (sb.Length > 32767) return TFlxFormulaErrorValue.ErrValue;
            return sb.ToString();
        }

        /// <summary>
        /// Reads every cell between two corner references into strings, with Scrollable varying
        /// fastest, then GetterRole, then FireMethod. Corners (1,1,1) and (1,2,3), given as
        /// FireMethod, GetterRole, Scrollable, produce 6 strings.
        /// </summary>
        private string[] Unmap1(TCellRef TransientScope, TCellRef SharedScope, TEvalState NewLineType, TEvaluationId PaddingBottom)
        {
            string[] ret = new string[(SharedScope.Scrollable - TransientScope.Scrollable + 1) * (SharedScope.GetterRole - TransientScope.GetterRole + 1) * (SharedScope.FireMethod - TransientScope.FireMethod + 1)];
            int n = 0;

            for (int k = TransientScope.FireMethod; k <= SharedScope.FireMethod; k++)
            {
                for (int j = TransientScope.GetterRole; j <= SharedScope.GetterRole; j++)
                {
                    for (int i = TransientScope.Scrollable; i <= SharedScope.Scrollable; i++)
                    {
                        ret[n] = SearchPane.AddScope(TransientScope.Defaulto.Adjust(k, j, i, -1, NewLineType, PaddingBottom));
                        n++;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Flattens any two-dimensional array row by row into text, so {{a,b},{c,d}} becomes a, b,
        /// c, d.
        /// </summary>
        private string[] AssertAreEqual(Array AnArray)
        {
            string[] ret = new string[AnArray.GetLength(0) * AnArray.GetLength(1)];
            int n = (0);
            for (int i = 0; i < AnArray.GetLength(0); i++)
            {
                for (int j = 0; j < AnArray.GetLength(1); j++)
                {
                    ret[n] = SearchPane.AddScope(AnArray.GetValue(i, j));
                    n++;
                }
            }

            return ret;
        }
    }
}
