/*
 * Writes PDF objects and reorders Khmer text for output, along with a few small collection types
 * the writer uses. The object writers share one pattern. An id comes from XRef.BrokenMethod, and
 * the object is framed by HeapBuffer.GetSizeInBytes and HeapBuffer.ProcessChange. Its entries sit
 * between HashedSet.ComposeEmail and HashedSet.SetFieldProps. Annotations are held in ManualQueue:
 * HandleSeeAlso gives each one an id for a page's Annots entry, and ImportLessFile later writes
 * the annotation objects under those ids. BaseTool splits a string into syllables with a state
 * table and rewrites each syllable so that pre-base parts come first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal static class ResourcePath
    {
        /// <summary>
        /// Writes the page object under Page.SemicolonToken as a dictionary with Type Page, a
        /// reference to ParentId, a reference to Page.Doubleclick.AdminDb as contents, and a media
        /// box sized from Page.Doubleclick.Reserved1. Counter is handed by reference to
        /// Page.InstanceEvents.WarnTest, so any change it makes is seen by the caller.
        /// </summary>
        internal static void ModeEncoding(OptionType DataStream, int ParentId, DiscardedSym Page, SqlObservable Fields, CV_Line_Flags XRef, int FirstIndex, int SecondIndex, ref int Counter)
        {
            HeapBuffer.GetSizeInBytes(XRef, DataStream, Page.SemicolonToken);

            HashedSet.ComposeEmail(DataStream);

            HashedSet.DownloadItem(DataStream, TPdfToken.TypeName, TPdfToken.PageName);

            HashedSet.ScalePoint(DataStream, TPdfToken.ParentName, HeapBuffer.DataTypesTest(ParentId));

            HashedSet.ScalePoint(DataStream, TPdfToken.ContentsName, HeapBuffer.DataTypesTest(Page.Doubleclick.AdminDb));

            // Width and height are scaled by 72/100 into a box anchored at 0 0. For example, a
            // width of 850 becomes 612 and a height of 1100 becomes 792, and each value is
            // formatted by ServiceBuilder.QueryStructure.
            HashedSet.ScalePoint(DataStream, TPdfToken.MediaBoxName, TPdfTokens.GetString(TPdfToken.OpenArray) + "0 0 " + ServiceBuilder.QueryStructure(Page.Doubleclick.Reserved1.Width * 72d / 100d) + " " + ServiceBuilder.QueryStructure(Page.Doubleclick.Reserved1.Height * 72d / 100d) + TPdfTokens.GetString(TPdfToken.CloseArray));


            // The Annots key is left out entirely when EnterWriteLock is false, so HandleSeeAlso
            // is only asked for a value when there is something to reference.
            if (Page.AuthKey.EnterWriteLock(Fields, FirstIndex, SecondIndex))
                HashedSet.ScalePoint(DataStream, TPdfToken.AnnotsName, Page.AuthKey.HandleSeeAlso(DataStream, XRef, Fields, FirstIndex, SecondIndex));

            Page.InstanceEvents.WarnTest(DataStream, XRef, ref Counter);

            // Any negative MaxCount leaves the StructParents key out; zero and above are written
            // as the integer value.
            if (Page.MaxCount >= 0)
            {
                HashedSet.DoEdge2(DataStream, TPdfToken.StructParentsName, Page.MaxCount);
            }

            // Pairs with ComposeEmail, as ProcessChange below pairs with GetSizeInBytes; every
            // writer in this file keeps this nesting.
            HashedSet.SetFieldProps(DataStream);

            HeapBuffer.ProcessChange(DataStream);
        }
    }

    internal class FakePolicy2 : HashedSet
    {
        internal int IconProperty;
        /// <summary>
        /// Allocates a new id on every call, so calling it twice produces two objects with
        /// different ids, and IconProperty ends up holding the second. Each text property is
        /// written only when it is non-null and non-empty, in the fixed order Title, Author,
        /// Subject, Keywords, Creator, Producer. CreationDate is written unconditionally.
        /// </summary>
        internal void GetStorageKey(OptionType DataStream, CV_Line_Flags XRef, TPdfProperties Properties, DateTime CreationDate)
        {
            IconProperty = XRef.BrokenMethod();

            HeapBuffer.GetSizeInBytes(XRef, DataStream, IconProperty);


            HashedSet.ComposeEmail(DataStream);

            if (Properties.Title != null && Properties.Title.Length > 0)
            {
                HashedSet.ParseGuid(DataStream, TPdfToken.TitleName, Properties.Title);
                HostControl.ReadToken(DataStream, "");
            }

            if (Properties.Author != null && Properties.Author.Length > 0)
            {
                HashedSet.ParseGuid(DataStream, TPdfToken.AuthorName, Properties.Author);
                HostControl.ReadToken(DataStream, "");
            }

            if (Properties.Subject != null && Properties.Subject.Length > 0)
            {
                HashedSet.ParseGuid(DataStream, TPdfToken.SubjectName, Properties.Subject);
                HostControl.ReadToken(DataStream, "");
            }

            if (Properties.Keywords != null && Properties.Keywords.Length > 0)
            {
                HashedSet.ParseGuid(DataStream, TPdfToken.KeywordsName, Properties.Keywords);
                HostControl.ReadToken(DataStream, "");
            }

            if (Properties.Creator != null && Properties.Creator.Length > 0)
            {
                HashedSet.ParseGuid(DataStream, TPdfToken.CreatorName, Properties.Creator);
                HostControl.ReadToken(DataStream, "");
            }
            // The producer text is built by RecordedLog on each call and does not come from
            // Properties, so the Properties values have no effect on it.
            string producer = RecordedLog();
            if (producer != null && producer.Length > 0)
            {
                HashedSet.ParseGuid(DataStream, TPdfToken.ProducerName, producer);
                HostControl.ReadToken(DataStream, "");
            }

            // The creation date is converted by ActionToken.AddNoGCObject, and unlike the strings
            // above it has no emptiness check.
            HashedSet.ScalePoint(DataStream, TPdfToken.CreationDateName, ActionToken.AddNoGCObject(CreationDate));

            HashedSet.SetFieldProps(DataStream);

            HeapBuffer.ProcessChange(DataStream);
        }

        public static string RecordedLog()
        {
            string ret = TPdfTokens.GetString(TPdfToken.Producer);

            ret += LRUCache.Test1x3().GetName().Version.ToString();

            return ret;
        }
    }

    /// <summary>
    /// Writes a single object holding a DocMDP reference to a signature object, with its own id
    /// allocated lazily so the id can be handed out before the object is written.
    /// </summary>
    internal class Model8 : HashedSet
    {
        /// <summary>
        /// Stays -1 until the first VisitAttribute call with a non-negative SignatureId, and does
        /// not change after that.
        /// </summary>
        private int ObjectId = -1;

        /// <summary>
        /// Nothing is written for a negative SignatureId. Going through VisitAttribute means the
        /// object uses the same id that any earlier VisitAttribute call returned, so references
        /// written before this object still point at it.
        /// </summary>
        internal void OutputXml(OptionType DataStream, CV_Line_Flags XRef, int SignatureId)
        {
            if (VisitAttribute(DataStream, XRef, SignatureId) < 0) return;

            if (SignatureId < 0) return;


            HeapBuffer.GetSizeInBytes(XRef, DataStream, ObjectId);

            HashedSet.ComposeEmail(DataStream);

            HashedSet.ScalePoint(DataStream, TPdfToken.DocMDPName, HeapBuffer.DataTypesTest(SignatureId));
            HashedSet.SetFieldProps(DataStream);

            HeapBuffer.ProcessChange(DataStream);
        }

        /// <summary>
        /// Returns -1 for a negative SignatureId without allocating anything. Otherwise it
        /// allocates an id from XRef on the first call only. For example, if the first call yields
        /// id n, a second call returns n again without touching XRef.
        /// </summary>
        internal int VisitAttribute(OptionType DataStream, CV_Line_Flags XRef, int SignatureId)
        {
            if (SignatureId < 0)
            {
                return -1;
            }

            if (ObjectId < 0)
            {
                ObjectId = XRef.BrokenMethod();
            }

            return ObjectId;
        }
    }

    /// <summary>
    /// Reorders Khmer text one syllable at a time. Each character gets a class word, a state table
    /// finds where each syllable ends, and each syllable is rewritten so that parts drawn before
    /// the base come first.
    /// </summary>
    internal class BaseTool
    {
        /// <summary>
        /// A class word packs three fields: the low 16 bits (ClassMask) select a state-table
        /// column, bits 16 to 19 (PositionMask) give the placement, and bits 24 to 29 are
        /// independent flags. Only the column values 2, 3, 4 and 11 are named here; the others come
        /// from the TypeClass members in CharClasses.
        /// </summary>
        private const TypeClass ZeroWidthNonJoinerClass = (TypeClass)4ul;
        private const TypeClass ZeroWidthJoinerClass = (TypeClass)11ul;
        private const TypeClass Consonant2Class = (TypeClass)2ul;
        private const TypeClass Consonant3Class = (TypeClass)3ul;
        private const TypeClass ClassMask = (TypeClass)0xFFFFul;

        private const TypeClass PositionAfter = (TypeClass)0x10000ul;
        private const TypeClass PositionAbove = (TypeClass)0x20000ul;
        private const TypeClass PositionBelow = (TypeClass)0x40000ul;
        private const TypeClass PositionBefore = (TypeClass)0x80000ul;
        private const TypeClass PositionMask = (TypeClass)0xF0000ul;

        private const TypeClass ConsonantFlag = (TypeClass)0x1000000ul;
        private const TypeClass SplitVowelFlag = (TypeClass)0x2000000ul;
        private const TypeClass DottedCircleFlag = (TypeClass)0x4000000ul;
        private const TypeClass CoengFlag = (TypeClass)0x8000000ul;
        private const TypeClass ShifterFlag = (TypeClass)0x10000000ul;
        private const TypeClass AboveVowelFlag = (TypeClass)0x20000000ul;

        /// <summary>
        /// Maps a character to its class word. The two joiners get fixed classes, characters
        /// outside 0x1780 to 0x17DF get TypeClass.ClassToken, and the rest index CharClasses by
        /// their offset from 0x1780, so 0x1783 reads entry 3.
        /// </summary>
        private static TypeClass GetCharClass(char Character)
        {
            if (Character == 0x200D)	//Zero width joiner
                return ZeroWidthJoinerClass;

            if (Character == 0x200C)	//Zero width non joiner
                return ZeroWidthNonJoinerClass;

            if (Character < 0x1780 || Character > 0x17DF)
                return TypeClass.ClassToken;

            return CharClasses[Character - 0x1780];
        }


        /// <summary>
        /// Runs the state machine from Start and returns the index of the first character it
        /// rejects, or End if none is rejected; the syllable runs from Start up to that index. Row
        /// 0 of StateTable has no -1, so when Start &lt; End the first character is always consumed
        /// and the result is at least Start + 1. For example, a class-2 character followed by the
        /// zero width joiner (class 11) moves from state 0 to 2, then row 2 column 11 is -1, so the
        /// syllable ends before the joiner.
        /// </summary>
        private static int FindSyllableEnd(string Text, int Start, int End, out bool StartsWithNonConsonant)
        {
            int j = Start;
            int state = 0;

            int i = Start;
            StartsWithNonConsonant = false;
            for (; i < End; i++, j++)
            {
                TypeClass category = GetCharClass(Text[j]);

                // Only the first character decides StartsWithNonConsonant: it is true when that
                // character's class word is positive and lacks ConsonantFlag.
                if (i == Start)
                {
                    StartsWithNonConsonant = category > 0 && ((category & ConsonantFlag) == 0);
                }


                // Only the low 16 bits pick the column, so position and flag bits never affect the
                // transition; the column must be below 12, the row width.
                state = StateTable[state][(int)(category & ClassMask)];
                if (state < 0)
                    break;
            }

            return i;
        }

        /// <summary>
        /// Holds one entry per code point from 0x1780 to 0x17DF, 96 in all, in code point order as
        /// the trailing comments mark; GetCharClass indexes it by offset.
        /// </summary>
        private static readonly TypeClass[] CharClasses = {
                TypeClass.Parse64, TypeClass.Parse64, TypeClass.Parse64, TypeClass.StartButton, TypeClass.Parse64,		//1780-1784
                TypeClass.Parse64, TypeClass.Parse64, TypeClass.Parse64, TypeClass.StartButton, TypeClass.Parse64,		//1785-1789
                TypeClass.Parse64, TypeClass.Parse64, TypeClass.Parse64, TypeClass.StartButton, TypeClass.Parse64,		//178A-178E
                TypeClass.Parse64, TypeClass.Parse64, TypeClass.Parse64, TypeClass.Parse64, TypeClass.Parse64,		//178F-1793
                TypeClass.StartButton, TypeClass.Parse64, TypeClass.Parse64, TypeClass.Parse64, TypeClass.Parse64,		//1794-1798
                TypeClass.StartButton, TypeClass.MethodProps, TypeClass.Parse64, TypeClass.Parse64, TypeClass.Parse64,		//1799-179D
                TypeClass.StartButton, TypeClass.StartButton, TypeClass.Parse64, TypeClass.StartButton, TypeClass.Parse64,		//179E-17A2
                TypeClass.Parse64, TypeClass.Parse64, TypeClass.Parse64, TypeClass.Parse64, TypeClass.Parse64,		//17A3-17A7
                TypeClass.Parse64, TypeClass.Parse64, TypeClass.Parse64, TypeClass.Parse64, TypeClass.Parse64,		//17A8-17AC
                TypeClass.Parse64, TypeClass.Parse64, TypeClass.Parse64, TypeClass.Parse64, TypeClass.Parse64,		//17AD-17B1
                TypeClass.Parse64, TypeClass.Parse64, TypeClass.Where, TypeClass.Where, TypeClass.Where,		//17B2-17B6
                TypeClass.ByRefSym, TypeClass.ByRefSym, TypeClass.ByRefSym, TypeClass.ByRefSym, TypeClass.CaretAdorner,		//17B7-17BB
                TypeClass.CaretAdorner, TypeClass.CaretAdorner, TypeClass.ChunkUpper, TypeClass.DeletePrompt, TypeClass.DeletePrompt,		//17BC-17C0
                TypeClass.Continue, TypeClass.Continue, TypeClass.Continue, TypeClass.DeletePrompt, TypeClass.DeletePrompt,		//17C1-17C5
                TypeClass.Semantics, TypeClass.LoadStore, TypeClass.LoadStore, TypeClass.TrimLock, TypeClass.TrimLock,		//17C6-17CA
                TypeClass.Semantics, TypeClass.Minutes, TypeClass.Semantics, TypeClass.Semantics, TypeClass.Semantics,		//17CB-17CF
                TypeClass.Semantics, TypeClass.Semantics, TypeClass.Time24Hour, TypeClass.Semantics, TypeClass.ClassToken,		//17D0-17D4
                TypeClass.ClassToken, TypeClass.ClassToken, TypeClass.ClassToken, TypeClass.ClassToken, TypeClass.ClassToken,		//17D5-17D9
                TypeClass.ClassToken, TypeClass.ClassToken, TypeClass.ClassToken, TypeClass.Semantics, TypeClass.ClassToken,		//17DA-17DE
                TypeClass.ClassToken};		//17DF


        //This is a two-dimensional matrix. The first index is the current state, the second the input, and the value it has is the next state.
        private static readonly sbyte[][] StateTable = new sbyte[][] {
		 new sbyte[]{1,2,2,2,1,1,1,6,1,1,1,2},
		 new sbyte[]{-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1},
		 new sbyte[]{-1,-1,-1,-1,3,4,5,6,16,17,1,-1},
		 new sbyte[]{-1,-1,-1,-1,-1,4,-1,-1,16,-1,-1,-1},
		 new sbyte[]{-1,-1,-1,-1,15,-1,-1,6,16,17,1,14},
		 new sbyte[]{-1,-1,-1,-1,-1,-1,-1,-1,20,-1,1,-1},
		 new sbyte[]{-1,7,8,9,-1,-1,-1,-1,-1,-1,-1,-1},
		 new sbyte[]{-1,-1,-1,-1,12,13,-1,10,16,17,1,14},
		 new sbyte[]{-1,-1,-1,-1,12,13,-1,10,16,17,1,14},
		 new sbyte[]{-1,-1,-1,-1,12,13,-1,10,16,17,1,14},
		 new sbyte[]{-1,11,11,11,-1,-1,-1,-1,-1,-1,-1,-1},
		 new sbyte[]{-1,-1,-1,-1,15,-1,-1,-1,16,17,1,14},
		 new sbyte[]{-1,-1,-1,-1,-1,13,-1,-1,16,-1,-1,-1},
		 new sbyte[]{-1,-1,-1,-1,15,-1,-1,-1,16,17,1,14},
		 new sbyte[]{-1,-1,-1,-1,-1,-1,-1,-1,16,-1,-1,-1},
		 new sbyte[]{-1,-1,-1,-1,-1,-1,-1,-1,16,-1,-1,-1},
		 new sbyte[]{-1,-1,-1,-1,-1,-1,-1,-1,-1,17,1,18},
		 new sbyte[]{-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,1,18},
		 new sbyte[]{-1,-1,-1,-1,-1,-1,-1,19,-1,-1,-1,-1},
		 new sbyte[]{-1,1,-1,1,-1,-1,-1,-1,-1,-1,-1,-1},
		 new sbyte[]{-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,1,-1}
	 };


        /// <summary>
        /// Returns the reordered text together with the two feature lists, or the input unchanged
        /// with both lists null when ReorderSegments reports failure. A null Text throws at
        /// Text.Length. An empty Text returns an empty string with both lists filled. A syllable
        /// longer than 13 characters makes the whole call throw.
        /// </summary>
        internal static string GetMessageById(string Text, out PageWrite[] ExtraFeatures,   out PageWrite[] MainFeatures)
        {

            ExtraFeatures = null;
            MainFeatures = null;
            Anchor segInfo = new Anchor();

            segInfo.StartTimeOfDay = Text;
            segInfo.Flattener = new StringBuilder(Text.Length);

            segInfo.JobGroup.Invite = Text.Length;
            if (!ReorderSegments(segInfo))
            {
                return Text;
            }

            MainFeatures = GetMainFeatures();
            ExtraFeatures = GetExtraFeatures();

            return segInfo.Flattener.ToString();
        }


        /// <summary>
        /// Splits the range into syllables and reorders each in turn, appending to the shared
        /// Flattener. preSeg is the same object as Segment, so its JobGroup range is overwritten
        /// for every syllable; i and length are read before the loop for that reason. For example,
        /// with SignalReset 0 and five characters split 2 and 3, the range becomes start 0 length
        /// 2, then start 2 length 3, and stays that way afterwards.
        /// </summary>
        private static bool ReorderSegments(Anchor Segment)
        {
            Anchor preSeg = Segment;
            bool startsWithNonConsonant;

            int i = Segment.JobGroup.SignalReset;

            int length = i + Segment.JobGroup.Invite;

            while (i < length)
            {
                int j = FindSyllableEnd(Segment.StartTimeOfDay, i, length, out startsWithNonConsonant);

                preSeg.JobGroup.SignalReset = i;
                preSeg.JobGroup.Invite = j - i;

                if (!ReorderSyllable(ref preSeg)) //preseg will not pass by ref to anything other than preseg.
                    return false;

                i = j;
            }

            return true;
        }

        /// <summary>
        /// Rebuilds one syllable in substCodes: at most one pre-base element first, then the coeng
        /// pair when coengRoPos was found, then a dotted circle when the first character is flagged
        /// for one, then the remaining characters. Syllables longer than 13 characters throw, and
        /// the buffers hold 16 entries. Codes reach Flattener only at the end, so a throw appends
        /// nothing for this syllable.
        /// </summary>
        private static bool ReorderSyllable(ref Anchor Segment)
        {
            int j = 0;
            int i;
            int length = Segment.JobGroup.SignalReset + Segment.JobGroup.Invite;

            ushort[] substCodes = new ushort[16];
            byte[] substTypes = new byte[16];

            if (Segment.JobGroup.Invite > 13)
                throw new Exception("Invalid length in Khmer text");

            int coengRoPos = -1;

            // In the first pass, the scan stops at the first split vowel or PositionBefore
            // character, so only one element is moved forward and coengRoPos is only looked for
            // before that point. A split vowel is represented in front by 0x17C1, while the vowel
            // itself is still placed by its position bits in the second pass. A PositionBefore
            // character is moved whole.
            for (i = Segment.JobGroup.SignalReset; i < length; i++)
            {
                TypeClass current = GetCharClass(Segment.StartTimeOfDay[i]);
                if ((current & SplitVowelFlag) != 0)
                {
                    substCodes[j] = 0x17C1;
                    substTypes[j] = 2;
                    j++;
                    break;
                }
                if ((current & PositionBefore) != 0)
                {
                    substCodes[j] = Segment.StartTimeOfDay[i];
                    substTypes[j] = 2;
                    j++;
                    break;
                }
                // Records a coeng-flagged character whose next character is class 2; if several
                // match before the break, the last one wins.
                if ((current & CoengFlag) != 0 && i + 1 < length && (GetCharClass(Segment.StartTimeOfDay[i + 1]) & ClassMask) == Consonant2Class)
                {
                    coengRoPos = i;
                }

            }


            // The pair recorded above is emitted as the fixed codes 0x17D2 and 0x179A ahead of the
            // base, and the second pass skips both original characters.
            if (coengRoPos > -1)
            {
                substCodes[j] = 0x17D2;
                substTypes[j] = 2;
                j++;
                substCodes[j] = 0x179A;
                substTypes[j] = 2;
                j++;
            }

            // Only the first character of the syllable is tested here. The dotted circle gets no
            // type, so its substTypes slot keeps its zero default.
            if ((GetCharClass(Segment.StartTimeOfDay[Segment.JobGroup.SignalReset]) & DottedCircleFlag) != 0)	//vowel is a dotted circle
            {
                ushort dotCircle = 0x25CC;	//Dotted circle
                substCodes[j] = dotCircle;
                j++;
            }


            // In the second pass, characters already moved by PositionBefore are skipped, and the
            // rest keep their order, tagged by position: after gives 4, below gives 8 and above
            // gives 1. For example, a two-character syllable whose second character has
            // PositionBefore comes out as second then first, with the first going through
            // AddSubscript when it has no position bits.
            for (i = Segment.JobGroup.SignalReset; i < length; i++)
            {
                char letter = Segment.StartTimeOfDay[i];

                TypeClass current = GetCharClass(letter);
                if ((current & PositionBefore) == 0)
                {
                    // Advancing i here and again in the loop header skips both the coeng character
                    // and the class-2 character after it, since both were already emitted as the
                    // fixed pair.
                    if (i == coengRoPos)
                        i++;
                    else
                    {
                        TypeClass position = current & PositionMask;
                        switch (position)
                        {
                            case PositionAfter:
                                substCodes[j] = letter;
                                substTypes[j] = 0x04;
                                j++;
                                break;

                            case PositionBelow:
                                substCodes[j] = letter;
                                substTypes[j] = 0x08;
                                j++;
                                break;

                            case PositionAbove:
                                substCodes[j] = letter;
                                substTypes[j] = 0x01;
                                j++;
                                break;

                            default:
                                // AddSubscript may move i past the next character when it consumes
                                // it, so this loop resumes after the pair.
                                AddSubscript(Segment, ref j, length, substCodes, substTypes, 0x04, 0x08, ref i, letter, current);
                                break;
                        }
                    }
                }
            }

            // Only substCodes reach the output, with each ushort cast to a single char.
            for (i = 0; i < j; i++)
            {
                Segment.Flattener.Append((char)substCodes[i]);
            }

            return true;
        }

        /// <summary>
        /// Emits Letter, taking one more character for a coeng pair; Count advances by the number
        /// of codes written and Position moves forward when the next character is taken. A coeng
        /// followed by a class-3 character tags both codes with Consonant3Type, otherwise with
        /// DefaultType, which are 4 and 8 with the caller's arguments. The pair branch needs
        /// Position + 1 &lt; End, so a coeng at the end of a syllable falls through to the plain
        /// case.
        /// </summary>
        private static void AddSubscript(Anchor Segment, ref int Count, int End, ushort[] Codes, byte[] Types, byte Consonant3Type, byte DefaultType, ref int Position, char Letter, TypeClass CharClass)
        {
            if ((CharClass & CoengFlag) != 0 && Position + 1 < End)
            {
                //Double subscript. Make both substscript 1 and 2
                byte TypeToUse = ((GetCharClass(Segment.StartTimeOfDay[Position + 1]) & ClassMask) == Consonant3Class) ? Consonant3Type : DefaultType;

                Codes[Count] = Letter;
                Types[Count] = TypeToUse;
                Count = Count + 1;

                Position = Position + 1;

                Codes[Count] = Segment.StartTimeOfDay[Position];
                Types[Count] = TypeToUse;
                Count = Count + 1;

                return;
            }

            // A shifter is tagged DefaultType when an above vowel comes soon enough: either the
            // next character has AboveVowelFlag, or the next two are 0x17B6 then 0x17C6, or the
            // character three ahead has the flag, or the characters three and four ahead are that
            // same pair. Each test checks its index against End first, and when none holds the
            // shifter falls to the plain case.
            if ((CharClass & ShifterFlag) != 0 && Position + 1 < End)
            {
                if ((GetCharClass(Segment.StartTimeOfDay[Position + 1]) & AboveVowelFlag) != 0)
                {
                    Codes[Count] = Letter;
                    Types[Count] = DefaultType;
                    Count = Count + 1;

                    return;
                }


                if ((Position + 2 < End) && (Segment.StartTimeOfDay[Position + 1] == (ushort)0x17B6) && (Segment.StartTimeOfDay[Position + 2] == (ushort)0x17C6))
                {
                    Codes[Count] = Letter;
                    Types[Count] = DefaultType;
                    Count = Count + 1;

                    return;
                }

                if (Position + 3 < End && (GetCharClass(Segment.StartTimeOfDay[Position + 3]) & AboveVowelFlag) != 0)
                {
                    Codes[Count] = Letter;
                    Types[Count] = DefaultType;
                    Count = Count + 1;

                    return;
                }

                if ((Position + 4 < End) && (Segment.StartTimeOfDay[Position + 3] == (ushort)0x17B6) && (Segment.StartTimeOfDay[Position + 4] == (ushort)0x17C6))
                {
                    Codes[Count] = Letter;
                    Types[Count] = DefaultType;
                    Count = Count + 1;

                    return;
                }

            }

            // In the plain case the code is written but Types[Count] is left as it was, which is
            // zero in a fresh array.
            Codes[Count] = Letter;
            Count = Count + 1;

            //No subscripting->nothing to do.
        }

        /// <summary>
        /// Returns true for exactly the range that GetCharClass resolves through CharClasses. The
        /// two joiners, which GetCharClass also classifies, return false.
        /// </summary>
        public static bool Truncate(char Character)
        {
            if (Character >= 0x1780 && Character <= 0x17DF)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a new 16-element array on every call, so a caller may change the result without
        /// affecting later calls; GetMessageById returns it as MainFeatures.
        /// </summary>
        private static PageWrite[] GetMainFeatures()
        {
            return new PageWrite[] {PageWrite.CachePosition,PageWrite.Coarseness,PageWrite.TimedOut,PageWrite.UndoStack,PageWrite.AssigmentsId,PageWrite.OpenDefault,
			PageWrite.KeyRole,PageWrite.BinaryNull,PageWrite.UserAboutMe,PageWrite.ProcId,PageWrite.AllowableChars,PageWrite.TcpPortJson,PageWrite.BooleanUpper,
			PageWrite.Upsert,PageWrite.BreakTargets,PageWrite.AdditionRole};
        }

        /// <summary>
        /// Builds a new 7-element array on every call, which GetMessageById returns as
        /// ExtraFeatures.
        /// </summary>
        private static PageWrite[] GetExtraFeatures()
        {
            return new PageWrite[] {PageWrite.StdLib,PageWrite.DefaultParser,PageWrite.Height,PageWrite.ReadLocation,
			PageWrite.DeadLetter,PageWrite.FixedVariable,PageWrite.FlagOff};
        }
    }

    /// <summary>
    /// The preseg structure
    /// </summary>
    internal class Anchor
    {
        public string StartTimeOfDay; //Represents the Buffer of text
        /// <summary>
        /// ReorderSegments rewrites this range for each syllable in turn, so after a pass it no
        /// longer covers the whole buffer.
        /// </summary>
        internal LazyLogger JobGroup;     //Represents the range (contiguos) of buffer to process.

        internal StringBuilder Flattener;    //the output.
    }

    /// <summary>
    /// Base for annotations that are written as an annotation object followed by a form appearance
    /// stream. BinaryGcd must assign the id before HasBounds runs, because ShouldMatch writes under
    /// AllGraphs. ShouldMatch must run before ExpandNodes, because ShouldMatch assigns Uncommitted.
    /// </summary>
    internal abstract class CsvColumn : HashedSet
    {
        /// <summary>
        /// Holds the annotation object id set by BinaryGcd; it is 0 until then.
        /// </summary>
        internal int AllGraphs;
        /// <summary>
        /// Holds the appearance stream id set in WriteAppearanceDict, which WriteAppearanceStream
        /// reuses.
        /// </summary>
        internal int Uncommitted;

        /// <summary>
        /// Hold left, top, width and height as given to the constructor; all four go into Rect, and
        /// the last two also go into the appearance BBox.
        /// </summary>
        internal double ChainIndex, ViewLocation, Origin, DataProperty;


        /// <summary>
        /// SomeClass shows the expected order inside an override: ShouldMatch, then its own
        /// entries, then ExpandNodes.
        /// </summary>
        internal abstract void HasBounds(OptionType DataStream, CV_Line_Flags XRef, PathIsSlash Pages);

        protected CsvColumn(double Left, double Top, double Width, double Height)
        {
            ChainIndex = Left;
            ViewLocation = Top;
            Origin = Width;
            DataProperty = Height;
        }

        /// <summary>
        /// Allocates a new id on every call and stores it, so a second call replaces the id the
        /// object will be written under. ManualQueue.HandleSeeAlso calls it once per annotation
        /// while building a page's Annots value.
        /// </summary>
        internal virtual int BinaryGcd(CV_Line_Flags XRef)
        {

            AllGraphs = XRef.BrokenMethod();

            return AllGraphs;
        }


        /// <summary>
        /// Opens the annotation object and writes the common entries, leaving the outer dictionary
        /// open so the caller can add entries before ExpandNodes closes it. The modification date
        /// is taken at write time from ActionToken.AssignTypes.
        /// </summary>
        protected void ShouldMatch(OptionType DataStream, CV_Line_Flags XRef)
        {

            HeapBuffer.GetSizeInBytes(XRef, DataStream, AllGraphs);

            HashedSet.ComposeEmail(DataStream);

            HashedSet.DownloadItem(DataStream, TPdfToken.TypeName, TPdfToken.AnnotName);


            HashedSet.ScalePoint(DataStream, TPdfToken.RectName, ServiceBuilder.RootAt(new TUIRectangle(ChainIndex, ViewLocation, Origin, DataProperty), true));

            DateTime Now = ActionToken.AssignTypes();
            HashedSet.ScalePoint(DataStream, TPdfToken.MName, ActionToken.AddNoGCObject(Now));

            HashedSet.DoEdge2(DataStream, TPdfToken.FName, 4);

            HashedSet.DownloadItem(DataStream, TPdfToken.BorderName, TPdfToken.Border0);

            // The AP entry is written inside the open annotation dictionary and allocates
            // Uncommitted, which WriteAppearanceStream needs later.
            WriteAppearanceDict(DataStream, XRef);
        }

        /// <summary>
        /// Writes the AP key and a nested dictionary whose N entry references a newly allocated
        /// appearance id; the outer dictionary stays open.
        /// </summary>
        private void WriteAppearanceDict(OptionType DataStream, CV_Line_Flags XRef)
        {
            Uncommitted = XRef.BrokenMethod();
            HostControl.EncodeTypeName(DataStream, TPdfTokens.GetString(TPdfToken.APName));

            HashedSet.ComposeEmail(DataStream);

            HashedSet.ScalePoint(DataStream, TPdfToken.NName, HeapBuffer.DataTypesTest(Uncommitted));

            HashedSet.SetFieldProps(DataStream);
        }

        /// <summary>
        /// Closes the annotation dictionary and object first, then writes the appearance stream, so
        /// the two objects come one after the other rather than nested.
        /// </summary>
        protected void ExpandNodes(OptionType DataStream, CV_Line_Flags XRef)
        {
            HashedSet.SetFieldProps(DataStream);

            HeapBuffer.ProcessChange(DataStream);

            WriteAppearanceStream(DataStream, XRef);
        }

        /// <summary>
        /// Writes the appearance object under Uncommitted as a Form XObject with Length 0 and a
        /// BBox of 0 0 Width Height, so it matches the annotation's size but has its own origin.
        /// The ScriptResult calls run after the dictionary closes and before the object ends.
        /// </summary>
        private void WriteAppearanceStream(OptionType DataStream, CV_Line_Flags XRef)
        {
            HeapBuffer.GetSizeInBytes(XRef, DataStream, Uncommitted);

            HashedSet.ComposeEmail(DataStream);

            HashedSet.DoEdge2(DataStream, TPdfToken.LengthName, 0);

            HashedSet.DownloadItem(DataStream, TPdfToken.TypeName, TPdfToken.XObjectName);

            HashedSet.DownloadItem(DataStream, TPdfToken.SubtypeName, TPdfToken.FormName);

            HashedSet.ScalePoint(DataStream, TPdfToken.BBoxName, ServiceBuilder.ToArgb(new TUIRectangle(0.0, 0.0, Origin, DataProperty), true));

            HashedSet.SetFieldProps(DataStream);

            ScriptResult.ToFloat64(DataStream);

            ScriptResult.OnLogMessage(DataStream);

            HeapBuffer.ProcessChange(DataStream);
        }
    }

    /// <summary>
    /// A link annotation that points at a position on a target page.
    /// </summary>
    internal class SomeClass : CsvColumn
    {
        private readonly int TargetPage;
        private readonly double TargetX, TargetY;

        /// <summary>
        /// The first four values are the annotation rectangle passed to CsvColumn; Page, X and Y
        /// give the destination.
        /// </summary>
        internal SomeClass(double Left, double Top, double Width, double Height, int Page, double X, double Y)
            : base(Left, Top, Width, Height)
        {
            TargetPage = Page;
            TargetX = X;
            TargetY = Y;
        }


        /// <summary>
        /// When Pages.MissingMemeber(TargetPage) is true, the object still gets the common entries
        /// and the appearance, but no Subtype, Dest or Contents. Otherwise Contents is built with
        /// InvariantCulture, so TargetPage 12 gives Page 12 whatever the locale.
        /// </summary>
        internal override void HasBounds(OptionType DataStream, CV_Line_Flags XRef, PathIsSlash Pages)
        {
            ShouldMatch(DataStream, XRef);

            if (!Pages.MissingMemeber(TargetPage))
            {
                HashedSet.DownloadItem(DataStream, TPdfToken.SubtypeName, TPdfToken.LinkName);

                HashedSet.ScalePoint(DataStream, TPdfToken.DestName, GetDestination(Pages));

                HashedSet.ParseGuid(DataStream, TPdfToken.ContentsName, "Page " + TargetPage.ToString(CultureInfo.InvariantCulture));
            }

            ExpandNodes(DataStream, XRef);
        }

        /// <summary>
        /// Builds an array holding the page reference from Pages.GetOverlap, the XYZ token,
        /// TargetX, TargetY and a literal null. For example, with X 72 and Y 700, the numbers 72
        /// and 700 follow the token and null ends the list.
        /// </summary>
        private string GetDestination(PathIsSlash Pages)
        {
            string pageRef = HeapBuffer.DataTypesTest(Pages.GetOverlap(TargetPage));

            return TPdfTokens.GetString(TPdfToken.OpenArray) + pageRef + TPdfTokens.GetString(TPdfToken.XYZName) + " " + ServiceBuilder.QueryStructure(TargetX) + " " + ServiceBuilder.QueryStructure(TargetY) + " null" + TPdfTokens.GetString(TPdfToken.CloseArray);
        }
    }

    /// <summary>
    /// Holds a page's annotations in insertion order and serves both stages of writing them:
    /// references first, then the objects.
    /// </summary>
    internal class ManualQueue
    {
        private readonly List<CsvColumn> Annotations;

        internal ManualQueue()
        {
            Annotations = new List<CsvColumn>();
        }

        private int Count
        {
            get
            {
                return Annotations.Count;
            }
        }

        /// <summary>
        /// Returns true when at least one annotation is queued; only when the queue is empty does
        /// Fields.BindGetIndex decide, so an empty queue can still lead to an Annots entry.
        /// </summary>
        internal bool EnterWriteLock(SqlObservable Fields, int FirstIndex, int SecondIndex)
        {
            if (Count > 0) return true;

            return Fields.BindGetIndex(FirstIndex, SecondIndex);
        }

        /// <summary>
        /// Allocates ids for all annotations through BinaryGcd and joins their references with
        /// single spaces, then appends the string that Fields.ReplaceChar1 gives for the same index
        /// pair. For example, ids 12 and 13 with an empty Fields string give the two references
        /// inside the array tokens. When both parts are empty the result is an empty string, not an
        /// empty array. This must run before ImportLessFile, which writes each annotation under the
        /// id allocated here.
        /// </summary>
        internal string HandleSeeAlso(OptionType DataStream, CV_Line_Flags XRef, SqlObservable Fields, int FirstIndex, int SecondIndex)
        {
            StringBuilder sb = new StringBuilder();

            int count = Count;
            for (int i = 0; i < count; i++)
            {
                int objAnnotId = Annotations[i].BinaryGcd(XRef);

                if (i > 0) sb.Append(" ");
                sb.Append(HeapBuffer.DataTypesTest(objAnnotId));
            }

            string altString = Fields.ReplaceChar1(DataStream, XRef, FirstIndex, SecondIndex);
            if (altString.Length > 0)
            {
                sb.Append(" ");
                sb.Append(altString);
            }


            if (sb.Length == 0) return string.Empty;

            return TPdfTokens.GetString(TPdfToken.OpenArray) + sb.ToString() + TPdfTokens.GetString(TPdfToken.CloseArray);
        }

        /// <summary>
        /// Writes every annotation object in insertion order, each through its own HasBounds.
        /// </summary>
        internal void ImportLessFile(OptionType DataStream, CV_Line_Flags XRef, PathIsSlash Pages)
        {
            int count = Count;
            for (int i = 0; i < count; i++)
            {
                Annotations[i].HasBounds(DataStream, XRef, Pages);
            }
        }

        /// <summary>
        /// Appends without checking for duplicates.
        /// </summary>
        internal void EndOfWord6(CsvColumn Annotation)
        {
            Annotations.Add(Annotation);
        }
    }

    /// <summary>
    /// Immutable description of one attachment. The constructor maps Name to IsDecrement,
    /// Description to AwaitRole, Date to ToolbarRight, Kind to StatCount and DataProvider to
    /// TheContent.
    /// </summary>
    internal struct ReflectBlendOp
    {
        public readonly TPdfAttachmentDataProviderDelegate TheContent;
        public readonly string IsDecrement;
        public readonly DateTime ToolbarRight;
        public readonly string AwaitRole;
        public readonly TPdfAttachmentKind StatCount;

        public ReflectBlendOp(string Name, string Description, DateTime Date, TPdfAttachmentKind Kind, TPdfAttachmentDataProviderDelegate DataProvider)
        {
            TheContent = DataProvider;
            IsDecrement = Name;
            AwaitRole = Description;
            ToolbarRight = Date;
            StatCount = Kind;
        }
    }

    /// <summary>
    /// A class that represents a collection of files.
    /// </summary>
    internal class BinderHelper
    {
        /// <summary>
        /// Returns one TextUtilities per stored file, built from the big-endian UTF-16 bytes of the
        /// key prefixed with U+FEFF (so the bytes begin FE FF), then sorted by the HomeModule
        /// comparer. The array is sized from WithException, which equals the number of keys
        /// enumerated.
        /// </summary>
        internal TextUtilities[] VerifyBlobMD5()
        {
            TextUtilities[] aBuffer = new TextUtilities[WithException];

            int i = 0;
            foreach (string sFile in Files.Keys)
            {
                aBuffer[i] = new TextUtilities(Encoding.BigEndianUnicode.GetBytes("\xFEFF" + sFile), sFile);
                i++;
            }

            // Use the Array class built-in sorting and pass an instance
            // of the IComparer implementation.
            Array.Sort(aBuffer, new HomeModule());

            return aBuffer;
        }

        /// <summary>
        /// Counts the stored files; each key is a distinct file name.
        /// </summary>
        public int WithException
        {
            get
            {
                return Files.Count;
            }
        }

        /// <summary>
        /// Looks up by bare file name; a name that was never added throws KeyNotFoundException from
        /// the dictionary.
        /// </summary>
        public ReflectBlendOp this[string FileName]
        {
            get
            {
                return Files[FileName];
            }
        }

        /// <summary>
        /// Keys by Path.GetFileName, so only the last path segment counts: adding dir1/x.txt and
        /// then dir2/x.txt keeps only the second.
        /// </summary>
        internal void MakePinnedType(string FilePath, string Name, string Description,
           DateTime Date, TPdfAttachmentKind Kind, TPdfAttachmentDataProviderDelegate DataProvider)
        {
            Files[Path.GetFileName(FilePath)] = new ReflectBlendOp(Name, Description, Date, Kind, DataProvider);
        }

        /// <summary>
        /// Removes all files; an array returned earlier by VerifyBlobMD5 is a separate object and
        /// is not affected.
        /// </summary>
        internal void NamedArgs()
        {
            Files.Clear();
        }

        /// <summary>
        /// Uses the default case-sensitive comparer, so names that differ only in case are separate
        /// entries.
        /// </summary>
        readonly Dictionary<string, ReflectBlendOp> Files = new Dictionary<string, ReflectBlendOp>();
    }

    /// <summary>
    /// Pairs a TUnlicensedFontAction with an optional name that falls back to Arial.
    /// </summary>
    internal struct TextCodec
    {
        public TUnlicensedFontAction LogFile;
        public string TextBottom;

        /// <summary>
        /// Returns TextBottom, or Arial when TextBottom is null or empty.
        /// </summary>
        internal string BuildRoute()
        {
            if (!string.IsNullOrEmpty(TextBottom)) return TextBottom;
            return "Arial";
        }

        /// <summary>
        /// Builds default settings with LogFile set to Error and TextBottom null, so BuildRoute on
        /// the result returns Arial.
        /// </summary>
        internal static TextCodec TestPoint2D()
        {
            TextCodec ret = new TextCodec();
            ret.LogFile = TUnlicensedFontAction.Error;
            ret.TextBottom = null;
            return ret;
        }
    }

    /// <summary>
    /// A plain string dictionary with the default case-sensitive comparer and the base indexer,
    /// which throws on a missing key.
    /// </summary>
    internal class BsonArray : Dictionary<string, string>
    {
    }

    internal class CaptureNode : Dictionary<string, string>
    {
        /// <summary>
        /// IgnoreCase chooses an ordinal comparer that ignores or respects case; with IgnoreCase
        /// true, Name and NAME are the same entry.
        /// </summary>
        internal CaptureNode(bool IgnoreCase) : base(IgnoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal)
        {
        }

        // Returns null when the key is not present.
        internal new string this[string Key]
        {
            // This hides the base indexer only when accessed through a CaptureNode reference;
            // through a Dictionary<string, string> reference the base indexer still throws.
            get
            {
                string s;
                if (TryGetValue(Key, out s))
                    return s;

                return null;
            }
            // Adds the key or replaces its value, as the base indexer does.
            set
            {
                base[Key] = value;
            }
        }
    }

    /// <summary>
    /// A dictionary of CObjectId values by string key that also carries a list of names.
    /// </summary>
    internal sealed class TeamsSample : Dictionary<string, CObjectId>
    {
        /// <summary>
        /// Stays null until AddPolygons runs.
        /// </summary>
        internal List<string> Tablename;
        /// <summary>
        /// Replaces Tablename with a new empty list on every call, dropping earlier names; the
        /// dictionary contents are untouched.
        /// </summary>
        internal void AddPolygons()
        {
            Tablename = new List<string>();
        }
    }
}
