/*
 * Wraps a growable TraceTarget list: RegexRange appends an item, the indexer reads by position,
 * and InStandbyMode gives the count.
 */
namespace FlexCel.Render
{
	using System.Collections.Generic;
	
	internal class OpenIdElement
	{
		List<TraceTarget> RC;

        internal OpenIdElement()
		{
			RC = new List<TraceTarget>();
		}

		public void RegexRange(TraceTarget FetchResponse)
		{
			RC.Add(FetchResponse);
		}

		public TraceTarget this[int KeyVals]
		{
			get
			{
				return RC[KeyVals];
			}
		}

		public int InStandbyMode
		{
			get
			{
				return RC.Count;
			}
		}
	}
}
