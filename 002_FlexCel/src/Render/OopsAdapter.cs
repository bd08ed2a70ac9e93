/*
 * Builds the PDF structure tree for the exported sheets: one root "Workbook" tag, one tag per
 * sheet, and group and item tags under each sheet. Callers set the sheet type and item count with
 * DoMouseDown, queue content through EndingDailyAt and GetDirectory, and mark the sheet done with
 * SetPosition. TagsInPage then reserves object ids, flushes the queued content into the current
 * sheet tag and, once the sheet is done, writes that tag under the root. TagsTeardown writes any
 * sheet still open and then the root.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Render
{
    /// <summary>
    /// Creates the structure tags of the PDF file for the sheets being exported.
    /// </summary>
    internal class OopsAdapter: IPdfTagActions
    {
        private NullAstNode PendingContent;
        private FirstClass CurrentSheetTag;
        private int ItemCount;
        private bool SheetFinished;
        private readonly List<int> SheetTagIds = new List<int>();
        private int RootId = -1;
        private readonly bool TagFlag;
        private TSheetType SheetType;

        public OopsAdapter(bool Flag)
        {
            TagFlag = Flag;
        }


        #region IPdfTagActions Members

        public void TagsInPage(int Page, IPdfPageTagger Tagger)
        {
            // RootId starts at -1, so the root id is reserved on the first tagged page and kept
            // for the rest of the export.
            if (RootId <= 0) RootId = Tagger.GetObjectIds(1);
            if (CurrentSheetTag == null)
            {
                int SheetId = Tagger.GetObjectIds(1);

                // Items are split into groups of the size FakeRoute.AddFormField returns; if it
                // returns 10, 25 items give 24/10+1 = 3 groups, and 0 items give -1/10+1 = 1
                // group.
                int GroupCount = checked((ItemCount - 1) / FakeRoute.AddFormField(TagFlag) + 1);
                if (GroupCount < 1) GroupCount = 1;
                // Chart sheets reserve no group ids and pass -1 instead.
                int GroupIds = SheetType == TSheetType.Chart ? -1 : Tagger.GetObjectIds(GroupCount);
                int ItemIds = Tagger.GetObjectIds(ItemCount);
                CurrentSheetTag = new FirstClass(SheetId, GroupIds, GroupCount, ItemIds, ItemCount, TagFlag, SheetType);
            }
            if (PendingContent != null)
            {
                PendingContent.Ancestors(CurrentSheetTag, Tagger);
                PendingContent = null;
            }
            if (SheetFinished)
            {
                CurrentSheetTag.WriteRVA(RootId, Tagger);
                SheetTagIds.Add(CurrentSheetTag.RpElement);
                CurrentSheetTag = null;
                SheetFinished = false;
            }
        }

        public void TagsTeardown(IPdfTeardownTagger Tagger)
        {
            // No page was ever tagged, so no root id was reserved and nothing is written.
            if (RootId < 0) return;
            if (CurrentSheetTag != null)
            {
                CurrentSheetTag.WriteRVA(RootId, Tagger);
                SheetTagIds.Add(CurrentSheetTag.RpElement);
            }
            // A parent of -1 puts Workbook at the top of the tree, holding every sheet tag id
            // collected so far.
            Tagger.AddStructTag(RootId, -1, SheetTagIds, "Workbook", null);
        }

        public void DefineRoles(IPdfRoleTag RoleTag)
        {
            // Maps the custom tag names to standard PDF structure types so readers can interpret
            // them.
            RoleTag.AddRole("Chart", "Figure");
            RoleTag.AddRole("Chartsheet", "Sect");
            RoleTag.AddRole("Diagram", "Figure");
            RoleTag.AddRole("Dialogsheet", "Sect");
            RoleTag.AddRole("Macrosheet", "Sect");
            RoleTag.AddRole("TextBox", "Art");
            RoleTag.AddRole("Workbook", "Document");
            RoleTag.AddRole("Worksheet", "Sect");
        }

        #endregion

        internal void SetPosition()
        {
            SheetFinished = true;
        }
    
        internal void DoMouseDown(TSheetType NewSheetType, int Count)
        {
            ItemCount = Count;
            SheetType = NewSheetType;
        }

        internal void EndingDailyAt(int Id, string Text, ActionManager Action)
        {
            EnsurePendingContent();
            PendingContent.ParseAsset(Id, Text, Action);
        }

        private void EnsurePendingContent()
        {
            if (PendingContent == null) PendingContent = new NullAstNode();
        }

        internal void GetDirectory(int First, int Second, int Third)
        {
            EnsurePendingContent();
            PendingContent.CreateForIL(First, Second, Third);
        }
    }

}
