/*
 * Measures, positions and draws the text lines of a rectangle such as a cell, for unrotated and
 * rotated text. GetDescription measures the text into a list of line nodes plus a Health list of
 * per-line values. When a wildcard position is set, SetOffsets refills that line by repeating the
 * wildcard character until the available width is reached. JoinInto turns the line list into
 * per-line x and y arrays and a bounding rectangle, using CloseHandle for angle 0 and
 * ErrorMessage3 otherwise. HandleLineEnd draws each line whole through TestOutMerge or word by
 * word through GetHistory, after OnLoad reorders its characters by reading order; no state is kept
 * between calls.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.Render
{
    static class AdHocHandler
    {
        #region Methods
        /// <summary>
        /// Intersects the two rectangles into MainAssembly and reports whether the overlap is a
        /// real area: width and height must both exceed 0.001, so (0,0,10,10) and (10,0,20,10),
        /// which only touch along an edge, give false. MainAssembly is filled even when the result
        /// is false.
        /// </summary>
        private static bool SetSnapshot(TUIRectangle WhenEmpty, TUIRectangle RBracketToken, out TUIRectangle MainAssembly)
        {
            MainAssembly = TUIRectangle.FromLTRB(Math.Max(WhenEmpty.Left, RBracketToken.Left), Math.Max(WhenEmpty.Top, RBracketToken.Top), Math.Min(WhenEmpty.Right, RBracketToken.Right), Math.Min(WhenEmpty.Bottom, RBracketToken.Bottom));
            return MainAssembly.Left < MainAssembly.Right - 0.001 && MainAssembly.Top < MainAssembly.Bottom - 0.001;
        }

        /// <summary>
        /// Resolves an Excel color through the given workbook, with black as the fallback color
        /// passed to ToColor.
        /// </summary>
        private static TUIColor AssertName(ExcelFile LessThan, TExcelColor ServerVariable)
        {
            return ServerVariable.ToColor(LessThan, Colors.Black);
        }

        /// <summary>
        /// Maps the text through StringC.ForOutput only when the flag is set and there are at least
        /// two characters. If mapping changes nothing under ordinal comparison, the same instance
        /// is returned. A changed result is a new TRichString built from the plain string, so the
        /// original formatting runs are not carried over.
        /// </summary>
        internal static TRichString ClearSkip(TRichString SubNarf, bool AverageRating, TFlxReadingOrder PointerAddress, StringMapper StringC)
        {
            if (!AverageRating || SubNarf == null || SubNarf.Length < 2) return SubNarf;

            string BaseText = StringC.ForOutput(SubNarf.Value);
            if (String.Equals(SubNarf.Value, BaseText, StringComparison.Ordinal)) return SubNarf;

            return new TRichString(BaseText);
        }


        /// <summary>
        /// Reorders a line's characters for display by its reading order and rebuilds the font runs
        /// to follow the moved characters, returning a new Create with the same WTimeout. The input
        /// comes back unchanged when the flag is off, the line or its text is null, Standalone is
        /// below 2, or the computed order is the identity.
        /// </summary>
        internal static Create OnLoad(Create ExternalTcpIp, bool DataContext, ExcelFile Disallow, TUIFont StatusBarText, TUITextDecoration ContentLength, TUIColor IsResolved, double Protected)
        {
            if (!DataContext || ExternalTcpIp == null || ExternalTcpIp.Logged == null || ExternalTcpIp.Standalone < 2) return ExternalTcpIp; //nothing to do


            // Maps the reading order to the level given to ReaderChoice: -1 for Context, 0 for
            // left to right, 1 for right to left. Any other value stays at -1.
            sbyte AttemptedValue = -1;
            switch (ExternalTcpIp.WriteUserEvent())
            {
                case TFlxReadingOrder.Context:
                    AttemptedValue = -1;
                    break;

                case TFlxReadingOrder.LeftToRight:
                    AttemptedValue = 0;
                    break;

                case TFlxReadingOrder.RightToLeft:
                    AttemptedValue = 1;
                    break;
            }

            ReaderChoice ETag = new ReaderChoice(ExternalTcpIp.Logged.Value, AttemptedValue);

            // ForETag gets a one-element array holding Standalone and returns an index array; the
            // loop below reads entry i as the source position of the character shown at output
            // position i.
            int[] ToRemove = new int[]{ExternalTcpIp.Standalone};
            int[] HTTPStatus = ETag.ForETag(ToRemove);

            // An identity array, with every entry equal to its index, means nothing moved, so no
            // new string or runs are built.
            bool NotChanged = true;
            for (int i = 0; i < HTTPStatus.Length; i++)
            {
                if (HTTPStatus[i] != i)
                {
                    NotChanged = false;
                    break;
                }
            }

            if (NotChanged) return ExternalTcpIp;

            char[] FFontsChars = new char[HTTPStatus.Length];
            List<TRTFRun> RTFRuns = new List<TRTFRun>();

            // LastStyle holds the font of the last run added, so a run is appended only when the
            // font changes between neighbouring output characters. Example: source fonts [3,3,5]
            // under order [2,1,0] give runs (0,5) and (1,3); position 2 repeats font 3 and adds
            // nothing.
            int LastStyle = -1;
            int OldRunCount = ExternalTcpIp.Logged.RTFRunCount;

            for (int i = 0; i < FFontsChars.Length; i++)
            {
                // Output position i takes both its character and its run from source position
                // HTTPStatus[i].
                FFontsChars[i] = ExternalTcpIp.Logged[HTTPStatus[i]];
                int FormatRunForTheChar = ExternalTcpIp.Logged.GetFontForChar(HTTPStatus[i]);
                // A character outside every run (index -1) gets a font built from the UI font,
                // color and decoration and added to the workbook. At output position 0 no run is
                // added for such a character.
                if (FormatRunForTheChar == -1 && i > 0)
                {
                    int NewRun = OnNameChanging(Disallow, StatusBarText, IsResolved, ContentLength, Protected);
                    if (LastStyle != NewRun)
                    {
                        if (NewRun >= 0) RTFRuns.Add(new TRTFRun(i, NewRun));
                        LastStyle = NewRun;
                    }
                }
                // Run indices at or above the original run count are skipped, so such characters
                // stay in whatever run came before them.
                if (FormatRunForTheChar >= 0 && FormatRunForTheChar < OldRunCount)
                {
                    int FontAsInt = ExternalTcpIp.Logged.RTFRun(FormatRunForTheChar).FontIndex;
                    if (LastStyle != FontAsInt)
                    {
                        if (FontAsInt >= 0) RTFRuns.Add(new TRTFRun(i, FontAsInt));
                        LastStyle = FontAsInt;
                    }
                }
            }

            TRichString NewRString = new TRichString(new string(FFontsChars), RTFRuns, Disallow);
            return new Create(NewRString, ExternalTcpIp.WTimeout);
        }

        /// <summary>
        /// Builds a workbook font from the UI font, color and decoration, scaled by EndTag, and
        /// returns the index AddFont gives. Callers pass 1 divided by their drawing scale, and
        /// OnLoad turns a negative index into no run.
        /// </summary>
        private static int OnNameChanging(ExcelFile SubProperty2, TUIFont RequestGender, TUIColor StaticName, TUITextDecoration ShouldReset, double EndTag)
        {
            TFlxFont NewFont = ExcelFont.CreateFont(RequestGender, StaticName, ShouldReset, EndTag);
            return SubProperty2.AddFont(NewFont);
        }
        /// <summary>
        /// Shifts the rectangle and every per-line coordinate by the same amount: HasChildNodes is
        /// added to each MainToolBar entry and SomeValue to the matching Session entry, so Session
        /// needs at least as many entries as MainToolBar.
        /// </summary>
        internal static void Homogenize(ref TUIRectangle GenericList, double[] MainToolBar, double[] Session, double HasChildNodes, double SomeValue)
        {
            GenericList.Offset(HasChildNodes, SomeValue);
            for (int i = 0; i < MainToolBar.Length; i++)
            {
                MainToolBar[i] += HasChildNodes; Session[i] += SomeValue;
            }
        }
        /// <summary>
        /// Returns the length available for a line at angle BaseText in degrees; the rectangle is
        /// read, not changed. At 0 it is the width less a margin on each side. Otherwise it is the
        /// height less both margins and TitleCaps times the cosine, divided by the absolute sine.
        /// Example: height 100, margin 2, TitleCaps 10 and angle 30 give (100 - 4 - 8.66) / 0.5 =
        /// 174.68; at 90 the cosine is about 0, giving 96.
        /// </summary>
        private static double ReallyFindType(ref TUIRectangle StaticProperty, double HttpBadRequest, double BaseText, double TitleCaps)
        {
            if (BaseText == 0) return StaticProperty.Right - StaticProperty.Left -2 * HttpBadRequest;

            double IsStatic = Math.Sin(BaseText * Math.PI / 180);
            double RightCurly = Math.Cos(BaseText * Math.PI / 180);

            return (StaticProperty.Height - 2 * HttpBadRequest - TitleCaps * RightCurly) / Math.Abs(IsStatic);
        }

        /// <summary>
        /// Measures People into lines; the line list, the Health list and the size are created
        /// fresh on every call. When a wildcard position is set, the line holding it may be
        /// refilled afterwards.
        /// </summary>
        internal static void GetDescription(SC_ACTION_TYPE SourceContext, FindByCommand CodeValue2, double FormattingType, TUIRectangle SnapshotAge, double SmtpPassword, bool ContinueKind, double ContentToShow, bool FunctionToken, Create People, TUIFont JobType, TAdaptativeFormats OwnerName, out TUISize ImageLinks, out OPWrapper1 EnumBraceStyle, out Health CronExpression)
        {
            ImageLinks = new TUISize(0,0);

            EnumBraceStyle = new OPWrapper1();
            CronExpression = new Health();

            double BoxHeightPlusAngles;
            // With either flag set, Create.Mode32 is measured only for its height, which
            // ReallyFindType uses as the line's vertical share. TestScope then gets the empty line
            // list, the Health list and the available length, and sets the size.
            if (ContinueKind || FunctionToken)
            {
                double Ignore;
                double MMsize = TypeOfMember.InsertImpl(SourceContext, CodeValue2, FormattingType, JobType, Create.Mode32, out Ignore).Height;
                BoxHeightPlusAngles = ReallyFindType(ref SnapshotAge, SmtpPassword, ContentToShow, MMsize);

                TypeOfMember.TestScope(SourceContext, CodeValue2, FormattingType, People, JobType, BoxHeightPlusAngles, EnumBraceStyle, out ImageLinks, FunctionToken, CronExpression, OwnerName);
            }
            else
            {
                // Without the flags the whole text becomes a single node, whose width and height
                // are filled from its measured size just after; InsertImpl's out value goes into
                // the Health list.
                EnumBraceStyle.Add(new RouterNode(People, false, 0, 0, OwnerName));
                double h1Ascent;
                ImageLinks = TypeOfMember.InsertImpl(SourceContext, CodeValue2, FormattingType, JobType, People, out h1Ascent);

                EnumBraceStyle[0].ReadBytes = ImageLinks.Width;
                EnumBraceStyle[0].Comment = ImageLinks.Height;

                BoxHeightPlusAngles = ReallyFindType(ref SnapshotAge, SmtpPassword, ContentToShow, ImageLinks.Height);
                CronExpression.Add(h1Ascent);
            }

                // A wildcard position takes two more margins from the available length, and that
                // reduced length becomes the target width for RenderClouds unless FunctionToken is
                // set.
                if (OwnerName != null && OwnerName.WildcardPos >= 0)
                {
                    BoxHeightPlusAngles -= 2 * SmtpPassword;
                    if (!FunctionToken)
                    {
                        RenderClouds(SourceContext, CodeValue2, FormattingType, JobType, BoxHeightPlusAngles, EnumBraceStyle, ref ImageLinks);
                    }
                }
        }

        /// <summary>
        /// Finds the first line node whose DynamicResult has a wildcard position and passes it to
        /// SetOffsets. If a node reached before it has no token or has formatting runs, the method
        /// returns with no change, so wildcard filling works only on plain text.
        /// </summary>
        private static void RenderClouds(SC_ACTION_TYPE CurrentHealth, FindByCommand IsPrimitive, double ReqStream, TUIFont KeepFileOpen, double SnapshotTime, OPWrapper1 Localization, ref TUISize IsPublic)
        {
            RouterNode Cloud = null;
            foreach(RouterNode RouterNode in Localization)
            {
                if (RouterNode.TokenParameter == null || RouterNode.TokenParameter.Logged.RTFRunCount > 0) return;
                if (RouterNode.DynamicResult != null && RouterNode.DynamicResult.WildcardPos >= 0)
                {
                    Cloud = RouterNode;
                    break;
                }
            }
            if (Cloud == null) return;

            SetOffsets(CurrentHealth, IsPrimitive, ReqStream, KeepFileOpen, SnapshotTime, ref IsPublic, Cloud);
        }

        /// <summary>
        /// Refills node Compress by repeating its wildcard at Pos until one more copy would make
        /// the text at least HeaderView wide. It then updates the node's text and width, tells
        /// DynamicResult of the length change, and widens LastDocument if needed. Example: "AB*C"
        /// with Pos 2 first becomes "ABC"; if "ABC" and "AB*C" measure under HeaderView but "AB**C"
        /// does not, the result is "AB*C".
        /// </summary>
        internal static void SetOffsets(SC_ACTION_TYPE FileSearch, FindByCommand FieldCount, double NextRowKey, TUIFont ForceLogLevel, double HeaderView, ref TUISize LastDocument, RouterNode Compress)
        {
            if (Compress == null) return;
            if (Compress.DynamicResult == null) return;
            int Pos = Compress.DynamicResult.WildcardPos;
            if (Pos < 0) return;

            string Original = Compress.TokenParameter.ToString();
            // The wildcard is one character, or two when NullType.AddConstant holds at Pos and a
            // next character exists; the pair is then removed and inserted together.
            string Wildcard = String.Empty + Original[Pos];
            if (NullType.AddConstant(Original, Pos) && Pos + 1 < Original.Length) Wildcard += Original[Pos + 1];

            string Toggable = Original;
            Original = Original.Remove(Pos, Wildcard.Length);

            // Result starts as the text without the wildcard and ResultWidth as the node's
            // previous width. If even that text is not narrower than HeaderView, both are kept as
            // they are.
            string Result = Original;
            double ResultWidth = Compress.ReadBytes;
            double ThisWidth;
            int Iterations = 0;
            // Each pass measures the candidate with the node's reading order; a fitting candidate
            // becomes the result and gets one more wildcard. The loop ends at the first candidate
            // that does not fit, or after 1001 measurements.
            do
            {
                double ws;
                ThisWidth = TypeOfMember.InsertImpl(FileSearch, FieldCount, NextRowKey, ForceLogLevel, new Create(new TRichString(Original), Compress.TokenParameter.WTimeout), out ws).Width;
                if (ThisWidth < HeaderView)
                {
                    Result = Original;
                    ResultWidth = ThisWidth;
                    Original = Original.Insert(Pos, Wildcard);
                }
                Iterations++;
            } while (Iterations <= 1000 && ThisWidth < HeaderView);

            Compress.TokenParameter = new Create(new TRichString(Result), Compress.TokenParameter.WTimeout);
            // DynamicResult is told of the length change at Pos: CreateSection with the number of
            // characters removed, BeginDocument with the number added. Example: "AB*C" (4)
            // becoming "AB***C" (6) calls BeginDocument(2, 2).
            if (Toggable.Length > Result.Length) Compress.DynamicResult.CreateSection(Pos, Toggable.Length - Result.Length);
            if (Toggable.Length < Result.Length) Compress.DynamicResult.BeginDocument(Pos, Result.Length - Toggable.Length);
            Compress.ReadBytes = ResultWidth;
            // The overall size only grows here; a narrower result leaves LastDocument's width as
            // it was.
            if (LastDocument.Width < ResultWidth) LastDocument.Width = ResultWidth;
         }

        /// <summary>
        /// Computes per-line x (WasSuccessful) and y (SpaceAsPlus) coordinates for the lines in
        /// Memento and returns the rectangle they cover. Both arrays are sized to the line count.
        /// Angle 0 goes to CloseHandle and any other angle to ErrorMessage3.
        /// </summary>
        internal static TUIRectangle JoinInto(out double[] WasSuccessful, out double[] SpaceAsPlus, Create ModuleCompiled, Errors CharacterClass, ref HtmlStylizer MaxDocuments, double ValueIndex, double TypeMap, TUIRectangle CreatedOnUtc, double IsInvalid, TUISize NumberToLimit, bool EndColor, bool OldPassword, double IsUnreachable, double CaseLabels, OPWrapper1 Memento, double LogsDir, TVFlxAlignment RouteData, bool HttpWebRequest)
        {
            // Vertical justify and distributed ignore LogsDir and use a line spacing factor of 1.
            double Distance = (RouteData == TVFlxAlignment.distributed || RouteData == TVFlxAlignment.justify) ? 1 : LogsDir;

            WasSuccessful = new double[Memento.Count];
            SpaceAsPlus = new double[Memento.Count];

            if (TypeMap == 0) return CloseHandle(WasSuccessful, SpaceAsPlus, CharacterClass, ref MaxDocuments, ValueIndex, ref CreatedOnUtc, IsInvalid, ref NumberToLimit, EndColor, OldPassword, ModuleCompiled.ProviderTypes, Memento, Distance);
            return ErrorMessage3(WasSuccessful, SpaceAsPlus, CharacterClass, MaxDocuments, TypeMap, ref CreatedOnUtc, IsInvalid, EndColor, IsUnreachable, CaseLabels, Memento, Distance, HttpWebRequest);
        }

        /// <summary>
        /// Lays out unrotated lines. Each y in ConcreteType is the block offset plus the line's
        /// height, and each x in ColorInHigh is the line's start. Every line advances the next one
        /// by its height times LongValue.
        /// </summary>
        private static TUIRectangle CloseHandle(double[] ColorInHigh, double[] ConcreteType,  Errors DatabaseSchema, ref HtmlStylizer Aliases, double EnableRunAs, ref TUIRectangle WrappedProxy, double UnderlyingType, ref TUISize Transition, bool FirstSegment, bool ParsedValue, bool DummyParameter, OPWrapper1 ModifierTokens, double LongValue)
        {
            double YSum = 0;
            double XMin = 0;
            // The block height keeps the last line's own height and scales the rest by the spacing
            // factor. Example: three lines of height 10, a size height of 30 and factor 1.5 give
            // 10 + 20 times 1.5 = 40, with lines starting at offsets 0, 15 and 30.
            double TotalHeight = ConcreteType.Length < 1 ? Transition.Height : ModifierTokens[ConcreteType.Length - 1].Comment + (Transition.Height - ModifierTokens[ConcreteType.Length - 1].Comment) * LongValue;

            for (int i = 0; i < ColorInHigh.Length; i++)
            {
                // AutoHideDelay puts the block at Top plus margin, Position1 centres it between
                // Top and Bottom, and any other value ends it at Bottom less margin.
                switch (DatabaseSchema)
                {
                    case Errors.AutoHideDelay:
                        ConcreteType[i] = YSum + WrappedProxy.Top + UnderlyingType + ModifierTokens[i].Comment;

                        break;

                    case Errors.Position1:
                        ConcreteType[i] = YSum + (WrappedProxy.Top + WrappedProxy.Bottom - TotalHeight) / 2 + ModifierTokens[i].Comment;
                        break;

                    default:
                        ConcreteType[i] = YSum + WrappedProxy.Bottom - UnderlyingType - TotalHeight + ModifierTokens[i].Comment;
                        break;
                }
                YSum += ModifierTokens[i].Comment * LongValue;

                // When FirstSegment is set, DummyParameter forces XamlNamespace and ParsedValue
                // forces Event7; ParsedValue wins if both are set. The forced value is also
                // written back through the ref argument, so the caller sees it.
                HtmlStylizer Alignment = Aliases;
                if (FirstSegment)
                {
                    if (DummyParameter) Aliases = Alignment = HtmlStylizer.XamlNamespace;
                    if (ParsedValue) Aliases = Alignment = HtmlStylizer.Event7;
                }
                // Event7 centres each line on its own width. XamlNamespace puts its right edge at
                // Right less margin and EnableRunAs. Any other value starts it at Left plus
                // margin, the fixed 0.72 and EnableRunAs.
                switch (Alignment)
                {
                    case HtmlStylizer.Event7:
                        ColorInHigh[i] = (WrappedProxy.Left + WrappedProxy.Right - ModifierTokens[i].ReadBytes) / 2;
                        break;

                    case HtmlStylizer.XamlNamespace:
                        ColorInHigh[i] = WrappedProxy.Right -UnderlyingType- ModifierTokens[i].ReadBytes - EnableRunAs;
                        break;


                    default:
                        ColorInHigh[i] = WrappedProxy.Left + UnderlyingType + 0.72 + EnableRunAs;
                        break;
                }

                // XMin tracks the leftmost line start, which becomes the left edge of the returned
                // rectangle.
                if (i == 0 || XMin > ColorInHigh[i]) XMin = ColorInHigh[i];
            }

            // The rectangle uses the full size width whatever the alignment. Its top is the first
            // line's y less its height, or Top plus margin when there are no lines.
            return new TUIRectangle(XMin, ConcreteType.Length < 1 ? WrappedProxy.Top + UnderlyingType : ConcreteType[0] - ModifierTokens[0].Comment, Transition.Width, TotalHeight);
        }

        /// <summary>
        /// Lays out rotated lines. A first pass finds each line's y from the vertical alignment and
        /// its x from the heights of earlier lines, tracking extents to get the shift MinX. A
        /// second pass applies MinX and unites the per-line boxes from WarningDisable into the
        /// returned rectangle.
        /// </summary>
        private static TUIRectangle ErrorMessage3(double[] FastDecode, double[] InfoMessages,  Errors RegularExit, HtmlStylizer ChildrenTokens, double ImportsClauses, ref TUIRectangle IsFatalEnabled, double AddressType, bool ValueInt, double DefaultLabel, double IsGetter, OPWrapper1 Friend, double CommandName, bool TypeName)
        {
            HtmlStylizer RealRotation = ChildrenTokens;
            // With ValueInt set, the alignment comes from the angle. Exactly 90, and angles that
            // are neither positive nor -90, give XamlNamespace; other positive angles and -90 give
            // NButton.
            if (ValueInt)
            {
                if (ImportsClauses == 90) RealRotation = HtmlStylizer.XamlNamespace;
                else if (ImportsClauses > 0) RealRotation = HtmlStylizer.NButton;
                else if (ImportsClauses != -90) RealRotation = HtmlStylizer.XamlNamespace;
                else RealRotation = HtmlStylizer.NButton;

                // TypeName then turns XamlNamespace into NButton, and turns the member whose
                // underlying value is 0 into XamlNamespace.
                if ((TypeName))
                {
                    if (RealRotation == HtmlStylizer.XamlNamespace) RealRotation = HtmlStylizer.NButton;
                    else if ((int)RealRotation == 0) RealRotation = HtmlStylizer.XamlNamespace;
                }
            }

            double XRes = 0;
            double MaxDist = 0;
            double MaxX = 0;
            double MinX = 0;
            double Aux;
            double Aux2;
            for (int i = 0; i < Friend.Count; i++)
            {
                // FirstBox is the line's vertical extent: its width times DefaultLabel, made
                // positive, plus its height times IsGetter.
                double AngledMargin = Friend[i].Comment * IsGetter;
                double FirstBox = Math.Abs(Friend[i].ReadBytes * DefaultLabel) + AngledMargin;

                // AutoHideDelay anchors at Top plus margin plus that extent, Position1 centres it,
                // and any other value anchors at Bottom less margin.
                switch (RegularExit)
                {
                    case Errors.AutoHideDelay:
                        InfoMessages[i] = IsFatalEnabled.Top + AddressType + FirstBox;
                        break;
                    case Errors.Position1:
                        InfoMessages[i] = (IsFatalEnabled.Top + IsFatalEnabled.Bottom + FirstBox) / 2;
                        break;
                    default:
                        InfoMessages[i] = IsFatalEnabled.Bottom - AddressType;
                        break;
                }
                // For negative angles the anchor moves up by the extent, so y marks the other end
                // of the line.
                if (ImportsClauses < 0) InfoMessages[i] -= FirstBox;

                double OtherBoxWidth = Friend[i].ReadBytes * IsGetter;
                double OtherBoxMargin = Friend[i].Comment * DefaultLabel;

                // From the second line on, x advances by a line height divided by DefaultLabel:
                // the current line's height for positive angles, the previous line's otherwise.
                // The y difference from the first line is then turned into an x offset, so lines
                // anchored higher or lower shift sideways.
                if (i > 0)
                {
                    int Previous = ImportsClauses > 0 ? i : i - 1;
                    double OverFlow = Friend[Previous].Comment / DefaultLabel;
                    XRes += OverFlow;
                }
                FastDecode[i] = XRes;
                if (i > 0)
                {
                    FastDecode[i] += (InfoMessages[0] - InfoMessages[i]) * IsGetter / DefaultLabel;
                }

                // XamlNamespace keeps the largest right extent and shifts it to end at Right less
                // margin. The default keeps the smallest left extent and moves it to Left plus
                // margin. Event7 tracks both and, on the last line, centres the span, offset by
                // the first line's height or width depending on the sign of the angle.
                switch (RealRotation)
                {
                    case HtmlStylizer.XamlNamespace:
                        Aux = FastDecode[i] + OtherBoxWidth;
                        if (Aux > MaxX || i == 0)
                        {
                            MaxX = Aux;
                            MinX = IsFatalEnabled.Right - AddressType - Aux;
                        }
                        break;
                    case HtmlStylizer.Event7:

                        Aux = FastDecode[i] + OtherBoxWidth;
                        if (Aux > MaxX || i == 0) MaxX = Aux;

                        Aux2 = FastDecode[i] - Math.Abs(OtherBoxMargin);
                        if (Aux2 < MaxDist || i == 0) MaxDist = Aux2;

                        if (i == Friend.Count - 1)
                        {
                            if (ImportsClauses > 0)
                            {
                                double Offset = Friend[0].Comment * DefaultLabel;

                                MinX = (IsFatalEnabled.Left + IsFatalEnabled.Right - (MaxX - MaxDist)) / 2 + Offset;
                            }
                            else
                            {
                                double Offset = Friend[0].ReadBytes * IsGetter;
                                MinX = (IsFatalEnabled.Left + IsFatalEnabled.Right + (MaxX - MaxDist)) / 2 - Offset;
                            }
                        }
                        break;

                    default:

                        Aux2 = FastDecode[i] - Math.Abs(OtherBoxMargin);

                        if (Aux2 < MaxDist || i == 0)
                        {
                            MaxDist = Aux2;
                            MinX = IsFatalEnabled.Left + AddressType - Aux2;
                        }
                        break;
                }
            }

            double MinXRes = 0;
            double MinYRes = 0;
            double MaxXRes = 0;
            double MaxYRes = 0;
            // x values become absolute by adding MinX, and the first line's box seeds the bounds
            // that later lines widen.
            for (int i = 0; i < Friend.Count; i++)
            {
                FastDecode[i] += MinX;

                double OtherBoxWidth = Friend[i].ReadBytes * IsGetter;
                double OtherBoxMargin = Friend[i].Comment * DefaultLabel;
                double AngledMargin = Friend[i].Comment * IsGetter;
                double FirstBox = Friend[i].ReadBytes * DefaultLabel;

                if (i == 0)
                {
                    WarningDisable(FastDecode[i], InfoMessages[i], ImportsClauses, OtherBoxWidth, OtherBoxMargin, AngledMargin, FirstBox, out MinXRes, out MinYRes, out MaxXRes, out MaxYRes);
                }
                else
                {
                    double m_MinXRes, m_MinYRes, m_MaxXRes, m_MaxYRes;

                    WarningDisable(FastDecode[i], InfoMessages[i], ImportsClauses, OtherBoxWidth, OtherBoxMargin, AngledMargin, FirstBox, out m_MinXRes, out m_MinYRes, out m_MaxXRes, out m_MaxYRes);

                    MinXRes = Math.Min(MinXRes, m_MinXRes);
                    MaxXRes = Math.Max(MaxXRes, m_MaxXRes);
                    MinYRes = Math.Min(MinYRes, m_MinYRes);
                    MaxYRes = Math.Max(MaxYRes, m_MaxYRes);
                }
                // For negative angles y and x move by the line's angled margins after its box is
                // taken, so the bounds use the values before this move.
                if (ImportsClauses < 0)
                {
                    InfoMessages[i] += AngledMargin;
                    FastDecode[i] += OtherBoxMargin;
                }
            }

            return TUIRectangle.FromLTRB(MinXRes, MinYRes, MaxXRes, MaxYRes);
        }

        /// <summary>
        /// Gives one rotated line's box. Restore and AttemptedValue are the anchor x less the
        /// absolute margin and plus the width. Above 0, IDontWork is SpanColor less ColumnName and
        /// Account and BlendMode is SpanColor; otherwise IDontWork is SpanColor and BlendMode is
        /// SpanColor less ColumnName plus Account.
        /// </summary>
        private static void WarningDisable(double MaxTimeToLive, double SpanColor, double WarningAssert, double LastCheckpoint, double ExpiredMessage, double Account, double ColumnName, out double Restore, out double IDontWork, out double AttemptedValue, out double BlendMode)
        {
            Restore = MaxTimeToLive - Math.Abs(ExpiredMessage);
            AttemptedValue = MaxTimeToLive + LastCheckpoint;

            if (WarningAssert > 0)
            {
                IDontWork = SpanColor - ColumnName - Account;
                BlendMode = SpanColor;
            }
            else
            {
                IDontWork = SpanColor;
                BlendMode = SpanColor - ColumnName + Account;
            }
        }

        /// <summary>
        /// Draws one line a word at a time, spreading the leftover width evenly between words. The
        /// line is first reordered by OnLoad, then cut after each space, so every word but the last
        /// keeps its trailing space: "ab cd e" gives "ab ", "cd " and "e".
        /// </summary>
        private static void GetHistory(ExcelFile LookupIndex, SC_ACTION_TYPE Expires, FindByCommand Favorited, double SourceBarValue, bool WriteLineImpl,  TUIFont CairoColor, TUITextDecoration CopyMerged, TUIColor CurrentPalette,  double HasLayout, double UseRegex, TUIRectangle DbAccessor, double StrokeText, Create LocalEndPoint, double AssetFilenames, double ExpirationDate, bool DateTime3, TAdaptativeFormats LineTrackers)
        {
            List<TRichString> Thiswords = new List<TRichString>();
            // OnLoad receives 1 / SourceBarValue as the scale for any fonts it adds for
            // unformatted characters.
            Create CurrentWorkspace = OnLoad(LocalEndPoint, WriteLineImpl, LookupIndex, CairoColor, CopyMerged, CurrentPalette, 1 / SourceBarValue);

            string Cmess = CurrentWorkspace.Logged.Value;
            int Lastt = 0;
            int current = 0;

            while ((current = Cmess.IndexOf(' ', Lastt)) >= 0)
            {
                Thiswords.Add(CurrentWorkspace.Logged.Substring(Lastt, current - Lastt + 1));
                Lastt = current + 1;
            }

            // Text after the last space becomes the final word; text ending in a space adds no
            // empty word.
            if (Lastt < Cmess.Length) Thiswords.Add(CurrentWorkspace.Logged.Substring(Lastt));

            double ThisWidth;
            double ThisFont = AssetFilenames;
            double ExtraSpaces = 0;
            // The gap after each word is the rectangle width less 2, both margins and the line
            // width, divided by the number of gaps. Example: width 200, margin 3, line width 150
            // and three words give (200 - 2 - 6 - 150) / 2 = 21. A single word leaves the gap at
            // 0.
            if (Thiswords.Count - 1 > 0) ExtraSpaces = (DbAccessor.Width - 2 - 2 * StrokeText - ThisFont) / (Thiswords.Count - 1);

            double RectPos = DbAccessor.Left + 1 + StrokeText;
            // A single word in distributed mode is centred instead of starting at the left margin.
            if (Thiswords.Count == 1 & DateTime3) RectPos = (DbAccessor.Left + DbAccessor.Right - ThisFont) / 2;
            for (int i = 0; i < Thiswords.Count; i++)
            {
                Create ThisWord = new Create(Thiswords[i], CurrentWorkspace.WTimeout);
                // Each word is drawn unrotated with factor 1. x then advances by the word's
                // measured width through EmitToField with the line's reading order, and a gap that
                // is not positive is not added.
                TestOutMerge(LookupIndex, Expires, Favorited, SourceBarValue, CairoColor, CopyMerged, CurrentPalette, RectPos, AssetFilenames, HasLayout, UseRegex, ThisWord, 0, ExpirationDate, LineTrackers, 1);
                double Width = TypeOfMember.InsertImpl(Expires, Favorited, SourceBarValue, CairoColor, ThisWord, out ThisWidth).Width;
                RectPos += Expires.EmitToField(Width, CurrentWorkspace.WriteUserEvent());
                if (ExtraSpaces > 0) RectPos += ExtraSpaces;
            }
        }

        /// <summary>
        /// Draws one line at x TextAlignment and y MinifyOutput plus SiteBase. Plain text goes
        /// through RemoveSeats; text with runs goes through SetGamma or Translate, with per-run
        /// fonts, colors and y positions. Shortened below 1 draws with a smaller font, and an empty
        /// line draws nothing.
        /// </summary>
        internal static void TestOutMerge(ExcelFile Abstract, SC_ACTION_TYPE OperatorName, FindByCommand StartOffset, double Collection, TUIFont RequestCount, TUITextDecoration WrappedMap, TUIColor IsLarge, double TextAlignment, double StepExpression, double MinifyOutput, double SiteBase, Create MainRuleSet, double IsNull, double TokenId, TAdaptativeFormats Screen,  double Shortened)
        {
            if (MainRuleSet.Logged.Length == 0) return;

            // A nonzero angle brackets drawing with AndTest and Test0x0; Test0x0 sits in finally,
            // so it runs even if drawing throws. EqualityTests receives the position and the
            // angle.
            if (IsNull != 0) OperatorName.AndTest();
            try
            {
                if (IsNull != 0) OperatorName.EqualityTests(TextAlignment, MinifyOutput, IsNull);


                using (TUIBrush Local_TextBrush = TUISolidBrush.Create(IsLarge))
                {
                    if (MainRuleSet.Logged.RTFRunCount == 0)
                    {
                        // The smaller font is a new object owned here and disposed by the using
                        // block; the caller's font is never disposed.
                        if (Shortened < 1)
                        {
                            using (TUIFont MachineScaledFont = MaxLinesTest(RequestCount, Shortened))
                            {
                                RemoveSeats(OperatorName, MachineScaledFont, WrappedMap, TextAlignment, MinifyOutput, StepExpression, SiteBase, MainRuleSet, Screen, Local_TextBrush);
                            }
                            return;
                        }

                        RemoveSeats(OperatorName, RequestCount, WrappedMap, TextAlignment, MinifyOutput, StepExpression, SiteBase, MainRuleSet, Screen, Local_TextBrush);
                        return;
                    }

                    // For rich text the smaller font is disposed in finally only when it is a new
                    // object and not the caller's RequestCount.
                    TUIFont Local_ScaledFont = RequestCount;

                    if (Shortened < 1) Local_ScaledFont = MaxLinesTest(RequestCount, Shortened);
                    try
                    {

                        // When ResultType is set, the whole rich string goes to SetGamma with four
                        // callbacks: a font lookup scaled by Collection, the style factor and
                        // Shortened; decoration conversion; a y position for each font; and color
                        // resolution through AssertName.
                        if (OperatorName.ResultType)
                        {
                            // The y passed is the line's y plus SiteBase, less the difference
                            // between the line's stored value TokenId and SeqToTypeArray of the
                            // font. Segments in other fonts are therefore shifted by how their
                            // value differs.
                            OperatorName.SetGamma(MainRuleSet, Local_ScaledFont, WrappedMap, null, Local_TextBrush, ref TextAlignment, MinifyOutput + SiteBase - (TokenId - OperatorName.SeqToTypeArray(Local_ScaledFont)), false, StepExpression,
                                new ShellService(delegate(TFlxFont DigitsValue)
                                {
                                    MyWrapper DateTime = new MyWrapper(DigitsValue.Style);
                                    return StartOffset.FindTypeMapFor(DigitsValue, (Collection * DateTime.UsingString) * Shortened);
                                },
                                delegate(TFlxFont DigitsValue)
                                {
                                    return ExcelFont.ConvertTextDecoration(DigitsValue);
                                },
                                delegate(TUIFont ClientApp, TFlxFontStyles TimeLocked)
                                {
                                    MyWrapper DateTime = new MyWrapper(TimeLocked);
                                    return MinifyOutput + DateTime.ParseAsset(OperatorName, ClientApp) - (TokenId - OperatorName.SeqToTypeArray(ClientApp));
                                },
                                delegate(TExcelColor IsSparse)
                                {
                                    return AssertName(Abstract, IsSparse);
                                }));
                            return;
                        }

                        // Otherwise Translate hands over each piece with its font. A null font
                        // draws the piece with the line's scaled font, decoration and brush; other
                        // pieces get their own font, decoration and a solid brush that is disposed
                        // after drawing.
                        MainRuleSet.Translate(true, delegate(string IsCheckable, TFlxFont MessageLog)
                                                        {
                                                            Create ModuleIsDebug = new Create((TRichString) IsCheckable, MainRuleSet.WriteUserEvent());
                                                            if (MessageLog == null)
                                                            {
                                                                OperatorName.OnMouseDown(ModuleIsDebug, Local_ScaledFont, WrappedMap, Local_TextBrush, ref TextAlignment, ((MinifyOutput + SiteBase) - (TokenId - OperatorName.SeqToTypeArray(Local_ScaledFont))), true, StepExpression, null);
                                                                return;
                                                            }


                                                            MyWrapper DateTime = new MyWrapper(MessageLog.Style);

                                                            // Per-run fonts are scaled by Collection times the
                                                            // style's UsingString factor times Shortened, the
                                                            // same rule as the SetGamma font callback.
                                                            TUIFont MachineScaledFont = StartOffset.FindTypeMapFor(MessageLog, (Collection*DateTime.UsingString)*Shortened);
                                                            TUITextDecoration Cdecor = ExcelFont.ConvertTextDecoration(MessageLog);

                                                            using (TUIBrush CBrush = TUISolidBrush.Create(AssertName(Abstract, MessageLog.Color)))
                                                            {
                                                                OperatorName.OnMouseDown(ModuleIsDebug, MachineScaledFont, Cdecor, CBrush, ref TextAlignment, MinifyOutput + DateTime.ParseAsset(OperatorName, MachineScaledFont) - (TokenId - OperatorName.SeqToTypeArray(MachineScaledFont)), true, StepExpression, null);
                                                            }
                                                        });
                    }
                    finally
                    {
                        if (Local_ScaledFont != RequestCount && Local_ScaledFont != null) Local_ScaledFont.Dispose();
                    }
                }
            }
            finally
            {
                if (IsNull != 0) OperatorName.Test0x0();
            }
        }

        private static TUIFont MaxLinesTest(TUIFont HasArglist, double EditMode)
        {
            // The new size is the original times EditMode less 0.1, never below 1 point, so 10 pt
            // at 0.5 gives 4.9 pt. The caller must dispose the returned font.
            double Size = HasArglist.SizeInPoints * EditMode - 0.1;
            if (Size < 1) Size = 1;
            return TUIFont.Create(HasArglist.Name, Size, HasArglist.Style);
        }

        /// <summary>
        /// Draws plain text at y HasSetter plus InsertBanner. When Easting lists separators the
        /// text goes piece by piece through BeginLoad; otherwise it is drawn in one OnMouseDown
        /// call.
        /// </summary>
        private static void RemoveSeats(SC_ACTION_TYPE DoubleN, TUIFont ConsumerId, TUITextDecoration ButtonWidget, double AFloat, double HasSetter, double Address1, double InsertBanner, Create BsonArray, TAdaptativeFormats Easting, TUIBrush KeyContainer)
        {
            if (Easting == null || Easting.Separators == null || Easting.Separators.Length == 0)
            {
                DoubleN.OnMouseDown(BsonArray, ConsumerId, ButtonWidget, KeyContainer, ref AFloat, HasSetter + InsertBanner, false, Address1, null);
                return;
            }

            BeginLoad(DoubleN, Easting, (String)BsonArray.Logged, ConsumerId, ButtonWidget, KeyContainer, AFloat, HasSetter + InsertBanner, Address1, BsonArray.WriteUserEvent(), BsonArray.WTimeout);
        }

        /// <summary>
        /// Draws the text between separators and advances x after each piece by the width of the
        /// piece plus its separator character, so the separator takes space but is not drawn. A
        /// separator at or past the end of the text stops the loop.
        /// </summary>
        private static void BeginLoad(SC_ACTION_TYPE DebugMessages, TAdaptativeFormats IndexBounds, string Schemas, TUIFont EncodeMessage, TUITextDecoration OpenIdChannel, TUIBrush IsPublic, double SchedulerName, double Remaining, double ImageName, TFlxReadingOrder ConferenceDao, TFlxReadingOrder UpVotes)
        {
            int WordStart = 0;

            foreach (TCharAndPos CharAndPos in IndexBounds.Separators)
            {
                if (CharAndPos.Pos >= Schemas.Length) break;

                // Example: "ab,cd" with a separator at 2 draws "ab", advances by the width of
                // "ab,", and the final step draws "cd".
                string PreSelect = Schemas.Substring(WordStart, CharAndPos.Pos - WordStart);
                Create PreSelectT = new Create((TRichString)PreSelect, UpVotes);
                DebugMessages.OnMouseDown(PreSelectT, EncodeMessage, OpenIdChannel, IsPublic, ref SchedulerName, Remaining, false, ImageName, null);

                Create PreSelectT2 = new Create((TRichString)(PreSelect + Schemas[CharAndPos.Pos]), UpVotes);
                double Width = DebugMessages.GetEventRecord(PreSelectT2, EncodeMessage, null).Width;
                SchedulerName += DebugMessages.EmitToField(Width, ConferenceDao);

                WordStart = CharAndPos.Pos + 1;
                // When NullType.AddConstant holds at the separator position, the character after
                // it is skipped as well.
                if (WordStart - 1 < Schemas.Length && NullType.AddConstant(Schemas, WordStart - 1)) WordStart++;

            }
            // Only a remainder that is not empty is drawn.
            Create NaturalWord = new Create((TRichString)Schemas.Substring(WordStart), UpVotes);
            if (WordStart < Schemas.Length) DebugMessages.OnMouseDown(NaturalWord, EncodeMessage, OpenIdChannel, IsPublic, ref SchedulerName, Remaining, false, ImageName, null);
        }

        /// <summary>
        /// Draws every laid-out line of ErrorException inside Confidence. It does so only if
        /// IsInstance overlaps EraseSelection horizontally and BuilderStack and EraseSelection
        /// share a real area. Line i is drawn at x Processes[i] and y Recoverable[i] plus any
        /// vertical spreading, with ButtonToolTip[i] as its stored per-line value.
        /// </summary>
        internal static void HandleLineEnd(ExcelFile IntoKeyword, SC_ACTION_TYPE MaxLevel, FindByCommand IsNotId, double TotalSize, bool WriterList, ref TUIRectangle Confidence, ref TUIRectangle EraseSelection, ref TUIRectangle BuilderStack, ref TUIRectangle IsInstance, double OtherValue, THFlxAlignment IncludeDeleted, TVFlxAlignment NameKey, double PauseSession, TUIColor MaxDistance, MyWrapper LastLine, Create ParentControls, TUISize TryStart, OPWrapper1 ErrorException, TUIFont CorModule2, TUITextDecoration NewRangeStart, Health ButtonToolTip, double[] Processes, double[] Recoverable, double RandomGuid)
        {
            TUIRectangle NewRect = Confidence;
            if (IsInstance.Right > EraseSelection.Left && IsInstance.Left < EraseSelection.Right && SetSnapshot(BuilderStack, EraseSelection, out NewRect))
            {
                double LastHeight = 0;
                int AnglesCount = ErrorException.Count;
                // Vertical justify or distributed spreads the leftover height over the gaps
                // between lines. Example: height 100, text height 60, margin 2 and three lines
                // give (100 - 60 - 4) / 2 = 18, so the lines move down by 0, 18 and 36.
                if (NameKey == TVFlxAlignment.justify || NameKey == TVFlxAlignment.distributed)
                {
                    if (AnglesCount > 1) LastHeight = (Confidence.Height - TryStart.Height - 2 * OtherValue) / (AnglesCount - 1);
                }

                const double Tolerance = 0.0001;

                // If BuilderStack contains IsInstance within 0.0001, EraseSelection goes to
                // SetFinalize. Otherwise angles 0 and 90 use the intersection, and other angles
                // use the intersection's vertical span with EraseSelection's horizontal span.
                if (BuilderStack.Left - Tolerance <= IsInstance.Left && BuilderStack.Right + Tolerance >= IsInstance.Right &&
                    BuilderStack.Top - Tolerance <= IsInstance.Top && BuilderStack.Bottom + Tolerance >= IsInstance.Bottom)
                {
                    MaxLevel.SetFinalize(EraseSelection);
                }
                else if (PauseSession == 0 || PauseSession == 90) MaxLevel.SetFinalize(NewRect);
                else MaxLevel.SetFinalize(TUIRectangle.FromLTRB(EraseSelection.Left, NewRect.Top, EraseSelection.Right, NewRect.Bottom));

                double ShiftTop = 0;
                for (int i = 0; i < AnglesCount; i++)
                {
                    RouterNode Angle = ErrorException[i];
                    // Only unrotated lines get word-by-word spacing: justified lines with the flag set,
                    // and distributed lines. All other lines are drawn as a whole after reordering.
                    if (PauseSession == 0 && (IncludeDeleted == THFlxAlignment.justify && Angle.AddValue || IncludeDeleted == THFlxAlignment.distributed))
                    {

                        // The word-by-word path resets SetFinalize to the intersection for each
                        // line, and GetHistory does its own reordering.
                        MaxLevel.SetFinalize(NewRect);
                        GetHistory(IntoKeyword, MaxLevel, IsNotId, TotalSize, WriterList, CorModule2, NewRangeStart, MaxDistance,
                            Recoverable[i] + ShiftTop, LastLine.ParseAsset(MaxLevel, CorModule2), Confidence, OtherValue, Angle.TokenParameter, Angle.ReadBytes, ButtonToolTip[i],
                            IncludeDeleted == THFlxAlignment.distributed, Angle.DynamicResult);
                    }
                    else
                    {
                        // The whole-line path reorders the line here with OnLoad, scaling any new
                        // fonts by 1 / TotalSize, and draws it at the line's angle with factor
                        // RandomGuid.
                        TestOutMerge(IntoKeyword, MaxLevel, IsNotId, TotalSize, CorModule2, NewRangeStart, MaxDistance, Processes[i], Angle.ReadBytes,
                            Recoverable[i] + ShiftTop, LastLine.ParseAsset(MaxLevel, CorModule2), OnLoad(Angle.TokenParameter, WriterList, IntoKeyword, CorModule2, NewRangeStart, MaxDistance, 1 / TotalSize),
                            PauseSession, ButtonToolTip[i], Angle.DynamicResult, RandomGuid);
                    }
                    // ShiftTop grows by the spreading step after every line, whichever path drew
                    // it.
                    ShiftTop += LastHeight;
                }
            }
        }
        #endregion
    }
}
