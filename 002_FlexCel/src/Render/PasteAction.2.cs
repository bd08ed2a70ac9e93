/*
 * Draws one spreadsheet cell into a rectangle on an IFlxGraphics surface. MergeTo2 is the entry
 * point: it resolves the cell's merged range, reads the value and format, and works out alignment,
 * rotation, indentation, conditional-format data bars and icons, and the texts for row 0 and
 * column 0. It then hands everything to CopyItemsTo, which lays the text out, shrinks it or
 * shortens numbers that do not fit, and calls OnFirstStart to let text spill into neighbouring
 * columns. InputVariables is shared by most methods and mirrors every horizontal offset. Between
 * TagCellBegin and TagContentEnd, the calls must happen in the order MergeTo2 makes them.
 */
using System.Drawing;
using FlexCel.Core;
using System.Globalization;










namespace FlexCel.Render
{
    using System;

    /// <summary>
    /// This class contains all the necessary information to draw a range in a spreadsheet within a rectangle.
    /// </summary>

    internal partial class PasteAction: PinnedType
    {

		#region Miembros

		#region Private Methods

			/// <summary>
			/// Formats a row number as current-culture text and wraps it in a TRichString that uses
			/// ParamCount's fonts; MergeTo2 uses it for the column-0 cells.
			/// </summary>
			private TRichString Geographic(int IntegralSets)
			{
				return new TRichString(IntegralSets.ToString(CultureInfo.CurrentCulture), PersonalInfo.ToHttpCall<TRTFRun>(), ParamCount);
			}

        /// <summary>
        /// Measures text in the given font at zoom ActionType through MergeResult.Distance. The
        /// extra value that call produces comes back in AddressFamily.
        /// </summary>
        private TUISize IsStoreToArray(TUIFont ArrayItemCount, TTextAndUnicodeInfo Organization, out double AddressFamily)
        {
            return MergeResult.Distance(Checkpointer, InitialStart, ActionType, ArrayItemCount, Organization, out AddressFamily);
        }

