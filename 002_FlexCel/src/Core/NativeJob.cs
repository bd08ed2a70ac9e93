/*
 * Tracks lambda parameter names in a stack of nested scopes. GetCorlib pushes an empty scope,
 * LeftJoin checks a name and adds it to the innermost scope, Test1744 pops that scope, and
 * IsValidType searches every open scope from the innermost outward, ignoring case. LeftJoin and
 * Test1744 throw an internal error when no scope is open, so a GetCorlib call must come first.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal class NativeJob
	{
	readonly List<List<string>> ParameterScopes = new List<List<string>>();

	public void GetCorlib()
		{
		ParameterScopes.Add(new List<string>());
		}

	public void LeftJoin(string ParamName, string Expression, bool SkipNameCheck, bool R1C1)
		{
		if (ParameterScopes.Count == 0) FlxMessages.ThrowException(FlxErr.ErrInternal);
		List<string> Scope = ParameterScopes[ParameterScopes.Count - 1];

		// Duplicates are still rejected when SkipNameCheck is set, and case is ignored, so "x"
		// followed by "X" in the same scope throws.
		if (!SkipNameCheck && !IsValidParameterName(ParamName, R1C1)) FlxMessages.ThrowException(FlxErr.ErrInvalidLambdaParameterName, ParamName, Expression);

		for (int i = 0; i < Scope.Count; i++)
			{
			if (string.Equals(ParamName, Scope[i], StringComparison.OrdinalIgnoreCase)) FlxMessages.ThrowException(FlxErr.ErrRepeatedLambdaParameter, ParamName, Expression);
			}

		Scope.Add(ParamName);
		}

		private static bool IsValidParameterName(string Name, bool R1C1)
		{
		if (Name == null || Name.Length < 1 || Name.Length > 254) return false;
			if (!Trivial(Name[0])) return false;

			for (int i = 1; i < Name.Length; i++)
			{
				if (!Test1x1x2(Name[i])) return false;
			}

			TReferenceStyle referenceStyle = R1C1 ? TReferenceStyle.R1C1 : TReferenceStyle.A1;
		// A name such as "A1" passes the character checks but reads as a cell address in the
		// chosen style, so it is rejected.
		if (TCellAddress.WithHeader(Name, true, referenceStyle)) return false; //if it has a header it means it is an address.

			return true;
		}
		public static bool Test1x1x2(char C)
		{
		if (C == '?') return true; //allow as many ? as desired, this should make the cs file always unique.

		// Everything below '0', the punctuation between '9' and 'A', and ASCII above 'z' is
		// rejected; chars at 128 and above pass.
		if (C < '0') return false;
		if (C > '9' && C < 'A') return false;
		switch (C)
		{
			case '[':
			case ']':
			case '^':
			case '`':
				return false;

			default:
				break;
		}
		if (C > 'z' && C < 128) return false;

			return true;
		}
		public static bool Trivial(char C)
		{
		if (C < 'A') return false;
			if (C == '\u061F' || Char.IsNumber(C) || C == '?') return false;
			return Test1x1x2(C);
		}

	public void Test1744()
		{
		if (ParameterScopes.Count == 0) FlxMessages.ThrowException(FlxErr.ErrInternal);
		ParameterScopes.RemoveAt(ParameterScopes.Count - 1);
		}
	public bool IsValidType(string ParamName)
		{
		for (int i = ParameterScopes.Count - 1; i >= 0; i--)
			{
			List<string> Scope = ParameterScopes[i];
			for (int j = Scope.Count - 1; j >= 0; j--)
			{
				if (string.Equals(ParamName, Scope[j], StringComparison.OrdinalIgnoreCase)) return true;
			}
			}

		return false;

		}
	}
}
