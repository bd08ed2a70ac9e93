/*
 * Lays out and draws a chart legend. The entries are one per data point of the first series when
 * SupportedFlags.FindStore is set, and otherwise one per series whose legend entry is not deleted.
 * AsStream (or AddAfter when Goodbye is set) runs ReturnWorkItem, which builds the entry list in
 * ViewRenderers and measures each entry into VarCallsites. It then places the legend rectangle
 * DarkGray from the legend's placement and picks the column count LBrace. AddAfter draws the
 * frame, then VisitPredicate wraps each entry's text into a row-major grid of cells and draws a
 * symbol and text per cell. The drawing steps read the fields left by the layout pass, so layout
 * must run before drawing.
 */
#pragma warning disable CS1591

using System;
using System.Globalization;
using FlexCel.Core;
using JsonException = FlexCel.Core.JsonException;

namespace FlexCel.Render
{
	internal class FileFormat : GenDelegate
	{
		/// <summary>
		/// Default sample length, in Hashcode units, returned by CompileScript; it later sets the
		/// drawn line length in DoAsGetAsync and the width of the symbol column.
		/// </summary>
		public const double CommonDocPaths = 19.2;
		/// <summary>
		/// Longer sample length that CompileScript returns when any entry's pen is dashed.
		/// </summary>
		private const double WasDragged = 25.2;
		/// <summary>
		/// Multiplier on the width of the measured "a" that gives the symbol column width when no
		/// entry draws a line sample.
		/// </summary>
		private const double BtnDown = 2.5;
		/// <summary>
		/// Legend read from the chart in the constructor; when it is null, every layout and drawing
		/// method exits early or produces an empty rectangle.
		/// </summary>
		private readonly TChartLegend DefaultPort;
		private readonly ChartSeries[] UseProperties;
		/// <summary>
		/// Bubble series, indexed in step with UseProperties by BlackBranchVal.Allocations; read
		/// only to scale bubble markers.
		/// </summary>
		private readonly ChartBubbleSeries[] WhitespaceName;
		/// <summary>
		/// Entry list rebuilt by InvokeMember on each layout pass; each item carries its text, its
		/// series and point (ContentLoaded) and its measured size.
		/// </summary>
		private MyBinding ViewRenderers;
		/// <summary>
		/// Legend rectangle produced by layout; VisitAccessor exposes it and all drawing is
		/// positioned and clipped inside it.
		/// </summary>
		private TUIRectangle DarkGray;
		/// <summary>
		/// True when at least one visible non-bubble line-type series has a pen, so symbols need
		/// room for a line sample.
		/// </summary>
		public bool AuthorityType;
		/// <summary>
		/// Number of legend columns, set to the entry count by TryReadName and narrowed by
		/// IA64Module.
		/// </summary>
		private int LBrace;
		/// <summary>
		/// Measured size of the single character "a", used as the unit for symbol size and symbol
		/// column width.
		/// </summary>
		private TUISize IpNone;
		/// <summary>
		/// When set, a legend allowed to overlap the chart gets an empty rectangle in AsStream, and
		/// AddAfter repeats the layout before drawing.
		/// </summary>
		private readonly bool Goodbye;
		[Borrower]
		private readonly ErrorNode SupportedFlags;

		internal FileFormat(ParentType ScrollOffset, ExcelFile CodeString, IFlxGraphics SenderFactory, ExcelChart BirthDay, TUIRectangle GenderEnum,
			TUIRectangle EnergyOffset, ChartSeries[] PendingInvite, ChartBubbleSeries[] ProxyUrl, UnknownType Answers, double DatabaseReset,
			TChartOptions[] RequestedUrl, bool DBUserName, bool IsHideBySig, bool IntoKeyword, ErrorNode Asserts)
			: base(ScrollOffset, CodeString, SenderFactory, BirthDay, GenderEnum, EnergyOffset, GenderEnum, Answers, DatabaseReset, RequestedUrl, IsHideBySig, IntoKeyword)
		{
			DefaultPort = DownFilename.GetChartLegend();
			UseProperties = PendingInvite;
			WhitespaceName = ProxyUrl;
			Goodbye = DBUserName;
			SupportedFlags = Asserts;
		}

		internal TUIRectangle VisitAccessor()
		{
			return DarkGray;
		}

		/// <summary>
		/// Layout entry point. An absent legend, or an overlapping one with Goodbye set, gets a
		/// zero rectangle, and ReturnWorkItem is skipped so ViewRenderers is not rebuilt.
		/// </summary>
		internal void AsStream(double IsInDesignTime)
		{
			if (DefaultPort == null)
			{
				DarkGray = new TUIRectangle(0, 0, 0, 0);
				return;
			}
			if (Goodbye && DefaultPort.CanOverlapWithChart)
			{
				DarkGray = new TUIRectangle(0, 0, 0, 0);
				return;
			}

			ReturnWorkItem(IsInDesignTime, DefaultPort.Placement);
		}

		/// <summary>
		/// Gives the configured placement, with NotDocked when there is no legend.
		/// </summary>
		internal TChartLegendPos WithFlags()
		{
			if (DefaultPort == null) return TChartLegendPos.NotDocked;
			if (DefaultPort.Placement != TChartLegendPos.NotDocked) return DefaultPort.Placement;
			return TChartLegendPos.NotDocked;
		}

