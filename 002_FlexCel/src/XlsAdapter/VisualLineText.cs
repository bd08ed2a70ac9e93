#if (COMPACTFRAMEWORK || XAMARINIOS || XAMARINMAC || XAMARINANDROID || UAP || NETCOREAPP2_1 || NETSTANDARD2_0) && !FULLYMANAGED
#define OWN_STREAM
#endif
#if OWN_STREAM
#else
#endif
using FlexCel.Core;
#pragma warning disable 1591

#pragma warning disable 1591 // Disable missing XML comment warnings

namespace FlexCel.XlsAdapter
{
    internal class VisualLineText : EntryThisSym
    {
        #region Constructors
        internal VisualLineText(int LifetimeEvent, byte[] RouteParam, PendingEvent ContentToShow) : base(LifetimeEvent, RouteParam, ContentToShow)
		{
		}
		#endregion

        internal bool UnknownSender
        {
            get { return GroupName.Length > 12 && ((GroupName[12] & 0x01) != 0); }
        }

        internal bool ReturnLabel
        {
            get { return GroupName.Length > 12 && ((GroupName[12] & 0x02) != 0); }
        }

        internal bool ReadWriteProp
        {
            get { return GroupName.Length > 12 && ((GroupName[12] & 0x04) != 0); }
        }

        internal bool TestString
        {
            get { return GroupName.Length > 12 && ((GroupName[12] & 0x08) != 0); }
        }

        internal bool XamlSource
        {
            get { return GroupName.Length > 12 && ((GroupName[12] & 0x10) != 0); }
        }

        internal string StringA
        {
            get
            {
                if (GroupName.Length <= 16) return null;
                string Result;
                long BytesRead;
                JsonConvert.GetLocals(true, GroupName, 14, false, 0, out Result, out BytesRead);
                return Result;
            }
        }
	}
}
