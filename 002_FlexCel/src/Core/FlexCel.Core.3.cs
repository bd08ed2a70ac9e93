/*
 * Range aggregations built as MisfireHandler subclasses: root of the sum of squares, product,
 * count of numbers, count of non-blank or blank cells, minimum and maximum. Each class has three
 * entry points. PeekUpperChar walks a sheet rectangle through context.SocketTimeout, HandleSubAny
 * merges two partial results, and GetEmptyString folds an in-memory object array. Every walk drops
 * rows past the sheet's row count, skips hidden rows when options.VisibleFlag is set, and visits
 * stored columns from lastCol downward. Every class except StringsFixture looks up a result in
 * context.SocketTimeout.CurveB before walking and stores the result there afterward.
 */
using System;
using System.Linq;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Xml.Serialization;
using PixelFormat = System.Drawing.Imaging.PixelFormat;

namespace FlexCel.Core
{
	internal static class AggregateCellValues
	{
		/// <summary>
		/// Sentinel for the error reported with each cell; any other value means the cell holds an
		/// error. Every walk below compares against this constant rather than a member of the enum.
		/// </summary>
		internal const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;
	}

	/// <summary>
	/// Each range and array result is the square root of the sum of squares of the numbers it
	/// covers, so partial results can be merged without losing the total.
	/// </summary>
	internal class StringsFixture : MisfireHandler
	{
		internal override object PeekUpperChar(DoubleOps context, string functionName, int firstSheet, int lastSheet, int firstRow, int firstCol, int lastRow, int lastCol, TEvalState options, CodeTimer calcState)
		{
			// Runs before the bounds are used because it takes every bound by reference and may
			// change them.
			MisfireHandler.OnSizeChanged(ref firstSheet, ref lastSheet, ref firstRow, ref firstCol, ref lastRow, ref lastCol);
			double sumOfSquares = 0d;
			for (int sheet = firstSheet; sheet <= lastSheet; sheet++)
			{
				// Rows above this count hold no cells, so the row loop below breaks instead of
				// scanning to lastRow.
				int rowCount = context.SocketTimeout.GetRowCount(sheet);
				for (int row = firstRow; row <= lastRow; row++)
				{
					if (row > rowCount)
					{
						break;
					}
					if (options.VisibleFlag && context.SocketTimeout.GetRowHidden(sheet, row))
					{
						continue;
					}
					// Starts from the index returned for lastCol and walks down; the break when
					// col falls below firstCol depends on columns falling as the index falls.
					for (int index = context.SocketTimeout.ColToIndex(sheet, row, lastCol); index > 0; index--)
					{
						int col = context.SocketTimeout.ColFromIndex(sheet, row, index);
						// Column 0 and columns past lastCol are skipped without ending the walk,
						// since lower indexes may still land inside the range.
						if (col > lastCol || col == 0)
						{
							continue;
						}
						if (col < firstCol)
						{
							break;
						}
						TCellType cellType;
						TFlxFormulaErrorValue error;
						double value = context.SocketTimeout.UpdateQuery(sheet, row, col, index, options, calcState, out cellType, out error);
						// With options.ExecuteSubject set, error cells are skipped; otherwise the
						// first error found ends the walk and is returned as the result.
						if (error != AggregateCellValues.NoError)
						{
							if (!options.ExecuteSubject)
							{
								return error;
							}
						}
						else if (cellType == TCellType.Number)
						{
							sumOfSquares += value * value;
						}
					}
				}
			}
			// An empty range or one with no numbers gives Math.Sqrt(0), which is 0, not null.
			return Math.Sqrt(sumOfSquares);
		}

		/// <summary>
		/// Errors win, checked in order value1 then value2. A null side counts as 0, and a value
		/// NotFound.RefreshHandler cannot convert yields ErrValue. Because each side is already a
		/// root, sqrt(a*a + b*b) gives the root of the combined sums: 3 and 4 give 5, the same as
		/// the root of 9 + 16.
		/// </summary>
		internal override object HandleSubAny(object value1, object value2, bool directValue)
		{
			if (value1 is TFlxFormulaErrorValue)
			{
				return value1;
			}
			if (value2 is TFlxFormulaErrorValue)
			{
				return value2;
			}
			double number1 = 0d;
			if (value1 != null && !NotFound.RefreshHandler(value1, out number1, directValue))
			{
				return TFlxFormulaErrorValue.ErrValue;
			}
			double number2 = 0d;
			if (value2 != null && !NotFound.RefreshHandler(value2, out number2, directValue))
			{
				return TFlxFormulaErrorValue.ErrValue;
			}
			return Math.Sqrt(number1 * number1 + number2 * number2);
		}

