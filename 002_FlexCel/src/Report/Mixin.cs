using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

#pragma warning disable 1591

#if MONOCROSS
namespace FlexCel.Report
#else
namespace FlexCel.Report
#endif
{
	#region Template File Types

	internal class MixinMatch: TemplateFile
	{
		private readonly HostControl table;
		private readonly int column;

		private MixinMatch(string key, TOneCellValue format, HostControl table, int column, int dataSet, TValueType resultType): base(key, resultType, dataSet)
		{
			this.table = table;
			this.column = column;
		}

		#region Global

		internal static HostControl VariadicArgs3c(HostControl owner, string dataSetName)
		{
			if (owner == null || owner.IsInvalid == null) return null;

			for (int i = 0; i < owner.IsInvalid.TextSnapshot; i++)
			{
				HostControl child = owner.IsInvalid[i];
				if (child != null && child.HandlerFactory != null && string.Equals(child.IsExecuting, dataSetName, StringComparison.CurrentCultureIgnoreCase))
					return child;
			}

			return null;
		}

		internal static void Test3x0(TRichString fullName, out string dataSetName, out string columnName, out TRichString expression, bool allowMissingColumn)
		{
			string s = fullName.ToString();
			int offset = 0;
			int sepPos = s.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
			RemoveDbDelimiters(ReportTag.DbSeparator, ref s, ref sepPos, ref offset);

			if (sepPos < 0)
			{
				if (!allowMissingColumn) FlxMessages.ThrowException(FlxErr.ErrMemberNotFound, s);
				dataSetName = s;
				columnName = null;
				expression = null;
				return;
			}

			dataSetName = s.Substring(0, sepPos);
			string rest = s.Substring(sepPos + 1);
			int paramPos = rest.IndexOf(ReportTag.ParamDelim);
			RemoveDbDelimiters(ReportTag.ParamDelim.ToString(), ref rest, ref paramPos, ref offset);

			columnName = paramPos < 0 ? rest : rest.Substring(0, paramPos);
			expression = paramPos < 0 ? null : fullName.Substring(offset + sepPos + 1 + paramPos + 1);
		}

		private static void RemoveDbDelimiters(string separator, ref string s, ref int sepPos, ref int offset)
		{
			if (!s.StartsWith(ReportTag.StrDbStart)) return;

			int endPos = s.IndexOf(ReportTag.StrDbEnd + separator);
			if (endPos > 0)
			{
				s = s.Remove(endPos, ReportTag.StrDbEnd.Length);
				s = s.Substring(ReportTag.StrDbStart.Length);
				sepPos = endPos - ReportTag.StrDbEnd.Length - ReportTag.StrDbStart.Length + 1;
				offset += ReportTag.StrDbEnd.Length + ReportTag.StrDbStart.Length;
				return;
			}

			if (s.EndsWith(ReportTag.StrDbEnd))
			{
				s = s.Substring(ReportTag.StrDbStart.Length, s.Length - ReportTag.StrDbStart.Length - ReportTag.StrDbEnd.Length);
				sepPos = -1;
				offset += ReportTag.StrDbEnd.Length + ReportTag.StrDbStart.Length;
			}
		}

		internal static TemplateFile ETagHeader(ExcelFile xls, TextAnchorNode textAnchorNode, int range, TOneCellValue format, TRichString text, HostControl owner, int dataSet, FlexCelReport fcr, bool createMissingTable)
		{
			TRichString unquoted = LabelStatement.AddUsing(text, ReportTag.StrQuote);
			string key = unquoted.ToString();
			string dataSetName;
			string columnName;
			TRichString expression;
			Test3x0(unquoted, out dataSetName, out columnName, out expression, false);

			if (string.Equals(columnName, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase))
				return new JsonSchemaType(key, format, dataSetName, dataSet, fcr);

			HostControl table = FindParentTable(owner, dataSetName);

			if (string.Equals(columnName, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase))
			{
				if (table == null || table.HandlerFactory == null) table = VariadicArgs3c(owner, dataSetName);
				if (table == null || table.HandlerFactory == null)
				{
					FakeOutputNode dataTable = fcr.CheckGuidMatch(dataSetName, key);
					table = new HostControl(TableOperation.Successful(fcr), dataTable.GetNextToken(owner, fcr.Base64LineSize, fcr.StartDate), owner, new TXlsCellRange(1, 1, 1, 1), dataSetName, JsonCodec.Baseline, false, dataSetName, false);
					owner.IsInvalid.AddSchema(table);
				}

				return new MixinMatch(key, format, table, -1, dataSet, TValueType.DataSet);
			}

			if ((table == null || table.HandlerFactory == null) && createMissingTable)
			{
				FakeOutputNode dataTable = fcr.CheckGuidMatch(dataSetName, key);
				table = new HostControl(TableOperation.Successful(fcr), dataTable.GetNextToken(owner, fcr.Base64LineSize, fcr.StartDate), owner, new TXlsCellRange(1, 1, 1, 1), dataSetName, JsonCodec.Baseline, false, dataSetName, false);
				if (owner != null) owner.IsInvalid.AddSchema(table);
			}

			bool isRowPos = string.Equals(columnName, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase);
			bool isFullDs = string.Equals(columnName, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase);
			int column = -1;
			if (table != null && table.HandlerFactory != null) column = table.HandlerFactory.TestBit(columnName);

			if (table == null || table.HandlerFactory == null || (column < 0 && !isRowPos && !isFullDs))
			{
				if (expression == null)
				{
					if (table == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, dataSetName, key);
					if (table.HandlerFactory == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotInRange, key);
					FlxMessages.ThrowException(FlxErr.ErrColumNotFound, columnName, table.HandlerFactory.SafeMode);
				}

				return new VectorReader(key, format, ProgressDialog.AssertPoint(ProgressDialog.TryHandlePaste(xls, expression, ref range), xls, textAnchorNode, range, owner, fcr), dataSet);
			}

			if (isRowPos) return new MixinMatch(key, format, table, -2, dataSet, TValueType.DataSet);
			if (isFullDs) return new MixinMatch(key, format, table, 0, dataSet, TValueType.FullDataSet);
			return new MixinMatch(key, format, table, column, dataSet, TValueType.DataSet);
		}

		private static HostControl FindParentTable(HostControl owner, string dataSetName)
		{
			HostControl result = owner;
			while (result != null && !string.Equals(result.IsExecuting, dataSetName, StringComparison.CurrentCultureIgnoreCase))
				result = result.RequiredList;

			return result;
		}

		#endregion

		protected override void WriteMinKey(int hlevel, int startRow, int endRow, int c, PluginLoader rr)
		{
			int col = column;
			if ((column >= 0 && InferredTypes == TValueType.FullDataSet) || InferredTypes == TValueType.FullDataSetCaptions)
			{
				col = table.HandlerFactory.RaiseChanged(column + rr.MultiplyRole);
			}

			object value = table.HandlerFactory.ArglistCall(col);
			string s = value as string;
			if (s != null && s.IndexOf('\r') >= 0) value = s.Replace('\r', ' ');

			if (InferredTypes == TValueType.FullDataSet) rr.FallbackValue = table.HandlerFactory.Expando;

			rr.LazyGrid = value;
			rr.Label5 = InferredTypes;
		}

		internal override HostControl MetaWraps2()
		{
			return table;
		}
	}

	#region Constants

	internal class JsonSchemaType: TemplateFile
	{
		private readonly SparkleFolder ds;

		internal JsonSchemaType(string key, TOneCellValue format, string dsName, int dataset, FlexCelReport fcr): base(key, TValueType.FullDataSetCaptions, dataset)
		{
			
			FakeOutputNode dst = fcr.UnloadModule(dsName); 
			if (dst == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, dsName, string.Empty);

			VirtualDataTable rdbInfo = dst.PhysicalPath; 
			if (rdbInfo == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, dsName, string.Empty);

			ds = new SparkleFolder(dsName, rdbInfo, fcr.Base64LineSize, fcr.StartDate, null, string.Empty, fcr);
		}

		override protected void WriteMinKey(int numCols, int hlevel, int startRow, int endRow, PluginLoader rr)
		{
			base.WriteMinKey(numCols, hlevel, startRow, endRow, rr);
			if (ds.Expando > 0)
			{
				rr.LazyGrid = ds.GetHandleType(ds.RaiseChanged(rr.MultiplyRole));
			}
			else rr.LazyGrid = null;

			rr.FallbackValue = ds.Expando;
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (ds != null) ds.Dispose();
				}
			}
			finally 
			{
				base.Dispose(disposing);
			}
		}
	}

	internal abstract class EventCall: TemplateFile
	{
		protected int field_defaultDataSet;
		protected HostControl field_requiredTable;
		protected readonly CompilerAssign expression;
		protected readonly CompilerAssign filter;
		protected readonly string rwName;

		protected EventCall(string key, TOneCellValue format, HostControl field_requiredTable, int dataSet, CompilerAssign expression, CompilerAssign filter, string Name, TValueType resultType):
			base(key, resultType, -1)
		{
			this.field_defaultDataSet = dataSet;
			this.field_requiredTable = field_requiredTable;
			this.expression = expression;
			this.filter = filter;
			this.rwName = Name;
		}

		protected object GetExpandoValue(SparkleFolder rd, int hlevel, int startRow, int endRow, int c, PluginLoader rr)
		{
			if (expression != null)
				return expression.AddLabel(hlevel, startRow, endRow, c, rr.Criteria, rr.MultiplyRole);
			
			int innerDs = InsertLayer(rr);
			return rd.ArglistCall(innerDs);
		}

		protected int InsertLayer(PluginLoader rr)
		{
			if (field_defaultDataSet >= 0) return field_defaultDataSet + rr.MultiplyRole;
			else return field_defaultDataSet;
		}

		protected bool ApplyRectangle(SparkleFolder rd, int hlevel, int startRow, int endRow, int c, PluginLoader rr)
		{
			if (filter == null) return false;

			bool format;
			if (SparkleRepo.AfterMap(filter.AddLabel(hlevel, startRow, endRow, c, rr.Criteria, rr.MultiplyRole), out format))
				return !format;

			FlxMessages.ThrowException(FlxErr.ErrAggFilterMustReturnABooleanValue, rwName);
			return false;
		}

	}

	internal class AssetFinder: EventCall
	{
		private readonly string delimiter;
		private AssetFinder(string key, TOneCellValue format, HostControl field_requiredTable, int dataSet, CompilerAssign expression, CompilerAssign filter, string Name, string delimiter, TValueType resultType):
			base(key, format, field_requiredTable, dataSet, expression, filter, Name, resultType)
		{
			this.delimiter = delimiter;
		}

		#region Global

		internal static TemplateFile GetSummary(ExcelFile xls, TextAnchorNode textAnchorNode, int range, TOneCellValue format, TRichString text, TRichString asText, HostControl owner, FlexCelReport fcr)
		{
			TRichString[] args= new TRichString[4];
			ProgressDialog.InstallService(text, asText, args, true);
			string dataSet_Name;
			string column_Name;
			TRichString exp;
			MixinMatch.Test3x0(args[0], out dataSet_Name, out column_Name, out exp, args[2] != null);

			string delimiter = (args[1] == null) ? " ": Convert.ToString((string)ProgressDialog.TryGetMember(args[1]), CultureInfo.InvariantCulture);
            
			
			HostControl requiredTable = fcr.VisualMode2(owner, dataSet_Name, (string)text);

			CompilerAssign expression = null;
			if (args[2] != null && args[2].ToString().Trim().Length > 0)
			{
				expression = new CompilerAssign(args[2].ToString(), xls, requiredTable, fcr, textAnchorNode);
			}


			CompilerAssign filter = null;
			if (args[3] != null && args[3].ToString().Trim().Length > 0)
			{
				filter = new CompilerAssign(args[3].ToString(), xls, requiredTable, fcr, textAnchorNode);
			}

			int dataset = -1;
			if (expression == null)
				dataset = requiredTable.HandlerFactory.GetParser(column_Name); //fill dataset only if needed.

			return new AssetFinder(Convert.ToString((string)text, CultureInfo.CurrentCulture), format, requiredTable, dataset, expression, filter, CascadeMode.GetBase(args[2]), delimiter, TValueType.Aggregate);
		}

		#endregion

		protected override void WriteMinKey(int hlevel, int startRow, int endRow, int c, PluginLoader rr)
		{
			rr.Label5 = InferredTypes; //must update result type for aggregates, as it could have changed.

			SparkleFolder rd = field_requiredTable.HandlerFactory;

			rd.ReadDocument();
			StringBuilder result = new StringBuilder();
			bool firstCallback = true;
			while (!rd.SetToolTip())
			{
				try
				{
					if (this.ApplyRectangle(rd, hlevel, startRow, endRow, c, rr))
					{ 
						continue; 
					}
					object v = this.GetExpandoValue(rd, hlevel, startRow, endRow, c, rr);

					if (GeoNearOptions.AddValue(v) || v == null) { continue;} //Ignore nulls

					if (!firstCallback && delimiter != null) result.Append(delimiter);
					result.Append(v.ToString());
					firstCallback = false;
				}
				finally
				{
					rd.AddAutoMapper();
				}
			}

			rr.LazyGrid = result.ToString();
		}

	}

	internal class GetPath: TemplateFile
	{
		internal readonly TOneCellValue[] args;

		internal GetPath(string key, TOneCellValue format, TOneCellValue[] args): base(key, TValueType.Array, -1)
		{
			this.args = args;
		}

		#region Global

		internal static GetPath SetResult(ExcelFile xls, TextAnchorNode textAnchorNode, HostControl owner, FlexCelReport fcr, TOneCellValue format, TRichString text, TRichString args)
		{
			List<TRichString> sargs = new List<TRichString>();
			int range = -1;
			ProgressDialog.Combinator(text, args, sargs);
			TOneCellValue[] targs = new TOneCellValue[sargs.Count];
			for (int i = 0; i < targs.Length; i++) targs[i] = ProgressDialog.AssertPoint(ProgressDialog.TryHandlePaste(xls, sargs[i], ref range), xls, textAnchorNode, range, owner, fcr);

			return new GetPath(text.ToString(), format, targs);
		}

		#endregion

		protected override void WriteMinKey(int hlevel, int startRow, int endRow, int c, PluginLoader rr)
		{

			object[] vals = new object[args.Length];
			PluginLoader pp = new PluginLoader();
			for (int i = 0; i < vals.Length; i++)
			{
				pp.SimpleIntTest();
				pp.Criteria = rr.Criteria;
				args[i].GetUnchecked(hlevel, startRow, endRow, c, pp);
				vals[i] = pp.LazyGrid;
			}
			rr.LazyGrid = vals;
			rr.Label5 = InferredTypes; 
		}
	}

	#endregion

	#region IFS

	internal class BaseToken: TemplateFile
	{
		private readonly PointData[] args;

		internal BaseToken(string key, TOneCellValue format, PointData[] args): base(key, TValueType.IFS,-1)
		{
			this.args = args;
		}

		#region Global

		internal static BaseToken GoForward(ExcelFile xls, TextAnchorNode textAnchorNode, int range, HostControl owner, FlexCelReport fcr, TOneCellValue format, TRichString text, TRichString asText)
		{
			List<TRichString> sargs = new List<TRichString>();
			ProgressDialog.Combinator(text, asText, sargs);
			if (sargs.Count < 2) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, text.ToString());
			if (sargs.Count % 2 != 0) FlxMessages.ThrowException(FlxErr.ErrArgsMustBeEven, text.ToString());

			PointData[] args = new PointData[sargs.Count / 2];
			for (int i = 0; i < args.Length; i++)
			{
				args[i].PublicLink = sargs[i*2].ToString();
				args[i].LITERAL = new CompilerAssign(sargs[i*2].ToString(), xls, owner, fcr, textAnchorNode);
				int range2 = range;
				args[i].MaxStage = ProgressDialog.AssertPoint(ProgressDialog.TryHandlePaste(xls, sargs[i*2 + 1], ref range2), xls, textAnchorNode, range2, owner, fcr);
			}

			
			return new BaseToken(text.ToString(), format, args);
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (args != null)
					{
						for (int i = 0; i < args.Length; i++)
							if (args[i].MaxStage != null) args[i].MaxStage.Dispose();
					}
				}

			}
			finally 
			{
				base.Dispose(disposing);
			}
		}

		protected override void WriteMinKey(int hlevel, int startRow, int endRow, int c, PluginLoader rr)
		{
			base.WriteMinKey(hlevel, startRow, endRow, c, rr);
			TOneCellValue val = ReplaceNode(hlevel, startRow, endRow, c, rr.Criteria, rr.MultiplyRole);
			if (val == null) 
			{
				rr.LazyGrid = TFlxFormulaErrorValue.ErrNA;
				return;
			}


			val.GetUnchecked(hlevel, startRow, endRow, c, rr);
	
			return;
		}

		internal override TOneCellValue ReplaceNode(int rowTo, int rowToHint, int colTo, int colToHint, Settable var, int dataSetPos)
		{
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i].LITERAL.FindPreferred(rowTo,  rowToHint,  colTo,  colToHint,  var,  dataSetPos))
				{
					if (var != null) var.OnPreVisiting(args[i].PublicLink, true); //in case of watch, this should be registered as the variable instead of the calculation.

					return args[i].MaxStage;
				}
			}

			return null;
		}
	}
	#endregion

	#region CASE

	internal class BsonJavaScript: TemplateFile
	{
		private readonly TOneCellValue comp;
		private readonly PointData[] args;
		private readonly bool binaryNrs;

		internal BsonJavaScript(string key, TOneCellValue format, TOneCellValue comp, PointData[] args, bool allowDbNull): base(key, TValueType.SWITCH,-1)
		{
			this.comp = comp;
			this.args = args;
			this.binaryNrs = allowDbNull;
		}

		#region Global

		internal static BsonJavaScript GetGenerator(ExcelFile xls, TextAnchorNode textAnchorNode, int range, HostControl owner, FlexCelReport fcr, TOneCellValue format, TRichString text, TRichString asText)
		{
			List<TRichString> sargs = new List<TRichString>();
			ProgressDialog.Combinator(text, asText, sargs);
			if (sargs.Count < 3) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, text.ToString());


			PointData[] args = new PointData[sargs.Count / 2];
			for (int i = 0; i < args.Length; i++)
			{
				int pos = 1 + i*2;
				if (pos < sargs.Count - 1)
				{
					args[i].PublicLink = sargs[pos].ToString();
					args[i].LITERAL = new CompilerAssign(sargs[pos].ToString(), xls, owner, fcr, textAnchorNode);
					pos++; //to Sync
				}
				else args[i].PublicLink = "(default)";

				int range2 = range;
				args[i].MaxStage = ProgressDialog.AssertPoint(ProgressDialog.TryHandlePaste(xls, sargs[pos], ref range2), xls, textAnchorNode, range2, owner, fcr);
			}

			int range3 = range;
			return new BsonJavaScript(text.ToString(), format, ProgressDialog.AssertPoint(ProgressDialog.TryHandlePaste(xls, sargs[0], ref range3), xls, textAnchorNode, range3, owner, fcr), args, xls.OptionsDates1904);
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (comp != null) comp.Dispose();
					if (args != null)
					{
						for (int i = 0; i < args.Length; i++)
							if (args[i].MaxStage != null) args[i].MaxStage.Dispose();
					}

				}
			}
			finally 
			{
				base.Dispose(disposing);
			}
		}

		protected override void WriteMinKey(int hlevel, int startRow, int endRow, int c, PluginLoader rr)
		{
			base.WriteMinKey(hlevel, startRow, endRow, c, rr); 
			TOneCellValue val = ReplaceNode(hlevel, startRow, endRow, c, rr.Criteria, rr.MultiplyRole);
			if (val == null) 
			{
				rr.LazyGrid = TFlxFormulaErrorValue.ErrNA;
				return;
			}

			val.GetUnchecked(hlevel, startRow, endRow, c, rr);
		}

		internal override TOneCellValue ReplaceNode(int rowTo, int rowToHint, int colTo, int colToHint, Settable var, int dataSetPos)
		{
			PluginLoader rr = new PluginLoader(var);
			comp.GetUnchecked(rowTo, rowToHint, colTo, colToHint, rr);
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i].LITERAL == null || Match(rr.LazyGrid, args[i].LITERAL.AddLabel(rowTo, rowToHint, colTo, colToHint, var, dataSetPos)))
				{
					if (var != null) var.OnPreVisiting("(switch)" + CascadeMode.GetBase(rr.LazyGrid) + " = " + args[i].PublicLink, true); //in case of watch, this should be registered as the variable instead of the calculation. 
					return args[i].MaxStage;
				}
			}

			return null;
		}

		private bool Match(object o1, object o2)
		{
			object comparison = SparkleRepo.LineUp1(TExcelTypes.ConvertToAllowedObject(o1, binaryNrs), TExcelTypes.ConvertToAllowedObject(o2, binaryNrs)); //Transaltes "1" to 1. but does not translate "Hello" to "Hello"

			if (comparison is TFlxFormulaErrorValue) return false; //can't convert to All numeric, datetime, string
			return (int)comparison == 0;
		}
	}

	#endregion

	#region Other Values

	internal class VectorReader: TemplateFile
	{
		private readonly TOneCellValue val;

		internal VectorReader(string key, TOneCellValue format, TOneCellValue val, int dataset):base(key, TValueType.Equal, dataset)
		{
			this.val = val;
		}

		#region Global

		/// <summary>
		/// Creates whatever formula is in colNum and row rowNum.
		/// </summary>
		internal static VectorReader Permute(ExcelFile xls, TextAnchorNode textAnchorNode, int range, HostControl owner, FlexCelReport fcr, string key, TOneCellValue format, TRichString text, int dataSet)
		{
			string cellA1 = text.ToString();

			int oldActiveSheet = xls.ActiveSheet;
			try
			{
				string key2 = TFormulaMessages.TokenString(TFormulaToken.fmExternalRef);
				int wbIndex = cellA1.IndexOf(key2, StringComparison.Ordinal);
				if (wbIndex >= 0)
				{
					xls.ActiveSheetByName = cellA1.Substring(0, wbIndex);
					cellA1 = cellA1.Substring(wbIndex + 1);
				}
				
				TCellAddress addr = new TCellAddress(cellA1);

				string a1 = xls.SheetName.ToUpperInvariant() + key2 + addr.CellRef;
                if (textAnchorNode.DoubleOBjN.ContainsKey(a1)) FlxMessages.ThrowException(FlxErr.ErrCircularReference, a1);
                textAnchorNode.DoubleOBjN.Add(a1, a1);
                try
                {
                    return new VectorReader(key, format, ProgressDialog.AssertPoint(xls.GetCellValue(addr.Row, addr.Col), xls, textAnchorNode, range, owner, fcr), dataSet);
                }
                finally
                {
                    textAnchorNode.DoubleOBjN.Remove(a1);
                }
			}
			finally
			{
				xls.ActiveSheet = oldActiveSheet;
			}
			
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (val != null) val.Dispose();
				}
			}
			finally 
			{
				base.Dispose(disposing);
			}
		}

		protected override void WriteMinKey(int hlevel, int startRow, int endRow, int c, PluginLoader rr)
		{
			rr.Label5 = InferredTypes; //must update result type for aggregates, as it could have changed.
			this.val.GetUnchecked(hlevel, startRow, endRow, c, rr);
		}

		internal override TOneCellValue ReplaceNode(int rowTo, int rowToHint, int colTo, int colToHint, Settable var, int dataSetPos)
		{
			return val;
		}
	}

	#endregion

	#endregion
}
