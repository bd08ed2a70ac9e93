/*
 * A tree node that holds bytes, a text, a LeafVFTPath and child nodes; DoneRecovering returns a
 * deep copy of the whole tree.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal class HttpCompleted
	{
		internal List<HttpCompleted> LayoutMask = new List<HttpCompleted>();
		internal byte[] Rectangular;
		internal String NumExecutions;
		internal LeafVFTPath SeqRange2;

		public HttpCompleted()
		{
		}

		internal HttpCompleted DoneRecovering()
		{
			HttpCompleted res = new HttpCompleted();
			// The bytes get a new array, so changing either copy's bytes leaves the other alone.
			if (Rectangular != null) { res.Rectangular = new byte[Rectangular.Length]; Array.Copy(Rectangular, res.Rectangular, res.Rectangular.Length); }
			res.NumExecutions = NumExecutions;
			res.SeqRange2 = SeqRange2;
			if (LayoutMask != null)
				for (int i = 0; i < LayoutMask.Count; i++)
				{
					// Each child is copied the same way, recursively.
					res.LayoutMask.Add(LayoutMask[i].DoneRecovering());
				}

			return res;

		}
	}
}
