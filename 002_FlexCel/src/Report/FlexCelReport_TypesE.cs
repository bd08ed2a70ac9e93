using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using FlexCel.Core;

#if (COMPACTFRAMEWORK || MONOTOUCH || WINDOWS_PHONE)
using FlxRegEx = FlexCel.Pcl.FlxRegEx;
#else
using System.Text.RegularExpressions;
#endif

#pragma warning disable 1591

namespace FlexCel.Report
{
#region TYPTYPE
	internal class TYPTYPE: BaseThis
	{
		internal CloudQueue SingleThread;
		private bool AutoSelect;
		private bool ImportedTypes;

		internal TYPTYPE(string GlobalSettings, TOneCellValue ElementNames, CloudQueue Orderings, bool Inherited, bool PreProperty):
			base(GlobalSettings, TValueType.Include, -1)
		{
			this.SingleThread = Orderings;
			this.AutoSelect = Inherited;
			this.ImportedTypes = PreProperty;
		}

		internal static TYPTYPE StopWatching(ExcelFile BuildNumber, PropertyCase ShowEndOfLine, LogOnModel Humidity, FlexCelReport ByteProperty, TOneCellValue AsBsonDocument, TRichString DataSource, TRichString Numerator)
		{
			TRichString[] Expressions = new TRichString[5];

			FeedReader.SimpleLinq(DataSource, Numerator, Expressions, true);

			for (int i = 0; i < 3; i++)
			{
				if (Expressions[i] == null) FlxMessages.ThrowException(FlxErr.ErrNullParameter, "<#include>[" + i.ToString(CultureInfo.InvariantCulture) + "]");

				TOneCellValue resultT = FeedReader.OrDefault(Expressions[i].ToString(), BuildNumber, ShowEndOfLine, -1, Humidity, ByteProperty);
				if (resultT != null)
				{
					MongoFixture resultO = new MongoFixture();
					resultT.GetThread(0, 0, 0, 0, resultO);
					if (resultO != null) Expressions[i] = new TRichString(Convert.ToString(resultO.Buttons, CultureInfo.CurrentCulture));
				}
			}

			GetIncludeEventArgs ie = new GetIncludeEventArgs(BuildNumber, Expressions[0].ToString(), null);
			ByteProperty.OnGetInclude(ie);
			if (ie.IncludeData == null)
			{
				ie.IncludeData = CloudQueue.EvaluateTest(ie, BuildNumber);
			}
			else
			{
				ie.FileName = string.Empty;
			}

			string stat = Expressions[3] == null ? string.Empty : Expressions[3].ToString(CultureInfo.InvariantCulture);
			bool isStatic = string.Equals(stat, ReportTag.StrStaticInclude, StringComparison.OrdinalIgnoreCase);
			bool isDynamic = stat.Length == 0 || string.Equals(stat, ReportTag.StrDynamicInclude, StringComparison.OrdinalIgnoreCase);

			if (!isStatic && !isDynamic)
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeStatic, stat, ReportTag.StrStaticInclude, ReportTag.StrDynamicInclude);
			}

			string rc = Expressions[4] == null ? string.Empty : Expressions[4].ToString(CultureInfo.InvariantCulture);

			bool copyRows = string.Equals(rc, ReportTag.StrCopyRows, StringComparison.OrdinalIgnoreCase);
			bool copyCols = string.Equals(rc, ReportTag.StrCopyCols, StringComparison.OrdinalIgnoreCase);
			bool copyRowsAndCols = string.Equals(rc, ReportTag.StrCopyRowsAndCols, StringComparison.OrdinalIgnoreCase);

