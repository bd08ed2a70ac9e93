/*
 * Creates a new instance, passes it to the inherited FocusItem, and returns it from AddTypeLib.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter;

internal class PinvokeMap : WarningRegions
{
	public PinvokeMap LoadModule()
	{
		PinvokeMap result = new PinvokeMap();

		FocusItem(result);

		return result;
	}

	public override MyColumnMapper AddTypeLib()
	{
		return LoadModule();
	}
}
