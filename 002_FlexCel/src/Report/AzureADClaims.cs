/*
 * Wraps another VirtualDataTable (Fourth) and passes locale, column and relation queries straight
 * to it, while carrying an int and an object into every state it creates. CreateState first builds
 * the inner table's state and then wraps it in a NoCodec together with the stored number and
 * value. FilterData and GetDistinct wrap the inner table's filtered or distinct result in a new
 * AzureADClaims whose parent is this table, so the number and value carry through those
 * operations.
 */
using System.Globalization;
namespace FlexCel.Report
{
    internal class AzureADClaims : VirtualDataTable
    {
        /// <summary>
        /// Inner table that does the real work. Every override dereferences it, so it must not be
        /// null.
        /// </summary>
        internal VirtualDataTable Fourth;

        internal int BlockedJobs;

        internal object PageSize;

        public AzureADClaims(string name, VirtualDataTable parent, VirtualDataTable data, int number, object value)
            : base(name, parent)
        {
            Fourth = data;
            BlockedJobs = number;
            PageSize = value;
        }

        public override CultureInfo Locale
        {
            get
            {
                return Fourth.Locale;
            }
        }

        /// <summary>
        /// The inner state gets the same sort, master-detail links and split link, so the wrapper
        /// changes neither ordering nor filtering.
        /// </summary>
        public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
        {
            return new NoCodec(this, BlockedJobs, PageSize, Fourth.CreateState(sort, masterDetailLinks, splitLink));
        }

        public override int ColumnCount
        {
            get
            {
                return Fourth.ColumnCount;
            }
        }

        public override int GetColumn(string columnName)
        {
            return Fourth.GetColumn(columnName);
        }

        public override string GetColumnName(int column)
        {
            return Fourth.GetColumnName(column);
        }

        public override string GetColumnCaption(int column)
        {
            return Fourth.GetColumnCaption(column);
        }

        /// <summary>
        /// The new wrapper is built around the inner table's filtered result, not around this
        /// wrapper, and keeps the same BlockedJobs and PageSize.
        /// </summary>
        public override VirtualDataTable FilterData(string name, string rowFilter)
        {
            return new AzureADClaims(name, this, Fourth.FilterData(name, rowFilter), BlockedJobs, PageSize);
        }

        public override VirtualDataTable GetDistinct(string name, int[] columns)
        {
            return new AzureADClaims(name, this, Fourth.GetDistinct(name, columns), BlockedJobs, PageSize);
        }

        public override TRelation GetRelationWith(VirtualDataTable otherTable)
        {
            return Fourth.GetRelationWith(otherTable);
        }
    }
}
