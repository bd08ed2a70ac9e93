/*
 * A string-to-string dictionary with the default ordinal key comparison; it adds no members of its
 * own.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal class Summary: Dictionary<string, string>
	{
	}
}
