using System;

#nullable disable
namespace FlexCel.Core
{
	/// <summary>
	/// The Unicode Bidirectional Algorithm (UAX #9) for one paragraph of text: finds the paragraph level,
	/// the explicit embedding levels, splits the text in isolating run sequences that <see cref="RecolorTool"/>
	/// resolves, and gives the visual order of each line.
	/// Bidi classes are the sbyte codes L=0, LRE=1, LRO=2, R=3, AL=4, RLE=5, RLO=6, PDF=7, EN=8, ES=9, ET=10,
	/// AN=11, CS=12, NSM=13, BN=14, B=15, S=16, WS=17, ON=18, LRI=19, RLI=20, FSI=21, PDI=22.
	/// </summary>
	internal partial class TrackedSegment
	{
		#region Bidi classes
		private const sbyte L = 0;
		private const sbyte LRE = 1;
		private const sbyte LRO = 2;
		private const sbyte R = 3;
		private const sbyte AL = 4;
		private const sbyte RLE = 5;
		private const sbyte RLO = 6;
		private const sbyte PDF = 7;
		private const sbyte EN = 8;
		private const sbyte ES = 9;
		private const sbyte ET = 10;
		private const sbyte AN = 11;
		private const sbyte CS = 12;
		private const sbyte NSM = 13;
		private const sbyte BN = 14;
		private const sbyte B = 15;
		private const sbyte S = 16;
		private const sbyte WS = 17;
		private const sbyte ON = 18;
		private const sbyte LRI = 19;
		private const sbyte RLI = 20;
		private const sbyte FSI = 21;
		private const sbyte PDI = 22;

		/// <summary>
		/// Names of the bidi classes, indexed by class code.
		/// </summary>
		internal static readonly string[] NextMarker = new string[]
		{
			"L", "LRE", "LRO", "R", "AL", "RLE", "RLO", "PDF", "EN", "ES", "ET", "AN", "CS", "NSM", "BN", "B", "S", "WS", "ON",
			"LRI", "RLI", "FSI", "PDI"
		};
		#endregion

		/// <summary>
		/// The deepest explicit embedding level.
		/// </summary>
		private const int MaxDepth = 125;

		#region Variables
		/// <summary>Bidi class of each character before any rule runs.</summary>
		internal readonly sbyte[] LazyLoading;
		/// <summary>Bracket type of each character (none, open or close).</summary>
		internal readonly sbyte[] Discriminator;
		/// <summary>Bracket pairing value of each character: an opener and its closer share it.</summary>
		internal readonly int[] Repository;
		/// <summary>Paragraph embedding level (0 left to right, 1 right to left).</summary>
		internal sbyte XamlCodeBehind;
		/// <summary>Length of the text.</summary>
		internal int Prior;
		/// <summary>Resolved bidi class of each character.</summary>
		internal sbyte[] Equality;
		/// <summary>Resolved embedding level of each character.</summary>
		internal sbyte[] GenericInst;
		/// <summary>Resolver of paired brackets, used by the isolating run sequence being resolved.</summary>
		internal CharacterInput Entries;

		private int[] matchingPDI;
		private int[] matchingIsolateInitiator;
		#endregion

		#region Constructors
		/// <summary>
		/// Runs the algorithm on text.
		/// </summary>
		/// <param name="text">Text of one paragraph.</param>
		/// <param name="paragraphLevel">0 for a left to right paragraph, 1 for a right to left one, -1 to take it from the first strong character.</param>
		internal TrackedSegment(string text, sbyte paragraphLevel)
		{
			LazyLoading = new sbyte[text.Length];
			for (int i = 0; i < text.Length; i++)
			{
				LazyLoading[i] = GetCharClass(text[i]);
			}

			WriteConcern brackets = BsonHelper.EnterWriteLock(text);
			Discriminator = brackets.BracketTypes;
			Repository = brackets.BracketValues;
			XamlCodeBehind = paragraphLevel;
			RunAlgorithm();
		}
		#endregion

		#region Character classes
		/// <summary>
		/// Returns the bidi class of a UTF-16 code unit.
		/// </summary>
		internal static sbyte GetCharClass(char c)
		{
			int index = Array.BinarySearch(ClassRangeStart, (ushort)c);
			if (index < 0) index = ~index - 1;
			return ClassRangeValue[index];
		}

		/// <summary>
		/// True for the classes that rule X9 removes: embeddings, overrides, PDF and BN.
		/// </summary>
		internal static bool PrintCharacter(sbyte t)
		{
			return t == LRE || t == RLE || t == LRO || t == RLO || t == PDF || t == BN;
		}

		/// <summary>
		/// The strong class of a level: L for even levels, R for odd ones.
		/// </summary>
		internal static sbyte TryModify(sbyte level)
		{
			return (level & 1) == 0 ? L : R;
		}

