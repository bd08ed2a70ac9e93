/*
 * Reorders Khmer text into the order used for glyph lookup, and writes PDF link and comment
 * annotations. It also keeps a registry of file attachments and picks the font object used for
 * each font. For Khmer, OnLoggedIn wraps the string in an AuthInfo, and ReorderText splits it into
 * syllables with FindSyllable. FindSyllable walks a state table indexed by GetCharClass.
 * ReorderSyllable (with AddOtherChar) then appends each syllable's rearranged characters to a
 * shared StringBuilder. The annotation classes expect MaximiseClick before ChangeFile.
 * OpType.DeleteNode chooses a built-in, custom or embedded font, and can recurse once to a
 * replacement font when licensing forbids embedding.
 */
using System;
using System.Text;
using System.Globalization;
using System.Collections.Generic;
using System.IO;

namespace FlexCel.Pdf
{
	/// <summary>
	/// THIS IS AN INTERNAL CLASS.
	/// </summary>
	internal class QueryLetClause
    {
        #region Khmer
        /// <summary>
        /// Maps a character to its class. The low 16 bits of the class are the column used in
        /// StateTable, and the higher bits are flags that ReorderSyllable tests by name. ZWJ and
        /// ZWNJ get fixed columns 11 and 4. Characters outside the Khmer block fall back to
        /// NewThreadState.
        /// </summary>
        private static TriggerEchoJob GetCharClass(char c)
        {
            if (c == '\u200d')//ZWJ
            {
                return (TriggerEchoJob)11;
            }
            else if (c == '\u200c')//ZWNJ
            {
                return (TriggerEchoJob)4;
            }
            else if (c >= 0x1780 && c <= 0x17df)//Khmer
            {
                // CharClasses has one entry per code point from 0x1780 to 0x17DF, so subtracting
                // 0x1780 gives an index from 0 to 95.
                return CharClasses[c - 0x1780];
            }
            return TriggerEchoJob.NewThreadState;
        }

        /// <summary>
        /// Returns the exclusive end of the syllable that begins at start, never beyond end. It
        /// runs the state machine from state 0 and stops at the first character whose transition is
        /// negative, so that character starts the next syllable. Row 0 has no negative entry, so
        /// any syllable with start &lt; end holds at least one character, and ReorderText always
        /// advances. For example, a lone ZWNJ (column 4) moves state 0 to state 1. Every entry in
        /// row 1 is -1, so the next character ends the syllable and the result is start + 1.
        /// </summary>
        private static int FindSyllable(string text, int start, int end, out bool firstCharFlag)
        {
            int pos = start;
            int state = 0;

            int cursor = start;
            firstCharFlag = false;
            for (; cursor < end; ++cursor)
            {
                // pos and cursor are advanced together, so this reads the character at cursor.
                TriggerEchoJob charClass = GetCharClass(text[pos]);
                if (cursor == start)
                    firstCharFlag = charClass > 0 && (charClass & TriggerEchoJob.CmApplyEndFlag) == 0;

                // Only the low 16 bits select the column, which drops the flag bits. Each row has
                // 12 entries, so columns must be 0 to 11.
                state = StateTable[state][(int)((long)charClass & (long)ushort.MaxValue)];
                if (state < 0)
                    break;

                ++pos;
            }
            return cursor;
        }

