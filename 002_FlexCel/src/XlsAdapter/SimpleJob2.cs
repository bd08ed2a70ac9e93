/*
 * Holds the state of a chart sheet, reported as TSheetType.Chart, on top of the shared OutputCache
 * state. MoveViewUp writes the inherited and chart-specific parts in a fixed order, and
 * PrepareRequest adds up their sizes. Both skip null parts and leave out the per-row entries and
 * Optimize when UseProxy is set. FindConverter and AddBorder together produce copies. The image
 * overrides keep a list of anchor records in a HavingClause taken from Minimized, or from the
 * first chart in SendSignal, in step with images being added or removed.
 */
using System;
using System.Linq;
using FlexCel.Core;
using FlexCel.XlsAdapter.Serialization;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
	internal class SimpleJob2: OutputCache
    {
        [Serialize] internal AQueryClause RepoStatus;
        [Serialize] internal JObject CacheName;
        [Serialize] internal ProcSymMips FoldingManager;
        [Serialize] internal TDrawingObjectData Commiting;
        [Serialize] internal FakeConsumer Credentials;
        [Serialize] internal PluginLoader HandlerBMock;
        [Serialize(typeof(MongoUtils))] internal MongoUtils Placed;
        [Serialize] internal int ToAs2Pattern;
        [Serialize(typeof(LeafCmplx128))] internal LeafCmplx128 NamedValue;

        /// <summary>
        /// Carried into every clone; when true, MoveViewUp and PrepareRequest leave out the
        /// GenderRow entries and Optimize.
        /// </summary>
        [Serialize] internal bool UseProxy;

        /// <summary>
        /// Receives Frames.Loadsize in AreCompatible, which then clears it on Frames.
        /// </summary>
        internal ItemsSample Compact;

        /// <summary>
        /// Placed and NamedValue are created here, so UnApply, AddBorder and MoveViewUp can use
        /// them without null checks.
        /// </summary>
        public SimpleJob2(Model4 SyntaxErrors, bool DisplayText, bool Rotate180, bool Callstack, Guid AccessorAdd)
            : base(SyntaxErrors, Rotate180, Callstack, AccessorAdd, false) 
        {
            UseProxy = DisplayText;
            Placed = new MongoUtils(null);

            NamedValue = new LeafCmplx128();
        }

        /// <summary>
        /// Runs the first constructor with both remaining flags false, then sets Minimized and runs
        /// UnApply, which relies on the Placed that constructor made.
        /// </summary>
        public SimpleJob2(Model4 DeviceType, bool SiteBase, MockDataReader Succeeded, Guid TypeElements)
            : this(DeviceType, SiteBase, false, false, TypeElements)
        {
            Minimized = Succeeded;
            UnApply();
        }

        /// <summary>
        /// Passes UseProxy on, so the new chart starts with the same setting.
        /// </summary>
        protected override OutputCache FindConverter(Model4 Projects, bool MaximumValue, bool UsingScope, Guid InitialValue)
        {
            return new SimpleJob2(Projects, UseProxy, MaximumValue, UsingScope, InitialValue);
        }


        protected override void AddBorder(OutputCache Deletejob, CreateBug EmptyTemplate, bool CamelCased)
        {
            // Expects the target to be a SimpleJob2 as FindConverter creates; any other type
            // throws InvalidCastException.
            SimpleJob2 r = (SimpleJob2)Deletejob;

            // Each optional part is copied through ItemsSample.CreateMatch with the same template;
            // Placed and NamedValue use their own copy routines, and the two value fields are
            // assigned directly.
            r.CacheName = (JObject)ItemsSample.CreateMatch(CacheName, EmptyTemplate);
            r.FoldingManager = (ProcSymMips)ItemsSample.CreateMatch(FoldingManager, EmptyTemplate);
            r.RepoStatus = (AQueryClause)ItemsSample.CreateMatch(RepoStatus, EmptyTemplate);
            r.Commiting = (TDrawingObjectData)ItemsSample.CreateMatch(Commiting, EmptyTemplate);
            r.Credentials = (FakeConsumer)ItemsSample.CreateMatch(Credentials, EmptyTemplate);
            r.HandlerBMock = (PluginLoader)ItemsSample.CreateMatch(HandlerBMock, EmptyTemplate);

            r.Placed = Placed.ApplyDefaults(EmptyTemplate);

            r.NamedValue = EnterStopping(NamedValue, EmptyTemplate);
            r.ToAs2Pattern = ToAs2Pattern;
            r.UseProxy = UseProxy;
        }

        #region Properties
        internal override TSheetType CorAppDomain2 { get { return TSheetType.Chart; } }

        #endregion

        internal override void BuildCookie()
        {
            UnApply();
        }

        protected void UnApply()
        {
            ReadStringInfo();

            // Replaces CbThunk with CSharp4 and leaves every other IsPersistent value as it is.
            if (FnDo1.IsPersistent == QSimMeasure.CbThunk) FnDo1.IsPersistent = QSimMeasure.CSharp4;

            Placed.SetFlags();
        }

        internal void MoveViewUp(MessageOpcode SourceTypes, AMapEntry TimeLocked, TXlsCellRange HasCoordinates)
        {
			// Throws before this method writes anything when either IncludeGym or Frames is
			// missing.
			if (IncludeGym == null || Frames == null) XlsMessages.ThrowException(XlsErr.ErrSectionNotLoaded);

			// Parts are written in a fixed order, and optional parts only when non-null;
			// PrepareRequest applies the same null checks when sizing.
			IncludeGym.GetProfile(SourceTypes, TimeLocked, 0);

            if (CurLineEnd.TestValue.SettingFilter != null) CurLineEnd.TestValue.SettingFilter.GetProfile(SourceTypes, TimeLocked, 0);
            if (Associations != null) Associations.GetProfile(SourceTypes, TimeLocked, 0);
			CustomList.Tailoff(SourceTypes, TimeLocked, 0);
			Preferred.BodyAsXml(SourceTypes, TimeLocked);
            if (RepoStatus != null) RepoStatus.GetProfile(SourceTypes, TimeLocked, 0);
			FnDo1.AddressFrom(SourceTypes, TimeLocked, Guid.Empty);
            if (ReferenceId != null) ReferenceId.GetProfile(SourceTypes, TimeLocked, 0);
            if (CacheName != null) CacheName.GetProfile(SourceTypes, TimeLocked, 0);
			Execute.TestInt64Shell(SourceTypes, TimeLocked);

            if (FoldingManager != null) FoldingManager.GetProfile(SourceTypes, TimeLocked, 0);
            if (Commiting != null) Commiting.GetProfile(SourceTypes, TimeLocked, 0);
            if (Credentials != null) Credentials.GetProfile(SourceTypes, TimeLocked, 0);
            if (HandlerBMock != null) HandlerBMock.GetProfile(SourceTypes, TimeLocked, 0);

			SendSignal.BodyAsXml(SourceTypes, TimeLocked);
			CsvQuotingMode.Backslashes(SourceTypes, ToAs2Pattern);
			Minimized.OpenBrace(SourceTypes, TimeLocked);
            Placed.IsTypeOf(SourceTypes, TimeLocked);

			// HasCoordinates reaches only Optimize.Redefine; DoDeleteTask passes null for it.
			if (!UseProxy)
			{
				for (int j = 0; j < GenderRow.Length; j++)
				{
					GenderRow[j].SkipValue(SourceTypes, TimeLocked, false);
				}
				
				Optimize.Redefine(SourceTypes, TimeLocked, HasCoordinates);
			}

            if (IteratorBody != null) IteratorBody.GetProfile(SourceTypes, TimeLocked, 0);

            NamedValue.Tailoff(SourceTypes, TimeLocked, 0);
			TfPos2.Tailoff(SourceTypes, TimeLocked, 0);
			Female.Tailoff(SourceTypes, TimeLocked, 0);
			InlineTok.Tailoff(SourceTypes, TimeLocked, 0);
			// Frames is written last.
			Frames.GetProfile(SourceTypes, TimeLocked, 0);


        }

        internal override void DoDeleteTask(MessageOpcode VolumeInfo, AMapEntry LeaseId)
        {
            MoveViewUp(VolumeInfo, LeaseId, null);
        }

        internal override void GuessType(MessageOpcode InlineCssFiles, AMapEntry RangeValidator, int RefireCount, TXlsCellRange ShowRequestId)
        {

            MoveViewUp(InlineCssFiles, RangeValidator, ShowRequestId);
        }

        internal override void FillPolygonal(DailyCalendar DateTime2, AttributeBlock FileSuffix)
        {

        }

		/// <summary>
		/// Adds up the part sizes using the same null checks and UseProxy test as MoveViewUp; with
		/// UseProxy set, for example, no GenderRow entry and no Optimize size is counted.
		/// </summary>
		protected override long PrepareRequest(TXlsCellRange AppInfo)
        {
            long res = 0;

            if (CurLineEnd.TestValue.SettingFilter != null) res += CurLineEnd.TestValue.SettingFilter.InitToolbar();
            if (Associations != null) res += Associations .InitToolbar();
            res += CustomList .HasSymbols;
            
            res += Preferred.RevertToSelf(CurLineEnd.CreatingStream);
            if (RepoStatus != null) res += RepoStatus.InitToolbar();
            res += FnDo1.ReadCallback();
            if (ReferenceId != null) res += ReferenceId.InitToolbar();
            if (CacheName != null) res += CacheName.InitToolbar();
            res += Execute.Test1Key();


            if (FoldingManager != null) res += FoldingManager.InitToolbar();
            if (Commiting != null) res += Commiting.InitToolbar();
            if (Credentials != null) res += Credentials.InitToolbar();
            if (HandlerBMock != null) res += HandlerBMock.InitToolbar();

            res += SendSignal.RevertToSelf(CurLineEnd.CreatingStream);
            res += TypeTuple.FulfillAsync();

            res += Minimized.FindRoot();
            res += Placed.AddBoxing();

            if (!UseProxy)
            {
                for (int j = 0; j < GenderRow.Length; j++)
                {
                    res += GenderRow[j].BindToName(false);
                }

                res += Optimize.AsTypes(AppInfo);
            }

            if (IteratorBody != null) res += IteratorBody.InitToolbar();

            res += NamedValue.HasSymbols;

            res += TfPos2.HasSymbols;
            res += Female.HasSymbols;
            res += InlineTok.HasSymbols;

            return res;
        }

        internal override void AreCompatible(ParseException ABoolean, SanityCheck2 HttpSource)
        {
            base.AreCompatible(ABoolean, HttpSource);

			// Moves Loadsize from Frames into Compact and clears it on Frames, so only this object
			// refers to it afterwards.
			if (Frames .Loadsize != null)
			{
				Compact = Frames.Loadsize;
				Frames.Loadsize = null;
			}

			if (CurrentAwaiter != null)
			{
				// The last two range values are one less than what CurrentAwaiter returns; an
				// InitMembers result of 10 gives 9.
				Placed.XamlControl = new TXlsCellRange(CurrentAwaiter.SelectIndex(), CurrentAwaiter.GetNextElement(), (int)CurrentAwaiter.InitMembers() - 1, CurrentAwaiter.StubCompiler() - 1);
			}
        }

        #region Cached
        internal override int OrderbyToken
        {
            get
            {
                // Always 1 for charts.
                return 1;
            }
        }

		internal HavingClause StartUndoGroup()
        {
            return Minimized.TryReadFirst();
        }

        #endregion

        #region Image

	    internal override void OnDestroyed(ExcelFile Writable, int FalseBool, TShapeProperties MailSourceType, LinearClamped UsageTypes) 
	   {
            // A BindResult is created only when a group exists. Without one, the base call gets
            // SendSignal.MinimumLength.FormatMap; with one, it gets the new record's default
            // DwSize.
            HavingClause Start = EnqueuWorkItem();
            BindResult LastDoc = Start == null ? null : new BindResult();
            LinearClamped PixelHalf = Start == null ? SendSignal.MinimumLength.FormatMap : LastDoc.DwSize;

            base.OnDestroyed(Writable, FalseBool, MailSourceType, PixelHalf);

			// The anchor is recorded only after the base call returns.
			Lines1(MailSourceType.Anchor, Start, LastDoc);
	   }


        private void Lines1(TClientAnchor Conferences, HavingClause PrivateGetter, BindResult LastReading)
        {
            // Does nothing without a group, and creates the Vbpoff list the first time it is
            // needed.
            if (PrivateGetter == null) return;
            if (PrivateGetter.Vbpoff == null) PrivateGetter.Vbpoff = new ImmutableStack();
            LastReading.OldAliases = false;
            // Each anchor coordinate is divided by 4000; a Col1 of 2000 is stored as 0.5.
            LastReading.File4 = Conferences.Col1 / 4000d;
            LastReading.ModelDto = Conferences.Row1 / 4000d;
            LastReading.RunCount = Conferences.Col2 / 4000d;
            LastReading.ClipFillType = Conferences.Row2 / 4000d;
            // DwSize is set to the current SendSignal value even when the base call was given the
            // record's default.
            LastReading.DwSize = SendSignal.MinimumLength.FormatMap;
            PrivateGetter.Vbpoff.Add(LastReading);
        }

        /// <summary>
        /// Uses this chart's own group first. When it has none and SendSignal.BaseAddTask is at
        /// least 1, falls back to the group of the SimpleJob2 returned by MediaFeature(0, "").
        /// Returns null when neither exists.
        /// </summary>
        private HavingClause EnqueuWorkItem()
        {
            HavingClause Start = StartUndoGroup();
			if (Start == null && SendSignal.BaseAddTask >= 1)
			{
				SimpleJob2 Prev = SendSignal.MediaFeature(0, "");
				if (Prev != null) Start = Prev.StartUndoGroup();
			}

            return Start;
        }

		internal override void OnInlineInt64(ExcelFile AllModifiers, byte[] NotBetween, TXlsImgType FoundRoutes, TBaseImageProperties IsNotNull, bool DroppedDups, string ModelResult, int EventMinute, LinearClamped BodyString, bool PublishedDate, TJpegOrientation IsJson, TSVGBlip RootNamespaces)
		{
            HavingClause Start = EnqueuWorkItem();
            BindResult LastDoc = Start == null? null: new BindResult();
            LinearClamped PixelHalf = Start == null ? SendSignal.MinimumLength.FormatMap : LastDoc.DwSize;

			base.OnInlineInt64(AllModifiers, NotBetween, FoundRoutes, IsNotNull, DroppedDups, ModelResult,
				EventMinute, PixelHalf , PublishedDate, IsJson, RootNamespaces);

			// Records an anchor only for images not dropped as duplicates, and only when the
			// properties are TImageProperties.
			if (!DroppedDups)
			{
                TImageProperties ImageProp = IsNotNull as TImageProperties;

				if (ImageProp != null)
				{
                    TClientAnchor Conferences = ImageProp.Anchor;
                    Lines1(Conferences, Start, LastDoc);
				}
			}
		}

		
		internal override void FindAllUsers(int NullableDouble, bool PackageName, string RangeStart)
		{
            HavingClause Start = EnqueuWorkItem();
            if (Start != null && Start.Vbpoff != null)
            {

                // The position comes from SendSignal.LookupBlock before the base call runs; a
                // negative result, or one at or past the list's end, removes nothing.
                int OldName = SendSignal.LookupBlock(NullableDouble, PackageName, RangeStart, true);
                if (OldName >= 0 && OldName < Start.Vbpoff.Count) Start.Vbpoff.RemoveAt(OldName);
            }
			base.FindAllUsers(NullableDouble, PackageName, RangeStart);
		}

		internal override void GetActiveChain(int MemoSaveFail)
		{
            HavingClause PrivateSetter = EnqueuWorkItem();
            // Looks up with an empty name and false as the last flag, and removes only when a
            // group with a list exists and the index is in range.
            int OldName = SendSignal.LookupBlock(MemoSaveFail, true, "", false);
            if (PrivateSetter != null && PrivateSetter.Vbpoff != null && OldName >= 0 && OldName < PrivateSetter.Vbpoff.Count) PrivateSetter.Vbpoff.RemoveAt(OldName);

			base.GetActiveChain(MemoSaveFail);
		}

		internal override void ExecuteFind(int ListenPort, string FirstRecord)
		{
            HavingClause Start = EnqueuWorkItem();
			// Uses the given name with false as the last flag, whereas FindAllUsers passes true;
			// removal happens before the base call.
			int NewName = SendSignal.LookupBlock(ListenPort, true, FirstRecord, false);
			if (Start != null && Start.Vbpoff != null && NewName >= 0 && NewName < Start.Vbpoff.Count) Start.Vbpoff.RemoveAt(NewName);
			base.ExecuteFind(ListenPort, FirstRecord);
		}
		#endregion


        internal void GetLinePoints()
        {
            Minimized.IsBranch();
        }
    }
}
