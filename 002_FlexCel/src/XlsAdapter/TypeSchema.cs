/*
 * A DatePrompt subclass for sheets that report TSheetType.Chart. GetNamedColor writes the sheet's
 * parts in a fixed order after checking that PrimaryColor and HeaderText exist, and EndGetMessage
 * adds up per-part amounts in largely the same order with the same null checks and the same
 * GoogleBase branch. The drawing operations below keep the VerFEMajor list of the CommonTypes
 * found by HexDigit in line with the base class: inserts add an entry built from the anchor, and
 * deletes remove the entry at the index that OnEnter2 returns.
 */
using System;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
    internal class TypeSchema : DatePrompt
    {
        internal PdbFunction DocumentsList;
        internal DebuggerPopup IsByteArray;
        internal Combinator Timezone;
        internal MapObservable AskForTime;
        internal FakeRequest Allocation;
        internal TimedLock HandoffPending;
        /// <summary>
        /// Created empty by the constructor, so the writing and sizing code uses it without a null
        /// check.
        /// </summary>
        internal _Child Signaled;
        /// <summary>
        /// Copied in PrePost and passed to DropDownButton.SetEnv during GetNamedColor.
        /// </summary>
        internal int AccountType;
        internal MediaFixture InpcProperty;
        /// <summary>
        /// Set from the constructor flag; when true, the SequentialId entries and KeywordTable are
        /// skipped both when writing and when sizing.
        /// </summary>
        internal bool GoogleBase;
        /// <summary>
        /// Takes over HeaderText.IsInString in CountOfOneItem.
        /// </summary>
        internal SetUpFixture RootProperty;

        #region Public methods

        /// <summary>
        /// Only the last four flags go to the base constructor; VarProperty is kept in GoogleBase.
        /// This overload does not run OnInit.
        /// </summary>
        public TypeSchema(MongoIndex EncryptConfig, bool VarProperty, bool IceServers, bool IsWindowsFormsEditor, Guid CrackEx) : base(EncryptConfig, IceServers, IsWindowsFormsEditor, CrackEx, false)
        {
            InpcProperty = new MediaFixture();
            Signaled = new _Child(null);
            GoogleBase = VarProperty;
        }

        /// <summary>
        /// Chains with both extra flags false, assigns NetModule, and only then runs OnInit.
        /// </summary>
        public TypeSchema(MongoIndex Mongo, bool Length, ObjectMaths DoWithErrors, Guid ForceClientC) : this (Mongo, Length, false, false, ForceClientC)
        {
            NetModule = DoWithErrors;
            OnInit();
        }

        #endregion

        protected override DatePrompt GetPoints2(MongoIndex EncryptConfig, bool IceServers, bool IsWindowsFormsEditor, Guid RenderObject)
        {
            // Passes GoogleBase on, so the new instance keeps this one's write branch.
            return new TypeSchema(EncryptConfig, GoogleBase, IceServers, IsWindowsFormsEditor, RenderObject);
        }

        protected override void PrePost(DatePrompt DummyQueryAsync, HorzJoinRec PostCreate, bool EncryptedMessage)
        {
            // The target is cast to TypeSchema, so it must be one. Optional records are copied
            // through EmitEmbedded, Signaled and InpcProperty through their own copy methods, and
            // value fields are assigned directly.
            TypeSchema Result = (TypeSchema) DummyQueryAsync;
            Result.IsByteArray = (DebuggerPopup) SetUpFixture.EmitEmbedded(IsByteArray, PostCreate);
            Result.Timezone = (Combinator) SetUpFixture.EmitEmbedded(Timezone, PostCreate);
            Result.DocumentsList = (PdbFunction) SetUpFixture.EmitEmbedded(DocumentsList, PostCreate);
            Result.AskForTime = (MapObservable) SetUpFixture.EmitEmbedded(AskForTime, PostCreate);
            Result.Allocation = (FakeRequest) SetUpFixture.EmitEmbedded(Allocation, PostCreate);
            Result.HandoffPending = (TimedLock) SetUpFixture.EmitEmbedded(HandoffPending, PostCreate);
            Result.Signaled = Signaled.GetShortType(PostCreate);
            Result.InpcProperty = GetActiveChain(InpcProperty, PostCreate);
            Result.AccountType = AccountType;
            Result.GoogleBase = GoogleBase;
        }

        internal override TSheetType SelectionPath => TSheetType.Chart;

        internal override void AtomHat3()
        {
            // Reruns OnInit instead of calling the base implementation.
            OnInit();
        }

        protected void OnInit()
        {
            SetModuleProps();

            // Anchors is replaced by EmailTypeUri after SetModuleProps; any other value is left as
            // it is.
            if (TopLevels.ConfigMember == DbReference.Anchors)
                TopLevels.ConfigMember = DbReference.EmailTypeUri;

            Signaled.GetRunLength();
        }

        #region Validations

		internal void GetNamedColor(RenderStatus Validate, BsonInfo GetOrigin, TXlsCellRange GetPriority)
		{
			// Throws before anything is written, so a missing section never produces partial
			// output.
			if (PrimaryColor == null || HeaderText == null)
				XlsMessages.ThrowException(XlsErr.ErrSectionNotLoaded);

			PrimaryColor.IsMinima(Validate, GetOrigin, 0);
			if (ExcExpr.MasterKey.NoEmailContent != null) ExcExpr.MasterKey.NoEmailContent.IsMinima(Validate, GetOrigin, 0);
			if (AzureAD != null) AzureAD.IsMinima(Validate, GetOrigin, 0);
			ProgramStart.CompareLambda(Validate, GetOrigin, 0);
			Salary.AddLeft(Validate, GetOrigin);

			// Optional records are skipped when null, while the remaining parts are always
			// written.
			if (DocumentsList != null) DocumentsList.IsMinima(Validate, GetOrigin, 0);
			TopLevels.InsertRange(Validate, GetOrigin, Guid.Empty);
			if (RPRealmUriSsl != null) RPRealmUriSsl.IsMinima(Validate, GetOrigin, 0);
			if (IsByteArray != null) IsByteArray.IsMinima(Validate, GetOrigin, 0);
			CommitSettings.LogonUser(Validate, GetOrigin);
			if (Timezone != null) Timezone.IsMinima(Validate, GetOrigin, 0);
			if (AskForTime != null) AskForTime.IsMinima(Validate, GetOrigin, 0);
			if (Allocation != null) Allocation.IsMinima(Validate, GetOrigin, 0);
			if (HandoffPending != null) HandoffPending.IsMinima(Validate, GetOrigin, 0);
			PQQRTermType.AddLeft(Validate, GetOrigin);
			DropDownButton.SetEnv(Validate, AccountType);
			NetModule.FinalCleanup(Validate, GetOrigin);
			Signaled.GetMatches(Validate, GetOrigin);

			// GetPriority is used only here, so the null range from VerifyAssigned affects only
			// KeywordTable.
			if (!GoogleBase)
			{
				for (int i = 0; i < SequentialId.Length; i++)
					SequentialId[i].StopStopwatch(Validate, GetOrigin, false);

				KeywordTable.IsInReplace1(Validate, GetOrigin, GetPriority);
			}
			if (Library != null)  Library.IsMinima(Validate, GetOrigin, 0);

			InpcProperty.CompareLambda(Validate, GetOrigin, 0);
			IndentChar.CompareLambda(Validate, GetOrigin, 0);
			WcfName.CompareLambda(Validate, GetOrigin, 0);
			SnSectionHdr.CompareLambda(Validate, GetOrigin, 0);

			// HeaderText is written last, after InpcProperty and the three fixtures before it.
			HeaderText.IsMinima(Validate, GetOrigin, 0);
		}

        internal override void VerifyAssigned(RenderStatus Controller, BsonInfo GenerateDLF)
        {
            GetNamedColor(Controller, GenerateDLF, null);
        }

        internal override void QuitClicked(RenderStatus MSmsgsSSOPolicyFetchURL1, BsonInfo MSmsgsEmailAddress, int MSmsgsDisabledContactsURL, TXlsCellRange MSmsgsDisabledContactsURL1)
        {
            GetNamedColor(MSmsgsSSOPolicyFetchURL1, MSmsgsEmailAddress, MSmsgsDisabledContactsURL1);
        }

        internal override void TestJoinConfig(BackingField Member, InsertPosition BulkINCostNum)
        {
        }

		/// <summary>
		/// Uses a long accumulator. Each optional record adds its OnEndRequest only when present,
		/// and the GoogleBase branch matches the one in GetNamedColor.
		/// </summary>
		protected override long EndGetMessage(TXlsCellRange RowKey)
		{
			long Result = 0;

			if (ExcExpr.MasterKey.NoEmailContent != null) Result += ExcExpr.MasterKey.NoEmailContent.OnEndRequest();
			if (AzureAD != null) Result += AzureAD.OnEndRequest();
			Result += ProgramStart.LoggedInUser;
			Result += Salary.WrapAccessor(ExcExpr.LogOnMode);

			if (DocumentsList != null) Result += DocumentsList.OnEndRequest();
			Result += TopLevels.GetCref();
			if (RPRealmUriSsl != null) Result += RPRealmUriSsl.OnEndRequest();
			if (IsByteArray != null) Result += IsByteArray.OnEndRequest();
			Result += CommitSettings.CompareTo1();
			if (Timezone != null) Result += Timezone.OnEndRequest();
			if (AskForTime != null) Result += AskForTime.OnEndRequest();
			if (Allocation != null) Result += Allocation.OnEndRequest();
			if (HandoffPending != null) Result += HandoffPending.OnEndRequest();
			Result += PQQRTermType.WrapAccessor(ExcExpr.LogOnMode);
			Result += BooleanNode.IsDefined();
			Result += NetModule.TestWhereAAny();
			Result += Signaled.RenderRect();

			if (!GoogleBase)
			{
				for (int i = 0; i < SequentialId.Length; i++)
					Result += SequentialId[i].TomorrowAt(false);

				Result += KeywordTable.GetLoggerFor(RowKey);
			}
			if (Library != null)  Result += Library.OnEndRequest();

			Result += InpcProperty.LoggedInUser;
			Result += IndentChar.LoggedInUser;
			Result += WcfName.LoggedInUser;
			Result += SnSectionHdr.LoggedInUser;

			return Result;
		}

		internal override void CountOfOneItem(CV_Line_Flags Cursor, HostLogger Rotate)
		{
			// The base runs first, so HeaderText.IsInString already has its value when it is
			// moved.
			base.CountOfOneItem(Cursor, Rotate);

			if (HeaderText.IsInString != null)
			{
				RootProperty = HeaderText.IsInString;
				// Cleared after the move, so the object ends up in RootProperty only.
				HeaderText.IsInString = null;
			}

			// The third and fourth values are reduced by one; for example, 0, 0, 10, 5 give a
			// range of 0, 0, 9, 4.
			if (InitIntegrity != null)
				Signaled.MaxOrbital = new TXlsCellRange((int) InitIntegrity.HandleAsync(), InitIntegrity.GetAccessToken(), (int) InitIntegrity.Forward2() - 1, InitIntegrity.SetSemantics() - 1);
		}
		#endregion

        internal override int AcceptTypes => 1;

	    internal CommonTypes ComputeSHA256()
	    {
	        return NetModule.UnscalePoint();
	    }

	    internal override void SetMaxSize(ExcelFile Result, int DirectWaitPoint, TShapeProperties MRresult, ServiceRemoved SessionTimeout)
		{
			// When no CommonTypes is found, no reader is created, and the base gets
			// PQQRTermType.TokenScope.NormalizedPath instead.
			CommonTypes LegacyInvite = HexDigit();
			TDrawingMLReader OutError = LegacyInvite == null? null : new TDrawingMLReader();
			ServiceRemoved CallCannotifyThread = LegacyInvite == null? PQQRTermType.TokenScope.NormalizedPath : OutError.InternalSet;
			// The base receives the reader's InternalSet as it is before WriteElements assigns
			// that field.
			base.SetMaxSize(Result, DirectWaitPoint, MRresult, CallCannotifyThread);
			WriteElements(MRresult.Anchor, LegacyInvite, OutError);
		}

		private void WriteElements(TClientAnchor ServiceVersion2, CommonTypes IDFlags1, TDrawingMLReader BindFlags1)
		{
			// Callers create BindFlags1 only when IDFlags1 exists, so this return also covers a
			// null reader.
			if (IDFlags1 == null) return;
			// The list is created on first use and then appended to.
			if (IDFlags1.VerFEMajor == null)
				IDFlags1.VerFEMajor = new ListBlobEntry();
			BindFlags1.FormattedText = false;
			// Each anchor coordinate is divided by 4000.0; for example, a Col1 of 8000 gives 2.0.
			BindFlags1.PrivacyLink = ServiceVersion2.Col1 / 4000.0;
			BindFlags1.Conventional = ServiceVersion2.Row1 / 4000.0;
			BindFlags1.AuthorityUrl = ServiceVersion2.Col2 / 4000.0;
			BindFlags1.BulkIndex = ServiceVersion2.Row2 / 4000.0;
			BindFlags1.InternalSet = PQQRTermType.TokenScope.NormalizedPath;
			IDFlags1.VerFEMajor.Add(BindFlags1);
		}

		private CommonTypes HexDigit()
		{
			// Looks at this sheet's own NetModule first.
			CommonTypes Result = ComputeSHA256();

			// Falls back to the TypeSchema that Blacken returns, but only when NamespaceToken is
			// at least 1; null means neither source had one.
			if (Result == null && PQQRTermType.NamespaceToken >= 1)
			{
				TypeSchema AddressUri = PQQRTermType.Blacken(0, "");
				if (AddressUri != null)
					Result = AddressUri.ComputeSHA256();
			}

			return Result;
		}

		internal override void GenerateName(ExcelFile HexColor, byte[] LanguageUri, TXlsImgType WithEmailSubproto1, TBaseImageProperties HostAndenv, bool OptionUrl, string EntropyUrl, int parkUrl, ServiceRemoved KeyUrl, bool TrimAllEx, TJpegOrientation UtilsSetup, TSVGBlip ValueModeForeground)
		{
			CommonTypes Result = HexDigit();
			TDrawingMLReader Tens = Result == null? null : new TDrawingMLReader();
			ServiceRemoved Pixels = Result == null? PQQRTermType.TokenScope.NormalizedPath : Tens.InternalSet;
			base.GenerateName(HexColor, LanguageUri, WithEmailSubproto1, HostAndenv, OptionUrl, EntropyUrl, parkUrl, Pixels, TrimAllEx, UtilsSetup, ValueModeForeground);

			// The reader is added to the list only for new images with TImageProperties; otherwise
			// it is created but not stored.
			if (!OptionUrl && HostAndenv is TImageProperties ImageProperties)
			{
				TClientAnchor Anchor = ImageProperties.Anchor;
				WriteElements(Anchor, Result, Tens);
			}
		}

		internal override void OpenScope(int WithEmailSubproto, bool ViewStateModePropertyName, string CloseScope)
		{
			CommonTypes Result = HexDigit();
			// OnEnter2 is called only when a list exists, and a negative or out-of-range index
			// leaves the list unchanged.
			if (Result != null && Result.VerFEMajor != null)
			{
				int i = PQQRTermType.OnEnter2(WithEmailSubproto, ViewStateModePropertyName, CloseScope, true);
				if (i >= 0 && i <Result.VerFEMajor.Count)
					Result.VerFEMajor.RemoveAt(i);
			}

			// The list entry is removed before the base deletes its own object.
			base.OpenScope(WithEmailSubproto, ViewStateModePropertyName, CloseScope);
		}

		/// <summary>
		/// Result and VerFEMajor are null-checked here, as in OpenScope.
		/// </summary>
		internal override void FindSetting(int ID)
		{
			CommonTypes Result = HexDigit();
			// Unlike OpenScope, OnEnter2 runs before the null checks and uses fixed flag and text
			// arguments.
			int i = PQQRTermType.OnEnter2(ID, true, "", false);
			if (Result != null && Result.VerFEMajor != null && i >= 0 && i < Result.VerFEMajor.Count)
				Result.VerFEMajor.RemoveAt(i);

			base.FindSetting(ID);
		}

		internal override void RemoveValue(int Index, string ValueEx)
		{
			CommonTypes Result = HexDigit();
			// Same as FindSetting, except that ValueEx is passed to OnEnter2 as well.
			int i = PQQRTermType.OnEnter2(Index, true, ValueEx, false);
			if (Result != null && Result.VerFEMajor != null && i >= 0 && i < Result.VerFEMajor.Count)
				Result.VerFEMajor.RemoveAt(i);

			base.RemoveValue(Index, ValueEx);
		}

	    internal void GetSetting2()
	    {
	        NetModule.GetMethodProps();
	    }
    }
}
