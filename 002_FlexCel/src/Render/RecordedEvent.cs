/*
 * Renders printed pages from the layout state shared with the other part of this class. EnumLiftUp
 * prepares every print range, choosing one zoom and counting pages, before DoTest prints pages one
 * at a time. Each page draws the background, header and footer, and then four blocks: corner
 * titles, title rows, title columns and body. All blocks first get fills and cell text, then
 * gridlines, borders, shapes, hyperlinks and comments, and finally the headings and frame.
 * Horizontal and vertical borders are drawn as runs of equal style, with corners adjusted for line
 * widths and double lines. Header and footer codes are parsed twice, once to measure and once to
 * draw. DeepEquals renders a range to an image.
 */
using System;
using FlexCel.Core;
using System.IO;

namespace FlexCel.Render
{
	internal partial class RecordedEvent: StreamConsumer
	{
        /// <summary>
        /// Same as EnumLiftUp, discarding the chosen zoom.
        /// </summary>
        public void OnFocusItem(TypedArraySeq AssertMessage, TUIRectangle ReadSymbols, TUIRectangle FaultedReason, TXlsCellRange[] DefaultClosed, out TUIRectangle[] CommandTimeout, out int FSNormalize, out TXlsCellRange Output)
        {
            double a;
            EnumLiftUp(AssertMessage, ReadSymbols, FaultedReason, DefaultClosed, out CommandTimeout, out FSNormalize, out Output, out a);
        }

        /// <summary>
        /// Prepares all print ranges for printing. It returns each range's printable rectangle, the
        /// total page count, the first page's top-left cell and the zoom used. If ranges would
        /// choose different zooms, every range is redone at the smallest so that all pages share
        /// one scale.
        /// </summary>
        public void EnumLiftUp(TypedArraySeq Provenance, TUIRectangle ConceptId, TUIRectangle CopyState, TXlsCellRange[] ExpiredMessage, out TUIRectangle[] RawImage, out int Description, out TXlsCellRange RouteUrl, out double RenderResult)
		{
			Description = 0;
			RouteUrl = null;
			// Cached heading sizes are cleared because the zoom may change for each range.
			AddPartCommand();
			RawImage = new TUIRectangle[ExpiredMessage.Length];

			// One merged map and one per-range entry for each print range, indexed by position.
			MemberRole = new TimeOfDay[ExpiredMessage.Length];
			IconMargin = new SafeDictionary[ExpiredMessage.Length];
			int i = 0;
			RenderResult = -1;
			bool Push3 = false;
			foreach (TXlsCellRange Range in ExpiredMessage)
			{
				int LocalInfo;
				TXlsCellRange VmOps;
				TUIRectangle Transactions;

				AddPartCommand();
				// First pass: each range computes its own zoom. Once ranges are known to differ,
				// later ranges skip page counting because they will be redone.
				ClosePopup(Provenance, ConceptId, CopyState, out Transactions, Range, out LocalInfo, out VmOps, i, ExpiredMessage.Length, -1, !Push3);
				// Push3 records that two ranges chose different zooms, and RenderResult keeps the
				// smallest. Example: 0.8 and then 0.6 give Push3 true and RenderResult 0.6.
				if (RenderResult >= 0 && Html4Colors != RenderResult) Push3 = true;
				if (RenderResult < 0 || Html4Colors < RenderResult) RenderResult = Html4Colors;

				Description += LocalInfo;

				// The top-left cell of the first page of the first range is returned.
				if (i == 0) RouteUrl = VmOps;
				RawImage[i] = Transactions;
				++i;
			}

			// Second pass: every range is forced to the smallest zoom and its pages are counted
			// again.
			if (Push3)
			{
				i = 0;
                Description = 0;
				RouteUrl = null;
				foreach (TXlsCellRange Range in ExpiredMessage)
				{
					int LocalInfo;
					TXlsCellRange VmOps;
					TUIRectangle Transactions;

					AddPartCommand();
					ClosePopup(Provenance, ConceptId, CopyState, out Transactions, Range, out LocalInfo, out VmOps, i, ExpiredMessage.Length, RenderResult, true);

					Description += LocalInfo;

					if (i == 0) RouteUrl = VmOps;
					RawImage[i] = Transactions;
					++i;
				}
			}

			// A workbook with nothing to print throws instead of returning zero pages.
			if (Description == 0) FlxMessages.ThrowException(FlxErr.ErrNoPagesToPrint);

		}

        /// <summary>
        /// Drops the cached heading width and height. Call it whenever the zoom or the fonts
        /// change.
        /// </summary>
        private void AddPartCommand()
        {
            PhysicalPath = 0;
            Subscriptions = -1;
            YubicoPanel = 0;
        }

        /// <summary>
        /// Sets up print range DefaultClosed at index other: titles, Sections, target, metrics,
        /// merged map and printable rectangle. The zoom is computed when SpecificMergeFailureReason
        /// is negative and forced otherwise. When SpecificMergeFailure is true, it counts pages and
        /// builds the range's entry from the first page's size.
        /// </summary>
        private void ClosePopup(TypedArraySeq AssertMessage, TUIRectangle ReadSymbols, TUIRectangle FaultedReason, out TUIRectangle TypesMatch,
            TXlsCellRange DefaultClosed, out int count, out TXlsCellRange Nearest,
            int other, int Push, double SpecificMergeFailureReason, bool SpecificMergeFailure)
        {
            UdtSym SameEcho = CreateItems(DefaultClosed);
            Sections = FaultedReason;
            PrettyPrinter = AssertMessage;


            TestHex(DefaultClosed, other, Push);

            GetRoDataRVA(DefaultClosed, other);
            TypesMatch = ApplyMisfire(ReadSymbols);
            
            if (SpecificMergeFailureReason < 0)
            {
                DivisionByZero(DefaultClosed, ReadSymbols, TypesMatch, SameEcho);
            }
            else
            {
                Html4Colors = SpecificMergeFailureReason;
            }

            // Counts pages and records the first page's position and size. Example: a first page
            // ending at row 40 and column 8, for a range starting at A1, gives BuildKey 40 rows
            // and 8 columns.
            if (SpecificMergeFailure)
            {
                int PrintNumberOfHorizontalPages;
                int PrintNumberOfVerticalPages;
                TryMongo(DefaultClosed, TypesMatch, out PrintNumberOfHorizontalPages, out PrintNumberOfVerticalPages, SameEcho);
                count = PrintNumberOfHorizontalPages * PrintNumberOfVerticalPages;
                Nearest = new TXlsCellRange();
                Nearest.Left = DefaultClosed.Left;
                Nearest.Top = DefaultClosed.Top;

                int NotRequired;
                int may;
                DecodeBlob(DefaultClosed.Top, DefaultClosed.Left, out NotRequired, out may, DefaultClosed, TypesMatch, SameEcho);

                BuildKey(Push, DefaultClosed, NotRequired - DefaultClosed.Top + 1, may - DefaultClosed.Left + 1);
            }
            else
            {
                // Without counting, zero pages and an empty range are returned.
                count = 0;
                Nearest = new TXlsCellRange();
            }
        }

        /// <summary>
        /// Prints the next page of range LeaseId, using that range's printable rectangle from
        /// EnumLiftUp. An index past the last range raises an internal error.
        /// </summary>
        public void DoTest(TypedArraySeq FastModInsert, TUIRectangle IsReadonly, TXlsCellRange[] InnerText, int AllStreams,
            TUIRectangle[] Object2, int CreatedOnUtc, bool NumberToLimit, TXlsCellRange NameSuffix, ref int LeaseId)
        {
            if (LeaseId >= Object2.Length) FlxMessages.ThrowException(FlxErr.ErrInternal);
            ForMessage(FastModInsert, IsReadonly, InnerText,  AllStreams, Object2[LeaseId], CreatedOnUtc, NumberToLimit, NameSuffix, ref LeaseId);
		}

        /// <summary>
        /// Prints one page of range ParentNode whose top-left is SourceColumn's Top and Left. It
        /// fills in SourceColumn's Bottom and Right, then moves SourceColumn to the next page and
        /// steps ParentNode to the next range when this one is done. When WhileToken is false, the
        /// page is skipped without drawing.
        /// </summary>
        private void ForMessage(TypedArraySeq CorModule2, TUIRectangle HasDynamic, TXlsCellRange[] LineNumbers, int UseInlinePath, TUIRectangle EventSourcing,
            int NumberUpdated, bool WhileToken, TXlsCellRange SourceColumn, ref int ParentNode)
        {
            if (SendingLock == null) return;

            // Selects the merged map and the per-range entry for this range.
            InheritDemand = ParentNode;

            TXlsCellRange DefaultClosed = LineNumbers[ParentNode];

            TReferenceStyle OldRefStyle = OverflowAction.FormulaReferenceStyle;
            bool OldIgnoreTextFormula = OverflowAction.IgnoreFormulaText;
            try
            {
                // Formula text is printed in the sheet's reference style. Both workbook settings
                // are restored in the outer finally block.
                if (OverflowAction.OptionsR1C1) OverflowAction.FormulaReferenceStyle = TReferenceStyle.R1C1;
                else OverflowAction.FormulaReferenceStyle = TReferenceStyle.A1;

                OverflowAction.IgnoreFormulaText = !SendingLock.ShowFormulaText;

                UdtSym SameEcho = CreateItems(DefaultClosed);

                PrettyPrinter = CorModule2;
                PrettyPrinter.Locate();

                BehaviorTypes = SendingLock.PrintGridLines;
                NonDBFile = SendingLock.ShowFormulaText;
                OutputMode = SendingLock.GridLinesColor.ToColor(OverflowAction, Colors.LightGray);

                // Opens the drawing bracket that the inner finally block closes with
                // WriteDOSHeader.
                PrettyPrinter.TestOneSymbol();

                try
                {
                    // Clip rectangle: the printable area widened by 0.72 on each side, so lines on
                    // its edge are not cut.
                    TUIRectangle FlagDefault = TUIRectangle.FromLTRB(EventSourcing.Left - 0.72, EventSourcing.Top - 0.72,
                        EventSourcing.Right + 0.72, EventSourcing.Bottom + 0.72);

                    // Page rectangle in drawing units: the given values divided by 100 and
                    // multiplied by 72.
                    TUIRectangle ValueDefault = new TUIRectangle(
                        HasDynamic.Left / 100 * 72, HasDynamic.Top / 100 * 72,
                        HasDynamic.Width / 100 * 72, HasDynamic.Height / 100 * 72);

                    // Helper that draws charts and shapes with the current state.
                    ScriptServices NameToken = new ScriptServices(SendingLock, PrettyPrinter, Addition, Html4Colors, FlushTimer, BodyRegion, this);

                    // Fills SourceColumn's Bottom and Right with the last row and column of this
                    // page.
                    DecodeBlob(SourceColumn.Top, SourceColumn.Left, out SourceColumn.Bottom, out SourceColumn.Right, DefaultClosed, EventSourcing, SameEcho);

                    if (WhileToken)
                    {

                        OnKeywordRole.ZoomIn(SourceColumn);
                        try
                        {
                            if (HasGetHashCode) AddLocal(EventSourcing);

                            // Header and footer are drawn first, with the page as the clip.
                            GetMetaObject(ValueDefault, UseInlinePath, NumberUpdated, FlagDefault, ValueDefault);

                            if (SendingLock.SheetType == TSheetType.Chart)
                            {
                                TShapeProperties Advanced = new TShapeProperties();
                                Advanced.ShapeOptions = new TShapeOptionList();
                                // A chart sheet without a chart has nothing to draw.
                                if (OverflowAction.ChartCount < 1) return;
                                PrettyPrinter.TestColumns(ParentModel.CacheControl, null);
                                WackyPerson NameToken1 = new WackyPerson(PrettyPrinter, OverflowAction, Advanced, new AddressOne(PanoramaGroup.CachedReads, 0),
                                EventSourcing, 1, TClippingStyle.None);

                                NameToken.TestConcat(NameToken1, 1, Addition, false);
                                PrettyPrinter.TryGetRecord();
                            }
                            else
                            {
                                double TextArea = 0;
                                double CurrentContent = 0;



                                // TextArea is the height of the column-heading strip, and
                                // CurrentContent the width of the row-heading strip for the
                                // range's last row number.
                                if (SendingLock.PrintHeadings)
                                {
                                    TextArea = AddPropertyMap();
                                    CurrentContent = PutIfAbsent(DefaultClosed.Bottom);
                                }

                                double ReturnDefault = 0;
                                // When title rows show on this page, their height is reserved
                                // above the body.
                                if (SameEcho.AddFormField(SourceColumn.Top) > 0)
                                {
                                    ReturnDefault = PragmaWarning(SameEcho.TheRights, SameEcho.ProcessError(SourceColumn.Top) + 1);
                                }

                                double LatestRecord = 0;
                                // Title columns likewise reserve their width to the left of the
                                // body.
                                if (SameEcho.SetRowCells(SourceColumn.Left) > 0)
                                {
                                    LatestRecord = RequestStartup(SameEcho.PathName, SameEcho.UnmapField(SourceColumn.Left) + 1);
                                }

                                double QuantizeType = 0;
                                // Vertical centring uses half the space left after headings,
                                // titles and body. Example: 700 printable and 500 used give 100.
                                if (SendingLock.PrintVCentered)
                                {
                                    QuantizeType = TextArea + ReturnDefault + PragmaWarning(SourceColumn.Top, SourceColumn.Bottom + 1);
                                    QuantizeType = (EventSourcing.Bottom - EventSourcing.Top - QuantizeType) / 2;
                                }
                                // A positive Sections.Top moves the content up by its offset, in
                                // the same divided-by-100-times-72 units.
                                if (Sections.Top > 0) QuantizeType -= Sections.Top / 100 * 72;

                                double BackOption = 0;
                                if (SendingLock.PrintHCentered)
                                {
                                    BackOption = CurrentContent + LatestRecord + RequestStartup(SourceColumn.Left, SourceColumn.Right + 1);
                                    BackOption = (EventSourcing.Right - EventSourcing.Left - BackOption) / 2;
                                }
                                // Horizontal centring and the Sections.Left shift work the same
                                // way across the page.
                                if (Sections.Left > 0) BackOption -= Sections.Left / 100 * 72;

                                // Top-left corner of the title blocks; the body starts after the
                                // titles.
                                double RootNode = EventSourcing.Left + CurrentContent + BackOption;
                                double ByRemoteAddress = EventSourcing.Top + TextArea + QuantizeType;

                                // The four blocks are the corner where title rows meet title
                                // columns, title rows above the body columns, title columns beside
                                // the body rows, and the body itself. Title rectangles are
                                // extended by Transformers so they meet the body.
                                TUIRectangle ExportPEM = TUIRectangle.FromLTRB(RootNode, ByRemoteAddress, RootNode + LatestRecord + Transformers, ByRemoteAddress + ReturnDefault + Transformers);
                                TUIRectangle JobInternalCertificateData = TUIRectangle.FromLTRB(RootNode + LatestRecord, ByRemoteAddress + ReturnDefault, EventSourcing.Right + CurrentContent + BackOption, EventSourcing.Bottom + TextArea + QuantizeType);
                                TUIRectangle ConvertSecret = TUIRectangle.FromLTRB(RootNode + LatestRecord, ByRemoteAddress, EventSourcing.Right + CurrentContent + BackOption, ByRemoteAddress + ReturnDefault + Transformers);
                                TUIRectangle CheckForFactory = TUIRectangle.FromLTRB(RootNode, ByRemoteAddress + ReturnDefault, RootNode + LatestRecord + Transformers, EventSourcing.Bottom + TextArea + QuantizeType);

                                int HandlerFactory = SameEcho.ProcessError(SourceColumn.Top);
                                int HandlesEvents = SameEcho.UnmapField(SourceColumn.Left);

                                // Cell ranges of the four blocks. Title blocks take this page's
                                // rows or columns.
                                TXlsCellRange DebuggeeState = new TXlsCellRange(SameEcho.TheRights, SameEcho.PathName, HandlerFactory, HandlesEvents);
                                TXlsCellRange HasStubMessage = new TXlsCellRange(SameEcho.TheRights, SourceColumn.Left, HandlerFactory, SourceColumn.Right);
                                TXlsCellRange HandlerName = new TXlsCellRange(SourceColumn.Top, SameEcho.PathName, SourceColumn.Bottom, HandlesEvents);

                                // Shared by all blocks, so boundaries crossed by overflowing text
                                // are known when gridlines are drawn.
                                ParameterUtils SchemaSet = new ParameterUtils();

                                // Fills and text for all blocks come first, then borders and
                                // objects, so a later block's fill cannot cover an earlier block's
                                // borders. Empty title blocks are skipped.
                                if (DebuggeeState.RowCount > 0 && DebuggeeState.ColCount > 0) TestRename(ExportPEM, DebuggeeState, true, SchemaSet, NameToken, true);
                                if (HasStubMessage.RowCount > 0) TestRename(ConvertSecret, HasStubMessage, true, SchemaSet, NameToken, true);
                                if (HandlerName.ColCount > 0) TestRename(CheckForFactory, HandlerName, true, SchemaSet, NameToken, true);
                                // The body is always drawn. The last argument is true for title
                                // blocks, which also draw gridlines on their bottom and right
                                // edges.
                                TestRename(JobInternalCertificateData, SourceColumn, true, SchemaSet, NameToken, false);

                                if (DebuggeeState.RowCount > 0 && DebuggeeState.ColCount > 0) TestRename(ExportPEM, DebuggeeState, false, SchemaSet, NameToken, true);
                                if (HasStubMessage.RowCount > 0) TestRename(ConvertSecret, HasStubMessage, false, SchemaSet, NameToken, true);
                                if (HandlerName.ColCount > 0) TestRename(CheckForFactory, HandlerName, false, SchemaSet, NameToken, true);
                                TestRename(JobInternalCertificateData, SourceColumn, false, SchemaSet, NameToken, false);

                                // Headings and the outer frame are drawn last, over the cells.
                                BoxArg(FlagDefault, ValueDefault, BackOption, QuantizeType, SourceColumn, SameEcho, DefaultClosed.Bottom);



                            }
                        }
                        finally
                        {
                            OnKeywordRole.Reverse();
                        }
                    }

                    // Moves to the next page: across and then down with left-to-right order,
                    // otherwise down and then across.
                    if ((SendingLock.PrintOptions & TPrintOptions.LeftToRight) != 0)
                    {
                        SourceColumn.Left = SourceColumn.Right + 1;
                        if (SourceColumn.Left > DefaultClosed.Right)
                        {
                            SourceColumn.Left = DefaultClosed.Left;
                            SourceColumn.Top = SourceColumn.Bottom + 1;
                        }
                    }
                    else
                    {
                        SourceColumn.Top = SourceColumn.Bottom + 1;
                        if (SourceColumn.Top > DefaultClosed.Bottom)
                        {
                            SourceColumn.Top = DefaultClosed.Top;
                            SourceColumn.Left = SourceColumn.Right + 1;
                        }
                    }

                    // Past the end of the range, moves on to the next print range through the
                    // caller's index. After the last range, the index equals the range count.
                    if (SourceColumn.Top > DefaultClosed.Bottom || SourceColumn.Left > DefaultClosed.Right)
                    {
                        ParentNode++;
                        if (ParentNode < LineNumbers.Length)
                        {
                            SourceColumn.Top = LineNumbers[ParentNode].Top;
                            SourceColumn.Left = LineNumbers[ParentNode].Left;
                        }
                    }

                }
                finally
                {
                    // Closes the drawing bracket even when drawing fails.
                    if (PrettyPrinter != null) PrettyPrinter.WriteDOSHeader();
                }
            }
            finally
            {
                OverflowAction.IgnoreFormulaText = OldIgnoreTextFormula;
                OverflowAction.FormulaReferenceStyle = OldRefStyle;
            }
        }

