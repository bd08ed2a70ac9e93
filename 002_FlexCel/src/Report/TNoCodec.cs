/*
 * Resolves a cell reference held in a cell value into a rectangle, then shifts it by a
 * ValidateResult offset and deletes it from an ExcelFile. The rectangle is stored as two corners,
 * a sheet index for each corner and an absolute flag for each edge. NoCodec resolves a single
 * string value once, in its constructor. It keeps any other value in FindStore and resolves that
 * again on each SpecTestDivInt call. UpsertCommand.ToString2 runs SpecTestDivInt, maps the insert
 * mode in ReadElement and calls DeleteRange. When the deletion affects the active sheet, it also
 * reports the shift to a Charge.
 */
using System;
using FlexCel.Core;

#pragma warning disable 1591 // These are internal classes, so no need to document them.

namespace FlexCel.Report
{
	#region TNoCodec
	internal abstract class NoCodec  : BufferPage, IDisposable
	{
		/// <summary>
		/// Set only when the value could not be resolved in the constructor. SpecTestDivInt
		/// re-evaluates it on every call, and Dispose(bool) disposes it.
		/// </summary>
		protected TOneCellValue FindStore;
		protected int AppSettings;

		protected int FloatingWindow;
		/// <summary>
		/// Sheet indexes of the first and second corners. A value of -1 means the reference names
		/// no sheet, or that its named range is on the active sheet.
		/// </summary>
		protected int InNsSymbol;
		protected int RemotePath;
		/// <summary>
		/// When one of these edge flags is true, that edge is absolute and SpecTestDivInt leaves it
		/// unshifted. AuthorityUrl is the top row, InProgress the left column, DiskFull the bottom
		/// row and RegisterType the right column.
		/// </summary>
		protected bool AuthorityUrl;
		protected bool InProgress;
		protected bool DiskFull;
		protected bool RegisterType;
		internal NoCodec(TOneCellValue VerifyText, FragmentEffect TabSize, int MasterTable, int PageEnumerator):base(TabSize, 0, 0, MasterTable, PageEnumerator)
		{
			if (VerifyText != null)
			{
				// A lone string value is a fixed reference, so it is resolved once here. Any other
				// value can yield a different address on each evaluation, so it is kept and
				// resolved later.
				if (VerifyText.ScheduledItems == 1 && VerifyText[0].CurrentTable ==TValueType.String)
				{
					LogInfo(VerifyText);
				}
				else
				{
					FindStore = VerifyText;				
				}
			}
		}

