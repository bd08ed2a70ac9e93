using System;
using System.Text;
using System.Security.Cryptography;
using FlexCel.Core;

#if SQL
namespace FlexCel.XlsAdapterSql
#else
namespace FlexCel.XlsAdapter
#endif
{

	internal class XshdImport: LeafVTShape
	{
		#region Instance Fields (0) 

		protected byte[] Event7;
		protected byte[] NewInfoCard;
		protected byte[] SetterBuilder;


		#endregion Instance Fields 

		#region Constructors (2) 

		internal XshdImport()
			:base()
		{}

		internal XshdImport(byte[] ClosingBracket, byte[] ExceptionInfo, byte[] NotMapped2)
		{
			this.Event7 = ClosingBracket;
			this.NewInfoCard = ExceptionInfo;
			this.SetterBuilder = NotMapped2;
		}

		internal XshdImport(string IndentLevel, bool IsPreserveSig):this()
		{
			Random rnd = null;
			if (IsPreserveSig)
				rnd = new Random(76);

			//Salt
			Event7 = new byte[16];
			for (int i = 0; i < Event7.Length; i++)
				Event7[i] = (byte)(rnd != null ? rnd.Next(256) : CryptoRandomByte());

			//VerifierHash
			NewInfoCard = new byte[16];
			for (int i = 0; i < NewInfoCard.Length; i++)
				NewInfoCard[i] = (byte)(rnd != null ? rnd.Next(256) : CryptoRandomByte());

			DefineConstant(IndentLevel, Event7);

			//VerifierHashValue
			SetterBuilder = GetVimCatalog(NewInfoCard);
		}

		private static int CryptoRandomByte()
		{
			byte[] b = new byte[1];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) rng.GetBytes(b);
			return b[0];
		}

		#endregion Constructors 

		#region Protected Methods (3) 

		internal override bool BuildArc(string TimeRangeType)
		{
			if (TimeRangeType.Length == 0)
				TimeRangeType = "VelvetSweatshop";

			return WithModel(TimeRangeType, Event7, NewInfoCard, SetterBuilder);
		}

		private void DefineConstant(string GrocerySynonym, byte[] BTreeLocations)
		{
			byte[] Contents = CanConstruct(GrocerySynonym);
			byte[] Data = null;
			using(SyncStatus ss = new SyncStatus())
				Data = ss.AddAwaiter(Contents);
		
			int CurPos = 0;
			int buffPos = 0;
			int PosAdd = 5;

			using(SyncStatus ss = new SyncStatus())
			{
				while (CurPos != 16) 
				{
					if (64-CurPos < 5)
						PosAdd = 64-CurPos;
					Array.Copy(Data, buffPos, Contents, CurPos, PosAdd);
					CurPos += PosAdd;
					if (CurPos == 64) 
					{
						ss.NewArray(Contents, 0, 64);
						buffPos = PosAdd;
						PosAdd = 5-PosAdd;
						CurPos = 0;
					}
					else 
					{
						buffPos = 0;
						PosAdd = 5;
						Array.Copy(BTreeLocations, 0, Contents, CurPos, 16);
						CurPos += 16;
					}
				}
		
				Contents[16] = 0x80;
				for (int i = 17; i < 64; i++)
					Contents[i] = 0;

				Contents[56] = 0x80;
				Contents[57] = 0x0A;
				ss.NewArray(Contents, 0, 64);
				this.Openid = ss.TestQtz259Lw();
			}
		}

		private static byte[] CanConstruct(string BaseCodec)
		{
			if (BaseCodec.Length>15)
				XlsMessages.ThrowException(XlsErr.ErrPasswordTooLong);

			byte[] Artist = new byte[64];
			Encoding.Unicode.GetBytes(BaseCodec, 0, BaseCodec.Length, Artist, 0);

			Artist[2*BaseCodec.Length] = 0x80;
			Artist[56] = (byte)(BaseCodec.Length << 4);
			return Artist;
		}

		private bool WithModel(string Postal, byte[] SourcePath, byte[] CounterHelp, byte[] InsertSQL)
		{
			this.DefineConstant(Postal, SourcePath);
			this.TestMethodName(0, this.Openid);

			byte[] AllYear = new byte[64];
			Array.Copy(CounterHelp, 0, AllYear, 0, 16);
			HasRepeat.ResolveUrl(AllYear, 0, 16);
			
			byte[] OpposedPosition = new byte[16];
			Array.Copy(InsertSQL, 0, OpposedPosition, 0, 16);
			HasRepeat.ResolveUrl(OpposedPosition, 0, 16);

			AllYear[16] = 0x80;
			for (int i = 17; i < 64; i++)
				AllYear[i] = 0;

			AllYear[56] = 0x80;
			byte[] RealPassword;
			using(SyncStatus ss = new SyncStatus())
			{
				RealPassword = ss.AddAwaiter(AllYear);

				for (int i = 0; i < 16; i++)
					if (RealPassword[i] != OpposedPosition[i])
						return false;
			}

			return true;
		}

		private byte[] GetVimCatalog(byte[] VersionMajor)
		{
			this.TestMethodName(0, this.Openid);

			byte[] AllYear = new byte[64];
			Array.Copy(VersionMajor, 0, AllYear, 0, 16);
			HasRepeat.ResolveUrl(AllYear, 0, 16);

			AllYear[16] = 0x80;
			for (int i = 17; i < 64; i++)
				AllYear[i] = 0;

			AllYear[56] = 0x80;
			byte[] RealPassword;
			using(SyncStatus ss = new SyncStatus())
			{
				RealPassword = ss.AddAwaiter(AllYear);
				HasRepeat.ResolveUrl(RealPassword, 0, 16);
				return RealPassword;
			}
		}
		protected override void TestMethodName(uint WithException, byte[] SelectionBrush)
		{
			byte[] AllYear=new byte[64]; 
			Array.Copy(SelectionBrush, 0, AllYear, 0, 5);

			ByteArrayOps.SetUInt32(AllYear, 5, WithException);
			AllYear[9] = 0x80;
			AllYear[56] = 0x48;
			using(SyncStatus ss = new SyncStatus())
			{
				byte[] RC4Key = ss.AddAwaiter(AllYear);
				HasRepeat.SearchMulti(RC4Key, RC4Key.Length);
			}
		}
		#endregion Protected Methods 

		#region Internal Methods (1) 

		internal override int ModifyRoute()
		{
			return 58;
		}

		internal override byte[] GetTasksAsync()
		{
			byte[] MaxLen = new byte[ModifyRoute()];

			ByteArrayOps.SetUInt16(MaxLen, 0, 0x2F); //rt
			ByteArrayOps.SetUInt16(MaxLen, 2, ModifyRoute() - 4);        //cb
			ByteArrayOps.SetUInt16(MaxLen, 4, 1); //wEncryptionType
			ByteArrayOps.SetUInt16(MaxLen, 6, 1);
			ByteArrayOps.SetUInt16(MaxLen, 8, 1);

			Array.Copy(Event7, 0, MaxLen, 10, 16);
			Array.Copy(NewInfoCard, 0, MaxLen, 26, 16);
			Array.Copy(SetterBuilder, 0, MaxLen, 42, 16);

			return MaxLen;
		}

		#endregion Internal Methods 

	}
}