        /// <summary>
        /// Tiles the sheet's background image over IsBoundary. Image pixels are scaled to the
        /// image's size in points and by the zoom; an image of zero width uses a factor of 1.
        /// </summary>
        private void AddLocal(TUIRectangle IsBoundary)
        {
            TXlsImgType PrintUrl;
            byte[] PagesXml = OverflowAction.GetSheetBackground(out PrintUrl);
            if (PagesXml != null && PagesXml.Length > 0)
            {
                using (MemoryStream ColModel7 = new MemoryStream(PagesXml))
                using (TUIImage Image = TUIImage.FromStream(ColModel7))
                {
                    double ScalingFactor = (Image.Width == 0)? 1: Image.WidthInPoints / Image.Width;
                    using (TUITextureBrush Brush = TUITextureBrush.Create(Image, MemberAccessor.LoadFullName(TFillType.Background, ref IsBoundary, Html4Colors * ScalingFactor, Image),
                        PrettyPrinter.AddNewJoin()))
                    {
                        PrettyPrinter.AsXmlDocument(Brush, IsBoundary);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the row and column headings with their labels and separators, then the outer
        /// frame. Title columns and title rows on this page get headings before the body's.
        /// </summary>
        private void BoxArg(TUIRectangle GameObject, TUIRectangle RequiredText, double RouteParam, double ImportFromFile, TXlsCellRange HasBounds, UdtSym ResetPalette, int LayoutNames)
		{

			bool Visible = SendingLock.PrintHeadings;
			TFlxFont TypeName = SendingLock.GetDefaultFontNormalStyle;

			TUIFont Cached = Addition.GetFullName(TypeName, Html4Colors);

			using (TUIPen Pen = TUIPen.Create(Colors.Black))
			{

				// Heading lines use a pen Rethrow wide, whatever the zoom.
				Pen.Width = Rethrow;

				// Column headings start after the row-heading strip.
				double Left = (Visible) ? PutIfAbsent(LayoutNames) : 0;
				Left += GameObject.Left + Rethrow + RouteParam;
				// The loop starts before HasBounds.Left by the number of title columns on this
				// page and maps those positions to the title columns. Example: Left 10 with two
				// title columns from 1 gives i=8 for column 1 and i=9 for column 2.
				for (int i = HasBounds.Left - ResetPalette.SetRowCells(HasBounds.Left); i <= HasBounds.Right; i++)
				{
					int CorFunction = i;
					if (i < HasBounds.Left) CorFunction = ResetPalette.PathName + (i - HasBounds.Left + ResetPalette.SetRowCells(HasBounds.Left));

                    double ColCepoint = Left + TestInt32(CorFunction);

					if (Visible)
					{

						// Clips to the heading cell and draws its left separator. If the cell is
						// wider than 0.072, it draws the centred label.
						PrettyPrinter.Setting(TUIRectangle.FromLTRB(Left - Rethrow, GameObject.Top + ImportFromFile, ColCepoint + Rethrow, GameObject.Top + ImportFromFile + AddPropertyMap() + Rethrow));
						PrettyPrinter.ShouldBeFalse(Pen, Left, GameObject.Top + ImportFromFile, Left, GameObject.Top + ImportFromFile + AddPropertyMap() + Rethrow);
						if ((ColCepoint - Left) > 0.072)
						{
							PrettyPrinter.Setting(TUIRectangle.FromLTRB(Left, GameObject.Top + ImportFromFile, ColCepoint, GameObject.Top + ImportFromFile + AddPropertyMap() + Rethrow));
							string CorModule2 = (OverflowAction.OptionsR1C1) ? CorFunction.ToString(System.Globalization.CultureInfo.CurrentCulture) : TCellAddress.EncodeColumn(CorFunction);

							TUISize FastModInsert = PrettyPrinter.CaretOpacity1(CorModule2, Cached, new TPointF(0, 0));
							double TextArea = FastModInsert.Width;

							PrettyPrinter.AppendCSS(CorModule2, Cached, PrettyPrinter.SingleEntry, (Left + ColCepoint - TextArea) / 2, GameObject.Top + ImportFromFile + AddPropertyMap(), TFlxReadingOrder.Context);
						}

					}
					Left = ColCepoint;
				}

				// Row headings start below the column-heading strip, and title rows are mapped
				// like title columns.
				double Top = (Visible) ? AddPropertyMap() : 0;
				Top += GameObject.Top + Rethrow + ImportFromFile;
				for (int i = HasBounds.Top - ResetPalette.AddFormField(HasBounds.Top); i <= HasBounds.Bottom; i++)
				{
					int TxMask = i;
					if (i < HasBounds.Top) TxMask = ResetPalette.TheRights + (i - HasBounds.Top + ResetPalette.AddFormField(HasBounds.Top));

                    double StreamType = Top + TrySetValue1(TxMask);

					if (Visible)
					{

						PrettyPrinter.Setting(TUIRectangle.FromLTRB(GameObject.Left + RouteParam, Top - Rethrow, GameObject.Left + RouteParam + PutIfAbsent(LayoutNames) + Rethrow, StreamType + Rethrow));
						PrettyPrinter.ShouldBeFalse(Pen, GameObject.Left + RouteParam, Top, GameObject.Left + RouteParam + PutIfAbsent(LayoutNames) + Rethrow, Top);

						if ((StreamType - Top) > 0.072)
						{
							PrettyPrinter.Setting(TUIRectangle.FromLTRB(GameObject.Left + RouteParam, Top, GameObject.Left + RouteParam + PutIfAbsent(LayoutNames) + Rethrow, StreamType));
							string TransformGA = TxMask.ToString(System.Globalization.CultureInfo.CurrentCulture);

							double FullPaths = PrettyPrinter.CaretOpacity1(TransformGA, Cached, new TPointF(0, 0)).Width;
							PrettyPrinter.AppendCSS(TxMask.ToString(System.Globalization.CultureInfo.CurrentCulture), Cached, PrettyPrinter.SingleEntry, GameObject.Left + RouteParam + (PutIfAbsent(LayoutNames) - FullPaths) / 2, StreamType, TFlxReadingOrder.Context);
						}
					}

					Top = StreamType;
				}

				// Restores the page clip before the outer lines.
				if (Visible || SendingLock.PrintGridLines) PrettyPrinter.Setting(RequiredText);

				if (Visible)
				{
					// Lines between the heading strips and the cells.
					PrettyPrinter.ShouldBeFalse(Pen, GameObject.Left + RouteParam + PutIfAbsent(LayoutNames) + Rethrow, GameObject.Top + ImportFromFile, GameObject.Left + PutIfAbsent(LayoutNames) + Rethrow + RouteParam, Top);
					PrettyPrinter.ShouldBeFalse(Pen, GameObject.Left + RouteParam, GameObject.Top + ImportFromFile + AddPropertyMap() + Rethrow, Left, GameObject.Top + AddPropertyMap() + Rethrow + ImportFromFile);
				}

				// Frame around headings and cells, drawn also when only gridlines are printed.
				if (Visible || SendingLock.PrintGridLines)
					PrettyPrinter.CreateSalt(Pen, GameObject.Left + RouteParam, GameObject.Top + ImportFromFile, Left - GameObject.Left - RouteParam, Top - GameObject.Top - ImportFromFile);
			}
		}

		/// <summary>
		/// Draws one block of cells. With DoubleN true it draws fills and cell text. With DoubleN
		/// false it draws gridlines and borders, then shapes, hyperlinks and comments.
		/// ProviderTypes adds the block's bottom and right gridlines.
		/// </summary>
		protected void TestRename(TUIRectangle SchedulerType, TXlsCellRange UseRegex, bool DoubleN, ParameterUtils CacheEnabled, ScriptServices CallZone, bool ProviderTypes)
		{
			// Clip rectangle: the block widened by 0.72.
			TUIRectangle BackgroundArea = TUIRectangle.FromLTRB(SchedulerType.Left - 0.72, SchedulerType.Top - 0.72,
				SchedulerType.Right + 0.72, SchedulerType.Bottom + 0.72);

			// The block's area, limited to the total size of its cells.
			TUIRectangle ShapesOwner = new TUIRectangle(BackgroundArea.Left, BackgroundArea.Top,
				Math.Min(BackgroundArea.Width, RequestStartup(UseRegex.Left, UseRegex.Right + 1)),
				Math.Min(BackgroundArea.Height, PragmaWarning(UseRegex.Top, UseRegex.Bottom + 1)));

			// A block that is a single empty cell skips fills, text and borders, but still gets
			// objects in the second pass.
			bool IsMerged = UseRegex.RowCount <= 1 && UseRegex.ColCount <= 1 && CreateFile(UseRegex.Top, UseRegex.Left);

			PrettyPrinter.Setting(BackgroundArea);
			TUIRectangle Intersected = SchedulerType;
			if (!IsMerged)
			{
				if (DoubleN)
				{
                    GetScriptSite(UseRegex, SchedulerType);
					AppendAction(ref SchedulerType, UseRegex, CacheEnabled, ref ShapesOwner);
				}
				else
				{
					double MinWidth = 0;
					double MinHeight = 0;
					// Borders are clipped more loosely, so thick lines on the edge are not cut.
					PrettyPrinter.Setting(TUIRectangle.Inflate(BackgroundArea, Transformers, Transformers));
					// MinWidth receives the drawn height and MinHeight the drawn width, which
					// matches the constructor below taking width before height.
					AddAction(UseRegex, SchedulerType, CacheEnabled, out MinWidth, out MinHeight, ProviderTypes);

					// With gridlines or headings, objects are clipped to the drawn grid.
					if (BehaviorTypes || SendingLock.PrintHeadings)
					{
						Intersected = new TUIRectangle(SchedulerType.Left, SchedulerType.Top, MinHeight, MinWidth);
						PrettyPrinter.Setting(Intersected);
					}
				}
			}

			if (!DoubleN)
			{
                AddPolicy(UseRegex, Intersected, CallZone);
                IsAsynchronous(UseRegex, Intersected);
                TestOkZero(UseRegex, Intersected);
            }
		}

        /// <summary>
        /// Draws the shapes that fall in a block. The entries built by EnumLiftUp give the shapes
        /// for the block; without them, every shape of the sheet is collected.
        /// </summary>
        private void AddPolicy(TXlsCellRange TypeHandle, TUIRectangle LockToken, ScriptServices Footer)
        {
            // Shapes are numbered from 1, so i above 1 means there is at least one shape.
            int i = SendingLock.ObjectCount + 1;

            if (i > 1)
            {
                CurvesData CreateMessage = null;

                if (IconMargin != null)
                {
                    CreateMessage = IconMargin[InheritDemand].FillDefaults(TypeHandle.Top, TypeHandle.Left, TypeHandle.Bottom, TypeHandle.Right);
                }
                else
                {
                    CreateMessage = new CurvesData();
                    for (int j = 1; j <= SendingLock.ObjectCount; j++)
                    {
                        TShapeProperties Advanced = SendingLock.GetObjectProperties(j, true);
                        Advanced.TimerDisabled = j; //weirdly enough, if everything is the same for the shapes, Excel will load the correct order from the file. So we must differencies them.
                        CreateMessage.UndoLast(Advanced);
                    }
                }

                Footer.ExpectAllNodes(SendingLock, CreateMessage, TypeHandle, LockToken, false);
            }
        }

        private void AppendAction(ref TUIRectangle LoadedJobs, TXlsCellRange ParseUseMaster, ParameterUtils HandlesClause, ref TUIRectangle IsInProgress)
        {
            UrlForNew(ref LoadedJobs, ParseUseMaster, HandlesClause, ref IsInProgress);
        }

        /// <summary>
        /// On the first row of a block, draws a merged range that starts in a row above the block,
        /// from its real top-left, so it appears on this page too. Merges starting left of the
        /// block are left to RemapToken. PathAndQuery receives the merge's right column so the row
        /// walk skips it.
        /// </summary>
        private void CurrentSearch3(ref TUIRectangle BaseURI, ref TXlsCellRange Association, ParameterUtils Drawable, ref TUIRectangle AllAfter, int ReadTimeout, int SomeList, ref int PathAndQuery)
        {
            bool IsCurrentMerged;
            TXlsCellRange CurrentMerge = TestQuantize(ReadTimeout, SomeList, out IsCurrentMerged);
            if (CurrentMerge != null)
            {
                if (CurrentMerge.Top < ReadTimeout)
                {
                    if (CurrentMerge.Left >= Association.Left)
                    {
                        TUIRectangle LocalBounds = ReadOnly(CurrentMerge.Top, CurrentMerge.Left, ref BaseURI, ref Association);
                        ExistingEvent(CurrentMerge.Left, CurrentMerge.Top, SomeList, ReadTimeout, LocalBounds, AllAfter, Drawable, true, false, TextboxHelper.Preferred);
                    }

                    PathAndQuery = CurrentMerge.Right;
                }
            }
        }

        /// <summary>
        /// At the block's left edge, draws a merged range that starts left of or above the cell
        /// from its real top-left and stores its bottom row so later rows skip it. For a single
        /// empty cell, it lets text from columns left of the block overflow into it.
        /// </summary>
        private void RemapToken(ref TUIRectangle GuidValue, ref TXlsCellRange NestedStruct, ParameterUtils ValueUser, ref TUIRectangle EventStreamId, int ParentControls, int HasResources, ref int RightOperand)
        {
            bool IsCurrentMerged;
            TXlsCellRange CurrentMerge = TestQuantize(ParentControls, HasResources, out IsCurrentMerged);
            if (CurrentMerge != null)
            {
                if (CurrentMerge.Top != CurrentMerge.Bottom || CurrentMerge.Left != CurrentMerge.Right)
                {
                    if ((CurrentMerge.Left < HasResources || CurrentMerge.Top < ParentControls) && (CurrentMerge.Top >= NestedStruct.Top || CurrentMerge.Left < NestedStruct.Left))
                    {
                        TUIRectangle LocalBounds = ReadOnly(CurrentMerge.Top, CurrentMerge.Left, ref GuidValue, ref NestedStruct);
                        ExistingEvent(CurrentMerge.Left, CurrentMerge.Top, HasResources, ParentControls, LocalBounds, EventStreamId, ValueUser, true, false, TextboxHelper.Expiration);
                    }
                    RightOperand = CurrentMerge.Bottom;

                }
                else if (CreateFile(ParentControls, HasResources))
                {
                    TUIRectangle CellBounds = ReadOnly(ParentControls, HasResources, ref GuidValue, ref NestedStruct);
                    ExistingEvent(HasResources, ParentControls, HasResources, ParentControls, CellBounds, EventStreamId, ValueUser, true, true, TextboxHelper.Expiration);
                }
            }
        }

        /// <summary>
        /// At the block's right edge, a merged range only records its bottom row so later rows skip
        /// it. A single empty cell lets text from columns right of the block overflow leftward into
        /// it, because NormalModeImpl skips the left-side search.
        /// </summary>
        private void RemoveStart(ref TUIRectangle Reporting, ref TXlsCellRange EffectData, ParameterUtils QuotedName, ref TUIRectangle AddedItems, int SourceFooValue, int Asserted, ref int BoolValue)
        {
            bool IsCurrentMerged;
            TXlsCellRange CurrentMerge = TestQuantize(SourceFooValue, Asserted, out IsCurrentMerged);
            if (CurrentMerge != null)
            {
                if (CurrentMerge.Top != CurrentMerge.Bottom || CurrentMerge.Left != CurrentMerge.Right)
                {
                    BoolValue = CurrentMerge.Bottom;
                }
                else if (CreateFile(SourceFooValue, Asserted))
                {
                    TUIRectangle CellBounds = ReadOnly(SourceFooValue, Asserted, ref Reporting, ref EffectData);

                    ExistingEvent(Asserted, SourceFooValue, Asserted, SourceFooValue, CellBounds, AddedItems, QuotedName, true, true, TextboxHelper.NormalModeImpl);

                }
            }
        }

        /// <summary>
        /// Draws cell text row by row for a block: the left-edge merges and overflow, the row's own
        /// cells, then the right-edge merges and overflow.
        /// </summary>
        private void UrlForNew(ref TUIRectangle InternalTcpIp, TXlsCellRange TheBool1, ParameterUtils LoginName, ref TUIRectangle NameToken)
        {
            double HealthData = InternalTcpIp.Top;
            int j = TheBool1.Top;
            int HashToken = -1; //Last row for which we skipped printing merges to the right
            int TranslationUrl = -1; //Last row for which we skipped printing merges to the left

            while (j <= TheBool1.Bottom)
            {
                // Value read before the row is drawn and passed to HashAttribute afterwards,
                // together with the row's offset in the block.
                int TechFlags = PrettyPrinter.Channels;
                double NativeResponse = InternalTcpIp.Left;
                // The left edge is checked only when columns exist left of the block, and not for
                // rows already covered by an earlier merge.
                if (TheBool1.Left > 1 && j > HashToken)
                {
                    RemapToken(ref InternalTcpIp, ref TheBool1, LoginName, ref NameToken, j, TheBool1.Left, ref HashToken);

                }
                // Draws the row's own cells and moves NativeResponse across the block.
                EmptyValueTest(ref InternalTcpIp, TheBool1, LoginName, ref NameToken, j, HealthData, ref NativeResponse);

                if (j > TranslationUrl)
                {
                    RemoveStart(ref InternalTcpIp, ref TheBool1, LoginName, ref NameToken, j, TheBool1.Right, ref TranslationUrl);

                }

                PrettyPrinter.HashAttribute(j - TheBool1.Top, TechFlags);

                // Running top of the next row.
                HealthData += TrySetValue1(j);
                j++;
            }
        }

        /// <summary>
        /// Prints lines without merged regions.
        /// </summary>
        private void EmptyValueTest(ref TUIRectangle TrackingCommit, TXlsCellRange SortBy, ParameterUtils Nearest, ref TUIRectangle EventMinute, int YieldToken, double RegexType, ref double GlobalLock)
        {
            // Stored cell indexes spanning the block's columns; only stored cells are visited.
            int IndexLeft = OverflowAction.ColToIndex(YieldToken, SortBy.Left);
            int IndexRight = OverflowAction.ColToIndex(YieldToken, SortBy.Right);

            int i = SortBy.Left; //Next unprinted Column.
            int NextCol = -1;
            for (int j = IndexLeft; j <= IndexRight; j++)
            {
                int Col = OverflowAction.ColFromIndex(YieldToken, j);
                if (Col <= SortBy.Right && Col >= SortBy.Left)
                {

                    // On the block's first row, below sheet row 1, merges starting in rows above
                    // are drawn once, and NextCol skips the columns they cover.
                    if (YieldToken > 1 && YieldToken == SortBy.Top && Col > NextCol)
                    {
                        CurrentSearch3(ref TrackingCommit, ref SortBy, Nearest, ref EventMinute, YieldToken, Col, ref NextCol);
                    }

                    // Adds the widths of columns with no stored cell, so GlobalLock stays on the
                    // current column's left edge.
                    for (int k = i; k < Col; k++)
                    {
                        GlobalLock += TestInt32(k);
                    }
                    i = Col;

                    // Empty cells draw nothing here; text overflowing into them comes from their
                    // neighbour's own drawing.
                    if (Col >= SortBy.Left && Col <= SortBy.Right
                        && !CreateFile(YieldToken, Col))
                    {
                        TUIRectangle CellBounds = TUIRectangle.FromLTRB(GlobalLock, RegexType,
                            GlobalLock + TestInt32(Col), RegexType + TrySetValue1(YieldToken));

                        ExistingEvent(Col, YieldToken, Col, YieldToken, CellBounds, EventMinute, Nearest, true, false, TextboxHelper.Preferred);
                    }
                }
            }

            // After the row, GlobalLock sits on the block's right edge.
            for (int k = i; k <= SortBy.Right; k++)
            {
                GlobalLock += TestInt32(k);
            }
        }


		/// <summary>
		/// Dash pattern for a border style. Styles not listed, including thin, medium, thick,
		/// double and hair, are solid.
		/// </summary>
		private static TUIDashStyle Iterator(TFlxBorderStyle Steppers)
		{
			switch (Steppers)
			{
				case TFlxBorderStyle.Dash_dot:
				case TFlxBorderStyle.Medium_dash_dot:
				case TFlxBorderStyle.Slanted_dash_dot:
					return TUIDashStyle.DashDot;

				case TFlxBorderStyle.Dash_dot_dot:
				case TFlxBorderStyle.Medium_dash_dot_dot:
					return TUIDashStyle.DashDotDot;

				case TFlxBorderStyle.Dashed:
				case TFlxBorderStyle.Medium_dashed:
					return TUIDashStyle.Dash;

				case TFlxBorderStyle.Dotted:
					return TUIDashStyle.Dot;
			}

			return TUIDashStyle.Solid;
		}

        /// <summary>
        /// Picks one side of a border set. Any other value raises an internal error.
        /// </summary>
        private static TFlxOneBorder PushContext(TFlxBorders AddressExample, LinkedResource Mapped3)
        {
            switch (Mapped3)
            {
                case LinkedResource.JustADouble:
                    return AddressExample.Left;

                case LinkedResource.Border:
                    return AddressExample.Top;

                case LinkedResource.StartY:
                    return AddressExample.Right;

                case LinkedResource.ReplayMessages:
                    return AddressExample.Bottom;

                default:
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    return AddressExample.Left;
            }
        }

        /// <summary>
        /// Visual weight of a border style, used to decide which border wins on a shared edge.
        /// Higher wins; double ranks highest and unknown styles rank as none.
        /// </summary>
        private static int RemoveElement(TFlxBorderStyle DateTime3)
        {
            switch (DateTime3)
            {
                case TFlxBorderStyle.None: return 0;
                case TFlxBorderStyle.Hair: return 1;
                case TFlxBorderStyle.Thin: return 2;
                case TFlxBorderStyle.Dotted: return 3;
                case TFlxBorderStyle.Dashed: return 4;
                case TFlxBorderStyle.Dash_dot: return 5;
                case TFlxBorderStyle.Dash_dot_dot: return 6;
                case TFlxBorderStyle.Medium: return 7;
                case TFlxBorderStyle.Medium_dashed: return 8;
                case TFlxBorderStyle.Medium_dash_dot: return 9;
                case TFlxBorderStyle.Medium_dash_dot_dot: return 10;
                case TFlxBorderStyle.Slanted_dash_dot: return 11;
                case TFlxBorderStyle.Thick: return 12;
                case TFlxBorderStyle.Double: return 13;
                default: return 0;
            }
        }

        /// <summary>
        /// Border on one side of a cell, given the neighbour across that side. A cell outside
        /// OptionSet (BirthYear null) takes the neighbour's facing side when the neighbour is
        /// inside. Otherwise the cell's own side is used, unless the neighbour is inside and its
        /// facing side ranks higher. Example: a Thin bottom (2) against a Medium top below (7)
        /// gives Medium. Ties keep the cell's own border.
        /// </summary>
        private TFlxOneBorder DefineField(TFlxFormat BirthYear, int ListenPort, int IsHoisted, TXlsCellRange OptionSet, LinkedResource Lifetime, LinkedResource IsEventBus)
        {
            if (BirthYear == null)
            {
                //Cell out of merged.
                if (ListenPort < OptionSet.Top || ListenPort > OptionSet.Bottom ||
                    IsHoisted < OptionSet.Left || IsHoisted > OptionSet.Right) return new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);

                //cell in merge.
                TFlxFormat RowFormat = StartReceiving(ListenPort, IsHoisted);
                return PushContext(RowFormat.Borders, IsEventBus);
            }

            TFlxOneBorder OnEvents = PushContext(BirthYear.Borders, Lifetime);

            if (ListenPort < OptionSet.Top || ListenPort > OptionSet.Bottom ||
				IsHoisted < OptionSet.Left || IsHoisted > OptionSet.Right) return OnEvents;

			TFlxFormat Format = StartReceiving(ListenPort, IsHoisted);

			TFlxOneBorder FormatBorder = PushContext(Format.Borders, IsEventBus);

			if (RemoveElement(FormatBorder.Style) > RemoveElement(OnEvents.Style))
				return FormatBorder;
			else
				return OnEvents;
        }

        private TFlxBorders GetNewEnum(int SimpleProperty, int ChildrenTokens, TXlsCellRange FavoriteNumber)
        {
            bool CanWrite;
            return ValidateUrl(SimpleProperty, ChildrenTokens, FavoriteNumber, out CanWrite);
        }

        /// <summary>
        /// Effective borders of a cell after resolving each side against its neighbour. The
        /// diagonal is copied and borders inside a merge are cleared. CanWrite is true when the
        /// cell has a fill, which suppresses gridlines.
        /// </summary>
        private TFlxBorders ValidateUrl(int Abbreviated, int CodeValue1, TXlsCellRange ViewState, out bool CanWrite)
        {
            TFlxBorders Result = new TFlxBorders();
            TFlxFormat Format;
            if (Abbreviated < ViewState.Top || Abbreviated > ViewState.Bottom || CodeValue1 < ViewState.Left || CodeValue1 > ViewState.Right)
                Format = null;
            else
                Format = StartReceiving(Abbreviated, CodeValue1);
            Result.Top = DefineField(Format, (Abbreviated-1), CodeValue1, ViewState, LinkedResource.Border, LinkedResource.ReplayMessages);
            Result.Left = DefineField(Format, Abbreviated, (CodeValue1-1), ViewState, LinkedResource.JustADouble, LinkedResource.StartY);
            Result.Bottom = DefineField(Format, (Abbreviated+1), CodeValue1, ViewState, LinkedResource.ReplayMessages, LinkedResource.Border);
            Result.Right = DefineField(Format, Abbreviated, (CodeValue1+1), ViewState, LinkedResource.StartY, LinkedResource.JustADouble);
            if (Format != null)
            {
                Result.DiagonalStyle = Format.Borders.DiagonalStyle;
                Result.Diagonal = Format.Borders.Diagonal;

                CanWrite = Format.FillPattern.Pattern > TFlxPatternStyle.None;
            }
            else
                CanWrite = false;

            OnSending(Abbreviated, CodeValue1, Result);

            return Result;

        }

        /// <summary>
        /// Removes the borders that lie inside a merged range, keeping only those on its outer
        /// edge. Example: in a 2 by 2 merge the top-left cell keeps its top and left and loses its
        /// bottom and right. Coordinates past the sheet limits are not looked up.
        /// </summary>
        private void OnSending(int ThreadPoolSize, int PreProperty, TFlxBorders HistorySize)
        {
            TXlsCellRange Merge = null;
            bool IsMerged = false;
            if (ThreadPoolSize <= FlxConsts.Max_Rows + 1 && PreProperty <= FlxConsts.Max_Columns + 1)
                Merge = TestQuantize(ThreadPoolSize, PreProperty, out IsMerged);
            if (Merge != null)
            {
                if (IsMerged)
                {
                    if (ThreadPoolSize > Merge.Top) HistorySize.Top = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
                    if (ThreadPoolSize < Merge.Bottom) HistorySize.Bottom = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
                    if (PreProperty > Merge.Left) HistorySize.Left = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
                    if (PreProperty < Merge.Right) HistorySize.Right = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
                }
            }
        }

        /// <summary>
        /// How far a line must run past a corner so that it covers the perpendicular border there:
        /// half that border's width times 0.72, less 0.18 times zoom. Example at zoom 1: thin gives
        /// 0.18 and medium 0.54. Double is treated as thin plus 0.72 times zoom; no border gives 0.
        /// </summary>
        private double ReadAssembly(TFlxBorders MergePolicy, LinkedResource FormattingMode)
        {
            TFlxOneBorder x = PushContext(MergePolicy, FormattingMode);
            if (x.Style == TFlxBorderStyle.None) return 0;
            if (x.Style == TFlxBorderStyle.Double) return FatalException(TFlxBorderStyle.Thin) / 2 * 0.72 - (0.72 / 4) * Html4Colors + 2 * 0.36 * Html4Colors;
            return FatalException(x.Style) / 2 * 0.72 - (0.72 / 4) * Html4Colors;
        }

        /// <summary>
        /// Pen width factor of a border style times the zoom: hair and none 1/6, medium styles and
        /// slanted 2, thick 3, all others 1.
        /// </summary>
        private double FatalException(TFlxBorderStyle FnMode)
        {
            switch (FnMode)
            {
                case TFlxBorderStyle.None:
                case TFlxBorderStyle.Hair: return (1 / 6.0) * Html4Colors;

                case TFlxBorderStyle.Medium:
                case TFlxBorderStyle.Medium_dashed:
                case TFlxBorderStyle.Medium_dash_dot:
                case TFlxBorderStyle.Medium_dash_dot_dot:
                case TFlxBorderStyle.Slanted_dash_dot:
                    return 2 * Html4Colors;

                case TFlxBorderStyle.Thick:
                    return 3 * Html4Colors;

                default:
                    return 1 * Html4Colors;
            }
        }

        /// <summary>
        /// Sets the pen's colour, dash and width, touching each property only when it differs. The
        /// width is the factor times 0.72, so thick at zoom 1 gives 2.16.
        /// </summary>
        private void TestGUID(TUIPen OutputProp, TUIColor Member6, TFlxBorderStyle SomeString)
        {
            if (OutputProp.Color != Member6) OutputProp.Color = Member6;
            TUIDashStyle ds = Iterator(SomeString);
            if (OutputProp.DashStyle != ds) OutputProp.DashStyle = ds;
            double w = FatalException(SomeString);
            OutputProp.Width = (w * 72 / 100);
        }

        /// <summary>
        /// Works out how far one end of a border run extends. Aggregator comes from the cell's own
        /// side and IndexCount from the neighbour offset by (Country, PeopleCustom); SavePalette is
        /// the larger of the two. When BearerToken is set, all three become negative less 0.36
        /// times zoom, pulling the end back. When two of own side double, neighbour side double and
        /// adjoining double are true, all three shrink by 1.44 times zoom.
        /// </summary>
        private void SimpleFieldSet(int IsCSSHack, int Exists, int Country, int PeopleCustom, TXlsCellRange HasPublicKey, LinkedResource MaxStackSize, LinkedResource LineContent, TFlxBorderStyle DbPath, bool BearerToken, out TFlxBorders AllMemberMaps, out double Aggregator, out TFlxBorders ServerVariable, out double IndexCount, out double SavePalette)
        {
            AllMemberMaps = GetNewEnum(IsCSSHack, Exists, HasPublicKey);
            Aggregator = ReadAssembly(AllMemberMaps, MaxStackSize);

            ServerVariable = null;
            if (IsCSSHack + Country >= 1 && IsCSSHack + Country <= FlxConsts.Max_Rows + 1 &&
                Exists + PeopleCustom >= 1 && Exists + PeopleCustom <= FlxConsts.Max_Columns + 1)
            {
                ServerVariable = GetNewEnum(IsCSSHack + Country, Exists + PeopleCustom, HasPublicKey);
            }

            IndexCount = Aggregator;
            if (ServerVariable != null) IndexCount = ReadAssembly(ServerVariable, MaxStackSize);



            SavePalette = Math.Max(IndexCount, Aggregator);

            //Print to left or right.
            if (BearerToken)
            {
                SavePalette = -SavePalette - 0.36 * Html4Colors;
                IndexCount = -IndexCount - 0.36 * Html4Colors;
                Aggregator = -Aggregator - 0.36 * Html4Colors;
                return;
            }

            bool LoadTool;
            bool UpVotes;
            bool DiagonalModes = false;

            TFlxOneBorder Mapped3 = PushContext(AllMemberMaps, MaxStackSize); //Can not be null;
            LoadTool = Mapped3.Style == TFlxBorderStyle.Double;
            UpVotes = ServerVariable != null && PushContext(ServerVariable, MaxStackSize).Style == TFlxBorderStyle.Double;
            // The adjoining cell is checked only when the line being drawn is not itself double
            // and exactly one of the two near sides is.
            if (DbPath != TFlxBorderStyle.Double && (LoadTool ^ UpVotes))
                DiagonalModes = RequestRead(IsCSSHack, Exists, HasPublicKey, MaxStackSize, LineContent);

            if ((LoadTool && UpVotes) || (LoadTool && DiagonalModes) || (UpVotes && DiagonalModes))
            {
                //Increase by 1 to exaggerate graphics so it is visible.
                double by = (2 * 0.72 * Html4Colors);
                SavePalette -= by;
                IndexCount -= by;
                Aggregator -= by;

            }
        }

        /// <summary>
        /// True when the neighbour in direction OwnerName has a double border on side HomePath.
        /// Neighbours outside the sheet give false.
        /// </summary>
        private bool RequestRead(int IsOver9000, int CommandTexts, TXlsCellRange AutoHideDelay, LinkedResource OwnerName, LinkedResource HomePath)
        {
            int PartItems = 0;
            int UrlForNew = 0;
            TFlxBorders GetProcessInfo;

            switch (OwnerName)
            {
                case LinkedResource.JustADouble:
                    UrlForNew = -1;
                    break;
                case LinkedResource.StartY:
                    UrlForNew = +1;
                    break;
                case LinkedResource.Border:
                    PartItems = -1;
                    break;
                case LinkedResource.ReplayMessages:
                    PartItems = +1;
                    break;
            }
            if (IsOver9000 + PartItems >= 1 && IsOver9000 + PartItems <= FlxConsts.Max_Rows + 1 &&
                CommandTexts + UrlForNew >= 1 && CommandTexts + UrlForNew <= FlxConsts.Max_Columns + 1)
            {
                GetProcessInfo = GetNewEnum(IsOver9000 + PartItems, CommandTexts + UrlForNew, AutoHideDelay);
                return (PushContext(GetProcessInfo, HomePath).Style == TFlxBorderStyle.Double);
            }
            return false;

        }

        /// <summary>
        /// For a double line, the two parallel strokes at one end get different lengths. When only
        /// PersistCommit's side is double, OrderItem takes DotLocation and DotLocation shrinks by
        /// 1.44 times zoom. When only HasNamed's side is double, DotLocation takes OrderItem and
        /// OrderItem shrinks.
        /// </summary>
        private void AddProperties(TFlxBorders PersistCommit, TFlxBorders HasNamed, LinkedResource IfMatch, ref double DotLocation, ref double OrderItem)
        {
            bool LoadTool;
            bool UpVotes;
            TFlxOneBorder Mapped3 = PushContext(PersistCommit, IfMatch);
            LoadTool = Mapped3.Style == TFlxBorderStyle.Double;
            UpVotes = HasNamed != null && PushContext(HasNamed, IfMatch).Style == TFlxBorderStyle.Double; //This is the inner one. should be smaller.
            if (LoadTool && !UpVotes)
            {
                //Increase by 1 to exaggerate graphics so it is visible.
                double by = (2 * 0.72 * Html4Colors);
                OrderItem = DotLocation;
                DotLocation = DotLocation - by;
            }
            else if (UpVotes && !LoadTool)
            {
                //Increase by 1 to exaggerate graphics so it is visible.
                double by = (2 * 0.72 * Html4Colors);
                DotLocation = OrderItem;
                OrderItem = OrderItem - by;
            }
        }

        /// <summary>
        /// Shortens one stroke end of a double line by 1.44 times zoom when the cell has a double
        /// diagonal running into this corner. In a merged cell, this applies only at the merge's
        /// real corner on the named sides. Sides other than those listed raise an internal error.
        /// </summary>
        private void TestFalseFalse(int CacheDiscovery, int FormId, TFlxBorders LoadedAssembly, TFlxDiagonalBorder CanUndo, LinkedResource SupportedTypes, LinkedResource CurrentLayer, ref double IsInitOnly)
        {
            if (LoadedAssembly == null) return;

            if ((LoadedAssembly.DiagonalStyle == TFlxDiagonalBorder.Both || LoadedAssembly.DiagonalStyle == CanUndo)
                && LoadedAssembly.Diagonal.Style == TFlxBorderStyle.Double)
            {
                TXlsCellRange Merge = null;
                bool IsMerged = false;
                if (CacheDiscovery <= FlxConsts.Max_Rows + 1 && FormId <= FlxConsts.Max_Columns + 1)
                    Merge = TestQuantize(CacheDiscovery, FormId, out IsMerged);
                if (Merge != null)
                {
                    if (IsMerged)
                    {
                        switch (CurrentLayer)
                        {
                            case LinkedResource.JustADouble:
                                if (FormId != Merge.Left) return;
                                break;
                            case LinkedResource.StartY:
                                if (FormId != Merge.Right) return;
                                break;
                            default:
                                FlxMessages.ThrowException(FlxErr.ErrInternal);
                                break;
                        }

                        switch (SupportedTypes)
                        {
                            case LinkedResource.Border:
                                if (CacheDiscovery != Merge.Top) return;
                                break;
                            case LinkedResource.ReplayMessages:
                                if (CacheDiscovery != Merge.Bottom) return;
                                break;
                            default:
                                FlxMessages.ThrowException(FlxErr.ErrInternal);
                                break;
                        }
                    }
                }

                //Decrease diagonal by 1
                IsInitOnly -= 2 * 0.72 * Html4Colors;
            }
        }

        /// <summary>
        /// Draws one border run from (IsPositive, UserId) to (Projects, IndentSize), horizontal
        /// when TcpSecEndPoint is true. The start cell is (HasStackTrace, ShouldBeMapped) and the
        /// end cell (CultureName, WhereKeyword); JobRunTime -1 points to the previous row or
        /// column. Ends are extended or pulled back for corners, and double lines become two
        /// strokes 0.72 times zoom either side.
        /// </summary>
        private void IsComImport(int HasStackTrace, int ShouldBeMapped, int CultureName, int WhereKeyword, int JobRunTime, TXlsCellRange Conferences, LinkedResource TypeAttr, TUIPen Referrer, TUIColor ReadOnlyProxy, TFlxBorderStyle Maximize, double IsPositive, double UserId, double Projects, double IndentSize, bool TcpSecEndPoint, bool PipelineHooks, bool DBDatabase)
        {
            TestGUID(Referrer, ReadOnlyProxy, Maximize);

            TFlxBorders Cells;
            double Clusters;
            TFlxBorders Bounds;
            double PropertyId;
            double Region;

            if (TcpSecEndPoint)
            {
                SimpleFieldSet(CultureName, WhereKeyword, JobRunTime, 0, Conferences, LinkedResource.StartY, TypeAttr, Maximize, DBDatabase, out Cells, out Clusters, out Bounds,
                    out PropertyId, out Region);

                TFlxBorders Regions;
                double CreatedBy;
                TFlxBorders WriteRaw;
                double IsSigned, StubDump;
                SimpleFieldSet(HasStackTrace, ShouldBeMapped, JobRunTime, 0, Conferences, LinkedResource.JustADouble, TypeAttr, Maximize, PipelineHooks, out Regions, out CreatedBy, out WriteRaw,
                    out IsSigned, out StubDump);

                if (Maximize == TFlxBorderStyle.Double)
                {

                    AddProperties(Regions, WriteRaw, LinkedResource.JustADouble, ref CreatedBy, ref IsSigned);
                    AddProperties(Cells, Bounds, LinkedResource.StartY, ref Clusters, ref PropertyId);

                    TestFalseFalse(CultureName, ShouldBeMapped, Regions, TFlxDiagonalBorder.DiagDown, LinkedResource.Border, LinkedResource.JustADouble, ref CreatedBy);
                    TestFalseFalse(CultureName, WhereKeyword, Cells, TFlxDiagonalBorder.DiagUp, LinkedResource.Border, LinkedResource.StartY, ref Clusters);
                    TestFalseFalse(CultureName - 1, ShouldBeMapped, WriteRaw, TFlxDiagonalBorder.DiagUp, LinkedResource.ReplayMessages, LinkedResource.JustADouble, ref IsSigned);
                    TestFalseFalse(CultureName - 1, WhereKeyword, Bounds, TFlxDiagonalBorder.DiagDown, LinkedResource.ReplayMessages, LinkedResource.StartY, ref PropertyId);

                    // The stroke offset toward the previous row uses the extensions computed from
                    // the cell above; the other uses those of the current row.
                    PrettyPrinter.ShouldBeFalse(Referrer, IsPositive - IsSigned, UserId + JobRunTime * 0.72 * Html4Colors, Projects + PropertyId, IndentSize + JobRunTime * 0.72 * Html4Colors);
                    PrettyPrinter.ShouldBeFalse(Referrer, IsPositive - CreatedBy, UserId - JobRunTime * 0.72 * Html4Colors, Projects + Clusters, IndentSize - JobRunTime * 0.72 * Html4Colors);
                }
                else
                {
                    PrettyPrinter.ShouldBeFalse(Referrer, IsPositive - StubDump, UserId, Projects + Region, IndentSize);
                }
            }
            else
            {
                TFlxBorders RawImage;
                double Value5;
                TFlxBorders UriToken;
                double Index4, Header;
                SimpleFieldSet(CultureName, WhereKeyword, 0, JobRunTime, Conferences, LinkedResource.ReplayMessages, TypeAttr, Maximize, DBDatabase, out RawImage, out Value5, out UriToken,
                    out Index4, out Header);

                TFlxBorders LeftType;
                double RightType;
                TFlxBorders TopAndBottom;
                double VisibleUri, MapsTo;
                SimpleFieldSet(HasStackTrace, ShouldBeMapped, 0, JobRunTime, Conferences, LinkedResource.Border, TypeAttr, Maximize, PipelineHooks, out LeftType, out RightType, out TopAndBottom,
                    out MapsTo, out VisibleUri);

                if (Maximize == TFlxBorderStyle.Double)
                {

                    AddProperties(LeftType, TopAndBottom, LinkedResource.Border, ref RightType, ref MapsTo);
                    AddProperties(RawImage, UriToken, LinkedResource.ReplayMessages, ref Value5, ref Index4);

                    TestFalseFalse(HasStackTrace, WhereKeyword, LeftType, TFlxDiagonalBorder.DiagDown, LinkedResource.Border, LinkedResource.JustADouble, ref RightType);
                    TestFalseFalse(CultureName, WhereKeyword, RawImage, TFlxDiagonalBorder.DiagUp, LinkedResource.ReplayMessages, LinkedResource.JustADouble, ref Value5);
                    TestFalseFalse(HasStackTrace, WhereKeyword-1, TopAndBottom, TFlxDiagonalBorder.DiagUp, LinkedResource.Border, LinkedResource.StartY, ref MapsTo);
                    TestFalseFalse(CultureName, WhereKeyword-1, UriToken, TFlxDiagonalBorder.DiagDown, LinkedResource.ReplayMessages, LinkedResource.StartY, ref Index4);

                    PrettyPrinter.ShouldBeFalse(Referrer, IsPositive - JobRunTime *0.72 * Html4Colors, UserId - RightType, Projects - JobRunTime * 0.72 * Html4Colors, IndentSize + Value5);
                    PrettyPrinter.ShouldBeFalse(Referrer, IsPositive + JobRunTime * 0.72 * Html4Colors, UserId - MapsTo, Projects + JobRunTime * 0.72 * Html4Colors, IndentSize + Index4);
                }
                else
                {
                    PrettyPrinter.ShouldBeFalse(Referrer, IsPositive, UserId - VisibleUri, Projects, IndentSize + Header);
                }

            }
        }

        /// <summary>
        /// Insets for a double diagonal so it stays inside double borders. Each end moves in by
        /// 0.72 times zoom when the side it touches is double. BuildingEngine selects the
        /// up-diagonal's sides.
        /// </summary>
        private void IntValueConst(TXlsCellRange AnimalProperty, int IsFamily, int OriginalPath, int ExecutingJobs, int SecretKey, bool BuildingEngine, out double HandlerName, out double ImageUrl, out double OnMissing, out double WebRootUrl)
        {
            TFlxBorders LeftHmap = GetNewEnum(IsFamily, OriginalPath, AnimalProperty);
            TFlxBorders RightHmap = GetNewEnum(ExecutingJobs, SecretKey, AnimalProperty);
            HandlerName = 0;
            ImageUrl = 0;
            OnMissing = 0;
            WebRootUrl = 0;
            if (LeftHmap != null)
            {
                if (BuildingEngine)
                {
                    if (LeftHmap.Bottom.Style == TFlxBorderStyle.Double) OnMissing = 2 * 0.36 * Html4Colors;
                }
                else
                {
                    if (LeftHmap.Top.Style == TFlxBorderStyle.Double) OnMissing = 2 * 0.36 * Html4Colors;
                }
                if (LeftHmap.Left.Style == TFlxBorderStyle.Double) HandlerName = 2 * 0.36 * Html4Colors;
            }
            if (RightHmap != null)
            {
                if (BuildingEngine)
                {
                    if (RightHmap.Top.Style == TFlxBorderStyle.Double) WebRootUrl = 2 * 0.36 * Html4Colors;
                }
                else
                {
                    if (RightHmap.Bottom.Style == TFlxBorderStyle.Double) WebRootUrl = 2 * 0.36 * Html4Colors;
                }
                if (RightHmap.Right.Style == TFlxBorderStyle.Double) ImageUrl = 2 * 0.36 * Html4Colors;
            }
        }

        /// <summary>
        /// Draws a double diagonal as two parallel strokes offset 1.44 times zoom. For Both, four
        /// polylines meet near the middle, with offsets scaled by the slope so the strokes do not
        /// cross. Example: a cell 40 wide and 20 high gives slope 0.5, VMiddleT 1.08 and HMiddleT
        /// 2.16 at zoom 1.
        /// </summary>
        private void ConcatLines(TUIPen HandlerStart, TFlxBorders ReturnLabel, double IsUnix, double NumberOfHits, double Unchecked, double IncludeNdc, TXlsCellRange ConcreteType, TXlsCellRange SendFailureIn)
        {
            switch (ReturnLabel.DiagonalStyle)
            {
                case TFlxDiagonalBorder.DiagDown:
                    {
                        double Value9;
                        double MapsContents;
                        double HasStaticMap;
                        double Index6;
                        IntValueConst(ConcreteType, SendFailureIn.Top, SendFailureIn.Left, SendFailureIn.Bottom, SendFailureIn.Right, false, out Value9, out MapsContents, out HasStaticMap, out Index6);
                        PrettyPrinter.ShouldBeFalse(HandlerStart, IsUnix + 2 * 0.72 * Html4Colors + Value9, NumberOfHits + HasStaticMap, Unchecked - MapsContents,
                            IncludeNdc - 2 * 0.72 * Html4Colors - Index6);

                        PrettyPrinter.ShouldBeFalse(HandlerStart, IsUnix + Value9, NumberOfHits + 2 * 0.72 * Html4Colors + HasStaticMap, Unchecked - 2 * 0.72 * Html4Colors - MapsContents,
                            IncludeNdc - Index6);
                        break;
                    }

                case TFlxDiagonalBorder.Both:
                    {
                        double Value;
                        double MapsTo;
                        double HasStaticMap;
                        double Index;
                        IntValueConst(ConcreteType, SendFailureIn.Top, SendFailureIn.Left, SendFailureIn.Bottom, SendFailureIn.Right, false, out Value, out MapsTo, out HasStaticMap, out Index);

                        TPointF D1Start = new TPointF(IsUnix + 2 * 0.72 * Html4Colors + Value, NumberOfHits + HasStaticMap);
                        TPointF D1Finish = new TPointF(Unchecked - MapsTo, IncludeNdc - 2 * 0.72 * Html4Colors - Index);

                        TPointF D2Start = new TPointF(IsUnix + Value, NumberOfHits + 2 * 0.72 * Html4Colors + HasStaticMap);
                        TPointF D2Finish = new TPointF(Unchecked - 2 * 0.72 * Html4Colors - MapsTo, IncludeNdc - Index);

                        IntValueConst(ConcreteType, SendFailureIn.Bottom, SendFailureIn.Left, SendFailureIn.Top, SendFailureIn.Right, true, out Value, out MapsTo, out HasStaticMap, out Index);
                        TPointF D1BStart = new TPointF(IsUnix + 2 * 0.72 * Html4Colors + Value, IncludeNdc - HasStaticMap);
                        TPointF D1BFinish = new TPointF(Unchecked - MapsTo, NumberOfHits + 2 * 0.72 * Html4Colors + Index);

                        TPointF D2BStart = new TPointF(IsUnix + Value, IncludeNdc - 2 * 0.72 * Html4Colors - HasStaticMap);
                        TPointF D2BFinish = new TPointF(Unchecked - 2 * 0.72 * Html4Colors - MapsTo, NumberOfHits + Index);

                        TPointF Middle = new TPointF((IsUnix + Unchecked) / 2, (NumberOfHits + IncludeNdc) / 2);

                        double HMiddleT = 0;
                        double VMiddleT = 0;

                        double JobId = 0;
                        if (Unchecked - IsUnix > 0) JobId = (IncludeNdc - NumberOfHits) / (Unchecked - IsUnix);
                        if (JobId != 0)
                        {
                            HMiddleT = 2 * 0.72 * Html4Colors * (1 + 1 / JobId) / 2;
                            VMiddleT = 2 * 0.72 * Html4Colors * (1 + JobId) / 2;
                        }

                        PrettyPrinter.NewLines1(HandlerStart, new TPointF[] { D1Start, new TPointF(Middle.X, Middle.Y - VMiddleT), D2BFinish });
                        PrettyPrinter.NewLines1(HandlerStart, new TPointF[] { D2Start, new TPointF(Middle.X - HMiddleT, Middle.Y), D2BStart });

                        PrettyPrinter.NewLines1(HandlerStart, new TPointF[] { D1BStart, new TPointF(Middle.X, Middle.Y + VMiddleT), D2Finish });
                        PrettyPrinter.NewLines1(HandlerStart, new TPointF[] { D1Finish, new TPointF(Middle.X + HMiddleT, Middle.Y), D1BFinish });
                        break;
                    }

                case TFlxDiagonalBorder.DiagUp:
                    {
                        double Value8;
                        double MapsAddress;
                        double HasStaticMap;
                        double Index5;

                        IntValueConst(ConcreteType, SendFailureIn.Bottom, SendFailureIn.Left, SendFailureIn.Top, SendFailureIn.Right, true, out Value8, out MapsAddress, out HasStaticMap, out Index5);

                        PrettyPrinter.ShouldBeFalse(HandlerStart, IsUnix + 2 * 0.72 * Html4Colors + Value8, IncludeNdc - HasStaticMap, Unchecked - MapsAddress,
                            NumberOfHits + 2 * 0.72 * Html4Colors + Index5);
                        PrettyPrinter.ShouldBeFalse(HandlerStart, IsUnix + Value8, IncludeNdc - 2 * 0.72 * Html4Colors - HasStaticMap, Unchecked - 2 * 0.72 * Html4Colors - MapsAddress,
                            NumberOfHits + Index5);
                        break;
                    }
            }
        }

        /// <summary>
        /// Draws a cell's diagonal border across its whole merged area, once, from the merge's
        /// top-left cell. Single-style diagonals are straight lines; double ones go through
        /// ConcatLines.
        /// </summary>
        private void DeleteList(TUIPen IsExtension, TFlxBorders LogOutput, double AsInt32, double IsInDesignTime, int Value3, int InLock, TXlsCellRange InferredType, TXlsCellRange CopiedFiles)
        {
            if (LogOutput == null || LogOutput.DiagonalStyle == TFlxDiagonalBorder.None) return;
            if (Value3 != CopiedFiles.Top || InLock != CopiedFiles.Left) return;
            double Region = AsInt32 + RequestStartup(CopiedFiles.Left, CopiedFiles.Right + 1);
            double RotateY = IsInDesignTime + PragmaWarning(CopiedFiles.Top, CopiedFiles.Bottom + 1);

            TestGUID(IsExtension, ProcessGuards(LogOutput.Diagonal.Color), LogOutput.Diagonal.Style);
            if (LogOutput.Diagonal.Style != TFlxBorderStyle.Double)
            {

                switch (LogOutput.DiagonalStyle)
                {
                    case TFlxDiagonalBorder.DiagDown:
                        PrettyPrinter.ShouldBeFalse(IsExtension, AsInt32, IsInDesignTime, Region, RotateY);
                        return;

                    case TFlxDiagonalBorder.Both:
                        PrettyPrinter.ShouldBeFalse(IsExtension, AsInt32, IsInDesignTime, Region, RotateY);
                        PrettyPrinter.ShouldBeFalse(IsExtension, AsInt32, RotateY, Region, IsInDesignTime);
                        return;

                    case TFlxDiagonalBorder.DiagUp:
                        PrettyPrinter.ShouldBeFalse(IsExtension, AsInt32, RotateY, Region, IsInDesignTime);
                        return;
                }
                return;
            }
            ConcatLines(IsExtension, LogOutput, AsInt32, IsInDesignTime, Region, RotateY, InferredType, CopiedFiles);
        }

        /// <summary>
        /// For a horizontal run at the top edge of a cell, returns true when the run must break at
        /// the cell's top-left corner. That happens for a double diagonal meeting the corner, from
        /// the previous cell through CharacterClass or from this cell, or for a double vertical
        /// border there. Otherwise Deselect is true when a vertical border at the corner ranks
        /// above the horizontal side MapFunction picks.
        /// </summary>
        private static bool GetSummary(TFlxBorders ValidatorType, TFlxBorders HeaderFontSize, bool MapFunction, ref bool CharacterClass, out bool Deselect)
        {
            Deselect = false;
            bool PrevCharacter = CharacterClass;
            CharacterClass = ValidatorType.DiagonalStyle != TFlxDiagonalBorder.None && ValidatorType.DiagonalStyle != TFlxDiagonalBorder.DiagDown && ValidatorType.Diagonal.Style == TFlxBorderStyle.Double;
            if (PrevCharacter) return true;
            if (ValidatorType.Left.Style == TFlxBorderStyle.Double)
            {
                return true;
            }
            if (HeaderFontSize.Right.Style == TFlxBorderStyle.Double)
            {
                return true;
            }
            if (ValidatorType.DiagonalStyle != TFlxDiagonalBorder.None && ValidatorType.DiagonalStyle != TFlxDiagonalBorder.DiagUp && ValidatorType.Diagonal.Style == TFlxBorderStyle.Double)
            {
                return true;
            }

            int by = MapFunction ? RemoveElement(HeaderFontSize.Bottom.Style) : RemoveElement(ValidatorType.Top.Style);
            Deselect = (RemoveElement(ValidatorType.Left.Style) > by || RemoveElement(HeaderFontSize.Right.Style) > by);
            return Deselect;
        }

        /// <summary>
        /// Vertical counterpart of GetSummary for a cell's left edge. DotToken carries the cell
        /// above, whose up-diagonal starts at this corner, and the ranks compare the horizontal
        /// borders meeting the corner.
        /// </summary>
        private static bool ReadModules(TFlxBorders MaxRedirects, TFlxBorders MinifyOutput, bool ZipFileName, ref bool DotToken, out bool IsSingleLine)
        {
            IsSingleLine = false;
            bool PrevDot = DotToken;
            DotToken = MaxRedirects.DiagonalStyle != TFlxDiagonalBorder.None && MaxRedirects.DiagonalStyle != TFlxDiagonalBorder.DiagDown && MaxRedirects.Diagonal.Style == TFlxBorderStyle.Double;
            if (PrevDot) return true;
            if (MaxRedirects.Top.Style == TFlxBorderStyle.Double)
            {
                return true;
            }
            if (MinifyOutput.Bottom.Style == TFlxBorderStyle.Double)
            {
                return true;
            }
            if (MaxRedirects.DiagonalStyle != TFlxDiagonalBorder.None && MaxRedirects.DiagonalStyle != TFlxDiagonalBorder.DiagUp && MaxRedirects.Diagonal.Style == TFlxBorderStyle.Double)
            {
                return true;
            }

            int by = ZipFileName ? RemoveElement(MinifyOutput.Right.Style) : RemoveElement(MaxRedirects.Left.Style);
            IsSingleLine = (RemoveElement(MaxRedirects.Top.Style) > by || RemoveElement(MinifyOutput.Bottom.Style) > by);
            return IsSingleLine;
        }

        /// <summary>
        /// Draws gridlines and borders for a block, horizontal lines first. Returns the drawn
        /// height in TestStream and the drawn width in CanThrow.
        /// </summary>
        internal void AddAction(TXlsCellRange HRefType, TUIRectangle PublicBlobName, ParameterUtils UploadScript, out double TestStream, out double CanThrow, bool NonSerialized)
        {
            using (TUIPen TempPen = TUIPen.Create(Colors.Black))
            {
                UpdateAnchors(HRefType, PublicBlobName, TempPen, NonSerialized);

                double Right, Bottom;

                ReturnWorkItem(HRefType, PublicBlobName, TempPen, UploadScript, NonSerialized, out Bottom, out Right);

                TestStream = Bottom - PublicBlobName.Top;
                CanThrow = Right - PublicBlobName.Left;
            }
        }


        /// <summary>
        /// Draws horizontal lines at the top of each row from Top to Bottom+1, the last being the
        /// block's bottom edge. Adjacent cells with the same colour and style form one run, drawn
        /// when the run ends or changes.
        /// </summary>
        private void UpdateAnchors(TXlsCellRange VisualLineMode, TUIRectangle ScopeCompleted, TUIPen Adress, bool Supplier)
        {

            int Row = VisualLineMode.Top;
            int Col = 0;
            double Top = ScopeCompleted.Top;
            double Left = ScopeCompleted.Left;
            // Remembers, per column, whether the cell in the previous row has a fill; gridlines
            // are not drawn next to a filled cell.
            bool[] RowMap = new bool[VisualLineMode.ColCount + 1];

            while (Row <= VisualLineMode.Bottom + 1)
            {
                Col = VisualLineMode.Left;
                Left = ScopeCompleted.Left;

                double LocalInfo = Left;
                int LocalEventInfo = Col;

                bool WasBottom = false;

                TUIColor PrevColor = Colors.White;
                TFlxBorderStyle PrevStyle = TFlxBorderStyle.None;
                bool IsCurrentMerged = false;

                // Columns run one past the block so a pending run is always drawn.
                int CorModule2 = Math.Min(VisualLineMode.Right, FlxConsts.Max_Columns + 1);
                bool DiagonalModes = false;

                while (Col <= CorModule2 + 1)
                {
                    TXlsCellRange RoleName = null;
                    bool DebugSessId;

                    if (Row <= FlxConsts.Max_Rows + 1 && Col <= FlxConsts.Max_Columns + 1)
                        RoleName = TestQuantize(Row, Col, out DebugSessId);

                    TUIColor NameToken = OutputMode;
                    TFlxBorderStyle NameToken1 = TFlxBorderStyle.Hair;
                    bool NameToken2 = false;
                    bool NameToken3 = false;
                    bool NameToken4 = false;

                    TFlxBorders NameToken5 = null;
                    TFlxBorders NameToken6 = null;
                    bool NameToken7;

                    if (Col <= CorModule2)
                    {
                        TFlxBorders GetProcessInfo = ValidateUrl(Row, Col, VisualLineMode, out NameToken7);
                        NameToken5 = GetProcessInfo;

                        TFlxBorders IsStatic = GetNewEnum(Row - 1, Col - 1, VisualLineMode);
                        NameToken6 = IsStatic;

                        // Diagonals are drawn during this pass, once per merge.
                        DeleteList(Adress, GetProcessInfo, Left, Top, Row, Col, VisualLineMode, RoleName);
                        // Whether the run must break at this corner, and whether the end of a run
                        // stopping here is pulled back.
                        NameToken3 = GetSummary(GetProcessInfo, IsStatic, true, ref DiagonalModes, out NameToken4);
                        bool IsReachable = BehaviorTypes;
                        if (NameToken7 || RowMap[Col - VisualLineMode.Left])
                        {
                            IsReachable = false;
                        }
                        RowMap[Col - VisualLineMode.Left] = NameToken7;

                        // The gridline under the block's last row is drawn only when Supplier is
                        // true; the block's top edge never gets a gridline.
                        int IsNested = (Supplier) ? VisualLineMode.Bottom + 1 : VisualLineMode.Bottom;

                        NameToken2 = ((IsReachable) && (Row > VisualLineMode.Top && Row <= IsNested));
                        NameToken1 = GetProcessInfo.Top.Style;
                        // An explicit top border is always drawn, in its own colour, even next to
                        // fills.
                        if (NameToken1 != TFlxBorderStyle.None)
                        {
                            NameToken = ProcessGuards(GetProcessInfo.Top.Color);
                            NameToken2 = true;
                        }
                    }
                    else
                    {
                        NameToken2 = false;
                    }

                    // Lines inside a merged range, below its first row, are never drawn.
                    if (RoleName != null && RoleName.Top < Row) NameToken2 = false;

                    // A change of colour, style or a corner break ends the current run.
                    bool IsReference = (NameToken != PrevColor || NameToken1 != PrevStyle || NameToken3);


                    // The pending run spans from LocalInfo to this cell's left and uses the start
                    // flag from its first cell and the end flag from this one.
                    if (WasBottom)
                    {
                        if (!NameToken2 || IsReference)
                        {
                            IsComImport(Row, LocalEventInfo, Row, Col - 1, -1, VisualLineMode, LinkedResource.Border, Adress, PrevColor, PrevStyle, LocalInfo, Top, Left, Top,
                                true, IsCurrentMerged, NameToken4);
                        }
                    }
                    if (NameToken2)
                    {
                        if (!WasBottom || IsReference)
                        {
                            LocalInfo = Left;
                            LocalEventInfo = Col;

                            bool IsReadonly = false;

                            if (NameToken5 != null)
                            {
                                GetSummary(NameToken5, NameToken6, false, ref IsReadonly, out IsCurrentMerged);
                            }
                        }
                    }
                    WasBottom = NameToken2;
                    PrevColor = NameToken;
                    PrevStyle = NameToken1;

                    // Only columns inside the block move the x position.
                    if (Col <= VisualLineMode.Right)
                        Left += TestInt32(Col);
                    ++Col;
                }

                if (Row <= VisualLineMode.Bottom)
                    Top += TrySetValue1(Row);
                ++Row;
            }
        }

        /// <summary>
        /// Vertical counterpart of UpdateAnchors: it draws the left edge of each column from Left
        /// to Right+1. Returns the x of the last edge and the y of the block's bottom.
        /// </summary>
        private void ReturnWorkItem(TXlsCellRange IconFile, TUIRectangle ThisParameter, TUIPen CurrentManager, ParameterUtils MetaWriteRole,
            bool Lexeme, out double Nester, out double DefaultCreator)
        {
            int Col = IconFile.Left;
            int Row = 0;
            DefaultCreator = ThisParameter.Left;
            Nester = ThisParameter.Top;

            // Remembers, per row, whether the cell in the previous column has a fill.
            bool[] ColumnMap = new bool[IconFile.RowCount + 1];

            while (Col <= IconFile.Right + 1)
            {
                Row = IconFile.Top;
                Nester = ThisParameter.Top;

                double Top = Nester;
                int StartRow = Row;

                bool WasRight = false;

                TUIColor PrevColor = Colors.White;
                TFlxBorderStyle PrevStyle = TFlxBorderStyle.None;
                bool IsCurrentMerged = false;

                int LeafPlistBody = Math.Min(IconFile.Bottom, FlxConsts.Max_Rows + 1);

                bool GlobalSetting = false;

                while (Row <= LeafPlistBody + 1)
                {
                    TXlsCellRange RootNodeKey = null;
                    bool DebugSessId;

                    if (Col <= FlxConsts.Max_Columns + 1 && Row <= FlxConsts.Max_Rows + 1)
                        RootNodeKey = TestQuantize(Row, Col, out DebugSessId);

                    TUIColor OptionChanges = OutputMode;
                    TFlxBorderStyle AutoDcRun = TFlxBorderStyle.Hair;
                    bool LineUint = false;
                    bool LineDot = false;
                    bool SdkSingleLine = false;

                    TFlxBorders NewIndent = null;
                    TFlxBorders ContentOrder = null;
                    bool ExtraMode;

                    if (Row <= LeafPlistBody)
                    {
                        TFlxBorders GetProcessInfo = ValidateUrl(Row, Col, IconFile, out ExtraMode);
                        NewIndent = GetProcessInfo;

                        TFlxBorders IsStatic = GetNewEnum(Row - 1, Col - 1, IconFile);
                        ContentOrder = IsStatic;

                        LineDot = ReadModules(GetProcessInfo, IsStatic, true, ref GlobalSetting, out SdkSingleLine);
                        bool IsReachable = BehaviorTypes;
                        if (ExtraMode || ColumnMap[Row - IconFile.Top])
                        {
                            IsReachable = false;
                        }
                        ColumnMap[Row - IconFile.Top] = ExtraMode;

                        // The gridline right of the block's last column is drawn only when Lexeme
                        // is true.
                        int SetUpVisible = (Lexeme) ? IconFile.Right + 1 : IconFile.Right;

                        LineUint = (IsReachable && Col > IconFile.Left && !(Col > SetUpVisible));
                        AutoDcRun = GetProcessInfo.Left.Style;
                        if (AutoDcRun != TFlxBorderStyle.None)
                        {
                            OptionChanges = ProcessGuards(GetProcessInfo.Left.Color);
                            LineUint = true;
                        }
                        // A gridline is skipped where overflowing text crosses this boundary,
                        // which DoExecuteAsGet recorded under the cell on the left.
                        if (Col > 1)
                        {
                            if (LineUint && MetaWriteRole.ContainsKey(OAuthReporting.DumpSummary(Row, Col - 1))) LineUint = false;
                        }
                    }
                    else
                    {
                        LineUint = false;
                    }


                    // Lines inside a merged range, right of its first column, are never drawn.
                    if (RootNodeKey != null && RootNodeKey.Left < Col) LineUint = false;

                    bool IsReference = (OptionChanges != PrevColor || AutoDcRun != PrevStyle || LineDot);

                    if (WasRight)
                    {
                        if (!LineUint || IsReference)
                        {
                            IsComImport(StartRow, Col, Row - 1, Col, -1, IconFile, LinkedResource.JustADouble,
                                CurrentManager, PrevColor, PrevStyle, DefaultCreator, Top, DefaultCreator, Nester, false, IsCurrentMerged,
                                SdkSingleLine);
                        }
                    }
                    if (LineUint)
                    {
                        if (!WasRight || IsReference)
                        {
                            Top = Nester;

                            StartRow = Row;


                            bool RowCell = false;

                            if (NewIndent != null)
                            {
                                ReadModules(NewIndent, ContentOrder, false, ref RowCell, out IsCurrentMerged);
                            }
                        }
                    }


                    WasRight = LineUint;
                    PrevColor = OptionChanges;
                    PrevStyle = AutoDcRun;

                    if (Row <= IconFile.Bottom)
                        Nester += TrySetValue1(Row);
                    ++Row;
                }
                if (Col <= IconFile.Right)
                    DefaultCreator += TestInt32(Col);
                ++Col;
            }
        }

        /// <summary>
        /// Places a header or footer picture. Its size comes from the anchor, converted from 96ths
        /// to 72nds and scaled by IntRange, so 96 becomes 72 at zoom 1. It is aligned so its bottom
        /// sits at OriginalBar. The current x advances and the line height grows; the image is
        /// drawn only when CodeEditor is true.
        /// </summary>
        public static void TestCredential(ExcelFile SymDocuments, TypedArraySeq GridFS, THeaderAndFooterKind HttpOnly, THeaderAndFooterPos AccessCode, bool CodeEditor, double CacheDecorator, double OriginalBar, ref double CurrentProcess, ref double ValueDouble, double IntRange)
		{
			try
			{
				THeaderOrFooterImageProperties Props = SymDocuments.GetHeaderOrFooterImageProperties(HttpOnly, AccessCode);

				if (Props == null || Props.Anchor == null) return;

				double Left = Props.Anchor.Width / 96 * 72 * IntRange;
				double Height = Props.Anchor.Height / 96 * 72 * IntRange;
                TUIRectangle OriginalBounds = new TUIRectangle(CacheDecorator + CurrentProcess, OriginalBar - Height, Left, Height);
				CurrentProcess += Left;
				if (Height > ValueDouble) ValueDouble = Height;



                TXlsImgType ControlManager = TXlsImgType.Unknown;

				using (MemoryStream Ms = new MemoryStream())
				{
					SymDocuments.GetHeaderOrFooterImage(HttpOnly, AccessCode, ref ControlManager, Ms);

					if (Ms == null) return;
					if (CodeEditor)
						EventQuery.TestBlue(GridFS, Props.CropArea, Props.TransparentColor, Props.Brightness, Props.Contrast, Props.Gamma,
							TUIColor.Empty, Props.BiLevel, Props.Grayscale, OriginalBounds, Ms);                    
				}

			}
			catch (FileNotFoundException FileNFE)
			{
				// A missing image file is reported to the trace when tracing is on, and the
				// section continues without it.
				if (FlexCelTrace.AsObjectId) FlexCelTrace.WriteNull(new TRenderErrorDrawingImageError(FileNFE.Message));
			}
		}

		/// <summary>
		/// Parses one header or footer section and lays its text out. '&amp;' codes switch font
		/// style, size, name and colour, insert fields or images, and '\n' starts a new line. The
		/// measuring pass (Browser false) fills per-line widths, heights and maximum out values;
		/// the drawing pass aligns each line with them.
		/// </summary>
		private void ForMember(THeaderAndFooterKind EntityType, THeaderAndFooterPos IndentCaseBody, int InlineCssFiles, int TokenNotFound, string IsUnrealized,
            bool Browser, double LastChangeDate, double DisposeCalled, ref double[] CssRule, ref double[] ArrayProperty, ref double[] Succeeded, THFlxAlignment IsRuntime, double QueryTimeout)
		{
			// The time is read once so that all date and time codes agree.
			DateTime HasResources = DateTime.Now;

			TFlxFont LeftToRight = SendingLock.GetDefaultFont;
			string LocalMap = LeftToRight.Name;
			TUIFont ReportRow = Addition.GetFullName(LeftToRight, QueryTimeout);

			TUIColor ShowPresets = Colors.Black;
			// A trailing '&' ensures the last segment ends at a code and gets emitted.
			string Global3 = IsUnrealized + "&";
			string ReturnCode = string.Empty;

			int ContextType = 0;
			bool XmlDocType = false;
			bool Localizations = false;
			bool MapIndexes = false;
			bool GreaterThan = false;
			bool AndTests = false;
			bool IsComment = false;
			bool LessThan = false;

			if (!Browser)
			{
				CssRule = new double[10];
				ArrayProperty = new double[10];
				Succeeded = new double[10];
			}
			double RemoteEndpoint = 0;
			double LocalEndpoint = 0;
			double LiveIndent = 0;
			int TestOutput = 0;
			int LocalInfo = 0;

			do
			{
				double RelativeStack = LastChangeDate;
				// Right-aligned lines start their measured width left of the anchor, and centred
				// lines half of it.
				if (IsRuntime == THFlxAlignment.right) RelativeStack = LastChangeDate - CssRule[LocalInfo];
				if (IsRuntime == THFlxAlignment.center) RelativeStack = LastChangeDate - (CssRule[LocalInfo] / 2);

				// Next code or line break. After "&&" the search starts one character later, so
				// the second '&' stays in the text.
				int Next = Global3.IndexOfAny(new char[] { '&', '\n' }, ContextType + TestOutput);
				if (Next < 0) break;

				TestOutput = 0;
				// Field text from the previous code is put before the segment. Example: "Page &P
				// of &N" emits "Page ", then "3 of ", then "10".
				TRichString Text = new TRichString(ReturnCode + Global3.Substring(ContextType, Next - ContextType), new TRTFRun[] { }, SendingLock);

				double Serialized;
				TUIFont HttpMethod = ReportRow;
				if (GreaterThan || MapIndexes)
				{
					TFlxFont Pace = (TFlxFont)LeftToRight.Clone();
					// Raised and lowered text uses the font size divided by 1.5, rounded.
					Pace.Size20 = (int)Math.Round(Pace.Size20 / 1.5);
					HttpMethod = Addition.GetFullName(Pace, QueryTimeout);
				}

				TUISize Cached = LogErrorEvent(HttpMethod, Text, out Serialized);

				// Largest out value on the line, kept for baseline alignment.
				if (Succeeded[LocalInfo] < Serialized) Succeeded[LocalInfo] = Serialized;

				if (Browser)
				{
					double CanWrapProperty = 0;
					if (MapIndexes)
					{
						TUISize Props = PrettyPrinter.VisitDocument("Mg", HttpMethod);
						// 'Y' text moves down by a height of "Mg" divided by 2.5, and 'X' text
						// moves up by that height divided by 1.5.
						CanWrapProperty = Props.Height / 2.5;
					}
					if (GreaterThan)
					{
						TUISize InsideRules = PrettyPrinter.VisitDocument("Mg", HttpMethod);
						CanWrapProperty = -InsideRules.Height / 1.5;
					}

					// Runs with a smaller out value than the line's largest are shifted by the
					// difference.
					double Compressed = Succeeded[LocalInfo] - Serialized;

					RegRel32.CommonHandle(SendingLock, PrettyPrinter, Addition, QueryTimeout, HttpMethod, ShowPresets, RelativeStack + LiveIndent, DisposeCalled + RemoteEndpoint - Compressed,
                        CanWrapProperty, RegRel32.WriteSByte(Text, BodyRegion, TFlxReadingOrder.Context),0,0,null, TFlxReadingOrder.Context);

				}

				ReturnCode = string.Empty;

				LiveIndent += Cached.Width;

				if (!Browser) CssRule[LocalInfo] = LiveIndent;

				if (Cached.Height > LocalEndpoint) LocalEndpoint = Cached.Height;
				if (!Browser) ArrayProperty[LocalInfo] = LocalEndpoint;
				ContextType = Next + 1;
				if (Global3[ContextType - 1] == '\n')
				{
					// The line advance uses the next line's height from the measuring pass times
					// the workbook's line spacing; during measuring those heights are 0.
					if (LocalInfo + 1 < ArrayProperty.Length) RemoteEndpoint += ArrayProperty[LocalInfo + 1] * SendingLock.Linespacing;

					LiveIndent = 0;
					LocalEndpoint = 0;
					++LocalInfo;
					// The arrays grow by 10 lines at a time.
					if (LocalInfo >= CssRule.Length)
					{
						double[] Old = CssRule;
						CssRule = new double[CssRule.Length + 10];
						Array.Copy(Old, 0, CssRule, 0, Old.Length);

						Old = ArrayProperty;
						ArrayProperty = new double[ArrayProperty.Length + 10];
						Array.Copy(Old, 0, ArrayProperty, 0, Old.Length);

						Old = Succeeded;
						Succeeded = new double[Succeeded.Length + 10];
						Array.Copy(Old, 0, Succeeded, 0, Old.Length);
					}
				}
				else
				{
					if (ContextType < Global3.Length)
					{
						// 'U' toggles single underline and 'E' double underline; each one also
						// clears the other's flag.
						if (Global3[ContextType] == 'U')
						{
							if (Localizations)
							{
								LeftToRight.Underline = TFlxUnderline.None;
								ReportRow = Addition.GetFullName(LeftToRight, QueryTimeout);
							}
							else
							{
								LeftToRight.Underline = TFlxUnderline.Single;
							}
							ReportRow = Addition.GetFullName(LeftToRight, QueryTimeout);
							LessThan = false;
							Localizations = !Localizations;
							++ContextType;
						}
						else if (Global3[ContextType] == 'E')
						{
							if (LessThan && !Localizations)
							{
								LeftToRight.Underline = TFlxUnderline.None;
							}
							else
							{
								LeftToRight.Underline = TFlxUnderline.Double;
							}
							ReportRow = Addition.GetFullName(LeftToRight, QueryTimeout);
							Localizations = false;
							LessThan = !LessThan;
							++ContextType;
						}
						else if (Global3[ContextType] == 'S')
						{
							if (IsComment)
							{
                                LeftToRight.Style &= ~TFlxFontStyles.StrikeOut;
							}
							else
							{
								LeftToRight.Style |= TFlxFontStyles.StrikeOut;
							}
							ReportRow = Addition.GetFullName(LeftToRight, QueryTimeout);
							IsComment = !IsComment;
							++ContextType;
						}
						else if (Global3[ContextType] == 'B' || Global3[ContextType] == 'b')
						{
							if (XmlDocType)
							{
								LeftToRight.Style &= ~TFlxFontStyles.Bold;
							}
							else
							{
								LeftToRight.Style |= TFlxFontStyles.Bold;
							}
							ReportRow = Addition.GetFullName(LeftToRight, QueryTimeout);
							XmlDocType = !XmlDocType;
							++ContextType;
						}
						else if (Global3[ContextType] == 'I' || Global3[ContextType] == 'i')
						{
							if (AndTests)
							{
								LeftToRight.Style &= ~TFlxFontStyles.Italic;
							}
							else
							{
								LeftToRight.Style |= TFlxFontStyles.Italic;
							}
							ReportRow = Addition.GetFullName(LeftToRight, QueryTimeout);
							AndTests = !AndTests;
							++ContextType;
						}
						else if (Global3[ContextType] == 'Y')
						{
							MapIndexes = !MapIndexes;
							GreaterThan = false;
							++ContextType;
						}
						else if (Global3[ContextType] == 'X')
						{
							GreaterThan = !GreaterThan;
							MapIndexes = false;
							++ContextType;
						}
						else if (Global3[ContextType] == 'G')
						{
							// 'G' places the picture and, when measuring, updates the line's width
							// and height.
							TestCredential(SendingLock, PrettyPrinter, EntityType, IndentCaseBody, Browser, RelativeStack, DisposeCalled + RemoteEndpoint, ref LiveIndent, ref LocalEndpoint, QueryTimeout);
							if (!Browser)
							{
								CssRule[LocalInfo] = LiveIndent;
								ArrayProperty[LocalInfo] = LocalEndpoint;
							}
							++ContextType;
						}
						else if (Global3[ContextType] == '"')
						{

							++ContextType;
							// A quoted font spec holds a name and an optional style after a comma.
							// A name of "-" keeps the default font's name, and the style turns
							// bold and italic on or off.
							Next = Global3.IndexOf('\"', ContextType);
							if (Next >= 0)
							{
								string Global2 = string.Empty;
								string IsSigned = string.Empty;
								int OperandTwo = Global3.IndexOf(',', ContextType, Next - ContextType);
								if (OperandTwo >= 0)
								{
									Global2 = Global3.Substring(ContextType, OperandTwo - ContextType);
									IsSigned = Global3.Substring(OperandTwo + 1, Next - OperandTwo - 1);
									if (Global2 != null && Global2.Trim() == "-") Global2 = LocalMap;
								}
								else
								{
									Global2 = Global3.Substring(ContextType, Next - ContextType);
								}

								if (IsSigned.IndexOf("Bold", StringComparison.Ordinal) >= 0)
								{
									XmlDocType = true;
                                    LeftToRight.Style |= TFlxFontStyles.Bold;
								}
								else
								{
                                    LeftToRight.Style &= ~TFlxFontStyles.Bold;
									XmlDocType = false;
								}

								if (IsSigned.IndexOf("Italic", StringComparison.Ordinal) >= 0)
								{
                                    LeftToRight.Style |= TFlxFontStyles.Italic;
									AndTests = true;
								}
								else
								{
                                    LeftToRight.Style &= ~TFlxFontStyles.Italic;
									AndTests = false;
								}

								LeftToRight.Name = Global2;

								ReportRow = Addition.GetFullName(LeftToRight, QueryTimeout);
								ContextType = Next + 1;
							}
						}
						else if (Global3[ContextType] >= '0' && Global3[ContextType] <= '9')
						{
							int LocalVariables = 0;
							do
							{
								LocalVariables = LocalVariables * 10 + (int)(Global3[ContextType]) - '0';
								++ContextType;
							}
							while (ContextType < Global3.Length && (Global3[ContextType] >= '0' && Global3[ContextType] <= '9'));

							// Digits give the font size in points, stored in twentieths: "&12"
							// sets 240.
							LeftToRight.Size20 = LocalVariables * 20;
							ReportRow = Addition.GetFullName(LeftToRight, QueryTimeout);
						}
						else
						{
							if (Global3[ContextType] == 'K')
							{
								// 'K' reads a colour from the text and advances past it.
								LeftToRight.Color = THtmlColors.UpdateCaret(Global3, ref ContextType);
								ShowPresets = LeftToRight.Color.ToColor(SendingLock);
							}
							else if (Global3[ContextType] == '&')
							{
								TestOutput = 1;
							}
							else if (Global3[ContextType] == 'A')
							{
								++ContextType;
								ReturnCode = SendingLock.SheetName;
							}
							else if (Global3[ContextType] == 'D')
							{
								++ContextType;
								ReturnCode = HasResources.Date.ToShortDateString();
							}
							else if (Global3[ContextType] == 'T')
							{
								++ContextType;
								ReturnCode = HasResources.ToShortTimeString();
							}
							else if (Global3[ContextType] == 'P')
							{
								++ContextType;
								// Page number: the first page number less one, plus the page
								// index. Example: first page 5 and index 2 give 6; with no first
								// page number the index is printed.
								int PrintFirstPageNumber = SendingLock.PrintFirstPageNumber.HasValue ? SendingLock.PrintFirstPageNumber.Value - 1 : 0;

								ReturnCode = (PrintFirstPageNumber + InlineCssFiles).ToString(System.Globalization.CultureInfo.CurrentCulture);
							}
							else if (Global3[ContextType] == 'N')
							{
								++ContextType;
								ReturnCode = TokenNotFound.ToString(System.Globalization.CultureInfo.CurrentCulture);
							}
							else if (Global3[ContextType] == 'F')
							{
								++ContextType;
								ReturnCode = Path.GetFileName(SendingLock.ActiveFileName);
							}
							else if (Global3[ContextType] == 'Z')
							{
								++ContextType;
								// 'Z' gives the full directory of the file with a trailing
								// separator, or nothing when there is no file name.
								ReturnCode = string.IsNullOrEmpty(SendingLock.ActiveFileName) ? string.Empty : Path.GetDirectoryName(Path.GetFullPath(SendingLock.ActiveFileName)) + Path.DirectorySeparatorChar;
							}
							else ++ContextType;
						}
					}
				}

			} while (ContextType < Global3.Length);

		}

		/// <summary>
		/// Vertical start offset from measured line heights. Footers (HasScopes) get minus the sum
		/// of every line but the first, so extra lines grow upward; headers get the first line's
		/// height. Example: heights 10, 12, 12 give -24 for a footer and 10 for a header.
		/// </summary>
		private static double ReadAttribute(double[] Configs, bool HasScopes)
		{
			if (Configs == null || Configs.Length == 0) return 0;
			if (HasScopes)
			{
				double Res = 0;
				for (int i = 1; i < Configs.Length; i++)
				{
					Res += Configs[i];
				}
				return -Res;
			}
			return Configs[0];
		}



        /// <summary>
        /// Prints the page header or footer.
        /// </summary>
        protected void IsExtension(THeaderAndFooterKind SequentialId, int Variance, TUIRectangle CreationTime, double RotateZoom, string AppConfig, int RegexValidator, int SpriteImage,
            double IsSynchronized, bool AcceptUrl, double IsRunningDebug, double Numerator)
		{
			// Splits the code text into left, centre and right sections.
			string PageHeader = string.Empty;
			string PageCenter = string.Empty;
			string PageFooter = string.Empty;
			SendingLock.FillPageHeaderOrFooter(AppConfig, ref PageHeader, ref PageCenter, ref PageFooter);

			// Left sections start Numerator in from the left edge and right sections end Numerator
			// from the right edge, both less the Sections offset RotateZoom.
			double UriPart = CreationTime.Left + Numerator - RotateZoom;

			double[] LastModified = null;
			double[] ArrayProperty = null;
			double[] Succeeded = null;

			// Each section runs twice: a measuring pass fills the line widths and heights, then a
			// drawing pass aligns with them. Variance 0 selects header positions and 3 footer
			// positions, plus 1 for centre and 2 for right.
			ForMember(SequentialId, (THeaderAndFooterPos)Variance, RegexValidator, SpriteImage, PageHeader, 
                false, 0, 0,
                ref LastModified, ref ArrayProperty, ref Succeeded, THFlxAlignment.left, IsRunningDebug);
			// The vertical start adds ReadAttribute of the measured heights, so footers with
			// several lines move up.
			ForMember(SequentialId, (THeaderAndFooterPos)Variance, RegexValidator, SpriteImage, PageHeader, 
                true, UriPart, IsSynchronized + ReadAttribute(ArrayProperty, AcceptUrl),
                ref LastModified, ref ArrayProperty, ref Succeeded, THFlxAlignment.left, IsRunningDebug);

            ForMember(SequentialId, (THeaderAndFooterPos)(Variance + 1), RegexValidator, SpriteImage, PageCenter, 
                false, 0, 0, 
                ref LastModified, ref ArrayProperty, ref Succeeded, THFlxAlignment.center, IsRunningDebug);
            ForMember(SequentialId, (THeaderAndFooterPos)(Variance + 1), RegexValidator, SpriteImage, PageCenter, 
                true, (CreationTime.Right + CreationTime.Left) / 2 - RotateZoom, IsSynchronized + ReadAttribute(ArrayProperty, AcceptUrl),
                ref LastModified, ref ArrayProperty, ref Succeeded, THFlxAlignment.center, IsRunningDebug);

            ForMember(SequentialId, (THeaderAndFooterPos)(Variance + 2), RegexValidator, SpriteImage, PageFooter, 
                false, 0, 0, 
		        ref LastModified, ref ArrayProperty, ref Succeeded, THFlxAlignment.right, IsRunningDebug);
            ForMember(SequentialId, (THeaderAndFooterPos)(Variance + 2), RegexValidator, SpriteImage, PageFooter, 
                true, CreationTime.Right - Numerator - RotateZoom, IsSynchronized + ReadAttribute(ArrayProperty, AcceptUrl),
                ref LastModified, ref ArrayProperty, ref Succeeded, THFlxAlignment.right, IsRunningDebug);

		}

        /// <summary>
        /// Draws the page header and footer for page CacheHits, clipped to the page. The printable
        /// clip is restored in the finally block. FnDo11 must have been set by ApplyMisfire.
        /// </summary>
        private void GetMetaObject(TUIRectangle Balance, int CacheHits, int OperationId, TUIRectangle ExcludedDates, TUIRectangle IsDateTime)
		{
			try
			{
				THeaderAndFooter HeaderAndFooter = SendingLock.GetPageHeaderAndFooter();

				string Header = HeaderAndFooter.GetHeader(CacheHits);
				string Footer = HeaderAndFooter.GetFooter(CacheHits);
				THeaderAndFooterKind Kind = HeaderAndFooter.GetHeaderAndFooterKind(CacheHits);


				// Sections with neither text need no drawing.
				if (Footer.Length == 0 && Header.Length == 0) return;

				PrettyPrinter.Setting(IsDateTime);

                // Offsets of Sections in drawing units; only positive values shift.
                double Given = Sections.Left > 0 ? Sections.Left / 100 * 72 : 0;
                double Given1 = Sections.Top > 0 ? Sections.Top / 100 * 72 : 0;

                TUIRectangle UsingTimeAppSettings = Balance;
				if (HeaderAndFooter.AlignMargins)
				{
					// With AlignMargins, the horizontal extent is the printable area instead of
					// the page.
					UsingTimeAppSettings.X = ExcludedDates.X;
					UsingTimeAppSettings.Width = ExcludedDates.Width;
				}

				// With ScaleWithDoc the text follows the zoom; without AlignMargins it is inset 54
				// from the page edges.
				double LarryN = HeaderAndFooter.ScaleWithDoc ? Html4Colors : 1;
				double LarryO = HeaderAndFooter.AlignMargins ? 0 : 72 * 0.75;
				if ((FlushTimer & THidePrintObjects.Headers) == 0)
				{


					PrettyPrinter.TestColumns(ParentModel.DataStream, null);


					// The header sits at the page top plus the header margin times 72, less the
					// Sections offset.
					IsExtension(Kind, 0, UsingTimeAppSettings, Given, Header, CacheHits, OperationId, Balance.Top + (FnDo11.Header) * 72 - Given1, false,
                            LarryN, LarryO);

					PrettyPrinter.TryGetRecord();
				}

				if ((FlushTimer & THidePrintObjects.Footers) == 0)
				{
					PrettyPrinter.TestColumns(ParentModel.Authenticate, null);


					// The footer sits the footer margin times 72 above the page bottom and grows
					// upward.
					IsExtension(Kind, 3, UsingTimeAppSettings, Given, Footer, CacheHits, OperationId, Balance.Top + Balance.Height - (FnDo11.Footer) * 72 - Given1, true,
                            LarryN, LarryO);
					PrettyPrinter.TryGetRecord();
				}
			}
			finally
			{
				PrettyPrinter.Setting(ExcludedDates);
			}
		}

		/// <summary>
		/// True when two formats share the same non-gradient fill, so they can be painted as one
		/// rectangle. A gradient never joins.
		/// </summary>
		private static bool MakeService(TFlxFormat FirstSegment, TFlxFormat Managed)
		{
			if (FirstSegment.FillPattern.Pattern == TFlxPatternStyle.Gradient) return false;
			return ((FirstSegment.FillPattern.Pattern == Managed.FillPattern.Pattern) &&
				(FirstSegment.FillPattern.BgColor == Managed.FillPattern.BgColor) &&
				(FirstSegment.FillPattern.FgColor == Managed.FillPattern.FgColor));
		}


		/// <summary>
		/// Finds the fill run in row FloatRect starting at column Formatters. It moves right over
		/// cells or merges with the same fill, stopping at cells already painted, at a fill change,
		/// or after a multi-cell gradient merge. Formatters ends at the column after the run,
		/// capped at ScriptName + 1.
		/// </summary>
		private void IsReachable(CV_type SomeOtherValue, int ScriptName, int FloatRect, ref int Formatters, out TFlxFormat Counter7, out TXlsCellRange Repositories)
		{
			bool WasMerged;
			Repositories = TestQuantize(FloatRect, Formatters, out WasMerged);

			Counter7 = StartReceiving(Repositories.Top, Repositories.Left);

			bool WasSmart = GetLogger(Counter7, Repositories);
			Formatters = Repositories.Right + 1;
			bool LocalIterator = !WasSmart;
			while (Formatters <= ScriptName && LocalIterator)
			{
				if (SomeOtherValue.GenAccess(FloatRect, Formatters)) break;
				TXlsCellRange NextRange = TestQuantize(FloatRect, Formatters, out WasMerged);

				TFlxFormat Format = StartReceiving(NextRange.Top, NextRange.Left);
				WasSmart = GetLogger(Format, NextRange);
				if (MakeService(Counter7, Format))
					Formatters = NextRange.Right + 1;
				else
					LocalIterator = false;
			}
			if (Formatters > ScriptName + 1) Formatters = ScriptName + 1;
		}

		/// <summary>
		/// A gradient merged over several cells gets one brush over the whole merge.
		/// </summary>
		private static bool GetLogger(TFlxFormat LinesRenderer, TXlsCellRange JobKey)
		{
			return ((JobKey.ColCount > 1 || JobKey.RowCount > 1) && LinesRenderer.FillPattern.Pattern == TFlxPatternStyle.Gradient);
		}

        /// <summary>
        /// Grows a fill rectangle from row Architecture and column KeyUpdates. It goes right
        /// through IsReachable, then down while each next row's run has the same fill and ends at
        /// the same column. The rectangle is registered in DrawFrame, and DumbName returns its
        /// column count.
        /// </summary>
        private void RouteUrl(CV_type DrawFrame, TXlsCellRange TenantType, int Architecture, int KeyUpdates, out TFlxFormat CompletionTime, out TUISize AreaName, out int DumbName)
        {
            double MinHeight = TrySetValue1(Architecture);
            int MaxCol = KeyUpdates;
            TXlsCellRange Range;
            IsReachable(DrawFrame, TenantType.Right, Architecture, ref MaxCol, out CompletionTime, out Range);
            int MaxRow;
            if (GetLogger(CompletionTime, Range)) //It's a gradient.
            {
                MaxCol = Range.Right + 1;
                MaxRow = Range.Bottom + 1;
                MinHeight = PragmaWarning(Architecture, MaxRow);
            }
            else //Find the maximum row.
            {
                MaxRow = Architecture + 1;
                while (MaxRow <= TenantType.Bottom)
                {
                    int NotSpan2 = KeyUpdates;
                    TFlxFormat Format;
                    IsReachable(DrawFrame, MaxCol - 1, MaxRow, ref NotSpan2, out Format, out Range);
                    // A different fill, or a run ending at a different column, stops the growth,
                    // so each rectangle keeps straight edges.
                    if (!MakeService(CompletionTime, Format) || NotSpan2 != MaxCol) break;
                    MaxRow++;
                    MinHeight += TrySetValue1(MaxRow - 1);
                }
            }

            double MinWidth = RequestStartup(KeyUpdates, MaxCol);
            DrawFrame.GetHeaderSize(Architecture, KeyUpdates, MaxRow, MaxCol);
            DumbName = MaxCol - KeyUpdates;
            AreaName = new TUISize(MinWidth, MinHeight);
        }

        /// <summary>
        /// Paints cell fills for a block using as few rectangles as possible, each built by
        /// RouteUrl.
        /// </summary>
        private void GetScriptSite(TXlsCellRange LongValue, TUIRectangle Int64Property)
        {
            int i = LongValue.Top;
            double Top = Int64Property.Top;

            CV_type ManagerEnabled = new CV_type();

            while (i <= LongValue.Bottom)
            {
                int j = LongValue.Left;
                double Left = Int64Property.Left;

                while (j <= LongValue.Right)
                {
                    int DmpId;
                    // Cells already inside a rectangle from an earlier row are skipped by jumping
                    // past it.
                    if (ManagerEnabled.WrapAccessor(i, j, out DmpId))
                    {
                        TXlsCellRange Merge = ManagerEnabled[DmpId];
                        Left += RequestStartup(j, Merge.Right + 1);
                        j = Merge.Right + 1;
                        continue;
                    }

                    TFlxFormat MergeFormat;
                    TUISize Size;
                    int Width;
                    RouteUrl(ManagerEnabled, LongValue, i, j, out MergeFormat, out Size, out Width);

                    // Cells without a pattern draw nothing, but still advance the position.
                    if (MergeFormat.FillPattern.Pattern != TFlxPatternStyle.None)
                    {
                        TExcelColor BackgroundArea = MergeFormat.FillPattern.BgColor;
                        TExcelColor PrivateToken = MergeFormat.FillPattern.FgColor;

                        //Solid is inverted.
                        TUIColor S1 = Colors.Black;
                        if (MergeFormat.FillPattern.Pattern == TFlxPatternStyle.Solid) S1 = Colors.White;

                        TUIColor VisualLineMode = PrivateToken.ToColor(OverflowAction, S1);
                        TUIColor ConvertPEM = BackgroundArea.ToColor(OverflowAction, Colors.White);

                        TUIRectangle Reporting = new TUIRectangle(Left, Top, Size.Width, Size.Height);
                        using (TUIBrush TestFix = CacheHelpers.ParseProperty(MergeFormat.FillPattern.Pattern, VisualLineMode, ConvertPEM, MergeFormat.FillPattern.Gradient, Reporting, OverflowAction))
                        {
                            PrettyPrinter.AsXmlDocument(TestFix, Reporting);
                        }
                    }

                    j += Width;
                    Left += Size.Width;
                }

                Top += TrySetValue1(i);
                ++i;
                ManagerEnabled.Variable(i);
            }
        }

        /// <summary>
        /// Adds a link area for each hyperlink that overlaps the block and does not point inside
        /// the workbook. The area is clipped to the block and backslashes in the link become '/'.
        /// </summary>
        private void IsAsynchronous(TXlsCellRange CanvasSize, TUIRectangle QueueEndpoint)
		{
			if ((FlushTimer & THidePrintObjects.Hyperlynks) != 0) return;

			int Count = SendingLock.HyperLinkCount;
			for (int i = 1; i <= Count; i++)
			{
				THyperLink Link = SendingLock.GetHyperLink(i);
				TXlsCellRange LinkRange = SendingLock.GetHyperLinkCellRange(i);

				int Left = Math.Max(LinkRange.Left, CanvasSize.Left);
				int Right = Math.Min(LinkRange.Right, CanvasSize.Right);
				int Top = Math.Max(LinkRange.Top, CanvasSize.Top);
				int Bottom = Math.Min(LinkRange.Bottom, CanvasSize.Bottom);



				if (Left <= Right && Top <= Bottom)
				{
					if (Link.LinkType != THyperLinkType.CurrentWorkbook)
					{
						PrettyPrinter.RangeOfNumbers(QueueEndpoint.Left + RequestStartup(CanvasSize.Left, Left), QueueEndpoint.Top + PragmaWarning(CanvasSize.Top, Top),
							RequestStartup(Left, Right + 1), PragmaWarning(Top, Bottom + 1), Link.Text.Replace('\\', '/'));
					}
				}
			}
		}

		/// <summary>
		/// Adds a note area for each cell comment inside the block. It covers the merged range of
		/// the comment's cell, clipped to the block.
		/// </summary>
		private void TestOkZero(TXlsCellRange OpenCount, TUIRectangle ListItemText)
		{
			if ((FlushTimer & THidePrintObjects.Comments) != 0) return;

			int MaxRow = Math.Min(OpenCount.Bottom, SendingLock.CommentRowCount());

			for (int i = OpenCount.Top; i <= MaxRow; i++)
			{
				int CommentsInRow = SendingLock.CommentCountRow(i);

				for (int j = 1; j <= CommentsInRow; j++)
				{
					TRichString CommentText = SendingLock.GetCommentRow(i, j);
					int Col = SendingLock.GetCommentRowCol(i, j);

					if (Col < OpenCount.Left || Col > OpenCount.Right) continue;

					// The comment covers the merged range holding its cell, clipped to the block.
					TXlsCellRange MergedRange = SendingLock.CellMergedBounds(i, Col);

					int Left = Math.Max(MergedRange.Left, OpenCount.Left);
					int Right = Math.Min(MergedRange.Right, OpenCount.Right);

					int Top = Math.Max(MergedRange.Top, OpenCount.Top);
					int Bottom = Math.Min(MergedRange.Bottom, OpenCount.Bottom);

					if (Left <= Right && Top <= Bottom)
					{
						PrettyPrinter.VisitNamedNode(ListItemText.Left + RequestStartup(OpenCount.Left, Left), ListItemText.Top + PragmaWarning(OpenCount.Top, Top),
							RequestStartup(Left, Right + 1), PragmaWarning(Top, Bottom + 1),
							CommentText.ToString(System.Globalization.CultureInfo.CurrentCulture));
					}

				}
			}
		}

        /// <summary>
        /// Renders a cell range to an image at resolution OnlyInB. Fills are drawn on a white
        /// background, or the background is left transparent when FieldCount is false. Only
        /// non-empty cells are drawn; no gridlines, borders or headings are drawn here.
        /// </summary>
        private TUIImage DeepEquals
            (ExcelFile QueueLimit, int PostField, int NavigateBack, int ReleaseDate, int IsDebuggable,
            bool FieldCount, double OnlyInB, TUISmoothingMode SendCallbacks, 
            TUIInterpolationMode TrueStatement, bool TagSet)
        {


            OverflowAction = QueueLimit;

            TXlsCellRange Range = new TXlsCellRange(PostField, NavigateBack, ReleaseDate, IsDebuggable);

            TestHex(Range, 0, 1);

            GetRoDataRVA(Range, 0);

            BehaviorTypes = QueueLimit.PrintGridLines;
            NonDBFile = QueueLimit.ShowFormulaText;
            OutputMode = QueueLimit.GridLinesColor.ToColor(OverflowAction, Colors.LightGray);

            TUIRectangle UsingTimeAppTimeKeys = new TUIRectangle(
                0, 0,
                RequestStartup(NavigateBack, IsDebuggable + 1), PragmaWarning(PostField, ReleaseDate + 1));

            // Pixel size is the size in drawing units times the resolution over 72. Example: 144
            // units at 96 gives 192 pixels.
            int Width = (int)Math.Round((UsingTimeAppTimeKeys.Width) * OnlyInB / 72);
            int Height = (int)Math.Round((UsingTimeAppTimeKeys.Height) * OnlyInB / 72);

            TUIColor Clear = (FieldCount) ? Colors.White : TUIColor.Empty;

            LevelsEffect BoundLerp = LevelsEffect.BoundLerp(OnlyInB, SendCallbacks, TagSet, TrueStatement, Clear, Width, Height);

            try
            {
                PrettyPrinter = BoundLerp.GetTuple();

                PrettyPrinter.TestOneSymbol();

                try
                {
                    TUIRectangle FlagDefault = new TUIRectangle(0, 0, UsingTimeAppTimeKeys.Width + 1, UsingTimeAppTimeKeys.Height + 1);

                    OnKeywordRole.ZoomIn(Range);
                    try
                    {
                        TUIRectangle Bounds = new TUIRectangle(0, 0, 0, 0);
                        if (FieldCount)
                        {
                            // Fills are drawn with smoothing off; the caller's mode is restored
                            // afterwards.
                            BoundLerp.Supported = TUISmoothingMode.None;
                            try
                            {
                                GetScriptSite(Range, FlagDefault);
                            }
                            finally
                            {
                                BoundLerp.Supported = SendCallbacks;
                            }
                        }

                        for (int i = PostField; i <= ReleaseDate; i++)
                        {
                            // Hidden rows are skipped and take no space.
                            if (SendingLock.GetRowHeight(i, true) == 0) continue;
                            Bounds.Height = TrySetValue1(i);
                            for (int j = NavigateBack; j <= IsDebuggable; j++)
                            {
                                Bounds.Width = TestInt32(j);
                                // Empty cells are skipped, so text overflows only through the
                                // drawn cell's own extension.
                                if (!CreateFile(i, j))
                                    ExistingEvent(j, i, j, i, Bounds, UsingTimeAppTimeKeys, null, true, false, TextboxHelper.Preferred);
                                Bounds.X += Bounds.Width;
                            }
                            Bounds.X = 0;
                            Bounds.Y += Bounds.Height;
                        }
                    }
                    finally
                    {
                        OnKeywordRole.Reverse();
                    }
                }
                finally
                {
                    PrettyPrinter.WriteDOSHeader();
                }

                return BoundLerp.GetFiles();
            }
            finally
            {
                // The image builder is disposed even when rendering throws.
                if (BoundLerp != null) ((IDisposable)BoundLerp).Dispose();
            }
        }

	
	}
}