		/// <summary>
		/// Values are read row by row and the first error met is returned; only doubles add to the
		/// sum, and other types are ignored.
		/// </summary>
		internal override object GetEmptyString(object[,] values)
		{
			double sumOfSquares = 0d;
			for (int i = 0; i < values.GetLength(0); i++)
			{
				for (int k = 0; k < values.GetLength(1); k++)
				{
					object value = values[i, k];
					if (value is TFlxFormulaErrorValue)
					{
						return value;
					}
					if (value is double)
					{
						sumOfSquares += (double)value * (double)value;
					}
				}
			}
			return Math.Sqrt(sumOfSquares);
		}

		/// <summary>
		/// Shared instance; the class holds no fields, so one object serves every call.
		/// </summary>
		internal static readonly StringsFixture EventsXml = new StringsFixture();
	}

	/// <summary>
	/// Each result is the product of the numbers covered, and null means no numbers were found.
	/// </summary>
	internal class DatabaseSetup : MisfireHandler
	{
		internal override object PeekUpperChar(DoubleOps context, string functionName, int firstSheet, int lastSheet, int firstRow, int firstCol, int lastRow, int lastCol, TEvalState options, CodeTimer calcState)
		{
			MisfireHandler.OnSizeChanged(ref firstSheet, ref lastSheet, ref firstRow, ref firstCol, ref lastRow, ref lastCol);
			double product;
			bool isEmpty = true;
			// Built after the bounds are adjusted, so the lookup and the later store use the same
			// key.
			RectangleTool cacheKey = new RectangleTool(firstSheet, lastSheet, firstRow, firstCol, lastRow, lastCol, options);
			// A hit returns the stored product without walking any cells.
			if (context.SocketTimeout.CurveB.NotifyWatches(PdbSlot.Alignment3, cacheKey, out product))
			{
				return product;
			}
			product = 0d;
			for (int sheet = firstSheet; sheet <= lastSheet; sheet++)
			{
				int rowCount = context.SocketTimeout.GetRowCount(sheet);
				for (int row = firstRow; row <= lastRow; row++)
				{
					if (row > rowCount)
					{
						break;
					}
					if (options.VisibleFlag && context.SocketTimeout.GetRowHidden(sheet, row))
					{
						continue;
					}
					for (int index = context.SocketTimeout.ColToIndex(sheet, row, lastCol); index > 0; index--)
					{
						int col = context.SocketTimeout.ColFromIndex(sheet, row, index);
						if (col > lastCol || col == 0)
						{
							continue;
						}
						if (col < firstCol)
						{
							break;
						}
						TCellType cellType;
						TFlxFormulaErrorValue error;
						double value = context.SocketTimeout.UpdateQuery(sheet, row, col, index, options, calcState, out cellType, out error);
						if (error != AggregateCellValues.NoError)
						{
							if (!options.ExecuteSubject)
							{
								return error;
							}
						}
						else if (cellType == TCellType.Number)
						{
							// The first number seeds the product instead of multiplying into 0.
							// Cells 2, 3 and 4 give 2, then 6, then 24.
							if (isEmpty)
							{
								product = value;
								isEmpty = false;
							}
							else
							{
								product *= value;
							}
						}
					}
				}
			}
			if (isEmpty)
			{
				// A range with no numbers returns null, and nothing is stored under the key, so
				// the next call walks the range again.
				return null;
			}
			context.SocketTimeout.CurveB.ParseJson(PdbSlot.Alignment3, cacheKey, product);
			return product;
		}