		/// <summary>
		/// Evaluates the value, then looks its text up as a named range, first on the active sheet
		/// and then with sheet argument 0. A found name supplies all four bounds and is treated as
		/// fully relative. Otherwise the text is parsed as a cell or a corner pair.
		/// </summary>
		protected void LogInfo(TOneCellValue SomeValuefff)
		{
			JsonScanner Scanner = new JsonScanner();
			Scanner.OutputModel = SomeValuefff.Telescope;
			SomeValuefff.FlushTest(ScopeDocument - 1, Quality - 1, 0, 0, Scanner);
			TXlsNamedRange NMR = Scanner.OutputModel.GetNamedRange(FlexCel.Core.RavenSnapshot.AssertHelper(Scanner.TestLogger), -1, Scanner.OutputModel.ActiveSheet);
			if (NMR == null) NMR = Scanner.OutputModel.GetNamedRange(FlexCel.Core.RavenSnapshot.AssertHelper(Scanner.TestLogger), -1, 0);

			if (NMR != null)
			{
				AdapterFactory = NMR.Top;
				ColumnContext = NMR.Left;
				AppSettings = NMR.Bottom;
				FloatingWindow = NMR.Right;
				// A sheet index is stored only when the name lives on a sheet other than the
				// active one; otherwise both indexes become -1.
				if (NMR.SheetIndex != Scanner.OutputModel.ActiveSheet) InNsSymbol = RemotePath = NMR.SheetIndex;
                else InNsSymbol = RemotePath = -1;

				AuthorityUrl = false;
				InProgress = false;
				DiskFull = false;
				RegisterType = false;

			}
			else
			{
				// One part means a single cell and two parts mean a corner pair. Any other count
				// of parts throws ErrInvalidRef.
				string[] TP = FlexCel.Core.RavenSnapshot.AssertHelper(Scanner.TestLogger).Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
				if (TP == null || (TP.Length != 1 && TP.Length != 2)) FlxMessages.ThrowException(FlxErr.ErrInvalidRef, FlexCel.Core.RavenSnapshot.AssertHelper(Scanner.TestLogger));

				TCellAddress Addr = new TCellAddress(TP[0]);
				if (Addr.Sheet == null || Addr.Sheet.Length == 0) InNsSymbol = -1;
				else InNsSymbol = SomeValuefff.Telescope.GetSheetIndex(Addr.Sheet);

				AdapterFactory = Addr.Row;
				ColumnContext = Addr.Col;
				AuthorityUrl = Addr.RowAbsolute;
				InProgress = Addr.ColAbsolute;

				// With a single part, Addr still holds the first cell, so the second corner
				// repeats the first cell's row, column and flags.
				if (TP.Length > 1) Addr = new TCellAddress(TP[1]);
				// A second corner that names no sheet inherits the first corner's sheet index.
				if (Addr.Sheet == null || Addr.Sheet.Length == 0) RemotePath = InNsSymbol;
				else RemotePath = SomeValuefff.Telescope.GetSheetIndex(Addr.Sheet);

				AppSettings = Addr.Row;
				FloatingWindow = Addr.Col;
				DiskFull = Addr.RowAbsolute;
				RegisterType = Addr.ColAbsolute;
			}
		}

		/// <summary>
		/// Each relative row edge is moved by ReceivePort, and by SingleInstance as well if the
		/// result passes RvaTarget. Columns work the same way with Native, UsersColumns and Opcode.
		/// For example, top 3 with ReceivePort 10 and RvaTarget 20 gives 13. With ReceivePort 20 it
		/// gives 23, which passes 20, so SingleInstance is added too.
		/// </summary>
		protected void SpecTestDivInt(ValidateResult UnderlyingName, out int WaitQueueSize, out int MovementType, out int WriteRole, out int SomeSource)
		{
			if (FindStore != null) LogInfo(FindStore);
			WaitQueueSize = AddToDo;
			if (!AuthorityUrl)
			{
				WaitQueueSize += UnderlyingName.ReceivePort;
				if (WaitQueueSize > UnderlyingName.RvaTarget) WaitQueueSize += UnderlyingName.SingleInstance; 
			}

			WriteRole = AppSettings;
			if (!DiskFull)
			{
				WriteRole += UnderlyingName.ReceivePort;
				if (WriteRole > UnderlyingName.RvaTarget) WriteRole += UnderlyingName.SingleInstance; 
			}

			MovementType = RatingSignals;
			if (!InProgress)
			{
				MovementType += UnderlyingName.Native;
				if (MovementType > UnderlyingName.UsersColumns) MovementType += UnderlyingName.Opcode;
			}

			SomeSource = FloatingWindow;
			if (!RegisterType)
			{
				SomeSource += UnderlyingName.Native;
				if (SomeSource > UnderlyingName.UsersColumns) SomeSource += UnderlyingName.Opcode;
			}
		}

