/*
 * Joins a value, or every element of an array value, into one string. An optional second argument,
 * read before the value and required to be 0 or 1, picks the style. Style 0 joins elements with a
 * comma and a space. Style 1 quotes text elements, uses separate column and row separators, and
 * wraps the whole in the formula array open and close characters. TagDto.StopService turns each
 * element into text, and FirstDelimiter chooses separators that do not clash with the current
 * culture's decimal separator.
 */
using System.Text;

namespace FlexCel.Core
{
    internal sealed class Desaturate: CSDemo
    {
        internal Desaturate(int ArgCount, OAuthProvider Data, TrampolineSym Symbol):base(ArgCount, Data, Symbol)
        {
        }

        internal override object TryGetType(ChangePassword Tokens, DoubleOps Info, MisfireHandler Workbook, TEvalState State, CodeTimer Stack)
        {
            double fmt = 0;
            if (PropertyMapped > 1)
            {
                object oFormat2 = Tokens.Reshow(Info, State, Stack);
                if (oFormat2 is TFlxFormulaErrorValue) return oFormat2;
                if (!NotFound.RefreshHandler(oFormat2, out fmt, Info.TableName)) return TFlxFormulaErrorValue.ErrValue;
                if (fmt != 0 && fmt != 1) return TFlxFormulaErrorValue.ErrValue;
            }


            // An argument whose CreateServer result is a DataBuilder is rejected before the value
            // is evaluated.
            if (Tokens.CreateServer() is DataBuilder) return TFlxFormulaErrorValue.ErrValue;

            object Value1 = Tokens.PeekByte(Info, SeatTypeName.Operator, State, Stack);

            if (Value1 is TFlxFormulaErrorValue) return Value1;

            string ret;
            object[,] Value1Array = Value1 as object[,];
            if (Value1Array != null)
            {
                StringBuilder sb = new StringBuilder();
                // Elements are joined row by row, with a separator before every element except the
                // first. For {1,2;3,4} with fmt 1 and a "." decimal separator, the result is
                // 1,2;3,4 inside the array brackets; with fmt 0 it is 1, 2, 3, 4.
                for (int row=0; row < Value1Array.GetLength(0); row++)
                    for (int col=0; col < Value1Array.GetLength(1); col++)
                    {
                        if (col != 0 || row != 0) sb.Append(FirstDelimiter(col, fmt));
                        string s = TagDto.StopService(Info, Value1Array[row, col], fmt);
                        sb.Append(s);
                    }
                ret = sb.ToString();
            }
            else
            {
                ret = TagDto.StopService(Info, Value1, fmt);
            }

            if (fmt == 0) return ret;
            return TFormulaMessages.TokenChar(TFormulaToken.fmOpenArray) + ret + TFormulaMessages.TokenChar(TFormulaToken.fmCloseArray);
        }

        /// <summary>
        /// Col is 0 exactly when a new row starts, so in style 1 it selects the row separator. When
        /// a separator would equal the culture's decimal separator it is replaced: "; " replaces ",
        /// " in style 0, and "\" replaces the clashing row or column separator in style 1.
        /// </summary>
        private static string FirstDelimiter(int Col, double fmt)
        {
            bool DecimalIsComma = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",";
            bool DecimalIsSemicolon = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ";";

            if (fmt == 0)
            {
                if (DecimalIsComma) return "; ";
                return ", ";
            }

            if (Col == 0)
            {
                if (DecimalIsSemicolon) return "\\";
                return ";";
            }

            if (DecimalIsComma) return "\\";
            return ",";
        }
    }
}
