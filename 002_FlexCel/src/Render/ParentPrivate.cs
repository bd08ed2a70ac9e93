using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Render
{
	/// <summary>
	/// Used internally by FlexCel to keep a unique name for each object in a compact way.
	/// </summary>
	internal class ParentPrivate
	{
		/// <summary>
		/// Gives each distinct item a stable name, numbered from 1 in the order first seen.
		/// </summary>
		private string Prefix;
		Dictionary<TChartStyleDefaults, int> Indexes = new Dictionary<TChartStyleDefaults, int>();
		List<TChartStyleDefaults> Items = new List<TChartStyleDefaults>();

		internal ParentPrivate(string aPrefix) 
		{
			if (aPrefix == null)
			{
				Prefix = "";
			}
			else
			{
				Prefix = aPrefix;
			}
		}

		internal string FindTable(TChartStyleDefaults Item)
		{
			int index;
			// Equal items, as judged by the dictionary's key equality, share one name.
			if (Indexes.TryGetValue(Item, out index)) return MatchEvaluator(index);
				else
			{
				Items.Add(Item);
				Indexes[Item] = Items.Count;
				return MatchEvaluator(Items.Count);
			}
		}


		/// <summary>
		/// Returns the name that should be used for this object in XML.
		/// </summary>
		/// <param name="index">index of the object in the document.</param>
		/// <returns>the name that should be used for this object in XML.</returns>
		public string MatchEvaluator(int index)
		{
			// The number is padded to two digits at least. For example 3 gives "clip03" and 123
			// gives "clip123".
			return Prefix + "clip" + index.ToString("00");
		}
		
		/// <summary>
		/// Returns the number of objects in XML
		/// </summary>
		public int ClientApp 
		{
			get { return Items.Count; }
		}
		/// <summary>
		/// Zero-based, while names are one-based, so this[i] is the item named by MatchEvaluator(i
		/// + 1).
		/// </summary>
		public TChartStyleDefaults this[int index]
		{
			get { return Items[index]; }
		}
	}	
}
