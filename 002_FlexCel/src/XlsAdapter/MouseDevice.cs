/*
 * Holds four optional integers and a QueryScript, read together from a PinvokeMap by AcceptsHtml
 * and written under a rangeSet element by TestTwoSymbols. The remaining methods pass their
 * arguments to the QueryScript when one exists.
 */
using FlexCel.Core;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.XlsAdapter
{
    internal class MouseDevice
    {
        /// <summary>
        /// -1 marks a slot as absent. Slots are read and written under the names i1 to i4.
        /// </summary>
        private int[] HmacSha256;
        private QueryScript LengthTable;

        #region Constructor
        public MouseDevice()
        {
            HmacSha256 = new int[4];
            for (int i = 0; i < HmacSha256.Length; i++)
            {
                HmacSha256[i] = -1;
            }
        }
        #endregion

        #region Internal Methods
        internal void TestTwoSymbols(PullOperation Nullreal)
        {
            Nullreal.GetJobBuilder("rangeSet");
            for (int i = 0; i < HmacSha256.Length; i++)
            {
                // Only slots at zero or above are written, so a slot that was read as absent stays
                // absent.
                if (HmacSha256[i] >= 0)
                    Nullreal.TryResolve("i" + (i + 1).ToString(CultureInfo.InvariantCulture), HmacSha256[i]);
            }
            if (LengthTable != null)
                LengthTable.Disjunction(Nullreal);

            Nullreal.ReOpenDb();
        }

        internal static MouseDevice AcceptsHtml(PinvokeMap UnsavedValue)
        {
            MouseDevice Result = new MouseDevice();
            for (int i = 0; i < Result.HmacSha256.Length; i++)
            {
                Result.HmacSha256[i] = UnsavedValue.ReadAttributes("i" + (i + 1).ToString(CultureInfo.InvariantCulture), -1);
            }

            // Only instances built here get a QueryScript. One made with the constructor has none,
            // which is why the other methods check for null.
            Result.LengthTable = new QueryScript();
            Result.LengthTable.IListContains(UnsavedValue);

            UnsavedValue.SkipFormatter();
            return Result;
        }

        internal void PullAll(TXlsCellRange ViewBag, int LastReading, int UserFlags, TDrawingGroupCache LastWarning)
        {
            if (LengthTable != null)
                LengthTable.AssertInstance(ViewBag, LastReading, UserFlags, LastWarning);
        }

        internal void AttachedEvent(TXlsCellRange DeleteRole, int TitlebarHeight, int EncryptedKey, TDrawingGroupCache NamespaceURI)
        {
            if (LengthTable != null)
                LengthTable.CreateField(DeleteRole, TitlebarHeight, EncryptedKey, NamespaceURI);
        }

        internal void NilIsNull(string PaddingTop, string NavigateUri)
        {
            if (LengthTable != null)
                LengthTable.ReadXmlIdent(PaddingTop, NavigateUri);
        }
        #endregion
    }
}
