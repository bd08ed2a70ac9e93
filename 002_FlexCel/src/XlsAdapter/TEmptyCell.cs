/*
 * Empty cell used as a single shared instance: the constructor is private and OldToNew holds the
 * instance. It writes nothing on the plain stream path or the XML path. The other writer methods
 * emit only header values and an identifier from TSaveData.WriteRID.
 */
namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Singleton cell that reports itself as empty; DoCopy returns the shared instance instead
    /// of a copy.
    /// </summary>
    internal sealed class TEmptyCell : TCellValueRecord
    {
        private TEmptyCell()
        {
        }

        internal override int RecordId
        {
            get
            {
                return 513;
            }
        }

        internal override byte AwaitResult()
        {
            return 1;
        }

        internal override double StartEditing(out FlexCel.Core.TCellType t, out FlexCel.Core.TFlxFormulaErrorValue lastErrorval)
        {
            t = FlexCel.Core.TCellType.Empty;
            lastErrorval = (FlexCel.Core.TFlxFormulaErrorValue)255;
            return 0;
        }

        internal override void ReplyStatus(IXlsStreamWriter badges, TSaveData timer, int possibleDec, int receivePrefix, int loginB, int chunkHash)
        {
            // Writes a header with id 190 and length chunkHash minus 4. It then writes one 32-bit
            // value with possibleDec in the low 16 bits and receivePrefix in the high 16 bits, so
            // 3 and 5 give 0x00050003.
            badges.MakeVariable(190, (ushort)(chunkHash - 4));
            badges.SetReadRole((ushort)possibleDec + (((uint)(ushort)receivePrefix) << 16));
            badges.ExpandNodes(timer.WriteRID(loginB));
        }


        internal override void FileCopy(IXlsStreamWriter stack, int position, TSaveData messageEnum)
        {
            stack.ExpandNodes(messageEnum.WriteRID(position));
        }

        internal override void GetObjectsSize(IXlsStreamWriter vertCount, int sizeOfBaseRecord, int clientUserTable, TSaveData stack)
        {
            // BuildPartial runs on the size before anything is written to the stream.
            TIndexChecks.BuildPartial(sizeOfBaseRecord);

            vertCount.ExpandNodes(stack.WriteRID(clientUserTable));
            vertCount.ExpandNodes((ushort)sizeOfBaseRecord);
        }

        /// <summary>
        /// An empty cell has no value bytes, so nothing is written here.
        /// </summary>
        internal override void SaveToStream(IXlsStreamWriter result, TSaveData obj, int newCount)
        {
        }

        internal override int AsExpando()
        {
            // The expanded size is the same as the stream size.
            return TotalStreamSize();
        }

        internal override int GetStatus()
        {
            return 2;
        }


        internal override int ImportTypeBase()
        {
            return 4;
        }

        internal override void CreateProvider(TOpenXmlWriter scanCode, int index, TCellList nodeClosed, MetadataTable render)
        {
        }

        protected override TBaseRecord DoCopy(TCopyContext workflow)
        {
            return this;
        }


        public static TEmptyCell OldToNew = new TEmptyCell();

    }


}
