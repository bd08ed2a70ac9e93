/*
 * Pairs an integer with a text string; the constructor sets both fields.
 */
namespace FlexCel.Pdf
{
	internal struct Collection
	{
	
		internal int SysInfo; 
		internal string FinallyScope; 

		internal Collection(int Value, string Text)
		{
			FinallyScope = Text;
			SysInfo = Value;
		}

	}
}
