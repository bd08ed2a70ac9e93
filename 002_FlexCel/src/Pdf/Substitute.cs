/*
 * Collects the fonts, XObjects, patterns, color spaces and extended graphic states a PDF output
 * refers to, stores each distinct one once, and writes them in two passes. Drawing code calls the
 * lookup methods (SetWhere, DynamicMap, RequestErrored, NotAsync, CompareAlias, AddPropertyMap),
 * which either reuse an equal entry or add a new one numbered by the list's count at that moment.
 * SanityTest writes the resource name sections, one per non-empty kind, and StartAt then writes
 * each entry's body. StartAt walks the font key list that UrlEncode fills and sorts, so fonts are
 * only written once SanityTest has run. An optional PdbFunction set through Deserialize is
 * notified on every lookup.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.IO;

namespace FlexCel.Pdf
{
	#region internal class Substitute
	///<summary>
    ///  Represents a mapping between a FontFace and the font file it will go on a stream
    ///</summary>
	internal class Substitute
	{
		#region Private Variables
		/// <summary>
		/// Fonts keyed by the string built in MethodCallTest; its TheObject list holds the sorted
		/// keys used by both writing passes.
		/// </summary>
		private readonly HashSetList TfPosition = new HashSetList();
        private readonly EnumerableEx LineEndingMode = new EnumerableEx();
		/// <summary>
		/// These lists stay sorted through BinarySearch plus Insert at the complement index, so
		/// entries that compare equal are stored only once.
		/// </summary>
		private readonly List<FooDto> Property = new List<FooDto>();
		private readonly List<IsAjaxRequest> IpDefault = new List<IsAjaxRequest>();
		private readonly List<VersionInfo> ErrorList = new List<VersionInfo>();
		private readonly List<ReadEventsBody> Isconst = new List<ReadEventsBody>();
		private readonly List<GroupJoin> LoginView = new List<GroupJoin>();
		private readonly List<SortByWrapper> Expected = new List<SortByWrapper>();
		/// <summary>
		/// Counter passed by ref to IsAjaxRequest.GetAclImpl when color spaces are written, then
		/// handed to IsAjaxRequest.AsImage in StartAt.
		/// </summary>
		internal int LessThan;
		private readonly MockPipelines Unicode;
		private readonly bool ViewCode;
		/// <summary>
		/// Fallback font names from the constructor: UrlModifier for any style, NestingLevel for
		/// bold, SocketArgsPool for italic, Targets for bold italic. Each stays null when its
		/// source string is null.
		/// </summary>
		private readonly string[] UrlModifier;
		private readonly string[] NestingLevel;
		private readonly string[] SocketArgsPool;
		private readonly string[] Targets;
		/// <summary>
		/// Optional observer set by Deserialize; while it is null, lookups notify nobody.
		/// </summary>
		private PdbFunction LoadedPlugins;
	    #endregion

		#region Constructors
		internal Substitute(IsMasterResult InvalidScheme, bool ReleaseNotes, MockPipelines Initialized)
		{
		    ViewCode = ReleaseNotes;
		    Unicode = Initialized;

            // Empty entries are removed, so "A;;B" gives two names, and a string of only
            // separators gives an empty array, which GetLinePoints skips just like null.
            if(InvalidScheme.Schemas != null)
                UrlModifier = InvalidScheme.Schemas.Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);

            if (InvalidScheme.Assignment != null)
                NestingLevel = InvalidScheme.Assignment.Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);

            if (InvalidScheme.AttributeCount != null)
                SocketArgsPool = InvalidScheme.AttributeCount.Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);

            if (InvalidScheme.MethodImpl != null)
                Targets = InvalidScheme.MethodImpl.Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);

		}
		#endregion
		
		#region Methods
        #region Fake and approximate fonts
        /// <summary>
        /// Picks the fallback font at position RenderThreads across the lists that match the style,
        /// in the order bold italic, bold, italic, then regular. For example, bold with two bold
        /// names and three regular names at position 3 skips the bold list (3-2=1) and returns
        /// regular name [1]. It returns null when the position is past all the lists.
        /// </summary>
        public EdgeDetectData OneWayBind(int RenderThreads, TUIFontStyle LastEventId, bool LogFile)
        {
            bool WillBold = (LastEventId & TUIFontStyle.Bold) != 0;
            bool WillItalic = (LastEventId & TUIFontStyle.Italic) != 0;

            string[] Replacements = null;
            
            // Once a list has been chosen, later GetLinePoints calls return early, so Idx keeps
            // its offset within that list.
            int Idx = RenderThreads;;

            if (WillBold && WillItalic) GetLinePoints(ref Replacements, ref Idx, Targets);

            if (WillBold) GetLinePoints(ref Replacements, ref Idx, NestingLevel);

            if (WillItalic) GetLinePoints(ref Replacements, ref Idx, SocketArgsPool);
           
            GetLinePoints(ref Replacements, ref Idx, UrlModifier);     

            return SafeGetData(Idx, LastEventId, LogFile, Replacements);

        }

        /// <summary>
        /// Leaves Streamable as it is if a list is already chosen and skips null or empty lists
        /// without changing the index. A list shorter than the index is skipped and its length
        /// subtracted; otherwise it becomes the chosen list.
        /// </summary>
        private void GetLinePoints(ref string[] Streamable, ref int Representation, string[] RequestID)
        {
            if (Streamable != null) return;
            if (RequestID == null || RequestID.Length == 0) return;

            if (Representation >= RequestID.Length)
            {
                Representation -= RequestID.Length;
                return;
            }

            Streamable= RequestID;
          
        }
        
        /// <summary>
        /// Builds a size 10 font with the requested style and registers it through SetWhere with no
        /// font replacement, embedding and subsetting. Null or an out-of-range index returns null.
        /// </summary>
        public EdgeDetectData SafeGetData(int Combine, TUIFontStyle MetaInfo, bool CorProcess, string[] ItemLayouts)
        {
            if (ItemLayouts == null || ItemLayouts.Length <= Combine) 
                return null;

            using (TUIFont fakeFont = TUIFont.Create(ItemLayouts[Combine], 10, MetaInfo)) 

                return SetWhere(TFontMapping.DontReplaceFonts, fakeFont, true, TFontEmbed.Embed, TFontSubset.Subset, CorProcess, TPdfType.Standard, ProgramBase.AtSecond());

        }
        #endregion

        #region Font objects
        /// <summary>
        /// Writes the resource names for every collected kind, in the order fonts, XObjects,
        /// patterns with color spaces, then graphic states. Each helper writes nothing when its
        /// list is empty.
        /// </summary>
        internal void SanityTest(ModuleWriter RestCMD, ActivityDay Namespaces, bool Member3)
        {            
            // When Member3 is set, the sections are wrapped in one more Invert/ProcessSend pair,
            // on top of the pair each section writes itself.
            if (Member3) DefaultSource.Invert(RestCMD);

            UrlEncode(RestCMD, Namespaces, TfPosition);
            FromDirectory(RestCMD, Namespaces, Property);

            SetSourceValue(RestCMD, Namespaces, IpDefault, ErrorList, Isconst, ref LessThan);
            AssertValid(RestCMD, Namespaces, Expected);

            if (Member3) DefaultSource.ProcessSend(RestCMD);             
        }

        internal static void UrlEncode(ModuleWriter RestCMD, ActivityDay TitlebarHeight, HashSetList UrlReferrer)
        {

            // With no fonts, no FontName key or empty section is written.
            if (UrlReferrer.Count <= 0) return;

            ListComparer.UpdateRelease(RestCMD, TPdfTokens.GetString(TPdfToken.FontName));

            DefaultSource.Invert(RestCMD);

            // The key list is rebuilt from Keys and sorted, so fonts are written in key string
            // order rather than insertion order. StartAt reuses this same order.
            UrlReferrer.GetKeyForItem();
            foreach (string KeyForItem in  UrlReferrer.Keys)
                UrlReferrer.TheObject.Add(KeyForItem);

            UrlReferrer.TheObject.Sort();
            foreach (string KeyForItem in UrlReferrer.TheObject)
            {
                EdgeDetectData Ref = UrlReferrer[KeyForItem];
                // Only fonts whose FnDo20 is set are written; StartAt applies the same filter.
                if (Ref.FnDo20) Ref.ReadInt64(RestCMD, TitlebarHeight);
            }
           

            DefaultSource.ProcessSend(RestCMD);
        }
        #endregion

        #region XObjects
        internal static void FromDirectory(ModuleWriter NumberToTake, ActivityDay RetryText, List<FooDto> Viewport)
        {
            int Count = Viewport.Count;
            if (Count <= 0) return;

            ListComparer.UpdateRelease(NumberToTake, TPdfTokens.GetString(TPdfToken.XObjectName));

            DefaultSource.Invert(NumberToTake);


            for (int i = 0; i < Count; i++)
                Viewport[i].RenderBody(NumberToTake, RetryText);


            DefaultSource.ProcessSend(NumberToTake);
        }
        #endregion

        #region Patterns

        internal static void SetSourceValue(ModuleWriter WindowIsOpen, ActivityDay IsLocalHoliday, List<IsAjaxRequest> PreviousUrl, List<VersionInfo> WTimeout, List<ReadEventsBody> MaxForwards, ref int SourceFooValue)
        {
            int AlphaCount = PreviousUrl.Count;
            int MaskCount = WTimeout.Count;
            int FromFileCount = MaxForwards.Count;
            // The pattern section is skipped only when all three lists are empty.
            if (AlphaCount + FromFileCount + MaskCount <= 0) return;

            ListComparer.UpdateRelease(WindowIsOpen, TPdfTokens.GetString(TPdfToken.PatternName));

            DefaultSource.Invert(WindowIsOpen);


            for (int i = 0; i < AlphaCount; i++)
                 PreviousUrl[i].IsRelativeUrl(WindowIsOpen, IsLocalHoliday);

            for (int i = 0; i < MaskCount; i++)
                 WTimeout[i].IsRelativeUrl(WindowIsOpen, IsLocalHoliday);

            for (int i = 0; i < FromFileCount; i++)
                MaxForwards[i].IsRelativeUrl(WindowIsOpen, IsLocalHoliday);


            DefaultSource.ProcessSend(WindowIsOpen);

            // The color space section depends on IpDefault alone, so it is skipped when only the
            // other two pattern lists have entries.
            if (AlphaCount <= 0) return;
            
            ListComparer.UpdateRelease(WindowIsOpen, TPdfTokens.GetString(TPdfToken.ColorSpaceName));

            DefaultSource.Invert(WindowIsOpen);

            // GetAclImpl returns the updated counter, which is stored back through the ref
            // parameter into LessThan for StartAt.
            SourceFooValue = IsAjaxRequest.GetAclImpl(WindowIsOpen, IsLocalHoliday, SourceFooValue);

            DefaultSource.ProcessSend(WindowIsOpen);

        }

        #endregion

        #region Graphic states
        /// <summary>
        /// Writes the ExtGState name section, with one entry per collected graphic state, or
        /// nothing when the list is empty.
        /// </summary>
        internal static void AssertValid(ModuleWriter IsAtSafePoint, ActivityDay Counter9, List<SortByWrapper> Clustered)
        {
            int Count = Clustered.Count;
            if (Count <= 0) return;

            ListComparer.UpdateRelease(IsAtSafePoint, TPdfTokens.GetString(TPdfToken.ExtGStateName));

            DefaultSource.Invert(IsAtSafePoint);

            for (int i = 0; i < Count; i++)
                Clustered[i].AcceptJson(IsAtSafePoint, Counter9);    

            DefaultSource.ProcessSend(IsAtSafePoint);
        }
        #endregion



        /// <summary>
        /// Second pass: writes the body of every collected resource, with fonts in the sorted order
        /// UrlEncode left in TheObject.
        /// </summary>
        internal void StartAt(ModuleWriter WholeWords, ActivityDay VisibleObjects)
        {
            int Count;
            if (TfPosition.Count > 0)
            {
                WholeWords.ClearItems(VisibleObjects);

                // TheObject is filled only by UrlEncode, so fonts added after SanityTest ran are
                // not visited here.
                foreach (string KeyForItem in TfPosition.TheObject)
                {
                    EdgeDetectData Ref = TfPosition[KeyForItem];
                    if (Ref.FnDo20) 
                        Ref.SimpleIntTest(WholeWords, VisibleObjects);
                }

                WholeWords.TryHandleCopy(VisibleObjects);
            }

		    Count = Property.Count;
            for (int i = 0; i < Count; i++)
                Property[i].MozTransform(WholeWords, VisibleObjects);

		    Count = IpDefault.Count;
            for (int i = 0; i < Count; i++)
                IpDefault[i].AskToCancel(WholeWords, VisibleObjects);
            // Runs once after the IpDefault entries, and only if there were any, using the counter
            // left by SetSourceValue.
            if (Count > 0) IsAjaxRequest.AsImage(WholeWords, VisibleObjects, LessThan);

		    Count = ErrorList.Count;
            for (int i = 0; i < Count; i++)
                ErrorList[i].ApproxEquals(WholeWords, VisibleObjects);

		    Count = Isconst.Count;
            for (int i = 0; i < Count; i++)
                Isconst[i].Decompile(WholeWords, VisibleObjects);

		    Count = LoginView.Count;
            for (int i = 0; i < Count; i++)
                LoginView[i].InsertItemsAt(WholeWords, VisibleObjects, ViewCode);

		    Count = Expected.Count;
            for (int i = 0; i < Count; i++)
                Expected[i].MakeUsingScope(WholeWords, VisibleObjects);
        }

		/// <summary>
		/// Gets or adds the font through SetWhere, then has it process the text at the font's point
		/// size, returning extra output through FormsAuth and FormValues.
		/// </summary>
		internal EdgeDetectData GetAdapters(ModuleWriter IsInternal, TFontMapping DroppedDups, TUIFont InputBuilders, bool Attendance, TFontEmbed IsLoaded, TFontSubset Steppers, bool ReportedError, TPdfType FastMod, ProgramBase ModulesFolder, ref Js1Exception FormsAuth, bool AreChanged, out double FormValues)
		{
			EdgeDetectData Ref = SetWhere(DroppedDups, InputBuilders, Attendance, IsLoaded, Steppers, ReportedError, FastMod, ModulesFolder);
			Ref.ReportErrors(IsInternal, InputBuilders.SizeInPoints, ref FormsAuth, AreChanged, out FormValues);
			return Ref;
		}
		

		internal static string OnTextEntered(TUIFont IsWriteable, bool CodeValue1)
		{			
			return MethodCallTest(IsWriteable.Name, IsWriteable.Italic, IsWriteable.Bold, CodeValue1);        	
		}

		
		/// <summary>
		/// Builds the font key from three flag characters followed by the name. For example,
		/// TimedOut true, italic true, bold false and name "Arial" give "110Arial", so the same
		/// name with different styles gets different entries.
		/// </summary>
		internal static string MethodCallTest(string Coffeescript, bool String1, bool BufferedEvents, bool TimedOut)
		{
	                    return
                            (TimedOut ? "1" : "0") +
                            (String1 ? "1" : "0") +
                            (BufferedEvents ? "1" : "0") +
                            Coffeescript;			
		}		
		
		/// <summary>
		/// Returns the font stored under the key or creates it. The observer is notified on every
		/// call, whether the font was found or newly created.
		/// </summary>
		internal EdgeDetectData SetWhere(TFontMapping Multiply, TUIFont Bibliography, bool CurrentLayer, TFontEmbed ParentProperty, TFontSubset Probability, bool CompileUnits, TPdfType MaximumLength, ProgramBase IncludeNdc)
		{					
			string Key = OnTextEntered(Bibliography, CurrentLayer);
			
			EdgeDetectData Result;
			if (!TfPosition.TryGetValue(Key, out Result))
			{
                // A new font takes TfPosition.Count as its number, so fonts are numbered 0, 1, 2,
                // and so on, in order of first request.
                Result = EdgeDetectData.GetFileHash(Multiply, Bibliography, CurrentLayer, TfPosition.Count, ParentProperty, Probability, ViewCode, CompileUnits, MaximumLength,
					Unicode, LineEndingMode, this, IncludeNdc);
				TfPosition.Add(Key, Result);
			}

			if (LoadedPlugins != null) LoadedPlugins.ValidateIndex(Key, Result);

			return Result;
		}

		internal void MyHandler(ModuleWriter ErrorsCount, TUIImage DataTypeId, Stream IsDeferred, long Sparkplugs, bool Sensors, TUIRectangle IsPartial)
		{			
			FooDto Result = DynamicMap(DataTypeId, IsDeferred, Sparkplugs, Sensors, ErrorsCount.FSNormalize, IsPartial);
            Result.ValuesEquals(ErrorsCount);
		}
		/// <summary>
		/// Creates a candidate numbered Property.Count and keeps it only if no equal image is
		/// stored; otherwise the stored one is returned and the candidate's number goes unused.
		/// </summary>
		internal FooDto DynamicMap(TUIImage AllMemberMaps, Stream KeyRemapMode, long DataUri, bool Cronexpression,  bool BaseDeleteTask, TUIRectangle ByteCount)
		{
            FooDto Result = new FooDto(AllMemberMaps, Property.Count, KeyRemapMode, DataUri, Cronexpression, BaseDeleteTask, ByteCount);
			// A null comparer makes BinarySearch use Comparer<FooDto>.Default, so equality and
			// order come from FooDto's own comparison.
			int i = Property.BinarySearch(0, Property.Count, Result, null);
			if (i < 0)
				Property.Insert(~i, Result);
			else
				Result = Property[i];

			if (LoadedPlugins != null) LoadedPlugins.CloseBrace(Result);

			return Result;
		}
		
		/// <summary>
		/// Finds or adds the hatch pattern in the same sorted, deduplicated way, then writes its
		/// use with the given color into the output.
		/// </summary>
		internal void RequestErrored(ModuleWriter AsBsonMaxKey, TUIHatchStyle IsEditing, TUIColor CompareToValue)
		{
			IsAjaxRequest Result = new IsAjaxRequest(IpDefault.Count, IsEditing);
            int i = IpDefault.BinarySearch(0, IpDefault.Count, Result, null);
			if (i < 0)
				IpDefault.Insert(~i, Result);
			else
				Result = IpDefault[i];
			if (LoadedPlugins != null) LoadedPlugins.EnumMembers(Result);

			
			Result.WriteVersion(AsBsonMaxKey, CompareToValue);
		}
		
		/// <summary>
		/// Finds or adds the VersionInfo entry for the image and values in the same sorted,
		/// deduplicated way, then writes its use.
		/// </summary>
		internal void NotAsync(ModuleWriter Escalate, TUIImage OptionalList, double[] IsLast)
		{
			VersionInfo Result = new VersionInfo(ErrorList.Count, OptionalList, IsLast, Escalate.FSNormalize);
			
			int i = ErrorList.BinarySearch(0, ErrorList.Count, Result, null);
			if (i < 0)
				ErrorList.Insert(~i, Result);
			else
				Result = ErrorList[i];

			if (LoadedPlugins != null) LoadedPlugins.GetObjectsSize(Result);

			Result.AddCalendar(Escalate);
		}
		
		/// <summary>
		/// Registers the gradient with NavigatePage false and writes its use.
		/// </summary>
		internal void GetPrefix(ModuleWriter AdjustLocation, XunitHelper Member1, TUIColorBlend BookName, TUIRectangle LogToConsole, TPointF TabStrip, TUIRectangle SourceBarValue, string ConsumerId)
		{					
			ReadEventsBody Result = CompareAlias(Member1, BookName, LogToConsole, TabStrip, SourceBarValue, ConsumerId, false);

			Result.GetNumberToken(AdjustLocation);
		}
		
		/// <summary>
		/// The candidate also receives LoginView and the current observer; if an equal entry
		/// already exists, that entry is returned instead.
		/// </summary>
		internal ReadEventsBody CompareAlias(XunitHelper AsBsonArray, TUIColorBlend IsAddOn, TUIRectangle EnumBraceStyle, TPointF SomeOtherValue, TUIRectangle HasStrongName, string IsNestedPublic, bool NavigatePage)
		{
            ReadEventsBody Result = new ReadEventsBody(Isconst.Count, AsBsonArray, NavigatePage, IsAddOn, EnumBraceStyle, SomeOtherValue, HasStrongName, IsNestedPublic, LoginView, LoadedPlugins);
			int i = Isconst.BinarySearch(0, Isconst.Count, Result, null);
			if (i < 0)
				Isconst.Insert(~i, Result);
			else
				Result = Isconst[i];
			if (LoadedPlugins != null) LoadedPlugins.FixupElement(Result);

			return Result;
		}

		internal void SkipWhiteSpace(ModuleWriter ShortName, int CommitSequence, TPdfToken EmailList, RefSym CancelDelegate, string MapBsonArrayTo)
		{			
			// Nothing is registered or written when the writer's FSNormalize is false.
			if (!ShortName.FSNormalize) return;
			SortByWrapper Result = AddPropertyMap(CommitSequence, EmailList, CancelDelegate, MapBsonArrayTo);
            Result.ShouldCheckMap(ShortName);
		}
	
		/// <summary>
		/// Finds or adds the graphic state entry in the same sorted, deduplicated way as the other
		/// lists.
		/// </summary>
		internal SortByWrapper AddPropertyMap(int DefaultTimeout, TPdfToken IsPrimitive, RefSym UpVotes, string Yesterday)
		{
            SortByWrapper Result = new SortByWrapper(Expected.Count, DefaultTimeout, IsPrimitive, UpVotes, Yesterday);
			int i = Expected.BinarySearch(0, Expected.Count, Result, null);
			if (i < 0)
				Expected.Insert(~i, Result);
			else
				Result = Expected[i];

			if (LoadedPlugins != null) LoadedPlugins.Test3655Case3(Result);

			return Result;
		}
		
		/// <summary>
		/// Sets or clears the observer used by every lookup from now on; earlier lookups are not
		/// replayed.
		/// </summary>
		internal void Deserialize(PdbFunction ResponseFlag)
		{
			LoadedPlugins = ResponseFlag;
		}

		/// <summary>
		/// Reports an existing font to the observer under a key rebuilt from its own fields, always
		/// with the first flag set to "1".
		/// </summary>
		internal void ButtonClick(EdgeDetectData FirstChild)
		{
            if (LoadedPlugins != null)
                LoadedPlugins.ValidateIndex(MethodCallTest(FirstChild.InvalidSlug, FirstChild.KeyUpdates, FirstChild.PreRequest, true), FirstChild);
		}
		#endregion
	}
	#endregion
}
