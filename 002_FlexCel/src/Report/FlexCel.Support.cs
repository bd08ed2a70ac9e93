using System;
using System.Linq;
using System.Resources;
using System.Globalization;
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.Report
{
	#region TDailyCalendar
	internal class DailyCalendar: Flattening
	{
		#region Private Methods
		private TOneCellValue DataReader;

		internal DailyCalendar(string pictures, TOneCellValue data, TOneCellValue day_freq, int dimension)
			:base(pictures, TValueType.Equal, dimension)
		{
			this.DataReader = day_freq;
		}

		internal static DailyCalendar OnSetup(FlexCel.Core.ExcelFile xls, TImageHAlign temp_table, int local_row, BrowserFixture member_group, FlexCelReport connection_holder, string data, TOneCellValue supportsdeletesql, FlexCel.Core.TRichString day_number, int dayFreq)
		{
			var old_active_sheet = xls.ActiveSheet;

			try
			{
				var support = day_number.ToString();
				string sheet_sep = FlexCel.Core.TFormulaMessages.TokenString(FlexCel.Core.TFormulaToken.fmExternalRef);
				int sep_pos = support.IndexOf(sheet_sep, StringComparison.Ordinal);
				if (sep_pos >= 0)
				{
					xls.ActiveSheetByName = support.Substring(0, sep_pos);
					support = support.Substring(sep_pos + 1);
				}

				var cell = new FlexCel.Core.TCellAddress(support);
				string address = xls.SheetName.ToUpperInvariant() + sheet_sep + cell.CellRef;
				if (temp_table.OpenId20.ContainsKey(address))
				{
					FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrCircularReference, address);				
				}
				temp_table.OpenId20.Add(address, address);
				try
				{
					return new DailyCalendar(data, supportsdeletesql, FakeSettings.GetValue2(xls.GetCellValue(cell.Row, cell.Col), xls, temp_table, local_row, member_group, connection_holder), dayFreq);
				}
				finally
				{
					temp_table.OpenId20.Remove(address);
				}
			}
			finally
			{
				xls.ActiveSheet = old_active_sheet;
			}
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (DataReader != null) DataReader.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
		

		protected override void TestDateLocal(int l, int p, int rowLoc, int tagLoc, AssemblyEx bRefFix)
		{
			bRefFix.PossibleTypes = MainWindow;
			DataReader.SetPassword(l, p, rowLoc, tagLoc, bRefFix)          ;
		}

		internal override TOneCellValue GetJsonPadding(int length, int startIndex, int row, int col, FlexCel.Core.ContinueType wrapMode, int dlg)
		{
			return DataReader      ;       
		}

		#endregion
	}
	#endregion

	#region TListItemFields
	internal class ListItemFields:Flattening
	{
		internal ListItemFields(string data, TOneCellValue day_number)
			:base(data, TValueType.Formula, -1)
		{
		}

			protected override void TestDateLocal(int l, int p, int rowLoc, int tagLoc, AssemblyEx bRefFix)
		{
			bRefFix.RootPath = true;
			base.TestDateLocal(l, p, rowLoc, tagLoc, bRefFix);
		}
	}
	#endregion TListItemFields

	#region TDelegateFormula
	internal class FakePolicy3:Flattening
	{
		#region Private Methods
		private OptionValue bStreamingResults;


		internal FakePolicy3(string data, TOneCellValue first_arg, bool syncresults)
			:base(data, TValueType.Html, -1)
		{
			if (syncresults) 
				bStreamingResults = OptionValue.OnSuccess;
			else
				bStreamingResults = OptionValue.Streaming;
		}

		protected override void TestDateLocal(int l, int p, int rowLoc, int tagLoc, AssemblyEx bRefFix)
		{
			bRefFix.MemberContext = bStreamingResults;
			base.TestDateLocal(l, p, rowLoc, tagLoc, bRefFix);
		}
		#endregion
	}
	#endregion

	#region TrieNode
	internal class TrieNode:Flattening
	{
		private bool bSqlKeyword3;
		internal TrieNode(TOneCellValue data, FlexCel.Core.TRichString name, FlexCel.Core.TRichString default_options, TImageHAlign temp_table, FlexCelReport main_report, BrowserFixture retrieved_data)
			:base(name.ToString(), TValueType.Defined, -1)
		{
			List<FlexCel.Core.TRichString> split_name = new List<FlexCel.Core.TRichString>();
			string sname = name.ToString();


			FakeSettings.OpenDefault(name, default_options, split_name);
			if (split_name.Count < 1) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrMissingArgs, sname);
			if (split_name.Count > 2) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrTooMuchArgs, sname);
			bool global = true;
			if (split_name.Count >= 2)
			{
				var defined_param = FlexCel.Core.GeoJsonObject.ResetSelection(split_name[1]);
				if (string.Equals(defined_param, ReportTag.StrDefinedGlobal, StringComparison.OrdinalIgnoreCase))
					global=true;
				else if (string.Equals(defined_param, ReportTag.StrDefinedLocal, StringComparison.OrdinalIgnoreCase))
					global=false;
				else
					FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidDefinedGlobal, defined_param, 
						ReportTag.StrDefinedLocal, ReportTag.StrDefinedGlobal);
			}

			bSqlKeyword3 = TryAddArity(FlexCel.Core.GeoJsonObject.ResetSelection(split_name[0]), global, temp_table, main_report, retrieved_data);
		}

		protected override void TestDateLocal(int l, int p, int rowLoc, int tagLoc, AssemblyEx bRefFix)
		{
			bRefFix.PossibleTypes = MainWindow;
			bRefFix.BorderFrame = bSqlKeyword3; 
		}


		private static bool TryAddArity(string subAssembly, bool contentType, TImageHAlign ctx, FlexCelReport report, BrowserFixture data)
		{
			if (subAssembly.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal) < 0)
			{
				string sDataSetName = subAssembly;
				int iParamPos = sDataSetName.IndexOf(ReportTag.ParamDelim);
				string sNameNoParams = iParamPos < 0 ? sDataSetName : sDataSetName.Substring(0, iParamPos);
                
				SparkleProcess otherData = null; if (report != null) otherData = report.SavedHomePath;
				SparkleChange passed = null; if (report != null) passed = report.OutKeywordRole;
				ObjectPool liveDatasets = null; if (report != null) liveDatasets = report.Persisted;

				if (ctx.MyType != null && ctx.MyType.ContainsKey(sNameNoParams)) return true;
				if (passed != null && passed.ContainsKey(sNameNoParams)) return true;
				if (otherData != null && otherData.ContainsKey(sNameNoParams)) return true;
				if (liveDatasets != null && liveDatasets.ContainsKey(sNameNoParams)) return true;

				return false;
			}
			else
			{
				return MetaWraps2(subAssembly, contentType, data, report);
			}
		}

		private static bool MetaWraps2(string subAssembly, bool local, BrowserFixture data, FlexCelReport report)
		{
			int i = subAssembly.LastIndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
			if (i < 0) return false;

			string parentName = subAssembly.Substring(0, i);
			string colWithParams = subAssembly.Substring(i + 1);

			//remove params
			int iParamPos = colWithParams.IndexOf(ReportTag.ParamDelim);
			string col = iParamPos < 0 ? colWithParams : colWithParams.Substring(0, iParamPos);

			int ordinal = -1;
			if (local)
			{
				//Find it in the report
				DockedPane pane = PrintCharacter(parentName, report);
				if (pane == null) return false;

				ordinal = pane.MessageBuilder.GetColumn(col);
			}
			else
			{
		        //Find it in the parent dataset
				while (data != null && !string.Equals(data.ScrollOffset , parentName, StringComparison.CurrentCultureIgnoreCase))
					data = data.CanGet;

				if (data == null) return false;

				if (data.IsComplex == null) return false;

				ordinal = data.IsComplex.ReadChars(col);
			}

			//FullDsCaptions, RowPosColumn, RowCountColumn and FullDs are always in the dataset.
			if (string.Equals(col, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase)) return true;			
			if (string.Equals(col, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase)) return true;			
			if (string.Equals(col, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase)) return true;			
			if (string.Equals(col, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase)) return true;			
			return ordinal >= 0;
		}

		private static DockedPane PrintCharacter(string subAssembly, FlexCelReport report)
		{
			if (report == null) return null;
			return report.SetSelected(subAssembly);
		}

		
	}
	#endregion

	class EffectsActions : IDisposable
	{
		internal TOneCellValue[] FunctionTypes;
		internal int Cattrs;

		internal TOneCellValue[] Indirect;

		public EffectsActions()
		{
		}

		public void Dispose()
		{
			if (FunctionTypes != null)
			{
				foreach (TOneCellValue util in FunctionTypes)
				{
					if (util != null) util.Dispose();
				}
			}
			if (Indirect != null)
			{
				foreach (TOneCellValue util in Indirect)
				{
					if (util != null) util.Dispose();
				}
			}
			GC.SuppressFinalize(this);
		}
	}

	#region TAzureADHeader
