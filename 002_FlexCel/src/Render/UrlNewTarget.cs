/*
 * Builds, lays out and draws chart data labels: it makes each label's text from point values,
 * categories, series names, cell-range texts and percentages, measures and rotates it, places it
 * around its anchor, keeps it inside the graph area, and draws its frame, text, optional legend
 * key and leader line. GetMemberProps walks the points of every series and sends each one through
 * Subtraction to CreateHotel. CreateHotel gets the text from FromStringTest, the rectangles from
 * PushObject and the in-area shifts from NoMagic, then draws with Destructor, GetNativeCode and
 * InfoMessage. Shared state is the series data given to the constructor, the graphics and helper
 * stored by GetAliases, and the area stored by TryGetViewData, which CreateHotel reads as
 * LastCallNum. Automatic placement of the points in one series is coordinated through a single
 * DerivedType object.
 */
using System;
using System.Collections.Generic;
using System.Text;

using FlexCel.Core;


namespace FlexCel.Render
{
internal class UrlNewTarget:JsonOutput
{

	/// <summary>
	/// Passes the common chart arguments to the base output and keeps the label-specific data: the
	/// series, optional per-point value overrides, per-point cell-range texts, the helper used for
	/// axis offsets and leader lines, a flag forwarded to every number-format lookup, and the
	/// object that draws legend keys.
	/// </summary>
	internal UrlNewTarget(MvxApplication GetValue, ExcelFile Qualifier, IFlxGraphics ValueRange, ExcelChart Item, TUIRectangle MaximumSize, TUIRectangle RelativeEliminate, TUIRectangle AggregationOutput, Provenance BroadcastStatus, double PrintWhileBorrowing, TChartOptions[] PaddingWidth, ChartSeries[] ChildIds, object[][] OverrideConstructor, OpenIdHelper AssociationSearch, bool MemberRequest, bool LastUsed, bool ProtectedConfirm, TRichString[][] DisplayColumnsOptions, ScaleFactor YourOptions):base(GetValue, Qualifier, ValueRange, Item, MaximumSize, RelativeEliminate, AggregationOutput, BroadcastStatus, PrintWhileBorrowing, PaddingWidth, MemberRequest, LastUsed)
	{
		// Series array indexed by series number; every text builder checks an index against its
		// length before reading it.
		ColumnHandle = ChildIds;
		// Optional value table indexed [series][point]; when it is not null, CreateSeat reads
		// values from it instead of each series' own DataValues.
		StateField = OverrideConstructor;
		// Cell-range texts indexed [series][point]; SetPoolSize reads them for the "show data
		// labels range" option and for CELLRANGE fields.
		RequireSsl = DisplayColumnsOptions;
		MultiStream = AssociationSearch;
		// Forwarded as the last argument of every OrderStatusDto.AddMark call, so it affects how
		// every label number format is resolved.
		LastCookie = ProtectedConfirm;
		// When not null and a label asks for its legend key, CreateHotel uses this object to size
		// the key and draw it on the left of the text.
		LassoPolygon = YourOptions;
	}

	internal ChartSeries[] ColumnHandle;

	private readonly object[][] StateField;
	private readonly TRichString[][] RequireSsl;

	private readonly bool LastCookie;

	private readonly ScaleFactor LassoPolygon;
	
	/// <summary>
	/// Entry point for the labels of one chart. An optional standalone label is drawn first, using
	/// the title font. For each series, the point entries at indexes 0..HalfEven are drawn. Entry
	/// -1 holds the series-level label, which is passed along as a fallback for text options and
	/// number format.
	/// </summary>
	internal void GetMemberProps(TDataLabel CanSet, General ForeignKeysSql, TUIRectangle[][] LChevronToken)
	{
		if (CanSet != null)
		{
			// The standalone label is drawn with an empty forced rectangle and analysis mode off,
			// so it is placed by its own EnclosingRect.
			TestBackground(CanSet, null, Patterns.DefaultTitleFont, TUIRectangle.Empty, false);
		}

		for (int i = 0; i < ColumnHandle.Length; i++)
		{
			// A null result means the series has no label data, and the series is skipped.
			StoreRequest Points = ForeignKeysSql.Replace4(i, ColumnHandle[i].ChartOptionsIndex);
			if (Points != null)
			{
				// One placement helper is shared by every point of this series, so automatic
				// labels can be arranged relative to one another.
				DerivedType HandleEscapes = new DerivedType();
				
				// Starts one past the last index, so if no point stops the forward loop, the
				// backward loop below draws nothing.
				int ForceConvert = Points.HalfEven + 1;
				TypeSearchMode SeriesPoint = Points[-1];
				for (int j = 0; j <= Points.HalfEven; j++)
				{
					TypeSearchMode Policy = Points[j];
					
					// The forward pass stops at the first point whose anchor X is left of its
					// UpThru25.Hypotheses value, which CreateHotel uses as a center X coordinate.
					// That point and every later one are drawn in the backward pass. For example,
					// with HalfEven 4 and a stop at j 2, points 0 and 1 go forward, then 4, 3 and
					// 2 go backward.
					if (Policy != null && Policy.UpThru25 != null && Policy.SegmentChunks.X < Policy.UpThru25.Hypotheses)
					{
						ForceConvert = j;
						break;
					}

					// The true/false flag tells the placement helper in CreateHotel which pass the
					// point belongs to.
					Subtraction(i, Policy, SeriesPoint, HandleEscapes, j, true, WarningEnable(LChevronToken, Policy, j));
				}

				if (ForceConvert <= Points.HalfEven)
				{
					// The helper is notified only when a backward pass will follow.
					HandleEscapes.MaybeDestroy();
				}

				for (int j = Points.HalfEven; j >=ForceConvert; j--)
				{
					TypeSearchMode Policy = Points[j];
					Subtraction(i, Policy, SeriesPoint, HandleEscapes, j, false, WarningEnable(LChevronToken, Policy, j));
				}
			}
		}
	}

	/// <summary>
	/// Looks up the preset rectangle for one point in a jagged array indexed by the point's
	/// MockDatabase value and the point index. It returns TUIRectangle.Empty when the entry is null
	/// or either index is out of range. The outer array must not be null, and neither may the
	/// selected inner array.
	/// </summary>
	private static TUIRectangle WarningEnable(TUIRectangle[][] OriginalString, TypeSearchMode Contact, int MethodName)
	{
		if ( Contact == null || Contact.MockDatabase < 0 || Contact.MockDatabase >= OriginalString.Length)
			return TUIRectangle.Empty;

		if (MethodName < 0 || MethodName >= OriginalString[Contact.MockDatabase].Length)
			return TUIRectangle.Empty;

		return OriginalString[Contact.MockDatabase][MethodName];
	}

	/// <summary>
	/// Adapts one point entry to a CreateHotel call. Null entries, deleted labels and series
	/// indexes past the series array are skipped silently.
	/// </summary>
	private void Subtraction(int ContentFormat, TypeSearchMode RotationX, TypeSearchMode ClientPassword, DerivedType TextConvert, int TokenNotFound, bool ExitKind, TUIRectangle SharedSet)
	{
		if (RotationX == null || RotationX.BeforeStart.LabelOptions.Deleted) return;
		if (RotationX.BeforeStart.SeriesIndex >= ColumnHandle.Length) return;
		TFlxChartFont LabelFont = Patterns.DefaultLabelFont;

		int Calendarname = RotationX.BeforeStart.SeriesIndex;
		// A negative series index in the label falls back to the index of the series loop.
		if (Calendarname < 0) Calendarname = ContentFormat;
		TDataLabel ValueSql = ClientPassword == null ? null : ClientPassword.BeforeStart;

		// The empty fallback text makes CreateHotel draw nothing when the label builds no text,
		// and the false analysis flag means the label is clipped and its text is drawn.
		CreateHotel(RotationX.BeforeStart, ValueSql, Calendarname, ColumnHandle[ContentFormat].ChartOptionsIndex, RotationX.Opcast, TokenNotFound,
			RotationX.LocaleENUS, RotationX.Inherited, RotationX.BaseMethod, RotationX.DefaultCharSet, RotationX.ShouldDo, RotationX, RotationX.TimeTriggers, RotationX.OptionPages,
			LabelFont, TextConvert, ExitKind, "", false, SharedSet);
	}

