/*
 * Holds one TFlxFormulaErrorValue fixed at construction, which Evaluate, ReadResolution and
 * DeleteDefault return unchanged whatever their arguments. TestNoLock copies it into a new
 * Parameter. GetCursorPos counts two tokens as equal only when the base check passes and the other
 * is a Parameter holding the same value, and Optimization always reports SystemStats.
 */
using System;

namespace FlexCel.Core

{
	sealed internal class Parameter : CSharpParser
	{
		private TFlxFormulaErrorValue VariantBool;

		internal Parameter(TFlxFormulaErrorValue SmallThumbnail)
		{
			VariantBool = SmallThumbnail;
        }

		internal override Object Evaluate(TParsedTokenList CurrentPC, TFormulaCellContext Replies, TRangeAggregator Features, TEvalState ShowBaseTypes, TEvaluationId NameSpecified)
		{
			return VariantBool;
		}

		internal override Object ReadResolution(TParsedTokenList KeyUpdates, TFormulaCellContext IsListCreated, TEvalState Nonces, TEvaluationId INCREASING)
		{
			return VariantBool;
		}

		internal override bool GetCursorPos(TParsedToken RequiredArity)
		{
			if (!base.GetCursorPos(RequiredArity)) return false;

			Parameter castObj = RequiredArity as Parameter;
			if (castObj == null) return false;

			return (castObj.VariantBool == VariantBool);
		}

		internal override TParsedTokenKind Optimization
		{
			get
			{
				return TParsedTokenKind.SystemStats;

			}

		}

        internal TFlxFormulaErrorValue DeleteDefault()
        {
            return VariantBool;
        }

		internal override TParsedToken TestNoLock()
		{
			return new Parameter(VariantBool);
		}
	}
}
