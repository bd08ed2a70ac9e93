/*
 * A List of BsonUtils that adds only a parameterless constructor.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal sealed class JobDetailImpl: List<BsonUtils>
	{
		public JobDetailImpl(): base()
		{
		}
	}
}
