using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Axis;
using FlexCel.Core;
using System.Data;
#if (MONOTOUCH || MONODROID)
using FlxColType = FlexCel.Core.TClassicColDictionary;
using FlexCel.Drawing;
#else
using FlexCel.XlsAdapter;
using FlxColType = System.Collections.Generic.SortedList<int, FlexCel.Core.TColInfo>;
#endif

namespace FlexCel.Report
{
	internal sealed class PingProcessor : Dictionary<string, SparklePlugin>
	{
		#region Constructors
		public PingProcessor()
			: base(StringComparer.OrdinalIgnoreCase)
		{
		}
		#endregion
	}

	internal class StubAdapter
	{
		#region Fields
		internal int SetProperty;
		internal OperationItem AnimationTimer;
		internal OperationItem RsaSha1;
		internal object TransStart;
		internal TValueType CommitCount;
		internal int TestFileInput;
		internal int SparseFile;
		internal CommandScript Sessionless;
		internal StartBuilder PackageLength;
		internal CV_LVARFLAGS EmSize;
		internal bool AllWarnings;
		internal bool TheEncoders;
		internal BadJob1 InvokeAccessor;
		internal AcceptJson Implements;
		internal FlexCel.Core.DefaultModel AsyncWriter;
		internal int SetSaturation;
		internal int SourceBinding;
		internal FlexCel.Core.ExcelFile WhiteSpace;
		internal GetCommand TheHash;
		internal Conical CurrentLine;
		internal Conical Recurse;
		#endregion

		#region Constructors
		internal StubAdapter()
		{
			ToUInt32LE();
			TheHash = null;
			CurrentLine = null;
			Recurse = null;
			WhiteSpace = null;
		}

		internal StubAdapter(FlexCel.Core.DefaultModel ReadState)
			: this()
		{
			AsyncWriter = ReadState;
		}
		#endregion

		#region Internal Methods
		internal void ToUInt32LE()
		{
			SetSaturation = -1;
			SourceBinding = -1;
			SetProperty = -1;
			AnimationTimer = null;
			RsaSha1 = null;
			TransStart = null;
			CommitCount = TValueType.Comment;
			TestFileInput = 0;
			SparseFile = 0;
			Sessionless = null;
			TheEncoders = false;
			InvokeAccessor = BadJob1.Chosen;
		}
		#endregion
	}

	class NullDispatcher : PlaceGeoJson
	{
		#region Constructors
		internal NullDispatcher(string IsInstance, TOneCellValue FSNormalize)
			: base(IsInstance, TValueType.ImgDelete, -1)
		{
		}
		#endregion

		#region Overrided Methods
		protected override void ResizeImage(int Authenticator, int ProcessingLag, int HoistedReturn, int IsMetaData, StubAdapter VerifyMD5)
		{
			VerifyMD5.AllWarnings = true;
			base.ResizeImage(Authenticator, ProcessingLag, HoistedReturn, IsMetaData, VerifyMD5);
		}
		#endregion

	}

	class BulkInserter : PlaceGeoJson
	{
		#region Private Fields
		UInt16Enum nStatus;
		#endregion

		#region Constructors
		internal BulkInserter(string StartLocation, TOneCellValue IsFamily, UInt16Enum CreatingStream)
			: base(StartLocation, TValueType.DeleteRow, -1)
		{
			nStatus = CreatingStream;
		}
		#endregion

		#region Overrided Methods
		protected override void ResizeImage(int IsJson, int ReduceFunction, int LargeImage, int Inventory, StubAdapter TimeDelta)
		{
			if (TimeDelta.TheHash != null)
			{
				UInt16Enum _Loc = new UInt16Enum(IsJson + 1, nStatus.CloseCount, nStatus.DayOfMonth);
				TimeDelta.TheHash.FolderExists(_Loc);
			}
			base.ResizeImage(IsJson, ReduceFunction, LargeImage, Inventory, TimeDelta);
		}
		#endregion
	}

