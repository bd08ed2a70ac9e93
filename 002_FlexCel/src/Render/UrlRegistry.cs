/*
 * Builds, places and draws chart data labels. Overflow gets each series' label entries, and
 * BindAll passes each one to ForData; IntLength passes a single label to ForData directly. ForData
 * gets the text from Throws, measures it and moves it to its anchor with WriteVersion. It can move
 * the label again for automatic positions, pushes it back inside Locale with Asymmetric, and draws
 * the frame and text. It may also draw a leader line with MembersBuiltin. ForData reads BtnDown,
 * ConfirmEmail and CurrentMembers, so they must already hold the current bounds, drawing target
 * and helper, which GetBottom and TestDouble replace. IsConvertible and WriteCache turn stored
 * label positions into rectangles.
 */
using System;
using System.ComponentModel;
using FlexCel.Core;
using System.Drawing;


namespace FlexCel.Render
{
	/// <summary>
	/// This class will render a Chart component to an IFlxGraphics, handling different options.
	/// </summary>
	internal class UrlRegistry : RuntimeDispose
	{
		/// <summary>
		/// Series being labelled, indexed by series position. Overflow loops over all of it. Throws
		/// and BindAll bounds-check series indexes against its length before reading titles,
		/// categories, values or formats.
		/// </summary>
		internal FlexCel.Core.ChartSeries[] PlaceHolder1;
		/// <summary>
		/// Optional per-series value arrays, indexed like PlaceHolder1. When not null, Throws reads
		/// value labels from here instead of each series' DataValues.
		/// </summary>
		private readonly object[][] SubStructInfo;
		/// <summary>
		/// Helper used for implicit-object adjustments and for drawing leader lines. The
		/// constructor sets it and TestDouble replaces it.
		/// </summary>
		[FlexCel.Core.Borrower]
		private PatternHelper CurrentMembers;
		#region Tools
		/// <summary>
		/// Divisor in AddScriptlet and padding factor in WriteVersion.
		/// </summary>
		internal const double StreamName = 5;
		/// <summary>
		/// Passed unchanged to every PdbLine.HwndHook call when a number format is chosen.
		/// </summary>
		private bool SourceBundle;
		#endregion

		#region Renderer
		/// <summary>
		/// Passes the shared rendering arguments to the base class and keeps the series, the
		/// optional value override, the helper and the format flag for later label calls.
		/// </summary>
		internal UrlRegistry(OEM_ID style, FlexCel.Core.ExcelFile book, FlexCel.Core.Action2 setting, FlexCel.Core.ExcelChart culture, 
			TUIRectangle property, TUIRectangle collector, TUIRectangle overview, FlexCel.Core.MainPage baseConn, 
			double ignoreSubType, FlexCel.Core.TChartOptions[] initializeInFraction, FlexCel.Core.ChartSeries[] ticketSourceCache, 
			object[][] visual, PatternHelper messageContext, bool flags, bool oROLED, bool AsBoolean):base(style, book, setting, 
			culture, property, collector, overview, baseConn, ignoreSubType, initializeInFraction, flags, oROLED)
		{
			PlaceHolder1 = ticketSourceCache;
			SubStructInfo = visual;
			CurrentMembers = messageContext;
            SourceBundle = AsBoolean;
		}




		/// <summary>
		/// Draws the optional AllHidden label first, with the default title font and no fallback
		/// text. Then, for each series, it gets the label entries from ADouble and skips series
		/// that return null. It walks entries forward from 0 until the first entry whose
		/// SetMethod.X is left of its ParentBlock.Foldings. The remaining entries are then drawn
		/// backward, from the last one down to that entry. Example: CModReqD = 4 and entry 2 is the
		/// first to match; the order is 0, 1, then 4, 3, 2.
		/// </summary>
		internal void Overflow(TDataLabel AllHidden, BaseEntity ADouble,  TUIRectangle[][] UrlCategory)
		{
			if (AllHidden != null)
			{
				IntLength(AllHidden, null, Algorithm.DefaultTitleFont, TUIRectangle.Empty, false);
			}
			for (int serInd0 = 0; serInd0<PlaceHolder1.Length; serInd0++)
			{
				QueryOperator UnusedMappings = ADouble.ReadUInt32(serInd0, PlaceHolder1[serInd0].ChartOptionsIndex);
				if (UnusedMappings == null) continue;
				PlainScript TimeoutInSeconds = new PlainScript();

				// Starts one past the last index, so the backward loop does nothing when no entry
				// matches the forward test.
				int i0 = UnusedMappings.CModReqD + 1;
				// Entry -1 is fetched once per series and passed to every label. Its StateData
				// becomes the frame fallback for labels that have no Frame of their own.
				FilterInput AsNullableGuid = UnusedMappings[-1];
				for (int inverseInd = 0; inverseInd <= UnusedMappings.CModReqD; inverseInd++)
				{
					FilterInput WasModified = UnusedMappings[inverseInd];
					if (WasModified != null && WasModified.ParentBlock != null && WasModified.SetMethod.X < WasModified.ParentBlock.Foldings)
					{
						i0 = inverseInd;
						break;
					}
					// A PlainScript created per series is shared by every label of that series.
					// The matching rectangle comes from the series' ordinal and the point index.
					BindAll(serInd0, WasModified, AsNullableGuid, TimeoutInSeconds, inverseInd, true, MapWithRemap1(UrlCategory, WasModified, inverseInd));
				}

				// ArrayBoolean runs on the shared PlainScript only when the backward pass will
				// draw at least one entry.
				if (i0 <= UnusedMappings.CModReqD) TimeoutInSeconds.ArrayBoolean();


				for (int invInd = UnusedMappings.CModReqD; invInd >= i0; invInd--)
				{
					FilterInput Str2 = UnusedMappings[invInd];
					BindAll(serInd0, Str2, AsNullableGuid, TimeoutInSeconds, invInd, false, MapWithRemap1(UrlCategory, Str2, invInd));
				}
			}
		}

		/// <summary>
		/// Returns ResizePalette[OffsetComparer][IsFromFile], or Empty when the entry is null or
		/// either index is out of range. Rows of different lengths are therefore handled without
		/// exceptions.
		/// </summary>
		private static TUIRectangle MapWithRemap1(TUIRectangle[][] ResizePalette, FilterInput EndpointFilter, int IsFromFile)
		{
			if (EndpointFilter == null || EndpointFilter.OffsetComparer < 0 || EndpointFilter.OffsetComparer >= ResizePalette.Length) return TUIRectangle.Empty;
			if (IsFromFile < 0 || IsFromFile >= ResizePalette[EndpointFilter.OffsetComparer].Length) return TUIRectangle.Empty;
			return ResizePalette[EndpointFilter.OffsetComparer][IsFromFile];
		}

