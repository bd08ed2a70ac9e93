/*
 * Dictionary from string keys to MyEndpoints values that adds no members.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Core
{
	internal class Summary1: Dictionary<string, MyEndpoints>
	{}
}
