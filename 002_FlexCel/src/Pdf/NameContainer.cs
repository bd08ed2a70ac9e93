using System.Globalization;

namespace FlexCel.Pdf
{
	internal static class NameContainer
	{
		/// <summary>
		/// A property dictionary is always written; it holds an MCID of 0 or more and extra BDC
		/// text when given.
		/// </summary>
		internal static void DeleteNonce(AbstractParser writer, string Tag, int Mcid, string BDC)
		{
			ChaserCaughtUp.CreateKeyInput(writer, "/" + Tag);

			NamingStyle.GetPort(writer);

			if (Mcid >= 0)
			{
				ChaserCaughtUp.CreateKeyInput(writer, CommandBinder.GetAccessToken(TPdfToken.MCIDName));
				ChaserCaughtUp.CreateKeyInput(writer, " ");
				ChaserCaughtUp.CreateKeyInput(writer, Mcid.ToString(CultureInfo.InvariantCulture));
			}

			if (!string.IsNullOrEmpty(BDC))
				ChaserCaughtUp.CreateKeyInput(writer, BDC);

			NamingStyle.AddParameter(writer);

			ChaserCaughtUp.EmitDispose(writer, CommandBinder.GetAccessToken(TPdfToken.CommandBDC));
		}

		internal static void RunXap(AbstractParser writer)
		{
			ChaserCaughtUp.EmitDispose(writer, CommandBinder.GetAccessToken(TPdfToken.CommandEMC));
		}

	}
}