		/// <summary>
		/// Skips null entries, deleted labels and labels whose series index is past PlaceHolder1. A
		/// negative series index falls back to the loop index. The chart-options index still comes
		/// from the loop's series, and RequestedScope travels on as BotServices.
		/// </summary>
		private void BindAll(int TestString, FilterInput SpaRoom2, FilterInput TextArea, PlainScript SpaRoom10, int AnimalProperty, bool RequestedScope, TUIRectangle SourceFile)
		{
			if (SpaRoom2 == null || SpaRoom2.StateData.LabelOptions.Deleted || SpaRoom2.StateData.SeriesIndex >= PlaceHolder1.Length) return;

            TFlxChartFont DefaultDelay = Algorithm.DefaultLabelFont;


            int index0 = SpaRoom2.StateData.SeriesIndex;
			if (index0 < 0) index0 = TestString;

			TDataLabel LastPointValue = TextArea == null? null: TextArea.StateData;

			ForData(SpaRoom2.StateData, LastPointValue, index0, PlaceHolder1[TestString].ChartOptionsIndex, SpaRoom2.TypeMembers, AnimalProperty,
				SpaRoom2.CatchingUp, SpaRoom2.Newest, SpaRoom2.NoAuth, SpaRoom2.IsClosed, SpaRoom2.Openidnp,
                SpaRoom2, SpaRoom2.Scope, SpaRoom2.NetType, DefaultDelay, SpaRoom10, RequestedScope, null, false, SourceFile);
		}

		
		/// <summary>
		/// Returns the label text. Manual labels join their stored values. SeriesInfo labels either
		/// return only the series title, when linked to the chart title, or build series name,
		/// category, value and percent in that order. Any other data type gives null. chartType is
		/// Bar unless AuthProvider has an entry for NumJobsFired; GetTimeout uses it to decide
		/// about #N/A. If any enabled part fails to format, the whole result is null and no label
		/// is drawn.
		/// </summary>
		internal TRichString Throws(ActionJackson IsActive, TDataLabel OpenIdChannel, int Street1, int NumJobsFired, int ExceptionCode, double TextEditor)
		{
			TChartType chartType = TChartType.Bar;
			if (AuthProvider != null && NumJobsFired < AuthProvider.Length) chartType = AuthProvider[NumJobsFired].ChartType;

			TLabelDataValue dataType = OpenIdChannel.LabelOptions.DataType;
			switch (dataType) 
			{
				case TLabelDataValue.Manual:

					object[] values = OpenIdChannel.LabelValues;
					return GoToFile2(values, OpenIdChannel.NumberFormat, chartType);
				case TLabelDataValue.SeriesInfo:
					if (OpenIdChannel.LinkedTo == TLinkOption.ChartTitle)
					{
						object title0 = null;
						if (Street1 >= 0 && Street1 < PlaceHolder1.Length) title0 = PlaceHolder1[Street1].TitleValue;
                        if (title0 != null) 
							return GetTimeout(title0, string.Empty, chartType);
                        
						return null;
					}
					// The separator is "; " unless the label defines its own.
					TRichString SpaRoom7 = new TRichString("; ");
					if (OpenIdChannel.LabelOptions.Separator != null) 
						SpaRoom7 = new TRichString(OpenIdChannel.LabelOptions.Separator);
						
						
					// Stays null until the first enabled part, so a separator goes only between
					// parts. With every part switched off the result stays null.
					TRichString SpaRoom17 = null;

					if (OpenIdChannel.LabelOptions.ShowSeriesName)
					{
						if (SpaRoom17 == null)
						{
							SpaRoom17 = new TRichString();
						}
						else
						{
							SpaRoom17+=SpaRoom7;
						}

						object title = null;
						if (Street1 >= 0 && Street1 < PlaceHolder1.Length) title = Validate.InitEdge(PlaceHolder1[Street1].TitleValue, PlaceHolder1[Street1].SeriesNumber);

						if (title != null) 
						{
							// The series name is formatted with an empty base format string, so no
							// label number format applies to it.
							string TestBool = PdbLine.HwndHook(string.Empty, null, IsActive, SourceBundle);
							TRichString CountBest = GetTimeout(title, TestBool, chartType);
							// A name that formats to null cancels the whole label, not just this
							// part.
							if (CountBest == null) return null;
							SpaRoom17+=CountBest;
						}
					}

					if (OpenIdChannel.LabelOptions.ShowCategories)
					{
						if (SpaRoom17 == null)
						{
							SpaRoom17 = new TRichString();
						}
						else
						{
							SpaRoom17+=SpaRoom7;
						}

						if (Street1 >= 0 && Street1 < PlaceHolder1.Length)
						{
							object[] Categories = PlaceHolder1[Street1].CategoriesValues;
							object Category = null;
							if (Categories != null)
							{
								if (ExceptionCode >= 0 && ExceptionCode < Categories.Length) Category = Categories[ExceptionCode];
							}
							else
							{
								// When the series has no category values, the category text comes
								// from FrontModel.GetOuterLeft for this point. The color it
								// returns is discarded.
								TUIColor ByteValue = TUIColor.Empty;
								string IsReadOnly;
								FrontModel.GetOuterLeft(IsActive, ExceptionCode, 1, out ByteValue, out IsReadOnly);
								Category = IsReadOnly;
							}
					
							if (Category != null)
							{
								string CookieByteValue = null;
								if (PlaceHolder1[Street1].CategoriesFormats != null && ExceptionCode >= 0 && ExceptionCode < PlaceHolder1[Street1].CategoriesFormats.Length) CookieByteValue = PlaceHolder1[Street1].CategoriesFormats[ExceptionCode];
								string SpaRoom14 = null;
								// When percents are shown, the category is formatted with a null
								// format string. Otherwise the label's NumberFormat is combined
								// with the per-category format.
								if (!OpenIdChannel.LabelOptions.ShowPercents)
								{
									SpaRoom14 = PdbLine.HwndHook(OpenIdChannel.NumberFormat, CookieByteValue, IsActive, SourceBundle);
								}
								TRichString SpaRoom16 = GetTimeout(Category, SpaRoom14, chartType);
								if (SpaRoom16 == null) return null;
								SpaRoom17+=SpaRoom16;
							}
						}
					}

					bool showvalues = OpenIdChannel.LabelOptions.ShowValues;
					// This block also runs when only percents are shown and TextEditor is 0. The
					// value is then formatted but not appended, and only serves to cancel the
					// label when it yields null. Example: an empty cell with PlotEmptyCells
					// NotPlotted returns null here.
					if (showvalues || (OpenIdChannel.LabelOptions.ShowPercents && TextEditor == 0))
					{
						if (showvalues)
						{
							if (SpaRoom17 == null)
							{
								SpaRoom17 = new TRichString();
							}
							else
							{
								SpaRoom17+=SpaRoom7;
							}
						}
						
						if (Street1 >= 0 && Street1 < PlaceHolder1.Length)
						{

                            // SubStructInfo takes priority over the series' own DataValues when it
                            // is set.
                            object[] DataValues = SubStructInfo != null
                                ? SubStructInfo[Street1]
                                : PlaceHolder1[Street1].DataValues;							
							if (DataValues != null && ExceptionCode >= 0 && ExceptionCode < DataValues.Length)
							{
								string CookieByteValue = null;
								if (PlaceHolder1[Street1].DataFormats != null && ExceptionCode >= 0 && ExceptionCode < PlaceHolder1[Street1].DataFormats.Length) CookieByteValue = PlaceHolder1[Street1].DataFormats[ExceptionCode];
								string SpaRoom14 = null;
								if (!OpenIdChannel.LabelOptions.ShowPercents)
								{
									SpaRoom14 = PdbLine.HwndHook(OpenIdChannel.NumberFormat, CookieByteValue, IsActive, SourceBundle);
								}
								TRichString SpaRoom16 = GetTimeout(DataValues[ExceptionCode], SpaRoom14, chartType);
								if (SpaRoom16 == null) return null;
								if (showvalues) SpaRoom17+=SpaRoom16;
							}
						}
					}

					// When categories are shown without values, the percent goes on a new line
					// instead of after the separator.
					if (OpenIdChannel.LabelOptions.ShowPercents)
					{
						if (SpaRoom17 == null)
						{
							SpaRoom17 = new TRichString();
						}
						else if (OpenIdChannel.LabelOptions.ShowCategories && !OpenIdChannel.LabelOptions.ShowValues)
						{
							SpaRoom17 += new TRichString("\n");
						}
						else
						{
							SpaRoom17+=SpaRoom7;
						}

						string BootstrapValue = PdbLine.HwndHook(OpenIdChannel.NumberFormat, null, IsActive, SourceBundle);
						// An empty format falls back to "0%", so a TextEditor of 0.25 renders as
						// 25%.
						if (BootstrapValue == null || BootstrapValue.Length == 0) BootstrapValue = "0%";

						TRichString Literal0 = GetTimeout(TextEditor, BootstrapValue, chartType);
						if (Literal0 == null) return null;
						SpaRoom17+=Literal0;
					}


                    return SpaRoom17;
				default:
					return null;
			}
		}


