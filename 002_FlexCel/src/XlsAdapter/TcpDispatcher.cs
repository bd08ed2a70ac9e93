/*
 * A plain list of OptionInfo items with no added behavior.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal class TcpDispatcher: List<OptionInfo>
	{
	}
}
