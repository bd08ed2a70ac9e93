/*
 * Holds a table style's name and four display flags. FromTableStyle fills them from a TTableStyle,
 * and ToTableStyle hands them back to the TTableStyle constructor, so the class works as a mutable
 * copy of that style.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class DestChild
	{
        internal string FIsAliased;
        internal bool PostcodeRow;
        internal bool TypeArgsSym;
        internal bool AMOUNT;
        internal bool Ldexceptions;

        /// <summary>
        /// A memberwise copy fully separates the clone, since every field is a string or a bool.
        /// </summary>
        public DestChild Clone()
        {
            return (DestChild)MemberwiseClone();
        }

        public TTableStyle ToTableStyle()
        {
            return new TTableStyle(FIsAliased, PostcodeRow, TypeArgsSym, AMOUNT, Ldexceptions);
        }

        public static DestChild FromTableStyle(TTableStyle TextLength)
        {
            return new DestChild()
            {

                FIsAliased = TextLength.Name,
                PostcodeRow = TextLength.ShowColumnStripes,
                TypeArgsSym = TextLength.ShowFirstColumn,
                AMOUNT = TextLength.ShowLastColumn,
                Ldexceptions = TextLength.ShowRowStripes
            };
        }
    }
}
