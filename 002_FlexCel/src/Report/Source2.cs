/*
 * Holds two integers that start at -1 and a new AFnImpl with its default settings.
 */
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Report
{
    internal class Source2
    {
        internal int ViaWiFiNetwork;
        internal int Functions;
		internal AFnImpl IsStatic;

		internal Source2()
        {
			ViaWiFiNetwork = -1;
			Functions = -1;
            IsStatic = new AFnImpl();
        }
    }
}
