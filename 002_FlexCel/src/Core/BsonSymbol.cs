/*
 * Dispatches functions whose data arguments are followed by CurrentTotal selector arguments.
 * TestFSync maps a function number from 1 to 19 onto a fixed helper and hands it the FArgCount -
 * CurrentTotal data arguments and the caller's copied options. SetLineInfo then skips the selector
 * tokens so the list ends past this call. Start4 folds one value into a running result for four of
 * the aggregators.
 */
namespace FlexCel.Core;

internal class BsonSymbol : PropertyKey
{
	internal BsonSymbol(int SQLite, TParsedTokenKind TypeMaps, TFunctionAndCache Product, int ConsumedData, bool SizeOnDisk, bool OpeningBracket)
		: base(SQLite, TypeMaps, Product, ConsumedData, SizeOnDisk, OpeningBracket)
	{
	}

	/// <summary>
	/// Every case evaluates the data first and only then skips the selectors; if the list runs out
	/// while skipping, the computed result is dropped and ErrNA is returned.
	/// </summary>
	protected object TestFSync(TParsedTokenList IsHidden, TFormulaCellContext MaxRedirects, TEvalState Base64Encoder, ref TEvaluationId BookName, int CommandText, TEvalState ContinueToken)
	{
		object result = null;
		switch (CommandText)
		{
		case 1:
			result = WriteEnd(IsHidden, MaxRedirects, Evaluator.ShouldEmbedUrl, ContinueToken, BookName, Names: false);
			if (!SetLineInfo(IsHidden))
			{
				return TFlxFormulaErrorValue.ErrNA;
			}
			return result;
		case 2:
			result = WriteEnd(IsHidden, MaxRedirects, Evaluator.InlineObjects, ContinueToken, BookName, Names: true);
			if (!SetLineInfo(IsHidden))
			{
				return TFlxFormulaErrorValue.ErrNA;
			}
			return result;
		case 3:
			result = WriteEnd(IsHidden, MaxRedirects, Evaluator.NavPage2, ContinueToken, BookName, Names: true);
			if (!SetLineInfo(IsHidden))
			{
				return TFlxFormulaErrorValue.ErrNA;
			}
			return result;
		// Cases 4, 5, 6 and 9 give base.Evaluate the aggregators that Start4 folds as running
		// maximum, minimum, product and sum.
		case 4:
			result = base.Evaluate(IsHidden, MaxRedirects, TRangeAggregator.MinErrDist, ContinueToken, BookName);
			if (!SetLineInfo(IsHidden))
			{
				return TFlxFormulaErrorValue.ErrNA;
			}
			return result;
		case 5:
			result = base.Evaluate(IsHidden, MaxRedirects, TRangeAggregator.RemoteAddress, ContinueToken, BookName);
			if (!SetLineInfo(IsHidden))
			{
				return TFlxFormulaErrorValue.ErrNA;
			}
			return result;
		case 6:
			result = base.Evaluate(IsHidden, MaxRedirects, TRangeAggregator.IterationCount, ContinueToken, BookName);
			if (!SetLineInfo(IsHidden))
			{
				return TFlxFormulaErrorValue.ErrNA;
			}
			return result;
		// Cases 7 and 8 call GetPixelSize with offset 1 and 0, so the second-pass total is divided
		// by count minus one or by count before the square root.
		case 7:
			result = MemberIcon.GetPixelSize(checked(FArgCount - CurrentTotal), CurrentLocale: false, 1, IsHidden, MaxRedirects, ContinueToken, BookName);
			if (!SetLineInfo(IsHidden))
			{
				return TFlxFormulaErrorValue.ErrNA;
			}
			return result;
		case 8:
			result = MemberIcon.GetPixelSize(checked(FArgCount - CurrentTotal), CurrentLocale: false, 0, IsHidden, MaxRedirects, ContinueToken, BookName);
			if (!SetLineInfo(IsHidden))
			{
				return TFlxFormulaErrorValue.ErrNA;
			}
			return result;
		case 9:
			result = base.Evaluate(IsHidden, MaxRedirects, TRangeAggregator.InEmacs, ContinueToken, BookName);
			if (!SetLineInfo(IsHidden))
			{
				return TFlxFormulaErrorValue.ErrNA;
			}
			return result;
		// Cases 10 and 11 do the same for GetFakePeoples, whose sum of squared deviations is
		// divided by count minus one or by count.
		case 10:
			result = TVarianceFunction.GetFakePeoples(FArgCount, CurrentTotal, SerializeJson: false, MainAssembly: false, 1, IsHidden, MaxRedirects, ContinueToken, BookName);
			if (!SetLineInfo(IsHidden))
			{
				return TFlxFormulaErrorValue.ErrNA;
			}
			return result;
		case 11:
			result = TVarianceFunction.GetFakePeoples(FArgCount, CurrentTotal, SerializeJson: false, MainAssembly: false, 0, IsHidden, MaxRedirects, ContinueToken, BookName);
			if (!SetLineInfo(IsHidden))
			{
				return TFlxFormulaErrorValue.ErrNA;
			}
			return result;
		case 12:
			result = EventExpr.AsSerialized(IsHidden, MaxRedirects, checked(FArgCount - CurrentTotal), ContinueToken, BookName);
			if (!SetLineInfo(IsHidden))
			{
				return TFlxFormulaErrorValue.ErrNA;
			}
			return result;
		case 13:
			result = TextAnchorNode.SortArray(checked(FArgCount - CurrentTotal), IsHidden, MaxRedirects, ContinueToken, BookName);
			if (!SetLineInfo(IsHidden))
			{
				return TFlxFormulaErrorValue.ErrNA;
			}
			return result;
		// Cases 14 to 19 accept exactly two data arguments; any other count returns ErrValue
		// before either the helper or the selector skip runs.
		case 14:
			if (checked(FArgCount - CurrentTotal) != 2)
			{
				return TFlxFormulaErrorValue.ErrValue;
			}
			result = LeafLong.WasObserved(StringComparing: true, IsHidden, MaxRedirects, ContinueToken, BookName);
			if (!SetLineInfo(IsHidden))
			{
				return TFlxFormulaErrorValue.ErrNA;
			}
			return result;
		case 15:
			if (checked(FArgCount - CurrentTotal) != 2)
			{
				return TFlxFormulaErrorValue.ErrValue;
			}
			result = LeafLong.WasObserved(StringComparing: false, IsHidden, MaxRedirects, ContinueToken, BookName);
			if (!SetLineInfo(IsHidden))
			{
				return TFlxFormulaErrorValue.ErrNA;
			}
			return result;
		case 16:
			if (checked(FArgCount - CurrentTotal) != 2)
			{
				return TFlxFormulaErrorValue.ErrValue;
			}
			result = UnaryPixelOps.GetArgArray(leftToRight: false, clean: false, IsHidden, MaxRedirects, ContinueToken, BookName);
			if (!SetLineInfo(IsHidden))
			{
				return TFlxFormulaErrorValue.ErrNA;
			}
			return result;
		case 17:
			if (checked(FArgCount - CurrentTotal) != 2)
			{
				return TFlxFormulaErrorValue.ErrValue;
			}
			result = UnaryPixelOps.GetArgArray(leftToRight: true, clean: false, IsHidden, MaxRedirects, ContinueToken, BookName);
			if (!SetLineInfo(IsHidden))
			{
				return TFlxFormulaErrorValue.ErrNA;
			}
			return result;
		case 18:
			if (checked(FArgCount - CurrentTotal) != 2)
			{
				return TFlxFormulaErrorValue.ErrValue;
			}
			result = UnaryPixelOps.GetArgArray(leftToRight: false, clean: true, IsHidden, MaxRedirects, ContinueToken, BookName);
			if (!SetLineInfo(IsHidden))
			{
				return TFlxFormulaErrorValue.ErrNA;
			}
			return result;
		case 19:
			if (checked(FArgCount - CurrentTotal) != 2)
			{
				return TFlxFormulaErrorValue.ErrValue;
			}
			result = UnaryPixelOps.GetArgArray(leftToRight: true, clean: true, IsHidden, MaxRedirects, ContinueToken, BookName);
			if (!SetLineInfo(IsHidden))
			{
				return TFlxFormulaErrorValue.ErrNA;
			}
			return result;
		// Function numbers outside 1 to 19, including 0 and negatives, are reported as
		// unimplemented through ListIterations and give ErrValue.
		default:
			MaxRedirects.ListIterations(TUnsupportedFormulaErrorType.FunctionalityNotImplemented, TwoWay.ResourceFiles);
			return TFlxFormulaErrorValue.ErrValue;
		}
	}

