/*
 * Computes positions along a rectangle's horizontal or vertical extent from a value range and a
 * step, then draws straight lines, radial spokes or closed polygons at those positions, and lays
 * out strings in a two-dimensional grid of cells. HasAlias runs Inverse three times over one
 * shared sorted list: a pass that only records major values, a pass that draws minor values, and a
 * pass that clears the list and draws the major values. Inverse and ResolveOrThrow both take
 * start, end, direction and spacing from ParseDocument, advance with FromHex, and stop after
 * InstanceId steps. BeforeTest runs GetArgument twice with its two arrays swapped. ForbiddenIfNot
 * finds a position with ToCode and IsFullTrust, then ResolveOrThrow walks positions between
 * GetScore and RunIteration and finishes with HandleAwait's fixed sequence of grid passes.
 */
using System;

namespace FlexCel.Render
{
    internal partial class MyClass: BooleanExpr
    {
		/// <summary>
		/// Returns early when SiteUrl is false, or when IsInUse and Optimize are both set. The
		/// passes share CompleteCalled, so their order matters. The first pass has ObjectName false
		/// and only inserts major values. The second pass skips any minor value already in the
		/// list, unless KeyValueForm is set. The third pass clears the list and draws every major
		/// value, so major lines are drawn after minor ones.
		/// </summary>
		private void HasAlias(ColorsFixture EnumProperty, FavoriteSite FindNextText, FavoriteSite MainWindowBusy, double ShouldRefresh, System.Collections.Generic.List<double> CompleteCalled, bool FAILED)
		{
			if (!FindNextText.SiteUrl)
			{
				return;
			}
			if (FindNextText.IsInUse && FindNextText.Optimize)
			{
				return;
			}
			if (FindNextText.CalendarAPI != null && FindNextText.CalendarAPI.MajorGridLines != null)
			{
				// The pen is disposed when the block ends, and a null pen skips the pass.
				using (FlexCel.Core.TUIPen TemplateCoords = GetNativeCode(FindNextText.CalendarAPI))
				{
					if (TemplateCoords != null)
					{
						Inverse(EnumProperty, TemplateCoords, EnumProperty.UselessOption1, EnumProperty.UselessOption1, FindNextText, MainWindowBusy, FindNextText.FailedMessage, ShouldRefresh, CompleteCalled, FAILED, FindNextText.ReadAsBytes, false, false, ChunkType.Mottos);
					}
				}
			}
			if (FindNextText.CalendarAPI != null && FindNextText.CalendarAPI.MinorGridLines != null)
			{
				using (FlexCel.Core.TUIPen ClrPen = FromComponents(FindNextText.CalendarAPI))
				{
					if (ClrPen != null)
					{
						Inverse(EnumProperty, ClrPen, EnumProperty.UselessOption1, EnumProperty.UselessOption1, FindNextText, MainWindowBusy, FindNextText.NullableRole, ShouldRefresh, CompleteCalled, FAILED, FindNextText.TotalSnapshots, true, true, ChunkType.Mottos);
					}
				}
			}
			if (FindNextText.CalendarAPI != null && FindNextText.CalendarAPI.MajorGridLines != null)
			{
				using (FlexCel.Core.TUIPen PPen = GetNativeCode(FindNextText.CalendarAPI))
				{
					if (PPen != null)
					{
						// Cleared so the major values recorded by the first pass do not block
						// drawing; each major value is then reinserted and drawn.
						CompleteCalled.Clear();
						Inverse(EnumProperty, PPen, EnumProperty.UselessOption1, EnumProperty.UselessOption1, FindNextText, MainWindowBusy, FindNextText.FailedMessage, ShouldRefresh, CompleteCalled, FAILED, FindNextText.ReadAsBytes, true, false, ChunkType.Mottos);
					}
				}
			}
		}

		/// <summary>
		/// Walks positions from the start given by ParseDocument and records each value in the
		/// sorted list Trashcan. It draws through FreezeInternal only when ObjectName is true. A
		/// value already in the list is neither reinserted nor redrawn, except when Patterns and
		/// KeyValueForm are both set; then the list is bypassed.
		/// </summary>
		private static void Inverse(ColorsFixture SomeField2, FlexCel.Core.TUIPen AsOfUtc, FlexCel.Core.TUIRectangle MisfireTime, FlexCel.Core.TUIRectangle Public, FavoriteSite UseRegexText, FavoriteSite IsCompiling, double SubString, double Jobgroup, System.Collections.Generic.List<double> Trashcan, bool Enabled, FlexCel.Core.TDateUnits IgnoreIfNull, bool ObjectName, bool Patterns, ChunkType ResponseStatus)
		{
			// A zero or negative step would never advance, so nothing is done.
			if (SubString <= 0.0)
			{
				return;
			}
			double DefaultValue;
			int Filing;
			double Chdir;
			double UTCTimeOfDay;
			ParseDocument(Public, UseRegexText, SubString, Patterns, Jobgroup, out DefaultValue, out Filing, out Chdir, out UTCTimeOfDay);
			// The spacing must be finite and non-zero and must share the sign of the direction;
			// otherwise positions would stay put or move away from the end.
			if (double.IsNaN(Chdir) || double.IsInfinity(Chdir) || Chdir == 0.0 || Math.Sign(Chdir) != Math.Sign(Filing))
			{
				return;
			}
			double UpperX = UTCTimeOfDay;
			int IntId = 0;
			// Multiplying by Filing lets one test serve both axes. In the vertical case Filing is
			// -1 and the end is -Top, so the test becomes UpperX >= Top - SwitchType.
			while (UpperX * Filing <= DefaultValue + SwitchType)
			{
				// The value is the index times the step, e.g. step 0.5 at index 3 gives 1.5. With
				// RelativeUri set, TestMongoDB supplies it instead.
				double RedSatellite = IntId * SubString;
				if (UseRegexText.RelativeUri)
				{
					// The step is cast to int before multiplying, so a step of 2.7 at index 3
					// passes 6, not 8.1.
					RedSatellite = InvertIfAction.TestMongoDB(UseRegexText.GeneratorLock, IgnoreIfNull, (int)SubString * IntId, Enabled);
				}
				// List.BinarySearch needs the list kept sorted. A negative result is the bitwise
				// complement of the insertion index.
				int BinSearch = Trashcan.BinarySearch(RedSatellite);
				if (Patterns && UseRegexText.KeyValueForm)
				{
					if (ObjectName)
					{
						FreezeInternal(SomeField2, AsOfUtc, MisfireTime, Public, UpperX, UseRegexText, IsCompiling, ResponseStatus);
					}
				}
				else if (BinSearch < 0)
				{
					// Inserting at ~BinSearch keeps the list sorted for this pass and later ones.
					// For example, list [1, 3] and value 2 give -2, so 2 is inserted at index 1.
					Trashcan.Insert(~BinSearch, RedSatellite);
					if (ObjectName)
					{
						FreezeInternal(SomeField2, AsOfUtc, MisfireTime, Public, UpperX, UseRegexText, IsCompiling, ResponseStatus);
					}
				}
				IntId++;
				// InstanceId caps the number of positions, which ends the loop even if the end
				// test never fails.
				if (IntId > InstanceId)
				{
					break;
				}
				// The next position is computed from the index rather than added to UpperX, so
				// rounding errors do not build up across steps.
				UpperX = FromHex(ref Public, UseRegexText, SubString, Jobgroup, Enabled, Filing, Chdir, UTCTimeOfDay, IntId, IgnoreIfNull, Patterns);
			}
		}

