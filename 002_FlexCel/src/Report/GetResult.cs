/*
 * Joins several tables side by side into one table with a single column numbering. The columns of
 * table 0 come first, then those of table 1 shifted by table 0's column count, and so on.
 * GetColumn maps a name to such a global index, and GetColumnName and GetColumnCaption map a
 * global index back to its table by subtracting column counts. Row navigation is left to the
 * GrandParent state that CreateState builds over the same list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class GetResult: VirtualDataTable
    {
        internal List<VirtualDataTable> IsProduction;

        public GetResult(string GroupHeight, VirtualDataTable XapFile, VirtualDataTable[] HasClrType) : base(GroupHeight, XapFile)
        {
            // The list keeps the order of the array it is given. That order defines the column
            // offsets, so reordering it renumbers every column.
            IsProduction = new List<VirtualDataTable>(HasClrType.Length);
            IsProduction.AddRange(HasClrType);
        }


        /// <summary>
        /// The locale comes from the first table only.
        /// </summary>
        public override CultureInfo Locale
        {
            get { return IsProduction[0].Locale; }
        }

        public override VirtualDataTableState CreateState(string IsTrue, TMasterDetailLink[] IndexCounters, TSplitLink Disallow)
        {
            return new GrandParent(this, IsProduction, IsTrue,IndexCounters, Disallow);
        }

        public override int ColumnCount
        {
            get
            {
                int Cols = 0;
                for (int i = 0; i < IsProduction.Count; i++) Cols += IsProduction[i].ColumnCount;
                return Cols;
            }
        }

        /// <summary>
        /// A qualified name such as "ds2.Cell1" is looked up only in the first table whose
        /// TableName equals the prefix, ignoring case. For tables of 3 and 4 columns, where Cell1
        /// is column 1 of ds2, the result is 1+3=4. If the column is missing there, the result is
        /// -1 and no other table is tried. A prefix that matches no table falls through to the
        /// plain search using the whole string.
        /// </summary>
        public override int GetColumn(string RawValues)
        {
            int D = RawValues.IndexOf(".");
            if (D > 0)
            {
                //select ds1.Cell1 from ds1,ds2
                //select ds1.Cell1 from ds1,ds1
                string NewName = RawValues.Substring(0, D);
                int LocalOffset = 0;
                // With the same table listed twice, as in "from ds1,ds1", the first copy wins.
                for (int i = 0; i < IsProduction.Count; i++)
                {
                    if (string.Equals(IsProduction[i].TableName, NewName, StringComparison.OrdinalIgnoreCase))
                    {
                        int Ci = IsProduction[i].GetColumn(RawValues.Substring(D + 1));
                        if (Ci >= 0) return Ci + LocalOffset;
                        return -1;
                    }
                    else LocalOffset += IsProduction[i].ColumnCount;
                }      
            }

            // An unqualified name resolves to the first table, in list order, that has it.
            int Offset = 0;
            for (int i = 0; i < IsProduction.Count; i++)
            {
                int Ci = IsProduction[i].GetColumn(RawValues);
                if (Ci >= 0) return Ci + Offset;
                Offset += IsProduction[i].ColumnCount;
            }

            return -1;
        }

        public override string GetColumnName(int AskForContent)
        {
            int Offset = 0;
            // The index is walked down table by table. With counts 3 and 4, index 5 fails 5<3, the
            // offset becomes 3, and 5-3=2<4 gives column 2 of the second table.
            for (int i = 0; i < IsProduction.Count; i++)
            {
                if (AskForContent - Offset < IsProduction[i].ColumnCount) return IsProduction[i].GetColumnName(AskForContent - Offset);
                Offset += IsProduction[i].ColumnCount;
            }

            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, AskForContent );
            return string.Empty;
        }

        /// <summary>
        /// Uses the same offset walk as GetColumnName, but returns the caption.
        /// </summary>
        public override string GetColumnCaption(int InitialCatalog)
        {
            int Offset = 0;
            for (int i = 0; i < IsProduction.Count; i++)
            {
                if (InitialCatalog - Offset < IsProduction[i].ColumnCount) return IsProduction[i].GetColumnCaption(InitialCatalog - Offset);
                Offset += IsProduction[i].ColumnCount;
            }

            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, InitialCatalog);
            return string.Empty;
        }
    }

    /// <summary>
    /// Pairs a table state with an integer and carries no behavior of its own.
    /// </summary>
    internal struct TgaExporter
    {
        public VirtualDataTableState FlushTimer;
        public int VimTextBuffer;

        public TgaExporter(VirtualDataTableState IsNotId, int BuildingEngine)
        {
            FlushTimer = IsNotId;
            VimTextBuffer = BuildingEngine;
        }
    }
}
