/*
 * Deletes a range from the output sheet as a report action. CleanDB supplies the four output
 * corners. CreateConsumer turns the configured insert mode into a delete range and a delete mode.
 * The range is deleted on the active sheet or with the Salary and GroupCommon values passed to
 * DeleteRange. The PanoramaTile is then pulled back by the removed rows or columns, but only when
 * that sheet pair is unset or includes the active sheet.
 */
namespace FlexCel.Report
{
    internal class FileFormat : SCM_ACCESS
    {
        internal FileFormat(TOneCellValue CommitCalled, SeatQuantity SmallThumbnail, int SomeSource, int IsEmptyChanged)
            : base (CommitCalled, SmallThumbnail, SomeSource, IsEmptyChanged)
        {
        }

        internal override void DelayAction(Core.ExcelFile IntoIdentifier, CopyState ServerCount, PanoramaTile Caption)
        {
            int FirstTCPPort;
            int FTP;
            int PropertyPath;
            int AppDir;

            CleanDB(ServerCount, out FirstTCPPort, out FTP, out PropertyPath, out AppDir);

            Core.TFlxInsertMode OriginalXri;
            Core.TXlsCellRange DeleteRange;

            CreateConsumer(FirstTCPPort, FTP, PropertyPath, AppDir, out OriginalXri, out DeleteRange);
            // The NoneDown, NoneRight and any other unlisted mode leave the range null, so no
            // deletion happens and the tile is left alone.
            if (DeleteRange == null) return;


            // If either Salary or GroupCommon is zero or negative, the plain overload is used.
            // Otherwise both values are passed to DeleteRange along with the range.
            if (Salary <= 0 || GroupCommon <= 0)
                IntoIdentifier.DeleteRange(DeleteRange, OriginalXri);
            else
				IntoIdentifier.DeleteRange(Salary, GroupCommon, DeleteRange, OriginalXri);


            // The tile is adjusted only when no sheet pair is set or the active sheet lies between
            // Salary and GroupCommon inclusive. For example, with Salary 2, GroupCommon 4 and
            // active sheet 3, it is adjusted.
            if (Salary <= 0 || GroupCommon <= 0 || (Salary <= IntoIdentifier.ActiveSheet && GroupCommon >= IntoIdentifier.ActiveSheet))
            {
                if (Caption != null)
                {
                    // Row modes move the tile by minus the deleted row count. For a 3-row range,
                    // Locate gets -3 over the deleted columns and SameAccess drops by 3.
                    if (SummaryEvents == Core.TFlxInsertMode.ShiftRangeDown || SummaryEvents == Core.TFlxInsertMode.ShiftRowDown)
                    {
                        Caption.Locate(0 - DeleteRange.RowCount, IsInt64 + ServerCount.MyVidoop, IsInt64 + ServerCount.MyVidoop + DeleteRange.ColCount - 1, ServerCount.MyVidoop);
                        Caption.SameAccess = Caption.SameAccess + (0 - DeleteRange.RowCount);

                    }

                    // Column modes do the same with the column count, through CloneContext and
                    // EmptyObject.
                    if (SummaryEvents == Core.TFlxInsertMode.ShiftColRight || SummaryEvents == Core.TFlxInsertMode.ShiftRangeRight)
                    {
                        Caption.CloneContext(0 - DeleteRange.ColCount, ContentToShow + ServerCount.CommitCountEnv, ContentToShow + ServerCount.CommitCountEnv + DeleteRange.RowCount - 1, ServerCount.CommitCountEnv);
                        Caption.EmptyObject = Caption.EmptyObject + (0 - DeleteRange.ColCount);
                    }
                }
            }
        }

        /// <summary>
        /// Whole-row and whole-column modes become range modes over a range that runs one past the
        /// last column (Max_Columns + 1) or the last row (Max_Rows + 1). Range modes keep their own
        /// mode and use the four corners as given.
        /// </summary>
        private void CreateConsumer(int CurrentTokens, int ItemConverter, int VisualLength, int UseSsl, out Core.TFlxInsertMode OriginalXri, out Core.TXlsCellRange NumberScanned)
        {
            OriginalXri = SummaryEvents;
            NumberScanned = null;

            switch (SummaryEvents)
            {
                case Core.TFlxInsertMode.ShiftRowDown:
                    OriginalXri = Core.TFlxInsertMode.ShiftRangeDown;
                    NumberScanned = new Core.TXlsCellRange(CurrentTokens, 1, VisualLength, Core.FlxConsts.Max_Columns + 1);
                    break;
                case Core.TFlxInsertMode.ShiftColRight:
                    OriginalXri = Core.TFlxInsertMode.ShiftRangeRight;
                    NumberScanned = new Core.TXlsCellRange(1, ItemConverter, Core.FlxConsts.Max_Rows + 1, UseSsl);
                    break;
                case Core.TFlxInsertMode.ShiftRangeDown:
                    NumberScanned = new Core.TXlsCellRange(CurrentTokens, ItemConverter, VisualLength, UseSsl);
                    break;
                case Core.TFlxInsertMode.ShiftRangeRight:
                    NumberScanned = new Core.TXlsCellRange(CurrentTokens, ItemConverter, VisualLength, UseSsl);
                    break;
                case Core.TFlxInsertMode.NoneDown:
                    break;
                case Core.TFlxInsertMode.NoneRight:
                    break;
                default:
                    break;
            }
        }
    }
}