    /// <summary>
    /// Returns the label for a single point.
    /// </summary>
    /// <param name="PointLabel">The label object that has the label options.</param>
    /// <param name="SeriesLabel">The label object of a series.</param>
    /// <param name="i">The series index.</param>
    /// <param name="ChartOptionsIndex">The index of the chart options used by the series.</param>
    /// <param name="CategoryIndex">The column of the data source that contains the categories.</param>
    /// <param name="Percent">The percentage of the point.</param>
    /// <param name="FontColor">If the label has colored elements, this will return the color of the points.</param>
	/// <returns></returns>
	internal TRichString FromStringTest(TDataLabel PointLabel, TDataLabel SeriesLabel, int i, int ChartOptionsIndex, int CategoryIndex, double Percent, out TUIColor FontColor)
	{
		// The font color stays empty unless a VALUE part or a VALUE field supplies a point color.
		FontColor = TUIColor.Empty;

		// Bar is the fallback chart type. AllChars2 treats Bar specially and shows #N/A values
		// only for it, so a missing chart option also makes #N/A values visible.
		TChartType ChartType = TChartType.Bar;
		if (this.PrefixAlias != null && ChartOptionsIndex < this.PrefixAlias.Length) 
			ChartType = this.PrefixAlias[ChartOptionsIndex].ChartType;

		TLabelDataValue DataType = PointLabel.LabelOptions.DataType;

		switch (DataType)
		{
			case TLabelDataValue.Manual:
				object[] LabelValues = PointLabel.LabelValues;
				// Manual labels hold their own list of texts, drawing texts with fields, and
				// values.
				return GetManualLabel(LabelValues, PointLabel.NumberFormat, ChartType, i, PointLabel, CategoryIndex, SeriesLabel, Percent, out FontColor);

			case TLabelDataValue.SeriesInfo:
				// A label linked to the chart title shows only the series title; an out-of-range
				// series or a null title gives a null label.
				if (PointLabel.LinkedTo == TLinkOption.ChartTitle)
				{
					object Title = null;
					if (i >= 0 && i < ColumnHandle.Length) Title = ColumnHandle[i].TitleValue;
					if (Title == null) return null;
					return GetSigningHost(Title, String.Empty, ChartType);
				}
				
				// The separator between parts defaults to "; " when the label does not define one.
				TRichString Temp = new TRichString("; ");
				if (PointLabel.LabelOptions.Separator != null) Temp = new TRichString(PointLabel.LabelOptions.Separator);

				TRichString Result = null;
				
				// Parts are added in a fixed order: cell range, series name, category, value,
				// percentage. Each part after the first is preceded by the separator. A missing
				// cell-range text only leaves the part empty. The other parts return null when
				// formatting fails.
				if (PointLabel.LabelOptions.ShowDataLabelsRange)
				{
					if (Result == null) Result = new TRichString();
					else Result += Temp;
					TRichString CellRange;
					if (SetPoolSize(i, CategoryIndex, out CellRange))
					{
						if (CellRange != null) Result += CellRange;
					}
				}
				if (PointLabel.LabelOptions.ShowSeriesName)
				{
					if (Result == null) Result = new TRichString();
					else Result += Temp;
					TRichString SeriesName;
					if (!WriteHeaders(i, ChartType, out SeriesName)) return null;
					if (SeriesName != null) Result += SeriesName;
				}
				if (PointLabel.LabelOptions.ShowCategories)
				{
					if (Result == null) Result = new TRichString();
					else Result += Temp;
					TRichString CategoryName;
					if (!DeleteJobs(PointLabel, i, CategoryIndex, ChartType, out CategoryName)) return null;
					if (CategoryName != null) Result += CategoryName;
				}

				bool ShowValue = PointLabel.LabelOptions.ShowValues;
				
				// When the percentage is exactly 0 and values are hidden, CreateSeat is still
				// called with ShowValue false. It then returns an empty string plus the point's
				// font color, so no separator is added in that case.
				if (ShowValue || (PointLabel.LabelOptions.ShowPercents && Percent==0))
				{
					if (ShowValue)
					{
						if (Result == null) Result = new TRichString();
						else Result += Temp;
					}
					TRichString Value;
					if (!CreateSeat(PointLabel, SeriesLabel, i, CategoryIndex, ChartType, ShowValue, out Value, out FontColor)) return null;
					if (Value != null) Result += Value;
				}
				
				if (PointLabel.LabelOptions.ShowPercents)
				{
					if (Result == null) Result = new TRichString();
					else if (PointLabel.LabelOptions.ShowCategories && !PointLabel.LabelOptions.ShowValues) Result += new TRichString("\n");
					else Result += Temp;

					TRichString Value;
					if (!NullTextReader(PointLabel, Percent, ChartType, out Value)) return null;
					if (Value != null) Result += Value;
				}

				// Null when no part is enabled; CreateHotel then falls back to its own text or
				// draws nothing.
				return Result;

			case TLabelDataValue.Undefined:
				return null;

			default:
				// Any other data type trips an assertion in debug builds and gives no label.
				System.Diagnostics.Debug.Assert(false);
				return null;
		}
	}

	/// <summary>
	/// Formats a percentage with the label's number format. It uses "0%" when AddMark returns null
	/// or empty, and returns false only when formatting itself returns null.
	/// </summary>
	private bool NullTextReader(TDataLabel Cached, double IsGetter, TChartType Probability, out TRichString DownVotes)
	{
		DownVotes = null;
		string Format = OrderStatusDto.AddMark(Cached.NumberFormat, null, null, this.LastCookie);

		if (Format == null || Format.Length == 0) Format = "0%";
		DownVotes = GetSigningHost(IsGetter, Format, Probability);
		if (DownVotes == null) return false;

		return true;
	}

	/// <summary>
	/// Builds the value text of one point. It returns true with a null text when the series or
	/// point index is out of range or there is no value array, so a missing value just leaves the
	/// part empty. It returns false only when AllChars2 returns null, which happens for empty cells
	/// that are not plotted and for #N/A on charts other than Bar.
	/// </summary>
	private bool CreateSeat(TDataLabel IsGenericTask, TDataLabel Decorator, int Tokens, int Categories, TChartType IfMatchETag, bool Authors, out TRichString Dropped, out TUIColor SomeBoolean)
	{
		SomeBoolean = TUIColor.Empty;
		
		Dropped = null;
		if (Tokens < 0 || Tokens >= ColumnHandle.Length) return true;
		// Override values win over the series' own values for every point of that series.
		object[] Values = StateField == null ? ColumnHandle[Tokens].DataValues : StateField[Tokens];
		
		if (Values == null) return true;
		if (Categories < 0 || Categories >= Values.Length) return true;

		string NativeFormat = null;
		string[] Command = ColumnHandle[Tokens].DataFormats;
		if (Command != null && Categories >= 0 && Categories < Command.Length)
			NativeFormat = Command[Categories];

		string GameInfo = Decorator == null ? "" : Decorator.NumberFormat;
		// The format is the point label's own format, else the series label's format, else "".
		string NumberFormat = string.IsNullOrEmpty(IsGenericTask.NumberFormat) ? GameInfo : IsGenericTask.NumberFormat;

		string IsDecimal = null;
		// When percentages are shown, no number format is applied to the value.
		if (! IsGenericTask.LabelOptions.ShowPercents)
		{
			IsDecimal = OrderStatusDto.AddMark(NumberFormat, NativeFormat, null, this.LastCookie);
		}
		Dropped = AllChars2(Values[Categories], IsDecimal, IfMatchETag, out SomeBoolean);
		if (Dropped == null)  return false;

		// With ShowValue false only the font color is wanted, so the text is replaced by an empty
		// string after formatting has succeeded.
		if (!Authors) Dropped = "";
		return true;
	}

	/// <summary>
	/// Builds the category text for one point. Out-of-range series or category indexes give true
	/// with a null text. Multi-column categories are joined by DoSquare; without a category array,
	/// Singletons.AsSingleton builds the text from the category index.
	/// </summary>
	private bool DeleteJobs(TDataLabel OpenCount, int Tomorrow, int ColorOutLow, TChartType StringProperty, out TRichString PublishedDate)
	{
		PublishedDate = null;
		if (Tomorrow < 0 || Tomorrow >= ColumnHandle.Length) return true;

		object[,] CalculateValue = ColumnHandle[Tomorrow].CategoriesValuesArray;
		object CategoryName = null;

		if (CalculateValue != null)
		{
			// Category indexes are rows of the 2D array; an index past the rows means no category
			// text.
			if (ColorOutLow < 0 || ColorOutLow >= CalculateValue.GetLength(0)) return true;

			CategoryName = DoSquare(CalculateValue, ColumnHandle[Tomorrow].CategoriesFormatsArray, ColorOutLow, AtomCodecs);
		}
		else
		{
			string CategoryText;
			TUIColor Ignore = TUIColor.Empty;
			Singletons.AsSingleton(null, ColorOutLow, -1, " ", 1.0, out Ignore, out CategoryText);
			CategoryName = CategoryText;
		}
		if (CategoryName == null) return true;

		string NativeFormat = null;
		string[] Command = ColumnHandle[Tomorrow].CategoriesFormats;
		if (Command != null && ColorOutLow >= 0 && ColorOutLow < Command.Length)
			NativeFormat = Command[ColorOutLow];

		string IsDecimal = null;
		if (!OpenCount.LabelOptions.ShowPercents)
		{
			IsDecimal = OrderStatusDto.AddMark(OpenCount.NumberFormat, NativeFormat, null, this.LastCookie);
		}
		// The category is formatted with its own cell format, combined through AddMark with the
		// label format, unless percentages are shown.
		PublishedDate = GetSigningHost(CategoryName, IsDecimal, StringProperty);
		if (PublishedDate == null) return false;
		
		return true;
	}

	/// <summary>
	/// Joins the columns of one category row into a single string, separated by one space. Each
	/// cell uses its own format from the matching format array when that exists, else "". For
	/// example, the row {"North", "East"} gives "North East". ItemLayouts must be a valid row of
	/// CreditCard.
	/// </summary>
	internal static string DoSquare(object[,] CreditCard, string[,] CanDragDrop, int ItemLayouts, ExcelFile ActionMethod)
	{
		StringBuilder Result = new StringBuilder();
		for (int j = 0; j < CreditCard.GetLength(1); j++)
		{
			if (Result.Length > 0) Result.Append(' ');

			TUIColor Ignore = TUIColor.Empty;
			string NativeFormat = "";
			if (CanDragDrop != null && ItemLayouts < CanDragDrop.GetLength(0) && j < CanDragDrop.GetLength(1))
				NativeFormat = CanDragDrop[ItemLayouts, j];

			Result.Append(LogWriter.RemoveHandlers(TFlxNumberFormat.AliasedType(CreditCard[ItemLayouts,j], NativeFormat, ref Ignore, ActionMethod, false, "")));
		}

		return Result.ToString();
	}

