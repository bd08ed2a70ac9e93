/*
 * Collects the font, XObject, pattern and ExtGState resources a PDF uses and later writes them
 * out. Each kind is kept deduplicated, so asking again for an equal resource returns the object
 * already held. The lookup methods (SetItemsSource, SetSnapshot, GetValid, FindEntity, AskForName,
 * VisitImport) add to or reuse entries in the font dictionary or in sorted lists, and report every
 * hit to an optional WhereChildC observer. Indent writes the resource dictionary naming the
 * entries. EnumerateFiles then writes the objects themselves, reading the sorted font key list and
 * the Decrement value that Indent's helpers fill.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class ContextStrings
	{
		/// <summary>
		/// Fonts keyed by the string from ParseSnippet; a new font takes the current count as its
		/// index.
		/// </summary>
		private readonly SymbolWriter ByValueDict = new SymbolWriter();
		private readonly MockHelper LocalMarkA = new MockHelper();
		/// <summary>
		/// Each list stays sorted because new items go in at the BinarySearch complement, so an
		/// equal item is found and reused instead of being added twice.
		/// </summary>
		private readonly List<TypeVisitor> TfPos2 = new List<TypeVisitor>();
		private readonly List<MvxStorePage> ToAdd = new List<MvxStorePage>();
		private readonly List<ExprClass> Oauth2ScopeBox = new List<ExprClass>();
		private readonly List<DoubleLiteral> TextBox = new List<DoubleLiteral>();
		/// <summary>
		/// Nothing in this class adds to this list. It is handed to each new DoubleLiteral, and
		/// EnumerateFiles writes whatever it holds, passing DelayTime.
		/// </summary>
		private readonly List<ConfigLog> NdProperty = new List<ConfigLog>();
		private readonly List<RedBranch> ChunksCount = new List<RedBranch>();
		/// <summary>
		/// Value returned by MvxStorePage.EmptyIndexer in SetProperties and passed to
		/// MvxStorePage.Replace5 in EnumerateFiles.
		/// </summary>
		internal int Decrement;

		private readonly RareFields AtLineStart;

		private readonly bool DelayTime;

		/// <summary>
		/// Fallback font name lists, used as follows: EnumValue for regular, LogicalTime for bold,
		/// MyRole for italic, XmlNamespace for bold italic. Each stays null when its source string
		/// is null.
		/// </summary>
		private readonly string[] EnumValue;
		private readonly string[] LogicalTime;
		private readonly string[] MyRole;
		private readonly string[] XmlNamespace;

		private WhereChildC CModOpt;

		internal ContextStrings(RotateZoomData ExitFlag, bool DomainWildcard, RareFields RawImage)
		{
			DelayTime = DomainWildcard;
			AtLineStart = RawImage;
			// Splitting on ';' with RemoveEmptyEntries turns "A;;B" into two names.
			if (ExitFlag.Formatters != null) EnumValue = ExitFlag.Formatters.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			if (ExitFlag.Ldnull != null) LogicalTime = ExitFlag.Ldnull.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			if (ExitFlag.Cursor != null) MyRole = ExitFlag.Cursor.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			if (ExitFlag.KvpType != null) XmlNamespace = ExitFlag.KvpType.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>
		/// Picks the ObjectsToParse-th fallback font for the style by counting through the
		/// bold-italic, bold, italic and regular lists in that order, using only those that fit the
		/// style. It returns null once the index runs past all of them.
		/// </summary>
		public OptionsRoute RequiresClaims(int ObjectsToParse, TUIFontStyle TestServer, bool CryptoKeyStore)
		{
			bool useBold = (TestServer & TUIFontStyle.Bold) != 0;
			bool useItalic = (TestServer & TUIFontStyle.Italic) != 0;

			string[] fonts = null;
			int number = ObjectsToParse;

			// For bold italic, all four lists count, because the bold and italic checks below
			// match too.
			if (useBold && useItalic) SetField(ref fonts, ref number, XmlNamespace);
			if (useBold) SetField(ref fonts, ref number, LogicalTime);
			if (useItalic) SetField(ref fonts, ref number, MyRole);
			SetField(ref fonts, ref number, EnumValue);

			return ColumnName16(number, TestServer, CryptoKeyStore, fonts);
		}

		/// <summary>
		/// Leaves an existing choice alone and skips null or empty lists. Otherwise it either uses
		/// up the list's length from the index or selects the list. Example: index 3, bold-only
		/// style, a bold list of 2 and a regular list of 4. The bold list cuts the index to 1, the
		/// regular list is then chosen, and its second name is used.
		/// </summary>
		private void SetField(ref string[] MarginSize, ref int BaseAddTask, string[] SalePrice)
		{
			if (MarginSize != null || SalePrice == null || SalePrice.Length == 0) return;
			if (BaseAddTask >= SalePrice.Length)
			{
				BaseAddTask -= SalePrice.Length;
				return;
			}

			MarginSize = SalePrice;
		}

		public OptionsRoute ColumnName16(int Milliseconds, TUIFontStyle Branch, bool Collation, string[] NumberScanned)
		{
			// Null when no list was chosen or the index is past its end.
			if (NumberScanned == null || NumberScanned.Length <= Milliseconds) return null;
			// Temporary 10-point font, disposed as soon as SetItemsSource returns.
			using (TUIFont fnt = TUIFont.Create(NumberScanned[Milliseconds], 10, Branch))
			{
				return SetItemsSource(TFontMapping.DontReplaceFonts, fnt, true, TFontEmbed.Embed, TFontSubset.Subset, Collation, TPdfType.Standard, MyBitVector.GetSnapshot());
			}
		}

		/// <summary>
		/// Writes the dictionary sections in a fixed order: fonts, XObjects, patterns (plus the
		/// colour space) and ExtGStates. Each helper writes nothing for an empty list. With
		/// ResizePalette set, the whole block is bracketed by ResumeJob and ChooseNextTest.
		/// </summary>
		internal void Indent(PortFinder MenuBar, SimpleMessage Reporting, bool ResizePalette)
		{
			if (ResizePalette) CaseStatement.ResumeJob(MenuBar);
			WeakSubscribe(MenuBar, Reporting, ByValueDict);
			LoadSchemaSet(MenuBar, Reporting, TfPos2);
			SetProperties(MenuBar, Reporting, ToAdd, Oauth2ScopeBox, TextBox, ref Decrement);
			TestMapString(MenuBar, Reporting, ChunksCount);
			if (ResizePalette) CaseStatement.ChooseNextTest(MenuBar);
		}

		internal static void WeakSubscribe(PortFinder DateTimeNull, SimpleMessage GenerationId, SymbolWriter NotFor)
		{
			// An empty font set writes nothing, not even the FontName key.
			if (NotFor.Count <= 0) return;

			_FILETIME.FromExpression(DateTimeNull, TPdfTokens.GetString(TPdfToken.FontName));
			CaseStatement.ResumeJob(DateTimeNull);
			NotFor.GetFieldNames();
			// Keys are copied into EndTime and sorted; EnumerateFiles later walks this same list.
			foreach (string k in NotFor.Keys) NotFor.EndTime.Add(k);
			NotFor.EndTime.Sort();
			foreach (string k in NotFor.EndTime)
			{
				OptionsRoute fnt = NotFor[k];
				// Only fonts with GroupDecrease set get an entry.
				if (fnt.GroupDecrease) fnt.Test1x1x1(DateTimeNull, GenerationId);
			}
			CaseStatement.ChooseNextTest(DateTimeNull);
		}

		internal static void LoadSchemaSet(PortFinder DatePlaced, SimpleMessage BsonNull, List<TypeVisitor> ItemChanged)
		{
			int count = ItemChanged.Count;
			if (count <= 0) return;

			_FILETIME.FromExpression(DatePlaced, TPdfTokens.GetString(TPdfToken.XObjectName));
			CaseStatement.ResumeJob(DatePlaced);
			for (int i = 0; i < count; i++)
			{
				ItemChanged[i].EqualsTests(DatePlaced, BsonNull);
			}
			CaseStatement.ChooseNextTest(DatePlaced);
		}

		internal static void SetProperties(PortFinder TotalBytesSent, SimpleMessage IsVirtualCall, List<MvxStorePage> Suffix, List<ExprClass> SpaRoom6, List<DoubleLiteral> DefaultObject, ref int KbQuestion)
		{
			int shadingCount = Suffix.Count;
			int outlinesCount = SpaRoom6.Count;
			int imagesCount = DefaultObject.Count;
			// All three lists go under one PatternName entry, which is skipped only when all of
			// them are empty.
			if (shadingCount + imagesCount + outlinesCount <= 0) return;

			_FILETIME.FromExpression(TotalBytesSent, TPdfTokens.GetString(TPdfToken.PatternName));
			CaseStatement.ResumeJob(TotalBytesSent);
			for (int i = 0; i < shadingCount; i++)
			{
				Suffix[i].TestArray(TotalBytesSent, IsVirtualCall);
			}
			for (int i = 0; i < outlinesCount; i++)
			{
				SpaRoom6[i].TestArray(TotalBytesSent, IsVirtualCall);
			}
			for (int i = 0; i < imagesCount; i++)
			{
				DefaultObject[i].TestArray(TotalBytesSent, IsVirtualCall);
			}
			CaseStatement.ChooseNextTest(TotalBytesSent);

			// ColorSpaceName is written only when the MvxStorePage list is non-empty.
			// EmptyIndexer's result replaces KbQuestion, which Indent passes as Decrement.
			if (shadingCount <= 0) return;
			_FILETIME.FromExpression(TotalBytesSent, TPdfTokens.GetString(TPdfToken.ColorSpaceName));
			CaseStatement.ResumeJob(TotalBytesSent);
			KbQuestion = MvxStorePage.EmptyIndexer(TotalBytesSent, IsVirtualCall, KbQuestion);
			CaseStatement.ChooseNextTest(TotalBytesSent);
		}

		internal static void TestMapString(PortFinder SymReader, SimpleMessage Diagnostics, List<RedBranch> SendEmail)
		{
			int count = SendEmail.Count;
			if (count <= 0) return;
			_FILETIME.FromExpression(SymReader, TPdfTokens.GetString(TPdfToken.ExtGStateName));
			CaseStatement.ResumeJob(SymReader);
			for (int i = 0; i < count; i++)
			{
				SendEmail[i].AllDynamic(SymReader, Diagnostics);
			}
			CaseStatement.ChooseNextTest(SymReader);
		}

		/// <summary>
		/// Writes the objects behind the entries Indent named, in the same kind order. Fonts are
		/// visited through EndTime rather than the dictionary, again only those with GroupDecrease
		/// set, and the font block is surrounded by ParseVersion and GoForward.
		/// </summary>
		internal void EnumerateFiles(PortFinder SwitchSections, SimpleMessage XrdsAutoAnswer)
		{
			if (ByValueDict.Count > 0)
			{
				SwitchSections.ParseVersion(XrdsAutoAnswer);
				foreach (string k in ByValueDict.EndTime)
				{
					OptionsRoute fnt = ByValueDict[k];
					if (fnt.GroupDecrease) fnt.SaveToDisk(SwitchSections, XrdsAutoAnswer);
				}
				SwitchSections.GoForward(XrdsAutoAnswer);
			}


			int count = TfPos2.Count;
			for (int i = 0; i < count; i++)
			{
				TfPos2[i].InsertItem(SwitchSections, XrdsAutoAnswer);
			}

			count = ToAdd.Count;
			for (int i = 0; i < count; i++)
			{
				ToAdd[i].NoReturnValue(SwitchSections, XrdsAutoAnswer);
			}
			// Replace5 runs once after the MvxStorePage objects, using the Decrement value stored
			// by SetProperties.
			if (count > 0) MvxStorePage.Replace5(SwitchSections, XrdsAutoAnswer, Decrement);

			count = Oauth2ScopeBox.Count;
			for (int i = 0; i < count; i++)
			{
				Oauth2ScopeBox[i].HasNullCheck(SwitchSections, XrdsAutoAnswer);
			}

			count = TextBox.Count;
			for (int i = 0; i < count; i++)
			{
				TextBox[i].OnEndRequest(SwitchSections, XrdsAutoAnswer);
			}

			count = NdProperty.Count;
			for (int i = 0; i < count; i++)
			{
				NdProperty[i].DeleteTestCase(SwitchSections, XrdsAutoAnswer, DelayTime);
			}

			count = ChunksCount.Count;
			for (int i = 0; i < count; i++)
			{
				ChunksCount[i].NullSafeEquals(SwitchSections, XrdsAutoAnswer);
			}

		}


		internal OptionsRoute ElementMatch(PortFinder Scheme, TFontMapping DataSubtypeId, TUIFont CausedByTag, bool AllValues, TFontEmbed DrawFrame, TFontSubset CollectionName, bool BehaviorType, TPdfType InterfaceName, MyBitVector IntValues, ref JsonResponse LabelIndent, bool IntendedFiles, out double Typeface)
		{
			OptionsRoute fnt = SetItemsSource(DataSubtypeId, CausedByTag, AllValues, DrawFrame, CollectionName, BehaviorType, InterfaceName, IntValues);
			// Uses the font's point size; TestFSync assigns Typeface and may change LabelIndent
			// through the ref.
			fnt.TestFSync(Scheme, CausedByTag.SizeInPoints, ref LabelIndent, IntendedFiles, out Typeface);
			return fnt;
		}

		internal static string ParseSnippet(TUIFont RequiredList, bool IsRendering)
		{
			return FromDouble(RequiredList.Name, RequiredList.Italic, RequiredList.Bold, IsRendering);
		}

		/// <summary>
		/// Builds the font key as three 0/1 flags (Morning, ProviderTypes, DefaultCharset) followed
		/// by the name. FromDouble("Arial", false, true, true) gives "101Arial".
		/// </summary>
		internal static string FromDouble(string DelegateType, bool ProviderTypes, bool DefaultCharset, bool Morning)
		{
			string ch = Morning ? "1" : "0";
			string it = ProviderTypes ? "1" : "0";
			string b = DefaultCharset ? "1" : "0";

			return ch + it + b + DelegateType;
		}

		internal OptionsRoute SetItemsSource(TFontMapping MediaPath, TUIFont RequiredText, bool Localization, TFontEmbed PixelGrid, TFontSubset LineHeight, bool FieldCount, TPdfType ImportsClauses, MyBitVector BackContent)
		{
			string n = ParseSnippet(RequiredText, Localization);

			// A new font's index is the dictionary size before adding, so indexes run 0, 1, 2 in
			// creation order.
			if (!ByValueDict.TryGetValue(n, out OptionsRoute fnt))
			{
				fnt = OptionsRoute.DoInsert(MediaPath, RequiredText, Localization, ByValueDict.Count, PixelGrid, LineHeight, DelayTime, FieldCount, ImportsClauses, AtLineStart, LocalMarkA, this, BackContent);
				ByValueDict.Add(n, fnt);
			}

			// The observer is notified on every call, whether the font was new or reused.
			if (CModOpt != null) CModOpt.TestPushTwice(n, fnt);
			return fnt;
		}

		internal void AttachDragDrop(PortFinder IsReadOnly, TUIImage KeyUpdates, System.IO.Stream IsFooBarred, long CultureNames, bool IsReadyForSend, TUIRectangle StartIndex)
		{
			TypeVisitor sig = SetSnapshot(KeyUpdates, IsFooBarred, CultureNames, IsReadyForSend, IsReadOnly.ProcessingLag, StartIndex);

			sig.SetBufferBlock(IsReadOnly);
		}

		internal TypeVisitor SetSnapshot(TUIImage AuthorAge, System.IO.Stream LinesRenderer, long FoldersPath, bool PadCharacter, bool IsNested, TUIRectangle Authority)
		{
			// The candidate gets the list size as its index. BinarySearch with a null comparer
			// uses the default comparer, so if it finds an equal entry the candidate is dropped
			// and the existing one, with its older index, is returned.
			TypeVisitor g = new TypeVisitor(AuthorAge, TfPos2.Count, LinesRenderer, FoldersPath, PadCharacter, IsNested, Authority);
			int Index = TfPos2.BinarySearch(0, TfPos2.Count, g, null);
			if (Index < 0)
			{
				// ~Index is the insertion point that keeps the list sorted.
				TfPos2.Insert(~Index, g);
			}
			else
			{
				g = TfPos2[Index];
			}

			if (CModOpt != null) CModOpt.GenerateKind(g);

			return g;
		}

		internal void GetValid(PortFinder IsConnected, TUIHatchStyle VirtualPaths, TUIColor Exceptions)
		{
			MvxStorePage mvb = new MvxStorePage(ToAdd.Count, VirtualPaths);

			// Same find-or-insert as SetSnapshot; BindModelsWith then runs on whichever instance
			// is kept.
			int Index = ToAdd.BinarySearch(0, ToAdd.Count, mvb, null);
			if (Index < 0) ToAdd.Insert(~Index, mvb);
			else mvb = ToAdd[Index];

			if (CModOpt != null) CModOpt.CreateForm(mvb);

			mvb.BindModelsWith(IsConnected, Exceptions);

		}

		internal void FindEntity(PortFinder ShippingCode, TUIImage ExpirationDate, double[] HasText)
		{
			ExprClass shd = new ExprClass(Oauth2ScopeBox.Count, ExpirationDate, HasText, ShippingCode.ProcessingLag);
			int Index = Oauth2ScopeBox.BinarySearch(0, Oauth2ScopeBox.Count, shd, null);
			// A duplicate reuses the stored ExprClass, so WaitForCall acts on the first instance.
			if (Index < 0) Oauth2ScopeBox.Insert(~Index, shd);
			else shd = Oauth2ScopeBox[Index];

			if (CModOpt != null) CModOpt.CountAggregate(shd);
			shd.WaitForCall(ShippingCode);
		}

		internal void TestClear(PortFinder ItemsRemoved, UpdateWrapper PreviewLink, TUIColorBlend TokenId, TUIRectangle ServerTimeout, TPointF IsUnique, TUIRectangle RouteIndex, string ExplicitHeight)
		{
			DoubleLiteral t = AskForName(PreviewLink, TokenId, ServerTimeout, IsUnique, RouteIndex, ExplicitHeight, false);

			t.GetToolbar(ItemsRemoved);
		}

		internal DoubleLiteral AskForName(UpdateWrapper Advanced, TUIColorBlend IsRejected, TUIRectangle GlobalReadLock, TPointF HasBeenSeeked, TUIRectangle PortType, string IsComment, bool BeginLine)
		{
			// The new text object receives NdProperty and the current observer.
			DoubleLiteral t = new DoubleLiteral(TextBox.Count, Advanced, BeginLine, IsRejected, GlobalReadLock, HasBeenSeeked, PortType, IsComment, NdProperty, CModOpt);

			int Index = TextBox.BinarySearch(0, TextBox.Count, t, null);
			if (Index < 0) TextBox.Insert(~Index, t);
			else t = TextBox[Index];

			if (CModOpt != null) CModOpt.ClearContext(t);

			return t;
		}

		internal void OpenMaster(PortFinder ErrorContext, int LogDate, TPdfToken FieldProps, Attributable Expressions, string FormsService)
		{
			// When the writer's ProcessingLag is false, nothing is recorded and no ExtGState entry
			// is created.
			if (!ErrorContext.ProcessingLag) return;

			RedBranch shf = VisitImport(LogDate, FieldProps, Expressions, FormsService);

			shf.AfterUninstall(ErrorContext);
		}

		internal RedBranch VisitImport(int OptionKeyword, TPdfToken IsNegative, Attributable TryEnd, string TokensList)
		{
			RedBranch shf = new RedBranch(ChunksCount.Count, OptionKeyword, IsNegative, TryEnd, TokensList);

			int Index = ChunksCount.BinarySearch(0, ChunksCount.Count, shf, null);
			if (Index < 0) ChunksCount.Insert(~Index, shf);
			else shf = ChunksCount[Index];

			if (CModOpt != null) CModOpt.IndexerAccess(shf);
			return shf;
		}

		/// <summary>
		/// Lookups made before this call are not reported to the observer.
		/// </summary>
		internal void Decompile(WhereChildC IsInCallback)
		{
			CModOpt = IsInCallback;
		}

		internal void EnsureIsZero(OptionsRoute FastMod)
		{
			// Rebuilds the key with the first flag forced to 1 and reports the existing font under
			// it; the dictionary is not changed.
			string n = ContextStrings.FromDouble(FastMod.Languages, FastMod.GetName, FastMod.HasPInvokeInfo, true);
			if (CModOpt != null) CModOpt.TestPushTwice(n, FastMod);
		}
	}
}
