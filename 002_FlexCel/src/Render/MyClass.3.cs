/*
 * Lays out, formats and draws the labels of a chart axis. VisitAccessor builds a grid of cells
 * (text in Volatiles, color in SetState) from the source data array, and gets each cell's text
 * through DoCallback, RequestAsync and OnDeleted. OnFirstStart then gives every cell in a line the
 * same extent and stacks the lines with growing offsets. ExcludeMethods, EmitOperation and
 * GetConsumerKey then paint backgrounds, text and grid lines over that grid, and each skips cells
 * whose Volatiles is null or empty. SetScriptSite handles one label at a time, and passes the text
 * and color of the next label forward through its ref parameters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using FlexCel.Core;

namespace FlexCel.Render
{


	internal partial class MyClass : BooleanExpr
	{

		/// <summary>
		/// Works on each column index from the second-to-last down to 0. It finds the largest
		/// height (IsSharedKey) or width of IsShadowing among the non-empty cells of that column
		/// and gives every non-empty cell that extent. It then moves the cells by the running
		/// offset MemberName. For example, with lines of extent 12 and 10 and a gap of 3, the first
		/// line processed moves by 0 and the next by 15, after which the offset is 28.
		/// </summary>
		private void OnFirstStart(bool AXFormats, bool IsSharedKey, BsonBoolean[,] RecentData, FlexCel.Core.TUIFont LineTotal, FlexCel.Core.TUISize Siblings)
		{
			// Running distance from the first line processed; it only grows after a line that has
			// content.
			double MemberName = 0;

			// Gap between stacked lines: the size height minus two metrics of the font.
			double RequestString = Siblings.Height - IMPLICIT.ReplaceWith(LineTotal) - IMPLICIT.TestNormal(LineTotal);

			// The last index of dimension 1 is never visited, and with a single column the loop
			// does not run at all.
			for (int j = RecentData.GetLength(1) - 2; j >= 0; j--) //We do each line from bottom to top alligning all elements in the line first
			{
				// Stays 0 when every cell in this line is empty.
				double Count = 0;
				for (int i = 0; i < RecentData.GetLength(0); i++)
				{
					if (i < RecentData.GetLength(0))
					{
						if (!string.IsNullOrEmpty(RecentData[i, j].Volatiles))
						{
							if (IsSharedKey)
							{
								if (RecentData[i, j].IsShadowing.Height > Count)
									Count = RecentData[i, j].IsShadowing.Height;
							}
							else
							{
								if (RecentData[i, j].IsShadowing.Width > Count)
									Count = RecentData[i, j].IsShadowing.Width;
							}
						}
					}
				}
				// A second pass is needed because every cell must see the final Count of the whole
				// line before it is resized.
				for (int i = 0; i < RecentData.GetLength(0); i++)
				{
					if (i < RecentData.GetLength(0))
					{
						if (!string.IsNullOrEmpty(RecentData[i, j].Volatiles))
						{
							if (IsSharedKey)
							{
								// AXFormats picks the sign of the shift. In the vertical case it
								// is added to Y, while the horizontal branch subtracts it from X.
								double Target = AXFormats ? MemberName : -MemberName;
								RecentData[i, j].SutProvider.Height = Count;
								RecentData[i, j].SutProvider.Y += Target;
								RecentData[i, j].IsShadowing.Height = Count;
								// The same shift is passed as the y component to
								// GeocodePoint.DeleteArea, together with the cell's two arrays, so
								// IsShadowing moves by the amount added to SutProvider.Y.
								GeocodePoint.DeleteArea(ref RecentData[i, j].IsShadowing, RecentData[i, j].LPTStr, RecentData[i, j].CryptoKeyStore, 0, Target);
							}
							else
							{
								double Target = AXFormats ? MemberName : -MemberName;
								RecentData[i, j].SutProvider.Width = Count;
								RecentData[i, j].SutProvider.X -= Target;
								RecentData[i, j].IsShadowing.Width = Count;
								// Here the shift goes in as x, negated to match the X -= Target
								// above.
								GeocodePoint.DeleteArea(ref RecentData[i, j].IsShadowing, RecentData[i, j].LPTStr, RecentData[i, j].CryptoKeyStore, -Target, 0);
							}
						}
					}
				}

				// Lines with no text add neither their extent nor the gap.
				if (Count > 0)
					MemberName += Count + RequestString;
			}
		}

		/// <summary>
		/// Visits the same cells as OnFirstStart and hands each non-empty cell's SutProvider to
		/// Unnamed. Unnamed paints it with the brush only for an opaque background that overlaps
		/// NextActionTime.
		/// </summary>
		private void ExcludeMethods(FavoriteSite FloatValue, FlexCel.Core.TUIRectangle NextActionTime, ColorsFixture ControlWorkQ, BsonBoolean[,] WeeklyToken, FlexCel.Core.TUIBrush AsBsonMaxKey)
		{
			for (int j = WeeklyToken.GetLength(1) - 2; j >= 0; j--) //We do each line from bottom to top alligning all elements in the line first
			{
				for (int i = 0; i < WeeklyToken.GetLength(0); i++)
				{
					BsonBoolean val = WeeklyToken[i, j];
					if (i < WeeklyToken.GetLength(0))
					{
						if (!string.IsNullOrEmpty(val.Volatiles))
						{
							Unnamed(ControlWorkQ, NextActionTime, FloatValue, AsBsonMaxKey, WeeklyToken[i, j].SutProvider);
						}
					}
				}
			}
		}

		/// <summary>
		/// Draws the text of every non-empty cell. RunningSince selects 0 degrees with centered and
		/// top alignment; otherwise the text is at 90 degrees, left aligned and vertically
		/// centered. The cell's IsShadowing fills several rectangle arguments of CollapseLines, and
		/// the cell supplies its color, measured data and line arrays.
		/// </summary>
		private void EmitOperation(FlexCel.Core.TUIFont ShowArguments, FlexCel.Core.TUITextDecoration NavPage2, FlexCel.Core.TUIRectangle Authenticator, FlexCel.Core.InputModel TriggerFlags, ColorsFixture ContinueLabel, BsonBoolean[,] DbAccessor, bool RunningSince)
		{
			for (int j = DbAccessor.GetLength(1) - 2; j >= 0; j--) //We do each line from bottom to top alligning all elements in the line first
			{
				for (int i = 0; i < DbAccessor.GetLength(0); i++)
				{
					BsonBoolean val = DbAccessor[i, j];
					if (i < DbAccessor.GetLength(0))
					{
						if (!string.IsNullOrEmpty(val.Volatiles))
						{
							FlexCel.Core.TUIRectangle visibleRect = val.IsShadowing;
							double degrees = RunningSince ? 0 : 90;
							FlexCel.Core.THFlxAlignment halign = RunningSince ? THFlxAlignment.center : THFlxAlignment.left;
							FlexCel.Core.TVFlxAlignment valign = RunningSince ? TVFlxAlignment.top :TVFlxAlignment.center;
							// ExceptionTest2 is paired with AsNotFound in the finally block, so
							// the pairing holds even when CollapseLines throws.
							IMPLICIT.ExceptionTest2();
							try
							{
								GeocodePoint.CollapseLines(TimeRange, ContinueLabel.Rocket, TriggerFlags, Vruler, CompiledType, DbAccessor[i, j].IsShadowing, Authenticator, 
								visibleRect, DbAccessor[i, j].IsShadowing, 0, halign, valign, degrees, DbAccessor[i, j].SetState, 
									new TaggerFactory(TFlxFontStyles.None), DbAccessor[i, j].ExternAliases, DbAccessor[i, j].GetText, ShowArguments, NavPage2, 
									DbAccessor[i, j].MdFamANDAssem, DbAccessor[i, j].LPTStr, DbAccessor[i, j].CryptoKeyStore);
							}
							finally
							{
								IMPLICIT.AsNotFound();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Draws grid lines that run from axisValue to the far edge of each non-empty cell. When
		/// Colorizer is set, the line sits at a constant first coordinate taken from the cell's
		/// left edge. Otherwise it sits at a constant second coordinate taken from the bottom edge.
		/// ValuesAdded makes sure each position is drawn only once, and after the first column the
		/// outer edges of HmacProvider get lines as well.
		/// </summary>
		private void GetConsumerKey(FlexCel.Core.TUIRectangle HmacProvider, bool LastYYValue, FavoriteSite Jobdatamap, FavoriteSite ShouldShow, ColorsFixture CastTypeToken, BsonBoolean[,] Steppers, double IsManaged)
		{
			double axisValue = CastTypeToken.IsMinima(Jobdatamap, ShouldShow, IsManaged, !Jobdatamap.Colorizer);
			// Positions are compared as exact doubles, so two values that differ only by rounding
			// both get drawn.
			HashSet<double> ValuesAdded = new HashSet<double>();
			// The pen is disposed when the using block ends, after every line has been drawn.
			using (TUIPen pen = ImportLessFile(Jobdatamap.CalendarAPI))
			{
				// With only one column the loop body never runs, so the edge lines of the j == 0
				// block are skipped as well.
				for (int j = 0; j < Steppers.GetLength(1) - 1; j++) //we do not draw grid lines after the first column (they are on previous column), but we must draw axis for start and ending columns.
				{
					for (int i = 0; i < Steppers.GetLength(0); i++)
					{
						if (i < Steppers.GetLength(0))
						{
							if (!string.IsNullOrEmpty(Steppers[i, j].Volatiles))
							{
								if (Jobdatamap.Colorizer)
								{
										// IsMinima maps the cell's left edge to a drawing
										// position; the final true matches the Colorizer
										// orientation.
										double nCol = CastTypeToken.IsMinima(Jobdatamap, ShouldShow, Steppers[i, j].IsShadowing.Left, true);
								if (!ValuesAdded.Contains(nCol))
								{
									ValuesAdded.Add(nCol);
									double x2 = axisValue;
									double y2 = LastYYValue ? Steppers[i, j].IsShadowing.Bottom : Steppers[i, j].IsShadowing.Top;
									// The first and third coordinates are both nCol, so the line
									// keeps a constant first coordinate from axisValue to the
									// cell's bottom or top edge.
									CastTypeToken.Rocket.IsClsCompliant(pen, nCol, x2, nCol, y2);
								}
							}
							else
							{
								double nCol = CastTypeToken.IsMinima(Jobdatamap, ShouldShow, Steppers[i, j].IsShadowing.Bottom, false);
								if (!ValuesAdded.Contains(nCol))
								{
									ValuesAdded.Add(nCol);
									double x2 = axisValue;
									double y2 = LastYYValue ? Steppers[i, j].IsShadowing.Left : Steppers[i, j].IsShadowing.Right;
									// Here the second and fourth coordinates are nCol, so the line
									// keeps a constant second coordinate.
									CastTypeToken.Rocket.IsClsCompliant(pen, x2, nCol, y2, nCol);
								}								
							}
							}
						}
					}

					// Runs once, after the cells of the first column. Edge values are taken from
					// HmacProvider as they are, without IsMinima, and an edge is skipped if a cell
					// line already used the same value.
					if (j == 0)
					{
						// Looks in column 0, rows 1 onward, for the first positioned cell; its
						// edge is where the outer lines end.
						FlexCel.Core.TUIRectangle tr = GetNewOffset(Jobdatamap.Colorizer, HmacProvider, Steppers, 0, 0);
						if (Jobdatamap.Colorizer)
						{
							double cord = LastYYValue ? tr.Bottom : tr.Top;
							double cody = axisValue;
							if (!ValuesAdded.Contains(HmacProvider.Left))
							{
								CastTypeToken.Rocket.IsClsCompliant(pen, HmacProvider.Left, cody, HmacProvider.Left, cord);
								ValuesAdded.Add(HmacProvider.Left);
							}
							if (!ValuesAdded.Contains(HmacProvider.Right))
							{
								CastTypeToken.Rocket.IsClsCompliant(pen, HmacProvider.Right, cody, HmacProvider.Right, cord);
								ValuesAdded.Add(HmacProvider.Right);
							}
						}
						else
						{
							double cord = LastYYValue ? tr.Left : tr.Right;
							double cody = axisValue;
							if (!ValuesAdded.Contains(HmacProvider.Top))
							{
								CastTypeToken.Rocket.IsClsCompliant(pen, cody, HmacProvider.Top, cord, HmacProvider.Top);
								ValuesAdded.Add(HmacProvider.Top);
							}
							if (!ValuesAdded.Contains(HmacProvider.Bottom))
							{
								CastTypeToken.Rocket.IsClsCompliant(pen, cody, HmacProvider.Bottom, cord, HmacProvider.Bottom);
								ValuesAdded.Add(HmacProvider.Bottom);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Scans rows after FaultedReason and, in each row, columns from IsFreeOfCharge down to 0.
		/// It returns the IsShadowing of the first cell that ToClrType does not reject. For
		/// example, with 0 and 0 it checks [1,0], [2,0] and so on. If no cell qualifies, it returns
		/// a zero-size rectangle at the bottom-right (CanSet) or top-left corner of ReadOnly.
		/// </summary>
		private FlexCel.Core.TUIRectangle GetNewOffset(bool CanSet, FlexCel.Core.TUIRectangle ReadOnly, BsonBoolean[,] Dimensions, int FaultedReason, int
 IsFreeOfCharge)
		{
			for (int i = FaultedReason + 1; i < Dimensions.GetLength(0); i++)
			{
				for (int j = IsFreeOfCharge; j >= 0; j--)
				{
					if (!ToClrType(Dimensions[i, j], CanSet)) 
						return Dimensions[i, j].IsShadowing;
				}
			}
			if (CanSet) return new FlexCel.Core.TUIRectangle(ReadOnly.Right, ReadOnly.Bottom, 0, 0);
			return new FlexCel.Core.TUIRectangle(ReadOnly.Left, ReadOnly.Top, 0, 0);
		}

		/// <summary>
		/// Counts a cell as unusable when its text is null or empty, or when its Left (CorModule2)
		/// or Top is exactly 0.
		/// </summary>
		private bool ToClrType(BsonBoolean SmtpPort, bool CorModule2)
 		{
			if (string.IsNullOrEmpty(SmtpPort.Volatiles)) return true;
			if (CorModule2 && SmtpPort.IsShadowing.Left == 0) return true;
			if (!CorModule2 && SmtpPort.IsShadowing.Top == 0) return true;
			return false;
		}

		/// <summary>
		/// For row DefaultObject, columns 0 to RankCode - 1, replaces each non-empty cell's
		/// IsShadowing with a zero-size rectangle at the midpoint of the two values. The midpoint
		/// goes on x when Colorizer is set, otherwise on y; for example, 10 and 30 give 20. A row
		/// index out of range does nothing, and RankCode must not exceed the column count.
		/// </summary>
		private void IdentityTest2(FavoriteSite HandlerEnd, int RankCode, int DefaultObject, BsonBoolean[,] StrokeShape, double XamlSource, double NoConflicts)
		{
			for (int j = 0; j < RankCode; j++)
			{
				if (DefaultObject < StrokeShape.GetLength(0))
				{
					if (!string.IsNullOrEmpty(StrokeShape[DefaultObject, j].Volatiles))
					{
						if (HandlerEnd.Colorizer)
							StrokeShape[DefaultObject, j].IsShadowing = new FlexCel.Core.TUIRectangle((XamlSource + NoConflicts) / 2, 0, 0, 0);
						else
							StrokeShape[DefaultObject, j].IsShadowing = new FlexCel.Core.TUIRectangle(0, (XamlSource + NoConflicts) / 2, 0, 0);
					}
				}
			}
		}

		/// <summary>
		/// Builds the cell grid with the same shape as AsyncWaitEvent, but only when DequeueBatch
		/// allows it; otherwise the grid is null. Each cell gets its text and color from
		/// DoCallback, with "\n" as the separator and StringValue as the step.
		/// </summary>
		private bool VisitAccessor(FavoriteSite InnerText, double StringValue, double OpenFileImpl, out BsonBoolean[,] CanInvoke)
		{
			bool LoadFile = DequeueBatch(InnerText);
			CanInvoke = null;
			if (LoadFile)
			{
				CanInvoke = new BsonBoolean[InnerText.AsyncWaitEvent.GetLength(0), InnerText.AsyncWaitEvent.GetLength(1)];

				for (int i = 0; i < InnerText.AsyncWaitEvent.GetLength(0); i++)
				{
					for (int j = 0; j < InnerText.AsyncWaitEvent.GetLength(1); j++)
					{						
						int ValueMs;
						// ResetImports only looks at the row index, so a skipped row leaves every
						// cell in it unassigned.
						if (ResetImports(InnerText, i, out ValueMs))
							continue;

						FlexCel.Core.TUIColor FontColor;
						string PositionName;
						DoCallback(InnerText, i, j, "\n", (double)StringValue, out FontColor, out PositionName);
						CanInvoke[i, j] = new BsonBoolean();
						CanInvoke[i, j].Volatiles = PositionName;
						CanInvoke[i, j].SetState = FontColor;
					}
				}
			}
			return LoadFile;
		}

		/// <summary>
		/// Returns true when the label at PresetValues should be skipped. That happens when there
		/// are no label options or the position is None, when labels depend on a visible axis line
		/// that is missing, or when the index is not a multiple of LabelFrequency. With a frequency
		/// of 3, indices 0, 3 and 6 are kept. Section starts at 1, and a frequency of 0 or below
		/// filters nothing.
		/// </summary>
		private static bool ResetImports(FavoriteSite LinesRenderer, int PresetValues, out int Section)
 		{
			Section = 1;
			if (LinesRenderer.InternalError == null || LinesRenderer.InternalError.LabelPosition == TLabelPosition.None) return true;
			if (LinesRenderer.CalendarAPI != null && LinesRenderer.CalendarAPI.DoNotDrawLabelsIfNotDrawingAxis)
			{
				if (LinesRenderer.CalendarAPI.MainAxis == null 
					|| LinesRenderer.CalendarAPI.MainAxis.Line == null 
					|| !LinesRenderer.CalendarAPI.MainAxis.Line.HasLine) return true;
			}
			if (LinesRenderer.Cancelled != null) Section = LinesRenderer.Cancelled.LabelFrequency;
			if (Section > 0 && PresetValues % Section != 0) return true;
			return false;
		}

		/// <summary>
		/// Lays out and draws the single label at index COMPLETED, and must be called in increasing
		/// index order with the same ref variables. On return, Basename holds this label's text,
		/// while PublicAccess and CatchToken hold the next label's text and color. A later call
		/// uses those values instead of looking the text up again.
		/// </summary>
		private void SetScriptSite(ColorsFixture IsOneInteger, FlexCel.Core.InputModel TimeExecution, FlexCel.Core.TUIRectangle LineEnding, FlexCel.Core.TUIRectangle SelectLambda, FavoriteSite CursorId, FavoriteSite SaveAll, FlexCel.Core.TUIBrush Unread, double Reverse, bool NavigateToData, FlexCel.Core.TUIFont LockStatement, FlexCel.Core.TUITextDecoration ExportedTypes, FlexCel.Core.TUISize IsObjectId, double StaticProperty, int COMPLETED, int SpaRoom6, double IsInUpdate, double TargetObject, ref string Basename, ref string PublicAccess, ref FlexCel.Core.TUIColor CatchToken, bool IncludeLength)
		{
			int IterationObject;
			// Skipped indices return before any of the ref state is touched.
			if (ResetImports(CursorId, COMPLETED, out IterationObject)) return;

			// rtl is true when exactly one of NavigateToData and SaveAll.PathInfo is true.
			bool rtl = (NavigateToData != SaveAll.PathInfo);
			FlexCel.Core.TUIColor FontColor1;
			string PositionName1;

			// The separator also sets the column order in RequestAsync: a single space keeps
			// columns in forward order, and newline reverses them.
			string  Spc = CursorId.IsInUse ? (" ")  : ("\n");

			// Only the first label computes its own text; later labels reuse the text the previous
			// call read ahead.
			if(COMPLETED == 0)
			{
				DoCallback(CursorId, COMPLETED, SpaRoom6,Spc, IsInUpdate, out FontColor1, out PositionName1);
			}
			else
			{
				PositionName1 = PublicAccess;
				FontColor1 = CatchToken;
			}

			// Reads ahead one step. With a step of 2 and COMPLETED 4, this fetches label 6.
			DoCallback(CursorId, COMPLETED + IterationObject, SpaRoom6, Spc, IsInUpdate, out CatchToken, out PublicAccess);										

			FlexCel.Core.THFlxAlignment halign = THFlxAlignment.center;
			// Defaults when Colorizer is set: centered horizontally, and top or bottom depending
			// on NavigateToData. The branch below swaps this to right or left with vertical
			// centering.
			FlexCel.Core.TVFlxAlignment valign = NavigateToData ? TVFlxAlignment.top : TVFlxAlignment.bottom;
			if(!CursorId.Colorizer)
			{
				halign = NavigateToData ? THFlxAlignment.right :THFlxAlignment.left;
				valign = TVFlxAlignment.center;
			}


			#region DoText

			bool IsMessage, IsExpr;
			// rg is the explicit rotation when one is set (IsExpr true), otherwise IsSize's
			// fallback.
			int rg = SetupAsset(CursorId, out IsExpr);

			bool Detailing;


			// Target starts at half the margin, which anchors centered text; the rotation cases
			// move it to 0 or to the full margin.
			double TextMargin = Math.Abs(TargetObject);			

			double Target = TextMargin / 2;


			// TextDegrees is forced to 0 when IsInUse, but Degrees is still used for the second
			// branch, sin/cos and drawing.
			double Degrees = PageHandler.ToStreamHead(rg, out Detailing, false);

			double TextDegrees = CursorId.IsInUse ? 0 : Degrees;

			if (CursorId.Colorizer)
			{
				if (TextDegrees != 90 && TextDegrees != -90)
				{
					// For example, with 45 degrees, rtl false and ModifierTable false,
					// RotatedBackward is true, so the second branch picks left alignment with
					// Target 0.
					bool RotatedForward = TextDegrees > 0 && rtl || TextDegrees < 0 && !rtl;
					bool RotatedBackward = TextDegrees > 0 && !rtl || TextDegrees < 0 && rtl;
					if (RotatedForward && !CursorId.ModifierTable || RotatedBackward && CursorId.ModifierTable)
					{
						halign = THFlxAlignment.right;
						Target = TextMargin;
					}
					else if (RotatedForward && CursorId.ModifierTable || RotatedBackward && !CursorId.ModifierTable)
					{
						halign = THFlxAlignment.left;
						Target = 0;
					}
				}
				else if (!NavigateToData)
				{
					// Upright rotations of ±90 anchor at the bottom when NavigateToData is false.
					valign = TVFlxAlignment.bottom;
				}
			}
			else if (Degrees != 90 && Degrees != -90)
			{
				// Mirrors the logic above on the vertical axis, using Degrees.
				bool RotatedForward = Degrees > 0 && rtl || Degrees < 0 && !rtl;
				bool RotatedBackward = Degrees > 0 && !rtl || Degrees < 0 && rtl;
				if (RotatedForward && !CursorId.ModifierTable || RotatedBackward && CursorId.ModifierTable)
				{
					valign = TVFlxAlignment.top;
					Target = 0;
				}
				else if (RotatedForward && CursorId.ModifierTable || RotatedBackward && !CursorId.ModifierTable)
				{
					valign = TVFlxAlignment.bottom;
					Target = TextMargin;
				}
			}
			else if (!NavigateToData)
			{
				// A ±90 rotation on this axis anchors at the right when NavigateToData is false.
				halign = THFlxAlignment.right;
			}

			double sin = Math.Sin(Degrees * Math.PI/180);
			double cos = Math.Cos(Degrees * Math.PI/180);

			// These start values are adjusted by ResolveLayout and EntrySet.
			CorTokenType hAlign1 = CorTokenType.TryReadString;
			TChartContext vAlign1 = TChartContext.WriteRes;
			PageHandler.ResolveLayout(halign, ref hAlign1, out IsMessage);
			PageHandler.EntrySet(valign, Degrees, ref vAlign1);

			// MaxLines starts at the label step and is passed to TryReadFirst.
			int MaxLines = IterationObject;

			FlexCel.Core.TUIRectangle rwithText1 = TryReadFirst(IsOneInteger, TimeExecution, LineEnding, SelectLambda, CursorId, SaveAll, Reverse, LockStatement, IsObjectId, StaticProperty, rtl, MaxLines, Target, TextMargin, PositionName1, Degrees, Detailing,COMPLETED, out FlexCel.Core.NodeType runs, out FlexCel.Core.TUISize sizeText, out AARole economy, out ToolBarLabel inner1);

			// Only when neither neighbour has text and every label is shown is the text measured a
			// second time, allowing up to 4 lines.
			if (economy.KeyWhitelist && string.IsNullOrEmpty(Basename) && string.IsNullOrEmpty(PublicAccess) && IterationObject == 1)
			{
				MaxLines = 4;
				rwithText1 = TryReadFirst(IsOneInteger, TimeExecution, LineEnding, SelectLambda, CursorId, SaveAll, Reverse, LockStatement, IsObjectId, StaticProperty, rtl, MaxLines, Target, TextMargin, PositionName1, Degrees, Detailing, COMPLETED, out runs, out sizeText, out economy, out inner1);				
			}


			// Basename is updated after the retry check, so that check still saw the previous
			// label's text.
			Basename = PositionName1;

			// Nothing is drawn when measurement produced no content; the ref state has already
			// moved on.
			if (economy.Count <= 0) return;

			// Setting DoAddTask changes what IsSize returns as the rotation on later calls. Once
			// it is 45, this branch is not taken again.
			if (economy.KeyWhitelist && !IsExpr && CursorId.DoAddTask != 45 && IncludeLength)
			{
				CursorId.DoAddTask = 45; 
				return;
			}

			double[] RowOrigin;
			double[] CustomProvider;
			// WriteHeader returns the text rectangle and fills the per-line arrays that the shifts
			// below move together with it.
			FlexCel.Core.TUIRectangle TextLimit = GeocodePoint.WriteHeader(out RowOrigin, out CustomProvider, runs, vAlign1, ref hAlign1, 0, Degrees, rwithText1, 0, sizeText, IsMessage, Detailing, sin, cos, economy, TimeRange.Linespacing, valign, false);

             
			// Applies the position shift from InState before the first bounds update.
			TextLimit = InState(CursorId, NavigateToData, IsObjectId, TextLimit, rwithText1, ref RowOrigin, ref CustomProvider, COMPLETED);


			// Alternate collects bounds before GetBaseImage's adjustment, and EnglishOnly collects
			// them after it.
			TestScope(ref CursorId.Alternate, TextLimit);

			TextLimit = GetBaseImage(IsOneInteger, CursorId, SaveAll, TextLimit, economy, sin, cos, ref RowOrigin, ref CustomProvider);

			// Paints the opaque background behind the text before the text is drawn over it.
			Unnamed(IsOneInteger, LineEnding, CursorId, Unread, TextLimit);

			TestScope(ref CursorId.EnglishOnly, TextLimit);
			GeocodePoint.CollapseLines(TimeRange, IsOneInteger.Rocket, TimeExecution, Vruler, CompiledType, TextLimit, LineEnding, TextLimit, TextLimit, 0, halign, valign, Degrees, FontColor1, new TaggerFactory(FlexCel.Core.TFlxFontStyles.None), sizeText, economy, LockStatement, ExportedTypes, inner1, RowOrigin, CustomProvider);

			#endregion


		}

		/// <summary>
		/// Fills TokenEndpoint with the brush only for an opaque background and only when it
		/// overlaps ValueToCompare. The comparisons are strict, so rectangles that merely touch are
		/// not painted.
		/// </summary>
		private static void Unnamed(ColorsFixture MessageCount, FlexCel.Core.TUIRectangle ValueToCompare, FavoriteSite
 ResultPath, FlexCel.Core.TUIBrush HasEvents, FlexCel.Core.TUIRectangle TokenEndpoint)
		{
			if (ResultPath.InternalError == null || ResultPath.InternalError.BackgroundMode != TBackgroundMode.Opaque) return;

			//if bg is opaque, we need to draw an opaque rectangle over each axis that is being redrawn again so text is not drawn twice.
			if (TokenEndpoint.Right > ValueToCompare.Left && TokenEndpoint.Left < ValueToCompare.Right
				&& TokenEndpoint.Top < ValueToCompare.Bottom && TokenEndpoint.Bottom > ValueToCompare.Top)
			{
				MessageCount.Rocket.TraceTransfer(HasEvents, TokenEndpoint);
			}
		}

		/// <summary>
		/// With Colorizer and IsInUse, label 0 moves up by its full height. Other labels move up by
		/// half their height and sideways by half their width, in AxisDir for the first half of the
		/// N labels and the opposite way for the second half. With N = 8, label 2 goes one way,
		/// label 5 the other, and label 4 does not move. Otherwise the shift is the rectangle's
		/// extent plus 1.6 times the size height, or twice the size width.
		/// </summary>
		private static FlexCel.Core.TUIRectangle InState(FavoriteSite CreditText, bool

 HttpServer, FlexCel.Core.TUISize IsElevated, FlexCel.Core.TUIRectangle NewImageHeight, FlexCel.Core.TUIRectangle TotalBytes, ref double[] IsStarted, ref double[] AlwaysVisible, int SpanColor)
		{
			FlexCel.Core.TUIRectangle NewOffset = NewImageHeight;
			if (CreditText.Colorizer && CreditText.IsInUse)
			{
				if (SpanColor == 0)
					GeocodePoint.DeleteArea(ref NewOffset, IsStarted, AlwaysVisible, 0, -NewImageHeight.Height);
				else
				{
					double N = CreditText.CharRight - CreditText.GeneratorLock + 1;
					double AxisDir = CreditText.ModifierTable ? -1 : 1;

					if (SpanColor * 2 < N)
						GeocodePoint.DeleteArea(ref NewOffset, IsStarted, AlwaysVisible, AxisDir * NewImageHeight.Width / 2, -NewImageHeight.Height / 2);
					else if (SpanColor * 2 > N)
						GeocodePoint.DeleteArea(ref NewOffset, IsStarted, AlwaysVisible, -AxisDir * NewImageHeight.Width / 2, -NewImageHeight.Height / 2);
				}
			}
			else
			{
				if (CreditText.Colorizer && !HttpServer)
					GeocodePoint.DeleteArea(ref NewOffset, IsStarted, AlwaysVisible, 0, -TotalBytes.Height - 1.6 * IsElevated.Height);
				if (!CreditText.Colorizer && HttpServer)
					GeocodePoint.DeleteArea(ref NewOffset, IsStarted, AlwaysVisible, -TotalBytes.Width - 2 * IsElevated.Width, 0);
			}

			return NewOffset;
		}

		/// <summary>
		/// Returns the rectangle unchanged when IsInUse and either Colorizer is set or the drawing
		/// target is a Model3. With ModifierTable it mirrors the rectangle inside wb; for example,
		/// wb 0 to 100 moves a rectangle at 10 to 30 to 70 to 90. When IsInUse is false,
		/// PrimitiveTypes adjusts it if either ModifierTable is set.
		/// </summary>
		private static FlexCel.Core.TUIRectangle GetBaseImage(ColorsFixture MsDateLocal, FavoriteSite ExternalTcpIp, FavoriteSite IsInternal, FlexCel.Core.TUIRectangle LogOnMode, AARole OmitRootObject, double HeadRevision, double ProxyType, ref double[] WarningAssert, ref double[] VersionMajor)
		{
			FlexCel.Core.TUIRectangle NewOffset = LogOnMode;
			if (ExternalTcpIp.IsInUse)
			{
				if (ExternalTcpIp.Colorizer || MsDateLocal.Rocket is Model3) return NewOffset;
				if (ExternalTcpIp.ModifierTable)
				{
					FlexCel.Core.TUIRectangle wb = MsDateLocal.UselessOption1;
					double top = wb.Top;
					// Worked example: with wb spanning 0 to 100 and the offset spanning 40 to 60,
					// the shift is 100 + 0 - 100 = 0.
					double newHeight = wb.Bottom + top - NewOffset.Top - NewOffset.Bottom;
					GeocodePoint.DeleteArea(ref NewOffset, WarningAssert, VersionMajor, 0, newHeight);
				}
				return NewOffset;
			}

			if (IsInternal.ModifierTable || ExternalTcpIp.ModifierTable)
				MsDateLocal.PrimitiveTypes(ExternalTcpIp, IsInternal, ref NewOffset, ref WarningAssert, ref VersionMajor, OmitRootObject, HeadRevision, ProxyType);
			return NewOffset;
		}

		/// <summary>
		/// Builds the label rectangle for one of three layouts and measures DateWithAllDay inside
		/// it. With IsInUse, labels sit on a circle around the center of FinallyBlock, starting 2 *
		/// Vruler above its top. The angle is -(index / N) * 2π, so index 1 of 4 gives -π/2, and
		/// ModifierTable reverses it. The other layouts span ThreadStack steps; for example,
		/// ThreadStack 2, IsCheckable 5, Rotate180 10 and ConnectTimeout 100 give a start of 90 and
		/// a span of 20.
		/// </summary>
		private FlexCel.Core.TUIRectangle TryReadFirst(ColorsFixture CompletionTime, FlexCel.Core.InputModel MachineName, FlexCel.Core.TUIRectangle BlargMinus2, FlexCel.Core.TUIRectangle FinallyBlock, FavoriteSite ProgressColour, FavoriteSite MaxColor, double MetaWriteRole, FlexCel.Core.TUIFont Issued, FlexCel.Core.TUISize Actions, double ConnectTimeout, bool SpaRoom7, int ThreadStack, double IsCheckable, double Rotate180, string DateWithAllDay, double Fulltrack, bool Queues, int NewImageWidth, out FlexCel.Core.NodeType VarCallsites, out FlexCel.Core.TUISize PurgingStore, out AARole IsZeroInteger, out ToolBarLabel InnerFormat)
		{
			FlexCel.Core.TUIRectangle Result;
			if (ProgressColour.Colorizer)
			{
				if (ProgressColour.IsInUse)
				{
					FlexCel.Core.TPointF Center = new FlexCel.Core.TPointF((FinallyBlock.Left + FinallyBlock.Right) / 2, (FinallyBlock.Top + FinallyBlock.Bottom) / 2);
					FlexCel.Core.TPointF StartPoint = new FlexCel.Core.TPointF(Center.X, FinallyBlock.Top - 2 * Vruler);
					double N = ProgressColour.CharRight - ProgressColour.GeneratorLock + 1;
					// NewImageWidth is divided by the double N, so the division is not integer
					// division.
					double Angle = -(NewImageWidth / N) * 2 * Math.PI;
					if (ProgressColour.ModifierTable) Angle = -Angle;
					double cos = Math.Cos(Angle);
					double sin = Math.Sin(Angle);
					FlexCel.Core.TPointF LabelPoint = SplitName(Center, sin, cos, StartPoint);
					Result = new FlexCel.Core.TUIRectangle(LabelPoint.X - Rotate180 / 2, LabelPoint.Y, Rotate180, FinallyBlock.Height);
				}
				else
				{
					double Pos = MetaWriteRole;
					// Announce adjusts Pos, which sets where the label height ends.
					CompletionTime.Announce(MaxColor, ref Pos, 0);
					double FontSpace = Actions.Height - IMPLICIT.ReplaceWith(Issued) - IMPLICIT.TestNormal(Issued);
					double LabelTop = MetaWriteRole + FontSpace;
					double LabelHeight = SpaRoom7 ? BlargMinus2.Bottom - (Pos + FontSpace) : Pos - FontSpace - BlargMinus2.Top;
					Result = new FlexCel.Core.TUIRectangle(ConnectTimeout - ThreadStack * IsCheckable, LabelTop, ThreadStack * Rotate180, LabelHeight);
				}
			}
			else
			{
				double Pos = MetaWriteRole;
				// BoolConst adjusts Pos, which sets where the label width ends.
				CompletionTime.BoolConst(MaxColor, ref Pos, 0);
				double LabelWidth = SpaRoom7 ? Pos - Actions.Width - BlargMinus2.Left : BlargMinus2.Right - Pos - Actions.Width;
				Result = new FlexCel.Core.TUIRectangle(MetaWriteRole + Actions.Width, ConnectTimeout - ThreadStack * IsCheckable, LabelWidth, ThreadStack * Rotate180);
			}

			// The text is wrapped with Context reading order, then TestMinusZero measures it
			// against Result.
			VarCallsites = new FlexCel.Core.NodeType(new FlexCel.Core.TRichString(DateWithAllDay), FlexCel.Core.TFlxReadingOrder.Context);
			GeocodePoint.TestMinusZero(CompletionTime.Rocket, MachineName, Vruler, Result, 0, true, Fulltrack, Queues, VarCallsites, Issued, null, out PurgingStore, out IsZeroInteger, out InnerFormat);
			return Result;
		}

		/// <summary>
		/// An explicit rotation from InternalError takes priority, and GroupHeight reports whether
		/// one was set.
		/// </summary>
		private static int SetupAsset(FavoriteSite NotOrdered, out bool GroupHeight)
		{
			int? Rotation = null;
			if (NotOrdered.InternalError != null) Rotation = NotOrdered.InternalError.Rotation;
			GroupHeight = Rotation.HasValue;
			if (!Rotation.HasValue) return IsSize(NotOrdered);
			return Rotation.Value;
		}

		/// <summary>
		/// The fallback rotation is 0 when Colorizer is false, otherwise DoAddTask.
		/// </summary>
		private static int IsSize(FavoriteSite FavoriteTeams)
		{
			if (!FavoriteTeams.Colorizer) return 0;
			return FavoriteTeams.DoAddTask;
		}

		/// <summary>
		/// Grows the bounds to include UserValidator. Each unset side takes the rectangle's value,
		/// and after that Left and Top keep the minimum while Right and Bottom keep the maximum.
		/// For example, bounds 10 to 50 and a rectangle at 5 to 40 give 5 to 50.
		/// </summary>
		private static void TestScope(ref ProactiveModel HasCreatorMaps, FlexCel.Core.TUIRectangle UserValidator)
 		{
			if (!HasCreatorMaps.CheckLinked.HasValue || HasCreatorMaps.CheckLinked.Value > UserValidator.Left) HasCreatorMaps.CheckLinked = UserValidator.Left;
			if (!HasCreatorMaps.Adapter.HasValue || HasCreatorMaps.Adapter.Value > UserValidator.Top) HasCreatorMaps.Adapter = UserValidator.Top;
			if (!HasCreatorMaps.RawMap.HasValue || HasCreatorMaps.RawMap.Value < UserValidator.Right) HasCreatorMaps.RawMap = UserValidator.Right;
			if (!HasCreatorMaps.FileSystemRaw.HasValue || HasCreatorMaps.FileSystemRaw.Value < UserValidator.Bottom) HasCreatorMaps.FileSystemRaw = UserValidator.Bottom;
		}

		/// <summary>
		/// Produces the text and color of label AllowsAmount. The color is the Dark1 theme color
		/// unless label options supply one, and a null Creates is replaced by a default instance.
		/// Without a data array, the value is GeneratorLock + index * step; for example, 10 + 3 * 5
		/// gives 25. With KeyValueForm it is NotRole raised to LastResult + index * step, so 10
		/// with 1 + 2 * 1 gives 1000.
		/// </summary>
		internal override void DoCallback(FavoriteSite Creates, int AllowsAmount, int Aggregator, string MessageOrdinal, double StartTimeOfDay, out FlexCel.Core.TUIColor AddedItems, out string InsertSQL)
		{
			InsertSQL = null;
			AddedItems = TimeRange.GetColorTheme(FlexCel.Core.TThemeColor.Dark1).ToColor(TimeRange);
			if (Creates == null) Creates = new FavoriteSite(1, 1, 1, 1, false, false, false, false);
			if (Creates.InternalError != null)
				AddedItems = Creates.InternalError.LabelColor.ToColor(TimeRange);

			// A per-cell format from OnDeleted takes priority over GetIdentifier.
			string AssignArrays = OnDeleted(Creates, AllowsAmount, Aggregator);
			if (string.IsNullOrEmpty(AssignArrays))
				AssignArrays = GetIdentifier(Creates.OrdinaryUser, Creates.UnaryPlus, Creates, ColorDodgeOp);

			if (Creates.AsyncWaitEvent == null)
			{

				double NodeName = Creates.KeyValueForm ? Math.Pow(Creates.NotRole, Creates.LastResult + AllowsAmount * StartTimeOfDay) : Creates.GeneratorLock + AllowsAmount * StartTimeOfDay;
				// The cast applies to StartTimeOfDay before multiplying, so a step of 2.5 at index
				// 3 gives 6.
				if (Creates.RelativeUri) NodeName = InvertIfAction.TestMongoDB(Creates.GeneratorLock, Creates.ReadAsBytes, (int)StartTimeOfDay * AllowsAmount, TimeRange.OptionsDates1904);

				bool OverflowStart, StartColumnAfter;
				int locDec;
				TAdaptativeFormats FixedFormat;
				FlexCel.Core.TRichString rs = FlexCel.Core.TFlxNumberFormat.LowerBound(NodeName, AssignArrays, ref AddedItems, TimeRange, default(Disable),
					out OverflowStart, out StartColumnAfter, out locDec, out FixedFormat, false);

				// With Convention set, a format that yields decimals is applied to the value
				// divided by 100, while one with no decimals gets "%" appended.
				if (Creates.Convention && locDec > 0)
				{
					rs = FlexCel.Core.TFlxNumberFormat.FormatValue(NodeName / 100, AssignArrays, ref AddedItems, TimeRange, false);
				}

				InsertSQL = rs == null ? string.Empty : rs.ToString(CultureInfo.CurrentCulture);
				if (Creates.Convention && locDec == 0)
					InsertSQL += "%";
				return;				
			}

			RequestAsync(Creates, AllowsAmount, Aggregator, MessageOrdinal, StartTimeOfDay, ref AddedItems, out InsertSQL, AssignArrays);
			return;

		}

		/// <summary>
		/// Reads label text from row n of the data array. A column of 0 or more yields that single
		/// cell, or empty text when the column is out of range. A negative column joins every
		/// column with Converted, in reverse unless Converted is a single space. With three columns
		/// and "\n", the order is 2, 1, 0.
		/// </summary>
		private void RequestAsync(FavoriteSite Counter1, int SpaPackage3, int NoAttendees, String Converted, double IsPublic, ref
 FlexCel.Core.TUIColor BeginRegex, out string ViewName, string ThrowException)
		{
			// The product is truncated, so index 3 with step 0.5 reads row 1.
			int n = (int)(SpaPackage3 * IsPublic);
			if (n >= Counter1.AsyncWaitEvent.GetLength(0))
			{
				ViewName = string.Empty;
				return;
			}
			if (NoAttendees >= 0)
			{
				if (NoAttendees < Counter1.AsyncWaitEvent.GetLength(1))
				{
					ViewName = Native32.LastSearch2(FlexCel.Core.TFlxNumberFormat.FormatValue(Counter1.AsyncWaitEvent[n, NoAttendees], ThrowException, ref BeginRegex, TimeRange));
				}
				else
				{
					ViewName = "";
					return;
				}
			}
			else
			{
				ViewName = "";
				for (int i = 0; i < Counter1.AsyncWaitEvent.GetLength(1); i++)
				{
					int ar = Converted != " " ? (Counter1.AsyncWaitEvent.GetLength(1) - 1 - i) : i;

					// Each column looks up its own format and falls back to GetIdentifier when
					// none is set.
					ThrowException = OnDeleted(Counter1, SpaPackage3, ar);
					if (string.IsNullOrEmpty(ThrowException))
						ThrowException = GetIdentifier(Counter1.OrdinaryUser, Counter1.UnaryPlus, Counter1, ColorDodgeOp);

					if (ViewName != "") ViewName += Converted;
					ViewName += Native32.LastSearch2(FlexCel.Core.TFlxNumberFormat.FormatValue(Counter1.AsyncWaitEvent[n, ar], ThrowException, ref BeginRegex, TimeRange));
				}
			}
		}

		/// <summary>
		/// Returns the stored format at the two indices when CloudSetup or DequeueBatch allows it;
		/// any index past the bounds, or a negative column, gives null.
		/// </summary>
		private string OnDeleted(FavoriteSite IsUnhandled, int FunctionToken, int OrderItem)
		{
			if (!IsUnhandled.CloudSetup && !DequeueBatch(IsUnhandled)) return null;
	
			if (IsUnhandled.EndpointOrder == null) return null;
			if (FunctionToken >= IsUnhandled.EndpointOrder.GetLength(0)) return null;
			if (OrderItem >= IsUnhandled.EndpointOrder.GetLength(1)) return null;
			if (OrderItem < 0) return null;
			
			return IsUnhandled.EndpointOrder[FunctionToken, OrderItem];
		}

		/// <summary>
		/// Does nothing without CalendarAPI. Otherwise it creates a pen from it, passes
		/// RequestedSeats as both rectangles to FreezeInternal, and disposes the pen afterwards.
		/// </summary>
		private void TriggerExists(ColorsFixture LastWarning, FlexCel.Core.TUIRectangle RequestedSeats, FavoriteSite CommandTimeout, FavoriteSite HandlerType, double IsFailed)
		{
			if (CommandTimeout.CalendarAPI != null)
			{
				using (TUIPen pen = ImportLessFile(CommandTimeout.CalendarAPI))
				{
					FreezeInternal(LastWarning, pen, RequestedSeats, RequestedSeats, IsFailed, HandlerType, CommandTimeout, ChunkType.IsAspxSource);
				}
			}
		}
	}
}
