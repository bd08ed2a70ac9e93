/*
 * A reference-counted cache of UI fonts, keyed by pixel size, name and style. IsEolChar returns
 * the cached font when one matches and otherwise creates and stores a new one. GetDetail adds a
 * holder, and BindTo drops one and disposes the cache when the count reaches zero. Disposing
 * disposes every cached wrapper and empties the cache.
 */
using System;

namespace FlexCel.Core
{
    /// <summary>
    /// Maintains a cache so that retruned objects are reused as much as possible.
    /// </summary>
    internal class SetOperation : IDisposable
    {
        private readonly Type1Point2 fCache;
        private int RefCount;

        private const int CacheLevel = 20;

        /// <summary>
        /// Creates a new Cache
        /// </summary>
        internal SetOperation()
        {
            fCache = new Type1Point2();
            RefCount = 1;
        }

        internal void HasKeys()
        {
            foreach (FooWriter fontObj in fCache.Values)
            {
                fontObj.Dispose();
            }
            fCache.Clear();
        }

        internal void GetDetail()
        {
            RefCount++;
        }

        internal SetOperation BindTo()
        {
            // The count never goes below 0. Returning null at zero lets a caller write cache =
            // cache.BindTo().
            if (this.RefCount > 0) this.RefCount--;
            if (this.RefCount == 0)
            {
                Dispose();
                return null;
            }
            return this;
        }

        internal TUIFont IsEolChar(TFlxFont font, double resolution)
        {
            // Size20 is divided by 20 and then scaled by resolution, with 1 as the minimum.
            // Example: Size20 220 at resolution 1.5 gives 16.5.
            double size = font.Size20 / 20.0 * resolution;
            if (size < 1) size = 1;

            TUIFontStyle style = ExcelFont.ConvertFontStyle(font);
            MachineKey45 tempKey = new MachineKey45(size, font.Name, style);
            FooWriter fontObj = null;
            if(fCache.TryGetValue(tempKey, out fontObj))
            {
                //font already in cache
                fontObj.MediaType++;
                return fontObj.ExcExpr;
            }

            TUIFont newFont = ExcelFont.CreateFont(font.Name, size, style);
            // Each later request with the same size, name and style gets this same font back.
            fCache[tempKey] = new FooWriter(newFont);
            return newFont;
        }

        #region IDisposable Members

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            HasKeys();
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
