using System;
using FlexCel.Core;
using FlexCel.Report;
using FlexCel.Render;
#pragma warning disable 618

#if COREFX
using ImageSharp.Formats;
using ImageSharp;
#else
using System.Drawing.Imaging;
#endif

namespace FlexCel.XlsAdapter
{
    #region Private Classes
    internal enum BsonRegex : int
{
	OriginalMethod = 0,
	TokenExpired = 1,
}

	internal enum FileType : int
{
	CursorNotFound = 0,
	FakeDnsEnv = 1,
	LowerCase = 2,
	ScrollViewer = 3,
	Profiles = 4,
	DelayTime = 5,
	IpEndPoint = 7,
	UserLocale = 8,
	RepoStatus = 9,
	OffsetPattern = 10,
	DefAttribute = 11,
	HeightTree = 12,
	LoadCalled = 15,
	ContinuePrompt = 16,
	UserService = 17,
	ThenExpr = 18,
	PtSubject = 19,
	InRawPath = 20,
	IsFistNonWs = 21,
	AttributeCount = 22,
	SetVariables = 23,
	AdoUtil = 24,
	DataChunkBulk = 25,
	TheValues = 26,
	InputBindings = 27,
	FixedYear = 29,
	BufferStream = 30,
}

	internal enum GetResult : int
{
	BeforeRequest = 0,
	PreviewPlace = 1,
	BottomFiller = 2,
	WuQuantizer = 3,
	SystemStats = 4,
}

	internal enum Meeting : int
{
	NameProperty = 0,
	HeaderProperty = 1,
	ConfigsCmd = 2,
	CurrentLM = 3,
	Trashcan = 4,
}

	internal enum Montgomery : int
{
	Prepare4 = 5,
	Processors = 16,
	CtDifference = 32,
	BuildinEvents = 64,
}

	internal enum OptionType : int
{
	AnyString = 0,
	FullPathName = 1,
}

	internal interface SharpGridView
{
	void TestLessThan(int Chrome, int TextAlignment, int PrimalityTest, bool SelectLambda);
	int FormatCommas();
	int AmIHealthyFork();
	ShopperMap ForProperty(int RawJson);

	bool WithModel();
}

	internal interface SpaceHelpers
{
	bool Reshow(int TypeElements, int AllDayLower, out Applications ModifierType);
	bool SpeedTest(int DBPassword, int BaseURI, out AMB_Settings OriginalObject);
	NumberState HResult
	{
		get;
	}

	BlueFunction UpdateOffsets(int Finalize, int HasFile);
	AMB_Settings GetExpression(int PhysicalPaths, int SegmentsCount);
}

	[Flags]
	internal enum UserNullable : int
{
	AssemblyTitle = 0,
	RWithMeta = 1,
	InvalidGrant = 4,
	ResourceXslt = 8,
	PicasaWeb = 16,
	ServerBusy = 256,
}
#endregion Private Classes
}
