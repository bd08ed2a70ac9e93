/*
 * List of SpecBase items, which compare by TopicClient when sorted.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf;

internal sealed class PdbSource : List<SpecBase>
{
	public PdbSource()
	{
	}
}
