using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Position of a walk over the merged ranges of a sheet. Start it with <see cref="Init"/> and pass it by reference
/// to each call that returns the next merged range.
/// </summary>
public struct TCellMergedState
{
	/// <summary>
	/// Index of the next merged range to return.
	/// </summary>
	internal int VerBuild;

	/// <summary>
	/// Same as <see cref="VerBuild"/>.
	/// </summary>
	internal int Counters
	{
		get { return VerBuild; }
		set { VerBuild = value; }
	}

	/// <summary>
	/// Returns a state that starts at the first merged range.
	/// </summary>
	public static TCellMergedState Init()
	{
		return new TCellMergedState();
	}
}
