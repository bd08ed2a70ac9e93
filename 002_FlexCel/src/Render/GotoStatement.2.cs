/*
 * Lays out and draws chart data labels. OneInOneOut first sends each free-standing label through
 * AddDistinct, then walks the per-point labels of every series. Both paths end in TypeForward1,
 * which builds the text with TestPoint2D (values formatted by ClosePopup), measures and rotates
 * it, and shifts its box to the requested anchor. If an axis source asks for it, TypeForward1 lets
 * Correct move the box; it then draws the frame, then the text, and finally a leader line from the
 * point when the point requests one. The members Endregion, Listener, NativeColor, GreaterOrEqual,
 * Extern, Postfixes and Ldexceptions are used but are not declared in this class.
 */
using System;

using FlexCel.Core;

namespace FlexCel.Render
{
	internal class GotoStatement: LoggerImpl
	{
		internal const double ThrowOnStart = 5f;

		/// <summary>
		/// Series indexed by series number. Every label series index is checked against this length
		/// before it is used.
		/// </summary>
		ChartSeries[] SeriesList;

		/// <summary>
		/// Used only when one of the ValueSource arguments of TypeForward1 has NancyAssembly set;
		/// it moves both the anchor box and the measured text box.
		/// </summary>
		GroupByInfo Correct;


		/// <summary>
		/// Hands the chart context to the base constructor and keeps the series array and
		/// GroupByInfo that label drawing needs.
		/// </summary>
		internal GotoStatement(SomeEndpoints ReverseMap, ExcelFile ColumnAliases, VectorParent OnValid, ExcelChart UseLists, TUIRectangle LicenseWriter, TUIRectangle MaxCount, LinearClamped WriterDbSort, double DefaultMetadata, TChartOptions[] UseLimit, ChartSeries[] ResolveCount, GroupByInfo FloatSum)
			: base(ReverseMap, ColumnAliases, OnValid, UseLists, LicenseWriter, MaxCount, WriterDbSort, DefaultMetadata, UseLimit)
		{
			this.SeriesList = ResolveCount;
			this.Correct = FloatSum;
		}

		internal void OneInOneOut(TDataLabel[] Local, TypeDefProps Int32s, ValueSource[] Tai1, ValueSource[] Write2)
		{
			// Labels linked to individual data points are skipped here and drawn by the per-series
			// loop below; every other link kind goes through AddDistinct. A null array skips this
			// pass.
			if (Local != null)
				for (int i = 0; i < Local.Length; i++)
				{
					if (Local[i].LinkedTo != TLinkOption.DataLabel)
						AddDistinct(Local[i]);
				}

			for (int s = 0; s < SeriesList.Length; s++)
			{
				// A null map means the series has no point labels, so it is skipped.
				RecolorTool opts = Int32s.AsExpando(s, SeriesList[s].ChartOptionsIndex);
				if (opts == null) continue;

				// The loop bound is inclusive because VersionStacks holds the largest key added,
				// not a count. Indexes that were never added return null from the RecolorTool
				// indexer and are skipped.
				for (int p = 0; p <= opts.VersionStacks; p++)
				{
					FakeObject Cp = opts[p];
					// Deleted labels are skipped, and so are labels whose series index points past
					// SeriesList, because TestPoint2D and the drawing would index that array.
					if (Cp == null || Cp.AttributeType.LabelOptions.Deleted || Cp.AttributeType.SeriesIndex >= SeriesList.Length) continue;

					TFlxChartFont font = Ldexceptions.DefaultLabelFont;
					int LabelSeries = Cp.AttributeType.SeriesIndex;
					// A negative series index means the label belongs to the series being walked.
					if (LabelSeries < 0) LabelSeries = s;

					// The point's own box StateHidden becomes the anchor rectangle, and the point
					// position p becomes the label index used to look up categories and values.
					TypeForward1(Cp.AttributeType, LabelSeries, SeriesList[s].ChartOptionsIndex, Cp.StateHidden, p,
						Cp.Releases, Cp.LastStage, Cp.StateError, Cp.LogicalMask, Cp.Available, Cp, Cp.Probing, Cp.Reply, font);
				}
			}
		}

