/*
 * Builds the tagged-PDF structure for a rendered workbook: one section per sheet, all under a
 * single Workbook element. ValidateTag must set the sheet type and item count before a sheet's
 * first TagsInPage call, because TagsInPage reads them only when it creates the sheet's BazView.
 * Tags queued by TrimEnd and PageCancelled wait in one TBaseClass until the next TagsInPage call
 * applies them. After TryMove, the next page closes the sheet and records its id. TagsTeardown
 * closes any open sheet and emits the Workbook tag with all recorded ids.
 */
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Pdf;





namespace FlexCel.Render
{
	/// <summary>
	/// This exports an Excel file to tagged pdf with real information about the used roles.
	/// </summary>
	internal class EntityResolver: IPdfTagActions
	{
		private TBaseClass pendingTags;
		private BazView currentSheet;

		private int workbookId = -1;
		private int itemCount;
		private List<int> sheetIds = new List<int>();

		private bool sheetEnded;
		private bool tagOption;
		private TSheetType sheetType;

		public EntityResolver(bool aTagOption)
		{
		    tagOption = aTagOption;
		}

		#region IPdfTagActions Members

		public void TagsInPage(int page, IPdfPageTagger tagger)
		{
			if (workbookId <= 0) workbookId = tagger.GetObjectIds(1);
			if (currentSheet == null)
			{
				int sectionId = tagger.GetObjectIds(1);
				// This is ceiling division. With 10 items and FirstActions returning 4, the result
				// is 9/4+1 = 3 groups. With 0 items and a divisor of 1, it gives (-1)/1+1 = 0,
				// which the next line raises to 1.
				int groupCount = (itemCount - 1)/KeyUtil.FirstActions(tagOption) + 1;
				if (groupCount < 1) groupCount = 1;
				// Chart sheets get no group ids, and -1 marks that.
				int groupIds = sheetType == TSheetType.Chart ? -1 : tagger.GetObjectIds(groupCount);
				int itemIds = tagger.GetObjectIds(itemCount);

				currentSheet = new BazView(sectionId, groupIds, groupCount, itemIds, itemCount, tagOption, sheetType);
			}

			if (pendingTags != null)
			{
				pendingTags.SetParamProps(currentSheet, tagger);
				pendingTags = null;
			}

			if (sheetEnded)
			{
				currentSheet.TestUnique(workbookId, tagger);
				sheetIds.Add(currentSheet.OldState);
				currentSheet = null;
				sheetEnded = false;
			}
		}

		public void TagsTeardown(IPdfTeardownTagger tagger)
		{
			// A negative id means TagsInPage never ran, so there is no structure to write.
			if (workbookId < 0) return;
			if (currentSheet != null)
			{
				currentSheet.TestUnique(workbookId, tagger);
				sheetIds.Add(currentSheet.OldState);
			}
			tagger.AddStructTag(workbookId, -1, sheetIds, "Workbook", null);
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
		#endregion

		internal void TryMove()
		{
		    sheetEnded = true;
		}

		internal void ValidateTag(TSheetType aSheetType, int count)
		{
			itemCount = count;
			sheetType = aSheetType;
		}

		internal void TrimEnd(int index, string text, LevelsDialog info)
		{
			EnsurePendingTags();
			pendingTags.ShouldExecute(index, text, info);
		}

		private void EnsurePendingTags()
		{
			if (pendingTags == null) pendingTags = new TBaseClass();
		}

		internal void PageCancelled(int first, int second, int third)
		{
			EnsurePendingTags();
			pendingTags.ProcessEnum(first, second, third);
		}
	}
}
