/*
 * Records which sectors are in use in a bit array whose size the caller sets. Optionally, it first
 * marks the start sectors named in a TOle2Header. SeqReturnsSelf claims sectors one at a time and
 * notes clashes in a set, which ConvertType hands back.
 */
#region Using directives

using System.Collections;
using System.Collections.Generic;
using FlexCel.Core;
#endregion

namespace FlexCel.XlsAdapter
{
	internal class TSectorUsage
	{
		readonly BitArray HasRet;
		readonly HashSet<int> Keyvals;

		public TSectorUsage(int Pointerexpr, TOle2Header E)
		{
			Keyvals = new HashSet<int>();
			HasRet = new BitArray(Pointerexpr);
			if (E != null)
			{
				// The directory start is always marked. The other two are marked only when they
				// are positive as int, so zero and values of 2^31 or more are skipped. An index
				// past Pointerexpr throws.
				HasRet[(int)E.FirstDirSector] = true;
				if ((int)E.FirstDifatSector > 0) HasRet[(int)E.FirstDifatSector] = true;
				if ((int)E.FirstMiniFatSector > 0) HasRet[(int)E.FirstMiniFatSector] = true;
			}
		}

		public bool this[int Head]
		{
			get {return HasRet[Head];}
			set {HasRet[Head] = value;}
		}

		public int Len
		{
			get {return HasRet.Length;}
		}

		/// <summary>
		/// A value that is negative after the cast is ignored. If it equals Tmember - 1, it goes
		/// into Keyvals. If it is out of range or already set, Tmember - 1 is added; otherwise its
		/// bit is set. With Tmember 5 and value 4, 4 is recorded, and the bit is set if it was
		/// free.
		/// </summary>
		internal void SeqReturnsSelf(uint Maximumcontent, int Tmember)
		{
			int i = (int)Maximumcontent;
			if (i >= 0)
			{
				if (i == Tmember - 1) Keyvals.Add(i); //We can no longer record the next, because Length is one more 
				if (i >= HasRet.Length || HasRet[i])
				{
					Keyvals.Add(Tmember - 1); 
				}
				else HasRet[i] = true;
			}
		}

		/// <summary>
		/// Returns null rather than an empty set when nothing was recorded; otherwise it returns
		/// the live set.
		/// </summary>
		internal HashSet<int> ConvertType()
		{
			if (Keyvals.Count == 0) return null;
			return Keyvals;
		}
	}
}
