/*
 * LINQ-backed virtual table that keeps its own types when it derives new tables or opens states:
 * derived tables are RefSym2<T>, and states are PutUserData<T>.
 */
using FlexCel.Core; 

namespace FlexCel.Report
{
    internal class RefSym2<T> : TLinqDataTable<T>
    {
        #region Constructors
        public RefSym2(string aName, VirtualDataTable virtualDataTable, System.Linq.IQueryable<T> data)
            : base(aName, virtualDataTable, data)
        {
        }

        public RefSym2(string newName, VirtualDataTable virtualDataTable, System.Linq.IQueryable<T> data, TLinqDataTable<T> origTh, string[] newColNames)
            : base(newName, virtualDataTable, data, origTh, newColNames)
        {
        }
        #endregion

        /// <summary>
        /// Called by the base class whenever it needs a derived table, so results stay
        /// RefSym2&lt;T&gt;.
        /// </summary>
        protected override VirtualDataTable CreateNewDataTable(string newDataTableName, VirtualDataTable oldDataTable, System.Linq.IQueryable<T> newData, TLinqDataTable<T> workingDataTable, string[] newNames)
        {
            return new RefSym2<T>(newDataTableName, oldDataTable, newData, workingDataTable, newNames);
        }

        public override VirtualDataTableState CreateState(string order, TMasterDetailLink[] masterFields, TSplitLink detailFields)
        {
            // The base's Data, Fields and Filters are passed together with the requested order and
            // master/detail links.
            return new PutUserData<T>(this, Data, Fields, Filters, order, masterFields, detailFields);
        }
    }
}
