using System;

namespace FlexCel.Core
{
    internal static class DoNext
    {
        /// <summary>
        /// Returns a new hash object for the given algorithm id.
        /// </summary>
        /// <param name="cID">the algorithm id.</param>
        /// <returns>a hash object for this algorithm.</returns>
        internal static CSharp718 NewOid(string cID)
        {
            // The match is exact and case-sensitive; any other id, including null, throws
            // NotSupportedException.
            if (cID == "MD5") return new CSharp718();

            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns a new CSharp718 object used to compute the hash.
        /// </summary>
        internal static CSharp718 VariadicArgs3d()
        {
            return new CSharp718();
        }
    }
}