			if (rc.Length > 0 && !copyRows && !copyCols && !copyRowsAndCols)
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeRowCol, rc, ReportTag.StrCopyRows, ReportTag.StrCopyCols, ReportTag.StrCopyRowsAndCols);
			}

			return new TYPTYPE(
				DataSource.ToString(),
				AsBsonDocument,
				new CloudQueue(
					ie.IncludeData,
					Expressions[1].ToString(),
					FeedReader.JsonBody(Expressions[2].ToString(), DataSource.ToString()),
					Humidity,
					Numerator.ToString(),
					ByteProperty.IsOnce + 1,
					ByteProperty.CheckBuffer(),
					ie.FileName,
					isStatic,
					ByteProperty), copyRows || copyRowsAndCols, copyCols || copyRowsAndCols);
		}

	#region IDisposable Members

		protected override void Dispose(bool WaitingForLock)
		{
			try
			{
				if (WaitingForLock)
				{
					if (SingleThread != null) SingleThread.Dispose();
					SingleThread = null;
				}
			}
			finally
			{ 
				base.Dispose(WaitingForLock); 
			}
		}

	#endregion

		protected override void RenewLease(int Initializers, int Employee, int InlineCssFiles, int GroupByAlias, MongoFixture IsPassive)
		{
			base.RenewLease(Initializers, Employee, InlineCssFiles, GroupByAlias, IsPassive);

			if (IsPassive.TagWrap != null) IsPassive.TagWrap.MinusKey1(new UsageVector(SingleThread, Initializers + 1, Employee + 1, AutoSelect, ImportedTypes));
		}
	}
#endregion

#region AssocFn
	internal class AssocFn: BaseThis
	{
		internal Regex ActiveLambdas;
		internal TOneCellValue WasDragged;
		internal TOneCellValue SavedHomePath;
		internal AssocFn(string MaxMessageSize, TOneCellValue Northing, string SetupState, RegexOptions ParentProperty, TOneCellValue HasMethods, TOneCellValue DayEntryHTML): base(MaxMessageSize, TValueType.Regex, -1)
		{
			this.ActiveLambdas = new Regex(SetupState, ParentProperty);
			this.WasDragged = HasMethods;
			this.SavedHomePath = DayEntryHTML;
		}

		internal static AssocFn FindPath(ExcelFile ItemsMoved, PropertyCase MacKey, int OpenFileImpl, LogOnModel EndpointFilter, FlexCelReport MessageId, TOneCellValue DownVotes, TRichString ArgExpr, TRichString CssClass)
		{
			List<TRichString> args = new List<TRichString>();

			FeedReader.TestOutReplace(ArgExpr, CssClass, args);
			if (args.Count < 3) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, ArgExpr.ToString());
			if (args.Count > 4) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, ArgExpr.ToString());

			string TestAlert = FlexCel.Core.Instance1.MixedGeneric(FeedReader.MergeLiterals(ItemsMoved, args[1], ref OpenFileImpl));

			RegexOptions TypedDataSet = RegexOptions.None;
			int dummyPos = -1;
			TOneCellValue cond1 = FeedReader.OrDefault(FeedReader.MergeLiterals(ItemsMoved, args[2], ref dummyPos), ItemsMoved, MacKey, dummyPos, EndpointFilter, MessageId);
			TOneCellValue cond2 = null;
			dummyPos = -1;
			if (args.Count > 3)
			{
				cond2 = FeedReader.OrDefault(FeedReader.MergeLiterals(ItemsMoved, args[3], ref dummyPos), ItemsMoved, MacKey, dummyPos, EndpointFilter, MessageId);
			}

			string IgnoreCase = args[0].ToString(CultureInfo.CurrentCulture).Trim();
			if (IgnoreCase == "1") TypedDataSet |= RegexOptions.IgnoreCase;
			else if (IgnoreCase != "0") FlxMessages.ThrowException(FlxErr.ErrInvalidValue, FlxParam.IgnoreCase.ToString(), IgnoreCase, 0, 1);

			return new AssocFn(ArgExpr.ToString(), DownVotes, TestAlert, TypedDataSet, cond1, cond2);
		}

	#region IDisposable Members

		protected override void Dispose(bool ElseToken)
		{
			try
			{
				if (ElseToken)
				{
					if (WasDragged != null) WasDragged.Dispose();
					if (SavedHomePath != null) SavedHomePath.Dispose();
				}
			}
			finally { base.Dispose(ElseToken); }
		}

	#endregion

		protected override void RenewLease(int FontHeight, int InputFile, int InsertMode, int Messaging, MongoFixture IsResuming)
		{
			string res = null;

			MongoFixture exprOne = new MongoFixture(IsResuming.Index);
			WasDragged.GetThread(FontHeight, InputFile, InsertMode, Messaging, exprOne);
			if (this.SavedHomePath != null)
			{
				MongoFixture exprTwo = new MongoFixture(IsResuming.Index);
				SavedHomePath.GetThread(FontHeight, InputFile, InsertMode, Messaging, exprTwo);
				res = this.ActiveLambdas.Replace(FlexCel.Core.Instance1.MixedGeneric(exprOne.Buttons), FlexCel.Core.Instance1.MixedGeneric(exprTwo.Buttons));
			}
			else
			{
				res = this.ActiveLambdas.Match(FlexCel.Core.Instance1.MixedGeneric(exprOne.Buttons)).ToString();
			}
			IsResuming.Buttons = res;
			IsResuming.LogsCmd = InputDatabase;
		}
	}
