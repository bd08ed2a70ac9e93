/*
 * Reorders Khmer text into display order, one syllable at a time. GetStackFrame wraps the string
 * in a MonoSymbolFile, whose window (SubSource) first covers the whole text. ReorderText walks
 * that window. FindSyllableEnd finds each syllable's end with a table-driven state machine over
 * character classes. ReorderSyllable then appends that syllable's characters, rearranged, to the
 * shared NoAccessors builder. The reordered string is returned together with two fixed feature
 * lists.
 */
using System.Text;

namespace FlexCel.Pdf
{

	/// <summary>
	/// Pairs a ushort glyph with a ColorPoint. The first constructor builds the point from an int,
	/// and the second takes a ready-made point.
	/// </summary>
	internal struct PrepareInfo
	{
		public ushort AccessToken;
		public ColorPoint KeyFinder;

		public PrepareInfo(ushort glyph, int value)
		{
			AccessToken = glyph;
			KeyFinder = new ColorPoint(value);
		}

		public PrepareInfo(ushort glyph, ColorPoint point)
		{
			AccessToken = glyph;
			KeyFinder = point;
		}
	}

    //the following classes under this comment are all terrible hacks to get Khmer to work.
    //I do not know how to avoid this though.
    internal class CustomPolicy
    {
        /// <summary>
        /// Holds 96 entries, one for each code point from U+1780 to U+17DF, indexed by the code
        /// point minus 0x1780.
        /// </summary>
        private static readonly ErrorContext[] CharClasses =	{
		ErrorContext.RequestTracing,
		ErrorContext.RequestTracing,
		ErrorContext.RequestTracing,
		ErrorContext.ClientCorrId,
		ErrorContext.RequestTracing,
		ErrorContext.RequestTracing,
		ErrorContext.RequestTracing,
		ErrorContext.RequestTracing,
		ErrorContext.ClientCorrId,
		ErrorContext.RequestTracing,
		ErrorContext.RequestTracing,
		ErrorContext.RequestTracing,
		ErrorContext.RequestTracing,
		ErrorContext.ClientCorrId,
		ErrorContext.RequestTracing,
		ErrorContext.RequestTracing,
		ErrorContext.RequestTracing,
		ErrorContext.RequestTracing,
		ErrorContext.RequestTracing,
		ErrorContext.RequestTracing,
		ErrorContext.ClientCorrId,
		ErrorContext.RequestTracing,
		ErrorContext.RequestTracing,
		ErrorContext.RequestTracing,
		ErrorContext.RequestTracing,
		ErrorContext.ClientCorrId,
		ErrorContext.OrderID,
		ErrorContext.RequestTracing,
		ErrorContext.RequestTracing,
		ErrorContext.RequestTracing,
		ErrorContext.ClientCorrId,
		ErrorContext.ClientCorrId,
		ErrorContext.RequestTracing,
		ErrorContext.ClientCorrId,
		ErrorContext.RequestTracing,
		ErrorContext.RequestTracing,
		ErrorContext.RequestTracing,
		ErrorContext.RequestTracing,
		ErrorContext.RequestTracing,
		ErrorContext.RequestTracing,
		ErrorContext.RequestTracing,
		ErrorContext.RequestTracing,
		ErrorContext.RequestTracing,
		ErrorContext.RequestTracing,
		ErrorContext.RequestTracing,
		ErrorContext.RequestTracing,
		ErrorContext.RequestTracing,
		ErrorContext.RequestTracing,
		ErrorContext.RequestTracing,
		ErrorContext.RequestTracing,
		ErrorContext.RequestTracing,
		ErrorContext.RequestTracing,
		ErrorContext.WorkStream,
		ErrorContext.WorkStream,
		ErrorContext.WorkStream,
		ErrorContext.ClaimedIdLabel,
		ErrorContext.ClaimedIdLabel,
		ErrorContext.ClaimedIdLabel,
		ErrorContext.ClaimedIdLabel,
		ErrorContext.Normals,
		ErrorContext.Normals,
		ErrorContext.Normals,
		ErrorContext.RetryAfter,
		ErrorContext.CModReqD,
		ErrorContext.CModReqD,
		ErrorContext.ExpectedTag,
		ErrorContext.ExpectedTag,
		ErrorContext.ExpectedTag,
		ErrorContext.CModReqD,
		ErrorContext.CModReqD,
		ErrorContext.DataCrc,
		ErrorContext.Kernel32,
		ErrorContext.Kernel32,
		ErrorContext.HttpTimeout,
		ErrorContext.HttpTimeout,
		ErrorContext.DataCrc,
		ErrorContext.InstanceOnly,
		ErrorContext.DataCrc,
		ErrorContext.DataCrc,
		ErrorContext.DataCrc,
		ErrorContext.DataCrc,
		ErrorContext.DataCrc,
		ErrorContext.NextPosition,
		ErrorContext.DataCrc,
		ErrorContext.IsSource,
		ErrorContext.IsSource,
		ErrorContext.IsSource,
		ErrorContext.IsSource,
		ErrorContext.IsSource,
		ErrorContext.IsSource,
		ErrorContext.IsSource,
		ErrorContext.IsSource,
		ErrorContext.IsSource,
		ErrorContext.DataCrc,
		ErrorContext.IsSource,
		ErrorContext.IsSource
		};

