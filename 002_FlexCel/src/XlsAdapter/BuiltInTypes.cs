/*
 * Creates a new instance, passes it to the inherited AnyNumber, copies ImageHeight across, and
 * returns it from AddTypeLib.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter;

internal class BuiltInTypes : PersonRaw
{
	internal double ImageHeight = 1.5;

	public BuiltInTypes WriteToCache()
	{
		BuiltInTypes result = new BuiltInTypes();
		AnyNumber(result);
		result.ImageHeight = ImageHeight;
		return result;
	}

	public override MyColumnMapper AddTypeLib()
	{
		return WriteToCache();
	}
}
