/*
 * Declares two enums of numbered codes, two Lifted subclasses and BundleConfig, a base that wraps
 * one CallsiteInfo. Each subclass builds its AddMany value from three BeginChange results and
 * returns a fresh instance of its own type through Replace4. BundleConfig bases equality, hashing,
 * text and checksum on ProxyDefault alone, and ClearIndent copies a converted ProxyDefault into
 * another instance.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Globalization;
using System.Security.Cryptography;

using FlexCel.Render;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Core
{
internal enum GrandParent
{
	GrowAsNeeded = 1,
	ContentRange = 2,
	AuthBasic401 = 3,
	ExternalHttp = 4,
	Runtime = 5,
	StaticMethods = 6,
	DeclaredKey = 7,
	LengthTable = 8,
	NeedsAction = 9,
	LabelInputHist = 10,
	Customizations = 11,
	SortedEdges = 12,
	StateEquals = 13,
	EsConnection = 14,
	Anonymous = 15,
	BitwiseOr = 16,
	ScriptName = 17,
	PathName = 18,
	MethodName = 19,
	DeleteQuery = 20,
	PlusMe = 21,
	Accept = 22,
	TheParent = 23,
	/// <summary>
	/// Creators is -1, so no member has the value 24; numbering also jumps from 47 to 57 at
	/// FieldName.
	/// </summary>
	Creators = -1,
	SupportedFlags = 25,
	JobFired = 26,
	Replay = 27,
	CharacterSet = 28,
	FixedValue = 29,
	IsExpandedForm = 30,
	RightShiftRole = 31,
	UpperBounds = 32,
	Func = 33,
	SignOutFunc = 34,
	TextWrapping = 35,
	OldGossip = 36,
	Registered = 37,
	ContinuePrompt = 38,
	Servers = 39,
	Segments = 40,
	RaiseEvent = 41,
	FnDo0 = 42,
	MaxAge = 43,
	TheTuple = 44,
	ChildModels = 45,
	ActionResolver = 46,
	SecondPage = 47,

	FieldName = 57,
	Scavenged = 58,
	Login = 59,
	TState = 60,
	IsFirst = 61

}

internal enum MatcherHelpers
{
	WindowInput = 0,
	KeySelector = 1,
	AsOfDateTime = 2,
}

internal class MySmtpClient : Lifted
{

	protected override double AddMany(int pIdx, TDrawingRelativeRect CoercedValue, Guid RxOidIndex)
	{
		// The result is the first value plus the second minus the third; for example, 2 + 3 - 1
		// gives 4.
		return ProxyDefault.BeginChange(pIdx, CoercedValue, RxOidIndex) + TheJson.BeginChange(pIdx, CoercedValue, RxOidIndex) - RoundTrip.BeginChange(pIdx, CoercedValue, RxOidIndex);
	}



	internal override string UnboxIfNeeded()
	{
		return "+-";
	}



	public override LogEnabler AddKeyAndValue(MapperRegistry log)
	{
		return Replace4(new MySmtpClient(), log);
	}
}

internal class PapeUtilities : Lifted
{

	protected override double AddMany(int QualifiedName, TDrawingRelativeRect WindowTitle, Guid DataSubtype)
	{
		// The first two values are added, then divided by the third: (2 + 3) / 4 gives 1.25. A
		// zero divisor gives infinity or NaN under double division.
		double sum = ProxyDefault.BeginChange(QualifiedName, WindowTitle, DataSubtype) + TheJson.BeginChange(QualifiedName, WindowTitle, DataSubtype);
		return sum / RoundTrip.BeginChange(QualifiedName, WindowTitle, DataSubtype);
	}



	internal override string UnboxIfNeeded()
	{
		return "+/";
	}



	public override LogEnabler AddKeyAndValue(MapperRegistry CacheDirectory)
	{
		return Replace4(new PapeUtilities(), CacheDirectory);
	}
}




internal abstract class BundleConfig: LogEnabler
{

	internal CallsiteInfo ProxyDefault;

#region Object methods
	/// <summary>
	/// Serves as a hash function for the type.
	/// </summary>
	/// <returns>A hash code for the current object.</returns>
	public override int GetHashCode()
	{
		int result = 0;
		// Only ProxyDefault feeds the hash, which matches Equals comparing only that field.
		result ^= RgbFixture.ParseNumberNaN(new object[] { ProxyDefault });
		return result;
	}





	public override string ToString()
	{
		// Doubled braces print literal braces, giving the type name followed by ProxyDefault's
		// text in braces, such as "PapeUtilities{x}".
		return string.Format(CultureInfo.InvariantCulture, "{0}{{{1}}}", GetType().Name,  ProxyDefault.ToString());
	}
#endregion
#region Equals and operators
	public override bool Equals(object obj)
	{
	BundleConfig crCast = obj as BundleConfig;
		if (crCast == null) return false;
		// object.Equals treats two null fields as equal.
		if (!object.Equals(ProxyDefault, crCast.ProxyDefault)) return false;
		return true;
	}
#endregion




	internal override string GetCheckSum()
	{
		return ProxyDefault.DoAsserts();
	}

	public BundleConfig ClearIndent(BundleConfig log, MapperRegistry db)
	{
		// The target passed in receives the converted value and is returned; this instance's
		// ProxyDefault must be non-null.
		log.ProxyDefault = ProxyDefault.ODataStyleUrl(db);


		return log;
	}
}
}
