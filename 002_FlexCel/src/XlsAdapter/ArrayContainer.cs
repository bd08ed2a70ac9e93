/*
 * Derives keys the simplest way StringCAPS allows: no extra hash rounds, the raw hash as key, no
 * IV, and DEFAULT and Scheduled taken from the constructor.
 */
using FlexCel.Core;
using System.Security.Cryptography;

namespace FlexCel.XlsAdapter
{
    internal class ArrayContainer : StringCAPS
    {
        public ArrayContainer(byte[] HttpSource, int FalseBool) : base(false)
        {
            AccessTokens = 0;
            JtMiter = 0;
            Scheduled = FalseBool;
            DEFAULT = HttpSource;
        }

        protected override byte[] GetXmlWrite(HashAlgorithm MailSourceType, byte[] UsageTypes)
        {
            return null;
        }

        protected override byte[] LogInfo(HashAlgorithm Conferences, byte[] PrivateGetter)
        {
            // VimBufferData becomes the whole hash, e.g. 20 bytes under SHA1.
            return PrivateGetter;
        }

        public override void AsDeleteRight(long LastReading)
        {
        }
    }
}
