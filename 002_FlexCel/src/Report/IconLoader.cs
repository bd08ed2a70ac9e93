/*
 * Evaluates a wrapped cell value into a scratch state, passes that result as a string to a
 * UriElement's Licensing check, and reports the returned boolean as its own value.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class IconLoader:ResolveOptions
    {
        private readonly TOneCellValue AllOperations;
        private UriElement AutoApproval;
        
        private IconLoader(string UseExplict, TOneCellValue BsonNull, TOneCellValue InvokeAccessor, UriElement TimeoutDefault) : 
            base(UseExplict, TValueType.DefinedFormat, -1)
        {
            AllOperations = InvokeAccessor;
            AutoApproval = TimeoutDefault;
        }

        /// <summary>
        /// This is the only way to build an instance, since the constructor is private; the
        /// arguments pass through unchanged.
        /// </summary>
        internal static IconLoader BaseDirTest(string HttpGone, TOneCellValue ObjectsToParse, TOneCellValue BodyEnd, UriElement Plugin)
        {
            return new IconLoader(HttpGone, ObjectsToParse, BodyEnd, Plugin);
        }

        protected override void DumpOptions(int SpaDuration, int IncrementValue, int Surname, int AtLineStart, ExecutionState ClrType)
        {
            // A separate state keeps the inner evaluation from writing into the caller's state.
            ExecutionState EndsAtStart = new ExecutionState();
            AllOperations.SaveSettings(SpaDuration, IncrementValue, Surname, AtLineStart, EndsAtStart);
            
            bool output = AutoApproval.Licensing(Native32.LastSearch2(EndsAtStart.OnesComplement));

            
            ClrType.ConstantsID = AzureAccess;
            ClrType.OnesComplement = output;
        }

    }
}
