/*
 * Wraps an ObjectScanner and exposes copy, write and total operations over it.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
	internal class FixedBufferPtr
	{
		internal ObjectScanner AssemblyLinked;
		public FixedBufferPtr ()
		{
			AssemblyLinked = new ObjectScanner ();
		}
		/// <summary>
		/// The new instance starts with a fresh scanner, which ParseHundreds fills from this one
		/// using PrimalityTest.
		/// </summary>
		internal FixedBufferPtr AutoComplete(OperatorCast PrimalityTest)
		{
			FixedBufferPtr ecollyC = new FixedBufferPtr ();
			ecollyC.AssemblyLinked.ParseHundreds (AssemblyLinked, PrimalityTest);
			return ecollyC;
		}

		internal void ReportMatch(PragmaCmd ExitFlag, OutlineData RankCode)
		{
			AssemblyLinked.GetFragment (ExitFlag, RankCode, 0);
		}

		/// <summary>
		/// The cast to int narrows whatever TotalTime holds.
		/// </summary>
		internal int UnmapProperty()
		{
			return (int)AssemblyLinked.TotalTime;
		}

 
	}
}
