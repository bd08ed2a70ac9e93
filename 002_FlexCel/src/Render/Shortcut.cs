/*
 * Builds the PDF structure tree for a workbook: per sheet, a TArcToBezier reserves ids on the
 * first page after HasMoreData, takes entries queued through Minimum or ElementSizeOf, and is
 * closed on the page after UpdateTrigger, with its ids collected under one Workbook tag written at
 * teardown.
 */
using System.Collections.Generic;

using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Render
{
	internal class Shortcut : IPdfTagActions
	{
		public Shortcut(bool WriteLineImpl)
		{
			this.CompileVar = WriteLineImpl;
		}

		public void TagsInPage(int Property3, IPdfPageTagger FrameIndex)
		{
			// The root Workbook id is reserved once, on the first tagged page; -1 means none yet.
			if (this.BehaviorIds <= 0)
			{
				this.BehaviorIds = FrameIndex.GetObjectIds(1);
			}
			if (this.Locale == null)
			{
				int sheetId = FrameIndex.GetObjectIds(1);
				// Items are split into groups of Recalculate(CompileVar), rounding up: 10 items in
				// groups of 4 give 9/4+1 = 3; zero items with a group size of 1 give 0, hence the
				// floor of 1.
				int groupCount = (this.DocA1 - 1) / NameModel.Recalculate(this.CompileVar) + 1;
				if (groupCount < 1)
				{
					groupCount = 1;
				}
				// Chart sheets reserve no group ids and pass -1.
				int groupIds = (this.CommitCountCmd == TSheetType.Chart) ? -1 : FrameIndex.GetObjectIds(groupCount);
				int itemIds = FrameIndex.GetObjectIds(this.DocA1);
				this.Locale = new TArcToBezier(sheetId, groupIds, groupCount, itemIds, this.DocA1, this.CompileVar, this.CommitCountCmd);
			}
			if (this.Class != null)
			{
				this.Class.AddWhitespace(this.Locale, FrameIndex);
				this.Class = null;
			}
			// Closing waits for the page after UpdateTrigger, so the entries queued above are
			// attached first.
			if (this.IsDateTime)
			{
				this.Locale.CaptureCookies(this.BehaviorIds, FrameIndex);
				this.TopLeftOffset.Add(this.Locale.ScriptPacks);
				this.Locale = null;
				this.IsDateTime = false;
			}
		}

		public void TagsTeardown(IPdfTeardownTagger StoreColor)
		{
			// No page was tagged, so no Workbook tag is written.
			if (this.BehaviorIds < 0)
			{
				return;
			}
			// A sheet still open at teardown is closed here so that its ids join the Workbook
			// children.
			if (this.Locale != null)
			{
				this.Locale.CaptureCookies(this.BehaviorIds, StoreColor);
				this.TopLeftOffset.Add(this.Locale.ScriptPacks);
			}
			StoreColor.AddStructTag(this.BehaviorIds, -1, this.TopLeftOffset, "Workbook", null);
		}

		public void DefineRoles(IPdfRoleTag MergePolicy)
		{
			MergePolicy.AddRole("Chart", "Figure");
			MergePolicy.AddRole("Chartsheet", "Sect");
			MergePolicy.AddRole("Diagram", "Figure");
			MergePolicy.AddRole("Dialogsheet", "Sect");
			MergePolicy.AddRole("Macrosheet", "Sect");
			MergePolicy.AddRole("TextBox", "Art");
			MergePolicy.AddRole("Workbook", "Document");
			MergePolicy.AddRole("Worksheet", "Sect");
		}

		internal void UpdateTrigger()
		{
			this.IsDateTime = true;
		}

		internal void HasMoreData(TSheetType CaseLabels, int AuthorizeLabel)
		{
			this.DocA1 = AuthorizeLabel;
			this.CommitCountCmd = CaseLabels;
		}

		internal void Minimum(int GroupKeyword, string IsAuthorized, FakeLogger LogOnProvider)
		{
			this.BeginLoadState();
			this.Class.EmptyToNull(GroupKeyword, IsAuthorized, LogOnProvider);
		}

		private void BeginLoadState()
		{
			// Created on first use and cleared once TagsInPage hands it the sheet builder.
			if (this.Class == null)
			{
				this.Class = new NoopConsumer();
			}
		}

		internal void ElementSizeOf(int AreChanged, int ToFormat, int UserFlags)
		{
			this.BeginLoadState();
			this.Class.ForbiddenIfNot(AreChanged, ToFormat, UserFlags);
		}

		private NoopConsumer Class;

		private TArcToBezier Locale;

		private int BehaviorIds = -1;

		private readonly List<int> TopLeftOffset = new List<int>();

		private int DocA1;

		private bool IsDateTime;

		private readonly bool CompileVar;

		private TSheetType CommitCountCmd;
	}
}
