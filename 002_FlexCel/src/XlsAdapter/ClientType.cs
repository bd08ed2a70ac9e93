using FlexCel.Resources;
using System.Globalization;

namespace FlexCel.XlsAdapter
{
	internal static class ClientType
	{
		/// <summary>
		/// The message text is looked up by the error's enum name, as XlsMessages does.
		/// </summary>
		public static string FromEvent(XlsErr ExitFlag, params object[] MainRuleSet)
		{
			return XlsMessages.GetString(ExitFlag, MainRuleSet);
		}

		/// <summary>
		/// This method always throws, so callers can rely on it not returning.
		/// </summary>
		public static void NewObjectId(XlsErr Projects, params object[] Passwd)
		{
			XlsMessages.ThrowException(Projects, Passwd);
		}
	}
}
