/*
 * Provides two page-break tag values. THPageBreakValue inserts a horizontal page break below the
 * tag's row in the output. TAutoPageBreaksValue reads a percent and a page scale, checks both
 * against 0 to 100 when it is built, and reports them through Result.Written1 and
 * Result.HandlerBMock.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
	internal class THPageBreakValue: TFormatDictionaries
	{
		internal THPageBreakValue(string Value, TOneCellValue Data): base(Value, TValueType.HPageBreak, -1)
		{
		}

		protected override void Described(int Row, int Col, int RowOffset, int ColOffset, SingletonCache Result)
		{
			// The break goes after the output row: a tag in row 4 with RowOffset 10 breaks below
			// row 15.
			if (Result.Decimal128 != null) Result.Decimal128.InsertHPageBreak(Row + 1 + RowOffset, true);
			base.Described(Row, Col, RowOffset, ColOffset, Result);
		}
	}

	internal class TAutoPageBreaksValue: TFormatDictionaries
	{
        private int PageScale;
        private int Percent;

		internal TAutoPageBreaksValue(string Value, TOneCellValue Data, string PercentStr, string PageScaleStr): base(Value, TValueType.AutoPageBreaks, -1)
		{
			// Each missing argument falls back to its default: 20 for the percent and 95 for the
			// page scale.
			this.Percent = ReadPercent(PercentStr, 20, FlxErr.ErrInvalidAutoPageBreaksPercent);
			this.PageScale = ReadPercent(PageScaleStr, 95, FlxErr.ErrInvalidAutoPageBreaksPageScale);
		}

		/// <summary>
		/// Numbers are truncated by the cast, so "33.9" gives 33. A result below 0 or above 100
		/// throws the caller's error code.
		/// </summary>
		private static int ReadPercent(string Value, int Default, FlxErr Error)
		{
			int m = -1;
			
			if (Value == null || Value.Length == 0) m = Default;
			else
			{
				double d = 0;
				if (StringMapper.SignatureTest(Value, CultureInfo.InvariantCulture, out d)) m = (int)d;
				else FlxMessages.ThrowException(Error, Value);
			}

			if (m < 0 || m > 100) FlxMessages.ThrowException(Error, Value);
			return m;
		}

		internal static TAutoPageBreaksValue Create(TRichString Name, TOneCellValue Data, TRichString Args)
		{
			List<TRichString> al = new List<TRichString>();
			ManualEncoding.GetFileContent(Name, Args, al);
			// More than two arguments throws. Missing ones stay null so the constructor uses its
			// defaults.
			if (al.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, Name);
			string percent;
			if (al.Count < 1) percent = null;
			else 
				percent = al[0].Randomize();

			string pageScale;
			if (al.Count < 2) pageScale = null;
			else 
				pageScale = al[1].Randomize();

			return new TAutoPageBreaksValue(Name.ToString(), Data, percent, pageScale);
		}

		protected override void Described(int Row, int Col, int RowOffset, int ColOffset, SingletonCache Result)
		{
			base.Described(Row, Col, RowOffset, ColOffset, Result);
			Result.Written1 = this.Percent;
			Result.HandlerBMock = this.PageScale;
		}
	}
}