		/// <summary>
		/// Returns the position of the index-th step as Comparison plus an offset, computed in one
		/// of three ways.
		/// </summary>
		private static double FromHex(ref FlexCel.Core.TUIRectangle SmartInterior, FavoriteSite TitleBar, double WhenEmpty, double IsOrganizer, bool IsLast, int MainQueue, double Bookmarks, double Comparison, int OneTimeMode, FlexCel.Core.TDateUnits WriteLineImpl, bool SourceFooValue)
		{
			// Maps the TestMongoDB value linearly from GeneratorLock..CharRight onto the width or
			// height less two margins; requiring CharRight > GeneratorLock keeps the divisor
			// positive. For example, range 0..10, value 5, width 200 and margin 0 give Comparison
			// + MainQueue * 100.
			if (TitleBar.RelativeUri && TitleBar.CharRight > TitleBar.GeneratorLock)
			{
				double KeyImgSwitcherName = InvertIfAction.TestMongoDB(TitleBar.GeneratorLock, WriteLineImpl, (int)WhenEmpty * OneTimeMode, IsLast);
				double RenderSize = (TitleBar.Colorizer ? SmartInterior.Width : SmartInterior.Height);
				RenderSize -= 2 * IsOrganizer;
				return Comparison + MainQueue * (RenderSize * (KeyImgSwitcherName - TitleBar.GeneratorLock) / (TitleBar.CharRight - TitleBar.GeneratorLock));
			}
			else if (TitleBar.KeyValueForm & SourceFooValue)
			{
				double SwitchHasView = TitleBar.CharacterClass;
				double ByRef = TitleBar.TestConcat(Math.Truncate(TitleBar.DeleteEvent(SwitchHasView)));
				// Splits index - 1 into whole cycles of length NotRole - 1 and a position within
				// the cycle, each scaled through DeleteEvent. For example, NotRole 10 and index 12
				// give position 1 + 11 % 9 = 3.
				double MyName = TitleBar.NotRole - 1;
				double WriteMethod = 1.0 + (OneTimeMode - 1) % MyName;
				// MyName is a double, so this division is in floating point and Truncate keeps the
				// whole cycles: 11 / 9 = 1.22 becomes 1.
				double LogListener = Math.Truncate(((OneTimeMode - 1) / MyName));
				double ErrorCode = TitleBar.DeleteEvent(((MyName + 1) * TitleBar.CharacterClass / ByRef));
				return Comparison + Bookmarks * (LogListener * ErrorCode + TitleBar.DeleteEvent((WriteMethod * TitleBar.CharacterClass / ByRef)));
			}
			else
			{
				// Plain linear spacing: index 4 with spacing 12.5 gives Comparison + 50.
				return Comparison + Bookmarks * (OneTimeMode);
			}
		}


