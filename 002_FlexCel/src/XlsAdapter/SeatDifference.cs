using System;
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
    internal static class SeatDifference
    {
        /// <summary>
        /// Computes the length of a string stored in Excel format in a safe environment and without an unsafe block
        /// </summary>
        /// <param name="RouteParam">True if the length is a word, false if it is a byte</param>
        /// <param name="SelectLambda">Array containing data</param>
        /// <param name="OffLabel">Offset where the string starts</param>
        /// <param name="TestMember">True if LoginCommand is the length, false if it is the first element in data</param>
        /// <param name="LoginCommand">Length of the string when TestMember is true</param>
        /// <returns>The length of the string</returns>
        internal static long ThrowProtocol(bool RouteParam, byte[] SelectLambda, int OffLabel, bool TestMember, long LoginCommand)
        {
            checked
            {

                int pos = OffLabel;
                long len = 0L;
                if (TestMember)
                {
                    len = LoginCommand;
                }
                else
                {
                    if (RouteParam)
                    {
                        len = FlexCel.Core.LittleEndian.GetUInt16(SelectLambda, pos);
                        pos += 2;
                    }
                    else
                    {
                        len = SelectLambda[pos];
                        ++pos;
                    }
                }

                // flags
                byte flags = SelectLambda[pos];
                ++pos;

                // Bit 0 marks two bytes per character, so the length is shifted left by one for
                // 16-bit strings.
                byte f16Bit = (byte)(flags & 0x01);
                long numRunsLength = 0L;
                long extLength = 0L;

                if ((flags & 0x8) == 0x8)
                {
                    numRunsLength = FlexCel.Core.LittleEndian.GetUInt16(SelectLambda, pos);
                    pos += 2;
                }

                if ((flags & 0x4) == 0x4)
                {
                    extLength = FlexCel.Core.LittleEndian.GetUInt32(SelectLambda, pos);
                    pos += 4;
                }

                // Each formatting run takes 4 bytes after the characters, and the extension block
                // adds its own length.
                return pos - OffLabel + (len << f16Bit) + numRunsLength * 4 + extLength;
            }
        }


        /// <summary>
        /// Copies a string from unicode to a buffer in ExcelFormat. Characters must be lower or equal than 0xff.
        /// If a character is greater than 0xff, false is returned.
        /// </summary>
        /// <param name="FolderSize">String to copy</param>
        /// <param name="IsXrds">Buffer to copy the string into.</param>
        /// <param name="Object2">Position where to copy the string in IsXrds.</param>
        /// <returns>True if the string was copied, false otherwise.</returns>
        internal static bool AsQueryable(string FolderSize, byte[] IsXrds, int Object2)
        {
            for (int s = 0; s < FolderSize.Length; s = checked(s + 1))
            {
                if (FolderSize[s] <= 0xff)
                {
                    IsXrds[checked(s + Object2)] = (byte)FolderSize[s];
                }
                else
                {
                    //Cannot use FormulaException here, it is in a different dll.

                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Unlike AsQueryable, this always writes the full string and puts '?' for characters above
        /// 0xff, returning false if any were replaced.
        /// </summary>
        internal static bool TestInstance(string DataWorkQ, byte[] OpenIdChannel, int BirthDay)
        {
            bool ret = true;
            for (int j = 0; j < DataWorkQ.Length; j = checked(j + 1))
            {
                if (DataWorkQ[j] <= 0xff)
                {
                    OpenIdChannel[checked(j + BirthDay)] = (byte)DataWorkQ[j];
                }
                else
                {
                    OpenIdChannel[checked(j + BirthDay)] = (byte)'?';
                    ret = false;
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns true when the string needs 16-bit storage because some character is above 0xff.
        /// </summary>
        internal static bool LoadResource(string CanonicalID)
        {
            for (int j = 0; j < CanonicalID.Length; j = checked(j + 1))
            {
                if (CanonicalID[j] > 0xff) return true;
            }
            return false;
        }

        /// <summary>
        /// Converts an array of bytes in ExcelFormat to a string. Each character is copied without any encoding.
        /// </summary>
        internal static string AddAssembly(byte[] AsDouble, int Int32Value, int SystemTitle)
        {
            // The requested length is cut so that a string running past the buffer end returns the
            // bytes that exist instead of failing.
            if (checked(SystemTitle + Int32Value) > AsDouble.Length)
            {
                SystemTitle = checked(AsDouble.Length - Int32Value); //Try to read what is left.
            }

            System.Text.StringBuilder sb = new System.Text.StringBuilder(SystemTitle);
            // Setting Length first allows each character to be filled in by index.
            sb.Length = SystemTitle;
            for (int i = 0; i < SystemTitle; i = checked(i + 1))
            {
                sb[i] = (char)AsDouble[checked(i + Int32Value)];
            }
            return sb.ToString();
        }

        /// <summary>
        /// Gets a string starting at HistorySize in ResultPath.
        /// CanUndo is the number of bytes used by the string. It can be probed to know if the string has read all available data.
        /// </summary>
        internal static void GetUriString(bool Fullscreen, byte[] ResultPath, int HistorySize, bool IsListening, long ShouldBeMapped, out string ColumnTemplate, out long CanUndo)
        {
            int pos = HistorySize;
            long len = 0L;
            if (IsListening)
            {
                len = ShouldBeMapped;
            }
            else
            {
                if (Fullscreen)
                {
                    len = FlexCel.Core.LittleEndian.GetUInt16(ResultPath, pos);
                    pos = checked(pos + 2);
                }
                else
                {
                    len = ResultPath[pos];
                    pos = checked(pos + 1);
                }
            }

            // When the header ends exactly at the buffer end, an empty string is returned and
            // CanUndo counts only the length bytes read.
            if (pos >= ResultPath.Length)
            {
                ColumnTemplate = "";
                CanUndo = checked(pos - HistorySize);
                return;
            }

            byte flags = ResultPath[pos];
            pos = checked(pos + 1);
            byte f16Bit = (byte)(flags & 0x01);
            long numRunsLength = 0L;
            long extLength = 0L;

            // The optional run count and extension length are read only when the buffer has enough
            // bytes left. Otherwise they count as zero.
            if ((flags & 0x8) == 0x8 && ResultPath.Length > checked(pos + 1))
            {
                numRunsLength = FlexCel.Core.LittleEndian.GetUInt16(ResultPath, pos);
                pos = checked(pos + 2);
            }

            if ((flags & 0x4) == 0x4 && ResultPath.Length > checked(pos + 1))
            {
                extLength = FlexCel.Core.LittleEndian.GetUInt32(ResultPath, pos);
                pos = checked(pos + 4);
            }

            // CanUndo includes the rich-text run and extension bytes, even though only the
            // characters are decoded into ColumnTemplate.
            CanUndo = checked((long)pos - HistorySize + (len << f16Bit) + numRunsLength * 4 + extLength);

            if (f16Bit == 0)
            {
                ColumnTemplate = AddAssembly(ResultPath, pos, checked((int)len));
            }
            else
            {
                //use Unicode.GetString to increase performance severely
                ColumnTemplate = System.Text.Encoding.Unicode.GetString(ResultPath, pos, checked(((int)len) * 2));
            }
        }
        /// <summary>
        /// Appends characters to OtherSub until it holds QuotedName characters, crossing record
        /// buffers. Each continuation buffer starts with its own flags byte, so reading resumes at
        /// offset 1.
        /// </summary>
        internal static void GetChangeSets(ref ComboBoxWidget BrokerID, ref int Severity, System.Text.StringBuilder OtherSub, byte IsBoundary, ref byte CartSuppliers, int QuotedName)
        {
            byte f = IsBoundary;
            for (;;)
            {
                byte savedF = f;
                int SrcRemaining = checked(BrokerID.Levels - Severity);
                if (SrcRemaining < 0) XlsMessages.ThrowException(XlsErr.ErrReadingRecord);

                if (SrcRemaining == 0 && QuotedName > 0) //Read next buffer
                {
                    Severity = 1;
                    if (BrokerID.Delicious == null) XlsMessages.ThrowException(XlsErr.ErrReadingRecord);
                    BrokerID = BrokerID.Delicious;
                    f = BrokerID.ConsumerId[0];
                    // If a continuation switches to 16-bit characters, CartSuppliers records that
                    // the string as a whole needs 16-bit storage.
                    if ((f & 1) == 1 && (CartSuppliers & 1) == 0) CartSuppliers = checked((byte)(IsBoundary | 1));
                }

                SrcRemaining = checked(BrokerID.Levels - Severity);
                int charsToRead = 0;
                int multip = 0;
                if ((f & 1) == 0) multip = 1;
                else multip = 2;

                // The remaining character count becomes a byte count: once per character for 8-bit
                // data and twice for 16-bit data.
                charsToRead = checked((QuotedName - OtherSub.Length) * multip);
                int ToCopy = 0;
                if (charsToRead <= SrcRemaining) ToCopy = charsToRead;
                else ToCopy = SrcRemaining;

                if ((f & 1) == 0)
                {
                    OtherSub.Append(AddAssembly(BrokerID.ConsumerId, Severity, ToCopy));
                }
                else
                {
                    OtherSub.Append(System.Text.Encoding.Unicode.GetString(BrokerID.ConsumerId, Severity, ToCopy));
                }
                Severity = checked(Severity + ToCopy);
                if (charsToRead <= SrcRemaining) break;
            }
        }
        /// <summary>
        /// With no encoding given, the string is read in the file's own compressed or 16-bit form.
        /// Otherwise the length counts bytes for FontWeight, and there is no flags byte.
        /// </summary>
        internal static string IsSameDate(bool SomeValuefff, byte[] StateUrl, int PropertyKeys, System.Text.Encoding FontWeight)
        {
            if (FontWeight == null)
            {
                string ret;
                long outOffset;
                GetUriString(SomeValuefff, StateUrl, PropertyKeys, false, 0L, out ret, out outOffset);
                return ret;
            }

            int len;
            int startPos;
            if (SomeValuefff)
            {
                len = FlexCel.Core.LittleEndian.GetUInt16(StateUrl, PropertyKeys);
                startPos = checked(PropertyKeys + 2);
            }
            else
            {
                len = StateUrl[PropertyKeys];
                startPos = checked(PropertyKeys + 1);
            }

            return FontWeight.GetString(StateUrl, startPos, len);
        }

        internal static string MergeColor(bool ShowBaseTypes, byte[] InnerStream, int NIndexesWas, int EventMinute, System.Text.Encoding ExecutingQuery)
        {
            // Here EventMinute is the known length, so no length prefix is read from the buffer.
            if (ExecutingQuery == null) //We need to decompress the string before we can encode it right
            {
                string ret;
                long outOffset;
                GetUriString(ShowBaseTypes, InnerStream, NIndexesWas, true, EventMinute, out ret, out outOffset);
                return ret;
            }

            return ExecutingQuery.GetString(InnerStream, NIndexesWas, EventMinute);
        }
        internal static byte[] GetStreamEvent(bool CompensationId, byte[] InnerScheduler, int EncodedName, System.Text.Encoding Headliner)
        {
            // Keeps every byte up to the string start and replaces the string with its re-encoded
            // form.
            return AsByteArray(CompensationId, InnerScheduler, EncodedName, EncodedName, Headliner);
        }

        /// <summary>
        /// Returns the first bytes of the data with the string stored in it appended in Excel format.
        /// </summary>
        /// <param name="ChildSpaces">True if the string length is a word, false if it is a byte.</param>
        /// <param name="RouteType">Data containing the string.</param>
        /// <param name="IsFamily">Number of bytes of the data to keep.</param>
        /// <param name="ImageFormats">Offset where the string starts.</param>
        /// <param name="MergeLayerDown">Encoding of the string. If null, the string is read in Excel format.</param>
        /// <returns></returns>
        internal static byte[] AsByteArray(bool ChildSpaces, byte[] RouteType, int IsFamily, int ImageFormats, System.Text.Encoding MergeLayerDown)
        {
            // Empty data is returned unchanged, without an attempt to read a string from it.
            if (RouteType.Length == 0) return RouteType;

            string s = IsSameDate(ChildSpaces, RouteType, ImageFormats, MergeLayerDown);
            ESConsts Scheduler = new ESConsts(EmailLU.TexCoords, s, null, false);

            // The result is the kept prefix plus the size the re-encoded string needs.
            byte[] NewData = new byte[checked(IsFamily + Scheduler.SpreadSregToAX())];
            Array.Copy(RouteType, 0, NewData, 0, IsFamily);
            Scheduler.EnqueueMessage(NewData, IsFamily);

            return NewData;
        }
    }
}
