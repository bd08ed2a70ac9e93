/*
 * Creates SyncStatus instances. AtomDollar2 accepts only the exact, case-sensitive name "MD5" and
 * throws NotSupportedException for anything else, while ReadHeader always returns a new instance.
 */
using System;

namespace FlexCel.Core
{
	static class DotClass
    {		
		internal static SyncStatus AtomDollar2(string HashAlgorithmName)
		{
            if (HashAlgorithmName == "MD5")
                return new SyncStatus();

            throw new NotSupportedException();
		}

		internal static SyncStatus ReadHeader()
		{
            return new SyncStatus();
		}
    }
}