		internal override object HandleSubAny(object value1, object value2, bool directValue)
		{
			if (value1 is TFlxFormulaErrorValue)
			{
				return value1;
			}
			if (value2 is TFlxFormulaErrorValue)
			{
				return value2;
			}
			// A null side defaults to 1 so the other side passes through unchanged. Two nulls give
			// 1, not null.
			double number1 = 1d;
			if (value1 != null && !NotFound.RefreshHandler(value1, out number1, directValue))
			{
				return TFlxFormulaErrorValue.ErrValue;
			}
			double number2 = 1d;
			if (value2 != null && !NotFound.RefreshHandler(value2, out number2, directValue))
			{
				return TFlxFormulaErrorValue.ErrValue;
			}
			return number1 * number2;
		}

		internal override object GetEmptyString(object[,] values)
		{
			// Stays null until the first double is seen, so an array without numbers returns null,
			// matching the range walk.
			object product = null;
			for (int i = 0; i < values.GetLength(0); i++)
			{
				for (int k = 0; k < values.GetLength(1); k++)
				{
					if (values[i, k] is TFlxFormulaErrorValue)
					{
						return values[i, k];
					}
					if (values[i, k] is double)
					{
						if (product != null)
						{
							product = (double)product * (double)values[i, k];
						}
						else
						{
							product = (double)values[i, k];
						}
					}
				}
			}
			return product;
		}

		internal static readonly DatabaseSetup GreenChannel = new DatabaseSetup();
	}

	/// <summary>
	/// Counts cells whose type is Number and wraps the count in a CryptoKeyRow. Merging uses
	/// GenTypedArgs.
	/// </summary>
	internal class FetchResponse : MisfireHandler
	{
		internal override object PeekUpperChar(DoubleOps context, string functionName, int firstSheet, int lastSheet, int firstRow, int firstCol, int lastRow, int lastCol, TEvalState options, CodeTimer calcState)
		{
			MisfireHandler.OnSizeChanged(ref firstSheet, ref lastSheet, ref firstRow, ref firstCol, ref lastRow, ref lastCol);
			CryptoKeyRow cached = null;
			RectangleTool cacheKey = new RectangleTool(firstSheet, lastSheet, firstRow, firstCol, lastRow, lastCol, options);
			// A hit returns the stored CryptoKeyRow itself, so callers share the cached object.
			if (context.SocketTimeout.CurveB.ParseFalse(MvxColor.KEYWORD, cacheKey, out cached))
			{
				return cached;
			}
			long count = 0L;
			CryptoKeyRow result;
			for (int sheet = firstSheet; sheet <= lastSheet; sheet++)
			{
				int rowCount = context.SocketTimeout.GetRowCount(sheet);
				for (int row = firstRow; row <= lastRow; row++)
				{
					if (row > rowCount)
					{
						break;
					}
					if (options.VisibleFlag && context.SocketTimeout.GetRowHidden(sheet, row))
					{
						continue;
					}
					for (int index = context.SocketTimeout.ColToIndex(sheet, row, lastCol); index > 0; index--)
					{
						int col = context.SocketTimeout.ColFromIndex(sheet, row, index);
						if (col > lastCol || col == 0)
						{
							continue;
						}
						if (col < firstCol)
						{
							break;
						}
						TCellType cellType;
						TFlxFormulaErrorValue error;
						context.SocketTimeout.UpdateQuery(sheet, row, col, index, options, calcState, out cellType, out error);
						// Unlike the other walks, no error is returned here. When
						// options.ExecuteSubject is not set, cells are counted by type even if
						// they report an error.
						if (error == AggregateCellValues.NoError || !options.ExecuteSubject)
						{
							// With options.LoadFileSymbol set, the first cell that reaches this
							// point makes the whole call return ErrNA, and nothing is stored.
							if (options.LoadFileSymbol)
							{
								return TFlxFormulaErrorValue.ErrNA;
							}
							if (cellType == TCellType.Number)
							{
								// checked makes an overflowing count throw OverflowException
								// instead of wrapping.
								count = checked(count + 1L);
							}
						}
					}
				}
			}
			// Stored even when the count is 0, so an empty range is also answered from the store
			// on the next call.
			result = new CryptoKeyRow(0d, count);
			context.SocketTimeout.CurveB.GetSearchUrl(MvxColor.KEYWORD, cacheKey, result);
			return result;
		}

