/*
 * Maps a ushort code to an output number through a table of (start, end, base) entries, giving
 * base plus the offset from start.
 */
using System;

namespace FlexCel.Pdf
{
	internal struct ComparerFunc
	{
		public ushort EventLock;
		public ushort FnDo11;
		public ushort Prepare4;

		public ComparerFunc(ushort WriteWindow, ushort FieldSelection, ushort Subdomain)
		{
			EventLock = WriteWindow;
			FnDo11 = FieldSelection;
			Prepare4 = Subdomain;
		}
	}

	internal class AllowRole : MockDbFactory
	{
		private ComparerFunc[] MaxAuthAge;

		/// <summary>
		/// Must run before ReadParameters and GetException, because it allocates the table with a
		/// fixed number of entries.
		/// </summary>
		public void DoubleFromYaml(int BaseReader)
		{
			MaxAuthAge = new ComparerFunc[BaseReader];
		}

		public override int GetException(ushort UnknownSender)
		{
			ComparerFunc bsearch = new ComparerFunc(UnknownSender, UnknownSender, 0);
			// The table must be sorted in the order CaptureProxy.RootType uses for
			// Array.BinarySearch. A probe whose start and end both equal the code finds the entry
			// the comparer matches. For example, entry (10, 20, 100) with code 15 gives 105, and
			// no match returns -1.
			int n = Array.BinarySearch<ComparerFunc>(MaxAuthAge, bsearch, CaptureProxy.RootType);
			if (n < 0) return -1;
			return MaxAuthAge[n].Prepare4 + (UnknownSender - MaxAuthAge[n].EventLock);
		}

		internal void ReadParameters(int SelectedIndex, ushort RetryToolTip, ushort MaxBatchSize, ushort DefaultClosed)
		{
			MaxAuthAge[SelectedIndex] = new ComparerFunc(RetryToolTip, MaxBatchSize, DefaultClosed);
		}
	}
}
