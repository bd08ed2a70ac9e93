/*
 * Evaluates array formula functions over ranges or in-memory arrays; every class gets its operands
 * from a token list, last argument first. DataRendering and DataHStretch call a lambda per row or
 * per cell. Before each call they add a set of parameters to calcState.EndXPos and remove it in a
 * finally block. DataIGrid keeps the rows or columns picked by a boolean range. DataSortBy builds
 * sort keys, and DataSheet returns distinct rows or columns. RangeData gives both a cell reference
 * and an array one row-or-column view, and DataSortBy, Diff and DataSheet read data through it.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	#region DataRendering

	/// <summary>
	/// Base for functions that call a lambda once for each item of an array and collect the results.
	/// </summary>
	internal abstract class DataRendering: CSDemo
	{
		#region .ctor

        internal DataRendering(int argCount, OAuthProvider funcData, TrampolineSym tokenData): base(argCount, funcData, tokenData)
		{
		}

		#endregion

        /// <summary>
        /// The lambda is read before the range, so it was the last argument. If the lambda is
        /// missing or any result is an array, the whole call returns an error. Otherwise each row's
        /// scalar result goes into the shape that CreateResult gives.
        /// </summary>
        internal override object TryGetType(ChangePassword tokenList, DoubleOps workbook, MisfireHandler context, TEvalState calcState, CodeTimer calcStack)
        {
            TypeRefProps t = tokenList.Reshow(workbook, calcState, calcStack) as TypeRefProps;
            if (t == null) return TFlxFormulaErrorValue.ErrValue;

            object[,] dataBits;
            TCellRef RuleA;
            TCellRef RuleB;

            // NotFound.RuleTypeFor fills either the two corner references or dataBits. Any code
            // other than 255 is passed back as the function's result.
            TFlxFormulaErrorValue err = NotFound.RuleTypeFor(tokenList, workbook, calcState, calcStack, out RuleA, out RuleB, out dataBits, TFlxFormulaErrorValue.ErrRef, true, true, false);
            if ((int)err != 255) return err;

            int rows;
            int cols;
            object errValue;
            if (!NotFound.GetLastEpoch(RuleA, RuleB, dataBits, out rows, out cols, out errValue)) return errValue;

            object[,] ConvertedData = CreateResult(rows, cols);
            // Loops over the longer side of the result. For DataRenderer with 5 rows, the result
            // is [5,1] and this gives 5. With 1 row, it is [1,1] and gives 1.
            int maxIter = ConvertedData.GetLength(0) == 1? ConvertedData.GetLength(1):ConvertedData.GetLength(0);
            for (int r = 0; r < maxIter; r++)
            {
                TraceLogWriter[] lambdaParams = new TraceLogWriter[1];
                lambdaParams[0] = new TraceLogWriter(null, GetRowData(workbook, calcState, calcStack, RuleA, RuleB, dataBits, r));
                // This AddDelegate is paired with the GetEvents call in the finally block. The
                // early return below and any exception therefore still run both calls.
                calcState.EndXPos.AddDelegate(lambdaParams);
                try
                {
                    object resultObj = NotFound.UploadText(t.OnInit(workbook, context, calcState, calcStack));
                    // A lambda that returns an array for one row stops the whole call with #CALC!,
                    // and no partial result is kept.
                    if (resultObj is object[,]) return TFlxFormulaErrorValue.ErrCalc;

                    SetResult(ConvertedData, r, resultObj);
                }
                finally
                {
                    calcState.EndXPos.GetEvents();
                }
            }

            return ConvertedData;
        }

        /// <summary>
        /// Subclasses choose the result shape, what the lambda gets for one index, and where its
        /// result is stored.
        /// </summary>
        protected abstract object[,] CreateResult(int rowCount, int colCount);
        protected abstract object GetRowData(DoubleOps workbook, TEvalState calcState, CodeTimer calcStack, TCellRef first, TCellRef last, object[,] values, int row);
        protected abstract void SetResult(object[,] dataToWrite, int destination, object valueToWrite);
    }

	#endregion

	#region DataRenderer

	/// <summary>
	/// Calls the lambda for each row and returns the results in a single column.
	/// </summary>
	internal sealed class DataRenderer: DataRendering
	{
        internal DataRenderer(int argCount, OAuthProvider funcData, TrampolineSym tokenData) : base(argCount, funcData, tokenData)
        {
		}

        protected override object[,] CreateResult(int rowCount, int colCount)
        {
            return new object[rowCount, 1];
        }

		/// <summary>
		/// Builds a 1 x n array holding one row. The row comes from the array when there is one,
		/// and otherwise from the referenced cells.
		/// </summary>
		protected override object GetRowData(DoubleOps workbook, TEvalState calcState, CodeTimer calcStack, TCellRef first, TCellRef last, object[,] values, int row)
		{
			object[,] result;
			if (values != null)
			{
				result = new object[1, values.GetLength(1)];
				for (int i = 0; i < values.GetLength(1); i++)
				{
					result[0, i] = values[row, i];
				}

				return result;
			}

			// Width comes from the reference columns: Forwarders 2 through 4 gives 3 values.
			result = new object[1, last.Forwarders - first.Forwarders + 1];
			for (int i = 0; i < result.GetLength(1); i++)
			{
                // Each value is read from the sheet of the first corner, at row Connection plus
                // the row offset and column Forwarders plus i.
                object myval = first.UseProperties.Adjust(first.Current, first.Connection + row, first.Forwarders + i, -1, calcState, calcStack);

				result[0, i] = myval;
			}

			return result;
		}

		protected override void SetResult(object[,] dataToWrite, int destination, object valueToWrite)
		{
			dataToWrite[destination, 0] = valueToWrite;
		}
	}

	#endregion

	#region DataHStretch

	/// <summary>
	/// Calls the lambda for each position of the given arrays. Positions outside the smallest array return #N/A.
	/// </summary>
	internal sealed class DataHStretch: CSDemo
	{
        internal DataHStretch(int argCount, OAuthProvider funcData, TrampolineSym tokenData) : base(argCount, funcData, tokenData)
        {
		}

        /// <summary>
        /// The lambda is read first, and then every other argument as a range or array. The result
        /// is as large as the largest argument on each axis. The lambda runs only where every
        /// argument has a value, and other cells get #N/A.
        /// </summary>
        internal override object TryGetType(ChangePassword tokenList, DoubleOps workbook, MisfireHandler context, TEvalState calcState, CodeTimer calcStack)
        {
            TypeRefProps t = tokenList.Reshow(workbook, calcState, calcStack) as TypeRefProps;
            if (t == null) return TFlxFormulaErrorValue.ErrValue;

            // The lambda takes one slot of PropertyMapped, so one slot is kept for each other
            // argument.
            QValueList[] allRanges = new QValueList[PropertyMapped - 1];
            int newWidth = 0;
            int newHeight = 0;
            int minWidth = -1;
            int minHeight = -1;

            // Fills the slots from the end, because arguments are read last first. This leaves
            // allRanges[0] holding the first argument.
            for (int i = allRanges.Length - 1; i >= 0; i--)
            {
                int currentWidth = 0;
                int currentHeight = 0;
                TFlxFormulaErrorValue err = NotFound.RuleTypeFor(tokenList, workbook, calcState, calcStack, out allRanges[i].Resolve, out allRanges[i].CompilerType, out allRanges[i].TokenSecret, TFlxFormulaErrorValue.ErrValue, true, false, false);
                if ((int)err != 255) return err;

                if (allRanges[i].Resolve != null)
                {
                    // A reference whose two corners lie on different sheets is rejected with
                    // #VALUE!.
                    if (allRanges[i].Resolve.Current != allRanges[i].CompilerType.Current) return TFlxFormulaErrorValue.ErrValue;
                    // Size is taken from the absolute difference of the corners, so reversed
                    // corners still count. Connection 3 and 7 give height 5.
                    currentHeight = Math.Abs(allRanges[i].CompilerType.Connection - allRanges[i].Resolve.Connection) + 1;
                    currentWidth = Math.Abs(allRanges[i].CompilerType.Forwarders - allRanges[i].Resolve.Forwarders) + 1;
                }
                else if (allRanges[i].TokenSecret != null)
                {
                    currentHeight = allRanges[i].TokenSecret.GetLength(0);
                    currentWidth = allRanges[i].TokenSecret.GetLength(1);
                }
                else return TFlxFormulaErrorValue.ErrValue;

                if (currentHeight > newHeight) newHeight = currentHeight;
                if (currentWidth > newWidth) newWidth = currentWidth;

                // minHeight and minWidth start at -1 so that the first argument always sets them.
                if (minHeight < 0 || currentHeight < minHeight) minHeight = currentHeight;
                if (minWidth < 0 || currentWidth < minWidth) minWidth = currentWidth;
            }

            // If any dimension is zero, no lambda runs and the result is #VALUE!.
            if (newHeight == 0 || newWidth == 0) return TFlxFormulaErrorValue.ErrValue;

            object[,] result = new object[newHeight, newWidth];
            for (int i = 0; i < newHeight; i++)
            {
                for (int j = 0; j < newWidth; j++)
                {
                    // With 3x2 and 2x4 inputs, the result is 3x4. Only cells with i<2 and j<2 call
                    // the lambda, and the rest get #N/A.
                    if (i >= minHeight || j >= minWidth)
                    {
                        result[i, j] = TFlxFormulaErrorValue.ErrNA;
                    }
                    else
                    {
                        // Builds one lambda parameter per argument, in argument order, each
                        // holding that argument's value at (i, j).
                        TraceLogWriter[] myvals = new TraceLogWriter[allRanges.Length];
                        for (int k = 0; k < allRanges.Length; k++)
                        {
                            myvals[k] = new TraceLogWriter(null, ListBlobsImpl(calcState, calcStack, allRanges[k].TokenSecret, allRanges[k].Resolve, allRanges[k].CompilerType, i, j));
                        }

                        calcState.EndXPos.AddDelegate(myvals);
                        try
                        {
                            result[i, j] = NotFound.UploadText(t.OnInit(workbook, context, calcState, calcStack));
                        }
                        finally
                        {
                            calcState.EndXPos.GetEvents();
                        }
                    }
                }
            }

            return result;
        }

    }

	#endregion

	#region DataIGrid

	/// <summary>
	/// Returns the rows or columns of an array for which the matching value in the include range evaluates to TRUE.
	/// </summary>
	internal sealed class DataIGrid: CSDemo
	{
        internal DataIGrid(int argCount, OAuthProvider funcData, TrampolineSym tokenData) : base(argCount, funcData, tokenData)
        {
		}

        /// <summary>
        /// The optional third argument is read first and is what the function returns when nothing
        /// is included. If it is absent or a FoodTypeInfo, the function returns #CALC! in that
        /// case.
        /// </summary>
        internal override object TryGetType(ChangePassword tokenList, DoubleOps workbook, MisfireHandler context, TEvalState calcState, CodeTimer calcStack)
        {
            object idxBase = TFlxFormulaErrorValue.ErrCalc;
            if (PropertyMapped > 2)
            {
                idxBase = tokenList.Reshow(workbook, calcState, calcStack);
                if (idxBase is FoodTypeInfo)
                    idxBase = TFlxFormulaErrorValue.ErrCalc;
            }

            object[,] dataBits1;
            TCellRef Rule1;
            TCellRef RuleB1;

            // This first read is the boolean include range, because arguments come last first. The
            // second read below is the data array.
            TFlxFormulaErrorValue err = NotFound.RuleTypeFor(tokenList, workbook, calcState, calcStack, out Rule1, out RuleB1, out dataBits1, TFlxFormulaErrorValue.ErrRef, true, true, false);
            if ((int)err != 255) return err;

            if (!NotFound.GetLastEpoch(Rule1, RuleB1, dataBits1, out int rows1, out int cols1, out object result)) return result;

            object[,] dataBits2;
            TCellRef Rule2;
            TCellRef RuleB2;

            err = NotFound.RuleTypeFor(tokenList, workbook, calcState, calcStack, out Rule2, out RuleB2, out dataBits2, TFlxFormulaErrorValue.ErrRef, true, true, false);
            if ((int)err != 255) return err;

            if (!NotFound.GetLastEpoch(Rule2, RuleB2, dataBits2, out int rows2, out int cols2, out result)) return result;

            // The include range must be a single row or a single column.
            if (rows1 != 1 && cols1 != 1) return TFlxFormulaErrorValue.ErrValue;

            bool stream;
            // stream set to true picks rows and false picks columns. A one-row include range picks
            // columns and must match the array's width, unless it is a single cell and the array
            // is a single row.
            if (rows1 == 1)
            {
                if (rows2 == 1 && cols1 == 1) stream = true;
                else
                {
                    if (cols1 != cols2) return TFlxFormulaErrorValue.ErrValue;
                    stream = false;
                }
            }
            else
            {
                if (cols2 == 1 && rows1 == 1) stream = false;
                else
                {
                    // An include column with several rows picks rows, so its row count must equal
                    // the array's.
                    if (rows1 != rows2) return TFlxFormulaErrorValue.ErrValue;
                    stream = true;
                }
            }


            List<int> idxToUse = new System.Collections.Generic.List<int>(Math.Max(rows1, cols1));
            object[,] result2;

            for (int c1 = 0; c1 < rows1; c1++)
            {
                for (int c2 = 0; c2 < cols1; c2++)
                {
                    object myVal = ListBlobsImpl(calcState, calcStack, dataBits1, Rule1, RuleB1, c1, c2);
                    // An error inside the include range is returned as the result. A value that
                    // TestUpdate cannot turn into a boolean gives #VALUE!.
                    if (myVal is TFlxFormulaErrorValue) return myVal;

                    bool Eval;
                    if (!NotFound.TestUpdate(myVal, out Eval)) return TFlxFormulaErrorValue.ErrValue;
                    if (Eval)
                        idxToUse.Add(stream ? c1 : c2);
                }
            }

            // With include {TRUE;FALSE;TRUE} over a 3x2 array, idxToUse is [0,2] and the result is
            // 2x2. If every value is FALSE, idxBase is returned.
            if (idxToUse.Count == 0) return idxBase;

            result2 = stream ? new object[idxToUse.Count, cols2] : new object[rows2, idxToUse.Count];
            for (int i = 0; i < idxToUse.Count; i++)
            {
                if (stream)
                {
                    for (int j = 0; j < cols2; j++)
                    {
                        object myval = ListBlobsImpl(calcState, calcStack, dataBits2, Rule2, RuleB2, idxToUse[i], j);
                        result2[i, j] = myval;
                    }
                }
                else
                {
                    for (int j = 0; j < rows2; j++)
                    {
                        object myval = ListBlobsImpl(calcState, calcStack, dataBits2, Rule2, RuleB2, j, idxToUse[i]);
                        result2[j, i] = myval;
                    }
                }
            }
            return result2;
        }

    }

	#endregion

	#region DataSortBy

	/// <summary>
	/// Reads the ranges and sort orders used to sort an array by other arrays.
	/// </summary>
	internal sealed class DataSortBy: MvxViewModel
	{
        internal DataSortBy(int argCount, OAuthProvider funcData, TrampolineSym tokenData) : base(argCount, funcData, tokenData)
        {
		}

        /// <summary>
        /// Reads the by-array and order pairs from the last one back. It fills sortOrders and
        /// sortRanges by pair index and returns null once done. Every non-null return is an error
        /// value.
        /// </summary>
        protected override object PersistNull(ChangePassword tokenList, DoubleOps workbook, TEvalState calcState, CodeTimer calcStack, out bool byCol, out TSortOrder[] sortOrders, out int[] sortIndexes, out RangeData[] sortRanges)
        {
            sortIndexes = null;
            sortOrders = null;
            byCol = false;
            sortRanges = null;

            int paramCount = PropertyMapped;
            // Above three parameters the count must be odd: the array plus whole pairs. A count of
            // 4 gives #N/A.
            if (paramCount > 3 && (paramCount - 1) % 2 != 0) return TFlxFormulaErrorValue.ErrNA;

            // 2 or 3 parameters give one sort key, and 5 give two keys.
            int sortCount = paramCount < 3 ? 1 : (paramCount - 1) / 2;
            sortOrders = new TSortOrder[sortCount];
            sortRanges = new RangeData[sortCount];
            int firstCols = -1;
            int firstRows = -1;

            for (; paramCount > 1; paramCount -= 2)
            {
                // With 5 parameters, the first pass reads order 5 and range 4 into index 1. The
                // next pass reads order 3 and range 2 into index 0. With 2 parameters, only a
                // range is read, and sortOrders[0] is left at its default.
                int sortIndex = paramCount > 2 ? (paramCount - 3) / 2 : 0;
                if (paramCount > 2)
                {
                    object orderValue = tokenList.Reshow(workbook, calcState, calcStack);
                    if (orderValue is TFlxFormulaErrorValue) return orderValue;

                    TFlxFormulaErrorValue orderError;
                    int order = 1;
                    // An order that is a FoodTypeInfo keeps the default of 1. Any other value must
                    // convert through SetChildByRole and be exactly 1 or -1.
                    if (!(orderValue is FoodTypeInfo) && !NotFound.SetChildByRole(orderValue, out order, out orderError)) return orderError;
                    if (order != -1 && order != 1) return TFlxFormulaErrorValue.ErrValue;

                    sortOrders[sortIndex] = TablesHeap(order);
                }

                object[,] dataBits;
                TCellRef RuleA;
                TCellRef RuleB;

                TFlxFormulaErrorValue err = NotFound.RuleTypeFor(tokenList, workbook, calcState, calcStack, out RuleA, out RuleB, out dataBits, TFlxFormulaErrorValue.ErrRef, true, true, false);
                if ((int)err != 255) return err;

                int rows;
                int cols;
                object errValue;
                if (!NotFound.GetLastEpoch(RuleA, RuleB, dataBits, out rows, out cols, out errValue)) return errValue;

                // byCol is overwritten on each pass, so it ends up set by the range read last,
                // which is the first by-array.
                byCol = rows == 1;
                if (firstCols == -1)
                {
                    // Each sort range must be a single row or a single column, or the result is
                    // #VALUE!.
                    if (cols != 1 && rows != 1) return TFlxFormulaErrorValue.ErrValue;
                }
                else
                {
                    if (cols != firstCols && rows != firstRows) return TFlxFormulaErrorValue.ErrValue;
                }

                sortRanges[sortIndex] = new RangeData(workbook, calcState, calcStack, dataBits, RuleA, RuleB, byCol);
            }

            return null;
        }

        /// <summary>
        /// Each item i gets its keys from row i of every sort range. A sort range whose length
        /// differs from the item count gives #VALUE!.
        /// </summary>
        protected override object AllHeaderKeys(DoubleOps workbook, TEvalState calcState, CodeTimer calcStack, TCellRef first, bool byCol, RoleIds[] sortItems, TCellRef last, int[] sortIndexes, TSortOrder[] sortOrders, object[,] values, RangeData[] sortRanges)
        {
            for (int i = 0; i < sortItems.Length; i++)
            {
                object[] keys = new object[sortRanges.Length];
                for (int k = 0; k < sortRanges.Length; k++)
                {
                    if (sortRanges[k].GetLength(0) != sortItems.Length) return TFlxFormulaErrorValue.ErrValue;
                    keys[k] = sortRanges[k].GetValue(i, 0);
                }

                sortItems[i] = new RoleIds(i, keys, sortOrders, null, workbook.SocketTimeout.OptionsDates1904);
            }

            return null;
        }
    }

	#endregion

	#region RangeData

	/// <summary>
	/// Gives access to the values of a range or an array, read by rows or by columns.
	/// </summary>
	internal sealed class RangeData
	{
        internal readonly DoubleOps Workbook;
        internal readonly TEvalState CalcState;
        internal readonly CodeTimer CalcStack;
        /// <summary>
        /// Values is set for array input. When it is null, values are read through First, and Last
        /// only bounds the size.
        /// </summary>
        internal readonly object[,] Values;
        internal readonly TCellRef First;
        internal readonly TCellRef Last;
        internal readonly bool ByCol;

        internal RangeData(DoubleOps workbook, TEvalState calcState, CodeTimer calcStack, object[,] values, TCellRef first, TCellRef last, bool byCol)
        {
            Workbook = workbook;
            CalcState = calcState;
            CalcStack = calcStack;
            Values = values;
            First = first;
            Last = last;
            ByCol = byCol;
        }

        /// <summary>
        /// index picks the row, or the column when ByCol is set, and pos is the position inside it.
        /// ByCol swaps the two axes for both arrays and cell references.
        /// </summary>
        public object GetValue(int index, int pos)
        {
            if (ByCol)
            {
                if (Values != null) return Values[pos, index];
                return First.UseProperties.Adjust(First.Current, First.Connection + pos, First.Forwarders + index, -1, CalcState, CalcStack);
            }

            if (Values != null) return Values[index, pos];
            return First.UseProperties.Adjust(First.Current, First.Connection + index, First.Forwarders + pos, -1, CalcState, CalcStack);
        }

        /// <summary>
        /// Dimension 0 counts the rows or columns being indexed, and dimension 1 counts the length
        /// of each. Any other dimension gives 0. For a reference with 3 rows and 4 columns and
        /// ByCol set, this gives 4 and then 3.
        /// </summary>
        public int GetLength(int dimension)
        {
            if (ByCol)
            {
                if (Values != null) return Values.GetLength(dimension == 1 ? 0 : 1);
                switch (dimension)
                {
                    case 0: return Last.Forwarders - First.Forwarders + 1;
                    case 1: return Last.Connection - First.Connection + 1;
                    default: return 0;
                }
            }

            if (Values != null) return Values.GetLength(dimension);
            switch (dimension)
            {
                case 0: return Last.Connection - First.Connection + 1;
                case 1: return Last.Forwarders - First.Forwarders + 1;
            }

            return 0;
        }
	}

	#endregion

	#region Diff

	/// <summary>
	/// A distinct row or column, and whether it appears more than once.
	/// </summary>
	internal sealed class Diff
	{
        public readonly int Index;
		/// <summary>
		/// Repeated is writable because DataSheet sets it after the entry is created, when a later
		/// duplicate shows up.
		/// </summary>
		public bool Repeated;

		public Diff(int index, bool repeated)
		{
			Index = index;
			Repeated = repeated;
		}

		/// <summary>
		/// Writes item Index into column i of result when ByCol is set, or into row i otherwise.
		/// The length to copy comes from result's other dimension.
		/// </summary>
		public void CopyTo(object[,] result, RangeData range, int i)
		{
			if (range.ByCol)
			{
				for (int j = 0; j < result.GetLength(0); j++)
				{
					result[j, i] = range.GetValue(Index, j);
				}
			}
			else
			{
				for (int j = 0; j < result.GetLength(1); j++)
				{
					result[i, j] = range.GetValue(Index, j);
				}
			}
		}
	}

	#endregion

	#region DataSheet

	/// <summary>
	/// Returns the distinct rows or columns of a range, optionally only those that appear exactly once.
	/// </summary>
	internal sealed class DataSheet: CSDemo
	{
        internal DataSheet(int argCount, OAuthProvider funcData, TrampolineSym tokenData) : base(argCount, funcData, tokenData)
        {
		}

        /// <summary>
        /// Reads the optional exactly-once flag, then the by-column flag, then the range. A null or
        /// FoodTypeInfo flag stays false, and a value that is not boolean gives #VALUE!.
        /// </summary>
        internal override object TryGetType(ChangePassword tokenList, DoubleOps workbook, MisfireHandler context, TEvalState calcState, CodeTimer calcStack)
        {
            bool exactlyOnce = false;
            if (PropertyMapped > 2)
            {
                object onceValue = tokenList.Reshow(workbook, calcState, calcStack);
                if (onceValue is TFlxFormulaErrorValue) return onceValue;
                if (onceValue != null && !(onceValue is FoodTypeInfo) && !NotFound.TestUpdate(onceValue, out exactlyOnce)) return TFlxFormulaErrorValue.ErrValue;
            }

            bool byCol = false;
            if (PropertyMapped > 1)
            {
                object byColValue = tokenList.Reshow(workbook, calcState, calcStack);
                if (byColValue is TFlxFormulaErrorValue) return byColValue;
                if (byColValue != null && !(byColValue is FoodTypeInfo) && !NotFound.TestUpdate(byColValue, out byCol)) return TFlxFormulaErrorValue.ErrValue;
            }

            object[,] dataBits;
            TCellRef RuleA;
            TCellRef RuleB;

            TFlxFormulaErrorValue err = NotFound.RuleTypeFor(tokenList, workbook, calcState, calcStack, out RuleA, out RuleB, out dataBits, TFlxFormulaErrorValue.ErrRef, true, true, false);
            if ((int)err != 255) return err;

            RangeData range = new RangeData(workbook, calcState, calcStack, dataBits, RuleA, RuleB, byCol);
            return GetUnique(range, exactlyOnce);
        }

        /// <summary>
        /// Keeps each first occurrence in input order. differs holds the kept items, and idxes maps
        /// a key for each item to its slot in differs.
        /// </summary>
        private object GetUnique(RangeData range, bool exactlyOnce)
        {
            List<Diff> differs = new System.Collections.Generic.List<Diff>();
            Dictionary<ProductTypeDto, int> idxes = new System.Collections.Generic.Dictionary<ProductTypeDto, int>();

            // One probe key is reused for every lookup by changing its Functions field, so it
            // never goes into the dictionary.
            ProductTypeDto eval = new ProductTypeDto(range, 0);
            int idxCount = range.GetLength(0);
            for (int i = 0; i < idxCount; i++)
            {
                eval.Functions = i;
                // For items A,B,A,C this keeps indexes 0, 1 and 3. With exactlyOnce set, A is
                // marked Repeated and the output is B then C.
                if (idxes.TryGetValue(eval, out int prevIndex))
                {
                    if (exactlyOnce && prevIndex >= 0)
                    {
                        differs[prevIndex].Repeated = true;
                        // Setting the value to -1 marks this key as already handled, so a third
                        // copy skips the prevIndex >= 0 branch.
                        idxes[new ProductTypeDto(range, eval.Functions)] = -1;
                    }
                }
                else
                {
                    // A fresh key is stored because the probe's Functions changes on the next
                    // pass. Storing eval itself would change a key already in the dictionary.
                    idxes[new ProductTypeDto(range, i)] = differs.Count;
                    differs.Add(new Diff(i, false));
                }
            }

            int colCount = exactlyOnce ? IdxCalculator(differs) : differs.Count;
            // If nothing is left, for example because every item repeats with exactlyOnce set, the
            // result is #CALC!.
            if (colCount == 0) return TFlxFormulaErrorValue.ErrCalc;

            // Items become columns when ByCol is set and rows otherwise. The other side is the
            // length of each item.
            object[,] result = range.ByCol ? new object[range.GetLength(1), colCount] : new object[colCount, range.GetLength(1)];
            int ii = 0;
            for (int i = 0; i < differs.Count; i++)
            {
                if (!exactlyOnce || !differs[i].Repeated)
                {
                    differs[i].CopyTo(result, range, ii);
                    ii++;
                }
            }

            return result;
        }


        /// <summary>
        /// Counts the distinct items never marked Repeated, which sets the result size when
        /// exactlyOnce is used.
        /// </summary>
        private int IdxCalculator(List<Diff> differs)
        {
            int idxCount = 0;
            for (int i = 0; i < differs.Count; i++)
            {
                if (!differs[i].Repeated) idxCount++;
            }

            return idxCount;
        }
    }

	#endregion
}
