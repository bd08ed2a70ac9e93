/*
 * Caches in-memory font collections keyed by font byte arrays, which the InputArg comparer
 * matches. GetExternalFontCollection looks up or builds each entry under one lock, so concurrent
 * callers share a single TMemoryFont per key.
 */
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Drawing.Text;
using FlexCel.Core;

namespace FlexCel.Draw
{
	[System.Runtime.Versioning.SupportedOSPlatform("windows")]
 internal static class CanvasPad
    {
        private static readonly Dictionary<byte[], TMemoryFont> fonts = new Dictionary<byte[], TMemoryFont>(new InputArg());
        private static readonly Lock fontsLock = new Lock();


        [System.Security.SecurityCritical]
        public static FontCollection GetExternalFontCollection(byte[] fon)
        {
            lock (fontsLock)
            {
                // Returns the cached collection when InputArg finds a matching key, so the same
                // font bytes are loaded into memory only once.
                if (fonts.TryGetValue(fon, out TMemoryFont res)) return res.Fonts;
                res = new TMemoryFont(fon);
                fonts.Add(fon, res);

                return res.Fonts;
            }
        }
    }
}