        /// <summary>
        /// U+200D and U+200C get their own classes. Any other character outside the table's range
        /// falls into IsSource.
        /// </summary>
        private static ErrorContext GetCharClass(char c)
        {
			if (c == 0x200d) return ErrorContext.BoundaryAssert;
			if (c == 0x200c) return ErrorContext.SessionState;
			if (c >= 0x1780 && c <= 0x17df) return CharClasses[c - 0x1780];
            return ErrorContext.IsSource;
        }

        /// <summary>
        /// Holds 21 states by 12 columns, and the column is the class masked with ClassMask. A -1
        /// means the character cannot extend the current syllable. Row 0 has no -1, so the first
        /// character is always taken. Row 1 is all -1, so a syllable ends right after any character
        /// that leads into state 1.
        /// </summary>
        private static readonly sbyte[][] StateTable =
        #region State Machine
        {
			new sbyte[] {  1,  2,  2,  2, 1, 1, 1,  6,  1,  1,  1,  2	},
			new sbyte[] { -1, -1, -1, -1,-1,-1,-1, -1, -1, -1, -1, -1	},
			new sbyte[] { -1, -1, -1, -1, 3, 4, 5,  6, 16, 17,  1, -1	},
			new sbyte[] { -1, -1, -1, -1,-1, 4,-1, -1, 16, -1, -1, -1	},
			new sbyte[] { -1, -1, -1, -1, 15,-1,-1, 6, 16, 17,  1, 14	},
			new sbyte[] { -1, -1, -1, -1,-1,-1,-1, -1, 20, -1,  1, -1	},
			new sbyte[] { -1,  7,  8,  9,-1,-1,-1, -1, -1, -1, -1, -1	},
			new sbyte[] { -1, -1, -1, -1, 12,13,-1, 10, 16, 17,  1, 14	},
			new sbyte[] { -1, -1, -1, -1, 12,13,-1, 10, 16, 17,  1, 14	},
			new sbyte[] { -1, -1, -1, -1, 12,13,-1, 10, 16, 17,  1, 14	},
			new sbyte[] { -1, 11, 11, 11,-1,-1,-1, -1, -1, -1, -1, -1	},
			new sbyte[] { -1, -1, -1, -1, 15,-1,-1, -1, 16, 17,  1, 14	},
			new sbyte[] { -1, -1, -1, -1,-1, 13,-1,-1, 16, -1, -1, -1	},
			new sbyte[] { -1, -1, -1, -1, 15,-1,-1, -1, 16, 17,  1, 14	},
			new sbyte[] { -1, -1, -1, -1,-1,-1,-1, -1, 16, -1, -1, -1	},
			new sbyte[] { -1, -1, -1, -1,-1,-1,-1, -1, 16, -1, -1, -1	},
			new sbyte[] { -1, -1, -1, -1,-1,-1,-1, -1, -1, 17,  1, 18	},
			new sbyte[] { -1, -1, -1, -1,-1,-1,-1, -1, -1, -1,  1, 18	},
			new sbyte[] { -1, -1, -1, -1,-1,-1,-1, 19, -1, -1, -1, -1	},
			new sbyte[] { -1,  1, -1,  1,-1,-1,-1, -1, -1, -1, -1, -1	},
			new sbyte[] { -1, -1, -1, -1,-1,-1,-1, -1, -1, -1,  1, -1	},
        };
        #endregion

