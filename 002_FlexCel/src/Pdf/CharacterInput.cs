/*
 * A dictionary from unsigned integer keys to integer values, with no added members.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Pdf
{
	internal sealed class CharacterInput: Dictionary<uint, int>	
	{
		public CharacterInput() : base(){}
	}
}