#endregion

#region Ordering
	internal class Ordering: BaseThis
	{
		private int TypeCache;
		private int Tooltip;
		private TCellAddress[] Placeholder;
		private string Flickr;
		private bool ClosesExprs;
		private bool Seconds;

		internal Ordering(ExcelFile Metrics, TOneCellValue UserHeaders, string Geometries, List<TRichString> ManagedType):
			base(Geometries, TValueType.Ref, -1)
		{
			if (ManagedType.Count <= 0) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Geometries);
			if (ManagedType.Count > 3) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, Geometries);

			TypeCache = 0;
			Tooltip = 0;
			Placeholder = null;
			Flickr = string.Empty;

			if (ManagedType.Count == 1 || ManagedType.Count == 3)
			{
				Flickr = FlexCel.Core.Instance1.MixedGeneric(ManagedType[0]);
				Placeholder = new TCellAddress[Metrics.SheetCount + 1];
				bool found = false;
				for (int i = 1; i <= Metrics.NamedRangeCount; i++)
				{
					TXlsNamedRange nr = Metrics.GetNamedRange(i);
					if (string.Equals(Flickr, nr.Name, System.StringComparison.CurrentCultureIgnoreCase))
					{
						Placeholder[nr.NameSheetIndex] = new TCellAddress(Metrics.GetSheetName(nr.SheetIndex), nr.Top, nr.Left, false, false);
						found = true;
					}

				}

				if (!found) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, Flickr);
				if (ManagedType.Count == 3)
				{
					string cr = FlexCel.Core.Instance1.MixedGeneric(ManagedType[1]).Trim();
					if (string.Equals(cr, TFormulaMessages.TokenString(TFormulaToken.fmTrue), System.StringComparison.OrdinalIgnoreCase))
						this.ClosesExprs = true;
					else if (!string.Equals(cr, TFormulaMessages.TokenString(TFormulaToken.fmFalse), System.StringComparison.OrdinalIgnoreCase))
						FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag3, cr, TFormulaMessages.TokenString(TFormulaToken.fmTrue), TFormulaMessages.TokenString(TFormulaToken.fmFalse));

					cr = FlexCel.Core.Instance1.MixedGeneric(ManagedType[2]).Trim();
					if (string.Equals(cr, TFormulaMessages.TokenString(TFormulaToken.fmTrue), System.StringComparison.OrdinalIgnoreCase))
						Seconds = true;
					else if (!string.Equals(cr, TFormulaMessages.TokenString(TFormulaToken.fmFalse), System.StringComparison.OrdinalIgnoreCase))
						FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag3, cr, TFormulaMessages.TokenString(TFormulaToken.fmTrue), TFormulaMessages.TokenString(TFormulaToken.fmFalse));
				}
			}

			if (ManagedType.Count == 2)
			{
				double dVal = 0;
				if (!FlexCel.Core.CountDownLatch.OnLostFocus(FlexCel.Core.Instance1.MixedGeneric(ManagedType[0]).Trim(), System.Globalization.CultureInfo.InvariantCulture, out dVal))
					FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, FlexCel.Core.Instance1.MixedGeneric(ManagedType[0]));
				TypeCache = (int)Math.Floor(dVal);

				dVal = 0;
				if (!FlexCel.Core.CountDownLatch.OnLostFocus(FlexCel.Core.Instance1.MixedGeneric(ManagedType[1]).Trim(), System.Globalization.CultureInfo.InvariantCulture, out dVal))
					FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, FlexCel.Core.Instance1.MixedGeneric(ManagedType[1]));
				Tooltip = (int)Math.Floor(dVal);
			}
		}

		protected override void RenewLease(int IsPrimary, int BeginRegexType, int IsRecording, int JumpOrigins, MongoFixture SslSettings)
		{
			SslSettings.LogsCmd = InputDatabase;
			TCellAddress addr;

			if (Placeholder == null)
			{
				addr = new TCellAddress(TypeCache + IsPrimary + IsRecording + 1, Tooltip + BeginRegexType + JumpOrigins + 1);
			}
			else
			{
				TCellAddress nr = Placeholder[SslSettings.IListGeneric.ActiveSheet];
				if (nr == null) nr = Placeholder[0];
				if (nr == null) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, Flickr);

				string Sheet = string.Empty;
				if (!string.Equals(nr.Sheet, SslSettings.IListGeneric.SheetName, System.StringComparison.CurrentCultureIgnoreCase))
					Sheet = nr.Sheet;

				int dCol = this.ClosesExprs ? 0 : IsRecording;
				int dRow = this.Seconds ? 0 : JumpOrigins;

				addr = new TCellAddress(Sheet, dCol + nr.Row, dRow + nr.Col, this.ClosesExprs, this.Seconds);
			}

			SslSettings.Buttons = addr.CellRef;
		}
	}
