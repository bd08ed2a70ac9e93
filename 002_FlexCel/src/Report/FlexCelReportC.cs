/*
 * Defines the report nodes that compute a value for one template cell and write the outcome into a
 * shared ShapeTool holder. The nodes cover constants, arrays, column width and autofit settings,
 * auto page break percentages, cell references, include requests and "is defined" checks. Parsing
 * happens in constructors or static factories, which split the tag text into arguments through
 * Flattening and throw through FlxMessages when the count or a value is bad. At evaluation each
 * GetComplete override gets four integer positions and a ShapeTool; some set LocalType and
 * PropertySender, some queue objects on ShapeTool.PerfCounter through OpenReplica, and some act on
 * the ExcelFile in ShapeTool.HtmlAttributes. NoopConsumer evaluates a wrapped value the same way,
 * and GuidUtil pairs a DataView with a stored key array.
 */
using FlexCel.Core;
using System;
using System.Data;
using System.Globalization;
using System.Collections.Generic;

namespace FlexCel.Report
{
	/// <summary>
	/// Wraps one TOneCellValue and evaluates it into a fresh ShapeTool when ValidateCopier runs,
	/// handing the outcome back wrapped by ControlMessage.ForController.
	/// </summary>
	internal class NoopConsumer: ControlMessage
	{
		//this is a command sent to Consumed bands. It will add the controller.

		private TOneCellValue DockablePane;
		internal NoopConsumer(TOneCellValue AliasToken): base(0)
		{
			DockablePane = AliasToken;
		}

		internal override FlexCel.Core.IntPoint SystemFlags
		{
			get
			{
				// Always reports byte.MaxValue (255) cast to IntPoint.
				return (FlexCel.Core.IntPoint)byte.MaxValue;
			}
		}

		/// <summary>
		/// Builds a new ShapeTool that carries the caller's RedChannel, workbook and FilterMethod.
		/// It then evaluates the wrapped value at the four positions held by HasFixedSize and
		/// returns the evaluated LocalType wrapped for the controller.
		/// </summary>
		internal override object ValidateCopier(FlexCel.Core.IntervalUnit EndCount, FlexCel.Core.BarDto HasFixedSize, FlexCel.Core.CachedResource InMainThread, FlexCel.Core.ScopeProps Int32Value, FlexCel.Core.HexFixture FinallyToken)
		{
			ShapeTool Evaluator = new ShapeTool();
			Evaluator.RedChannel = HasFixedSize.UnknownError;
			Evaluator.HtmlAttributes = HasFixedSize.Ldexceptions;
			Evaluator.FilterMethod = HasFixedSize.Suffix;

			// The three assignments above must come before this call, because evaluation may read
			// the workbook and the filter from the holder.
			DockablePane.AddDefine(HasFixedSize.RequireMaster, HasFixedSize.SyncObject, HasFixedSize.RetryCount, HasFixedSize.BacAdjustment, Evaluator);

			return ControlMessage.ForController(Evaluator.LocalType);
		}

		internal override bool GetRawValue(FlexCel.Core.ControlMessage RecursionLimit)
		{
			return false; //do nothing. Just use one control (we need things in order).
		}
	}

	/// <summary>
	/// Mutable holder that evaluation nodes fill. RecoverJobs clears only the per-evaluation
	/// outputs, so one instance can be reused across several evaluations while the context fields
	/// stay as they are.
	/// </summary>
	internal class ShapeTool
	{
		//Used to eval and return values from expressions.
		internal int READONLY = -1;
		internal JContainer AwaitData;
		internal JContainer RestorePending;

		/// <summary>
		/// Evaluated value; PropertySender below records its TValueType kind.
		/// </summary>
		internal object LocalType;
		internal TValueType PropertySender;

		internal int RedChannel = 0;
		internal int NestingLevel = 0;

		internal LeafMember StartTimeUtc = null;
		internal CryptoKeyRow AddressDetails = null;
		internal KeywordExpr ListenPrefixes = null;

		internal bool SmartPolicy;

		internal bool CurrentVersion = false;
		internal WhileStatement LogPosition = WhileStatement.IsFrozen;
		internal NullableEnums MockDbCommand;
		internal FlexCel.Core.MemberIcon FilterMethod;

		/// <summary>
		/// CaptureNode stores the auto page break percent here and the page scale in Policies. The
		/// reset value -1 lies outside the 0..100 range CaptureNode accepts, so it tells them apart
		/// from any stored value.
		/// </summary>
		internal int UsernameKey = -1;
		internal int Policies = -1;

