/*
 * Holds a token array plus a cursor, EvalComplete, and evaluates the array from the end.
 * HasNullCheck sets the cursor to the length, and each DoDecode steps back one and returns that
 * token, whose Evaluate receives this host and can pull its own operands the same way. Exceptions
 * thrown during a step become formula error values. The same cursor is used by editing helpers
 * that replace the current token, or remove it and renumber positions held by other tokens.
 */
using System;
using System.Collections;
using FlexCel.Core;

namespace FlexCel.Core;

internal class SuspensionHost : IEnumerable
{
	private TParsedToken[] MaxAuthAge;

	/// <summary>
	/// During evaluation the cursor sits one past the next token to read, and 0 or below means no
	/// token is left.
	/// </summary>
	private int EvalComplete = 0;

	internal int VisitedNodes = 0;

	internal int AutoIndexId => MaxAuthAge?.Length ?? 0;

	internal bool ResultPaths => MaxAuthAge == null || MaxAuthAge.Length == 0;

	internal SuspensionHost(TParsedToken[] CachedChunks)
	{
		MaxAuthAge = CachedChunks;
	}

	internal void HasNullCheck()
	{
		EvalComplete = MaxAuthAge?.Length ?? 0;
	}

	internal void GetSPPRounds()
	{
		EvalComplete = -1;
	}

	internal int AssignTest()
	{
		return EvalComplete;
	}

	internal void FillProperties(int IsTrue)
	{
		EvalComplete = IsTrue;
	}

	/// <summary>
	/// True at the start, when no token remains before the cursor; LoadSettings is the forward
	/// counterpart and is true at or past the last index.
	/// </summary>
	internal bool SetOptions()
	{
		if (MaxAuthAge == null || EvalComplete <= 0)
		{
			return true;
		}
		return false;
	}

	internal bool LoadSettings()
	{
		if (MaxAuthAge == null || EvalComplete >= MaxAuthAge.Length - 1)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Pre-decrements, so with 3 tokens the first call after HasNullCheck returns index 2, the last
	/// token.
	/// </summary>
	internal TParsedToken DoDecode()
	{
		EvalComplete--;
		return MaxAuthAge[EvalComplete];
	}

	internal TParsedToken AddBefore()
	{
		EvalComplete--;
		// Skips InvertType tokens while stepping back; WriteReloc does the same search without
		// moving the cursor and returns null when no such token is found.
		while (EvalComplete >= 0 && MaxAuthAge[EvalComplete] is InvertType)
		{
			EvalComplete--;
		}
		return MaxAuthAge[EvalComplete];
	}

	internal TParsedToken WriteReloc()
	{
		int i;
		for (i = EvalComplete - 1; i >= 0 && MaxAuthAge[i] is InvertType; i--)
		{
		}
		if (i < 0)
		{
			return null;
		}
		return MaxAuthAge[i];
	}

	internal TParsedToken ModeKindTest()
	{
		EvalComplete++;
		return MaxAuthAge[EvalComplete];
	}

	internal void TestFunctions()
	{
		if (EvalComplete < 0 || EvalComplete >= AutoIndexId)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
		}
		// Removes the token at the cursor: with 5 tokens and cursor 2, old tokens 3 and 4 move to
		// positions 2 and 3. Tokens after the removed one get every stored position above -1
		// lowered, and tokens before it get only positions above the cursor lowered.
		TParsedToken[] array = new TParsedToken[MaxAuthAge.Length - 1];
		for (int i = MaxAuthAge.Length - 1; i > EvalComplete; i--)
		{
			array[i - 1] = MaxAuthAge[i];
			GetProxyType(MaxAuthAge[i], -1);
		}
		for (int num = EvalComplete - 1; num >= 0; num--)
		{
			array[num] = MaxAuthAge[num];
			GetProxyType(array[num], EvalComplete);
		}
		MaxAuthAge = array;
	}

	public static void GetProxyType(TParsedToken Locality, int UnsavedValue)
	{
		// Lowers by one each stored position above UnsavedValue for the three token types that
		// hold such positions; other tokens are left alone.
		if (Locality is UriIdentifier uriIdentifier)
		{
			if (uriIdentifier.MaxLine > UnsavedValue)
			{
				uriIdentifier.MaxLine--;
			}
			return;
		}
		if (Locality is LeafArray leafArray)
		{
			for (int i = 0; i < leafArray.RightRole.Length; i++)
			{
				if (leafArray.RightRole[i] > UnsavedValue)
				{
					leafArray.RightRole[i]--;
				}
			}
			return;
		}
		if (Locality is SampleSignaler sampleSignaler && sampleSignaler.ColonRole > UnsavedValue)
		{
			sampleSignaler.ColonRole--;
		}
	}

	internal void AddSubscriber()
	{
		EvalComplete--;
	}

	internal void IsFixed(int ParentElement)
	{
		EvalComplete = ParentElement;
	}

	internal object PutUser(TFormulaCellContext CancelRoute, TEvalState IsoDateUtc, TEvaluationId MinHistory)
	{
		// Each entry point rewinds the cursor to the end first, so evaluation always starts from
		// the last token.
		HasNullCheck();
		return EvaluateNext(CancelRoute, IsoDateUtc, MinHistory);
	}

	internal object FlipBit(TFormulaCellContext UpdateUrl, TRangeAggregator MaxPageSize, TEvalState CaretBlinkTime, TEvaluationId Pathname)
	{
		HasNullCheck();
		return EvaluateNextWith(UpdateUrl, MaxPageSize, CaretBlinkTime, Pathname);
	}

	internal object GetDisplayName(TFormulaCellContext LocationImage, TEvalState TabIndex, TEvaluationId VoiceName)
	{
		HasNullCheck();
		return TestMonthShift(LocationImage, TabIndex, VoiceName);
	}

