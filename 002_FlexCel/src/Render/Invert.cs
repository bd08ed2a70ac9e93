/*
 * Gives each distinct TaggerUtil a 1-based id, reusing the id of an equal key, and names it prefix
 * + "clip" + the id padded to at least two digits. With prefix "p", the first clip is "pclip01"
 * and id 100 is "pclip100". The indexer is 0-based, so Clips[i] is named by id i+1.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using FlexCel.Core;
using System.Xml.Schema;
using System.Diagnostics.CodeAnalysis;
using FlexCel.XlsAdapter;
using FlexCel.Pdf;


namespace FlexCel.Render
{
    internal class Invert
    {
        private string Prefix;
        private Dictionary<TaggerUtil, int> ClipIds = new Dictionary<TaggerUtil, int>();
        private List<TaggerUtil> Clips = new List<TaggerUtil>();

        internal Invert(string CodeValue1)
        {
            if (CodeValue1 == null)
            {
                Prefix = string.Empty;
            }
            else
            {
                 Prefix = CodeValue1;
            }
        }

        internal string TryWithKey(TaggerUtil Adapter)
        {
            int val;
            if (ClipIds.TryGetValue(Adapter, out val))
            {
				return ReadUTF8String(val);
            }

			Clips.Add(Adapter);
            // The id is the list count after the add, which makes ids 1-based.
            ClipIds[Adapter] = Clips.Count;
			return ReadUTF8String(Clips.Count);
        }

        public string ReadUTF8String(int IsListening)
        {
            return Prefix + "clip" + IsListening.ToString("00");
        }

        public int IsRunningDebug
        {
            get { return Clips.Count; }
        }

        public TaggerUtil this[int LocalInstance]
        {
            get { return Clips[LocalInstance]; }
        }
    }
}
