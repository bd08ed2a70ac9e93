using System.Globalization;

namespace FlexCel.Pdf
	{
	/// <summary>
	/// Writes marked-content operators for tagged page content.
	/// </summary>
	internal static class ElementRule
		{
		#region IPdfContent Members

		/// <param name="BufferedOutput">Object name</param>
		/// <param name="Fullscreen">Mcid, optional, -1 for not present</param>
		/// <param name="AfterRequest">Property list, optional, null if not present.</param>
		internal static void ReadFile(RefundStatus PadCharacter, string BufferedOutput, int Fullscreen, string AfterRequest)
		{
			PadCharacter.EscapesQuotes("/" + BufferedOutput);
			// A property dictionary is always written, so BDC has its operand;
			// it is empty when neither an MCID nor a property list is present.
			PadCharacter.ResumeTriggers();

			if (Fullscreen >= 0)
			{
				PadCharacter.EscapesQuotes(TPdfTokens.GetString(TPdfToken.MCIDName));
				PadCharacter.EscapesQuotes(" ");
				PadCharacter.EscapesQuotes(Fullscreen.ToString(CultureInfo.InvariantCulture));
			}

			if (!string.IsNullOrEmpty(AfterRequest))
				PadCharacter.EscapesQuotes(AfterRequest);

			PadCharacter.ApplyDefaults();
			PadCharacter.AddJobListener(TPdfTokens.GetString(TPdfToken.CommandBDC));
		}
		#endregion

		/// <summary>
		/// Closes the marked-content sequence opened by ReadFile; calls must pair.
		/// </summary>
		internal static void ApproxEquals(RefundStatus AsBsonDateTime)
		{
			AsBsonDateTime.AddJobListener(TPdfTokens.GetString(TPdfToken.CommandEMC));
		}
		}
	}
