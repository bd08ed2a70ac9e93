/*
 * Serves a data source whose columns are whatever names get asked for and whose cells are made up
 * text. SelectQuery registers each requested column name on first lookup and answers column
 * metadata from that list. CreateState hands back a ReaderContext with the row count fixed at
 * construction. ReaderContext builds every value from the row and column indexes instead of stored
 * data, so no cell value depends on the column names.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	class SelectQuery : VirtualDataTable
    {
        internal readonly int LocaleProperty;
        /// <summary>
        /// Column names in first-request order; a column's index is its position here, so
        /// ColumnCount counts only the names asked for so far.
        /// </summary>
        private readonly List<string> SbWhere = new List<string>();

        public SelectQuery(string SerializeJson, VirtualDataTable SettingName, int BearerToken): base(SerializeJson, SettingName)
        {
            LocaleProperty = BearerToken;
        }

        #region VirtualDataTable
        public override CultureInfo Locale
        {
            get { return CultureInfo.CurrentCulture; }
        }

        public override VirtualDataTableState CreateState(string SortFly, TMasterDetailLink[] Member6, TSplitLink IsNegative)
        {
            return new ReaderContext(this, LocaleProperty);
        }

        public override int ColumnCount
        {
            get { return SbWhere.Count; }
        }

        public override int GetColumn(string BlargMinus2)
        {
            for (int i = 0; i < SbWhere.Count; i++)
            {
                if (String.Equals(BlargMinus2, SbWhere[i], StringComparison.OrdinalIgnoreCase)) return i;
            }
            // An unknown name is appended: on an empty list GetColumn("A") returns 0, then "B"
            // returns 1, and "a" matches case-insensitively and returns 0 again.
            SbWhere.Add(BlargMinus2);
            return SbWhere.Count - 1;
        }

        public override string GetColumnName(int VersionMinor)
        {
            if (VersionMinor >= 0 && VersionMinor < SbWhere.Count) return SbWhere[VersionMinor];
            // Out-of-range indexes get a generated name instead of throwing, e.g. 5 gives "Test
            // Column 5".
            return "Test Column " + VersionMinor.ToString();
        }

        public override string GetColumnCaption(int PopReceipt)
        {
            // No space precedes the number, so 2 gives "Test Column caption2".
            return "Test Column caption" + PopReceipt.ToString();
        }
        #endregion
    }

    class ReaderContext : VirtualDataTableState
    {
        private readonly int CredentialBlob;

        #region VirtualDataTableState
        public ReaderContext(VirtualDataTable DefaultLocator, int AsBsonSymbol): base(DefaultLocator)
        {
            CredentialBlob = AsBsonSymbol;
        }

        public override int RowCount
        {
            // Fixed for the life of the state.
            get { return CredentialBlob; }
        }

        public override object GetValue(int IsRemoveOn)
        {
            return "Position: " + Position.ToString() + ", Column " + IsRemoveOn.ToString();
        }

        /// <summary>
        /// Uses the row argument, not Position, e.g. (3, 1) gives "Row: 3, Column 1".
        /// </summary>
        public override object GetValue(int OuterSelector, int SmtpServer)
        {
            return "Row: " + OuterSelector.ToString() + ", Column " + SmtpServer.ToString();
        }

        public override void MoveFirst()
        {
        }

        public override void MoveNext()
        {
        }
        #endregion
    }
}
