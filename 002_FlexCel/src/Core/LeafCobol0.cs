using System.Collections.Generic;
using FlexCel.Core;
namespace FlexCel.Core
{
	/// <summary>
	/// Maps names to TWorksheetFunctionInfo values, with the key and value types fixed by the base Dictionary.
	/// </summary>
	internal class LeafCobol0: Dictionary<string, TWorksheetFunctionInfo>
	{
	}
}