        /// <summary>
        /// Appends one syllable, DefaultRadius.HexChars characters starting at
        /// DefaultRadius.Contacts, to syllable.DebuggerError in its reordered form. It either
        /// returns true or throws. Characters are first collected in fixed 16-slot buffers, with
        /// positions holding a placement code for each collected character.
        /// </summary>
        private static bool ReorderSyllable(ref AuthInfo syllable)
        {
            int count = 0;
            int end = syllable.DefaultRadius.Contacts + syllable.DefaultRadius.HexChars;
            ushort[] chars = new ushort[16];
            byte[] positions = new byte[16];

            // Syllables longer than 13 characters are rejected with an exception before either
            // buffer is written.
            if (syllable.DefaultRadius.HexChars > 13)
                throw new Exception("Invalid length in Khmer text");

            // Index of a Coeng Ro pair found before the first pre-base character, or -1 when there
            // is none.
            int coengRo = -1;

            //BEGIN orthography
            int i = syllable.DefaultRadius.Contacts;
            // Scans until the first character that must appear before the base. A
            // subscript-flagged character emits Vowel sign E in front. A pre-base character is
            // emitted as it is. Either case ends the scan, so only one leading character is ever
            // emitted here.
            for (; i < end; ++i)
            {
                TriggerEchoJob charClass = GetCharClass(syllable.JobsByKey[i]);

                //Vowel sign E goes first
                if ((charClass & TriggerEchoJob.CmIsKhmerSubScript) != 0)
                {
                    chars[count] = 0x17C1; //Vowel sign E
                    positions[count] = 2;
                    count++;

                    break;
                }

                //Goes before the base
                if ((charClass & TriggerEchoJob.CmIsOrthographyBase) != 0)
                {
                    chars[count] = syllable.JobsByKey[i];
                    positions[count] = 2;
                    count++;

                    break;
                }
                else if ((charClass & TriggerEchoJob.CmApplySmashContext) != 0 && i + 1 < end && (GetCharClass(syllable.JobsByKey[i + 1]) & (TriggerEchoJob)ushort.MaxValue) == (TriggerEchoJob)2)//Coeng
                {
                    // Records a character flagged CmApplySmashContext whose next character's class
                    // column is 2. If several such pairs occur before the break, the last one
                    // wins.
                    coengRo = i;
                }
            }
            if (coengRo > -1)//If there is a Coeng Ro move it to the beginning of the syllable (because of the glyphs applied by the font.)
            {
                chars[count] = 0x17D2;//Coeng
                positions[count] = 2;
                count++;

                chars[count] = 0x179A; //Ro;
                positions[count] = 2;
                count++;

            }
            
            // When the syllable's first character has the CmApplyDownCascade flag, a dotted circle
            // is inserted as a base for it. No placement code is stored for this slot.
            if ((GetCharClass(syllable.JobsByKey[syllable.DefaultRadius.Contacts]) & TriggerEchoJob.CmApplyDownCascade) != 0)
            {
                ushort dottedCircle = 0x25CC; //DOTTED CIRCLE
                chars[count] = dottedCircle;
                count++;
            }


            //Copy the rest
            i = syllable.DefaultRadius.Contacts;
            // Second pass over the whole syllable, appending every character not already emitted,
            // in source order.
            for (; i < end; ++i)
            {
                char c = syllable.JobsByKey[i];
                TriggerEchoJob charClass = GetCharClass(c);

                if ((charClass & TriggerEchoJob.CmIsOrthographyBase) != 0)
                    continue; //already added.


                // Both characters of the recorded Coeng Ro pair were already emitted as fixed
                // characters. Incrementing i here together with the loop increment skips the pair.
                if (i == coengRo) //Coeng + Ro already added.
                {
                    i++; //Skip Coeng.
                    continue;
                }

                // Only a class carrying exactly one of the three cascade flags matches a case,
                // with codes 4, 1 and 8. A class with none of them, or with several, goes to
                // AddOtherChar.
                switch (charClass & (TriggerEchoJob.CmApplyLeftCascade | TriggerEchoJob.CmApplyRightCascade | TriggerEchoJob.CmApplyUpCascade))
                {
                    case TriggerEchoJob.CmApplyLeftCascade:
                        chars[count] = c;
                        positions[count] = 4;
                        count++;
                        break;
                    case TriggerEchoJob.CmApplyRightCascade:
                        chars[count] = c;
                        positions[count] = 1;
                        count++;
                        break;
                    case TriggerEchoJob.CmApplyUpCascade:
                        chars[count] = c;
                        positions[count] = 8;
                        count++;
                        break;
                    default:
                        // AddOtherChar may advance i when it consumes the following character,
                        // which the loop then skips.
                        AddOtherChar(syllable, ref count, end, chars, positions, 4, 8, ref i, c, charClass);
                        break;
                }
            }

            //END orthography

            //Now copy to string.
            for (i = 0; i < count; i++)
                syllable.DebuggerError.Append((char)chars[i]);

            // Nothing in this method returns false.
            return true;
        }

        /// <summary>
        /// Appends c, and possibly the character after it, to chars. It raises count and, when it
        /// takes the next character, raises index. Bounds checks against end come before every
        /// lookahead read.
        /// </summary>
        private static void AddOtherChar(AuthInfo syllable,
            ref int count, int end, ushort[] chars, byte[] positions, byte firstPosition, byte secondPosition,
            ref int index,
            char c, TriggerEchoJob charClass)
        {
            //BEGIN Rules for Cambodian
            if ((charClass & TriggerEchoJob.CmApplySmashContext) != 0 && index + 1 < end)
            {
                // The pair gets firstPosition when the following character's class column is 3,
                // and secondPosition otherwise. Both characters share that code.
                byte position = (GetCharClass(syllable.JobsByKey[index + 1]) & (TriggerEchoJob)ushort.MaxValue) == (TriggerEchoJob)3 ? firstPosition : secondPosition;

                chars[count] = c;
                positions[count] = position;

                count++;

                // Consumes the character after c, so the caller's loop does not copy it a second
                // time.
                index++;

                chars[count] = syllable.JobsByKey[index];
                positions[count] = position;

                count++;
            }
            else if ((charClass & TriggerEchoJob.CmIsRegisterShifter) != 0 && index + 1 < end)
            {
                // A register shifter gets secondPosition when a diacritic, or the sequence 0x17B6
                // 0x17C6, follows it directly or starts two characters later. Otherwise it is
                // appended without a placement code. c is appended in every branch.
                if ((GetCharClass(syllable.JobsByKey[index + 1]) & TriggerEchoJob.CmIsDiacritic) != 0)
                {
                    chars[count] = c;
                    positions[count] = secondPosition;

                    count++;
                }
                else if (index + 2 < end && syllable.JobsByKey[index + 1] == 0x17B6 && syllable.JobsByKey[index + 2] == 0x17C6)
                {
                    chars[count] = c;
                    positions[count] = secondPosition;

                    count++;
                }
                else if (index + 3 < end && (GetCharClass(syllable.JobsByKey[index + 3]) & TriggerEchoJob.CmIsDiacritic) != 0)
                {
                    chars[count] = c;
                    positions[count] = secondPosition;

                    count++;
                }
                else if (index + 4 < end && syllable.JobsByKey[index + 3] == 0x17B6 && syllable.JobsByKey[index + 4] == 0x17C6)
                {
                    chars[count] = c;
                    positions[count] = secondPosition;

                    count++;
                }
                else
                {
                    // No position is written here, so this slot keeps whatever earlier code is
                    // already in positions.
                    chars[count] = c;
                    count++;
                }
            }
            else
            {
                chars[count] = c;
                count++;
            }
            //END Rules for Cambodian glyphs.
        }

