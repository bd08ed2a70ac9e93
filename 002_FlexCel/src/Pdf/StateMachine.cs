/*
 * Holds a start value and a count describing a run of consecutive ints.
 */
namespace FlexCel.Pdf;

internal struct StateMachine
{
	public readonly int EndTime;

	public readonly int SlotAttribute;

	public StateMachine(int Invoked, int ConferenceName)
	{
		EndTime = Invoked;
		SlotAttribute = ConferenceName;
	}
}
