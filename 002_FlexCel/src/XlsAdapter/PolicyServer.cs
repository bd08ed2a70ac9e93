/*
 * Checks a password by decrypting two stored blobs with one key derived from the ProcessRecord
 * block, hashing the first and matching that hash against the start of the second. Only the first
 * MultiplyRole bytes take part in the match, and the hash algorithm follows TYPEOF on the shared
 * StringCAPS.
 */
using System.Security.Cryptography;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class PolicyServer : NullAstType
    {
        public byte[] HostControl;
        public int MultiplyRole;
        public byte[] DoAddTask;

        internal override bool GetMappers(string IsWrapper, TCipherSettings Sensors, StringCAPS ServerHi, int NumericValue)
        {
            if (!base.GetMappers(IsWrapper, Sensors, ServerHi, NumericValue)) return false;
            ServerHi.HasOverrides(StandardKeyData.ProcessRecord, null);

            byte[] outerValue;
            byte[] innerValue;

            using (Aes a = OrderByClause.HasAssignment(Sensors))
            {
                // The same decryptor serves both FindOneAs calls, each reading from its own memory
                // stream.
                using (ICryptoTransform d = a.CreateDecryptor(ServerHi.VimBufferData, ServerHi.AuthReq))
                {
                    outerValue = FindOneAs(HostControl, d, -1);
                    innerValue = FindOneAs(DoAddTask, d, -1);
                }
            }

            using (HashAlgorithm h = ServerHi.WithAttribute())
            {
                byte[] tmp = h.ComputeHash(outerValue);

                // With MultiplyRole 20 and SHA1, the whole 20-byte hash must equal the first 20
                // decrypted bytes of DoAddTask; any mismatch rejects the password.
                if (!FlxUtils.CompareMem(innerValue, 0, tmp, 0, MultiplyRole))
                {
                    return false;
                }
            }
            return true;
        }

        #region Members used under their hash names
        // Each stands for the member named in its body.
        public byte[] md3e1f23ff1cb4d9cb0ba42d608225e71 { get { return HostControl; } set { HostControl = value; } }
        public int r7a77094146e44fd89b70dec12d31c02b { get { return MultiplyRole; } set { MultiplyRole = value; } }
        public byte[] vf4c3434907ee47f98024666e179553dd { get { return DoAddTask; } set { DoAddTask = value; } }
        #endregion
    }
}
