/*
 * Implements a two-operand formula token that is shared through one cached instance. Evaluate
 * reads two values from the token list, stops at the first error value, and passes both values
 * with the workbook's 1904 date flag to the aggregator's TestPushAll. ReadResolution reads two
 * reference results the same way and combines them with DeleteFromAEL called on the first one
 * read.
 */
using System;

namespace FlexCel.Core
{
	internal class AssignHash: ProductType
	{
		private AssignHash():base(2){}

		/// <summary>
		/// A static instance to use as cached class.
		/// </summary>
		internal static readonly AssignHash LocalFilePath = new AssignHash();

		#region IOpCode Members

		internal override TParsedTokenKind TokenKind
		{
			get {return TParsedTokenKind.SlashChar;} 
		}

		internal override object Evaluate(TParsedTokenList Addin, TFormulaCellContext Info, TRangeAggregator Parent, TEvalState ActionExecute1, TEvaluationId TryMethod2)
		{
			// Operands are read one after the other from the shared list, and an error in the
			// first one returns before the second is read.
			object val2 = Addin.EvaluateNextWith(Info, Parent, ActionExecute1, TryMethod2);
			if (val2 is TFlxFormulaErrorValue) return val2;
			object val1 = Addin.EvaluateNextWith(Info, Parent, ActionExecute1, TryMethod2);
			if (val1 is TFlxFormulaErrorValue) return val1;

            return Parent.TestPushAll(val2, val1, Info.Dates1904);
		}

		internal override object ReadResolution(TParsedTokenList Buffer, TFormulaCellContext EventListener2, TEvalState EventListener1, TEvaluationId Arbiter)
		{
		    ScriptResult value2Array = null;
            object[,] dummyArray = null;

			TFlxFormulaErrorValue err = TParsedToken.DecompileNodes(Buffer, EventListener2, EventListener1, Arbiter, out value2Array, out dummyArray, false);

            if (err != TFlxFormulaErrorValue.ErrNoError) return err;

			ScriptResult value1Array = null;
			err = TParsedToken.DecompileNodes(Buffer, EventListener2, EventListener1, Arbiter, out value1Array, out dummyArray, false);
			
            if (err != TFlxFormulaErrorValue.ErrNoError) return err;
			// value2Array is changed in place and returned; value1Array is only passed as the
			// argument.
			value2Array.DeleteFromAEL(value1Array);

			return value2Array;
		}

		#endregion

	}
}
