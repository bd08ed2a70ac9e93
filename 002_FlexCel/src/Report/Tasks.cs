/*
 * Defines the report cell tags that produce a value or a page setting when a template cell is
 * filled. Page break tags insert a horizontal or vertical break next to the target cell. The auto
 * page break tag carries a percent and a page scale. DiskIo parses a dataset and column reference,
 * finds or creates the dataset, and reads the current record's field. If the column is not found
 * but a fallback expression is given, a MongoGridFS wrapping that expression is returned instead.
 * Other classes return column captions, a fixed value, or a value found by key in another dataset.
 * Every FileDelete writes its value into the Emitter passed in.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Collections;
using System.Diagnostics;
using System.Globalization;

using FlexCel.Core;
using FlexCel.XlsAdapter;
using FlexCel.Pdf;
using System.Runtime.InteropServices;




namespace FlexCel.Report
{
	internal class ErrorUtilities: CaseExpr
	{
		internal ErrorUtilities(string TagText, TOneCellValue Parent)
			: base(TagText, TValueType.HPageBreak, -1)
		{
		}

		protected override void FileDelete(int Row, int Col, int RowOffset, int ColOffset, Emitter Result)
		{
			// Nothing is inserted when the emitter has no file to write to. The break goes below
			// the target row, after adding the row offset.
			if (Result.FileReader != null)
				Result.FileReader.InsertHPageBreak(Row + 1 + RowOffset, true);

			base.FileDelete(Row, Col, RowOffset, ColOffset, Result);
		}
	}

	internal class BaseTool: CaseExpr
	{
		internal BaseTool(string TagText, TOneCellValue Parent)
			: base(TagText, TValueType.VPageBreak, -1)
		{
		}

		protected override void FileDelete(int Row, int Col, int RowOffset, int ColOffset, Emitter Result)
		{
			// This is the vertical counterpart: the break goes right of the target column, after
			// adding the column offset.
			if (Result.FileReader != null)
				Result.FileReader.InsertVPageBreak(Col + 1 + ColOffset, true);

			base.FileDelete(Row, Col, RowOffset, ColOffset, Result);
		}
	}

	internal class SubSubSubDest: CaseExpr
	{
		private readonly int PageScale;
		private readonly int Percent;

		internal SubSubSubDest(string TagText, TOneCellValue Parent, string PercentStr, string PageScaleStr)
			: base(TagText, TValueType.AutoPageBreaks, -1)
		{
			Percent = ParsePercent(PercentStr, 20, FlxErr.ErrInvalidAutoPageBreaksPercent);
			PageScale = ParsePercent(PageScaleStr, 95, FlxErr.ErrInvalidAutoPageBreaksPageScale);
		}

		private static int ParsePercent(string Value, int DefaultValue, FlxErr Err)
		{
			int Ret = -1;
			// A null or empty string takes the default. Otherwise the number is parsed with
			// invariant culture and truncated, so "33.7" gives 33. Anything outside 0 to 100
			// reports Err.
			if (Value == null || Value.Length == 0)
				Ret = DefaultValue;
			else
			{
				double d = 0;
				if (FlexCel.Core.PathIsEmpty.ExtraMetaData(Value, CultureInfo.InvariantCulture, out d)) Ret = (int)d;
				else FlxMessages.ThrowException(Err, Value);
			}

			if (Ret < 0 || Ret > 100) FlxMessages.ThrowException(Err, Value);
			return Ret;
		}

		internal static SubSubSubDest GetAllMessages(TRichString Tag, TOneCellValue Parent, TRichString ParamStr)
		{
			List<TRichString> Parms = new List<TRichString>();
			ThrowUtil.MakeSafeValue(Tag, ParamStr, Parms);

			// At most two parameters are allowed. Missing ones become empty strings, so the
			// defaults of 20 percent and 95 page scale apply.
			if (Parms.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, Tag);

			string ps1;
			if (Parms.Count < 1) ps1 = ""; else ps1 = PartitionKind.FileHandler(Parms[0]);

			string ps2;
			if (Parms.Count < 2) ps2 = ""; else ps2 = PartitionKind.FileHandler(Parms[1]);

			return new SubSubSubDest(Tag.ToString(), Parent, ps1, ps2);
		}

		protected override void FileDelete(int Row, int Col, int RowOffset, int ColOffset, Emitter Result)
		{
			base.FileDelete(Row, Col, RowOffset, ColOffset, Result);

			// These are set after the base call so they are not overwritten by it.
			Result.ArrayOfArrays = Percent;
			Result.Conditional = PageScale;
		}
	}

	#region Cell Position and Cell Tasks
	internal class DiskIo : CaseExpr
	{
		[Borrower]
		private readonly PreludeScript RefDataSet;
		private readonly int ColumnIndex;
		private readonly int DetailIndex;

		private DiskIo(string TagText, TOneCellValue Parent, PreludeScript aDataSet, int aColumn, int FontIndex, TValueType aValueType, int aDetailIndex)
			: base(TagText, aValueType, FontIndex)
		{
			this.RefDataSet = aDataSet;
			this.ColumnIndex = aColumn;
			this.DetailIndex = aDetailIndex;
		}

		internal static PreludeScript ForETag(PreludeScript Parent, string DsName)
		{
			// Searches only the direct children of Parent. It returns the first one whose name
			// matches case-insensitively and that has a table, or null.
			if (Parent == null || Parent.OnlyFor == null) return null;
			for (int i = 0; i < Parent.OnlyFor.ChunksCount; i++)
			{
				PreludeScript ds = Parent.OnlyFor[i];
				if (ds != null && ds.CopiedFiles != null && string.Equals(ds.DefaultClosed, DsName, StringComparison.OrdinalIgnoreCase)) return ds;
			}
			return null;
		}

		internal static void GetOrDefault(TRichString FullTag, out string DataSetName, out string ColumnName, out TRichString Expression, bool AllowNoDataSet)
		{
			string c = FullTag.ToString();
			int Len = 0;

			// For a tag of the form Ds<separator>Col<delimiter>Expr, DataSetName is Ds, ColumnName
			// is Col, and Expression is the rich-text tail after the delimiter, or null when there
			// is no delimiter. Without a separator the whole text is the dataset name, which is
			// allowed only when AllowNoDataSet is set.
			int StartIndex = c.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
			RemoveDbQuotes(ReportTag.DbSeparator, ref c, ref StartIndex, ref Len);
			if (StartIndex < 0)
			{
				if (!AllowNoDataSet) FlxMessages.ThrowException(FlxErr.ErrMemberNotFound, c);
				DataSetName = c;
				ColumnName = null;
				Expression = null;
				return;
			}

			DataSetName = c.Substring(0, StartIndex);

			c = c.Substring(StartIndex + 1);
			int FmtPos = c.IndexOf(ReportTag.ParamDelim);
			RemoveDbQuotes(ReportTag.ParamDelim.ToString(), ref c, ref FmtPos, ref Len);
			if (FmtPos < 0) ColumnName = c;
			else ColumnName = c.Substring(0, FmtPos);

			// Expression is cut from the original rich text so its formatting survives. Len adds
			// back the quote characters removed from the plain copy, so the index lines up with
			// FullTag.
			Expression = (FmtPos < 0) ? null : FullTag.Substring(Len + StartIndex + 1 + FmtPos + 1);
		}

		private static void RemoveDbQuotes(string Separator, ref string Text, ref int SepPos, ref int Offset)
		{
			// Only a name starting with StrDbStart is changed. If StrDbEnd directly precedes the
			// separator, both quote markers are removed and SepPos is moved to match the shorter
			// text. If the whole text ends with StrDbEnd, it is a single quoted name, so SepPos
			// becomes -1. Offset grows by the removed marker lengths either way.
			if (Text.StartsWith(ReportTag.StrDbStart))
			{
				int j = Text.IndexOf(ReportTag.StrDbEnd + Separator, StringComparison.Ordinal);
				if (j > 0)
				{
					Text = Text.Remove(j, ReportTag.StrDbEnd.Length);
					Text = Text.Substring(ReportTag.StrDbStart.Length);
					SepPos = j - ReportTag.StrDbEnd.Length - ReportTag.StrDbStart.Length + 1;
					Offset += ReportTag.StrDbEnd.Length + ReportTag.StrDbStart.Length;
				}
				else
					if (Text.EndsWith(ReportTag.StrDbEnd))
					{
						Text = Text.Substring(ReportTag.StrDbStart.Length, Text.Length - ReportTag.StrDbStart.Length - ReportTag.StrDbEnd.Length);
						SepPos = -1;
						Offset += ReportTag.StrDbEnd.Length + ReportTag.StrDbStart.Length;
					}
			}
		}

		internal static CaseExpr GetDestPath(ExcelFile Workbook, PersonList Stack, int RefPos, TOneCellValue Parent, TRichString Tag, PreludeScript DataSet, int FontIndex, FlexCelReport FlxReport, bool CreateIfMissing)
		{

			TRichString OriginalS = FlxUtils.UnQuoteRich(Tag, ReportTag.StrQuote);

			string Original = OriginalS.ToString();

			string DsName; string ColName; TRichString EString;
			DiskIo.GetOrDefault(OriginalS, out DsName, out ColName, out EString, false);

			// Caption requests return before any dataset lookup, because Wrapping finds its table
			// by name itself.
			if (string.Equals(ColName, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase) || ColName.EndsWith("." + ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase)) return new Wrapping(Original, Parent, DsName, FontIndex, FlxReport, ColName);

			PreludeScript Ds = FindDataSet(DataSet, DsName);

			//this is a lone column, where the dataset is not at its position.
			if (string.Equals(ColName, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase))
			{
				// The row count column may refer to a dataset that is not an ancestor. So the
				// direct children are tried next, and if those fail, a dataset is built from the
				// report and registered with the parent.
				if (Ds == null || Ds.CopiedFiles == null) Ds = ForETag(DataSet, DsName); //search in the next level.
				if (Ds == null || Ds.CopiedFiles == null) //search in the currrent file.
				{
					EventQuery ds = FlxReport.TestTicks(DsName, Original);
					//if the destination cell is a table cell, this will look for the table in the last line.
					Ds = new PreludeScript(FileParameter.MeasureCore(FlxReport), ds.UpdatePosition(DataSet, FlxReport.CursorZoomIn, FlxReport.Ifstack), DataSet, new TXlsCellRange(1, 1, 1, 1), DsName, RealInput.Oldest, false, DsName, false);
					//Register this DataSet in the parent classes so they can find it.
					if (DataSet != null) DataSet.OnlyFor.GetMappings(Ds);
				}

				// A column index of -1 marks the row count request for this dataset.
				return new DiskIo(Original, Parent, Ds, -1, FontIndex, TValueType.DataSet, 0);
			}

			// This is only reached for columns other than row count.
			if (Ds == null || Ds.CopiedFiles == null)
			{
				// For other columns a missing dataset is only built when the caller asks for it;
				// otherwise the checks below handle it.
				if (CreateIfMissing)
				{
					EventQuery ds = FlxReport.TestTicks(DsName, Original);
					//if the destination cell is a table cell, this will look for the table in the last line.
					Ds = new PreludeScript(FileParameter.MeasureCore(FlxReport), ds.UpdatePosition(DataSet, FlxReport.CursorZoomIn, FlxReport.Ifstack), DataSet, new TXlsCellRange(1, 1, 1, 1), DsName, RealInput.Oldest, false, DsName, false);
					//Register this DataSet in the parent classes so they can find it.
					if (DataSet != null) DataSet.OnlyFor.GetMappings(Ds);
				}
			}


			bool IsRefColumn = string.Equals(ColName, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase);
			bool IsDsColumn = string.Equals(ColName, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase) || ColName.EndsWith("." + ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase);


			int Col = -1;
			if (Ds != null && Ds.CopiedFiles != null)
				Col = Ds.CopiedFiles.ReplyError(ColName);
			// An unresolved dataset or column falls back to the expression after the delimiter.
			// Without one, errors are reported in order: dataset not found, dataset not in range,
			// then column not found.
			if (Ds == null || Ds.CopiedFiles == null || (Col < 0) && !IsRefColumn && !IsDsColumn)  //if col==-1 it means the dataset where the cell is does not exist.
			{
				if (EString == null) //if exp==null, col==-1 there is no posibility to go to the next column.
				{
					if (Ds == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, DsName, Original);
					if (Ds.CopiedFiles == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotInRange, Original);
					FlxMessages.ThrowException(FlxErr.ErrColumNotFound, ColName, Ds.CopiedFiles.InterfaceType);
				}

				TOneCellValue exp = ThrowUtil.BinaryRead(ThrowUtil.TestQueryIn(Workbook, EString, ref RefPos), Workbook, Stack, RefPos, DataSet, FlxReport);

				return new MongoGridFS(Original, Parent, exp, FontIndex);
			}

			// -2 marks the row position column. The full dataset tag uses column 0, plus a detail
			// index resolved from the column name.
			if (IsRefColumn) return new DiskIo(Original, Parent, Ds, -2, FontIndex, TValueType.DataSet, 0);
			if (IsDsColumn) return new DiskIo(Original, Parent, Ds, 0, FontIndex, TValueType.FullDataSet, Ds.CopiedFiles.GetRelatedData(ColName));
			return new DiskIo(Original, Parent, Ds, Col, FontIndex, TValueType.DataSet, 0);
		}


		private static PreludeScript FindDataSet(PreludeScript DataSet, string DsName)
		{
			// Walks up the DownloadedPath chain from the current dataset, so only the current
			// dataset and its ancestors are matched.
			PreludeScript ds = DataSet;
			while (ds != null)
			{
				if (string.Equals(ds.DefaultClosed, DsName, StringComparison.OrdinalIgnoreCase)) return ds;
				ds = ds.DownloadedPath;
			}

			return null;
		}

		protected override void FileDelete(int Row, int Col, int RowOffset, int ColOffset, Emitter Result)
		{
			int Line = ColumnIndex;
			if (ColumnIndex >= 0 && DoAddTask == TValueType.FullDataSet || DoAddTask == TValueType.FullDataSetCaptions) Line = RefDataSet.CopiedFiles.EmptyComment(ColumnIndex + Result.ClassNameRegex, DetailIndex);

			object res = RefDataSet.CopiedFiles.SetUiManager(Line);
			string s = res as string;
			// Carriage returns in text values become spaces, as TypeMapFactory does for fixed
			// values.
			if (s != null && s.IndexOf('\r') >= 0)
				res = s.Replace('\r', ' ');
			// For full dataset tags Analytics carries a count from FieldTests, which the caller
			// uses alongside the value.
			if (DoAddTask == TValueType.FullDataSet) Result.Analytics = RefDataSet.CopiedFiles.FieldTests(DetailIndex);
			Result.CopyAborted = res;

			Result.SENTINEL = DoAddTask;
		}



		internal override PreludeScript TestBsonInt64()
		{
			return RefDataSet;
		}
	}
	#endregion

	internal class Wrapping: CaseExpr
	{
		/// <summary>
		/// This table is created in the constructor and owned here, so Dispose releases it, unlike
		/// the borrowed datasets in other tags.
		/// </summary>
		private readonly VersionClass CaptionTable;
		private readonly int DetailIndex;

		internal Wrapping(string TagText, TOneCellValue Parent, string DsName, int FontIndex, FlexCelReport FlxReport, string ColName)
			: base(TagText, TValueType.FullDataSetCaptions, FontIndex)
		{
			EventQuery ct = FlxReport.CanSprite(DsName);
			// Both a missing dataset and a dataset without a current table report
			// ErrDataSetNotFoundInExpression.
			if (ct == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, DsName, string.Empty);
			VirtualDataTable Table = ct.CurrentIndent;
			if (Table == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, DsName, string.Empty);

			CaptionTable = new VersionClass(DsName, Table, FlxReport.CursorZoomIn, FlxReport.Ifstack, null, string.Empty, FlxReport);

			DetailIndex = CaptionTable.GetRelatedData(ColName);
		}

		protected override void FileDelete(int Row, int Col, int RowOffset, int ColOffset, Emitter Result)
		{
			base.FileDelete(Row, Col, RowOffset, ColOffset, Result);
			Result.Analytics = CaptionTable.FieldTests(DetailIndex);
			// When FieldTests gives zero the value is null. Otherwise the caption is read at the
			// emitter's offset within the detail.
			if (Result.Analytics > 0)
				Result.CopyAborted = CaptionTable.GetUser(CaptionTable.EmptyComment(Result.ClassNameRegex, DetailIndex));
			else
				Result.CopyAborted = null;
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (CaptionTable != null) CaptionTable.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

	}

	internal class TypeMapFactory: CaseExpr
	{
		internal object BusyTimeout;

		internal TypeMapFactory(string TagText, TOneCellValue Parent, object aValue, int FontIndex)
			: base(TagText, TValueType.Property, FontIndex)
		{

			object o = aValue;
			string s = o as string; if (s != null && s.IndexOf('\r') >= 0) o = s.Replace('\r', ' '); //Newline is not allowed in some parts of RTF expressions.
			this.BusyTimeout = o;
		}

		protected override void FileDelete(int Row, int Col, int RowOffset, int ColOffset, Emitter Result)
		{
			Result.CopyAborted = BusyTimeout;
			Result.SENTINEL = DoAddTask;
		}
	}

	internal class SingletonCache: CaseExpr
	{
		private readonly TOneCellValue KeyValue;
		[Borrower]
		private readonly EventQuery LookupDs;
		private readonly TLookupFieldDefinition LookupDef;

		/// <summary>
		/// KeyValue is owned and disposed here. The lookup dataset is borrowed.
		/// </summary>
		private SingletonCache(string TagText, TOneCellValue Parent, string DsName, string KeyNames, TOneCellValue aKeyValue, string ResultField, int FontIndex, FlexCelReport FlxReport, string FullTag)
			: base(TagText, TValueType.Lookup, FontIndex)
		{
			this.KeyValue = aKeyValue;

			this.LookupDs = FlxReport.CanSprite(DsName);
			if (LookupDs == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, DsName, FullTag);

			int c = LookupDs.CurrentIndent.GetColumn(ResultField);
			if (c < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, ResultField, DsName);
			// The result column and every key column are resolved once here, and any missing name
			// stops construction.
			LookupDef = new TLookupFieldDefinition(GetKeyColumns(LookupDs.CurrentIndent, KeyNames, DsName), c, KeyNames);
		}

		private int[] GetKeyColumns(VirtualDataTable Table, string KeyNames, string DsName)
		{
			if (KeyNames == null) FlxMessages.ThrowException(FlxErr.ErrEmptyKeyNames);

			// Key names are comma separated and trimmed, so "Id, Year" gives two key columns,
			// matched in that order against the key values.
			string[] keynames = KeyNames.Split(',');
			if (keynames.Length < 1) FlxMessages.ThrowException(FlxErr.ErrEmptyKeyNames);

			int[] KeyCols = new int[keynames.Length];
			for (int i = 0; i < KeyCols.Length; i++)
			{
				string cName = keynames[i].Trim();
				int c = Table.GetColumn(cName);
				if (c < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, cName, DsName);
				KeyCols[i] = c;
			}

			return KeyCols;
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

		internal static SingletonCache SegmentEquals(ExcelFile Workbook, PersonList Stack, PreludeScript DataSet, FlexCelReport FlxReport, TOneCellValue Parent, TRichString Tag, TRichString ParamStr)
		{
			TRichString[] parms4 = new TRichString[4];
			int NeedPos = -1;

			// The four parameters are the dataset name, the key column names, the key value
			// expression and the result column.
			ThrowUtil.PerformClone(Tag, ParamStr, parms4);
			int kpos = -1;
			// The tag's font is taken only from a rich-text run starting at the first character;
			// otherwise -1 is passed.
			if (Tag.RTFRunCount > 0 && Tag.RTFRun(0).FirstChar == 0) kpos = Tag.RTFRun(0).FontIndex;

			return new SingletonCache(Tag.ToString(),
				Parent,
				parms4[0].ToString(),
				parms4[1].ToString(),
				ThrowUtil.BinaryRead(ThrowUtil.TestQueryIn(Workbook, parms4[2].Trim(), ref NeedPos), Workbook, Stack, NeedPos, DataSet, FlxReport),
				parms4[3].ToString(),
				kpos,
				FlxReport,
				Tag.ToString());
		}

		protected override void FileDelete(int Row, int Col, int RowOffset, int ColOffset, Emitter Result)
		{

			Result.SENTINEL = DoAddTask;

			// The key is evaluated into its own emitter sharing Result's ScrollMode, so it does
			// not disturb Result.
			Emitter e = new Emitter(Result.ScrollMode);
			KeyValue.TestBitmap(Row, Col, RowOffset, ColOffset, e);

			object FindValue = null;

			// An array result supplies one value per key column. Any other result is used as a
			// single key.
			object[] FindValues = e.CopyAborted as object[];
			if (FindValues != null) FindValue = LookupDs.CurrentIndent.Lookup(LookupDef, FindValues, LookupDs.Queries);
			else FindValue = LookupDs.CurrentIndent.Lookup(LookupDef, new object[] { e.CopyAborted }, LookupDs.Queries);

			// When no record matches, the result is null.
			if (FindValue == null) { Result.CopyAborted = null; return; }

			object res = FindValue;
			string s = res as string;
			if (s != null && s.IndexOf('\r') >= 0)
				res = s.Replace('\r', ' ');
			Result.CopyAborted = res;
		}
	}
}
