using System.IO;



namespace FlexCel.Render
{
	/// <summary>
	/// Pairs a THtmlEngine with the TextWriter that output goes to.
	/// </summary>
	internal class XrdsNode
	{
		internal THtmlEngine PlWithMeta;
		internal TextWriter Startsym;

		internal XrdsNode(THtmlEngine plWithMeta, TextWriter writer)
		{
			this.PlWithMeta = plWithMeta;
			this.Startsym = writer;
		}
	}
}
