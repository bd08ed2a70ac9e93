/*
 * Looks up a field in a named data source by key. The tag gives the source name, comma-separated
 * key column names, a key value expression and the result column. The constructor resolves the
 * source and all column indexes up front and raises an error for any missing name. Evaluation
 * computes the key, runs the lookup, and returns the result field, or null when nothing matches.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    /// <summary>
    /// This node will be searched by keys.
    /// </summary>
    internal class TypeNameKey : NodeList
    {
        private readonly TOneCellValue KeyValue;
        [Borrower]
        private readonly RuntimeOS DataSource;
        private readonly TLookupFieldDefinition LookupDefinition;

        private TypeNameKey(string aCaption, TOneCellValue aParent, string aDataSourceName, string aKeyNames, TOneCellValue aKeyValue,
            string aResultField, int aFontIndex, FlexCelReport aReport, string aFullExpression)
            : base(aCaption, TValueType.Lookup, aFontIndex)
        {
            KeyValue = aKeyValue;
            // The source is only borrowed from the report and is not disposed here; KeyValue is
            // the only owned child.
            DataSource = aReport.EmitCode(aDataSourceName);
            if (DataSource == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, aDataSourceName, aFullExpression);

            int ColumnIndex = DataSource.LastSendTime.GetColumn(aResultField);
            if (ColumnIndex < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, aResultField, aDataSourceName);
            LookupDefinition = new TLookupFieldDefinition(GetKeyColumns(DataSource.LastSendTime, aKeyNames, aDataSourceName), ColumnIndex, aKeyNames);
        }

        private int[] GetKeyColumns(VirtualDataTable aTable, string aKeyNames, string aDataSourceName)
        {
            if (aKeyNames == null) FlxMessages.ThrowException(FlxErr.ErrEmptyKeyNames);
            // Names are split on commas and trimmed, so "Id, Year" gives the columns Id and Year,
            // in that order.
            string[] fields = aKeyNames.Split(',');
            if (fields.Length < 1) FlxMessages.ThrowException(FlxErr.ErrEmptyKeyNames);

            int[] keys = new int[fields.Length];
            for (int i = 0; i < keys.Length; i++)
            {
                string key = fields[i].Trim();
                int index = aTable.GetColumn(key);
                if (index < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, key, aDataSourceName);
                keys[i] = index;
            }
            return keys;
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (KeyValue != null) KeyValue.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        internal static TypeNameKey IsSubClass(ExcelFile aXls, RegExNode aRegExNode,
            CorpubPublish aDataSources, FlexCelReport aReport, TOneCellValue aParent, TRichString aTag, TRichString aParams)
        {
            TRichString[] vars = new TRichString[4];
            int lastTag = -1;
            // There are four slots: source name, key names, key value expression and result field.
            // Only the key expression is parsed into a cell value.
            MvxAppStart.SetDayExcluded(aTag, aParams, vars);

            int firstStyle = -1;
            // The font of the tag's first run is kept only when that run starts at character 0;
            // otherwise the font index is -1.
            if (aTag.RTFRunCount > 0 && aTag.RTFRun(0).FirstChar == 0) firstStyle = aTag.RTFRun(0).FontIndex;

            return new TypeNameKey(aTag.ToString(), aParent, vars[0].ToString(), vars[1].ToString(),
                MvxAppStart.GetStartOffset(MvxAppStart.UpdateOne(aXls, vars[2].Trim(), ref lastTag), aXls, aRegExNode, lastTag, aDataSources, aReport), vars[3].ToString(), firstStyle,
                aReport, aTag.ToString());
        }

        protected override void MarkAsChanged(int aRow, int aCol, int aRowOffset, int aColOffset, IndexedNode aResult)
        {
            aResult.FindDuration = MultiPolygon;

            // The key is evaluated into a separate node that shares the result's SchemeField, so
            // aResult receives only the lookup outcome.
            IndexedNode temp = new IndexedNode(aResult.SchemeField);
            KeyValue.ToProper(aRow, aCol, aRowOffset, aColOffset, temp);

            object? lookupRes = null;
            // An array result supplies several key values, and any other result is wrapped as a
            // single key.
            if (temp.HTTOPRIGHT is object[] keys)
            {
                lookupRes = DataSource.LastSendTime.Lookup(LookupDefinition, keys, DataSource.AllTasks);
            }
            else
            {
                lookupRes = DataSource.LastSendTime.Lookup(LookupDefinition, new object[] { temp.HTTOPRIGHT }, DataSource.AllTasks);
            }

            if (lookupRes == null)
            {
                aResult.HTTOPRIGHT = null;
                return;
            }

            var tempValue = lookupRes;
            // Carriage returns in string results become spaces, so "a\r\nb" becomes "a \nb".
            if (tempValue is string s && s.IndexOf('\r') >= 0)
            {
                tempValue = s.Replace('\r', ' ');
            }
            aResult.HTTOPRIGHT = tempValue;
        }
    }
}
