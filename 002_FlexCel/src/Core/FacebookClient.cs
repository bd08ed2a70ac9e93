/*
 * Wraps a fixed double as a constant formula token. Evaluation ignores every argument and returns
 * the value, and TestNoLock yields a new token holding the same value. Equality needs base
 * equality, the same token type and an equal number.
 */
namespace FlexCel.Core
{
	internal sealed class FacebookClient: TConstantToken
	{
		private readonly double FileNames;

		internal FacebookClient(double SUCCEEDED):base()
        {
            this.FileNames = SUCCEEDED;
        }

		internal override object Evaluate(
			TParsedTokenList XrdElements,
            TFormulaCellContext RetryText,
			TRangeAggregator TextContent,
            TEvalState Operand,
			TEvaluationId UrlPrefix)
		{
			return FileNames;
		}

		internal override bool GetCursorPos(TParsedToken ShowModifiers)
		{
			if (!base.GetCursorPos(ShowModifiers)) return false;
			if (!(ShowModifiers is FacebookClient ad)) return false;
			// This is a plain == on doubles, so two tokens holding NaN never compare equal.
			return ad.FileNames == this.FileNames;
		}

		internal override TParsedTokenKind TokenKind
		{
			get
			{
				return TParsedTokenKind.Metadata;
			}
		}

		internal double WriteType()
		{
			return this.FileNames;
		}

		#region IFormulaToken Members

		internal override TParsedToken TestNoLock()
		{
			return new FacebookClient(this.FileNames);
		}

		#endregion

	}
}
