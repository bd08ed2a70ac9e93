/*
 * Implements RC4 password protection keyed through MD5, using a 16-byte salt (Locations), a
 * 16-byte verifier (Prelude) and its encrypted hash (TheHttpWriter). ParseTwoGate turns the
 * password and salt into Initial. The first five bytes of Initial plus a block number give each
 * block's key in TestQueryNin. The password constructor generates the salt and verifier and
 * computes the hash. CharTest1 rederives the key and checks the stored hash, and CollectNodes
 * writes all three arrays into a 58-byte record.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsCrypto
{
	internal class CV_Column: TRc4BlockCipher
	{
		#region Variables
		protected byte[] Locations;
		protected byte[] Prelude;
		protected byte[] TheHttpWriter;
		#endregion

		#region Instance Methods
		internal CV_Column() { }
		internal CV_Column(byte[] locations, byte[] prelude, byte[] originalVeriferHash)
		{
			this.Locations = locations;
			this.Prelude = prelude;
			this.TheHttpWriter = originalVeriferHash;
		}

		internal CV_Column(string password, bool constantRandom)
			: this()
		{
			Random rand = null;
			// A fixed seed makes the salt and verifier repeatable. Without it, each byte comes
			// from the system cryptographic generator.
			if (constantRandom) rand = new Random(76);
			Locations = new byte[16];
			for (int i = 0; i < 16; i++)
			{
				Locations[i] = checked((byte)NextRandomByte(rand));
			}

			Prelude = new byte[16];
			for (int i = 0; i < 16; i++)
			{
				Prelude[i] = checked((byte)NextRandomByte(rand));
			}

			ParseTwoGate(password, Locations);
			TheHttpWriter = AddOrderBy(Prelude);
		}

		internal override bool CharTest1(string password)
		{
			// An empty password is checked as a fixed built-in password instead.
			if (password.Length == 0) password = "VelvetSweatshop";
			return SetReadRoles(password, Locations, Prelude, TheHttpWriter);
		}
		#endregion

		#region Private Methods
		private static int NextRandomByte(Random rand)
		{
			if (rand != null) return rand.Next(256);
			byte[] b = new byte[1];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) rng.GetBytes(b);
			return b[0];
		}

		private void ParseTwoGate(string password, byte[] salt)
		{
			byte[] baseData = PushNS(password);

			byte[] baseCopy = null;
			using (TMd5 digest = new TMd5())
			{
				baseCopy = digest.SaveState(baseData);
			}

			int chunk;
			int fromSalt;
			int toSalt;
			chunk = 0;
			fromSalt = 0;
			toSalt = 5;

			using (TMd5 digest = new TMd5())
			{
				// Feeds MD5 sixteen copies of the first five hash bytes, each followed by the
				// salt: 21 bytes apiece, 336 in all, in 64-byte blocks. A 5-byte copy that crosses
				// a block end is split and its rest carried over. Since 336 is five blocks plus 16
				// bytes, the loop stops with chunk at 16. The salt copies start at 5, 26, 47, 4,
				// and so on down to 0, so none crosses a block end.
				while (chunk != 16)
				{
					if (64 - chunk < 5) toSalt = 64 - chunk;
					Array.Copy(baseCopy, fromSalt, baseData, chunk, toSalt);
					chunk += toSalt;

					if (chunk == 64)
					{
						digest.WriteBody(baseData, 0, 64);
						fromSalt = toSalt;
						toSalt = 5 - toSalt;
						chunk = 0;
					}
					else
					{
						fromSalt = 0;
						toSalt = 5;

						Array.Copy(salt, 0, baseData, chunk, 16);
						chunk += 16;
					}
				}

				// Pads the final block by hand: 0x80 after the data, and the bit length 0x0a80 =
				// 2688 = 336 * 8 at offset 56.
				baseData[16] = 0x80;
				for (int i = 17; i < 64; i++)
					baseData[i] = 0x00;

				baseData[56] = 0x80;
				baseData[57] = 0x0a;

				digest.WriteBody(baseData, 0, 64);
				Initial = digest.PortInUse();
			}
		}

		private static byte[] PushNS(string password)
		{
			// The UTF-16 password plus the 0x80 marker must fit before the length field, which
			// allows at most 15 characters. tmp[56] holds the bit length; for example, 4
			// characters give 64.
			if (password.Length > 15)
                FlexCel.XlsAdapter.XlsMessages.ThrowException(FlexCel.XlsAdapter.XlsErr.ErrPasswordTooLong);

            byte[] tmp = new byte[64];

			Encoding.Unicode.GetBytes(password, 0, password.Length, tmp, 0);
			tmp[2 * password.Length] = 0x80;
			tmp[56] = (byte)(password.Length << 4);
			return tmp;
		}

        private bool SetReadRoles(string password, byte[] salt, byte[] prelude, byte[] originalVeriferHash)
		{
			ParseTwoGate(password, salt);
			TestQueryNin(0, Initial);

			byte[] lastDerived = new byte[64];
			// The verifier and then its hash are decrypted from one continuous keystream, so this
			// order must match AddOrderBy.
			Array.Copy(prelude, 0, lastDerived, 0, 16);
			FoldManager.StartPlugins(lastDerived, 0, 16);

			byte[] verifierInputHashArray = new byte[16];
			Array.Copy(originalVeriferHash, 0, verifierInputHashArray, 0, 16);
			FoldManager.StartPlugins(verifierInputHashArray, 0, 16);

			lastDerived[16] = 0x80;
			for (int i = 17; i < 64; i++)
				lastDerived[i] = 0x00;
			// Standard one-block MD5 padding for 16 bytes of data, whose bit length is 128 = 0x80.
			lastDerived[56] = 0x80;

			using (TMd5 digest = new TMd5())
			{
				byte[] origHash = digest.SaveState(lastDerived);
				for (int i = 0; i < 16; i++)
				{
					if (origHash[i] != verifierInputHashArray[i])
					{
						return false;
					}
				}

			}

			return true;
		}
     
		private byte[] AddOrderBy(byte[] verifier)
		{
			// Hashes the RC4-transformed copy of the verifier, then encrypts the hash with the
			// continuing keystream. Prelude itself stays unchanged, so CharTest1 can recompute the
			// same hash from it.
			TestQueryNin(0, Initial);

			byte[] lastDerived = new byte[64];
			Array.Copy(verifier, 0, lastDerived, 0, 16);
			FoldManager.StartPlugins(lastDerived, 0, 16);

			lastDerived[16] = 0x80;
			for (int i = 17; i < 64; i++)
				lastDerived[i] = 0x00;
			lastDerived[56] = 0x80;

			using (TMd5 digest = new TMd5())
			{
				byte[] origHash = digest.SaveState(lastDerived);

				FoldManager.StartPlugins(origHash, 0, 16);
				return origHash;
			}
		}

		protected override void TestQueryNin(uint block, byte[] initial)
		{
			// The key input is 5 bytes of Initial plus the 4-byte block number, padded as one MD5
			// block with a bit length of 0x48 = 72. The 16-byte digest keys FoldManager for that
			// block.
			byte[] key = new byte[64];
			Array.Copy(initial, 0, key, 0, 5);

			ByteArrayConverter.SetUInt32(key, 5, block);

			key[9] = 0x80;
			key[56] = 0x48;

			using (TMd5 digest = new TMd5())
			{
				byte[] intKey = digest.SaveState(key);
				FoldManager.MatchString(intKey, intKey.Length);
			}
		}
		#endregion

		#region Save Password
		internal override int BuildMessage()
		{
			return 58;
		}
        internal override byte[] CollectNodes()
        {
            byte[] ret = new byte[this.BuildMessage()];
            // Layout: id 0x002F, body length 54, three words of 1, then the salt at 10, the
            // verifier at 26 and the hash at 42, ending at 58.
            ByteArrayConverter.SetUInt16(ret, 0, 0x002F);
            ByteArrayConverter.SetUInt16(ret, 2, this.BuildMessage() - 4);

            ByteArrayConverter.SetUInt16(ret, 4, 1);
            ByteArrayConverter.SetUInt16(ret, 6, 1);
            ByteArrayConverter.SetUInt16(ret, 8, 1);
            Array.Copy(this.Locations, 0, ret, 10, 16);
            Array.Copy(this.Prelude, 0, ret, 26, 16);
            Array.Copy(this.TheHttpWriter, 0, ret, 42, 16);

            return ret;
        }

        #endregion
    }
}