		/// <summary>
		/// The steps run in a set order: AsSucceeded must set AuthorityType before TryReadName
		/// sizes the entries. CompileScript needs ViewRenderers from InvokeMember. IA64Module runs
		/// last because it divides DarkGray's final width into columns.
		/// </summary>
		private void ReturnWorkItem(double CompileUnits, TChartLegendPos ErrorText)
		{
			if (DefaultPort == null)
			{
				DarkGray = new TUIRectangle(0, 0, 0, 0);
				return;
			}

			AsSucceeded(AuthInfo);
			ViewRenderers = InvokeMember();

			double SetDefinitionClientInfo = CompileScript();
			TryReadName(SetDefinitionClientInfo);
			// Left, Right, Corner and NotDocked stack entries vertically through GetVersions; Top
			// and Bottom lay them out horizontally through PeekByte.
			switch (ErrorText)
			{
				case TChartLegendPos.Left:
					GetVersions(DefaultPort.Placement, CompileUnits);
					break;

				case TChartLegendPos.Corner:
					GetVersions(DefaultPort.Placement, CompileUnits);
					break;

				case TChartLegendPos.Top:
					PeekByte(true, CompileUnits);
					break;

				case TChartLegendPos.Right:
					GetVersions(DefaultPort.Placement, CompileUnits);
					break;

				case TChartLegendPos.Bottom:
					PeekByte(false, CompileUnits);
					break;

				default:
				case TChartLegendPos.NotDocked:
					// The docked size computed here is only provisional; its top-left corner
					// becomes the offset for the manual position below. GetVersions leaves
					// DarkGray unchanged when the placement is not Left, Right or Corner.
					GetVersions(DefaultPort.Placement, CompileUnits);

					TPointF ShiftX = new TPointF(DarkGray.Left, DarkGray.Top);
					// A zero-based position is resolved against BadSignature; otherwise the legacy
					// Position is resolved against RegisterSingle.
					if (DefaultPort.PositionZeroBased != null)
						DarkGray = DefaultPort.PositionZeroBased.Value.CalcRect(ShiftX, BadSignature);
					else
						DarkGray = DefaultPort.Position.CalcRect(ShiftX, RegisterSingle);
					break;
			}

			// Column count is chosen only after DarkGray has its final width.
			IA64Module();
		}

		/// <summary>
		/// Sizes a vertical legend for the Left, Right and Corner placements. SignReturnTo is space
		/// reserved above, such as for a title.
		/// </summary>
		private void GetVersions(TChartLegendPos SkillEvents, double SignReturnTo)
		{
			ConvertString(out double ChanceChecked, out double MaxEntryHeight);

			// With no measurable entries the legend takes no area, sitting empty at its own edge.
			if (ChanceChecked == 0)
			{
				DarkGray = new TUIRectangle(SkillEvents == TChartLegendPos.Left ? BadSignature.Left : BadSignature.Right, BadSignature.Top, 0, 0);
				return;
			}

			double HDDesignObject;
			// The width is capped at a third of the area, and the height then comes from wrapping
			// each entry to that width. Otherwise the height is entry count times (tallest entry +
			// PaddingFactor): 4 entries of height 10 with padding 2 give 48.
			if (ChanceChecked > BadSignature.Width / 3)
			{
				ChanceChecked = BadSignature.Width / 3;
				HDDesignObject = GetSetting1(ChanceChecked);
			}
			else
			{
				HDDesignObject = (Math.Ceiling(ViewRenderers.Count * 1.0) * (MaxEntryHeight + NextItems.PaddingFactor));
			}

			// The height is clamped so the legend fits between the two margins below the reserved
			// top space.
			if (HDDesignObject > BadSignature.Height - NextItems.EventEntryHTML * 2 - SignReturnTo)
				HDDesignObject = BadSignature.Height - NextItems.EventEntryHTML * 2 - SignReturnTo;

			double C = ChanceChecked;

			switch (SkillEvents)
			{
				case TChartLegendPos.Left:
					// The legend is centered vertically in the space below SignReturnTo. With Top
					// 0, offset 20, Bottom 200 and height 48, its top is (0+20+200-48)/2 = 86.
					DarkGray = new TUIRectangle(BadSignature.Left + NextItems.EventEntryHTML, (BadSignature.Top + SignReturnTo + BadSignature.Bottom - HDDesignObject) / 2, C + NextItems.ScheduledItems, HDDesignObject);
					break;

				case TChartLegendPos.Right:
					DarkGray = new TUIRectangle(BadSignature.Right - C - NextItems.EventEntryHTML - NextItems.ScheduledItems, (BadSignature.Top + SignReturnTo + BadSignature.Bottom - HDDesignObject) / 2, C + NextItems.ScheduledItems, HDDesignObject);
					break;

				// The Corner legend hangs from the top right; when it is taller than a third of
				// the area it is pushed one more margin down.
				case TChartLegendPos.Corner:
					double ExtraCanAddOn = 0;
					if (HDDesignObject > BadSignature.Height / 3)
						ExtraCanAddOn += NextItems.EventEntryHTML;

					DarkGray = new TUIRectangle(BadSignature.Right - C - NextItems.EventEntryHTML - NextItems.ScheduledItems, BadSignature.Top + NextItems.EventEntryHTML + SignReturnTo + ExtraCanAddOn, C + NextItems.ScheduledItems, HDDesignObject);
					break;
			}
		}

		/// <summary>
		/// Total height of all entries when each text is wrapped to OptionValues, plus
		/// PaddingFactor per entry. Entries with null text add nothing.
		/// </summary>
		private double GetSetting1(double OptionValues)
		{
			TUIFont P = HeaderNameFor();

			double Total = 0;
			for (int I = 0; I < ViewRenderers.Count; I++)
			{
				if (ViewRenderers[I].DELETE == null) continue;

				CallStackItem LineOffset = new CallStackItem();
				AXmlText Width = new AXmlText();
				TUISize Height;
				double JoinColumns = OptionValues;
				LayoutRenderer.AnyNumber(LinkTo, CurrentTarget, Hashcode, new TTextAndUnicodeInfo(new TRichString(ViewRenderers[I].DELETE), TFlxReadingOrder.Context), P, JoinColumns, LineOffset, out Height, false, Width, null);

				Total += Height.Height + NextItems.PaddingFactor;
			}

			return Total;
		}

		/// <summary>
		/// Widest and tallest measured entry size. Both are 0 for an empty list, and it needs
		/// TryReadName to have filled VarCallsites.
		/// </summary>
		private void ConvertString(out double Encodings, out double DeviceId)
		{
			Encodings = 0;
			DeviceId = 0;
			for (int I = 0; I < ViewRenderers.Count; I++)
			{
				double MergeBranch = ViewRenderers[I].VarCallsites.Width;
				if (MergeBranch > Encodings) Encodings = MergeBranch;
				double FileMode = ViewRenderers[I].VarCallsites.Height;
				if (FileMode > DeviceId) DeviceId = FileMode;
			}
		}

