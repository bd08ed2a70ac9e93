/*
 * Lays out and draws a chart legend inside the chart rectangle ZeroDate. AssertCode (or
 * ColumnString when Declarators is set) runs UseValue, which builds one entry per visible series
 * or per category, measures each entry, places the legend rectangle TaggerKey for the docked or
 * free position and picks how many entries go on a row. ColumnString then paints the frame and,
 * row by row, each entry's symbol (a line with marker or a filled box) followed by its wrapped
 * text. The layout steps share TaggerKey, IndexDelegate, Thumbnail, CompileUnit and QueryLastText.
 * When Declarators is false, ColumnString relies on the rectangle and entry list left by an
 * earlier AssertCode call.
 */
namespace FlexCel.Render
{
	#region Using directives

	using System;
	using FlexCel.Core;
	using System.Globalization;
	#endregion

	#region ReplayAdal

	internal class ReplayAdal : SimpleBehavior
	{
		/// <summary>
		/// Symbol line length that WriteText returns when no entry pen is dashed; AdtTokenHeader is
		/// returned instead when some entry's pen has a non-solid dash style.
		/// </summary>
		public const double QueryOrLambda = 19.2; 
		private const double AdtTokenHeader = 25.2; 

		/// <summary>
		/// Multiplier of the width of one "a" (CompileUnit.Width) that reserves room for the symbol
		/// when entries use box symbols rather than lines.
		/// </summary>
		private const double ReturnLabel = 2.5;
		
		/// <summary>
		/// Legend settings taken from ValidateServer in the constructor; when null, layout yields
		/// an empty rectangle and drawing is skipped.
		/// </summary>
		private readonly TChartLegend FHasInlAsm; 

		/// <summary>
		/// Series list; entries point into it through CultureChange.IsoDateFormat, and
		/// ChartOptionsIndex selects the matching PostcodeRow options.
		/// </summary>
		private readonly ChartSeries[] NameElement;

		/// <summary>
		/// Bubble series read in parallel with NameElement by series index, only to get a bubble's
		/// size value for its legend marker.
		/// </summary>
		private readonly ChartBubbleSeries[] Normal;

		/// <summary>
		/// Entries built by IgnoreMethods: RemovedText is the label, SetSaturation the measured
		/// size, CommentFailed holds the series index (IsoDateFormat) and the point index
		/// (IncludesFilter), -1 for a whole-series entry.
		/// </summary>
		private MockData IndexDelegate;

		/// <summary>
		/// Legend rectangle computed by UseValue; read by TestSetup and used as frame, width and
		/// clip area while drawing.
		/// </summary>
		private TUIRectangle TaggerKey;
		/// <summary>
		/// Set by RenderSection when at least one visible series draws its symbol as a line; this
		/// widens the symbol area in UpdateSource and Equality.
		/// </summary>
		public bool QueryLastText;
		/// <summary>
		/// Entries per row; UpdateSource resets it to the entry count and OnNewLine lowers it to
		/// what fits the rectangle width.
		/// </summary>
		private int Thumbnail;
		/// <summary>
		/// Measured size of the text "a" in the legend font; its width is the symbol size and the
		/// base of the symbol area.
		/// </summary>
		private TUISize CompileUnit;

		/// <summary>
		/// When true, ColumnString lays the legend out again before drawing, and AssertCode returns
		/// an empty rectangle if the legend may overlap the chart.
		/// </summary>
		private readonly bool Declarators;

		/// <summary>
		/// Its SectTarget flag switches to one entry per category of the first series instead of
		/// one entry per series.
		/// </summary>
		[Borrower]
		private readonly MasterWithList EventsRateName;

		internal ReplayAdal(CompilerAssign PackageVersion, ExcelFile Personal, IFlxGraphics CounterName, ExcelChart FunctionToken, 
			TUIRectangle ReceivedEvents, TUIRectangle Deletions, ChartSeries[] Superposition, 
			ChartBubbleSeries[] Confused, OAuthReporting IsStartTag, double IsMethodOwned, TChartOptions[] Validator, bool BaseURI, bool FixedValue, bool ColonToken, 
			MasterWithList FriendlyName)
			: base(PackageVersion, Personal, CounterName, FunctionToken, ReceivedEvents, Deletions, 
			ReceivedEvents, IsStartTag, IsMethodOwned, Validator, FixedValue, ColonToken)
			{
				// The legend settings come from ValidateServer, not from an argument; the series
				// arrays are kept as passed.
				FHasInlAsm = ValidateServer.GetChartLegend();
				NameElement = Superposition;
				Normal = Confused;
				Declarators = BaseURI;
				EventsRateName = FriendlyName;
			}

		/// <summary>
		/// Returns the rectangle from the last layout; a zero rectangle when there is no legend or
		/// it may overlap the chart in Declarators mode.
		/// </summary>
		internal TUIRectangle TestSetup()
		{
			return TaggerKey;
		}

		/// <summary>
		/// NewState is a vertical offset from the top of ZeroDate that the legend keeps clear of;
		/// it is passed on to the placement methods.
		/// </summary>
		internal void AssertCode(double NewState)
		{
			if (FHasInlAsm == null)
			{
				TaggerKey = new TUIRectangle(0,0,0,0);
				return;
			}
			
			if (Declarators && FHasInlAsm.CanOverlapWithChart)
			{
				TaggerKey = new TUIRectangle(0,0,0,0);
				return;
			}

			UseValue(NewState, FHasInlAsm.Placement);
		}

		/// <summary>
		/// Gives the legend's docked placement, or NotDocked when the chart has no legend.
		/// </summary>
		internal TChartLegendPos BuildTree()
		{
			if (FHasInlAsm == null) return TChartLegendPos.NotDocked;
			if (FHasInlAsm.Placement != TChartLegendPos.NotDocked) return FHasInlAsm.Placement;

			return TChartLegendPos.NotDocked;
		}

