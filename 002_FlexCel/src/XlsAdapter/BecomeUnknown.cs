/*
 * A typed list of SparkleSpinner items with no added members.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal class BecomeUnknown : List<SparkleSpinner>
	{
	}
}
