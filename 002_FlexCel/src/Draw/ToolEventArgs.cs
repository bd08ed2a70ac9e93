using FlexCel.Core;
using System.Security;
using Microsoft.Win32.SafeHandles;
using System.Collections.Generic;

namespace FlexCel.Draw
{
#if MONOTOUCH
    [global::Foundation.Preserve(AllMembers = true)]
#endif
	[System.Runtime.Versioning.SupportedOSPlatform("windows")]
    static class ToolEventArgs
    {
        [SecurityCritical]
        public static System .Drawing .Text .FontCollection  GetOrSet(byte[] fontData)
        {
            lock (BuildersLock)
            {
                AXmlContainer  Builder;
                if (Builders.TryGetValue(fontData, out Builder)) return Builder.CustomId;

                Builder = new AXmlContainer(fontData);
                Builders.Add(fontData, Builder);
                return Builder.CustomId;
            }
        }

        private static readonly object BuildersLock = new object();

        private static readonly Dictionary<byte[], AXmlContainer> Builders = new Dictionary<byte[], AXmlContainer>(new AddFunction());
    }
}
