/*
 * Builds and evaluates an include node. TestRgbPercent splits the tag's parameter text into up to
 * five parts and evaluates the first three where they parse as expressions. It then asks the
 * report's OnGetInclude handler for the included data, checks the static/dynamic and copy options,
 * and wraps everything in a VersionCommand held by a new Attendee. During evaluation, TestUnion
 * runs the base evaluation and then, when the result has an AdminUser, passes it a SomethingB
 * built from that command, the shifted coordinates and the two copy flags.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
internal class Attendee: ChromeNode
{
	/// <summary>
	/// Owned by this node and released in Dispose(true).
	/// </summary>
	internal VersionCommand SubStructInfo;
	/// <summary>
	/// IndentSize is true for the copy-rows or copy-rows-and-cols option; TypeDict is true for
	/// copy-cols or copy-rows-and-cols.
	/// </summary>
	private bool IndentSize;
	private bool TypeDict;

	internal Attendee(string NotNullTwo, TOneCellValue TotalAmount, VersionCommand NumberReturned, bool SeatInfo, bool FieldMap):
		base(NotNullTwo, TValueType.Include, -1)
	{
		SubStructInfo = NumberReturned;
		IndentSize = SeatInfo;
		TypeDict = FieldMap;
	}

	internal static Attendee TestRgbPercent(ExcelFile Member2, DebugLogger Models, MiniObject IsUnique, FlexCelReport FileID, TOneCellValue AboutMe, TRichString IsOnlyOneWord, TRichString CreditText)
	{
		// Slots 0 to 2 hold filename, range/variable and varOrPos, and all three are required.
		// Slot 3 holds the static/dynamic option and slot 4 the copy option; both may stay null.
		TRichString[] rss = new TRichString[5];
		PutUserData.TestUnixEpoch(IsOnlyOneWord, CreditText, rss, true);

		for (int i = 0; i < 3; i++) //Replace variables for filename, range/variable and varOrPos
		{
			// The error names the missing slot, for example "<#include>[2]" when the third part is
			// absent.
			if (rss[i] == null) FlxMessages.ThrowException(FlxErr.ErrNullParameter, "<#include>[" + i.ToString(CultureInfo.InvariantCulture) + "]");
			// Text that parses to a tag is evaluated at position 0,0,0,0 and replaced by its value
			// as a current-culture string; other text is kept as written.
			TOneCellValue tag = PutUserData.SetupBase(rss[i].ToString(), Member2, Models, -1, IsUnique, FileID);
			if (tag != null)
			{
				FloatConstant res = new FloatConstant();
				tag.XmlInputIs(0,0,0,0, res);
				if (res != null) rss[i] = new TRichString(Convert.ToString(res.TypeRole, CultureInfo.CurrentCulture));
			}
		}

		GetIncludeEventArgs ea = new GetIncludeEventArgs(Member2, rss[0].ToString(), null);
		FileID.OnGetInclude(ea);
		// If no handler supplied IncludeData, it is loaded through AddNewChunk from the event
		// args. If a handler supplied data, FileName is cleared so the command carries an empty
		// file name.
		if (ea.IncludeData == null)
		{
			ea.IncludeData = VersionCommand.AddNewChunk(ea, Member2);
		}
		else
		{
			ea.FileName = string.Empty;
		}


		string static2Text = rss[3] == null ? String.Empty : rss[3].ToString(CultureInfo.InvariantCulture);
		bool static2 = String.Equals(static2Text, ReportTag.StrStaticInclude, StringComparison.OrdinalIgnoreCase);
		// An empty option counts as dynamic. Both keywords compare case-insensitively, and any
		// other text throws.
		bool dynamic2 = static2Text.Length == 0 || String.Equals(static2Text, ReportTag.StrDynamicInclude, StringComparison.OrdinalIgnoreCase);
		if (!static2 && !dynamic2) FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeStatic, static2Text, ReportTag.StrStaticInclude, ReportTag.StrDynamicInclude);

		string copy = rss[4] == null ? String.Empty : rss[4].ToString(CultureInfo.InvariantCulture);
		bool copyRows = String.Equals(copy, ReportTag.StrCopyRows, StringComparison.OrdinalIgnoreCase);
		bool copyCols = String.Equals(copy, ReportTag.StrCopyCols, StringComparison.OrdinalIgnoreCase);
		bool copyRowsAndCols = String.Equals(copy, ReportTag.StrCopyRowsAndCols, StringComparison.OrdinalIgnoreCase);
		// An empty copy option sets no flag; any text that isn't one of the three keywords throws.
		if (copy.Length > 0 && !copyRows && !copyCols && !copyRowsAndCols) FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeRowCol, copy, ReportTag.StrCopyRows, ReportTag.StrCopyCols, ReportTag.StrCopyRowsAndCols);

		// The command's nesting value is one more than FileID.IsCount. Slot 2 is passed through
		// CompareUnary together with the whole tag text.
		return new Attendee(IsOnlyOneWord.ToString(), AboutMe, new VersionCommand(ea.IncludeData, rss[1].ToString(), PutUserData.CompareUnary(rss[2].ToString(), IsOnlyOneWord.ToString()), IsUnique, CreditText.ToString(), FileID.IsCount + 1, FileID.CommandRan3(), ea.FileName, static2, FileID), copyRows || copyRowsAndCols, copyCols || copyRowsAndCols);
	}

	protected override void Dispose(bool Directories)
	{
		// The finally block makes base.Dispose run even if disposing the command throws.
		try
		{
			if (Directories)
			{
				if (SubStructInfo != null) SubStructInfo.Dispose();
				SubStructInfo = null;
			}
		}
		finally
		{
			base.Dispose(Directories);
		}
	}

	protected override void TestUnion(int CallbackUrl, int Greeting, int SpriteImage, int Hierarchical, FloatConstant DbTransaction)
	{
		base.TestUnion(CallbackUrl, Greeting, SpriteImage, Hierarchical, DbTransaction);

		if (DbTransaction.AdminUser != null)
		{
			// Both coordinates are passed one higher than received.
			DbTransaction.AdminUser.FindImpl(new FlexCel.Core.SomethingB(SubStructInfo, CallbackUrl + 1, Greeting + 1, IndentSize, TypeDict));
		}
	}
}
}
