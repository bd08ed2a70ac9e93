using System.Collections.Generic;

namespace FlexCel.Core
{
	#region Ods Parsing

	/// <summary>
	/// Maps names to their entries.
	/// </summary>
	internal class GetDelegate : Dictionary<string, TBuiltInFunctionDef>
	{
	}

	#endregion Ods Parsing
}
