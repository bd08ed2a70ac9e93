using System.Collections.Generic;

namespace FlexCel.Report;

/// <summary>
/// State of a LINQ data table, used to retrieve the details of the current record.
/// </summary>
public interface ILinqDataTableState
{
	/// <summary>
	/// Returns the detail of the current node.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Detail")]
	IEnumerable<T> GetDetail<T>(TLinqDataTable<T> Detail, out bool IsEmptyList);
}
