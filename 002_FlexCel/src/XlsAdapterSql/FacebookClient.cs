using System;
using FlexCel.Core;

#if SQL
namespace FlexCel.XlsAdapterSql
#else
namespace FlexCel.XlsAdapter
#endif
{
	internal class FacebookClient: LeafVTShape
	{
		#region Constants (1) 

		const int MaxAccessObjectsLength = 16;

		#endregion Constants 

		#region Instance Fields (3) 

		private readonly Tracks ClearOne;
		private readonly StringCAPS Payment;
		private readonly byte[] LocationResult = new byte[4];

		#endregion Instance Fields 

		#region Constructors (2) 

		private FacebookClient()
		{}

		internal FacebookClient(int IconForeground, byte[] OutputProp, byte[] OAuthAuthText, byte[] IsReadonly)
			:this()
		{
			int BitLen;
			if (IconForeground<40 || IconForeground>128)
				BitLen = 40; 
			else
				BitLen = IconForeground;

			this.Payment = new ArrayContainer(OutputProp, BitLen / 8);
			ClearOne = new Tracks(OAuthAuthText, IsReadonly);
		}

		internal override bool BuildArc(string ShortValue)
		{
			if (ShortValue.Length == 0)
				ShortValue = "VelvetSweatshop";

			return CountOfOneItem(ShortValue);
		}

		internal FacebookClient(string AllowEmpty, bool ServerUrl):this()
		{
			this.Payment = new ArrayContainer(OrderByClause.GetModifiers(MaxAccessObjectsLength), MaxAccessObjectsLength);
			NullAstType.ReturnNode(AllowEmpty, this.Payment);
			ClearOne = new Tracks(this.Payment);
		}

		#endregion Constructors 

		#region Internal Methods (2) 

		internal override int ModifyRoute()
		{
			return 204;
		}

		internal override byte[] GetTasksAsync()
		{
			byte[] MaxLen = new byte[ModifyRoute()];

			FlexCel.Core.ByteArrayOps.SetUInt16(MaxLen, 0, 0x2F); //rt
			FlexCel.Core.ByteArrayOps.SetUInt16(MaxLen, 2, ModifyRoute() - 4);        //cb
			FlexCel.Core.ByteArrayOps.SetUInt16(MaxLen, 4, 1);  //wEncryptionType
			FlexCel.Core.ByteArrayOps.SetUInt16(MaxLen, 6, 4);
			FlexCel.Core.ByteArrayOps.SetUInt16(MaxLen, 8, 2); 

			int CurPos = 10;
			int DataSize = 4;

			FlexCel.Core.ByteArrayOps.SetUInt32(MaxLen, CurPos, DataSize);
			CurPos+=DataSize;

			FlexCel.Core.ByteArrayOps.SetUInt32(MaxLen, CurPos, 126);
			CurPos+=DataSize;

			FlexCel.Core.ByteArrayOps.SetUInt32(MaxLen, CurPos, DataSize);
			CurPos+=DataSize;

			CurPos+=DataSize;

			FlexCel.Core.ByteArrayOps.SetUInt32(MaxLen, CurPos, 0x6801);
			CurPos+=DataSize;

			FlexCel.Core.ByteArrayOps.SetUInt32(MaxLen, CurPos, 0x8004);
			CurPos+=DataSize;

			FlexCel.Core.ByteArrayOps.SetUInt32(MaxLen, CurPos, 128);
			CurPos+=DataSize;

			FlexCel.Core.ByteArrayOps.SetUInt32(MaxLen, CurPos, 1);
			CurPos+=DataSize;

			CurPos+=DataSize*2;

			Array.Copy(CorBreakpoints, 0, MaxLen, CurPos, CorBreakpoints.Length);
			CurPos+=CorBreakpoints.Length;

			FlexCel.Core.ByteArrayOps.SetUInt32(MaxLen, CurPos, MaxAccessObjectsLength);
			CurPos+=DataSize;

			Array.Copy(Payment.DEFAULT, 0, MaxLen, CurPos, MaxAccessObjectsLength);
			CurPos+=MaxAccessObjectsLength;

			Array.Copy(ClearOne.SliceSize, 0, MaxLen, CurPos, ClearOne.SliceSize.Length);
			CurPos+=ClearOne.SliceSize.Length;

			FlexCel.Core.ByteArrayOps.SetUInt32(MaxLen, CurPos, 20);
			CurPos+=DataSize;

			Array.Copy(ClearOne.PInvokeMethod, 0, MaxLen, CurPos, 20);
			CurPos+=20;

			if (CurPos != ModifyRoute())
				FlxMessages.ThrowException(FlxErr.ErrInternal);
			
			return MaxLen;
		}
		private bool CountOfOneItem(string IsObsolete)
		{
			return ClearOne.GetMappers(IsObsolete, null, Payment, 0);
		}

		protected override void TestMethodName(uint ResultPaths, byte[] IsSealed)
		{
			FlexCel.Core.ByteArrayOps.SetUInt32(LocationResult, 0, ResultPaths); 
			Payment.HasOverrides(LocationResult, null);
			HasRepeat.SearchMulti(Payment.VimBufferData, Payment.Scheduled);
		}
		#endregion Internal Methods 
		#region Internal Static Methods (1) 

		internal static void ScriptNames(byte[] DefaultToken)
		{
			if ((FlexCel.Core.ByteArrayOps.GetUInt16(DefaultToken, 14) & 52) != 4)
				XlsMessages.ThrowException(XlsErr.ErrNotSupportedEncryption);
			if (FlexCel.Core.ByteArrayOps.GetInt32(DefaultToken, 22) != 0x6801)
				XlsMessages.ThrowException(XlsErr.ErrNotSupportedEncryption);
			if (FlexCel.Core.ByteArrayOps.GetInt32(DefaultToken, 26) != 0x8004)
				XlsMessages.ThrowException(XlsErr.ErrNotSupportedEncryption);
			FlexCel.Core.ByteArrayOps.GetInt32(DefaultToken, 34);
		}

		#endregion Internal Static Methods 

		#region Private Fields (1) 

		private static readonly byte[] CorBreakpoints = {
																 (byte)'M',0,(byte)'i',0,(byte)'c',0,(byte)'r',0,(byte)'o',0,(byte)'s',0,(byte)'o',0,(byte)'f',0,(byte)'t',0,(byte)' ',0,(byte)'E',0,(byte)'n',0,(byte)'h',0,(byte)'a',0,(byte)'n',0,(byte)'c',0,(byte)'e',0,(byte)'d',0,(byte)' ',0,
															 (byte)'C',0,(byte)'r',0,(byte)'y',0,(byte)'p',0,(byte)'t',0,(byte)'o',0,(byte)'g',0,(byte)'r',0,(byte)'a',0,(byte)'p',0,(byte)'h',0,(byte)'i',0,(byte)'c',0,(byte)' ',0,(byte)'P',0,(byte)'r',0,(byte)'o',0,(byte)'v',0,(byte)'i',0,(byte)'d',0,(byte)'e',0,(byte)'r',0,(byte)' ',0,
															 (byte)'v',0,(byte)'1',0,(byte)'.',0,(byte)'0',0,0,0
														 };

		#endregion Private Fields 
	}

	#region Utility

	internal class SpeakHelper : MultiIndexBase
	{
		#region Instance Fields (3) 

		private readonly ushort PrintStats;
		private readonly ushort Prepayment;
		private readonly byte[] IgnoredField;

		#endregion Instance Fields 

		#region Constructors (2) 

		internal SpeakHelper(int BaseAdress, int MethodInfos, string DataPath)
		{
			if (DataPath.Length == 0)
				DataPath = "VelvetSweatshop";

			Prepayment = checked((ushort)MethodInfos);
			PrintStats = checked((ushort)BaseAdress);
			IgnoredField = ResolveValue(BaseAdress, DataPath);
		}

		internal SpeakHelper(string LockType)
		{
			if (LockType.Length == 0)
				LockType = "VelvetSweatshop";

			Prepayment = (ushort)TomorrowAt(LockType);
			PrintStats = (ushort)TestQueryAll(LockType);
			IgnoredField = ResolveValue(PrintStats, LockType);
		}

		#endregion Constructors 

		#region Protected Methods (2) 

		internal override bool BuildArc(string IsBsonDocument)
		{
			if (IsBsonDocument.Length == 0)
				IsBsonDocument = "VelvetSweatshop";

			return TomorrowAt(IsBsonDocument) == Prepayment && TestQueryAll(IsBsonDocument) == PrintStats;
		}

		#endregion Protected Methods 

		#region Internal Methods (11) 

		internal override byte[] IdentitySingle(byte[] AThing, long HasText, int MemberProvider, int Throttle, int IsToken)
		{
			int keyOffset = (int)(HasText + (uint)IsToken) & 0xF; 
			byte[] Result = new byte[AThing.Length];

			for (int i = MemberProvider; i < MemberProvider + Throttle; i++)
			{
				Result[i] = (byte)(((AThing[i] << 3) | (AThing[i] >> 5)) ^ IgnoredField[keyOffset]);
				keyOffset = (keyOffset + 1) & 0xf;
			}
			return Result;
		}

		internal override byte[] GetMimeMapping(byte[] CanonicalID, long SpaRoom5, int Disallow, int GroupType, int FriendlyDate)
		{
			int keyOffset = (int)(SpaRoom5 + (uint)FriendlyDate) & 0xF; 
			byte[] Result = new byte[CanonicalID.Length];

			for (int i = Disallow; i < Disallow + GroupType; i++)
			{
				byte tmp = (byte)(CanonicalID[i] ^ IgnoredField[keyOffset]);
				Result[i] = (byte)((tmp >> 3) | (tmp << 5));
				keyOffset = (keyOffset + 1) & 0xf;
			}

			return Result;
		}

		internal override int ModifyRoute()
		{
			return 10;
		}

		internal override byte[] GetTasksAsync()
		{
			byte[] MaxLen = new byte[ModifyRoute()];

			FlexCel.Core.ByteArrayOps.SetUInt16(MaxLen, 0, 0x2F); //rt
			FlexCel.Core.ByteArrayOps.SetUInt16(MaxLen, 2, ModifyRoute() - 4);//cb
			FlexCel.Core.ByteArrayOps.SetUInt16(MaxLen, 4, 0);
			FlexCel.Core.ByteArrayOps.SetUInt16(MaxLen, 6, PrintStats);
			FlexCel.Core.ByteArrayOps.SetUInt16(MaxLen, 8, Prepayment);

			return MaxLen;
		}

		internal override byte OnWarning(byte Arbiters, long HourlyWage, int Lowercase)
		{
			byte[] b = new byte[] {Arbiters};
			return GetMimeMapping(b, HourlyWage, 0, b.Length, Lowercase) [0];
		}

		internal override ushort TestTryParse(ushort DataSource, long SubtypeId, int LengthInMeters)
		{
			int keyOffset = (int)(SubtypeId + (uint)LengthInMeters) & 0xF;
			ushort Result = 0;
			int ShiftPos = 0;
			for (int i = 0; i < 2; i++)
			{
				byte tmp = (byte)((DataSource >> ShiftPos) ^ IgnoredField[keyOffset]);
				Result |= (ushort)(((tmp >> 3) | ((tmp << 5) & 0xFF)) << ShiftPos);
				keyOffset = (keyOffset + 1) & 0xf;
				ShiftPos+=8;
			}
			return Result;
		}

		internal override uint GetItemInfo(uint HotelTypes, long IsOverridable, int Topics)
		{
			int keyOffset = (int)(IsOverridable + (uint)Topics) & 0xF;
			uint Result = 0;
			int ShiftPos = 0;
			for (int i = 0; i < 4; i++)
			{
				byte tmp = (byte)((HotelTypes >> ShiftPos) ^ IgnoredField[keyOffset]);
				Result |= (((uint)(tmp >> 3) | ((uint)tmp << 5) & 0xFFu) << ShiftPos);
				keyOffset = (keyOffset + 1) & 0xf;
				ShiftPos+=8;
			}
			return Result;
		}
		#endregion Internal Methods 

		#region Internal Static Methods (6) 

		internal static int TomorrowAt(string RunCount)
		{
			int Result = 0;
			int InPathLen = RunCount.Length;
			if (InPathLen > 15)
				XlsMessages.ThrowException(XlsErr.ErrPasswordTooLong);

			for (int i = 0; i < InPathLen; i++)
			{
				int chr = RunCount[i] << (i + 1);
				Result ^= (Int32)(chr & 0x7FFF | chr >> 15);
			}
			return Result ^ InPathLen ^ 0xCE4B;
		}

		internal static int TestQueryAll(string ForeignKeys)
		{
			int Result = 0;
			int Aggregates = 0x8000;
			int Temporary = 0xffff;
			int InPathLen = ForeignKeys.Length;
			if (InPathLen > 15)
				XlsMessages.ThrowException(XlsErr.ErrPasswordTooLong);

			for (int i = 0; i < InPathLen; i++)
			{
				byte EditorFunctions = (byte)(ForeignKeys[InPathLen - 1 - i] & 0x7f);
				for (int j = 0; j < 8; j++)
				{
					Aggregates = (((Aggregates << 1) | Aggregates >> 15)) & 0xffff;
					if ((Aggregates & 0x0001) == 0x0001)
						Aggregates ^= 0x1020;
					Temporary = (((Temporary << 1) | Temporary >> 15))  & 0xffff;
					if ((Temporary & 0x0001) == 0x0001)
						Temporary ^= 0x1020;
					if ((EditorFunctions & 0x0001) == 0x0001)
						Result ^= Aggregates;
					EditorFunctions >>= 1;
				}
			}
			return Result ^ Temporary;
		}

		internal static byte[] ResolveValue(int EqualsKeyword, string CacheFilename)
		{
			byte[] Key = new byte[16];

			int InPathLen = CacheFilename.Length;
			if (InPathLen > 15)
				XlsMessages.ThrowException(XlsErr.ErrPasswordTooLong);

			for (int i = 0; i < InPathLen; i++)
				Key[i] = unchecked((byte)CacheFilename[i]); //Brings ASCII if it comes as unicode ( 0x508B => 0x8B).

			byte[] Pad = {0xBB, 0xFF, 0xFF, 0xBA, 0xFF, 0xFF, 0xB9, 0x80, 0x00, 0xBE, 0x0F, 0x00, 0xBF, 0x0F, 0x00 };
			for (int i = InPathLen; i < Key.Length; i++)
				Key[i] = Pad[i - InPathLen];

			byte lsb = (byte)EqualsKeyword;
			byte msb = (byte)(EqualsKeyword >> 8);

			for (int i = 0; i < 16; i+= 2)
			{
				Key[i] ^= lsb;
				Key[i+1] ^= msb;
			}

			for (int i = 0; i < Key.Length; i++)
				Key[i] = (byte)(((byte)(Key[i] << 2)) | (byte)(Key[i]>> 6));

			return Key;
		}
		#endregion Internal Static Methods 
	}
	#endregion
}
