using System.Security.Cryptography;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Checks a password against an encrypted verifier and the encrypted hash of that verifier.
    /// </summary>
    internal class PolicyServer : NullAstType
    {
        public byte[] HostControl;
        public int MultiplyRole;
        public byte[] DoAddTask;

        internal override bool GetMappers(string IsWrapper, ChaserCaughtUp Sensors, StringCAPS ServerHi, int NumericValue)
        {
            if (!base.GetMappers(IsWrapper, Sensors, ServerHi, NumericValue)) return false;
            ServerHi.HasOverrides(PanoramaDemo.EventPtr, null);

            byte[] outerValue;
            byte[] innerValue;

            using (Aes a = TypedValue.ReleaseMessage(Sensors))
            {
                using (ICryptoTransform d = a.CreateDecryptor(ServerHi.VimBufferData, ServerHi.AuthReq))
                {
                    // The same decryptor is reused for both buffers, so both are decrypted with
                    // the same key and IV.
                    outerValue = FindOneAs(HostControl, d, -1);
                    innerValue = FindOneAs(DoAddTask, d, -1);
                }
            }

            using (HashAlgorithm h = ServerHi.WithAttribute())
            {
                byte[] tmp = h.ComputeHash(outerValue);

                // Only the first MultiplyRole bytes are compared, so padding past the hash length
                // is ignored.
                if (!FlxUtils.CompareMem(innerValue, 0, tmp, 0, MultiplyRole))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
