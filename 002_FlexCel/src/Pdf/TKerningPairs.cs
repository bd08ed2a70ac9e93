/*
 * A dictionary from uint keys to int values, with no members of its own.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal sealed class TKerningPairs: Dictionary<uint, int>
	{
	}
}