		/// <summary>
		/// Joins manual label values with single spaces. Rich strings are used as they are; other
		/// non-null values go through GetTimeout. Nulls and empty results are skipped, so no double
		/// spaces appear. A null or empty array returns null, but an array whose items are all
		/// empty returns an empty string.
		/// </summary>
		private TRichString GoToFile2(object[] OnExpression, string IsWriteable, TChartType IsLastPage)
		{
			if (OnExpression == null || OnExpression.Length == 0) return null;

			TRichString SpaRoom13 = "";

			for (int i = 0; i < OnExpression.Length; i++)
			{
				TRichString SpaRoom16 = OnExpression[i] as TRichString;
				if (SpaRoom16 != null)
				{
					if (!SpaRoom16.IsEmpty)
					{
						if (SpaRoom13.Length > 0) SpaRoom13 += " ";
						SpaRoom13 += SpaRoom16;
					}
				}
				else if (OnExpression[i] != null)
				{
					TRichString SpaRoom17 = GetTimeout(OnExpression[i], IsWriteable, IsLastPage);
					if (SpaRoom17 != null && !SpaRoom17.IsEmpty)
					{
						if (SpaRoom13.Length > 0) SpaRoom13 += " ";
						SpaRoom13 += SpaRoom17;
					}
				}
			}

			return SpaRoom13;
		}

		/// <summary>
		/// Formats one value. A null value returns null under NotPlotted and formats 0 under Zero;
		/// other modes fall through and format null. #N/A returns null except on Bar charts, where
		/// it falls through and is formatted as the error itself. Any other error value formats as
		/// 0.
		/// </summary>
		private TRichString GetTimeout(object AskForContent, string NextChar, TChartType IsRecording)
		{
            TUIColor Array1 = TUIColor.Empty;
			bool Logger = IsRecording == TChartType.Bar;
			if (AskForContent == null)
			{
				switch (Algorithm.PlotEmptyCells)
				{
					case TPlotEmptyCells.NotPlotted:
						return null;
					case TPlotEmptyCells.Zero:
						return TFlxNumberFormat.FormatValue(0, NextChar, ref Array1, IsEndOfFile, false);
				}
			}

			if (AskForContent is TFlxFormulaErrorValue)
			{
				if ((TFlxFormulaErrorValue) AskForContent == TFlxFormulaErrorValue.ErrNA)
				{
					if (!Logger) return null;
				}
				else
				{
					return TFlxNumberFormat.FormatValue(0, NextChar, ref Array1, IsEndOfFile, false);
				}
			}

			return TFlxNumberFormat.FormatValue(AskForContent, NextChar, ref Array1, IsEndOfFile, false);
		}


		/// <summary>
		/// One StreamName-th of the width, so a 200-wide rectangle gives 40.
		/// </summary>
		internal static double AddScriptlet(TUIRectangle InnerScheduler)
		{
			return InnerScheduler.Width/StreamName;
		}

		/// <summary>
		/// Returns the label rectangle. With a zero-based manual layout, CalcRect places it; mode 0
		/// width becomes AddScriptlet of ViewState, mode 0 height becomes ViewState's full height,
		/// and the edge flags follow XMode and YMode. Otherwise WriteCache places the top-left
		/// corner, with a width of one fifth of Surname and Surname's height.
		/// </summary>
		internal static IntRect IsConvertible(TUIRectangle ViewState, TUIRectangle Surname, TUIRectangle DefaultAnswer, TPointF NoMatch, TDataLabel StartColumn, double EnumProperty, double LastAccessDate, bool RequestDate)
		{

			if (StartColumn.PositionZeroBased.HasValue)
			{
				TChartRelativeRectangle SpaRoom15 = StartColumn.PositionZeroBased.Value;
				TPointF SpaRoom16 = new TPointF(NoMatch.X, NoMatch.Y);
				TUIRectangle NullObject = SpaRoom15.CalcRect(SpaRoom16, ViewState, EnumProperty, LastAccessDate);
				double Value1 = (int)SpaRoom15.WidthMode == 0 ? AddScriptlet(ViewState) : NullObject.Width;
				double Languages = (int)SpaRoom15.HeightMode == 0 ? ViewState.Height : NullObject.Height;
				return new IntRect(new TUIRectangle(NullObject.X, NullObject.Y, Value1, Languages), SpaRoom15.XMode == TChartLayoutMode.Edge, SpaRoom15.YMode == TChartLayoutMode.Edge);
			}
			else
			{
				TPointF SpaRoom15 = WriteCache(StartColumn.PositionXls, ViewState, Surname, DefaultAnswer, NoMatch, EnumProperty, LastAccessDate, RequestDate);
				return new IntRect(new TUIRectangle(SpaRoom15.X, SpaRoom15.Y, AddScriptlet(Surname), Surname.Height));
			}
		}

		/// <summary>
		/// With PointIs0to4000 the point is in 1/4000ths of WorkersHandler: a width of 800 and X of
		/// 2000 gives Left + 400. Otherwise it is an offset from Attempts in 1/1000ths of
		/// StaticName's size, scaled by ShowHelp and RecursionLimit. When INCREASING, axes swap and
		/// signs flip. Example: Attempts.X 100, ShowHelp 1, width 500, Point.X 200 gives 200. The
		/// result is clamped into ToPath.
		/// </summary>
		private static TPointF WriteCache(TXlsChartLabelPosition CommitID, TUIRectangle ToPath, TUIRectangle WorkersHandler, TUIRectangle StaticName, TPointF Attempts, double ShowHelp, double RecursionLimit, bool INCREASING)
		{
			if (CommitID.PointIs0to4000)
			{
				return  new TPointF(WorkersHandler.Left + WorkersHandler.Width * CommitID.Point.X / 4000, WorkersHandler.Top + WorkersHandler.Height * CommitID.Point.Y / 4000);
			}
			else
			{
				double LinkedTo = INCREASING ? -ShowHelp : ShowHelp;
				double UnusedMappings = INCREASING ? -RecursionLimit : RecursionLimit;
				double SpaRoom7 = INCREASING ? CommitID.Point.Y : CommitID.Point.X;
				double AsNullableGuid = INCREASING ? CommitID.Point.X : CommitID.Point.Y;
				double CurrentMembers = Attempts.X + LinkedTo * StaticName.Width * SpaRoom7 / 1000;
				if (CurrentMembers < ToPath.X) CurrentMembers = ToPath.X;
				if (CurrentMembers > ToPath.Right) CurrentMembers = ToPath.Right;
				double last_item = Attempts.Y + UnusedMappings * StaticName.Height * AsNullableGuid / 1000;
				if (last_item < ToPath.Y) last_item = ToPath.Y;
				if (last_item > ToPath.Bottom) last_item = ToPath.Bottom;
				return new TPointF(CurrentMembers, last_item);
			}
		}

