/*
 * Keeps one ContentTypes per font byte array in a static dictionary, so repeated requests return
 * the same FontCollection. Key equality comes from the MainForm comparer. Every lookup and insert
 * runs under FontCacheLock, and nothing here removes entries.
 */
#pragma warning disable 1591
#pragma warning disable 1572

#region usings

using System.Collections.Generic;

using System.Drawing.Text;

using System.Security;
using FlexCel.Core;
using System.Runtime.Versioning;

#endregion

namespace FlexCel.Draw
{
    #region Defines

    [SupportedOSPlatform("windows")]
	static class Defines
	{
        readonly static Dictionary<byte[], ContentTypes> FontCache = new Dictionary<byte[], ContentTypes>(new MainForm ());
        readonly static object FontCacheLock = new object(); //thread safety.

        //Does not close the font collection on purpose.
        [SecurityCritical]
        public static FontCollection AsJEnumerable(byte[] fontData)
        {

            lock (FontCacheLock)
            {
                ContentTypes cachedFont;
                if (FontCache.TryGetValue(fontData, out cachedFont))
                {
                    return cachedFont.SizeOrders;
                }

                cachedFont = new ContentTypes(fontData);
                FontCache.Add(fontData, cachedFont);

                return cachedFont.SizeOrders;
            }
        }
	}

	#endregion
}
