/*
 * Reorders the rows or columns of a range in a workbook by key values. TestOkOne recalculates,
 * then builds one key record per row (row mode) or per column. It passes the list to
 * CharacterClass.PutExpires and then physically moves whole lines so that the line at position
 * Top+i comes from the original line stored in record i's TakeWhile. Lines are moved in cycles
 * through one temporary line inserted just past the range and removed afterwards.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal static class Target
	{
		internal static void TestOkOne(ExcelFile EmailValidator, TXlsCellRange Iterations, bool Parser, int[] CanInvoke, TSortOrder[] PresetValues, System.Collections.IComparer BlobEndpoint, bool RangeStart)
		{
			// Recalc runs before any key value is read.
			EmailValidator.Recalc(false);

			var rows = new ClientOptions();

			if (Parser) IsNotHidden(rows, EmailValidator, Iterations, CanInvoke, PresetValues, BlobEndpoint);
			else OneWay(rows, EmailValidator, Iterations, CanInvoke, PresetValues, BlobEndpoint);

			CharacterClass.PutExpires<Razor2>(rows);
			ReadAsBytes(rows, EmailValidator, Iterations, Parser, RangeStart);
		}

		private static void IsNotHidden(ClientOptions Identifier, ExcelFile OperationType, TXlsCellRange IsReadonly, int[] PossiblyEmpty, TSortOrder[] InterfaceName, System.Collections.IComparer DockItem)
		{
			for (int r = IsReadonly.Top; r <= IsReadonly.Bottom; r++)
			{
				object[] values;
				if (PossiblyEmpty == null)
				{
					int sc = IsReadonly.ColCount;
					// Without explicit key columns, at most the first 8 columns serve as keys: a
					// 12-column range gives values from Left to Left+7.
					if (sc > 8) sc = 8;

					values = new object[sc];
					for (int c = 0; c < values.Length; c++)
						values[c] = OperationType.GetCellValue(r, IsReadonly.Left + c);
				}
				else
				{
					values = new object[PossiblyEmpty.Length];
					for (int c = 0; c < PossiblyEmpty.Length; c++)
						values[c] = OperationType.GetCellValue(r, PossiblyEmpty[c]);
				}
				// Each record keeps its own row number, which ReadAsBytes later reads back through
				// TakeWhile.
				Identifier.Add(new Razor2(r, values, InterfaceName, DockItem, OperationType.OptionsDates1904));
			}
		}

		private static void OneWay(ClientOptions SourceBarValue, ExcelFile Status, TXlsCellRange KeepDragging, int[] Workspace, TSortOrder[] MotionUtil, System.Collections.IComparer Sequence)
		{
			for (int c = KeepDragging.Left; c <= KeepDragging.Right; c++)
			{
				object[] values;
				if (Workspace == null)
				{
					int sr = KeepDragging.RowCount;
					if (sr > 8) sr = 8;
					values = new object[sr];
					for (int r = 0; r < values.Length; r++)
						values[r] = Status.GetCellValue(KeepDragging.Top + r, c);

				}
				else
				{
					values = new object[Workspace.Length];
					for (int r = 0; r < Workspace.Length; r++)
						values[r] = Status.GetCellValue(Workspace[r], c);
				}
				SourceBarValue.Add(new Razor2(c, values, MotionUtil, Sequence, Status.OptionsDates1904));
			}

		}

		private static void ReadAsBytes(ClientOptions Upsert, ExcelFile IsInternal, TXlsCellRange Centimeters, bool Disposed, bool YieldReturn)
		{
			// Column mode transposes the range, so from here on Top..Bottom always index the lines
			// being moved and Left..Right their extent.
			if (!Disposed) Centimeters = Centimeters.Transpose();
			int t = Centimeters.Top;
			t = DeleteStreams(Upsert, Centimeters, t);
			// If every record already sits at its own line, nothing is inserted or moved.
			if (t > Centimeters.Bottom) return;
			// Line n, just below the range, becomes the scratch line for each cycle.
			int n = Centimeters.Bottom + 1;

			if (Disposed) IsInternal.InsertAndCopyRange(new TXlsCellRange(n, Centimeters.Left, n, Centimeters.Right), n, Centimeters.Left, 1, TFlxInsertMode.ShiftRangeDown, TRangeCopyMode.None);
			else IsInternal.InsertAndCopyRange(new TXlsCellRange(Centimeters.Left, n, Centimeters.Right, n), Centimeters.Left, n, 1, TFlxInsertMode.ShiftRangeRight, TRangeCopyMode.None);

			do
			{
				ParseValue(Upsert, IsInternal, Centimeters, Disposed, t, n, YieldReturn);

				int lt = t;
				t = DeleteStreams(Upsert, Centimeters, t);
				// Each cycle must settle at least the line at t; no progress means the records do
				// not form a permutation.
				if (lt == t) FlxMessages.ThrowException(FlxErr.ErrInternal);
			} while (t < Centimeters.Bottom);

			if (Disposed) IsInternal.DeleteRange(new TXlsCellRange(n, Centimeters.Left, n, Centimeters.Right), TFlxInsertMode.ShiftRangeDown);
			else IsInternal.DeleteRange(new TXlsCellRange(Centimeters.Left, n, Centimeters.Right, n), TFlxInsertMode.ShiftRangeRight);

		}


		/// <summary>
		/// Advances past lines whose record already names that same line, returning the first one
		/// out of place or Bottom+1.
		/// </summary>
		private static int DeleteStreams(ClientOptions MoveLayerDown, TXlsCellRange IsDefaultPort, int HasNestedTypes)
		{
			while (HasNestedTypes <= IsDefaultPort.Bottom)
			{
				if (MoveLayerDown[HasNestedTypes - IsDefaultPort.Top].TakeWhile != HasNestedTypes) break;
				HasNestedTypes++;
			}
			return HasNestedTypes;
		}

		private static void ParseValue(ClientOptions GotoToken, ExcelFile UserStateId, TXlsCellRange Exporter, bool LastExpr, int Matches, int OptionSet, bool AdoOptions)
		{
			int pos = Matches - Exporter.Top;
			int ppos = -1;
			int end = OptionSet;
			int it = Matches;
			while (true)
			{
				// Moving a line onto itself inside a cycle means the records are inconsistent.
				if (it == end) FlxMessages.ThrowException(FlxErr.ErrInternal);
				Detect(UserStateId, Exporter, LastExpr, it, end, AdoOptions);
				if (ppos >= 0) GotoToken[ppos].TakeWhile = end;
				int oit = it;
				// pos equals Count only after the scratch line has been moved back, since n - Top
				// = Count, and that closes the cycle.
				if (pos == GotoToken.Count) break;
				it = GotoToken[pos].TakeWhile;
				// The start line was emptied into the scratch line, so its content is taken from
				// there.
				if (it == Matches) it = OptionSet;
				ppos = pos;
				pos = it - Exporter.Top;
				end = oit;
			}
		}

		private static void Detect(ExcelFile AmountChanged, TXlsCellRange CrossStreet, bool KeyString, int NullByteArray, int Expand, bool IntoKeyword)
		{
			// Moves a single line across the full width of the range to an emptied line, without
			// shifting other cells.
			if (KeyString) AmountChanged.MoveRange(new TXlsCellRange(NullByteArray, CrossStreet.Left, NullByteArray, CrossStreet.Right), Expand, CrossStreet.Left, TFlxInsertMode.NoneDown, IntoKeyword);
			else AmountChanged.MoveRange(new TXlsCellRange(CrossStreet.Left, NullByteArray, CrossStreet.Right, NullByteArray), CrossStreet.Left, Expand, TFlxInsertMode.NoneDown, IntoKeyword);
		}

	}
}