		/// <summary>
		/// Draws one label outside the series loop, with a fresh PlainScript and SmartInterior as
		/// fallback text. It returns early when the label, its options or its text options are
		/// missing, or when it is deleted. With Issuer set, EventLogHTML is the anchor and Issuer
		/// travels on as IsListening. ForData then skips the Locale check and the text drawing, but
		/// still records EnclosingRect and draws the frame.
		/// </summary>
		internal void IntLength(TDataLabel ParentFolder, string SmartInterior, FlexCel.Core.TFlxChartFont Defaults, TUIRectangle EventLogHTML, bool Issuer)
		{
			if (ParentFolder == null) return;
			if (ParentFolder.LabelOptions == null || ParentFolder.LabelOptions.Deleted) return;
			if (ParentFolder.TextOptions == null) return;

			TUIRectangle Data;
			if (Issuer)
			{
				Data = EventLogHTML;
			}
			else
			{
				Data = ParentFolder.EnclosingRect;
			}
			PlainScript SpaRoom10 = new PlainScript();
			ForData(ParentFolder, null, ParentFolder.SeriesIndex, 0, new IntRect(Data), 0,0, BatchRequest.BackButton, CookieValue.DeleteRequest, 0,0, null, null, null, Defaults,  SpaRoom10, true, SmartInterior, Issuer, TUIRectangle.Empty);
		}

