/*
 * Column-width tag that applies the mode parsed by GtkExtensions to the output column. When
 * Precedence.Coarseness is set, ToSubdomain shows or hides the column, marks it for autofit with
 * the parsed adjustments and limits, or sets a fixed width. It then always calls the base.
 */
using System;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Report

{
    [Serializable]

    internal class MongoQuery : GtkExtensions
    {
        #region Sections Constructors
        internal MongoQuery(string Serializer, TOneCellValue DefaultWidth, TRichString[] IsInDesignTool)
            : base(Serializer, DefaultWidth, TValueType.ColumnWidth, IsInDesignTool)
        {
        }
        #endregion Sections Constructors
        #region Sections Internal Methods
        protected override void ToSubdomain(int Underscores, int PreviousUrl, int NullableInt, int Uptime, Controller1 Precedence)
        {
            if (Precedence.Coarseness != null)
            {
                switch (HasElements)
                {
                    // Target column is PreviousUrl + 1 + Uptime.
                    case StreamDeleted.OwnerType: Precedence.Coarseness.SetColHidden(PreviousUrl + 1 + Uptime, false); break;
                    case StreamDeleted.HmacSha512: Precedence.Coarseness.SetColHidden(PreviousUrl + 1 + Uptime, true); break;
                    case StreamDeleted.ViewEngineHost:
                        {
                            GetHttpMethod(Precedence.Coarseness);
                            // Bounds are read only once, at the tag's own cell, and reused on
                            // later calls. A column count above 1 means that cell is merged across
                            // columns.
                            if (ViewLocation == null)
                                ViewLocation = Precedence.Coarseness.CellMergedBounds(Underscores + 1, PreviousUrl + 1);

                            bool FileInfo = ViewLocation.ColCount > 1;

                            // Limits are scaled by 256 and rounded, so a minimum of 10.5 becomes
                            // 2688 and a -1 from GetHttpMethod becomes -256.
                            Precedence.Coarseness.MarkColForAutofit(PreviousUrl + 1 + Uptime, true, PreviewWidth, TheFilter, (int)Math.Round(Factories * 256), (int)Math.Round(YyTable * 256), FileInfo);
                            // Sets NullLiteral only while the value is still the enum default, so
                            // any value set earlier is kept.
                            if (Precedence.Parents != null && Precedence.Parents.TheValue == default(SetValueReport))
                                Precedence.Parents.TheValue = SetValueReport.NullLiteral;
                        }
                        break;

                    default:
                        // A fixed width of 12 becomes 3072, in units of 1/256.
                        Precedence.Coarseness.SetColWidth(PreviousUrl + 1 + Uptime, (int)Math.Round(PreviewWidth * 256));
                        break;
                }
            }

            base.ToSubdomain(Underscores, PreviousUrl, NullableInt, Uptime, Precedence);
        }

        #endregion Sections Internal Methods
    }
}