		internal ShapeTool()
		{
			// RecoverJobs leaves these four fields alone, so the constructor clears them itself.
			RecoverJobs();
			PerfCounter = null;
			ClickPoint = null;
			TheDisplayName = null;
			HtmlAttributes = null;
		}

		internal ShapeTool(FlexCel.Core.MemberIcon Patterns): this()
		{
			FilterMethod = Patterns;
		}

		/// <summary>
		/// Workbook that IdType, XrdsDocument and included values read from or write to; nodes skip
		/// their workbook work when it is null.
		/// </summary>
		internal FlexCel.Core.ExcelFile HtmlAttributes = null;

		/// <summary>
		/// Resets the evaluation outputs. It does not touch FilterMethod, HtmlAttributes,
		/// MockDbCommand, AddressDetails, ListenPrefixes, SmartPolicy, PerfCounter, ClickPoint or
		/// TheDisplayName, so callers that reuse a holder copy the context they need after calling
		/// it (see KeyValueId).
		/// </summary>
		internal void RecoverJobs()
		{
			UsernameKey = -1;
			Policies = -1;
			READONLY = -1;
			AwaitData = null;
			RestorePending = null;
			LocalType = null;
			PropertySender = TValueType.Comment;
			RedChannel = 0;
			NestingLevel = 0;
			StartTimeUtc = null;
			CurrentVersion = false;
			LogPosition = WhileStatement.IsFrozen;
		}

		/// <summary>
		/// CompiledScript, ChildPrivate and GenderEncoder queue objects here through OpenReplica;
		/// when it is null they skip the queueing but still run the base evaluation.
		/// </summary>
		internal TypePair PerfCounter;
		internal TrieUriRouter ClickPoint;
		internal TrieUriRouter TheDisplayName;
	}

	internal class Wrapper2: LeafCmplx64
	{
		//Packs a constant in a script file.

		internal object MdFamORAssem;

		internal Wrapper2(TOneCellValue SnapshotAge, object BaseDirectory): base("Constant", TValueType.Const, -1)
		{
			MdFamORAssem = BaseDirectory;
		}

		/// <summary>
		/// Ignores every position and always returns the stored object, with PageKey as its kind.
		/// </summary>
		protected override void GetComplete(int ErrorsCount, int MediaBlocks, int CurrentPC, int NotEqual, ShapeTool IsStaticCache)
		{
			IsStaticCache.LocalType = MdFamORAssem;
			IsStaticCache.PropertySender = this.PageKey;
		}
	}

	internal class CompiledScript: LeafCmplx64
	{
		private ManualMapper SigLock;

		internal CompiledScript(string Length, TOneCellValue AccelGroup, ManualMapper CanShutdown): 
			base(Length, TValueType.DeleteCol, (int)-1)
		{
			SigLock = CanShutdown;
		}

		/// <summary>
		/// Queues a new ManualMapper on each evaluation instead of the stored SigLock. The new
		/// mapper copies CommitSequence and DisplayName, and its first value is the second position
		/// plus one, so HasAwait 4 gives 5.
		/// </summary>
		protected override void GetComplete(int IsFire, int HasAwait, int LeaseId, int VarCallsites, ShapeTool Iteration)
		{
			if (Iteration.PerfCounter != null)
			{
				ManualMapper Mapper = new ManualMapper(HasAwait + 1, SigLock.CommitSequence, SigLock.DisplayName);
				Iteration.PerfCounter.OpenReplica(Mapper);
			}

			// Runs after the queueing, whether or not a queue was present.
			base.GetComplete(IsFire, HasAwait, LeaseId, VarCallsites, Iteration);
		}
	}

	internal class ChildPrivate: LeafCmplx64
	{
		internal LabelMarker JumpListRaw;

		internal ChildPrivate(string RunProjections, TOneCellValue EncodeMessage, LabelMarker FileName):
			base(RunProjections, TValueType.DeleteRange, (int)-1)
		{
			JumpListRaw = FileName;
		}

		/// <summary>
		/// Unlike CompiledScript, this queues the same stored LabelMarker instance on every
		/// evaluation.
		/// </summary>
		protected override void GetComplete(int ParentElement, int ParsedFile, int CompletionList, int ThreadLocks, ShapeTool SendCallbacks)
		{
			if (SendCallbacks.PerfCounter != null)
			{
				SendCallbacks.PerfCounter.OpenReplica(JumpListRaw);
			}

			base.GetComplete(ParentElement, ParsedFile, CompletionList, ThreadLocks, SendCallbacks);
		}
	}

