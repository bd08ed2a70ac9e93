/*
 * Builds the PDF tag tree for a workbook: a Workbook element whose children are one element per
 * sheet, each reserving object ids for its pages and objects. TriggersPaused sets the sheet type
 * and object count, PushNS and GetRegister gather items into a pending LookupGroup, and VaryBy
 * marks the sheet as done. Each TagsInPage call creates the sheet container if needed, flushes
 * pending items into it and closes it when marked. TagsTeardown closes any open sheet and writes
 * the Workbook element over the collected sheet ids.
 */
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Render
{
	#region SlotSym32
    internal class SlotSym32: IPdfTagActions
    {
        readonly bool startMode;
        LookupGroup TmpContainer;
        MySqlDialect ContainerContents;
        int ObjectCount;
        int WorkbookStructId = -1;
        bool SheetFinished;
        TSheetType TargetType;

        readonly List<int> SheetStructIds = new List<int>();

        public SlotSym32(bool startMode)
        {
            this.startMode = startMode;
        }

        public void TagsInPage(int page, IPdfPageTagger tg)
        {
            if (WorkbookStructId <= 0)
            {
                // Reserved once, on the first page, so every sheet element is attached to the same
                // parent.
                WorkbookStructId = tg.GetObjectIds(1);
            }

            if (ContainerContents == null)
            {
                int sheetId = tg.GetObjectIds(1);
                // Integer division rounds the group count up: 25 objects with a divisor of 10
                // gives 24 / 10 + 1 = 3, and 0 objects gives -1 / 10 = 0, plus 1.
                int groupCount = (ObjectCount - 1) / SafeMode.GetNewOffset(startMode) + 1;
                if (groupCount < 1) groupCount = 1;
                // Chart sheets reserve no page ids and pass -1 instead.
                int pagesId = TargetType == TSheetType.Chart ? -1 : tg.GetObjectIds(groupCount);
                int objectsId = tg.GetObjectIds(ObjectCount);

                ContainerContents = new MySqlDialect(sheetId, pagesId, groupCount, objectsId, ObjectCount, startMode, TargetType);
            }

            if (TmpContainer != null)
            {
                TmpContainer.MixedMethod(ContainerContents, tg); 
                // Cleared so the same items are not added again on the next page.
                TmpContainer = null;
            }

            if (SheetFinished)
            {
				ContainerContents.BlobEquals(WorkbookStructId, tg);
				SheetStructIds.Add(ContainerContents.OrderByClause);
                ContainerContents = null;
                SheetFinished = false;
            }
        }

        public void TagsTeardown(IPdfTeardownTagger tg)
        {
            // If no page was ever tagged, no Workbook element is written.
            if (WorkbookStructId < 0) return;
            if (ContainerContents != null)
            {
				ContainerContents.BlobEquals(WorkbookStructId, tg);
				SheetStructIds.Add(ContainerContents.OrderByClause);
            }

            tg.AddStructTag(WorkbookStructId, -1, SheetStructIds, "Workbook", null);
        }

        /// <summary>
        /// Maps the custom tag names used here to standard PDF structure types.
        /// </summary>
        public void DefineRoles(IPdfRoleTag roles)
        {
            roles.AddRole("Chart", "Figure");
            roles.AddRole("Chartsheet", "Sect");
            roles.AddRole("Diagram", "Figure");
            roles.AddRole("Dialogsheet", "Sect");
            roles.AddRole("Macrosheet", "Sect");
            roles.AddRole("TextBox", "Art");
            roles.AddRole("Workbook", "Document");
            roles.AddRole("Worksheet", "Sect");
        }

        internal void VaryBy()
        {
            SheetFinished = true;
        }

        internal void TriggersPaused(TSheetType sheetType, int objectCount)
        {
            ObjectCount = objectCount;
            this.TargetType = sheetType;
        }

        internal void PushNS(int objectId, string text, InsideBehavior behavior)
        {
            EnsureTmpContainer();
            TmpContainer.HandleResize(objectId, text, behavior);
        }

        private void EnsureTmpContainer()
        {
            if (TmpContainer == null) TmpContainer = new LookupGroup();
        }

        internal void GetRegister(int xfIndex, int firstId, int secondId)
        {
            EnsureTmpContainer();
            TmpContainer.ParseBytes(xfIndex, firstId, secondId);
        }

    }
	#endregion
}