		/// <summary>
		/// Sets levels[start..limit) to newLevel.
		/// </summary>
		internal void GetBlobIndex(sbyte[] levels, int start, int limit, sbyte newLevel)
		{
			for (int i = start; i < limit; i++)
			{
				levels[i] = newLevel;
			}
		}

		private static bool IsWhitespace(sbyte t)
		{
			switch (t)
			{
				case LRE: case RLE: case LRO: case RLO: case PDF: case LRI: case RLI: case FSI: case PDI: case BN: case WS:
					return true;
				default:
					return false;
			}
		}
		#endregion

		#region Algorithm
		private void RunAlgorithm()
		{
			Prior = LazyLoading.Length;
			Equality = (sbyte[])LazyLoading.Clone();

			DetermineMatchingIsolates();

			// Rules P2 and P3.
			if (XamlCodeBehind < 0)
			{
				XamlCodeBehind = DetermineParagraphEmbeddingLevel(0, Prior);
			}

			GenericInst = new sbyte[Prior];
			GetBlobIndex(GenericInst, 0, Prior, XamlCodeBehind);

			// Rules X1 to X8.
			DetermineExplicitEmbeddingLevels();

			// Rule X10: each isolating run sequence is resolved by itself. Characters removed by X9 are
			// skipped by the level runs.
			int[][] sequences = DetermineIsolatingRunSequences();
			foreach (int[] sequence in sequences)
			{
				RecolorTool run = new RecolorTool(this, sequence);
				run.HasBookmark();
				run.RunProgram();
				run.AsSubstitute();
				run.AppendMany();
				run.LoadGuidStream();
			}

			AssignLevelsToCharactersRemovedByX9();
		}

		/// <summary>
		/// Finds the PDI that closes each isolate initiator (or Prior when there is none), and the
		/// initiator of each matched PDI.
		/// </summary>
		private void DetermineMatchingIsolates()
		{
			matchingPDI = new int[Prior];
			matchingIsolateInitiator = new int[Prior];

			for (int i = 0; i < Prior; i++)
			{
				matchingIsolateInitiator[i] = -1;
			}

			for (int i = 0; i < Prior; i++)
			{
				matchingPDI[i] = -1;

				sbyte t = Equality[i];
				if (t == LRI || t == RLI || t == FSI)
				{
					int depthCounter = 1;
					for (int j = i + 1; j < Prior; j++)
					{
						sbyte u = Equality[j];
						if (u == LRI || u == RLI || u == FSI)
						{
							depthCounter++;
						}
						else if (u == PDI)
						{
							depthCounter--;
							if (depthCounter == 0)
							{
								matchingPDI[i] = j;
								matchingIsolateInitiator[j] = i;
								break;
							}
						}
					}

					if (matchingPDI[i] == -1)
					{
						matchingPDI[i] = Prior;
					}
				}
			}
		}

		/// <summary>
		/// Rules P2 and P3: the level given by the first strong character in [startIndex, endIndex),
		/// skipping isolates. 0 when there is none.
		/// </summary>
		private sbyte DetermineParagraphEmbeddingLevel(int startIndex, int endIndex)
		{
			for (int i = startIndex; i < endIndex; i++)
			{
				sbyte t = Equality[i];
				if (t == L) return 0;
				if (t == R || t == AL) return 1;
				if (t == FSI || t == LRI || t == RLI)
				{
					i = matchingPDI[i]; // skip over to the matching PDI
				}
			}

			return 0;
		}

