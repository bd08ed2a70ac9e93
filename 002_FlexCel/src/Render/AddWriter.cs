/*
 * Lays out and draws the text labels of a chart, both per-point data labels and stand-alone labels
 * anchored in the plot area. ApplyInputType is the entry point: stand-alone labels go through
 * DualIdentifier, and each series' data labels go through StoreNonce. Both paths end in
 * PutConvention, which builds the text with OnRender and IsComImport, measures it, places the box
 * with EvaluateTest, and may re-place automatically positioned labels around a marker region and
 * inside MimeTypes. It then draws the frame and text, and can draw a leader line through
 * BinaryGcd. One MongoOp is shared by all labels of a series so each placement can see the boxes
 * recorded before it. The canvas, Skydrive and the MimeTypes area can be swapped between draws
 * with DrawText and TestOneSymbol.
 */
using System;
using FlexCel.Core;
using System.Drawing;

namespace FlexCel.Render
{
	internal class AddWriter: GeoNearHit 
	{
		/// <summary>
		/// Series of the chart, indexed by series number; every lookup below bounds-checks the
		/// index against its length first.
		/// </summary>
		internal  ChartSeries[] SubmitButton; 

        /// <summary>
        /// Used only when a label has axis-set options (KnownTypeCode) to adjust the anchor and
        /// text bounds; DrawText can replace it.
        /// </summary>
        private LeafTypeServer Skydrive;
        internal const double PageSize = 5d;

		/// <summary>
		/// Hands the shared rendering context to the base class and keeps the series array and the
		/// LeafTypeServer for label drawing.
		/// </summary>
		internal AddWriter(MvxRequestedBy HasFixedSize, ExcelFile IsFull, EmittedLinkTo NestedDocument, ExcelChart ProductName, TUIRectangle Handlers, OtherSource Mechanism,
            double HasChanged, TChartOptions[] LongPrimitiveN, ChartSeries[] IsLcid, LeafTypeServer ParsedFile)
			: base(HasFixedSize, IsFull, NestedDocument, ProductName, Handlers, Mechanism, HasChanged, LongPrimitiveN)
		{
			this.SubmitButton = IsLcid;
            this.Skydrive = ParsedFile;
		}

		/// <summary>
		/// Draws every label in two stages: first the labels not tied to data points, then the data
		/// labels of each series. The per-series labels may be drawn in two passes, as described
		/// below.
		/// </summary>
		internal void ApplyInputType(TDataLabel[] HasReturnLabel, WebHost SystemFlags, APersistentSet[] IsGuid, APersistentSet[] Counter9)
		{
			if (HasReturnLabel != null)
			{
				for (int i = 0; i < HasReturnLabel.Length; i++)
				{
					// Labels linked to anything other than a data label are drawn as stand-alone
					// text anchored in the area.
					if (HasReturnLabel[i].LinkedTo != TLinkOption.DataLabel) 
					{
						DualIdentifier(HasReturnLabel[i]);
						continue;
					}
				}
			}
			for (int seriesIndex = 0; seriesIndex < SubmitButton.Length; seriesIndex++) 
			{
				EffectsManager labels = SystemFlags.GetFilesIn(seriesIndex, SubmitButton[seriesIndex].ChartOptionsIndex);
				if (labels != null)
				{
					// A fresh MongoOp per series, so boxes recorded for one series' labels don't
					// affect another series.
					MongoOp lm = new MongoOp();
					// Starts one past the last index, so when no split point is found the reverse
					// loop below runs zero times.
					int Attempts = labels.AppendLink + 1;
					for (int i = 0; i <= labels.AppendLink; i++)
					{
						MsgMessage l = labels[i];
						// The forward pass stops at the first label whose point lies left of its
						// Toplevel GenericParam. For example, with AppendLink 4 and a split at i =
						// 2, labels 0 and 1 are drawn forward and labels 4, 3, 2 are drawn in
						// reverse.
						if (l != null && l.Toplevel != null && l.StandAloneSig.X < l.Toplevel.GenericParam)
						{
							Attempts = i;
							break;
						}

						StoreNonce(seriesIndex, l, lm, i, true);
					}

					// TestMaxKey is called on the shared MongoOp only when a split happened,
					// between the two passes.
					if (Attempts <= labels.AppendLink) lm.TestMaxKey();
					// The reverse pass includes the split label itself and passes false as the
					// last flag, which reaches MongoOp.EmptyIf through PutConvention.
					for (int i = labels.AppendLink; i >= Attempts; i--)
                    {
                        MsgMessage l = labels[i];
						StoreNonce(seriesIndex, l, lm, i, false);
					}
				}
			}
		}

