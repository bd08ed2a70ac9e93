/*
 * Tests the xls container code through reflection: Document and Entry build a compound file by
 * hand with a known sector layout, and SummaryInformation builds a property set to keep in its
 * mini stream. Open and Call reach the internal TOle2File, TOlePropertySet and cipher classes,
 * unwrapping TargetInvocationException so asserts see the real exception type. Most document tests
 * open the bytes, pick a stream with SoftWait, then read, copy or parse it. The cipher tests
 * encrypt with one instance, build a second one from the pieces of the FILEPASS record the first
 * emits, and check the password and the round trip.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using Xunit;

namespace FlexCel.Tests
{
	/// <summary>
	/// The compound document (structured storage) that holds an xls file: TOle2File reads its streams and
	/// writes a copy with one stream replaced; the record cipher and the property set reader work on it.
	/// The classes are internal, so they are created by name.
	/// </summary>
	public class CompoundDocumentTests
	{
		private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
		/// <summary>
		/// Special sector numbers of the compound file format: an unused entry, the end of a chain,
		/// and a sector that holds the allocation table itself.
		/// </summary>
		private const uint Free = 0xFFFFFFFF, End = 0xFFFFFFFE, FatSector = 0xFFFFFFFD;
		private static readonly Assembly FlexCelAssembly = typeof(XlsMessages).Assembly;

		/// <summary>
		/// 5000 bytes is above the 4096-byte mini stream cutoff written in the header, so the
		/// stream sits in ordinary sectors: (5000 + 511) / 512 = 10 of them, sectors 4 to 13.
		/// </summary>
		private static readonly byte[] Workbook = Enumerable.Range(0, 5000).Select(i => (byte)(i * 7 + 3)).ToArray();

		#region Building a document
		/// <summary>
		/// A document with 512-byte sectors: the table (sector 0), the directory (1), the mini table (2), the mini
		/// stream (3) holding the small stream, then the "Workbook" stream from sector 4 on.
		/// </summary>
		private static byte[] Document(byte[] small, bool loopingChain = false)
		{
			int wbSectors = (Workbook.Length + 511) / 512;
			// The SummaryInformation built below is 132 bytes, so (132 + 63) / 64 = 3 mini blocks;
			// small must stay within 512 bytes, since the mini stream has one sector.
			int smallBlocks = (small.Length + 63) / 64;
			uint[] fat = Enumerable.Repeat(Free, 128).ToArray();
			fat[0] = FatSector; fat[1] = End; fat[2] = End; fat[3] = End;
			// Chains sector 4 to 5, 5 to 6 and so on, ending the last (13) with End.
			for (int i = 0; i < wbSectors; i++) fat[4 + i] = i == wbSectors - 1 ? End : (uint)(5 + i);
			// Pointing sector 6 back to 5 makes the Workbook chain 4, 5, 6, 5, 6 and never reach
			// End.
			if (loopingChain) fat[6] = 5;

			uint[] miniFat = Enumerable.Repeat(Free, 128).ToArray();
			for (int i = 0; i < smallBlocks; i++) miniFat[i] = i == smallBlocks - 1 ? End : (uint)(i + 1);

			var ms = new MemoryStream();
			var w = new BinaryWriter(ms);
			w.Write(new byte[] { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 });
			w.Write(new byte[16]);
			// Minor and major version, byte order mark, then sector shift 9 (512-byte sectors) and
			// mini sector shift 6 (64-byte blocks).
			w.Write((ushort)0x3E); w.Write((ushort)3); w.Write((ushort)0xFFFE); w.Write((ushort)9); w.Write((ushort)6);
			w.Write(new byte[6]);
			// Directory sector count, one table sector, directory at sector 1, transaction
			// signature, the 4096 cutoff, mini table at sector 2 with one sector, no extra table
			// chain, and the first table-location entry, which points at sector 0.
			foreach (uint v in new uint[] { 0, 1, 1, 0, 4096, 2, 1, End, 0, 0 }) w.Write(v);
			// The other 108 table-location slots are unused, which fills the header to exactly 512
			// bytes.
			for (int i = 1; i < 109; i++) w.Write(Free);
			foreach (uint v in fat) w.Write(v);
			// The directory sector holds three 128-byte entries plus an empty one; the root's
			// child is entry 1 and its data, the mini stream, starts at sector 3.
			w.Write(Entry("Root Entry", 5, 1, 3, smallBlocks * 64));
			// Workbook's right sibling is entry 2, so both streams hang under the root in one
			// tree.
			w.Write(Entry("Workbook", 2, Free, 4, Workbook.Length, right: 2));
			w.Write(Entry("\u0005SummaryInformation", 2, Free, 0, small.Length));
			w.Write(new byte[128]);
			foreach (uint v in miniFat) w.Write(v);
			// The small stream starts at mini block 0, and the rest of its sector is padded with
			// zeros.
			w.Write(small); w.Write(new byte[512 - small.Length]);
			w.Write(Workbook); w.Write(new byte[wbSectors * 512 - Workbook.Length]);
			return ms.ToArray();
		}

		private static byte[] Entry(string name, byte type, uint child, uint start, int size, uint right = Free)
		{
			var e = new byte[128];
			// The name is UTF-16 with its terminator, and the length stored at offset 64 counts
			// the terminator in bytes.
			byte[] n = Encoding.Unicode.GetBytes(name + "\0");
			Array.Copy(n, e, n.Length);
			BitConverter.GetBytes((ushort)n.Length).CopyTo(e, 64);
			// Type 5 marks the root and 2 a stream; the 1 is the node color.
			e[66] = type; e[67] = 1;
			BitConverter.GetBytes(Free).CopyTo(e, 68);
			BitConverter.GetBytes(right).CopyTo(e, 72);
			BitConverter.GetBytes(child).CopyTo(e, 76);
			BitConverter.GetBytes(start).CopyTo(e, 116);
			BitConverter.GetBytes(size).CopyTo(e, 120);
			return e;
		}

		/// <summary>
		/// A SummaryInformation property set: code page 1252, title "Hello", page count 7 and a creation date.
		/// </summary>
		private static byte[] SummaryInformation()
		{
			var values = new MemoryStream();
			var vw = new BinaryWriter(values);
			var offsets = new int[4];
			// Offsets are from the start of the section at 48; the first value begins after the
			// 8-byte count and size fields and the 4 id/offset pairs (8 + 32 = 40). A 2-byte
			// integer padded to 4.
			offsets[0] = 40; vw.Write(2); vw.Write((short)1252); vw.Write((short)0);
			// An ANSI string of 6 bytes including its null, padded to a 4-byte boundary.
			offsets[1] = 48; vw.Write(30); vw.Write(6); vw.Write(Encoding.ASCII.GetBytes("Hello\0\0\0"));
			offsets[2] = 64; vw.Write(3); vw.Write(7);
			// The date is stored as a FILETIME, 8 bytes after its 4-byte type.
			offsets[3] = 72; vw.Write(64); vw.Write(new DateTime(2012, 12, 14, 23, 6, 40, DateTimeKind.Utc).ToFileTimeUtc());
			uint[] ids = { 1, 2, 14, 12 };

			var ms = new MemoryStream();
			var w = new BinaryWriter(ms);
			w.Write((ushort)0xFFFE); w.Write((ushort)0); w.Write(0x00020006); w.Write(new byte[16]); w.Write(1);
			// The format id of the SummaryInformation set, and the offset of its section, right
			// after the 48-byte header.
			w.Write(new Guid("f29f85e0-4ff9-1068-ab91-08002b27b3d9").ToByteArray()); w.Write(48);
			// Section size counts the 40 bytes of header and table plus the 44 bytes of values,
			// then the property count.
			w.Write(40 + (int)values.Length); w.Write(4);
			for (int i = 0; i < 4; i++) { w.Write(ids[i]); w.Write(offsets[i]); }
			w.Write(values.ToArray());
			return ms.ToArray();
		}
		#endregion

		#region Reflection
		private static IDisposable Open(Stream s, bool avoidExceptions = false)
		{
			try
			{
				// The constructor is found by its (Stream, bool) arguments; the flag is what
				// RejectsDataWithoutTheSignatureAndChainsThatLoop uses to ask for no exception.
				return (IDisposable)Activator.CreateInstance(FlexCelAssembly.GetType("FlexCel.XlsAdapter.TOle2File", true), Any, null, new object[] { s, avoidExceptions }, null);
			}
			catch (TargetInvocationException e) { throw e.InnerException; }
		}

		private static object Call(object o, string method, params object[] args)
		{
			try
			{
				// Takes the first method with that name and argument count, so an overload with
				// the same count could be picked instead.
				return o.GetType().GetMethods(Any).First(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(o, args);
			}
			catch (TargetInvocationException e) { throw e.InnerException; }
		}

		private static byte[] ReadStream(byte[] document, string name)
		{
			using (IDisposable doc = Open(new MemoryStream(document)))
			{
				Assert.True((bool)Call(doc, "SoftWait", name, true));
				// The value of this property is used as the byte count of the selected stream.
				long size = (long)doc.GetType().GetProperty("c4b313c2aeed64a45b0c2aa58dc673752", Any).GetValue(doc);
				var data = new byte[size];
				Call(doc, "HtmlTemplateId", data, data.Length);
				return data;
			}
		}
		#endregion

		[Fact]
		public void ReadsLargeStreamsAlongTheirChainAndSmallOnesFromTheMiniStream()
		{
			byte[] small = SummaryInformation();
			byte[] doc = Document(small);
			Assert.Equal(Workbook, ReadStream(doc, "Workbook"));
			Assert.Equal(small, ReadStream(doc, "\u0005SummaryInformation"));
			using (IDisposable d = Open(new MemoryStream(doc)))
			{
				// Stream paths are listed as names each prefixed with a null character.
				Assert.Equal(new[] { "\0Root Entry\0Workbook", "\0Root Entry\0\u0005SummaryInformation" }, (string[])Call(d, "ListContinuous"));
				Assert.False((bool)Call(d, "SoftWait", "Book", true));
			}
		}

		[Fact]
		public void WritesACopyWithTheStreamReplacedThatReadsBack()
		{
			byte[] small = SummaryInformation();
			// 9000 bytes is larger than the stream it replaces, so the copy needs more sectors
			// than the source.
			byte[] replacement = Enumerable.Range(0, 9000).Select(i => (byte)(i * 31 + 5)).ToArray();
			var output = new MemoryStream();
			using (IDisposable doc = Open(new MemoryStream(Document(small))))
			{
				Call(doc, "SoftWait", "Workbook", false);
				Call(doc, "GetCharAt", output, "Workbook", new string[0]);
				Call(doc, "SetEventProps", replacement, replacement.Length);
			}
			// The output is read only after the using block has disposed the document.
			byte[] copy = output.ToArray();
			// The copy must be whole 512-byte sectors to open again.
			Assert.Equal(0, copy.Length % 512);
			Assert.Equal(replacement, ReadStream(copy, "Workbook"));
			Assert.Equal(small, ReadStream(copy, "\u0005SummaryInformation"));
		}

		[Fact]
		public void RejectsDataWithoutTheSignatureAndChainsThatLoop()
		{
			byte[] notADocument = Encoding.ASCII.GetBytes(new string('x', 600));
			using (IDisposable doc = Open(new MemoryStream(notADocument), true))
			{
				// With avoidExceptions set, data without the header signature is only flagged in
				// LocalRaw.
				Assert.True((bool)doc.GetType().GetField("LocalRaw", Any).GetValue(doc));
			}
			Assert.Throws<IOException>(() => Open(new MemoryStream(notADocument)));

			var e = Assert.Throws<FlexCelXlsAdapterException>(() => ReadStream(Document(SummaryInformation(), loopingChain: true), "Workbook"));
			Assert.Equal(XlsErr.ErrExcelInvalid, e.ErrorCode);
		}

		[Fact]
		public void ReadsThePropertiesOfASummaryInformationStream()
		{
			using (IDisposable doc = Open(new MemoryStream(Document(SummaryInformation()))))
			{
				Call(doc, "SoftWait", "\u0005SummaryInformation", false);
				object properties = Activator.CreateInstance(FlexCelAssembly.GetType("FlexCel.XlsAdapter.TOlePropertySet", true), true);
				Call(properties, "BeginSession", doc, false, 0);
				Assert.Equal(1252, Call(properties, "AppendPolygon", 1u));
				Assert.Equal("Hello", Call(properties, "AppendPolygon", 2u));
				Assert.Equal(7, Call(properties, "AppendPolygon", 14u));
				Assert.Equal(new DateTime(2012, 12, 14, 23, 6, 40, DateTimeKind.Utc), Call(properties, "AppendPolygon", 12u));
				// Id 4 was not written to the set, so no value is found for it.
				Assert.Null(Call(properties, "AppendPolygon", 4u));
			}
		}

		[Fact]
		public void TheRc4RecordCipherAcceptsOnlyThePasswordItWasMadeWith()
		{
			Type cipherType = FlexCelAssembly.GetType("FlexCel.XlsCrypto.CV_Column", true);
			object cipher = cipherType.GetConstructor(Any, null, new[] { typeof(string), typeof(bool) }, null).Invoke(new object[] { "secret", true });
			byte[] data = Enumerable.Range(0, 2000).Select(i => (byte)i).ToArray();
			// Arguments are the data, its stream position 700, and offsets and count; decrypting
			// below uses the same position.
			byte[] encrypted = (byte[])Call(cipher, "ImageSections", data, 700L, 0, data.Length, 0);
			Assert.NotEqual(data, encrypted);

			// The FILEPASS record holds salt, verifier and hash: a cipher read from it checks the password.
			byte[] record = (byte[])Call(cipher, "CollectNodes");
			Assert.Equal(58, record.Length);
			// 0x2F is the FILEPASS record type; salt, verifier and hash follow as three 16-byte
			// fields ending at byte 58.
			Assert.Equal(0x2F, BitConverter.ToUInt16(record, 0));
			object read = cipherType.GetConstructor(Any, null, new[] { typeof(byte[]), typeof(byte[]), typeof(byte[]) }, null)
				.Invoke(new object[] { record.Skip(10).Take(16).ToArray(), record.Skip(26).Take(16).ToArray(), record.Skip(42).Take(16).ToArray() });
			Assert.False((bool)Call(read, "CharTest1", ""));
			// The check is case sensitive.
			Assert.False((bool)Call(read, "CharTest1", "Secret"));
			Assert.True((bool)Call(read, "CharTest1", "secret"));

			// Decrypting at the same stream position gives the data back.
			Assert.Equal(data, (byte[])Call(read, "Unassign", encrypted, 700L, 0, encrypted.Length, 0));
		}

		[Fact]
		public void TheCryptoApiRecordCipherAcceptsOnlyThePasswordItWasMadeWith()
		{
			Type cipherType = FlexCelAssembly.GetType("FlexCel.XlsAdapter.FacebookClient", true);
			object cipher = cipherType.GetConstructor(Any, null, new[] { typeof(string), typeof(bool) }, null).Invoke(new object[] { "secret", false });
			byte[] data = Enumerable.Range(0, 3000).Select(i => (byte)i).ToArray();
			byte[] encrypted = (byte[])Call(cipher, "ImageSections", data, 100L, 0, data.Length, 0);
			Assert.NotEqual(data, encrypted);

			// The FILEPASS record: key size at 34, then salt, verifier and verifier hash after the provider name.
			byte[] record = (byte[])Call(cipher, "CollectNodes");
			Assert.Equal(204, record.Length);
			object read = cipherType.GetConstructor(Any, null, new[] { typeof(int), typeof(byte[]), typeof(byte[]), typeof(byte[]) }, null)
				.Invoke(new object[] { BitConverter.ToInt32(record, 34), record.Skip(148).Take(16).ToArray(), record.Skip(164).Take(16).ToArray(), record.Skip(184).Take(20).ToArray() });
			Assert.False((bool)Call(read, "CharTest1", "Secret"));
			Assert.True((bool)Call(read, "CharTest1", "secret"));
			Assert.Equal(data, (byte[])Call(read, "Unassign", encrypted, 100L, 0, encrypted.Length, 0));
		}

		[Fact]
		public void TheCryptoApiRecordCipherKeysA40BitKeyAs128BitsPaddedWithZeros()
		{
			// MS-OFFCRYPTO 2.3.5.2: the key of block 0 is the first 5 bytes of SHA-1(SHA-1(salt + password) + 0)
			// and 11 zero bytes; the verifier and its hash are encrypted with it in one RC4 stream.
			byte[] salt = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray(), verifier = Enumerable.Range(50, 16).Select(i => (byte)i).ToArray();
			var sha = System.Security.Cryptography.SHA1.Create();
			byte[] key = new byte[16];
			// The four zero bytes are block number 0 as a 32-bit little-endian integer.
			Array.Copy(sha.ComputeHash(sha.ComputeHash(salt.Concat(Encoding.Unicode.GetBytes("pw")).ToArray()).Concat(new byte[4]).ToArray()), key, 5);
			byte[] s = Enumerable.Range(0, 256).Select(i => (byte)i).ToArray(), encrypted = verifier.Concat(sha.ComputeHash(verifier)).ToArray();
			// RC4 key schedule over all 16 key bytes, so the 11 zero bytes take part in it.
			for (int i = 0, j = 0; i < 256; i++) { j = (j + s[i] + key[i % 16]) & 255; byte t = s[i]; s[i] = s[j]; s[j] = t; }
			// RC4 output XORed over the 36 bytes of verifier then hash without resetting the
			// state.
			for (int k = 0, i = 0, j = 0; k < encrypted.Length; k++) { i = (i + 1) & 255; j = (j + s[i]) & 255; byte t = s[i]; s[i] = s[j]; s[j] = t; encrypted[k] ^= s[(s[i] + s[j]) & 255]; }

			// Key size 40 is passed as read from a FILEPASS record, so the reader must pad the
			// 5-byte key the same way for pw to verify.
			object read = FlexCelAssembly.GetType("FlexCel.XlsAdapter.FacebookClient", true).GetConstructor(Any, null, new[] { typeof(int), typeof(byte[]), typeof(byte[]), typeof(byte[]) }, null)
				.Invoke(new object[] { 40, salt, encrypted.Take(16).ToArray(), encrypted.Skip(16).ToArray() });
			Assert.True((bool)Call(read, "CharTest1", "pw"));
		}
	}
}
