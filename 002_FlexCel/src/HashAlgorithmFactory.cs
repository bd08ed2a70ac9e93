using System.Security.Cryptography;

internal static class HashAlgorithmFactory
{

    /// <summary>
    /// Each call returns a new SHA-1 instance; callers own and dispose it.
    /// </summary>
    public static HashAlgorithm Visual()
    {
        return SHA1.Create();
    }

    public static HashAlgorithm PerformEnter()
    {
        return SHA512.Create();
    }

    public static HashAlgorithm SetCreator()
    {
        return SHA256.Create();
    }
}
