/*
 * Value type holding seven flags, an int, a color and a string; InternalCancel returns the default
 * set, with every flag false, the int at LambdaStart (10), the color Automatic and the string
 * empty.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter;

struct TcpPackage
{
	internal const int LambdaStart = 10;

	internal bool DefaultFlags;
	internal bool PermitOnly;
	internal bool AuthReq;
	internal bool CtIntersection;
	internal bool AssemblyTask;
	internal bool PrepareCount;
	internal bool Intersect;
	internal int UuidStandard;
	internal TExcelColor EpochManager;
	internal string Implicit;

	internal static TcpPackage InternalCancel()
	{
		// Every field is assigned before the return, because a struct local must be fully assigned
		// before it can be used.
		TcpPackage Result;
		Result.DefaultFlags = false;
		Result.PermitOnly = false;
		Result.AuthReq = false;
		Result.CtIntersection = false;
		Result.AssemblyTask = false;
		Result.PrepareCount = false;
		Result.Intersect = false;
		Result.UuidStandard = LambdaStart;
		Result.EpochManager = TExcelColor.Automatic;
		Result.Implicit = string.Empty;

		return Result;
	}
}
