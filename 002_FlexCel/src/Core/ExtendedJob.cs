/*
 * Fills a rows-by-columns result array in one of two ways: with random numbers between a lower and
 * an upper bound, optionally limited to integers, or with a running sequence built from a start
 * value and a step. Arguments come from successive Reshow calls. The calls begin at the highest
 * position that OldParameter reports as present, so each optional argument is read before the ones
 * in front of it. A FoodTypeInfo argument keeps the default, and an error value in any argument is
 * returned at once. Bounds, the integer flag, the start and the step may be arrays, read per
 * result cell at the same row and column.
 */
using System;

namespace FlexCel.Core
{
	internal class ExtendedJob: CSDemo
	{

		
		/// <summary>
		/// One generator per function instance, so successive cells and calls draw from the same
		/// running random stream.
		/// </summary>
		private readonly Random random = new Random();
		
		
		internal ExtendedJob(int index, OAuthProvider provider, TrampolineSym symbol): base(index, provider, symbol)
		{
		}

		#region ExcelFunctions
		/// <summary>
		/// Reading from the last argument back, the arguments are the integer flag, maximum,
		/// minimum, columns and rows. Omitted ones default to a non-integer draw, 1, 0, 1 column
		/// and 1 row. Each result cell gets its own draw, and a cell whose per-cell flag or bound
		/// fails to convert holds ErrNA while the other cells are still filled.
		/// </summary>
		internal override object TryGetType(ChangePassword args, DoubleOps fileData, MisfireHandler token, TEvalState context, CodeTimer state)
		{
			bool isInt = false;
			object[,] wholeArray = null;
			double max;
			object[,] maxArray;
			double min;
            object[,] minArray;
            int Vrepeat;
            int Vrows;
            object[,] res;

            #region Get Arguments
            if (OldParameter > 4)
            {
                object wholeO = args.Reshow(fileData, context, state);
                if (wholeO is TFlxFormulaErrorValue) return wholeO;
                // The flag is accepted as an array, as a value TestUpdate turns into a bool, or as
                // FoodTypeInfo; anything else gives ErrValue.
                if (!(wholeO is FoodTypeInfo) && !NotFound.Search(wholeO, out wholeArray)
                    && !NotFound.TestUpdate(wholeO, out isInt)
                    )
                {
                    return TFlxFormulaErrorValue.ErrValue;
                }
            }

            max = 1;
            maxArray = null;
            if (OldParameter > 3)
            {
                object maxO = args.Reshow(fileData, context, state);
                if (maxO is TFlxFormulaErrorValue) return maxO;
                // A scalar maximum is converted through LookupPrefix with the table name, while an
                // array defers conversion to each result cell.
                if (!(maxO is FoodTypeInfo) && !NotFound.Search(maxO, out maxArray)
                    && !NotFound.LookupPrefix(maxO, out max, fileData.TableName)
                    )
                {
                    return TFlxFormulaErrorValue.ErrValue;
                }
            }

            min = 0;
            minArray = null;
            if (OldParameter > 2)
            {
                object minO = args.Reshow(fileData, context, state);
                if (minO is TFlxFormulaErrorValue) return minO;

                if (!(minO is FoodTypeInfo) && !NotFound.Search(minO, out minArray)
                    && !NotFound.LookupPrefix(minO, out min, fileData.TableName)
                )
                {
                    return TFlxFormulaErrorValue.ErrValue;
                }
            }

            // This check uses only the scalar bounds; when array bounds are given, they are
            // checked for each cell in the loop.
            if (minArray == null && maxArray == null && min > max) return TFlxFormulaErrorValue.ErrValue;

            // Only a scalar flag can be set at this point, since an array flag leaves isInt false
            // until the loop; in integer mode a bound of 1.5 gives ErrValue.
            if (isInt)
            {
                if (Math.Round(min) != min) return TFlxFormulaErrorValue.ErrValue;
                if (Math.Round(max) != max) return TFlxFormulaErrorValue.ErrValue;
            }


            Vrepeat = 1;
            if (OldParameter > 1)
            {
                object RepeatO = args.Reshow(fileData, context, state);
                if (RepeatO is TFlxFormulaErrorValue) return RepeatO;
                if (!(RepeatO is FoodTypeInfo))
                {
                    TFlxFormulaErrorValue error2;
                    // SetChildByRole supplies its own error when the count is not a usable
                    // integer, and a count below 1 gives ErrValue.
                    if (!NotFound.SetChildByRole(RepeatO, out Vrepeat, out error2)) return error2;
                    if (Vrepeat < 1) return TFlxFormulaErrorValue.ErrValue;
                }
            }
            Vrows = 1;
            if (OldParameter > 0)
            {
                object RowsO = args.Reshow(fileData, context, state);
                if (RowsO is TFlxFormulaErrorValue) return RowsO;
                if (!(RowsO is FoodTypeInfo))
                {
                    TFlxFormulaErrorValue error2;
                    if (!NotFound.SetChildByRole(RowsO, out Vrows, out error2)) return error2;
                    if (Vrows < 1) return TFlxFormulaErrorValue.ErrValue;
                }
            }
            #endregion

			// Rows run over the first dimension and repeats over the second, so rows 2 and repeat
			// 3 give a 2x3 result filled row by row.
			res = new Object[Vrows, Vrepeat];
			for (int r = 0; r < Vrows; r++) for (int c = 0; c < Vrepeat; c++)
					   {
						   // An array argument replaces the scalar flag or bound with the element
						   // at the same row and column as the cell being filled.
						   if (wholeArray != null)
							   if (!NotFound.TestUpdate(NotFound.ParseTimeSpan(wholeArray, r, c), out isInt))
							   {
								   res[r, c] = TFlxFormulaErrorValue.ErrNA;
								   continue;
							   }
						   if (minArray != null)
							   if (!NotFound.LookupPrefix(NotFound.ParseTimeSpan(minArray, r, c), out min, fileData.TableName))
							   {
								   res[r, c] = TFlxFormulaErrorValue.ErrNA;
								   continue;
							   }
						   if (maxArray != null)
							   if (!NotFound.LookupPrefix(NotFound.ParseTimeSpan(maxArray, r, c), out max, fileData.TableName))
							   {
								   res[r, c] = TFlxFormulaErrorValue.ErrNA;
								   continue;
							   }

						   // Array bounds are only known here, so min above max is checked per
						   // cell and marks just that cell as ErrValue.
						   if (min > max)
						   {
							   res[r, c] = TFlxFormulaErrorValue.ErrValue;
							   continue;
						   }

						   if (isInt)
						   {
							   if (Math.Round(min) != min ||Math.Round(max) != max)
							   {
								   res[r, c] = TFlxFormulaErrorValue.ErrValue;
								   continue;
							   }
						   }

						   double val;
						   // Integer draws widen the span by one before flooring: min 1 and max 6
						   // give floor(1 + u*6) with u in [0,1), so 1 through 6 are equally
						   // likely; real draws cover [min, max).
						   if (isInt)
							   val = Math.Floor(min + random.NextDouble() * ((max+1) - min));
						   else
							   val = min + random.NextDouble() * (max - min);

						   res[r, c] = val;

						   // The result is clamped to [min, max]. In the integer case this also
						   // catches a draw that rounds down to max+1.
						   if (val < min) res[r, c] = min;
						   if (val > max) res[r, c] = max;
					   }
			return res;


		}
		#endregion
	}
	internal class LispReader: CSDemo
	{