		/// <summary>
		/// Main label pipeline. It gets the text, measures it and anchors it with WriteVersion. For
		/// automatic positions it may re-anchor on the parent block and shift away from what the
		/// PlainScript holds. It then applies implicit-object adjustments, stores EnclosingRect,
		/// and pushes the label back inside Locale. Finally it draws the frame and text, rotated
		/// when needed, and the optional leader line. It returns early when the label is null,
		/// there is no text, no lines were measured, or the rotated box is fully outside Locale.
		/// </summary>
		internal void ForData(TDataLabel WTimeout, TDataLabel NativeType, int AuthorizeLabel, int IsArray, IntRect GitVersion, int Schedule, double MenuIcon, BatchRequest Translator, CookieValue Unacknowledged, double SecurePassword, double ViewportWidth, FilterInput TenantId, ActionJackson SecondOne, ActionJackson DBProvider, FlexCel.Core.TFlxChartFont DefaultTag, PlainScript ActionName, bool BotServices, string HttpGone, bool IsListening, TUIRectangle NextActionTime)
		{
			if (WTimeout == null) return;

			int rotation = 0;
			// A non-zero Translator replaces the anchor width with a fifth of BtnDown's width. A
			// non-zero Unacknowledged replaces the height with BtnDown's full height.
			if (Translator != 0) GitVersion.ProcessedOuput.Width = AddScriptlet(BtnDown);
			if (Unacknowledged != 0) GitVersion.ProcessedOuput.Height = BtnDown.Height;

			THFlxAlignment align = THFlxAlignment.center;
			TVFlxAlignment valign = TVFlxAlignment.center;
			if (WTimeout.TextOptions != null)
			{
				align = WTimeout.TextOptions.HAlign;
				valign = WTimeout.TextOptions.VAlign;
				rotation = WTimeout.TextOptions.Rotation;
			}

			// Uses the label's own font when set, otherwise DefaultTag or the default label font.
			// Either one is scaled by GroupCommon.
			TUIFont HasEndTag; TUITextDecoration ZoomToWindow;
			if (WTimeout.TextOptions != null && WTimeout.TextOptions.Font != null)
			{
				HasEndTag = LastRecordType.WithCookie(WTimeout.TextOptions.Font.Font, WTimeout.TextOptions.Font.Scale * GroupCommon);
				ZoomToWindow = FlexCel.Core.ExcelFont.ConvertTextDecoration(WTimeout.TextOptions.Font.Font);
			}
			else
			{
                TFlxChartFont chrtFont = Algorithm.DefaultLabelFont;
				if (DefaultTag != null) chrtFont = DefaultTag;
				HasEndTag = LastRecordType.WithCookie(chrtFont.Font, chrtFont.Scale *GroupCommon);
				ZoomToWindow = FlexCel.Core.ExcelFont.ConvertTextDecoration(chrtFont.Font);
			}
			// When Throws yields nothing, HttpGone is drawn instead. When both are empty, nothing
			// is drawn.
			TRichString CountBest = this.Throws(null, WTimeout, AuthorizeLabel, IsArray, Schedule, MenuIcon);
			if (CountBest == null || String.IsNullOrEmpty(CountBest.Value))
			{
                if (string.IsNullOrEmpty(HttpGone)) return;
				CountBest = HttpGone;
			}

			StubConnection Object = new StubConnection(CountBest, TFlxReadingOrder.Context);
			if (Object.MinLine == null) return;
            TUIRectangle Jobtype = TUIRectangle.Empty;

            bool BookFeatures;
            // TextAngle is applied only when drawing. Layout uses IsBsonNull = 0, so StandTest is
            // 0 and DefaultTimeout is 1.
            double TextAngle = RepositoryStub.Stopping(rotation, out BookFeatures, false);
			double IsBsonNull = 0;
			double StandTest = Math.Sin(IsBsonNull * Math.PI / 180);
			double DefaultTimeout = Math.Cos(IsBsonNull * Math.PI / 180);

			FlashTarget Venues = FlashTarget.UTF8NoBom;
            ConfigLog MetaData = ConfigLog.FirstEvent;
            double[] NewReference, Throttle;
            double PointsEnum, IsListCreated;

            bool CaseType; RepositoryStub.SetKeyColumns(align, ref Venues, out CaseType); RepositoryStub.Bootstrap(valign, IsBsonNull, ref MetaData);

            TUISize AuthorAge; GuidController IsShuttingDown; AbstractMargin InheritsType;

			// Measures the text into AuthorAge, IsShuttingDown and InheritsType. An empty
			// IsShuttingDown ends the call.
			TwilioCallList.Test3Keys(ConfirmEmail, LastRecordType, GroupCommon, GitVersion.ProcessedOuput, 0, true,  IsBsonNull,BookFeatures, Object, HasEndTag, null, out AuthorAge, out IsShuttingDown, out InheritsType);

			if (IsShuttingDown.Count <= 0) return;
            // Moves the anchor by the alignment modes and returns the padded text rectangle in
            // Jobtype, plus the horizontal and vertical offsets.
            WriteVersion(ref GitVersion.ProcessedOuput, Translator, Unacknowledged, SecurePassword, ViewportWidth, valign, CaseType,Object, BookFeatures,IsBsonNull, StandTest, DefaultTimeout, AuthorAge, IsShuttingDown, ref Venues, MetaData, out NewReference, out Throttle, out Jobtype, out PointsEnum, out IsListCreated);

			TwilioCallList.TestNestedOr(ref Jobtype, NewReference, Throttle, PointsEnum, IsListCreated);

			PointsEnum = 0; IsListCreated = 0;
			bool BotSettings = false; 
			// For Automatic and AutoPie labels whose box is not fully inside the parent block's
			// angular range, the label is laid out again from ParentBlock.SourceType with the
			// block's own alignment values. BotSettings records that this happened.
			if (TestInt64(WTimeout.LabelOptions.Position) && TenantId != null && TenantId.ParentBlock != null && !WindowClosed(Jobtype, TenantId.ParentBlock.Foldings, TenantId.ParentBlock.ReadDouble, TenantId.ParentBlock.HtmlRe, TenantId.ParentBlock.Unicode, TenantId.ParentBlock.UncheckedFunc))
			{

				GitVersion.ProcessedOuput = TenantId.ParentBlock.SourceType;

				if (Translator != 0) GitVersion.ProcessedOuput.Width = AddScriptlet(BtnDown);
				if (Unacknowledged != 0) GitVersion.ProcessedOuput.Height = BtnDown.Height;

				this.WriteVersion(ref GitVersion.ProcessedOuput, TenantId.ParentBlock.SelectedPlugin, TenantId.ParentBlock.Fingerprint, TenantId.ParentBlock.ContactName, TenantId.ParentBlock.DbTransaction, valign, CaseType, Object, BookFeatures, IsBsonNull, StandTest, DefaultTimeout, AuthorAge, IsShuttingDown, ref Venues, MetaData, out NewReference, out Throttle, out Jobtype, out PointsEnum, out IsListCreated);

				TwilioCallList.TestNestedOr(ref Jobtype, NewReference, Throttle, PointsEnum, IsListCreated);
				PointsEnum = 0;
                IsListCreated = 0;
				BotSettings = true;

			}

			bool Scope0 = false;
			// After re-anchoring, if the PlainScript reports a clash, TestSetWrapped proposes a
			// shift. The shift is limited so Jobtype stays within BtnDown. Example: Jobtype.X 5,
			// BtnDown.X 10 and a shift of -8 becomes +5.
			if (TestInt64(WTimeout.LabelOptions.Position) && ActionName.ParseFatMethod() && BotSettings && ActionName.NotifyResumed(Jobtype))
			{

                ActionName.TestSetWrapped(TenantId.ParentBlock.Foldings, TenantId.ParentBlock.ReadDouble, Jobtype, out PointsEnum, out IsListCreated, BotServices);

				if (Jobtype.X + PointsEnum < BtnDown.X) PointsEnum = -Jobtype.X + BtnDown.X;
				if (Jobtype.Y + IsListCreated < BtnDown.Y) IsListCreated = -Jobtype.Y + BtnDown.Y;
				if (Jobtype.Right + PointsEnum > BtnDown.Right) PointsEnum = -Jobtype.Right + BtnDown.Right;
				if (Jobtype.Bottom + IsListCreated > BtnDown.Bottom) IsListCreated = -Jobtype.Bottom + BtnDown.Bottom;

				GitVersion.ProcessedOuput.X += PointsEnum;
				GitVersion.ProcessedOuput.Y += IsListCreated;
                Scope0 = true;
				TwilioCallList.TestNestedOr(ref Jobtype, NewReference, Throttle, PointsEnum, IsListCreated);
				PointsEnum = 0;
                IsListCreated = 0;
			}

			// The final rectangle is handed to the shared PlainScript after any shift.
			ActionName.RemoveRecord(Jobtype);

			// && binds tighter than ||, so either ActionJackson being implicit is enough to enter.
			if (SecondOne != null && SecondOne.Implicit || DBProvider != null && DBProvider.Implicit)
			{
				if (!GitVersion.CurrentValue && !GitVersion.HashCodeMethod)
				{
					CurrentMembers.AssertHasFile(SecondOne, DBProvider, ref GitVersion.ProcessedOuput);
					CurrentMembers.GetEndOffset(SecondOne, DBProvider, ref Jobtype, ref NewReference, ref Throttle, IsShuttingDown, StandTest, DefaultTimeout);
				}
			}

			WTimeout.EnclosingRect = Jobtype;
			bool saveDefault = TextAngle != 0;

			if (!IsListening)
			{
				// Rotates the text box by TextAngle. Labels whose rotated bounds lie fully outside
				// Locale are not drawn; others are shifted back inside.
				TUIRectangle EventLogByDateFrom = TryMove(Jobtype, TextAngle);
				if (EventLogByDateFrom.FullyOutside(Locale)) return;
				Asymmetric(EventLogByDateFrom, ref Jobtype, ref GitVersion.ProcessedOuput, ref NewReference, ref Throttle, ref Scope0);
			}

			// The frame comes from the fallback label only when this label has no Frame of its
			// own.
			TDataLabel GroupManager = WTimeout.Frame == null && NativeType != null ? NativeType : WTimeout;
			TUIRectangle DefaultUrl = GitVersion.ProcessedOuput;

			// When TextAngle is non-zero, frame and text drawing sit between
			// ConfirmEmail.MoveViewUp, centered on Jobtype, and ConfirmEmail.MultipleItems.
			if (saveDefault)
			{
				ConfirmEmail.CheckNotNull();
				ConfirmEmail.MoveViewUp(Jobtype.Left + Jobtype.Width/2, Jobtype.Top + Jobtype.Height/2, TextAngle);
			}

			GenAssignLocal(Jobtype, GroupManager,  IsBsonNull);
			
			if (!IsListening)
			{
				CreateWith(WTimeout, DefaultUrl, Jobtype, align, valign, IsBsonNull, AuthorAge, IsShuttingDown, HasEndTag, ZoomToWindow, InheritsType, NewReference, Throttle);
			}

			if (saveDefault)
			{
				ConfirmEmail.MultipleItems();
			}
			// Leader lines are drawn only when ColorInHigh is set, and for automatic positions
			// only after re-anchoring. The implicit adjustment is applied to a copy, EditAction,
			// so Jobtype is left unchanged.
			if (TenantId != null && TenantId.ColorInHigh)
			{
				TUIRectangle EditAction = Jobtype;

				if (!TestInt64(WTimeout.LabelOptions.Position) || BotSettings)
				{
					if (SecondOne != null && SecondOne.Implicit || DBProvider != null && DBProvider.Implicit)
					{
						if (!GitVersion.CurrentValue && !GitVersion.HashCodeMethod)
						{
							CurrentMembers.GetEndOffset(SecondOne, DBProvider, ref EditAction, ref NewReference, ref Throttle, IsShuttingDown, StandTest, DefaultTimeout);
						}
					}
                
					MembersBuiltin(SecondOne, DBProvider, TenantId, EditAction, Scope0, ActionName, NextActionTime);
				}
			}

		}

		/// <summary>
		/// Rotates the four corners about the center by Advanced degrees and returns their bounding
		/// box. A 40x20 box turned by 90 degrees becomes 20x40 with the same center.
		/// </summary>
		private TUIRectangle TryMove(TUIRectangle IsBoundary, double Advanced)
		{
			double trueExpression = Math.Sin(Advanced * Math.PI / 180);
			double randomBytes = Math.Cos(Advanced * Math.PI / 180);

			TPointF SplitHelper = new TPointF(IsBoundary.Left + IsBoundary.Width / 2, IsBoundary.Top + IsBoundary.Height / 2);

			TPointF TopLeft = FindWord2(trueExpression, randomBytes, IsBoundary.Location, SplitHelper);
			TPointF BottomRight = FindWord2(trueExpression, randomBytes, IsBoundary.BottomRight, SplitHelper);
			TPointF Url = FindWord2(trueExpression, randomBytes, new TPointF(IsBoundary.Left, IsBoundary.Bottom), SplitHelper);
			TPointF Literal0 = FindWord2(trueExpression, randomBytes, new TPointF(IsBoundary.Right, IsBoundary.Top), SplitHelper);

			return TUIRectangle.FromLTRB(Math.Min(Math.Min(Math.Min(TopLeft.X, BottomRight.X), Url.X), Literal0.X),
				Math.Min(Math.Min(Math.Min(TopLeft.Y, BottomRight.Y), Url.Y), Literal0.Y),
				Math.Max(Math.Max(Math.Max(TopLeft.X, BottomRight.X), Url.X), Literal0.X),
				Math.Max(Math.Max(Math.Max(TopLeft.Y, BottomRight.Y), Url.Y), Literal0.Y));
		}

