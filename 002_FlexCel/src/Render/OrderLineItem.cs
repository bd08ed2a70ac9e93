using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class OrderLineItem : Dictionary<long, TXlsCellRange>
	{

        internal OrderLineItem()
		{
		}
	}
}
