/*
 * Collects the resources that PDF output uses and writes each distinct one once. These are fonts,
 * image XObjects, hatch, image and gradient fills, form entries and extended graphics states. Each
 * registration method builds a candidate and looks it up: fonts by string key, the rest by binary
 * search in a sorted list. An equal existing entry is reused, and the optional Redirect set by
 * ToStringAux is told about every result. WriteEndArray writes the named blocks that refer to the
 * entries, and Construct writes the entries themselves. Construct depends on the sorted font list
 * and the NoRequest value that WriteEndArray leaves behind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;
using FlexCel.Pdf.FontTables;

using FlexCel.Render;

namespace FlexCel.Pdf
{
    internal class FloatAuto
    {
        /// <summary>
        /// Fonts keyed by the string from TryInsertData; its UserCallback list holds the keys in
        /// sorted order once TestObjectId has run.
        /// </summary>
        readonly StructData SystemFilename = new StructData();
        /// <summary>
        /// Shared by every font this instance creates in EmitNull.
        /// </summary>
        readonly ASomethingDoer Identifier = new ASomethingDoer();
        /// <summary>
        /// Each list below is kept sorted by its element type's default comparison so BinarySearch
        /// can find equal entries; list positions therefore differ from the sequence numbers
        /// entries were created with.
        /// </summary>
        List<TransformData> Watchers = new List<TransformData>();
        List<UpdateHelper> GenericMi = new List<UpdateHelper>();
        List<JsonTextWriter> ReturnVariable = new List<JsonTextWriter>();
        List<MetadataType> Parents = new List<MetadataType>();
        /// <summary>
        /// Never filled here: the list is handed to every new MetadataType in IsSingular and
        /// written only by Construct.
        /// </summary>
        List<WindowCommands> NormalPosition = new List<WindowCommands>();
        List<NodeEvent> DocumentStart = new List<NodeEvent>();
        /// <summary>
        /// Set by RebuildCache from UpdateHelper.CreateContract and passed to
        /// UpdateHelper.GetMetaObject in Construct.
        /// </summary>
        internal int NoRequest = 0;
        

        private readonly Reporting SZARRAY;
        /// <summary>
        /// Handed to every new font and to each form entry in Construct.
        /// </summary>
        private readonly bool Painting;

        /// <summary>
        /// Fallback font names from the semicolon-separated constructor argument, or null when that
        /// argument was null.
        /// </summary>
        private readonly string[] Identification;
        /// <summary>
        /// Optional listener told about registered resources; when null, nobody is told.
        /// </summary>
        private Redirect Nextpage;
        


        internal FloatAuto(string Stylesheet, bool Encodings, Reporting CaseSensitive)
        {
            this.Painting = Encodings;
            SZARRAY = CaseSensitive;
            // Example: "Arial;Tahoma" gives names at index 0 and 1; a null string leaves
            // Identification null, so CanConvertFrom returns null for every index.
            if (Stylesheet != null) Identification = Stylesheet.Split(';');
        }

        /// <summary>
        /// Registers the fallback name at position IsMapReduce as a 10-point, embedded, subset font
        /// in the given style, or returns null when the list has no such position.
        /// </summary>
        public OpType CanConvertFrom(int IsMapReduce, TUIFontStyle SubSource, bool AccessorRemove)
        {
            if (Identification == null || Identification.Length <= IsMapReduce) return null;
            using (TUIFont f = TUIFont.Create(Identification[IsMapReduce], 10, SubSource))
            {
                return EmitNull(TFontMapping.DontReplaceFonts, f, true, TFontEmbed.Embed, TFontSubset.Subset, AccessorRemove, TPdfType.Standard, OpenIdElement.GetTop());
            }
        }

        /// <summary>
        /// Writes name blocks for fonts, XObjects, fills (with their colour space) and graphics
        /// states, skipping each empty block; when ReturnLabel is true the output is wrapped in an
        /// outer ReadInt64/AddWorkspace pair. Form entries in NormalPosition get no block here.
        /// </summary>
        internal void WriteEndArray(SimpleSource FullLength, LineCurveTool FirstRun, bool ReturnLabel)
        {
            if (ReturnLabel) RecordedEvent.ReadInt64(FullLength);

            TestObjectId(FullLength, FirstRun, SystemFilename);
            RotateImage180(FullLength, FirstRun, Watchers);
            // NoRequest goes by reference so the value CreateContract returns is kept for
            // Construct.
            RebuildCache(FullLength, FirstRun, GenericMi, ReturnVariable, Parents, ref NoRequest);
            SetModifiers(FullLength, FirstRun, DocumentStart);

            if (ReturnLabel) RecordedEvent.AddWorkspace(FullLength);
        }

        /// <summary>
        /// Writes the FontName token and one entry per font with Deflate set, in sorted key order,
        /// leaving the sorted keys in UserCallback so Construct embeds fonts in the same order.
        /// </summary>
        internal static void TestObjectId(SimpleSource HttpGone, LineCurveTool TypeConverters, StructData OpenFailed)
        {
            if (OpenFailed.Count <= 0) return;

            ProfileFields.GetLogoutUrl(HttpGone, ThingService.ScrollToLine(TPdfToken.FontName));
            RecordedEvent.ReadInt64(HttpGone);

            OpenFailed.AdjustUrlPath();  //Fonts need to be added in the same order the names were used, but names need to be added sorted.
            foreach (string k in OpenFailed.Keys)
            {
                OpenFailed.UserCallback.Add(k);
            }
            // Keys start with three flag digits, so "000Arial" sorts before "010Arial", which
            // sorts before "100Arial".
            OpenFailed.UserCallback.Sort();

            foreach (string k in OpenFailed.UserCallback)
            {
                OpType x = OpenFailed[k];
                if (x.Deflate) x.TestEnumValues(HttpGone, TypeConverters);
            }

            RecordedEvent.AddWorkspace(HttpGone);

        }

        /// <summary>
        /// Writes the XObjectName token and one entry per image in sorted list order; nothing at
        /// all when the list is empty.
        /// </summary>
        internal static void RotateImage180(SimpleSource Member3, LineCurveTool InPath, List<TransformData> FieldMap)
        {
            int l = FieldMap.Count;
            if (l <= 0) return;


            ProfileFields.GetLogoutUrl(Member3, ThingService.ScrollToLine(TPdfToken.XObjectName));
            RecordedEvent.ReadInt64(Member3);
            for (int j =0; j < l; j++)
            {
                FieldMap[j].AddCompileUnit(Member3, InPath);
            }
            RecordedEvent.AddWorkspace(Member3);
        }

        /// <summary>
        /// Writes hatch, image and gradient entries together in one PatternName block, then a
        /// ColorSpaceName block only when a hatch entry exists. Example: 0 hatches, 2 images and 1
        /// gradient give a three-entry pattern block, no colour-space block, and IsUnrealized
        /// unchanged.
        /// </summary>
        internal static void RebuildCache(SimpleSource IsDistinct, LineCurveTool AllAfter, List<UpdateHelper> FooterView, List<JsonTextWriter> CharValue, List<MetadataType> IsUnpausing, ref int IsUnrealized)
        {
            int m = FooterView.Count;
            int n = CharValue.Count;
            int o = IsUnpausing.Count;

            if (m + o + n <= 0) return;
            ProfileFields.GetLogoutUrl(IsDistinct, ThingService.ScrollToLine(TPdfToken.PatternName));
            RecordedEvent.ReadInt64(IsDistinct);
            for (int i = 0; i < m; i++)
            {
                FooterView[i].GetRegisterSet(IsDistinct, AllAfter);
            }
            for (int i = 0; i < n; i++)
            {
                CharValue[i].GetRegisterSet(IsDistinct, AllAfter);
            }
            for (int i = 0; i < o; i++)
            {
                IsUnpausing[i].GetRegisterSet(IsDistinct, AllAfter);
            }
            RecordedEvent.AddWorkspace(IsDistinct);


            if (m <= 0) return;
            ProfileFields.GetLogoutUrl(IsDistinct, ThingService.ScrollToLine(TPdfToken.ColorSpaceName));
            RecordedEvent.ReadInt64(IsDistinct);
            IsUnrealized = UpdateHelper.CreateContract(IsDistinct, AllAfter, IsUnrealized);
            RecordedEvent.AddWorkspace(IsDistinct);
        }

        /// <summary>
        /// Writes the ExtGStateName token and one entry per graphics state, or nothing when there
        /// are none.
        /// </summary>
        internal static void SetModifiers(SimpleSource CompleteCalled, LineCurveTool CanDragDrop, List<NodeEvent> DaysOfWeek)
        {
            int l = DaysOfWeek.Count;
            if (l <= 0) return;
            ProfileFields.GetLogoutUrl(CompleteCalled, ThingService.ScrollToLine(TPdfToken.ExtGStateName));
            RecordedEvent.ReadInt64(CompleteCalled);
            for (int j = 0; j < l; j++)
            {
                DaysOfWeek[j].CreateCommand(CompleteCalled, CanDragDrop);
            }
            RecordedEvent.AddWorkspace(CompleteCalled);
        }

        /// <summary>
        /// Fonts are written in UserCallback order, so only fonts listed there by TestObjectId are
        /// written, and only those with Deflate set. The ProcessItems/LockingTest pair brackets
        /// just the font step and is skipped when there are no fonts.
        /// </summary>
        internal void Construct(SimpleSource ToPath, LineCurveTool StartTime)
        {
            //Order is important here.
            //Embed fonts.
            if (SystemFilename.Count > 0)
            {
                ToPath.ProcessItems(StartTime);
                foreach (string k in SystemFilename.UserCallback)
                {
                    OpType x = SystemFilename[k];
                    if (x.Deflate) x.Process32First(ToPath, StartTime);
                }
                ToPath.LockingTest(StartTime);
            }

            //XObjects
            int n = Watchers.Count;
            for (int i = 0; i < n; i++)
            {
                Watchers[i].PutUser(ToPath, StartTime);
            }

            //Patterns
            n = GenericMi.Count;
            for (int i = 0; i < n; i++)
            {
                GenericMi[i].SafeGetData(ToPath, StartTime);
            }
            // Runs once after all hatch entries, using the counter RebuildCache stored in
            // NoRequest.
            if (n > 0) UpdateHelper.GetMetaObject(ToPath, StartTime, NoRequest);

            //Shadings
            n = ReturnVariable.Count;
            for (int i = 0; i < n; i++)
            {
                ReturnVariable[i].ReadAsDateTime(ToPath, StartTime);
            }

            //ColorSpace
            n = Parents.Count;
            for (int i = 0; i < n; i++)
            {
                Parents[i].GetSchemaTable(ToPath, StartTime);
            }

            //Form XObjects.
            n = NormalPosition.Count;
            for (int i = 0; i < n; i++)
            {
                // Painting is the flag given to the constructor.
                NormalPosition[i].MoveCaretDown1(ToPath, StartTime, Painting);
            }

            //ExtGState
            n = DocumentStart.Count;
            for (int i = 0; i < n; i++)
            {
                DocumentStart[i].GetItem(ToPath, StartTime);
            }
        }

        /// <summary>
        /// Registers the font as EmitNull does, then has the entry write its name with Combiner's
        /// point size through ToName, which may change Negate.
        /// </summary>
        internal OpType BeforeRollback(SimpleSource Stacktrace, TFontMapping PreProperty, TUIFont Combiner, bool InterestedIn, TFontEmbed PreferTable, TFontSubset ViewName, bool UseRegexText, TPdfType PropertyA, OpenIdElement Contact, ref string Negate)
        {
            OpType x = EmitNull(PreProperty, Combiner, InterestedIn, PreferTable, ViewName, UseRegexText, PropertyA, Contact);
            x.ToName(Stacktrace, Combiner.SizeInPoints, ref Negate);
            return x;
        }

        internal static string WriteMetadata(TUIFont TypeFormat, bool NameSuffix)
        {
            // Key for a font: its name, its italic and bold flags, and NameSuffix; see
            // TryInsertData for the layout.
            return TryInsertData(TypeFormat.Name, TypeFormat.Italic, TypeFormat.Bold, NameSuffix);
        }

        /// <summary>
        /// Prefixes the name with three digits in the order ContinueToken, FieldDirection,
        /// IsPrimitive. Example: ("Arial", true, false, true) gives "1"+"1"+"0"+"Arial" =
        /// "110Arial", so one family in different styles or flags gets separate keys.
        /// </summary>
        internal static string TryInsertData(string XmlSerializer, bool FieldDirection, bool IsPrimitive, bool ContinueToken)
        {
            string l = ContinueToken ? "1" : "0";
            string i = FieldDirection ? "1" : "0";
            string b = IsPrimitive ? "1" : "0";
            return l + i + b + XmlSerializer;
        }

        /// <summary>
        /// Returns the font for this key, creating it on first use with the current font count as
        /// its sequence number (first 0, then 1, ...). Later calls with an equal key return that
        /// object even if other arguments differ. The listener is told on hits and misses alike.
        /// </summary>
        internal OpType EmitNull(TFontMapping IsCount, TUIFont AgeSpecified, bool WriteCallCount, TFontEmbed PassedModules, TFontSubset IsOneInteger, bool MaxLength, TPdfType ServiceType, OpenIdElement ArgumentCount)
        {
            string k = WriteMetadata(AgeSpecified, WriteCallCount);
            OpType f;
            if (!SystemFilename.TryGetValue(k, out f))
            {
                f = OpType.DeleteNode(IsCount, AgeSpecified, WriteCallCount, SystemFilename.Count, PassedModules, IsOneInteger, Painting, MaxLength, ServiceType, SZARRAY, Identifier, this, ArgumentCount);

                SystemFilename.Add(k, f);
            }

            if (Nextpage != null) Nextpage.AvailableSeats(k, f);

            return f;
        }

        /// <summary>
        /// Registers the image and writes its use to Birthday; Birthday.BehaviorTypes is passed as
        /// the AnyChar argument.
        /// </summary>
        internal void UpdateIndices(SimpleSource Birthday, TUIImage MyName, Stream OpenDocuments, long Numeric, bool Object2, TUIRectangle GuidValue)
        {
            GetPart(MyName, OpenDocuments, Numeric, Object2, Birthday.BehaviorTypes, GuidValue).ToSubdomain(Birthday);
        }


        /// <summary>
        /// A new image is inserted at ~k, the position BinarySearch encodes in a negative result,
        /// so the list stays sorted. Example: with 2 entries the candidate is numbered 2, and a
        /// result of -2 inserts it at position 1. On a match the candidate is dropped and its
        /// number goes unused.
        /// </summary>
        internal TransformData GetPart(TUIImage EndCharacters, Stream ListItemText, long BeginCount, bool AllowEmpty, bool AnyChar, TUIRectangle Entries)
        {
            TransformData y = new TransformData(EndCharacters, Watchers.Count, ListItemText, BeginCount, AllowEmpty, AnyChar, Entries);
            int k = Watchers.BinarySearch(0, Watchers.Count, y, null);
            if (k < 0)
            {
                Watchers.Insert(~k, y);
            }
            else
            {
                y = Watchers[k];
            }
            if (Nextpage != null) Nextpage.ReadAllForward(y);
            return y;
        }

        /// <summary>
        /// Finds or adds the hatch entry as GetPart does, then writes its use with AccountKey as
        /// the colour; the colour is not part of the lookup.
        /// </summary>
        internal void GetChild(SimpleSource PreComments, TUIHatchStyle TraceEventType, TUIColor AccountKey)
        {
            UpdateHelper e = new UpdateHelper(GenericMi.Count, TraceEventType);
            int l = GenericMi.BinarySearch(0, GenericMi.Count, e, null);
            if (l < 0)
            {
                GenericMi.Insert(~l, e);
            }
            else
            {
                e = GenericMi[l];
            }
            if (Nextpage != null) Nextpage.DelayedRaise(e);

            e.NameStartsWith(PreComments, AccountKey);

        }

        /// <summary>
        /// Finds or adds an image fill built from the image, the double array and
        /// Facility.BehaviorTypes, then writes its use to Facility.
        /// </summary>
        internal void RunInThread(SimpleSource Facility, TUIImage Hierarchical, double[] CurrentPolicy)
        {
            JsonTextWriter r = new JsonTextWriter(ReturnVariable.Count, Hierarchical, CurrentPolicy, Facility.BehaviorTypes);
            int o = ReturnVariable.BinarySearch(0, ReturnVariable.Count, r, null);
            if (o < 0)
            {
                ReturnVariable.Insert(~o, r);
            }
            else
            {
                r = ReturnVariable[o];
            }
            if (Nextpage != null) Nextpage.TestRoundTrip(r);
            r.CreateMenu(Facility);
        }

        /// <summary>
        /// Registers a gradient fill with the last IsSingular flag false and writes its use to
        /// FavIcon.
        /// </summary>
        internal void NoLevelsTest(SimpleSource FavIcon, ArraySpecifier NextInChain, TUIColorBlend BooleanValue, TUIRectangle Histogram, TPointF IsImport, TUIRectangle PostComments, string SomeString)
        {
            IsSingular(NextInChain, BooleanValue, Histogram, IsImport, PostComments, SomeString, false).MsgtryRef(FavIcon);
        }

        /// <summary>
        /// Same find-or-insert as GetPart for gradient fills; each new candidate also receives the
        /// shared NormalPosition list and the current listener.
        /// </summary>
        internal MetadataType IsSingular(ArraySpecifier HttpPort, TUIColorBlend TypeSystem, TUIRectangle WholeWords, TPointF RefireCount, TUIRectangle ViewportHeight, string TypExpression, bool EmailValidator)
        {
            MetadataType y = new MetadataType(Parents.Count, HttpPort, EmailValidator, TypeSystem, WholeWords, RefireCount, ViewportHeight, TypExpression, NormalPosition, Nextpage);
            int w = Parents.BinarySearch(0, Parents.Count, y, null);
            if (w < 0)
            {
                Parents.Insert(~w, y);
            }
            else
            {
                y = Parents[w];
            }
            if (Nextpage != null) Nextpage.ParseReference(y);
            return y;
        }

        /// <summary>
        /// When BehaviorTypes is false, no graphics state is registered or written.
        /// </summary>
        internal void ShouldBeSelect(SimpleSource AuthorSummary, int InvokeAccessor, TPdfToken CurrentPalette, UserInfo SaveAs, string NotBetween)
        {
            if (!AuthorSummary.BehaviorTypes) return;
            LoadFromString(InvokeAccessor, CurrentPalette, SaveAs, NotBetween).AcceptsAny(AuthorSummary);
        }

        /// <summary>
        /// Same find-or-insert as GetPart for extended graphics states.
        /// </summary>
        internal NodeEvent LoadFromString(int LocalVariable, TPdfToken RequiredList, UserInfo NewRangeStart, string IsDecrement)
        {
            NodeEvent t = new NodeEvent(DocumentStart.Count, LocalVariable, RequiredList, NewRangeStart, IsDecrement);
            int r = DocumentStart.BinarySearch(0, DocumentStart.Count, t, null);
            if (r < 0)
            {
                DocumentStart.Insert(~r, t);
            }
            else
            {
                t = DocumentStart[r];
            }
            if (Nextpage != null) Nextpage.UrlEncodeChar(t);
            return t;
        }

        /// <summary>
        /// Sets the listener, or clears it with null, for the registration methods.
        /// </summary>
        internal void ToStringAux(Redirect RequiresSSL)
        {
            Nextpage = RequiresSSL;
        }

        /// <summary>
        /// Reports an existing font to the listener under a key built from its own name and style
        /// flags, with the first flag digit fixed to "1". The font is not added to SystemFilename.
        /// </summary>
        internal void GetLinuxPath(OpType ResourceLoader)
        {
            string k = (TryInsertData(ResourceLoader.IsEmptyTag, ResourceLoader.ArrayLength, ResourceLoader.Deletions, true));
            if (Nextpage != null) Nextpage.AvailableSeats(k, ResourceLoader);
        }
    }
}