        /// <summary>
        /// Turns the rectangle and the range into start (ContainerPath), end (CompletionText),
        /// direction (Models) and spacing (ErrorMessages). With Colorizer set, positions run from
        /// Left to Right with direction 1. Otherwise they run from Bottom toward Top with direction
        /// -1, and the end is negated so callers can test position * direction &lt;= end.
        /// </summary>
        private static void ParseDocument(FlexCel.Core.TUIRectangle ResponseFlag, FavoriteSite MyselfConst, double RefundAmount, bool CommandRunner, double ByExpressions, out double CompletionText, out int Models, out double ErrorMessages, out double ContainerPath)
        {
            double CatalogKeyword = MyselfConst.Colorizer ? ResponseFlag.Width : ResponseFlag.Height;
            CompletionText = (MyselfConst.Colorizer ? ResponseFlag.Right : -ResponseFlag.Top);
            Models = (MyselfConst.Colorizer ? 1 : -1);
            ContainerPath = (MyselfConst.Colorizer ? ResponseFlag.Left : ResponseFlag.Bottom);

            // A range with a single value gets one position at the middle. With width 100 the
            // start moves by 50 and the spacing becomes 200, so the next position lies past the
            // far edge.
            if (MyselfConst.OffsetTable == MyselfConst.LastResult)
            {
                ErrorMessages = Models * (CatalogKeyword / 2);
                ContainerPath += ErrorMessages;
                ErrorMessages = ErrorMessages * 4;
            }
            else
            {
                // A reversed range or a zero step yields spacing 0, and Inverse and ResolveOrThrow
                // then return without drawing.
                if (MyselfConst.OffsetTable < MyselfConst.LastResult || RefundAmount == 0)
                {
                    ErrorMessages = 0;
                }
                else
                {
                    double OnTheFlyScale4 = MyselfConst.OffsetTable - MyselfConst.LastResult;
                    if (CommandRunner && MyselfConst.KeyValueForm)
                    {
                        // When CommandRunner and KeyValueForm are both set, the step is not
                        // multiplied in, so the spacing is per one unit of range.
                        ErrorMessages = Models * (CatalogKeyword - (2 * ByExpressions)) / OnTheFlyScale4;
                    }
                    else
                    {
                        // The spacing is the step's share of the extent less two margins. For
                        // example, extent 500, margin 0, range 100 and step 10 give 50.
                        ErrorMessages = Models * RefundAmount * (CatalogKeyword - (2 * ByExpressions)) / OnTheFlyScale4;
                        double TotalSize = CatalogKeyword * Models;
                        // Multiplying both sides by Models compares magnitudes in either
                        // direction. This keeps the spacing at no less than one ten-thousandth of
                        // the extent, with its sign kept: extent 500, range 1000 and step 0.001
                        // give 0.0005, which is raised to 0.05.
                        if (ErrorMessages * Models < (TotalSize / 10000) * Models) ErrorMessages = TotalSize / 10000;
                    }
                }
            }
        }

		/// <summary>
		/// Chooses what is drawn at position OpenCount. When IsInUse is false it draws a straight
		/// line across InlineCssFiles: vertical from Top to Bottom when Colorizer is set,
		/// horizontal from Left to Right otherwise. When IsInUse is true, LastUsedAt picks a radial
		/// shape, and any other LastUsedAt value draws nothing.
		/// </summary>
		private static void FreezeInternal(ColorsFixture EditMode, FlexCel.Core.TUIPen JobFiles, FlexCel.Core.TUIRectangle EndPointIndex, FlexCel.Core.TUIRectangle InlineCssFiles, double OpenCount, FavoriteSite Venues, FavoriteSite ClosingBracket, ChunkType LastUsedAt)
		{
			if (Venues.Colorizer)
			{
			if (Venues.IsInUse)
			{
				if (LastUsedAt == ChunkType.IsAspxSource)
				{
					// Each bound is cast to int before subtracting, so 2.5..7.9 gives 7 - 2 + 1 =
					// 6 segments.
					int NumSegments = (int)Venues.CharRight - (int)Venues.GeneratorLock + 1;
					IsCheckIntent(EditMode, JobFiles, InlineCssFiles, NumSegments);
				}
			}
			else
			{
				EditMode.AcceptHostKey(Venues, ClosingBracket, JobFiles, OpenCount, InlineCssFiles.Top, OpenCount, InlineCssFiles.Bottom);
			}
			}
			else
			{
			if (Venues.IsInUse)
			{
				if (LastUsedAt == default(ChunkType))
				{
					// This count comes from ClosingBracket, not Venues.
					int NumSegments = (int)ClosingBracket.CharRight - (int)ClosingBracket.GeneratorLock + 1;
					CanAccessHud(EditMode, NumSegments, Venues.ModifierTable, JobFiles, EndPointIndex, InlineCssFiles, OpenCount);
				}
				else
				{
					if (LastUsedAt == ChunkType.Mottos)
					{
						int NumSegments = (int)ClosingBracket.CharRight - (int)ClosingBracket.GeneratorLock + 1;
						RemoveAccent(EditMode, NumSegments, Venues.ModifierTable, JobFiles, InlineCssFiles, OpenCount);
					}
				}
			}
			else
			{
				EditMode.AcceptHostKey(Venues, ClosingBracket, JobFiles, InlineCssFiles.Left, OpenCount, InlineCssFiles.Right, OpenCount);
			}
			}
		}

		/// <summary>
		/// Draws Subject spokes from the rectangle's center. Each spoke ends at SplitName's result
		/// for the top-edge point above the center and the angle's sine and cosine. Angles step by
		/// -2π/Subject from 0, so Subject 4 gives 0, -π/2, -π and -3π/2, and Subject 0 draws
		/// nothing.
		/// </summary>
		private static void IsCheckIntent(ColorsFixture EolMarker, FlexCel.Core.TUIPen MaxLines, FlexCel.Core.TUIRectangle NavigateUri, int Subject)
		{
			FlexCel.Core.TPointF BeforePoint = new FlexCel.Core.TPointF((NavigateUri.Left + NavigateUri.Right) / 2, (NavigateUri.Top + NavigateUri.Bottom) / 2);
			for (int Done = 0; Done < Subject; Done++)
			{
				double Key = -((double) Done / (double) Subject) * 2 * System.Math.PI;

				double VMeta7Install = Math.Cos( Key);
				double ExportMeta4Form = Math.Sin( Key);
				FlexCel.Core.TPointF Endian = new FlexCel.Core.TPointF(BeforePoint.X, NavigateUri.Top);
				FlexCel.Core.TPointF Point = SplitName(BeforePoint, ExportMeta4Form, VMeta7Install, Endian);
				// The first two arguments are null here, unlike the straight-line calls in
				// FreezeInternal.
				EolMarker.AcceptHostKey(null, null, MaxLines, BeforePoint.X, BeforePoint.Y, Point.X, Point.Y);
			}
		}

