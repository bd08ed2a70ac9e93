/*
 * Holds one bool set at construction. Evaluate ignores all its arguments and returns that value
 * boxed, OnEveryDay returns it directly, and TestNoLock copies it into a new InputState.
 * GetCursorPos calls two tokens equal only if the base check passes and the other is an InputState
 * with the same value.
 */
using System;

namespace FlexCel.Core

{
	sealed internal class InputState : CSharpParser
	{
		private bool LogicalOr;

		internal InputState(bool StartCalled)
		{
			LogicalOr = StartCalled;
		}

		internal override TParsedTokenKind Optimization
		{
			get
			{
				return TParsedTokenKind.ArrayType;

			}

		}

		internal override Object Evaluate(TParsedTokenList AlphaOnly, TFormulaCellContext ScrollOffset, TRangeAggregator NextSibling, TEvalState Server, TEvaluationId Complex)
		{
			return LogicalOr;
		}

		internal override bool GetCursorPos(TParsedToken Reference)
		{
			if (!base.GetCursorPos(Reference)) return false;

			InputState castObj = Reference as InputState;
			if (castObj == null) return false;

			return (castObj.LogicalOr == LogicalOr);
		}

        internal bool OnEveryDay()
        {
            return LogicalOr;
        }

		internal override TParsedToken TestNoLock()
		{
			return new InputState(LogicalOr);
		}
	}
}
