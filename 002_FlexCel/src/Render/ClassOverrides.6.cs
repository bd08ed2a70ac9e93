/*
 * Converts one chart series' data values into screen points and draws them, either as a line or as
 * a filled polygon, along with related parts such as error-bar data, drop bars and data-label
 * anchors. ClearInternal is the hub. It fills a point array and a parallel gap-flag array, places
 * labels through ToUInt and CheckAll, and passes the points to GoToTab for lines or to
 * SetOwnerThread for polygons. On the polygon path the finished outline goes back through the
 * BehaviorType reference, so the next stacked series can close its shape against it. When a
 * Reversible is supplied, the points, category width and gap flags are copied into it, and
 * GDCTest2 and DeleteSeat later draw segments and bars between two recorded series from those
 * copies.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal partial class ClassOverrides : LoggedEndpoint
    {
        /// <summary>
        /// Draws one segment per index, from ProjectWrite[i] to ContactsCreate[i], with a pen built
        /// from HiLoLines; an index whose StreamSettings flag is set is a gap and gets no segment.
        /// The three arrays must be equally long, otherwise nothing is drawn.
        /// </summary>
        private void GDCTest2(DynamicLoader AddDupTask, Reversible IsSuccess, NLogger LastLineNumber, NLogger Exponent)
		{
            if (IsSuccess.AddMoreTask == null || IsSuccess.AddMoreTask.HiLoLines == null) return;
            if (IsSuccess.ProjectWrite.Length != IsSuccess.ContactsCreate.Length) return;
            if (IsSuccess.ProjectWrite.Length != IsSuccess.StreamSettings.Length) return;

            using (TUIPen pen = IsRequest(IsSuccess.AddMoreTask.HiLoLines, FakeTimer.TypesEmitted, false))
            {
                for (int i = 0; i < IsSuccess.ContactsCreate.Length; i++)
                {
                    if (IsSuccess.StreamSettings[i]) continue;
                    AddDupTask.TaggedError(LastLineNumber, Exponent, pen, IsSuccess.ProjectWrite[i].X, IsSuccess.ProjectWrite[i].Y, IsSuccess.ContactsCreate[i].X, IsSuccess.ContactsCreate[i].Y);
                }
            }
		}

		/// <summary>
		/// For each recorded point pair, fills a rectangle spanning WorkProfile[i] and OldState[i],
		/// using UpBar when the first point's Y is greater and DownBar otherwise. The walk stops at
		/// the end of OldState if it is shorter, and a missing bar style skips only that index.
		/// </summary>
		private void DeleteSeat(DynamicLoader AllRules, Reversible Supported, NLogger Creates, NLogger TestDatabase)
		{
            if (Supported.AddMoreTask == null) return;
            if (Supported.WorkProfile == null || Supported.OldState == null) return;

			for (int i = 0; i < Supported.WorkProfile.Length; i++)
			{
                // CreatorMaps holds the gap flags merged by ClearInternal, so a gap in either
                // recorded series suppresses the bar.
                if (Supported.CreatorMaps != null && Supported.CreatorMaps[i]) continue;
				if (i >= Supported.OldState.Length) return;
				bool HighLow = Supported.WorkProfile[i].Y > Supported.OldState[i].Y;
				TChartOneDropBar cDropBar = HighLow ? Supported.AddMoreTask.UpBar : Supported.AddMoreTask.DownBar;
			
				if (cDropBar == null) continue;

				// MethodMap is the category width recorded by ClearInternal, and the half-width
				// shrinks as GapWidth grows. Example: width 80 and GapWidth 150 give 80 / 2.5 / 2
				// = 16, a bar 32 wide.
				double width = Supported.MethodMap / (1 + cDropBar.GapWidth / 100.0) / 2;
				// Min and Max order the two Y values, so FromLTRB gets the smaller one as top
				// whichever bar was chosen.
				TUIRectangle r = TUIRectangle.FromLTRB(Supported.WorkProfile[i].X - width, Math.Min(Supported.WorkProfile[i].Y, Supported.OldState[i].Y), Supported.OldState[i].X + width, Math.Max(Supported.WorkProfile[i].Y, Supported.OldState[i].Y));
		
				FakeTimer part = HighLow ? FakeTimer.GroupJan : FakeTimer.Declaration;
				using (TUIPen pen = IsRequest(cDropBar.Frame.LineOptions, part, false))
				using (TUIBrush br = BitNotTest(AllRules.Syncpoint, EmptyStream, r, cDropBar.Frame.FillOptions, part, CurrentHi, false))
				{
					AllRules.RemoveApiKey(Creates, TestDatabase, pen, br, r.X, r.Y, r.Width, r.Height);

				}
			}
		}

		/// <summary>
		/// Places one point's label anchor and sets Visitor and SwitchProxy. With TiltFactor, an
		/// Automatic position becomes Center, and the two flags mirror Left/Right and Above/Below
		/// for inverted axes before the switch picks a placement.
		/// </summary>
		private static void ToUInt(DockGroupType PersistIfNull, TPointF BundleInit, TUIRectangle DeviceType, TUIRectangle NextCommandId, TUIRectangle HasCreatorMaps, bool TiltFactor, double AStringArray, bool LoadedAssembly, bool DurationType)
		{
			TDataLabelPosition LabelPos = PersistIfNull.StateInEquals.LabelOptions.Position;

			if (TiltFactor && LabelPos == TDataLabelPosition.Automatic) LabelPos = TDataLabelPosition.Center;

			if (LoadedAssembly)
			{
				if (LabelPos == TDataLabelPosition.Right) LabelPos = TDataLabelPosition.Left;
				else if (LabelPos == TDataLabelPosition.Left) LabelPos = TDataLabelPosition.Right;
			}

			if (DurationType)
			{
				if (LabelPos == TDataLabelPosition.Below) LabelPos = TDataLabelPosition.Above;
				else if (LabelPos == TDataLabelPosition.Above) LabelPos = TDataLabelPosition.Below;
			}

			double xSign = LoadedAssembly ? -1 : 1; //Invert left-right when scale is inverted.
			double ySign = DurationType ? -1 : 1; //Invert up-down 
			// Fixed placements sit 5 units from the point. Example: Right with LoadedAssembly set
			// is mirrored to Left, giving an anchor at X - 5 with CatchBlockRole.
			switch (LabelPos)
			{
				case TDataLabelPosition.Any:
					// Any starts from the default placement, then AppendToLog refines that anchor
					// using the three rectangles and the mirror signs.
					CheckAll(TiltFactor, AStringArray, PersistIfNull, BundleInit, LoadedAssembly, xSign);
					PersistIfNull.NistTypeUri = GradientType.AppendToLog(DeviceType, NextCommandId, HasCreatorMaps, TestFetchDBRef(PersistIfNull.NistTypeUri.ImageFileName), PersistIfNull.StateInEquals, xSign, ySign, false);
					break;
				case TDataLabelPosition.Center:
					// Only with TiltFactor does the anchor shift Y by half the label-area height
					// passed in; otherwise it sits on the point.
					double offset = TiltFactor ? AStringArray : 0;
					PersistIfNull.NistTypeUri = new ScriptBundle(new TUIRectangle(BundleInit.X, BundleInit.Y + offset / 2, 0, 0));
					PersistIfNull.Visitor = FakeRegistry.Writable;
					PersistIfNull.SwitchProxy = _Child.NoAction;
					break;
				case TDataLabelPosition.Above:
					PersistIfNull.NistTypeUri = new ScriptBundle(new TUIRectangle(BundleInit.X, BundleInit.Y - 5, 0, 0));
					PersistIfNull.Visitor = FakeRegistry.Writable;
					PersistIfNull.SwitchProxy = _Child.Servers;
					break;
				case TDataLabelPosition.Below:
					PersistIfNull.NistTypeUri = new ScriptBundle(new TUIRectangle(BundleInit.X, BundleInit.Y + 5, 0, 0));
					PersistIfNull.Visitor = FakeRegistry.Writable;
					PersistIfNull.SwitchProxy = _Child.ReadType;
					break;
				case TDataLabelPosition.Left:
					PersistIfNull.NistTypeUri = new ScriptBundle(new TUIRectangle(BundleInit.X - 5, BundleInit.Y, 0, 0));
					PersistIfNull.Visitor = FakeRegistry.CatchBlockRole;
					PersistIfNull.SwitchProxy = _Child.NoAction;
					break;
				case TDataLabelPosition.Right:
					PersistIfNull.NistTypeUri = new ScriptBundle(new TUIRectangle(BundleInit.X + 5, BundleInit.Y, 0, 0));
					PersistIfNull.Visitor = FakeRegistry.CbParams;
					PersistIfNull.SwitchProxy = _Child.NoAction;
					break;
				// Positions not listed, including Automatic when TiltFactor is false, take the
				// default placement.
				default:
					CheckAll(TiltFactor, AStringArray, PersistIfNull, BundleInit, LoadedAssembly, xSign);
					break;
			}


		}

		/// <summary>
		/// Puts the anchor 15 * Precision away from the point, scaled by SomeOtherParam for X and
		/// ReflectionName for Y, both subtracted. Example: Precision 2, SomeOtherParam 0.5 and
		/// ReflectionName -1 give d = 30, left = X - 15, top = Y + 30. The label position matters
		/// only for Any, which goes to AppendToLog with unmirrored signs.
		/// </summary>
		private static void HeaderExpose(DockGroupType HandleSize, TPointF WholeSalePrice, TUIRectangle XmlSerializer, TUIRectangle Paintcan, TUIRectangle TextArea, double ReflectionName, double SomeOtherParam, double Precision)
		{
			TDataLabelPosition LabelPos = HandleSize.StateInEquals.LabelOptions.Position;
			double d = 15 * Precision;
            double left = WholeSalePrice.X - d * SomeOtherParam;
            double top = WholeSalePrice.Y - d * ReflectionName;
            HandleSize.NistTypeUri = new ScriptBundle(new TUIRectangle(left, top, 0, 0));
            HandleSize.Visitor = FakeRegistry.Writable;
            HandleSize.SwitchProxy = _Child.NoAction;

            if (LabelPos == TDataLabelPosition.Any)
			{
                HandleSize.NistTypeUri = GradientType.AppendToLog(XmlSerializer, Paintcan, TextArea, TestFetchDBRef(HandleSize.NistTypeUri.ImageFileName), HandleSize.StateInEquals, 1, 1, false);
			}
		}

		/// <summary>
		/// Default placement used by ToUInt. With HasFixedSize, the anchor shifts Y by half of
		/// FileSummaries and uses Writable. Otherwise it shifts X by 5 * UserID (the mirror sign)
		/// and uses CatchBlockRole when ScriptArgs is set and CbParams when not, the same pairing
		/// ToUInt uses for Left at X - 5 and Right at X + 5.
		/// </summary>
		private static void CheckAll(bool HasFixedSize, double FileSummaries, DockGroupType MyCollection, TPointF IListProperty, bool ScriptArgs, double UserID)
		{
			double size = HasFixedSize ? FileSummaries : 0;
			double offset = HasFixedSize ? 0 : 5 * UserID;
            MyCollection.NistTypeUri = new ScriptBundle(new TUIRectangle(IListProperty.X + offset, IListProperty.Y + size / 2, 0, 0));
			if (HasFixedSize)
			{
                MyCollection.Visitor = FakeRegistry.Writable;
			}
			else if (ScriptArgs)
			{
                MyCollection.Visitor = FakeRegistry.CatchBlockRole;
			}
			else
			{
                MyCollection.Visitor = FakeRegistry.CbParams;
			}
            MyCollection.SwitchProxy = _Child.NoAction;

		}

        /// <summary>
        /// Builds the points of one series inside DirectDelegate and draws them; ObjectIdType
        /// selects the polygon path. MessagesSent, when given, is a per-category running total
        /// shared across series and needs at least ResourceLoader entries. IsHoisted is in/out and
        /// defaults to the category values; BehaviorType receives this series' outline on the
        /// polygon path.
        /// </summary>
        private void ClearInternal(ExcelChart MotionUtil, ChartSeries ActionName, DynamicLoader NumberOfHits, TUIRectangle DirectDelegate, TChartOptions Interfaces, TChartDropBars CurrentMember,
            NLogger ResourceHash, NLogger SpaSwedish, bool ObjectIdType, int ResourceLoader, double[] MessagesSent, ref TPointF[] BehaviorType, FloorFunction PassedModules,
            Reversible CopyMerged, bool KeysAsStrings, bool IsSilhouette, TwitterConfig UnexpectedType, ref object[] IsHoisted)
		{
            if (ActionName == null || ActionName.DataValues == null) return;

			TableAttribute ab = null;
			// When ConstantsVar is set, X positions come from category values through a
			// TableAttribute. If those values are missing, or WriteRsrc fails while IterationCode
			// is set, ConstantsVar is switched off on the passed ResourceHash itself, and points
			// fall back to even spacing.
			if (ResourceHash.ConstantsVar)
			{
                if (IsHoisted == null) IsHoisted = ActionName.CategoriesValues;
				ab = new TableAttribute(EmptyStream);
				if (IsHoisted == null || (!ab.WriteRsrc(ActionName, ResourceHash.LinkTo, IsHoisted) && ResourceHash.IterationCode)) {ResourceHash.ConstantsVar = false; ab = null;}
			}

			double cWidth = DirectDelegate.Width;
			double cHeight = DirectDelegate.Height;

			// cTick is 0 or 1 and decides whether points sit at half-slot offsets; see the spacing
			// example below.
			int cTick = EmptyLineLoose(ResourceHash);
            int LuaLib = ObjectIdType ? 1 : 0;

            int DelimWrite = 0;
            if (ObjectIdType && Interfaces.IsStacked() && BehaviorType != null) DelimWrite = ResourceLoader - 2; //The last 2 will be added.

            bool[] CheckPoint = null;
            // Example: ResourceLoader 5 on the stacked polygon path with a previous outline gives
            // 5 + 2 + 3 = 10 slots, room for both series, because the previous points later fill
            // slots 5 to 9. Without a previous outline, the two extra slots hold the baseline
            // closing points.
            var l = new TPointF[ResourceLoader + LuaLib * 2 + DelimWrite];
            // Maps each slot back to the data index that filled it; -1 marks slots with no plotted
            // value, for CreateRule.
            int[] ElementsSorted = new int[l.Length];
            for (int i = 0; i < ElementsSorted.Length; i++)
                ElementsSorted[i] = -1;

			int cNumPoints = 0;
			// The extremes start at opposite edges, so the first plotted point replaces both; if
			// none does, minY < maxY fails for a positive height and the brush uses the whole
			// rectangle.
			double maxY = DirectDelegate.Top;
			double minY = DirectDelegate.Bottom;
			bool hasOneColor = false;

			// Example: width 400 with 5 points. With cTick 1, w = 80 and X = Left + (i + 0.5) * 80
			// gives 40 to 360; with cTick 0, w = 100 and X = Left + i * 100 gives 0 to 400. Max(1,
			// ...) stops a single point with cTick 0 from dividing by zero.
			int cOffset = Math.Max(1, ResourceLoader - (1 - cTick));
			double w = cWidth / cOffset;
			// Holds true when the chart is not stacked; empty cells are handled only then, while a
			// stacked chart plots a missing value as zero.
			bool stacked = !Interfaces.IsStacked();

			for (int pointIndex = 0; pointIndex < ResourceLoader; pointIndex++)
			{
				// The output slot is either the running count of used slots or the slot
				// TableAttribute assigns to this data index.
				int StubMode = ab == null ? cNumPoints : ab.AlterUrl(pointIndex);
				double FrozenList = 0;
				double ToolType = 0;
				if (pointIndex < ActionName.DataValues.Length && !(ResourceHash.ConstantsVar && ActionName.CategoriesValues != null && pointIndex >= ActionName.CategoriesValues.Length))
				{
					// On the line path of an unstacked chart, values for which SetRawPosition is
					// true are dropped without using a slot.
					if (!ObjectIdType && stacked && SetRawPosition(ActionName.DataValues[pointIndex])) continue;

					if (stacked && (ActionName.DataValues[pointIndex] == null || SetRawPosition(ActionName.DataValues[pointIndex])))
					{
						// Interpolated drops the point, so its neighbours become consecutive;
						// NotPlotted keeps the slot but flags it as a gap. Any other mode falls
						// through and plots zero.
						switch (MotionUtil.PlotEmptyCells)
						{
							case TPlotEmptyCells.Interpolated:
								continue;
							case TPlotEmptyCells.NotPlotted:
                                if (CheckPoint == null) CheckPoint = new bool[l.Length];
								CheckPoint[StubMode] = true;
								++cNumPoints;
								continue;
						}
					}
                    else if (ActionName.DataValues[pointIndex] is double)
                    {
                        ToolType = Convert.ToDouble(ActionName.DataValues[pointIndex], CultureInfo.CurrentCulture);

                        FrozenList = SpaSwedish.SetDropDups(ToolType);
                        // A value that SetDropDups turns into NaN or infinity becomes a gap
                        // instead of being drawn.
                        if (double.IsNaN(FrozenList) || double.IsInfinity(FrozenList))
                        {
                            if (CheckPoint == null) CheckPoint = new bool[l.Length];
                            CheckPoint[StubMode] = true;
                            ++cNumPoints;
                            continue;
                        }
                    }
				}
                else if (stacked)
                {
                    switch (MotionUtil.PlotEmptyCells)
                    {
                        case TPlotEmptyCells.Interpolated:
                            continue;
                        case TPlotEmptyCells.NotPlotted:
                            if (CheckPoint == null) CheckPoint = new bool[l.Length];
                            CheckPoint[StubMode] = true;
                            ++cNumPoints;
                            continue;
                    }
                }

				{
                    double ssum = MessagesSent == null ? 0 : MessagesSent[pointIndex];
                    double yOffset;
                    // Y is measured down from Top as (MapBsonArrayTo - v) * cHeight /
                    // (MapBsonArrayTo - Descendents). Example: MapBsonArrayTo 100, Descendents 0,
                    // cHeight 200 and v 25 give 150. On the DeleteRoles branch the running total
                    // is in data units and is transformed together with the value; otherwise it is
                    // in pixels and simply subtracted.
                    if (ssum != 0 && SpaSwedish.DeleteRoles) //Stacked
                        yOffset = (SpaSwedish.MapBsonArrayTo - SpaSwedish.SetDropDups(ToolType + ssum)) * cHeight / (SpaSwedish.MapBsonArrayTo - SpaSwedish.Descendents);
                    else
                        yOffset = (SpaSwedish.MapBsonArrayTo - FrozenList) * cHeight / (SpaSwedish.MapBsonArrayTo - SpaSwedish.Descendents) - ssum;  //stacked

                    if (ssum != 0 && SpaSwedish.DeleteRoles && (double.IsNaN(yOffset) || double.IsInfinity(yOffset)))
                    {
                        if (CheckPoint == null) CheckPoint = new bool[l.Length];
                        CheckPoint[StubMode] = true;
                        ++cNumPoints;
                        continue;
                    }


					if (ResourceHash.ConstantsVar)
					{
					    // In this mode, a category value that is missing or not a double drops the
					    // point without using a slot or counting it.
					    if (IsHoisted == null || pointIndex >= IsHoisted.Length) continue;
						if (!(IsHoisted[pointIndex] is double)) continue;

						double AV = ab.AddAsDetail((double)IsHoisted[pointIndex], ResourceHash.LinkTo);
						// ComputeOffsets places the point and also replaces w; with no IndentSize
						// every point goes to the horizontal centre.
						if (ab.IndentSize > 0)
							l[StubMode].X = ComputeOffsets(DirectDelegate.Left, ResourceHash, ab, cWidth, cTick, ref w, AV);
						else
							l[StubMode].X = (DirectDelegate.Left + DirectDelegate.Right) / 2;
					}
					else
						l[StubMode].X = DirectDelegate.Left + (pointIndex + cTick / 2d) * w;
					
					l[StubMode].Y = DirectDelegate.Top + yOffset;
					ElementsSorted[StubMode] = pointIndex;

					// A per-point label entry takes precedence. Otherwise the series-wide entry at
					// index -1 serves as a template, and a new per-point entry is stored with
					// WriteIntFixed.
					if (PassedModules != null)
					{
						DockGroupType ct = PassedModules[pointIndex];
						bool udl = ct != null;
						if (!udl) ct = PassedModules[-1];

						if (ct != null && !ct.StateInEquals.LabelOptions.Deleted)
						{
							double dataLabelHeight = FrozenList * cHeight / (SpaSwedish.MapBsonArrayTo - SpaSwedish.Descendents);
							// Only the Height of this area feeds ToUInt; the last argument tells
							// GetDefault whether the transformed value is non-negative.
							var dataLabelArea = GetDefault(SpaSwedish.Hashcode, ref DirectDelegate, new TUIRectangle(0, DirectDelegate.Top + yOffset, 0, dataLabelHeight), FrozenList >= 0);

							bool hasLeaderLines; ChartLineOptions leaderLineStyle;
							CreateArgNames(PassedModules, ct, out hasLeaderLines, out leaderLineStyle);

							if (udl)
							{
								ToUInt(ct, l[StubMode], NumberOfHits.MasterColumn, NumberOfHits.Facility, DirectDelegate, ObjectIdType, dataLabelArea.Height, ResourceHash.Finders, SpaSwedish.Finders);
								ct.FIsParam = ResourceHash;
								ct.MsilMetaData = SpaSwedish;
								ct.OldBinary = hasLeaderLines;
								ct.InlineKeyword = leaderLineStyle;
								ct.IdCounter = l[StubMode];
							}
							else
							{
								// The new entry gets its leader-line settings through the
								// constructor rather than by the assignments used for existing
								// entries.
								var dl = new DockGroupType(TUIRectangle.Empty, ct.StateInEquals, 0, hasLeaderLines, leaderLineStyle);
								ToUInt(dl, l[StubMode], NumberOfHits.MasterColumn, NumberOfHits.Facility, DirectDelegate, ObjectIdType, dataLabelArea.Height, ResourceHash.Finders, SpaSwedish.Finders);
								PassedModules.WriteIntFixed(pointIndex, dl);
								dl.FIsParam = ResourceHash;
								dl.MsilMetaData = SpaSwedish;
								dl.IdCounter = l[StubMode];
							}
						}
					}

					if (l[StubMode].Y < minY) minY = l[StubMode].Y;
					if (l[StubMode].Y > maxY) maxY = l[StubMode].Y;

					++cNumPoints;

					// Totals are kept in data units on the DeleteRoles path and in pixels
					// otherwise, matching how yOffset reads them back.
					if (MessagesSent != null)
					{
						if (SpaSwedish.DeleteRoles)
							MessagesSent[pointIndex] += ToolType;
						else
							MessagesSent[pointIndex] += (FrozenList * cHeight) / (SpaSwedish.MapBsonArrayTo - SpaSwedish.Descendents);
					}

                    // Any point with its own colour switches GoToTab to drawing segment by
                    // segment.
                    if (TestGetOptions(Interfaces.ChangeColorsOnEachSeries, ActionName.Options[pointIndex]))
						hasOneColor = true;

				}
			}

			// The line path trims the array to the points produced. The polygon path instead
			// repeats the last real point, or slot 0 if there is none, up to ResourceLoader, so
			// the closing points keep fixed indexes. Example: ResourceLoader 5 with 3 points
			// copies slot 2 into slots 3 and 4.
			if (cNumPoints < l.Length)
			{
                if (!ObjectIdType)
                {
                    var newP = new TPointF[cNumPoints];
                    Array.Copy(l, 0, newP, 0, newP.Length);
                    l = newP;
                }
                else
                {
                    for (int i = cNumPoints; i < ResourceLoader; i++)
                    {
                        int j = cNumPoints > 0 ? cNumPoints - 1 : 0;
                        l[i] = l[j];
                    }
                }
			}


			// CreateRule gets the error-bar data and the slot map; it runs before drawing on the
			// line path and after the polygon is filled on the other path.
			if (!ObjectIdType)
                CreateRule(DirectDelegate, ResourceHash, SpaSwedish, NumberOfHits, l, CheckPoint, ActionName.HorizontalErrorBars, ActionName.VerticalErrorBars, ElementsSorted);

			// Index -1 asks for series-level format rather than one point's.
			Native32 ax = Isflat32.FindCombiner(Interfaces, -1, ActionName);

            using (TUIPen pen = ValidateSecret(Interfaces, Interfaces.SeriesOptions, ax.CaptionText, ax.ClassProps, ax.ModifierNone, ObjectIdType, ax.ProgramStart))
			{

                if (ObjectIdType)
                {
                    if (Interfaces.IsStacked() && BehaviorType != null)
                    {
                        // The previous series' points are appended in reverse, so the outline runs
                        // left to right along this series and back along the previous one.
                        // Example: ResourceLoader 3 writes BehaviorType[2], [1], [0] into slots 3,
                        // 4 and 5.
                        for (int j = ResourceLoader - 1; j >= 0; j--)
                        {
                            l[ResourceLoader + ResourceLoader - 1 - j].X = BehaviorType[j].X;
                            l[ResourceLoader + ResourceLoader - 1 - j].Y = BehaviorType[j].Y;

                            if (BehaviorType[j].Y < minY) minY = BehaviorType[j].Y;
                            if (BehaviorType[j].Y > maxY) maxY = BehaviorType[j].Y;
                        }
                    }
                    else
                    {
                        // Otherwise two closing points at the Y of SpaSwedish.Logging run right,
                        // then left, with X matching the last and first data points. Example:
                        // cTick 1, width 400 and 5 points give Right - 40 = 360.
                        double SomeInt = SpaSwedish.Logging;
                        l[ResourceLoader].X = DirectDelegate.Right - cTick * w / 2;
                        l[ResourceLoader].Y = DirectDelegate.Top + (SpaSwedish.MapBsonArrayTo - SomeInt) * cHeight /
                            (SpaSwedish.MapBsonArrayTo - SpaSwedish.Descendents);

                        l[ResourceLoader + 1].X = DirectDelegate.Left + cTick * w / 2;
                        l[ResourceLoader + 1].Y = l[ResourceLoader].Y;

                        if (l[ResourceLoader].Y < minY) minY = l[ResourceLoader].Y;
                        if (l[ResourceLoader].Y > maxY) maxY = l[ResourceLoader].Y;
                    }

                    // The next stacked series reads only the first ResourceLoader entries, which
                    // are this series' points.
                    BehaviorType = l;
                    TUIRectangle DesignAreaPadding = DirectDelegate;
                    if (minY < maxY)
                        DesignAreaPadding = new TUIRectangle(DirectDelegate.Left, minY, DirectDelegate.Width, maxY - minY);

                    // The brush spans the vertical extent of the drawn points when there is one.
                    // It is created without using, so it is disposed in the finally block.
                    TUIBrush cBrush = IsEnumerable(NumberOfHits.Syncpoint, EmptyStream, DesignAreaPadding, Interfaces, Interfaces.SeriesOptions, ax.CaptionText, ax.ClassProps, ax.ModifierNone, CurrentHi, ax.ProgramStart);
                    try { SetOwnerThread(NumberOfHits, ResourceHash, SpaSwedish, pen, cBrush, l, CheckPoint); }
                    finally
                    {
                        if (cBrush != null) cBrush.Dispose();
                    }
                }
                else
                {
                    GoToTab(ActionName, NumberOfHits, Interfaces, ResourceHash, SpaSwedish, ObjectIdType, pen, l, CheckPoint, hasOneColor, ab, false);
                    UnexpectedType.FullUrl(new SubSubSource(ActionName, null, l, Interfaces, ResourceHash, SpaSwedish));
                }

			}

			if (ObjectIdType)
                CreateRule(DirectDelegate, ResourceHash, SpaSwedish, NumberOfHits, l, CheckPoint, ActionName.HorizontalErrorBars, ActionName.VerticalErrorBars, ElementsSorted);

			if (CurrentMember != null)
			{
				// Drop bars get the Y of SpaSwedish.Logging, converted with the same scale as the
				// points.
				GenUnboxArg(NumberOfHits, l, CurrentMember, ResourceHash, SpaSwedish, DirectDelegate.Top + (SpaSwedish.MapBsonArrayTo - SpaSwedish.Logging) * cHeight / (SpaSwedish.MapBsonArrayTo - SpaSwedish.Descendents));
                if (CopyMerged != null) VisualMode2(l, CopyMerged, CheckPoint, CurrentMember);

                //Record export data points
                if (CopyMerged != null)
                {
                    // w may have been replaced by ComputeOffsets; DeleteSeat derives bar width
                    // from it. The clones keep the recorded points apart from l, which
                    // BehaviorType now also references.
                    CopyMerged.MethodMap = w;
                    if (KeysAsStrings) CopyMerged.WorkProfile = (TPointF[])l.Clone();
                    if (IsSilhouette) CopyMerged.OldState = (TPointF[])l.Clone();

                    // Gap flags from several series are merged by OR over the shorter length, so a
                    // gap in any recorded series stays a gap.
                    if (CheckPoint != null && (KeysAsStrings | IsSilhouette))
                    {
                        if (CopyMerged.CreatorMaps == null)
                            CopyMerged.CreatorMaps = (bool[])CheckPoint.Clone();
                        else
                        {
                            for (int i = 0; i < Math.Min(CopyMerged.CreatorMaps.Length, CheckPoint.Length); i++)
                            {
                                if (CheckPoint[i])
                                    CopyMerged.CreatorMaps[i] = true;
                            }
                        }
                    }
                }
			}

		}

		/// <summary>
		/// Leader-line settings come from the series-wide entry at index -1, and only when
		/// CloseFigure accepts the point's label position; otherwise the results are false and
		/// null.
		/// </summary>
		private static void CreateArgNames(FloorFunction NewRangeStop, DockGroupType DataTokens, out bool Jobtype, out ChartLineOptions IsSprite)
		{
			Jobtype = false;
			IsSprite = null;

			if (!CloseFigure(DataTokens.StateInEquals.LabelOptions.Position)) return;

			DockGroupType ct = NewRangeStop[-1];
			if (ct != null && ct.StateInEquals != null)
			{
                Jobtype = ct.StateInEquals.LeaderLines;
				IsSprite = ct.StateInEquals.LeaderLineStyle;
			}		
		}

        /// <summary>
        /// The width is split into IndentSize + j units, where j is cTick times
        /// OnLoggingIn(LinkTo), and w * j is written back through TheTextBox. Example: width 500,
        /// IndentSize 4 and j 1 give w = 100, and ProxyType = LeftWidth + 2 lands at FriendlyName +
        /// 250.
        /// </summary>
        private static double ComputeOffsets(double FriendlyName, NLogger Asserted, TableAttribute ArgExpr, double MessageBuilder, int Association, ref double TheTextBox, double ProxyType)
		{
            double j = Association * TableAttribute.OnLoggingIn(Asserted.LinkTo);
			double w = MessageBuilder / (ArgExpr.IndentSize + j);
			TheTextBox = w * j;
			return FriendlyName + (ProxyType - ArgExpr.LeftWidth + j / 2) * w;
		}

		/// <summary>
		/// Returns 0 only when LastName exists and OpenTruncate is false; a null LastName or a true
		/// OpenTruncate gives 1.
		/// </summary>
		private static int EmptyLineLoose(NLogger IsOnlyOneWord)
		{
			bool HasLines = false;
            if (IsOnlyOneWord.LastName != null && !OpenTruncate(IsOnlyOneWord)) HasLines = true;
			return HasLines ? 0 : 1;
		}

		private static bool OpenTruncate(NLogger CanonicalID)
		{
			if (RemoveOrThrow(CanonicalID)) return true;
            // Needs a non-null LastName here, which EmptyLineLoose checks before calling.
            return CanonicalID.LastName.ValueAxisBetweenCategories;
		}

		/// <summary>
		/// True only when PaymentDao is off, LastName exists with MultiLevelLabels, and
		/// ServiceAndApi has more than one entry in its second dimension.
		/// </summary>
		private static bool RemoveOrThrow(NLogger ShowLogo)
		{
			if (ShowLogo.PaymentDao) return false;
			if (ShowLogo.LastName == null) return false;
			if (!ShowLogo.LastName.MultiLevelLabels) return false;
            if (ShowLogo.ServiceAndApi == null || ShowLogo.ServiceAndApi.GetLength(1) <= 1) return false;
			return true;
		}

        /// <summary>
        /// Without gap flags the outline is drawn in one call. Otherwise it is split at flagged
        /// indexes into runs of at least two unflagged points, each closed by GetOptionParts.
        /// Example: 7 entries with index 2 flagged give runs 0..1 and 3..6.
        /// </summary>
        private void SetOwnerThread(DynamicLoader LocationImage, NLogger LinkedId, NLogger ShowHelp, TUIPen HasPInvokeInfo, TUIBrush FalseExpr, TPointF[] MySyntaxErrors, bool[] ToolName)
		{
			if (ToolName == null)
			{
				LocationImage.ReadCallSite(LinkedId, ShowHelp, HasPInvokeInfo, FalseExpr, MySyntaxErrors);
				return;
			}

			int i = 0;
			while (i < MySyntaxErrors.Length - 1)
			{
				int j = i + 1;

				// A pair whose start or end is a gap advances one index at a time.
				if (ToolName[i] || ToolName[j])
				{
					i++;
					continue;
				}

				while (j < MySyntaxErrors.Length && !ToolName[j]) j++; //Find next point with no data
				if (j > i)
				{
					TPointF[] sub = GetOptionParts(MySyntaxErrors, i, j - 1);
					LocationImage.ReadCallSite(LinkedId, ShowHelp, HasPInvokeInfo, FalseExpr, sub);
				}
				i = j;
			}
		}

		/// <summary>
		/// Turns the run MyCookie..ClrType into a closed piece. A run ending at the last index goes
		/// through RequiresClaims, and its last two X values are set to those of entry ClrType - 2
		/// and of the run's first entry. An earlier run gets two added points at its last and first
		/// X, taking Y from the array's final two entries.
		/// </summary>
		private TPointF[] GetOptionParts(TPointF[] DotToken, int MyCookie, int ClrType)
		{
			TPointF[] copy;
			if (ClrType == DotToken.Length - 1)
			{
                copy = RequiresClaims(DotToken, MyCookie, ClrType);
				if (ClrType - 2 >= 0)
                {
					copy[copy.Length - 2].X = DotToken[ClrType - 2].X;
					copy[copy.Length - 1].X = DotToken[MyCookie].X;
				}
			}
			else
			{
				copy = new TPointF[ClrType - MyCookie + 1 + 2];
				Array.Copy(DotToken, MyCookie, copy, 0, ClrType - MyCookie + 1);
				if (copy.Length > 2)
				{
					copy[copy.Length - 2] = new TPointF(copy[copy.Length - 3].X, DotToken[DotToken.Length - 2].Y);
					copy[copy.Length - 1] = new TPointF(copy[0].X, DotToken[DotToken.Length - 1].Y);
				}
			}
			return copy;

		}

		/// <summary>
		/// Smoothing is off when IncludeMdc is set or the series options lack SmoothedLines. With
		/// no gaps and IsDead false, one call draws every point; otherwise each pair i, i+1 is
		/// drawn alone, skipping pairs that touch a gap.
		/// </summary>
		private void GoToTab(ChartSeries Verified, DynamicLoader AuthorName, TChartOptions AllNames, NLogger CommandMode, NLogger LocalType, bool ModifierType, TUIPen ExpectedUser, TPointF[] ShowVersion, bool[] HasBounds, bool IsDead, TableAttribute HasScopes, bool IncludeMdc)
		{
			bool ftstop = true;

			if (!IncludeMdc)
			{
				ChartSeriesOptions op = JumpLine2(AllNames.SeriesOptions, Verified.Options, Verified.SeriesNumber);
				ftstop = op == null || op.MiscOptions == null || !op.MiscOptions.SmoothedLines;
			}

			if (!IsDead && HasBounds == null)
			{
				GetTagsFull(AuthorName, ExpectedUser, ShowVersion, HasBounds, 0, ShowVersion.Length - 1, LocalType, CommandMode, ftstop);
			}
			else
			{
				for (int i = 0; i < ShowVersion.Length - 1; i++)
				{
					int j = i + 1;

					if (HasBounds != null)
					{
						if (HasBounds[i] || HasBounds[j])
							continue;
					}

					Native32 ax = Isflat32.FindCombiner(AllNames, i + 1, Verified);
					TUIPen pen = ExpectedUser;
                    // The segment's pen follows the format of its end point when that point has
                    // its own colour.
                    if (TestGetOptions(AllNames.ChangeColorsOnEachSeries, Verified.Options[i + 1]))
                        pen = ValidateSecret(AllNames, AllNames.SeriesOptions, ax.CaptionText, ax.ClassProps, ax.ModifierNone, ModifierType, ax.ProgramStart);

					try
					{
						GetTagsFull(AuthorName, pen, ShowVersion, HasBounds, i, j, LocalType, CommandMode, ftstop);
					}
					finally
					{
						// Only pens created here are disposed; ExpectedUser belongs to the
						// caller's using block.
						if (pen != null && pen != ExpectedUser) pen.Dispose();
					}
				}
			}
		}
    }

}
