/*
 * Holds a text string paired with an integer value, both set by the constructor.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class ArgModel
	{
		internal string CsharpTreeView;
		internal int Combobox;

		internal ArgModel(string aText, int aValue)
		{
			CsharpTreeView = aText;
			Combobox = aValue;
		}
	}
}
