/*
 * Holds the collections that make up one sheet's records and moves them through their life cycle.
 * The stages are construction (which can skip parts a copy will fill), loading in GetDecimal,
 * default filling in GetObjectType and SetLifetime, writing in SessionEnded with FindProcedure
 * computing the matching size, copying into a new instance through TypesOf, GetHeapSizes and
 * HasAnyClaim, and forwarding range insert, delete and move requests to each collection. After
 * InsertItemAt, PropertiesFile has one entry per element of the shared Lookup95.CommandStore, and
 * many view, zoom and pane accessors index into it directly. Other members read and write sheet
 * protection, print settings, margins, an autofilter range tracked by MonthMap.Minimize.TraceLevel
 * and the Filter_DataBase name, and per-index values kept in EntityTooLarge and ValueDocument.
 * SessionEnded throws unless BasePath and IsBase were set beforehand, which GetObjectType or
 * GetDecimal do.
 */
using System;
using System.Collections.Generic;
using System.IO;

using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Derived classes supply the sheet kind through ModuleCompiled and their own instances through
	/// TestProperty. The sheet kind decides which collections are written, sized and compared
	/// throughout this class.
	/// </summary>
	internal abstract class KeyUtil : TXlsxChartSpace
	{
		/// <summary>
		/// SessionEnded and FindProcedure branch on this value being WorkSheet, Dialog or Macro,
		/// and the print option properties test it against Chart.
		/// </summary>
		internal abstract TSheetType ModuleCompiled {get;}


		#region Connections

		/// <summary>
		/// Shared data object passed to the constructor. The length of its CommandStore sets how
		/// many entries InsertItemAt keeps in PropertiesFile and bounds the index that WhatNext
		/// accepts.
		/// </summary>
		[WeakRef]
		internal TCustomTableStyleData Lookup95;

		/// <summary>
		/// Identity fixed at construction. CreateSocket passes it to the rebuilt instance so the
		/// replacement keeps the same Guid, while TypesOf and GetHeapSizes give their copies a new
		/// Guid.
		/// </summary>
		internal readonly Guid UIntLogTable;

		internal CompareFiles MiniWeb;
		internal LoggerImpl UndoGroup;
		internal CacheMiss CbRange;
		internal OAuthWindow ErrorResult;
		internal InMemoryBus2 TypeLoaded;

		/// <summary>
		/// Created in every constructor path except the early return. Many single-index getters and
		/// setters below read and store their values through it.
		/// </summary>
		internal BaseContext EntityTooLarge;
		internal StopCore Operands;
		internal SeatAssigned MonthMap;
		internal RoundFixture Prepare3;

		/// <summary>
		/// Built from EntityTooLarge and MiniWeb, so in the constructor and in HasAnyClaim it must
		/// be created after both.
		/// </summary>
		internal ChildPrivate ValueDocument;
		internal NetworkTarget LoadFileSymbol;
		internal NetworkTarget OutputEncoding;
		internal UserError CchBuffer;
		internal DockGroupType TestDataPath;
		internal PropertyNode RequestMethod;
	
		/// <summary>
		/// Appends one new empty entry. A null array becomes a one-element array, and a length-2
		/// array grows to length 3 with the new entry at index 2.
		/// </summary>
		public void CheckObject()
		{
			if (PropertiesFile == null)
			{
				PropertiesFile = new CV_CFL_DATA[1];
			}
			else
			{
				Array.Resize(ref PropertiesFile, PropertiesFile.Length + 1);
			}

			PropertiesFile[PropertiesFile.Length - 1] = new CV_CFL_DATA();
		}

		/// <summary>
		/// Stores TimeLocked at slot NumberToLimit and silently ignores indexes outside
		/// 0..CommandStore.Length-1. Growing the array to NumberToLimit + 1 leaves any slots added
		/// in between null until something fills them.
		/// </summary>
		public void WhatNext(CV_CFL_DATA TimeLocked, int NumberToLimit)
		{
			if (NumberToLimit < 0 || NumberToLimit >= Lookup95.CommandStore.Length ) return;

			if (PropertiesFile == null)
			{
				PropertiesFile = new CV_CFL_DATA[NumberToLimit + 1];
			}
			else if (NumberToLimit >= PropertiesFile.Length)
			{
				Array.Resize(ref PropertiesFile, NumberToLimit + 1);
			}

			PropertiesFile[NumberToLimit] = TimeLocked;

		}

		/// <summary>
		/// Removes the entry at NullTwo. A null or empty array, or an out-of-range index, leaves
		/// PropertiesFile unchanged.
		/// </summary>
		public void RunQasm(int NullTwo)
		{
			if (PropertiesFile == null || PropertiesFile.Length == 0) return;

			if (NullTwo < 0 || NullTwo >= PropertiesFile.Length) return;

			// Removing the last entry only needs a shrink, because Array.Resize keeps the leading
			// elements in place.
			if (NullTwo == PropertiesFile.Length - 1)
			{
				Array.Resize(ref PropertiesFile, PropertiesFile.Length - 1);
				return;
			}



			// For any other index, every other entry is copied into an array one shorter. For
			// example, removing index 1 from [a, b, c] leaves [a, c].
			CV_CFL_DATA[] CTmp = new CV_CFL_DATA[PropertiesFile.Length - 1];
			
			int j = 0;
			for (int i = 0; i < PropertiesFile.Length; i++)
			{
				if (i != NullTwo)
				{
					CTmp[j] = PropertiesFile[i];
					j++;
				}
			}

			PropertiesFile = CTmp;
		}

		/// <summary>
		/// Makes sure at least one entry exists, initialising a newly created one for the current
		/// sheet kind. A non-empty array is left as it is.
		/// </summary>
		public void GetFrameType()
		{
			if (PropertiesFile == null || PropertiesFile.Length == 0)
			{
				CheckObject();
				PropertiesFile[0].Input5(ModuleCompiled);
			}
		}


		/// <summary>
		/// Sizes PropertiesFile to exactly the CommandStore length, or 1 when that store is null.
		/// Extra entries are truncated, missing ones are created, and then every entry, old or new,
		/// is reinitialised for the sheet kind with Input5.
		/// </summary>
		public void InsertItemAt()
		{
			int Layers =  Lookup95.CommandStore == null ? 1: Lookup95.CommandStore.Length;

			if (PropertiesFile == null)
			{
				PropertiesFile = new CV_CFL_DATA[Layers];
			}
			else if (PropertiesFile.Length != Layers)
			{
				Array.Resize(ref PropertiesFile, Layers);
			}

			for (int i = 0; i < Layers; i++)
			{
				if (PropertiesFile[i] == null) PropertiesFile[i] = new CV_CFL_DATA();
				PropertiesFile[i].Input5(ModuleCompiled);
			}
		}

		/// <summary>
		/// Returns the last entry. GetFrameType runs first so that an empty array gets one entry
		/// and the index is never -1.
		/// </summary>
		internal CV_CFL_DATA RequestEmail
		{
			get
			{
				GetFrameType();
				return PropertiesFile[PropertiesFile.Length - 1];
			}
		}

        /// <summary>
        /// Indexed directly by many accessors below. An index outside the array raises
        /// IndexOutOfRangeException, and a slot left null by WhatNext fails on first member access.
        /// </summary>
        internal CV_CFL_DATA[] PropertiesFile;
		internal _COR_IL_MAP InEquality;
		internal OAuthWindow Openid;
		internal SampleEnum Pdbver2;
		internal Model8 WaitTimeout;
		internal BaseBrushTool LastCheckin;
		internal ChunkBuffer Watchers;
		internal HostInstaller Executing;
		internal PdbWriter SButton;
		internal CaseInputModel EndElement;
		internal MvxImageCache ChunkIndex;
		internal Shortcut InternalSet;
		internal OAuthWindow WithoutSource;
		internal OAuthWindow AssigmentsId;
		internal ErrorPipeline GreaterEqual;
		internal OAuthWindow DownFilename;
		internal OAuthWindow TypeDict;
		internal OAuthWindow JobTitle;
		internal DatabaseHelper GeneratedDate;
		internal FakeResolver Sequences;
		internal List<string> PairSplitter;
		internal List<string> NextItems;
		internal SparkleAbout Hashtag;
		internal ResolveOptions Creators;
		internal PragmaCmd SetInformation;
		internal UsingNamespace StartLineKey;

		/// <summary>
		/// The base returns false and ignores writes. An override returning true makes SessionEnded
		/// add GetSubstring output and FindProcedure add one extra AbstractMargin.SetEnd size at
		/// the start.
		/// </summary>
		internal virtual bool EmailSubject
        {
			get{return false;}
			set{}

        }

		internal virtual int HRefType
        {
			get{return 0;}
        }
		#endregion

		#region Constructor
		/// <summary>
		/// Passing ScopeVariables and OutlineWidth both true stores only the Guid and Lookup95 and
		/// leaves every collection null. Passing ScopeVariables true alone skips exactly the fields
		/// that HasAnyClaim later assigns unconditionally, so a copy target built that way is
		/// complete once the copy finishes.
		/// </summary>
		internal KeyUtil(TCustomTableStyleData CuisinesIndian, bool ScopeVariables, bool OutlineWidth, Guid PrivateRead, bool PreRequest)
		{
			UIntLogTable = PrivateRead;
			Lookup95 = CuisinesIndian;

			if(ScopeVariables && OutlineWidth) return;

			if(!ScopeVariables)
			{
				MiniWeb = new CompareFiles();
				UndoGroup = new LoggerImpl();
				ErrorResult = new OAuthWindow();
				TypeLoaded = new InMemoryBus2();
			}

			// Created before ValueDocument because ChildPrivate takes it as an argument. When
			// ScopeVariables is true, MiniWeb is still null at this point.
			EntityTooLarge = new BaseContext(CuisinesIndian, false);

			if(!ScopeVariables) 
			{
				Operands = new StopCore();
				MonthMap = new SeatAssigned();
			}

			ValueDocument = new ChildPrivate(CuisinesIndian, EntityTooLarge, MiniWeb, PreRequest);
			// HasAnyClaim rebuilds both NetworkTarget fields with the same Lookup95 sources and
			// constants before copying their contents into them.
			LoadFileSymbol = new NetworkTarget(CuisinesIndian.FauxResultPath, DockingManager.Refanytype, 0);
			OutputEncoding = new NetworkTarget(CuisinesIndian.FloatRect, DockingManager.NoArgs, 14);
			CchBuffer = new UserError();
			TestDataPath = new DockGroupType();

			if(!ScopeVariables) 
			{
				RequestMethod = new PropertyNode();
				// Normal construction starts with a single empty entry, and InsertItemAt resizes
				// it later to match CommandStore.
				PropertiesFile = new CV_CFL_DATA[1];
				PropertiesFile[0] = new CV_CFL_DATA();
			}

			InEquality = new _COR_IL_MAP();
			Openid = new OAuthWindow();
			Pdbver2 = new SampleEnum();

			if(!ScopeVariables) 
			{
				LastCheckin = new BaseBrushTool();
				Watchers = new ChunkBuffer();
			}

			SButton = new PdbWriter();
			EndElement = new CaseInputModel();
			ChunkIndex = new MvxImageCache();

			if(!ScopeVariables) WithoutSource = new OAuthWindow();
			AssigmentsId = new OAuthWindow();

			if(!ScopeVariables) 
			{
				DownFilename = new OAuthWindow();
				TypeDict = new OAuthWindow();
				JobTitle = new OAuthWindow();
				GeneratedDate = new DatabaseHelper(Lookup95);
			}

			Sequences = new FakeResolver();
			PairSplitter = new List<string>();
			NextItems = new List<string>();
			Hashtag = new SparkleAbout();
			Creators = new ResolveOptions();
			SetInformation = new PragmaCmd();
		}

        #endregion

        #region SharedCode
        /// <summary>
        /// Returns a new OAuthWindow filled from ReceiveCalls through RepeatTest1, so the copy and
        /// its source are separate objects.
        /// </summary>
        protected OAuthWindow GetFromCache(OAuthWindow ReceiveCalls, FakePolicy3 DuplicateLayer)
		{
			OAuthWindow TmpO = new OAuthWindow();
			TmpO.RepeatTest1(ReceiveCalls, DuplicateLayer);
			return TmpO;
		}

		/// <summary>
		/// Copies this instance's state into Policies, passing LogUsername to each per-collection
		/// copy method. With ShowBaseTypes false, the collections the constructor creates
		/// regardless of its flags keep whatever TestProperty gave them. With ShowBaseTypes true,
		/// those are rebuilt and filled here as well. The SetIsChecked hook runs last so derived
		/// classes can copy their own fields.
		/// </summary>
		private void HasAnyClaim(KeyUtil Policies, FakePolicy3 LogUsername, bool ShowBaseTypes)
		{
			Policies.BasePath = (MessageOpcode)TheBuildMethod.SearchWraps(BasePath, LogUsername);
			Policies.IsBase = (TManualLayoutParts)TheBuildMethod.SearchWraps(IsBase, LogUsername);

            Policies.MiniWeb = MiniWeb.WaitForCall(LogUsername);
            Policies.UndoGroup = UndoGroup.CachedVarName(LogUsername);
            Policies.CbRange = (CacheMiss)TheBuildMethod.SearchWraps(CbRange, LogUsername);
			Policies.ErrorResult = GetFromCache(ErrorResult, LogUsername);
			Policies.TypeLoaded = InMemoryBus2.ReadFixedArg(TypeLoaded, LogUsername);

			if (ShowBaseTypes)
			{
				// The new BaseContext is built against the target's own Lookup95 and then filled
				// from this one. It must exist before ValueDocument is rebuilt below.
				Policies.EntityTooLarge= new BaseContext(Policies.Lookup95, EntityTooLarge.PolyType);
				Policies.EntityTooLarge.XmlAndHtml(EntityTooLarge);
			}

			Policies.Operands = Operands.EndRenewLease(LogUsername);
			Policies.MonthMap = MonthMap.SetToken(LogUsername);

			if (ShowBaseTypes)
			{
                Policies.Prepare3 = (RoundFixture)TheBuildMethod.SearchWraps(Prepare3, LogUsername);

                // Uses the copy's EntityTooLarge and MiniWeb, both assigned above. Its last flag
                // comes from the copy's sheet kind being Macro, rather than from a constructor
                // argument.
                Policies.ValueDocument= new ChildPrivate(Policies.Lookup95, Policies.EntityTooLarge, Policies.MiniWeb, Policies.ModuleCompiled == TSheetType.Macro);
				Policies.ValueDocument.DrawPolygonal(ValueDocument, LogUsername);
				Policies.LoadFileSymbol = new NetworkTarget(Policies.Lookup95.FauxResultPath, DockingManager.Refanytype, 0);
				Policies.LoadFileSymbol.PutBlobImpl(0, 0, LoadFileSymbol, LogUsername);
				Policies.OutputEncoding = new NetworkTarget(Policies.Lookup95.FloatRect, DockingManager.NoArgs, 14);
				Policies.OutputEncoding.PutBlobImpl(0, 0, OutputEncoding, LogUsername);
				Policies.CchBuffer = new UserError();
				Policies.CchBuffer.DrawPolygonal(CchBuffer, LogUsername);
				Policies.TestDataPath = TestDataPath.GetRunning(LogUsername);

				Policies.Sequences = new FakeResolver();
				// The direction is reversed here: the source's HandleLineEnd fills the new target
				// object. Creators and SetInformation below are copied the same way.
				Sequences.HandleLineEnd(Policies.Sequences, LogUsername);
				Policies.PairSplitter = new List<string>();
				Policies.NextItems = new List<string>();
				Policies.Hashtag = new SparkleAbout();
				Policies.Creators = new ResolveOptions();
				Creators.InitLookup(Policies.Creators, LogUsername);

				Policies.SetInformation = new PragmaCmd();
				SetInformation.PrepareCache(Policies.SetInformation, LogUsername);
			}

            Policies.RequestMethod = RequestMethod.WriteJsonDates(LogUsername);

            // Entries are copied one by one with BeginLoad, so every slot of the source array must
            // be non-null. InsertItemAt guarantees that.
            Policies.PropertiesFile = new CV_CFL_DATA[PropertiesFile.Length];
            for (int i = 0; i < PropertiesFile.Length; i++)
            {
                Policies.PropertiesFile[i] = PropertiesFile[i].BeginLoad(LogUsername);
            }

            if (ShowBaseTypes)
			{
				Policies.InEquality = InEquality.GetColorBgra(LogUsername);
				Policies.Openid = GetFromCache(Openid, LogUsername);
				Policies.Pdbver2 = new SampleEnum();
				Policies.Pdbver2.CreateFactory(Pdbver2, LogUsername);
			}

			Policies.WaitTimeout = (Model8)TheBuildMethod.SearchWraps(WaitTimeout, LogUsername);
			Policies.LastCheckin = LastCheckin.ShowWebPage(LogUsername);
			// Watchers is the one field copied without LogUsername.
			Policies.Watchers = Watchers.GetFileType();
			Policies.Executing = (HostInstaller)TheBuildMethod.SearchWraps(Executing, LogUsername);

			if (ShowBaseTypes)
			{
				Policies.SButton = new PdbWriter();
				Policies.SButton.AddChild(SButton, LogUsername);
				Policies.EndElement= new CaseInputModel();
				Policies.EndElement.MyCommand(EndElement, LogUsername);
				Policies.ChunkIndex = new MvxImageCache();
				// Needs the copy's LoadFileSymbol, which is rebuilt earlier in the same
				// ShowBaseTypes branch.
				Policies.ChunkIndex.CreateWith(ChunkIndex, Policies.LoadFileSymbol, LogUsername);
			}

			// InternalSet is not carried over, so the copy starts without one and CountyName
			// returns an empty string for it.
			Policies.InternalSet = null;
			Policies.WithoutSource = GetFromCache(WithoutSource, LogUsername);
			
			if (ShowBaseTypes) Policies.AssigmentsId = GetFromCache(AssigmentsId, LogUsername);
			
			Policies.GreaterEqual = (ErrorPipeline)TheBuildMethod.SearchWraps(GreaterEqual, LogUsername);
			
			Policies.DownFilename = GetFromCache(DownFilename, LogUsername);
			Policies.TypeDict = GetFromCache(TypeDict, LogUsername);
			Policies.JobTitle = GetFromCache(JobTitle, LogUsername);

			// ExpectedHash and StartLineKey are copied only when present. When they are absent,
			// the target keeps whatever value it already had.
			if (ExpectedHash != null)
			{
				Policies.ExpectedHash= ExpectedHash.IndexerGetter();
			}

			// Uses the target's LoadFileSymbol.Nonces. On the GetHeapSizes path, that is the
			// LoadFileSymbol created by TestProperty.
			Policies.GeneratedDate = GeneratedDate.TraceTransfer(LogUsername, Policies.LoadFileSymbol.Nonces);


			if (StartLineKey != null)
			{
				Policies.StartLineKey = StartLineKey.IndexerGetter();
			}

			SetIsChecked(Policies, LogUsername, ShowBaseTypes);
		}

		/// <summary>
		/// Empty hook called as the last step of HasAnyClaim. Overrides receive the same target,
		/// context and flag to copy the fields of derived classes.
		/// </summary>
		protected virtual void SetIsChecked(KeyUtil InlineCssFiles, FakePolicy3 LoggedInUser, bool SasToken)
		{
		}

		

		/// <summary>
		/// Assigning null to IndexCount sets UndoGroup.Stopping to null through the setter before
		/// ReplyStatus runs. The method does nothing when UndoGroup or its TimeoutOffset is
		/// missing.
		/// </summary>
		public void CreateMenu()
		{
			if(UndoGroup == null || UndoGroup.TimeoutOffset == null) return;
			IndexCount = null;	
			UndoGroup.TimeoutOffset.ReplyStatus();
		}

		/// <summary>
		/// Creates a full copy. It uses AtTime.FastDecode as the shared data when set, otherwise
		/// this Lookup95, and gives the copy a new Guid. After the state is copied, CchBuffer is
		/// resolved against the copy's own LoadFileSymbol, and GrantType is cleared on every entry.
		/// </summary>
		protected virtual KeyUtil TypesOf(FakePolicy3 AtTime)
		{
			TCustomTableStyleData NLookup95 = AtTime.FastDecode == null? Lookup95: AtTime.FastDecode;
			KeyUtil Tmp = TestProperty(NLookup95, true, true, Guid.NewGuid());
			// Only the first copy made with a given AtTime is recorded. Later calls leave an
			// existing InvertColors as it is.
			if(AtTime.InvertColors == null)
				AtTime.InvertColors = Tmp;

			HasAnyClaim(Tmp, AtTime, true);

			Tmp.CchBuffer.AwaitResult(Tmp.LoadFileSymbol, this, false, AtTime.ValidationData);
			
			// Runs after HasAnyClaim, so PropertiesFile already holds the copied entries.
			// GetCookieName sets GrantType to false on each one.
			for (int i = 0; i < Tmp.PropertiesFile.Length; i++)
			{
				Tmp.GetCookieName(i, false);
			}
			
			return Tmp;
 
		}

		/// <summary>
		/// Factory each derived class implements. TypesOf passes true and true, GetHeapSizes passes
		/// true and false, and CreateSocket passes false and false for the two flags.
		/// </summary>
		protected abstract KeyUtil TestProperty(TCustomTableStyleData RequestCount, bool Postal, bool GrandParent, Guid AutoReload);

		/// <summary>
		/// Makes a copy with ShowBaseTypes false, so the collections TestProperty created are kept
		/// instead of copied. Unlike TypesOf, it uses FastDecode directly and always replaces
		/// InvertColors. Two EntityTooLarge values are then taken over from this instance.
		/// </summary>
		internal KeyUtil GetHeapSizes(FakePolicy3 Whatever)
		{
			Whatever.InvertColors = TestProperty(Whatever.FastDecode, true, false, Guid.NewGuid());
			HasAnyClaim(Whatever.InvertColors, Whatever, false);
			Whatever.InvertColors.EntityTooLarge.Clipboard = EntityTooLarge.Clipboard;
			Whatever.InvertColors.EntityTooLarge.SingleNodeJs = EntityTooLarge.SingleNodeJs;

			return Whatever.InvertColors;
		}

		/// <summary>
		/// Static entry to TypesOf that returns null for a null source instead of throwing.
		/// </summary>
		internal static KeyUtil GetNodeByIndex(KeyUtil ElementMethod, FakePolicy3 CommitCalled)
		{
			if(ElementMethod == null) return null;
			return ElementMethod.TypesOf(CommitCalled);
		}
		#endregion

		/// <summary>
		/// Prepares ValueDocument, CchBuffer, both NetworkTarget fields and Creators. CreateSocket
		/// runs it on the old instance before reading CountyName.
		/// </summary>
		internal void CtorNullString()
		{
			ValueDocument.OnScrollEvent();
			CchBuffer.OnScrollEvent();
			LoadFileSymbol.CreateSibling();
			OutputEncoding.CreateSibling();
			Creators.PrintVersion(Lookup95.Servers);
		}



		/// <summary>
		/// Builds a replacement with the same Lookup95 and Guid, initialises it through
		/// GetObjectType, and carries over only the InternalSet text. An empty text leaves the new
		/// instance without InternalSet.
		/// </summary>
		internal KeyUtil CreateSocket()
		{
			CtorNullString();
			string TmpResult = CountyName;

			KeyUtil CopiedParent = TestProperty(Lookup95, false, false, UIntLogTable);
			CopiedParent.GetObjectType();
			// Passing false skips the Shortcut.FileUrl step in FromBase64.
			CopiedParent.FromBase64(TmpResult, false);

			return CopiedParent;
		}

		/// <summary>
		/// Registers this sheet with RequestTimeout, then calls DummyEvent repeatedly. The loop
		/// stops once IsBase is set or, when a FoldingSection exists, once its ThirdItem is true.
		/// Afterwards it finishes the reader, fills defaults, resolves CchBuffer against
		/// LoadFileSymbol and stores OneTimeMode.
		/// </summary>
		internal override void GetDecimal(DestValue RequestTimeout, MessageOpcode OneTimeMode)
		{
			bool Underlying = RequestTimeout.FoldingSection != null;
			RequestTimeout.UpdateTab(this);
			
			TypeRefProps PastedElement = new TypeRefProps();
			do
			{
				RequestTimeout.DummyEvent(PastedElement, false);
				// Without a FoldingSection, only IsBase becoming non-null ends the loop.
				if (Underlying && RequestTimeout.FoldingSection.ThirdItem) break;
			} while (IsBase == null);

			RequestTimeout.DefineTypeDef();

			// Must come after the loop, because SetLifetime only supplies BasePath and IsBase when
			// the loop left them null. It also sizes PropertiesFile to match CommandStore.
			GetObjectType();

			CchBuffer.AwaitResult(LoadFileSymbol, this, true, new FlexCel.Core.TextType(0));

			LoadFileSymbol.InMonth(this);
			RequestTimeout.UpdateCaret();

			// Assigned last, so any BasePath set by the loop or by SetLifetime is replaced by
			// OneTimeMode.
			BasePath = OneTimeMode;

		}

		/// <summary>
		/// Overridable initialisation step. The base version only calls SetLifetime.
		/// </summary>
		internal virtual void GetObjectType()
		{
			SetLifetime();
		}
		/// <summary>
		/// Supplies BasePath and IsBase only when they are null, resets MiniWeb, UndoGroup and
		/// MonthMap, and sizes PropertiesFile through InsertItemAt. SessionEnded depends on the
		/// first two being set.
		/// </summary>
		internal void SetLifetime()
		{
			if(BasePath == null) BasePath = MessageOpcode.FindMin(ModuleCompiled);
			if(IsBase == null) IsBase = new TManualLayoutParts();

			MiniWeb.IsMember();
			UndoGroup.TestAddRange(false);
			MonthMap.GetMeanColor();
			InsertItemAt();
		}

		/// <summary>
		/// Writes the collections to Int64Value in a fixed order, from BasePath first to IsBase
		/// last. Which ones are written depends on the sheet kind, on optional fields being
		/// present, and on IsWildcard. FindProcedure follows the same structure to compute the
		/// size, so a change here needs the matching change there.
		/// </summary>
		internal void SessionEnded(JReMatcher Int64Value, CompletionData RememberMeText, TXlsCellRange IsWildcard)
		{
			// Throws ErrSectionNotLoaded when neither GetDecimal nor GetObjectType has set these
			// two fields.
			if(BasePath == null || IsBase == null)
				XlsMessages.ThrowException(XlsErr.ErrSectionNotLoaded);

			BasePath.FindTool(Int64Value, RememberMeText, 0);

			if (EmailSubject) GetSubstring.AddNewChunk(Int64Value);
            
            Lookup95.DefinesCmd.ReadCache(Int64Value);
            MiniWeb.BeginUpdate(ValueDocument, EntityTooLarge, Int64Value, RememberMeText, IsWildcard);
            UndoGroup.AtomHexDigit(Int64Value, RememberMeText, Guid.Empty);
			// CbRange is optional and is skipped on dialog sheets.
			if (ModuleCompiled != TSheetType.Dialog && CbRange != null) CbRange.FindTool(Int64Value, RememberMeText, 0);
            ErrorResult.VerifyArgument(Int64Value, RememberMeText, 0);
			// Dialog sheets use different calls for TypeLoaded and EntityTooLarge than every other
			// sheet kind.
			if (ModuleCompiled != TSheetType.Dialog)
			{
				TypeLoaded.IfDelete(Int64Value, RememberMeText);
                EntityTooLarge.Replace4(Int64Value, RememberMeText, IsWildcard);
			}
			else
			{
				TypeLoaded.GetSourceFile(Int64Value, RememberMeText);
                EntityTooLarge.OrderAndJoint(Int64Value, RememberMeText);
			}
			if (ModuleCompiled == TSheetType.WorkSheet)
			{
				Operands.ToObject(Int64Value, RememberMeText);
			}

            if (ModuleCompiled != TSheetType.Dialog)
			{
				MonthMap.SetConstructor(Int64Value, RememberMeText, ModuleCompiled == TSheetType.Macro);
			}
            ValueDocument.LoadCljScript(Int64Value, RememberMeText, IsWildcard);
            // These three are written only when IsWildcard is null, which FindProcedure treats as
            // a whole-sheet save.
            if(IsWildcard == null)
			{
                LoadFileSymbol.StringCompare(Int64Value, RememberMeText);
                OutputEncoding.StringCompare(Int64Value, RememberMeText);
				CchBuffer.LoadCljScript(Int64Value, RememberMeText, IsWildcard);
            }
			if (ModuleCompiled == TSheetType.WorkSheet)
			{
				TestDataPath.BuildDialog(Int64Value, RememberMeText);
			}
			if (ModuleCompiled != TSheetType.Dialog)
			{

				RequestMethod.TestClone(Int64Value, RememberMeText);
            }
			// Each entry is written with a flag that is true only for dialog sheets.
			for (int i = 0; i < PropertiesFile.Length; i++)
			{
				PropertiesFile[i].TestFrozenCopy(Int64Value, RememberMeText, ModuleCompiled == TSheetType.Dialog);
			}
            InEquality.StopFetcher(Int64Value, RememberMeText, IsWildcard);
			// Everything in this block is skipped for dialog sheets, and the inner blocks apply to
			// worksheets only.
			if (ModuleCompiled != TSheetType.Dialog)
			{
				Openid.VerifyArgument(Int64Value, RememberMeText, 0);
                EntityTooLarge.InsertItemsAt(Int64Value);

				if (ModuleCompiled == TSheetType.WorkSheet)
				{
					Pdbver2.GetWindowText(Int64Value, RememberMeText, IsWildcard);
					if (WaitTimeout != null)
					{
						WaitTimeout.FindTool(Int64Value, RememberMeText, 0);
					}
					LastCheckin.GetMetadata(Int64Value, RememberMeText);
				}
            
			
				if (Executing != null)
				{
					Executing.FindTool(Int64Value, RememberMeText, 0);
				}

				if (ModuleCompiled == TSheetType.WorkSheet)
				{
                    FooModel.MiDarkBlue(SButton, Int64Value, RememberMeText, IsWildcard);
                    EndElement.TestBool(Int64Value, RememberMeText, IsWildcard);
                    ChunkIndex.Unmap1(Int64Value, RememberMeText, IsWildcard);
                }
            }
			// InternalSet exists only after FromBase64 was given non-empty text.
			if (InternalSet != null)
			{
				InternalSet.FindTool(Int64Value, RememberMeText, 0);
			}

			if (ModuleCompiled == TSheetType.WorkSheet)
			{
				WithoutSource.VerifyArgument(Int64Value, RememberMeText, 0);
			}
			if (ModuleCompiled != TSheetType.Dialog)
			{
				AssigmentsId.VerifyArgument(Int64Value, RememberMeText, 0);
			}
			if (GreaterEqual != null)
			{
				GreaterEqual.FindTool(Int64Value, RememberMeText, 0);
			}
			// TypeLoaded is written a second time here, near the end, with IntersectPoint.
			TypeLoaded.IntersectPoint(Int64Value, RememberMeText);
			DownFilename.VerifyArgument(Int64Value, RememberMeText, 0);
			TypeDict.VerifyArgument(Int64Value, RememberMeText, 0);
			JobTitle.VerifyArgument(Int64Value, RememberMeText, 0);

			IsBase.FindTool(Int64Value, RememberMeText, 0);
		}

		/// <summary>
		/// Adds up sizes under the same sheet-kind, null and range conditions that SessionEnded
		/// uses, block by block. For example, a dialog sheet adds TypeLoaded.ToBingAddress and
		/// AbstractMargin.SetEnd where other sheets add TypeLoaded.GetQueryObject and
		/// EntityTooLarge.GetMetaObject.
		/// </summary>
		protected virtual long FindProcedure(TXlsCellRange TypeUnderTest)
		{
			long Tmp = 0;
			if (EmailSubject) Tmp += AbstractMargin.SetEnd();
			Tmp += AdalTokenCache.OnNewLine();

			Tmp += MiniWeb.EmitWriteField(TypeUnderTest);
			Tmp += UndoGroup.NDCTest1();

			if (ModuleCompiled != TSheetType.Dialog && CbRange != null) Tmp += CbRange.GetIntProperty();
			Tmp += ErrorResult.TypeAttr;

			if (ModuleCompiled != TSheetType.Dialog)
			{
				Tmp += TypeLoaded.GetQueryObject();
				Tmp += EntityTooLarge.GetMetaObject(TypeUnderTest);
			}
			else
			{
				Tmp += TypeLoaded.ToBingAddress();
				Tmp += AbstractMargin.SetEnd();
			}

			if (ModuleCompiled == TSheetType.WorkSheet)
			{
				Tmp += Operands.CreateTextNode();
			}
			if (ModuleCompiled != TSheetType.Dialog) Tmp += MonthMap.AutoFromLoMdHi(ModuleCompiled == TSheetType.Macro);
			Tmp += ValueDocument.TestUtf8(TypeUnderTest);
			// Drawings and notes are sized only for whole-sheet saves, matching SessionEnded.
			if(TypeUnderTest == null)
			{
                Tmp += LoadFileSymbol.TestCreateNull(Lookup95.ParentSpaceId);
                Tmp += OutputEncoding.TestCreateNull(Lookup95.ParentSpaceId);
				Tmp += CchBuffer.TestUtf8(TypeUnderTest);
            }

			if (ModuleCompiled == TSheetType.WorkSheet)
            {
                Tmp += TestDataPath.UpdateInfo();
            }

            if (ModuleCompiled != TSheetType.Dialog)
			{
				Tmp += RequestMethod.LookupLabel();
            }

			// Each entry is sized with the dialog-only flag, just as SessionEnded writes it.
			for (int i = 0; i < PropertiesFile.Length; i++)
			{
				Tmp += PropertiesFile[i].AddBorder(ModuleCompiled == TSheetType.Dialog);
			}
            Tmp += InEquality.HasActions(TypeUnderTest);
			if (ModuleCompiled != TSheetType.Dialog)
			{
				Tmp += Openid.TypeAttr;
				Tmp += EntityTooLarge.GetSymbols();

				if (ModuleCompiled == TSheetType.WorkSheet)
				{
					Tmp += Pdbver2.ToggleBookmark(TypeUnderTest);
					if (WaitTimeout != null)
					{
						Tmp += WaitTimeout.GetIntProperty();
					}
					Tmp += LastCheckin.DispatchAction();
				}
            
			
				if (Executing != null)
				{
					Tmp += Executing.GetIntProperty();
				}

				if (ModuleCompiled == TSheetType.WorkSheet)
				{
					Tmp += FooModel.ExecuteNext(SButton, TypeUnderTest, Lookup95);
                    Tmp += EndElement.IsType(TypeUnderTest) ;

                    Tmp += ChunkIndex.IsTable(TypeUnderTest);
                }
            }
			if (InternalSet != null)
			{
				Tmp += InternalSet.GetIntProperty();
			}

			if (ModuleCompiled == TSheetType.WorkSheet)
			{
				Tmp += WithoutSource.TypeAttr;
			}

			if (ModuleCompiled != TSheetType.Dialog)
			{
				Tmp += AssigmentsId.TypeAttr;
			}

			if (GreaterEqual != null)
			{
				Tmp += GreaterEqual.GetIntProperty();
			}


			Tmp += TypeLoaded.CommaDelimited();
			Tmp += DownFilename.TypeAttr;
			Tmp += TypeDict.TypeAttr;
			Tmp += JobTitle.TypeAttr;

			return Tmp;
		}

		/// <summary>
		/// The total is the base class's size for the range plus everything FindProcedure counts
		/// for the same range.
		/// </summary>
		internal override long HeaderKeyPress(int CleanShutdown, TXlsCellRange LastReading, WrappingReader ConceptId, bool RootVisual)
		{
			return base.HeaderKeyPress(CleanShutdown, LastReading, ConceptId, RootVisual) + FindProcedure(LastReading);
		}

		/// <summary>
		/// Passes null so that FindProcedure also counts the three items written only without a
		/// range.
		/// </summary>
		internal override long BindThenBy(WrappingReader VisualTop, bool IsAbsolute)
		{
			return base.BindThenBy(VisualTop, IsAbsolute) + FindProcedure(null);
		}

		/// <summary>
		/// Text of InternalSet, or the empty string when there is none. FromBase64 treats that
		/// empty string as a request to clear InternalSet.
		/// </summary>
		internal string CountyName
		{
			get
			{
				if (InternalSet == null) return string.Empty;
               
                return InternalSet.Ellipsis;
			}
		}


        /// <summary>
        /// Null or empty text removes InternalSet. Any other text replaces it with a new Shortcut,
        /// after first passing through Shortcut.FileUrl when Gearboxratios is true.
        /// </summary>
        internal void FromBase64(string IsBsonDateTime, bool Gearboxratios)
		{
			if(IsBsonDateTime == null || IsBsonDateTime.Length == 0) 
			{
                InternalSet = null;
                return;
			}
			
			if (Gearboxratios) Shortcut.FileUrl(IsBsonDateTime, true);
			InternalSet = new Shortcut(IsBsonDateTime);
		}

		internal bool JobDeleted(int NumberOfErrors)
		{
			return PropertiesFile[NumberOfErrors].IsOnlyOneWord.GrantType;
		}

		internal void GetCookieName(int CommitStampEnd, bool AllDay)
		{
			PropertiesFile[CommitStampEnd].IsOnlyOneWord.GrantType = AllDay;
		}

		/// <summary>
		/// Reads 255 when MiniWeb.ContentLoaded is absent. The setter has no such fallback and
		/// needs ContentLoaded to exist.
		/// </summary>
		internal int JobType
		{
			get
			{
				return MiniWeb.ContentLoaded == null? 255 : MiniWeb.ContentLoaded.CheckedToken;
			}
			set
			{
				MiniWeb.ContentLoaded.CheckedToken = value;
			}
		}

		

		/// <summary>
		/// Reads 0 when ContentLoaded is absent. As with JobType, the setter needs ContentLoaded to
		/// exist.
		/// </summary>
		internal int LastListType
		{
			get
			{
				return MiniWeb.ContentLoaded == null? 0 : MiniWeb.ContentLoaded.IsConfirmed;
				
			}
			set
			{
				MiniWeb.ContentLoaded.IsConfirmed = value;
			}
		}

		internal int BreakWords(bool MinusOne)
		{
			return MiniWeb.Defiddler(Lookup95, MinusOne);
		}

		internal TXlsMargins Website
		{
			get
			{
				byte [] Tmp = {0xFC, 0xFD, 0x7E, 0xBF, 0xDF, 0xEF, 0xE7, 0x3F}; // {252, 253, 126, 191, 223, 239, 231, 63};
				byte [] Tmp2 = {0xE0, 0xEF, 0xF7, 0xFB, 0xFD, 0x7E, 0xEF, 0x3F}; // {224, 239, 247, 251, 253, 126, 239, 63};

				TXlsMargins Result = new TXlsMargins();
				if (UndoGroup.FromParameter >= 0.0)
					Result.Left = UndoGroup.FromParameter;
				else
					Result.Left = BitConverter.ToDouble(Tmp, 0);

				if (UndoGroup.Modifications >= 0.0)
					Result.Right = UndoGroup.Modifications;
				else
					Result.Right = BitConverter.ToDouble(Tmp, 0);

				if (UndoGroup.OrderViewModel >= 0.0)
					Result.Top = UndoGroup.OrderViewModel;
				else
					Result.Top = BitConverter.ToDouble(Tmp2, 0);

				if (UndoGroup.BsonValue >= 0.0)
					Result.Bottom = UndoGroup.BsonValue;
				else
					Result.Bottom = BitConverter.ToDouble(Tmp2, 0);

				Result.Header = UndoGroup.TimeoutOffset.Counter8;
				Result.Footer = UndoGroup.TimeoutOffset.TargetProperty;

				return Result;
			}
			set
			{
				UndoGroup.FromParameter = value.Left;
				UndoGroup.Modifications = value.Right;
				UndoGroup.OrderViewModel = value.Top;
				UndoGroup.BsonValue = value.Bottom;
				UndoGroup.TimeoutOffset.Counter8 = value.Header;
				UndoGroup.TimeoutOffset.TargetProperty = value.Footer;
			}
		}

		/// <summary>
		/// Returns MaxBatchSize of the entry's ThrowOnStop, or 100 when that holder has not been
		/// created. GetListeners and InsertRow also create it with 100.
		/// </summary>
		internal int RegisterTypes(int TextLines)
		{
            if (PropertiesFile[TextLines].ThrowOnStop == null) return 100;
            return PropertiesFile[TextLines].ThrowOnStop.MaxBatchSize;
			


		}

		/// <summary>
		/// Stores Jobname in ThrowOnStop, creating it first if needed, and in the field for the
		/// entry's current view type from TestBlobSAS. That is AllRules for Normal, Iteration for
		/// page break preview, and NoInlining.IsUnreachable for page layout, which is skipped when
		/// NoInlining is absent.
		/// </summary>
		internal void GetListeners(int WatermarkColor, int Jobname)
		{
			CV_CFL_DATA CCDlo = PropertiesFile[WatermarkColor];
            if (CCDlo.ThrowOnStop == null) CCDlo.ThrowOnStop = new LateBoundCtor(100);
            CCDlo.ThrowOnStop.MaxBatchSize = Jobname;

			switch(TestBlobSAS(WatermarkColor))
			{
				case TSheetViewType.Normal:
					CCDlo.IsOnlyOneWord.AllRules = Jobname;
					return;
				case TSheetViewType.PageBreakPreview:
					CCDlo.IsOnlyOneWord.Iteration = Jobname;
					return;
				case TSheetViewType.PageLayout:
					if(CCDlo.NoInlining != null) CCDlo.NoInlining.IsUnreachable = Jobname;
					return;
			}
		}

		/// <summary>
		/// Returns Automatic when no GreaterEqual exists.
		/// </summary>
		internal TExcelColor VisualMode1()
		{
			if (GreaterEqual == null) return TExcelColor.Automatic;
			
            return GreaterEqual.DoEncode();
           
		}

		/// <summary>
		/// An automatic colour removes GreaterEqual, so VisualMode1 returns Automatic afterwards.
		/// Any other colour creates the object or updates it in place.
		/// </summary>
		internal void NullCheck(TExcelColor TableEndpoint)
		{
			if (TableEndpoint.IsAutomatic)
			{
				GreaterEqual = null;
				return;
			}

			if (GreaterEqual == null)
				GreaterEqual = new ErrorPipeline(TableEndpoint);
			else
                GreaterEqual.DeviceCodeADAL(TableEndpoint);
		}

		/// <summary>
		/// Builds comment properties for the item at CchBuffer[NoDefaultValue][Departures] and
		/// returns null when its Qubitization is missing. The two flags taken from shape options
		/// each need two bits set. For example, an fFitTextToShape value of 0x20002 gives
		/// FitToShape true, while 0x2 alone gives false.
		/// </summary>
		internal TCommentProperties AddTypeMembers(ExcelFile Ethnicity, int NoDefaultValue, int Departures)
		{
			RunProjections CHcolor = CchBuffer[NoDefaultValue][Departures].Interceptor;
			int OriginalPos =  CchBuffer[NoDefaultValue][Departures].Guilty;
			if (CHcolor.Qubitization == null) return null;

			RefundStatus Tvsd = (RefundStatus)CHcolor.Qubitization.SpecialOpCode;
			
			JToken VXalign = CHcolor.ExecuteHandler();
			TXlsRecordId ECPropEx = CHcolor.EmitBranchable();

			TShapeOptionList SPopt = ECPropEx.BaseInvocation();
			long fTemp = SPopt.AsLong(TShapeOption.fFitTextToShape, 0);
			bool FitToShape = ((fTemp & 2) != 0)  && ((fTemp & 0x20000) != 0) ;

			long fLocken = SPopt.AsLong(TShapeOption.fLockAgainstGrouping, 0);
			bool ResizeLocked =  ((fLocken & 0x80) != 0)  && ((fLocken & 0x00800000) != 0) ;

			TShapeFill ShapeFill = ECPropEx.M1Async(Ethnicity, true, true);
			TShapeLine Border = ECPropEx.AddPropertyMap(Ethnicity);

			// When VXalign is absent, the text gets normal rotation, general horizontal and top
			// vertical alignment, and HoldText is false.
			TTextRotation RotText = (VXalign == null)? TTextRotation.Normal : VXalign.RequestLimit;

			bool ColumnVisible = !ECPropEx.MinifyOutput;
			bool Locked = false;
			int ZOrder = CHcolor.Qubitization.SkipFinally;

			bool HoldText = VXalign != null && VXalign.AttributeCount;

			
			THFlxAlignment HorAlt = VXalign ==  null? THFlxAlignment.general : VXalign.RememberMe;
			TVFlxAlignment VerAlt = VXalign ==  null? TVFlxAlignment.top : VXalign.IsNegative;

			TObjectTextProperties OText = new TObjectTextProperties(HoldText, HorAlt, VerAlt, RotText);

			// Locked stays false whatever the shape options contain, and the name text is passed
			// as the empty string.
			return new TCommentProperties(CHcolor.GetFactory(NoDefaultValue, OriginalPos, this),
				string.Empty, null, 
				new TCropArea(), -1, 0, 65536, 0,
				Tvsd.AddedItems, Tvsd.PaddingBottom, Tvsd.IsInUpdate, Tvsd.PostField, Tvsd.RuntimeVersion, Tvsd.ServerVariable, Tvsd.MethodFlags, Tvsd.HeaderView,
				ECPropEx.FilterMaxStack(Ethnicity),
				ECPropEx.TextMarkers,
				null,
				ResizeLocked,
				OText,
				FitToShape, ShapeFill, Border, ColumnVisible, Locked, ECPropEx.GetVenueAsync(Ethnicity),true,true,
                ZOrder
				);
		}


		/// <summary>
		/// Short-circuits, so LoadFileSymbol.StringReverse is not called when GeneratedDate already
		/// reports true.
		/// </summary>
		internal bool OnRemoved()
		{
			return GeneratedDate.BoolValueBasic() || LoadFileSymbol.StringReverse();
		}


		internal bool GetPdbFileName(int FavoriteTeams)
		{
			return EntityTooLarge.IsDigit1(FavoriteTeams);
		}

		/// <summary>
		/// Returns 0 when ValueDocument has no item for the index, so ErrorMsg and RetrieveImpl see
		/// 0 there.
		/// </summary>
		internal int LogErrorEvent(int Repeatcount)
        {
			if(!ValueDocument.InputTypeIs(Repeatcount)) return 0;

			return ValueDocument.ShowStores(Repeatcount);
        }
		internal int SetDeleteRoles(int AccessorRemove)
		{
			return EntityTooLarge.TryMongo(AccessorRemove); 
		}

		internal void ColumnText16(int DataTypeValue, int IsMissing)
		{
			ValueDocument.SkipWhiteSpace(DataTypeValue, IsMissing); 
		}

		internal void CanPromoteTo(int ColumnNumber, int Stateless, TCollapseChildrenMode MoreOptions, bool DatetimeV2)
		{
            ValueDocument.GetDirectories(ColumnNumber, Stateless, MoreOptions, DatetimeV2);
		}

		/// <summary>
		/// Adjusts two flag bits, 1 and 0x1000, in the value SetDeleteRoles returns, using the
		/// 3-bit level from FloatToInteger compared with QnAServices. Level 0 returns at once. For
		/// example, value 0x0201 (level 2) with QnAServices 3 and ReferenceCount true takes the
		/// middle branch and becomes 0x1200, which TestOneE then stores.
		/// </summary>
		internal void CreateResponse(int IsCheckable, int QnAServices, TCollapseChildrenMode Fragment, bool ReferenceCount)
		{
			int GroupOutCount = FloatToInteger(IsCheckable);
			if (GroupOutCount == 0) return;
			bool Larger = GroupOutCount >= QnAServices;

			int olew = SetDeleteRoles(IsCheckable);
			int kolew = olew;

			if (Larger)
			{
				if(ReferenceCount)
				{
					if (Fragment == TCollapseChildrenMode.Collapsed)	
						olew |= 0x1000;

					if (Fragment == TCollapseChildrenMode.Expanded)	
						olew &= ~0x1000;
				}

				olew |= 1;
			}
			else if (ReferenceCount && GroupOutCount == QnAServices - 1)
			{
				olew &= ~1;
				olew |= 0x1000;
			}
			else
			{
				olew &= ~1;
				olew &= ~0x1000;
			}

			// Writes back only when a bit actually changed.
			if (olew != kolew)
				TestOneE(IsCheckable, olew);
		}

		internal void TestOneE(int BlargPlus3, int FlyWeight)
		{
			EntityTooLarge.EndOfWord(BlargPlus3, FlyWeight);
		}

		/// <summary>
		/// A negative result from ValueDocument falls back to the value BreakWords(false) returns.
		/// </summary>
		internal int RetrieveImpl(int OffsetLayer, bool ValueProvider)
		{
			int Res = ValueDocument.ConfirmEmail(OffsetLayer, ValueProvider);
			if (Res < 0) return BreakWords(false);

			return Res;
		}

		/// <summary>
		/// Sums RetrieveImpl values times 255 between two indexes, and only one of the two loops
		/// runs. Going forward adds the values at NavigateBack..Secondaries-1; going backward
		/// subtracts those at Secondaries..NavigateBack-1. For example, from 5 to 3 subtracts the
		/// values at 4 and 3. The 255L factor keeps the multiplication in long.
		/// </summary>
		public long SetSource(int NavigateBack, int Secondaries) 
		{
			long Tmp = 0;
			for (int i = NavigateBack; i < Secondaries; i++)
			{
				Tmp += RetrieveImpl(i, true) * 255L;
			}
			for (int i = NavigateBack; i >  Secondaries; i--)
			{
				Tmp -= RetrieveImpl(i - 1, true) * 255L;
			}

			return Tmp;
		}

		/// <summary>
		/// Returns the stored Formatters value, or AssistantLogo when no item exists, when
		/// Compile() is true, or when Formatters is 0 with the low bit of UpdatedTime set. With
		/// ItemsInflight, a set low bit returns 0 before these checks.
		/// </summary>
		internal int CreatePipeline(int TotalIndexSize, bool ItemsInflight)
		{
			EmptyStatement Hide1 =  EntityTooLarge.StateUpdated(TotalIndexSize);
			if (Hide1 == null) return EntityTooLarge.AssistantLogo;

			if (ItemsInflight && (Hide1.UpdatedTime & 1) == 1) return 0;

			if (Hide1.Compile()) return EntityTooLarge.AssistantLogo;
			if (Hide1.Formatters == 0 && (Hide1.UpdatedTime & 1) == 1) return EntityTooLarge.AssistantLogo;
            
            return Hide1.Formatters;
		}

		internal void CanPaste(int RecentData, int LuisServices)
		{
			ValueDocument.GetStartOfRun(RecentData, LuisServices); 
		}

		/// <summary>
		/// Stores StartDate as Formatters for index OnlyInC, keeping Deserializers and UpdatedTime
		/// from an existing item or using 0 for a new one. An unchanged value writes nothing. The
		/// item is stored with false as its last flag, while the other setters here pass true.
		/// </summary>
		internal void ProcessApiFile(int OnlyInC, int StartDate)
		{
			EmptyStatement Tmp =  EntityTooLarge.StateUpdated(OnlyInC);
			if (Tmp != null)
			{
				if (Tmp.Formatters == StartDate) return;
				EntityTooLarge.ToGenerator(new EmptyStatement(OnlyInC, OnlyInC, StartDate, Tmp.Deserializers, Tmp.UpdatedTime, false));
			}
			else
            {
				EntityTooLarge.ToGenerator(new EmptyStatement(OnlyInC, OnlyInC, StartDate, 0, 0, false));
            }
		}

		internal void PopFront(int RefireCount, int ItemType, int HasOverloads)
		{
			EntityTooLarge.MakeType(RefireCount, ItemType, HasOverloads);
		}

		internal bool ExecuteInLock(int DeviceId)
		{
			if (!ValueDocument.InputTypeIs(DeviceId)) return false;

			return ValueDocument.EscapedQuote(DeviceId).ResultIndexed.TestOkMissing();
		}

		/// <summary>
		/// True only when an item exists and the low bit of its UpdatedTime is set.
		/// </summary>
		internal bool TestUseSsl(int EmployeeId)
		{
			EmptyStatement Tmp =  EntityTooLarge.StateUpdated(EmployeeId);
			if (Tmp == null) return false;
			return (Tmp.UpdatedTime & 1) == 1;
		}


		/// <summary>
		/// InitAsync runs first so that EscapedQuote returns an item whose ResultIndexed can take
		/// the flag.
		/// </summary>
		internal void IsSendBlocked(int ConfigManager, bool SenderName)
		{
			ValueDocument.InitAsync(ConfigManager);
			ValueDocument.EscapedQuote(ConfigManager).ResultIndexed.PartialCycle2(SenderName);
		}


		/// <summary>
		/// Switches FieldDirection for the item at TimeFormatDay. Turning it on takes Lx and Lh
		/// from TestRequired and ORs Lh into UpdatedTime; turning it off takes them from WebChat
		/// and clears the Lh bits. An item already in the requested state is left alone. When no
		/// item exists, only turning on creates one, with AssistantLogo and UpdatedTime 3.
		/// </summary>
		internal void KeyDown(int TimeFormatDay, bool BuiltinTypes)
		{
			EmptyStatement Tmp =  EntityTooLarge.StateUpdated(TimeFormatDay);
			if (Tmp != null)
			{
				if (Tmp.FieldDirection == BuiltinTypes) return;
				int Lx;
				int Lh;

				if (BuiltinTypes) //to true
				{
					EntityTooLarge.TestRequired(Tmp, out Lx, out Lh);
					EntityTooLarge.ToGenerator(new EmptyStatement(TimeFormatDay, TimeFormatDay, Lx, Tmp.Deserializers, Tmp.UpdatedTime | Lh, true));
				}
				else //to false
				{
					EntityTooLarge.WebChat(Tmp, out Lx, out Lh);
					EntityTooLarge.ToGenerator(new EmptyStatement(TimeFormatDay, TimeFormatDay, Lx, Tmp.Deserializers, Tmp.UpdatedTime & ~Lh, true));
				}
			}
			else if(BuiltinTypes) 
			{
				EntityTooLarge.ToGenerator(new EmptyStatement(TimeFormatDay, TimeFormatDay, EntityTooLarge.AssistantLogo, 0, 3, true));
			}
		}

		internal void AsyncNewString(int Advanced, int FriendId, bool HasArglist)
		{
			EntityTooLarge.TriggersPaused(Advanced, FriendId, HasArglist); 
		}


		/// <summary>
		/// Returns -1 when ValueDocument has no item or its FormatJson check is false.
		/// </summary>
		internal int AddField(int Siblings)
		{
			if(!ValueDocument.InputTypeIs(Siblings) || !ValueDocument.EscapedQuote(Siblings).ResultIndexed.FormatJson()) return -1;
			return ValueDocument.EscapedQuote(Siblings).ResultIndexed.Friction;
		}

		/// <summary>
		/// Returns -1 when EntityTooLarge has no item for the index.
		/// </summary>
		internal int AsyncGetTest(int StateValue)
		{
			EmptyStatement Tmp =  EntityTooLarge.StateUpdated(StateValue);
			if (Tmp == null) return -1;
			return Tmp.Deserializers;
		}

		
		/// <summary>
		/// Walks list ThreadStack backwards so that removals by PopOnBigWorks do not shift entries
		/// still to be visited. An entry flagged DaysExcluded whose EntityTooLarge value already
		/// equals HtmlAttributes is removed; every other entry gets HtmlAttributes through
		/// KeyDown4. An index outside the list count does nothing.
		/// </summary>
		private void IsModule(int ThreadStack, int HtmlAttributes)
		{
			
			if (ThreadStack >= 0 && ThreadStack < ValueDocument.IsInt64)
			{
				for(int i = ValueDocument[ThreadStack].Count - 1; i>=0; i--)
				{
					if (ValueDocument[ThreadStack][i].DaysExcluded)
					{
						if(EntityTooLarge.ReadValue(ValueDocument[ThreadStack][i].Guilty) == HtmlAttributes)
						{
							ValueDocument[ThreadStack].PopOnBigWorks(i);
							continue;
						}
					}
					{
						ValueDocument[ThreadStack].KeyDown4(i, HtmlAttributes);
					}
				}
			}
		
		}

		/// <summary>
		/// A negative AboutMe becomes 0, but only when an item already exists; otherwise the method
		/// returns without creating one. With GroupType, IsModule then pushes the value to the
		/// matching entries.
		/// </summary>
		internal void IsEmptyColor(int AcceptUrl, int AboutMe, bool GroupType)
		{
			if (AboutMe < 0)
			{
				if (ValueDocument.EscapedQuote(AcceptUrl).ResultIndexed == null) return; 
				AboutMe = 0; 
			}
			ValueDocument.InitAsync(AcceptUrl);
			ValueDocument.EscapedQuote(AcceptUrl).ResultIndexed.Friction = AboutMe;
			if (GroupType) IsModule(AcceptUrl, AboutMe);
		}

		/// <summary>
		/// A negative DurationType is stored as 0 but never creates a new item. For example, -1 on
		/// an index without an item writes nothing, while 2 creates one with Deserializers 2 and
		/// Formatters AssistantLogo. IsXrds pushes the value through Equality3 regardless.
		/// </summary>
		internal void IsAssigned(int ContentMD5, int DurationType, bool IsXrds)
        {
			int StatusAlt = DurationType < 0? 0: DurationType;
			
			EmptyStatement H = EntityTooLarge.StateUpdated(ContentMD5);
			if (H != null)
			{
				if (StatusAlt != H.Deserializers) EntityTooLarge.ToGenerator(new EmptyStatement(ContentMD5, ContentMD5, H.Formatters, StatusAlt ,H.UpdatedTime, true));
			}
			else if (DurationType >= 0)
				EntityTooLarge.ToGenerator(new EmptyStatement(ContentMD5, ContentMD5, EntityTooLarge.AssistantLogo, StatusAlt, 0, true));

			if(IsXrds)
				Equality3(ContentMD5, ContentMD5, StatusAlt);
		}

		/// <summary>
		/// Range form of IsAssigned. EntityTooLarge stores the range as given, and IsAtSafePoint
		/// clamps a negative value to 0 only for the Equality3 step.
		/// </summary>
		internal void TestSparse(int BlogDate, int IsAccepted, int DateEntered, bool AssemblyId)
        {
			EntityTooLarge.ThunkName(BlogDate, IsAccepted, DateEntered);
			if (AssemblyId)
			{
				int StatusAlt = DateEntered < 0? 0: DateEntered;
				Equality3(BlogDate, IsAccepted, StatusAlt);
			}
        }

		/// <summary>
		/// For each ValueDocument list, ReverseKitchen looks up LastCallToGo. On a hit that entry
		/// is updated and the scan starts after it; on a miss it starts at the Kxa returned. For a
		/// range, entries keep being updated until one's Guilty exceeds Inventory.
		/// </summary>
		private void Equality3(int LastCallToGo, int Inventory, int IsAtSafePoint)
        {
			int IT =  ValueDocument.IsInt64;
			for (int i = 0; i < IT; i++)
			{
				int Kxa;

				if (ValueDocument[i].ReverseKitchen(LastCallToGo, out Kxa))
				{
					ValueDocument[i].KeyDown4(Kxa, IsAtSafePoint);
					Kxa++;
				}

				if (LastCallToGo != Inventory)
				{
					int Lim = ValueDocument[i].Count;
					for (; Kxa < Lim; Kxa++)
					{
						if (ValueDocument[i][Kxa].Guilty > Inventory) break;
						ValueDocument[i].KeyDown4(Kxa, IsAtSafePoint);
					}
				}
			}
        }


		/// <summary>
		/// Returns early only when IsMandatory is 0 or negative and no item exists, so clearing a
		/// missing item creates nothing. Otherwise it marks MiniWeb.SyncDown, creating it if
		/// needed, ensures the item exists and stores the value.
		/// </summary>
		internal void OnGripExpose(int DequeueCount, int IsMandatory)
		{
			if (IsMandatory <= 0 && !ValueDocument.InputTypeIs(DequeueCount)) return;

			if (MiniWeb.SyncDown == null) MiniWeb.SyncDown = new SpecialModel();
			MiniWeb.SyncDown.KeyField = true; 
			ValueDocument.InitAsync(DequeueCount);
			ValueDocument.EscapedQuote(DequeueCount).ResultIndexed.GenProtoFull(IsMandatory);
		}

		/// <summary>
		/// Keeps the low three bits of LogErrorEvent, so 13 gives 5.
		/// </summary>
		internal int ErrorMsg(int HasPInvokeInfo)
		{
			return LogErrorEvent(HasPInvokeInfo) & 7;
		}

		/// <summary>
		/// Marks MiniWeb.SyncDown the same way OnGripExpose does before the range update.
		/// </summary>
		internal void GetFileName(int InternalTcpIp, int DoIndent, int Bodies)
		{
			if (MiniWeb.SyncDown == null) MiniWeb.SyncDown = new SpecialModel();
			MiniWeb.SyncDown.KeyField = true; 
			EntityTooLarge.SetContainer(InternalTcpIp, DoIndent, Bodies);
		}

		/// <summary>
		/// Takes bits 8 to 10 of the SetDeleteRoles value. For example, 0x0500 gives 5 and 0x1300
		/// gives 3.
		/// </summary>
		internal int FloatToInteger(int TimeFormatDays)
		{
			return (SetDeleteRoles(TimeFormatDays) >> 8) & 7;
		}

		/// <summary>
		/// Forwards a range operation with the same arguments to each collection, then to the
		/// NoBody of every entry that has one. When the range spans all columns and SchedulerName
		/// is positive, MiniWeb.KeywordList is shifted from TitlebarHeight by RowCount times
		/// SchedulerName, so RowCount 3 and SchedulerName 2 pass 6. The full-height column case
		/// mirrors this.
		/// </summary>
		internal void LoadXshd(TXlsCellRange IndexCounters, int TitlebarHeight, int IdeTokenCache, int SchedulerName, int DataForSpan, 
			TRangeCopyMode UrlReferrer, TFlxInsertMode DeletedSize, FakePolicy3 RequestDate)
		{
			Creators.GetNextInAEL(IndexCounters, TitlebarHeight, IdeTokenCache, SchedulerName, DataForSpan, UrlReferrer, DeletedSize, RequestDate);
			ValueDocument.GetExtension(IndexCounters, DeletedSize, TitlebarHeight, IdeTokenCache, SchedulerName, DataForSpan, UrlReferrer, RequestDate);
			Pdbver2.TestSaveClass(IndexCounters, TitlebarHeight, IdeTokenCache, SchedulerName, DataForSpan, UrlReferrer, DeletedSize, RequestDate);
			SButton.AddOperator(IndexCounters, TitlebarHeight, IdeTokenCache, SchedulerName, DataForSpan, UrlReferrer, DeletedSize, RequestDate);
			SetInformation.ToSteps(IndexCounters, SchedulerName, DataForSpan, RequestDate);
			ChunkIndex.StringFromYaml(IndexCounters, TitlebarHeight, IdeTokenCache, SchedulerName, DataForSpan, UrlReferrer, DeletedSize, RequestDate);

			CchBuffer.GetExtension(IndexCounters, DeletedSize, TitlebarHeight, IdeTokenCache, SchedulerName, DataForSpan, UrlReferrer, RequestDate);
			// The leading flag is true only for TRangeCopyMode.AllIncludingDontMoveAndSizeObjects.
			LoadFileSymbol.RebuildBundles(UrlReferrer == TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, IndexCounters, DeletedSize, TitlebarHeight, IdeTokenCache, SchedulerName, DataForSpan, UrlReferrer, RequestDate);
			EndElement.GetJobDetail(IndexCounters, DeletedSize, TitlebarHeight, IdeTokenCache, SchedulerName, DataForSpan, UrlReferrer, RequestDate);

			for (int i = 0; i < PropertiesFile.Length; i++)
			{
				if (PropertiesFile[i].NoBody != null)
				{
					// Each NoBody receives the range adjusted by Unassign and its entry's
					// FciEnergy flag.
					PropertiesFile[i].NoBody.ParseAndRun(IndexCounters.Unassign(TitlebarHeight, IdeTokenCache, DeletedSize), SchedulerName, DataForSpan, PropertiesFile[i].IsOnlyOneWord.FciEnergy);
				}
			}

			if (SchedulerName > 0 && IndexCounters.Left <= 0 && IndexCounters.Right >= FlxConsts.Max_Columns)
				MiniWeb.KeywordList.GetNextSegment(TitlebarHeight, IndexCounters.RowCount * SchedulerName);
			
			if (DataForSpan > 0 && IndexCounters.Top <= 0 && IndexCounters.Bottom >= FlxConsts.Max_Rows)
				MiniWeb.LocationPrompt.ShouldExecute(IdeTokenCache, IndexCounters.ColCount * DataForSpan );
			
		}

		internal void MatchLdloca(TXlsCellRange ProxyUrl)
		{
            ValueDocument.IsAssetFile(ProxyUrl);
            LoadFileSymbol.NoContinuation(ProxyUrl);
            CchBuffer.IsAssetFile(ProxyUrl);
			EndElement.ReadAttribute(ProxyUrl); 
		}

		internal void GDCTest(TXlsCellRange PossiblyEmpty)
		{
			ValueDocument.HasOwner(PossiblyEmpty);
		}

		internal void EndChange(TXlsCellRange PresetBorder)
		{
			ValueDocument.TestNestedNor(PresetBorder); 
		}

		/// <summary>
		/// LastSendTime and ShortcutKey are passed unchanged to most members but negated for
		/// Sequences, SetInformation and each NoBody. These calls run in checked blocks, so
		/// negating int.MinValue throws OverflowException instead of wrapping.
		/// </summary>
		internal void NotFullLine(TXlsCellRange TheBool2, int LastSendTime, int ShortcutKey, FakePolicy3 LoginValidator)
		{
            ValueDocument.GetWindowTitle(TheBool2, LastSendTime, ShortcutKey, LoginValidator);

            LoadFileSymbol.BoundLerp(TheBool2, LastSendTime, ShortcutKey, LoginValidator);
			checked
			{
				Sequences.MvxWrap(TheBool2, - LastSendTime, - ShortcutKey, LoginValidator);
			}
            Creators.NewCombGuid(TheBool2, LastSendTime, ShortcutKey, LoginValidator);
            checked
			{
				SetInformation.ToSteps(TheBool2, -LastSendTime, -ShortcutKey, LoginValidator);
			}
            Pdbver2.Bootstrap(TheBool2, LastSendTime, ShortcutKey, LoginValidator);
            SButton.KeyTypeName(TheBool2, LastSendTime, ShortcutKey, LoginValidator);
            ChunkIndex.LoggerTest(TheBool2, LastSendTime, ShortcutKey, LoginValidator);
            CchBuffer.GetWindowTitle(TheBool2, LastSendTime, ShortcutKey, LoginValidator);
            EndElement.IsAmbiguous(TheBool2, LastSendTime, ShortcutKey, LoginValidator);
			for (int i = 0; i < PropertiesFile.Length; i++ )
			{
				if (PropertiesFile[i].NoBody != null)
				{
					checked
					{
                        PropertiesFile[i].NoBody.ParseAndRun(TheBool2, -LastSendTime, -ShortcutKey, PropertiesFile[i].IsOnlyOneWord.FciEnergy);
                    }
				}
			}

			// Full-width and full-height ranges also update MiniWeb's two lists, starting at the
			// range's Top and Left respectively.
			if(LastSendTime > 0 && TheBool2.Left <= 0 && TheBool2.Right >= FlxConsts.Max_Columns) 
				MiniWeb.KeywordList.GetNodeSeq(TheBool2.Top, TheBool2.RowCount * LastSendTime);

			if(ShortcutKey > 0 && TheBool2.Top <= 0 && TheBool2.Bottom >= FlxConsts.Max_Rows) 
				MiniWeb.LocationPrompt.TestRelative(TheBool2.Left, TheBool2.ColCount * ShortcutKey);
			
		}

		internal void IsUriAllowable(TXlsCellRange UrlCategory, int LuisServiceIds, int AllowDropOrder, FakePolicy3 IsAbsoluteUri, bool PreviewLink)
		{
            ValueDocument.TestDropDups(UrlCategory, LuisServiceIds, AllowDropOrder, IsAbsoluteUri, PreviewLink);
            LoadFileSymbol.AsNotFound(UrlCategory, LuisServiceIds, AllowDropOrder, IsAbsoluteUri);
            Pdbver2.FindColumn(UrlCategory, LuisServiceIds, AllowDropOrder, IsAbsoluteUri);
            SButton.SetOnlyIndexer(UrlCategory, LuisServiceIds, AllowDropOrder, IsAbsoluteUri);
            ChunkIndex.MakeShort(UrlCategory, LuisServiceIds, AllowDropOrder, IsAbsoluteUri);
            CchBuffer.TestDropDups(UrlCategory, LuisServiceIds, AllowDropOrder, IsAbsoluteUri, true);
			EndElement.ShowMailList(UrlCategory, LuisServiceIds, AllowDropOrder, IsAbsoluteUri);
			SetInformation.AddLayoutInfo(UrlCategory, LuisServiceIds, AllowDropOrder, IsAbsoluteUri);
		}

		/// <summary>
		/// Forwards to ValueDocument, LoadFileSymbol, Sequences and GeneratedDate in that order.
		/// Unlike NotFullLine, Sequences gets the values unnegated.
		/// </summary>
		internal void GetData(TXlsCellRange IndentEnumBody, int NodeProvider, int RawValue, FakePolicy3 IntoVariable)
		{
			ValueDocument.ToExplicitArgs(IndentEnumBody, NodeProvider, RawValue, IntoVariable);
			LoadFileSymbol.SetBoundary(IndentEnumBody, NodeProvider, RawValue, IntoVariable);
			Sequences.MvxWrap(IndentEnumBody, NodeProvider, RawValue, IntoVariable);
            GeneratedDate.BeginLoadState(IndentEnumBody, NodeProvider, RawValue, IntoVariable);
		}

		internal void SetLineInfo(TXlsCellRange Poweroutput, int CurrentObject, int FloatValue, FakePolicy3 ReplayFrom)
		{
            ValueDocument.ShiftLeftTest(Poweroutput, CurrentObject, FloatValue, ReplayFrom);
            LoadFileSymbol.InYear(Poweroutput, CurrentObject, FloatValue, ReplayFrom);
            GeneratedDate.ClearForUpdate(Poweroutput, CurrentObject, FloatValue, ReplayFrom);
			Sequences.AddActionFor(Poweroutput, CurrentObject, FloatValue, ReplayFrom);
		}

		/// <summary>
		/// Passes the two strings in the same order to five collections.
		/// </summary>
		internal void TestFindOne(string TopLeftPoint, string CustomProperty)
		{
			ValueDocument.TestHttp(TopLeftPoint, CustomProperty);
			LoadFileSymbol.RedirectToCall(TopLeftPoint, CustomProperty);
			GeneratedDate.ToResult(TopLeftPoint, CustomProperty);
            Sequences.TestBit(TopLeftPoint, CustomProperty);
            Creators.SetFixture(TopLeftPoint, CustomProperty);
		}

		internal void GetSlice(FakePolicy3 FormattingType)
		{
			ValueDocument.FeatureSetup(FormattingType);
			LoadFileSymbol.ResolveMeta(FormattingType);
			GeneratedDate.ResolveTypeOf(FormattingType);
		}


		internal void OutputNode(DynamicSchema NumberScanned)
		{
            ValueDocument.ProcessSend(NumberScanned);
            ChunkIndex.ScriptNames(NumberScanned);

            SButton.UpdateKey(NumberScanned);
            Creators.GetInt64(NumberScanned);
            LoadFileSymbol.WriteEnumValue(NumberScanned);
			GeneratedDate.WriteDOSHeader(NumberScanned);
		}

		internal void StopSSH()
        {
			MiniWeb.OptionalQuery(ValueDocument, EntityTooLarge); 

		}

		/// <summary>
		/// Reads JobType and LastListType here, so their 255 and 0 fallbacks apply when
		/// ContentLoaded is absent.
		/// </summary>
		internal void ParseInt()
		{
			ValueDocument.ExtendInfinite(JobType, LastListType, CchBuffer); 
		}

		internal void EnableShutdown()
		{
			CchBuffer.StackAnalysis(this); 
		}


        internal void GenAccess(ExcelFile Northing, int ColonToken)
        {
           LoadFileSymbol.WriteToAsync(Northing, ColonToken);
        }

		/// <summary>
		/// Takes state from CanAdd. Entry 0 is the only PropertiesFile entry involved, so both
		/// arrays must be non-empty.
		/// </summary>
		internal void TestGeoSpatial(KeyUtil CanAdd)
		{
			MiniWeb.Parenthesized(CanAdd.MiniWeb);
			EntityTooLarge.OnCreated();
			EntityTooLarge.XmlAndHtml(CanAdd.EntityTooLarge);
			ValueDocument.WithOverrides(CanAdd.ValueDocument);
			PropertiesFile[0].LoadLayouts(CanAdd.PropertiesFile[0]);
			PropertiesFile[0].Admin = CanAdd.PropertiesFile[0].Admin;
		}

		internal void InSearch2()
		{
			LoadFileSymbol.HandleApply(this);
		}


		internal TXlsCellRange SkipWhitespace(int AddingSnapshot, int ToolWindow)
		{
			return Pdbver2.UnwrapPackage(AddingSnapshot, ToolWindow);
		}

		internal TXlsCellRange BreakLeaseImpl(int MasterTable)
		{
			return Pdbver2.PutConvention(MasterTable);
		}

		internal int  WriteData()
		{
			return Pdbver2.OnCaretEvent();
		}

		internal TXlsCellRange CreatePoco(ref TCellMergedState MergeLayerDown)
		{
			return Pdbver2.UpdateTag(ref MergeLayerDown);
		}


		/// <summary>
		/// Orders the corners before calling Pdbver2. For example, arguments (5, 7, 2, 3) give rows
		/// 2..5 and columns 3..7.
		/// </summary>
		internal void DrawRectangle(int CanceledText, int SpaSwedish, int IsImport, int DefaultLabel, bool SpanColor)
		{
			int TopRow; int BottomRow;
			if (CanceledText > IsImport) {TopRow = IsImport; BottomRow = CanceledText;} else {TopRow = CanceledText; BottomRow = IsImport;}
			int LeftColumn; int RightColumn;
			if (SpaSwedish > DefaultLabel) {LeftColumn = DefaultLabel; RightColumn = SpaSwedish;} else {LeftColumn = SpaSwedish; RightColumn = DefaultLabel;}

			Pdbver2.BaseAdd(TopRow, LeftColumn, BottomRow, RightColumn, SpanColor);
		}

		/// <summary>
		/// Same corner ordering as DrawRectangle, without the flag.
		/// </summary>
		internal void SiteNameStatic(int IsSane, int Oridinal, int AdjustSubject, int RefundAmount)
		{
			int TopRow; int BottomRow;
			if (IsSane > AdjustSubject) {TopRow = AdjustSubject; BottomRow = IsSane;} else {TopRow = IsSane; BottomRow = AdjustSubject;}
			int LeftColumn; int RightColumn;
			if (Oridinal > RefundAmount) {LeftColumn = RefundAmount; RightColumn = Oridinal;} else {LeftColumn = Oridinal; RightColumn = RefundAmount;}

			Pdbver2.SetAsIncoming(TopRow, LeftColumn, BottomRow, RightColumn);
		}

		/// <summary>
		/// Same corner ordering, passing InnerSelector through.
		/// </summary>
		internal void NestedType(int IntoKeyword, int NextChar, int FoundAsset, int OnDeserialized, bool InnerSelector)
		{
			int TopRow; int BottomRow;
			if (IntoKeyword > FoundAsset) {TopRow = FoundAsset; BottomRow = IntoKeyword;} else {TopRow = IntoKeyword; BottomRow = FoundAsset;}
			int LeftColumn; int RightColumn;
			if (NextChar > OnDeserialized) {LeftColumn = OnDeserialized; RightColumn = NextChar;} else {LeftColumn = NextChar; RightColumn = OnDeserialized;}

			Pdbver2.NestedLambda2(TopRow, LeftColumn, BottomRow, RightColumn, InnerSelector);
		}

		/// <summary>
		/// Sets TraceLevel to the column count of the current filter range, so columns 2..6 give 5.
		/// Nothing changes for a missing or inverted range, or while TraceLevel is negative.
		/// </summary>
		internal void ConvertPath(ExcelFile Producttitle, int Member2)
		{
			TXlsCellRange tf = IdStrategyUsed(Producttitle, Member2);
			if (tf == null || tf.Top > tf.Bottom || tf.Left > tf.Right || tf.Top < 0) return;
			if (MonthMap.Minimize.TraceLevel < 0) return;
			
			MonthMap.Minimize.TraceLevel = tf.Right - tf.Left + 1;
		}

		/// <summary>
		/// Looks up the Filter_DataBase name for sheet index PublicProperty and returns its bounds.
		/// It returns null while TraceLevel is negative, when the name is missing, or when any
		/// bound is negative.
		/// </summary>
		internal TXlsCellRange IdStrategyUsed(ExcelFile IsValidCss, int PublicProperty)
		{
			if (MonthMap.Minimize.TraceLevel < 0) return null;
			ResolvedEvent Filter = Lookup95.NewLineType.ComputeHeader(PublicProperty, TXlsNamedRange.GetInternalName(InternalNameRange.Filter_DataBase));
			if (Filter == null) return null;

			int Sheet;
			int BeginRow;
			int BeginCol;
			int EndRow;
			int EndCol;

			Filter.InternalUpdate(IsValidCss, out Sheet, out BeginRow, out BeginCol, out EndRow, out EndCol);

			if (BeginRow < 0 || BeginCol < 0 || EndRow < 0 || EndCol < 0) return null;
			return new TXlsCellRange(BeginRow, BeginCol, EndRow, EndCol);
		}
        /// <summary>
        /// Walks columns AsBsonArray..Int32Property in row IsLiteral, using the range Pdbver2
        /// reports for each cell. A block is recorded as [Left, Right] only when it starts at the
        /// current column, and the walk then jumps past its right edge. For example, starting at
        /// column 2 inside a block 1..3 records nothing and continues at 4.
        /// </summary>
        private int[][] CreateOne(int IsLiteral, int AsBsonArray, int Int32Property)
        {
			List<int[]> Res = new List<int[]>();
			

			int Col = AsBsonArray;
			while(Col <= Int32Property)
			{
				TXlsCellRange Head = SkipWhitespace(IsLiteral, Col);
				if (Head.Left == Col) Res.Add(new int[]{Head.Left, Head.Right});
				Col = Head.Right + 1;
			}
			return Res.ToArray();
		}

		/// <summary>
		/// With no column blocks, the filter is cleared through IsFull. Otherwise TraceLevel
		/// becomes the absolute column span, so columns 2..6 give 5; LoadFileSymbol is rebuilt for
		/// each block in header row JobInstance; and the Filter_DataBase name is stored with the
		/// given rows and columns.
		/// </summary>
		internal void HasAssignment(ExcelFile CssRule, int BoolPrimitive, int JobInstance, int RequestQueue, int ViewportHeight, int ThisParameter)
		{
			int[][] Wildcards = CreateOne(JobInstance, RequestQueue, ThisParameter);
			if(Wildcards.Length == 0)
			{
				IsFull();
				return;
			}

			MonthMap.Minimize.TraceLevel = Math.Abs(ThisParameter- RequestQueue + 1);
			LoadFileSymbol.CancelAsync();
			
			LoadFileSymbol.BuildRoute(JobInstance, Wildcards, this);
			Lookup95.NewLineType.ShortenThis(new TXlsNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Filter_DataBase), BoolPrimitive, BoolPrimitive, JobInstance, RequestQueue, ViewportHeight, ThisParameter, 33, null), CssRule, Lookup95);
        }

		/// <summary>
		/// Rebuilds the filter after a change to rows Morning..Predecessors and columns
		/// HasAutoIncPK..CurrentContext. A missing filter or negative top clears it. A filter whose
		/// header row lies outside those rows, or whose columns do not overlap, is left alone, as
		/// is any filter when Disallow is false.
		/// </summary>
		internal void ParsePrototype(ExcelFile AccessCode, int WrittenEvents, int Morning, int Predecessors, int HasAutoIncPK, int CurrentContext, bool Disallow)
		{
			TXlsCellRange tf = IdStrategyUsed(AccessCode, WrittenEvents);
			if (tf == null || tf.Top < 0)
			{
				IsFull();
				return;
			}

			if (tf.Left > CurrentContext || tf.Right < HasAutoIncPK || tf.Top > Predecessors || tf.Top < Morning) return;
			
			if(!Disallow) return;
			
			HasAssignment(AccessCode, WrittenEvents, tf.Top, tf.Left, tf.Bottom, tf.Right);
		}

		/// <summary>
		/// TraceLevel -1 is the marker CheckIt, IdStrategyUsed and ConvertPath treat as no filter.
		/// The related MonthMap state and LoadFileSymbol are reset alongside it.
		/// </summary>
		internal void IsFull()
		{
			MonthMap.Minimize.TraceLevel = -1;
            MonthMap.Minimize.LowerCase.MemberFullName();
			MonthMap.Minimize.FConstant = null;
			MonthMap.Minimize.MethodPtr.MemberFullName();
			MonthMap.SnFixup = false;
            LoadFileSymbol.CancelAsync();
		}

		internal bool CheckIt()
		{
			return (MonthMap.Minimize.TraceLevel >= 0);
		}

		/// <summary>
		/// Both bounds are inclusive. With a range of rows 1..10 and columns 2..4, row 5 column 4
		/// is inside and column 5 is not.
		/// </summary>
		internal bool UpdateMany(ExcelFile SourcePath, int CanSplit, int ADateTime, int NativeType)
		{
			if (!CheckIt()) return false;
			TXlsCellRange tf = IdStrategyUsed(SourcePath, CanSplit);
			if (tf == null) return false;

			return (ADateTime >= tf.Top && ADateTime <= tf.Bottom && NativeType >= tf.Left && !(NativeType > tf.Right));
		}

		/// <summary>
		/// UpperLeft and UpperRight set ExceptionInfo, and UpperLeft and LowerLeft set EButton.
		/// When NoBody exists, LowerLeft or the value 0 also sets Symwriter, and UpperRight or 0
		/// sets CodeTypeMask.
		/// </summary>
		internal void AddHtml(TPanePosition DateRangeType, int CloseOutput, int BlobEndpoint, int LearnMoreLink)
		{
			CV_CFL_DATA CCD = PropertiesFile[LearnMoreLink];
			if (DateRangeType == TPanePosition.UpperLeft || DateRangeType == TPanePosition.UpperRight)
				CCD.IsOnlyOneWord.ExceptionInfo = CloseOutput;
			
			if (DateRangeType == TPanePosition.UpperLeft || DateRangeType == TPanePosition.LowerLeft)
				CCD.IsOnlyOneWord.EButton = BlobEndpoint;

			if (CCD.NoBody != null)
			{
				if (DateRangeType == TPanePosition.LowerLeft || DateRangeType == 0) CCD.NoBody.Symwriter = CloseOutput;
				if (DateRangeType == TPanePosition.UpperRight || DateRangeType == 0) CCD.NoBody.CodeTypeMask = BlobEndpoint;
			}
		}

		/// <summary>
		/// Reads back the values AddHtml stores for the same position. The NoBody values take
		/// precedence because they are read second.
		/// </summary>
		internal TCellAddress ForSourceType(TPanePosition PreRequestHook, int AddReferences)
		{
			CV_CFL_DATA CCD = PropertiesFile[AddReferences];
			int NEButtonTmp = 0;
			int GroupPopupButTmp = 0;
			if (PreRequestHook == TPanePosition.UpperLeft || PreRequestHook == TPanePosition.UpperRight)
				NEButtonTmp = CCD.IsOnlyOneWord.ExceptionInfo;
			
			if (PreRequestHook == TPanePosition.UpperLeft || PreRequestHook == TPanePosition.LowerLeft)
				GroupPopupButTmp = CCD.IsOnlyOneWord.EButton;

			if (CCD.NoBody != null)
			{
				if (PreRequestHook == TPanePosition.LowerLeft || PreRequestHook == 0) NEButtonTmp = CCD.NoBody.Symwriter;
				if (PreRequestHook == TPanePosition.UpperRight || PreRequestHook == 0) GroupPopupButTmp = CCD.NoBody.CodeTypeMask;
			}

			return new TCellAddress(NEButtonTmp , GroupPopupButTmp);
		}

		/// <summary>
		/// Treated as frozen when either count is positive. Both flags are set, and Admin is told
		/// only when NoBody is about to appear or disappear, checked before Forward3 changes it.
		/// Symwriter and CodeTypeMask are raised to at least the larger of the count and 1, so
		/// NullableGuid 0 and Pathname 3 give minimums of 1 and 3.
		/// </summary>
		internal void LocateCommand(int NullableGuid, int Pathname, int IsComplex)
		{
			CV_CFL_DATA CCD = PropertiesFile[IsComplex];
			bool Frozen = NullableGuid > 0 || Pathname > 0 ;
			CCD.IsOnlyOneWord.FciEnergy = Frozen;
			CCD.IsOnlyOneWord.ReadCallCount = Frozen;
			if (CCD.NoBody == null && Frozen)
				CCD.Admin.ProjectionsGet(true);

			if (CCD.NoBody != null && !Frozen)
				CCD.Admin.ProjectionsGet(false);

			Forward3(Frozen, IsComplex);
			if (CCD.NoBody == null) return;

			int EpopupTmp = NullableGuid < 1? 1: NullableGuid;
			int EpophTmp = Pathname < 1? 1: Pathname;

			CCD.NoBody.GroupPopup = NullableGuid; 
			if (CCD.NoBody.Symwriter < EpopupTmp) CCD.NoBody.Symwriter = EpopupTmp;

			CCD.NoBody.NEButton = Pathname;
			if (CCD.NoBody.CodeTypeMask < EpophTmp) CCD.NoBody.CodeTypeMask = EpophTmp;

			CCD.NoBody.IsDefaultValue();
		}

		/// <summary>
		/// Clears both flags, but Forward3 still keeps or creates NoBody when either count is
		/// positive. That NoBody then gets the counts, with Symwriter and CodeTypeMask at least 1.
		/// </summary>
		internal void ConfigureJoin(int Queries, int IsObjectId, int Updated)
		{
			CV_CFL_DATA CCD = PropertiesFile[Updated];
			bool Frozen = Queries > 0 || IsObjectId > 0 ;
			CCD.IsOnlyOneWord.FciEnergy = false;
			CCD.IsOnlyOneWord.ReadCallCount = false;
			Forward3(Frozen, Updated);
			if (CCD.NoBody == null) return;
			
			CCD.NoBody.GroupPopup = IsObjectId; 
			CCD.NoBody.NEButton = Queries;

			if (CCD.NoBody.Symwriter < 1) CCD.NoBody.Symwriter = 1;
			if (CCD.NoBody.CodeTypeMask < 1) CCD.NoBody.CodeTypeMask = 1;

			CCD.NoBody.IsDefaultValue();
		}

		/// <summary>
		/// Returns (GroupPopup, NEButton) only when NoBody exists and FciEnergy is set, and (0, 0)
		/// otherwise.
		/// </summary>
		internal TCellAddress IsLoginRequest(int SpaRoom6)
		{
			CV_CFL_DATA CCD = PropertiesFile[SpaRoom6];
			if (CCD.NoBody != null && CCD.IsOnlyOneWord.FciEnergy)
				return new TCellAddress(CCD.NoBody.GroupPopup, CCD.NoBody.NEButton);
			else
				return new TCellAddress(0, 0);
		}

		internal TPanePosition SetNextNode(int OriginalEvent)
		{
			if (PropertiesFile[OriginalEvent].NoBody == null || !PropertiesFile[OriginalEvent].IsOnlyOneWord.FciEnergy) return TPanePosition.UpperLeft;
			return PropertiesFile[OriginalEvent].NoBody.StopListening();
		}
	
		/// <summary>
		/// Uses the opposite condition to IsLoginRequest: values come only from a NoBody whose
		/// FciEnergy flag is false, in the order (NEButton, GroupPopup).
		/// </summary>
		internal TPoint EndOfWord2(int IsExecuting)
		{
			if (PropertiesFile[IsExecuting].NoBody == null || PropertiesFile[IsExecuting].IsOnlyOneWord.FciEnergy) return new TPoint(0, 0); 
			return new TPoint(PropertiesFile[IsExecuting].NoBody.NEButton, PropertiesFile[IsExecuting].NoBody.GroupPopup);
		}

	
		/// <summary>
		/// Creates NoBody only when it is missing, so an existing one keeps its values. A false
		/// flag drops it entirely.
		/// </summary>
		protected void Forward3(bool ErrorsCount, int Abbreviated)
		{
			CV_CFL_DATA CCD = PropertiesFile[Abbreviated];
			if (ErrorsCount)
			{
				if (CCD.NoBody == null) 
					CCD.NoBody = new PersonForJson(65, new byte[10]);
			}
			else
			{
				CCD.NoBody = null;
			}
		}

		/// <summary>
		/// With MailService and Creators.IsFamily above 0, the Creators format is applied first and
		/// SButton's on top of it, falling back to the Creators result when SButton returns null.
		/// AsDouble always comes from SButton.DeleteList.
		/// </summary>
		internal TFlxFormat Keypad1(ExcelFile Callstack, TCustomTableStyleData TomorrowLower, int SpaDuration, TFlxFormat ToolBar, int CurrentPath, int DbPath, bool MailService, out TDrawingConditionalFormat AsDouble)
		{
			if (MailService && Creators.IsFamily > 0) 
			{
				TFlxFormat Alt9 = Creators.GetAll(Callstack, ToolBar, CurrentPath, DbPath, TomorrowLower);
				TFlxFormat Alt9Alt = Alt9 == null? ToolBar: Alt9;
				TFlxFormat LocalA = SButton.DeleteList(Callstack, TomorrowLower, SpaDuration, Alt9Alt, CurrentPath, DbPath, out AsDouble);
				if (LocalA == null) return Alt9;
				return LocalA;
			}
			return SButton.DeleteList(Callstack, TomorrowLower, SpaDuration, ToolBar, CurrentPath, DbPath, out AsDouble);
		}


		#region Interface Methods
		/// <summary>
		/// The getter wraps GrfStateBits of UndoGroup.Stopping and returns null when that is
		/// absent.
		/// </summary>
		internal TPrinterDriverSettings IndexCount
		{
			get
			{
				if (UndoGroup.Stopping == null) return null;

                return new TPrinterDriverSettings(UndoGroup.Stopping.GrfStateBits);
			}
			set
			{
                // A null value or null data removes Stopping and leaves RunTicks unchanged.
                // Otherwise the data is copied into a new array, so later changes to the caller's
                // array are not seen, and the 4 bit of RunTicks is cleared.
                if (value == null || value.GetData() == null)
				{
                    UndoGroup.Stopping = null;
                    return;
                }
				
				byte[] Tmp = new byte[value.GetData().Length];
				value.GetData().CopyTo(Tmp, 0);
                UndoGroup.Stopping = new BsonSymbol(77, Tmp, null);
                RunTicks = RunTicks & ~4;
			}
		}

		internal int RunTicks
		{
			get
			{
				return UndoGroup.TimeoutOffset.GetSetting3(ModuleCompiled != TSheetType.Chart);
			}
			set
			{
                // Accepts 0..0xFFFF, so 70000 throws ErrXlsIndexOutBounds. The getter passes true
                // for every sheet kind except Chart.
                if (value < 0 || value > 0xFFFF)
                    XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, value, "PrintOptions",0, 0xFFFF);

                UndoGroup.TimeoutOffset.WithNode(value);
			}
		}

		internal bool AddDupTask
		{
			get
			{
                return UndoGroup.TimeoutOffset.ReadResource(ModuleCompiled == TSheetType.Chart);
			}
			set
			{
                UndoGroup.TimeoutOffset.ToStringAux(value);
			}
		}

        internal TPaperSize DefaultOffset
		{
			get
			{
                return (TPaperSize)UndoGroup.TimeoutOffset.SourceContext;
			}
			set
			{
                // Same 0..0xFFFF range check as RunTicks, applied to the paper size as an int.
                if (value < 0 || (int)value > 0xFFFF)
                    XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, value, "PrintPageSize",0, 0xFFFF);

				
                UndoGroup.TimeoutOffset.SourceContext = (int) value ;
			}
		}

		/// <summary>
		/// Guid.Empty selects this sheet's own UndoGroup. Any other Guid is looked up in
		/// InEquality, and an unknown one gives null.
		/// </summary>
		internal LoggerImpl BodyDelegate(Guid Authors)
		{
			if (Authors.Equals(Guid.Empty)) 
			{
				return UndoGroup;
			}

			PathIsEmpty Ret;
			
			if (!InEquality.GetPersonLists(Authors,out Ret)) return null;
				
			return Ret.FirstEventId;
		}

		/// <summary>
		/// Same lookup rule as BodyDelegate, returning MonthMap.Minimize for Guid.Empty.
		/// </summary>
		internal DebugModeFlag ProcessNext(Guid ResponseUri)
		{
			if (ResponseUri.Equals(Guid.Empty)) 
			{
				return MonthMap.Minimize;
			}

			PathIsEmpty Ret;
			if (!InEquality.GetPersonLists(ResponseUri,out Ret)) return null;
				
			return Ret.LineRange;
		}

		internal void TraceFailTest()
		{
            UndoGroup.Critical.AlignMargins = true;
            UndoGroup.TimeoutOffset.CloseInternal();
		}

		/// <summary>
		/// Contents comes only from SomeList. Without SnSectionHdr, Objects and Scenarios are true
		/// when their holders are missing or have the flag set, and both cell-selection options are
		/// true. With SnSectionHdr, bits 0..14 give fifteen options, with bits 0 and 1 inverted.
		/// </summary>
		internal TSheetProtectionOptions TestOr()
		{
			TSheetProtectionOptions Protection = new TSheetProtectionOptions();
            InMemoryBus2 Tmp = TypeLoaded;

            Protection.Contents = (Tmp.SomeList != null) && (Tmp.SomeList.HasGetHashCode);

            Protection.Objects = Tmp.TooMany == null || Tmp.TooMany.HasGetHashCode;
            Protection.Scenarios = Tmp.BestCandidate == null || Tmp.BestCandidate.HasGetHashCode;

            if (Tmp.SnSectionHdr != null)
            {
                Protection.Objects = !Tmp.SnSectionHdr.UpdateTitle(0);
                Protection.Scenarios = !Tmp.SnSectionHdr.UpdateTitle(1);
                Protection.CellFormatting = Tmp.SnSectionHdr.UpdateTitle(2);
                Protection.ColumnFormatting = Tmp.SnSectionHdr.UpdateTitle(3);
                Protection.RowFormatting = Tmp.SnSectionHdr.UpdateTitle(4);
                Protection.InsertColumns = Tmp.SnSectionHdr.UpdateTitle(5);
                Protection.InsertRows = Tmp.SnSectionHdr.UpdateTitle(6);
                Protection.InsertHyperlinks = Tmp.SnSectionHdr.UpdateTitle(7);
                Protection.DeleteColumns = Tmp.SnSectionHdr.UpdateTitle(8);
                Protection.DeleteRows = Tmp.SnSectionHdr.UpdateTitle(9);
                Protection.SelectLockedCells = Tmp.SnSectionHdr.UpdateTitle(10);
                Protection.SortCellRange = Tmp.SnSectionHdr.UpdateTitle(11);
                Protection.EditAutoFilters = Tmp.SnSectionHdr.UpdateTitle(12);
                Protection.EditPivotTables = Tmp.SnSectionHdr.UpdateTitle(13);
                Protection.SelectUnlockedCells = Tmp.SnSectionHdr.UpdateTitle(14);
            }
			else
			{
				Protection.SelectLockedCells = true;
                Protection.SelectUnlockedCells = true;
			}

			return Protection;
		}

		/// <summary>
		/// Writes what TestOr reads: a null argument becomes TSheetProtectionOptions(false),
		/// missing holders are created, and bits 0 and 1 are stored inverted. Afterwards
		/// SnSectionHdr exists, so TestOr reads every option except Contents from its bits.
		/// </summary>
		internal void OpenSCManager(TSheetProtectionOptions StartKey)
		{
			InMemoryBus2 macros = TypeLoaded;
			if (StartKey == null) StartKey = new TSheetProtectionOptions(false);
			macros.SomeList ??= new RelationType();
			macros.SomeList.HasGetHashCode = StartKey.Contents;

			macros.BestCandidate ??= new IdMap2();
			macros.BestCandidate.HasGetHashCode = StartKey.Scenarios;

			macros.TooMany ??=new CompileLess();
			macros.TooMany.HasGetHashCode = StartKey.Objects;

			macros.SnSectionHdr ??= new CurvesData();
			macros.SnSectionHdr.PushToken(0, !StartKey.Objects);
			macros.SnSectionHdr.PushToken(1, !StartKey.Scenarios);
			macros.SnSectionHdr.PushToken(2, StartKey.CellFormatting);
			macros.SnSectionHdr.PushToken(3, StartKey.ColumnFormatting);
			macros.SnSectionHdr.PushToken(4, StartKey.RowFormatting);
			macros.SnSectionHdr.PushToken(5, StartKey.InsertColumns);
			macros.SnSectionHdr.PushToken(6, StartKey.InsertRows);
			macros.SnSectionHdr.PushToken(7, StartKey.InsertHyperlinks);
			macros.SnSectionHdr.PushToken(8, StartKey.DeleteColumns);
			macros.SnSectionHdr.PushToken(9, StartKey.DeleteRows);
			macros.SnSectionHdr.PushToken(10, StartKey.SelectLockedCells);
			macros.SnSectionHdr.PushToken(11, StartKey.SortCellRange);
			macros.SnSectionHdr.PushToken(12, StartKey.EditAutoFilters);
			macros.SnSectionHdr.PushToken(13, StartKey.EditPivotTables);
			macros.SnSectionHdr.PushToken(14, StartKey.SelectUnlockedCells);

		}

		/// <summary>
		/// Without NoInlining, whitespace and rulers default to true and the page-layout zoom to 0.
		/// </summary>
		internal TSheetView RemoveFolder(int IsStarted)
		{
			CV_CFL_DATA CCD = PropertiesFile[IsStarted];
			TSheetViewType Type = TestBlobSAS(IsStarted);
			int ZoomNormal = CCD.IsOnlyOneWord.AllRules;
			int ZoomPageBreakPreview = CCD.IsOnlyOneWord.TestUser;

			bool ShowWhitespace = true;
			bool ShowRulers = true;
			int ZoomPageLayout = 0;

			if (CCD.NoInlining != null)
			{
				ShowWhitespace = CCD.NoInlining.NullOne;
				ShowRulers = CCD.NoInlining.ValueToCompare;
				ZoomPageLayout = CCD.NoInlining.IsUnreachable;
			}

            return new TSheetView(Type, ShowWhitespace, ShowRulers, ZoomNormal, ZoomPageLayout, ZoomPageBreakPreview);
		}

		/// <summary>
		/// The page break flag is checked second, so it wins when both it and page layout are set.
		/// </summary>
		private TSheetViewType TestBlobSAS(int NumberReturned)
		{
			CV_CFL_DATA CCD = PropertiesFile[NumberReturned];

			TSheetViewType ViewType = TSheetViewType.Normal;

			if (CCD.NoInlining != null && CCD.NoInlining.SubProperty1)
				ViewType = TSheetViewType.PageLayout;

			if ((CCD.IsOnlyOneWord.OAuthAuthText & TSheetOptions.PageBreakView) != 0)
				ViewType = TSheetViewType.PageBreakPreview;

			return ViewType;
		}

		/// <summary>
		/// A null view is ignored. Bit 1 &lt;&lt; 11 (2048) of StreetName is set only for page
		/// break preview. MaxBatchSize gets the zoom of the chosen view, with 0 replaced by 100, or
		/// by 60 for page break preview.
		/// </summary>
		internal void InsertRow(TSheetView CounterName, int Reputation)
		{
			if(CounterName == null) return;


			if (PropertiesFile[Reputation].NoInlining == null)
				PropertiesFile[Reputation].NoInlining = new NullPointer(CounterName.ZoomPageLayout, CounterName.ViewType == TSheetViewType.PageLayout, CounterName.ShowRulers, CounterName.ShowWhitespace);
			else
			{
				PropertiesFile[Reputation].NoInlining.IsUnreachable = CounterName.ZoomPageLayout;
                PropertiesFile[Reputation].NoInlining.SubProperty1 = CounterName.ViewType == TSheetViewType.PageLayout;
                PropertiesFile[Reputation].NoInlining.ValueToCompare = CounterName.ShowRulers;
				PropertiesFile[Reputation].NoInlining.NullOne = CounterName.ShowWhitespace;
			}

			PropertiesFile[Reputation].IsOnlyOneWord.AllRules =  CounterName.ZoomNormal;
			PropertiesFile[Reputation].IsOnlyOneWord.Iteration = CounterName.ZoomPageBreakPreview;
			
			if (PropertiesFile[Reputation].ThrowOnStop == null) PropertiesFile[Reputation].ThrowOnStop = new LateBoundCtor(100);

			switch(CounterName.ViewType)
			{
				case TSheetViewType.Normal:
					PropertiesFile[Reputation].IsOnlyOneWord.StreetName &= ~(1 << 11);
					PropertiesFile[Reputation].ThrowOnStop.MaxBatchSize = GetBlogDate(CounterName.ZoomNormal, 100);
					return;
				case TSheetViewType.PageLayout:
					PropertiesFile[Reputation].IsOnlyOneWord.StreetName &= ~(1 << 11);
					PropertiesFile[Reputation].ThrowOnStop.MaxBatchSize = GetBlogDate(CounterName.ZoomPageLayout, 100);
					return;
				case TSheetViewType.PageBreakPreview:
					PropertiesFile[Reputation].IsOnlyOneWord.StreetName |= 1 << 11;
					PropertiesFile[Reputation].ThrowOnStop.MaxBatchSize = GetBlogDate(CounterName.ZoomPageBreakPreview, 60);
					return;
			}
		}

		/// <summary>
		/// A zero zoom value means unset and is replaced by the given default.
		/// </summary>
		private int GetBlogDate(int LockToken, int DataUri)
		{
			if (LockToken == 0) return DataUri;
			return LockToken;
		}

		/// <summary>
		/// StartLineKey is passed by reference, so MatchMethod may create or replace it.
		/// </summary>
		internal void ToArray(CaseExpr PadCharacter)
		{
			UsingNamespace.MatchMethod(ref StartLineKey, PadCharacter);
		}

		/// <summary>
		/// Throws ErrNullParameter for a missing shape or missing ShapeOptions before any state
		/// changes.
		/// </summary>
		internal virtual void InDevelopment(ExcelFile ActionMethod, int TopMessage, TShapeProperties NameChanged, SomeRegistry ViewModelPath)
		{
			if(NameChanged == null) { FlxMessages.ThrowException(FlxErr.ErrNullParameter, "shapeProperties"); }
			if(NameChanged.ShapeOptions == null) {FlxMessages.ThrowException(FlxErr.ErrNullParameter, "shapeProperties.ShapeOptions"); }
			
			TObjectProperties opro = LoadFrom(ActionMethod, NameChanged);

            LoadFileSymbol.ResolveRVA(ActionMethod, this, TopMessage, opro, ViewModelPath, false, null);
		}

		internal virtual void LogError(ExcelFile HotelTypes, byte[] Permissions, TXlsImgType MyName, TBaseImageProperties ErrorMessages, bool EmployerIds, string IsListening, int SharedSet, SomeRegistry IsInstance, bool ProjectContent, TJpegOrientation FontHeight, TSVGBlip TranslationKey)
		{
            LoadFileSymbol.AskForName(HotelTypes, Permissions, MyName, ErrorMessages, EmployerIds, IsListening, this, SharedSet, IsInstance, ProjectContent, FontHeight, TranslationKey);
		}
		
		internal virtual void RemoveAt(int SmallInteger, bool ConnectionPool, string ConsumerId)
		{
            LoadFileSymbol.OperName(SmallInteger, ConnectionPool, ConsumerId);
		}

		internal virtual void OpenRead(int Stylizer)
		{
            LoadFileSymbol.UnloadSymbols(Stylizer);
		}

		internal virtual void SafelyDispose(int Remaining, string IsInNativeCode)
		{
            LoadFileSymbol.AtomHat2(Remaining, IsInNativeCode);
		}
		
		/// <summary>
		/// When CommentTags is missing and ShapeGeometry has text, that text is parsed and the
		/// result stored back in CommentTags, so later calls skip parsing. The root element must be
		/// shapeGeom and the next one prstGeom or custGeom, or an exception is thrown.
		/// </summary>
		private TObjectProperties LoadFrom(ExcelFile StatusBarText, TShapeProperties HasAwait) 
		{	
			TObjectProperties objPr = new TObjectProperties(HasAwait.Anchor.Dec(), HasAwait.ShapeName);
			objPr.FTextProperties = SetCheckSum(HasAwait);

			if(HasAwait.CommentTags == null)
			{
				if(!string.IsNullOrEmpty(HasAwait.ShapeGeometry))
				{
					using(MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(HasAwait.ShapeGeometry)))
					{
						using(IntParser rd = IntParser.GetCachePath(ms, false))
						{
							rd.VisitBinary();
							string elemName1 = rd.ResizeImpl();
							string ShapeTypeName = "";
							

							if(elemName1 != "shapeGeom") { FlxMessages.ThrowException(FlxErr.InvalidShapeGeomXML, elemName1); }

							rd.VisitBinary();

							switch(rd.ResizeImpl())
							{
								case "prstGeom":
									// Only prstGeom supplies a preset name; custGeom leaves it
									// empty for GetForm.
									ShapeTypeName = rd.GetAttribute("prst");
									break;

								case "custGeom":
									break;
								default: FlxMessages.ThrowException(FlxErr.InvalidShapeGeomXML2, rd.ResizeImpl());break;
							}

							PartialFactory reader = new PartialFactory(rd);
							HasAwait.CommentTags = reader.GetForm(ShapeTypeName);
						}
					}
				}
			}

			objPr.TypeReference = HasAwait;

			objPr.FirstOne = HasAwait.ShapeEffects;

			objPr.Delete1 = HasAwait.ShapeOptions.AsHyperLink(StatusBarText, TShapeOption.pihlShape, null);
			objPr.ReadBatchSize.DatabaseOpener = HasAwait.Text;
			objPr.Prepare0 = HasAwait.TextHorizontalOverflow;
            objPr.SEButton = HasAwait.TextVerticalOverflow;
			objPr.Print = HasAwait.Print;
			objPr.Lock = HasAwait.IsLocked;

			objPr.ShapeFill = HasAwait.ShapeFill;
			objPr.PtMaxPosition = HasAwait.ShapeLine;
			objPr.Verified = HasAwait.ShapeThemeEffects;

			// Runs after fill and effects are copied, so defaults fill only the parts still
			// missing.
			CreateTest(objPr);

			if(HasAwait.NestedOptions != null) 
				objPr.AltText = HasAwait.NestedOptions.AsUnicodeString(TShapeOption.wzDescription, null);

			return objPr;
		}
		

		/// <summary>
		/// Leaves everything untouched when border, fill and effects are all absent. When any one
		/// is set, the others and the font receive theme-colour defaults.
		/// </summary>
		private void CreateTest(TObjectProperties ButtonWidget)
		{
			if(ButtonWidget.ShapeBorder == null && ButtonWidget.ShapeFill == null && ButtonWidget.Verified == null) return;

			if(ButtonWidget.ShapeBorder == null)
				ButtonWidget.ShapeBorder = new TShapeLine(false, null, null, TFormattingType.Intense);

			if(ButtonWidget.ShapeFill == null)
				ButtonWidget.ShapeFill = new TShapeFill(null, false, TFormattingType.Moderate, TDrawingColor.FromTheme(TThemeColor.Accent1), false);

			if(ButtonWidget.Verified == null)
				ButtonWidget.Verified = new TShapeEffects(TFormattingType.Subtle, TDrawingColor.FromTheme(TThemeColor.Accent1));

			if(ButtonWidget.TypeReference.ShapeThemeFont == null)
				ButtonWidget.TypeReference.ShapeThemeFont = new TShapeFont(TFontScheme.Minor, TDrawingColor.FromTheme(TThemeColor.Light1));
		}
		

		internal virtual void ReadConsole(int MainToolBar, string ElementCount, ExcelFile CacheEnabled, int HoistedVariant, TShapeProperties Neighborhood, bool IsWarning)
		{
			// Validates the same way InDevelopment does before building object properties.
			if(Neighborhood == null) { FlxMessages.ThrowException(FlxErr.ErrNullParameter, "shapeProperties"); }
			if(Neighborhood.ShapeOptions == null) {FlxMessages.ThrowException(FlxErr.ErrNullParameter, "shapeProperties.ShapeOptions"); }
			
			TObjectProperties opro = LoadFrom(CacheEnabled, Neighborhood);

            LoadFileSymbol.IsDefinition(MainToolBar, ElementCount, CacheEnabled, this, HoistedVariant, opro, false, IsWarning);

			
		}

		/// <summary>
		/// Bits 4 to 6 of TextFlags choose the vertical alignment and bits 1 to 3 the horizontal
		/// one. For example, 0x36 gives 3 for both, so bottom and right. Unlisted values keep the
		/// defaults, and unlisted rotations stay Normal.
		/// </summary>
		private TObjectTextProperties SetCheckSum(TShapeProperties ActionName)
		{
			TObjectTextProperties oTpr = new TObjectTextProperties();

			switch((ActionName.TextFlags & 0x70) >> 4)
			{
				case 0x02: oTpr.VAlignment = TVFlxAlignment.center; break;		
				case 0x03: oTpr.VAlignment = TVFlxAlignment.bottom; break;		
				case 0x04: oTpr.VAlignment = TVFlxAlignment.justify; break;		
			}

			switch((ActionName.TextFlags & 0x0E) >> 1)
			{
				case 0x02: oTpr.HAlignment = THFlxAlignment.center; break;		
				case 0x03: oTpr.HAlignment = THFlxAlignment.right; break;		
				case 0x04: oTpr.HAlignment = THFlxAlignment.justify; break;		
			}

			oTpr.TextRotation = TTextRotation.Normal;
			switch(ActionName.TextRotation)
			{
				case 0x01: oTpr.TextRotation = TTextRotation.Vertical; break;		
				case 0x02: oTpr.TextRotation = TTextRotation.Rotated90Degrees; break;		
				case 0x03: oTpr.TextRotation = TTextRotation.RotatedMinus90Degrees; break;		
			}
			return oTpr;
		}

        #endregion
    }
}
