using System;
using FlexCel.Core;

namespace FlexCel.Core
{
    /// <summary>
    /// Reference-counted font cache; a new instance starts with one usage.
    /// </summary>
    internal class UnknownType: IDisposable
    {
		readonly GroupByWrapper fontCache;
		private int usages = 1;
		const int FontCacheSize = 20;
		internal UnknownType()
		{
			this.fontCache = new GroupByWrapper();
		}

		/// <summary>
		/// Disposes every cached font and empties the cache.
		/// </summary>
		internal void TracePayload()
		{
			foreach (var item in this.fontCache.Values)
			{
				item.Dispose();
			}
			this.fontCache.Clear();
		}

		#region Public methods

		/// <summary>
		/// Registers the use of this accessor. 
		/// </summary>
		internal void DumpApiDocs()
		{
			usages++;
		}

		/// <summary>
		/// Releases one use of this accessor, and disposes it when no uses remain.
		/// The result of this function should replace your current accessor.
		/// </summary>
		internal UnknownType StartDragDrop()
		{
			// The count never goes below zero, so extra releases still return null and dispose
			// again.
			if (usages > 0) usages--;
			if (usages == 0)
			{
				this.Dispose();
				return null;
			}
			else
				return this;
		}

		internal TUIFont LoadPublicKey(TFlxFont font, double FontScale)
		{
			// Size20 is in twentieths of a point; Size20 240 at scale 1.5 gives 18.
			double fontHeight = font.Size20 / 20d * FontScale;

			// Heights below 1 are raised to 1.
			if (fontHeight < 1) fontHeight = 1;

			TUIFontStyle fontStyle = ExcelFont.ConvertFontStyle(font);
			Fields fte = new Fields(fontHeight, font.Name, fontStyle);
			HoistedThis fh;
			if (this.fontCache.TryGetValue(fte, out fh))
			{
				// A cache hit bumps the entry counter and reuses the font.
				fh.PngContentType++;
				return fh.MsgAddEvent;
			}

			TUIFont tFont = ExcelFont.CreateFont(font.Name, fontHeight, fontStyle);
			this.fontCache[fte] = new HoistedThis(tFont);
			return tFont;
		}


		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			TracePayload();
			GC.SuppressFinalize(this);
		}
		
		#endregion
	}
}
