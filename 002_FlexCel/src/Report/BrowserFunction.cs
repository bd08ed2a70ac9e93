/*
 * Declares internal enumerations, a struct of three fields and an interface exposing two read-only
 * integers.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    #region Private Classes
    internal enum ChromedEnpoint : int
{
	HasRootClass = 0,
	ReadOnlyS = 1,
	DisplayName = 2,
}

	internal enum DateFormat : int
{
	LastdayOffset = 0,
	NameTerminator = 1,
	LicenseFile = 2,
	InvalidRange = 3,
}

	/// <summary>
	/// Both members are negative, so default(GeneralItemDto) is 0 and matches neither.
	/// </summary>
	internal enum GeneralItemDto : int
{
	Launched = -1,
	IsSingleProc = -2,
}

	internal interface GetCultureInfo
{
	int RootVisual
	{
		get;
	}

	int SendEmails
	{
		get;
	}
}

	internal enum HostFactory : int
{
	TraceSwitch = 0,
	MediaElement = 1,
	Mkrefany = 2,
	Labelloc = 3,
	Clipboard = 4,
}

	internal struct MvxThreadSleep
{
	public string? TargetRole;
	public StringLower? ConstantValue;
	public TOneCellValue OptionalMap;
}

	/// <summary>
	/// Declaration order is not value order: 0 to 5 appear shuffled, together with 1000 and 1001.
	/// </summary>
	internal enum NullIdentifier : int
{
	EndConstructor = 1000,
	AuthOffset = 2,
	ShowSpaces = 4,
	OpenIdCategory = 3,
	ConfigsJson = 5,
	SiteUrl = 0,
	Modifiers = 1,
	RegistryUrlKey = 1001,
}

	internal enum QueryBlock : int
{
	UlRvaStart = 0,
	StateExecuting = 1,
	LockWaitMsecs = 2,
}

	internal enum RpcTypes : int
{
	DESCENDING = 0,
	MemberRole = 1,
	PropertyPtr = 2,
	CurrentOS = 3,
}
#endregion Private Classes
}