		/// <summary>
		/// Standard 2D rotation about SettingName. With cos 0 and sin 1, an offset of (10, 0)
		/// becomes (0, 10).
		/// </summary>
		private TPointF FindWord2(double TrueExpression, double RandomBytes, TPointF Abbreviated, TPointF SettingName)
		{
			double X0=Abbreviated.X-SettingName.X;
			double Y0=Abbreviated.Y-SettingName.Y;

			return new TPointF(SettingName.X + X0*RandomBytes - Y0*TrueExpression, SettingName.Y + X0*TrueExpression + Y0*RandomBytes);
		}

        /// <summary>
        /// Text color defaults to theme Dark1. Only a solid text fill overrides it; other fill
        /// kinds keep the default. The whole label is then drawn through GetLineNumber with line
        /// spacing factor 1.
        /// </summary>
        private void CreateWith(TDataLabel UserUrl, TUIRectangle IsInvalid, TUIRectangle RetryToolTip, THFlxAlignment CreditCard, TVFlxAlignment BookRestaurant, double NullObject, TUISize PageEnumerator, GuidController QueryUrl, TUIFont HasEndTag, TUITextDecoration ZoomToWindow, AbstractMargin UniqueId, double[] StartTimeUtc, double[] Jobtype)
		{
			TUIColor LastDismissed = IsEndOfFile.GetColorTheme(TThemeColor.Dark1).ToColor(IsEndOfFile);
			if (UserUrl.TextOptions != null && UserUrl.TextOptions.TextColor != null)
			{
				TSolidFill FirstTime = UserUrl.TextOptions.TextColor.Fill.GetFill(IsEndOfFile) as TSolidFill;
				if (FirstTime != null) LastDismissed = FirstTime.Color.ToColor(IsEndOfFile);
			}

			ConfirmEmail.CheckNotNull();
			TwilioCallList.GetLineNumber(IsEndOfFile, ConfirmEmail, LastRecordType, GroupCommon, PixAutoHide, IsInvalid, BtnDown, IsInvalid, RetryToolTip, 0, CreditCard, BookRestaurant, NullObject, LastDismissed, new StringCrypto(TFlxFontStyles.None), PageEnumerator, QueryUrl, HasEndTag, ZoomToWindow, UniqueId, StartTimeUtc, Jobtype, 1);

			ConfirmEmail.MultipleItems();
		}

		

		/// <summary>
		/// Shifts both rectangles, and every coordinate in the two arrays, so the rotated bounds
		/// fit in Locale. Left and top are corrected before right and bottom. A box larger than
		/// Locale therefore ends up aligned right or bottom. Example: ImExplicit.X -5 with Locale.X
		/// 0 shifts everything by +5.
		/// </summary>
		private void Asymmetric(TUIRectangle ImExplicit, ref TUIRectangle MetadataName, ref TUIRectangle Behavior, ref double[] CurrentDomain, ref double[] EqualsSign, ref bool AdjustSubject)
		{
			if (ImExplicit.X < Locale.X)
			{
				double Args0 =Locale.X - ImExplicit.X;
				Behavior.X += Args0; GetSetting1(CurrentDomain, Args0);
				MetadataName.X += Args0;
				AdjustSubject = true;
			}

			if (ImExplicit.Y < Locale.Y)
			{
				double Url =Locale.Y - ImExplicit.Y;
				Behavior.Y += Url; GetSetting1(EqualsSign, Url);
				MetadataName.Y += Url;
				AdjustSubject = true;
			}

			if (ImExplicit.Right > Locale.Right)
			{
				double Literal0 = ImExplicit.Right - Locale.Right;
				Behavior.X -= Literal0;
				MetadataName.X -= Literal0; GetSetting1(CurrentDomain, -Literal0);
				AdjustSubject = true;
			}

			if (ImExplicit.Bottom > Locale.Bottom)
			{
				double getTimeout = ImExplicit.Bottom - Locale.Bottom;
				Behavior.Y -= getTimeout;
				MetadataName.Y -= getTimeout; GetSetting1(EqualsSign, -getTimeout);
				AdjustSubject = true;
			}
		}

		/// <summary>
		/// Adds WriteRole to every element in place; the array must not be null.
		/// </summary>
		private void GetSetting1( double[] MaxReadSize, double WriteRole)
		{
			for (int local1=0; local1<MaxReadSize.Length; local1++)
			{
				MaxReadSize[local1] += WriteRole;
			}
		}

		/// <summary>
		/// True for AutoPie and Automatic positions, the only cases that allow re-anchoring and
		/// collision shifts.
		/// </summary>
		private bool TestInt64(TDataLabelPosition KeyUpdates)
		{
			return KeyUpdates == TDataLabelPosition.AutoPie || KeyUpdates == TDataLabelPosition.Automatic;
		}

        /// <summary>
        /// Measures the text box and pads it. Near-vertical angles, strictly between 45 and 135
        /// degrees either sign, swap the padding axes; at angle 0 the padding is
        /// StreamName*GroupCommon/2 horizontally and /4 vertically. The anchor then moves back by
        /// the full, half or IndentLengths-scaled box size, depending on PortType and ByteValue.
        /// The outputs are the horizontal and vertical offsets between box and anchor.
        /// </summary>
        private void WriteVersion(ref TUIRectangle PipelineHooks, BatchRequest PortType, CookieValue ByteValue, double IndentLengths, double IsCount, TVFlxAlignment RawDocuments, bool Highlight, StubConnection ShowLines, bool UsingToken, double IsSane, double IsAbsolute, double IsPolymorphic, TUISize Values1, GuidController IsShuttingDown, ref FlashTarget Venues, ConfigLog MetaData, out double[] NewReference ,out double[] Throttle, out TUIRectangle AuthorAge, out double IsListCreated, out double InheritsType)

		{
			AuthorAge = TwilioCallList.ComputeSHA256(out NewReference, out Throttle, ShowLines, MetaData, ref Venues, 0, IsSane, PipelineHooks, 0, Values1, Highlight, UsingToken,IsAbsolute , IsPolymorphic, IsShuttingDown, IsEndOfFile.Linespacing, RawDocuments, false);

			if (IsSane > 45 && IsSane < 135 || IsSane < -45 && IsSane > -135)
			{
				AuthorAge.Inflate(StreamName*GroupCommon/4, StreamName*GroupCommon/2);
			}
			else
			{
				AuthorAge.Inflate(StreamName*GroupCommon/2, StreamName*GroupCommon/4);
			}

            IsListCreated = 0;
            switch (PortType)
			{
				case BatchRequest.ImageSep:
					IsListCreated = PipelineHooks.Left - AuthorAge.Left - AuthorAge.Width;
					PipelineHooks.X -= AuthorAge.Width;
					break;
				case BatchRequest.FnDo19:
					IsListCreated = PipelineHooks.Left - AuthorAge.Left - AuthorAge.Width/2;
					PipelineHooks.X -= AuthorAge.Width / 2;
					break;
				default:
					IsListCreated = PipelineHooks.Left - AuthorAge.Left - AuthorAge.Width * IndentLengths;
					PipelineHooks.X -= AuthorAge.Width * IndentLengths;
					break;
			}


            InheritsType = 0;
            switch (ByteValue)
			{
				case CookieValue.TheInvoker:
					InheritsType = PipelineHooks.Top - AuthorAge.Top - AuthorAge.Height;
					PipelineHooks.Y -= AuthorAge.Height;
					break;
				case CookieValue.ServiceType:
					InheritsType = PipelineHooks.Top - AuthorAge.Top - AuthorAge.Height/2;
					PipelineHooks.Y -= AuthorAge.Height / 2;
					break;
				default:
					InheritsType = PipelineHooks.Top - AuthorAge.Top - AuthorAge.Height * IsCount;
					PipelineHooks.Y -= AuthorAge.Height * IsCount;
					break;
			}
		}

