/*
 * Dictionary from unsigned integer keys to int values, adding no members.
 */
#nullable disable
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal sealed class OptionContext : Dictionary<uint, int>
	{
	}
}
