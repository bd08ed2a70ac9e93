/*
 * Keeps an editable sequence of ParseMode entries with a cursor (Position), so callers can read,
 * replace and merge entries at offsets relative to that cursor. Two optional parallel arrays
 * follow the same indices: YBegPath for MockDbFactory values and XBegPath for OperatorInfo
 * records. Callers reset with GetIndexOf and advance with GetOverlap, which jumps to MaxPosition;
 * TestFloor lets an edit push MaxPosition past entries it has just inserted. IndexOfAny splits one
 * entry into several, and FromInt64 merges a span into one entry, folding its command data through
 * Compress and keeping XBegPath aligned through UpdateStatus and AddToEnd. FromDocument and
 * ArrayIndex scan outward from the cursor for the nearest entry that an Int32Enum filter does not
 * match.
 */
using System;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Pdf
{
    internal class IconBarMargin
    {
        #region Variables

        /// <summary>
        /// Cursor index into LeftBearing. Every j-based accessor reads Position + j, so offsets are
        /// relative to the cursor and may be negative.
        /// </summary>
        private int Position;
        private ParseMode[] LeftBearing;
        private ErrorDialog[] stringItem;
        private ErrorDialog[] XEndPath;
        /// <summary>
        /// Holds one value per entry, indexed like LeftBearing. It stays null until CheckIsFaulted
        /// allocates it at the current entry count.
        /// </summary>
        private MockDbFactory[] YBegPath;
        /// <summary>
        /// Holds optional per-entry records. It stays null until AddToEnd first needs one, and it
        /// is resized along with LeftBearing when entries are split or merged.
        /// </summary>
        private OperatorInfo[] XBegPath;
        /// <summary>
        /// Where the next GetOverlap or ExecuteAsGet moves the cursor. Starting at 1 puts the
        /// cursor on entry 0 with its first step landing on entry 1.
        /// </summary>
        private int MaxPosition = 1;
        #endregion

        #region Constructors

        public IconBarMargin(ParseMode[] inlineKeyword, ErrorDialog[] stringContent, ErrorDialog[] lineComment)
        {
            LeftBearing = inlineKeyword;
            stringItem = stringContent;
            XEndPath = lineComment;
        }
        #endregion

        #region Methods

        /// <summary>
        /// True while the cursor is before the end of the entries. Together with InitProducers
        /// below, it bounds forward and backward walks.
        /// </summary>
        public bool ImportInt()
        {
            return Position < ExtraParam;
        }

        public bool	InitProducers()
        {
            return Position >= 0;
        }

        /// <summary>
        /// Steps forward by jumping to MaxPosition rather than to Position + 1, so entries skipped
        /// by TestFloor are passed over. For example, at Position 3, inserting 2 entries raises
        /// MaxPosition to 5, so the cursor moves to 5.
        /// </summary>
        internal void GetOverlap()
        {
            Position = MaxPosition;
            MaxPosition++;
        }
        /// <summary>
        /// Backward counterpart of GetOverlap. After EmitEquality the cursor walks last, last - 1,
        /// down to -1, where InitProducers turns false.
        /// </summary>
        internal void ExecuteAsGet()
        {
            Position = MaxPosition;
            MaxPosition--;
        }

        /// <summary>
        /// Puts the cursor on the first entry for a forward walk.
        /// </summary>
        internal void GetIndexOf()
        {
            Position = 0;
            MaxPosition = 1;
        }

        /// <summary>
        /// Puts the cursor on the last entry for a backward walk with ExecuteAsGet. On an empty
        /// array, Position becomes -1.
        /// </summary>
        internal void EmitEquality()
        {
            Position = LeftBearing.Length - 1;
            MaxPosition = Position - 1;
        }

        /// <summary>
        /// Moves the cursor one past the last entry, so ImportInt reports false.
        /// </summary>
        internal void TestLength1()
        {
            Position = LeftBearing.Length;
        }

        /// <summary>
        /// Ensures the next forward step lands at least K entries ahead of the cursor. It never
        /// lowers MaxPosition.
        /// </summary>
        internal void TestFloor(int K)
        {
            int LimitAt = Position + K;
            if (LimitAt > MaxPosition)
                MaxPosition = LimitAt;
        }

        public ErrorDialog[] ReqTimedOut {
            get {return stringItem;}
        }

        public ErrorDialog[] AddressExample
        {
            get { return XEndPath; }
        }

        /// <summary>
        /// The bounds check tests Position+j, the same index as the read.
        /// </summary>
        public OperatorInfo StreamCopyTo(int j)
        {
            // An offset outside the array, or a missing XBegPath, yields a default OperatorInfo
            // instead of throwing.
            if (XBegPath == null || j < 0 || Position + j >= XBegPath.Length)
                return new OperatorInfo();

            return XBegPath[Position + j];
        }

        public int ExtraParam
        {
            get { return LeftBearing.Length; }
        }
        /// <summary>
        /// True when offset Index from the cursor falls before entry 0 or at or after the end.
        /// FromDocument and ArrayIndex use it to stop their scans.
        /// </summary>
        internal bool Positive(int Index)
        {
            int i = Position + Index;
            return i < 0 || i >= ExtraParam;
        }

        /// <summary>
        /// Unlike StreamCopyTo, there is no range check here.
        /// </summary>
        internal ushort StaleQueries(int j)
        {
            return LeftBearing[Position + j].Expires;
        }
        internal ActionQueue TestArgb(int j)
        {
            return LeftBearing[Position + j].StatementRole;
        }
        internal void TryAppend(int j, ushort value)
        {
            LeftBearing[Position + j].Expires = value;
        }

        
        /// <summary>
        /// Replaces the entry at cursor offset j with one entry per value and shifts later entries,
        /// so an empty values array just removes that entry. If the old entry's
        /// StatementRole.FilterStart equals the number of values, new entry i gets DoReads(i) of
        /// that role; otherwise it gets a role of 0. Example: with 5 entries, Position 1, j 1 and 3
        /// values, the result has 7 entries: old 0-1 stay, the new ones fill 2-4, and old 3-4 move
        /// to 5-6.
        /// </summary>
        internal void IndexOfAny(int j, ushort[] values)
        {
            // Makes the next GetOverlap move at least values.Length entries ahead of the cursor.
            TestFloor(values.Length);

            ParseMode[] newGlyphMode = new ParseMode[LeftBearing.Length + values.Length - 1];
            Array.Copy(LeftBearing, 0, newGlyphMode, 0, Position + j);

            ParseMode glyphMode = LeftBearing[Position + j];
            bool addCmds = glyphMode.StatementRole.FilterStart == values.Length;

            for (int i = 0; i < values.Length; i++)
            {

                if (addCmds)
                    newGlyphMode[Position + j + i] = new ParseMode(values[i], glyphMode.StatementRole.DoReads(i));
                else
                    newGlyphMode[Position + j + i] = new ParseMode(values[i], (int)0);
            }

            Array.Copy(LeftBearing, Position + j + 1, newGlyphMode, Position + j + values.Length, LeftBearing.Length - (Position + j) - 1);
            LeftBearing = newGlyphMode;

            // Keeps XBegPath the same length as LeftBearing. Each new entry copies the replaced
            // entry's record.
            if (XBegPath != null)
            {
                OperatorInfo[] newGPos = new OperatorInfo[XBegPath.Length + values.Length - 1];
                Array.Copy(XBegPath, 0, newGPos, 0, Position + j);

                for (int i = 0; i < values.Length; i++)
                {
                    newGPos[Position + j + i] = XBegPath[Position + j];
                }

                Array.Copy(XBegPath, Position + j + 1, newGPos, Position + j + values.Length, XBegPath.Length - (Position + j) - 1);
                XBegPath = newGPos;
            }
        }
        
        /// <summary>
        /// Merges a span starting at cursor offset GlyphPosition into one new entry holding glyph,
        /// whose role is Compress's fold of the span. IV1 is the span length in the old array and
        /// sourceLength the number of entries it consumes. Span entries that genstates.TestAddSet
        /// matches with gstate are kept after the new entry. The final copy fits only when the kept
        /// count equals IV1 - sourceLength, giving Length - sourceLength + 1 entries. Example: 10
        /// entries, a span of 4 with one matched entry and sourceLength 3 give 8 entries.
        /// </summary>
        internal void FromInt64(int GlyphPosition, int IV1, int sourceLength, ushort glyph, Int32Enum genstates, ushort gstate)
        {
            ParseMode[] _locals;
            
            _locals = new ParseMode[LeftBearing.Length - sourceLength + 1];
            int GlyphPos = Position + GlyphPosition;
            Array.Copy(LeftBearing, 0, _locals, 0, GlyphPos);

            _locals[GlyphPos] = new ParseMode(glyph, Compress(LeftBearing, GlyphPos, IV1, genstates, gstate));

            // j is the next free slot after the new entry. origNext counts the consumed entries
            // seen after the first one, and lastGlyph is the most recent consumed value; both are
            // recorded for each kept entry.
            int j = 1;
            int origNext = 0;
            ushort lastGlyph = LeftBearing[GlyphPos].Expires;

            if (IV1 > sourceLength)
            {
                for (int i = 1; i < IV1; i++)
                {
                    ushort currGlyph = LeftBearing[GlyphPos + i].Expires;
                    if (!genstates.TestAddSet(currGlyph, gstate))
                    {
                        origNext++;
                        lastGlyph = currGlyph;
                    }
                    else
                    {
                        _locals[GlyphPos + j] = LeftBearing[GlyphPos + i];
                        // Records, at the kept entry's new index, how many span entries were
                        // merged before it and the last of their values, if genstates.AddNullValue
                        // accepts its value.
                        AddToEnd(IV1, sourceLength, genstates, _locals, GlyphPos, j, origNext, lastGlyph, currGlyph);                  
                        j++;
                    }
                }
                // Resizes XBegPath if no AddToEnd call already did. UpdateStatus returns at once
                // when the length already matches.
                if (XBegPath != null)
                {
                    UpdateStatus(GlyphPos, _locals.Length, IV1, sourceLength);
                }
            }
            else
            {
                //remove more glyphs than I add
                if (GlyphPos + IV1 < LeftBearing.Length)
                {
                    // Value of the first entry after the span. It is recorded at new index
                    // GlyphPos + 1 with count sourceLength - 1 and the first span entry's value.
                    ushort nextGlyph = LeftBearing[GlyphPos + IV1].Expires;
                    AddToEnd(IV1, sourceLength, genstates, _locals, GlyphPos, 1, sourceLength - 1, lastGlyph, nextGlyph);                    
                }
                if (XBegPath != null)
                {
                    UpdateStatus(GlyphPos, _locals.Length, IV1, sourceLength);
                }
            }

            // Copies the entries after the span to sit behind the new entry and any kept ones.
            Array.Copy(LeftBearing, GlyphPos + IV1, _locals, GlyphPos + j, LeftBearing.Length - GlyphPos - IV1);
            LeftBearing = _locals;
        }

        /// <summary>
        /// When GenericsKey.AddNullValue accepts DstGlyph, stores OperatorInfo(sourceLength,
        /// SrcGlyph) at new index i + GlyphPos. Before that, it creates XBegPath at the merged
        /// length or resizes it through UpdateStatus, so the index refers to the merged layout.
        /// </summary>
        private void AddToEnd(int FilledIn, int ConvSP, Int32Enum GenericsKey, ParseMode[] thisRec, int i, int GlyphPos, int sourceLength, ushort SrcGlyph, ushort DstGlyph)
        {
            if (GenericsKey.AddNullValue(DstGlyph))
            {
                if (XBegPath == null)
                    XBegPath = new OperatorInfo[thisRec.Length];
                else
                    UpdateStatus(i, thisRec.Length, FilledIn, ConvSP);

                XBegPath[i + GlyphPos] = new OperatorInfo(sourceLength, SrcGlyph);
            }
        }

        /// <summary>
        /// Updates the status rec buffer so it has the right amount of elements (length)
        /// and has sourceLength - destLength before srcPosition.
        /// </summary>
        private void UpdateStatus(int opos, int length, int sourceLength, int destLength)
        {
            // Makes repeated calls during one merge harmless, because only the first call changes
            // the length.
            if (XBegPath.Length == length)
                return;

            OperatorInfo[] newGPos = new OperatorInfo[length];
            Array.Copy(XBegPath, 0, newGPos, 0, opos);
            // Example: with 10 entries, opos 2, sourceLength 3, destLength 2 and length 9, old 0-1
            // stay, old 5-9 move to 4-8, and slots 2-3 are left default for AddToEnd to fill.
            Array.Copy(XBegPath, opos + sourceLength, newGPos, opos + sourceLength - destLength + 1, XBegPath.Length - (opos + sourceLength));
            XBegPath = newGPos;
        }

        #region Compress
        /// <summary>
        /// Builds one ActionQueue from the entries in [index, index + insertNumber) that
        /// ignoreTable does not match. Its Filler comes from FunctionMode[index]. Its array holds
        /// each later included entry's Filler followed by its MetaData, while offset 0 adds only
        /// MetaData. The size argsCount - 1 matches these writes when each included FilterStart
        /// equals 1 plus its MetaData length. For example, FilterStart 1 and 2, with MetaData null
        /// and one item, give [Filler2, MetaData2[0]].
        /// </summary>
        private ActionQueue Compress(ParseMode[] FunctionMode, int index, int insertNumber, Int32Enum ignoreTable, ushort ignoreFlags)
        {
            int argsCount = 0;
            for (int i = 0; i < insertNumber; i++)
                if (!ignoreTable.TestAddSet(FunctionMode[index + i].Expires, ignoreFlags))
                    argsCount += FunctionMode[index + i].StatementRole.FilterStart;

            int[] newCmds = new int[argsCount - 1];
            
            int k = 0;
            for (int i = 0; i < insertNumber; i++)
            {
                if (!ignoreTable.TestAddSet(FunctionMode[index + i].Expires, ignoreFlags))
                {
                    if (i > 0)
                    {
                        newCmds[k] = FunctionMode[index + i].StatementRole.Filler;
                        k++;
                    }
                    int[] cmds = FunctionMode[index + i].StatementRole.MetaData;
                    if (cmds != null)
                    {
                        for (int j = 0; j < cmds.Length; j++)
                        {
                            newCmds[k] = cmds[j];
                            k++;
                        }
                    }
                }
            }

            return new ActionQueue(FunctionMode[index].StatementRole.Filler, newCmds); 
        }

        #endregion
        

        #region Glyph positions
        /// <summary>
        /// Allocates one slot per current entry. It must run before IsValueClass or IsInputKey,
        /// which index the slots relative to the cursor.
        /// </summary>
        internal void CheckIsFaulted()
        {
            YBegPath = new MockDbFactory[LeftBearing.Length];
        }
        
        internal MockDbFactory IsValueClass(int j)
        {
            return YBegPath[Position + j];
        }

        internal void IsInputKey(int j, MockDbFactory value)
        {
            YBegPath[Position + j] = value;
        }
        #endregion

        /// <summary>
        /// Scans backward from the entry before the cursor, skipping entries whose value
        /// Namespace.TestAddSet matches with Navigate. It returns true with FlgttIdx set to the
        /// offset of the first unmatched entry, or false if the scan leaves the array. Example:
        /// with the cursor at 4, entry 3 matched and entry 2 not, it returns true with FlgttIdx -2.
        /// </summary>
        public bool FromDocument(Int32Enum Namespace, ushort Navigate, out int FlgttIdx)
        {
            FlgttIdx = 0;
            
            do
            {
                FlgttIdx = FlgttIdx - 1;
                if (Positive(FlgttIdx))
                    return false;

            }
            while (Namespace.TestAddSet(StaleQueries(FlgttIdx), Navigate));

            return true;
        }

        /// <summary>
        /// Forward counterpart of FromDocument, starting at offset +1.
        /// </summary>
        public bool ArrayIndex(Int32Enum IsUnicodeClass, ushort LanguageParser, out int FlgttIdx)
        {
            FlgttIdx = 0;

            do
            {
                FlgttIdx = FlgttIdx + 1;
                if (Positive(FlgttIdx))
                    return false;

            }
            while (IsUnicodeClass.TestAddSet(StaleQueries(FlgttIdx), LanguageParser));

            return true;
        }

        #endregion
    }
}
