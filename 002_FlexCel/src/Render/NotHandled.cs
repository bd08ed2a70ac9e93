using System;
#if (MONOTOUCH || WPF)
using PointF = FlexCel.Core.TPointF;
using RectangleF = FlexCel.Core.TRectangleF;
using FlexCel.Core;
#else
using System.Drawing;
#endif

namespace FlexCel.Render
{
	#region Not Handled
	internal enum NotHandled
	{
		TheFlashObject,
		TestRead = 53,
		SnNewFPO = 55,
		WuQuantizer = 258,
		ProgramStart = 259,
		ProfileRead = 260,
		Amazon = 261,
		SourceCount = 262,
		Track = 263,
		CheckMessages = 264,
		AllOperations = 295,
		ScopeDocument = 313,
		FileExtension = 322,
		AllowNull = 329,
		OriginalChain = 513,
		DelegateRemove = 521,
		Rotate90CCW = 529,
		Subscribers = 531,
		EventCalls = 532,
		DatabaseStatus = 544,
		VaryByType = 552,
		Normals = 561,
		ComErrorMask = 564,
		IsFiltering = 804,
		StateDisplay = 805,
		MarkerElement = 522,
		EndColor = 523,
		ActualUser = 524,
		MyEvent = 525,
		CmapLength = 526,
		ProjectionRole = 527,
		PublicKey = 1040,
		Launching = 1042,
		LogsEnv = 1045,
		AsyncOneWay = 1046,
		ChunkLower = 1048,
		HalfDown = 1049,
		BufferType = 1065,
		NextRoleIndex = 1078,
	    TriggersByKey = 1313,
		IsAdded = 1336,
		MethodFilter = 1352,
		NewParameter = 1051,
		Level1 = 1055,
		Registries = 1564,
		ShuttingDown = 1565,
		StateActive = 30,
		Converter = 2074,
		PeakWorkingSet = 2851,
		FontSelector = 1574,
		FlagAbstract = 298,
		LeftShiftRole = 299,
		PollRate = 300,
		Bundle = 301,
		AssetLinks = 302,
		AtomServiceDoc = 2071,
		UserStringHeap = 2096,
		PixClose = 2338,
		DeltaLineEnd = 2610,
		HeaderAlign = 3379,
		StateText = 2368,
		ScrollOwner = 2881,
		TimeDateStamp = 3907,
		HasThis = 496,
		LogicalOr = 247,
		ExternalTcp = 505,
		TheSource = 762,
		ErrorMode = 763,
		Module32 = 764,
		ToolbarRight = 1791,
	}
	#endregion
}
