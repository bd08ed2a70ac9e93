/*
 * Declares PDF-side constants and plain data holders: a bit-flag enum, an enum backed by ulong,
 * and two structs that only group fields. None of them has methods or shared state.
 */
using System;

using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Containers masks the low 16 bits. Sticky (0xF0000) equals RetryStrategy, LogWriteError,
	/// SourceMember and Orderer OR-ed together, so a test against Sticky matches any of those four
	/// bits.
	/// </summary>
	[Flags]
	enum SimpleLayout
	{
        Containers = 65535,
        Vendor = 16777216,
        InvalidHandle = 33554432,
        NamesBuilder = 67108864,
        CommitIdIndex = 134217728,
        InEmacs = 268435456,
        Confirm = 536870912,
        Orderer = 524288,
        SourceMember = 262144,
        LogWriteError = 131072,
        RetryStrategy = 65536,
        Sticky = 983040,
    }

    /// <summary>
    /// Copying this struct copies the two array references, so the copies share the same arrays. A
    /// default instance holds null in both fields.
    /// </summary>
    struct SparkleUI
    {
        public int[][] Decrement;
        public EventBuffer[] PerfServer;
	}

	enum TypeClass: ulong
	{
        ClassToken = 0UL,
        Semantics = 67239945UL,
        LoadStore = 67174410UL,
        Parse64 = 16777217UL,
        MethodProps = 16777218UL,
        StartButton = 16777219UL,
        Minutes = 67239942UL,
        TrimLock = 335544325UL,
        Continue = 67633160UL,
        CaretAdorner = 67371016UL,
        ByRefSym = 604110856UL,
        Where = 67174408UL,
        Time24Hour = 201326599UL,
        ChunkUpper = 637665288UL,
        DeletePrompt = 100728840UL,
    }

	struct ToDoSkillState
	{
        public ushort DaysName;

        public FakeEvent ComImport;
        public FakeEvent MoveNextMethod;
	}
}
