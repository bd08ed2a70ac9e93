/*
 * Splits a number format string into at most four ';'-separated sections, each with an optional
 * bracketed comparison such as [<=100], and picks the section that applies to a given value. The
 * constructor scans the string once: InAnyState stores each section's text and condition position
 * in SqlInsertLock, and PrintString may then move a section into the fourth slot. EnableTracing
 * asks OnProgramExit for a slot. OnProgramExit tests the stored conditions with MembersDefault and
 * falls back to RemoveConneg's sign-based choice when none holds.
 */
using System;
using System.Globalization;

namespace FlexCel.Core
{
	internal class Attendee
	{
		internal string CoreQueue;
		internal NoCodec[] SqlInsertLock;
		internal int SizeOrders;
		/// <summary>
		/// Per slot, true when PrintString kept a section there, or moved one into slot 3.
		/// EnableTracing reports the negation through HomePath.
		/// </summary>
		internal bool[] GuidNull;

		internal readonly CultureInfo BlueLevels;

		internal Attendee(CultureInfo NoCallback, string BuiltinTypes)
		{
			CoreQueue = BuiltinTypes;
			SqlInsertLock = new NoCodec[4];
			GuidNull = new bool[4];
			BlueLevels = NoCallback;
			if (CoreQueue != null)	
				InAnyState(BlueLevels);
		}

		internal bool LogInternal()
		{
			if (SizeOrders >= 4 && SqlInsertLock[3].SafeArray != "@") return true;
			if (SizeOrders == 1 && SqlInsertLock[0].SafeArray != null && SqlInsertLock[0].SafeArray != "@"
				&& UlongParser.TrySetValue3(SqlInsertLock[0].SafeArray, '@')) return true;
			return false;		
		}

		/// <summary>
		/// Makes one left-to-right pass in which SubType marks where the current section began and
		/// ContentImports counts sections. Text inside double quotes is skipped. '*', '_' and '\\'
		/// skip themselves plus the next character, so a ';' or '[' right after them is not treated
		/// as syntax.
		/// </summary>
		private void InAnyState(CultureInfo UseCheckpoints)
		{
			bool RemoveQuotes = false;
			int ContentImports = 0;
			int SubType = 0;
			int i = 0;
			while (i < CoreQueue.Length)
			{
				if (CoreQueue[i] == '"') RemoveQuotes = !RemoveQuotes;
				if (RemoveQuotes) 
				{
					++i;
					continue;
				}
				if (CoreQueue[i] == '*')
				{
					i += 2;
					continue;
				}
				if (CoreQueue[i] == '_')
				{
					i += 2;
					continue;
				}
				if (CoreQueue[i] == '\\')
				{
					i += 2;
					continue;
				}
				if (CoreQueue[i] == '[') 
				{
					bool NoSectionData;
					bool FallbackValue;
					bool DefaultText;
					// A bracket that parses as a condition records its start (just after '[') in
					// Briefcase; zero means the section has no condition, which is why
					// OnProgramExit tests Briefcase > 0.
					if (MembersDefault(UseCheckpoints, i + 1, 0, out DefaultText, out NoSectionData, out FallbackValue))

						SqlInsertLock[ContentImports].Briefcase = (i + 1);

					while (i < CoreQueue.Length && CoreQueue[i] != ']') ++i;
					// Steps past the ']'. With no ']', the scan stops at the string length and
					// this leaves i one past it, which CheckNumeric tolerates.
					++i;
					continue;
				}
				if (CoreQueue[i] == ';') 
				{
					// An empty section (two ';' in a row) leaves SafeArray null rather than storing
					// an empty string.
					if (i > SubType) SqlInsertLock[ContentImports].SafeArray = CheckNumeric(CoreQueue, SubType, i - SubType);
					++ContentImports;
					SizeOrders = ContentImports;
					if (ContentImports >= SqlInsertLock.Length) 
					{
						PrintString();
						return;
					}
					SubType = i + 1;
				}
				++i;
			}
			if (i > SubType) SqlInsertLock[ContentImports].SafeArray = CheckNumeric(CoreQueue, SubType, i - SubType);
			++ContentImports;
			SizeOrders = ContentImports;
			PrintString();
		}

		/// <summary>
		/// Clamps to the end of the string because i can overshoot it. In "0_" the '_' skip moves i
		/// to 3, so the request (0, 3) returns "0_".
		/// </summary>
		private string CheckNumeric(string TestName, int Identifiers, int LevelOrdinal)
		{
			if (Identifiers+LevelOrdinal > TestName.Length) return TestName.Substring(Identifiers);
			return TestName.Substring(Identifiers, LevelOrdinal);
		}

