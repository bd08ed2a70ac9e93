/*
 * Writes a fixed record with id 427 and body 1; the constructor ignores its arguments, and
 * StringReverse always returns 6.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ModelObject3 : TFlagRecord
	{
		internal static void UpdateRules(IXlsStreamWriter writer)
		{
			writer.MakeVariable(427, 2);
			writer.ExpandNodes(1);
		}

		internal ModelObject3(int recordId, byte[] data) : base()
		{
		}

		internal static int StringReverse()
		{
			return 6;
		}
	}
}