		/// <summary>
		/// Builds a polygon of ParamTypes vertices around the rectangle's center and draws it with
		/// one call to EnterRunning.
		/// </summary>
		private static void RemoveAccent(ColorsFixture HasAutoIncPK, int ParamTypes, bool Translation, FlexCel.Core.TUIPen KeysAsRegexs, FlexCel.Core.TUIRectangle ShowEmailIndex, double AtTime)
		{
			FlexCel.Core.TPointF TimeZonePoint = new FlexCel.Core.TPointF((ShowEmailIndex.Left + ShowEmailIndex.Right) / 2, (ShowEmailIndex.Top + ShowEmailIndex.Bottom) / 2);
			// Translation picks the edge that AtTime is measured against. With Top 0, Bottom 100
			// and AtTime 20, Y is 40 when it is true and 10 when it is false.
			double VarChar = Translation ? TimeZonePoint.Y + ((ShowEmailIndex.Top - AtTime) / 2) : TimeZonePoint.Y + (AtTime - ShowEmailIndex.Bottom) / 2;
			FlexCel.Core.TPointF Append = new FlexCel.Core.TPointF(TimeZonePoint.X, VarChar);
			FlexCel.Core.TPointF[] OkBusy = new FlexCel.Core.TPointF[ParamTypes + 1];
			for (int Active = 0; Active < ParamTypes; Active++)
			{
				double OrigKey = -((double) Active / (double) ParamTypes) * 2 * System.Math.PI;
				double ByteEsc = Math.Cos( OrigKey);
				double NewParam = Math.Sin( OrigKey);
				OkBusy[Active] = SplitName(TimeZonePoint, NewParam, ByteEsc, Append);
			}
			// The extra slot repeats the first vertex so the outline returns to its start.
			OkBusy[OkBusy.Length - 1] = OkBusy[0];
			HasAutoIncPK.Rocket.EnterRunning(KeysAsRegexs, OkBusy);
		}

		/// <summary>
		/// Draws AddressLine1 copies of a segment spanning RequiresSSL's width. The segment's
		/// height comes from GetOnly and Sensors, and both endpoints go through SplitName around
		/// GetOnly's center with the same angle.
		/// </summary>
		private static void CanAccessHud(ColorsFixture SomeList, int AddressLine1, bool MultipleEntry, FlexCel.Core.TUIPen AllocSize, FlexCel.Core.TUIRectangle GetOnly, FlexCel.Core.TUIRectangle RequiresSSL, double Sensors)
		{
			FlexCel.Core.TPointF CompanyPoint = new FlexCel.Core.TPointF((GetOnly.Left + GetOnly.Right) / 2, (GetOnly.Top + GetOnly.Bottom) / 2);
			// Same height rule as RemoveAccent, with MultipleEntry choosing the edge.
			double CurrentLevel = MultipleEntry ? CompanyPoint.Y + ((GetOnly.Top - Sensors) / 2) : CompanyPoint.Y + (Sensors - GetOnly.Bottom) / 2;
			FlexCel.Core.TPointF MaxMargins = new FlexCel.Core.TPointF(RequiresSSL.Left, CurrentLevel);
			FlexCel.Core.TPointF PasswordChar = new FlexCel.Core.TPointF(MaxMargins.X + RequiresSSL.Width, MaxMargins.Y);
			for (int WebError = 0; WebError < AddressLine1; WebError++)
			{
				double VarSteamID2 = -((double) WebError / (double) AddressLine1) * 2 * System.Math.PI;
				double SeoMeta6Words = Math.Cos( VarSteamID2);
				double RedSatellite = Math.Sin( VarSteamID2);
				FlexCel.Core.TPointF HasError = SplitName(CompanyPoint, RedSatellite, SeoMeta6Words, MaxMargins);
				FlexCel.Core.TPointF ProvParamNotFound = SplitName(CompanyPoint, RedSatellite, SeoMeta6Words, PasswordChar);
				SomeList.Rocket.IsClsCompliant(AllocSize, HasError.X, HasError.Y, ProvParamNotFound.X, ProvParamNotFound.Y);
			}
		}


        /// <summary>
        /// Returns a brush, or null when InternalError is missing or its background is not Opaque.
        /// The caller owns the brush: GetArgument disposes it, and using accepts a null result.
        /// </summary>
        private FlexCel.Core.TUIBrush GetMessagePart(FlexCel.Core.TUIRectangle Encodings, FlexCel.Core.TChartPlotArea ReadWriteProp, FavoriteSite VisualLineMode)
        {
            if (VisualLineMode.InternalError == null || VisualLineMode.InternalError.BackgroundMode != FlexCel.Core.TBackgroundMode.Opaque) return null;
            if (VisualLineMode.InternalError != null && VisualLineMode.InternalError.LabelFill != null)
            {
                // An explicit LabelFill is used first; otherwise TestRemove builds a brush from
                // the plot area's ChartFrameOptions with an empty color.
                return TeamsSample.GetOrCreate(Encodings, IMPLICIT, TimeRange, VisualLineMode.InternalError.LabelFill.GetFill(TimeRange), Vruler, null);
            }
            return TestRemove(IMPLICIT, TimeRange, Encodings, ReadWriteProp.ChartFrameOptions, FlexCel.Core.TUIColor.Empty, StringExpr.Tracker);
        }

