/*
 * Scanbeam is a fixed-size circular stack. When it fills up, it drops its oldest entry instead of
 * growing. PlainStylizer hashes byte arrays by content and defers equality and order to other
 * helpers. Panorama indexes entries case-insensitively by internal name, and also by display name
 * when that differs. RequestSpec orders values with null first.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal class Scanbeam<T>
	{
		readonly T[] Items;
		int Bottom;
		int Top;
		int Count;

		/// <summary>
		/// Release is the number of retained items. Top equal to Bottom means empty, so at most
		/// Items.Length - 1 items are kept.
		/// </summary>
		public int Release => Top >= Bottom ? Top - Bottom : Top + Items.Length - Bottom;

		public Scanbeam(int dbType)
		{
			Items = new T[dbType];
		}

		private void Next(ref int n)
		{
			n = (n + 1) % Items.Length;
		}

		private void Previous(ref int n)
		{
			n = (Items.Length + n - 1) % Items.Length;
		}

		/// <summary>
		/// With capacity 3, pushing a, b and c advances Top onto Bottom, which pushes Bottom
		/// forward. Then only b and c remain.
		/// </summary>
		public void SetSaveContext(T o)
		{

			Items[Top] = o;

			Next(ref Top);
			Count++;
			if (Top == Bottom) Next(ref Bottom);
		}

		public T CreateEdge()
		{
			if (Count <= 0) FlxMessages.ThrowException(FlxErr.ErrEmptyStack);
			Count--;
			// Count still includes items dropped by overflow. Popping one of those yields
			// default(T) instead of throwing.
			if (Top == Bottom) return default(T);

			Previous(ref Top);
			return Items[Top];
		}

		/// <summary>
		/// Returns the retained items from oldest (Bottom) to newest (Top - 1).
		/// </summary>
		public T[] ToGdkColor()
		{
			T[] stack2 = new T[Release];
			int x = Top;
			for (int i = stack2.Length - 1; i >= 0; i--)
			{
				Previous(ref x);
				stack2[i] = Items[x];
				if (x == Bottom && i != 0) FlxMessages.ThrowException(FlxErr.ErrInternal);
			}
			if (x != Bottom)
			{
				FlxMessages.ThrowException(FlxErr.ErrInternal);
			}

			return stack2;
		}
	}

	internal class PlainStylizer : EqualityComparer<byte[]>, IComparer<byte[]>
	{
		public override bool Equals(byte[] x, byte[] y)
		{
			return DomainBase.QueryOnEmit(x, y);
		}
		public override int GetHashCode(byte[] x)
		{
			int ret = 0;
			// Computed as (ret * 31) ^ b, so the hash depends on byte order. A null array throws.
			foreach (byte b in x) ret = ret * 31 ^ b;
			return ret;
		}

		public int Compare (byte[] x, byte[] y)
		{
			return BehaviorNode.PushInstance(x, y);
		}
	}

	internal sealed class Panorama
	{
		private readonly Dictionary<String, LeafUQuad> ByInternalName;
		private readonly Dictionary<String, LeafUQuad> ByName;

		public Panorama()
		{
			ByInternalName = new Dictionary<String, LeafUQuad>(StringComparer.OrdinalIgnoreCase);
			ByName = new Dictionary<String, LeafUQuad>(StringComparer.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Dictionary.Add throws on a duplicate internal name, or on a duplicate distinct display
		/// name, ignoring case.
		/// </summary>
		public void Subscribed(LeafUQuad value2)
		{
			ByInternalName.Add(value2.TypeofObject.InternalName, value2);
			if (value2.TypeofObject.Name != value2.TypeofObject.InternalName) ByName.Add(value2.TypeofObject.Name, value2);
		}

		public LeafUQuad SquarePositive(String escaped)
		{
			if (!ByInternalName.TryGetValue(escaped, out LeafUQuad lock2)) return null;
			return lock2;
		}

		/// <summary>
		/// Entries whose display name differs from their internal name are found only by display
		/// name here. Looking them up by internal name returns null.
		/// </summary>
		public LeafUQuad DoReads(String p)
		{
			if (!ByName.TryGetValue(p, out LeafUQuad et))
			{
				if (!ByInternalName.TryGetValue(p, out et)) return null;
				else if (et.TypeofObject.Name != et.TypeofObject.InternalName) return null; //internal Name
			}
			return et;
		}

		public void ProcessWrite()
		{
			ByInternalName.Clear();
			ByName.Clear();
		}
		internal bool FindAs(string clientMode)
		{
			LeafUQuad oniParserItem = SquarePositive(clientMode);
			if (oniParserItem == null) return false;
			if (oniParserItem.TypeofObject.Name != oniParserItem.TypeofObject.InternalName) ByName.Remove(oniParserItem.TypeofObject.Name);
			return ByInternalName.Remove(clientMode);
		}

	}

	internal class RequestSpec<T>: IComparer<T> where T: IComparable<T>
	{
		public int Compare(T x, T y)
		{
			// For value types, x == null is always false, so only CompareTo runs.
			if (x == null)
			{
				if (y == null) return 0;
				return -1;
			}
			if (y == null) return 1;
			return x.CompareTo(y);
		}
	}

}
