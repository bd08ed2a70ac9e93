/*
 * Lays out, formats and paints chart labels, tick marks and series, and rescales 100%-stacked
 * series into percentages. For each label, OfEventType gets the text through NormalizeUri, works
 * out alignment from the rotation, and measures a label box with CompareBinding. It then shifts
 * that box, grows the bounds held in CompilerOptions and draws the background and the text. The
 * ref text and color arguments carry the next position's text between calls, so callers must keep
 * them across consecutive positions. FlushTest paints series one options group at a time, sharing
 * stacked sums and state within each group. ContainsPath overwrites DataValues with percentages
 * after taking a copy of the originals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FlexCel.Core;

using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace FlexCel.Render
{
		internal partial class NLogEvents : PortableServer
		{
			#region Paint

            /// <summary>
            /// Lays out and paints one label. It can return early with nothing drawn, either
            /// because TestTake2 skips this position or because it sets CompilerOptions.Offset to
            /// 45 and asks to be called again. BITMAPFILEHEADER, VersionOne and ControllerId are
            /// caller-held state across calls. VersionOne and ControllerId receive the text and
            /// color for Location + step. If the caller then advances Location by that step, the
            /// next call reuses them instead of formatting again.
            /// </summary>
            private void OfEventType(TraceModule register, JsonException DataErrorMessage, TUIRectangle StrokeColor, TUIRectangle subSetWindow, UserCast CompilerOptions, UserCast HtmlError, TUIBrush UsersData, double TransparentColor, bool IsExpired, TUIFont FaceColor, TUITextDecoration QueryString, TUISize PathEncoding, double manipulator, int Location, int SpriteCssClass, double BtncAlg, double OptionsArrowUp, ref string BITMAPFILEHEADER, ref string VersionOne, ref TUIColor ControllerId, bool lastDocument)
            {
                // TestTake2 decides whether this position is skipped and also yields the step,
                // which later sets how many slots the label box spans.
                int startSubF;
                if (TestTake2(CompilerOptions, Location, out startSubF))
                {
                    return;
                }
                // XOR: true when exactly one of IsExpired and HtmlError.SdkVersion is set. For
                // example, both true gives false.
                bool descendingNumber = IsExpired ^ HtmlError.SdkVersion;
                TUIColor otherColor;
                string otherF;

                // Only the first position formats its own text. Later positions take what the
                // previous call left in VersionOne and ControllerId.
                if (Location == 0)
                {
                    NormalizeUri(CompilerOptions, Location, SpriteCssClass, "\n", BtncAlg, out otherColor, out otherF);
                }
                else
                {
                    otherF = VersionOne;
                    otherColor = ControllerId;
                }
                // Formats the text for the next position and stores it in the ref arguments for
                // the following call. The "\n" separator means multi-column rows are joined in
                // reverse column order.
                NormalizeUri(CompilerOptions, Location + startSubF, SpriteCssClass, "\n", BtncAlg, out ControllerId, out VersionOne);


                // Defaults when NativeColor is set are centered horizontally and top or bottom by
                // IsExpired. Otherwise they are left or right and centered vertically.
                THFlxAlignment hAlign = THFlxAlignment.center;
                TVFlxAlignment vAlign = IsExpired ? TVFlxAlignment.top : TVFlxAlignment.bottom;

                if (!CompilerOptions.NativeColor)
                {
                    hAlign = IsExpired ? THFlxAlignment.right : THFlxAlignment.left;
                    vAlign = TVFlxAlignment.center;
                }

                bool isStr;
                // The rotation comes from EventReaderId when present, else from Offset. isStr
                // records whether EventReaderId supplied it.
                int angleRot = VisitSource(CompilerOptions, out isStr);
                bool isOrTop;
                // ddx starts at half the span, which centers the label. Rotated text anchored to
                // one side moves it to 0 or to the full span.
                double angleD = Math.Abs(OptionsArrowUp);
                double ddx = angleD / 2;
                double angle = GetMoreMessage.GetReason(angleRot, out isOrTop, false);

                if (CompilerOptions.NativeColor)
                {
                    // At 0 degrees both posSide and negSide are false, so the defaults stay. For
                    // example, angle 45 with descendingNumber false makes negSide true; with
                    // CompilerOptions.SdkVersion false that gives left alignment and ddx 0.
                    if (angle != 90 && angle != -90)
                    {
                        bool posSide = angle > 0 && descendingNumber || angle < 0 && !descendingNumber;
                        bool negSide = angle > 0 && !descendingNumber || angle < 0 && descendingNumber;
                        if (posSide && !CompilerOptions.SdkVersion || negSide && CompilerOptions.SdkVersion)
                        {
                            hAlign = THFlxAlignment.right;
                            ddx = angleD;
                        }
                        else if (posSide && CompilerOptions.SdkVersion || negSide && !CompilerOptions.SdkVersion)
                        {
                            hAlign = THFlxAlignment.left;
                            ddx = 0;
                        }
                    }
                    else if (!IsExpired)
                    {
                        vAlign = TVFlxAlignment.bottom;
                    }
                }
                else if (angle != 90 && angle != -90)
                {
                    bool posSide = angle > 0 && descendingNumber || angle < 0 && !descendingNumber;
                    bool negSide = angle > 0 && !descendingNumber || angle < 0 && descendingNumber;
                    if (posSide && !CompilerOptions.SdkVersion || negSide && CompilerOptions.SdkVersion)
                    {
                        vAlign = TVFlxAlignment.top;
                        ddx = 0;
                    }
                    else if (posSide && CompilerOptions.SdkVersion || negSide && !CompilerOptions.SdkVersion)
                    {
                        vAlign = TVFlxAlignment.bottom;
                        ddx = angleD;
                    }
                }
                else if (!IsExpired)
                {
                    hAlign = THFlxAlignment.right;
                }

                // Sine and cosine are computed once in radians and shared by the positioning
                // helpers below.
                double sinAngle = Math.Sin(angle * Math.PI / 180);
                double cosAngle = Math.Cos(angle * Math.PI / 180);
                MessageHeader convDelegate = MessageHeader.Splorg;
                PosterizePixel nextPixel = PosterizePixel.StartedDialog;
                // Converts the chosen alignments into the forms GroupContains expects.
                // b_inheritWidth comes only from the horizontal alignment.
                GetMoreMessage.SerializeNull(hAlign, ref convDelegate, out bool b_inheritWidth);
                GetMoreMessage.CreateBranch(vAlign, angle, ref nextPixel);

                int start = startSubF;
                // Measures the label box and the laid-out text. remtitles holds the lines, and its
                // Count decides whether anything is drawn.
                TUIRectangle labelrect = CompareBinding(register, DataErrorMessage, StrokeColor, CompilerOptions, HtmlError, TransparentColor, FaceColor, PathEncoding, manipulator, descendingNumber, start, ddx, angleD, otherF, angle, isOrTop, out HomeView label, out TUISize textSize, out OffOnConverter remtitles, out Preferences prefs);
                // Retry with a box four slots wide instead of one, but only when
                // remtitles.Comparison is set, the previous and next texts are both empty, and the
                // step is 1.
                if (remtitles.Comparison && string.IsNullOrEmpty(BITMAPFILEHEADER) && string.IsNullOrEmpty(VersionOne) && startSubF == 1)
                {
                    start = 4;
                    labelrect = CompareBinding(register, DataErrorMessage, StrokeColor, CompilerOptions, HtmlError, TransparentColor, FaceColor, PathEncoding, manipulator, descendingNumber, start, ddx, angleD, otherF, angle, isOrTop, out label, out textSize, out remtitles, out prefs);
                }

                // Stored after the retry check, so the next call sees this label's text as the
                // previous one.
                BITMAPFILEHEADER = otherF;
                if (remtitles.Count > 0)
                {
                    // On the last pass, labels flagged by Comparison with no explicit rotation
                    // switch Offset to 45 and stop. The caller can then repaint them rotated. The
                    // Offset == 45 test lets this happen only once.
                    if ((remtitles.Comparison && !isStr && !(CompilerOptions.Offset == 45)) && lastDocument)
                    {
                        CompilerOptions.Offset = 45;
                        return;
                    }

                    double[] xArray;
                    double[] yArray;
                    // Computes the rotated text box and the per-line x/y positions that the later
                    // steps shift and draw.
                    TUIRectangle rect = SourceObject.GroupContains(out xArray, out yArray, label, nextPixel, ref convDelegate, 0, angle, labelrect, 0, textSize, b_inheritWidth, isOrTop, sinAngle, cosAngle, remtitles, Conflict.Linespacing, vAlign, false);
                    rect = TestOrNull(CompilerOptions, IsExpired, PathEncoding, rect, labelrect, ref xArray, ref yArray);

                    // Bounds in ConditionFalse grow to this box before MockIBots adjusts it.
                    // Inside grows to the adjusted box afterwards.
                    RemoveFile(ref CompilerOptions.ConditionFalse, rect);
                    rect = MockIBots(register, CompilerOptions, HtmlError, rect, remtitles, sinAngle, cosAngle, ref xArray, ref yArray);
                    SerializeEnum(register, StrokeColor, CompilerOptions, UsersData, rect);
                    RemoveFile(ref CompilerOptions.Inside, rect);
                    SourceObject.GetConnection(Conflict, register.GoodXri, DataErrorMessage, EscapeChar, TypeIdentity, rect, StrokeColor, rect, rect, 0, hAlign, vAlign, angle, otherColor, new GetQuery(TFlxFontStyles.None), textSize, remtitles, FaceColor, QueryString, prefs, xArray, yArray, 1);
                }
            }

            /// <summary>
            /// Fills the label's background with the brush only when EventReaderId exists, its
            /// BackgroundMode is Opaque, and the box overlaps DigitsValue. Boxes that merely share
            /// an edge count as not overlapping, for example IsInReplace.Right equal to
            /// DigitsValue.Left.
            /// </summary>
            private static void SerializeEnum(TraceModule NameSuffix, TUIRectangle DigitsValue, UserCast OriginalString, TUIBrush TypeKeyword, TUIRectangle IsInReplace)
            {
                if (OriginalString.EventReaderId != null && OriginalString.EventReaderId.BackgroundMode == TBackgroundMode.Opaque)
                {
                    if (IsInReplace.Right <= DigitsValue.Left) return;
                    if (IsInReplace.Left >= DigitsValue.Right) return;
                    if (IsInReplace.Top >= DigitsValue.Bottom) return;
                    if (IsInReplace.Bottom <= DigitsValue.Top) return;
                    NameSuffix.GoodXri.LengthIs2(TypeKeyword, IsInReplace);
                }
            }

            /// <summary>
            /// Passes an offset to StripNamespace for the box and point arrays in two cases. With
            /// NativeColor and not Forwarders, dy is -(Contacts.Height + 1.6 ×
            /// HttpNotFound.Height); for example, heights 10 and 5 give dy -18. With neither
            /// NativeColor nor Forwarders set... more precisely, with NativeColor unset and
            /// Forwarders set, dx is -(Contacts.Width + 2 × HttpNotFound.Width). In the other two
            /// combinations the box is returned as given.
            /// </summary>
            private static TUIRectangle TestOrNull(UserCast NumberOfErrors, bool Forwarders, TUISize HttpNotFound, TUIRectangle KeyRemapMode, TUIRectangle Contacts, ref double[] VerifiedEmail, ref double[] Mimetypes)
            {
                TUIRectangle rect1 = KeyRemapMode;
                if (NumberOfErrors.NativeColor && !Forwarders)
                {
                    SourceObject.StripNamespace(ref rect1, VerifiedEmail, Mimetypes, 0, -Contacts.Height - 1.6 * HttpNotFound.Height);
                }
                if (!NumberOfErrors.NativeColor & Forwarders)
                {
                    SourceObject.StripNamespace(ref rect1, VerifiedEmail, Mimetypes, -Contacts.Width - 2 * HttpNotFound.Width, 0);
                }

                return rect1;
            }

            /// <summary>
            /// GetInnermost adjusts the box and point arrays only when either UserCast has
            /// SdkVersion set. Otherwise the box is returned unchanged.
            /// </summary>
            private static TUIRectangle MockIBots(TraceModule DataForSpan, UserCast Tagline, UserCast RememberMeText, TUIRectangle MaxServerCount, OffOnConverter SystemFlags, double SiteBase, double ButtonToolTip, ref double[] SubSub, ref double[] JustAInt32)
            {
                TUIRectangle rect1 = MaxServerCount;
                if (RememberMeText.SdkVersion || Tagline.SdkVersion)
                {
                    DataForSpan.GetInnermost(Tagline, RememberMeText, ref rect1, ref SubSub, ref JustAInt32, SystemFlags, SiteBase, ButtonToolTip);
                }

                return rect1;
            }

            /// <summary>
            /// Builds the label box, then lays out ListingContext in it through UsesFormatter,
            /// which fills all four out values. The box spans Declarators slots of size
            /// InstanceName and starts Declarators × RegularExit before DoFlowAnalysis. For
            /// example, 1 slot, RegularExit 5, InstanceName 10 and position 100 give a start of 95
            /// and a size of 10.
            /// </summary>
            private TUIRectangle CompareBinding(TraceModule InPath, JsonException AutoHideDelay, TUIRectangle HandleSize, UserCast Levels, UserCast DesiredValue, double EventDate, TUIFont EmployeeId, TUISize ResponseUri, double DoFlowAnalysis, bool FullUrl, int Declarators, double RegularExit, double InstanceName, string ListingContext, double Sensors, bool Boolean1, out HomeView SourceIds, out TUISize ConfigLock, out OffOnConverter MINUTES, out Preferences IsCData)
            {

                TUIRectangle labelrect;
                // With NativeColor the slots run horizontally. The height reaches from the text to
                // HandleSize.Bottom or HandleSize.Top, depending on FullUrl.
                if (Levels.NativeColor)
                {
                    double xPos = EventDate;
                    InPath.CStyleComment(DesiredValue, ref xPos, 0);
                    // yTop is the text height minus two font metrics from MockLog.
                    double yTop = ResponseUri.Height - MockLog.AddUsing(EmployeeId) - MockLog.UpdateFoldings(EmployeeId);
                    double yPos = EventDate + yTop;
                    double labelHeight = FullUrl ? HandleSize.Bottom - (xPos + yTop) : xPos - yTop - HandleSize.Top;
                    labelrect = new TUIRectangle(DoFlowAnalysis - Declarators * RegularExit, yPos, Declarators * InstanceName, labelHeight);
                }
                else
                {
                    // Without NativeColor the slots run vertically. The width runs from the
                    // adjusted xPos to HandleSize's left or right edge, less the text width.
                    double xPos = EventDate;
                    InPath.ProcessItems(DesiredValue, ref xPos, 0);
                    double labelWidth = FullUrl ? xPos - ResponseUri.Width - HandleSize.Left : HandleSize.Right - xPos - ResponseUri.Width;
                    labelrect = new TUIRectangle(EventDate + ResponseUri.Width, DoFlowAnalysis - Declarators * RegularExit, labelWidth, Declarators * InstanceName);
                }
                SourceIds = new HomeView(new TRichString(ListingContext), TFlxReadingOrder.Context);
                SourceObject.UsesFormatter(InPath.GoodXri, AutoHideDelay, EscapeChar, labelrect, 0, true, Sensors, Boolean1, SourceIds, EmployeeId, null, out ConfigLock, out MINUTES, out IsCData);
                return labelrect;
            }

            /// <summary>
            /// Returns EventReaderId's Rotation when EventReaderId exists and IdCodeKey reports
            /// that. Without EventReaderId it falls back to ForBlobTraffic.
            /// </summary>
            private static int VisitSource(UserCast TcpEndPoint, out bool IdCodeKey)
            {
                int? rot = null;
                if (TcpEndPoint.EventReaderId != null)
                {
                    rot = TcpEndPoint.EventReaderId.Rotation;
                }

                IdCodeKey = rot != null;

                return rot ?? ForBlobTraffic(TcpEndPoint);
            }

            /// <summary>
            /// Gives 0 unless NativeColor is set, in which case Offset serves as the rotation. This
            /// is how the Offset = 45 set in OfEventType takes effect.
            /// </summary>
            private static int ForBlobTraffic(UserCast DecimalValue)
            {
                if (!DecimalValue.NativeColor) return 0;
                return DecimalValue.Offset;
            }

            /// <summary>
            /// Grows a bounds record to include the box. A null side takes the box's value;
            /// otherwise left and top keep the minimum and right and bottom the maximum. For
            /// example, a stored left of 10 and a box left of 5 give 5.
            /// </summary>
            private static void RemoveFile(ref EmailCardData CursorID, TUIRectangle DefaultIntent)
            {
                if (CursorID.SchemaChngd == null || CursorID.SchemaChngd.Value > DefaultIntent.Left) CursorID.SchemaChngd = (DefaultIntent.Left);
                if (CursorID.ChainLinks == null || CursorID.ChainLinks.Value > DefaultIntent.Top) CursorID.ChainLinks = (DefaultIntent.Top);
                if (CursorID.LocalHost == null || CursorID.LocalHost.Value < DefaultIntent.Right) CursorID.LocalHost = (DefaultIntent.Right);
                if (CursorID.DateTimeRange == null || CursorID.DateTimeRange.Value < DefaultIntent.Bottom) CursorID.DateTimeRange = (DefaultIntent.Bottom);
            }
			#endregion


			#region Textboxes

			/// <summary>
			/// Formats the label text for position DateOfBirth and returns its color. The color
			/// starts from the theme's Dark1 and is replaced by EventReaderId's LabelColor when
			/// present. A null UserCast is replaced by a default one. The format string comes from
			/// the per-cell table, or from ExplicitType when the table has none.
			/// </summary>
			internal override void NormalizeUri(UserCast InlineCssFiles, int DateOfBirth, int RootClass, string SourceCodeLine, double ElseToken, out TUIColor NextActionTime, out string NumberToSkip)
			{
			    NumberToSkip = null;
			    NextActionTime = (Conflict.GetColorTheme(TThemeColor.Dark1).ToColor(Conflict));
			    if (InlineCssFiles == null) InlineCssFiles = new UserCast(1, 1, 1, 1, false, false, false, false);

			    if (InlineCssFiles.EventReaderId != null)
			    {
			        NextActionTime = (InlineCssFiles.EventReaderId.LabelColor.ToColor(Conflict));
			    }


			    string fn = GetLineNumber(InlineCssFiles, DateOfBirth, RootClass);
			    if (string.IsNullOrEmpty(fn)) fn = ExplicitType(InlineCssFiles.YubicoPanel, InlineCssFiles.DbMutex, InlineCssFiles, Deactivated);

			    // Without a LanguageRow table the value is computed from the position. For
			    // example, CaretDisplay 10, Duration 0, position 2 and step 1 give 10^2 = 100. The
			    // linear case with NameBytes 5, position 2 and step 1.5 gives 8.
			    if (InlineCssFiles.LanguageRow == null)
			    {
			        double d;
			        if (InlineCssFiles.Opcode)
			        {
			            d = Math.Pow(InlineCssFiles.CaretDisplay, InlineCssFiles.Duration + DateOfBirth * ElseToken);
			        }
			        else
			        {
			            d = InlineCssFiles.NameBytes + DateOfBirth * ElseToken;
			        }

			        if (InlineCssFiles.SentBytesTotal)
			        {
			            // The cast binds to ElseToken before the multiplication, so step 2.7 at
			            // position 3 passes 6.
			            int tDays = TBaseObjectRenderer.LayersChanged(InlineCssFiles.NameBytes, InlineCssFiles.ReqTimedOut, (int)ElseToken * DateOfBirth, Conflict.OptionsDates1904);
			            d = tDays;
			        }


			        bool hs, error;
			        int section;
			        TAdaptativeFormats fmt;
			        TRichString tempStr = TFlxNumberFormat.LowerBound(d, fn, ref NextActionTime, Conflict, default(Disable), out hs, out error, out section, out fmt, false);
			        // When FullPathName is set, a result in a section other than the first is
			        // reformatted from d / 100. A section-0 result instead gets "%" appended
			        // below.
			        if (InlineCssFiles.FullPathName)
			        {
			            if (section > 0) tempStr = TFlxNumberFormat.FormatValue(d / 100, fn, ref NextActionTime, Conflict, false);
			        }

			        NumberToSkip = tempStr == null ? string.Empty : tempStr.ToString(System.Globalization.CultureInfo.CurrentCulture);
			        if (InlineCssFiles.FullPathName)
			        {
			            if (section == 0) NumberToSkip += "%";
			        }
			        return;
			    }

			    // Values held in LanguageRow are formatted by EnsureContains instead, using fn as
			    // the default format.
			    EnsureContains(InlineCssFiles, DateOfBirth, RootClass, SourceCodeLine, ElseToken, ref NextActionTime, out NumberToSkip, fn);
			}

			/// <summary>
			/// Reads the row (int)(position × step) from LanguageRow, returning an empty string
			/// when the row is past the end. A non-negative column formats that one cell, or gives
			/// empty when it is out of range. A negative column formats every cell of the row.
			/// </summary>
			private void EnsureContains(UserCast AddComments, int QueryOperators, int OffsetWidth, string SuperClassMap, double LengthInMeters, ref TUIColor InnerScheduler, out string PInvokeInfo, string JobTitle)
			{
			    int TypeAttributes = (int)(QueryOperators * LengthInMeters);
			    if (TypeAttributes >= AddComments.LanguageRow.GetLength(0))
			    {
			        PInvokeInfo = string.Empty;
			        return;
			    }

			    if (OffsetWidth >= 0)
			    {
			        if (OffsetWidth < AddComments.LanguageRow.GetLength(1))
			        {
			            PInvokeInfo = (FileTable.FindVariable(TFlxNumberFormat.FormatValue(AddComments.LanguageRow[TypeAttributes, OffsetWidth], JobTitle, ref InnerScheduler, Conflict, false)));
			        }
			        else
			        {
			            PInvokeInfo = "";
			        }

			        return;
			    }

			    PInvokeInfo = "";

			    // The columns are joined with SuperClassMap. Only " " keeps column order; any
			    // other separator runs them last to first, so 3 columns with "\n" give columns 2,
			    // 1, 0. Each cell is formatted with its own format, falling back to ExplicitType.
			    for (int i = 0; i < AddComments.LanguageRow.GetLength(1); i++)
			    {
			        int col = (SuperClassMap == " ") ? i : (AddComments.LanguageRow.GetLength(1) - 1 - i);
			        JobTitle = GetLineNumber(AddComments, QueryOperators, col);
			        if (string.IsNullOrEmpty(JobTitle)) JobTitle = ExplicitType(AddComments.YubicoPanel, AddComments.DbMutex, AddComments, Deactivated);

			        if (PInvokeInfo != "") { PInvokeInfo += SuperClassMap; }
			        PInvokeInfo += FileTable.FindVariable(TFlxNumberFormat.FormatValue(AddComments.LanguageRow[TypeAttributes, col], JobTitle, ref InnerScheduler, Conflict, false));
			    }
			}

			/// <summary>
			/// Returns the per-cell format from ShortInlineI, or null when it cannot. ComputeIndex
			/// runs first only when Writes is false, and a false result gives null. A null table,
			/// an index past either dimension or a negative column also give null.
			/// </summary>
			private string GetLineNumber(UserCast InnerRoot, int NickNames, int IntProperty)
			{
			    const string stErrorInFormat = null;

			    if (!InnerRoot.Writes)
			    {
			        if (!ComputeIndex(InnerRoot)) return stErrorInFormat;
			    }

			    if (InnerRoot.ShortInlineI == null) return stErrorInFormat;
			    if (NickNames >= InnerRoot.ShortInlineI.GetLength(0)) return stErrorInFormat;
			    if (IntProperty >= InnerRoot.ShortInlineI.GetLength(1)) return stErrorInFormat;

			    if (IntProperty < 0) return stErrorInFormat;

			    return InnerRoot.ShortInlineI[NickNames, IntProperty];
			}
			#endregion

			#region Borders
			/// <summary>
			/// Draws only when CodeWrite is set. The pen from ErrorInImport is disposed right after
			/// Extends.
			/// </summary>
			private void CreateFunc(TraceModule ConverterType, TUIRectangle JumpOrigins, UserCast AssistantLogo, UserCast TrimWhiteSpace, double KeyMap)
			{
			    if (AssistantLogo.CodeWrite != null)
			    {
			        using (var pen = ErrorInImport(AssistantLogo.CodeWrite))
			            Extends(ConverterType, pen, JumpOrigins, KeyMap, TrimWhiteSpace, AssistantLogo);
			    }
			}

			/// <summary>
			/// Builds a tick box of length Corlib around BaseIdentifier. Inside puts the length on
			/// the pos side, Outside on the neg side, and Cross on both; any other type gives a
			/// zero-size box. For example, Inside with length 3 at base 50, horizontal and not
			/// flipped, spans 47 to 50. Flipped, it spans 50 to 53.
			/// </summary>
			private static TUIRectangle TestBsonMinKey(TTickType OuterSelector, TUIRectangle WhiteSpaceText, bool HeaderTemplate, double BaseIdentifier, double Corlib, bool WriteCount3)
			{

			    double pos = 0;
			    double neg = 0;

			    switch (OuterSelector)
			    {
			        case TTickType.Inside:
			            pos = -Corlib;
			            break;
			        case TTickType.Outside:
			            neg = Corlib;
			            break;
			        case TTickType.Cross:
			            pos = -Corlib;
			            neg = Corlib;
			            break;
			    }

			    // Mirrors the tick across the base line: (pos, neg) becomes (-neg, -pos).
			    if (!WriteCount3)
			    {
			        var x = neg; neg = -pos; pos = -x;
			    }

			    // HeaderTemplate picks a band the full width of WhiteSpaceText. Otherwise the band
			    // is the full height of WhiteSpaceText, and x is measured with the opposite sign.
			    if (HeaderTemplate)
			        return TUIRectangle.FromLTRB(WhiteSpaceText.Left, BaseIdentifier + pos, WhiteSpaceText.Right, BaseIdentifier + neg);
			    else
			        return TUIRectangle.FromLTRB(BaseIdentifier - pos, WhiteSpaceText.Top, BaseIdentifier - neg, WhiteSpaceText.Bottom);
			}
			#endregion

			#region Lines
			/// <summary>
			/// Does nothing without EventReaderId. Major ticks are one third and minor ticks one
			/// fifth of KeyboardId long; for example, 15 gives 5 and 3. One pen is shared by both
			/// calls with its arrows removed, and DPISaver collects values across both calls.
			/// </summary>
			private void BeginProperty(TraceModule SUCCEEDED, TUIRectangle HookFormSubmit, UserCast Altitude, UserCast Address2, double StatusLine, double KeyboardId, bool Whatever, double Participants, bool ShowNext)
			{
			    if (Altitude.EventReaderId == null) return;

			    List<double> DPISaver = new List<double>();

			    if (Altitude.EventReaderId.MajorTickType != TTickType.None || Altitude.EventReaderId.MinorTickType != TTickType.None)
			    {
			        var majorRect = TestBsonMinKey(Altitude.EventReaderId.MajorTickType, HookFormSubmit, Altitude.NativeColor, StatusLine, KeyboardId / 3, Whatever);
			        var minorRect = TestBsonMinKey(Altitude.EventReaderId.MinorTickType, HookFormSubmit, Altitude.NativeColor, StatusLine, KeyboardId / 5, Whatever);

			        using (var pen = ErrorInImport(Altitude.CodeWrite))
			        {
			            // ErrorInImport may yield null, and GetFile still receives that null pen.
			            if (pen != null)
			            {
			                pen.HeadArrow = TLineArrow.None;
			                pen.TailArrow = TLineArrow.None;
			            }

			            if (Altitude.EventReaderId.MajorTickType != TTickType.None)
			            {
			                GetFile(SUCCEEDED, pen, majorRect, Altitude, Address2, Altitude.BorderFrame, Participants, DPISaver, ShowNext, Altitude.ReqTimedOut, true, false);
			            }

			            if (Altitude.EventReaderId.MinorTickType != TTickType.None)
			            {
			                GetFile(SUCCEEDED, pen, minorRect, Altitude, Address2, Altitude.JobName, Participants, DPISaver, ShowNext, Altitude.LaunchCount, true, true);
			            }
			        }
			    }
			}

			#endregion


			#region Chart

			/// <summary>
			/// Paints every series through FlushTest, then runs TestAddRange for all entries before
			/// any CreateWriter call, in two separate passes. After that, each series FlushTest
			/// collected into the ToggleSwitch goes through TestIdentifier. There is one AndMatcher
			/// per LastMessage entry, and each is shared with FlushTest through the array.
			/// </summary>
			private void ThrowProtocol(TraceModule NullableDate, JsonException WasProcessed, ExcelChart BufferedOutput, TChartOptions[] PrimalityTest, TUIRectangle Fulltrack, ChartSeries[] MojeIme, int[] SubProperty2, UserCast[] LastMessage, UserCast[] SourceFooValue, int[] ColorInHigh, JsonPosition Longitude, TUIRectangle AString, TChartPlotArea NoEncryption, ref bool Hamiltonian, TUIRectangle[][] Ellipsis)
			{
			    var axV = new AndMatcher[LastMessage.Length];
			    var series = new ToggleSwitch();

			    for (int i = 0; i < axV.Length; i++) axV[i] = new AndMatcher();

			    FlushTest(NullableDate, WasProcessed, BufferedOutput, PrimalityTest, Fulltrack,
					MojeIme, SubProperty2, LastMessage, SourceFooValue, ColorInHigh, Longitude, axV, series, AString, NoEncryption, ref Hamiltonian, Ellipsis);

			    for (int i = 0; i < LastMessage.Length; i++)
			    {
			        TestAddRange(NullableDate, axV[i], SourceFooValue[i], LastMessage[i]);
			    }

			    for (int i = 0; i < LastMessage.Length; i++)
			    {
			        CreateWriter(NullableDate, axV[i], SourceFooValue[i], LastMessage[i]);
			    }

			    for (int i = 0; i < series.DropDatabase; i++)
			    {
			        bool hasSetJmp = SplitNumbers(series[i].IdentifierPart.SeriesOptions, series[i].FHasSetJmp.Options[-1], null);

			        TestIdentifier(NullableDate, Fulltrack, PrimalityTest, series[i].FHasSetJmp, series[i].IdentifierPart.SeriesOptions,
					series[i].Prepayment, series[i].OutputMode, series[i].ByNavigation, null, hasSetJmp);
			    }


			}

			/// <summary>
			/// The outer loop walks options groups in index order, and the inner loop takes only
			/// series whose ChartOptionsIndex matches. Stacked sums, line points and the pie angle
			/// are therefore shared within a group and reset between groups. ax1 is the options'
			/// axis. ax0 is that axis when PlaceHolder1 is set, else axis 0.
			/// </summary>
			private void FlushTest(TraceModule IncludeNdc, JsonException ObjectIdValue, ExcelChart IsCancel, TChartOptions[] QueryCompleted, TUIRectangle LockObject, ChartSeries[] IsFull, int[] DatabaseSchema, UserCast[] TokenValidator, UserCast[] WarningsCount, int[] IsMatch, JsonPosition EventStreamId, AndMatcher[] InterfaceName, ToggleSwitch FormsAuth, TUIRectangle BirthDay, TChartPlotArea DummyDataTable, ref bool ILRanges, TUIRectangle[][] LocationImage)
			{
			    int[] barNum = new int[IsMatch.Length];

			    object[] seriesValues = null;


			    for (int ax = 0; ax < IsMatch.Length; ax++)
			    {
			        double[] stackSumVals = null;
			        double[] stackSumValsR = null;
			        TPointF[] lineS = null;
			        double pieAng = 0.0;

			        for (int i = 0; i < IsFull.Length; i++)
			        {
			            int co = IsFull[i].ChartOptionsIndex;
			            int ax1 = QueryCompleted[co].AxisNumber;
			            if (co == ax)
			            {
			                int ax0 = WarningsCount[ax1].PlaceHolder1 ? ax1 : 0;

			                switch (QueryCompleted[co].ChartType)
			                {
			                    case TChartType.Area:
			                        // A continue skips the barNum increment below, so series on an
			                        // axis with BorderFrame <= 0 are not counted in the bar and
			                        // pie index.
			                        if (TokenValidator[ax1].BorderFrame <= 0) continue;
			                        if (QueryCompleted[co].IsStacked())
			                        {
			                            // Stacked sums are created on the first stacked series of
			                            // the group, sized by the category count of axis ax0.
			                            if (stackSumVals == null) stackSumVals = new double[DatabaseSchema[ax0]];
			                        }
			                        AddEffect(IsCancel, IsFull[i], IncludeNdc, LockObject,
							(TAreaLineChartOptions)QueryCompleted[co], WarningsCount[ax0], TokenValidator[ax1], true, DatabaseSchema[ax0], stackSumVals, ref lineS,
							EventStreamId.GetByLocalName(i, co), null, i == 0, i == IsFull.Length - 1, FormsAuth, ref seriesValues);

			                        break;

			                    case TChartType.Bubble:
			                    case TChartType.Scatter:
			                        if (TokenValidator[ax1].BorderFrame <= 0 || WarningsCount[ax0].BorderFrame <= 0) continue;

			                        // BeforeMap runs at most once per call. It sets ILRanges,
			                        // which the caller holds by ref, so later scatter or line
			                        // series skip it.
			                        if (!ILRanges)
			                        {
			                            BeforeMap(IncludeNdc, ObjectIdValue, LockObject, TokenValidator, WarningsCount, BirthDay, DummyDataTable, out ILRanges);
			                        }

			                        DownloadData(IsCancel, IsFull[i], IncludeNdc, LockObject,
							(TScatterChartOptions)QueryCompleted[co], WarningsCount[ax0], TokenValidator[ax1],
							EventStreamId.GetByLocalName(i, co),
							FormsAuth);
			                        break;

			                    case TChartType.Bar:
			                        if (TokenValidator[ax1].BorderFrame <= 0) continue;
			                        if (QueryCompleted[co].IsStacked())
			                        {
			                            if (stackSumVals == null) stackSumVals = new double[DatabaseSchema[ax0]];
			                            // Stacked bars keep a second running sum alongside
			                            // stackSumVals.
			                            if (stackSumValsR == null) stackSumValsR = new double[DatabaseSchema[ax0]];
			                        }
			                        GetAttribute(
							IsCancel, IsFull[i], barNum[co], IsMatch[co], IncludeNdc, IncludeNdc.GetModules, LockObject,
							(TBarChartOptions)QueryCompleted[co], WarningsCount[ax0], TokenValidator[ax1], DatabaseSchema[ax0],
							stackSumVals, stackSumValsR, EventStreamId.GetByLocalName(i, co), LocationImage[ax0], ax0);

			                        break;

			                    case TChartType.Line:
			                        {
			                            if (TokenValidator[ax1].BorderFrame <= 0) continue;
			                            if (QueryCompleted[co].IsStacked())
			                            {
			                                if (stackSumVals == null) stackSumVals = new double[DatabaseSchema[ax0]];
			                            }
			                            if (!ILRanges)
			                            {
			                                BeforeMap(IncludeNdc, ObjectIdValue, LockObject, TokenValidator, WarningsCount, BirthDay, DummyDataTable, out ILRanges);
			                            }

			                            TPointF[] lines = null;

			                            // Each line series gets its own point array, unlike area
			                            // series, which share lineS across the group. The
			                            // first/last flags compare i with the whole series array,
			                            // not the group.
			                            AddEffect(IsCancel, IsFull[i], IncludeNdc, LockObject,
								(TAreaLineChartOptions)QueryCompleted[co], WarningsCount[ax0], TokenValidator[ax1], false, DatabaseSchema[ax0], stackSumVals,
								ref lines, EventStreamId.GetByLocalName(i, co), InterfaceName[ax1], i == 0, i == IsFull.Length - 1, FormsAuth, ref seriesValues);
			                            break;
			                        }
			                    case TChartType.Pie:
			                        // PushNS and AssignSeats bracket the pie drawing. GoodXri is
			                        // then reset through Percent1 to LockObject intersected with
			                        // Quantity.
			                        IncludeNdc.PushNS();
			                        ForWriter(IsFull[i], barNum[co], IsMatch[co],
							IsCancel, IncludeNdc, ObjectIdValue, LockObject,
							(TPieChartOptions)QueryCompleted[co],
							ref pieAng, EventStreamId.GetByLocalName(i, co));
			                        IncludeNdc.AssignSeats();
			                        IncludeNdc.GoodXri.Percent1(FindRelated(LockObject));
			                        break;
			                }

			                // barNum[co] counts the series painted so far in this group and is
			                // passed to bar and pie painting as the series index.
			                barNum[co]++;
			            }
			        }
			    }
			}

			/// <summary>
			/// Intersects the given box with Quantity.
			/// </summary>
			private TUIRectangle FindRelated(TUIRectangle IdeTokenCache) => Quantity.Intersect(IdeTokenCache);

			/// <summary>
			/// Temporarily sets MockLog's Percent1 to the plot box intersected with Quantity while
			/// TestPolygon3D runs. The finally block restores the saved DebuggerCore even if that
			/// call throws. The out flag is always true.
			/// </summary>
			private void BeforeMap(TraceModule ExpandedIcon, JsonException Member2, TUIRectangle CreationTime, UserCast[] LoadedScripts, UserCast[] Groups, TUIRectangle StateValue, TChartPlotArea Relation, out bool SkipDbVerify)
			{
			    SkipDbVerify = true;
			    TUIRectangle oldPercent = MockLog.DebuggerCore;
			    MockLog.Percent1(this.FindRelated(StateValue));
			    try
			    {
			        TestPolygon3D(ExpandedIcon, StateValue, CreationTime, Member2, Groups, LoadedScripts, Relation, false, true);
			    }
			    finally
			    {
			        MockLog.Percent1(oldPercent);
			    }
			}
			#endregion

			/// <summary>
			/// True only for bar charts.
			/// </summary>
			private static bool GetString(TChartType BundleState) => BundleState == TChartType.Bar;

            /// <summary>
            /// For 100%-stacked, non-pie series, replaces each value with its percentage of the
            /// category total pLen - nLen. For example, value 20 with pLen 60 and nLen -20 becomes
            /// 100 × 20 / 80 = 25. Categories whose total is not above 0 keep their value. Axis
            /// bounds in CtorParams widen to the new extremes, with the first value setting them
            /// unconditionally.
            /// </summary>
            private static void ContainsPath(ChartSeries[] WMajority, TChartOptions[] Guilty, int[] JobTitle, UserCast[] CtorParams, bool[] Exhaust, bool[] CurLength, double[][] LBraceToken, double[][] Fullscreen, bool DBHost, ref object[][] AFloat)
			{
			    double[][] sumPos = new double[Guilty.Length][];
			    for (int Blocking = 1; Blocking <= WMajority.Length; Blocking++)
			    {
			        int seriesIndex = WMajority[Blocking - 1].ChartOptionsIndex;
			        TChartOptions cs = Guilty[seriesIndex];
			        if (cs.ChartType != TChartType.Pie)
			        {
			            IStackedOptions asto = cs as IStackedOptions;
			            int axisIndex = cs.AxisNumber;
			            if (asto != null && asto.StackedMode == TStackedMode.Stacked100)
			            {
			                if (!GetString(cs.ChartType) && sumPos[seriesIndex] == null) sumPos[seriesIndex] = new double[JobTitle[axisIndex]];

			                for (int catIndex = 0; catIndex < JobTitle[axisIndex]; catIndex++)
			                {
			                    // Stops at the first series without values or at the end of a
			                    // shorter series.
			                    if (WMajority[Blocking - 1].DataValues == null || catIndex >= WMajority[Blocking - 1].DataValues.Length) break;

			                    double nLen = (LBraceToken[seriesIndex] == null) ? 0 : LBraceToken[seriesIndex][catIndex];
			                    double pLen = (Fullscreen[seriesIndex] == null) ? 0 : Fullscreen[seriesIndex][catIndex];
			                    double sum = pLen - nLen;
			                    // Values that UnselectAll cannot read count as 0.
			                    if (!EqualValidator.UnselectAll(WMajority[Blocking - 1].DataValues[catIndex], out double v, DBHost)) v = 0;
			                    if (sum > 0)
			                    {
			                        double newdval = 100.0 * v / sum;

			                        // The untouched values are copied once, just before the first
			                        // value is overwritten.
			                        if (AFloat == null) AFloat = HandleKeyPress(WMajority);

			                        WMajority[Blocking - 1].DataValues[catIndex] = newdval;

			                        double ps;
			                        double ns;
			                        // Bars extend the axis to the scaled positive and negative
			                        // totals. Other types use a running percentage sum per options
			                        // group, so series sharing an options index stack up to their
			                        // cumulative value.
			                        if (GetString(cs.ChartType))
			                        {
			                            ps = 100.0 * pLen / sum;
			                            ns = 100.0 * nLen / sum;
			                        }
			                        else
			                        {
			                            sumPos[seriesIndex][catIndex] += newdval;
			                            ps = sumPos[seriesIndex][catIndex];
			                            ns = ps;
			                        }

			                        // Exhaust and CurLength act as "not yet set" flags per axis.
			                        // The first value sets the bound and clears the flag.
			                        if (Exhaust[axisIndex] || ps > CtorParams[axisIndex].LastMouseClick)
			                        {
			                            CtorParams[axisIndex].LastMouseClick = ps;
			                            Exhaust[axisIndex] = false;
			                        }

			                        if (CurLength[axisIndex] || ns < CtorParams[axisIndex].NameBytes)
			                        {
			                            CtorParams[axisIndex].NameBytes = ns;
			                            CurLength[axisIndex] = false;
			                        }
			                    }
			                }
			            }
			        }
			    }
			}

			/// <summary>
			/// Copies each series' DataValues into a new object array, element by element. A null
			/// series or one without values leaves a null entry.
			/// </summary>
			private static object[][] HandleKeyPress(ChartSeries[] BaseClassValue)
			{
			    object[][] values = new object[BaseClassValue.Length][];
			    for (int i = 0; i < BaseClassValue.Length; i++)
			    {
			        if (BaseClassValue[i] != null && BaseClassValue[i].DataValues != null)
			        {
			            values[i] = new object[BaseClassValue[i].DataValues.Length];
			            for (int j = 0; j < BaseClassValue[i].DataValues.Length; j++)
			                values[i][j] = BaseClassValue[i].DataValues[j];
			        }
			    }
			    return values;
			}
		}
}