	internal object EvaluateNext(TFormulaCellContext SourceMember, TEvalState EntryPoint, TEvaluationId CanShutdown)
	{
		if (SourceMember.CurrentSearch || SourceMember.ViewLocator > 0)
		{
			return EvaluateNextWith(SourceMember, PositionMode.TheDescription, EntryPoint, CanShutdown);
		}
		return EvaluateNextWith(SourceMember, AboutDialog.Expander, EntryPoint, CanShutdown);
	}

	internal object EvaluateNextWith(TFormulaCellContext CurrentResults, TRangeAggregator IncludeLinks, TEvalState UtcInstance, TEvaluationId Original)
	{
		// A null aggregator falls back to EvaluateNext, which picks one from the context.
		if (IncludeLinks == null)
		{
			return EvaluateNext(CurrentResults, UtcInstance, Original);
		}
		// OverflowException derives from ArithmeticException, and ArgumentOutOfRangeException from
		// ArgumentException, so each is caught before its base to map to ErrNum.
		try
		{
			// A cursor of 0 means no operand is left, which is reported as ErrNA rather than as an
			// exception.
			if (EvalComplete <= 0)
			{
				return TFlxFormulaErrorValue.ErrNA;
			}
			return DoDecode().Evaluate(this, CurrentResults, IncludeLinks, UtcInstance, Original);
		}
		catch (FlexCelException)
		{
			return TFlxFormulaErrorValue.ErrNA;
		}
		catch (FormatException)
		{
			return TFlxFormulaErrorValue.ErrValue;
		}
		catch (OverflowException)
		{
			return TFlxFormulaErrorValue.ErrNum;
		}
		catch (ArithmeticException)
		{
			return TFlxFormulaErrorValue.ErrValue;
		}
		catch (ArgumentOutOfRangeException)
		{
			return TFlxFormulaErrorValue.ErrNum;
		}
		catch (ArgumentException)
		{
			return TFlxFormulaErrorValue.ErrNum;
		}
	}

	internal object TestMonthShift(TFormulaCellContext Optimization, TEvalState Messaging, TEvaluationId OrderedNodes)
	{
		if (EvalComplete <= 0)
		{
			return TFlxFormulaErrorValue.ErrNA;
		}
		return DoDecode().ReadResolution(this, Optimization, Messaging, OrderedNodes);
	}

	internal bool AllAssetsEqual()
	{
		if (EvalComplete <= 0)
		{
			return false;
		}
		return DoDecode().BIDivide(this);
	}

	internal TParsedTokenList MethodCallTest()
	{
		return new TParsedTokenList(MaxAuthAge);
	}

	internal TParsedTokenList ToDoubleWorks()
	{
		if (MaxAuthAge == null)
		{
			return new TParsedTokenList(MaxAuthAge);
		}
		// Builds a list of per-token copies from TestNoLock, unlike MethodCallTest, which passes
		// the array itself.
		TParsedToken[] array = new TParsedToken[MaxAuthAge.Length];
		for (int i = 0; i < array.Length; i++)
		{
			array[i] = MaxAuthAge[i].TestNoLock();
		}
		return new TParsedTokenList(array);
	}

	internal bool ConfirmtName(TParsedTokenList DialogName)
	{
		if (DialogName == null)
		{
			return false;
		}
		if (DialogName.AutoIndexId != AutoIndexId)
		{
			return false;
		}
		for (int num = AutoIndexId - 1; num >= 0; num--)
		{
			// Counts must match, and each pair must match either by reference or by GetCursorPos,
			// the token's own value comparison.
			if (!ReferenceEquals(MaxAuthAge[num], DialogName.FailFace[num]) && !MaxAuthAge[num].GetCursorPos(DialogName.FailFace[num]))
			{
				return false;
			}
		}
		return true;
	}

	internal void SetToolTip(int AnotherThing, int SpaRoom2, ManualMapper IsEditing)
	{
		// The current token must be a DatasSym32, or the cast throws InvalidCastException. It is
		// replaced by the result of CastFromString, which the base class rejects with ErrInternal.
		MaxAuthAge[EvalComplete] = ((DatasSym32)MaxAuthAge[EvalComplete]).CastFromString(AnotherThing, SpaRoom2, IsEditing);
	}

	internal void IsZero(int Decimal2, int IsListening, ManualMapper IsNullableType)
	{
		((DatasSym32)MaxAuthAge[EvalComplete]).GetCountBasic(Decimal2, IsListening, IsNullableType);
	}

	internal TParsedToken BuildModQuery(int CapturedScopes)
	{
		return MaxAuthAge[CapturedScopes];
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return MaxAuthAge.GetEnumerator();
	}

	public void BitAnd()
	{
		// Overwrites the current token with a relative ReplayProxy of kind Operator at row 0,
		// column 0.
		MaxAuthAge[EvalComplete] = new ReplayProxy(TParsedTokenKind.Operator, 0, 0, false, false);
	}

	internal bool AsTask()
	{
		if (MaxAuthAge.Length != 1)
		{
			return false;
		}
		return MaxAuthAge[0] is TextType;
	}

	internal void RegisterArray()
	{
		// Pops one token and asks BIDivide; a false result or an empty stack becomes
		// ErrFormulaInvalid.
		if (!AllAssetsEqual())
		{
			FlxMessages.ThrowException(FlxErr.ErrFormulaInvalid, "");
		}
	}

	internal void CompileQuery(string ComboBox, string IsWarning)
	{
		TParsedToken[] maxAuthAge = MaxAuthAge;
		for (int i = 0; i < maxAuthAge.Length; i++)
		{
			maxAuthAge[i].Restart(ComboBox, IsWarning);
		}
	}
}
