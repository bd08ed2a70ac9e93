/*
 * Holds an int table that LoadSymbols sizes and OnExpanding fills by index, widening each short
 * value.
 */
using FlexCel.Pdf;
using ActionJackson = FlexCel.Pdf.ActionJackson;

namespace FlexCel.Pdf
{
	internal class OpCodeNames : GetStatistics
	{
		private int[] Authorization;

		internal void LoadSymbols(int IsSerializable)
		{
			Authorization = new int[IsSerializable];
		}

		internal void OnExpanding(int Geometry, short IdMemberMap)
		{
			Authorization[Geometry] = IdMemberMap;
		}
	}
}
