/*
 * Turns a report tag that names a dataset and a column into a value object, and reads that column
 * from the current record of a band when the report evaluates it. FlushTest splits the tag with
 * RouteExecuting. It then finds the band by walking up from the calling band with FindParent, or
 * among the parent's children with SendMail. It picks a value object for captions, row count, row
 * position, full-dataset columns or ordinary columns. When a column can't be resolved, it falls
 * back to an expression that follows the parameter delimiter. DoEvaluate then reads from the band
 * stored at construction, so that band's current record decides the value.
 */
using FlexCel.Core;
using System;

using FlexCel.Render;
using FlexCel.Pdf;
using System.Xml.Serialization;
using System.Data;
using System.Collections.Generic;

#pragma warning disable 1591

namespace FlexCel.Report
{
	internal class CollectionInfo: TTagValue
	{
		[Borrower] //Does not keep a reference to current.
		private readonly TBand DataSource;
		private readonly int ColumnIndex; //-1 = count the whole dataset. -2 = get an element based on absolute index (to get the paren type == CurrentDataset index).
		/// <summary>
		/// Map id used with GetFullDataSetColumn and FullDataSetColumnCount; constructors other
		/// than the full-dataset one pass 0.
		/// </summary>
		private readonly int FullDataSetIndex;

		private CollectionInfo(string parentName, TOneCellValue actionLookup, TBand onload, int aindex, int pneededInParent, TValueType parentType, int aliasScope):
			base(parentName, parentType, pneededInParent)
		{
			DataSource = onload;
			ColumnIndex = aindex;
			FullDataSetIndex = aliasScope;
		}

		internal static TBand SendMail(TBand paramTable, string currentDataSetName)
		{
			// Only direct children are searched, and a child counts only when it has data and its
			// Path matches case-insensitively.
			if (paramTable == null || paramTable.Children == null) return null;
			//from the top to the current one.
			for (int i = 0; i < paramTable.Children.Count; i++)
			{
				var qparent = paramTable.Children[i];
				if (qparent != null && qparent.Data != null && string.Equals(qparent.Path, currentDataSetName, StringComparison.OrdinalIgnoreCase))
					return qparent;
			}
			return null;
		}

		internal static void RouteExecuting(TRichString fullName, out string dataSetName, out string columnName, out TRichString scriptTemplate, bool justList)
		{
			var originalName = fullName.ToString();

			// Counts characters removed from the plain copy by ReplaceWhere, so that the later
			// Substring on the untouched rich name still starts right after the delimiter.
			int whereOffset = 0;
			int firstColon = originalName.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
			ReplaceWhere(ReportTag.DbSeparator, ref originalName, ref firstColon, ref whereOffset);

			// With no separator there is only a dataset name, which is accepted only when justList
			// is true.
			if (firstColon < 0)
			{
				//assume this is a dataset name.
				if (!justList)
				{
					FlxMessages.ThrowException(FlxErr.ErrMemberNotFound, originalName);
				}
				dataSetName = originalName;
				columnName = null;
				scriptTemplate = null;
				return;
			}

			// For a name "A", separator, "B" with no delimiter after B, this gives dataSetName
			// "A", columnName "B" and a null scriptTemplate.
			dataSetName = originalName.Substring(0, firstColon);
			string allRest = originalName.Substring(firstColon + 1);
			int firstDelim = allRest.IndexOf(ReportTag.ParamDelim);
			ReplaceWhere(ReportTag.ParamDelim.ToString(), ref allRest, ref firstDelim, ref whereOffset);

			columnName = firstDelim < 0 ? allRest : allRest.Substring(0, firstDelim);
			// Taken from fullName rather than allRest so that the rich-text formatting of the
			// expression is kept.
			scriptTemplate = firstDelim < 0 ? null : fullName.Substring(whereOffset + firstColon + 1 + firstDelim + 1);
		}

		private static void ReplaceWhere(string separator, ref string name, ref int firstSeparator, ref int whereOffset)
		{
			//Names can have a strange format. "[ColumnName:Name:Is:Here][>filter]" removing [ColumnName:Name:Is:Here]. 
			//They can also be "[ColumnName:ThenFilter:]" (see ExceltoDataSet). To remove this we have to search for ":]" at the end. If we find it then its a single name.
			if (name.StartsWith(ReportTag.StrDbStart))
			{
				int endSeparator = name.IndexOf(ReportTag.StrDbEnd + separator, StringComparison.Ordinal);
				if (endSeparator > 0)
				{
					name = name.Remove(endSeparator, ReportTag.StrDbEnd.Length);
					name = name.Substring(ReportTag.StrDbStart.Length);
					firstSeparator = endSeparator - ReportTag.StrDbEnd.Length - ReportTag.StrDbStart.Length + 1;
					whereOffset += ReportTag.StrDbEnd.Length + ReportTag.StrDbStart.Length;
				}
				else
				{
					// A bracketed name with nothing after the closing bracket is one whole name,
					// so firstSeparator becomes -1.
					if (name.EndsWith(ReportTag.StrDbEnd))
					{
						name = name.Substring(ReportTag.StrDbStart.Length, name.Length - ReportTag.StrDbStart.Length - ReportTag.StrDbEnd.Length);
						firstSeparator = -1;
						whereOffset += ReportTag.StrDbEnd.Length + ReportTag.StrDbStart.Length;
					}
				}
			}
		}

