/*
 * Records integer ranges by key so that a position can be mapped to the range that covers it.
 * AssignRenderer stores a range in a WackyPerson under each key it spans. FindOrder returns the
 * stored range, or a one-cell range when the key has no entry.
 */
namespace FlexCel.Render
{
	using System.Collections.Generic;

	internal class MemberKind
	{
		internal Dictionary<int, WackyPerson> TargetUri;
		
		internal MemberKind()
		{
			TargetUri = new Dictionary<int, WackyPerson>();
		}

		internal void AssignRenderer(int OutputProp, int StatusCode, int EndDate, int ActualUri)
		{
			// Reversed ranges are ignored. A single cell needs no entry because FindOrder already
			// returns a one-cell range for it.
			if (EndDate < OutputProp || ActualUri < StatusCode) return;
			if (OutputProp == EndDate && StatusCode == ActualUri) return; //This is a common special case

			TLegendRenderer mergeCell = new TLegendRenderer(OutputProp, StatusCode, EndDate, ActualUri);

			ReadRetType(mergeCell);
		}

		private bool TestTake2(int AdditionalKeys, out WackyPerson CopyId)
		{
			return TargetUri.TryGetValue(AdditionalKeys, out CopyId);
		}

		private void ReadRetType(TLegendRenderer MultipleEntry)
		{
			TLegendRenderer testRange;
			// RenewLeaseImpl takes the range by ref and can replace it. When the range changes
			// during a pass, the loop reruns over the new range's keys so every key gets it, and
			// it stops once a full pass leaves the range unchanged.
			do
			{
				testRange = MultipleEntry;
				for (int i = MultipleEntry.MdReuseSlot; i <= MultipleEntry.OldBinary; i++)
				{
					if (!TestTake2(i, out WackyPerson Blocks1))
					{
						Blocks1 = new WackyPerson();
						TargetUri.Add(i, Blocks1);
					}

					Blocks1.RenewLeaseImpl(ref MultipleEntry);
				}
			}
			while (testRange != MultipleEntry);

		}

		internal FlexCel.Core.TXlsCellRange FindOrder(int EmptyGuid, int RegexType)
		{
			WackyPerson SpecialWeight;
			if (!TestTake2(RegexType, out SpecialWeight)) return new FlexCel.Core.TXlsCellRange(EmptyGuid, RegexType, EmptyGuid, RegexType);
			return SpecialWeight.ToSpinOrbitals(EmptyGuid, RegexType);
		}

	}
}
