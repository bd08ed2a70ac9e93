/*
 * Stores one boolean per integer address; ParseTopLevel records addresses, and enumeration yields
 * each stored address once.
 */
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal class BsonChunkPool
	{
		private readonly Dictionary<int, bool> pointers;
		public BsonChunkPool()
		{
			pointers = new Dictionary<int, bool>();
		}

		public bool this[int pointerAddress]
		{
			get
			{
				return pointers[pointerAddress];
			}
			set
			{
				pointers[pointerAddress] = value;
			}
		}

		/// <summary>
		/// A true rank always overwrites, a false one only fills a missing address: (5,false) then
		/// (5,true) stores true, and a later (5,false) leaves it true.
		/// </summary>
		internal void ParseTopLevel(int pointerAddress, bool pointerRank)
		{
			if (pointerRank || !pointers.ContainsKey(pointerAddress))
			{
				pointers[pointerAddress] = pointerRank;
			}
		}

		public IEnumerator<int> GetEnumerator()
		{
			return pointers.Keys.GetEnumerator();
		}
	}
}
