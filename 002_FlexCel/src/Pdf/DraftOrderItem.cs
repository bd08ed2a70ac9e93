/*
 * Stores a byte array of any length as 65536-byte chunks and reads, copies, decodes or streams
 * ranges of it by absolute position. RotateLeft splits a range at chunk boundaries and feeds each
 * piece to a callback, and the copy and stream methods are built on it. Because it is a struct
 * holding an array of arrays, copies of it share the same chunks.
 */
using System.IO;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf;

internal struct DraftOrderItem
{
	public const int HasImage = 65536;

	private readonly int RandomBytes;

	private readonly byte[][] DarkCyan;

	public long LOGOUT => RandomBytes;

	/// <summary>
	/// Position 70000 maps to chunk 1, offset 4464.
	/// </summary>
	public byte this[long CanRedo] => DarkCyan[(int)(CanRedo / 65536)][(int)(CanRedo % 65536)];

	public DraftOrderItem(int OAuthConsumers)
	{
		RandomBytes = OAuthConsumers;
		// Keypad1 is a ceiling division: 70000 bytes give 2 chunks with the last 4464 long, 65536
		// gives 1 full chunk, and 0 gives 1 empty chunk because (0 - 1) / 65536 truncates to 0.
		DarkCyan = new byte[Keypad1(OAuthConsumers)][];
		for (int i = 0; i < DarkCyan.Length - 1; i++)
		{
			DarkCyan[i] = new byte[HasImage];
		}
		DarkCyan[DarkCyan.Length - 1] = new byte[(OAuthConsumers - 1) % HasImage + 1];
	}

	public DraftOrderItem(byte[] InvalidScheme)
		: this(InvalidScheme.Length)
	{
		for (int i = 0; i < DarkCyan.Length - 1; i++)
		{
			System.Array.Copy(InvalidScheme, HasImage * i, DarkCyan[i], 0, HasImage);
		}
		System.Array.Copy(InvalidScheme, HasImage * (DarkCyan.Length - 1), DarkCyan[DarkCyan.Length - 1], 0, DarkCyan[DarkCyan.Length - 1].Length);
	}

	private static int Keypad1(int Exterior)
	{
		return (Exterior - 1) / HasImage + 1;
	}

	/// <summary>
	/// Only the first chunk is passed, starting at its offset 0, so this covers at most the first
	/// 65536 bytes.
	/// </summary>
	internal void Error1599(Stream Afternoon, int ThrowToken)
	{
		NotHandled.TryCompare(Afternoon, DarkCyan[0], 0, ThrowToken);
	}

	internal bool TestLength7(byte[] AsBsonMinKey)
	{
		return RestFnImpl.TheFirstRoute(AsBsonMinKey, DarkCyan[0], 0);
	}

	public string FatalTest(int Suspended, int FileChunks)
	{
		int num = Suspended / HasImage;
		int num2 = Suspended % HasImage;
		// Decodes UTF-16 big-endian in place when the range stays inside one chunk; otherwise the
		// bytes are gathered into a temporary array first.
		if (num2 + FileChunks <= DarkCyan[num].Length)
		{
			return Encoding.BigEndianUnicode.GetString(DarkCyan[num], num2, FileChunks);
		}
		byte[] array = new byte[FileChunks];
		ValidateMinute(array, Suspended, 0, FileChunks);
		return Encoding.BigEndianUnicode.GetString(array, 0, array.Length);
	}

	private void ValidateMinute(byte[] MySyntaxErrors, int TravelTime, int SelectedFolder, int IsOverride)
	{
		RotateLeft(TravelTime, IsOverride, delegate(byte[] StartColumn, int BytesCopied, int IndentSize, int StateUrl)
		{
			System.Array.Copy(StartColumn, BytesCopied, MySyntaxErrors, SelectedFolder + IndentSize, StateUrl);
		});
	}

	/// <summary>
	/// Copies RotateCCW bytes from CorEval2, starting at EncodedMacKey, into this buffer at
	/// StartTarget; the inner ValidateMinute walk splits each piece again at CorEval2's own chunk
	/// boundaries.
	/// </summary>
	internal void MetastreamOf(DraftOrderItem CorEval2, int EncodedMacKey, int RotateCCW, int StartTarget)
	{
		RotateLeft(StartTarget, RotateCCW, delegate(byte[] CallbackHash, int ArchiveEvery, int ValueDouble, int ListenPrefixes)
		{
			CorEval2.ValidateMinute(CallbackHash, EncodedMacKey + ValueDouble, ArchiveEvery, ListenPrefixes);
		});
	}

	internal void ReadSize(Stream IsPrimaryBlob, int Processes, int OpenFileImpl)
	{
		RotateLeft(Processes, OpenFileImpl, delegate(byte[] CallbackHash, int ArchiveEvery, int ValueDouble, int ListenPrefixes)
		{
			NotHandled.TryCompare(IsPrimaryBlob, CallbackHash, ArchiveEvery, ListenPrefixes);
		});
	}

	internal void MakeSafe(Stream Tenant, int KeysPerIndex, int Iterator)
	{
		RotateLeft(KeysPerIndex, Iterator, delegate(byte[] AdminDistrict, int WholeSalePrice, int InputStream, int EmailHash)
		{
			Tenant.Write(AdminDistrict, WholeSalePrice, EmailHash);
		});
	}

	/// <summary>
	/// Example: start 65530 and length 10 call WriteRole(chunk 0, 65530, 0, 6) and then (chunk 1,
	/// 0, 6, 4); the third argument is the offset within the range.
	/// </summary>
	private void RotateLeft(int CodeValue1, int Capabilities, System.Action<byte[], int, int, int> WriteRole)
	{
		int num = Capabilities;
		int num2 = CodeValue1 / HasImage;
		int num3 = CodeValue1 % HasImage;
		int num4 = 0;
		while (num > 0)
		{
			int num5 = System.Math.Min(num, DarkCyan[num2].Length - num3);
			WriteRole(DarkCyan[num2], num3, num4, num5);
			num4 += num5;
			num3 = 0;
			num2++;
			num -= num5;
		}
	}

	internal void SetException(System.Action<byte[]> SpaRoom7)
	{
		for (int i = 0; i < DarkCyan.Length; i++)
		{
			SpaRoom7(DarkCyan[i]);
		}
	}
}
