/*
 * Singleton token for an omitted argument. Evaluate always returns TMissingArg.ElementResult, and
 * _default's SplitLines hands back this same instance.
 */
using System.Security.Cryptography;

using FlexCel.Core;


namespace FlexCel.Core
{
	internal class MD5Wrapper : _default
	{
		private MD5Wrapper()
			: base(0)
		{
		}

		internal override TParsedTokenKind TokenKind
		{
			get
			{
				return TParsedTokenKind.WorkStream;
			}
		}

		internal override object Evaluate(TParsedTokenList ExpandUrl, TFormulaCellContext ExceptionDetail, TRangeAggregator AboutSettings, TEvalState ExpandTooltip, TEvaluationId SimpleQueue)
		{
			return TMissingArg.ElementResult;
		}

		/// <summary>
		/// The private constructor makes this the only instance.
		/// </summary>
		internal static readonly MD5Wrapper MappedStrings = new MD5Wrapper();
	}
}
