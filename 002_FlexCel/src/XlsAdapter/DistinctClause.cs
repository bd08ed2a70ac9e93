/*
 * Rewrites a byte-coded token stream from one layout into another by splitting it into chunks.
 * Spans that need no change are copied as they are, tokens whose operands change size get newly
 * built operand arrays, and some tokens are dropped entirely. OnKeyInputEnd drives the scan and
 * sends each token that ETaggedRequest.GetOrAdd accepts to GetNew in GroupExpansion mode (used by
 * EqualKey) or to AddRows in the other mode (used by MoveViewRight); ParseDecimal patches the
 * opcode byte already copied at the end of the last chunk. Bytes after the scanned range are kept
 * apart in Redundancies, which WriteStreamAcl may rewrite as tokens refer to it. After a scan,
 * RelativeUrl gives the total size and NotJson writes the chunks followed by Redundancies, so the
 * target must be sized from RelativeUrl first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class DistinctClause
    {
        /// <summary>
        /// Output chunks in the order they will be written; each is either a verbatim slice of the
        /// input or a rebuilt operand. This class never removes entries, so successive scans on one
        /// instance append to the same list.
        /// </summary>
        readonly List<byte[]> CharMap;
        /// <summary>
        /// Bytes found after the scanned range of the input; NotJson writes them after every chunk,
        /// and WriteStreamAcl may replace the array with a rewritten copy.
        /// </summary>
        byte[] Redundancies;
        internal DistinctClause()
        {
            CharMap = new List<byte[]>();
            Redundancies = PersonalInfo.ToHttpCall<byte>();
        }

        /// <summary>
        /// Scans the range from TheInt2 up to ByteBuffer in GroupExpansion mode, resolving
        /// references through PromptText and LocalVarToken, and turns a token the scan cannot
        /// handle into an ErrBadToken exception instead of returning it.
        /// </summary>
        internal void EqualKey(byte[] FavoriteNumber, int TheInt2, int ByteBuffer, TagController PromptText, Wrapping LocalVarToken, SampleEnum CardText, Encoding RenderResult, int Comparison, bool ExampleText)
        {
            var Key = OnKeyInputEnd(FavoriteNumber, TheInt2, ByteBuffer, NewTypeContext.GroupExpansion, CardText, PromptText, LocalVarToken, null, null, RenderResult, Comparison, ExampleText);
            if (Key != null) XlsMessages.ThrowException(XlsErr.ErrBadToken, Key.TooFarForward);
        }

        /// <summary>
        /// Scans the whole array in Writing mode with code page 1252 and 5 for IsEndElement; since
        /// the range ends at the array length, Redundancies is not reassigned. Returns null on
        /// success or a BuilderKey naming the first opcode that could not be converted, such as an
        /// opcode below 3 or a reference for which AddRows gave null.
        /// </summary>
        internal BuilderKey MoveViewRight(byte[] GuidId, int SelectNone, IsNotPartial AssertUser, TokenRegistry Encyclopedia)
        {
            return OnKeyInputEnd(GuidId, SelectNone, GuidId.Length, NewTypeContext.Writing, SampleEnum.CurveG, null, null, AssertUser, Encyclopedia, EncodingHelper.GetEncoding(1252), 5, false);
        }

        internal int RelativeUrl
        {

            // Total byte count NotJson will write: the trailing Redundancies plus every chunk.
            // Example: chunks of 3, 6 and 2 bytes with a 4-byte tail give 15.
            get
            {
                int Result = Redundancies.Length;
                for (int i = CharMap.Count - 1; i >= 0; i--)
                {
                    Result += CharMap[i].Length;
                }

                return Result;
            }
        }

        /// <summary>
        /// Copies every chunk in list order and then the tail into Channels starting at HomePath;
        /// Channels needs room for RelativeUrl bytes from that offset, otherwise Array.Copy throws.
        /// </summary>
        internal void NotJson(byte[] Channels, int HomePath)
        {
            int New = HomePath;

            for (int i = 0; i < CharMap.Count; i++)
            {
                var Buff = CharMap[i];
                Array.Copy(Buff, 0, Channels, New, Buff.Length);
                New += Buff.Length;
            }

            Array.Copy(Redundancies, 0, Channels, New, Redundancies.Length);
            New += Redundancies.Length;
        }

        /// <summary>
        /// Length of the trailing block alone, without the chunks that RelativeUrl also counts.
        /// </summary>
        public int ContainerPort
        {
            get
            {
                return Redundancies.Length;
            }
        }

        /// <summary>
        /// Expands a packed reference from its 3-byte form (6 bytes when PackageId is set) into a
        /// 4-byte (8-byte) form. The two high bits of each 16-bit word are moved into a separate
        /// byte placed after the single byte that follows: word 0xC005 followed by byte 0x02
        /// becomes word 0x0005, byte 0x02, byte 0xC0. In the paired form both words come first,
        /// then each single byte with its flag byte.
        /// </summary>
        static void LastOrDefault(byte[] NotOrdered, byte[] IsCompound, ref int Wanted, ref int Geolocation, bool PackageId)
        {
            int intC = FlexCel.Core.LittleEndian.GetUInt16(NotOrdered, Wanted);
            int intA = 0;
            FlexCel.Core.LittleEndian.SetUInt16(IsCompound, Geolocation, intC & 16383);
            Geolocation += 2; Wanted += 2;

            if (PackageId)
            {
                intA = FlexCel.Core.LittleEndian.GetUInt16(NotOrdered, Wanted);
                int B = intA & 16383;
                // A second word whose 14 low bits are all set is widened to 0xFFFF unless
                // FlxConsts.TargetRole is set.
                if (B == 16383 && !FlxConsts.TargetRole) B = ushort.MaxValue;

                FlexCel.Core.LittleEndian.SetUInt16(IsCompound, Geolocation, B);
                Geolocation += 2; Wanted += 2;
            }

            IsCompound[Geolocation] = NotOrdered[Wanted];
            Geolocation++; Wanted++;
            // Bits 14 and 15 of intC land in bits 6 and 7 of this byte.
            IsCompound[Geolocation] = (byte)((intC >> 8) & 0xC0);
            Geolocation++;

            if (PackageId)
            {
                IsCompound[Geolocation] = NotOrdered[Wanted];
                Geolocation++; Wanted++;
                IsCompound[Geolocation] = (byte)((intA >> 8) & 0xC0);
                Geolocation++;
            }
        }

        /// <summary>
        /// Handles the 14 source bytes at the front of the ScriptPacks, SegmentLength, Paused and
        /// Committed operands and fills a 2-byte slot. A non-negative signed first word leaves the
        /// slot zero and, unless Component2 is set, patches the copied opcode to CellEditor + 2; a
        /// negative one stores the TagController handle of the two words found 10 bytes further on.
        /// Either way SubString advances 14 and DateTime2 advances 2.
        /// </summary>
        void ImportLessFile(bool Component2, bool Sensitive, TagController IsUnpausing, byte CellEditor, byte[] FauxPrefixPath, byte[] EmployeeId, ref int SubString, ref int DateTime2)
        {
            if ((short)FlexCel.Core.LittleEndian.GetUInt16(FauxPrefixPath, SubString) >= 0)
            {
                if (!Component2)
                {
                    if (Sensitive) ParseDecimal(CellEditor + 2);
                    else ParseDecimal(CellEditor + 2);
                }
                SubString += 10 + 4;
                DateTime2 += 2;
            }
            else
            {
                SubString += 10;
                FlexCel.Core.LittleEndian.SetUInt16(EmployeeId, DateTime2, (ushort)IsUnpausing.FindHandle(FlexCel.Core.LittleEndian.GetUInt16(FauxPrefixPath, SubString), FlexCel.Core.LittleEndian.GetUInt16(FauxPrefixPath, SubString + 2)));
                SubString +=4;
                DateTime2 +=2;
            }
        }

        /// <summary>
        /// Builds the replacement operand for one reference token in GroupExpansion mode. NodeView
        /// is the raw opcode, already copied as the last byte of CharMap, and NotFound.NancyEngine
        /// maps it to a kind. Favorited is the read position in JsonConvert and ends past the
        /// consumed operand, while CultureName is the read position inside Redundancies.
        /// DoubleProperty is an index into ElementName or negative; it or SpaceAsPlus selects the
        /// longer outputs that start with a 2-byte handle.
        /// </summary>
        byte[] GetNew(TagController BaseText, Wrapping ElementName, byte NodeView, byte[] JsonConvert, ref int Favorited, ref int CultureName, Encoding DataPath, int ThrowToken, bool SpaceAsPlus, int DoubleProperty)
        {
            byte[] Result;
            int ActualHeight = 0;
            OAuthProvider NT = NotFound.NancyEngine((OAuthProvider)NodeView);

            switch (NT)
            {
                case OAuthProvider.Divide:
                    {
                        // With an index, the operand becomes 6 bytes holding the (0,0) handle and
                        // the first source word only when both lists are present, the entry lacks
                        // the AddPartCommand form and passes PrintCharacter; other indexed cases
                        // get a 4-byte zero operand from LoadAssembly. Without an index the first
                        // source word is kept in a 4-byte operand.
                        if (DoubleProperty >= 0)
                        {
                            if (ElementName != null && BaseText != null && !ElementName.FetchDBRefAs(DoubleProperty))
                            {
                                if (ElementName.PrintCharacter(DoubleProperty))
                                {
                                    // NodeView minus NT is the raw opcode's offset from its kind,
                                    // so the new opcode keeps that offset on top of 57; the
                                    // branches below use the same pattern with 58 to 61.
                                    ParseDecimal(NodeView - (int)NT + 57);
                                    Result = new byte[sizeof(int) + sizeof(ushort)];
                                    FlexCel.Core.LittleEndian.SetUInt16(Result, 0, (ushort)BaseText.FindHandle(0, 0));
                                    FlexCel.Core.LittleEndian.SetUInt16(Result, 2, FlexCel.Core.LittleEndian.GetUInt16(JsonConvert, Favorited));
                                }
                                else
                                {
                                    Result = new byte[sizeof(int)];
                                    Result = LoadAssembly(NodeView, NT);
                                }
                            }
                            else
                            {
                                Result = LoadAssembly(NodeView, NT);
                            }
                        }
                        else
                        {
                            Result = new byte[sizeof(int)];
                            FlexCel.Core.LittleEndian.SetUInt16(Result, 0, FlexCel.Core.LittleEndian.GetUInt16(JsonConvert, Favorited));
                        }

                        // The consumed length depends on ThrowToken: 2 reads 7 bytes, 3 or 4 read
                        // 10, 5 reads 14, and any other value raises ErrInternal.
                        switch (ThrowToken)
                        {
                            case 2: Favorited += 4 + 3; break;
                            case 3:
                            case 4: Favorited += 4 + 6; break;
                            case 5: Favorited += 4 + 10; break;
                            default:  XlsMessages.ThrowException(XlsErr.ErrInternal); break;
                        }

                        return Result;
                    }

                // Consumes 24 source bytes and keeps only the word at offset 10, stored at offset
                // 2 of a 6-byte result whose first two bytes stay zero.
                case OAuthProvider.LabelToCfNode:
                    Result = new byte[sizeof(int) + sizeof(ushort)];
                    FlexCel.Core.LittleEndian.SetUInt16(Result, 2, FlexCel.Core.LittleEndian.GetUInt16(JsonConvert, Favorited + 10));
                    Favorited += 4 + 20;
                    return Result;

                case OAuthProvider.RootNode:
                case OAuthProvider.HandledEof:
                    // The longer form is a 2-byte handle from Unload followed by the 4-byte
                    // reference from LastOrDefault; otherwise the opcode is left unchanged and
                    // only the 4-byte reference is built.
                    if (SpaceAsPlus || DoubleProperty >= 0)
                    {
                        ParseDecimal(NodeView - (int)NT + 58);
                        Result = new byte[2 + 4];
                        Unload(BaseText, ElementName, DoubleProperty, JsonConvert, Result, ref ActualHeight);
                        LastOrDefault(JsonConvert, Result, ref Favorited, ref ActualHeight, false);
                        return Result;
                    }
                    else
                    {
                        Result = new byte[4];
                        LastOrDefault(JsonConvert, Result, ref Favorited, ref ActualHeight, false);
                        return Result;
                    }

                case OAuthProvider.Target:
                case OAuthProvider.TcpEnvelope:
                    if (SpaceAsPlus || DoubleProperty >= 0)
                    {
                        ParseDecimal(NodeView - (int)NT + 59);
                        // 2 bytes of handle followed by the 8-byte paired reference.
                        Result = new byte[4 + 4 + 2];
                        Unload(BaseText, ElementName, DoubleProperty, JsonConvert, Result, ref ActualHeight);
                        LastOrDefault(JsonConvert, Result, ref Favorited, ref ActualHeight, true);
                        return Result;
                    }
                    else
                    {
                        Result = new byte[4 + 4];
                        LastOrDefault(JsonConvert, Result, ref Favorited, ref ActualHeight, true);
                        return Result;
                    }

                // Consumes 3 source bytes without reading them; the longer form writes 0xFFFF as
                // the handle and leaves the 4 following bytes zero.
                case OAuthProvider.JobtypeField:
                    if (SpaceAsPlus || DoubleProperty >= 0)
                    {
                        ParseDecimal(NodeView - (int)NT + 60);
                        Result = new byte[4 + 2];
                        FlexCel.Core.LittleEndian.SetUInt16(Result, ActualHeight, 0xFFFF);
                        ActualHeight += 2;
                        Favorited += 3;
                        return Result;
                    }
                    else
                    {
                        Favorited += 3;
                        return new byte[4];
                    }

                // Same as above with 6 bytes consumed, giving a 10-byte result with 0xFFFF in
                // front or 8 zero bytes.
                case OAuthProvider.DefaultSource:
                    if (SpaceAsPlus || DoubleProperty >= 0)
                    {
                        ParseDecimal(NodeView - (int)NT + 61);
                        Result = new byte[4 + 2 + 4];
                        FlexCel.Core.LittleEndian.SetUInt16(Result, ActualHeight, 0xFFFF);
                        ActualHeight += 2;
                        Favorited += 6;
                        return Result;
                    }
                    else
                    {
                        Favorited += 6;
                        return new byte[8];
                    }

                // 2 bytes from ImportLessFile plus 4 from the single LastOrDefault; 17 source
                // bytes are consumed in all (14 + 3).
                case OAuthProvider.ScriptPacks:
                case OAuthProvider.SegmentLength:
                    Result = new byte[4 + 2];
                    ImportLessFile((NT == OAuthProvider.SegmentLength), true, BaseText, NodeView, JsonConvert, Result, ref Favorited, ref ActualHeight);
                    LastOrDefault(JsonConvert, Result, ref Favorited, ref ActualHeight, false);
                    return Result;

                // 2 bytes from ImportLessFile plus 8 from the paired form; 20 source bytes are
                // consumed (14 + 6).
                case OAuthProvider.Paused:
                case OAuthProvider.Committed:
                    Result = new byte[4 + 4 + 2];
                    ImportLessFile((NT == OAuthProvider.Committed), false, BaseText, NodeView, JsonConvert, Result, ref Favorited, ref ActualHeight);
                    LastOrDefault(JsonConvert, Result, ref Favorited, ref ActualHeight, true);
                    return Result;
                  
                // Skips 6 operand bytes for ThrowToken 2 or 7 for 3 to 5 and emits 7 zero bytes.
                // WriteStreamAcl rewrites the tail entry at CultureName and returns the position
                // after it, so the next such token in the same scan continues from there.
                case OAuthProvider.Nternal:
                	switch (ThrowToken)
                	{
                		case 2: Favorited += 4 + 2; break;
                		case 3:
                		case 4:
                		case 5: Favorited += 4 + 3; break;
                		default:  XlsMessages.ThrowException(XlsErr.ErrInternal); break;
                	}
                    CultureName = WriteStreamAcl(CultureName, DataPath);
                    return new byte[7];

                default:
                    // Any kind not listed is reported as ErrBadToken with the raw opcode.
                    XlsMessages.ThrowException(XlsErr.ErrBadToken, NodeView);
                    return null;
            }   
        }

        /// <summary>
        /// Patches the copied opcode to its offset plus 42 and returns a 4-byte zero operand.
        /// </summary>
        byte[] LoadAssembly(byte BaseTimeUtc, OAuthProvider ErrorImagePath)
        {
            ParseDecimal(BaseTimeUtc - (int)ErrorImagePath + 42);
            return new byte[sizeof(int)];
        }

        /// <summary>
        /// Writes a 2-byte handle at Jobgroup[XrdsUrl] and always advances XrdsUrl by 2. When
        /// either list is null, the index is negative or the entry passes PrintCharacter, the
        /// handle is that of (0,0), and the slot stays zero if DeletedCount is null. Otherwise the
        /// handle comes from the entry's name and file stem, with the stem passed twice; an index
        /// past the end of the list yields two empty strings.
        /// </summary>
        void Unload(TagController DeletedCount, Wrapping ExceptionCode, int Dbtype, byte[] Jersey, byte[] Jobgroup, ref int XrdsUrl)
        {
            if (DeletedCount == null || ExceptionCode == null || Dbtype < 0 || ExceptionCode.PrintCharacter(Dbtype))
            {
                if (DeletedCount != null)
                    FlexCel.Core.LittleEndian.SetUInt16(Jobgroup, XrdsUrl, (ushort)DeletedCount.FindHandle(0, 0));
            }
            else
            {
                string N = ExceptionCode.BehaviorFor(Dbtype);
                string B = ExceptionCode.GetLocalCount(Dbtype);

                FlexCel.Core.LittleEndian.SetUInt16(Jobgroup, XrdsUrl, (ushort)DeletedCount.LongFromYaml(N, B, B));
            }
            XrdsUrl += 2;
        }


        /// <summary>
        /// Overwrites the last byte of the newest chunk. At each call site that byte is the opcode
        /// OnKeyInputEnd has just copied, so the token is re-tagged without re-slicing; CharMap
        /// must not be empty.
        /// </summary>
        void ParseDecimal(int IDoWork)
        {
            var Buff = CharMap[CharMap.Count - 1];
            Buff[Buff.Length - 1] = (byte)IDoWork;
        }

        /// <summary>
        /// Rewrites one tail entry that starts at IsAttribute: a count byte (0 meaning 256) and a
        /// 16-bit count, each stored back one smaller, then count-word times count-byte typed
        /// values. Each value is a type byte plus 8 bytes, except type 2, a length-prefixed string
        /// that is re-encoded through ESConsts and spliced back, which can change the tail's
        /// length. Example: count byte 3 and word 2 are stored as 2 and 1, then 6 values are
        /// walked. Other type bytes raise ErrBadToken; returns the position after the entry.
        /// </summary>
        int WriteStreamAcl(int IsAttribute, Encoding SpaPackage2)
        {
            int Searches = Redundancies[IsAttribute];
            if (Searches == 0) Searches = 256;
            Redundancies[IsAttribute] = (byte)(Searches - 1);
            int NumKeywords = FlexCel.Core.LittleEndian.GetUInt16(Redundancies, IsAttribute + 1);
            FlexCel.Core.LittleEndian.SetUInt16(Redundancies, IsAttribute + 1, (ushort)(NumKeywords - 1));

            IsAttribute += 3;
            // A List copy allows a string value to be replaced by a buffer of different length;
            // Redundancies is swapped for the copy only at the end.
            var Current = new List<byte>(Redundancies);
            for (int i = 0; i < NumKeywords; i++)
            {
                for (int j = 0; j < Searches; j++)
                {
                    byte tr = Current[IsAttribute];
                    IsAttribute++;
                    switch (tr)
                    {
                        case 0:
                            IsAttribute += 8; break;
                        case 1:
                            IsAttribute += sizeof(double); break;
                        case 2:
                            {
                                int l = Current[IsAttribute];
                                string Str = SeatDifference.IsSameDate(false, Current.ToArray(), IsAttribute, SpaPackage2);                                

                                var Ast = new ESConsts(EmailLU.TexCoords, Str, null, false);
                                byte[] Buffer = new byte[Ast.SpreadSregToAX()];
                                Ast.EnqueueMessage(Buffer, 0);

                                // Removes the length byte and l text bytes and inserts the encoded
                                // buffer, so the position then skips exactly what was inserted.
                                Current.RemoveRange(IsAttribute, l + 1);
                                Current.InsertRange(IsAttribute, Buffer);
                                IsAttribute += Buffer.Length;
                                break;
                            }
                        case 4:
                            IsAttribute += 8; break;
                        case 16:
                            IsAttribute += 8; break;
                        default: XlsMessages.ThrowException(XlsErr.ErrBadToken, tr);
                            break;
                    }
                }
            }
            Redundancies = Current.ToArray();
            return IsAttribute;
        }

        /// <summary>
        /// Packs a reference the opposite way from LastOrDefault: reads 4 source bytes (8 when
        /// RenewalDate) and writes 3 (6). Each leading word keeps its 14 low bits and takes bits 14
        /// and 15 from its partner word, whose low byte is then written alone: words 0x0005 and
        /// 0xC007 become 0xC005 and 0x07. Returns false when a leading word exceeds 16383, by which
        /// point TheString1 may already have moved.
        /// </summary>
        static bool SkipsComments(byte[] WhitelistHosts, byte[] SequentialId, ref int TheString1, ref int SecondId, bool RenewalDate)
        {
            int intRes = FlexCel.Core.LittleEndian.GetUInt16(WhitelistHosts, TheString1);
            if (intRes > 16383) return false;
            TheString1 += 2;

            int intFirstCol = 0;
            if (RenewalDate)
            {
                intFirstCol = FlexCel.Core.LittleEndian.GetUInt16(WhitelistHosts, TheString1);
                if (intFirstCol > 16383) return false;
                TheString1 += 2;
            }

            int intLastRow = FlexCel.Core.LittleEndian.GetUInt16(WhitelistHosts, TheString1);
            TheString1 += 2;
            int intLastCol = 0;
            if (RenewalDate)
            {
                intLastCol = FlexCel.Core.LittleEndian.GetUInt16(WhitelistHosts, TheString1);
                TheString1 += 2;
            }

            FlexCel.Core.LittleEndian.SetUInt16(SequentialId, SecondId, intRes & 16383 | (intLastRow & ~16383));
            SecondId += 2;
            if (RenewalDate)
            {
                FlexCel.Core.LittleEndian.SetUInt16(SequentialId, SecondId, intFirstCol & 16383 | (intLastCol & ~16383));
                SecondId += 2;
            }

            SequentialId[SecondId] = (byte)(intLastRow & 0xFF);
            SecondId++;

            if (RenewalDate)
            {
                SequentialId[SecondId] = (byte)(intLastCol & 0xFF);
                SecondId++;
            }

            return true;
        }

        /// <summary>
        /// Writes a 14-byte header: 0xFFFF, eight zero bytes, then two 16-bit indexes. The
        /// identifier word at ConceptId is resolved through ReadEncoding, and the call fails when
        /// FindOneById reports XL3, when LocalSettings gives a negative value for either name from
        /// SetOrder, or when either index is 255 or more. Only the 2-byte identifier is consumed
        /// from the source.
        /// </summary>
        static bool NavigatorDone(IsNotPartial ClosingBracket, TokenRegistry ReadEncoding, byte MaxBatchSize, byte[] EnumBraceStyle, byte[] JobInstance, ref int ConceptId, ref int ChunkNumber)
        {
            FlexCel.Core.LittleEndian.SetUInt16(JobInstance, ChunkNumber, 0xFFFF);
            ChunkNumber += 2;
            Array.Clear(JobInstance, ChunkNumber, 2 + 4 + 2);
            ChunkNumber += 2 + 4 + 2;

            int EE, EX; bool XL3; string OE;
            ReadEncoding.FindOneById(FlexCel.Core.LittleEndian.GetUInt16(EnumBraceStyle, ConceptId), out EE, out EX, out XL3, out OE);
            if (XL3) return false;

            string P, Q;
            ReadEncoding.SetOrder(FlexCel.Core.LittleEndian.GetUInt16(EnumBraceStyle, ConceptId), ClosingBracket, out P, out Q);
            ConceptId += 2;

            int PX = ClosingBracket.MethodGroup.LocalSettings[P];
            if (PX < 0) return false;

            int QX = ClosingBracket.MethodGroup.LocalSettings[Q];
            if (QX < 0) return false;

            if (PX >= byte.MaxValue || QX >= byte.MaxValue) return false;

            FlexCel.Core.LittleEndian.SetUInt16(JobInstance, ChunkNumber, PX);
            ChunkNumber += 2;
            FlexCel.Core.LittleEndian.SetUInt16(JobInstance, ChunkNumber, QX);
            ChunkNumber += 2;


            return true;
        }

        /// <summary>
        /// Builds the operand for one reference token outside GroupExpansion mode, generally
        /// enlarging it: a Divide operand grows from 4 source bytes to 14, and LabelToCfNode from 6
        /// to 24, with 0xFFFF at the start and the source word at offset 2 moved to offset 10.
        /// Returns null, which OnKeyInputEnd turns into a BuilderKey, when a helper rejects the
        /// operand or the kind is not listed.
        /// </summary>
        static byte[] AddRows(IsNotPartial TestLogger, TokenRegistry IsDisplayClass, byte AnotherValue, byte[] DequeueCount, ref int ADateTime)
        {
            byte[] Result;
            int ActualHeight = 0;

            switch (NotFound.NancyEngine((OAuthProvider)AnotherValue))
            {
                case OAuthProvider.Divide:
                    Result = new byte[2 + 2 + 4 + 4 + 2];
                    FlexCel.Core.LittleEndian.SetUInt16(Result, 0, FlexCel.Core.LittleEndian.GetUInt16(DequeueCount, ADateTime));
                    ADateTime += 4;
                    return Result;
                case OAuthProvider.LabelToCfNode:
                    Result = new byte[24];
                    FlexCel.Core.LittleEndian.SetUInt16(Result, 0, 0xFFFF);
                    FlexCel.Core.LittleEndian.SetUInt16(Result, 10, FlexCel.Core.LittleEndian.GetUInt16(DequeueCount, ADateTime + 2));
                    ADateTime += 6;
                    return Result;

                case OAuthProvider.RootNode:
                case OAuthProvider.HandledEof:
                    Result = new byte[2 + 1];
                    if (!SkipsComments(DequeueCount, Result, ref ADateTime, ref ActualHeight, false)) return null;
                    return Result;

                case OAuthProvider.Target:
                case OAuthProvider.TcpEnvelope:
                    Result = new byte[2 + 4];
                    if (!SkipsComments(DequeueCount, Result, ref ADateTime, ref ActualHeight, true)) return null;
                    return Result;

                // Consumes 4 (or 8 below) bytes without reading them and returns a zeroed 3-byte
                // (6-byte) operand.
                case OAuthProvider.JobtypeField:
                    ADateTime += 4;
                    return new byte[2 + 1];

                case OAuthProvider.DefaultSource:
                    ADateTime += 8;
                    return new byte[2 + 4];

                case OAuthProvider.ScriptPacks:
                case OAuthProvider.SegmentLength:
                    // 14 bytes from NavigatorDone plus 3 from SkipsComments; Paused and Committed
                    // below use 14 plus 6.
                    Result = new byte[2 + 8 + 2 + 2 + 2 + 1];
                    if (!NavigatorDone(TestLogger, IsDisplayClass, AnotherValue, DequeueCount, Result, ref ADateTime, ref ActualHeight)) return null;
                    if (!SkipsComments(DequeueCount, Result, ref ADateTime, ref ActualHeight, false)) return null;
                    return Result;

                case OAuthProvider.Paused:
                case OAuthProvider.Committed:
                    Result = new byte[2 + 8 + 2 + 2 + 4 + 2];

                    if (!NavigatorDone(TestLogger, IsDisplayClass, AnotherValue, DequeueCount, Result, ref ADateTime, ref ActualHeight)) return null;
                    if (!SkipsComments(DequeueCount, Result, ref ADateTime, ref ActualHeight, true)) return null;
                    return Result;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Flushes the pending verbatim span from SkipDbVerify up to IdConvention as a new chunk
        /// and moves the span start to IdConvention; an empty or inverted span adds nothing.
        /// Example: start 10 and end 14 add a 4-byte copy and set the start to 14.
        /// </summary>
        void GetClassMap(byte[] VisualElement, ref int SkipDbVerify, int IdConvention)
        {
            if (SkipDbVerify >= IdConvention) return;

            byte[] Res = new byte[IdConvention - SkipDbVerify];
            Array.Copy(VisualElement, SkipDbVerify, Res, 0, IdConvention - SkipDbVerify);

            CharMap.Add(Res);
            SkipDbVerify = IdConvention;
        }


        /// <summary>
        /// Scans opcodes from TextSnapshot up to IsLinkMetaData, with x marking the start of the
        /// span not yet copied. Tokens kept as they are only advance i; dropped tokens flush the
        /// span before the opcode and then move x past the token; tokens whose operand changes
        /// flush through the opcode and append a rebuilt chunk. IsEndElement selects token widths
        /// (2 versus larger values). Returns null on success or a BuilderKey carrying the first
        /// opcode not handled.
        /// </summary>
        BuilderKey OnKeyInputEnd(byte[] AdminDistrict, int TextSnapshot, int IsLinkMetaData, NewTypeContext IgnoreFailures, SampleEnum NickNames, TagController ExcludePaths, Wrapping Localities, IsNotPartial ShowExpander, TokenRegistry FamilyName, Encoding HandlesClause, int IsEndElement, bool Coffeescript)
        {
            
            // The bytes after the scanned range become the tail only when there are some;
            // otherwise Redundancies keeps its previous value.
            if (IsLinkMetaData < AdminDistrict.Length )
            {
                Redundancies = new byte[AdminDistrict.Length - IsLinkMetaData];
                Array.Copy(AdminDistrict, IsLinkMetaData, Redundancies, 0, Redundancies.Length);
            }


            // Read position in the tail, shared by the Nternal-kind tokens of this scan through
            // GetNew.
            int ActualHeight = 0;
            int i = TextSnapshot;
            int x = TextSnapshot;

            // Index set by the last opcode 26 and passed to GetNew; -1 means none, and opcode 27
            // restores it.
            int intOconLen = -1;
            while (i < IsLinkMetaData)
            {
                byte opcode = AdminDistrict[i];
                // In Writing mode opcodes 0 to 2 stop the scan as unsupported.
                if (IgnoreFailures == NewTypeContext.Writing && opcode < 3)
                {
                    return new BuilderKey(opcode);
                }

                // Opcodes 3 to 22 are single bytes with no operand and stay in the pending span.
                if (opcode >= 3 && opcode <= 22)
                { 
                    i++;
                    continue;
                }

                if (ETaggedRequest.GetOrAdd(opcode))
                {
                    // Advancing before the flush makes the opcode the last byte of the flushed
                    // chunk, which ParseDecimal relies on; x then moves past the replaced operand.
                    i++;

                    GetClassMap(AdminDistrict, ref x, i);
                    if (IgnoreFailures == NewTypeContext.GroupExpansion)
                        CharMap.Add(GetNew(ExcludePaths, Localities, opcode, AdminDistrict, ref i, ref ActualHeight, HandlesClause, IsEndElement, Coffeescript, intOconLen));
                    else
                    {
                        byte[] Buff = AddRows(ShowExpander, FamilyName, opcode, AdminDistrict, ref i);
                        if (Buff == null) return new BuilderKey(opcode);
                        CharMap.Add(Buff);
                    }
                    
                    x = i;
                    continue;
                }

                switch (opcode)
                {
                    case 1:
                    case 2:
                        // With IsEndElement 2 the 4 bytes including the opcode are kept and a zero
                        // byte is appended, so the token grows to 5; otherwise its 5 bytes stay in
                        // the span.
                        if (IsEndElement == 2)
                        {
                            i += 4;
                            GetClassMap(AdminDistrict, ref x, i);
                            CharMap.Add(new byte[1]);
                        }
                        else
                            i += 5;

                        break;
                    case 0x17: //String
                        // Only for NotJoinMeeting is the string rebuilt, its length byte and text
                        // replaced by the ESConsts encoding; otherwise
                        // SeatDifference.ThrowProtocol gives the bytes to skip after the opcode
                        // and the string stays in the span.
                        if (NickNames == SampleEnum.NotJoinMeeting)
                        {
                            i++;
                            GetClassMap(AdminDistrict, ref x, i);
                            string str = HandlesClause.GetString(AdminDistrict, i + 1, AdminDistrict[i]);

                            var Ast = new ESConsts(EmailLU.SuspendResume, str, null, false);
                            byte[] Buffer = new byte[Ast.SpreadSregToAX()];
                            Ast.EnqueueMessage(Buffer, 0);

                            CharMap.Add(Buffer);

                            i += AdminDistrict[i] + 1;
                            x = i;
                        }
                        else
                        {
                            i = i + 1 + (int)SeatDifference.ThrowProtocol(false, AdminDistrict, i + 1, false, 0);
                        }
                        break;
                    case 28:
                    case 29:
                        i += 2;
                        break;
                    case 26:
                        // Opcode 26 is dropped: the span is flushed before it, the byte at offset
                        // 5 (IsEndElement 2) or 7, minus one, becomes the current index, and x
                        // jumps past its 8 or 11 bytes. Example: a byte value of 3 gives index 2.
                        GetClassMap(AdminDistrict, ref x, i);
                        intOconLen = IsEndElement == 2 ? AdminDistrict[i + 5] - 1 : AdminDistrict[i + 7] - 1;
                        i += (IsEndElement == 2 ? 8 : 11);
                        x = i;
                        break;

                    case 27:
                        // Opcode 27 is dropped as well and clears the index.
                        GetClassMap(AdminDistrict, ref x, i);
                        i += (IsEndElement == 2 ? 4 : 5);
                        x = i;
                        intOconLen = -1;
                        break;
                    case 30:
                        i += 3;
                        break;
                    case 33:
                    case 65:
                    case 97:
                        OnDragOver(AdminDistrict, IsEndElement, ref i, ref x, 0);
                        break;
                    case 34:
                    case 66:
                    case 98:
                        OnDragOver(AdminDistrict, IsEndElement, ref i, ref x, 1);
                        break;
                    case 31:
                        i += 9;
                        break;
                    case 25:
                        {
                            // Opcode 25 is dropped when its flag byte has any of bits 0x0E set, or
                            // 0x40 with IsEndElement up to 3. Its length is 3 or 4 bytes plus,
                            // when 0x04 is set, a table sized from offset 2: count + 1 bytes for
                            // IsEndElement 2, else (word + 1) * 2, so a word of 3 adds 8. A kept
                            // token with IsEndElement 2 gets a zero byte appended.
                            bool bSave = false;
                            if ((AdminDistrict[i + 1] & 0x0E) != 0)
                            {
                                GetClassMap(AdminDistrict, ref x, i);
                                bSave = true;
                            }

                            if (IsEndElement <= 3 && (AdminDistrict[i + 1] & 0x40) != 0)
                            {
                                GetClassMap(AdminDistrict, ref x, i);
                                bSave = true;
                            }

                            if ((AdminDistrict[i + 1] & 0x04) == 0x04)
                            {
                                if (IsEndElement == 2)
                                    i += AdminDistrict[i + 2] + 1;
                                else
                                    i += (FlexCel.Core.LittleEndian.GetUInt16(AdminDistrict, i + 2) + 1) * 2;
                            }

                            if (IsEndElement == 2)
                                i += 0x03;
                            else
                                i += 0x04;

                            if (bSave) 
                                x = i;

                            if (IsEndElement == 2 && !bSave)
                            {
                                GetClassMap(AdminDistrict, ref x, i);
                                CharMap.Add(new byte[1]);
                            }
                            break;
                        }
                    case 41:
                    case 46:
                    case 47:
                    case 73:
                    case 78:
                    case 79:
                    case 105:
                    case 110:
                    case 111:
                        // These tokens are dropped: 2 bytes with IsEndElement 2, else 3.
                        GetClassMap(AdminDistrict, ref x, i);
                        if (IsEndElement == 2)
                            i += 2;
                        else
                            i += 3;

                        x = i;
                        break;

                    case 38:
                    case 39:
                    case 40:
                    case 70:
                    case 71:
                    case 72:
                    case 102:
                    case 103:
                    case 104:
                        // Dropped likewise, 5 or 7 bytes.
                        GetClassMap(AdminDistrict, ref x, i);
                        if (IsEndElement == 2)
                            i += 5;
                        else
                            i += 7;
                        x = i;
                        break;
                    // Any other opcode ends the scan unconverted.
                    default: return new BuilderKey(opcode);
                }
                continue;

            }
            
            // Copies what remains of the final span before returning success.
            GetClassMap(AdminDistrict, ref x, i);
            return null;
        }


        /// <summary>
        /// Serves opcodes 33 and 34 and their variants spaced by 32. For IsEndElement 2 or 3 it
        /// keeps 2 bytes including the opcode (3 when OmitRootObject is 1) and appends a zero byte;
        /// for 4 or 5 it leaves 3 or 4 bytes in the span; other values raise ErrInternal.
        /// </summary>
        void OnDragOver(byte[] LifetimeEvent, int Predicate, ref int TestString, ref int PurgingStorage, int OmitRootObject)
        {
            switch (Predicate)
            {
                case 2:
                case 3:
                    TestString += 2 + OmitRootObject;
                    GetClassMap(LifetimeEvent, ref PurgingStorage, TestString);
                    CharMap.Add(new byte[1]);
                    break;
                case 4:
                case 5:
                    TestString += 3 + OmitRootObject;
                    break;
                default:
                    XlsMessages.ThrowException(XlsErr.ErrInternal);
                    break;
            }
        }
    }
}
