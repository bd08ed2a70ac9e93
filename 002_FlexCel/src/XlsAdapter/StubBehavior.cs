/*
 * Record wrapper whose RawContent is the long that GetUsingList reads from LogRecord at offset 4.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class StubBehavior: WebApiConfig
	{
		internal StubBehavior(int recId, byte[] b, AuthModule pos) : base(recId, b, pos)
		{
		}

		internal long RawContent
		{
			get
			{
				return FlexCel.Core.Preferences.GetUsingList(LogRecord, 4);
			}
		}
	}
}
