/*
 * Looks up a value in a one-row or one-column search range and produces an entry from a result
 * range, either as cell values or as cell references. EnsureLoaded reads the optional arguments
 * from the last one back, then the result range, the search range and finally the value sought. It
 * checks that each range stays on one sheet and that both ranges have the same length, then hands
 * the search to the row-wise Accent helpers or the column-wise Function helpers. Each helper gets
 * a callback that turns a match position into a result entry. The value entry point and the
 * reference entry point differ only in the four fetchers they pass.
 */
using System;

namespace FlexCel.Core
{
	internal class SliceQualifier: CSDemo
	{
		internal SliceQualifier(int index, OAuthProvider provider, TrampolineSym symbol): base(index, provider, symbol)
		{
		}


		/// <summary>
		/// Reads one row of cells from col1 to col2: a single column yields the bare cell value,
		/// otherwise a 1xN array, so columns 3 to 5 give a 1x3 array.
		/// </summary>
		private static Object ReadRowValues(ExcelFile workbook, int sheet, int row, int col1, int col2, TEvalState context, CodeTimer state, int position)
		{
			if (col1 == col2) return workbook.Adjust(sheet, row, col1, -1, context, state);

			object[,] list = new object[1, col2 - col1 + 1];
			for (int i = col1; i <= col2; i++) 
				list[0, i - col1] = workbook.Adjust(sheet, row, i, -1, context, state);
			return list;
		}
		
		/// <summary>
		/// Array counterpart of ReadRowValues that copies one row of an in-memory result array, and
		/// unwraps it to a scalar when the array has one column.
		/// </summary>
		private static Object GetArrayRow(object[,] values, int row)
		{
			int cols = values.GetLength(1);
			if (cols == 1) return values[row, 0];
			object[,] result = new object[1, cols];
			for (int i = 0; i < cols; i++)
				result[0, i] = values[row, i];
			return result;
		}

		/// <summary>
		/// Column form: rows row1 to row2 of one column become an Nx1 array, or a single value when
		/// row1 and row2 are the same.
		/// </summary>
		private static Object ReadColumnValues(ExcelFile workbook, int sheet, int row1, int row2, int col, TEvalState context, CodeTimer state, int position)
		{
			if (row1 == row2) return workbook.Adjust(sheet, row1, col, -1, context, state);
			object[,] deps = new object[row2 - row1 + 1, 1];
			for (int i = row1; i <= row2; i++) 
				deps[i - row1, 0] = workbook.Adjust(sheet, i, col, -1, context, state);
			return deps;
		}

		
		/// <summary>
		/// Copies one column of an in-memory array, and returns it as a scalar when the array has
		/// one row.
		/// </summary>
		private static Object GetArrayColumn(object[,] values, int col)
		{
			int rows = values.GetLength(0);
			if (rows == 1) return values[0, col];
			object[,] result = new object[rows, 1];
			for (int i = 0; i < rows; i++)
				result[i, 0] = values[i, col];
			return result;
		}

		/// <summary>
		/// Reference form: one TCellRef when the span is a single cell, otherwise the two corner
		/// cells that bound the row segment.
		/// </summary>
		private static Object GetRowReference(ExcelFile workbook, int sheet, int row, int col1, int col2, TEvalState context, CodeTimer state, int position)
		{
			if (col1 == col2)
			{
				return new TCellRef(workbook, sheet, row, col2);
			}

			return new TCellRef[2]
			{		
				new TCellRef(workbook, sheet, row, col1),
				new TCellRef(workbook, sheet, row, col2)
			};
		}

		
		/// <summary>
		/// An in-memory result array has no cells to point at, so asking for references into it
		/// gives ErrValue.
		/// </summary>
		private static Object GetArrayRowReference(object[,] values, int row)
		{
			return TFlxFormulaErrorValue.ErrValue;
		}




		private static Object GetColumnReference(ExcelFile workbook, int sheet, int row1, int row2, int col, TEvalState context, CodeTimer state, int position)
		{
			if (row1 == row2)
			{
				return new TCellRef(workbook, sheet, row1, col);
			}

			return new TCellRef[2]
			{		
				new TCellRef(workbook, sheet, row1, col),
				new TCellRef(workbook, sheet, row2, col)
			};
		}
		
		private static Object GetArrayColumnReference(object[,] values, int col)
		{
			return TFlxFormulaErrorValue.ErrValue;
		}