		/// <summary>
		/// Sizes a horizontal legend for Top (FieldDirection true) or Bottom. It tries a single row
		/// first and falls back to a grid sized by GetCartById.
		/// </summary>
		private void PeekByte(bool FieldDirection, double CustomProperty)
		{
			if (!MinusTest(out double DefaultLabelColor, out double PowerCoupling))
			{
				GetCartById(out DefaultLabelColor, out PowerCoupling);
			}

			// Top sits below the reserved space plus one margin; Bottom sits one margin plus
			// padding above the area's bottom edge.
			double B = (FieldDirection) ? BadSignature.Top + CustomProperty + NextItems.EventEntryHTML : BadSignature.Bottom - PowerCoupling - NextItems.PaddingFactor - NextItems.EventEntryHTML;
			// The legend is centered horizontally and widened by ScheduledItems on each side.
			DarkGray = new TUIRectangle((BadSignature.Left + BadSignature.Right - DefaultLabelColor) / 2 - NextItems.ScheduledItems, B, DefaultLabelColor + 2 * NextItems.ScheduledItems,
				PowerCoupling + NextItems.PaddingFactor);
		}

		/// <summary>
		/// Checks whether all entries fit in one row 91% of the area wide, returning the row width
		/// and tallest height. The loop runs one step past the end so that I == Count closes the
		/// row. With area 300 (limit 273) and widths 100, 100, 100, the third entry overflows
		/// (200+100 &gt; 273), and it returns false.
		/// </summary>
		private bool MinusTest(out double MemberProvider, out double Trashcan)
		{
			MemberProvider = 0;
			double TempBuffer = 0, ConvertFramework = 0;
			Trashcan = 0;

			for (int I = 0; I <= ViewRenderers.Count; I++)
			{
				double FavoritesIds = 0;

				if (I < ViewRenderers.Count)
				{
					if (ViewRenderers[I].VarCallsites.Height > ConvertFramework) ConvertFramework = ViewRenderers[I].VarCallsites.Height;
					FavoritesIds = ViewRenderers[I].VarCallsites.Width;
				}

				if (TempBuffer + FavoritesIds > BadSignature.Width * 0.91 || I == ViewRenderers.Count)
				{
					if (TempBuffer > MemberProvider)
						MemberProvider = Math.Min(TempBuffer, BadSignature.Width * 0.91);

					Trashcan += ConvertFramework;
					return I == ViewRenderers.Count;
				}

				TempBuffer += FavoritesIds;
			}

			return true;
		}

		/// <summary>
		/// Grid fallback with equal cells of the widest and tallest entry. With area 300 and widest
		/// 100, floor(273/100) gives 2 per row. Three entries then need ceil(3/2) = 2 rows.
		/// </summary>
		private void GetCartById(out double Signum, out double CuisinesGerman)
		{
			ConvertString(out double ChanceChecked, out double NamedConstraint);

			if (ChanceChecked == 0)
			{
				Signum = 0;
				CuisinesGerman = 0;
				return;
			}

			double TempBuffer = (int)Math.Floor(BadSignature.Width * 0.91 / ChanceChecked);
			// At least one entry per row, even when a single entry is wider than the limit.
			if (TempBuffer < 1) TempBuffer = 1;

			Signum = TempBuffer * ChanceChecked;
			CuisinesGerman = Math.Ceiling(ViewRenderers.Count / TempBuffer) * NamedConstraint;
		}

		/// <summary>
		/// Tells whether a legend entry is hidden. LoginCommand selects the point's legend options,
		/// with -1 passed by callers for the series as a whole. Out-of-range series indexes, and
		/// series without data, count as hidden.
		/// </summary>
		private bool AddToNamespace(int DefaultRadius2, int LoginCommand)
		{
			if (DefaultRadius2 < 0 || DefaultRadius2 >= UseProperties.Length || UseProperties[DefaultRadius2].DataValues == null) return true;
			return UseProperties[DefaultRadius2].LegendOptions[LoginCommand] != null && UseProperties[DefaultRadius2].LegendOptions[LoginCommand].EntryDeleted;
		}

		/// <summary>
		/// True for chart types whose legend symbol is drawn as a line and/or marker: line,
		/// scatter, bubble, and radar in fill or marker style. Other types get a filled box from
		/// ResolveCore.
		/// </summary>
		public static bool CompileStub(TChartOptions MD5Checksum)
		{
			TChartType T = MD5Checksum.ChartType;

			if (T == TChartType.Radar)
			{
				TRadarChartOptions Co = (TRadarChartOptions)MD5Checksum;
				return Co.RadarStyle == TChartRadarStyle.Fill || Co.RadarStyle == TChartRadarStyle.Marker;
			}

			return T == TChartType.Line || T == TChartType.Scatter || T == TChartType.Bubble;
		}

		/// <summary>
		/// Only checks whether a series pen exists; the pen is disposed at once.
		/// </summary>
		private bool TestMaxBson(TChartOptions TheCookie, BlackBranchVal MinimumValue)
		{
			using (TUIPen Io = TestBlobSAS(MinimumValue, TheCookie, false))
			{
				return Io != null;
			}
		}

		/// <summary>
		/// In per-point mode only the first chart options and series 0 decide the flag. Otherwise
		/// any qualifying series sets it, and the flag is never cleared inside the loop.
		/// </summary>
		public void AsSucceeded(TChartOptions[] Deletions)
		{
			AuthorityType = false;

			if (SupportedFlags.FindStore)
			{
				if (CompileStub(Deletions[0]) && !AddToNamespace(0, -1) && Deletions[0].ChartType != TChartType.Bubble && TestMaxBson(Deletions[0], new BlackBranchVal(0, -1)))
				{
					AuthorityType = true;
				}
			}
			else
			{
				for (int Line = 0; Line < UseProperties.Length; Line++)
				{
					int Color = UseProperties[Line].ChartOptionsIndex;

					if (CompileStub(Deletions[Color]) && !AddToNamespace(Line, -1) && Deletions[Color].ChartType != TChartType.Bubble && TestMaxBson(Deletions[Color], new BlackBranchVal(Line, -1)))
					{
						AuthorityType = true;
					}
				}
			}

		}

