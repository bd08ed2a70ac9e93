/*
 * Range aggregators for formula evaluation, each a singleton that scans a block of cells across
 * sheets, rows and columns and folds them into one result. OnFailed reads cells through the
 * context's workbook and skips hidden rows when the eval state asks. It stores its result in the
 * workbook's DisposeBuffer under a key built from the bounds and the state, so a later call with
 * an equal key gets the stored value back without a scan. BlobEquals joins two partial results: it
 * passes errors through and treats null as absent. Recall does the same fold over an in-memory
 * object[,] array.
 */
using System;


namespace FlexCel.Core
{
    #region Classes
    [Alias("Object", "TFormulaValue")]
    internal abstract class GetQuery
    {
        /// <summary>
        /// Sentinel cast from 255 that the scans compare with the error UpdateQuery reports; any
        /// other value means the cell produced an error.
        /// </summary>
        protected const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

        internal virtual bool ImplAttributes
        {
            get 
            { 
                return false;
            }
        }

        /// <summary>
        /// In the overrides below, the six ints act as first and last sheet, first and last row,
        /// and first and last column, all inclusive; the result is either an error value or the
        /// aggregate.
        /// </summary>
        internal abstract object OnFailed(TFormulaCellContext SortcalName,
                                              string MessagesCategory,
                                              int Iteration,
                                              int Abandoned,
                                              int LastItemText,
                                              int Organization,
                                              int PagingSessionOrAuthtoken,
                                              int NyColors,
                                              TEvalState Returned,
                                              TEvaluationId Transaction);

        /// <summary>
        /// Combines two partial results; the overrides return the first error operand they meet and
        /// treat a null operand as absent.
        /// </summary>
        internal abstract object BlobEquals(object StringRep, object Pending, bool OldValuehFile);
        /// <summary>
        /// Folds a two-dimensional array of values the way OnFailed folds worksheet cells.
        /// </summary>
        internal abstract object Recall(object[,] LocaleInfo);


        /// <summary>
        /// Adds one value to an existing accumulator; it does nothing by default, so only
        /// aggregators that override it change the accumulator.
        /// </summary>
        internal virtual void ReadOffQueue(SomethingB Target, double beforeStr)
        {
        }
        /// <summary>
        /// The six bounds go by reference to TParsedToken.Continuation, so callers use whatever
        /// values it leaves for both the cache key and the loops; it has to run before the key is
        /// built.
        /// </summary>
        protected static void SendRunnerPage(ref int RadialFailed, ref int CellInlineStr, ref int NonBlankAndSummaryAndFilteredItem, ref int StartRowContent, ref int NextStyle, ref int Style2)
        {
            TParsedToken.Continuation(ref RadialFailed, ref CellInlineStr, ref NonBlankAndSummaryAndFilteredItem, ref StartRowContent, ref NextStyle, ref Style2);
        }
        /// <summary>
        /// Thin wrapper over TExcelTypes.ConvertToAllowedObject for use by subclasses.
        /// </summary>
        protected static object ScanAssembly(object PendingImports, bool FailingTasksCount)
        {
            return TExcelTypes.ConvertToAllowedObject(PendingImports, FailingTasksCount);
        }

    }

    /// <summary>
    /// Aggregator that does no scan: it turns the reference into a 3D range object, cannot merge,
    /// and leaves arrays as they are.
    /// </summary>
    internal class KeyFrame : TRangeAggregator
    {
        internal static readonly KeyFrame Constants = new KeyFrame();
        internal override object OnFailed(TFormulaCellContext LearningObjectives, string IconScale, int SectionEndOffset, int ViewModeBefore, int SomeParameters, int HistoryIndex, int RepositoryInfo, int TempDir, TEvalState TempName, TEvaluationId ReadOnlyBefore)
        {
            // Built only from the string and the six bounds; the context, state and evaluation id
            // are not used.
            return new TXls3DRange(IconScale, SectionEndOffset, ViewModeBefore, SomeParameters, HistoryIndex, RepositoryInfo, TempDir);
        }

        internal override object BlobEquals(object BrandId, object Headline, bool GuidGenerated)
        {
            // Merging is not supported here, so any pair of operands gives ErrNA.
            return TFlxFormulaErrorValue.ErrNA;
        }

