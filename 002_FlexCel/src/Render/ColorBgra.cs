/*
 * Builds the PDF structure tree for a rendered workbook as an IPdfTagActions handler. Callers
 * queue content with FilterMaxStack or ClearBundles, and that content collects in one pending
 * StatsStorage. Each TagsInPage call moves the pending content into the current AppRoutes, which
 * it first creates if needed from the sheet type and count last set by ResetDbType. RegisterVar
 * marks that AppRoutes as finished, so the next TagsInPage adds its id to InputBus and drops it.
 * TagsTeardown then closes any AppRoutes still open and writes the root Workbook tag over all the
 * collected ids.
 */
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Render
{
    internal class ColorBgra : IPdfTagActions
    {
        /// <summary>
        /// Root Workbook object id. It is -1 until the first page reserves it, and TagsTeardown
        /// writes nothing while it is still negative.
        /// </summary>
        private int Connecting = -1;
        private StatsStorage CurrentSection;
        /// <summary>
        /// ComErrorMask ids of finished AppRoutes objects, in the order they finished; they become
        /// the children of the Workbook tag.
        /// </summary>
        private List<int> InputBus = new List<int>();
        private AppRoutes LerpColors;
        private int Handled;
        private bool OverrideOnly;
        private bool Servers;
        private TSheetType ParsedFiles;

        public ColorBgra(bool GenderEncoder)
        {
            Servers = GenderEncoder;
        }

        public void TagsInPage(int TokenEndpoint, IPdfPageTagger FloatGlobalId)
        {
            if (Connecting <= 0)
            {
                Connecting = FloatGlobalId.GetObjectIds(1);
            }

            if (LerpColors == null)
            {
                int massimi = FloatGlobalId.GetObjectIds(1);
                // One id per group of ResolveLayout(Servers) items, rounded up. With a divisor of
                // 1 and Handled 0, (0 - 1) / 1 + 1 gives 0, and the next line lifts that to 1.
                int sarea = (Handled - 1) / XrdElement.ResolveLayout(Servers) + 1;
                if (sarea < 1) { sarea = 1; }
                // Chart sheets reserve no ids for these groups and pass -1 instead.
                int smcid = ParsedFiles == TSheetType.Chart ? -1 : FloatGlobalId.GetObjectIds(sarea);
                int sobjid = FloatGlobalId.GetObjectIds(Handled);

                LerpColors = new AppRoutes(
                    massimi,
                    smcid,
                    sarea,
                    sobjid,
                    Handled,
                    Servers,
                    ParsedFiles);
            }

            // Pending content is handed over before the RegisterVar close below, so it still lands
            // in the AppRoutes being closed.
            if (CurrentSection != null)
            {
                CurrentSection.MapWithRemap2(LerpColors, FloatGlobalId);
                CurrentSection = null;
            }

            if (OverrideOnly)
            {
                LerpColors.DrawPolygonal(Connecting, FloatGlobalId);
                InputBus.Add(LerpColors.ComErrorMask);
                LerpColors = null;
				OverrideOnly = false;
			}
        }

        public void TagsTeardown(IPdfTeardownTagger TypeHandle)
        {
            if (Connecting < 0)
				return;

			if (LerpColors != null)
            {
                LerpColors.DrawPolygonal(Connecting, TypeHandle);
                InputBus.Add(LerpColors.ComErrorMask);
            }

            // InputBus must hold every finished id at this point, which is why the still-open
            // AppRoutes is closed first.
            TypeHandle.AddStructTag(Connecting, -1, InputBus, "Workbook", null);
        }

        /// <summary>
        /// Maps the custom structure types used here onto standard PDF roles, such as Workbook to
        /// Document and the sheet types to Sect.
        /// </summary>
        public void DefineRoles(IPdfRoleTag GlobalReadLock)
        {
            GlobalReadLock.AddRole("Chart", "Figure");
            GlobalReadLock.AddRole("Chartsheet", "Sect");
            GlobalReadLock.AddRole("Diagram", "Figure");
            GlobalReadLock.AddRole("Dialogsheet", "Sect");
            GlobalReadLock.AddRole("Macrosheet", "Sect");
            GlobalReadLock.AddRole("TextBox", "Art");
            GlobalReadLock.AddRole("Workbook", "Document");
            GlobalReadLock.AddRole("Worksheet", "Sect");
        }

        internal void RegisterVar()
        {
            OverrideOnly = true;
        }

        /// <summary>
        /// Only the next AppRoutes built by TagsInPage uses these values; one that is already open
        /// keeps its own.
        /// </summary>
        internal void ResetDbType(TSheetType JobDataMap, int TheCookie)
        {
            Handled = TheCookie;
            ParsedFiles = JobDataMap;
        }

        internal void FilterMaxStack(int LastExtent, string IsRendering, HttpFile IsWrapper)
        {
            IsNextToMargin();
            CurrentSection.AddAssembly(LastExtent, IsRendering, IsWrapper);
        }

        private void IsNextToMargin()
        {
            if (CurrentSection == null) CurrentSection = new StatsStorage();
        }

        internal void ClearBundles(int DataPath, int ProjectItems, int IsTopLevel)
        {
            IsNextToMargin();
            CurrentSection.HandleDragOver(DataPath, ProjectItems, IsTopLevel);
        }
    }
}
