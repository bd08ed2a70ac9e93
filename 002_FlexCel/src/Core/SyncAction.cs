/*
 * Evaluates a function token that reorders the rows or columns of a range or array argument.
 * Evaluate first has the abstract DeleteFolder read the options, then resolves the range, sizes
 * one BasicBehavior per row or per column and lets the abstract CreateArgNames fill them. Each
 * output row or column is then copied from the source position held in that entry's SourceCopy.
 * GenerateKind and Cancel2 are helpers that subclasses can use to turn argument values into index
 * lists and sort directions.
 */
using System;
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.Pdf;

namespace FlexCel.Core
{
	internal abstract class SyncAction: TFunctionToken
	{
        #region Private Methods

        protected abstract object CreateArgNames(TFormulaCellContext oldArg, TEvalState conataiend, TEvaluationId edgeOrDescending, TCellRef vDrawFull, bool bEvents, BasicBehavior[] xVariable, TCellRef aContainer, int[] spOpt, TSortOrder[] errorsFirst, object[,] availableLevel, ArrayContainer[] arrayContainer);
        protected abstract object DeleteFolder(TParsedTokenList prefix, TFormulaCellContext orderLine, TEvalState parseState, TEvaluationId info, out bool readSize, out TSortOrder[] after, out int[] rowsAndWidths, out ArrayContainer[] num);


		internal SyncAction(int chName, TParsedTokenKind currentThread, TFunctionAndCache currentNodes): base(chName, currentThread, currentNodes)
		{
		}




		/// <summary>
		/// Any non-null result from a step is returned at once as the function's value, so an error
		/// or special value from a subclass cuts evaluation short. byParameter picks the direction:
		/// when true, columns are reordered and rows keep their order; when false, rows are
		/// reordered.
		/// </summary>
		internal override object Evaluate(TParsedTokenList format, TFormulaCellContext orderLine, TRangeAggregator boxedCast, TEvalState proxy, TEvaluationId watcher)
		{
			bool byParameter;
            TSortOrder[] sortOrders;
            int[] consts;
            ArrayContainer[] fixedallocator;
            object result = DeleteFolder(format, orderLine, proxy, watcher, out byParameter, out sortOrders, out consts, out fixedallocator);
			if (result != null) return result;

            object[,] cwd;
            TCellRef drawId;
            TCellRef cToGenerate;

            TFlxFormulaErrorValue isSameLocation = TParsedToken.GetStackValue(format, orderLine, proxy, watcher, out drawId, out cToGenerate, out cwd, TFlxFormulaErrorValue.ErrRef, true, true, false);
            // USD255 is the value this code treats as no error, as GenerateKind also shows.
            if (isSameLocation != TFlxFormulaErrorValue.USD255) return isSameLocation;

            int columnCount;
			int rowCount;
			object rs;
			if (!TParsedToken.IsInReplace2(drawId, cToGenerate, cwd, out rowCount, out columnCount, out rs)) return rs;


            // One entry per slot being reordered, so the length matches the dimension that the
            // copy helpers index with redoList.
            BasicBehavior[] basicBehaviors = new BasicBehavior[byParameter? columnCount: rowCount];

			result = CreateArgNames(orderLine, proxy, watcher, drawId, byParameter, basicBehaviors, cToGenerate, consts, sortOrders, cwd, fixedallocator);
            if (result != null) return result;
            
            // Runs on the filled entries before any SourceCopy value is read by the copy helpers
            // below.
            IndexEntry.HasKeys(basicBehaviors);

			object[,] outCoords = new object[rowCount, columnCount];
			// A cell range is read through its references; a literal array is used only when there
			// is no reference.
			if (drawId != null)
			{
                if (byParameter)
                    GetCoordinates(outCoords, orderLine, proxy, watcher, basicBehaviors, drawId, cToGenerate);
				else
                    OnToolAdded(outCoords, orderLine, proxy, watcher, basicBehaviors, drawId, cToGenerate);
			}
			else if (cwd != null)
			{
                if (byParameter)
                    WithIdentity(outCoords, basicBehaviors, cwd);
				else
                    IsMemberMatch(outCoords, basicBehaviors, cwd);
			}
			return outCoords;
		}



        /// <summary>
        /// Row reorder for a literal array: output row i is source row redoList[i].SourceCopy, with
        /// columns kept. For example, SourceCopy values 2, 0, 1 put source rows 2, 0 and 1 into
        /// output rows 0, 1 and 2. The loop bounds come from the source array, so redoList must
        /// have at least as many entries as it has rows.
        /// </summary>
        private void IsMemberMatch(object[,] undoList, BasicBehavior[] redoList, object[,] hitArgs)
        {
            for (int iRow = 0; iRow < hitArgs.GetLength(0); iRow++)
            {
                for (int iCol = 0; iCol < hitArgs.GetLength(1); iCol++)
                {
                    undoList[iRow, iCol] = hitArgs[redoList[iRow].SourceCopy, iCol];
                }
            }
        }