        internal override object Recall(object[,] Extention)
        {
            // The array comes back unchanged, as the same instance.
            return Extention;
        }
    }

    /// <summary>
    /// Sum-and-count aggregator; the instance built with true also counts non-empty cells that are
    /// not numbers, so its count covers all values and not just numbers.
    /// </summary>
    internal class NodeOutput : TRangeAggregator
    {
        /// <summary>
        /// The constructor is private, so these two are the only instances, and each has its own
        /// cache slot.
        /// </summary>
        internal static readonly NodeOutput RatioRE = new NodeOutput(false);
        internal static readonly NodeOutput DataFromFake = new NodeOutput(true);

        private readonly bool ByAddress;

        private NodeOutput(bool StartOffset)
        {
            ByAddress = StartOffset;
        }

        internal override object OnFailed(TFormulaCellContext SDGVersion,
                                              string InputName,
                                              int SmallMessages, int ColumnsChosen, int VideoURL,
                                              int RelationshipPath,
                                              int FromPreviousMonth,
                                              int OutputQuantity,
                                              TEvalState MethodAuthentication,
                                              TEvaluationId TokenType)
        {
            SendRunnerPage(ref SmallMessages, ref ColumnsChosen, ref VideoURL, ref RelationshipPath, ref FromPreviousMonth, ref OutputQuantity);

           SomethingB vc = null;
           TArrayArgKind key = new TArrayArgKind(SmallMessages, ColumnsChosen, VideoURL, RelationshipPath, FromPreviousMonth, OutputQuantity, MethodAuthentication);
           // Picks the cache slot by mode, so the two instances never read each other's results
           // for an equal key.
           SqlCeDialect cs = ByAddress ? SqlCeDialect.Count : SqlCeDialect.GetCharAt;
           // A cache hit returns the stored SomethingB at once and skips the scan.
           if (SDGVersion.Workbook.DisposeBuffer.GetOrSet(cs, key, out vc)) return vc;

            double sum = 0;
            long count = 0;

            // Rows past the sheet's row count end the row loop, and hidden rows are skipped when
            // the state's PrevLineStart is set.
            for (int sheet = SmallMessages; sheet <= ColumnsChosen; sheet++)
            {
                int mx = SDGVersion.Workbook.GetRowCount(sheet);
                for (int r = VideoURL; r <= RelationshipPath; r++)
                {
                    if (r > mx) break;
                    if (MethodAuthentication.PrevLineStart && SDGVersion.Workbook.GetRowHidden(sheet, r)) continue;

                    // Walks the row's stored cells from the index ColToIndex gives for the last
                    // column down to 1; columns past the range or 0 are skipped, and the first
                    // column below the range ends the row.
                    for (int indexCell = SDGVersion.Workbook.ColToIndex(sheet, r, OutputQuantity); indexCell > 0; indexCell--)
                    {
                        int c = SDGVersion.Workbook.ColFromIndex(sheet, r, indexCell);

                        if (c > OutputQuantity || c == 0) continue;
                        if (c < FromPreviousMonth) break;

                        TCellType valueType;
                        TFlxFormulaErrorValue ret;
                        double val = SDGVersion.Workbook.UpdateQuery(sheet, r, c, indexCell, MethodAuthentication, TokenType, out valueType, out ret);
                        // An error cell makes the whole call return that error unless GlobalMsgId
                        // is set, in which case the cell is ignored.
                        if (ret != NoError)
                        {
                            if (!MethodAuthentication.GlobalMsgId) return ret;
                        }
                        else if (valueType == TCellType.Number)
                        {
                            sum += val;
                            count++;
                        }
                        else if (ByAddress && valueType != TCellType.Empty)
                        {
                            count++;
                        }
                    }
                }
            }

            // Only a finished scan is cached; the early error return stores nothing.
            vc = new SomethingB(sum, count);
            SDGVersion.Workbook.DisposeBuffer.LoadCodeFor(cs, key, vc);
            return vc;
        }



