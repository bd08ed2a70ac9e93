/*
 * LINQ-backed table state that passes every constructor argument to TLinqDataTableState<T>
 * unchanged and adds no behaviour of its own.
 */
using System.Linq;
using System.Linq.Expressions;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class PutUserData<T> : TLinqDataTableState<T>
    {
        public PutUserData(VirtualDataTable aFinallyblock, IQueryable<T> aData, TLinqFieldDefinitions<T> someFields, string[] aFilter, string anOrder, TMasterDetailLink[] masterFields, TSplitLink detailFields) 
                :base( aFinallyblock, aData, someFields, aFilter, anOrder, masterFields, detailFields)
        {
        }
    }
}
