using System.Diagnostics.CodeAnalysis;


namespace FlexCel.Core
{
   [SuppressMessage("Design", "CA1034:DoNotNestTypes", Scope = "type", Target = "FlexCel.Core.XapRunner")]
   sealed class XapRunner: CompileSym
   {
      /// <summary>
      /// Shared single instance, built with 1 passed to the base class.
      /// </summary>
      internal static readonly XapRunner DarkenOp = new XapRunner();
      private XapRunner() : base(1) { }


         internal override Sentinel ValueUser
         {
            get
            {
               return Sentinel.EndTimeOfDay;
            }
         }

         /// <summary>
         /// Both evaluation paths hand the work to the Resume argument with the same context, so
         /// this token keeps no state of its own.
         /// </summary>
         internal override object PasswordPrompt(Resume SensorReading, PrepareAck DefaultToken, EventsStream MessageId, HttpSendPart IsRetryable, XshdRegexType LetKeyword)
         {
            return SensorReading.FinalizeType(DefaultToken, MessageId, IsRetryable, LetKeyword);
         }

         internal override object AsDeleteRight(Resume LayoutName, PrepareAck MappedType, HttpSendPart ShowSpaces, XshdRegexType IsShadowing)
         {
            return LayoutName.Shutdown(MappedType, ShowSpaces, IsShadowing);
         }
   }
}
