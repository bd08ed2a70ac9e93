/*
 * Wraps a LINQ query as a report table whose states are VariantType objects. Both classes only
 * pass their arguments on to TLinqDataTable<T> and TLinqDataTableState<T>. What they add is that
 * tables derived from this one keep the same type.
 */
using System.Linq;
using System.Linq.Expressions;

#region Uses

namespace FlexCel.Report
{
#endregion

internal class RegexConverter<T> : TLinqDataTable<T>
{
	public RegexConverter(string aTableName, VirtualDataTable aCreatedBy, IQueryable<T> aData) : base(aTableName, aCreatedBy, aData)
	{}

	public RegexConverter(string aTableName, VirtualDataTable aCreatedBy, IQueryable<T> aData, TLinqDataTable<T> aParent, string[] aFilters) : base(aTableName, aCreatedBy, aData, aParent, aFilters)
	{}

	/// <summary>
	/// Derived tables are built as this same type, so they also create VariantType states.
	/// </summary>
	protected override VirtualDataTable CreateNewDataTable(string aTableName, VirtualDataTable aCreatedBy, IQueryable<T> aData, TLinqDataTable<T> aParent, string[] aFilters)
	{
		return new RegexConverter<T>(aTableName, aCreatedBy, aData, aParent, aFilters);
	}
 
  
  public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
  {
	  return new VariantType<T>(this, Data, Fields, Filters, sort, masterDetailLinks, splitLink);
  }


 



}

/// <summary>
/// Adds no members to its base state beyond the constructor.
/// </summary>
internal class VariantType<T> : TLinqDataTableState<T>
{
	public VariantType(VirtualDataTable aTableData, IQueryable<T> aData, TLinqFieldDefinitions<T> aFields, string[] aFilters, string aSort, TMasterDetailLink[] aMasterDetailLinks, TSplitLink aSplitLink) : base(aTableData, aData, aFields, aFilters, aSort, aMasterDetailLinks, aSplitLink)
	{

	}
}
}