        /// <summary>
        /// Draws cell (row NotLike, column FavoriteCheese) inside NamespaceURI. It can call itself
        /// to draw a merged range's anchor cell or a neighbouring cell whose text reaches into this
        /// one. Does nothing when ParamCount is null. The locals start at the values used for row 0
        /// and column 0, which skip the value and format processing.
        /// </summary>
        private void MergeTo2(int FavoriteCheese, int NotLike, int PurgeStorage, int RoomId, TUIRectangle NamespaceURI, TUIRectangle InsertSQL, TcpStats IsDesktopWin32, bool ImageLinks, bool HasNamed, SortBy Rocket, EraserTool SortFly)
        {
			if (ParamCount == null) return;

            // Cell margin in output units: for example, CellMarginFactor 1, TheEncoding 50 and
            // ActionType 2 give 1 * 50 * 2 / 100 = 1.
            double AuthToken = Surname.CellMarginFactor * TheEncoding * ActionType / 100;
            bool AllowProxy = false;
            bool DelayStatus = false;
            bool TypeExpression = false;
            THFlxAlignment ExtraParam = THFlxAlignment.general;
            TVFlxAlignment TestDatabase = TVFlxAlignment.bottom;
            double InferenceScore = 0;
            bool TitleCaps = false;
            bool Character2 = false;
            double OptionalList = 0;
            TUIColor NullableGuid = Colors.Black;
            TFlxFont InitialValue = ParamCount.GetDefaultFont;
            FeatureData WrappedMap = new FeatureData(TFlxFontStyles.None);
            Controller1 StepExpression = Controller1.RemoveOn;
            Constant IsMapReduce = Constant.AlphaOnly;
            double Warnings = 0;
            double SecondsRunning = 0;
            bool IncomingToken = false;
            TRichString RevalidateTime = new TRichString();

            TFlxReadingOrder MergeFrom = TFlxReadingOrder.Context;

            TAdaptativeFormats BuildResult = null;
            bool Done = false;
            
            // Only cells with a positive row and column read a value and format. Cells in row 0 or
            // column 0 jump straight to the fixed text further down.
            if (NotLike > 0 && FavoriteCheese > 0)
			{
				// InvalidChars is the range the cell belongs to. Done is passed on to ParseMember
				// and CopyItemsTo, and with HasNamed set it ends drawing here.
				TXlsCellRange InvalidChars = Test2x2x0(NotLike, FavoriteCheese, out Done);

				if (Done && HasNamed) return;;

                // Clears the IsDesktopWin32 entries keyed by (row, column) for the columns from
                // this one up to, but not including, the range's right column.
                if (!Done && InvalidChars.Right > FavoriteCheese && IsDesktopWin32 != null)
				{
					for (int j = FavoriteCheese; j < InvalidChars.Right; j++)
						IsDesktopWin32[EqualityUtil.FormatInteger(NotLike, j)] = null;
				}

				// Both branches widen the rectangle to the whole range, but they move X
				// differently. For a range over columns 3..5 drawn from column 4, the normal
				// branch moves X left by the width of column 3. The mirrored branch moves it left
				// by the width of column 5.
				if (InputVariables)
				{
					if (InvalidChars.Left != InvalidChars.Right) NamespaceURI.Width = Intern(InvalidChars.Left, InvalidChars.Right + 1);

					if (FavoriteCheese < InvalidChars.Right)
						NamespaceURI.X -= Intern(FavoriteCheese + 1, InvalidChars.Right + 1);
				}
				else
				{
					if (FavoriteCheese > InvalidChars.Left)
						NamespaceURI.X -= Intern(InvalidChars.Left, FavoriteCheese);

					if (InvalidChars.Left != InvalidChars.Right) NamespaceURI.Width = Intern(InvalidChars.Left, InvalidChars.Right + 1);
				}

				// Rows have no mirroring: Y moves up by the heights of the rows above this one in
				// the range, and Height spans Top..Bottom.
				if (NotLike > InvalidChars.Top) NamespaceURI.Y -= EndpointForNew(InvalidChars.Top, NotLike);
				if (InvalidChars.Top != InvalidChars.Bottom) NamespaceURI.Height = EndpointForNew(InvalidChars.Top, InvalidChars.Bottom + 1);

				// If this is not the range's top-left cell, the anchor cell is drawn instead with
				// the enlarged rectangle, so a range's text is drawn only from its anchor. The
				// non-short-circuit | evaluates both tests.
				if (FavoriteCheese > InvalidChars.Left | NotLike > InvalidChars.Top)
				{
					MergeTo2(InvalidChars.Left, InvalidChars.Top, PurgeStorage, RoomId, NamespaceURI, InsertSQL, IsDesktopWin32, ImageLinks, HasNamed, Rocket, SortFly);
					return;
				}

				// Formula cells show their formula text when OriginalAsset is set, and otherwise
				// their converted result.
				object ChunkEncoding = ClearExpired(NotLike, FavoriteCheese);
				TFormula NamedType = ChunkEncoding as TFormula;
					if (NamedType != null)
					{
						if (OriginalAsset)
							ChunkEncoding = NamedType.Text;
						else
							ChunkEncoding = TExcelTypes.OnLeave1(NamedType.Result);
					}

				// ArrayType receives the conditional formatting that applies to the cell, and
				// SkipFormatter later draws its data bars and icons.
				TFlxFormat ScheduleName = ParseMember(NotLike, FavoriteCheese, Done, ImageLinks, out TDrawingConditionalFormat ArrayType);

                    MergeFrom = ScheduleName.ReadingOrder;
                    
				// GetEntry sets whether the value is text, records a numeric value for
				// General-like formats in OptionalList, and sets the default horizontal alignment
				// from the value's type.
				GetEntry(ChunkEncoding, ScheduleName, ref DelayStatus, ref OptionalList, ref StepExpression);

                AllowProxy = ScheduleName.WillWrap;
                // Precedence makes this (!DelayStatus & AllowProxy) && !Unmap2(...). A non-text
                // value keeps wrapping only when ServiceElement.Unmap2 accepts the format with
                // '\n'.
                if (!DelayStatus & AllowProxy && !ServiceElement.Unmap2(ScheduleName.Format, '\n'))
                    AllowProxy = false;

                NullableGuid = ScheduleName.Font.Color.ToColor(Surname, Colors.Black);
                // The font is cloned because it may be set to bold further down, and that change
                // must not reach the format's own font.
                InitialValue = (TFlxFont)ScheduleName.Font.Clone();
				
				// SecondsRunning becomes the width an icon takes up, and IncomingToken tells
				// whether the conditional format hides the cell value.
				if (ImageLinks && !Automatic)
				    SkipFormatter(Surname, ScheduleName, ArrayType, InitialValue, NamespaceURI, AuthToken, out SecondsRunning,  out IncomingToken) ;

				WrappedMap = new FeatureData(ScheduleName.Font.Style);

				// InferenceScore is the text angle in degrees; CopyItemsTo takes its sine and
				// cosine. TitleCaps is an extra flag that DoFlush returns.
				InferenceScore = DoFlush(ScheduleName.Rotation, out TitleCaps, InputVariables);

				// Shrink-to-fit only counts when wrapping is off.
				Character2 = ScheduleName.ShrinkToFit && !ScheduleName.WillWrap;

				TestDatabase = ScheduleName.VAlignment;
				GetVarNames(TestDatabase, InferenceScore, ref IsMapReduce);

                ExtraParam = ScheduleName.HAlignment;
				CreateGlobal(ExtraParam, ref StepExpression, out TypeExpression);


				// FormatValue may change NullableGuid to a colour from the number format. If
				// adaptive formats come back and are not empty, separators are applied to the
				// formatted text.
				RevalidateTime = TFlxNumberFormat.FormatValue(ChunkEncoding, ScheduleName.Format, ref NullableGuid, ParamCount, out _, out _, out BuildResult);
                if (BuildResult != null && !BuildResult.IsEmpty) RevalidateTime = new TRichString(BuildResult.ApplySeparators(RevalidateTime.ToString()));


				
				RevalidateTime = ArrayAccess.RemoveAllLinks(RevalidateTime, ModeKind, ScheduleName.ReadingOrder, this.Interrupted);


				

                // Indentation width is Indent * 3 * the font-0 space width * 0.743. For example,
                // indent 2 with a space width of 5 gives 22.29. It is then multiplied by
                // ActionType according to CellIndentationRendering, and in the third mode only
                // when headings are printed.
                if (ScheduleName.Indent != 0)
                {
                    Warnings = ScheduleName.Indent * 3 * ExcelMetrics.GetFont0SpaceWidth(Surname) * 0.743;

                    switch (Surname.CellIndentationRendering)
                    {
                        case TCellIndentationRendering.ScaleIndentationWithPrintScale:
                            Warnings *= ActionType;
                            break;
                        case TCellIndentationRendering.DontScaleIndentationWithPrintScaleExceptWhenPrintHeadings:
                            if (Surname.PrintHeadings)
                            {
                                Warnings *= ActionType;
                            }
                            break;
                    }
                }





			}

			// Precedence makes this column 0 && (row > 0 & !auto height): column-0 cells of rows
			// without automatic height use a bold navy font.
			if (FavoriteCheese == 0 && NotLike > 0 & !Surname.GetAutoRowHeight(NotLike))
			{
				InitialValue.Style |= TFlxFontStyles.Bold;
				NullableGuid = Colors.Navy;
			}

			// Cells in row 0 or column 0 are centred: CallVirt is the value CreateGlobal uses for
			// centre alignment. Row 0 shows NewNonce(column) and column 0 shows the row number.
			// Cell (0,0) keeps the empty text.
			if (FavoriteCheese == 0 || NotLike == 0)
			{
				StepExpression = Controller1.CallVirt;
				if (NotLike == 0 && FavoriteCheese != 0)
				{
					RevalidateTime = NewNonce(FavoriteCheese);
				}
				else if (NotLike != 0)
				{
					RevalidateTime = Geographic(NotLike);
				}
			}


			// When TestMultiply holds, this cell does not draw its own text. It looks for the
			// nearest column in either direction (skipping columns where TestMultiply also holds)
			// whose text may reach here, and draws that cell inside this cell's rectangle, which
			// is then clipped.
			if (TestMultiply(NotLike, FavoriteCheese))
			{
				if (Rocket != SortBy.RecordType)
				{
					// Walks column indexes leftwards from the previous one. Index 0 means no
					// candidate was found, so nothing is drawn.
					int MaxStackSize = ParamCount.ColToIndex(NotLike, FavoriteCheese) - 1;
					while (MaxStackSize > 0 && TestMultiply(NotLike, ParamCount.ColFromIndex(NotLike, MaxStackSize))) MaxStackSize--;
                    if (MaxStackSize > 0)
                    {
                        int WebSiteId = ParamCount.ColFromIndex(NotLike, MaxStackSize);
                        if (GetRunning(NotLike, WebSiteId)) 
                        {
                            // QSharpData turns the neighbour's column position into left and right
                            // edges measured from this rectangle, so the neighbour is drawn at its
                            // true place.
                            QSharpData(FavoriteCheese, ref NamespaceURI, WebSiteId, out double DummyCounter, out double Balance);
                            MergeTo2(WebSiteId, NotLike, PurgeStorage, RoomId, TUIRectangle.FromLTRB(DummyCounter, NamespaceURI.Top, Balance, NamespaceURI.Bottom), InsertSQL, IsDesktopWin32, ImageLinks, HasNamed, Rocket, SortFly);                        
                        }
                    }
                }

				if (Rocket != 0)
				{
					// Walks rightwards and stops past ColCountInRow. An index outside
					// 1..ColCountInRow means there is no neighbour to draw.
					int MaxStackSize = ParamCount.ColToIndex(NotLike, FavoriteCheese);
                    while (MaxStackSize > 0 && MaxStackSize <= ParamCount.ColCountInRow(NotLike) && TestMultiply(NotLike, ParamCount.ColFromIndex(NotLike, MaxStackSize))) MaxStackSize++;
                    if (MaxStackSize > 0 && MaxStackSize <=ParamCount.ColCountInRow(NotLike))
                    {
                        int WebSiteId = ParamCount.ColFromIndex(NotLike, MaxStackSize);
                        if (PrintBoolean(NotLike, WebSiteId)) 
                        {
                            QSharpData(FavoriteCheese, ref NamespaceURI, WebSiteId, out double DummyCounter, out double Balance);
                            MergeTo2(WebSiteId, NotLike, PurgeStorage, RoomId, TUIRectangle.FromLTRB(DummyCounter, NamespaceURI.Top, Balance, NamespaceURI.Bottom), InsertSQL, IsDesktopWin32, ImageLinks, HasNamed, Rocket, SortFly);
                        }
                    }
                }
				return;
			}

            // Distributed alignment takes half the indent from each side. For example, left 10,
            // width 100, icon width 12 and indent 20 give left 32 and width 100 - 12 - 20 = 68.
            double HCachedModel = ExtraParam == THFlxAlignment.distributed ? Warnings * 0.5 : 0;
            TUIRectangle LevelButton = SecondsRunning > 0 || HCachedModel > 0 ? new TUIRectangle(NamespaceURI.Left + SecondsRunning + HCachedModel, NamespaceURI.Top, NamespaceURI.Width - SecondsRunning - 2 * HCachedModel, NamespaceURI.Height) : NamespaceURI;

            // When ImageLinks is set and SortFly is 0, the cell's output is bracketed by
            // TagCellBegin and TagContentEnd. This happens even when hidden values mean no text is
            // drawn.
            if (ImageLinks && SortFly == 0) Checkpointer.TagCellBegin(RoomId, PurgeStorage);
            if (!IncomingToken) {
                var Vector1 = new TTextAndUnicodeInfo(RevalidateTime, MergeFrom);
                CopyItemsTo(ParamCount, Checkpointer, InitialStart, ActionType, ModeKind, this, FavoriteCheese, NotLike, ref LevelButton, ref InsertSQL, IsDesktopWin32, ImageLinks, HasNamed, AuthToken, AllowProxy, TypeExpression, ExtraParam, TestDatabase, InferenceScore, TitleCaps, InitialValue, ref NullableGuid, ref WrappedMap, ref StepExpression, IsMapReduce, Warnings, Vector1, Done, DelayStatus, OptionalList, BuildResult, Character2, InputVariables);
            }
            if (ImageLinks && SortFly == 0) Checkpointer.TagContentEnd();
		}





