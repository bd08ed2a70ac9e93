/*
 * Declares an internal interface and a group of internal enums for the adapter. The interface
 * mixes single-value members of several integer widths with byte-array members that take one or
 * two int arguments, and it exposes three read-only properties. The enums are named integer codes,
 * and one of them is a bit-flag set.
 */
using System;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Implementers take single values as byte, ushort, uint or int, and byte arrays paired with
    /// one or two ints. Nothing here fixes how those ints relate to the array length.
    /// </summary>
    internal interface PlainStylizer
    {
        void InitAttributes(ushort UserID, ushort CurrentVal);
        void BreakLease(int RemoveDevices);
        void StringRepeat(int Runner);
        void ParseAstType(int Verifier);
        void GetResponse(byte SelectedText);
        void MakeUsingScope(ushort DataTokens);
        void ParseLong(uint RotationY);
        void TryResolve(int IsPrimary);
        void GetLastLine2(byte[] IsFixed, int Extent);
        void AssertRegister(byte[] NewRangeStart, int CompletionText, int BackingField);
        void ClearSkip(byte[] HasResources, int RegexType);
        void GetAllCommits(byte[] SmartInterior, int Headers, int OnFirstWrite);
        long SampleSize { get; }
        string Endtime { get; }
        TXlsxErrorBars NullableDate { get; }
    }

    /// <summary>
    /// All 32 values fit in 16 bits. The low band fills every code from 0xF000 to 0xF017 once,
    /// while the high band from 0xF118 to 0xF122 skips 0xF11B, 0xF11C and 0xF121. Enum.GetValues
    /// returns them sorted by value, not in the order listed.
    /// </summary>
    internal enum WriteProcessor
    {
	    DwLowDateTime		= 0x0000F000,
        SatFactor			= 0x0000F006,
		Direct				= 0x0000F016,
	    Checkpoint			= 0x0000F00B,
		MethodMap           = 0x0000F11A,
		Timeoutable			= 0x0000F11E,
		LogicalAnd			= 0x0000F001,
		IsRemote            = 0x0000F007,
		BoolObj				= 0x0000F002,
		TestKey				= 0x0000F008,
		Compgenx            = 0x0000F118,
		Implicit			= 0x0000F120,
		TcpClient           = 0x0000F003,
		RootKey	            = 0x0000F004,
		Dinosaur            = 0x0000F009,
		LastResponse        = 0x0000F00A,
		Squirrel            = 0x0000F00C,
		Simple              = 0x0000F00D,
		StateClient         = 0x0000F00e,
		TimeInGc            = 0x0000F00F,
		EnabledName			= 0x0000F010,
		MissingType			= 0x0000F011,
		PropertyTest		= 0x0000F11F,
		MachineKeyImpl		= 0x0000F11D,
		YyTable             = 0x0000F005,
		GroupNames          = 0x0000F012,
		MemberContext       = 0x0000F013,
		Invisible           = 0x0000F014,
		Constructed			= 0x0000F015,
		TypeNormalizer      = 0x0000F017,
		UpperCase           = 0x0000F119,
		RedirectMethod      = 0x0000F122
    }

    internal enum ProfilingLevel
    {
	    Isunaligned   = 0,
        HboxBottom	= 1
    }

    internal enum SampleEnum
    {
        CurveG      = 0,
        NotJoinMeeting	= 1,
		UserFollow      = 2,
    }

    /// <summary>
    /// Members are not in ascending order (Figure 1130 follows IsDependency 1760), and
    /// default(PrintTime) is Unrecognized.
    /// </summary>
    internal enum PrintTime
    {
        Unrecognized= 0,
		NativeMD5Hash     =    534,
        ConfigsDefault    =    980,
        WhenToKill        =    1346,
        IsDependency     =   1760,
        Figure        =  1130,
        LinkedIn      =  1960,
        Toplevel      =  2048
    }

    /// <summary>
    /// Bits combine freely: for example, RuleSetDict | Plain404 is 5. Zero has no name.
    /// </summary>
    [Flags]
    internal enum Whatever
    {
        RuleSetDict = 1,
        Field100   = 2,
        Plain404   = 4,
        Unused      = 8
    }

    internal enum Runner
    {
	    LocalFilePath          = 0,
	    CorModule        = 1
    }

    /// <summary>
    /// Not marked [Flags], so AssemblyLists | CharacterData gives 3, which has no name here.
    /// </summary>
    internal enum XorBlendOp		
    {
        UsersColumns = 0x0,
        AssemblyLists = 0x01,
        CharacterData = 0x02
    }

    internal enum UpdateFlags	
    {
        SchemaName       = 0x0,
        Event4       = 0x1,
        CreditedAmount       = 0x2
    }

}