		internal override object HandleSubAny(object value1, object value2, bool directValue)
		{
			if (value1 is TFlxFormulaErrorValue)
			{
				return value1;
			}
			if (value2 is TFlxFormulaErrorValue)
			{
				return value2;
			}
			// A null side returns the other side unchanged, and two nulls return null. Any
			// non-null value that is not a CryptoKeyRow gives ErrValue.
			CryptoKeyRow count1 = value1 as CryptoKeyRow;
			CryptoKeyRow count2 = value2 as CryptoKeyRow;
			if (count1 == null)
			{
				if (value1 == null)
				{
					return count2;
				}
				return TFlxFormulaErrorValue.ErrValue;
			}
			if (count2 == null)
			{
				if (value2 == null)
				{
					return count1;
				}
				return TFlxFormulaErrorValue.ErrValue;
			}
			return count1.GenTypedArgs(count2);
		}

		/// <summary>
		/// Counts doubles only. Error values in the array are not returned; they are just not
		/// counted.
		/// </summary>
		internal override object GetEmptyString(object[,] values)
		{
			CryptoKeyRow result = new CryptoKeyRow(0d, 0L);
			for (int i = 0; i < values.GetLength(0); i++)
			{
				for (int k = 0; k < values.GetLength(1); k++)
				{
					if (values[i, k] is double)
					{
						result.WasIdle = checked(result.WasIdle + 1L);
					}
				}
			}
			return result;
		}

		internal static readonly FetchResponse NamePrompt = new FetchResponse();
	}

	/// <summary>
	/// Counts cells whose type is not Empty when CountBlanks is false, and blank cells when it is
	/// true. The flag also selects the store kind, so the two modes never share cached results.
	/// </summary>
	internal class EventsStream : MisfireHandler
	{
		private readonly bool CountBlanks;

		internal EventsStream(bool countBlanks)
		{
			CountBlanks = countBlanks;
		}

		internal override object PeekUpperChar(DoubleOps context, string functionName, int firstSheet, int lastSheet, int firstRow, int firstCol, int lastRow, int lastCol, TEvalState options, CodeTimer calcState)
		{
			MisfireHandler.OnSizeChanged(ref firstSheet, ref lastSheet, ref firstRow, ref firstCol, ref lastRow, ref lastCol);
			CryptoKeyRow cached = null;
			RectangleTool cacheKey = new RectangleTool(firstSheet, lastSheet, firstRow, firstCol, lastRow, lastCol, options);
			MvxColor cacheKind = CountBlanks ? MvxColor.CountBlank : MvxColor.CountA;
			if (context.SocketTimeout.CurveB.ParseFalse(cacheKind, cacheKey, out cached))
			{
				return cached;
			}
			long count = 0L;
			long visitedCells = 0L;
			CryptoKeyRow result;
			for (int sheet = firstSheet; sheet <= lastSheet; sheet++)
			{
				int rowCount = context.SocketTimeout.GetRowCount(sheet);
				for (int row = firstRow; row <= lastRow; row++)
				{
					if (row > rowCount)
					{
						break;
					}
					if (options.VisibleFlag && context.SocketTimeout.GetRowHidden(sheet, row))
					{
						continue;
					}
					for (int index = context.SocketTimeout.ColToIndex(sheet, row, lastCol); index > 0; index--)
					{
						int col = context.SocketTimeout.ColFromIndex(sheet, row, index);
						if (col > lastCol || col == 0)
						{
							continue;
						}
						if (col < firstCol)
						{
							break;
						}
						// Every stored cell the walk reaches is tallied, so the blank count can
						// later add the cells that were never visited.
						visitedCells = checked(visitedCells + 1L);
						TCellType cellType;
						TFlxFormulaErrorValue error;
						double value = context.SocketTimeout.UpdateQuery(sheet, row, col, index, options, calcState, out cellType, out error);
						if (error == AggregateCellValues.NoError || !options.ExecuteSubject)
						{
							if (options.LoadFileSymbol)
							{
								return TFlxFormulaErrorValue.ErrNA;
							}
							// The XOR counts non-Empty cells when CountBlanks is false and Empty
							// cells when it is true. In blank mode a String cell whose returned
							// value is 0 is also counted.
							if ((CountBlanks ^ (cellType != TCellType.Empty)) || (CountBlanks && cellType == TCellType.String && value == 0d))
							{
								count = checked(count + 1L);
							}
						}
					}
				}
			}
			if (CountBlanks)
			{
				// Cells never visited are counted as blank: the rectangle's size minus
				// visitedCells. The first factor is a long, so the whole product is computed in
				// long. For example, one sheet with rows 1 to 3 and columns 1 to 2 holds 6 cells;
				// if 4 cells are visited and 1 of them is Empty, the count is 1 + (6 - 4) = 3.
				// Cells in hidden rows and rows past the row count therefore land in this
				// remainder.
				count = checked(count + (((long)lastSheet - (long)firstSheet + 1L) * (lastRow - firstRow + 1) * (lastCol - firstCol + 1) - visitedCells));
			}
			result = new CryptoKeyRow(0d, count);
			context.SocketTimeout.CurveB.GetSearchUrl(cacheKind, cacheKey, result);
			return result;
		}

