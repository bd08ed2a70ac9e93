/*
 * Builds, checks and serialises password data for a password-protected workbook: a 16-byte salt, a
 * 16-byte verifier and a 16-byte hash of that verifier. The string constructor makes fresh salt
 * and verifier and derives a key from the password. It then hashes the verifier, and GetBody
 * writes all three into a 58-byte record. DeleteFolder re-derives the key from a candidate
 * password and compares its verifier hash with the stored one. Each derivation leaves its result
 * in the inherited ParentVisitor field, which AsPost reads, so DeriveKey must run before any
 * AsPost call.
 */
using System;
using System.Security.Cryptography;

namespace FlexCel.XlsAdapter
{
    internal class Asserts: EventSourced
    {
        /// <summary>
        /// Salt, passed to DeriveKey and written at offset 10 of the record.
        /// </summary>
        protected byte[] VresizeCursor;
        /// <summary>
        /// Verifier; 16 bytes, written at offset 26.
        /// </summary>
        protected byte[] NotEnoughQuota;
        /// <summary>
        /// Hash of the verifier, 16 bytes, written at offset 42.
        /// </summary>
        protected byte[] AuthDigest401;
        internal Asserts()
        {
        }

        /// <summary>
        /// Takes existing salt, verifier and hash as they are, with no derivation, so DeleteFolder
        /// can test passwords against them.
        /// </summary>
        internal Asserts(byte[] ReflectedType, byte[] AcceptWildcard, byte[] WrappedProxy)
        {
            VresizeCursor = ReflectedType;
            NotEnoughQuota = AcceptWildcard;
            AuthDigest401 = WrappedProxy;
        }

        internal Asserts(string AfterMap, bool Object2): this()
        {
            Random Context = null;
            // The fixed seed makes salt and verifier repeat from run to run; otherwise the system
            // cryptographic generator fills them.
            if (Object2) Context = new Random(76);
            using (RandomNumberGenerator SecureRandom = RandomNumberGenerator.Create())
            {
                VresizeCursor = new byte[16];
                if (Context != null) { for (int i = 0; i < 16; i++) VresizeCursor[i] = (byte)Context.Next(256); }
                else SecureRandom.GetBytes(VresizeCursor);

                NotEnoughQuota = new byte[16];
                if (Context != null) { for (int i = 0; i < 16; i++) NotEnoughQuota[i] = (byte)Context.Next(256); }
                else SecureRandom.GetBytes(NotEnoughQuota);
            }

            // Must come before HashVerifier, which calls AsPost on the ParentVisitor value set
            // here.
            DeriveKey(AfterMap, VresizeCursor);

            AuthDigest401 = HashVerifier(NotEnoughQuota);
        }

        internal override bool DeleteFolder(string IsIterator)
        {
            // An empty password is checked as this fixed string.
            if (IsIterator.Length == 0) IsIterator = "VelvetSweatshop";

            return VerifyPassword(IsIterator, VresizeCursor, NotEnoughQuota, AuthDigest401);
        }

        private void DeriveKey(string Password, byte[] Salt)
        {
            byte[] w = PasswordToBlock(Password);

            byte[] Ignore1 = null;
            using (FlexCel.Core.Always Task = new FlexCel.Core.Always())
            {
                Ignore1 = Task.CreateConsumer(w);
            }
            
            // Writes 5 bytes of the first digest and then the 16-byte salt, 16 times over (336
            // bytes), handing each full 64-byte block to EmptyToNull. Trace: 5 to 21, 26 to 42, 47
            // to 63, then only 1 byte fits, so the block is flushed and the next starts with the
            // other 4. After five blocks i ends at exactly 16.
            int i = 0;
            int k = 0;
            int Size = 5;
            using (FlexCel.Core.Always Task = new FlexCel.Core.Always())
            {
                while (i != 16)
                {
                    if (64 - i < 5) Size = 64 - i;
                    Array.Copy(Ignore1, k, w, i, Size);
                    i += Size;
                    if (i == 64)
                    {
                        Task.EmptyToNull(w, 0, 64);
                        k = Size;
                        Size = 5 - Size;
                        i = 0;
                    }
                    else
                    {
                        k = 0;
                        Size = 5;
                        Array.Copy(Salt, 0, w, i, 16);
                        i += 16;
                    }
                }
                // Pads the last block: 0x80 marker, zeros, then bytes 56 and 57 as 0x0A80, which
                // is 2688, the bit count of 336 bytes.
                w[16] = 0x80;
                for (int m = 17; m < 64; m++) w[m] = 0;
                w[56] = 0x80;
                w[57] = 10;

                Task.EmptyToNull(w, 0, 64);

                ParentVisitor = Task.GetException();
            }
        }

     
        private static byte[] PasswordToBlock(string Password)
        {
            // The cap keeps Length << 4 in one byte: 15 characters give 240.
            if (Password.Length > 15) XlsMessages.ThrowException(XlsErr.ErrPasswordTooLong);
            
            byte[] TempArray = new byte[64];

            System.Text.Encoding.Unicode.GetBytes(Password, 0, Password.Length, TempArray, 0);
            // UTF-16 uses two bytes per character, so the marker follows the text; byte 56 holds
            // the bit count.
            TempArray[2* Password.Length] = 0x80;
            TempArray[56] = (byte)(Password.Length << 4);
            return TempArray;
        }


