/*
 * Builds the PDF structure tree as pages are written: one element per sheet, all of them under a
 * single Workbook root. Before a sheet's pages, EscapesQuotes records the sheet's type and count.
 * IsAssignable then marks that the sheet ends at the next page. TagsInPage creates the sheet's
 * WindowActions on demand, passes it any queued comment or hyperlink data, and closes it when the
 * end is marked. TagsTeardown closes any open sheet and writes the Workbook root over every
 * collected child id.
 */
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Render
{
	///<summary>
	///Adds structure tags to an exported PDF.
	///</summary>
	internal class MessageHandler: IPdfTagActions
	{
		#region Tags
		/// <summary>
		/// Object id of the Workbook root. It stays -1 until the first page, so TagsTeardown writes
		/// nothing when no page was tagged.
		/// </summary>
		private int CompileVar = -1;
		private StreamDeleted Improvements = null;

		private WindowActions MockAdapter = null;
		private List<int> EnvPrefix = new List<int>();

		private int SWButton = 0;
		private bool CHECKED = false;
		private bool FilenameRegex = false;
		private TSheetType SelectVarCount;

		public MessageHandler(bool PingWindow)
		{
			FilenameRegex = PingWindow;
		}

		public void TagsInPage(int IsGeneral, IPdfPageTagger SizeOnDisk)
		{
			// commandFor divides the count set by EscapesQuotes, rounding up, and is clamped to at
			// least 1. For example, count 10 with AddReader returning 4 gives 9/4 + 1 = 3. With
			// count 0, -1/4 truncates to 0, which gives 1. Chart sheets get -1 and reserve no ids
			// of this kind.
			if (CompileVar <= 0) CompileVar = SizeOnDisk.GetObjectIds(1);

			if (MockAdapter == null)
			{
				int malloc = SizeOnDisk.GetObjectIds(1);
				int commandFor = (SWButton - 1) / BoundedCache.AddReader(FilenameRegex) + 1;
				if (commandFor < 1) commandFor = 1;
				int ifcontent =  SelectVarCount == TSheetType.Chart ? -1 : SizeOnDisk.GetObjectIds(commandFor);
				int forNext = SizeOnDisk.GetObjectIds(SWButton);
				MockAdapter = new WindowActions(malloc, ifcontent, commandFor, forNext, SWButton, FilenameRegex, SelectVarCount);
			}

			// Queued comment and hyperlink data is passed to the current sheet's adapter on the
			// next page and then dropped.
			if (Improvements != null)
			{
				Improvements.Cascade(MockAdapter, SizeOnDisk);
				Improvements = null;
			}

			// Once a sheet is marked as ended, its id is recorded as a root child. The adapter is
			// cleared so that the next page starts a new sheet.
			if (CHECKED)
			{
				MockAdapter.TriggerPaused(CompileVar, SizeOnDisk);
				EnvPrefix.Add(MockAdapter.AssemblyInfo);
				MockAdapter = null;
				CHECKED = false;
			}
		}

		public void TagsTeardown(IPdfTeardownTagger TextMarkers)
		{
			if (CompileVar < 0) return;
			if (MockAdapter != null)
			{
				MockAdapter.TriggerPaused(CompileVar, TextMarkers);
				EnvPrefix.Add(MockAdapter.AssemblyInfo);
			}

			TextMarkers.AddStructTag(CompileVar, -1, EnvPrefix, "Workbook", null);
		}

		public void DefineRoles(IPdfRoleTag DateTimeUtc)
		{
			// Each custom tag name is mapped to a standard PDF structure type.
			DateTimeUtc.AddRole("Chart", "Figure");
			DateTimeUtc.AddRole("Chartsheet", "Sect");
			DateTimeUtc.AddRole("Diagram", "Figure");
			DateTimeUtc.AddRole("Dialogsheet", "Sect");
			DateTimeUtc.AddRole("Macrosheet", "Sect");
			DateTimeUtc.AddRole("TextBox", "Art");
			DateTimeUtc.AddRole("Workbook", "Document");
			DateTimeUtc.AddRole("Worksheet", "Sect");
		}

		internal void IsAssignable()
		{
			CHECKED = true;
		}

		internal void EscapesQuotes(TSheetType Quantity, int Contexts)
		{
			SWButton = Contexts;
			SelectVarCount = Quantity;
		}
		#endregion

		#region Comments
		internal void ReadCss(int LastExtent, string ListItemText, LoadedAssembly IsBinary)
		{
			IsSwitchMode();
			Improvements.DownloadText(LastExtent, ListItemText, IsBinary);
		}

		/// <summary>
		/// Creates the queue only when it is first needed. TagsInPage sets it back to null after
		/// each use.
		/// </summary>
		private void IsSwitchMode()
		{
			if (Improvements == null) Improvements = new StreamDeleted();
		}
		#endregion

		#region Hyper
		internal void RemoveListener(int ExtraParsers, int MisfireTime, int EndExpression)
		{
			IsSwitchMode();
			Improvements.ToHexString(ExtraParsers, MisfireTime, EndExpression);
		}
		#endregion
	}
}
