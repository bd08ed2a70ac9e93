/*
 * Builds encrypted packages by hand and checks that the library's internal reader returns the
 * original bytes. Document writes a minimal compound file holding two streams. Agile and Standard
 * derive keys from a password and encrypt Plain under each scheme. Decrypt reaches the internal
 * reader by reflection, and AssertOpensWithItsPasswordOnly reads everything, seeks back into the
 * package and tries a wrong password. The last test writes the package with the internal writer
 * instead, so writing and reading are checked against each other. Seeded Random objects make each
 * generated file the same on every run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using Xunit;

namespace FlexCel.Tests
{
	/// <summary>
	/// Encrypted xlsx files: a compound document with an EncryptionInfo and an EncryptedPackage stream. The
	/// packages here are written as the Office encryption format describes them (agile: SHA-512 and AES-CBC
	/// for each 4096-byte segment; standard: SHA-1, 50,000 rounds and AES-ECB), and UninstallHost must give
	/// the package back. The classes are internal, so they are called by name.
	/// </summary>
	public class EncryptedPackageTests
	{
		/// <summary>
		/// NonPublic is included because UninstallHost, TEncryptionData and SwitchElement and their
		/// members are internal to the FlexCel assembly.
		/// </summary>
		private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
		/// <summary>
		/// These are values of the sector tables: Free marks an unused entry, End ends a chain, and
		/// FatSector marks the sector that holds the table itself.
		/// </summary>
		private const uint Free = 0xFFFFFFFF, End = 0xFFFFFFFE, FatSector = 0xFFFFFFFD;
		/// <summary>
		/// Plain holds 10,000 bytes, each (i * 11 + 1) cut to a byte; for example, i = 24 gives
		/// 265, stored as 9. That is two full 4096-byte segments plus a last segment of 1808 bytes.
		/// </summary>
		private static readonly byte[] Plain = Enumerable.Range(0, 10000).Select(i => (byte)(i * 11 + 1)).ToArray();

		#region Writing the compound document
		/// <summary>
		/// A document with 512-byte sectors: table (sector 0), directory (1), mini table (2), then the mini
		/// stream and the large streams. Streams under 4096 bytes go to the mini stream.
		/// </summary>
		private static byte[] Document(string smallName, byte[] small, string largeName, byte[] large)
		{
			// Entry 0 marks the table's own sector. Entries 1 (directory) and 2 (mini table) are
			// one-sector chains, so the chains added below start at sector 3.
			var fat = new List<uint> { FatSector, End, End };
			// Worked example: a 1000-byte small stream needs (1000 + 63) / 64 = 16 blocks of 64
			// bytes, which fill (16 * 64 + 511) / 512 = 2 sectors.
			int smallBlocks = (small.Length + 63) / 64;
			int miniSectors = (smallBlocks * 64 + 511) / 512;
			int largeSectors = (large.Length + 511) / 512;
			AddChain(fat, miniSectors);
			// The large stream's chain starts right after the mini stream's sectors.
			int largeStart = fat.Count;
			AddChain(fat, largeSectors);
			var miniFat = new List<uint>();
			// Each mini block links to the next one, and the last ends the chain, so the small
			// stream is one run of consecutive blocks.
			for (int i = 0; i < smallBlocks; i++) miniFat.Add(i == smallBlocks - 1 ? End : (uint)(i + 1));

			var ms = new MemoryStream();
			var w = new BinaryWriter(ms);
			w.Write(new byte[] { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 });
			w.Write(new byte[16]);
			w.Write((ushort)0x3E); w.Write((ushort)3); w.Write((ushort)0xFFFE); w.Write((ushort)9); w.Write((ushort)6);
			w.Write(new byte[6]);
			// These header fields match the layout described above: directory at sector 1, streams
			// under 4096 bytes in the mini stream, mini table at sector 2. The last value lists
			// sector 0 as the first table sector.
			foreach (uint v in new uint[] { 0, 1, 1, 0, 4096, 2, 1, End, 0, 0 }) w.Write(v);
			// This writes the remaining 108 table-sector slots as Free. The header then totals 8 +
			// 16 + 10 + 6 + 40 + 432 = 512 bytes, exactly one sector.
			for (int i = 1; i < 109; i++) w.Write(Free);
			// The table is written right after the header, which makes it sector 0.
			WriteTable(w, fat);

			// The small stream's name is the shorter, so it sorts first: it is the root's child and the large one its right sibling.
			w.Write(Entry("Root Entry", 5, Free, 1, 3, smallBlocks * 64));
			w.Write(Entry(smallName, 2, 2, Free, 0, small.Length));
			w.Write(Entry(largeName, 2, Free, Free, (uint)largeStart, large.Length));
			// This empty fourth entry fills the directory's 512-byte sector (4 × 128 bytes).
			w.Write(new byte[128]);
			WriteTable(w, miniFat);

			// Each stream is padded to whole sectors in the order its chain was added to fat: mini
			// stream first, then the large stream.
			w.Write(small); w.Write(new byte[miniSectors * 512 - small.Length]);
			w.Write(large); w.Write(new byte[largeSectors * 512 - large.Length]);
			return ms.ToArray();
		}

		private static void AddChain(List<uint> fat, int sectors)
		{
			int start = fat.Count;
			// Worked example: with 3 entries already in the table and 2 sectors to add, this
			// appends 4 and then End at indexes 3 and 4.
			for (int i = 0; i < sectors; i++) fat.Add(i == sectors - 1 ? End : (uint)(start + i + 1));
		}

		private static void WriteTable(BinaryWriter w, List<uint> table)
		{
			// The table fills one 512-byte sector of 128 entries, and entries beyond the list are
			// written as Free.
			for (int i = 0; i < 128; i++) w.Write(i < table.Count ? table[i] : Free);
		}

		private static byte[] Entry(string name, byte type, uint right, uint child, uint start, int size)
		{
			var e = new byte[128];
			// The name is UTF-16 with a closing null, and the length at offset 64 counts that
			// null: "EncryptionInfo" gives 15 × 2 = 30 bytes.
			byte[] n = Encoding.Unicode.GetBytes(name + "\0");
			Array.Copy(n, e, n.Length);
			BitConverter.GetBytes((ushort)n.Length).CopyTo(e, 64);
			e[66] = type; e[67] = 1;
			BitConverter.GetBytes(Free).CopyTo(e, 68);
			BitConverter.GetBytes(right).CopyTo(e, 72);
			BitConverter.GetBytes(child).CopyTo(e, 76);
			BitConverter.GetBytes(start).CopyTo(e, 116);
			BitConverter.GetBytes(size).CopyTo(e, 120);
			return e;
		}
		#endregion

		#region Encrypting
		private static byte[] Cat(params byte[][] parts)
		{
			return parts.SelectMany(p => p).ToArray();
		}

		/// <summary>
		/// data cut or padded with 0x36 to n bytes.
		/// </summary>
		private static byte[] Fit(byte[] data, int n)
		{
			byte[] r = Enumerable.Repeat((byte)0x36, n).ToArray();
			Array.Copy(data, r, Math.Min(n, data.Length));
			return r;
		}

		private static byte[] Encrypt(byte[] key, byte[] iv, byte[] data, CipherMode mode)
		{
			// The Padding is None, so this method pads with zeros itself to a multiple of 16. For
			// example, a 20-byte SHA-1 hash becomes 32 bytes. A null iv is used with ECB, which
			// takes no IV.
			using (var aes = new AesManaged { Mode = mode, Padding = PaddingMode.None, Key = key })
			{
				if (iv != null) aes.IV = iv;
				var padded = new byte[(data.Length + 15) / 16 * 16];
				Array.Copy(data, padded, data.Length);
				return aes.CreateEncryptor().TransformFinalBlock(padded, 0, padded.Length);
			}
		}

		private static byte[] Agile(string password, byte[] plain)
		{
			// The fixed seed makes the key, the salts and the verifier the same on every run.
			var rnd = new Random(5);
			Func<int, byte[]> random = n => { var b = new byte[n]; rnd.NextBytes(b); return b; };
			byte[] dataKey = random(16), passwordSalt = random(16), dataSalt = random(16);
			const int spinCount = 1000;
			var sha = SHA512.Create();

			byte[] h = sha.ComputeHash(Cat(passwordSalt, Encoding.Unicode.GetBytes(password)));
			// The password hash starts as SHA-512 of the salt followed by the UTF-16 password.
			// Each of the 1000 rounds then hashes the round number as four little-endian bytes,
			// followed by the previous hash.
			for (int i = 0; i < spinCount; i++) h = sha.ComputeHash(Cat(BitConverter.GetBytes(i), h));
			// Each key comes from hashing the final password hash followed by a block, cut to 16
			// bytes to match keyBits="128".
			Func<byte[], byte[]> keyFor = block => Fit(sha.ComputeHash(Cat(h, block)), 16);

			byte[] verifier = random(16);
			// The verifier, its hash and the data key are each encrypted with a key from its own
			// block, all with the password salt as IV.
			byte[] verifierInput = Encrypt(keyFor(new byte[] { 0xfe, 0xa7, 0xd2, 0x76, 0x3b, 0x4b, 0x9e, 0x79 }), passwordSalt, verifier, CipherMode.CBC);
			byte[] verifierHash = Encrypt(keyFor(new byte[] { 0xd7, 0xaa, 0x0f, 0x6d, 0x30, 0x61, 0x34, 0x4e }), passwordSalt, sha.ComputeHash(verifier), CipherMode.CBC);
			byte[] keyValue = Encrypt(keyFor(new byte[] { 0x14, 0x6e, 0x0b, 0xe7, 0xab, 0xac, 0xd0, 0xd6 }), passwordSalt, dataKey, CipherMode.CBC);

			var package = new MemoryStream();
			package.Write(BitConverter.GetBytes((long)plain.Length), 0, 8);
			for (int segment = 0; segment * 4096 < plain.Length; segment++)
			{
				// Each segment is encrypted on its own, with an IV made from the data salt and the
				// segment index. With Plain, the segments are 0, 1 and 2, the last one 1808 bytes
				// long.
				byte[] iv = Fit(sha.ComputeHash(Cat(dataSalt, BitConverter.GetBytes(segment))), 16);
				byte[] encrypted = Encrypt(dataKey, iv, plain.Skip(segment * 4096).Take(4096).ToArray(), CipherMode.CBC);
				package.Write(encrypted, 0, encrypted.Length);
			}

			// This attribute text is shared by keyData and encryptedKey. It ends inside
			// saltValue's quotes, so each use appends its own base64 salt and closes the quote.
			string cipher = "saltSize=\"16\" blockSize=\"16\" keyBits=\"128\" hashSize=\"64\" cipherAlgorithm=\"AES\" cipherChaining=\"ChainingModeCBC\" hashAlgorithm=\"SHA512\" saltValue=\"";
			string xml = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\r\n"
				+ "<encryption xmlns=\"http://schemas.microsoft.com/office/2006/encryption\" xmlns:p=\"http://schemas.microsoft.com/office/2006/keyEncryptor/password\">"
				+ "<keyData " + cipher + Convert.ToBase64String(dataSalt) + "\"/>"
				+ "<dataIntegrity encryptedHmacKey=\"AA==\" encryptedHmacValue=\"AA==\"/>"
				+ "<keyEncryptors><keyEncryptor uri=\"http://schemas.microsoft.com/office/2006/keyEncryptor/password\">"
				+ "<p:encryptedKey spinCount=\"" + spinCount + "\" " + cipher + Convert.ToBase64String(passwordSalt) + "\""
				+ " encryptedVerifierHashInput=\"" + Convert.ToBase64String(verifierInput) + "\""
				+ " encryptedVerifierHashValue=\"" + Convert.ToBase64String(verifierHash) + "\""
				+ " encryptedKeyValue=\"" + Convert.ToBase64String(keyValue) + "\"/>"
				+ "</keyEncryptor></keyEncryptors></encryption>";
			byte[] info = Cat(new byte[] { 4, 0, 4, 0, 0x40, 0, 0, 0 }, Encoding.UTF8.GetBytes(xml));
			return Document("EncryptionInfo", info, "EncryptedPackage", package.ToArray());
		}

		private static byte[] Standard(string password, byte[] plain)
		{
			// A different fixed seed gives a salt and verifier that stay the same on every run.
			var rnd = new Random(7);
			Func<int, byte[]> random = n => { var b = new byte[n]; rnd.NextBytes(b); return b; };
			byte[] salt = random(16);
			var sha = SHA1.Create();

			byte[] h = sha.ComputeHash(Cat(salt, Encoding.Unicode.GetBytes(password)));
			for (int i = 0; i < 50000; i++) h = sha.ComputeHash(Cat(BitConverter.GetBytes(i), h));
			// After 50,000 rounds, one more SHA-1 is taken over the hash followed by four zero
			// bytes.
			byte[] final = sha.ComputeHash(Cat(h, new byte[4]));
			byte[] inner = Enumerable.Repeat((byte)0x36, 64).ToArray(), outer = Enumerable.Repeat((byte)0x5c, 64).ToArray();
			for (int i = 0; i < final.Length; i++) { inner[i] ^= final[i]; outer[i] ^= final[i]; }
			// Each 64-byte buffer is XORed with the 20-byte hash. The key is the first 16 bytes of
			// the 40 bytes from the two SHA-1 hashes.
			byte[] key = Cat(sha.ComputeHash(inner), sha.ComputeHash(outer)).Take(16).ToArray();

			byte[] verifier = random(16);
			var package = new MemoryStream();
			package.Write(BitConverter.GetBytes((long)plain.Length), 0, 8);
			// The whole plain text is encrypted in one ECB pass. 10,000 bytes is exactly 625
			// blocks, so no padding is added.
			byte[] encrypted = Encrypt(key, null, plain, CipherMode.ECB);
			package.Write(encrypted, 0, encrypted.Length);

			var header = new MemoryStream();
			var hw = new BinaryWriter(header);
			// The header is written as eight little-endian ints followed by the provider name in
			// UTF-16 with its closing null.
			foreach (int v in new[] { 0x24, 0, 0x660E, 0x8004, 128, 0x18, 0, 0 }) hw.Write(v);
			hw.Write(Encoding.Unicode.GetBytes("Microsoft Enhanced RSA and AES Cryptographic Provider\0"));
			var info = new MemoryStream();
			var iw = new BinaryWriter(info);
			// After the header come: the salt size and salt, the encrypted 16-byte verifier, then
			// the hash size 20 and the encrypted hash, padded to 32 bytes.
			iw.Write((ushort)4); iw.Write((ushort)2); iw.Write(0x24);
			iw.Write((int)header.Length); iw.Write(header.ToArray());
			iw.Write(16); iw.Write(salt);
			iw.Write(Encrypt(key, null, verifier, CipherMode.ECB));
			iw.Write(20); iw.Write(Encrypt(key, null, sha.ComputeHash(verifier), CipherMode.ECB));
			return Document("EncryptionInfo", info.ToArray(), "EncryptedPackage", package.ToArray());
		}
		#endregion

		private static Stream Decrypt(byte[] file, string password)
		{
			Assembly flexCel = typeof(XlsMessages).Assembly;
			Type host = flexCel.GetType("FlexCel.XlsAdapter.UninstallHost", true);
			var protection = new TProtection(null) { OpenPassword = password };
			object passwordData = Activator.CreateInstance(flexCel.GetType("FlexCel.XlsAdapter.TEncryptionData", true), Any, null, new object[] { protection }, null);
			// Unregister must return true for the raw file before Substitute7 runs on a fresh
			// stream of the same bytes.
			Assert.True((bool)host.GetMethod("Unregister", Any).Invoke(null, new object[] { new MemoryStream(file) }));
			try
			{
				return (Stream)host.GetMethod("Substitute7", Any).Invoke(null, new object[] { new MemoryStream(file), passwordData });
			}
			catch (TargetInvocationException e) { throw e.InnerException; }
		}

		private static void AssertOpensWithItsPasswordOnly(byte[] file)
		{
			using (Stream package = Decrypt(file, "pw"))
			{
				var read = new MemoryStream();
				package.CopyTo(read);
				Assert.Equal(Plain, read.ToArray());

				// Going back into an earlier segment decrypts it again.
				package.Position = 5000;
				var part = new byte[10];
				package.Read(part, 0, part.Length);
				// Position 5000 lies in segment 1 (bytes 4096 to 8191), which was already passed
				// while copying to the end, so the stream must go back and decrypt that segment
				// again.
				Assert.Equal(Plain.Skip(5000).Take(10), part);
			}
			// A wrong password must fail with ErrInvalidPassword rather than return wrong bytes.
			var e = Assert.Throws<FlexCelXlsAdapterException>(() => Decrypt(file, "wrong"));
			Assert.Equal(XlsErr.ErrInvalidPassword, e.ErrorCode);
		}

		[Fact]
		public void AgileEncryptionOpensWithItsPasswordOnly()
		{
			AssertOpensWithItsPasswordOnly(Agile("pw", Plain));
		}

		[Fact]
		public void StandardEncryptionOpensWithItsPasswordOnly()
		{
			AssertOpensWithItsPasswordOnly(Standard("pw", Plain));
		}

		[Fact]
		public void PackageWrittenWithAnOpenPasswordOpensWithItOnly()
		{
			Type writer = typeof(XlsMessages).Assembly.GetType("FlexCel.XlsAdapter.SwitchElement", true);
			var file = new MemoryStream();
			var protection = new TProtection(null) { OpenPassword = "pw" };
			// The writer is given the target stream and a protection object holding the open
			// password. Writing 100 bytes and then 9,900 bytes crosses a write boundary within the
			// first segment.
			using (var package = (Stream)Activator.CreateInstance(writer, Any, null, new object[] { file, protection }, null))
			{
				package.Write(Plain, 0, 100);
				package.Write(Plain, 100, Plain.Length - 100);
			}
			// file is read only after the using block has disposed the writer.
			AssertOpensWithItsPasswordOnly(file.ToArray());
		}
	}
}
