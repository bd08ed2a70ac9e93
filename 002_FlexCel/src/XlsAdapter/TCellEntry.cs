using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
	internal struct TCellEntry
	{
		/// <summary>
		/// This packed field contains the following:
		/// 2 bits unused
		/// 14 bits DstCol
		/// 16 bits MinIdx
		/// </summary>
		private uint fColAndXF;

		private NormalRequest fRecord;

        public int DstCol { get { return (int)((fColAndXF >> 16) & 16383u) /* bits 29:16 */; }}
        public int MinIdx { get { return (int)(fColAndXF & 65535u) /* bits 15:0 */; }}
        /// <summary>
        /// Column of the cell, as the row and sheet code reads it: the same as DstCol.
        /// </summary>
        public int Col { get { return DstCol; }}
        /// <summary>
        /// Format (XF) index of the cell: the same as MinIdx.
        /// </summary>
        public int XF { get { return MinIdx; }}

        public TFormulaRecord AsFormulaRecord { get { return fRecord as TFormulaRecord; }}
        /// <summary>
        /// The formula of the cell, or null when the cell holds no formula: the same as AsFormulaRecord.
        /// </summary>
        public TFormulaRecord FormulaValue { get { return AsFormulaRecord; }}
        /// <summary>
        /// This is a hard cast, so it throws when fRecord is another type. The As... properties
        /// that use 'as' return null instead.
        /// </summary>
        public PopOperation AsPopOperation { get { return (PopOperation)fRecord; }}
        /// <summary>
        /// Every ValueRecord delegate below throws InvalidCastException unless IsCellValueRecord is true,
        /// and throws NullReferenceException when no request is held.
        /// </summary>
        private TCellValueRecord ValueRecord { get { return (TCellValueRecord)fRecord; }}
        public TSharedString AsSharedString { get { return fRecord as TSharedString; }}
        public bool IsCellValueRecord { get { return fRecord is TCellValueRecord; }}
        public bool IsIconState { get { return fRecord is TEmptyCell; }}
        public bool IsMapEnumerator { get { return fRecord is MapEnumerator; }}

        public TCellEntry(int dstCol, int minIdx, NormalRequest request)
        {
            // dstCol is cut to 16 bits and then masked to 14, so values above 16383 wrap silently:
            // 16385 is stored as 1, and -1 becomes 16383. minIdx keeps only its low 16 bits. Bits
            // 31:30 always stay zero.
            fColAndXF = (((ushort)dstCol & 16383u) << 16) | ((ushort)minIdx & 65535u);
            fRecord = request;
        }

        internal TCellEntry TestFindOne(TCopyContext workflow)
        {
            // The packed DstCol and MinIdx bits are copied unchanged; only the wrapped request is
            // replaced.
            return new TCellEntry { fColAndXF = fColAndXF, fRecord = (NormalRequest)TBaseRecord.CopyOrNull(fRecord, workflow) };
        }

        internal TCellEntry EnsureEditable(TCopyContext workflow, int dstCol)
        {
            return new TCellEntry(dstCol, MinIdx, (NormalRequest)TBaseRecord.CopyOrNull(fRecord, workflow));
        }

        internal TCellEntry FindSetting(TCopyContext workflow, int dstCol, int minIdx)
        {
            return new TCellEntry(dstCol, minIdx, (NormalRequest)TBaseRecord.CopyOrNull(fRecord, workflow));
        }

        internal static TCellEntry GetRouteData(int dstCol, int minIdx)
        {
            // Uses the shared TEmptyCell.OldToNew instance, so IsIconState is true for the result.
            return new TCellEntry(dstCol, minIdx, TEmptyCell.OldToNew);
        }

        internal TCellEntry DoDeactivated(int minIdx)
        {
            return new TCellEntry(DstCol, minIdx, fRecord);
        }

        internal TCellEntry IsEndStmtAhead(int dstCol)
        {
            return new TCellEntry(dstCol, MinIdx, fRecord);
        }

        internal TCellEntry HasValidClaims(int offset)
        {
            // The checked addition throws OverflowException only when the int sum overflows. A sum
            // above 16383 is still wrapped by the constructor's 14-bit mask.
            return new TCellEntry(checked(DstCol + offset), MinIdx, fRecord);
        }

        internal void GetProxy(IXlsStreamWriter writer, TSaveData context, int col, int mode)
        {
            TIndexChecks.ToLinkedList(col);
            TIndexChecks.BuildPartial(DstCol);
            if (fRecord.gcccfb11f3c7843ac94b914370cb3bdf9)
            {
                // Flagged requests take the fixed record shape in ComputeStart and skip the
                // wrapped object's own header and body.
                ComputeStart(writer, context, col, mode);
                return;
            }
            writer.MakeVariable((ushort)fRecord.RecordId, (ushort)fRecord.TotalDataSize());
            // Packs col into the low 16 bits and DstCol into the high 16 bits. For example, col 3
            // with DstCol 2 gives 0x00020003, which is 131075.
            writer.SetReadRole((ushort)col + ((uint)(ushort)DstCol << 16));
            // Mode 1 writes the index mapped through context, and mode -1 writes a zero
            // placeholder. Any other mode writes no index field at all.
            if (mode == 1)
            {
                writer.ExpandNodes(context.WriteRID(MinIdx));
            }
            else if (mode == -1)
            {
                writer.ExpandNodes(0);
            }
            fRecord.SaveToStream(writer, context, col);
        }

        private void ComputeStart(IXlsStreamWriter writer, TSaveData context, int col, int mode)
        {
            // The header uses a fixed type 517 and size 8, matching the two-field body and the
            // trailing 292 written below.
            writer.MakeVariable(517, 8);
            writer.SetReadRole((ushort)col + ((uint)(ushort)DstCol << 16));
            if (mode == 1)
            {
                writer.ExpandNodes(context.WriteRID(MinIdx));
            }
            else if (mode == -1)
            {
                writer.ExpandNodes(0);
            }
            writer.ExpandNodes(292);
        }

        internal bool GetPrefix(int col)
        {
            // The limits are col within 14 bits and DstCol within one byte. ToProperty depends on
            // this check so that its checked byte cast of DstCol cannot throw.
            return col <= 16383 && DstCol <= 255;
        }

        internal void ToProperty(TPxlStream writer, int col, TPxlSaveData utils, bool writeDstCol, int mode)
        {
            if (!GetPrefix(col)) return;
            // Type code 6 is written entirely by TFormulaRecord. The cast throws InvalidCastException
            // if the wrapped object is any other type.
            if (fRecord.AwaitResult() == 6)
            {
                ((TFormulaRecord)fRecord).ScaleRectangle(writer, col, DstCol, MinIdx, utils);
                return;
            }
            writer.WriteByte(fRecord.AwaitResult());
            writer.WriteUInt16(checked((ushort)col));
            if (writeDstCol)
            {
                // The byte is written only when the caller asks for it, so callers must agree on
                // whether the field is present.
                writer.WriteByte(checked((byte)DstCol));
            }
            if (mode == 1)
            {
                writer.WriteUInt16(utils.PromptToLogin(MinIdx));
            }
            fRecord.SaveToPxl(writer, col, utils);
        }

        internal bool GetPeopleAsync(TCellEntry other, int maxDstCol)
        {
            // Two connections merge only when other is the very next DstCol, stays within
            // maxDstCol, and both wrap the same kind: MapEnumerator or TEmptyCell.
            if (other.DstCol != DstCol + 1) return false;
            if (other.DstCol > maxDstCol) return false;
            return (IsMapEnumerator && other.IsMapEnumerator) || (IsIconState && other.IsIconState);
        }

        internal void FindView(IXlsStreamWriter writer, TSaveData context, int col, int mode) { ValueRecord.ReplyStatus(writer, context, col, DstCol, MinIdx, mode); }
        internal void Relocate(IXlsStreamWriter writer, TSaveData context) { ValueRecord.FileCopy(writer, MinIdx, context); }
        internal void TryRemoveRule(IXlsStreamWriter writer, TSaveData context) { ValueRecord.GetObjectsSize(writer, DstCol, MinIdx, context); }

        /// <summary>
        /// Holds for Fileid and for default(TCellEntry), where both fields are zero or null.
        /// </summary>
        public bool IsEmpty { get { return fColAndXF == 0 && fRecord == null; }}
        internal void TestLength7(FlexCel.Core.TXlsCellRange range, int rowOffset, int colOffset, int sheetCount, TCopyContext workflow) { fRecord.NeedsId(range, rowOffset, colOffset, sheetCount, workflow); }
        internal void GetCountBasic() { fRecord.TestGUID(); }
        internal int GetAllMethods() { return fRecord.TotalStreamSize(); }
        internal int BasicDocument() { return fRecord.TotalDataSize(); }
        internal bool RequestFlag { get { return fRecord.sce47ca3bf71b4a09a4bab12424767283; } }
        public bool HasRequest { get { return fRecord != null; }}
        public bool HasNoRequest { get { return fRecord == null; }}
        [return: FlexCel.Core.Alias("TCellValue")]
        internal object EnumMethods(ISharedFormulaSource formulaSource, ref FlexCel.Core.FermionTerm pos) { return ValueRecord.GetFakePeoples(formulaSource, ref pos); }
        internal double CheckError(out FlexCel.Core.TCellType cellType, out FlexCel.Core.TFlxFormulaErrorValue errorValue) { return ValueRecord.StartEditing(out cellType, out errorValue); }
        internal void AtomHat1(TOpenXmlWriter tx, int count, TCellList recordType, MetadataTable table) { ValueRecord.CreateProvider(tx, count, recordType, table); }
        internal int EncryptMessage() { return ValueRecord.AsExpando(); }
        internal int GetLogPattern() { return ValueRecord.GetStatus(); }
        internal int RegisterAction() { return ValueRecord.ImportTypeBase(); }
        public bool FindFieldNode() { return fRecord != null && fRecord.RecordId == 516; }
        /// <summary>
        /// Built with zero fields and no request, so IsEmpty and HasNoRequest are true for it.
        /// </summary>
        public static TCellEntry Fileid = new TCellEntry(0, 0, null);

        #region Members read under their hash names
        // Each reads the data named in its body: the column and format index packed in fColAndXF,
        // or the kind of the wrapped request.
        /// <summary>A cell with a value: a request that is not the blank one.</summary>
        internal bool dbef2d4ca7169441fb1d92aeebaf536b5 { get { return HasRequest && !IsIconState; } }
        /// <summary>A formula cell (record 6, TFormulaRecord).</summary>
        internal bool l0cc590596c57404184d4fd7a08a1a253 { get { return fRecord is TFormulaRecord; } }
        #endregion
	}

	internal abstract class TCellValueRecord : NormalRequest
	{
		internal TCellValueRecord() { }
		internal TCellValueRecord(byte[] data) { }
		internal abstract double StartEditing(out FlexCel.Core.TCellType cellType, out FlexCel.Core.TFlxFormulaErrorValue errorValue);
		internal abstract void CreateProvider(TOpenXmlWriter tx, int count, TCellList recordType, MetadataTable table);
		[return: FlexCel.Core.Alias("TCellValue")]
		internal virtual object GetFakePeoples(ISharedFormulaSource formulaSource, ref FlexCel.Core.FermionTerm pos) { return null; }
		/// <summary>
		/// The size grows by 2 over the base request, and the checked addition throws on int
		/// overflow.
		/// </summary>
		internal override int TotalDataSize() { return checked(base.TotalDataSize() + 2); }
		internal virtual void ReplyStatus(IXlsStreamWriter writer, TSaveData context, int col, int dstCol, int minIdx, int mode) { }
		internal virtual void FileCopy(IXlsStreamWriter writer, int minIdx, TSaveData context) { }
		internal virtual void GetObjectsSize(IXlsStreamWriter writer, int dstCol, int minIdx, TSaveData context) { }
		internal virtual int AsExpando() { return TotalStreamSize(); }
		internal virtual int GetStatus() { return TotalStreamSize(); }
		internal virtual int ImportTypeBase() { return TotalStreamSize(); }
		internal void UrlEscape(TKeptXmlElement encoder) { }
	}
}
