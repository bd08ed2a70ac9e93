/*
 * Pairs an integer with a string in a small value type whose fields are set through its
 * constructor.
 */
#pragma warning disable 1591
namespace FlexCel.Pdf
{
	internal struct BaseToken 
	{
		internal int TraceLevel;
		internal string EncryptionKey;

		internal BaseToken(int SyntaxErrors, string SessionType)
		{
			EncryptionKey = SessionType;
			TraceLevel = SyntaxErrors;		
		}
	}
}
