/*
 * Implements RC4 CryptoAPI encryption on top of the block handling in RegexReader. One constructor
 * takes stored key size, salt and verifier data for checking a password; the other builds them
 * from a new password. PushContext serializes the 204-byte header record, and GetCref checks a
 * stored header for the only algorithm ids accepted. RunEncodeTest rekeys the cipher each time
 * RegexReader enters a new 1024-byte block.
 */
using System;



using System.Security.Cryptography;

using FlexCel.Core;
using static FlexCel.Core.FakeRegistry;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Generates a table of encryption information, according to MS-OFFCRYPTO (RC4 CryptoAPI)
	/// </summary>
	internal class Cursor: RegexReader
	{
		#region Tables
		//unicode string "Microsoft Enhanced Cryptographic Provider v1.0"
		private static readonly byte[] UserGuid = { 77, 0, 105, 0, 99, 0, 114, 0, 111, 0, 115, 0, 111, 0, 102, 0, 116, 0, 32, 0, 69, 0, 110, 0, 104, 0, 97, 0, 110, 0, 99, 0, 101, 0, 100, 0, 32, 0, 67, 0, 114, 0, 121, 0, 112, 0, 116, 0, 111, 0, 103, 0, 114, 0, 97, 0, 112, 0, 104, 0, 105, 0, 99, 0, 32, 0, 80, 0, 114, 0, 111, 0, 118, 0, 105, 0, 100, 0, 101, 0, 114, 0, 32, 0, 118, 0, 49, 0, 46, 0, 48, 0, 0, 0  };
		#endregion

		/// <summary>
		/// Salt byte count copied into the header.
		/// </summary>
		private const int Probing = 16;
		private readonly SpecificItem Aspect34;
		private readonly LeafMethodList BlendOp;
		/// <summary>
		/// Reused buffer for the block number in RunEncodeTest.
		/// </summary>
		private readonly byte[] LineTop = new byte[4];

		private Cursor()
		{
		}

		internal Cursor(int Relevant, byte[] AllRules, byte[] UrlPrefix, byte[] TheGuid1):this()
		{
			// Sizes outside 40..128 bits fall back to 40; bits become bytes by integer division,
			// so 128 gives 16 and 100 gives 12.
			int keyLen;
			if (Relevant < 40 || Relevant > 128)
				keyLen = 40;
			else 
				keyLen = Relevant;
			
			BlendOp = new RecType(AllRules, keyLen / 8);
			Aspect34 = new SpecificItem(UrlPrefix, TheGuid1);
		}

        internal override bool NotOutputJson3(string SkipLockedRows)
        {
            if (SkipLockedRows.Length == 0)
                SkipLockedRows = "VelvetSweatshop";
            return InsertReadable(SkipLockedRows);
        }

        internal Cursor(string RecreateState, bool InternalTcpIp)
            : this()
        {
            const int saltLen = 16;
            // The password is applied to the fresh 16-byte salt before the verifier data is built
            // from that same object.
            BlendOp = new RecType(CanvasRenderer.CreateRelease(saltLen), saltLen);
            TSheetWindowView.GetUserState(RecreateState, BlendOp);
            Aspect34 = new SpecificItem(BlendOp);
        }

		internal override int TestInteger()
		{
			return 204;
		}

		internal override byte[] PushContext()
		{
			byte[] ret = new byte[TestInteger()];

			TestArgb(ret, 0, 0x002F); //Record id
			TestArgb(ret, 2, TestInteger() - 4); //Record size
			TestArgb(ret, 4, 1); //Encryption type
			TestArgb(ret, 6, 4); //Major version
			TestArgb(ret, 8, 2); //Minor version

			// The same flag value also opens the header below.
			int flags = 4;
			Test3655Case4(ret, 10, flags); //Flags
			// 126 spans offset 18 to the end of the CSP name: six 4-byte fields, 8 reserved bytes
			// and the 94-byte name.
			Test3655Case4(ret, 14, 126); //Header size

			int pos = 18;

			Test3655Case4(ret, pos, flags); //Flags
			pos += 4;

			// Skipped fields stay zero in the new array.
			pos += 4; //SizeExtra

			Test3655Case4(ret, pos, 0x6801); //AlgId (RC4)
			pos += 4;

			Test3655Case4(ret, pos, 0x8004); //AlgIdHash (SHA1)
			pos += 4;

			Test3655Case4(ret, pos, 128); //KeyBits
			pos += 4;

			Test3655Case4(ret, pos, 1); //Provider Type
			pos += 4;

			pos += 8;//Reserved1 and Reserved2

			//CSP Name
			Array.Copy(UserGuid, 0, ret, pos, UserGuid.Length);
			pos += UserGuid.Length;

			Test3655Case4(ret, pos, 16); //SaltSize
			pos += 4;

			Array.Copy(BlendOp.ScrollInfo, 0, ret, pos, Probing); //Salt
			pos += Probing;

			Array.Copy(Aspect34.FactoryLock, 0, ret, pos, Aspect34.FactoryLock.Length); //Verifier
			pos += Aspect34.FactoryLock.Length;

			//Verifier Hash.
			Test3655Case4(ret, pos, 20); //VerifierHashSize
			pos += 4;
			Array.Copy(Aspect34.UserToken, 0, ret, pos, 20); 
			pos += 20;

			// The total reaches 204 only if the verifier is 16 bytes long.
			if (pos != TestInteger())
				FlxMessages.ThrowException(FlxErr.ErrInternal);
			return ret;
		}

		private bool InsertReadable(string ChildNode)
		{
		    // Checks the candidate against the stored verifier data, using the key state in
		    // BlendOp.
		    return Aspect34.ReflectCoord(ChildNode, null, BlendOp, 0);
		}

		protected override void RunEncodeTest(uint Following, byte[] DoubleN)
		{
			// BlendOp mixes the block number into its state, and PositionStack is then restarted
			// from two of its values, so the following bytes use this block's key.
			Test3655Case4(LineTop, 0, Following);

			BlendOp.UpdateByMask(LineTop, null);

			PositionStack.EmitLong(BlendOp.SpriteList, BlendOp.TreeNodes);
		}

		/// <summary>
		/// The offsets are 4 lower than those in PushContext, so the buffer starts after the record
		/// id and length. Flags masked with 0x34 must equal 0x04, and the algorithm and hash ids
		/// must match the values PushContext writes.
		/// </summary>
		internal static void GetCref(byte[] UnderlyingList)
		{
			//"Flags"
			if ((TestMapUInt16(UnderlyingList, 6 + 8) & 0x34) != 0x04)
				InputArg.TransformUri(XlsErr.ErrNotSupportedEncryption);

			//"Agalgid (4 bytes)"
			if ((GetSentences3(UnderlyingList, 6 + 16) ) != 0x6801)
				InputArg.TransformUri(XlsErr.ErrNotSupportedEncryption);

			//"Aghash (4 bytes)"
			if ((GetSentences3(UnderlyingList, 6 + 20) ) != 0x8004)
				InputArg.TransformUri(XlsErr.ErrNotSupportedEncryption);

			//"dwProviderType (4 bytes)"
            GetSentences3(UnderlyingList, 6 + 28);
		} 
	}
}
