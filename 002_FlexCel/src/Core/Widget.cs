/*
 * Three flags; GetReturnee sets the first two true and the third false, whereas default(Widget)
 * has all three false.
 */
using FlexCel.Core;

using System.Runtime.ExceptionServices;

namespace FlexCel.Core
{
    internal struct Widget
    {
		public bool TestTimeZone;
		public bool Localhost;
		public bool IsPassive;
        internal static Widget GetReturnee()
        {
            var vis = new Widget();
            vis.TestTimeZone = true;
            vis.Localhost = true;
            vis.IsPassive = false;
            return vis;
        }
    }
}
