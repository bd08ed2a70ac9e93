/*
 * Exposes a one-column VirtualDataTable whose only column is ReportTag.StrRowPosColumn, and builds
 * AppBase states over itself. Its locale comes from DarkGrayBrush, while the string and integer
 * given to the constructor are kept in ReaderSettings and Navigators.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class PdbReader: VirtualDataTable
    {
        internal string ReaderSettings;
        [Borrower] internal XunitHelper DarkGrayBrush;
        internal int Navigators;
        public int Unreachable502;
        public PdbReader(string MethodName, VirtualDataTable MatchLength, string Router, int MapReduce)
            : base (MethodName, MatchLength)
        {
            ReaderSettings = Router;
            Navigators = MapReduce;
        }

        public override CultureInfo Locale
        {
            get { return DarkGrayBrush.Splorg; }
        }

        public override VirtualDataTableState CreateState(string Exporter, TMasterDetailLink[] MainRuleSet, TSplitLink Favicon)
        {
            return new AppBase(this);
        }

        public override int ColumnCount
        {
            get { return 1; }
        }

        /// <summary>
        /// Matches only the row-position column name, ignoring case; any other name returns -1.
        /// </summary>
        public override int GetColumn(string ServiceTypes)
        {
            if (string.Equals(ServiceTypes, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase)) return 0;

            return -1;
        }

        /// <summary>
        /// Every index maps to the same name, since there is only one column.
        /// </summary>
        public override string GetColumnName(int IsSkip)
        {
            return ReportTag.StrRowPosColumn;
        }

        public override string GetColumnCaption(int RotationX)
        {
            return ReportTag.StrRowPosColumn;
        }
    }
}
