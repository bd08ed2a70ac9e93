using System.Linq;
using FlexCel.Core;

namespace FlexCel.Report
{
/// <summary>
/// A VirtualDataTableState for a TLinqDataTable.
/// </summary>
/// <typeparam name="T">The item type of the linq collection.</typeparam>
internal class TDerivedClass<T>: TLinqDataTableState<T>
   {
   /// <summary>
   /// Adds no behavior. All work is done by the TLinqDataTableState base.
   /// </summary>
   public TDerivedClass(VirtualDataTable aTableData, System.Linq.IQueryable<T> aData, TLinqFieldDefinitions<T> aFields, string[] aFilters, string aSort, TMasterDetailLink[] aMasterDetailLinks, TSplitLink aSplitLink): base(aTableData, aData, aFields, aFilters, aSort, aMasterDetailLinks, aSplitLink)
      {
      }

   }
}
