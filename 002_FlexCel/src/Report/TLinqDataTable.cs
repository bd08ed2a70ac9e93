/*
 * Provides a LINQ-backed report table whose derived tables and cursor states use its own types. It
 * adds no data handling of its own beyond the base classes it forwards to.
 */
using System;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.Report
{
    /// <summary>
    /// Internal DataTable that holds a copy of a linq query and its fields.
    /// </summary>
    /// <typeparam name="T">Type of objects in the linq query.</typeparam>
    internal class PluginFixture<T>: TLinqDataTable<T>
    {
        public PluginFixture(string tableName, VirtualDataTable createdBy, IQueryable<T> data)
            :base(tableName, createdBy, data)
        {
        }

        public PluginFixture(string tableName, VirtualDataTable createdBy, IQueryable<T> data, TLinqDataTable<T> source, string[] filters)
            :base(tableName, createdBy, data, source, filters)
        {
        }

        /// <summary>
        /// Returning this same class keeps tables derived from this one, with their filters, on
        /// PluginFixture and its CreateState.
        /// </summary>
        protected override VirtualDataTable CreateNewDataTable(string tableName, VirtualDataTable createdBy, IQueryable<T> data, TLinqDataTable<T> source, string[] filters)
        {
            return new PluginFixture<T>(tableName, createdBy, data, source, filters);
        }

        public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
        {
            // Each call builds a new state from the query, field definitions and filters held by
            // the base table, plus the sort and links given here.
            return new MongoUser<T>(this, Data, Fields, Filters, sort, masterDetailLinks, splitLink);
        }
    }

    /// <summary>
    /// Adds nothing to TLinqDataTableState; all cursor work comes from the base constructor and
    /// members.
    /// </summary>
    internal class MongoUser<T> : TLinqDataTableState<T>
    {
        public MongoUser(VirtualDataTable tableData, IQueryable<T> data, TLinqFieldDefinitions<T> fields, string[] filters, string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
            : base(tableData, data, fields, filters, sort, masterDetailLinks, splitLink)
        {
        }
    }
}
