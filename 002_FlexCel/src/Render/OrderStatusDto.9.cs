/*
 * Turns chart series values into screen points and draws them. ForceSpace handles line and area
 * series laid out along a category axis, SetDropDups handles scatter and bubble series, and
 * EnsureBuffers picks ring radii for pie and doughnut series. Each plotting method maps every
 * value through the axis scale and records skipped cells in a bool array that runs parallel to the
 * point array. It places data labels through the StoreRequest collection and then hands the points
 * to the drawing helpers: area fills go through EscapeUnicode and ShouldFlatten, which split the
 * polygon at gaps, and lines go through WndProc, which can switch pens per segment. Stacked series
 * share state across calls through the ref arrays, so each call builds on the previous series'
 * results.
 */
using System;
using System.Security;
using System.Globalization;
using FlexCel.Core;
using FlexCel.Xls;
using FlexCel.Render;

#pragma warning disable 1591
namespace FlexCel.Render
{
	internal partial class OrderStatusDto : MvxApplication
	{
		/// <summary>
		/// Computes one point per category (Network of them) for a line series, or for an area
		/// series when MainBus is true, then draws it. Y is mapped linearly so that
		/// IsFullTrust.AccelGroup lands on Descendents.Top and IsFullTrust.TextEffects on the
		/// bottom edge: with AccelGroup 100, TextEffects 0 and height 200, a value of 25 gives Top
		/// + 150. CommitID holds the running stack offset per category and is increased here.
		/// IsElevated receives this area's outline, and CornerRadius caches the category values.
		/// </summary>
		private void ForceSpace(ExcelChart MissingElement, ChartSeries FriendlyDate, OpenIdHelper BytesSent, TUIRectangle Descendents, TChartOptions ScriptPack, TChartDropBars LabelText, BundleObject ModulesFolder, BundleObject IsFullTrust, bool MainBus, int Network, double[] CommitID, ref TPointF[] IsElevated, StoreRequest LayoutProperty, ResponseIds AnimalProperty, bool Writes, bool FSyncTrue, FakeFile IndexSizes, ref object[] CornerRadius)
		{
			// With no series values nothing is drawn and none of the ref arguments change.
			if (FriendlyDate == null || FriendlyDate.DataValues == null) return;

			ImportsClause HasClrType = null;
			// When Profiles is set, categories are mapped through an ImportsClause built from the
			// category values.
			if (ModulesFolder.Profiles)
			{
				if (CornerRadius == null) CornerRadius = FriendlyDate.CategoriesValues;
				HasClrType = new ImportsClause(TestModel);
				// If there are no category values, or ReadLine fails while IsEnumerated is set,
				// Profiles is switched off on the shared ModulesFolder object itself, and points
				// fall back to even spacing.
				if (CornerRadius == null || !HasClrType.ReadLine(FriendlyDate, ModulesFolder.TextMiddle, CornerRadius) && ModulesFolder.IsEnumerated)
				{
					ModulesFolder.Profiles = false;
					HasClrType = null;
				}
			}

			double CommandEnd = Descendents.Width;
			double KeysExpected = Descendents.Height;

			// DetailComp is 1 when points sit in the middle of each category slot and 0 when they
			// sit on the slot edges; see WriteUInt64.
			int DetailComp = WriteUInt64(ModulesFolder);

			int EventPosition = MainBus ? 1 : 0;

			//Prepare zero plane
			int SnippySettings = 0;
			// A stacked area that has a previous series grows to 2 * Network slots, so the earlier
			// outline can be appended in reverse. An unstacked area gets two extra closing points,
			// and a line gets none.
			if (MainBus && ScriptPack.IsStacked() && IsElevated != null)
			{
				SnippySettings = Network - 2;
			}

			bool[] Correct = null;

			// Size example for Network 5: a stacked area with IsElevated gets 5 + 2 + 3 = 10
			// slots, a plain area gets 7 and a line gets 5.
			TPointF[] ByPos = new TPointF[Network + EventPosition * 2 + SnippySettings];
			// Roles maps each point slot back to its category index; -1 marks slots never filled
			// by a data point, such as closing points.
			int[] Roles = new int[ByPos.Length];
			for (int RowIn = 0; RowIn < Roles.Length; RowIn++)
			{
				Roles[RowIn] = -1;
			}
			// FrameworkBase counts slots consumed so far, gaps included, and is the slot index
			// used when there is no ImportsClause mapping.
			int FrameworkBase = 0;
			// The max tracker starts at Top and the min tracker at Bottom, so after the loop they
			// hold the highest and lowest point Y whenever the points fall inside the plot area.
			double AuthenticationState = Descendents.Top;
			double SearchRelative = Descendents.Bottom;

			bool OrderOption = false;

			// Slot width example with width 100 and Network 5. With DetailComp 1, ReadCounter is
			// 5, the step is 20 and X runs 10, 30, ..., 90. With DetailComp 0, ReadCounter is 4,
			// the step is 25 and X runs 0, 25, ..., 100. The floor of 1 avoids dividing by zero
			// for a single category.
			int ReadCounter = Network - (1 - DetailComp);
			if (ReadCounter < 1) ReadCounter = 1;
			double ActionKind = CommandEnd / ReadCounter;

			// Stacked series never skip or gap empty cells: an empty value is plotted as 0, so
			// every category keeps its slot.
			bool UseCategories = !ScriptPack.IsStacked();

			for (int CreditCard = 0; CreditCard < Network; CreditCard++)
			{

				int ExternalModules = (HasClrType == null) ? FrameworkBase : HasClrType.PrepareAsync(CreditCard);
				double DeviceSdk = 0;
				double StaticPointer = 0;

				// The value is read only if the index exists in the data and, under Profiles, in
				// the category values too; otherwise the else branch treats the point as empty.
				if (CreditCard < FriendlyDate.DataValues.Length && (!ModulesFolder.Profiles || FriendlyDate.CategoriesValues == null || CreditCard < FriendlyDate.CategoriesValues.Length))
				{
					// For a line, a #N/A cell is dropped without a gap, so the line joins its
					// neighbours.
					if (!MainBus && UseCategories && SetMaxDistance(FriendlyDate.DataValues[CreditCard])) continue;

					// For an empty or #N/A cell, Interpolated skips the point and NotPlotted flags
					// a gap and consumes a slot. Any other setting falls through, and the point is
					// drawn at value 0.
					if (UseCategories && (FriendlyDate.DataValues[CreditCard] == null || SetMaxDistance(FriendlyDate.DataValues[CreditCard])))
					{
						switch (MissingElement.PlotEmptyCells)
						{
							case TPlotEmptyCells.Interpolated:
								continue;

							case TPlotEmptyCells.NotPlotted:
								if (Correct == null) Correct = new bool[ByPos.Length];
								Correct[ExternalModules] = true;
								FrameworkBase++;
								continue;
						}
					}

					// Only double values are plotted at their value; text, booleans and other
					// objects leave DeviceSdk at 0.
					if (FriendlyDate.DataValues[CreditCard] is double)
					{
						StaticPointer = Convert.ToDouble(FriendlyDate.DataValues[CreditCard], CultureInfo.CurrentCulture);
                        // AnimateHide converts the raw value to axis units; a NaN or infinite
                        // result becomes a gap instead of a point.
                        DeviceSdk = IsFullTrust.AnimateHide(StaticPointer);
						if (Double.IsNaN(DeviceSdk) || Double.IsInfinity(DeviceSdk))
						{
							if (Correct == null) Correct = new bool[ByPos.Length];
							Correct[ExternalModules] = true;
							FrameworkBase++;
							continue;
						}
					}
				}
				else
				{
					if (UseCategories)
					{
						switch (MissingElement.PlotEmptyCells)
						{
							case TPlotEmptyCells.Interpolated:
								continue;

							case TPlotEmptyCells.NotPlotted:
								if (Correct == null) Correct = new bool[ByPos.Length];
								Correct[ExternalModules] = true;
								FrameworkBase++;
								continue;
						}
					}
				}

				// Stack offset for this category. When StartCol is set, CommitID holds raw value
				// sums, so the summed value is transformed as a whole. Otherwise it holds pixel
				// heights, which are subtracted from this value's own pixel offset.
				double AfterToken = CommitID == null ? 0 : CommitID[CreditCard];
				double CacheResult;
				if (AfterToken != 0 && IsFullTrust.StartCol)
				{
                    CacheResult = (IsFullTrust.AccelGroup - IsFullTrust.AnimateHide(StaticPointer + AfterToken)) * KeysExpected / (IsFullTrust.AccelGroup - IsFullTrust.TextEffects);
					if (Double.IsNaN(CacheResult) || Double.IsInfinity(CacheResult))
					{
						if (Correct == null) Correct = new bool[ByPos.Length];
						Correct[ExternalModules] = true;
						FrameworkBase++;
						continue;
					}
				}
				else
				{
                    // Example with AccelGroup 100, TextEffects 0, height 200, value 30 and a
                    // 40-pixel offset from earlier series: CacheResult is 140 - 40 = 100.
                    CacheResult = (IsFullTrust.AccelGroup - DeviceSdk) * KeysExpected / (IsFullTrust.AccelGroup - IsFullTrust.TextEffects) - AfterToken;
				}

				if (ModulesFolder.Profiles)
				{
					// Under Profiles, a category value that is not a double leaves the point out
					// and consumes no slot.
					if (CornerRadius == null || CreditCard >= CornerRadius.Length || !(CornerRadius[CreditCard] is double))
					{
						continue;
					}

					double NumRatio = HasClrType.AddEntryMethod((double)CornerRadius[CreditCard], ModulesFolder.TextMiddle);
					if (HasClrType.Counter7 > 0)
					{
						// HasExplicit returns X and also rewrites ActionKind, the slot width later
						// used for the area closing points. When Counter7 is 0, the point is
						// centred horizontally instead.
						ByPos[ExternalModules].X = HasExplicit(Descendents.Left, ModulesFolder, HasClrType, CommandEnd, DetailComp, ref ActionKind, NumRatio);
					}
					else
					{
						ByPos[ExternalModules].X = (Descendents.Left + Descendents.Right) / 2;
					}
				}
				else
				{
					ByPos[ExternalModules].X = Descendents.Left + (CreditCard + DetailComp / 2.0) * ActionKind;
				}

				ByPos[ExternalModules].Y = Descendents.Top + CacheResult;

				Roles[ExternalModules] = CreditCard;

				if (LayoutProperty != null)
				{
					// A label set for this exact index wins; otherwise the entry at -1, which
					// applies to all points, is used, and a deleted label is skipped.
					TypeSearchMode SortReq = LayoutProperty[CreditCard];
					bool IsExplicitDataLabel = SortReq != null;
					if (SortReq == null) SortReq = LayoutProperty[-1];
					if (SortReq != null && !SortReq.BeforeStart.LabelOptions.Deleted)
					{
                        // LogicString is the value's height in pixels. It goes to SanitizeName
                        // inside a zero-width rectangle at the point's Y, together with whether
                        // the value is non-negative.
                        double LogicString = DeviceSdk * KeysExpected / (IsFullTrust.AccelGroup - IsFullTrust.TextEffects);
						TUIRectangle DomainMaxLength = SanitizeName(IsFullTrust.Dissoc, ref Descendents, new TUIRectangle(0, Descendents.Top + CacheResult, 0, LogicString), DeviceSdk >= 0);

						bool FirstBreak;
						FlexCel.Core.ChartLineOptions State;
						AddCheckpoint(LayoutProperty, SortReq, out FirstBreak, out State);

						// Explicit label entries are updated in place. Inherited ones get a new
						// TypeSearchMode stored under this index through IsCheckIntent, so the
						// shared -1 entry is left unchanged.
						if (IsExplicitDataLabel)
						{
                            BuildAnyQuery(SortReq, ByPos[ExternalModules], BytesSent.SourceFile, BytesSent.ErrorLabel, Descendents, MainBus, DomainMaxLength.Height, ModulesFolder.TopLeftOffset, IsFullTrust.TopLeftOffset);

							SortReq.TimeTriggers = ModulesFolder;
							SortReq.OptionPages = IsFullTrust;
							SortReq.FnDo17 = FirstBreak;
							SortReq.Storey = State;
							SortReq.SegmentChunks = ByPos[ExternalModules];
						}
						else
						{
							TypeSearchMode DcType = new TypeSearchMode(TUIRectangle.Empty, SortReq.BeforeStart, 0, FirstBreak, State);

                            BuildAnyQuery(DcType, ByPos[ExternalModules], BytesSent.SourceFile, BytesSent.ErrorLabel, Descendents, MainBus, DomainMaxLength.Height, ModulesFolder.TopLeftOffset, IsFullTrust.TopLeftOffset);
							LayoutProperty.IsCheckIntent(CreditCard, DcType);
							DcType.TimeTriggers = ModulesFolder;
							DcType.OptionPages = IsFullTrust;
							DcType.SegmentChunks = ByPos[ExternalModules];
						}
					}
				}

				if (ByPos[ExternalModules].Y < SearchRelative) SearchRelative = ByPos[ExternalModules].Y;
				if (ByPos[ExternalModules].Y > AuthenticationState) AuthenticationState = ByPos[ExternalModules].Y;
				// FrameworkBase advances only for plotted points and gaps, so skipped points leave
				// no slot behind.
				FrameworkBase++;

				// Adds this series' contribution to the stack offset in the unit the next series
				// reads it in: raw value when StartCol is set, pixels otherwise.
				if (CommitID != null)
				{
					if (IsFullTrust.StartCol)
					{
						CommitID[CreditCard] += StaticPointer; 
					}
					else
					{
                        CommitID[CreditCard] += DeviceSdk * KeysExpected / (IsFullTrust.AccelGroup - IsFullTrust.TextEffects);
					}
				}

				// OrderOption records whether any point has its own options; if so, WndProc draws
				// segment by segment instead of in one call.
				if (SendLocation(ScriptPack.ChangeColorsOnEachSeries, FriendlyDate.Options[CreditCard])) OrderOption = true;

			}

			///Be sure arrays are the right size
			if (FrameworkBase < ByPos.Length)
			{

				// Lines simply drop the unused slots at the end.
				if (!MainBus)
				{
					TPointF[] QuerySource = new TPointF[FrameworkBase];
					Array.Copy(ByPos, 0, QuerySource, 0, QuerySource.Length);
					ByPos = QuerySource;
				}
				else
				{
					// Areas keep their closing slots at fixed indices, so unused data slots up to
					// Network repeat the last filled point. With Network 5 and 3 slots filled,
					// slots 3 and 4 copy slot 2.
					for (int PortClause = FrameworkBase; PortClause < Network; PortClause++)
					{
						int PortalServices = (FrameworkBase > 0) ? FrameworkBase - 1 : 0;
						ByPos[PortClause] = ByPos[PortalServices];
					}
				}
			}

			// For non-area series Permute runs here, before the line is drawn; for areas it runs
			// after the fill.
			if (!MainBus) Permute(Descendents, ModulesFolder, IsFullTrust, BytesSent, ByPos, Correct, FriendlyDate.HorizontalErrorBars, FriendlyDate.VerticalErrorBars, Roles);

			// Index -1 requests colors for the whole series; WndProc asks again per point.
			UnaryPixelOp SeriesColors = UMINUS.SwitchChunk(ScriptPack, -1, FriendlyDate);
			using (TUIPen ScreenSizes = OnFocusItem(ScriptPack, ScriptPack.SeriesOptions, SeriesColors.MultiFactor, SeriesColors.Bufbak, SeriesColors.HasDefault, MainBus, SeriesColors.MaskErrors))
			{
				if (MainBus)
				{
					if (ScriptPack.IsStacked() && IsElevated != null)
					{
						//Recover all Y
						for (int ParseInt = Network - 1; ParseInt >= 0; ParseInt--)
						{
							// Example with Network 3: slots 3, 4 and 5 get the previous series'
							// points 2, 1 and 0. The outline runs forward along this series and
							// back along the one below it.
							ByPos[Network + Network - 1 - ParseInt].X = IsElevated[ParseInt].X;
							ByPos[Network + Network - 1 - ParseInt].Y = IsElevated[ParseInt].Y;
							if (IsElevated[ParseInt].Y < SearchRelative) SearchRelative = IsElevated[ParseInt].Y;
							if (IsElevated[ParseInt].Y > AuthenticationState) AuthenticationState = IsElevated[ParseInt].Y;
						}
					}
					else
					{
                        double AttributeSyntax = IsFullTrust.Hamiltonian;
						// Two closing points at the Y of IsFullTrust.Hamiltonian, right then left.
						// Their X matches the last and first category positions, which are half a
						// slot in when DetailComp is 1.
						ByPos[Network + 0].X = Descendents.Right - DetailComp * ActionKind / 2;
						ByPos[Network + 0].Y = Descendents.Top + (IsFullTrust.AccelGroup - AttributeSyntax) * KeysExpected / (IsFullTrust.AccelGroup - IsFullTrust.TextEffects);
						ByPos[Network + 1].X = Descendents.Left + DetailComp * ActionKind / 2;
						ByPos[Network + 1].Y = ByPos[Network + 0].Y;
						if (ByPos[Network + 0].Y < SearchRelative) SearchRelative = ByPos[Network + 0].Y;
						if (ByPos[Network + 0].Y > AuthenticationState) AuthenticationState = ByPos[Network + 0].Y;
					}
					
					// Returns this area's full outline through the ref argument, so the next
					// stacked area can close against it.
					IsElevated = ByPos;

					TUIRectangle AwaitForComplete = Descendents;
					// The brush covers the vertical span of the points when that span is
					// non-empty; otherwise it covers the whole plot area.
					if (SearchRelative < AuthenticationState) AwaitForComplete = new TUIRectangle(Descendents.Left, SearchRelative, Descendents.Width, AuthenticationState - SearchRelative);

					using (TUIBrush ThemeId = NewEnum(BytesSent.TcpPortJson, TestModel, AwaitForComplete, ScriptPack, ScriptPack.SeriesOptions, SeriesColors.MultiFactor, SeriesColors.Bufbak, SeriesColors.HasDefault, FileBlobType, SeriesColors.MaskErrors))
					{
						EscapeUnicode(BytesSent, ModulesFolder, IsFullTrust, ScreenSizes, ThemeId, ByPos, Correct);
					}
				}
				else
				{
					WndProc(FriendlyDate, BytesSent, ScriptPack, ModulesFolder, IsFullTrust, MainBus, ScreenSizes, ByPos, Correct, OrderOption, HasClrType, false);
					// Points, gap flags and axes are also handed to IndexSizes through a
					// ModelType.
					IndexSizes.ToScalarArray(new ModelType(FriendlyDate, null, ByPos, Correct, ScriptPack, ModulesFolder, IsFullTrust));
				}
			}

			if (MainBus) Permute(Descendents, ModulesFolder, IsFullTrust, BytesSent, ByPos, Correct, FriendlyDate.HorizontalErrorBars, FriendlyDate.VerticalErrorBars, Roles);

			if (LabelText != null)
			{
                // When drop bars are set, SetTitle gets the points and the Y of
                // IsFullTrust.Hamiltonian.
                SetTitle(BytesSent, ByPos, LabelText, ModulesFolder, IsFullTrust, Descendents.Top + (IsFullTrust.AccelGroup - IsFullTrust.Hamiltonian) * KeysExpected / (IsFullTrust.AccelGroup - IsFullTrust.TextEffects));

				if (AnimalProperty != null) IListContains(ByPos, AnimalProperty, Correct, LabelText);

				if (AnimalProperty != null)
				{
					// AnimalProperty keeps the slot width and its own copies of the points.
					AnimalProperty.FlagFrozen = ActionKind;
					if (Writes) AnimalProperty.AsyncWriter = (TPointF[])ByPos.Clone();
					if (FSyncTrue) AnimalProperty.StagedEvents = (TPointF[])ByPos.Clone();
					if (Correct != null && (Writes || FSyncTrue))
					{
						// Gap flags are merged with OR over the shorter of the two lengths, so a
						// slot flagged by any contributing series stays flagged.
						if (AnimalProperty.CancelOrder == null) AnimalProperty.CancelOrder = (bool[])Correct.Clone();
						else
						{
							for (int PropertyExpressions = 0; PropertyExpressions < Math.Min(AnimalProperty.CancelOrder.Length, Correct.Length); PropertyExpressions++)
							{
								if (Correct[PropertyExpressions]) AnimalProperty.CancelOrder[PropertyExpressions] = true;
							}
						}
					}
				}
			}
		}
		///<summary>
		///Get settings for data point leader lines
		///</summary>
		private static void AddCheckpoint(StoreRequest DateTimeLocal, TypeSearchMode BreakBefore, out bool ContentToShow, out FlexCel.Core.ChartLineOptions OptionValues)
		{
			// Defaults mean no leader line and no line style.
			ContentToShow = false;
			OptionValues = null;

			if (!CreateBinding(BreakBefore.BeforeStart.LabelOptions.Position)) return; //Only custom position has leader line

			TypeSearchMode Code = DateTimeLocal[-1];  //Not using inherited.

			if (Code != null && Code.BeforeStart != null)
			{
				ContentToShow = Code.BeforeStart.LeaderLines;
				OptionValues = Code.BeforeStart.LeaderLineStyle;
			}
		}
        /// <summary>
        /// Example: with Counter7 10, an offset of 1 and width 110, the unit is 10 and ActionKind
        /// becomes 10. A value 3 above HourOfDay lands at CheckpointData + 3.5 * 10 =
        /// CheckpointData + 35.
        /// </summary>
        private static double HasExplicit(double CheckpointData, BundleObject DbBinaryType, ImportsClause HasClrType, double FormattedPhone, int Confidence, ref double MyName, double IsTryCast)
        {
            double EventPosition = Confidence * ImportsClause.CreateMany(DbBinaryType.TextMiddle);
            double DomainLabel = FormattedPhone / (HasClrType.Counter7 + EventPosition);
            MyName = DomainLabel * EventPosition;
            return CheckpointData + (IsTryCast - HasClrType.HourOfDay + EventPosition / 2) * DomainLabel;
        }
        /// <summary>
        /// Returns 1 by default and 0 only when DwMinor is set and WriteInt32 is false. WriteInt32
        /// forces 1 through Unauthorized; otherwise it follows ValueAxisBetweenCategories.
        /// </summary>
        private static int WriteUInt64(BundleObject ColonToken)
        {
            bool PostLiteral = false;
            if (ColonToken.DwMinor != null && !WriteInt32(ColonToken)) PostLiteral = true;
            return PostLiteral ? 0 : 1;
        }
        private static bool WriteInt32(BundleObject TitlebarHeight)
        {
            if (Unauthorized(TitlebarHeight)) return true;

            return TitlebarHeight.DwMinor.ValueAxisBetweenCategories;
        }
        /// <summary>
        /// True only when CurrentSize is false, DwMinor is present with MultiLevelLabels on, and
        /// PerTrial has more than one entry in its second dimension.
        /// </summary>
        private static bool Unauthorized(BundleObject KeysAsRegexs)
        {
            if (KeysAsRegexs.CurrentSize) return false;
            if (KeysAsRegexs.DwMinor == null) return false;
            if (!KeysAsRegexs.DwMinor.MultiLevelLabels) return false;
            if (KeysAsRegexs.PerTrial == null || KeysAsRegexs.PerTrial.GetLength(1) <= 1) return false;
            return true;
        }
        ///<summary>
		///Draws CorEval2 to an open path.
		///</summary>
		private static void EscapeUnicode(OpenIdHelper ContextType, BundleObject ServiceBus, BundleObject RealObject, TUIPen Tagline, TUIBrush WatermarkColor, TPointF[] CorEval2, bool[] HasRows)
		{
			// Without gap flags, the whole array is filled as one polygon.
			if (HasRows == null) 
			{
				ContextType.Grouping2(ServiceBus, RealObject, Tagline, WatermarkColor, CorEval2);
				return;
			}

			// Each run of consecutive unflagged points is filled separately; a point with a gap on
			// either side produces nothing alone. With flags F, F, T, F, F, F the runs are 0..1
			// and 3..5.
			int Emp = 0;
			while (Emp < CorEval2.Length - 1)
			{
				int Counter = Emp + 1;

				if (HasRows[Emp] || HasRows[Counter])
				{
					Emp++;
					continue;
				}

				while (Counter < CorEval2.Length && !HasRows[Counter]) Counter++; //Build a segment with nothing to skip, and plot it at once.

				if (Counter > Emp)
				{
					TPointF[] ToExpression = ShouldFlatten(CorEval2, Emp, Counter - 1);
					ContextType.Grouping2(ServiceBus, RealObject, Tagline, WatermarkColor, ToExpression);
				}

				Emp = Counter;
			}
		}
        /// <summary>
        /// Builds a closed polygon for Traits[CopiedFiles..CastTypeToken]. A run reaching the last
        /// slot already holds the closing points, so after LoadChunk their X values are reset to
        /// Traits[CastTypeToken - 2].X and the run's first X.
        /// </summary>
        private static TPointF[] ShouldFlatten(TPointF[] Traits, int CopiedFiles, int CastTypeToken)
        {
            TPointF[] Tricode;
            if (CastTypeToken == unchecked(Traits.Length - 1))
            {
                Tricode = LoadChunk(Traits, CopiedFiles, CastTypeToken);
                checked
                {
                    if (CastTypeToken - 2 >= 0)
                    {
                        Tricode[Tricode.Length - 2].X = Traits[CastTypeToken - 2].X;
                        Tricode[Tricode.Length - 1].X = Traits[CopiedFiles].X;
                    }
                }
                return Tricode;
            }

            // Other runs get two new closing points that use the Y of the array's last two slots.
            // Run 1..2 gives p1, p2, (p2.X, Y of slot Length-2), (p1.X, Y of slot Length-1).
            Tricode = new TPointF[CastTypeToken - CopiedFiles + 1 + 2]; //closing points
            Array.Copy(Traits, CopiedFiles, Tricode, 0, CastTypeToken - CopiedFiles + 1);
            if (Tricode.Length > 2)
            {
                checked
                {
                    Tricode[Tricode.Length - 2] = new TPointF(Tricode[Tricode.Length - 3].X, Traits[Traits.Length - 2].Y);
                    Tricode[Tricode.Length - 1] = new TPointF(Tricode[0].X, Traits[Traits.Length - 1].Y); //Line needs to be closed at point 0 and not at points[count-1], or the closing point will never get anti-aliasing.
                }
            }
            return Tricode;
        }
		/// <summary>
		/// Draws a line through ErrorPrinter with GetFormValue. TailValue is false when the series
		/// options turn on smoothed lines; ImageSource true skips that lookup and keeps it true.
		/// </summary>
		private void WndProc(ChartSeries ConditionType, OpenIdHelper WMajority, TChartOptions ActiveElements, BundleObject Website, BundleObject Hidden, bool RootPath, TUIPen RBraceToken, TPointF[] ErrorPrinter, bool[] Attendees, bool StartKey, ImportsClause MimeType, bool ImageSource)
		{

			bool TailValue = true;
			if (!ImageSource) 
			{
				ChartSeriesOptions TagUrl = FillProperty(ActiveElements.SeriesOptions, ConditionType.Options, ConditionType.SeriesNumber);
				TailValue = TagUrl == null || TagUrl.MiscOptions == null || !TagUrl.MiscOptions.SmoothedLines;

			}

			// With no per-point formats and no gaps, the whole line is a single call; otherwise
			// each pair of neighbours is drawn separately, skipping pairs that touch a gap.
			if (!StartKey && Attendees == null) 
			{
				GetFormValue(WMajority, RBraceToken, ErrorPrinter, Attendees, 0, ErrorPrinter.Length - 1, Hidden, Website, TailValue);
				return;
			}

			int Emp = 0;
			while (Emp < unchecked(ErrorPrinter.Length - 1)) 
			{
				int Counter = Emp + 1;
				if (Attendees != null)
				{
					if (Attendees[Emp] || Attendees[Counter])
					{
						Emp++;
						continue;
					}
				}

				UnaryPixelOp BufferGroup = UMINUS.SwitchChunk(ActiveElements, Emp + 1, ConditionType);
				TUIPen OutputLog = RBraceToken;
				// A segment takes the format of its end point Emp + 1. Only a pen created here is
				// disposed in finally; RBraceToken stays owned by the caller.
				if (SendLocation(ActiveElements.ChangeColorsOnEachSeries, ConditionType.Options[Emp + 1]))
				{
					OutputLog = OnFocusItem(ActiveElements, ActiveElements.SeriesOptions, BufferGroup.MultiFactor, BufferGroup.Bufbak, BufferGroup.HasDefault, RootPath, BufferGroup.MaskErrors);
				}

				try
				{
					GetFormValue(WMajority, OutputLog, ErrorPrinter, Attendees, Emp, Counter, Hidden, Website, TailValue);
				}
				finally
				{
					if (OutputLog != null && OutputLog != RBraceToken) OutputLog.Dispose();
				}
				Emp = Counter;
			}

		}

