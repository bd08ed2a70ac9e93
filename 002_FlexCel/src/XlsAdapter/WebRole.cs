/*
 * Exposes one integer property at offset 0, read through MakeCamelCase and written through
 * FormatText.
 */
namespace FlexCel.XlsAdapter
{
	internal class WebRole: ParseContext
	{
		#region Constructors
		
		internal WebRole(int nStart, byte[] aBuff, VBLexerMemento aAnchor): base(nStart, aBuff, aAnchor)
		{
		}

        internal int Selectors
        {
            get { return MakeCamelCase(0); }
            set { FormatText(0, value); }
        }
		#endregion

	}
}
