using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Security.Cryptography;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Options to apply when creating a timestamped signature.
    /// </summary>
    public class TPdfTimestampSettings
    {
        /// <summary>
        /// Creates a new instance of the TPdfTimestampSettings class.
        /// </summary>
        /// <param name="aHandler">A method to use to connect to the Timestamp server.</param>
        public TPdfTimestampSettings(TPdfTimestampHandler aHandler)
            :this(aHandler, null)
        {
        }

        /// <summary>
        /// Creates a new instance of the TPdfTimestampSettings class.
        /// </summary>
        /// <param name="aHandler">A method to use to connect to the Timestamp server.</param>
        /// <param name="aCacheKey">A string to identify the server that will be timestamping the signature.</param>
        public TPdfTimestampSettings(TPdfTimestampHandler aHandler, string aCacheKey)
        {
            Handler = aHandler;
            CacheKey = aCacheKey;
        }
        /// <summary>
        /// Shared across all settings instances and threads, keyed by CacheKey, so every signer for
        /// the same server reuses one learned timestamp size.
        /// </summary>
        static readonly ConcurrentDictionary<string, int> SignatureSizeCache = new ConcurrentDictionary<string, int>();

        /// <summary>
        /// Gets the method to use to connect to the server.
        /// </summary>
        public TPdfTimestampHandler Handler { get; private set; }

        /// <summary>
        /// Gets the cache key for the signature size cache.
        /// </summary>
        public string CacheKey { get; private set; }
        /// <summary>
        /// Returns 0 when nothing is cached yet, which tells the signer it must measure the size
        /// with a real timestamp request.
        /// </summary>
        internal int TimestampSize
        {
            get
            {
                   int i;
                   if (SignatureSizeCache.TryGetValue(EffectiveCacheKey, out i)) return i;
                   return 0;
            }
        }

        internal void UpdateCache(int size)
        {
            // Zero or negative sizes are ignored so a failed or untimestamped measurement never
            // makes the cache look filled.
            if (size <= 0) return;
            // Keeps the largest size seen, so the estimate only grows; for example with 4000
            // cached, a new 3900 leaves 4000.
            SignatureSizeCache.AddOrUpdate(EffectiveCacheKey, size, (k, v) => Math.Max(v, size));
        }

        /// <summary>
        /// Removes all the signature sizes from the cache (if any).
        /// </summary>
        public static void ClearSizeCache()
        {
            SignatureSizeCache.Clear();
        }
        /// <summary>
        /// A null key maps to the empty string, so all settings without a key share one cache
        /// entry.
        /// </summary>
        private string EffectiveCacheKey
        {
            get
            {
                if (CacheKey == null) return string.Empty;
                return CacheKey;
            }
        }
       HashAlgorithmName FHashAlgorithm = HashAlgorithmName.SHA256;

        /// <summary>
        /// Indicates the HashAlgorithm to use when calculating hashes for the signature.
        /// </summary>
        public HashAlgorithmName HashAlgorithm
        {
            get { return FHashAlgorithm; }
            set { FHashAlgorithm = value; }
        }

        /// <summary>
        /// Extra bytes added to the estimate because timestamp tokens from the same server can vary
        /// in length between requests.
        /// </summary>
        int FSizeMargin = 512;

        /// <summary>
        /// Indicates how much longer is the estimated signature compared with the real signature.
        /// </summary>
        public int SizeMargin
        {
            get { return FSizeMargin; }
            set { FSizeMargin = value; }
        }

        /// <summary>
        /// Gets the last estimated time stamped signature size.
        /// </summary>
        public int TokenSizeHint { get { return TimestampSize; } set { UpdateCache(value); } }
    }
}
