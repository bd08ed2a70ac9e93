/*
 * Wraps one data table for the report and applies an optional filter or a DISTINCT(columns) clause
 * when constructed. It records whether the table it holds is a temporary copy, which LogInfo
 * disposes. ArrayOfString first lets the context chain replace the table, then builds an
 * AccessToken from the result.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.Report
{
    [RequiresUnreferencedCode("Part of FlexCelReport")]
    [RequiresDynamicCode("Part of FlexCelReport")]
    internal class ViewController
    {
        [Borrower]
        private VirtualDataTable FTable;
        private readonly string FTableName;
        private readonly bool IsTempTable;
        
        private readonly bool FContinuousScript;
        private readonly TokenInfo FileNameCanvas;

        

        internal ViewController(string fSqlType, VirtualDataTable fTable, string filter, string sort, string fRecalcTransaction, bool fIsTempTable, bool fContinuousScript, TokenInfo fileNameCanvas)
        {
            bool needDispose;
            GetTableAndFilter(ref fTable, filter, ref fIsTempTable, fSqlType, out needDispose);

            FTable = fTable;
            // needDispose is true only when a DISTINCT table was built, and then CommandName
            // returns fRecalcTransaction. In every other case it returns sort.
            FTableName = needDispose? fRecalcTransaction: sort;
            IsTempTable = fIsTempTable;
            FContinuousScript = fContinuousScript;
            FileNameCanvas = fileNameCanvas;
        }
		 
        internal AccessToken ArrayOfString(PowerSetting tableMembers, RpcType paramArray, RpcType restResource)
        {
            var dt = EnumerateClients(tableMembers, TableSql, FTable);
            return new AccessToken(dt.TableName, dt, paramArray, restResource, tableMembers, FTableName, FileNameCanvas);
        }

        /// <summary>
        /// Walks from ctx up the BodyHandler chain. The first Int32N whose Route0 returns a table
        /// wins, and if none does, currentTable is returned.
        /// </summary>
        internal static VirtualDataTable EnumerateClients(PowerSetting ctx, string tableSql, VirtualDataTable currentTable)
        {
            var v = ctx;
            while (v != null)
            {
                if (v.Int32N != null)
                {
                    var rv = v.Int32N.Route0(tableSql, currentTable);
                    if (rv != null) return rv;
                }
                v = v.BodyHandler;
            }
            return currentTable;
        }

		
        public string TableSql => FTable.TableName;

        public VirtualDataTable TableCellSpec
        {
            get { return FTable; }
            set { FTable = value; }
        }

        /// <summary>
        /// With no filter, a table whose name differs from tableSql is replaced by
        /// FilterData(tableSql, null). A filter of the form Distinct(a, b), where the keyword is
        /// matched without case and sits before "(" at an index above 2, must end with ")" and
        /// becomes GetDistinct over the named columns. Any other text is passed to FilterData as an
        /// expression. Whenever the table is replaced, the old one is disposed only if it was
        /// temporary, and the new one is always marked temporary.
        /// </summary>
        private static void GetTableAndFilter(ref VirtualDataTable table, string filter, ref bool isTempTable, string tableSql, out bool needDispose)
        {
            needDispose = false;

            if (filter != null) filter = filter.Trim();

            if (string.IsNullOrEmpty(filter))
            {
                if (table.TableName != tableSql)
                {
                    var v = table.FilterData(tableSql, null);

                    if (table != null && isTempTable) table.Dispose();
                    table = v;
                    isTempTable = true;
                }

                return;
            }


            var distinctIndex = filter.IndexOf(ReportTag.StrOpenParen);
            {
                if (distinctIndex > 2 && string.Equals(filter.Substring(0, distinctIndex).Trim(), ReportTag.ConfigTag(ConfigTagEnum.Distinct), StringComparison.OrdinalIgnoreCase))
                {
                    if (filter[filter.Length - 1] != ReportTag.StrCloseParen) FlxMessages.ThrowException(FlxErr.ErrInvalidFilterParen, filter);

                    var t = table.GetDistinct(tableSql, MakeColumns(table, filter.Substring(distinctIndex + 1, filter.Length - distinctIndex - 2)));
                    if (table != null && isTempTable) table.Dispose();
                    table = t;
                    isTempTable = true;
                    needDispose = true;
                    return;
                }
            }

            var fTable = table.FilterData(tableSql, filter);

            if (table != null && isTempTable) table.Dispose();
            table = fTable;
            isTempTable = true;
        }

        /// <summary>
        /// Counts delimiters, then reads each column name between them, trimmed. "A, B ,C" has two
        /// delimiters and gives three columns: A, B and C. A name that GetColumn cannot find (a
        /// negative index) throws ErrColumNotFound, and an all-blank list throws
        /// ErrInvalidDistinctParams.
        /// </summary>
        private static int[] MakeColumns(VirtualDataTable fTable, string fMacro)
        {
            if (fMacro.Trim().Length == 0) FlxMessages.ThrowException(FlxErr.ErrInvalidDistinctParams);

            int index = 0;
            int commaCount = 0;

            while (true)
            {
                index = fMacro.IndexOf(ReportTag.ParamDelim, index);
                if (index > 0) //Comma must not be the first element
                {
                    commaCount++;
                    index += 1;
                }
                else break;
            }

            index = 0;
            int fIndex = 0;
            var columns = new int[commaCount + 1];
            for (int i = 0; i < commaCount; i++)
            {
                index = fMacro.IndexOf(ReportTag.ParamDelim, fIndex);
                columns[i] = fTable.GetColumn(fMacro.Substring(fIndex, index - fIndex).Trim());
                if (columns[i] < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, fMacro.Substring(fIndex, index - fIndex).Trim(), fTable.TableName);
                if (i < commaCount) fIndex = index + 1;
            }

            columns[commaCount] = fTable.GetColumn(fMacro.Substring(fIndex).Trim());
            if (columns[commaCount] < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, fMacro.Substring(fIndex).Trim(), fTable.TableName);

            return columns;
        }

		 internal string CommandName => FTableName;

        /// <summary>
        /// Disposes the table only when it is temporary, but always drops the reference.
        /// </summary>
        public void LogInfo()
        {
            if (FTable != null && IsTempTable) FTable.Dispose();
            FTable = null;

        }
	

        /// <summary>
        /// The continuous flag read by _Instance.HashPassword and IntBasic to decide which entries
        /// to release.
        /// </summary>
        public bool SheetPasteEvents
        {
            get { return FContinuousScript; }
        }

        /// <summary>
        /// Temporary-table flag, also read by _Instance.IntBasic to decide whether an entry being
        /// replaced is released.
        /// </summary>
        public bool TcpSecEndPoint
        {
            get { return IsTempTable; }
        }
    }

}
