/*
 * Holds six optional Expando values alongside the inherited PointerRole and gives them value
 * equality, hashing and copying. Equals compares PointerRole and each Expando with object.Equals,
 * so two nulls count as equal. GetHashCode feeds the same seven values to
 * DropTarget.DeleteMessage, which keeps it consistent with Equals. CreatePartial builds a new
 * instance, maps PointerRole through ParseOption and copies each non-null Expando through
 * CheckState with the same argument, leaving null ones null.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal class EventB: FirstChrome
	{
		internal Expando Cres2;
		internal Expando LazyTables;
		internal Expando Applied;
		internal Expando ReadOnly;
		internal Expando IsoDateFormat;
		internal Expando CurrentTotal;

		public override bool Equals(object IsZeroInteger)
		{
			EventB ot = IsZeroInteger as EventB;
			// Any object that is not an EventB, including null, is unequal.
			if (ot == null) return false;

			if (!object.Equals(PointerRole, ot.PointerRole)) return false;
			if (!object.Equals(Cres2, ot.Cres2)) return false;
			if (!object.Equals(LazyTables, ot.LazyTables)) return false;
			if (!object.Equals(Applied, ot.Applied)) return false;
			if (!object.Equals(ReadOnly, ot.ReadOnly)) return false;
			if (!object.Equals(IsoDateFormat, ot.IsoDateFormat)) return false;
			if (!object.Equals(CurrentTotal, ot.CurrentTotal)) return false;

			return true;
		}

		public override int GetHashCode()
		{
			return DropTarget.DeleteMessage(new object[] { PointerRole, Cres2, LazyTables, Applied, ReadOnly, IsoDateFormat, CurrentTotal });
		}

        internal override FirstChrome CreatePartial(CharConstant TimeAcquiring)
		{
			EventB cl = new EventB();
			cl.PointerRole = PointerRole.ParseOption(TimeAcquiring);
			if (Cres2 != null) cl.Cres2 = Cres2.CheckState(TimeAcquiring);
			if (LazyTables != null) cl.LazyTables = LazyTables.CheckState(TimeAcquiring);
			if (Applied != null) cl.Applied = Applied.CheckState(TimeAcquiring);
			if (ReadOnly != null) cl.ReadOnly = ReadOnly.CheckState(TimeAcquiring);
			if (IsoDateFormat != null) cl.IsoDateFormat = IsoDateFormat.CheckState(TimeAcquiring);
			if (CurrentTotal != null) cl.CurrentTotal = CurrentTotal.CheckState(TimeAcquiring);

			return cl;
		}
	}
}
