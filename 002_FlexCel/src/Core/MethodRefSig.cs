/*
 * Base for binary operators between references. Both operands are evaluated as lists of ranges, a
 * subclass combines them in ExtensionTest1, and the result is returned either as a reference
 * (GetSetting3) or as cell values (TryGetType). Each range is a two-element TCellRef array holding
 * its corners.
 */
namespace FlexCel.Core
{
	internal abstract class MethodRefSig: DiscardedSym
	{
		private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

		protected abstract object ExtensionTest1(ParserService first, ParserService second);

		internal MethodRefSig()
			: base(2)
		{
		}

		#region INode Members

		internal override object TryGetType(ChangePassword state, DoubleOps xlf, MisfireHandler context, TEvalState parse1, CodeTimer path)
		{
			object o = GetSetting3(state, xlf, parse1, path);
			if (o is TFlxFormulaErrorValue) return o;

			// A single range must be in the workbook xlf evaluates, with both corners in that same
			// workbook, or the result is #REF. The sheet is taken from the first corner only.
			TCellRef[] ops = o as TCellRef[];
			if (ops != null) 
			{
				if (xlf.SocketTimeout != ops[0].UseProperties || ops[0].UseProperties != ops[1].UseProperties) 
					return TFlxFormulaErrorValue.ErrRef;
				return context.PeekUpperChar(xlf, ops[0].UseGrouping, ops[0].Current, ops[0].Current, ops[0].Connection, ops[0].Forwarders, ops[1].Connection, ops[1].Forwarders, parse1, path);
			}

			// A list is read range by range, and the values are merged with context.HandleSubAny.
			// An error from one step stops the loop at the start of the next iteration.
			ParserService sops = o as ParserService;
			if (sops != null) 
			{
				object res = null;
				for (int i = 0; i < sops.OldNode; i++)
				{
					if (res is TFlxFormulaErrorValue) return res;
					ops = sops[i];
					if (xlf.SocketTimeout != ops[0].UseProperties || ops[0].UseProperties != ops[1].UseProperties) 
						return TFlxFormulaErrorValue.ErrRef;
					res = context.HandleSubAny(res, context.PeekUpperChar(xlf, ops[0].UseGrouping, ops[0].Current, ops[1].Current, ops[0].Connection, ops[0].Forwarders, ops[1].Connection, ops[1].Forwarders, parse1, path), xlf.TableName);
				}

				return res;
			}

			// Any other result, including null from a subclass, gives #REF.
			return TFlxFormulaErrorValue.ErrRef;
		}

		internal override object GetSetting3(ChangePassword state, DoubleOps xlf, TEvalState parse1, CodeTimer path)
		{
			ParserService first = null;
            object[,] Values = null;
            // Both operands are evaluated as references in this order. The first error is
            // returned, and ExtensionTest1 is not called.
            TFlxFormulaErrorValue firstErr = NotFound.TestIsNumber(state, xlf, parse1, path, out first, out Values, TFlxFormulaErrorValue.ErrValue, false, true, true);
			if (firstErr != NoError) return firstErr;

			ParserService second = null;
			TFlxFormulaErrorValue secondErr = NotFound.TestIsNumber(state, xlf, parse1, path, out second, out Values, TFlxFormulaErrorValue.ErrValue, false, true, true);
            if (secondErr != NoError) return secondErr;

			return ExtensionTest1(first, second);
		}


		#endregion
	}
}
