/*
 * Computes a variance in two passes. One call collects the sum and count to get the mean. The
 * input cursor is then rewound, and each value's squared distance from that mean is summed and
 * divided by the count less size.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class MemberBase: ExitKind
	{
		private int size;
		internal MemberBase(int count, LeafCmplx80 xls, Select NumberFormatting, int size, bool CheckInterrupted)
			:base(count, xls, NumberFormatting, 0, CheckInterrupted, false)
		{
			this.size = size;
		}

		internal override object WritePrepare(ActionBehavior Outputs, InMemoryCache Input, NoLRUCache xls, BooleanAuto EnListeners, StubHandler DynamicPrologue)
		{
			return ValidateCopier(IsSelected, HasAny, BtnDown, AllOperations, size, Outputs, Input, EnListeners, DynamicPrologue);
		}


		internal static object ValidateCopier(int Count, int offset, bool CreateToken, bool Dynamic, int size, ActionBehavior Outputs, InMemoryCache Input, BooleanAuto Saving, StubHandler Doc)
		{
			//https://support.office.com/en-us/article/var-and-varp-functions-41a7bf24-a163-4720-a354-6ac03e6678a3
			UnCheckedExpr Func = Dynamic ? UnCheckedExpr.Username : UnCheckedExpr.Stacktrace;

			// The position is saved before the first pass so that DeserializeUTC can rewind
			// Outputs for the second.
			int pos = Outputs.AcceptElements();
			object result = ExitKind.Test1x2x1(Count, offset, CreateToken, Dynamic, Outputs, Input, Func, Saving, Doc, false, false);
			if (result is TFlxFormulaErrorValue) return result;

			PdbFile details = result as PdbFile;
			if (details == null) return TFlxFormulaErrorValue.ErrNA;
			if (details.SeqRange4 <= 0) return TFlxFormulaErrorValue.ErrDiv0;

			Outputs.DeserializeUTC(pos);

			double Mediana = details.Fetcher / details.SeqRange4;
			MyService a = new MyService(Mediana, Dynamic);

			double squareDiff = 0;
			long count = 0;
			for (int i = offset; i < Count; i++)
			{
				object objr = Outputs.UseIfValid(Input, a, Saving, Doc);
				if (objr is TFlxFormulaErrorValue) return objr;
				PdbFile det = objr as PdbFile;
				if (det == null)
				{
					double d;
					if (SharpTreeNode.WrapComment(objr, out d))
					{
						squareDiff += (d - Mediana) * (d - Mediana);
						count++;
					}
					else
						return TFlxFormulaErrorValue.ErrValue;
				}
				else
				{
					// A sub-result already carries its own squared-difference sum and count, which
					// are added as they are; when CreateIndexes is set, its Secondary value is
					// returned instead.
					if (det.CreateIndexes) return det.Secondary;
					squareDiff += det.Fetcher;
					count += det.SeqRange4;
				}
			}

			if (count - size <= 0) return TFlxFormulaErrorValue.ErrDiv0;
			// With values 2, 4, 6 the mean is 4 and the squared differences sum to 8; size 1 gives
			// 8 / 2 = 4, size 0 gives 8 / 3.
			return squareDiff / (count - size);
		}
	}
}