		/// <summary>
		/// Filters out null labels, deleted labels and labels whose series index is past the series
		/// array. It then forwards the label's geometry, value and placement data to PutConvention
		/// with the default label font.
		/// </summary>
		private	void StoreNonce(int IsOptional, MsgMessage IndexName, MongoOp TimedOut, 
            int DroppedDups, bool SessionType)
		{
			if (IndexName != null && !IndexName.CommitTimeout.LabelOptions.Deleted && IndexName.CommitTimeout.SeriesIndex < this.SubmitButton.Length)
			{
				TFlxChartFont DefaultLabelFont = CommandCaches.DefaultLabelFont;
				int Matrix = IndexName.CommitTimeout.SeriesIndex;
				// A negative series index on the label means "use the series being iterated".
				if (Matrix < 0) Matrix = IsOptional;
                PutConvention(IndexName.CommitTimeout, Matrix, SubmitButton[IsOptional].ChartOptionsIndex, IndexName.IndexDelegate, DroppedDups, IndexName.DateTimeN,
                    IndexName.TheSecondChain, IndexName.Catalog, IndexName.Castclass, IndexName.UsersColumns, 
                    IndexName, IndexName.StartOnLoad, IndexName.Derived, DefaultLabelFont, TimedOut, SessionType);
			}
		}

        /// <summary>
        /// Builds the label's display text, or returns null when nothing should be shown.
        /// PutConvention treats a null result as "draw nothing".
        /// </summary>
        internal TRichString OnRender(APersistentSet TypeOfParsing, TDataLabel TypeCharacter, int IsCount, int EndColor, int FieldType, double PersistCommit)
		{
            TChartType ChartType = TChartType.Bar;
			// Falls back to Bar when there are no per-options chart types or the index is out of
			// range. IsComImport uses the chart type to decide how #N/A is shown.
			if (CombinedFlags != null && EndColor < CombinedFlags.Length) ChartType = CombinedFlags[EndColor].ChartType;

			TLabelDataValue labelType = TypeCharacter.LabelOptions.DataType;
			switch (labelType)
			{
				case TLabelDataValue.Manual:
					object[] v = TypeCharacter.LabelValues;
					// Manual labels use only the first stored value; a rich string is returned as
					// is, anything else is formatted.
					if (v == null || v.Length == 0) return null;
					TRichString rs = v[0] as TRichString;
					if (rs != null) return rs;
					return IsComImport(v[0], TypeCharacter.NumberFormat, ChartType);

				case TLabelDataValue.SeriesInfo:
        
					if (TypeCharacter.LinkedTo == TLinkOption.ChartTitle) //Ignore separator, show nothing, etc. for chart title;
					{
						object val = null;
						if (IsCount >= 0 && IsCount < SubmitButton.Length) val = SubmitButton[IsCount].TitleValue;
						if (val != null) 
						{
							string format = String.Empty;
							// Title text is formatted with an empty format string, ignoring the
							// label's number format.
							return IsComImport(val, format, ChartType);
						}
						else return null;
					}

					// Pieces are joined with "; " unless the label defines its own separator; no
					// separator is added before the first piece.
					TRichString Separator = new TRichString("; ");
					if (TypeCharacter.LabelOptions.Separator != null) Separator = new TRichString(TypeCharacter.LabelOptions.Separator);

					TRichString tot = null;

					if (TypeCharacter.LabelOptions.ShowSeriesName)
					{
						if (tot == null) tot = new TRichString();
						else tot += Separator;
						object name = null;
						// The series name is resolved from the series title value and series
						// number. If formatting it gives null, the whole label is dropped.
						if (IsCount >= 0 && IsCount < SubmitButton.Length) name = Launchpad3.FindActions(SubmitButton[IsCount].TitleValue, SubmitButton[IsCount].SeriesNumber);
						if (name != null) 
						{
							string format = BlueFixture.OnTextCopied(String.Empty, null, TypeOfParsing);
                            TRichString NameRs = IsComImport(name, format, ChartType);
							if (NameRs == null) return null;
							tot += NameRs;
						}
					}
					if (TypeCharacter.LabelOptions.ShowCategories)
					{
						if (tot == null) tot = new TRichString();
						else tot += Separator;
						if (IsCount >= 0 && IsCount < SubmitButton.Length)
						{
							object[] CatValues = SubmitButton[IsCount].CategoriesValues;
							object addr = null;
							if (CatValues != null)
							{
								// Category text comes from the cached category values when they
								// exist.
								if (FieldType >= 0 && FieldType < CatValues.Length) addr = CatValues[FieldType];
							}
							else
							{
								string  Format2;
                                TUIColor Col2 = TUIColor.Empty;
								// Without cached categories the text is fetched by point index
								// from ConstKey.AssetRewrite; the colour output is discarded.
								ConstKey.AssetRewrite(TypeOfParsing, FieldType, 1, out Col2/*Ignored*/, out Format2);
								addr = Format2;
							}
							if (addr != null)
							{
								string[] formats = SubmitButton[IsCount].CategoriesFormats;
								string DefaultCatFormat = null;
								if (formats != null && FieldType >= 0 && FieldType < formats.Length) DefaultCatFormat = formats[FieldType];

								string targetType = null;
								// When percents are shown, categories get no number format at all;
								// otherwise the label format is combined with the category format.
								if (!(TypeCharacter.LabelOptions.ShowPercents)) targetType = BlueFixture.OnTextCopied(TypeCharacter.NumberFormat, DefaultCatFormat, TypeOfParsing);

                                TRichString CatRs = IsComImport(addr, targetType, ChartType);
								if (CatRs == null) return null;
								tot += CatRs;
							}
						}
					}
					bool ShowValues = TypeCharacter.LabelOptions.ShowValues;
					// When percents are shown and the percent is exactly 0, the value is formatted
					// even if values are hidden. A null value result (such as an empty cell that
					// is not plotted) then suppresses the whole label.
					if (ShowValues || (TypeCharacter.LabelOptions.ShowPercents && PersistCommit == 0))
					{
						if (ShowValues)
						{
							if (tot == null) tot = new TRichString();
							else tot += Separator;
						}
						if (IsCount >= 0 && IsCount < SubmitButton.Length)
						{
							object[] DataValues = SubmitButton[IsCount].DataValues;
							if (DataValues != null && FieldType >= 0 && FieldType < DataValues.Length)
							{

								string Format = null;
								string[] formats = SubmitButton[IsCount].DataFormats;
								if (formats != null && FieldType >= 0 && FieldType < formats.Length) Format = formats[FieldType];

								string targetType = null;
								if (!(TypeCharacter.LabelOptions.ShowPercents)) targetType = BlueFixture.OnTextCopied(TypeCharacter.NumberFormat, Format, TypeOfParsing);
								
								TRichString DataRs = IsComImport(DataValues[FieldType], targetType, ChartType);
								if (DataRs == null) return null;
								if (ShowValues) tot += DataRs;
							}
						}
					}
					if (TypeCharacter.LabelOptions.ShowPercents)
					{
						if (tot == null) tot = new TRichString();
						else if (TypeCharacter.LabelOptions.ShowCategories && !TypeCharacter.LabelOptions.ShowValues) tot += new TRichString("\n");
						else tot += Separator;
						string targetType = BlueFixture.OnTextCopied(TypeCharacter.NumberFormat, null, TypeOfParsing);
						// Percent uses "0%" when the label has no number format; for example 0.25
						// becomes "25%".
						if (targetType == null || targetType.Length == 0) targetType = "0%";
						TRichString PctRs = IsComImport(PersistCommit, targetType, ChartType);
						if (PctRs == null) return null;
						tot += PctRs;
					}
					// Null when no piece was selected, since tot is only created when a piece is
					// added.
					return tot;

				default: return null;
			}
		}