        /// <summary>
        /// Finds the left and right x of column MaxStackSize relative to the rectangle of column
        /// Property3, using Intern for the width of columns between. When InputVariables is set,
        /// the edges are measured back from the rectangle's right side.
        /// </summary>
        private void QSharpData(int Property3, ref TUIRectangle DialogState, int MaxStackSize, out double ProxyType, out double BirthdayDate)
        {
            if (InputVariables)
            {
                ProxyType = DialogState.Right - Intern(Property3, MaxStackSize + 1);
                BirthdayDate = DialogState.Right - Intern(Property3, MaxStackSize);
                return;
            }

            ProxyType = DialogState.Left + Intern(Property3, MaxStackSize);
            BirthdayDate = DialogState.Left + Intern(Property3, MaxStackSize + 1);
        }

        /// <summary>
        /// Mirrors an x position inside a width when InputVariables is set. For example, 30 in a
        /// width of 200 becomes 170; otherwise the value comes back unchanged.
        /// </summary>
        private double ProcessScript(double Logging, double FindAppData)
        {
            if (!InputVariables)
                return Logging;
            return FindAppData - Logging;
        }

        /// <summary>
        /// Draws the data bar and the icon from the cell's conditional format. TrackingLink
        /// receives the width the icon takes up (0 if none), and ChildrenTokens becomes true if
        /// either feature hides the value. Icons are skipped for rotated text.
        /// </summary>
        private void SkipFormatter(ExcelFile Clients, TFlxFormat Restore, TDrawingConditionalFormat UnderlyingType, TFlxFont IsDebugging, TUIRectangle ScheduledItems, double SubProperty1, out double TrackingLink,out bool ChildrenTokens)
        {
            TrackingLink = 0;
            ChildrenTokens = false;
            if (UnderlyingType == null) return;

            if(UnderlyingType.DataBar.HasDataBar)
            {
                if (!ChildrenTokens) ChildrenTokens = UnderlyingType.DataBar.HideValues;
                BindToType(UnderlyingType, ScheduledItems);
            }

            if (UnderlyingType.IconSet.HasIcon && Restore.Rotation == 0)
            {
                if (!ChildrenTokens) ChildrenTokens = UnderlyingType.IconSet.HideValues;
                GetBlob(Restore, UnderlyingType, IsDebugging, ScheduledItems, out TrackingLink);
            }
        }


        
        /// <summary>
        /// Draws the data bar into the cell rectangle with the cell margin, at zoom ActionType.
        /// </summary>
        private void BindToType(TDrawingConditionalFormat MyCollection, TUIRectangle FoodOfGrocery)
        {
            new AccessorFn(Checkpointer, ActionType).PerformCopy(Surname.CellMarginFactor, Automatic, FoodOfGrocery, MyCollection.DataBar);
        }




