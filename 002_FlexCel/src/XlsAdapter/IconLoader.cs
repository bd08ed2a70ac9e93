/*
 * Wraps one record list that can be copied through a copy context, written to an xls stream writer
 * and measured.
 */
namespace FlexCel.XlsAdapter
{
    internal class IconLoader
    {
        internal TRecordList RegularLog;
        public IconLoader()
        {
            RegularLog = new TRecordList();
        }

        #region Members
        internal IconLoader CompoundTest(TCopyContext copyContext)
        {
            IconLoader a = new IconLoader();
            a.RegularLog.TestWithin(RegularLog, copyContext);
            return a;
        }
        internal void FirstActions(IXlsStreamWriter writer, TSaveData saveData)
        {
            RegularLog.SimpleType(writer, saveData, 0);
        }

        internal int EventProcessed()
        {
            // Narrows the list's size member to int with a checked conversion, so a value above
            // int.MaxValue throws OverflowException instead of being truncated.
            return checked((int)RegularLog.e279926d871864f6eb4fb720e18169eed);
        }
        #endregion Members
    }
}
