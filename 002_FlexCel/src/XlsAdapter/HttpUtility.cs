using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Represents a list of <see cref="DestDto" /> objects.
	/// </summary>
	internal class HttpUtility : List<DestDto>
	{
	}
}