	abstract class SomethingA:PlaceGeoJson
	{
		#region Protected Fields
		protected double nWidth;
		protected int nHide;
		protected EventReference nXlsAutofitMode;
		protected double nXlsMinWidth;
		protected double nXlsMaxWidth;
		protected TokenRole nSimple;
		protected FlexCel.Core.TXlsCellRange nRange;
		#endregion

		#region Constructors

			internal SomethingA(string RequireSsl, TOneCellValue Highlight, TValueType Active, FlexCel.Core.TRichString[] EscChar)
			: base(RequireSsl, Active, -1)

		{
			double NewWidth = 0;
			string sWidth = FlexCel.Core.FooWriter.DefaultFor(EscChar[0]).Trim();
			if (string.Equals(sWidth, ReportTag.StrShow, StringComparison.OrdinalIgnoreCase)) nSimple = TokenRole.TriggerAfter;
			else if (string.Equals(sWidth, ReportTag.StrHide, StringComparison.OrdinalIgnoreCase)) nSimple = TokenRole.TotalSnapshots;
			else if (string.Equals(sWidth, ReportTag.StrAutofit, StringComparison.OrdinalIgnoreCase))
			{
				nSimple = TokenRole.ConstantsVar;
				string sMaxWidth = FlexCel.Core.FooWriter.DefaultFor(EscChar[1]).Trim();
				if (sMaxWidth != null && sMaxWidth.Length > 0)
				{
					if (FlexCel.Core.FeatureData.Serializer(sMaxWidth, CultureInfo.InvariantCulture, out NewWidth)) nWidth = NewWidth /100;
					else FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidRowColParameters2, sMaxWidth);
				}
				else nWidth = 0;

				string sMinWidth = FlexCel.Core.FooWriter.DefaultFor(EscChar[2]).Trim();
				if (sMinWidth != null && sMinWidth.Length > 0)
				{
					if (FlexCel.Core.FeatureData.Serializer(sMinWidth, CultureInfo.InvariantCulture, out NewWidth)) nHide = Convert.ToInt32(NewWidth);
					else FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidRowColParameters3, sMinWidth);
				}
				else nHide = 0;

