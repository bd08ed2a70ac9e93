/*
 * Exposes three integer properties at offsets 0, 2 and 4 of the ParseContext record. Each is read
 * through MakeCamelCase and written through FormatText at its own offset.
 */
namespace FlexCel.XlsAdapter
{
	internal class DefRangeSym: ParseContext
	{
		#region Constructors
		
		internal DefRangeSym(int nStart, byte[] aBuff, VBLexerMemento aAnchor): base(nStart, aBuff, aAnchor)
		{
		}

        internal int ProfileValues
        {
            get { return MakeCamelCase(0); }
            set { FormatText(0, value); }
        }

        internal int AllowNullItems
        {
            get { return MakeCamelCase(2); }
            set { FormatText(2, value); }
        }

        internal int FontColor
        {
            get { return MakeCamelCase(4); }
            set { FormatText(4, value); }
        }
		#endregion

	}
}