		/// <summary>
		/// Order matters: RenderSection must set QueryLastText before UpdateSource sizes the symbol
		/// area, the entries must exist before measuring, and OnNewLine needs the final rectangle
		/// width.
		/// </summary>
		private void UseValue(double HasTypes, TChartLegendPos BindableWidth)
		{
			if (FHasInlAsm == null)
			{
				TaggerKey = new TUIRectangle(0,0,0,0);
				return;
			}
			RenderSection(PostcodeRow);
			IndexDelegate = IgnoreMethods();

			UpdateSource(WriteText());

			// Top and Bottom lay entries out in horizontal rows; every other placement stacks them
			// vertically.
			switch (BindableWidth)
			{
				case TChartLegendPos.Bottom:
					DecompileQuery(false, HasTypes);
					break;
				case TChartLegendPos.Corner:
					GetNavigator(FHasInlAsm.Placement, HasTypes);
					break;
				case TChartLegendPos.Top:
					DecompileQuery(true, HasTypes);
					break;
				case TChartLegendPos.Right:
					GetNavigator(FHasInlAsm.Placement, HasTypes);
					break;
				case TChartLegendPos.Left:
					GetNavigator(FHasInlAsm.Placement, HasTypes);
					break;
				case TChartLegendPos.NotDocked:
				default:
					GetNavigator(FHasInlAsm.Placement, HasTypes);
					// The rectangle GetNavigator made for the current Placement supplies the
					// default top-left corner; a placement with no case there leaves TaggerKey as
					// it was.
					TPointF pt = new TPointF(TaggerKey.Left, TaggerKey.Top);
					if (FHasInlAsm.PositionZeroBased.HasValue)
					{
						// Zero-based position options take precedence and are resolved against
						// ZeroDate; the older Position options use SymbolReader.
						TaggerKey = FHasInlAsm.PositionZeroBased.Value.CalcRect(pt, ZeroDate);
					}
					else
					{
						TaggerKey = FHasInlAsm.Position.CalcRect(pt, SymbolReader);
					}
					break;
			}
			OnNewLine();
		}

		/// <summary>
		/// Vertical layout. Uses the widest and tallest entry; if the widest exceeds a third of the
		/// chart width, width is capped there and height comes from wrapping each text to that
		/// width. Otherwise height is count times (tallest + DeleteLayer), e.g. 4 entries of 12
		/// with a gap of 2 give 56. Height is then capped to the chart height minus two
		/// IoTHubDeviceId margins and HostName.
		/// </summary>
		private void GetNavigator(TChartLegendPos CredentialData, double HostName)
		{
			double w;
			double h;
			FromEvent(out w, out h);

			if (w == 0) 
			{
				// No measurable entry: the legend takes the whole chart rectangle.
				TaggerKey = ZeroDate;
				return;
			}
			if (w > ZeroDate.Width/3)
			{
				w = ZeroDate.Width/3;
				h = TestOkMissing(w);
			}
			else
			{
				h =  Math.Ceiling(1.0*IndexDelegate.Count)*(h+ReloadCounter.DeleteLayer);
			}
			
			if (h > ZeroDate.Height - ReloadCounter.IoTHubDeviceId*2 - HostName)
			{
				h = ZeroDate.Height - ReloadCounter.IoTHubDeviceId*2 - HostName;
			}
			
			double myw = w;

			switch (CredentialData)
			{
				case TChartLegendPos.Corner:
					// In the corner position an extra margin is added below the top when the
					// legend is taller than a third of the chart.
					double extraH = 0;
					if (h > ZeroDate.Height/3)
					{
						extraH += ReloadCounter.IoTHubDeviceId;
					}

					TaggerKey = new TUIRectangle(ZeroDate.Right-myw-ReloadCounter.IoTHubDeviceId-ReloadCounter.ObjectId, ZeroDate.Top +ReloadCounter.IoTHubDeviceId+HostName + extraH, myw + ReloadCounter.ObjectId, h); 
					break;

				case TChartLegendPos.Right:
					// Right and Left centre the legend vertically in the space between Top +
					// HostName and Bottom; the width adds ObjectId padding to the entry width.
					TaggerKey = new TUIRectangle(ZeroDate.Right-myw-ReloadCounter.IoTHubDeviceId-ReloadCounter.ObjectId, (ZeroDate.Top + HostName + ZeroDate.Bottom - h)/2, myw + ReloadCounter.ObjectId, h); 
					break;

				case TChartLegendPos.Left:

					TaggerKey = new TUIRectangle(ZeroDate.Left + ReloadCounter.IoTHubDeviceId, (ZeroDate.Top + HostName + ZeroDate.Bottom - h)/2, myw + ReloadCounter.ObjectId, h); 
					break;
			}
			
		}

		/// <summary>
		/// Height of all entries wrapped to width ChunkHeader, each followed by a DeleteLayer gap;
		/// entries with null text add nothing.
		/// </summary>
		private double TestOkMissing(double ChunkHeader)
		{
			TUIFont f = AddLeaseId();
			double txtX = 0;
			for (int i = 0; i < IndexDelegate.Count; i++)
			{
				if (IndexDelegate[i].RemovedText != null)
				{
					MiscExtensions parts = new MiscExtensions();
					FirstChrome heights = new FirstChrome();
					TUISize TextSize;
					double w = ChunkHeader;
					MonoSymbolFile.TearDown(TransactionEnd, EmailPlatform, CopyAborted, new TTextAndUnicodeInfo(new TRichString(IndexDelegate[i].RemovedText), TFlxReadingOrder.Context), f, w, parts, out TextSize, false, heights, null);
					txtX += TextSize.Height + ReloadCounter.DeleteLayer;
				}

			}
			return txtX;
		}

