/*
 * Takes a mean in a first pass and rereads the same arguments in a second pass against it, then
 * returns the square root of the second-pass total over the count less an offset. Evaluate passes
 * its stored offset and flag to the static GetPixelSize, which BsonSymbol also calls directly.
 */
using System;
namespace FlexCel.Core;

internal abstract class MemberIcon : LoggingLevel
{
	private readonly int RequestTokens;

	protected bool TailLength;

	internal MemberIcon(int NullTwo, TParsedTokenKind TotalIndexSize, TFunctionAndCache LayoutNames, int Version2, bool TableEndpoint)
		: base(NullTwo, TotalIndexSize, LayoutNames)
	{
		RequestTokens = Version2;
		TailLength = TableEndpoint;
	}

	internal override object Evaluate(TParsedTokenList ViewportHeight, TFormulaCellContext Organization, TRangeAggregator Updated, TEvalState IndentCaseBody, TEvaluationId AdapterType)
	{
		return GetPixelSize(FArgCount, TailLength, RequestTokens, ViewportHeight, Organization, IndentCaseBody, AdapterType);
	}

	internal static object GetPixelSize(int IsForwardRef, bool CurrentLocale, int SequenceNumber, TParsedTokenList SetType, TFormulaCellContext StringA, TEvalState ReflectionName, TEvaluationId Encodings)
	{
		// CurrentLocale picks the first-pass evaluator and is also passed to both FullLine calls
		// and to the second pass's ArraySeq_sbyte.
		Evaluator Remainder = (CurrentLocale ? Evaluator.InlineObjects : Evaluator.ShouldEmbedUrl);
		int savedPosition = SetType.AssignTest();
		TValueAndCount firstPass = FullLine(IsForwardRef, SetType, StringA, Remainder, ReflectionName, Encodings, CurrentLocale);
		if (firstPass.InsideGrip)
		{
			return firstPass.Custom;
		}
		if (firstPass.Count <= 0L)
		{
			return TFlxFormulaErrorValue.ErrDiv0;
		}
		// The mean comes from the first pass; the list is then rewound to the saved position so
		// the second pass rereads the same arguments.
		double mean = firstPass.Value / firstPass.Count;
		SetType.FillProperties(savedPosition);
		TValueAndCount secondPass = FullLine(IsForwardRef, SetType, StringA, new ArraySeq_sbyte(mean, CurrentLocale), ReflectionName, Encodings, CurrentLocale);
		if (secondPass.InsideGrip)
		{
			return secondPass.Custom;
		}
		// A sample needs two values; a population's single value deviates 0.
		if (secondPass.Count - SequenceNumber <= 0L)
		{
			return TFlxFormulaErrorValue.ErrDiv0;
		}
		// A second-pass total of 12 with count 4 and offset 1 returns sqrt(12 / 3) = 2.
		return Math.Sqrt(secondPass.Value / checked(secondPass.Count - SequenceNumber));
	}
}
