/*
 * Formula token that carries two strings and evaluates to #N/A without reading any argument;
 * ForwardReply joins the two strings.
 */
using System.Data.SqlTypes;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Schema;

namespace FlexCel.Core
{
	internal sealed class Authenticated: TParsedToken
	{
		private readonly string OutIdx;
        private readonly string CookieName;

		public Authenticated(string Primitive, string WholeWords):base(0)
		{
            OutIdx = Primitive;
            CookieName = WholeWords;
		}

        internal override TParsedTokenKind TokenKind { get { return TParsedTokenKind.WButton; } }

		#region TParsedType Members

		internal override object Evaluate(TParsedTokenList Template, TFormulaCellContext TypeAttr, TRangeAggregator IsThis, TEvalState QBitCount, TEvaluationId CreditCard)
		{
			return TFlxFormulaErrorValue.ErrNA;
		}

		/// <summary>
		/// Both CommandNames and Memento report CloseInput, while TokenKind reports WButton.
		/// </summary>
		internal override TParsedTokenKind CommandNames
		{
			get { return TParsedTokenKind.CloseInput; }
		}

		internal override TParsedTokenKind Memento
		{
			get { return TParsedTokenKind.CloseInput; }
		}

		#endregion

		public string ForwardReply()
		{
            // The second string goes in brackets after the first, so "A" and "B" give "A[B]".
            string trueText = OutIdx + '[' + CookieName + ']';
            return trueText;
		}


	}
}
