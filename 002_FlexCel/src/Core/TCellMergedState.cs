using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// State of the merged cell search while walking a sheet.
/// </summary>
public enum TCellMergedState
{
	/// <summary>
	/// Nothing searched yet.
	/// </summary>
	Init = 0,

	/// <summary>
	/// Inside a merged range.
	/// </summary>
	InMerged = 1,

	/// <summary>
	/// The search ended.
	/// </summary>
	Done = 2,
}