		/// <summary>
		/// Largest entry width and largest entry height, measured separately; both stay 0 when
		/// there are no entries.
		/// </summary>
		private void FromEvent(out double StrokeText, out double SigningHost)
		{
			StrokeText = 0;
			SigningHost = 0;
			
			for (int i = 0; i < IndexDelegate.Count; i++)
			{
				double w = IndexDelegate[i].SetSaturation.Width;
				if (w > StrokeText) StrokeText = w;
				double h = IndexDelegate[i].SetSaturation.Height;
				if (h > SigningHost) SigningHost = h;
			}
		}
		
		/// <summary>
		/// Horizontal layout; Selected true places it at the top. A single row is tried first and,
		/// if it does not fit, a grid of equal cells is used. The rectangle is centred horizontally
		/// with ObjectId padding on each side and DeleteLayer added to the height.
		/// </summary>
		private void DecompileQuery(bool Selected, double NewEndTime)
		{
			double myH;
			double myW;

			if (!GetData(out myW, out myH))
				TryReadNext(out myW, out myH);

			double y = Selected ? ZeroDate.Top + NewEndTime+ReloadCounter.IoTHubDeviceId : ZeroDate.Bottom - myH  - ReloadCounter.DeleteLayer -ReloadCounter.IoTHubDeviceId;
			
			TaggerKey = new TUIRectangle((ZeroDate.Left + ZeroDate.Right - myW)/2 - ReloadCounter.ObjectId, y, myW + 2* ReloadCounter.ObjectId, myH + ReloadCounter.DeleteLayer);
		}

		/// <summary>
		/// Tries to place every entry on one row no wider than 91% of the chart. The loop runs one
		/// step past the last entry so the row is closed there. Returns false on the first
		/// overflow, e.g. with a limit of 91 and widths 40, 40, 20 it stops at the third entry with
		/// width 80.
		/// </summary>
		private bool GetData(out double CallbackUri, out double AllowNullItems)
		{
			CallbackUri = 0;
			double currentW = 0;
			AllowNullItems = 0;
			double maxH = 0;
			for (int i = 0; i <= IndexDelegate.Count; i++)
			{
				double w = 0;
				if (i < IndexDelegate.Count)
				{
					if (IndexDelegate[i].SetSaturation.Height > maxH) maxH = IndexDelegate[i].SetSaturation.Height;

					w = IndexDelegate[i].SetSaturation.Width;
				}
				//we use here 0.91 because in excel2013 legends can't be more than 90% of the width available. The white space of the plot area counts as available, so we really need less.
				if (currentW + w > ZeroDate.Width*0.91 || i == IndexDelegate.Count)
				{
					if(currentW > CallbackUri) CallbackUri = Math.Min(currentW, ZeroDate.Width*0.91);
					AllowNullItems = AllowNullItems + maxH;
						
					return i == IndexDelegate.Count;
				}
				currentW += w; 
			}
			return true;
		}

		/// <summary>
		/// Grid fallback with equal cells of the widest entry: items per row = floor(0.91 * width /
		/// maxW), at least 1. E.g. width 200 and maxW 50 give 3 per row, so 7 entries need 3 rows
		/// of maxH.
		/// </summary>
		private void TryReadNext(out double DeleteRole, out double Relations)
		{
			double maxW;
			double maxH;

			FromEvent(out maxW, out maxH);
			if (maxW == 0)
			{
				DeleteRole = 0;
				Relations = 0;
				return;
			}

			//we use here 0.91 because in excel2013 legends can't be more than 90% of the width available. The white space of the plot area counts as available, so we really need less.
			double items = Math.Floor(ZeroDate.Width*0.91/maxW);
			if (items < 1) items = 1;

			DeleteRole = items*maxW;
			Relations = Math.Ceiling(IndexDelegate.Count/items)*(maxH);
		}

		/// <summary>
		/// Returns true when the entry must be hidden: series index out of range, series without
		/// data values, or its legend entry marked deleted. NewState -1 asks about the whole-series
		/// entry.
		/// </summary>
		private bool ApplyTo(int GoToFileReturn, int NewState)
		{
			if (GoToFileReturn < 0 || GoToFileReturn >= NameElement.Length || NameElement[GoToFileReturn].DataValues == null) return true;

			return NameElement[GoToFileReturn].LegendOptions[NewState] != null && NameElement[GoToFileReturn].LegendOptions[NewState].EntryDeleted;
		}


		/// <summary>
		/// True for chart types whose legend symbol is a line with marker (line, scatter, bubble,
		/// and radar in normal or marker style); other types get a filled box.
		/// </summary>
		public static bool CacheFileInfo(TChartOptions NameFullPath)
		{
			switch (NameFullPath.ChartType)
			{
				case TChartType.Radar:
					TRadarChartOptions rco = (TRadarChartOptions)NameFullPath;
					return rco.RadarStyle == TChartRadarStyle.Normal || rco.RadarStyle == TChartRadarStyle.Marker;

				case TChartType.Line:
				case TChartType.Scatter:
				case TChartType.Bubble:
					return true;
			}

			return false;
		}


		/// <summary>
		/// Tells whether the series resolves to a drawable pen; the pen is only probed and disposed
		/// at once.
		/// </summary>
		private bool FirstMatch(TChartOptions BestFriend, CultureChange DocumentSize)
		{
			using (TUIPen pen = GetTimeBefore(DocumentSize, BestFriend, false))
			{
				return pen != null;
			}
		}

		/// <summary>
		/// In category mode only the first series and the first options entry are checked;
		/// otherwise every series is checked with its own options. Bubble series never set the
		/// flag.
		/// </summary>
		public void RenderSection(TChartOptions[] Algorithm)
		{
			QueryLastText = false;

			if (EventsRateName.SectTarget)
			{
				if (CacheFileInfo(Algorithm[0]) && !ApplyTo(0, -1) && Algorithm[0].ChartType != TChartType.Bubble && FirstMatch(Algorithm[0], new CultureChange(0, -1)))
				{
					QueryLastText = true;
				}
				return;
			}

			for (int i = 0; i < NameElement.Length; i++)
			{
				int Send = NameElement[i].ChartOptionsIndex;
				if (CacheFileInfo(Algorithm[Send]) && !ApplyTo(i, -1) && Algorithm[Send].ChartType != TChartType.Bubble && FirstMatch(Algorithm[Send], new CultureChange(i, -1))) QueryLastText = true;
			}
		}

