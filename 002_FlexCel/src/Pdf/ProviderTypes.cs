/*
 * Writes the structural pieces of a PDF file (stream headers and trailers, object headers,
 * indirect references, date strings, the file header and resource dictionaries) and keeps
 * per-document collections of fonts, images, patterns, graphic states and shadings that are later
 * emitted as resources and object bodies. LATextReader owns the collections: its create methods
 * add each resource once, in sorted order with duplicates merged, and optionally mirror it into a
 * PpidGeneration. The UpdateMany family writes the resource dictionary entries, and TestMethodName
 * later writes each object's body. Dictionary writes are bracketed by TypeDefTable.RunAsPrompt and
 * TypeDefTable.IsNegative, so every opening call here has a matching closing call.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Text;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Helpers that write the dictionary preceding a stream and the markers around its data; the
    /// caller must finish the data with PrintVersion.
    /// </summary>
    internal static class KVPair
    {
        /// <summary>
        /// Shortcut for a stream dictionary with no extra entries: the null arrays make LogMessage
        /// skip its entry loop.
        /// </summary>
        public static void TestTwoCs(BaseSource IsConstrained, int IsFullTrust, bool Asserted)
        {
            ConvertText(IsConstrained, IsFullTrust, Asserted, null, null);
        }

        public static void ConvertText(BaseSource CtorParams, int NamedProperty, bool IsReference, TPdfToken[] Surname, string[] CanGet)
        {
            LogMessage(CtorParams, NamedProperty, IsReference, Surname, CanGet, null);
        }

        /// <summary>
        /// Opens the dictionary and writes the Length key with the CallObj-formatted reference to
        /// object GrandChildInt, so the length can be written later as its own object. BlobName
        /// must be at least as long as TypeArgument, and TokenManager too when it is not null. For
        /// each index, a true TokenManager flag routes the pair to TypeDefField and anything else
        /// routes it to StopService. The optional filter entry goes last, before the dictionary is
        /// closed and the stream keyword is written.
        /// </summary>
        public static void LogMessage(BaseSource HasNamed, int GrandChildInt, bool FilterStart, TPdfToken[] TypeArgument, string[] BlobName, bool[] TokenManager)
        {
            TypeDefTable.RunAsPrompt(HasNamed);
            BoxedDateTime.SetStartMode(HasNamed, TPdfTokens.GetString(TPdfToken.LengthName) + " ");
            TagController.AsReadCommand(HasNamed, GrandChildInt);

            if (TypeArgument != null)
            {
                for (int i = 0; i < TypeArgument.Length; i++)
                {
                    // A null TokenManager means every pair takes the StopService path.
                    if (TokenManager == null || !TokenManager[i]) 
                        TypeDefTable.StopService(HasNamed, TypeArgument[i], BlobName[i]);
                    else
                        TypeDefTable.TypeDefField(HasNamed, TypeArgument[i], BlobName[i]);
                }
            }

            if (FilterStart) OnStart(HasNamed);
            TypeDefTable.IsNegative(HasNamed);
            StartingWith(HasNamed);
        }

        /// <summary>
        /// Adds a Filter entry naming FlateDecode; it must run while the stream dictionary is still
        /// open.
        /// </summary>
        public static void OnStart(BaseSource XrdElements)
        {
            TypeDefTable.ToNative(XrdElements, TPdfToken.FilterName, TPdfToken.FlateDecodeName);
        }

        public static void StartingWith(BaseSource RetentionDays)
        {
            BoxedDateTime.SetProcedures(RetentionDays, TPdfTokens.GetString(TPdfToken.Stream));
        }

        /// <summary>
        /// The newline comes first so the end marker sits on its own line after the stream data.
        /// </summary>
        public static void PrintVersion(BaseSource TraceEventType)
        {
            BoxedDateTime.SetStartMode(TraceEventType, TPdfTokens.NewLine);
            BoxedDateTime.SetProcedures(TraceEventType, TPdfTokens.GetString(TPdfToken.EndStream));
        }
    }

    /// <summary>
    /// Writes object headers, object trailers and indirect references, which all take their number
    /// from the same CallObj or Obj format strings.
    /// </summary>
    internal static class TagController
    {
        /// <summary>
        /// When the source reports Inputs, the object number goes to BuildOrQuery and ChainResolver
        /// and no Obj header is written here. Otherwise the object is registered through GoNext
        /// before its header is written. IsInvocable checks the same flag, so the header and the
        /// trailer are both written or both skipped.
        /// </summary>
        public static void UploadTextFile(AnyActionMatch IsListening, BaseSource NameChanged, int FidOrder)
        {
            if (NameChanged.Inputs)
            {
                NameChanged.BuildOrQuery(IsListening, FidOrder);
                IsListening.ChainResolver(FidOrder, NameChanged.AskForEmail(IsListening), NameChanged.IsSslRequired);
            }
            else
            {

                IsListening.GoNext(FidOrder, NameChanged);
                BoxedDateTime.SetProcedures(NameChanged, string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.Obj), FidOrder));
            }

        }

        /// <summary>
        /// Writes the EndObj marker only in the case where UploadTextFile wrote the Obj header.
        /// </summary>
        public static void IsInvocable(BaseSource SourceColumn)
        {
            if (!SourceColumn.Inputs)
            {
                BoxedDateTime.SetProcedures(SourceColumn, TPdfTokens.GetString(TPdfToken.EndObj));
            }
        }

        public static void AsReadCommand(BaseSource StickyVisible, int Mention)
        {
            BoxedDateTime.SetProcedures(StickyVisible, string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.CallObj), Mention));
        }

        /// <summary>
        /// Returns the same text AsReadCommand writes, for callers that need the reference as a
        /// string.
        /// </summary>
        public static string SwitchOverBool(int Jobtype)
        {
            return string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.CallObj), Jobtype);
        }
    }

    internal static class AuthModule
    {
        /// <summary>
        /// Builds a date string of the form (D:yyyyMMddHHmmss+hh'mm'). The zz specifier gives the
        /// signed hour offset, and the minute part of the offset is made positive, padded to two
        /// digits and placed between the escaped quotes. An offset of -03:30 has Minutes of -30, so
        /// the string ends in -03'30'). InvariantCulture keeps ':' a literal colon and leaves the
        /// digits in the Gregorian calendar.
        /// </summary>
        internal static string GetDefault(DateTime MatcherNames)
        {
            return MatcherNames.ToString("(D:yyyyMMddHHmmsszz\\'" + Math.Abs(TimeZoneInfo.Local.GetUtcOffset(MatcherNames).Minutes).ToString("00", CultureInfo.InvariantCulture) + "\\')", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns local time, so its offset matches the one GetDefault looks up through
        /// TimeZoneInfo.Local.
        /// </summary>
        internal static DateTime HandleSort()
        {
            return DateTime.Now;
        }
    }

    /// <summary>
    /// Keeps a second register of the resources a LATextReader creates once it is attached through
    /// IsAlive. VerifyReplace writes them as a single Resources dictionary.
    /// </summary>
    internal class PpidGeneration
    {
        private readonly NetworkSender Executors = new NetworkSender();
        private readonly List<TableMapping> Watches = new List<TableMapping>();
        private readonly List<CloneContext> FNoName = new List<CloneContext>();
        private readonly List<SetOperation> NewSegments = new List<SetOperation>();
        private readonly List<ValueFormatter> Italic = new List<ValueFormatter>();
        private readonly List<CsvQuotingMode> StartReturn = new List<CsvQuotingMode>();
        private readonly List<TcpAuthRequest> PlWithMeta = new List<TcpAuthRequest>();


        /// <summary>
        /// Goes through the indexer, so a later call with the same key replaces the font stored
        /// under it.
        /// </summary>
        public void ShowDialog(string Editing, IndexedColumn PostField)
        {
            Executors[Editing] = PostField;
        }

        /// <summary>
        /// BinarySearch with a null comparer uses the element type's default ordering. A negative
        /// result is the bitwise complement of the insertion point, so the list stays sorted, and
        /// an item that compares equal to one already present is not added. The methods below
        /// follow the same rule.
        /// </summary>
        internal void OnStatus(TableMapping EmployeeId)
        {
            int index = Watches.BinarySearch(0, Watches.Count, EmployeeId, null);
            if (index < 0)
                Watches.Insert(~index, EmployeeId);
        }

        internal void SimpleParseAt(CloneContext LinkedId)
        {
            int index = FNoName.BinarySearch(0, FNoName.Count, LinkedId, null);
            if (index < 0)
                FNoName.Insert(~index, LinkedId);
        }

        internal void TryMoveFocus(SetOperation BaseTypes)
        {
            int index = NewSegments.BinarySearch(0, NewSegments.Count, BaseTypes, null);
            if (index < 0)
                NewSegments.Insert(~index, BaseTypes);
        }

        internal void IsEqualTo(ValueFormatter NativeColor)
        {
            int index = Italic.BinarySearch(0, Italic.Count, NativeColor, null);
            if (index < 0)
                Italic.Insert(~index, NativeColor);
        }

        internal void SetToken(TcpAuthRequest IsBsonNull)
        {
            int index = PlWithMeta.BinarySearch(0, PlWithMeta.Count, IsBsonNull, null);
            if (index < 0)
                PlWithMeta.Insert(~index, IsBsonNull);
        }

        internal void EvenSecondDate(CsvQuotingMode NeedDetail)
        {
            int index = StartReturn.BinarySearch(0, StartReturn.Count, NeedDetail, null);
            if (index < 0)
                StartReturn.Insert(~index, NeedDetail);
        }

        /// <summary>
        /// Writes Resources followed by one dictionary holding the font, XObject, pattern and
        /// graphic-state groups. Each group is skipped when its collection is empty. ExtraData is
        /// passed on to RemapStandard, which may replace it.
        /// </summary>
        internal void VerifyReplace(BaseSource PropertyChain, AnyActionMatch Escaped, ref int ExtraData)
        {
            BoxedDateTime.SetProcedures(PropertyChain, TPdfTokens.GetString(TPdfToken.ResourcesName));
            TypeDefTable.RunAsPrompt(PropertyChain);

            LATextReader.WriteTables(PropertyChain, Escaped, Executors);
            LATextReader.JsonInput1(PropertyChain, Escaped, Watches);
            LATextReader.RemapStandard(PropertyChain, Escaped, FNoName, NewSegments, Italic, ref ExtraData);
            LATextReader.GetScheduler(PropertyChain, Escaped, PlWithMeta);


            TypeDefTable.IsNegative(PropertyChain);
        }
    }

    /// <summary>
    /// Per-document resource registry. Each create method builds a candidate with the current
    /// collection count as its index, then keeps either the new item or an equal item already
    /// stored. The item is also mirrored into ConditionRole when one is set.
    /// </summary>
    internal class LATextReader
    {
        private readonly NetworkSender NoopEnvelope;
        private readonly SourceFlags HeaderSize;
        private readonly List<TableMapping> NestedScope;
        private readonly List<CloneContext> FnDo7;
        private readonly List<SetOperation> DeleteName;
        private readonly List<ValueFormatter> PQQRTermType;
        private readonly List<CsvQuotingMode> EqualTo;
        private readonly List<TcpAuthRequest> IsLocal;

        /// <summary>
        /// Running value passed by reference to CloneContext.ForeachLine while resources are
        /// written, and read back by CloneContext.WhatNext while bodies are written.
        /// </summary>
        internal int DurableField;

        private readonly HtmlResponse DesaturateOp;
        private readonly bool PublicKeyRead;
        private readonly string[] Binding;
        private readonly string[] Dbtype;
        private readonly string[] IsNullable;
        private readonly string[] ScriptSources;
        private PpidGeneration ConditionRole;

        /// <summary>
        /// Each name list is split on semicolons with empty entries dropped, so "a;;b" gives two
        /// names. A null source string leaves the matching array null, and Containing then skips
        /// it.
        /// </summary>
        internal LATextReader(SpinOrbital ClientUsername, bool SendEmails, HtmlResponse Flags32)
        {
            NoopEnvelope = new NetworkSender();
            HeaderSize = new SourceFlags();
            NestedScope = new List<TableMapping>();
            FnDo7 = new List<CloneContext>();
            DeleteName = new List<SetOperation>();
            PQQRTermType = new List<ValueFormatter>();
            EqualTo = new List<CsvQuotingMode>();
            IsLocal = new List<TcpAuthRequest>();
            PublicKeyRead = SendEmails;
            DesaturateOp = Flags32;

            if (ClientUsername.Stderr != null) Binding = ClientUsername.Stderr.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (ClientUsername.TextMiddle != null) Dbtype = ClientUsername.TextMiddle.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (ClientUsername.StateBusy != null) IsNullable = ClientUsername.StateBusy.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (ClientUsername.MockLog != null) ScriptSources = ClientUsername.MockLog.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        }

        #region Create

        /// <summary>
        /// Maps a font index and a style to a font name. The style's applicable lists act as one
        /// list, tried in this order: bold-italic, bold, italic, then regular. For example, with
        /// bold only, three bold names and two regular names, index 4 passes the bold list and
        /// leaves 1, which selects the second regular name. If the index runs past every list, the
        /// array stays null and the result is null.
        /// </summary>
        public IndexedColumn EnumWindows(int BinaryNull, TUIFontStyle HttpMethods, bool SchedulerName)
        {
            bool IsSettings = (HttpMethods & TUIFontStyle.Bold) != 0;
            bool IsCursor = (HttpMethods & TUIFontStyle.Italic) != 0;
            string[] CompareSID = null;
            int CreatedByUID = BinaryNull;

            if (IsSettings && IsCursor)
                Containing(ref CompareSID, ref CreatedByUID, ScriptSources);
            if (IsSettings)
                Containing(ref CompareSID, ref CreatedByUID, Dbtype);
            if (IsCursor)
                Containing(ref CompareSID, ref CreatedByUID, IsNullable);

            Containing(ref CompareSID, ref CreatedByUID, Binding);

            return AssertHelper(CreatedByUID, HttpMethods, SchedulerName, CompareSID);
        }

        /// <summary>
        /// Returns at once once a list has been chosen, which gives the first list that can hold
        /// the index priority. A list too short for the remaining index reduces it by its length,
        /// so counting continues in the next list.
        /// </summary>
        private void Containing(ref string[] NotFor, ref int ExportedTypes, string[] TrueExpr)
        {
            if (NotFor != null || TrueExpr == null || TrueExpr.Length == 0)
                return;

            if (ExportedTypes >= TrueExpr.Length)
            {
                ExportedTypes -= TrueExpr.Length;
                return;
            }

            NotFor = TrueExpr;
        }

        /// <summary>
        /// Returns null when there is no name for the index. The temporary font is 10 points; the
        /// size is not part of the cache key in SetSnapshot.
        /// </summary>
        public IndexedColumn AssertHelper(int KeyboardId, TUIFontStyle OptionSet, bool Culture, string[] AsyncAwait)
        {
            if (AsyncAwait == null || AsyncAwait.Length <= KeyboardId) return null;

            using (TUIFont tuif = TUIFont.Create(AsyncAwait[KeyboardId], 10.0, OptionSet))
            {
                return SetSnapshot(TFontMapping.DontReplaceFonts, tuif, true, TFontEmbed.Embed, TFontSubset.Subset, Culture, TPdfType.Standard,
                    AttrManyRegSym.GetCursorPos());
            }
        }

        /// <summary>
        /// The outer open and close calls are only written when InvalidXri is set, so the caller
        /// can write the groups into a dictionary it already has open.
        /// </summary>
        internal void UpdateMany(BaseSource StaticProperty, AnyActionMatch TextEditor, bool InvalidXri)
        {
            if (InvalidXri)
                TypeDefTable.RunAsPrompt(StaticProperty);
            WriteTables(StaticProperty, TextEditor, NoopEnvelope);
            JsonInput1(StaticProperty, TextEditor, NestedScope);
            RemapStandard(StaticProperty, TextEditor, FnDo7, DeleteName, PQQRTermType, ref DurableField);
            GetScheduler(StaticProperty, TextEditor, IsLocal);
            if (InvalidXri)
                TypeDefTable.IsNegative(StaticProperty);
        }

        /// <summary>
        /// Keys are copied into LastDateTime after Deregister and sorted, so fonts are written in
        /// key order rather than insertion order. TestMethodName walks the same LastDateTime
        /// without rebuilding it, so this must run first on the same collection. Fonts whose
        /// InvokeBuilder is false are left out.
        /// </summary>
        internal static void WriteTables(BaseSource ListTypeIds, AnyActionMatch UpdatedTime, NetworkSender FaqBlank)
        {
            if (FaqBlank.Count <= 0) return;
            BoxedDateTime.SetProcedures(ListTypeIds, TPdfTokens.GetString(TPdfToken.FontName));
            TypeDefTable.RunAsPrompt(ListTypeIds);

            FaqBlank.Deregister();
            foreach (string key in FaqBlank.Keys)
            {
                FaqBlank.LastDateTime.Add(key);
            }
            FaqBlank.LastDateTime.Sort();
            foreach (string key in FaqBlank.LastDateTime)
            {
                IndexedColumn tuif = FaqBlank[key];
                if (!tuif.InvokeBuilder) continue;
                tuif.GetModeMessage(ListTypeIds, UpdatedTime);
            }

            TypeDefTable.IsNegative(ListTypeIds);
        }

        /// <summary>
        /// Writes the XObject entries in list order, which is the sorted order kept by
        /// TestEmptyArray, not creation order.
        /// </summary>
        internal static void JsonInput1(BaseSource RemoveDevices, AnyActionMatch PrecedingQuery, List<TableMapping> PublicKeyToken)
        {
            int Sum = PublicKeyToken.Count;
            if (Sum <= 0) return;
            BoxedDateTime.SetProcedures(RemoveDevices, TPdfTokens.GetString(TPdfToken.XObjectName));
            TypeDefTable.RunAsPrompt(RemoveDevices);
            for (int i = 0; i < Sum; i++)
            {
                PublicKeyToken[i].LiftResult(RemoveDevices, PrecedingQuery);
            }
            TypeDefTable.IsNegative(RemoveDevices);
        }

        /// <summary>
        /// CloneContext, SetOperation and ValueFormatter entries all share one Pattern dictionary,
        /// which is written if any of the three lists has items. The ColorSpace dictionary is only
        /// added when there is at least one CloneContext. APIToken is replaced with the value
        /// ForeachLine returns.
        /// </summary>
        internal static void RemapStandard(BaseSource MovementType, AnyActionMatch NIndexesWas, List<CloneContext> IsAnonymous, List<SetOperation> HasBeenFlushed, List<ValueFormatter> MoreBlarg,
            ref int APIToken)
        {
            int ExVersions = IsAnonymous.Count;
            int SetSummary = HasBeenFlushed.Count;
            int Sum = MoreBlarg.Count;
            if (ExVersions + Sum + SetSummary <= 0) return;
            BoxedDateTime.SetProcedures(MovementType, TPdfTokens.GetString(TPdfToken.PatternName));
            TypeDefTable.RunAsPrompt(MovementType);
            for (int i = 0; i < ExVersions; i++)
            {
                IsAnonymous[i].BubbleClicked(MovementType, NIndexesWas);
            }
            for (int i = 0; i < SetSummary; i++)
            {
                HasBeenFlushed[i].BubbleClicked(MovementType, NIndexesWas);
            }
            for (int i = 0; i < Sum; i++)
            {
                MoreBlarg[i].BubbleClicked(MovementType, NIndexesWas);
            }
            TypeDefTable.IsNegative(MovementType);
            if (ExVersions <= 0) return;
            BoxedDateTime.SetProcedures(MovementType, TPdfTokens.GetString(TPdfToken.ColorSpaceName));
            TypeDefTable.RunAsPrompt(MovementType);
            APIToken = CloneContext.ForeachLine(MovementType, NIndexesWas, APIToken);
            TypeDefTable.IsNegative(MovementType);
        }

        /// <summary>
        /// Writes the ExtGState entries, or nothing when there are none.
        /// </summary>
        internal static void GetScheduler(BaseSource ButtonText, AnyActionMatch BaseString, List<TcpAuthRequest> SafeMode)
        {
            int ExVersions = SafeMode.Count;
            if (ExVersions <= 0) return;
            BoxedDateTime.SetProcedures(ButtonText, TPdfTokens.GetString(TPdfToken.ExtGStateName));
            TypeDefTable.RunAsPrompt(ButtonText);
            for (int i = 0; i < ExVersions; i++)
            {
                SafeMode[i].TestField(ButtonText, BaseString);
            }
            TypeDefTable.IsNegative(ButtonText);
        }

        /// <summary>
        /// Writes the body of every stored resource, group by group in a fixed order. Fonts are
        /// wrapped in SendCommand and ToCapiKeyBlob only when any exist. CloneContext.WhatNext runs
        /// once after the CloneContext bodies, with the DurableField that RemapStandard left
        /// behind.
        /// </summary>
        internal void TestMethodName(BaseSource IsWarning, AnyActionMatch DisableCaches)
        {
            if (NoopEnvelope.Count > 0)
            {
                IsWarning.SendCommand(DisableCaches);
                foreach (string key in NoopEnvelope.LastDateTime)
                {
                    IndexedColumn tuif = NoopEnvelope[key];
                    if (!tuif.InvokeBuilder) continue;
                    tuif.VisitScalar(IsWarning, DisableCaches);
                }
                IsWarning.ToCapiKeyBlob(DisableCaches);
            }

            int ExVersions = NestedScope.Count;
            for (int i = 0; i < ExVersions; i++)
            {
                NestedScope[i].VariablesNames(IsWarning, DisableCaches);
            }

            ExVersions = FnDo7.Count;
            for (int i = 0; i < ExVersions; i++)
            {
                FnDo7[i].BuildParameter(IsWarning, DisableCaches);
            }

            // ExVersions still holds the CloneContext count at this point.
            if (ExVersions > 0)
            {
                CloneContext.WhatNext(IsWarning, DisableCaches, DurableField);
            }

            ExVersions = DeleteName.Count;
            for (int i = 0; i < ExVersions; i++)
            {
                DeleteName[i].DeclareLocal(IsWarning, DisableCaches);
            }

            ExVersions = PQQRTermType.Count;
            for (int i = 0; i < ExVersions; i++)
            {
                PQQRTermType[i].TestRoundTrip(IsWarning, DisableCaches);
            }


            // This class never adds to EqualTo itself; the list is handed to every ValueFormatter
            // created in TestDateOnly.
            ExVersions = EqualTo.Count;
            for (int i = 0; i < ExVersions; i++)
            {
                EqualTo[i].AfterTestRun(IsWarning, DisableCaches, PublicKeyRead);
            }

            ExVersions = IsLocal.Count;
            for (int i = 0; i < ExVersions; i++)
            {
                IsLocal[i].BoxArgs(IsWarning, DisableCaches);
            }
        }

        /// <summary>
        /// Gets or creates the cached font, then passes it the font's size in points, which is not
        /// part of the cache key. CommandNames is updated by reference and TypeSystem is set as an
        /// out value.
        /// </summary>
        internal IndexedColumn GetElementType(BaseSource QueueId, TFontMapping RequestDate, TUIFont ExpectedTag, bool OwnerType,  TFontEmbed ArrayProperty, TFontSubset AliasToken, bool IsLcid, TPdfType AsString, AttrManyRegSym ActualName, ref MongoMinKey CommandNames, bool AutoIndexId, out double TypeSystem)
        {
            IndexedColumn tuif = SetSnapshot(RequestDate, ExpectedTag, OwnerType, ArrayProperty, AliasToken, IsLcid, AsString, ActualName);
            tuif.TestStringCtor(QueueId, ExpectedTag.SizeInPoints, ref CommandNames, AutoIndexId, out TypeSystem);
            return tuif;
        }

        #endregion

        #region Internal
        internal static string Supervise(TUIFont FavoriteTeams, bool LuisServiceIds)
        {
            return IsGenericType(FavoriteTeams.Name, FavoriteTeams.Italic, FavoriteTeams.Bold, LuisServiceIds);
        }

        /// <summary>
        /// Cache key built from three flag digits followed by the name, in the order Recover,
        /// RoundingMode, OptionIndex. Supervise passes the subset flag, italic and bold, so an
        /// upright bold font named Serif with the flag set gives "101Serif".
        /// </summary>
        internal static string IsGenericType(string Member6, bool RoundingMode, bool OptionIndex, bool Recover)
        {
            string IsOrdered = Recover ? "1" : "0";
            string GreaterThan = RoundingMode ? "1" : "0";
            string IsRequired = OptionIndex ? "1" : "0";

            return IsOrdered + GreaterThan + IsRequired + Member6;
        }

        /// <summary>
        /// On a cache miss the new font takes the current count as its index, so fonts are numbered
        /// 0, 1, 2 in order of first use. The font is registered with ConditionRole on both hits
        /// and misses, so every font a page uses reaches that register.
        /// </summary>
        internal IndexedColumn SetSnapshot(TFontMapping UserQuestion, TUIFont FinalValue, bool MethodDefSig, TFontEmbed Hotels, TFontSubset PaddingLeft, bool SelectNone, TPdfType ExpirationTime, AttrManyRegSym MaxValueCount)
        {
            string CacheKey = Supervise(FinalValue, MethodDefSig);
            IndexedColumn newFont;
            if (!NoopEnvelope.TryGetValue(CacheKey, out newFont))
            {
                newFont = IndexedColumn.ReadInt16(UserQuestion, FinalValue, MethodDefSig, NoopEnvelope.Count, Hotels, PaddingLeft, PublicKeyRead,
                    SelectNone, ExpirationTime, DesaturateOp, HeaderSize, this, MaxValueCount);
                NoopEnvelope.Add(CacheKey, newFont);
            }

            if (ConditionRole != null)
                ConditionRole.ShowDialog(CacheKey, newFont);
            return newFont;
        }

        internal void OnDispose(BaseSource HandlerFactory, TUIImage ShowModifiers, Stream InvalidDSig, long FireInstanceId, bool FSyncTrue, TUIRectangle CurrentPalette)
        {
            TestEmptyArray(ShowModifiers, InvalidDSig, FireInstanceId, FSyncTrue, HandlerFactory.Adapter, CurrentPalette).GetJsonPath(HandlerFactory);
        }

        /// <summary>
        /// The candidate's index comes from the count before the search. When an equal image
        /// already exists, the stored one with its own index is returned and the candidate is
        /// dropped.
        /// </summary>
        internal TableMapping TestEmptyArray(TUIImage CreatedOnUtc, Stream HasShopVerb, long OnExpression, bool SetupState, bool NotOrdered, TUIRectangle HttpGone)
        {
            TableMapping img = new TableMapping(CreatedOnUtc, NestedScope.Count, HasShopVerb, OnExpression, SetupState, NotOrdered, HttpGone);
            int index = NestedScope.BinarySearch(0, NestedScope.Count, img, null);
            if (index < 0)
                NestedScope.Insert(~index, img);
            else
                img = NestedScope[index];

            if (ConditionRole != null)
                ConditionRole.OnStatus(img);

            return img;
        }

        /// <summary>
        /// Like TestEmptyArray, but the resulting pattern is written to Comparison immediately with
        /// the given colour.
        /// </summary>
        internal void SignOutAll(BaseSource Comparison, TUIHatchStyle CanEvaluate, TUIColor TypExpression)
        {
            CloneContext pat = new CloneContext(FnDo7.Count, CanEvaluate);
            int index = FnDo7.BinarySearch(0, FnDo7.Count, pat, null);
            if (index < 0)
                FnDo7.Insert(~index, pat);
            else
                pat = FnDo7[index];

            if (ConditionRole != null)
                ConditionRole.SimpleParseAt(pat);
            pat.Continuation(Comparison, TypExpression);
        }

        /// <summary>
        /// The source's Adapter flag is part of the new state, so it can affect whether two states
        /// compare equal.
        /// </summary>
        internal void LoadLayout(BaseSource HeaderTemplate, TUIImage IsOptional, double[] OnErrorHook)
        {
            SetOperation gs = new SetOperation(DeleteName.Count, IsOptional, OnErrorHook, HeaderTemplate.Adapter);
            int index = DeleteName.BinarySearch(0, DeleteName.Count, gs, null);
            if (index < 0)
                DeleteName.Insert(~index, gs);
            else
                gs = DeleteName[index];

            if (ConditionRole != null)
                ConditionRole.TryMoveFocus(gs);
            gs.OnSizeChanged(HeaderTemplate);
        }

        internal void ValidateSecret(BaseSource Capped, Changing HasBeenSet, TUIColorBlend CurrentExtents, TUIRectangle Longitude, TPointF ValidationData, TUIRectangle ReturnTo, string EventDate)
        {
            TestDateOnly(HasBeenSet, CurrentExtents, Longitude, ValidationData, ReturnTo, EventDate, false).VisitSubquery(Capped);
        }

        /// <summary>
        /// MaximumLength is always false when reached through ValidateSecret.
        /// </summary>
        internal ValueFormatter TestDateOnly(Changing VisualLineMode, TUIColorBlend Matching, TUIRectangle CurrentResult, TPointF IgnoreIfNull, TUIRectangle Desription, string AllowDocking, bool MaximumLength)
        {
            ValueFormatter sh = new ValueFormatter(PQQRTermType.Count, VisualLineMode, MaximumLength, Matching, CurrentResult, IgnoreIfNull, Desription, AllowDocking, EqualTo, ConditionRole);
            int index = PQQRTermType.BinarySearch(0, PQQRTermType.Count, sh, null);
            if (index < 0)
                PQQRTermType.Insert(~index, sh);
            else
                sh = PQQRTermType[index];

            if (ConditionRole != null)
                ConditionRole.IsEqualTo(sh);

            return sh;
        }

        /// <summary>
        /// Writes nothing and registers nothing when the source's Adapter flag is off.
        /// </summary>
        internal void OrDefault(BaseSource IsModifiable, int BucketColumn, TPdfToken ResponseFlags, StartOption TimeAcquiring, string ExcludedDates)
        {
            if (!IsModifiable.Adapter) return;
            RecoverJobs(BucketColumn, ResponseFlags, TimeAcquiring, ExcludedDates).AsAddSetting(IsModifiable);
        }

        internal TcpAuthRequest RecoverJobs(int MyLookup, TPdfToken Targets, StartOption ResultPath, string DuplicateLayer)
        {
            TcpAuthRequest soIsBsonNull = new TcpAuthRequest(IsLocal.Count, MyLookup, Targets, ResultPath, DuplicateLayer);
            int index = IsLocal.BinarySearch(0, IsLocal.Count, soIsBsonNull, null);
            if (index < 0)
                IsLocal.Insert(~index, soIsBsonNull);
            else
                soIsBsonNull = IsLocal[index];

            if (ConditionRole != null)
                ConditionRole.SetToken(soIsBsonNull);
            return soIsBsonNull;
        }

        /// <summary>
        /// Only resources created or fetched after this call are mirrored; earlier ones must be
        /// added again, for example through AtomHat1.
        /// </summary>
        internal void IsAlive(PpidGeneration IsIdentity)
        {
            ConditionRole = IsIdentity;
        }

        /// <summary>
        /// The key always starts with "1", so it only matches fonts that SetSnapshot cached with
        /// the subset flag set.
        /// </summary>
        internal void AtomHat1(IndexedColumn BuildInfo)
        {
            string CacheKey = IsGenericType(BuildInfo.FailCounter, BuildInfo.Forename, BuildInfo.AppDomainID, true);
            if (ConditionRole != null)
                ConditionRole.ShowDialog(CacheKey, BuildInfo);
        }



        #endregion
    }


    /// <summary>
    /// Writes the opening lines of the file.
    /// </summary>
    internal static class ProviderTypes
    {
        /// <summary>
        /// The Bodies flag forces the 1.7 header whatever version is asked for. Only v16 gets its
        /// own header, and every other value gets 1.4.
        /// </summary>
        internal static void RewriteMethod(BaseSource DateTimeValue, TPdfVersion WriteSymbols)
        {
            if (DateTimeValue.Bodies || WriteSymbols == TPdfVersion.v17)
            {
                HostBuilder.FilterInput(DateTimeValue, TPdfTokens.GetString(TPdfToken.Header17));
            }
            else if (WriteSymbols == TPdfVersion.v16)
            {
                HostBuilder.FilterInput(DateTimeValue, TPdfTokens.GetString(TPdfToken.Header16));
            }
            else
            {
                HostBuilder.FilterInput(DateTimeValue, TPdfTokens.GetString(TPdfToken.Header14));
            }

            // These bytes are written raw through SetMemberValue between the version header and
            // the HeaderComment token, so their order is fixed.
            byte[] header = new byte[] { 37, 224, 225, 232, 233, 10, 37 };

            DateTimeValue.SetMemberValue(header);
            BoxedDateTime.SetProcedures(DateTimeValue, TPdfTokens.GetString(TPdfToken.HeaderComment));
        }
    }
}
