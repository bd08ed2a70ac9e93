using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Emits marked-content operators in page content streams.
	/// </summary>
	internal static class FilterAdded
	{
		/// <summary>
		/// Writes "/Tag &lt;&lt;...&gt;&gt; BDC". The property dictionary is always written; it
		/// holds an MCID (non-negative) and extra properties when given, and is empty otherwise.
		/// </summary>
		internal static void Enumerate(Widget1 Canvas, string Status, int Val, string PrevType)
		{
			LeafEnumerate.TestUsername(Canvas, '/' + Status);
			OAuthChannel.UpdatePosition(Canvas);

			if (Val >= 0)
			{
				LeafEnumerate.TestUsername(Canvas, TPdfTokens.GetString(TPdfToken.MCIDName));
				LeafEnumerate.TestUsername(Canvas, " ");
				LeafEnumerate.TestUsername(Canvas, Val.ToString(CultureInfo.InvariantCulture));
			}

			if (!string.IsNullOrEmpty(PrevType))
			{
				LeafEnumerate.TestUsername(Canvas, PrevType);
			}

			OAuthChannel.ShiftByte(Canvas);

			LeafEnumerate.VisitChoice(Canvas, TPdfTokens.GetString(TPdfToken.CommandBDC));
		}

		/// <summary>
		/// Closes the innermost BDC. Calls must pair with Enumerate.
		/// </summary>
		internal static void NameMatches(Widget1 HtmlCell)
		{
			LeafEnumerate.VisitChoice(HtmlCell, TPdfTokens.GetString(TPdfToken.CommandEMC));
		}
	}
}
