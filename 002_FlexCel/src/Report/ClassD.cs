/*
 * Wraps the column text, converted with the current culture, as a tag value; on evaluation it sets
 * NoDataMarker on the context and then runs the base evaluation.
 */
using System;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;
namespace FlexCel.Report
{
    internal class ClassD : SystemTime
    {
        private ClassD(string tag) : base(tag, TValueType.SwapChartSeries, -1) { }

        internal static SystemTime TryHandlePaste(ExcelFile xls, NonceDataTable dt, int row, TOneCellValue c, TRichString col, TRichString param, BsonBinaryType range, FlexCelReport fr)
        {
            // Only col feeds the result; every other argument is ignored.
            return new ClassD(Convert.ToString((string)col, System.Globalization.CultureInfo.CurrentCulture));
        }
        
        protected override void Dictionary1(int globalRow, int globalCol, int currentRow, int currentCol, DataApi ctx)
        {
            // This is set before delegating, so it is already in place when the base evaluation
            // runs.
            ctx.NoDataMarker = true;
            base.Dictionary1(globalRow, globalCol, currentRow, currentCol, ctx);
        }
    }
}