		/// <summary>
		/// Category mode: one entry per non-deleted point of the first series, labelled with its
		/// 1-based number when there are no categories, otherwise with the formatted category;
		/// points past the category list or with a null label are skipped. Series mode: one entry
		/// per visible series.
		/// </summary>
		private MockData IgnoreMethods()
		{
			if (EventsRateName.SectTarget)
			{
				MockData legendText1 = new MockData();
				if (NameElement.Length == 0 || NameElement[0].DataValues == null) return legendText1;
				
				for (int i = 0; i < NameElement[0].DataValues.Length; i++)
				{
					if (!ApplyTo(0, i))
					{
						if (NameElement[0].CategoriesValuesArray == null)
						{
							legendText1.Add(new UpdateWrapper((i + 1).ToString(CultureInfo.CurrentCulture), 0, i));
						}
						else if (i < NameElement[0].CategoriesValuesArray.Length)
						{
							object[,] cats = NameElement[0].CategoriesValuesArray;
							string s = null;
							if (cats != null && i >= 0 && i < cats.GetLength(0))
							{
								s = LoggerCacheKey.SetEndLocation(cats, NameElement[0].CategoriesFormatsArray, i, Ambcode);
							}
							if (s != null) legendText1.Add(new UpdateWrapper((s), 0, i));
						}
					}
				}
				return legendText1;
			}

			MockData legendText = new MockData();
			for (int i1 = 0; i1 < NameElement.Length; i1++)
			{
				int v = i1;
				if (!ApplyTo(v, -1))
				{
					object Send = NameElement[v].TitleValue;
					legendText.Add(new UpdateWrapper(AddExtension((Send), NameElement[v].SeriesNumber), v, -1));
				}
			}
			return legendText;
		}

		/// <summary>
		/// A null title becomes the localized series text plus the 1-based series number, e.g.
		/// SeriesNumber 2 gives the text followed by "3".
		/// </summary>
		internal static string AddExtension(object RotationY, int IsDisplayClass)
		{
			if (RotationY == null) return FlxMessages.GetString(FlxMessage.TxtSeries)+ (IsDisplayClass+1).ToString(CultureInfo.CurrentCulture); 

			return Anchor.LoadLayout(RotationY);
		}


		/// <summary>
		/// HostScreen is the symbol line length. With line symbols the symbol area is one "a" width
		/// plus (length + 2) * CopyAborted; with boxes it is 2.5 "a" widths. Each entry's text is
		/// split on '\n': width is the widest line plus that area, height the sum of line heights.
		/// </summary>
		private void UpdateSource(double HostScreen)
		{
			Thumbnail = IndexDelegate.Count;

			TUIFont f = AddLeaseId();

			CompileUnit = EnsureType(f);
			double eWidth;
			if (QueryLastText)
			{
				eWidth = CompileUnit.Width + (HostScreen + 2)* CopyAborted;
			}
			else
			{
				eWidth = CompileUnit.Width*ReturnLabel;
			}
			
			for (int i = 0; i < IndexDelegate.Count; i++)
			{
				string[] list = IndexDelegate[i].RemovedText.Split('\n');
				double maxW = 0;
				double maxH = 0;
				foreach (string s in list)
				{
					TTextAndUnicodeInfo Boundaries = new TTextAndUnicodeInfo((TRichString)s, TFlxReadingOrder.Context);
					TUISize ts = TransactionEnd.MeasureStringEmptyHasHeight(Boundaries, f, null);
					if (ts.Width > maxW)
					{
						maxW = ts.Width;
					}
					maxH += ts.Height;
				}

				IndexDelegate[i].SetSaturation = new TUISize(maxW + eWidth, maxH);
			}
		}

		/// <summary>
		/// Measures a single "a"; its width serves as the symbol size throughout drawing.
		/// </summary>
		public TUISize EnsureType(TUIFont NotMapped2)
		{
			TTextAndUnicodeInfo a = new TTextAndUnicodeInfo((TRichString)"a", TFlxReadingOrder.LeftToRight);
			return TransactionEnd.MeasureString(a, NotMapped2, null);
		}


		/// <summary>
		/// Picks entries per row. Each positive-width entry limits the count to how many of its
		/// width fit the rectangle width (at least 1). If the summed widths fit within the
		/// rectangle width minus padding, all entries share one row; e.g. four entries of 30 in a
		/// width of 100 with ObjectId 5 give 3 per row and two rows.
		/// </summary>
		private void OnNewLine()
		{
			Thumbnail = IndexDelegate.Count;
			double totalW = 0;
			
			double maxW = TaggerKey.Width - 2*ReloadCounter.ObjectId + 2;
			for (int i = 0; i < IndexDelegate.Count; i++)
			{
				TUISize ts = IndexDelegate[i].SetSaturation;
				if (ts.Width > 0)
				{
					if (totalW < maxW)
					{
						totalW += ts.Width;
					}
					int ed = (int)(TaggerKey.Width/ts.Width);
					if (ed < 1) ed = 1;
					if (ed < Thumbnail) Thumbnail = ed;
				}
				// Once a single column is forced and the row already overflows, no later entry can
				// change the result.
				if (Thumbnail <= 1 && totalW > maxW) break;
			}

			if (totalW <= maxW) Thumbnail = IndexDelegate.Count;
		}


