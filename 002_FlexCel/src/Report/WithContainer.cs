/*
 * Wraps another VirtualDataTable (IsDragging) and passes locale, column and relation queries
 * straight to it, while carrying an int into every state it creates. CreateState wraps the inner
 * table's state in a WriterWorkItem with that number. FilterData and GetDistinct wrap the inner
 * result in a new WithContainer whose parent is this table, so the number carries through those
 * operations.
 */
using System.Globalization;
namespace FlexCel.Report
{
    internal class WithContainer : VirtualDataTable
    {
        /// <summary>
        /// Inner table that every override dereferences, so it must not be null.
        /// </summary>
        internal VirtualDataTable IsDragging;

        internal int Warning;

        public WithContainer(string name, VirtualDataTable parent, VirtualDataTable data, int number)
            : base(name, parent)
        {
            IsDragging = data;
            Warning = number;
        }

        public override CultureInfo Locale
        {
            get
            {
                return IsDragging.Locale;
            }
        }

        /// <summary>
        /// The inner state receives the same sort and links, so the wrapper leaves ordering and
        /// filtering to the inner table.
        /// </summary>
        public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
        {
            return new WriterWorkItem(this, Warning, IsDragging.CreateState(sort, masterDetailLinks, splitLink));
        }

        public override int ColumnCount
        {
            get
            {
                return IsDragging.ColumnCount;
            }
        }

        public override int GetColumn(string columnName)
        {
            return IsDragging.GetColumn(columnName);
        }

        public override string GetColumnName(int column)
        {
            return IsDragging.GetColumnName(column);
        }

        public override string GetColumnCaption(int column)
        {
            return IsDragging.GetColumnCaption(column);
        }

        /// <summary>
        /// The new wrapper is built around the inner table's filtered result, not around this
        /// wrapper, and keeps the same Warning value.
        /// </summary>
        public override VirtualDataTable FilterData(string name, string rowFilter)
        {
            return new WithContainer(name, this, IsDragging.FilterData(name, rowFilter), Warning);
        }

        public override VirtualDataTable GetDistinct(string name, int[] columns)
        {
            return new WithContainer(name, this, IsDragging.GetDistinct(name, columns), Warning);
        }

        public override TRelation GetRelationWith(VirtualDataTable otherTable)
        {
            return IsDragging.GetRelationWith(otherTable);
        }
    }
}
