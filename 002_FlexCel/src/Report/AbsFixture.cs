/*
 * Holds a fixed value, with any carriage returns in a string value turned into spaces at
 * construction, and on each evaluation writes that value and this model's value type into the
 * context.
 */
using System;

namespace FlexCel.Report
{
	/// <summary>
	/// Process TEXT
	/// </summary>
	internal class AbsFixture: FlexCel.Core.SpecialModel
	{
		internal object Parent;

		internal AbsFixture(string Reputation, TOneCellValue SelectedFolder, object AvatarUrl, int ClosingBracket): base(Reputation, TValueType.Property, ClosingBracket)
		{
			object uf = AvatarUrl;

			string s = uf as string;
			if (s != null && s.IndexOf('\r') >= 0)
				uf = s.Replace('\r', ' '); //always must be a single line.

			Parent = uf;
		}

		protected override void ToSubdomain(int MyName, int ParsedValue, int DefaultModel, int EventType, Controller1 FollowUpDays)
		{
			FollowUpDays.TheSettings = Parent;
			FollowUpDays.ErrorType = Ignored;
		}
	}
}
