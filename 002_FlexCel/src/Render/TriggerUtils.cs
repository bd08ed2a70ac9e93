/*
 * Produces the PDF structure tree for an exported workbook. Before each section starts, InsertMany
 * records its sheet type and row count. The first TagsInPage call after that reserves object ids
 * and builds an ErrorUtilities for the section. VisitSpan marks the section as finished, so the
 * next TagsInPage closes it under the document tag and records its id in kids1. TagsTeardown
 * closes any open section and writes the root Workbook tag over all the recorded children.
 */
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Render
{
    internal class TriggerUtils : IPdfTagActions
    {
        /// <summary>
        /// The structure of the section currently being tagged; null between sections.
        /// </summary>
        ErrorUtilities oStruct = null;

        private XmlFormatter? xmlRoles;

        private readonly List<int> kids1 = new List<int>();
        private int docTag = -1;


        private int rowCount;

        private bool beginSection;

        readonly private bool tagCharts;

        private TSheetType sheetType;

        public TriggerUtils(bool tagCharts)
        {
            this.tagCharts = tagCharts;
        }

        #region IPdfTagActions Members

        public void TagsInPage(int pageNo, IPdfPageTagger pdfTag)
        {
            // The document tag id is reserved once, on the first page, and shared by every
            // section.
            if (docTag <= 0) docTag = pdfTag.GetObjectIds(1);

            if (oStruct == null)
            {
                int colTag = pdfTag.GetObjectIds(1);
                // This is ceiling division that splits the rows into at most the returned number
                // of groups. Example: 10 rows and a divisor of 4 give 9/4+1 = 3 rows per group.
                int rowsPerGroup = (rowCount - 1) / TreeHelper.GetTagsFull(tagCharts) + 1;
                // Guards against zero rows: with a divisor of 1, (0-1)/1+1 gives 0.
                if (rowsPerGroup < 1) rowsPerGroup = 1;

                int rowsTag = sheetType == TSheetType.Chart? -1 : pdfTag.GetObjectIds(rowsPerGroup);
                int cellsTag = pdfTag.GetObjectIds(rowCount);

                oStruct = new ErrorUtilities(colTag, rowsTag, rowsPerGroup, cellsTag, rowCount, tagCharts, sheetType);

            }

            if (xmlRoles != null)
            {
                xmlRoles.OnNameChanged(oStruct, pdfTag);
                xmlRoles = null;
            }

            if (beginSection)
            {
                oStruct.TestSelect(docTag, pdfTag);
                kids1.Add(oStruct.ButtonAuto);
                oStruct = null;
                beginSection = false;
            }
        }


        public void TagsTeardown(IPdfTeardownTagger pdfTag)
        {
            // A negative docTag means no page was ever tagged, so no tree is written.
            if (docTag < 0) return;
            if (oStruct != null)
            {
                oStruct.TestSelect(docTag, pdfTag);
                kids1.Add(oStruct.ButtonAuto);
            }

            pdfTag.AddStructTag(docTag, -1, kids1, "Workbook", null);
        }


        /// <summary>
        /// Maps the custom tag names used here to standard PDF structure types.
        /// </summary>
        public void DefineRoles(IPdfRoleTag x)
        {
            x.AddRole("Chart", "Figure");
            x.AddRole("Chartsheet", "Sect");
            x.AddRole("Diagram", "Figure");
            x.AddRole("Dialogsheet", "Sect");
            x.AddRole("Macrosheet", "Sect");
            x.AddRole("TextBox", "Art");
            x.AddRole("Workbook", "Document");
            x.AddRole("Worksheet", "Sect");
        }

        #endregion

        internal void VisitSpan()
        {
            beginSection = true;
        }

        internal void InsertMany(TSheetType t, int rowCount)
        {
            this.rowCount = rowCount;
            sheetType = t;

        }

        internal void OnEmit(int numPages, string name, MockDbFactory? output)
        {
            EnsureXmlRoles();
            xmlRoles.FlushAll(numPages, name, output);
        }

        private void EnsureXmlRoles()
        {
            xmlRoles ??= new XmlFormatter();
        }

        internal void CreateDataDto(int k, int tagCount, int codeNumber)
        {
            EnsureXmlRoles();
            xmlRoles.Closed(k, tagCount, codeNumber);
        }


    }
}
