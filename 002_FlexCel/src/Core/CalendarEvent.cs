/*
 * Works as a FileUtils node that also carries an error value in PollRate; two instances are equal
 * only when the base fields and PollRate match.
 */
namespace FlexCel.Core
{
    internal class CalendarEvent: FileUtils
	{
		internal TFlxFormulaErrorValue PollRate;

		internal CalendarEvent(OAuthProvider aOp, TFlxFormulaErrorValue aErrorCode, int aExternSheet)
			:base(aOp, aExternSheet)
		{
			PollRate = aErrorCode;
		}

		internal override bool MyExCommand(NotFound obj)
		{
			if (!base.MyExCommand(obj)) return false;

			CalendarEvent? antr = obj as CalendarEvent;
		    if (antr == null) return false;

            return antr.PollRate == PollRate;
		}
	}
}
