/*
 * Maps strings to SpritedCss entries, with an optional name list that stays null until CreateJson
 * creates it.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal sealed class LeafVarString: Dictionary<string, SpritedCss>
	{
		internal List<string> NameField = null;
		public LeafVarString()
			:base()
		{
		}

		internal void CreateJson()
		{
			this.NameField = new List<string>();
		}
	}
}
