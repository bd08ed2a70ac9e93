/*
 * Creates SHA-1, SHA-256 or SHA-512 hashers through the platform factories, each typed as the
 * common HashAlgorithm base.
 */
using System.Security.Cryptography;

internal static class HashAlgorithmFactory
{

    public static HashAlgorithm CreateSha1()
    {
        return SHA1.Create();
    }

    public static HashAlgorithm CreateSha512()
    {
        return SHA512.Create();
    }

    public static HashAlgorithm CreateSha256()
    {
        return SHA256.Create();
    }
}