		/// <summary>
		/// Splits the range DefaultRadius.Contacts to Contacts + HexChars into syllables and
		/// reorders each one. The syllable variable shares JobsByKey and DebuggerError with text,
		/// so all output goes into the same builder in syllable order.
		/// </summary>
		private static bool ReorderText(AuthInfo text)
		{
			AuthInfo syllable = text; //make a copy
			int start = text.DefaultRadius.Contacts;
            {
                int end = start + text.DefaultRadius.HexChars;

                int syllableEnd;
                bool firstCharFlag;
                // Each pass starts at the previous syllable's end. FindSyllable always returns a
                // value greater than start, so the loop ends.
                for (; start < end; start = syllableEnd)
                {
                    // The firstCharFlag result is not used by this loop.
                    syllableEnd = FindSyllable(text.JobsByKey, start, end, out firstCharFlag);

                    syllable.DefaultRadius.Contacts = start;
                    syllable.DefaultRadius.HexChars = syllableEnd - start;

                    if (!ReorderSyllable(ref syllable))
                        return false;
                }
            }

			return true;
		}

		/// <summary>
		/// Entry point for Khmer shaping. It returns the reordered string and fills the two feature
		/// lists. If reordering reports failure, it returns the input and both lists stay null.
		/// Because the builder is sized to the input length, the output can still grow if dotted
		/// circles or Coeng Ro characters are inserted.
		/// </summary>
		internal static string OnLoggedIn(string text, out ErrorDialog[] features, out ErrorDialog[] otherFeatures)
		{
			features = null;
			otherFeatures = null;
            
			AuthInfo textInfo = new AuthInfo();
			textInfo.JobsByKey = text;
			textInfo.DebuggerError = new StringBuilder(text.Length);
			textInfo.DefaultRadius.HexChars = text.Length;

			// The feature arrays are assigned only after reordering succeeds.
			if (!ReorderText(textInfo)) return text;

			otherFeatures = GetOtherFeatures();
			features = GetFeatures();

			return textInfo.DebuggerError.ToString();
		}

		private static ErrorDialog[] GetOtherFeatures()
		{
			return new ErrorDialog[]{ErrorDialog.StopOnEof, ErrorDialog.StringSize, ErrorDialog.IsWarnEnabled, ErrorDialog.ThreadKey, ErrorDialog.XMsVersion, ErrorDialog.LiteralContent, ErrorDialog.IDENTIFIER,
			ErrorDialog.PortCount, ErrorDialog.Scope, ErrorDialog.NamedArguments, ErrorDialog.IMUsed, ErrorDialog.Widening, ErrorDialog.NoInstruction, ErrorDialog.TextWrapping, ErrorDialog.InvalidAclType, ErrorDialog.SignedMessages};	
		}

		private static ErrorDialog[] GetFeatures()
		{
            return new ErrorDialog[]{ErrorDialog.StartNode, ErrorDialog.TreeView, ErrorDialog.Rsclean, ErrorDialog.ClusterDnsCmd, ErrorDialog.Gen1ItemsCount, ErrorDialog.Inherited, ErrorDialog.LoadStore};
		}

        /// <summary>
        /// Indicates if the character is between 0x1780 and 0x17DF
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static bool FromStrings(Char c)
        {
            if (c >= 0x1780 && c <= 0x17df)//Khmer
                return true;
            return false;
        }

        #endregion

      #region KhmerCheck