	/// <summary>
	/// Builds the series name from the title value and series number. It returns false only when
	/// formatting fails; an out-of-range index or a null name gives true with a null text.
	/// </summary>
	private bool WriteHeaders(int PaddingBottom, TChartType ElseBlock, out TRichString IsReturnValue)
	{
		IsReturnValue = null;
		object SeriesName = null;
		if (PaddingBottom >= 0 && PaddingBottom < ColumnHandle.Length) SeriesName = ScaleFactor.PrintHashCode(ColumnHandle[PaddingBottom].TitleValue, ColumnHandle[PaddingBottom].SeriesNumber);
		if (SeriesName != null)
		{
			string IsDecimal = OrderStatusDto.AddMark(String.Empty, null, null, this.LastCookie);
			IsReturnValue = GetSigningHost(SeriesName, IsDecimal, ElseBlock);
			if (IsReturnValue == null) return false;
		}
		return true;
	}

	/// <summary>
	/// Returns the stored cell-range text for one point. False means the table is missing, an index
	/// is out of range, or the text is null or empty. FromStringTest then adds nothing, and field
	/// substitution falls back to "".
	/// </summary>
	private bool SetPoolSize(int FauxResultPath, int KeyToken, out TRichString DecimalValue)
	{
		if (RequireSsl == null)
		{
			DecimalValue = null;
			return false;
		}

		if (FauxResultPath < 0 || FauxResultPath >= RequireSsl.Length || RequireSsl[FauxResultPath] == null
			|| KeyToken < 0 || KeyToken >= RequireSsl[FauxResultPath].Length)
		{
			DecimalValue = null;
			return false;
		}
		DecimalValue = RequireSsl[FauxResultPath][KeyToken];
		return DecimalValue != null && !DecimalValue.IsEmpty;
	}

	/// <summary>
	/// Builds a manual label by concatenating its parts with single spaces and skipping empty ones.
	/// Plain rich texts are copied, drawing texts are converted with their fields filled in, and
	/// other values are formatted with the label format. The point color set by a VALUE field is
	/// then applied to the drawing runs that had no explicit fill.
	/// </summary>
	private TRichString GetManualLabel(object[] ProcessName, string IsPrimitive, TChartType FaqBlank, int ResultString, TDataLabel CaseLabels, int RecentData, TDataLabel CanToggle, double IsZeroInteger, out TUIColor Mimetypes)
	{
		TUIColor Local_MyFontColor = TUIColor.Empty;

		// Start offsets in Res of drawing texts whose first paragraph has no fill of its own; only
		// runs starting at these offsets are recolored afterwards.
		HashSet<int> Positions = new HashSet<int>();
		
		if (ProcessName == null || ProcessName.Length == 0)
		{
			Mimetypes = Local_MyFontColor;
			return null;
		}

		TRichString Res = "";
		for (int i = 0; i < ProcessName.Length; i++)
		{
			
			TRichString Text = ProcessName[i] as TRichString;
			if (Text != null)
			{
				if (Text.IsEmpty) continue;
				if (Res.Length > 0)
					Res += " ";
				Res += Text;
				continue;
			}

			TDrawingRichString Drawing = ProcessName[i] as TDrawingRichString;
			if (Drawing != null)
			{
				if (Drawing.IsEmpty) continue;
				if (Res.Length > 0)
					Res += " ";

				TShapeFont DefaultDrawingFont = null;
				TFlxFont DefaultFont = CaseLabels.TextOptions.Font == null? Patterns.DefaultLabelFont.Font : CaseLabels.TextOptions.Font.Font;

				if (Drawing.ParagraphCount > 0)
				{
					if (Drawing.Paragraph(0).Properties.DefaultTextRunProperties.Fill == null)
					{
						// A first paragraph with no default fill and no first-run fill (or no runs
						// at all) inherits its color, so its offset is recorded for recoloring.
						if (Drawing.Paragraph(0).TextRunCount == 0 || Drawing.Paragraph(0).TextRun(0).TextProperties.Fill == null)
						{
							Positions.Add(Res.Length);
						}
					}
				}

				// The callback fills field placeholders from the same builders FromStringTest
				// uses. A VALUE field also stores the point color in the captured
				// Local_MyFontColor, which is checked after this loop. Unknown fields and failed
				// lookups become "".
				Res += Drawing.ToRichString(AtomCodecs, DefaultDrawingFont, DefaultFont, delegate(string StorageSize)
				{
					switch (StorageSize)
					{
						case "CELLRANGE":
							TRichString CellRange;
							if (SetPoolSize(ResultString, RecentData, out CellRange)) return CellRange;
							break;
						case "SERIESNAME":
							TRichString SeriesName;
							if (WriteHeaders(ResultString, FaqBlank, out SeriesName)) return SeriesName;
							break;
						case "CATEGORYNAME":
						case "XVALUE":
							TRichString CategoryName;
							if (DeleteJobs(CaseLabels, ResultString, RecentData, FaqBlank, out CategoryName)) return CategoryName;
							break;
						case "YVALUE":
						case "VALUE":
							TRichString Value;
							bool ShowValue = CaseLabels.LabelOptions.ShowValues;
							if (CreateSeat(CaseLabels, CanToggle, ResultString, RecentData, FaqBlank, ShowValue, out Value, out Local_MyFontColor)) return Value;
							break;
						case "PERCENTAGE":
							TRichString Percentage;
							if (NullTextReader(CaseLabels, IsZeroInteger, FaqBlank, out Percentage)) return Percentage;
							break;
					}
					return "";
				}, true);
				continue;
			}

			if (ProcessName[i] == null) continue;
			TRichString Ot = GetSigningHost(ProcessName[i], IsPrimitive, FaqBlank);
			// Values that format to null or empty are dropped, so they add no extra space.
			if (Ot== null || Ot.IsEmpty) continue;
			if (Res.Length > 0)
				Res += " ";
			Res += Ot;
		}

		// Each run starting at a recorded offset gets a copy of its font with the point color,
		// added to the workbook's fonts, and the run is pointed at that new font.
		if (!Local_MyFontColor.IsEmpty)
		{
			for (int i = 0; i < Res.RTFRunCount; i++)
			{
				if (Positions.Contains(Res.RTFRun(i).FirstChar))
				{
					TFlxFont F = AtomCodecs.GetFont(Res.RTFRun(i).FontIndex);
					F.Color = Local_MyFontColor;
					Res.SetRTFRun(AtomCodecs, i, new TRTFRun(Res.RTFRun(i).FirstChar, AtomCodecs.AddFont(F)));
				}
			}
		}

		Mimetypes = Local_MyFontColor;
		return Res;
	}
	
	/// <summary>
	/// Formats a value and discards the color the format may produce.
	/// </summary>
	private TRichString GetSigningHost(object CredentialData, string ThreadLocks, TChartType IdleWaitTime)
	{
		TUIColor TempFontColor;
		return AllChars2(CredentialData, ThreadLocks, IdleWaitTime, out TempFontColor);
	}
	/// <summary>
	/// Formats one label value and returns null when it should not be shown. For an empty value,
	/// the "not plotted" setting gives null and the "zero" setting formats 0. #N/A is hidden except
	/// on bar charts, where it is formatted as it stands. Every other error value is formatted as
	/// 0.
	/// </summary>
	private TRichString AllChars2(object Dimensions, string ProjectContent, TChartType MemberFinder, out TUIColor FlushTimeout)
	{
		FlushTimeout = TUIColor.Empty;
		TFlxFormulaErrorValue Error;
		bool ShowEmpty = MemberFinder == TChartType.Bar;
		if (Dimensions == null)
		{
			switch (Patterns.PlotEmptyCells)
			{
				case TPlotEmptyCells.NotPlotted:
					return null;
				case TPlotEmptyCells.Zero:
					// Only these two empty-cell settings are handled here; with any other setting
					// a null value goes on to the general formatter below.
					return TFlxNumberFormat.NewLines1((object)0, ProjectContent, ref FlushTimeout, AtomCodecs, default(Disable), false, false);
			}
		}
		if (FlexCel.Core.FlxUtils.IsValType<TFlxFormulaErrorValue>(Dimensions, out Error))
		{
			if (Error == TFlxFormulaErrorValue.ErrNA)
			{
				if (!ShowEmpty) return null;
			}
			else
			{
				return TFlxNumberFormat.NewLines1((object)0, ProjectContent, ref FlushTimeout, AtomCodecs, default(Disable), false, false);
			}			
		}

		return TFlxNumberFormat.AliasedType(Dimensions, ProjectContent, ref FlushTimeout, AtomCodecs, false, "");
	}

	////////////////////////////////////////////////////////////////
	static internal double PushComments(TUIRectangle Value4)
	{
		// Default label width is a fifth of the given rectangle's width; for example a 100-wide
		// area gives 20.
		return Value4.Width * 1/UrlNewTarget.ProjectFiles;
	}
	

