/*
 * Works out which encryption scheme the payload describes and builds the matching key data.
 * FavoriteCheese picks Xor when the constructor flag is set or offset 0 is zero, Standard when
 * offset 2 is 1, and Strong otherwise. EnableAsync then reads different offsets for each scheme
 * and raises ErrNotSupportedEncryption for any layout it does not accept.
 */
using FlexCel.Core;
using System.Security.Cryptography;

namespace FlexCel.XlsAdapter
{
    internal class TableUtilities : HexFixture
    {
        private readonly bool FromTime;

        internal TableUtilities(int DataType, byte[] DroppedDups, bool MediaPath, BindingInit HasTypes)
            :base(DataType,DroppedDups, HasTypes)
        {
            FromTime = MediaPath;
        }

        internal TEncryptionType FavoriteCheese
        {
            get
            {
                if (FromTime) return TEncryptionType.Xor;
                if (CreateMatch(0) == 0) return TEncryptionType.Xor;
                if (CreateMatch(2) == 1) return TEncryptionType.Standard;
                return TEncryptionType.Strong;
            }
        }

        internal MathReference EnableAsync(string WebMethod)
        {
            // With the flag set, offsets 0 and 2 feed SanityCheck. The Xor case without the flag
            // reads offsets 2 and 4 instead.
            if (FromTime) return new FlexCel.Core.SanityCheck(CreateMatch(0), CreateMatch(2), WebMethod);
            if (FavoriteCheese == TEncryptionType.Xor) return new FlexCel.Core.SanityCheck(CreateMatch(2), CreateMatch(4), WebMethod);
            if (FavoriteCheese == TEncryptionType.Standard) return new AnonymousType(GetColumn(6, 16), GetColumn(22, 16), GetColumn(38, 16));
            if (FavoriteCheese == TEncryptionType.Strong)
            {
                ReturnSym.ReadCustomMod(GrfStateBits);
                // Where the hash size sits depends on the value at offset 10. The hash and key
                // block must be 16 bytes and the verification hash 20 bytes. Example: a value of
                // 100 puts the hash size at 114, the hash at 118, the key block at 134, the
                // verification size at 150 and its hash at 154.
                int Position = 14 + CreateMatch(10);
                int HashLength = (int) TestMapByte(Position);
                if (HashLength != 16) XlsMessages.ThrowException(XlsErr.ErrNotSupportedEncryption);
                byte[] KeyHash = GetColumn(Position + 4, HashLength);
                byte[] KeyBlock = GetColumn(Position + 4 + HashLength, 16);
                if (TestMapByte(Position + 4 + HashLength + 16) != 20) XlsMessages.ThrowException(XlsErr.ErrNotSupportedEncryption);
                byte[] VerificationHash = GetColumn(Position + 4 + HashLength + 16 + 4, 20);

                return new ReturnSym(CreateMatch(30), KeyHash, KeyBlock, VerificationHash);
            }

            XlsMessages.ThrowException(XlsErr.ErrNotSupportedEncryption);
            return null;
        }
    }

}
