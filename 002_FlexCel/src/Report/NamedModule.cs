/*
 * LINQ-backed row state created by BulgeData<T>.CreateState; it passes every argument unchanged to
 * TLinqDataTableState<T> and adds no behavior of its own.
 */
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;
using System.Linq;

namespace FlexCel.Report
{
    [RequiresUnreferencedCode("Part of FlexCelReport")]
    [RequiresDynamicCode("Part of FlexCelReport")]
    internal class NamedModule<T>: TLinqDataTableState<T>
    {
        public NamedModule(VirtualDataTable aTableData, IQueryable<T> aData, TLinqFieldDefinitions<T> aFields, string[] aFilters, string aSort, TMasterDetailLink[] aMasterDetailLinks, TSplitLink aSplitLink)
            :base(aTableData, aData, aFields, aFilters, aSort, aMasterDetailLinks, aSplitLink)
        {

        }
    }
}
