/*
 * TagsSample subclass that only forwards its constructor arguments to the base.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class MTA2STA : TagsSample
	{
		internal MTA2STA(int ReturnToUrl, byte[] InStream, ResolveResult EventTypes)
			: base(ReturnToUrl, InStream, EventTypes)
		{
		}
	}
}