		/// <summary>
		/// Scans the first three slots in order and flags each in GuidNull until it meets one whose
		/// text TrySetValue3 accepts with '@'. That section is copied into slot 3 and flagged, the
		/// slots from it up to slot 2 are emptied and unflagged, and SizeOrders becomes 4. A parsed
		/// fourth section that stays in place is left unflagged.
		/// </summary>
		private void PrintString()
		{
			for (int i = 0; i < SizeOrders; ++i)
			{
				if (i >= 3) break;
				if (SqlInsertLock[i].SafeArray != null && UlongParser.TrySetValue3(SqlInsertLock[i].SafeArray, '@')) 
				{
					SqlInsertLock[3] = SqlInsertLock[i];
					GuidNull[3] = true;
					for (int j = i; j < 3; ++j) 
					{
						GuidNull[j] = false;
						SqlInsertLock[j] = new NoCodec();
					}
					SizeOrders = 4;
					return;
				}
				GuidNull[i] = true;
			}
		}
		
		/// <summary>
		/// Returns the text of the section chosen for ScriptPack, or an empty string with IsPointer
		/// false when none applies. MenuBar comes straight from OnProgramExit, and HomePath is true
		/// when the chosen slot is not flagged in GuidNull.
		/// </summary>
		internal string EnableTracing(double ScriptPack, out bool IsPointer, out bool MenuBar, out bool HomePath)
		{
			IsPointer = true;
			int Index = OnProgramExit(BlueLevels, ScriptPack, out MenuBar);
			// OnProgramExit answers SizeOrders+1 (up to 5, past the 4 slots) when no section
			// applies, so the bounds are tested before a slot is read.
			if (Index >= SizeOrders)
			{
				IsPointer = false;
				HomePath = false;
				return string.Empty;
			}
			HomePath = !GuidNull[Index];
			if (SqlInsertLock[Index].SafeArray == null) return string.Empty;
			return SqlInsertLock[Index].SafeArray;
		}

		/// <summary>
		/// Every condition that parses, whether it holds or not, is stored in CondIndex, so the
		/// fallback can tell conditional slots (non-null) from plain ones. The first condition that
		/// holds wins at once.
		/// </summary>
		private int OnProgramExit(CultureInfo LastUsedAt, double CurrentLayer, out bool FromAssetPath)
		{
			ControllerBase[] CondIndex = new ControllerBase[4];
			for (int i = 0; i < SizeOrders; ++i)
			{
				bool HasIdleT;
				bool ExcludedForProject;
				bool DocumentMode;
				if (SqlInsertLock[i].Briefcase > 0 && MembersDefault(LastUsedAt, SqlInsertLock[i].Briefcase, CurrentLayer, out HasIdleT, out ExcludedForProject, out DocumentMode)) 
				{
					CondIndex[i] = new ControllerBase(ExcludedForProject, DocumentMode, !HasIdleT);
					if (HasIdleT) 
					{
						FromAssetPath = CreateProject(CondIndex, SizeOrders, i, CurrentLayer);
						return i;
					}
				}
			}
			int Id = -1;
			FromAssetPath = RemoveConneg(CondIndex, GuidNull, SizeOrders, ref Id, CurrentLayer);
            if (SqlInsertLock[Id].Briefcase > 0) 
				return SizeOrders+1;
			else 
				return Id;
		}

		/// <summary>
		/// Chooses a slot by sign. Slot 0 is taken for positive values, a lone section, or zero
		/// with at most two sections. Slot 1 is taken for negatives or with at most two sections,
		/// if it is flagged. Otherwise the choice is slot 2, or slot 3 when slot 2 has a condition,
		/// falling back to 0 if that slot is unflagged. For example, "0;(0);-" with -5 and slot 1
		/// flagged skips slot 0 (negative, three sections), takes slot 1, and returns true.
		/// </summary>
		private static bool RemoveConneg(ControllerBase[] PrivateData, bool[] LocalIndex, int OpenTime, ref int IntValues, double BindingMode)
		{
			if (PrivateData[0] == null && (BindingMode > 0 || OpenTime <= 1 || (BindingMode == 0 && OpenTime <= 2)))
			{
				IntValues = 0;
				return false;
			}
			if (PrivateData[1] == null && (BindingMode < 0 || OpenTime <= 2) && LocalIndex[1]) 
			{
				IntValues = 1;
				// With two sections and a conditional first one, the second is flagged only when
				// the first condition was marked Direct.
				return OpenTime != 2 || PrivateData[0] == null || PrivateData[0].Direct; //for logical and, only when it is TrueOnly										
			}
			if (PrivateData[2] == null) IntValues = 2;
			else IntValues = 3;
			if (!LocalIndex[IntValues]) IntValues = 0;
			return false;
		}

