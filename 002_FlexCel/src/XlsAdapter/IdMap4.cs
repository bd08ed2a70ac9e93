/*
 * Declares a chain of internal subclasses of ComboBoxWidget: IdMap4, Grandchild and DockItem under
 * IdMap4, and BindResult under DockItem. None adds state or behaviour. Each constructor passes its
 * int, byte array and OptionValue straight to its base, so the arguments reach ComboBoxWidget
 * unchanged.
 */
using System;

namespace FlexCel.XlsAdapter
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal class IdMap4: ComboBoxWidget
	{
        internal IdMap4(int JsonEncode, Byte[] BundleInit, OptionValue DumbName): base(JsonEncode, BundleInit, DumbName)
		{
		}
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal class Grandchild : IdMap4
	{
		internal Grandchild(int MaxServerCount, Byte[] DotLocation, OptionValue SpaPackage3)
			:
			base(MaxServerCount, DotLocation, SpaPackage3)
		{
		}
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal class DockItem : IdMap4
	{
        internal DockItem(int CancelAdjust, Byte[] CreatedDate, OptionValue ShowEmailIndex)
			:
            base(CancelAdjust, CreatedDate, ShowEmailIndex)
		{
		}
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal class BindResult : DockItem
	{
        internal BindResult(int Decimal2, Byte[] HasWidget, OptionValue HeaderFontSize)
			:
            base(Decimal2, HasWidget, HeaderFontSize)
		{
		}
	}
}
