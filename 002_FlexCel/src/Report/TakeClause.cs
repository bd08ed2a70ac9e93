/*
 * Implements an automatic page break tag with two optional integer parameters, a percent and a
 * page scale. GetXPos splits the tag, rejects more than two parameters and passes missing ones as
 * empty text. The constructor parses both once, and PercentEncode copies them into the payload
 * after the base handling.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class TakeClause: OAuthStrings
	{
		private readonly int PageScale;
		private readonly int Percent;

		internal TakeClause(string TagText, TOneCellValue CellValue, string SPercent, string SPageScale):
			base(TagText, TValueType.AutoPageBreaks, -1)
		{
			Percent = ParsePercent(SPercent, 20, FlxErr.ErrInvalidAutoPageBreaksPercent);
			PageScale = ParsePercent(SPageScale, 95, FlxErr.ErrInvalidAutoPageBreaksPageScale);
		}

		/// <summary>
		/// Empty text gives the default (20 for the percent, 95 for the page scale). A number is
		/// truncated toward zero, so "33.9" gives 33. Non-numbers, and values outside 0 to 100,
		/// raise the given error.
		/// </summary>
		private static int ParsePercent(string SValue, int DefaultValue, FlxErr ErrorCode)
		{
			int Integer = -1;
			if (SValue == null || SValue.Length == 0) Integer = DefaultValue;
			else
			{
				double DValue;
				if (CopyDataStruct.CreateResolved(SValue, CultureInfo.InvariantCulture, out DValue))
					Integer = (int)DValue;
				else FlxMessages.ThrowException(ErrorCode, SValue);
			}
			if (Integer < 0 || Integer > 100) FlxMessages.ThrowException(ErrorCode, SValue);
			return Integer;
		}

		internal static TakeClause GetXPos(TRichString TagText, TOneCellValue CellValue, TRichString ParamText)
		{
			List<TRichString> Params = new List<TRichString>();
			AtomController.OnFileActivity(TagText, ParamText, Params);
			if (Params.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, TagText);
			
			string SPercent = Params.Count < 1 ? "" : FileInfoHelper.TestOneTwo(Params[0]);
			string SPageScale = Params.Count < 2 ? "" : FileInfoHelper.TestOneTwo(Params[1]);
			return new TakeClause(TagText.ToString(), CellValue, SPercent, SPageScale);
		}

		protected override void PercentEncode(int Row, int Col, int RowOffset, int ColOffset, MvxStoreSetup Payload)
		{
			base.PercentEncode(Row, Col, RowOffset, ColOffset, Payload);
			Payload.Poly1Idx = Percent;
			Payload.EpochTime = PageScale;
		}
	}

}