        internal override object BlobEquals(object Scheduling_Snippet, object Task_SubmitJob, bool UsernamesDoSupportOnlyBasedOnName)
        {
            // When both operands are errors, the first one's error wins.
            if (Scheduling_Snippet is TFlxFormulaErrorValue) return Scheduling_Snippet;
            if (Task_SubmitJob is TFlxFormulaErrorValue) return Task_SubmitJob;

            SomethingB Task_State = Scheduling_Snippet as SomethingB;
            SomethingB Task_TaskId = Task_SubmitJob as SomethingB;

            // A null operand stands for no data and yields the other operand; any other value that
            // is not a SomethingB gives ErrValue.
            if (Task_State == null)
            {
                if (Scheduling_Snippet == null) return Task_TaskId;
                return TFlxFormulaErrorValue.ErrValue;
            }

            if (Task_TaskId == null)
            {
                if (Task_SubmitJob == null) return Task_State;
                return TFlxFormulaErrorValue.ErrValue;
            }

            // With both operands present, they are combined by DeleteNode.
            return Task_State.DeleteNode(Task_TaskId);

        }

        /// <summary>
        /// Only double entries add to the sum and the count; strings, bools and nulls are ignored,
        /// and the first error met is returned.
        /// </summary>
        internal override object Recall(object[,] TrueCount)
        {
            SomethingB v = new SomethingB(0, 0);
            for (int row = 0; row < TrueCount.GetLength(0); row++)
                for (int col = 0; col < TrueCount.GetLength(1); col++)
                {
                    object obColorImage = TrueCount[row, col];
                    if (obColorImage is TFlxFormulaErrorValue) return obColorImage;
                    if (obColorImage is double)
                    {
                        v.Ambcode += (double)obColorImage;
                        v.Count++;
                    }
                }

            return v;
        }

        /// <summary>
        /// The checked block makes the count throw OverflowException instead of wrapping.
        /// </summary>
        internal override void ReadOffQueue(SomethingB FullEdit2_Error, double Partner2s)
        {
            FullEdit2_Error.Ambcode += Partner2s;
            checked { FullEdit2_Error.Count++; }
        }
    }

    /// <summary>
    /// Product aggregator that multiplies every numeric cell in the block.
    /// </summary>
    internal class ViewModel3 : TRangeAggregator
    {
        internal static readonly ViewModel3 GenericParam = new ViewModel3();
        internal override object OnFailed(TFormulaCellContext XPathNavigator,
                                              string Id,
                                              int SellerBasicDTO, int EbayId, int FavoriteRestaurants,
                                              int Id1,
                                              int Summary,
                                              int InternalCallStart,
                                              TEvalState WmsInventoryItemArray,
                                              TEvaluationId Service_Account)
        {
           SendRunnerPage(ref SellerBasicDTO, ref EbayId, ref FavoriteRestaurants, ref Id1, ref Summary, ref InternalCallStart);

           double sum;
           // Tracks whether any number has been seen, so the first number seeds the product
           // instead of being multiplied into 0.
           bool first = true;
           TArrayArgKind key = new TArrayArgKind(SellerBasicDTO, EbayId, FavoriteRestaurants, Id1, Summary, InternalCallStart, WmsInventoryItemArray);
           // Uses the double-valued cache slot ThreadKey; a hit returns the cached product.
           if (XPathNavigator.Workbook.DisposeBuffer.StartReceive(GeocodePoint.ThreadKey, key, out sum)) return sum;

            sum = 0;
            for (int sheet = SellerBasicDTO; sheet <= EbayId; sheet++)
            {
                int mx = XPathNavigator.Workbook.GetRowCount(sheet);
                for (int r = FavoriteRestaurants; r <= Id1; r++)
                {
                    if (r > mx) break;
                    if (WmsInventoryItemArray.PrevLineStart && XPathNavigator.Workbook.GetRowHidden(sheet, r)) continue;

                    for (int indexCell = XPathNavigator.Workbook.ColToIndex(sheet, r, InternalCallStart); indexCell > 0; indexCell--)
                    {
                        int c = XPathNavigator.Workbook.ColFromIndex(sheet, r, indexCell);

                        if (c > InternalCallStart || c == 0) continue;
                        if (c < Summary) break;

                        TCellType valueType;
                        TFlxFormulaErrorValue ret;
                        double val = XPathNavigator.Workbook.UpdateQuery(sheet, r, c, indexCell, WmsInventoryItemArray, Service_Account, out valueType, out ret);
                        if (ret != NoError)
                        {
                            // An error cell ends the call with that error unless GlobalMsgId is
                            // set, in which case the cell is skipped.
                            if (!WmsInventoryItemArray.GlobalMsgId) return ret;
                        }
                        else if (valueType == TCellType.Number)
                        {
                            // Numbers 2, 3 and 4 give 2, then 6, then 24; the right-to-left walk
                            // order does not change a product.
                            if (first)
                            {
                                sum = val;
                                first = false;
                            }
                            else
                            {
                                sum *= val;
                            }
                        }
                    }
                }
            }

            // With no number in the block, the call returns null and caches nothing, so an empty
            // block stays distinct from a real product.
            if (first) return null;
            XPathNavigator.Workbook.DisposeBuffer.StripNamespace(GeocodePoint.ThreadKey, key, sum);
            return sum;
        }

