/*
 * Keeps workbook-level data in a TCustomTableStyleData and the per-sheet objects in a GraphVizNode
 * list, indexed by sheet and counted by TextEffects, and routes workbook operations through both.
 * Loading enters through FindBy for a BlockSym32 record stream or ToCommit for a JobWrapper. Each
 * load clears AppSecret, fills the sheet list, then finishes in AsFailed, which sets AppSecret to
 * true. A full save runs the AddAndClause preparation chain, then writes the globals and every
 * sheet, adding up their results in ApplyFunction. Range insert, move, copy and sheet delete or
 * copy check indexes against the sheet count, then apply the change to the sheet list and the
 * globals through one shared FakePolicy3.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using FlexCel.Core;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
	#pragma warning disable 1591 //xml comments

	#region Http Sucker
	internal class HttpCache
	{
		#region Constructor
		/// <summary>
		/// Reader given to the constructor; it is only read in WriteUndefined, where it is handed
		/// to three JobWrapper calls.
		/// </summary>
		[Borrower]
		private readonly GenericReader UserActivities;
		/// <summary>
		/// Workbook-level data, exposed as FontWeight. AddAlias replaces it with a new instance
		/// that keeps only the current ParentSpaceId.
		/// </summary>
		private TCustomTableStyleData StubFullUrl;
		/// <summary>
		/// Sheet list, where position is the sheet index and TextEffects is the count that the
		/// index checks in this class compare against.
		/// </summary>
		private GraphVizNode StringField;
		/// <summary>
		/// Cleared by TestInsert when a load starts and set to true by AsFailed when it ends. It is
		/// also set to true during a load, when a 0x05 substream or the JobWrapper globals have
		/// been read.
		/// </summary>
		internal bool AppSecret;

		internal HttpCache(ExcelFile xls, GenericReader reader)
		{
			StubFullUrl = new TCustomTableStyleData(xls);
			StringField = new GraphVizNode();
			UserActivities = reader;
		}
		#endregion

		#region Sheets
		internal TCustomTableStyleData FontWeight
		{
			get
			{
				return StubFullUrl;
			}
		}

		internal GraphVizNode IsoDateUtc
		{
			get
			{
				return StringField;
			}
		}

		/// <summary>
		/// True when the sheet at this index is a Flattening. Separator1 casts without this test,
		/// so call this first when the sheet type is not known.
		/// </summary>
		internal bool GetTestPlans(int sheet)
		{
			return StringField[sheet] is Flattening;
		}

		internal TSheetType CompilePrelude(int sheet)
		{
			return StringField[sheet].ModuleCompiled;
		}

		internal Flattening Separator1(int sheet)
		{
			return (Flattening)StringField[sheet];
		}

		internal int FilterMessages(int sheet)
		{
			return FontWeight.TryWriteLock(sheet);
		}

		/// <summary>
		/// Calls GetCookieName with false on every sheet, then sets the workbook-level values for
		/// the window, and last calls it with true on the chosen sheet. As a result, the chosen
		/// sheet's final call for this window carries true and every other sheet's carries false.
		/// </summary>
		internal void GetBodyBytes(int window, int sheet)
		{
			for (int i = StringField.TextEffects, j = 0; j < i; j = checked(j + 1))
				StringField[j].GetCookieName(window, false);

			FontWeight.TestTrue(window, 0);
			FontWeight.FileModified(window, sheet);
			StringField[sheet].GetCookieName(window, true);
		}

		internal void GetColor()
		{
			for (int i = 0; i < StringField.TextEffects; i = checked(i + 1))
			{
				StringField[i].ParseInt();
			}
		}
		#endregion

		#region Save File

		/// <summary>
		/// Per-sheet preparation before saving, in a fixed order for each sheet. ParseInt runs
		/// first (GetColor also runs it on its own), then EnableShutdown, then GenAccess with the
		/// sheet's own index, then the SButton and Sequences steps.
		/// </summary>
		internal void FormatText()
		{
			for (int i = 0; i < StringField.TextEffects; i = checked(i + 1))
			{
				StringField[i].ParseInt();
				StringField[i].EnableShutdown();
				StringField[i].GenAccess(FontWeight.ParentSpaceId, i);
				StringField[i].SButton.CanParse();
				StringField[i].Sequences.ReadDateTime();
			}
		}

		/// <summary>
		/// Passes this object so the workbook-level list can reach back into the sheets; SaveResult
		/// does the same for TypesEmitted.
		/// </summary>
		internal void ProcessEntry()
		{
			StubFullUrl.NewLineType.PerformLeft(this);
		}

		private void SaveResult()
		{
			StubFullUrl.TypesEmitted.ComputeHmac256(this);
		}
		#endregion

		#region Properties
		internal bool ExitToken
		{
			set => FontWeight.RootUrl = value;
			get => FontWeight.RootUrl;
		}
		#endregion

		#region Save Internal
		internal void ShowOutput()
		{
			for (int i = 0; i < StringField.TextEffects; i = checked(i + 1))
			{
				StringField[i].InsertItemAt();
			}
		}

		/// <summary>
		/// Drops every sheet and all workbook-level data; only ParentSpaceId carries over into the
		/// new TCustomTableStyleData.
		/// </summary>
		internal void AddAlias()
		{
			StubFullUrl = new TCustomTableStyleData(FontWeight.ParentSpaceId);
			StringField = new GraphVizNode();
		}

		/// <summary>
		/// Only clears AppSecret; both parameters are ignored.
		/// </summary>
		private void TestInsert(DestValue? DataStream, TProtection Protection)
		{
			AppSecret = false;
		}

		#region Save Internal Sheets
		/// <summary>
		/// Reads records until the stream reports its end (UnderlyingType) or the current record id
		/// is 0. Id 0x0809 starts a substream, and the BlobStorage of the header picks its kind.
		/// 0x05 loads the globals; 0x10, 0x20 and 0x40 add Flattening, ExitKind and CanvasRenderer
		/// sheets; any other value adds a TreeTraversal. Id 0x000A passes without action, and any
		/// other id throws ErrExcelInvalid.
		/// </summary>
		private void ResetFloatMode(BlockSym32 WriteHeader)
		{
			WriteHeader.SetIsRequired();

			bool AnyPassworded = false;
			while (!WriteHeader.UnderlyingType && WriteHeader.EmptyRopeNode.Relations != 0)
			{
				int i = WriteHeader.EmptyRopeNode.Relations;
				MessageOpcode? w = WriteHeader.WriteAsJson();
				// Once globals with a FoldingSection have been read, AnyPassworded sends every
				// later pass into this branch whatever the record id, so sheets are located
				// through GetShared rather than by scanning ids.
				if (i == 0x0809 | AnyPassworded)
				{
					if (AnyPassworded)
					{
						WriteHeader.Shorthand();
						int index;
                        // Sep is the count before GetShared runs, so index > Sep below means
                        // GetShared had to pad the list with blank sheets to reach the wanted
                        // sheet.
                        var Sep = StringField.TextEffects;
						if (!GetShared(WriteHeader.FoldingSection, out index)) break;
						// When the wanted sheet lies beyond the old count or no header was read,
						// ListIterations repositions the stream for that index and the header is
						// read again. A header that is still missing makes the file invalid.
						if (index > Sep || w == null)
						{
							WriteHeader.ListIterations(index, StubFullUrl);
							WriteHeader.SetIsRequired();

							w = WriteHeader.WriteAsJson();
							if (w == null) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
						}
					}

					// The current count is the index the sheet created by this substream will
					// take.
					WriteHeader.RunningTime = StringField.TextEffects;
					switch (w!.BlobStorage)
					{
						case 0x05:
							FontWeight.GetDecimal(WriteHeader, w);
							AppSecret = true;
							if (WriteHeader.FoldingSection != null)
							{
								WriteHeader.FoldingSection.Rescale();
								AnyPassworded = true;
							}
							break;
						case 0x10:
							// The result of GetIncrement is used as the new sheet's index, so the
							// freshly added object reads its own substream.
							StringField[StringField.GetIncrement(new Flattening(FontWeight, false, false, Guid.NewGuid()))].GetDecimal(WriteHeader, w);
							break;
						case 0x20:
							StringField[StringField.GetIncrement(new ExitKind(FontWeight, false, false, false, Guid.NewGuid()))].GetDecimal(WriteHeader, w);
							break;
						case 0x40:
							StringField[StringField.GetIncrement(new CanvasRenderer(FontWeight, false, false, Guid.NewGuid()))].GetDecimal(WriteHeader, w);
							break;
						default:
							StringField[StringField.GetIncrement(new TreeTraversal(FontWeight, false, false, Guid.NewGuid()))].GetDecimal(WriteHeader, w);
							break;
					}

                    // NoSystem pads the list with blank sheets up to the count the globals declare
                    // and ends the load. Otherwise, unless ThirdItem is set, GetLastError receives
                    // the current sheet count.
                    if (WriteHeader.FoldingSection != null)
                    {
                        if (WriteHeader.FoldingSection.NoSystem)
                        {
                            GetJson(StubFullUrl.TestContext);
                            return;
                        }
                        if (!WriteHeader.FoldingSection.ThirdItem && StringField.TextEffects > 0) WriteHeader.FoldingSection.GetLastError(StringField.TextEffects);
                    }
                }

				else if (i != 0x000A)
					XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);

				// Stops once the globals declare a positive sheet count and the list has reached
				// it, so records after the last expected sheet are not read.
				if (FontWeight.TestContext > 0 && FontWeight.TestContext <= StringField.TextEffects) break;
			}
		}

		/// <summary>
		/// Loads from a JobWrapper: first the workbook part through a fixed sequence of calls, then
		/// each sheet. Page attribute names and properties are collected in two lists by Redden and
		/// applied only after the other global parts. A sheet count of 0 or less after the globals
		/// throws ErrExcelInvalid.
		/// </summary>
		private void WriteUndefined(JobWrapper eWk, out bool HasMultiLine)
		{
			List<string> pageAttribs = new List<string>();
			List<string> pageProps = new List<string>();
			eWk.Redden(FontWeight, pageAttribs, pageProps, out HasMultiLine);
			eWk.ErrorException(UserActivities);
			eWk.AddProfile(UserActivities);
			eWk.StopTimer(UserActivities);
			eWk.ToBsonDocument(FontWeight);
			eWk.CoreCharList1(FontWeight.LocalFilePath);
			eWk.GetBlockIdList(FontWeight.ShiftRightRole);
			eWk.SetFontFamily(FontWeight);
			eWk.IncrementTest(FontWeight);
			eWk.ShowNodeTree(FontWeight);
			eWk.AddValidator(FontWeight);
			FontWeight.MessageCount.IsTypeOf(FontWeight.TestContext);
			foreach (string s in pageAttribs)
				eWk.TestOrderBy(FontWeight, s);
			eWk.GetHomeFolder(FontWeight, pageProps);
			eWk.ListTest(FontWeight);
			eWk.PrepareForEmit(FontWeight);
			eWk.CheckStreamEnd(FontWeight);
			FontWeight.ExceptionTest1(true);
			FontWeight.ParseUri();
			AppSecret = true;
			if (FontWeight.TestContext <= 0)
				XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);

            // When the section is marked ThirdItem, every sheet is created blank and none is read.
            if (eWk.CountryLabel != null)
            {
                eWk.CountryLabel.Rescale();
                if (eWk.CountryLabel.ThirdItem)
                {
                    GetJson(StubFullUrl.TestContext);
                    return;
                }
            }

            eWk.FindAllAs();
            int index = 0;
            // Each pass asks GetShared for the next index and stops when it says to or when the
            // index reaches the declared count. CompleteAsync appends the sheet, which is why
            // GetObjectType targets the last entry. GetLastError then receives index + 1 unless
            // ThirdItem is set.
            do
            {
                eWk.StaleQueries();
                if (!GetShared(eWk.CountryLabel, out index) || index >= FontWeight.TestContext) break;
                eWk.CompleteAsync(FontWeight.IsFloat(index), StringField, FontWeight);
                StringField[checked(StringField.TextEffects - 1)].GetObjectType();
                if (eWk.CountryLabel != null && !eWk.CountryLabel.ThirdItem) eWk.CountryLabel.GetLastError(checked(index + 1));
            } while (true);

            eWk.StartOperation();
		}


		/// <summary>
		/// Returns whether loading may go on, and puts the index of the next sheet to load in
		/// NextGrowingSheet. With no section, that index is the current count. NoSystem or an empty
		/// Original name pads the list with blank sheets up to the globals' count and returns
		/// false. Otherwise the name is resolved to an index: a value below the count throws
		/// SheetAlreadyProcessed, and a value above it pads the gap first. Example: with 2 sheets
		/// loaded and a name resolving to 4, sheets 2 and 3 are added blank and 4 is returned.
		/// </summary>
		private bool GetShared(SecurityHooks? SheetHooks, out int NextGrowingSheet)
		{
			NextGrowingSheet = StringField.TextEffects;
			if (SheetHooks == null) return true;

            if (SheetHooks.NoSystem || string.IsNullOrEmpty(SheetHooks.Original))
            {
                GetJson(StubFullUrl.TestContext);
                return false;
            }

            var i = StubFullUrl.TrimTo.CurrentHeader.NewOid(SheetHooks.Original);
            if (i < StringField.TextEffects) XlsMessages.ThrowException(XlsErr.SheetAlreadyProcessed, SheetHooks.Original);

			if (i > StringField.TextEffects)
			{
				GetJson(i);
				NextGrowingSheet = i;
			}

			SheetHooks.Disconnected = false;
			return true;
		}

		/// <summary>
		/// Appends blank Flattening sheets, each with a new Guid, until the count reaches
		/// SheetCount; it does nothing if the count is already there. GetObjectType runs on each
		/// sheet right after it is added.
		/// </summary>
		private void GetJson(int SheetCount)
		{
			for (int i = StringField.TextEffects; i < SheetCount; i = checked(i + 1))
			{
                KeyUtil sheet = new Flattening(StubFullUrl, false, false, Guid.NewGuid());
				StringField.GetIncrement(sheet);
				sheet.GetObjectType();
			}
		}

		/// <summary>
		/// Closing step shared by both load paths. It must come after every sheet is in the list,
		/// because GetColor and ShowOutput visit all of them. The open password is copied only when
		/// a reader is present.
		/// </summary>
		private void AsFailed(TProtection Protection, WrappingReader? Reader, StopHost Host)
		{
            Host.GetStringValue();

			if (FontWeight.FauxResultPath.SiteUrl.Libexec != null)
				FontWeight.FauxResultPath.SiteUrl.Libexec.AuthType.WriteBlob();

			GetColor();
			ShowOutput();
			if (Reader != null) Protection.OpenPassword = Reader.Right;
			AppSecret = true;
		}

		/// <summary>
		/// ListBranches runs on the globals before any record is read; ToCommit runs it after
		/// reading instead.
		/// </summary>
		internal void FindBy(BlockSym32 DataStream, TProtection wSelection)
		{
			TestInsert(DataStream, wSelection);
			FontWeight.IsCharSetAnsi.ListBranches();
			ResetFloatMode(DataStream);
			AsFailed(wSelection, DataStream.TotalRecived, DataStream.IsAvailable);
		}

		internal void ToCommit(JobWrapper eWk, TProtection wSelection, out bool HasMultiLine)
		{
			TestInsert(null, wSelection);
			WriteUndefined(eWk, out HasMultiLine);
			FontWeight.IsCharSetAnsi.ListBranches();
			AsFailed(wSelection, eWk.Unlucky, eWk.NotPublic);
		}
		#endregion
		#region Save Array
		/// <summary>
		/// Writes the globals, then each sheet, adding each returned value to ct, so GetBackground
		/// for sheet i receives the total returned before that sheet is written. Example: if the
		/// globals return 1000 and sheet 0 returns 500, sheet 0 gets 1000 and sheet 1 gets 1500.
		/// The declared count must equal the list count, or ErrExcelInvalid is thrown.
		/// </summary>
		private void ApplyFunction(WrappingReader DataStream, bool Flag)
		{
			FontWeight.IntRange.FindCycles();
			long ct = FontWeight.BindThenBy(DataStream, Flag);
			if (FontWeight.TestContext != StringField.TextEffects)
				XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);

			for (int i = 0; i < FontWeight.TestContext; i = checked(i + 1))
			{
				FontWeight.GetBackground(i, ct);
				ct = checked(ct + StringField[i].BindThenBy(DataStream, Flag));
			}
		}

		/// <summary>
		/// Single-sheet variant: only the globals are written here, and their result is recorded
		/// for SheetIndex.
		/// </summary>
		private void RotateImage180(int SheetIndex, TXlsCellRange CellRange, WrappingReader? DataStream, bool Flag)
		{
			FontWeight.IntRange.FindCycles();
			long ct = FontWeight.HeaderKeyPress(SheetIndex, CellRange, DataStream, Flag);
			if (FontWeight.TestContext != StringField.TextEffects)
				XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);

			FontWeight.GetBackground(SheetIndex, ct);
		}
		#endregion

		#region Save Pdf
		/// <summary>
		/// Runs only when FunctionToken is set, and gives every unnamed sheet a name. CorEval and
		/// all non-empty sheet names are collected first, compared case-insensitively, so a new
		/// name cannot clash with a sheet that comes later either.
		/// </summary>
		private void GetActionGroup()
		{
			if (!StubFullUrl.FunctionToken) return;

			HashSet<string> usedNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			usedNames.Add(StubFullUrl.CorEval);
			for (int i = 0; i < StringField.TextEffects; i = checked(i + 1))
			{
				string name = StringField[i].CountyName;
				if (name.Length > 0) usedNames.Add(name);
			}

			for (int i = 0; i < StringField.TextEffects; i = checked(i + 1))
			{
                if (StringField[i].CountyName.Length == 0)
                {
                    string name = StubFullUrl.GetValidator(i);
                    int increment = 0;
                    string baseName = "";
                    // Tries the proposed name, then the base from TryDeserialize, then base1,
                    // base2 and so on, until a name is unused and passes FileUrl. Example: if the
                    // proposed name and the base are taken, base1 is used. More than count + 10
                    // tries throws ErrInternal.
                    while (usedNames.Contains(name) || !Shortcut.FileUrl(name, false))
                    {
                        if (baseName == "")
                            baseName = Shortcut.TryDeserialize(name);

                        if (increment == 0)
                            name = baseName;
                        else
                            name = baseName + increment;

                        if (increment > checked(StringField.TextEffects + 10))
                            FlxMessages.ThrowException(FlxErr.ErrInternal);

                        increment = checked(increment + 1);
                    }

                    StringField[i].FromBase64(name, true);
                    usedNames.Add(name);
                }
			}
		}
		#endregion

		#region Save Xlsx
		/// <summary>
		/// For each entry i of CommandStore, sheets are scanned from last to first, so visSheet
		/// ends as the first visible sheet. A non-visible sheet that JobDeleted reports for i
		/// throws ErrHiddenSheetSelected, and no visible sheet at all throws ErrNoSheetVisible. An
		/// active index out of range or pointing at a non-visible sheet is reset to visSheet.
		/// </summary>
		private void UpdateNotebook()
		{
			for (int i = 0; i < StubFullUrl.CommandStore.Length; i = checked(i + 1))
			{
				int visSheet = -1;
				for (int sheet = checked(StringField.TextEffects - 1); sheet >= 0; sheet = checked(sheet - 1))
				{
					if (StubFullUrl.GetCodeBase(sheet) == TXlsSheetVisible.Visible) visSheet = sheet; 
					else if (StringField[sheet].JobDeleted(i)) XlsMessages.ThrowException(XlsErr.ErrHiddenSheetSelected);
				}			
				if (visSheet == -1) XlsMessages.ThrowException(XlsErr.ErrNoSheetVisible);

				int actSheetIndex = StubFullUrl.LeftBalance(i);
				if (actSheetIndex < 0 || actSheetIndex >= StringField.TextEffects || StubFullUrl.GetCodeBase(actSheetIndex) != TXlsSheetVisible.Visible)
					StubFullUrl.TestTrue(i, visSheet);
			}
		}
	 	#endregion

        #region Save
        private void JsonInputIs()
        {
            StubFullUrl.TimeoutDefault.SetContentType();
        }
        #endregion
        #endregion
        #region Save 0..N sheets
        /// <summary>
        /// Full save: AddAndClause must run before anything is written. ApplyFunction then writes
        /// and records the globals and every sheet, and GetByNumber and ProcessDefault finish on
        /// the globals and the sheet list.
        /// </summary>
        internal void ErrorMessage2(JReMatcher DataStream, CompletionData SaveData)
		{
			AddAndClause();
			ApplyFunction(DataStream.Values3, SaveData.CacheResolver);
			StubFullUrl.GetByNumber(DataStream, SaveData);
			StringField.ProcessDefault(DataStream, SaveData);
		}
		#endregion
		#region Save Any sheets
		/// <summary>
		/// Preparation chain for saving, kept in order. SaveResult and ProcessEntry run first,
		/// GetActionGroup names sheets before the per-sheet FormatText, and UpdateNotebook runs
		/// last.
		/// </summary>
		internal void AddAndClause()
		{
			SaveResult();
			ProcessEntry();
			GetActionGroup();
			FormatText();
			JsonInputIs();
			StubFullUrl.MarginSize.BitXor();
			StubFullUrl.Subscribe();
			UpdateNotebook();
		}
		#endregion

		#region Save as image Wks
		/// <summary>
		/// Image path: only per-sheet preparation and the visibility checks run before the globals
		/// and the sheets receive the same WriteDelegate.
		/// </summary>
		internal void GetFunctions(OidGenerator sThumbnail)
		{
			FormatText();
			UpdateNotebook();

			FlexCel.Core.WriteDelegate RWSvgFiltersHost = new FlexCel.Core.WriteDelegate(StubFullUrl);
			StubFullUrl.ReplaceChar3(sThumbnail, RWSvgFiltersHost);
			StringField.GetLineNumber(sThumbnail, RWSvgFiltersHost);
		}
		#endregion

        #region Save Xlsx Sheets
        /// <summary>
        /// Writes one sheet with a shortened preparation that has no SaveResult or UpdateNotebook.
        /// SaveData.ShopVerb is set to HomeSheet before that sheet writes itself.
        /// </summary>
        internal void Mixins(JReMatcher DataStream, CompletionData SaveData, int HomeSheet, TXlsCellRange CellRange)
        {
            ProcessEntry();
            GetActionGroup();
            FormatText();
            RotateImage180(HomeSheet, CellRange, DataStream.Values3, SaveData.CacheResolver);

            StubFullUrl.GetWikiById(DataStream, SaveData, HomeSheet, CellRange);
            SaveData.ShopVerb = StringField[HomeSheet];
            StringField[HomeSheet].GetWikiById(DataStream, SaveData, HomeSheet, CellRange);
        }
        #endregion
        #region Save Xlsx Wks
        #region Save Charts
        internal void GetIndexName()
		{
			for (int i = StringField.TextEffects, j = 0; j < i; j = checked(j + 1))
				StringField[j].ValueDocument.FormatWith();
		}
		#endregion

		#region Save Pivots
		/// <summary>
		/// The lists stay registered on avdf only for the per-sheet pass; finally clears them even
		/// if a sheet throws. Sheets receive 1-based numbers.
		/// </summary>
		internal void MembersBuiltin(ExcelFile avdf, TUnsupportedFormulaList PackageNumber, DBSemaphore<TCellAddressWithFileName> NewList)
		{
			avdf.AddAfter(PackageNumber, NewList, true);
			try
			{
				for (int i = StringField.TextEffects, j = 0; j < i; j = checked(j + 1))
					StringField[j].ValueDocument.SmartBind(avdf, checked(j + 1));
			}
			finally
			{
				avdf.AddAfter(null, null, true);
			}
		}
        #endregion

        #region Save Drawings
        internal void StartPayment()
        {
            for (int i = StringField.TextEffects, j = 0; j < i; j = checked(j + 1))
                StringField[j].ValueDocument.IsWindow();
        }
        #endregion

		#region Save Xlsx Wks
		/// <summary>
		/// Visits each of the IsInt64 groups of the sheet's ValueDocument, and each group's entries
		/// from last to first. With Pooled false, every entry with a NoConflicts value goes to
		/// GetPointInLine; with Pooled true, only those whose StatusOnColon1 is true.
		/// </summary>
		internal void SetPooled(int TypeVersion, bool Pooled)
		{
			ChildPrivate rs = StringField[TypeVersion].ValueDocument;
			for (int i = rs.IsInt64, j = 0; j < i; j = checked(j + 1))
			{
					for (int k = checked(rs[j].Count - 1); k >= 0; k = checked(k - 1))
					{
						ScopeVariable? entry = rs[j][k].NoConflicts;
						if (entry != null)
						{
							if (!Pooled || entry.StatusOnColon1())
								rs.GetPointInLine(j, rs[j][k].Guilty, entry.HandCursor, rs[j][k].MissingElement, null);
						}
					}
			}
		}
		#endregion
		#endregion

		#region Save 1 Sheet
		#region Save Xlsx Links
		/// <summary>
		/// Walks NewLineType from last to first, calling IsInRole for each item whose
		/// ObjectToString test against MessageCount is true.
		/// </summary>
		internal void GoAfter()
		{
			for (int i = checked(StubFullUrl.NewLineType.LoadedSchemas - 1); i >= 0; i = checked(i - 1))
				if (StubFullUrl.NewLineType[i].ObjectToString(StubFullUrl.MessageCount))
					StubFullUrl.NewLineType.IsInRole(i, this);
		}
		#endregion
		#region Save Charts
		internal void GetAliases()
		{
			for (int i = StringField.TextEffects, j = 0; j < i; j = checked(j + 1))
				StringField[j].ValueDocument.ReadSignature();
		}
		#endregion

        #region Save Pivot
		#region Save MTX
		/// <summary>
		/// For each sheet, xls.ActiveSheet is set to its 1-based number and ReadOperand covers the
		/// sheet from index 0 to IsInt64 - 1. The active sheet held before the loop is restored
		/// afterwards.
		/// </summary>
		internal void TestReplace(ExcelFile xls,
			bool fieldsInRows, bool dataOnRows,
			double epsilon, int fieldLabelPriority, int nameType, int totalsType, int templateChartType, TAutofitMerged autofitMerged)
		{
			int index = xls.ActiveSheet;
			for (int i = StringField.TextEffects, j = 0; j < i; j = checked(j + 1))
			{
				xls.ActiveSheet = checked(j + 1);
				StringField[j].ValueDocument.ReadOperand(xls, 0, -1, 0, checked(StringField[j].ValueDocument.IsInt64 - 1),
					fieldsInRows, dataOnRows, false, epsilon, fieldLabelPriority,
					nameType, totalsType, templateChartType, autofitMerged);
				StringField[j].InSearch2();
			}
			xls.ActiveSheet = index;
		}
		#endregion
		#endregion

		#region Save Xlsx Drawings
		/// <summary>
		/// Stored inverted: true here means ExampleType is false.
		/// </summary>
		internal bool FriendlyDate
		{
			get
			{
                return !FontWeight.DefinesCmd.ExampleType;
			}
			set
			{
				FontWeight.DefinesCmd.ExampleType = !value;
			}
		}
		#endregion

		#region Save Autofilter
		/// <summary>
		/// Checks the request before anything changes. The row range must be ordered and
		/// non-negative. When copying with rr &gt; 0, dr may not fall in Top+1..Bottom. The last
		/// row, dr + height*rr - 1, must stay within Max_Rows; for example, Top 5, Bottom 9, dr 20
		/// and rr 3 give a last row of 34. Columns are checked the same way.
		/// </summary>
		internal void TryGetValue
			(int wsFrom,
			TXlsCellRange CellRange,
			int dr, int dc, int rr, int rc,
			TRangeCopyMode copyMode, TFlxInsertMode insMode, bool batch, TExcelObjectList? ObjectsInRange)
		{
			if (CellRange.Top > CellRange.Bottom || CellRange.Top < 0 || dr > FlxConsts.Max_Rows ||
				(copyMode != TRangeCopyMode.None && rr > 0 && CellRange.Top < dr && dr <= CellRange.Bottom) ||
				checked(dr + (CellRange.Bottom - CellRange.Top + 1) * rr - 1) > FlxConsts.Max_Rows || dr < 0)
				XlsMessages.ThrowException(XlsErr.ErrBadCopyRows, checked(FlxConsts.Max_Rows + 1));
			if (CellRange.Left > CellRange.Right || CellRange.Left < 0 || dc > FlxConsts.Max_Columns ||
				(copyMode != TRangeCopyMode.None && rc > 0 && CellRange.Left < dc && dc <= CellRange.Right) ||
				checked(dc + (CellRange.Right - CellRange.Left + 1) * rc - 1) > FlxConsts.Max_Columns || dc < 0)
				XlsMessages.ThrowException(XlsErr.ErrBadCopyCols, checked(FlxConsts.Max_Columns + 1));
			if (wsFrom < 0 || wsFrom >= StringField.TextEffects) XlsMessages.ThrowException(XlsErr.ErrInvalidSheetNo, wsFrom, 0, checked(StringField.TextEffects - 1));

            // A single FakePolicy3 serves both the sheet-list step and the globals step, with
            // wsFrom and this workbook as both source and target.
            FakePolicy3 OpenIdChannel = new FakePolicy3(wsFrom, wsFrom, wsFrom, FontWeight, FontWeight, StringField, StringField, batch);
			OpenIdChannel.FakeDnsEntries = ObjectsInRange;

			StringField.CtorTypes(CellRange, dr, dc, rr, rc, copyMode, insMode, OpenIdChannel);
            FontWeight.PushBack(CellRange, insMode, dr, dc, rr, rc, OpenIdChannel);

			StringField[wsFrom].ParsePrototype(FontWeight.ParentSpaceId, wsFrom, CellRange.Top, CellRange.Bottom, dc, dc, rc > 0);
		}
		#endregion

		#region Move
		/// <summary>
		/// NoneDown and NoneRight affect only sheet wsFrom, through MatchLdloca in batch mode or
		/// GDCTest otherwise, and then return. ShiftRangeDown and ShiftRowDown shift by one row,
		/// and the other modes by one column, on the sheets and then on the globals.
		/// </summary>
		internal void TcpProxyTest(int wsFrom, TXlsCellRange rango, TFlxInsertMode insMode, bool batch)
		{
			if (wsFrom >= StringField.TextEffects || wsFrom < 0) XlsMessages.ThrowException(XlsErr.ErrInvalidSheetNo, wsFrom, 0, checked(StringField.TextEffects - 1));
            FakePolicy3 OpenIdChannel = new FakePolicy3(wsFrom, wsFrom, wsFrom, FontWeight, FontWeight, StringField, StringField, false);

			if ((insMode == TFlxInsertMode.NoneDown) || (insMode == TFlxInsertMode.NoneRight))
			{
				if (batch)
					StringField[wsFrom].MatchLdloca(rango);
				else
					StringField[wsFrom].GDCTest(rango);
				return;
			}	

			int dr = 0;
			int dc = 0;
			if (insMode == TFlxInsertMode.ShiftRangeDown || insMode == TFlxInsertMode.ShiftRowDown) dr = 1; else dc = 1;
			StringField.IsUniqueName(rango, dr, dc, OpenIdChannel);
			FontWeight.Disassemble(rango, dr, dc, OpenIdChannel);

			StringField[wsFrom].ParsePrototype(FontWeight.ParentSpaceId, wsFrom, rango.Top, rango.Bottom, rango.Left, rango.Right, dc > 0);
		}
		#endregion

		#region Copy
		/// <summary>
		/// A move throws ErrBadMoveCall when the range is unordered or negative, or ends past the
		/// limits at its target. Example: 10 rows moved to dr 100 end at row 109.
		/// </summary>
		internal void ResolveCurrent(int wsFrom, TXlsCellRange rango, int dr, int dc, bool ContainerType)
		{
			if (rango.Top > rango.Bottom || rango.Top < 0 || checked(dr + rango.RowCount - 1) > FlxConsts.Max_Rows)
				XlsMessages.ThrowException(XlsErr.ErrBadMoveCall);
			if (rango.Left > rango.Right || rango.Left < 0 || checked(dc + rango.ColCount - 1) > FlxConsts.Max_Columns)
				XlsMessages.ThrowException(XlsErr.ErrBadMoveCall);
			if (wsFrom >= StringField.TextEffects || wsFrom < 0) XlsMessages.ThrowException(XlsErr.ErrInvalidSheetNo, wsFrom, 0, checked(StringField.TextEffects - 1));
            FakePolicy3 OpenIdChannel = new FakePolicy3(wsFrom, wsFrom, wsFrom, FontWeight, FontWeight, StringField, StringField, false);

			StringField.LoadFromXml(rango, dr, dc, OpenIdChannel, ContainerType);
			FontWeight.Operate(rango, dr, dc, OpenIdChannel);
        }
        #endregion

        #region Delete
        /// <summary>
        /// wsFrom may equal the sheet count without error. The globals are updated before SkipLast
        /// shortens the sheet list.
        /// </summary>
        internal void EofReached(int wsFrom, int wsTo)
		{
			if (wsFrom > StringField.TextEffects) XlsMessages.ThrowException(XlsErr.ErrInvalidSheetNo, wsFrom, 0, StringField.TextEffects);

			FontWeight.OnDeactivated(wsFrom, wsTo, this);
			StringField.SkipLast(wsFrom, wsTo);
		}

		#region Xlsx Chart AddLine
		internal void NameEndsWith(int FromErrorHandler, int bWorker, DynamicSchema Schema)
		{
			FontWeight.TestPopLast(FromErrorHandler, bWorker, Schema);
			StringField.PutBlockList(FromErrorHandler, bWorker, Schema);
		}
		#endregion
		#endregion

		#region GetSheet
		#region Xlsx Chart SetTrendLine
		/// <summary>
		/// Built empty with the size of NewLineType, then filled by the globals and the sheets
		/// through NameEndsWith before UnaryPlus is set.
		/// </summary>
		internal DynamicSchema GetStreamEvent(int wsFrom, int RelWSFilter)
		{
			DynamicSchema line = new DynamicSchema(FontWeight.NewLineType.LoadedSchemas, FontWeight.MessageCount, FontWeight.NewLineType);

			NameEndsWith(wsFrom, RelWSFilter, line);
			line.UnaryPlus = true;

			return line;
		}
		#endregion
		#endregion

		#region CopySheet
		/// <summary>
		/// Inserts NSC sheets at NS. They are copies of sheet launchDir of trgProcBook, or of this
		/// workbook when trgProcBook is null or launchDir is -1; a negative launchDir creates blank
		/// sheets. Copying inside this workbook from an index at or after NS shifts the source
		/// right by NSC, so latestDir is adjusted. Example: NS 1, NSC 2 and launchDir 3 give 5.
		/// </summary>
		internal void CreateSubList(bool CopyName,  int launchDir, int NS, int NSC, HttpCache? trgProcBook, KeyUtil? NewSheet)
		{
			if (trgProcBook == null || launchDir == -1) trgProcBook = this;
			if (launchDir >= trgProcBook.StringField.TextEffects) XlsMessages.ThrowException(XlsErr.ErrInvalidSheetNo, launchDir, -1, checked(trgProcBook.StringField.TextEffects - 1));
			if (NS > StringField.TextEffects) XlsMessages.ThrowException(XlsErr.ErrInvalidSheetNo, NS, 0, StringField.TextEffects);

			KeyUtil? SourceSheet = null;
            int EndPointValue = 0;
			if (launchDir >= 0)
			{
				SourceSheet = trgProcBook.StringField[launchDir];
				EndPointValue = trgProcBook.FontWeight.IsEntryPoint(launchDir);
			}

			int latestDir = launchDir;
			if (trgProcBook == this && launchDir >= NS) latestDir = checked(latestDir + NSC);

			// The globals make room first, before any sheet is inserted or copied.
			FontWeight.TestFindAll(NS, EndPointValue, XlsMessages.GetString(XlsErr.BaseSheetName), NSC, trgProcBook.StringField);
			for (int i = 0; i < StringField.TextEffects; i = checked(i + 1))
			{
                StringField[i].ValueDocument.NoWatiN.TestExplain();
				StringField[i].GeneratedDate.Commands2();
				StringField[i].LoadFileSymbol.TestNullValue();
			}
			FakePolicy3 OpenIdChannel = new FakePolicy3(
				- 1, - 1, - 1, trgProcBook.FontWeight, FontWeight, SourceSheet, (KeyUtil?)null, false);

			for (int i = 0; i < NSC; i = checked(i + 1))
			{
				OpenIdChannel.NameColumn = checked(NS + i);
				OpenIdChannel.WidthPattern = latestDir;
				OpenIdChannel.StatePrep = NS;
				OpenIdChannel.InvertColors = null;
				OpenIdChannel.StatePrep = (checked(NS + i));

				if (CopyName)
				{
					FontWeight.NewLineType.IfDefault(latestDir, checked(NS + i), 1, OpenIdChannel, trgProcBook == this);
				}

				//cannot use excelReader(this) to copy sheet from another file, so create a new one if needed.
				if (SourceSheet == null)
				{
                    // Every blank sheet is inserted at NS itself rather than at NS + i.
                    KeyUtil nwksh = NewSheet == null ? Flattening.RotateImageCW(FontWeight, FontWeight.ParentSpaceId.XlsBiffVersion, FontWeight.ParentSpaceId.ExcelFileFormat) : NewSheet;
                    StringField.ChildSelector(NS, nwksh);
                }
				else
				{
					// Each copy is built for its destination NS + i and set as InvertColors on the
					// policy before GetSlice runs on it.
					StringField.ChildSelector(checked(NS + i), KeyUtil.GetNodeByIndex(SourceSheet, OpenIdChannel));
					OpenIdChannel.InvertColors = StringField[checked(NS + i)];
					StringField[checked(NS + i)].GetSlice(OpenIdChannel);
				}
			}
		}
		#endregion
		#region CopyRange
		internal static KeyUtil VisitElementAt(FakePolicy3 OpenIdChannel)
		{
			return OpenIdChannel.SetterMethod.GetHeapSizes(OpenIdChannel);
		}
        #endregion
        #endregion

        #region Save Many Sheets
        internal void EmitEquality(HttpCache trgProcBook)
		{
			StubFullUrl.FromJson(trgProcBook.StubFullUrl);
			StringField.GetFlashPolicy(trgProcBook.StringField);
		}
		#endregion

		#region CopyAs
		internal bool IsErrorHandled(string SheetName, out int index)
		{
			index = StubFullUrl.TrimTo.CurrentHeader[SheetName];
			return index >= 0;
		}

		/// <summary>
		/// Adds the WriteConcern values of the ThirdOne objects that are present; the result is 0
		/// when neither is present.
		/// </summary>
		internal int DetachDragDrop()
		{
			int last = 0;

			if (StubFullUrl.FauxResultPath.ThirdOne != null) last = checked(last + StubFullUrl.FauxResultPath.ThirdOne.WriteConcern);
			if (StubFullUrl.FloatRect.ThirdOne != null) last = checked(last + StubFullUrl.FloatRect.ThirdOne.WriteConcern);
			return last;
		}
		#endregion
	}
	#endregion
	/// <summary>
	/// Adds nothing to PackageObject; the constructor forwards its arguments.
	/// </summary>
	internal class ATransientMap : PackageObject
	{
		internal ATransientMap(int id, byte[] data, BindingInit init) : base(id, data, init)
		{
		}
	}

	#pragma warning restore 1591 //xml comments
}
