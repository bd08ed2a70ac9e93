/*
 * Value struct of four public string fields, each defaulting to null.
 */
namespace FlexCel.Pdf
{
	internal struct PopOperation 
	{
		public string ProgramStart;
		public string MaxReadSize;
		public string ForKeywordRole;
		public string LineStartPos;
	}
}
