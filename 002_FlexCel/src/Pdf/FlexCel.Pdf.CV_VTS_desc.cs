/*
 * Holds a dictionary from integer keys to integer values, with queries for membership, count,
 * largest key and an inverted array.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class CV_VTS_desc
	{
		internal Dictionary<int, int> NamespaceName = new Dictionary<int, int>();
		internal EventB DwSize = new EventB();

		public CV_VTS_desc()
		{
		}

		internal int[] AsyncStepOver()
		{
			// The values must be distinct and lie in 0..Count-1, because each value is used as an
			// index into an array of Count slots.
			int[] Result = new int[NamespaceName.Count];
			foreach (int Key in NamespaceName.Keys)
			{
				Result[NamespaceName[Key]] = Key;
			}
			return Result;
		}

		internal bool MatchLastAndBr(int BirthdayDate)
		{
			return NamespaceName.ContainsKey(BirthdayDate);
		}

		public int BooleanValue
		{
			get
			{
				return NamespaceName.Count;
			}
		}

		internal bool GuessHintType(int Predecessors, out int HasText)
		{
			return NamespaceName.TryGetValue(Predecessors, out HasText);
		}

		internal void TestEndOfFile(int SpaRoom8, int IsReturnValue)
		{
			// Dictionary.Add throws on a duplicate key.
			NamespaceName.Add(SpaRoom8, IsReturnValue);
		}

		internal void CollectTitle(int ChildPopup, int DuplicateLayer, ImportFixture Extract)
		{
			this.TestEndOfFile(ChildPopup, DuplicateLayer);
			// The same value and Extract are passed on to DwSize after the pair is stored.
			DwSize.BuildDialog(DuplicateLayer, Extract);
		}

		internal int ListSections()
		{
			// Returns 0 when there are no keys or when every key is negative.
			int Max = 0;
			foreach (int Value in NamespaceName.Keys)
			{
				if (Value > Max) Max = Value;
			}
			return Max;
		}

		internal void TestArrayEmpty(AARole Channels)
		{
			foreach(int Id in NamespaceName.Keys)
			{
				// The checked cast throws OverflowException for a negative key.
				Channels.Add(checked((uint)Id));
			}
		}
	}
}
