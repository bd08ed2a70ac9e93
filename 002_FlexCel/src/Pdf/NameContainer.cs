using System.Globalization;

namespace FlexCel.Pdf
{
	internal static class NameContainer
	{
		/// <summary>
		/// A property dictionary is written only when there is an MCID of 0 or more, or extra BDC
		/// text.
		/// </summary>
		internal static void DeleteNonce(AbstractParser writer, string Tag, int Mcid, string BDC)
		{
			ChaserCaughtUp.CreateKeyInput(writer, "/" + Tag);

			if (Mcid >= 0 || !string.IsNullOrEmpty(BDC))
				NamingStyle.GetPort(writer);

			if (Mcid >= 0)
			{
				ChaserCaughtUp.CreateKeyInput(writer, CommandBinder.GetAccessToken(TPdfToken.MCIDName));
				ChaserCaughtUp.CreateKeyInput(writer, " ");
				ChaserCaughtUp.CreateKeyInput(writer, Mcid.ToString(CultureInfo.InvariantCulture));
			}

			if (!string.IsNullOrEmpty(BDC))
				ChaserCaughtUp.CreateKeyInput(writer, BDC);

			if (Mcid >= 0 || !string.IsNullOrEmpty(BDC))
				NamingStyle.AddParameter(writer);

			ChaserCaughtUp.EmitDispose(writer, CommandBinder.GetAccessToken(TPdfToken.CommandBDC));
		}

		internal static void RunXap(AbstractParser writer)
		{
			ChaserCaughtUp.EmitDispose(writer, CommandBinder.GetAccessToken(TPdfToken.CommandEMC));
		}

	}
}
