using System.IO;



namespace FlexCel.Render
{
	/// <summary>
	/// Pairs a CastEnumerable with the TextWriter that output goes to.
	/// </summary>
	internal class XrdsNode
	{
		internal CastEnumerable PlWithMeta;
		internal TextWriter Startsym;

		internal XrdsNode(CastEnumerable plWithMeta, TextWriter writer)
		{
			this.PlWithMeta = plWithMeta;
			this.Startsym = writer;
		}
	}
}