        internal override object BlobEquals(object Snippet_Task, object Count, bool ElapsedMs)
        {
            if (Snippet_Task is TFlxFormulaErrorValue) return Snippet_Task;
            if (Count is TFlxFormulaErrorValue) return Count;

            // A null operand keeps its seed of 1 and drops out of the product, so two nulls give
            // 1. CheckIdle converts each non-null operand, and a failed conversion gives ErrValue.
            double taskName = 1;
            if (Snippet_Task != null && !TParsedToken.CheckIdle(Snippet_Task, out taskName, ElapsedMs)) return TFlxFormulaErrorValue.ErrValue;

            double i1 = 1;
            if (Count != null && !TParsedToken.CheckIdle(Count, out i1, ElapsedMs)) return TFlxFormulaErrorValue.ErrValue;

            return taskName * i1;
        }

        internal override object Recall(object[,] UploadedOn)
        {
            // Stays null until the first double, so an array with no doubles returns null; other
            // entries are skipped and the first error is returned.
            object state = null;

            for (int row = 0; row < UploadedOn.GetLength(0); row++)
                for (int col = 0; col < UploadedOn.GetLength(1); col++)
                {
                    if (UploadedOn[row, col] is TFlxFormulaErrorValue) return UploadedOn[row, col];
                    if (UploadedOn[row, col] is double)
                    {
                        if (state != null)
                        {
                            state = (double)state * (double)UploadedOn[row, col];
                        }
                        else
                        {
                            state = (double)UploadedOn[row, col];
                        }
                    }

                }
            return state;
        }
    }

