/*
 * Record type chosen from raw bytes, which registers itself with a different loader list depending
 * on the load path that calls it.
 */
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
    internal class MessageBus : FlexCel.Core.LeafDimCon
    {
        protected MessageBus(int id, byte[] data) : base(id, data)
        {
        }

        /// <summary>
        /// Data shorter than 14 bytes gives a plain MessageBus, and the length check guards the
        /// read of byte 12. Otherwise byte 12 is read as a ChildSource: only Opassign yields a
        /// FieldRVATable, and every other value, unknown ones included, yields a MessageBus.
        /// </summary>
        internal static UserModel GetFFuncType(int id, byte[] data)
        {
            if (data.Length < 14)
            {
                return new MessageBus(id, data);
            }
            switch ((ChildSource)data[12])
            {
                case ChildSource.Opassign:
                    return new FieldRVATable(id, data);
                case ChildSource.KnownLayer:
                    return new MessageBus(id, data);
                case ChildSource.Checkpoints:
                    return new MessageBus(id, data);
                case ChildSource.MultiplyRole:
                    return new MessageBus(id, data);
                default:
                    return new MessageBus(id, data);
            }
        }

        /// <summary>
        /// EndingDailyAt adds this record to loader.RuntimeVersion, while FormatLines below adds it
        /// to its own loader's NodesPool.
        /// </summary>
        internal override void EndingDailyAt(StringSeq loader, TRecalcIdRecord globals)
        {
            loader.RuntimeVersion.AddProfileArgs(this);
        }

        internal override void FormatLines(BrowserFixture loader, ThrowUtil sheet, TChartFontIndexRecord stream, ref ChildClass lastRecord)
        {
            loader.NodesPool.AddProfileArgs(this);
        }
    }
}
