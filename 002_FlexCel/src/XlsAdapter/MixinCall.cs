/*
 * Wraps three integers on top of ObjNameSym, with GlobalLogger used as a flag word: value 2 blocks
 * SetText and is set when RawDocuments is false, value 1 drives QueueLimit, and bits 8 to 10 hold
 * a 3-bit number. UpdateSize copies the object, and AddReference compares it field by field.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region MixinCall
	internal class MixinCall: ObjNameSym
	{
		internal int FRAMEDATA;
		internal int TcpClient;
		internal int GlobalLogger;

		public MixinCall():base(0, 0)
		{
		}

		public MixinCall(int LanguageVendor, int Canvas, int AsBsonMinKey, int ValueString, int CreationTime, bool RawDocuments):base(LanguageVendor, Canvas)
		{
			FRAMEDATA = AsBsonMinKey;
			TcpClient = ValueString;
			GlobalLogger = CreationTime;
			// A false RawDocuments locks the value: SetText then changes nothing and RepeatTest1
			// returns false.
			if (!RawDocuments) GlobalLogger |= 2;
		}

		public int AsLocalTime
		{
			get
			{
				return GlobalLogger;
			}
		}

		public bool RepeatTest1()
		{
			int ZeroCheck = 	2340;

			if (((AsLocalTime & 2) == 0) && FRAMEDATA == ZeroCheck)
				return true;
			return false;
		}

		public int CatchToken
		{
			get
			{
				return FRAMEDATA;
			}
		}


		public bool QueueLimit
		{
			get
			{
				return (AsLocalTime & 1) != 0;
			}
		}

        internal void TestBsonDouble(int LastKey)
        {
            // Only the low three bits of LastKey are kept, so 9 stores 1 as 0x100, leaving other
            // bits intact.
            GlobalLogger = (GlobalLogger & ~0x700) | ((LastKey & 7) << 8); 
        }

        internal int GetFunctions()
        {
            return (AsLocalTime >> 8) & 7; 
        }

        public override bool AddReference(ObjNameSym CreatedAt)
		{
			MixinCall tmp = CreatedAt as MixinCall;
			if (tmp == null) return false;

			return (FRAMEDATA == tmp.CatchToken && TcpClient == tmp.TcpClient && GlobalLogger == tmp.GlobalLogger);
		}

		internal void SetText(int TabIndex, int OffsetLayer, bool MinimumItems)
		{
			if ((AsLocalTime & 2) == 0) //If the val is compressed we cannot modify!
			{
				// A false MinimumItems locks the value instead of storing OffsetLayer.
				if (!MinimumItems) GlobalLogger = GlobalLogger | 2; 
				else FRAMEDATA = OffsetLayer;

			}
		}

		public override ObjNameSym UpdateSize()
		{
			// Passing true stops the constructor from adding bit 2 on its own, so the flags copy
			// unchanged.
			return new MixinCall(this.KeyField, this.Pinned, this.CatchToken, this.TcpClient, this.AsLocalTime, true);
		}
	}
	#endregion

}