	internal class IdType: PosDouble
	{
		//Used to set hidden cols and rows and autofit to calculate sizes.

		internal IdType(string RotatorParent, TOneCellValue ThreadPoolType, TRichString[] CounterHelp):
			base(RotatorParent, ThreadPoolType, TValueType.ColumnWidth, CounterHelp)
		{
		}

		/// <summary>
		/// Every column index here is OriginName + 1 + FirstInWins; for example OriginName 2 and
		/// FirstInWins 3 give column 6. DateTimeUpper picks one of four cases: unhide, hide, mark
		/// for autofit, or set a fixed width.
		/// </summary>
		protected override void GetComplete(int SomeOtherValue, int OriginName, int Literal, int FirstInWins, ShapeTool Ascending)
		{
			if (Ascending.HtmlAttributes != null)
			{
				switch (this.DateTimeUpper)
				{
					case JsonArray.IndexDelegate:
						Ascending.HtmlAttributes.SetColHidden(OriginName + 1 + FirstInWins, false);
						break;

					case JsonArray.NFileSizeHigh:
						Ascending.HtmlAttributes.SetColHidden(OriginName + 1 + FirstInWins, true);
						break;

					case JsonArray.Readers:
						ForMember(Ascending.HtmlAttributes);

						// The merged bounds are looked up once, at row SomeOtherValue + 1 and
						// column OriginName + 1 without the FirstInWins shift, and then cached on
						// the node. Later evaluations reuse the first result.
						if (CheckpointTag == null)
						{
							CheckpointTag = Ascending.HtmlAttributes.CellMergedBounds(SomeOtherValue + 1, OriginName + 1);
						}

						// Autofit is told the cell is merged when the merged range spans more than
						// one column.
						bool AutofitCol = CheckpointTag.ColCount > 1;

						// The two size limits are scaled by 256 and rounded to get integer units,
						// so 1.5 becomes 384.
						Ascending.HtmlAttributes.MarkColForAutofit(OriginName + 1 + FirstInWins, true, Accelerometer, Corrupt, (int)Math.Round(HostBrowser * 256), (int)Math.Round(FlipVertical * 256), AutofitCol);
						// Sets BusConfig only while it is still 0, so the first autofit marked
						// keeps its value.
						if (Ascending.MockDbCommand != null && Ascending.MockDbCommand.BusConfig == 0) Ascending.MockDbCommand.BusConfig = TraceHelper.RawChunkBulk;
						break;

					default:
						// The width is scaled the same way, so 10.5 becomes 2688.
						Ascending.HtmlAttributes.SetColWidth(OriginName + 1 + FirstInWins, (int)Math.Round(Accelerometer * 256));
						break;
				}
			}

			// Runs even when there is no workbook, so the base result is always produced.
			base.GetComplete(SomeOtherValue, OriginName, Literal, FirstInWins, Ascending);
		}
	}

	internal class CaptureNode: LeafCmplx64
	{
		private int PostActions;
		private int ContextMock2;

		internal CaptureNode(string RunCommandFunc, TOneCellValue Reputation, string MaxResults, string NotFor):
			base(RunCommandFunc, TValueType.AutoPageBreaks, (int)-1)
		{
			// A missing percent defaults to 20 and a missing page scale defaults to 95.
			ContextMock2 = UnscalePoint(MaxResults, 20, FlxErr.ErrInvalidAutoPageBreaksPercent);
			PostActions = UnscalePoint(NotFor, 95, FlxErr.ErrInvalidAutoPageBreaksPageScale);
		}

		/// <summary>
		/// Turns an optional text argument into an integer from 0 to 100. Null or empty text gives
		/// the default. Other text is parsed with the invariant culture and truncated toward zero,
		/// so "45.9" gives 45 and "-0.5" gives 0. Text that is not a number, or any result outside
		/// 0..100 such as "150", raises ChildRules with the original text.
		/// </summary>
		private static int UnscalePoint(string Details, int RouteIndex, FlxErr ChildRules)
		{
			int Result = -1;
			if (Details == null || Details.Length == 0)
			{
				Result = RouteIndex;
			}
			else
			{
				double Value = 0;
				if (WarningMessage.StartReceive(Details, CultureInfo.InvariantCulture, out Value))
				{
					Result = (int)Value;
				}
				else
				{
					FlxMessages.ThrowException(ChildRules, Details);
				}
			}
			
			if (Result < 0 || Result > 100)
			{
				FlxMessages.ThrowException(ChildRules, Details);
			}

			return Result;
		}

