/*
 * Looks up a ushort code's position in an array that is sized by WithParentKey and then filled
 * slot by slot with TestAddSet.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class ActionOption: CaseClause
	{
		ushort[] DisposedValue;
		public void WithParentKey(int Duration) {DisposedValue = new ushort[Duration];}
		public void TestAddSet(int ImportAction, ushort FciEnergy) {DisposedValue[ImportAction] = FciEnergy;}
		/// <summary>
		/// Array.BinarySearch needs the entries in ascending order. A miss returns a negative
		/// complement, not -1.
		/// </summary>
		public override int GetRVA(ushort Capabilities) {return Array.BinarySearch(DisposedValue, Capabilities);}
	}
}
