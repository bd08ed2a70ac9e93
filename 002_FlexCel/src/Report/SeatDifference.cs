/*
 * Regular-expression report function. GetParamProps takes three or four arguments: an ignore-case
 * flag of 0 or 1, the pattern, the input expression and an optional replacement expression.
 * ReadXmlString evaluates the input into its own helper. With a replacement, every match is
 * replaced. Without one, the text of the first match becomes the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Text.RegularExpressions;

using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
	internal class SeatDifference : ReadIndexStats
	{
		/// <summary>
		/// Built once in the constructor with the chosen options, and reused on every evaluation.
		/// </summary>
		private readonly Regex FJobStore;
		private readonly TOneCellValue CastPattern;
		private readonly TOneCellValue RuleName;

		internal SeatDifference(string ErrorPrinter, TOneCellValue IndexBounds, string InpcProperty, RegexOptions MockTaskItems, TOneCellValue ObjectIdType, TOneCellValue StartDateTime):
			base(ErrorPrinter, TValueType.Regex, -1)
		{
			FJobStore = new Regex(InpcProperty, MockTaskItems);
			CastPattern = ObjectIdType;
			RuleName = StartDateTime;
		}

		internal static SeatDifference GetParamProps(ExcelFile CacheDiscovery, SetterBinder GotoToken, int SpecialChars, PullOperation WhenExpression, FlexCelReport CurrentUser, TOneCellValue Extends, TRichString AbsolutePath, TRichString TreeView)
		{
			List<TRichString> l = new List<TRichString>();
			RecType.AddPutRoute(AbsolutePath, TreeView, l);
			// Fewer than three or more than four arguments throws.
			if (l.Count < 3) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, AbsolutePath.ToString());
			if (l.Count > 4) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, AbsolutePath.ToString());

			// The pattern comes from l[1], evaluated through LengthIs60 with the caller's
			// position, and is reduced to a string.
			string Operation = FlexCel.Core.Logger.MakeResult(RecType.LengthIs60(CacheDiscovery, l[1], ref SpecialChars));
			RegexOptions DecimalValue = RegexOptions.None;

			// pos is reset to -1 before each LengthIs60 call, because the call updates it by ref.
			int pos = -1;
			TOneCellValue RootElement = RecType.GetInterceptor(RecType.LengthIs60(CacheDiscovery, l[2], ref pos), CacheDiscovery, GotoToken, pos, WhenExpression, CurrentUser);

			TOneCellValue CalendarInfo = null;
			pos = -1;
			if (l.Count > 3)
			{
				CalendarInfo = RecType.GetInterceptor(RecType.LengthIs60(CacheDiscovery, l[3], ref pos), CacheDiscovery, GotoToken, pos, WhenExpression, CurrentUser);
			}

			// The flag is trimmed first, so " 1 " turns ignore-case on. Anything other than "0" or
			// "1" throws.
			string SpellId = l[0].ToString(CultureInfo.CurrentCulture).Trim();
			if (SpellId == "1") DecimalValue |= RegexOptions.IgnoreCase;
			else if (SpellId != "0") FlxMessages.ThrowException(FlxErr.ErrInvalidValue, FlxParam.IgnoreCase.ToString(), SpellId, 0, 1);


			return new SeatDifference(AbsolutePath.ToString(), Extends, Operation, DecimalValue, RootElement, CalendarInfo);
		}

		protected override void Dispose(bool IsPartialPart)
		{
			try
			{
				if (IsPartialPart)
				{
					if (CastPattern != null) CastPattern.Dispose();
					if (RuleName != null) RuleName.Dispose();
				}
			}
			finally
			{
				base.Dispose(IsPartialPart);
			}
		}

		protected override void ReadXmlString(int CurLength, int BsonNull, int AdditionalKeys, int OverloadedData, UpdateHelper IndentCaseBody)
		{
			string sLocked = null;
			// A separate helper that shares WriterSource, so the input value does not overwrite
			// the caller's result before the regex runs.
			UpdateHelper uh = new UpdateHelper(IndentCaseBody.WriterSource);
			CastPattern.AndTest(CurLength, BsonNull, AdditionalKeys, OverloadedData, uh);

			if (RuleName != null)
			{
				UpdateHelper r = new UpdateHelper(IndentCaseBody.WriterSource);
				RuleName.AndTest(CurLength, BsonNull, AdditionalKeys, OverloadedData, r);
				// Regex.Replace changes every match. For example, the pattern "a" on "banana" with
				// the replacement "o" gives "bonono".
				sLocked = FJobStore.Replace(FlexCel.Core.Logger.MakeResult(uh.FdReservedMask), FlexCel.Core.Logger.MakeResult(r.FdReservedMask));
			}
			else
			{
				// Match.ToString returns the first match's text, or an empty string when nothing
				// matches.
				sLocked = FJobStore.Match(FlexCel.Core.Logger.MakeResult(uh.FdReservedMask)).ToString();
			}

			IndentCaseBody.FdReservedMask = sLocked;
			IndentCaseBody.NodeFactory = LockSlim;
		}
	}
}
