/*
 * Joins several tables side by side into one wide table. Its columns are each table's columns in
 * list order, so a table's columns start after the total column count of the tables before it.
 * Name lookups accept "Table.Field" to pick a table, or a bare name that the first table owning it
 * resolves. Row states come from HiResTimer, which gets the same table list.
 */
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;
using System.Globalization;
using System.Collections.Generic;

namespace FlexCel.Report
{
    internal class DockLayout: VirtualDataTable
    {
        /// <summary>
        /// The joined tables in column order; the list is new, but the table objects are the ones
        /// passed to the constructor.
        /// </summary>
        internal List<VirtualDataTable> Epsilon;

        public DockLayout(string aTableName, VirtualDataTable aCreatedBy, VirtualDataTable[] aTables)
            : base(aTableName, aCreatedBy)
        {
            Epsilon = new List<VirtualDataTable>(aTables.Length);
            Epsilon.AddRange(aTables);
        }

        public override CultureInfo Locale { get { return Epsilon[0].Locale; } }

        public override VirtualDataTableState CreateState(string aSort, TMasterDetailLink[] aMasterDetailLinks, TSplitLink aSplitLink)
        {
            return new FlexCel.Core.HiResTimer(this, Epsilon, aSort, aMasterDetailLinks, aSplitLink);
        }

        public override int ColumnCount
        {
            get
            {
                int Result = 0;
                for (int i = 0; i < Epsilon.Count; i++)
                {
                    Result += Epsilon[i].ColumnCount;
                }
                return Result;
            }
        }

        /// <summary>
        /// Qualified example: with tables A (3 columns) and B (2 columns), "B.Total", where Total
        /// is B's column 1, returns 3 + 1 = 4. A dot at position 0 is not taken as a qualifier.
        /// </summary>
        public override int GetColumn(string aColumnName)
        {
            int j = aColumnName.IndexOf(".", System.StringComparison.Ordinal);
            if (j > 0)
            {
                string TName = aColumnName.Substring(0, j);
                int SchemaOffset = 0;
                for (int i = 0; i < Epsilon.Count; i++)
                {
                    if (string.Equals(Epsilon[i].TableName, TName, System.StringComparison.OrdinalIgnoreCase))
                    {
                        int FieldOrder = Epsilon[i].GetColumn(aColumnName.Substring(j + 1));
                        // Once the table name matches, a missing field returns -1 at once, with no
                        // fallback to the bare-name search.
                        if (FieldOrder >= 0)
                            return FieldOrder + SchemaOffset;
                        else
                            return -1;
                    }
                    SchemaOffset += Epsilon[i].ColumnCount;
                }
            }

            // This is reached when there is no dot or no table has that name; the whole text, dot
            // included, is then tried against each table and the first hit wins.
            int Offset = 0;
            for (int i = 0; i < Epsilon.Count; i++)
            {
                int n = Epsilon[i].GetColumn(aColumnName);
                if (n >= 0)
                    return n + Offset;
                Offset += Epsilon[i].ColumnCount;
            }

            return -1;
        }

        /// <summary>
        /// Subtracts each table's column count until the index falls inside one table. With A (3)
        /// and B (2), index 4 maps to B's column 1, and an index of 5 or more reaches the error.
        /// </summary>
        public override string GetColumnName(int aColumnIndex)
        {
            int Offset = 0;
            for (int i = 0; i < Epsilon.Count; i++)
            {
                if ((aColumnIndex - Offset) < Epsilon[i].ColumnCount)
                    return Epsilon[i].GetColumnName(aColumnIndex - Offset);
                Offset += Epsilon[i].ColumnCount;
            }
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, aColumnIndex); return string.Empty;
        }

        public override string GetColumnCaption(int aColumnIndex)
        {
            int Offset = 0;
            for (int i = 0; i < Epsilon.Count; i++)
            {
                if ((aColumnIndex - Offset) < Epsilon[i].ColumnCount)
                    return Epsilon[i].GetColumnCaption(aColumnIndex - Offset);
                Offset += Epsilon[i].ColumnCount;
            }
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, aColumnIndex); return string.Empty;
        }

        /// <summary>
        /// The map id is the table's position in the list; the result is the column count of all
        /// earlier tables plus aColumn. Ids outside the list go to the base implementation.
        /// </summary>
        public override int GetFullDataSetColumn(int aColumn, int aMapId)
        {
            if (aMapId < 0 || aMapId >= Epsilon.Count) return base.GetFullDataSetColumn(aColumn, aMapId);

            int Result = 0;
            for (int i = 0; i < aMapId; i++)
            {
                Result += Epsilon[i].ColumnCount;
            }

            return Result + aColumn;
        }

        public override int FullDataSetColumnCount(int aMapId)
        {
            if (aMapId < 0 || aMapId >= Epsilon.Count) return base.FullDataSetColumnCount(aMapId);
            return Epsilon[aMapId].ColumnCount;
        }

        /// <summary>
        /// Returns -1 for a null or empty name and the index of the first case-insensitive match
        /// otherwise; it raises an internal error when no table matches.
        /// </summary>
        public override int GetFullDataSetMapId(string aTableName)
        {
            if (string.IsNullOrEmpty(aTableName)) return -1;

            for (int i = 0; i < Epsilon.Count; i++)
            {
                if (string.Equals(Epsilon[i].TableName, aTableName, System.StringComparison.OrdinalIgnoreCase)) return i;
            }

            FlxMessages.ThrowException(FlxErr.ErrInternal); return -1;
        }
    }
}