        /// <summary>
        /// Column reorder for a literal array: output column j is source column
        /// redoList[j].SourceCopy, with rows kept.
        /// </summary>
        private void WithIdentity(object[,] crit, BasicBehavior[] redoList, object[,] startOfBlock)
        {
            for (int iRow = 0; iRow < startOfBlock.GetLength(0); iRow++)
            {
                for (int iCol = 0; iCol < startOfBlock.GetLength(1); iCol++)
                {
                    crit[iRow, iCol] = startOfBlock[iRow, redoList[iCol].SourceCopy];
                }
            }
        }

        /// <summary>
        /// Row reorder for a range: the extents come from the corner references, and SourceCopy is
        /// added to the first row of the range as an offset. So with a range starting at row 5, a
        /// SourceCopy of 2 reads row 7.
        /// </summary>
        private void OnToolAdded(object[,] result, TFormulaCellContext orderLine, TEvalState proxy, TEvaluationId lastCell, BasicBehavior[] redoList, TCellRef minToAdjust, TCellRef newIndex)
        {
            for (int iRow = 0; iRow < newIndex.GetterRole - minToAdjust.GetterRole + 1; iRow++)
            {
                for (int iCol = 0; iCol < newIndex.Scrollable - minToAdjust.Scrollable + 1; iCol++)
                {
                    result[iRow, iCol] = minToAdjust.Defaulto.Adjust(minToAdjust.FireMethod,
                        minToAdjust.GetterRole + redoList[iRow].SourceCopy,
                        minToAdjust.Scrollable + iCol,
                        -1, proxy, lastCell);
                }
            }
        }

        /// <summary>
        /// Column reorder for a range: SourceCopy is added as an offset to the first column of the
        /// range, while each row is read in place.
        /// </summary>
        private void GetCoordinates(object[,] result, TFormulaCellContext orderLine, TEvalState proxy, TEvaluationId watcher, BasicBehavior[] redoList, TCellRef minToAdjust, TCellRef newIndex)
        {
            for (int iRow = 0; iRow < newIndex.GetterRole - minToAdjust.GetterRole + 1; iRow++)
            {
                for (int iCol = 0; iCol < newIndex.Scrollable - minToAdjust.Scrollable + 1; iCol++)
                {
                    result[iRow, iCol] = minToAdjust.Defaulto.Adjust(minToAdjust.FireMethod,
                        minToAdjust.GetterRole + iRow,
                        minToAdjust.Scrollable + redoList[iCol].SourceCopy,
                        -1, proxy, watcher);
                }
            }
        }

        /// <summary>
        /// Turns an index argument into calls to setIndex(position, index). A column with more than
        /// one row gives one index per row, any other array gives one per column of its first row,
        /// and a scalar gives a single index at position 0 with no call to setCount. For example, a
        /// 2x1 array {1;3} calls setCount(2), setIndex(0,1) and setIndex(1,3). An array with
        /// several rows and several columns is rejected. A conversion error is returned as is, and
        /// a false result from setIndex becomes ErrValue.
        /// </summary>
        protected TFlxFormulaErrorValue GenerateKind(object value, Action<int> setCount, Func<int, int, bool> setIndex)
		{
			// A TMissingArg value is accepted as is, with no call to setCount or setIndex.
			if (value is TMissingArg) return TFlxFormulaErrorValue.USD255;
            TFlxFormulaErrorValue errorValue;
			if (value is object[,] order)
			{
				if (order.GetLength(0) > 1)
				{
					if (order.GetLength(1) != 1) return TFlxFormulaErrorValue.ErrValue;
					setCount(order.GetLength(0));
					for (int i = 0; i < order.GetLength(0); i++)
					{
                        if (!TParsedToken.SpecTestSub(order[i, 0], out int indexOrError, out errorValue)) return errorValue;
                        if (!setIndex(i, indexOrError)) return TFlxFormulaErrorValue.ErrValue;
					}
				}
				else
				{
					setCount(order.GetLength(1));
					for (int i = 0; i < order.GetLength(1); i++)
					{
                        if (!TParsedToken.SpecTestSub(order[0, i], out int indexOrError, out errorValue)) return errorValue;
                        if (!setIndex(i, indexOrError)) return TFlxFormulaErrorValue.ErrValue;
					}
				}
			}
			else
			{
                if (!TParsedToken.SpecTestSub(value, out int indexOrError, out errorValue)) return errorValue;
                if (!setIndex(0, indexOrError)) return TFlxFormulaErrorValue.ErrValue;
			}
			return TFlxFormulaErrorValue.USD255;
		}

		/// <summary>
		/// Only -1 means descending; any other value, such as 0, 1 or 5, gives ascending.
		/// </summary>
		protected TSortOrder Cancel2(int direction)
		{
			if (direction == -1) return TSortOrder.Descending;
			return TSortOrder.Ascending;
		}


		#endregion
		
	}
}
