/*
 * Holds the internal helper types a report engine uses to work on Excel workbooks. ServiceEvents
 * turns a cell-value expression into a rectangular range, taken from a named range or one or two
 * cell references, with an absolute flag per edge, and ReadElements shifts the relative edges by
 * offsets from a ThingTwo. Sentinel, ProdTypeB and PolyType parse their tag arguments once when
 * built, and in RunProcess they store per-cell data in a PersonTwo before calling the base class.
 * PersonTwo is the scratch context given to TOneCellValue.OnRealized, and callers read the result
 * back from its Parentheses field. ChainImported parses an expression once and evaluates it many
 * times through one reused SymbolWriter; the other types are plain lists and case-insensitive
 * maps.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System.ComponentModel;
using System.Data;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// The range's top-left is written to the inherited DisplayName and SingletonLock by
	/// MultipleWhere, while ReadElements starts from the inherited OutputValues and LogOnText, with
	/// the bottom-right kept in Pack2 and InstanceExpr.
	/// </summary>
	internal abstract class ServiceEvents: FloodTool, IDisposable
	{
		/// <summary>
		/// Set only when the expression could not be resolved in the constructor, so ReadElements
		/// re-resolves it on every call; this instance disposes it.
		/// </summary>
		protected TOneCellValue GroupCommon;
		protected int Pack2;
		protected int InstanceExpr;

		/// <summary>
		/// Sheet indexes of the first and last corner; -1 means the reference named no sheet, or a
		/// named range on the active sheet.
		/// </summary>
		protected int TestContainer;
		protected int DefinesJson;

		/// <summary>
		/// Absolute flags for top row, left column, bottom row and right column in that order; a
		/// true flag makes ReadElements return that edge unshifted.
		/// </summary>
		protected bool TagList;
		protected bool AcceptLanguage;
		protected bool CommentsStack;
		protected bool Sizeof;

		internal ServiceEvents(TOneCellValue LabelToken, UnaryPixelOps ParsedName, int AcceptTypes, int UserName): base(ParsedName, 0, 0, AcceptTypes, UserName)
		{
		
			if (LabelToken != null)
			{
				// A single item whose CbStkMax is 0 is resolved once here and not stored, so later
				// calls reuse the fixed coordinates instead of evaluating it again.
				if (LabelToken.IsOnProvider == 1 && LabelToken[0].CbStkMax == 0)
				{
					MultipleWhere(LabelToken);
					return;
				}

				GroupCommon = LabelToken;
			}
		}

		/// <summary>
		/// Evaluates the expression to text, first looks it up as a named range scoped to the
		/// active sheet, then with sheet index 0, and only if both fail parses it as one or two
		/// cell references.
		/// </summary>
		protected void MultipleWhere(TOneCellValue IsBuffering)
		{
			PersonTwo Left = new PersonTwo();
			Left.ToolTip = IsBuffering.HashHandle;
			IsBuffering.OnRealized(LayoutEnglish - 1, LocalBinding - 1, 0, 0, Left);
			TXlsNamedRange Shipping = Left.ToolTip.GetNamedRange(FromDateTime.TestHue(Left.Parentheses), -1, Left.ToolTip.ActiveSheet);
			if (Shipping == null) Shipping = Left.ToolTip.GetNamedRange(FromDateTime.TestHue(Left.Parentheses), -1, 0);

			if (Shipping != null)
			{
				DisplayName = Shipping.Top;
				SingletonLock = Shipping.Left;
				Pack2 = Shipping.Bottom;
				InstanceExpr = Shipping.Right;
				// Sheet indexes are kept only when the named range lives on another sheet; a range
				// on the active sheet gets -1 for both corners.
				if (Shipping.SheetIndex != Left.ToolTip.ActiveSheet)
				{
					TestContainer = Shipping.SheetIndex;
					DefinesJson = Shipping.SheetIndex;
				}
				else
				{
					TestContainer = -1;
					DefinesJson = -1;
				}
				// Named-range edges are all treated as relative, so ReadElements shifts every
				// edge.
				TagList = false;
				AcceptLanguage = false;
				CommentsStack = false;
				Sizeof = false;
				return;
			}

			// A text with one range separator gives two corners and one with no separator gives a
			// single cell; any other part count throws ErrInvalidRef with the text.
			string[] Range = FromDateTime.TestHue(Left.Parentheses).Split(new char[] { TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep) });
			if (Range == null || (Range.Length != 2 && Range.Length != 1)) FlxMessages.ThrowException(FlxErr.ErrInvalidRef, FromDateTime.TestHue(Left.Parentheses));
			TCellAddress ScriptCode = new TCellAddress(Range[0]);
			
			if (ScriptCode.Sheet == null || ScriptCode.Sheet.Length == 0) TestContainer = -1;
			else TestContainer = IsBuffering.HashHandle.GetSheetIndex(ScriptCode.Sheet);
			DisplayName = ScriptCode.Row;
			SingletonLock = ScriptCode.Col;
			TagList = ScriptCode.RowAbsolute;
			AcceptLanguage = ScriptCode.ColAbsolute;
			// With a single reference ScriptCode still holds the first corner, so the last corner
			// equals the first and the range is one cell.
			if (Range.Length > 1) ScriptCode = new TCellAddress(Range[1]);
			// A second corner without a sheet prefix takes the first corner's sheet index.
			if (ScriptCode.Sheet == null || ScriptCode.Sheet.Length == 0) DefinesJson = TestContainer;
			else DefinesJson = IsBuffering.HashHandle.GetSheetIndex(ScriptCode.Sheet);
			Pack2 = ScriptCode.Row;
			InstanceExpr = ScriptCode.Col;
			CommentsStack = ScriptCode.RowAbsolute;
			Sizeof = ScriptCode.ColAbsolute;
		}

		/// <summary>
		/// Returns top row, left column, bottom row and right column. Each relative row edge gets
		/// NumSizes added, plus TheWriterDef when the shifted value passes StartY; columns do the
		/// same with Checksum, OpenId20 and TrimmedLength. For example, top row 5, NumSizes 10 and
		/// StartY 12 give 15, which is past 12, so TheWriterDef is added as well.
		/// </summary>
		protected void ReadElements(ThingTwo Lowercase, out int InheritsType, out int Conneg, out int SourceCount, out int ModifierTokens)
		{
 
			// Re-resolving first lets an expression give a different range at each position before
			// the offsets are applied.
			if (GroupCommon != null) MultipleWhere(GroupCommon);
			InheritsType = OutputValues;
			if (!TagList)
			{

				InheritsType += Lowercase.NumSizes;
				if (InheritsType > Lowercase.StartY)
				{
					InheritsType += Lowercase.TheWriterDef;
				}
			
			}

			SourceCount = Pack2;
			if (!CommentsStack)
			{

				SourceCount += Lowercase.NumSizes;
				if (SourceCount > Lowercase.StartY)
				{
					SourceCount += Lowercase.TheWriterDef;
				}
			}

			Conneg = LogOnText;
			if (!AcceptLanguage)
			{

				Conneg += Lowercase.Checksum;
				if (Conneg > Lowercase.OpenId20)
				{
					Conneg += Lowercase.TrimmedLength;
				}

			}

			ModifierTokens = InstanceExpr;
			if (!Sizeof)
			{

				ModifierTokens += Lowercase.Checksum;
				if (ModifierTokens > Lowercase.OpenId20)
				{
					ModifierTokens += Lowercase.TrimmedLength;
				}

			}
		}

		/// <summary>
		/// Standard dispose pattern: only the managed path releases GroupCommon and clears it, so a
		/// second Dispose does nothing.
		/// </summary>
		protected virtual void Dispose(bool MaxJsonLength)
		{
			if (MaxJsonLength)
			{
				if (GroupCommon != null) GroupCommon.Dispose();
				GroupCommon = null;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// Append-only list of FloodTool items, read by index; NullPointer is the count, and an index
	/// outside 0..count-1 throws from List.
	/// </summary>
	internal class MySpecificDto
	{
		List<FloodTool> HorizJoins;

		internal MySpecificDto() 
		{
			HorizJoins = new List<FloodTool>();
		}

		internal void GetByIndex(FloodTool ClientMode)
		{
			HorizJoins.Add(ClientMode);
		}

		internal int NullPointer
		{
			get
			{
				return HorizJoins.Count;
			}
		}

		internal FloodTool this[int BindableWidth]
		{
			get
			{
				return HorizJoins[BindableWidth];
			}
		}		
	}
	
	/// <summary>
	/// Keeps copies of HttpMessage items and lets GetFdgRules run on each item exactly once, across
	/// repeated calls to AddNoGCObject.
	/// </summary>
	internal class GrantTypes: IEnumerable<HttpMessage>
	{
		List<HttpMessage> Coordinates;
		int RestParm;

		internal GrantTypes()
		{
			Coordinates = new List<HttpMessage>();
			RestParm = 0;
		}

		internal void GetNLogLevel(HttpMessage Comment)
		{
			// The list stores the result of EmitExit, not the instance passed in.
			Coordinates.Add(Comment.EmitExit());
		} 

		/// <summary>
		/// RestParm marks the first item not yet processed. Example: with 3 items a call handles
		/// 0..2; after two more adds the next call handles only 3..4.
		/// </summary>
		internal void AddNoGCObject(int MinifyOutput, int Recovering)
		{
			int Count = Coordinates.Count;
			for (int cy = RestParm; cy < Count; cy++)
			{
				Coordinates[cy].GetFdgRules(MinifyOutput, Recovering);
			}
			RestParm = Count;
		}
		#region IEnumerable<HttpMessage> Members

		/// <summary>
		/// foreach over a GrantTypes variable binds to this public non-generic method, so its items
		/// come out typed as object.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return Coordinates.GetEnumerator();
		}

		IEnumerator<HttpMessage> IEnumerable<HttpMessage>.GetEnumerator()
		{
			return Coordinates.GetEnumerator();
		}


		#endregion
	}

	/// <summary>
	/// Two doubles and a flag; the first value is clamped so it is never negative.
	/// </summary>
	internal class RavenSnapshot
	{
		double TempValue1;
		double TempValue2;
		bool Encode;

		internal RavenSnapshot(double Val1, double Val2, bool Convert)
		{
			IsInt64 = Val1;
			CurrentContent = Val2;
			AppSettings = Convert;
		}

		public double IsInt64
		{
			get
			{
				return TempValue1;
			}
			set
			{
				// -3 is stored as 0. NaN is kept, because NaN < 0.0 is false.
				if (value < 0.0)
					TempValue1 = 0.0;
				else
					TempValue1 = value;

			}
		}


		public double CurrentContent
		{
			get
			{
				return TempValue2;
			}
			set
			{
				TempValue2 = value;
			}
		}

		public bool AppSettings
		{
			get
			{
				return Encode;
			}
			set
			{
				Encode = value;
			}
		}

	}

	/// <summary>
	/// Position settings for an image: vertical and horizontal alignment plus optional min and max
	/// expressions; PolyType builds one and hands it to each cell.
	/// </summary>
	internal class ValueResolver
	{
		internal StringConstant EntryGoto;
		internal MenuAuto Rethrow;
		internal TOneCellValue CurrentVersion;
		internal TOneCellValue SortedEdges;

		internal ValueResolver(StringConstant Func, MenuAuto AlignMode, TOneCellValue MinValue, TOneCellValue MaxValue)
		{
			EntryGoto = Func;
			Rethrow = AlignMode;
			CurrentVersion = MinValue;
			SortedEdges = MaxValue;

		}

		internal static double LoadDialogRoot(FlexCel.Core.ExcelFile xls, TOneCellValue Expr)
		{
			return RESTCommand.GetExtent1(xls, Expr);
		}
	}

	/// <summary>
	/// Splits Sentence on a multi-character Separator with ordinal matching. A null sentence, or a
	/// null or empty separator, gives an empty array. "a,,b" split on "," gives "a", "", "b". A
	/// trailing separator adds no empty last item ("a," gives only "a"), and an empty sentence
	/// gives one empty string.
	/// </summary>
	internal static class IsNotPartial
	{
		internal static string[] SetLogFactory(string Sentence, string Separator)
		{
			if (Sentence == null || Separator == null || Separator.Length == 0)
				return new string[] { };

			List<string> result = new List<string>();

			int start = 0;
			do
			{
				int end = Sentence.IndexOf(Separator, start, StringComparison.Ordinal);
				if (end < 0) end = Sentence.Length;
				result.Add(Sentence.Substring(start, end - start));
				start = end + Separator.Length;
			}
			while (start < Sentence.Length);

			return result.ToArray();
		}
	}

	struct AddressOne
	{
		internal int GoodUri;
		internal TExcelObjectList DataChunkBulk;

		internal AddressOne (int Capacity)
		{
			GoodUri = 0;
			// Only this constructor creates the list; the counter starts at 0 and FormatText
			// passes it to UnBind.
			DataChunkBulk = new TExcelObjectList(true);
		}

		internal long[] FormatText()
		{
			return DataChunkBulk.UnBind(GoodUri);
		}

	}

	internal class ExtraMetaData
	{
		internal int GroupHasItems;
		internal int EnumValue;
		internal int RetryWith;

		internal ExtraMetaData(int MaxCount, int EndItem, int StartItem)
		{
			GroupHasItems = MaxCount;
			EnumValue = EndItem;
			RetryWith = StartItem;
		}
	}

	/// <summary>
	/// Maps user format names to formats, ignoring case with ordinal rules.
	/// </summary>
	internal sealed class ATransientMap : Dictionary<string, TFlexCelUserFormat>
	{
		public ATransientMap() : base(StringComparer.OrdinalIgnoreCase) { }
	}

	/// <summary>
	/// Looks up formats in two optional tables: TitleProperty is searched first, then MessageBus;
	/// either may be null.
	/// </summary>
	struct FixedBufferPtr
	{
		public RangeSlider TitleProperty;
		public ATransientMap MessageBus;

		public FixedBufferPtr(RangeSlider Header, ATransientMap UserFormat)
		{
			TitleProperty = Header;
			MessageBus = UserFormat;
		}

		internal bool WriteObject(string Format)
		{
            if (TitleProperty != null && TitleProperty.ContainsKey(Format)) return true;
			if (MessageBus != null && MessageBus.ContainsKey(Format)) return true;
			
			return false;
		}

		/// <summary>
		/// A name in TitleProperty wins. A user format is evaluated for the given workbook, range
		/// and context values and wrapped with a false flag, and a user entry stored as null throws
		/// ErrUndefinedUserFormat. An unknown name throws ErrInvalidFormat when TitleProperty
		/// exists, and returns null only when it is null.
		/// </summary>
		internal AboutEndpoint ToJsonString(string Format, FlexCel.Core.ExcelFile xls, TXlsCellRange Range, object[] contextValues)
		{
			AboutEndpoint Result;
			if (TitleProperty != null && TitleProperty.TryGetValue(Format, out Result))  return Result;
			TFlexCelUserFormat UserRes;
			if (MessageBus != null && MessageBus.TryGetValue(Format, out UserRes))
			{
				if (UserRes == null) FlxMessages.ThrowException(FlxErr.ErrUndefinedUserFormat, Format);
				TFlxPartialFormat Ff = UserRes.Evaluate(xls, Range, contextValues);
				return new AboutEndpoint(Ff.Format, Ff.Apply, Ff.ExternalBorders, false);
			}

			if (TitleProperty != null) FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, Format);

			return null;
		}



		/// <summary>
		/// Evaluates every expression at the same offsets and size, each with a fresh context bound
		/// to xls, and returns the results in input order; a null array gives an empty one.
		/// </summary>
		internal static object[] GetHeapSizes(FlexCel.Core.ExcelFile xls, int RowOffset, int ColOffset, int NRows, int NCols, TOneCellValue[] RanModSet)
		{
			if (RanModSet == null) return new object[] { };
			object[] result = new object[RanModSet.Length];

			for (int i = 0; i < RanModSet.Length; i++)
			{
				PersonTwo t = new PersonTwo();
				t.ToolTip = xls;
				RanModSet[i].OnRealized(RowOffset, ColOffset, NRows, NCols, t);
				result[i] = t.Parentheses;
			}
			return result;
		}
	}

	internal sealed class Int16Enum : Dictionary<string, string>
	{
		public Int16Enum(): base(StringComparer.OrdinalIgnoreCase){}
	}

	/// <summary>
	/// Pairs a case-insensitive string map with a reader; the parse methods below receive it as
	/// their Params argument.
	/// </summary>
	internal class CSharpAssembly
	{
		internal Int16Enum TheHttpRequest;
		internal GenericClass BackwardReader;


		internal CSharpAssembly(Int16Enum HttpRequest, GenericClass reader)
		{
			TheHttpRequest = HttpRequest;
			BackwardReader = reader;
		}

	}

	internal class TrustLevel
	{
		internal IDbDataAdapter IsOnlyOneWord;
		internal CultureInfo DrawFrame;
		internal bool VersionKey;

		internal TrustLevel(IDbDataAdapter Adapter, CultureInfo Culture, bool DetectTypes)
        {
            IsOnlyOneWord = Adapter;
            DrawFrame = Culture;
            VersionKey = DetectTypes;

        }
	}

	/// <summary>
	/// Named parameters with case-insensitive names; enumerating yields the names, not the values.
	/// </summary>
	internal class RopeNode : IEnumerable<string> //We need to inherit from IEnumerable<string> so foreach works.
	{
		Dictionary<string, IDbDataParameter> _params;
		
		internal RopeNode()
		{
			_params = new Dictionary<string,IDbDataParameter>(StringComparer.OrdinalIgnoreCase);
		}

		internal void ReadForType()
		{
			_params.Clear();
		}

		internal void GenProtoFull(string ParamName, IDbDataParameter Value)
		{
			// Setting an existing name, even with different case, replaces its value and keeps the
			// count the same.
			_params[ParamName] = Value;
		}


		internal IDbDataParameter this[string ParamName]
		{
			get
			{

				IDbDataParameter RetVal = null;
				// An unknown name throws ErrSqlParameterNotFound instead of returning null.
				if (!_params.TryGetValue(ParamName, out RetVal)) FlxMessages.ThrowException(FlxErr.ErrSqlParameterNotFound, ParamName);
				return RetVal;

			}
		}

		internal int SeatType
		{
			get
			{
				return _params.Count;
			}
		}

		#region ListDictionary Members
		public IEnumerator<string> GetEnumerator()
		{
			return _params.Keys.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return _params.Keys.GetEnumerator();
		}
		#endregion

	}

	internal class ChainImported
	{
		SelectMany _dag;
		SymbolWriter status;

		internal ChainImported(string Sql, ExcelFile Workbook, FileActions Database, FlexCelReport Report, CSharpAssembly Parameters)
		{
			// Adds the formula-start token unless it is already there, so the parser always
			// receives formula text; a null Sql is passed on unchanged.
			if (Sql != null && !Sql.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula), StringComparison.Ordinal)) Sql = TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) + Sql;

			BinarySubtype t = new BinarySubtype(Workbook, Sql, Database, Report, Parameters);
			// One status object is created here and every evaluation call overwrites its position
			// fields, so each result depends only on the arguments of that call.
			status = new SymbolWriter(Workbook, Workbook.ActiveSheet, 0, 0, 0, 0, 0, 0, false);

			t.ReadScope();
			_dag = t.Tilde1();
		}

		internal bool AddBeforeStop(int DimIndices, int ExpectedArgCount, int Range, int CyQuote, Gender txt, int Where)
		{
			status.ExcludeAll = DimIndices;
			status.DestroyEvent = ExpectedArgCount;
			status.Delete1 = Range;
			status.Previous = CyQuote;
			status.AdditionalInfo = txt;
			status.OnCompleted = Where;

			// Same evaluation as SanityTest, with the result converted to bool using the current
			// culture.
			return Convert.ToBoolean(_dag.RespondNull(status, new SpecificReader(), default(MimeTypeList)), CultureInfo.CurrentCulture);
		}

		internal object SanityTest(int CartSuppliers, int Customer, int GetName, int LogOnType, Gender Guilty, int Warnings)
		{
			status.ExcludeAll = CartSuppliers;
			status.DestroyEvent = Customer;
			status.Delete1 = GetName;
			status.Previous = LogOnType;
			status.OnCompleted = Warnings;
			status.AdditionalInfo = Guilty;
			return _dag.RespondNull(status, new SpecificReader(), default(MimeTypeList));
		}

		internal TOneCellValue OpenViewStream()
		{
			// The state returned by ConfigureProxy is restored in the finally block, even on an
			// early return or an exception.
			int _j = _dag.ConfigureProxy();

			try
			{
				_dag.ColorLiterals();
				// Walks the parsed nodes and returns the first wrapped value that holds an item of
				// type DataSet; null when no such node exists.
				while (!_dag.VisitElementAt())
				{
					LocalSym It = _dag.AssignSeats() as LocalSym;
					
					if (It != null)
					{
						TOneCellValue val = It.GetLineIndent();
						for (int i = 0; i < val.IsOnProvider; i++)
						{
							if (val[i].CbStkMax == TValueType.DataSet)
							{
								return val;
							}
						}
						
					}
				}
			}
			finally
			{
				_dag.GetMetaData(_j);
			}
			return null;
		}

	}

	/// <summary>
	/// Parse node wrapping a TOneCellValue; evaluation copies position, workbook and extra info
	/// from the SymbolWriter into a fresh context, and the value's result is passed through
	/// GetIntensity together with Analysis.
	/// </summary>
	class LocalSym : SomeFormatter
	{
		private TOneCellValue _val;

		internal LocalSym(TOneCellValue ChangeListener)
			:
			base(0)
		{
			_val = ChangeListener;
		}


		internal override CacheResolver HasFile
		{
			// Reports kind 255 cast to CacheResolver for every instance.
			get { return (CacheResolver)255; }
		}

		internal override object SetTags(SelectMany IsNotUpToDate, SymbolWriter IsNotTransient, DepObjFixture omci_cert, SpecificReader County, MimeTypeList sortRowBat)
		{
			PersonTwo t = new PersonTwo();
			t.FlagsOffset = IsNotTransient.OnCompleted;
			t.ToolTip = IsNotTransient.GroupColumns;
			t.LowerCase = IsNotTransient.AdditionalInfo;
			_val.OnRealized(IsNotTransient.ExcludeAll, IsNotTransient.DestroyEvent, IsNotTransient.Delete1, IsNotTransient.Previous, t);
			return SomeFormatter.GetIntensity(t.Parentheses, IsNotTransient.Analysis);
		}

		internal override bool OnToggle(SomeFormatter IsNotUBorder)
		{
			return false;
		}

		internal TOneCellValue GetLineIndent()
		{
			return _val;
		}

	}

	/// <summary>
	/// Mutable context passed to OnRealized. Callers set ToolTip to the workbook and read the
	/// result from Parentheses afterwards; RunProcess overrides store size and position data in it.
	/// </summary>
	internal class PersonTwo
	{
		internal int DwReserved1;
		internal AboutEndpoint ShiftMask;
		internal AboutEndpoint TypeArgument;
		internal object Parentheses;
		internal TValueType Secret;
		internal int FlagsOffset;
		internal int TargetElement;
		internal RavenSnapshot ImplAttributes;
		internal ValueResolver TableCount;

		internal RESTCommand TimerPeriod;
		internal bool Device;
		internal bool Initializing;
		internal HostMetaProxy RxArray;
		internal MySmtpClient EndTimeOfDay;
		internal Gender LowerCase;
		internal int NumLineNumbers;
		internal int TheCookies;
		internal ExcelFile ToolTip;
		internal MySpecificDto TheParent;
		internal GrantTypes ThisBinding;
		internal GrantTypes KeyWhitelist;

		internal PersonTwo()
		{
			GenerateSecret();
            TheParent = null;
            ThisBinding = null;
			KeyWhitelist = null;
			ToolTip = null;
		}

		internal PersonTwo(Gender LowerCase)
            : this()
		{
			this.LowerCase = LowerCase;
		}

		/// <summary>
		/// Resets only the fields for each evaluation. ToolTip, LowerCase, TableCount, TimerPeriod,
		/// Device, EndTimeOfDay, TheParent, ThisBinding and KeyWhitelist keep their values across a
		/// reset.
		/// </summary>
		internal void GenerateSecret()
		{
			DwReserved1 = -1;
			NumLineNumbers = -1;
			TheCookies = -1;
			ShiftMask = null;
			TypeArgument = null;
			Parentheses = null;
			Secret = TValueType.Comment;
			FlagsOffset = 0;
			TargetElement = 0;
			ImplAttributes = null;
			Initializing = false;
			RxArray = HostMetaProxy.ApplicationXml;
		}
	}

	/// <summary>
	/// Format-cell parameter that, during processing, adds its HttpMessage to the context's
	/// KeyWhitelist when one is present and then runs the base processing.
	/// </summary>
	internal class Sentinel: FileParameter
	{
		internal HttpMessage InequalityRole;
		
		internal Sentinel(string Typename, TOneCellValue Placement, HttpMessage Comment)
			: base(Typename, TValueType.FormatCell, -1)
		{
			this.InequalityRole = Comment;
		}

		internal static Sentinel IsUTF8(string Key, TOneCellValue Value, HttpMessage Comment)
		{
			return new Sentinel(Key, Value, Comment);
		}


		protected override void RunProcess(int DimIndices, int ExpectedArgCountForReferences, int Range, int CyQuote, PersonTwo SrcPoint)
		{
			if (SrcPoint.KeyWhitelist != null) SrcPoint.KeyWhitelist.GetNLogLevel(InequalityRole);
	
			base.RunProcess(DimIndices, ExpectedArgCountForReferences, Range, CyQuote, SrcPoint);
		}
	}

	internal class ProdTypeB : FileParameter
	{
		internal RavenSnapshot IsDisposed;
		TOneCellValue sizeVariable;

		ProdTypeB(string Typename, TOneCellValue Placement, double X1, double X2, bool CloseToEdge, TOneCellValue SizeVariable)
			: base(Typename, TValueType.ImgSize, -1)
		{
			this.IsDisposed = new RavenSnapshot(X1, X2, CloseToEdge);
			this.sizeVariable = SizeVariable;
		}

		/// <summary>
		/// A blank size text sets UseText and leaves both sizes 0. Otherwise the text splits into
		/// two parts: a first part that ArglistAccess.ExtractDate accepts becomes a fixed first
		/// size, and any other first part becomes an expression evaluated for each cell.
		/// </summary>
		internal static ProdTypeB GetReference(ExcelFile Workbook, CSharpAssembly Params, FileActions Database, FlexCelReport Report, TOneCellValue Value, TRichString Expression, TRichString SizeInInValues)
		{
			bool UseText = false;
			TOneCellValue SizeImg = null;
			double SizeL1 = 0;
			double SizeL2 = 0;

			if (SizeInInValues == null || SizeInInValues.ToString().Trim().Length == 0)
			{
				UseText = true;
			}
			else
			{
				TRichString[] SizeArray = new TRichString[2];
				OutputVisitor.GetTokenSecret(Expression, SizeInInValues, SizeArray);
				int Len;
				if (ArglistAccess.ExtractDate(SizeArray[0].ToString(), out Len))
				{
					SizeL1 = Len;
				}
				else
				{
					int end = -1;
					SizeImg = OutputVisitor.SetEndpoint(OutputVisitor.GetChunkName(Workbook, SizeArray[0], ref end), Workbook, Params, end, Database, Report);
				}
				// The second size is parsed with the invariant culture, so "1.5" reads as 1.5 on
				// any machine.
				SizeL2 = Convert.ToDouble(SizeArray[1].ToString(), CultureInfo.InvariantCulture);
			}

			return new ProdTypeB(Expression.ToString(), Value, SizeL1, SizeL2, UseText, SizeImg);
		}

		protected override void RunProcess(int ExpectedArgCount, int Range, int WithPatchable, int WithAttributes, PersonTwo Src)
		{
			if (sizeVariable != null)
			{
				PersonTwo t = new PersonTwo();
				sizeVariable.OnRealized(ExpectedArgCount, Range, WithPatchable, WithAttributes, t);
				// The evaluated size is converted to int with the current culture and goes through
				// the IsInt64 setter, so a negative result becomes 0; the second size and the flag
				// come from the parsed values.
				Src.ImplAttributes = new RavenSnapshot(Convert.ToInt32(t.Parentheses, CultureInfo.CurrentCulture), this.IsDisposed.CurrentContent, this.IsDisposed.AppSettings);
			}
			else
			{
				// With no size expression, every cell shares the one parsed RavenSnapshot
				// instance.
				Src.ImplAttributes = IsDisposed;
			}
			base.RunProcess (ExpectedArgCount, Range, WithPatchable, WithAttributes, Src);
		}
	}

	internal class PolyType : FileParameter
	{
		internal ValueResolver InitialType;

		PolyType(string Typename, TOneCellValue Placement, StringConstant Func, MenuAuto alignMode, TOneCellValue MinValue, TOneCellValue MaxValue)
			:
			base(Typename, TValueType.ImgPos, -1)
		{
			InitialType = new ValueResolver(Func, alignMode, MinValue, MaxValue);
		}

		/// <summary>
		/// Splits the arguments into up to four tokens: vertical alignment, horizontal alignment,
		/// then min and max expressions; a missing token keeps its default or null.
		/// </summary>
		internal static PolyType SetLastResort(ExcelFile Workbook, CSharpAssembly Params, FileActions Database, FlexCelReport Report, TOneCellValue Value, TRichString Expression, TRichString EndToken)
		{
			StringConstant func = StringConstant.SqlInsertLock;
			MenuAuto alignMode = MenuAuto.IgnoredField;
			TOneCellValue MinValue = null;
			TOneCellValue MaxValue = null;

			TRichString[] TokenArray = new TRichString[4];
			OutputVisitor.TestClass(Expression, EndToken, TokenArray, true);
			if (TokenArray[0] != null) func = GetFromDateTime(TokenArray[0].ToString());
			if (TokenArray[1] != null) alignMode = GetHandleValue(TokenArray[1].ToString());

			int MinEnd = -1;
			int MaxEnd = -1;

			if (TokenArray[2] != null) 
			{
				MinValue = OutputVisitor.SetEndpoint(OutputVisitor.GetChunkName(Workbook, TokenArray[2], ref MinEnd), Workbook, Params, MinEnd, Database, Report);
				
			}
			if (TokenArray[3] != null)
			{
                MaxValue = OutputVisitor.SetEndpoint(OutputVisitor.GetChunkName(Workbook, TokenArray[3], ref MaxEnd), Workbook, Params, MaxEnd, Database, Report);
			}

			return new PolyType(Expression.ToString(), Value, func, alignMode, MinValue, MaxValue);
		}

		/// <summary>
		/// Matches the vertical alignment names without case; blank text gives the default, and any
		/// other text throws ErrInvalidImgPosParameter listing the three valid names.
		/// </summary>
		private static StringConstant GetFromDateTime(string Expression)
		{
			if (Expression == null || Expression.Trim().Length == 0) return StringConstant.SqlInsertLock;
			if (String.Equals(Expression, ReportTag.StrAlignTop, StringComparison.OrdinalIgnoreCase)) return StringConstant.PreMaster;
			if (String.Equals(Expression, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase)) return StringConstant.FakeDnsEntries;
			if (String.Equals(Expression, ReportTag.StrAlignBottom, StringComparison.OrdinalIgnoreCase)) return StringConstant.LogsCmd;

			FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, Expression, ReportTag.StrAlignTop, ReportTag.StrAlignCenter, ReportTag.StrAlignBottom);
			return StringConstant.SqlInsertLock;
		}

		/// <summary>
		/// Same as GetFromDateTime, but for the left, center and right names.
		/// </summary>
		private static MenuAuto GetHandleValue(string Expression)
		{
			if (Expression == null || Expression.Trim().Length == 0) return MenuAuto.IgnoredField;
			if (String.Equals(Expression, ReportTag.StrAlignLeft, StringComparison.OrdinalIgnoreCase)) return MenuAuto.FullSystemPath;
			if (String.Equals(Expression, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase)) return MenuAuto.LoadingState;
			if (String.Equals(Expression, ReportTag.StrAlignRight, StringComparison.OrdinalIgnoreCase)) return MenuAuto.CbProlog;

			FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, Expression, ReportTag.StrAlignLeft, ReportTag.StrAlignCenter, ReportTag.StrAlignRight);
			return MenuAuto.IgnoredField;
		}

		protected override void RunProcess(int ExpectedArgCount, int Range, int WithPatchable, int WithAttributes, PersonTwo Src)
		{
			// Every cell gets the same ValueResolver instance built at parse time.
			Src.TableCount = InitialType;

			base.RunProcess (ExpectedArgCount, Range, WithPatchable, WithAttributes, Src);
		}
		
	}
}
