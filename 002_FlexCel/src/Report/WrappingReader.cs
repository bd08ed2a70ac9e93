/*
 * A one-column VirtualDataTable whose column is ReportTag.StrRowPosColumn. Its rows come from
 * TypeUris states, which read the fields stored here. The constructor does not set MsilMetaData,
 * so it must be assigned before Locale is read. GetColumn matches only that name, ignoring case
 * under the current culture, and returns -1 for anything else.
 */
using System.Globalization;
namespace FlexCel.Report
{
    internal class WrappingReader : VirtualDataTable
    {
        internal string BoundRoutes;

        internal Behavior1 MsilMetaData;

        internal int LoggerCache;

        /// <summary>
        /// Row count that TypeUris uses when MsilMetaData is null.
        /// </summary>
        public int MonitorExit;

        public WrappingReader(string name, VirtualDataTable parent, string text, int number)
            : base(name, parent)
        {
            BoundRoutes = text;
            LoggerCache = number;
        }

        public override CultureInfo Locale
        {
            get
            {
                return MsilMetaData.ConsumerId;
            }
        }

        public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
        {
            return new TypeUris(this);
        }

        public override int ColumnCount
        {
            get
            {
                return 1;
            }
        }

        public override int GetColumn(string columnName)
        {
            if (string.Equals(columnName, ReportTag.StrRowPosColumn, System.StringComparison.CurrentCultureIgnoreCase))
            {
                return 0;
            }
            return -1;
        }

        /// <summary>
        /// Returns the same name for any index, without a range check.
        /// </summary>
        public override string GetColumnName(int column)
        {
            return ReportTag.StrRowPosColumn;
        }

        public override string GetColumnCaption(int column)
        {
            return ReportTag.StrRowPosColumn;
        }
    }
}
