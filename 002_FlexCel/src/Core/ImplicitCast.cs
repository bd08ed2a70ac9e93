using System.Collections.Generic;

namespace FlexCel.Core
{
	/// <summary>
	/// Maps names to NulloBehavior values; the comparer is the default one, so keys are
	/// case-sensitive.
	/// </summary>
	internal class ImplicitCast : Dictionary<string, NulloBehavior>
	{
	}
}
