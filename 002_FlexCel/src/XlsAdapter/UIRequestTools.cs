/*
 * Static helpers that run over the items of a LoggingLevel and either test them or adjust them
 * against other objects. Most loops call HttpContext first, then take each item from GetDatabases
 * until EditSeat returns true, branching on the item's Performers value or runtime type. Some
 * methods only build a helper object and forward to it. The last two check TestUser against
 * FlxConsts.Max_FormulaLen97_2003 before encoding with AppendIndexer.
 */
using System;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Contains functions that are used by the openxml filter but are buildin by derivation in the XNamespace class.
	/// </summary>
	internal static class UIRequestTools
	{
		/// <summary>
		/// Forwards to BaseDirTest with false in the flag position and hands back both out values.
		/// </summary>
		public static LoggingLevel GetNeutralKey(PrepareFlags PathResolver, int OutputProp, int Footer, byte[] InMemory, int HasChildNodes, int IsNonVariant, bool WebMethod, MethodProps YadisLocation, out bool Assistant, out bool InlineCssFiles)
		{
			NancyOwinHost Test = new NancyOwinHost();
			return Test.BaseDirTest(PathResolver, OutputProp, Footer, InMemory, HasChildNodes, IsNonVariant, WebMethod, out Assistant, out InlineCssFiles, false, YadisLocation);
		}

		/// <summary>
		/// Same call with the flag set to true; the two out values are discarded.
		/// </summary>
		internal static LoggingLevel CanBeEqual(PrepareFlags ErrorStream, int EventLogHTML, int ItemId, byte[] AcceptChanges, int Param1, int ConceptId, bool CustomerName, MethodProps IsPreserveSig)
		{
            NancyOwinHost Test = new NancyOwinHost();
			bool Assistant;
			bool InlineCssFiles;
			return Test.BaseDirTest(ErrorStream, EventLogHTML, ItemId, AcceptChanges, Param1, ConceptId, CustomerName, out Assistant, out InlineCssFiles, true, IsPreserveSig);
		}

		/// <summary>
		/// Returns true at the first item whose kind is GetterMethod, Canceled or IsReference, or
		/// PositionInFile when RemovedItems is set; otherwise returns false.
		/// </summary>
		internal static bool GetPrevious(LoggingLevel IsParameter, bool RemovedItems)
		{
			IsParameter.HttpContext();
			while (!IsParameter.EditSeat())
			{
				StringSeq kind = IsParameter.GetDatabases().Performers;
				if (kind == StringSeq.GetterMethod || kind == StringSeq.Canceled || kind == StringSeq.IsReference)
					return true;
				if (RemovedItems && kind == StringSeq.PositionInFile) return true;				
			}
			return false;
		}

		/// <summary>
		/// Returns true only when an item of those three kinds has a DateFormat that
		/// AllowedMethods.NextResult rejects; with a null AllowedMethods it always returns false.
		/// </summary>
		internal static bool DoDecompile(LoggingLevel AddComments, XrdsNode AllowedMethods)
		{
			AddComments.HttpContext();
			while (!AddComments.EditSeat())
			{
				GoogleGraph token = AddComments.GetDatabases();
				StringSeq kind = token.Performers;
				if (kind == StringSeq.GetterMethod || kind == StringSeq.Canceled || kind == StringSeq.IsReference)
				{
					if (AllowedMethods != null)
					{
						int CurrentRow = token.DateFormat;
						if (!AllowedMethods.NextResult(CurrentRow)) return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// The last argument to FindUsesLimit is whether the cache's OutStr equals its
		/// BaseComparer.
		/// </summary>
		internal static void Subscribe(LoggingLevel IsReadyForSend, TXlsCellRange NumPages, int Contact, int ExitKind, int ImageSize, int MinimumValue, int Orientation, int IsReplicaSet, TDrawingGroupCache ResponseType, bool UpdateMD5, BoolLiteral LastExpr)
		{
			new DisabledOption(NumPages, ImageSize, MinimumValue, Orientation, IsReplicaSet, ResponseType, false, UpdateMD5, Contact, ExitKind, LastExpr).FindUsesLimit(ResponseType.Postfix, IsReadyForSend, ResponseType.OutStr == ResponseType.BaseComparer);
		}

		internal static void TestInt32RefId(LoggingLevel ReadOnlyProxy, TXlsCellRange OwnerEmail, int ByteValue, int Object1, int EndDate, int TestClient, TDrawingGroupCache AddressFamily, BoolLiteral FontHeight)
		{
			new AdoOptions(OwnerEmail, ByteValue, Object1, EndDate, TestClient, AddressFamily, FontHeight).FindUsesLimit(AddressFamily.Postfix, ReadOnlyProxy, AddressFamily.OutStr == AddressFamily.BaseComparer);
		}

		internal static void VerifyAccess(LoggingLevel OriginalBar, TDrawingGroupCache Lowercase)
		{
			// Passes a range built from 0, 0, -1, -1, zero counts and a null last argument, with
			// both flags true.
			new DisabledOption(new TXlsCellRange(0,0,-1,-1),0,0,0,0, Lowercase, true, true, 0,0,null).FindUsesLimit(Lowercase.Postfix, OriginalBar, Lowercase.OutStr == Lowercase.BaseComparer);
		}

		/// <summary>
		/// StdAdoDelegate items are handled by a name lookup and skip the other steps; every other
		/// item goes through InflateTypes and then DoFind.
		/// </summary>
		internal static void LoadPackage(LoggingLevel ResultUrl, ScanMode ViewType)
		{
			ResultUrl.HttpContext();
			while (!ResultUrl.EditSeat())
			{
				GoogleGraph token = ResultUrl.GetDatabases();
				StdAdoDelegate nameToken = token as StdAdoDelegate;
				if (nameToken != null)
				{
					if (nameToken.Append().VerbatimBit)
					{
						// VerifyCallback runs only when FindNodes returns a non-negative index.
						int index = ViewType.RelocCrc.FindNodes(-1, nameToken.Append().StringA);
						if (index >=0)
							ViewType.VerifyCallback(index);
					}
					
					continue;
				}
				
				InflateTypes(ViewType, token);
				DoFind(ResultUrl, ViewType, token);
			}
		}

		/// <summary>
		/// Only HeapNode items are handled. A non-negative DateFormat must pass
		/// PssymStream.NextResult, and AddKeyword runs only when AppFunc is false.
		/// </summary>
		private static void DoFind(LoggingLevel ChildPopup, ScanMode TargetFolder, GoogleGraph NavigateToData)
		{
			HeapNode node = NavigateToData as HeapNode;
			if (node == null) return;

			if (node.DateFormat >= 0)
			{
				if (!TargetFolder.PssymStream.NextResult(node.DateFormat)) return;
			}

			if (!TargetFolder.AppFunc)
				AddKeyword(ChildPopup, node, TargetFolder);
		}


		/// <summary>
		/// Calls AddToNamespace when ObjectType is non-empty and CanExecuteRedo returns a negative
		/// result for it.
		/// </summary>
		private static void AddKeyword(LoggingLevel IsDistinct, HeapNode ServicePoint, ScanMode IgnoredIfNull)
		{
			string Email = ServicePoint.ObjectType;
			if (String.IsNullOrEmpty(Email)) return;			

			int ServerError = IgnoredIfNull.RelocCrc.RequestMessage.EmailRow.CanExecuteRedo(Email);
			if (ServerError >= 0) return;

			IsDistinct.AddToNamespace();
		}

		/// <summary>
		/// Only WriteHtml items are handled, and IsReference items must pass PssymStream.NextResult
		/// first. AppFunc selects GetMeanColor; otherwise CreateClassMap runs.
		/// </summary>
		private static void InflateTypes(ScanMode RootNode, GoogleGraph MediaPath)
		{
			WriteHtml node = MediaPath as WriteHtml;
			if (node == null) return;

			if (node.Performers == StringSeq.IsReference)
			{
				if (!RootNode.PssymStream.NextResult(node.DateFormat)) return;
			}

			if (RootNode.AppFunc)
			{
				GetMeanColor(node, RootNode);
				return;
			}

			CreateClassMap(node, RootNode);
		}

		private static void GetMeanColor(WriteHtml HasEvents, ScanMode VisitorPlugins)
		{
			// BlockComment is one-based here. With BlockComment 5 and GetTypedValue(4) equal to 2,
			// index becomes 2 and BlockComment becomes 3. A zero result, or an index outside
			// 0..TokenSecret-1, leaves it unchanged.
			int index = HasEvents.BlockComment-1;
			if (index < 0 || index >= VisitorPlugins.TokenSecret) return;
			int Result = VisitorPlugins.GetTypedValue(index);
			if (Result == 0) return;
			index -= Result;
			HasEvents.BlockComment = index + 1;
		}

		private static void CreateClassMap(WriteHtml RequiredInput, ScanMode BindingCreator)
		{
			// Same one-based conversion. When BluePng is false for the index, VerifyCallback and
			// then the entry's ClickAndWait are called.
			int Index = RequiredInput.BlockComment - 1;
			if (Index < 0 || Index >= BindingCreator.TokenSecret) return;

			if (BindingCreator.BluePng(Index)) return;

			BindingCreator.VerifyCallback(Index);
			BindingCreator.RelocCrc[Index].ClickAndWait(BindingCreator);			
		}

        /// <summary>
        /// Calls OnLeaveScript for each ControlType or ConfigSection item.
        /// </summary>
        internal static void ConcatLines(FlexCel.Core.LoggingLevel MyCollection, int TypeElements, int IsInReplace, KnownInfo TrimWhiteSpace)
        {
            MyCollection.HttpContext();
            while (!MyCollection.EditSeat())
            {
                StringSeq kind = MyCollection.GetDatabases().Performers;
                if (kind == StringSeq.ControlType || kind == StringSeq.ConfigSection)
                    MyCollection.OnLeaveScript(TypeElements, IsInReplace, TrimWhiteSpace);

            }
        }

        /// <summary>
        /// Like ConcatLines, but also matches Phase and PhaseArea, and calls GetAdapters.
        /// </summary>
        internal static void NDCTopTestTest(LoggingLevel RegistrantName, int MacKey, int RetentionDays, KnownInfo CornerRadius)
        {
            RegistrantName.HttpContext();
            while (!RegistrantName.EditSeat())
            {
                StringSeq LoginPageResource = RegistrantName.GetDatabases().Performers;
                if (LoginPageResource == StringSeq.ControlType || LoginPageResource == StringSeq.ConfigSection || LoginPageResource == StringSeq.Phase || LoginPageResource == StringSeq.PhaseArea)
                    RegistrantName.GetAdapters(MacKey, RetentionDays, CornerRadius);

            }
        }

        /// <summary>
        /// Throws ErrFormulaTooLong when TestUser exceeds Max_FormulaLen97_2003; otherwise returns
        /// the length of the array AppendIndexer builds with a null first argument.
        /// </summary>
        internal static int ToGuid(FlexCel.Core.LoggingLevel MenuBar, FlexCel.XlsAdapter.MockRealm MinSize)
        {
            if (MenuBar.TestUser > FlxConsts.Max_FormulaLen97_2003) FlxMessages.ThrowException(FlxErr.ErrFormulaTooLong, AttrManyRegSym.GoHome(MenuBar,0,0,null, InfoModule.PagesUsed));
            int ErrorNotification; return FlexCel.XlsAdapter.InformationDto.AppendIndexer(null, MenuBar, MinSize, out ErrorNotification).Length;
        }

        /// <summary>
        /// Applies the same length check, then passes the array from AppendIndexer to RemoveField.
        /// When ServiceBus is set, SetSummary is called first with the out token length.
        /// </summary>
        internal static void UseIfValid(PrepareFlags ModifierToken, DailyCalendar RegisterValue, FlexCel.XlsAdapter.MockRealm NonceStrength, FlexCel.Core.LoggingLevel SitePrecedence, bool ServiceBus)
        {
            if (SitePrecedence.TestUser > FlxConsts.Max_FormulaLen97_2003) 
                FlxMessages.ThrowException(FlxErr.ErrFormulaTooLong, AttrManyRegSym.GoHome(SitePrecedence,0,0,null, InfoModule.PagesUsed));
            
            int tokenLength; byte[] StringAndTokens = FlexCel.XlsAdapter.InformationDto.AppendIndexer(ModifierToken, SitePrecedence, NonceStrength, out tokenLength);
            if (ServiceBus)
            {
                RegisterValue.SetSummary((ushort)tokenLength);
            }
            
            RegisterValue.RemoveField(StringAndTokens, StringAndTokens.Length);
        }
    }
}
