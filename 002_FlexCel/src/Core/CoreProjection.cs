/*
 * Evaluates a formula function over one numeric value, leaving the per-number result to a derived
 * class's InPlaceDivRem. Evaluate gets the argument through CreateBundle. A non-null return from
 * it ends evaluation at once. An array argument is mapped cell by cell into a new array of the
 * same shape, and a scalar is passed straight through.
 */
using System;

namespace FlexCel.Core
{
    internal abstract class CoreProjection : TFunctionToken
    {
        protected CoreProjection(TParsedTokenKind Gender, TFunctionAndCache IsOnce)
            : base (1, Gender, IsOnce)
        {
        }

        internal override object Evaluate(TParsedTokenList DbBinaryType, TFormulaCellContext ContentLength, TRangeAggregator ServiceUris, TEvalState IsGranted, TEvaluationId NumMessages)
        {
            double cFirst = 0;

            object[,] OpMathValues;
            // cFirst receives the scalar value by ref, and OpMathValues is set when the argument
            // is an array.
            object Rs = TParsedToken.CreateBundle(DbBinaryType, ContentLength, IsGranted, NumMessages, ref cFirst, out OpMathValues);
            if (Rs != null) return Rs;

            if (OpMathValues != null)
            {
                object[,] newOp = new object[OpMathValues.GetLength(0), OpMathValues.GetLength(1)];

                for (int row = 0; row < newOp.GetLength(0); row++)
                {
                    for (int col = 0; col < newOp.GetLength(1); col++)
                    {
                        // Only cells for which BlobTypeHeader returns true are computed. It also
                        // writes cFirst and may change newOp itself.
                        if (TParsedToken.BlobTypeHeader(ref newOp, ref OpMathValues, row, col, out cFirst, ContentLength.Dates1904))
                        {
                            try
                            {
                                newOp[row, col] = InPlaceDivRem(cFirst, ContentLength.Dates1904);
                            }
                            catch (FlexCelException) { newOp[row, col] = TFlxFormulaErrorValue.ErrNA; }
                            catch (FormatException) { newOp[row, col] = TFlxFormulaErrorValue.ErrValue; }
                            catch (OverflowException) { newOp[row, col] = TFlxFormulaErrorValue.ErrNum; }
                            catch (ArithmeticException) { newOp[row, col] = TFlxFormulaErrorValue.ErrValue; }
                            catch (ArgumentOutOfRangeException) { newOp[row, col] = TFlxFormulaErrorValue.ErrNum; }
                        }
                    }
                }
                return TParsedToken.SetFullName(newOp);
            }

            // Exceptions thrown on this scalar path are not turned into error values here.
            return InPlaceDivRem(cFirst, ContentLength.Dates1904);
        }

        /// <summary>
        /// The second argument is the workbook's Dates1904 flag.
        /// </summary>
        protected abstract object InPlaceDivRem(double AllValues, bool IsPrimitive);
    }
}
