using System;

namespace FlexCel.Core
{
    #region Proper
    /// <summary>
    /// Capitalizes each letter that does not follow another letter and lowercases the rest, so
    /// letters after digits or apostrophes are capitalized: "o'neil 2nd" becomes "O'Neil 2Nd". Case
    /// mapping uses the current culture.
    /// </summary>
    internal sealed class HeapBuffer: ModuleWriter
    {
        internal HeapBuffer(TParsedTokenKind RequestFormat, TFunctionAndCache AutoHideSize): base(RequestFormat, AutoHideSize){}

        protected override object NthFrom(string ResponseText, bool ObjectIdType)
        {
            char[] chars = ResponseText.ToCharArray();

            for (int i = 0; i < chars.Length; i++)
            {
                if (i>0 && char.IsLetter(chars[i-1]))
                    chars[i] = char.ToLower(chars[i]);
                else
                    chars[i] = char.ToUpper(chars[i]);
            }
            return new string(chars);
        }
    }
    #endregion

    #region Trim
    internal sealed class NewLineFinder: ModuleWriter
    {
        internal NewLineFinder(TParsedTokenKind DelayStatus, TFunctionAndCache AllValues): base(DelayStatus, AllValues){}

        protected override object NthFrom(string ExcludePaths, bool SqlServer)
        {
            // Removes only leading and trailing white space; inner runs of spaces stay as they
            // are.
            return ExcludePaths.Trim();
        }
    }
    #endregion

    #region Char
    internal sealed class CommentReader: ActionLog
    {
        internal CommentReader(TParsedTokenKind Chrome, TFunctionAndCache HttpPort): base(Chrome, HttpPort){}

        protected override object Modify(double UserStackFrame, bool ProcessId)
        {
            // Zero, and a code below 0 or above 0x10FFFF, is a value error; the remaining rejected
            // ranges give N/A instead.
            if (UserStackFrame == 0) return TFlxFormulaErrorValue.ErrValue;
            if (UserStackFrame < 0 || UserStackFrame > 0x10FFFF) return TFlxFormulaErrorValue.ErrValue;
            // Surrogate code points cannot form a string through Char.ConvertFromUtf32, which
            // throws for them.
            if (UserStackFrame >=0xD800 && UserStackFrame<=0xDFFF) return TFlxFormulaErrorValue.ErrNA;
            if (TestCGuidEmpty(UserStackFrame)) return TFlxFormulaErrorValue.ErrNA;
            if (GenProtoFull((long)UserStackFrame)) return TFlxFormulaErrorValue.ErrNA;
            // The cast truncates, so 65.9 returns the same character as 65.
            return Char.ConvertFromUtf32((int)UserStackFrame); //char is 32k, converting from a double to a char might loose precision, so get the uicode first.
        }

        private bool GenProtoFull(long MaxTimeToLive)
        {
            //64976-65007 noncharacters http://www.unicode.org/standard/where
            if (MaxTimeToLive >= 64976 && MaxTimeToLive <= 65007) return true;

            //Last two of each 65536 group.
            if ((MaxTimeToLive & 0xffff) == 0xfffe || (MaxTimeToLive & 0xffff) == 0xffff) return true;

            return false;
        }
        /// <summary>
        /// Private-use ranges. The two noncharacter code points at the end of planes 15 and 16 are
        /// left to GenProtoFull.
        /// </summary>
        private bool TestCGuidEmpty(double TheProperty)
        {
            //Plane 15: U+F0000-U+FFFFD, U+FFFFE-U+FFFFF Private Use (AB-S)
            if (TheProperty >= 0xE000 && TheProperty <= 0xF8FF) return true;
            if (TheProperty >= 0xF0000 && TheProperty <= 0xFFFFD) return true;

            //Plane 16: U+100000-U+10FFFD, U+10FFFE-U+10FFFF Private Use (AB-S)
            if (TheProperty >= 0x100000 && TheProperty <= 0x10FFFD) return true;
            return false;
        }
    }
    #endregion
}
