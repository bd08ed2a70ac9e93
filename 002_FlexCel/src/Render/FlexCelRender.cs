using System.Runtime.InteropServices;
using System.Xml.XPath;
using System.Xml.Serialization;

#if (FRAMEWORK30) 
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
#endif              

#if (COMPACTFRAMEWORK)
using OpenNETCF.ComponentModel;
#endif

using FlexCel.Core;

namespace FlexCel.Render
{
internal enum CV_real
{
	ComImport = 0,
	NewSlot = 1,
	Dynamic = 2,
	UriHttps = 3,
	FieldMarshals = 4,
	Extern = 5,
	SliceSize = 6,
	CssUrlRegex = 7,
	CheckLinked = 8,
	ParamCount = 9,
	PrefixElement = 10,
	ServerName = 11,
	ExcludeAll = 12,
	SourceSpanKey = 13,
	CompleteOnEOF = 14,
	CneHasValue = 15,
	IsStatic = 16,
	LastPublished = 17,
	OldParameter = 18,
	RetType = 19,
	EndColor = 20,
	KnownTypeTable = 21,
	HeadRequest = 22,
	EndOfDocument = 23

}

internal interface Event1
{
#region Methods
	FlexCel.Core.TUIRectangle GetListeners(FlexCel.Core.TXlsCellRange FriendlyName, FlexCel.Core.TUIRectangle CorrelationId, FlexCel.Core.TClientAnchor FalseBool);
	void WithinCircle(int ZoomCollection, int SmtpServer, MvxBindingMode ParentHwnd, OneRowTable MarkMap, ref FlexCel.Core.TUIRectangle Tomorrow, ref FlexCel.Core.TUIRectangle IsVirtual);

#endregion Methods
}

internal enum FakeScheduler
{
	Arglist = 0,
	Automatic = 1,
	EmptyArray = 2
}

internal enum GenericWriter
{
	NavPage2 = 0,
	MediaElement = 1,
	ViewCode = 2

}

internal enum KeyType
{
	Ckfinite = 0,
	DiskName = 1,
	TheName = 2
}

internal enum MyService
{
	FpSave = 0,
	Decimal32 = 1,
	CustomProfile = 2,
	Converted = 3

}

internal enum XorBlendOp
{
	StateDeleted = 0,
	ReturnUrlKey = 1,
	RecordRead = 2,
	CachePosition = 3,
	GitPath = 4

}

internal enum FindAllCommand
{
	VimImpl = 0,
	Register = 1,
	Startpoint = 2,
	HmacSha1 = 3

}

internal enum OAuthProvider
{
	ImATeapot = 0,
	LinkHtml = 1,
	Observations = 2,
	NullObject = 3,
	StateBlocked =4,
	TypeMap = 5,
	MessageText = 6,
	PollRate = 7,
	Restart = 8,
	ValueOf = 9,
	DateOnlyString = 10,
	NonVariant = 11

}

internal enum PolicyRequest
{
	TcpType = 0,
	HighAscii = 1,
	AtomJson = 2,
	BoxedFalse = 3,
	GridFile = 4
}

internal enum TimerType
{
	AppFunc = 0,
	LoggedInPanel = 1,
	CaseSym = 2,
	ResetContent = 3,
	Ldflda = 4,
	ReadInt = 5

}

internal enum OrderDtoString
{
	CurrentValue = 0,
	Idxtype = 1,
	EndLocation = 2,
	HttpFactory = 3

}

internal enum SparkleBubbles
{
	NotRole = 0,
	OldTextLength = 1,
	LastFlushSize = 2
}

internal enum OneRowTable
{
	YieldBreak = 0,
	Brightness = 1,
	ModeRaw = 2
}
}
