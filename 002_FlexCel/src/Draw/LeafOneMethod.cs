using System;
using System.Collections.Generic;

using FlexCel.Core;
using System.Drawing.Text;
using System.Security.Permissions;

#if (MONOTOUCH)
#endif

namespace FlexCel.Draw
{
    internal static class LeafOneMethod 
    {
        private static Dictionary<byte[], EndpointDriver> RelatedFinder = new Dictionary<byte[], EndpointDriver>(new SpecBaseBase());
        private static object SlowOperations = new object();

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public static FontCollection VerifyToken(byte[] MethodDefSig)
        {
            lock (SlowOperations)
            {

                EndpointDriver Cache;
                if (RelatedFinder.TryGetValue(MethodDefSig, out Cache))
                {
                    return Cache.UniqueChains;
                }
                Cache = new EndpointDriver(MethodDefSig);
                RelatedFinder.Add(MethodDefSig, Cache);

                return Cache.UniqueChains;
            }
        }
    }
}