		/// <summary>
		/// Builds the entry list. In per-point mode each visible point of series 0 becomes an
		/// entry. Otherwise each visible series does, in series order.
		/// </summary>
		private MyBinding InvokeMember()
		{
			MyBinding AutoSize;

			if (SupportedFlags.FindStore)
			{
				AutoSize = new MyBinding();

				if (UseProperties.Length > 0 && UseProperties[0].DataValues != null)
				{
					for (int Line = 0; Line < UseProperties[0].DataValues.Length; Line++)
					{
						if (!AddToNamespace(0, Line))
						{
							// Without categories a point is labeled by its 1-based number, so
							// point 0 shows "1".
							if (UseProperties[0].CategoriesValues == null)
							{
								AutoSize.Add(new PInvoke((Line + 1).ToString(CultureInfo.CurrentCulture), 0, Line));
							}
							else if (Line < UseProperties[0].CategoriesValues.Length)
							{

								object O = UseProperties[0].CategoriesValues[Line];
								string Y = UseProperties[0].CategoriesFormats != null ? UseProperties[0].CategoriesFormats[Line] : null;
								TUIColor UF = TUIColor.Empty;

								// The category value goes through its cell number format, with
								// HideZeroValues taken from HandlerType when present.
								string R = (string)TFlxNumberFormat.AliasedType(O, Y, ref UF, HandlerType, HandlerType != null && HandlerType.HideZeroValues, "#######");

								AutoSize.Add(new PInvoke(R, 0, Line));
							}
						}
					}
				}

				return AutoSize;
			}

			AutoSize = new MyBinding();

			for (int T = 0; T < UseProperties.Length; T++)
			{
				int S = T;
				if (!AddToNamespace(S, -1))
				{
					AutoSize.Add(new PInvoke(TypeResult(UseProperties[S].TitleValue, UseProperties[S].SeriesNumber), T, -1));
				}
			}

			return AutoSize;
		}

		/// <summary>
		/// A series without a title is named with the localized series text and its 1-based number,
		/// so SeriesNumber 2 gives the number 3.
		/// </summary>
		internal static string TypeResult(object WriteWindow, int PositionMode)
		{
			if (WriteWindow == null) return (FlxMessages.GetString(FlxMessage.TxtSeries) + (PositionMode + 1).ToString(CultureInfo.CurrentCulture));
			return JsonException.IdentityTest1(WriteWindow);
		}

		/// <summary>
		/// Measures each entry as its widest text line plus the symbol column, and sums its line
		/// heights for the height. Example with "a" width 6, Hashcode 1, sample 19.2: the symbol
		/// column is 6+(19.2+2)*1 = 27.2 with line samples, or 6*2.5 = 15 without.
		/// </summary>
		private void TryReadName(double Descendents)
		{
			LBrace = ViewRenderers.Count;
			TUIFont HideCount = HeaderNameFor();
			IpNone = EmptyBlob(HideCount);

			double tick_spacing;
			if (AuthorityType) tick_spacing = IpNone.Width + (Descendents + 2) * Hashcode;
			else tick_spacing = IpNone.Width * FileFormat.BtnDown;

			for (int I = 0; I < ViewRenderers.Count; I++)
			{
				// Lines split on '\n' are measured separately, so a two-line entry is as wide as
				// its longer line and as tall as both together.
				string[] logFilePaths = ViewRenderers[I].DELETE.Split('\n');
				double Max = 0;
				double J = 0;
				foreach (string logFilePath in logFilePaths)
				{
					TTextAndUnicodeInfo TrimValue = new TTextAndUnicodeInfo(logFilePath, TFlxReadingOrder.Context);
					TUISize CanReadByCheck = LinkTo.MeasureStringEmptyHasHeight(TrimValue, HideCount, null);
					if (CanReadByCheck.Width > Max) Max = CanReadByCheck.Width;
					J += CanReadByCheck.Height;
				}
				ViewRenderers[I].VarCallsites = new TUISize(Max + tick_spacing, J);
			}
		}

		/// <summary>
		/// The size of "a" in the legend font sets the symbol box size in drawing.
		/// </summary>
		public TUISize EmptyBlob(TUIFont Layout)
		{
			TTextAndUnicodeInfo KeepComments = new TTextAndUnicodeInfo("a", TFlxReadingOrder.LeftToRight);
			return LinkTo.MeasureString(KeepComments, Layout, null);
		}

		/// <summary>
		/// Picks the column count. Each entry limits it to floor(legend width / entry width), at
		/// least 1, and the smallest limit wins. Example: width 200 and ScheduledItems 4 give 194
		/// of room; three entries of 80 overflow it and each limits to 2, so LBrace is 2.
		/// </summary>
		private void IA64Module()
		{
			LBrace = ViewRenderers.Count;
			double CaptionText = 0;
			double NextTerm = DarkGray.Width - 2 * NextItems.ScheduledItems + 2;
			for (int I = 0; I < ViewRenderers.Count; I++)
			{
				TUISize CreateObject = ViewRenderers[I].VarCallsites;
				if (CreateObject.Width > 0)
				{
					if (CaptionText < NextTerm) CaptionText += CreateObject.Width;
					int Sides = (int)(DarkGray.Width / CreateObject.Width);
					if (Sides < 1) Sides = 1;
					if (Sides < LBrace) LBrace = Sides;
				}

				// Once only one column remains and the widths already overflow, later entries
				// cannot change the result.
				if (LBrace <= 1 && CaptionText > NextTerm) break;
			}

			// If the entries fit side by side they all go in one row, undoing the narrowing.
			if (CaptionText <= NextTerm) LBrace = ViewRenderers.Count;
		}

		/// <summary>
		/// Drawing entry point. With Goodbye set, layout is repeated here; otherwise it relies on
		/// AsStream having already filled ViewRenderers and DarkGray.
		/// </summary>
		internal void AddAfter(double IsPrivate)
		{
			if (DefaultPort == null) return;

			if (Goodbye)
			{
				// Non-relative manual coordinates without any auto size mode force the NotDocked
				// layout so the manual position is applied.
				if ((DefaultPort.Position.XMode != FlxLegendPositionMode.Relative || DefaultPort.Position.YMode != FlxLegendPositionMode.Relative) && !GetTable())
					ReturnWorkItem(IsPrivate, TChartLegendPos.NotDocked);
				else ReturnWorkItem(IsPrivate, WithFlags());
			}

			AddFermionTerm();

			if (ViewRenderers.Count <= 0) return;

			VisitPredicate(CompileScript());
		}