		/// <summary>
		/// Rules X1 to X8.
		/// </summary>
		private void DetermineExplicitEmbeddingLevels()
		{
			ReliefEffect stack = new ReliefEffect(this);

			// Rule X1.
			stack.ToScalar();
			stack.SetUserAgent(XamlCodeBehind, ON, false);
			int overflowIsolateCount = 0;
			int overflowEmbeddingCount = 0;
			int validIsolateCount = 0;

			for (int i = 0; i < Prior; i++)
			{
				sbyte t = Equality[i];
				switch (t)
				{
					case RLE:
					case LRE:
					case RLO:
					case LRO:
					case RLI:
					case LRI:
					case FSI:
						{
							// Rules X2 to X5c.
							bool isIsolate = t == RLI || t == LRI || t == FSI;
							bool isRTL = t == RLE || t == RLO || t == RLI;
							if (t == FSI)
							{
								isRTL = DetermineParagraphEmbeddingLevel(i + 1, matchingPDI[i]) == 1;
							}

							if (isIsolate)
							{
								GenericInst[i] = stack.CreateMe();
								if (stack.TestIsEmpty() != ON)
								{
									Equality[i] = stack.TestIsEmpty();
								}
							}

							sbyte newLevel = isRTL
								? (sbyte)((stack.CreateMe() + 1) | 1) // least greater odd
								: (sbyte)((stack.CreateMe() + 2) & ~1); // least greater even

							if (newLevel <= MaxDepth && overflowIsolateCount == 0 && overflowEmbeddingCount == 0)
							{
								if (isIsolate)
								{
									validIsolateCount++;
								}

								stack.SetUserAgent(newLevel, t == LRO ? L : t == RLO ? R : ON, isIsolate);

								// The level of an embedding or override character itself: it is removed by X9,
								// but this keeps the levels around it continuous.
								if (!isIsolate)
								{
									GenericInst[i] = newLevel;
								}
							}
							else
							{
								if (isIsolate)
								{
									overflowIsolateCount++;
								}
								else if (overflowIsolateCount == 0)
								{
									overflowEmbeddingCount++;
								}
							}
						}
						break;

					case PDI:
						// Rule X6a.
						if (overflowIsolateCount > 0)
						{
							overflowIsolateCount--;
						}
						else if (validIsolateCount > 0)
						{
							overflowEmbeddingCount = 0;
							while (!stack.SetDefault())
							{
								stack.InputWithGuid();
							}
							stack.InputWithGuid();
							validIsolateCount--;
						}

						GenericInst[i] = stack.CreateMe();
						break;

					case PDF:
						// Rule X7.
						GenericInst[i] = stack.CreateMe();
						if (overflowIsolateCount > 0)
						{
						}
						else if (overflowEmbeddingCount > 0)
						{
							overflowEmbeddingCount--;
						}
						else if (!stack.SetDefault() && stack.SymbolEqual() >= 2)
						{
							stack.InputWithGuid();
						}
						break;

					case B:
						// Rule X8: a paragraph separator ends every embedding.
						stack.ToScalar();
						overflowIsolateCount = 0;
						overflowEmbeddingCount = 0;
						validIsolateCount = 0;
						stack.SetUserAgent(XamlCodeBehind, ON, false);
						GenericInst[i] = XamlCodeBehind;
						break;

					default:
						// Rule X6.
						GenericInst[i] = stack.CreateMe();
						if (stack.TestIsEmpty() != ON)
						{
							Equality[i] = stack.TestIsEmpty();
						}
						break;
				}
			}
		}

		/// <summary>
		/// Rule X10 (BD7): the level runs, each as the positions of its characters, skipping the characters removed by X9.
		/// </summary>
		private int[][] DetermineLevelRuns()
		{
			int[] temporaryRun = new int[Prior];
			int[][] allRuns = new int[Prior][];
			int numRuns = 0;
			int currentLevel = -1;
			int runLength = 0;

			for (int i = 0; i < Prior; i++)
			{
				if (PrintCharacter(LazyLoading[i])) continue;

				if (GenericInst[i] != currentLevel)
				{
					if (currentLevel >= 0)
					{
						allRuns[numRuns] = CopyOf(temporaryRun, runLength);
						numRuns++;
					}
					currentLevel = GenericInst[i];
					runLength = 0;
				}
				temporaryRun[runLength] = i;
				runLength++;
			}

			if (runLength > 0)
			{
				allRuns[numRuns] = CopyOf(temporaryRun, runLength);
				numRuns++;
			}

			int[][] result = new int[numRuns][];
			Array.Copy(allRuns, result, numRuns);
			return result;
		}

		/// <summary>
		/// Rule X10 (BD13): joins the level runs that an isolate initiator and its matching PDI connect.
		/// </summary>
		private int[][] DetermineIsolatingRunSequences()
		{
			int[][] levelRuns = DetermineLevelRuns();
			int numRuns = levelRuns.Length;

			int[] runForCharacter = new int[Prior];
			for (int runNumber = 0; runNumber < numRuns; runNumber++)
			{
				foreach (int index in levelRuns[runNumber])
				{
					runForCharacter[index] = runNumber;
				}
			}

			int[][] sequences = new int[numRuns][];
			int numSequences = 0;
			int[] currentRunSequence = new int[Prior];
			for (int i = 0; i < numRuns; i++)
			{
				int first = levelRuns[i][0];
				if (LazyLoading[first] == PDI && matchingIsolateInitiator[first] != -1) continue; // continues an earlier sequence.

				int currentRunSequenceLength = 0;
				int run = i;
				while (true)
				{
					Array.Copy(levelRuns[run], 0, currentRunSequence, currentRunSequenceLength, levelRuns[run].Length);
					currentRunSequenceLength += levelRuns[run].Length;

					int last = currentRunSequence[currentRunSequenceLength - 1];
					sbyte lastType = LazyLoading[last];
					if ((lastType == LRI || lastType == RLI || lastType == FSI) && matchingPDI[last] != Prior)
					{
						run = runForCharacter[matchingPDI[last]];
					}
					else
					{
						break;
					}
				}

				sequences[numSequences] = CopyOf(currentRunSequence, currentRunSequenceLength);
				numSequences++;
			}

			int[][] result = new int[numSequences][];
			Array.Copy(sequences, result, numSequences);
			return result;
		}