		/// <summary>
		/// Splits the tag arguments and allows at most two. An argument that is absent is passed on
		/// as null, so a bare tag gets 20 and 95.
		/// </summary>
		internal static CaptureNode ConvertValue(TRichString IsPublic, TOneCellValue SenderFactory, TRichString CanSeek)
		{
			List<TRichString> Args = new List<TRichString>();
			
			Flattening.ExcludeMethods(IsPublic, CanSeek, Args);

			if (Args.Count > 2)
			{
				FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, IsPublic);
			}
			
			string Percent = (Args.Count < 1) ? null : IdMap2.GetHeading(Args[0]);
			string PageScale = (Args.Count < 2) ? null : IdMap2.GetHeading(Args[1]);
			

			return new CaptureNode(IsPublic.ToString(), SenderFactory, Percent, PageScale);
		}

		protected override void GetComplete(int TimeDelta, int LowerDashes, int ValueAsInt, int ExternAliases, ShapeTool LayoutName)
		{
			// The base evaluation runs first, and the two stored values are then placed on the
			// holder.
			base.GetComplete(TimeDelta, LowerDashes, ValueAsInt, ExternAliases, LayoutName);

			LayoutName.UsernameKey = ContextMock2;
			LayoutName.Policies = PostActions;
		}
	}

	internal class KeyValueId: LeafCmplx64
	{
		//Used to loop over an array with an object.

		internal TOneCellValue[] Polygon;

		internal KeyValueId(string DataUri, TOneCellValue BuiltInClient, TOneCellValue[] ByteProperty):
			base(DataUri, TValueType.Array, -1)
		{
			Polygon = ByteProperty;
		}

		/// <summary>
		/// Parses each argument into its own value node, in argument order. Col starts at -1 and is
		/// passed by reference, so any change made while parsing one argument carries into the
		/// next.
		/// </summary>
		internal static KeyValueId IsComAttribute(ExcelFile Partitions, BoolLiteral IsFixed, Driver StatusLine, FlexCelReport CastTypeToken, TOneCellValue RBraceToken, TRichString BindByName, TRichString IsWarning)
		{
			List<TRichString> Args = new List<TRichString>();

			int Col = -1;
			Flattening.ExcludeMethods(BindByName, IsWarning, Args);

			TOneCellValue[] ByteProperty = new TOneCellValue[Args.Count];
			for (int i = 0; i < ByteProperty.Length; i++)
			{
				ByteProperty[i] = Flattening.GetDefaultWeb(Flattening.AtomHat3(Partitions, Args[i], ref Col), Partitions, IsFixed, Col, StatusLine, CastTypeToken);
			}

			return new KeyValueId(BindByName.ToString(), RBraceToken, ByteProperty);
		}

		/// <summary>
		/// Evaluates each element at the same four positions and returns an object[] in element
		/// order; an empty element list gives an empty array. A single item holder is reused, and
		/// RecoverJobs before each element stops one element's result from leaking into the next.
		/// The item holder never receives a PerfCounter, so nested nodes that queue through it skip
		/// that step.
		/// </summary>
		protected override void GetComplete(int CodeValue1, int UpdateObject, int Suspended, int Postfixes, ShapeTool NullableDouble)
		{
			object[] Values = new object[Polygon.Length];

			ShapeTool ItemResult;
			ItemResult = new ShapeTool();

			for (int i = 0; i < Values.Length; i++)
			{
				ItemResult.RecoverJobs();
				ItemResult.FilterMethod = NullableDouble.FilterMethod;
				ItemResult.HtmlAttributes = NullableDouble.HtmlAttributes;
				ItemResult.RedChannel = NullableDouble.RedChannel;

				Polygon[i].AddDefine(CodeValue1, UpdateObject, Suspended, Postfixes, ItemResult);
				Values[i] = ItemResult.LocalType;
			}

			NullableDouble.LocalType = Values;
			NullableDouble.PropertySender = this.PageKey;
		}
	}

	internal class GenderEncoder: LeafCmplx64
	{
		internal EngineFactory FullSize;

		bool Continuous;
		bool TargetsByLevel;

		internal GenderEncoder(string BodyOnly, TOneCellValue Counter6, EngineFactory Warning, bool IncludeNdc, bool ContextColumn): 
			base(BodyOnly, TValueType.Include, (int)-1)
		{
			FullSize = Warning;
			Continuous = IncludeNdc;
			TargetsByLevel = ContextColumn;
		}

		/// <summary>
		/// Reads up to five arguments. The first three are required, and a missing one throws with
		/// its index, for example "&lt;#include&gt;[1]". Each of the first three is parsed as an
		/// expression. When that yields a value node, it is evaluated once at positions 0,0,0,0
		/// against this workbook and replaced by its text in the current culture.
		/// </summary>
		internal static GenderEncoder GetChunkBytes(ExcelFile RuntimeValue, BoolLiteral IsSecure, Driver Sharded, FlexCelReport Complex, TOneCellValue TryStart, TRichString OpenWindows, TRichString BirthDateRaw)
		{
			TRichString[] Args = new TRichString[5];

			Flattening.MemberName(OpenWindows, BirthDateRaw, Args, true);

			for (int i = 0; i < 3; i++)
			{
				if (Args[i] == null) FlxMessages.ThrowException(FlxErr.ErrNullParameter, "<#include>[" + i.ToString(CultureInfo.InvariantCulture) + "]");
				TOneCellValue ArgValue = Flattening.GetDefaultWeb(Args[i].ToString(), RuntimeValue, IsSecure, -1, Sharded, Complex);
				if (ArgValue != null)
				{
					ShapeTool ArgResult = new ShapeTool();
					ArgResult.HtmlAttributes = RuntimeValue;
					ArgValue.AddDefine(0, 0, 0, 0, ArgResult);
					if (ArgResult != null) Args[i] = new TRichString(Convert.ToString(ArgResult.LocalType, CultureInfo.CurrentCulture));
				}
			}

			//Event
			GetIncludeEventArgs IncludeArgs = new GetIncludeEventArgs(RuntimeValue, Args[0].ToString(), null);
			// The report's include event may supply the data. If it does not,
			// EngineFactory.PreOrder loads it; if it does, FileName is cleared.
			Complex.OnGetInclude(IncludeArgs);

			if (IncludeArgs.IncludeData == null)
			{
				IncludeArgs.IncludeData = EngineFactory.PreOrder(IncludeArgs, RuntimeValue);
			} 
			else 
			{
				IncludeArgs.FileName = string.Empty;
			}

			// Fourth argument: empty or the dynamic keyword means dynamic, the static keyword
			// means static, and any other text throws. The match ignores case.
			string StaticParam = Args[3] == null ? string.Empty : Args[3].ToString(CultureInfo.InvariantCulture);
			bool IsStatic = string.Equals(StaticParam, ReportTag.StrStaticInclude, StringComparison.OrdinalIgnoreCase);
			bool IsDynamic = StaticParam.Length == 0 || string.Equals(StaticParam, ReportTag.StrDynamicInclude, StringComparison.OrdinalIgnoreCase);

			if (!IsStatic && !IsDynamic)
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeStatic, StaticParam, ReportTag.StrStaticInclude, ReportTag.StrDynamicInclude);
			}

			// Fifth argument: empty means neither rows nor columns are copied, and any unknown
			// keyword throws. The combined keyword sets both flags passed to the constructor
			// below.
			string CopyParam = Args[4] == null ? string.Empty : Args[4].ToString(CultureInfo.InvariantCulture);
			bool CopyRows = string.Equals(CopyParam, ReportTag.StrCopyRows, StringComparison.OrdinalIgnoreCase);
			bool CopyCols = string.Equals(CopyParam, ReportTag.StrCopyCols, StringComparison.OrdinalIgnoreCase);
			bool CopyRowsAndCols = string.Equals(CopyParam, ReportTag.StrCopyRowsAndCols, StringComparison.OrdinalIgnoreCase);

			if (CopyParam.Length > 0 && !CopyRows && !CopyCols && !CopyRowsAndCols)
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeRowCol, CopyParam, ReportTag.StrCopyRows, ReportTag.StrCopyCols, ReportTag.StrCopyRowsAndCols);
			}

			// The nesting level is one more than the report's own Secondaries value.
			return new GenderEncoder(OpenWindows.ToString(), TryStart, new EngineFactory(IncludeArgs.IncludeData, Args[1].ToString(), Flattening.ElementAt(Args[2].ToString(), OpenWindows.ToString()), Sharded, BirthDateRaw.ToString(), Complex.Secondaries + 1, Complex.FindPath(), IncludeArgs.FileName, IsStatic, Complex), (CopyRows || CopyRowsAndCols), (CopyCols || CopyRowsAndCols));
		}

		/// <summary>
		/// FullSize is disposed and released only on an explicit dispose. The finally block makes
		/// sure the base cleanup runs even if that dispose throws.
		/// </summary>
		protected override void Dispose(bool CartSuppliers)
		{
			try 
			{
				if (CartSuppliers)
				{
					if (FullSize != null) FullSize.Dispose();

					FullSize = null;
				}
			}
			finally
			{
				base.Dispose(CartSuppliers);
			}
		}


		/// <summary>
		/// After the base evaluation, queues an ArraySeq_sbyte for the included data, using the
		/// first two positions plus one; for example 0 and 4 give 1 and 5.
		/// </summary>
		protected override void GetComplete(int ProviderHelper, int DBPassword, int IsGroupJoin, int RowKey, ShapeTool ReduceFunction)
		{
			base.GetComplete(ProviderHelper, DBPassword, IsGroupJoin, RowKey, ReduceFunction);

			if (ReduceFunction.PerfCounter != null)
				ReduceFunction.PerfCounter.OpenReplica(new ArraySeq_sbyte(FullSize, ProviderHelper + 1, DBPassword + 1, Continuous, TargetsByLevel));
		}
	}

	internal class XrdsDocument: LeafCmplx64
	{
		private int TYPEOF = 0;
		private int LocalSettings = 0;
		private TCellAddress[] ScrollViewer = null;
		private string CbSize = string.Empty;
		private bool PostTitleBox = false;
		private bool Opportunities = false;

		/// <summary>
		/// Accepts one to three arguments. One or three arguments name a named range. The third
		/// form adds two TRUE/FALSE tokens, compared trimmed and ignoring case, that make the row
		/// and the column absolute. Two arguments are numeric row and column offsets, as in
		/// INDIRECT.
		/// </summary>
		internal XrdsDocument(ExcelFile ZipFileName, TOneCellValue ReturnToUrl, string RegisterUrl, List<TRichString> IsLifted):
			base(RegisterUrl, TValueType.Ref, (int)-1)
		{
			if (IsLifted.Count <= 0) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, RegisterUrl);
			if (IsLifted.Count > 3) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, RegisterUrl);

			if (IsLifted.Count == 1 || IsLifted.Count == 3)
			{
				CbSize = IdMap2.GetHeading(IsLifted[0]);

				// One slot per NameSheetIndex plus slot 0, which GetComplete uses as the fallback
				// when the active sheet has no entry.
				ScrollViewer = new TCellAddress[ZipFileName.SheetCount + 1];

				bool Found = false;
				// Scans every name and compares with current-culture case folding. A later match
				// with the same NameSheetIndex overwrites an earlier one, and no match at all
				// throws.
				for (int i = 1; i <= ZipFileName.NamedRangeCount; i++)
				{
					TXlsNamedRange Range = ZipFileName.GetNamedRange(i);
					if (string.Equals(CbSize, Range.Name, StringComparison.CurrentCultureIgnoreCase))
					{
						ScrollViewer[Range.NameSheetIndex] = new TCellAddress(ZipFileName.GetSheetName(Range.SheetIndex), Range.Top, Range.Left, false, false);
						Found = true;
					}
				}
				if (!Found) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, CbSize);

				if (IsLifted.Count == 3)
				{
					string AbsValue = IdMap2.GetHeading(IsLifted[1]).Trim();
					if (string.Equals(AbsValue, TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
					{
						PostTitleBox = true;
					} else if (!string.Equals(AbsValue, TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
					{
						FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag3, AbsValue, TFormulaMessages.TokenString(TFormulaToken.fmTrue), TFormulaMessages.TokenString(TFormulaToken.fmFalse));
					}

					AbsValue = IdMap2.GetHeading(IsLifted[2]).Trim();
					if (string.Equals(AbsValue, TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
					{
						Opportunities = true;
					} else if (!string.Equals(AbsValue, TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
					{
						FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag3, AbsValue, TFormulaMessages.TokenString(TFormulaToken.fmTrue), TFormulaMessages.TokenString(TFormulaToken.fmFalse));
					}
				}
			}

			if (IsLifted.Count == 2) 
			{
				//just 2 values, INDIRECT compatibility.
				double RowOffset = 0;
				if (!WarningMessage.StartReceive(IdMap2.GetHeading(IsLifted[0]).Trim(), CultureInfo.InvariantCulture, out RowOffset)) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, IdMap2.GetHeading(IsLifted[0]));
				// Offsets are floored, so "2.7" gives 2 and "-0.5" gives -1.
				TYPEOF = (int)Math.Floor(RowOffset);

				double ColOffset = 0;
				if (!WarningMessage.StartReceive(IdMap2.GetHeading(IsLifted[1]).Trim(), CultureInfo.InvariantCulture, out ColOffset)) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, IdMap2.GetHeading(IsLifted[1]));
				LocalSettings = (int)Math.Floor(ColOffset);
			}
			
		}

		protected override void GetComplete(int Md5HashRef, int Touched, int BeepCount, int Queues, ShapeTool WrittenEvents)
		{
			WrittenEvents.PropertySender = PageKey;

			TCellAddress Address;

			// With no named range, the address is the sum of the positions, the offset and one:
			// Md5HashRef 3, BeepCount 0 and TYPEOF 2 give row 6.
			if (ScrollViewer == null)
			{
				Address = new TCellAddress(Md5HashRef + BeepCount + TYPEOF + 1, Touched + Queues + LocalSettings + 1);
			} 
			else 
			{
				// The active sheet's entry is preferred, then slot 0; the code throws if both are
				// empty.
				TCellAddress BaseAddress = ScrollViewer[WrittenEvents.HtmlAttributes.ActiveSheet];

				if (BaseAddress == null) BaseAddress = ScrollViewer[0];
				if (BaseAddress == null) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, CbSize);
				
				string SheetName = string.Empty;
				// The sheet name is added only when the range is on a different sheet from the
				// current one.
				if (!string.Equals(BaseAddress.Sheet, WrittenEvents.HtmlAttributes.SheetName, StringComparison.CurrentCultureIgnoreCase))
				{
					SheetName = BaseAddress.Sheet;
				}

				// An absolute row or column ignores the matching position offset, so it stays on
				// the range's own cell. A relative one is shifted by BeepCount or Queues.
				int RowOfs = PostTitleBox ? 0 : BeepCount;
				int ColOfs = Opportunities ? 0 : Queues;
				Address = new TCellAddress(SheetName, RowOfs + BaseAddress.Row, ColOfs + BaseAddress.Col, PostTitleBox, Opportunities);
			}

			// The result is the textual cell reference.
			WrittenEvents.LocalType = Address.CellRef;
		}
	}

	internal class Registrations: LeafCmplx64
	{
		private bool WithoutSuffix;

		/// <summary>
		/// The check is done once, when the node is built, and GetComplete just returns the stored
		/// boolean. A second argument must be the global or local keyword, ignoring case, and
		/// global is assumed when it is missing.
		/// </summary>
		internal Registrations(TOneCellValue SpecialVersion, TRichString ProxyFormat, TRichString Highlight, BoolLiteral VisualTop, FlexCelReport MenuCategory, Driver MyProperty): 
			base(ProxyFormat.ToString(), TValueType.Defined, (int)-1)
		{
			List<TRichString> Args = new List<TRichString>();
			string TagText = ProxyFormat.ToString();

			Flattening.ExcludeMethods(ProxyFormat, Highlight, Args);

			if (Args.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, TagText);
			if (Args.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, TagText);

			bool IsGlobal = true;
			if (Args.Count >= 2)
			{
				string Scope = IdMap2.GetHeading(Args[1]);
				if (string.Equals(Scope, ReportTag.StrDefinedGlobal, StringComparison.OrdinalIgnoreCase))
				{
					IsGlobal = true;
				} 
				else if (string.Equals(Scope, ReportTag.StrDefinedLocal, StringComparison.OrdinalIgnoreCase))
				{
					IsGlobal = false;
				} 
				else
				{
					FlxMessages.ThrowException(FlxErr.ErrInvalidDefinedGlobal, Scope, ReportTag.StrDefinedLocal, ReportTag.StrDefinedGlobal);
				}
			}

			WithoutSuffix = ReadStringAt(IdMap2.GetHeading(Args[0]), IsGlobal, VisualTop, MenuCategory, MyProperty);
		}

		protected override void GetComplete(int MyName, int ProductName, int DaysOfWeek, int MemberProvider, ShapeTool ColorInLow)
		{
			ColorInLow.PropertySender = this.PageKey;
			ColorInLow.LocalType = WithoutSuffix;
		}

		/// <summary>
		/// A name without the data separator has any parameters after ParamDelim cut off. It is
		/// then looked up in four dictionaries in turn, and a hit in any of them returns true. A
		/// name with a separator is checked as a data source field instead, with the scope flag
		/// deciding how.
		/// </summary>
		private static bool ReadStringAt(string SomeCoolValues, bool OnFailure, BoolLiteral MessageCounter, FlexCelReport OtherIds, Driver WTimeout)
		{
			if (SomeCoolValues.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal) < 0)
			{
				string Name = SomeCoolValues;
				int ParamPos = Name.IndexOf(ReportTag.ParamDelim);
				string BaseName = ParamPos < 0 ? Name : Name.Substring(0, ParamPos);

				ObjectId Objects = null;
				if (OtherIds != null) Objects = OtherIds.SparseFile;

				Entity2 Entities = null;
				if (OtherIds != null) Entities = OtherIds.Exterior;

				InstallHost Hosts = null;
				if (OtherIds != null) Hosts = OtherIds.LockWaitMsecs;

				if (MessageCounter.LogsDefault != null && MessageCounter.LogsDefault.ContainsKey(BaseName)) return true;
				if (Entities != null && Entities.ContainsKey(BaseName)) return true;
				if (Objects != null && Objects.ContainsKey(BaseName)) return true;
				if (Hosts != null && Hosts.ContainsKey(BaseName)) return true;
				return false;
			}

			return TestMapIdField(SomeCoolValues, OnFailure, WTimeout, OtherIds);
		}

		private static bool TestMapIdField(string Surrounding, bool NestedSource, Driver FilterChain, FlexCelReport IsNullable)
		{
			Driver CurrentDriver = FilterChain;

			// LastIndexOf is used, so the data source name may itself contain the separator and
			// the field is the text after the last one.
			int SepPos = Surrounding.LastIndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
			if (SepPos < 0) return false; //no sheet name, no way to test.

			string DbName = Surrounding.Substring(0, SepPos);
			string FieldPart = Surrounding.Substring(SepPos + 1);
			int ParamPos = FieldPart.IndexOf(ReportTag.ParamDelim);
			string FieldStr = ParamPos < 0 ? FieldPart : FieldPart.Substring(0, ParamPos);

			int ColIndex = -1;

			// Global scope looks the data source up through the report. Local scope walks the
			// Driver chain through FaultedReason, matching ConnectTimeout while ignoring case.
			if (NestedSource) //Test fieldnames
			{
				ControlColor DataSource = AddBreakOrigin(DbName, IsNullable);

				if (DataSource == null) return false;

				ColIndex = DataSource.ScanAndOrder.GetColumn(FieldStr);
			} 
			else //Test sheet names.
			{
				while (CurrentDriver != null && !string.Equals(CurrentDriver.ConnectTimeout, DbName, StringComparison.CurrentCultureIgnoreCase))
				{
					CurrentDriver = CurrentDriver.FaultedReason;
				}

				if (CurrentDriver == null || CurrentDriver.FieldName == null) return false;
				ColIndex = CurrentDriver.FieldName.VisitIndented(FieldStr);

			}

			// The special field names count as defined even when no column matched. They are
			// reached only after the data source or driver was found, because the earlier returns
			// give false first.
			if (string.Equals(FieldStr, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase)) return true;
			if (string.Equals(FieldStr, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase)) return true;
			if (string.Equals(FieldStr, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase)) return true;
			if (string.Equals(FieldStr, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase)) return true;

			return ColIndex >= 0;
		}

		private static ControlColor AddBreakOrigin(string Somethings, FlexCelReport TagSet)
		{
			// With no report, no data source can be found, so global field checks return false.
			if (TagSet == null) return null;
			return TagSet.FindEventNode(Somethings);
		}
		
	}

	/// <summary>
	/// Pairs a DataView with a current row view and a stored key array.
	/// </summary>
	internal class GuidUtil: IDisposable
	{
		internal DataView PtMaxTrackSize;
		internal System.Data.DataRowView ScrollExtent;
		internal object[] CorrId;

		internal GuidUtil(System.Data.DataView StartColumn)
		{
			PtMaxTrackSize = StartColumn;
		}

		/// <summary>
		/// Returns true only when a key is stored, the given array has the same length, and every
		/// element is equal, with a null matching only a null. A stored null key, a null argument
		/// or any difference in length gives false.
		/// </summary>
		internal bool SetDropDups(object[] ViewportWidth)
		{
			if (CorrId == null) return false;
			if (ViewportWidth == null || CorrId.Length != ViewportWidth.Length) return false;

			for (int i = 0; i < CorrId.Length; i++)
			{
				if (CorrId[i] == null)
				{
					if (ViewportWidth[i] != null) return false;
				}
				else if (!CorrId[i].Equals(ViewportWidth[i]))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// The view is set to null after it is disposed, so a second Dispose call does nothing.
		/// </summary>
		public void Dispose()
		{
			if (PtMaxTrackSize != null) PtMaxTrackSize.Dispose();
			PtMaxTrackSize = null;
			GC.SuppressFinalize(this);
		}

	}

}