		/// <summary>
		/// Sample line length in Hashcode units, taking the longer value as soon as any entry's pen
		/// has a dash style.
		/// </summary>
		private double CompileScript()
		{
			if (ViewRenderers == null) return FileFormat.CommonDocPaths;

			for (int A = 0; A < ViewRenderers.Count; A++)
			{
				BlackBranchVal CurF = ViewRenderers[A].ContentLoaded;

				int Prefix = CurF.Allocations; int PutVar = UseProperties[Prefix].ChartOptionsIndex;
				using (TUIPen Wm = TestBlobSAS(CurF, AuthInfo[PutVar], false))
				{
					if (Wm != null && Wm.DashStyle != TDashStyle.None) return FileFormat.WasDragged; //It needs some padding.
				}
			}

			return FileFormat.CommonDocPaths;
		}

		/// <summary>
		/// True when a zero-based position exists and either its width or its height mode is Auto.
		/// </summary>
		private bool GetTable()
		{
			if (DefaultPort.PositionZeroBased == null) return false;

			if (DefaultPort.PositionZeroBased.Value.HeightMode != TChartLayoutMode.Auto) return DefaultPort.PositionZeroBased.Value.WidthMode == TChartLayoutMode.Auto;
			return true;
		}

		/// <summary>
		/// Fills and frames DarkGray. Black and white are the defaults passed in for the frame line
		/// and fill.
		/// </summary>
		internal void AddFermionTerm()
		{
			using (TUIPen Frame = Development.GetTimeout(DefaultPort.Frame, Colors.Black, TChartStyleEntry.Parmcount))
			{
				using (TUIBrush Pd = Development.PopulateForm(LinkTo, HandlerType, DarkGray, DefaultPort.Frame, Colors.White, TChartStyleEntry.Parmcount))
				{
					LinkTo.DrawAndFillRectangle(Frame, Pd, DarkGray.X, DarkGray.Y, DarkGray.Width, DarkGray.Height);
				}
			}
		}