		/// <summary>
		/// Shared engine for both entry points. When singleArray is true there is no separate
		/// result range: the search range also supplies the results, no if-not-found argument is
		/// read, and the mode arguments move two positions forward. The four fetchers decide
		/// whether the caller gets values or references.
		/// </summary>
		public static Object EnsureLoaded(int argCount, ChangePassword args, DoubleOps fileData, TEvalState context, CodeTimer state, bool singleArray, Func<ExcelFile, int, int, int, int, TEvalState, CodeTimer,int, Object> readColumn,
			Func<ExcelFile, int, int, int, int, TEvalState, CodeTimer, int,Object> readRow, Func<object[,], int, Object> getArrayColumn, Func<object[,], int, Object> getArrayRow)
		{
			// mult must be 1, 2, -1 or -2: its sign is passed on as the mult < 0 flag and its size
			// picks the helper pair. asc must lie in -1..2 and is cast to the ChannelID given to
			// the helpers.
			int mult = 1;
			Object err = TFlxFormulaErrorValue.ErrNA;
			int asc = 0;
			// Without the shift, a sixth argument is mult and a fifth is asc; with singleArray, a
			// fourth argument is mult and a third is asc.
			int posStart = singleArray ? 2 : 0;

			if (argCount > 5 - posStart)
			{ 
				Object linkRef = args.Reshow(fileData, context, state);
				if (linkRef is TFlxFormulaErrorValue) return linkRef;

				if (!(linkRef is FoodTypeInfo))
				{
					TFlxFormulaErrorValue err2;
					if (!NotFound.SetChildByRole(linkRef, out mult, out err2)) return err2;
					if (mult > 2 || mult < -2) return TFlxFormulaErrorValue.ErrValue;
					if (mult == 0) return TFlxFormulaErrorValue.ErrValue;
				}
			}

			if (argCount > 4 - posStart)
			{
				Object sortKey = args.Reshow(fileData, context, state);
				if (sortKey is TFlxFormulaErrorValue) return sortKey;

				if (!(sortKey is FoodTypeInfo))
				{
					TFlxFormulaErrorValue err2;
					if (!NotFound.SetChildByRole(sortKey, out asc, out err2)) return err2;
					if (asc > 2 || asc < -1) return TFlxFormulaErrorValue.ErrValue;
				}
			}

			ChannelID axis2 = (ChannelID) asc;

			// The if-not-found value defaults to ErrNA, including when the argument is
			// FoodTypeInfo, and passes through BeforeSelf before it is used.
			if (argCount > 3 && !singleArray)
			{
				err = args.Reshow(fileData, context, state);
				if (err is TFlxFormulaErrorValue) return err;
				if (err is FoodTypeInfo) err = TFlxFormulaErrorValue.ErrNA;
			}

			err = NotFound.BeforeSelf(err, fileData.TableName);

			TCellRef addr1 = null, addr2 = null;
			object[,] array = null;
			TFlxFormulaErrorValue rangeError;
			if (!singleArray) 
			{
				// RuleTypeFor yields either two corner references or an in-memory array; any
				// result other than the cast 255 is an error and is returned.
				rangeError = NotFound.RuleTypeFor(args, fileData, context, state, out addr1, out addr2, out array, TFlxFormulaErrorValue.ErrValue, true, false, true);
				if (rangeError != (TFlxFormulaErrorValue)255) return rangeError;

				// A reference result range must keep both corners on one sheet, which means the
				// same UseProperties object and an equal Current.
				if (addr1 != null && (!ReferenceEquals(addr1.UseProperties, addr2.UseProperties) || addr1.Current != addr2.Current)) return TFlxFormulaErrorValue.ErrValue;
			}
		

			TCellRef addr3 = null;
			TCellRef addr4 = null; 
			object[,] array2 = null;
			rangeError = NotFound.RuleTypeFor(args, fileData, context, state, out addr3, out addr4, out array2, TFlxFormulaErrorValue.ErrValue, true, false, true);
			if (rangeError != (TFlxFormulaErrorValue)255) return rangeError;

			if (addr3 != null && addr4 != null && 
				(!ReferenceEquals(addr3.UseProperties, addr4.UseProperties) || addr3.Current != addr4.Current)) return TFlxFormulaErrorValue.ErrValue;


			// With a single array the search range is reused as the result range, so the later
			// size checks compare it with itself.
			if (singleArray) 
			{
				addr1 = addr3;
				addr2 = addr4;
				array = array2;
			}

			// The value sought is read last because it is the first argument.
			Object lookupValue = args.Reshow(fileData, context, state);
			if (lookupValue is TFlxFormulaErrorValue) return lookupValue;

			// For an in-memory search range, its shape sets the direction: 5x1 searches by rows
			// and 1x4 by columns. The result range must have the same length along that direction.
			if (array2 != null) 
			{
				bool readAs;
				if (!OneInZeroOut(array2.GetLength(0), array2.GetLength(1), out readAs)) return TFlxFormulaErrorValue.ErrValue;
				//1x1 or 1xn or nx1 ranges are allowed, we use the biggest dimension as the evaluation.
				int rangeSize = readAs? array2.GetLength(0): array2.GetLength(1);
			
				if (!ParseObject(readAs, rangeSize, addr1, addr2, array)) return TFlxFormulaErrorValue.ErrValue;
			
				// Row-wise search: the callback gets a position i counted from the start of the
				// search range and returns row i of the result array, or row addr1.Connection + i
				// across columns addr1 to addr2.
				if (readAs)
					switch (mult)
					{
						case -1:
						case 1:
							if (array != null) return Accent.Equality4(array2, lookupValue, fileData.TableName, mult < 0, axis2, err, delegate(int i){return getArrayRow(array, i);});
							// In these fetchers Current is passed as the sheet, Connection as the
							// row and Forwarders as the column.
							return Accent.Equality4(array2, lookupValue, fileData.TableName, mult < 0, axis2, err, delegate(int i){return readRow(fileData.SocketTimeout, addr1.Current, addr1.Connection + i, addr1.Forwarders, addr2.Forwarders, context, state, i);});
						case -2:
						case 2:
							if (array != null) return Accent.AddJobListener(array2, lookupValue, fileData.TableName, mult < 0, false, axis2, err, delegate(int i){return getArrayRow(array, i);});
							return Accent.AddJobListener(array2, lookupValue, fileData.TableName, mult < 0, false, axis2, err, delegate(int i){return readRow(fileData.SocketTimeout, addr1.Current, addr1.Connection + i, addr1.Forwarders, addr2.Forwarders, context, state, i);});
						default: return TFlxFormulaErrorValue.ErrValue;
					}
				else
					switch (mult)
					{
						case -1:
						case 1:
							if (array != null) return Function.IsConventional(array2, lookupValue, fileData.TableName, mult < 0, axis2, err, delegate(int i){return getArrayColumn(array, i);});
							return Function.IsConventional(array2, lookupValue, fileData.TableName, mult < 0, axis2, err, delegate(int i){return readColumn(fileData.SocketTimeout, addr1.Current, addr1.Connection, addr2.Connection, addr1.Forwarders + i, context, state, i);});
						case -2:
						case 2:
							if (array != null) return Function.TestMerge(array2, lookupValue, fileData.TableName, mult < 0, false, axis2, err, delegate(int i){return getArrayColumn(array, i);});
							return Function.TestMerge(array2, lookupValue, fileData.TableName, mult < 0, false, axis2, err, delegate(int i){return readColumn(fileData.SocketTimeout, addr1.Current, addr1.Connection, addr2.Connection, addr1.Forwarders + i, context, state, i);});
						default: return TFlxFormulaErrorValue.ErrValue;
					}
			}
			else
			{
				// A reference search range must lie on one sheet, and its size comes from its
				// corners, so A2:A6 is 5 by 1 and is searched by rows.
				if (addr3.Current != addr4.Current) return TFlxFormulaErrorValue.ErrValue;

				int rows = addr4.Connection - addr3.Connection + 1;
				int cols = addr4.Forwarders - addr3.Forwarders + 1;
				bool readAs;
				if (!OneInZeroOut(rows, cols, out readAs)) return TFlxFormulaErrorValue.ErrValue;
				
				//1x1 or 1xn or nx1 ranges are allowed, we use the biggest dimension as the evaluation.
				int rangeSize = readAs? rows: cols;
			
				if (!ParseObject(readAs, rangeSize, addr1, addr2, array)) return TFlxFormulaErrorValue.ErrValue;

				NotFound.IntroCard(ref addr3, ref addr4);
			
				if (readAs)
				{
					switch (mult)
					{
						case -1:
						case 1:
							// These helpers work with absolute sheet rows, so each callback first
							// subtracts addr3.Connection. With a search range in rows 10 to 14 and
							// a match at row 12, offset 2 picks the third result row.
							if (array != null) return Accent.TestDivide(fileData.SocketTimeout, addr3.Current, addr3.Connection, addr3.Forwarders, addr4.Connection, addr4.Forwarders, lookupValue, context, state, mult < 0, axis2, err, delegate(int i){return getArrayRow(array, i - addr3.Connection);});
							return Accent.TestDivide(fileData.SocketTimeout, addr3.Current, addr3.Connection, addr3.Forwarders, addr4.Connection, addr4.Forwarders, lookupValue, context, state, mult < 0, axis2, err, delegate(int i){return readRow(fileData.SocketTimeout, addr1.Current, addr1.Connection + i - addr3.Connection, addr1.Forwarders, addr2.Forwarders, context, state, i - addr3.Connection);});
						case -2:
						case 2:
							if (array != null) return Accent.PutBlockImpl(fileData.SocketTimeout, addr3.Current, addr3.Connection, addr3.Forwarders, addr4.Connection, addr4.Forwarders, lookupValue, context, state, mult < 0, false, axis2, err, delegate(int i){return getArrayRow(array, i-addr3.Connection);});
							return Accent.PutBlockImpl(fileData.SocketTimeout, addr3.Current, addr3.Connection, addr3.Forwarders, addr4.Connection, addr4.Forwarders, lookupValue, context, state, mult < 0, false, axis2, err, delegate(int i){return readRow(fileData.SocketTimeout, addr1.Current, addr1.Connection + i-addr3.Connection, addr1.Forwarders, addr2.Forwarders, context, state, i-addr3.Connection);});
						default: return TFlxFormulaErrorValue.ErrValue;
					}
				}
				else
				{
					switch (mult)
					{
						case -1:
						case 1:
							// Column-wise counterpart: the offset comes from subtracting
							// addr3.Forwarders, and the result is column addr1.Forwarders plus
							// that offset, between rows addr1 and addr2.
							if (array != null) return Function.EvaluateList(fileData.SocketTimeout, addr3.Current, addr3.Connection, addr3.Forwarders, addr4.Connection, addr4.Forwarders, lookupValue, context, state, mult < 0, axis2, err, delegate(int i){return getArrayColumn(array, i - addr3.Forwarders);});
							return Function.EvaluateList(fileData.SocketTimeout, addr3.Current, addr3.Connection, addr3.Forwarders, addr4.Connection, addr4.Forwarders, lookupValue, context, state, mult < 0, axis2, err, delegate(int i){return readColumn(fileData.SocketTimeout, addr1.Current, addr1.Connection, addr2.Connection, addr1.Forwarders + i- addr3.Forwarders, context, state, i - addr3.Forwarders);});
						case -2:
						case 2:
							if (array != null) return Function.TryAppend(fileData.SocketTimeout, addr3.Current, addr3.Connection, addr3.Forwarders, addr4.Connection, addr4.Forwarders, lookupValue, context, state, mult < 0, false, axis2, err, delegate(int i){return getArrayColumn(array, i - addr3.Forwarders);});
							return Function.TryAppend(fileData.SocketTimeout, addr3.Current, addr3.Connection, addr3.Forwarders, addr4.Connection, addr4.Forwarders, lookupValue, context, state, mult < 0, false, axis2, err, delegate(int i){return readColumn(fileData.SocketTimeout, addr1.Current, addr1.Connection, addr2.Connection, addr1.Forwarders + i- addr3.Forwarders, context, state, i - addr3.Forwarders);});
						default: return TFlxFormulaErrorValue.ErrValue;
					}
				}
			}
		}

