/*
 * Builds the PDF structure tree for a workbook: each sheet gets a DiagObject whose id joins the
 * kids of one Workbook root element written at teardown. Callers set a sheet's type and item count
 * with OutputJson before its first TagsInPage, hand over content through ToBigDecimal or
 * BreakLeaseImpl, and call GetQuery to mark the sheet finished; the next TagsInPage closes it.
 */
using FlexCel.Core;
using System.Collections.Generic;
using FlexCel.Pdf;

namespace FlexCel.Render
{
	internal class SimpleService: IPdfTagActions
	{
	
		/// <summary>
		/// Object id of the Workbook root; -1 means none allocated yet, and teardown writes nothing
		/// in that case.
		/// </summary>
		private int Endregion = -1;
            /// <summary>
            /// Pending content, created on demand and flushed into the current sheet at the next
            /// TagsInPage.
            /// </summary>
            private CV_ptrmode UnitTests;
            private DiagObject IsInitialized;
            private int TargetsByLevel;
            /// <summary>
            /// Ids of closed sheet elements, which become the kids of the root.
            /// </summary>
            private List<int> DetailKey = new List<int>();
            private bool AlreadyUsed;
            private bool Edited;
            private TSheetType Finished;

            public SimpleService(bool ReservationId)
            {
                this.Edited = ReservationId;
            }


            public void TagsInPage(int BindingMode, IPdfPageTagger FavoriteFlavor)
            {
                if (this.Endregion <= 0)
                {
                    this.Endregion = FavoriteFlavor.GetObjectIds(1);
                }

                if (this.IsInitialized == null)
                {
                    int firstId = FavoriteFlavor.GetObjectIds(1);
                    // Pages of items, rounded up: with 25 items and FindBlob returning 10, (24 /
                    // 10) + 1 = 3; with 0 items, -1 / 10 truncates to 0, giving 1.
                    int pageCount = (this.TargetsByLevel - 1) / FlexCel.Pdf.HttpResponse.FindBlob(this.Edited) + 1;
                    if (pageCount < 1)
                    {
                        pageCount = 1;
                    }
                    // Chart sheets get no page-level ids.
                    int pagesId = (this.Finished == TSheetType.Chart) ? -1 : FavoriteFlavor.GetObjectIds(pageCount);
                    int itemsId = FavoriteFlavor.GetObjectIds(this.TargetsByLevel);
                    this.IsInitialized = new DiagObject(firstId, pagesId, pageCount, itemsId, this.TargetsByLevel, this.Edited, this.Finished);
                }
                if (this.UnitTests != null)
                {
                    this.UnitTests.GetPEKind(this.IsInitialized, FavoriteFlavor);
                    this.UnitTests = null;
                }
                // Closing runs after the flush above, so content handed over before GetQuery lands
                // in the sheet being closed.
                if (this.AlreadyUsed)
                {
                    this.IsInitialized.CheckIdle(this.Endregion, FavoriteFlavor);
                    this.DetailKey.Add(this.IsInitialized.BlendColor);
                    this.IsInitialized = null;
                    this.AlreadyUsed = false;
                }
            }

            public void TagsTeardown(IPdfTeardownTagger DoubleNull)
            {
                if (this.Endregion >= 0)
                {
                    // A sheet still open at the end is closed here, since no later TagsInPage will
                    // do it.
                    if (this.IsInitialized != null)
                    {
                        this.IsInitialized.CheckIdle(this.Endregion, DoubleNull);
                        this.DetailKey.Add(this.IsInitialized.BlendColor);
                    }
                    DoubleNull.AddStructTag(this.Endregion, -1, this.DetailKey, "Workbook", null);
                }
            }

            /// <summary>
            /// Maps the custom element names used here to standard PDF structure types.
            /// </summary>
            public void DefineRoles(IPdfRoleTag Branch)
            {
                Branch.AddRole("Chart", "Figure");
                Branch.AddRole("Chartsheet", "Sect");
                Branch.AddRole("Diagram", "Figure");
                Branch.AddRole("Dialogsheet", "Sect");
                Branch.AddRole("Macrosheet", "Sect");
                Branch.AddRole("TextBox", "Art");
                Branch.AddRole("Workbook", "Document");
                Branch.AddRole("Worksheet", "Sect");
            }

            internal void GetQuery()
            {
                this.AlreadyUsed = true;
            }

            internal void OutputJson(TSheetType LiteralValue, int IsEmpty)
            {
                this.TargetsByLevel = IsEmpty;
                this.Finished = LiteralValue;
            }



            internal void ToBigDecimal(int OhlohUser, string OpCounters, ParentModel SpaceAsPlus)
            {
                this.CreateMainMenu();
                this.UnitTests.EmitToVariable(OhlohUser, OpCounters, SpaceAsPlus);
            }

            private void CreateMainMenu()
            {
                if (this.UnitTests == null)
                {
                    this.UnitTests = new CV_ptrmode();
                }
            }



            internal void BreakLeaseImpl(int ItemChanging, int AppSecret, int NestedTypes)
            {
                this.CreateMainMenu();
                this.UnitTests.SetContext(ItemChanging, AppSecret, NestedTypes);
            }
	}
}
