/*
 * Holds a workbook in memory as one names section and an indexed collection of sheet sections, and
 * runs loading, saving and structural edits over both. Loading goes through AnyNumber, which reads
 * records from a VenueResponse, or through CacheFileInfo, which reads from a MyController. Each
 * load first clears Variant10, then builds the sections, then finishes in TestNullValue. The full
 * save path, CompleteNonRaw, runs Shorthand to settle names, sheet names and visibility, then
 * computes stream offsets before names and sheets write themselves. Range edits check their
 * bounds, build an MvxImageCache for the operation, and apply it to the sheets and then to the
 * names section.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region VenuePage
    internal class VenuePage
	{
		#region Fields
		/// <summary>
		/// Filter given at construction. DisableAsync passes it to GetRepl, RenderFont and
		/// AddNamespaces, and InvokePartial keeps it.
		/// </summary>
		[Borrower]
		readonly OptionAction origStream;

        /// <summary>
        /// The names section, exposed as ReferenceList; InvokePartial replaces it.
        /// </summary>
        IsNotPartial names;

        /// <summary>
        /// BuildHttpQuery clears this at the start of each load. It is set true once the names
        /// section has been read and again when TestNullValue finishes.
        /// </summary>
        internal bool Variant10;

        /// <summary>
        /// Contains the worksheets of the excel sheets.
        /// </summary>
        OffOnConverter sheets; 
		#endregion

		#region Constructors
		/// <summary>
		/// Starts with an empty names section built from xls and an empty sheet collection; the
		/// load paths, VerifyArgument and UseIfValid add sheets later.
		/// </summary>
		internal VenuePage(ExcelFile xls, OptionAction filter)
		{
			names = new IsNotPartial(xls);
			sheets = new OffOnConverter();
			origStream = filter;
		}
		#endregion
		
		#region Properties
		/// <summary>
		/// Same object as the names field, so a replacement made by InvokePartial shows here at
		/// once.
		/// </summary>
		internal IsNotPartial ReferenceList
		{
			get {return names;}
		}

        /// <summary>
        /// Sheet collection indexed from 0; UpdateObject is its count.
        /// </summary>
        internal OffOnConverter IsoDateLocal
		{
			get {return sheets;}
		}
		#endregion

        #region Methods
        internal bool TestNaN(int sheetNo)
        {
            return IsoDateLocal[sheetNo] is ToDoStrings;
        }

        internal TSheetType UpdateOne(int sheetNo)
        {
            return IsoDateLocal[sheetNo].SpaRoom10;
        }

        internal ToDoStrings Conditions(int sheetNo)
        {
            return (ToDoStrings)IsoDateLocal[sheetNo];
        }

        /// <summary>
        /// Delegates to InTimeZone on the names section.
        /// </summary>
        internal int TransformToCss(int nameIndex)
        {
            return ReferenceList.InTimeZone(nameIndex);
        }

        internal void OnStatus(int sheetNo, int prevSheetNo)
        {
            // Every sheet, prevSheetNo included, first gets GenResult(sheetNo, false).
            int sheetCount = IsoDateLocal.UpdateObject;
            for (int i = 0; i < sheetCount; i++)
            {
                IsoDateLocal[i].GenResult(sheetNo, false);
            }

            ReferenceList.ReadEventAsync(sheetNo, 0);
            ReferenceList.FindAndRemove(sheetNo, prevSheetNo);
            // This must come after the loop, or the loop's false call would overwrite the true one
            // for prevSheetNo.
            IsoDateLocal[prevSheetNo].GenResult(sheetNo, true);
        }



        /// <summary>
        /// Calls GetBsonBuilder on every sheet. TestNullValue uses it after loading, and
        /// GetPageRanges makes the same call per sheet before its other steps.
        /// </summary>
        internal void MatchesRequest()
        {
            for (int init = 0; init < IsoDateLocal.UpdateObject; init++)
            {
                IsoDateLocal[init].GetBsonBuilder();
            }
        }


        /// <summary>
        /// Calls AddLocal on every sheet; TestNullValue runs it right after MatchesRequest.
        /// </summary>
        internal void Optimize()
        {
            for (int i = 0; i < IsoDateLocal.UpdateObject; i++)
            {
                IsoDateLocal[i].AddLocal();
            }
        }

        /// <summary>
        /// For each sheet, runs a fixed sequence of per-sheet updates, giving PopMode the names
        /// section's InitString and the sheet's own index. Shorthand and TestMongoDB call this
        /// after Base64Member, so any generated sheet names are already in place.
        /// </summary>
        internal void GetPageRanges()
        {
            for (int init = 0; init < IsoDateLocal.UpdateObject; init++)
            {
                IsoDateLocal[init].GetBsonBuilder();
                sheets[init].IfUrlContains();
                sheets[init].PopMode(ReferenceList.InitString, init);
                sheets[init].TheRights.BuildRegex();
                sheets[init].InputQueue.LowerBound();
            }
        }

        internal void GetBlendOps()
        {
            // Hands this page to the names section's VolumeInfo.
            names.VolumeInfo.SetDocumentId(this);
        }

        void TestStrictRead()
        {
            // Hands this page to the names section's ArgListAccess.
            names.ArgListAccess.UpdateQuery(this);
        }

        /// <summary>
        /// Forwards to ReferenceList.Important. The flag lives in the names section, so it is lost
        /// when InvokePartial replaces that section.
        /// </summary>
        internal bool FailureReason
        {
            get
            {
                return ReferenceList.Important;
            }
            set
            {
                ReferenceList.Important = value;
            }
		}

        /// <summary>
        /// Drops all sheets and starts a new names section built from the current InitString;
        /// origStream and Variant10 stay as they were.
        /// </summary>
        internal void InvokePartial()
		{
            names = new IsNotPartial(ReferenceList.InitString);
			sheets = new OffOnConverter();
		}

        void BuildHttpQuery(EnableAll ToolLayer, TProtection Checkout)
        {
            // Runs at the start of both load paths, before any section is built.
            Variant10 = false;
        }

        void StopRunner(VenueResponse EndKey)
        {
            EndKey.FindDraftOrder();
            bool eventDrawn = false; //must be initialized here, as it could be used by the next sheet.
            // Stops when AfterRequest is set or the current record type is 0; the break at the end
            // of the loop also stops it once the declared sheet count is reached.
            while (!EndKey.AfterRequest && EndKey.EmptySelection.Combine != 0)
            {
                int rectype = EndKey.EmptySelection.Combine;
                HostLogger recordInfo = EndKey.NodeAt();

                if (rectype == 0x0809 || eventDrawn)
                {
                    //First we find if a partial sheet contains rows in this one.
                    if (eventDrawn)
                    {
                        EndKey.ReadyForText();
                        int newShIndex;
                        int sheetsCount = sheets.UpdateObject;
                        // AutoMapClass may pad the sheets with empty ones or cancel; when it
                        // cancels, the whole load ends here.
                        if (!AutoMapClass(EndKey.GetMemberCall, out newShIndex)) return;

                        if (newShIndex > sheetsCount || recordInfo == null) //this sheet continues in other place.
                        {
                            // The reader is repositioned with SetMargins and the section header is
                            // read again; a header still missing after that means the stream is
                            // invalid.
                            EndKey.SetMargins(newShIndex, names);
                            EndKey.FindDraftOrder();
                            recordInfo = EndKey.NodeAt();
                            if (recordInfo == null) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
                        }
                    }

                    // The index the new section will get, which is the sheet count before NoCache
                    // adds it.
                    EndKey.T2CommitPos = sheets.UpdateObject;

                    switch (recordInfo.OutputProp)
                    {
                        case 5:
                            ReferenceList.FindByCode(EndKey, recordInfo);
                            Variant10 = true;
                            if (EndKey.GetMemberCall != null)
                            {
                                EndKey.GetMemberCall.RemoveEnd();
                                eventDrawn = true;
                            }
                            break;

                        case 16:
                            // NoCache appends the new section and returns its index, and the
                            // section then reads its own records at once.
                            sheets[sheets.NoCache(new ToDoStrings(ReferenceList, false, false, Guid.NewGuid()))].FindByCode(EndKey, recordInfo);
                            break;

                        case 32:
                            sheets[sheets.NoCache(new FakeRequest(ReferenceList, false, false, false, Guid.NewGuid()))].FindByCode(EndKey, recordInfo);
                            break;

                        case 64:
                            sheets[sheets.NoCache(new UpdateDocument(ReferenceList, false, false, Guid.NewGuid()))].FindByCode(EndKey, recordInfo);
                            break;

                        default:
                            sheets[sheets.NoCache(new ModuleRefTable(ReferenceList, false, false, Guid.NewGuid()))].FindByCode(EndKey, recordInfo);
                            break;
                    }

                    if (EndKey.GetMemberCall != null)
                    {
                        // ViewRenderers ends the read, after the sheets are padded up to the count
                        // the names section declares.
                        if (EndKey.GetMemberCall.ViewRenderers)
                        {
                            VerifyArgument(names.FillColor);
                            return;
                        }
                        // Otherwise, unless Placement is set, GetHRESULT receives the number of
                        // sheets read so far.
                        if (!EndKey.GetMemberCall.Placement && sheets.UpdateObject > 0) EndKey.GetMemberCall.GetHRESULT(sheets.UpdateObject);
                    }
                }
                else if (rectype != 0x000A)
                {
                    XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
                }
                // Example: with FillColor 3 the loop stops right after the third sheet is added;
                // while FillColor is still 0 it keeps going.
                if (ReferenceList.FillColor > 0 && ReferenceList.FillColor <= sheets.UpdateObject) break;
            }
        }

        /// <summary>
        /// Builds the workbook from a MyController. The names section is filled first, from the
        /// filter stream and then from this sheet's own data, and it must end with a positive
        /// FillColor. Further sheets are then read one at a time, each added through ToUTCTime, for
        /// as long as AutoMapClass returns an index below FillColor. RichStatus comes from
        /// QueryFormatter.
        /// </summary>
        void DisableAsync(MyController Bodies, out bool RichStatus)
		{
			List<string> namesToImport = new List<string>();
			List<string> arraysToImport = new List<string>();

			// QueryFormatter also collects the names and arrays that are imported only after the
			// other parts of the names section are built.
			Bodies.QueryFormatter(ReferenceList, namesToImport, arraysToImport, out RichStatus);

			//from other sheets
			Bodies.GetRepl(origStream);
			Bodies.RenderFont(origStream);
			Bodies.AddNamespaces(origStream);

			//From this sheet
			Bodies.NameStartsWith(ReferenceList);
			Bodies.FindOnPath(ReferenceList.TmpComment);
			Bodies.GenAssignLocal(ReferenceList.RecordsCount);
			Bodies.SetForeground(ReferenceList);
			Bodies.BoundLerp(ReferenceList);
			Bodies.NotifyPaused(ReferenceList);
			Bodies.ReadUInt64(ReferenceList);
			ReferenceList.LoadedSchemas.LineDown1(ReferenceList.FillColor);


			// Names are imported one by one, then arrays as a group, both after every part above.
			foreach (string s in namesToImport) Bodies.DoImpersonate(ReferenceList, s);
			Bodies.StartAttaching(ReferenceList, arraysToImport);
			Bodies.ShowView(ReferenceList);

			Bodies.GetNavigator(ReferenceList);
			Bodies.InitSkills(ReferenceList);

			ReferenceList.Test2142Case2(true);

			ReferenceList.GetPrimaryKeys();

			Variant10 = true;

			// A workbook that declares no sheets is rejected.
			if (ReferenceList.FillColor <= 0) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);

			if (Bodies.IgnoreFinal != null)
			{
				Bodies.IgnoreFinal.RemoveEnd();
				// ViewRenderers means reading stops after the names section, and the declared
				// sheets are created empty.
				if (Bodies.IgnoreFinal.ViewRenderers)
				{
					VerifyArgument(names.FillColor);
					return;
				}
			}

			Bodies.DeleteObject();

			int newShIndex = 0;
			// Each round reads one sheet. The loop ends when AutoMapClass cancels or returns an
			// index at or past FillColor.
			while (true)
			{
				Bodies.Alternating(); 
				if (!AutoMapClass(Bodies.IgnoreFinal, out newShIndex)) break;
				if (newShIndex < ReferenceList.FillColor)
				{
					Bodies.ToUTCTime(ReferenceList.PushPosition(newShIndex), sheets, ReferenceList);
					// ToUTCTime appended the sheet just read, so it is the last in the collection.
					sheets[sheets.UpdateObject-1].ReplaceItem();

					if (Bodies.IgnoreFinal != null)
					{
						// GetHRESULT receives newShIndex + 1; for example, 3 after the sheet at
						// index 2.
						if (!Bodies.IgnoreFinal.Placement) Bodies.IgnoreFinal.GetHRESULT(newShIndex + 1);
					}
				}
				else break;
			}

			Bodies.PutBlockAsync();
		}

		/// <summary>
		/// Checks if the sheet we are reading has needs to be added before the current one on the collection.
		/// </summary>
		/// <returns>False to cancel the sheet read.</returns>
		bool AutoMapClass(ForeignKey WriterSettings, out int newGDIList)
		{
			// The default result is the next free index, used as it is when no padding is needed.
			newGDIList = sheets.UpdateObject;

			//if WriterSettings==null -> it means that all the rows of the sheet have been read (EOF)
			if (WriterSettings == null) return true;

			// A request that is cancelled or has no name stops the read, after the sheets are
			// padded up to the declared count.
			if (WriterSettings.ViewRenderers ||  string.IsNullOrEmpty(WriterSettings.DumpResponse)) 
			{
				VerifyArgument(names.FillColor);
				return false;
			}
            // Looks up the target sheet's index by name in the names section.
            int newSheetIndex = names.MethodGroup.LocalSettings.KeyTypeName(WriterSettings.DumpResponse);

            // An index below the current count means that sheet has already been read.
            if (newSheetIndex < sheets.UpdateObject) XlsMessages.ThrowException(XlsErr.SheetAlreadyProcessed, WriterSettings.DumpResponse);

            // Example: with 2 sheets read and the name at index 4, VerifyArgument adds empty
            // sheets 2 and 3, and the out value becomes 4.
            if (newSheetIndex > sheets.UpdateObject)
			{
				VerifyArgument(newSheetIndex);
				newGDIList = newSheetIndex;
			}

			WriterSettings.LockObj = false;
			return true;
		}

		/// <summary>
		/// verifies that a sheet is at least the right index.
		/// </summary>
		private void VerifyArgument(int InitCount)
		{
			for (int i = sheets.UpdateObject; i < InitCount; i++)
			{
				NewImageDialog no = new ToDoStrings(names, false, false, Guid.NewGuid());
				sheets.NoCache(no);
				no.ReplaceItem();
			}
		}

        void TestNullValue(TProtection SASToken, GROUP_AFFINITY TextLength, CookieState DocComment)
		{
			// Last step shared by both load paths, run once all sheets are in place.
			DocComment.AskForLocation();
			if (ReferenceList.UserAgent.Int64Value.LazyCollection != null) ReferenceList.UserAgent.Int64Value.LazyCollection.CurrentEntries.AssertType();

			MatchesRequest();
			Optimize();

			// The value of TwoFactorSms is copied into the protection only when the reader
			// supplied a GROUP_AFFINITY.
			if (TextLength != null) SASToken.OpenPassword =TextLength.TwoFactorSms;
			//so far the sheets all loaded, and the offsets are known.

			Variant10 = true;
		}

        internal void AnyNumber(VenueResponse RequestGender, TProtection StatusBarText)
		{
			// Load from a record stream. Here GetUnvisited runs before the records are read,
			// whereas CacheFileInfo calls it after DisableAsync.
			BuildHttpQuery(RequestGender, StatusBarText);
			ReferenceList.ResponseFlag.GetUnvisited();
			StopRunner(RequestGender);

			TestNullValue(StatusBarText, RequestGender.UnknownOption, RequestGender.Iteration);
		}

        internal void CacheFileInfo(MyController OfficeLocation, TProtection SnapshotTime, out bool MoveTimeSpan)
		{
			// Load from a MyController; MoveTimeSpan is the flag QueryFormatter produces.
			BuildHttpQuery(null, SnapshotTime);
			DisableAsync(OfficeLocation, out MoveTimeSpan);
			ReferenceList.ResponseFlag.GetUnvisited();
			TestNullValue(SnapshotTime, OfficeLocation.IndexValue, OfficeLocation.CoreService);
		}

        void GetSizeInBytes(GROUP_AFFINITY IsInvalid, bool HttpOnly)
		{
			// Gives each sheet its stream offset. The names section's GetFlags gives the offset of
			// sheet 0, and each sheet's GetFlags is added to reach the next one. Example: 1000
			// from the names and 500 from sheet 0 put sheet 0 at 1000 and sheet 1 at 1500.
			ReferenceList.Addresses.ValidateSecret();

			long curOffset = ReferenceList.GetFlags(IsInvalid, HttpOnly);

			// The count declared in the names section must match the collection, or
			// ErrExcelInvalid is raised.
			if (ReferenceList.FillColor != IsoDateLocal.UpdateObject) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			for (int i = 0; i < ReferenceList.FillColor; i++)
			{
				ReferenceList.AsLine(i, curOffset);
				curOffset += IsoDateLocal[i].GetFlags(IsInvalid, HttpOnly);
			}
		}

        void MultipleWhere(int SourceTypes, TXlsCellRange RemovedItems, GROUP_AFFINITY IsNotNull, bool DateRangeType)
        {
            // One-sheet version: only sheet SourceTypes gets an offset, taken from the names
            // section's GetContents for that sheet and range.
            ReferenceList.Addresses.ValidateSecret();

            long curOffset = ReferenceList.GetContents(SourceTypes, RemovedItems, IsNotNull, DateRangeType);
            if (ReferenceList.FillColor != IsoDateLocal.UpdateObject)
                XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
            ReferenceList.AsLine(SourceTypes, curOffset);
        }

        void Base64Member()
		{
            // Runs only when names.Outputs is set, and gives each sheet that has an empty name a
            // unique one.
            if (!names.Outputs) return;

            // Names are compared without regard to case, against every existing sheet name and
            // RangeStop.
            HashSet<string> usedSheetNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            usedSheetNames.Add(names.RangeStop); 
			for (int i = 0; i < sheets.UpdateObject; i++)
			{
				string sheetName = sheets[i].IntValue;
				if (sheetName.Length > 0) usedSheetNames.Add(sheetName);
			}

			for (int i = 0; i < sheets.UpdateObject; i++)
			{
				if (sheets[i].IntValue.Length == 0)
				{
                    string sheetName = names.WriteChunk(i); 
					int count = 0;
					string baseName = "";
                    // A candidate that is already taken, or that CreateIsFalse rejects, is
                    // replaced by a base name from TestFromUrl, and numbered forms of it are tried
                    // after that.
                    while (usedSheetNames.Contains(sheetName) || !OpenInput.CreateIsFalse(sheetName, false))
					{
                        if (baseName == "") baseName = OpenInput.TestFromUrl(sheetName);
						// The first retry uses the bare base name, and the next one uses base +
						// "1", then base + "2", and so on.
						if (count == 0) sheetName = baseName; else sheetName = baseName + count.ToString();
						if (count > sheets.UpdateObject + 10) FlxMessages.ThrowException(FlxErr.ErrInternal);//Sanity check. This should never happen.
						count++;
					}
					sheets[i].EnterIdle(sheetName, true);
					// Added to the set so later unnamed sheets cannot get the same name.
					usedSheetNames.Add(sheetName);
				}
			}
		}

        void SetRegisters()
		{
			// For each entry of names.ColorOutLow, checks sheet visibility and corrects the linked
			// sheet index.
			for (int setArea = 0; setArea < names.ColorOutLow.Length; setArea++)
			{
				int firstVisible = -1;

				//find visible sheets
				for (int i = sheets.UpdateObject - 1; i >= 0; i--)
				{
					if (names.GetTaskWebLink(i) == TXlsSheetVisible.Visible) firstVisible = i;
					else
					{
                        if (sheets[i].HeaderExpose(setArea))
                            XlsMessages.ThrowException(XlsErr.ErrHiddenSheetSelected);
					}
				}

				if (firstVisible == -1) XlsMessages.ThrowException(XlsErr.ErrNoSheetVisible);

				int linkedSheet = names.RunStep2(setArea);
				// An index from RunStep2 that is out of range, or that points at a sheet that is
				// not visible, is reset to firstVisible.
				if (linkedSheet < 0 || linkedSheet >= sheets.UpdateObject || names.GetTaskWebLink(linkedSheet) != TXlsSheetVisible.Visible)
                    names.ReadEventAsync(setArea, firstVisible);
            }
		}


        void CreateFunc()
        {
            names.HasStackTrace.GetSummary();
        }
		#endregion

		#region Public Methods


        /// <summary>
        /// Full save. Shorthand runs first, then the offsets, so the offsets set through AsLine are
        /// in place before the names section and then the sheets write themselves.
        /// </summary>
        internal void CompleteNonRaw(PlainStylizer CallLocation, ProdTypeB HasInput)
		{
			Shorthand();
            GetSizeInBytes(CallLocation.NullableDate, HasInput.AllLayouts);
            names.ItemEqual3(CallLocation, HasInput);
            sheets.ExtraMetaData(CallLocation, HasInput);
		}

		/// <summary>
		/// Updates offsets, reference names and sheet names, but does not save to the stream.
		/// </summary>
        internal void Shorthand()
		{
			// VolumeInfo and ArgListAccess get this page before sheet names are filled in.
			// SetRegisters runs last, after MakeReadOnly on the names section.
			TestStrictRead();
			GetBlendOps();
			Base64Member();
			GetPageRanges();
			CreateFunc();
			names.Scheduler.CreateBindings();
			names.MakeReadOnly();
			SetRegisters();
		}

        /// <summary>
        /// Writes names and then sheets to Regular, both through one MyArray built over the names
        /// section. Unlike CompleteNonRaw, it runs neither Base64Member nor the offset step.
        /// </summary>
        internal void FromStrings(BlobHeapBuffer Regular)
        {
            GetPageRanges();
            SetRegisters();

			MyArray serializer = new MyArray(names);

            names.RemoveMapFor(Regular, serializer);
            sheets.GetTemplate(Regular, serializer);
        }

        /// <summary>
        /// Saves only sheet LastSegment, limited to range RemovePrefix. Offsets are computed for
        /// that sheet alone, and InsertedText.Invmask is pointed at the sheet before it writes.
        /// </summary>
        internal void TestMongoDB(PlainStylizer WriteRole, ProdTypeB InsertedText, int LastSegment, TXlsCellRange RemovePrefix)
        {
            GetBlendOps();
            Base64Member();
            GetPageRanges();
            MultipleWhere(LastSegment, RemovePrefix, WriteRole.NullableDate, InsertedText.AllLayouts);

            names.GetServer(WriteRole, InsertedText, LastSegment, RemovePrefix);
            InsertedText.Invmask = sheets[LastSegment];
            sheets[LastSegment].GetServer(WriteRole, InsertedText, LastSegment, RemovePrefix);
        }

        internal void ExplicitUnsafe()
		{
			int sheetCount = IsoDateLocal.UpdateObject;
			for (int i = 0; i < sheetCount; i++)
			{
                IsoDateLocal[i].AmbiguousMatch.ColumnText16();
			}
		}

        /// <summary>
        /// ComputeOffsets is set from the given lists while each sheet's cell list runs Intercept
        /// with its 1-based sheet number. The finally block resets it with nulls, so an exception
        /// does not leave the lists attached.
        /// </summary>
        internal void OnLoggedIn(ExcelFile IsPolymorphic, TUnsupportedFormulaList PointerAddress, CharSerializer<TCellAddressWithFileName> PointerRank)
        {
			IsPolymorphic.ComputeOffsets(PointerAddress, PointerRank, true);
			try
			{
				int sheetCount = IsoDateLocal.UpdateObject;
				for (int sheetIndex = 0; sheetIndex < sheetCount; sheetIndex++)
				{
					IsoDateLocal[sheetIndex].AmbiguousMatch.Intercept(IsPolymorphic, sheetIndex + 1);
				}
			}
			finally
			{
				IsPolymorphic.ComputeOffsets(null, null, true);
			}
        }

        internal void CredFree()
		{
			int sheetCount = IsoDateLocal.UpdateObject;
			for (int sheetIndex = 0; sheetIndex < sheetCount; sheetIndex++)
			{
				IsoDateLocal[sheetIndex].AmbiguousMatch.EchoTableEntry();
			}
		}

        /// <summary>
        /// Visits every cell with a formula in sheet dataSheet, columns from last to first. When
        /// buildFonts is true, only formulas for which IsDayExcluded is true go to ForAll.
        /// </summary>
        internal void BuildAllRoutes(int dataSheet, bool buildFonts)
        {
			MasterWithList cellList = IsoDateLocal[dataSheet].AmbiguousMatch;

            int rowCount = cellList.BoundType;
            for (int row = 0; row < rowCount; row++)
            {
                for (int col = cellList[row].Count - 1; col >= 0; col--)
                {
                    TextEngine formula = cellList[row][col].Abbreviated;
                    if (formula == null) continue;
                    if (buildFonts && !formula.IsDayExcluded()) continue;

                    cellList.ForAll(row, cellList[row][col].SecondaryColor, formula.RefFinder, cellList[row][col].LookupIndex, null);
                }
            }
        }


        /// <summary>
        /// Walks VolumeInfo from the last entry to the first and calls PutAll for each entry whose
        /// TestPushAll accepts LoadedSchemas. Walking backwards keeps the indices still to be
        /// visited unchanged if PutAll alters the list at i.
        /// </summary>
        internal void PushOptional()
        {
            for (int i = names.VolumeInfo.Changing - 1; i >= 0; i--)
            {
                if (names.VolumeInfo[i].TestPushAll(names.LoadedSchemas))
                {
                    names.VolumeInfo.PutAll(i, this);
                }
            }
        }

        internal void DummyEvent()
        {
            int sheetCount = IsoDateLocal.UpdateObject;
            for (int sheetIndex = 0; sheetIndex < sheetCount; sheetIndex++)
            {
                IsoDateLocal[sheetIndex].AmbiguousMatch.Primitives1();
            }
        }

        /// <summary>
        /// Makes each sheet active in turn, using the 1-based ActiveSheet, while its cell list
        /// processes rows 0 to BoundType - 1, then restores the sheet that was active before.
        /// </summary>
        internal void MergeDoc(ExcelFile ContextKey, bool TimeAcquiring, bool LanguageParser, double ResolutionUsec, int IsAuthorized, int Backend, int ReflectionEx, TAutofitMerged IntRange)
        {
            int active = ContextKey.ActiveSheet;

            int sheetCount = IsoDateLocal.UpdateObject;
            for (int sheetIndex = 0; sheetIndex < sheetCount; sheetIndex++)
            {
                ContextKey.ActiveSheet = sheetIndex + 1;

                IsoDateLocal[sheetIndex].AmbiguousMatch.TestTwoMinKeys(ContextKey, 0, -1, 0, IsoDateLocal[sheetIndex].AmbiguousMatch.BoundType - 1, TimeAcquiring,
                    LanguageParser, false, ResolutionUsec, IsAuthorized, Backend, ReflectionEx, IntRange);

                IsoDateLocal[sheetIndex].SetBufferState();
            }

            ContextKey.ActiveSheet = active;
        }
		#endregion
		#region Public Properties
        /// <summary>
        /// Inverse of QuotedString.JtSquare on the names section.
        /// </summary>
        internal bool ExternAliases
		{
			get {return !ReferenceList.QuotedString.JtSquare;}
			set { ReferenceList.QuotedString.JtSquare = !value; }
		}
		#endregion

        #region InsertDeleteCopy&Co

        /// <summary>
        /// Validates a copy or insert of range HttpSession to row MySyntaxErrors and column
        /// Layouts, repeated IsSpecialName times in rows and OptionTwo times in columns. It then
        /// applies the change to the sheets, then the names section, then the target sheet.
        /// </summary>
        internal void TestDeleteBy(int BirthdayDT, TXlsCellRange HttpSession, int MySyntaxErrors, int Layouts, int IsSpecialName, int OptionTwo, TRangeCopyMode OpenMethods, TFlxInsertMode Projects, bool IsStaticCall, TExcelObjectList FormsAuth)
        {
            // Rows fail when the range is inverted or negative, or the destination is outside
            // 0..Max_Rows. They also fail when a copy with a positive count lands inside
            // Top+1..Bottom, or when the last row written passes Max_Rows. Example: rows 10 to 19
            // copied 3 times to row 100 end at 100 + 10*3 - 1 = 129.
            if (HttpSession.Top > HttpSession.Bottom || HttpSession.Top < 0 || MySyntaxErrors > FlxConsts.Max_Rows ||
                (OpenMethods != TRangeCopyMode.None && IsSpecialName > 0 && HttpSession.Top < MySyntaxErrors && MySyntaxErrors <= HttpSession.Bottom ||
                MySyntaxErrors + (HttpSession.Bottom - HttpSession.Top + 1) * IsSpecialName - 1 > FlxConsts.Max_Rows || MySyntaxErrors < 0)) XlsMessages.ThrowException(XlsErr.ErrBadCopyRows, FlxConsts.Max_Rows + 1);

            // The same checks for columns, against Max_Columns.
            if (HttpSession.Left > HttpSession.Right || HttpSession.Left < 0 || Layouts > FlxConsts.Max_Columns ||
                OpenMethods != TRangeCopyMode.None && OptionTwo > 0 && HttpSession.Left < Layouts && Layouts <= HttpSession.Right ||
                Layouts + (HttpSession.Right - HttpSession.Left + 1) * OptionTwo - 1 > FlxConsts.Max_Columns || Layouts < 0) XlsMessages.ThrowException(XlsErr.ErrBadCopyCols, FlxConsts.Max_Columns + 1);

            // The sheet index must lie in 0..count - 1.
            if (BirthdayDT < 0 || BirthdayDT >= IsoDateLocal.UpdateObject) XlsMessages.ThrowException(XlsErr.ErrInvalidSheetNo, BirthdayDT, 0, IsoDateLocal.UpdateObject -1);

            MvxImageCache af = new MvxImageCache(BirthdayDT, BirthdayDT, BirthdayDT, ReferenceList, ReferenceList, IsoDateLocal, IsoDateLocal, IsStaticCall);
            af.Modulus = FormsAuth;
            sheets.BaseAdd(HttpSession, MySyntaxErrors, Layouts, IsSpecialName, OptionTwo, OpenMethods, Projects, af);
            ReferenceList.ExistsAsync(HttpSession, Projects, MySyntaxErrors, Layouts, IsSpecialName, OptionTwo, af);                
            // The destination column Layouts is passed as both column bounds, together with
            // whether any column copies were made.
            IsoDateLocal[BirthdayDT].UriToName(ReferenceList.InitString, BirthdayDT, HttpSession.Top, HttpSession.Bottom, Layouts, Layouts, OptionTwo > 0);
        }

        /// <summary>
        /// Changes range AllTypes of one sheet, with a row or column delta of 1 chosen by the
        /// insert mode.
        /// </summary>
        internal void CountFrom(int LoginName, TXlsCellRange AllTypes, TFlxInsertMode InstanceName, bool ValueIndex)
        {
            if (LoginName >= IsoDateLocal.UpdateObject || LoginName < 0) XlsMessages.ThrowException(XlsErr.ErrInvalidSheetNo, LoginName, 0, IsoDateLocal.UpdateObject - 1);

            MvxImageCache af = new MvxImageCache(LoginName, LoginName, LoginName, ReferenceList, ReferenceList, IsoDateLocal, IsoDateLocal, false);

            // NoneDown and NoneRight shift nothing. Only the sheet itself handles the range,
            // through MakeCaption when ValueIndex is true and SetJMCStatus otherwise.
            if (InstanceName == TFlxInsertMode.NoneDown || InstanceName == TFlxInsertMode.NoneRight)
            {
                if (ValueIndex)
                    IsoDateLocal[LoginName].MakeCaption(AllTypes);
                else
                    IsoDateLocal[LoginName].SetJMCStatus(AllTypes);                                    
                return;
            }
            
            int coldelta = 0;
            int rowdelta = 0;
            // ShiftRangeDown and ShiftRowDown use a row delta; every other mode uses a column
            // delta.
            if (InstanceName == TFlxInsertMode.ShiftRangeDown || InstanceName == TFlxInsertMode.ShiftRowDown)
                rowdelta = 1;
            else
                coldelta = 1;

            sheets.ListAllAsync(AllTypes, rowdelta, coldelta, af);
            ReferenceList.ProcessOne(AllTypes, rowdelta, coldelta, af);
            IsoDateLocal[LoginName].UriToName(ReferenceList.InitString, LoginName, AllTypes.Top, AllTypes.Bottom, AllTypes.Left, AllTypes.Right, coldelta > 0);     
        }

        /// <summary>
        /// Places range Frames of one sheet with its top-left at CommandSuffix, CallbackHash, and
        /// the whole block must fit. Example: a 5-row range sent to row Max_Rows - 3 would end at
        /// Max_Rows + 1, so it is rejected.
        /// </summary>
        internal void ApplyToAll(int OptionSet, TXlsCellRange Frames, int CommandSuffix, int CallbackHash, bool LongPrimitiveN)
        {
            if (Frames.Top > Frames.Bottom || Frames.Top < 0 || CommandSuffix + Frames.RowCount - 1 > FlxConsts.Max_Rows) XlsMessages.ThrowException(XlsErr.ErrBadMoveCall);
            if (Frames.Left > Frames.Right || Frames.Left < 0 || CallbackHash + Frames.ColCount - 1 > FlxConsts.Max_Columns) XlsMessages.ThrowException(XlsErr.ErrBadMoveCall);
            if (OptionSet >= IsoDateLocal.UpdateObject || OptionSet < 0) XlsMessages.ThrowException(XlsErr.ErrInvalidSheetNo, OptionSet, 0, IsoDateLocal.UpdateObject - 1);

            MvxImageCache af = new MvxImageCache(OptionSet, OptionSet, OptionSet, ReferenceList, ReferenceList, IsoDateLocal, IsoDateLocal, false);
            
            sheets.ReplyError(Frames, CommandSuffix, CallbackHash, af, LongPrimitiveN);
            ReferenceList.ShowUsage(Frames, CommandSuffix, CallbackHash, af);            
        }

        internal void GetFields(int MailSourceType, int MemoSaveFail)
        {    
            // MailSourceType may equal the sheet count, one past the last sheet. The names section
            // is updated before the sheet collection.
            if (MailSourceType > IsoDateLocal.UpdateObject) XlsMessages.ThrowException(XlsErr.ErrInvalidSheetNo, MailSourceType, 0, IsoDateLocal.UpdateObject);
            
            ReferenceList.TestMapUInt32(MailSourceType, MemoSaveFail, this);
            IsoDateLocal.KeyIsValid(MailSourceType, MemoSaveFail);                
       }

        internal void StartPlugins(int TypeSystem, int IsInteger, GcStats LockOwners)
        {
            ReferenceList.EmptyIsNull(TypeSystem, IsInteger, LockOwners);
            IsoDateLocal.SlashName(TypeSystem, IsInteger, LockOwners);
        }

        /// <summary>
        /// Builds a GcStats sized from VolumeInfo.Changing, fills it through StartPlugins and sets
        /// CachedResults before returning it.
        /// </summary>
        internal GcStats GetDecimal(int ChangeSets, int DefaultAnswer)
        {
            GcStats Result = new GcStats(ReferenceList.VolumeInfo.Changing, ReferenceList.LoadedSchemas, ReferenceList.VolumeInfo);
            StartPlugins(ChangeSets, DefaultAnswer, Result);
            Result.CachedResults = true;
            return Result;
        }



        /// <summary>
        /// Inserts AsDateTime sheets at OpenFailed. They are empty when SetIsSpecified is -1, or
        /// else copies of sheet SetIsSpecified from WeeklyToken, which defaults to this page.
        /// OpenFailed may equal the sheet count, which appends.
        /// </summary>
        internal void UseIfValid(bool Values4, int SetIsSpecified, int OpenFailed, int AsDateTime, VenuePage WeeklyToken, NewImageDialog Topics)
        {
            if (WeeklyToken == null || SetIsSpecified == -1) WeeklyToken = this;

            if (SetIsSpecified >= WeeklyToken.IsoDateLocal.UpdateObject) XlsMessages.ThrowException(XlsErr.ErrInvalidSheetNo, SetIsSpecified, -1, WeeklyToken.IsoDateLocal.UpdateObject - 1);
            if (OpenFailed > IsoDateLocal.UpdateObject) XlsMessages.ThrowException(XlsErr.ErrInvalidSheetNo, OpenFailed, 0, IsoDateLocal.UpdateObject);

            NewImageDialog SourceSheet = null;
            int SourceExtern = 0;
            if (SetIsSpecified >= 0)
            {
                SourceSheet = WeeklyToken.IsoDateLocal[SetIsSpecified];
                SourceExtern = WeeklyToken.ReferenceList.DoRound(SetIsSpecified);
            }

            int insertAt = SetIsSpecified; //in case we are inserting the same sheet we are copying from, the insert must be n+1, so the sheet is never empty.
            // Example: copying sheet 3 to position 1 twice within the same page gives insertAt 5,
            // because the source moves two places down.
            if (WeeklyToken == this && SetIsSpecified >= OpenFailed) insertAt += AsDateTime;

            // The names section is updated for the new sheets before any sheet is added.
            ReferenceList.FormatTimeSpan(OpenFailed, SourceExtern, XlsMessages.GetString(XlsErr.BaseSheetName), AsDateTime, WeeklyToken.IsoDateLocal);

            for (int i = 0; i < IsoDateLocal.UpdateObject; i++)
            {
                IsoDateLocal[i].AmbiguousMatch.Poly2Idx.SaveToBinary(); //Must do this before changing the sheets.
                IsoDateLocal[i].ColorDodge.ReadInt32();
                IsoDateLocal[i].EmptyParams.AutoRegister();
            }

            // One MvxImageCache serves every copy, and its fields are reset on each round.
            MvxImageCache init = new MvxImageCache(-1, -1, -1, WeeklyToken.ReferenceList, ReferenceList, SourceSheet, null, false);
            for (int i = 0; i < AsDateTime; i++)
            {
                init.NamespaceStack = OpenFailed + i;
                init.LiteralDecimal = insertAt;
                init.Applies = OpenFailed;
                init.Padding = null;
                init.Applies = OpenFailed + i;

                // When Values4 is set, VolumeInfo entries are also copied for each new sheet.
                if (Values4) ReferenceList.VolumeInfo.GetCref(insertAt, OpenFailed + i, 1, init, WeeklyToken == this);                

                if (SourceSheet == null)
                {
                    // Empty sheets are all inserted at OpenFailed, so each one pushes the ones
                    // inserted before it to higher indices.
                    NewImageDialog newNo = Topics == null ?  ToDoStrings.GetEncoder(ReferenceList, ReferenceList.InitString.XlsBiffVersion, ReferenceList.InitString.ExcelFileFormat) : Topics;
                    IsoDateLocal.GetCoClass(OpenFailed, newNo);
                }
                else
                {
                    // Copies go to consecutive indices. Each new sheet is stored in init.Padding
                    // before GetTodoHtml runs on it.
                    IsoDateLocal.GetCoClass(OpenFailed + i, NewImageDialog.GetBase(SourceSheet, init));
                    init.Padding = IsoDateLocal[OpenFailed + i];
                    IsoDateLocal[OpenFailed + i].GetTodoHtml(init);
                }
            }
        }
        #endregion

        internal static NewImageDialog GetColors(MvxImageCache Preferred)
        {
            // Asks DisposeBuffer on the cache for the sheet, passing the cache itself.
            return Preferred.DisposeBuffer.ColumnInt64(Preferred);
        }

        internal void TestCode(VenuePage OffsetWidth)
        {
            // Hands the other page's names section and sheets to this page's matching objects.
            names.AtomHexDigit(OffsetWidth.names);
            sheets.ProcessOptions(OffsetWidth.sheets);
        }

		/// <summary>
        /// Finds a sheet by name and returns its number.
        /// </summary>
        internal bool MakeParameters(string CurrentHeader, out int IsModified)
        {
            // The lookup gives a negative index when the name is not found; IsModified holds the
            // lookup result either way.
            IsModified = names.MethodGroup.LocalSettings[CurrentHeader];
            return IsModified >= 0;
        }

        internal int ExecuteView()
        {
            // Adds the CreditText of both ControllerName entries, skipping any that is null; the
            // result is 0 when both are absent.
            int ret = 0;
            if (names.UserAgent.ControllerName != null) ret += names.UserAgent.ControllerName.CreditText;
            if (names.StringC.ControllerName != null) ret += names.StringC.ControllerName.CreditText;
            return ret;
        }        
    }   
	#endregion    
}
