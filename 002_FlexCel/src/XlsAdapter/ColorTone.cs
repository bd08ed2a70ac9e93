/*
 * Connects a byte-backed record, a sheet type and its size adapter to the rest of the adapter, and
 * sets up generic broadcast containers. BsonArray reads and writes fields at fixed offsets of its
 * byte buffer. OAuthConsumer builds a sheet by parsing an embedded empty-workbook stream, and
 * Settings answers row, column and font queries by forwarding to a sheet. FrameProcSym passes each
 * call on to its Student items, which pass it on to their CSharp542 children, so one call on the
 * container reaches every non-null leaf. GetValues must fill Student's attribute set before
 * ParseNumberNaN writes any of it.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class BsonArray
		: ConverterBase
	{
		internal BsonArray(int currentSchemas, byte[] layoutName)
			: base(currentSchemas, layoutName)
		{
		}
		
		/// <summary>
		/// Offset 0 holds this value as one byte; the setter stores any value outside 0 to 3 as 3,
		/// so a value of 5 reads back as 3.
		/// </summary>
		internal TPanePosition HookFormSubmit
		{
			get
			{
				return (TPanePosition)PairSplitter[0];
			}
			set
			{
				if ((int)value < 0 || (int)value > 3)
				{
					PairSplitter[0] = 3;
					return;
				}
				PairSplitter[0] = (byte)value;
			}
		}
		
		internal int IsSingleLine
		{
			get
			{
				return this.ParseGlobal(1);
			}
			set
			{
				// Out-of-range values are dropped without error and leave the value at offset 1
				// unchanged; for example, -1 or Max_Rows + 1 is ignored.
				if (value >= 0 && value <= FlxConsts.Max_Rows)
				{
					this.Substitute6(1, value);
				}
			}
		}
		
		internal int IsCaptured
		{
			get
			{
				return this.ParseGlobal(3);
			}
			set
			{
				// Same silent range check as IsSingleLine, here against Max_Columns, for the value
				// at offset 3.
				if (value >= 0 && value <= FlxConsts.Max_Columns)
				{
					this.Substitute6(3, value);
				}
			}
		}
		
		internal int Quoting
		{
			get
			{
				return this.ParseGlobal(5);
			}
		}
		
		internal TXlsCellRange[] ZoomIn
		{
			get
			{
				// The count at offset 7 sizes the array. Each entry then takes a six-byte stride
				// starting at offset 9, mixing two ParseGlobal reads with two single bytes, so
				// entry 1 reads ParseGlobal(15), byte 19, ParseGlobal(17) and byte 20. A count of
				// zero gives an empty array.
				TXlsCellRange[] result = new TXlsCellRange[this.ParseGlobal(7)];
				for (int i = 0; i < result.Length; i++)
				{
					result[i] = new TXlsCellRange(this.ParseGlobal(9 + (i * 6)), PairSplitter[13 + (i * 6)], this.ParseGlobal(11 + (i * 6)), PairSplitter[14 + (i * 6)]);
				}
				return result;
			}
		}
		
		internal override void BuildTrie(ActionCall methodGen, HttpStatusCode mi, EmbossData cmdClipBoardFormat, ref EmittedStream constructBinder)
		{
			// When the stream argument carries an Alignment1 target, this record goes only there;
			// otherwise it goes to the sheet's JoinSelector.ForPattern.
			if (constructBinder.Alignment1 != null)
			{
				constructBinder.Alignment1.Ldarga.Tokenise(this);
				return;
			}
			methodGen.JoinSelector.ForPattern.Tokenise(this);
			return;
		}
	}

	internal class OAuthConsumer
		: ActionCall
	{

		internal OAuthConsumer(SparkleInvite parent, bool autoFlush, bool encryptedKey)
			: base(parent, autoFlush, encryptedKey)
		{
			// MockLog may be null after the base constructor, so the flag is set only when it
			// exists.
			if (this.MockLog != null)
			{
				this.MockLog.CommandBus = true;
			}
		}
		
		/// <summary>
		/// Lets the base class create new instances of this concrete type from the same three
		/// arguments.
		/// </summary>
		protected override ActionCall CreateDB(SparkleInvite parent, bool autoFlush, bool encryptedKey)
		{
			return new OAuthConsumer(parent, autoFlush, encryptedKey);
		}
		
		internal override TSheetType PossiblyEmpty
		{
			get
			{
				// The sheet reports itself as a dialog when the RoSources flag Scrollable is set,
				// and as a worksheet otherwise.
				if (this.BlockWriter.RoSources.Scrollable)
				{
					return TSheetType.Dialog;
				}
				return TSheetType.Worksheet;
			}
		}
		
		internal override void GenLocal()
		{
			base.GenLocal();
			return;
		}
 
		internal override void TryReadNull(TypeTuple threadLocal, HostLogger processorCount)
		{
			// Both read overloads share MDCTest1; this one passes no range, while TestSetAll
			// passes its range and ignores minPriority.
			this.MDCTest1(threadLocal, processorCount, null);
			return;
		}
		
		internal override void TestSetAll(TypeTuple threadLocal, HostLogger processorCount, int minPriority, TXlsCellRange maxPriority)
		{
			this.MDCTest1(threadLocal, processorCount, maxPriority);
			return;
		}
		
		internal override void ArrayToIList(Animal streamToken, GroupByInfo option)
		{
			// Both sections must exist before writing; if either is missing, an
			// ErrSectionNotLoaded error is raised through PartitionKind.ForMember.
			if (this.CurrentPalette == null || this.IsObsolete == null)
			{
				PartitionKind.ForMember(XlsErr.ErrSectionNotLoaded, new object[0]);
			}
			// The sections are written in this fixed order, CurrentPalette first and IsObsolete
			// last, and each one gets the same stream and option.
			this.CurrentPalette.TestDecode(streamToken, 0, option);
			this.BlockWriter.TestBuildInfo(streamToken, option);
			this.MockLog.TestOkMissing(streamToken, option);
			this.Selection.AddHint(streamToken, option);
			this.JoinSelector.Tailoff(streamToken, option);
			this.JoinSelector.ForPattern.SmokeTest(streamToken, option);
			this.IsObsolete.TestDecode(streamToken, 0, option);
			return;
		}

		/// <summary>
		/// Returns an embedded stream to an empty workbook.
		/// </summary>
		/// <param name="fileFormat">Format of the empty workbook stream.</param>
		internal static System.IO.Stream ClickHandler(TExcelFileFormat fileFormat)
		{
			TExcelFileFormat a = fileFormat;
			// Only v2007 and v2010 have their own embedded template; every other format gets the
			// generic EmptyWorkbook.xls resource.
			switch (a) {
				case TExcelFileFormat.v2007:
					return System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("FlexCel.XlsAdapter.EmptyWorkbook2007.xls");
				case TExcelFileFormat.v2010:
					return System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("FlexCel.XlsAdapter.EmptyWorkbook2010.xls");
				default:
					return System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("FlexCel.XlsAdapter.EmptyWorkbook.xls");
			}
		}

		internal static OAuthConsumer AddResource(SparkleInvite parent, TXlsBiffVersion excelVersion, TExcelFileFormat fileFormat)
		{
			// Creates the sheet with both flags false, then fills it from the empty template for
			// the requested format.
			OAuthConsumer result = new OAuthConsumer(parent, false, false);
			result.TestAndWithAll(parent, excelVersion, fileFormat);
			return result;
		}
		
		private void TestAndWithAll(SparkleInvite cacheData, TXlsBiffVersion outputCacheData, TExcelFileFormat fileFormat)
		{
			HeaderRequest rawParams = new HeaderRequest(null);
			// The loader and the stream are both disposed at the end of these blocks, the loader
			// first.
			using (System.IO.Stream stream = OAuthConsumer.ClickHandler(fileFormat))
			{
				using (TimeZoneUtil loader = new TimeZoneUtil(stream))
				{
					loader.GetRegisters("Workbook");
					// The reader takes its settings from the parent, plus a fresh HeaderRequest
					// and the requested BIFF version.
					EmbossData pendingData = new FlexCel.Core.UnboxCast(loader, cacheData.PropertyA, cacheData.OnLabel, cacheData.AccessToken, cacheData.CaretOffset, cacheData.IsEndOfStream, rawParams, outputCacheData, cacheData.CreatingStream, null, cacheData.MvxBindTag);
					pendingData.MergeSiblings();
					BsonClassMap bsonBlock = null;
					// Records are pulled with GetCORVersion(true) and discarded until a NewFolding
					// record appears. The record after it is read with false and must be an
					// RtlPlugin, which GetStackValue receives along with the reader.
					do
					{
						bsonBlock = pendingData.GetCORVersion(true);
					}
					while (!(bsonBlock is NewFolding));
					RtlPlugin eofBlock = (RtlPlugin)pendingData.GetCORVersion(false);
					this.GetStackValue(pendingData, eofBlock);
				}
			}
			// This runs after loading, so the flag ends false whatever GetStackValue left in it.
			this.AsNullableGuid = false;
		}
	}

	/// <summary>
	/// Implements IRowColSize by forwarding sizes, fonts and the formula-text flag to the wrapped
	/// sheet, while the two correction factors are kept only in this object.
	/// </summary>
	internal class Settings : IRowColSize
	{
		private ActionCall Launched;
		private double ExtensionsOnly;
		private double LpCreateParams;
		
		public Settings(double heightCorrection, double widthCorrection, ActionCall sheet)
		{
			this.ExtensionsOnly = heightCorrection;
			this.LpCreateParams = widthCorrection;
			this.Launched = sheet;
		}
		
		/// <summary>
		/// The default column width, in pixels.
		/// </summary>
		public int DefaultColWidth
		{
			get
			{
				// Reads and writes go straight through to the sheet's MockLog, so a change here
				// changes the sheet itself.
				return this.Launched.MockLog.AccountKey;
			}
			set
			{
				this.Launched.MockLog.AccountKey = value;
			}
		}
		
		
		/// <summary>
		/// The default row height, in pixels.
		/// </summary>
		public int DefaultRowHeight
		{
			get
			{
				return this.Launched.InterestedIn;
			}
			set
			{
				this.Launched.InterestedIn = value;
			}
		}
		
		/// <summary>
		/// Returns if the row is considered empty or not.
		/// </summary>
		public bool IsEmptyRow(int row)
		{
			// Callers pass one-based rows, and subtracting one gives the sheet's zero-based index,
			// so row 1 queries index 0. A row counts as empty when GetHosting returns false for
			// it.
			bool RowEmpty = !Launched.Selection.GetHosting(row - 1);
			return RowEmpty;
		}

		/// <summary>
		/// Gets a row height in pixels.
		/// </summary>
		public int GetRowHeight(int row, bool withPadding)
		{
			// Same one-based to zero-based shift as IsEmptyRow before the sheet is asked for the
			// height.
			return Launched.ExtractDockBar(row - 1, withPadding);
		}
		
		/// <summary>
		/// Gets the pixel width of a column.
		/// </summary>
		/// <param name="col">Column to measure.</param>
		/// <param name="withPadding">Set to true to add padding</param>
		/// <returns>The pixel width of the column</returns>
		public int GetColWidth(int col, bool withPadding)
		{
			// Column 1 is passed to the sheet as index 0.
			return Launched.SetPromptTags(col - 1, withPadding);
		}

		public bool ShowFormulaText
		{
			get
			{
				return Launched.JoinSelector.TypeCache.XrdElements;
			}
			set
			{
				Launched.JoinSelector.TypeCache.XrdElements = value;
			}
		}
		
		/// <summary>
		/// get the font with index = 0
		/// </summary>
		public TFlxFont GetDefaultFont
		{
			get
			{
				// The font index is taken from the Footer of entry 0 of ExcludePaths and then
				// resolved through CleanShutdown.
				int fnt = Launched.IsGenerated.ExcludePaths[0].Footer;
				return Launched.IsGenerated.CleanShutdown.GetFont(fnt);
			}
		}
		
		/// <summary>
		/// Correction used to calculate the column width in pixels.
		/// </summary>
		public double WidthCorrection
		{
			get
			{
				return this.LpCreateParams;
			}
			set
			{
				this.LpCreateParams = value;
			}
		}
		
		/// <summary>
		/// Correction used to calculate the height of a row in pixels.
		/// </summary>
		public double HeightCorrection
		{
			get
			{
				return this.ExtensionsOnly;
			}
			set
			{
				this.ExtensionsOnly = value;
			}
		}
		
		public TCachedFontWidth GetCachedFont0()
		{
			// The cached font lives on the sheet's IsGenerated object, not here, so it is shared
			// with anything else that reads that sheet's StartMessage.
			return Launched.IsGenerated.StartMessage;
		}
		
		public void SetCachedFont0(TCachedFontWidth value)
		{
			Launched.IsGenerated.StartMessage = value;
		}
	}
	
	/// <summary>
	/// Holds a list of Student items and passes each of three calls on to every non-null item, in
	/// index order.
	/// </summary>
	internal class FrameProcSym<K, T>
		where K : CSharp542
		where T : Student<K>
	{
		
		private System.Collections.Generic.List<T> StartRowKey;

		internal FrameProcSym()
		{
			this.StartRowKey = new System.Collections.Generic.List<T>();
		}
		
		internal System.Collections.Generic.List<T> IsListening
		{
			get
			{
				// Returns the live list, not a copy, so items that callers add take part in the
				// broadcasts below.
				return StartRowKey;
			}
		}
		
		internal void EndRemoval(TXlsCellRange sortComparer, int token, int symbols, Wrapper3 stream)
		{
			for (int ni = 0; ni < this.IsListening.Count; ni++)
			{
				T nn = this.IsListening[ni];
				// Null entries are allowed in the list and are skipped.
				if (nn != null)
				{
					nn.LevelTest(sortComparer, token, symbols, stream);
				}
			}
		}
		
		internal void CreatePerson(TXlsCellRange messageData, int propBoolean, int propValue, Wrapper3 writer)
		{
			for (int ni = 0; ni < this.IsListening.Count; ni++)
			{
				T nn = this.IsListening[ni];
				if (nn != null)
				{
					nn.DecompileEvent(messageData, propBoolean, propValue, writer);
				}
			}
		}
		
		internal virtual void OnEndWrite(FrameProcSym<K, T> inputMap, SparkleInvite options)
		{
			for (int ni = 0; ni < this.StartRowKey.Count; ni++)
			{}
		}
		
		internal void ProcessApiFile(int current, int roles, FakeFile inNeed)
		{
			for (int ni = 0; ni < this.IsListening.Count; ni++)
			{
				T nn = this.IsListening[ni];
				if (nn != null)
				{
					nn.CanPromoteTo(current, roles, inNeed);
				}
			}
		}
	}
	
	/// <summary>
	/// Base class that keeps a list of CSharp542 children and an optional filtered attribute set,
	/// which ParseNumberNaN writes.
	/// </summary>
	internal abstract class Student<T>
		where T : CSharp542
	{
		
		/// <summary>
		/// Null until GetValues runs; while it is null, ParseNumberNaN writes nothing.
		/// </summary>
		private CommonSteps[] ClassSym;
		
		protected System.Collections.Generic.List<T> CanSetText;
		
		internal abstract long HasChildren { get; }
		
		protected Student()
		{
			this.CanSetText = new System.Collections.Generic.List<T>();
		}
		
		protected void GetValues(AnnualCalendar format, bool modal)
		{
			// Builds a fresh array on each call, replacing any earlier set.
			System.Collections.Generic.List<CommonSteps> parameters = new System.Collections.Generic.List<CommonSteps>();
			if (modal)
			{
				// In modal mode an invalid=true entry goes first, ahead of the copied entries.
				parameters.Add(new CommonSteps("", "invalid", "true", ""));
			}
			CommonSteps[] data = format.GetAll();
			foreach (CommonSteps VD in data)
			{
				// These four names are dropped from the copy. ParseNumberNaN writes refreshOnLoad
				// and upgradeOnRefresh instead when asked, and invalid comes back only through the
				// modal flag.
				if (VD.AllowDocking != "id" && VD.AllowDocking != "invalid" && VD.AllowDocking != "refreshOnLoad" && VD.AllowDocking != "upgradeOnRefresh")
				{
					parameters.Add(VD);
				}
			}
			this.ClassSym = parameters.ToArray();
		}

		internal void ParseNumberNaN(Scanbeam cachedData, string gc, bool gcWhiteBG)
		{
			if (ClassSym == null)
				return;
			cachedData.PrintMethods(gc, true);
			foreach (CommonSteps md in this.ClassSym)
			{
				// Entries in the XML namespace-declaration namespace are not written here.
				if (md.SubtractRole != "http://www.w3.org/2000/xmlns/")
				{
					// The stored cacheId value is replaced by the current HasChildren value.
					if (md.AllowDocking == "cacheId")
					{
						cachedData.UnwrapPackage("cacheId", this.HasChildren);
					}
					else
					{
						cachedData.SwitchMode1(md.GenericTask, md.SubtractRole, md.AllowDocking, md.CacheProvider);
					}
				}
			}
			// GetValues filtered out these two names, so each one appears at most once in the
			// output.
			if (gcWhiteBG)
			{
				cachedData.StarRegister2("refreshOnLoad", true);
				cachedData.StarRegister2("upgradeOnRefresh", true);
			}
			// Children are written after the attributes; the cast cannot fail because T is
			// constrained to CSharp542.
			foreach (T msg in CanSetText)
			{
				CSharp542 z = (CSharp542)msg;
				z.IsIgnoredType(cachedData);
			}
			cachedData.DeleteAllAsync();
			return;
		}
		
		internal void LevelTest(TXlsCellRange jitInterface, int pullId, int diagnosticId, Wrapper3 processImpl)
		{
			// Reached from FrameProcSym.EndRemoval; forwards to FindNextTool on each non-null
			// child, so one container call reaches every leaf.
			for (int ni = 0; ni < this.CanSetText.Count; ni++)
			{
				T nn = this.CanSetText[ni];
				if (nn != null)
				{
					nn.FindNextTool(jitInterface, pullId, diagnosticId, processImpl);
				}
			}
		}
		
		internal void DecompileEvent(TXlsCellRange sortFilter, int propMapping, int keyMapping, Wrapper3 reader)
		{
			// Reached from FrameProcSym.CreatePerson; forwards to ArrayBoolean on each non-null
			// child in list order.
			for (int ni = 0; ni < this.CanSetText.Count; ni++)
			{
				T nn = this.CanSetText[ni];
				if (nn != null)
				{
					nn.ArrayBoolean(sortFilter, propMapping, keyMapping, reader);
				}
			}
		}
		
		internal void CanPromoteTo(int allEvs, int animating, FakeFile encRules)
		{
			// Reached from FrameProcSym.ProcessApiFile; forwards to WriteAsset on each non-null
			// child in list order.
			for (int ni = 0; ni < this.CanSetText.Count; ni++)
			{
				T nn = this.CanSetText[ni];
				if (nn != null)
				{
					nn.WriteAsset(allEvs, animating, encRules);
				}
			}
		}
	}
}