    /// <summary>
    /// Counts the numeric cells in the block and returns the count in a SomethingB whose sum is
    /// zero.
    /// </summary>
    internal class ActivityBase : TRangeAggregator
    {
        internal static readonly ActivityBase EmptyRecords = new ActivityBase();
        internal override object OnFailed(TFormulaCellContext BuildNumber,
                                              string VmName,
                                              int V, int ActivityVariantName, int OtherBytes,
                                              int PenSizeWasNonzero,
                                              int I,
                                              int MagnifyingGlass,
                                              TEvalState DataOperationProgressChangedEventArgs,
                                              TEvaluationId NumberOfQueuedMessages)
        {
            SendRunnerPage(ref V, ref ActivityVariantName, ref OtherBytes, ref PenSizeWasNonzero, ref I, ref MagnifyingGlass);

           SomethingB characterProjectionFromImage = null;
           TArrayArgKind key = new TArrayArgKind(V, ActivityVariantName, OtherBytes, PenSizeWasNonzero, I, MagnifyingGlass, DataOperationProgressChangedEventArgs);
           // Count results are cached in the WriteEvents slot.
           if (BuildNumber.Workbook.DisposeBuffer.GetOrSet(SqlCeDialect.WriteEvents, key, out characterProjectionFromImage )) return characterProjectionFromImage ;

            long n = 0;
            for (int sheet = V; sheet <= ActivityVariantName; sheet++)
            {
                int mx = BuildNumber.Workbook.GetRowCount(sheet);
                for (int r = OtherBytes; r <= PenSizeWasNonzero; r++)
                {
                    if (r > mx) break;
                    if (DataOperationProgressChangedEventArgs.PrevLineStart && BuildNumber.Workbook.GetRowHidden(sheet, r)) continue;

                    for (int indexCell = BuildNumber.Workbook.ColToIndex(sheet, r, MagnifyingGlass); indexCell > 0; indexCell--)
                    {
                        int c = BuildNumber.Workbook.ColFromIndex(sheet, r, indexCell);

                        if (c > MagnifyingGlass || c == 0) continue;
                        if (c < I) break;

                        TCellType valueType;
                        TFlxFormulaErrorValue ret;
                        BuildNumber.Workbook.UpdateQuery(sheet, r, c, indexCell, DataOperationProgressChangedEventArgs, NumberOfQueuedMessages, out valueType, out ret);
                        // Unlike the sum, an error cell does not end the scan when GlobalMsgId is
                        // cleared: it enters this block and counts only if its type is Number.
                        // When GlobalMsgId is set, error cells are skipped.
                        if (ret == NoError || !DataOperationProgressChangedEventArgs.GlobalMsgId)
                        {
                            // When the state's WithEvents is set, the first cell that gets here
                            // makes the whole call return ErrNA, and nothing is cached.
                            if (DataOperationProgressChangedEventArgs.WithEvents) return TFlxFormulaErrorValue.ErrNA;

                            if (valueType == TCellType.Number)
                            {
                                n++;
                            }
                        }
                    }
                }
            }

            characterProjectionFromImage = new SomethingB(0, n);
            BuildNumber.Workbook.DisposeBuffer.LoadCodeFor(SqlCeDialect.WriteEvents, key, characterProjectionFromImage);
            return characterProjectionFromImage;
        }

        /// <summary>
        /// Same merge rule as the sum: errors first, null as absent, and two SomethingB values
        /// joined by DeleteNode.
        /// </summary>
        internal override object BlobEquals(object Jobs, object StepState, bool test)
        {
            if (Jobs is TFlxFormulaErrorValue) return Jobs;
            if (StepState is TFlxFormulaErrorValue) return StepState;
            
            SomethingB sumProducts_Values = Jobs as SomethingB;
            SomethingB sumProducts_State = StepState as SomethingB;

            if (sumProducts_Values == null)
            {
                if (Jobs == null) return sumProducts_State;
                return TFlxFormulaErrorValue.ErrValue;
            }

            if (sumProducts_State == null)
            {
                if (StepState == null) return sumProducts_Values;
                return TFlxFormulaErrorValue.ErrValue;
            }

            return sumProducts_Values.DeleteNode(sumProducts_State);


        }

        /// <summary>
        /// Counts only double entries; unlike the other Recall overrides, error entries are neither
        /// returned nor counted.
        /// </summary>
        internal override object Recall(object[,] Please_report_this_to_mscrm)
        {
            SomethingB c = new SomethingB(0, 0);
            for (int row = 0; row < Please_report_this_to_mscrm.GetLength(0); row++)
                for (int col = 0; col < Please_report_this_to_mscrm.GetLength(1); col++)
                {
                    if (Please_report_this_to_mscrm[row, col] is double) c.Count++;
                }
            return c;
        }
    }

    /// <summary>
    /// Counts non-empty cells (false instance, CountA slot) or blank cells (true instance,
    /// CountBlank slot).
    /// </summary>
    internal class HostArg : TRangeAggregator
    {
        internal static readonly HostArg InputDocument = new HostArg(false);
        internal static readonly HostArg ManyToOne = new HostArg(true);

        private readonly bool ColumnBlob;

        internal HostArg(bool GREETING)
        {
            ColumnBlob = GREETING;
        }

