/*
 * Resolves a relative part path against the path of the part that refers to it; Placemark itself
 * only holds a FileParameter.
 */
using System;
using FlexCel.Core;
using SharedCode;

namespace FlexCel.XlsAdapter
{
    #region Placemark
    internal class Placemark
    {
        [Borrower]
		internal FileParameter FindId;

        internal Placemark(FileParameter FieldType)
        {
            FindId = FieldType;
        }

        /// <summary>
        /// A target starting with "/" is already absolute. Otherwise the base's folder, a "/" and
        /// the target are joined, and each "/../" is removed together with the segment before it.
        /// For example, base "/xl/workbook.xml" and target "../media/a.png" give
        /// "/xl/../media/a.png", which becomes "/media/a.png".
        /// </summary>
        internal static string Invoke(string SourceColumn, string SiteBase)
        {
            if (SiteBase.StartsWith("/", StringComparison.Ordinal)) return SiteBase;
            if (string.IsNullOrEmpty(SourceColumn)) SourceColumn = "/";
            int LastSlash = SourceColumn.LastIndexOf('/');

            string Res = SourceColumn.Substring(0, LastSlash);
            if (!SiteBase.StartsWith("/", StringComparison.Ordinal)) Res = Res + "/";
            Res = Res + SiteBase;
            while (true)
            {
                int i = Res.IndexOf("/../", StringComparison.Ordinal);
                int j = i;
                if (i < 0) break;
                i--;
                while (i >= 0 && Res[i] != '/') i--;
                Res = Res.Substring(0, i + 1) + Res.Substring(j+4);
            }
            return Res;
        }
    }
    #endregion
}
