using System;
namespace FlexCel.Core;

/// <summary>
/// Standard deviation computed in two passes: the mean first, then the sum of squared deviations
/// around it.
/// </summary>
internal abstract class MemberIcon : LoggingLevel
{
	private readonly int RequestTokens;

	protected bool TailLength;

	internal MemberIcon(int NullTwo, SortHelpers TotalIndexSize, ArrayWrapper LayoutNames, int Version2, bool TableEndpoint)
		: base(NullTwo, TotalIndexSize, LayoutNames)
	{
		RequestTokens = Version2;
		TailLength = TableEndpoint;
	}

	internal override object HashSettings(BaseClass ViewportHeight, InsertMarker Organization, CastTask Updated, StopOption IndentCaseBody, MyEnum2 AdapterType)
	{
		return GetPixelSize(AllEscaped, TailLength, RequestTokens, ViewportHeight, Organization, IndentCaseBody, AdapterType);
	}

	/// <summary>
	/// SequenceNumber gives the degrees-of-freedom offset: 1 for the sample form and 0 for the
	/// population form. For example, the values 2, 4, 6 have mean 4 and squared deviations summing
	/// to 8, so the sample result is sqrt(8/2) = 2.
	/// </summary>
	internal static object GetPixelSize(int IsForwardRef, bool CurrentLocale, int SequenceNumber, BaseClass SetType, InsertMarker StringA, StopOption ReflectionName, MyEnum2 Encodings)
	{
		UrlCategory Remainder = (CurrentLocale ? UrlCategory.InlineObjects : UrlCategory.ShouldEmbedUrl);
		int savedPosition = SetType.Collect();
		AllUsersReader firstPass = FullLine(IsForwardRef, SetType, StringA, Remainder, ReflectionName, Encodings, CurrentLocale);
		if (firstPass.Writing)
		{
			return firstPass.Group;
		}
		if (firstPass.CatchBlocks <= 0L)
		{
			return TFlxFormulaErrorValue.ErrDiv0;
		}
		double mean = firstPass.KeyFinder / firstPass.CatchBlocks;
		// The argument position is restored so the second pass reads the same arguments again.
		SetType.TryMoveToAnyOf(savedPosition);
		AllUsersReader secondPass = FullLine(IsForwardRef, SetType, StringA, new ArraySeq_sbyte(mean, CurrentLocale), ReflectionName, Encodings, CurrentLocale);
		if (secondPass.Writing)
		{
			return secondPass.Group;
		}
		// At least two values are required here, even when the divisor is n.
		if (secondPass.CatchBlocks <= 1L)
		{
			return TFlxFormulaErrorValue.ErrDiv0;
		}
		return Math.Sqrt(secondPass.KeyFinder / checked(secondPass.CatchBlocks - SequenceNumber));
	}
}
