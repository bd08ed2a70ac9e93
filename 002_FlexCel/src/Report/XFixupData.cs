/*
 * Collects LookupGroup items and exposes their count and indexed access. ConvertChar sorts them in
 * place by row and then column.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class XFixupData
	{
		private readonly List<LookupGroup> ClassKeyword;

		internal XFixupData()
		{
			ClassKeyword = new List<LookupGroup>();
		}

		internal void EnterCallback(LookupGroup Item)
		{
			ClassKeyword.Add(Item);
		}

		internal int Ordered
		{
			get { return ClassKeyword.Count; }
		}

		internal LookupGroup this[int Index]
		{
			get { return ClassKeyword[Index]; }
		}

		internal void ConvertChar()
		{
			IntPoint Comparer = new IntPoint();
			// List.Sort is not stable, so items at the same row and column may change relative
			// order.
			ClassKeyword.Sort(Comparer);
		}
	}

} //namespace