		/// <summary>
		/// Formats one value for a label. Null values follow the chart's empty-cell setting. Error
		/// values other than #N/A are shown as 0. #N/A hides the label except on bar charts, where
		/// the error value itself is formatted.
		/// </summary>
		private TRichString IsComImport(object Address, string IsEndTag, TChartType IsPositive)
		{
            TUIColor AltColor = TUIColor.Empty;
			bool IsBar = IsPositive == TChartType.Bar;

			if (Address == null)
			{
				// Any other empty-cell mode falls through and formats the null value directly.
				switch (CommandCaches.PlotEmptyCells)
				{
					case TPlotEmptyCells.NotPlotted:
						return null;
					case TPlotEmptyCells.Zero:
						return TFlxNumberFormat.FormatValue(0, IsEndTag, ref AltColor, ColBegin);
				}
			}
			if (Address is TFlxFormulaErrorValue)
			{
				TFlxFormulaErrorValue Err = (TFlxFormulaErrorValue)Address;
				if (Err == TFlxFormulaErrorValue.ErrNA)
				{
					if (!IsBar) return null;
				}
				else return TFlxNumberFormat.FormatValue(0, IsEndTag, ref AltColor, ColBegin);
			}

			return TFlxNumberFormat.FormatValue(Address, IsEndTag, ref AltColor, ColBegin);
		}

		/// <summary>
		/// Positions a box from the label's X and Y, given in 1/4000 of the area. For example, area
		/// Left 0, Width 400 and X 1000 give Left 100. Width and height are taken from the
		/// arguments.
		/// </summary>
		private TUIRectangle ResolveDialect(TDataLabel ServicePath, double Mapped3, double SearchFor)
		{
            TDataLabelPosition Position = ServicePath.LabelOptions.Position;
			return new TUIRectangle(
				MimeTypes.Left + MimeTypes.Width * ServicePath.TextOptions.X / 4000.0, 
				MimeTypes.Top + MimeTypes.Height * ServicePath.TextOptions.Y / 4000.0, Mapped3, SearchFor);
		}

		/// <summary>
		/// A label's default width is one fifth of the given rectangle's width.
		/// </summary>
		internal static double CompareSelect(TUIRectangle NoElement) {return NoElement.Width / 5;}
		/// <summary>
		/// Same 1/4000 placement as ResolveDialect, but relative to the given rectangle, with a
		/// fifth of its width and its full height.
		/// </summary>
		internal static TUIRectangle AddGlobalValue(TUIRectangle IsDisplayClass, TDataLabel FullJobName) 
		{
			return new TUIRectangle(
				IsDisplayClass.Left + IsDisplayClass.Width * FullJobName.TextOptions.X / 4000.0, 
				IsDisplayClass.Top + IsDisplayClass.Height * FullJobName.TextOptions.Y / 4000.0,
                CompareSelect(IsDisplayClass),
				IsDisplayClass.Height);
		}


