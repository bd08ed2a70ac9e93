/*
 * Base for the password checkers: GetMappers turns the password into key state on the shared
 * StringCAPS and reports success, and subclasses extend it with their own verification. FindOneAs
 * decrypts a stored buffer through a CryptoStream read, and PageEvery encrypts a whole buffer
 * through a CryptoStream write.
 */
#nullable disable
using System.IO;
using System.Security.Cryptography;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal abstract class NullAstType
    {
        internal virtual bool GetMappers(string NotBetween, TCipherSettings FoundRoutes, StringCAPS DroppedDups, int ModelResult)
        {
            ReturnNode(NotBetween, DroppedDups);
            return true;
        }

        public static void ReturnNode(string EventMinute, StringCAPS BodyString)
        {
            // At most 255 characters are taken; null and longer strings are reported through
            // XlsMessages.ThrowException.
            if (EventMinute == null) XlsMessages.ThrowException(XlsErr.ErrInvalidPassword);
            if (EventMinute.Length > 255) XlsMessages.ThrowException(XlsErr.ErrPasswordTooLong);

            // UTF-16 little-endian bytes, so each character becomes two bytes, e.g. 255 characters
            // give 510 bytes; WithState then hashes them after DEFAULT.
            BodyString.RealNameOffset = System.Text.Encoding.Unicode.GetBytes(EventMinute);
            BodyString.WithState();
        }

        protected static byte[] FindOneAs(byte[] PublishedDate, ICryptoTransform NullableDouble, int PackageName)
        {
            byte[] r;
            using (MemoryStream f = new MemoryStream(PublishedDate))
            {
                using (CryptoStream s = new CryptoStream(f, NullableDouble, CryptoStreamMode.Read))
                {
                    r = WithTypeName(s, PackageName);
                }
            }

            return r;
        }

        public static byte[] PageEvery(byte[] RangeStart, ICryptoTransform MemoSaveFail, int ListenPort)
        {
            using (MemoryStream f = new MemoryStream())
            {
                using (CryptoStream s = new CryptoStream(f, MemoSaveFail, CryptoStreamMode.Write))
                {
                    s.Write(RangeStart, 0, RangeStart.Length);
                    // Writes out the last block with its padding before the bytes are taken.
                    s.FlushFinalBlock();
                }

                // ToArray still works after the CryptoStream has closed the memory stream.
                return f.ToArray();
            }
        }

        private static byte[] WithTypeName(CryptoStream FirstRecord, int GREETING)
        {
            using (MemoryStream m = new MemoryStream())
            {
                OrderByClause.ReadArray(FirstRecord, m, GREETING);
                return m.ToArray();
            }
        }
    }
}
