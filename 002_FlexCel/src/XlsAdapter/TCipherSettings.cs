#nullable disable

using System.Security.Cryptography;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class TCipherSettings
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
        public static TCipherSettings ToLines(TEncryptionAlgorithm OnKeyword)
        {
            return new TCipherSettings() { FirstOne = OnKeyword, FieldList = System.Security.Cryptography.CipherMode.ECB };
        }

        #region Members used under their hash names
        // Each stands for the member named in its body.
        public TEncryptionAlgorithm c25f08cdaed9b4c739e8aeb2cc75dd1f4 { get { return FirstOne; } set { FirstOne = value; } }
        public CipherMode y26d047507c694e619390612f8f00a836 { get { return FieldList; } set { FieldList = value; } }
        #endregion
    }
}