        /// <summary>
        /// Returns the index of the first character not in the syllable, or end. Because state 0
        /// never rejects, the result is at least start + 1 when start &lt; end, which lets
        /// ReorderText always advance. nonConsonantStart depends only on the first character's
        /// class: it is true when the class is above zero and the Will bit is clear.
        /// </summary>
        private static int FindSyllableEnd(string text, int start, int end, out bool nonConsonantStart)
        {
            int pos = start;
            int state = 0;

            nonConsonantStart = false;
            int i;
            for (i = start; i < end; i++)
            {
                ErrorContext charClass = GetCharClass(text[pos]);

                if (i == start)
                    nonConsonantStart = (charClass > 0 && (charClass & ErrorContext.Will) == 0) ;


                // The next state comes only from the current state and the class. For example, a
                // first character whose masked class is 7 moves to state 6, and from there only
                // columns 1 to 3 continue the syllable.
                state = StateTable[state][(int)(charClass & ErrorContext.ClassMask)];

                if (state < 0) break;
                pos++;
            }

            return i;
        }

		private static bool ReorderSyllable (ref MonoSymbolFile state)
		{
			int outCount = 0;
			int end = state.SubSource.Readers + state.SubSource.OffCod;
			ushort[] outChars = new ushort[16];
			byte[] outTypes = new byte[16];

			// A syllable of more than 13 characters throws instead of being reordered. The output
			// buffers below have room for 16 entries.
			if (state.SubSource.OffCod > 13) throw new System.Exception ("Invalid length in Khmer text");


			int coengRoIndex = -1;

			int i;
			// In this first pass, the first character with the HttpTime bit makes U+17C1 the front
			// character, and the first OffsetBased character moves itself to the front. Either one
			// stops the scan. Until then, the last coeng character followed by a DefaultView-class
			// character is remembered.
			for (i = state.SubSource.Readers; i < end; i++)
			{
				ErrorContext charClass = GetCharClass(state.RolesAttribute[i]);
				if ((charClass & ErrorContext.HttpTime) != 0)
				{
					outChars[outCount] = 0x17c1;
					outTypes[outCount] = 2;
					outCount++;
					break;
				}

				if ((charClass & ErrorContext.OffsetBased) != 0)
				{
					outChars[outCount] = state.RolesAttribute[i];
					outTypes[outCount] = 2;
					outCount++;
					break;
				}

				if ((charClass & ErrorContext.CoengFlag) != 0 && i + 1 < end && (GetCharClass(state.RolesAttribute[i + 1]) & ErrorContext.ClassMask) == ErrorContext.DefaultView)
				{
					coengRoIndex = i;
				}
			}

			// The remembered pair is written as U+17D2 U+179A right after any front character. The
			// second pass skips the original two characters.
			if (coengRoIndex > -1)
			{
				outChars[outCount] = 0x17d2;
				outTypes[outCount] = 2;
				outCount++;
				outChars[outCount] = 0x179a;
				outTypes[outCount] = 2;
				outCount++;
			}

			// When the syllable's first character has any DataCrc bit, a dotted circle is put
			// before the rest. It gets no type, so its outTypes slot stays 0.
			if ((GetCharClass(state.RolesAttribute[state.SubSource.Readers]) & ErrorContext.DataCrc) != 0)
			{
				ushort dottedCircle = 0x25cc;
				outChars[outCount] = dottedCircle;
				outCount++;
			}

			for (i = state.SubSource.Readers; i < end; i++)
			{
				char c = state.RolesAttribute[i];

				ErrorContext charClass = GetCharClass(c);

				// OffsetBased characters were already placed at the front in the first pass, so
				// they are skipped here to avoid writing them twice.
				if ((charClass & ErrorContext.OffsetBased) != 0) continue;

				if (i == coengRoIndex)
				{
					// Together with the loop's own increment, this skips both the coeng and the
					// character after it, which were already written as U+17D2 U+179A.
					i++;
					continue;
				}

				switch (charClass & (ErrorContext.ClaimedIdLabel | ErrorContext.WorkStream | ErrorContext.TranslateXmlMessage ))
				{
					case ErrorContext.ClaimedIdLabel:
						outChars[outCount] = c;
						outTypes[outCount] = 4;
						outCount++;
						break;
					case ErrorContext.WorkStream:
						outChars[outCount] = c;
						outTypes[outCount] = 1;
						outCount++;
						break;
					case ErrorContext.TranslateXmlMessage:
						outChars[outCount] = c;
						outTypes[outCount] = 8;
						outCount++;
						break;
					default:
						// Characters that carry none of the three tested bits are handled by
						// AddOtherChar. It can use up the next character, which is why i and
						// outCount are passed by reference.
						AddOtherChar (state, ref outCount, end, outChars, outTypes, 4, 8, ref i, c, charClass);
						break;
				}

			}

			// Only the characters are appended. Each syllable's result follows the previous ones
			// in the shared builder.
			for (i = 0; i < outCount; i++)
			{
				state.NoAccessors.Append((char)outChars[i]);
			}

            return true;
		}
		