		/// <summary>
		/// Draws the entries row by row into the grid set by LBrace. Text that cannot fit is shrunk
		/// once to 70%; rows that still overflow are dropped, and what is left is clipped.
		/// </summary>
		internal void VisitPredicate(double StartPoint)
		{
			if (ViewRenderers == null) return;
			if (LBrace < 1 || ViewRenderers.Count <= 0) return;

			TUIFont PopulateVariables = HeaderNameFor();
			TUITextDecoration FileSet = Test1x1();
			TFillStyle DoCall = null;
			if (DefaultPort.TextOptions != null && DefaultPort.TextOptions.TextColor != null && DefaultPort.TextOptions.TextColor.Fill != null)
				DoCall = DefaultPort.TextOptions.TextColor.Fill.GetFill(HandlerType);

			// Each column gets an equal share of the width. Five entries in 2 columns give
			// (5-1)/2+1 = 3 rows.
			double DidAppliesTo = DarkGray.Width / LBrace;
			int Prefix = (ViewRenderers.Count - 1) / LBrace + 1; // Rows;
			double CanVerifySelection = AuthorityType ? IpNone.Width + (StartPoint + 2) * Hashcode : IpNone.Width * FileFormat.BtnDown;

			// Nothing is drawn when a column cannot hold even the symbol.
			if (DidAppliesTo <= CanVerifySelection) return;

			double[] CheckSelection = new double[Prefix];
			double[,] HasSeveralMatches = new double[Prefix, LBrace];
			CallStackItem[,] TestRun = new CallStackItem[Prefix, LBrace];
			double[,] ExpandingSelection = new double[Prefix, LBrace];

			IsCorEval(CurrentTarget, PopulateVariables, DidAppliesTo, CanVerifySelection, CheckSelection, HasSeveralMatches, TestRun, ExpandingSelection);

			double NoMatches = 0;

			for (int A = 0; A < CheckSelection.Length; A++)
				NoMatches += CheckSelection[A];

			if (NoMatches <= 0) return;

			// Every row, cell and line height is scaled by 0.7. The row count is cut at the first
			// row after row 0 that would overflow, so at least one row survives.
			if (NoMatches > DarkGray.Height)
			{
				NoMatches = 0;

				for (int A = 0; A < CheckSelection.Length; A++)
				{
					CheckSelection[A] *= 0.7;

					for (int CheckIndex = 0; CheckIndex < LBrace; CheckIndex++)
					{
						HasSeveralMatches[A, CheckIndex] *= 0.7;
						if (TestRun[A, CheckIndex] != null)
							for (int Sh = 0; Sh < TestRun[A, CheckIndex].Count; Sh++)
								TestRun[A, CheckIndex][Sh].SliceOffset *= 0.7;
					}

					if (NoMatches + CheckSelection[A] > DarkGray.Height && A > 0)
					{
						Prefix = A;
						break;
					}

					NoMatches += CheckSelection[A];
				}

				if (NoMatches <= 0 || Prefix <= 0) return;
			}

			// Still overflowing here means a single row is taller than the legend, so each text
			// line is clipped to DarkGray and the row starts half a line up.
			bool NewItem = NoMatches > DarkGray.Height;

			if (NewItem)
			{
				double DefinitionPrivate = TestRun[0, 0].Count == 0 ? 0 : (TestRun[0, 0][0].SliceOffset / 2);
				NoMatches = DarkGray.Height - DefinitionPrivate;
			}

			double Options = (DarkGray.Height - NoMatches) / Prefix; //Row space

			double Extra = WriteBlock();
			int IsMatched = -1;
			// Half the leftover spacing goes above the first row, but never less than the first
			// cell's value from CheckFindArgs. Example: height 100, rows totaling 70, 3 rows → 10
			// per row and the first row at 5.
			double Assignments = Options / 2;
			if (Assignments < ExpandingSelection[0, 0]) Assignments = ExpandingSelection[0, 0];
			for (int CellType = 0; CellType < Prefix; CellType++)
			{
				double Tag = Extra;
				for (int Line = 0; Line < LBrace; Line++)
				{
					IsMatched++;
					// The last row may be partly filled; drawing stops at the last entry.
					if (IsMatched >= ViewRenderers.Count) return;

					CallStackItem R = TestRun[CellType, Line];
					// The symbol is centered on the cell's first text line. An empty cell borrows
					// the offset of the first non-empty cell in its row.
					double FollowerPing = (R == null || R.Count == 0) ? PrependIndexed(TestRun, CellType) : ((R[0].SliceOffset - IpNone.Width) / 2);
					WithView(DarkGray.X + IpNone.Width / 2 + Tag, DarkGray.Y + Assignments + FollowerPing, IpNone.Width, ViewRenderers[IsMatched].ContentLoaded, StartPoint);
					if (R != null)
					{
						double ReferenceMapping = ViewRenderers[IsMatched].VarCallsites.Width + Extra;

						TLegendEntryOptions EntryAttributeNCName = UseProperties[ViewRenderers[IsMatched].ContentLoaded.Allocations].LegendOptions[ViewRenderers[IsMatched].ContentLoaded.Lengths];
						using (TUIBrush HFont = MatchesRequest(DoCall, EntryAttributeNCName))
						{
							TUIFont SBrush = RunAsync(PopulateVariables, EntryAttributeNCName);
							TUITextDecoration QRef = CreateValue(FileSet, EntryAttributeNCName);

							double EffectiveWidth = 0;
							for (int Revision = 0; Revision < R.Count; Revision++)
							{
								EffectiveWidth += R[Revision].SliceOffset;
								// Once the accumulated line height passes the row height, the line
								// is clipped to this cell and the remaining lines are skipped.
								if (EffectiveWidth > CheckSelection[CellType] || NewItem)
								{
									LinkTo.SaveState();
									if (EffectiveWidth > CheckSelection[CellType]) LinkTo.SetClipIntersect(new TUIRectangle(DarkGray.X + Tag, DarkGray.Y + Assignments, ReferenceMapping, CheckSelection[CellType]));
									else LinkTo.SetClipIntersect(DarkGray);
								}

								double WWModel = DarkGray.X + CanVerifySelection + Tag;
								if (AuthorityType) WWModel += 1 * Hashcode;
								// The text y position is the bottom of the accumulated lines,
								// raised by half a Hashcode.
								double WWView = DarkGray.Y + Assignments + EffectiveWidth - 0.5 * Hashcode;

								TTextAndUnicodeInfo StyleChange = R[Revision].CurrentLayout;
								TUIColor GotStore = Colors.Black;
								// Text takes the brush color only when it is solid; other fills
								// draw black text.
								if (HFont is TUISolidBrush I) GotStore = I.Color;

								StyleChange = InsertPosition.ChangeDatabase(StyleChange, RandomSlug, HandlerType, SBrush, QRef, GotStore, Hashcode);

								InsertPosition.DeferPaging(HandlerType, LinkTo, CurrentTarget, Hashcode, SBrush, QRef, GotStore, WWModel, R[Revision].Mottos, WWView, 0, StyleChange, 0, ExpandingSelection[CellType, Line], R[Revision].StartOffset, 1);

								if (EffectiveWidth > CheckSelection[CellType])
								{
									LinkTo.RestoreState();
									break;
								}
								else if (NewItem)
								{
									LinkTo.RestoreState();
								}
							}
						}

						Tag += ReferenceMapping;
					}

					// In grid mode the next cell starts at the next column boundary. In single-row
					// mode Tag instead advances by entry width plus the WriteBlock gap.
					if (LBrace != ViewRenderers.Count)
					{
						Tag = DidAppliesTo * (Line + 1);
					}
				}
				Assignments += CheckSelection[CellType] + Options;
			}
		}

		/// <summary>
		/// Offset that centers a symbol on the first line of the first non-empty cell in row
		/// AutoSort, or 0 for a row with no lines.
		/// </summary>
		private double PrependIndexed(CallStackItem[,] AutoPostBack, int AutoSort)
		{
			for (int DefaultPublicKeyForKey = 0; DefaultPublicKeyForKey < AutoPostBack.GetLength(1); DefaultPublicKeyForKey++)
			{
				CallStackItem D = AutoPostBack[AutoSort, DefaultPublicKeyForKey];
				if (D != null && D.Count > 0)
				{
					return (D[0].SliceOffset - IpNone.Width) / 2;
				}
			}

			return 0;
		}

		/// <summary>
		/// Even gap between entries when all sit in one row, never negative. Example: width 200,
		/// ScheduledItems 4 and entries totaling 150 give (200-4-150)/4 = 11.5.
		/// </summary>
		private double WriteBlock()
		{
			if (LBrace != ViewRenderers.Count || ViewRenderers.Count <= 1) return 0;

			double PrimaryWidthField = 0;
			for (int A = 0; A < ViewRenderers.Count; A++)
				PrimaryWidthField += ViewRenderers[A].VarCallsites.Width;

			return Math.Max(0, (DarkGray.Width - NextItems.ScheduledItems - PrimaryWidthField) / (ViewRenderers.Count + 1));
		}