        internal override object OnFailed(TFormulaCellContext STARTED,
                                              string SiteMapPath,
                                              int KEY_UP, int EcometryLocation, int Up,
                                              int DOWN,
                                              int Repetitionsonly,
                                              int Id,
                                              TEvalState Options,
                                              TEvaluationId SSID)
        {
            SendRunnerPage(ref KEY_UP, ref EcometryLocation, ref Up, ref DOWN, ref Repetitionsonly, ref Id);

            SomethingB loco = null;
            TArrayArgKind key = new TArrayArgKind(KEY_UP, EcometryLocation, Up, DOWN, Repetitionsonly, Id, Options);
            SqlCeDialect obj = ColumnBlob ? SqlCeDialect.CountBlank : SqlCeDialect.CountA;
            if (STARTED.Workbook.DisposeBuffer.GetOrSet(obj, key, out loco)) return loco;

            long n = 0;
            long total = 0;

            for (int sheet = KEY_UP; sheet <= EcometryLocation; sheet++)
            {
                int mx = STARTED.Workbook.GetRowCount(sheet);
                for (int r = Up; r <= Repetitionsonly; r++)
                {
                    if (r > mx) break;
                    if (Options.PrevLineStart && STARTED.Workbook.GetRowHidden(sheet, r)) continue;

                    for (int indexCell = STARTED.Workbook.ColToIndex(sheet, r, Id); indexCell > 0; indexCell--)
                    {
                        int c = STARTED.Workbook.ColFromIndex(sheet, r, indexCell);

                        if (c > Id || c == 0) continue;
                        if (c < DOWN) break;

                        // Counts every stored cell visited in range, whatever its value, so blank
                        // mode can add the cells it never visited.
                        total++;

                        TCellType valueType;
                        TFlxFormulaErrorValue ret1;
                        double val = STARTED.Workbook.UpdateQuery(sheet, r, c, indexCell, Options, SSID, out valueType, out ret1);
                        if (ret1 == NoError || !Options.GlobalMsgId)
                        {
                            if (Options.WithEvents) return TFlxFormulaErrorValue.ErrNA;
                            // The XOR picks the test by mode: false counts any type other than
                            // Empty, true counts Empty. In blank mode a String cell for which
                            // UpdateQuery returned 0 also counts.
                            if (ColumnBlob ^ (valueType != TCellType.Empty) || (ColumnBlob && valueType == TCellType.String && val == 0))
                            {
                                n++;
                            }
                        }
                    }
                }
            }

            // Cells that were never visited count as blank. Sheets 1 to 1, rows 1 to 10 and
            // columns 1 to 3 make 1*10*3 = 30 cells; with 12 visited, 18 are added, and this
            // includes rows past the row count and hidden rows. The long cast keeps the whole
            // product in 64-bit arithmetic.
            if (ColumnBlob) n += ((long)EcometryLocation - KEY_UP + 1) * (Repetitionsonly - Up + 1) * (Id - DOWN + 1) - total;

            loco = new SomethingB(0, n);
            STARTED.Workbook.DisposeBuffer.LoadCodeFor(obj, key, loco);
            return loco;
        }

        /// <summary>
        /// Same merge rule as the other counters: errors first, null as absent, otherwise
        /// DeleteNode.
        /// </summary>
        internal override object BlobEquals(object MessagesSummary, object Since2002, bool MessageSummary)
        {
            if (MessagesSummary is TFlxFormulaErrorValue) return MessagesSummary;
            if (Since2002 is TFlxFormulaErrorValue) return Since2002;

            SomethingB z1 = MessagesSummary as SomethingB;
            SomethingB z2 = Since2002 as SomethingB;

            if (z1 == null)
            {
                if (MessagesSummary == null) return z2;
                return TFlxFormulaErrorValue.ErrValue;
            }

            if (z2 == null)
            {
                if (Since2002 == null) return z1;
                return TFlxFormulaErrorValue.ErrValue;
            }

            return z1.DeleteNode(z2);
        }

        internal override object Recall(object[,] Errorcode)
        {
            SomethingB l = new SomethingB(0, 0);
            for (int row = 0; row < Errorcode.GetLength(0); row++)
                for (int col = 0; col < Errorcode.GetLength(1); col++)
                {
                    object obSum = Errorcode[row, col];
                    // Non-blank mode counts every non-null entry, and blank mode counts nulls and
                    // empty strings. For {null, "", "a", 3}, blank mode gives 2 and non-blank mode
                    // gives 3.
                    if (ColumnBlob ^ (obSum != null) || (ColumnBlob && obSum is string && ((string)obSum).Length == 0))
                    {
                        l.Count++;
                    }
                }
            return l;
        }
    }
    #endregion
}
