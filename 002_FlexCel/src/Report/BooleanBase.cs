/*
 * Defines the value nodes that report expressions are built from. Each Source2 subclass keeps what
 * its constructor or static factory parsed from the parameter text. Its overridden Backpatch
 * writes a result into the Ordering it is given, usually by setting QueryString and TheRights or
 * by sending a record to the LoadedPlugins or TcpEndpoint sink. ProfileLevel compiles a formula
 * once and reevaluates it for each set of coordinates through one shared DeniedToHandle;
 * XmlIdentifier uses one as its condition, and Supplier passes up to two to its base. Factories
 * split the raw text with ChunkedSeq helpers and turn sub-parts into child TOneCellValue nodes,
 * which several nodes dispose when they are disposed.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Compiles a formula once and evaluates it many times. The six coordinates of each evaluation
	/// are written into the single ResetToken object, so each call overwrites the previous call's
	/// values and the result depends only on that call's arguments.
	/// </summary>
	internal class ProfileLevel
	{
		private XriIdentifier Instance3;
		private DeniedToHandle ResetToken;

		internal  ProfileLevel(string Pool1, global::FlexCel.Core.ExcelFile IdMapper, SourceFile Completed, FlexCelReport Multi, KVPair RestoreBindings)				   
		{
			// Text without the leading start-formula token gets one prepended, so a formula
			// compiles the same way with or without it. A null formula is passed on unchanged.
			if (Pool1 != null && !Pool1.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula), StringComparison.Ordinal))
				Pool1 = TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) + Pool1;

			TStackedTableState Dummy = new TStackedTableState(IdMapper, Pool1, Completed, Multi, RestoreBindings);
			// Created once with the active sheet and zeros; LevelTest and ConstantType fill in the
			// real values before every evaluation.
			ResetToken = new DeniedToHandle(IdMapper, IdMapper.ActiveSheet, 0, 0, 0, 0, 0, 0, false);
			Dummy.AddToBookmarks();
			Instance3 = Dummy.HandleAwait();
		}

		internal bool LevelTest(int Member3, int Meta, int Meta0, int Member2, SelectClause Meta1, int Meta2)
		{
			ResetToken.BtnConnect = Member3;
			ResetToken.HttpMethod = Meta;
			ResetToken.HwndParent = Meta0;
			ResetToken.Oldest3 = Member2;
			ResetToken.PreviousCount = Meta1;
			ResetToken.IncrementRole = Meta2;

			// Convert.ToBoolean uses the current culture. A numeric result is true when nonzero, a
			// null result gives false, a string must read as True or False, and other values make
			// the conversion throw.
			return Convert.ToBoolean(Instance3.GetFileSearch(ResetToken, new CharConstant(), default(ClientOptions)), CultureInfo.CurrentCulture);
		}

		internal object ConstantType(int PROPERTY3, int TimeoutTicks, int AllowPartialKmer, int Bond, SelectClause IsManual, int Access)
		{
			ResetToken.BtnConnect = PROPERTY3;
			ResetToken.HttpMethod = TimeoutTicks;
			ResetToken.HwndParent = AllowPartialKmer;
			ResetToken.Oldest3 = Bond;
			ResetToken.IncrementRole = Access;
			ResetToken.PreviousCount = IsManual;

			// Same coordinate setup as LevelTest, but the raw evaluated object is returned without
			// conversion.
			return Instance3.GetFileSearch(ResetToken, new CharConstant(), default(ClientOptions));
		}

	}

	/// <summary>
	/// Node for a fixed value: Backpatch ignores the coordinates and writes the stored object as
	/// the result.
	/// </summary>
	internal class WriteProcessor: Source2
	{
		internal readonly object StartMode;

		internal WriteProcessor(TOneCellValue Prefetch, object Resolution): base("Constant", TValueType.Const, -1)
		{
			StartMode = Resolution;
		}

		protected override void Backpatch(int PlaceholderType, int Interlocked, int Member2, int LastErr, Ordering NodeValue)
		{		
			NodeValue.QueryString = StartMode;
			NodeValue.TheRights = Nested;
		}
	}

	/// <summary>
	/// Image size node. It holds a MockEndPoint built from the parsed settings, plus an optional
	/// child expression whose value replaces the first setting at each evaluation.
	/// </summary>
	internal class ProxyBase: Source2
	{
		internal readonly MockEndPoint Tutorial;
		private readonly TOneCellValue NameComparer;

		private ProxyBase(string SomeString, TOneCellValue YS, double CacheFilename, double Member1, bool Member3, TOneCellValue TheValues) :base(SomeString, TValueType.ImgSize, -1)
		{
			Tutorial = new MockEndPoint(CacheFilename, Member1, Member3);
			NameComparer = TheValues;
		}

		internal static ProxyBase IsDeleteRight(global::FlexCel.Core.ExcelFile Dtos, KVPair InvalidProviderName, SourceFile DeleteAll, FlexCelReport Workspaces, TOneCellValue YSRange, TRichString QuotedParameter, TRichString LastData)
		{
			bool Dummy = false;
			TOneCellValue Dummy0 = null;
			double Dummy1 = 0;
			double Dummy2 = 0;

			// Blank or missing LastData sets the flag and leaves both numbers at 0, with no child
			// expression.
			if (LastData == null || LastData.ToString().Trim().Length == 0)
			{
				Dummy = true;
			}
			else
			{
				TRichString[] temp = new TRichString[2];
				ChunkedSeq.IsFullyTrusted(QuotedParameter, LastData, temp);
                int alsoSteal;
                // An integer first part, such as "3", becomes the first number directly. Any other
                // text is parsed as an expression, with Dummy3 starting at -1, and is kept for
                // Backpatch while the first number stays 0.
                if (BooleanPattern.SetScrollData(temp[0].ToString(), out alsoSteal))
					Dummy1 = alsoSteal;
				else
				{
					int Dummy3 = -1;
					Dummy0 = ChunkedSeq.TestToArray(ChunkedSeq.PrintBoolean(Dtos, temp[0], ref Dummy3), Dtos, InvalidProviderName, Dummy3, DeleteAll, Workspaces);
				}

				Dummy2 = Convert.ToDouble(temp[1].ToString(), CultureInfo.InvariantCulture);
			}

			return new global::FlexCel.Report.ProxyBase(QuotedParameter.ToString(), YSRange, Dummy1, Dummy2, Dummy, Dummy0);
		}

		protected override void Backpatch(int Contracts, int MinNumberOfThreads, int MinNumberOfThreads0, int PanelLoc, Ordering SubteamName)
		{
			// A child expression is evaluated into a scratch Ordering for these coordinates. Its
			// result, converted to int under the current culture, replaces the first setting, and
			// the other two settings come from Tutorial. Without a child expression, the stored
			// Tutorial is used as it is.
			if (NameComparer != null)
			{
				Ordering res = new Ordering();
				this.NameComparer.ReadUndefined(Contracts, MinNumberOfThreads, MinNumberOfThreads0, PanelLoc, res);
				SubteamName.ByValueDict = new MockEndPoint(Convert.ToInt32(res.QueryString, CultureInfo.CurrentCulture), Tutorial.WithHeader, Tutorial.CommandLine);
			}
			else
				SubteamName.ByValueDict = Tutorial;

			base.Backpatch(Contracts, MinNumberOfThreads, MinNumberOfThreads0, PanelLoc, SubteamName);
		}
	}

	/// <summary>
	/// Row deletion node: when the Ordering has a LoadedPlugins sink, it writes a copy of the
	/// stored margin whose first value comes from the current coordinate.
	/// </summary>
	internal class GuyWithService: Source2
	{
		AbstractMargin BackgroundUrl;

		internal GuyWithService(string IdInstance, TOneCellValue LogMessage, AbstractMargin Messages) : base(IdInstance, TValueType.DeleteRow, -1)
		{
			BackgroundUrl = Messages;
		}

		protected override void Backpatch(int Variable, int Target, int SourceHandle, int Flags, Ordering Resolver)
		{
			if (Resolver.LoadedPlugins != null)
			{
				// The first value is Variable plus one, so Variable 4 gives 5. The other two
				// values are copied from BackgroundUrl, which leaves the stored margin unchanged.
				AbstractMargin Dummy = new AbstractMargin(Variable + 1, BackgroundUrl.Finallyblock, BackgroundUrl.MimeMapping);
				Resolver.LoadedPlugins.WriteChunk(Dummy);
			}
			base.Backpatch(Variable, Target, SourceHandle, Flags, Resolver);
		}
	}

	/// <summary>
	/// Range deletion node: passes its stored WebParameter to the LoadedPlugins sink when one is
	/// present, then defers to the base.
	/// </summary>
	internal class DictionaryKey: Source2
	{
		internal readonly WebParameter Address;

		internal DictionaryKey(string RightToLeft , TOneCellValue ConflictingTags, WebParameter Collisions) : base(RightToLeft, TValueType.DeleteRange, -1)
		{
			Address = Collisions;
		}
		
		protected override void Backpatch(int Mode, int Interlocked, int Interlocked0, int Flags, Ordering Resolver)
		{
			if (Resolver.LoadedPlugins != null)			
				Resolver.LoadedPlugins.WriteChunk(Address);
			base.Backpatch(Mode, Interlocked, Interlocked0, Flags, Resolver);
		}
	}

	internal class DirtyFlagMap: Source2
	{
		internal DirtyFlagMap(string DirectionName, TOneCellValue OverrideData): base(DirectionName, TValueType.VPageBreak,-1)
		{}

		protected override void Backpatch(int Variable, int Interlocked, int Member1, int Member3, Ordering Resolver)
		{		
			// The value sent is Interlocked + 1 + Member3, so 10 and 2 give 13. Nothing is sent
			// when TcpEndpoint is null.
			if (Resolver.TcpEndpoint != null)
				Resolver.TcpEndpoint.GetFooterBytes(Interlocked + 1 + Member3, true);
			base.Backpatch(Variable, Interlocked, Member1, Member3, Resolver);
		}

	}

	internal class HtmlConstants: Source2
	{
		private readonly WrappingReader Reader4;

		internal HtmlConstants(string ClientInstance, TOneCellValue ImgSubset, string FieldName, int HasMimeMapping, FlexCelReport ContentFSource): base(ClientInstance, TValueType.FullDataSetCaptions, HasMimeMapping)
		{
			// The data set named by FieldName must exist in the report and must have a table; if
			// either lookup fails, ErrDataSetNotFoundInExpression is reported with the name.
			GridFileInfo Dummy = ContentFSource.Unescape(FieldName);
			if (Dummy == null)
				FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, new object[] {FieldName, string.Empty});

			VirtualDataTable DestId = Dummy.OnlyInC;
			if (DestId == null)
				FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, new object[] {FieldName, string.Empty});

			// The reader is created once for this node and is released in Dispose.
			Reader4 = new WrappingReader(FieldName, DestId, ContentFSource.StringUpper, ContentFSource.EachCommitHas, null, string.Empty, ContentFSource);
		}

		/// <summary>
		/// Base processing runs first, and then the result is overwritten. A positive ToolWindow
		/// count gives the reader's value for FdPrivateScope; otherwise the result is null. ToAdd
		/// always receives the count, including 0.
		/// </summary>
		protected override void Backpatch(int Variable, int Interlocked, int PROPERTY0, int Messages, Ordering Resolver)
		{
			base.Backpatch(Variable, Interlocked, PROPERTY0, Messages, Resolver);
			if (Reader4.ToolWindow > 0)
				Resolver.QueryString = Reader4.ReadDictionary(Resolver.FdPrivateScope);
			else
				Resolver.QueryString = null;
			Resolver.ToAdd = Reader4.ToolWindow;
		}

		/// <summary>
		/// Disposes the reader only on an explicit dispose. The finally block lets the base release
		/// its resources even if that throws.
		/// </summary>
		protected override void Dispose(bool ThisLocals)
		{
			try
			{
				if (ThisLocals)
				{
					if (Reader4 != null)
						Reader4.Dispose();
				}
			}

			finally
			{
				base.Dispose(ThisLocals);
			}

		}
	}

	internal class BigModel: Source2
	{
		internal readonly object IsDismissed;

		internal BigModel(string ThreeCharSymbolName, TOneCellValue MyOriginal, object NewBatchId, int Interlocked): base(ThreeCharSymbolName, TValueType.Property, Interlocked)
		{
			object Dummy = NewBatchId;
			string Dummy2 = Dummy as string;

			// Carriage returns in a string value become spaces, so "a\r\nb" is stored as "a \nb".
			// Values that are not strings are kept as given.
			if (Dummy2 != null && Dummy2.IndexOf('\r') >= 0)
				Dummy = Dummy2.Replace('\r', ' ');

			IsDismissed = Dummy;
		}

		protected override void Backpatch(int Contracts, int MemCounter, int HttpEOL, int PlaceholderType, Ordering SubteamName)
		{
			SubteamName.QueryString = IsDismissed;
			SubteamName.TheRights = Nested;
		}
	}

	/// <summary>
	/// Aggregate node that walks its reader and joins the values its expression yields into one
	/// string, with an optional separator between them.
	/// </summary>
	internal class Supplier: Snippet
	{
		string DotNet4List;

		private Supplier(string Variable, TOneCellValue InternalColors, SourceFile IncrementSource, int Equipment, ProfileLevel Implications, ProfileLevel Familyname, string RelevantPath, string HandleDirection, TValueType ExpandItem) : base(Variable, InternalColors, IncrementSource, Equipment, Implications, Familyname, RelevantPath, ExpandItem)
		{
			DotNet4List = HandleDirection;
		}

		internal static Source2 SaveAsXml(global::FlexCel.Core.ExcelFile RotationZ, KVPair SpecialVersion, int Equipment, TOneCellValue EncodeMessage, TRichString DateTimeUtc, TRichString ListenPort, SourceFile TimestampMode, FlexCelReport Workspaces)
		{
			TRichString[] temp = new TRichString[4];
			// The parameter text is split into four parts. temp[0] names the table and a column,
			// temp[1] is the separator, and temp[2] and temp[3] are optional formulas.
			ChunkedSeq.DelegateName(DateTimeUtc, ListenPort, temp, true);

			string WRange;
			string Dtos;
			TRichString StylingProvider;
			NameModel.InitSocket(temp[0], out WRange, out Dtos, out StylingProvider, temp[2] != null);

			// A missing separator part becomes a single space, so the joined values are then
			// separated by spaces.
			string PropFile = temp[1] == null ? " " : Convert.ToString(ChunkedSeq.BuildModules(temp[1]), CultureInfo.InvariantCulture);

			GridFileInfo LogCompify = Workspaces.ShiftRightTest(WRange, temp[0].ToString());
			// The new source covers a one-cell range and, when there is a parent source, is
			// registered with it through ValidPath.
			SourceFile Description = new SourceFile(LogCompify.GetJobDetail(TimestampMode, Workspaces.StringUpper, Workspaces.EachCommitHas), TimestampMode, new TXlsCellRange(1,1,1,1), WRange, BenchEngine.SourceProperty, false, WRange, false);
			if (TimestampMode != null)
				TimestampMode.ProjectContent.ValidPath(Description);

			ProfileLevel AutoSelect = null;
			// Blank or whitespace-only formula parts count as absent and leave the ProfileLevel
			// null.
			if (temp[2] != null && temp[2].ToString().Trim().Length > 0)
				AutoSelect = new ProfileLevel(temp[2].ToString(), RotationZ, Description, Workspaces, SpecialVersion);

			ProfileLevel Friends = null;
			if (temp[3] != null && temp[3].ToString().Trim().Length > 0)
				Friends = new ProfileLevel(temp[3].ToString(), RotationZ, Description, Workspaces, SpecialVersion);

			// Without a temp[2] formula, the index comes from OtherMethod applied to the second
			// name taken from temp[0]; with a formula it stays -1.
			int hmm = -1;
			if (AutoSelect == null)
				hmm = Description.MarkerType.OtherMethod(Dtos);

			return new global::FlexCel.Report.Supplier(Convert.ToString((string)DateTimeUtc, CultureInfo.CurrentCulture), EncodeMessage, Description, hmm, AutoSelect, Friends, SspiPackage.CompileFormat(temp[2]), PropFile, TValueType.Aggregate);
		}

		protected override void Backpatch(int Contracts, int ISessionStateStore, int ISessionStateStore0, int PlaceholderType, Ordering SubteamName)
		{
			// Resets the reader with AllChars2, then evaluates each record until QuitClicked.
			// Records handled by InnerRun add nothing, and neither do values that are null or
			// accepted by BooleanPattern.DoubleQuote. The separator goes only between appended
			// values, so "a", null, "b" with "," give "a,b".
			SubteamName.TheRights = Nested;

			WrappingReader Reader3 = IsReadMode.MarkerType;
			Reader3.AllChars2();
			StringBuilder Dummy = new StringBuilder();
			bool FirstLinePending = true;
			while (!Reader3.QuitClicked())
			{
				try
				{
					if (this.InnerRun(Reader3, Contracts, ISessionStateStore, ISessionStateStore0, PlaceholderType, SubteamName))
						continue;

					object o = this.WriteTables(Reader3, Contracts, ISessionStateStore, ISessionStateStore0, PlaceholderType, SubteamName);
					if (BooleanPattern.DoubleQuote(o) || o == null)
						continue;

					if (!FirstLinePending && DotNet4List != null)
						Dummy.Append(DotNet4List);
					Dummy.Append(o.ToString());
					FirstLinePending = false;
				}
				finally
				{
					// ShowNode is in a finally block, so it runs on every pass, including passes
					// ended by continue or by an exception.
					Reader3.ShowNode();
				}
			}
			SubteamName.QueryString = Dummy.ToString();
		}

	}

	/// <summary>
	/// Conditional node: a compiled condition picks one of two child expressions each time the node
	/// is evaluated.
	/// </summary>
	internal class XmlIdentifier : Source2
	{
		private readonly string ServiceType;
		private readonly ProfileLevel AutoSelect;
		private readonly TOneCellValue Opportunities;
		private readonly TOneCellValue FINALLY;

		internal XmlIdentifier(string PrintLow, TOneCellValue SwNonRec, string ProjectPath, ProfileLevel EntityIds, TOneCellValue ViewCommandLine, TOneCellValue Switch)
			: base(PrintLow, TValueType.IF, -1)
		{
			AutoSelect = EntityIds;
			Opportunities = ViewCommandLine;
			FINALLY = Switch;
			ServiceType = ProjectPath;
		}

		internal static XmlIdentifier TestGroupJoin(global::FlexCel.Core.ExcelFile Dtos, KVPair InvalidProviderName, int Elseif, SourceFile DeleteAll, FlexCelReport Workspaces, TOneCellValue YSRange, TRichString TicInterval, TRichString DRange)
		{
			TRichString[] temp = new TRichString[3];
			// The text is split into a condition, a true branch and a false branch. Each branch
			// gets its own copy of Elseif, because PrintBoolean can change the value it receives
			// by ref before TestToArray uses it.
			ChunkedSeq.IsFullyTrusted(TicInterval, DRange, temp);
			int Dummy = Elseif;
			int Dummy0 = Elseif;
			return new XmlIdentifier(TicInterval.ToString(), YSRange, temp[0].ToString(), new ProfileLevel(temp[0].ToString(), Dtos, DeleteAll, Workspaces, InvalidProviderName), ChunkedSeq.TestToArray(ChunkedSeq.PrintBoolean(Dtos, temp[1], ref Dummy), Dtos, InvalidProviderName, Dummy, DeleteAll, Workspaces), ChunkedSeq.TestToArray(ChunkedSeq.PrintBoolean(Dtos, temp[2], ref Dummy0), Dtos, InvalidProviderName, Dummy0, DeleteAll, Workspaces));
		}

		/// <summary>
		/// Disposes both branch expressions on an explicit dispose, and always lets the base clean
		/// up.
		/// </summary>
		protected override void Dispose(bool ThisLocals)
		{
			try
			{
				if (ThisLocals)
				{
					if (Opportunities != null)
						Opportunities.Dispose();

					if (FINALLY != null)
						FINALLY.Dispose();
				}
			}

			finally
			{
				base.Dispose(ThisLocals);
			}
		}

		protected override void Backpatch(int Member1, int MinNumberOfThreads0, int Force, int Member5, Ordering SubteamName)
		{
			base.Backpatch(Member1, MinNumberOfThreads0, Force, Member5, SubteamName);

			// After base processing, the branch is chosen. When LastName is present, it records
			// ServiceType and whether the true branch was taken, tested by reference. The chosen
			// branch then writes its result into the same Ordering.
			TOneCellValue Dummy = PrintToConsole(Member1, MinNumberOfThreads0, Force, Member5, SubteamName.LastName, SubteamName.FdPrivateScope);

			if (SubteamName.LastName != null)
				SubteamName.LastName.AppendChange(ServiceType, (object)Dummy == (object)Opportunities);

			Dummy.ReadUndefined(Member1, MinNumberOfThreads0, Force, Member5, SubteamName);
		}

		internal override TOneCellValue PrintToConsole(int Contracts, int Access, int Member4, int Elif, SelectClause IsManual, int Member2)
		{
			// LevelTest overwrites the shared coordinates in AutoSelect before it evaluates, so
			// the branch is chosen for exactly these coordinates.
			if (AutoSelect.LevelTest(Contracts, Access, Member4, Elif, IsManual, Member2))
				return Opportunities;

			return FINALLY;
		}

	}

	/// <summary>
	/// Node whose value comes from the content of another cell; Backpatch and PrintToConsole both
	/// delegate to the expression parsed from that cell.
	/// </summary>
	internal class Subscription: Source2
	{
		readonly TOneCellValue Pipeline;
		internal Subscription(string Visibility, TOneCellValue HasDescendants, TOneCellValue HasExits, int Interlocked): base(Visibility, TValueType.Equal, Interlocked)
		{
			Pipeline = HasExits;
		}

		internal static Subscription PostCommit(global::FlexCel.Core.ExcelFile Dtos, KVPair InvalidProviderName, int DepotLow, SourceFile Storable, FlexCelReport Workspaces, string HasAReadLocation, TOneCellValue AppendValue, TRichString RequestInfo, int PanelLoc)
		{
			string Info2 = RequestInfo.ToString();
			int OrigSheetId = Dtos.ActiveSheet;
			try
			{
				string SheetSeparator = TFormulaMessages.TokenString(TFormulaToken.fmExternalRef);
				int SheetSeparatorIndex = Info2.IndexOf(SheetSeparator, StringComparison.Ordinal);
				// A reference with a sheet part switches the active sheet to that name and keeps
				// only the text after the separator. The outer finally block restores the original
				// sheet whatever happens.
				if (SheetSeparatorIndex >= 0)
				{
					Dtos.ActiveSheetByName = Info2.Substring(0, SheetSeparatorIndex);
					Info2 = Info2.Substring(SheetSeparatorIndex + 1);
				}
				TCellAddress NameLocation = new TCellAddress(Info2);

				// The key joins the upper-case sheet name and the cell, so sheet Data and cell B3
				// give DATA + separator + B3. A key that is already present means this cell is
				// being parsed inside its own reference chain, and that is reported as a circular
				// reference.
				string K = Dtos.SheetName.ToUpperInvariant() + SheetSeparator + NameLocation.CellRef;
				if (InvalidProviderName.WTimeout.ContainsKey(K))
					FlxMessages.ThrowException(FlxErr.ErrCircularReference, new object[]{K});

				InvalidProviderName.WTimeout.Add(K, K);
				try
				{
					return new Subscription(HasAReadLocation, AppendValue, ChunkedSeq.TestToArray(Dtos.GetCellValue(NameLocation.Row, NameLocation.Col), Dtos, InvalidProviderName, DepotLow, Storable, Workspaces), PanelLoc);
				}
				finally
				{
					// Removing the key after parsing lets later, unnested references to the same
					// cell succeed; only references inside the ongoing parse count as a cycle.
					InvalidProviderName.WTimeout.Remove(K);
				}
			}
			finally
			{
				Dtos.ActiveSheet = OrigSheetId;
			}
		}

		protected override void Dispose(bool ThisLocals)
		{
			try
			{
				if (ThisLocals)
				{
					if (Pipeline != null)
						Pipeline.Dispose();
				}
			}

			finally
			{
				base.Dispose(ThisLocals);
			}
		}

		protected override void Backpatch(int Depth, int Recursion, int Ellipsis, int PawnAddress, Ordering SubteamName)
		{
			SubteamName.TheRights = Nested;
			Pipeline.ReadUndefined(Depth, Recursion, Ellipsis, PawnAddress, SubteamName);
		}

		internal override TOneCellValue PrintToConsole(int Instance3, int TimeoutTicks, int AllowPartialKmer, int Access, SelectClause Bond, int Access0)
		{
			return Pipeline;
		}
	}

	/// <summary>
	/// Node that tests whether an expression's value, after SspiPackage.CompileFormat, is a key of
	/// the stored MySubSource. The result is a boolean.
	/// </summary>
	internal class StoreResponse: Source2
	{
		readonly TOneCellValue LoopUntil;
		readonly MySubSource PasswordHash;

		private StoreResponse(string RightToLeft, TOneCellValue AValue, TOneCellValue SomeValue, MySubSource SupportsPool): base(RightToLeft, TValueType.DefinedFormat, -1)
		{
			LoopUntil = SomeValue;
			PasswordHash = SupportsPool;
		}

		internal static StoreResponse BeforeRender(string ConnectToken, TOneCellValue ValueCUser, TOneCellValue ValueMUser, MySubSource SupportsPool)
		{
			return new StoreResponse(ConnectToken, ValueCUser, ValueMUser, SupportsPool);
		}

		protected override void Backpatch(int Interlocked, int Interlocked0, int Member2, int Member4, Ordering SubteamName)
		{

			// A scratch Ordering keeps the child evaluation from writing into the caller's result.
			Ordering Dummy = new Ordering();
			LoopUntil.ReadUndefined(Interlocked, Interlocked0, Member2, Member4, Dummy);
			bool Attr = PasswordHash.ContainsKey(SspiPackage.CompileFormat(Dummy.QueryString));

			SubteamName.TheRights = Nested;
			SubteamName.QueryString = Attr;
		}

	}

}