        /// <summary>
        /// The icon is a square whose side is the height of "Mg" in the cell font minus two
        /// margins, where the margin is CellMarginFactor * ActionType * 1.5. For example, a height
        /// of 15 and a margin of 1.5 give a side of 12, and PhysicalPaths returns 15. Clipping is
        /// replaced by the cell rectangle before the icon is drawn.
        /// </summary>
        private void GetBlob (TFlxFormat PrimaryKey, TDrawingConditionalFormat Durable, TFlxFont EventHubName, TUIRectangle StaticProperty, out double PhysicalPaths)
        {
            TUIFont ThumbnailDB = InitialStart.GetOrDefault(EventHubName, ActionType);

            double FlushDeferred = Surname.CellMarginFactor * ActionType * 1.5;

            TUISize AlterInfo = Checkpointer.MeasureString(TTextAndUnicodeInfo.Mg, ThumbnailDB, (TUIInfo)null);

            double UriFragment = AlterInfo.Height - 2 * FlushDeferred;
            double UpstreamServices = AlterInfo.Width - 2 * FlushDeferred;

            double FirestoreDb = StaticProperty.Top + FlushDeferred;
            double CameSearcher = StaticProperty.Left + FlushDeferred;

            // Vertical placement follows the cell's vertical alignment: top stays one margin below
            // Top, centre is halfway, and the bottom-like alignments sit one margin above Bottom.
            switch (PrimaryKey.VAlignment)
            {
                case TVFlxAlignment.center:
                    FirestoreDb = (StaticProperty.Top + StaticProperty.Bottom - UriFragment) / 2;
                    break;
                case TVFlxAlignment.bottom:
                case TVFlxAlignment.justify:
                case TVFlxAlignment.distributed:
                    FirestoreDb = StaticProperty.Bottom - UriFragment - FlushDeferred;
                    break;
                case TVFlxAlignment.top:
                    break;
            }

            // The icon moves horizontally only when the value is hidden; otherwise it stays one
            // margin from the left. Centring uses the measured "Mg" width minus two margins.
            if (Durable.IconSet.HideValues)
            {
                switch (PrimaryKey.HAlignment)
                {
                    case THFlxAlignment.center:
                    case THFlxAlignment.center_across_selection:
                        CameSearcher = (StaticProperty.Left + StaticProperty.Right - UpstreamServices) / 2;
                        break;
                    case THFlxAlignment.right:
                        CameSearcher = StaticProperty.Right - UpstreamServices - FlushDeferred;
                        break;
                }
            }

            Checkpointer.SetClipReplace(StaticProperty);

            new AccessorFn(Checkpointer, ActionType).InflateMembers(new TUIRectangle(CameSearcher, FirestoreDb, UriFragment, UriFragment), Durable.IconSet.Icon.IconSet, Durable.IconSet.Icon.IconNumber);
            PhysicalPaths = UriFragment + 2 * FlushDeferred; 
        }