        /// <summary>
        /// Only for the MDPARENT mode, and only when ProfileValues is false, moves the label point
        /// by an offset in thousandths of WholeSalePrice. It then clamps the point into JobTitle
        /// and returns true; every other mode returns false. Example: factor 1, width 200, X1 250
        /// moves X by 50.
        /// </summary>
        internal static bool CopyMetaData(TUIRectangle JobTitle, TUIRectangle WholeSalePrice, MsgMessage OwnerEmail, 
    bool ProfileValues, double EmptyGuid, double XrdElements)
		{
			TChartLabelPosition ArrowPos = OwnerEmail.CommitTimeout.TextOptions.Position;

			switch (ArrowPos.TopLeftMode) 
			{
				case TChartLabelPositionMode.MDPARENT:
					if (ProfileValues) return false;
					OwnerEmail.IndexDelegate.X += EmptyGuid * WholeSalePrice.Width * (ArrowPos.X1)/1000;
					if (OwnerEmail.IndexDelegate.X < JobTitle.X) OwnerEmail.IndexDelegate.X = JobTitle.X;
					if (OwnerEmail.IndexDelegate.X > JobTitle.Right) OwnerEmail.IndexDelegate.X = JobTitle.Right;

					OwnerEmail.IndexDelegate.Y += XrdElements * WholeSalePrice.Height * (ArrowPos.Y1)/1000;
					if (OwnerEmail.IndexDelegate.Y < JobTitle.Y) OwnerEmail.IndexDelegate.Y = JobTitle.Y;
					if (OwnerEmail.IndexDelegate.Y > JobTitle.Bottom) OwnerEmail.IndexDelegate.Y = JobTitle.Bottom;
					return true;
				case TChartLabelPositionMode.MDFX:
				case TChartLabelPositionMode.MDABS:
				case TChartLabelPositionMode.MDKTH:
				case TChartLabelPositionMode.MDCHART:
				default: 		
					return false;
			}
			
		
		}


		/// <summary>
		/// Draws a label that has no data point: it is placed from its own X and Y and given the
		/// full area height. Its data index, value and alignment factors are all 0.
		/// </summary>
		internal void DualIdentifier(TDataLabel DoToken)

		{
			if (DoToken == null) return;
			if (DoToken.LabelOptions != null && DoToken.LabelOptions.Deleted) return;

			TUIRectangle IsSizeClass = ResolveDialect(DoToken, MimeTypes.Width, MimeTypes.Height);
			IsSizeClass.Width = MimeTypes.Right - IsSizeClass.Left; //Title always grows to the right only.
			MongoOp TerIsUser = new MongoOp();
			// BlockIdPrefix and SizeElement stop PutConvention from replacing the width and height
			// set above. The zero factors mean EvaluateTest doesn't shift the anchor.
			PutConvention(DoToken, DoToken.SeriesIndex, 0, IsSizeClass, 0, 0, HoganPipeline.BlockIdPrefix, ExportSym.SizeElement, 0, 0, 
				null, null, null, null, TerIsUser, true);

		}

