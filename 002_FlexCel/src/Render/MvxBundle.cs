/*
 * Holds a SystemMessage together with a THtmlImageFormat, both set once by the constructor.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class MvxBundle
    {
        internal SystemMessage RouteData;
        internal THtmlImageFormat GetCache;

        internal MvxBundle(SystemMessage ResponseFlags, THtmlImageFormat NullPointer)
        {
            this.RouteData = ResponseFlags;
            this.GetCache = NullPointer;
            
        }
    }
}
