using System.Collections.Generic;
using System.Drawing.Text;
using System.Security;

namespace FlexCel.Draw
{
    /// <summary>
    /// Holds a Map of font families and gdip wrappers. Only one wrapper per font table can be created.
    /// </summary>
    internal static class Input1CheckerA
    {
        /// <summary>
        /// Keys are byte arrays, so the dictionary relies on the RefreshCommand comparer; default
        /// reference equality would create a new wrapper for every equal copy of the data.
        /// </summary>
        private static readonly Dictionary<byte[], LabelMarker> FontCollections = new Dictionary<byte[], LabelMarker>(new FlexCel.Core.RefreshCommand());
        private static readonly object FontCollectionsLock = new object();

        /// <summary>
        /// Gets a FontCollection from the dictionary. If the collection was not created, creates it.
        /// </summary>
        /// <param name="fontData">The Font Table to add.</param>
        [SecurityCritical]
        public static FontCollection OnManager(byte[] fontData)
        {
            // The lookup and the add must stay under one lock, or two threads could both miss and
            // both create a wrapper for the same data, and Add would then throw on the duplicate
            // key.
            lock (FontCollectionsLock)
            {
                LabelMarker PrivateFonts;
                if (FontCollections.TryGetValue(fontData, out PrivateFonts))
                {
                    return PrivateFonts.ResponseBody;
                }

                PrivateFonts = new LabelMarker(fontData);
                FontCollections.Add(fontData, PrivateFonts);
                return PrivateFonts.ResponseBody;
            }
        }
    }


}
