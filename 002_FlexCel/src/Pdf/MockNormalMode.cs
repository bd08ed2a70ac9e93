/*
 * A string-to-string dictionary with the default, case-sensitive key comparison and no added
 * members.
 */
using System.Collections.Generic;
using System.Drawing.Text;

namespace FlexCel.Pdf
{
	internal class MockNormalMode: Dictionary<string, string>
	{
		public MockNormalMode(): base()
		{

		}
	}
}
