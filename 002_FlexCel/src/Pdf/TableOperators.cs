/*
 * A list of SectionAuto items that adds no members beyond those of List.
 */
#region Using directives

using System.Collections.Generic;

#endregion

namespace FlexCel.Pdf
{
	internal sealed class TableOperators :List<SectionAuto>
	{
		public TableOperators()
		{
		}
	}
}