        /// <summary>
        /// Class for each code point 0x1780 to 0x17DF, 16 per row. The trailing comment on each row
        /// gives the row's first code point.
        /// </summary>
        private static readonly TriggerEchoJob[] CharClasses = new[] 
        { 
            TriggerEchoJob.Inaccessible, TriggerEchoJob.Inaccessible, TriggerEchoJob.Inaccessible, TriggerEchoJob.Delete1, TriggerEchoJob.Inaccessible, TriggerEchoJob.Inaccessible, TriggerEchoJob.Inaccessible, TriggerEchoJob.Inaccessible, TriggerEchoJob.Delete1, TriggerEchoJob.Inaccessible, TriggerEchoJob.Inaccessible, TriggerEchoJob.Inaccessible, TriggerEchoJob.Inaccessible, TriggerEchoJob.Delete1, TriggerEchoJob.Inaccessible, TriggerEchoJob.Inaccessible,//1780
            TriggerEchoJob.Inaccessible, TriggerEchoJob.Inaccessible, TriggerEchoJob.Inaccessible, TriggerEchoJob.Inaccessible, TriggerEchoJob.Delete1, TriggerEchoJob.Inaccessible, TriggerEchoJob.Inaccessible, TriggerEchoJob.Inaccessible, TriggerEchoJob.Inaccessible, TriggerEchoJob.Delete1, TriggerEchoJob.QueueStats, TriggerEchoJob.Inaccessible, TriggerEchoJob.Inaccessible, TriggerEchoJob.Inaccessible, TriggerEchoJob.Delete1, TriggerEchoJob.Delete1,//1790
            TriggerEchoJob.Inaccessible, TriggerEchoJob.Delete1, TriggerEchoJob.Inaccessible, TriggerEchoJob.Inaccessible, TriggerEchoJob.Inaccessible, TriggerEchoJob.Inaccessible, TriggerEchoJob.Inaccessible, TriggerEchoJob.Inaccessible, TriggerEchoJob.Inaccessible, TriggerEchoJob.Inaccessible, TriggerEchoJob.Inaccessible, TriggerEchoJob.Inaccessible, TriggerEchoJob.Inaccessible, TriggerEchoJob.Inaccessible, TriggerEchoJob.Inaccessible, TriggerEchoJob.Inaccessible,//17A0
            TriggerEchoJob.Inaccessible, TriggerEchoJob.Inaccessible, TriggerEchoJob.Inaccessible, TriggerEchoJob.Inaccessible, TriggerEchoJob.FnMode, TriggerEchoJob.FnMode, TriggerEchoJob.FnMode, TriggerEchoJob.ToDate, TriggerEchoJob.ToDate, TriggerEchoJob.ToDate, TriggerEchoJob.ToDate, TriggerEchoJob.ObjectDef, TriggerEchoJob.ObjectDef, TriggerEchoJob.ObjectDef, TriggerEchoJob.HttpErrorMask, TriggerEchoJob.Hseparator4,//17B0
            TriggerEchoJob.Hseparator4, TriggerEchoJob.InternalStore, TriggerEchoJob.InternalStore, TriggerEchoJob.InternalStore, TriggerEchoJob.Hseparator4, TriggerEchoJob.Hseparator4, TriggerEchoJob.FamANDAssem, TriggerEchoJob.Oldest, TriggerEchoJob.Oldest, TriggerEchoJob.FinallySym, TriggerEchoJob.FinallySym, TriggerEchoJob.FamANDAssem, TriggerEchoJob.DebitedAmount, TriggerEchoJob.FamANDAssem, TriggerEchoJob.FamANDAssem, TriggerEchoJob.FamANDAssem,//17C0
            TriggerEchoJob.FamANDAssem, TriggerEchoJob.FamANDAssem, TriggerEchoJob.WwwForm, TriggerEchoJob.FamANDAssem, TriggerEchoJob.NewThreadState, TriggerEchoJob.NewThreadState, TriggerEchoJob.NewThreadState, TriggerEchoJob.NewThreadState, TriggerEchoJob.NewThreadState, TriggerEchoJob.NewThreadState, TriggerEchoJob.NewThreadState, TriggerEchoJob.NewThreadState, TriggerEchoJob.NewThreadState, TriggerEchoJob.FamANDAssem, TriggerEchoJob.NewThreadState, TriggerEchoJob.NewThreadState//17D0
        };

        /// <summary>
        /// Syllable state machine with 21 states and 12 columns. Rows are states and columns are
        /// the low 16 bits of a character class. A negative entry ends the current syllable before
        /// that character. Every entry in state 1 is negative, so state 1 always closes the
        /// syllable at its next character.
        /// </summary>
        private static readonly sbyte[][] StateTable = new[] 
        { 
            new[]{(sbyte)1, (sbyte)2, (sbyte)2, (sbyte)2, (sbyte)1, (sbyte)1, (sbyte)1, (sbyte)6, (sbyte)1, (sbyte)1, (sbyte)1, (sbyte)2},
            new[] {(sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1}, 
            new[]{(sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)3, (sbyte)4, (sbyte)5, (sbyte)6, (sbyte)16, (sbyte)17, (sbyte)1, (sbyte)-1}, 
            new[]{(sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)4, (sbyte)-1, (sbyte)-1, (sbyte)16, (sbyte)-1, (sbyte)-1, (sbyte)-1}, 
            new[]{(sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)15, (sbyte)-1, (sbyte)-1, (sbyte)6, (sbyte)16, (sbyte)17, (sbyte)1, (sbyte)14}, 
            new[]{(sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)20, (sbyte)-1, (sbyte)1, (sbyte)-1}, 
            new[]{(sbyte)-1, (sbyte)7, (sbyte)8, (sbyte)9, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1}, 
            new[]{(sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)12, (sbyte)13, (sbyte)-1, (sbyte)10, (sbyte)16, (sbyte)17, (sbyte)1, (sbyte)14	},
            new[]{(sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)12, (sbyte)13, (sbyte)-1, (sbyte)10, (sbyte)16, (sbyte)17, (sbyte)1, (sbyte)14}, 
            new[]{(sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)12, (sbyte)13, (sbyte)-1, (sbyte)10, (sbyte)16, (sbyte)17, (sbyte)1, (sbyte)14}, 
            new[]{(sbyte)-1, (sbyte)11, (sbyte)11, (sbyte)11, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1	},
            new[]{(sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)15, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)16, (sbyte)17, (sbyte)1, (sbyte)14}, 
            new[]{(sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)13, (sbyte)-1, (sbyte)-1, (sbyte)16, (sbyte)-1, (sbyte)-1, (sbyte)-1	},
            new[]{(sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)15, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)16, (sbyte)17, (sbyte)1, (sbyte)14}, 
            new[]{(sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)16, (sbyte)-1, (sbyte)-1, (sbyte)-1	},
            new[]{(sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)16, (sbyte)-1, (sbyte)-1, (sbyte)-1	},
            new[]{(sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)17, (sbyte)1, (sbyte)18	},
            new[]{(sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)1, (sbyte)18	},
            new[]{(sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)19, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1	},
            new[]{(sbyte)-1, (sbyte)1, (sbyte)-1, (sbyte)1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1	},
            new[]{(sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)-1, (sbyte)1, (sbyte)-1	}		
        };

