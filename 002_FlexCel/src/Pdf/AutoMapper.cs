/*
 * Writes a link annotation that points at a stored page number, with two coordinates for the view.
 * IsKnownType writes the shared fields through GetVariables, then the link-specific entries, then
 * closes with Tokenise. The link entries are skipped when DoDisable reports that page number.
 */
using System.Text;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Pdf
{
	internal class AutoMapper: CInt64Id
	{
		/// <summary>
		/// Page number; it is used both for the destination lookup and for the "Page N" contents
		/// text.
		/// </summary>
		private readonly int GetRequest;
		private readonly double Reserved1;
		private readonly double ActionIds;

		internal AutoMapper(double AuthorityUrl, double CaretOffset, double HeaderText, double IdentityInsert, int Variables, double SpaMassage, double UnixEpoch):
			base(AuthorityUrl, CaretOffset, HeaderText, IdentityInsert)
		{
			GetRequest = Variables;
			Reserved1 = SpaMassage;
			ActionIds = UnixEpoch;
		}

		internal override void IsKnownType(CronTrigger Tenant, DropModel SkillEvents, NaiveUriRouter FormattedPhone)
		{
			GetVariables(Tenant, SkillEvents);
			// When DoDisable returns true for the page, only the shared fields are written and the
			// annotation carries no destination.
			if (!FormattedPhone.DoDisable(GetRequest))
			{
				Topics.GetNamedValue(Tenant, TPdfToken.SubtypeName, TPdfToken.LinkName);
				Topics.LoadDefault(Tenant, TPdfToken.DestName, GdkColorAlpha(FormattedPhone));
				// Invariant culture keeps the digits plain in every locale, so page 12 gives "Page
				// 12".
				Topics.CreateIsFalse(Tenant, TPdfToken.ContentsName, "Page " + GetRequest.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}
			Tokenise(Tenant, SkillEvents);
		}

		private string GdkColorAlpha(NaiveUriRouter TestString)
		{
			string NameString = FakeProducer.OnProcessExit(TestString.RShiftByte(GetRequest));
			// Builds a destination array: the text from OnProcessExit, the XYZ name, the two
			// coordinates clamped to plus or minus 4000000, and null.
			return TPdfTokens.GetString(TPdfToken.OpenArray) +
				NameString +
				TPdfTokens.GetString(TPdfToken.XYZName) + " " +
				RandomClass.GetResultsAs(Reserved1) + " " +
				RandomClass.GetResultsAs(ActionIds) + " null" +
				TPdfTokens.GetString(TPdfToken.CloseArray);
		}
	}
}
