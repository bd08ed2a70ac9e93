/*
 * Wraps a record built from a start position, byte buffer and anchor. It exposes three integer
 * properties at offsets 0, 2 and 4, read through MakeCamelCase and written through FormatText.
 */
namespace FlexCel.XlsAdapter
{
	internal class AcceptJson: ParseContext
	{
		#region Constructors
		
		internal AcceptJson(int nStart, byte[] aBuff, VBLexerMemento aAnchor): base(nStart, aBuff, aAnchor)
		{
		}

        internal int IsDisposed
        {
            get { return MakeCamelCase(0); }
            set { FormatText(0, value); }
        }

        internal int RoleName
        {
            get { return MakeCamelCase(2); }
            set { FormatText(2, value); }
        }

        internal int Placement
        {
            get { return MakeCamelCase(4); }
            set { FormatText(4, value); }
        }
		#endregion

	}
}
