/*
 * Holds a CorpubPublish and a TextWriter, both set by the constructor, so the two can travel
 * together as one object.
 */
namespace FlexCel.Render
{
	internal class QueryDocument
	{
		internal CorpubPublish RunnerRaw;
		internal System.IO.TextWriter OptOut;

		internal QueryDocument(CorpubPublish CanThrow, System.IO.TextWriter TypeParsers)
		{
			RunnerRaw = CanThrow;
			OptOut = TypeParsers;
		}
	}
}
