/*
 * Holds a two-corner cell area whose row and column numbers pass through DatasSym32 with a
 * ManualMapper when the object is built, moved and read. Rows go through DeleteFold2 or
 * FillProperty, and columns go through GetResultsAs or AsyncCall. Absolute parts are handed to
 * SimpleQuantity. GetCountBasic shifts the stored corners in place, while ReadScopedCode builds a
 * new instance from the current fields.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class BaseExtension : SimpleQuantity
	{
		internal BaseExtension(CompileContext Context, int Token, int FirstRow, int FirstCol, bool FirstRowAbsolute, bool FirstColAbsolute, int LastRow, int LastCol, bool LastRowAbsolute, bool LastColAbsolute, ManualMapper Mapper):
			base(Context, Token, DatasSym32.DeleteFold2(FirstRow, FirstRowAbsolute, Mapper), DatasSym32.GetResultsAs(FirstCol, FirstColAbsolute, Mapper), FirstRowAbsolute, FirstColAbsolute, DatasSym32.DeleteFold2(LastRow, LastRowAbsolute, Mapper), DatasSym32.GetResultsAs(LastCol, LastColAbsolute, Mapper), LastRowAbsolute, LastColAbsolute)
		{
		}

        /// <summary>
        /// Each corner part moves only when its absolute flag is false. ParameterValue and
        /// IndentString are the first and last rows, and RightBound and GetActiveRoute are the
        /// first and last columns. Columns are narrowed to short after mapping.
        /// </summary>
        internal override void GetCountBasic(int RowOffset, int ColOffset, ManualMapper Mapper)
		{
			if (!RetryPolicy)     ParameterValue = DatasSym32.DeleteFold2(ParameterValue + RowOffset, RetryPolicy, Mapper);
			if (!LowLink)         RightBound     = (short)DatasSym32.GetResultsAs(RightBound + ColOffset, LowLink, Mapper);
			if (!LiteralDecimal)  IndentString   = DatasSym32.DeleteFold2(IndentString + RowOffset, LiteralDecimal, Mapper);
			if (!ExpanderLabel)   GetActiveRoute = (short)DatasSym32.GetResultsAs(GetActiveRoute + ColOffset, ExpanderLabel, Mapper);
		}

        /// <summary>
        /// A relative row ignores Option and adds both offsets before mapping with
        /// ManualMapper.EventXml, so Row 3, Offset 2 and ExtraOffset 1 map 6.
        /// </summary>
        internal override int GetLine(int Row, bool Absolute, bool Option, int Offset, int ExtraOffset)
		{
			if (Absolute) return base.GetLine(Row, Absolute, Option, Offset, ExtraOffset);
			return DatasSym32.FillProperty(Row + Offset + ExtraOffset, ManualMapper.EventXml);
		}

        internal override int GetInt32(int Col, bool Absolute, bool Option, int Offset, int ExtraOffset)
		{
			if (Absolute) return base.GetInt32(Col, Absolute, Option, Offset, ExtraOffset);
			return DatasSym32.AsyncCall(Col + Offset + ExtraOffset, ManualMapper.EventXml);
		}

		internal override bool Brightness
		{
			get
			{
				return true;
			}
		}

		internal override EqualValidator ReadScopedCode()
		{
			return new BaseExtension(ContentMd5, Verbose, ParameterValue, RightBound, RetryPolicy, LowLink, IndentString, GetActiveRoute, LiteralDecimal, ExpanderLabel, ManualMapper.EventXml);
		}
	}
}
