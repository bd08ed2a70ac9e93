/*
 * Classifies single token byte values by numeric range. Each kind test accepts one base value from
 * 32 to 61, plus the same value plus 32 and plus 64, so three byte codes share one kind. Binary
 * and unary operators use the plain ranges 3–17 and 18–21 instead. IsReferenceToken combines
 * twelve kind tests, and StartFetcher reaches the equivalent answer arithmetically by folding the
 * upper bands onto the base band first.
 */
namespace FlexCel.XlsAdapter;

internal static class DatabaseOpener
{
	internal const int Adaptor = 1;
	internal const int Awaiter = 2;
	internal const int InCall = 22;
	internal const int AttributeInfo = 23;
	internal const int Resource1 = 25;
	internal const int RedLevels = 26;
	internal const int Available = 27;
	internal const int DarkYellow = 28;
	internal const int DefaultWeight = 29;
	internal const int WaitTime = 30;
	internal const int CompileContext = 31;
	internal const int WorkProfile = 38;
	internal const int PrevInAEL = 39;
	internal const int InlineVar = 40;
	internal const int ProtocolOn = 41;
	internal const int MonthMap = 46;
	internal const int SourcePaths = 47;
	internal const int IntoAttribute = 6;
	internal const int EpochTime = 6;
	internal const int WorkRead = 2;
	internal const int VerMajor = 2;
	internal const int IsFistNonWs = -2;
	internal const int InitProvided = -2;

	/// <summary>
	/// True for 3 through 17 inclusive; 2 and 18 both give false.
	/// </summary>
	internal static bool IsBinaryOperator(byte SelectedNodes)
	{
		return SelectedNodes >= 3 && !(SelectedNodes > 17);
	}

	/// <summary>
	/// True only for 18 through 21, directly after the binary range, so the two operator tests
	/// never overlap.
	/// </summary>
	internal static bool IsUnaryOperator(byte PositionTagger)
	{
		return PositionTagger >= 18 && !(PositionTagger > 21);
	}

	/// <summary>
	/// The accepted codes are 33, 65 and 97, spaced 32 apart; the default branch handles 97 and
	/// every rejected value.
	/// </summary>
	internal static bool IsFunc(byte NewStartTime)
	{
		switch (NewStartTime)
		{
		default:
			return NewStartTime == 97;
		case 33:
		case 65:
			return true;
		}
	}

	internal static bool IsFuncVar(byte IsResolved)
	{
		switch (IsResolved)
		{
		default:
			return IsResolved == 98;
		case 34:
		case 66:
			return true;
		}
	}

	/// <summary>
	/// Accepts 32, 64 and 96; StartFetcher accepts these too, but IsReferenceToken does not.
	/// </summary>
	internal static bool IsArray(byte Clients)
	{
		switch (Clients)
		{
		default:
			return Clients == 96;
		case 32:
		case 64:
			return true;
		}
	}

	internal static bool IsName(byte ControlWorkQ)
	{
		switch (ControlWorkQ)
		{
		default:
			return ControlWorkQ == 99;
		case 35:
		case 67:
			return true;
		}
	}

	internal static bool IsRef(byte MappedType)
	{
		switch (MappedType)
		{
		default:
			return MappedType == 100;
		case 36:
		case 68:
			return true;
		}
	}

	internal static bool IsArea(byte SpaRoom14)
	{
		switch (SpaRoom14)
		{
		default:
			return SpaRoom14 == 101;
		case 37:
		case 69:
			return true;
		}
	}

	internal static bool IsRefErr(byte RecreateState)
	{
		switch (RecreateState)
		{
		default:
			return RecreateState == 106;
		case 42:
		case 74:
			return true;
		}
	}

	internal static bool IsAreaErr(byte JumpOrigins)
	{
		switch (JumpOrigins)
		{
		default:
			return JumpOrigins == 107;
		case 43:
		case 75:
			return true;
		}
	}

	internal static bool IsRefN(byte TimeExecution)
	{
		switch (TimeExecution)
		{
		default:
			return TimeExecution == 108;
		case 44:
		case 76:
			return true;
		}
	}

	internal static bool IsAreaN(byte CountChanging)
	{
		switch (CountChanging)
		{
		default:
			return CountChanging == 109;
		case 45:
		case 77:
			return true;
		}
	}

	internal static bool IsNameX(byte CurrentVal)
	{
		switch (CurrentVal)
		{
		default:
			return CurrentVal == 121;
		case 57:
		case 89:
			return true;
		}
	}

	internal static bool IsRef3d(byte IsProbingOnly)
	{
		switch (IsProbingOnly)
		{
		default:
			return IsProbingOnly == 122;
		case 58:
		case 90:
			return true;
		}
	}

	internal static bool IsArea3d(byte NodeView)
	{
		switch (NodeView)
		{
		default:
			return NodeView == 123;
		case 59:
		case 91:
			return true;
		}
	}

	internal static bool IsRefErr3d(byte IsRetryable)
	{
		switch (IsRetryable)
		{
		default:
			return IsRetryable == 124;
		case 60:
		case 92:
			return true;
		}
	}

	internal static bool IsAreaErr3d(byte ModifierToken)
	{
		switch (ModifierToken)
		{
		default:
			return ModifierToken == 125;
		case 61:
		case 93:
			return true;
		}
	}

	/// <summary>
	/// True when the byte passes any of the twelve name, reference or area tests above, 36 codes in
	/// all; array and function codes give false.
	/// </summary>
	internal static bool IsReferenceToken(byte InLock)
	{
		if (!IsName(InLock) && !IsRef(InLock) && !IsArea(InLock) && !IsRefErr(InLock) && !IsAreaErr(InLock) && !IsRefN(InLock) && !IsAreaN(InLock) && !IsNameX(InLock) && !IsRef3d(InLock) && !IsArea3d(InLock) && !IsRefErr3d(InLock))
		{
			return IsAreaErr3d(InLock);
		}
		return true;
	}

	/// <summary>
	/// Gives the same result as IsArray(b) || IsReferenceToken(b), but normalises instead of
	/// running thirteen tests. Example: 90 lies in 64..93, becomes 58, and 58 falls in 57..61, so
	/// the result is true.
	/// </summary>
	internal static bool StartFetcher(byte CancelCommand)
	{
		// The bands end at 125 and 93, so 94, 95 and 126 or more stay unchanged and end up false.
		if (CancelCommand >= 96 && CancelCommand <= 125)
		{
			CancelCommand -= 64;
		}
		else if (CancelCommand >= 64 && CancelCommand <= 93)
		{
			CancelCommand -= 32;
		}
		// Accepted base values are 32, 35–37, 42–45 and 57–61; anything below 57 outside the first
		// three groups returns false.
		if (CancelCommand != 32 && (CancelCommand < 35 || CancelCommand > 37) && (CancelCommand < 42 || CancelCommand > 45))
		{
			if (CancelCommand >= 57)
			{
				return CancelCommand <= 61;
			}
			return false;
		}
		return true;
	}
}
