/*
 * Singleton GridFileInfo, built with 1 and reporting CompileContext.XmlFileName, whose GetForm
 * divides its first double by 100 and ignores the second, so 25 gives 0.25.
 */
using FlexCel.Core;

namespace FlexCel.Core;

internal sealed class CreateDelegate : GridFileInfo
{
	internal static readonly CreateDelegate Forwarder = new CreateDelegate();

	internal override CompileContext TextMarkers => CompileContext.XmlFileName;

	private CreateDelegate()
		: base(1)
	{
	}

	protected override object GetForm(double RawDocument, double LBraceToken)
	{
		return RawDocument / 100.0;
	}
}
