/*
 * Registers the fonts, images, named entries, shadings, XObjects, patterns and graphic states a
 * PDF uses, and writes them in two passes. The registration methods find or add entries. Fonts are
 * keyed by a string made from style flags and the name. The other kinds sit in sorted lists
 * searched by binary search, so equal entries are shared. HasParameters writes the name groups in
 * a fixed order and skips empty ones; AddSyntaxError then writes each entry's own body. An
 * optional OneSettings observer set by AfterMap is told of each lookup, and DeleteUser picks a
 * font by a numeric code from the semicolon lists given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Text;

#region Uses

using FlexCel.Core;

#endregion Uses
namespace FlexCel.Pdf
{
    /// <summary>
    /// ONLY for internal use. Keeps the fonts, images, patterns, shadings and graphic states used in a PDF file and knows how to write them.
    /// </summary>
    internal class EnumTypeExpr
    {
        /// <summary>
        /// Keyed by the string from EndReply; its Tracks list holds the sorted keys once
        /// ServerStatus has run, and AddSyntaxError walks that list.
        /// </summary>
        readonly SystemSettings Fonts = new SystemSettings();

		/// <summary>
		/// Shared with every font mapping that NeedsDummy creates.
		/// </summary>
		readonly EnumeratorSeq Enumerators = new EnumeratorSeq();
		/// <summary>
		/// Each list is kept sorted by its element type's default comparer, so a binary search
		/// finds an equal entry and reuses it instead of adding a duplicate.
		/// </summary>
		readonly List<DynamicErasure> Images = new List<DynamicErasure>();
		readonly List<MachineKeyUtil> Names = new List<MachineKeyUtil>();
		readonly List<SpritedImage> Shadings = new List<SpritedImage>();
		readonly List<LeafFriendFcn> XObjects = new List<LeafFriendFcn>();
		readonly List<APersistentMap> Patterns = new List<APersistentMap>();
		readonly List<AttrSlotSym> ExtGStates = new List<AttrSlotSym>();
        /// <summary>
        /// Passed by reference to MachineKeyUtil.WriteModifiers, which may replace it, and read
        /// later by AddSyntaxError for AdditionalDots.
        /// </summary>
        internal int Signatures;
        readonly SubSubDest TextAlign;
		readonly bool ActiveAndEnabled;

		/// <summary>
		/// Font-name lists built from semicolon-separated settings; a null setting leaves the array
		/// null, which DeleteUser treats like an empty list.
		/// </summary>
		readonly string[] RtabsCache;
		readonly string[] ColorSpacesCache;
		readonly string[] ShadingsCache;
		readonly string[] SignaturesCache;
		
		/// <summary>
		/// Observer set by AfterMap; while null, lookups notify no one.
		/// </summary>
		OneSettings TriggeredTestCollector;
		internal EnumTypeExpr(DockPosition Results, bool Ui, SubSubDest UiMapper)
		{
			ActiveAndEnabled = Ui;
			TextAlign = UiMapper;

			// Empty entries are dropped, so "A;;B;" gives the two names A and B.
			if (Results.LockObj != null) RtabsCache= Results.LockObj.Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries);
			if (Results.CaretRectangle != null) ColorSpacesCache = Results.CaretRectangle.Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries);
			if (Results.HmacSha384 != null) ShadingsCache = Results.HmacSha384.Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries);
			if (Results.PublicLink != null) SignaturesCache = Results.PublicLink.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>
		/// Treats the style's lists as one sequence and MixedPids as a position in it. With bold
		/// and italic the order is SignaturesCache, ColorSpacesCache, ShadingsCache, RtabsCache;
		/// bold only drops the first and third, italic only the first two. Example: bold,
		/// ColorSpacesCache with 2 names, RtabsCache with 3, code 3: 3 ≥ 2 so the code becomes 1
		/// and RtabsCache[1] is used.
		/// </summary>
		public BackingField DeleteUser(int MixedPids, TUIFontStyle AcContext, bool CacheBalance)
		{
			bool BoldAtEnd = (AcContext & TUIFontStyle.Bold) != 0;
			bool ItalicAtEnd = (AcContext & TUIFontStyle.Italic) != 0;

			string[] FontNameForSearch = null;

			int FontCode = MixedPids;
			if (BoldAtEnd && ItalicAtEnd) ScheduleNotAvaliable(ref FontNameForSearch, ref FontCode, SignaturesCache);
			if (BoldAtEnd) ScheduleNotAvaliable(ref FontNameForSearch, ref FontCode, ColorSpacesCache);
			if (ItalicAtEnd) ScheduleNotAvaliable(ref FontNameForSearch, ref FontCode, ShadingsCache);
			ScheduleNotAvaliable(ref FontNameForSearch, ref FontCode, RtabsCache);

			return HandleOrderBy(FontCode, AcContext, CacheBalance, FontNameForSearch);
		}

		/// <summary>
		/// Does nothing once a list is chosen or when Search is null or empty; otherwise picks
		/// Search if the code falls inside it, or subtracts its length so the next list is tried.
		/// </summary>
		private void ScheduleNotAvaliable(ref string[] FontName, ref int SearchCode, string[] Search)
		{
			if (FontName != null || Search == null || Search.Length == 0) return;

			if (SearchCode < Search.Length) FontName = Search;
			else SearchCode -= Search.Length;
		}

		/// <summary>
		/// Builds a temporary 10-point font for the chosen name and registers it embedded and
		/// subset with replacement off; the font is disposed when the using block ends, after
		/// NeedsDummy returns.
		/// </summary>
		public BackingField HandleOrderBy(int FontLength, TUIFontStyle MethodResults, bool BufferId, string[] FontName)
		{
			// A null list means the code ran past every list; the length check covers a code past
			// the chosen list's end.
			if (FontName == null || FontName.Length <= FontLength) return null;
			using (var Uc = TUIFont.Create(FontName[FontLength], 10, MethodResults))
			{
				return NeedsDummy(TFontMapping.DontReplaceFonts, Uc, true, TFontEmbed.Embed, TFontSubset.Subset, BufferId, TPdfType.Standard, ModuleMetadata.CreateSeed());
			}
		}

		/// <summary>
		/// Writes fonts, images, pattern-related entries, then graphic states. Channel wraps all of
		/// them in one more InferWithType/ForwardEmail pair, the same pair each group puts around
		/// its own entries. A group with no entries writes nothing at all.
		/// </summary>
		internal void HasParameters(SimpleObjectC Settings, ArraySeq_bool Diagnostics, bool Channel)
		{
			if (Channel) ReplayStorage.InferWithType(Settings);

			ServerStatus(Settings, Diagnostics, Fonts);
            Test2Completed(Settings, Diagnostics, Images);
            FromBgra(Settings, Diagnostics, Names, Shadings, XObjects, ref Signatures);
            ToPercent(Settings, Diagnostics, ExtGStates);

			if (Channel) ReplayStorage.ForwardEmail(Settings);
		}

        /// <summary>
        /// Writes the FontName token and, between InferWithType and ForwardEmail, every mapping
        /// whose MinusAssign is set. The keys are copied into Tracks and sorted first, so output
        /// order follows the key text, not insertion order.
        /// </summary>
        internal static void ServerStatus(SimpleObjectC Batch, ArraySeq_bool FontList, SystemSettings Enumerator)
        {
            int z = Enumerator.Count;
            if (z <= 0)
                return;

            TableItem.FindModelType(Batch, TPdfTokens.GetString(TPdfToken.FontName));

            ReplayStorage.InferWithType(Batch);

            Enumerator.CloseInternal();
            foreach (string key in Enumerator.Keys)
                Enumerator.Tracks.Add(key);

            Enumerator.Tracks.Sort();

            foreach (string key in Enumerator.Tracks)
            {
                BackingField mapping = Enumerator[key];
                if (mapping.MinusAssign)
                    mapping.GetSet(Batch, FontList);
            }

            ReplayStorage.ForwardEmail(Batch);

        }

        /// <summary>
        /// Same framing under XObjectName, writing every image in list order.
        /// </summary>
        internal static void Test2Completed(SimpleObjectC Locale, ArraySeq_bool Steps, List<DynamicErasure> Persistence)
        {
            int z = Persistence.Count;
            if (z <= 0)
                return;

            TableItem.FindModelType(Locale, TPdfTokens.GetString(TPdfToken.XObjectName));

            ReplayStorage.InferWithType(Locale);

            for (int i = 0; i < z; i++)
                Persistence[i].BuildCookie(Locale, Steps);

            ReplayStorage.ForwardEmail(Locale);
        }

		/// <summary>
		/// Writes named entries, shadings and XObjects together under PatternName, skipped only
		/// when all three lists are empty. A second ColorSpaceName group follows only when Names
		/// has entries, and WriteModifiers' result replaces NameMapping.
		/// </summary>
		internal static void FromBgra(SimpleObjectC Email, ArraySeq_bool PbxType, List<MachineKeyUtil> Faults, List<SpritedImage> CacheOnServer, List<LeafFriendFcn> RequestMessageLoggingIgnoredQueryStringParametersCollectionPropertyKeysJsonString, ref int NameMapping)
        {
            int z = Faults.Count;
            int q = CacheOnServer.Count;
            int r = RequestMessageLoggingIgnoredQueryStringParametersCollectionPropertyKeysJsonString.Count;
            if (z + r + q <= 0)
                return;

            TableItem.FindModelType(Email, TPdfTokens.GetString(TPdfToken.PatternName));

            ReplayStorage.InferWithType(Email);


            for (int i = 0; i < z; i++)
				Faults[i].DatePartial(Email, PbxType);

			for (int i = 0; i < q; i++)
				CacheOnServer[i].DatePartial(Email, PbxType);

			for (int i = 0; i < r; i++)
                RequestMessageLoggingIgnoredQueryStringParametersCollectionPropertyKeysJsonString[i].DatePartial(Email, PbxType);

            ReplayStorage.ForwardEmail(Email);


            // Shadings or XObjects alone still get the first group but never this one.
            if (z <= 0)
                return;

            TableItem.FindModelType(Email, TPdfTokens.GetString(TPdfToken.ColorSpaceName));

            ReplayStorage.InferWithType(Email);
            NameMapping = MachineKeyUtil.WriteModifiers(Email, PbxType, NameMapping);

            ReplayStorage.ForwardEmail(Email);

		}

        /// <summary>
        /// Graphic states under ExtGStateName, in list order.
        /// </summary>
        internal static void ToPercent(SimpleObjectC ArrayItems, ArraySeq_bool Queue, List<AttrSlotSym> MethodBinding)
        {
            int z = MethodBinding.Count;
            if (z <= 0)
                return;

            TableItem.FindModelType(ArrayItems, TPdfTokens.GetString(TPdfToken.ExtGStateName));

            ReplayStorage.InferWithType(ArrayItems);
            for (int i = 0; i < z; i++)
                MethodBinding[i].GetIsEnabled(ArrayItems, Queue);

            ReplayStorage.ForwardEmail(ArrayItems);
        }
		/// <summary>
		/// Writes each registered object's body, group by group: fonts between ExecuteAsGet and
		/// CheckField, then images, named entries, shadings, XObjects, patterns and graphic states.
		/// The font loop walks Tracks, so fonts whose keys ServerStatus added reach it only if
		/// ServerStatus ran first.
		/// </summary>
		internal void AddSyntaxError(SimpleObjectC PathExample, ArraySeq_bool Containers)
		{
			var z = Fonts.Count;
			if (z > 0)
			{
                PathExample.ExecuteAsGet(Containers);

                foreach (string key in Fonts.Tracks)
                {
                    BackingField mapping = Fonts[key];
                    if (mapping.MinusAssign)
                        mapping.PullWrapped(PathExample, Containers);
                }

                PathExample.CheckField(Containers);
			}

			z = Images.Count;
			
			for (int i = 0; i < z; i++)
				Images[i].GetLocalVarSig(PathExample, Containers);

			z = Names.Count;
			
			for (int i = 0; i < z; i++)
				Names[i].IsSimpleWord(PathExample, Containers);

			// Runs once after the named entries, with the Signatures value FromBgra may have
			// updated.
			if (z > 0)
				MachineKeyUtil.AdditionalDots(PathExample, Containers, Signatures);

			z = Shadings.Count;
			
			for (int i = 0; i < z; i++)
				Shadings[i].Reshow(PathExample, Containers);
			
			z = XObjects.Count;
			for (int i = 0; i < z; i++)
				XObjects[i].GetSoundEx(PathExample, Containers);

			// HasParameters writes no group for Patterns; this list is handed to each
			// LeafFriendFcn that AsyncContinue creates.
			z = Patterns.Count;
			for (int i = 0; i < z; i++)
				Patterns[i].AddSort(PathExample, Containers, ActiveAndEnabled);

			z = ExtGStates.Count;
			
			for (int i = 0; i < z; i++)
				ExtGStates[i].AsPostAsync(PathExample, Containers);

		}

		/// <summary>
		/// Finds or creates the mapping through NeedsDummy, then lets it process Buffer at the
		/// font's point size; DefferedProps and SysTimes pass straight through to BuildCache.
		/// </summary>
		internal BackingField ReadAllForward(SimpleObjectC Buffer, TFontMapping OffsetReturn, TUIFont Lp, bool Text, TFontEmbed Sel, TFontSubset Off, bool Out, TPdfType IpIfnOut, ModuleMetadata Ipu, ref CompileSym DefferedProps, bool Sql, out double SysTimes)
		{
			var Mapping = NeedsDummy(OffsetReturn, Lp, Text, Sel, Off, Out, IpIfnOut, Ipu);
			Mapping.BuildCache(Buffer, Lp.SizeInPoints, ref DefferedProps, Sql, out SysTimes);
			return Mapping;
		}

		internal static string EndReply(TUIFont Tf, bool SecondsOptions)
		{
			 return PrintFloat(Tf.Name, Tf.Italic, Tf.Bold, SecondsOptions);
		}

		/// <summary>
		/// Three flag digits in the order NumR, Hi, Bp, then the name. Example: "Arial" with Hi
		/// true, Bp false and NumR true gives "110Arial". EndReply fills Hi from Italic and Bp from
		/// Bold.
		/// </summary>
		internal static string PrintFloat(string TextEn, bool Hi, bool Bp, bool NumR)
		{
			 return (NumR ? "1" : "0") + (Hi ? "1" : "0") + (Bp ? "1" : "0") + TextEn;
		}

		/// <summary>
		/// Only name, bold, italic and OriginalParam form the key, so a later call with other
		/// mapping, embed, subset or type settings gets the mapping the first call made. A new
		/// mapping is numbered by Fonts.Count: 0 for the first, 1 for the second. The observer is
		/// told on hits and misses alike.
		/// </summary>
		internal BackingField NeedsDummy(TFontMapping OriginParam, TUIFont TuiFont, bool OriginalParam, TFontEmbed Args, TFontSubset Org, bool Parameters, TPdfType CreatedParams, ModuleMetadata ParametersOut)
		{
			string K = EndReply(TuiFont, OriginalParam);
			BackingField Mapping;
			if (!Fonts.TryGetValue(K, out Mapping))
			{
				Mapping = BackingField.Contact(OriginParam, TuiFont, OriginalParam, Fonts.Count, Args, Org, ActiveAndEnabled, Parameters, CreatedParams, TextAlign, Enumerators, this, ParametersOut);
				Fonts.Add(K, Mapping);
			}

			if (TriggeredTestCollector != null) TriggeredTestCollector.OpenNamespace(K, Mapping);

			return Mapping;
		}

        /// <summary>
        /// Registers the image with Parent.Performers as one of its settings, then calls WithState
        /// on whichever instance was kept.
        /// </summary>
        internal void EventProcessed(SimpleObjectC Parent, TUIImage ParentSpaceId, System.IO.Stream TokenAccessKey, long TestContext, bool ArgumentCount, TUIRectangle UnitPrice)
        {
            InvokePartial(ParentSpaceId, TokenAccessKey, TestContext, ArgumentCount, Parent.Performers, UnitPrice).WithState(Parent);
        }

        /// <summary>
        /// Creates a candidate numbered by the current count and binary-searches with the default
        /// comparer. A miss inserts it at the complement of the result, keeping the list sorted; a
        /// hit drops it and returns the stored equal entry. Example: with 2 images and no match,
        /// the new one is numbered 2 but may land at position 0.
        /// </summary>
        internal DynamicErasure InvokePartial(TUIImage Constraints, System.IO.Stream IsForwarder, long MaximumLength, bool ConfigLock, bool Afternoon, TUIRectangle IsPrivate)
        {
            DynamicErasure DrawImage = new DynamicErasure(Constraints, Images.Count, IsForwarder, MaximumLength, ConfigLock, Afternoon, IsPrivate);
            int ix = Images.BinarySearch(0, Images.Count, DrawImage, null);
            if (ix < 0)
                Images.Insert(~ix, DrawImage);
            else
                DrawImage = Images[ix];

            if (TriggeredTestCollector != null) TriggeredTestCollector.WriteDouble(DrawImage);
            return DrawImage;
        }

        /// <summary>
        /// Same find-or-insert for an entry built from the TUIHatchStyle; the color is not passed
        /// to the constructor and is applied afterwards through SaveStreamHead.
        /// </summary>
        internal void GetHomeFolder(SimpleObjectC IndexHint, TUIHatchStyle CompletionTime, TUIColor WaitingForLock)
        {
            MachineKeyUtil Shading = new MachineKeyUtil(Names.Count, CompletionTime);
            
            int ix = Names.BinarySearch(0, Names.Count, Shading, null);
            if (ix < 0)
                Names.Insert(~ix, Shading);
            else
                Shading = Names[ix];

            if (TriggeredTestCollector != null) TriggeredTestCollector.ReadRegex(Shading);
            Shading.SaveStreamHead(IndexHint, WaitingForLock);
        }

        /// <summary>
        /// Find-or-insert for a shading built from the image, the numbers and SqlServer.Performers,
        /// then IsVarArg on the kept instance.
        /// </summary>
        internal void MarkAsReserved(SimpleObjectC SqlServer, TUIImage SubSomething, double[] MessagesSent)
        {

            SpritedImage Shading = new SpritedImage(Shadings.Count, SubSomething, MessagesSent, SqlServer.Performers);
            
            int ix = Shadings.BinarySearch(0, Shadings.Count, Shading, null);
            if (ix < 0)
                Shadings.Insert(~ix, Shading);
            else
                Shading = Shadings[ix];

            if (TriggeredTestCollector != null) TriggeredTestCollector.GetMessages(Shading);
            Shading.IsVarArg(SqlServer);
        }

        internal void FindWith(SimpleObjectC RelatedSymbols, ThisIsNoJoke DBProvider, TUIColorBlend ParentSpaceId, TUIRectangle VolumeInfo, TPointF SelectionBrush, TUIRectangle HasImage, string NextInChain)
        {
            AsyncContinue(DBProvider, ParentSpaceId, VolumeInfo, SelectionBrush, HasImage, NextInChain, false).Error1599(RelatedSymbols);
        }

        /// <summary>
        /// Find-or-insert for an XObject; a new instance also receives the Patterns list and the
        /// observer.
        /// </summary>
        internal LeafFriendFcn AsyncContinue(ThisIsNoJoke ExampleUrl, TUIColorBlend Translations, TUIRectangle FormsService, TPointF HasEvents, TUIRectangle LineRange, string IsMissing, bool DeliveryDate)
        {
            LeafFriendFcn RowBuffer = new LeafFriendFcn(XObjects.Count, ExampleUrl, DeliveryDate, Translations, FormsService, HasEvents, LineRange, IsMissing, Patterns, TriggeredTestCollector);
            int ix = XObjects.BinarySearch(0, XObjects.Count, RowBuffer, null);
            if (ix < 0)
                XObjects.Insert(~ix, RowBuffer);
            else
                RowBuffer = XObjects[ix];

            if (TriggeredTestCollector != null) TriggeredTestCollector.TestTDelegate(RowBuffer);
            return RowBuffer;
        }

        /// <summary>
        /// When Performers is false nothing is registered or written.
        /// </summary>
        internal void BindProperty(SimpleObjectC NotNullTwo, int RemoveAccessor, TPdfToken ClientName, ShortParser Definition, string KeyFile)
        {
            if (!NotNullTwo.Performers)
                return;

            ScenarioSetup(RemoveAccessor, ClientName, Definition, KeyFile).TestMinusZero(NotNullTwo);
        }

        /// <summary>
        /// Find-or-insert for a graphic state, numbered by the current count like the other lists.
        /// </summary>
        internal AttrSlotSym ScenarioSetup(int IsDeferred, TPdfToken WhiteSpaceText, ShortParser Details, string ValueOne)
        {
            AttrSlotSym PatternData = new AttrSlotSym(ExtGStates.Count, IsDeferred, WhiteSpaceText, Details, ValueOne);
            int ix = ExtGStates.BinarySearch(0, ExtGStates.Count, PatternData, null);
            if (ix < 0)
                ExtGStates.Insert(~ix, PatternData);
            else
                PatternData = ExtGStates[ix];

            if (TriggeredTestCollector != null) TriggeredTestCollector.TestMapGuid(PatternData);
            return PatternData;
        }

		/// <summary>
		/// Passing null turns notifications off.
		/// </summary>
		internal void AfterMap(OneSettings TotalTime)
		{
			TriggeredTestCollector = TotalTime;
		}


		/// <summary>
		/// Rebuilds an existing mapping's key with the flag set to true, TestAnswers in the italic
		/// slot and Transition in the bold slot, and reports it to the observer; without one
		/// nothing happens.
		/// </summary>
		internal void FindDetail(BackingField OldPassword)
		{
			string CurrentShared = (EnumTypeExpr.PrintFloat(OldPassword.CorObjectValue, OldPassword.TestAnswers, OldPassword.Transition, true));
			if (TriggeredTestCollector != null) TriggeredTestCollector.OpenNamespace(CurrentShared, OldPassword);

		}
	}
}
