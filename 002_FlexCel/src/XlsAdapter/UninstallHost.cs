/*
 * Opens a password-protected Office package stored in an OLE2 compound file and returns a readable
 * stream of its decrypted contents. Unregister only checks that the container is not LocalRaw and
 * that SoftWait finds both the EncryptionInfo and EncryptedPackage entries. Substitute7 reads the
 * version header of EncryptionInfo and sends control to the standard binary path or the agile XML
 * path. Each path builds cipher settings and key data, verifies the password through
 * CheckPassword, and passes the result to CreateDecryptedStream. That method wraps
 * EncryptedPackage in an EncryptedPackageStream, which decrypts it in 4096-byte blocks on demand.
 */
using System;
using FlexCel.Core;
using System.Security.Cryptography;
using System.IO;
using System.Xml;
using System.Globalization;

namespace FlexCel.XlsAdapter
{
    internal static class UninstallHost
    {
        /// <summary>
        /// Returns true only when the container is not LocalRaw and both named entries pass
        /// SoftWait. Any failed check returns false rather than throwing, so callers can probe a
        /// stream before trying to decrypt it.
        /// </summary>
        internal static bool Unregister(Stream ths)
        {
            using (var context = new TOle2File(ths, true))
            {
                if (context.LocalRaw) return false;
                if (!context.SoftWait("EncryptionInfo", true)) return false;
                if (!context.SoftWait("EncryptedPackage", true)) return false;
            }
            return true;
        }

        internal static Stream Substitute7(Stream streamIn, TEncryptionData exceptionController)
        {
            using (var context = new TOle2File(streamIn, false))
            {
                context.ToVendor("EncryptionInfo");

                var info = new byte[8];
                context.HtmlTemplateId(info, info.Length);
                
                // The first eight bytes of EncryptionInfo hold a 16-bit major and a 16-bit minor
                // version, followed by a 32-bit value at offset 4 that is tested below.
                var major = FlexCel.Core.ByteArrayConverter.GetUInt16(info, 0);
                var minor = FlexCel.Core.ByteArrayConverter.GetUInt16(info, 2);
                
                // Major 3 or 4 with minor 2 selects the standard path. Major 4, minor 4 with 0x40
                // at offset 4 selects the agile path. Every other combination throws, so the
                // trailing return null only satisfies the compiler.
                if (((major == 3 || major == 4) && minor == 2))
                {
                    if (FlexCel.Core.ByteArrayConverter.GetUInt32(info, 4) == 0x10) XlsMessages.ThrowException(XlsErr.ErrNotSupportedEncryption); //See section on 2.3.4.5 in MS-OFFCRYPTO
                    return ReadStandardEncryption(context, exceptionController); //Standard encryption
                }
                else if (major == 4 && minor == 4 && FlexCel.Core.ByteArrayConverter.GetUInt32(info, 4) == 0x40)
                {
                    return ReadAgileEncryption(context, exceptionController); //Agile encryption
                }
                else XlsMessages.ThrowException(XlsErr.ErrNotSupportedEncryption);
                return null;
            }
        }

