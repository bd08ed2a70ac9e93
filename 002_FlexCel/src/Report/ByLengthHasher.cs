/*
 * Resolves a range reference into stored first and last row and column bounds, sheet indices and
 * four absolute flags, then maps those bounds to output coordinates. The reference is either a
 * defined name or an address text, and both come from evaluating a cell value. The constructor
 * resolves a single plain value at once; any other value is kept and resolved again on every
 * LogOutResponse call, before that call applies the row and column offsets. Dispose releases the
 * kept value.
 */
using System;
using FlexCel.Core;
using System.Security.Cryptography;
namespace FlexCel.Report
{
	#region Private Classes

	internal abstract class ByLengthHasher: AXmlAttribute, IDisposable
	{
		/// <summary>
		/// Unresolved cell value kept for deferred resolution; it stays null when the constructor
		/// resolved immediately, and Dispose(bool) disposes and clears it.
		/// </summary>
		[Borrower]protected TOneCellValue Newline;
		protected int IfKeywordRole, ChildSections, Addition, DurableField;
		/// <summary>
		/// Absolute flags for first row, first column, last row and last column; a true flag stops
		/// LogOutResponse from offsetting that bound.
		/// </summary>
		protected bool BaseUri, Title, AzureSettings, RegistryUrlKey;


		internal ByLengthHasher(TOneCellValue EmailList, SortHelpers ExtentHeight, int RuntimeValue, int NumberReturned):
			base(ExtentHeight, 0, 0, RuntimeValue, NumberReturned)
		{
			if (EmailList != null)
			{
				// Only a single item whose SeqNoComparer is 0 is resolved now; everything else is
				// stored and resolved later.
				if (EmailList.WasProcessed == 1 && EmailList[0].SeqNoComparer == 0)
				{
					TestPoint3D(EmailList);
				}
				else
					Newline = EmailList;
			}
		}

		protected void TestPoint3D(TOneCellValue NewRangeStart)
		{
			SimpleBehavior fmt = new SimpleBehavior();
			fmt.DefaultX = NewRangeStart.SELECT;
			NewRangeStart.TestBAsA(DateOfBirthRow - 1, IntoAttribute - 1, 0, 0, fmt);

			// Looks the evaluated text up as a name on the active sheet first, then falls back to
			// sheet 0.
			TXlsNamedRange nr = fmt.DefaultX.GetNamedRange(FileTable.FindVariable(fmt.IsChecked), -1, fmt.DefaultX.ActiveSheet);
			if (nr == null)
				nr = fmt.DefaultX.GetNamedRange(FileTable.FindVariable(fmt.IsChecked), -1, 0);

			if (nr != null)
			{
				Trace = nr.Top;
				OpenIdBox = nr.Left;
				IfKeywordRole = nr.Bottom;
				ChildSections = nr.Right;

				// A sheet index of -1 marks a range on the active sheet.
				if (nr.SheetIndex != fmt.DefaultX.ActiveSheet)
				{
					Addition = nr.SheetIndex;
					DurableField = nr.SheetIndex;
				}
				else
				{
					Addition = -1;
					DurableField = -1;
				}

				// Bounds taken from a named range are treated as relative, so every flag is
				// cleared.
				BaseUri = false;
				Title = false;
				AzureSettings = false;
				RegistryUrlKey = false;
				return;
			}

			string[] addr = FileTable.FindVariable(fmt.IsChecked).Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
            // A text with one range separator gives two parts and a lone address gives one; any
            // other count throws ErrInvalidRef.
            if (addr == null || (addr.Length != 2 && addr.Length != 1)) FlxMessages.ThrowException(FlxErr.ErrInvalidRef, FileTable.FindVariable(fmt.IsChecked)); 
			TCellAddress Address = new TCellAddress(addr[0]);

			if (Address.Sheet == null || Address.Sheet.Length == 0)
				Addition = -1;
			else
				Addition = NewRangeStart.SELECT.GetSheetIndex(Address.Sheet);
			Trace = Address.Row;
			OpenIdBox = Address.Col;
			BaseUri = Address.RowAbsolute;
			Title = Address.ColAbsolute;
			
			// For a single address the same parsed address also supplies the last row and column.
			if (addr.Length > 1) Address = new TCellAddress(addr[1]);
			
			// A last part without a sheet inherits the first part's sheet index.
			if (Address.Sheet == null || Address.Sheet.Length == 0)
				DurableField = Addition;
			else
				DurableField = NewRangeStart.SELECT.GetSheetIndex(Address.Sheet);
			IfKeywordRole = Address.Row;
			ChildSections = Address.Col;
			AzureSettings = Address.RowAbsolute;
			RegistryUrlKey = Address.ColAbsolute;

		}


		/// <summary>
		/// For each non-absolute bound, adds the row offset OnCompletion (columns: WeekdayDate); a
		/// result above StaticClass (columns: C0Table) also gets DelayExecution (columns:
		/// ReplicaNumber). Example: relative first row 5, OnCompletion 10 and StaticClass 12 give
		/// 15, then 15 plus DelayExecution.
		/// </summary>
		protected void LogOutResponse(FoeList ToolWindow, out int SnapshotAge, out int NameFullPath, out int QueueEndpoint, out int Cusine)
		{
			if (Newline != null) TestPoint3D(Newline);

            SnapshotAge = AsOfUtc;
			if (!BaseUri) 
			{
				SnapshotAge += ToolWindow.OnCompletion;
				if (SnapshotAge > ToolWindow.StaticClass) SnapshotAge += ToolWindow.DelayExecution;
			}
			QueueEndpoint = IfKeywordRole;
			if (!AzureSettings) 
			{
				QueueEndpoint += ToolWindow.OnCompletion;
				if (QueueEndpoint > ToolWindow.StaticClass) QueueEndpoint += ToolWindow.DelayExecution;
			}

			NameFullPath = NoEncryption;
			if (!Title) 
			{
				NameFullPath += ToolWindow.WeekdayDate;
				if (NameFullPath > ToolWindow.C0Table) NameFullPath += ToolWindow.ReplicaNumber;
			}
			Cusine = ChildSections;
			if (!RegistryUrlKey) 
			{
				Cusine += ToolWindow.WeekdayDate;
				if (Cusine > ToolWindow.C0Table) Cusine += ToolWindow.ReplicaNumber;
			}
		}


		#region IDisposable Members
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// When BaseDirectory is true, as it is from Dispose, the kept cell value is disposed and
		/// the field cleared so it is not disposed twice.
		/// </summary>
		protected virtual void Dispose(bool BaseDirectory)
		{
            if (BaseDirectory)
			{
				if (Newline != null) Newline.Dispose();
				Newline = null;
			}
		}
		#endregion
    }
    #endregion
}