		private static void AddOtherChar (MonoSymbolFile state, ref int outCount, int end, ushort[] outChars, byte[] outTypes, byte firstType, byte secondType, ref int i, char c, ErrorContext charClass)
		{
			// A coeng with a following character is written as a pair, and i advances past the
			// second character. Both get firstType when the next character's masked class is
			// Consonant3, and secondType otherwise.
			if ((charClass & ErrorContext.CoengFlag) != 0 && i + 1 < end)
			{
				byte type = (GetCharClass(state.RolesAttribute[i + 1]) & ErrorContext.ClassMask) == ErrorContext.Consonant3 ? firstType : secondType;
				outChars[outCount] = c;
				outTypes[outCount] = type;
				outCount++;
				i++;
				outChars[outCount] = state.RolesAttribute[i];
				outTypes[outCount] = type;
				outCount++;
			}
			else if ((charClass & ErrorContext.InstanceOnly) != 0 && i + 1 < end)
			{
				if ((GetCharClass(state.RolesAttribute[i + 1]) & ErrorContext.AppInsId) != 0)
				{
					outChars[outCount] = c;
					outTypes[outCount] = secondType;
					outCount++;
				}
				else if (i + 2 < end && state.RolesAttribute[i + 1] == 0x17b6 && state.RolesAttribute[i + 2] == 0x17c6)
				{
					outChars[outCount] = c;
					outTypes[outCount] = secondType;
					outCount++;
				}
				else if (i + 3 < end && (GetCharClass(state.RolesAttribute[i + 3]) & ErrorContext.AppInsId) != 0)
				{
					outChars[outCount] = c;
					outTypes[outCount] = secondType;
					outCount++;
				}
				else if (i + 4 < end && state.RolesAttribute[i + 3] == 0x17b6 && state.RolesAttribute[i + 4] == 0x17c6)
				{
					outChars[outCount] = c;
					outTypes[outCount] = secondType;
					outCount++;
				}
				else
				{
					// When none of the lookaheads match, the character is written with its type
					// slot left at 0.
					outChars[outCount] = c;
					outCount++;
				}
			}
			else
			{
				// A coeng at the end of the syllable also lands here, because its pair branch
				// needs i + 1 < end.
				outChars[outCount] = c;
				outCount++;
			}

		}

		
		/// <summary>
		/// current and source refer to the same object, so each pass narrows the shared SubSource
		/// window to one syllable before ReorderSyllable reads it.
		/// </summary>
		private static bool ReorderText (MonoSymbolFile source)
		{
			MonoSymbolFile current = source;
			int start = source.SubSource.Readers;
			{
				// end is fixed before the loop because the loop overwrites Readers and OffCod.
				// Afterwards the window holds the last syllable, not the whole text.
				int end = start + source.SubSource.OffCod;
				bool nonConsonantStart;
				while (start < end)
				{
					int syllableEnd = FindSyllableEnd (source.RolesAttribute, start, end, out nonConsonantStart);
					current.SubSource.Readers = start;
					current.SubSource.OffCod = syllableEnd - start;
					if (!ReorderSyllable (ref current)) return false;
					start = syllableEnd;
				}
			}
			return true;
		}


