/*
 * Works out where a chart's plot area goes inside the chart rectangle, and paints the chart
 * background and the plot frame. DispatchCommit drives the layout. With automatic layout it trims
 * strips off the area for a data label, the legend and each axis title, and GetCriteria makes each
 * cut. With a manual layout it turns a stored relative rectangle into an absolute one and clamps
 * it to the chart. Both paths then pass through BinaryToHex, which measures axis labels on scratch
 * canvases (CreateMargin, SetSave, HasFlag), pulls edges in so the labels fit, and fills the label
 * cache passed by ref; radar and map plots are then squared, and automatic pie plots shrink to a
 * centred square. The measuring and painting methods read the instance members VoiceName, LockErr
 * and Notebooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.Pdf;
using System.Drawing;

namespace FlexCel.Render
{
    partial class OrderStatusDto : MvxApplication
    {
        /// <summary>
        /// Returns a rectangle placed so that a box of the size UrlNewTarget.OnHelp gives for
        /// CreatedOn is centred on the middle of the DefaultClosed by MobileUrl area at Sparkplugs.
        /// NamespaceCount is the angle in degrees, turned into its sine and cosine for that call.
        /// The position is offset by PrimitiveType's origin, and the result keeps CreatedOn's own
        /// width and height. Example: Sparkplugs (10, 20) and a 100 by 40 area give centre (60,
        /// 40); a 30 by 10 size with PrimitiveType at (0, 0) gives left 45 and top 35.
        /// </summary>
        static TUIRectangle GetCsrfToken(TUIRectangle PrimitiveType, TUIRectangle CreatedOn, TPointF Sparkplugs, double DefaultClosed, double MobileUrl, double NamespaceCount)
        {
            double pcX = Sparkplugs.X + DefaultClosed / 2;
            double pcY = Sparkplugs.Y + MobileUrl / 2;
            double sinA = Math.Sin((NamespaceCount * Math.PI) / 180);
            double cosA = Math.Cos((NamespaceCount * Math.PI) / 180);
            TUIRectangle size = UrlNewTarget.OnHelp(CreatedOn, sinA, cosA);

            return new TUIRectangle(PrimitiveType.Left + pcX - size.Width / 2, PrimitiveType.Top + pcY - size.Height / 2, CreatedOn.Width, CreatedOn.Height);
        }

        /// <summary>
        /// Returns the vertical space a data label takes, or 0 when there is no label, or it is
        /// deleted, has no text options, may overlap the chart or has no set position. The space is
        /// Y2 as a fraction of ProxyUrl's height plus the IsCancelled.Version1 padding, and the
        /// padding is dropped when Y2 is 0. Example: Y2 = 0.1 on a 300-high area gives 30 plus the
        /// padding.
        /// </summary>
        static double Accepts(TDataLabel IoTHubDeviceId, TUIRectangle ProxyUrl, TUIRectangle ReaderStrategy, UrlNewTarget DBUserName, SpecialType IsCancelled, TFlxChartFont RequestCountry)
        {
            if (IoTHubDeviceId == null) return 0;
            if (IoTHubDeviceId.LabelOptions == null || IoTHubDeviceId.LabelOptions.Deleted) return 0;
            if (IoTHubDeviceId.TextOptions == null) return 0;
            if (IoTHubDeviceId.LabelOptions.CanOverlapWithChart) return 0;
            if (!IoTHubDeviceId.PositionZeroBased.HasValue) return 0;

            double extraMargin = IoTHubDeviceId.PositionZeroBased.Value.Y2 == 0 ? 0 : IsCancelled.Version1;
            return  IoTHubDeviceId.PositionZeroBased.Value.Y2 * ProxyUrl.Height + extraMargin;
        }

        /// <summary>
        /// Returns the final plot rectangle. Layout is automatic when Remaining is null or its
        /// position is automatic. In that case strips are cut for the label, the legend and the
        /// axis titles, and titlesPos keeps the area as it was before the axis titles were cut.
        /// With a manual layout titlesPos stays empty, and newRect is the whole chart area. After
        /// the common label fitting, only automatic layout insets the edges that still touch
        /// titlesPos and squares pie plots. Radar and map squaring applies to both layouts.
        /// </summary>
        TUIRectangle DispatchCommit(Provenance FriendlyName, TChartPlotArea Remaining, TChartAxis[] CapturedScopes,
            BundleObject[] IsAddOn, BundleObject[] IndentSize, ref TUIRectangle SignUpLinkText, ScaleFactor Cusine,
            UrlNewTarget ShowEventIndex, TDataLabel SummaryEvents, ref object[][] Caching, SpecialType DataUri, 
            TChartOptions[] CurrentChunk, TDataLabel AddressExample, TFlxChartFont Unmute, TFlxChartFont RawDocument, TUIRectangle Ancestors)
        {
            TUIRectangle axesPos;
            TUIRectangle titlesPos = TUIRectangle.Empty;
            bool autoLayout = Remaining == null || Remaining.Position.IsAutomatic;

            TUIRectangle newRect;
            if (autoLayout)
            {
                // ReadAsXml removes the top strip taken by the data label, and ValidateHour then
                // removes the legend's strip from what is left.
                axesPos = ReadAsXml(SignUpLinkText, SummaryEvents, DataUri);

                axesPos = ValidateHour(axesPos, DataUri, Cusine);

                // Saved as the bound before the axis titles, so that BinaryToHex and CopyAELToSEL
                // can tell which plot edges still sit on it.
                titlesPos = axesPos;
                axesPos = GetCertificate(SignUpLinkText, axesPos, Ancestors, ShowEventIndex, IsAddOn, IndentSize, DataUri, RawDocument);

                newRect = axesPos;
            }
            else
            {
                // Stored coordinates are relative to either SignUpLinkText or Ancestors, as chosen
                // by RectangleStartsAtZero.
                TUIRectangle layoutRelativeTo = Remaining.Position.RectangleStartsAtZero ? SignUpLinkText : Ancestors;
                TChartRelativeRectangle layoutRect = Remaining.Position.Rectangle;

                // In Factor mode X2 is the factor itself. Otherwise it is mapped by X2*2-1, so 0.8
                // gives 0.6, and anything at or below 0.5 clamps to 0. Y2 is handled the same way
                // below.
                double xfactor = layoutRect.WidthMode == TChartLayoutMode.Factor ? layoutRect.X2 : (layoutRect.X2 * 2 - 1);
                if (xfactor < 0) xfactor = 0;
                double yfactor = layoutRect.HeightMode == TChartLayoutMode.Factor ? layoutRect.Y2 : (layoutRect.Y2 * 2 - 1);
                if (yfactor < 0) yfactor = 0;

                // The point passed to CalcRect sits in from the reference area's left and top by
                // half of the unused share of each side. With xfactor 0.6 and a width of 500, it
                // is 100 in from the left.
                TPointF bottomLeft = new TPointF(layoutRelativeTo.Left + layoutRelativeTo.Width * (1 - xfactor) / 2,
                    layoutRelativeTo.Top + layoutRelativeTo.Height * (1 - yfactor) / 2);

                axesPos = layoutRect.CalcRect(bottomLeft, layoutRelativeTo);
                // Clamps the manual rectangle so that it does not extend past the chart area.
                axesPos = TestTakeWhile(axesPos, SignUpLinkText);

                // Only an outer layout target, which includes the axis labels, is shrunk here for
                // them, with no extra padding (false). A Plot target is the plot itself and is
                // only shrunk by the common call below.
                if (Remaining.Position.LayoutTarget != TChartLayoutTarget.Plot)
                {
                    axesPos = BinaryToHex(FriendlyName, CapturedScopes, IsAddOn, IndentSize, ShowEventIndex, ref Caching, DataUri, axesPos,
                        axesPos, TUIRectangle.Empty, false, axesPos);
                }
                
                // newRect is the area the labels are measured against in the common call below.
                // Its edges are also compared with titlesPos there, which is empty in this branch.
                newRect = SignUpLinkText;

            }

            // The common pass, with extra side spacing switched on (true). Ancestors is handed
            // through to the label canvases.
            axesPos = BinaryToHex(FriendlyName, CapturedScopes, IsAddOn, IndentSize, ShowEventIndex, ref Caching, DataUri, newRect, axesPos,
                titlesPos, true, Ancestors);


            if (autoLayout)
            {
                axesPos = CopyAELToSEL(titlesPos, axesPos, DataUri.IsDisposed);
            }

            // Runs for both layouts, unlike the pie squaring that follows.
            axesPos = CloseLayout(CurrentChunk, axesPos.X, axesPos.Y, axesPos.Right, axesPos.Bottom);

            if (autoLayout)
            {
                axesPos = TodayAt(CurrentChunk, AddressExample, axesPos);
            }

            return axesPos;
        }

        /// <summary>
        /// Returns IsString unchanged when it lies fully inside AsRegex; otherwise returns the part
        /// of it that is inside. Example: (0,0)-(120,50) inside (10,0)-(100,100) gives
        /// (10,0)-(100,50). Rectangles that do not overlap at all give a right edge to the left of
        /// the left edge.
        /// </summary>
        static TUIRectangle TestTakeWhile(TUIRectangle IsString, TUIRectangle AsRegex)
        {
            if (IsString.Left >= AsRegex.Left &&
                IsString.Right <= AsRegex.Right &&
                IsString.Top >= AsRegex.Top &&
                IsString.Bottom <= AsRegex.Bottom)
            {
                return IsString;
            }

            return TUIRectangle.FromLTRB(Math.Max(IsString.Left, AsRegex.Left),
                Math.Max(IsString.Top, AsRegex.Top),
                Math.Min(IsString.Right, AsRegex.Right),
                Math.Min(IsString.Bottom, AsRegex.Bottom));
        }

        /// <summary>
        /// Pulls the edges of ErrorsCount in so that the axis labels, measured by CreateMargin
        /// against Immortal, fit. It returns ErrorsCount unchanged when either bundle array is
        /// null. An edge moves only when the label bounds mT, widened by PersistIfNull, lie inside
        /// it. When CacheDiscovery is true, an extra gap is added on each moved edge: one amount
        /// when Values3's edge equals Immortal's, another when it does not.
        /// </summary>
        TUIRectangle BinaryToHex(Provenance RequiredArity, TChartAxis[] FlyWeight, BundleObject[] PolicyUrl, BundleObject[] ScrollViewer,
            UrlNewTarget InputLength, ref object[][] IsConfirmed, SpecialType Facility, TUIRectangle Immortal, TUIRectangle ErrorsCount,
            TUIRectangle Values3,
            bool CacheDiscovery, TUIRectangle IsFlaged)
        {
            TUIRectangle newMaxRect = ErrorsCount;
            if (PolicyUrl != null && ScrollViewer != null)
            {
                TUIRectangle mT = CreateMargin(RequiredArity, Immortal, ErrorsCount, FlyWeight, InputLength, ref IsConfirmed, Facility, IsFlaged, PolicyUrl, ScrollViewer);

                // Example: a current X of 10, mT.X of 40 and PersistIfNull of 5 give 35 > 10. The
                // left edge moves to 35, plus any extra gap.
                if (mT.X - Facility.PersistIfNull > newMaxRect.X)
                {
                    double offset = mT.X - Facility.PersistIfNull;
                    if (CacheDiscovery)
                    {
                        if (Values3.Left == Immortal.Left)
                            offset += Facility.PauseRequested; //Adding space for the plot axis and pie chart based
                        else 
                            offset += Facility.GetMethod; //Adding space for categories
                    }

                    // Right is saved before X is set, so that Width can be rebuilt with the right
                    // edge where it was.
                    double right = newMaxRect.Right;
                    newMaxRect.X = offset;
                    newMaxRect.Width = right - offset;
                }

                if (mT.Y - Facility.PersistIfNull > newMaxRect.Y)
                {
                    double offset = mT.Y - Facility.PersistIfNull;
                    if (CacheDiscovery)
                    {
                        if (Values3.Top == Immortal.Top)
                            offset += Facility.LuisServices; //Adding space for the plot axis and pie chart based
                        else
                            offset += Facility.Boundary; //Adding space for categories
                    }
                    // Same idea as for the left edge: Bottom is kept while Y moves down.
                    double bottom = newMaxRect.Bottom;
                    newMaxRect.Y = offset;
                    newMaxRect.Height = bottom - offset;
                }


                // The right edge moves in only if mT.Right plus PersistIfNull lies left of it.
                // Width is measured from the current X, which the step above may already have
                // moved.
                if (mT.Right + Facility.PersistIfNull < newMaxRect.Right)
                {
                    newMaxRect.Width = mT.Right + Facility.PersistIfNull - newMaxRect.X;
                    if (CacheDiscovery)
                    {
                        if (Values3.Right == Immortal.Right)
                            newMaxRect.Width -= Facility.PauseRequested;  //Adding  space for the plot axis and pie chart based
                        else
                            newMaxRect.Width -= Facility.GetMethod; //Adding space for categories
                    }
                }

                // The right-edge rule applied to the bottom, using the Y adjusted above.
                if (mT.Bottom + Facility.PersistIfNull < newMaxRect.Bottom)
                {
                    newMaxRect.Height = mT.Bottom + Facility.PersistIfNull - newMaxRect.Y;
                    if (CacheDiscovery)
                    {
                        if (Values3.Bottom == Immortal.Bottom)
                            newMaxRect.Height -= Facility.LuisServices; //Adding space for the end of x axis
                        else
                            newMaxRect.Height -= Facility.Boundary; //Adding space for categories
                    }
                }
            }
            return newMaxRect;
        }

        /// <summary>
        /// Insets by ContextColumn each edge of DateWithAllDay that lies within 1 unit of the same
        /// edge of VisualLines, and leaves the other edges alone. Example: lefts of 10 and 10.4
        /// differ by 0.4, so that left edge moves right by ContextColumn, while a top 30 units away
        /// stays where it is.
        /// </summary>
        static TUIRectangle CopyAELToSEL(TUIRectangle VisualLines, TUIRectangle DateWithAllDay, double ContextColumn)
        {
            double dl = Math.Abs(DateWithAllDay.Left - VisualLines.Left) < 1 ? ContextColumn : 0.0;
            double dt = Math.Abs(DateWithAllDay.Top - VisualLines.Top) < 1 ? ContextColumn : 0.0;
            double dr = Math.Abs(DateWithAllDay.Right - VisualLines.Right) < 1 ? ContextColumn : 0.0;
            double db = Math.Abs(DateWithAllDay.Bottom - VisualLines.Bottom) < 1 ? ContextColumn : 0.0;

            return TUIRectangle.FromLTRB(DateWithAllDay.Left + dl, DateWithAllDay.Top + dt, DateWithAllDay.Right - dr, DateWithAllDay.Bottom - db);
        }

        /// <summary>
        /// With no axes, Substring comes back unchanged; otherwise SetSave measures the axis labels
        /// and returns the narrowed rectangle.
        /// </summary>
        TUIRectangle CreateMargin(Provenance Employees, TUIRectangle IsNestedPublic, TUIRectangle Substring,
            TChartAxis[] RegisterUrl, UrlNewTarget SelectAll, ref object[][] Underscores, SpecialType FollowUpDays, TUIRectangle DisplayText,
            BundleObject[] HalfAnHour, BundleObject[] TrimWhiteSpace)
        {
            TUIRectangle margins = Substring;

            if (RegisterUrl != null && RegisterUrl.Length > 0)
            {
                margins = SetSave(Employees, RegisterUrl, SelectAll, margins, IsNestedPublic, ref Underscores, DisplayText, 
                    HalfAnHour, TrimWhiteSpace);
            }

            return margins;
        }

        /// <summary>
        /// Squares the LTRB rectangle when any entry in Combine is a radar or map chart. It trims
        /// the longer side equally at both ends, so the centre stays put; for example 0,0,300,200
        /// becomes 50,0,250,200. The method returns at the first such entry; with none, the edges
        /// come back as given. Combine must not be null, because its Length is read.
        /// </summary>
        static TUIRectangle CloseLayout(TChartOptions[] Combine, double BinaryValue, double MailAddress, double RequiredInput, double ImageAlign)
        {
            for (int i = 0; i < Combine.Length; i++)
            {
                switch (Combine[i].ChartType)
                {
                    case TChartType.Radar:
                    case TChartType.Map:
                        {
                            double w = Math.Abs(RequiredInput - BinaryValue); //we want to make this square.
                            double h = Math.Abs(ImageAlign - MailAddress);
                            if (w > h)
                            {
                                BinaryValue += (w - h) / 2;
                                RequiredInput -= (w - h) / 2;
                            }
                            else
                            {
                                MailAddress += (h - w) / 2;
                                ImageAlign -= (h - w) / 2;
                            }
                            return TUIRectangle.FromLTRB(BinaryValue, MailAddress, RequiredInput, ImageAlign);
                        }
                }
            }

            return TUIRectangle.FromLTRB(BinaryValue, MailAddress, RequiredInput, ImageAlign);
        }

        /// <summary>
        /// Shrinks pie plots to a centred square through GetBackend; non-pie plots come back
        /// unchanged. The square is used when there is more than one chart option entry. With a
        /// single entry it is used when there are data label options and the chart is a doughnut or
        /// the label position is Default, AutoPie or Outside. A single entry with no label options
        /// keeps the full rectangle.
        /// </summary>
        static TUIRectangle TodayAt(TChartOptions[] SomeProperty, TDataLabel ShellVersion, TUIRectangle HasShopVerb)
        {
            AddIncludeFile(SomeProperty, out bool hasPie, out bool hasDoughnut);

            if (!hasPie) return HasShopVerb;

            // This local named margins is a flag. With several option entries it is already true,
            // and the label check below is skipped.
            bool margins = SomeProperty.Length > 1;

            if (!margins && ShellVersion != null && ShellVersion.LabelOptions != null)
            {
                TDataLabelPosition dlp = ShellVersion.LabelOptions.Position;

                if (hasDoughnut || dlp == TDataLabelPosition.Default || dlp == TDataLabelPosition.AutoPie || dlp == TDataLabelPosition.Outside)
                {
                    margins = true;
                }
            }

            if (margins) return GetBackend(HasShopVerb);

            return HasShopVerb;
        }

        static TUIRectangle GetBackend(TUIRectangle NullByteArray)
        {
            double m = Math.Abs(NullByteArray.Width);
            double n = Math.Abs(NullByteArray.Height);
            // The shorter side is used, so the result is square and inside the area. For example,
            // a shorter side of 200 gives w = 200*0.875-2.8 = 172.2, centred on both axes. A
            // negative w is clamped to 0.
            double w = Math.Min(m, n) * 0.875 - 2.8;
            if (w < 0) w = 0;

            return new TUIRectangle(NullByteArray.X + (m - w) / 2, NullByteArray.Y + (n - w) / 2, w, w);
        }

        /// <summary>
        /// Sets StreetNumber when any entry is a pie. Sets NumberOfYields when a pie entry is also
        /// a TPieChartOptions with IsDoughnut set, so the second flag is never true without the
        /// first. The loop stops once both flags are true.
        /// </summary>
        private static void AddIncludeFile(TChartOptions[] Stylizer, out bool StreetNumber, out bool NumberOfYields)
        {
            StreetNumber = false;
            NumberOfYields = false;
            for (int i = 0; i < Stylizer.Length; i++)
            {
                if (Stylizer[i].ChartType == TChartType.Pie)
                {
                    StreetNumber = true;
                    TPieChartOptions po = Stylizer[i] as TPieChartOptions;
                    if (po != null && po.IsDoughnut)
                    {
                        NumberOfYields = true;
                    }
                }

                if (StreetNumber && NumberOfYields) return;
            }
        }

        /// <summary>
        /// Measures the labels of both axis groups and returns IsCharSetAnsi narrowed to fit them.
        /// RefreshPad fills maxOLLength, Items2 and maxOVLength and adds to the cache Integer by
        /// ref; TestGeoNear then builds Items1 from that length array and Items2. HasFlag fits
        /// Items1 with Items2 as partners, then the reverse, and each call starts from the
        /// rectangle the previous one returned.
        /// </summary>
        TUIRectangle SetSave(Provenance DetailKey, TChartAxis[] OnlyInC, UrlNewTarget BTreeLocations, TUIRectangle IsCharSetAnsi, 
            TUIRectangle Tenant, ref object[][] Integer, TUIRectangle TheString2, 
            BundleObject[] RecreateState, BundleObject[] IdProperty)
        {
            // innerRect has Tenant's size, with its top-left at Tenant's centre; for example
            // Tenant 0,0,400,300 gives 200,150,400,300.
            TUIRectangle innerRect = new TUIRectangle(Tenant.X + Tenant.Width / 2, Tenant.Y + Tenant.Height / 2, Tenant.Width, Tenant.Height);

            int[] maxOLLength;
            int[] maxOVLength;
            BundleObject[] Items1;
            BundleObject[] Items2;

            
            RefreshPad(innerRect, DetailKey, BTreeLocations.Patterns, BTreeLocations.ColumnHandle, BTreeLocations.PrefixAlias, OnlyInC, out maxOLLength,
                out Items2, out maxOVLength, ref Integer);

            TestGeoNear(innerRect, DetailKey, BTreeLocations.Patterns, BTreeLocations.ColumnHandle, BTreeLocations.PrefixAlias, OnlyInC,
                maxOLLength, Items2, out Items1);


            TUIRectangle newCurrentRect = IsCharSetAnsi;
            // Shares Tenant's top-left but is twice as wide and twice as high; the label canvases
            // lay out in this area.
            TUIRectangle maxRedirects = new TUIRectangle(Tenant.Left, Tenant.Top, Tenant.Width * 2, Tenant.Height * 2);

            newCurrentRect = HasFlag(DetailKey, Tenant, maxRedirects, TheString2, Items1, innerRect, Items2, newCurrentRect);
            newCurrentRect = HasFlag(DetailKey, Tenant, maxRedirects, TheString2, Items2, innerRect, Items1, newCurrentRect);

            // InitMap values found while measuring are copied back by index, up to the shorter
            // length. The copy is skipped when either array is null, and entries past that length
            // keep their old value.
            if (RecreateState != null && Items1 != null)
            {
                for (int i = 0; i < Math.Min(RecreateState.Length, Items1.Length); i++)
                {
                    RecreateState[i].InitMap = Items1[i].InitMap;
                }
            }


            if (IdProperty != null && Items2 != null)
            {
                for (int i = 0; i < Math.Min(IdProperty.Length, Items2.Length); i++)
                {
                    IdProperty[i].InitMap = Items2[i].InitMap;
                }
            }

            return newCurrentRect;
        }

        /// <summary>
        /// For each item with NoAttributes set, lays out its labels on a fresh canvas over
        /// MaxRedirects and narrows AutoHideSize by the bounds the canvas reports; other items are
        /// skipped. The partner is CurrentPC at the same index, or its last entry when CurrentPC is
        /// shorter.
        /// </summary>
        private TUIRectangle HasFlag(Provenance Humidity, TUIRectangle ForeignKeys, TUIRectangle MaxRedirects, TUIRectangle WarningsCount,
            BundleObject[] ExpiresIn, TUIRectangle OldReference, BundleObject[] CurrentPC, TUIRectangle AutoHideSize)
        {
            TUIRectangle margins = AutoHideSize;

            for (int i = 0; i < ExpiresIn.Length; i++)
            {
                if (!ExpiresIn[i].NoAttributes) continue;


                FromDateTime canvas = new FromDateTime(VoiceName);
                OpenIdHelper AfD = new OpenIdHelper(canvas, MaxRedirects, LockErr, WarningsCount, Notebooks);
                TUIRectangle DataValues = OldReference;
                // NotNullCheck repeats the layout until the item's InitMap settles, so the bounds
                // read just below come from the last pass.
                NotNullCheck(Humidity, ExpiresIn[i], CurrentPC[Math.Min(i, CurrentPC.Length - 1)], MaxRedirects, AfD, DataValues);

                // The 0.1-wide mark at the horizontal middle of ForeignKeys is a line the edges
                // may not cross. The vertical call below uses a mark at the vertical middle
                // instead.
                margins = ComputeNames(margins, ForeignKeys, canvas.GetChildren(), DataValues,
                    new TUIRectangle((ForeignKeys.Left + ForeignKeys.Right) / 2, 0, 0.1, 0.1));

                margins = ToPerson(margins, ForeignKeys, canvas.GetChildren(), DataValues,
                    new TUIRectangle(0, (ForeignKeys.Top + ForeignKeys.Bottom) / 2, 0.1, 0.1));
            }

            return margins;
        }

        /// <summary>
        /// Moves the left and right edges of MatchCaseText inward by how far the drawn bounds
        /// SpaManiPedi stick out past ElementMethod, plus 0.01, counted from RequestToken's edges.
        /// An edge never moves past EmailHash and never goes outside MatchCaseText; Y and height
        /// are kept, and empty bounds return MatchCaseText as is. Example: RequestToken from 0 to
        /// 400, ElementMethod left 50 and bounds left 20 give l2 = 30.01, so l = 30.01. That value
        /// stands because EmailHash's left of 200 is further in and MatchCaseText's left of 10 is
        /// further out.
        /// </summary>
        static TUIRectangle ComputeNames(TUIRectangle MatchCaseText, TUIRectangle RequestToken, TUIRectangle SpaManiPedi, TUIRectangle ElementMethod, TUIRectangle EmailHash)
        {
            if (SpaManiPedi.Width == 0 || SpaManiPedi.Height == 0) return MatchCaseText;

            double l = RequestToken.X;
            double r = RequestToken.Right;

            double l2 = ElementMethod.Left - SpaManiPedi.Left + 0.01;
            if (l2 > 0) l = RequestToken.Left + l2;
            if (l > EmailHash.Left) l = EmailHash.Left;
           
            if (l < MatchCaseText.Left) l = MatchCaseText.Left;

            l2 = SpaManiPedi.Right - ElementMethod.Right + 0.01;
            if (l2 > 0) r = RequestToken.Right - l2;
            if (r < EmailHash.Right) r = EmailHash.Right;
            if (r > MatchCaseText.Right) r = MatchCaseText.Right;


            return new TUIRectangle(l, MatchCaseText.Y, r - l, MatchCaseText.Height);
        }

        /// <summary>
        /// The vertical counterpart of ComputeNames. Top and bottom move in from ButtonToolTip's
        /// edges by how far Server sticks out past MapValue, plus 0.01, bounded by UniqueID and by
        /// LastWarning; X and width are kept. Example: ButtonToolTip top 0, MapValue top 40 and
        /// Server top 25 give t = 15.01.
        /// </summary>
        static TUIRectangle ToPerson(TUIRectangle LastWarning, TUIRectangle ButtonToolTip, TUIRectangle Server, TUIRectangle MapValue, TUIRectangle UniqueID)
        {
            if (Server.Width == 0 || Server.Height == 0) return LastWarning;

            double t = ButtonToolTip.Y;
            double b = ButtonToolTip.Bottom;

            double t2 = MapValue.Top - Server.Top + 0.01;
            if (t2 > 0) t = ButtonToolTip.Top + t2;
            if (t > UniqueID.Top) t = UniqueID.Top;

            if (t < LastWarning.Top) t = LastWarning.Top;

            t2 = Server.Bottom - MapValue.Bottom + 0.01;
            if (t2 > 0) b = ButtonToolTip.Bottom - t2;
            if (b < UniqueID.Bottom) b = UniqueID.Bottom;
            if (b > LastWarning.Bottom) b = LastWarning.Bottom;

            return new TUIRectangle(LastWarning.X, t, LastWarning.Width, b - t);
        }

        /// <summary>
        /// Resets the item's InitMap to 0 and calls WithinCircle until a pass leaves InitMap
        /// unchanged, with at most four passes. Example: values 0, then 45, then 45 stop after the
        /// second pass.
        /// </summary>
        void NotNullCheck(Provenance UseCheckpoints, BundleObject DesiredHeight, BundleObject CustomErrors, TUIRectangle NavigateToData,
            OpenIdHelper DatetimeV2, TUIRectangle NotRequired)
        {
            DesiredHeight.InitMap = 0;
            int i = 0;
            int curMaxRotation;
            do
            {
                curMaxRotation = DesiredHeight.InitMap;
                WithinCircle(DatetimeV2, NavigateToData, NotRequired, UseCheckpoints, DesiredHeight, CustomErrors, null, true, true, true);

                i++;
            } while (curMaxRotation != DesiredHeight.InitMap && i <= 3);
        }

        /// <summary>
        /// Cuts the data label's height, plus JobStoreType.Version1 when that height is above 0,
        /// from the top of ProviderName with no gap. The area comes back unchanged when there is no
        /// label, when its options allow overlap, or when it has no position; a label whose options
        /// are null is still cut. Only the label's size matters here, since GetCriteria uses width
        /// and height alone.
        /// </summary>
        private static TUIRectangle ReadAsXml(TUIRectangle ProviderName, TDataLabel IsCool, SpecialType JobStoreType)
        {
            if (IsCool == null || IsCool.LabelOptions != null && IsCool.LabelOptions.CanOverlapWithChart ||
                !IsCool.PositionZeroBased.HasValue)
            {
                return ProviderName;
            }

            TUIRectangle labelRect = IsCool.PositionZeroBased.Value.CalcRect(new TPointF(0.0, 0.0), ProviderName);

            if (labelRect.Height > 0)
            {
                labelRect.Height += JobStoreType.Version1;
            }

            return GetCriteria(ProviderName, labelRect, TChartLegendPos.Top, 0.0);
        }

        /// <summary>
        /// Cuts a strip for each axis title from RollbackCalled, first for SymDocuments' items and
        /// then for BindingCreator's. Each pass starts from what the last one left, and nothing is
        /// cut unless both arrays are given.
        /// </summary>
        private TUIRectangle GetCertificate(TUIRectangle DBHost, TUIRectangle RollbackCalled, TUIRectangle ReleaseNotes, UrlNewTarget FireCount, BundleObject[] SymDocuments, BundleObject[] BindingCreator, SpecialType PictureUrl, TFlxChartFont BookingPlace)
        {
            TUIRectangle titlesPos = RollbackCalled;

            if (SymDocuments != null && BindingCreator != null)
            {
                titlesPos = CreateRevert(FireCount, SymDocuments, BindingCreator, titlesPos, ReleaseNotes, PictureUrl, BookingPlace);
                titlesPos = CreateRevert(FireCount, BindingCreator, SymDocuments, titlesPos, ReleaseNotes, PictureUrl, BookingPlace);
            }

            return titlesPos;
        }

        /// <summary>
        /// Calls IsSkip for each item with NoAttributes set and threads the shrinking rectangle
        /// through the calls. Each item is paired with ViewModelType at the same index, or with its
        /// last entry when that array is shorter.
        /// </summary>
        private TUIRectangle CreateRevert(UrlNewTarget GroupKeyword, BundleObject[] IsAtLineBegin, BundleObject[] ViewModelType,
            TUIRectangle SchedulerName, TUIRectangle CountryRegion, SpecialType OffsetTable, TFlxChartFont ReplaceBanner)
        {
            for (int i = 0; i < IsAtLineBegin.Length; i++)
            {
                if (!IsAtLineBegin[i].NoAttributes) continue;

                SchedulerName = IsSkip(SchedulerName, CountryRegion, GroupKeyword, IsAtLineBegin[i], ViewModelType[Math.Min(i, ViewModelType.Length - 1)],
                    OffsetTable, ReplaceBanner);
            }

            return SchedulerName;
        }

        /// <summary>
        /// Skips items with no title label, or whose label options allow overlap. Otherwise the
        /// title bounds are stored in the item's ContentBox, and a strip of that size plus
        /// MaxMessageSize.LParToken is cut from the side ToCookie picks.
        /// </summary>
        TUIRectangle IsSkip(TUIRectangle NumberOfHits, TUIRectangle MetaObject, UrlNewTarget OpenImpl, BundleObject ScanInterval, BundleObject ServerUrl, SpecialType MaxMessageSize, TFlxChartFont SomeBool)
        {
            if (ScanInterval.FirstTimestamp == null || ScanInterval.FirstTimestamp.LabelOptions != null && ScanInterval.FirstTimestamp.LabelOptions.CanOverlapWithChart)
            {
                return NumberOfHits;
            }

            ScanInterval.ContentBox = JsonInput1(NumberOfHits, ScanInterval.FirstTimestamp, OpenImpl, "Axis Title", SomeBool, MetaObject);

            return GetCriteria(NumberOfHits, ScanInterval.ContentBox, ToCookie(ScanInterval, ServerUrl), MaxMessageSize.LParToken);
        }

        /// <summary>
        /// Picks the side for an axis title. CanThrow.Dissoc set gives Top or Bottom, and unset
        /// gives Left or Right. The side is Bottom or Left when EncodedValue's ServiceLogPath and
        /// TopLeftOffset are equal, and Top or Right when they differ.
        /// </summary>
        private static TChartLegendPos ToCookie(BundleObject CanThrow, BundleObject EncodedValue)
        {
            if(CanThrow.Dissoc)
            {
                if(EncodedValue.ServiceLogPath)
                {
                    if(EncodedValue.TopLeftOffset) 
                        return TChartLegendPos.Bottom;
                    return TChartLegendPos.Top;
                }
                else
                {
                    if(EncodedValue.TopLeftOffset) 
                        return TChartLegendPos.Top;
                    return TChartLegendPos.Bottom;
                }

            }
            else
            {
                if(EncodedValue.ServiceLogPath)
                {
                    if(EncodedValue.TopLeftOffset) 
                        return TChartLegendPos.Left; 
                    return TChartLegendPos.Right;
                }
                else
                {
                    if(EncodedValue.TopLeftOffset) 
                        return TChartLegendPos.Right; 
                    return TChartLegendPos.Left;
                }
            }
        }

        /// <summary>
        /// Sets up a fresh canvas over an area that FindParents grows for rotation, and runs
        /// RequestLimit's GetAliases, TryGetViewData and TestBackground in that order. It returns
        /// canvas.GetChildren(), which callers use as the label's bounds.
        /// </summary>
        private TUIRectangle JsonInput1(TUIRectangle IsOverride, TDataLabel RogueProperty, UrlNewTarget RequestLimit, string CloseAll, TFlxChartFont Precedence, TUIRectangle NumberMoved)
        {
            FromDateTime canvas = new FromDateTime(VoiceName);
            TUIRectangle rotatedRect = FindParents(RogueProperty, IsOverride);
            OpenIdHelper rd = new OpenIdHelper(canvas, rotatedRect, LockErr, NumberMoved, Notebooks);

            RequestLimit.GetAliases(canvas, rd);
            RequestLimit.TryGetViewData(rotatedRect);

            RequestLimit.TestBackground(RogueProperty, CloseAll, Precedence, RequestLimit.LastCallNum, true);

            return canvas.GetChildren();
        }

        /// <summary>
        /// Grows NewPassword for a rotated label by blending width and height linearly with the
        /// angle from PasteAction.DoFlush. At 0 the rectangle comes back as is; at 90 width and
        /// height swap; at 45 a 100 by 20 box becomes 60 by 60. Left and top do not move.
        /// </summary>
        static TUIRectangle FindParents(TDataLabel Deselect, TUIRectangle NewPassword)
        {
            if (Deselect == null) return NewPassword;
            if (Deselect.TextOptions == null) return NewPassword;

            bool vert;
            double a = PasteAction.DoFlush(Deselect.TextOptions.Rotation.GetValueOrDefault(), out vert, false);
            if (a == 0) return NewPassword;

            double aa = 1 - Math.Abs(a / 90);
            double ba = Math.Abs(a / 90);

            //calculates position of the corner.
            return new TUIRectangle(NewPassword.Left, NewPassword.Top, NewPassword.Width * aa + NewPassword.Height * ba, NewPassword.Height * aa + NewPassword.Width * ba);
        }

        /// <summary>
        /// Cuts the legend's area from IsUsed on the side IsGeneric reports, using
        /// SessionHandle.Duration as the gap.
        /// </summary>
        static TUIRectangle ValidateHour(TUIRectangle IsUsed, SpecialType SessionHandle, ScaleFactor IsGeneric)
        {
            TUIRectangle which = IsGeneric.GetShared();
            TChartLegendPos CTPos = IsGeneric.SetLineInfo();

            return GetCriteria(IsUsed, which, CTPos, SessionHandle.Duration);
        }

        /// <summary>
        /// Removes a strip the size of Siblings, plus the SuperProp gap, from the named side of
        /// HasLayout; only the size of Siblings is used, not its position. An empty Siblings or an
        /// unlisted position returns HasLayout unchanged. For Corner the strip comes off the right,
        /// and also off the top when Siblings is at most a third of the area's height. For a
        /// 300-high area, an 80-high legend takes both, while a 120-high one takes only the right.
        /// </summary>
        static TUIRectangle GetCriteria(TUIRectangle HasLayout, TUIRectangle Siblings, TChartLegendPos LogOutput, double SuperProp)
        {
            if (Siblings.Width == 0 || Siblings.Height == 0) return HasLayout;

            switch (LogOutput)
            {
                case TChartLegendPos.Bottom:
                    return TUIRectangle.FromLTRB(HasLayout.Left, HasLayout.Top, HasLayout.Right, HasLayout.Bottom - Siblings.Height - SuperProp);
                case TChartLegendPos.Corner:
                    if (Siblings.Height <= HasLayout.Height / 3)
                    {
                        return TUIRectangle.FromLTRB(HasLayout.Left, HasLayout.Top + Siblings.Height + SuperProp, HasLayout.Right - Siblings.Width - SuperProp, HasLayout.Bottom);
                    }
                    else
                    {
                        return TUIRectangle.FromLTRB(HasLayout.Left, HasLayout.Top, HasLayout.Right - Siblings.Width - SuperProp, HasLayout.Bottom);
                    }
                case TChartLegendPos.Top:
                    return TUIRectangle.FromLTRB(HasLayout.Left, HasLayout.Top + Siblings.Height + SuperProp, HasLayout.Right, HasLayout.Bottom);
                case TChartLegendPos.Right:
                    return TUIRectangle.FromLTRB(HasLayout.Left, HasLayout.Top, HasLayout.Right - Siblings.Width - SuperProp, HasLayout.Bottom);
                case TChartLegendPos.Left:
                    return TUIRectangle.FromLTRB(HasLayout.Left + Siblings.Width + SuperProp, HasLayout.Top, HasLayout.Right, HasLayout.Bottom);
                default:
                    return HasLayout;
            }
        }

        /// <summary>
        /// Returns true when any category value is a string or a TRichString, and false when there
        /// are no categories.
        /// </summary>
        static bool InitOngoing(FlexCel.Core.ChartSeries UpdateUrl)
        {
            if (UpdateUrl.CategoriesValues == null) return false;

            for (int i = 0; i < UpdateUrl.CategoriesValues.Length; i++)
            {
                if (UpdateUrl.CategoriesValues[i] is string || UpdateUrl.CategoriesValues[i] is FlexCel.Core.TRichString) return true;
            }

            return false;
        }

        /// <summary>
        /// With no categories but with data values, fills the categories with 1 to n as doubles,
        /// one per data point. With text categories, every entry up to the last non-null one is
        /// replaced by its 1-based index, and trailing nulls stay null: ["a", null, "b", null]
        /// becomes [1, 2, 3, null]. Categories with no text are left as they are.
        /// </summary>
        static void RegisterSkills(FlexCel.Core.ChartSeries DefaultVisible)
        {
            //We do not allow charts without categories, it sucks when format is ambiguos.
            if (DefaultVisible.CategoriesValues == null && DefaultVisible.DataValues != null)
            {
                DefaultVisible.CategoriesValues = new object[DefaultVisible.DataValues.Length];
                for (int i = 0; i < DefaultVisible.CategoriesValues.Length; i++) DefaultVisible.CategoriesValues[i] = (double)(i + 1);
                return;
            }

            //If categories is a string range, the axis must contain text, not "General",
            //or CT1 will consider this as a general axis and demand a numeric range.

            //but we don't want to override number formats if the user already set something different than "General",
            //so we can't use db.SetCategoryValuesA1, because this will overwrite the format, so we will manually set
            //the values.
            if (InitOngoing(DefaultVisible))
            {
                bool emptyCats = true;
                for (int i = DefaultVisible.CategoriesValues.Length - 1; i >= 0; i--)
                {
                    if (DefaultVisible.CategoriesValues[i] == null && emptyCats)
                    {
                        continue;
                    }
                    else
                    {
                        emptyCats = false;
                        DefaultVisible.CategoriesValues[i] = (double)(i + 1); //excel ranges are 1 based, so CT aligns everything based on this.
                    }
                }
            }
        }

        /// <summary>
        /// Paints the chart background over LockErr with a brush and pen built from it, passing
        /// Colors.White and Colors.Black in. Rounded corners go through VNodeFSM.HybridGcd;
        /// otherwise it does a plain fill and outline. The using blocks dispose of the brush and
        /// pen. The clip to LockErr's area is set whether or not there is a background.
        /// </summary>
        void GetHTMLLog(FlexCel.Core.ExcelChart IsSealed)
        {
            if (IsSealed.Background != null)
            {
                using (TUIBrush brush = CheckContext(VoiceName, TestModel, LockErr, IsSealed.Background, Colors.White, LeafCmplx32.IpAddress))
                using (TUIPen pen = DrawRectangle(IsSealed.Background, Colors.Black, LeafCmplx32.IpAddress))
                {
                    if (IsSealed.Background.RoundedCorners)
                    {
                        VNodeFSM.HybridGcd(VoiceName, LockErr, TClippingStyle.None, 0.1, brush, pen);
                    }
                    else
                    {
                        VoiceName.FillRectangle(brush, LockErr);
                        VoiceName.DrawRectangle(pen, LockErr.Left, LockErr.Top, LockErr.Width, LockErr.Height);
                    }
                }
            }

            //No need to undo this, image is discarded.
            VoiceName.SetClipReplace(VariadicArgs3c(LockErr));
        }

        /// <summary>
        /// Fills the plot frame on Overview's canvas with a brush built from ChartFrameOptions,
        /// passing only the brush to GetReplies; the brush is disposed after the call. Nothing
        /// happens when there is no plot area or no frame options.
        /// </summary>
        void SetAsIncoming(OpenIdHelper Overview, TChartPlotArea AllNodes)
        {
            if (AllNodes == null || AllNodes.ChartFrameOptions == null) { return; }

            using (TUIBrush brush = CheckContext(Overview.TcpPortJson, TestModel, Overview.MovableRange, AllNodes.ChartFrameOptions, TUIColor.Empty, LeafCmplx32.AccountType))
            {
                Overview.GetReplies(null, null, brush, Overview.MovableRange);
            }
        }
    }
}
