using System;


namespace FlexCel.Core
{
    /// <summary>
    /// Caches the fonts created for a given size, name and style, and keeps a reference count of its users.
    /// </summary>
    /// <remarks><para>This class is not thread safe.
    /// When the reference count drops to zero, all cached fonts are disposed.
    /// </para></remarks>
    internal class InputModel : IDisposable
    {
        readonly TypeSpecTable FontCache;
        int RefCount;

        internal InputModel()
        {
            FontCache = new TypeSpecTable();
            RefCount = 1;
        }

        const int Heads = 20;

        internal void WarningEnable()
        {
            // Disposes every cached font before clearing, so fonts already handed out must not be
            // used afterwards.
            foreach (var extent in FontCache.Values)
            {
                extent.Dispose();
            }

            FontCache.Clear();
        }

        internal void HasExtension()
        {
            RefCount++;
        }

        internal InputModel GetLinePoints()
        {
            // The count never goes below zero, so extra releases after the last one do not
            // underflow; each call past zero disposes again and returns null.
            if (RefCount > 0) RefCount--;

            if (RefCount == 0)
            {
                Dispose();
                return null;
            }

            return this;
        }

        internal TUIFont OpenIfClosed(TFlxFont aFont, double Scale)
        {
            // Size20 is in 20ths of a point, so 240 at a scale of 1.5 gives 18 points; sizes under
            // 1 point are clamped to 1.
            double size = aFont.Size20 / 20.0 * Scale;
            if (size < 1) size = 1;

            TUIFontStyle style = ExcelFont.ConvertFontStyle(aFont);

            SettingsObject fs = new SettingsObject(size, aFont.Name, style);

            CustomProfile1 Info = null;

            // A hit counts one more use of the existing font instead of creating another, so each
            // size, name and style combination is created only once.
            if (FontCache.TryGetValue(fs, out Info))
            {
                Info.DefaultSigSize++;
                return Info.Arguments;
            }
            else
            {
                TUIFont result = ExcelFont.CreateFont(aFont.Name, size, style);
                FontCache[fs] = new CustomProfile1(result);
                return result;
            }
        }

        #region IDisposable Members


        /// <summary>
        /// Disposes the cache.
        /// </summary>
        public void Dispose()
        {
            WarningEnable();
            GC.SuppressFinalize(this);
        }
        #endregion


    }
}
