/*
 * Keeps one registry per document of the resources that page content uses (fonts, images, several
 * pattern-like lists and PageWrite entries) and writes them out in two stages. Registration
 * methods add an item only if an equal one isn't already present and then return it: fonts are
 * keyed by a flag-and-name string in AwaitData, the other kinds sit in lists kept sorted for
 * binary search. ReadNonFlushed writes the per-kind name sections that refer to the registered
 * items, and ErrorsEnvelope later writes each item's own body. An optional JsonSerializer set
 * through BaseInvocation is told about every item that is found or registered.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    internal class InNamespaceFn
    {
		
        /// <summary>
        /// Fonts keyed by the string from StartNewNode; also carries the RUNNING list that fixes
        /// the order in which fonts are written.
        /// </summary>
        private BaseDto AwaitData;
        private AssignableExpr TextView;

        //Optional metadata
		private List<TPdfImage> OpenSetType;
		private List<Cursor> ClassSym;
		private List<TabTextElement> TheContentType;
		//End Optional metadata

		//Resources
        private List<QValueList> DataFromFake2;
		/// <summary>
		/// Not written by ReadNonFlushed; each QValueList gets this list in its constructor, and
		/// ErrorsEnvelope writes its entries.
		/// </summary>
		private List<TintFunction> OneWayToSource;

        private List<PageWrite> Chosen;

		/// <summary>
		/// Value passed into and returned from Cursor.AbstractMethod during the name pass, and
		/// handed to Cursor.AddOutput during the body pass, so it carries state between the two
		/// passes.
		/// </summary>
		internal int AppSettings;
		//End Resources

        private AboutPage SetField;

        private bool FakePublisher;

		private string[] LayoutWidth;
		
		private JsonSerializer VECTOR;

        internal InNamespaceFn(string ModeKind, bool JsonEncode, AboutPage ServiceName)
        {
            AwaitData = new BaseDto();
            TextView = new AssignableExpr();

            OpenSetType = new List<TPdfImage>();
            ClassSym = new List<Cursor>();
            TheContentType = new List<TabTextElement>();

            DataFromFake2 = new List<QValueList>();
			OneWayToSource = new List<TintFunction>();

			Chosen = new List<PageWrite>();

            FakePublisher = JsonEncode;
            SetField = ServiceName;

			// A null ModeKind leaves LayoutWidth null, which makes OnRowChanged return null for
			// every index.
			if (ModeKind != null) LayoutWidth = ModeKind.Split(';');
        }

        /// <summary>
        /// Picks entry WhenEmpty of the ';'-separated list, e.g. "A;B" with index 1 gives "B",
        /// builds a size-10 font from it and registers it with fixed options; the temporary font is
        /// disposed once registration returns.
        /// </summary>
        public ExpandoAddress OnRowChanged(int WhenEmpty, FlexCel.Core.TUIFontStyle PropertyMap, bool Assistant)
        {
            if (LayoutWidth == null || LayoutWidth.Length <= WhenEmpty) return null;
			using (FlexCel.Core.TUIFont NewFont = FlexCel.Core.TUIFont.Create(LayoutWidth[WhenEmpty], 10, PropertyMap))
            {
                return CheckDisposed(TFontMapping.DontReplaceFonts, NewFont, true, TFontEmbed.Embed, TFontSubset.Subset, Assistant, TPdfType.Standard, ParentDto.BuildUri());
            }
        }

        internal void ReadNonFlushed(NullResolver Str, V1Loader TmpAPI, bool UnderlyingList)
        {
			// With UnderlyingList set, the four sections are wrapped in one extra
			// PostFile/CreateMatch pair.
			if (UnderlyingList) PropertyNode.PostFile(Str);

            ValuesEquals(Str, TmpAPI, AwaitData);
            FindIdMember(Str, TmpAPI, OpenSetType);
			// AppSettings goes by ref so the value AddGlobalValue gets back is kept for
			// ErrorsEnvelope.
			AddGlobalValue(Str, TmpAPI, ClassSym, TheContentType, DataFromFake2, ref AppSettings);
            TestHexData(Str, TmpAPI, Chosen);

			if (UnderlyingList) PropertyNode.CreateMatch(Str);
        }

        internal static void ValuesEquals(NullResolver Str, V1Loader Rs, BaseDto OAuthVersion)
        {
            int Count = OAuthVersion.Count;
            // A document with no fonts writes nothing at all, not even an empty FontName section.
            if (Count <= 0) return;

            TextAnchor.Annotation(Str, ManualQueue.MapField(TPdfToken.FontName));
            PropertyNode.PostFile(Str);

            OAuthVersion.AddNewLayer(); 
			// RUNNING is filled with every key and sorted, so fonts are written in sorted key
			// order and not in dictionary order; ErrorsEnvelope walks the same list.
			foreach (string s in OAuthVersion.Keys) OAuthVersion.RUNNING.Add(s);
			OAuthVersion.RUNNING.Sort();

			foreach (string k in OAuthVersion.RUNNING)
			{
				ExpandoAddress Res = OAuthVersion[k];
				// Only fonts whose IgnoreReturn is set are written; the others stay registered but
				// are left out.
				if (Res.IgnoreReturn) Res.AsDictionary(Str, Rs);
			}

            PropertyNode.CreateMatch(Str);
        }

        internal static void FindIdMember(NullResolver Str, V1Loader Rs, List<TPdfImage> EventEntryHTML)
        {
            int Count = EventEntryHTML.Count;
            if (Count <= 0) return;

            TextAnchor.Annotation(Str, ManualQueue.MapField(TPdfToken.XObjectName));
            PropertyNode.PostFile(Str);

            for (int i = 0; i < Count; i++) EventEntryHTML[i].GetWorkItem(Str, Rs);
            
            PropertyNode.CreateMatch(Str);
        }

		internal static void AddGlobalValue(NullResolver Str, V1Loader Rs, List<Cursor> Tooltip, List<TabTextElement> Clustered, List<QValueList> Clients, ref int ExecutingJobs)
        {
			int CountStrokes = Tooltip.Count;
			int Count = Clustered.Count;
			int WindowsToInit = Clients.Count;
			// One shared section holds all three lists, so it is skipped only when all are empty:
			// counts 0, 2 and 0 still write the section with two entries.
			if (CountStrokes + WindowsToInit + Count <= 0) return;

			TextAnchor.Annotation(Str, ManualQueue.MapField(TPdfToken.PatternName));
            PropertyNode.PostFile(Str);

			for (int i = 0; i < CountStrokes; i++) Tooltip[i].EmitSetResult(Str, Rs);
            for (int i = 0; i < Count; i++) Clustered[i].EmitSetResult(Str, Rs);
            for (int i = 0; i < WindowsToInit; i++) Clients[i].EmitSetResult(Str, Rs);

            PropertyNode.CreateMatch(Str);
			// The ColorSpaceName section depends only on the Cursor list; with counts 0, 2, 0 it
			// is skipped.
			if (CountStrokes <= 0) return;

			TextAnchor.Annotation(Str, ManualQueue.MapField(TPdfToken.ColorSpaceName));
			PropertyNode.PostFile(Str);
			ExecutingJobs = Cursor.AbstractMethod(Str, Rs, ExecutingJobs);
			PropertyNode.CreateMatch(Str);
        }

        internal static void TestHexData(NullResolver Str, V1Loader Rs, List<PageWrite> StartKey)
        {
            int Count = StartKey.Count;
            if (Count <= 0) return;

            TextAnchor.Annotation(Str, ManualQueue.MapField(TPdfToken.ExtGStateName));
            PropertyNode.PostFile(Str);

            for (int i = 0; i < Count; i++) StartKey[i].TestAsInt64(Str, Rs);
            
            PropertyNode.CreateMatch(Str);
        }

        internal void ErrorsEnvelope(NullResolver Str, V1Loader Rs)
        {
            if (AwaitData.Count > 0)
            {
                // Walks the RUNNING list that ValuesEquals filled, applying the same IgnoreReturn
                // filter, between Lookup and ScrollToEnd.
                Str.Lookup(Rs);
				foreach (string s in AwaitData.RUNNING)
				{
					ExpandoAddress Res = AwaitData[s];
                    if (Res.IgnoreReturn) Res.Wildcards(Str, Rs);
                }
                Str.ScrollToEnd(Rs);

            }

            int Count = OpenSetType.Count;
            for (int i = 0; i < Count; i++)
            {
                OpenSetType[i].AcquireContext(Str, Rs);
            }

            Count = ClassSym.Count;
            for (int i = 0; i < Count; i++)
            {
                ClassSym[i].Intern(Str, Rs);
            }
			// AddOutput runs only when at least one Cursor exists, which matches the
			// ColorSpaceName section written in AddGlobalValue.
			if (Count > 0) Cursor.AddOutput(Str, Rs, AppSettings);

			Count = TheContentType.Count;
			for (int i = 0; i < Count; i++)
			{
				TheContentType[i].ReassignValue(Str, Rs);
			}

			Count = DataFromFake2.Count;
            for (int i = 0; i < Count; i++)
            {
                DataFromFake2[i].CreateTypeMap(Str, Rs);
            }

			Count = OneWayToSource.Count;
			for (int i = 0; i < Count; i++)
			{
				OneWayToSource[i].MatchMembers(Str, Rs, FakePublisher);
			}

            Count = Chosen.Count;
            for (int i = 0; i < Count; i++)
            {
                Chosen[i].SetScriptState(Str, Rs);
            }
        }

        internal ExpandoAddress GetGridFS(NullResolver JoinVariable, TFontMapping TokenGenerator, FlexCel.Core.TUIFont NewScreenshot, string ParsedFile, TFontEmbed EndTimeUtc, TFontSubset InternalId, bool OrderOfLoading, TPdfType ContextFactory, ParentDto IsClass, ref string DebugMode)
        {
			// Registering first means a font that was already used gets GetReference and
			// ResolveFile called again on the existing instance.
			ExpandoAddress Res = EnterStopping(TokenGenerator, NewScreenshot, ParsedFile, EndTimeUtc, InternalId, OrderOfLoading, ContextFactory, IsClass);

			Res.GetReference(ParsedFile);
			Res.ResolveFile(JoinVariable, NewScreenshot.SizeInPoints, ref DebugMode);

            return Res;
        }

        internal static string StartNewNode(FlexCel.Core.TUIFont NumberOfHits, bool EncodedMacKey)
        {
			return NameParameter(NumberOfHits.Name, NumberOfHits.Italic, NumberOfHits.Bold, EncodedMacKey);
        }

		internal static string NameParameter(string MetaReadRole, bool ModifierToken, bool NewListName, bool WorkersHandler)
		{
			// The key is three flag digits followed by the name: name "Arial", italic, not bold,
			// with the last flag set gives "110Arial".
			string BinaryVersion = (WorkersHandler) ? "1" : "0";
			string GetInFile = ModifierToken ? "1" : "0";
			string GetInfo = NewListName ? "1" : "0";
			return BinaryVersion + GetInFile + GetInfo + MetaReadRole;
		}

        internal ExpandoAddress EnterStopping(TFontMapping ArrayProperty, FlexCel.Core.TUIFont BigInteger, string ConnectFailure, TFontEmbed IsHealthy, TFontSubset CaseLabels, bool KeyNonceStore, TPdfType ValueToCompare, ParentDto MainModule)
        {
            // The third key flag is worked out from the text by BsonUndefined.LoadFileData, so the
            // same font can get different keys for different text.
            bool KeepProps = FlexCel.Core.BsonUndefined.LoadFileData(ConnectFailure);
            return CheckDisposed(ArrayProperty, BigInteger, KeepProps, IsHealthy, CaseLabels, KeyNonceStore, ValueToCompare, MainModule);
        }

        internal ExpandoAddress CheckDisposed(TFontMapping SomeOtherParam, FlexCel.Core.TUIFont EmitEnabled, bool OtherGuid, TFontEmbed RootElement, TFontSubset IntoKeyword, bool IsFull, TPdfType BaseDirectory, ParentDto ProgressDialog)
        {  
			string Id = StartNewNode(EmitEnabled, OtherGuid);
            ExpandoAddress Res;
			// A new font gets AwaitData.Count as its number, so fonts are numbered 0, 1, 2 in the
			// order they are first seen; a repeated key reuses the existing entry.
			if (AwaitData.ContainsKey(Id))
                Res = AwaitData[Id];
            else
			{
                Res = ExpandoAddress.EnumEventProps(SomeOtherParam, EmitEnabled, OtherGuid, AwaitData.Count, RootElement, IntoKeyword, FakePublisher, IsFull, BaseDirectory, SetField, TextView, this, ProgressDialog);
				AwaitData.Add(Id, Res);
			}


            // The serializer is told about reused fonts as well as new ones.
            if (VECTOR != null)
			{
            	VECTOR.OtherFlags(Id, Res);
			}
			return Res;
        }

		internal void GetEncodedPath(NullResolver ResolutionUsec, FlexCel.Core.TUIImage IsInDesignTime, System.IO.Stream ReturnToken, long IdentityInsert, bool Length, FlexCel.Core.TUIRectangle GreaterThan)
		{
			TPdfImage Res = GetJoinClauses(IsInDesignTime, ReturnToken, IdentityInsert, Length, ResolutionUsec.StepRanges, GreaterThan);

			Res.CompleteNonRaw(ResolutionUsec);
		}

		internal TPdfImage GetJoinClauses(FlexCel.Core.TUIImage MainWindowBusy, System.IO.Stream Responses, long Streamable, bool InitCount, bool OldReference, FlexCel.Core.TUIRectangle ArrayLength)
		{
			// The candidate takes the current Count as its number; if BinarySearch finds an equal
			// item, that item is returned and the number is not used up, so numbers stay distinct
			// but list order is sort order, not number order.
			TPdfImage Pt = new TPdfImage(MainWindowBusy, OpenSetType.Count, Responses, Streamable, InitCount, OldReference, ArrayLength);
			// A null comparer makes BinarySearch use the default comparer, so TPdfImage's
			// comparison decides which images count as duplicates.
			int Index = OpenSetType.BinarySearch(0, OpenSetType.Count, Pt, null);
			if (Index < 0)
			{
				// The complement of a negative BinarySearch result is the insertion point, so
				// inserting there keeps the list sorted for the next search.
				OpenSetType.Insert(~Index, Pt);
			}
			else
				Pt = OpenSetType[Index];

			if (VECTOR != null)
			{
				VECTOR.HasAlias(Pt);
			}
			return Pt;
		}
		internal void TestPassword(NullResolver DBPassword, FlexCel.Core.TUIHatchStyle IgnoredIfNull, FlexCel.Core.TUIColor Postcode)
		{
			Cursor Pt = new Cursor(ClassSym.Count, IgnoredIfNull);
			int Index = ClassSym.BinarySearch(0, ClassSym.Count, Pt, null);
			if (Index < 0)
			{
				ClassSym.Insert(~Index, Pt);
			}
			else
				Pt = ClassSym[Index];

			if (VECTOR != null)
			{
				VECTOR.DoInvoke(Pt);
			}
			// The color is applied through DeserializeId on whichever Cursor is returned, new or
			// reused, so it is not part of the duplicate check.
			Pt.DeserializeId(DBPassword, Postcode);
		}
		internal void NullSafeTrim(NullResolver RouteResolver, FlexCel.Core.TUIImage IsPolymorphic, double[] RequestGender)
		{
			// The StepRanges flag of the writer is part of the element, so the same image and
			// matrix under different flags count as different entries.
			TabTextElement Pt = new TabTextElement(TheContentType.Count, IsPolymorphic, RequestGender, RouteResolver.StepRanges);
			int Index = TheContentType.BinarySearch(0, TheContentType.Count, Pt, null);
			if (Index < 0)
			{
				TheContentType.Insert(~Index, Pt);
			}
			else
				Pt = TheContentType[Index];

			if (VECTOR != null)
			{
				VECTOR.GetFileNameFor(Pt);
			}
			Pt.Detect(RouteResolver);
		}
		internal void OnProcessExit(NullResolver IsDestructor, GradientType StreamRevision, FlexCel.Core.TUIColorBlend MoreBlarg, FlexCel.Core.TUIRectangle ImageUrl, FlexCel.Core.TPointF SomeSource, FlexCel.Core.TUIRectangle IDontWork, string Callstack)
		{
			QValueList Res = GetDataForSlot(StreamRevision, MoreBlarg, ImageUrl, SomeSource, IDontWork, Callstack);
			Res.TestDistinctE(IsDestructor);
		}
		internal QValueList GetDataForSlot(GradientType Cronexpression, FlexCel.Core.TUIColorBlend DebuggeeState, FlexCel.Core.TUIRectangle ColorOutHigh, FlexCel.Core.TPointF Warnings, FlexCel.Core.TUIRectangle CorAppDomain, string OutputCount)
		{
			// Each gradient gets the shared OneWayToSource list and the current serializer at
			// construction.
			QValueList Pt = new QValueList(DataFromFake2.Count, Cronexpression, DebuggeeState, ColorOutHigh, Warnings, CorAppDomain, OutputCount, OneWayToSource, VECTOR);
			int Index = DataFromFake2.BinarySearch(0, DataFromFake2.Count, Pt, null);
			if (Index < 0)
			{
				DataFromFake2.Insert(~Index, Pt);
			}
			else
				Pt = DataFromFake2[Index];

			if (VECTOR != null)
			{
				VECTOR.GetSummary(Pt);
			}
			return Pt;
		}
		internal  void TryMasterJoin(NullResolver ReqTimedOut, int AcceptUrl, TPdfToken Asserts, TabStrip NumberToTake, string Channels)
		{
			// When StepRanges is false, nothing is registered and nothing is written.
			if (!ReqTimedOut.StepRanges) return;
			PageWrite Data = TestNotSize(AcceptUrl, Asserts, NumberToTake, Channels);

			Data.InvokeObject(ReqTimedOut);
		}
		internal PageWrite TestNotSize(int RequestUri, TPdfToken ExecutingQuery, TabStrip FirstRecord, string IsDocumentType)
		{
			PageWrite Pt = new PageWrite(Chosen.Count, RequestUri, ExecutingQuery, FirstRecord, IsDocumentType);
			int Index = Chosen.BinarySearch(0, Chosen.Count, Pt, null);
			if (Index < 0)
			{
				Chosen.Insert(~Index, Pt);
			}
			else
				Pt = Chosen[Index];

			if (VECTOR != null)
			{
                VECTOR.CreateForTest(Pt);
			}
			return Pt;
		}
		internal void BaseInvocation(JsonSerializer Unacknowledged)
		{
			// Items are reported only by calls made after this; earlier registrations are not
			// replayed.
			VECTOR = Unacknowledged;
		}
		internal void GetCursorPos(ExpandoAddress UrlCategory)
		{
			// Rebuilds the font key with the first flag fixed to true and reports it without
			// registering anything.
			string Id = NameParameter(UrlCategory.AboutMe, UrlCategory.SelectionPath, UrlCategory.BottomFrames, true);
			if (VECTOR != null)
			{
				VECTOR.OtherFlags(Id, UrlCategory);
			}
		}
	}
}