		/// <summary>
		/// True only when all four corners lie strictly inside the angle range (Sparkplugs,
		/// StartTags) seen from (ResponseStatus, ClrNamespace). A corner exactly at that center
		/// counts as outside.
		/// </summary>
		public static bool WindowClosed(TUIRectangle AcceptUrl, double ResponseStatus, double ClrNamespace, double NumericValue, double Sparkplugs, double StartTags)
		{
			if (!OnPoolDisposed(ResponseStatus, ClrNamespace, AcceptUrl.Left, AcceptUrl.Top, Sparkplugs, StartTags)) return false;
			if (!OnPoolDisposed(ResponseStatus, ClrNamespace, AcceptUrl.Right, AcceptUrl.Top, Sparkplugs, StartTags)) return false;
			if (!OnPoolDisposed(ResponseStatus, ClrNamespace, AcceptUrl.Left, AcceptUrl.Bottom, Sparkplugs, StartTags)) return false;
			if (!OnPoolDisposed(ResponseStatus, ClrNamespace, AcceptUrl.Right, AcceptUrl.Bottom, Sparkplugs, StartTags)) return false;
			
			return true;
		}

       /// <summary>
       /// Computes the corner's direction with Atan2, in screen coordinates, and normalizes it
       /// before the strict range test.
       /// </summary>
       private static bool OnPoolDisposed(double IsWin32, double UserFlags, double Values6, double AdjustDuration, double LastWriteTime, double DefaultToken)
        {
            if (IsWin32 == Values6 && UserFlags == AdjustDuration) return false;

            double angle = LengthIs60(Math.Atan2(AdjustDuration - UserFlags, Values6 - IsWin32), LastWriteTime, DefaultToken);

            return (angle > LastWriteTime && angle < DefaultToken);
        }

        /// <summary>
        /// Adds or subtracts 2π until the angle falls within the range. Example: -π/2 with the
        /// range 0 to 2π becomes 3π/2.
        /// </summary>
        private static double LengthIs60(double TextSnapshot, double CorType, double Documentation)
        {
            double ret = TextSnapshot;
            while (ret < CorType) ret += 2 * Math.PI;
            while (ret > Documentation) ret -= 2 * Math.PI;
            return ret;
        }

		/// <summary>
		/// Fills and outlines IDoWork with the brush and pen built from the label's Frame. Both are
		/// disposed by the using blocks.
		/// </summary>
		private void GenAssignLocal(TUIRectangle IDoWork, TDataLabel DefaultCreator,  double Signum)
		{
			using (TUIBrush ShouldUpgrade = FrontModel.ValidIfTrue(ConfirmEmail, IsEndOfFile, IDoWork, DefaultCreator.Frame, TUIColor.Empty, ProxyGenerator.OperatorsUnary))
			using (TUIPen BubbleArg  = FrontModel.SpawnMethod(DefaultCreator.Frame, TUIColor.Empty, ProxyGenerator.OperatorsUnary))
			{
				ConfirmEmail.AcceptJson(BubbleArg, ShouldUpgrade, IDoWork.X, IDoWork.Y, IDoWork.Width, IDoWork.Height);			
			}
		}

		/// <summary>
		/// Squared distance without a square root: (0,0) to (3,4) gives 25. Callers only compare
		/// values.
		/// </summary>
		private static double PassThruList(TPointF ValueIndexes, TPointF Inches)
		{			
			return (ValueIndexes.X-Inches.X)*(ValueIndexes.X-Inches.X)+(ValueIndexes.Y-Inches.Y)*(ValueIndexes.Y - Inches.Y); 
		}


		/// <summary>
		/// Draws a leader line from the point anchor SetMethod to the label, after ToProper may
		/// have moved the anchor. Candidates are the midpoint of the side facing the anchor,
		/// horizontally and vertically, each with an elbow 5 units out clamped toward the anchor.
		/// The candidate with the lower ParseTestCase wins, with ties going to the nearer one. The
		/// line bends at the elbow only when the anchor is farther from it than the label is.
		/// </summary>
		private void MembersBuiltin(ActionJackson BirthYear, ActionJackson Value1,  FilterInput IsBsonNull, TUIRectangle Jobgroup, bool Member3, PlainScript IsDesktopWin32, TUIRectangle AnotherThing)
		{
			TPointF CommonScope = TPointF.Empty;
			TPointF WebGlimpseCmd = TPointF.Empty;
			TPointF InnerProx = TPointF.Empty;
			TPointF TypeNodeProp = TPointF.Empty;

			ToProper(IsBsonNull, Jobgroup, AnotherThing);

			if (Jobgroup.Left > IsBsonNull.SetMethod.X)
			{
				CommonScope = new TPointF(Jobgroup.Left, (Jobgroup.Top + Jobgroup.Bottom)/2);
				WebGlimpseCmd = new TPointF(CommonScope.X - 5, CommonScope.Y);
                WebGlimpseCmd.X = EqualsTest(IsBsonNull.SetMethod.X, CommonScope.X, WebGlimpseCmd.X);
			}

			if (Jobgroup.Right < IsBsonNull.SetMethod.X)
			{
				CommonScope = new TPointF(Jobgroup.Right, (Jobgroup.Top + Jobgroup.Bottom)/2);
				WebGlimpseCmd = new TPointF(CommonScope.X + 5, CommonScope.Y);
                WebGlimpseCmd.X = EqualsTest(IsBsonNull.SetMethod.X, CommonScope.X, WebGlimpseCmd.X);
			}

			if (Jobgroup.Top > IsBsonNull.SetMethod.Y)
			{
				InnerProx = new TPointF((Jobgroup.Right + Jobgroup.Left)/2, Jobgroup.Top);
				TypeNodeProp = new TPointF(InnerProx.X, InnerProx.Y - 5);
                TypeNodeProp.Y = EqualsTest(IsBsonNull.SetMethod.Y, InnerProx.Y, TypeNodeProp.Y);
			}

			if (Jobgroup.Bottom < IsBsonNull.SetMethod.Y)
			{
				InnerProx = new TPointF((Jobgroup.Right + Jobgroup.Left)/2, Jobgroup.Bottom);
				TypeNodeProp = new TPointF(InnerProx.X, InnerProx.Y + 5);
                TypeNodeProp.Y = EqualsTest(IsBsonNull.SetMethod.Y, InnerProx.Y, TypeNodeProp.Y);
			}

            TPointF securedPoint, orHoweverPoint;
            bool parentalMembers;
			// TPointF.Empty marks that no candidate was found on that axis. With neither axis set,
			// no line is drawn.
			if (CommonScope == TPointF.Empty) 
			{
				if (InnerProx == TPointF.Empty) return;

				securedPoint = InnerProx;
				orHoweverPoint = TypeNodeProp;
            } 
            else if (InnerProx != TPointF.Empty)
			{
				int Seed = IsDesktopWin32.ParseTestCase(CommonScope, IsBsonNull.SetMethod);
				int Jobtype = IsDesktopWin32.ParseTestCase(InnerProx, IsBsonNull.SetMethod);
				if (Seed < Jobtype)
				{
					securedPoint = CommonScope;
					orHoweverPoint = WebGlimpseCmd;
				}
				else if (Seed > Jobtype)
				{
					securedPoint = InnerProx;
					orHoweverPoint = TypeNodeProp;
				}
				else if (PassThruList(CommonScope, IsBsonNull.SetMethod) < PassThruList(InnerProx, IsBsonNull.SetMethod))
				{
					securedPoint = CommonScope;
					orHoweverPoint = WebGlimpseCmd;
				}
				else 
				{
					securedPoint = InnerProx;
					orHoweverPoint = TypeNodeProp;
				}
			}
			else
			{
				securedPoint = CommonScope;
				orHoweverPoint = WebGlimpseCmd;
			}

			parentalMembers = PassThruList(IsBsonNull.SetMethod, orHoweverPoint) > PassThruList(orHoweverPoint, securedPoint);

            // Lines shorter than 14 * GroupCommon are skipped, since sqrt(7*28) is 14, unless the
            // label was shifted. They are also skipped when the attach point is inside Field100.
            if (!Member3 && PassThruList(securedPoint, IsBsonNull.SetMethod) < 7 * 28 * GroupCommon * GroupCommon) return;
			if (IsBsonNull.Field100.Contains(securedPoint, 0)) return;

			using (TUIPen PenForUrl = FrontModel.UpperCaseTest(IsBsonNull.Opacity, ProxyGenerator.VS2010Project, true))
			{
				TPointF[] AreActive = new TPointF[parentalMembers? 3: 2];
                AreActive[0] = IsBsonNull.SetMethod;

                if (parentalMembers) 
				{			
					AreActive[1] = orHoweverPoint;
					AreActive[2] = securedPoint;
				}
				else
				{
					AreActive[1] = securedPoint;
				}
			
				CurrentMembers.EnsureIndexes(BirthYear, Value1, PenForUrl, AreActive);
			}
		}