		/// <summary>
		/// Checks that the result range matches the search length along the search direction, using
		/// the row count for byRows and the column count otherwise. For references both corners
		/// must share a sheet. With a search length of 5 by rows, result rows 10 to 14 pass and
		/// rows 10 to 13 fail.
		/// </summary>
		private static bool ParseObject(bool byRows, int rangeSize, TCellRef addr1, TCellRef addr2, object[,] array)
		{
			if (byRows)
			{
				if (array != null)
				{
					if (array.GetLength(0) != rangeSize) return false;
				}
				else
				{
					if (addr1.Current != addr2.Current) return false;
					if (addr2.Connection - addr1.Connection + 1 != rangeSize) return false;
				}
			}
			else
			{
				if (array != null)
				{
					if (array.GetLength(1) != rangeSize) return false;
				}
				else
				{
					if (addr1.Current != addr2.Current) return false;
					if (addr2.Forwarders - addr1.Forwarders + 1 != rangeSize) return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Accepts only vectors. More than one row needs exactly one column and sets readAs;
		/// otherwise there must be exactly one row. So 5x1 succeeds with true, 1x4 and 1x1 succeed
		/// with false, and 3x2 and zero rows fail.
		/// </summary>
		private static bool OneInZeroOut(int xSize, int ySize, out bool readAs)
		{
			if (xSize > 1)
			{
				readAs = true;
				if (ySize != 1) return false;
			}
			else
			{
				readAs = false;
				if (xSize != 1) return false;
			}

			return true;		
		}



		

		#region ExcelFunctions
		/// <summary>
		/// Value form: the search returns cell values, or elements of an in-memory result array.
		/// </summary>
		internal override object TryGetType(ChangePassword args, DoubleOps fileData, MisfireHandler token, TEvalState context, CodeTimer state)
		{
			return EnsureLoaded(OldParameter, args, fileData, context, state, false,
				ReadColumnValues, ReadRowValues, GetArrayColumn, GetArrayRow);
		}

		/// <summary>
		/// Reference form: the same search, but results come back as TCellRef corners, and an
		/// in-memory result array gives ErrValue.
		/// </summary>
		internal override object GetSetting3(ChangePassword args, DoubleOps fileData, TEvalState context, CodeTimer state)
		{
			return EnsureLoaded(OldParameter, args, fileData, context, state, false,
				GetColumnReference, GetRowReference, GetArrayColumnReference, GetArrayRowReference);
		}

		#endregion
	}
}
