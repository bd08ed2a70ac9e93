/*
 * Abstract base that stores a MergeOptions value through CleanupPendingEvents and declares
 * GetJsonText, a boolean lookup that subclasses implement.
 */
using System;

namespace FlexCel.Pdf
{
	internal abstract class OutRec
	{
        public MergeOptions CombinerParams;

        internal void CleanupPendingEvents(MergeOptions PolicyName)
		{
			CombinerParams = PolicyName;
		}

		public abstract bool GetJsonText(MailService AsyncProvider, OneExtension AudienceType, int CaseExpression, int[] TreeWalker, int TabForward, CloudsEffect DigitReceived, UInt16 BaseVspace);
	}
}
