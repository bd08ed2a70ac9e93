using System.Xml.XPath;
using System.Xml.Serialization;
using System.Text.RegularExpressions;

#if(FRAMEWORK30)
using System.Collections.Concurrent;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.CompilerServices;
#endif
#if (COMPACTFRAMEWORK)
using OpenNETCF.ComponentModel;
#endif

using FlexCel.Render;
using FlexCel.Core;

namespace FlexCel.Report
{
#pragma warning disable 219

internal enum CompilerAssign
{
	StreamingData = 0,
	NotSerialized = 1,
	ZeroEvent = 2,
	IndexRebuild = 3,
	RetryLimit = 4,
	SingleNodeWeb = 5,
	Senders = 6,
	CatchSym = 7,
	OnKeywordRole = 8,
	LastRead = 9,
	OnRemove = 10,
	UpperBound = 11,
	RealTrace = 12,
	OutputWriter = 13,
	FourthEventId = 14,
	PageKey = 15,
	LPStruct = 16,
	StartReturn = 17,
	SetQuota = 18,
	BlinkTimer = 19,
	OffCod = 20,
	YubicoBox = 21,
	FacebookClient = 22,
	NavigateTo = 23,
	PairRegex = 24,
	SecondEvent = 25,
	TabFocus = 26,
	NewBody = 27,
	NiSource = 28,
	DragPos = 29,
	SigningElement = 30,
	DecrementRole = 31,
	CmapIndex = 32,
	ThePattern = 33,
	TheThirdChain = 34,
	AnalyzedField = 35,
	Antelope = 36,
	Rotate180 = 37,
	EventMessage = 38,
	InlineMethod = 39,
	LogimelnoTrale = 40,
	CursorZoomIn = 41,
	TeamWrite = 42,
	FieldMap = 43,
	ImageHeight = 44,
	IsHidden = 45,
	TrimmedLength = 46,
	AmpersandSym = 47,
	OutStr = 48,
	RetryOperation = 49,
	ShowVersionEnv = 50,
	Grocery = 51,
	Diamond = 52,
	StaticEvents = 53,
	NoPeriod = 54,
	BoundElement = 55,
	CommitIdIndex = 56,
	CurLineEnd = 57,
	BytesRead = 58,
	ContentBuilder = 59,
	ParamDef = 60,
	Authenticate = 61,
	DecimalCtorInt = 62,
	Opened = 63,
	IsOnlyOneWord = 64,
	StateHandler = 65,
	Sentinel = 66,
	InNsSym = 67,
	SizeBuf = 68


}


internal enum FloodTool
{
	MagicHeader = 0,
	Match = 1,
	DumpRequest = 2,
	TestSender = 3

}


internal enum PencilTool
{
	ValueDocument = 0,
	Heads = 1,
	ConditionTrue = 2,
	LicenseLines = 3,

}


internal enum HardEncoder
{
	Associate = 0,
	PartitionKeys = 1,
	BlobClient = 2,
	StartOnLoad = 3,
	ResultExpr = 4

}


internal enum DtoSubObject
{
	CurToken = 0,
	ColumnBucket = 1,
	XmlIdentifier = 2

}


internal enum FragmentEffect
{

	ClassOrStruct = 0,
	Th32ModuleID = 1,
	VimDataImpl = 0x3E8,
	FirstEvent = 0x02,
	SubFactories = 0x03,
	Collapsed = 0x04,
	RelatedFinder = 0x05,
	Lightness = 0x3E9
}


internal enum LogEntry
{
	SendQueue = 0,
	MainClass = 1,
	SslStream = 2
}


internal enum SnToolTask
{
	Optimized = -1,
	FastCall = -2
}



internal enum StructInfo
{
	AlwaysShowUi = 0,
	MouseInput = 1,
	Symbol = 2
}


internal enum UpdateSettings
{
	AfterStart = 0,
	Expected = 1,
	FileSize = 2
}
}
