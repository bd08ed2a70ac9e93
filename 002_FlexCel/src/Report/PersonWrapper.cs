/*
 * Joins several tables side by side into one: its columns are the columns of each inner table in
 * list order, numbered consecutively, and its locale is that of the first table. A column name can
 * be qualified as Table.Column to pick a specific inner table, and an unqualified name goes to the
 * first table that knows it. Global indexes are mapped to a table and a local index by subtracting
 * the column counts of the tables before it. CreateState hands the whole list to a PrepareFlags
 * state.
 */
#pragma warning disable 1591

using FlexCel.Core;
using System.Collections.Generic;
using System.Globalization;
using System;

namespace FlexCel.Report
{
    /// <summary>
    /// This data table allows to show in one report several single datatables, for example, an object with one to one relations to others.
    /// Example: A order object that has a hasone relation with an address object.
    /// </summary>
    internal class PersonWrapper : VirtualDataTable
    {
        /// <summary>
        /// The inner tables in the order their columns are laid out; this order defines every
        /// global column index.
        /// </summary>
        internal List<VirtualDataTable> ServerInstance;

        public PersonWrapper(string ParsedOperator, VirtualDataTable MergeLayerDown, VirtualDataTable[] ExplicitHeight)
            :base(ParsedOperator, MergeLayerDown)
        {
            ServerInstance = new List<VirtualDataTable>(ExplicitHeight.Length);
            ServerInstance.AddRange(ExplicitHeight);
        }

        public override CultureInfo Locale
        {
            // An empty list makes this throw ArgumentOutOfRangeException.
            get { return ServerInstance[0].Locale; }
        }

        public override VirtualDataTableState CreateState(string MessageVersion, TMasterDetailLink[] StartTags, TSplitLink CacheHits)
        {
            return new FlexCel.Core.PrepareFlags(this, ServerInstance, MessageVersion, StartTags, CacheHits);
        }

        #region Methods
        public override int ColumnCount
        {
            get
            {
                // The sum of the inner column counts, recomputed on every call.
                int ColumnCount = 0;
                for (int i = 0; i < ServerInstance.Count; i++)
                {
                    ColumnCount += ServerInstance[i].ColumnCount;
                }
                return ColumnCount;
            }
        }

        public override int GetColumn(string NameSuffix)
        {
            // A dot after the first character marks a qualified name; only the first dot splits
            // it, so "Order.Address.Zip" looks up "Address.Zip" in the table named Order.
            int p1 = NameSuffix.IndexOf(".");
            if (p1 > 0)
            {
                string TableName = NameSuffix.Substring(0, p1);
                int CurrentIndex = 0;
                for (int i = 0; i < ServerInstance.Count; i++)
                {
                    // Table names match ignoring case, and once the named table is found its
                    // answer is final, even -1. Example: with inner tables of 3 and 4 columns,
                    // "B.x" at local ordinal 1 of the second table gives 3 + 1 = 4.
                    if (string.Equals(ServerInstance[i].TableName, TableName, StringComparison.OrdinalIgnoreCase))
                    {
                        int Result = ServerInstance[i].GetColumn(NameSuffix.Substring(p1 + 1));
                        if (Result >= 0) return Result + CurrentIndex;
                        return -1;
                    }
                    CurrentIndex += ServerInstance[i].ColumnCount;
                }
            }

            // Used when there is no dot, or no table has that name: each table is searched for the
            // full name, and the first match is offset by the columns of the tables before it.
            int CurrentIndex2 = 0;
            for (int i = 0; i < ServerInstance.Count; i++)
            {
                int Result = ServerInstance[i].GetColumn(NameSuffix);
                if (Result >= 0) return Result + CurrentIndex2;
                CurrentIndex2 += ServerInstance[i].ColumnCount;
            }
            return -1;
        }

        public override string GetColumnName(int TokenIssuer)
        {
            int CurrentIndex = 0;
            for (int i = 0; i < ServerInstance.Count; i++)
            {
                // Subtracting the columns already passed turns the global index into a local one.
                // Example: with counts 3 and 4, index 5 skips the first table (5 >= 3) and becomes
                // local index 2 in the second; a negative index reaches the first table unchanged.
                if (TokenIssuer - CurrentIndex < ServerInstance[i].ColumnCount)
                {
                    return ServerInstance[i].GetColumnName(TokenIssuer - CurrentIndex);
                }
                CurrentIndex += ServerInstance[i].ColumnCount;
            }
            // Reached when the index is at or past the total column count.
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, TokenIssuer);
            return string.Empty;
        }

        public override string GetColumnCaption(int HasOverloads)
        {
            int CurrentIndex = 0;
            for (int i = 0; i < ServerInstance.Count; i++)
            {
                if (HasOverloads - CurrentIndex < ServerInstance[i].ColumnCount)
                {
                    return ServerInstance[i].GetColumnCaption(HasOverloads - CurrentIndex);
                }
                CurrentIndex += ServerInstance[i].ColumnCount;
            }
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, HasOverloads);
            return string.Empty;
        }
        #endregion
    }
}
