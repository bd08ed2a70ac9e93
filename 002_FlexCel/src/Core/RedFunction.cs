/*
 * Aggregates the sum of squared differences from a fixed centre value, with a count, over cell
 * ranges, array constants and single values. AddCookie scans a range and caches its _FILETIME
 * result in the workbook's ElementEnd store. IsBranch merges the partial results of two arguments,
 * StubCompiler handles array constants and GetJsonPadding adds one value.
 */
using FlexCel.Shared;
using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Represents a Sum of squares. You can use to calculate deviation. 
	/// Used to implement functions like DEVSQ.
	/// </summary>
	internal class RedFunction : TRangeAggregator
	{
		#region Variables
		/// <summary>
		/// The centre each value is measured from: with 2, the values 1 and 3 give a sum of 2 and a
		/// count of 2.
		/// </summary>
		readonly double Always;
        /// <summary>
        /// When set, booleans and strings in ranges are retyped before the numeric check (strings
        /// with value 0), and the cache id changes from 6 to 5.
        /// </summary>
        readonly bool EventChoice;
		#endregion

		#region Constructors
		internal RedFunction(double ConstructorMap, bool Recipient)
		{
			Always = ConstructorMap;
            EventChoice = Recipient;
		}
		#endregion

		#region Abstract Overrides		
		internal override object AddCookie(TFormulaCellContext AddressTaken, int PathInfo, int RestartMessage, int Conversation, int ImagePath, int FullyTrusted, int InvalidScheme, TEvalState SerializedType, TEvaluationId BinaryValue)
		{
			SendRunnerPage(ref PathInfo, ref RestartMessage, ref Conversation, ref ImagePath, ref FullyTrusted, ref InvalidScheme);
			_FILETIME res = null;

			TStructStatus1 sStatus = AddressTaken.Workbook.ElementEnd;

			StartBuilder fReader = new StartBuilder(PathInfo, RestartMessage, Conversation, ImagePath, FullyTrusted, InvalidScheme, Always, SerializedType);

			// The id keeps the results of the two modes apart in the shared cache, and the reader
			// built from the bounds and the centre completes the lookup key.
			BitVector16 id = (BitVector16)(EventChoice ? 5 : 6);

			if (sStatus.GetExtensions(id, fReader, out res))
			{
				return res;
			}

			double sum = 0;
			long count = 0;
			for (int sheet = PathInfo; sheet <= RestartMessage; sheet++)
			{
				int colCount = AddressTaken.Workbook.GetRowCount(sheet);

				for (int row = Conversation; row <= FullyTrusted; row++)
				{
					// Rows past the sheet's row count have no cells, so the rest of the range is
					// skipped.
					if (row > colCount) break;

					if (SerializedType.PackSize && AddressTaken.Workbook.GetRowHidden(sheet, row)) continue;

					// Walks the row's stored cells from the last one at or before the right edge
					// back to the left edge; cells beyond the right edge are skipped and a cell
					// left of the left edge ends the loop.
					for (int ptgIndex = AddressTaken.Workbook.ColToIndex(sheet, row, InvalidScheme); ptgIndex > 0; ptgIndex--)
					{
						int col = AddressTaken.Workbook.ColFromIndex(sheet, row, ptgIndex);

						if (col > InvalidScheme || col == 0) continue;
						if (col < ImagePath) break;

						TCellType objType; TFlxFormulaErrorValue err;
						double avgVal = AddressTaken.Workbook.OnMouseMove(sheet, row, col, ptgIndex, SerializedType, BinaryValue, out objType, out err);
						// An error cell ends the scan and is returned, unless the eval state's
						// UnsafeScope flag lets errors be ignored.
						if (err != TFlxFormulaErrorValue.ErrUnknown) 
						{
							if (!SerializedType.UnsafeScope) return err;
						}
						else 
						{
							if (EventChoice)
							{
								if (objType == TCellType.Bool) objType = TCellType.Number;
								if (objType == TCellType.String) 
								{
									avgVal = 0;
									objType = TCellType.Number;
								}
							}

							if (objType == TCellType.Numeric) 
							{
								double dif = avgVal - Always;
								sum += dif * dif;
								count++;
							}
						}
					}
				}
			}

			_FILETIME result = new _FILETIME(sum, count);
			sStatus.UpdateNonce(id, fReader, result);

			return result;
		}

        


        internal override object IsBranch(object Handlers, object IsAnsiClass, bool ImplAttributes)
		{
			if (Handlers is TFlxFormulaErrorValue) return Handlers;
			if (IsAnsiClass is TFlxFormulaErrorValue) return IsAnsiClass;
			_FILETIME aV = Handlers as _FILETIME;
			_FILETIME bVal = IsAnsiClass as _FILETIME;

			// A null side acts as empty and yields the other result; a non-null value that is not
			// a _FILETIME gives #VALUE!.
			if (aV == null) 
			{
				if (Handlers == null) return bVal;
				return TFlxFormulaErrorValue.ErrValue;//internal error
			}
			if (bVal == null) 
			{
				if (IsAnsiClass == null) return aV;
				return TFlxFormulaErrorValue.ErrValue;//internal error
			}
            return aV.GetSlug(bVal, Always);
		}
        internal override object StubCompiler(object[,] FavoriteTeams)
		{
			_FILETIME aV = new _FILETIME(0, 0);

			for (int i = 0; i < FavoriteTeams.GetLength(0); i++)
			{
				for (int j = 0; j < FavoriteTeams.GetLength(1); j++)
				{
					if (FavoriteTeams[i, j] is double)
					{
						double avgVal = (double)FavoriteTeams[i,j] - Always;
						aV.RequestTokens += avgVal * avgVal;
						aV.SocketTimeout++;
					}
				}
			}
			return aV;
		}


		internal override void GetJsonPadding(_FILETIME FubuRequest, double MappingStore)
		{
			FubuRequest.RequestTokens += (MappingStore - Always) * (MappingStore - Always);
			FubuRequest.SocketTimeout++;
		}
		#endregion
	}
}
