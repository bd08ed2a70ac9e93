/*
 * Pairs a counter starting at zero with an object list and asks that list for a long array keyed
 * by the counter.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal struct DissocFn
	{
		internal int ConditionFalse;
		internal TExcelObjectList FakeEngine;

		/// <summary>
		/// The parameter is ignored; it only gives the struct an explicit constructor.
		/// </summary>
		internal DissocFn(int Unused)
		{
			ConditionFalse = 0;
			FakeEngine = new TExcelObjectList(true);
		}

		internal long[] TestMinute()
		{
			return FakeEngine.CreateGeometry(ConditionFalse);
		}
	}
} //namespace
