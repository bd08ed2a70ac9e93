/*
 * Declares small enums and plain data structs. Each non-zero LightenBlendOp member is written as a
 * hex constant cast to int inside unchecked. The structs carry only public fields, with no
 * constructors or methods, so a default instance has zeroed numbers and null references.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal enum LightenBlendOp
    {
		MinKey = 0,
        HandCursor = unchecked((int)0x49484452),
        FSignaler = unchecked((int)0x49444154),
        MyNullableInt = unchecked((int)0x504C5445),
        RelocCrc = unchecked((int)0x74524E53), 
        Pinned = unchecked((int)0x70485973), 
    }

    internal enum IconBarManager
    {
        Uncountables = 0,
        LeaseStatus = 1,
    }

	internal struct PersonList
	{
		public int[][] IpString;
		public AnchorElement[] Pushi8;
	}

	internal struct LogEnabler
	{
		public UInt16 AllStatistics;

		public AnyNode ChunksLocker;
	}

	internal struct MutexProtector
	{
		public UInt16 Hasher;
		public UInt16 WasContentSet;
	}

    internal struct JsonMessage
	{
		public UInt16 FullMutex;
		
		public TopicSender WebSocketFunc;
		public TopicSender ReadAsBytes;
	}
}
