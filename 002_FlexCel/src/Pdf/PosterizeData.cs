/*
 * Dictionary from int to int that adds only a default constructor.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{	
	internal sealed class PosterizeData: Dictionary<int, int>
	{
		public PosterizeData() : base()
		{
		}
	}
}
