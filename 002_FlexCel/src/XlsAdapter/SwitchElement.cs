using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The stream an xlsx package is written to when the workbook has an open password. The package is
	/// kept in memory while it is written; when the stream is disposed it is encrypted with agile
	/// encryption (MS-OFFCRYPTO: AES-256 in CBC mode, SHA-512, the key derived from the password) and
	/// written to the destination as a compound file with the EncryptionInfo and EncryptedPackage streams,
	/// the form that <see cref="UninstallHost"/> reads back.
	/// </summary>
	internal sealed class SwitchElement : Stream
	{
		#region Constants
		private const int SegmentLength = 4096;
		private const int SaltSize = 16;
		private const int BlockSize = 16;
		private const int KeyBits = 256;
		private const int HashSize = 64;
		private const int SpinCount = 100000;

		private static readonly byte[] VerifierHashInputBlockKey = { 0xfe, 0xa7, 0xd2, 0x76, 0x3b, 0x4b, 0x9e, 0x79 };
		private static readonly byte[] VerifierHashValueBlockKey = { 0xd7, 0xaa, 0x0f, 0x6d, 0x30, 0x61, 0x34, 0x4e };
		private static readonly byte[] KeyValueBlockKey = { 0x14, 0x6e, 0x0b, 0xe7, 0xab, 0xac, 0xd0, 0xd6 };
		private static readonly byte[] HmacKeyBlockKey = { 0x5f, 0xb2, 0xad, 0x01, 0x0c, 0xb9, 0xe1, 0xf6 };
		private static readonly byte[] HmacValueBlockKey = { 0xa0, 0x67, 0x7f, 0x02, 0xb2, 0x2c, 0x84, 0x33 };

		private const string PasswordKeyEncryptorUri = "http://schemas.microsoft.com/office/2006/keyEncryptor/password";
		#endregion

		#region Fields
		private readonly Stream Destination;
		private readonly string Password;
		private MemoryStream Package;
		#endregion

		#region Constructors
		/// <summary>
		/// A stream that writes the package it receives, encrypted with the open password of protection,
		/// to destination when it is disposed. destination stays open.
		/// </summary>
		internal SwitchElement(Stream destination, TProtection protection)
		{
			Destination = destination;
			Password = protection.OpenPassword;
			Package = new MemoryStream();
		}
		#endregion

		#region Stream
		public override bool CanRead { get { return Package != null; } }
		public override bool CanSeek { get { return Package != null; } }
		public override bool CanWrite { get { return Package != null; } }
		public override long Length { get { return OpenPackage.Length; } }

		public override long Position
		{
			get { return OpenPackage.Position; }
			set { OpenPackage.Position = value; }
		}

		public override void Flush()
		{
			OpenPackage.Flush();
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			return OpenPackage.Read(buffer, offset, count);
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			return OpenPackage.Seek(offset, origin);
		}

		public override void SetLength(long value)
		{
			OpenPackage.SetLength(value);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			OpenPackage.Write(buffer, offset, count);
		}

		private MemoryStream OpenPackage
		{
			get
			{
				if (Package == null) throw new ObjectDisposedException(GetType().Name);
				return Package;
			}
		}

		/// <summary>
		/// Encrypts the package written and writes the compound file to the destination, once.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing && Package != null)
				{
					byte[] plain = Package.ToArray();
					Package.Dispose();
					Package = null;
					WriteEncrypted(plain);
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
		#endregion

		#region Encryption
		private void WriteEncrypted(byte[] plain)
		{
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
			using (SHA512 sha = SHA512.Create())
			using (Aes aes = Aes.Create())
			{
				aes.Mode = CipherMode.CBC;
				aes.Padding = PaddingMode.None;
				aes.KeySize = KeyBits;
				aes.BlockSize = BlockSize * 8;

				byte[] keyDataSalt = Random(rng, SaltSize);
				byte[] passwordSalt = Random(rng, SaltSize);
				byte[] packageKey = Random(rng, KeyBits / 8);
				byte[] verifierInput = Random(rng, SaltSize);
				byte[] hmacKey = Random(rng, HashSize);

				byte[] encryptedPackage = EncryptPackage(aes, sha, packageKey, keyDataSalt, plain);

				// The password gives the key that encrypts the verifier and the package key.
				byte[] passwordHash = PasswordHash(sha, passwordSalt, Password ?? string.Empty);
				byte[] encryptedVerifierInput = Encrypt(aes, PasswordKey(sha, passwordHash, VerifierHashInputBlockKey), passwordSalt, verifierInput);
				byte[] encryptedVerifierValue = Encrypt(aes, PasswordKey(sha, passwordHash, VerifierHashValueBlockKey), passwordSalt, sha.ComputeHash(verifierInput));
				byte[] encryptedKeyValue = Encrypt(aes, PasswordKey(sha, passwordHash, KeyValueBlockKey), passwordSalt, packageKey);

				// The integrity of the encrypted package: an HMAC over the whole stream, with a key that
				// the package key encrypts.
				byte[] hmacValue;
				using (HMACSHA512 hmac = new HMACSHA512(hmacKey))
				{
					hmacValue = hmac.ComputeHash(encryptedPackage);
				}
				byte[] encryptedHmacKey = Encrypt(aes, packageKey, BlockIV(sha, keyDataSalt, HmacKeyBlockKey), hmacKey);
				byte[] encryptedHmacValue = Encrypt(aes, packageKey, BlockIV(sha, keyDataSalt, HmacValueBlockKey), hmacValue);

				byte[] info = EncryptionInfo(keyDataSalt, passwordSalt, encryptedVerifierInput, encryptedVerifierValue, encryptedKeyValue, encryptedHmacKey, encryptedHmacValue);

				CompoundFileWriter.Write(Destination, new KeyValuePair<string, byte[]>[]
				{
					new KeyValuePair<string, byte[]>("EncryptionInfo", info),
					new KeyValuePair<string, byte[]>("EncryptedPackage", encryptedPackage)
				});
			}
		}

		private static byte[] Random(RandomNumberGenerator rng, int count)
		{
			byte[] Result = new byte[count];
			rng.GetBytes(Result);
			return Result;
		}

		/// <summary>
		/// The EncryptedPackage stream: the length of the package, then each 4096-byte segment encrypted on
		/// its own with the package key and an IV made from the salt and the segment number. The last
		/// segment is padded with zeros to a whole block.
		/// </summary>
		private static byte[] EncryptPackage(Aes aes, SHA512 sha, byte[] key, byte[] keyDataSalt, byte[] plain)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				ms.Write(BitConverter.GetBytes((long)plain.Length), 0, 8);
				int segment = 0;
				for (int start = 0; start < plain.Length; start += SegmentLength)
				{
					int count = Math.Min(SegmentLength, plain.Length - start);
					byte[] data = new byte[count];
					Array.Copy(plain, start, data, 0, count);
					byte[] encrypted = Encrypt(aes, key, BlockIV(sha, keyDataSalt, BitConverter.GetBytes(segment)), data);
					ms.Write(encrypted, 0, encrypted.Length);
					segment++;
				}
				return ms.ToArray();
			}
		}

		/// <summary>
		/// Encrypts data padded with zeros to a whole number of blocks.
		/// </summary>
		private static byte[] Encrypt(Aes aes, byte[] key, byte[] iv, byte[] data)
		{
			int length = (data.Length + BlockSize - 1) / BlockSize * BlockSize;
			byte[] padded = new byte[length];
			Array.Copy(data, padded, data.Length);
			using (ICryptoTransform t = aes.CreateEncryptor(key, iv))
			{
				return t.TransformFinalBlock(padded, 0, padded.Length);
			}
		}

		/// <summary>
		/// The hash of the salt and the password, hashed again spinCount times with the iteration number
		/// before it.
		/// </summary>
		private static byte[] PasswordHash(SHA512 sha, byte[] salt, string password)
		{
			byte[] hash = sha.ComputeHash(Concat(salt, Encoding.Unicode.GetBytes(password)));
			for (int i = 0; i < SpinCount; i++)
			{
				hash = sha.ComputeHash(Concat(BitConverter.GetBytes(i), hash));
			}
			return hash;
		}

		/// <summary>
		/// The key for one use of the password: the password hash hashed with the block key of that use,
		/// cut (or padded with 0x36) to the key size.
		/// </summary>
		private static byte[] PasswordKey(SHA512 sha, byte[] passwordHash, byte[] blockKey)
		{
			return FitTo(sha.ComputeHash(Concat(passwordHash, blockKey)), KeyBits / 8, 0x36);
		}

		private static byte[] BlockIV(SHA512 sha, byte[] salt, byte[] blockKey)
		{
			return FitTo(sha.ComputeHash(Concat(salt, blockKey)), BlockSize, 0x36);
		}

		private static byte[] FitTo(byte[] data, int length, byte pad)
		{
			byte[] Result = new byte[length];
			for (int i = 0; i < length; i++) Result[i] = i < data.Length ? data[i] : pad;
			return Result;
		}

		private static byte[] Concat(byte[] a, byte[] b)
		{
			byte[] Result = new byte[a.Length + b.Length];
			Array.Copy(a, Result, a.Length);
			Array.Copy(b, 0, Result, a.Length, b.Length);
			return Result;
		}

		/// <summary>
		/// The EncryptionInfo stream of agile encryption: version 4.4, the reserved flags 0x40, and the
		/// XML descriptor in the element order the reader expects.
		/// </summary>
		private static byte[] EncryptionInfo(byte[] keyDataSalt, byte[] passwordSalt, byte[] verifierInput, byte[] verifierValue, byte[] keyValue, byte[] hmacKey, byte[] hmacValue)
		{
			string cipher = string.Format(CultureInfo.InvariantCulture,
				"blockSize=\"{0}\" keyBits=\"{1}\" hashSize=\"{2}\" cipherAlgorithm=\"AES\" cipherChaining=\"ChainingModeCBC\" hashAlgorithm=\"SHA512\"",
				BlockSize, KeyBits, HashSize);

			StringBuilder xml = new StringBuilder();
			xml.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\r\n");
			xml.Append("<encryption xmlns=\"http://schemas.microsoft.com/office/2006/encryption\" xmlns:p=\"").Append(PasswordKeyEncryptorUri).Append("\">");
			xml.Append("<keyData saltSize=\"").Append(SaltSize.ToString(CultureInfo.InvariantCulture)).Append("\" ").Append(cipher)
				.Append(" saltValue=\"").Append(Convert.ToBase64String(keyDataSalt)).Append("\"/>");
			xml.Append("<dataIntegrity encryptedHmacKey=\"").Append(Convert.ToBase64String(hmacKey))
				.Append("\" encryptedHmacValue=\"").Append(Convert.ToBase64String(hmacValue)).Append("\"/>");
			xml.Append("<keyEncryptors><keyEncryptor uri=\"").Append(PasswordKeyEncryptorUri).Append("\">");
			xml.Append("<p:encryptedKey spinCount=\"").Append(SpinCount.ToString(CultureInfo.InvariantCulture))
				.Append("\" saltSize=\"").Append(SaltSize.ToString(CultureInfo.InvariantCulture)).Append("\" ").Append(cipher)
				.Append(" saltValue=\"").Append(Convert.ToBase64String(passwordSalt))
				.Append("\" encryptedVerifierHashInput=\"").Append(Convert.ToBase64String(verifierInput))
				.Append("\" encryptedVerifierHashValue=\"").Append(Convert.ToBase64String(verifierValue))
				.Append("\" encryptedKeyValue=\"").Append(Convert.ToBase64String(keyValue)).Append("\"/>");
			xml.Append("</keyEncryptor></keyEncryptors></encryption>");

			byte[] text = Encoding.UTF8.GetBytes(xml.ToString());
			byte[] Result = new byte[8 + text.Length];
			Result[0] = 4;
			Result[2] = 4;
			Result[4] = 0x40;
			Array.Copy(text, 0, Result, 8, text.Length);
			return Result;
		}
		#endregion

		#region Compound file
		/// <summary>
		/// Writes a compound file (version 3, 512-byte sectors) whose root holds the given streams: those
		/// shorter than 4096 bytes in the mini stream, the others in sectors of their own.
		/// </summary>
		private static class CompoundFileWriter
		{
			private const int SectorSize = 512;
			private const int MiniSectorSize = 64;
			private const int MiniStreamCutoff = 4096;
			private const int EntriesPerSector = SectorSize / 4;
			private const int HeaderFatEntries = 109;
			private const uint FreeSector = 0xFFFFFFFF;
			private const uint EndOfChain = 0xFFFFFFFE;
			private const uint FatSector = 0xFFFFFFFD;
			private const uint DifatSector = 0xFFFFFFFC;
			private const uint NoStream = 0xFFFFFFFF;

			internal static void Write(Stream output, KeyValuePair<string, byte[]>[] streams)
			{
				List<uint> fat = new List<uint>();
				List<uint> miniFat = new List<uint>();
				MemoryStream miniStream = new MemoryStream();
				uint[] start = new uint[streams.Length];

				// The small streams go to the mini stream, 64 bytes a mini sector.
				for (int i = 0; i < streams.Length; i++)
				{
					byte[] data = streams[i].Value;
					if (data.Length >= MiniStreamCutoff) continue;
					int count = Sectors(data.Length, MiniSectorSize);
					start[i] = count == 0 ? EndOfChain : (uint)miniFat.Count;
					Chain(miniFat, count);
					miniStream.Write(data, 0, data.Length);
					miniStream.Write(new byte[count * MiniSectorSize - data.Length], 0, count * MiniSectorSize - data.Length);
				}

				byte[] mini = miniStream.ToArray();
				uint miniStart = Allocate(fat, Sectors(mini.Length, SectorSize));
				uint miniFatStart = Allocate(fat, Sectors(miniFat.Count * 4, SectorSize));
				int miniFatSectors = Sectors(miniFat.Count * 4, SectorSize);
				int directorySectors = Sectors((streams.Length + 1) * 128, SectorSize);
				uint directoryStart = Allocate(fat, directorySectors);
				for (int i = 0; i < streams.Length; i++)
				{
					if (streams[i].Value.Length >= MiniStreamCutoff) start[i] = Allocate(fat, Sectors(streams[i].Value.Length, SectorSize));
				}

				// The allocation table covers itself and the sectors that list its sectors.
				int fatSectors = 0;
				int difatSectors = 0;
				while (true)
				{
					int total = fat.Count + fatSectors + difatSectors;
					int neededFat = Sectors(total, EntriesPerSector);
					int neededDifat = neededFat > HeaderFatEntries ? Sectors(neededFat - HeaderFatEntries, EntriesPerSector - 1) : 0;
					if (neededFat == fatSectors && neededDifat == difatSectors) break;
					fatSectors = neededFat;
					difatSectors = neededDifat;
				}
				int firstFat = fat.Count;
				for (int i = 0; i < fatSectors; i++) fat.Add(FatSector);
				int firstDifat = fat.Count;
				for (int i = 0; i < difatSectors; i++) fat.Add(DifatSector);
				while (fat.Count % EntriesPerSector != 0) fat.Add(FreeSector);

				byte[] header = new byte[SectorSize];
				byte[] signature = { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 };
				Array.Copy(signature, header, signature.Length);
				PutUInt16(header, 24, 0x003E);
				PutUInt16(header, 26, 0x0003);
				PutUInt16(header, 28, 0xFFFE);
				PutUInt16(header, 30, 9);
				PutUInt16(header, 32, 6);
				PutUInt32(header, 44, (uint)fatSectors);
				PutUInt32(header, 48, directoryStart);
				PutUInt32(header, 56, MiniStreamCutoff);
				PutUInt32(header, 60, miniFatSectors == 0 ? EndOfChain : miniFatStart);
				PutUInt32(header, 64, (uint)miniFatSectors);
				PutUInt32(header, 68, difatSectors == 0 ? EndOfChain : (uint)firstDifat);
				PutUInt32(header, 72, (uint)difatSectors);
				for (int i = 0; i < HeaderFatEntries; i++) PutUInt32(header, 76 + 4 * i, i < fatSectors ? (uint)(firstFat + i) : FreeSector);
				output.Write(header, 0, header.Length);

				WriteSectors(output, mini);
				WriteSectors(output, Entries(miniFat, FreeSector));
				WriteSectors(output, Directory(streams, start, miniStart, mini.Length, directorySectors));
				for (int i = 0; i < streams.Length; i++)
				{
					if (streams[i].Value.Length >= MiniStreamCutoff) WriteSectors(output, streams[i].Value);
				}
				WriteSectors(output, Entries(fat, FreeSector));

				// The sectors that list the allocation table sectors after the first 109, each ending with
				// the next one.
				for (int d = 0; d < difatSectors; d++)
				{
					byte[] sector = new byte[SectorSize];
					for (int i = 0; i < EntriesPerSector - 1; i++)
					{
						int fatIndex = HeaderFatEntries + d * (EntriesPerSector - 1) + i;
						PutUInt32(sector, 4 * i, fatIndex < fatSectors ? (uint)(firstFat + fatIndex) : FreeSector);
					}
					PutUInt32(sector, SectorSize - 4, d + 1 < difatSectors ? (uint)(firstDifat + d + 1) : EndOfChain);
					output.Write(sector, 0, sector.Length);
				}
			}

			/// <summary>
			/// The directory: the root entry, which holds the mini stream, and one entry for each stream.
			/// The streams are the children of the root, as a tree ordered by name length and then by name:
			/// the first stream is the top and the others hang to its left or right in that order.
			/// </summary>
			private static byte[] Directory(KeyValuePair<string, byte[]>[] streams, uint[] start, uint miniStart, int miniLength, int sectors)
			{
				byte[] Result = new byte[sectors * SectorSize];
				int count = streams.Length + 1;
				for (int i = count; i < Result.Length / 128; i++) EmptyEntry(Result, i);

				Entry(Result, 0, "Root Entry", 5, 1, NoStream, NoStream, streams.Length > 0 ? 1u : NoStream, miniLength == 0 ? EndOfChain : miniStart, miniLength);
				uint[] left = new uint[streams.Length];
				uint[] right = new uint[streams.Length];
				for (int i = 0; i < streams.Length; i++) { left[i] = NoStream; right[i] = NoStream; }
				for (int i = 1; i < streams.Length; i++)
				{
					int node = 0;
					while (true)
					{
						bool less = Compare(streams[i].Key, streams[node].Key) < 0;
						uint next = less ? left[node] : right[node];
						if (next == NoStream)
						{
							if (less) left[node] = (uint)(i + 1); else right[node] = (uint)(i + 1);
							break;
						}
						node = (int)next - 1;
					}
				}
				for (int i = 0; i < streams.Length; i++)
				{
					// The top of the tree is black and the others red, which keeps a tree of two or
					// three streams balanced.
					Entry(Result, i + 1, streams[i].Key, 2, (byte)(i == 0 ? 1 : 0), left[i], right[i], NoStream, start[i], streams[i].Value.Length);
				}
				return Result;
			}

			private static int Compare(string a, string b)
			{
				if (a.Length != b.Length) return a.Length.CompareTo(b.Length);
				return string.CompareOrdinal(a.ToUpperInvariant(), b.ToUpperInvariant());
			}

			private static void Entry(byte[] data, int index, string name, byte type, byte color, uint left, uint right, uint child, uint start, long size)
			{
				int pos = index * 128;
				byte[] chars = Encoding.Unicode.GetBytes(name);
				Array.Copy(chars, 0, data, pos, chars.Length);
				PutUInt16(data, pos + 64, chars.Length + 2);
				data[pos + 66] = type;
				data[pos + 67] = color;
				PutUInt32(data, pos + 68, left);
				PutUInt32(data, pos + 72, right);
				PutUInt32(data, pos + 76, child);
				PutUInt32(data, pos + 116, start);
				PutUInt32(data, pos + 120, (uint)size);
			}

			private static void EmptyEntry(byte[] data, int index)
			{
				int pos = index * 128;
				PutUInt32(data, pos + 68, NoStream);
				PutUInt32(data, pos + 72, NoStream);
				PutUInt32(data, pos + 76, NoStream);
			}

			private static int Sectors(int length, int sectorSize)
			{
				return (length + sectorSize - 1) / sectorSize;
			}

			/// <summary>
			/// Adds a chain of count sectors at the end of the table and returns its first sector.
			/// </summary>
			private static uint Allocate(List<uint> table, int count)
			{
				uint first = count == 0 ? EndOfChain : (uint)table.Count;
				Chain(table, count);
				return first;
			}

			private static void Chain(List<uint> table, int count)
			{
				int first = table.Count;
				for (int i = 0; i < count; i++) table.Add(i == count - 1 ? EndOfChain : (uint)(first + i + 1));
			}

			private static byte[] Entries(List<uint> table, uint fill)
			{
				int count = Sectors(table.Count * 4, SectorSize) * EntriesPerSector;
				byte[] Result = new byte[count * 4];
				for (int i = 0; i < count; i++) PutUInt32(Result, 4 * i, i < table.Count ? table[i] : fill);
				return Result;
			}

			private static void WriteSectors(Stream output, byte[] data)
			{
				output.Write(data, 0, data.Length);
				int rest = Sectors(data.Length, SectorSize) * SectorSize - data.Length;
				if (rest > 0) output.Write(new byte[rest], 0, rest);
			}

			private static void PutUInt16(byte[] data, int pos, int value)
			{
				data[pos] = (byte)value;
				data[pos + 1] = (byte)(value >> 8);
			}

			private static void PutUInt32(byte[] data, int pos, uint value)
			{
				data[pos] = (byte)value;
				data[pos + 1] = (byte)(value >> 8);
				data[pos + 2] = (byte)(value >> 16);
				data[pos + 3] = (byte)(value >> 24);
			}
		}
		#endregion
	}
}