	/// <summary>
	/// Advances past CurrentTotal tokens, returning false as soon as Retrieve fails and true at
	/// once when CurrentTotal is 0.
	/// </summary>
	private bool SetLineInfo(TParsedTokenList ModelValidator)
	{
		for (int i = 0; i < CurrentTotal; i = checked(i + 1))
		{
			if (!ModelValidator.Retrieve())
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// IsNestedFamily is the new value, Unfold the running result, and MinifyOutput marks the first
	/// value, which is copied in as is for maximum, minimum and product.
	/// </summary>
	internal override void Start4(double IsNestedFamily, ref double Unfold, bool MinifyOutput, TRangeAggregator LineNumbers)
	{
		// Running maximum: with values 3, 5, 2 Unfold goes 3, 5, 5.
		if (LineNumbers == TRangeAggregator.MinErrDist)
		{
			if (MinifyOutput || IsNestedFamily > Unfold)
			{
				Unfold = IsNestedFamily;
			}
		}
		else if (LineNumbers == TRangeAggregator.RemoteAddress)
		{
			// Running minimum: with values 3, 5, 2 Unfold goes 3, 3, 2.
			if (MinifyOutput || IsNestedFamily < Unfold)
			{
				Unfold = IsNestedFamily;
			}
		}
		else if (LineNumbers == TRangeAggregator.InEmacs)
		{
			// The sum ignores MinifyOutput and adds to whatever Unfold held on entry.
			Unfold += IsNestedFamily;
		}
		else if (LineNumbers == TRangeAggregator.IterationCount)
		{
			// Product: the first value replaces Unfold and later ones multiply it, so 2, 3, 4 give
			// 24; any other aggregator leaves Unfold unchanged.
			if (MinifyOutput)
			{
				Unfold = IsNestedFamily;
			}
			else
			{
				Unfold *= IsNestedFamily;
			}
		}
	}
}
