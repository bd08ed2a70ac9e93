/*
 * Presents several tables as one wide table whose columns are those of each inner table laid end
 * to end in list order. A column lookup by name or index is sent to one inner table, shifted by
 * the column counts of the tables before it. Locale comes from the first table, so the list needs
 * at least one entry. Row state is handled by FlexCel.Core.Negotiator, which receives the same
 * list.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
    internal class MixFunction : VirtualDataTable
    {
        #region Variables
        /// <summary>
        /// Inner tables in column order; this order fixes each column's global index.
        /// </summary>
        internal List<VirtualDataTable> ReturnLabel; 
        #endregion

        public MixFunction(string ScriptArgs, VirtualDataTable Scopes, VirtualDataTable[] MovementType)
            : base(ScriptArgs, Scopes)
        {
            ReturnLabel = new List<VirtualDataTable>(MovementType.Length);
            ReturnLabel.AddRange(MovementType);
        }

        public override CultureInfo Locale { get { return ReturnLabel[0].Locale; } }

        public override VirtualDataTableState CreateState(string StartKey, TMasterDetailLink[] Counter8, TSplitLink IsReusable)
        {
            return new FlexCel.Core.Negotiator(this, ReturnLabel, StartKey, Counter8, IsReusable);
        }

        public override int ColumnCount
        {
            get
            {
                int Result = 0;
                for (int i = 0; i < ReturnLabel.Count; i++)
                {
                    Result += ReturnLabel[i].ColumnCount;
                }
                return Result;
            }
        }

        /// <summary>
        /// A name with a dot after its first character is tried first as Table.Column. The first
        /// table whose name matches case-insensitively is searched for the rest, and a miss there
        /// returns -1 without trying other tables. If no table name matches, the whole name is
        /// searched in each table in turn. With table A of 3 columns and table B of 2, B.Qty at B's
        /// index 1 returns 1 + 3 = 4.
        /// </summary>
        public override int GetColumn(string IsInUpdate)
        {
            int DotPos = IsInUpdate.IndexOf(".");
            if (DotPos > 0)
            {
                string TableName = IsInUpdate.Substring(0, DotPos);
                int TableOffset = 0;
                for (int i = 0; i < ReturnLabel.Count; i++)
                {
                    if (String.Equals(ReturnLabel[i].TableName, TableName, StringComparison.OrdinalIgnoreCase))
                    {
                        int TableColumn = ReturnLabel[i].GetColumn(IsInUpdate.Substring(DotPos + 1));
                        if (TableColumn >= 0)
                            return TableColumn + TableOffset;

                        return -1;
                    }
                    else
                        TableOffset += ReturnLabel[i].ColumnCount;
                }
            }

            int Offset = 0;
            for (int i = 0; i < ReturnLabel.Count; i++)
            {
                int Column = ReturnLabel[i].GetColumn(IsInUpdate);
                if (Column >= 0)
                    return Column + Offset;

                Offset += ReturnLabel[i].ColumnCount;
            }
            return -1;
        }

        /// <summary>
        /// Finds the table that holds the global index by subtracting earlier column counts, so
        /// index 4 in the layout above maps to B's index 1. A negative index reaches the first
        /// table unchanged, and an index at or past the total throws.
        /// </summary>
        public override string GetColumnName(int ParentControls)
        {
            int Offset = 0;
            for (int i = 0; i < ReturnLabel.Count; i++)
            {
                if (ParentControls - Offset < ReturnLabel[i].ColumnCount)
                {
                    return ReturnLabel[i].GetColumnName(ParentControls - Offset);
                }

                Offset += ReturnLabel[i].ColumnCount;
            }

            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, ParentControls);
            return string.Empty;
        }

        /// <summary>
        /// Uses the same index mapping as GetColumnName.
        /// </summary>
        public override string GetColumnCaption(int SubscriptionId)
        {
            int Offset = 0;
            for (int i = 0; i < ReturnLabel.Count; i++)
            {
                if (SubscriptionId - Offset < ReturnLabel[i].ColumnCount)
                {
                    return ReturnLabel[i].GetColumnCaption(SubscriptionId - Offset);
                }

                Offset += ReturnLabel[i].ColumnCount;
            }

            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, SubscriptionId);
            return string.Empty;
        }
    }
}
