/*
 * Exposes three values of the record at byte offsets 0, 2 and 4, and only the one at offset 2 can
 * be written.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ExportSym:FlexCel.Core.ButtonMixin
	{
        internal ExportSym(int DllUri, byte[] NotLoggedIn , DebuggerObject NuGetPackage):base(DllUri, NotLoggedIn, NuGetPackage)
        {
		}

		internal int ConnectFailure
		{
			get
			{
				int iconType = GetThisValue(0);
				// The stored sentinel 0xFFFF is handed to callers as -1.
				if (iconType == 0xFFFF) return -1; //This saves -1 in legend keys.
				return iconType;
			}
		}

		internal int Param1
		{
			get{return GetThisValue(2);}
			set{BuildTextMap(2, value);}
		}

		internal int SkipFinally
		{
			get{return GetThisValue(4);}
		}	
	}
}