		/// <summary>
		/// Classifies a cell value. Booleans and errors are centred. Strings are right-aligned when
		/// they read right to left and left-aligned otherwise, and SecondsRunning is set. Numbers
		/// and other types are right-aligned. Controller1.Development is the value CreateGlobal
		/// uses for right alignment.
		/// </summary>
		public static void GetEntry([Alias("TCellValue")]object WrappedMap, TFlxFormat PendingInvite, ref bool SecondsRunning, ref  double StepExpression, ref Controller1 IsMapReduce)
		{
			TCellType TypeReference = TExcelTypes.ObjectToCellType(WrappedMap);
			switch (TypeReference)
			{
				case TCellType.Bool:
				case TCellType.Error:
					IsMapReduce = Controller1.CallVirt;
					return;

				case TCellType.String:
				case TCellType.Unknown:
					TRichString MyInstance = WrappedMap as TRichString;
                    string GetTypeResult= null;
					if (MyInstance != null) GetTypeResult = (string)MyInstance; 
					else GetTypeResult = WrappedMap as string;

                    if (GetTypeResult != null && TTextAndUnicodeInfo.IsTextRightToLeft(GetTypeResult, true))
						IsMapReduce = Controller1.Development;
					else
						IsMapReduce = Controller1.RemoveOn;

					SecondsRunning = true;
					return;

				case TCellType.Number:
					// The numeric value is only kept when the format is null, empty, "@" or
					// "general" in any case. MakeLevelsAuto later uses it to print the number with
					// fewer digits.
					if (PendingInvite.Format == null || PendingInvite.Format.Length == 0 || PendingInvite.Format == "@" || String.Equals(PendingInvite.Format, "general", StringComparison.OrdinalIgnoreCase))
					{
						StepExpression = Convert.ToDouble(WrappedMap, CultureInfo.CurrentCulture);
					}
					IsMapReduce = Controller1.Development;
					return;

				default:
					IsMapReduce = Controller1.Development;
					return;
			}
		}


		/// <summary>
		/// Maps vertical alignment to a Constant value. Justify and distributed count as top only
		/// when the angle is 0; for any other angle, and for alignments not listed, Member3 stays
		/// unchanged.
		/// </summary>
		internal static void GetVarNames(TVFlxAlignment GrandChild, double OldProxy, ref Constant Member3)
		{
			switch (GrandChild)
			{
				case TVFlxAlignment.justify:
				case TVFlxAlignment.distributed:
					if (OldProxy == 0) 
						Member3 = Constant.TokenProvider;
					break;
				case TVFlxAlignment.top:
					Member3 = Constant.TokenProvider;
					break;
				case TVFlxAlignment.center:
					Member3 = Constant.BinFolder;
					break;
				case TVFlxAlignment.bottom:
					Member3 = Constant.AlphaOnly;
					break;
			}
		}


        /// <summary>
        /// Maps explicit horizontal alignments onto TheGuid1. General leaves the type-based
        /// alignment from GetEntry in place and sets WriteSymbols. Other alignments such as fill
        /// change neither value.
        /// </summary>
        internal static void CreateGlobal(THFlxAlignment FromAssetPath, ref Controller1 TheGuid1, out bool WriteSymbols)
        {
            WriteSymbols = false;
            switch (FromAssetPath)
            {
                case THFlxAlignment.left:
                    TheGuid1 = Controller1.RemoveOn;
                    break;
                case THFlxAlignment.center:
                case THFlxAlignment.center_across_selection:
                    TheGuid1 = Controller1.CallVirt;
                    break;
                case THFlxAlignment.right:
                    TheGuid1 = Controller1.Development;
                    break;

                case THFlxAlignment.general:
                    WriteSymbols = true;
                    break;

            }
        }