		/// <summary>
		/// Returns the label text, or null when nothing should be drawn. Manual labels use the
		/// first stored value. Series-info labels show the series title when linked to the chart
		/// title; otherwise they join the series name, category, value and percentage in that order
		/// with the separator, which defaults to "; ". If any enabled part formats to null, the
		/// whole label is null.
		/// </summary>
		internal TRichString TestPoint2D(ValueSource Layer, TDataLabel LabelOptions, int LabelSeries, int OptionsIndex, int LabelIndex, double LabelAccQty)
		{
			TChartType ct = TChartType.Bar;
			// The chart type defaults to Bar when there are no options or the options index is out
			// of range; ClosePopup uses it to decide how #N/A is shown.
			if (Postfixes != null && OptionsIndex < Postfixes.Length) ct = Postfixes[OptionsIndex].ChartType;

			switch (LabelOptions.LabelOptions.DataType)
			{
				case TLabelDataValue.Manual:
					object[] Vals = LabelOptions.LabelValues;
					if (Vals == null || Vals.Length == 0) return null;
					TRichString Trs = Vals[0] as TRichString;
					// A rich string is returned as stored, keeping its formatting; any other value
					// is formatted with the label's number format.
					if (Trs != null) return Trs;
					return ClosePopup(Vals[0], LabelOptions.NumberFormat, ct);

				case TLabelDataValue.SeriesInfo:
					string NumberFormat;
					object Val;
					
					if (LabelOptions.LinkedTo == TLinkOption.ChartTitle)
					{
						Val = null;
						if (LabelSeries >= 0 && LabelSeries < SeriesList.Length) Val = SeriesList[LabelSeries].TitleValue;
						if (Val == null) return null;
						NumberFormat = string.Empty;
						return ClosePopup(Val, NumberFormat, ct);
					}

					// Each section below adds the separator only when text already exists, so the
					// first shown part never starts with it.
					TRichString Separator = new TRichString("; ");
					if (LabelOptions.LabelOptions.Separator != null)
						Separator = new TRichString(LabelOptions.LabelOptions.Separator);
					TRichString Rt = null;

					if (LabelOptions.LabelOptions.ShowSeriesName)
					{
						if (Rt == null) Rt = new TRichString();
						else Rt += Separator;

						Val = null;
						// BsonArray.MixinImportant combines the title with the series number; the
						// result is formatted with an empty base format.
						if (LabelSeries >= 0 && LabelSeries < SeriesList.Length) Val = BsonArray.MixinImportant(SeriesList[LabelSeries].TitleValue, SeriesList[LabelSeries].SeriesNumber);
						if (Val != null)
						{
							NumberFormat = SomeEndpoints.FinalCleanup(string.Empty, null, Layer);
							TRichString trs = ClosePopup(Val, NumberFormat, ct);
							if (trs == null) return null; //do not allow splitting the text from the marker.
							Rt += trs;
						}
					}

					if (LabelOptions.LabelOptions.ShowCategories)
					{
						if (Rt == null) Rt = new TRichString();
						else Rt += Separator;

						if (LabelSeries >= 0 && LabelSeries < SeriesList.Length)
						{
							object[] Cats = SeriesList[LabelSeries].CategoriesValues;
							object Val2 = null;
							if (Cats != null)
							{
								// Categories come from the series values when they exist;
								// otherwise IsRunning.CloseElement supplies the text for this
								// index.
								if (LabelIndex >= 0 && LabelIndex < Cats.Length) Val2 = Cats[LabelIndex];
							}
							else
							{
								TUIColor HArray;
								string CategoryText;
								IsRunning.CloseElement(Layer, LabelIndex, 1, out HArray, out CategoryText);
								Val2 = CategoryText;
							}

							if (Val2 != null)
							{
								string CatFormat = null;
								string[] CatFormats = SeriesList[LabelSeries].CategoriesFormats;
								if (CatFormats != null && LabelIndex >= 0 && LabelIndex < CatFormats.Length) CatFormat = CatFormats[LabelIndex];

								string fmt = null;
								// When percentages are shown, the category is formatted with no
								// number format, so the percent format is not applied to it.
								if (!LabelOptions.LabelOptions.ShowPercents) fmt = SomeEndpoints.FinalCleanup(LabelOptions.NumberFormat, CatFormat, Layer);
								TRichString trs = ClosePopup(Val2, fmt, ct);
								if (trs == null) return null; //do not allow splitting the text from the marker.
								Rt += trs;
							}
						}
					}


					// This block also runs when only percentages are on and LabelAccQty is 0. Then
					// the value is formatted but not appended, so that a value ClosePopup turns
					// into null (for example, an empty cell set as not plotted) still suppresses
					// the whole label.
					bool ShowValues = LabelOptions.LabelOptions.ShowValues;
					if (ShowValues || (LabelOptions.LabelOptions.ShowPercents && LabelAccQty == 0))
					{
						if (ShowValues)
						{
							if (Rt == null) Rt = new TRichString();
							else Rt += Separator;
						}

						if (LabelSeries >= 0 && LabelSeries < SeriesList.Length)
						{
							object[] DataValues = SeriesList[LabelSeries].DataValues;
							if (DataValues != null && LabelIndex >= 0 && LabelIndex < DataValues.Length)
							{
								string DataFormat = null;
								string[] DataFormats = SeriesList[LabelSeries].DataFormats;
								if (DataFormats != null && LabelIndex >= 0 && LabelIndex < DataFormats.Length) DataFormat = DataFormats[LabelIndex];

								string fmt = null;
								if (!LabelOptions.LabelOptions.ShowPercents) fmt = SomeEndpoints.FinalCleanup(LabelOptions.NumberFormat, DataFormat, Layer);
								TRichString trs = ClosePopup(DataValues[LabelIndex], fmt, ct);
								if (trs == null) return null; //do not allow splitting the text from the marker.
								if (ShowValues) Rt += trs;
							}
						}
					}

					// With categories and percentages but no values, the percentage goes on a new
					// line instead of after the separator.
					if (LabelOptions.LabelOptions.ShowPercents)
					{
						if (Rt == null) Rt = new TRichString();
						else if (LabelOptions.LabelOptions.ShowCategories && !LabelOptions.LabelOptions.ShowValues) Rt += new TRichString("\n");
						else Rt += Separator;

						string fmt = SomeEndpoints.FinalCleanup(LabelOptions.NumberFormat, null, Layer);
						// Without a usable number format the percentage uses "0%", so a
						// LabelAccQty of 0.25 shows as 25%.
						if (fmt == null || fmt.Length == 0) fmt = "0%";

						TRichString trs = ClosePopup(LabelAccQty, fmt, ct);
						if (trs == null) return null; //do not allow splitting the text from the marker.
						Rt += trs;
					}

					return Rt;
				default:
					return null;
			}

		}

