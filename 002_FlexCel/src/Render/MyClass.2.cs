/*
 * Works out the rectangle in which a chart's plot area is drawn, and draws the chart and plot-area
 * backgrounds and frames. RunUndo starts from the full chart rectangle. It either reserves space
 * in turn for the title, the legend and the axis titles, or places a manually laid-out rectangle.
 * It then trims the result so axis drawings measured by trial rendering fit, squares it for pie
 * and radar charts and may shrink it further for pie charts. Each trimming helper takes a
 * rectangle and returns a new one, so the order of calls decides which element gets space first;
 * axis helpers also record results in the FavoriteSite objects they receive (UseCookies,
 * DoAddTask).
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Converts a chart into a drawing.
	/// </summary>
	internal partial class MyClass: BooleanExpr
	{

		#region Utility for the Print Wrap Methods

		/// <summary>
		/// Returns the final plot rectangle. Temp is true when the plot area has no position or an
		/// automatic one. Only in that case are the title, legend and axis titles subtracted, sides
		/// still touching the automatic area inset, and the pie shrink applied. In the manual
		/// branch ret is the whole Row, so the common trim below measures axes against the full
		/// chart while trimming the manual rectangle.
		/// </summary>
		private TUIRectangle RunUndo(
			InputModel FlxMessage,
			TChartPlotArea Id3Skip,
			TChartAxis[] Captions,
	
			FavoriteSite[] Screenshots,
			FavoriteSite[] Scroller,
			ref TUIRectangle Row,
			MockDataReader Quote ,
					
			MongoIdentity Len,
			TDataLabel GridName,
			ref object[][] Stream,
			StringCoda Content,
	
			TChartOptions[] Item,
			TDataLabel Provider,
			TFlxChartFont Scope2Notice,
			TFlxChartFont Identification,
			TUIRectangle Text)
		{
	
			TUIRectangle Chart = TUIRectangle.Empty;
			TUIRectangle Output;
			TUIRectangle ret;

			bool Temp = Id3Skip == null || Id3Skip.Position.IsAutomatic;

			if (Temp)
			{
				Output = AcquireChunk(Row, GridName, Content);

				Output = ApplyInputType(Output, Content, Quote);

				// Chart keeps the area after title and legend but before axis titles; TestCanLimit
				// compares its sides with ret to pick a gap, and SingleProperty uses it to find
				// sides that did not move.
				Chart = Output;

				Output = OnBeginClose(Row, Output, Text, Len, Screenshots, Scroller, Content, Identification);
				ret = Output;

			}
			else
			{
				// RectangleStartsAtZero picks Row, the whole chart, as the reference rectangle;
				// otherwise Text is used.
				TUIRectangle Size = Id3Skip.Position.RectangleStartsAtZero? Row: Text;
				var Rect = Id3Skip.Position.Rectangle;

				// In Factor mode X2 is used directly; otherwise it is mapped by 2*X2-1, so 0.75
				// gives 0.5 and anything below 0.5 is clamped to 0.
				double WidthFactor = Rect.WidthMode == TChartLayoutMode.Factor? Rect.X2: Rect.X2 * 2.0 - 1.0;
				if (WidthFactor < 0) WidthFactor = 0;

				double HeightFactor = Rect.HeightMode == TChartLayoutMode.Factor? Rect.Y2: Rect.Y2 * 2.0 - 1.0;
				if (HeightFactor < 0) HeightFactor = 0;

				
				// Centers the scaled size inside Size: with a width of 100 and a WidthFactor of
				// 0.5, the point sits 25 units right of Size.Left.
				TPointF MiddlePoint = new TPointF(Size.Left + (Size.Width * (1 - WidthFactor)/ 2.0), Size.Top + (Size.Height * (1 - HeightFactor) / 2.0));
				Output = Rect.CalcRect(MiddlePoint, Size);
				// Clips the manual rectangle so no edge lies outside Row.
				Output = SetupCookies(Output, Row);

				// For an Outer layout target the rectangle is trimmed once here with notFlag
				// false, which adds no side gaps, before the common trim below applies them.
				if (Id3Skip.Position.LayoutTarget == TChartLayoutTarget.Outer)
				{
					Output = TestCanLimit(FlxMessage, Captions,
						Screenshots, Scroller, Len,
						ref Stream, Content,
						Output,
						Output, TUIRectangle.Empty, 
						false, Output);
				}
				
				ret = Row;

			}

			// Runs for both branches: trims Output so the axis drawings, measured against ret, fit
			// inside it, adding the side gaps.
			Output = TestCanLimit(FlxMessage, Captions,
					Screenshots, Scroller,
					Len, ref Stream, Content,
					ret,
					Output, Chart, true, Text);

			if (Temp)
			{
				// Sides still within one unit of Chart are pulled in by HasReturnLabel.
				Output = SingleProperty(Chart, Output, Content.HasReturnLabel);
			}

			// Squaring for pie and radar comes after all trimming, so the returned shape stays
			// square unless the pie shrink below replaces it.
			Output = CreateProcess(Item, Output.X, Output.Y, Output.Right, Output.Bottom);

			if (Temp)
			{
				Output = InitHash(Item, Provider, Output);
			}
			return Output;
		}

		/// <summary>
		/// Clips Result to Given when any edge lies outside it; e.g. Result spanning 0..120
		/// horizontally with Given spanning 10..100 becomes 10..100. A Result already inside is
		/// returned unchanged.
		/// </summary>
		private TUIRectangle SetupCookies(TUIRectangle Result, TUIRectangle Given)
		{
			if (Result.Left < Given.Left || Result.Right > Given.Right || Result.Top < Given.Top || Result.Bottom > Given.Bottom)
				return TUIRectangle.FromLTRB(Math.Max(Result.Left, Given.Left), Math.Max(Result.Top, Given.Top), Math.Min(Result.Right, Given.Right), Math.Min(Result.Bottom, Given.Bottom));
			
			return Result;
		}

		/// <summary>
		/// Shrinks Found so axis drawings fit; it never grows it. AfterRollback measures the axis
		/// extents Out against Discussions. Each side of Found lying outside Out, widened by
		/// FloatProperty, is moved onto that line. When notFlag is set a further gap is added:
		/// IfToken or Commands when that side of Grant equals the same side of Discussions,
		/// LayoutNames or MyCookie otherwise. Left and top move before right and bottom, so the
		/// later width and height use the updated X and Y.
		/// </summary>
		private TUIRectangle TestCanLimit(InputModel Message,
			TChartAxis[] Cont,
			FavoriteSite[] Alert,
			FavoriteSite[] Body,
			MongoIdentity Is,
			ref object[][] Serieses,
			StringCoda Old,
			TUIRectangle Discussions,
			TUIRectangle Found,
			TUIRectangle Grant,
			bool notFlag,
			TUIRectangle Error)
		{
			TUIRectangle LapArc = Found;
			// Without both site arrays no axis is measured and Found is returned as is.
			if (Alert != null && Body != null)
			{
				TUIRectangle Out = AfterRollback(Message, Discussions, Found, Cont, Is, ref Serieses, Old, Error, Alert, Body);

				if (Out.X - Old.FloatProperty > LapArc.X)
				{
					double Size1 = Out.X - Old.FloatProperty;
					if (notFlag)
					{
						if (Grant.Left == Discussions.Left) Size1 += Old.IfToken;
							else Size1 += Old.LayoutNames;
					}

					// Keeps the right edge fixed while the left edge moves.
					double LRight = LapArc.Right;
					LapArc.X = Size1;
					LapArc.Width = LRight - Size1;
				}
				if (Out.Y - Old.FloatProperty > LapArc.Y)
				{
					double Size1 = Out.Y - Old.FloatProperty;
					if (notFlag)
					{
						if (Grant.Top == Discussions.Top) Size1 += Old.Commands;
						else Size1 += Old.MyCookie;
					}

					double LBottom = LapArc.Bottom;
					LapArc.Y = Size1;
					LapArc.Height = LBottom - Size1;
				}
				if (Out.Right + Old.FloatProperty < LapArc.Right)
				{
					LapArc.Width = Out.Right + Old.FloatProperty - LapArc.X;
					if (notFlag)
					{
						if (Grant.Right == Discussions.Right) LapArc.Width -= Old.IfToken;
						else LapArc.Width -= Old.LayoutNames;
					}
				}
				if (Out.Bottom + Old.FloatProperty < LapArc.Bottom)
				{
					LapArc.Height = Out.Bottom + Old.FloatProperty - LapArc.Y;
					if (notFlag)
					{
						if (Grant.Bottom == Discussions.Bottom) LapArc.Height -= Old.Commands;
						else LapArc.Height -= Old.MyCookie;
					}
				}
			}
			return LapArc;
		}

		/// <summary>
		/// Insets each side of Manual by Size when it lies within one unit of the same side of
		/// Automatic; e.g. Automatic left 10 and Manual left 10.4 give a left of 10.4+Size, while a
		/// Manual left of 12 stays where it is.
		/// </summary>
		private TUIRectangle SingleProperty(TUIRectangle Automatic, TUIRectangle Manual, double Size)
		{
			double Diff1 = Math.Abs(Manual.Left - Automatic.Left) < 1 ? Size : 0;
			double Diff2 = Math.Abs(Manual.Top - Automatic.Top) < 1 ? Size : 0;
			double Diff3 = Math.Abs(Manual.Right - Automatic.Right) < 1 ? Size : 0;
			double Diff4 = Math.Abs(Manual.Bottom - Automatic.Bottom) < 1 ? Size : 0;

			return TUIRectangle.FromLTRB(Manual.Left + Diff1, Manual.Top + Diff2, Manual.Right - Diff3, Manual.Bottom - Diff4);
		}

		private TUIRectangle AfterRollback(InputModel Message, TUIRectangle Back,
			TUIRectangle Local,
			TChartAxis[] Saved,
			MongoIdentity Maybe,
			ref object[][] Result,
			StringCoda Message2,
			TUIRectangle Diagnostic,
			FavoriteSite[] Callback, FavoriteSite[] Errors)
		{
			TUIRectangle FullR = Local;
			// Axes are measured only when there is at least one; a null or empty array returns
			// Local unchanged.
			if (Saved != null && Saved.Length > 0)
				FullR = ConvertToUInt(Message, Saved, Maybe, FullR, Back, ref Result, Diagnostic, Callback, Errors);
		
			return FullR;
		}

		/// <summary>
		/// Squares the rectangle around its center when any entry is a pie or radar chart,
		/// returning at the first match. E.g. 200 wide by 100 high gives Left+50 and Right-50, a
		/// 100 by 100 square. Other chart types get the rectangle back unchanged.
		/// </summary>
		private TUIRectangle CreateProcess(TChartOptions[] Enabled, double Left, double Top, double Right, double Bottom)
		{
			for (int t = 0; t < Enabled.Length; t++)
			{
				if (Enabled[t].ChartType == TChartType.Pie || Enabled[t].ChartType == TChartType.Radar)
				{
					//Pie and radar charts need a square area
					double LL =  Math.Abs(Right - Left);
					double TB = Math.Abs(Bottom - Top);
					if (LL > TB)
					{
						Left += (LL - TB)/2;
						Right -= (LL - TB)/2;
					}
					else
					{
						Top += (TB - LL)/2;
						Bottom -= (TB - LL)/2;
					}
					return TUIRectangle.FromLTRB(Left, Top, Right, Bottom);
				}
			}

			return TUIRectangle.FromLTRB(Left, Top, Right, Bottom);
		}

		/// <summary>
		/// Shrinks the plot for pie charts; with no pie entry nothing changes. With more than one
		/// options entry the shrink always applies. With a single entry it applies only when label
		/// options exist and either the chart is a doughnut or the label position is Default,
		/// AutoPie or Outside.
		/// </summary>
		private static TUIRectangle InitHash(TChartOptions[] Catch, TDataLabel Activity, TUIRectangle Signup)
		{
			bool HasDoughnut;
			bool IsDoughnut;
			AddProperty(Catch, out HasDoughnut, out IsDoughnut);

			if (!HasDoughnut)
				return Signup;
		
			bool ForceNoDataLabel = Catch.Length > 1;
			
			if (!ForceNoDataLabel && Activity != null && Activity.LabelOptions != null)
			{
				TDataLabelPosition Position = Activity.LabelOptions.Position;

				if (IsDoughnut || Position == TDataLabelPosition.Default || Position == TDataLabelPosition.AutoPie || Position == TDataLabelPosition.Outside)
				{
					ForceNoDataLabel = true;
				}
			}
		
			if (ForceNoDataLabel)
			{
				return FindPort(Signup);
			}
			else
			{
				return Signup;
			}
		}

		/// <summary>
		/// Returns a square of side 0.875*width-2.8, floored at 0, offset equally on both axes; a
		/// width of 100 gives a side of 84.7 and an offset of 7.65. The height is not read, because
		/// InitHash calls this only when a pie entry exists, and CreateProcess has then already
		/// squared the rectangle.
		/// </summary>
		private static TUIRectangle FindPort(TUIRectangle Input)
		{
			double Length = Math.Abs(Input.Width);
			const double Ratio = 0.875;
			double ny = Length * Ratio - 2.8;

			if (ny < 0) ny = 0;
			return new TUIRectangle(Input.X + (Length - ny) / 2, Input.Y + (Length - ny) / 2, ny, ny);

		}

		/// <summary>
		/// Sets HasDoughnut when any entry is a pie, and IsDoughnut when such a pie is a
		/// TPieChartOptions with IsDoughnut set; an empty array leaves both false.
		/// </summary>
		private static void AddProperty(TChartOptions[] Input, out bool HasDoughnut, out bool IsDoughnut)
		{
			HasDoughnut = false;
			IsDoughnut = false;
			for (int i = 0; i < Input.Length; i++)
			{
				if (Input[i].ChartType == TChartType.Pie)
				{
					HasDoughnut = true;
					var Pie = Input[i] as TPieChartOptions;
					if (Pie != null && Pie.IsDoughnut)
					{
						IsDoughnut = true;
					}
				}
				if (HasDoughnut & IsDoughnut) break; //even if there are several series we know all we need.
			}
		}

		/// <summary>
		/// Measures the axes by trial drawing. MakeRequestFor and SelectItem build two FavoriteSite
		/// arrays from the axis data, and DecodeBlob narrows Insert for each array in turn, the
		/// second pass starting from the first pass's result. The DoAddTask values found are then
		/// copied into the caller's arrays.
		/// </summary>
		private TUIRectangle ConvertToUInt(InputModel Message, TChartAxis[] FinalResult, MongoIdentity Mmm,
			TUIRectangle Insert, TUIRectangle Value,
			ref object[][] BalanceDue,
			TUIRectangle LikeLike,
			FavoriteSite[] InsertResult,
			FavoriteSite[] Properties)
		{
			// Used has Value's size but is shifted by half of it, so its top-left corner sits at
			// Value's center.
			TUIRectangle Used = new TUIRectangle(Value.X + Value.Width / 2, Value.Y + Value.Height / 2, Value.Width, Value.Height);
			int[] Used2, Used4;
			FavoriteSite[] Used3;
			MakeRequestFor(Used, Message, Mmm.SnException, Mmm.Resource3, Mmm.SystemLogger, FinalResult, out Used2, out Used3, out Used4, ref BalanceDue);

			FavoriteSite[] Used6;
			SelectItem(Used, Message, Mmm.SnException, Mmm.Resource3, Mmm.SystemLogger, FinalResult, Used2, Used3, out Used6);

			TUIRectangle Total1 = Insert;

			// New doubles Value's width and height from the same top-left corner and is passed to
			// DecodeBlob as the layout rectangle.
			TUIRectangle New = new TUIRectangle(Value.Left, Value.Top, Value.Width * 2, Value.Height * 2);
			TUIRectangle R1 = DecodeBlob(Message, Value, New, LikeLike, Used6, Used, Used3, Total1);
			// The arrays swap roles, each serving as the other's companion, so both sets of sites
			// narrow the rectangle.
			TUIRectangle Tot2 = DecodeBlob(Message, Value, New, LikeLike, Used3, Used, Used6, R1);
			TUIRectangle Total = Tot2;

			if (InsertResult != null && Used6 != null)
			{
				// Copies only up to the shorter array's length; extra entries keep their values.
				for (int i = 0; i < Math.Min(InsertResult.Length, Used6.Length); i++)
					InsertResult[i].DoAddTask = Used6[i].DoAddTask;
			}

			if (Properties != null && Used3 != null)
			{
				for (int i = 0; i < Math.Min(Properties.Length, Used3.Length); i++)
					Properties[i].DoAddTask = Used3[i].DoAddTask;
			}

			return Total;
		}

		/// <summary>
		/// For each site with SiteUrl set, draws it into a fresh Model3 after settling DoAddTask.
		/// It then narrows Seminal horizontally and vertically by how far the drawn extent spills
		/// past C. The companion is End2 at the same index, or End2's last entry when End2 is
		/// shorter.
		/// </summary>
		private TUIRectangle DecodeBlob(InputModel ErrorImagePath,
			TUIRectangle A,
			TUIRectangle Layer,
			TUIRectangle B,
			FavoriteSite[] Todos,
			TUIRectangle C,
			FavoriteSite[] End2,
			TUIRectangle Seminal)
		{
			TUIRectangle Overall2 = Seminal;
			for (int i = 0; i < Todos.Length; i++)
			{
				if (Todos[i].SiteUrl)
				{
					Model3 Renderer3 = new Model3(IMPLICIT);
					ColorsFixture Context3 = new ColorsFixture(Renderer3, Layer, FakeDnsIpsCmd, B, Vruler);
					
					TUIRectangle Container = C;
					BinaryRead(ErrorImagePath, Todos[i], End2[Math.Min(i, End2.Length - 1)], Layer, Context3, Container);

					// The tiny rectangles mark A's horizontal and vertical center, so no edge can
					// be pushed past the middle.
					Overall2 = TestEventFlow(Overall2, A, Renderer3.UpdateCalendar(), Container, new TUIRectangle((A.Left + A.Right) / 2, 0, 0.1, 0.1));
					Overall2 = GetTop(Overall2, A, Renderer3.UpdateCalendar(), Container, new TUIRectangle(0, (A.Top + A.Bottom) / 2, 0.1, 0.1));
				}
			}
			return Overall2;
		}

		/// <summary>
		/// Returns Full with new left and right edges. Each edge moves inward by the amount, plus
		/// 0.01, by which Whole spills past Text on that side, measured from Clipped. An edge never
		/// moves beyond StackDump's edge and never leaves Full. E.g. Clipped.Left 0, Whole.Left 4
		/// and Text.Left 10 give a left of 6.01. A zero-size Whole leaves Full unchanged.
		/// </summary>
		private static TUIRectangle TestEventFlow(TUIRectangle Full, TUIRectangle Clipped, TUIRectangle Whole,
			TUIRectangle Text, TUIRectangle StackDump)
		{
			if (Whole.Width == 0 || Whole.Height == 0) return Full;

			double Left = Clipped.X;
			double Right = Clipped.Right;

			double OldWidth = Text.Left - Whole.Left + 0.01;
			if (OldWidth > 0)
				Left = Clipped.Left + OldWidth;
			if (Left > StackDump.Left)
				Left = StackDump.Left;
			if (Left < Full.Left)
				Left = Full.Left;

			OldWidth = Whole.Right - Text.Right + 0.01;
			if (OldWidth > 0)
				Right = Clipped.Right - OldWidth;
			if (Right < StackDump.Right)
				Right = StackDump.Right;
			if (Right > Full.Right)
				Right = Full.Right;

			return new TUIRectangle(Left, Full.Y, Right - Left, Full.Height);
		}

		/// <summary>
		/// Vertical twin of TestEventFlow: top and bottom move inward by the spill of TextFont past
		/// Editable, capped at PrintProcess and kept within PrintVar, while PrintVar's horizontal
		/// extent is kept.
		/// </summary>
		private static TUIRectangle GetTop(TUIRectangle PrintVar, TUIRectangle ObjId, TUIRectangle TextFont, TUIRectangle Editable, TUIRectangle PrintProcess)
		{
			if (TextFont.Width == 0 || TextFont.Height == 0) return PrintVar;

			double Top1 = ObjId.Y;
			double Bottom = ObjId.Bottom;

			double OldHeight = Editable.Top - TextFont.Top + 0.01;
			if (OldHeight > 0)
				Top1 = ObjId.Top + OldHeight;
			if (Top1 > PrintProcess.Top)
				Top1 = PrintProcess.Top;
			if (Top1 < PrintVar.Top)
				Top1 = PrintVar.Top;

			OldHeight = TextFont.Bottom - Editable.Bottom + 0.01;
			if (OldHeight > 0)
				Bottom = ObjId.Bottom - OldHeight;
			if (Bottom < PrintProcess.Bottom)
				Bottom = PrintProcess.Bottom;
			if (Bottom > PrintVar.Bottom)
				Bottom = PrintVar.Bottom;

			return new TUIRectangle(PrintVar.X, Top1, PrintVar.Width, Bottom - Top1);
		}

		/// <summary>
		/// Resets DoAddTask to 0 and redraws until a pass leaves it unchanged, so a value found in
		/// one pass feeds the next; the guard stops after the fourth call even if the value is
		/// still changing.
		/// </summary>
		private void BinaryRead(InputModel Email, FavoriteSite MaxId, FavoriteSite ItemType, TUIRectangle Task,
			ColorsFixture Graphics, TUIRectangle Container)
		{
			MaxId.DoAddTask = 0;
			int guard = 0;

			int Old;
			do
			{
				Old = MaxId.DoAddTask;
				ForbiddenIfNot(Graphics, Task, Container, Email, MaxId, ItemType, null, true, true, true);
				guard++;
				if (guard > 3) break;
			} while (Old != MaxId.DoAddTask);
		}

		/// <summary>
		/// Reserves space at the top for the title. Nothing is taken when there is no label, the
		/// label may overlap the chart, or it has no position. The title rectangle is placed from
		/// Final's origin, and when it has height the BestFriend gap is added to it, so AddAll gets
		/// a gap of 0.
		/// </summary>
		private TUIRectangle AcquireChunk(TUIRectangle Final, TDataLabel Data, StringCoda Value)
		{
			if (Data == null || (Data.LabelOptions != null && Data.LabelOptions.CanOverlapWithChart) || !Data.PositionZeroBased.HasValue)
				return Final;

			TUIRectangle Cardinal = Data.PositionZeroBased.Value.CalcRect(new TPointF(0,0), Final);
			if (Cardinal.Height > 0)
				Cardinal.Height += Value.BestFriend;

			return AddAll(Final, Cardinal, TChartLegendPos.Top, 0);
		}

		/// <summary>
		/// Subtracts axis titles, first for each Errors site paired with Source and then the
		/// reverse, so both sets are handled; if either array is null, Md6 is returned.
		/// </summary>
		private TUIRectangle OnBeginClose(TUIRectangle Md5,
			TUIRectangle Md6,
			TUIRectangle Md7,
			MongoIdentity Orc,
			FavoriteSite[] Errors,
			FavoriteSite[] Source,
			StringCoda Message,
			TFlxChartFont Font1)
		{
			TUIRectangle Full = Md6;
			if (Errors != null && Source != null)
			{
				Full = Unload(Orc, Errors, Source, Full, Md7, Message, Font1);
				Full = Unload(Orc, Source, Errors, Full, Md7, Message, Font1);
			}
			return Full;
		}

		/// <summary>
		/// Pairs each site with the Right entry at the same index, or with Right's last entry when
		/// Right is shorter.
		/// </summary>
		private TUIRectangle Unload(MongoIdentity Tags,
			FavoriteSite[] Left,
			FavoriteSite[] Right,
			TUIRectangle All,
			TUIRectangle Max,
			StringCoda Item,
			TFlxChartFont Font2)
		{
			for (int i = 0; i < Left.Length; i++)
			{
				if (Left[i].SiteUrl)
				{
					All = WriteObjectId(All, Max, Tags, Left[i], Right[Math.Min(i, Right.Length-1)], Item, Font2);
				}
			}
			return All;
		}

		/// <summary>
		/// Measures the site's title with Redden and stores the result in UseCookies, a side effect
		/// on the site. It then removes the title from Legend on the side chosen by Passes, with an
		/// OrderType gap. Titles without a label, or allowed to overlap the chart, take no space.
		/// </summary>
		private TUIRectangle WriteObjectId(TUIRectangle Legend,
			TUIRectangle Text,
			MongoIdentity Root,
			FavoriteSite Axis,
			FavoriteSite Opposite,
			StringCoda Item,
			TFlxChartFont Font2)
		{
			if (Axis.Managed == null || (Axis.Managed.LabelOptions != null && Axis.Managed.LabelOptions.CanOverlapWithChart))
				return Legend;

			Axis.UseCookies = Redden(Legend, Axis.Managed, Root, "Axis Title", Font2, Text);

			TUIRectangle Temp = AddAll(Legend, Axis.UseCookies, Passes(Axis, Opposite), Item.OrderType);

			return Temp;
		}


		/// <summary>
		/// When Vertical.Colorizer is set the title goes to Top or Bottom, otherwise to Left or
		/// Right. The two flags of Horizontal cancel out: the result is Bottom or Left when
		/// DetailedFlat and ModifierTable agree, and Top or Right when they differ.
		/// </summary>
		private TChartLegendPos Passes(FavoriteSite Vertical, FavoriteSite Horizontal)
		{
			if (Vertical.Colorizer)
			{
				if (Horizontal.DetailedFlat)
				{
					if (Horizontal.ModifierTable)
						return TChartLegendPos.Bottom;

					return TChartLegendPos.Top;
				}

				if (Horizontal.ModifierTable)
					return TChartLegendPos.Top;

				return TChartLegendPos.Bottom;
			}
			else
			{
				if (Horizontal.DetailedFlat)
				{
					if (Horizontal.ModifierTable)
						return TChartLegendPos.Left;
					else
						return TChartLegendPos.Right;
				}

				if (Horizontal.ModifierTable)
					return TChartLegendPos.Right;

				return TChartLegendPos.Left;
			}
		}

		/// <summary>
		/// Measures a label by rendering it into a fresh Model3 over the size from TestToArray, and
		/// returns the rectangle that renderer reports.
		/// </summary>
		private TUIRectangle Redden(TUIRectangle Passes2, TDataLabel Axis, MongoIdentity SkipCommon, string Item, TFlxChartFont Identification, TUIRectangle Provider)
		{
			Model3 Renderer4 = new Model3(IMPLICIT);

			TUIRectangle Size = TestToArray(Axis, Passes2);
			ColorsFixture Context4 = new ColorsFixture(Renderer4, Size, FakeDnsIpsCmd, Provider, Vruler);
			SkipCommon.OnFrameEnter(Renderer4, Context4);
			SkipCommon.GetIndex(Size);
			SkipCommon.IsMapped(Axis, Item, Identification, SkipCommon.NLogLogger, true);
			return Renderer4.UpdateCalendar();
		}

		/// <summary>
		/// Grows the box for rotated text by blending width and height: with r = |rotation/90|, the
		/// width becomes W*(1-r)+H*r. A converted rotation of 90 swaps them, and 45 turns 200 by 20
		/// into 110 by 110. No text options, or a rotation of 0, returns Attempts.
		/// </summary>
		private TUIRectangle TestToArray(TDataLabel Agencies, TUIRectangle Attempts)
		{
			if (Agencies == null || Agencies.TextOptions == null) return Attempts;

			bool Test;
			double Rotation = PageHandler.ToStreamHead(Agencies.TextOptions.Rotation.GetValueOrDefault(), out Test, false);
			if (Rotation == 0) return Attempts;

			double Factor1 = 1 - Math.Abs(Rotation / 90);
			double Factor2 = Math.Abs(Rotation / 90);

			return new TUIRectangle(Attempts.Left, Attempts.Top, (Attempts.Width * Factor1 + Attempts.Height * Factor2), (Attempts.Height * Factor1 + Attempts.Width * Factor2));
		}

		/// <summary>
		/// Takes the legend's rectangle and dock position from Value1 and removes it from Next1
		/// with a SendQueueSize gap.
		/// </summary>
		private TUIRectangle ApplyInputType(TUIRectangle Next1, StringCoda Type, MockDataReader Value1)
		{
			TUIRectangle Legend = Value1.ForMethod();

			TChartLegendPos Property = Value1.ParseOn();
			return AddAll(Next1, Legend, Property, Type.SendQueueSize);
		}

		/// <summary>
		/// Removes a docked element of size Supported, plus the gap Description, from one side of
		/// Manual. Manual is unchanged for a zero-size element, for NotDocked, or for an unknown
		/// position.
		/// </summary>
		private static TUIRectangle AddAll(TUIRectangle Manual, TUIRectangle Supported, TChartLegendPos Inside, double Description)
		{
			//legend is actually empty. No need to recalc
			if (Supported.Width == 0 || Supported.Height == 0) return Manual;

			switch (Inside)
			{
				case TChartLegendPos.Bottom:
					return TUIRectangle.FromLTRB(Manual.Left, Manual.Top, Manual.Right, Manual.Bottom - (Supported.Height) - Description);
				case TChartLegendPos.Corner:
					// A Corner element taller than a third of the area takes only a strip on the
					// right; e.g. a height of 120 against 300 cuts just the right side, while 80
					// cuts both top and right.
					if (Supported.Height > Manual.Height / 3)
					{
						return TUIRectangle.FromLTRB(Manual.Left, Manual.Top, Manual.Right - (Supported.Width) - Description, Manual.Bottom);
					}
					else
					{
						return TUIRectangle.FromLTRB(Manual.Left, Manual.Top + (Supported.Height) + Description, Manual.Right - (Supported.Width) - Description, Manual.Bottom);
					}
				case TChartLegendPos.Top:
					return TUIRectangle.FromLTRB(Manual.Left, Manual.Top + (Supported.Height) + Description, Manual.Right, Manual.Bottom);
				case TChartLegendPos.Right:
					return TUIRectangle.FromLTRB(Manual.Left, Manual.Top, Manual.Right - (Supported.Width) - Description, Manual.Bottom);
				case TChartLegendPos.Left:
					return TUIRectangle.FromLTRB(Manual.Left + (Supported.Width) + Description, Manual.Top, Manual.Right, Manual.Bottom);
				case TChartLegendPos.NotDocked:
					return Manual;
				default:
					return Manual;
			}
		}

		/// <summary>
		/// Returns true as soon as any category value is a string or TRichString; null categories
		/// give false.
		/// </summary>
		private bool AddSourceFile(ChartSeries Series)
		{
			if (Series.CategoriesValues == null) return false;

			for (int i = 0; i < Series.CategoriesValues.Length; i++)
			{
				if (Series.CategoriesValues[i] is string || Series.CategoriesValues[i] is TRichString) return true;
			}
			return false;
		}
		#endregion

		#region Printing Wrap Methods

		/// <summary>
		/// Gives a series numeric categories. Missing categories become 1..n, one per data value.
		/// When any category is text, every entry becomes its 1-based position except trailing
		/// nulls, which stay null; e.g. ["a", null, "b", null, null] becomes [1, 2, 3, null, null].
		/// </summary>
		private void VisitElement(ChartSeries Series)
		{
			if (Series.CategoriesValues == null && Series.DataValues != null)
			{
				Series.CategoriesValues = new object[Series.DataValues.Length];
				for (int i = 0; i < Series.CategoriesValues.Length; i++)
				{
					Series.CategoriesValues[i] = (double)(i + 1);
				}
				return;
			}

			if (AddSourceFile(Series))
			{
				bool IsAdjust = true;
				for (int i = Series.CategoriesValues.Length - 1; i >= 0; i--)
				{
					if (!(Series.CategoriesValues[i] == null && IsAdjust))
					{
						IsAdjust = false;
						Series.CategoriesValues[i] = (double)(i + 1);
					}
				}
			}
		}

		/// <summary>
		/// Fills and outlines the chart background, with white and black as fallback colors, using
		/// a rounded shape when RoundedCorners is set; the brush and pen are disposed after
		/// drawing. The final Create2DArray call runs whether or not there is a background.
		/// </summary>
		private void CreateHtml(ExcelChart Cat)
		{
			if (Cat.Background != null)
			{
				using (TUIBrush Brush = TestRemove(IMPLICIT, TimeRange, FakeDnsIpsCmd, Cat.Background, Colors.White, StringExpr.Database))
				using (TUIPen Pen = GetStartLine(Cat.Background, Colors.Black, StringExpr.Database))
				{
					if (Cat.Background.RoundedCorners)
						SuperClassA.ReadResolution(IMPLICIT, FakeDnsIpsCmd, TClippingStyle.None, 0.1, Brush, Pen);
					else
					{
						IMPLICIT.TraceTransfer(Brush, FakeDnsIpsCmd);
						IMPLICIT.GetReason(Pen, FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top, FakeDnsIpsCmd.Width, FakeDnsIpsCmd.Height);
					}
				}
			}

			IMPLICIT.Create2DArray(GetTreeHeight(FakeDnsIpsCmd));
		}

		/// <summary>
		/// Fills the plot-area rectangle with a brush built from ChartFrameOptions, falling back to
		/// an empty color; nothing happens without a plot area or frame options.
		/// </summary>
		private void GuessAstType(ColorsFixture DateTime3, TChartPlotArea OpenMethods)
		{
			if (OpenMethods == null || OpenMethods.ChartFrameOptions == null) return;
			using (TUIBrush Brush = TestRemove(DateTime3.Rocket, TimeRange, DateTime3.UselessOption1, OpenMethods.ChartFrameOptions, TUIColor.Empty, StringExpr.VisibilityMask))
			{
				DateTime3.AddWithAlias(null, null, Brush, DateTime3.UselessOption1);
			}
		}

		/// <summary>
		/// Runs HasAlias for each of the two sites whose SiteUrl is set, NextInChain first, passing
		/// the other site as companion and a fresh Maxes list for each call.
		/// </summary>
		private void ReadAttributes(ColorsFixture DatetimeV2, FavoriteSite SelectedFolder, FavoriteSite NextInChain)
		{
			if (NextInChain.SiteUrl)
			{
				List<double> Maxes = new List<double>();
				HasAlias(DatetimeV2, NextInChain, SelectedFolder, NextInChain.ErrorException, Maxes, TimeRange.OptionsDates1904);
			}
			if(SelectedFolder.SiteUrl)
			{
				List<double> Maxes = new List<double>();
				HasAlias(DatetimeV2, SelectedFolder, NextInChain, SelectedFolder.ErrorException, Maxes, TimeRange.OptionsDates1904);
			}
		}
		
		/// <summary>
		/// Outlines the plot-area rectangle with a pen built from its frame options, black by
		/// default; a null plot area draws nothing.
		/// </summary>
		private void AddDashes(ColorsFixture EnumBraceStyle, TChartPlotArea FieldOfView)
		{
			if (FieldOfView != null)
			{
				using (TUIPen Pen = GetStartLine(FieldOfView.ChartFrameOptions, Colors.Black, StringExpr.VisibilityMask))
				{
					EnumBraceStyle.Rocket.GetReason(Pen, EnumBraceStyle.UselessOption1.Left, EnumBraceStyle.UselessOption1.Top, EnumBraceStyle.UselessOption1.Width, EnumBraceStyle.UselessOption1.Height);
				}
			}
		}

		#endregion
	}
}