		/// <summary>
		/// Wraps each entry's text and fills the per-row arrays in row-major order. Q is the column
		/// and JAccharsArray the row, and each row's height is its tallest cell.
		/// </summary>
		private void IsCorEval(UnknownType ConfigManager, TUIFont Diagnostics, double CurrentPC, double WithTheSubject, double[] CaseSensitive, double[,] CurrentProcess, CallStackItem[,] Charset, double[,] RequestBody)
		{
			int Q = 0, JAccharsArray = 0;

			for (int A = 0; A < ViewRenderers.Count; A++)
			{
				string PromptValidation = ViewRenderers[A].DELETE;

				if (PromptValidation == null) PromptValidation = "";

				CallStackItem NewComment = new CallStackItem();
				AXmlText TrimValue = new AXmlText();
				TUISize CanReadByCheck;

				// Single-row legends with more than one entry wrap at the entry's own measured
				// width; grids wrap at the column width minus the symbol column.
				double PropertyField = (ViewRenderers.Count == LBrace && LBrace > 1 ? ViewRenderers[A].VarCallsites.Width : CurrentPC - WithTheSubject);
				LayoutRenderer.AnyNumber(LinkTo, ConfigManager, Hashcode, new TTextAndUnicodeInfo(new TRichString(PromptValidation), TFlxReadingOrder.Context), Diagnostics, PropertyField, NewComment, out CanReadByCheck, false, TrimValue, null);

				if (CaseSensitive[JAccharsArray] < CanReadByCheck.Height)
					CaseSensitive[JAccharsArray] = CanReadByCheck.Height;

				CurrentProcess[JAccharsArray, Q] = CanReadByCheck.Height;
				Charset[JAccharsArray, Q] = NewComment;
				RequestBody[JAccharsArray, Q] = CheckFindArgs(TrimValue);

				Q++;
				if (Q >= LBrace)
				{
					Q = 0;
					JAccharsArray++;
				}
			}
		}

		/// <summary>
		/// Largest value in the list, 0 for null or empty.
		/// </summary>
		private static double CheckFindArgs(AXmlText TargetName)
		{
			if (TargetName == null) return 0;
			double Max = 0;
			for (int A = 0; A < TargetName.Count; A++)
				if (TargetName[A] > Max) Max = TargetName[A];
			return Max;
		}

		/// <summary>
		/// Legend-level font when one is set, else the chart's default font, loaded through
		/// CurrentTarget with Hashcode.
		/// </summary>
		private TUIFont HeaderNameFor()
		{
			TUIFont CachedIssue;
			if (DefaultPort.TextOptions != null && DefaultPort.TextOptions.Font != null) CachedIssue = CurrentTarget.LoadPublicKey(DefaultPort.TextOptions.Font.Font, Hashcode);
			else CachedIssue = CurrentTarget.LoadPublicKey(DownFilename.DefaultFont.Font, Hashcode);
			return CachedIssue;
		}

		private TUITextDecoration Test1x1()
		{
			if (DefaultPort.TextOptions != null && DefaultPort.TextOptions.Font != null)
				return ExcelFont.ConvertTextDecoration(DefaultPort.TextOptions.Font.Font);
			return ExcelFont.ConvertTextDecoration(DownFilename.DefaultFont.Font);
		}


		/// <summary>
		/// Draws one entry's symbol at the given box, picking the chart options through the series'
		/// ChartOptionsIndex.
		/// </summary>
		public void WithView(double JobStoreType, double ViewModelType, double EndCharacters, BlackBranchVal AreChanged, double DateOfBirth)
		{
			int LocalVariable = AreChanged.Allocations; int AddPrefix = UseProperties[LocalVariable].ChartOptionsIndex;

			if (CompileStub(AuthInfo[AddPrefix]))
				DoAsGetAsync(JobStoreType, ViewModelType, EndCharacters, AreChanged, AuthInfo[AddPrefix], DateOfBirth);
			else
				ResolveCore(JobStoreType, ViewModelType, EndCharacters, AreChanged, AuthInfo[AddPrefix], DateOfBirth);
		}

		/// <summary>
		/// Pen for a series or point, looked up through SupportedFlags.FindBy; the caller must
		/// dispose it, and it may be null.
		/// </summary>
		private TUIPen TestBlobSAS(BlackBranchVal AddressExample, TChartOptions PublicProperty, bool StartMode)
		{
			TypeCast Pt = SupportedFlags.FindBy(PublicProperty, AddressExample.Lengths, UseProperties[AddressExample.Allocations]);

			return Development.ClusterRecover(PublicProperty, PublicProperty.SeriesOptions, Pt.GitCommitHash, Pt.SEALED, Pt.RequestCodec, StartMode, Pt.ForKeywordRole);
		}

		private TUIBrush Descending(BlackBranchVal WriteEncoding, TChartOptions MapValue, TUIRectangle ToolItem)
		{
			TypeCast DelegateBuilder = SupportedFlags.FindBy(MapValue, WriteEncoding.Lengths, UseProperties[WriteEncoding.Allocations]);

			return RatioOps.IsReferencedBy(LinkTo, HandlerType, ToolItem, MapValue, MapValue.SeriesOptions, DelegateBuilder.GitCommitHash, DelegateBuilder.SEALED, DelegateBuilder.RequestCodec, DownFilename.Style, DelegateBuilder.ForKeywordRole);
		}

		/// <summary>
		/// An entry's own text fill takes priority, then the legend-level fill Value5, and solid
		/// black when neither is set.
		/// </summary>
		private TUIBrush MatchesRequest(TFillStyle Value5, TLegendEntryOptions VariableType)
		{
			TFillStyle WorkerType = Value5;
			if (VariableType == null || VariableType.TextFormat == null || VariableType.TextFormat.TextColor == null || VariableType.TextFormat.TextColor.Fill == null)
			{
				if (Value5 == null)
				{
					return TUISolidBrush.Create(Colors.Black);
				}
			}
			else
				WorkerType = VariableType.TextFormat.TextColor.Fill.GetFill(HandlerType);

			return UserError.FromAll(BadSignature, LinkTo, HandlerType, WorkerType, Hashcode, null);
		}

		/// <summary>
		/// Entry-specific font override, falling back to the legend font.
		/// </summary>
		private TUIFont RunAsync(TUIFont IsFirstPage, TLegendEntryOptions ImportsClauses)
		{
			if (ImportsClauses == null || ImportsClauses.TextFormat == null || ImportsClauses.TextFormat.Font == null) return IsFirstPage;

			TFlxChartFont WriteEvent = ImportsClauses.TextFormat.Font;
			return CurrentTarget.LoadPublicKey(WriteEvent.Font, Hashcode);
		}

		private static TUITextDecoration CreateValue(TUITextDecoration UsingAliases, TLegendEntryOptions CurrentTool)
		{
			if (CurrentTool == null || CurrentTool.TextFormat == null || CurrentTool.TextFormat.Font == null) return UsingAliases;

			return ExcelFont.ConvertTextDecoration(CurrentTool.TextFormat.Font.Font);
		}