	/// <summary>
	/// Computes a label's layout rectangle and edge flags. A zero-based relative position is
	/// resolved through CalcRect; Factor modes replace the width with a fifth of the area width and
	/// the height with the full area height. Without such a position, the stored position is
	/// converted by AssignTypes and the size defaults to a fifth of InnerException's width and its
	/// full height.
	/// </summary>
	static internal DatabaseRunner TestSaturation(TUIRectangle HasTypes, TUIRectangle InnerException, TUIRectangle DbConnection, TPointF IsFinal, TDataLabel LastUsedAt, double DisabledMode, double IsImport, bool IsResuming)
	{
		if (LastUsedAt.PositionZeroBased != null)
		{
			// The cast throws if PositionZeroBased holds any other type.
			TChartRelativeRectangle Position = (TChartRelativeRectangle)LastUsedAt.PositionZeroBased;
			TPointF Location = new TPointF(IsFinal.X, IsFinal.Y);
			TUIRectangle RelativeRect = Position.CalcRect(Location, HasTypes, DisabledMode, IsImport);
			double Width = Position.WidthMode == TChartLayoutMode.Factor ? PushComments(HasTypes) : RelativeRect.Width;
			double Height = Position.HeightMode == TChartLayoutMode.Factor ? HasTypes.Height : RelativeRect.Height;
			return new DatabaseRunner( new TUIRectangle(RelativeRect.X, RelativeRect.Y, Width, Height), Position.XMode == TChartLayoutMode.Edge, Position.YMode == TChartLayoutMode.Edge);
		}
		else
		{
			TPointF Wp = AssignTypes(LastUsedAt.PositionXls, HasTypes, InnerException, DbConnection, IsFinal, DisabledMode, IsImport, IsResuming);
			return new DatabaseRunner(new TUIRectangle(Wp.X, Wp.Y, PushComments(InnerException), InnerException.Height));
		}
	}

	/// <summary>
	/// Turns a stored label position into a point. Positions flagged as 0..4000 units map onto
	/// HasFiles. For example, with Left 100, Width 400 and X 2000, x is 100 + 400 × 2000 / 4000 =
	/// 300. Other positions are offsets from PaddingTop in thousandths of LastReading's size,
	/// scaled by the two factors, then clamped to AsByteArray.
	/// </summary>
	static TPointF AssignTypes(TXlsChartLabelPosition Threads, TUIRectangle AsByteArray, TUIRectangle HasFiles, TUIRectangle LastReading, TPointF PaddingTop, double VerifiedEmail, double BindByName, bool TaskIndexes)
	{
		if (Threads.PointIs0to4000)
		{
			return  new TPointF(HasFiles.Left + HasFiles.Width * Threads.Point.X/4000.0, HasFiles.Top + HasFiles.Height * Threads.Point.Y/4000.0);
		}
		// When the flag is set, the point's X and Y are swapped and both factors negated. For
		// example, PaddingTop.X 50, factor 1, width 200 and point X 500 give 50 + 200 × 500 / 1000
		// = 150 before clamping.
		double MostlyT = TaskIndexes? -VerifiedEmail: VerifiedEmail;
		double MostlyL = TaskIndexes? -BindByName: BindByName;

		double PointX = TaskIndexes? Threads.Point.Y : Threads.Point.X;
		double PointY = TaskIndexes? Threads.Point.X : Threads.Point.Y;

		double X = PaddingTop.X + MostlyT * LastReading.Width* PointX/1000.0;
		if (X < AsByteArray.X) X = AsByteArray.X;
		if (X > AsByteArray.Right) X = AsByteArray.Right;

		double Y = PaddingTop.Y + MostlyL * LastReading.Height* PointY /1000.0;
		if (Y < AsByteArray.Y) Y = AsByteArray.Y;
		if (Y > AsByteArray.Bottom) Y = AsByteArray.Bottom;
		
		return new TPointF(X, Y);
	}


	/// <summary>
	/// Draws a single label outside the per-point loop. It does nothing for null or deleted labels,
	/// or labels without options or text options. When ShadowSize is true, the given rectangle is
	/// used and CreateHotel skips clipping and text drawing but still lays out the label, stores
	/// its EnclosingRect and draws its frame. RotatorParent is the text used when the label builds
	/// none.
	/// </summary>
	internal void TestBackground(TDataLabel IdMemberMap, string RotatorParent, TFlxChartFont LastDocument, TUIRectangle FormatterType, bool ShadowSize)
	{
		if (IdMemberMap == null) return;
		if (IdMemberMap.LabelOptions == null) return;
		if (IdMemberMap.LabelOptions.Deleted) return; //Don't draw deleted labels;

		if (IdMemberMap.TextOptions == null) return; //no text properties.

		TUIRectangle Joiner;
		if (ShadowSize) Joiner = FormatterType;
		else Joiner = IdMemberMap.EnclosingRect;

		DerivedType WriteUrls = new DerivedType();
		// The point-specific arguments are zeros, nulls and MockModule1, and a new placement
		// helper is created, so no other label is involved in placing this one.
		CreateHotel(IdMemberMap, null, IdMemberMap.SeriesIndex, 0, new DatabaseRunner(Joiner), 0, 0, MetricsLevel.MockModule1,
			HmacComparer.TestRunTime, 0, 0, null, null, null, LastDocument, WriteUrls, true, RotatorParent, ShadowSize, TUIRectangle.Empty);
	}