		internal override object HandleSubAny(object value1, object value2, bool directValue)
		{
			if (value1 is TFlxFormulaErrorValue)
			{
				return value1;
			}
			if (value2 is TFlxFormulaErrorValue)
			{
				return value2;
			}
			CryptoKeyRow count1 = value1 as CryptoKeyRow;
			CryptoKeyRow count2 = value2 as CryptoKeyRow;
			if (count1 == null)
			{
				if (value1 == null)
				{
					return count2;
				}
				return TFlxFormulaErrorValue.ErrValue;
			}
			if (count2 == null)
			{
				if (value2 == null)
				{
					return count1;
				}
				return TFlxFormulaErrorValue.ErrValue;
			}
			return count1.GenTypedArgs(count2);
		}

		internal override object GetEmptyString(object[,] values)
		{
			CryptoKeyRow result = new CryptoKeyRow(0d, 0L);
			for (int i = 0; i < values.GetLength(0); i++)
			{
				for (int k = 0; k < values.GetLength(1); k++)
				{
					object value = values[i, k];
					// In-memory form of the same rule: null counts as blank, and in blank mode an
					// empty string counts too. Error values are counted like any other non-null
					// value.
					if ((CountBlanks ^ (value != null)) || (CountBlanks && value is string && ((string)value).Length == 0))
					{
						result.WasIdle = checked(result.WasIdle + 1L);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Shared instances, one per counting mode; each object holds only its readonly flag.
		/// </summary>
		internal static readonly EventsStream ExpanderLabel = new EventsStream(false);
		internal static readonly EventsStream UlRvaStart = new EventsStream(true);
	}

	internal class APersistentMap : MisfireHandler
	{
		/// <summary>
		/// When true, Bool cells keep the value returned for them, String cells count as 0, and the
		/// store kind switches to PdbSlot.MinA.
		/// </summary>
		private readonly bool IncludeTextAndLogical;

		private APersistentMap(bool includeTextAndLogical)
		{
			IncludeTextAndLogical = includeTextAndLogical;
		}

		internal override object PeekUpperChar(DoubleOps context, string functionName, int firstSheet, int lastSheet, int firstRow, int firstCol, int lastRow, int lastCol, TEvalState options, CodeTimer calcState)
		{
			MisfireHandler.OnSizeChanged(ref firstSheet, ref lastSheet, ref firstRow, ref firstCol, ref lastRow, ref lastCol);
			double minimum;
			bool isEmpty = true;
			RectangleTool cacheKey = new RectangleTool(firstSheet, lastSheet, firstRow, firstCol, lastRow, lastCol, options);
			PdbSlot cacheKind = IncludeTextAndLogical ? PdbSlot.MinA : PdbSlot.Min;
			if (context.SocketTimeout.CurveB.NotifyWatches(cacheKind, cacheKey, out minimum))
			{
				return minimum;
			}
			// Only a start value; isEmpty makes the first number replace it, so an all-positive
			// range does not report 0.
			minimum = 0d;
			for (int sheet = firstSheet; sheet <= lastSheet; sheet++)
			{
				int rowCount = context.SocketTimeout.GetRowCount(sheet);
				for (int row = firstRow; row <= lastRow; row++)
				{
					if (row > rowCount)
					{
						break;
					}
					if (options.VisibleFlag && context.SocketTimeout.GetRowHidden(sheet, row))
					{
						continue;
					}
					for (int index = context.SocketTimeout.ColToIndex(sheet, row, lastCol); index > 0; index--)
					{
						int col = context.SocketTimeout.ColFromIndex(sheet, row, index);
						if (col > lastCol || col == 0)
						{
							continue;
						}
						if (col < firstCol)
						{
							break;
						}
						TCellType cellType;
						TFlxFormulaErrorValue error;
						double value = context.SocketTimeout.UpdateQuery(sheet, row, col, index, options, calcState, out cellType, out error);
						if (error != AggregateCellValues.NoError)
						{
							if (!options.ExecuteSubject)
							{
								return error;
							}
						}
						else
						{
							// These conversions happen only on cells without an error. With the
							// flag set, cells 5, "abc" and 7 give 0, because the string counts as
							// 0.
							if (cellType == TCellType.Bool && IncludeTextAndLogical)
							{
								cellType = TCellType.Number;
							}
							if (cellType == TCellType.String && IncludeTextAndLogical)
							{
								value = 0d;
								cellType = TCellType.Number;
							}
							if (cellType == TCellType.Number)
							{
								if (isEmpty || value < minimum)
								{
									minimum = value;
									isEmpty = false;
								}
							}
						}
					}
				}
			}
			if (isEmpty)
			{
				// A range without numbers returns null and stores nothing.
				return null;
			}
			context.SocketTimeout.CurveB.ParseJson(cacheKind, cacheKey, minimum);
			return minimum;
		}

		internal override object HandleSubAny(object value1, object value2, bool directValue)
		{
			if (value1 is TFlxFormulaErrorValue)
			{
				return value1;
			}
			if (value2 is TFlxFormulaErrorValue)
			{
				return value2;
			}
			// A null side returns the other side as given, without converting it, so two nulls
			// give null. The other side is converted only when both are present.
			double number1 = 0d;
			if (value1 == null)
			{
				return value2;
			}
			if (!NotFound.RefreshHandler(value1, out number1, directValue))
			{
				return TFlxFormulaErrorValue.ErrValue;
			}
			double number2 = 0d;
			if (value2 == null)
			{
				return value1;
			}
			if (!NotFound.RefreshHandler(value2, out number2, directValue))
			{
				return TFlxFormulaErrorValue.ErrValue;
			}
			return Math.Min(number1, number2);
		}

		/// <summary>
		/// Only doubles are compared, and the first error in row-by-row order is returned. Strings
		/// and bools are ignored here whatever IncludeTextAndLogical says.
		/// </summary>
		internal override object GetEmptyString(object[,] values)
		{
			object minimum = null;
			for (int i = 0; i < values.GetLength(0); i++)
			{
				for (int k = 0; k < values.GetLength(1); k++)
				{
					if (values[i, k] is TFlxFormulaErrorValue)
					{
						return values[i, k];
					}
					if (values[i, k] is double)
					{
						double value = (double)values[i, k];
						if (minimum == null || (double)minimum > value)
						{
							minimum = value;
						}
					}
				}
			}
			return minimum;
		}

		/// <summary>
		/// The first instance ignores text and logical cells and the second includes them.
		/// </summary>
		internal static readonly APersistentMap Ldloca = new APersistentMap(false);
		internal static readonly APersistentMap CountryRow = new APersistentMap(true);
	}

	internal class FileMetadata : MisfireHandler
	{
		/// <summary>
		/// When true, Bool cells keep their returned value, String cells count as 0, and results
		/// are stored under PdbSlot.MaxA instead of PdbSlot.Max.
		/// </summary>
		private readonly bool IncludeTextAndLogical;

		private FileMetadata(bool includeTextAndLogical)
		{
			IncludeTextAndLogical = includeTextAndLogical;
		}

		internal override object PeekUpperChar(DoubleOps context, string functionName, int firstSheet, int lastSheet, int firstRow, int firstCol, int lastRow, int lastCol, TEvalState options, CodeTimer calcState)
		{
			MisfireHandler.OnSizeChanged(ref firstSheet, ref lastSheet, ref firstRow, ref firstCol, ref lastRow, ref lastCol);
			double maximum;
			bool isEmpty = true;
			RectangleTool cacheKey = new RectangleTool(firstSheet, lastSheet, firstRow, firstCol, lastRow, lastCol, options);
			PdbSlot cacheKind = IncludeTextAndLogical ? PdbSlot.MaxA : PdbSlot.Max;
			if (context.SocketTimeout.CurveB.NotifyWatches(cacheKind, cacheKey, out maximum))
			{
				return maximum;
			}
			// The value is ignored until isEmpty is cleared, so an all-negative range reports its
			// true maximum rather than 0.
			maximum = 0d;
			for (int sheet = firstSheet; sheet <= lastSheet; sheet++)
			{
				int rowCount = context.SocketTimeout.GetRowCount(sheet);
				for (int row = firstRow; row <= lastRow; row++)
				{
					if (row > rowCount)
					{
						break;
					}
					if (options.VisibleFlag && context.SocketTimeout.GetRowHidden(sheet, row))
					{
						continue;
					}
					for (int index = context.SocketTimeout.ColToIndex(sheet, row, lastCol); index > 0; index--)
					{
						int col = context.SocketTimeout.ColFromIndex(sheet, row, index);
						if (col > lastCol || col == 0)
						{
							continue;
						}
						if (col < firstCol)
						{
							break;
						}
						TCellType cellType;
						TFlxFormulaErrorValue error;
						double value = context.SocketTimeout.UpdateQuery(sheet, row, col, index, options, calcState, out cellType, out error);
						if (error != AggregateCellValues.NoError)
						{
							if (!options.ExecuteSubject)
							{
								return error;
							}
						}
						else
						{
							if (cellType == TCellType.Bool && IncludeTextAndLogical)
							{
								cellType = TCellType.Number;
							}
							// With the flag set, text counts as 0, so a range of -3 and "x"
							// reports 0.
							if (cellType == TCellType.String && IncludeTextAndLogical)
							{
								value = 0d;
								cellType = TCellType.Number;
							}
							if (cellType == TCellType.Number)
							{
								if (isEmpty || value > maximum)
								{
									maximum = value;
									isEmpty = false;
								}
							}
						}
					}
				}
			}
			if (isEmpty)
			{
				// No number found gives null, and nothing is stored under the key.
				return null;
			}
			context.SocketTimeout.CurveB.ParseJson(cacheKind, cacheKey, maximum);
			return maximum;
		}

		internal override object HandleSubAny(object value1, object value2, bool directValue)
		{
			if (value1 is TFlxFormulaErrorValue)
			{
				return value1;
			}
			if (value2 is TFlxFormulaErrorValue)
			{
				return value2;
			}
			// A null side returns the other side as given, without conversion; two nulls give
			// null.
			double number1 = 0d;
			if (value1 == null)
			{
				return value2;
			}
			if (!NotFound.RefreshHandler(value1, out number1, directValue))
			{
				return TFlxFormulaErrorValue.ErrValue;
			}
			double number2 = 0d;
			if (value2 == null)
			{
				return value1;
			}
			if (!NotFound.RefreshHandler(value2, out number2, directValue))
			{
				return TFlxFormulaErrorValue.ErrValue;
			}
			return Math.Max(number1, number2);
		}

		/// <summary>
		/// Same fold as the walk but over an array: only doubles count, and the first error met is
		/// returned.
		/// </summary>
		internal override object GetEmptyString(object[,] values)
		{
			object maximum = null;
			for (int i = 0; i < values.GetLength(0); i++)
			{
				for (int k = 0; k < values.GetLength(1); k++)
				{
					object value = values[i, k];
					if (value is TFlxFormulaErrorValue)
					{
						return value;
					}
					if (value is double)
					{
						double number = (double)value;
						if (maximum == null || (double)maximum < number)
						{
							maximum = number;
						}
					}
				}
			}
			return maximum;
		}

		/// <summary>
		/// The first instance uses numbers only and the second also takes text and logical cells.
		/// </summary>
		internal static readonly FileMetadata VarType = new FileMetadata(false);
		internal static readonly FileMetadata IsLocal = new FileMetadata(true);
	}
}
