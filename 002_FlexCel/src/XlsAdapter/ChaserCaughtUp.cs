#nullable disable

using System.Security.Cryptography;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class ChaserCaughtUp
    {
        public TEncryptionAlgorithm FirstOne;
        public CipherMode FieldList;
        /// <summary>
        /// Zero padding is the default for every instance unless a caller overrides it.
        /// </summary>
        public PaddingMode IsInString = PaddingMode.Zeros;

        /// <summary>
        /// Builds cipher settings for the given algorithm with ECB mode; padding keeps its field
        /// default of Zeros.
        /// </summary>
        public static ChaserCaughtUp ToLines(TEncryptionAlgorithm OnKeyword)
        {
            return new ChaserCaughtUp() { FirstOne = OnKeyword, FieldList = System.Security.Cryptography.CipherMode.ECB };
        }
    }
}
