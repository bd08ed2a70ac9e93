/*
 * Splits a format string into up to four ';'-separated sections and picks the section that applies
 * to a number. The constructor runs SetDefault once. SetDefault walks the text, skips quoted runs,
 * escaped characters and bracket blocks, and records each section's text and the position of a
 * valid bracketed condition such as [<=5]. RemoveBuffer1 then moves any '@' section into the
 * fourth slot. Later, TestMaxKey calls FieldTests, which tries conditioned sections first and
 * falls back to the sign-based choice in TransformBlock. All of these read the OutputFile, Neutral
 * and Catalog state that parsing fills.
 */
using System;

namespace FlexCel.Core
{
	#region CommandLine
	internal class CommandLine
	{
		/// <summary>
		/// Raw format text; when it is null nothing is parsed and Catalog stays 0.
		/// </summary>
		internal string BytesRead;
		internal  FeedPage[]  OutputFile;
		/// <summary>
		/// Number of sections in use, from 0 to 4; RemoveBuffer1 raises it to 4 when it moves a
		/// section to the last slot.
		/// </summary>
		internal int  Catalog;
		/// <summary>
		/// Per slot, set when the slot holds a section kept in its parsed position or moved into
		/// slot 3.
		/// </summary>
		internal bool[] Neutral;

		internal CommandLine(string LastModified)
		{
			BytesRead = LastModified;
			OutputFile = new FeedPage[4];
			Neutral = new bool[4];
			if (BytesRead != null) SetDefault();
		}

		/// <summary>
		/// True when a fourth section exists whose text is not exactly "@", or when the only
		/// section contains '@' along with other text, e.g. "0 @".
		/// </summary>
		internal bool AddMark()
		{
			if (Catalog >= 4 && OutputFile[3].LineNumberSize != "@") return true;
			if (Catalog == 1 && OutputFile[0].LineNumberSize != null && OutputFile[0].LineNumberSize != "@" && OutputFile[0].LineNumberSize.Contains("@")) return true;
			return false;
		}

		private void SetDefault()
		{
			bool InsideQuote = false;
			int index = 0;
			int cStart = 0;
			int i=0;
			while (i < BytesRead.Length)
			{
				if (BytesRead[i] == '\"')
					InsideQuote = !InsideQuote;
				if (InsideQuote){i++; continue;}

				// These characters take the next one literally, so that one is skipped too; a
				// trailing escape can push i past Length, which Test247 tolerates.
				if (BytesRead[i] == '*') {i += 2; continue;}
				if (BytesRead[i] == '_')  {i += 2; continue;}
				if (BytesRead[i] == '\\') {i += 2; continue;}

				if (BytesRead[i] == '[')
				{
					bool InfiniteLoopList;
					bool SizeW3C;
					bool TextEditorType;

					// Value 0 is only a probe to learn whether the bracket holds a valid
					// condition; if a later valid condition appears in the same section, it
					// overwrites the stored position.
					bool fmIsRevision = MarkFoldStart(i + 1, 0, out InfiniteLoopList, out SizeW3C, out TextEditorType);
					if (fmIsRevision)
							OutputFile[index].Revision = i + 1;
					// A bracket with no closing ']' consumes the rest of the text.
					for (; i < BytesRead.Length && BytesRead[i] != ']'; i++){}
					i++; //skip ']'
					continue;
				}


				if (BytesRead[i] == ';')
				{
					// An empty section, as in "0;;0", keeps null text.
					if (i > cStart) OutputFile[index].LineNumberSize = Test247(BytesRead, cStart, i - cStart);

					index++;
					Catalog = index;
					// Text after the fourth ';' is ignored.
					if (index >= OutputFile.Length) {RemoveBuffer1(); return;}					
					cStart = i + 1;
				}
				i++;
			}
			if (i > cStart) OutputFile[index].LineNumberSize = Test247(BytesRead, cStart, i - cStart);

			// Counts the final section, so "0;-0" gives Catalog 2 and "0;" gives 2 with a null
			// second text.
			index++;
			Catalog = index;
			RemoveBuffer1();
		}

		private string Test247(string GitRepoRoot, int FilePattern, int Overwrite)
		{
			// Clamps the length so a scan index past the end still yields the tail.
			if (FilePattern + Overwrite > GitRepoRoot.Length) return GitRepoRoot.Substring(FilePattern);
			return GitRepoRoot.Substring(FilePattern, Overwrite);
		}

