namespace FlexCel.Report;

/// <summary>
/// Table for ILinqDataTables.
/// </summary>
public interface ILinqDataTable
{
	/// <summary>
	/// Returns true if the detail exists.
	/// </summary>
	/// <param name="dataTableName">Name of the detail to check.</param>
	/// <returns>True if the detail exists.</returns>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Detail")]
	bool HasDetail(string dataTableName);

	/// <summary>
	/// Retrieves the original table name used for searching detail indexes
	/// (removing all path and providing the correct table in recursive cases).
	/// </summary>
	/// <returns></returns>
	string FindOrigTableName();
}
