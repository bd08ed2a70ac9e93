/*
 * Keeps a sheet's column settings in three sorted range lists: column blocks with a width, a
 * format index and option bits (Plugins), per-column records with a font size, underline, color
 * and fill (Records), and per-column integer values (ProductTypes). The default width is stored as
 * a character count (SetIndexRecord) plus an optional explicit width (EnsureBlockThreshold, -1
 * when absent), and SyncCount combines them into the width that many edit methods give to newly
 * created blocks. Range edits call AddInterfaces with an update for existing entries and a factory
 * for uncovered spans, where a null result adds nothing. Column shifts, moves and copies run the
 * same operation on all three lists so they stay aligned. For saving, the blocks become 0x7D
 * records clipped to columns 0 to 255, and GetUsage counts the bytes that CreateTarget writes,
 * using the same bounds.
 */
using System;
using System.Security;
using FlexCel.Core;

#nullable disable
namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Column information of a sheet: formats, widths, options and column properties.
    /// </summary>
    internal class TSheetColumns
    {
        #region Private Members
        /// <summary>
        /// Column blocks kept in column order: CommonShPaths is the first column and HeaderLength
        /// the last, and each block also carries a width, a format index (CredentialBlob) and
        /// option bits; the scans below rely on this order when they stop at the first block past a
        /// limit.
        /// </summary>
        private readonly TSortedRangeList<MyAsyncTarget> Plugins;
        /// <summary>
        /// Per-column entries built by GetFields and read back by VisitDeepAlias, IsMappedByChar,
        /// StartRender and FindMethodNode.
        /// </summary>
        private readonly TSortedRangeList<DbiHeader> Records;
        /// <summary>
        /// Per-column integer values written by StructBasic and read back by GetXPos and
        /// PlaceOnNewLine.
        /// </summary>
        private readonly TSortedRangeList<ProductTypeDto> ProductTypes;

        [FlexCel.Core.Borrower] internal TWorkbookGlobals NetMajorError;
        /// <summary>
        /// Default width in characters: 8 after construction and -1 after TryCreate, in which case
        /// SyncCount falls back to 8.
        /// </summary>
        internal int SetIndexRecord;
        /// <summary>
        /// Explicit default width, which counts only while FileSaved is set and the value is 0 or
        /// more; -1 means there is none.
        /// </summary>
        internal int EnsureBlockThreshold;
        internal bool FileSaved;
        /// <summary>
        /// When set, SyncCount returns 0x100 whatever the other width fields hold.
        /// </summary>
        internal bool Net40Ex;
        #endregion
        #region Internal Methods

        internal TSheetColumns(TWorkbookGlobals nelmioerrors, bool apiKeyExpected)
        {
            NetMajorError = nelmioerrors;
            // Each list gets capacity for one entry per column, from 0 to Max_Columns.
            Plugins = new TSortedRangeList<MyAsyncTarget>(FlxConsts.Max_Columns + 1);
            Records = new TSortedRangeList<DbiHeader>(FlxConsts.Max_Columns + 1);
            ProductTypes = new TSortedRangeList<ProductTypeDto>(FlxConsts.Max_Columns + 1);

            // Starts with 8 characters and no explicit width, so SyncCount yields
            // ExcelMetrics.Connect(8) until a width is set.
            SetIndexRecord = 8;
            EnsureBlockThreshold = -1;
            FileSaved = apiKeyExpected;
        }

        internal TFlxFont ToCamelCase()
        {
            TFlxFont FirstFont = null;
            // Returns null for an empty font list; otherwise returns whatever EnterBusy gives for
            // font 0.
            if (NetMajorError.FontList.h3afd4e0c73584368a0ef42f3ce351f21 > 0) FirstFont = NetMajorError.FontList[0].EnterBusy();
            return FirstFont;
        }


        internal int SyncCount
        {
            get
            {
                // Precedence: Net40Ex first, then an explicit width, then the character count
                // converted by ExcelMetrics.Connect, and Connect(8) when the count is negative, as
                // after TryCreate.
                if (Net40Ex) return 0x100;
                if (BeginInit()) return this.EnsureBlockThreshold;
                if (this.SetIndexRecord >= 0) return ExcelMetrics.Connect(this.SetIndexRecord);
                return ExcelMetrics.Connect(8);
            }
            
            set
            {

                // With FileSaved the value becomes the explicit width and the character count goes
                // back to 8; without it any explicit width is dropped and the value is turned into
                // a character count through ExcelMetrics.CurriedLambda.
                if (this.FileSaved)
                {
                    // Read before EnsureBlockThreshold changes, so SerializeNull learns whether
                    // the old width was an explicit one.
                    var wereOne = BeginInit();
                    this.SetIndexRecord = 8;
                    // Runs before the assignment, so every block receives both the old and the new
                    // width.
                    this.SerializeNull(this.EnsureBlockThreshold, value, wereOne);
                    this.EnsureBlockThreshold = value;
                }
                else
                {
                    this.EnsureBlockThreshold = -1;
                    this.SetIndexRecord = ExcelMetrics.CurriedLambda(value);
                }
            }
        }

        /// <summary>
        /// The default width of the columns, under the names the sheet and the xlsx reader and
        /// writer use: the same as SyncCount.
        /// </summary>
        internal int DefaultWidth
        {
            get { return SyncCount; }
            set { SyncCount = value; }
        }

        internal int kcef4ab8ac3204998808c4b4b1d294927
        {
            get { return SyncCount; }
            set { SyncCount = value; }
        }

        /// <summary>
        /// True when the sheet keeps an explicit default width of its own (the same as FileSaved);
        /// worksheets set it, dialog sheets clear it.
        /// </summary>
        internal bool VisitedFile
        {
            get { return FileSaved; }
            set { FileSaved = value; }
        }

        /// <summary>
        /// True when the default width is the fixed width of dialog sheets (the same as Net40Ex).
        /// </summary>
        internal bool ButtonOk
        {
            get { return Net40Ex; }
            set { Net40Ex = value; }
        }

        /// <summary>
        /// The fixed width of dialog sheets (the same as Net40Ex), under the name the xls record target
        /// sets it by: an xls dialog sheet clears it with <see cref="VisitedFile"/>, so its default width
        /// comes from its DEFCOLWIDTH record (<see cref="Adjustments"/>).
        /// </summary>
        internal bool CloseSource
        {
            get { return Net40Ex; }
            set { Net40Ex = value; }
        }

        /// <summary>
        /// The number of column blocks, under the name the xlsx writer reads it by: the same as
        /// BlockCount.
        /// </summary>
        internal int m50db26dc5d8a4a94bba9adf8a383b504 => BlockCount;

        /// <summary>
        /// The DEFCOLWIDTH record of an xls file, under the name the record target sets it by:
        /// the default width in characters (SetIndexRecord).
        /// </summary>
        internal int Adjustments
        {
            get { return SetIndexRecord; }
            set { SetIndexRecord = value; }
        }

        /// <summary>
        /// The STANDARDWIDTH record of an xls file, under the name the record target sets it by:
        /// the explicit default width in 1/256 of a character, -1 when there is none (EnsureBlockThreshold).
        /// </summary>
        internal int SuccessMode
        {
            get { return EnsureBlockThreshold; }
            set { EnsureBlockThreshold = value; }
        }

        /// <summary>
        /// A COLINFO record of an xls file, under the name the record target adds it by (MaskChanged).
        /// </summary>
        internal void TestEmptyArray(RealTimer si) { MaskChanged(si); }

        private bool BeginInit()
        {
            // An explicit width counts only when FileSaved is set; for example,
            // EnsureBlockThreshold = 2000 with FileSaved false still gives false.
            return this.FileSaved && this.EnsureBlockThreshold >= 0;
        }

        internal void TryCreate()
        {
            // Both widths go to -1 and each list has MultipleItems called on it; SyncCount then
            // yields Connect(8).
            this.SetIndexRecord = -1;
            this.EnsureBlockThreshold = -1;
            this.Plugins.MultipleItems();
            this.Records.MultipleItems();
            this.ProductTypes.MultipleItems();
        }

        /// <summary>
        /// Copies the width fields and the three lists from another instance; FileSaved and Net40Ex
        /// are left unchanged.
        /// </summary>
        internal void WeakSeparator(TSheetColumns source)
        {
            this.SetIndexRecord = source.SetIndexRecord;
            this.EnsureBlockThreshold = source.EnsureBlockThreshold;

            // Passing the same list instance as the source raises ErrInternal before any list is
            // changed.
            if(source.Plugins==Plugins)XlsMessages.ThrowException(XlsErr.ErrInternal);
            this.Plugins.DeleteCalendar(source.Plugins);
            this.Records.DeleteCalendar(source.Records);
            this.ProductTypes.DeleteCalendar(source.ProductTypes);
        }
        internal void GetFields(int cellx, bool embedded, double fontsize, int fontunderline, int fontcolor, int fontfill, bool subscript)
        {
            // Both flags are false unless embedded is set; then exactly one is true, for example
            // subscript true gives plain false and sub true.
            var plain = !subscript && embedded;
            var sub = subscript && embedded;

            var row = new DbiHeader(cellx, cellx, plain, sub, fontsize, fontunderline, fontcolor, fontfill);
            this.Records.StopListening(row);
        }

        internal bool VisitDeepAlias(int fsColumn)
        {
            var dr = this.Records.IsTypeNullable(fsColumn);
            // False for a column with no record.
            return dr != null && dr.NumberOrders;
        }

        internal void StructBasic(int startcol, int endcol, int data, bool format)
        {
            // With format set, the range gets a new entry carrying data, added through
            // StopListening.
            if( format)
            {
                var cr = new ProductTypeDto(startcol, endcol, data);
                this.ProductTypes.StopListening(cr);
                return;
            }

            // Otherwise existing entries keep the larger of their value and data, for example 3
            // becomes 5 for data 5 but stays 3 for data 2, and uncovered spans get an entry only
            // when data is above 0.
            this.ProductTypes.AddInterfaces(startcol, endcol, (ProductTypeDto fmt) =>
                {
                    if (fmt.BaseDictionary < data) fmt.BaseDictionary= data;},
                (int bg, int ed) => data <= 0? null:new ProductTypeDto(bg, ed, data));
        }

        internal int GetXPos(int xcol)
        {
            var cr = this.ProductTypes.IsTypeNullable(xcol);
            // Columns with no entry give 0.
            return cr == null ? 0 : cr.BaseDictionary;
        }

        internal bool PlaceOnNewLine()
        {
            // True as soon as any entry holds a nonzero value; false for an empty list.
            for (var i = 0; i < this.ProductTypes.o89d597bb7f014e16b34ce6f7fdc8adf7; i++)
            {
                if (this.ProductTypes.SelectProcess(i).BaseDictionary != 0) return true;
            }
            return false;
        }

        internal void MaskChanged(RealTimer si)
        {
            var xMost = si.oec61c4869b1d4f5da016926fc29205e8;
            // A last column of 255 or more is widened to Max_Columns + 1, so a block that reaches
            // the end of an xls row is stored as covering every column to the end.
            if (xMost >= 255) xMost = FlxConsts.Max_Columns + 1;

            // Blocks with a negative first column, a last column beyond Max_Columns + 1, or a
            // first column after the last are ignored.
            if (si.m9b2a583ab78d4f3f828a0a8e85f0b452 < 0 || xMost > FlxConsts.Max_Columns + 1 || si.m9b2a583ab78d4f3f828a0a8e85f0b452 > xMost) return;
            // When an explicit width is in use, or the record gives a width of its own (other than the
            // default one, with or without the custom width bit), the new block is flagged with false,
            // and with true otherwise.
            var makeZero = this.EnsureBlockThreshold >= 0 || si.qff21428d72124f969dad5e5b04a62b15 != this.SyncCount;

            this.Plugins.StopListening(new MyAsyncTarget(si.m9b2a583ab78d4f3f828a0a8e85f0b452, xMost, si.qff21428d72124f969dad5e5b04a62b15, si.b602ce6f2e8134b3a8f68d9f00a2c4372, si.eee90c8fa86a1411cb0acc60603740f5e, !makeZero));
        }

        private void Recycle(MyAsyncTarget xs, IXlsStreamWriter wr, TSaveData sw, int coff, int crf)
        {
            // Clips the block to [coff, crf]; for example, block 3..300 with bounds 0..256 is
            // written as 3..256.
            var column = Math.Max(coff, xs.CommonShPaths);

            var colLast = Math.Min(crf, xs.HeaderLength);

            // After the header come first column, last column, width, mapped format, options and a
            // trailing 0, each written through ExpandNodes.
            wr.MakeVariable(0x7D, (ushort)RealTimer.xaf9e30de859b49c0b4eb499648392627);
            wr.ExpandNodes((ushort)column);
            wr.ExpandNodes((ushort)colLast);
            wr.ExpandNodes((ushort)xs.k85ce6ef1857a4cc1bceac990a6042398);
            // The stored format index is written after passing it through sw.WriteRID.
            wr.ExpandNodes(sw.WriteRID(xs.CredentialBlob));
            wr.ExpandNodes((ushort)(xs.a0f24dc898ff34fadb80f885008deb0fe));
            wr.ExpandNodes(0);
        }

        private void SendBadRequest(int column, int colLast, MyAsyncTarget forcedreply, TPxlStream wrOut, TPxlSaveData mt)
        {
            wrOut.WriteByte(0x7D);

            wrOut.WriteUInt16((ushort)column);
            wrOut.WriteUInt16((ushort)colLast);
            // A null block stands for a span with no block, and fixed values are written in place
            // of width, format and options.
            if (forcedreply == null)
            {
                wrOut.WriteUInt16(0x900);
                wrOut.WriteUInt16(0);
                wrOut.WriteByte(0);
            }
            else
            {

                wrOut.WriteUInt16((ushort)forcedreply.k85ce6ef1857a4cc1bceac990a6042398);

                wrOut.WriteUInt16(mt.PromptToLogin(forcedreply.CredentialBlob));
                // Only the lowest option bit is written, as a single byte.
                wrOut.WriteByte((byte)(forcedreply.a0f24dc898ff34fadb80f885008deb0fe & 1));
            }
        }


        internal void WriteAsset(IXlsStreamWriter wrOut, TSaveData sw)
        {
            // Writes only the character-count width; the blocks are written by CreateTarget.
            CodeTimer.StructureMap(wrOut, this.SetIndexRecord);
        }

        private long CreateRule(IXlsStreamWriter wrOut, TSaveData sw, int colMin, int colMax)
        {
            // Writes and measures in one pass: with a null writer only the size is added up, which
            // is how GetUsage gets a size that matches what CreateTarget writes.
            long iSize = 0;
            if(wrOut != null)
                CodeTimer.StructureMap(wrOut, this.SetIndexRecord);
            iSize += TWordRecordWriter.EqualBytes();
            for (var i = 0; i < this.Plugins.o89d597bb7f014e16b34ce6f7fdc8adf7; i++)
            {
                var xs = this.Plugins.SelectProcess(i);

                // Blocks come in column order, so the first one starting after colMax ends the
                // scan.
                if (xs.CommonShPaths > colMax) break;
                if (xs.HeaderLength >= colMin)
                {
                    // Blocks that start past column 255 are not written, and neither are any later
                    // ones.
                    if (xs.CommonShPaths > 255) break;
                    if (wrOut != null)
                        this.Recycle(xs, wrOut, sw, colMin, colMax);
                    // Each written block adds a 4-byte header plus the record size passed to
                    // MakeVariable in Recycle.
                    iSize += 4 + RealTimer.xaf9e30de859b49c0b4eb499648392627;
                }
            }

            return iSize;
        }

        internal void CreateTarget(IXlsStreamWriter wrOut, TSaveData sw, TXlsCellRange where)
        {
            // With no range the whole row is used, from column 0 to 256; Recycle's clipping keeps
            // blocks to these bounds.
            var firstCol = where == null ? 0 : where.Left;
            var lastCol = where == null ? 256 : where.Right;

            this.CreateRule(wrOut, sw, firstCol, lastCol);
        }

        internal void CreateBinding(TPxlStream wrOut, TPxlSaveData dcsbMap)
        {
            CodeTimer.DeSerialize(wrOut, this.SetIndexRecord);

            // Covers columns 0 to 255 with no holes: for blocks 2..4 and 10..300 it writes gap
            // 0..1, block 2..4, gap 5..9 and block 10..255, and an empty list gives one gap
            // 0..255.
            var iLastColRead = -1;
            for (var i = 0; i < this.Plugins.o89d597bb7f014e16b34ce6f7fdc8adf7; i++)
            {
                var xs = this.Plugins.SelectProcess(i);

                if (xs.CommonShPaths > 255) break;

                // Any columns between the previous block and this one are written as a gap record.
                if (xs.CommonShPaths > iLastColRead + 1 && wrOut != null)
                    this.SendBadRequest(iLastColRead + 1, xs.CommonShPaths - 1, null, wrOut, dcsbMap);

                // Blocks running past 255 are cut at 255, which also stops a trailing gap from
                // being written.
                var iLastCol = Math.Min(xs.HeaderLength, 255);

                if (wrOut != null)
                {
                    this.SendBadRequest(xs.CommonShPaths, iLastCol, xs, wrOut, dcsbMap);
                }

                iLastColRead = iLastCol;
            }

            if (iLastColRead < 255 && wrOut != null)
                this.SendBadRequest(iLastColRead + 1, 255, null, wrOut, dcsbMap);
        }

        internal long GetUsage(TXlsCellRange where)
        {
            var firstCol = where == null ? 0 : where.Left;
            var lastCol = where == null ? 256 : where.Right;
            // Uses the same bounds as CreateTarget, so the size returned matches the bytes that
            // call writes.
            return this.CreateRule(null, default(TSaveData), firstCol, lastCol);
        }

        internal int ReadElem()
        {
            var offset = 0;
            // 6 counts the same way as CreateRule does, a 4-byte header plus the 2 data bytes
            // OnFrameEnter declares, and 0 when OnFrameEnter writes nothing.
            if (this.FileSaved && this.EnsureBlockThreshold >= 0)
                offset = 6;
            return offset;
        }

        public int ColumnCount
        {
            get
            {
                // Returns the column after the last block; for example, blocks 0..4 and
                // 10..Max_Columns give 5.
                if (this.Plugins.o89d597bb7f014e16b34ce6f7fdc8adf7 <= 0) return 0;

                var posibleResult = this.Plugins.SelectProcess(this.Plugins.o89d597bb7f014e16b34ce6f7fdc8adf7 - 1).HeaderLength + 1;
                // A last block that reaches the end of the sheet is skipped and the block before
                // it is used, or 0 when there is no such block.
                if (posibleResult >= FlxConsts.Max_Columns + 1)
                {
                    if (this.Plugins.o89d597bb7f014e16b34ce6f7fdc8adf7 <= 1) return 0;
                    return this.Plugins.SelectProcess(this.Plugins.o89d597bb7f014e16b34ce6f7fdc8adf7 - 2).HeaderLength + 1;
                }
                return posibleResult;
            }
        }

        public int BlockCount
        {
            get
            {
                return this.Plugins.o89d597bb7f014e16b34ce6f7fdc8adf7;
            }
        }

        public int TestLessThan()
        {
            // Scans from the right: returns the last column of the rightmost block whose format
            // differs from the end-of-sheet format; for blocks 3..5 and 6..Max_Columns that share
            // format 7 it returns 2, the column before the run of adjacent blocks that reaches the
            // end.
            var mergedFormat = CreateShape();

            var iLeft = -1;
            for (var i = this.Plugins.o89d597bb7f014e16b34ce6f7fdc8adf7 - 1; i >= 0; i--)
            {
                if (this.Plugins.SelectProcess(i).CredentialBlob != mergedFormat) return this.Plugins.SelectProcess(i).HeaderLength;
                if (iLeft < 0)
                {
                    // Records the column before the first break in adjacency, counting from the
                    // right end.
                    if (i == 0 || this.Plugins.SelectProcess(i).CommonShPaths != this.Plugins.SelectProcess(i - 1).HeaderLength + 1) iLeft  = this.Plugins.SelectProcess(i).CommonShPaths - 1;
                }
            }
            // -1 when the last block does not reach the sheet end, because the format is then 0.
            if (iLeft >= 0 && mergedFormat != 0) return iLeft;
            return -1;
        }

        public int TransformText()
        {
            // Mirror of TestLessThan from the left: for blocks 0..2 and 5..Max_Columns that share
            // format 7 it returns 3, the column after the first run of adjacent blocks.
            var mergedFormat = CreateShape();
            var iRight = -1;
            for (var i = 0; i < this.Plugins.o89d597bb7f014e16b34ce6f7fdc8adf7; i++)
            {
                if (this.Plugins.SelectProcess(i).CredentialBlob != mergedFormat) return this.Plugins.SelectProcess(i).CommonShPaths;
                if (iRight < 0)
                {
                    if (i == this.Plugins.o89d597bb7f014e16b34ce6f7fdc8adf7 - 1 || this.Plugins.SelectProcess(i).HeaderLength + 1 != this.Plugins.SelectProcess(i + 1).CommonShPaths)
                    {
                        iRight = this.Plugins.SelectProcess(i).HeaderLength + 1;
                    }
                }
            }
            if (iRight >= 0 && mergedFormat != 0) return iRight;
            return -1;
        }

        private int CreateShape()
        {
            // Format of the last block when it reaches Max_Columns, otherwise 0.
            var mergedFormat = 0;
            if (this.Plugins.o89d597bb7f014e16b34ce6f7fdc8adf7 > 0)
            {
                var ri = this.Plugins.SelectProcess(this.Plugins.o89d597bb7f014e16b34ce6f7fdc8adf7 - 1);
                if (ri.HeaderLength >= FlxConsts.Max_Columns) mergedFormat = ri.CredentialBlob;
            }

            return mergedFormat;
        }
        private void WriteBinary(int firstIndex, int delta)
        {
            // The four helpers below apply one operation to all three lists so their columns stay
            // aligned.
            this.Plugins.LiftExpression(firstIndex, delta);
            this.Records.LiftExpression(firstIndex, delta);
            this.ProductTypes.LiftExpression(firstIndex, delta);
        }
        private void InterpretToken(int columni, int deltaColumn)
        {
            this.Plugins.StopReaders(columni, deltaColumn);
            this.Records.StopReaders(columni, deltaColumn);
            this.ProductTypes.StopReaders(columni, deltaColumn);
        }
        private void TestUnaryMinus(int fromColumni, int toColumni)
        {
            this.Plugins.CanStart(fromColumni, toColumni);
            this.Records.CanStart(fromColumni, toColumni);
            this.ProductTypes.CanStart(fromColumni, toColumni);
        }

        private void DecompileField(int fromColumn, int toColumn)
        {
            this.Plugins.SeekRandomly(fromColumn, toColumn);
            this.Records.SeekRandomly(fromColumn, toColumn);
            this.ProductTypes.SeekRandomly(fromColumn, toColumn);
        }

        internal void TestFormatJ(TXlsCellRange delta, int deltaColumn, TCopyContext finfo)
        {
            // Does nothing unless the two finfo values compare equal.
            if (finfo.LoginButton != finfo.GotoRemoval) return;
            // The shift is the range width times the number of steps; for example, 3 columns with
            // deltaColumn -2 give -6, passed to WriteBinary as 6.
            var deltaCount = delta.ColCount * deltaColumn;

            if (deltaColumn < 0)
            {
                this.WriteBinary(delta.Left, 0 - deltaCount);
                return;
            }

            // Computed in long so the check cannot overflow; the error reports 1-based values, for
            // example Left + deltaCount + 1 against Max_Columns + 1.
            if ((long)delta.Left + deltaCount > FlxConsts.Max_Columns)
                XlsMessages.ThrowException(XlsErr.ErrTooManyColumns, delta.Left + deltaCount + 1, FlxConsts.Max_Columns + 1);

            this.InterpretToken(delta.Left, deltaCount);
        }

        /// <summary>
        /// Copies a range of columns deleting what is en the destination.
        /// </summary>
        /// <param name="r">Sorce range to copy. (Will only use columns).</param>
        /// <param name="destColumn">Destination column.</param>
        internal void FetchDBRef(TXlsCellRange r, int destColumn, TCopyContext finfo)
        {
            if (finfo.LoginButton != finfo.GotoRemoval) return;

            if (destColumn == r.Left) return; //nothing to move.
            // When moving right the columns are taken from the right: r 2..4 to 3 gives 4 to 5,
            // then 3 to 4, then 2 to 3, so each source is handled before any step targets its
            // column.
            for (var i = r.Left; i <= r.Right; i++)
            {
                var ix = r.Left > destColumn ? i : r.Left - i + r.Right;
                this.TestUnaryMinus(ix, ix + destColumn - r.Left);
            }
        }

        internal void VerifyToken(TXlsCellRange r, int destColumn, int count, TCopyContext finfo)
        {
            for (var j = 0; j < count; j++)
            {
                // Copy j starts at j * ColCount past destColumn; for example, r 2..3, destColumn
                // 10 and count 2 give 2 to 10, 3 to 11, 2 to 12 and 3 to 13.
                for (var i = r.Left; i <= r.Right; i++)
                {
                    this.DecompileField(i, destColumn + i - r.Left + j * r.ColCount);
                }
            }
        }

        internal void TryReadNext(ReplayAdal ctx)
        {
            var xMost = 0;

            // Largest OnExpanding value over all blocks, or 0 when there are none.
            for (var i = 0; i < this.Plugins.o89d597bb7f014e16b34ce6f7fdc8adf7; i++)
            {
                var cind = this.Plugins.SelectProcess(i).OnExpanding();
                if (cind > xMost) xMost = cind;
            }

            ctx.ka0a671d0ea424553b8acc0cd2c3371d4 = xMost;
        }

        internal void SerializeNull(int firstRule, int lastRule, bool prepare)
        {
            for (var i = 0; i < this.Plugins.o89d597bb7f014e16b34ce6f7fdc8adf7; i++)
            {
                // Passes the old width, the new width and the old explicit-width state to every
                // block when the default width changes.
                this.Plugins.SelectProcess(i).GetCalendar(firstRule, lastRule, prepare);
            }
        }

        internal void OnFrameEnter(IXlsStreamWriter wrOut)
        {
            // Written only when an explicit width is in use, matching ReadElem's count of 6.
            if (!this.FileSaved || this.EnsureBlockThreshold < 0) return;
            wrOut.MakeVariable(0x99, 2);

            // Clamped to the ushort range so the cast cannot wrap.
            var cav = this.EnsureBlockThreshold;
            if (cav < 0) cav = 0;
            if (cav > 0xffff) cav = 0xffff;
            wrOut.ExpandNodes((ushort)cav);
        }

        internal bool CutRange(int xf)
        {
            // True when any block covers the column given in xf.
            return this.Plugins.IsTypeNullable(xf) != null;
        }

        internal void IdForType(int minCol, int maxCol, int newXf)
        {
            // Covered blocks receive newXf through EndReply; uncovered columns get a block with
            // the default width only when newXf is above 0.
            this.Plugins.AddInterfaces(minCol, maxCol, (MyAsyncTarget c) => { c.EndReply(newXf); },
                (first, last) =>
                {
                    if (newXf <= 0) return null;
                    var ri = new MyAsyncTarget(first, last, this.SyncCount, 0, 0, true);
                    ri.EndReply(newXf);
                    return ri;
                });
        }

        internal void SeatGrid(int firstCol, int lastCol, int fmtColor)
        {
            // Covered blocks take the value and option bit 2; uncovered columns get a block only
            // when the value differs from SyncCount.
            this.Plugins.AddInterfaces(firstCol, lastCol,
                (MyAsyncTarget c) =>
                {
                    c.LetfnSym = fmtColor;
                    c.FnDo10 |= 2;
                },
                (first, last) => fmtColor == SyncCount ? null : new MyAsyncTarget(first, last, fmtColor, 0, 0, false));
        }

        internal void FillRectangle(int firstColumn, int lastColumn, bool addRange)
        {
            // Adding ORs in the bits from TryMove on covered blocks and gives uncovered columns a
            // block with options 3; removing clears the bits from AddRequired and leaves uncovered
            // columns empty.
            this.Plugins.AddInterfaces(firstColumn, lastColumn, (MyAsyncTarget c) =>
            {
                if (addRange)
                {
                    int clr; int option; this.TryMove(c, out clr, out option);
                    c.FnDo10 |= option; c.LetfnSym = clr;
                }
                else
                {
                    int clr; int option; this.AddRequired(c, out clr, out option);
                    c.FnDo10 &= ~option; c.LetfnSym = clr;
                }
            },
                (first, last) => addRange ? new MyAsyncTarget(first, last, this.SyncCount, 0, 3, true) : null);
        }

        /// <summary>
        /// A width of 0 is replaced by the default and the bits to clear become 3, so removing from
        /// such a block clears both bits and restores SyncCount as its width.
        /// </summary>
        internal void AddRequired(MyAsyncTarget ctx, out int newFmt, out int newOption)
        {
            newFmt = ctx.k85ce6ef1857a4cc1bceac990a6042398;
            newOption = 1;
            if (newFmt == 0)
            {
                newFmt = this.SyncCount;
                newOption = 3;
            }
        }

        /// <summary>
        /// A width equal to SyncCount widens the bits to set from 1 to 3; the width itself is kept.
        /// </summary>
        internal void TryMove(MyAsyncTarget ctx, out int newFmt, out int newOption)
        {
            newFmt = ctx.k85ce6ef1857a4cc1bceac990a6042398;
            newOption = 1;
            if (newFmt == this.SyncCount)
            {
                newOption = 3;
            }
        }

        internal bool IsMappedByChar(int fsColumn)
        {
            var dr = this.Records.IsTypeNullable(fsColumn);
            // False for a column with no record; otherwise true if either flag is set.
            return dr != null && (dr.NumberOrders || dr.PcPriClassBase);
        }

        internal bool StartRender(int fsColumn)
        {
            var dr = this.Records.IsTypeNullable(fsColumn);
            // A column with no record counts as true here, unlike in VisitDeepAlias.
            return dr == null || dr.NumberOrders;
        }

        internal void FindMethodNode(int fsColumn, out double fontsize, out int fontUnderline, out int fontColor, out int fontFill)
        {
            var dr = this.Records.IsTypeNullable(fsColumn);
            // A column with no record reports 0 for every value.
            if (dr == null)
            {
                fontsize = 0;
                fontUnderline = 0;
                fontColor = 0;
                fontFill = 0;
                return;
            }
            fontsize = dr.BlobHeap;
            fontUnderline = dr.ValidTypes;
            fontColor = dr.LengthTable;
            fontFill = dr.FinallyExpr;
        }

        internal void MiLightGreen(int fsColumn, ref int xf)
        {
            // xf keeps the caller's value when no block covers the column.
            var ri = this.Plugins.IsTypeNullable(fsColumn);
            if (ri != null)
                xf = ri.CredentialBlob;
        }

        internal int ReadProperty(int fsColumn)
        {
            var ri = this.Plugins.IsTypeNullable(fsColumn);
            // 0 when no block covers the column.
            if (ri != null)
                return ri.CredentialBlob;
            return 0;
        }

        internal int LoggedCatch(int fsColumn)
        {
            var ri = this.Plugins.IsTypeNullable(fsColumn);
            // Option bits of the covering block, or 0.
            return ri == null ? 0 : ri.a0f24dc898ff34fadb80f885008deb0fe;
        }

        internal void MiDarkRed(int firstCol, int option)
        {
            // Replaces all option bits of one column; an uncovered column gets a block only when
            // option is nonzero.
            this.Plugins.AddInterfaces(firstCol, firstCol,
                (MyAsyncTarget ri) => { ri.FnDo10 = option; },
                (first, last) => option == 0 ? null : new MyAsyncTarget(first, last, this.SyncCount, 0, option, true));
        }

        internal void AddBeforeSelf(int pos, int xml, int absoluteXf)
        {
            // A negative absoluteXf sets covered blocks to format 0 and leaves uncovered columns
            // without a block.
            var xf = absoluteXf < 0 ? 0 : absoluteXf;

            this.Plugins.AddInterfaces(pos, xml,
                (MyAsyncTarget _) => { _.CredentialBlob = xf; },
                (first, last) => absoluteXf < 0 ? null : new MyAsyncTarget(first, last, this.SyncCount, absoluteXf, 0, true));
        }

        internal void AnchorPoint2(MyAsyncTarget ri)
        {
            // Adds the block as is through StopListening.
            this.Plugins.StopListening(ri);
        }

        internal MyAsyncTarget GetArgs(int offsetFromHead)
        {
            // Looks up by position in the list, not by column.
            return this.Plugins.SelectProcess(offsetFromHead);
        }
        internal MyAsyncTarget AddBeforeStop(int newPos)
        {
            // Looks up by column; null when no block covers it.
            return this.Plugins.IsTypeNullable(newPos);
        }


        public int LastColumn
        {
            get
            {
                // 0 both for an empty list and for one whose last block ends at column 0.
                if (this.Plugins.o89d597bb7f014e16b34ce6f7fdc8adf7 == 0) return 0;
                return this.Plugins.SelectProcess(this.Plugins.o89d597bb7f014e16b34ce6f7fdc8adf7 - 1).HeaderLength;
            }
        }

        internal void GetCookieName(ExcelFile xls, ExcelFile newxls, int r, int firstCol, int newColFirst, int newColCount)
        {
            // firstCol 2, newColFirst 5 and count 4 give delta 3, so a source block at 1-based
            // columns 4..5 first clears 5..5 with TestUpdateMany, then becomes 6..7, and after the
            // loop 8..8 is cleared.
            var newColLast = firstCol + newColCount - 1;
            if (newColLast > FlxConsts.Max_Columns + 1) newColLast = FlxConsts.Max_Columns + 1;
            var newcolLastRead = newColFirst + newColCount - 1;
            if (newcolLastRead > FlxConsts.Max_Columns + 1) newcolLastRead = FlxConsts.Max_Columns + 1;


            var delta = newColFirst - firstCol;

            // GetColumnBlocks works with 1-based rows and columns, so values are converted on the
            // way in and out.
            var cbs = xls.GetColumnBlocks(r + 1, firstCol + 1, newColLast + 1);
            var newColLastSet = firstCol - 1;
            foreach (var cb in cbs)
            {
                var colToChange = cb.FirstCol - 1;
                // Source columns that no block covers clear the matching shifted span here.
                if (colToChange > newColLastSet + 1) this.Plugins.TestUpdateMany(delta + newColLastSet + 1, delta + colToChange - 1);

                newColLastSet = cb.LastCol - 1;
                if (newColLastSet > newColLast) newColLastSet = newColLast;

                var fmt = cb.XF;
                // Formats from another file are added to newxls so the index is valid there.
                if (!ReferenceEquals(xls, newxls))
                {
                    fmt = newxls.AddFormat(xls.GetFormat(fmt));
                }

                int options = cb.Options;
                // Bit 2 is set when the width differs from the default of either file.
                if (cb.Width != xls.DefaultColWidth || cb.Width != newxls.DefaultColWidth)
                    options |= 2;

                // The start is clipped to firstCol and the end to the copied range, then both are
                // shifted by delta.
                this.Plugins.StopListening(new MyAsyncTarget(delta + Math.Max(cb.FirstCol - 1, firstCol), delta + (newColLastSet), cb.Width, fmt, options, true));
                // Stops once the copied range end is reached, so the trailing clear is skipped.
                if (delta + (newColLastSet) >= newcolLastRead) return;
            }
            if (newColLastSet < newColLast)
            {
                this.Plugins.TestUpdateMany(delta + newColLastSet + 1, newColFirst + newColCount - 1);
            }
        }

        internal TColumnBlock[] Separator3(int xf, int lastCol)
        {
            // The xf argument is used as the starting column; lastCol is clipped to Max_Columns.
            if (lastCol > FlxConsts.Max_Columns) lastCol = FlxConsts.Max_Columns;
            // When ToSpeechString returns null, scanning starts one past the position it reports.
            if (this.Plugins.ToSpeechString(xf, out var iFirstConditionalFormat) == null) iFirstConditionalFormat++;
            var result = new System.Collections.Generic.List<TColumnBlock>(this.Plugins.o89d597bb7f014e16b34ce6f7fdc8adf7 - iFirstConditionalFormat);
            for (var i = iFirstConditionalFormat; i < this.Plugins.o89d597bb7f014e16b34ce6f7fdc8adf7; i++)
            {
                var cr = this.Plugins.SelectProcess(i);
                if (cr.CommonShPaths > lastCol)
                    break;
                var last = cr.HeaderLength + 1;
                if (last > FlxConsts.Max_Columns + 1) last = FlxConsts.Max_Columns + 1;
                // Output is 1-based: block 0..2 becomes TColumnBlock(1, 3, ...), and ends past the
                // sheet are cut at Max_Columns + 1.
                result.Add(new TColumnBlock(cr.CommonShPaths+ 1, last, cr.k85ce6ef1857a4cc1bceac990a6042398, cr.a0f24dc898ff34fadb80f885008deb0fe, cr.CredentialBlob));
            }

            return result.ToArray();
        }
        #endregion
    }
}