		/// <summary>
		/// Formats one label value. Empty cells give null when set as not plotted and 0 when set as
		/// zero; any other setting formats the null itself. #N/A gives null except in bar charts,
		/// where it is formatted; every other error value is shown as 0.
		/// </summary>
		private TRichString ClosePopup(object Value, string NumberFormat, TChartType LabelOptionsChartType)
		{
			TUIColor FontColor = TUIColor.Empty;
			bool Bar = LabelOptionsChartType == TChartType.Bar;

			if (Value == null)
			{
				switch (Ldexceptions.PlotEmptyCells)
				{
					case TPlotEmptyCells.NotPlotted:
						return null;
					case TPlotEmptyCells.Zero:
						return TFlxNumberFormat.FormatValue(0, NumberFormat, ref FontColor, NativeColor);
				}
			}

			if (Value is TFlxFormulaErrorValue)
			{
				TFlxFormulaErrorValue e = (TFlxFormulaErrorValue)Value;
				if (e == TFlxFormulaErrorValue.ErrNA)
				{
					if (!Bar) return null;
				}
				else
				{
					return TFlxNumberFormat.FormatValue(0, NumberFormat, ref FontColor, NativeColor);
				}
			}

			return TFlxNumberFormat.FormatValue(Value, NumberFormat, ref FontColor, NativeColor);
		}

		
		/// <summary>
		/// The label's X and Y offsets are in 1/4000 of Endregion, so X = 2000 on a 400-wide area
		/// places the left edge 200 units in. The width and height are passed through unchanged.
		/// </summary>
		private TUIRectangle TestBadInsert(TDataLabel LabelOptions, double RequestUri, double Unchecked)
		{
			return new TUIRectangle(
				Endregion.Left + Endregion.Width * LabelOptions.TextOptions.X/ 4000,
				Endregion.Top + Endregion.Height *LabelOptions.TextOptions.Y/ 4000,
				RequestUri, Unchecked);
		}

