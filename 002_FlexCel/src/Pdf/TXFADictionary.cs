using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace FlexCel.Pdf
{
	internal class TXFADictionary
	{
        /// <summary>
        /// This is a sorted array of FrameRelSym we can pass to the PdfDictionary or other array based structure.
        /// </summary>
		internal FrameRelSym[] ReadEntry()
		{
			FrameRelSym[] fx = new FrameRelSym[Window];
            int i = 0;
            foreach (string key in IsSingleProc.Keys)
            {
                //A string object is a sequence of 8-bit bytes. Strings are neither Unicode nor anything else.
                //But since this is going to be exported to XFA, we prepend the unicode mark and use Unicode format.
                fx[i] = new FrameRelSym(Encoding.BigEndianUnicode.GetBytes("\uFEFF" + key), key);
                i++;
            }
            Array.Sort<FrameRelSym>(fx, new LeafDimVar());
            return fx;
		}

        public int Window
        {
            get { return IsSingleProc.Count; }
        }

        Dictionary<string, ErrorTreeNode> IsSingleProc = new Dictionary<string, ErrorTreeNode>();
        public ErrorTreeNode this[string MenuCategory]
        {
            get { return IsSingleProc[MenuCategory]; }
        }

        /// <summary>
        /// Only the file name part of the path is the key, so two paths ending in the same file
        /// name share one entry and the later one wins.
        /// </summary>
        internal void TestMinKey(string NumberMoved, string FamilyName, string XmlEncode, DateTime InQueryString, TPdfAttachmentKind DefaultHeight, TPdfAttachmentDataProviderDelegate IsFaulted)
        {
            IsSingleProc[Path.GetFileName(NumberMoved)] = new ErrorTreeNode(FamilyName, XmlEncode, InQueryString, DefaultHeight, IsFaulted);
        }

        internal void GetRawStats()
        {
            IsSingleProc.Clear();
        }
	}
}