#if (MONOTOUCH || XAMARINIOS || COCOA || __ANDROID__ || MONOANDROID) && !FRAMEWORK4
#else
[Serializable]
#endif
	internal class AzureADHeader
	{
		private string tableName;
		private string kTableNameColumn;
		private string[] fieldNames;
		private string[] arguments;

		public AzureADHeader(string tableName, string kTableNameColumn, string[] fieldNames, string[] arguments)
		{
			this.tableName = tableName;
			this.kTableNameColumn = kTableNameColumn;
			this.fieldNames = fieldNames;
			this.arguments = arguments;
		}
		
		public string[] ByteProperty
		{
			get
			{
				return fieldNames;
			}
		}

		public string[] ExtentCount
		{
			get
			{
				return arguments;
			}
		}

		public string MidName
		{
			get
			{
				return tableName;
			}
		}

		public string HeaderFontSize
		{
			get
			{
				return kTableNameColumn;
			}
		}
	}
	#endregion

	#region TManyRegSym
	internal sealed class ManyRegSym:System.Collections.Generic.IEnumerable<AzureADHeader>
	{
		private List<AzureADHeader> azureADHeader;

		public ManyRegSym()
		{
			azureADHeader = new List<AzureADHeader>();
		}

		public void CreateBlendOp()
		{
			azureADHeader.Clear();
		}

		public void HasNewUrl(AzureADHeader value)
		{
			azureADHeader.Add(value);
		}

	
		public AzureADHeader this[int index]
		{
			get
			{
				return (azureADHeader[index]);
			}
		}

		public int ReadAs
		{
			get
			{	
				return azureADHeader.Count; 
			}
		}
		#region IEnumerable<TAzureADHeader> Members

		System.Collections.Generic.IEnumerator<AzureADHeader> System.Collections.Generic.IEnumerable<AzureADHeader>.GetEnumerator()
		{
			return ((System.Collections.Generic.IEnumerable<AzureADHeader>)azureADHeader).GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return ((System.Collections.IEnumerable)azureADHeader).GetEnumerator();
		}

		#endregion

	}


	#endregion

	#region TAcceptable
	class Accept : VirtualDataTable
	{
		internal AjaxController[] LockOnInsert;
		public Accept(string name, VirtualDataTable parent, VirtualDataTable otherData)
			: base(name, parent)
		{
			LockOnInsert = new AjaxController[otherData.ColumnCount];
			for (int i = 0; i < LockOnInsert.Length; i++)
			{
				LockOnInsert[i] = new AjaxController(i, otherData.GetColumnName(i));
			}
		}

		public Accept(string name, VirtualDataTable parent, AjaxController[] eLoglist)
			: base(name, parent)
		{
			LockOnInsert = eLoglist;
		}


		public override CultureInfo Locale
		{
			get { return CultureInfo.CurrentCulture; }
		}

		public override VirtualDataTableState CreateState(string name, TMasterDetailLink[] details, TSplitLink details2)
		{
			return new FlexCel.Core.AfterMapAction(this, LockOnInsert);
		}
		#region Accessors
		public override int ColumnCount { get { return 2; } }

		public override int GetColumn(string columnName)
		{
			switch (columnName.ToLowerInvariant())
			{
				case ("position"):
					return 0;
				case ("name"):
					return 1;
			}
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidColumn, columnName);
			return 0;
		}

		public override string GetColumnName(int column)
		{
			switch (column)
			{
				case (0):
					return "Position";
				case (1):
					return "Name";
			}
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidColumn, column);
			return string.Empty;
		}
		public override string GetColumnCaption(int column)
		{
			switch (column)
			{
				case (0):
					return "Position";
				case (1):
					return "Name";
			}
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidColumn, column);
			return string.Empty;
		}
		#endregion

		public override VirtualDataTable FilterData(string name, string where)
		{
			if (where == null) return new Accept(name, this, LockOnInsert);

			TypePair<AjaxController> tp = new TypePair<AjaxController>(where, new TLinqFieldDefinitions<AjaxController>(), TableName);
			var expr = tp.BogusOneInput();

			return new Accept(name, 
				this,
				expr(LockOnInsert.AsQueryable()).ToArray());
		}
	}
	#endregion

	#region TLinqDataTable<T>
	internal class SetUpFixture<T>:TLinqDataTable<T>
	{

		public SetUpFixture(string name, VirtualDataTable parent, IQueryable<T> data)
			: base(name, parent, data)
		{
		}

		public SetUpFixture(string name, VirtualDataTable parent, IQueryable<T> data, TLinqDataTable<T> copyFrom, string[] alias)
			: base(name, parent, data, copyFrom, alias)
		{
		}

		protected override VirtualDataTable CreateNewDataTable(string name, VirtualDataTable parent, IQueryable<T> query, TLinqDataTable<T> copyFrom, string[] alias)
		{
			return new SetUpFixture<T>(name, parent, query, copyFrom, alias);
		}


		public override VirtualDataTableState CreateState(string name, TMasterDetailLink[] details, TSplitLink details2)
		{
			return new EngineFactory<T>(this, Data, Fields, Filters, name, details, details2);
		}
	}


	#endregion

	#region TLinqDataTableState<T>
	internal class EngineFactory<T>:TLinqDataTableState<T>
	{
		public EngineFactory(VirtualDataTable dt, IQueryable<T> data, TLinqFieldDefinitions<T> fields, string[] filters, string name, TMasterDetailLink[] details, TSplitLink details2)
			: base(dt, data, fields, filters, name, details, details2)
		{
		}
	}
	#endregion
	#region TOraFormat

	struct OraFormat
	{
		internal string CtUnion;
		internal bool TimeHours;


		public static OraFormat[] FromBytes(string sort)
		{
			if (sort == null) return null;

			string[] cols = sort.Split(',');
			OraFormat[] ret = new OraFormat[cols.Length];
			for (int i = 0; i < ret.Length; i++)
			{
				ret[i] = new OraFormat();
				string col = cols[i].Trim();
				int pos = col.LastIndexOf(' ');
				ret[i].CtUnion = col;

				if (pos > 0 && pos < col.Length - 2)
				{
					var orderKeyword = col.Substring(pos + 1).Trim();
					if (string.Equals(orderKeyword, "DESC", StringComparison.OrdinalIgnoreCase))
					{
						ret[i].TimeHours = true;
						ret[i].CtUnion = col.Substring(0, pos).Trim();
					}
					else if (string.Equals(orderKeyword, "ASC", StringComparison.OrdinalIgnoreCase))
					{
						ret[i].CtUnion = col.Substring(0, pos).Trim();
					}
				}
			}
			return ret;
		}
	}
	#endregion
}