		#region Drawing
		/// <summary>
		/// With Declarators, free position modes without auto size use the free placement;
		/// otherwise the docked placement is used. The frame is drawn even when there are no
		/// entries.
		/// </summary>
		internal void ColumnString(double LocalInstance)
		{
			if (FHasInlAsm == null) return;

			if (Declarators)
			{
				if ((FHasInlAsm.Position.XMode != TChartFreeLocationMode.Default || FHasInlAsm.Position.YMode != TChartFreeLocationMode.Default) && !AddIfNotNull())
				{
					UseValue(LocalInstance, TChartLegendPos.NotDocked);
				}
				else
				{
					UseValue(LocalInstance, BuildTree());
				}
			}

			ReaderPeek();
			if (IndexDelegate.Count <= 0) return;
			
			Equality(WriteText());
		}

		/// <summary>
		/// Returns the longer line length as soon as any entry's pen is dashed; a null entry list
		/// gives the default.
		/// </summary>
		private double WriteText()
		{
			if (IndexDelegate == null) return ReplayAdal.QueryOrLambda;
			for (int i = 0; i < IndexDelegate.Count; i++)
			{
				CultureChange ri = IndexDelegate[i].CommentFailed;
				int Send = NameElement[ri.IsoDateFormat].ChartOptionsIndex;
				using (TUIPen pen = GetTimeBefore(ri, PostcodeRow[Send], false))
				{
					if (pen != null && pen.DashStyle != TFlxExtendedPenStyle.Solid) return AdtTokenHeader;
				}
			}

			return ReplayAdal.QueryOrLambda;
		}

		/// <summary>
		/// True when zero-based position options exist and either width or height is automatic.
		/// </summary>
		private bool AddIfNotNull()
		{
			if (FHasInlAsm.PositionZeroBased == null) return false;

			TLegendPositionOptions po = FHasInlAsm.PositionZeroBased.Value;
			if (po.HeightMode == TChartLayoutMode.Auto || po.WidthMode == TChartLayoutMode.Auto) return true;

		
			return false;
		}

		/// <summary>
		/// Draws the legend frame with black line and white fill as defaults when the frame does
		/// not define them.
		/// </summary>
		internal void ReaderPeek()
		{
			using (TUIPen apen = Servers.CompareFloat(FHasInlAsm.Frame , Colors.Black , AzureADClaims.MethodDefOrRef))
			{
				using (TUIBrush bbrush = Servers.Mapping(TransactionEnd, Ambcode, TaggerKey, FHasInlAsm.Frame , Colors.White , AzureADClaims.MethodDefOrRef))
				{
					TransactionEnd.DrawAndFillRectangle(apen, bbrush, TaggerKey.X, TaggerKey.Y, TaggerKey.Width, TaggerKey.Height);
				}
			}
		}

		/// <summary>
		/// Column width is the rectangle width split over Thumbnail, rows are (count - 1) /
		/// Thumbnail + 1, e.g. 7 entries with 3 per row give 3 rows. Nothing is drawn when a column
		/// is not wider than the symbol area. Text is measured into per-row and per-cell grids
		/// before anything is painted.
		/// </summary>
		internal void Equality(double County)
		{
			if (IndexDelegate == null) return;
			if (Thumbnail < 1 || IndexDelegate.Count <= 0) return;

			TUIFont f = AddLeaseId();
			TUITextDecoration deco = AppRelative();

			TFillStyle txtFill = null;
			if (FHasInlAsm.TextOptions != null && FHasInlAsm.TextOptions.TextColor != null && FHasInlAsm.TextOptions.TextColor.Fill != null)
			{
				txtFill = FHasInlAsm.TextOptions.TextColor.Fill.GetFill(Ambcode);
			}
			double myW = TaggerKey.Width/Thumbnail;
			int myH = (IndexDelegate.Count - 1)/Thumbnail + 1;

			double eWidth;
			if (QueryLastText)
			{
				eWidth = CompileUnit.Width + (County + 2) * CopyAborted;
			}
			else
			{
				eWidth = CompileUnit.Width*ReturnLabel;
			}
			if (myW <= eWidth) return;

			double[] heights = new double[myH];
			double[,] itemH = new double[myH, Thumbnail];
			MiscExtensions[,] parts = new MiscExtensions[myH, Thumbnail];
			double[,] asc = new double[myH, Thumbnail];

			//Get measures
			GetStartOfRun(EmailPlatform, f,  myW,  eWidth, heights, itemH, parts, asc);

			double totalH = 0;

			for (int i = 0; i < heights.Length; i++) totalH += heights[i];

			if (totalH <= 0) return;

			// Too tall: every height and line height is scaled to 70%, and rows are kept only
			// while they fit; the first row is always kept.
			if (totalH > TaggerKey.Height)
			{
				totalH = 0;
				for (int i = 0; i < heights.Length; i++)
				{
					heights[i] *= .7;
					for (int j = 0; j < Thumbnail; j++)
					{
						itemH[i, j] *= .7;
						if (parts[i, j] != null)
						{
							for (int k = 0; k < parts[i, j].Count; k++) parts[i, j][k].Sub2ProperName *= .7;
						}
					}
					if (totalH + heights[i] > TaggerKey.Height && i > 0)
					{
						myH = i;
						break;
					}

					totalH += heights[i];
				}
				if (totalH <= 0 || myH <= 0) return;
			}

			// Still too tall means only a clipped first row remains; each line is then clipped to
			// the legend and the height is cut by half a line.
			bool definedByAxis = totalH > TaggerKey.Height;
			if (definedByAxis)
			{
				double breakValue = parts[0,0].Count == 0 ? 0 : parts[0,0][0].Sub2ProperName / 2;
				totalH = TaggerKey.Height - breakValue;
			}

			//draw legend.
			double totalDy = (TaggerKey.Height - totalH)/myH;


			double totalDx = ReadListRange();

			int curItem = -1;
			double curY = totalDy/2;
			if (curY < asc[0,0]) curY = asc[0,0];
			
			for (int i = 0; i < myH; i++)
			{
				double curX = totalDx;
				for (int j = 0; j < Thumbnail; j++)
				{
					curItem++;
					if (curItem >= IndexDelegate.Count) return; //this can happen at the last row
					
					MiscExtensions part = parts[i, j];
					// Offset that centres the symbol square on the first text line; an empty cell
					// borrows the first non-empty cell of its row.
					double extraY = (part == null || part.Count == 0) ? QueryParts(parts, i) : (part[0].Sub2ProperName - CompileUnit.Width)/2;

					MoveCaretTo(TaggerKey.X + CompileUnit.Width/2 + curX, TaggerKey.Y + curY + extraY, CompileUnit.Width, IndexDelegate[curItem].CommentFailed, County);

					if (part != null)
					{
						double itemW = IndexDelegate[curItem].SetSaturation.Width +totalDx;

						TLegendEntryOptions valSetter = NameElement[IndexDelegate[curItem].CommentFailed.IsoDateFormat].LegendOptions[IndexDelegate[curItem].CommentFailed.IncludesFilter];
						using (TUIBrush actBrush = FindElement(txtFill, valSetter))
						{
							TUIFont actFont = IA64Module(f, valSetter);
							TUITextDecoration actDeco = ApplyTransform(deco, valSetter);

							double myDy = 0;
							for (int k = 0; k < part.Count; k++)
							{
								myDy += part[k].Sub2ProperName;
								// A line that runs past the row height is clipped to its cell and
								// ends that entry; the state is saved so the clip can be undone.
								if (myDy > heights[i] || definedByAxis)
								{
									TransactionEnd.SaveState();
									if (myDy > heights[i])
										TransactionEnd.SetClipIntersect(new TUIRectangle(TaggerKey.X + curX, TaggerKey.Y + curY, itemW, heights[i]));
									else
										TransactionEnd.SetClipIntersect(TaggerKey);
								}

								double x = TaggerKey.X + eWidth + curX;
								// Line symbols get one more unit of gap between symbol and text.
								if (QueryLastText) x += 1 * CopyAborted;

								double y = TaggerKey.Y + curY + myDy - .5 * CopyAborted;
							
								TTextAndUnicodeInfo Text = part[k].BadSignature;
								TUIColor color = Colors.Black;
								if (actBrush is TUISolidBrush sb) color = sb.Color;
								TTextAndUnicodeInfo toDrawL = ExecuteMethod.NumberBasic(Text, TypeLayout, Ambcode, actFont, actDeco, color, CopyAborted);

								ExecuteMethod.CopyWholeLine(Ambcode, TransactionEnd, EmailPlatform, CopyAborted,
									actFont, actDeco, color, x, part[k].WordNavigator, y, 0, toDrawL, 0, asc[i, j], part[k].MoreData, 1);

								if (myDy > heights[i])
								{
									TransactionEnd.RestoreState();
									break;
								}
								if (definedByAxis)
								{
									TransactionEnd.RestoreState();
								}
							}
						}
						curX += itemW;
					}

					// With more than one row, each next column starts at a fixed column boundary
					// instead of after the previous entry.
					if (Thumbnail != IndexDelegate.Count) curX = myW * (j+1);
				}
				// Next row starts below this row's height plus the shared spacing.
				curY += heights[i] + totalDy;
			}
		}

