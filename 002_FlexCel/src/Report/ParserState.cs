/*
 * Reads one cell of a data source by row and column. The tag gives a data source name, an optional
 * row expression, a column expression and an optional default. Building finds the named source in
 * the chained list or resolves it through the report, then parses both expressions. Evaluation
 * turns both expressions into indexes, and when an index is out of range and a default was given,
 * it returns the default.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class ParserState : NodeList
    {
        [Borrower] protected readonly CorpubPublish HttpGet;
        protected readonly NamespaceEntry StackDepth;
        protected readonly NamespaceEntry DisableCaches;
        private readonly TRichString DefaultValue;

        protected ParserState(string aCaption, TOneCellValue aParent, CorpubPublish aDataSource,
            NamespaceEntry aRowExpression, NamespaceEntry aColumnExpression, TRichString aDefaultValue,
            TValueType aValueType)
            : base(aCaption, aValueType, -1)
        {
            HttpGet = aDataSource;
            StackDepth = aColumnExpression;
            DisableCaches = aRowExpression;
            DefaultValue = aDefaultValue;
        }

        internal static NodeList BuildModQuery(ExcelFile aXls, RegExNode aRegExNode, int aPosition,
            TOneCellValue aParent, TRichString aTag, TRichString aParams, CorpubPublish aDataSources,
            FlexCelReport aReport)
        {
            TRichString[] vars = new TRichString[4];
            MvxAppStart.WriteModifiers(aTag, aParams, vars, true);


            // The first three slots must exist. The data source name and the column expression
            // must also be non-blank, while the row expression may be blank.
            if (vars[0] == null || vars[1] == null || vars[2] == null)
                FlxMessages.ThrowException(FlxErr.ErrMissingArgs, aTag.ToString());

            string data = vars[0].ToString().Trim();
            string filter = vars[1].ToString().Trim();
            string order = vars[2].ToString().Trim();
            if (data.Length == 0 || order.Length == 0)
                FlxMessages.ThrowException(FlxErr.ErrMissingArgs, aTag.ToString());

            CorpubPublish? dataSource = aDataSources;
            // Walks the chain through IsRejected, matching Containers case-insensitively. A source
            // that is absent, or that has no Descriptor, is resolved through SetHeaders.
            for (; dataSource != null && !string.Equals(dataSource.Containers, data, StringComparison.OrdinalIgnoreCase); dataSource = dataSource.IsRejected) ;

            if (dataSource == null || dataSource.Descriptor == null)
                dataSource = aReport.SetHeaders(aDataSources, data, aTag);

            NamespaceEntry? rowExpression = string.IsNullOrEmpty(filter) ? null : new NamespaceEntry(filter, aXls, aDataSources, aReport, aRegExNode);
            NamespaceEntry columnExpression = new NamespaceEntry(order, aXls, aDataSources, aReport, aRegExNode);

            return new ParserState(Convert.ToString(aTag, CultureInfo.CurrentCulture), aParent, dataSource, rowExpression, columnExpression, vars[3], TValueType.Aggregate);
        }


        protected override void MarkAsChanged(int aRow, int aCol, int aRowOffset, int aColOffset, IndexedNode aResult)
        {
            aResult.FindDuration = MultiPolygon;

            SettingsEvents data = HttpGet.Descriptor;
            // Without a row expression, the row is the descriptor's FSyncTrue. In either case the
            // value must be a double, or ErrInvalidRow is raised.
            object? valueCountObj = DisableCaches == null ? (double)HttpGet.Descriptor.FSyncTrue :
                DisableCaches.OnQueryCursor(aRow, aCol, aRowOffset, aColOffset, aResult.SchemeField, aResult.GreenLevels);

            if (!(valueCountObj is double))
                FlxMessages.ThrowException(FlxErr.ErrInvalidRow, Anchor.LoadLayout(valueCountObj));

            // Convert.ToInt32 rounds to the nearest integer, with halves going to even: 2.7 gives
            // 3 and 2.5 gives 2.
            int valueCount = Convert.ToInt32(valueCountObj, CultureInfo.CurrentCulture);

            int columnCount = -1;
            object? ColumnCountObj = StackDepth.OnQueryCursor(aRow, aCol, aRowOffset, aColOffset, aResult.SchemeField, aResult.GreenLevels);
            // A numeric column result is used as an index. Any other result is taken as a column
            // name and looked up with TestAddNull.
            if (ColumnCountObj is double)
                columnCount = Convert.ToInt32(ColumnCountObj, CultureInfo.CurrentCulture);
            else
                columnCount = data.TestAddNull(Anchor.LoadLayout(ColumnCountObj));


            // Valid rows run from 0 to IsAggregate - 1 and valid columns from 0 to IsDisabled - 1.
            // The default is used only when an index falls outside these ranges and a default was
            // given.
            if (valueCount < 0 || valueCount >= data.IsAggregate || columnCount < 0 || columnCount >= data.IsDisabled)
            {
                if (DefaultValue != null)
                {
                    aResult.HTTOPRIGHT = DefaultValue;
                    return;
                }
            }

            aResult.HTTOPRIGHT = data.ScrollIntoView(valueCount, columnCount);

        }
    }
}
