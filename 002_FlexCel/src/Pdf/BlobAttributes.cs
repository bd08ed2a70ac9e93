/*
 * A ushort list copied from a collection; IotHubMonitor sorts it to walk character codes in order.
 */
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.Pdf
{
	internal class BlobAttributes : List<ushort>
	{
		internal BlobAttributes(ICollection<ushort> collection)
			: base(collection)
		{
		}
	}
}
