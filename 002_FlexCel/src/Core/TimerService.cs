/*
 * Evaluates one operand and returns it as a string, passing errors through unchanged.
 */
namespace FlexCel.Core
{
    internal sealed class TimerService: RootAuto 
    {
        internal TimerService(SessionTypes MaxEvents, SparkleConfig InSendBytes): base(1, MaxEvents, InSendBytes) { }

        internal override object VerifyMembers(ComplexEntity Extract, Subscriptions HasChanged, FrameRelSym Images, RegExNode UnexpectedType, LeafBArray FieldName)
        {
            object p1 = Extract.IsNewLine(HasChanged, UnexpectedType, FieldName);
            if (p1 is TFlxFormulaErrorValue) return p1;

            string RightString = Service2.PeekUpperChar(p1) as string;
            // Any result that is not a string after PeekUpperChar becomes an empty string, not an
            // error.
            if (RightString == null) return string.Empty;

            return RightString;
        }
    }
}