      #endregion

    }



	/// <summary>
	/// THIS IS AN INTERNAL CLASS
	/// </summary>
	internal class Kernel : OpenType
	{
        #region FIELD_DECLARATIONS
        /// <summary>
        /// The link URL as a PDF literal string: byte-escaped, then wrapped in the open and close
        /// string tokens.
        /// </summary>
        string quotedUrl;
        string url;
        /// <summary>
        /// Object number reserved for the link's action object. It stays 0 until MaximiseClick
        /// runs.
        /// </summary>
        int objectId = 0;
        #endregion

        #region CONSTRUCTORS
        /// <summary>
        /// The URL is converted to bytes with the TriggerKey encoding, escaped, and decoded back
        /// with the same encoding, so quotedUrl can be written straight into LinkData. The raw URL
        /// is kept for the Contents entry.
        /// </summary>
        internal Kernel(double x1, double y1, double x2, double y2, string linkUrl) :
            base(x1, y1, x2, y2)
         
		{
			byte[] escapedUrl = Endpoint.GetSizes(FlexCel.Core.PixelOp.TriggerKey.GetBytes(linkUrl));
            quotedUrl = ThingService.ScrollToLine(TPdfToken.OpenString) + FlexCel.Core.PixelOp.TriggerKey.GetString(escapedUrl, 0, escapedUrl.Length) + ThingService.ScrollToLine(TPdfToken.CloseString);
			url = linkUrl;
		}
        #endregion

        #region METHODS
        internal override int MaximiseClick(LineCurveTool xref)
		{
			base.MaximiseClick(xref); 
            // The action's object number must be reserved here, before ChangeFile, because
            // ChangeFile writes it both in the A entry and as the object WriteLink emits.
            objectId = xref.ReleaseAll();

			return CaseSym;
		}

        /// <summary>
        /// Writes the annotation entries (Subtype Link, A referencing objectId, Contents with the
        /// raw URL) and then emits the separate action object holding quotedUrl.
        /// </summary>
        internal override void ChangeFile(SimpleSource stream, LineCurveTool xref, ContainerDto state) 
		{
            GetAliasOrName(stream, xref);
			RecordedEvent.BindProperties(stream, TPdfToken.SubtypeName, TPdfToken.LinkName);
            RecordedEvent.TestSetup(stream, TPdfToken.AName, SnToolTask.ChangeLinePart(objectId));
            RecordedEvent.AssertUnmap(stream, TPdfToken.ContentsName, url);
            HidePreview(stream, xref);
            WriteLink(stream, xref);
        }

        
		/// <summary>
		/// Starts object objectId, formats the LinkData token template with quotedUrl using the
		/// invariant culture, and closes the object.
		/// </summary>
		private void WriteLink(SimpleSource stream, LineCurveTool xref)
		{
			SnToolTask.Distinct(xref, stream, objectId);
			RecordedEvent.ReadInt64(stream);
			ProfileFields.CacheLongTime(stream, string.Format(CultureInfo.InvariantCulture, ThingService.ScrollToLine(TPdfToken.LinkData), quotedUrl));
			RecordedEvent.AddWorkspace(stream);
			SnToolTask.GetImageBytes(stream);
        }

        #endregion
    }

	/// <summary>
	/// THIS IS AN INTERNAL CLASS
	/// </summary>
	internal class Something : OpenType
	{
        #region FIELD_DECLARATIONS
        /// <summary>
        /// Comment body, written unchanged as the Contents entry.
        /// </summary>
        string text;
        TPdfCommentProperties properties;
        #endregion

        #region CONSTRUCTORS
        /// <summary>
        /// Stores the rectangle through the base class and keeps the text and display properties
        /// for ChangeFile.
        /// </summary>
        internal Something(double x1, double y1, double x2, double y2, string commentText, TPdfCommentProperties commentProperties):
			base(x1, y1, x2, y2)
        {
            text = commentText;
            properties = commentProperties;
        }
        #endregion

        #region METHODS
        /// <summary>
        /// Unlike the link annotation, no extra object is reserved.
        /// </summary>
        internal override int MaximiseClick(LineCurveTool xref)
        {
            base.MaximiseClick(xref);
            return CaseSym;
        }
        internal override void ChangeFile(SimpleSource stream, LineCurveTool xref, ContainerDto state)
        {
            GetAliasOrName(stream, xref);
			// Subtype and Name are written as PDF names built from the enum member names, prefixed
			// with a slash.
			RecordedEvent.TestSetup(stream, TPdfToken.SubtypeName, "/" + FlexCel.Core.SimpleObject.ZipItem1(typeof(TPdfCommentType), properties.CommentType));
			RecordedEvent.AssertUnmap(stream, TPdfToken.ContentsName, text);
			RecordedEvent.TestSetup(stream, TPdfToken.NameName, "/" + FlexCel.Core.SimpleObject.ZipItem1(typeof(TPdfCommentIcon), properties.Icon));

			// The CA opacity entry is only written when stream.BehaviorTypes is true. Otherwise
			// the entry is left out.
			if (stream.BehaviorTypes)
			{
                RecordedEvent.TestSetup(stream, TPdfToken.CAName, LoggedEndpoint.ActivateItem(properties.Opacity));
			}

            HidePreview(stream, xref);
        }
        #endregion
    }

