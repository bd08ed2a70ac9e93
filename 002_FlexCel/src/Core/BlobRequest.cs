/*
 * A TextDocument token that looks its own name, BacAdjustment, up in a name-to-value table.
 * Evaluate and ReadResolution read the value from the evaluation state's VersionField and hand it
 * to shared TextDocument helpers. ConfigureProxy instead swaps in a PowFunction carrying the
 * value, when the name is bound in the given FieldSpec.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	[Alias("Object", "TFormulaValue")]
	internal sealed class BlobRequest: TextDocument
	{
		#region Constructors
		internal BlobRequest(string ExpirationDate):base(ExpirationDate)
		{
		}
		#endregion

		internal TParsedToken ConfigureProxy(System.Collections.Generic.HashSet<string> Details, FieldSpec SomeCoolValues)
		{
			// A name found in the exclusion set, or an empty name, is never substituted; a fresh
			// copy of this token is returned instead.
			if (Details.Contains(BacAdjustment) || String.IsNullOrEmpty(BacAdjustment))
				return TestNoLock();

			object o;
			// When JobsResumed finds no value for the name, a copy of this token is returned, so
			// the result is always a new token.
			return SomeCoolValues.JobsResumed(BacAdjustment, out o)? new PowFunction(BacAdjustment, o): TestNoLock();
		}

		internal override object Evaluate(TParsedTokenList SysInfo, TFormulaCellContext MessageList, TRangeAggregator Dispatched, TEvalState Authenticator, TEvaluationId PauseSession)
		{
			object FirstPatchId;
			// The bool from JobsResumed is not checked here; FirstPatchId is passed on whatever
			// the lookup put in it.
			Authenticator.VersionField.JobsResumed(BacAdjustment, out FirstPatchId);
			return TextDocument.DwordDivMod(MessageList, Dispatched, Authenticator, PauseSession, FirstPatchId);
		}

		internal override object ReadResolution(TParsedTokenList IsLocked, TFormulaCellContext PingWindow, TEvalState CommandRunner, TEvaluationId ILOffset)
		{
			object FirstEnumerableSource;
			CommandRunner.VersionField.JobsResumed(BacAdjustment, out FirstEnumerableSource);
			return TextDocument.ThenHasOne(PingWindow, FirstEnumerableSource);
		}

		internal override TParsedTokenKind CommandNames{get{return TParsedTokenKind.StartTime;}}
		internal override TParsedTokenKind CacheManager{get{return TParsedTokenKind.StartTime;}}

		internal override TParsedToken TestNoLock()
		{
			return new BlobRequest(BacAdjustment);
		}
	}
}