		internal static string GetStackFrame(string text, out PromptTextBox[] firstFeatures, out PromptTextBox[] secondFeatures)
		{
            firstFeatures = null;
            secondFeatures = null;
            

			// The window length is set to the whole text. The builder starts with the input's
			// length as its capacity, since reordering can add characters.
			MonoSymbolFile state = new MonoSymbolFile {RolesAttribute = text, NoAccessors = new StringBuilder(text.Length), SubSource =
			                                             	{OffCod = text.Length}};

			// On failure, the input is returned unchanged and both feature arrays stay null. An
			// empty string skips the loop and comes back empty, with both feature sets filled.
			if (!ReorderText (state)) return text;

			// Each call builds new arrays, so a caller that changes one does not affect later
			// calls.
			secondFeatures = GetSecondFeatureSet ();
			firstFeatures = GetFirstFeatureSet ();
			return state.NoAccessors.ToString();
		}

        private static PromptTextBox[] GetSecondFeatureSet()
        {
			return new[] {PromptTextBox.SzExeFile, PromptTextBox.Nternal, PromptTextBox.SymReader,
			  PromptTextBox.MethodDefOrRef, PromptTextBox.WrapNoEncrypt, PromptTextBox.PixClose,
			  PromptTextBox.SizeOfRawData, PromptTextBox.MapCount, PromptTextBox.CompilePathVar,
			  PromptTextBox.Derived, PromptTextBox.Transparency, PromptTextBox.JobExecDates,
			  PromptTextBox.SchedSignaler, PromptTextBox.ThreadCount, PromptTextBox.RevisionNumber,
			  PromptTextBox.EditorOptions };
        }

		private static PromptTextBox[] GetFirstFeatureSet()
		{
			return new[] {PromptTextBox.DefaultVisible,PromptTextBox.ExcludeRules,PromptTextBox.PublicLink,PromptTextBox.Warning,PromptTextBox.KeyColumns,PromptTextBox.LogToConsole,PromptTextBox.MaxOrbital};
		}

        /// <summary>
        /// Covers the same range as the class table. U+200C and U+200D return false even though
        /// GetCharClass gives them classes.
        /// </summary>
        public static bool SignRequest(char c)
        {
			if (c >= 0x1780 && c <= 0x17df) return true;
            return false;
        }

	}

	/// <summary>
	/// Carries the state shared by the reordering methods. RolesAttribute is the source text, and
	/// SubSource is the window being processed: Readers is its start and OffCod its length.
	/// NoAccessors collects the output.
	/// </summary>
	internal class MonoSymbolFile
    {
        /// <summary>
        /// The Unicode source
        /// </summary>
        public string RolesAttribute;

        internal ModuleTable SubSource;
        internal StringBuilder NoAccessors;
    }
}
