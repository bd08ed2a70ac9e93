/*
 * Converts a value, or each element of an array value, to text. An optional second argument, read
 * before the value and limited to 0 or 1, selects whether text values are quoted. StopService does
 * the per-value work and is also used by Desaturate when joining arrays.
 */
namespace FlexCel.Core
{
    internal sealed class TagDto: CSDemo
    {
        internal TagDto(int ArgCount, OAuthProvider Data, TrampolineSym Symbol):base(ArgCount, Data, Symbol)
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

            object Value1 = Tokens.Reshow(Info, State, Stack);

            object[,] Value1Array = Value1 as object[,];
            if (Value1Array != null)
            {
                for (int row=0; row < Value1Array.GetLength(0); row++)
                    for (int col=0; col < Value1Array.GetLength(1); col++)
                    {
                        // Elements are replaced in place, so the evaluated array itself is
                        // returned.
                        Value1Array[row, col] = StopService(Info, Value1Array[row, col], fmt);        
                    }

                return Value1Array;
            }

            return StopService(Info, Value1, fmt);
        }

        /// <summary>
        /// Formats Value with the "general" number format. When Format is 1 and the value is text,
        /// it wraps the result in quotes with inner quotes doubled, so He said "hi" becomes "He
        /// said ""hi""".
        /// </summary>
        public static string StopService(DoubleOps Info, object Value, double Format)
        {
            TUIColor Color = TUIColor.Empty;
            string Result = TFlxNumberFormat.PeekLast(Value, "general", ref Color, Info.SocketTimeout, new FrameProcSym(15, 20), false, true).ToString();
            if (Format == 0 || !IsText(Value)) return Result;
            return Quote(Result);
        }

        private static bool IsText(object Value)
        {
            return Value is string || Value is TRichString;
        }

        private static string Quote(string Text)
        {
            return "\"" + Text.Replace("\"", "\"\"") + "\"";
        }
    }
}