        private static Stream ReadAgileEncryption(TOle2File context, TEncryptionData exceptionController)
        {
            // The rest of the EncryptionInfo entry, bounded by c4b313c2aeed64a45b0c2aa58dc673752
            // minus yb6f990049d2e49088d77bc784cedeed5, is read as one XML document. checked makes
            // an oversized difference throw instead of wrapping.
            var encryptionInfoBytes = new byte[checked(context.c4b313c2aeed64a45b0c2aa58dc673752 - context.yb6f990049d2e49088d77bc784cedeed5)];
            context.HtmlTemplateId(encryptionInfoBytes, encryptionInfoBytes.Length);
            
            var header = new TCipherSettings();
            var encInfoData = new RedBranch();            
            var verifier = new NetworkTarget();
            var keyHeader = new TCipherSettings();
            var keyData = new RedBranch();

            using (var ms = new MemoryStream(encryptionInfoBytes))
            using (var r = XmlReader.Create(ms, FlexCel.Core.MapReduce.SetOwnerThread(false)))
            {
                // Each ReadStartElement leaves the reader on the next node. RuleFor and the
                // GetAttribute calls therefore read the attributes of whatever element the reader
                // sits on at that point: first the data settings, then the key encryptor settings.
                r.ReadStartElement("encryption");
                RuleFor(r, header, encInfoData);
                r.ReadStartElement("keyData");
                r.ReadStartElement("dataIntegrity");
                r.ReadStartElement("keyEncryptors");
                r.ReadStartElement("keyEncryptor");
                keyData.yfc56e1772179489bbc1456f279d88724 = Convert.ToInt32(r.GetAttribute("spinCount"), CultureInfo.InvariantCulture);
                // The spin count is rejected outside 0 to 10,000,000. This keeps a crafted file
                // from demanding an unbounded amount of key derivation work.
                if (keyData.yfc56e1772179489bbc1456f279d88724 < 0 || keyData.yfc56e1772179489bbc1456f279d88724 > 10000000) XlsMessages.ThrowException(XlsErr.ErrNotSupportedEncryption);
                RuleFor(r, keyHeader, keyData);
                verifier.qb1602dbeb1d0485db32bae64219cc926 = Convert.FromBase64String(r.GetAttribute("encryptedVerifierHashInput"));
                verifier.q0b70077ec68549b39db5096905ee3cfd = Convert.FromBase64String(r.GetAttribute("encryptedVerifierHashValue"));
                verifier.tf6b179723238417f87ce1b6918377a2a = Convert.FromBase64String(r.GetAttribute("encryptedKeyValue"));
            }

            // The password is checked against the key encryptor settings. After that, the
            // VimBufferData and xe66177a5f04644e3a8dac91851828b75 values held by keyData are
            // copied into encInfoData, and AsDeleteRight(0) is called before the package stream is
            // built from it.
            CheckPassword(exceptionController, verifier, keyHeader, keyData, encInfoData.Scheduled);
            encInfoData.VimBufferData = keyData.VimBufferData;
            encInfoData.xe66177a5f04644e3a8dac91851828b75 = keyData.xe66177a5f04644e3a8dac91851828b75;
            encInfoData.AsDeleteRight(0);
            return CreateDecryptedStream(context, header, encInfoData);
        }

