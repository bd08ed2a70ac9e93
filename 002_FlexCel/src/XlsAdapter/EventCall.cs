/*
 * Rewrites a byte stream of formula tokens from one layout to another and keeps the result as a
 * list of byte chunks plus a trailing byte array. AddBlob walks the tokens between a start and an
 * end offset. It copies unchanged runs as chunks through ReadFileLines, drops some tokens, pads
 * others with a zero byte, and replaces tokens that carry reference payloads with arrays built by
 * GetCacheList or FindKey. Bytes past the end offset go to ChildSections, where ForUpdate rewrites
 * array records in place. After AddBlob has run, UpVotes gives the total size and WithAnnotation
 * copies the chunks and then ChildSections into a destination buffer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Represent an internal excel structure used to save formulas in binary format.
	/// </summary>
	internal class EventCall
	{
		/// <summary>
		/// Output chunks in the order they are written out; unchanged runs of the input and
		/// converted token payloads alternate here. ProcessBundles edits the last byte of the
		/// newest chunk, so the token byte must be the last thing appended before a payload is
		/// built. Chunks are only ever added in this class, never removed.
		/// </summary>
		private readonly List<byte[]> LeftMargins;

		#region Variables


		/// <summary>
		/// Bytes that follow the token area of the input. AddBlob replaces this array when there
		/// are such bytes, ForUpdate edits and may resize it, and WithAnnotation writes it after
		/// all chunks.
		/// </summary>
		private byte[] ChildSections;



		#endregion

		#region Constructors
		internal EventCall()
		{
			LeftMargins = new List<byte[]>();
            // AddBlob keeps this value when the input has no bytes past its end offset, which is
            // the case for IsDayExcluded.
            ChildSections = FlexCel.Core.RealTimer.TestUpload<byte>();
		}
		#endregion

        #region FormulaIO

        /// <summary>
        /// Expands a reference from the compact form that PrintHashCode writes. It reads a row
        /// value whose top two bits are flags, an optional second row, then a one-byte column and
        /// an optional second column. It writes each row without its flags, followed by column byte
        /// and flag byte pairs. Input advances 3 bytes (6 with InputBuilders) and output 4 (8).
        /// </summary>
        private static void FindNextTool(byte[] AllPlans, byte[] ViewportHeight, ref int CurrentHeader, ref int SQLite, bool InputBuilders)
        {
            int ii = AllPlans.DestroyCore(CurrentHeader);
            int jj = 0;

            // Only the low 14 bits are kept as the row; e.g. ii = 0xC005 writes 0x0005 here and
            // later the flag byte 0xC0.
            ViewportHeight.SetMaxDistance(SQLite, ii & 0x3FFF);
            SQLite += 2;
            CurrentHeader += 2;

            if (InputBuilders)
            {
                jj = AllPlans.DestroyCore(CurrentHeader);
                int size = jj & 0x3FFF;
                // A second row of 0x3FFF is widened to 0xFFFF unless FlxConsts.VirtualSize is set;
                // the first row gets no such widening.
                if (size == 0x3FFF && !FlxConsts.VirtualSize) size = 0xFFFF;
                ViewportHeight.SetMaxDistance(SQLite, size);
                SQLite += 2;
                CurrentHeader += 2;
            }

            // The column is copied as one byte. The flag byte that follows holds bits 14 and 15 of
            // the row value, shifted down to bits 6 and 7.
            ViewportHeight[SQLite] = AllPlans[CurrentHeader];
            SQLite++;
            CurrentHeader++;

            ViewportHeight[SQLite] = (byte)((ii >> 8) & 0xC0);
            SQLite++;

            if (InputBuilders)
            {
                ViewportHeight[SQLite] = AllPlans[CurrentHeader];
                SQLite++;
                CurrentHeader++;

                ViewportHeight[SQLite] = (byte)((jj >> 8) & 0xC0);
                SQLite++;
            }
        }

        /// <summary>
        /// Handles the sheet part of a payload for the HeapList, Navigator, DataSet and NoEdit
        /// tokens; either branch consumes 14 input bytes and emits 2 output bytes. When the value
        /// at SubjectFormat, read as a signed short, is zero or positive, the 2 output bytes stay
        /// zero, and unless Privacy is set the token byte is rewritten to MaxRecursions + 2. When
        /// it is negative, the two values at offsets 10 and 12 go through Counter7.WriteMinKey and
        /// the result is written.
        /// </summary>
        private void CanSerialize(bool Privacy, bool AdjustDuration, TimeConverter Counter7, byte MaxRecursions, byte[] ExtentHeight, byte[] SpaPackage1, ref int SubjectFormat, ref int IsAccepted)
        {
            // The cast turns values from 0x8000 upward negative; e.g. 0xFFFF reads as -1 and takes
            // the WriteMinKey branch.
            if ((short)ExtentHeight.DestroyCore(SubjectFormat) >= 0)
            {
                if (!Privacy)
                {
                    if (AdjustDuration)
                    {
                        // Both branches add 2 to the token byte already written to the output.
                        ProcessBundles(MaxRecursions + 2);
                    }
                    else
                    {
                        ProcessBundles(MaxRecursions + 2);
                    }
                }
                SubjectFormat += 14;
                IsAccepted += 2;
            }
            else
            {
                SubjectFormat += 10;
                SpaPackage1.SetMaxDistance(IsAccepted, Counter7.WriteMinKey(ExtentHeight.DestroyCore(SubjectFormat), ExtentHeight.DestroyCore(SubjectFormat + 2)));
                SubjectFormat += 4;
                IsAccepted += 2;
            }
        }



        /// <summary>
        /// Builds the replacement payload for one reference token, in the direction opposite to
        /// FindKey. It reads from Whatever at ContextColumn, advances ContextColumn past the
        /// consumed bytes, and returns a new array whose size depends on the token kind and on
        /// whether a sheet prefix is needed. A prefix is added when HasChildNodes is set or
        /// LastStatus is an index rather than -1; ProcessBundles then also rewrites the token byte
        /// already in LeftMargins. For Project tokens, AssertUser is the read position in
        /// ChildSections and is moved on by ForUpdate.
        /// </summary>
        private byte[] GetCacheList(TimeConverter CanonicalName, SomeClass Timezone, byte TestStreamName, byte[] Whatever, ref int ContextColumn, ref int AssertUser, Encoding NickNames, int ViewType, bool HasChildNodes, int LastStatus)
        {
            byte[] result;

            int n = 0;

            // The difference between the token byte and the value TryPeek returns is kept whenever
            // the token is rewritten below. E.g. a difference of 0x20 becomes 0x20 + 0x39 = 0x59
            // for GotoStatements.
            SortHelpers sortKey = CheckIdWindow.TryPeek((SortHelpers)TestStreamName);
            switch (sortKey)
            {
                case SortHelpers.GotoStatements:
                    // Without an index, only the value at ContextColumn is kept, in a 4-byte
                    // payload. With one, the 6-byte form with WriteMinKey(0, 0) is used only when
                    // SimpleEdit3 is false and RightsFor is true; every other case falls back to
                    // the 4 zero bytes from AddConverter.
                    if (LastStatus >= 0)
                    {
                        if (Timezone != null && CanonicalName != null && !Timezone.SimpleEdit3(LastStatus))
                        {
                            if (Timezone.RightsFor(LastStatus))
                            {
                                ProcessBundles(TestStreamName - (int)sortKey + 0x39);
                                result = new byte[6];
                                result.SetMaxDistance(0, CanonicalName.WriteMinKey(0, 0));
                                result.SetMaxDistance(2, Whatever.DestroyCore(ContextColumn));
                            }
                            else
                            {
                                result = new byte[4];
                                result = AddConverter(TestStreamName, sortKey);
                            }
                        }
                        else
                        {
                            result = AddConverter(TestStreamName, sortKey);
                        }
                    }
                    else
                    {
                        result = new byte[4];
                        result.SetMaxDistance(0, Whatever.DestroyCore(ContextColumn));
                    }
                    // The bytes consumed depend on ViewType: 2 reads 7, 3 and 4 read 10, and 5
                    // reads 14. The 14 match what FindKey writes for this token, and any other
                    // ViewType is an internal error.
                    switch (ViewType)
                    {
                        case 2:
                            ContextColumn += 7;
                            break;
                        case 3:
                        case 4:
                            ContextColumn += 10;
                            break;
                        case 5:
                            ContextColumn += 14;
                            break;
                        default:
                            XlsMessages.ThrowException(XlsErr.ErrInternal);
                            break;
                    }

                    return result;



                // Consumes 24 bytes and keeps only the value at offset 10, placed at offset 2 of a
                // 6-byte payload; FindKey does the reverse, 6 bytes in and 24 out.
                case SortHelpers.TextWithId:
                    result = new byte[6];
                    result.SetMaxDistance(2, Whatever.DestroyCore(ContextColumn + 10));
                    ContextColumn += 24;
                    return result;

                // With a prefix, the payload is 2 bytes from EnsureValue plus 4 from FindNextTool,
                // so 6 in total; without it, only the 4 bytes. Either way 3 input bytes are
                // consumed.
                case SortHelpers.Indent:
                case SortHelpers.TimezoneEvent:
                    if (HasChildNodes || LastStatus >= 0)
                    {
                        ProcessBundles(TestStreamName - (int)sortKey + 0x3a);
                        result = new byte[6];
                        EnsureValue(CanonicalName, Timezone, LastStatus, Whatever, result, ref n);
                        FindNextTool(Whatever, result, ref ContextColumn, ref n, false);
                        return result;
                    }
                    result = new byte[4];
                    FindNextTool(Whatever, result, ref ContextColumn, ref n, false);
                    return result;

                case SortHelpers.InTransit:
                case SortHelpers.IsDBNullMethod:
                    // Same shape for a range: 2 + 8 = 10 bytes with a prefix, 8 without, consuming
                    // 6 input bytes.
                    if (HasChildNodes || LastStatus >= 0)
                    {
                        ProcessBundles(TestStreamName - (int)sortKey + 0x3b);
                        result = new byte[10];
                        EnsureValue(CanonicalName, Timezone, LastStatus, Whatever, result, ref n);
                        FindNextTool(Whatever, result, ref ContextColumn, ref n, true);
                        return result;
                    }
                    result = new byte[8];
                    FindNextTool(Whatever, result, ref ContextColumn, ref n, true);
                    return result;

                case SortHelpers.SetterCache:
                    // Nothing is read for the payload. 3 input bytes are skipped, and the result
                    // is all zero apart from 0xFFFF in the prefix.
                    if (HasChildNodes || LastStatus >= 0)
                    {
                        ProcessBundles(TestStreamName - (int)sortKey + 0x3C);
                        result = new byte[6];
                        result.SetMaxDistance(n, 0xFFFF);
                        n += 2;
                        ContextColumn += 3;
                        return result;
                    }
                    ContextColumn += 3;
                    result = new byte[4];
                    return result;

                case SortHelpers.BufferIndex:
                    // Range form of the case above: 6 input bytes are skipped and the result is 10
                    // or 8 bytes.
                    if (HasChildNodes || LastStatus >= 0)
                    {
                        ProcessBundles(TestStreamName - (int)sortKey + 0x3D);
                        result = new byte[10];
                        result.SetMaxDistance(n, 0xFFFF);
                        n += 2;
                        ContextColumn += 6;
                        return result;
                    }
                    ContextColumn += 6;
                    result = new byte[8];
                    return result;

                // CanSerialize consumes 14 bytes and writes 2, then FindNextTool consumes 3 and
                // writes 4, so 17 bytes go in and 6 come out; FindKey builds exactly 17 bytes for
                // this token.
                case SortHelpers.HeapList:
                    result = new byte[6];
                    CanSerialize(true, true, CanonicalName, TestStreamName, Whatever, result, ref ContextColumn, ref n);
                    FindNextTool(Whatever, result, ref ContextColumn, ref n, false);
                    return result;

                // Differs from HeapList only in letting CanSerialize rewrite the token byte.
                case SortHelpers.Navigator:
                    result = new byte[6];
                    CanSerialize(false, true, CanonicalName, TestStreamName, Whatever, result, ref ContextColumn, ref n);
                    FindNextTool(Whatever, result, ref ContextColumn, ref n, false);
                    return result;
                    
                // Range form: 14 + 6 = 20 bytes in and 2 + 8 = 10 out, matching the 20-byte array
                // FindKey builds.
                case SortHelpers.DataSet:
                    result = new byte[10];
                    CanSerialize(true, false, CanonicalName, TestStreamName, Whatever, result, ref ContextColumn, ref n);
                    FindNextTool(Whatever, result, ref ContextColumn, ref n, true);
                    return result;

                case SortHelpers.NoEdit:
                    result = new byte[10];
                    CanSerialize(false, false, CanonicalName, TestStreamName, Whatever, result, ref ContextColumn, ref n);
                    FindNextTool(Whatever, result, ref ContextColumn, ref n, true);
                    return result;

                // The payload becomes 7 zero bytes. The array values for this token are updated in
                // ChildSections through ForUpdate, which moves AssertUser to the next record
                // there.
                case SortHelpers.Project:
                    switch (ViewType)
                    {
                        case 2:
                            ContextColumn += 6;
                            break;

                        case 3:
                        case 4:
                        case 5:
                            ContextColumn += 7;
                            break;

                        default:
                            XlsMessages.ThrowException(XlsErr.ErrInternal);
                            break;
                    }
                    AssertUser = ForUpdate(AssertUser, NickNames);
                    return new byte[7];

                default:
                    XlsMessages.ThrowException(XlsErr.ErrBadToken, TestStreamName); //unhandled operator token was found.
                    return null;
            }
        }

        

        /// <summary>
        /// Rewrites the token byte with base 0x2a and returns a 4-byte zero payload; GetCacheList
        /// uses it for GotoStatements tokens whose index is not resolved.
        /// </summary>
        private byte[] AddConverter(byte IsNonUserCode, SortHelpers DeleteRole)
        {
            ProcessBundles(IsNonUserCode - (int)DeleteRole + 0x2a);
            return new byte[4];
        }

        /// <summary>
        /// Writes the 2-byte prefix at IsOperator and moves IsOperator on by 2. The prefix is
        /// WriteMinKey(0, 0) when an input is missing, MinVersion is negative or RightsFor holds;
        /// otherwise it is RenderBody over Parses(MinVersion) and Input5(MinVersion), the latter
        /// passed twice.
        /// </summary>
        private void EnsureValue(TimeConverter IsConfigurable, SomeClass IsReusable, int MinVersion, byte[] OAuthTokens, byte[] CountryType, ref int IsOperator)
        {
            if (IsConfigurable == null || IsReusable == null || MinVersion < 0 || IsReusable.RightsFor(MinVersion))
            {
                CountryType.SetMaxDistance(IsOperator, IsConfigurable.WriteMinKey(0,0));
            }
            else
            {
                CountryType.SetMaxDistance(IsOperator, IsConfigurable.RenderBody(IsReusable.Parses(MinVersion), IsReusable.Input5(MinVersion), IsReusable.Input5(MinVersion)));
            }

            IsOperator += 2;
        }

        /// <summary>
        /// Overwrites the last byte of the newest chunk, which AddBlob leaves as the token byte
        /// just before a payload is built, so LeftMargins must hold a non-empty chunk. The cast is
        /// checked, so a value outside 0 to 255 throws OverflowException instead of wrapping.
        /// </summary>
        private void ProcessBundles(int OptionValue)
        {
            byte[] last = LeftMargins[LeftMargins.Count - 1];
            checked
            {
                last[last.Length - 1] = (byte)(OptionValue);
            }
        }

        /// <summary>
        /// Rewrites one array record in ChildSections starting at QuotedValue and returns the
        /// offset just past it. The record starts with a one-byte column count, where 0 means 256,
        /// and a two-byte row count; both are stored back one lower, e.g. 3 becomes 2 and 0 becomes
        /// 255. Each of the rows × columns entries starts with a type byte. Types 0, 1, 4 and 0x10
        /// are skipped with 8 data bytes, and type 2 is a length-prefixed string that is re-encoded
        /// and may change size.
        /// </summary>
        private int ForUpdate(int QuotedValue, Encoding AInteger)
        {
            int count = ChildSections[QuotedValue];
            if (count == 0) count = 256;
            ChildSections[QuotedValue] = (byte)(count - 1);
            int arrayCount = ChildSections.DestroyCore(QuotedValue + 1);

            checked
            {
                ChildSections.SetMaxDistance(QuotedValue + 1, arrayCount - 1);
            }
            QuotedValue += 3;
            // The list is copied after the header bytes are stored back, so the lowered counts
            // survive when ChildSections is replaced from the list at the end.
            var ls = new List<byte>(ChildSections);

            for (int i = 0; i < arrayCount; i++)
            {
                for (int j = 0; j < count; j++)
	            {
                    byte C_Read = ls[QuotedValue];
                    QuotedValue++;
                    switch (C_Read)
                    {
                        case 0:
                            QuotedValue += 8;
                            break;

                        case 1:
                            QuotedValue += 8;
                            break;

                        case 2:
                            {
                                // a_len is the byte count of the old string. a_len + 1 bytes,
                                // including the length byte, are replaced by the encoded form, and
                                // the cursor moves past the new bytes so later offsets stay right
                                // in the resized list.
                                int a_len = ls[QuotedValue];
                                var room = new BatchSample(PdbScope.VboxInputSpin, HomeModule.GetFakeUser(false, ls.ToArray(), QuotedValue, AInteger), null, false);
                                byte[] insert = new byte[room.GetHandleType()];
                                room.IsSwitchMode(insert, 0);
                                ls.RemoveRange(QuotedValue, a_len + 1);
                                ls.InsertRange(QuotedValue, insert);
                                QuotedValue += insert.Length;
                            }
                            break;

                        case 4:
                            QuotedValue += 8;
                            break;

                        case 0x10:
                            QuotedValue += 8;
                            break;

                        default:
                            // Any other entry type stops the rewrite with ErrBadToken.
                            XlsMessages.ThrowException(XlsErr.ErrBadToken, C_Read);
                            break;
                    }
                }
            }

            // Offsets into ChildSections refer to this new array, which is why AddBlob passes seed
            // from one ForUpdate call to the next in order.
            ChildSections = ls.ToArray();
            return QuotedValue;
        }

        /// <summary>
        /// Compacts a reference. It reads a two-byte row, an optional second row, a two-byte column
        /// and an optional second column, then writes each row with the top two bits of its column
        /// folded in, followed by the low byte of each column. Input advances 4 bytes (8 with
        /// Reviews) and output 3 (6). E.g. row 5 with column 0xC003 gives 0xC005 and 0x03, while
        /// row 0x4000 returns false.
        /// </summary>
        private static bool PrintHashCode(byte[] Workspaces, byte[] ConferenceDao, ref int SslSettings, ref int LParToken, bool Reviews)
        {
            int row = Workspaces.DestroyCore(SslSettings);
            // On false the input offset may already have moved; FindKey then returns null and the
            // partial result is discarded.
            if (row > 0x3FFF) return false;
            SslSettings += 2;

            int row2 = 0;

            if (Reviews)
            {
                row2 = Workspaces.DestroyCore(SslSettings);
                if (row2 > 0x3FFF) return false;
                SslSettings += 2;
            }

            int col1 = Workspaces.DestroyCore(SslSettings);
            SslSettings += 2;

            int col2 = 0;

            if (Reviews)
            {
                col2 = Workspaces.DestroyCore(SslSettings);
                SslSettings += 2;
            }

            ConferenceDao.SetMaxDistance(LParToken, (row & 0x3FFF) | (col1 & 0xC000));
            LParToken += 2;

            if (Reviews)
            {
                ConferenceDao.SetMaxDistance(LParToken, (row2 & 0x3FFF) | (col2 & 0xC000));
                LParToken += 2;
            }


            ConferenceDao[LParToken] = (byte)(col1 & 0xFF);
            ++LParToken;

            if (Reviews)
            {
                ConferenceDao[LParToken] = (byte)(col2 & 0xFF);
                ++LParToken;
            }

            return true;
        }

        /// <summary>
        /// Writes the 14-byte sheet prefix for HeapList, Navigator, DataSet and NoEdit tokens:
        /// 0xFFFF, 8 zero bytes, then the indexes of the first and last sheet, each as a two-byte
        /// value. The two-byte value at WatermarkText is resolved through TrackingNumber into sheet
        /// names, which are looked up in CairoColor.LayoutName.ServicePath. It returns false for a
        /// relative reference, an unknown sheet, or an index of 0xff or more.
        /// </summary>
        private static bool SetMember(Model4 CairoColor, ValueResolver TrackingNumber, byte Millis, byte[] Checkout, byte[] OnceProperties, ref int WatermarkText, ref int TypExpression)
        {
            OnceProperties.SetMaxDistance(TypExpression, 0xFFFF); //3d Ref
            TypExpression += 2;
            Array.Clear(OnceProperties, TypExpression, 8);
            TypExpression += 8;


            string sheet1;
            // Only isRelative is used from this call; a relative reference returns false before
            // the input offset moves.
            TrackingNumber.TestSetFields(Checkout.DestroyCore(WatermarkText), out int row, out int col, out bool isRelative, out string sheetName);
            if (isRelative)
            {
                return false;
            }

            TrackingNumber.JobWasExecuted(Checkout.DestroyCore(WatermarkText), CairoColor, out sheet1, out string sheet2);
            WatermarkText += 2;

            int sheetIndex = CairoColor.LayoutName.ServicePath[sheet1];
            if (sheetIndex < 0)
                return false;

            int sheet2Index = CairoColor.LayoutName.ServicePath[sheet2];
            if (sheet2Index < 0)
                return false;

            // Indexes of 255 and up are rejected, so the byte casts below never truncate.
            if (sheetIndex >= 0xff || sheet2Index >= 0xff)
                return false;

            OnceProperties.SetMaxDistance(TypExpression, (byte)(sheetIndex));
            TypExpression += 2; //Sheet
            OnceProperties.SetMaxDistance(TypExpression, (byte)(sheet2Index));
            TypExpression += 2; //Sheet

            return true;
        }

        /// <summary>
        /// Finds a key to fix a 3D reference. Returns null if key is not found.
        /// </summary>
        private static byte[] FindKey(Model4 FullNames, ValueResolver NewEndTime, byte TypeArgument, byte[] Jobgroup, ref int LastExtentSize)
        {
            byte[] result;

            int n = 0;
            switch (CheckIdWindow.TryPeek((SortHelpers)TypeArgument))
            {
                // Keeps the value at the read position and pads it to 14 bytes, consuming 4 input
                // bytes; GetCacheList with ViewType 5 reads these 14 bytes back.
                case SortHelpers.GotoStatements:
                    result = new byte[14];
                    result.SetMaxDistance(0, Jobgroup.DestroyCore(LastExtentSize));
                    LastExtentSize += 4;
                    return result;

                case SortHelpers.TextWithId:
                    result = new byte[24];
                    result.SetMaxDistance(0, 0xFFFF);
                    result.SetMaxDistance(10, Jobgroup.DestroyCore(LastExtentSize + 2));
                    LastExtentSize += 6;
                    return result;

                case SortHelpers.Indent:
                case SortHelpers.TimezoneEvent:
                    // 4 input bytes become the 3 bytes from PrintHashCode, or null when a row is
                    // out of range.
                    result = new byte[3];
                    if (!PrintHashCode(Jobgroup, result, ref LastExtentSize, ref n, false)) return null;
                    return result;

                case SortHelpers.InTransit:
                case SortHelpers.IsDBNullMethod:
                    result = new byte[6];
                    if (!PrintHashCode(Jobgroup, result, ref LastExtentSize, ref n, true)) return null;
                    return result;

                case SortHelpers.SetterCache:
                    // Only the size changes: 4 input bytes become 3 zero bytes.
                    result = new byte[3];
                    LastExtentSize += 4;
                    return result;

                case SortHelpers.BufferIndex:
                    // 8 input bytes become 6 zero bytes.
                    result = new byte[6];
                    LastExtentSize += 8;
                    return result;

                case SortHelpers.HeapList:
                    {
                        // 17 bytes: SetMember writes 14 and PrintHashCode 3.
                        result = new byte[5 + 12];
                        if (!SetMember(FullNames, NewEndTime, TypeArgument, Jobgroup, result, ref LastExtentSize, ref n)) return null;
                        if (!PrintHashCode(Jobgroup, result, ref LastExtentSize, ref n, false)) return null;
                        return result;
                    }
                case SortHelpers.Navigator:
                    {
                        result = new byte[5 + 12];
                        if (!SetMember(FullNames, NewEndTime, TypeArgument, Jobgroup, result, ref LastExtentSize, ref n)) return null;
                        if (!PrintHashCode(Jobgroup, result, ref LastExtentSize, ref n, false)) return null;
                        return result;
                    }
                case SortHelpers.NoEdit:
                    {
                        // 20 bytes: SetMember writes 14 and the range form of PrintHashCode 6.
                        result = new byte[8 + 12];
                        if (!SetMember(FullNames, NewEndTime, TypeArgument, Jobgroup, result, ref LastExtentSize, ref n)) return null;
                        if (!PrintHashCode(Jobgroup, result, ref LastExtentSize, ref n, true)) return null;
                        return result;
                    }
                case SortHelpers.DataSet:
                    {
                        result = new byte[8 + 12];
                        if (!SetMember(FullNames, NewEndTime, TypeArgument, Jobgroup, result, ref LastExtentSize, ref n)) return null;
                        if (!PrintHashCode(Jobgroup, result, ref LastExtentSize, ref n, true)) return null;
                        return result;
                    }

                // Tokens without a case give null, which AddBlob returns as the unhandled token.
                default:
                    return null;
            }
        }
        #endregion



        /// <summary>
        /// Flushes the pending unchanged run. It copies AdjustTime from LocalVarToken up to, but
        /// not including, OperatorName into a new chunk and moves LocalVarToken to OperatorName. An
        /// empty or reversed range adds no chunk, so calling it again at the same position does
        /// nothing.
        /// </summary>
        private void ReadFileLines(byte[] AdjustTime, ref int LocalVarToken, int OperatorName)
        {
            if (LocalVarToken >= OperatorName) return;

            var objArray = new byte[OperatorName - LocalVarToken];

            Array.Copy(AdjustTime, LocalVarToken, objArray, 0, OperatorName - LocalVarToken);
            LeftMargins.Add(objArray);
            LocalVarToken = OperatorName;
        }

        /// <summary>
        /// Converts the token bytes of Multiply from AsLocalTime up to LoggerOrdinal. It returns
        /// null on success, or a Slink32 holding the first token it cannot handle. num2 is the read
        /// cursor and num3 the start of input not yet written. A token is kept by leaving num3
        /// behind it, dropped by flushing before it and then moving num3 past it, or padded by
        /// flushing and appending a zero byte. SmtpPassword selects the payload sizes, with 2
        /// giving the shorter forms, and Spaces chooses GetCacheList or FindKey for reference
        /// tokens.
        /// </summary>
        private Slink32 AddBlob(byte[] Multiply, int AsLocalTime, int LoggerOrdinal, AlignSym Spaces, ExpandCssUrls LuisResult, TimeConverter LuisActionType, SomeClass ActiveElements, Model4 Opener, ValueResolver ImportAction, Encoding PocoProperty, int SmtpPassword, bool SourceIds)
        {
            // Bytes past LoggerOrdinal become ChildSections. When there are none the earlier value
            // is kept, as with IsDayExcluded, which passes the full length.
            if (LoggerOrdinal < Multiply.Length)
            {
                ChildSections = new byte[Multiply.Length - LoggerOrdinal];
                Array.Copy(Multiply, LoggerOrdinal, ChildSections, 0, ChildSections.Length);
            }

            // seed is the read position inside ChildSections for Project tokens, carried from one
            // ForUpdate call to the next.
            int seed = 0;
            int num2 = AsLocalTime;
            int num3 = AsLocalTime;
            // num4 holds the index taken from the last 0x1a token, or -1 after a 0x1b token;
            // GetCacheList uses it to decide on a sheet prefix.
            int num4 = -1;
            while (num2 < LoggerOrdinal)
            {
                byte num5 = Multiply[num2];
                switch (num5)
                {
                    default:
                        // With DrawFrame, tokens 0 to 2 are returned at once instead of being
                        // converted.
                        if (Spaces == AlignSym.DrawFrame && num5 < 3) return new Slink32(num5);

                        // Tokens 3 to 0x16 carry no payload and stay in the pending run.
                        if (num5 >= 3 && num5 <= 0x16)
                        {
                            num2++;
                            break;
                        }
                        if (HoistedField.GetFieldGetter(num5))
                        {
                            // The cursor steps past the token byte before the flush, so the token
                            // ends the last chunk, where ProcessBundles can rewrite it.
                            num2++;
                            ReadFileLines(Multiply, ref num3, num2);
                            if (Spaces == AlignSym.VisitToken)
                            {
                                LeftMargins.Add(GetCacheList(LuisActionType, ActiveElements, num5, Multiply, ref num2, ref seed, PocoProperty, SmtpPassword, SourceIds, num4));
                            }
                            else
                            {
                                byte[] item = FindKey(Opener, ImportAction, num5, Multiply, ref num2);
                                if (item == null) return new Slink32(num5); //3d ref unfixed.

                                LeftMargins.Add(item);
                            }

                            // Setting num3 after the payload drops the original payload bytes;
                            // only the converted array stands for them.
                            num3 = num2;
                            break;
                        }
                        switch (num5)
                        {
                            case 1:
                            case 2:
                                {
                                    // In format 2 the payload is 3 bytes. After token plus payload
                                    // (4 bytes) are copied, a zero byte brings the total to the 5
                                    // bytes other formats span.
                                    if (SmtpPassword == 2)
                                    {
                                        num2 += 4;
                                        ReadFileLines(Multiply, ref num3, num2);
                                        LeftMargins.Add(new byte[1]); //invalid number
                                    }
                                    else
                                        num2 += 5;
                                    break;
                                }
                            case 0x17:
                                // The string is decoded with PocoProperty using the length byte
                                // after the token, then re-encoded through BatchSample. The new
                                // bytes replace the length byte and the text, while the token byte
                                // stays at the end of the flushed run.
                                if (LuisResult == ExpandCssUrls.SavedIdx)
                                {
                                    num2++;
                                    ReadFileLines(Multiply, ref num3, num2);

                                    string str = PocoProperty.GetString(Multiply, num2 + 1, Multiply[num2]);

                                    var str2 = new BatchSample(PdbScope.CreateAlways, str, null, false);
                                    byte[] buffer2 = new byte[str2.GetHandleType()];
                                    str2.IsSwitchMode(buffer2, 0);
                                    LeftMargins.Add(buffer2);
                                    num2 += Multiply[num2] + 1;
                                    num3 = num2;
                                }
                                else //skip
                                {
                                    // Otherwise the string is kept as is, and ConvertNodes gives
                                    // the size to skip after the token byte.
                                    num2 += 1 + (int)HomeModule.ConvertNodes(false, Multiply, num2 + 1, false, 0L);
                                }
                                break;

                            case 0x1c:
                            case 0x1d:
                                {
                                    num2 += 2;
                                    break;
                                }
                            case 0x1a:
                                {
                                    // Flushing before the token and setting num3 past it drops
                                    // this token and its 8 or 11 bytes from the output.
                                    ReadFileLines(Multiply, ref num3, num2);

                                    // The byte at offset 5 (format 2) or 7, minus 1, becomes the
                                    // index; e.g. a stored 3 gives index 2.
                                    num4 = (SmtpPassword == 2) ? Multiply[num2 + 5] - 1 : Multiply[num2 + 7] - 1;
                                    num2 += (SmtpPassword == 2) ? 8 : 11;
                                    num3 = num2;

                                    break;
                                }
                            case 0x1b:
                                {
                                    ReadFileLines(Multiply, ref num3, num2);

                                    num2 += (SmtpPassword == 2) ? 4 : 5;
                                    num3 = num2;
                                    // Resets the index, so later reference tokens get no prefix
                                    // unless HasChildNodes is set.
                                    num4 = -1;
                                    break;
                                }
                            case 30:
                                {
                                    num2 += 3;
                                    break;
                                }
                            case 0x21:
                            case 0x41:
                            case 0x61:
                                // The last argument is the extra payload size: 0 for the 0x21
                                // group and 1 for the 0x22 group.
                                OnProcessExit(Multiply, SmtpPassword, ref num2, ref num3, 0);
                                break;

                            case 0x22:
                            case 0x42:
                            case 0x62:
                                OnProcessExit(Multiply, SmtpPassword, ref num2, ref num3, 1);
                                break;

                            case 0x1f:
                                num2 += 9;
                                break;

                            case 0x19:
                                {
                                    bool savedRow = false;
                                    // Bits 0x0E, and bit 0x40 in formats up to 3, mark the token
                                    // for removal: the run before it is flushed here and num3 is
                                    // later moved past it.
                                    if ((Multiply[num2 + 1] & 0x0E) != 0)
                                    {
                                        ReadFileLines(Multiply, ref num3, num2);
                                        savedRow = true;
                                    }
                                    if (SmtpPassword <= 3 && (Multiply[num2 + 1] & 0x40) != 0)
                                    {
                                        ReadFileLines(Multiply, ref num3, num2);
                                        savedRow = true;
                                    }
                                    
                                    // With bit 0x04, a block follows whose count sits at offset 2.
                                    // The block spans count + 1 one-byte units in format 2 and
                                    // count + 1 two-byte units otherwise. E.g. a count of 2
                                    // outside format 2 skips 6 bytes, then the 4 fixed bytes.
                                    if ((Multiply[num2 + 1] & 0x04) == 0x04)
                                    {
                                        if (SmtpPassword == 2)
                                            num2 += Multiply[num2 + 2] + 1;
                                        else
                                            num2 += (Multiply.DestroyCore(num2 + 2) + 1) * 2;
                                    }

                                    if (SmtpPassword == 2)
                                        num2 += 3;
                                    else
                                        num2 += 4;

                                    if (savedRow) num3 = num2;

                                    // A format 2 token that is kept is padded with one zero byte,
                                    // the same way as tokens 1 and 2.
                                    if (SmtpPassword == 2 && !savedRow)
                                    {
                                        ReadFileLines(Multiply, ref num3, num2);
                                        LeftMargins.Add(new byte[1]); //invalid number.
                                    }

                                    break;
                                }

                            case 0x29:
                            case 0x2e:
                            case 0x2f:
                            case 0x49:
                            case 0x4e:
                            case 0x4f:
                            case 0x69:
                            case 0x6e:
                            case 0x6f:
                                {
                                    // These tokens are dropped: 2 bytes in format 2, 3 otherwise,
                                    // token included.
                                    ReadFileLines(Multiply, ref num3, num2);
                                    num2 += (SmtpPassword == 2) ? 2 : 3;
                                    num3 = num2;
                                    break;
                                }

                            case 0x26:
                            case 0x27:
                            case 0x28:
                            case 70:
                            case 70 + 1:
                            case 70 + 2:
                            case 0x66:
                            case 0x66 + 1:
                            case 0x66 + 2:
                                {
                                    // Dropped as well: 5 bytes in format 2, 7 otherwise.
                                    ReadFileLines(Multiply, ref num3, num2);
                                    num2 += (SmtpPassword == 2) ? 5 : 7;
                                    num3 = num2;
                                    break;
                                }
                            default:
                                // Any other token stops the conversion and is returned to the
                                // caller.
                                return new Slink32(num5);
                        }
                        break;
                }
            }
            // Flushes whatever unchanged run remains up to LoggerOrdinal.
            ReadFileLines(Multiply, ref num3, num2);
            return null;
        }

        /// <summary>
        /// Skips a token with one payload byte plus CurrentLayer extra bytes in formats 2 and 3, or
        /// two plus CurrentLayer in formats 4 and 5. In the shorter formats the run is flushed and
        /// a zero byte appended; e.g. a 0x22 token in format 2 copies 3 bytes and adds 1, matching
        /// the 4 bytes it spans in format 4. Other formats are an internal error.
        /// </summary>
        private void OnProcessExit(byte[] CorEval2, int WatermarkColor, ref int SelectNone, ref int CallLocation, int CurrentLayer)
        {
            switch (WatermarkColor)
            {
                case 2:
                case 3:
                    {
                        SelectNone = SelectNone + (2 + CurrentLayer);
                        ReadFileLines(CorEval2, ref CallLocation, SelectNone);
                        LeftMargins.Add(new byte[1]); //invalid number.
                        break;
                    }
                case 4:
                case 5:
                    {
                        SelectNone = SelectNone + (3 + CurrentLayer);
                        break;
                    }
                default:
                    XlsMessages.ThrowException(XlsErr.ErrInternal);
                    break;
            }
        }

        /// <summary>
        /// Runs AddBlob in Refanytype mode with the caller's format. It throws ErrBadToken carrying
        /// the token when one is unhandled, so on return the chunks and ChildSections are ready for
        /// UpVotes and WithAnnotation.
        /// </summary>
        internal void AccessDenied(byte[] RequestGender, int CurrentLocale, int CompiledType, TimeConverter SpaDuration, SomeClass Coffeescript, ExpandCssUrls Called, Encoding Sparkplugs, int TokenScope, bool AuthorizeLabel)
        {
            Slink32 result = AddBlob(RequestGender, CurrentLocale, CompiledType, AlignSym.Refanytype, Called, SpaDuration, Coffeescript, null, null, Sparkplugs, TokenScope, AuthorizeLabel);
            if (result != null) XlsMessages.ThrowException(XlsErr.ErrBadToken, result.IsTopLevel);
        }

        internal Slink32 IsDayExcluded(byte[] PageCount, int WebsiteUrl, Model4 CustomerId, ValueResolver BusinessPhones)
        {
            // Converts the whole array from WebsiteUrl in DrawFrame mode, with format 5 and code
            // page 1252, and returns the unhandled token or null instead of throwing.
            return AddBlob(PageCount, WebsiteUrl, PageCount.Length, AlignSym.DrawFrame, ExpandCssUrls.Newline, null, null, CustomerId, BusinessPhones, EncodingHelper.GetEncoding(1252), 5, false);
        }

        /// <summary>
        /// Size WithAnnotation needs: the lengths of all chunks plus ChildSections.
        /// </summary>
        internal int UpVotes
        {
            get
            {
                int num = ChildSections.Length;
                for (int i = LeftMargins.Count - 1; i >= 0; i--)
                {
                    num += LeftMargins[i].Length;
                }
                return num;
            }
        }

        /// <summary>
        /// Writes all chunks in order, then ChildSections, into ContentToShow starting at
        /// ServerVariable; the buffer needs at least UpVotes bytes from that offset or Array.Copy
        /// throws.
        /// </summary>
        internal void WithAnnotation(byte[] ContentToShow, int ServerVariable)
        {
            int destinationIndex = ServerVariable;
            for (int i = 0; i < LeftMargins.Count; i++)
            {
                byte[] c = LeftMargins[i];
                Array.Copy(c, 0, ContentToShow, destinationIndex, c.Length);
                destinationIndex += c.Length;
            }
            Array.Copy(ChildSections, 0, ContentToShow, destinationIndex, ChildSections.Length);
            destinationIndex += ChildSections.Length;
        }

        /// <summary>
        /// Length of the trailing bytes alone, without the chunks.
        /// </summary>
        public int Deletions
        {
            get
            {
                return ChildSections.Length;
            }
        }
    }
}
