/*
 * Wraps a list of SparkleFolder items and tracks two flags. RegisterLink is set by every mutating
 * call. Sources is true only after Succeed sorts the list, and appending clears it. Insert and
 * replacement leave Sources unchanged. GetLines1 and DoReplace forward their arguments to every
 * item in index order.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal class PinvokeMap<T> where T: SparkleFolder
	{
		protected List<T> ReplicaSet;

		protected IComparer<T> PreDecrement;

		protected bool Sources;

		protected bool RegisterLink;

		internal PinvokeMap()
		{
			Sources = false;
			ReplicaSet = new List<T>();
		}

		/// <summary>
		/// Appending may break the sort order, so Sources is cleared along with setting
		/// RegisterLink.
		/// </summary>
		internal void ConvertArray(T AutoDetect)
		{
			ReplicaSet.Add(AutoDetect);
			Sources = false;
			RegisterLink = true;
		}

		internal void FillDictionary(int IsCovariant, T ExpiresUtc)
		{
			ReplicaSet.Insert(IsCovariant, ExpiresUtc);
			RegisterLink = true;
		}

		protected void ConvertCast(T MapValue, int PostProperty)
		{
			ReplicaSet[PostProperty] = MapValue;
			RegisterLink = true;
		}

		internal T this[int IsCached]
		{
			get
			{
				return ReplicaSet[IsCached];
			}
			set
			{
				ConvertCast(value, IsCached);
			}
		}

		internal int Values6
		{
			get
			{
				return ReplicaSet.Count;
			}
		}

		internal void GetLines1(FlexCel.Core.TXlsCellRange ValuePlusOne, int AfterMap, int ShowRoot, Scanbeam JoinExpression, bool Altitude)
		{
			for (int Index = 0; Index < Values6; Index++)
			{
				T Item = this[Index];
				Item.AfterSelf(ValuePlusOne, AfterMap, ShowRoot, JoinExpression, Altitude);
			}
		}

		internal void DoReplace(FlexCel.Core.TXlsCellRange CssRule, int TestContext, int RequestCountry, Scanbeam Decimal1)
		{
			for (int Index = 0; Index < Values6; Index++)
			{
				T Item = this[Index];
				Item.AddJob(CssRule, TestContext, RequestCountry, Decimal1);
			}
		}

		internal void Succeed()
		{
			// Sorts with PreDecrement. Nothing in this class assigns it, and when it is null
			// List.Sort falls back to the default comparer of T.
			ReplicaSet.Sort(PreDecrement);
			Sources = true;
			RegisterLink = true;
		}

		internal void BuildBehavior(int InvalidEmail)
		{
			ReplicaSet.RemoveAt(InvalidEmail);
			RegisterLink = true;
		}

		/// <summary>
		/// Removes only the first equal item and sets RegisterLink when an item is removed, like the
		/// other removals.
		/// </summary>
		internal void ThenContains(T PreProperty)
		{
			if (ReplicaSet.Remove(PreProperty)) RegisterLink = true;
		}
	}
}