		/// <summary>
		/// Builds a run of '#' that fits in OptionalList. For example, a width of 100 with a '#' 7
		/// wide gives 14 characters, 98 wide. A zero-width '#' gives 15, and negative counts become
		/// 0.
		/// </summary>
		static private CustomCodec GetNextElement(IFlxGraphics UseRegexText, Provenance BuildInfo, double ElseToken, TUIFont CurrentLocale, double OptionalList)
		{
			TTextAndUnicodeInfo HourData = new TTextAndUnicodeInfo(new TRichString("#"), TFlxReadingOrder.Context);
			double TransitionalTactics;
			TUISize ExtraElements = MergeResult.Distance(UseRegexText, BuildInfo, ElseToken,
				CurrentLocale, HourData, out TransitionalTactics);

			int Qty = ExtraElements.Width == 0 ? 15 : (int)(OptionalList/ExtraElements.Width);
			if (Qty < 0) Qty = 0;
			return new CustomCodec(new TTextAndUnicodeInfo(new TRichString(new string('#', Qty)), TFlxReadingOrder.Context), false, ExtraElements.Width * Qty, ExtraElements.Height, null);
		}

		/// <summary>
		/// Finds the most significant digits (1 to 16, format "G1".."G16") whose text fits in
		/// InitialValue minus two margins. It binary searches with High as the lower bound and Low
		/// as the upper: the first try is G8, then G4 or G12. If even G1 does not fit, or the value
		/// is 0, the result is '#' fill.
		/// </summary>
		public static CustomCodec MakeLevelsAuto(IFlxGraphics ErrorOutput, Provenance TrueExpression, double TestDatabase, TUIFont MainToolBar, double Warnings, double InitialValue, double NullableGuid)
		{
			if (Warnings == 0)
				return GetNextElement(ErrorOutput, TrueExpression, TestDatabase, MainToolBar, InitialValue);

			TUISize ExtraElements = new TUISize(0, 0);
			TTextAndUnicodeInfo TxtFound = null;

			int Low = 15, High = 0;
			while (High <= Low)
			{
				int Current = (Low + High) / 2;
				TTextAndUnicodeInfo HourData = 
					new TTextAndUnicodeInfo(new TRichString(Warnings.ToString("G" + (Current + 1).ToString(CultureInfo.CurrentCulture), CultureInfo.CurrentCulture)), TFlxReadingOrder.Context);

				double TransitionalTactics;
				TUISize InnerUnits = MergeResult.Distance(ErrorOutput, TrueExpression, TestDatabase, MainToolBar,
					HourData, out TransitionalTactics);

				if (InnerUnits.Width > InitialValue - 2 * NullableGuid)
				{
					Low = Current - 1;
				}
				else
				{
					TxtFound = HourData;
					ExtraElements = InnerUnits;
					High = Current + 1;
				}
			}

			if (TxtFound != null)
				return new CustomCodec(TxtFound, false, ExtraElements.Width, ExtraElements.Height, null);
			else
				return GetNextElement(ErrorOutput, TrueExpression, TestDatabase, MainToolBar, InitialValue);
		}

