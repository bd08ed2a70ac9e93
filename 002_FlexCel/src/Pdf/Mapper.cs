using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal class Mapper
	{
		public readonly List<SentimentScore> Vertical;

		public Mapper()
		{
			Vertical = new List<SentimentScore>();
		}

		/// <summary>
		/// Convenience form holding one segment built from the two-argument SentimentScore
		/// constructor.
		/// </summary>
		public Mapper(byte[] PaddingBottom, double ElseBlock)
		{
			Vertical = new List<SentimentScore>(1);
			Vertical.Add(new SentimentScore(PaddingBottom, ElseBlock));
		}
	}
}
