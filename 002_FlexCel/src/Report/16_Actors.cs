/*
 * Builds report output by copying a named range from a template workbook into a target file, after
 * first inserting room for it. ListBuilder holds the insert kind as a Log4NetLogger value, plus a
 * base row and a base column, and ShowModifiers turns that kind into a TFlxInsertMode.
 * QueryBuilder.MoveCaretLeft looks the range up and inserts blank cells sized from it. The insert
 * goes at the base position plus offsets taken from a MappingEngine, and the inserted count is
 * reported to an optional StubBehavior. The range is then copied, with its formatting, over that
 * space.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    internal abstract class ListBuilder : FlexCel.Core.EraserTool
    {
        #region Variables
        internal Log4NetLogger FAsyncEH;
        /// <summary>
        /// Base row of the destination, exposed as AddressTaken and always added to
        /// MappingEngine.ChannelName.
        /// </summary>
        protected int NameOfDay;
        /// <summary>
        /// Base column of the destination, exposed as FinallyToken and always added to
        /// MappingEngine.CompilePathVar.
        /// </summary>
        protected int DefaultValues;
        #endregion

        #region abstract
        internal abstract void MoveCaretLeft(ExcelFile Drawable, MappingEngine Invoked, StubBehavior HasCreatorMaps);
        #endregion

        internal ListBuilder(Log4NetLogger ContinueKind, int Studio, int FillShape)
        {
            FAsyncEH = ContinueKind;
            NameOfDay = Studio;
            DefaultValues = FillShape;
        }

        /// <summary>
        /// Any value other than the five listed gives ShiftRowDown, so that is the default kind.
        /// </summary>
        internal TFlxInsertMode ShowModifiers
        {
            get
            {
                switch (FAsyncEH)
                {
                    case Log4NetLogger.InNsSym:
                        return TFlxInsertMode.ShiftColRight;

                    case Log4NetLogger.Rankdir:
                        return TFlxInsertMode.ShiftRangeDown;

                    case Log4NetLogger.Replace:
                        return TFlxInsertMode.ShiftRangeRight;

                    case Log4NetLogger.WriteRes:
                        return TFlxInsertMode.NoneRight;

                    case Log4NetLogger.AddAccessor:
                        return TFlxInsertMode.NoneDown;

                    default:
                        return TFlxInsertMode.ShiftRowDown;
                }
            }
        }


        public int AddressTaken
        {
            get { return NameOfDay; }
        }

        public int FinallyToken
        {
            get { return DefaultValues; }
        }
    }


    internal class QueryBuilder : ListBuilder
    {
        private UniquePolicy XmlCloseTag;
        private bool SelectVarCount;
        private bool PortStart;

        /// <summary>
        /// The kind passed to the base is GlobalReadLock.ValuePlusOne. BytesCopied sets PortStart,
        /// which forces row formats to be copied, and ElementNames sets SelectVarCount, which
        /// forces column formats to be copied.
        /// </summary>
        internal QueryBuilder(UniquePolicy GlobalReadLock, int ListenPort, int DisplayText, bool BytesCopied, bool ElementNames)
            : base(GlobalReadLock.ValuePlusOne, ListenPort, DisplayText)
        {
            XmlCloseTag = GlobalReadLock;
            PortStart = BytesCopied;
            SelectVarCount = ElementNames;
        }

        internal override void MoveCaretLeft(ExcelFile SimpleValue, MappingEngine CreatedOn, StubBehavior LookAhead)
        {
            ExcelFile ResolveFontColor = XmlCloseTag.Run();
            TXlsNamedRange Sql92Pattern = ResolveFontColor.GetNamedRange(XmlCloseTag.Footer, -1);
            // The looked-up range is passed through UniquePolicy.SetSlaveOk, and its result
            // replaces it before the null check.
            Sql92Pattern = UniquePolicy.SetSlaveOk(XmlCloseTag.Footer, ResolveFontColor, Sql92Pattern);

            if (Sql92Pattern == null)
                FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, XmlCloseTag.Footer);

            if (Sql92Pattern.SheetIndex < 1)
                FlxMessages.ThrowException(FlxErr.ErrInvalidName, XmlCloseTag.Footer);

            // The active sheet must be set before the steps below, because TestNotGT and the final
            // copy read rows, column formats and the source sheet from ActiveSheet.
            ResolveFontColor.ActiveSheet = Sql92Pattern.SheetIndex;

            if (ShowModifiers == TFlxInsertMode.ShiftColRight || ShowModifiers == TFlxInsertMode.ShiftRangeRight)
            {
                // The blank block is one column narrower than the named range. A range over
                // columns 2 to 5 inserts three columns, and the copy at the end then covers those
                // three plus one more.
                TXlsCellRange Validation = new TXlsCellRange(Sql92Pattern.Top, Sql92Pattern.Left, Sql92Pattern.Bottom, Sql92Pattern.Right - 1);

                if (ShowModifiers == TFlxInsertMode.ShiftColRight)
                {
                    // ShiftColRight widens the block to every row, so whole columns are inserted.
                    Validation.Top = 1;
                    Validation.Bottom = FlxConsts.Max_Rows + 1;
                }


                // A one-column range inserts nothing here and is only copied over the destination.
                if (Sql92Pattern.Left <= Sql92Pattern.Right && Sql92Pattern.Left < Sql92Pattern.Right)
                {
                    int VertToHori = AddressTaken + CreatedOn.ChannelName;
                    // With whole columns, the block starts at row 1 rather than at the base row.
                    if (ShowModifiers == TFlxInsertMode.ShiftColRight) VertToHori = 1;
                    SimpleValue.InsertAndCopyRange(Validation, VertToHori, FinallyToken + CreatedOn.CompilePathVar, 1, ShowModifiers, TRangeCopyMode.None);

                    if (LookAhead != null)
                    {
                        // The StubBehavior is told the inserted column count and the destination
                        // row span, and RawString keeps a running total of inserted columns.
                        LookAhead.TryHandleCopy(Validation.ColCount, AddressTaken + CreatedOn.ChannelName, AddressTaken + CreatedOn.ChannelName + Validation.RowCount, CreatedOn.ChannelName);
                        LookAhead.RawString += Validation.ColCount;
                    }
                }

                TestNotGT(SimpleValue, CreatedOn, ResolveFontColor, Sql92Pattern);
                if (Sql92Pattern.Left <= Sql92Pattern.Right) SimpleValue.InsertAndCopyRange(Sql92Pattern, AddressTaken + CreatedOn.ChannelName, FinallyToken + CreatedOn.CompilePathVar, 1, TFlxInsertMode.NoneRight, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, ResolveFontColor, ResolveFontColor.ActiveSheet);
            }
            else //ShiftDown
            {
                // Same sizing rule, applied to rows: a range over rows 10 to 12 inserts two rows.
                // ShiftRowDown widens the block to every column, so whole rows are inserted
                // starting at column 1.
                TXlsCellRange Validation = new TXlsCellRange(Sql92Pattern.Top, Sql92Pattern.Left, Sql92Pattern.Bottom - 1, Sql92Pattern.Right);
                if (ShowModifiers == TFlxInsertMode.ShiftRowDown)
                {
                    Validation.Left = 1;
                    Validation.Right = FlxConsts.Max_Columns + 1;
                }

                if (Sql92Pattern.Top <= Sql92Pattern.Bottom && Sql92Pattern.Top < Sql92Pattern.Bottom)
                {
                    int GetPrivateProfileInt = FinallyToken + CreatedOn.CompilePathVar;
                    if (ShowModifiers == TFlxInsertMode.ShiftRowDown) GetPrivateProfileInt = 1;
                    SimpleValue.InsertAndCopyRange(Validation, AddressTaken + CreatedOn.ChannelName, GetPrivateProfileInt, 1, ShowModifiers, TRangeCopyMode.None);

                    if (LookAhead != null)
                    {
                        LookAhead.WriteBlob(Validation.RowCount, FinallyToken + CreatedOn.CompilePathVar, FinallyToken + CreatedOn.CompilePathVar + Validation.ColCount, CreatedOn.CompilePathVar);
                        // EscapePressed keeps the running total of inserted rows, mirroring
                        // RawString for columns.
                        LookAhead.EscapePressed += Validation.RowCount;
                    }
                }

                TestNotGT(SimpleValue, CreatedOn, ResolveFontColor, Sql92Pattern);
                // Copies the named range with all its objects into place, with no further
                // shifting, from the source sheet selected above.
                if (Sql92Pattern.Top <= Sql92Pattern.Bottom) SimpleValue.InsertAndCopyRange(Sql92Pattern, AddressTaken + CreatedOn.ChannelName, FinallyToken + CreatedOn.CompilePathVar, 1, TFlxInsertMode.NoneDown, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, ResolveFontColor, ResolveFontColor.ActiveSheet);
            }
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, either flag alone triggers its copy.
        /// Otherwise, column formats are copied only for ShiftColRight and row formats only for
        /// ShiftRowDown, and only when the named range does not span every row or column.
        /// </summary>
        private void TestNotGT(ExcelFile PrepareRecord, MappingEngine EraseSelection, ExcelFile YadisLocation, TXlsCellRange Optimization)
        {
            if (SelectVarCount || ShowModifiers == TFlxInsertMode.ShiftColRight && (Optimization.Top > 1 || Optimization.Bottom < FlxConsts.Max_Rows + 1))
            {
                //Copy the col formatting manually.
                PrepareRecord.CopyColFormats(YadisLocation, YadisLocation.ActiveSheet, Optimization.Left, FinallyToken + EraseSelection.CompilePathVar, Optimization.ColCount);
            }

            if (PortStart || ShowModifiers == TFlxInsertMode.ShiftRowDown && (Optimization.Left > 1 || Optimization.Right < FlxConsts.Max_Columns + 1))
            {
                //Copy the row formatting manually.
                for (int InsertConstant = Optimization.Top; InsertConstant <= Optimization.Bottom; InsertConstant++)
                {
                    // Empty source rows are skipped, so their destination rows keep their own
                    // height and format.
                    if (YadisLocation.IsEmptyRow(InsertConstant)) continue;
                    // Maps a source row to the destination: with Top at 5 and the base row plus
                    // ChannelName at 20, source row 7 goes to row 22.
                    int QueryBuilderGetVal = InsertConstant - Optimization.Top + AddressTaken + EraseSelection.ChannelName;
                    PrepareRecord.SetRowHeight(QueryBuilderGetVal, YadisLocation.GetRowHeight(InsertConstant));
                    PrepareRecord.SetRowOptions(QueryBuilderGetVal, YadisLocation.GetRowOptions(InsertConstant));
                    int ControlHeight = YadisLocation.GetRowFormat(InsertConstant);
                    if (ControlHeight >= 0)
                    {
                        TFlxFormat DialogResults = YadisLocation.GetFormat(ControlHeight);
                        // Style linking is switched off before AddFormat, while the format's own
                        // values are kept.
                        DialogResults.LinkedStyle.AutomaticChoose = false; //we cannot copy styles.
                        PrepareRecord.SetRowFormat(QueryBuilderGetVal, PrepareRecord.AddFormat(DialogResults));
                    }

                    // The keep-together setting links each row to the next one, so it is skipped
                    // when the next row would pass Max_Rows.
                    if (QueryBuilderGetVal + 1 <= FlxConsts.Max_Rows) PrepareRecord.KeepRowsTogether(QueryBuilderGetVal, QueryBuilderGetVal + 1, YadisLocation.GetKeepRowsTogether(InsertConstant), true);
                }
            }
        }
    }
}
