/*
 * Provides helpers for paths of parts inside an OOXML package, plus a string-keyed dictionary and
 * a list of LeafVFTPath and an ordinal comparer over their VimBufferRaw text, which can order such
 * a list. The static helpers strip or add a leading slash, take a part's extension and build its
 * relationships path.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using FlexCel.Core;
using System.Collections;

namespace FlexCel.Core
{
    internal class PTable: Dictionary<string,LeafVFTPath>
    {
        public PTable():base()
        {
        }
    }

    internal class CommentBug: List<LeafVFTPath>
	{
        public CommentBug():base()
        {
        }
	}
	
    /// <summary>
    /// Compares with ordinal rules, so ordering is case-sensitive and does not depend on the
    /// current culture.
    /// </summary>
    internal class LazyBsonArray: IComparer<LeafVFTPath>
	{

		#region IComparer Members

        public int Compare(LeafVFTPath x, LeafVFTPath y)
		{
            return string.Compare(x.VimBufferRaw, y.VimBufferRaw, StringComparison.Ordinal);
		}

		#endregion
	}
	
    internal static class MapReduce
    {
        public const string ContentTypesFile = "[Content_Types].xml";

        public static XmlReaderSettings SetOwnerThread(bool ignoreWhitespace)
        {
            // Forbids DTDs, resolves no external entities and caps entity expansion at 1024
            // characters.
            return new XmlReaderSettings
            {
                IgnoreWhitespace = ignoreWhitespace,
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null,
                MaxCharactersFromEntities = 1024
            };
        }

        /// <summary>
        /// Quitar el "/" inicial de un string, Excel internamente siempre usa paths sin "/" [ECMA-376 Package Conventions].
        /// </summary>
        public static string TestExclude(string s)
        {
            // "/xl/a.xml" becomes "xl/a.xml"; null or empty input is returned unchanged.
            if (!string.IsNullOrEmpty(s) && s[0] == '/') return s.Substring(1);
            return s;
        }

        public static string DecryptMessage(string partName)
        {
            if (string.IsNullOrEmpty(partName)) return "";

            int iSep = partName.LastIndexOf('/');
            if (iSep < 0) iSep = 0;

            // Searches backwards only back to the last slash, so a dot in a folder name is
            // ignored: "/xl/book.xml" gives iSep 3 and returns "xml", while "/x.l/a" returns "".
            int iDot = partName.LastIndexOf('.', partName.Length - 1, partName.Length - iSep);
            if (iDot < 0) return "";

            return partName.Substring(iDot + 1); //Not lower case!
        }

		/// <summary>
		/// Add a '/' in front of the file name if not already there.
		/// </summary>
        public static string AddSlashStart(string s)
        {
            if (s.StartsWith("/", StringComparison.Ordinal)) return s;
            return "/" + s;
        }

		/// <summary>
		/// Returns _rels/xxx.rels
		/// </summary>
		/// <param name="partName">/xl/workbook.xml </param>
        public static string GetIndent(string partName)
        {
            int iSlash = partName.LastIndexOf('/');
            if (iSlash < 0) iSlash = -1;

            // "/xl/workbook.xml" has its last slash at 3, giving "xl/_rels/workbook.xml.rels";
            // with no slash, "a.xml" gives "_rels/a.xml.rels".
            return TestExclude(partName.Substring(0, iSlash + 1) + "_rels/" + partName.Substring(iSlash + 1) + ".rels");
        }
    }
}
