/*
 * Range parser that also accepts report tags inside the text. The base parser handles each
 * character first. When it declines and the remaining text begins with a tag, the whole tag is
 * evaluated into a value, consumed, and pushed as a CloneStampTool node.
 */
using System;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Report
{
/// <summary>
/// Parses a range
/// </summary>
internal class Preferences : ClipType
{
	LastfmBase Reduce;
	FlexCelReport TextBlock;
	NewInitialize Consumer;

	internal Preferences(ExcelFile ViewDispatcher, string MisfireTime, LastfmBase LookAhead, FlexCelReport RunCommandFunc, NewInitialize LastKey)
		: base(ViewDispatcher, ViewDispatcher.ActiveSheet, false, MisfireTime, true)
	{
		Openid = UInt16.MaxValue;
		Reduce = LookAhead;
		TextBlock = RunCommandFunc;
		Consumer = LastKey;
	}

	protected override bool ToJsonRaw(char NullableEnum)
	{
		if (base.ToJsonRaw(NullableEnum)) return true;

		string Txt = IsPublished;
		int CurrentPos = 0;

		// The text must be longer than the open and close markers together, so that an empty or
		// partial tag is not treated as a tag.
		if (Txt.Length > ReportTag.StrOpen.Length + ReportTag.StrClose.Length && Txt.StartsWith(ReportTag.StrOpen, StringComparison.Ordinal))
		{
			// Licensing advances CurrentPos to the end of the tag, so SqlPart covers the tag
			// through its closing character.
			QueryDocument.Licensing(Txt, ref CurrentPos, true);
			string SqlPart = Txt.Substring(0, CurrentPos + 1);
			TOneCellValue R = QueryDocument.TestAndNoArgs(SqlPart, IsChecked, Consumer, -1, Reduce, TextBlock);

			// Consumes exactly the characters that were evaluated, so parsing resumes right after
			// the tag.
			for (int i = 0; i < CurrentPos + 1; i ++)
			{
				TestAsBsonNull();
			}
			
			StubFile(new CloneStampTool(R));
			return true;
		}
		return false;
	}
}}
