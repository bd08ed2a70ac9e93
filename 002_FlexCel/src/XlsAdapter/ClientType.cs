using FlexCel.Resources;
using System.Globalization;

namespace FlexCel.XlsAdapter
{
	internal static class ClientType
	{
		internal readonly static OtherSource Notebooks = new OtherSource();

		/// <summary>
		/// The message text is looked up by the error's enum name. It is formatted with the current
		/// culture only when arguments are given.
		/// </summary>
		public static string FromEvent(XlsErr ExitFlag, params object[] MainRuleSet)
		{
			if ((int)MainRuleSet.Length != 0)
			{
				return string.Format(CultureInfo.CurrentCulture, ClientType.Notebooks.AddNamespace(ExitFlag.ToString()), MainRuleSet);
			}
			return ClientType.Notebooks.AddNamespace(ExitFlag.ToString());
		}

		/// <summary>
		/// This method always throws, so callers can rely on it not returning.
		/// </summary>
		public static void NewObjectId(XlsErr Projects, params object[] Passwd)
		{
			throw new FlexCelXlsAdapterException(ClientType.FromEvent(Projects, Passwd), Projects);
		}
	}
}