		/// <summary>
		/// Releases FindStore only when called with true, meaning from Dispose rather than from a
		/// finalizer.
		/// </summary>
		protected virtual void Dispose (bool UserID)
		{
			if (UserID)
			{
				if (FindStore != null) FindStore.Dispose();
				FindStore = null;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

	}
	#endregion

	#region TUpsertCommand
	internal class UpsertCommand : NoCodec
	{
		internal UpsertCommand(TOneCellValue ClassOrder, FragmentEffect MojeIme, int ChildRules, int SensorReading)
			: base(ClassOrder, MojeIme, ChildRules, SensorReading)
		{
            
		}

		/// <summary>
		/// Deletes the shifted rectangle. If either sheet index is 0 or below, the deletion falls
		/// back to the file's current sheet.
		/// </summary>
		internal override void ToString2(ExcelFile BinaryNull, ValidateResult Bibliography, Charge IsSubClass)
		{
			int WaitQueueSize, MovementType, WriteRole, SomeSource;
			SpecTestDivInt(Bibliography, out WaitQueueSize, out MovementType, out WriteRole, out SomeSource);

			TFlxInsertMode DestMode;
			TXlsCellRange CellRange;
			ReadElement(WaitQueueSize, MovementType, WriteRole, SomeSource, out DestMode, out CellRange);

            if (CellRange == null) return;

			if (InNsSymbol > 0 && RemotePath > 0) BinaryNull.DeleteRange(InNsSymbol, RemotePath, CellRange, DestMode);
			else BinaryNull.DeleteRange(CellRange, DestMode);

			//This value on resulting range should only be passed to the user if he was deleting on the current sheet. If we are shifting cells off another sheet
			//it does not make sense to pass it.
			if (InNsSymbol <= 0 || RemotePath <= 0 || InNsSymbol <= BinaryNull.ActiveSheet && RemotePath >= BinaryNull.ActiveSheet)
			{
				if (IsSubClass != null)
				{
					// A down shift reports minus the deleted row count for the range's columns,
					// offset by Native. A right shift reports minus the column count for its rows,
					// offset by ReceivePort.
					if (ActiveArgument == TFlxInsertMode.ShiftRangeDown || ActiveArgument == TFlxInsertMode.ShiftRowDown) 
					{
						IsSubClass.SetContentType(- CellRange.RowCount, RatingSignals + Bibliography.Native, RatingSignals + Bibliography.Native + CellRange.ColCount - 1, Bibliography.Native);
						IsSubClass.Filter3 += -CellRange.RowCount;
					}
					else if (ActiveArgument == TFlxInsertMode.ShiftColRight || ActiveArgument == TFlxInsertMode.ShiftRangeRight) 
					{
						IsSubClass.GenerateProcId(- CellRange.ColCount, AddToDo + Bibliography.ReceivePort, AddToDo + Bibliography.ReceivePort + CellRange.RowCount - 1, Bibliography.ReceivePort);
						IsSubClass.KeywordList += - CellRange.ColCount;
					}
				}
			}

		}

		/// <summary>
		/// Whole-row and whole-column modes become range shifts that span every column (1 to
		/// Max_Columns + 1) or every row. Range and None modes keep the rectangle as given. Any
		/// other mode leaves DeclaredKeys null, and then ToString2 returns without deleting.
		/// </summary>
		private void ReadElement(int OnceProperties, int XmlEncode, int BTreeMatches, int ResultPaths, out TFlxInsertMode CacheControl, out TXlsCellRange DeclaredKeys)
		{
			CacheControl = ActiveArgument;
			DeclaredKeys = null;

			switch (ActiveArgument)
			{
				case TFlxInsertMode.ShiftRowDown: 
					CacheControl = TFlxInsertMode.ShiftRangeDown; 
					DeclaredKeys = new TXlsCellRange(OnceProperties, 1, BTreeMatches, FlxConsts.Max_Columns + 1);
					break;
				case TFlxInsertMode.ShiftColRight:
					CacheControl = TFlxInsertMode.ShiftRangeRight;
					DeclaredKeys = new TXlsCellRange(1, XmlEncode, FlxConsts.Max_Rows + 1, ResultPaths);
					break;
				case TFlxInsertMode.ShiftRangeDown:
				case TFlxInsertMode.ShiftRangeRight:
				case TFlxInsertMode.NoneDown:
				case TFlxInsertMode.NoneRight:
					DeclaredKeys = new TXlsCellRange(OnceProperties, XmlEncode, BTreeMatches, ResultPaths);
					break;
			}
		}

	}
	#endregion
}
