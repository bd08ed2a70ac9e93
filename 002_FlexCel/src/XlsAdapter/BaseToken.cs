/*
 * Turns a path that may be relative into an absolute one, resolved against the folder of a base
 * path, and then removes "/../" steps together with the folder in front of each.
 */
using System;

namespace FlexCel.XlsAdapter
{
    internal class BaseToken
    {
        [FlexCel.Core.Borrower]
        internal TXlsxNamespaces QueryClause;

        internal BaseToken(TXlsxNamespaces queryClause)
        {
            QueryClause = queryClause;
        }

        /// <summary>
        /// A path that starts with '/' is returned unchanged. Otherwise the base is cut just before
        /// its last '/', so a base that is not empty must contain one.
        /// </summary>
        internal static string OnBuildToolBar(string cacheDir, string path)
        {
            if (path.StartsWith("/", StringComparison.Ordinal)) return path;

            if (string.IsNullOrEmpty(cacheDir)) cacheDir = "/";
            int last_enter = cacheDir.LastIndexOf('/');
            string url = cacheDir.Substring(0, last_enter);
            if (!path.StartsWith("/", StringComparison.Ordinal))
            {
                url += "/";
            }
            url += path;

            // Each pass removes the first "/../" and the folder before it. For example, base
            // "/xl/workbook.xml" and path "../media/a.png" give "/xl/../media/a.png", which
            // becomes "/media/a.png".
            while (true)
            {
                int parent_dir = url.IndexOf("/../", StringComparison.Ordinal);
                int l2 = parent_dir;
                if (parent_dir < 0) break;
                parent_dir--;
                for (; parent_dir >= 0 && url[parent_dir] != '/'; parent_dir--) { }
                url = url.Substring(0, parent_dir + 1) + url.Substring(l2 + 4);
            }

            return url;
        }
    }
}
