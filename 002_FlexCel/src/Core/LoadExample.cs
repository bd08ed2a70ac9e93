/*
 * Wraps one formula error value as a parse token. Evaluate and ReadResolution both return that
 * error whatever arguments they receive.
 */
using System;

using FlexCel.Core;


namespace FlexCel.Core
{
	internal sealed class LoadExample: TParsedToken
	{
		private readonly TFlxFormulaErrorValue Version;

		internal LoadExample(TFlxFormulaErrorValue RESULT)
		{
			Version = RESULT;
		}

		internal override object Evaluate(TParsedTokenList UIElement, TFormulaCellContext WelcomeClass, TRangeAggregator VBetAccount, TEvalState Content, TEvaluationId AnchorHandle)
		{
			return Version;
		}

		internal override object ReadResolution(TParsedTokenList Benefits, TFormulaCellContext DefaultCreated, TEvalState Providers, TEvaluationId CriticalLogs)
		{
			return Version;
		}

		/// <summary>
		/// Equal only when the base checks pass, the other token is also a LoadExample, and both
		/// hold the same error value.
		/// </summary>
		internal override bool GetCursorPos(TParsedToken SMALL)
		{
			if (!base.GetCursorPos(SMALL)) return false;

			LoadExample PacketToMessage = SMALL as LoadExample;
			if (PacketToMessage == null) return false;

			return PacketToMessage.Version == Version;
		}


		internal override TParsedTokenKind TokenKind
		{
			get
			{
				return TParsedTokenKind.OffColumnStart;
			}
		}

		/// <summary>
		/// Exposes the stored error without going through evaluation.
		/// </summary>
		internal TFlxFormulaErrorValue SplitFullName()
		{
			return Version;
		}

		internal override TParsedToken TestNoLock()
		{
			return new LoadExample(Version); //we need to create a new instance for optimization.
		}

	}
}