        /// <summary>
        /// Validates one set of cipher attributes and fills header and encInfoData. Each
        /// unsupported value throws ErrNotSupportedEncryption: a block size other than 16, key bits
        /// other than 128, 192 or 256, a cipher other than "AES", chaining other than CBC or CFB, a
        /// hash size not matching ShouldBeSameAs(), or a salt whose decoded length differs from
        /// saltSize.
        /// </summary>
        private static void RuleFor(XmlReader r, TCipherSettings header, StringCAPS encInfoData)
        {
            var saltSize = Convert.ToInt32(r.GetAttribute("saltSize"), CultureInfo.InvariantCulture);
            var blockSize = Convert.ToInt32(r.GetAttribute("blockSize"), CultureInfo.InvariantCulture);
            encInfoData.xd3abfbcc24b3464a9aa7e5d4c16c01e5 = blockSize;
            if (blockSize != 16) XlsMessages.ThrowException(XlsErr.ErrNotSupportedEncryption);

            var keyBits = Convert.ToInt32(r.GetAttribute("keyBits"), CultureInfo.InvariantCulture);
            // Stores the key length in bytes, for example keyBits 256 gives 32.
            encInfoData.Scheduled = keyBits / 8;
            switch (keyBits)
            {
            case 128:
                header.c25f08cdaed9b4c739e8aeb2cc75dd1f4 = TEncryptionAlgorithm.AES_128;
                break;
            case 192:
                header.c25f08cdaed9b4c739e8aeb2cc75dd1f4 = TEncryptionAlgorithm.AES_192;
                break;
            case 256:
                header.c25f08cdaed9b4c739e8aeb2cc75dd1f4 = TEncryptionAlgorithm.AES_256;
                break;
            default:
                XlsMessages.ThrowException(XlsErr.ErrNotSupportedEncryption);
                break;
            }
            
            // The comparison is ordinal and case-sensitive, so "aes" is rejected.
            if (!string.Equals(r.GetAttribute("cipherAlgorithm"), "AES", StringComparison.Ordinal))
            {
                XlsMessages.ThrowException(XlsErr.ErrNotSupportedEncryption);
            }

            var mode = r.GetAttribute("cipherChaining");
            switch (mode)
            {
            case "ChainingModeCBC":
                header.y26d047507c694e619390612f8f00a836 = CipherMode.CBC;
                break;
            case "ChainingModeCFB":
                header.y26d047507c694e619390612f8f00a836 = CipherMode.CFB;
                break;
            default:
                XlsMessages.ThrowException(XlsErr.ErrNotSupportedEncryption);
                break;
            }
            
            var hashAlgorithm = r.GetAttribute("hashAlgorithm");
            encInfoData.f20c50671049d4a4abbf340fe4134b50f = StringCAPS.TestHue(hashAlgorithm);

            var hashSize = Convert.ToInt32(r.GetAttribute("hashSize"), CultureInfo.InvariantCulture);
            if (hashSize != encInfoData.ShouldBeSameAs()) XlsMessages.ThrowException(XlsErr.ErrNotSupportedEncryption);

            encInfoData.DEFAULT = Convert.FromBase64String(r.GetAttribute("saltValue"));
            if ( encInfoData.DEFAULT == null || saltSize != encInfoData.DEFAULT.Length) XlsMessages.ThrowException(XlsErr.ErrNotSupportedEncryption);
        }

        /// <summary>
        /// Standard layout: a 32-bit header size, then the header, then the verifier block that
        /// fills the rest of the entry. The header size is checked against the bytes left before
        /// any allocation, so a huge declared size throws instead of allocating.
        /// </summary>
        private static Stream ReadStandardEncryption(TOle2File context, TEncryptionData exceptionController)
        {
            var headerSizeBytes = new byte[4];
            context.HtmlTemplateId(headerSizeBytes, headerSizeBytes.Length);

            long headerSize = FlexCel.Core.ByteArrayConverter.GetUInt32(headerSizeBytes, 0);
            if (headerSize < 0 || headerSize > checked(context.c4b313c2aeed64a45b0c2aa58dc673752 - context.yb6f990049d2e49088d77bc784cedeed5)) XlsMessages.ThrowException(XlsErr.ErrNotSupportedEncryption);

            var headerBytes = new byte[headerSize];
            context.HtmlTemplateId(headerBytes, headerBytes.Length);

            // In the header, the algorithm id sits at offset 8 and the key size in bits at offset
            // 16. GetAlgorithm maps the id, and the key size divided by 8 becomes the key length,
            // for example 128 gives 16.
            long algId = FlexCel.Core.ByteArrayConverter.GetUInt32(headerBytes, 8);
            long keyBits = FlexCel.Core.ByteArrayConverter.GetUInt32(headerBytes, 16);
            var header = TCipherSettings.ForAlgorithm(GetAlgorithm(algId));

            var verifierBytes = new byte[checked(context.c4b313c2aeed64a45b0c2aa58dc673752 - context.yb6f990049d2e49088d77bc784cedeed5)];
            context.HtmlTemplateId(verifierBytes, verifierBytes.Length);

            var verifier = ReadVerifier(verifierBytes);
            StringCAPS encInfoData = new StandardKeyData(ReadSalt(verifierBytes), checked((int)keyBits) / 8);
            // The standard path passes -1 as blockKey, while the agile path passes the key length
            // in bytes.
            CheckPassword(exceptionController, verifier, header, encInfoData, -1);
            return CreateDecryptedStream(context, header, encInfoData);
        }

