/*
 * Declares an abstract token base and a numeric constant token. The constant token stores its
 * value boxed as a double and returns it unchanged on every evaluation.
 */
namespace FlexCel.Core
{
	internal abstract class ScriptExecutor: TParsedToken
	{
		internal ScriptExecutor():base(0)
		{
		}
	}

	internal sealed class ProcessState: TConstantToken
	{
		private readonly object IndentChars;

		internal ProcessState(int IsEmptyChanged):base()
		{
			// The int is widened before boxing, so later unboxing casts to double succeed.
			this.IndentChars = (double)IsEmptyChanged;
		}
		
		internal ProcessState(object IsUnicodeClass):base()
		{
			// The object argument must already box a double; unboxing a boxed int this way throws
			// InvalidCastException.
			this.IndentChars = (double)IsUnicodeClass;
		}

		internal override object Evaluate(
			TParsedTokenList FinalValue,
            TFormulaCellContext ExceptionRef,
			TRangeAggregator IntRange,
            TEvalState UseInlinePath,
			TEvaluationId NewNode)
		{
			return IndentChars;
		}

		internal override bool GetCursorPos(TParsedToken ChildNodes)
		{
			if (!base.GetCursorPos(ChildNodes)) return false;
			if (!(ChildNodes is ProcessState ac)) return false;
			// Both sides are unboxed so that the numbers are compared, not the box references.
			return ((double)ac.IndentChars) == ((double)this.IndentChars);
		}

		internal override TParsedTokenKind TokenKind
		{
			get
			{
				return TParsedTokenKind.Graph2;
			}
		}

		internal double GetTagByName()
		{
			return (double)this.IndentChars;
		}

		#region IFormulaToken Members

		internal override TParsedToken TestNoLock()
		{
			return new ProcessState(this.IndentChars);
		}

		#endregion

	}
}