		/// <summary>
		/// When ReadTime is set, moves the anchor to the midpoint of a Field100 edge that faces the
		/// label's center and lines up with Required. Strict beyond-edge tests run first, then
		/// half-way tests. The first match wins.
		/// </summary>
		private	void ToProper(FilterInput WhiteSpaceText, TUIRectangle Suspended, TUIRectangle Required)
		{
			if (WhiteSpaceText.Field100 == TUIRectangle.Empty || !WhiteSpaceText.ReadTime) return;

			TPointF SpaRoom8 = new TPointF((Suspended.Left + Suspended.Right)/2, (Suspended.Top + Suspended.Bottom)/2);


			if (SpaRoom8.Y <= WhiteSpaceText.Field100.Top && WhiteSpaceText.Field100.Top == Required.Y)
			{
				WhiteSpaceText.SetMethod = new TPointF((WhiteSpaceText.Field100.Left + WhiteSpaceText.Field100.Right)/2, WhiteSpaceText.Field100.Top);
				return;
			}

			if (SpaRoom8.Y >= WhiteSpaceText.Field100.Bottom && WhiteSpaceText.Field100.Bottom == Required.Height)
			{
				WhiteSpaceText.SetMethod = new TPointF((WhiteSpaceText.Field100.Left + WhiteSpaceText.Field100.Right)/2, WhiteSpaceText.Field100.Bottom);
				return;
			}


			if (SpaRoom8.X <= WhiteSpaceText.Field100.Left && WhiteSpaceText.Field100.Left == Required.X)
			{
				WhiteSpaceText.SetMethod = new TPointF(WhiteSpaceText.Field100.Left, (WhiteSpaceText.Field100.Top + WhiteSpaceText.Field100.Bottom)/2);
				return;
			}

			if (SpaRoom8.X >= WhiteSpaceText.Field100.Right && WhiteSpaceText.Field100.Right == Required.Width)
			{
				WhiteSpaceText.SetMethod = new TPointF(WhiteSpaceText.Field100.Right, (WhiteSpaceText.Field100.Top + WhiteSpaceText.Field100.Bottom)/2);
				return;
			}

			if (SpaRoom8.Y <= (WhiteSpaceText.Field100.Top + WhiteSpaceText.Field100.Bottom)/2 && WhiteSpaceText.Field100.Top == Required.Y)
			{
				WhiteSpaceText.SetMethod = new TPointF((WhiteSpaceText.Field100.Left + WhiteSpaceText.Field100.Right)/2, WhiteSpaceText.Field100.Top);
				return;
			}

			if (SpaRoom8.Y >= (WhiteSpaceText.Field100.Top + WhiteSpaceText.Field100.Bottom)/2 && WhiteSpaceText.Field100.Bottom == Required.Height)
			{
				WhiteSpaceText.SetMethod = new TPointF((WhiteSpaceText.Field100.Left + WhiteSpaceText.Field100.Right)/2, WhiteSpaceText.Field100.Bottom);
				return;
			}


			if (SpaRoom8.X <= (WhiteSpaceText.Field100.Left + WhiteSpaceText.Field100.Right)/2 && WhiteSpaceText.Field100.Left == Required.X)
			{
				WhiteSpaceText.SetMethod = new TPointF(WhiteSpaceText.Field100.Left, (WhiteSpaceText.Field100.Top + WhiteSpaceText.Field100.Bottom)/2);
				return;
			}

			if (SpaRoom8.X >= (WhiteSpaceText.Field100.Left + WhiteSpaceText.Field100.Right)/2 && WhiteSpaceText.Field100.Right == Required.Width)
			{
				WhiteSpaceText.SetMethod = new TPointF(WhiteSpaceText.Field100.Right, (WhiteSpaceText.Field100.Top + WhiteSpaceText.Field100.Bottom)/2);
				return;
			}
		}

        /// <summary>
        /// Clamps ByteCount between ListName and AuthType in either order. Example: 10 and 20 with
        /// a ByteCount of 25 gives 20.
        /// </summary>
        private double EqualsTest(double ListName, double AuthType, double ByteCount)
        {
            if (ListName < AuthType)
            {
                if (ByteCount > AuthType) return AuthType;
                if (ByteCount < ListName) return ListName;
            }
            else
            {
                if (ByteCount > ListName) return ListName;
                if (ByteCount < AuthType) return AuthType;
            }
            return ByteCount;
        }

		/// <summary>
		/// Replaces the drawing target and helper used by later ForData calls.
		/// </summary>
		internal void TestDouble(FlexCel.Core.Action2 Balance, PatternHelper Anchor)
		{
			ConfirmEmail = Balance;
			CurrentMembers = Anchor;
		}

		/// <summary>
		/// Sets BtnDown, the bounds ForData uses for label sizes and collision clamping.
		/// </summary>
		internal void GetBottom(TUIRectangle ShowToDoList)
		{
			BtnDown = ShowToDoList;
		}
		#endregion
	}
}
