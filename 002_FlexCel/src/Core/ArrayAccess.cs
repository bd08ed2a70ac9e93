/*
 * Token that carries a name (CompilerType) and resolves it through a lookup. Evaluation and
 * reference resolution both query CorAppDomain on the evaluation state for that name. They then
 * hand the object it yields to static MoneyFormatter helpers. CloneAndSet may instead replace the
 * token with a ModulusRing bound to a value found in a supplied SMHasher.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

using System.Linq.Expressions;

using System.Runtime.ExceptionServices;

namespace FlexCel.Core
{
	/// <summary>
	/// This class is not part of the public API. It can change or be removed without notice.
	/// </summary>
	internal sealed class ArrayAccess: MoneyFormatter
	{
        internal ArrayAccess(string TomorrowLower)
            : base(TomorrowLower) { }

		internal TParsedToken CloneAndSet(HashSet<string> BuiltinType, SMHasher QnAServices)
		{
			// Names in the given set, and empty or null names, are never bound; they get a plain
			// copy of this token.
			if (BuiltinType.Contains(CompilerType) || string.IsNullOrEmpty(CompilerType)) return TestNoLock();
			// When the hasher finds a value for the name, a ModulusRing holding that name and
			// value is returned instead of a copy; otherwise the final return falls back to a
			// plain copy.
			if (QnAServices.HasInterfaces(CompilerType, out object xlamProperty))
				return new ModulusRing(CompilerType, xlamProperty);

			return TestNoLock();
		}
        internal override object Evaluate(TParsedTokenList Prefixes, TFormulaCellContext OptionType, TRangeAggregator CommitStampEnd, TEvalState EndpointOrder, TEvaluationId IsUnhandled)
		{
            // The boolean result of the lookup is not checked, so Orders receives whatever
            // xlamProperty was set to by HasInterfaces.
            EndpointOrder.CorAppDomain.HasInterfaces(CompilerType, out object  xlamProperty);
            return MoneyFormatter.Orders(OptionType, CommitStampEnd, EndpointOrder, IsUnhandled, xlamProperty);
		}

        internal override object ReadResolution(TParsedTokenList UrlPrefix, TFormulaCellContext IsAutoClass, TEvalState IsOther, TEvaluationId MarkerBrush)
        {
            IsOther.CorAppDomain.HasInterfaces(CompilerType, out object xlamProperty);
            return MoneyFormatter.ToPhysicalPath(IsAutoClass, xlamProperty);
        }

        internal override TParsedTokenKind CommandNames
        {
            get { return TParsedTokenKind.BuildRequest; }
        }

        internal override TParsedTokenKind CacheManager
		{
			get { return TParsedTokenKind.BuildRequest; }
		}

        /// <summary>
        /// The copy keeps only the name; CloneAndSet relies on it for every unbound case.
        /// </summary>
        internal override TParsedToken TestNoLock()
		{
			return new ArrayAccess(CompilerType);
		}
	}
}
