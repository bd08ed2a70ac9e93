using System.Collections.Generic;

namespace FlexCel.Core
{
	/// <summary>
	/// Maps names to TFunctionSpec values; the comparer is the default one, so keys are
	/// case-sensitive.
	/// </summary>
	internal class ImplicitCast : Dictionary<string, TFunctionSpec>
	{
	}
}
