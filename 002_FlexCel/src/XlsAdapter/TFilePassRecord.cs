using System;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The FILEPASS record of an encrypted xls file. Its data names the cipher of the records that
	/// follow it and holds what is needed to check a password: XOR obfuscation (key and verifier),
	/// RC4 (salt, encrypted verifier and its hash) or RC4 with the CryptoAPI key derivation (key
	/// size, salt, encrypted verifier and its hash). Files of Excel 5 and 95 hold only the XOR key
	/// and verifier, without the encryption type in front.
	/// </summary>
	internal sealed class TFilePassRecord : TXlsRecord
	{
		#region Variables
		private readonly bool Biff5;
		#endregion

		#region Constructors
		/// <summary>
		/// The record as read from the stream. biff5 is true for the record of an Excel 5 or 95 file.
		/// </summary>
		internal TFilePassRecord(int id, byte[] data, bool biff5, TContinueRecord continuation)
			: base(id, data, continuation)
		{
			Biff5 = biff5;
		}
		#endregion

		#region Cipher
		/// <summary>
		/// Returns the cipher that the record describes. The XOR cipher is keyed from the password here;
		/// the RC4 ciphers take the password when it is checked (<see cref="SentinelType.CharTest1"/>).
		/// </summary>
		internal SentinelType GetDiagnostics(string password)
		{
			if (Biff5) return new EFunction(GenericEnum(0), GenericEnum(2), password);

			switch (GenericEnum(0))
			{
				case 0:
					return new EFunction(GenericEnum(2), GenericEnum(4), password);

				case 1:
					int major = GenericEnum(2);
					if (major == 1) return new FlexCel.XlsCrypto.CV_Column(Bytes(6, 16), Bytes(22, 16), Bytes(38, 16));
					if (major >= 2 && major <= 4) return CryptoApiCipher();
					break;
			}

			XlsMessages.ThrowException(XlsErr.ErrNotSupportedEncryption);
			return null;
		}

		/// <summary>
		/// Reads an RC4 CryptoAPI header: flags and header size at offset 6, the header (whose key size
		/// is its fifth 32-bit value) at offset 14, then the verifier: salt size, salt, encrypted
		/// verifier, verifier hash size and encrypted verifier hash.
		/// </summary>
		private SentinelType CryptoApiCipher()
		{
			const int HeaderStart = 14;
			int headerSize = BitConverter.ToInt32(RecordData, 10);
			int keySize = BitConverter.ToInt32(RecordData, HeaderStart + 16);

			int pos = HeaderStart + headerSize;
			int saltSize = BitConverter.ToInt32(RecordData, pos);
			pos += 4;
			byte[] salt = Bytes(pos, saltSize);
			pos += saltSize;
			byte[] verifier = Bytes(pos, 16);
			pos += 16;
			int hashSize = BitConverter.ToInt32(RecordData, pos);
			pos += 4;
			byte[] verifierHash = Bytes(pos, hashSize);

			return new FacebookClient(keySize, salt, verifier, verifierHash);
		}

		private byte[] Bytes(int start, int count)
		{
			byte[] result = new byte[count];
			Array.Copy(RecordData, start, result, 0, count);
			return result;
		}
		#endregion
	}
}