#endregion

#region IsPartial
	internal class IsPartial: BaseThis
	{
		private bool Alternate;
		internal IsPartial(TOneCellValue IsObjectId, TRichString HasText, TRichString PathInfo, PropertyCase ListenPort, FlexCelReport ChildRules, LogOnModel ReferenceCount):
			base(HasText.ToString(), TValueType.Defined, -1)
		{
			List<TRichString> args = new List<TRichString>();

			string Expr = HasText.ToString();
			FeedReader.TestOutReplace(HasText, PathInfo, args);
			if (args.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Expr);
			if (args.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, Expr);

			bool global = true;
			if (args.Count >= 2)
			{
				string globalS = FlexCel.Core.Instance1.MixedGeneric(args[1]);
				if (string.Equals(globalS, ReportTag.StrDefinedGlobal, StringComparison.OrdinalIgnoreCase))
					global = true;
				else if (string.Equals(globalS, ReportTag.StrDefinedLocal, StringComparison.OrdinalIgnoreCase))
					global = false;
				else
					FlxMessages.ThrowException(FlxErr.ErrInvalidDefinedGlobal, globalS, ReportTag.StrDefinedLocal, ReportTag.StrDefinedGlobal);
			}

			Alternate = LoadAssembly(FlexCel.Core.Instance1.MixedGeneric(args[0]), global, ListenPort, ChildRules, ReferenceCount);
		}

		protected override void RenewLease(int CommandSuffix, int ShowTabs, int IsConnecting, int IsBase, MongoFixture Repeatinterval)
		{
			Repeatinterval.LogsCmd = InputDatabase;
			Repeatinterval.Buttons = this.Alternate;
		}

		private static bool LoadAssembly(string ServerInstance, bool WorkersHandler, PropertyCase NotOrdered, FlexCelReport ReflectedType, LogOnModel RenderThreads)
		{
#region Variable Names Search

			if (ServerInstance.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal) < 0)
			{
				string varname = ServerInstance;
				int paramPos = varname.IndexOf(ReportTag.ParamDelim);
				string varWithold = paramPos < 0 ? varname : varname.Substring(0, paramPos);

				LogEventInfo loopScoped = null;
				if (ReflectedType != null) loopScoped = ReflectedType.Postpend;
				AjaxInput globalScoped = null;
				if (ReflectedType != null) globalScoped = ReflectedType.RunnerRaw;
				NumberExpr rangeScoped = null;
				if (ReflectedType != null) rangeScoped = ReflectedType.IndexHint;

				if (NotOrdered.LabelTip != null && NotOrdered.LabelTip.ContainsKey(varWithold)) return true;
				else if (globalScoped != null && globalScoped.ContainsKey(varWithold)) return true;
				else if (loopScoped != null && loopScoped.ContainsKey(varWithold)) return true;
				else if (rangeScoped != null && rangeScoped.ContainsKey(varWithold)) return true;

				return false;
			}
#endregion

			return CreateNodes(ServerInstance, WorkersHandler, RenderThreads, ReflectedType);
		}

		private static bool CreateNodes(string MoveLayerUp, bool TimeMillis, LogOnModel IsSslRequired, FlexCelReport CreatedOnUtc)
		{
			LogOnModel currentReportSource = IsSslRequired;
			int dbSepPos = MoveLayerUp.LastIndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
			if (dbSepPos < 0) return false;

			string dataSetName = MoveLayerUp.Substring(0, dbSepPos);
			string dbSeparator = MoveLayerUp.Substring(dbSepPos + 1);
			int paramPos = dbSeparator.IndexOf(ReportTag.ParamDelim);
			string colName = paramPos < 0 ? dbSeparator : dbSeparator.Substring(0, paramPos);
			int res = -1;

			if (TimeMillis)
			{
				TFChunkManager dataset = GuessHintType(dataSetName, CreatedOnUtc);
				if (dataset == null) return false;
				res = dataset.TheImage.GetColumn(colName);
			}
			else
			{
				while (currentReportSource != null && !string.Equals(currentReportSource.HasCreatorMaps, dataSetName, StringComparison.CurrentCultureIgnoreCase)) currentReportSource = currentReportSource.Groups;

				if (currentReportSource == null || currentReportSource.IsTypeBuilder == null) return false;
				res = currentReportSource.IsTypeBuilder.CheckError(colName);
			}

			if (string.Equals(colName, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase)) return true;
			if (string.Equals(colName, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase)) return true;
			if (string.Equals(colName, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase)) return true;
			if (string.Equals(colName, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase)) return true;

			return res >= 0;
		}

		private static TFChunkManager GuessHintType(string MyAddress, FlexCelReport IsPrivate)
		{
			if (IsPrivate == null) return null;
			return IsPrivate.NoLayoutsTest(MyAddress);
		}
	}
