/*
 * Holds the document's file attachments in a dictionary keyed by bare file name; Clear empties it.
 * TestExclude turns the names into Palette entries with their names encoded as PDF text strings,
 * sorted with the MasterInfo comparer.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace FlexCel.Pdf
{

	internal class ObjNameSym
    {
        private readonly Dictionary<string, TAnchor> Attachments = new Dictionary<string, TAnchor>();

		internal Palette[] TestExclude()
        {
            Palette[] ret = new Palette[OpCounters];
			int i = 0;
			foreach (string name in Attachments.Keys)
			{
              // Prefixing U+FEFF and encoding as big-endian UTF-16 makes the bytes start with FE
              // FF, followed by two bytes per UTF-16 unit of the name.
              ret[i] = new Palette(Encoding.BigEndianUnicode.GetBytes("\uFEFF" + name), name);
				i++;
			}
			Array.Sort(ret, new MasterInfo());
            return ret;

        }

        public int OpCounters
        {
            get { return Attachments.Count; }
        }

        public TAnchor this[string key]
        {
            get 
            {
                return Attachments[key];
            }
        }


        internal void CreateHotel(string fileName, string description, string mimeType, System.DateTime modified, TPdfAttachmentKind kind, TPdfAttachmentDataProviderDelegate dataProvider)
        {
            // Only the file name part is kept as the key. Two paths that end in the same name
            // share one entry, and the later call replaces the earlier one.
            Attachments[System.IO.Path.GetFileName(fileName)] = new TAnchor(description, mimeType, modified, kind, dataProvider);
        }

		internal void AddBreakpoint()
        {
            Attachments.Clear();
        }
    }
}
