/*
 * Base converter whose two hooks return false, meaning not handled, so callers move on to the next
 * converter. ReadingMode is the nesting limit.
 */
namespace FlexCel.Pdf
{
	internal abstract class DualConverter
	{
		public const int ReadingMode = 100;

		public virtual bool NotReachable(IconBarMargin ScrollMode,  TypeCast StringB, int Existing, Int32Enum FailCounter, ushort FunctionToken)
		{
			return false;
		}

		public virtual bool IsWhitespace(IconBarMargin IsError, TypeCast IsExpando, int Buffers, int[] InDocument, int UploadScript, Int32Enum MinRange, ushort IDontWork)
		{
			return false;
		}
	}
}
