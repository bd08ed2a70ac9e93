/*
 * Keeps the integer shifted up by one, so a default-initialized struct reports -1 through
 * OptionValues, next to a plain ushort value.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal struct BSomethingDoer
    {
        private readonly int Require;
        public readonly ushort SZARRAY;

        public BSomethingDoer(int ToStringHelper, ushort FileSuffix)
        {
            Require = ToStringHelper + 1;
            SZARRAY = FileSuffix;
        }

        public int OptionValues
        {
            get
            {
                return Require - 1;
            }
        }
    }
}
