/*
 * Record type whose data holds a run count followed by pairs of values, FirstChar then FontIndex
 * for each run; Test1Key recomputes the Effect of the copy made by the base.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class Command2: SelectorButton
	{
		internal Command2(int Id, byte[] Data): base(Id, Data)
		{
		}

		internal TRTFRun[] ToLocalTime()
		{
			int RunsCount = CheckOut(0);
			if (RunsCount <= 0) return null;
			TRTFRun[] r = new TRTFRun[RunsCount];
			// Runs start at offset 2, and each value takes 2; with a count of 2, run 0 reads
			// offsets 2 and 4, and run 1 reads 6 and 8.
			int j = 2;
			int i = 0;
			while (i < r.Length)
			{
				r[i].FirstChar = CheckOut(j);
				j += 2;
				r[i].FontIndex = CheckOut(j);
				j += 2;
				i++;
			}
			return r;
		}

		internal override AssocFn Test1Key(QualifiedType Sheet, FlagsHandle Info)
		{
			Command2 Result= (Command2) base.Test1Key (Sheet, Info);

			IntParser ec = Info.IMPLICIT;
			IntParser sc = Info.JsClustered;
			Int32JsonToken.CalcChunkNum(2, 4, ec, sc, Effect, ref Result.Effect);
			return Result;
		}




	}
}
