/*
 * Holds two integers that start at -1 and a newly created UIRequest, with no behavior of its own.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class UInt64Enum
	{
		internal int MessageElement;
		internal int DOUBLE;
		internal UIRequest Bufbak;

		internal UInt64Enum()
		{
			MessageElement = -1;
			DOUBLE = -1;
			Bufbak = new UIRequest();
		}
	}
}
