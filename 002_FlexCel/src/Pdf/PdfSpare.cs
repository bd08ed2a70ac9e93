/*
 * Declares small PDF-side types: a ushort flags enum, two structs of plain fields, and several
 * enums with fixed numeric values.
 */
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Pdf
{
	#region Drafts
	[System.FlagsAttribute]
	internal enum DocumentQuery : ushort
	{
		FieldOffsets = 0,
		Oldest3 = 1,
		EmptyRuleSet = 2,
		Overridable = 4,
		EncryptionKey = 8,
		BlockedJobs = 16,
		/// <summary>
		/// Unlike the single-bit members, this value sets all eight high bits of the ushort, so it
		/// selects that whole byte.
		/// </summary>
		BitwiseOrRole = 65280
	}

	internal struct LeafProc
	{
		internal int ReadQuery;
		internal int BinFolder;
	}

	internal struct RefTypeExpr
	{
		public ushort StandAloneSig;
		public JoinClause Dockable;
	}

	internal enum Input2: int
	{
		AgeLabel = 0,
		CompletedEvent = 1
	}

	internal enum EventQuery: ushort
	{
		CommandBusMock = 0,
		LpCreateParams = 1,
		ChunkIsDirty = 2,
		ValidTypes = 3,
		IdConvention = 4
	}

	internal enum JsonFormatter: int
	{
		CsrfHookName = 6016,
		UserInitiated = 6111,
	}

	internal enum MockDatabase: int
	{
		NiCompiler = 0,
		DarkGrayBrush = 1229472850,
		Locker = 1229209940,
		Observer = 1347179589,
		MultiFactor = 1951551059,
		SpinInLow = 1883789683
	}

	internal struct AuthInfo
	{
		public ushort Awaiters;
		public DockedPane Ldexceptions;
		public DockedPane ArgumentCount;
	}
	#endregion
}
