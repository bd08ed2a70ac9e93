/*
 * Keeps a stack of name scopes, each a list of strings: TryReadNext pushes an empty scope,
 * WasObserved adds a name to the innermost one, IsBoolean pops it, and ReadScope searches every
 * scope from innermost outward. WasObserved and IsBoolean throw ErrInternal unless a scope is
 * open, and all name comparisons ignore case.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal class CaseBlock
	{
		private readonly List<List<string>> AllFiles = new List<List<string>>();
        public void TryReadNext()
        {
            AllFiles.Add(new List<string>());
        }
        public void WasObserved(string IsInfoEnabled, string KeepFileOpen, bool Confidence, bool IsInitOnly)
		{
			if (AllFiles.Count == 0)
				FlxMessages.ThrowException(FlxErr.ErrInternal);

			List<string> ReferencesToCells = AllFiles[AllFiles.Count - 1];

			// When Confidence is true the character checks are skipped, but the duplicate check
			// below still runs.
			if (!Confidence)
				if (!ResetBuffer(IsInfoEnabled, IsInitOnly))
					FlxMessages.ThrowException(FlxErr.ErrInvalidLambdaParameterName, IsInfoEnabled, KeepFileOpen);

			// Only the innermost scope is checked, so a name already in an outer scope can be
			// added again.
			for (int i = 0; i < ReferencesToCells.Count; i++)
			{
				if (string.Equals(IsInfoEnabled, ReferencesToCells[i], StringComparison.OrdinalIgnoreCase))
					FlxMessages.ThrowException(FlxErr.ErrRepeatedLambdaParameter, IsInfoEnabled, KeepFileOpen);
			}

			ReferencesToCells.Add(IsInfoEnabled);
		}

		private static bool ResetBuffer(string SyncingFolder, bool IndexBounds)
		{
			if (SyncingFolder == null || SyncingFolder.Length < 1 || SyncingFolder.Length > 254) return false;

			if (!BuildGraph(SyncingFolder[0])) return false;

			for (int i = 1; i < SyncingFolder.Length; i++)
			{
				if (!LogHandler(SyncingFolder[i])) return false;
			}
			// Even a name whose characters all pass is rejected unless TCellAddress.UpdateOpacity
			// returns false for it, using R1C1 style when IndexBounds is set and A1 otherwise.
			if (TCellAddress.UpdateOpacity(SyncingFolder, true, IndexBounds ? TReferenceStyle.R1C1 : TReferenceStyle.A1) != false) return false;

			return true;
		}

		public static bool LogHandler(char BottomFrames)
		{
			if (BottomFrames == '?') return true;

			if (BottomFrames < '0') return false;
			if (BottomFrames > '9' && BottomFrames < 'A') return false; //We can use between A and Z

			if (BottomFrames == '[') return false; //[
			if (BottomFrames == ']') return false; //]
			if (BottomFrames == '^') return false; //^
			if (BottomFrames == '`') return false; //`

			// This rejects '{', '|', '}', '~' and code 127, while every character from 128 up
			// passes.
			if (BottomFrames > 'z' && BottomFrames < 128) return false;

			return true;
		}

		public static bool BuildGraph(char LayoutNames)
		{
			// A name can't start with a digit or any character below 'A'; '_', '\\' and letters go
			// on to the LogHandler checks.
			if (LayoutNames < 'A') return false;

			if (char.IsNumber(LayoutNames)) return false;

			if (LayoutNames == '\u061F') return false;

			if (LayoutNames == '?') return false;

			if (!LogHandler(LayoutNames)) return false;

			return true;
		}
        public void IsBoolean()
		{
			if (AllFiles.Count == 0)
				FlxMessages.ThrowException(FlxErr.ErrInternal);

			AllFiles.RemoveAt(AllFiles.Count - 1);
		}

		public bool ReadScope(string WhiteSpaceText)
		{
            // iterate through each iteration 
			for (int i = AllFiles.Count - 1; i >= 0; i--)
			{
                // Select this iterations cell reference list 
				List<string> ReferencesToCells = AllFiles[i];

                // for each cell reference, ignoring case, check whether the text matches
				for (int j = ReferencesToCells.Count - 1; j >= 0; j--)
				{
					if(string.Equals(WhiteSpaceText, ReferencesToCells[j], StringComparison.OrdinalIgnoreCase)) return true;
				}
			}

			return false;
		}
	}
}
