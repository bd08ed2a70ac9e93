/*
 * Dictionary from string keys to HomeInput, whose Reserved3 list stays null until EmitExposers
 * creates it.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal sealed class VBLexerMemento : Dictionary<string, HomeInput>
	{
		internal List<string> Reserved3;

		public VBLexerMemento()
		{
		}

		internal void EmitExposers()
		{
			Reserved3 = new List<string>();
		}
	}
}