        /// <summary>
        /// Each array takes a turn as the one looped over, paired by index with the other. Each
        /// call indexes the second array with the first array's indices, so both arrays must have
        /// the same length.
        /// </summary>
        private void BeforeTest(ColorsFixture AllDay, FlexCel.Core.TUIRectangle ActiveEvals, FlexCel.Core.TUIRectangle CacheKey, FlexCel.Core.InputModel Amounts, FavoriteSite[] ShowSelection, FavoriteSite[] PositionMode, FlexCel.Core.TChartPlotArea ClientMode, bool Protection, bool IsBsonSymbol)
        {
            GetArgument(AllDay, ActiveEvals, CacheKey, Amounts, ClientMode, PositionMode, ShowSelection, Protection, IsBsonSymbol);
            GetArgument(AllDay, ActiveEvals, CacheKey, Amounts, ClientMode, ShowSelection, PositionMode, Protection, IsBsonSymbol);
        }

        /// <summary>
        /// Returns a position on the rectangle for IsAtSafePoint's value and outputs ByStream from
        /// IsFullTrust. IsFullTrust may change DummyProp through ref, while SelectColumns keeps the
        /// value from before that call.
        /// </summary>
        private static double ToCode(FlexCel.Core.TUIRectangle InitialCatalog, FavoriteSite VimBufferData, FavoriteSite IsAtSafePoint, out bool DummyProp, out bool SelectColumns, out double ByStream)
        {
            DummyProp = true;
            double TotalPoints;
            double CurrentLength2;
            double ForcedLength;
            double TotalEndPts;

            // With DetailedFlat set and IsInUse clear, the position is the far edge (Top or Right)
            // and both flags start out false.
            if (IsAtSafePoint.DetailedFlat && !IsAtSafePoint.IsInUse)
            {
                DummyProp = false;
                double SourcePart4 = VimBufferData.Colorizer ? InitialCatalog.Top : InitialCatalog.Right;
                SelectColumns = DummyProp;
                ByStream = IsFullTrust(InitialCatalog, VimBufferData, SourcePart4, ref DummyProp);
                return SourcePart4;
            }

            TotalPoints = IsAtSafePoint.LastResult;
            if (IsAtSafePoint.Cancelled != null && AddBeforeStart(IsAtSafePoint))
            {
                // Moves the origin back half a unit, so value 3 over range 0..10 gives fraction
                // 0.35 instead of 0.3.
                TotalPoints = TotalPoints - 0.5;
            }

            // The fraction is forced to 0 when CharRight equals GeneratorLock or IsInUse is set,
            // which also avoids dividing by an empty range.
            CurrentLength2 = (IsAtSafePoint.CharRight == IsAtSafePoint.GeneratorLock || IsAtSafePoint.IsInUse) ? 0 : (IsAtSafePoint.Symbols - TotalPoints) / (IsAtSafePoint.OffsetTable - IsAtSafePoint.LastResult);
            ForcedLength = VimBufferData.Colorizer ? InitialCatalog.Top : InitialCatalog.Left;
            // With no margin, fraction 0.25 gives Left + 0.25 * Width horizontally and Bottom -
            // 0.25 * Height vertically.
            TotalEndPts = VimBufferData.Colorizer ? InitialCatalog.Bottom - ((InitialCatalog.Height - IsAtSafePoint.ErrorException * 2) * CurrentLength2) + IsAtSafePoint.ErrorException : InitialCatalog.Left + ((InitialCatalog.Width - IsAtSafePoint.ErrorException * 2) * CurrentLength2) - IsAtSafePoint.ErrorException;

            if (VimBufferData.IsInUse)
            {
                // IsInUse on VimBufferData replaces the computed position with the rectangle's
                // center.
                if (VimBufferData.Colorizer) TotalEndPts = (InitialCatalog.Top + InitialCatalog.Bottom) / 2; else TotalEndPts = (InitialCatalog.Left + InitialCatalog.Right) / 2;
            }
            // The position is clamped only from below, at Top or Left.
            if (TotalEndPts < ForcedLength) TotalEndPts = ForcedLength;
            SelectColumns = DummyProp;
            ByStream = IsFullTrust(InitialCatalog, VimBufferData, TotalEndPts, ref DummyProp);
            return TotalEndPts;
        }

        /// <summary>
        /// When InternalError is set and IsInUse is clear, LowEnd and HighEnd replace the position
        /// with an edge and set AssemblyId to true or false. Any other label position, or a missing
        /// InternalError, returns IListProperty and leaves AssemblyId unchanged.
        /// </summary>
        private static double IsFullTrust(FlexCel.Core.TUIRectangle EncodedName, FavoriteSite CurrentPage, double IListProperty, ref bool AssemblyId)
        {
            if (CurrentPage.InternalError != null && !CurrentPage.IsInUse)
            {
                switch (CurrentPage.InternalError.LabelPosition)
                {
                    case FlexCel.Core.TAxisLabelPosition.LowEnd:
                        AssemblyId = true;
                        return CurrentPage.Colorizer ? EncodedName.Bottom : EncodedName.Left;
                    case FlexCel.Core.TAxisLabelPosition.HighEnd:
                        AssemblyId = false;
                        return CurrentPage.Colorizer ? EncodedName.Top : EncodedName.Right;
                }
            }
            return IListProperty;
        }

        /// <summary>
        /// Each brush lives only for its own ForbiddenIfNot call, and IsInDesignTool is read at the
        /// same index as CopyFrom.
        /// </summary>
        private void GetArgument(ColorsFixture ImageLoader, FlexCel.Core.TUIRectangle DoubleN, FlexCel.Core.TUIRectangle CommitStampEnd, FlexCel.Core.InputModel Probability, FlexCel.Core.TChartPlotArea EffectData, FavoriteSite[] CopyFrom, FavoriteSite[] IsInDesignTool, bool Concierge, bool BlogDate)
        {
            for (int i = 0; i < CopyFrom.Length; i++)
            {
                using (FlexCel.Core.TUIBrush HasEnclosure = GetMessagePart(CommitStampEnd, EffectData, CopyFrom[i]))
                {
                    ForbiddenIfNot(ImageLoader, DoubleN, CommitStampEnd, Probability, CopyFrom[i], IsInDesignTool[i], HasEnclosure,
                        Concierge, BlogDate, false);
                }
            }
        }

