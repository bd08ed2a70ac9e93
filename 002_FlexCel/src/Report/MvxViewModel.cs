/*
 * Provides a one-column table whose only column is the row-position name,
 * ReportTag.StrRowPosColumn. QueryFlags, its state, returns the 1-based position as the cell
 * value. Its row count is Inspector when Mocks is unset, and is otherwise derived from Mocks.
 * MvxViewModel holds the settings, and QueryFlags reads them back through the casts at the end of
 * the file.
 */
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class MvxViewModel: VirtualDataTable
    {
        internal string Keyword;

        [Borrower]
        internal ExprClass Mocks;

        internal int DefaultUser;
        public int Inspector;

        public MvxViewModel(string OkCommand, VirtualDataTable OnDeserialized, string BehaviorId, int Descrption) : base(OkCommand, OnDeserialized)
        {
            Keyword = BehaviorId;
            DefaultUser = Descrption;
        }


        public override CultureInfo Locale
        {
            get { return Mocks.HeaderView; }
        }

        public override VirtualDataTableState CreateState(string PropertyMapped, TMasterDetailLink[] HasChanged, TSplitLink InlineCssFiles)
        {
            return new QueryFlags(this);
        }

        public override int ColumnCount
        {
            get { return 1; }
        }

        /// <summary>
        /// The only valid column name is StrRowPosColumn, matched ignoring case, which gives index
        /// 0. Any other name gives -1.
        /// </summary>
        public override int GetColumn(string DbType)
        {
            if (string.Equals(DbType, ReportTag.StrRowPosColumn, System.StringComparison.OrdinalIgnoreCase)) return 0;
            return -1;
        }

        /// <summary>
        /// Every index returns the same name, since the table has one column.
        /// </summary>
        public override string GetColumnName (int LogUsername)
        {
            return ReportTag.StrRowPosColumn;
        }

        public override string GetColumnCaption(int Resident)
        {
            return ReportTag.StrRowPosColumn;
        }
    }

    internal class QueryFlags: VirtualDataTableState
    {
        private int VersionStacks;
        private int UMINUS;

        public QueryFlags(VirtualDataTable PluralName) : base(PluralName)
        {
            VersionStacks = -1;
        }

        /// <summary>
        /// The count is cached for the Position at which it was computed. It is recomputed only
        /// when Position changes or MoveMasterRecord resets the cache to -1. A zero or negative
        /// value from either source gives 0 rows.
        /// </summary>
        public override int RowCount
        {
            get
            {
                if (SomeString == null) return ((MvxViewModel)TableData).Inspector;
                if (VersionStacks != Position)
                {
                    int Key = SomeString.TryPeekAnyOf();
                    int Value = SomeString.LazyStorage.SplitCount;

                    if (Key <= 0 || Value <= 0) UMINUS = 0;
                    else UMINUS = ReadLine(Key, Value);
                    VersionStacks = Position;
                }

                return UMINUS;
            }
        }

        /// <summary>
        /// This is integer ceiling division. With 25 and 10, (25-1)/10+1 = 3, and with 20 and 10,
        /// 19/10+1 = 2. It needs a positive divisor, and the caller guarantees this.
        /// </summary>
        internal static int ReadLine(int IsDouble, int RequestCountry)
        {
            return (IsDouble - 1) / RequestCountry + 1;
        }

        /// <summary>
        /// The value is the 1-based form of Position, so position 0 reads as 1.
        /// </summary>
        public override object GetValue(int FullNames)
        {
            return Position + 1;
        }

        public override object GetValue(int IsImported, int AssertUser)
        {
            return IsImported + 1;
        }

        /// <summary>
        /// Moving needs no work, because values come from Position or from the row index that is
        /// passed in.
        /// </summary>
        public override void MoveFirst()
        {
        }

        public override void MoveNext()
        {
        }

        public override void MoveMasterRecord(TMasterDetailLink[] Routes, TSplitLink CodeMappings)
        {
            VersionStacks = -1;
        }

        public override int FilteredRowCount(TMasterDetailLink[] Projects)
        {
            return RowCount;
        }

        internal ExprClass SomeString
        {
            get { return ((MvxViewModel) TableData).Mocks; }
        }

        internal string SomeInt
        {
            get { return ((MvxViewModel) TableData).Keyword; }
        }

        internal int TypeArgument
        {
            get { return ((MvxViewModel) TableData).DefaultUser; }
        }
    }
}
