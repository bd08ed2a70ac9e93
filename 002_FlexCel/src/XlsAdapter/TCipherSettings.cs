/*
 * Carries the algorithm, chaining mode and padding passed to OrderByClause.HasAssignment when the
 * checkers obtain their Aes.
 */
#nullable disable

using System.Security.Cryptography;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class TCipherSettings
    {
        public TEncryptionAlgorithm Algorithm;
        public CipherMode Mode;
        /// <summary>
        /// Starts as zero padding, and ForAlgorithm leaves it that way.
        /// </summary>
        public PaddingMode Padding = PaddingMode.Zeros;

        public static TCipherSettings ForAlgorithm(TEncryptionAlgorithm OnKeyword)
        {
            // Chooses ECB, which uses no IV, and keeps the zero padding.
            return new TCipherSettings() { Algorithm = OnKeyword, Mode = System.Security.Cryptography.CipherMode.ECB };
        }

        #region Members used under their hash names
        // Each stands for the member named in its body.
        public TEncryptionAlgorithm c25f08cdaed9b4c739e8aeb2cc75dd1f4 { get { return Algorithm; } set { Algorithm = value; } }
        public CipherMode y26d047507c694e619390612f8f00a836 { get { return Mode; } set { Mode = value; } }
        #endregion
    }
}
