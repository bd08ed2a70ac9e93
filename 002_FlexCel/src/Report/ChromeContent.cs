/*
 * Resolves a cell range from a formula, either through a named range or a one- or two-part cell
 * reference, and shifts its relative corners by offsets from a ResourceLoader. When the formula is
 * a single sheet_context token, the constructor resolves it at once; any other non-null formula is
 * kept and resolved again on each SetSourceValue call. Dispose releases the kept formula.
 */
using System;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Report
{
	internal abstract class ChromeContent: FlexCel.Core.BaseEntity, IDisposable
	{
		/// <summary>
		/// The kept formula; SetSourceValue resolves it on each call and Dispose releases it.
		/// </summary>
		[Borrower]
		protected TOneCellValue FnDo10;

		protected int EncLog;
		protected int LatestTasks;
		protected int BlockIndex;
		protected int MediaType;
		protected bool NoStream;
		protected bool StateHidden;
		protected bool ContainsAll;
		protected bool ChildBody;

		internal ChromeContent(TOneCellValue user_key, ParserState State, int bsData, int message): base(State, 0, 0, bsData, message)
		{
			if (user_key != null)
			{
				if (user_key.CurrentIndent == 1 && user_key[0].Event3 == ParsecId.sheet_context)
				{
					SessionCulture(user_key);
					return;
				}

				FnDo10 = user_key;
			}

		}

		protected void SessionCulture(TOneCellValue formula)
		{
			CaseStatement useconfig = new CaseStatement();
			useconfig.InsertMarker = formula.ClusterSizeCmd;
			// Evaluates the formula into useconfig, whose ToolbarTop text is then read as a range
			// name or a reference.
			formula.LoadModules(this.Value2 - 1, this.CaseClauseRole - 1, 0, 0, useconfig);

			TXlsNamedRange nr = useconfig.InsertMarker.GetNamedRange(JsonException.IdentityTest1(useconfig.ToolbarTop), -1, useconfig.InsertMarker.ActiveSheet);
			// If no name is found for the active sheet, the lookup is retried with sheet 0.
			if (nr == null) nr = useconfig.InsertMarker.GetNamedRange(JsonException.IdentityTest1(useconfig.ToolbarTop), -1, 0);
			if (nr != null)
			{
				ItemsSource = nr.Top;
				SelectMatch = nr.Left;
				EncLog = nr.Bottom;
				LatestTasks = nr.Right;

				// The sheet indexes stay -1 when the name belongs to the active sheet.
				if (nr.SheetIndex != useconfig.InsertMarker.ActiveSheet)
				{
					BlockIndex = nr.SheetIndex;
					MediaType = nr.SheetIndex;
				}
				else
				{
					BlockIndex = -1;
					MediaType = -1;
				}

				// A named range's corners are all treated as relative.
				NoStream = false;
				ChildBody = false;
				StateHidden = false;
				ContainsAll = false;
				return;
			}

			// One part is a single cell; two parts are the start and end of a range.
			string[] refs = JsonException.IdentityTest1(useconfig.ToolbarTop).Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
			if (refs == null || (refs.Length != 2 && refs.Length != 1)) FlxMessages.ThrowException(FlxErr.ErrInvalidRef, JsonException.IdentityTest1(useconfig.ToolbarTop));
			TCellAddress ca = new TCellAddress(refs[0]);
			if (ca.Sheet == null || ca.Sheet.Length == 0)
			{
				BlockIndex = -1;
			}
			else
			{
				BlockIndex = formula.ClusterSizeCmd.GetSheetIndex(ca.Sheet);
			}
			ItemsSource = ca.Row;
			SelectMatch = ca.Col;
			NoStream = ca.RowAbsolute;
			ChildBody = ca.ColAbsolute;

			// With only one part, the end corner reuses the start address.
			if (refs.Length > 1) ca = new TCellAddress(refs[1]);
			if (ca.Sheet == null || ca.Sheet.Length == 0)
			{
				// An end corner without a sheet inherits the start corner's sheet.
				MediaType = BlockIndex;
			}
			else
			{
				MediaType = formula.ClusterSizeCmd.GetSheetIndex(ca.Sheet);
			}
			
			EncLog = ca.Row;
			LatestTasks = ca.Col;
			StateHidden = ca.RowAbsolute;
			ContainsAll = ca.ColAbsolute;
		}

		protected void SetSourceValue(ResourceLoader Printer, out int Src, out int Block, out int Head, out int System)
		{
			if (this.FnDo10!= null) SessionCulture(this.FnDo10);
			Src = Bootstrapper;
			// Relative rows are shifted by EmptyDefaults, and by IssueDate as well once past
			// UnprotectThunk; e.g. 3 + 5 = 8 > 6 gives 8 + 2 = 10.
			if (!NoStream) 
			{ 
				Src += Printer.EmptyDefaults; 
				if (Src > Printer.UnprotectThunk) 
				{
					Src +=Printer.IssueDate;
				}
			}

			Head = EncLog;
			if (!StateHidden) 
			{ 
				Head += Printer.EmptyDefaults;
				if (Head > Printer.UnprotectThunk) 
				{
					Head +=Printer.IssueDate;
				}
			}

			// Columns follow the same rule with StreamVersion, ConfigsDescr and FakeDnsEntries.
			Block = IsInt32;
			if (!ChildBody) 
			{ 
				Block += Printer.StreamVersion;
				if (Block > Printer.ConfigsDescr) 
				{
					Block += Printer.FakeDnsEntries;
				}
			}

			System = LatestTasks;
			if (!ContainsAll) 
			{ 
				System += Printer.StreamVersion;
				if (System > Printer.ConfigsDescr) 
				{
					System += Printer.FakeDnsEntries;
				}
			}
		}

		protected virtual void Dispose(bool isManaged)
		{
			if (isManaged)
			{
				if (this.FnDo10 != null) this.FnDo10.Dispose();
				this.FnDo10 = null;
			}

			//The base class sould not be disposed, as the object is borrowed.
		}

		public void Dispose()
		{
			Dispose(true);

			GC.SuppressFinalize(this);
		}
	}
}
