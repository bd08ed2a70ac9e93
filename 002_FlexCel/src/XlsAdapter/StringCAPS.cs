/*
 * Holds the key-derivation state shared by the password checkers. WithState hashes DEFAULT
 * followed by the password bytes in RealNameOffset and rehashes the result AccessTokens times.
 * HasOverrides then hashes that value with a block constant and lets subclasses turn it into
 * VimBufferData and AuthReq through LogInfo and GetXmlWrite. TYPEOF chooses the hash algorithm for
 * every step, so it must be set before WithState runs.
 */
using FlexCel.Core;

using System;
using System.Security.Cryptography;

namespace FlexCel.XlsAdapter
{
    internal abstract class StringCAPS
    {
        /// <summary>
        /// Number of extra hash rounds in WithState; zero leaves just the single hash of DEFAULT
        /// and password.
        /// </summary>
        public int AccessTokens;
        public int JtMiter;
        public int Scheduled;
        public byte[] DEFAULT;
        public byte[] RealNameOffset;
        public string TYPEOF;
        /// <summary>
        /// Result of WithState and input to every HasOverrides call; it stays null until WithState
        /// has run.
        /// </summary>
        private byte[] AnsiClass;
        /// <summary>
        /// Set by HasOverrides and used by the checkers as a cipher key; NetworkTarget later
        /// overwrites it with a decrypted value.
        /// </summary>
        public byte[] VimBufferData;
        public byte[] AuthReq;
        public readonly bool RemoteEndPoint;
        public abstract void AsDeleteRight(long AccessorAdd);
        protected abstract byte[] LogInfo(HashAlgorithm DeviceType, byte[] SiteBase);
        protected abstract byte[] GetXmlWrite(HashAlgorithm TypeElements, byte[] Projects);
        protected StringCAPS(bool IfToken)
        {
            RemoteEndPoint = IfToken;
        }

        /// <summary>
        /// Joins two arrays with the first in front; when either is null the other is returned as
        /// is, without a copy, and two nulls give null.
        /// </summary>
        protected static byte[] CreateTestData(byte[] ProfileValues, byte[] DisplayText)
        {
            if (ProfileValues == null)
            {
                return DisplayText;
            }

            if (DisplayText == null)
            {
                return ProfileValues;
            }

            byte[] ret = new byte[ProfileValues.Length + DisplayText.Length];
            Array.Copy(ProfileValues, ret, ProfileValues.Length);
            Array.Copy(DisplayText, 0, ret, ProfileValues.Length, DisplayText.Length);

            return ret;
        }
        public HashAlgorithm WithAttribute()
        {
            switch (TYPEOF)
            {
                case "SHA256":
                    return EnumMemberRefs();
                case "SHA512":
                    return CastNegation();
                // Any other name, including "SHA1" and null, falls back to SHA1.
                default:
                    return MediaBubbling7();
            }
        }

        private static HashAlgorithm MediaBubbling7()
        {
            return SHA1.Create();
        }

        private static HashAlgorithm CastNegation()
        {
            return SHA512.Create();
        }

        private static HashAlgorithm EnumMemberRefs()
        {
            return SHA256.Create();
        }

        internal long ShouldBeSameAs()
        {
            using (HashAlgorithm h = WithAttribute())
            {
                // HashSize is in bits, so SHA1 gives 20, SHA256 32 and SHA512 64.
                return h.HashSize / 8;
            }
        }

        public virtual void WithState()
        {
            byte[] temp = CreateTestData(DEFAULT, RealNameOffset);

            using (HashAlgorithm h = WithAttribute())
            {
                temp = h.ComputeHash(temp);
                // Each round hashes the 4-byte round index followed by the previous hash; with
                // AccessTokens 2 the result is H(1 + H(0 + H(DEFAULT + password))).
                for (int i = 0; i < AccessTokens; i++)
                {
                    byte[] number = new byte[4 + temp.Length];
                    FlexCel.Core.ByteArrayOps.SetUInt32(number, 0, i);
                    Array.Copy(temp, 0, number, 4, temp.Length);
                    temp = h.ComputeHash(number);
                }
            }

            AnsiClass = temp;
        }

        public void HasOverrides(byte[] Rotate180, byte[] Callstack)
        {
            using (HashAlgorithm h = WithAttribute())
            {
                // A null Rotate180 makes CreateTestData return AnsiClass alone, so only AnsiClass
                // is hashed.
                byte[] tmp = h.ComputeHash(CreateTestData(AnsiClass, Rotate180));
                VimBufferData = LogInfo(h, tmp);
                // Both come from one HasOverrides call, so a later call replaces the pair
                // together.
                AuthReq = GetXmlWrite(h, Callstack);
            }
        }

        internal byte[] ClearLocation(byte[] MaximumValue)
        {
            using (HashAlgorithm h = WithAttribute())
            {
                return h.ComputeHash(MaximumValue);
            }
        }

        /// <summary>
        /// The hash algorithm name of an encryption descriptor, when it is one that WithAttribute
        /// creates (SHA1, SHA256, SHA512); any other name is an encryption this reader does not
        /// support.
        /// </summary>
        internal static string TestHue(string hashAlgorithm)
        {
            switch (hashAlgorithm)
            {
                case "SHA1":
                case "SHA256":
                case "SHA512":
                    return hashAlgorithm;
            }
            XlsMessages.ThrowException(XlsErr.ErrNotSupportedEncryption);
            return null;
        }

        #region Members used under their hash names
        // Each stands for the member named in its body.
        public int yfc56e1772179489bbc1456f279d88724 { get { return AccessTokens; } set { AccessTokens = value; } }
        public int xd3abfbcc24b3464a9aa7e5d4c16c01e5 { get { return JtMiter; } set { JtMiter = value; } }
        public int xe66177a5f04644e3a8dac91851828b75 { get { return Scheduled; } set { Scheduled = value; } }
        public string f20c50671049d4a4abbf340fe4134b50f { get { return TYPEOF; } set { TYPEOF = value; } }
        public byte[] k533d74edfd7f4b4ab01d9780a17ea1bc { get { return AuthReq; } set { AuthReq = value; } }
        public bool d74c7bb7fd0c5421c8522f9ebc872e1c1 { get { return RemoteEndPoint; } }
        #endregion
    }
}