		/// <summary>
		/// The first of the leading three sections containing '@' moves to slot 3. Its old slot and
		/// the later slots up to the third are reset and unflagged, and Catalog becomes 4. Sections
		/// before it, or all of the first three when none has '@', are flagged in Neutral.
		/// </summary>
		private void RemoveBuffer1()
		{
			for (int i = 0; i < Catalog; i++)
			{
				if (i >= 3) {return;}
				if (OutputFile[i].LineNumberSize != null && OutputFile[i].LineNumberSize.Contains("@"))
				{
					OutputFile[3] = OutputFile[i];
					Neutral[3] = true;
					for (int j = i; j < 3; j++)
					{
						Neutral[j] = false;
						OutputFile[j] = new  FeedPage();
					}
					Catalog = 4;
					return;
				}
				Neutral[i] = true;
			}
		}

		/// <returns>The text of the section that applies to the value, or "" if not found.</returns>
		internal string TestMaxKey(double RemovedItems, out bool CorStepper, out bool ActivityType, out bool HasLayoutInfo)
		{
			// CorStepper turns false only when the chosen index lies beyond the parsed sections,
			// such as the Catalog+1 from FieldTests. HasLayoutInfo marks an in-range slot not
			// flagged in Neutral.
			CorStepper = true;
			int index = FieldTests(RemovedItems, out ActivityType);
			HasLayoutInfo = index < Neutral.Length && !Neutral[index];

			if (index >= Catalog) 
			{
				CorStepper = false;
				return "";
			}
			if (OutputFile[index].LineNumberSize == null) return "";
			return OutputFile[index].LineNumberSize;
		}

		/// <summary>
		/// Conditions are tested in section order and the first that holds wins. Each valid
		/// condition seen is stored in types at its section index, and a null entry means no usable
		/// condition there.
		/// </summary>
		private int FieldTests(double Pipeline, out bool StickyVisible)
		{
			NotFoundRoute[] types = new NotFoundRoute[4];
			for (int i = 0; i < Catalog; i ++)
			{
				if (OutputFile[i].Revision > 0)
				{
					bool IsMemberType;
					bool WithNumeric;
					bool PlaylistState;
					if (MarkFoldStart(OutputFile[i].Revision, Pipeline, out IsMemberType, out WithNumeric, out PlaylistState)) 
					{
						types[i] = new NotFoundRoute(WithNumeric, PlaylistState, !IsMemberType);
						if (IsMemberType)
						{
							StickyVisible = EnumValueName(types, Catalog, i, Pipeline);
							return i;
						}
					}
				}
			}
			int index = -1;
			StickyVisible = TransformBlock(types, Neutral, Catalog, ref index, Pipeline);

			// The fallback landed on a section whose own condition failed, so Catalog+1 signals
			// that no section applies.
			if (OutputFile[index].Revision > 0) return Catalog + 1;
			return index;
		}

		/// <summary>
		/// Falls back on sign and section count. Example: with three plain sections and value 0,
		/// section 0 is skipped (3 &gt; 2), section 1 is skipped (not negative, 3 &gt; 2), and slot
		/// 2 is chosen. A chosen slot that is unflagged falls back to 0.
		/// </summary>
		private static bool TransformBlock(NotFoundRoute[] LastSegment, bool[] IsSprite, int CreateStream, ref int InterfaceName, double RequestedSeats)
		{
			if (LastSegment[0] == null)
			{
				if (RequestedSeats > 0 || CreateStream <= 1 || (RequestedSeats == 0 && CreateStream <= 2))
				{
					InterfaceName = 0;
					return false;
				}
			}
		
			if (LastSegment[1] == null)
			{
				if (RequestedSeats < 0 || CreateStream <= 2)
				{
					if (IsSprite[1])
					{
						InterfaceName = 1; 

						if (CreateStream == 2 && LastSegment[0] != null) return LastSegment[0].StopReading;
						return true;
					}
				}
			}
		
			if (LastSegment[2] == null) InterfaceName = 2;
			else InterfaceName = 3;

			if (!IsSprite[InterfaceName]) InterfaceName = 0;

			return false;
		}