#region Attachments




	/// <summary>
	/// Immutable description of one attachment: display name (Scanner), description, date, kind and
	/// the delegate that supplies its data.
	/// </summary>
	internal struct AtomicBoolean
	{
		public readonly TPdfAttachmentDataProviderDelegate InnerFactory;
		public readonly string Scanner;
		public readonly DateTime LogicalMask;
		public readonly string XmlnsNamespace;
		public readonly TPdfAttachmentKind Invoke;
		public AtomicBoolean(string name, string description, DateTime date, TPdfAttachmentKind kind, TPdfAttachmentDataProviderDelegate dataProvider)
		{
			InnerFactory = dataProvider;

			Scanner = name;

			XmlnsNamespace = description;

			LogicalMask = date;

			Invoke = kind;
		}
	}

	/// <summary>
	/// Registry of attachments keyed by file name. FillDictionary produces the sorted list used
	/// when the attachments are written.
	/// </summary>
	internal class MouseLLHook
	{
		/// <summary>
		/// Builds one TCoverageContextRule per entry and returns them sorted by ProfileLevel, which
		/// gives an order independent of dictionary enumeration. Each key is stored both as its
		/// string and as its encoded bytes. An empty registry yields an empty array.
		/// </summary>
		internal TCoverageContextRule[] FillDictionary()
		{
			TCoverageContextRule[] list = new TCoverageContextRule[CanThrow];
			int index = 0;
			foreach (string key in entries.Keys)
			{
				// Prefixing U+FEFF and encoding as big-endian UTF-16 gives bytes that begin with
				// FE FF, the byte-order mark PDF uses for Unicode text strings.
				list[index] = new TCoverageContextRule(Encoding.BigEndianUnicode.GetBytes("\uFEFF" + key), key);
				++index;
			}

			Array.Sort(list, new ProfileLevel());

			return list;
		}

		public int CanThrow
		{
			get
			{
				return entries.Count;
			}
		}

		/// <summary>
		/// Like any Dictionary lookup, this throws KeyNotFoundException for an unregistered file
		/// name.
		/// </summary>
		public AtomicBoolean this[string key]
		{
			get
			{
				return entries[key];
			}
		}

		internal void VerifyArgument(string fileName, string name, string description, DateTime date, TPdfAttachmentKind kind, TPdfAttachmentDataProviderDelegate dataProvider)
		{
            // The key drops any directory part. Registering two paths that share a file name keeps
            // only the later entry.
            entries[Path.GetFileName(fileName)] = new AtomicBoolean(name, description, date, kind, dataProvider);
		}

		internal void OnClose()
		{
			entries.Clear();
		}

		Dictionary<string, AtomicBoolean> entries = new Dictionary<string, AtomicBoolean>();
	}

#endregion

