/*
 * Keeps UrlNewTarget items both in insertion order and in a name lookup that can be
 * case-insensitive. Callers can fetch an item by position, by name, or as the last one added.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal class ScopeVariable
	{
		private readonly List<UrlNewTarget> ImplicitRole;
		private readonly Dictionary<string, UrlNewTarget> Asset2;

		public ScopeVariable(bool ignoreCase)
		{
			ImplicitRole = new List<UrlNewTarget>();
			IEqualityComparer<string> comparer = ignoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal;
			Asset2 = new Dictionary<string, UrlNewTarget>(comparer);
		}

		public void SetPermissions(UrlNewTarget item)
		{
			ImplicitRole.Add(item);
			// If an item with an equal name is added again, both stay in the list, but the lookup
			// points only at the newest one.
			Asset2[item.k60c2e0f0208042fbb8c09fbf3aeff255] = item;
		}

		public void OnClick()
		{
			ImplicitRole.Clear();
			Asset2.Clear();
		}

		public bool GetAllCommits(string name)
		{
			return Asset2.ContainsKey(name);
		}

		public int Count => ImplicitRole.Count;

		public UrlNewTarget IsClosureType(string name)
		{
			// Unlike GetAllCommits, this indexer throws KeyNotFoundException when the name is
			// unknown.
			return Asset2[name];
		}

		public UrlNewTarget GetOrientation(int index)
		{
			return ImplicitRole[index];
		}

		public UrlNewTarget WriteCache()
		{
			if (Count == 0)
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidIndex);
			}
			return GetOrientation(Count - 1);
		}
	}
}
