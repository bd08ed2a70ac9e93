/*
 * Builds the brushes, pens, palette colors, marker shapes and number formats used to draw chart
 * parts, choosing between series-specific, chart-wide and fallback options. Fill requests enter
 * through AddOrReplace or CanBuildFrom, which either pick an automatic palette brush through
 * AsNumberValue and CreateNewType or resolve an explicit fill through TestOneMaxKey and HttpUrl4.
 * Line requests pass through BoolBasic, TryAction and the axis methods into OutlineParams and
 * GetVenueAsync, or into ChangeData and RestoreFile when the color is automatic. Instance methods
 * share the ExplicitRole style, the inherited workbook Conflict and the scale factor EscapeChar,
 * and every brush or pen built here goes to the caller to dispose.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	partial class NLogEvents : PortableServer
	{
		#region Variables
		private const double CbBlock = 2.5;
		private const double UserGuid = 5d;
		private const int TailLength = 10000;
		private const double ThumbMaxSize = 2.5;
		private const double DefaultHeapId = 1.05;
		private const double IsFolded = 0.050000000000000044;
		internal const double NoAttributes = 5d;
		private const bool INDEXED = true;

		/// <summary>
		/// Chart style passed to every style lookup made by the instance methods, so default fills
		/// and lines resolve against style 2.
		/// </summary>
		private ChartStyle ExplicitRole = new ChartStyle(2);
		/// <summary>
		/// When false, a missing axis line or gridline gets the thin black default pen instead of a
		/// styled default line.
		/// </summary>
		private bool Deactivated = false;

		/// <summary>
		/// Read only by FormatValue, where its QnaMsgEvent flag can force a line to be drawn.
		/// </summary>
		private BulkInserter ReduceFunc;
		#endregion

		#region Constructors

		public NLogEvents(MailTarget IsHealthy, ExcelFile StateReason, TShapeProperties SetupState, UntypedExpr Operations, TUIRectangle ToggleButton, TUIRectangle LastIntent, double SpaRoom9, TClippingStyle NormalMode, bool OpenRecent, bool PeopleList):
			base(IsHealthy, StateReason, SetupState, Operations, ToggleButton, LastIntent, SpaRoom9, NormalMode, OpenRecent, PeopleList)
		{

		}

		public NLogEvents(MemberRefTable NamedArguments)
			: base(NamedArguments.MockLog, NamedArguments.Conflict, NamedArguments.MemorySet, NamedArguments.CraPortTextBox, NamedArguments.WebSocketFunc, NamedArguments.Quantity, NamedArguments.EscapeChar, NamedArguments.StartX, NamedArguments.TypeIdentity, NamedArguments.IsInType)
		{
		}


		#endregion


		#region Helpers

		/// <summary>
		/// Picks the options that carry pie settings: the entry at SetType first, then the
		/// list-wide entry at index -1, then the fallback BlobName, or null when none has
		/// PieOptions.
		/// </summary>
		private static ChartSeriesOptions DoAsPostAsync(ChartSeriesOptions BlobName, TSeriesOptionsList IsOriginalFile, int SetType)
		{
			if (IsOriginalFile[SetType] != null && IsOriginalFile[SetType].PieOptions != null) return IsOriginalFile[SetType];
			if (IsOriginalFile[-1] != null && IsOriginalFile[-1].PieOptions != null) return IsOriginalFile[-1];
			if (BlobName != null && BlobName.PieOptions != null) return BlobName;
			return null;
		}

		/// <summary>
		/// Same lookup order as DoAsPostAsync, but keyed on MiscOptions.
		/// </summary>
		private static ChartSeriesOptions GetDefinition(ChartSeriesOptions GameObject, TSeriesOptionsList DateTimeField, int IDontWork)
		{
			if (DateTimeField[IDontWork] != null && DateTimeField[IDontWork].MiscOptions != null) return DateTimeField[IDontWork];
			if (DateTimeField[-1] != null && DateTimeField[-1].MiscOptions != null) return DateTimeField[-1];
			if (GameObject != null && GameObject.MiscOptions != null) return GameObject;
			return null;
		}

		/// <summary>
		/// Only answers when SearchFor is set; the options in DependencyType decide before Opener,
		/// and a missing fill section counts as not inverting.
		/// </summary>
		internal static bool GetPrecedence(ChartSeriesOptions Opener, ChartSeriesOptions DependencyType, bool SearchFor)
		{
			if (!SearchFor) return false;
			if (DependencyType != null && DependencyType.FillOptions != null) return DependencyType.FillOptions.InvertNegativeValues;
			return Opener != null && Opener.FillOptions != null && Opener.FillOptions.InvertNegativeValues;
		}

		/// <summary>
		/// True only for an explicit fill, meaning FillOptions exist and automatic colors are off.
		/// </summary>
		internal static bool Cancel2(ChartSeriesOptions OperationType)
		{
			return OperationType != null && OperationType.FillOptions != null && !OperationType.FillOptions.AutomaticColors;
		}

		/// <summary>
		/// The MenuCategory request combined with ReduceFunc.QnaMsgEvent forces true; otherwise the
		/// answer depends only on whether the series has line options.
		/// </summary>
		internal bool FormatValue(bool MenuCategory, ChartSeriesOptions SequentialId)
		{
			if (ReduceFunc.QnaMsgEvent && MenuCategory) return true;
			return SequentialId != null && SequentialId.LineOptions != null;
		}

		internal static bool GetXmlRoot(ChartSeriesOptions AttendeeCount)
		{
			return AttendeeCount != null && AttendeeCount.MarkerOptions != null;
		}

		/// <summary>
		/// Builds a fill brush from explicit fill options. When RequestHeaders asks for the
		/// negative-value look, a series InvertedFill is used directly if present; otherwise the
		/// normal brush is built and then converted by IsFatRange.
		/// </summary>
		private static TUIBrush TestOneMaxKey(MailTarget IsDoubleColon, ExcelFile LeafChildren, TUIRectangle Resize, ChartFillOptions SeatType, InsideBehavior RegisterValue, ChartStyle KeyType, bool RequestHeaders)
		{
			bool HasInverted = false;

			TShapeFill Fill = SeatType == null ? null : SeatType.Fill;
			TFillStyle ResultFill = null;
			if (RequestHeaders)
			{
				ChartSeriesFillOptions SeriesOptions = SeatType as ChartSeriesFillOptions;
				if (SeriesOptions != null && SeriesOptions.InvertedFill != null)
				{
					Fill = SeriesOptions.InvertedFill;
					HasInverted = true;
				}
			}
			// A null fill under Formatters behavior, or null options, leaves ResultFill null, so
			// HttpUrl4 falls back to the style's default fill.
			if (SeatType != null && !SetReadRoles(RegisterValue, Fill))
			{
				if (Fill != null)
				{
					// Theme-styled fills and fills marked as having no fill produce no brush at
					// all.
					if (Fill.FillStyle.FillStyleType == TShapeStyleType.Theme || !Fill.HasFill) return null;
					ResultFill = Fill.GetFill(LeafChildren);
				}
			}
			// Zoom 1 and no shape properties; the rectangle alone sizes the brush.
			TUIBrush FillBrush = HttpUrl4(IsDoubleColon, LeafChildren, ResultFill, Resize, RegisterValue, KeyType, 1, null);

			try
			{
				if (RequestHeaders && !HasInverted)
				{
					// IsFatRange may take ownership of FillBrush by setting it to null, so the
					// Dispose below only frees a brush it did not hand back.
					TUIBrush Result = IsFatRange(ref FillBrush);
					if (FillBrush != null) FillBrush.Dispose();
					return Result;
				}
				return FillBrush;
			}
			catch
			{
				// Frees the brush on any failure so it does not leak before the exception is
				// rethrown.
				if (FillBrush != null) FillBrush.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Derives the inverted-fill brush from SystemCore. Setting the ref to null moves ownership
		/// to the result so the caller skips disposing it; a non-null ref is still the caller's to
		/// dispose. Solid fills become white, hatches are copied, and gradients have their blend
		/// inverted in place.
		/// </summary>
		private static TUIBrush IsFatRange(ref TUIBrush SystemCore)
		{
			if (SystemCore == null) return null;
			if (SystemCore is TUISolidBrush) return GetExpires();
			if (SystemCore is TUITextureBrush)
			{
				TUIBrush Temp = SystemCore;
				SystemCore = null;
				return Temp;
			}
			if (SystemCore is TUIHatchBrush hatch) return TUIHatchBrush.Create(hatch.HatchStyle, hatch.BackgroundColor, hatch.ForegroundColor);
			if (SystemCore is TUILinearGradientBrush linear)
			{
				TUIBrush Temp = SystemCore;
				SystemCore = null;
				linear.InvertBlend();

				return Temp;
			}
			if (SystemCore is TUIPathGradientBrush path)
			{
				TUIBrush Temp = SystemCore;
				SystemCore = null;
				path.InvertBlend();
				return Temp;
			}
			return null;
		}

		/// <summary>
		/// True only when no fill was given and the behavior is Formatters, which makes
		/// TestOneMaxKey use the style default.
		/// </summary>
		private static bool SetReadRoles(InsideBehavior Workspaces, TShapeFill SourceTypeID)
		{
			return SourceTypeID == null && Workspaces == InsideBehavior.Formatters;
		}

		/// <summary>
		/// Pie charts that do not vary colors per series use index 0 for every point, so all share
		/// the first automatic color; other charts use Surface. Example: a bar chart with Surface 3
		/// gets palette slot 3, and a plain pie gets slot 0.
		/// </summary>
		private static TUIBrush AsNumberValue(ExcelFile LParToken, TChartOptions IsDistinct, int Surface, bool PersistCommit, ChartStyle BaseDeleteTask, int JobHasFired)
		{
			if (IsDistinct.ChangeColorsOnEachSeries || IsDistinct.ChartType != TChartType.Pie) return CreateNewType(LParToken, Surface, PersistCommit, BaseDeleteTask, JobHasFired);
			return CreateNewType(LParToken, 0, PersistCommit, BaseDeleteTask, JobHasFired);
		}
		#endregion

		/// <summary>
		/// Entry point for normal, non-inverted fills; it forwards to AddOrReplace with the invert
		/// flag off.
		/// </summary>
		internal static TUIBrush WriteRID(MailTarget Reputation, ExcelFile Create, TUIRectangle InsertBanner, TChartOptions AllFolders, ChartSeriesOptions IsFaulted, ChartSeriesOptions DesiredWidth, ChartSeriesOptions ChunksCount, int InitialType, ChartStyle OfficeLocation, int Maximumspeed)
		{
			bool FormatXlsxMode = false;
			return AddOrReplace(Reputation, Create, InsertBanner, AllFolders, IsFaulted, DesiredWidth, ChunksCount, InitialType, OfficeLocation, Maximumspeed, FormatXlsxMode);

		}

		/// <summary>
		/// The first options with a FillOptions section win, checked as ConsumerKey, then
		/// Orderings, then Status. An automatic fill gives a palette brush, or white when inverting
		/// (DeleteAllTasks). An explicit fill goes through TestOneMaxKey with SumFlushDelay
		/// behavior.
		/// </summary>
		internal static TUIBrush AddOrReplace(MailTarget Variadic, ExcelFile Remove, TUIRectangle UpdateMillis, TChartOptions Tenant, ChartSeriesOptions Status, ChartSeriesOptions Orderings, ChartSeriesOptions ConsumerKey, int BackgroundFill, ChartStyle TitlebarHeight, int Milestone, bool DeleteAllTasks)
		{
			if (ConsumerKey != null && ConsumerKey.FillOptions != null)
			{
				if (ConsumerKey.FillOptions.AutomaticColors)
				{
					if (DeleteAllTasks) return GetExpires();
					return AsNumberValue(Remove, Tenant, BackgroundFill, ConsumerKey.XlsxMode, TitlebarHeight, Milestone);
				}
				return TestOneMaxKey(Variadic, Remove, UpdateMillis, ConsumerKey.FillOptions, InsideBehavior.SumFlushDelay, TitlebarHeight, DeleteAllTasks);
			}

			if (Orderings != null && Orderings.FillOptions != null)
			{
				if (Orderings.FillOptions.AutomaticColors)
				{
					if (DeleteAllTasks) return GetExpires();
					return AsNumberValue(Remove, Tenant, BackgroundFill, Orderings.XlsxMode, TitlebarHeight, Milestone);
				}
				return TestOneMaxKey(Variadic, Remove, UpdateMillis, Orderings.FillOptions, InsideBehavior.SumFlushDelay, TitlebarHeight, DeleteAllTasks);
			}

			if (Status != null && Status.FillOptions != null)
			{
				if (Status.FillOptions.AutomaticColors)
				{
					if (DeleteAllTasks) return GetExpires();
					return AsNumberValue(Remove, Tenant, BackgroundFill, Status.XlsxMode, TitlebarHeight, Milestone);
				}
				return TestOneMaxKey(Variadic, Remove, UpdateMillis, Status.FillOptions, InsideBehavior.SumFlushDelay, TitlebarHeight, DeleteAllTasks);
			}

			// With no fill section anywhere, the automatic brush is used, and its XLSX mode comes
			// from the most specific non-null options.
			if (DeleteAllTasks) return GetExpires();
			bool DefaultXlsxMode = SplitNumbers(Status, Orderings, ConsumerKey);

			return AsNumberValue(Remove, Tenant, BackgroundFill, DefaultXlsxMode, TitlebarHeight, Milestone);
		}

		private static TUIBrush GetExpires()
		{
			return TUISolidBrush.Create(Colors.White);
		}

		/// <summary>
		/// Later assignments overwrite earlier ones, so LogPath beats OutputProp, which beats
		/// EllipseOffset; with all three null the result is true.
		/// </summary>
		static bool SplitNumbers(ChartSeriesOptions EllipseOffset, ChartSeriesOptions OutputProp, ChartSeriesOptions LogPath)
		{
			bool DefaultXlsxMode = true;
			if (EllipseOffset != null) DefaultXlsxMode = EllipseOffset.XlsxMode;
			if (OutputProp != null) DefaultXlsxMode = OutputProp.XlsxMode;
			if (LogPath != null) DefaultXlsxMode = LogPath.XlsxMode;
			return DefaultXlsxMode;
		}

		/// <summary>
		/// Returns true as soon as any series default (index -1) or chart-level series options is
		/// in XLSX mode, and also when none of them exist. Returns false only when at least one
		/// exists and none is XLSX. Series are checked before charts, and empty arrays give true.
		/// </summary>
		private static bool DrawImage(TChartOptions[] IgnoreAreaUrl, ChartSeries[] TypeRequested)
		{
			bool XlsxTested = false;
			for (int i = 0; i < TypeRequested.Length; i++)
			{
				if (TypeRequested[i].Options[-1] != null)
				{
					if (TypeRequested[i].Options[-1].XlsxMode) return true;
					XlsxTested = true;
				}
			}
			for (int i = 0; i < IgnoreAreaUrl.Length; i++)
			{
				if (IgnoreAreaUrl[i].SeriesOptions != null)
				{
					if (IgnoreAreaUrl[i].SeriesOptions.XlsxMode) return true;
					XlsxTested = true;
				}
			}

			if (!XlsxTested) return true;


			return false;
		}


		/// <summary>
		/// Frame options with a fill section, or in XLSX mode, are drawn through the style-aware
		/// fill path without inverting. Otherwise the plain TraceEventType color is used, and an
		/// empty color means no fill.
		/// </summary>
		internal override TUIBrush CanBuildFrom(MailTarget BarValue2, ExcelFile NameStyle, TUIRectangle DataContext, TChartFrameOptions TestValue, TUIColor TraceEventType, InsideBehavior DateTimeValue)
		{

			if (TestValue != null && (TestValue.FillOptions != null || TestValue.XlsxMode))
			{
				return TestOneMaxKey(BarValue2, NameStyle, DataContext, TestValue.FillOptions, DateTimeValue, ExplicitRole, false);
			}
			else
			{
				if (TraceEventType == TUIColor.Empty) return null;
				return TUISolidBrush.Create(TraceEventType);
			}
		}

		/// <summary>
		/// With no line given, a pen is still built when IsReuseSlot allows the style default;
		/// otherwise no outline is drawn.
		/// </summary>
		internal override TUIPen OutlineParams(ChartLineOptions MovementType, InsideBehavior DelayStatus, bool IsReuseSlot)
		{
			if (MovementType == null || MovementType.Line == null)
				if (!IsReuseSlot) return null;
			return GetVenueAsync(Conflict, MovementType, DelayStatus, ExplicitRole, IsReuseSlot, EscapeChar);
		}

		/// <summary>
		/// Merges the explicit fill LastEventId with the style default picked by DuplicateLayer and
		/// FauxResultPath, then turns the merged fill into a brush for the rectangle. A null merged
		/// fill yields no brush.
		/// </summary>
		private static TUIBrush HttpUrl4(MailTarget RegexType, ExcelFile Symmetry, TFillStyle LastEventId, TUIRectangle VisualLength, InsideBehavior DuplicateLayer, ChartStyle FauxResultPath, double ServerVariable, TShapeProperties Component2)
		{

			bool HandledByUser;

			TFillStyle Fill = TShapeFill.OnBeginRequest(Symmetry, PropertySig.WriteReport(DuplicateLayer, FauxResultPath), LastEventId, out HandledByUser);

			if (Fill == null) return null;
			return MemberRefTable.EndGetMessage(VisualLength, RegexType, Symmetry, Fill, ServerVariable, Component2);
		}

		/// <summary>
		/// Builds a pen from explicit line options merged with style defaults. An explicit "no
		/// line" returns null at once. A missing explicit style returns null unless OAuthAuthText
		/// allows the default.
		/// </summary>
		private static TUIPen GetVenueAsync(ExcelFile DisplayText, ChartLineOptions HasFixedSize, InsideBehavior InternalId, ChartStyle ItemConverter, bool OAuthAuthText, double AccessorRemove)
		{

			TLineStyle Lines = null;
			if (HasFixedSize != null && HasFixedSize.Line != null)
			{
				if (!HasFixedSize.Line.HasLine) return null;
				Lines = HasFixedSize.Line.LineStyle;
			}
			if (Lines == null && !OAuthAuthText) return null;
			bool HandledByUser;

			TLineStyle Line = TShapeLine.GetEvents(DisplayText, PropertySig.CompareSelect(InternalId, ItemConverter), Lines, OAuthAuthText, out HandledByUser);
			// No pen when the merged line has no paint or no width.
			if (Line == null || Line.Fill == null || Line.Fill is TNoFill || !Line.Width.HasValue) return null;

			// Widths are in EMU, 12700 per point, scaled by AccessorRemove. For example 9525 EMU
			// at scale 2 gives 0.75 * 2 = 1.5.
			TUIPen Result = TUIPen.Create(AsText(Line.Fill, DisplayText, InternalId, HandledByUser), Line.Width.Value / 12700d * AccessorRemove);
			if (Result == null) return null;
			if (Line.Dashing.HasValue) Result.DashStyle = MemberRefTable.EvenHourDate(Line.Dashing.Value);

			// For the behaviors IsAccessibleAs accepts, cap and join come only from the explicit
			// style and the cap defaults to Round. For other behaviors they come from the merged
			// line and the cap defaults to Flat.
			TLineStyle DefaultProps = IsAccessibleAs(InternalId) ? Lines : Line;
			if (DefaultProps != null && DefaultProps.LineCap.HasValue) Result.LineCap = DefaultProps.LineCap.Value;
			else if (IsAccessibleAs(InternalId)) Result.LineCap = TLineCap.Round;
			else Result.LineCap = TLineCap.Flat;

			if (DefaultProps != null && DefaultProps.Join.HasValue) Result.LineJoin = DefaultProps.Join.Value;
			else Result.LineJoin = TLineJoin.Round;

			if (Line.MiterLim.HasValue) Result.MiterLimit = Line.MiterLim.Value;
			Result.Zoom100 = AccessorRemove;
			if (Line.HeadArrow.HasValue) Result.HeadArrow = Line.HeadArrow.Value;
			if (Line.TailArrow.HasValue) Result.TailArrow = Line.TailArrow.Value;
			return Result;
		}

		/// <summary>
		/// True only for HmacSha384, FnDo13 and SumFlushDelay; every other value, listed or not,
		/// gives false.
		/// </summary>
		private static bool IsAccessibleAs(InsideBehavior DelegateToken)
		{
			switch (DelegateToken)
			{
				case InsideBehavior.CronEx:
				case InsideBehavior.PublicGetters:
				case InsideBehavior.Unauthorized:
				case InsideBehavior.StepIn:
					return false;
				case InsideBehavior.HmacSha384:
				case InsideBehavior.FnDo13:
				case InsideBehavior.SumFlushDelay:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Takes one representative color from the fill: the solid color, the pattern foreground,
		/// or the first gradient stop. Any other fill gives Empty. When Clients is set, the
		/// behaviors handled in the switch below brighten that color.
		/// </summary>
		private static TUIColor AsText(TFillStyle DotToken, IFlexCelPalette ApprovedScope, InsideBehavior IsNewSlot, bool Clients)
		{
			TUIColor Result = TUIColor.Empty;
			TSolidFill Solid = DotToken as TSolidFill;
			if (Solid != null) Result = Solid.Color.ToColor(ApprovedScope);
			else
			{
				TPatternFill Pattern = DotToken as TPatternFill;
				if (Pattern != null) Result = Pattern.FgColor.ToColor(ApprovedScope);
				else
				{
					TGradientFill Gradient = DotToken as TGradientFill;
					if (Gradient != null)
					{
						if (Gradient.GradientStops != null && Gradient.GradientStops.Length > 0) Result = Gradient.GradientStops[0].Color.ToColor(ApprovedScope);
					}
				}
			}

			if (Result != TUIColor.Empty)
			{
				switch (IsNewSlot)
				{
					case InsideBehavior.Formatters:
					case InsideBehavior.PrettyPrinter:
					case InsideBehavior.CommitLimit:
						// Formatters, PrettyPrinter (axis line) and CommitLimit (major gridlines)
						// share the stronger lightening curve.
						if (Clients) Result = AddCandidate(Result);
						break;
					case InsideBehavior.PackagesFile:
						// PackagesFile (minor gridlines) gets a curve with a higher floor, so its
						// lines come out lighter.
						if (Clients) Result = IsClosureType(Result);
						break;
				}
			}
			return Result;
		}

		private static TUIColor AddCandidate(TUIColor SasToken)
		{
			// Example: luminance 0.5 gives 0.3929 * 0.25 + 0.0831 * 0.5 + 0.5325 = 0.672, and
			// luminance 0 gives 0.5325.
			return MyClassCleanup(SasToken, 0.3929, 0.0831, 0.5325);
		}

		private static TUIColor IsClosureType(TUIColor Unmute)
		{
			// Example: luminance 0.5 gives 0.2657 * 0.25 + 0.0052 * 0.5 + 0.74 = 0.809, and
			// luminance 1 gives 1.011, which is clamped to 1.
			return MyClassCleanup(Unmute, 0.2657, 0.0052, 0.74);
		}

		private static TUIColor MyClassCleanup(TUIColor HasOperators, double Insertions, double SpeechRegion, double LeaseId) //Parabola that relates darkest colors with intensities found after fading (in black bg), y = (ax + b) * x + c
		{
			THSLColor hsl = (THSLColor)HasOperators;
			double PeopleToken = hsl.Lum;
			double TypeVariant = Insertions * PeopleToken * PeopleToken + SpeechRegion * PeopleToken + LeaseId;
			// Clamping keeps the new luminance a valid HSL value; hue and saturation are kept
			// unchanged.
			if (TypeVariant < 0) TypeVariant = 0;
			if (TypeVariant > 1) TypeVariant = 1;
			return new THSLColor(hsl.Hue, hsl.Sat, TypeVariant);
		}

		/// <summary>
		/// Builds the automatic-color series line pen. DateEntered forces a 1-unit black pen. The
		/// width comes from the style default, or from the series line style when one exists,
		/// unless GlobalReadLock is false, in which case it stays 1. The same pie rule as
		/// AsNumberValue picks the palette index.
		/// </summary>
		private TUIPen ChangeData(TChartOptions KeepRule, int QueryUrl, bool DateEntered, ChartSeriesOptions IsMandatory, int PhysicalPaths, bool? GlobalReadLock)
		{
			if (DateEntered) return TUIPen.Create(Colors.Black, 1 * EscapeChar);
			// A missing mode flag counts as XLSX mode.
			bool lwAssigned = GlobalReadLock.HasValue ? GlobalReadLock.Value : true;
			double PhysicalLines = 1;
			if (lwAssigned)
			{
				bool HandledByUser;
				if (IsMandatory != null && IsMandatory.LineOptions != null && IsMandatory.LineOptions.Line != null)
					PhysicalLines = TShapeLine.GetEvents(Conflict, PropertySig.CompareSelect(InsideBehavior.SumFlushDelay, ExplicitRole), IsMandatory.LineOptions.Line.LineStyle, true, out HandledByUser).Width.Value / 12700.0;
				else
					PhysicalLines = TShapeLine.GetEvents(Conflict, PropertySig.CompareSelect(InsideBehavior.SumFlushDelay, ExplicitRole), null, true, out HandledByUser).Width.Value / 12700.0;
			}

			if (KeepRule.ChangeColorsOnEachSeries || KeepRule.ChartType != TChartType.Pie) return RestoreFile(Conflict, QueryUrl, lwAssigned, PhysicalLines * EscapeChar, ExplicitRole, PhysicalPaths);
			return RestoreFile(Conflict, 0, lwAssigned, PhysicalLines * EscapeChar, ExplicitRole, PhysicalPaths);
		}

		/// <summary>
		/// The options are checked as CachedChunks, then Readable, then ViewBag, and the first with
		/// line options decides. The XLSX mode flag comes from the first non-null options.
		/// Automatic or incomplete lines use palette pens; explicit lines use OutlineParams.
		/// </summary>
		internal override TUIPen BoolBasic(TChartOptions RouteParam, ChartSeriesOptions ViewBag, ChartSeriesOptions Readable, ChartSeriesOptions CachedChunks, int Inventory, bool Notnull, int Statistics) //Depending on the lineover we will choose a pen for changing series color, or a black pen.
		{
			bool? EventRules = null;
			// Notnull picks a different style behavior and also turns off the style-default
			// fallback passed as !Notnull below.
			InsideBehavior DataRetrieved = Notnull ? InsideBehavior.Quality : InsideBehavior.BadOtp;

			if (CachedChunks != null)
			{
				if (EventRules == null) EventRules = CachedChunks.XlsxMode;
				if (CachedChunks.LineOptions != null)
				{

					if (HasMarshalInfo(CachedChunks, Notnull))
					{
						int NewColor = IsDims(CachedChunks, Inventory);
						return ChangeData(RouteParam, NewColor, Notnull, CachedChunks, Statistics, EventRules);
					}
					else
					{
						return OutlineParams(CachedChunks.LineOptions, DataRetrieved, !Notnull);
					}
				}
			}

			if (Readable != null)
			{
				if (EventRules == null) EventRules = Readable.XlsxMode;
				if (Readable.LineOptions == null)
				{
					// An XLSX-mode Readable with no line section draws no line when Notnull is
					// set.
					if (Readable.XlsxMode && Notnull)
					{
						return null;
					}
				}
				else
				{
					if (HasMarshalInfo(Readable, Notnull))
					{
						int NewColor = IsDims(Readable, Inventory);
						return ChangeData(RouteParam, NewColor, Notnull, Readable, Statistics, EventRules);
					}
					else
					{
						return OutlineParams(Readable.LineOptions, DataRetrieved, !Notnull);
					}
				}
			}

			if (ViewBag != null)
			{
				// ViewBag is consulted only when it is not in XLSX mode.
				if (!ViewBag.XlsxMode)
				{
					if (EventRules == null) EventRules = ViewBag.XlsxMode;
					if (ViewBag.LineOptions == null)
					{
						if (ViewBag.XlsxMode && Notnull)
						{
							return null;
						}
					}
					else
					{
						if (HasMarshalInfo(ViewBag, Notnull))
						{
							int NewColor = IsDims(ViewBag, Inventory);
							return ChangeData(RouteParam, NewColor, Notnull, ViewBag, Statistics, EventRules);
						}
						else
						{
							return OutlineParams(ViewBag.LineOptions, DataRetrieved, !Notnull);
						}
					}
				}
			}

			// Nothing decided, so the automatic pen for the series index Inventory is used.
			return ChangeData(RouteParam, Inventory, Notnull, null, Statistics, EventRules);
		}

		/// <summary>
		/// An explicit but incomplete line, for example with no fill, keeps index 0 instead of the
		/// series index, so it takes the first palette color.
		/// </summary>
		private int IsDims(ChartSeriesOptions Printer, int TypeProperty)
		{
			if (Printer.LineOptions != null && !Printer.LineOptions.AutomaticColors) return 0;
			return TypeProperty;
		}

		/// <summary>
		/// Never true when CamelCased is set. Otherwise true when the line is missing, automatic,
		/// or lacks a style or fill, which are the cases that need an automatic pen.
		/// </summary>
		private static bool HasMarshalInfo(ChartSeriesOptions EventEntryHTML, bool CamelCased)
		{
			return (!CamelCased && (EventEntryHTML.LineOptions == null || EventEntryHTML.LineOptions.AutomaticColors || EventEntryHTML.LineOptions.Line == null || EventEntryHTML.LineOptions.Line.LineStyle == null || EventEntryHTML.LineOptions.Line.LineStyle.Fill == null));
		}

		/// <summary>
		/// Frame options always go to OutlineParams with the style default allowed; with no
		/// options, a pen of the plain color at the scale width is built, or none when the color is
		/// empty.
		/// </summary>
		internal override TUIPen TryAction(TChartFrameOptions Schedules, TUIColor ChildNodes, InsideBehavior IsIndexer)
		{
			if (Schedules != null) return OutlineParams(Schedules.LineOptions, IsIndexer, true);
			if (ChildNodes == TUIColor.Empty) return null;
			return TUIPen.Create(ChildNodes, EscapeChar);
		}

		/// <summary>
		/// Axis line pen. With no options, or no axis line and Deactivated off, a black pen 0.25
		/// wide at the current scale is used.
		/// </summary>
		internal TUIPen ErrorInImport(TAxisLineOptions CssClass)
		{
			if (CssClass == null || (CssClass.MainAxis == null && !Deactivated)) return TUIPen.Create(Colors.Black, 0.25 * EscapeChar);
			return OutlineParams(CssClass.MainAxis, InsideBehavior.PrettyPrinter, true);
		}

		/// <summary>
		/// Major gridline pen, with the same fallback as ErrorInImport but using the CommitLimit
		/// behavior.
		/// </summary>
		internal TUIPen AsFailed(TAxisLineOptions OnErrorHook)
		{
			if (OnErrorHook == null || (OnErrorHook.MajorGridLines == null && !Deactivated)) return TUIPen.Create(Colors.Black, 0.25 * EscapeChar);
			return OutlineParams(OnErrorHook.MajorGridLines, InsideBehavior.CommitLimit, true);
		}

		/// <summary>
		/// Minor gridline pen, using the PackagesFile behavior whose color lightening is the
		/// softest.
		/// </summary>
		internal TUIPen GetGamma(TAxisLineOptions LinkedId)
		{
			if (LinkedId == null || (LinkedId.MinorGridLines == null && !Deactivated)) return TUIPen.Create(Colors.Black, 0.25 * EscapeChar);
			return OutlineParams(LinkedId.MinorGridLines, InsideBehavior.PackagesFile, true);
		}

		/// <summary>
		/// In XLSX mode the color comes from the chart style. Otherwise the palette index is
		/// shifted by 16 plus AThing and wrapped into 1..ColorPaletteCount. Example: 56 colors,
		/// index 45, AThing 0 gives (45 + 16) % 56 + 1 = 6, and white is the fallback.
		/// </summary>
		internal static TUIColor PEDump(ExcelFile ScopeVariables, int SitePrecedence, int AThing, bool RoomType, ChartStyle BusyToolTip, int TypeUnderTest)
		{
			if (RoomType) return PropertySig.AddTagSet(SitePrecedence, BusyToolTip, TypeUnderTest).ToColor(ScopeVariables);
			SitePrecedence = (SitePrecedence + 16 + AThing) % ScopeVariables.ColorPaletteCount + 1;
			return ScopeVariables.GetColorPalette(SitePrecedence, Colors.White);
		}

		/// <summary>
		/// Outside XLSX mode, indices past the palette size reuse the wrapped palette color over a
		/// white hatch that changes with each full palette span. Example: 56 colors and index 120
		/// gives 120 &gt;= 112, so DarkDownwardDiagonal with palette color (120 + 16) % 56 + 1 =
		/// 25. XLSX mode is always solid.
		/// </summary>
		internal static TUIBrush CreateNewType(ExcelFile Bundle, int LogEvent, bool LockStatement, ChartStyle WrappedMap, int FavoriteFlavor)
		{
			if (!LockStatement)
			{
				if (LogEvent >= Bundle.ColorPaletteCount * 5) return TUIHatchBrush.Create(TUIHatchStyle.SmallCheckerBoard, Colors.White, PEDump(Bundle, LogEvent, 0, LockStatement, WrappedMap, FavoriteFlavor));
				if (LogEvent >= Bundle.ColorPaletteCount * 4) return TUIHatchBrush.Create(TUIHatchStyle.DarkVertical, Colors.White, PEDump(Bundle, LogEvent, 0, LockStatement, WrappedMap, FavoriteFlavor));
				if (LogEvent >= Bundle.ColorPaletteCount * 3) return TUIHatchBrush.Create(TUIHatchStyle.DarkHorizontal, Colors.White, PEDump(Bundle, LogEvent, 0, LockStatement, WrappedMap, FavoriteFlavor));
				if (LogEvent >= Bundle.ColorPaletteCount * 2) return TUIHatchBrush.Create(TUIHatchStyle.DarkDownwardDiagonal, Colors.White, PEDump(Bundle, LogEvent, 0, LockStatement, WrappedMap, FavoriteFlavor));
				if (LogEvent >= Bundle.ColorPaletteCount) return TUIHatchBrush.Create(TUIHatchStyle.Percent50, Colors.White, PEDump(Bundle, LogEvent, 0, LockStatement, WrappedMap, FavoriteFlavor));
			}
			return TUISolidBrush.Create(PEDump(Bundle, LogEvent, 0, LockStatement, WrappedMap, FavoriteFlavor));
		}

		internal static TUIPen RestoreFile(ExcelFile SQLite, int InnerSelector, bool AdjustSubject, double Typeface, ChartStyle Amount, int Int32Property)
		{
			// Pens use a palette shift of 8 instead of the 0 that brushes use, so a series line
			// and its fill differ in color.
			TUIPen Result = TUIPen.Create(PEDump(SQLite, InnerSelector, 8, AdjustSubject, Amount, Int32Property), Typeface);
			Result.LineCap = TLineCap.Round;
			Result.LineJoin = TLineJoin.Round;
			return Result;
		}

		/// <summary>
		/// Cycles the marker shape with the index: 0 Diamond, 1 Square, and so on, so index 10
		/// gives Square. A remainder of 8, or any negative remainder, falls through to
		/// StandardDeviation.
		/// </summary>
		internal static TChartMarkerType HtmlEncode(int RefreshToken)
		{
			switch (RefreshToken % 9)
			{
				case 0: return TChartMarkerType.Diamond;
				case 1: return TChartMarkerType.Square;
				case 2: return TChartMarkerType.Triangle;
				case 3: return TChartMarkerType.X;
				case 4: return TChartMarkerType.Star;
				case 5: return TChartMarkerType.Circle;
				case 6: return TChartMarkerType.Plus;
				case 7: return TChartMarkerType.DowJones;
			}

			return TChartMarkerType.StandardDeviation;
		}

		/// <summary>
		/// False only for X, Star and Plus; every other marker type gives true.
		/// </summary>
		internal static bool VariablesColor(TChartMarkerType TotalBytesSent)
		{
			if (TotalBytesSent == TChartMarkerType.X || TotalBytesSent == TChartMarkerType.Star || TotalBytesSent == TChartMarkerType.Plus) return false;
			return true;
		}

		/// <summary>
		/// Picks a number format string. Myself is kept when set. Without a source-format flag, a
		/// null Myself falls back to CustomerName. The returned value stands when there is no
		/// source-format flag, when the default rule applies, or when the value is non-empty.
		/// </summary>
		internal static string ExplicitType(string Myself, string CustomerName, UserCast MainQueue, bool RollbackCalled)
		{
			string result = Myself;
			bool UseSourceFormat = MainQueue != null && (MainQueue.SentBytesTotal || MainQueue.MethodCalls);
			if (result == null && (MainQueue == null || !UseSourceFormat)) result = CustomerName;

			bool UseDefault = MainQueue != null && !MainQueue.CallvirtSetter && RollbackCalled;

			if ((MainQueue == null || !UseSourceFormat) || UseDefault || !string.IsNullOrEmpty(result)) return result;
			// Only a null or empty format with a source-format flag reaches this switch. Months
			// and years get fixed patterns, and other units get the regional date string.
			switch (MainQueue.DrainSessions)
			{
				case TDateUnits.Months:
					return "mmm-yy";
				case TDateUnits.Years:
					return "yyyy";
			}

			return TFlxNumberFormat.RegionalDateString;
		}
	}
}
