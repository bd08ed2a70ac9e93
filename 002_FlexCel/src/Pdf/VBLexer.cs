/*
 * Static helpers that turn strings into bytes and hand them to LazyInit.RemoveFolding. Plain text
 * uses the Field3 encoding. PageEvery switches to big-endian UTF-16 with a byte order mark when
 * any character is above 127, and passes the bytes through WebPair.ReadAux before writing.
 */
using FlexCel.Core;
using System.Text;

namespace FlexCel.Pdf
{
    internal abstract class VBLexer
    {
        protected VBLexer()
        {
        }

        internal static readonly System.Text.Encoding Field3 = RealInput.StartDate;
        public static void TestSelectMany(LazyInit OptionIndex, string OnceProp)
        {
            byte[] a = Field3.GetBytes(OnceProp);
            OptionIndex.RemoveFolding(a);
        }

        /// <summary>
        /// Appends ConfirmOrder.BuildInfo to the text before writing it.
        /// </summary>
        public static void OnErrorMethod(LazyInit KeyName, string IsUserDefined)
        {
            TestSelectMany(KeyName, IsUserDefined + ConfirmOrder.BuildInfo);
        }

        /// <summary>
        /// For "Año" the ñ (241) forces UTF-16, giving FE FF and then two bytes per character;
        /// "Ano" stays in Field3.
        /// </summary>
        public static void PageEvery(LazyInit IsSecondary, string DataSize)
        {
            bool hasHighChars = false;
            for (int i = 0; i < DataSize.Length; i++) if (DataSize[i] > 127) hasHighChars = true;

            PlusRegister1(IsSecondary, DataSize, hasHighChars, "\uFEFF");
        }

        private static void PlusRegister1(LazyInit IsLocked, string SpaceAsPlus, bool Operators, string DayEntryHTML)
        {
            byte[] b = null;
            if (Operators)
            {
                b = Encoding.BigEndianUnicode.GetBytes(DayEntryHTML + SpaceAsPlus); //see BOM 0xFEFF
            }
            else
            {
                b = Field3.GetBytes(SpaceAsPlus);
            }
            byte[] ac = WebPair.ReadAux(b);
            IsLocked.RemoveFolding(ac);
        }
    }
}
