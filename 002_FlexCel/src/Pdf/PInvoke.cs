/*
 * Keeps attachment records in a dictionary keyed by file name. Only the file name part of the
 * given path is used as the key. IListAdd returns one JsonBuffer per key, holding the key as
 * big-endian UTF-16 text after a byte order mark. The result is sorted with LeafMFunc. Browser
 * gives the count, the indexer looks up a record by name, and TestHour empties the map.
 */
using System.Text;
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Summary description for EmbeddedFileNameTreeNodeList.
	/// </summary>
	internal class PInvoke
	{
		#region Private Fields
		private readonly Dictionary<string, OptionInfo> HscalespinBlue = new Dictionary<string, OptionInfo>();
		#endregion

		#region Public Methods
		internal JsonBuffer[] IListAdd()
		{
			// The array is sized from the count before the loop, so the dictionary must not change
			// during this call.
			JsonBuffer[] Res = new JsonBuffer[Browser];

			int i = 0;
		    foreach (string s in HscalespinBlue.Keys)
			{
		        // U+FEFF first makes the bytes start FE FF; for example, "a.pdf" gives FE FF 00 61
		        // 00 2E ….
		        Res[i] = new JsonBuffer(Encoding.BigEndianUnicode.GetBytes("\xFEFF" + s), s);
				i++;
			}

			System.Array.Sort(Res, new LeafMFunc());
			return Res;
		}

		public int Browser
		{
			get{return HscalespinBlue.Count;}
		}

		public OptionInfo this[string StartDate]
		{
			// The dictionary indexer throws KeyNotFoundException for a name that is not stored.
			get{return HscalespinBlue[StartDate];}
		}

		#endregion

		#region Internal Methods
		internal void LoadVimRc3(string InferenceScore, string TestProperty1, string UnderlyingType, System.DateTime TypeUnderTest, TPdfAttachmentKind IsCompiling, TPdfAttachmentDataProviderDelegate Quoting)
		{
			// The directory part is dropped, so "x/a.pdf" and "y/a.pdf" share the key "a.pdf" and
			// the later call replaces the earlier record.
			HscalespinBlue[System.IO.Path.GetFileName(InferenceScore)] = new OptionInfo(TestProperty1, UnderlyingType, TypeUnderTest, IsCompiling, Quoting);
		}

		internal void TestHour()
		{
			HscalespinBlue.Clear();
		}
		#endregion
	}
}
