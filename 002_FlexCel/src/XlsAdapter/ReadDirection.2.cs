/*
 * A List of OneSettings under its own name, adding no members.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal class ReadDirection : List<OneSettings>
	{
	}
}
