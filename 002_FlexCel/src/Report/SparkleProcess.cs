/*
 * Specializes a TLinqDataTable so each state it creates is a TDerivedClass over the table's Data,
 * Fields and Filters, together with the caller's sort and links.
 */
namespace FlexCel.Report
{

using System.Linq;

/// <summary>
/// A TLinqDataTable whose states are <see cref="TDerivedClass{T}"/> objects.
/// </summary>  
/// <typeparam name="T">The item type of the linq collection.</typeparam>
internal class SparkleProcess<T>: TLinqDataTable<T>
   {
   public SparkleProcess(string aTableName, VirtualDataTable aCreatedBy, IQueryable<T> aData): base(aTableName, aCreatedBy, aData)
	   {
	   }

   public SparkleProcess(string aTableName, VirtualDataTable aCreatedBy, IQueryable<T> aData, TLinqDataTable<T> aParent, string[] aFilters): base(aTableName, aCreatedBy, aData, aParent, aFilters)
      {
      }

   /// <summary>
   /// Derived tables the base class builds, for example when filtering, are again SparkleProcess,
   /// so they keep the same state type.
   /// </summary>
   protected override FlexCel.Report.VirtualDataTable CreateNewDataTable(string aTableName, VirtualDataTable aCreatedBy, IQueryable<T> aData, TLinqDataTable<T> aParent, string[] aFilters)
      {
      return new SparkleProcess<T>(aTableName, aCreatedBy, aData, aParent, aFilters);
      }

   public override VirtualDataTableState CreateState(string aSort, TMasterDetailLink[] aMasterDetailLinks, TSplitLink aSplitLink)
      {
      return new TDerivedClass<T>(this, Data, Fields, Filters, aSort, aMasterDetailLinks, aSplitLink);
      }

   }
}