		/// <summary>
		/// Centring offset taken from the first non-empty cell of the row; 0 when the whole row is
		/// empty.
		/// </summary>
		private double QueryParts(MiscExtensions[,] Ellipsis, int ScheduledAt)
		{
			for (int j = 0; j < Ellipsis.GetLength(1); j++)
			{
				MiscExtensions part = Ellipsis[ScheduledAt, j];
				if (part == null || part.Count == 0) continue;
				return (part[0].Sub2ProperName - CompileUnit.Width)/2;
			}
			return 0;
		}

		/// <summary>
		/// Only for a single row with several entries: spare width is split into count + 1 equal
		/// gaps, e.g. width 300, ObjectId 10 and two entries totalling 200 give 30.
		/// </summary>
		private double ReadListRange()
		{
			if (Thumbnail != IndexDelegate.Count || IndexDelegate.Count <= 1) return 0;
			double w = 0; for (int i = 0; i < IndexDelegate.Count; i++) w += IndexDelegate[i].SetSaturation.Width;
			return Math.Max(0, (TaggerKey.Width - ReloadCounter.ObjectId - w)/(IndexDelegate.Count + 1));
		}

		/// <summary>
		/// Fills the grids row by row, entry i going to row i / Thumbnail and column i % Thumbnail.
		/// Text is wrapped to its own measured width in a multi-entry single row, else to the
		/// column width minus the symbol area. Row height is the tallest cell; the ascent is the
		/// largest per-line value.
		/// </summary>
		private void GetStartOfRun(OAuthReporting KeyUpdates, TUIFont SourceVersion, double RoleId, 
			double WindowSettings, double[] NullableEnum, double[,] IsLcid, MiscExtensions[,] UpperBound, double[,] CanonicalName)
		{
			int ci = 0;
			int cr = 0;

			for (int i = 0; i < IndexDelegate.Count; i++)
			{
				string txt = IndexDelegate[i].RemovedText;
				if (txt == null) txt = "";

				MiscExtensions parts = new MiscExtensions();
				FirstChrome heights = new FirstChrome();
				TUISize TextSize;
				double w = IndexDelegate.Count == Thumbnail && Thumbnail > 1 ? IndexDelegate[i].SetSaturation.Width : RoleId - WindowSettings;
				MonoSymbolFile.TearDown(TransactionEnd, KeyUpdates, CopyAborted, new TTextAndUnicodeInfo(new TRichString(txt), TFlxReadingOrder.Context), SourceVersion, w, parts, out TextSize, false, heights, null);
				if (NullableEnum[cr] < TextSize.Height) NullableEnum[cr]  = TextSize.Height;

				IsLcid[cr, ci] = TextSize.Height;
				UpperBound[cr, ci] = parts;
				CanonicalName[cr, ci] = ModifyResponse(heights);

				ci++;
				if (ci >= Thumbnail)
				{
					ci = 0;
					cr++;
				}
			}
		}

