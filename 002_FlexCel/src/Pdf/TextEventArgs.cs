/*
 * Abstract base that passes the index and token type on to ExtentDetails.
 */
namespace FlexCel.Pdf
{
	internal abstract class TextEventArgs : ExtentDetails
	{
		protected TextEventArgs(int index, TPdfToken tokenType) : base(index, tokenType) { }

	}
}
