using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Render
{
	/// <summary>
	/// A list of ArgModel objects.
	/// </summary>
	internal class ConvertUtils: List<ArgModel>
	{
	}

}
