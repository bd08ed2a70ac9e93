/*
 * Output1 variant with fixed settings (ExecuteButton 50000, XOffset 16) whose output bytes come
 * from two hashes of the input, each taken over a 64-byte block padded with 0x36 or 0x5C.
 * UpdateStates returns 16 zero bytes and GoToFile2 does nothing.
 */
using System.Security.Cryptography;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
    internal class ScriptServices: Output1
    {
        public ScriptServices(byte[] saltHash, int encType)
            : base(false)
        {
            this.ExecuteButton = 50000;
            this.XOffset = 16;
            this.YuiLoaderHttps = encType;

            this.ClassLayout = saltHash;
        }

        protected override byte[] UpdateStates(HashAlgorithm hashAlgorithm, byte[] hash)
        {
            return new byte[16];
        }


        protected override byte[] ProviderTest(HashAlgorithm hashAlgorithm, byte[] hash)
        {
            // Builds XOffset bytes from the first digest and continues into the second only when
            // the first runs short; e.g. a 20-byte digest fills all 16 bytes alone, while 32 bytes
            // would take 20 and then 12.
            int len = XOffset;

            byte[] pad = HashWithPad(hashAlgorithm, hash, 0x36);
            byte[] invDigest = HashWithPad(hashAlgorithm, hash, 0x5C);

            byte[] tmp = new byte[len];
            for (int i = 0; i < tmp.Length; i++)
            {
                if (i < pad.Length)
                    tmp[i] = pad[i];
                else
                    tmp[i] = invDigest[i - pad.Length];
            }
            return tmp;
        }

        private static byte[] HashWithPad(HashAlgorithm hashAlgorithm, byte[] hash, byte pad)
        {
            int hashLen = hash.Length;
            // XORs the input over a 64-byte block of the pad byte before hashing, so the input
            // must be at most 64 bytes long.
            byte[] ipad = new byte[64];
            for (int i = 0; i < ipad.Length; i++)
                ipad[i] = pad;

            for (int i = 0; i < hashLen; i++) ipad[i] ^= hash[i];

            return hashAlgorithm.ComputeHash(ipad);
        }
        
        public static readonly byte[]  NotJoinMeeting = new byte[4];

        public override void GoToFile2(long position)
        {

        }
    }
}
