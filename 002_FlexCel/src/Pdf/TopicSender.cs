using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Pdf;

#pragma warning disable 1591

namespace FlexCel.Pdf 
{
	internal class TopicSender: IPdfTagActions
	{
		CharLiteral builder;

		RtlPlugin chartData;
		int pageSize;

		bool couldBeBlank;
		readonly bool forXlsx;

		private TSheetType ntEl;

		readonly List<int> kids = new List<int>(); //kids in the workbook
		int nextObject = -1;

		public TopicSender(bool forXlsx)
		{
			this.forXlsx = forXlsx;
		}

		//This method is called before reading any tags, so we need to reserver our objects ids, so we can add this in any page up to the last page.
		public void TagsInPage(int pageNumber, IPdfPageTagger tagger)
		{
			// Reserves one id for the Workbook struct element on first use, before any page is
			// tagged.
			if (nextObject <= 0) nextObject = tagger.GetObjectIds(1);

			if (chartData == null)
			{
				int workbookId = tagger.GetObjectIds(1);

				// Ceiling division of pageSize by the per-page count. For example, 25 items at 10
				// per page gives 3, and the minimum is 1.
				int pageCount = Math.Max(1, (pageSize - 1)/TMultipleSubst.BuilderField(forXlsx) + 1);
				// Chart sheets get no kids-list object.
				int workbookKidsList = ntEl ==TSheetType.Chart?-1:tagger.GetObjectIds(pageCount);
				int textObject = tagger.GetObjectIds(pageSize);

				chartData = new RtlPlugin(workbookId, workbookKidsList, pageCount, textObject, pageSize, forXlsx, ntEl);
			}

			//if we havent added any extra page while reading tags...
			if (builder != null)
			{
				// Pending tags are flushed into the current sheet structure, then the builder is
				// cleared.
				builder.OnPaste(chartData, tagger);
				builder = null;
			}

			// After GetRoutes, the sheet structure is closed and added to the workbook kids. A new
			// one is made on the next page.
			if (couldBeBlank)
			{
				chartData.Properties(nextObject, tagger);
				kids.Add(chartData.JtRound);

				chartData = null;
				couldBeBlank = false;
			}
		}

		public void TagsTeardown(IPdfTeardownTagger main)
		{
			// nextObject stays -1 until a page is tagged, so no structure is written without one.
			if (nextObject < 0) return; //we didnt draw anything.

			//the first or last page might have been blank (no text)
			if (chartData != null)
			{
				chartData.Properties(nextObject, main);
				kids.Add(chartData.JtRound);
			}

			main.AddStructTag(nextObject, -1, kids, "Workbook", null);
		}

		public void DefineRoles(IPdfRoleTag roleTag)
		{
			roleTag.AddRole("Chart", "Figure");
			roleTag.AddRole("Chartsheet", "Sect");
			roleTag.AddRole("Diagram", "Figure");
			roleTag.AddRole("Dialogsheet", "Sect");
			roleTag.AddRole("Macrosheet", "Sect");
			roleTag.AddRole("TextBox", "Art");
			roleTag.AddRole("Workbook", "Document");
			roleTag.AddRole("Worksheet", "Sect"); 
			
		}

		internal void GetRoutes()
		{
			couldBeBlank = true;
		}

		internal void SetTest(TSheetType sheetType, int nextWorksheetsCount)
		{
			// The count is stored as pageSize and drives the number of object ids reserved in
			// TagsInPage.
			this.pageSize = nextWorksheetsCount;
			this.ntEl = sheetType;
		}

		internal void SetWithBuffer(int structalType, string tagType, PUTAttribute length)
		{
			MaybeInit();

			builder.Manage(structalType, tagType, length);
		}

		private void MaybeInit()
		{
			if (builder == null)
			{
				builder = new CharLiteral();
			}
		}

		internal void GetProxyType(int structuralType, int indexInType, int firstUniqueIDInA)
		{
			MaybeInit();

			builder.GetStructField(structuralType,indexInType,firstUniqueIDInA);
		}

    }
}
