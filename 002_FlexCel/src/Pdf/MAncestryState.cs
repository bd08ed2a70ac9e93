/*
 * Declares enums and field-only structs for the PDF code; none of them has methods, so all
 * behaviour lies with the code that reads these values. Several enums fix explicit numbers, so
 * reordering their members does not change any value.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using System.Security.Cryptography;

#region Uses
using FlexCel.Core;
#endregion

namespace FlexCel.Pdf
{
	internal enum ArgModel
	{
		Class = 6016,
		Unaligned = 6111,
	}

	internal enum OracleDelegate
	{
		TextViewImpl = 0,
		MaxBufferPages = 1,
		RealMemberName = 2,
		StateCounter = 3,
	}

	/// <summary>
	/// Backed by ulong rather than int; MapCount is the zero value.
	/// </summary>
	internal enum CV_special2: ulong
	{
		MapCount = 0,
		ConcatString = 0x4020009,
		WriteAs = 0x401000A,
		WordCollection = 0x1000001,
		Window = 0x1000002,
		ImplFlags = 0x1000003,
		SyncRoot = 0x4020006,
		ThePolicy = 0x14000005,
		HashSize = 0x4080008,
		SourceCount = 0x4040008,
		SchedThread = 0x24020008,
		MaxSize = 0x4010008,
		UnknownOption = 0xC000007,
		Vshape = 0x26020008,
		InvalidClient = 0x6010008
	}

	/// <summary>
	/// Flags enum in which each named value other than MethodFilters is a single bit from 0x1 to
	/// 0x80, so values combine with | and are tested with &amp;. MethodFilters (0) means no bit is
	/// set.
	/// </summary>
	[Flags]
	internal enum OwinHttpWriter
	{
		MethodFilters = 0,
		JustADouble = 1,
		MessageLength = 2,
		TcpEnvelope = 4,
		StreamId = 8,
		ItemIndex = 0x10,
		TopMargin = 0x20,
		Delete2 = 0x40,
		Persisted = 0x80
	}

	internal enum FieldFinder
	{
		Token = 0,
		FRAMEDATA = 1
	}

	/// <summary>
	/// Chaser is the zero default; every other member has a large fixed value.
	/// </summary>
	internal enum NodeReplaced
	{
		Chaser = 0,
		NewlineStrings = 1819570785,
		NestedFamily = 1819570797,
		Admin = 1718772067,
		NewSlot = 1853189490,
		NeverVertical = 1684959085,
		LazyStorage = 1819239276,
		DotSym = 1667460464,
		LeafFlag = 1886545254,
		TfPos = 1651275622,
		NoLocation = 1633842790,
		ProcessName = 1886614630,
		Folders = 1667654002,
		Labels = 1886545267,
		AlreadExists = 1633842803,
		InitialStart = 1651275635,
		VariableA = 1886614643,
		Updateable = 1684632436,
		NewBsonDouble = 1633842797,
		DivAssign = 1651275629,
		BinaryNull = 1835102827,
		FakeDnsDefault = 1835756907,
		FrameIndex = 1919707495,
		FreePageMap = 1667329140,
		Kernel32 = 1668049255,
		Declarators = 1668641395,
		NullableRole = 1801810542,
		RoundingMode = 1818847073,
		MainGrid = 1919118452
	}

	/// <summary>
	/// The two Win32Exception fields are class references, so a copy of this struct shares the same
	/// exception objects.
	/// </summary>
	internal struct SpinFunction
	{
		public ushort		   PtMaxPosition;
		public Win32Exception ChunkFooter;
		public Win32Exception Adress;
	}

	internal struct SearchResult
	{
		public ushort FoldDataRaw;
		public ushort ContextKey;
	}

	internal struct SqlBuilder
	{
		internal int Defined;
		internal int RawImports;
	}

	/// <summary>
	/// Copying this struct shares both arrays rather than duplicating them.
	/// </summary>
	internal struct FakeProcessor
	{
		public int[][] CountLocals;
		public SortTypeFlag[] NewIdentity;
	}

	internal struct TextMarker
	{
		public string ExternalIpEnv;
		public string GetNameButton;
		public string RightShift;
		public string TmpPath;
	}

	internal enum TaskEx
	{
		Customizations = 0,
		NoChange = 1,
		TheSettings = 2,
		GenericRead = 3,
		Commit = 4,
		KnownLayer = 5
	}

	internal struct WithMode
	{
		public FubuRegistry HasDefault;
		public FubuRegistry GlobalCounter;
	}
}
