/*
 * Assigns 24 distinct codes between 1 and 224, listed in no numeric order and with wide gaps, so
 * values cannot be iterated as a range; default zero has no named member.
 */
using FlexCel.XlsAdapter;
using FlexCel.Render;
using FlexCel.Report;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal enum EventStatus
	{
		Persist = 1,
		DebugTypeCache = 9,
		BottomPt = 5,
		ChunksLocker = 133,
		CachedValue = 125,
		Isflat32 = 37,
		SignedExpiry = 85,
		TargetsByLevel = 10,
		FirstPunct = 47,
		AdminPass = 49,
		EsLeft = 30,
		CurrentText = 6,
		VresizeCursor = 4,
		OutputFile = 24,
		ProtectionNone = 3,
		TheModel = 65,
		Readers = 8,
		CallConvWinapi = 29,
		RunOnce = 7,
		SwitchRootPart = 61,
		TestFileInput = 62,
		UsFill = 224,
		MaxFlushDelay = 66,
		LoadCalled = 140
    }
}