#endregion

#region TYPE_ENUM
	internal class TYPE_ENUM: BaseThis
	{
		private TOneCellValue AllKeys;
		private BsonInt64 Scanners;

		private TYPE_ENUM(string Relations, TOneCellValue FrameworkName, TOneCellValue IsAutoInc, BsonInt64 RequestResults):
			base(Relations, TValueType.DefinedFormat, -1)
		{
			AllKeys = IsAutoInc;
			Scanners = RequestResults;
		}

		internal static TYPE_ENUM Magnitude(string TagCacheData, TOneCellValue PairwiseUnique, TOneCellValue UseRegexText, BsonInt64 HasNext)
		{
			return new TYPE_ENUM(TagCacheData, PairwiseUnique, UseRegexText, HasNext);
		}

		protected override void RenewLease(int EnumProperty, int TimeExecution, int ResponseUri, int RecordCount, MongoFixture OnExpression)
		{
			MongoFixture callBack = new MongoFixture();
			AllKeys.GetThread(EnumProperty, TimeExecution, ResponseUri, RecordCount, callBack);

			bool OperateExpVal = Scanners.GetFactory(FlexCel.Core.Instance1.MixedGeneric(callBack.Buttons));

			OnExpression.LogsCmd = InputDatabase;
			OnExpression.Buttons = OperateExpVal;
		}
	}
#endregion

#region FakeTimer
	internal class FakeTimer: IDisposable
	{
		internal TOneCellValue[] Working;
		internal int NonCasDemand;
		internal TOneCellValue[] ReadInsights;

	#region IDispose Members

		public void Dispose()
		{
			if (Working != null)
			{
				foreach (TOneCellValue operand in Working)
				{
					if (operand != null) operand.Dispose();
				}
			}

			if (ReadInsights != null)
			{
				foreach (TOneCellValue operand in ReadInsights)
				{
					if (operand != null) operand.Dispose();
				}
			}

			System.GC.SuppressFinalize(this);
		}
	#endregion
	}
#endregion

#region EraserTool
	internal class EraserTool: IDisposable
	{
		internal System.Data.DataView BaseDate;

		internal EraserTool(DataView IsAvailable)
		{
			this.BaseDate = IsAvailable;
		}

		internal DataRowView CapturedName;
		internal object[] FlagShadowing;

		internal bool DivRem(object[] InnerSteps)
		{
			if (FlagShadowing == null) return false;
			if (InnerSteps == null || FlagShadowing.Length != InnerSteps.Length) return false;

			for (int i = 0; i < FlagShadowing.Length; i++)
			{
				if (FlagShadowing[i] == null)
				{
					if (InnerSteps[i] != null) return false;
				}
				else if (!FlagShadowing[i].Equals(InnerSteps[i])) return false;
			}

			return true;
		}

	#region IDispose Members

		public void Dispose()
		{
			if (BaseDate != null)
				BaseDate.Dispose();

			BaseDate = null;
			System.GC.SuppressFinalize(this);
		}

	#endregion
	}
#endregion
}