        private static byte[] ReadSalt(byte[] verifierBytes)
        {
            // The salt size is read at offset 0 and capped at 65536 bytes. The salt itself is
            // copied from offset 4, so a size larger than the remaining verifier bytes makes
            // Array.Copy throw.
            var saltSize = checked((int)FlexCel.Core.ByteArrayConverter.GetUInt32(verifierBytes, 0));
            if (saltSize < 0 || saltSize > 65536) XlsMessages.ThrowException(XlsErr.ErrNotSupportedEncryption);

            var salt = new byte[saltSize];
            Array.Copy(verifierBytes, 4, salt, 0, salt.Length);
            return salt;
        }

        /// <summary>
        /// Only the three ids shown map to AES 128, 192 and 256. Any other id throws
        /// ErrFileIsNotSupported, and the final return is never reached.
        /// </summary>
        private static TEncryptionAlgorithm GetAlgorithm(long algId)
        {
            switch (algId)
            {
            case 0x660E:
                return TEncryptionAlgorithm.AES_128;
            case 0x660F:
                return TEncryptionAlgorithm.AES_192;
            case 0x6610:
                return TEncryptionAlgorithm.AES_256;
            }

            XlsMessages.ThrowException(XlsErr.ErrFileIsNotSupported);
            return TEncryptionAlgorithm.AES_256;
        }

        /// <summary>
        /// Copies 16 bytes from offset 20, the 32-bit value at offset 36 divided by 8, and 32 bytes
        /// from offset 40. A verifier block shorter than 72 bytes makes Array.Copy throw.
        /// </summary>
        private static PolicyServer ReadVerifier(byte[] verifierBytes)
        {
            var verifier = new PolicyServer();
            verifier.md3e1f23ff1cb4d9cb0ba42d608225e71 = new byte[16];
            Array.Copy(verifierBytes, 20, verifier.md3e1f23ff1cb4d9cb0ba42d608225e71, 0, verifier.md3e1f23ff1cb4d9cb0ba42d608225e71.Length);
            verifier.r7a77094146e44fd89b70dec12d31c02b = checked((int)FlexCel.Core.ByteArrayConverter.GetUInt32(verifierBytes, 36)) / 8;
            verifier.vf4c3434907ee47f98024666e179553dd = new byte[32];
            Array.Copy(verifierBytes, 40, verifier.vf4c3434907ee47f98024666e179553dd, 0, verifier.vf4c3434907ee47f98024666e179553dd.Length);
            return verifier;
        }

        /// <summary>
        /// The fixed password "VelvetSweatshop" is tried first, so a file protected with it opens
        /// without consulting the caller. Otherwise the stored Password is used. If GenUnboxArg is
        /// true, ToFullUrl is given event args built from w2216d51b9eb64fde951d02426a295755, and
        /// the password it returns replaces the stored one before the second and last attempt. A
        /// mismatch throws ErrInvalidPassword.
        /// </summary>
        private static void CheckPassword(TEncryptionData exceptionController, NullAstType verifier, TCipherSettings header, StringCAPS encInfoData, int blockKey)
        {
            if (verifier.GetMappers("VelvetSweatshop", header, encInfoData, blockKey)) return;

            string password = exceptionController.Password;
            if (exceptionController.GenUnboxArg())
            {
                var args = new OnPasswordEventArgs(exceptionController.w2216d51b9eb64fde951d02426a295755);
                exceptionController.ToFullUrl(args);
                exceptionController.Password = args.Password;
                password = args.Password;
            }

            if (!verifier.GetMappers(password, header, encInfoData, blockKey)) XlsMessages.ThrowException(XlsErr.ErrInvalidPassword);
        }

