using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal sealed class Client2: Dictionary<uint, int>
	{
	}
}
