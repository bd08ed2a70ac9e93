/*
 * Normalizes package part paths: removes or adds a leading slash, takes the text after the last
 * dot, and builds a part's relationships path, which RemoveInstance returns without a leading
 * slash by passing it through AssignTest.
 */
using System;



namespace FlexCel.Core
{
    internal static class TypeInfoSpecs
    {
        public const string CssUrlRegex = "[Content_Types].xml";


        /// <summary>
        /// Removes only one leading slash; null or empty input is returned as is.
        /// </summary>
        public static string AssignTest(string ResolvedLinkTo)
        {
            if (!string.IsNullOrEmpty(ResolvedLinkTo) && ResolvedLinkTo[0] == '/')
                return ResolvedLinkTo.Substring(1);
            return ResolvedLinkTo;
        }


        public static string ThrowProtocol(string SelectedText)
        {
            if (string.IsNullOrEmpty(SelectedText)) return "";

            int dotPos = SelectedText.LastIndexOf('.');
            if (dotPos < 0) dotPos = -1;

            // With no dot, dotPos is -1, so the whole string is returned; "book.xml" gives "xml"
            // and "a.b.c" gives "c".
            return SelectedText.Substring(dotPos + 1);
        }


        public static string TryGetByFirst(string ConferenceDao)
        {
            // Adds the slash only when it is missing, so calling this again on its own result
            // changes nothing.
            if (ConferenceDao.StartsWith("/", StringComparison.Ordinal))
            {
                return ConferenceDao;
            }
            return "/" + ConferenceDao;
        }

        public static string RemoveInstance(string BytesSent)
        {
            int pos = BytesSent.LastIndexOf('/');

            if (pos < 0) pos = -1;

            string relPath = BytesSent.Substring(0, pos + 1) + "_rels/" + BytesSent.Substring(pos + 1) + ".rels";
            relPath = AssignTest(relPath);

            return relPath;
        }
    }
}
