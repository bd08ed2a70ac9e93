/*
 * Converts text to a number using decimal and group separators that are either given as arguments
 * or taken from the current culture. Arguments are read in reverse: the group separator (when
 * three are given), then the decimal separator, then the value. Errors are reported in the order
 * value, decimal, group. If the value or either separator is an array, CreateResultArray sizes a
 * result to the largest dimensions among them and ParseNumber runs once per cell; otherwise it
 * runs once on the scalars. ParseNumber normalises the string, strips the sign and percent signs
 * with NextLong, and falls back to date parsing.
 */
using System;
using System.Globalization;


namespace FlexCel.Core
{
    internal sealed class GlowBlendOp: CSDemo
    {
        internal GlowBlendOp(int ArgCount, OAuthProvider Data, TrampolineSym Symbol)
            : base(ArgCount, Data, Symbol)
        {
        }

        internal override object TryGetType(ChangePassword Tokens, DoubleOps Info, MisfireHandler Workbook, TEvalState State, CodeTimer Stack)
        {
            char groupChar;
            char[,] decimalArray = null;
            char[,] groupArray = null;
            // Set when no group separator argument exists; this lets ParseNumber substitute
            // another default when the culture group separator equals the chosen decimal one.
            bool defaultGroup = false;

            object groupError = null;
            object decimalError = null;

            if (OldParameter > 2)
            {
                // A failed read leaves '\0', which ParseNumber turns into ErrValue, while the
                // error object itself is held until the value has been evaluated.
                if (!ReadSeparator(Tokens, Info, State, Stack, out groupChar, out groupArray, out groupError))
                {
                    groupArray = null;
                    groupChar = '\0';
                }

            }
            else
            {
                // With two or fewer arguments, the group separator comes from the current culture.
                groupChar = FirstChar(CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator);
                defaultGroup = true;
            }


            char decimalChar;
            if (OldParameter > 1)
            {
                if (!ReadSeparator(Tokens, Info, State, Stack, out decimalChar, out decimalArray, out decimalError))
                {
                    decimalArray = null;
                    decimalChar = '\0';
                }
            }
            else
            {
                decimalChar = FirstChar(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            }

            object Value1 = Tokens.Reshow(Info, State, Stack);
            if (Value1 is TFlxFormulaErrorValue) return Value1;

            // Separator errors are reported only after the value's own error, decimal before
            // group.
            if (decimalError != null) return decimalError;
            if (groupError != null) return groupError;

            object[,] Value1Array;
            // The array path is taken whenever any of the three inputs is an array, so a scalar
            // text with an array of separators still yields one result per separator.
            if (NotFound.Search(Value1, out Value1Array) || decimalArray != null || groupArray != null)
            {
                object[,] ret;
                CreateResultArray(ref Value1Array, ref decimalArray, ref groupArray, Value1, decimalChar, groupChar, out ret);
                for (int row = 0; row < ret.GetLength(0); row++)
                    for (int col = 0; col < ret.GetLength(1); col++)
                    {
                        object cellValue;
                        char cellDecimal;
                        char cellGroup;
                        // ParseNumber runs only when all three cell lookups succeed; otherwise the
                        // cell keeps what the lookup helpers placed there.
                        if (NotFound.TestMinUtc(ref ret, ref Value1Array, row, col, out cellValue))
                            if (NotFound.TestAdd(ref ret, ref decimalArray, row, col, out cellDecimal))
                                if (NotFound.TestAdd(ref ret, ref groupArray, row, col, out cellGroup))
                                    ret[row, col] = ParseNumber(cellValue, cellDecimal, cellGroup, Info.TableName, defaultGroup);
                    }

                return NotFound.CreateFolder(ret);
            }

            return ParseNumber(Value1, decimalChar, groupChar, Info.TableName, defaultGroup);

        }

        /// <summary>
        /// Grows Height and Width to at least 1 and to the dimensions of Chars. For a 3x1 value and
        /// a 1x2 decimal array, the size becomes 3x2.
        /// </summary>
        internal static void CommandRan2(char[,] Chars, ref int Height, ref int Width)
        {
            if (Height < 1) Height = 1;
            if (Width < 1) Width = 1;
            if (Chars == null) return;
            if (Chars.GetLength(0) > Height) Height = Chars.GetLength(0);
            if (Chars.GetLength(1) > Width) Width = Chars.GetLength(1);

        }

        /// <summary>
        /// Wraps scalar separators in 1x1 arrays so every cell is looked up the same way, then
        /// allocates the result with the largest height and width among the three inputs.
        /// </summary>
        private void CreateResultArray(ref object[,] ValueArray, ref char[,] decimalArray, ref char[,] groupArray, object Value1, char decimalChar, char groupChar, out object[,] ret)
        {
            NotFound.AddColumns(ref ValueArray, Value1);
            MakeVisible(ref decimalArray, decimalChar);
            MakeVisible(ref groupArray, groupChar);

            int width = 1;
            int height = 1;
            NotFound.FileExists(ValueArray, ref height, ref width);
            CommandRan2(decimalArray, ref height, ref width);
            CommandRan2(groupArray, ref height, ref width);

            ret = new object[height, width];
        }

        /// <summary>
        /// Evaluates one separator argument. An error is stored in Error and reported as failure.
        /// An array gives a same-shaped char array of first characters, and anything else gives one
        /// char.
        /// </summary>
        private bool ReadSeparator(ChangePassword Tokens, DoubleOps Info, TEvalState State, CodeTimer Stack, out char Separator, out char[,] SeparatorArray, out object Error)
        {
            Error = null;
            SeparatorArray = null;
            Separator = '\0';

            object oFix = Tokens.Reshow(Info, State, Stack);
            if (oFix is TFlxFormulaErrorValue)
            {
                Error = oFix;
                return false;
            }

            object[,] ValueArray;
            if (ThenHasOne(oFix, out SeparatorArray, out ValueArray))
            {
                for (int i = 0; i < SeparatorArray.GetLength(0); i++)
                    for (int j = 0; j < SeparatorArray.GetLength(1); j++)
                    {
                        SeparatorArray[i, j] = FirstChar(ValueArray[i, j]);
                    }
            }
            else
            {
                Separator = FirstChar(oFix);
            }
            return true;
        }

        internal static void MakeVisible(ref char[,] Chars, char DefaultChar)
        {
            if (Chars == null)
            {
                Chars = new char[1, 1];
                Chars[0, 0] = DefaultChar;
            }
        }

        /// <summary>
        /// Only the first character of a separator is used; FoodTypeInfo values and empty text give
        /// '\0', which ParseNumber rejects.
        /// </summary>
        private static Char FirstChar(object Field)
        {
            if (Field is FoodTypeInfo) return '\0';
            string value = LogWriter.RemoveHandlers(Field);
            if (String.IsNullOrEmpty(value)) return '\0';
            return value[0];
        }

        /// <summary>
        /// Allocates a blank char array of the same shape when Value is an array, and returns false
        /// with both outputs null otherwise.
        /// </summary>
        internal static bool ThenHasOne(object Value, out char[,] Chars, out object[,] ValueArray)
        {
            ValueArray = null;
            Chars = null;
            ValueArray = Value as object[,];
            if (ValueArray == null) return false;
            Chars = new char[ValueArray.GetLength(0), ValueArray.GetLength(1)];
            return true;
        }

        private static object ParseNumber(object Source, char decimalSeparator, char groupSeparator, bool Dates1904, bool defaultGroup)
        {
            if (groupSeparator == 0) return TFlxFormulaErrorValue.ErrValue;
            if (decimalSeparator == 0) return TFlxFormulaErrorValue.ErrValue;
            // Without a group argument, the culture default may equal the chosen decimal
            // separator, so the group becomes the culture's other separator. In a culture with a
            // "," group and "." decimal, a decimal argument of "," makes the group ".".
            if (defaultGroup && decimalSeparator == groupSeparator)
            {
                if (decimalSeparator.ToString() == CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator)
                {
                    groupSeparator = FirstChar(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                }
                else
                {
                    groupSeparator = FirstChar(CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator);
                }
            }


            // Identical separators would make the string ambiguous.
            if (decimalSeparator == groupSeparator) return TFlxFormulaErrorValue.ErrValue;

            string s = Source as string;

            if (s != null)
            {
                s = s.Replace(" ", ""); //Users usually do not expect spaces to matter.
                // Maps the culture's own decimal separator to the chosen one, unless the chosen
                // group is that same character or the chosen decimal is a digit.
                if (groupSeparator.ToString() != CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator
                    && !char.IsNumber(decimalSeparator))
                    //Do not replace 1.2 with 1,2 in de-DE if the separator might be "2". This could lead to a bug later on.
                    s = s.Replace(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, decimalSeparator.ToString());

                // Likewise maps the culture's group separator to the chosen group, unless it is
                // the chosen decimal.
                if (decimalSeparator.ToString() != CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator)
                    s = s.Replace(CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator, groupSeparator.ToString());


                // Group separators must all come before the decimal one. In a "," group and "."
                // decimal culture, with decimal "," and group ".", "1.234,5" skips both
                // replacements, passes this check, and becomes "1234,5" once group separators are
                // removed.
                int p = s.LastIndexOf(groupSeparator);
                int d = s.LastIndexOf(decimalSeparator);
                if (p >= 0 && d >= 0 && p > d) return TFlxFormulaErrorValue.ErrValue; //thousand cannot come after decimal.

                s = s.Replace(groupSeparator.ToString(), "");
                bool HasSign;
                // Num is the factor implied by the sign and percent signs, and s comes back
                // without them.
                double Num = NextLong(ref s, out HasSign);
                // A lone sign is an error, while empty or all-space text, or a single percent
                // sign, gives 0.
                if (s.Length == 0)
                {
                    if (HasSign) return TFlxFormulaErrorValue.ErrValue;
                    return 0;
                }


                double Value;
                // CurrentCulture may be read-only, so a copy receives the chosen separators for
                // number, currency and percent formats.
                CultureInfo Ci = (CultureInfo)CultureInfo.CurrentCulture.Clone();
                Ci.NumberFormat.NumberDecimalSeparator = decimalSeparator.ToString(CultureInfo.InvariantCulture);
                Ci.NumberFormat.CurrencyDecimalSeparator = decimalSeparator.ToString(CultureInfo.InvariantCulture);
                Ci.NumberFormat.PercentDecimalSeparator = decimalSeparator.ToString(CultureInfo.InvariantCulture);
                Ci.NumberFormat.NumberGroupSeparator = groupSeparator.ToString(CultureInfo.InvariantCulture);
                Ci.NumberFormat.CurrencyGroupSeparator = groupSeparator.ToString(CultureInfo.InvariantCulture);
                Ci.NumberFormat.PercentGroupSeparator = groupSeparator.ToString(CultureInfo.InvariantCulture);

                if (KVPair.FixUpOldFormat(s, Ci, out Value))
                {
                    return Value * Num;
                }

                DateTime data1;
                // Text that is not a number is tried as a date and returned as a serial number.
                if (KVPair.SpeedTest(s, Dates1904, out data1))
                {
                    return FlxDateTime.ToOADate(data1, Dates1904);
                }
                return TFlxFormulaErrorValue.ErrValue;
            }

            // Booleans are rejected before the generic conversion below.
            if (Source is bool)
            {
                return TFlxFormulaErrorValue.ErrValue;
            }

            if (Source is DateTime)
            {
                return FlxDateTime.ToOADate((DateTime)Source, Dates1904);
            }

            double dbl = 0;
            if (NotFound.RefreshHandler(Source, out dbl, Dates1904)) return dbl;
            return TFlxFormulaErrorValue.ErrValue;
        }

        /// <summary>
        /// Removes an optional leading sign, at most one leading percent sign and any trailing
        /// percent signs from Text, and returns the factor they imply, with each percent dividing
        /// by 100. For "-5%", Text becomes "5" and the factor is -0.01, so the caller returns
        /// -0.05. Two leading percent signs return 1 at once, with Text still holding them. With
        /// neither a sign nor a percent sign, the factor is 1.
        /// </summary>
        private static double NextLong(ref string Text, out bool HasSign)
        {
            double sign = 1;
            HasSign = false;
            int beginItem = 0;
            if (Text.Length > 0)
            {
                if (Text[0] == '-' || Text[0] == '+')
                {
                    if (Text[0] == '-') sign = -sign;
                    beginItem++;
                    HasSign = true;
                }
            }

            int percentCount = 0;
            while (Text.Length > beginItem && Text[beginItem] == '%')
            {
                beginItem++;
                percentCount++;
                if (percentCount > 1) return 1;
                sign /= 100;
            }


            Text = Text.Substring(beginItem);

            int endCount = 0;
            while (Text.Length > endCount && Text[Text.Length - 1 - endCount] == '%')
            {
                endCount++;
                sign /= 100;
            }

            Text = Text.Substring(0, Text.Length - endCount);

            if (beginItem + endCount == 0) return 1;
            return sign;
        }
    }
}
