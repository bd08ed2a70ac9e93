/*
 * Checks a password against encrypted blobs and, on success, recovers one more value with it.
 * GetMappers derives a key for each fixed block constant, decrypts CancelDenied and hashes it,
 * decrypts DOUBLE and compares the two, and then AsSource decrypts FieldReadOnly. Each
 * HasOverrides call rewrites VimBufferData and AuthReq on the shared StringCAPS, so each decryptor
 * must be built right after its own call.
 */
using System.Security.Cryptography;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class NetworkTarget : NullAstType
    {
        public byte[] DOUBLE;
        public byte[] CancelDenied;
        public byte[] FieldReadOnly;

        internal override bool GetMappers(string MethodToken, TCipherSettings NativeType, StringCAPS ClrType, int OrderedNodes)
        {
            if (!base.GetMappers(MethodToken, NativeType, ClrType, OrderedNodes)) return false;
            using Aes a = OrderByClause.HasAssignment(NativeType);
            ClrType.HasOverrides(RedBranch.Junk, null);

            byte[] v1;

            using (ICryptoTransform d = a.CreateDecryptor(ClrType.VimBufferData, ClrType.AuthReq))
            {
                // Reads as many bytes as DEFAULT holds, e.g. 16 for a 16-byte DEFAULT.
                v1 = FindOneAs(CancelDenied, d, ClrType.DEFAULT.Length);
                v1 = ClrType.ClearLocation(v1); //verifyResult
            }

            ClrType.HasOverrides(RedBranch.SaveString, null);
            byte[] v2;

            using (var d = a.CreateDecryptor(ClrType.VimBufferData, ClrType.AuthReq))
            {
                // Trimmed to v1's length, e.g. 32 bytes under SHA256, so both arrays are the same
                // size when compared.
                v2 = FindOneAs(DOUBLE, d, v1.Length);
            }

            if (!FlxUtils.CompareMem(v2, v1))
            {
                return false;
            }
            AsSource(ClrType, a, OrderedNodes);

            return true;
        }

        /// <summary>
        /// Leaves the decrypted FieldReadOnly, cut to ServicePoint bytes, in VimBufferData,
        /// replacing the derived key that was there.
        /// </summary>
        private void AsSource(StringCAPS CompletionText, Aes ConnectionType, int ServicePoint)
        {
            CompletionText.HasOverrides(RedBranch.MaxRows, null);

            using (ICryptoTransform d = ConnectionType.CreateDecryptor(CompletionText.VimBufferData, CompletionText.AuthReq))
            {
                CompletionText.VimBufferData = FindOneAs(FieldReadOnly, d, ServicePoint);
            }
        }

        #region Members used under their hash names
        // Each stands for the member named in its body.
        public byte[] qb1602dbeb1d0485db32bae64219cc926 { get { return CancelDenied; } set { CancelDenied = value; } }
        public byte[] q0b70077ec68549b39db5096905ee3cfd { get { return DOUBLE; } set { DOUBLE = value; } }
        public byte[] tf6b179723238417f87ce1b6918377a2a { get { return FieldReadOnly; } set { FieldReadOnly = value; } }
        #endregion
    }
}
