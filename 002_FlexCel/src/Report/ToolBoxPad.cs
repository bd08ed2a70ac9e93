/*
 * Report value that stands for the content of another cell. UseIfValid takes a cell reference that
 * may carry a sheet prefix and reads that cell. It parses the value into a value object and wraps
 * it. Evaluation and AsNormal both defer to that wrapped object. SetterBinder.Liquid counts the
 * nesting of these lookups so that reference cycles raise a circular-reference error.
 */
using System;


using FlexCel.Core;

namespace FlexCel.Report
{
	internal class ToolBoxPad : ReadIndexStats
	{
		private readonly TOneCellValue Aggregates;

		internal ToolBoxPad(string DateProperty, TOneCellValue IsSecure, TOneCellValue NewImageHeight, int ResourceFiles):
			base(DateProperty, TValueType.Equal, ResourceFiles)
		{
			Aggregates = NewImageHeight;
		}

		internal static ToolBoxPad UseIfValid(ExcelFile ShowMinimized, SetterBinder StartTimeUtc, int OutputType, PullOperation ConventionPack, FlexCelReport DependencyType, string CancelRoute, TOneCellValue EntityType, TRichString Address1, int Member1)
		{
			string Source = Address1.ToString();
			// Saved so that the finally block restores the active sheet even when parsing or
			// reading the cell throws.
			int OldSheet = ShowMinimized.ActiveSheet;

			try
			{
				//if we have an external reference, change active sheet.
				string ErrorValue = TFormulaMessages.TokenString(TFormulaToken.fmExternalRef);
				// Ordinal search for the first external-reference token. The text before it
				// selects the sheet, and the single character at that position is skipped.
				int InitialExtRefPos = Source.IndexOf(ErrorValue, StringComparison.Ordinal);
				if (InitialExtRefPos >= 0)
				{
					ShowMinimized.ActiveSheetByName = Source.Substring(0, InitialExtRefPos);
					Source = Source.Substring(InitialExtRefPos + 1);
				}

				//Parse value (we might have a different ActiveSheet)
				TCellAddress adr = new TCellAddress(Source);
				// The depth rises before the nested parse and is lowered after it. Going past
				// ExpressionRecursionLimit throws and names the sheet and cell.
				StartTimeUtc.Liquid++;
				if (StartTimeUtc.Liquid > DependencyType.ExpressionRecursionLimit)
				{
					string nm = ShowMinimized.SheetName.ToUpperInvariant() + ErrorValue + adr.CellRef;
					FlxMessages.ThrowException(FlxErr.ErrCircularReference, nm);
				}
				ToolBoxPad Lowventure = new ToolBoxPad(CancelRoute, EntityType, RecType.GetInterceptor(ShowMinimized.GetCellValue(adr.Row, adr.Col), ShowMinimized, StartTimeUtc, OutputType, ConventionPack, DependencyType), Member1);
				StartTimeUtc.Liquid--;
				return Lowventure;
			}
			finally {ShowMinimized.ActiveSheet = OldSheet;}
		}


		protected override void Dispose(bool Fulltrack)
		{
			try
			{
				if (Fulltrack && Aggregates != null)
				{
					Aggregates.Dispose();
				}
			}
			finally
			{
				base.Dispose(Fulltrack);
			}
		}

		protected override void ReadXmlString(int Placement, int RemoveAccessor, int Schema, int ObjectCount, UpdateHelper ObjectsToParse)
		{
			ObjectsToParse.NodeFactory = LockSlim;
			Aggregates.AndTest(Placement, RemoveAccessor, Schema, ObjectCount, ObjectsToParse);
		}

        /// <summary>
        /// Always returns the wrapped value, whatever position or context is passed.
        /// </summary>
        internal override TOneCellValue AsNormal(int ContainerName, int JobGroup, int FailCounter, int QualifiedName, ProcessEntry32 CallZone, int StartsWithAny)
		{
			return Aggregates;
		}

	}
}
