/*
 * Keeps a map from one integer to another, with helpers to invert it into an array, look it up,
 * add to it, find its largest key and copy its keys out; SetIdMember also registers the value with
 * a ConditionAdded.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class ArrayDimension
	{
		internal Dictionary<int, int> CommitId = new Dictionary<int, int>();
		internal ConditionAdded Female = new ConditionAdded();
		#region Fake Methods
		/// <summary>
		/// Inverts the map: slot v receives the key mapped to v, so values must be distinct and lie
		/// in 0..Count-1, e.g. {7→1, 3→0} gives [3, 7].
		/// </summary>
		internal int[] AddRange()
		{
			int[] Result = new int[CommitId.Count];
			foreach (int Key in CommitId.Keys)
			{
				Result[CommitId[Key]] = Key;
			}
			return Result;
		}

		internal bool GetBindings(int BaseClassValue)
		{
			return CommitId.ContainsKey(BaseClassValue);
		}

		public int FieldOfView
		{
			get
			{
				return CommitId.Count;
			}
		}

		internal bool EndBlock(int ThreeSection, out int ServerVariable)
		{
			return CommitId.TryGetValue(ThreeSection, out ServerVariable);
		}

		internal void PopulateObject(int Dimensions, int AboutMe)
		{
			// Dictionary.Add throws on a key already present.
			CommitId.Add(Dimensions, AboutMe);
		}

		internal void SetIdMember(int Between, int MacKey, CorDebug LeftExpression)
		{
			PopulateObject(Between, MacKey);
			Female.CreateMargin(MacKey, LeftExpression);
		}

		internal int Abandon()
		{
			// Starting at 0 means an empty map, or one with only negative keys, yields 0.
			int Max = 0;
			foreach (int Key in CommitId.Keys)
			{
				if (Key > Max) Max = Key;
			}
			return Max;
		}

		internal void DrawText(LATextReader ClosingBracket)
		{
			foreach (int Key in CommitId.Keys)
			{
				// Negative keys wrap on the uint cast.
				ClosingBracket.Add((uint)Key);
			}
		}
		#endregion
	}
}
