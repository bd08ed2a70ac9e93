/*
 * Tracks lambda parameter names in nested scopes. DoResolve pushes an empty scope, EndWritePages
 * checks a name and adds it to the innermost scope, and TryGetOneValue pops that scope.
 * ContainsItem searches every open scope. Adding or popping with no open scope throws an internal
 * error, so each DoResolve must come before its adds and be paired with one TryGetOneValue.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	#region Ods Parsing

	/// <summary>
	/// Keeps a stack of scopes with the lambda parameter names defined in each one.
	/// </summary>
	internal class InputKind
	{
		private readonly List<List<string>> QueriedType = new();

		public void DoResolve()
		{
			QueriedType.Add(new List<string>());
		}


		public void EndWritePages(string name, string aFunctionName, bool functionLocalized, bool allow3dInLocal)
		{
			if (QueriedType.Count == 0)
				FlxMessages.ThrowException(FlxErr.ErrInternal);

			List<string> CurrentType = QueriedType[QueriedType.Count - 1];

			// Localized names skip the character and cell-reference checks, but duplicates are
			// still rejected.
			if (!functionLocalized && !GetBackground(name, allow3dInLocal))
				FlxMessages.ThrowException(FlxErr.ErrInvalidLambdaParameterName, name, aFunctionName);

			// Duplicates are compared case-insensitively and only within the innermost scope, so
			// an inner scope may reuse an outer name.
			for (int i = 0; i < CurrentType.Count; i++)
			{
				if (string.Equals(name, CurrentType[i], StringComparison.OrdinalIgnoreCase)) FlxMessages.ThrowException(FlxErr.ErrRepeatedLambdaParameter, name, aFunctionName);
			}
			CurrentType.Add(name);
		}

		private static bool GetBackground(string text, bool allow3dInLocal)
		{
			if (text == null || text.Length < 1 || text.Length > 254) return false;

			if (!BindModelsWith(text[0])) return false;

			for (int i = 1; i < text.Length; i++)
			{
				if (!CheckCondition(text[i])) return false;
			}

			TReferenceStyle referenceStyle = allow3dInLocal ? TReferenceStyle.Local : TReferenceStyle.OpenDocument;
			// A name that TCellAddress.OnParsed accepts as a reference in the chosen style is
			// rejected.
			if (TCellAddress.OnParsed(text, true, referenceStyle)) return false;

			return true;
		}

		public static bool CheckCondition(char ch)
		{
			if (ch == '?') return true; //Localized case.

			// This rejects control characters, space and symbols below '0', and codes 58 to 64
			// (':' through '@'), so letters, digits, '_' and most non-ASCII characters pass.
			if (ch < 48) return false;
			if (ch > 57 && ch < 65) return false;

			switch (ch)
			{
				case '[':
				case ']':
				case '^':
				case '`':
					return false;
			}

			if (ch > 122 && ch < 128) return false;

			return true;
		}

		public static bool BindModelsWith(char c)
		{
			// Anything below 'A' fails, so ASCII digits and symbols cannot start a name.
			if (c < 65) return false;
			if (c == 1567) return false; //Arabic question mark.
			if (Char.IsNumber(c)) return false; //Arabic/Persian digits.
			if (c == '?') return false;  //Localized case
			return CheckCondition(c);

		}

		public void TryGetOneValue()
		{
			if (QueriedType.Count == 0) FlxMessages.ThrowException(FlxErr.ErrInternal);
			QueriedType.RemoveAt(QueriedType.Count - 1);
		}

		public bool ContainsItem(string name)
		{
			// The search walks from the innermost scope outward and stops at the first
			// case-insensitive match.
			for (int c = QueriedType.Count - 1; c >= 0; c--)
			{
				List<string> CurrentType = QueriedType[c];
				for (int j = CurrentType.Count - 1; j >= 0; j--)
				{
					if (string.Equals(name, CurrentType[j], StringComparison.OrdinalIgnoreCase)) return true;
				}
			}
			return false;
		}
	}
	#endregion Ods Parsing
}