		/// <summary>
		/// Default label width: one fifth of the given rectangle.
		/// </summary>
		internal static double SimpleComment(TUIRectangle EventSourcing)
		{
			return  EventSourcing.Width / 5;
		}

		/// <summary>
		/// Same 1/4000 offset rule as TestBadInsert, but measured from RootVisual, with one fifth
		/// of its width and its full height.
		/// </summary>
		internal static TUIRectangle ReferenceClass(TUIRectangle RootVisual, TDataLabel Delimiter)
		{
			TUIRectangle R = new TUIRectangle(
				RootVisual.Left + RootVisual.Width * Delimiter.TextOptions.X / 4000,
				RootVisual.Top + RootVisual.Height * Delimiter.TextOptions.Y / 4000,
				SimpleComment(RootVisual), RootVisual.Height);

			return R;
		}


		/// <summary>
		/// Moves a point label by its manual offset. This happens only when the position mode is
		/// MDPARENT and OwnerName is false, and only then is true returned. The offset is in 1/1000
		/// of SnapshotAge, scaled by Journal or CreatesType, and the result is clamped to CopyFrom.
		/// For example, Journal 1, width 300 and X1 100 shift X by 30. All other modes leave the
		/// point unchanged and return false.
		/// </summary>
		internal static bool GetArrayRank(TUIRectangle CopyFrom, TUIRectangle SnapshotAge, FakeObject ClientMode, bool OwnerName, double Journal, double CreatesType)
		{
			TChartLabelPosition p = ClientMode.AttributeType.TextOptions.Position;

			switch (p.TopLeftMode)
			{
				case TChartLabelPositionMode.MDPARENT:
					if (OwnerName) break;
					
					ClientMode.StateHidden.X += Journal * SnapshotAge.Width * p.X1 / 1000;
					if (ClientMode.StateHidden.X < CopyFrom.X) ClientMode.StateHidden.X = CopyFrom.X;
					if (ClientMode.StateHidden.X > CopyFrom.Right) ClientMode.StateHidden.X = CopyFrom.Right;

					ClientMode.StateHidden.Y += CreatesType * SnapshotAge.Height * p.Y1 / 1000;
					if (ClientMode.StateHidden.Y < CopyFrom.Y) ClientMode.StateHidden.Y = CopyFrom.Y;
					if (ClientMode.StateHidden.Y > CopyFrom.Bottom) ClientMode.StateHidden.Y = CopyFrom.Bottom;
					
					return true;
				case TChartLabelPositionMode.MDFX:
				case TChartLabelPositionMode.MDABS:
				case TChartLabelPositionMode.MDKTH:
				case TChartLabelPositionMode.MDCHART:
				default:
					break;

			}

			return false;
		}