		/// <summary>
		/// Returns the matched entry's EmSize when set. Otherwise it returns the StopReading of the
		/// single set entry, but only when at most one entry is null.
		/// </summary>
		private static bool EnumValueName(NotFoundRoute[] MsgTypeId, int TotalSize, int VimBufferData, double DisplayName)
		{
			if (MsgTypeId[VimBufferData] != null) return MsgTypeId[VimBufferData].EmSize;

			int nullCount = 0;
			int notNullCount = 0;
			NotFoundRoute notNull = null;
			for (int i = 0; i < TotalSize; i++)
			{
				if (MsgTypeId[i] != null) 
				{
					notNullCount++;
					if (notNullCount > 1) return false;

					notNull = MsgTypeId[i];
				}
				else
				{
					nullCount++;
					if (nullCount > 1) return false;
				}
			}

			if (notNull != null) return notNull.StopReading;
			return false;
		}
	


		/// <summary>
		/// Returns the offset of TimeLocked from CharacterSet; the result is negative when the text
		/// is not found.
		/// </summary>
		private static int TestInsert(string TimeLocked, string StrictMode, int CharacterSet)
		{
			return StrictMode.IndexOf(TimeLocked, CharacterSet, StringComparison.Ordinal) - CharacterSet;
		}


		/// <summary>
		/// Parses the text between HasYield and the next ']' with invariant culture. ImplClassName
		/// ends true when no ']' follows or the parse call reports failure.
		/// </summary>
		private static double MakeRegion(string FileID, int HasYield, out bool ImplClassName)
		{
			ImplClassName = true;
			int end = TestInsert("]", FileID, HasYield);
			if (end < 0) return 0;
			string strType = FileID.Substring(HasYield, end);
			double val = 0;
			ImplClassName = !ExitProcessor.GetFieldSetter(strType, System.Globalization.CultureInfo.InvariantCulture, out val);
			return val;
		}


		/// <returns>true if the part holds a condition (=,<,>,<=,>=,<>) with a valid number.</returns>
		private bool MarkFoldStart(int SourceType, double OnceProp, out bool MemberContext, out bool CompareTo, out bool WTimeout)
		{
			CompareTo = false;
			WTimeout = false;
			MemberContext = false;

			// The check requires an operator, a digit and ']' to remain, which also keeps the
			// look-ahead at SourceType+1 in range.
			if (SourceType + 2 >= BytesRead.Length) return false; //'y]'

			// MemberContext holds the comparison result. '=' sets CompareTo, while '<' and '<='
			// set WTimeout and also set CompareTo when the bound is 0 or less. '<>' sets WTimeout
			// only, and '>' and '>=' set WTimeout when the bound is 0 or less. Any other first
			// character, such as a letter, is not a condition.
			switch (BytesRead[SourceType])
			{
				case '=': //[=3]
					bool MethodId;
					double val = MakeRegion(BytesRead, SourceType + 1, out MethodId);
					if (MethodId) return false;

					MemberContext = OnceProp == val;
					CompareTo = true;
					WTimeout = false;
					return true;
				case '<':
					if (BytesRead[SourceType + 1] == '=') //[<=]
					{
						bool MemberId;
						double newVal = MakeRegion(BytesRead, SourceType + 2, out MemberId);
						if (MemberId) return false;

						MemberContext = OnceProp <= newVal;
						if (newVal <= 0) CompareTo = true;
						else CompareTo = false;
						WTimeout = true;
						return true;
					}
					else if (BytesRead[SourceType + 1] == '>') //[<>]
					{
						bool MethodName;
						double newVal = MakeRegion(BytesRead, SourceType + 2, out MethodName);
						if (MethodName) return false;

						MemberContext = OnceProp != newVal;
						CompareTo = false;
						WTimeout = true;
						return true;
					}
					else //[<3]
					{
						bool ErrorName;
						double newVal = MakeRegion(BytesRead, SourceType + 1, out ErrorName);
						if (ErrorName) return false;

						MemberContext = OnceProp < newVal;
						if (newVal <= 0) CompareTo = true;
						else CompareTo = false;
						WTimeout = true;
						return true;
					}

				case '>':
					if (BytesRead[SourceType + 1] == '=') //[>=]
					{
						bool EnumType;
						double newVal = MakeRegion(BytesRead, SourceType + 2, out EnumType);
											if (EnumType)	return false;
						MemberContext = OnceProp >= newVal;
						if (newVal <= 0) WTimeout = true;
						else WTimeout = false;
						CompareTo = false;
						return true;
					}
					else
					{ //[>3]
						bool StructType;
						double newVal = MakeRegion(BytesRead, SourceType + 1, out StructType);
											if (StructType)	return false;
						MemberContext = OnceProp > newVal;
						if (newVal <= 0) WTimeout = true;
						else WTimeout = false;
						CompareTo = false;
						return true;
					}
			}

			return false;
		}

	}
	#endregion CommandLine
}
