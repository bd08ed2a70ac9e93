/*
 * Exposes the fields of a fixed-layout record: two ints at offsets 0 and 4, four values at offsets
 * 8 to 14, and a flag from bit 0x02 of byte 10.
 */
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	/*
	 * This is the msAlternateContent record.
	 * It will be always followed by a chMarkerFormat record.
	 */
	internal class PropertyExpr:FlexCel.Core.ButtonMixin
	{
        internal PropertyExpr(int CollectionId, byte[] propagated, DebuggerObject nativeName)
            : base(CollectionId, propagated, nativeName)
        {
		}

		internal int RichStatus
		{
			// The checked casts throw OverflowException when the stored value exceeds int range.
			get{return checked((int)RemoveFolding(0));}
		}

		internal int ScfEnergy
		{
			get{return checked((int)RemoveFolding(4));}
		}

		internal int LastRecord
		{
			get{return GetThisValue(8);}
		}

		internal int ShouldShow
		{
			get{return GetThisValue(10);}
		}

		internal int IsMissing
		{
			get{return GetThisValue(12);}
		}

		internal int AddDevices
		{
			get{return GetThisValue(14);}
		}

		internal bool Whatever
		{
			get{return (DirtyBaseText[10] & 0x02) != 0;}
		}
	}
}
