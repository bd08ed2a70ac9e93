/*
 * Holds a BranchesSample array. AddOrReplace returns a new NullSource whose array, when present,
 * has the same length, with each slot holding StoreElements() of the matching entry.
 */
using FlexCel.Core;
using FlexCel.Pdf;
using FlexCel.Report;
using FlexCel.Render;
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
	internal class NullSource
	{
		internal BranchesSample[] Localloc;

		internal NullSource AddOrReplace()
		{
			NullSource r = new NullSource();

			if (this.Localloc != null)
			{
				r.Localloc = new BranchesSample[this.Localloc.Length];

				for (int i = 0; i < this.Localloc.Length; i++)
				{
					r.Localloc[i] = this.Localloc[i].StoreElements();
				}
			}
			return r;
		}
	}
}
