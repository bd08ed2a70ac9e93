/*
 * Single-cell counterpart of BaseExtension. The row and column are mapped through DatasSym32 with
 * a ManualMapper when the object is built, when GetCountBasic moves it, and when they are read
 * relative to an offset; absolute parts go to SC_ACTION_TYPE.
 */
namespace FlexCel.Core
{
	internal sealed class Started : SC_ACTION_TYPE
	{
		internal Started(CompileContext Context, int Token, int Row, int Col, bool RowAbsolute, bool ColAbsolute, ManualMapper Mapper):
			base(Context, Token, DatasSym32.DeleteFold2(Row, RowAbsolute, Mapper), DatasSym32.GetResultsAs(Col, ColAbsolute, Mapper), RowAbsolute, ColAbsolute)
		{
		}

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

        /// <summary>
        /// LocalVars is the row and Descriptor the column. Each moves only when its flag, UtcNow or
        /// ScriptEngine, is false, and the column is narrowed to short.
        /// </summary>
        internal override void GetCountBasic(int RowOffset, int ColOffset, ManualMapper Mapper)
		{
			if (!UtcNow)  LocalVars = DatasSym32.DeleteFold2(LocalVars + RowOffset, UtcNow, Mapper);
			if (!ScriptEngine) Descriptor = (short)DatasSym32.GetResultsAs(Descriptor + ColOffset, ScriptEngine, Mapper);
		}

		/// <summary>
		/// Builds the copy through the constructor with the current row, column and flags, and with
		/// ManualMapper.EventXml.
		/// </summary>
		internal override EqualValidator ReadScopedCode()
		{
			return new Started(ContentMd5, InitArray, LocalVars, Descriptor, UtcNow, ScriptEngine, ManualMapper.EventXml);
		}
	}
}
