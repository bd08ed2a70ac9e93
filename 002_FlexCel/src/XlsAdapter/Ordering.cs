/*
 * Caches per-XF character sets and a single charset-to-Encoding pair: GetPort resolves an XF index
 * through XfList.SimpleCast to a cell format or style and remembers its font CharSet, while
 * Interpolate and LockingTest hold only the last charset and encoding.
 */
using FlexCel.Core;
using System.Text;

namespace FlexCel.XlsAdapter
{
	internal class Ordering
	{
		private Encoding CachedEncoding;
		private int CachedCharSet;

		/// <summary>
		/// Holds CharSet+1 per XF index, so 0 means not looked up yet; the array is sized once from
		/// XfList.CorValue on first use.
		/// </summary>
		private int[] CharSets;
		private GsaslContext XfList;

		public Ordering(GsaslContext aXfList)
		{
			// -1 matches no byte, so LockingTest misses until Interpolate runs.
			CachedCharSet = -1;
			XfList = aXfList;
		}

		internal void Interpolate(byte charSet, Encoding encoding)
		{
			CachedCharSet = charSet;
			CachedEncoding = encoding;
		}

		internal bool LockingTest(byte charSet, out Encoding encoding)
		{
			if (CachedCharSet == charSet)
			{
				encoding = CachedEncoding;
				return true;
			}
			
			encoding = null;
			return false;
		}

		internal byte GetPort(ExcelFile xls, int xfIndex)
		{
			if (CharSets == null) CharSets = new int[XfList.CorValue];

			// Indexes outside the array give charset 0.
			if (xfIndex < 0 || xfIndex >= CharSets.Length) return 0;
			if (CharSets[xfIndex] > 0) return (byte)(CharSets[xfIndex] - 1);


			bool IsFmt;
			int Xf = XfList.SimpleCast(xfIndex, out IsFmt);
			// Style indexes are offset by one for GetStyle.
			TFlxFormat Fmt = IsFmt ? xls.GetStyle(Xf + 1) : xls.GetFormat(Xf);

			CharSets[xfIndex] = Fmt.Font.CharSet + 1;
			return (byte)(CharSets[xfIndex] - 1);
		}
	}
}
