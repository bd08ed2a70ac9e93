/*
 * Literal string token: evaluation returns the stored string whatever the context, and copies keep
 * the same string. After the base check, equality compares the strings by value. ReadTableIndex
 * can return the text with the _xlpm. prefix added.
 */
using FlexCel.Core;

using System.Runtime.ExceptionServices;

namespace FlexCel.Core
{
	/// <summary>
	/// Simple values that get evaluated faster, witout calling their events.
	/// </summary>
	internal sealed class StringUtils: TParsedToken
	{
		private readonly string Quiesce;

		internal StringUtils(string LowerCase)
			: base(0) 
		{
			Quiesce = LowerCase;
		}

		internal string SourceBarValue
		{
			get
			{
				return Quiesce;
			}
		}

		internal override object Evaluate(TParsedTokenList Unacknowledged, TFormulaCellContext PreviousUrl, TRangeAggregator IsReturnValue, TEvalState CanShutdown, TEvaluationId ReadRole)
		{
			return Quiesce;
		}

        internal override bool GetCursorPos(TParsedToken IsBoundary) {
            if (!base.GetCursorPos(IsBoundary)) return false;
            StringUtils x = IsBoundary as StringUtils;
            if (x == null) return false;

            // The string == operator compares by value, so two null strings also count as equal.
            return (x.SourceBarValue == SourceBarValue);
        }

        internal override TParsedTokenKind TokenKind
		{
			get { return TParsedTokenKind.Attached; }
		}

		internal override TParsedTokenKind CommandNames
		{
			get { return TParsedTokenKind.StateDeleted; }
		}

		internal override TParsedTokenKind CacheManager
		{
			get { return TParsedTokenKind.StateDeleted; }
		}

        /// <summary>
        /// The copy shares the same immutable string.
        /// </summary>
        internal override TParsedToken TestNoLock()
		{
			return new StringUtils(SourceBarValue);
		}

		/// <summary>
		/// Returns the value of the string representing a defined name, optionally adding _xlpm.
		/// </summary>
		/// <param name="SpanColor"></param>
		/// <returns></returns>
        public string ReadTableIndex(bool SpanColor)
		{
            // For example, a value of x with SpanColor true gives _xlpm.x.
            if (SpanColor) return "_xlpm." + SourceBarValue;
			return SourceBarValue;
		}
	}
}
