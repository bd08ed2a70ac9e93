using System;
using System.Globalization;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal partial class MyClass:BooleanExpr
    {
/// <summary>
/// Places a data label for one bar by setting its anchor FormBoundary, a zero-size rectangle, and
/// the two alignment values FinallyExpr and XmlData. RunCommandFunc is the clipped bar. DeletedSize
/// selects the horizontal-bar layout, where the value runs along X. RedirectTo is true for bars
/// below the baseline and mirrors every edge choice. WasDisposed, MaxStackSize and ZoomToWindow are
/// used only by the Any position.
/// </summary>
private static void NoSecret(JsPack IsDelegate, TUIRectangle RunCommandFunc, TUIRectangle WasDisposed, TUIRectangle MaxStackSize, TUIRectangle ZoomToWindow, bool DeletedSize, bool MasterStatus, bool RedirectTo)
        {
            TDataLabelPosition position = IsDelegate.ForceOneLine.LabelOptions.Position;
            // Stacked bars have no free space past their end, so an automatic label is centered
            // instead of being placed outside.
            if (position == TDataLabelPosition.Automatic && MasterStatus) position = TDataLabelPosition.Center; //fine tuning for lines that are not markers.


            switch (position)
            {
                case TDataLabelPosition.Center:
                    // Center ignores orientation and sign and anchors at the bar's midpoint.
                    SetMaxAge(IsDelegate, RunCommandFunc);
                    return;

                case TDataLabelPosition.Inside:
                    // Inside puts the anchor 2.5 units in from an edge chosen by RedirectTo and
                    // centers it on the other axis. For a horizontal bar from x 100 to 180,
                    // unflipped gives x 177.5 and flipped gives x 102.5.
                    if (DeletedSize)
                    {
                        double xt = RedirectTo ? RunCommandFunc.Left + 2.5 : RunCommandFunc.Right - 2.5;
                        IsDelegate.FormBoundary = new Logging(new TUIRectangle(xt, (RunCommandFunc.Top + RunCommandFunc.Bottom) / 2, 0, 0));
                        IsDelegate.FinallyExpr = RedirectTo ? (Input1CheckerA)1 : (Input1CheckerA)2;
                        IsDelegate.XmlData = CV_CFL_CODE.Critical;
                    }
                    else
                    {
                        double yt = RedirectTo ? RunCommandFunc.Bottom - 2.5 : RunCommandFunc.Top + 2.5;
                        IsDelegate.FormBoundary = new Logging(new TUIRectangle((RunCommandFunc.Left + RunCommandFunc.Right) / 2, yt, 0, 0));
                        IsDelegate.FinallyExpr = Input1CheckerA.ClosesExprs;
                        IsDelegate.XmlData = RedirectTo ? (CV_CFL_CODE)2 : (CV_CFL_CODE)1;
                    }
                    break;

                case TDataLabelPosition.Axis:
                    // Axis uses the edge opposite to the one Inside uses, still 2.5 units in, with
                    // the alignment values swapped to match.
                    if (DeletedSize)
                    {
                        double xt1 = RedirectTo ? RunCommandFunc.Right - 2.5 : RunCommandFunc.Left + 2.5;
                        IsDelegate.FormBoundary = new Logging(new TUIRectangle(xt1, (RunCommandFunc.Top + RunCommandFunc.Bottom) / 2, 0, 0));
                        IsDelegate.FinallyExpr = RedirectTo ? (Input1CheckerA)2 : (Input1CheckerA)1;
                        IsDelegate.XmlData = CV_CFL_CODE.Critical;
                    }
                    else
                    {
                        double yt1 = RedirectTo ? RunCommandFunc.Top + 2.5 : RunCommandFunc.Bottom - 2.5;
                        IsDelegate.FormBoundary = new Logging(new TUIRectangle((RunCommandFunc.Left + RunCommandFunc.Right) / 2, yt1, 0, 0));
                        IsDelegate.FinallyExpr = Input1CheckerA.ClosesExprs;
                        IsDelegate.XmlData = RedirectTo ? (CV_CFL_CODE)1 : (CV_CFL_CODE)2;
                    }
                    break;

                case TDataLabelPosition.Any:
                    // Any first computes the default outside position, then passes its top-left
                    // point and the direction signs to MongoIdentity.FileUrl, whose result
                    // replaces the anchor.
                    GetPoints2(IsDelegate, DeletedSize, RunCommandFunc, RedirectTo, MasterStatus);
                    double xDirection = 1;
                    double yDirection = 1;
                    // The sign flips only along the value axis: Y for vertical bars, X for
                    // horizontal ones.
                    if (RedirectTo)
                    {
                        if (!DeletedSize) yDirection = -yDirection;
                        else xDirection = -xDirection;
                    }
                    IsDelegate.FormBoundary = MongoIdentity.FileUrl(WasDisposed, MaxStackSize, ZoomToWindow, DispatchRead(IsDelegate.FormBoundary.BindingMode), IsDelegate.ForceOneLine, xDirection, yDirection, DeletedSize);
                    break;

                default:
                    // Any position not listed above uses the outside-end placement.
                    GetPoints2(IsDelegate, DeletedSize, RunCommandFunc, RedirectTo, MasterStatus);
                    break;
            }
        }

        /// <summary>
        /// Anchors the label at the rectangle's center with a zero-size box and fixed alignment
        /// values, so orientation and sign play no part.
        /// </summary>
        private static void SetMaxAge(JsPack AllowOverflow, TUIRectangle WhiteSpaceText)
        {
            AllowOverflow.FormBoundary = new Logging(new TUIRectangle((WhiteSpaceText.Left + WhiteSpaceText.Right) / 2, (WhiteSpaceText.Top + WhiteSpaceText.Bottom) / 2, 0, 0));
            AllowOverflow.FinallyExpr = Input1CheckerA.ClosesExprs;
            AllowOverflow.XmlData = CV_CFL_CODE.Critical;
        }

        /// <summary>
        /// Top-left corner of the rectangle, used as the starting point for the Any placement.
        /// </summary>
        private static TPointF DispatchRead(TUIRectangle Controls)
        {
            return new TPointF(Controls.Left, Controls.Top);
        }


        /// <summary>
        /// Outside-end placement, 2.5 units beyond the bar edge on the side chosen by Sprites, with
        /// MailService selecting horizontal layout. When HasCoordinates is true (stacked) there is
        /// no outside space, so the label is centered instead. Example: a vertical, non-flipped bar
        /// with Top 50 gives an anchor at y 47.5.
        /// </summary>
        private static void GetPoints2(JsPack ValueUser, bool MailService, TUIRectangle IsSpecialName, bool Sprites, bool HasCoordinates)
        {
            if (HasCoordinates)
            {
                SetMaxAge(ValueUser, IsSpecialName);
                return;
            }

            if (MailService)
            {
                double Width1 = Sprites ? IsSpecialName.Left - 2.5 : IsSpecialName.Right + 2.5;
                ValueUser.FormBoundary = new Logging(new TUIRectangle(Width1, (IsSpecialName.Top + IsSpecialName.Bottom) / 2, 0, 0));
                ValueUser.FinallyExpr = Sprites ? (Input1CheckerA)2 : (Input1CheckerA)1;
                ValueUser.XmlData = CV_CFL_CODE.Critical;
            }
            else
            {
                double yt = Sprites ? IsSpecialName.Bottom + 2.5 : IsSpecialName.Top - 2.5;
                ValueUser.FormBoundary = new Logging(new TUIRectangle((IsSpecialName.Left + IsSpecialName.Right) / 2, yt, 0, 0));
                ValueUser.FinallyExpr = Input1CheckerA.ClosesExprs;
                ValueUser.XmlData = Sprites ? (CV_CFL_CODE)1 : (CV_CFL_CODE)2;
            }
        }



/// <summary>
/// Draws every bar of one series. VerticalRuler must be positive. Statistics multiplies the
/// per-series shift within a category. IsMissing and WorkersHandler are running stack arrays per
/// category, for values at or above and below the baseline. Touched collects per-category bounds of
/// stacked bars. AsBsonNull holds labels by point index, with -1 as the series default.
/// </summary>
private void StartSSH(ExcelChart Suspended, ChartSeries TokenResponse, int Statistics, int SecretColumn, ColorsFixture CodeString, TUIRectangle LengthInMeters, TUIRectangle Variance, TBarChartOptions KeyToken, FavoriteSite RequestQueue, FavoriteSite OldPassword, int VerticalRuler, double[] IsMissing, double[] WorkersHandler, SqlDataContext AsBsonNull, TUIRectangle[] Touched, int Success)
        {
            if (VerticalRuler <= 0) return;
            if (TokenResponse == null) return;
            if (TokenResponse.DataValues == null) return;

            int AxisIndex = ParseDouble(RequestQueue);

            double KeyHandler;
            double NodeGroup;
            double Name;
            double Args;
            double startOffset;
            // UsesVariable yields the value-axis scale factor NodeGroup, the category step Name,
            // the bar width Args and the first bar's offset. If it fails, nothing is drawn.
            if (!UsesVariable(Variance, KeyToken, OldPassword.Colorizer, VerticalRuler, SecretColumn, AxisIndex, out NodeGroup, out KeyHandler, out Name, out Args, out startOffset)) return;

            double barOffset = startOffset;
            // Bars of one category sit side by side, so the Nth series starts Statistics bar
            // widths plus their overlap gaps along. With Args=10 and BarOverlap=50, series 2
            // starts 30 units past barOffset.
            double ServerException = Statistics * Args * (1 + KeyToken.BarOverlap / 100.0); //we move a bar plus a separation, but don't separate bars from different axises.

            TPointF? previousPoint = null;

            //For errorbars
            TPointF[] ReadOptions = null;
            // Only drawn bars write their own index here, so -1 marks a point with no drawn bar.
            int[] ReadDescription = null;
            if (TokenResponse.VerticalErrorBars != null && TokenResponse.VerticalErrorBars.ValuesPlus != null)
            {
                ReadOptions = new TPointF[TokenResponse.DataValues.Length];
                ReadDescription = new int[ReadOptions.Length];
                for (int MatchIndex = 0; MatchIndex < ReadDescription.Length; MatchIndex++) ReadDescription[MatchIndex] = -1;
            }

            // Report flags hidden points. It exists from the start only when error bars are
            // present; otherwise IsAllUpperCase creates it on the first hidden point.
            // Test3655Case4 treats a null array as all visible.
            bool[] Report = ReadOptions == null ? null : new bool[ReadOptions.Length];
            if (Report != null)
                for (int AbsoluteTime = 0; AbsoluteTime < Report.Length; AbsoluteTime++) Report[AbsoluteTime] = false;

            double origin = 0;
            // Non-stacked bars grow from Rectyp when it is nonzero; stacked bars start at zero.
            if (!KeyToken.IsStacked() && OldPassword.Rectyp != 0) origin = OldPassword.Rectyp;
            double Description = origin;
            // With KeyValueForm, values pass through DeleteEvent. A non-stacked baseline is raised
            // to GeneratorLock when below it, and stacked bars use double.Epsilon instead of zero.
            // Afterwards origin holds the transformed baseline while Description keeps the
            // untransformed one.
            if (OldPassword.KeyValueForm)
            {
                if (!KeyToken.IsStacked() && origin < OldPassword.GeneratorLock) Description = OldPassword.GeneratorLock;
                if (KeyToken.IsStacked()) Description = double.Epsilon;
                origin = OldPassword.DeleteEvent(Description);
            }


            // A baseline that transforms to NaN or infinity cannot place any bar, so the whole
            // series is skipped.
            if (double.IsNaN(origin) || double.IsInfinity(origin)) return;
            for (int HttpRequest = 0; HttpRequest < TokenResponse.DataValues.Length; HttpRequest++)
            {

                double ExpirationDate = 0;
                double pointValue = Description;

                // Missing values, and values MapAliases flags when stacked, are drawn at zero when
                // the chart plots empty cells as zero. Otherwise the point is marked hidden and
                // keeps the baseline, giving a zero-length bar.
                if (TokenResponse.DataValues[HttpRequest] == null || (MapAliases(TokenResponse.DataValues[HttpRequest]) && KeyToken.IsStacked()))
                {
                    if (Suspended.PlotEmptyCells == TPlotEmptyCells.Zero)
                    {
                        // ExpirationDate is the bar length relative to origin, so -origin puts the
                        // end at transformed value zero.
                        ExpirationDate = -origin;
                        pointValue = 0;
                    }
                    else
                        Report = IsAllUpperCase(TokenResponse, Report, HttpRequest);
                }
                else if (TokenResponse.DataValues[HttpRequest] is double)
                {
                    // Only boxed doubles are read; any other non-null value keeps the baseline and
                    // zero length.
                    pointValue = Convert.ToDouble(TokenResponse.DataValues[HttpRequest], CultureInfo.CurrentCulture);

                    double PhoneNumber = OldPassword.DeleteEvent(pointValue);

                    // A value whose transform is not finite is hidden and reset to the baseline,
                    // so the rest of the loop works with finite numbers.
                    if (double.IsNaN(PhoneNumber) || double.IsInfinity(PhoneNumber))
                    {
                        Report = IsAllUpperCase(TokenResponse, Report, HttpRequest);
                        pointValue = Description;
                        PhoneNumber = origin;
                    }
                    ExpirationDate = PhoneNumber - origin;
                }

                // Bars below the baseline stack separately from those at or above it, each in its
                // own running array.
                bool DayOfWeek = pointValue < Description;

                double[] stackValues = DayOfWeek ? WorkersHandler : IsMissing;
                // stackOffset is how far earlier calls have already stacked at this category; a
                // null array means no stacking.
                double stackOffset = stackValues == null ? 0 : stackValues[HttpRequest];
                double HitRate, ExceptionId;


                // HitRate and ExceptionId are the distances of the bar's base and end from the far
                // edge of the value axis, scaled by NodeGroup over the range OffsetTable -
                // LastResult. Linear example: OffsetTable 100, LastResult 0, NodeGroup 200, origin
                // 0, value 25 and no stack give base 200 and end 150, a bar 50 units long.
                if (OldPassword.KeyValueForm)
                {
                    // The transformed scale is not linear, so the stack offset is added in data
                    // units before transforming.
                    HitRate = ((OldPassword.OffsetTable - OldPassword.DeleteEvent(stackOffset + Description)) * NodeGroup
                                / (OldPassword.OffsetTable - OldPassword.LastResult));
                    ExceptionId = ((OldPassword.OffsetTable - OldPassword.DeleteEvent(stackOffset + pointValue))) * NodeGroup
                                / (OldPassword.OffsetTable - OldPassword.LastResult);
                }
                else
                {
                    // On the linear scale the stack offset is in drawing units and is subtracted
                    // after scaling.
                    HitRate = ((OldPassword.OffsetTable - origin) * NodeGroup
                                / (OldPassword.OffsetTable - OldPassword.LastResult)) - stackOffset;
                    ExceptionId = ((OldPassword.OffsetTable - ExpirationDate - origin) * NodeGroup
                                / (OldPassword.OffsetTable - OldPassword.LastResult)) - stackOffset;
                }


                TPointF ActionID;
                TPointF Timestamp;
                // ActionID and Timestamp are the two corners of the bar's end edge, taken before
                // the swap below. Their midpoint is the label reference, and in stacked charts one
                // bar's ActionID is joined to the next bar's Timestamp. Horizontal bars measure
                // from Variance.Right leftwards.
                if (OldPassword.Colorizer)
                {

                    ActionID = new TPointF(Variance.Right - ExceptionId, Variance.Bottom - (barOffset + ServerException + Args));
                    Timestamp = new TPointF(ActionID.X, ActionID.Y + Args);
                }
                else
                {
                    ActionID = new TPointF(Variance.Left + barOffset + ServerException + Args, Variance.Top + ExceptionId);
                    Timestamp = new TPointF(Variance.Left + barOffset + ServerException, ActionID.Y);
                }


                // Ordering the pair so HitRate is the larger keeps the rectangle's width or height
                // non-negative for bars on both sides of the baseline.
                if (HitRate < ExceptionId)
                {
                    double swap = HitRate;
                    HitRate = ExceptionId;
                    ExceptionId = swap;
                }


                // Vertical example with the numbers above and Variance.Top 10: Y is 160 and height
                // is 50.
                TUIRectangle LineId;
                if (OldPassword.Colorizer)
                {
                    LineId = new TUIRectangle(Variance.Right - HitRate, Variance.Bottom - (barOffset + ServerException + Args), HitRate - ExceptionId, Args);
                }
                else
                {
                    LineId = new TUIRectangle(Variance.Left + barOffset + ServerException, Variance.Top + ExceptionId, Args, HitRate - ExceptionId);
                }

                // Clipping trims only the side selected by !DayOfWeek. The clipped copy feeds
                // labels and stacked bounds, while drawing and error-bar anchors use LineId as
                // computed.
                TUIRectangle Updated = GetValueAsLong(OldPassword.Colorizer, ref Variance, LineId, !DayOfWeek);

                // Hidden points add nothing to the stacked bounds.
                if (!Test3655Case4(Report, HttpRequest)) EnsureIndexes(KeyToken, Updated, Touched, HttpRequest);

                #region DataLabels
                if (AsBsonNull != null)
                {
                    JsPack dataLabel = AsBsonNull[HttpRequest];
                    bool MethodBase = dataLabel != null;
                    // A point without its own label uses the series-wide label at index -1. A new
                    // JsPack is created and stored for this point, and the size is recorded on that
                    // new label.
                    if (!MethodBase) dataLabel = AsBsonNull[-1];


                    // No label is placed when it is deleted or the point is hidden.
                    if (dataLabel != null && dataLabel.ForceOneLine.LabelOptions.Deleted == false && !Test3655Case4(Report, HttpRequest))
                    {
                        bool overlaps;
                        ChartLineOptions lineOptions;
                        GetOverlap(AsBsonNull, dataLabel, out overlaps, out lineOptions);

                        // A point's own label is updated in place with the overlap results; a new
                        // label receives them through its constructor instead.
                        if (MethodBase)
                        {
                            NoSecret(dataLabel, Updated, CodeString.AutoMapper, LengthInMeters, Variance, OldPassword.Colorizer, KeyToken.IsStacked(), DayOfWeek);
                            dataLabel.InEmacs = RequestQueue;
                            dataLabel.CheckPeriodMs = OldPassword;
                            dataLabel.Chars = overlaps;
                            dataLabel.ButtonReset = lineOptions;
                            dataLabel.ValuesOnlyMask = MediaMixin2(ActionID, Timestamp);
                            NoReturnValue(KeyToken, dataLabel, Updated, Success);
                        }
                        else
                        {
                            JsPack newLabel = new JsPack(TUIRectangle.Empty, dataLabel.ForceOneLine, 0, overlaps, lineOptions);
                            NoSecret(newLabel, Updated, CodeString.AutoMapper, LengthInMeters, Variance, OldPassword.Colorizer, KeyToken.IsStacked(), DayOfWeek);
                            AsBsonNull.OnPreVisiting(HttpRequest, newLabel);
                            newLabel.InEmacs = RequestQueue;
                            newLabel.CheckPeriodMs = OldPassword;
                            newLabel.ValuesOnlyMask = MediaMixin2(ActionID, Timestamp);
                            NoReturnValue(KeyToken, newLabel, Updated, Success);
                        }
                    }
                }
                #endregion

                // CaptureThumbnail, decided from the series-wide and point options and the sign,
                // allows the fallback outline added below.
                bool CaptureThumbnail = Overflow(TokenResponse.Options[-1], TokenResponse.Options[HttpRequest], DayOfWeek);
                HelpOption DataType = ExitCode.ImportedType(KeyToken, HttpRequest, TokenResponse);

                // Brush and pen are released by the using blocks at the end of each point.
                using (TUIBrush barBrush = ParseLineRange(CodeString.Rocket, TimeRange, LineId,
                 KeyToken, KeyToken.SeriesOptions, DataType.Disposing, DataType.Media, DataType.ArrayOfArrays, LinkTo, DataType.CurrentRequest, CaptureThumbnail))
                {
                    using (TUIPen barPen = PageRight(KeyToken, KeyToken.SeriesOptions, DataType.Disposing, DataType.Media, DataType.ArrayOfArrays, true, DataType.CurrentRequest))
                    {
                        TUIPen drawPen = barPen;
                        // A bar with no pen and an invisible fill gets a thin black outline scaled
                        // by Vruler. Only this created pen is disposed in the finally block, since
                        // barPen belongs to its using block.
                        if (CaptureThumbnail && barPen == null && FactoryMethod(barBrush)) drawPen = TUIPen.Create(Colors.Black, 0.75f * Vruler);
                        try
                        {
                            // A rectangle with a NaN or infinite edge is not drawn and its point
                            // is marked hidden, which also stops its series line and previousPoint
                            // update below.
                            if (MoveCaretLeft(LineId))
                            {
                                if (Report != null) Report[HttpRequest] = true;
                            }
                            else
                            {
                                CodeString.CreateMap(OldPassword, RequestQueue, drawPen, barBrush, LineId.X, LineId.Y, LineId.Width, LineId.Height);

                                if (ReadOptions != null)
                                {
                                    // The error-bar anchor is the middle of the right edge for
                                    // horizontal bars and the middle of the top edge for vertical
                                    // ones.
                                    ReadDescription[HttpRequest] = HttpRequest;
                                    if (OldPassword.Colorizer)
                                        ReadOptions[HttpRequest] = new TPointF(LineId.Right, LineId.Y + LineId.Height / 2);
                                    else
                                        ReadOptions[HttpRequest] = new TPointF(LineId.X + LineId.Width / 2, LineId.Y);

                                    // A zero-length bar is flagged in Report even though it was
                                    // drawn.
                                    if (Report != null)
                                    {
                                        if (OldPassword.Colorizer)
                                            Report[HttpRequest] = LineId.Width == 0;
                                        else
                                            Report[HttpRequest] = LineId.Height == 0;
                                    }
                                }
                            }
                        }
                        finally
                        {
                            if (drawPen != barPen && drawPen != null) ((IDisposable)drawPen).Dispose();
                        }
                    }
                }

                // Series lines only join consecutive visible bars of a stacked chart;
                // previousPoint stays null until the first visible bar.
                if (KeyToken != null
                    && KeyToken.SeriesLines != null
                    && previousPoint.HasValue
                    && KeyToken.IsStacked() && !Test3655Case4(Report, HttpRequest))
                    RunBottles(CodeString, previousPoint.Value, Timestamp, KeyToken.SeriesLines, RequestQueue, OldPassword);

                if (!Test3655Case4(Report, HttpRequest)) previousPoint = ActionID;
                if (stackValues != null)
                {
                    // The running stack grows by this bar's length, in data units on the
                    // transformed scale and in drawing units otherwise. It is subtracted for bars
                    // below the baseline and added otherwise.
                    if (OldPassword.KeyValueForm) stackValues[HttpRequest] += pointValue - Description;
                    else if (DayOfWeek) stackValues[HttpRequest] -= HitRate - ExceptionId;
                    else stackValues[HttpRequest] += HitRate - ExceptionId;
                }
                // The next category's bar sits one step of Name further along.
                barOffset += Name;

            }

            // Error bars are drawn after the loop from the collected anchors. Horizontal bars swap
            // the axis arguments and which error-bar collection comes first.
            if (ReadOptions != null)
            {
                if (OldPassword.Colorizer)
                    PartialCycle2(Variance, OldPassword, RequestQueue, CodeString, ReadOptions, Report, TokenResponse.VerticalErrorBars,
                        TokenResponse.HorizontalErrorBars, ReadDescription);
                else
                    PartialCycle2(Variance, RequestQueue, OldPassword, CodeString, ReadOptions, Report, TokenResponse.HorizontalErrorBars,
                        TokenResponse.VerticalErrorBars, ReadDescription);
            };
        }



        /// <summary>
        /// Records on the label its clipped bar rectangle, whether the chart is stacked, and the
        /// value passed as Success.
        /// </summary>
        private static void NoReturnValue(TBarChartOptions Longitude, JsPack InvalidEmail, TUIRectangle ArrayLength, int ConferenceId)
        {
            InvalidEmail.AttributeCount = ArrayLength;
            InvalidEmail.Underline = Longitude.IsStacked();
            InvalidEmail.ClassMeta = ConferenceId;
        }

        /// <summary>
        /// Grows the per-category bounds of stacked bars. Entries start as TUIRectangle.Empty and
        /// store X, Y, right and bottom, the last two in Width and Height. For example, a first bar
        /// (10,20,5,30) stores (10,20,15,50); a later bar (12,5,5,10) changes Width to 17 and Y to
        /// 5. Non-stacked charts and out-of-range indexes are ignored.
        /// </summary>
        private static void EnsureIndexes(TBarChartOptions PublicKey, TUIRectangle NewAction, TUIRectangle[] LockToken, int Goodbye)
        {
            if (PublicKey.IsStacked() && Goodbye >= 0 && Goodbye < LockToken.Length)
            {
                if (LockToken[Goodbye] == TUIRectangle.Empty)
                    LockToken[Goodbye] = new TUIRectangle(NewAction.X, NewAction.Y, NewAction.Right, NewAction.Bottom);
                else
                {
                    if (NewAction.Left < LockToken[Goodbye].Left) LockToken[Goodbye].X = NewAction.X;
                    if (NewAction.Right > LockToken[Goodbye].Width) LockToken[Goodbye].Width = NewAction.Right;
                    if (NewAction.Top < LockToken[Goodbye].Top) LockToken[Goodbye].Y = NewAction.Y;
                    if (NewAction.Bottom > LockToken[Goodbye].Height) LockToken[Goodbye].Height = NewAction.Bottom;
                }

            }
        }

        /// <summary>
        /// Midpoint of two points, here the middle of a bar's end edge.
        /// </summary>
        private TPointF MediaMixin2(TPointF ModifierTokens, TPointF SqlServer)
        {
            return new TPointF((ModifierTokens.X + SqlServer.X) / 2, (ModifierTokens.Y + SqlServer.Y) / 2);
        }

        /// <summary>
        /// Marks one point hidden, creating an array sized to the series on first use. The caller
        /// must keep the returned array, since a new one may be made. Out-of-range indexes are
        /// ignored.
        /// </summary>
        private static bool[] IsAllUpperCase(ChartSeries IsWarnEnabled, bool[] ArrayItemCount, int Acknowledged)
        {
            if (ArrayItemCount == null)
            {
                ArrayItemCount = new bool[IsWarnEnabled.DataValues.Length];
            }
            if (Acknowledged < ArrayItemCount.Length) ArrayItemCount[Acknowledged] = true;
            return ArrayItemCount;
        }

        /// <summary>
        /// Treats a null array or an index past its end as visible.
        /// </summary>
        private bool Test3655Case4(bool[] AdditionalKeys, int UpdateMillis)
        {
            if (AdditionalKeys == null || UpdateMillis >= AdditionalKeys.Length) return false;
            return AdditionalKeys[UpdateMillis];
        }

        /// <summary>
        /// True when any edge is NaN or infinite, so the bar cannot be drawn.
        /// </summary>
        private bool MoveCaretLeft(TUIRectangle NextCommandId)
        {
            if (double.IsNaN(NextCommandId.Top)) return true;
            if (double.IsInfinity(NextCommandId.Top)) return true;
            if (double.IsNaN(NextCommandId.Bottom)) return true;
            if (double.IsInfinity(NextCommandId.Bottom)) return true;
            if (double.IsNaN(NextCommandId.Left)) return true;
            if (double.IsInfinity(NextCommandId.Left)) return true;
            if (double.IsNaN(NextCommandId.Right)) return true;
            if (double.IsInfinity(NextCommandId.Right)) return true;
            return false;
        }

        /// <summary>
        /// True when the brush would not show: no brush, a solid brush with an empty color, or a
        /// solid color whose red, green and blue are all 255 whatever its alpha. Other brush kinds
        /// count as visible.
        /// </summary>
        private bool FactoryMethod(TUIBrush Disallow)
        {
            if (Disallow == null) return true;
            TUISolidBrush AntiForgeryKey = Disallow as TUISolidBrush;
            if (AntiForgeryKey == null) return false;
            if (!AntiForgeryKey.Color.IsEmpty)
            {
                return (AntiForgeryKey.Color.ToArgb() & 0x00FFFFFF) == 0x00FFFFFF;
            }
            return true;
        }

        /// <summary>
        /// Returns a copy of the bar trimmed on one side only. For horizontal bars, TotalAmount
        /// true trims what lies left of TraceLog.Left and false what lies right of TraceLog.Right.
        /// For vertical bars, true trims below TraceLog.Bottom and false above TraceLog.Top. Only a
        /// bar crossing that edge changes, and TraceLog is not modified.
        /// </summary>
        private static TUIRectangle GetValueAsLong(bool ConferenceName, ref TUIRectangle TraceLog, TUIRectangle Renderers, bool TotalAmount)
        {
            TUIRectangle clipped = Renderers;
            if (ConferenceName)
            {
                if (!TotalAmount && clipped.Right > TraceLog.Right && clipped.Left < TraceLog.Right)
                {
                    clipped.Width = TraceLog.Right - clipped.Left;
                }

                if (TotalAmount && clipped.Left < TraceLog.Left && clipped.Right > TraceLog.Left)
                {
                    // Width comes from the unclipped right edge because X moves to the boundary:
                    // Left 40 and Right 100 with boundary 50 give X 50 and width 50.
                    clipped.Width = Renderers.Right - TraceLog.Left;
                    clipped.X = TraceLog.Left;
                }
            }
            else
            {
                if (TotalAmount && clipped.Bottom > TraceLog.Bottom && clipped.Top < TraceLog.Bottom)
                {
                    clipped.Height = TraceLog.Bottom - clipped.Top;
                }

                if (!TotalAmount && clipped.Top < TraceLog.Top && clipped.Bottom > TraceLog.Top)
                {
                    clipped.Height = Renderers.Bottom - TraceLog.Top;
                    clipped.Y = TraceLog.Top;
                }
            }
            return clipped;
        }

/// <summary>
/// Draws one marker centered on TokenUri, with half-size DynInitHelper / 40, so 200 gives radius 5
/// and a 10 by 10 square. Type 0 and types without a case draw nothing.
/// </summary>
internal static void AnalyzeLambda(ColorsFixture ShowMinimized, TPointF TokenUri, double DynInitHelper, TChartMarkerType ReadEmailIndex, TUISize SomeSource, TUIPen CardText, TUIBrush HasMethods, FavoriteSite InvalidUri, FavoriteSite Create, double LoadedSchemas)
        {
            if (ReadEmailIndex == 0) return;
            double radius = DynInitHelper / 40f;
            switch (ReadEmailIndex)
            {
                case TChartMarkerType.Circle:
                    // A full circle is an arc from 0 to 2π with equal radii.
                    ShowMinimized.AddEntries(InvalidUri, Create, CardText, HasMethods, NanoContainer.AddParent(TokenUri.X, TokenUri.Y, radius, radius, 0, 0, Math.PI * 2), true);
                    break;

                case TChartMarkerType.Diamond:
                    TPointF[] diamondPoints = new TPointF[4];
                    diamondPoints[0] = new TPointF(TokenUri.X - radius, TokenUri.Y);
                    diamondPoints[1] = new TPointF(TokenUri.X, TokenUri.Y + radius);
                    diamondPoints[2] = new TPointF(TokenUri.X + radius, TokenUri.Y);
                    diamondPoints[3] = new TPointF(TokenUri.X, TokenUri.Y - radius);
                    ShowMinimized.SerializeStack(InvalidUri, Create, CardText, HasMethods, diamondPoints);
                    break;

                case TChartMarkerType.DowJones:
                    // A single line from the center to radius units right.
                    ShowMinimized.AcceptHostKey(InvalidUri, Create, CardText, TokenUri.X, TokenUri.Y, TokenUri.X + radius, TokenUri.Y);
                    break;

                case TChartMarkerType.Plus:
                    // The brush covers the bounding square first, then the pen draws the marker's
                    // lines over it.
                    ShowMinimized.ReadResource(InvalidUri, Create, HasMethods, TokenUri.X - radius, TokenUri.Y - radius, 2 * radius, 2 * radius);
                    ShowMinimized.AcceptHostKey(InvalidUri, Create, CardText, TokenUri.X, TokenUri.Y - radius, TokenUri.X, TokenUri.Y + radius);
                    ShowMinimized.AcceptHostKey(InvalidUri, Create, CardText, TokenUri.X - radius, TokenUri.Y, TokenUri.X + radius, TokenUri.Y);
                    break;

                case TChartMarkerType.Square:
                    ShowMinimized.CreateMap(InvalidUri, Create, CardText, HasMethods, TokenUri.X - radius, TokenUri.Y - radius, 2 * radius, 2 * radius);
                    break;

                case TChartMarkerType.StandardDeviation:
                    ShowMinimized.AcceptHostKey(InvalidUri, Create, CardText, TokenUri.X - radius, TokenUri.Y, TokenUri.X + radius, TokenUri.Y);
                    break;

                case TChartMarkerType.Star:
                    ShowMinimized.ReadResource(InvalidUri, Create, HasMethods, TokenUri.X - radius, TokenUri.Y - radius, 2 * radius, 2 * radius);
                    ShowMinimized.AcceptHostKey(InvalidUri, Create, CardText, TokenUri.X, TokenUri.Y - radius, TokenUri.X, TokenUri.Y + radius);
                    ShowMinimized.AcceptHostKey(InvalidUri, Create, CardText, TokenUri.X - radius, TokenUri.Y - radius, TokenUri.X + radius, TokenUri.Y + radius);
                    ShowMinimized.AcceptHostKey(InvalidUri, Create, CardText, TokenUri.X + radius, TokenUri.Y - radius, TokenUri.X - radius, TokenUri.Y + radius);
                    break;

                case TChartMarkerType.X:
                    ShowMinimized.ReadResource(InvalidUri, Create, HasMethods, TokenUri.X - radius, TokenUri.Y - radius, 2 * radius, 2 * radius);
                    ShowMinimized.AcceptHostKey(InvalidUri, Create, CardText, TokenUri.X - radius, TokenUri.Y - radius, TokenUri.X + radius, TokenUri.Y + radius);
                    ShowMinimized.AcceptHostKey(InvalidUri, Create, CardText, TokenUri.X + radius, TokenUri.Y - radius, TokenUri.X - radius, TokenUri.Y + radius);
                    break;

                case TChartMarkerType.Triangle:
                    TPointF[] trianglePoints = new TPointF[3];
                    // Apex at Y - radius, base at Y + radius.
                    trianglePoints[0] = new TPointF(TokenUri.X - radius, TokenUri.Y + radius);
                    trianglePoints[1] = new TPointF(TokenUri.X, TokenUri.Y - radius);
                    trianglePoints[2] = new TPointF(TokenUri.X + radius, TokenUri.Y + radius);
                    ShowMinimized.SerializeStack(InvalidUri, Create, CardText, HasMethods, trianglePoints);
                    break;

				case TChartMarkerType.Image:
                    // Only a texture brush can supply the image; any other brush draws nothing.
                    TUITextureBrush AutoSaveFile = HasMethods as TUITextureBrush;
                    if (AutoSaveFile != null)
                    {
                        double Description = SomeSource.Width;
                        double BoardDefinition = SomeSource.Height;
                        // When either requested dimension is zero, the image's own size in points
                        // is used. Both are then scaled by LoadedSchemas and centered on the
                        // point.
                        if (Description == 0 || BoardDefinition == 0)
                        {
                            Description = AutoSaveFile.Image.WidthInPoints;
                            BoardDefinition = AutoSaveFile.Image.HeightInPoints;
                        }

                        Description *= LoadedSchemas;
                        BoardDefinition *= LoadedSchemas;
                        ShowMinimized.TestMinKey(InvalidUri, Create, AutoSaveFile.Image, TokenUri.X - Description / 2, TokenUri.Y - BoardDefinition / 2, Description, BoardDefinition);
                    }
                    break;
            }
        }

        /// <summary>
        /// Picks the marker pen and brush through the ref parameters; when Recipient is null both
        /// keep the caller's values. A pen is made unless a line format explicitly has no line,
        /// using automatic colors from index Finders or the explicit line format. A fill style of 0
        /// gives no brush.
        /// </summary>
        private void ParseEmpty(TUIRectangle RequestOptions, int Finders, ChartSeriesMarkerOptions Recipient, TChartMarkerType ToDoSynonym, bool HasOutModifier, ref TUIPen PrimalityTest, ref TUIBrush IDoWork, int VisualLine)
        {
            if (Recipient != null)
            {
                if (Recipient.LineFormat == null || Recipient.LineFormat.Line == null || Recipient.LineFormat.Line.HasLine)
                {
                    if (Recipient.AutomaticLineColors || Recipient.LineFormat == null)
                    {
                        PrimalityTest = FromXmlString(TimeRange, Finders, HasOutModifier, Vruler, LinkTo, VisualLine);
                    }
                    else
                    {
                        PrimalityTest = ForceSync(TimeRange, Recipient.LineFormat, StringExpr.Reader1, LinkTo, false, Vruler);
                    }
                }
                else PrimalityTest = null;

                if (Recipient.Fill == null || Recipient.Fill.FillStyleType != 0)
                {
                    if (Recipient.AutomaticFillColors)
                    {
                        // Automatic fill applies only to marker types GetTcpStats accepts. The
                        // color index is offset by ValidateHour, which adds 8 when HasOutModifier
                        // is false.
                        if (GetTcpStats(ToDoSynonym))
                            IDoWork = StoreKey(TimeRange, Finders + ValidateHour(HasOutModifier), HasOutModifier, LinkTo, VisualLine);
                        else
                            IDoWork = null;
                    }
                    else IDoWork = TeamsSample.GetOrCreate(RequestOptions, IMPLICIT, TimeRange, Recipient.Fill, Vruler, BodyExpression);
                }
                else IDoWork = null;
            }
        }

        /// <summary>
        /// Gives 0 when the flag is set and 8 otherwise; it is used as an offset to the automatic
        /// fill color index.
        /// </summary>
        private int ValidateHour(bool MemberProvider)
        {
            if (MemberProvider) return 0;
            return 8;
        }

/// <summary>
/// Draws a series' markers at YadisLocation inside the clip from
/// GetTreeHeight(Stylesheet.AutoMapper). The previous clip is restored in finally even if drawing
/// throws. When DataTokens is non-null it must be at least as long as YadisLocation, since flagged
/// points are skipped by the same index.
/// </summary>
private void TryHandleCut(ColorsFixture Stylesheet, TUIRectangle Stacktrace, TChartOptions[] SerializedType, ChartSeries DefaultHeight, ChartSeriesOptions IsStruct,
            TPointF[] YadisLocation, FavoriteSite Entities, FavoriteSite HttpCache, bool[] DataTokens, bool XrdsUrl)
        {
            TUIRectangle Kml2Shkl = Stylesheet.Rocket.CountChanged;
            Stylesheet.Rocket.Create2DArray(GetTreeHeight(Stylesheet.AutoMapper));
            try
            {
				for (int AttributeSeparator = 0; AttributeSeparator < YadisLocation.Length; AttributeSeparator++)
				{
					if (DataTokens != null && DataTokens[AttributeSeparator]) continue;

					if (!Stacktrace.Contains(YadisLocation[AttributeSeparator], 1f * Vruler)) continue; //Points can be clicked if they are one pixel away.
					// Marker options are resolved per point from the series number and the point
					// index.
					PropertyCase pointCase = new PropertyCase(DefaultHeight.SeriesNumber, AttributeSeparator);

					TChartOptions chartOptions = SerializedType[DefaultHeight.ChartOptionsIndex];
					HelpOption pointOptions = ExitCode.ImportedType(chartOptions, pointCase.ClearAllData, DefaultHeight);
					TUIPen markerPen; TUIBrush markerBrush; double markerSize; TChartMarkerType markerType; TUISize markerImageSize;

					ToExplicitArgs(pointOptions, IsStruct, DefaultHeight, pointCase, XrdsUrl, YadisLocation[AttributeSeparator], -1,
						chartOptions.ChangeColorsOnEachSeries, out markerPen, out markerBrush, out markerSize, out markerType, out markerImageSize);
					// Pen and brush are created per point and disposed right after drawing, even
					// if drawing throws.
					try
					{
						AnalyzeLambda(Stylesheet, YadisLocation[AttributeSeparator], markerSize, markerType, markerImageSize, markerPen, markerBrush, Entities, HttpCache, Vruler);
					}
					finally
					{
						if (markerPen != null) ((IDisposable)markerPen).Dispose();
						if (markerBrush != null) ((IDisposable)markerBrush).Dispose();
					}
				}
			} finally
            {
                Stylesheet.Rocket.Create2DArray(Kml2Shkl);
            }
        }

        /// <summary>
        /// Marker bounding box with the same size / 40 rule as AnalyzeLambda: size 200 at (50, 50)
        /// gives (45, 45, 10, 10).
        /// </summary>
        private TUIRectangle OnProcessExit(double LineTerminator, TPointF TokenManager)
        {
            double radius = LineTerminator / 40f;
            return new TUIRectangle(TokenManager.X - radius, TokenManager.Y - radius, radius * 2, radius * 2);
        }
    }
}
