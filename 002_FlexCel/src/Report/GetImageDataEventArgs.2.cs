using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Report;
#region Event Handlers

/// <summary>
/// Signature for a GetImageData event.
/// </summary>
public delegate void GetImageDataEventHandler(object? sender, GetImageDataEventArgs e);

/// <summary>
/// Signature for a GetInclude event.
/// </summary>
public delegate void GetIncludeEventHandler(object? sender, GetIncludeEventArgs e);
#endregion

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
