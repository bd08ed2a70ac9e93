/*
 * Builds the PDF structure tree for a rendered workbook, one page at a time. ForwardChar3 must set
 * the page count and sheet type before a sheet's first page, because TagsInPage reads them when it
 * creates that sheet's Dependency. OnBeginOpen and OnPostHalt queue data in a SuperClass, which
 * the next page consumes. ReaderRead makes the following page close the current sheet, and
 * TagsTeardown closes the last sheet and adds the Workbook element over all of them.
 */
using System.Collections.Generic;
using FlexCel.Pdf;
using FlexCel.XlsAdapter;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class PackageService: IPdfTagActions
	{
		private SuperClass sc;
		private Dependency _PDFPage;
		private int PageCount;
		private List<int> nonTaggedElementIdAl = new List<int>();
		private int WbStructElementId = -1;
		private bool NextIsTag;
		private readonly bool CreateTagTypes;
		private TSheetType _SheetType;

		public PackageService(bool createTagTypes)
		{
			this.CreateTagTypes = createTagTypes;
		}

		#region IPdfTagActions Members

		public void TagsInPage(int PageNo, IPdfPageTagger TagRoot)
		{

			// The workbook element id is reserved on the first tagged page.
			if (WbStructElementId <= 0)
			{
				WbStructElementId = TagRoot.GetObjectIds(1);
			}

			if (_PDFPage == null)
			{
				int docElementId = TagRoot.GetObjectIds(1);
				// With 25 pages and a divisor of 10 this gives 24/10+1 = 3 ids. Zero pages give
				// 0+1 = 1, because C# integer division truncates toward zero.
				int nTags = ((PageCount - 1) / UShortConstant.BreakLease(CreateTagTypes) + 1); //The early pages may have more references as they tag headers and footers. This also leaves some extra IDs to complicated struct with no anchors
				if (nTags < 1) nTags = 1; //If not 1 data element will be duplicated. 

				// Chart sheets reserve no tag type ids and pass -1 instead.
				int tagTypeId = _SheetType == TSheetType.Chart ? -1 : TagRoot.GetObjectIds(nTags);
				int annotationsElementId = TagRoot.GetObjectIds(PageCount); //A lot of these will ne nothing.
				_PDFPage = new Dependency(docElementId, tagTypeId, nTags, annotationsElementId, PageCount, CreateTagTypes, _SheetType);
			}

			if (sc != null)
			{
				// Queued data goes to the current sheet once and is then dropped, so it is never
				// applied twice.
				sc.OnInit(_PDFPage, TagRoot);
				sc = null;
			}

			if (NextIsTag)
			{
				// Writes the finished sheet under the workbook element and records its id as a
				// child. Clearing _PDFPage makes the next page start a new sheet.
				_PDFPage.GetRegisters(WbStructElementId, TagRoot);
				nonTaggedElementIdAl.Add(_PDFPage.ProxyFactory);
				_PDFPage = null;
				NextIsTag = false;
			}
		}

		public void TagsTeardown(IPdfTeardownTagger teardown)
		{
			// No page was ever tagged, so no structure is written.
			if (WbStructElementId < 0) return;

			if (_PDFPage != null)
			{
				_PDFPage.GetRegisters(WbStructElementId, teardown);
				nonTaggedElementIdAl.Add(_PDFPage.ProxyFactory);
			}

			teardown.AddStructTag(WbStructElementId, -1, nonTaggedElementIdAl, "Workbook", null);
		}

		public void DefineRoles(IPdfRoleTag roleMap)
		{
			// Maps each custom element name to a standard PDF structure type.
			roleMap.AddRole("Chart", "Figure");
			roleMap.AddRole("Chartsheet", "Sect");
			roleMap.AddRole("Diagram", "Figure");
			roleMap.AddRole("Dialogsheet", "Sect");
			roleMap.AddRole("Macrosheet", "Sect");
			roleMap.AddRole("TextBox", "Art");
			roleMap.AddRole("Workbook", "Document");
			roleMap.AddRole("Worksheet", "Sect");
		}

		#endregion

		internal void ReaderRead()
		{
			NextIsTag = true;
		}

				internal void ForwardChar3(TSheetType TypeWithOptions, int Count2)
		{
			PageCount = Count2;
			_SheetType = TypeWithOptions;
		}

		internal void OnBeginOpen(int MediaId, string Pid, TPlacedGlyphs Score)
		{
			ClearLog();
			sc.TestAddSet(MediaId, Pid, Score);
		}

		private void ClearLog()
		{
			if (sc == null) sc = new SuperClass();
		}

		internal void OnPostHalt(int NoOfCells, int UserType, int Count3)
		{
			ClearLog();
			sc.ClassInit(NoOfCells, UserType, Count3);
		}

	}
}