		/// <summary>
		/// Largest value in the list; 0 for null or empty.
		/// </summary>
		private static double ModifyResponse(FirstChrome RawValue)
		{
			if (RawValue == null) return 0;
			double ret = 0;
			for (int i = 0; i < RawValue.Count; i++) if (RawValue[i] > ret) ret = RawValue[i];
			return ret;
		}
		#endregion

		/// <summary>
		/// Uses the legend's own font when set, otherwise the default font from ValidateServer.
		/// </summary>
		private TUIFont AddLeaseId()
		{
			TUIFont f;
			if (FHasInlAsm.TextOptions != null && FHasInlAsm.TextOptions.Font != null)
			{
				f = EmailPlatform.ImportLessFile((FHasInlAsm.TextOptions.Font.Font), CopyAborted);
			}
			else
			{
				f = EmailPlatform.ImportLessFile(ValidateServer.DefaultFont.Font, CopyAborted);
			}
			return f;
		}

		/// <summary>
		/// Same fallback as AddLeaseId, for underline and strike decoration.
		/// </summary>
		private TUITextDecoration AppRelative()
		{
			if (FHasInlAsm.TextOptions != null && FHasInlAsm.TextOptions.Font != null)
			{
				return ExcelFont.ConvertTextDecoration(FHasInlAsm.TextOptions.Font.Font);
			}
			return ExcelFont.ConvertTextDecoration(ValidateServer.DefaultFont.Font);
		}

		/// <summary>
		/// Line-style chart types get a line and marker symbol; every other type gets a filled box.
		/// </summary>
		public void MoveCaretTo(double IsUnreadOnly, double IsPointer, double AppGuid, CultureChange VerifyMD5, double ViewType)
		{
			int ri = VerifyMD5.IsoDateFormat;
			int Send = NameElement[ri].ChartOptionsIndex;
			if (CacheFileInfo(PostcodeRow[Send]))
			{
				AppendMessage(IsUnreadOnly, IsPointer, AppGuid, VerifyMD5, PostcodeRow[Send], ViewType);
				return;
			}

			DeleteMin( IsUnreadOnly, IsPointer, AppGuid, VerifyMD5, PostcodeRow[Send], ViewType);
		}

		/// <summary>
		/// Pen for the series or point resolved through ImportScope; the caller owns and disposes
		/// it.
		/// </summary>
		private TUIPen GetTimeBefore(CultureChange SelectionEnd, TChartOptions RawContent, bool TargetKeyword)
		{
			CookieValue cv = EventsRateName.ImportScope(RawContent, SelectionEnd.IncludesFilter, NameElement[SelectionEnd.IsoDateFormat]);
			return Servers.HasAttribute(RawContent, RawContent.SeriesOptions, cv.Getter, cv.YyGindex, cv.YRepeat, TargetKeyword, cv.CaretAdorner);
		}


		/// <summary>
		/// Fill brush for a box symbol inside AFloat; the caller disposes it.
		/// </summary>
		private TUIBrush ItemQuestion3(CultureChange NextPage, TChartOptions IsLinkMetaData, TUIRectangle AFloat)
		{
			CookieValue cv = EventsRateName.ImportScope(IsLinkMetaData, NextPage.IncludesFilter, NameElement[NextPage.IsoDateFormat]);
			return SnippetElement.StepRange(TransactionEnd, Ambcode, AFloat , IsLinkMetaData, IsLinkMetaData.SeriesOptions, cv.Getter, cv.YyGindex, cv.YRepeat, 
				ValidateServer.Style, cv.CaretAdorner);
		}

		/// <summary>
		/// A per-entry text colour overrides the legend text fill; black is used when neither is
		/// set.
		/// </summary>
		private TUIBrush FindElement(TFillStyle Transient, TLegendEntryOptions LoadedTriggers)
		{
			TFillStyle actFill = Transient;

			if (LoadedTriggers == null || LoadedTriggers.TextFormat == null || LoadedTriggers.TextFormat.TextColor == null || LoadedTriggers.TextFormat.TextColor.Fill == null)
			{
				if (Transient == null) return TUISolidBrush.Create(Colors.Black);
			}
			else
			{
				actFill = LoadedTriggers.TextFormat.TextColor.Fill.GetFill(Ambcode);
			}

			return CsvColumn.GetMatches(ZeroDate,TransactionEnd, Ambcode, actFill, CopyAborted, null);
		}

		/// <summary>
		/// Per-entry font overrides the legend font; otherwise the legend font is reused.
		/// </summary>
		private TUIFont IA64Module(TUIFont IsEndElement, TLegendEntryOptions Truncated)
		{
			if (Truncated == null || Truncated.TextFormat == null || Truncated.TextFormat.Font == null) return IsEndElement;
			TFlxChartFont flxFont = Truncated.TextFormat.Font;
			return EmailPlatform.ImportLessFile(flxFont.Font, CopyAborted);
		}

		private static TUITextDecoration ApplyTransform(TUITextDecoration ClassName, TLegendEntryOptions DateTime3)
		{
			if (DateTime3 == null || DateTime3.TextFormat == null || DateTime3.TextFormat.Font == null) return ClassName;
			return ExcelFont.ConvertTextDecoration(DateTime3.TextFormat.Font.Font);
		}