        private void ForbiddenIfNot(ColorsFixture LoginLinkText, FlexCel.Core.TUIRectangle Conneg, FlexCel.Core.TUIRectangle Favorited, FlexCel.Core.InputModel HttpOnly, FavoriteSite SupportedTypes, FavoriteSite BuildingEngine, FlexCel.Core.TUIBrush MainAssembly, bool CastType, bool ParentFolder, bool StopOnEof)
        {
            // Nothing is drawn when SiteUrl is false or when ToCode yields NaN or infinity.
            if (!SupportedTypes.SiteUrl) return;
            double First;
            bool Flip;
            bool Last;

            double Old2 = ToCode(Favorited, SupportedTypes, BuildingEngine, out Flip, out Last, out First);
            if (double.IsNaN(Old2) || double.IsInfinity(Old2)) return;

            // The font, decoration and measured size are computed once and shared by the label
            // calls and ResolveOrThrow.
            FlexCel.Core.TUIFont Curfont = HttpOnly.PartialScope(SupportedTypes.DoKeywordRole.Font, Vruler);
            FlexCel.Core.TUITextDecoration Tdn = FlexCel.Core.ExcelFont.ConvertTextDecoration(SupportedTypes.DoKeywordRole.Font);
            FlexCel.Core.TUISize WordSize = LoginLinkText.PopTail(FlexCel.Core.NodeType.MasterColumn, Curfont, null);
            // Runs only when PrivateKey is clear and ParentFolder is set, with TriggerExists
            // called before RemoveDotSlash.
            if (!SupportedTypes.PrivateKey & ParentFolder)
            {
                TriggerExists(LoginLinkText, Favorited, SupportedTypes, BuildingEngine, Old2);
                RemoveDotSlash(LoginLinkText, Favorited, SupportedTypes, BuildingEngine, Old2, WordSize.Height, Last, SupportedTypes.ErrorException, TimeRange.OptionsDates1904);
            }

            double Lw = SupportedTypes.FailedMessage;
            // Optimize without RelativeUri sets Lw to 1, so a zero FailedMessage does not stop
            // this case.
            if (SupportedTypes.Optimize && !SupportedTypes.RelativeUri) Lw = 1;
            if (Lw == 0) return;
            if (CastType)
            {
                // First is passed twice, as both XriResolver and ZoomIn.
                ResolveOrThrow(LoginLinkText, Conneg, Favorited, HttpOnly, SupportedTypes, BuildingEngine, MainAssembly, Lw, First, First, Flip, Curfont, Tdn, WordSize, StopOnEof);
            }
        }

        /// <summary>
        /// Walks positions like Inverse and calls SetScriptSite at each one, then passes the grid
        /// from VisitAccessor to HandleAwait. DecklistModel's two strings and VmName go by ref on
        /// every iteration, so each call sees what the previous call left.
        /// </summary>
        private void ResolveOrThrow(ColorsFixture ConverterType, FlexCel.Core.TUIRectangle Sub2ProperName, FlexCel.Core.TUIRectangle BaseUrl, FlexCel.Core.InputModel MsgTypeId, FavoriteSite StrokeColor, FavoriteSite OnKeyword, FlexCel.Core.TUIBrush Algorithm, double ConventionPack, double XriResolver, double ZoomIn, bool LChevronToken, FlexCel.Core.TUIFont RuntimeVersion, FlexCel.Core.TUITextDecoration WideSpaceWidth, FlexCel.Core.TUISize OnSerializing, bool Object1)
        {
            double ByRef;
            int VmProcessId;
            double MyName;
            double OtherText;
            string[] DecklistModel = new string[] { "", "" };

            FlexCel.Core.TUIColor VmName = FlexCel.Core.TUIColor.Empty;
            // True when exactly one of LChevronToken and PathInfo is set.
            bool ChildProcess = LChevronToken ^ OnKeyword.PathInfo;
            ParseDocument(BaseUrl, StrokeColor, ConventionPack, false, StrokeColor.ErrorException, out ByRef, out VmProcessId, out MyName, out OtherText);
            // In the vertical IsInUse case the start is the vertical center and the spacing is
            // halved.
            if (StrokeColor.IsInUse && !StrokeColor.Colorizer)
            {
                OtherText = (BaseUrl.Top + BaseUrl.Bottom) / 2;
                MyName = MyName / 2;
            }

            if (double.IsNaN(MyName) || double.IsInfinity(MyName) || MyName == 0 || Math.Sign(MyName) != Math.Sign(VmProcessId)) return;
            double WriteSummary = 0;
            // Adds a starting offset of one margin in the direction of travel. It applies only
            // when the range is non-empty and either RelativeUri or AddBeforeStart holds.
            if (StrokeColor.CharRight > StrokeColor.GeneratorLock)
            {
                if (StrokeColor.RelativeUri) WriteSummary = StrokeColor.ErrorException * VmProcessId;
                else if (StrokeColor.Cancelled != null && AddBeforeStart(StrokeColor)) WriteSummary = StrokeColor.ErrorException * VmProcessId;
            }

            double NewErrOne = OtherText + WriteSummary;
            BsonBoolean[,] OldPath;
            bool NanoseconIds = VisitAccessor(StrokeColor, ConventionPack, OtherText, out OldPath);
            // Mirrors NewErrOne about OtherText, e.g. start 100 and offset 8 give 92. Afterwards
            // ControlType holds the previous position for IdentityTest2.
            double ControlType = 2 * OtherText - NewErrOne;
            // GetScore is paired with RunIteration in finally, so RunIteration also runs after the
            // early return in the loop or an exception. If GetScore itself throws, RunIteration is
            // not called.
            ConverterType.GetScore();

            try
            {
                int ExceptionExpr = 0;
                while (NewErrOne * VmProcessId <= ByRef + SwitchType)
                {
                    // The next position uses index ExceptionExpr + 1 and the shifted start as its
                    // origin.
                    double Gausses1 = FromHex(ref BaseUrl, StrokeColor, ConventionPack, StrokeColor.ErrorException, TimeRange.OptionsDates1904, VmProcessId, MyName, OtherText + WriteSummary, ExceptionExpr + 1, StrokeColor.ReadAsBytes, false);
                    double Gausses2 = StrokeColor.DoAddTask;
                    // ProgID is the last column index of AsyncWaitEvent, 0 when it is null, or -1
                    // when VisitAccessor returned false.
                    int ProgID = StrokeColor.AsyncWaitEvent == null ? 0 : StrokeColor.AsyncWaitEvent.GetLength(1) - 1;
                    if (!NanoseconIds) ProgID = -1;
                    // Disp is the gap to the next position, or width / 2.5 in the horizontal
                    // IsInUse case.
                    double Disp = StrokeColor.IsInUse && StrokeColor.Colorizer ? BaseUrl.Width / 2.5 : Gausses1 - NewErrOne;
                    SetScriptSite(ConverterType, MsgTypeId, Sub2ProperName, BaseUrl, StrokeColor, OnKeyword, Algorithm, XriResolver, LChevronToken, RuntimeVersion, WideSpaceWidth, OnSerializing, NewErrOne, ExceptionExpr, ProgID, ConventionPack, Disp, ref DecklistModel[0], ref DecklistModel[1], ref VmName, Object1);
                    // If SetScriptSite changed DoAddTask, the walk stops and HandleAwait is
                    // skipped; finally still runs.
                    if (StrokeColor.DoAddTask != Gausses2) return;
                    if (NanoseconIds) IdentityTest2(StrokeColor, ProgID, ExceptionExpr, OldPath, ControlType, NewErrOne);
                    ExceptionExpr++;
                    ControlType = NewErrOne;
                    NewErrOne = Gausses1;
                    if (ExceptionExpr > InstanceId) break;
                }

                HandleAwait(BaseUrl, ZoomIn, LChevronToken, ChildProcess, StrokeColor, OnKeyword, ConverterType, OldPath, MsgTypeId, Sub2ProperName, OnSerializing, RuntimeVersion, Algorithm, WideSpaceWidth);
            }
            finally
            {
                ConverterType.RunIteration();
            }
        }

