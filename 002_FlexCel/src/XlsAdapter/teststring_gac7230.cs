/*
 * Chart series records built on GacEntry keep error-bar data in TfPos1 and convert it to and from
 * FlexCel's TChartErrorBars. IsSymlink turns up to two TChartErrorBars into StreamAcl entries
 * through VisitAlias, and LoadFiles turns each entry back into the horizontal or vertical error
 * bar of a ChartSeries. Copying follows one pattern: a method such as GetNextHi or TestNotGT
 * copies the base state first, then copies each owned sub-object through that object's own copy
 * method. The overrides that take ranges, ids or names call the base class first, then each
 * non-null error-bar entry, then the MvxBindTag chain. GdkExtensions wraps a list of records with
 * add, remove, index and copy operations.
 */
using System;
using System.Collections.Generic;
using FlexCel.Render;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Pairs a DatePrompt with an int; the constructor only stores its two arguments.
	/// </summary>
	internal struct HtmlOptions
	{
		public DatePrompt SawMinusI;
		public int Granted;

		public HtmlOptions(DatePrompt statusValue, int emptyTemplate)
		{
			SawMinusI = statusValue;
			Granted = emptyTemplate;
		}
	}

	/// <summary>
	/// StubFullUrl is readonly and created with the object, so it starts empty and is never null.
	/// </summary>
	internal class GdkExtensions<T> where T: GuidGenerator
	{
		public int LocalInstance
		{
			get
			{
				return StubFullUrl.Count;
			}
		}

		/// <summary>
		/// Builds a new list from each element's TestAsInt32 result, in the same order. The result
		/// is cast back to T, and that cast throws InvalidCastException if the call returns a
		/// GuidGenerator that is not a T.
		/// </summary>
		public GdkExtensions<T> AddNullType()
		{
			GdkExtensions<T> Result = new GdkExtensions<T>();
			
			if (StubFullUrl != null)
			{
				for (int i = 0; i < StubFullUrl.Count; i++)
				{
					Result.StubFullUrl.Add((T)StubFullUrl[i].TestAsInt32());
				}
			}

			return Result;
		}

		/// <summary>
		/// An index outside 0..LocalInstance-1 throws ArgumentOutOfRangeException from the list.
		/// </summary>
		public T this[int viewState]
		{
			get
			{
				return StubFullUrl[viewState];
			}
		}

		/// <summary>
		/// Appends without checking for duplicates and returns the same reference, so a caller can
		/// add and keep the item in one expression.
		/// </summary>
		public T GetUserTest(T readEmailIndex)
		{
			StubFullUrl.Add(readEmailIndex);
			return readEmailIndex;
		}

		/// <summary>
		/// Removes the element at that index; later elements shift down by one.
		/// </summary>
		public void DetectLoops(int setType)
		{
			StubFullUrl.RemoveAt(setType);
		}

		internal readonly List<T> StubFullUrl = new List<T>();
	}

	internal class SharpenData: GacEntry
	{
		internal TwoFactorInput FilenameRegex;

		/// <summary>
		/// heading must be a SharpenData, or the cast throws. A null FilenameRegex leaves the
		/// target's field as it was.
		/// </summary>
		public override void GetNextHi(GuidGenerator heading)
		{
			base.GetNextHi(heading);
			SharpenData cm = (SharpenData)heading;

			if (FilenameRegex != null)
			{
				cm.FilenameRegex = FilenameRegex.LoadPostData();
			}
		}

		/// <summary>
		/// Clones the record by copying it into a fresh instance through GetNextHi.
		/// </summary>
		public SharpenData TestReturn()
		{
			SharpenData Result = new SharpenData();
			GetNextHi(Result);
			return Result;
		}

		public override GuidGenerator InsertRecords()
		{
			// Returns a blank instance; no state is copied.
			return new SharpenData();
		}

		protected override ChartSeriesOptions GetProperties()
		{
			// Passes -1 first, two values derived from LastTotalTime, and null for the next three
			// arguments.
			return ChartSeriesOptions.WrapPong(-1, MatchStFld(LastTotalTime, false), GenericUri(LastTotalTime), null, null, null, true);
		}

		protected override bool MoveToRVA()
		{
			// Always true here, while OAuthUtilities returns its stored flag.
			return true;
		}

		/// <summary>
		/// Ignores its argument, since this record has no field to hold it.
		/// </summary>
		protected override void GetDataForSlot(bool invalidSlug)
		{
		}
	}

	internal class OAuthUtilities: GacEntry
	{
		internal MemberGetter NotAnAddress;
		internal bool Module32;

		/// <summary>
		/// NotAnAddress is copied through AddQueryInput only when present, while Module32 is always
		/// copied.
		/// </summary>
		public override void GetNextHi(GuidGenerator consumerKey)
		{
			base.GetNextHi(consumerKey);
			OAuthUtilities xb = (OAuthUtilities)consumerKey;

			if (NotAnAddress != null)
			{
				xb.NotAnAddress = NotAnAddress.AddQueryInput();
			}
			xb.Module32 = Module32;
		}

		public OAuthUtilities CheckedHandler()
		{
			OAuthUtilities Result = new OAuthUtilities();
			GetNextHi(Result);
			return Result;
		}
		public override GuidGenerator InsertRecords()
		{
			return new OAuthUtilities();
		}

		protected override ChartSeriesOptions GetProperties()
		{
			// Module32 goes in as the first ChartSeriesMiscOptions argument, which AllAssetsEqual
			// reads back as SmoothedLines, so the flag survives a round trip.
			return ChartSeriesOptions.WrapPong(-1, MatchStFld(LastTotalTime, false), GenericUri(LastTotalTime), null, SetText(NotAnAddress), new ChartSeriesMiscOptions(Module32, false, false), true);
		}

		/// <summary>
		/// When MiscOptions is null, Module32 keeps its current value.
		/// </summary>
		protected override void AllAssetsEqual(ChartSeriesOptions maxTimeToLive)
		{
			base.AllAssetsEqual(maxTimeToLive);
			TableBehaviors.AddSibling(maxTimeToLive, ref NotAnAddress);
			if (maxTimeToLive.MiscOptions != null)
			{
				Module32 = maxTimeToLive.MiscOptions.SmoothedLines;
			}
		}

		/// <summary>
		/// Reads the flag that GetDataForSlot writes.
		/// </summary>
		protected override bool MoveToRVA()
		{
			return Module32;
		}

		protected override void GetDataForSlot(bool translationKey)
		{
			Module32 = translationKey;
		}
	}

	/// <summary>
	/// TfPos1 holds the error-bar entries (one or two when built by IsSymlink), and MvxBindTag is
	/// an optional extra part that the forwarding overrides also visit.
	/// </summary>
	internal abstract class GacEntry : TableBehaviors
	{
		internal StreamAcl[] TfPos1;
		internal RESTCommand MvxBindTag;

		/// <summary>
		/// The target gets a new array of the same length; null entries stay null, and the others
		/// are copied through RemoveTest1.
		/// </summary>
		public override void GetNextHi(GuidGenerator hasDynamic)
		{
			base.GetNextHi(hasDynamic);

			if (TfPos1 != null)
			{
				((GacEntry)hasDynamic).TfPos1 = new StreamAcl[TfPos1.Length];
				for (int i = 0; i < TfPos1.Length; i++)
				{
					if (TfPos1[i] != null)
					{
						((GacEntry)hasDynamic).TfPos1[i] = TfPos1[i].RemoveTest1();
					}
				}
			}
			if (MvxBindTag != null) 
			{
				((GacEntry)hasDynamic).MvxBindTag = MvxBindTag.CleanMessage();
			}			
		}

		protected override void LoadFiles(ChartSeries chSeries, ExcelFile xls, int InMemory, FakeObject isUnsafe, IgnoredRoute outputFiles)
		{
			base.LoadFiles(chSeries, xls, InMemory, isUnsafe, outputFiles);

			// With no entries, the series keeps whatever error bars the base call set.
			if (TfPos1 == null || TfPos1.Length == 0) return;

			foreach(StreamAcl er in TfPos1)
			{
				if (er == null) continue;

				// The border is the Clone() result, so the chart does not hold the record's own
				// border object; the line is null unless ThenBy and its ShapeBorder exist.
				ChartLineOptions lo = er.ThenBy == null || er.ThenBy.ShapeBorder == null ? null : new ChartLineOptions(er.ThenBy.ShapeBorder.Clone());
				// ReadEndArray stores ThrowOnStop for every direction except Vertical, so this
				// maps back to Horizontal. If two entries share a direction, the later one
				// overwrites the earlier. The plus values come from IndentStack and the minus
				// values from OpenId.
				if (er.ModuleLoader == SparkleConfig.ThrowOnStop)
				{
					chSeries.HorizontalErrorBars = new TChartErrorBars(TChartErrorBarDirection.Horizontal,
						AsyncNewObject(er.GrfMode),	Reformat(er.ClientFactory), !er.SectTarget, er.SparseKey, lo,
						AddMessageImpl(er.IndentStack, isUnsafe, outputFiles), ThenHasSingle(er.IndentStack, xls, InMemory),
						AddMessageImpl(er.OpenId, isUnsafe, outputFiles), ThenHasSingle(er.OpenId, xls, InMemory));
				}
				else
				{
					chSeries.VerticalErrorBars = new TChartErrorBars(TChartErrorBarDirection.Vertical, 
						AsyncNewObject(er.GrfMode), Reformat(er.ClientFactory), !er.SectTarget, er.SparseKey, lo,
						AddMessageImpl(er.IndentStack, isUnsafe, outputFiles), ThenHasSingle(er.IndentStack, xls, InMemory),
						AddMessageImpl(er.OpenId, isUnsafe, outputFiles), ThenHasSingle(er.OpenId, xls, InMemory));
				}
			}
			
		}

		/// <summary>
		/// TfPos1 is reset to null first, so when both bars are null the record ends up with no
		/// entries.
		/// </summary>
		protected override void IsSymlink(ExcelFile xls, int ShowBaseTypes, TChartErrorBars article, TChartErrorBars cr)
		{
			base.IsSymlink (xls, ShowBaseTypes, article, cr);
			TfPos1 = null;
		
			int total = 0;
			if (article != null) total++;
			if (cr != null) total++;

			if (total == 0) return;

			// Example: if article is null and cr is not, total is 1 and cr goes into TfPos1[0]; if
			// both are set, article is at 0 and cr at 1.
			TfPos1 = new StreamAcl[total];
			int i = 0;
			if (article != null)
			{
				TfPos1[i] = VisitAlias(xls, ShowBaseTypes, article);
				i++;
			}

			if (cr != null)
			{
				TfPos1[i] = VisitAlias(xls, ShowBaseTypes, cr);
				i++;
			}
		}

		
		private StreamAcl VisitAlias(ExcelFile xls, int format, TChartErrorBars eb)
		{
			StreamAcl er = new StreamAcl();

			er.ModuleLoader = ReadEndArray(eb.Direction);
			er.GrfMode = ToXmlDocument(eb.BarType);
			er.ClientFactory = CreateLookupX(eb.ErrorType);
			// Stores the negation of IsTShaped; LoadFiles negates it again when rebuilding the
			// bars.
			er.SectTarget = !eb.IsTShaped;
            er.SparseKey = eb.NumValue;
            if (eb.LineOptions != null && eb.LineOptions.Line != null)
            {
                // ThenBy is passed by ref to MakeOptions before its ShapeBorder is assigned.
                MakeOptions(ref er.ThenBy);
                er.ThenBy.ShapeBorder = eb.LineOptions.Line.Clone();
            }

			// The plus and minus sides are stored separately; each is null when it has neither a
			// formula nor values.
			er.IndentStack = SetWriteRoles(xls, format, eb.CustomDefPlus, eb.CustomValuesPlus);
			er.OpenId = SetWriteRoles(xls, format, eb.CustomDefMinus, eb.CustomValuesMinus);

			return er;
		}

		private MapObserver SetWriteRoles(ExcelFile xls, int format,string formula, object[] value)
		{
			// An empty formula with a non-null value array still goes on to FormatLines.
			if (String.IsNullOrEmpty(formula) && value == null) return null;

			return TableBehaviors.FormatLines(xls, format, formula, value, null);
		}

		/// <summary>
		/// None and unknown values share NWButton with Custom, so Reformat reads them back as
		/// Custom.
		/// </summary>
		private BsonSymbol CreateLookupX(TChartErrorBarErrorType errortype)
		{
			switch (errortype)
			{
				case TChartErrorBarErrorType.Percentage:
					return BsonSymbol.IsSingleProc;
				case TChartErrorBarErrorType.FixedValue:
					return BsonSymbol.Journal;
				case TChartErrorBarErrorType.StdDev:
					return BsonSymbol.Committer;
				case TChartErrorBarErrorType.Custom:
					return BsonSymbol.NWButton;
				case TChartErrorBarErrorType.StdErr:
					return BsonSymbol.RequestFormKey;
				case TChartErrorBarErrorType.None:
				default:
					return BsonSymbol.NWButton;
			}
		}

		/// <summary>
		/// None and Both both become Lambda, which AsyncNewObject reads back as Both.
		/// </summary>
		private LeafArgList ToXmlDocument(TChartErrorBarBarType barType)
		{
			switch (barType)
			{
				case TChartErrorBarBarType.None:
					return LeafArgList.Lambda;
				case TChartErrorBarBarType.Both:
					return LeafArgList.Lambda;
				case TChartErrorBarBarType.Plus:
					return LeafArgList.PluginCreator;
				case TChartErrorBarBarType.Minus:
					return LeafArgList.AwaitData;
				default:
					return LeafArgList.Lambda;
			}
		}

		private SparkleConfig ReadEndArray(TChartErrorBarDirection direction)
		{
			// Only Vertical yields EsBoth; every other direction yields ThrowOnStop.
			if (direction == TChartErrorBarDirection.Vertical) return SparkleConfig.EsBoth;
			return SparkleConfig.ThrowOnStop;
		}

		private string AddMessageImpl(MapObserver ad, FakeObject isUnsafe, IgnoredRoute outputFiles)
		{
			// Returns null when there is no MapObserver or no PageBlobSize; otherwise the text
			// comes from Unassign of PageBlobSize.BInheritHandle.
			if (ad == null || ad.PageBlobSize == null) return null;

			return Unassign(ad.PageBlobSize.BInheritHandle, isUnsafe, outputFiles);
		}

		private object[] ThenHasSingle(MapObserver ad, ExcelFile xls, int format)
		{
			if (ad == null) return null;

			string[] sa;
			bool isArray;
			bool hasMacro = false;
			// Only the boxed values are kept; the string array, the array flag and the macro flag
			// from BoxIfNeeded are discarded.
			object[] Result = TableBehaviors.BoxIfNeeded(ad, xls, format, false, out sa, ref hasMacro, true, out isArray);
			return Result;
		}

		/// <summary>
		/// Reverses ToXmlDocument; an unknown value becomes None.
		/// </summary>
		private TChartErrorBarBarType AsyncNewObject(LeafArgList longValue)
		{
			switch (longValue)
			{
				case LeafArgList.Lambda:
					return TChartErrorBarBarType.Both;
				case LeafArgList.AwaitData:
					return TChartErrorBarBarType.Minus;
				case LeafArgList.PluginCreator:
					return TChartErrorBarBarType.Plus;
				default:
					return TChartErrorBarBarType.None;
			}
		}

		/// <summary>
		/// Reverses CreateLookupX; an unknown value becomes None.
		/// </summary>
		private TChartErrorBarErrorType Reformat(BsonSymbol customState)
		{
			switch (customState)
			{
				case BsonSymbol.NWButton:
					return TChartErrorBarErrorType.Custom;
				case BsonSymbol.Journal:
					return TChartErrorBarErrorType.FixedValue;
				case BsonSymbol.IsSingleProc:
					return TChartErrorBarErrorType.Percentage;
				case BsonSymbol.Committer:
					return TChartErrorBarErrorType.StdDev;
				case BsonSymbol.RequestFormKey:
					return TChartErrorBarErrorType.StdErr;
				default:
					return TChartErrorBarErrorType.None;
			}
		}	

		/// <summary>
		/// The base runs first, then each non-null entry, then UIntLogTable, which is reached only
		/// when MvxBindTag, its Briefcase and that table are all non-null. The next five overrides
		/// follow this same shape.
		/// </summary>
		internal override void BaseTestMethod(TXlsCellRange range, int sheetName, int rowId, HorzJoinRec precedents)
		{
			base.BaseTestMethod (range, sheetName, rowId, precedents);

			if (TfPos1 != null)
			{
				foreach (StreamAcl item in TfPos1)
				{
					if (item != null) item.NoQuery(range, sheetName, rowId, precedents);
				}
			}

			if (MvxBindTag != null && MvxBindTag.Briefcase != null && MvxBindTag.Briefcase.UIntLogTable != null)
				MvxBindTag.Briefcase.UIntLogTable.ToFunc(range, sheetName, rowId, precedents);
		}

		internal override void SaveSession(TXlsCellRange range, int sheetName, int rowId, HorzJoinRec dependents)
		{
			// Same forwarding order as BaseTestMethod, with the dependents list passed on.
			base.SaveSession (range, sheetName, rowId, dependents);

			if (TfPos1 != null)
			{
				foreach (StreamAcl item in TfPos1)
				{
					if (item != null) item.CanDelete(range, sheetName, rowId, dependents);
				}
			}

			if (MvxBindTag != null && MvxBindTag.Briefcase != null && MvxBindTag.Briefcase.UIntLogTable != null)
				MvxBindTag.Briefcase.UIntLogTable.RedPng(range, sheetName, rowId, dependents);
		}

		internal override void ParseInt(string predicateText, string outerToken)
		{
			// Passes both strings unchanged to the base, each entry and the table.
			base.ParseInt (predicateText, outerToken);

			if (TfPos1 != null)
			{
				foreach (StreamAcl item in TfPos1)
				{
					if (item != null) item.HandleDeleted(predicateText, outerToken);
				}
			}

			if (MvxBindTag != null && MvxBindTag.Briefcase != null && MvxBindTag.Briefcase.UIntLogTable != null)
				MvxBindTag.Briefcase.UIntLogTable.IsSassOrScss(predicateText, outerToken);
		}

		internal override void GetStartOffset(HorzJoinRec id)
		{
			// Forwards the id list in the same base, entries, table order.
			base.GetStartOffset (id);

			if (TfPos1 != null)
			{
				foreach (StreamAcl item in TfPos1)
				{
					if (item != null) item.GetItem(id);
				}
			}

			if (MvxBindTag != null && MvxBindTag.Briefcase != null && MvxBindTag.Briefcase.UIntLogTable != null)
				MvxBindTag.Briefcase.UIntLogTable.GetNegotiator(id);
		}

		internal override void FilterEndpoint()
		{
			// Takes no arguments; it only triggers the same call on the base, each entry and the
			// table.
			base.FilterEndpoint ();

			if (TfPos1 != null)
			{
				foreach (StreamAcl item in TfPos1)
				{
					if (item != null) item.CanReadOptions();
				}
			}

			if (MvxBindTag != null && MvxBindTag.Briefcase != null && MvxBindTag.Briefcase.UIntLogTable != null)
				MvxBindTag.Briefcase.UIntLogTable.AfterUninstall();
		}

		internal override void LookupToken(int hRow, int hCol, HorzJoinRec names)
		{
			// Forwards hRow, hCol and names in the same order as the other overrides.
			base.LookupToken (hRow, hCol, names);

			if (TfPos1 != null)
			{
				foreach (StreamAcl item in TfPos1)
				{
					if (item != null) item.AbortSession(hRow, hCol, names);
				}
			}

			if (MvxBindTag != null && MvxBindTag.Briefcase != null && MvxBindTag.Briefcase.UIntLogTable != null)
				MvxBindTag.Briefcase.UIntLogTable.GuessHintType(hRow, hCol, names);
		}

		/// <summary>
		/// Returns true as soon as the base, any entry or the table's CustomEvent reports true; the
		/// remaining checks are then skipped. Returns false otherwise.
		/// </summary>
		internal override bool DeleteTestCase()
		{
			if (base.DeleteTestCase()) return true;

			if (TfPos1 != null)
			{
				foreach (StreamAcl er in TfPos1)
				{
					if (er.ConsAddsAtEnd()) return true;
				}
			}

			if (MvxBindTag != null && MvxBindTag.Briefcase != null && MvxBindTag.Briefcase.UIntLogTable != null && MvxBindTag.Briefcase.UIntLogTable.CustomEvent()) return true;
			
			return false;
		}
	}

	/// <summary>
	/// MapArea returns a copy whose CredUi32 is copied through MultipleLet.
	/// </summary>
	internal class StringLower: VarReader
	{
		internal FirstChrome CredUi32;

		internal override VarReader MapArea()
		{
			return HeaderMotion();
		}

		internal StringLower HeaderMotion()
		{
			StringLower Result = new StringLower();
			// The shared base fields are copied before the subclass field.
			TestNotGT(Result);

			if (CredUi32 != null)
			{
				Result.CredUi32 = CredUi32.MultipleLet();
			}
			return Result;
		}
	}

	/// <summary>
	/// Same copy pattern as StringLower, with Fileid copied through ForAllSettings.
	/// </summary>
	internal class PushNegation: VarReader
	{
		internal CountDownLatch Fileid;

		internal override VarReader MapArea()
		{
			return GetStreamCount();
		}

		internal PushNegation GetStreamCount()
		{
			PushNegation Result = new PushNegation();
			TestNotGT(Result);

			if (Fileid != null)
			{
				Result.Fileid = Fileid.ForAllSettings();
			}
			return Result;
		}
	}

	/// <summary>
	/// Every forwarding method below does nothing when BInheritHandle is null.
	/// </summary>
	internal abstract class VarReader
	{
		internal QueryMessage BInheritHandle;
		public TypeDefProps AwaitingReady;

		/// <summary>
		/// Copies into context. When BInheritHandle is null, context keeps its own value, but
		/// AwaitingReady is always replaced by the ApplyCondition result.
		/// </summary>
		internal void TestNotGT(VarReader context)
		{
			if (BInheritHandle != null)
				context.BInheritHandle = BInheritHandle.TestMinUtc();
			context.AwaitingReady = TypeDefProps.ApplyCondition(AwaitingReady);
		}

		/// <summary>
		/// Subclasses return a full copy built through TestNotGT.
		/// </summary>
		internal abstract VarReader MapArea();

		internal void AssignNoValue(SparkleFetcher template)
		{
			// AwaitingReady is passed by ref, so GetViewFolder can replace the stored value.
			TypeDefProps.GetViewFolder(ref AwaitingReady, template);
		}

		internal void AddInstance(TXlsCellRange range, int type, int flags, HorzJoinRec ids)
		{
			if (BInheritHandle != null) BInheritHandle.WriteTables(range, type, flags, ids);
		}

		internal void MakeVisible(TXlsCellRange range, int bips, int types, HorzJoinRec names)
		{
			if (BInheritHandle != null) BInheritHandle.DoSomething(range, bips, types, names);
		}

		internal void FileModified(string fileType, string fileName)
		{
			if (BInheritHandle != null) BInheritHandle.SetException(fileType, fileName);
		}

		internal void SerializeList(HorzJoinRec id)
		{
			if (BInheritHandle != null) BInheritHandle.StackAnalysis(id);
		}

		internal void CastAndInvoke()
		{
			if (BInheritHandle != null) BInheritHandle.TestPushTwice();
		}

		internal void PathIsRoot(int hRow, int hCol, HorzJoinRec id)
		{
			if (BInheritHandle != null) BInheritHandle.BoostHtml(hRow, hCol, id);
		}

		/// <summary>
		/// Returns false when BInheritHandle is null; otherwise returns AddSourceFile's result.
		/// </summary>
		internal bool RenewLease()
		{
			if (BInheritHandle != null && BInheritHandle.AddSourceFile()) return true;

			return false;
		}
	}

	internal class EllipseTool
	{
		internal MethodInput[] OutVar;
		public TypeDefProps PipeLocal;

		internal void LevelTest(SparkleFetcher template)
		{
			TypeDefProps.GetViewFolder(ref PipeLocal, template);
		}

		/// <summary>
		/// PipeLocal is copied through ApplyCondition and each OutVar element through FormatRange;
		/// a null OutVar stays null.
		/// </summary>
		internal EllipseTool ReplaceImpl()
		{
			EllipseTool Result = new EllipseTool();
			Result.PipeLocal = TypeDefProps.ApplyCondition(PipeLocal);
			if (OutVar != null)
			{
				Result.OutVar = new MethodInput[OutVar.Length];
				for (int i = 0; i < OutVar.Length; i++)
				{
					Result.OutVar[i] = OutVar[i].FormatRange();
				}
			}
			return Result;
		}
	}

	internal class CountDownLatch
	{
		internal string ToTime;
		internal CommitsSample[] FdLiteral;
		public TypeDefProps CorProcess;

		internal void AddOverrides(SparkleFetcher type)
		{
			TypeDefProps.GetViewFolder(ref CorProcess, type);
		}

		internal CountDownLatch ForAllSettings()
		{
			CountDownLatch Result = new CountDownLatch();
			// Strings are immutable, so assigning the same reference is enough.
			Result.ToTime = ToTime;
			Result.CorProcess = TypeDefProps.ApplyCondition(CorProcess);
			if (FdLiteral != null)
			{
				Result.FdLiteral = new CommitsSample[FdLiteral.Length];
				for (int i = 0; i < FdLiteral.Length; i++)
				{
					Result.FdLiteral[i] = FdLiteral[i].AddCompilation();
				}
			}
			return Result;
		}
	}

	internal class CommitsSample
	{
		internal string TheAddress;
		internal object ViewPath;
		internal long CommitIdIndex;

		/// <summary>
		/// Copies the members one by one; ViewPath is an object reference, so both copies point at
		/// the same object.
		/// </summary>
		internal CommitsSample AddCompilation()
		{
			return new CommitsSample()
			{
				TheAddress = this.TheAddress,
				ViewPath = this.ViewPath,
				CommitIdIndex = this.CommitIdIndex,
			};
		}
	}

}
