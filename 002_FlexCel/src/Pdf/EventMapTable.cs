/*
 * An empty dictionary from uint keys to int values.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal sealed class EventMapTable : Dictionary<uint, int>
	{
		#region Constructors

		public EventMapTable()
			: base()
		{
		}
		#endregion
	}
}