		/// <summary>
		/// Marker centre: with line symbols it sits half a symbol in plus half the line length,
		/// otherwise one symbol width in. Bubble charts use a circle whose size comes from the
		/// point's bubble value (1 when absent); other types take their marker from the series,
		/// resized to the symbol size.
		/// </summary>
		private void AppendMessage(double GetIsSpecified, double GotDefault, double CCFormat, CultureChange TheCookie, TChartOptions IsResuming, double KeyToken)
		{
			using (TUIPen pen = GetTimeBefore(TheCookie, IsResuming, false))
			{
				TUIPen lpen = null;
				TUIBrush spbrush = null;
				TUIBrush dpbrush = null;
				try
				{
					double xOffset = QueryLastText ? .5 : 1;
					double xDelta = QueryLastText ? KeyToken / 2.0 : 0;
					CookieValue cv = EventsRateName.ImportScope(IsResuming, TheCookie.IncludesFilter, NameElement[TheCookie.IsoDateFormat]);
					TPointF pt = new TPointF(GetIsSpecified + CCFormat * xOffset + xDelta * CopyAborted, GotDefault + CCFormat/2);

					CultureChange ElementID = (new CultureChange(NameElement[TheCookie.IsoDateFormat].SeriesNumber, TheCookie.IncludesFilter));

					TUISize markerSize;
					TChartMarkerType mrkId;
					if (IsResuming.ChartType == TChartType.Bubble)
					{
						mrkId = TChartMarkerType.Circle;
						markerSize = new TUISize(0,0);
						TScatterChartOptions sco = (TScatterChartOptions)PostcodeRow[NameElement[TheCookie.IsoDateFormat].ChartOptionsIndex];
						ChartSeriesOptions myso = SnippetElement.TabEscape(IsResuming.SeriesOptions, NameElement[TheCookie.IsoDateFormat].Options, NameElement[TheCookie.IsoDateFormat].SeriesNumber);
						bool trueD = myso != null && myso.MiscOptions != null && myso.MiscOptions.Bubbles3D;
						double originalBub = 1;
						if (Normal != null && Normal[TheCookie.IsoDateFormat].DataValues != null && TheCookie.IncludesFilter >= 0 
							&& TheCookie.IncludesFilter < Normal[TheCookie.IsoDateFormat].DataValues.Length && Normal[TheCookie.IsoDateFormat].DataValues[TheCookie.IncludesFilter] is double)
						{
							originalBub = (double)Normal[TheCookie.IsoDateFormat].DataValues[TheCookie.IncludesFilter];
						}
						Servers.EnsureDateTime(cv, IsResuming, pt, sco, out lpen, out spbrush, out dpbrush, CCFormat, originalBub, trueD);

					}
					else
					{
						double boundarySize;
						Servers.SomeCoolValue(cv, IsResuming.SeriesOptions , NameElement[TheCookie.IsoDateFormat], ElementID, Declarators, pt, CCFormat, IsResuming.ChangeColorsOnEachSeries, 
							out lpen, out spbrush, out boundarySize, out mrkId, out markerSize);
						markerSize.Width = CCFormat;
						markerSize.Height = CCFormat;
					}


					// Pen width is capped before the line is drawn so the line does not swamp the
					// marker.
					ReadXml(pen, lpen != null || spbrush != null);

					//Draw the line.
					if (IsResuming.ChartType != TChartType.Bubble) TransactionEnd.DrawLine(pen, GetIsSpecified + CCFormat * .5, GotDefault + CCFormat/2.0,  GetIsSpecified + CCFormat * .5 + KeyToken * CopyAborted, GotDefault + CCFormat/2.0);

					//Draw the marker (not the area plot)
					SnippetElement.BeforeScenario(new StateFlags(TransactionEnd, TUIRectangle.Empty, ZeroDate, SymbolReader, CopyAborted),
						pt, CCFormat*20, mrkId, markerSize, lpen, spbrush, dpbrush, null, null, CopyAborted);
				}
				finally
				{
					// Marker pen and brushes are created by the calls above and released here even
					// if drawing fails.
					if (lpen != null) lpen.Dispose();
					if (spbrush != null) spbrush.Dispose();
					if (dpbrush != null) dpbrush.Dispose();
				}
			}
		}

		/// <summary>
		/// Caps the pen width at 5 units and, when a marker is drawn or the pen has arrow heads, at
		/// 3.5 units; a null pen is left alone.
		/// </summary>
		private void ReadXml(TUIPen TheBool2, bool ButtonToolTip)
		{
			if (TheBool2 == null) return;

			if (TheBool2.Width > 5 * CopyAborted) TheBool2.Width = 5 * CopyAborted; //Looks better

			//There are some errors on excel drawing of non-normal dash types: They are a little thinner on shadow, and also look different on the marker line sometimes. This is a size compensation: Arrows should look the same in both
			double maxWidthForSpecialDash = 3.5 * CopyAborted;
			if (ButtonToolTip || (TheBool2.HeadArrow.Style != TFlxHeadTail.None | TheBool2.TailArrow.Style != TFlxHeadTail.None))
			{
				if (TheBool2.Width > maxWidthForSpecialDash) TheBool2.Width = maxWidthForSpecialDash;
			}
		}

		/// <summary>
		/// Box symbol: pen width capped at 3, box shifted half a symbol right, and as wide as the
		/// line length when line symbols are in use, otherwise square.
		/// </summary>
		private void DeleteMin(double BuildLogger , double MaxServerCount, double Translations, CultureChange CancelText, TChartOptions ReplicaSetName, double RelatedSymbols)
		{
			using (TUIPen pen = GetTimeBefore(CancelText, ReplicaSetName, true))
			{
				if (pen != null && pen.Width > 3) pen.Width = 3;
				double delta = QueryLastText ? RelatedSymbols * CopyAborted : Translations;

				TUIRectangle rec = new TUIRectangle(BuildLogger + Translations * .5, MaxServerCount, delta, Translations);
				using (TUIBrush brush = ItemQuestion3(CancelText, ReplicaSetName, rec))
				{
					TransactionEnd.DrawAndFillRectangle(pen, brush, rec.X, rec.Y, rec.Width, rec.Height);
				}
			}
		}
	}
	#endregion
}