		///<summary>
		///Draws the data points of an xy graph.
		///</summary>
		private void SetDropDups(ExcelChart Capacity, ChartSeries IsWildcard, ChartBubbleSeries SearchMode, OpenIdHelper IndexCounters, TUIRectangle SomeList, TScatterChartOptions ExpirationTime, BundleObject RelativePath, BundleObject EndColumn, StoreRequest IfToken, FakeFile IfMatch)
		{
			// Nothing is drawn without values and categories, or when either axis has SystemLogger
			// not above Encoders.
			if (IsWildcard == null || IsWildcard.DataValues == null || IsWildcard.CategoriesValues == null) return;
            if (EndColumn.SystemLogger <= EndColumn.Encoders) return;
            if (RelativePath.SystemLogger <= RelativePath.Encoders) return;

			double UrlValue = SomeList.Width;
			double HtmlParse = SomeList.Height;
			double ApplicationTitle = SomeList.Top;
			double KeysService = SomeList.Left;

			UnaryPixelOp SeriesColors = UMINUS.SwitchChunk(ExpirationTime, -1, IsWildcard);
			using (TUIPen ScreenSizes = OnFocusItem(ExpirationTime, ExpirationTime.SeriesOptions, SeriesColors.MultiFactor, SeriesColors.Bufbak, SeriesColors.HasDefault, false, SeriesColors.MaskErrors))
			{
				TPointF[] ByPos = new TPointF[Base64Encode(IsWildcard, true)];
				int[] Roles = new int[ByPos.Length];
				for (int RowIn = 0; RowIn < Roles.Length; RowIn++)
				{
					Roles[RowIn] = -1;
				}
				bool OrderOption = false;
				int FrameworkBase = 0;
				bool[] Correct = null;
				for (int CreditCard = 0; CreditCard < ByPos.Length; CreditCard++)
				{
					// In scatter charts a #N/A Y value drops the point with no gap; only a missing
					// X or Y goes through PlotEmptyCells.
					if (!SetMaxDistance(IsWildcard.DataValues[CreditCard]))
					{
						if (IsWildcard.DataValues[CreditCard] == null || IsWildcard.CategoriesValues[CreditCard] == null)
						{
							switch (Capacity.PlotEmptyCells)
							{
								case TPlotEmptyCells.Interpolated:
									continue;

								case TPlotEmptyCells.NotPlotted:
									if (Correct == null) Correct = new bool[ByPos.Length];
									Correct[FrameworkBase] = true;
									FrameworkBase++;
									continue;
							}
						}

						double DbAux = 0;
						// X is the category value in X-axis units; a true boolean counts as 1, and
						// any other object as 0.
						if (IsWildcard.CategoriesValues[CreditCard] is double)
						{
							DbAux = Convert.ToDouble(IsWildcard.CategoriesValues[CreditCard], CultureInfo.CurrentCulture);
							DbAux = RelativePath.AnimateHide(DbAux);

							if (Double.IsNaN(DbAux) || Double.IsInfinity(DbAux))
							{
								if (Correct == null) Correct = new bool[ByPos.Length];
								Correct[FrameworkBase] = true;
								FrameworkBase++;
								continue;
							}
						}
						else if ((IsWildcard.CategoriesValues[CreditCard] is Boolean) && (bool)IsWildcard.CategoriesValues[CreditCard]) DbAux = 1;

						double TemporalType = 0;
						if (IsWildcard.DataValues[CreditCard] is double)
						{
							TemporalType = Convert.ToDouble(IsWildcard.DataValues[CreditCard], CultureInfo.CurrentCulture);
							TemporalType = EndColumn.AnimateHide(TemporalType);

							if (Double.IsNaN(TemporalType) || Double.IsInfinity(TemporalType))
							{
								if (Correct == null) Correct = new bool[ByPos.Length];
								Correct[FrameworkBase] = true;
								FrameworkBase++;
								continue;
							}
						}

						// Both axes map linearly. With X-axis TextEffects 0, AccelGroup 10 and
						// width 200, x = 2.5 lands at Left + 50; Y is inverted as in ForceSpace,
						// so AccelGroup sits at the top.
						ByPos[FrameworkBase].X = KeysService + (DbAux - RelativePath.TextEffects) * UrlValue / (RelativePath.AccelGroup - RelativePath.TextEffects);
						ByPos[FrameworkBase].Y = ApplicationTitle + (EndColumn.AccelGroup - TemporalType) * HtmlParse / (EndColumn.AccelGroup - EndColumn.TextEffects);

						Roles[FrameworkBase] = CreditCard;

						if (IfToken != null)
						{
							TypeSearchMode DcType = IfToken[CreditCard];
							bool IsExplicitDataLabel = DcType != null;
							if (DcType == null) DcType = IfToken[-1]; //Search for the "All data points" label

							if (DcType != null && !DcType.BeforeStart.LabelOptions.Deleted)
							{
								bool FirstBreak;
								FlexCel.Core.ChartLineOptions State;
								AddCheckpoint(IfToken, DcType, out FirstBreak, out State);

								if (IsExplicitDataLabel)
								{
									BuildAnyQuery(DcType, ByPos[FrameworkBase], IndexCounters.SourceFile, IndexCounters.ErrorLabel, SomeList, false, 0, RelativePath.TopLeftOffset, EndColumn.TopLeftOffset);

									DcType.TimeTriggers = RelativePath;
									DcType.OptionPages = EndColumn;
									DcType.FnDo17 = FirstBreak;
									DcType.Storey = State;
									DcType.SegmentChunks = ByPos[FrameworkBase];
								}
								else
								{
									// Inherited labels get their own TypeSearchMode, stored under
									// this index, so the -1 entry stays unchanged.
									TypeSearchMode MovementStyle = new TypeSearchMode(TUIRectangle.Empty, DcType.BeforeStart, 0, FirstBreak, State);

									MovementStyle.TimeTriggers = RelativePath;
									MovementStyle.OptionPages = EndColumn;
									BuildAnyQuery(MovementStyle, ByPos[FrameworkBase], IndexCounters.SourceFile, IndexCounters.ErrorLabel, SomeList, false, 0, RelativePath.TopLeftOffset, EndColumn.TopLeftOffset);
									IfToken.IsCheckIntent(CreditCard, MovementStyle);
									MovementStyle.SegmentChunks = ByPos[FrameworkBase];
								}
							}
						}

						FrameworkBase++;

						if (SendLocation(ExpirationTime.ChangeColorsOnEachSeries, IsWildcard.Options[CreditCard]))
						{
							OrderOption = true;
						}
					}
				}

				///Be sure arrays are the right size
				if (FrameworkBase < ByPos.Length)
				{
					// Drops the slots left unused by skipped points.
					TPointF[] QuerySource = new TPointF[FrameworkBase];
					Array.Copy(ByPos, 0, QuerySource, 0, QuerySource.Length);
					ByPos = QuerySource;
				}

				Permute(SomeList, RelativePath, EndColumn, IndexCounters, ByPos, Correct, IsWildcard.HorizontalErrorBars, IsWildcard.VerticalErrorBars, Roles);

				// Bubble series get no connecting line, but their points still reach IfMatch
				// together with the bubble data in SearchMode.
				if (ExpirationTime.ChartType != TChartType.Bubble) WndProc(IsWildcard, IndexCounters, ExpirationTime, RelativePath, EndColumn, false, ScreenSizes, ByPos, Correct, OrderOption, new ImportsClause(null), false);
				IfMatch.ToScalarArray(new ModelType(IsWildcard, SearchMode, ByPos, Correct, ExpirationTime, RelativePath, EndColumn));
			}
		}
        /// <summary>
        /// True only for the #N/A error value; other errors and non-error values give false.
        /// </summary>
        private static bool SetMaxDistance(object IsGroupJoin)
        {
            TFlxFormulaErrorValue ParsedFilter;
            return FlxUtils.IsValType(IsGroupJoin, out ParsedFilter) && ParsedFilter == TFlxFormulaErrorValue.ErrNA;
        }
		/// <summary>
		/// Joins the point lists that CommandHelper.ScalePoint returns for (Conference,
		/// DeclaredKeys) and, if either is non-zero, for (WebSiteName, TryToken), padding the joins
		/// with repeated points. With no second list and four points d0..d3, the result is c, c,
		/// d0, d0, d1, d2, d3, d3, c, c, where c is (ProgressSpeed, TokenIssuer).
		/// </summary>
		internal static TPointF[] TrackTraceEx(double ProgressSpeed, double TokenIssuer, double Conference, double DeclaredKeys, double WebSiteName, double TryToken, double ResourceName, double FormName)
		{
			TPointF[] Dc = CommandHelper.ScalePoint(ProgressSpeed, TokenIssuer, Conference, DeclaredKeys, 0, ResourceName, FormName);
			if (WebSiteName == 0 && TryToken == 0)
			{
				TPointF[] WebCategory = new TPointF[Dc.Length + 6];
				Array.Copy(Dc, 0, WebCategory, 3, Dc.Length);
				WebCategory[0] = new TPointF(ProgressSpeed, TokenIssuer); 
				WebCategory[1] = WebCategory[0];
				WebCategory[2] = WebCategory[3];
				int ResponseToken = WebCategory.Length - 3;
				WebCategory[ResponseToken] = WebCategory[ResponseToken - 1];
				WebCategory[ResponseToken+1] = WebCategory[0];
				WebCategory[ResponseToken+2] = WebCategory[0];
				return WebCategory;
			}

			TPointF[] Controllers = CommandHelper.ScalePoint(ProgressSpeed, TokenIssuer, WebSiteName, TryToken, 0, ResourceName, FormName);
			// With four outer points and three inner points c0..c2, the 12 slots become c0, c0,
			// d0, d0, d1, d2, d3, d3, c2, c2, c1, c0.
			TPointF[] Invocation = new TPointF[Dc.Length + Controllers.Length + 5];

			Array.Copy(Dc, 0, Invocation, 3, Dc.Length);
			for (int CommandKey = 0; CommandKey < Controllers.Length; CommandKey++) Invocation[Invocation.Length - 1 - CommandKey] = Controllers[CommandKey]; //must reverse so it will not look like a double line.
			Invocation[0] = Controllers[0];
			Invocation[1] = Invocation[0];
			Invocation[2] = Invocation[3];
			int StringParam = 3 + Dc.Length;
			Invocation[StringParam] = Invocation[StringParam - 1];
			checked
			{
				Invocation[StringParam + 1] = Invocation[StringParam + 2];
			}
			return Invocation;
		}
        /// <summary>
        /// Magnitude of a numeric point; non-double values count as 0.
        /// </summary>
        private static double Initializer(ChartSeries Signum, int WriteState)
        {
            double StreamDiff = 0;
            if (Signum.DataValues[WriteState] is double)
            {
                StreamDiff = Convert.ToDouble(Signum.DataValues[WriteState], CultureInfo.CurrentCulture);
                if (StreamDiff < 0) StreamDiff = -StreamDiff;
            }
            return StreamDiff;
        }
        /// <summary>
        /// For a doughnut, series MINUTE of Numerator gets a ring from SkillIds out to an outer
        /// value on a 0..100 scale, and SkillIds carries that outer value to the next series. With
        /// a hole of 50 and 2 series, series 0 spans 50..75 and series 1 spans 75..100 and is
        /// flagged as last.
        /// </summary>
        private void EnsureBuffers(ChartSeries Sharded, int MINUTE, int Numerator, ExcelChart Cronexpression, OpenIdHelper CityType, FlexCel.Core.Provenance Political, TUIRectangle ParentSpaceId, TPieChartOptions AcceptUrl, ref double SkillIds, StoreRequest RunningVersion)
		{
			if (Sharded == null || Sharded.DataValues == null) return;

			if (AcceptUrl.IsDoughnut)
			{
				double IncompleteField = AcceptUrl.DoughnutRadius;
				if (MINUTE == 0) SkillIds = IncompleteField;
				double ProjectName = IncompleteField + (MINUTE + 1) / (double)Numerator * (100 - IncompleteField);
				SubscribeCore(Sharded, Cronexpression, CityType, ParentSpaceId, AcceptUrl, SkillIds, ProjectName, MINUTE == Numerator - 1, RunningVersion);
				SkillIds = ProjectName;
			}
			else
			{
				// A pie draws only series 0, from 0 to 100; later series return at once.
				if (MINUTE > 0) return;
				SubscribeCore(Sharded, Cronexpression, CityType, ParentSpaceId, AcceptUrl, 0, 100, true, RunningVersion);
			}
		}
		/// <summary>
		/// Starts from the given point and, when pie options exist, moves it SliceDistance percent
		/// of LockToken along angle HResult in radians. With SliceDistance 20 and LockToken 50 the
		/// shift is 10 units.
		/// </summary>
		private static void GetAge(double SkipLockedRows, double ArgExpr, ChartSeriesOptions CommandRunner, double HResult, double LockToken, out double NewMember, out double RemotePath)
		{
			NewMember = SkipLockedRows;
			RemotePath = ArgExpr;

			if (CommandRunner == null || CommandRunner.PieOptions == null) return;

			double LockedBy = CommandRunner.PieOptions.SliceDistance * LockToken / 100;

			NewMember += LockedBy * Math.Cos(HResult);
			RemotePath += LockedBy * Math.Sin(HResult);
		}
	}
}