		internal static TTagValue FlushTest(ExcelFile xls, TLevelExpressions list, int line, TOneCellValue handlerOp, TRichString tryLockReceiver, TBand parent, int pneededInParent, FlexCelReport source, bool justList)
		{
			var source1 = FlxUtils.UnQuoteRich(tryLockReceiver, ReportTag.StrQuote);
			string rs = source1.ToString();
			// justList is passed as false here, so a tag without a separator always throws
			// ErrMemberNotFound.
			RouteExecuting(source1, out var dataSetName, out var columnName, out var scriptTemplate, false);

			if (string.Equals(columnName, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase) || columnName.EndsWith("." + ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase))
			{
				return new ArraySeq_ulong(rs, handlerOp, dataSetName, pneededInParent, source, columnName);
			}

			var cur = FindParent(parent, dataSetName);

			if (string.Equals(columnName, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase))
			{
				if (cur == null || cur.Data == null)
					cur = SendMail(parent, dataSetName);
				if (cur == null || cur.Data == null)
				{
					// No band with data exists for this dataset, so a data-only band over a single
					// cell is created. It is added to the parent's children, where SendMail will
					// find it for later tags.
					var c = source.GetContext(dataSetName, rs);
					cur = new TBand(TBandSet.ListProcesses(source), c.IListRemove(parent, source.Event1, source.Stdout), parent, new TXlsCellRange(1, 1, 1, 1), dataSetName, TBandType.DataOnly, false, dataSetName, false);
					parent?.Children.Add(cur);
				}
				return new CollectionInfo(rs, handlerOp, cur, -1, pneededInParent, TValueType.DataSet, 0);
			}

			if (cur == null || cur.Data == null)
			{
				if (justList)
				{
					var c = source.GetContext(dataSetName, rs);
					cur = new TBand(TBandSet.ListProcesses(source), c.IListRemove(parent, source.Event1, source.Stdout), parent, new TXlsCellRange(1, 1, 1, 1), dataSetName, TBandType.DataOnly, false, dataSetName, false);
					parent?.Children.Add(cur);
				}
			}
			bool isRowPosColumn = string.Equals(columnName, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase);
			bool isFullDatasetColumn = string.Equals(columnName, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase) || columnName.EndsWith("." + ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase);

			int col = -1;
			if (cur != null && cur.Data != null)
				col = cur.Data.FindColumn(columnName);

			// && binds tighter than ||, so a missing column fails only when it is neither the
			// row-position nor the full-dataset pseudo-column.
			if (cur == null || cur.Data == null || col < 0 && !isRowPosColumn && !isFullDatasetColumn)
			{
				// Without an expression after the delimiter, the unresolved name is an error, and
				// the three checks report the most specific cause.
				if (scriptTemplate == null)
				{
					if (cur == null)
						FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, dataSetName, rs);
					if (cur.Data == null)
						FlxMessages.ThrowException(FlxErr.ErrDataSetNotInRange, rs);
					FlxMessages.ThrowException(FlxErr.ErrColumNotFound, columnName, cur.Data.Name);
				}

				// The text after the parameter delimiter is parsed as an expression and used
				// instead of the unknown column.
				var tv = TTagParser.SetFieldValue(TTagParser.AsSingleLine(xls, scriptTemplate, ref line), xls, list, line, parent, source);

				return new ZeroIdChecker(rs, handlerOp, tv, pneededInParent);
			}

			if (isRowPosColumn)
				return new CollectionInfo(rs, handlerOp, cur, -2, pneededInParent, TValueType.DataSet, 0);

			if (isFullDatasetColumn)
				return new CollectionInfo(rs, handlerOp, cur, 0, pneededInParent, TValueType.FullDataSet, cur.Data.GetFullDataSetMapId(columnName));

			return new CollectionInfo(rs, handlerOp, cur, col, pneededInParent, TValueType.DataSet, 0);
		}

		private static TBand FindParent(TBand program, string dataSetName)
		{
			TBand cur;
			// Walks up through MapParent from the calling band, so only enclosing bands and the
			// band itself can match.
			for (cur = program; cur != null && !string.Equals(cur.Path, dataSetName, StringComparison.OrdinalIgnoreCase); cur = cur.MapParent)
			{
			}
			return cur;
		}

		protected override void DoEvaluate(int tryRecoverOp1, int lockCalc2, int tryAssignDoEvents3, int lock1, TReportValue value)
		{
			int idx = ColumnIndex;
			// Because && binds tighter than ||, full-dataset columns move by ExpandColOffset, so
			// each expanded cell reads the next column under the map id.
			if (ColumnIndex >= 0 && ValueType == TValueType.FullDataSet || ValueType == TValueType.FullDataSetCaptions)
				idx = DataSource.Data.GetFullDataSetColumn(ColumnIndex + value.ExpandColOffset, FullDataSetIndex);

			var o = DataSource.Data.GetValue(idx);
			// Carriage returns in strings become spaces.
			if (o is string s && s.IndexOf('\r') >= 0)
				o = s.Replace('\r', ' ');

			// Tells the caller how many columns the full-dataset value spreads over.
			if (ValueType == TValueType.FullDataSet)
				value.ExpandColCount = DataSource.Data.FullDataSetColumnCount(FullDataSetIndex);

			value.Value = o;
			value.ValueType = ValueType;
		}

		internal override TBand GetCallSite()
		{
			return DataSource;
		}

	}
}
