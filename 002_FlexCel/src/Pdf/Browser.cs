/*
 * A dictionary from string keys to TheGetMethod value pairs.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal sealed class Browser: Dictionary<string, TheGetMethod>
	{
		public Browser()
		{
		}
	}
}