        /// <summary>
        /// Lays out and draws the cell text. The font is scaled by PauseSession.Contravariant and
        /// the zoom. The text rectangle is moved right by the indent (the InferenceScore
        /// parameter), and ArrayAccess.SetCondition splits the text into lines. The list of lines
        /// is empty when there is nothing to draw.
        /// </summary>
        internal static void CopyItemsTo
        (
            ExcelFile ObjectIdType, IFlxGraphics IsUnmanaged, Provenance JobStore, double ConverterType,
            bool NumberToLimit, PinnedType RevertToSelf,
            int PurgingStore, int IsAggregate, ref TUIRectangle FoundRoutes, ref TUIRectangle SpecificName,
            TcpStats IsFixedSize, bool ScopeVariables, bool CanTransform,
            double CachedChunks, bool TextForeground, bool TestCollection, THFlxAlignment PreComments, TVFlxAlignment Subscriptions,
            double SpaDeepTissue, bool ClassSize, TFlxFont Workspaces, ref TUIColor TrackingCommit, ref FeatureData PauseSession,
            ref Controller1 BTreeMatches, Constant ReadAs, double InferenceScore, TTextAndUnicodeInfo MatchLength, bool TcpPort,
            bool DelayStatus, double ExtraParam, TAdaptativeFormats TypeExpression, bool IsEmbeded, bool TitleCaps
        )
        {
            TUIFont HugeButton = JobStore.GetOrDefault(Workspaces, PauseSession.Contravariant * ConverterType);
            TUITextDecoration EditedName = ExcelFont.ConvertTextDecoration(Workspaces);
            double Pos = Math.Sin(SpaDeepTissue * Math.PI / 180);
            double NoDiacrit = Math.Cos(SpaDeepTissue * Math.PI / 180);

            TUISize CrossPage;
            StringLiteral PathToBinary;
            NonRequest WorksItemId;
            TAdaptativeFormats UseDecompression = ScopeVariables ? TypeExpression : null;
            double Schema1String = 1;

            TUIRectangle InternalRecords = new TUIRectangle(FoundRoutes.Left + InferenceScore, FoundRoutes.Top, FoundRoutes.Width - InferenceScore, FoundRoutes.Height);
            ArrayAccess.SetCondition(IsUnmanaged, JobStore, ConverterType, InternalRecords, CachedChunks, TextForeground, SpaDeepTissue, ClassSize, MatchLength, HugeButton, UseDecompression, out CrossPage, out PathToBinary, out WorksItemId);
            
            if (PathToBinary.Count <= 0) return;

            // Only single-line text that is shrink-to-fit or not a string is fitted. Rotated text
            // gets its available length from the height: height / |sin| - lineHeight * cos /
            // |sin|.
            if (PathToBinary.Count == 1)
            {
                if (IsEmbeded || !DelayStatus)
                {
                    double Private4 = FoundRoutes.Width;
                    if (SpaDeepTissue != 0)
                    {
                        Private4 = FoundRoutes.Height / Math.Abs(Pos) - PathToBinary[0].StatePlayback*NoDiacrit / Math.Abs(Pos);
                    }

                    if (PathToBinary[0].ReadIndex > Private4 - 2 * CachedChunks)
                    {
                        if (IsEmbeded)
                        {
                            if (PathToBinary[0].ReadIndex > 0) Schema1String = (Private4 - 2 * CachedChunks) / PathToBinary[0].ReadIndex;
                            if (Schema1String > 1) Schema1String = 1;
                            PathToBinary[0].ReadIndex *= Schema1String;
                            PathToBinary[0].StatePlayback *= Schema1String;
                            CrossPage.Width *= Schema1String;
                            CrossPage.Height *= Schema1String;
                        }
                        else
                            PathToBinary[0] = MakeLevelsAuto(IsUnmanaged, JobStore, ConverterType, HugeButton, ExtraParam, Private4, CachedChunks);
                    }
                }
            }

            TUIRectangle ActiveTerm = ArrayAccess.Populate(out double[] ResetDatabase, out double[] TargetVersion, MatchLength, ReadAs, ref BTreeMatches, InferenceScore, SpaDeepTissue, FoundRoutes, CachedChunks, CrossPage, TestCollection, ClassSize, Pos, NoDiacrit, PathToBinary, ObjectIdType.Linespacing, Subscriptions, TitleCaps);

            // With CanTransform set, wrapped, Done or shrink-to-fit text stops after layout
            // without being drawn.
            if ((TextForeground | TcpPort | IsEmbeded) && CanTransform) return;

            TUIRectangle PublicTo = new TUIRectangle(FoundRoutes.Left + CachedChunks, FoundRoutes.Top, FoundRoutes.Width - 2 * CachedChunks, FoundRoutes.Height);
            // Only unwrapped, non-Done, non-shrink text with a column index of 0 or more may widen
            // its clip rectangle into neighbouring columns.
            if (!TextForeground && !TcpPort && PurgingStore >= 0 && !IsEmbeded)
                RevertToSelf.OnFirstStart(PurgingStore, IsAggregate, IsFixedSize, BTreeMatches, ref PublicTo, ref ActiveTerm);

            // Text is drawn only when ScopeVariables is set and the text is not empty.
            if (ScopeVariables && MatchLength.Length > 0)
                ArrayAccess.BuildResult(ObjectIdType, IsUnmanaged, JobStore, ConverterType, NumberToLimit, FoundRoutes, SpecificName, PublicTo, ActiveTerm, CachedChunks, PreComments, Subscriptions, SpaDeepTissue, TrackingCommit, PauseSession, CrossPage, PathToBinary, HugeButton, EditedName,WorksItemId, ResetDatabase, TargetVersion, Schema1String);
        }







        /// <summary>
        /// Widens ShowRequestId column by column while MemberProvider still sticks out on that
        /// side. It goes first through increasing columns, then decreasing ones, and stops at
        /// InitPorts, the WholeWord/SendsEnqueued bounds, Max_Columns + 1, or a column where
        /// TestMultiply fails. Each growth direction is skipped for one alignment value.
        /// </summary>
        public void OnFirstStart(int SavePalette, int TypeElements, TcpStats OhlohProject, Controller1 IsBsonMinKey, ref TUIRectangle ShowRequestId, ref TUIRectangle MemberProvider)
        {
            int Proxy2 = SavePalette + 1;
            Controller1 Arr8 = InputVariables ? Controller1.RemoveOn : Controller1.Publish;
            if (IsBsonMinKey != Arr8 && GetRunning(TypeElements, SavePalette))
                while (BaseDirTest(ref MemberProvider, ref ShowRequestId, InputVariables) && Proxy2 < WholeWord.Length + SendsEnqueued && Proxy2 >= SendsEnqueued && Proxy2 <= FlxConsts.Max_Columns + 1 && TestMultiply(TypeElements, Proxy2))
                {
                    if (InitPorts(TypeElements, Proxy2))
                    {
                        break;
                    }
                    double Arr6 = Capitalize(Proxy2);
                    ShowRequestId.Width += Arr6;
                    // Growing towards the screen's left side needs X moved back by the added
                    // width, and which loop that is depends on InputVariables. The IsFixedSize
                    // entries cleared are Proxy2 - 1 here and Proxy2 in the second loop.
                    if (InputVariables) ShowRequestId.X -= Arr6;
                    if (OhlohProject != null) OhlohProject[EqualityUtil.FormatInteger(TypeElements, Proxy2 - 1)] = null;

                    Proxy2 = Proxy2 + 1;
                }

            Proxy2 = SavePalette - 1;
            Controller1 Arr9 = InputVariables ? Controller1.Publish : Controller1.RemoveOn;
            if (IsBsonMinKey != Arr9 && PrintBoolean(TypeElements, SavePalette))
                while (BaseDirTest(ref MemberProvider, ref ShowRequestId, !InputVariables) && Proxy2 < WholeWord.Length + SendsEnqueued && Proxy2 >= SendsEnqueued && Proxy2 <= FlxConsts.Max_Columns + 1 && TestMultiply(TypeElements, Proxy2))
                {
                    if (InitPorts(TypeElements, Proxy2))
                    {
                        break;
                    }
                    double Arr7 = Capitalize(Proxy2);
                    ShowRequestId.Width += Arr7;
                    if (!InputVariables) ShowRequestId.X -= Arr7;
                    if (OhlohProject != null) OhlohProject[EqualityUtil.FormatInteger(TypeElements, Proxy2)] = null;
                    Proxy2 = Proxy2 - 1;
                }

        }