        /// <summary>
        /// Does nothing without a grid. Otherwise it runs five passes over the grid in this fixed
        /// order, starting with MoreParens, which sets the cells' rectangles.
        /// </summary>
        private void HandleAwait(FlexCel.Core.TUIRectangle ProcessName, double FillSelection, bool SpriteImage, bool TotalBytesSent, FavoriteSite Millis, FavoriteSite ReservedSeats, ColorsFixture TokenNotFound, BsonBoolean[,] AsByteArray, FlexCel.Core.InputModel RecoveryResult, FlexCel.Core.TUIRectangle PushedToken, FlexCel.Core.TUISize ParentNode, FlexCel.Core.TUIFont Variables, FlexCel.Core.TUIBrush CallConcierge, FlexCel.Core.TUITextDecoration HttpsRequired)
        {
            if (AsByteArray == null) return;
            MoreParens(ProcessName, SpriteImage, TotalBytesSent, Millis, ReservedSeats, TokenNotFound, AsByteArray, RecoveryResult, PushedToken, ParentNode, Variables);
            OnFirstStart(TotalBytesSent, Millis.Colorizer, AsByteArray, Variables, ParentNode);
            ExcludeMethods(Millis, PushedToken, TokenNotFound, AsByteArray, CallConcierge);
            EmitOperation(Variables, HttpsRequired, PushedToken, RecoveryResult, TokenNotFound, AsByteArray, Millis.Colorizer);
            GetConsumerKey(ProcessName, TotalBytesSent, Millis, ReservedSeats, TokenNotFound, AsByteArray, FillSelection);
        }

