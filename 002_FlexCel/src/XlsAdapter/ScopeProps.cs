/*
 * Collects records into groups, one group per entry added through RegexRange, and writes them back
 * to the entries when GetUsingScope runs. OAuthPrompt and TestFromUrl add records to the newest
 * group, but TestFromUrl first uses a group that Passivate has marked as next. Passivate finds a
 * group by id and applies an item to one record in it. Items whose group id is not known yet can
 * be queued, and GetUsingScope retries them before it copies each group into its entry and remaps
 * record indexes through the shared map.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{	
	internal class ScopeProps
	{		
		private readonly ColorBgra Entries;
		private readonly List<List<EnumUtils>> Groups;
		private readonly FubuMode Map;

		/// <summary>
		/// Lets Passivate reach a group by the id passed to RegexRange; if the same id is used
		/// again, it points to the newer group.
		/// </summary>
		private readonly Dictionary<int, List<EnumUtils>> GroupsById;
		/// <summary>
		/// Set by Passivate and used by exactly one later TestFromUrl call, which then clears it.
		/// </summary>
		private List<EnumUtils> NextGroup;

		private List<ScriptPipeline> PendingItems;
		private readonly OwinHttpWriter Writer;

		public ScopeProps(ColorBgra aEntries, OwinHttpWriter aWriter):
			base() 
		{
			Entries = aEntries;
			Map = new FubuMode();
			GroupsById = new Dictionary<int, List<EnumUtils>>();
			Groups = new List<List<EnumUtils>>();
			Writer = aWriter;
		}

		internal void RegexRange(Int128 source) 
		{			
			ParameterDesc();
			Entries.AddAzureAd(new SystemMessage(false, null, source.AddPolygon()));			

			Groups.Add(new List<EnumUtils>());
			GroupsById[source.HeaderView] = Groups[Groups.Count - 1];
		}

		internal void ParameterDesc() 
		{
		}

		internal void GetUsingScope(PoiInfo context, FubuMode session) 
		{
			ParameterDesc();
            
			if (PendingItems!=null)
			{
				foreach (ScriptPipeline item in PendingItems)
				{
					// Queued items are retried with keepIfMissing false, so an item whose group is
					// still unknown is dropped here instead of being queued again.
					Passivate(item, false, context);
				}
			}           

			for (int i = 0; i < Entries.Issued; i++) 
			{
				Entries[i].ErrorImagePath = Groups[i].ToArray();
				for (int k = 0; k < Entries[i].ErrorImagePath.Length; k++) 
				{
					// Only indexes from 0 to Map.Numerator - 1 are rewritten through the session;
					// any other value is kept as it is.
					int index = Entries[i].ErrorImagePath[k].CellSize;
					if (index >= 0 && index < Map.Numerator)
					{
                        bool ignored;
						Entries[i].ErrorImagePath[k].CellSize = session.TryReadPrev(Map[index], out ignored); 
					}
				}
			}
		}

		internal void OAuthPrompt(AndChainFilter filter, ListingContext listing, CircularList values, PoiInfo context) 
		{
			// Records that arrive before any RegexRange call have no group and are dropped.
			if (Groups.Count>0)
			{
				Groups[Groups.Count - 1].Add(filter.EnableReadAll(Map, context, listing, values));	
			}
		}

		internal void TestFromUrl(OrderSeat seat, ListingContext listing, CircularList values, PoiInfo context) 
		{
			List<EnumUtils> target = null;
			if (NextGroup != null) 
			{
				target = NextGroup;
				NextGroup = null;
			} 
			else if (Groups.Count > 0) 
			{
				target = Groups[Groups.Count - 1];
			}

			EnumUtils record = seat.SplitScopes(Map, context, listing, values, Writer.OtherMethods);
			if (target != null && record!=null) 
			{
				target.Add(record);
			}
		}

		internal void Passivate(ScriptPipeline item, bool keepIfMissing, PoiInfo context) 
		{
			List<EnumUtils> group;
			bool found = GroupsById.TryGetValue(item.TextBackground, out group);

			if (!found ) 
			{
				if (keepIfMissing) 
				{
					if (PendingItems == null)
					{
						PendingItems = new List<ScriptPipeline>();
					}
					PendingItems.Add(item);
				}
				return;
			}

			if (item.Artist) 
			{
				NextGroup = group;
			}

			int index = item.ShouldShow;
			// An out-of-range position changes no record, but NextGroup may already have been set
			// above.
			if (index < 0 || index >= group.Count)
			{
				return;
			}
			item.ShortAndInt(group[index], Map, context);
		}
	}
}