		private static bool CreateProject(ControllerBase[] Duration, int CanSetText, int ImportAction, double AppSecret)
		{
			if (Duration[ImportAction] != null) return Duration[ImportAction].Framesize;
			int FalseFormula = 0;
			int TrueFormula = 0;
			ControllerBase True = null;			
			for (int i = 0; i < CanSetText; ++i) 
			{
				if (Duration[i] != null) 
				{
					++TrueFormula;
					if (TrueFormula > 1) return false; //When there is more than one, but he provided the other one, it is false.
					True = Duration[i];
				}
				else 
				{
					++FalseFormula;
					if (FalseFormula > 1) return false; //When there is more than one.
				}
			}
			if (True == null) return false;
			return True.Direct;
		}

		private static int SetTables(string DifferentProp, string IsDebugging, int EventTypes)
		{
			return IsDebugging.IndexOf(DifferentProp, EventTypes, StringComparison.Ordinal) - EventTypes;
		}

		/// <summary>
		/// Parses the number between LessThan and the next ']' using the given culture. RoleId is
		/// true on failure, and a missing ']' also returns 0. For "[&lt;=100]" with LessThan at the
		/// '1', it reads "100".
		/// </summary>
		private static double FileModified(CultureInfo WriterList, string HasUsers, int LessThan, out bool RoleId)
		{
			RoleId = true;
			int ClosingIdx = SetTables("]", HasUsers, LessThan);
			if (ClosingIdx < 0) return 0;
			string PrintInPage = HasUsers.Substring(LessThan, ClosingIdx);
			double TargetAddress = 0;
			RoleId = !BaseType.TryParseNumber(PrintInPage, WriterList, out TargetAddress);
			return TargetAddress;
		}
		
		/// <summary>
		/// Reads one comparison at CodeColumn (=, &lt;, &lt;=, &lt;&gt;, &gt;, &gt;=) and sets
		/// Fullscreen to whether Committed satisfies it. It returns false for an unknown operator,
		/// an unparsable number, or fewer than three characters left. EventDate is set for '=' or
		/// for '&lt;' and '&lt;=' with a limit of 0 or less. PeopleList is set for every '&lt;'
		/// form or for '&gt;' and '&gt;=' with a limit of 0 or less. InAnyState passes 0 only to
		/// learn whether the condition parses.
		/// </summary>
		private bool MembersDefault(CultureInfo DBPassword, int CodeColumn, double Committed, out bool Fullscreen, out bool EventDate, out bool PeopleList)
		{
			EventDate = false;
			PeopleList = false;
			Fullscreen = false;
			if (CodeColumn + 2 >= CoreQueue.Length) return false;
			char UsernameAttempt = CoreQueue[CodeColumn];
			switch (UsernameAttempt)
			{
				case '=':
				{
					bool OptionDate2;
					double SequenceCount = FileModified(DBPassword, CoreQueue, CodeColumn + 1, out OptionDate2);
					if (OptionDate2) return false;
					Fullscreen = Committed == SequenceCount;
					EventDate = true;
					PeopleList = false;
					return true;
				}
				case '<':
				{
					if (CoreQueue[CodeColumn + 1] == '=') 
					{
						bool BigIntValue2;
						double MaximumAge = FileModified(DBPassword, CoreQueue, CodeColumn + 2, out BigIntValue2);
						if (BigIntValue2) return false;
						Fullscreen = Committed <= MaximumAge;
						if (MaximumAge <= 0) EventDate = true;
						else EventDate = false;
					}
					else if (CoreQueue[CodeColumn + 1] == '>') 
					{
						bool BigIntValue;
						double ValueText = FileModified(DBPassword, CoreQueue, CodeColumn + 2, out BigIntValue);
						if (BigIntValue) return false;
						Fullscreen = Committed != ValueText;
						EventDate = false;
					}
					else 
					{
						bool SelfReference;
						double OneVariable = FileModified(DBPassword, CoreQueue, CodeColumn + 1, out SelfReference);
						if (SelfReference) return false;
						Fullscreen = Committed < OneVariable;
						if (OneVariable <= 0) EventDate = true;
						else EventDate = false;
					}
					PeopleList = true;
					return true;
				}
				case '>':
				{
					if (CoreQueue[CodeColumn + 1] == '=') 
					{
						bool Branch;
						double CountryCode = FileModified(DBPassword, CoreQueue, CodeColumn + 2, out Branch);
						if (Branch) return false;
						Fullscreen = Committed >= CountryCode;
						if (CountryCode <= 0) PeopleList = true;
						else PeopleList = false;
						EventDate = false;
					}
					else 
					{
						bool Select;
						double NewResponse = FileModified(DBPassword, CoreQueue, CodeColumn + 1, out Select);
						if (Select) return false;
						Fullscreen = Committed > NewResponse;
						if (NewResponse <= 0) PeopleList = true;
						else PeopleList = false;
						EventDate = false;
					}
					return true;
				}
			}
			return false;
		}
	}
}
