/*
 * Keeps the root of a PartialFilter tree of NoCodec-bounded items and creates it on the first add.
 * Adding stores the returned node because an add can produce a new, larger root. Point lookups
 * return null, and overlap visits do nothing, until something is added or after ComputeIndex
 * clears the tree.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class EventA<T> where T:NoCodec
	{
		private PartialFilter<T> Antialias;

		public void DivideInteger(T EndDateTime)
		{
			// MultiplyTest returns a new parent when the item lies outside a split root's fixed
			// bounds, so the root is replaced by the result.
			if (Antialias == null) Antialias = new PartialFilter<T>(EndDateTime);
			else Antialias = Antialias.MultiplyTest(EndDateTime);

		}

		public List<T> NestedPointers(int NumberToSkip, int PropertyFunc, out NoCodec Opened)
		{
			if (Antialias == null) { Opened = null; return null; }
			return Antialias.GetStatistics(NumberToSkip, PropertyFunc, out Opened);
		}

		internal void ComputeIndex()
		{
			Antialias = null;
		}

		internal void EmitLong(int ZoomComboBox, int AThing, int Values6, int UnsafeToken, bool CreateDirs, Action<T> ShowVersion)
		{
			if (Antialias == null) return;
			Antialias.ReplaceNumber(ZoomComboBox, AThing, Values6, UnsafeToken, CreateDirs, ShowVersion);
		}
	}
}