        /// <summary>
        /// Draws one label: it builds the text, measures it, places the box, and optionally
        /// re-places it and keeps it inside MimeTypes. It then draws the frame and text, and
        /// possibly a leader line. Returns early with nothing drawn if the label is null, the text
        /// is null or there are no text lines.
        /// </summary>
        internal void PutConvention(TDataLabel IsPInvokeImpl, int PropertyName, int ParentControl, TUIRectangle Classification, int Unacknowledged, double AfterRequest,
   HoganPipeline InsertMode, ExportSym Arbiters, double Policies, double CorEval, MsgMessage ExceptionInfo, APersistentSet ProfileName,
   APersistentSet ChildPopup, TFlxChartFont CtorParams, MongoOp HeaderView, bool Secondaries)
		{
			if (IsPInvokeImpl == null) return;

			int Rotation = 0;
			// Unless the modes say otherwise, width becomes a fifth of the area width and height
			// the full area height.
			if (InsertMode != HoganPipeline.BlockIdPrefix) Classification.Width = CompareSelect(MimeTypes);
			if (Arbiters != ExportSym.SizeElement) Classification.Height = MimeTypes.Height;

			THFlxAlignment ArgumentRange = THFlxAlignment.center;
			TVFlxAlignment EmbedsCover = TVFlxAlignment.center;
			if (IsPInvokeImpl.TextOptions != null)
			{
				ArgumentRange = IsPInvokeImpl.TextOptions.HAlign;
				EmbedsCover = IsPInvokeImpl.TextOptions.VAlign;
				Rotation = IsPInvokeImpl.TextOptions.Rotation;
			}

			bool IsSwitch;
			TUIFont DefCatFont;
			TUITextDecoration Decoration;
			
			if (IsPInvokeImpl.TextOptions != null && IsPInvokeImpl.TextOptions.Font != null) //This one always overrides
			{
				DefCatFont = Escape.LoadNameIndex(IsPInvokeImpl.TextOptions.Font.Font, IsPInvokeImpl.TextOptions.Font.Scale * EmSize);
                Decoration = ExcelFont.ConvertTextDecoration(IsPInvokeImpl.TextOptions.Font.Font);
			}
			else
			{
				TFlxChartFont defFont = CommandCaches.DefaultLabelFont;
				if (CtorParams != null) defFont = CtorParams;

				// Without its own font, the label uses the caller's font, or the default label
				// font when none is given; either way it is scaled by EmSize.
				DefCatFont = Escape.LoadNameIndex(defFont.Font, defFont.Scale * EmSize);
                Decoration = ExcelFont.ConvertTextDecoration(defFont.Font);
			}

            // Series and options indices select the series values and chart type. The data index
            // picks the point, and AfterRequest is the percent value.
            LocalMinima DisplayType = new LocalMinima(OnRender(null, IsPInvokeImpl, PropertyName, ParentControl, Unacknowledged, AfterRequest), TFlxReadingOrder.Context);
			if (DisplayType.CurrentValue == null) return;

			double Direction = MARGINS.AsJson(Rotation, out IsSwitch, false);
			
			// Rotation comes back in degrees from MARGINS.AsJson; Sin and Cos are in radians and
			// feed the placement.
			double Sin = Math.Sin(Direction * Math.PI / 180);
			double Cos = Math.Cos(Direction * Math.PI / 180);

			LongLiteral IsUserDir = LongLiteral.StartOffset;
			WValue StandAlone = WValue.EndOfFile;

			bool AlignFlag;
			MARGINS.ToFloat64(ArgumentRange, ref IsUserDir, out AlignFlag);
			MARGINS.IsDelimiter(EmbedsCover, Direction, ref StandAlone);

			TUISize TextExtent;
			CecilLoader TextLines;
			MergeResult TextRuns;
			// Measures the text within the anchor rectangle, giving its extent, line breaks and
			// runs, which are reused for placement and drawing.
			EndpointModel.GetAndSet(HiddenFrame, Escape, EmSize, Classification, 0, true, Direction, IsSwitch, DisplayType, DefCatFont,
				null, out TextExtent, out TextLines, out TextRuns);
			if (TextLines.Count <= 0) return;

			double[] OffsetsX;
			double[] OffsetsY;
			TUIRectangle TextBounds;
			double Width;
			double Height;

            // First placement. The returned Width and Height are the offsets that move TextBounds
            // onto the shifted anchor; ReceiveAsync applies them.
            EvaluateTest(ref Classification, InsertMode, Arbiters, Policies, CorEval, EmbedsCover, AlignFlag,
                DisplayType, IsSwitch, Direction, Sin, Cos, TextExtent, TextLines,
                ref IsUserDir, StandAlone, out OffsetsX, out OffsetsY, out TextBounds, out Width, out Height);
            EndpointModel.ReceiveAsync(ref TextBounds, OffsetsX, OffsetsY, Width, Height);

            // Offsets are zeroed after each application so a later ReceiveAsync doesn't apply them
            // again.
            Width = 0; Height = 0;
            bool positionAdjusted = false;
            // An automatic label whose box isn't fully inside the marker's angular range is
            // re-placed. It uses the Toplevel's rectangle and its own alignment modes and factors.
            if (BucketSort(IsPInvokeImpl.LabelOptions.Position) &&
                ExceptionInfo != null && ExceptionInfo.Toplevel != null &&
                !AcquireChunk(
                    TextBounds, ExceptionInfo.Toplevel.GenericParam, ExceptionInfo.Toplevel.Associate,
                    ExceptionInfo.Toplevel.Commiting, ExceptionInfo.Toplevel.LocalIndex, ExceptionInfo.Toplevel.Attempts))
            {
                Classification = ExceptionInfo.Toplevel.FIsAliased;
                if (InsertMode != HoganPipeline.BlockIdPrefix)
                    Classification.Width = CompareSelect(MimeTypes);
                if (Arbiters != ExportSym.SizeElement)
                    Classification.Height = MimeTypes.Height;

                EvaluateTest(ref Classification, ExceptionInfo.Toplevel.ErrorException, ExceptionInfo.Toplevel.StreamIdIndex,                   
                    ExceptionInfo.Toplevel.ShortInlineVar, ExceptionInfo.Toplevel.ScanInterval, EmbedsCover, AlignFlag,
                    DisplayType, IsSwitch, Direction, Sin, Cos, TextExtent, TextLines,
                    ref IsUserDir, StandAlone, out OffsetsX, out OffsetsY, out TextBounds, out Width, out Height);
                EndpointModel.ReceiveAsync(ref TextBounds, OffsetsX, OffsetsY, Width, Height);
                Width = 0; Height = 0;

                positionAdjusted = true;
            }


            bool globalBoundsAdjusted = false;
            // The outer-bounds adjustment runs only for automatic labels that were re-placed
            // above, and only when the shared MongoOp asks for it.
            if (BucketSort(IsPInvokeImpl.LabelOptions.Position) && HeaderView.ReadMemory() && positionAdjusted)
            {
                if (HeaderView.MediaMixin2(TextBounds))
                {
                    HeaderView.EmptyIf(ExceptionInfo.Toplevel.GenericParam, ExceptionInfo.Toplevel.Associate, TextBounds, out Width, out Height,
                        Secondaries);

                    // Each move is cut so the box ends flush with the area edge. Example:
                    // TextBounds.X 10, move -30, area X 0 gives a move of -10.
                    if (TextBounds.X + Width < MimeTypes.X) Width = MimeTypes.X - TextBounds.X;
                    if (TextBounds.Y + Height < MimeTypes.Y) Height = MimeTypes.Y - TextBounds.Y;
                    if (TextBounds.Right + Width > MimeTypes.Right) Width = MimeTypes.Right - TextBounds.Right;
                    if (TextBounds.Bottom + Height > MimeTypes.Bottom) Height = MimeTypes.Bottom - TextBounds.Bottom;

                    //We don't want to move this title more than necessary to not overlap the marker, but we want it inside the outer border.
                    Classification.X += Width;
                    Classification.Y += Height;

                    globalBoundsAdjusted = true;
                    EndpointModel.ReceiveAsync(ref TextBounds, OffsetsX, OffsetsY, Width, Height);
                    Width = 0; Height = 0;
                }
            }
            // Records the final box in the shared MongoOp so labels drawn later in the series can
            // take it into account.
            HeaderView.EmitReadField(TextBounds);


			// && binds tighter than ||, so this runs when either axis set is present and has
			// KnownTypeCode set.
			if (ProfileName != null && ProfileName.KnownTypeCode || ChildPopup != null && ChildPopup.KnownTypeCode)
			{
				Skydrive.ToTimeStamp(ProfileName, ChildPopup, ref Classification);
            	Skydrive.EnsureLoaded(ProfileName, ChildPopup, ref TextBounds, ref OffsetsX, ref OffsetsY, TextLines, Sin, Cos);
			}

			// The frame is drawn before the text so the text appears on top of it.
			HashPublicKey(TextBounds, IsPInvokeImpl);

			TUIColor tc = Colors.Black;
			// Text is black unless the label defines a text colour.
			if (IsPInvokeImpl.TextOptions != null && IsPInvokeImpl.TextOptions.TextColor != null) tc = IsPInvokeImpl.TextOptions.TextColor.FgColor;
			HiddenFrame.EndpointForNew();
			EndpointModel.IndexerGetter(ColBegin, HiddenFrame,
				Escape, EmSize, true, ref Classification, ref MimeTypes, ref Classification, ref TextBounds, 0, ArgumentRange, EmbedsCover,
				Direction, tc, new Authorize(TFlxFontStyles.None), DisplayType, TextExtent, TextLines, 
                DefCatFont, Decoration, TextRuns, OffsetsX, OffsetsY, 1);
			HiddenFrame.FormatType();

			// | binds tighter than &&, so the leader line needs ExceptionInfo non-null with Order
			// set, and either a non-automatic position or a re-placed label.
			if (ExceptionInfo != null && ExceptionInfo.Order && !BucketSort(IsPInvokeImpl.LabelOptions.Position) | positionAdjusted)
			    BinaryGcd(ExceptionInfo, TextBounds, globalBoundsAdjusted, HeaderView);


		}

