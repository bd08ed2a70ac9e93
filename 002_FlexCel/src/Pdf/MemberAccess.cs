using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;
using FlexCel.Render;
using System.Text;
#if (WPF && !COREFX)
using ShapeFill = System.Windows.Media.Brush;
#else
using System.Drawing;
using ShapeFill = System.Drawing.Brush;
#endif

#pragma warning disable 1591

namespace FlexCel.Pdf
{
    internal class MemberAccess
    {
        private readonly QueueStats FontSizes;
        private readonly Redirectable WritePrincipal;
        private readonly List<ClientMessage> CellValues;
        private readonly List<BufferPage> ExactInitialCatalog;
        private readonly List<ServiceBuilder> ProjectileInfo;
        private readonly List<OwinResponse> MaximumLength;
        private readonly List<MvxCoordinates> BackImage;
        private readonly List<AzureAD> ReturnUri;
        internal int RuleSets;
        private readonly ChildClass ElementName;
        private readonly bool RandomNumberGenerator;

        private readonly string[] BytesTransmitted;
        private readonly string[] Tax;
        private readonly string[] UseMD5;
        private readonly string[] ElementCheck2;

        private XmlContentType CurrentVersion;

        internal MemberAccess(ResultValue CurrentDate, bool MillisecondsUntilExpiration, ChildClass ViewState)
        {
            FontSizes = new QueueStats();
            WritePrincipal = new Redirectable();
            CellValues = new List<ClientMessage>();
            ExactInitialCatalog = new List<BufferPage>();
            ProjectileInfo = new List<ServiceBuilder>();
            MaximumLength = new List<OwinResponse>();
            BackImage = new List<MvxCoordinates>();
            ReturnUri = new List<AzureAD>();
            RandomNumberGenerator = MillisecondsUntilExpiration;
            ElementName = ViewState;

            if (CurrentDate.RoundingMode != null) BytesTransmitted = CurrentDate.RoundingMode.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (CurrentDate.Tolerence != null) Tax = CurrentDate.Tolerence.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (CurrentDate.MoveNextMethod != null) UseMD5 = CurrentDate.MoveNextMethod.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (CurrentDate.InternalName != null) ElementCheck2 = CurrentDate.InternalName.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public IdMap4 ItemStar2(int AuthenticationPackage, TUIFontStyle DNS_SAFE_HOST, bool SymbolTable)
        {
            bool SyncIndex = (DNS_SAFE_HOST & TUIFontStyle.Bold) != 0;
            bool AddCards = (DNS_SAFE_HOST & TUIFontStyle.Italic) != 0;
            string[] AfterPeerAuthenticated = null;
            int EventParameterName = AuthenticationPackage;
            if (SyncIndex && AddCards)
                ThirdAction(ref AfterPeerAuthenticated, ref EventParameterName, ElementCheck2);
            if (SyncIndex)
                ThirdAction(ref AfterPeerAuthenticated, ref EventParameterName, Tax);
            if (AddCards)
                ThirdAction(ref AfterPeerAuthenticated, ref EventParameterName, UseMD5);

            ThirdAction(ref AfterPeerAuthenticated, ref EventParameterName, BytesTransmitted);

            return SetKeepTemp(EventParameterName, DNS_SAFE_HOST, SymbolTable, AfterPeerAuthenticated);
        }

        private void ThirdAction(ref string[] PktBuf, ref int Data, string[] SelectedVehicle)
        {
            if (PktBuf != null || SelectedVehicle == null || SelectedVehicle.Length == 0)
                return;

            if (Data >= SelectedVehicle.Length)
            {
                Data -= SelectedVehicle.Length;
                return;
            }

            PktBuf = SelectedVehicle;
        }

        public IdMap4 SetKeepTemp(int Offset, TUIFontStyle TimeoutQuantityThreshold, bool NewEventUtcTime, string[] VisitItems)
        {
            if (VisitItems == null || VisitItems.Length <= Offset)
                return null;

            using (TUIFont TUIFFont = TUIFont.Create(VisitItems[Offset], 10, TimeoutQuantityThreshold))
            {
                return AcceptSession(TFontMapping.DontReplaceFonts, TUIFFont, true, TFontEmbed.Embed, TFontSubset.Subset, NewEventUtcTime, TPdfType.Standard, SiblingType.DeleteToken());
            }
        }

        internal void TryGetByFirst(Widget1 RelativePath, DifferentItem2 ExampleStreamLength, bool UriInstance)
        {
            if (UriInstance) OAuthChannel.UpdatePosition(RelativePath);

            MemberAccess.GetIntDefault(RelativePath, ExampleStreamLength, FontSizes);
            MemberAccess.IntOptional(RelativePath, ExampleStreamLength, CellValues);
            MemberAccess.AddRules(RelativePath, ExampleStreamLength, ExactInitialCatalog, ProjectileInfo, MaximumLength, ref RuleSets);
            MemberAccess.SetBreakpoints(RelativePath, ExampleStreamLength, ReturnUri);
            if (UriInstance) OAuthChannel.ShiftByte(RelativePath);
        }

        internal static void GetIntDefault(Widget1 ElementCheck, DifferentItem2 StylingColors, QueueStats NewIds)
        {
            if (NewIds.Count <= 0)
                return;

            LeafEnumerate.VisitChoice(ElementCheck, TPdfTokens.GetString(TPdfToken.FontName));
            OAuthChannel.UpdatePosition(ElementCheck);
            NewIds.IsChildChainOf();
            foreach (string s in NewIds.Keys)
            {
                NewIds.Controller.Add(s);
            }
            NewIds.Controller.Sort();
            foreach (string Key in NewIds.Controller)
            {
                IdMap4 f = NewIds[Key];
                if (!f.Photos) continue;
                f.MakeArrayType(ElementCheck, StylingColors);
            }
            OAuthChannel.ShiftByte(ElementCheck);
        }

        internal static void IntOptional(Widget1 BsonKeyword, DifferentItem2 LogonUser2, List<ClientMessage> FiberSequences)
        {
            int e = FiberSequences.Count;
            if (e <= 0) return;
            LeafEnumerate.VisitChoice(BsonKeyword, TPdfTokens.GetString(TPdfToken.XObjectName));
            OAuthChannel.UpdatePosition(BsonKeyword);
            for (int Val = 0; Val < e; Val++)
            {
                FiberSequences[Val].CloseInternal(BsonKeyword, LogonUser2);
            }
            OAuthChannel.ShiftByte(BsonKeyword);
        }

        internal static void AddRules(Widget1 DynamicBinding, DifferentItem2 ScreenName, List<BufferPage> SecondSet, List<ServiceBuilder> OffsetWidth, List<OwinResponse> BalancedPartitioner, ref int ResourcePath)
        {
            int se = SecondSet.Count;
            int ff = OffsetWidth.Count;
            int num = BalancedPartitioner.Count;
            if (se + num + ff <= 0) return;
            LeafEnumerate.VisitChoice(DynamicBinding, TPdfTokens.GetString(TPdfToken.PatternName));
            OAuthChannel.UpdatePosition(DynamicBinding);
            for (int UsageCount = 0; UsageCount < se; UsageCount++)
            {
                SecondSet[UsageCount].ArrayFloat(DynamicBinding, ScreenName);
            }
            for (int ServiceIndex = 0; ServiceIndex < ff; ServiceIndex++)
            {
                OffsetWidth[ServiceIndex].ArrayFloat(DynamicBinding, ScreenName);
            }
            for (int LastViewed = 0; LastViewed < num; LastViewed++)
            {
                BalancedPartitioner[LastViewed].ArrayFloat(DynamicBinding, ScreenName);
            }
            OAuthChannel.ShiftByte(DynamicBinding);

            if (se <= 0) return;

            LeafEnumerate.VisitChoice(DynamicBinding, TPdfTokens.GetString(TPdfToken.ColorSpaceName));
            OAuthChannel.UpdatePosition(DynamicBinding);
            ResourcePath = BufferPage.GetActions(DynamicBinding, ScreenName, ResourcePath);
            OAuthChannel.ShiftByte(DynamicBinding);
        }

        internal static void SetBreakpoints(Widget1 USBFirstPage, DifferentItem2 IChain, List<AzureAD> NextSchedule)
        {
            int se = NextSchedule.Count;
            if (se <= 0)
                return;

            LeafEnumerate.VisitChoice(USBFirstPage, TPdfTokens.GetString(TPdfToken.ExtGStateName));
            OAuthChannel.UpdatePosition(USBFirstPage);
            for (int ActiveConnections = 0; ActiveConnections < se; ActiveConnections++)
            {
                NextSchedule[ActiveConnections].EscapeFunction(USBFirstPage, IChain);
            }
            OAuthChannel.ShiftByte(USBFirstPage);
        }

        internal void TestUtc(Widget1 HttpMethod, DifferentItem2 QueryArgv)
        {
            if (FontSizes.Count > 0)
            {
                HttpMethod.OpenText(QueryArgv);
                foreach (string Key in FontSizes.Controller)
                {
                    IdMap4 f = FontSizes[Key];
                    if (!f.Photos) continue;
                    f.FetchChildren(HttpMethod, QueryArgv);
                }
                HttpMethod.UnDeleteFolder(QueryArgv);
            }

            int r = CellValues.Count;
            for (int mlId = 0; mlId < r; mlId++)
            {
                CellValues[mlId].OnDelete(HttpMethod, QueryArgv);
            }

            int text = ExactInitialCatalog.Count;
            for (int PatternIndex = 0; PatternIndex < text; PatternIndex++)
            {
                ExactInitialCatalog[PatternIndex].DrawLine(HttpMethod, QueryArgv);
            }

            if (text > 0) BufferPage.ParsePostValue(HttpMethod, QueryArgv, RuleSets);

            int p = ProjectileInfo.Count;
            for (int ConsoleOutput = 0; ConsoleOutput < p; ConsoleOutput++)
            {
                ProjectileInfo[ConsoleOutput].LogProc(HttpMethod, QueryArgv);
            }

            int c = MaximumLength.Count;
            for (int word = 0; word < c; word++)
            {
                MaximumLength[word].AtomNonDigits(HttpMethod, QueryArgv);
            }

            int pw = BackImage.Count;
            for (int CoordIndex = 0; CoordIndex < pw; CoordIndex++)
            {
                BackImage[CoordIndex].GetBsonBuilder(HttpMethod, QueryArgv, RandomNumberGenerator);
            }

            int o = ReturnUri.Count;
            for (int FixedInstances = 0; FixedInstances < o; FixedInstances++)
            {
                ReturnUri[FixedInstances].CastFromInt(HttpMethod, QueryArgv);
            }
        }

        internal IdMap4 ScrollToEnd(Widget1 CClass, TFontMapping PointsType, TUIFont BigText, bool BufferLength, TFontEmbed TlvList, TFontSubset CookiesForName, bool SymCount, TPdfType BooleanProp, SiblingType SortList, ref LogWriterUtils WriterPrincipal, bool Portal, out double IndexNumber)
        {
            IdMap4 f = AcceptSession(PointsType, BigText, BufferLength, TlvList, CookiesForName, SymCount, BooleanProp, SortList);
            f.WriteToAsync(CClass, BigText.SizeInPoints, ref WriterPrincipal, Portal, out IndexNumber);
            return f;
        }

        internal static string ParseWith(TUIFont R, bool Symbols)
        {
            return GetBoolean(R.Name, R.Italic, R.Bold, Symbols);
        }

        internal static string GetBoolean(string HttpRequest, bool TimeOffSets, bool UserData, bool ReportPublish)
        {
            string FileTransfer = ReportPublish ? "1" : "0";
            string FileFormat = TimeOffSets ? "1" : "0";
            string ContinueReceiving = UserData ? "1" : "0";
            return FileTransfer + FileFormat + ContinueReceiving + HttpRequest;
        }

        internal IdMap4 AcceptSession(TFontMapping NotepadPlusPlus, TUIFont ClosedCases, bool Case, TFontEmbed Segment, TFontSubset StartupDirectory, bool CausalZoneId, TPdfType FilterFunction, SiblingType TransmissionControlProtocol)
        {
            string Key = ParseWith(ClosedCases, Case);
            IdMap4 Fcx;

            if (!FontSizes.TryGetValue(Key, out Fcx))
            {
                Fcx = IdMap4.BuildAttempt(NotepadPlusPlus, ClosedCases, Case, FontSizes.Count, Segment, StartupDirectory, RandomNumberGenerator, CausalZoneId, FilterFunction, ElementName, WritePrincipal, this, TransmissionControlProtocol);
                FontSizes.Add(Key, Fcx);
            }

            if (CurrentVersion != null)
            {
                CurrentVersion.IsBaseMethod(Key, Fcx);
            }

            return Fcx;
        }

        internal void UsingNamespace(Widget1 BufferCount, TUIImage DefaultOffset, Stream DnsSafeHost, long ListType, bool IgnoreAreaUrl, TUIRectangle ValuePlusTwo)
        {
            this.DeleteCodeWiki(DefaultOffset, DnsSafeHost, ListType, IgnoreAreaUrl, BufferCount.InitialCatalog, ValuePlusTwo).NameStartsWith(BufferCount);
        }

        internal ClientMessage DeleteCodeWiki(TUIImage PrecedingQuery, Stream PrefixText, long Tagline, bool CorStepper, bool PrimaryKeySql, TUIRectangle Bipart)
        {
            ClientMessage GreatName = new ClientMessage(PrecedingQuery, this.CellValues.Count, PrefixText, Tagline, CorStepper, PrimaryKeySql, Bipart);
            int Index = CellValues.BinarySearch(0, CellValues.Count, GreatName, null);

            if (Index < 0)
                CellValues.Insert(~Index, GreatName);
            else
                GreatName = CellValues[Index];

            if (CurrentVersion != null)
            {
                CurrentVersion.GetInt64(GreatName);
            }

            return GreatName;
        }

        internal void TaggedTrace(Widget1 CurrentVersion, TUIHatchStyle FullNameCache, TUIColor Pencil)
        {
            var ga = new BufferPage(this.ExactInitialCatalog.Count, FullNameCache);
            var Index = ExactInitialCatalog.BinarySearch(0, ExactInitialCatalog.Count, ga, null);

            if (Index < 0)
                ExactInitialCatalog.Insert(~Index, ga);
            else
                ga = ExactInitialCatalog[Index];

            if (this.CurrentVersion != null)
            {
                this.CurrentVersion.DeleteTag(ga);
            }

            ga.AssertNewIndex(CurrentVersion, Pencil);
        }

        internal void GetProcessID(Widget1 ParentNode, TUIImage BoolProperty, double[] Ethnicity)
        {
            var ac = new ServiceBuilder(this.ProjectileInfo.Count, BoolProperty, Ethnicity, ParentNode.InitialCatalog);
            var Index = ProjectileInfo.BinarySearch(0, ProjectileInfo.Count, ac, null);

            if (Index < 0)
                ProjectileInfo.Insert(~Index, ac);
            else
                ac = ProjectileInfo[Index];

            if (this.CurrentVersion != null)
            {
                this.CurrentVersion.AcceptHostKey(ac);
            }

            ac.ConsoleOutTest(ParentNode);
        }

        internal void SetPath(Widget1 TLen, ManyTypRef ScheduleIndexes, TUIColorBlend Hashchars, TUIRectangle PreCount, TPointF Index, TUIRectangle HasIndex, string ISeries)
        {
            StackAlloc(ScheduleIndexes, Hashchars, PreCount, Index, HasIndex, ISeries, false).VerifyNotRegex(TLen);
        }

        internal OwinResponse StackAlloc(ManyTypRef LLimit, TUIColorBlend ConstructorInfo, TUIRectangle BeNovI, TPointF Classtype, TUIRectangle AlarmNum, string VisitAssembly, bool Wend)
        {
            var PackageReference = new OwinResponse(MaximumLength.Count, LLimit, Wend, ConstructorInfo, BeNovI, Classtype, AlarmNum, VisitAssembly, BackImage, CurrentVersion);
            var Index = MaximumLength.BinarySearch(0, MaximumLength.Count, PackageReference, null);

            if (Index < 0)
                MaximumLength.Insert(~Index, PackageReference);
            else
                PackageReference = MaximumLength[Index];

            if (this.CurrentVersion != null)
            {
                this.CurrentVersion.FakeUsers(PackageReference);
            }

            return PackageReference;
        }

        internal void ToDocument(Widget1 StreamsToSend, int Sender, TPdfToken Destination, BsonUtils AlphaChannel, string Mime)
        {
            if (!StreamsToSend.InitialCatalog) return;
            MethodTests(Sender, Destination, AlphaChannel, Mime).Alternating(StreamsToSend);
        }

        internal AzureAD MethodTests(int Name, TPdfToken Child, BsonUtils Str, string WcfServiceImpl)
        {
            var UnitType = new AzureAD(this.ReturnUri.Count, Name, Child, Str, WcfServiceImpl);
            var Index = ReturnUri.BinarySearch(0, ReturnUri.Count, UnitType, null);

            if (Index < 0)
                ReturnUri.Insert(~Index, UnitType);
            else
                UnitType = ReturnUri[Index];

            if (this.CurrentVersion != null)
            {
                this.CurrentVersion.GetLength(UnitType);
            }

            return UnitType;
        }

        internal void Piratize(XmlContentType FinalSegment)
        {
            CurrentVersion = FinalSegment;
        }

        internal void RepairDatabase(IdMap4 CCredential)
        {
            string Key = MemberAccess.GetBoolean(CCredential.Venues, CCredential.IsBoundary, CCredential.CanWrite, true);
            if (this.CurrentVersion != null)
            {
                this.CurrentVersion.IsBaseMethod(Key, CCredential);
            }
        }
    }
}

#pragma warning restore 1591
