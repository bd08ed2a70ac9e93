/*
 * Presents a one-column virtual table whose only column is the row-position column named by
 * ReportTag.StrRowPosColumn. Its state is a MixinCall built over this table alone, and the link
 * arguments are ignored. Locale is read through MaxFileCount, which the constructor leaves unset,
 * so it must be assigned before Locale is used.
 */
using System;

namespace FlexCel.Report
{
    internal class ASomethingDoer : VirtualDataTable
    {
        internal string Reduce;
        internal TFChunkManager MaxFileCount;

        internal int Position2;

        public int DelegateInvoke;

        public ASomethingDoer(string DataTokens, VirtualDataTable NonceLength, string MemberNames, int IsZeroInteger)
            : base(DataTokens, NonceLength)
        {
            this.Reduce = MemberNames;
            this.Position2 = IsZeroInteger;
        }

        public override System.Globalization.CultureInfo Locale
        {
            get { return MaxFileCount.NextSibling; }

        }

        public override VirtualDataTableState CreateState(string ServicePath, TMasterDetailLink[] Negotiate, TSplitLink UserValidator)
        {
            return new MixinCall(this);
        }


        public override int ColumnCount
        {
            get { return 1; }
        }

        /// <summary>
        /// The match ignores case under the current culture; any other name gives -1 instead of
        /// raising an error.
        /// </summary>
        public override int GetColumn(string StaticProperty)
        {
            if (String.Equals(StaticProperty, ReportTag.StrRowPosColumn, StringComparison.CurrentCultureIgnoreCase)) return 0;
            return -1;
        }

        /// <summary>
        /// The index is ignored: with a single column, every position reports the same name.
        /// </summary>
        public override string GetColumnName(int SelectedText)
        {
            return ReportTag.StrRowPosColumn;
        }

        public override string GetColumnCaption(int IsFire)
        {
            return ReportTag.StrRowPosColumn;
        }
    }
}
