/*
 * Keeps a cursor (cell) over an array of UpsertCommand values, each pairing a ushort with an
 * ImportFixture, and lets callers read, overwrite, split and merge entries relative to that
 * cursor. Splits and merges rebuild the array and keep the optional parallel CommandA array at the
 * same length. cellMax is a high-water mark that the cursor jumps to on Escape or TestDouble.
 * Every offset-based accessor indexes cell + offset, so callers check the position first with
 * SetScrollData or use the backward and forward scans. MONITORINFO and TFChunkReader are plain
 * holders: one of a byte array with doubles, the other of a list of those.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal class RegistryImport
	{
		/// <summary>
		/// Cursor into commands; Abandon sets it to commands.Length, at which point EscapeUnicode
		/// turns false.
		/// </summary>
		private int cell; 
		private UpsertCommand[] commands;
		private readonly XmlNamespace[] authors;
		private readonly XmlNamespace[] pageReferences;

		private TableBehaviors[] dirties;
		/// <summary>
		/// Optional array parallel to commands; it stays null until a merge needs it, and
		/// ConvertMode returns a default CommandA while it is null.
		/// </summary>
		private CommandA[] commandLines;
		/// <summary>
		/// Position that Escape and TestDouble move the cursor to; GetTreeHeight raises it to cover
		/// entries inserted ahead of the cursor.
		/// </summary>
		private int cellMax = 1;

		public RegistryImport(UpsertCommand[] commands, XmlNamespace[] authors, XmlNamespace[] pageReferences)
		{
			this.commands = commands;
			this.authors = authors;
			this.pageReferences = pageReferences;
		}

		/// <summary>
		/// True while the cursor has not run past the last command.
		/// </summary>
		public bool EscapeUnicode()
		{
			return cell < Exclude;
		}

		public bool OnActionRedone()
		{
			return cell >= 0;
		}

		/// <summary>
		/// Indicates that the command list has continossly advanced (-->).
		/// </summary>
		internal void Escape()
		{
			// Post-increment: the cursor takes the old cellMax, and cellMax then grows by one.
			cell = cellMax++;
		}

		/// <summary>
		/// Indcates that the command list has continously backtracked (<--).
		/// </summary>
		internal void TestDouble()
		{
			// Post-decrement: the cursor takes the old cellMax, and cellMax then shrinks by one.
			cell = cellMax --;
		}

		internal void Absolute()
		{
			cell = 0;
			cellMax = 1;
		}

		internal void UseValue()
		{
			// Puts the cursor on the last command; for example, with 5 commands cell becomes 4 and
			// cellMax becomes 3.
			cell = commands.Length - 1;
			cellMax = cell - 1;
		}
			
		/// <summary>
		/// Marks the command list as not functional.
		/// </summary>
		internal void Abandon()
		{
			cell = commands.Length;
		}

		#region Manipulate commands
		/// <summary>
		/// Example: cell 3, count 4 and cellMax 5 give a cellMax of 7, while a cellMax of 9 is
		/// kept.
		/// </summary>
		internal void GetTreeHeight(int count)
		{
			int impacted = cell + count;
			if (impacted > cellMax)
				cellMax = impacted;
		}

        public XmlNamespace[] ConnectionType
        {
            get { return authors; }
        }

        public XmlNamespace[] PurgingStore
        {
            get { return pageReferences; }
        }

        /// <summary>
        /// Returns a default CommandA rather than throwing when there is no entry at the position.
        /// </summary>
        public CommandA ConvertMode(int offset)
		{
			// cell + offset is range-checked, the same index as the read.
			if (commandLines == null || offset < 0 || cell + offset >= commandLines.Length)
				return new CommandA();

			return commandLines[cell + offset];
		}

		public int Exclude      
		{
			get
			{
				return commands.Length;
			}
		}


		/// <summary>
		/// True when cell + offset falls outside the commands array, meaning the position cannot be
		/// read.
		/// </summary>
		internal bool SetScrollData(int offset)
		{
			int indexT = cell + offset;
			return (indexT < 0 || indexT >= Exclude);
		}

        /// <summary>
        /// No range check here; callers test the position with SetScrollData first.
        /// </summary>
        internal ushort RunQasm(int offset)
		{
            return commands[cell + offset].ReadInsights;
		}

		internal ImportFixture Errmsg(int offset)
		{
            return commands[cell + offset].NameEscaped;
		}

		internal void FindNestedType(int offset, ushort value)
		{
            commands[cell + offset].ReadInsights = value;
		}
		
		/// <summary>
		/// Replaces the single command at cell + offset with one command per value. Example: 5
		/// commands, position 2 and 3 values give 7 commands; entries 0 and 1 stay, 2 to 4 are new,
		/// and old 3 and 4 move to 5 and 6. Each new command takes the matching part of the old
		/// fixture only when its BottomFrames equals the value count; otherwise it is built with 0.
		/// Any CommandA at that position is repeated for each new entry.
		/// </summary>
		internal void ExpandCapacity(int offset, ushort[] values)
		{
			GetTreeHeight(values.Length);
			var tmpCommands = new UpsertCommand[commands.Length + values.Length - 1];
			Array.Copy(commands, 0, tmpCommands, 0, cell + offset);
            UpsertCommand iCur = commands[cell + offset];
            bool sameType = (iCur.NameEscaped.BottomFrames == values.Length);
			for (int i = 0; i < values.Length; i++)
			{
				if (sameType)
					tmpCommands[cell + offset + i] = new UpsertCommand(values[i], iCur.NameEscaped.ScrollIntoView(i));
				else
                    tmpCommands[cell + offset + i] = new UpsertCommand(values[i], 0);
			}
            Array.Copy(commands, cell + offset + 1, tmpCommands, cell + offset + values.Length, commands.Length - (cell + offset) - 1);
			commands = tmpCommands;

			if (commandLines != null)
			{
				var tmpExtras = new CommandA[commandLines.Length + values.Length - 1];
				Array.Copy(commandLines, 0, tmpExtras, 0, cell + offset);
				for (int i = 0; i < values.Length; i++)
					tmpExtras[cell + offset + i] = commandLines[cell + offset];
				Array.Copy(commandLines, cell + offset + 1, tmpExtras, cell + offset + values.Length, commandLines.Length - (cell + offset) - 1);
				commandLines = tmpExtras;
			}
		}

		/// <summary>
		/// Collapses oldCount commands starting at cell + offset into one command holding newValue
		/// and a fixture merged by ClusterRecover. Following commands that adapter.Something
		/// rejects are folded in, and the others are kept in order after the merged one. The
		/// closing copy fills the new array exactly only when the kept commands number oldCount -
		/// newCount. Example: 10 commands, position 2, oldCount 4 and newCount 3 give 8 commands,
		/// with one kept at 3 and the last four moved from 6 to 4.
		/// </summary>
		internal void GetSystemStats(int offset, int oldCount, int newCount, ushort newValue, NotNullAdapter adapter, ushort context)
		{
			UpsertCommand[] newList = new UpsertCommand[commands.Length - (newCount - 1)];

			int curPos = cell + offset;
			Array.Copy(commands, 0, newList, 0, curPos);
            newList[curPos] = new UpsertCommand(newValue, ClusterRecover(commands, curPos, oldCount, adapter, context));


			int next = 1; //The next position to fill in the new command list.
			int nNoFonts = 0;

            // diff starts as the first command's value and is updated to each folded value, so a
            // kept command's CommandA refers to the value folded just before it.
            ushort diff = commands[curPos].ReadInsights;
			if (oldCount > newCount) 
			{
				for (int i = 1; i < oldCount; i++)
				{
                    ushort n = commands[curPos + i].ReadInsights;
					if (!adapter.Something(n, context))
					{
						// Counts the commands folded so far; ToTimeSpan uses it as the CommandA
						// count.
						nNoFonts++;
						diff = n;
						continue;
					}
					newList[curPos + next] = commands[curPos + i];
					
					ToTimeSpan(oldCount, newCount, adapter, newList, curPos, next, nNoFonts, diff, n);
					next++;
				}
				if (commandLines != null) CopyAndRemove(curPos, newList.Length, oldCount, newCount);
			}
			else
			{
				// When nothing is kept, only the command that follows the run can get a CommandA;
				// it lands at position 1 after the merged one, with count newCount - 1.
				if (curPos + oldCount < commands.Length)
				{
                    ushort n = commands[curPos + oldCount].ReadInsights;
					ToTimeSpan(oldCount, newCount, adapter, newList, curPos, 1, newCount - 1, diff, n);
				}
				if (commandLines != null) CopyAndRemove(curPos, newList.Length, oldCount, newCount);
			}
			Array.Copy(commands, curPos + oldCount, newList, curPos + next, commands.Length - curPos - oldCount);
			
			commands = newList;
		}

		/// <summary>
		/// Records CommandA(j, diff) at curPos + i only for values that adapter.CalculateMode
		/// accepts, first bringing commandLines to the new array length; a freshly created array
		/// starts all default.
		/// </summary>
		private void ToTimeSpan(int oldCount, int newCount, NotNullAdapter adapter, UpsertCommand[] newList, int curPos, int i, int j, ushort diff, ushort n)
		{
			if (adapter.CalculateMode(n))
			{
				if (commandLines == null) commandLines = new CommandA[newList.Length];
				else CopyAndRemove(curPos, newList.Length, oldCount, newCount);

                commandLines[curPos + i] = new CommandA(j, diff);
			}
		}

		private void CopyAndRemove(int curPos, int newLength, int oldCount, int newCount)
		{
			// Returns early once resized, so repeated calls from ToTimeSpan and GetSystemStats
			// leave the array as is.
			if (commandLines.Length == newLength) return;

			CommandA[] newExtras = new CommandA[newLength];
			Array.Copy(commandLines, 0, newExtras, 0, curPos);

			// Clamped to zero when the merge grows. Example: Length 10, curPos 2, oldCount 4 and
			// newCount 3 give shift 1 and rStart 3, copying 3 entries from 7 to 2.
			var shift = oldCount - newCount;
			if (shift < 0) shift = 0; 

			int rStart = commandLines.Length - (curPos + oldCount) - shift;
			if (rStart > 0)
			{
				Array.Copy(commandLines, curPos + oldCount + shift, newExtras, curPos + newCount - oldCount + shift, rStart);
			}
			commandLines = newExtras;
		}

		/// <summary>
		/// Builds the merged fixture from the commands in the run that adapter.Something rejects.
		/// The first command's SessionState heads it, and the array holds each later such command's
		/// SessionState followed by its InsertOrMerge values. The array is sized as the total of
		/// their BottomFrames minus one.
		/// </summary>
		private ImportFixture ClusterRecover(UpsertCommand[] source, int start, int count, NotNullAdapter adapter, ushort context)
		{
			int chars = 0;
			for (int i = 0; i < count; i++)
			{
				if (!adapter.Something(source[start + i].ReadInsights, context))
					chars += source[start + i].NameEscaped.BottomFrames;
			}
			int[] newInstances = new int[chars - 1];

			int j = 0;
			for (int i = 0; i < count; i++)
			{
				if (!adapter.Something(source[start + i].ReadInsights, context))
				{
					if (i > 0)
					{
						newInstances[j] = source[start + i].NameEscaped.SessionState;
						j++;
					}
					int[] t = (source[start + i]).NameEscaped.InsertOrMerge;
					if (t != null) 
					{
						for (int k = 0; k < t.Length; k++)
						{
							newInstances[j] = t[k];
							j++;
						}
					}
				}
			}

			return new ImportFixture(source[start].NameEscaped.SessionState, newInstances);
		}
		#endregion
        /// <summary>
        /// Sized to the command count at the time of the call; InitKeyAsync and IsInReplace1 index
        /// it at cell + offset.
        /// </summary>
        internal void ReadAsInt32()
        {
            dirties = new TableBehaviors[commands.Length];
        }

        internal TableBehaviors InitKeyAsync(int offset)
        {
            return dirties[cell + offset];
        }

        internal void IsInReplace1(int offset, TableBehaviors tableBehavior)
        {
            dirties[cell + offset] = tableBehavior;
        }
        
        /// <summary>
        /// Steps back from the cursor past commands that adapter.Something accepts. Returns true
        /// with offset on the first one it rejects, or false once the start is passed. Example: if
        /// cell-1 and cell-2 are accepted and cell-3 is not, offset ends at -3.
        /// </summary>
        public bool UnsafeError(NotNullAdapter adapter, ushort context, out int offset)
        {
            offset = 0;
            do
            {
                offset--;
                if (SetScrollData(offset))
                    return false;
            } while (adapter.Something(RunQasm(offset), context));

            return true;
        }

        /// <summary>
        /// Same scan as UnsafeError, but moving forward toward the end.
        /// </summary>
        public bool NoLevelsTest(NotNullAdapter adapter, ushort context, out int offset)
        {
            offset = 0;
            do
            {
                offset++;
                if (SetScrollData(offset))
                    return false;
            } while (adapter.Something(RunQasm(offset), context));

            return true;
        }
	}

	#region CoderRegistryImport
	/// <summary>
	/// Holds a byte array and six doubles; the two-argument constructor sets only NoTitle and
	/// leaves the other doubles at 0.
	/// </summary>
	internal struct MONITORINFO
	{
        public readonly byte[] WidthPattern;
		public readonly double Nothing;
		public readonly double Match;
        public readonly double NoTitle;
		public readonly double BindingType;
		public readonly double NextSeqNo;
		public readonly double GitVersion;


        public MONITORINFO(byte[] data, double value)
        {
            WidthPattern = data;
            this.Nothing = 0;
            this.Match = 0;
            this.NoTitle = value;
            this.BindingType = 0;
            this.NextSeqNo = 0;
            this.GitVersion = 0;
        }

        public MONITORINFO(byte[] rWidthPattern, double rNothing, double rMatch, double rNoTitle, double rBindingType, double rNextSeqNo, double rGitVersion)
		{
			this.WidthPattern = rWidthPattern;
			this.Nothing = rNothing;
			this.Match = rMatch;
			this.NoTitle = rNoTitle;
			this.BindingType = rBindingType;
			this.NextSeqNo = rNextSeqNo;
			this.GitVersion = rGitVersion;
		}

		/// <summary>
		/// Example: MONITORINFO(data, 5) gives LastCheckpoint 5 and CorILFrame 0.
		/// </summary>
		public double LastCheckpoint
		{
			get
			{
				return NoTitle + BindingType;
			}
		}

		public double CorILFrame
		{
			get
			{
				return NextSeqNo + GitVersion;
			}
		}
	}

	internal class TFChunkReader
	{
        public readonly List<MONITORINFO> ExpectedOutput;

        public TFChunkReader() 
        {
            ExpectedOutput = new List<MONITORINFO>();
        }

        /// <summary>
        /// Starts the list with a single entry built by the two-argument MONITORINFO constructor.
        /// </summary>
        public TFChunkReader(byte[] data, double value)
        {
            this.ExpectedOutput = new List<MONITORINFO>(1);
            this.ExpectedOutput.Add(new MONITORINFO(data, value));
        }
	}
	#endregion
}
