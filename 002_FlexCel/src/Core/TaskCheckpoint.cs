/*
 * Returns the last ThreadExecutor characters of the string, or the whole string when it is not
 * longer; "abcdef" with 2 gives "ef".
 */
namespace FlexCel.Core
{
	/// <summary>
	/// Summary description for TaskCheckpoint.
	/// </summary>
	internal sealed class TaskCheckpoint: ConfirmOrder
	{
        internal TaskCheckpoint(int SubName, TParsedTokenKind Expect, TFunctionAndCache BoolNull): base(SubName, Expect, BoolNull){}

        internal override object IsIntegerType(string AdjustDuration, int ThreadExecutor)
		{
            if (AdjustDuration.Length > ThreadExecutor) return AdjustDuration.Substring(AdjustDuration.Length - ThreadExecutor, ThreadExecutor);
            return AdjustDuration;
        }
    }
}
