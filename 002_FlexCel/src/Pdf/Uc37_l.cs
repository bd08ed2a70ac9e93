/*
 * Reorders Khmer text into the order a shaper needs before glyph lookup. TestUtc wraps the input
 * in a SourceFoo, and ReorderText cuts it into syllables with the FindSyllableEnd state machine,
 * which is driven by GetCharClass. ReorderSyllable rebuilds each syllable into the shared
 * StringBuilder: it moves a pre-base or split vowel and any coeng plus U+179A pair to the front,
 * and adds U+25CC when the first character's class asks for it. AppendMark handles coeng clusters
 * and shifters. The caller gets the reordered string with two fixed feature lists, or the input
 * unchanged with null lists if reordering reports failure.
 */
using System;
using System.Text;

#pragma warning disable 1591

namespace FlexCel.Pdf
{
    internal class ResultValue
    {
        /// <summary>
        /// One entry for each code point from U+1780 to U+17DF (96 in all), indexed by ch minus
        /// 0x1780; each value mixes a class number, read through ClassMask, with flag bits tested
        /// elsewhere.
        /// </summary>
        private static readonly TreeNode[] CharClasses = new TreeNode[]
        {
            TreeNode.HttpClient, TreeNode.HttpClient, TreeNode.HttpClient, TreeNode.Modulus, TreeNode.HttpClient, TreeNode.HttpClient, TreeNode.HttpClient, TreeNode.HttpClient,
            TreeNode.Modulus, TreeNode.HttpClient, TreeNode.HttpClient, TreeNode.HttpClient, TreeNode.HttpClient, TreeNode.Modulus, TreeNode.HttpClient, TreeNode.HttpClient,
            TreeNode.HttpClient, TreeNode.HttpClient, TreeNode.HttpClient, TreeNode.HttpClient, TreeNode.Modulus, TreeNode.HttpClient, TreeNode.HttpClient, TreeNode.HttpClient,
            TreeNode.HttpClient, TreeNode.Modulus, TreeNode.TrackingSpan, TreeNode.HttpClient, TreeNode.HttpClient, TreeNode.HttpClient, TreeNode.Modulus, TreeNode.Modulus,
            TreeNode.HttpClient, TreeNode.Modulus, TreeNode.HttpClient, TreeNode.HttpClient, TreeNode.HttpClient, TreeNode.HttpClient, TreeNode.HttpClient, TreeNode.HttpClient,
            TreeNode.HttpClient, TreeNode.HttpClient, TreeNode.HttpClient, TreeNode.HttpClient, TreeNode.HttpClient, TreeNode.HttpClient, TreeNode.HttpClient, TreeNode.HttpClient,
            TreeNode.HttpClient, TreeNode.HttpClient, TreeNode.HttpClient, TreeNode.HttpClient, TreeNode.CachedReads, TreeNode.CachedReads, TreeNode.CachedReads, TreeNode.AllCommands,
            TreeNode.AllCommands, TreeNode.AllCommands, TreeNode.AllCommands, TreeNode.SCHEME, TreeNode.SCHEME, TreeNode.SCHEME, TreeNode.LoopUntil, TreeNode.AllUpper,
            TreeNode.AllUpper, TreeNode.Partials, TreeNode.Partials, TreeNode.Partials, TreeNode.AllUpper, TreeNode.AllUpper, TreeNode.TheTarget, TreeNode.DefaultDebug,
            TreeNode.DefaultDebug, TreeNode.Ambiguous, TreeNode.Ambiguous, TreeNode.TheTarget, TreeNode.RequestStream, TreeNode.TheTarget, TreeNode.TheTarget, TreeNode.TheTarget,
            TreeNode.TheTarget, TreeNode.TheTarget, TreeNode.SemErr, TreeNode.TheTarget, TreeNode.AbnormalExit, TreeNode.AbnormalExit, TreeNode.AbnormalExit, TreeNode.AbnormalExit,
            TreeNode.AbnormalExit, TreeNode.AbnormalExit, TreeNode.AbnormalExit, TreeNode.AbnormalExit, TreeNode.AbnormalExit, TreeNode.TheTarget, TreeNode.AbnormalExit, TreeNode.AbnormalExit
        };