        /// <summary>
        /// Tells whether the text rectangle sticks out past the cell rectangle on the left (flag
        /// set) or on the right.
        /// </summary>
        private bool BaseDirTest(ref TUIRectangle OPIdentifier, ref TUIRectangle LowerCase, bool NumMessages)
        {
            if (NumMessages)
                return OPIdentifier.Left < LowerCase.Left;
            return OPIdentifier.Right > LowerCase.Right;
        }



		/// <summary>
		/// Runs the row mapping (AddObject) and the column mapping (GetAdapter) with the constant
		/// 100, and ignores their last output.
		/// </summary>
		protected void TestPublic(int Values2, int AfterMap, out int FSNormalize, out int TranslationKey, TXlsCellRange AstNodes, TUIRectangle TokenEndpoint, HslColor ShowModuleName)
		{
			int Help3;
			AddObject(Values2, out FSNormalize, AstNodes, TokenEndpoint, ShowModuleName, 100, out Help3);
			GetAdapter(AfterMap, out TranslationKey, AstNodes, TokenEndpoint, ShowModuleName, 100, out Help3);
		}

		private void SetQueue(int ContainerName, out int CanTimeout, TXlsCellRange MaxLines, TUIRectangle SampleSize, HslColor SomeCoolValue)
		{
			int Dummy;
			AddObject(ContainerName, out CanTimeout, MaxLines, SampleSize, SomeCoolValue, 100, out Dummy);
		}

		private void OnDelete(int TableEndpoint, out int JumpList, TXlsCellRange EpochNumber, TUIRectangle DefaultRadius2, HslColor EncodedMacKey)
		{
			int Dummy;
			GetAdapter(TableEndpoint, out JumpList, EpochNumber, DefaultRadius2, EncodedMacKey, 100, out Dummy);
		}

		/// <summary>
		/// Row version of HomogenizeImpl: it passes the range's Top and Bottom, the rectangle's
		/// vertical extent, ChunkEdge, OuterJoin of the row, and true.
		/// </summary>
		private void AddObject(int Aggregator, out int OptionType, TXlsCellRange DaysOfWeek, TUIRectangle SpecialVersion, HslColor TypeRequested, int Uptime, out int BackTitle)
		{
            HomogenizeImpl(Aggregator, out OptionType, DaysOfWeek.Top, DaysOfWeek.Bottom, DaysOfWeek.Bottom, SpecialVersion.Top, SpecialVersion.Height, SpecialVersion.Bottom,
				TypeRequested.ChunkEdge, TypeRequested.OuterJoin(Aggregator), Uptime, out BackTitle, true);
		}



		/// <summary>
		/// Column version of HomogenizeImpl: it passes the range's Left and Right, the rectangle's
		/// horizontal extent, AliasRole, CheckIdle of the column, and false.
		/// </summary>
		private void GetAdapter(int BoolPrimitiveN, out int Mappings, TXlsCellRange KbAnswer, TUIRectangle CursorPosition, HslColor ScfEnergy, int EmailAddress, out int Dashes)
		{
			HomogenizeImpl(BoolPrimitiveN, out Mappings, KbAnswer.Left, KbAnswer.Right, KbAnswer.Bottom, CursorPosition.Left, CursorPosition.Width, CursorPosition.Right,
				ScfEnergy.AliasRole, ScfEnergy.CheckIdle(BoolPrimitiveN), EmailAddress, out Dashes, false);
		}


		/// <summary>
		/// Returns Capitalize (the per-column width OnFirstStart uses) when the flag is false, and
		/// TryAction otherwise.
		/// </summary>
		private double GetIssues(int StringValue, bool Value2fff)
		{
			if (!Value2fff)
				return Capitalize(StringValue);
			else
				return TryAction(StringValue);
		}

		/// <summary>
		/// Tells whether a fixed page count is set, horizontal for false and vertical for true.
		/// </summary>
		private bool TestRegex(bool CacheDecorator)
		{
			if (!CacheDecorator)
				return ParamCount.PrintNumberOfHorizontalPages != 0;
			else
				return ParamCount.PrintNumberOfVerticalPages != 0;
		}

		/// <summary>
		/// Tells whether a vertical (flag false) or horizontal (flag true) page break sits at the
		/// given index.
		/// </summary>
		private bool GetPersonLists(int IsOptional, bool RenderThreads)
		{
			if (!RenderThreads)
				return ParamCount.HasVPageBreak(IsOptional);
			else
				return ParamCount.HasHPageBreak(IsOptional);
		}

		#endregion

		#endregion
    }
}
