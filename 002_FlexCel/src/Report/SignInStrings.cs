using System.Linq.Expressions;

namespace FlexCel.Report
{
    internal struct SignInStrings
    {
        /// <summary>
        /// Holds one expression; null in a default instance.
        /// </summary>
        internal Expression CacheName;

        internal SignInStrings(Expression cacheName)
        {
            CacheName = cacheName;
        }
    }
}