        private static Stream CreateDecryptedStream(TOle2File context, TCipherSettings header, StringCAPS encInfoData)
        {
            // The first eight bytes of EncryptedPackage precede the ciphertext. Only the low 32
            // bits at offset 0 are used as the decrypted length.
            context.ToVendor("EncryptedPackage");

            var fileLengthBytes = new byte[8];
            context.HtmlTemplateId(fileLengthBytes, fileLengthBytes.Length);

            Aes aes = null;
            ICryptoTransform cryptoTransform = null;
            try
            {
                aes = OrderByClause.HasAssignment(header);

                // When d74c7bb7fd0c5421c8522f9ebc872e1c1 is false, one decryptor is created here
                // and reused for every block. Otherwise it stays null, and EncryptedPackageStream
                // builds a fresh decryptor per block.
                if (!encInfoData.d74c7bb7fd0c5421c8522f9ebc872e1c1)
                {
                    cryptoTransform =  aes.CreateDecryptor(encInfoData.VimBufferData, encInfoData.k533d74edfd7f4b4ab01d9780a17ea1bc);
                }
                // On success the returned stream owns aes and cryptoTransform and disposes them.
                // On any failure they are disposed here and the exception is rethrown.
                return new EncryptedPackageStream(context, FlexCel.Core.ByteArrayConverter.GetUInt32(fileLengthBytes, 0), aes, cryptoTransform, encInfoData);
            }
            catch
            {
                aes?.Dispose();
                cryptoTransform?.Dispose();               
                throw;
            }
        }


    }

    /// <summary>
    /// Read-only, seekable view of the decrypted package. It keeps one decrypted 4096-byte block in
    /// buffer, tagged by currentBufferKey, and fetches and decrypts another block only when a read
    /// crosses into it.
    /// </summary>
    internal sealed class EncryptedPackageStream : Stream
    {
        private const int bufferLength = 4096;
        /// <summary>
        /// Encrypted data starts after the 8-byte length prefix, so block k starts at 8 + k * 4096
        /// in the entry.
        /// </summary>
        private const int bufferOffset = 8;

        private readonly long length;
        private long position;
        private readonly byte[] buffer = new byte[bufferLength];
        private readonly TOle2File context;
        private ICryptoTransform cryptoTransform;
        private Aes aes;
        private readonly StringCAPS encInfoData;

        /// <summary>
        /// -1 means no block has been decrypted yet, so the first FillBuffer call always loads.
        /// </summary>
        private long currentBufferKey = -1;