	/// <summary>
	/// Lays out and draws one label. It picks alignment, rotation and font from the point label,
	/// falling back to the series label. It builds the text and computes the rotated and unrotated
	/// rectangles. Automatic labels that do not fit their slice are moved, and the label is shifted
	/// inside the area. It then draws the legend key, the frame and the text under rotation, and
	/// finally the leader line.
	/// </summary>
	internal void CreateHotel(TDataLabel CatchType, TDataLabel CanSeek, int Calendarname, int UpdateDelay, DatabaseRunner CanWrite, int LoadedAssembly, double AnIEnumerable, MetricsLevel Navigate, HmacComparer CurrentQueue, double MethodGroup, double Creates, TypeSearchMode PaddingRight, BundleObject UriElements, BundleObject Packages, TFlxChartFont RemovalLength, DerivedType BestCandidate, bool Active, string LabelToken, bool IntProperty, TUIRectangle CanBeSet)
	{
		if (CatchType == null) return;
		int AModality = 0;

		// Unless the mode is MockModule1, the anchor width becomes a fifth of the area width;
		// unless it is MemberList, the anchor height becomes the area height.
		if (Navigate != MetricsLevel.MockModule1) {CanWrite.OriginalChain.Width = PushComments(LastCallNum);}
		if (CurrentQueue != HmacComparer.MemberList) {CanWrite.OriginalChain.Height = LastCallNum.Height;}

		THFlxAlignment Secondaries = THFlxAlignment.center;
		TVFlxAlignment FieldType = TVFlxAlignment.center;

		if (CanSeek != null && CanSeek.TextOptions != null)
		{
			Secondaries = CanSeek.TextOptions.HAlign;
			FieldType = CanSeek.TextOptions.VAlign;
			if (CanSeek.TextOptions.Rotation != null) AModality =(int) CanSeek.TextOptions.Rotation;
		}
		
		// Point-label text options are applied after the series label's, so the point's alignment
		// and rotation win.
		if (CatchType.TextOptions != null) 
		{
			Secondaries = CatchType.TextOptions.HAlign;
			FieldType = CatchType.TextOptions.VAlign;
			if (CatchType.TextOptions.Rotation != null) AModality =(int) CatchType.TextOptions.Rotation;
		}
		
		TUIFont ActiveFont;
		TUITextDecoration ViewFont;

		if (CatchType.TextOptions != null && CatchType.TextOptions.Font != null)
		{
			// Font size is scaled by TextResource so labels follow the output scale.
			ActiveFont = VisualChild.GetOrDefault(CatchType.TextOptions.Font.Font, CatchType.TextOptions.Font.Scale * TextResource);
			ViewFont = ExcelFont.ConvertTextDecoration(CatchType.TextOptions.Font.Font);
		}
		else
		{
			TFlxChartFont Font = Patterns.DefaultLabelFont;
			
			if (RemovalLength != null) Font = RemovalLength;
		
			ActiveFont = VisualChild.GetOrDefault(Font.Font, Font.Scale * TextResource);
			ViewFont = ExcelFont.ConvertTextDecoration(Font.Font);
		}

		TUIColor FontColor;
		TRichString Value = FromStringTest(CatchType, CanSeek, Calendarname, UpdateDelay, LoadedAssembly, AnIEnumerable, out FontColor);
		
		// An empty built text falls back to LabelToken; if that is also empty, nothing is laid out
		// or drawn.
		if (Value == null || string.IsNullOrEmpty(Value.Value)) 
		{
			if (string.IsNullOrEmpty(LabelToken)) return;
			Value = LabelToken;
		}
		
		TTextAndUnicodeInfo TotalToken = new TTextAndUnicodeInfo(Value, TFlxReadingOrder.Context);
		if (TotalToken.Text == null) return;

		bool Vertical;
		// The label's rotation code is turned into an angle in degrees plus a vertical-text flag.
		// The sin/cos of the angle rotate the clipping area; the sin/cos of minus the angle give
		// the label's rotated bounds.
		double Angle = PasteAction.DoFlush(AModality, out Vertical, false);
		
		double Sin1 = (double)Math.Sin(Angle * Math.PI / 180);
		double Cos1 = (double)Math.Cos(Angle * Math.PI / 180);
		double SinJ1 = (double)Math.Sin(-Angle * Math.PI / 180);
		double CosJ1 = (double)Math.Cos(-Angle * Math.PI / 180);

		// Text is laid out and drawn at angle 0; the whole canvas is rotated around the label's
		// center later.
		const double FixedAngle = 0;
		double SinJ11 = (double)Math.Sin(FixedAngle * Math.PI / 180);
		double CosJ11 = (double)Math.Cos(FixedAngle * Math.PI / 180);


		Controller1 XapFile = Controller1.CallVirt;
		Constant OutputCount = Constant.BinFolder;

		bool Justify;
		PasteAction.CreateGlobal(Secondaries, ref XapFile, out Justify);
		PasteAction.GetVarNames(FieldType, FixedAngle, ref OutputCount);

		TUISize SpaRoom8;
		StringLiteral GitCommitId;
		NonRequest CacheHits;
		// Breaks the text into lines for the anchor rectangle; when no line results, the label is
		// not drawn at all.
		ArrayAccess.SetCondition(Server, VisualChild, TextResource, CanWrite.OriginalChain, 0.5, true, FixedAngle, Vertical, TotalToken, ActiveFont, null, out SpaRoom8, out GitCommitId, out CacheHits);

		if (GitCommitId.Count >0)
		{
			double[] AddDupTask;
			double[] RouteName;
			TUIRectangle CheckRoutes3;
			TUIRectangle TimeToMs;
			double Xc1;
			double Yc1;


			// Returns the unrotated text box (TimeToMs), its rotated bounds (CheckRoutes3), the
			// line positions and the offset Xc1/Yc1 that applies the anchor alignment. The
			// DeleteTrigger calls move everything by that offset, and the offset is reset to 0 so
			// it is not applied again.
			PushObject(ref CanWrite.OriginalChain, Navigate, CurrentQueue, MethodGroup, Creates, FieldType, Justify, TotalToken, Vertical, SinJ1, CosJ1, SpaRoom8, GitCommitId, ref XapFile, OutputCount, out AddDupTask, out RouteName, out CheckRoutes3, out TimeToMs, out Xc1, out Yc1);


			ArrayAccess.DeleteTrigger(ref CheckRoutes3, AddDupTask, RouteName, Xc1, Yc1);
			ArrayAccess.DeleteTrigger(ref TimeToMs, null, null, Xc1, Yc1);
			Xc1 = 0;
			Yc1 = 0;
			bool ClusterType = false;

			if (IsInPartial(CatchType.LabelOptions.Position))
			{
				if (PaddingRight != null && PaddingRight.UpThru25 != null)
				{
					// For automatic labels, UpThru25.Hypotheses and ReturnCode serve as a center
					// point, and FieldRVA and NodeModels as an angle range. If any corner of the
					// rotated box lies outside that range as seen from the center, the label is
					// laid out again at the alternate anchor and modes stored in UpThru25.
					if (!IntCompound(CheckRoutes3, PaddingRight.UpThru25.Hypotheses, PaddingRight.UpThru25.ReturnCode, PaddingRight.UpThru25.Certificate,
						PaddingRight.UpThru25.FieldRVA, PaddingRight.UpThru25.NodeModels))
					{
						CanWrite.OriginalChain = PaddingRight.UpThru25.Floatpkg;
						if (Navigate != MetricsLevel.MockModule1) {CanWrite.OriginalChain.Width = PushComments(LastCallNum);}
						if (CurrentQueue != HmacComparer.MemberList) {CanWrite.OriginalChain.Height = LastCallNum.Height;}
						PushObject(ref CanWrite.OriginalChain, PaddingRight.UpThru25.CursorZoomPan, PaddingRight.UpThru25.AutoSelect, PaddingRight.UpThru25.ActionMessage,
							PaddingRight.UpThru25.SnippetWrite, FieldType, Justify, TotalToken, Vertical, SinJ1, CosJ1, SpaRoom8, GitCommitId, ref XapFile, OutputCount,
							out AddDupTask, out RouteName, out CheckRoutes3, out TimeToMs, out Xc1, out Yc1);
						ArrayAccess.DeleteTrigger(ref CheckRoutes3, AddDupTask, RouteName, Xc1, Yc1);
						ArrayAccess.DeleteTrigger(ref TimeToMs, null, null, Xc1, Yc1);
						Xc1 = 0;
						Yc1 = 0;
						// Marks the label as relocated; this also allows the leader line to be
						// drawn for an automatic label.
						ClusterType = true;
					}
				}
			}

			bool WillChange = false;

			if (IsInPartial(CatchType.LabelOptions.Position) && BestCandidate.ImportInt() && ClusterType && BestCandidate.PathsEqual(CheckRoutes3))
			{
				// The helper proposes a shift for relocated automatic labels, which is then
				// limited so the box stays in the area. For example, box X 10, shift -20 and area
				// X 0 give 10 - 20 < 0, so the shift becomes 0 - 10 = -10.
				BestCandidate.NewDocument( PaddingRight.UpThru25.Hypotheses, PaddingRight.UpThru25.ReturnCode, CheckRoutes3, out Xc1, out Yc1, Active);

				if (CheckRoutes3.X + Xc1 < LastCallNum.X) Xc1 = LastCallNum.X - CheckRoutes3.X;
				if (CheckRoutes3.Y + Yc1 < LastCallNum.Y) Yc1 = LastCallNum.Y - CheckRoutes3.Y;
				if (CheckRoutes3.Right + Xc1 > LastCallNum.Right) Xc1 = LastCallNum.Right - CheckRoutes3.Right;
				if (CheckRoutes3.Bottom + Yc1 > LastCallNum.Bottom) Yc1 = LastCallNum.Bottom - CheckRoutes3.Bottom;

				CanWrite.OriginalChain.X += Xc1;
				CanWrite.OriginalChain.Y += Yc1;
				WillChange = true;
				
				ArrayAccess.DeleteTrigger(ref CheckRoutes3, AddDupTask, RouteName, Xc1, Yc1);
				ArrayAccess.DeleteTrigger(ref TimeToMs, null, null, Xc1, Yc1);
				Xc1 = 0;
				Yc1 = 0;
			}

			BestCandidate.RoundInPlace(CheckRoutes3);

			// With a top-left offset on either BundleObject, and neither runner flag set, the
			// helper moves the anchor, the rotated box and the line positions. The unrotated box
			// is moved without line arrays.
			if (UriElements != null && UriElements.TopLeftOffset || Packages != null && Packages.TopLeftOffset)
			{
				if (! CanWrite.OpenId11 && ! CanWrite.DivInteger)
				{
					MultiStream.FileOpen(UriElements, Packages, ref CanWrite.OriginalChain);
					MultiStream.AnimateShow(UriElements, Packages, ref CheckRoutes3, ref AddDupTask, ref RouteName, GitCommitId, SinJ11, CosJ11);
					double[] NoXPositions = null;
					double[] NoYPositions = null;
					MultiStream.AnimateShow(UriElements, Packages, ref TimeToMs, ref NoXPositions, ref NoYPositions, GitCommitId, SinJ11, CosJ11);
				}
			}
			
			// The unrotated box and the angle are stored on the label before the clipping and
			// legend-key shifts below.
			CatchType.EnclosingRect = TimeToMs;
			CatchType.EnclosingRectRotation = Angle;

			bool ChildExample = !(Angle == 0);
			
			if (!IntProperty) //We won't be using this for analysis
			{
				TUIRectangle TimeToMs3 =CheckRoutes3;
				// Unless in analysis mode, a label whose rotated box lies fully outside the graph
				// area is not drawn; otherwise NoMagic moves it in.
				if (TimeToMs3.FullyOutside(GitPath))
					return;

				NoMagic(TimeToMs3, ref CheckRoutes3, ref TimeToMs, ref CanWrite.OriginalChain, ref AddDupTask, ref RouteName, ref WillChange);
			}
			// The frame comes from the point label unless it has none and a series label exists.
			TDataLabel Label = CatchType.Frame == null && CanSeek != null? CanSeek: CatchType;

			TUIRectangle CenterC = CanWrite.OriginalChain;
			TPointF CirclePoint = new TPointF(CheckRoutes3.Left + CheckRoutes3.Width / 2, CheckRoutes3.Top + CheckRoutes3.Height / 2);
			// State is saved before rotating around the center of the rotated box and restored
			// after drawing, so later output is not rotated.
			if (ChildExample)
			{
				Server.SaveState();
				Server.Rotate(CirclePoint.X, CirclePoint.Y,  Angle);
			}

			if (this.LassoPolygon != null && CatchType.LabelOptions.ShowLegendKey)
			{
				TUISize Keys = this.LassoPolygon.ToTimeSpan(ActiveFont);
				// The key is centered vertically on the first text line, or placed at the box top
				// when there are no lines.
				double TitleAlign = GitCommitId == null || GitCommitId.Count == 0? CheckRoutes3.Top: CheckRoutes3.Top + (GitCommitId[0].StatePlayback - Keys.Width) / 2 + 5*TextResource/4;
				// Text moves right by 19.2 plus the key width when InYear accepts the chart
				// options, and by twice the key width otherwise. PrefixAlias must hold an entry at
				// UpdateDelay here and in the text-drawing step below.
				double MoreXValues = ScaleFactor.InYear(PrefixAlias[UpdateDelay]) ? 19.2 + Keys.Width : Keys.Width + Keys.Width;

				CheckRoutes3.Offset(MoreXValues, 0); //Key is on the left.
				TimeToMs.Offset(MoreXValues, 0); 
				CenterC = new TUIRectangle(CenterC.Left + MoreXValues, CenterC.Top, CenterC.Width, CenterC.Height);

				for (int i = 0; i < AddDupTask.Length; i++)
				{
					AddDupTask[i] += MoreXValues;
				}
				TUIRectangle CheckRoutes4 = CheckRoutes3;

				// The shift can push the box out of the area again, so it is clamped once more.
				NoMagic(CheckRoutes4, ref CheckRoutes3, ref TimeToMs, ref CenterC, ref AddDupTask, ref RouteName, ref WillChange);

				LassoPolygon.InitializeApp(PrefixAlias);
				// The key is drawn on the left of the text, using the label's series and point
				// numbers.
				LassoPolygon.TestMonthShift(CheckRoutes3.Left - MoreXValues, TitleAlign, Keys.Width, new NullableInfo(Calendarname, LoadedAssembly), 19.2);
			}

			Destructor(TimeToMs, Label, FixedAngle);
			if (!IntProperty) //We won't be using this for analysis
			{
				if (PrefixAlias[UpdateDelay].ChartType == TChartType.Pie) FontColor = TUIColor.Empty; //Pies can contain the label in any position (e.g. interior end) so we won't have a good guess of the interior color.

				// The canvas is already rotated, so the area is rotated about the same center to
				// get the clipping bounds in rotated space.
				TUIRectangle XoffsetRotation = ChildExample? GetNullType(CirclePoint, LastCallNum, Sin1, Cos1 ) : LastCallNum;
				GetNativeCode(CatchType, TimeToMs, TimeToMs, XoffsetRotation, Secondaries, FieldType, FixedAngle, SpaRoom8, GitCommitId, ActiveFont, ViewFont, CacheHits, AddDupTask, RouteName, FontColor);
			}
			if (ChildExample)
			{
				Server.RestoreState();
			}
			// A leader line is drawn only when the point asks for one, and for automatic labels
			// only after they were relocated. It uses the final rotated box, adjusted for the axis
			// offset under the same conditions as before.
			if (PaddingRight != null && PaddingRight.FnDo17)
			{
				TUIRectangle Routes = CheckRoutes3;

				if (!IsInPartial(CatchType.LabelOptions.Position) || ClusterType)
				{
					if (UriElements != null && UriElements.TopLeftOffset || Packages != null && Packages.TopLeftOffset)
					{
						if (!CanWrite.OpenId11 && ! CanWrite.DivInteger)
						{
							MultiStream.AnimateShow(UriElements, Packages, ref Routes, ref AddDupTask, ref RouteName, GitCommitId, SinJ11, CosJ11);
						}
					}
					InfoMessage(UriElements, Packages, PaddingRight, Routes, WillChange, BestCandidate, CanBeSet);
				}
			}
		}

	}
	