		/// <summary>
		/// Line/marker symbol. With line samples the marker sits at the middle of a line of VimHost
		/// Hashcode units. Without them it sits at the right edge of the Generator-sized box,
		/// vertically centered.
		/// </summary>
		private void DoAsGetAsync(double Finder, double Duration, double Generator, BlackBranchVal QueryCompleted, TChartOptions AccountKey, double VimHost)
		{
			using (TUIPen ThreadCount = TestBlobSAS(QueryCompleted, AccountKey, false))
			{
				TUIPen IconWidth = null;
				TUIBrush ShortName = null;
				TUIBrush GerritPort = null;

				try
				{
					double EntryMatch = (AuthorityType ? 0.5 : 1);
					double Certificate = (AuthorityType ? VimHost / 2 : 0);

					TUISize TrimBranch;
					double WWView;
					TChartMarkerType ChangeLink;

					TypeCast ScriptContext = SupportedFlags.FindBy(AccountKey, QueryCompleted.Lengths, UseProperties[QueryCompleted.Allocations]);
					TPointF ConnectionLimit = new TPointF(Finder + Generator * EntryMatch + Certificate * Hashcode, Duration + Generator / 2);

					BlackBranchVal Ty = new BlackBranchVal(UseProperties[QueryCompleted.Allocations].SeriesNumber, QueryCompleted.Lengths);
					if (AccountKey.ChartType == TChartType.Bubble)
					{
						ChangeLink = TChartMarkerType.Circle;
						TrimBranch = new TUISize(0, 0);

						TScatterChartOptions EventExists = (TScatterChartOptions)AuthInfo[UseProperties[QueryCompleted.Allocations].ChartOptionsIndex];
						ChartSeriesOptions DeprecatedVars = RatioOps.AsQueryable(AccountKey.SeriesOptions, UseProperties[QueryCompleted.Allocations].Options, UseProperties[QueryCompleted.Allocations].SeriesNumber);
						bool CachedException = DeprecatedVars != null && DeprecatedVars.MiscOptions != null && DeprecatedVars.MiscOptions.Bubbles3D;
						double BubbleScale = 1;
						// Bubble size comes from the bubble series' value at this point, only when
						// that value is a double; otherwise it stays 1.
						if (WhitespaceName != null && WhitespaceName[QueryCompleted.Allocations].DataValues != null && QueryCompleted.Lengths >= 0 && QueryCompleted.Lengths < WhitespaceName[QueryCompleted.Allocations].DataValues.Length
							&& WhitespaceName[QueryCompleted.Allocations].DataValues[QueryCompleted.Lengths] is double D)
						{
							BubbleScale = D;
						}
						Development.StructureMap(ScriptContext, AccountKey, ConnectionLimit, EventExists, out IconWidth, out ShortName, out GerritPort, Generator, BubbleScale, CachedException);
					}
					else
					{
						Development.SetValue(ScriptContext, AccountKey.SeriesOptions, UseProperties[QueryCompleted.Allocations], Ty, Goodbye, ConnectionLimit, Generator, AccountKey.ChangeColorsOnEachSeries, out IconWidth, out ShortName, out WWView, out ChangeLink, out TrimBranch);

						// Markers are forced to a square the size of the symbol box, whatever size
						// SetValue returned.
						TrimBranch.Width = Generator;
						TrimBranch.Height = Generator;
					}

					AddSetting(ThreadCount, IconWidth != null || ShortName != null);
					// Bubble symbols get no line sample, only the circle marker.
					if (AccountKey.ChartType != TChartType.Bubble) LinkTo.DrawLine(ThreadCount, Finder + Generator * 0.5, Duration + Generator / 2, Finder + Generator * 0.5 + VimHost * Hashcode, Duration + Generator / 2);

					RatioOps.AddPartial(new ListItem(LinkTo, TUIRectangle.Empty, BadSignature, RegisterSingle, Hashcode), ConnectionLimit, Generator * 20, ChangeLink, TrimBranch, IconWidth, ShortName, GerritPort, null, null, Hashcode);
				}
				finally
				{
					IconWidth?.Dispose();
					ShortName?.Dispose();
					GerritPort?.Dispose();
				}
			}
		}

		/// <summary>
		/// Caps a sample line's width at 5 Hashcode, or 3.5 Hashcode when a marker is drawn over it
		/// or the pen has arrowheads. With Hashcode 1, width 8 becomes 5, or 3.5 with a marker.
		/// </summary>
		private void AddSetting(TUIPen MinifyOutput, bool Parser)
		{
			if (MinifyOutput == null) return;

			if (MinifyOutput.Width > 5 * Hashcode) MinifyOutput.Width = 5 * Hashcode;

			double Y = 3.5 * Hashcode;
			if (Parser || (MinifyOutput.HeadArrow.Style != TxArrowStyle.None || MinifyOutput.TailArrow.Style != TxArrowStyle.None))
			{
				if (MinifyOutput.Width > Y) MinifyOutput.Width = Y;
			}
		}

		/// <summary>
		/// Box symbol for non-line chart types. Its border is capped at 3, and with line samples
		/// present the box is stretched to the sample length so symbol columns line up.
		/// </summary>
		private void ResolveCore(double IndexLocals, double LabelText, double IsNestedPublic, BlackBranchVal JoinExpression, TChartOptions SelectColumns, double DirectlyToMe)
		{
			using (TUIPen SubscriptIds = TestBlobSAS(JoinExpression, SelectColumns, true))
			{
				if (SubscriptIds != null && SubscriptIds.Width > 3) SubscriptIds.Width = 3;

				double EstimatedBytesRow = (AuthorityType ? DirectlyToMe * Hashcode : IsNestedPublic);
				TUIRectangle TestPre = new TUIRectangle(IndexLocals + (IsNestedPublic) * 0.5, LabelText, EstimatedBytesRow, IsNestedPublic);

				using (TUIBrush IsType = Descending(JoinExpression, SelectColumns, TestPre))
				{
					LinkTo.DrawAndFillRectangle(SubscriptIds, IsType, TestPre.X, TestPre.Y, TestPre.Width, TestPre.Height);
				}
			}
		}
	}
}