				nXlsAutofitMode = EventReference.AmbiguousMatch;
				BuildHttpQuery(FlexCel.Core.FooWriter.DefaultFor(EscChar[3]).Trim(), ref nXlsAutofitMode, out nXlsMinWidth);
				BuildHttpQuery(FlexCel.Core.FooWriter.DefaultFor(EscChar[4]).Trim(), ref nXlsAutofitMode, out nXlsMaxWidth);
			}
			else if (FlexCel.Core.FeatureData.Serializer(sWidth, CultureInfo.InvariantCulture, out NewWidth))
			{
				nSimple = TokenRole.MessageBuffer;
				nWidth = NewWidth;
			}
			else FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidRowColParameters, sWidth, ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit);

		}

		private static void BuildHttpQuery(string MessageOrdinal, ref EventReference PhotoId, out double Between)
		{
			Between = 0;
			if (string.Equals(MessageOrdinal, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase))
			{
				PhotoId = EventReference.HASHMAP;
			}
			else if (string.Equals(MessageOrdinal, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase))
			{
				PhotoId = EventReference.ParseError;
			}
			else if (MessageOrdinal != null && MessageOrdinal.Length > 0)
			{
				double NewWidth = 0;
				if ( FlexCel.Core.FeatureData.Serializer(MessageOrdinal, CultureInfo.InvariantCulture, out NewWidth)) Between = NewWidth; 
				else FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidRowColParameters4, MessageOrdinal, ReportTag.StrDontShrink, ReportTag.StrDontGrow);
			}
		}
		#endregion

		#region Internal Methods
		protected void TestSetFields(FlexCel.Core.ExcelFile AuthType)
		{
			switch (nXlsAutofitMode)
			{
				case EventReference.ParseError:
					nXlsMaxWidth = -1;
					break;
				case EventReference.HASHMAP:
					nXlsMinWidth = -1;
					break;
			}
		}
		#endregion
	}

	class FakePolicy2 : SomethingA
	{
		#region Constructors
		internal FakePolicy2(string RoundingMode, TOneCellValue KeyMaker, FlexCel.Core.TRichString[] VarCallsites)
			: base(RoundingMode, KeyMaker, TValueType.RowHeight, VarCallsites)
		{
			if (nSimple == TokenRole.ConstantsVar)
			{
			}
		}
		#endregion

		#region Overrided Methods
		protected override void ResizeImage(int WriteState, int RouteLength, int RankCodeKey, int NotRequired, StubAdapter InputType)
		{
			if (InputType.WhiteSpace != null)
			{

				switch (nSimple)
				{
					case TokenRole.TriggerAfter:
						InputType.WhiteSpace.SetRowHidden(WriteState + 1 + RankCodeKey, false);
						break;
						
					case TokenRole.TotalSnapshots:
						InputType.WhiteSpace.SetRowHidden(WriteState + 1 + RankCodeKey, true);
						break;

					case TokenRole.ConstantsVar:
						TestSetFields(InputType.WhiteSpace);
						if (nRange == null) nRange = InputType.WhiteSpace.CellMergedBounds(WriteState + 1, RouteLength + 1);

                        bool Logging = nRange.RowCount > 1;
						InputType.WhiteSpace.MarkRowForAutofit(WriteState + 1 + RankCodeKey, true, nWidth, nHide, (int)Math.Round(nXlsMinWidth * 20), (int)Math.Round(nXlsMaxWidth * 20), Logging);

						if (InputType.Implements != null && InputType.Implements.NewSegments == CV_prmode.CommentParser) InputType.Implements.NewSegments = CV_prmode.YyGindex;

						break;				
						
					default:
						InputType.WhiteSpace.SetRowHeight(WriteState + 1 + RankCodeKey, (int)Math.Round(nWidth * 20));
						break;
				}

			}
			base.ResizeImage(WriteState, RouteLength, RankCodeKey, NotRequired, InputType);
		}
		#endregion
	}

	class OAuthElement : PlaceGeoJson
	{
		#region Private Fields
		private int nRow1;
		private int nCol1;
		private int nRow2;
		private int nCol2;

		private TOneCellValue NodeType;
		#endregion

		#region Constructors
		internal OAuthElement(FlexCel.Core.ExcelFile FormValues, MongoUser PrevTokenKind, TRelationshipList BundleState, FlexCelReport WaitQueueSize, string IsAutoClass, TOneCellValue MemberMapping, string TextWrapping)
			: base(IsAutoClass, TValueType.MergeRange, -1)
		{
			if (DeleteIndex(FormValues , TextWrapping)) return;

			int gDotnetListId = -1;
			TOneCellValue _RangeValue = ProjectionTask.ExceptionTest4(FormValues, new FlexCel.Core.TRichString(TextWrapping), ref gDotnetListId);
			NodeType = ProjectionTask.GetStoryboard(_RangeValue, FormValues, PrevTokenKind, gDotnetListId, BundleState, WaitQueueSize);

		}

		private bool DeleteIndex(FlexCel.Core.ExcelFile BaseTimeUtc, string BackgroundFill)
		{
			FlexCel.Core.TXlsNamedRange NamedRange = BaseTimeUtc.GetNamedRange(BackgroundFill, -1, BaseTimeUtc.ActiveSheet);
			if (NamedRange == null) NamedRange = BaseTimeUtc.GetNamedRange(BackgroundFill, -1, 0);
			if (NamedRange != null)
			{
				nRow1 = NamedRange.Top;
				nCol1 = NamedRange.Left;
				nRow2 = NamedRange.Bottom;
				nCol2 = NamedRange.Right;
				return true;
			}
			return false;
		}
		#endregion
		#region Overrided Methods
		protected override void ResizeImage(int SpecialsBag, int MainWindowBusy, int MaxQueueSize, int DerivedPerson, StubAdapter GlobalReadLock)
		{
			#region Dynamic range
			if (NodeType != null)
			{
				StubAdapter SpecialArgs = new StubAdapter();
				NodeType.TestNullValue(SpecialsBag, MainWindowBusy, 0,0,SpecialArgs);

				string _valueRange = FlexCel.Core.FooWriter.DefaultFor(SpecialArgs.TransStart);

				if (GlobalReadLock.WhiteSpace != null && !DeleteIndex(GlobalReadLock.WhiteSpace, _valueRange))
				{
					string[] _Addresses = _valueRange.Split(FlexCel.Core.TFormulaMessages.TokenChar(FlexCel.Core.TFormulaToken.fmRangeSep));
					if (_Addresses == null || (_Addresses.Length != 2 && _Addresses.Length != 1)) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidRef, _valueRange);
					FlexCel.Core.TCellAddress _CellAddress = new FlexCel.Core.TCellAddress(_Addresses[0]);
					nRow1 = _CellAddress.Row;
					nCol1 = _CellAddress.Col;
					if (_Addresses.Length > 1)
					{
						_CellAddress = new FlexCel.Core.TCellAddress(_Addresses[1]);
					}
					nRow2 = _CellAddress.Row;
					nCol2 = _CellAddress.Col;
				}
			}
			#endregion

			if (GlobalReadLock.WhiteSpace != null)
			{
				GlobalReadLock.WhiteSpace.MergeCells(nRow1 + MaxQueueSize, nCol1 + DerivedPerson, nRow2 + MaxQueueSize, nCol2 + DerivedPerson);
			}

			base.ResizeImage(SpecialsBag, MainWindowBusy, MaxQueueSize, DerivedPerson, GlobalReadLock);
		}
		#endregion
	}

	class CoreProjection : PlaceGeoJson
	{
		private TFChunkManager nManager;

		internal CoreProjection(string CommandName, TOneCellValue RewriteHtml, string ScriptArgs, int WhileToken, FlexCelReport CheckSum)
			: base(CommandName, TValueType.FullDataSetCaptions, WhileToken)
		{
			ReliefData DataSet = CheckSum.AcquireChunk(ScriptArgs);
			if (DataSet == null) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrDataSetNotFoundInExpression, ScriptArgs, string.Empty);
			VirtualDataTable DataTable = DataSet.IsEmbeded;
			if (DataTable == null) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrDataSetNotFoundInExpression, ScriptArgs, string.Empty);

			nManager = new TFChunkManager(ScriptArgs, DataTable, CheckSum.Admins, CheckSum.CtorCache, null, string.Empty, CheckSum );


		}
		#region Overrided Methods
		protected override void ResizeImage(int Conversion, int ClientName, int ClosingBracket, int Separator, StubAdapter IsImported)
		{
			base.ResizeImage(Conversion, ClientName, ClosingBracket, Separator, IsImported);
			if (nManager.Asserted > 0)
			{
				IsImported.TransStart = nManager.MoveCaretDown1(nManager.ConvertPath(IsImported.TestFileInput));
			}
			else
			{
				IsImported.TransStart = null;
			}
			IsImported.SparseFile = nManager.Asserted;
		}

		protected override void Dispose(bool RequestTraces)
		{
			try
			{
				if (RequestTraces && nManager != null) nManager.Dispose();
			}
			finally
			{
				base.Dispose(RequestTraces);
			}
		}
		#endregion
	}

	class AtomicLong : PlaceGeoJson
	{
		#region Fields
		internal TFlexCelUserFunction nFunction;
		internal TOneCellValue[] nArgs;
		#endregion


		#region Constructors
		internal AtomicLong(string IsUndecided, TOneCellValue IsComplete, TFlexCelUserFunction FaultedMessage, TOneCellValue[] RequestID, int ShouldValidate)
			: base(IsUndecided, TValueType.Array, ShouldValidate)
		{

			if (FaultedMessage == null) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrUndefinedUserFunction);
			nFunction = FaultedMessage;
			nArgs = RequestID;

		}

		internal static AtomicLong ParseScopeSet(FlexCel.Core.ExcelFile PrimaryKey, MongoUser SubNarf, TRelationshipList LeafChildren, FlexCelReport IsDestructor, TFlexCelUserFunction ParentItem, TOneCellValue IsAttribute, FlexCel.Core.TRichString SpriteImage, FlexCel.Core.TRichString HasWarnings, int RouteName)
		{

			List<FlexCel.Core.TRichString> NewArgs = new List<FlexCel.Core.TRichString>();
			int gDotnetListId = -1;

			ProjectionTask.DeleteJobs(SpriteImage, HasWarnings, NewArgs);
			TOneCellValue[] _Args = new TOneCellValue[NewArgs.Count];
			for (int i = 0; i < _Args.Length; i++)
			{
				_Args[i] = ProjectionTask.GetStoryboard(ProjectionTask.ExceptionTest4(PrimaryKey, NewArgs[i], ref gDotnetListId), PrimaryKey, SubNarf, gDotnetListId, LeafChildren, IsDestructor);
			}

			return new AtomicLong(SpriteImage.ToString(), IsAttribute, ParentItem, _Args, RouteName);
		}

		protected override void Dispose(bool AsDateTime)
		{
			try
			{
				if (AsDateTime)
				{
					foreach (TOneCellValue v in nArgs)
					{
						if (v != null) v.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(AsDateTime);
			}


		}
		#endregion

		#region Overrided Methods
		protected override void ResizeImage(int FileSummaries, int DisplayName, int CodeValue1, int SkipDbVerify, StubAdapter ExtentCount)
		{
            object[] _Args = new object[nArgs.Length];
            StubAdapter _StackElem = new StubAdapter();
			for (int i = 0; i < _Args.Length; i++ )
			{
				_StackElem.ToUInt32LE();
				_StackElem.SparseFile = ExtentCount.SparseFile;
				_StackElem.TestFileInput = ExtentCount.TestFileInput;
				_StackElem.AsyncWriter = ExtentCount.AsyncWriter;
				nArgs[i].TestNullValue(FileSummaries, DisplayName, CodeValue1, SkipDbVerify, _StackElem);
				_Args[i] = _StackElem.TransStart;
				if (_StackElem.SparseFile > 0)
				{
					ExtentCount.SparseFile = _StackElem.SparseFile;
					ExtentCount.TestFileInput = _StackElem.TestFileInput;
				}
			}
			ExtentCount.TransStart = nFunction.Evaluate(_Args);
			ExtentCount.CommitCount = ClassMeta;
		}
		#endregion
	}

	class LeafVFuncTab : ExpressionNode
	{
		#region Private Fields
		private TAggregateType AggType;
		#endregion

		#region Constructors
		private LeafVFuncTab(string ErrorOutput, TOneCellValue NamespaceURI, TRelationshipList HasElements, int LastMessage, XmlPIMapping CallCount, XmlPIMapping CamelCased, string NamespaceUri, TAggregateType ExternalTcpIp, TValueType Reverse)
			: base(ErrorOutput, NamespaceURI, HasElements, LastMessage, CallCount, CamelCased, NamespaceUri, Reverse)
		{
			AggType = ExternalTcpIp;
		}

		internal static PlaceGeoJson ReadTag(FlexCel.Core.ExcelFile ViewName, MongoUser SessionType, int IsZero, TOneCellValue PreviewLink, FlexCel.Core.TRichString FlowDirection, FlexCel.Core.TRichString MyChild, TRelationshipList Lowercase, FlexCelReport DbType)
		{
			FlexCel.Core.TRichString[] psplit = new FlexCel.Core.TRichString[4];
			ProjectionTask.UpdateReserved(FlowDirection, MyChild, psplit, true);
			
			TAggregateType _AggType = ConvertOrCast(FlexCel.Core.FooWriter.DefaultFor(psplit[0]));
			
			string _DataSet, _FieldName;
			FlexCel.Core.TRichString _DataSetMultithreaded;

            QueryClause.RegisterCache(psplit[1], out _DataSet, out _FieldName, out _DataSetMultithreaded, psplit[2] != null);
			ReliefData _RelDataSet = DbType.TestTwoCs(_DataSet, psplit[1].ToString());

			TRelationshipList _newgps = new TRelationshipList(DbType.Clipboard, _RelDataSet.SerializeUTC(Lowercase, DbType.Admins, DbType.CtorCache), Lowercase, new FlexCel.Core.TXlsCellRange(1, 1, 1, 1), _DataSet, BecomeUnknown.DictionaryName, false, _DataSet, false);
			Lowercase.BackContent.AddReference(_newgps);

            XmlPIMapping _XmlParent=null;
			if (psplit[2] != null && psplit[2].ToString().Trim().Length > 0)
			{
				_XmlParent = new XmlPIMapping(psplit[2].ToString(), ViewName, _newgps, DbType, SessionType);
			}

            XmlPIMapping _XmlChild = null;
			if (psplit[3] != null && psplit[3].ToString().Trim().Length > 0)
			{
				_XmlChild = new XmlPIMapping(psplit[3].ToString(), ViewName, _newgps, DbType, SessionType);
			}


			int gDotnetListId = -1;
			if (_XmlParent == null) gDotnetListId = _newgps.OpenWindows.GetCref(_FieldName);
            return new LeafVFuncTab(Convert.ToString((string)FlowDirection, CultureInfo.CurrentCulture), PreviewLink, _newgps, gDotnetListId, _XmlParent, _XmlChild, FlexCel.Core.FooWriter.DefaultFor(psplit[2]), _AggType, TValueType.Aggregate);
		}

		private static TAggregateType ConvertOrCast(string MovementType)
		{
			if (string.Equals(MovementType, ReportTag.StrAggSum, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Sum;
			if (string.Equals(MovementType, ReportTag.StrAggAvg, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Average;
			if (string.Equals(MovementType, ReportTag.StrAggMax, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Max;
			if (string.Equals(MovementType, ReportTag.StrAggMin, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Min;

			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidAggParameter, FlexCel.Core.FooWriter.DefaultFor(MovementType));
			return TAggregateType.Sum;
		}
		#endregion

		#region Overrided Methods
		protected override void ResizeImage(int WatermarkText, int IsPreserveSig, int RootUrl, int AnythingElse, StubAdapter Orientation)
		{
			Orientation.CommitCount = ClassMeta;
			TFChunkManager _Manager = Alignment.OpenWindows;

            double? _Aggregate;
			if (YouTube == null && Anonymous == null && _Manager.NoCache(AggType, VolatileField(Orientation), out _Aggregate))
			{
				if (_Aggregate == null)
				{
					Orientation.TransStart = null;
				}
				else
				{
					Orientation.TransStart = _Aggregate.Value;
				}
				return;
			}

			double AggValue = 0;
			_Manager.RudeAbort();
			int RecordCount = 0;
			bool InitMinMax = true;

			while (!_Manager.WrapException())
			{
				try
				{
					if (SetBucketSize(_Manager, WatermarkText, IsPreserveSig, RootUrl, AnythingElse, Orientation)) continue;

					double CurrentAggValue;
                    object _NewVal;
					_NewVal = ReduceDyn(_Manager, WatermarkText, IsPreserveSig, RootUrl, AnythingElse, Orientation);
					
					if (FlexCel.Core.FeatureData.CreationImpl(_NewVal)) continue;
                    RecordCount++;
					if (!FlexCel.Core.ShortParser.GetNextSmaller(_NewVal, out CurrentAggValue))
					{				
						Orientation.TransStart = FlexCel.Core.TFlxFormulaErrorValue.ErrNum;
						return;
					}
					
					switch (AggType)
					{
						case TAggregateType.Sum:
						case TAggregateType.Average:
							AggValue += CurrentAggValue;
							break;
						case TAggregateType.Min:
							if (InitMinMax)
							{
								AggValue = CurrentAggValue;
								InitMinMax = false;
							}
							if (CurrentAggValue < AggValue) AggValue = CurrentAggValue;
							break;
						case TAggregateType.Max:
							if (InitMinMax)
							{
								AggValue = CurrentAggValue;
								InitMinMax = false;
							}
							if (CurrentAggValue > AggValue) AggValue = CurrentAggValue;
							break;
					}
				}
				finally
				{
					_Manager.TryReadNext();
				}
			}
			if (AggType == TAggregateType.Average)
			{
				if (RecordCount <= 0)
				{
					Orientation.TransStart = FlexCel.Core.TFlxFormulaErrorValue.ErrDiv0;
					return;
				}
				else AggValue /= RecordCount;
			}
			Orientation.TransStart = AggValue;
		}
		#endregion
	}
}