        /// <summary>
        /// True for the two automatic position kinds, the only ones eligible for re-placement.
        /// </summary>
        private bool BucketSort(TDataLabelPosition Dependencies)
        {
            return Dependencies == TDataLabelPosition.AutoPie ||
                Dependencies == TDataLabelPosition.Automatic;
        }


        //Calculates Width, Height, and places TextBounds.
        private void EvaluateTest(ref TUIRectangle SkipDbVerify, HoganPipeline CreditCard, ExportSym IsMatch, double NewImageHeight, double CurrentHeader, TVFlxAlignment ScheduledItems, bool Employees, LocalMinima IncludeDeleted, bool Credentials, double MissingElement, double InitLocals, double OwnerName, TUISize CalendarBase, CecilLoader HandlerName, ref LongLiteral IsCompound, WValue InfoLink, out double[] FirstInWins, out double[] OpenCount, out TUIRectangle NewLine, out double ExprClassName, out double MasterKey)
        {
            // Gets the text bounds and per-line offsets for the anchor rectangle.
            NewLine = EndpointModel.AsNamespaced(out FirstInWins, out OpenCount, IncludeDeleted, InfoLink, ref IsCompound, 0, MissingElement, SkipDbVerify, 0, CalendarBase, Employees, Credentials, InitLocals, OwnerName, HandlerName, ColBegin.Linespacing, ScheduledItems, false);
            // Padding of 2.5 horizontally and 1.25 vertically is included before the anchor shift,
            // so the frame surrounds the text.
            NewLine.Inflate(2.5, 1.25);

            ExprClassName = 0;
            // Brtrue shifts the anchor left by the full box width and BitsPerDigit by half.
            // Otherwise the shift is the width times NewImageHeight. Example: anchor X 100, bounds
            // Left 100, width 40 with Brtrue gives anchor X 60 and offset -40.
            switch (CreditCard)
            {
                case HoganPipeline.Brtrue:
                    ExprClassName = SkipDbVerify.Left - NewLine.Left - NewLine.Width;
                    SkipDbVerify.X -= NewLine.Width;
                    break;

                case HoganPipeline.BitsPerDigit:
                    ExprClassName = SkipDbVerify.Left - NewLine.Left - NewLine.Width / 2;
                    SkipDbVerify.X -= NewLine.Width / 2;
                    break;

                default:
                    ExprClassName = SkipDbVerify.Left - NewLine.Left - NewLine.Width * NewImageHeight;
                    SkipDbVerify.X -= NewLine.Width * NewImageHeight;
                    break;
            }

            MasterKey = 0;
            // The vertical counterpart: AssetFilenames shifts by the full height, InlineObjects by
            // half, otherwise by the height times CurrentHeader.
            switch (IsMatch)
            {
                case ExportSym.AssetFilenames:
                    MasterKey = SkipDbVerify.Top - NewLine.Top - NewLine.Height;
                    SkipDbVerify.Y -= NewLine.Height;
                    break;

                case ExportSym.InlineObjects:
                    MasterKey = SkipDbVerify.Top - NewLine.Top - NewLine.Height / 2;
                    SkipDbVerify.Y -= NewLine.Height / 2;
                    break;

                default:
                    MasterKey = SkipDbVerify.Top - NewLine.Top - NewLine.Height * CurrentHeader;
                    SkipDbVerify.Y -= NewLine.Height * CurrentHeader;
                    break;
            }
        }

