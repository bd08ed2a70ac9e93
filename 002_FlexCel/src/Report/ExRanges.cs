/*
 * Supports evaluating report expressions against a workbook. A format is held either as a workbook
 * index or as a format object, and the missing form is filled in when first asked for.
 * Case-insensitive string dictionaries map names to formats, values, functions and parameters. Two
 * wrapper maps store data sources, which return null when a name is missing, and SQL parameters,
 * which report an error instead. A sorted list records amounts that apply from given positions
 * onward. NamespaceEntry parses a formula once through Launchpad, which turns report tags into
 * SsaInstruction tokens, and then reuses one marker for every evaluation, so each evaluation must
 * finish before the next one sets new coordinates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using FlexCel.Core;
using System.Collections;
using System.Runtime.CompilerServices;


namespace FlexCel.Report
{
	#region ReportClasses
	/// <summary>
	/// Holds a cell format in one of two forms: an index already registered in a workbook (Watches
	/// &gt;= 0) or a format object (VersionName).
	/// </summary>
	internal class HostLogger
	{
		internal int Watches;
		internal TFlxFormat VersionName;
		internal TFlxApplyFormat OriginalValue;
		internal bool Excluded;

		internal bool Reply;

		/// <summary>
		/// Index form: the format object stays null until EmitTryBody reads it back from a
		/// workbook, and Reply starts false.
		/// </summary>
		internal HostLogger(int MediaPath, TFlxApplyFormat DecimalValue, bool BusyToolTip)
		{
			Watches = MediaPath;
			VersionName = null;
			OriginalValue = DecimalValue;
			Excluded = BusyToolTip;

			Reply = false;
		}

		/// <summary>
		/// Object form: the index is -1, so RemoveStart adds the format to the workbook the first
		/// time it is called.
		/// </summary>
		internal HostLogger(TFlxFormat BufferedOutput, TFlxApplyFormat ExitToken, bool SecretLength, bool BlockStack)
		{
			Watches = -1;
			VersionName = BufferedOutput;
			OriginalValue = ExitToken;
			Excluded = SecretLength;

			Reply = BlockStack;
		}

		/// <summary>
		/// Adds the format to the given file only on the first call; later calls return the stored
		/// index even if they pass a different file.
		/// </summary>
		internal int RemoveStart(ExcelFile Employee)
		{
			if (Watches < 0)
				Watches = Employee.AddFormat(VersionName);
			return Watches;
		}

		internal TFlxFormat EmitTryBody(ExcelFile MyCookie)
		{
			if (VersionName == null)
				VersionName = MyCookie.GetFormat(Watches);
			return VersionName;
		}

		/// <summary>
		/// True when at least one form is set, so RemoveStart or EmitTryBody has something to work
		/// from.
		/// </summary>
		internal bool Filter2()
		{
			return (VersionName != null || Watches >= 0);
		}
	}
    #endregion

    #region Dictionaries
	internal sealed class POSTAttribute : Dictionary<string, HostLogger> 
	{
		public POSTAttribute()
			:base(StringComparer.OrdinalIgnoreCase)
		{}

		/// <summary>
		/// Lookup ignores case; a missing name goes to FlxMessages.ThrowException with
		/// ErrInvalidFormat rather than returning quietly.
		/// </summary>
		public HostLogger ForAllSettings(string BadExtension)
		{
			HostLogger fr;
			if (!TryGetValue(BadExtension, out fr))
				FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, BadExtension);
			return fr;
		}
	}

	internal sealed class TagController : Dictionary<string, object> 
	{
		public TagController()
			:base(StringComparer.OrdinalIgnoreCase)
		{}
	}

	internal sealed class LeafClass : Dictionary<string, TOneCellValue>
	{
		public LeafClass()
			: base(StringComparer.OrdinalIgnoreCase)
		{ }
	}

	internal sealed class MutexProtector : Dictionary<string, TFlexCelUserFunction>
	{
		public MutexProtector()
			:base(StringComparer.OrdinalIgnoreCase)
		{}
	}

	internal sealed class SegmentMatch : Dictionary<string, ParamProps>
	{
		public SegmentMatch()
			:base(StringComparer.OrdinalIgnoreCase)
		{ }
	}
	#endregion

	#region ReportEnv
	internal class RegExNode
	{
		internal int Reserved3;
		internal LeafClass WrittenBytes;

		internal RegExNode(int BirthDay, LeafClass ThrowToken)
		{
			Reserved3 = BirthDay;
			WrittenBytes = ThrowToken;
		}
	}
    #endregion

    #region DbTableInfo
	/// <summary>
	/// Describes a data source by a data adapter or by a command, together with a culture and a
	/// flag. The constructor that is called decides which of the two is set, and the other stays
	/// null.
	/// </summary>
	internal class Publicize
	{
		internal IDbDataAdapter AutoSend;
		internal IDbCommand TextSearch;

		internal CultureInfo RecordedText;
		internal bool ConstantPtr;


		internal Publicize(IDbDataAdapter WriteWindow, CultureInfo IsFamily, bool SequenceNumber)
		{
			AutoSend = WriteWindow;
			RecordedText = IsFamily;
			ConstantPtr = SequenceNumber;
		}

		internal Publicize(IDbCommand IsMapReduce, CultureInfo NamespaceURI, bool RoomId)
		{
			TextSearch = IsMapReduce;
			RecordedText = NamespaceURI;
			ConstantPtr = RoomId;
		}
	}

	/// <summary>
	/// Case-insensitive map from name to data source. The indexer returns null for unknown names,
	/// and enumeration yields only the names.
	/// </summary>
	internal class OptionChanged : IEnumerable<string>
	{
		private readonly Dictionary<string, Publicize> HeightTree;

		internal OptionChanged()
		{
			HeightTree = new Dictionary<string, Publicize>(StringComparer.OrdinalIgnoreCase);
		}

		internal void TestArrayEmpty()
		{
			HeightTree.Clear();
		}

		/// <summary>
		/// Adds or replaces an entry: a name that differs only in case overwrites the earlier
		/// entry.
		/// </summary>
		internal void HttpUrl3(string NoOptimization, Publicize ReleaseNotes)
		{
			HeightTree[NoOptimization] = ReleaseNotes;
		}

		internal Publicize this[string BarValue2]
		{
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
			{
				Publicize ret = null;
				if (HeightTree.TryGetValue(BarValue2, out ret))
					return ret;
				return null;
			}
		}

		internal int ExampleText
		{
			get { return HeightTree.Count; }
		}

		#region IEnumerable<string> Members

		IEnumerator<string> IEnumerable<string>.GetEnumerator()
		{
			return HeightTree.Keys.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return HeightTree.Keys.GetEnumerator();
		}

		#endregion
    }
    #endregion

    #region SqlRequest
	/// <summary>
	/// Case-insensitive map of SQL parameters by name. Unlike the source map, an unknown name is
	/// reported as ErrSqlParameterNotFound.
	/// </summary>
	internal class AuthorityFake : IEnumerable<string>
	{
		private readonly Dictionary<string, IDbDataParameter> TheRequestData;

		internal AuthorityFake()
		{
			TheRequestData = new Dictionary<string, IDbDataParameter>(StringComparer.OrdinalIgnoreCase);
		}

		internal void TestVersion12()
		{
			TheRequestData.Clear();
		}

		internal void GetFlagsValues(string WriteEncoding, IDbDataParameter HasShopVerb)
		{
			TheRequestData[WriteEncoding] = HasShopVerb;
		}

		internal IDbDataParameter this[string IsPolymorphic]
		{
			get
			{
				IDbDataParameter dr;
				if (!TheRequestData.TryGetValue(IsPolymorphic, out dr))
					FlxMessages.ThrowException(FlxErr.ErrSqlParameterNotFound, IsPolymorphic);
				return dr;
			}
		}

		internal int AddedItems
		{
			get
			{
				return TheRequestData.Count;
			}
		}

		#region IEnumerable<string> Members

		public IEnumerator<string> GetEnumerator()
		{
			return TheRequestData.Keys.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return TheRequestData.Keys.GetEnumerator();
		}

		#endregion
    }
    #endregion

    #region AuditModeOff
	/// <summary>
	/// Sorted list of positions, each with an amount; the constructor seeds one position with
	/// amount 0.
	/// </summary>
	internal class LambdaBase
	{
		private readonly SortedList<int, int> Base64Encoded;

		public LambdaBase(int CurrentContext)
		{
			Base64Encoded = new SortedList<int, int>();
			Base64Encoded.Add(CurrentContext, 0);
		}

		/// <summary>
		/// Adds MaxLines to every stored position from FindNews up to IndentBlocks. Position
		/// IndentBlocks+1 is inserted first with the amount of the entry before it, so the increase
		/// stops at the end of the range. FindNews is then inserted the same way if it is absent.
		/// Example: starting from {0:0}, the call (5, 9, 3) gives {0:0, 5:3, 10:0}.
		/// </summary>
		public void OnCopy(int FindNews, int IndentBlocks, int MaxLines)
		{
			// A zero amount leaves the list unchanged and adds no new positions.
			if (MaxLines == 0)
				return;

			if (!Base64Encoded.ContainsKey(IndentBlocks + 1))
			{
				Base64Encoded.Add(IndentBlocks + 1, 0);
				int ii = Base64Encoded.IndexOfKey(IndentBlocks + 1);
				if (ii > 0)
					Base64Encoded[IndentBlocks + 1] = Base64Encoded.Values[ii - 1];
			}

			int Value = 0;
			if (!Base64Encoded.TryGetValue(FindNews, out Value))
			{
				Base64Encoded[FindNews] = 0;
				int RowIndex = Base64Encoded.IndexOfKey(FindNews);
				if (RowIndex > 0)
					Base64Encoded[FindNews] = Base64Encoded.Values[RowIndex - 1];
			}

			Base64Encoded[FindNews] += MaxLines;

			// Keys are sorted, so the first key past IndentBlocks ends the loop.
			for (int i = Base64Encoded.IndexOfKey(FindNews) + 1; i < Base64Encoded.Count; i++)
			{
				if (Base64Encoded.Keys[i] > IndentBlocks)
					break;
				Base64Encoded[Base64Encoded.Keys[i]] += MaxLines;
			}
		}

		/// <summary>
		/// Returns the largest amount among positions at or below the argument, or 0 if the first
		/// position is above it. With {0:0, 5:3, 10:0}, 4 gives 0 and 7 gives 3. 12 also gives 3,
		/// because the maximum is taken rather than the latest entry.
		/// </summary>
		public int AddBeforeStart(int RelevantFormat)
		{
			if (Base64Encoded.Count == 0) 
				return 0;
			if (Base64Encoded.Keys[0] > RelevantFormat) 
				return 0;
			
			int Delta = Base64Encoded.Values[0];
			for (int i = 1; i < Base64Encoded.Count; i++)
			{
				if (Base64Encoded.Values[i] > Delta && Base64Encoded.Keys[i] <= RelevantFormat)
					Delta = Base64Encoded.Values[i];
			}
			return Delta;
		}

		/// <summary>
		/// Both accessors index by list position, not by key; the valid range is 0 to BlargMinus2 -
		/// 1.
		/// </summary>
		public int MakeFrozenPen(int IsCollapsed) 
		{
			return Base64Encoded.Keys[IsCollapsed];
		}

		public int CachedValues(int RegexType) 
		{ 
			return Base64Encoded.Values[RegexType]; 
		}

		public int BlargMinus2 
		{
			get { return Base64Encoded.Count;}
		}
	}
	#endregion

	#region CSharpGrammar
	internal class NamespaceEntry
	{
		private readonly BaseClass VariableA;
		private readonly FlexCel.Core.InsertMarker EndLineKey;
		
        
		/// <summary>
		/// Prefixes the text with the formula start token if it lacks one, while null text is
		/// passed on unchanged. It then parses the text once with Launchpad into VariableA and
		/// builds one marker on the active sheet. Each later evaluation overwrites that marker's
		/// position fields.
		/// </summary>
		internal NamespaceEntry(string BlobEndpoint, ExcelFile NewScreenshot, CorpubPublish BreakToken, FlexCelReport GitRepoRoot, RegExNode UploadScript)
		{
			if (BlobEndpoint != null && !BlobEndpoint.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula), StringComparison.Ordinal)) 
				BlobEndpoint = TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) + BlobEndpoint;

			Launchpad Start = new Launchpad(NewScreenshot, BlobEndpoint, BreakToken, GitRepoRoot, UploadScript);
			EndLineKey = new FlexCel.Core.InsertMarker(NewScreenshot, NewScreenshot.ActiveSheet, 0, 0, 0, 0, 0, 0, false) { FieldsBuilder = true };
			Start.ToCommand();
			VariableA = Start.RemoveField();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		internal bool AddGotoOrigin(int NoConflicts, int ToggleButton, int InMemory, int MenuOrder, NewTypeContext IssueMarker, int DBUserName)
		{
			EndLineKey.Descending = NoConflicts;
			EndLineKey.Serializer = ToggleButton;
			EndLineKey.Committed2 = InMemory;
			EndLineKey.Factory = MenuOrder;
			EndLineKey.FileNames = IssueMarker;
			EndLineKey.CodeWrite = DBUserName;

			bool ret;
			object o = VariableA.Primitives2(EndLineKey, new StopOption(), new MyEnum2());
			if (FlxUtils.IsValType(o, out ret))
				return ret;
			if (o is TFlxFormulaErrorValue || o is double || o == null)
				return false;
			return Convert.ToBoolean(o, CultureInfo.CurrentCulture);
		}

        [return: Alias("TFormulaValue")]
        internal object OnQueryCursor(int CaretBrush, int BindingCreator, int Capacity, int CommentType, NewTypeContext CorModule2, int Release)
		{
			EndLineKey.Descending = CaretBrush;
			EndLineKey.Serializer = BindingCreator;
			EndLineKey.Committed2 = Capacity;
			EndLineKey.Factory = CommentType;
			EndLineKey.CodeWrite = Release;
			EndLineKey.FileNames = CorModule2;

			return VariableA.Primitives2(EndLineKey, new StopOption(), new MyEnum2());
		}

		/// <summary>
		/// Walks the parsed tokens and returns the first wrapped report value that contains a
		/// dataset part, or null if none does. The parser position is saved first and restored in
		/// finally, so the search leaves the expression ready for later evaluations even when it
		/// throws.
		/// </summary>
		internal TOneCellValue AsyncGet()
		{
			int OperationDate = VariableA.Collect();
			try
			{
				VariableA.NextResult();
				while (!VariableA.PostTaskAsync())
				{
					SsaInstruction Top = VariableA.VerifyBlobMD5() as SsaInstruction;
					if (Top != null)
					{
						TOneCellValue SetName = Top.InsertComments();
						for (int i = 0; i < SetName.BlobName; i++)
						{
							if (SetName[i].MultiPolygon == TValueType.DataSet)
							{
								return SetName;
							}
						}
					}
				}
			}
			finally 
			{
				VariableA.TryMoveToAnyOf(OperationDate);
			}

			return null;
		}
	}

	/// <summary>
	/// Token that wraps a report value so the formula evaluator can treat it like any other
	/// operand.
	/// </summary>
	internal class SsaInstruction : CheckIdWindow
	{
		private readonly TOneCellValue Arity;

		internal SsaInstruction(TOneCellValue MoreBlarg): base(0)
		{
			Arity = MoreBlarg;
		}

		internal override SortHelpers IncludeLinks
		{
			get { return SortHelpers.Chars|SortHelpers.Rows |SortHelpers.Columns|SortHelpers.Values|SortHelpers.ProjectSummaries|SortHelpers.Users; }
		}

		/// <summary>
		/// Copies the marker's workbook, context and CodeWrite value into a fresh evaluation state
		/// and lets the wrapped value compute into it at the marker's position. The result is then
		/// passed to GetPart with the marker's PageWrite.
		/// </summary>
		internal override object HashSettings(BaseClass IsPublicAPI, FlexCel.Core.InsertMarker InputDateTime, TBandType StaticName, StopOption LoggedInUser, MyEnum2 IsGuid)
		{
			IndexedNode Start = new IndexedNode() { GreenLevels = InputDateTime.CodeWrite, AllUpper = InputDateTime.HeadersIndex, SchemeField = InputDateTime.FileNames };
			Arity.ToProper(InputDateTime.Descending, InputDateTime.Serializer, InputDateTime.Committed2, InputDateTime.Factory, Start);
			return GetPart(Start.HTTOPRIGHT, InputDateTime.PageWrite);
		}

		internal override bool StartPeek(CheckIdWindow AlsoInPath)
		{
			return false;
		}

		/// <summary>
		/// Reference evaluation. A cell address result becomes a reference on the named sheet, or
		/// on the active sheet when the address has no sheet name. Any other result yields #N/A.
		/// </summary>
		internal override object SwapPoints(BaseClass TheString1, FlexCel.Core.InsertMarker ReadEmailIndex, StopOption OptionFlags, MyEnum2 ParameterCount)
		{
			IndexedNode Start = new IndexedNode() { GreenLevels = ReadEmailIndex.CodeWrite, AllUpper = ReadEmailIndex.HeadersIndex, SchemeField = ReadEmailIndex.FileNames };
			Arity.IsDataReader(ReadEmailIndex.Descending, ReadEmailIndex.Serializer, ReadEmailIndex.Committed2, ReadEmailIndex.Factory, Start);
			if (Start.HTTOPRIGHT is TCellAddress)
			{
				TCellAddress ca = Start.HTTOPRIGHT as TCellAddress;
				int Sheet = String.IsNullOrEmpty(ca.Sheet) ? ReadEmailIndex.HeadersIndex.ActiveSheet : ReadEmailIndex.HeadersIndex.GetSheetIndex(ca.Sheet);
				return new EventQuery(ReadEmailIndex.HeadersIndex, Sheet, ca.Row, ca.Col);
			}
			else
				return TFlxFormulaErrorValue.ErrNA;
		}

		internal TOneCellValue InsertComments()
		{
			return Arity;
		}
	}

	#endregion

	#region NameParser
	/// <summary>
	/// Parser subclass that also recognises text starting with the report tag opener.
	/// </summary>
	internal class Launchpad: MetroWindow
	{
		[Borrower]
		private readonly CorpubPublish RecoveryAction;
		[Borrower]
		private readonly FlexCelReport InstallState;
		[Borrower]
		private readonly RegExNode HasRootClass;

		internal Launchpad(ExcelFile PrimalityTest, string GenderEnum, CorpubPublish SourceCount, FlexCelReport OpenConnection, RegExNode ParentElement)
			:base(PrimalityTest, PrimalityTest.ActiveSheet, false, GenderEnum, true)
		{
			ReferenceRegex = 65535;
			RecoveryAction = SourceCount;
			InstallState = OpenConnection;
			HasRootClass = ParentElement;
		}

		/// <summary>
		/// Runs only when the base parser does not handle the character. It checks whether the
		/// remaining text is longer than the tag opener and closer together and starts with the
		/// opener. If so, MiLightRed finds the end offset, and the text up to and including that
		/// offset becomes a report value. IListContains is then called once per consumed character,
		/// and the value is pushed as an SsaInstruction token.
		/// </summary>
		protected override bool WithContext(char OptionalInt)
		{
			if (base.WithContext(OptionalInt)) return true;

			string TreeName = NewNode;
			int ProcessAnalysis = 0;
			if (TreeName.Length > (ReportTag.StrOpen.Length + ReportTag.StrClose.Length) && TreeName.StartsWith(ReportTag.StrOpen, StringComparison.Ordinal))
			{
				MvxAppStart.MiLightRed(TreeName, ref ProcessAnalysis, true);
				TOneCellValue s = MvxAppStart.GetStartOffset(TreeName.Substring(0, ProcessAnalysis + 1), Options, HasRootClass, -1, RecoveryAction, InstallState);
				for (int i = 0; i < ProcessAnalysis + 1; i++)
				{
					IListContains();
				}
				SetStackTrace(new SsaInstruction(s));
				return true;
			}

			return false;
		}
    }
    #endregion
}