        /// <summary>
        /// Rows are states and columns are the masked character class; -1 ends the syllable. Row 0
        /// has no -1, so a syllable's first character is always accepted, and row 1 is all -1, so
        /// reaching state 1 ends the syllable after that character.
        /// </summary>
        private static readonly sbyte[][] StateTable = new sbyte[][]
        {
            new sbyte[] { 1, 2, 2, 2, 1, 1, 1, 6, 1, 1, 1, 2 },
            new sbyte[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
            new sbyte[] { -1, -1, -1, -1, 3, 4, 5, 6, 16, 17, 1, -1 },
            new sbyte[] { -1, -1, -1, -1, -1, 4, -1, -1, 16, -1, -1, -1 },
            new sbyte[] { -1, -1, -1, -1, 15, -1, -1, 6, 16, 17, 1, 14 },
            new sbyte[] { -1, -1, -1, -1, -1, -1, -1, -1, 20, -1, 1, -1 },
            new sbyte[] { -1, 7, 8, 9, -1, -1, -1, -1, -1, -1, -1, -1 },
            new sbyte[] { -1, -1, -1, -1, 12, 13, -1, 10, 16, 17, 1, 14 },
            new sbyte[] { -1, -1, -1, -1, 12, 13, -1, 10, 16, 17, 1, 14 },
            new sbyte[] { -1, -1, -1, -1, 12, 13, -1, 10, 16, 17, 1, 14 },
            new sbyte[] { -1, 11, 11, 11, -1, -1, -1, -1, -1, -1, -1, -1 },
            new sbyte[] { -1, -1, -1, -1, 15, -1, -1, -1, 16, 17, 1, 14 },
            new sbyte[] { -1, -1, -1, -1, -1, 13, -1, -1, 16, -1, -1, -1 },
            new sbyte[] { -1, -1, -1, -1, 15, -1, -1, -1, 16, 17, 1, 14 },
            new sbyte[] { -1, -1, -1, -1, -1, -1, -1, -1, 16, -1, -1, -1 },
            new sbyte[] { -1, -1, -1, -1, -1, -1, -1, -1, 16, -1, -1, -1 },
            new sbyte[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, 17, 1, 18 },
            new sbyte[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, 1, 18 },
            new sbyte[] { -1, -1, -1, -1, -1, -1, -1, 19, -1, -1, -1, -1 },
            new sbyte[] { -1, 1, -1, 1, -1, -1, -1, -1, -1, -1, -1, -1 },
            new sbyte[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, 1, -1 }
        };

        private static TreeNode GetCharClass(char ch)
        {
            // Joiners get their own classes, and any other character outside the Khmer block falls
            // into AbnormalExit.
            if (ch == '\u200D') return TreeNode.ZeroWidthJoiner;
            if (ch == '\u200C') return TreeNode.ZeroWidthNonJoiner;
            if (ch < '\u1780' || ch > '\u17DF') return TreeNode.AbnormalExit;
            return CharClasses[ch - '\u1780'];
        }

        /// <summary>
        /// Returns the index just past the syllable that starts at start, or end if the machine
        /// never rejects a character; invalid reflects only the first character.
        /// </summary>
        private static int FindSyllableEnd(string text, int start, int end, out bool invalid)
        {
            int state = 0;
            int pos = start;
            invalid = false;
            for (; pos < end; pos++)
            {
                TreeNode charClass = GetCharClass(text[pos]);
                if (pos == start)
                {
                    invalid = charClass != 0 && (charClass & TreeNode.ConsonantFlag) == 0;
                }

                // Starting in state 0, a character whose column is 0 moves to state 1, and since
                // row 1 is all -1 the next character breaks the loop, giving a one-character
                // syllable.
                state = StateTable[state][(int)(charClass & TreeNode.ClassMask)];
                if (state < 0) break;
            }

            return pos;
        }

        private static bool ReorderSyllable(ref SourceFoo syllable)
        {
            int count = 0;
            int start = syllable.ClrEvent.FolderClosed;
            int end = start + syllable.ClrEvent.CommentName;
            ushort[] chars = new ushort[16];
            byte[] features = new byte[16];
            // Syllables longer than 13 characters throw instead of being reordered.
            if (syllable.ClrEvent.CommentName > 13)
            {
                throw new Exception("Invalid length in Khmer text");
            }

            int coengRo = -1;
            // Stops at the first split or pre-base vowel and emits it in front with feature 2;
            // only a coeng seen before that point can be recorded as coengRo.
            for (int i = start; i < end; i++)
            {
                TreeNode charClass = GetCharClass(syllable.EmptyTypes[i]);
                if ((charClass & TreeNode.SplitVowel) != 0)
                {
                    // A split vowel contributes its pre-base part, U+17C1, at the front.
                    chars[count] = 0x17C1;
                    features[count] = 2;
                    count++;
                    break;
                }

                if ((charClass & TreeNode.PosBefore) != 0)
                {
                    chars[count] = syllable.EmptyTypes[i];
                    features[count] = 2;
                    count++;
                    break;
                }

                if ((charClass & TreeNode.Coeng) != 0 && i + 1 < end
                    && (GetCharClass(syllable.EmptyTypes[i + 1]) & TreeNode.ClassMask) == TreeNode.Consonant2)
                {
                    coengRo = i;
                }
            }

            if (coengRo > -1)
            {
                // The recorded coeng pair is emitted as U+17D2 U+179A ahead of the base, with
                // feature 2 on both.
                chars[count] = 0x17D2;
                features[count] = 2;
                count++;
                chars[count] = 0x179A;
                features[count] = 2;
                count++;
            }

            // The dotted circle gets no feature entry, so its feature stays 0.
            if ((GetCharClass(syllable.EmptyTypes[start]) & TreeNode.DottedCircle) != 0)
            {
                chars[count] = 0x25CC;
                count++;
            }

            for (int i = start; i < end; i++)
            {
                char ch = syllable.EmptyTypes[i];
                TreeNode charClass = GetCharClass(ch);
                // Pre-base characters were already emitted by the first loop.
                if ((charClass & TreeNode.PosBefore) != 0) continue;

                if (i == coengRo)
                {
                    // Increments i and continues, which skips both the coeng and the consonant
                    // that follows it, since they were moved to the front.
                    i++;
                    continue;
                }

                // Feature codes are bits: 1 above, 2 pre-base, 4 after, 8 below.
                switch (charClass & TreeNode.PosMask)
                {
                    case TreeNode.PosAfter:
                        chars[count] = ch;
                        features[count] = 4;
                        count++;
                        break;

                    case TreeNode.PosAbove:
                        chars[count] = ch;
                        features[count] = 1;
                        count++;
                        break;

                    case TreeNode.PosBelow:
                        chars[count] = ch;
                        features[count] = 8;
                        count++;
                        break;

                    default:
                        AppendMark(syllable, ref count, end, chars, features, 4, 8, ref i, ch, charClass);
                        break;
                }
            }

            // Appends the rebuilt syllable to the shared output, so the syllables come out in
            // input order.
            for (int i = 0; i < count; i++)
            {
                syllable.Fiber.Append((char)chars[i]);
            }

            return true;
        }

        /// <summary>
        /// Emits a character that has no fixed position; it can advance index so that the caller's
        /// loop skips a character already consumed here.
        /// </summary>
        private static void AppendMark(SourceFoo syllable, ref int count, int end, ushort[] chars, byte[] features,
            byte afterFeature, byte belowFeature, ref int index, char ch, TreeNode charClass)
        {
            if ((charClass & TreeNode.Coeng) != 0 && index + 1 < end)
            {
                // A coeng and its next character are emitted together, with afterFeature when that
                // character is Consonant3 and belowFeature otherwise.
                byte feature = (GetCharClass(syllable.EmptyTypes[index + 1]) & TreeNode.ClassMask) == TreeNode.Consonant3 ? afterFeature : belowFeature;
                chars[count] = ch;
                features[count] = feature;
                count++;
                index++;
                chars[count] = syllable.EmptyTypes[index];
                features[count] = feature;
                count++;
                return;
            }

            if ((charClass & TreeNode.Shifter) != 0 && index + 1 < end)
            {
                string text = syllable.EmptyTypes;
                // A shifter counts as below when an above vowel, or the U+17B6 U+17C6 pair,
                // follows it directly or starts two positions later.
                bool belowShifter =
                    (GetCharClass(text[index + 1]) & TreeNode.AboveVowel) != 0
                    || (index + 2 < end && text[index + 1] == '\u17B6' && text[index + 2] == '\u17C6')
                    || (index + 3 < end && (GetCharClass(text[index + 3]) & TreeNode.AboveVowel) != 0)
                    || (index + 4 < end && text[index + 3] == '\u17B6' && text[index + 4] == '\u17C6');

                if (belowShifter)
                {
                    chars[count] = ch;
                    features[count] = belowFeature;
                    count++;
                    return;
                }
            }

            // Anything else keeps its place with feature 0.
            chars[count] = ch;
            count++;
        }

        private static bool ReorderText(SourceFoo text)
        {
            // Same object as text, so each syllable's range is written into the shared instance,
            // and every syllable appends to the same Fiber.
            SourceFoo syllable = text;
            int start = text.ClrEvent.FolderClosed;
            int end = start + text.ClrEvent.CommentName;
            bool invalid;
            int next;
            // The loop always advances: state 0 never rejects, so next is greater than start
            // whenever start is less than end.
            for (; start < end; start = next)
            {
                next = FindSyllableEnd(text.EmptyTypes, start, end, out invalid);
                syllable.ClrEvent.FolderClosed = start;
                syllable.ClrEvent.CommentName = next - start;
                if (!ReorderSyllable(ref syllable)) return false;
            }

            return true;
        }

        /// <summary>
        /// Shapes the whole string; errors from over-long syllables propagate, and a false result
        /// returns the input with both feature arrays null.
        /// </summary>
        internal static string TestUtc(string text, out ParseException[] basicFeatures, out ParseException[] otherFeatures)
        {
            basicFeatures = null;
            otherFeatures = null;
            // The output builder gets the input length as its starting capacity, and the range
            // length is set to the full text.
            SourceFoo shaped = new SourceFoo(text, new StringBuilder(text.Length));
            shaped.ClrEvent.CommentName = text.Length;
            if (!ReorderText(shaped)) return text;

            otherFeatures = GetOtherFeatures();
            basicFeatures = GetBasicFeatures();
            return shaped.Fiber.ToString();
        }

        private static ParseException[] GetOtherFeatures()
        {
            return new ParseException[]
            {
                ParseException.WorkRead, ParseException.Overlay, ParseException.Lighten, ParseException.ConverterList,
                ParseException.ReadForStage, ParseException.LabelMap, ParseException.Linsiz, ParseException.DECIMAL,
                ParseException.GetSources, ParseException.Scheduled, ParseException.PwcsName, ParseException.Selecting,
                ParseException.NonVariant, ParseException.LineManager, ParseException.AddedReturns, ParseException.MessageText
            };
        }

        private static ParseException[] GetBasicFeatures()
        {
            return new ParseException[]
            {
                ParseException.AclWrite, ParseException.CmdLineList, ParseException.StandAloneSig, ParseException.Log4jDateBase,
                ParseException.Postion, ParseException.RaiseEvent, ParseException.ObjectStart
            };
        }

        /// <summary>
        /// True for any character in the Khmer block U+1780 to U+17DF; joiners are not included.
        /// </summary>
        public static bool SetFloatMode(char ch)
        {
            return ch >= '\u1780' && ch <= '\u17DF';
        }
    }

    /// <summary>
    /// EmptyTypes is the source text, ClrEvent holds the current range through FolderClosed and
    /// CommentName, and Fiber collects the reordered output.
    /// </summary>
    internal class SourceFoo
    {
        public string EmptyTypes;
        internal BsonReader ClrEvent;
        internal System.Text.StringBuilder Fiber;

        public SourceFoo(string text, System.Text.StringBuilder output)
        {
            EmptyTypes = text;
            Fiber = output;
        }
    }
}