#region Fonts

	/// <summary>
	/// Says what to do with a font whose license forbids embedding (ExecuteSubject) and which font
	/// name to use when replacing it (MemberContext).
	/// </summary>
	internal struct OpenIdElement
	{
		public TUnlicensedFontAction ExecuteSubject;
		public string MemberContext;

		/// <summary>
		/// Falls back to "Arial" when no replacement name is set or it is empty.
		/// </summary>
		internal string ToBufferPool()
		{
			if (!string.IsNullOrEmpty(MemberContext)) return MemberContext;

			return "Arial";
		}

		/// <summary>
		/// Settings passed on the recursive call after a replacement. Because the action is Error,
		/// an unlicensed replacement font throws instead of being replaced again, so recursion is
		/// at most one level deep.
		/// </summary>
		internal static OpenIdElement GetTop()
		{
			OpenIdElement result = new OpenIdElement();
			result.ExecuteSubject = TUnlicensedFontAction.Error;
			result.MemberContext = null;
			
			return result;
		}
	}

	/// <summary>
	/// Base for PDF font objects. It holds the font's name, style, resource id and kerning flag, a
	/// shared font cache (XriScheme) and a lazily reserved object number (Obsolete).
	/// </summary>
	internal abstract class OpType
	{
        #region FIELD_DECLARATIONS
        protected int VimImpl;
        protected string CreationDate;
        protected FlexCel.Core.TUIFontStyle STXBUFFER;
        protected bool UserInitiated;
        protected int Obsolete;
        protected TPdfType HasConstant;
        /// <summary>
        /// Subset-0 font, fetched from the cache on first demand by AfterMap and then reused.
        /// </summary>
        [FlexCel.Core.ResourceTypeIs]
        protected OpType MetricsName;
        protected FloatAuto XriScheme;
        /// <summary>
        /// Set to true by ToName once the font has been selected in a content stream. The
        /// constructor sets it to false.
        /// </summary>
        internal bool Deflate;
        #endregion

        #region ABSTRACT
        internal abstract JsonSerializer BlogCodeSample(ShapeTool tool, int first, int second, bool option);
        public abstract OpType Diagnostics(int first, int second);
        public abstract double GetStatusAfter(ShapeTool tool, bool option, int first, int second);
        public abstract double TestExists();
        public abstract double Test1Chunk();
        public abstract double StepRange();
        public abstract double TestOneNull();
        public abstract double GetEnumNameMap();
        public abstract double SetCreator();
        public abstract double ElementMatch();
        public abstract void Process32First(SimpleSource stream, LineCurveTool xref);
        #endregion

        #region PROPERTIES
		public string IsEmptyTag
		{
			get{return CreationDate;}
		}
        #endregion
        #region METHODS
        /// <summary>
        /// Strips spaces before a case-insensitive comparison against eight standard family tokens,
        /// so "Times New Roman" is compared as "TimesNewRoman".
        /// </summary>
        private static bool IsStandardFont(string Input)
		{
			Input = Input.Replace(" ", string.Empty);

			return string.Equals(Input, ThingService.ScrollToLine(TPdfToken.StHelvetica), StringComparison.CurrentCultureIgnoreCase) ||
				string.Equals(Input, ThingService.ScrollToLine(TPdfToken.StTimes), StringComparison.CurrentCultureIgnoreCase) ||
				string.Equals(Input, ThingService.ScrollToLine(TPdfToken.StArial), StringComparison.CurrentCultureIgnoreCase) ||
				string.Equals(Input, ThingService.ScrollToLine(TPdfToken.StCourier), StringComparison.CurrentCultureIgnoreCase) ||
				string.Equals(Input, ThingService.ScrollToLine(TPdfToken.StCourierNew), StringComparison.CurrentCultureIgnoreCase) ||
				string.Equals(Input, ThingService.ScrollToLine(TPdfToken.StMicrosoftSansSerif), StringComparison.CurrentCultureIgnoreCase) ||
				string.Equals(Input, ThingService.ScrollToLine(TPdfToken.StMicrosoftSerif), StringComparison.CurrentCultureIgnoreCase) ||
				string.Equals(Input, ThingService.ScrollToLine(TPdfToken.StTimesNewRoman), StringComparison.CurrentCultureIgnoreCase);
		}

        /// <summary>
        /// </summary>
        /// <param name="subset"></param>
        /// <returns>Returns the Custom font for subset or subset 0 if subset is 0 or negative.</returns>
        protected OpType AfterMap(int subset)
        {
            // A positive subset is fetched from the cache on every call and not stored. Only
            // subset 0 or below uses the MetricsName field.
            if (subset > 0) return XriScheme.CanConvertFrom(subset, STXBUFFER, UserInitiated);
            // Subsets 0 and below share MetricsName. It is fetched once, and the cache's
            // GetLinuxPath is then called with it on every call.
            if (MetricsName == null) MetricsName = XriScheme.CanConvertFrom(subset, STXBUFFER, UserInitiated);

            if (XriScheme != null && MetricsName != null)
                XriScheme.GetLinuxPath(MetricsName);

            return MetricsName;
        }

        /// <summary>
        /// Maps style flags to a name used in the faux-style warning. Bold together with Italic
        /// gives "BoldItalic", and a style with neither gives "Regular".
        /// </summary>
        private static string GetStyleName(FlexCel.Core.TUIFontStyle style)
		{
			if ((style & FlexCel.Core.TUIFontStyle.Bold) != 0) 
				if ((style & FlexCel.Core.TUIFontStyle.Italic) != 0) return "BoldItalic";
				else return "Bold";
			else if ((style & FlexCel.Core.TUIFontStyle.Italic) != 0) return "Italic";

			return "Regular";
		}
        #region CreateFont
        /// <summary>
        /// Factory that picks the font implementation. A plain PDF that is not forced custom gets a
        /// built-in FindAllCommand when all fonts are replaced or the name is a standard family.
        /// Otherwise the font factory loads the font data. Fonts forced or flagged as custom by
        /// ReadBString become LazyBsonArray. The rest become MyControl, embedded or not. A license
        /// refusal with the Replace action restarts the whole decision with the replacement font,
        /// keeping size and style.
        /// </summary>
        internal static OpType DeleteNode(TFontMapping fontMapping, FlexCel.Core.TUIFont font, bool forceCustom, int fontId, TFontEmbed fontEmbed, TFontSubset fontSubset, bool flagA, bool flagB, TPdfType pdfType, Reporting events, ASomethingDoer fontFactory, FloatAuto fontCache, OpenIdElement replacement)
		{

			// Only applies when pdfType is 0. With any other pdfType the font data is always
			// loaded.
			if (pdfType == 0 && !forceCustom) 
				if (fontMapping == TFontMapping.ReplaceAllFonts || (fontMapping == TFontMapping.Default && IsStandardFont(font.Name)))
					return new FindAllCommand(font, fontId, flagB, fontCache); //built-in font or font that will be replaced.

			FlexCel.Core.TUIFontStyle fakeStyle;
			// fakeStyle receives the style bits the loaded font lacks and that must be simulated.
			CompareFiles fontData = fontFactory.WriteUserEvent(font, events, fontSubset == TFontSubset.Subset, pdfType, out fakeStyle);

			// A missing bold or italic face is only reported through the trace when tracing is
			// enabled. Creation continues either way.
			if (fakeStyle != 0 && FlexCel.Core.FlexCelTrace.OtherIds)
				FlexCel.Core.FlexCelTrace.TransStart(new FlexCel.Core.TPdfFauxBoldOrItalicsError(FlexCel.Core.FlxMessages.GetString(FlexCel.Core.FlxErr.ErrFauxBoldOrItalic, font.Name, GetStyleName(fakeStyle)), font.Name, fakeStyle));

			// On this branch the license check passes pdfType itself. The embedded branch below
			// passes fontData.TabFocus.
			if (forceCustom || fontData.Direction.ReadBString())
			{
				bool replace;
				CheckLicense(fontData.Direction, pdfType, font.Name, replacement.ExecuteSubject, out replace);//if we are going to replace this font with another one, just use it directly

				if (replace) 
					return DeleteNode(fontMapping, FlexCel.Core.TUIFont.Create(replacement.ToBufferPool(), font.SizeInPoints, font.Style), forceCustom, fontId, fontEmbed, fontSubset, flagA, flagB, pdfType, events, fontFactory, fontCache, OpenIdElement.GetTop());

				return new LazyBsonArray(font, fontId, fontSubset, flagA, flagB, fontData, fakeStyle, fontCache);
			}
			
			// Embedding is on when the option is Embed, or when the font data decides so for the
			// given TFontEmbed value.
			bool embed = fontEmbed == TFontEmbed.Embed || fontData.Direction.WrapException(fontEmbed);
            bool replaceEmbedded = false;
			// A subscribed event may override the embed decision before the pdfType rule is
			// applied.
			if (events.TestMapUInt32())
			{
				FontEmbedEventArgs embedArgs = new FontEmbedEventArgs(font, embed);
				events.ParseUndefined(embedArgs);
                embed = embedArgs.Embed;
			}

			// Any pdfType other than 0 forces embedding, even when the event turned it off.
			if (pdfType != 0)
                embed = true;

			// The license is only checked when the font will actually be embedded.
			if (embed)
				CheckLicense(fontData.Direction, fontData.TabFocus, font.Name, replacement.ExecuteSubject, out replaceEmbedded);

			if (replaceEmbedded)
				return DeleteNode(fontMapping, FlexCel.Core.TUIFont.Create(replacement.ToBufferPool(), font.SizeInPoints, font.Style), forceCustom, fontId, fontEmbed, fontSubset, flagA, flagB, pdfType, events, fontFactory, fontCache, OpenIdElement.GetTop());

			return new MyControl(font, fontId, embed, fontSubset, flagA, flagB, fontData, fakeStyle, fontCache);
		}

		/// <summary>
		/// Sets replace to true only for the Replace action on a font flagged by ColorOutHigh.
		/// Fonts without that flag return at once with replace false. Ignore lets the font through
		/// with a trace entry when pdfType is 0, and throws otherwise. Error, or any other action,
		/// throws.
		/// </summary>
		private static void CheckLicense(Filenative fontInfo, TPdfType pdfType, string fontName, TUnlicensedFontAction action, out bool replace)
		{
            replace = false;
			if (!fontInfo.ColorOutHigh) return;

			switch (action)
			{
				case TUnlicensedFontAction.Replace :
                    replace = true;
                    if (FlexCel.Core.FlexCelTrace.OtherIds) FlexCel.Core.FlexCelTrace.TransStart(new FlexCel.Core.TPdfFontLicenseDoesntAllowEmbeddingError(FlexCel.Core.FlxMessages.GetString(FlexCel.Core.FlxErr.ErrFontNotLicensed, fontName), fontName));
                    break;
                case TUnlicensedFontAction.Ignore:
                    if (pdfType != 0)
                    {
                        FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrFontNotLicensed, fontName);
                        return;
                    }
                    if (FlexCel.Core.FlexCelTrace.OtherIds) FlexCel.Core.FlexCelTrace.TransStart(new FlexCel.Core.TPdfFontLicenseDoesntAllowEmbeddingError(FlexCel.Core.FlxMessages.GetString(FlexCel.Core.FlxErr.ErrFontNotLicensed, fontName), fontName));
                    break;
				case TUnlicensedFontAction.Error:
				default:
                    FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrFontNotLicensed, fontName);
					return;
			}
		}

		#endregion
		/// <summary>
		/// The constructor only copies values. MetricsName and Obsolete stay unset until AfterMap
		/// and TestEnumValues fill them.
		/// </summary>
		protected OpType(FlexCel.Core.TUIFont font, int fontId, bool useKerning, FloatAuto fontCache) //note that handle is not saved on purpose to avoid unexpected behavior.
		{
            CreationDate = font.Name;
            UserInitiated = useKerning;
            STXBUFFER = font.Style;
            XriScheme = fontCache;
            VimImpl = fontId;
            Deflate = false;
		}

        /// <summary>
        /// Writes the font's resource name (prefix plus id) and then a reference to the font's
        /// object. The object number is reserved on the first call and reused on later calls.
        /// </summary>
        public virtual void TestEnumValues(SimpleSource stream, LineCurveTool xref)
		{
            ProfileFields.CacheLongTime(stream, ThingService.ScrollToLine(TPdfToken.FontPrefix) + VimImpl.ToString(CultureInfo.InvariantCulture) + " ");

            // Obsolete is 0 until the first call, so the number is reserved once per font
            // instance.
            if (Obsolete <= 0)
				Obsolete = xref.ReleaseAll();

            SnToolTask.BaseTestMethod(stream, Obsolete);
		}

		/// <summary>
		/// Selects the font with the given size in the stream, unless it is already selected.
		/// </summary>
		public void ToName(SimpleSource stream, double size, ref string lastFont)
		{
            // Marks the font as used even when the command is skipped below.
            Deflate = true;
			string fontCommand = ThingService.ScrollToLine(TPdfToken.FontPrefix) + VimImpl.ToString(CultureInfo.InvariantCulture) + " " + LoggedEndpoint.DoBigTest(size) + " " + ThingService.ScrollToLine(TPdfToken.CommandFont);
			// lastFont is shared by the caller across fonts, so a repeated select with the same
			// font id and size writes nothing. A change in either rebuilds a different command,
			// which is then written.
			if (lastFont == fontCommand) return;

			lastFont = fontCommand;
            ProfileFields.GetLogoutUrl(stream, fontCommand);
		}

        /// <summary>
        /// True when the font's style has the Italic flag.
        /// </summary>
        public bool ArrayLength
		{
			get{return (STXBUFFER & FlexCel.Core.TUIFontStyle.Italic) != 0;}
		}

        /// <summary>
        /// True when the font's style has the Bold flag.
        /// </summary>
        public bool Deletions
		{
			get{return (STXBUFFER & FlexCel.Core.TUIFontStyle.Bold) != 0;}
		}
        #endregion

#endregion

	}
}
