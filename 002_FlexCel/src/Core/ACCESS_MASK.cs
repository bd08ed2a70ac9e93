/*
 * Gives value equality and hashing to a list of CecilLoader items and to two CecilLoader
 * subclasses. Each subclass holds six SubDest fields plus the inherited FWasInlined. Equality is
 * structural: lists compare item by item in order, and the subclasses compare every field with the
 * static object.Equals, so two nulls count as equal. Each subclass's BodyDelegate builds a fresh
 * instance of its own type. The copy's fields come from passing the originals through EnsureChars
 * or IsBetterMatch with the same CV_cookietype argument. Equals and GetHashCode in each type read
 * the same fields.
 */
using System.Collections.Generic;

using SizeInt = System.Int32;
using SizeUInt = System.Int32;
using PositionInt = System.Int32;

namespace FlexCel.Core
{

	internal class ACCESS_MASK: List<CecilLoader>
	{
		/// <summary>
		/// Two lists are equal only when they have the same count and each position holds equal
		/// items, so the same items in another order are unequal. The static Equals used per item
		/// matches null with null and rejects null against non-null before calling the item's own
		/// Equals.
		/// </summary>
		public override bool Equals(object MimeType)
		{
			ACCESS_MASK Editorconfig = MimeType as ACCESS_MASK;
			if (Editorconfig == null) return false;

			if (Editorconfig.Count != Count) return false;

			for (int i = 0; i < Count; i++)
			{
				if (!Equals(this[i], Editorconfig[i])) return false;
			}

			return true;
		}

		/// <summary>
		/// The hash combines the hashes of all segments, so two lists that are equal under Equals
		/// hash the same.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				// Seeding with Count keeps lists of different lengths apart even when the extra
				// items hash to 0. unchecked lets the multiply wrap on overflow instead of
				// throwing. Example: two items hashing to 5 and 7 give 2, then 2*31+5=67, then
				// 67*31+7=2084.
				int Result = Count;
				for (int i = 0; i < Count; i++)
				{
					Result = Result * 31 + (this[i] == null ? 0 : this[i].GetHashCode());
				}
				return Result;
			}
		}
	}

	internal class ScanMode : CecilLoader
	{
        internal SubDest HasPaddingTop;
        internal SubDest Primary;
        internal SubDest RevisionNumber;
        internal SubDest Device;
        internal SubDest IntOff;
        internal SubDest DaysOfMonth;

		public override bool Equals(object WindowSettings)
		{
			ScanMode Editorconfig = WindowSettings as ScanMode;
			if (Editorconfig == null) return false;

			// FWasInlined, inherited from CecilLoader, is compared first, then the six local
			// fields; the first mismatch returns false.
			if (!Equals(this.FWasInlined, Editorconfig.FWasInlined)) return false;
			if (!Equals(this.HasPaddingTop, Editorconfig.HasPaddingTop)) return false;
			if (!Equals(this.Primary, Editorconfig.Primary)) return false;
			if (!Equals(this.RevisionNumber, Editorconfig.RevisionNumber)) return false;
			if (!Equals(this.Device, Editorconfig.Device)) return false;
			if (!Equals(this.IntOff, Editorconfig.IntOff)) return false;
			if (!Equals(this.DaysOfMonth, Editorconfig.DaysOfMonth)) return false;
			return true;
		}

		public override int GetHashCode()
		{
			return Genders.UpdateValue(this.FWasInlined, this.HasPaddingTop, this.Primary, RevisionNumber, Device, IntOff, DaysOfMonth);
		}

		internal override CecilLoader BodyDelegate(CV_cookietype Enforce)
		{
		    ScanMode Editorconfig = new ScanMode();

		    // FWasInlined is converted with no null check, while each SubDest field is converted
		    // only when set. Unset fields therefore stay null in the copy.
		    Editorconfig.FWasInlined = this.FWasInlined.EnsureChars(Enforce);
		    if (this.HasPaddingTop != null) Editorconfig.HasPaddingTop = this.HasPaddingTop.IsBetterMatch(Enforce);
		    if (this.Primary != null) Editorconfig.Primary = this.Primary.IsBetterMatch(Enforce);
		    if (RevisionNumber != null) Editorconfig.RevisionNumber = RevisionNumber.IsBetterMatch(Enforce);
		    if (Device != null) Editorconfig.Device = Device.IsBetterMatch(Enforce);
		    if (IntOff != null) Editorconfig.IntOff = IntOff.IsBetterMatch(Enforce);
		    if (DaysOfMonth != null) Editorconfig.DaysOfMonth = DaysOfMonth.IsBetterMatch(Enforce);

		    return Editorconfig;
		}
	}

	internal class EventReaderEof : CecilLoader
	{
        internal SubDest DestWithList;
        internal SubDest Running;
        internal SubDest Input;
        internal SubDest Friendly;
        internal SubDest StartIndex;
        internal SubDest RootVisualImpl;

		public override bool Equals(object WindowSettings)
		{
			EventReaderEof Editorconfig = WindowSettings as EventReaderEof;
			if (Editorconfig == null) return false;

			if (!Equals(this.FWasInlined, Editorconfig.FWasInlined)) return false;
			if (!Equals(this.DestWithList, Editorconfig.DestWithList)) return false;
			if (!Equals(this.Running, Editorconfig.Running)) return false;
			if (!Equals(this.Input, Editorconfig.Input)) return false;
			if (!Equals(this.Friendly, Editorconfig.Friendly)) return false;
			if (!Equals(this.StartIndex, Editorconfig.StartIndex)) return false;
			if (!Equals(this.RootVisualImpl, Editorconfig.RootVisualImpl)) return false;
			return true;
		}

		public override int GetHashCode()
		{
			return Genders.UpdateValue(this.FWasInlined, this.DestWithList, this.Running, this.Input, this.Friendly, this.StartIndex, RootVisualImpl);
		}

		internal override CecilLoader BodyDelegate(CV_cookietype AnalyzedTerms)
		{
		    EventReaderEof Editorconfig = new EventReaderEof();

		    // Same copy rule as ScanMode.BodyDelegate, applied to this type's six fields.
		    Editorconfig.FWasInlined = this.FWasInlined.EnsureChars(AnalyzedTerms);
		    if (this.DestWithList != null) Editorconfig.DestWithList = this.DestWithList.IsBetterMatch(AnalyzedTerms);
		    if (this.Running != null) Editorconfig.Running = this.Running.IsBetterMatch(AnalyzedTerms);
		    if (this.Input != null) Editorconfig.Input = this.Input.IsBetterMatch(AnalyzedTerms);
		    if (this.Friendly != null) Editorconfig.Friendly = this.Friendly.IsBetterMatch(AnalyzedTerms);
		    if (this.StartIndex != null) Editorconfig.StartIndex = this.StartIndex.IsBetterMatch(AnalyzedTerms);
		    if (RootVisualImpl != null) Editorconfig.RootVisualImpl = RootVisualImpl.IsBetterMatch(AnalyzedTerms);

		    return Editorconfig;
		}
	}


}
