/*
 * Stores entries of a level, an override value and an isolate flag in three parallel 126-slot
 * arrays that share one count. Pushing writes all three at the count and then raises it, popping
 * only lowers it, and the three readers return the top entry.
 */
#nullable disable
using FlexCel.Core;


namespace FlexCel.Core;

/// <summary>
/// A fixed-size stack of bidi status entries.
/// </summary>
internal class ReliefEffect
{
	private TrackedSegment FOwner;

	private int StackCount;

	private sbyte[] EmbeddingLevels;

	private sbyte[] OverrideStatus;

	private bool[] IsolateStatus;

	public TrackedSegment NewImageWidth => FOwner;

	private void Init(TrackedSegment aOwner)
	{
		FOwner = aOwner;
		// Capacity is 126 entries; a 127th push throws IndexOutOfRangeException.
		EmbeddingLevels = new sbyte[126];
		OverrideStatus = new sbyte[126];
		IsolateStatus = new bool[126];
	}

	public ReliefEffect(TrackedSegment aOwner)
	{
		Init(aOwner);
	}

	public void ToScalar()
	{
		StackCount = 0;
	}

	public void SetUserAgent(sbyte level, sbyte overrideStatus, bool isolateStatus)
	{
		EmbeddingLevels[StackCount] = level;
		OverrideStatus[StackCount] = overrideStatus;
		IsolateStatus[StackCount] = isolateStatus;
		StackCount = checked(StackCount + 1);
	}

	/// <summary>
	/// Only lowers the count; old values stay in place until a later push overwrites them.
	/// </summary>
	public void InputWithGuid()
	{
		StackCount = checked(StackCount - 1);
	}

	public int SymbolEqual()
	{
		return StackCount;
	}

	/// <summary>
	/// Needs at least one entry, otherwise the index is -1 and the read throws.
	/// </summary>
	public sbyte CreateMe()
	{
		return EmbeddingLevels[checked(StackCount - 1)];
	}

	public sbyte TestIsEmpty()
	{
		return OverrideStatus[checked(StackCount - 1)];
	}

	public bool SetDefault()
	{
		return IsolateStatus[checked(StackCount - 1)];
	}
}