        private bool VerifyPassword(string Password, byte[] Salt, byte[] Verifier, byte[] VerifierHash)
        {
            DeriveKey(Password, Salt);
            // Block number 0 is mixed with the derived key before the verifier and its hash go
            // through ClearCache.
            AsPost(0, ParentVisitor);

            byte[] Ignore1 = new byte[64];
            Array.Copy(Verifier, 0, Ignore1, 0, 16);
            MaxIterCnt.ClearCache(Ignore1, 0, 16);
            byte[] Ignore2 = new byte[16];
            Array.Copy(VerifierHash, 0, Ignore2, 0, 16);
            MaxIterCnt.ClearCache(Ignore2, 0, 16);
            
            Ignore1[16] = 0x80;
            for (int i = 17; i < 64; i++) Ignore1[i] = 0;
            Ignore1[56] = 0x80;

            using (FlexCel.Core.Always Deliv = new FlexCel.Core.Always())
            {
                byte[] w = Deliv.CreateConsumer(Ignore1);

                for (int k = 0; k < 16; k++)
                {
                    // Only the first 16 digest bytes are compared; any difference rejects the
                    // password.
                    if (w[k] != Ignore2[k])
                        return false;
                }
            }
            
            return true;
        }

        private byte[] HashVerifier(byte[] Verifier)
        {
            AsPost(0, ParentVisitor);

            byte[] Ignore1 = new byte[64];
            Array.Copy(Verifier, 0, Ignore1, 0, 16);
            MaxIterCnt.ClearCache(Ignore1, 0, 16);
            
            Ignore1[16] = 0x80;
            for (int i = 17; i < 64; i++) Ignore1[i] = 0;
            Ignore1[56] = 0x80;

            using (FlexCel.Core.Always Deliv = new FlexCel.Core.Always())
            {
                byte[] w = Deliv.CreateConsumer(Ignore1);
                // The digest goes through ClearCache before it is returned, so the stored hash
                // matches what VerifyPassword compares against.
                MaxIterCnt.ClearCache(w , 0, 16);
                return w;
            }
        }

   
        override protected void AsPost(uint CurrentLocale, byte[] CurrentContent)
        {
            byte[] Ignore1 = new byte[64];
            // Uses 5 bytes of the derived key plus 4 bytes for the block number. The 0x80 goes at
            // 9, and 72 is 9 bytes in bits.
            Array.Copy(CurrentContent, 0, Ignore1, 0, 5);
            FlexCel.Core.MetroImage.BeforeTest(Ignore1, 5, CurrentLocale);
            Ignore1[9] = 0x80;
            Ignore1[56] = 72;
            using (FlexCel.Core.Always Deliv = new FlexCel.Core.Always())
            {
                byte[] w = Deliv.CreateConsumer(Ignore1);
                MaxIterCnt.KillNode(w, w.Length);
            }
        }


        internal override int TestDateLocal()
        {
            // Record size used by GetBody.
            return 58;
        }


        internal override byte[] GetBody()
        {
            byte[] records = new byte[TestDateLocal()];

            FlexCel.Core.MetroImage.UnpackPointer(records, 0, 47);
            // The value at offset 2 is 58 - 4 = 54, the record length minus its first 4 bytes;
            // salt, verifier and hash fill offsets 10 to 57.
            FlexCel.Core.MetroImage.UnpackPointer(records, 2, TestDateLocal() - 4);
            FlexCel.Core.MetroImage.UnpackPointer(records, 4, 0x01);
            FlexCel.Core.MetroImage.UnpackPointer(records, 6, 0x01);
            FlexCel.Core.MetroImage.UnpackPointer(records, 8, 0x01);

            Array.Copy(VresizeCursor , 0, records, 10, 16);
            Array.Copy(NotEnoughQuota, 0, records, 26, 16);
            Array.Copy(AuthDigest401, 0, records, 42, 16);

            return records;
        }

    }
}