	///<summary>
	///Returns a rectangle with the specified rotation.
	///</summary>
	///<param name="Value4">Original Value to be rotated.</param>
	///<param name="PeopleCustom"> Sin of Angle</param>
	///<param name="MemberCache"> Cos of Angle </param>
	///<returns>The rotated TUIRectangle</returns>
	public static TUIRectangle OnHelp(TUIRectangle Value4, double PeopleCustom, double MemberCache)
	{
		// Rotates a rectangle about its own center and returns the axis-aligned box that contains
		// it.
		return GetNullType(new TPointF(Value4.Left + Value4.Width / 2, Value4.Top + Value4.Height / 2), Value4, PeopleCustom, MemberCache);
	}


	///<summary>
	///Returns a rectangle with the specified rotation.
	///</summary>
	///<param name="SubProperName">Point arround which to rotate the rectangle.</param>
	///<param name="CurrentUser"> Rectangle to rotate.</param>
	///<param name="SlidingTimeout">Sin of Angle</param>
	///<param name="Int32Null"> Cos of Angle </param>
	///<returns>The rotated TUIRectangle</returns>
	public static TUIRectangle GetNullType(TPointF SubProperName, TUIRectangle CurrentUser, double SlidingTimeout, double Int32Null)
	{
		// All four corners are rotated and the min/max of their coordinates is taken. For example,
		// a 10 × 4 box at the origin turned by sin 1, cos 0 about (5,2) becomes a box spanning x
		// 3..7 and y -3..7, which is 4 wide and 10 tall.
		TPointF P1 = SourceFor(SlidingTimeout, Int32Null, CurrentUser.Location, SubProperName);
		TPointF P2 = SourceFor(SlidingTimeout, Int32Null, CurrentUser.BottomRight, SubProperName);
		TPointF P3 = SourceFor(SlidingTimeout, Int32Null, new TPointF(CurrentUser.Left, CurrentUser.Bottom), SubProperName);
		TPointF P4 = SourceFor(SlidingTimeout, Int32Null, new TPointF(CurrentUser.Right, CurrentUser.Top), SubProperName);

		return TUIRectangle.FromLTRB(Math.Min(Math.Min(Math.Min(P1.X, P2.X), P3.X), P4.X), Math.Min(Math.Min(Math.Min(P1.Y, P2.Y), P3.Y), P4.Y), 
			Math.Max(Math.Max(Math.Max(P1.X,P2.X), P3.X), P4.X), Math.Max(Math.Max(Math.Max(P1.Y, P2.Y), P3.Y), P4.Y));
	}

	///<summary>
	///Returns the position of a point after rotation by an angle.
	///</summary>
	///<param name="ReadEmailIndex">Point representing the center of the rotation</param>
	///<param name="PrivateWrite">Point to be rotated</param>
	///<param name="MethodFlags">Sin of angle</param>
	///<param name="TagCacheData">Cos of angle</param>
	///<returns>The position of the point after rotation</returns>
	private static TPointF SourceFor(double MethodFlags, double TagCacheData, TPointF PrivateWrite, TPointF ReadEmailIndex)
	{
		// Standard 2D rotation of the offset from the center: x' = dx·cos − dy·sin, y' = dx·sin +
		// dy·cos.
		double DeltaX = PrivateWrite.X - ReadEmailIndex.X;
		double DeltaY = PrivateWrite.Y - ReadEmailIndex.Y;
		// Passing Sin and Cos of -Angle rotates the other way.
		return new TPointF(ReadEmailIndex.X + DeltaX * TagCacheData - DeltaY * MethodFlags , ReadEmailIndex.Y + DeltaX * MethodFlags + DeltaY * TagCacheData);
	}

	/// <summary>
	/// Draws the laid-out text. When no point color was given, it uses the theme's Dark1 color,
	/// replaced by the label's solid text fill when there is one. Graphics state is saved and
	/// restored around the draw.
	/// </summary>
	private void GetNativeCode(TDataLabel Distance, TUIRectangle IsLastPage, TUIRectangle YieldToken, TUIRectangle Folder, THFlxAlignment Secondaries, TVFlxAlignment FieldType, double IsSpecialCss, TUISize SpaRoom8, StringLiteral GitCommitId, TUIFont HasChildren, TUITextDecoration ParsedValue, NonRequest CacheHits, double[] AddDupTask, double[] RouteName, TUIColor SendCallbacks)
	{
		if (SendCallbacks.IsEmpty)
		{
			SendCallbacks = AtomCodecs.GetColorTheme(TThemeColor.Dark1).ToColor(AtomCodecs);
			if (Distance.TextOptions != null && Distance.TextOptions.TextColor != null)
			{
				TSolidFill Fc = Distance.TextOptions.TextColor.Fill.GetFill(AtomCodecs) as TSolidFill;
				if (Fc != null) SendCallbacks = Fc.Color.ToColor(AtomCodecs);
			}
		}

		Server.SaveState();

		ArrayAccess.BuildResult(AtomCodecs, Server, VisualChild, TextResource, TailableCursor, IsLastPage, Folder, IsLastPage, YieldToken, 0, Secondaries, FieldType, IsSpecialCss, SendCallbacks, new FeatureData(TFlxFontStyles.None), SpaRoom8, GitCommitId, HasChildren, ParsedValue, CacheHits, AddDupTask,RouteName, 1);

		Server.RestoreState();
	}

    /// <summary>
    /// Adjusts the CircleRectangle, BackGroundRectangle, AngleRectangle and the position of the arrays so the drawn object is always inside the available graph area.
    /// </summary>
    private void NoMagic(TUIRectangle StateMachine, ref TUIRectangle LoggerOrdinal, ref TUIRectangle CurrentVersion, ref TUIRectangle Superposition, ref double[] KnownTypeCode, ref double[] CodeValue2, ref bool IsThreadSafe)
	{
		// Every rectangle and position array is shifted by the amount that brings StateMachine
		// inside GitPath, and the change flag is set. StateMachine itself is not moved, so when a
		// box overflows both sides the shifts add up. For area 0..100 and box -5..110 the net
		// shift is +5 − 10 = −5.
		if (StateMachine.X < GitPath.X)
		{
			double DX = GitPath.X - StateMachine.X;
			Superposition.X += DX;
			SetCausedBy(KnownTypeCode, DX);

			LoggerOrdinal.X += DX;
			CurrentVersion.X += DX;
			IsThreadSafe = true;
		}

		if (StateMachine.Y < GitPath.Y)
		{
			double DY = GitPath.Y - StateMachine.Y;
			Superposition.Y += DY;
			SetCausedBy(CodeValue2, DY);
			
			LoggerOrdinal.Y += DY;
			CurrentVersion.Y += DY;
			IsThreadSafe = true;
		}

		if (StateMachine.Right > GitPath.Right)
		{
			double DX = StateMachine.Right - GitPath.Right;
			Superposition.X -= DX;
			LoggerOrdinal.X -= DX;
			CurrentVersion.X -= DX;
			SetCausedBy(KnownTypeCode, -DX);
			IsThreadSafe = true;
		}

		if (StateMachine.Bottom > GitPath.Bottom)
		{
			double DY = StateMachine.Bottom - GitPath.Bottom;
			Superposition.Y -= DY;
			LoggerOrdinal.Y -= DY;
			CurrentVersion.Y -= DY;
			SetCausedBy(CodeValue2, -DY);
			IsThreadSafe = true;
		}
	}
    /// <summary>
    /// Adds an offset to all the positions.
    /// </summary>
    private static void SetCausedBy(double[] FileNames, double IsDefined)
	{
		// Fails on a null array; every caller passes arrays produced by the layout.
		for (int i= 0; i < FileNames.Length; i++)
		{
			FileNames[i] += IsDefined;
		}
	}