        public EncryptedPackageStream(TOle2File context, long length, Aes aes, ICryptoTransform actualCryptoTransform, StringCAPS encInfoData)
        {
            this.context = context;
            this.length = length;
            this.aes = aes;
            this.cryptoTransform = actualCryptoTransform;
            this.encInfoData = encInfoData;
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanSeek
        {
            get { return true; }
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override void Flush()
        {
            //Do Nothing
        }

    

        public override long Length
        {
            get { return length; }
        }

        public override long Position
        {
            get
            {
                return position;
            }
            set
            {
                // Positions from 0 to Length inclusive are accepted, and anything outside throws
                // IOException.
                if (value < 0) throw new IOException(XlsMessages.GetString(XlsErr.ErrExcelInvalid));
                if (value > Length) throw new IOException(XlsMessages.GetString(XlsErr.ErrEofReached, position - Length));
                position = value;
            }
        }

        /// <summary>
        /// Does nothing if the requested block is already loaded. For example, key 2 seeks the
        /// context to 8 + 2 * 4096 = 8200 and reads at most 4096 bytes, fewer for the final partial
        /// block.
        /// </summary>
        private void FillBuffer(long localcurrentBufferKey)
        {
            if (localcurrentBufferKey == currentBufferKey) return;

            context.yb6f990049d2e49088d77bc784cedeed5 = bufferOffset + localcurrentBufferKey * bufferLength;
            var encBuffer = new byte[Math.Min(bufferLength, checked(context.c4b313c2aeed64a45b0c2aa58dc673752 - context.yb6f990049d2e49088d77bc784cedeed5))];            
            context.HtmlTemplateId(encBuffer, encBuffer.Length);
            using (var ms = new MemoryStream(encBuffer))
            {
                var trans = cryptoTransform;
                //To be able to seek backwards we need to create a new cryptotransform.

                try
                {
                    if (trans == null) //If we don't have a crypto transform generage it.
                    {
                        // Without a shared decryptor, AsDeleteRight is called with the block index
                        // before CreateDecryptor. The new decryptor is built from VimBufferData
                        // and k533d74edfd7f4b4ab01d9780a17ea1bc as they stand after that call.
                        encInfoData.AsDeleteRight(localcurrentBufferKey);
                        //Create a decryptor to perform the stream transform.
                        trans = aes.CreateDecryptor(encInfoData.VimBufferData, encInfoData.k533d74edfd7f4b4ab01d9780a17ea1bc);
                    }

                    using (var cs = new CryptoStream(ms, trans, CryptoStreamMode.Read))
                    {
                        Sh.Read(cs, buffer, 0, encBuffer.Length);
                    }
                }
                finally
                {
                    // Only a decryptor made for this block is disposed. The shared one lives until
                    // the stream itself is disposed.
                    if (trans != cryptoTransform) trans.Dispose();
                }
            }
            // The key is recorded only after decryption succeeds, so a failed block is retried on
            // the next read.
            currentBufferKey = localcurrentBufferKey;
        }

        private static long GetBufferKey(long localPosition)
        {
            return localPosition / bufferLength; //bufferLength is a power of 2.
        }

        /// <summary>
        /// The count is clipped to what remains, for example length 5000, position 4990 and count
        /// 100 gives 10. The position advances before copying. The loop copies from successive
        /// blocks, for example position 10000 starts in block 2 at offset 1808. A null buffer
        /// returns 0 without moving the position.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (buffer == null) return 0;

            var localPosition = position;
            if (position + count > length)
            {
                count = (int)(length - position);
            }
            position += count;

            long localcurrentBufferKey = GetBufferKey(localPosition);

            long cnt = offset;
            int streamReaded = 0;
            // Read in a loop
            while (streamReaded < count)
            {
                FillBuffer(localcurrentBufferKey);

                int toCopy = count - streamReaded;

                int bufStart = (int)localPosition % bufferLength;
                if (bufStart + toCopy > this.buffer.Length)
                    toCopy = this.buffer.Length - bufStart;

                Array.Copy(this.buffer, bufStart, buffer, (int)cnt, toCopy);

                streamReaded += toCopy;
                cnt += toCopy;
                localPosition += toCopy;
                localcurrentBufferKey = localcurrentBufferKey + 1;
            }
            return count;
        }

        /// <summary>
        /// An origin outside the three cases leaves the position unchanged. Targets outside 0 to
        /// Length throw through the Position setter.
        /// </summary>
        public override long Seek(long offset, SeekOrigin origin)
        {
            switch (origin)
            {
                case SeekOrigin.Begin:
                    Position = offset;
                    break;
                case SeekOrigin.Current:
                    Position = Position + offset;
                    break;
                case SeekOrigin.End:
                    Position = Length + offset;
                    break;
            }
            return Position;
        }

        public override void SetLength(long value)
        {
            throw new NotImplementedException("It isn't possible to write in a reader.");
        }

        public override void Write(byte[] bufferToWrite, int offset, int count)
        {
            throw new NotImplementedException("It isn't possible to write in a reader.");
        }

        /// <summary>
        /// Releases the decryptor and AES instance handed over by CreateDecryptedStream and nulls
        /// them, so a second Dispose call does nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                if (cryptoTransform != null)
                {
                    cryptoTransform.Dispose();
                    cryptoTransform = null;
                }
                if (aes != null)
                {
                    aes.Dispose();
                    aes = null;
                }
            }
        }
    }


}
