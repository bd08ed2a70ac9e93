using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Declares no members; all behaviour comes from RedVal.
	/// </summary>
	internal class TextLayer: RedVal<XshdColor>
	{
	
	}
}