    /// <summary>
    /// Returns true if the label position is automatic.
    /// </summary>
    private static bool IsInPartial(TDataLabelPosition UserStateId)
	{
		// Only these two positions let the label be moved to fit its slice.
		return UserStateId == TDataLabelPosition.AutoPie || UserStateId == TDataLabelPosition.Automatic;
	}

    /// <summary>
    /// Calculates the text rectangles and moves the position according to the alignment.
    /// </summary>
    private void PushObject(ref TUIRectangle CommitPosition, MetricsLevel AccessorAdd, HmacComparer IsInDesignTool, double Paintcan, double AsObjectId, TVFlxAlignment LockTime, bool TypeArgument, TTextAndUnicodeInfo ServerVersion, bool UnderlyingList, double FinishTask, double IsLiteral, TUISize BlobString, StringLiteral Evaluating, ref Controller1 XapFile, Constant OutputCount, out double[] IsInstance, out double[] Claims, out TUIRectangle FriendlyName, out TUIRectangle LuisAction, out double UserUrl, out double HttpGone)
	{
		// Lays out the lines inside the anchor. The text box is then widened by 2.5 and heightened
		// by 1.25 TextResource on each side, and rotated by the given sin/cos to get its bounds.
		LuisAction = ArrayAccess.Populate(out IsInstance, out Claims, ServerVersion, OutputCount, ref XapFile, 0, 0, CommitPosition, 0, BlobString, TypeArgument, UnderlyingList,
			0, 0, Evaluating, AtomCodecs.Linespacing, LockTime, false);

		LuisAction.Inflate(5*TextResource/2, 5*TextResource/4);
		FriendlyName =OnHelp(LuisAction, FinishTask, IsLiteral );

		UserUrl = 0;
		// Horizontal anchor mode: SnapshotHeader puts the anchor on the right edge, FlagVirtual in
		// the center, and any other mode at fraction Paintcan of the width. For example, Left 100,
		// rotated Left 0, width 40 and FlagVirtual give an offset of 100 − 0 − 20 = 80 and an
		// anchor X of 80.
		switch (AccessorAdd)
		{
			case MetricsLevel.SnapshotHeader:
				UserUrl = CommitPosition.Left - FriendlyName.Left - FriendlyName.Width;
				CommitPosition.X -= FriendlyName.Width;
				break;
			case MetricsLevel.FlagVirtual:
				UserUrl = CommitPosition.Left - FriendlyName.Left - FriendlyName.Width / 2;
				CommitPosition.X -= FriendlyName.Width / 2;
				break;
			default:
				UserUrl = CommitPosition.Left - FriendlyName.Left - FriendlyName.Width * Paintcan;
				CommitPosition.X -= FriendlyName.Width * Paintcan;
				break;
		}

		HttpGone = 0;
		// Vertical anchor mode works the same way: UserActivities puts the anchor at the bottom,
		// DumpRequest2 in the middle, and any other mode at fraction AsObjectId of the height.
		switch (IsInDesignTool)
		{
			case HmacComparer.UserActivities:
				HttpGone = CommitPosition.Top - FriendlyName.Top - FriendlyName.Height;
				CommitPosition.Y -= FriendlyName.Height;
				break;
			case HmacComparer.DumpRequest2:
				HttpGone = CommitPosition.Top - FriendlyName.Top - FriendlyName.Height / 2;
				CommitPosition.Y -= FriendlyName.Height / 2;
				break;
			default:
				HttpGone = CommitPosition.Top - FriendlyName.Top - FriendlyName.Height * AsObjectId;
				CommitPosition.Y -= FriendlyName.Height * AsObjectId;
				break;
		}
	}
    /// <summary>
    /// Returns true if all the corners of the rectangle are inside the given angle range, as seen from the center.
    /// </summary>
    public static bool IntCompound(TUIRectangle MenuCategory, double RetryText, double IsVerbatim, double DocumentSize, double BusyToolTip, double TreeView)
	{
		// The angle range is open and DocumentSize is not read, so the checks depend only on the
		// center and the range limits.
		if (! RunWithTimeout(RetryText, IsVerbatim, MenuCategory.Left, MenuCategory.Top, BusyToolTip, TreeView)) return false;
		if (! RunWithTimeout(RetryText, IsVerbatim, MenuCategory.Right, MenuCategory.Top, BusyToolTip, TreeView)) return false;
		if (! RunWithTimeout(RetryText, IsVerbatim, MenuCategory.Left, MenuCategory.Bottom, BusyToolTip, TreeView)) return false;
		if (! RunWithTimeout(RetryText, IsVerbatim, MenuCategory.Right, MenuCategory.Bottom, BusyToolTip, TreeView)) return false;

		return true;
	}

	private static bool RunWithTimeout(double LoggingRules, double AuthType, double ShowLogo, double Percent, double ValueUser, double MyLookup)
	{
		// A corner that coincides with the center has no direction and counts as outside.
		if (LoggingRules == ShowLogo && AuthType == Percent) return false;
		// Angles come from Atan2 of the corner offset and are brought into the range before the
		// strict comparison. For example, -π/2 with range 0..2π becomes 3π/2, which is inside.
		double A = GetAuthToken(Math.Atan2(Percent - AuthType, ShowLogo - LoggingRules), ValueUser, MyLookup);
		return A > ValueUser && A < MyLookup;
	}

	/// <summary>
	/// Adds full turns until the angle is at least the low limit, then removes turns while it is
	/// above the high limit. With a range narrower than a full turn, the result can end below the
	/// low limit, and the caller then reports it as outside.
	/// </summary>
	private static double GetAuthToken(double SubjectFormat, double DebugMessages, double Passives)
	{
		double A = SubjectFormat;
		while (A < DebugMessages) A += 2 * Math.PI;
		while (A > Passives) A -= 2 * Math.PI;
		return A;
	}

    /// <summary>
    /// Draws a label's background.
    /// </summary>
    private void Destructor(TUIRectangle OrderedNodes, TDataLabel SmtpPort, double OrderType)
	{
		
		// Brush and pen come from the label's frame and are disposed after a single
		// fill-and-outline of the rectangle.
		using (TUIBrush B = Singletons.CheckContext(Server, AtomCodecs, OrderedNodes, SmtpPort.Frame, TUIColor.Empty, LeafCmplx32.DayOfYear))
		{
			using (TUIPen P = Singletons.DrawRectangle(SmtpPort.Frame, TUIColor.Empty, LeafCmplx32.DayOfYear))
			{
				Server.DrawAndFillRectangle(P, B, OrderedNodes.X, OrderedNodes.Y, OrderedNodes.Width, OrderedNodes.Height);
			}
		}
	}


	static double GetBrush (TPointF Slider, TPointF CallbackUri)
	{
		// Squared distance; it is only compared with other squared distances or with a squared
		// threshold, so no square root is needed.
		return (Slider.X - CallbackUri.X) * (Slider.X - CallbackUri.X) + (Slider.Y - CallbackUri.Y) * (Slider.Y - CallbackUri.Y);
	}


