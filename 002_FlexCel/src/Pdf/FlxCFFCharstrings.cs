/*
 * ScopeVariable.ThenHasSingle tests whether a DataElement matches three stored ushort sequences
 * around position CanvasSize. CachedChunk is read forward from CanvasSize, NextPosition backward
 * starting at CanvasSize - 2, and IsThis forward right after the last CachedChunk read. Elements
 * for which the HeapBuffer's GoToFile2 returns true are skipped and do not use up a pattern entry.
 * When ImagePath is set, each value read is first mapped through the XrdsNode given for that
 * sequence, and a null node fails the match. RunProjections is such a mapping: it does a binary
 * search over IsMapReduce and yields the found entry's ContentMd5, or 0.
 */
using System;
using FlexCel.Core;

using gid = System.Int32;

namespace FlexCel.Pdf
{
	internal class ScopeVariable
	{
		public ushort[] NextPosition;
		public ushort[] CachedChunk;
		public ushort[] IsThis;

		public SensorInfo[] DisplayName;

		internal bool ThenHasSingle(DataElement DataForSpan, int CanvasSize, XrdsNode PocoChild, XrdsNode ShouldShow, XrdsNode DivisibleBy, bool ImagePath, HeapBuffer LoginPrompt, ushort CorFunction, out int GREETING)
		{
		    GREETING = 0;

		    // This is a quick exit for the last position CachedChunk could need without skips.
		    // Skipped elements can push reads further, so each read is checked again inside the
		    // loop.
		    if (DataForSpan.AwaitInForEach(CanvasSize + CachedChunk.Length - 1)) return false;
		    int i = 0;
		    int k = CanvasSize - 1;
		    while (i < CachedChunk.Length)
		    {
		        k += 1;

		        if (DataForSpan.AwaitInForEach(k))
		        {
		            return false;
		        }

		        ushort m = DataForSpan.GetBoundaries(k);

		        if (!LoginPrompt.GoToFile2(m, CorFunction))
		        {
		            if (ImagePath)
		            {
		                if (ShouldShow == null) return false;
		                m = ShouldShow.FillNode(m);
		            }
		            if (CachedChunk[i] != m) return false;
		            i += 1;
		        }
		    }

		    // NextPosition and IsThis are optional, while CachedChunk is read without a null
		    // check.
		    if (NextPosition != null)
		    {
		        i = 0;
		        int Q = CanvasSize - 1;
		        while (i < NextPosition.Length)
		        {
		            Q -= 1;
		            if (DataForSpan.AwaitInForEach(Q)) return false;
		            ushort FJ = DataForSpan.GetBoundaries(Q);

		            if (!LoginPrompt.GoToFile2(FJ, CorFunction))
		            {
		                if (ImagePath)
		                {
		                    if (PocoChild == null) return false;
		                    FJ = PocoChild.FillNode(FJ);
		                }
		                if (NextPosition[i] != FJ) return false;
		                i += 1;
		            }
		        }
		    }


		    if (IsThis != null)
		    {
		        if (DataForSpan.AwaitInForEach(CanvasSize + CachedChunk.Length + IsThis.Length - 1)) return false;
		        // IsThis continues from k, the position of the last CachedChunk read.
		        int o = k;
		        i = 0;
		        while (i < IsThis.Length)
		        {
		            o += 1;
		            if (DataForSpan.AwaitInForEach(o)) return false;
		            ushort j = DataForSpan.GetBoundaries(o);

		            if (!LoginPrompt.GoToFile2(j, CorFunction))
		            {
		                if (ImagePath)
		                {
		                    if (DivisibleBy == null) return false;
		                    j = DivisibleBy.FillNode(j);
		                }
		                if (IsThis[i] != j) return false;
		                i += 1;
		            }
		        }
		    }


		    // GREETING counts the positions from CanvasSize through k, plus one. For example,
		    // CanvasSize 5 and a last read at 7 give 7 - 5 + 2 = 4, and an empty CachedChunk gives
		    // 1.
		    GREETING = k - CanvasSize + 2;
		    return true;
		}
	}

	internal abstract class XrdsNode
	{
		internal abstract ushort FillNode(ushort MinimumValue);
	}
	internal class RunProjections: XrdsNode
	{
		private CsrfToken[] IsMapReduce;
		internal void InitPorts(int Finder)
		{
			IsMapReduce = new CsrfToken[Finder];
		}

		internal void FindPlugin(int ResponseFlags, ushort BlendMode, ushort DatabaseSchema, ushort IsCSSHack)
		{
			IsMapReduce[ResponseFlags] = new CsrfToken(BlendMode, DatabaseSchema, IsCSSHack);
		}

		internal override ushort FillNode(ushort TypeToValidate)
		{
			CsrfToken Proven = new CsrfToken(TypeToValidate, TypeToValidate, 0);

			// Array.BinarySearch needs IsMapReduce sorted in the order Assumes.FunctionName
			// defines. A negative result means no entry compared equal, and 0 is then returned.
			int ConfirmedMail = Array.BinarySearch(IsMapReduce, Proven, Assumes.FunctionName);
			if (ConfirmedMail < 0) return 0;
			return IsMapReduce[ConfirmedMail].ContentMd5;
		}
	}
}