		internal void AddDistinct(TDataLabel Source)
		{
			// Null and deleted labels draw nothing; a label without LabelOptions is still drawn.
			if (Source == null) return;
			if (Source.LabelOptions != null && Source.LabelOptions.Deleted) return;
			
			TUIRectangle BestPosition = TestBadInsert(Source, Endregion.Width, Endregion.Height);
			// The box is widened from its offset left edge to 10 units short of the right edge of
			// Endregion.
			BestPosition.Width = Endregion.Right - BestPosition.Left - 10;

			// RightOperand and InPattern make TypeForward1 keep this width and height. The label
			// index, percentage, point, axis sources and font override are all passed empty.
			TypeForward1(Source, Source.SeriesIndex, 0, BestPosition, 0, 0, FakePolicy3.RightOperand, UInt16Enum.InPattern, 0, 0, null, null, null, null);
		}




		/// <summary>
		/// Draws one label. It resets the anchor box unless the caller's modes keep it, then picks
		/// the alignment, rotation and font. After building the text with TestPoint2D, it measures
		/// and splits the text, shifts the box by the anchor modes, and applies the Correct
		/// adjustments when an axis source asks for them. It then draws the frame, the text and an
		/// optional leader line. It returns early, drawing nothing, when the label or its text is
		/// null or when measuring produces no lines.
		/// </summary>
		internal void TypeForward1(TDataLabel ParseJson, int OfSeries, int OfSeriesOptions,
			TUIRectangle BasicTypes, int LabelRowCount, double LabelAccQty, FakePolicy3 PopSeq, UInt16Enum LabelCoeff, double LabelSourceX, double LabelSourceY,
			FakeObject Cp, ValueSource A, ValueSource B, TFlxChartFont ScopedValue)
		{
			if (ParseJson == null) return;
			int Rotation = 0;

			// Any horizontal mode except RightOperand resets the width to one fifth of Endregion;
			// any vertical mode except InPattern resets the height to that of Endregion.
			if (PopSeq != FakePolicy3.RightOperand) BasicTypes.Width = SimpleComment(Endregion);
			if (LabelCoeff != UInt16Enum.InPattern) BasicTypes.Height = Endregion.Height;

			// Without text options, the label is centered and unrotated.
			THFlxAlignment hAlign = THFlxAlignment.center;
			TVFlxAlignment vAlign = TVFlxAlignment.center;
			if (ParseJson.TextOptions != null)
			{
				hAlign = ParseJson.TextOptions.HAlign;
				vAlign = ParseJson.TextOptions.VAlign;
				Rotation = ParseJson.TextOptions.Rotation;
			}

			bool SkipHAlign;

			TUIFont lf;
			// Font priority: the label's own font, then ScopedValue, then the chart's default
			// label font; each is scaled by Extern.
			if (ParseJson.TextOptions != null && ParseJson.TextOptions.Font != null)
				lf = GreaterOrEqual.MapField(ParseJson.TextOptions.Font.Font, ParseJson.TextOptions.Font.Scale * Extern);
			else
			{
				TFlxChartFont DefFont = Ldexceptions.DefaultLabelFont;
				if (ScopedValue != null) DefFont = ScopedValue;
				lf = GreaterOrEqual.MapField(DefFont.Font, DefFont.Scale * Extern);
			}

			TRichString Rt = TestPoint2D(null, ParseJson, OfSeries, OfSeriesOptions, LabelRowCount, LabelAccQty);
			if (Rt == null) return;

			bool VAlignBottom;
			// The stored rotation is turned into degrees, and the method also reports whether the
			// text aligns to the bottom; sin and cos of that angle feed the layout below.
			double RotationInDegrees = MemberCore.GetCommitPoint(Rotation, out VAlignBottom);
			double sin = Math.Sin(RotationInDegrees * Math.PI / 180);
			double cos = Math.Cos(RotationInDegrees * Math.PI / 180);

			TUISize Sz;
			QValueList RtSplit;
			ItemDto Dm;
			BoolLiteral NeededRect = BoolLiteral.DisposeMe;

			CachedMethods Off2 = CachedMethods.Shared;

			MemberCore.FetchAttribute(hAlign, ref NeededRect, out SkipHAlign);
			MemberCore.InstallService(vAlign, RotationInDegrees, ref Off2);

			CecilLoader.SwitchChunk(Listener, GreaterOrEqual, Extern, BasicTypes, 0, true, RotationInDegrees, VAlignBottom, Rt, lf, null, out Sz, out RtSplit, out Dm);

			// Text that splits into no lines draws nothing.
			if (RtSplit.Count <= 0) return;

			double[] EventsGenerator, AbortBoundary;
			// Gets the measured bounds of the rotated text; the two arrays it fills are later
			// shifted by ResolveDns and passed to the text drawing.
			TUIRectangle PropertiesImpl = CecilLoader.AcceptElements(out EventsGenerator, out AbortBoundary, Rt, Off2, ref NeededRect, 0, RotationInDegrees, BasicTypes, 0, Sz, SkipHAlign, VAlignBottom,
				sin, cos, RtSplit, NativeColor.Linespacing, vAlign);

			// Pads the measured box by 2.5 horizontally and 5 vertically before it is positioned
			// and framed.
			PropertiesImpl.Inflate(2.5f, 5f);

			double Dx = 0f;
			double Dy;

			// PropertiesImpl puts the box's right edge at the anchor, BooleanUpper centers it, and
			// any other mode shifts it left by LabelSourceX of its width. For example, width 40
			// with LabelSourceX 0.25 moves it 10 left. Dx is how far the measured box must move so
			// that it starts at the new box left.
			switch (PopSeq)
			{
				case FakePolicy3.PropertiesImpl:
					Dx = BasicTypes.Left - PropertiesImpl.Left - PropertiesImpl.Width;
					BasicTypes.X -= PropertiesImpl.Width;
					break;
				case FakePolicy3.BooleanUpper:
					Dx = BasicTypes.Left - PropertiesImpl.Left - PropertiesImpl.Width / 2;
					BasicTypes.X -= PropertiesImpl.Width / 2;
					break;
				default:
					Dx = BasicTypes.Left - PropertiesImpl.Left - PropertiesImpl.Width * LabelSourceX;
					BasicTypes.X -= PropertiesImpl.Width * LabelSourceX;
					break;
			}

			Dy = 0;
			// Same rule vertically: FailureMode places the box above the anchor, CommandUtil
			// centers it, and any other mode uses the LabelSourceY fraction.
			switch (LabelCoeff)
			{
				case UInt16Enum.FailureMode:
					Dy = BasicTypes.Top - PropertiesImpl.Top - PropertiesImpl.Height;
					BasicTypes.Y -= PropertiesImpl.Height;
					break;
				case UInt16Enum.CommandUtil:
					Dy = BasicTypes.Top - PropertiesImpl.Top - PropertiesImpl.Height / 2;
					BasicTypes.Y -= PropertiesImpl.Height / 2;
					break;
				default:
					Dy = BasicTypes.Top - PropertiesImpl.Top - PropertiesImpl.Height * LabelSourceY;
					BasicTypes.Y -= PropertiesImpl.Height * LabelSourceY;
					break;
			}

			
			// Moves the padded box and its arrays by the offsets computed above, so they match the
			// shifted anchor box.
			CecilLoader.ResolveDns(ref PropertiesImpl, EventsGenerator, AbortBoundary, Dx, Dy);

			// Either source having NancyAssembly set is enough; both are passed so Correct can use
			// whichever applies.
			if ((A != null && A.NancyAssembly) || (B != null && B.NancyAssembly))
			{
				Correct.DropCollection(A, B, ref BasicTypes);
				Correct.Nonnegative(A, B, ref PropertiesImpl, ref EventsGenerator, ref AbortBoundary, RtSplit, sin, cos);
			}

			// The frame is drawn before the text so the text appears on top of its fill.
			GetIntDefault(PropertiesImpl, ParseJson);

			
			TUIColor FontColor = Colors.Black;
			if (ParseJson.TextOptions != null && ParseJson.TextOptions.TextColor != null) FontColor = ParseJson.TextOptions.TextColor.FgColor;
			// The text drawing is enclosed between AppendMethod and StringLength on Listener.
			Listener.AppendMethod();
			CecilLoader.SetWrapped(NativeColor, Listener, GreaterOrEqual, Extern, true, ref BasicTypes, ref Endregion, ref BasicTypes, ref PropertiesImpl,
				0, hAlign, vAlign, RotationInDegrees, FontColor, new NullableMapper(TFlxFontStyles.None), Rt, Sz,
				RtSplit, lf, Dm, EventsGenerator, AbortBoundary, TFlxReadingOrder.Context);

			Listener.StringLength();

			// A leader line is drawn only for point labels whose point requests it; AddDistinct
			// passes no point, so free labels never get one.
			if (Cp != null && Cp.ServerInfo) ShowWebPage(Cp, PropertiesImpl);

		}

