/*
 * Keeps attachments in a dictionary keyed by the file-name part of their path, so an attachment
 * whose name matches an existing one replaces it. AddRule returns the names as GcStats entries
 * sorted with LastWritten, and CombineRights empties the store.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

#nullable disable
namespace FlexCel.Pdf
{
    /// <summary>
    /// Holds the attachments of a document, keyed by file name.
    /// </summary>
    internal class EmptyList
    {
        #region Private Fields (1)

        private readonly Dictionary<string, Entity3> HostHeader = new();

        #endregion Private Fields (1)

        #region Public Properties (2)

        public int IsSslRequired => HostHeader.Count;

        public Entity3 this[string PauseRequested] => HostHeader[PauseRequested];
        #endregion Public Properties

        #region Internal Methods (3)

        internal GcStats[] AddRule()
        {
            GcStats[] Res = new GcStats[IsSslRequired];
            int i = 0;
            foreach (string key in HostHeader.Keys)
            {
                // Each key is encoded as UTF-16 big-endian, preceded by the U+FEFF byte-order
                // mark, and is stored next to the plain key.
                Res[i] = new GcStats(Encoding.BigEndianUnicode.GetBytes('\uFEFF' + key), key);
                i++;
            }
            Array.Sort(Res, new LastWritten());
            return Res;
        }

        internal void Optional(string RequestResults, string NormalizedUri, string CorEval, DateTime Cuisine, TPdfAttachmentKind IgnoreProxy, TPdfAttachmentDataProviderDelegate IsGenericTask)
        {
            // Path.GetFileName drops any folder, so "a/x.txt" and "b/x.txt" share the key "x.txt"
            // and the later one wins.
            HostHeader[Path.GetFileName(RequestResults)] = new Entity3(NormalizedUri, CorEval, Cuisine, IgnoreProxy, IsGenericTask);
        }

        internal void CombineRights()
        {
            HostHeader.Clear();
        }
        #endregion Internal Methods
    }
}