        //returns true if all of the corners are inside a marker.
        public static bool AcquireChunk(TUIRectangle IsTableEntity, double ImagePath, double CausesDirty, double IncludeNdc, double Indices, double TextViewState)
        {
            // Stops at the first corner outside the angular range between Indices and
            // TextViewState around the point (ImagePath, CausesDirty).
            if (!HeaderMotion(ImagePath, CausesDirty, IsTableEntity.Left, IsTableEntity.Top, Indices, TextViewState)) return false;
            if (!HeaderMotion(ImagePath, CausesDirty, IsTableEntity.Right, IsTableEntity.Top, Indices, TextViewState)) return false;
            if (!HeaderMotion(ImagePath, CausesDirty, IsTableEntity.Left, IsTableEntity.Bottom, Indices, TextViewState)) return false;
            if (!HeaderMotion(ImagePath, CausesDirty, IsTableEntity.Right, IsTableEntity.Bottom, Indices, TextViewState)) return false;
                
            return true;
        }

        private static bool HeaderMotion(double FileSuffix, double CssRule, double IsMain, double LogOnMode, double FamilyName, double CanSeek)
        {
            // A corner exactly at the centre has no angle and counts as outside.
            if (FileSuffix == IsMain && CssRule == LogOnMode) return false;
            double Angle = DefineCtors(Math.Atan2(LogOnMode - CssRule, IsMain - FileSuffix), FamilyName, CanSeek);
            // Bounds are exclusive, so a corner exactly on a limit angle counts as outside.
            return Angle > FamilyName && Angle < CanSeek;
        }

        //put angle inside min and max
        private static double DefineCtors(double ListBox, double ReservedSeats, double ButtonToolTip)
        {
            // Adds 2π until the angle reaches the minimum, then subtracts while it exceeds the
            // maximum. Example: min 0, max π/2, angle -π/4 becomes 7π/4, then back to -π/4, which
            // lies below min and fails the check.
            double Result = ListBox;
            while (Result < ReservedSeats) Result += Math.PI * 2;
            while (Result > ButtonToolTip) Result -= Math.PI * 2;

            return Result;
        }

        /// <summary>
        /// Fills and outlines the box with the label's frame brush and pen; both are disposed right
        /// after the call.
        /// </summary>
        private void HashPublicKey(TUIRectangle Renderers, TDataLabel CurrentKey)
        {
            using (TUIBrush sb = BlueFixture.AllProperties(HiddenFrame, ColBegin, Renderers, CurrentKey.Frame, TUIColor.Empty))
            using (TUIPen pen = ConstKey.InsertEntity(CurrentKey.Frame, TUIColor.Empty))
            {
                HiddenFrame.SetHoleState(pen, sb, Renderers.X, Renderers.Y, Renderers.Width, Renderers.Height);
            }
        }

        private static double Filtered(TPointF ProjectItems, TPointF Counter2)
        {
            // Squared distance, compared directly so no square root is needed; (0,0) to (3,4)
            // gives 25.
            return (ProjectItems.X - Counter2.X) * (ProjectItems.X - Counter2.X) + (ProjectItems.Y - Counter2.Y) * (ProjectItems.Y - Counter2.Y);
        }

