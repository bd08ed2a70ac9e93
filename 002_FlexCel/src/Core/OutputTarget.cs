/*
 * Keeps an ordered list of protected ranges and a case-insensitive name index over the same items,
 * and each change updates both. Ranges are checked and cloned on the way in, and the indexer
 * getter returns a clone, so callers don't hold the stored instances.
 */
using System;
using System.Collections.Generic;

#pragma warning disable 1591

namespace FlexCel.Core
{
	internal sealed class OutputTarget
	{
		private readonly Dictionary<string, TProtectedRange> SeqRange2;
		private readonly List<TProtectedRange> CaseClauseRole;
		

		#region constructors
		public OutputTarget()
		{
			SeqRange2 = new Dictionary<string, TProtectedRange>(StringComparer.OrdinalIgnoreCase);
			CaseClauseRole = new List<TProtectedRange>();
		}

		#endregion

		#region Members
		public void NextBehavior() 
		{
			this.CaseClauseRole.Clear();
			this.SeqRange2.Clear();
		}

		/// <summary>
		/// The name is read by position before removal so the index and list stay in step; an
		/// out-of-range position throws.
		/// </summary>
		public void TruncateAfter (int SessionId)
		{
			this.SeqRange2.Remove(this.CaseClauseRole[SessionId].Name);
			this.CaseClauseRole.RemoveAt(SessionId);
		}



		/// <summary>
		/// -1 tells TestNotEmpty the range is new, so any existing name counts as a duplicate.
		/// </summary>
		public void GetSizes(TProtectedRange NewToken)
		{
			TProtectedRange FNewToken = TestNotEmpty(NewToken, -1);
			this.CaseClauseRole.Add(FNewToken);
			this.SeqRange2.Add(FNewToken.Name, FNewToken);
		}

		/// <summary>
		/// Throws for a null range, an empty or invalid name, or a name held by another item; given
		/// a position, the name may match the item being replaced. Returns a clone.
		/// </summary>
		private TProtectedRange TestNotEmpty (TProtectedRange RestartMessage, int ClrType)
		{
			if (RestartMessage == null) FlxMessages.ThrowException(FlxErr.ErrNullParameter, "range");
			if (string.IsNullOrEmpty(RestartMessage.Name)) FlxMessages.ThrowException(FlxErr.ErrNullParameter, "range.Name");
			if (!Modify(RestartMessage.Name)) FlxMessages.ThrowException(FlxErr.ErrInvalidName, RestartMessage.Name);
			
			if (ClrType < 0) 
			{
				if (this.SeqRange2.ContainsKey(RestartMessage.Name))  FlxMessages.ThrowException(FlxErr.ErrRangeNameAlreadyExists, RestartMessage.Name);
			}
			else
			{
				// Reference comparison: the name is free only if it already belongs to the item at
				// ClrType.
				if (SeqRange2.ContainsKey(RestartMessage.Name) && this.SeqRange2[RestartMessage.Name] != this.CaseClauseRole[ClrType])
					FlxMessages.ThrowException(FlxErr.ErrRangeNameAlreadyExists, RestartMessage.Name);
			}
			
			return RestartMessage.Clone();
		}

		/// <summary>
		/// Rejects empty names and a first character that is flagged by PerformChange, below 'A',
		/// numeric, '.', '?' or whitespace. Later characters are checked only with PerformChange,
		/// and spaces among them are skipped.
		/// </summary>
		private bool Modify(string LogOutput)
		{
			if (string.IsNullOrEmpty(LogOutput)) return false;
			if (TXlsNamedRange.PerformChange(LogOutput[0])) return false;
			if (LogOutput[0] < 'A') return false;
			if (char.IsNumber(LogOutput[0])) return false;
			if (LogOutput[0] == '.' || LogOutput[0] == '?' || char.IsWhiteSpace(LogOutput[0])) return false;
			for (int i = 1; i < LogOutput.Length; i = checked(i + 1))
				if (!char.IsWhiteSpace(LogOutput[i]) && TXlsNamedRange.PerformChange(LogOutput[i])) return false;

			return true;
		}

		#endregion

		#region Properties
		public int Italic { get { return this.CaseClauseRole.Count; } }

		public TProtectedRange this[int ParsedValue]
		{
			get {return this.CaseClauseRole[ParsedValue].Clone(); }
			set 
			{
				// Validated against this position first, then the old name is removed before
				// adding, so keeping the same name works.
				TProtectedRange FValue = TestNotEmpty(value, ParsedValue);
				this.SeqRange2.Remove(this.CaseClauseRole[ParsedValue].Name);
				this.CaseClauseRole[ParsedValue] = FValue;
				this.SeqRange2.Add(FValue.Name, FValue);
			}
		} 

		/// <summary>
		/// Each range goes through GetSizes, so the copy holds fresh clones and rebuilds its own
		/// name index.
		/// </summary>
		internal OutputTarget Replace1()
		{
			OutputTarget Result = new OutputTarget();
        
			foreach (TProtectedRange range in this.CaseClauseRole)
			{
				Result.GetSizes(range);
			}

			return Result;
		}

		#endregion
	}
}