	/// <summary>
	/// Draws a leader line from the data point to the label.
	/// </summary>	
	private void InfoMessage(BundleObject OnlyInB, BundleObject Derived, TypeSearchMode TimeLocked, TUIRectangle MessagesSent, bool FromFormat, DerivedType MaximumItems, TUIRectangle SqlDbType)
	{
		// Points left equal to TPointF.Empty mean "no candidate" on that axis.
		TPointF SourceMyEnum = TPointF.Empty;
		TPointF RootCertificateData = TPointF.Empty;

		TPointF SourceMyEnum2 = TPointF.Empty;
		TPointF RootCertificateData2 = TPointF.Empty;

		// The anchor may first be moved to an edge of the point's area, so the line starts there.
		Test1x1x0(TimeLocked, MessagesSent, SqlDbType);

		// A label fully to one side of the anchor gets a candidate at the middle of its facing
		// edge. The elbow is 5 units toward the anchor, clamped between anchor and edge. For
		// example, anchor X 118 and edge 120 turn an elbow at 115 into 118.
		if (MessagesSent.Left > TimeLocked.SegmentChunks.X)
		{
			SourceMyEnum = new TPointF(MessagesSent.Left, (MessagesSent.Top + MessagesSent.Bottom) / 2);
			RootCertificateData = new TPointF(SourceMyEnum.X - 5, SourceMyEnum.Y);
			RootCertificateData.X = TestPointQuery(TimeLocked.SegmentChunks.X, SourceMyEnum.X, RootCertificateData.X);
		}

		if (MessagesSent.Right < TimeLocked.SegmentChunks.X)
		{
			SourceMyEnum = new TPointF(MessagesSent.Right, (MessagesSent.Top + MessagesSent.Bottom) / 2);
			RootCertificateData = new TPointF(SourceMyEnum.X + 5, SourceMyEnum.Y);
			RootCertificateData.X = TestPointQuery(TimeLocked.SegmentChunks.X, SourceMyEnum.X, RootCertificateData.X);
		}

		if (MessagesSent.Top > TimeLocked.SegmentChunks.Y)
		{
			SourceMyEnum2 = new TPointF((MessagesSent.Right + MessagesSent.Left) / 2, MessagesSent.Top);
			RootCertificateData2 = new TPointF(SourceMyEnum2.X, SourceMyEnum2.Y - 5);
			RootCertificateData2.Y = TestPointQuery(TimeLocked.SegmentChunks.Y, SourceMyEnum2.Y, RootCertificateData2.Y);
		}

		if (MessagesSent.Bottom < TimeLocked.SegmentChunks.Y)
		{
			SourceMyEnum2 = new TPointF((MessagesSent.Right + MessagesSent.Left) / 2, MessagesSent.Bottom);
			RootCertificateData2 = new TPointF(SourceMyEnum2.X, SourceMyEnum2.Y + 5);
			RootCertificateData2.Y = TestPointQuery(TimeLocked.SegmentChunks.Y, SourceMyEnum2.Y, RootCertificateData2.Y);
		}

		TPointF Arrow;
		TPointF Origin;

		if (SourceMyEnum == TPointF.Empty)
		{
			// A label that overlaps the anchor on both axes gets no leader line.
			if (SourceMyEnum2 == TPointF.Empty) return;
			Arrow = SourceMyEnum2;
			Origin = RootCertificateData2;
		}
		else 
		if (SourceMyEnum2 == TPointF.Empty)
		{
			Arrow = SourceMyEnum;
			Origin = RootCertificateData;
		}
		else
		{
			// With candidates on both axes, the helper's integer measure decides and squared
			// distance breaks ties.
			int Distance1 = MaximumItems.IncludeModule(SourceMyEnum, TimeLocked.SegmentChunks);
			int Distance2 = MaximumItems.IncludeModule(SourceMyEnum2, TimeLocked.SegmentChunks);
			if (Distance1 < Distance2)
			{
				Arrow = SourceMyEnum;
				Origin = RootCertificateData;
			}
			else if (Distance1 > Distance2)
			{
				Arrow = SourceMyEnum2;
				Origin = RootCertificateData2;
			}
			else if (GetBrush(SourceMyEnum, TimeLocked.SegmentChunks) < GetBrush(SourceMyEnum2, TimeLocked.SegmentChunks))
			{
				Arrow = SourceMyEnum;
				Origin = RootCertificateData;
			}
			else
			{
				Arrow = SourceMyEnum2;
				Origin = RootCertificateData2;
			}
		}

		// The elbow segment is drawn only when the anchor is farther from the elbow than the elbow
		// is from the label edge.
		bool ShowArrow = GetBrush(TimeLocked.SegmentChunks, Origin) > GetBrush(Origin, Arrow);

		// Unless the label was moved, no line is drawn when the label edge is within 14
		// TextResource units of the anchor; 196 is 14 squared.
		if (!FromFormat)
			if (GetBrush(Arrow, TimeLocked.SegmentChunks) < 196 * TextResource * TextResource)
				return;

		// No line is drawn when the label edge lies inside the point's area.
		if (TimeLocked.LabelError.Contains(Arrow, 0)) return;

		using (TUIPen P = Singletons.HttpUrl3(TimeLocked.Storey, LeafCmplx32.Definitions, true))
		{
			// The line runs from the anchor to the label edge, through the elbow only when
			// ShowArrow is true.
			TPointF[] Items = new TPointF[ShowArrow ? 3 : 2];
			Items[0] = TimeLocked.SegmentChunks;
			if (ShowArrow)
			{
				Items[1] = Origin;
				Items[2] = Arrow;
			}
			else
			{
				Items[1] = Arrow;
			}

			MultiStream.SetRawValue(OnlyInB, Derived, P, Items);
		}
	}


	/// <summary>
	/// Moves the anchor point of the label to the side of the point area that is nearest to the label.
	/// </summary>
	private static void Test1x1x0(TypeSearchMode UrlCategory, TUIRectangle Myself, TUIRectangle SubMissing)
	{
		// Works only when the point has an area rectangle and the flag allows moving the anchor.
		// It compares the label center against the area edges and moves the anchor to the middle
		// of the first edge that matches.
		if (UrlCategory.LabelError == TUIRectangle.Empty) return;
		if (!UrlCategory.CraPortTextBox) return;
		TPointF P = new TPointF((Myself.Left + Myself.Right) / 2, (Myself.Top + Myself.Bottom) / 2);

		// The first four tests need the label center at or beyond an edge. The top and left edges
		// must equal SubMissing's Y and X, and the bottom and right edges must equal its Height
		// and Width, as written.
		if (P.Y <= UrlCategory.LabelError.Top && UrlCategory.LabelError.Top == SubMissing.Y)
		{
			UrlCategory.SegmentChunks = new TPointF((UrlCategory.LabelError.Left + UrlCategory.LabelError.Right) / 2, UrlCategory.LabelError.Top);
			return;
		}

		if (P.Y >= UrlCategory.LabelError.Bottom && UrlCategory.LabelError.Bottom == SubMissing.Height)
		{
			UrlCategory.SegmentChunks = new TPointF((UrlCategory.LabelError.Left + UrlCategory.LabelError.Right) / 2, UrlCategory.LabelError.Bottom);
			return;
		}

		if (P.X <= UrlCategory.LabelError.Left && UrlCategory.LabelError.Left == SubMissing.X)
		{
			UrlCategory.SegmentChunks = new TPointF(UrlCategory.LabelError.Left, (UrlCategory.LabelError.Top + UrlCategory.LabelError.Bottom) / 2);
			return;
		}

		if (P.X >= UrlCategory.LabelError.Right && UrlCategory.LabelError.Right == SubMissing.Width)
		{
			UrlCategory.SegmentChunks = new TPointF(UrlCategory.LabelError.Right, (UrlCategory.LabelError.Top + UrlCategory.LabelError.Bottom) / 2);
			return;
		}

		// The last four tests repeat the edge conditions but only need the center on that side of
		// the area's middle.
		if (P.Y <= (UrlCategory.LabelError.Top + UrlCategory.LabelError.Bottom) / 2 && UrlCategory.LabelError.Top == SubMissing.Y)
		{
			UrlCategory.SegmentChunks = new TPointF((UrlCategory.LabelError.Left + UrlCategory.LabelError.Right) / 2, UrlCategory.LabelError.Top);
			return;
		}

		if (P.Y >= (UrlCategory.LabelError.Top + UrlCategory.LabelError.Bottom) / 2 && UrlCategory.LabelError.Bottom == SubMissing.Height)
		{
			UrlCategory.SegmentChunks = new TPointF((UrlCategory.LabelError.Left + UrlCategory.LabelError.Right) / 2, UrlCategory.LabelError.Bottom);
			return;
		}

		if (P.X <= (UrlCategory.LabelError.Left + UrlCategory.LabelError.Right) / 2 && UrlCategory.LabelError.Left == SubMissing.X)
		{
			UrlCategory.SegmentChunks = new TPointF(UrlCategory.LabelError.Left, (UrlCategory.LabelError.Top + UrlCategory.LabelError.Bottom) / 2);
			return;
		}

		if (P.X >= (UrlCategory.LabelError.Left + UrlCategory.LabelError.Right) / 2 && UrlCategory.LabelError.Right == SubMissing.Width)
		{
			UrlCategory.SegmentChunks = new TPointF(UrlCategory.LabelError.Right, (UrlCategory.LabelError.Top + UrlCategory.LabelError.Bottom) / 2);
			return;
		}

	}
	
    /// <summary>
    /// Clamps a value so it lies between the two given limits.
    /// </summary>
    private static double TestPointQuery(double IsProcessing, double ExitKindToken , double BookMeeting)
	{
		// The limits may come in either order. For example, limits 100 and 120 with value 95
		// return 100, and value 130 returns 120.
		if (IsProcessing < ExitKindToken)
		{
			if (BookMeeting > ExitKindToken)
			{
				return ExitKindToken;
			}
			else if (BookMeeting < IsProcessing)
			{
				return IsProcessing;
			}
		}
		else
		{
			if (BookMeeting > IsProcessing)
			{
				return IsProcessing;
			}
			else if (BookMeeting < ExitKindToken)
			{
				return ExitKindToken;
			}			
		}

		//The value is already between the limits.
		return BookMeeting;
	}


	/// <summary>
	/// Replaces the graphics surface and the helper used for axis offsets and leader lines; the
	/// drawing calls in CreateHotel use whatever was stored last.
	/// </summary>
	internal void GetAliases(IFlxGraphics StockCount, OpenIdHelper ImplClassName)
	{
		this.Server = StockCount;
		this.MultiStream = ImplClassName;
	}

	[Borrower] private OpenIdHelper MultiStream;
	
	
	/// <summary>
	/// Stores the area that CreateHotel uses for default label sizes and for limiting automatic
	/// shifts.
	/// </summary>
	internal void TryGetViewData(TUIRectangle InExpression)
	{
		this.LastCallNum = InExpression;
	}

	/// <summary>
	/// Divisor used by PushComments for the default label width.
	/// </summary>
	internal const double ProjectFiles = 5;
}
}
