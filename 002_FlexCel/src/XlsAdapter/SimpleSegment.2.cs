/*
 * Creates a new instance, passes it to the inherited ExecuteInLock, and returns it from
 * AddTypeLib.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter;

internal class SimpleSegment : ChildWindow
{
	public SimpleSegment ClearSelection()
	{
		SimpleSegment result = new SimpleSegment();

		ExecuteInLock(result);

		return result;
	}

	public override MyColumnMapper AddTypeLib()
	{
		return ClearSelection();
	}
}