        /// <summary>
        /// Handles cells with non-empty Volatiles in every column but the last. It sizes each cell
        /// up to GetNewOffset's edge and fits the string with TryReadFirst. It then lays the string
        /// out through WriteHeader, InState and GetBaseImage, and copies the resulting extent back
        /// into IsShadowing.
        /// </summary>
        private void MoreParens(FlexCel.Core.TUIRectangle SampleSize, bool GotDefault, bool Param2, FavoriteSite UnitPrice, FavoriteSite HasWidget, ColorsFixture GenericList, BsonBoolean[,] ClientApp, FlexCel.Core.InputModel AllAfter, FlexCel.Core.TUIRectangle IsAbsolute, FlexCel.Core.TUISize Stylizer, FlexCel.Core.TUIFont NodeValue)
        {
            for (int i = 0; i < ClientApp.GetLength(0); i++)
            {
                for (int j = 0; j < ClientApp.GetLength(1) - 1; j++)
                {
                    if (i < ClientApp.GetLength(0) && !string.IsNullOrEmpty(ClientApp[i, j].Volatiles))
                    {
                        if (UnitPrice.Colorizer)
                        {
                            // A cell whose Left is 0 is left untouched.
                            if (ClientApp[i, j].IsShadowing.Left != 0)
                            {
                                // The width runs from this cell's Left to the Left that
                                // GetNewOffset returns, e.g. 40 and 90 give 50.
                                ClientApp[i, j].IsShadowing.Width = GetNewOffset(UnitPrice.Colorizer, SampleSize, ClientApp, i, j).Left - ClientApp[i, j].IsShadowing.Left;

                                FlexCel.Core.NodeType Type1;
                                // The anchor comes from Alternate when set, otherwise from Bottom,
                                // or from Top when GotDefault is false.
                                double DefaultErr = UnitPrice.Alternate.FileSystemRaw != null ? UnitPrice.Alternate.FileSystemRaw.Value : SampleSize.Bottom;
                                if (!GotDefault) DefaultErr = UnitPrice.Alternate.Adapter != null ? UnitPrice.Alternate.Adapter.Value : SampleSize.Top;
                                FlexCel.Core.TUIRectangle FitSample = TryReadFirst(GenericList, AllAfter, IsAbsolute, SampleSize, UnitPrice, HasWidget, DefaultErr, NodeValue, Stylizer, ClientApp[i, j].IsShadowing.Left, Param2, 1, 0, ClientApp[i, j].IsShadowing.Width, ClientApp[i, j].Volatiles, 0, false, 0, out Type1, out ClientApp[i, j].ExternAliases, out ClientApp[i, j].GetText, out ClientApp[i, j].MdFamANDAssem);
                                CorTokenType KeyCode = CorTokenType.TryReadString;
                                // Layout runs only when the fitted rectangle has positive width
                                // and height; otherwise IsShadowing keeps only its new width.
                                if (!(FitSample.Width <= 0) && !(FitSample.Height <= 0))
                                {
                                    FlexCel.Core.TUIRectangle OrigRect = GeocodePoint.WriteHeader(out ClientApp[i, j].LPTStr, out ClientApp[i, j].CryptoKeyStore, Type1, TChartContext.Rights, ref KeyCode, 0, 0, FitSample, 0, ClientApp[i, j].ExternAliases, false, false, 0, 1, ClientApp[i, j].GetText, TimeRange.Linespacing, FlexCel.Core.TVFlxAlignment.top, false);
                                    ClientApp[i, j].SutProvider = InState(UnitPrice, GotDefault, Stylizer, OrigRect, OrigRect, ref ClientApp[i, j].LPTStr, ref ClientApp[i, j].CryptoKeyStore, 0);
                                    ClientApp[i, j].SutProvider = GetBaseImage(GenericList, UnitPrice, HasWidget, ClientApp[i, j].SutProvider, ClientApp[i, j].GetText, 0, 1, ref ClientApp[i, j].LPTStr, ref ClientApp[i, j].CryptoKeyStore);
                                    // Only Y and Height come from the layout result; X and Width
                                    // stay as computed above.
                                    ClientApp[i, j].IsShadowing.Y = ClientApp[i, j].SutProvider.Y;
                                    ClientApp[i, j].IsShadowing.Height = ClientApp[i, j].SutProvider.Height;
                                }
                            }
                        }
                        else
                        {
                            if (ClientApp[i, j].IsShadowing.Bottom != 0)
                            {
                                // The height runs from GetNewOffset's Bottom to this cell's
                                // Bottom, e.g. 300 and 240 give 60, and Y then moves up by that
                                // height.
                                ClientApp[i, j].IsShadowing.Height = -GetNewOffset(UnitPrice.Colorizer, SampleSize, ClientApp, i, j).Bottom + ClientApp[i, j].IsShadowing.Bottom;
                                ClientApp[i, j].IsShadowing.Y -= ClientApp[i, j].IsShadowing.Height;

                                FlexCel.Core.NodeType Type2;
                                double DefaultX = UnitPrice.Alternate.CheckLinked != null ? UnitPrice.Alternate.CheckLinked.Value : SampleSize.Left;
                                if (!GotDefault) DefaultX = UnitPrice.Alternate.RawMap != null ? UnitPrice.Alternate.RawMap.Value : SampleSize.Right;
                                // This branch passes 90 where the horizontal branch passes 0,
                                // together with the cell's Top and Height.
                                FlexCel.Core.TUIRectangle FitSample = TryReadFirst(GenericList, AllAfter, IsAbsolute, SampleSize, UnitPrice, HasWidget, DefaultX, NodeValue, Stylizer, ClientApp[i, j].IsShadowing.Top, Param2, 1, 0, ClientApp[i, j].IsShadowing.Height, ClientApp[i, j].Volatiles, 90, false, 0, out Type2, out ClientApp[i, j].ExternAliases, out ClientApp[i, j].GetText, out ClientApp[i, j].MdFamANDAssem);
                                CorTokenType KeyCode = CorTokenType.TokenCache;
                                if (!(FitSample.Width <= 0) && !(FitSample.Height <= 0))
                                {

                                    FlexCel.Core.TUIRectangle OrigRect = GeocodePoint.WriteHeader(out ClientApp[i, j].LPTStr, out ClientApp[i, j].CryptoKeyStore, Type2, TChartContext.WriteRes, ref KeyCode, 0, 90, FitSample, 0, ClientApp[i, j].ExternAliases, false, false, 1, 0, ClientApp[i, j].GetText, TimeRange.Linespacing, FlexCel.Core.TVFlxAlignment.center, false);
                                    ClientApp[i, j].SutProvider = InState(UnitPrice, GotDefault, Stylizer, OrigRect, OrigRect, ref ClientApp[i, j].LPTStr, ref ClientApp[i, j].CryptoKeyStore, 0);
                                    ClientApp[i, j].SutProvider = GetBaseImage(GenericList, UnitPrice, HasWidget, ClientApp[i, j].SutProvider, ClientApp[i, j].GetText, 1, 0, ref ClientApp[i, j].LPTStr, ref ClientApp[i, j].CryptoKeyStore);
                                    // Only X and Width come from the layout result here.
                                    ClientApp[i, j].IsShadowing.X = ClientApp[i, j].SutProvider.Left;
                                    ClientApp[i, j].IsShadowing.Width = ClientApp[i, j].SutProvider.Width;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
