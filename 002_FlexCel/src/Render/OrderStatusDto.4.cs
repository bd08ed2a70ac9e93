/*
 * Lays out and draws chart axis gridlines and axis labels as part of a larger partial class.
 * Gridlines flow from OnSizeMotion through VeryMagic1 and PageRight, which step along the axis
 * using the end, direction, step and start from SetWriteRoles and the next position from
 * OnMouseClick, then hand each position to TestFindType to draw a straight line, a spoke set or a
 * polygon. Labels flow from GetXmlContents through TryMoveFocus, WithinCircle and SetAutoIncPK,
 * which reuse the same stepping and measure label text with ShiftTest and its helpers. Both
 * stepping loops stop after InlineMethod steps, and a sorted value list shared by the gridline
 * passes lets a later pass skip values an earlier pass already recorded.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using FlexCel.Core;

namespace FlexCel.Render
{
	#pragma warning disable 1574,1584,1581,1580, 541
	#pragma warning disable 618 //Because we access some obsolete members to print backwards compatible files.
	
	/// <summary>
	/// Draws chart axes: gridlines, tick marks and labels.
	/// </summary>
	/// <exclude/>
	internal partial class OrderStatusDto : MvxApplication
	{
		/// <summary>
		/// Runs the gridline passes for Flatten, then for Enumerable, each only when its
		/// NoAttributes flag is set, giving each axis a fresh empty value list and the other axis
		/// as its partner.
		/// </summary>
		private void OnSizeMotion(OpenIdHelper DataSize, BundleObject Enumerable, BundleObject Flatten)
		{
			if(Flatten.NoAttributes)
			{
				List<double> Memo = new List<double>();
				VeryMagic1(DataSize, Flatten, Enumerable, Flatten.Frozen, Memo, TestModel.OptionsDates1904);
			}

			if(Enumerable.NoAttributes)
			{
				List<double> Memo = new List<double>();
				VeryMagic1(DataSize, Enumerable, Flatten, Enumerable.Frozen, Memo, TestModel.OptionsDates1904);
			}
		}

		/// <summary>
		/// Outlines the MovableRange rectangle with a pen built from the plot area's frame options,
		/// and does nothing without a plot area.
		/// </summary>
		private void OpenNextPage(OpenIdHelper TileHeight, TChartPlotArea RemoteTrim)
		{
			if (RemoteTrim == null) return;
			// The pen is created per call and disposed by the using block once the rectangle is
			// drawn.
			using (TUIPen Border = DrawRectangle(RemoteTrim.ChartFrameOptions, Colors.Black, LeafCmplx32.AccountType))
			{
				TileHeight.TcpPortJson.DrawRectangle(Border, TileHeight.MovableRange.Left, TileHeight.MovableRange.Top, TileHeight.MovableRange.Width, TileHeight.MovableRange.Height);
			}
		}


		/// <summary>
		/// Draws one axis's gridlines in three passes that share InvalidDSig, a sorted list of
		/// values already used. The first major pass draws nothing (ReadTimeout false) and only
		/// records major values; the minor pass then skips any recorded value unless the axis has
		/// StartCol set, so a minor line is not drawn over a major one; the last pass clears the
		/// list and draws the majors. Reordering the passes would let minors overdraw majors.
		/// </summary>
		private void VeryMagic1(OpenIdHelper LogOnMode, BundleObject Endpoints, BundleObject RequestCodec, double ParentAssembly, List<double> InvalidDSig, bool DbProvider)
		{
			if (!Endpoints.NoAttributes) return;
			// An axis with both CurrentSize and Display set gets no gridlines at all.
			if (Endpoints.CurrentSize && Endpoints.Display) return;

			if (Endpoints.Canonicalizer != null && Endpoints.Canonicalizer.MajorGridLines != null)
			{
				using (TUIPen GridLinePen = IsAccessibleAs(Endpoints.Canonicalizer))
				{
					if (GridLinePen != null)
						PageRight(LogOnMode, GridLinePen, LogOnMode.MovableRange, LogOnMode.MovableRange, Endpoints, RequestCodec, Endpoints.Serializers, ParentAssembly, InvalidDSig, DbProvider, Endpoints.Newtable, false, false, ServiceEvent.ConfirmCreate);
				}
			}

			if (Endpoints.Canonicalizer != null && Endpoints.Canonicalizer.MinorGridLines != null)
			{
				using (TUIPen GridLinePen = TestPullTwice(Endpoints.Canonicalizer))
				{
					// The minor pass uses its own interval RecoveryAction and unit GetStorage, and
					// draws (ReadTimeout true).
					if (GridLinePen != null)
						PageRight(LogOnMode, GridLinePen, LogOnMode.MovableRange, LogOnMode.MovableRange, Endpoints, RequestCodec, Endpoints.RecoveryAction, ParentAssembly, InvalidDSig, DbProvider, Endpoints.GetStorage, true, true, ServiceEvent.ConfirmCreate);
				}
			}

			if (Endpoints.Canonicalizer != null && Endpoints.Canonicalizer.MajorGridLines != null)
			{
				using (TUIPen GridLinePen = IsAccessibleAs(Endpoints.Canonicalizer))
				{
					if (GridLinePen != null)
					{
						//Clear the date list, as it might only be valid for major gridlines but not minor gridlines.
						InvalidDSig.Clear();
						PageRight(LogOnMode, GridLinePen, LogOnMode.MovableRange, LogOnMode.MovableRange, Endpoints, RequestCodec, Endpoints.Serializers, ParentAssembly, InvalidDSig, DbProvider, Endpoints.Newtable, true, false, ServiceEvent.ConfirmCreate);
					}
				}
			}
		}
		private static void PageRight(OpenIdHelper Telescope, TUIPen LockType, TUIRectangle Converted, TUIRectangle LowerBound, BundleObject Information, BundleObject Success, double BindingMode, double AppContainer, List<double> DateTime3, bool Unlucky, TDateUnits InsertMode, bool ReadTimeout, bool Successor, ServiceEvent LastContact)
		{
			if (BindingMode <= 0) return; //infinite loop.

			double SplitConnstr1; int n; double WillStructure, Slug1;
			// For a vertical axis SetWriteRoles negates both the end and the direction n, so the
			// single test Crs * n <= end works in both directions.
			SetWriteRoles(LowerBound, Information, BindingMode, Successor, AppContainer, out SplitConnstr1, out n, out WillStructure, out Slug1);
			// A zero, non-finite or wrongly signed step would leave the position stuck or moving
			// away from the end, so nothing is drawn.
			if (double.IsNaN(WillStructure) || double.IsInfinity(WillStructure) || WillStructure == 0 || Math.Sign(WillStructure) != Math.Sign(n)) return;

			double Crs = Slug1; int Colors = 0;
			// ModifierMask is added to the end bound before the comparison.
			while (Crs * n <= SplitConnstr1 + ModifierMask)
			{
				double Major = Colors * BindingMode;
				// Major is the axis value of line number Colors: index times interval, or, when
				// Profiles is set, the value NumberTest returns for Encoders, the unit and index
				// times interval.
				if (Information.Profiles) Major = ImportsClause.NumberTest(Information.Encoders, InsertMode, (int)BindingMode * Colors, Unlucky);

				// DateTime3 stays sorted, so BinarySearch returns the index of a present value or
				// the complement of its insertion point; for [0, 10] and 5 it returns -2, and
				// ~(-2) = 1 inserts to give [0, 5, 10].
				int tg = DateTime3.BinarySearch(Major);
				// For a minor pass on a StartCol axis the list is neither checked nor updated.
				if (Successor && Information.StartCol)
				{
					if (ReadTimeout) TestFindType(Telescope, LockType, Converted, LowerBound, Crs, Information, Success, LastContact);
				}
				else 
				{
					// Only a value not yet recorded is drawn, and it is recorded so later passes
					// skip it; with ReadTimeout false this only records it.
					if (tg < 0)
					{
						DateTime3.Insert(~tg, Major);
						if (ReadTimeout) TestFindType(Telescope, LockType, Converted, LowerBound, Crs, Information, Success, LastContact);
					}
				}

				Colors++;
				// InlineMethod caps the number of lines even when the step is tiny.
				if (Colors > InlineMethod) break;
				// Colors is already the next index here, so OnMouseClick returns the position of
				// the following line.
				Crs = OnMouseClick(ref LowerBound, Information, BindingMode, AppContainer, Unlucky, n, WillStructure, Slug1, Colors, InsertMode, Successor);
			}
		}

		/// <summary>
		/// Returns the position of line number Numeric along the axis, starting at SpacePaths, in
		/// one of three ways. With Profiles and a non-empty range it maps the value from NumberTest
		/// linearly onto the axis length minus 2 * InLock: for Encoders 0, SystemLogger 100, value
		/// 25, width 200 and InLock 10 it gives SpacePaths + IsDisabled * 45. Otherwise it uses a
		/// grouped pattern when StartCol and IncludeGym are set, or plain SpacePaths +
		/// GlobalSettings * Numeric.
		/// </summary>
		private static double OnMouseClick(ref TUIRectangle ExprClassName, BundleObject OrderVersion, double CommandNames, double InLock, bool Mobile, int IsDisabled, double GlobalSettings, double SpacePaths, int Numeric, TDateUnits Religion, bool IncludeGym)
		{
			if (OrderVersion.Profiles && OrderVersion.SystemLogger > OrderVersion.Encoders)
			{
				double Num = ImportsClause.NumberTest(OrderVersion.Encoders, Religion, ((int)CommandNames) * Numeric, Mobile);
				double Width = OrderVersion.Dissoc ? ExprClassName.Width : ExprClassName.Height;
				Width -= 2 * InLock;
				return SpacePaths + IsDisabled * (Width * (Num - OrderVersion.Encoders) / (OrderVersion.SystemLogger - OrderVersion.Encoders));
			} 
			else if (OrderVersion.StartCol && IncludeGym)
			{
				//Calculates the position of every minor log only.
				double AInterval = OrderVersion.EndRegexType;
					
				double LInterval  = OrderVersion.GetBlendOp(Math.Truncate(OrderVersion.AnimateHide(AInterval)));
				double BlockWidth = OrderVersion.BuildAccess - 1;
				// Indices fall into groups of BlockWidth: with BuildAccess 10, Numeric 1 to 9 give
				// Block 1 to 9 and MagItems 0, and Numeric 10 starts the next group with Block 1
				// and MagItems 1.
				double Block = 1 + ((Numeric - 1) % BlockWidth);
				double MagItems  = Math.Truncate((double)(Numeric - 1) / BlockWidth);
					
				double MoveLr = OrderVersion.AnimateHide((BlockWidth + 1) * OrderVersion.EndRegexType / LInterval);
				// Each completed group adds MoveLr and the place inside the group adds its own
				// AnimateHide term, all scaled by the step GlobalSettings.
				return SpacePaths + GlobalSettings * ((MagItems * MoveLr) + OrderVersion.AnimateHide(Block * OrderVersion.EndRegexType / LInterval));
			} 
			else 
			{
				return SpacePaths + GlobalSettings * Numeric;
			}
		}

		/// <summary>
		/// Derives the stepping values shared by gridlines and labels: end (IsSane), direction
		/// (DisposingField), step (ArrowToken) and start (ChildPopup). When Dissoc is set the axis
		/// runs left to right across the width; otherwise it runs bottom to top, with the end
		/// stored as -Top and direction -1.
		/// </summary>
		internal static void SetWriteRoles(TUIRectangle TypeCharacter, BundleObject LocationsBag, double ToPath, bool TheBool1, double DaysExcluded, out double IsSane, out int DisposingField, out double ArrowToken, out double ChildPopup)
		{
			double Size = LocationsBag.Dissoc ? TypeCharacter.Width : TypeCharacter.Height;
			IsSane = LocationsBag.Dissoc ? TypeCharacter.Right : -TypeCharacter.Top;
			DisposingField = LocationsBag.Dissoc ? 1 : -1;
			ChildPopup = LocationsBag.Dissoc ? TypeCharacter.Left : TypeCharacter.Bottom;
			
			// An axis whose AccelGroup equals TextEffects has no span, so the start moves to the
			// middle and the step becomes twice the length; with Left 0 and Width 100 the start is
			// 50 and the step 200, and in plain stepping the next position 250 is past Right, so
			// only one line fits.
			if (LocationsBag.AccelGroup == LocationsBag.TextEffects)
			{
				ArrowToken  = DisposingField * Size / 2;
				ChildPopup += ArrowToken;
				ArrowToken *= 4;
				return;
			} 
			else if (LocationsBag.AccelGroup < LocationsBag.TextEffects || ToPath == 0)
			{
				// A zero step makes every caller return without drawing, which covers reversed
				// ranges and a zero interval.
				ArrowToken = 0;
				return;
			}
			
			double interval = LocationsBag.AccelGroup - LocationsBag.TextEffects;
			
			// With TheBool1 and StartCol the step is one unit of the span, ignoring ToPath.
			if (TheBool1 && LocationsBag.StartCol)
			{
				ArrowToken = DisposingField * (Size - 2 * DaysExcluded) / interval;
				return; 
			}

			// Example: Size 200, DaysExcluded 0, span 100 and ToPath 10 give a step of 20, so ten
			// intervals fit.
			ArrowToken = DisposingField * ToPath * (Size - 2 * DaysExcluded) / interval;
			
			//This is to prevent an infinite (or very big) number of minor logs to be drawn. If we have dissapearing minor logs this should happen, so we are effectively protecting against that problem.
			double s = Size * DisposingField;
			// Multiplying both sides by the direction keeps the test valid for negative steps; a
			// smaller step is raised to Size/10000 in magnitude, so about 10000 steps at most
			// cover the axis.
			if (ArrowToken * DisposingField < s / 10000 * DisposingField) ArrowToken = s / 10000;
		}




		/// <summary>
		/// Draws one gridline at position NotAvailable, choosing its shape from Dissoc, CurrentSize
		/// and SeatInfo: a full-height vertical or full-width horizontal line for a plain axis; for
		/// a CurrentSize axis, spokes with Pipelines, or a closed polygon with ConfirmCreate when
		/// Dissoc is not set. A CurrentSize axis with any other SeatInfo draws nothing.
		/// </summary>
		private static void TestFindType(OpenIdHelper ShowNext, TUIPen ExcludedDates, TUIRectangle Downloadurl, TUIRectangle EndpointFilter, double NotAvailable, BundleObject CanShutdown, BundleObject FieldHandle, ServiceEvent SeatInfo)
		{
			if (CanShutdown.Dissoc)
			{
				if (CanShutdown.CurrentSize)
				{
					if (SeatInfo == ServiceEvent.Pipelines)
					{
						// The spoke count is this axis's inclusive range, so Encoders 1 and
						// SystemLogger 6 give 6 spokes.
						int n = (int)CanShutdown.SystemLogger - (int)CanShutdown.Encoders + 1;
						CreateHasher(ShowNext, ExcludedDates, EndpointFilter, n);
					}
				}
				else
				{
					ShowNext.ApplyRules(CanShutdown, FieldHandle, ExcludedDates, NotAvailable, EndpointFilter.Top, NotAvailable, EndpointFilter.Bottom);
				}
			}
			else
			{
				if (CanShutdown.CurrentSize)
				{
					if (SeatInfo == ServiceEvent.Pipelines)
					{
						// Here the count comes from the other axis, FieldHandle, not from this
						// one.
						int n = (int)FieldHandle.SystemLogger - (int)FieldHandle.Encoders + 1;
						IntersectPoint(ShowNext, n, CanShutdown.TopLeftOffset, ExcludedDates, Downloadurl, EndpointFilter, NotAvailable);
					}
					else if (SeatInfo == ServiceEvent.ConfirmCreate)
					{
						int n = (int)FieldHandle.SystemLogger - (int)FieldHandle.Encoders + 1;
						SetScriptState(ShowNext, n, CanShutdown.TopLeftOffset, ExcludedDates, EndpointFilter, NotAvailable);
					}
				}
				else
				{
					ShowNext.ApplyRules(CanShutdown, FieldHandle, ExcludedDates, EndpointFilter.Left, NotAvailable, EndpointFilter.Right, NotAvailable);
				}
			}
		}

		/// <summary>
		/// Draws StringB lines from the rectangle's centre, one per equal angle step, each ending
		/// at the point GetParents returns for the centre, the angle's sine and cosine and the
		/// top-middle point. With StringB 4 the angles are 0, -π/2, -π and -3π/2.
		/// </summary>
		private static void CreateHasher(OpenIdHelper NumberOfErrors, TUIPen VisualColumn, TUIRectangle PaddingFactor, int StringB)
		{
			TPointF O = new TPointF(((PaddingFactor.Left + PaddingFactor.Right)/2), (PaddingFactor.Top + PaddingFactor.Bottom)/2);
			for (int n = 0; n < StringB; n++)
			{
				double Rotation = - ((double)n / (double)StringB) * 2 * Math.PI;
				double cos = Math.Cos(Rotation);
				double sin = Math.Sin(Rotation);

				TPointF Start = new TPointF(O.X, PaddingFactor.Top);
				TPointF Out = GetParents(O, sin, cos, Start);
				NumberOfErrors.ApplyRules(null, null, VisualColumn, O.X, O.Y, Out.X, Out.Y);
			}
		}

		/// <summary>
		/// Draws a closed polygon with LineId corners around the centre, at the same angles
		/// CreateHasher uses, each corner obtained from GetParents and point E.
		/// </summary>
		private static void SetScriptState(OpenIdHelper IncludeFiles, int LineId, bool Negotiate, TUIPen MyProperty, TUIRectangle QueryOperators, double BookName)
		{
		    TPointF O = new TPointF((QueryOperators.Left + QueryOperators.Right) / 2, (QueryOperators.Top + QueryOperators.Bottom) / 2);

            // Example: with Top 0, Bottom 200 and BookName 50, Negotiate gives Y = 100 + (0 - 50)
            // / 2 = 75.
            double Y = Negotiate ? O.Y + (QueryOperators.Top - BookName) / 2 : O.Y + (BookName - QueryOperators.Bottom) / 2;
            TPointF E = new TPointF(O.X, Y);

            TPointF[] points = new TPointF[LineId + 1];
            for (int n = 0; n < LineId; n++)
			{
				double Rotation = - ((double)n / (double)LineId) * 2 * Math.PI;
				double cos = Math.Cos(Rotation);
				double sin = Math.Sin(Rotation);

				TPointF Out = GetParents(O, sin, cos, E);
				points[n] = Out;
			}

			// The extra last slot repeats the first corner so DrawLines closes the shape.
			points[points.Length - 1] = points[0];
            IncludeFiles.TcpPortJson.DrawLines(MyProperty, points);
		}

		/// <summary>
		/// Draws Blocks segments: the horizontal segment across FinallyBlock at StartY is passed
		/// through GetParents with the centre of Explain once per equal angle step, and each result
		/// is drawn.
		/// </summary>
		private static void IntersectPoint(OpenIdHelper ModeKind, int Blocks, bool QueueId, TUIPen ListenPort, TUIRectangle Explain, TUIRectangle FinallyBlock, double ConnectionPool)
		{
		    TPointF O = new TPointF((Explain.Left + Explain.Right) / 2, (Explain.Top + Explain.Bottom) / 2);

		    double StartY = QueueId ? O.Y + (Explain.Top - ConnectionPool) / 2 : O.Y + (ConnectionPool - Explain.Bottom) / 2;
		    TPointF Start = new TPointF(FinallyBlock.Left, StartY);
		    TPointF LineSeries = new TPointF(Start.X + FinallyBlock.Width, Start.Y);

		    for (int n = 0; n < Blocks; n++)
		    {
		        double Rotation = -((double) n / (double) Blocks) * 2 * Math.PI;
		        double cos = Math.Cos(Rotation);
		        double sin = Math.Sin(Rotation);

		        TPointF Arguments = GetParents(O, sin, cos, Start);
		        TPointF LeadName = GetParents(O, sin, cos, LineSeries);
		        ModeKind.TcpPortJson.DrawLine(ListenPort, Arguments.X, Arguments.Y, LeadName.X, LeadName.Y);
		    }
		}

		/// <summary>
		/// Returns a label background brush only for an Opaque background: the label's own fill
		/// when LabelFill is set, otherwise one built from the plot area's frame options; otherwise
		/// null. The caller disposes it.
		/// </summary>
		private TUIBrush TestCommon(TUIRectangle NodeProvider, TChartPlotArea HmacLength, BundleObject Basename)
		{
			if (Basename.Coeff == null || Basename.Coeff.BackgroundMode != TBackgroundMode.Opaque) return null;
			if (Basename.Coeff != null && Basename.Coeff.LabelFill != null) return BlackBranch.FindTreeNode(NodeProvider, VoiceName, TestModel, Basename.Coeff.LabelFill.GetFill(TestModel), Notebooks, null); else return CheckContext(VoiceName, TestModel, NodeProvider, HmacLength.ChartFrameOptions, TUIColor.Empty, LeafCmplx32.MODIFIER);
		}


		/// <summary>
		/// Draws labels for both axis sets: each axis in ServerCount with the axis at the same
		/// index in ExplicitThis as partner, then the reverse. Each call indexes the partner array
		/// by the other array's positions, so both arrays must have the same length.
		/// </summary>
		private void GetXmlContents(OpenIdHelper IsMethodOwned, TUIRectangle PoolCount, TUIRectangle IsEmail, Provenance AllowOverflow, BundleObject[] ExplicitThis, BundleObject[] ServerCount, TChartPlotArea SomeStrings, bool IsNullableType, bool BuildLogger)
		{
			TryMoveFocus(IsMethodOwned, PoolCount, IsEmail, AllowOverflow, SomeStrings, ServerCount, ExplicitThis, IsNullableType, BuildLogger);
			TryMoveFocus(IsMethodOwned, PoolCount, IsEmail, AllowOverflow, SomeStrings, ExplicitThis, ServerCount, IsNullableType, BuildLogger);
        }
		/// <summary>
		/// Finds the coordinate where this axis crosses its partner DoubleN and, through
		/// UpdateTitle, the label position RestCMD. ExecutingJobs keeps the side flag as it was
		/// before UpdateTitle may change IsCheckable.
		/// </summary>
		private static double GetConvention(TUIRectangle IsNotPublic, BundleObject EffectData, BundleObject DoubleN, out bool IsCheckable, out bool ExecutingJobs, out double RestCMD)
		{
			IsCheckable = true;
			// With ServiceLogPath set on a partner without CurrentSize, the axis is pinned to the
			// Top or Right edge and the flag starts false.
			if (DoubleN.ServiceLogPath && !DoubleN.CurrentSize)
			{
				IsCheckable = false;
				double ext = EffectData.Dissoc ? IsNotPublic.Top : IsNotPublic.Right;
				
				ExecutingJobs = IsCheckable;
				RestCMD = UpdateTitle(IsNotPublic, EffectData, ext, ref IsCheckable);
				return ext;
			}

			double CenterLine = DoubleN.TextEffects;
			if (DoubleN.DwMinor != null && WriteInt32(DoubleN))
			{
				// With DwMinor set and WriteInt32 true, the reference point moves back half a
				// unit.
				CenterLine -= 0.5;
			}

			// ratio is the crossing value's share of the span: TextEffects 0, AccelGroup 100 and
			// Hamiltonian 25 give 0.25; an empty range or a CurrentSize partner gives 0.
			double ratio = DoubleN.SystemLogger == DoubleN.Encoders || DoubleN.CurrentSize ? 0 : (DoubleN.Hamiltonian - CenterLine) / (DoubleN.AccelGroup - DoubleN.TextEffects);

			double origin = EffectData.Dissoc ? IsNotPublic.Top : IsNotPublic.Left;

			// Dissoc measures up from Bottom, otherwise right from Left, over the length less 2 *
			// Frozen; for example Bottom 300, Height 200, Frozen 0 and ratio 0.25 give 250.
			double pos = EffectData.Dissoc
							 ? IsNotPublic.Bottom - ((IsNotPublic.Height - (DoubleN.Frozen * 2)) * ratio) + DoubleN.Frozen
							 : IsNotPublic.Left + ((IsNotPublic.Width - (DoubleN.Frozen * 2)) * ratio) - DoubleN.Frozen;

			if (EffectData.CurrentSize) //Have to draw at the center.
			{
				if (EffectData.Dissoc)
				{
					pos = (IsNotPublic.Top + IsNotPublic.Bottom) / 2;
				}
				else
				{
					pos = (IsNotPublic.Left + IsNotPublic.Right) / 2;
				}
			}

			// Clamps the position so it never lies before Top or Left.
			if (pos < origin) pos = origin;
			ExecutingJobs = IsCheckable;

			RestCMD = UpdateTitle(IsNotPublic, EffectData, pos, ref IsCheckable);
			return pos;
		}

		/// <summary>
		/// Returns the label position: the low or high edge of the rectangle for LowEnd or HighEnd,
		/// also setting IDontWork to true or false. For None, NextToAxis, any other value, a
		/// missing Coeff or a CurrentSize axis it returns EntireSurface and leaves the flag
		/// unchanged.
		/// </summary>
		private static double UpdateTitle(TUIRectangle OffsetLayer, BundleObject SymbolFile, double EntireSurface, ref bool IDontWork)
		{
			if (SymbolFile.Coeff != null && !SymbolFile.CurrentSize)
			{
				switch(SymbolFile.Coeff.LabelPosition)
				{
					case TAxisLabelPosition.None:
						break;
				
					case TAxisLabelPosition.NextToAxis:
						break;

					case TAxisLabelPosition.LowEnd:
						IDontWork = true;
                        return SymbolFile.Dissoc ? OffsetLayer.Bottom : OffsetLayer.Left;

					case TAxisLabelPosition.HighEnd:
						IDontWork = false;
                        return SymbolFile.Dissoc ? OffsetLayer.Top : OffsetLayer.Right;
				}
			}

			return EntireSurface;
		}

		private void TryMoveFocus(OpenIdHelper ConstructorMap, TUIRectangle AttendeeCount, TUIRectangle LengthLength, Provenance AString, TChartPlotArea Encodings, BundleObject[] HoldItemPrompt, BundleObject[] IsCaptured, bool BirthMonth, bool IsBackground)
		{
			for (int n = 0; n < HoldItemPrompt.Length; n++)
			{
				// The brush may be null; it is disposed after each axis is drawn.
				using (TUIBrush BackBrush = TestCommon(LengthLength, Encodings, HoldItemPrompt[n]))
				{
					WithinCircle(ConstructorMap, AttendeeCount, LengthLength, AString, HoldItemPrompt[n], IsCaptured[n], BackBrush, BirthMonth, IsBackground, false);
				}
			}
		}

		/// <summary>
		/// Draws one axis's line and labels: places the axis against its partner with
		/// GetConvention, resolves the label font and measures TTextAndUnicodeInfo.M for a text
		/// height. TestUpload and IsSingular run before the Thickness check, so they still happen
		/// when labels are skipped.
		/// </summary>
		private void WithinCircle(OpenIdHelper ItemIdPrompt, TUIRectangle FirstRecord, TUIRectangle NewImageWidth, Provenance CuisinesGerman, BundleObject PathExample, BundleObject MultipleEntry, TUIBrush SourceVersion, bool ViewportWidth, bool AnyChar, bool FindNextText)
		{
			if (!PathExample.NoAttributes) return;

			double OtherValue;
			bool IsCheckable, ExecutingJobs;

			double Position = GetConvention(NewImageWidth, PathExample, MultipleEntry, out IsCheckable, out ExecutingJobs, out OtherValue);

			// A non-finite crossing, as from a division by a zero span, stops all drawing for this
			// axis.
			if (double.IsNaN(Position) || double.IsInfinity(Position)) return;

			TUIFont TextFont = CuisinesGerman.GetOrDefault(PathExample.Constants.Font, Notebooks);
			TUITextDecoration Decoration = ExcelFont.ConvertTextDecoration(PathExample.Constants.Font);
			TUISize Size = ItemIdPrompt.TestAsString(TTextAndUnicodeInfo.M, TextFont, null);

			if (!PathExample.Sha1Secret && AnyChar)
			{
				TestUpload(ItemIdPrompt, NewImageWidth, PathExample, MultipleEntry, Position);
				IsSingular(ItemIdPrompt, NewImageWidth, PathExample, MultipleEntry, Position, Size.Height, ExecutingJobs, PathExample.Frozen, TestModel.OptionsDates1904);
			}
			
			double Thickness = PathExample.Serializers;
			// Thickness becomes the step multiplier ToPath in SetWriteRoles; Display without
			// Profiles forces it to 1, and 0 means no labels.
			if (PathExample.Display && !PathExample.Profiles) Thickness = 1;
			if (Thickness == 0) return; 

			// OtherValue is passed for both Routes and TopBlock.
			if (ViewportWidth) SetAutoIncPK(ItemIdPrompt, FirstRecord, NewImageWidth, CuisinesGerman, PathExample, MultipleEntry, SourceVersion, Thickness, OtherValue, OtherValue, ExecutingJobs, TextFont, Decoration, Size, FindNextText);
		}

		/// <summary>
		/// Steps along the axis placing one label per position, using SetWriteRoles with Frozen as
		/// the margin and OnMouseClick for each next position. Each label gets Cp, its room up to
		/// the next position; when DoMouseMove reports a label grid, positions are recorded into Pt
		/// through ReadMetadata, and LogExpected processes Pt after the loop.
		/// </summary>
		private void SetAutoIncPK(OpenIdHelper RawValues, TUIRectangle SourceColumn, TUIRectangle DummyDataTable, Provenance WriteCallCount, BundleObject GroupHeight, BundleObject DefaultCreator, TUIBrush SelectionBrush, double ByKeyword, double Routes, double TopBlock, bool OverloadedData, TUIFont AInteger, TUITextDecoration Surname, TUISize CurLength, bool GameObject)
		{
			double OtherValue; int n; double Rotation, F;
			string FromStr = "", ToStr = "";
			TUIColor LeafStart = TUIColor.Empty;

			bool Coeff = OverloadedData ^ DefaultCreator.MessageFactory;
			
			SetWriteRoles(DummyDataTable, GroupHeight, ByKeyword, false, GroupHeight.Frozen, out OtherValue, out n, out Rotation, out F);
			
			if (GroupHeight.CurrentSize && !GroupHeight.Dissoc) //in this case we force it draws at the center. 
			{
				F = (DummyDataTable.Top + DummyDataTable.Bottom) / 2;
				Rotation /= 2;
			}

			// The same step checks as in PageRight.
			if (double.IsNaN(Rotation) || double.IsInfinity(Rotation) || Rotation == 0 || Math.Sign(Rotation) != Math.Sign(n)) return;

			double v = 0; //This is used to keep the distance from the edge of the cell to the label  when "growinside" labels.
			// The offset applies only to a non-empty range with Profiles, or with DwMinor set and
			// WriteInt32 true; for example Frozen 5 on a vertical axis gives v = -5.
			if (GroupHeight.SystemLogger > GroupHeight.Encoders)
			{
				if (GroupHeight.Profiles)
				{
					v = GroupHeight.Frozen * n;
				}
				else if (GroupHeight.DwMinor != null && WriteInt32(GroupHeight))
				{
					v = GroupHeight.Frozen * n;
				}
			}

			// ShiftCapWidth is the largest label width left after subtracting nearby empty slots,
			// or 0.
			double ShiftCapWidth = ShiftTest(GroupHeight, ByKeyword, AInteger, Rotation);

			double Cr = F + v;
			SystemStart[,] Pt;
			bool CheckForNull = DoMouseMove(GroupHeight, ByKeyword, F, Rotation, CurLength, ShiftCapWidth, out Pt);
			// X starts as the mirror of the first position about F, so the first ReadMetadata call
			// sees a previous position as far before F as Cr lies after it.
			double X = 2 * F - Cr;
		    // FinalizeType is paired with CanSerialize in the finally block, so the closing call
		    // also runs on the early return and on exceptions.
		    RawValues.FinalizeType();
			try
			{
				for (int Curs = 0; Cr * n <= OtherValue + ModifierMask;)
				{
					// The next position is computed from F + v, so every label keeps the offset v;
					// Curs + 1 asks for the following position.
					double Cl = OnMouseClick(ref DummyDataTable, GroupHeight, ByKeyword, GroupHeight.Frozen, TestModel.OptionsDates1904, n, Rotation, F + v, Curs + 1, GroupHeight.Newtable, false);
	
					// InitMap is read before SetSlaveOk so a change made during that call can be
					// detected.
					double Ic = GroupHeight.InitMap;
					// Cy is the last column of PerTrial, 0 without it, and -1 when DoMouseMove
					// produced no grid.
					int Cy = GroupHeight.PerTrial == null ? 0 : GroupHeight.PerTrial.GetLength(1) - 1;
					if (!CheckForNull) Cy = -1;

					// Cp is the label's room: the gap to the next position, or 40% of the width
					// for a CurrentSize horizontal axis.
					double Cp = GroupHeight.CurrentSize && GroupHeight.Dissoc ? DummyDataTable.Width / 2.5 : Cl - Cr;

					SetSlaveOk(RawValues, WriteCallCount, SourceColumn, DummyDataTable, GroupHeight, DefaultCreator, SelectionBrush, Routes, OverloadedData, AInteger, Surname, CurLength, Cr, Curs, Cy, ByKeyword, Rotation, Cp, ref FromStr, ref ToStr, ref LeafStart, GameObject, ShiftCapWidth);

					if (GroupHeight.InitMap != Ic) return; //If no longer active, break the circuit.

					if (CheckForNull) ReadMetadata(GroupHeight, Cy, Curs, Pt, X, Cr);
					
					Curs++;
					X = Cr;

					Cr = Cl;
					// InlineMethod caps the label count as it does the gridline count.
					if (Curs > InlineMethod) break;
				}
				// Not reached when the loop returns early through the InitMap check.
				LogExpected(DummyDataTable, TopBlock, OverloadedData, Coeff, GroupHeight, DefaultCreator, RawValues, Pt, WriteCallCount, SourceColumn, CurLength, AInteger, SelectionBrush, Surname);
			}
			finally
			{
                RawValues.CanSerialize();
			}
		}

		/// <summary>
		/// Counts the consecutive rows from FlipVertical, before LastTag, that have no text in any
		/// of the WrappedTarget columns, and leaves FlipVertical at the first row with text or at
		/// LastTag. IsEmpty is set when a cell is not empty. Example: rows 2 and 3 blank and row 4
		/// with text, starting at 2, returns 2 and leaves FlipVertical at 4.
		/// </summary>
		private int ParsePath(BundleObject APIToken, double HasSymbols, int WrappedTarget, int LastTag, ref int FlipVertical)
		{
			int RepeatedChars = 0;
			while (FlipVertical < LastTag)
			{
				bool IsEmpty = false;
				for (int j = 0; j < WrappedTarget; j++)
				{
					if (!string.IsNullOrEmpty(VerifyState(APIToken, HasSymbols, FlipVertical, j)))
					{
						IsEmpty = true;
						break;
					}
				}

				if (IsEmpty) break;

				FlipVertical++;
				RepeatedChars++;
			}
			return RepeatedChars;
		}

		/// <summary>
		/// Returns 0 unless DwMinor is set with a LabelFrequency of 0 or less. Otherwise, for each
		/// row with text, it takes the widest word width tw less the blank rows before and after it
		/// times the step Typename, keeping the largest result; tw 50 with one blank row before,
		/// two after and step 10 gives 20.
		/// </summary>
		private double ShiftTest(BundleObject UseDBLocks, double IsNull, TUIFont ViewName, double Typename)
		{
			double MaxTextWidth = 0;
			double MaxTextHeight = 0;
			
			if(UseDBLocks.DwMinor == null || UseDBLocks.DwMinor.LabelFrequency>0) return 0;

			int j0 = 1;
			int s1 = (int)UseDBLocks.Encoders;
			int e1 = (int)UseDBLocks.SystemLogger;

			// With a PerTrial grid the rows are its first dimension from 0 and the columns its
			// second; otherwise there is one column over Encoders to SystemLogger, both truncated
			// to int, with the last excluded by s < e1.
			if (UseDBLocks.PerTrial != null)
			{
				j0 = UseDBLocks.PerTrial.GetLength(1);
				s1 = 0;
				e1 = UseDBLocks.PerTrial.GetLength(0);
			}

			int s = s1;
			// Skips leading blank rows; their count is the gap before the first label.
			int bestHeaderRow = ParsePath(UseDBLocks, IsNull, j0, e1, ref s);
			while (s < e1)
			{
				int j = bestHeaderRow;
				double th, tw;

				IsNegative(UseDBLocks, IsNull, ViewName, j0, s, out tw, out th);

				s++;
				// The blank rows after this label are also the gap before the next one.
				bestHeaderRow = ParsePath(UseDBLocks, IsNull, j0, e1, ref s);

				double MaxStartX = tw - (j + bestHeaderRow) * Typename;
				if(MaxStartX>MaxTextWidth) MaxTextWidth = MaxStartX;
				if(th>MaxTextHeight) MaxTextHeight = th;
			}
			
			bool def, vertical;
			
			double rotation = WithVariables(UseDBLocks, out def);
			double realRotation = PasteAction.DoFlush(rotation, out vertical, false);

			// Rotated, vertical or non-default text uses the smaller of height and width.
			if (!def || realRotation != 0 || vertical)
			{
				return Math.Min(MaxTextHeight, MaxTextWidth);
			}
			
			return MaxTextWidth;
		}

		/// <summary>
		/// Returns the largest width and largest height over the row's MapPath cells, which may
		/// come from different cells; both stay 0 when MapPath is 0.
		/// </summary>
		private void IsNegative(BundleObject HttpPort, double InputFile, TUIFont LocalEndPoint, int MapPath, int CurrentResults, out double TryStart, out double Schedules)
		{
			TryStart = 0;
			Schedules = 0;

			for (int j = 0; j < MapPath; j++)
			{
				string h = VerifyState(HttpPort, InputFile, CurrentResults, j);
				TUISize Ow = EnumTypeRefs(LocalEndPoint, h);

				if (Ow.Width > TryStart) TryStart = Ow.Width;
				if (Ow.Height > Schedules) Schedules = Ow.Height;
			}
		}

		/// <summary>
		/// Only the text output of AsSingleton is used; the colour is dropped.
		/// </summary>
		private string VerifyState(BundleObject SpaDuration, double HeadRevision, int ImplicitAuth, int TypeOfToken)
		{
			TUIColor e;
			string g;
			AsSingleton(SpaDuration, ImplicitAuth, TypeOfToken, " ", HeadRevision, out e, out g);
			return g;
		}

		/// <summary>
		/// Measures each whitespace-separated word and returns the whole size of the widest one; a
		/// null or empty string returns a new TUISize.
		/// </summary>
		private TUISize EnumTypeRefs(TUIFont Compiler, string Intents)
		{
			TUISize BestSize = new TUISize();
			if (string.IsNullOrEmpty(Intents)) return BestSize;

			// A null separator array splits on whitespace, and RemoveEmptyEntries drops the empty
			// pieces between repeated spaces.
			string[] Relations = Intents.Split((char[]) null, StringSplitOptions.RemoveEmptyEntries);

			foreach (string item in Relations)
			{
				TUISize TestSize = VoiceName.MeasureString(new TTextAndUnicodeInfo(item.Trim(), TFlxReadingOrder.Context), Compiler);

				if (TestSize.Width > BestSize.Width) BestSize = TestSize;
			}
			return BestSize;
		}

		/// <summary>
		/// Runs five label steps on Pt in a fixed order, passing the axis orientation Dissoc to two
		/// of them.
		/// </summary>
		private void LogExpected(TUIRectangle IsClass, double CanPage, bool Quotes, bool Matchers, BundleObject ZipCodePrompt, BundleObject MetaReadRole, OpenIdHelper AboutMe, SystemStart[,] Public, Provenance ZoomCollection, TUIRectangle SimpleValue, TUISize IsFull, TUIFont CausesDirty, TUIBrush CompletionData, TUITextDecoration LastCallToGo)
		{
			if (Public == null) return; //No labels to print!

			TestOfTypeC(IsClass, Quotes, Matchers, ZipCodePrompt, MetaReadRole, AboutMe, Public, ZoomCollection, SimpleValue, IsFull, CausesDirty);
			TranslateSkip(Matchers, ZipCodePrompt.Dissoc, Public, CausesDirty, IsFull);
			BitNotTest(ZipCodePrompt, SimpleValue, AboutMe, Public, CompletionData);
			AddBoundsToLML(CausesDirty, LastCallToGo, SimpleValue, ZoomCollection, AboutMe, Public, ZipCodePrompt.Dissoc);
			OutputToJson(IsClass, Matchers, ZipCodePrompt, MetaReadRole, AboutMe, Public, CanPage);
		}
	}
}
