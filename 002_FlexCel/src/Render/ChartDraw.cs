/*
 * Draws chart data labels. For each point it builds the label text from the series name, category,
 * value and percent, then measures and places that text. It draws the label's frame and text, and
 * can draw a leader line back to the point. GuidHeap keeps the series array it was built with and
 * reads inherited drawing state: the canvas ColumnNumber, the bounds PropertyCustom, ColBegin and
 * ReturnTo. SetupProcess drives the work and sends each label through RequiresClaims, which calls
 * LineInserted for the text. The smaller types hold per-point label records keyed by point index,
 * date bucketing of axis values with a sort-order mapping, and point and flag containers.
 */
using System;
using System.Linq;
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Render
{
	/// <summary>
	/// Draws both free-standing labels and per-point data labels over the rectangle held in
	/// PropertyCustom. ForWriter and PopContext can swap the canvas, the Panorama and the bounds,
	/// so one instance can draw again elsewhere.
	/// </summary>
	internal class GuidHeap: QueueItem
	{
		#region Variables
		internal ChartSeries[] CalendarCache; //cache getseries calls, it is called too many times and we know series cannot change while drawing.
		/// <summary>
		/// Used by RequiresClaims to reposition a label and its measured lines when either SubDest2
		/// argument has LeftOperand set.
		/// </summary>
		private Panorama Radius;
		internal const double Horizontal = 5;
		#endregion

		#region Constructor
		internal GuidHeap(ResourceLoader Sensitive, ExcelFile OnFirstWrite, StatsStorage IndentXml, ExcelChart NumberOfYields, TUIRectangle Handle, DateTimeUtils ElementName, double FoldersPath, TChartOptions[] RouteLength, ChartSeries[] Selectors, Panorama EventLog) : base(Sensitive, OnFirstWrite, IndentXml, NumberOfYields, Handle, ElementName, FoldersPath, RouteLength)
        {
			CalendarCache = Selectors;
            Radius = EventLog;
        }

        #endregion
        #region Render
        /// <summary>
        /// Labels that are not linked to a data point are drawn first through SimpleCast. Each
        /// cached series then looks up its label collection by series index and chart options
        /// index. Every point index from 0 up to the highest index recorded is visited, so gaps in
        /// the collection simply yield null and are skipped.
        /// </summary>
        internal void SetupProcess(TDataLabel[] IsDestructor, FieldState LeftMargins, SubDest2[] IsFriend, SubDest2[] AccessCode)
        {
			if (IsDestructor != null)
			{
				for (int LabelIndex = 0; LabelIndex < IsDestructor.Length; LabelIndex++)
				{
					if (IsDestructor[LabelIndex].LinkedTo != TLinkOption.DataLabel) SimpleCast(IsDestructor[LabelIndex]);
				}
			}

			for (int SeriesIndex = 0; SeriesIndex < CalendarCache.Length; SeriesIndex++)
            {
				// A null collection means the series has no labels to draw.
				ClassB SeriesLabels = LeftMargins.GetFiles(SeriesIndex, CalendarCache[SeriesIndex].ChartOptionsIndex);
                if (SeriesLabels == null) continue;
                // Receives the label rectangle computed by RequiresClaims on each call; this loop
                // does not read it afterwards.
                TUIRectangle NullReturn2 = TUIRectangle.Empty;
                for (int PointIndex = 0; PointIndex <= SeriesLabels.TheEtagRequest; PointIndex++)
                {
					AbsFixture L = SeriesLabels[PointIndex];
                    // Skips missing or deleted labels and those whose own series index is past the
                    // cached series. A negative series index is let through and handled below.
                    if (L == null || L.EqualityUnits.LabelOptions.Deleted || L.EqualityUnits.SeriesIndex >= CalendarCache.Length) continue;

					TFlxChartFont DefaultLabelFont = ColBegin.DefaultLabelFont;

					// A negative series index on the label means "this series", so it falls back
					// to the loop's series index.
					int SeriesIndex2 = L.EqualityUnits.SeriesIndex;
					if (SeriesIndex2 < 0) SeriesIndex2 = SeriesIndex;

					// The label's own series index selects which series supplies the text, while
					// the chart options index always comes from the series being looped. The
					// default font is only used when the label has no font of its own.
					RequiresClaims(L.EqualityUnits, SeriesIndex2, CalendarCache[SeriesIndex].ChartOptionsIndex,
                        L.Geometry,
                        PointIndex, L.NotOverridable, L.LoadCalled, L.RetryPolicies, L.ColumnStrProp1, L.YouTube, L, L.PauseSession, L.MainName,
                        DefaultLabelFont, ref NullReturn2);
                }
            }
        }

		/// <summary>
		/// Builds the label text, or returns null so that nothing is drawn. BeginCount is the
		/// series index, FailureReason picks the chart type from ReturnTo (Bar if absent or out of
		/// range), BuilderStack is the point index and MethodGroup is the point's percent. Label
		/// types other than Manual and SeriesInfo give null. RequiresClaims passes a null
		/// KeyString.
		/// </summary>
		internal TRichString LineInserted(SubDest2 KeyString, TDataLabel DataLabel, int BeginCount, int FailureReason, int BuilderStack, double MethodGroup)
		{
			TChartType PreviousChart = TChartType.Bar;
			if (ReturnTo != null && FailureReason < ReturnTo.Length) PreviousChart = ReturnTo[FailureReason].ChartType;

			switch (DataLabel.LabelOptions.DataType)
			{
				case TLabelDataValue.Manual:
					object[] ManualVals = DataLabel.LabelValues;

					// A manual label with no values yields no text.
					if (ManualVals == null || ManualVals.Length == 0) return null;

					// Rich text is returned untouched; any other first value is formatted with the
					// label's number format.
					TRichString NumberText = ManualVals[0] as TRichString;
					if (NumberText != null) return NumberText;

					return MapWithRemap3(ManualVals[0], DataLabel.NumberFormat, PreviousChart); //Manual

				case TLabelDataValue.SeriesInfo:
					// A label linked to the chart title shows only the series title, formatted
					// with an empty format string.
					if (DataLabel.LinkedTo == TLinkOption.ChartTitle)
					{
						object title = null;
						if (BeginCount >= 0 && BeginCount < CalendarCache.Length) title = CalendarCache[BeginCount].TitleValue;
						if (title != null)
						{
							string Numberformat = string.Empty;
							return MapWithRemap3(title, Numberformat, PreviousChart);
						}
						return null;
					}

					// Parts appear in a fixed order: series name, category, value, percent. Each
					// part after the first is preceded by the separator, which is "; " unless the
					// label defines its own.
					TRichString sep = new TRichString("; ");
					if (DataLabel.LabelOptions.Separator != null) sep = new TRichString(DataLabel.LabelOptions.Separator);

					TRichString Ret = null;
					if (DataLabel.LabelOptions.ShowSeriesName)
					{
						// The separator is added even when the title turns out to be null, so an
						// empty part can leave a dangling separator.
						if (Ret == null) Ret = new TRichString();
						else Ret += sep;

						object title = null;
						if (BeginCount >= 0 && BeginCount < CalendarCache.Length) title = FooDto.Report2(CalendarCache[BeginCount].TitleValue, CalendarCache[BeginCount].SeriesNumber);
						if (title != null)
						{
							string Numberformat = AbstractMargin.SetPrinter(string.Empty, null, KeyString);
							TRichString TitText = MapWithRemap3(title, Numberformat, PreviousChart);
							// If any part formats to null (for example an empty cell that is not
							// plotted), the whole label is dropped, not shown partially.
							if (TitText == null) return null;
							Ret += TitText;//title
						}
					}

					if (DataLabel.LabelOptions.ShowCategories)
					{
						if (Ret == null) Ret = new TRichString();
						else Ret += sep;

						if (BeginCount >= 0 && BeginCount < CalendarCache.Length)
						{
							object[] CategoriesValues = CalendarCache[BeginCount].CategoriesValues;
							object Catval = null;
							// Categories come from the series' cached values when present;
							// otherwise they are read for this point through
							// ParamDef.ReadOverrides using KeyString.
							if (CategoriesValues != null)
							{
								if (BuilderStack >= 0 && BuilderStack < CategoriesValues.Length) Catval = CategoriesValues[BuilderStack];
							}
							else
							{
								TUIColor GetReadingOrder; string ToText2;
								ParamDef.ReadOverrides(KeyString, BuilderStack, 1, out GetReadingOrder, out ToText2);
								Catval = ToText2;
							}

							if (Catval != null)
							{
								string Catformat = null;
								string[] CategoriesFormats = CalendarCache[BeginCount].CategoriesFormats;
								if (CategoriesFormats != null && BuilderStack >= 0 && BuilderStack < CategoriesFormats.Length) Catformat = CategoriesFormats[BuilderStack];

								string ToText = null;
								// When percents are shown, no number format is applied to the
								// category, so the percent format does not leak into it.
								if (!DataLabel.LabelOptions.ShowPercents) ToText = AbstractMargin.SetPrinter(DataLabel.NumberFormat, Catformat, KeyString);
								TRichString CatText = MapWithRemap3(Catval, ToText, PreviousChart);
								if (CatText == null) return null;
								Ret += CatText;//cat
							}
						}
					}

					bool ShowVals = DataLabel.LabelOptions.ShowValues;

					// When percents are shown, the value is still formatted if the percent is
					// exactly 0, even with values hidden. A null result then hides the label for
					// an empty or unplotted point, and the value itself is appended only when
					// ShowValues is set.
					if (ShowVals || (DataLabel.LabelOptions.ShowPercents && MethodGroup == 0))
					{
						if (ShowVals)
						{
							if (Ret == null) Ret = new TRichString();
							else Ret += sep;
						}

						if (BeginCount >= 0 && BeginCount < CalendarCache.Length)
						{
							object[] DataValues = CalendarCache[BeginCount].DataValues;
							if (DataValues != null && BuilderStack >= 0 && BuilderStack < DataValues.Length)
							{
								string Valformat = null;
								string[] DataFormats = CalendarCache[BeginCount].DataFormats;
								if (DataFormats != null && BuilderStack >= 0 && BuilderStack < DataFormats.Length) Valformat = DataFormats[BuilderStack];

								string ToText = null;
								if (!DataLabel.LabelOptions.ShowPercents) ToText = AbstractMargin.SetPrinter(DataLabel.NumberFormat, Valformat, KeyString);
								TRichString FormattedVal = MapWithRemap3(DataValues[BuilderStack], ToText, PreviousChart);
								if (FormattedVal == null) return null;
								if (ShowVals) //If percent and don't show values, skip it.
									Ret += FormattedVal;//value;
							}
						}
					}

					if (DataLabel.LabelOptions.ShowPercents)
					{
						if (Ret == null) Ret = new TRichString();
						else if (DataLabel.LabelOptions.ShowCategories && !DataLabel.LabelOptions.ShowValues) Ret += new TRichString("\n");
						else Ret += sep;

						string PerFormat = AbstractMargin.SetPrinter(DataLabel.NumberFormat, null, KeyString);
						// A label without a number format shows its percent with "0%".
						if (PerFormat == null || PerFormat.Length == 0) PerFormat = "0%";

						TRichString FormattedVal2 = MapWithRemap3(MethodGroup, PerFormat, PreviousChart);
						if (FormattedVal2 == null) return null;
						Ret += FormattedVal2;//format Percent
					}
					return Ret;
			}

			return null;
		}

		/// <summary>
		/// Formats one label value and applies the chart's rules for empty cells and errors; a null
		/// result tells LineInserted to drop the label. Empty cells give null when not plotted and
		/// 0 in Zero mode, and other modes format the null as is. A #N/A error gives null except on
		/// bar charts, where the error itself is formatted; every other error is shown as 0.
		/// </summary>
		private TRichString MapWithRemap3(object Direction, string LookupIndex, TChartType PreviousChar)
		{
			TUIColor NewLogin = TUIColor.Empty;
			bool IsBar = PreviousChar == TChartType.Bar;

			if (Direction == null) //empty cells on bar/line charts are considered 0 if the user maps these charts in excel2007
			{
				switch (ColBegin.PlotEmptyCells)
				{
					case TPlotEmptyCells.NotPlotted:
						return null;
					case TPlotEmptyCells.Zero:
						return TFlxNumberFormat.FormatValue(0, LookupIndex, ref NewLogin, NonScheduled);
				}
			}
			else
			{
				if (Direction is TFlxFormulaErrorValue)
				{
					switch ((TFlxFormulaErrorValue)Direction)
					{
						case TFlxFormulaErrorValue.ErrNA:
							if (!IsBar) return null;
							break;
						default:
							return TFlxNumberFormat.FormatValue(0, LookupIndex, ref NewLogin, NonScheduled);
					}
				}
			}

			return TFlxNumberFormat.FormatValue(Direction, LookupIndex, ref NewLogin, NonScheduled);
		}

		/// <summary>
		/// Places the label origin inside PropertyCustom using TextOptions.X and Y as 1/4000ths of
		/// its width and height. Left 100, width 400 and X 1000 give 100 + 400*1000/4000 = 200. The
		/// size is taken from the arguments.
		/// </summary>
		private TUIRectangle SetAuthor(TDataLabel Address1, double FavoriteNumber, double OtherGuid)
		{
			var Position = Address1.LabelOptions.Position;

			return new TUIRectangle(PropertyCustom.Left + PropertyCustom.Width * Address1.TextOptions.X / 4000,
				PropertyCustom.Top + PropertyCustom.Height * Address1.TextOptions.Y / 4000, FavoriteNumber, OtherGuid);
            
        }

		/// <summary>
		/// Default label width: one fifth of the given rectangle's width.
		/// </summary>
		internal static double SetBatchSize(TUIRectangle MaxResults)
		{
			return MaxResults.Width / 5;
		}

		/// <summary>
		/// Same origin calculation as SetAuthor but against the given rectangle, with a width of
		/// one fifth of it and its full height.
		/// </summary>
		internal static TUIRectangle BuildMetadata(TUIRectangle QuotedValue, TDataLabel AXFormats)
		{
			TUIRectangle Ret = new TUIRectangle(QuotedValue.Left + QuotedValue.Width * AXFormats.TextOptions.X / 4000,
				QuotedValue.Top + QuotedValue.Height * AXFormats.TextOptions.Y / 4000, SetBatchSize(QuotedValue), QuotedValue.Height);

			return Ret;
		}

		/// <summary>
		/// Only MDPARENT positioning moves the label, and only when Inches is false. The offsets X1
		/// and Y1 are thousandths of InsideBehavior's size, scaled by PreRequest and ReadState. A
		/// width of 500 with X1 100 and scale 1 moves the label 50 to the right. The result is
		/// clamped inside IsReadonly, and true means the geometry was changed; every other mode
		/// leaves it untouched and returns false.
		/// </summary>
		internal static bool SpecifiedTest(TUIRectangle IsReadonly, TUIRectangle InsideBehavior, AbsFixture ZoomComboBox, bool Inches, double PreRequest, double ReadState)
		{
			var DataLabelPosition = ZoomComboBox.EqualityUnits.TextOptions.Position;

			switch (DataLabelPosition.TopLeftMode)
			{
				//default for data labels is relative to user.
				case TChartLabelPositionMode.MDFX: break;
				case TChartLabelPositionMode.MDABS: break;
				case TChartLabelPositionMode.MDPARENT:
					if (Inches) break;
					ZoomComboBox.Geometry.X +=  PreRequest * InsideBehavior.Width * DataLabelPosition.X1 / 1000;
					if (ZoomComboBox.Geometry.X < IsReadonly.X) ZoomComboBox.Geometry.X = IsReadonly.X;
					if (ZoomComboBox.Geometry.X > IsReadonly.Right) ZoomComboBox.Geometry.X = IsReadonly.Right;
					
					ZoomComboBox.Geometry.Y += ReadState * InsideBehavior.Height * DataLabelPosition.Y1 / 1000;
					if (ZoomComboBox.Geometry.Y < IsReadonly.Y) ZoomComboBox.Geometry.Y = IsReadonly.Y;
					if (ZoomComboBox.Geometry.Y > IsReadonly.Bottom) ZoomComboBox.Geometry.Y = IsReadonly.Bottom;

					return true;
				case TChartLabelPositionMode.MDKTH: break;
				case TChartLabelPositionMode.MDCHART: break;
				default: break;
			}

			return false;
		}

		/// <summary>
		/// Draws a label that is not tied to a point. It is placed from its text options and
		/// stretched to 10 units short of the right edge of PropertyCustom. It is anchored with
		/// IpLeft, which keeps that width in RequiresClaims, and uses chart options index 0, point
		/// 0 and percent 0.
		/// </summary>
		internal void SimpleCast(TDataLabel Orderings)
		{
			if (Orderings == null) return;
			if (Orderings.LabelOptions != null && Orderings.LabelOptions.Deleted) return;
			TUIRectangle Rect = SetAuthor(Orderings, PropertyCustom.Width, PropertyCustom.Height);
			Rect.Width = PropertyCustom.Right - Rect.Left - 10;
            TUIRectangle NullReturn = TUIRectangle.Empty;
			RequiresClaims(Orderings, Orderings.SeriesIndex, 0, Rect, 0, 0, DoublePoint.IpLeft, Printf.GetStorage, 0, 0, null, null, null, null, ref NullReturn);
		}

		/// <summary>
		/// Draws one label. It sets the target box and picks alignment, rotation and font, then
		/// gets the text from LineInserted and stops if that is null. It measures and lays out the
		/// text, shifts the box so the anchor point falls at the chosen fraction of its size, and
		/// draws the frame, text and optional leader line. TestMember receives the final text
		/// rectangle before any Panorama adjustment.
		/// </summary>
		internal void RequiresClaims(TDataLabel ReverseOrder, int TheImage, int HandlerType, TUIRectangle TextConvert, int SpecialVersion, double AString, DoublePoint Counter1, Printf Authenticator, double Finallyblock, double DbBinaryType, AbsFixture CreatedAt, SubDest2 DatabaseName, SubDest2 MaximumItems, TFlxChartFont GeneratedCss, ref TUIRectangle TestMember)
		{
			if (ReverseOrder == null) return;

			int rotation = 0;
            // Any anchor other than IpLeft resets the box width to a fifth of PropertyCustom's
            // width.
            if (Counter1 != DoublePoint.IpLeft) TextConvert.Width = SetBatchSize(PropertyCustom);

			if (Authenticator != Printf.PrintContext) TextConvert.Height = PropertyCustom.Height;

			THFlxAlignment ApplicationMode = THFlxAlignment.center;
			TVFlxAlignment TextMode = TVFlxAlignment.center;

			if (ReverseOrder.TextOptions != null)
			{
				ApplicationMode = ReverseOrder.TextOptions.HAlign;
				TextMode = ReverseOrder.TextOptions.VAlign;
				rotation = ReverseOrder.TextOptions.Rotation;
			}

			bool bold;
			TUIFont Font;
			// The label font and the default font are both scaled by their own Scale factor times
			// HalfDown.
			if (ReverseOrder.TextOptions != null && ReverseOrder.TextOptions.Font != null) Font = Repositories.TryMongo(ReverseOrder.TextOptions.Font.Font, ReverseOrder.TextOptions.Font.Scale * HalfDown);
			else
			{
				TFlxChartFont DefaultLabelFont = ColBegin.DefaultLabelFont;
				if (GeneratedCss != null) DefaultLabelFont = GeneratedCss;
				// The default font is scaled by its own Scale factor, as an explicit label font is.
				Font = Repositories.TryMongo(DefaultLabelFont.Font, DefaultLabelFont.Scale * HalfDown);
			}

			TRichString Ret = LineInserted(null, ReverseOrder, TheImage, HandlerType, SpecialVersion, AString);
			if (Ret == null) return;

			bool CanSpan;
			// The rotation setting is turned into an angle in degrees, plus a flag for whether
			// text may span lines; sine and cosine are computed once for the layout calls.
			double bz = Murmur2Unsafe.Test3x3(rotation, out CanSpan);

			double sinbz = Math.Sin(bz * Math.PI / 180);
			double cosbz = Math.Cos(bz * Math.PI / 180);

			TUISize autoOpt;
			BaseEffect Valid;
			SourceMethod TextInfo;
			NoOpJob RuleName = NoOpJob.Months;
			ScopeDocument Data2 = ScopeDocument.MandatorySize;
			Murmur2Unsafe.GetLines(ApplicationMode, ref RuleName, out bold);
			Murmur2Unsafe.WaitForTimer(TextMode, bz, ref Data2);

			AwaitStatement.LoadIcon(ColumnNumber, Repositories, HalfDown, TextConvert, 0, true, bz, CanSpan, Ret, Font, null,
				out autoOpt, out Valid, out TextInfo);

			// When measuring yields no lines there is nothing to draw, and TestMember is left
			// unchanged.
			if (Valid.Count <= 0) return;

			double[] cl, AX;

			TUIRectangle rect = AwaitStatement.CompileLayout(out cl, out AX, Ret, Data2, ref RuleName, 0, bz, TextConvert, 0,
				autoOpt, bold, CanSpan, sinbz, cosbz, Valid, NonScheduled.Linespacing, TextMode);

			// Adds a margin of 2.5 on each side horizontally and 5 vertically around the measured
			// text.
			rect.Inflate(2.5, 5);

			double ty = 0;

			// Horizontal anchor. Flattener puts the box's right edge at the anchor, JtSquare
			// centres it, and any other mode uses Finallyblock as a fraction of the width. A width
			// of 40 with fraction 0.5 moves the box 20 to the left. ty holds the matching
			// horizontal shift for the measured lines.
			switch (Counter1)
			{
				case DoublePoint.Flattener:
					ty = TextConvert.Left - rect.Left - rect.Width;
					TextConvert.X -= rect.Width;
					break;

				case DoublePoint.JtSquare:
					ty = TextConvert.Left - rect.Left - rect.Width / 2;
					TextConvert.X -= rect.Width / 2;
					break;

				default:
					ty = TextConvert.Left - rect.Left - rect.Width * Finallyblock;
					TextConvert.X -= rect.Width * Finallyblock;
					break;
			}
			double tx = 0;
			// Vertical anchor, built the same way from Authenticator and DbBinaryType; tx holds
			// the vertical shift.
			switch (Authenticator)
			{
				case Printf.Floatpkg:
					tx = TextConvert.Top - rect.Top - rect.Height;
					TextConvert.Y -= rect.Height;
					break;
				case Printf.DelayInMs:
					tx = TextConvert.Top - rect.Top - rect.Height / 2;
					TextConvert.Y -= rect.Height / 2;
					break;
				default:
					tx = TextConvert.Top - rect.Top - rect.Height * DbBinaryType;
					TextConvert.Y -= rect.Height * DbBinaryType;
					break;
			}

			// Moves the layout rectangle and its per-line data by the anchor shifts so that they
			// match the moved box.
			AwaitStatement.RangesChanged(ref rect, cl, AX, ty, tx);

			TestMember = rect;

			if ((DatabaseName != null && DatabaseName.LeftOperand) || (MaximumItems != null && MaximumItems.LeftOperand))
			{
				Radius.HasCondition(DatabaseName, MaximumItems, ref TextConvert);
				Radius.ReadPIMapping(DatabaseName, MaximumItems, ref rect, ref cl, ref AX, Valid, sinbz, cosbz);
			}
			// Frame and fill are drawn before the text so the text sits on top.
			BindBlob(rect, ReverseOrder);

			TUIColor FgColor = Colors.Black;
			if (ReverseOrder.TextOptions != null && ReverseOrder.TextOptions.TextColor != null) FgColor = ReverseOrder.TextOptions.TextColor.FgColor;

			// The text drawing is enclosed between these two calls on the same canvas; keep them
			// paired.
			ColumnNumber.AssertCode();
			
				AwaitStatement.TextChanged(NonScheduled, ColumnNumber, Repositories, HalfDown, true, ref TextConvert, ref PropertyCustom, ref TextConvert, ref rect, 0,
                ApplicationMode, TextMode, bz, 
				FgColor, new AdapterBase(TFlxFontStyles.None), Ret,
                autoOpt, Valid, Font, TextInfo, cl, AX,
                TFlxReadingOrder.Context, 1);

			ColumnNumber.Test2x1x1();

			// A leader line is drawn only for point labels that have Screen set, and it runs to
			// the final label rectangle.
			if (CreatedAt != null && CreatedAt.Screen) SetAlgorithmId(CreatedAt, rect);
		}

		/// <summary>
		/// Fills and outlines the label rectangle with the brush and pen from the label's frame;
		/// both are disposed after drawing.
		/// </summary>
		private void BindBlob(TUIRectangle InternalId, TDataLabel Fulltrack)
		{
			using (TUIBrush FillBrush = AbstractMargin.ToVBNetString(ColumnNumber, NonScheduled, InternalId, Fulltrack.Frame, TUIColor.Empty))
			{
				using (TUIPen Pen = ParamDef.GoToFile1(Fulltrack.Frame, TUIColor.Empty))
				{
					ColumnNumber.AnimateHide(Pen, FillBrush, InternalId.X, InternalId.Y, InternalId.Width, InternalId.Height);
				}
			}
		}

		/// <summary>
		/// Squared distance between two points; there is no square root because the value is only
		/// used for comparisons.
		/// </summary>
		private static double ToTextRun(TPointF FontHeight, TPointF SerializerType)
		{
			return (FontHeight.X - SerializerType.X) * (FontHeight.X - SerializerType.X) + (FontHeight.Y - SerializerType.Y) * (FontHeight.Y - SerializerType.Y);
		}

		/// <summary>
		/// Draws a leader line from the point at MethodCount to the nearest of the label's four
		/// edge midpoints, checked in the order left, right, top, bottom. Later candidates win only
		/// when strictly closer, so ties keep the earlier edge. The line bends at a spot 5 units
		/// outside the chosen edge before reaching its midpoint.
		/// </summary>
		void SetAlgorithmId(AbsFixture NetworkWrites, TUIRectangle Endtime)
		{
			TPointF LastPolarPos = new TPointF(Endtime.Left, (Endtime.Top + Endtime.Bottom) / 2);
			TPointF LastLine1Pos = new TPointF(LastPolarPos.X - 5, LastPolarPos.Y);

			TPointF test = new TPointF(Endtime.Right, (Endtime.Top + Endtime.Bottom) / 2);
			if (ToTextRun(test, NetworkWrites.MethodCount) < ToTextRun(LastPolarPos, NetworkWrites.MethodCount))
			{
				LastPolarPos = test;
				LastLine1Pos = new TPointF(LastPolarPos.X + 5, LastPolarPos.Y);
			}

			test = new TPointF((Endtime.Right + Endtime.Left) / 2, Endtime.Top);
			if (ToTextRun(test, NetworkWrites.MethodCount) < ToTextRun(LastPolarPos, NetworkWrites.MethodCount))
			{
				LastPolarPos = test;
				LastLine1Pos = new TPointF(LastPolarPos.X, LastPolarPos.Y - 5);
			}

			test = new TPointF((Endtime.Right + Endtime.Left) / 2, Endtime.Bottom);
			if (ToTextRun(test, NetworkWrites.MethodCount) < ToTextRun(LastPolarPos, NetworkWrites.MethodCount))
			{
				LastPolarPos = test;
				LastLine1Pos = new TPointF(LastPolarPos.X, LastPolarPos.Y + 5);
			}

			using (TUIPen Pen = ParamDef.EndProperty(NetworkWrites.Common, null))
			{
				ColumnNumber.GetEvent(Pen, new TPointF[] { NetworkWrites.MethodCount, LastLine1Pos, LastPolarPos }
				);
			}
		}
		#endregion

		#region Overrides
		/// <summary>
		/// Swaps the target canvas and the Panorama so the same instance can draw somewhere else.
		/// </summary>
		internal void ForWriter(StatsStorage MessageId, Panorama EndRegex )
        {
            ColumnNumber = MessageId;
            Radius = EndRegex;
		}

		internal void PopContext(TUIRectangle Descriptor)
		{
			PropertyCustom = Descriptor;
		}
		#endregion
	}

	#region TLabelSize
	/// <summary>
	/// Labels keyed by point index. TheEtagRequest is the highest index added through RunRedo,
	/// which lets callers loop up to it inclusively.
	/// </summary>
	internal class ClassB: Dictionary<int, AbsFixture> 
	{
		internal int TheEtagRequest;

		internal AbsFixture this[int ParsedValue]
		{
			get
			{
                AbsFixture tl;
				// A missing index returns null instead of throwing.
				if (!TryGetValue(ParsedValue, out tl)) return null;
				return tl;
			}
		}

		internal void RunRedo(int OpenRecent, AbsFixture KindName)
		{
			if (OpenRecent > TheEtagRequest) TheEtagRequest = OpenRecent;
			// Dictionary.Add throws on a duplicate index, and this happens after the maximum has
			// already been raised.
			Add(OpenRecent, KindName);
		}
	}
	#endregion

	#region TSortColumnPositions
	/// <summary>
	/// Groups per-point position arrays and flags; being a class, copies of a reference share the
	/// same arrays.
	/// </summary>
	internal class OrderDetail//Should not be structure, matrices will grow too much.
	{
		internal TPointF[] DeleteQuery;
		internal TPointF[] ObjectPoolName;
		internal TPointF[] InlineMethod;
		internal TPointF[] Sealed;
		internal bool[] InstanceFields;
		internal bool[] PayloadIndex;

		internal double ReloadCounter;

		internal TChartDropBars NameBytes;
	}
	#endregion

	#region EqualityUnit
	/// <summary>
	/// Pairs a point's original index with its value; CompareTo compares only the values, so
	/// sorting orders by value and equal values have no guaranteed order.
	/// </summary>
	internal struct FileSystem: IComparable
	{
		internal int PageLocation;
		internal double WriteInt;

		internal FileSystem(int IsMandatory, double NoConflicts)
		{
			PageLocation = IsMandatory;
			WriteInt = NoConflicts;

		}
		public int CompareTo(object HasNestedTypes)
		{
			return WriteInt.CompareTo(((FileSystem)HasNestedTypes).WriteInt);
		}
	}

	// this class stores information when we actually have date information in the axis. so we can group point by month, year, etc.
	internal class EqualityUnit
	{
		private int[] LoopWhile;
		private int[] TextPos;
		private ExcelFile SetCache;

		internal double StartColor;
		internal double NewThreadState;

		#region Public
		internal EqualityUnit(ExcelFile Basename)
		{
			SetCache = Basename;
		}

		/// <summary>
		/// Sorts the numeric axis values and records two maps: TextPos from sorted position to
		/// original index, and LoopWhile from original index to sorted position. Nulls are skipped,
		/// and any non-double makes the result false. Min and max of the bucketed values go into
		/// StartColor and NewThreadState. Values [3.0, null, 1.0] give TextPos [2, 0, -1] and
		/// LoopWhile [1, -1, 0]. If no double is found, StartColor and NewThreadState keep their
		/// previous values.
		/// </summary>
		internal bool ComputeOffsets(ChartSeries ILRanges, MethodPattern IsOver9000, object[] CausedBy)
		{
			if (CausedBy == null) return false;
			bool NeedsSorting = true;
			List<FileSystem> OrderList = new List<FileSystem>(CausedBy.Length);
			bool First = true;

			for (int i = 0; i < CausedBy.Length; i++)
			{
				if (CausedBy[i] == null) continue;

				if (!(CausedBy[i] is double))
				{
					NeedsSorting = false;
					continue;
				}

				double v = (double)CausedBy[i];

				OrderList.Add(new FileSystem(i, v));
				if (First)
				{
					// The range is tracked on bucketed values, for example a month start, while
					// the sort uses the raw values.
					StartColor = ContainsNo(v, IsOver9000);
					NewThreadState = StartColor;
					First = false;
				}
				else
				{
					double v1 = ContainsNo(v, IsOver9000);
					if (v1 < StartColor) StartColor = v1;
					if (v1 > NewThreadState) NewThreadState = v1;
				}
			}

			OrderList.Sort();

			// Both maps start at -1, meaning "no mapping", which VisitUnary and IsThisAssigned
			// treat as identity.
			LoopWhile = new int[CausedBy.Length];
			TextPos = new int[CausedBy.Length];

			for (int i = 0; i < LoopWhile.Length; i++)
			{
				LoopWhile[i] = -1;
				TextPos[i] = -1;
			}

			for (int i = 0; i < OrderList.Count; i++)
			{
				TextPos[i] = OrderList[i].PageLocation;
				LoopWhile[OrderList[i].PageLocation] = i;
			}
			return NeedsSorting;
		}

        /// <summary>
        /// Gets the pos in the original array of the value at index "ParentGroup" of the cached array
        /// </summary>
        internal int VisitUnary(int ParentGroup)
		{
			// With no mapping, an index past the end or an unmapped slot, the index is returned
			// unchanged.
			if (TextPos == null) return ParentGroup;
			if (ParentGroup >= TextPos.Length) return ParentGroup;
			if (TextPos[ParentGroup] < 0) return ParentGroup;

			return TextPos[ParentGroup];
		}

        /// <summary>
        /// Gets the pos in the cached array of the value that originally was at index "DisposeCalled" in the original array
        /// </summary>
        internal int IsThisAssigned(int DisposeCalled)
		{
			// Same fallbacks as VisitUnary: no map, an index out of range or -1 return the index
			// itself.
			if (LoopWhile == null) return DisposeCalled;
			if (DisposeCalled >= LoopWhile.Length) return DisposeCalled;
			if (LoopWhile[DisposeCalled] < 0) return DisposeCalled;

			return LoopWhile[DisposeCalled];
		}

		/// <summary>
		/// Width of the bucketed value range, max minus min.
		/// </summary>
		internal double MessageVersion
		{
			get { return NewThreadState - StartColor; }
		}

		#endregion

		/// <summary>
		/// Rounds a date serial down to its bucket: BrokenBrowsers to the whole day (45000.7
		/// becomes 45000), HashSize to the first of its month, SignOutCalled to January 1 of its
		/// year. Other patterns return the value unchanged, and conversion follows the workbook's
		/// 1904 date setting.
		/// </summary>
		internal double ContainsNo(double Deletetrigger, MethodPattern IsDisabled)
		{
			switch (IsDisabled)
			{
				case MethodPattern.BrokenBrowsers:
					return Math.Floor(Deletetrigger);
				case MethodPattern.HashSize:
					DateTime dt = FlxDateTime.FromOADate(Deletetrigger, SetCache.OptionsDates1904);
					return FlxDateTime.ToOADate(new DateTime(dt.Year, dt.Month, 1), SetCache.OptionsDates1904);
				case MethodPattern.SignOutCalled:
					return FlxDateTime.ToOADate(new DateTime(FlxDateTime.FromOADate(Deletetrigger, SetCache.OptionsDates1904).Year, 1, 1), SetCache.OptionsDates1904);
			}
			return Deletetrigger;
		}

		/// <summary>
		/// Moves a date serial forward by IsAnonymous days, months or years depending on the
		/// pattern; IsInMemberBody is the 1904 date flag. Other patterns return the serial
		/// unchanged.
		/// </summary>
		internal static double EndWritePages(double DbTransaction, MethodPattern Protocol, int IsAnonymous, bool IsInMemberBody)
		{
			switch (Protocol)
			{
				case MethodPattern.BrokenBrowsers:
					return FlxDateTime.ToOADate(FlxDateTime.FromOADate(DbTransaction, IsInMemberBody).AddDays(IsAnonymous), IsInMemberBody);
				case MethodPattern.HashSize:
					return FlxDateTime.ToOADate(FlxDateTime.FromOADate(DbTransaction, IsInMemberBody).AddMonths(IsAnonymous), IsInMemberBody);
				case MethodPattern.SignOutCalled:
					return FlxDateTime.ToOADate(FlxDateTime.FromOADate(DbTransaction, IsInMemberBody).AddYears(IsAnonymous), IsInMemberBody);
			}
			return DbTransaction;
		}

		/// <summary>
		/// Approximate length in days of one bucket for each pattern: 30 for months, 365 for years,
		/// 1 otherwise.
		/// </summary>
		internal static int EqualsAny(MethodPattern ControlName)
		{
			switch (ControlName)
			{
				case MethodPattern.HashSize:
					return 30;
				case MethodPattern.SignOutCalled:
					return 365;
				default:
					return 1;
			}
		}
	}
#endregion

#region TPathsAvailability
	internal struct LessServices
	{
		internal bool Committed2;
        internal bool ViewLocator;
        internal bool Prepare1;
        internal TPointF[][] Grammar;

		internal LessServices(bool BeepCount, bool BaseStream, bool MessageCounter)
		{
			Committed2 = BeepCount;
			ViewLocator = BaseStream;
			Prepare1 = MessageCounter;
			Grammar = null;
		}

		/// <summary>
		/// True only if at least one of the point arrays in Grammar exists and is not empty.
		/// </summary>
		internal bool FindControl()
		{
			if (Grammar == null) return false;
			for (int i = 0; i < Grammar.Length; i++)
			{
				if (Grammar[i] != null && Grammar[i].Length > 0) return true;
			}
			return false;
		}
	}
#endregion

#region TSectionSize
	/// <summary>
	/// Pairs a Detail with an integer.
	/// </summary>
	internal class CeilFunction
	{
		internal Detail External;
		internal int BinaryNull;

		internal CeilFunction(Detail WriteCount3, int Transition)
		{
			External = WriteCount3;
			BinaryNull = Transition;
		}
	}
	#endregion
}
