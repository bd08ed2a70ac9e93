using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Order of a sort.
/// </summary>
public enum TSortOrder
{
	/// <summary>
	/// Smallest first.
	/// </summary>
	Ascending = 0,

	/// <summary>
	/// Largest first.
	/// </summary>
	Descending = 1,
}
