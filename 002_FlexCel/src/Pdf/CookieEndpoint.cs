using System.Collections.Generic;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Container for storing KerningInfos.
	/// </summary>

	internal sealed class CookieEndpoint : Dictionary<string, DerivedEvent>
	{
	}
}
