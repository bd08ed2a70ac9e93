/*
 * Stores one sheet's cells as a list of rows, where each row holds an optional row record
 * (CurrentNSVar) and a list of cell entries kept in column order, each entry carrying a 0-based
 * column (IsZero), a format index (BaseCodec) and either a plain value or a formula object
 * (Member3). Writes funnel through WriteAsset, which checks coordinates, makes sure the row has a
 * record, picks the format and then replaces, inserts or appends the entry. Rows past the end are
 * appended through TraceDataTests. Reads go through GetAction and SearchForTab, which check
 * CaseLabel override ranges before evaluating formulas. The same row list also drives row and
 * column autofit with merged-cell overflow, cell and format copying between sheets and workbooks,
 * array and table formula creation, used-range calculation with 32-row output groups, and numeric
 * aggregates over ranges.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Cell store built on NameMatcher, which supplies the row list MetadataHeader, the indexer and
    /// FirstRun; the loops here treat FirstRun as the number of stored rows, growing the list from
    /// index FirstRun upward.
    /// </summary>
    [Alias("Object", "TCellValue")]
    internal class ObjectName: NameMatcher, NLogApiMerger
	{
        /// <summary>
        /// Workbook-level object shared with the caller. It supplies the ExcelFile (LongCaption),
        /// the string table CANCELLED and the date flag. Copy methods compare it by reference to
        /// decide whether formats must be translated into another workbook.
        /// </summary>
        [Borrower] 
        private readonly OwinHttpWriter FirstStatement;

		/// <summary>
		/// Column-level store. It gives default column formats (TestVarType), per-column autofit
		/// values (WriteFatHeader), the column filters used in LoadResources, and the column
		/// extents added to the used range.
		/// </summary>
		[Borrower]
        private readonly SelectClause Filter3;

        #region Helpers

        /// <summary>
        /// Owned secondary structure, created in the constructor and handed to every row that
        /// EqualBytes creates. Range insert, delete, format and copy overrides forward to it so it
        /// stays in step with the cells.
        /// </summary>
        internal readonly JReMatcher StaticFields;

        /// <summary>
        /// May be null. EmitAttribute and TestIdLength then fall back to fixed defaults when
        /// building new row records.
        /// </summary>
        [Borrower] 
        private readonly ItemToMapDto SeatsInfo;

	    internal readonly bool PropertyMaps;

        /// <summary>
        /// Index of the row last targeted by the append path in TraceDataTests, or -1 before the
        /// first append. When a later call targets a different row, the previous row has
        /// ApplyInputType called on it, so each row gets that call when the caller moves on.
        /// </summary>
        private int LeftMargin;

        #endregion


        #region Constructors


        /// <summary>
        /// Keeps the three passed objects as given, creates the owned StaticFields, and sets
        /// LeftMargin to -1 so that no earlier row counts as pending for ApplyInputType.
        /// </summary>
        internal ObjectName(OwinHttpWriter PublishOptions, SelectClause QuotedText, ItemToMapDto RowCount, bool HasPublicKey): base()
		{
			FirstStatement = PublishOptions;
            SeatsInfo = RowCount;
			Filter3 = QuotedText;
			StaticFields = new JReMatcher(); 		  
			LeftMargin = -1;

			PropertyMaps = HasPublicKey;
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Fetches the row at the given index and casts it to ReplDelegate. Every row created here
		/// comes from EqualBytes, which always builds a ReplDelegate, so the cast holds for rows
		/// this class adds.
		/// </summary>
		internal ReplDelegate ClearWith(int TargetKeyword)
        {
            return (ReplDelegate) MetadataHeader[TargetKeyword];
		}

        /// <summary>
        /// Shorthand for TraceDataTests with no merging and no string table. Callers must make sure
        /// the list can reach wholeDocument, since TraceDataTests grows the list itself.
        /// </summary>
        internal void GetNewInstance(InvalidFilter3 SomeActions, int wholeDocument, ToolBarButton PasswordText)
		{
            TraceDataTests(SomeActions, wholeDocument, false, PasswordText, null);
		}

        /// <summary>
        /// Stores an incoming entry by one of two paths. With a SortContainer it hands the entry to
        /// SomeAction and touches no rows here. Otherwise it grows the row list to TrueBounds, then
        /// merges, re-adds through the string table, or appends, and finally updates the
        /// pending-row bookkeeping in LeftMargin.
        /// </summary>
        internal void TraceDataTests(InvalidFilter3 TheExtent, int TrueBounds, bool CreateCheckCode, ToolBarButton SortContainer, JsonArray DeletedInstances)
        {
            if (SortContainer != null)
            {
                SomeAction(TheExtent, TrueBounds, CreateCheckCode, SortContainer);
                return;
            }

            // Pads the list so that index TrueBounds exists. For example, with FirstRun 3 and
            // TrueBounds 5, rows 3, 4 and 5 are created, each sized by GetStats of its own index.
            // When the row already exists, the loop does nothing.
            for (int c = FirstRun; c <= TrueBounds; c++)
            {
                MetadataHeader.Add(EqualBytes((GetStats(c))));
            }

            ReplDelegate dc = ClearWith(TrueBounds);

            // The merge path runs only when the caller asks for it and the entry has MarkerColor
            // set. An existing cell in that column is then updated instead of getting a second
            // entry.
            if (CreateCheckCode && TheExtent.MarkerColor)
            {
                GetCachedValue(TheExtent, dc);                               
            }
            else if (DeletedInstances != null && TheExtent.GetChangesTo())
            {
                dc.InsertUser(new InvalidFilter3(TheExtent.IsZero, TheExtent.BaseCodec, DeletedInstances.TranslatedAdd(FileInfoHelper.TestOneTwo((TheExtent.TriggerResumed(this, ref LateBoundCtor.DatabaseName))), null)));
            }
            else
            {
                dc.InsertUser(TheExtent);
            }


            // The row left behind only gets ApplyInputType if it is still a valid index. Calls
            // that keep targeting the same row skip this whole block.
            if (LeftMargin != TrueBounds)
            {
                if (LeftMargin >= 0 && LeftMargin < FirstRun) ClearWith(LeftMargin).ApplyInputType();
                LeftMargin = TrueBounds;
            }
		}

        /// <summary>
        /// Merges an entry into row dc. UnscalePoint either finds the column or returns the sorted
        /// insertion position, which the not-found branch uses directly. If the existing cell holds
        /// a formula, only that formula's Importable is replaced with the incoming value, and the
        /// format is changed only when it differs. A non-formula cell is replaced outright by
        /// IntComplex.
        /// </summary>
        private void GetCachedValue(InvalidFilter3 oldNameValue, ReplDelegate dc)
        {
            int pos;
            if (dc.UnscalePoint(oldNameValue.IsZero, out pos)) //Item is in list
            {
                MockData cfa = dc[pos].Member3;
                if (cfa != null)
                {
                    cfa.Importable = oldNameValue.TriggerResumed(this, ref LateBoundCtor.DatabaseName);
                    if (oldNameValue.BaseCodec != dc[pos].BaseCodec)
                    {
                        dc.RemoveEnd(pos , oldNameValue.BaseCodec);
                    }
                }
                else
                {
                    dc.IntComplex(pos, oldNameValue);
                }
            }
            else
            {
                dc.BuilderField(pos, oldNameValue);
            }
        }

        /// <summary>
        /// Sends an entry to ReadOutEvents instead of a row. When merging applies and ClearTimes
        /// finds a formula already registered for that cell, the formula takes the new value as its
        /// Importable. The entry is then rebuilt around that formula, so the registration steps
        /// below see it.
        /// </summary>
        private void SomeAction(InvalidFilter3 SeatInfoId, int UseXmlEncoding, bool Pathname, ToolBarButton ReadOutEvents)
        {
            if (Pathname && SeatInfoId.MarkerColor)
            {
                MockData pc = ReadOutEvents.ClearTimes(UseXmlEncoding, SeatInfoId.IsZero);
                if (pc != null)
                {
                    pc.Importable = SeatInfoId.TriggerResumed(ReadOutEvents.LastRealChar, ref ReadOutEvents.LastRealChar.EventSourcing.ModifierType.ServerRegex);

                    SeatInfoId = new InvalidFilter3(SeatInfoId.IsZero, SeatInfoId.BaseCodec, pc);
                }
            }

            // Entries with Counter2 set stop here: they get neither formula registration nor the
            // final Quoted2.
            if (SeatInfoId.Counter2)
            {
                return;
            }

            MockData cfa = SeatInfoId.Member3;
            if (cfa != null)
            {
                // Formulas carrying either a PendingInvite or a MovedItems part go to
                // SecondReadMore. Those with MovedItems are also passed to OnDeleteLine, so a
                // formula with both parts gets both calls.
                if (cfa.PendingInvite != null || cfa.MovedItems != null)
                {
                    ReadOutEvents.LastRealChar.SecondReadMore(UseXmlEncoding, SeatInfoId.IsZero, cfa);
                }

                if (cfa.MovedItems != null)
                {
                    ReadOutEvents.LastRealChar.OnDeleteLine(UseXmlEncoding, SeatInfoId.IsZero, cfa);
                }
            }

            // The row is passed 1-based (UseXmlEncoding + 1), unlike the 0-based row this method
            // receives.
            ReadOutEvents.Quoted2(LongCaption.GetCellBox(), UseXmlEncoding + 1, SeatInfoId);
        }

        public ExcelFile LongCaption { get { return FirstStatement.ModifierType; } }

        public OwinHttpWriter EventSourcing { get { return FirstStatement; } }
        #endregion

        #region Internal methods
        
		/// <summary>
		/// Row factory used when the row list grows. Every row shares the one StaticFields
		/// instance, so per-row work can reach it.
		/// </summary>
		protected override DbImage EqualBytes(int UseDelta)
		{
			return new ReplDelegate(StaticFields, UseDelta);
		}
		
		/// <summary>
		/// Base state is reset first, then StaticFields through SetRequisition, so both are cleared
		/// together.
		/// </summary>
		public override void CopyAELToSEL()
		{
			base.CopyAELToSEL();
			StaticFields.SetRequisition();
		}

		/// <summary>
		/// This and the next three methods only forward to StaticFields. Their order and effect are
		/// set by the caller and by StaticFields.
		/// </summary>
		internal void ResolveTypeRef(ExcelFile xls, int appendWindow)
		{
			StaticFields.CreateFunction(this, xls, appendWindow);
		}

		internal void FindRulesets()
		{
			StaticFields.ReadSections();
		}

		internal void GetRunLength()
		{
			StaticFields.UpdateByMask();
		}

        internal void GetImageSource()
		{
			StaticFields.Route6();
		}

        /// <summary>
        /// Flag from FirstStatement passed wherever new formula objects take their date setting,
        /// the slot where ForType passes OptionsDates1904. It is also the date-system argument of
        /// FlxDateTime.TryToOADate in AddBlockMap.
        /// </summary>
        internal bool DirectDelegate
        {
            get
            {
                return FirstStatement.ColorOutHigh;
            }
        }

		/// <summary>
		/// Lowers the ShouldDo value of row RowPos-1 to the smallest ShouldDo found in rows RowPos
		/// through RowPos+Count-1. A row without a record in that span counts as 0. For example,
		/// with values 3 above and 2, 1 below, the row above becomes 1. Nothing happens when the
		/// row above lacks a record or its value is already 0 or less.
		/// </summary>
		internal override void ResolveIndexer(int RowPos, int Count)
		{
			if (!AllowAccess(RowPos -1) || ClearWith(RowPos - 1).CurrentNSVar.ShouldDo <= 0) return;
			
			//look in row-1
			int rs = ClearWith(RowPos - 1).CurrentNSVar.ShouldDo;
			int ldif = rs;
			for (int i = RowPos; i < RowPos + Count; i++) 
			{
				if (!AllowAccess(i)) {ldif = 0; break;}
				if (ClearWith(i).CurrentNSVar.ShouldDo < ldif)
				{
					ldif = ClearWith(i).CurrentNSVar.ShouldDo;
					// Once the minimum reaches 0 or less it cannot go lower usefully, so the scan
					// stops early.
					if (ldif <= 0) break;
				}
			}
			
			if (ldif < rs)
				ClearWith(RowPos - 1).CurrentNSVar.ShouldDo = ldif;
        }

        /// <summary>
        /// Picks the single row or column inside a merged span that receives all the extra size.
        /// Despite their names, MaxLimit is the first index and MinLimit the last. The chosen index
        /// never leaves the span. For span 4..6, OnSecondCell gives 5, OnLastCellMinusOne gives 5,
        /// and OnFifthCell and OnLastCellMinusFour clamp to 6 and 4.
        /// </summary>
        private static int AppendHeader(int MaxLimit, int MinLimit, TAutofitMerged Match)
        {
            switch (Match)
            {
                case TAutofitMerged.OnLastCell:
                    return MinLimit;

                case TAutofitMerged.OnLastCellMinusOne:
                    if (MinLimit - 1 > MaxLimit) return MinLimit - 1;
                    return MaxLimit;

                case TAutofitMerged.OnLastCellMinusTwo:
                    if (MinLimit - 2 > MaxLimit) return MinLimit - 2;
                    return MaxLimit;

                case TAutofitMerged.OnLastCellMinusThree:
                    if (MinLimit - 3 > MaxLimit) return MinLimit - 3;
                    return MaxLimit;

                case TAutofitMerged.OnLastCellMinusFour:
                    if (MinLimit - 4 > MaxLimit) return MinLimit - 4;
                    return MaxLimit;

                case TAutofitMerged.OnFirstCell:
                    return MaxLimit;

                case TAutofitMerged.OnSecondCell:
                    if (MaxLimit + 1 < MinLimit) return MaxLimit + 1;
                    return MinLimit;

                case TAutofitMerged.OnThirdCell:
                    if (MaxLimit + 2 < MinLimit) return MaxLimit + 2;
                    return MinLimit;

                case TAutofitMerged.OnFourthCell:
                    if (MaxLimit + 3 < MinLimit) return MaxLimit + 3;
                    return MinLimit;

                case TAutofitMerged.OnFifthCell:
                    if (MaxLimit + 4 < MinLimit) return MaxLimit + 4;
                    return MinLimit;
            }

            // Any other mode, including None and Balanced, throws an internal error. Callers
            // handle Balanced themselves and skip None before calling. The return after the throw
            // only satisfies the compiler.
            FlxMessages.ThrowException(FlxErr.ErrInternal);
            return MaxLimit;
        }

        /// <summary>
        /// Autofits rows minRow..maxRow (0-based) and columns minCol..maxCol. For each row with a
        /// record that passes the filters, it measures the row's own format and every text cell in
        /// the column range, then writes the largest height through TakeSnapshot. Merged cells
        /// found while measuring are collected in aft_cr, and QueueResize spreads any overflow
        /// afterwards unless adjustTags is None.
        /// </summary>
        internal void TryPeekAnyOf(ExcelFile xls, int minCol, int maxCol, int minRow, int maxRow, bool schar, bool dontSkip, bool charOnLeft, double ONEBM1, int arialUnicodeMs, int helveticaNeue, int HuffmannTable, TAutofitMerged adjustTags)
        {
            using (TXlsRecordId sv = new TXlsRecordId(FirstStatement))
            {
                // Row and column display factors, scaled by 100/72. LoadResources computes the
                // same two values and passes them to its measurer in the same order.
                double ytwips = ExcelMetrics.RowMultDisplay(xls) * 100.0 / 72.0;
                double xtwips = ExcelMetrics.ColMultDisplay(xls) * 100.0 / 72.0;

                TXlsxChartWall aft_cr = new TXlsxChartWall();
                for (int i = minRow; i <= maxRow; i++)
                {
                    if (!AllowAccess(i)) continue;

                    RestFnImpl ai_r = ClearWith(i).CurrentNSVar;
                    if (ai_r == null) continue;

                    // Unless schar is set, only rows whose record reports TestMaxUtc are resized.
                    if (!schar && !ai_r.TestMaxUtc()) continue;

                    // When charOnLeft is set, rows with neither TrueStatement nor StatusId are
                    // skipped entirely.
                    if (charOnLeft && !ai_r.TrueStatement && !ai_r.StatusId)
                        continue;

                    // The starting height comes from the row's own format (IsPrimitive) with
                    // column -1 and no text. An empty row still gets a measured height.
                    int aipos = sv.FocusNode(i + 1, -1, null, ai_r.IsPrimitive, xls, ytwips, xtwips, aft_cr);

                    // Only stored rows have cell entries. Rows at or past FirstRun are sized from
                    // their row format alone.
                    if (i < FirstRun)
                    {
                        ReplDelegate rls = ClearWith(i);
                        int cc = rls.Count;

                        for (int b = 0; b < cc; b++)
                        {
                            // Columns are stored 0-based, and the ExcelFile API takes 1-based
                            // indexes. Because entries are in column order, the loop can skip
                            // cells left of minCol and stop at the first cell past maxCol. A
                            // negative maxCol removes the right limit.
                            int absColInList = rls[b].IsZero + 1;
                            if (absColInList - 1 < minCol) continue;
                            if (absColInList - 1 > maxCol && maxCol >= 0) break;

                            TRichString rst = xls.GetStringFromCell(i + 1, absColInList);

                            if (rst != null)
                            {
                                int apsc = sv.FocusNode(i + 1, absColInList, rst, rls[b].BaseCodec, xls, ytwips, xtwips, aft_cr);
                                if (apsc > aipos) aipos = apsc;
                            }
                        }
                    }

                    // With charOnLeft, rows that passed only through StatusId are still measured
                    // above but keep their height.
                    if (charOnLeft && !ai_r.TrueStatement) continue;

                    TakeSnapshot(ai_r, ai_r, aipos, charOnLeft, dontSkip, ONEBM1, arialUnicodeMs, helveticaNeue, HuffmannTable);
                }


                if (adjustTags != TAutofitMerged.None)
                {
                    QueueResize(xls, adjustTags, aft_cr, charOnLeft, dontSkip, ONEBM1, arialUnicodeMs, helveticaNeue, HuffmannTable);
                }
            }
        }


		/// <summary>
		/// When the flag is set, replaces each caller default with the row's own value, but only
		/// where that value is set: IndexDir above 0, CleanList, RawString or StateHidden non-zero.
		/// Unset values keep the defaults. With the flag clear, all four defaults pass through
		/// unchanged.
		/// </summary>
		private static void ToCSharp(bool InheritsISyntaxVal, RestFnImpl RelatedTo, ref double GroupAtChangeInput, ref int ExternTokenFor, ref int WillChangeTrigger, ref int caption3)
		{
            if (InheritsISyntaxVal)
            {
                double g = RelatedTo.IndexDir;
                if (g > 0) GroupAtChangeInput = g;

                int h = RelatedTo.CleanList;
                if (h != 0) ExternTokenFor = h;

                if (RelatedTo.RawString != 0) WillChangeTrigger = RelatedTo.RawString;
                if (RelatedTo.StateHidden != 0) caption3 = RelatedTo.StateHidden;
            }
        }

        /// <summary>
        /// Turns a measured height into the stored height. Options are read from newRowDefinition,
        /// but the result is written to oldRowDefintion. The steps are per-row overrides, scale,
        /// offset, upper bound, lower bound, then a hard cap. Note that min_ht feeds mxh, which
        /// acts as the lower bound, and max_ht feeds mnh, the upper bound. For example, measured
        /// 300 with scale 1.1 gives 330, offset 15 gives 345, an upper bound of 340 gives 340, and
        /// a lower bound of 255 leaves it at 340.
        /// </summary>
        private static void TakeSnapshot(RestFnImpl newRowDefinition, RestFnImpl oldRowDefintion, int rd_y, bool biffOnly, bool friendly, double grouped, int eventtype, int min_ht, int max_ht)
        {

            double sc = grouped;
            int pl = eventtype;
            int mxh = min_ht;
            int mnh = max_ht;
            ToCSharp(biffOnly, newRowDefinition, ref sc, ref pl, ref mxh, ref mnh);
            // A negative bound means "use the row's current height", so that limit never changes
            // the row.
            if (mxh < 0) mxh = oldRowDefintion.CurrentDomain;
            if (mnh < 0) mnh = oldRowDefintion.CurrentDomain;

            // A scale of exactly 1, or a negative scale, leaves the measurement unscaled.
            if (sc != 1 && sc >= 0)
                rd_y = (int)Math.Round(rd_y * sc);

            rd_y = rd_y + pl;
            if (mnh > 0 && rd_y > mnh) rd_y = mnh;
            // The lower bound is applied after the upper bound, so when the two conflict the lower
            // bound wins.
            if (rd_y < mxh) rd_y = mxh;
            if (rd_y > MvxCommand.CallbackHash) rd_y = MvxCommand.CallbackHash;

            // After the cap, the value fits in a ushort and the cast keeps it intact.
            oldRowDefintion.CurrentDomain = (ushort)rd_y;
            // Cascade is called on the row record only when the flag received in the dontSkip
            // position is false.
            if (!friendly) oldRowDefintion.Cascade();

        }

        /// <summary>
        /// Handles merged ranges collected while measuring rows. Range coordinates are 1-based, as
        /// the ExcelFile calls show. The current height of each range adds every row except those
        /// hidden at outline level 0. Rows hidden inside an outline group still count. Only a
        /// positive shortfall causes changes.
        /// </summary>
        private void QueueResize(ExcelFile xlsSource, TAutofitMerged adjustTags, TXlsxChartWall aft_cr, bool biffOnly, bool friendly, double grouped, int eventtype, int min_ht, int max_ht)
        {
            for (int i = 0; i < aft_cr.Count; i++)
            {
                OrderConfirmed merge = aft_cr[i];

                int realHeight = 0;
                for (int rw = merge.StructKeyword.Top; rw <= merge.StructKeyword.Bottom; rw++)
                {
                    if (!(xlsSource.GetRowHidden(rw) && xlsSource.GetRowOutlineLevel(rw) == 0))
                    realHeight += xlsSource.GetRowHeight(rw, false);
                }

                if (merge.OrderList > realHeight)
                {
                    int maxh = merge.OrderList - realHeight;

                    if (adjustTags == TAutofitMerged.Balanced)
                    {
                        // Balanced splits the shortfall evenly and gives the remainder to the last
                        // row. For 100 twips over 3 rows that is 33, 33 and 34. The method relies
                        // on RowCount being at least 1 for a valid range.
                        int add2Each = maxh / merge.StructKeyword.RowCount;

                        for (int rw = merge.StructKeyword.Top; rw <= merge.StructKeyword.Bottom; rw++)
                        {
                            int add = rw == merge.StructKeyword.Bottom ? maxh - add2Each * (merge.StructKeyword.RowCount - 1) : add2Each;
                            // The two bool names are swapped between this method, OnBeginRequest
                            // and TakeSnapshot, but the positions line up. TakeSnapshot's first
                            // flag receives this method's biffOnly, and its second receives
                            // friendly.
                            OnBeginRequest(rw, biffOnly, friendly, grouped, eventtype, min_ht, max_ht, merge, add);
                        }
                    }
                    else
                    {
                        int ar2 = AppendHeader(merge.StructKeyword.Top, merge.StructKeyword.Bottom, adjustTags);
                        OnBeginRequest(ar2, biffOnly, friendly, grouped, eventtype, min_ht, max_ht, merge, maxh);
                    }
                }
            }
        }

        /// <summary>
        /// Grows one row of a merged range by hdif. Both the range's top row and the target row get
        /// records first, since either may be missing. The new height is the target's current
        /// height plus the shortfall, floored at 0. It then goes through TakeSnapshot with the
        /// options of the range's top row, so scale and offset apply to the whole new height, not
        /// just the added part.
        /// </summary>
        private void OnBeginRequest(int outsideRow, bool friendly, bool biffOnly, double yscale, int ofs_y, int ofs_h1, int ofs_h2, OrderConfirmed merge, int hdif)
        {
            GetChunkName(merge.StructKeyword.Top - 1);
            GetChunkName(outsideRow - 1);

            RestFnImpl toRD = ClearWith(merge.StructKeyword.Top - 1).CurrentNSVar;
            RestFnImpl fromRD = ClearWith(outsideRow - 1).CurrentNSVar;

            int ynew = fromRD.CurrentDomain + hdif;

            if (ynew < 0) ynew = 0;

            TakeSnapshot(toRD, fromRD, ynew, friendly, biffOnly, yscale, ofs_y, ofs_h1, ofs_h2);
        }

        /// <summary>
        /// Autofits columns FullTime..CompaniesSource (0-based) over rows BestDate..BondDate, which
        /// are passed on 1-based. With GroupByAlias set, only columns for which the column store's
        /// InsertNonce holds are measured. ReadParameter's answer decides in RenderString whether
        /// the measured width is applied. Overflow from merged cells is handled afterwards by
        /// OnTimerElapsed unless UpdatedRecord is None.
        /// </summary>
        internal void LoadResources(ExcelFile xls, int BestDate, int BondDate, int FullTime, int CompaniesSource, bool SingleValue, bool GroupByAlias, double CtaFail, int objectDescriptionSize, int PinnaclePrice, int TiktaTrace, TAutofitMerged UpdatedRecord)
        {
            using (OverridesFor sv = new OverridesFor(FirstStatement))
            {
                double ytwips = ExcelMetrics.RowMultDisplay(xls) * 100.0 / 72.0;
                double xtwips = ExcelMetrics.ColMultDisplay(xls) * 100.0 / 72.0;

                TXlsxChartWall aft_cr = new TXlsxChartWall();

                for (int i = FullTime; i <= CompaniesSource; i++)
                {
                    if (GroupByAlias && !Filter3.InsertNonce(i)) continue;
                    bool dataHasNumbers = Filter3.ReadParameter(i);

                    // RenderString declares xtwips before ytwips, but receives ytwips first. The
                    // factors therefore reach CanHandleType in the same order TryPeekAnyOf gives
                    // them to FocusNode: row factor first.
                    RenderString(xls, BestDate + 1, BondDate + 1, GroupByAlias, dataHasNumbers, i + 1, sv, ytwips, xtwips, SingleValue, CtaFail, objectDescriptionSize, PinnaclePrice, TiktaTrace, aft_cr);
                }

                if (UpdatedRecord != TAutofitMerged.None)
                {
                    OnTimerElapsed(xls, UpdatedRecord, aft_cr, GroupByAlias, CtaFail, objectDescriptionSize, PinnaclePrice, TiktaTrace);
                }
            }
        }

        /// <summary>
        /// Column counterpart of ToCSharp. When the flag is set, the four values from the column
        /// store's WriteFatHeader replace the defaults, but only where they are set (scale above 0,
        /// the others non-zero).
        /// </summary>
        private void ExecuteRedo(bool suggestNewHeight, int LessStart, ref double app3, ref int ExternTokenFor, ref int goweb, ref int app6)
        {
            if (suggestNewHeight)
            {
                double g;
                int h, k, l;

                Filter3.WriteFatHeader(LessStart, out g, out h, out k, out l);
                if (g > 0) app3 = g;
                if (h != 0) ExternTokenFor = h;

                if (k != 0) goweb = k;
                if (l != 0) app6 = l;
            }
        }

        /// <summary>
        /// Measures column wd (1-based) and records the widest cell. The row span is clamped to
        /// 1..RowCount, and a non-positive or too-large end means "up to the last row". For
        /// example, ws 0 and ns 0 scan every row from RowCount down to 1.
        /// </summary>
        private void RenderString(ExcelFile xls, int ws, int ns, bool deleteEmptyCells, bool unFade, int wd, OverridesFor sv, double xtwips, double ytwips, bool getFont, double VerticalAlignment, int baseFontSize, int FREQUENCY, int ClaimParams, TXlsxChartWall aft_cr)
        {
            int mxlen = 0;

            int sr1 = ws < 1 ? 1 : ws;
            int sr2 = ns > xls.RowCount || ns <= 0 ? xls.RowCount : ns;

            for (int i = sr2; i >= sr1; i--)
            {
                TRichString st = xls.GetStringFromCell(i, wd);
                // Cells whose displayed text is null or empty add no width.
                if (st == null || st.Value == null || st.Value.Length == 0) continue;

                // With getFont set, cells whose underlying value is a string or rich string are
                // skipped. Only non-text values, such as numbers or formula results, are measured
                // then.
                if (getFont)
                {
                    object cv = xls.GetCellValue(i, wd);
                    if (cv is string || cv is TRichString) continue;
                }

                int cxf = xls.GetCellVisibleFormat(i, wd);

                int len = sv.CanHandleType(i, wd, st, cxf, xls, xtwips, ytwips, aft_cr);
                if (len > mxlen) mxlen = len;
            } 

            // When deleteEmptyCells is set but the column store's ReadParameter was false, the
            // width is measured but not applied. Merged ranges seen during measuring remain in
            // aft_cr for the overflow pass.
            if (deleteEmptyCells && !unFade) return;

            GetLink(xls, wd, wd, mxlen, deleteEmptyCells, VerticalAlignment, baseFontSize, FREQUENCY, ClaimParams);
        }

        /// <summary>
        /// Width counterpart of TakeSnapshot. ws picks the column whose stored options apply and wd
        /// the column that is resized. Negative bounds fall back to the column's current width. For
        /// example, 2000 with scale 1.2 gives 2400, offset 100 gives 2500, an upper bound of 2300
        /// gives 2300, and a lower bound of 2560 gives 2560. The result is capped at
        /// ushort.MaxValue, and only a positive width is written.
        /// </summary>
        private void GetLink(ExcelFile xls, int ws, int wd, int mxlen, bool deleteEmptyCells, double VerticalAlignment, int baseFontSize, int FREQUENCY, int ClaimParams)
        {
            double sc = VerticalAlignment;
            int plc = baseFontSize;
            int width = FREQUENCY;
            int mxh = ClaimParams;
            ExecuteRedo(deleteEmptyCells, ws - 1, ref sc, ref plc, ref width, ref mxh);
            if (width < 0) width = xls.GetColWidth(wd);
            if (mxh < 0) mxh = xls.GetColWidth(wd);

            if (sc != 1 && sc >= 0)
                mxlen = (int) Math.Round(mxlen * sc);

            mxlen = mxlen + plc;
            if (mxh > 0 && mxlen > mxh) mxlen = mxh;
            if (mxlen < width) mxlen = width;
            if (mxlen > ushort.MaxValue) mxlen = ushort.MaxValue;

            if (mxlen > 0) xls.Unpack(wd, mxlen);
        }



        /// <summary>
        /// Column counterpart of QueueResize. It sums the widths of the merged range's columns,
        /// skipping columns hidden at outline level 0, then spreads the shortfall evenly with the
        /// remainder on the last column, or gives all of it to the column that AppendHeader picks.
        /// </summary>
        private void OnTimerElapsed(ExcelFile xlsSource, TAutofitMerged adjustTags, TXlsxChartWall aft_cr, bool biffOnly, double grouped, int eventtype, int min_ht, int max_ht)
        {
            for (int i = 0; i < aft_cr.Count; i++)
            {
                OrderConfirmed merge = aft_cr[i];

                int realWidth = 0;
                for (int l = merge.StructKeyword.Left; l <= merge.StructKeyword.Right; l++)
                {
                    if (!(xlsSource.GetColHidden(l) && xlsSource.GetColOutlineLevel(l) == 0))
                    realWidth += xlsSource.GetColWidth(l, false);
                }

                if (merge.OrderList > realWidth)
                {
                    int maxh = merge.OrderList - realWidth;

                    if (adjustTags == TAutofitMerged.Balanced)
                    {
                        int add2Each = maxh / merge.StructKeyword.ColCount;

                        for (int clm = merge.StructKeyword.Left; clm <= merge.StructKeyword.Right; clm++)
                        {
                            int add = clm == merge.StructKeyword.Right ? maxh - add2Each * (merge.StructKeyword.ColCount - 1) : add2Each;
                            CopyValue(xlsSource, clm, biffOnly, grouped, eventtype, min_ht, max_ht, merge, add);
                        }
                    }
                    else
                    {
                        int ar2 = AppendHeader(merge.StructKeyword.Left, merge.StructKeyword.Right, adjustTags);
                        CopyValue(xlsSource, ar2, biffOnly, grouped, eventtype, min_ht, max_ht, merge, maxh);
                    }
                }
            }
        }



        /// <summary>
        /// The new width is the target column's current width plus the share of the shortfall,
        /// floored at 0. GetLink then applies the options of the merged range's left column, so
        /// scale and offset act on the whole width.
        /// </summary>
        private void CopyValue(ExcelFile xls, int wideColumn1, bool friendly, double yscale, int ofs_y, int ofs_h1, int ofs_h2, OrderConfirmed merge, int wdif)
        {
            int width = xls.GetColWidth(wideColumn1, false) + wdif;
            if (width < 0) width = 0;

            GetLink(xls, merge.StructKeyword.Left, wideColumn1, width, friendly, yscale, ofs_y, ofs_h1, ofs_h2);
        }


        /// <summary>
        /// Sets a cell value, with two kinds of formula text handled specially. A table-style text
        /// becomes a table block, and text starting with the array-open token becomes an array
        /// formula. Only the top-left cell of the formula's span builds the block. The other cells
        /// of the span only get the format, because building the block already writes them.
        /// Everything else goes to WriteAsset.
        /// </summary>
        internal void DeleteDB(int RowPos, int CursorIndex, object CompleterState, int caption)
        {
            TFormula f = CompleterState as TFormula;

            if (f != null)
            {
                if (TryAddArity(f.Text, out TCellAddress cD, out TCellAddress cF))
                {
                    if (f.Span.IsTopLeft)
                    {
                        ActionsFor(new TXlsCellRange(RowPos, CursorIndex, RowPos + f.Span.RowSpan - 1, CursorIndex + f.Span.ColSpan - 1), cD, cF, caption);
                    }
                    else
                    {
                        InsertNull(RowPos, CursorIndex, caption);
                    }

                    return;
                }
                else if (EnumModuleRefs(f.Text))
                {
                    if (f.Span.IsTopLeft)
                    {
                        GatherMethods(RowPos, CursorIndex, f, caption);
                    }
                    else
                    {
                        InsertNull(RowPos, CursorIndex, caption);
                    }

                    return;
                }
            }

            WriteAsset(RowPos, CursorIndex, CompleterState, caption, null);
        }


        /// <summary>
        /// Recognizes formula text shaped as the array-open, start-formula, table and open-paren
        /// tokens, then two arguments, then the close-paren and array-close tokens. The prefix is
        /// compared without case, and the suffix ordinally. There must be exactly two arguments,
        /// split on the function separator, each parsed in the workbook's reference style. An empty
        /// or unparsable argument yields a null address but still returns true, which Activate
        /// turns into flag bits.
        /// </summary>
        private bool TryAddArity(string formula, out TCellAddress tCellAddress2, out TCellAddress tCellAddress3)
        {
            tCellAddress2 = null;
            tCellAddress3 = null;
            if (formula == null) return false;

            string data2Find = FlexCel.Core.GenderEncoder.AssertData(TFormulaToken.fmOpenArray) + FlexCel.Core.GenderEncoder.AssertData(TFormulaToken.fmStartFormula) +
                                FlexCel.Core.GenderEncoder.AssertData(TFormulaToken.fmTableText) + FlexCel.Core.GenderEncoder.AssertData(TFormulaToken.fmOpenParen);
            if (formula.Length < data2Find.Length || !string.Equals(formula.Substring(0, data2Find.Length), data2Find, StringComparison.OrdinalIgnoreCase)) return false;

            string data2Find2 = FlexCel.Core.GenderEncoder.AssertData(TFormulaToken.fmCloseParen) + FlexCel.Core.GenderEncoder.AssertData(TFormulaToken.fmCloseArray);
            if (!formula.EndsWith(data2Find2, StringComparison.Ordinal)) return false;

            string[] arrayAddress = formula.Substring(data2Find.Length, formula.Length - data2Find.Length - data2Find2.Length).Split(TFormulaMessages.TokenChar(TFormulaToken.fmFunctionSep));
            if (arrayAddress == null || arrayAddress.Length != 2) return false;

            TReferenceStyle rs = LongCaption.FormulaReferenceStyle;
            tCellAddress2 = DerefWraps2(arrayAddress[0], rs);
            tCellAddress3 = DerefWraps2(arrayAddress[1], rs);

            return true;
        }

        private static TCellAddress DerefWraps2(string address2, TReferenceStyle rf)
        {
            if (address2 == null) return null;
            address2 = address2.Trim();
            if (address2.Length == 0) return null;

            TCellAddress cf2 = new TCellAddress();
            if (!cf2.TrySetCellRef(address2, rf, 0, 0)) return null;

            return cf2;
        }

        /// <summary>
        /// True when the text has more than one character and starts with the array-open token's
        /// character.
        /// </summary>
        private static bool EnumModuleRefs(string formula)
        {
            return formula != null && formula.Length > 1 && formula[0] == FlexCel.Core.GenderEncoder.AddMatcher(TFormulaToken.fmOpenArray);
        }


        /// <summary>
        /// Central cell write. Row and column are checked against Max_Rows and Max_Columns,
        /// inclusive. The row gets a record first. The inherited format is the row format when the
        /// record reports EnsureContains, otherwise the column default. An explicit fmt of 0 or
        /// more wins, and otherwise an existing cell keeps its own format. The cell object comes
        /// from the value, or from a shared reference when shf is given.
        /// </summary>
        internal void WriteAsset(int iRow, int iCol, object value, int fmt, CodeMappings shf)
        {
            if (iRow < 0 || iRow > FlxConsts.Max_Rows) XlsMessages.ThrowException(XlsErr.ErrInvalidRow, iRow);
            if (iCol > FlxConsts.Max_Columns || iCol < 0)
                XlsMessages.ThrowException(XlsErr.ErrInvalidCol, iCol);

            GetChunkName(iRow);

            int xf = 0;
            int ins_pos = -1;

            if (ClearWith(iRow).CurrentNSVar.EnsureContains())
            {
                xf = ClearWith(iRow).CurrentNSVar.IsPrimitive;
            }
            else
            {
                Filter3.TestVarType(iCol, ref xf);
            }

            // For rows past the end, foundCell is false and ins_pos stays -1. When the row exists
            // but the column does not, UnscalePoint leaves the sorted insertion position in
            // ins_pos.
            bool foundCell = iRow < FirstRun && this[iRow].UnscalePoint(iCol, out ins_pos);

            // xf_orig keeps the inherited format so AddBlockMap can tell whether an empty value
            // needs a blank entry. For example, with column default 15, fmt -1 and no cell, xf
            // equals xf_orig, so nothing is stored. With fmt 20, a blank entry carrying format 20
            // is kept.
            int xf_orig = xf;
            if (fmt >= 0)
            {
                xf = fmt;
            }
            else if (foundCell)
            {
                xf = this[iRow][ins_pos].BaseCodec;
            }

            DebuggerObject newer = shf == null ? AddBlockMap(iRow, iCol, ref value, xf, xf_orig) : TestAscending2(iRow, iCol, xf, shf);
            // A null cell object means no entry should exist. An existing entry is passed to
            // HasNestedTypes, the same call ParseInclude uses when a destination cell has to be
            // emptied.
            if (newer == null)
            {
                if (foundCell) this[iRow].HasNestedTypes(ins_pos);
                return;
            }

            // Rows past the end go through the append path, which also grows the row list. Stored
            // rows get the entry replaced or inserted at the sorted position.
            if (iRow >= FirstRun)
            {
                InvalidFilter3 regionToBrush = new InvalidFilter3(iCol, xf, newer);
                GetNewInstance(regionToBrush, iRow, null);
            }
            else
            {
                if (foundCell)
                {
                    this[iRow][ins_pos] = new InvalidFilter3(iCol, xf, newer);
                }
                else
                {
                    this[iRow].BuilderField(ins_pos, new InvalidFilter3(iCol, xf, newer));
                }
            }
		}

        /// <summary>
        /// Builds a formula cell whose token data is the given shared reference, with no cached
        /// result. Each cell of an array block gets one of these.
        /// </summary>
        private DebuggerObject TestAscending2(int pr, int pc, int nfi, CodeMappings shf)
        {
            return new MockData(pr, pc, null, shf, null, null, 0, DirectDelegate, 0, false);
        }

        /// <summary>
        /// Converts a value into a stored cell object based on its TCellType. A char array becomes
        /// a string first, and because value is passed by ref, WriteAsset sees the converted value
        /// too. Null is returned for an empty value that needs no entry. An Unknown type is stored
        /// through the string path using ToString.
        /// </summary>
        private DebuggerObject AddBlockMap(int row, int col, ref object value, int xf, int xf_orig)
        {
            char[] cc;
            if (FlxUtils.IsType<char[]>(value, out cc)) value = new string(cc);
            TFormula f = null;
            DebuggerObject nc = null;

            switch (TExcelTypes.ObjectToCellType(value))
            {
                case TCellType.Empty:
                    if (xf_orig != xf) //if we already have a cell value, no need to add it again.
                        nc = StringLiteral.Tooltip;
                    break;

                case TCellType.Number:
                    double dvalue = Convert.ToDouble(value, CultureInfo.CurrentCulture);
                    // CommandBuilder.AutoMapClass chooses between the two number representations.
                    // Dates go through the same choice after conversion to a serial number in the
                    // workbook's date system.
                    if (CommandBuilder.AutoMapClass(dvalue))
                        nc = new CommandBuilder(dvalue);
                    else
                        nc = new QualifiedType(dvalue);
                    break;

                case TCellType.DateTime:
                    double value1;
                    FlxDateTime.TryToOADate((DateTime) value, DirectDelegate, out value1);
                    if (CommandBuilder.AutoMapClass(value1))
                        nc = new CommandBuilder(value1);
                    else
                        nc = new QualifiedType(value1);
                    break;

                case TCellType.String:
                case TCellType.Unknown:
                    TRichString trs = value as TRichString;

                    // An empty string counts as an empty cell unless the workbook allows entering
                    // empty strings. Like Empty, it yields a blank only when the format differs
                    // from the inherited one.
                    if (string.IsNullOrEmpty(value.ToString()) && !LongCaption.AllowEnteringEmptyStrings)
                    {
                        if (xf_orig != xf) //if we already have a cell value, no need to add it again.
                            nc = StringLiteral.Tooltip;
                    }
                    else if (trs != null)
                    {
                        nc = FirstStatement.CANCELLED.InvertSetting(trs, LongCaption);
                    }
                    else
                    {
                        nc = FirstStatement.CANCELLED.TranslatedAdd(FileInfoHelper.IsProcedure(value), null);
                    }
                    break;

                case TCellType.Bool:
                    nc = new OAuthToken(Convert.ToBoolean(value, CultureInfo.CurrentCulture));
                    break;

                case TCellType.Error:
                    nc = new OAuthToken((TFlxFormulaErrorValue)value);
                    break;

                case TCellType.Formula:
                    f = (TFormula) value;
                    CodeMappings sh;
                    CodeMappings sh2 = null;

                    // Formulas without token data, or whose tokens Unmap2 rejects, are rebuilt
                    // from their text at this row and column in the active sheet. Otherwise the
                    // stored tokens are reused through TestEditRed, along with the second token
                    // set from TimeFormatDays when it is present.
                    if (f.ExceptionInfo == null || TypeSpecTable.Unmap2(f.ExceptionInfo, true))
                    {
                        LinqToMongo hf = new LinqToMongo(FirstStatement.ModifierType, FirstStatement.ModifierType.ActiveSheet, true, f.Text, true);
                        hf.CallFunction(row, col);
                        hf.SerializeUTC();
                        sh = hf.HasReaders();
                        sh2 = null;
                    }
                    else
                    {
                        sh = f.ExceptionInfo.TestEditRed();
                        if (f.TimeFormatDays != null)
                            sh2 = f.TimeFormatDays.TestEditRed();
                    }

                    // The formula's Result becomes the cell's cached value, so a read before any
                    // recalculation returns what the caller supplied.
                    nc = new MockData(row, col, null, sh, sh2, f.Result, 0, DirectDelegate, 0, false);
                    break;
            }

            return nc;
        }

        /// <summary>
        /// Trims rows from the end backward. Empty rows whose record reports IsChangeIntent false,
        /// and that SetTo.ThankYou does not claim, are removed only when they are the current last
        /// row. Inner ones just lose their record, so row indexes of later rows never shift. Rows
        /// that have cells but no record get a fresh default record. Bit 2 of remove_defaults is
        /// passed on as the rmSkipped flag.
        /// </summary>
        internal void ArrayListTest(int rows1, int remove_defaults, GoogleGraph SetTo)
        {
            bool rmSkipped = (remove_defaults & 2) != 0;

            for (int i = MetadataHeader.Count - 1; i >= 0; i--)
            {
                if (this[i] == null || this[i].Count == 0)
                {
                    if (ClearWith(i).CurrentNSVar != null && !ClearWith(i).CurrentNSVar.IsChangeIntent(rows1, rmSkipped) && !SetTo.ThankYou(i))
                    {
                        if (i == MetadataHeader.Count - 1) MetadataHeader.RemoveAt(i);
                        else ClearWith(i).CurrentNSVar = null;
                    }
                }
                else if (!AllowAccess(i))
                    ClearWith(i).CurrentNSVar = SetImportAlias();
            }
        }

        /// <summary>
        /// Reads a cell's value and format. A non-negative customcol addresses the entry by its
        /// position in the row, skipping the column search, and must be below that row's entry
        /// count. Rows past the end, and columns with no entry, return null and -1. Note that pos2
        /// receives the format index, not a position.
        /// </summary>
        internal void ContentsEqual(int iRow, int iCol, int customcol, out object image2, out int pos2, ref LateBoundCtor exportingBase)
        {
            if (iRow < 0 || iRow > FlxConsts.Max_Rows) 
                XlsMessages.ThrowException(XlsErr.ErrInvalidRow, iRow);

            if (customcol < 0)
            {
                if (iCol > FlxConsts.Max_Columns || iCol < 0)
                    XlsMessages.ThrowException(XlsErr.ErrInvalidCol, iCol);
            }
            else if (customcol >= this[iRow].Count) 
                XlsMessages.ThrowException(XlsErr.ErrInvalidCol, iCol);
			
            if (iRow >= FirstRun) 
			{
				image2 = null;
                pos2 = -1; 
                return;
			}

            int pos = customcol;
            bool found = true; //custom column dos not need to be found
            if (pos < 0) 
				found = this[iRow].UnscalePoint(iCol, out pos); 
			if (found)
			{
                pos2 = this[iRow][pos].BaseCodec;
                image2 = this[iRow][pos].TriggerResumed(this, ref exportingBase);
			}
			else 
			{
				image2 = null;
                pos2 = -1;
			}											
		}

        /// <summary>
        /// Returns the token list of the formula at a cell, or null when the cell is missing or
        /// holds no formula. Shared parts are resolved through TestOne, which throws when one
        /// cannot be found.
        /// </summary>
        internal TTokenList EndOfWord1(ExcelFile DisableRecords, int YSize, int DoC)
        {
            if (YSize < 0 || YSize > FlxConsts.Max_Rows)
                XlsMessages.ThrowException(XlsErr.ErrInvalidRow, YSize);

            int cfaIdx;
            if (YSize < FirstRun && this[YSize].UnscalePoint(DoC, out cfaIdx))
            {
                MockData cfa = this[YSize][cfaIdx].Member3;
                return cfa?.AnalyzeSeq(DisableRecords, this, (id1, id2) => TestOne(id1, id2));
            }

            return null;
        }

        /// <summary>
        /// Reads a cell value as an object, with 0-based row and column and sheet ArgPos. When the
        /// options hold override ranges, a cell inside CommandAction returns Lookup36 and one
        /// inside Minute returns InTransit. Both are tested 1-based, before any cell lookup. A
        /// positive chCode2 is a 1-based position in the row and replaces the column search. It is
        /// not checked against the row length.
        /// </summary>
        internal object GetAction(int ArgPos, int Ptr, int palette2, int chCode2, ExcelFile event2, CaseLabel field1, TheConstructor FaultReportUtcTime, ref LateBoundCtor rowSummaryFileName)
        {
            if (Ptr < 0 || Ptr > FlxConsts.Max_Rows)
                XlsMessages.ThrowException(XlsErr.ErrInvalidRow, Ptr);

            if (palette2 > FlxConsts.Max_Columns || palette2 < 0)
                XlsMessages.ThrowException(XlsErr.ErrInvalidCol, palette2);

            if (field1.FieldMarshals > 0)
            {
                if (field1.CommandAction.Unsubscribed(ArgPos + 1, Ptr + 1, palette2 + 1)) return field1.Lookup36;
                if (field1.Minute.Unsubscribed(ArgPos + 1, Ptr + 1, palette2 + 1)) return field1.InTransit;
            }

            if (Ptr >= FirstRun) return null;

            int hai = chCode2 - 1;

            if (hai < 0 && !this[Ptr].UnscalePoint(palette2, out hai))
                return null;

            return VerifyMatchIs(ArgPos, Ptr, event2, field1, FaultReportUtcTime, hai, true, ref rowSummaryFileName);
        }


        /// <summary>
        /// Numeric counterpart of GetAction, returning the value as a double with its cell type and
        /// error through out parameters. Missing rows and cells report TCellType.Empty, 0, and
        /// byte.MaxValue cast as the error value.
        /// </summary>
        internal double SearchForTab(int tableByteLength, int clientStrings, int droppedText, int FLAG, ExcelFile receipt, CaseLabel Vocabulary, TheConstructor IsStuttering, out TCellType DataUnitType, out TFlxFormulaErrorValue OriginalString)
        {
            if (clientStrings < 0 || clientStrings > FlxConsts.Max_Rows)
                XlsMessages.ThrowException(XlsErr.ErrInvalidRow, clientStrings);

            if (droppedText > FlxConsts.Max_Columns || droppedText < 0)
                XlsMessages.ThrowException(XlsErr.ErrInvalidCol, droppedText);

            if (Vocabulary.FieldMarshals > 0)
            {
                if (Vocabulary.CommandAction.Unsubscribed(tableByteLength + 1, clientStrings + 1, droppedText + 1))  return TExcelTypes.AdjustForScale(Vocabulary.Lookup36, out DataUnitType, out OriginalString);
                if (Vocabulary.Minute.Unsubscribed(tableByteLength + 1, clientStrings + 1, droppedText + 1)) return TExcelTypes.AdjustForScale(Vocabulary.InTransit, out DataUnitType, out OriginalString);
            }

            if (clientStrings >= FirstRun)
            {
                DataUnitType = TCellType.Empty;
                OriginalString = (TFlxFormulaErrorValue) byte.MaxValue;
                return 0;
            }

            int fieldNumber = FLAG - 1;
            if (fieldNumber < 0 && !this[clientStrings].UnscalePoint(droppedText, out fieldNumber))
            {
                DataUnitType = TCellType.Empty;
                OriginalString = (TFlxFormulaErrorValue) byte.MaxValue;
                return 0;
            }

            return BuildResults(tableByteLength, clientStrings, receipt, Vocabulary, IsStuttering, fieldNumber, out DataUnitType, out OriginalString);
        }

        /// <summary>
        /// Evaluates the entry at the given row position. Overrides are tested again with the
        /// entry's real column, since the position may have come from the caller. For formulas,
        /// AllEscaped is cleared on a copy made by OnPaste before TestMinLocal, so the caller's
        /// options object is left unchanged. After evaluation, a formula with BlobEndpoint or
        /// Opener set returns null when the caller's options had AllEscaped. Plain values come from
        /// TriggerResumed.
        /// </summary>
        private object VerifyMatchIs(int ArrayProperty, int PreviousNodes, ExcelFile ContextColumn, CaseLabel Authors, TheConstructor HasCoordinates, int ObjectIdType, bool ExternAlias, ref LateBoundCtor d1)
		{
			InvalidFilter3 regionToBrush = this[PreviousNodes][ObjectIdType];

            if (Authors.FieldMarshals > 0)
            {
                if (Authors.CommandAction.Unsubscribed(ArrayProperty + 1, PreviousNodes + 1, regionToBrush.IsZero + 1)) return Authors.Lookup36;
                if (Authors.Minute.Unsubscribed(ArrayProperty + 1, PreviousNodes + 1, regionToBrush.IsZero + 1)) return Authors.InTransit;
            }

            MockData cfa = regionToBrush.Member3;
			if (cfa != null)
			{
                if (ContextColumn != null && ContextColumn.InMonthOnDay())
                {
                    ContextColumn.SkipFormatter(new TCellAddress(ContextColumn.GetSheetName(ArrayProperty + 1), PreviousNodes + 1, regionToBrush.IsZero + 1, false, false));
                }

                cfa.WithInterval(Authors.FieldMarshals, Authors.DbPathJson, Authors.MemberNames);

                CaseLabel refOpts = Authors;
                if (refOpts.AllEscaped)
                {
                    refOpts = Authors.OnPaste();
                    refOpts.AllEscaped = false;
                }

                cfa.TestMinLocal(this, ContextColumn, ArrayProperty + 1, refOpts, HasCoordinates, StaticFields.IsDeclared);

                if (cfa.BlobEndpoint || cfa.Opener)
				{
                    if (Authors.AllEscaped) return null;
				}

				if (ExternAlias)
				{
					return cfa.AddComments;
				}
				
                return cfa.PutCodePage(this, ref d1);
			}
			
			return regionToBrush.TriggerResumed(this, ref d1);
		}


        /// <summary>
        /// Numeric twin of VerifyMatchIs with the same override and AllEscaped rules. The final
        /// number for a formula still comes from the entry's GetNamedValue after TestMinLocal has
        /// run, not from the formula object.
        /// </summary>
        private double BuildResults(int FormatterType, int ScaledHeader, ExcelFile clippedCells, CaseLabel RenderedColumns, TheConstructor FallbackProtocol, int fieldNumber, out TCellType InvertedList, out TFlxFormulaErrorValue FileID)
        {
            InvalidFilter3 regionToBrush = this[ScaledHeader][fieldNumber];

            if (RenderedColumns.FieldMarshals > 0)
            {
                if (RenderedColumns.CommandAction.Unsubscribed(FormatterType + 1, ScaledHeader + 1, regionToBrush.IsZero + 1)) return TExcelTypes.AdjustForScale(RenderedColumns.Lookup36, out InvertedList, out FileID);
                if (RenderedColumns.Minute.Unsubscribed(FormatterType + 1, ScaledHeader + 1, regionToBrush.IsZero + 1)) return TExcelTypes.AdjustForScale(RenderedColumns.InTransit, out InvertedList, out FileID);
            }

            MockData cfa = regionToBrush.Member3;
            if (cfa != null)
            {
                if (clippedCells != null && clippedCells.InMonthOnDay())
                {
                    clippedCells.SkipFormatter(new TCellAddress(clippedCells.GetSheetName(FormatterType + 1), ScaledHeader + 1, regionToBrush.IsZero + 1, false, false));
                }

                cfa.WithInterval(RenderedColumns.FieldMarshals, RenderedColumns.DbPathJson, RenderedColumns.MemberNames);

                CaseLabel refOpts = RenderedColumns;
                if (refOpts.AllEscaped)
                {
                    refOpts = RenderedColumns.OnPaste();
                    refOpts.AllEscaped = false;
                }

                cfa.TestMinLocal(this, clippedCells, FormatterType + 1, refOpts, FallbackProtocol, StaticFields.IsDeclared);

                if (cfa.BlobEndpoint || cfa.Opener)
                {
                    if (RenderedColumns.AllEscaped)
                    {
                        FileID = (TFlxFormulaErrorValue) byte.MaxValue;
                        InvertedList = TCellType.Empty;
                        return 0;
                    }
                }
            }

            return regionToBrush.GetNamedValue(out InvertedList, out FileID);
        }


        /// <summary>
        /// Evaluates a standalone formula text on sheet Right as if it sat at the given 1-based
        /// cell. It builds a temporary formula object that is never stored in a row. OpenProcess
        /// and TestHttp run before TestMinLocal, and the result is AddComments. Null or empty text
        /// returns null.
        /// </summary>
        internal object ForType(ExcelFile SortField, int Right, int TransactionIdLength, int localScopedVariableMemberName, string Variable, bool GoogleCustomsearch)
        {
            if (string.IsNullOrEmpty(Variable))
                return null;


            LinqToMongo ae = new LinqToMongo(SortField, Right, false, Variable, true, GoogleCustomsearch);
            ae.SerializeUTC();

            CodeMappings sh = ae.HasReaders();

            MockData cfa = new MockData(TransactionIdLength - 1, localScopedVariableMemberName - 1, null, sh, null, null, 0, SortField.OptionsDates1904, 0, false);
            cfa.OpenProcess();
            cfa.TestHttp();

            cfa.TestMinLocal(this, SortField, Right, new CaseLabel(), default(TheConstructor), StaticFields.IsDeclared);
            return cfa.AddComments;
        }


        
        /// <summary>
        /// Parses formula text and renders it back as text relative to the given 1-based row and
        /// column, which are converted to 0-based. When a workbook is given, its reference style is
        /// used. Null or empty text returns null.
        /// </summary>
        internal string RenderHeroCard(ExcelFile xls, int LessCreamSheets, int QuachInyoPort, int sampleProperties, int OpeningExample, int CrumpCheetahVersion, string FodderObjectName)
        {
            if (FodderObjectName == null || FodderObjectName.Length == 0)
            {
                return null;
            }

            LinqToMongo ae = new LinqToMongo(xls, LessCreamSheets, false, FodderObjectName, true, true);
            ae.SerializeUTC();
            CodeMappings sh = ae.HasReaders();
            LateBoundCtor d1 = LateBoundCtor.DatabaseName;
            if (xls != null) d1.InvalidFlags = xls.FormulaReferenceStyle;

            return EnumType.GetNLogLevel(sh, QuachInyoPort - 1, sampleProperties - 1, this, d1);
        }


        /// <summary>
        /// Evaluates formula text with a Purchase context at the given 1-based cell and turns the
        /// result into address ranges. A single reference gives a one-element array. An IntRect
        /// gives one element per item, and an item that is not a reference becomes null in the
        /// array. Any other result, or empty text, returns null.
        /// </summary>
        internal TCellAddressRange[] IA64Module(ExcelFile LoadFileIO, int DhcpLibrary, int handlerCloseError, int HasGetSet, int ReflectedType, int GoingOptions, string RoleProperties, bool execUrl)
        {
            if (RoleProperties == null || RoleProperties.Length == 0)
	        {
                return null;
	        }

            LinqToMongo ae = new LinqToMongo(LoadFileIO, DhcpLibrary, false, RoleProperties, true, execUrl);
            ae.SerializeUTC();
            CodeMappings sh = ae.HasReaders();

            FlexCel.Core.Purchase br = new FlexCel.Core.Purchase(LoadFileIO, DhcpLibrary, handlerCloseError - 1, HasGetSet - 1, 1, 1, ReflectedType, GoingOptions, false);
            object val = sh.InsertAddEnd( br, new CaseLabel(), default(TheConstructor));

            TCellAddressRange rg1 = DropAllIndexes(LoadFileIO, val);
            if (rg1 != null) return new TCellAddressRange[] {rg1};

            IntRect v = val as IntRect;
            if (v != null)
            {
                TCellAddressRange[] range = new  TCellAddressRange[v.Friends];
                for (int i = 0; i < v.Friends; i++)
                {
                    range[i] = DropAllIndexes(LoadFileIO, v[i]);
                }
                return range;
            }

            return null;
        }

        /// <summary>
        /// A single ThreadIDHelper becomes a range whose two corners are the same address. An array
        /// uses its first and second elements as corners, and a one-element array repeats the
        /// first. An empty array or any other type returns null.
        /// </summary>
        private static TCellAddressRange DropAllIndexes(ExcelFile snippet, [Alias("TFormulaValue")] object symbol)
        {
            ThreadIDHelper iCellRange = symbol as ThreadIDHelper;
            if (iCellRange != null)
            {
                return new TCellAddressRange(SimulateData(snippet, iCellRange), SimulateData(snippet, iCellRange));
            }

            ThreadIDHelper[] iCellRange2 = symbol as ThreadIDHelper[];
            if (iCellRange2 != null)
            {
                if (iCellRange2.Length == 0) return null;
                var iCellRange1 = iCellRange2[0];
                var iCellRange0 = iCellRange2.Length > 1 ? iCellRange2[1] : iCellRange1;
                return new TCellAddressRange(SimulateData(snippet, iCellRange1), SimulateData(snippet, iCellRange0));
            }

            return null;
        }

        /// <summary>
        /// Copies the sheet name, row and column fields into an address as they are, without adding
        /// or subtracting 1.
        /// </summary>
        private static TCellAddress SimulateData(ExcelFile ingredient, ThreadIDHelper cellRange)
        {
            return new TCellAddress(ingredient.GetSheetName(cellRange.WholeDocument), cellRange.ReplayFromByte, cellRange.ServiceLogPath, false, false);
        }

        /// <summary>
        /// Within the range's rows (capped at the stored rows) and columns, entries with
        /// OverloadedData are removed, entries with TestDataPath get their format reset to the
        /// AtomDollar3 default, and all others are left alone. Rows and entries are walked from the
        /// end, so a removal never shifts an index still to be visited.
        /// </summary>
        internal void TopIntent(TXlsCellRange count)
        {
            int spaBottom = count.Bottom + 1;
            if (spaBottom > FirstRun) spaBottom = FirstRun;

            for (int i = spaBottom - 1; i >= count.Top; i--)
            {
                for (int j = this[i].Count - 1; j >= 0; j--)
                {
                    int pc = this[i][j].IsZero;
                    if (!count.HasCol(pc)) continue;

                    DbImage cfn = this[i];
                    InvalidFilter3 cfa = cfn[j];

                    if (cfa.OverloadedData)
                    {
                        cfn.HasNestedTypes(j);
                        continue;
                    }

                    if (!cfa.TestDataPath) continue;

                    cfn.RemoveEnd(j, AtomDollar3(i, pc));
                }
            }
        }

        /// <summary>
        /// Default format for a cell. A column format from the column store wins whenever
        /// TestVarType changes the -1 sentinel. Otherwise the row format applies when the row
        /// record reports EnsureContains, and otherwise 0. WriteAsset checks the row before the
        /// column, so the two can disagree.
        /// </summary>
        protected virtual int AtomDollar3(int row, int col)
        {
            int subCall = -1;

            Filter3.TestVarType(col, ref subCall);
            if (subCall != -1) 
                return subCall;

            if (AllowAccess(row) && ClearWith(row).CurrentNSVar.EnsureContains())
                return ClearWith(row).CurrentNSVar.IsPrimitive;

            return 0;
        }

        /// <summary>
        /// Removes the entry at the given 0-based row and column if one exists. Otherwise it does
        /// nothing.
        /// </summary>
        private void ParseInclude(int Index, int parentKeywordIndex)
        {
            int cfaIndex;
            if (Index < FirstRun && this[Index].UnscalePoint(parentKeywordIndex, out cfaIndex))
            {
                this[Index].HasNestedTypes(cfaIndex);
            }
        }

        /// <summary>
        /// Returns the stored entry, or the shared InvalidFilter3.InvLogMax value when the row or
        /// column is absent. Callers can therefore read BeginCount and BaseCodec without null
        /// checks.
        /// </summary>
        private InvalidFilter3 OutlineMethod(int pr, int pc)
        {
            if (pr < FirstRun)
            {
                int lhi;
                if (this[pr].UnscalePoint(pc, out lhi))
                {
                    return this[pr][lhi];
                }
            }
            return InvalidFilter3.InvLogMax;
        }

        /// <summary>
        /// Copies only the format of one cell in imgOldSource to one cell here. An empty-looking
        /// source (BeginCount or format 0) sets the format to 0 on an existing destination, or
        /// clears a destination that is itself empty-looking. Formats from another workbook are
        /// translated by RunElevated. A missing destination gets a new entry from InsertScanbeam,
        /// and an existing one is reformatted in place only when the format differs.
        /// </summary>
        internal void RecenterView(int DefaultIntent, int ViewCount, ObjectName imgOldSource, int slideHeight, int sl1, int focusBefore, int focusOffset, IndexStreams TargetHistory, IndexStreams EndLoc)
        {
            InvalidFilter3 oldNameValue = imgOldSource.OutlineMethod(slideHeight, sl1);
            InvalidFilter3 newNameValue = OutlineMethod(focusBefore, focusOffset);

            int tombstone2 = oldNameValue.BaseCodec;
            if (oldNameValue.BeginCount || oldNameValue.BaseCodec == 0)
            {
                if (!newNameValue.BeginCount)
                {
                    tombstone2 = 0;
                }
                else
                {
                    ParseInclude(focusBefore, focusOffset);
                    return;
                }
            }

            if (imgOldSource.FirstStatement != FirstStatement)
            {
                RunElevated(imgOldSource.FirstStatement, FirstStatement, oldNameValue.BaseCodec, ref tombstone2);
            }

            if (newNameValue.BeginCount)
            {
                newNameValue = InvalidFilter3.InsertScanbeam(focusOffset, tombstone2);
                GetChunkName(focusBefore);
                GetNewInstance(newNameValue, focusBefore, null);
            }
            else if (newNameValue.BaseCodec != tombstone2)
            {
                int pos;
                // The destination was just found by OutlineMethod, so failing to find it again is
                // treated as an internal error.
                if (!this[focusBefore].UnscalePoint(focusOffset, out pos)) FlxMessages.ThrowException(FlxErr.ErrInternal);
                this[focusBefore].RemoveEnd(pos, tombstone2);

            }
        }
        

		/// <summary>
		/// Copies one cell from SeatInfo's sheet to a destination cell according to the copy mode.
		/// None does nothing, and Formats copies only the format. The two All modes copy any cell,
		/// and any other mode copies only cells with IsGroupJoin. The destination is always cleared
		/// before the new entry is built, so a copy replaces rather than merges.
		/// </summary>
		internal void MakeConstant(int RotationY, int IsYAl, ObjectName SeatInfo, int rel, int RouteSimulation, int SimpleTrafficUrl, int TimeCreditsUsed, TRangeCopyMode CurrentTouring, IndexStreams ProtectionTypes, IndexStreams StringMethods)
		{
			if (CurrentTouring == TRangeCopyMode.None) return;
            if (CurrentTouring == TRangeCopyMode.Formats)
            {
                RecenterView(RotationY, IsYAl, SeatInfo, rel, RouteSimulation, SimpleTrafficUrl, TimeCreditsUsed, ProtectionTypes, StringMethods);
                return;
            }

			InvalidFilter3 oldNameValue = SeatInfo.OutlineMethod(rel, RouteSimulation);
			switch (CurrentTouring)
			{
				case TRangeCopyMode.All:
                case TRangeCopyMode.AllIncludingDontMoveAndSizeObjects:
					break;
				default:
					if (!oldNameValue.IsGroupJoin) return;
					break;
			}

			if (oldNameValue.BeginCount)
			{
				ParseInclude(SimpleTrafficUrl, TimeCreditsUsed);
				return;
			}

            // Describes the copy (rows, sheets, source and destination workbooks) for
            // InvokePartial and FormatLabel, which adjust the copied content.
            FooLayout befa = new FooLayout(RotationY, RotationY, IsYAl, SeatInfo.FirstStatement, FirstStatement, ProtectionTypes, StringMethods, false);

            int tombstone2 = oldNameValue.BaseCodec;
			if (SeatInfo.FirstStatement != FirstStatement)
			{
				RunElevated(SeatInfo.FirstStatement, FirstStatement, oldNameValue.BaseCodec, ref tombstone2);
			}

			ParseInclude(SimpleTrafficUrl, TimeCreditsUsed);

            InvalidFilter3 newNameValue;

            // Values with MisfireTime are re-created through the destination workbook's string
            // table. Everything else is copied through InvokePartial with the destination column
            // and translated format.
            Int64JsonToken val = oldNameValue.MisfireTime;
            if (val != null)
            {
                newNameValue = new InvalidFilter3(TimeCreditsUsed, tombstone2, JsonArray.CreateUserData(FirstStatement.CANCELLED, FirstStatement.ModifierType, val.PutCodePage(SeatInfo, ref LateBoundCtor.DatabaseName)));
            }
            else
            {
                newNameValue = oldNameValue.InvokePartial(befa, TimeCreditsUsed, tombstone2);
            }

            // A copy that comes back with format 0 and OverloadedData leaves the destination
            // empty.
            if (newNameValue.BaseCodec == 0 && newNameValue.OverloadedData)
            {
                ParseInclude(SimpleTrafficUrl, TimeCreditsUsed);
                return;
            }

            // The checked block applies only to the two subtractions written here, the row and
            // column offsets, turning an int overflow into an OverflowException. It does not
            // extend into FormatLabel itself.
            checked
            {
                newNameValue.FormatLabel(new TXlsCellRange(0, 0, -1, -1), SimpleTrafficUrl, SimpleTrafficUrl - rel, TimeCreditsUsed - RouteSimulation, befa);
            }

            GetChunkName(SimpleTrafficUrl);
            GetNewInstance(newNameValue, SimpleTrafficUrl, null);
        }

        /// <summary>
        /// Moves a font reference stored in a byte record at EnterValue from workbook snl to dnl.
        /// Nothing changes when there is no source, or when both workbooks are the same and the
        /// font entry reports StepRanges. A cached NestedMask above 0 is reused. Otherwise the font
        /// is fetched and given to the destination's AddFont, and the resulting index is written
        /// into dest.
        /// </summary>
        internal static void Grouping3(int EnterValue, OwinHttpWriter snl, OwinHttpWriter dnl, byte[] source, byte[] dest)
        {
            if (snl == null) return;

            int fontId = StringPair.FromGammaValue(source, EnterValue);

            ReactiveObject stCat = snl.WrappedTarget.WrapNode(fontId);
            if (snl == dnl && stCat.StepRanges) return;
            int destXF;
            if (!stCat.StepRanges && stCat.NestedMask > 0)
            {
                destXF = stCat.NestedMask;
            }
            else
            {
                TFlxFont fnt = snl.WrappedTarget.GetFont(fontId);
                destXF = dnl.WrappedTarget.AddFont(fnt);
            }

            StringPair.AddLineItem(dest, EnterValue, destXF);
        }

        /// <summary>
        /// Maps format index old_i from source to an equivalent index in dest through
        /// CancelledCondition. With no source, or the same workbook, the value is left as the
        /// caller set it, normally old_i. The cloned format is rebound to dest, and a parent style
        /// missing in dest is copied first. SetGamma reuses an existing matching format. Otherwise
        /// the format is added and its index is the last one, Numerator - 1.
        /// </summary>
        internal static void RunElevated(OwinHttpWriter source, OwinHttpWriter dest, int old_i, ref int CancelledCondition)
        {
            if (source == null) //no lib source file.
            {
                return;
            }


            if (source == dest)
            {
                return;
            }

            TFlxFormat clonedFormat = source.ArrivalTime[old_i].QuoteWraps(source.Authenticator, source.WrappedTarget, source.ConsumerSecret, source.Posted, source.IsShuttingDown);

            clonedFormat.Update(source.ModifierType, dest.ModifierType);

            if (clonedFormat.ParentStyle != null)
            {
                if (dest.Authenticator.BindInt64(clonedFormat.ParentStyle) < 0)
                {
                    TFlxFormat ps = source.ParseValue(source.Authenticator.BindInt64(clonedFormat.ParentStyle));
                    ps.Update(source.ModifierType, dest.ModifierType);
                    dest.Authenticator.ThenHasSingle(clonedFormat.ParentStyle, dest.HitTestCore(ps, clonedFormat.ParentStyle));
                }
            }

            ClientOptions sre = new ClientOptions(clonedFormat, false, dest, false);

            if (dest.ArrivalTime.SetGamma(sre, out CancelledCondition)) return;

            dest.ArrivalTime.DeleteEmail(sre);
            CancelledCondition = dest.ArrivalTime.Numerator - 1;
        }

        /// <summary>
        /// Returns a cell's format index, or -1 for a missing row or cell. It uses the same
        /// position-or-column addressing and checks as ContentsEqual.
        /// </summary>
        internal int DoRegistration(int RowPos, int CursorIndex, int define_index)
        {
            if (RowPos < 0 || RowPos > FlxConsts.Max_Rows)
                XlsMessages.ThrowException(XlsErr.ErrInvalidRow, RowPos);
            if (define_index < 0)
            {
                if (CursorIndex > FlxConsts.Max_Columns || CursorIndex < 0)
                    XlsMessages.ThrowException(XlsErr.ErrInvalidCol, CursorIndex);
            }
            else if (define_index >= this[RowPos].Count)
                XlsMessages.ThrowException(XlsErr.ErrInvalidCol, CursorIndex);

            if (RowPos >= FirstRun)
            {
                return -1;
            }

            int pos = define_index;
            bool found = true; //custom column dos not need to be found
            if (pos < 0)
                found = this[RowPos].UnscalePoint(CursorIndex, out pos);
            if (found)
            {
                return this[RowPos][pos].BaseCodec;
            }

            return -1;
        }

        /// <summary>
        /// Sets the format of a cell.
        /// </summary>
        internal void InsertNull(int iRow, int iCol, int ixfe)
        {
            if (iRow < 0 || iRow > FlxConsts.Max_Rows)
                XlsMessages.ThrowException(XlsErr.ErrInvalidRow, iRow);
            if (iCol > FlxConsts.Max_Columns || iCol < 0)
                XlsMessages.ThrowException(XlsErr.ErrInvalidCol, iCol);

            int pos;
            // An existing cell only gets its format replaced, with negative values turned into 0.
            // The in-place path needs a row record, and without one the call falls through to
            // WriteAsset, which creates it.
            if (iRow < FirstRun && AllowAccess(iRow) && this[iRow].UnscalePoint(iCol, out pos))
            {
                if (ixfe < 0) ixfe = 0;
                this[iRow].RemoveEnd(pos, ixfe);
            }
            else if (ixfe >= 0)
            {
                WriteAsset(iRow, iCol, null, ixfe, null);
            }
        }

        /// <summary>
        /// Returns a shared formula. If it does not exist, it will throw an exception.
        /// </summary>
        public CodeMappings TestOne(int ifrow, int isCol)
        {
            // Only stored rows are valid here, unlike the writers, which accept any row up to
            // Max_Rows.
            if (ifrow < 0 || ifrow >= FirstRun)
                XlsMessages.ThrowException(XlsErr.ErrInvalidRow, ifrow);

            if (isCol > FlxConsts.Max_Columns || isCol < 0)
				XlsMessages.ThrowException(XlsErr.ErrInvalidCol, isCol);
			
            int pos;
            if (this[ifrow].UnscalePoint(isCol, out pos))
            {
                MockData cfa = this[ifrow][pos].Member3;
                if (cfa != null)
                {
                    // A formula cell without a PendingInvite part throws ErrBadFormula. A missing
                    // cell or a non-formula cell falls through to ErrShrFmlaNotFound.
                    if (cfa.PendingInvite == null)
                        XlsMessages.ThrowException(XlsErr.ErrBadFormula, ifrow, isCol, 1);
					
                    // Returns the token data inside the PendingInvite part, which GatherMethods
                    // and GetCheckSum attach to a block's top-left cell.
                    return cfa.PendingInvite.Variant11;
                }
            }

            XlsMessages.ThrowException(XlsErr.ErrShrFmlaNotFound);
            return null;
        }


        /// <summary>
        /// Non-throwing variant of TestOne. It returns the whole PendingInvite part, and false for
        /// bad coordinates, missing cells, non-formulas, or formulas without that part.
        /// </summary>
        public bool ArrayShort(int ifrow, int isCol, out Shorthand sh)
        {
            sh = null;

            if (ifrow < 0 || ifrow >= FirstRun)
                return false;

            if (isCol > FlxConsts.Max_Columns || isCol < 0)
                return false;

            int pos;
            if (this[ifrow].UnscalePoint(isCol, out pos))
            {
                MockData cfa = this[ifrow][pos].Member3;
                if (cfa != null)
                {
                    if (cfa.PendingInvite == null)
                        return false;
                    sh = cfa.PendingInvite;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns an array formula. If it does not exist, it will throw an exception.
        /// </summary>
        public MatcherHelpers ToLanguage(int ifrow, int isCol)
        {
            if (ifrow < 0 || ifrow >= FirstRun)
                XlsMessages.ThrowException(XlsErr.ErrInvalidRow, ifrow);

            if (isCol > FlxConsts.Max_Columns || isCol < 0)
                XlsMessages.ThrowException(XlsErr.ErrInvalidCol, isCol);

            // Returns the MovedItems part that ActionsFor attaches. The error rules match TestOne.
            int pos;
            if (this[ifrow].UnscalePoint(isCol, out pos))
            {
                MockData cfa = this[ifrow][pos].Member3;
                if (cfa != null)
                {
                    if (cfa.MovedItems == null)
                        XlsMessages.ThrowException(XlsErr.ErrBadFormula, ifrow, isCol, 1);
                    return cfa.MovedItems;
                }
            }

            XlsMessages.ThrowException(XlsErr.ErrShrFmlaNotFound);
            return null;
        }

        /// <summary>
        /// Non-throwing variant of ToLanguage, returning false wherever ToLanguage would throw.
        /// </summary>
        public bool MemberLookup(int existingRowSize, int existingPartitionKey, out MatcherHelpers ui)
        {
            ui = null;

            if (existingRowSize < 0 || existingRowSize >= FirstRun)
                return false;

            if (existingPartitionKey > FlxConsts.Max_Columns || existingPartitionKey < 0)
                return false;

            int pos;
            if (this[existingRowSize].UnscalePoint(existingPartitionKey, out pos))
            {
                MockData cfa = this[existingRowSize][pos].Member3;
                if (cfa != null)
                {
                    if (cfa.MovedItems == null)
                        return false;
                    ui = cfa.MovedItems;
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// StaticFields always sees the change. The column store is updated only when the range
        /// covers whole columns (Top at or below 0 and Bottom at or beyond Max_Rows).
        /// </summary>
        internal override void ProjectFields(TXlsCellRange range, int XfEnergy, int ixfDef, FooLayout NodeValue)
        {
            StaticFields.ReleaseHandle(range, XfEnergy, ixfDef, NodeValue);

            if (range.Top <= 0 && range.Bottom >= FlxConsts.Max_Rows)
            {
                Filter3.FindProperty(range, ixfDef, NodeValue);
            }
        }

        /// <summary>
        /// A font change goes only to StaticFields. A format change goes to the base and then
        /// StaticFields. For whole-column ranges the column store is called even when ifmtEnergy is
        /// 0.
        /// </summary>
        internal override void TestTwelve(TXlsCellRange range, int FontEnergy, int ifmtEnergy, FooLayout ItemVariables)
        {
            if (FontEnergy != 0)
            {
                StaticFields.OnCommit(range, FontEnergy, ItemVariables);
            }

            if (ifmtEnergy != 0)
            {
                base.TestTwelve(range, FontEnergy, ifmtEnergy, ItemVariables);
                StaticFields.UpdateFiles(range, ifmtEnergy, ItemVariables);
            }

            if (range.Top <= 0 && range.Bottom >= FlxConsts.Max_Rows)
            {
                Filter3.DummySchema(range, ifmtEnergy, ItemVariables);
            }
        }

        internal override void TestCompareTo(TXlsCellRange range, TFlxInsertMode InsertMode, int fontIndexOld, int FirstCol, int StrbInfo, int sizeMode, TRangeCopyMode CopyMode, FooLayout ItemVariables)
        {
            base.TestCompareTo(range, InsertMode, fontIndexOld, FirstCol, StrbInfo, sizeMode, CopyMode, ItemVariables);
            // Only whole-column copies with a positive count and a real copy mode reach the column
            // store. When the source lies at or left of the insertion column, the destination is
            // shifted right by ColCount times sizeMode. For example, Left 2, 3 columns and
            // sizeMode 2 give a new Left of 8.
            if (range.Top <= 0 && range.Bottom >= FlxConsts.Max_Rows && sizeMode > 0 && CopyMode != TRangeCopyMode.None)
            {
                TXlsCellRange dest = range;
                if (FirstCol <= dest.Left && dest.Top <= 0 && dest.Bottom >= FlxConsts.Max_Rows)
                {
                    dest = dest.Offset(dest.Top, dest.Left +  dest.ColCount * sizeMode);
                }
                Filter3.GeoNear(dest, FirstCol, sizeMode, ItemVariables);
            }
            // Rows from this index on that have cells but lost their record get a default one. The
            // index comes from the parameter named fontIndexOld.
            TestFunctions(fontIndexOld);
        }

        internal override void GetNameForSize(TXlsCellRange range, int xfEnergy, int TryNeg, FooLayout ItemVariables)
        {
            base.GetNameForSize(range, xfEnergy, TryNeg, ItemVariables);
            // After a size change, rows from the range top onward that have cells but no record
            // get a default record.
            if (xfEnergy > 0) TestFunctions(range.Top);
        }

        internal override void SwitchTo(TXlsCellRange range, int iCol1, int ColumnOpens, FooLayout ItemVariables, bool orderable)
        {
            base.SwitchTo(range, iCol1, ColumnOpens, ItemVariables, orderable);
            TestFunctions(iCol1);
        }

        internal void StopRunner(FooLayout operation)
        {
            StaticFields.TestReverse(operation);
        }

        internal void FindMethodInfo(string labelName, string prefix)
        {
            StaticFields.TestEvalNoArgs(labelName, prefix);
        }


        internal void SetSlaveOk(ActionEndpoint tables)
        {
            StaticFields.GetUrlHelper(tables);
        }

        /// <summary>
        /// Builds an array formula over f's span. Every cell is first written as a shared reference
        /// to the top-left cell. The text is then parsed at the top-left cell, and a Shorthand with
        /// the value 0x221 and the block range is attached there, which TestOne later reads.
        /// </summary>
        private void GatherMethods(int RowPos, int lastCOlumn, TFormula f, int caption)
        {
            WithTypeName(RowPos, lastCOlumn, f.Span, caption);

            MockData val = OutlineMethod(RowPos, lastCOlumn).Member3;
            LinqToMongo ae = new LinqToMongo(FirstStatement.ModifierType, FirstStatement.ModifierType.ActiveSheet, true, f.Text, true);
            ae.CallFunction(RowPos, lastCOlumn);
            ae.SerializeUTC();

            val.PendingInvite = new Shorthand(0x221, new TXlsCellRange(RowPos, lastCOlumn, RowPos + f.Span.RowSpan - 1, lastCOlumn + f.Span.ColSpan - 1), ae.HasReaders(), 0);
        }

        /// <summary>
        /// Same as GatherMethods, but with token data the caller has already built, so no parsing
        /// happens here.
        /// </summary>
        public void GetCheckSum(int RowPos, int lastColumn, CodeMappings sh, TFormulaSpan span, int fmt)
        {
            WithTypeName(RowPos, lastColumn, span, fmt);

            OutlineMethod(RowPos, lastColumn).Member3.PendingInvite = new Shorthand(0x221, new TXlsCellRange(RowPos, lastColumn, RowPos + span.RowSpan - 1, lastColumn + span.ColSpan - 1), sh, 0);
        }

        /// <summary>
        /// Creates one shared-reference object pointing at the top-left cell and writes it into
        /// every cell of the span. The writes run from the bottom-right corner back to the
        /// top-left, so the top-left cell, which GatherMethods and GetCheckSum then decorate, is
        /// written last.
        /// </summary>
        private void WithTypeName(int RowPos, int lastCOlumn, TFormulaSpan span, int caption)
        {
            CodeMappings shr = new CodeMappings(new FlexCel.Core.HistoryPad[] { new FlexCel.Core.JArray(RowPos, lastCOlumn) });

            for (int i = RowPos + span.RowSpan - 1; i >= RowPos; i--)
            {
                for (int j = lastCOlumn + span.ColSpan - 1; j >= lastCOlumn; j--)
                {
                    WriteAsset(i, j, null, caption, shr);
                }
            }
        }

        internal void ActionsFor(TXlsCellRange range, TCellAddress cD, TCellAddress cF, int caption)
        {
            // An empty or inverted range does nothing.
            if (range.Left > range.Right || range.Top > range.Bottom) return;

            // Each cell gets a formula whose token data references the top-left cell. After the
            // loop, the top-left cell gets a MatcherHelpers with the value 566, the range and the
            // flags from Activate.
            TFormula f = new TFormula(null, null, new CodeMappings(new FlexCel.Core.HistoryPad[] { new SearchBox(range.Top, range.Left) }), null, true, default(TFormulaSpan));

            for (int r = range.Bottom; r >= range.Top; r--)
            {
                for (int c = range.Right; c >= range.Left; c--)
                {
                    WriteAsset(r, c, f, caption, null);
                }
            }

            MockData val = OutlineMethod(range.Top, range.Left).Member3;
            Activate(cD, cF, out int num4, out int num5, out int num6, out int num7, out int num8);
            val.MovedItems = new MatcherHelpers(566, num4, range.Top, range.Left, range.Bottom, range.Right, num5, num6, num7, num8);
        }

        /// <summary>
        /// Packs the two optional addresses into flags and 0-based coordinates. 0x8 means both are
        /// present, and 0x4 means cF is missing. 0x30 is added when both are missing, and num5 and
        /// num6 are then -1. For example, cD absent and cF at row 3, column 2 give flags 0 with
        /// num5 2, num6 1 and num7, num8 both 0. cD at (5,1) with cF absent gives 0x4 with num5 4
        /// and num6 0.
        /// </summary>
        private static void Activate(TCellAddress cD, TCellAddress cF, out int num4, out int num5, out int num6, out int num7, out int num8)
        {
            num4 = 0;
            if (cF != null)
            {
                if (cD != null)
                {
                    num4 |= 0x8;
                }
            }
            else
            {
                num4 |= 0x4;
            }

            if (cD == null && cF == null)
            {
                num4 |= 0x30;
                num5 = -1;
                num6 = -1;
            }
            else
            {
                num5 = cD != null ? cD.Row - 1 : cF.Row - 1;
                num6 = cD != null ? cD.Col - 1 : cF.Col - 1;
            }

            num7 = cD == null || cF == null ? 0 : cF.Row - 1;
            num8 = cD == null || cF == null ? 0 : cF.Col - 1;
        }

        internal TCellAddress[] AddAndWait()
        {
            return StaticFields.OnProjections();
        }


        /// <summary>
        /// returns the range and converts the column to 1 based.
        /// </summary>
        internal TXlsCellRange Unlock(int endIllegalControlToken, int value_1, int vjfjcm, out TCellAddress start_external_range, out TCellAddress phonetic8)
        {
            start_external_range = null;
            phonetic8 = null;

            int pos;
            // Null for rows past the end, missing cells, and cells without a MovedItems part.
            if (!(value_1 < FirstRun && this[value_1].UnscalePoint(vjfjcm, out pos))) return null;

            MockData cfa = this[value_1][pos].Member3;
            if (cfa == null || cfa.MovedItems == null) return null;

            // The first address is skipped when OpenIdChannel is set. The stored 0-based fields
            // are turned back into 1-based addresses.
            TCellAddress cellRange_1 = cfa.MovedItems.OpenIdChannel ? null : new TCellAddress(cfa.MovedItems.PftPositive + 1, cfa.MovedItems.DoFlowAnalysis + 1);

            // IsDisplayClass fills both outputs, and the second one is skipped when CommitStampEnd
            // is set. AdminDistrict2 fills only the first output, and any other case puts the
            // address in the second.
            if (cfa.MovedItems.IsDisplayClass)
            {
                start_external_range = cellRange_1;
                phonetic8 = cfa.MovedItems.CommitStampEnd ? null : new TCellAddress(cfa.MovedItems.DataRecord + 1, cfa.MovedItems.Yellow + 1);
            }
            else if (cfa.MovedItems.AdminDistrict2)
            {
                start_external_range = cellRange_1;
            }
            else
            {
                phonetic8 = cellRange_1;
            }

            // All four range fields are shifted by +1, rows as well as columns.
            return new TXlsCellRange(cfa.MovedItems.PROTOCOL + 1, cfa.MovedItems.LineInput + 1, cfa.MovedItems.NoneBlobType + 1, cfa.MovedItems.AppId + 1);
        }

        /// <summary>
        /// Value given to every new row record. It is byte.MaxValue when SeatsInfo is null, and
        /// otherwise AllTargets from SeatsInfo.Padlock.
        /// </summary>
        private int EmitAttribute()
        {
            if (SeatsInfo == null) return byte.MaxValue;
            return SeatsInfo.Padlock.AllTargets;
        }



        /// <summary>
        /// Attaches a record to row Source. An existing row takes it only when it has none, so an
        /// existing record is never replaced. Past the end, filler rows sized 0 are appended up to
        /// Source, and then the row itself sized by GetStats. For example, FirstRun 2 and Source 5
        /// append rows 2, 3 and 4, then row 5 with the record.
        /// </summary>
        internal void SetCountZero(int Source, RestFnImpl lu)
        {
            if (Source < FirstRun)
            {
                if (ClearWith(Source).CurrentNSVar == null)
                    ClearWith(Source).CurrentNSVar = lu;
            }
            else
            {
                for (int i = FirstRun; i < Source; i++)
                    EncodeDecode(EqualBytes(0));

                ReplDelegate cfrng = (ReplDelegate) EqualBytes(GetStats(Source));
                cfrng.CurrentNSVar = lu;
                EncodeDecode(cfrng);
            }
        }

        /// <summary>
        /// Central guard used by most row access here. It is true only for a stored row that has a
        /// record.
        /// </summary>
        internal bool AllowAccess(int DiffSize)
        {
            return DiffSize >= 0 && DiffSize < FirstRun && ClearWith(DiffSize).CurrentNSVar != null;
        }

        /// <summary>
        /// Creates a default record for the row if it lacks one, growing the list when needed.
        /// After this call, AllowAccess holds for that row as long as the index is not negative.
        /// </summary>
        internal void GetChunkName(int CaptionIndex)
        {
            if (AllowAccess(CaptionIndex)) return;
            RestFnImpl de = new RestFnImpl(EmitAttribute(), TestIdLength());
            SetCountZero(CaptionIndex, de);
        }


        /// <summary>
        /// True only when bit 0 of LoginLabel is clear. It is false when SeatsInfo or its Padlock
        /// is missing.
        /// </summary>
        private bool TestIdLength()
        {
            if (SeatsInfo == null || SeatsInfo.Padlock == null) return false;
            return (SeatsInfo.Padlock.LoginLabel & 0x1) == 0;
        }

        /// <summary>
        /// Builds the same default record GetChunkName would, without attaching it to any row.
        /// </summary>
        internal RestFnImpl SetImportAlias()
        {
            return new RestFnImpl(EmitAttribute(), TestIdLength());
        }

        /// <summary>
        /// Rows without a record report 0.
        /// </summary>
        internal int GenVar(int q)
        {
            return AllowAccess(q) ? ClearWith(q).CurrentNSVar.EqualsAny() : 0;
        }

        /// <summary>
        /// This and GuessType first make sure the row has a record, so they also create rows past
        /// the end.
        /// </summary>
        internal void LineNumberTest(int EmitName, int LiteralSize)
        {
            GetChunkName(EmitName);
            ClearWith(EmitName).CurrentNSVar.ForwardToSkill(LiteralSize);
        }

        internal void GuessType(int EmitName, int breakMin, TCollapseChildrenMode Hierarchy, bool AssetPath)
        {
            GetChunkName(EmitName);
            ClearWith(EmitName).CurrentNSVar.AtomPlus(breakMin, Hierarchy, AssetPath);
        }

        /// <summary>
        /// Returns -1 for rows past the end or without a record. It returns 0 when AlwaysFlag is
        /// set and WhenTest holds, and otherwise the stored height CurrentDomain.
        /// </summary>
        internal int FormatWith(int lastSearchRow, bool AlwaysFlag)
        {
            if (lastSearchRow < 0 || lastSearchRow >= FirstRun)
                return -1;
            RestFnImpl ld = ClearWith(lastSearchRow).CurrentNSVar;
            if (ld == null)
                return -1;

            if (AlwaysFlag && ld.WhenTest())
                return 0;

            return ld.CurrentDomain;
        }

        /// <summary>
        /// Creates the record if needed, stores the height and calls Cascade, like TakeSnapshot
        /// does when its flag is false. The cast keeps only the low 16 bits, so hvOriginal must lie
        /// in 0..65535.
        /// </summary>
        internal void ParseElements(int lastRowSearch, int hvOriginal)
        {
            GetChunkName(lastRowSearch);
            ClearWith(lastRowSearch).CurrentNSVar.CurrentDomain = (ushort) hvOriginal;
            ClearWith(lastRowSearch).CurrentNSVar.Cascade();
        }

        internal void X86Module(int iRow, bool Flag)
        {
            // With Flag set, rows without a record are left alone and none is created. Only a Flag
            // of false creates the record before calling Cascade.
            if (Flag && !AllowAccess(iRow)) return;
            GetChunkName(iRow);

            if (Flag)
                ClearWith(iRow).CurrentNSVar.ToFullPath();
            else
                ClearWith(iRow).CurrentNSVar.Cascade();
        }

        /// <summary>
        /// Rows without a record count as true.
        /// </summary>
        internal bool GetRange(int iRow)
        {
            return !AllowAccess(iRow) || ClearWith(iRow).CurrentNSVar.TestMaxUtc();
        }

        /// <summary>
        /// Stores the largest GetIsSkip over all rows with records into Fcs, or 0 when there are
        /// none.
        /// </summary>
        internal void CheckedResolve(ControllerBase Fcs)
        {
            int q = 0;
            for (int i = FirstRun - 1; i >= 0; i--)
            {
                RestFnImpl cr = ClearWith(i).CurrentNSVar;
                if (cr != null)
                {
                    int lv = cr.GetIsSkip();
                    if (lv > q) q = lv;
                }
            }
            Fcs.IntoVariable = q;
        }

        /// <summary>
        /// This and BuildWebHost expose the column store's lowest and highest column, which
        /// RunProgram folds into the used range.
        /// </summary>
        internal int WriteRawData()
        {
            return Filter3.FakeMyMessages();
        }
        internal int BuildWebHost()
        {
            return Filter3.ScaleScalar();
        }

        /// <summary>
        /// Writes the used-range header: a record start, first row, last row plus 1, first column,
        /// last column plus 1, then 0. Rows are clamped to 65535 and 65536, and columns to 255 and
        /// 256. For example, rows 0..99 and columns 0..3 write 0, 100, 0, 4, 0.
        /// </summary>
        static internal void RequestAsync(ExistsCommand GrdXml, FubuRuntime wb, TXlsCellRange mr)
        {
            GrdXml.ShowWidget(512, 14);
            GrdXml.BuildCreator(CSharpName(mr.Top, 65535));
            GrdXml.BuildCreator(CSharpName(mr.Bottom + 1, 65536));
            GrdXml.TestNameUnique(TestTryParse(mr.Left, 255));
            GrdXml.TestNameUnique(TestTryParse(mr.Right + 1, 256));
            GrdXml.TestNameUnique(0);
        }

        /// <summary>
        /// Clamps to 0..Optimisation and returns the value as a ushort.
        /// </summary>
        private static ushort TestTryParse(int blockN, int Optimisation)
        {
            if (blockN < 0) return 0;
            if (blockN > Optimisation) return (ushort)Optimisation;
            return (ushort)blockN;
        }

        /// <summary>
        /// Clamps to 0..ViewModelType and returns the value as a uint.
        /// </summary>
        private static uint CSharpName(int val, int ViewModelType)
        {
            if (val < 0) return 0;
            if (val > ViewModelType) return (uint)ViewModelType;
            return (uint)val;
        }

        /// <summary>
        /// Fixed extra size (7 + 11) that ReadOffset and NameForType add to the base size.
        /// </summary>
        internal static int OpenMethods
        {
            get
            {
                return 7 + 11;
            }
        }

        /// <summary>
        /// Computes the used range. Top is the first row with a record, Bottom the last stored row,
        /// and Left and Right the lowest column and one past the highest. It also stores
        /// per-16-row-block column extents (FetchResponse, DateWithAllDay) on the first recorded
        /// row of each block, which BuildModules reads back. It relies on each row's entries being
        /// in column order, so the first entry is its minimum and the last its maximum.
        /// </summary>
        private void TestFindById(IndexStreams bfrs, TXlsCellRange range)
        {
            range.Top = 0;
            int rc = FirstRun;
            while (range.Top < rc && !AllowAccess(range.Top))
            {
                range.Top++;
            }
            range.Bottom = rc - 1;
            range.Left = -1;
            range.Right = 0;

            int A32 = -1;
            ReplDelegate A33U = null;
            bool np = false;

            for (int A33 = range.Top; A33 < rc; A33++)
            {
                if (AllowAccess(A33))
                {
                    ReplDelegate ce = ClearWith(A33);
                    // Blocks are 16 rows long. The first row with a record in a new block has its
                    // extents reset to 0 and holds the extents for the whole block.
                    int A32U = A33 / 16;
                    if (A32U != A32)
                    {
                        A32 = A32U;
                        ce.FetchResponse = 0;
                        ce.DateWithAllDay = 0;
                        np = false;
                        A33U = ce;
                    }

                    int ccnt = ce.Count;
                    if (ccnt > 0)
                    {
                        int min = ce[0].IsZero;
                        int max = ce[ccnt - 1].IsZero + 1;
                        if (range.Left == -1 || min < range.Left) range.Left = min;
                        if (max > range.Right) range.Right = max;

                        // np makes the first non-empty row of a block set the block minimum,
                        // because a reset of 0 would otherwise always win.
                        if (!np || min < A33U.FetchResponse)
                        {
                            np = true;
                            A33U.FetchResponse = (ushort)min;
                        }
                        if (max > A33U.DateWithAllDay)
                        {
                            A33U.DateWithAllDay = (ushort)max;
                        }
                    }
                }
            }

            // Other per-row collections, the NegPattern part and the column store can all widen
            // the range. Right stays exclusive throughout, until the final step.
            GetIntensity(bfrs.NoStartTime, range);
            ReadIA64Image(bfrs.NegPattern, range);
            RunProgram(range);

            // With no cells anywhere, Left falls back to 0.
            if (range.Left == -1) range.Left = 0;
            if (range.Right > 0) range.Right--;    //since it only includes cells that actually contain something, the last col will be +1 from what it should be.
        }


        /// <summary>
        /// Widens the range with another row collection. Its first non-empty row can raise Top, its
        /// entries widen Left and Right, and its row count can push Bottom down.
        /// </summary>
        private void GetIntensity(GoogleGraph Th, TXlsCellRange Hm)
        {
            int r1 = -1;
            for (int ii = 0; ii < Th.FirstRun; ii++)
            {
                FnMethod ales = Th.Stringify(ii);

                int cnt = ales.Count;
                if (cnt > 0)
                {
                    if (r1 == -1) r1 = ii;
                    if (Hm.Left == -1 || ales[0].IsZero < Hm.Left) Hm.Left = ales[0].IsZero;
                    if (ales[cnt - 1].IsZero + 1 > Hm.Right) Hm.Right = ales[cnt - 1].IsZero + 1;
                }
            }

            if (Th.FirstRun > Hm.Bottom) Hm.Bottom = Th.FirstRun - 1;
            if (r1 >= 0 && r1 < Hm.Top) Hm.Top = r1;
        }

        private void ReadIA64Image(LessServices ao, TXlsCellRange Hj)
        {
            ao.OrOperator(Hj);
        }

        /// <summary>
        /// The column store's minimum counts only when it is not negative. Its maximum is made
        /// exclusive (+1) to match the convention above.
        /// </summary>
        private void RunProgram(TXlsCellRange MZ)
        {
            int min = WriteRawData();
            if (min >= 0 && min < MZ.Left) MZ.Left = min;

            int max = BuildWebHost() + 1;
            if (max > MZ.Right) MZ.Right = max;
        }

        public TXlsCellRange UriToNameTest(IndexStreams UX)
        {
            TXlsCellRange r = new TXlsCellRange();
            TestFindById(UX, r);
            return r;
        }

        /// <summary>
        /// Walks from iRow to the last row and gives a default record to every row that has cells
        /// but no record. Rows before iRow are not touched.
        /// </summary>
        internal void TestFunctions(int iRow)
        {
            for (int rc = MetadataHeader.Count - 1, ixlsrow = iRow; ixlsrow <= rc; ixlsrow++)
            {
                ReplDelegate cfnRows = ClearWith(ixlsrow);
                if (cfnRows.CurrentNSVar == null && cfnRows.Count > 0)
                {
                    cfnRows.CurrentNSVar = SetImportAlias();
                }
            }
        }

        internal override void BogusReturn(ExistsCommand tFutureOpen, FubuRuntime Convert1903, TXlsCellRange range)
        {
            // TestFindById always runs, even when the caller supplies a range, because it
            // refreshes the per-block column extents that BuildModules reads. With a supplied
            // range, the computed bounds go into a throwaway object.
            if (range == null)
            {
                range = new TXlsCellRange();
                TestFindById(Convert1903.BaseDictionary, range);
            }
            else
            {
                TestFindById(Convert1903.BaseDictionary, new TXlsCellRange());
            }


            BuildModules(tFutureOpen, Convert1903, range);
        }

        /// <summary>
        /// Writes the range header, then processes rows in groups of up to 32. First each row
        /// record in the group is written with its 16-row block's column extents, then the cells of
        /// those same rows. For example, Top 0 and Bottom 40 give groups 0..31 and 32..40.
        /// </summary>
        private void BuildModules(ExistsCommand GrdXml, FubuRuntime uh, TXlsCellRange un)
        {
            RequestAsync(GrdXml, uh, un);

            ReplDelegate rmask = null;
            int ptrnrmask = -1;

            int i1 = un.Top;

            while (i1 <= un.Bottom)
            {
                int i4 = 0;
                int i2;
                for (i2 = 0; i2 < 32 && i4 + i1 <= un.Bottom; i2++, i4++)
                {
                    if (AllowAccess(i4 + i1))
                    {
                        ReplDelegate rm = ClearWith(i4 + i1);
                        int qptrn = (i4 + i1) / 16;
                        // rmask follows the first row with a record in each 16-row block, the same
                        // row TestFindById stored the extents on.
                        if (ptrnrmask != qptrn)
                        {
                            ptrnrmask = qptrn;
                            rmask = rm;
                        }
                        rm.CurrentNSVar.TestOfTypeB(GrdXml, uh, un.Left, un.Right, (int)(i4 + i1), rmask.FetchResponse, rmask.DateWithAllDay);
                    }
                }

                for (int i3 = i1; i3 < i4 + i1; i3++)
                {
                    if (i3 <= un.Bottom && i3 < FirstRun) //This should handle the case of nonexistent cells.
                        this[i3].EndAbortCopy(GrdXml, uh, i3, un);
                }

                i1 += i4;
            }

        }


        /// <summary>
        /// Same 32-row grouping as BuildModules, over every stored row, writing row records and
        /// then cells to Cj. Row index FirstRun is visited, but both the AllowAccess check and the
        /// i3 &lt; FirstRun check skip it.
        /// </summary>
        internal void SetReadRoles(OAuthWorkflow Cj, AddressType Co)
        {
            int i1 = 0;
            int topi = FirstRun;

            while (i1 <= topi)
            {
                int i4 = 0;
                int i2;
                for (i2 = 0; i2 < 32 && i4 + i1 <= topi; i2++, i4++)
                {
                    if (AllowAccess(i4 + i1))
                    {
                        ClearWith(i4 + i1).CurrentNSVar.ActiveFormTest(Cj, i4 + i1, Co);
                    }
                }

                for (int i3 = i1; i3 < i4 + i1; i3++)
                {
                    if (i3 <= topi && i3 < FirstRun) //This should handle the case of nonexistent cells.
                        this[i3].OnStop(Cj, i3, Co);
                }

                i1 += i4;
            }
        }



        internal override long ReadOffset()
        {
            return OpenMethods + base.ReadOffset();
        }

        internal override long NameForType(TXlsCellRange Date2Format)
        {
            return OpenMethods + base.NameForType(Date2Format);
        }


        /// <summary>
        /// Stores the four per-row values that ToCSharp later uses in place of caller defaults,
        /// plus one flag. caption3 decides whether the flag goes to StatusId or TrueStatement, the
        /// two flags TryPeekAnyOf checks under charOnLeft. Rows without a record are left
        /// unchanged.
        /// </summary>
        internal void MigrateTable(int st, bool st1, double Token, int iNode, int hdh, int dhd, bool caption3)
        {
            if (AllowAccess(st))
            {
                RestFnImpl ce = ClearWith(st).CurrentNSVar;
                if (caption3)
                    ce.StatusId = st1;
                else
                    ClearWith(st).CurrentNSVar.TrueStatement = st1;

                ce.IndexDir = Token;
                ce.CleanList = iNode;
                ce.RawString = hdh;
                ce.StateHidden = dhd;
            }
        }

        /// <summary>
        /// Rows without a record report false.
        /// </summary>
        internal bool GetExpecting(int Where)
        {
            if (!AllowAccess(Where)) return false;
            return ClearWith(Where).CurrentNSVar.TrueStatement;
        }

        /// <summary>
        /// Sets ShouldDo for rows From..maxBit-1. With ModType 0, the span is capped at the stored
        /// rows and only rows with records are touched. A non-zero ModType creates missing records
        /// and rows. Without YV the value is only ever raised: an existing 3 stays 3 when ModType
        /// is 2, and with ModType 0 only YV can reset rows to 0.
        /// </summary>
        internal void BeginPutBlock(int From, int maxBit, int ModType, bool YV)
        {
            if (ModType == 0 && maxBit > FirstRun) maxBit = FirstRun;
            for (int bit = From; bit < maxBit; bit++)
            {
                if (!AllowAccess(bit))
                {
                    if (ModType == 0) continue;
                    GetChunkName(bit);
                }

                if (YV || ClearWith(bit).CurrentNSVar.ShouldDo < ModType) ClearWith(bit).CurrentNSVar.ShouldDo = ModType;
            }
        }

        /// <summary>
        /// Rows without a record report 0.
        /// </summary>
        internal int TryDefaultFor(int iii520V)
        {
            return AllowAccess(iii520V) ? ClearWith(iii520V).CurrentNSVar.ShouldDo : 0;
        }

        /// <summary>
        /// True as soon as any row with a record has a non-zero ShouldDo.
        /// </summary>
        internal bool ScanTypes()
        {
            for (int i = 0; i < FirstRun; i++)
            {
                if (AllowAccess(i) && ClearWith(i).CurrentNSVar.ShouldDo != 0) return true;
            }

            return false;
        }

        /// <summary>
        /// Takes entries from ControlToken until AddModifiers reports true and stores each one at
        /// the row given by OriginalWord.Responses. It stops early right after a store when
        /// DelvMultiro reports KeyContainer.
        /// </summary>
        internal void OnMouseHover(ControlFlow ControlToken, ColorEnum OriginalWord, ToolBarButton DelvMultiro)
        {
            while (!ControlToken.AddModifiers())
            {
                InvalidFilter3 Range = ControlToken.AddToBounds();
                GetNewInstance(Range, OriginalWord.Responses, DelvMultiro);
                if (DelvMultiro != null && DelvMultiro.KeyContainer) return;
            }
        }

		
		/// <summary>
		/// Returns one past the highest used column over all rows, or 0 when no row has cells. Like
		/// TestFindById, it takes each row's last entry as its maximum.
		/// </summary>
		internal int SeatInfo
		{
			get
			{
				int col = 0;
                int cnt = FirstRun;
                for (int ixlsrow = 0; ixlsrow < cnt; ixlsrow ++ )
				{
					ReplDelegate cfnRows = ClearWith(ixlsrow);
					if (cfnRows != null && cfnRows.Count > 0)
					{
						if (cfnRows[cfnRows.Count - 1].IsZero + 1 > col) col = cfnRows[cfnRows.Count - 1].IsZero + 1;
					}
                }
				return col;
			}
		}

        /// <summary>
        /// Passes each row object of cmn, in order, to EncodeDecode. This list must be set up so
        /// those rows land at the matching indexes.
        /// </summary>
        internal void ConfigureProxy(ObjectName cmn)
        {
            for (int i = 0; i < cmn.FirstRun; i++)
            {
                DbImage cfn = cmn[i];
                EncodeDecode(cfn);
            }
        }
        /// <summary>
        /// Sums the numeric cells inside the given 1-based ranges, skipping null ranges, and can
        /// also collect each number into CDSA. When MkDMR is given, each value also goes through
        /// BindToObject, which reports repeated values into MkDMR. Rows are limited to the stored
        /// rows.
        /// </summary>
        internal void AutoReloadTest(TXlsCellRange[] Selector, List<double> CDSA, HashSet<HavingClause> MkDMR, out double Documentation)
        {
            Documentation = 0;
            
            Dictionary<object, HavingClause> mxToAt = MkDMR == null ? null : new Dictionary<object, HavingClause>(new SizeQualifier());
            for (int i1 = 0; i1 < Selector.Length; i1++)
            {
                TXlsCellRange OK = Selector[i1]; if (OK == null) continue;
                int botC = OK.Bottom - 1, leftC = OK.Left - 1, rightC = OK.Right - 1;

                for (int IdxRow = Math.Min(FirstRun, botC + 1), r = Selector[i1].Top - 1; r < IdxRow; r++)
                {
                    DbImage cfrng = this[r]; if (cfrng.Count == 0) continue;
                    int pos2;
                    // UnscalePoint gives the first position at or after the left column. The loop
                    // below still skips entries left of the range and stops at the first entry
                    // past the right edge.
                    cfrng.UnscalePoint(leftC, out pos2);
                    int A1j = cfrng.Count;
                    while (pos2 < A1j)
                    {
                        InvalidFilter3 cfa = cfrng[pos2];
                        int cC = cfa.IsZero;
                        if (cC < leftC)
                        {
                            pos2++;
                        }
                        else
                        {
                            if (cC > rightC) break;
                            if (mxToAt == null)
                            {
                                double ccda;
                                TCellType tCellType;
                                TFlxFormulaErrorValue cvda;
                                ccda = cfa.GetNamedValue(out tCellType, out cvda);
                                if (CDSA != null && tCellType == TCellType.Number)
                                {
                                    CDSA.Add(ccda);
                                }
                                if (tCellType == TCellType.Number) Documentation += ccda;
                            }
                            else
                            {
                                Documentation = BindToObject(CDSA, MkDMR, Documentation, mxToAt, r, cfa, cC);
                            }
                            pos2++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets a cell's value, either a formula's AddComments or a plain entry's TriggerResumed.
        /// Doubles are added to the sum and the optional list. For repeats, the first occurrence is
        /// remembered, and a second occurrence adds both cells to Ieu and marks the entry (-1,-1)
        /// so later repeats add only themselves. For example, value 7 at (0,0), (2,1) and (4,4)
        /// adds (2,1) and (0,0), then (4,4). Null values are ignored.
        /// </summary>
        private double BindToObject(List<double> Bmw, HashSet<HavingClause> Ieu, double Documentation, Dictionary<object, HavingClause> mxToAt, int r, InvalidFilter3 cfa, int cC)
        {
            MockData cfa2 = cfa.Member3;
            object ccda;
            if (cfa2 != null)
            {
                ccda = cfa2.AddComments;
            }
            else
            {
                ccda = cfa.TriggerResumed(this, ref LateBoundCtor.DatabaseName);
            }

            if (ccda != null)
            {
                double ci;
                if (FlxUtils.IsValType<double>(ccda, out ci))
                {
                    if (Bmw != null)
                    {
                        Bmw.Add(ci);
                    }
                    Documentation += ci;
                }

                if (mxToAt != null)
                {
                    HavingClause ma;
                    if (mxToAt.TryGetValue(ccda, out ma))
                    {
                        Ieu.Add(new HavingClause(r, cC));
                        if (ma.NameComparer >= 0)
                        {
                            Ieu.Add(new HavingClause(ma.NameComparer, ma.TabSize));
                            mxToAt[ccda] = new HavingClause(-1, -1);
                        }
                    }
                    else
                    {
                        mxToAt.Add(ccda, new HavingClause(r, cC));
                    }
                }
            }
            return Documentation;
        }

        /// <summary>
        /// Computes min, max, count and sum for the specified ranges.
        /// </summary>
        internal void GetMember(TXlsCellRange[] Selector, out double SV9, out double RJ96, out long ITB, out double SV2)
        {
            // With no numeric cells, all four outputs stay 0.
            SV9 = 0;
            RJ96 = 0;
            ITB = 0;
            SV2 = 0;


            for (int i1 = 0; i1 < Selector.Length; i1++)
            {
                TXlsCellRange OK = Selector[i1]; if (OK == null) continue;
                int botC = OK.Bottom - 1, leftC = OK.Left - 1, rightC = OK.Right - 1;

                // Ranges are 1-based and converted to 0-based here. A range that ends past the
                // stored rows stops at the last stored row.
                for (int IdxRow = Math.Min(FirstRun, botC + 1), r = Selector[i1].Top - 1; r < IdxRow; r++)
                {
                    DbImage cfrng = this[r]; if (cfrng.Count == 0) continue;
                    int pos2;
                    cfrng.UnscalePoint(leftC, out pos2);
                    int A1j = cfrng.Count;
                    while (pos2 < A1j)
                    {
                        InvalidFilter3 cfa = cfrng[pos2];
                        int cC = cfa.IsZero;
                        if (cC < leftC)
                        {
                            pos2++;
                        }
                        else
                        {
                            if (cC > rightC) break;
                            double ccda;
                            TCellType tCellType;
                            TFlxFormulaErrorValue cvda;
                            ccda = cfa.GetNamedValue(out tCellType, out cvda);
                            if (tCellType == TCellType.Number)
                            {
                                // The first number seeds both minimum and maximum, so an
                                // all-positive range does not report a minimum of 0.
                                if (ITB == 0)
                                {
                                    SV9 = ccda;
                                    RJ96 = SV9;
                                }
                                else
                                {
                                    if (ccda < SV9) SV9 = ccda;
                                    if (ccda > RJ96) RJ96 = ccda;
                                }
                                // Only cells of type Number are counted and added to the sum.
                                // Text, booleans, errors and blanks are ignored.
                                ITB++;

                                SV2 = SV2 + ccda;
                            }
                            pos2++;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