		/// <summary>
		/// Characters removed by X9 keep their class and take the level of the character before them
		/// (the paragraph level at the start), so they add no level break.
		/// </summary>
		private void AssignLevelsToCharactersRemovedByX9()
		{
			for (int i = 0; i < LazyLoading.Length; i++)
			{
				sbyte t = LazyLoading[i];
				if (PrintCharacter(t))
				{
					Equality[i] = t;
					GenericInst[i] = -1;
				}
			}

			for (int i = 0; i < GenericInst.Length; i++)
			{
				if (GenericInst[i] == -1)
				{
					GenericInst[i] = i == 0 ? XamlCodeBehind : GenericInst[i - 1];
				}
			}
		}

		private static int[] CopyOf(int[] source, int length)
		{
			int[] result = new int[length];
			Array.Copy(source, result, length);
			return result;
		}
		#endregion

		#region Lines
		/// <summary>
		/// The levels of the text broken in lines, after rule L1: separators, and whitespace before them
		/// or at the end of a line, go back to the paragraph level.
		/// </summary>
		/// <param name="linebreaks">End position of each line, ascending, the last one the text length.</param>
		internal sbyte[] GetLevels(int[] linebreaks)
		{
			ValidateLineBreaks(linebreaks);
			sbyte[] result = (sbyte[])GenericInst.Clone();

			for (int i = 0; i < result.Length; i++)
			{
				sbyte t = LazyLoading[i];
				if (t == B || t == S)
				{
					result[i] = XamlCodeBehind;
					for (int j = i - 1; j >= 0; j--)
					{
						if (!IsWhitespace(LazyLoading[j])) break;
						result[j] = XamlCodeBehind;
					}
				}
			}

			int start = 0;
			foreach (int limit in linebreaks)
			{
				for (int j = limit - 1; j >= start; j--)
				{
					if (!IsWhitespace(LazyLoading[j])) break;
					result[j] = XamlCodeBehind;
				}
				start = limit;
			}

			return result;
		}

		/// <summary>
		/// The visual order of the text broken in lines (rule L2): entry i is the position in the text of
		/// the character shown at place i.
		/// </summary>
		/// <param name="linebreaks">End position of each line, ascending, the last one the text length.</param>
		internal int[] NestedGenerics(int[] linebreaks)
		{
			sbyte[] levels = GetLevels(linebreaks);
			int[] result = new int[levels.Length];
			int start = 0;
			foreach (int limit in linebreaks)
			{
				sbyte[] lineLevels = new sbyte[limit - start];
				Array.Copy(levels, start, lineLevels, 0, lineLevels.Length);
				int[] lineOrder = ComputeReordering(lineLevels);
				for (int j = 0; j < lineOrder.Length; j++)
				{
					result[start + j] = lineOrder[j] + start;
				}
				start = limit;
			}

			return result;
		}

		/// <summary>
		/// Reverses, from the highest level down to the lowest odd one, every run at that level or above.
		/// </summary>
		private static int[] ComputeReordering(sbyte[] levels)
		{
			int lineLength = levels.Length;
			int[] result = new int[lineLength];
			for (int i = 0; i < lineLength; i++)
			{
				result[i] = i;
			}

			int highestLevel = 0;
			int lowestOddLevel = MaxDepth + 2;
			foreach (sbyte level in levels)
			{
				if (level > highestLevel) highestLevel = level;
				if ((level & 1) != 0 && level < lowestOddLevel) lowestOddLevel = level;
			}

			for (int level = highestLevel; level >= lowestOddLevel; level--)
			{
				for (int i = 0; i < lineLength; i++)
				{
					if (levels[i] < level) continue;

					int start = i;
					int limit = i + 1;
					while (limit < lineLength && levels[limit] >= level)
					{
						limit++;
					}

					for (int j = start, k = limit - 1; j < k; j++, k--)
					{
						int temp = result[j];
						result[j] = result[k];
						result[k] = temp;
					}

					i = limit;
				}
			}

			return result;
		}

		private void ValidateLineBreaks(int[] linebreaks)
		{
			int prev = 0;
			for (int i = 0; i < linebreaks.Length; i++)
			{
				int next = linebreaks[i];
				if (next <= prev) throw new ArgumentException("bad linebreak: " + next + " at index: " + i);
				prev = next;
			}

			if (prev != Prior) throw new ArgumentException("last linebreak must be at " + Prior);
		}
		#endregion
	}
}
