/*
 * Keeps two charset caches: one remembered charset-to-encoding pair, and a lazily created array
 * holding the font charset for each format index. RunQasm fills an array slot on first request by
 * resolving the index through the map to a style or a cell format.
 */
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Caches the font charset of each cell format and the last encoding found for a charset.
    /// </summary>
    internal class TCharsetCache
    {
        #region Private Members
        private int lastFormatIndex = -1;
        private Encoding lastEncoding;
		private int[] defs;
		[Borrower] private readonly TXFIndexMap theVersionD;
		#endregion

		#region Constructors

		public TCharsetCache(TXFIndexMap AsBsonDocument)
		{
			lastFormatIndex = -1;
			theVersionD = AsBsonDocument;
		}

		#endregion

        #region Internal Members
        internal void SetPromptTags(byte StartCalled, Encoding WhenEmpty)
        {
            this.lastFormatIndex = StartCalled;
            lastEncoding = WhenEmpty;
        }

        internal bool ReadAcceptType(byte FireTimeUtc, out System.Text.Encoding TypeNames)
        {
            // The field starts at -1, so no byte matches until SetPromptTags has stored a pair.
            if (lastFormatIndex == FireTimeUtc)
            {
                TypeNames = lastEncoding;
                return true;
            }
            else
            {
                TypeNames = null;
                return false;
            }
        }

	
	   internal byte RunQasm(ExcelFile Performers, int NameFullPath)
        {
            if (defs == null)
            {
				// The array is sized once, on the first call, from the map.
				defs = new int[theVersionD.te516ed4f6b7b483c94efded039ff261b];
            }

            // An out-of-range index yields charset 0 without touching the cache.
            if (NameFullPath < 0 || NameFullPath >= defs.Length)
                return 0;

            // Slots hold charset plus one, so zero means unfilled; charset 0 is stored as 1 and
            // returned as 0.
            if (defs[NameFullPath] > 0) return (byte)(defs[NameFullPath] - 1);


            bool isStyle;
			int id = theVersionD.GetUsedFields(NameFullPath, out isStyle);
			
			TFlxFormat fm = isStyle ? Performers.GetStyle(id + 1) : Performers.GetFormat(id);
			defs[NameFullPath] = fm.Font.CharSet + 1;

            return (byte)(defs[NameFullPath] - 1);
        }
        #endregion
    }
}
