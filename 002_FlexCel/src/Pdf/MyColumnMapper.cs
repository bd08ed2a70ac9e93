/*
 * A list of ConfigB items that adds no members to List<ConfigB>.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    internal sealed class MyColumnMapper:List<ConfigB>
	{
    }
}
