/*
 * Maps int keys to stored int values, with a ModuleRefTable that collects count pairs;
 * Substitute12 writes to both. Concatenate inverts the map into an array indexed by stored value.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf 
{
	internal class HoganPipeline
	{
		internal Dictionary<int, int> InlineKeyword = new Dictionary<int, int>();

		/// <summary>
		/// Stored values must run 0..Count-1 with no repeats; a value outside that range throws,
		/// and a repeated value leaves a slot at zero.
		/// </summary>
		internal int[] Concatenate()
		{
			int[] result = new int[InlineKeyword.Count];

			foreach(int key in InlineKeyword.Keys)
			{
				result[InlineKeyword[key]] = key;
			}
			return result;
		}

		internal bool CreateSeats(int aND)
		{
			return InlineKeyword.ContainsKey(aND);
		}

		public int ShowAsPopup { get { return InlineKeyword.Count; } }

		internal bool OpenTruncate(int xOR, out int parNdx)
		{
			return InlineKeyword.TryGetValue(xOR, out parNdx);
		}

		/// <summary>
		/// Dictionary.Add throws on a duplicate key.
		/// </summary>
		internal void LogicalAndTest(int nOT, int start)
		{
			InlineKeyword.Add(nOT, start);
		}

		internal void Substitute12(int isNot, int previousCount, int nextCount)
		{
			LogicalAndTest(isNot, previousCount);
			NotFoundValue.Capture(previousCount, nextCount);
		}

		internal ModuleRefTable NotFoundValue = new ModuleRefTable();

		/// <summary>
		/// Returns 0 when the map is empty or every key is negative.
		/// </summary>
		internal int GetUsers()
		{
			int result = 0;
			foreach (int key in InlineKeyword.Keys)
			{
				if (key > result)
				{
					result = key;
				}
			}

			return result;
		}

		/// <summary>
		/// Negative keys wrap when cast to uint.
		/// </summary>
		internal void CreateOneTime(NotAService aft)
		{
			foreach (int key in InlineKeyword.Keys)
			{
				aft.Add((uint)key);
			}
		}
	}
}
