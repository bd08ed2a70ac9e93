/*
 * A dictionary of int keys to int values that adds no members.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    internal sealed class PhoneNumber:Dictionary<int, int>
	{
	}
}