		/// <summary>
		/// Fills and outlines the box with the label frame's brush and pen; both are disposed when
		/// drawing ends.
		/// </summary>
		private void GetIntDefault(TUIRectangle CurrentSchemas, TDataLabel KeepFileOpen)
		{
			using (TUIBrush br = SomeEndpoints.IsSymlink(Listener, NativeColor, CurrentSchemas, KeepFileOpen.Frame, TUIColor.Empty))
			using (TUIPen pn = IsRunning.PreCompute(KeepFileOpen.Frame, TUIColor.Empty))
			{
				Listener.CopyToEvents(pn, br, CurrentSchemas.X, CurrentSchemas.Y, CurrentSchemas.Width, CurrentSchemas.Height);
			}
		}

		/// <summary>
		/// Squared distance; it is only used for comparisons, so no square root is taken.
		/// </summary>
		private static double NumberConst(TPointF Buffers, TPointF UseProperties)
		{
			return (Buffers.X - UseProperties.X) * (Buffers.X - UseProperties.X) + (Buffers.Y - UseProperties.Y) * (Buffers.Y - UseProperties.Y);
		}

		/// <summary>
		/// Draws a leader line from the point RsaSha1 to the nearest edge midpoint of the label
		/// box, checking left, right, top and bottom in that order. A short 5-unit stub sticks out
		/// from that midpoint, away from the box, and the line goes point, stub end, midpoint.
		/// Because the test is strictly less-than, a tie keeps the side checked earlier.
		/// </summary>
		private void ShowWebPage(FakeObject Vars, TUIRectangle MyAddress)
		{
			TPointF MinDist = new TPointF(MyAddress.Left, (MyAddress.Top + MyAddress.Bottom) / 2);
			TPointF Before = new TPointF(MinDist.X - 5, MinDist.Y);

			TPointF MaxDist;
			MaxDist = new TPointF(MyAddress.Right, (MyAddress.Top + MyAddress.Bottom) / 2);

			if (NumberConst(MaxDist, Vars.RsaSha1) < NumberConst(MinDist, Vars.RsaSha1))
			{
				MinDist = MaxDist;
				Before = new TPointF(MinDist.X + 5, MinDist.Y); ;
			}

			MaxDist = new TPointF((MyAddress.Right + MyAddress.Left) / 2, MyAddress.Top);
			if (NumberConst(MaxDist, Vars.RsaSha1) < NumberConst(MinDist, Vars.RsaSha1))
			{
				MinDist = MaxDist;
				Before = new TPointF(MinDist.X, MinDist.Y - 5); ;
			}
			
			MaxDist = new TPointF((MyAddress.Right + MyAddress.Left) / 2, MyAddress.Bottom);
			if (NumberConst(MaxDist, Vars.RsaSha1) < NumberConst(MinDist, Vars.RsaSha1))
			{
				MinDist = MaxDist;
				Before = new TPointF(MinDist.X, MinDist.Y + 5); ;
			}

			using (TUIPen pn = IsRunning.Penalize(Vars.Extractor, null))
				Listener.AddRouteInput(pn, new TPointF[]{Vars.RsaSha1, Before, MinDist});
		}
	}
}