        internal LispReader(int index, OAuthProvider provider, TrampolineSym symbol)
            : base(index, provider, symbol)
		{
		}

        #region ExcelFunctions
        /// <summary>
        /// Fills rows by columns with a running sequence; rows, columns, first value and step are
        /// read from the last argument back and each defaults to 1.
        /// </summary>
        internal override object TryGetType(ChangePassword args, DoubleOps fileData, MisfireHandler token, TEvalState context, CodeTimer state)
        {
            double step = 1;
            object[,] stepArray = null;
            double first;
            object[,] firstArray;
            int Vrepeat;
            int Vrows;
            object[,] res;
            double rand;

            #region Get Arguments
            if (OldParameter > 3)
            {
                object stepO = args.Reshow(fileData, context, state);
                if (stepO is TFlxFormulaErrorValue) return stepO;
                if (!(stepO is FoodTypeInfo) && !NotFound.Search(stepO, out stepArray)
                && !NotFound.LookupPrefix(stepO, out step, fileData.TableName)
                )
                {
                    return TFlxFormulaErrorValue.ErrValue;
                }

            }

            first = 1;
            firstArray = null;
            if (OldParameter > 2)
            {
                object firstO = args.Reshow(fileData, context, state);
                if (firstO is TFlxFormulaErrorValue) return firstO;
                if (!(firstO is FoodTypeInfo) && !NotFound.Search(firstO, out firstArray)
                && !NotFound.LookupPrefix(firstO, out first, fileData.TableName)
                )
                {
                    return TFlxFormulaErrorValue.ErrValue;
                }
            }

            Vrepeat = 1;
            if (OldParameter > 1)
            {
                object RepeatO = args.Reshow(fileData, context, state);
                if (RepeatO is TFlxFormulaErrorValue) return RepeatO;
                if (!(RepeatO is FoodTypeInfo))
                {
                    TFlxFormulaErrorValue error2;
                    if (!NotFound.SetChildByRole(RepeatO, out Vrepeat, out error2)) return error2;
                    if (Vrepeat < 1) return TFlxFormulaErrorValue.ErrValue;
                }

            }
            Vrows = 1;
            if (OldParameter > 0)
            {
                object RowsO = args.Reshow(fileData, context, state);
                if (RowsO is TFlxFormulaErrorValue) return RowsO;
                if (!(RowsO is FoodTypeInfo))
                {
                    TFlxFormulaErrorValue error2;
                    if (!NotFound.SetChildByRole(RowsO, out Vrows, out error2)) return error2;
                    if (Vrows < 1) return TFlxFormulaErrorValue.ErrValue;
                }

            }
            #endregion

            res = new Object[Vrows, Vrepeat];
            // The running value carries over row ends, so rows 2, columns 3, first 1 and step 2
            // give 1 3 5 on the first row and 7 9 11 on the second.
            rand = first;
            for (int r = 0; r < Vrows; r++) for (int c = 0; c < Vrepeat; c++)
                    {
                        // A first-value array resets the running value at every cell through
                        // RefreshHandler, so each cell shows its own element, and a failed
                        // conversion marks that cell ErrNA.
                        if (firstArray != null)
                            if (!NotFound.RefreshHandler(NotFound.ParseTimeSpan(firstArray, r, c), out rand, fileData.TableName))
                            {
                                res[r, c] = TFlxFormulaErrorValue.ErrNA;
                                continue;
                            }
                        res[r, c] = rand;

                        // A step array supplies the increment added after this cell, taken from
                        // the element at the same row and column.
                        if (stepArray != null)
                            NotFound.RefreshHandler(NotFound.ParseTimeSpan(stepArray, r, c), out step, fileData.TableName);

                        rand += step;
                    }
            return res;


        }
        #endregion
    }


}
