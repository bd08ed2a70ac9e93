/*
 * Turns a dataset-plus-field tag expression into a node that reads its value from a data band.
 * GetDoubleValue splits the expression with CountInCommon and then chooses one of several nodes: a
 * caption node, a row-count, row-position or full-dataset node, or a plain field node. When the
 * dataset is not in the band chain it may create and cache a band. If the field or dataset cannot
 * be resolved and a third parameter exists, it falls back to a GeoJsonPoint built from that
 * parameter. MarkAsChanged later reads the value at FieldIndex from the band's Descriptor.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class RefSym2: NodeList
    {
        /// <summary>
        /// Marked Borrower; this class has no Dispose override, so it never releases the band.
        /// </summary>
        [Borrower]
		private readonly CorpubPublish DataBand;

        /// <summary>
        /// Holds -1 for row count, -2 for row position, 0 for a full dataset, and otherwise the
        /// column index found by OnInsert.
        /// </summary>
        private readonly int FieldIndex;
        /// <summary>
        /// Used only by full-dataset nodes; other nodes get 0.
        /// </summary>
        private readonly int FullDsColumn;

        private RefSym2(string name, TOneCellValue valueList, CorpubPublish band, int fieldIndex, int column, TValueType valueType, int fullDsColumn)
            : base(name, valueType, column)
        {
            DataBand = band;
            FieldIndex = fieldIndex;
            FullDsColumn = fullDsColumn;
        }

        /// <summary>
        /// Scans the band's cache list for a case-insensitive name match whose Descriptor is set. A
        /// null band, a null cache or no match returns null.
        /// </summary>
        internal static CorpubPublish ProcessLine(CorpubPublish band, string dataSetName)
        {
            if (band == null || band.CacheHits == null)
                return null;

            for (int i = 0; i < band.CacheHits.PromptText; i++)
            {
                CorpubPublish ds = band.CacheHits[i];
                if (ds != null && ds.Descriptor != null && string.Equals(ds.Containers, dataSetName, StringComparison.OrdinalIgnoreCase))
                    return ds;                
            }
            return null;
        }

        /// <summary>
        /// For an expression of the form ds, DbSeparator, field, ParamDelim, rest, this yields
        /// "ds", "field" and the rest as a rich substring. The rest is cut from the original
        /// expression, so its formatting is kept. loopOffset adds back any quoting characters that
        /// UnwrapDbName removed.
        /// </summary>
        internal static void CountInCommon(TRichString expression, out string StrDs, out string StrSep, out TRichString ThirdParam, bool allowNoSeparator)
        {
            string strExpression = expression.ToString();
            int loopOffset = 0;

            int SemiColon = strExpression.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
            UnwrapDbName(ReportTag.DbSeparator, ref strExpression, ref SemiColon, ref loopOffset);

			// Without a separator the whole text is the dataset name, or an error when that is not
			// allowed.
			if (SemiColon < 0)
			{
				if (!allowNoSeparator)
					FlxMessages.ThrowException(FlxErr.ErrMemberNotFound, strExpression);

				StrDs = strExpression;
				StrSep = null;
				ThirdParam = null;
				return;
			}

			StrDs = strExpression.Substring(0, SemiColon);
			string strRemain = strExpression.Substring(checked(SemiColon + 1));

            int NextComma = strRemain.IndexOf(ReportTag.ParamDelim);
            UnwrapDbName(ReportTag.ParamDelim.ToString(), ref strRemain, ref NextComma, ref loopOffset);

			StrSep = NextComma < 0? strRemain: strRemain.Substring(0, NextComma);
            // The start index adds the removed quoting characters, the dataset part, the
            // separator, the field part and the delimiter.
            ThirdParam = NextComma < 0? null: expression.Substring(checked(loopOffset + SemiColon + 1 + NextComma + 1));
        }

        /// <summary>
        /// When the text starts with StrDbStart, the quoting is stripped so a name can contain the
        /// separator. The name is closed either by StrDbEnd followed by the separator, or by
        /// StrDbEnd at the very end. In the second case index becomes -1, meaning no separator
        /// follows. Text not starting with StrDbStart is left unchanged.
        /// </summary>
        private static void UnwrapDbName(string separator, ref string txt, ref int index, ref int offset)
        {

            if (txt.StartsWith(ReportTag.StrDbStart))
            {
                int ddIndex = txt.IndexOf(ReportTag.StrDbEnd + separator, StringComparison.Ordinal);

                if (ddIndex > 0)
                {
                    txt = txt.Remove(ddIndex, ReportTag.StrDbEnd.Length);
                    txt = txt.Substring(ReportTag.StrDbStart.Length);
                    index = checked(ddIndex - ReportTag.StrDbEnd.Length - ReportTag.StrDbStart.Length + 1);
                    // offset accumulates the removed characters so callers can map positions back
                    // into the untouched expression.
                    offset = checked(offset + ReportTag.StrDbEnd.Length + ReportTag.StrDbStart.Length);
                    return;
                }
                
                if (txt.EndsWith(ReportTag.StrDbEnd))
                {
                    txt = txt.Substring(ReportTag.StrDbStart.Length, checked(txt.Length - ReportTag.StrDbStart.Length - ReportTag.StrDbEnd.Length));
                    index = -1;
                    offset = checked(offset + ReportTag.StrDbEnd.Length + ReportTag.StrDbStart.Length);
                }
            }
        }

        internal static NodeList GetDoubleValue(ExcelFile xls, RegExNode value, int startIndexOffset, TOneCellValue PropertyMapped, TRichString myStringValue, CorpubPublish data, int column, FlexCelReport reportObj, bool createIfMissing)
        {
            TRichString nstr = FlxUtils.UnQuoteRich(myStringValue, ReportTag.StrQuote);
            string strExp = nstr.ToString();

            string strDs;
            string StrSep;
            TRichString ThirdParam;
            CountInCommon(nstr, out strDs, out StrSep, out ThirdParam, false);

            // Caption fields are checked before any band lookup and build their own table from the
            // report.
            if (string.Equals(StrSep, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase) || StrSep.EndsWith("." + ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase))
                return new NewFolding(strExp, PropertyMapped, strDs, column, reportObj, StrSep);
                
            // FindBand walks the current band and its parents by name.
            CorpubPublish dr = FindBand(data, strDs);

            // Row count falls back to cached datasets and then to a new band over the whole
            // dataset. That band is cached only when data is set.
            if (string.Equals(StrSep, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase))
            {
                if (dr == null || dr.Descriptor == null)
                    dr = ProcessLine(data, strDs);

                if (dr == null || dr.Descriptor == null)
                {
                    RuntimeOS vdt = reportObj.ReplaceSelect(strDs, strExp);
                    dr = new CorpubPublish(HueFunction.TestQueryNotIn(reportObj), vdt.GetLoggerFor(data, reportObj.EmptyRecords, reportObj.DwMajor), data, new TXlsCellRange(1,1,1,1), strDs, CommonSteps.AddToDo, false, strDs, false);
                    if (data != null)
                        data.CacheHits.FieldRVA(dr);
                }
                return new RefSym2(strExp, PropertyMapped, dr, -1, column, TValueType.DataSet, 0);
            }

            // Other fields create a missing band only when createIfMissing is true.
            if (dr == null || dr.Descriptor == null)
            {
                if (createIfMissing)
                {
                    RuntimeOS vdt = reportObj.ReplaceSelect(strDs, strExp);
                    dr = new CorpubPublish(HueFunction.TestQueryNotIn(reportObj), vdt.GetLoggerFor(data, reportObj.EmptyRecords, reportObj.DwMajor), data, new TXlsCellRange(1,1,1,1), strDs, CommonSteps.AddToDo, false, strDs, false);
                    // As in the row count branch above, the dataset is cached only when data is
                    // set.
                    if (data != null)
                        data.CacheHits.FieldRVA(dr);
                }
            }

            bool IsLast = string.Equals(StrSep, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase);
            // IsLast marks the row-position field; IsFirst marks the full-dataset field, either
            // plain or ending in "." plus the tag.
            bool IsFirst = string.Equals(StrSep, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase) || StrSep.EndsWith("." + ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase);

            int iCol = -1;

            if (dr != null && dr.Descriptor != null)
                iCol = dr.Descriptor.OnInsert(StrSep);

            // An unresolved dataset or column is an error only when no third parameter exists.
            // Otherwise that parameter is evaluated as the cell's expression.
            if (dr == null || dr.Descriptor == null || (iCol < 0 && !IsLast && !IsFirst))
            {
                if (ThirdParam == null)
                {
                    if (dr == null)
                        FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, strDs, strExp);
                    else if (dr.Descriptor == null)
                        FlxMessages.ThrowException(FlxErr.ErrDataSetNotInRange, strExp);
                    else
                        FlxMessages.ThrowException(FlxErr.ErrColumNotFound, StrSep, dr.Descriptor.ShowRoot);
                }

                return new GeoJsonPoint(strExp, PropertyMapped, MvxAppStart.GetStartOffset(MvxAppStart.UpdateOne(xls, ThirdParam, ref startIndexOffset), xls, value, startIndexOffset, dr, reportObj), column);
            }

			if (IsLast)
				return new RefSym2(strExp, PropertyMapped, dr, -2, column, TValueType.DataSet, 0); //RowPosition

			if (IsFirst)
				return new RefSym2(strExp, PropertyMapped, dr, 0, column, TValueType.FullDataSet, dr.Descriptor.TryMasterJoin(StrSep));

			return new RefSym2(strExp, PropertyMapped, dr, iCol, column, TValueType.DataSet, 0);
		}

        /// <summary>
        /// Follows IsRejected links from band upward and returns the first band whose name matches
        /// case-insensitively, or null.
        /// </summary>
        private static CorpubPublish FindBand(CorpubPublish band, string dataSetName)
        {
            CorpubPublish res = band;
			while (res != null && !string.Equals(res.Containers, dataSetName, StringComparison.OrdinalIgnoreCase))
				res = res.IsRejected;

            return res;
        }

        protected override void MarkAsChanged(int row, int col, int rowOffset, int colOffset, IndexedNode result)
        {
            int finalRow = this.FieldIndex;
            // && binds tighter than ||, so caption types always take this branch. For a full
            // dataset FieldIndex is 0, so with GreenLevels 3 the row asked for is EmptyComment(3,
            // FullDsColumn).
            if (FieldIndex >= 0 && MultiPolygon == TValueType.FullDataSet || MultiPolygon == TValueType.FullDataSetCaptions)
                finalRow = this.DataBand.Descriptor.EmptyComment(checked(FieldIndex + result.GreenLevels), FullDsColumn);

            // For plain fields finalRow is still FieldIndex, so -1 and -2 reach Rebuild for row
            // count and row position.
            object obj = this.DataBand.Descriptor.Rebuild(finalRow);
            var str = obj as String;
			// Carriage returns become spaces; other characters are kept.
			if (str != null && str.IndexOf('\r') >= 0)
				obj = str.Replace('\r',' ');

            if (MultiPolygon == TValueType.FullDataSet)				
					result.PopReceipt = this.DataBand.Descriptor.StubFile(FullDsColumn);

            result.HTTOPRIGHT = obj;
            result.FindDuration = MultiPolygon;
		}

        /// <summary>
        /// Exposes the borrowed band to the caller.
        /// </summary>
        internal override CorpubPublish GetExtensions()
        {
            return this.DataBand;
        }
    }
}
