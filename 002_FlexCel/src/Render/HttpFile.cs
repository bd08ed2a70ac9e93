/*
 * Builds PDF structure tags for the sheets of a workbook. SizeAllocate must set the sheet type and
 * cell count before the sheet's first TagsInPage, because that call builds a JsonLists from them
 * and reserves object ids. Items queued by NoColoringTest and ApiVersion collect in a UserInfo,
 * which the next TagsInPage hands to the current sheet. After SetLastEpoch, the next TagsInPage
 * closes the sheet and records its id. TagsTeardown closes any sheet still open and writes the
 * Workbook tag over all recorded ids.
 */
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Render
{
    /// <summary>
    /// Renders the structure for a sheet (chart, worksheet, diagram) when generating accesible pdf.
    /// </summary>
    internal class HttpFile : IPdfTagActions
    {
        /// <summary>
        /// Id of the Workbook tag; it stays -1 until the first page is tagged.
        /// </summary>
        int HasAggregate = -1;
        /// <summary>
        /// Ids of closed sheets, in closing order; these become the Workbook tag's children.
        /// </summary>
        private List<int> OPERATOR = new List<int>();


        private UserInfo Aspect34;
        private JsonLists LoadString;

        private int ServerProxy;
        private bool OpenListType;
        private bool ItemsSource;
        private TSheetType SourceSpanVar;

        /// <summary>
        /// The flag is forwarded to FoldingMargin.FillFromStatic and to JsonLists.
        /// </summary>
        public HttpFile(bool NewReference)
        {
            ItemsSource = NewReference;
        }

        #region IPdfTagActions Members

        public void TagsInPage(int ConnectionType, IPdfPageTagger BindingCreator)
        {
            if (HasAggregate <= 0)
            {
                HasAggregate = BindingCreator.GetObjectIds(1);
            }

            if (LoadString == null)
            {
                int RDim = BindingCreator.GetObjectIds(1);
                // Ceiling division of the cell count. With a divisor of 10, 25 cells give 24/10+1
                // = 3 rows. With 0 cells and a divisor of 1 the result is 0, which the next line
                // raises to 1.
                int rowCount = (ServerProxy - 1) / FoldingMargin.FillFromStatic(ItemsSource) + 1;
                if (rowCount < 1) rowCount = 1;
                //Chartsheets have no columns.
                int ePCol = SourceSpanVar == TSheetType.Chart ? -1 : BindingCreator.GetObjectIds(rowCount);
                int cellCount = BindingCreator.GetObjectIds(ServerProxy);

                LoadString = new JsonLists(RDim, ePCol, rowCount, cellCount, ServerProxy, ItemsSource, SourceSpanVar);
            }

            if (Aspect34 != null)
            {
                Aspect34.Test3655Case4(LoadString, BindingCreator);
                // Pending items are handed over once, then dropped so the next page starts a fresh
                // queue.
                Aspect34 = null;
            }

            if (OpenListType)
            {
                LoadString.GetStaticType(HasAggregate, BindingCreator);
                OPERATOR.Add(LoadString.FreeText);
                // Clearing this makes the next page reserve new ids for the next sheet.
                LoadString = null;
                OpenListType = false;
            }
        }

        public void TagsTeardown(IPdfTeardownTagger LineContent)
        {
            // If no page was ever tagged, no workbook id exists and nothing is written.
            if (HasAggregate < 0) return;

            if (LoadString != null)
            {
                LoadString.GetStaticType(HasAggregate, LineContent);
                OPERATOR.Add(LoadString.FreeText);
            }

            LineContent.AddStructTag(HasAggregate, -1, OPERATOR, "Workbook", null);
        }

        #endregion

        public void DefineRoles(IPdfRoleTag IsNested)
        {
            IsNested.AddRole("Chart", "Figure");
            IsNested.AddRole("Chartsheet", "Sect");
            IsNested.AddRole("Diagram", "Figure");
            IsNested.AddRole("Dialogsheet", "Sect");
            IsNested.AddRole("Macrosheet", "Sect");
            IsNested.AddRole("TextBox", "Art");
            IsNested.AddRole("Workbook", "Document");
            IsNested.AddRole("Worksheet", "Sect");
        }

        internal void SetLastEpoch()
        {
            OpenListType = true;
        }

        internal void SizeAllocate(TSheetType InnerSelector, int IsDirty)
        {
            ServerProxy = IsDirty;
            SourceSpanVar = InnerSelector;
        }

        internal void NoColoringTest(int IsSilhouette, string NumberMoved, SystemSettings AgeSpecified)
        {
            EchoTableEntry();
            Aspect34.EmitCode(IsSilhouette, NumberMoved, AgeSpecified);
        }

        /// <summary>
        /// Creates the pending queue on demand so that several calls between pages add to the same
        /// UserInfo.
        /// </summary>
        private void EchoTableEntry()
        {
            if (Aspect34 == null)
            {
                Aspect34 = new UserInfo();
            }
        }

        internal void ApiVersion(int IsReuseSlot, int IsReference, int OptionName)
        {
            EchoTableEntry();
            Aspect34.GetBody(IsReuseSlot, IsReference, OptionName);
        }
    }
}
