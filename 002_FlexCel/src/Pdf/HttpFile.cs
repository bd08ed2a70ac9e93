/*
 * Keeps attachments in a dictionary keyed by file name and hands them out as a sorted array.
 * LogMessages adds or replaces an entry, Resize builds name-and-bytes pairs and sorts them with
 * MyObject, and StopService empties the store.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using System.IO;

namespace FlexCel.Pdf
{
    internal class HttpFile
    {

        /// <summary>
        /// Gets the attachments sorted by name.
        /// </summary>
        internal OwinConstants[] Resize()
        {
            OwinConstants[] OnBeforeGesture = new OwinConstants[ShowWarnings];

            int i = 0;
            foreach (string HasParents in SourceSpanKey.Keys)
            {
                // The name gets a U+FEFF prefix and is encoded as UTF-16 big-endian, so its bytes
                // start FE FF. For example, "a.txt" gives 2 + 5×2 = 12 bytes.
                OnBeforeGesture[i] = new OwinConstants(Encoding.BigEndianUnicode.GetBytes("\uFEFF" + HasParents), HasParents);
                i++;
            }
            Array.Sort(OnBeforeGesture, new MyObject());

            return OnBeforeGesture;
        }

        public int ShowWarnings
        {
            get
            {
                return SourceSpanKey.Count;
            }
        }

        public TPlacedGlyphsList this[string IsCancelled]
        {
            get
            {
                return SourceSpanKey[IsCancelled];
            }
        }

        internal void LogMessages(string QuotedName, string IsLeaf, string Questions, DateTime ReservationId, TPdfAttachmentKind BackgroundFill, TPdfAttachmentDataProviderDelegate GroupByAlias)
        {
            // Path.GetFileName drops any folder, so two paths ending in the same file name share
            // one key and the later call replaces the earlier entry.
            SourceSpanKey[Path.GetFileName(QuotedName)] = new TPlacedGlyphsList(IsLeaf, Questions, ReservationId, BackgroundFill, GroupByAlias);
        }
        internal void StopService()
        {
            SourceSpanKey.Clear();
        }

        private readonly Dictionary<string, TPlacedGlyphsList> SourceSpanKey = new Dictionary<string, TPlacedGlyphsList>();
    }

}