        /// <summary>
        /// Draws a leader line from the marker point to the nearest edge of the label box,
        /// optionally with a short bend near the box. Nothing is drawn when the point lies within
        /// the box's horizontal and vertical extents.
        /// </summary>
        private void BinaryGcd(MsgMessage MacKey, TUIRectangle TokenAccessKey, bool CopyId, MongoOp TypeId)
        {
            TPointF out1 = TPointF.Empty;
            TPointF in1 = TPointF.Empty;
            TPointF out2 = TPointF.Empty;
            TPointF in2 = TPointF.Empty;
            // For a box right of the point, the line meets the middle of its left edge. The bend
            // point sits 5 units toward the marker, clamped so it never passes the marker.
            if (TokenAccessKey.Left > MacKey.StandAloneSig.X)
            {
                out1 = new TPointF(TokenAccessKey.Left, (TokenAccessKey.Top + TokenAccessKey.Bottom) / 2);
                in1 = new TPointF(out1.X - 5, out1.Y);

                in1.X = SetObject(MacKey.StandAloneSig.X, out1.X, in1.X);
            }
            if (TokenAccessKey.Right < MacKey.StandAloneSig.X)
            {
                out1 = new TPointF(TokenAccessKey.Right, (TokenAccessKey.Top + TokenAccessKey.Bottom) / 2);
                in1 = new TPointF(out1.X + 5, out1.Y);

                in1.X = SetObject(MacKey.StandAloneSig.X, out1.X, in1.X);
            }
            // The vertical candidate works the same way on the top or bottom edge midpoint.
            if (TokenAccessKey.Top > MacKey.StandAloneSig.Y)
            {
                out2 = new TPointF((TokenAccessKey.Right + TokenAccessKey.Left) / 2, TokenAccessKey.Top);
                in2 = new TPointF(out2.X, out2.Y - 5);

                in2.Y = SetObject(MacKey.StandAloneSig.Y, out2.Y, in2.Y);
            }
            if (TokenAccessKey.Bottom < MacKey.StandAloneSig.Y)
            {
                out2 = new TPointF((TokenAccessKey.Right + TokenAccessKey.Left) / 2, TokenAccessKey.Bottom);
                in2 = new TPointF(out2.X, out2.Y + 5);

                in2.Y = SetObject(MacKey.StandAloneSig.Y, out2.Y, in2.Y);
            }
            TPointF PointTo;
            TPointF In;
            // TPointF.Empty marks an edge candidate that wasn't set.
            if (out1 == TPointF.Empty)
            {
                if (out2 == TPointF.Empty) return;
                PointTo = out2;
                In = in2;
            }
            else if (out2 != TPointF.Empty)
            {
                // With both candidates, the one ReadFieldRVA scores lower wins; on a tie the one
                // closer to the marker wins.
                int Seconds = TypeId.ReadFieldRVA(out1, MacKey.StandAloneSig);
                int MachineChunk = TypeId.ReadFieldRVA(out2, MacKey.StandAloneSig);

                if (Seconds < MachineChunk)
                {
                    PointTo = out1;
                    In = in1;
                }
                else if (Seconds > MachineChunk)
                {
                    PointTo = out2;
                    In = in2;
                }
                else
                {
                    if (Filtered(out1, MacKey.StandAloneSig) < Filtered(out2, MacKey.StandAloneSig))
                    {
                        PointTo = out1;
                        In = in1;
                    }
                    else
                    {
                        PointTo = out2;
                        In = in2;
                    }
                }
            }
            else
            {
                PointTo = out1;
                In = in1;
            }

            // The bend is kept only when the marker is farther from the bend point than the bend
            // point is from the edge.
            bool DoSegment = Filtered(MacKey.StandAloneSig, In) > Filtered(In, PointTo);

            // Unless the box was moved to fit the area, lines shorter than 14 EmSize are skipped.
            if (!CopyId && Filtered(PointTo, MacKey.StandAloneSig) < 14 * 14 * EmSize * EmSize)
                return;

            // Pen comes from the label's line settings and is disposed after drawing.
            using (TUIPen borderPen = ConstKey.PutIfAbsent(MacKey.DecimalInteger, null))
            {
                TPointF[] p = new TPointF[DoSegment ? 3 : 2];
                p[0] = MacKey.StandAloneSig;
                if (DoSegment)
                {
                    p[1] = In;
                    p[2] = PointTo;
                }
                else
                    p[1] = PointTo;

                HiddenFrame.IsTask(borderPen, p);
            }
        }

        /// <summary>
        /// Clamps HasSet between the marker coordinate and the edge coordinate. Example: marker
        /// 100, edge 103, candidate 98 returns 100.
        /// </summary>
        private double SetObject(double CurrentField, double WriteState, double HasSet)
        {
            if (CurrentField < WriteState)
            {
                if (HasSet > WriteState) return WriteState; //Don't cross over our "target" point.
                if (HasSet < CurrentField) return CurrentField; //Don't go past the marker.
            }
            else
            {
                if (HasSet > CurrentField) return CurrentField; //Don't go past the marker.
                if (HasSet < WriteState) return WriteState; //Don't cross over our "target" point.
            }

            return HasSet;
        }

		/// <summary>
		/// Replaces the canvas and the LeafTypeServer used by later drawing calls.
		/// </summary>
		internal void DrawText(EmittedLinkTo StartDate, LeafTypeServer Counter6)
		{
			this.HiddenFrame = StartDate;
            this.Skydrive = Counter6;
		}

		/// <summary>
		/// Replaces the area rectangle used for label placement, default widths and outer-bounds
		/// clamping.
		/// </summary>
		internal void TestOneSymbol(TUIRectangle DefaultKey)
		{
			MimeTypes = DefaultKey;
		}

	}
}
