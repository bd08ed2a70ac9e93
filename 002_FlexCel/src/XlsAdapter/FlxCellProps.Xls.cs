/*
 * Converts a hyperlink between an in-memory form and a binary record laid out as in the offset
 * table below. Client holds four range values, a link type and four strings. GetBehaviors and
 * GetRawPosition fill them from a THyperLink, CloneToken fills them from record bytes through
 * LoadData, and IListCount turns them back into a THyperLink. All writing goes through
 * AssertJArray, which both emits the bytes and counts them, so the size CreateFunction puts in the
 * record header matches the body that follows. Range helpers test whether the link meets a range,
 * move it, and shift it with clipping.
 */
namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// The range values EmailTextBox, LineEndingMode, LineBegin and Segments are not declared here;
    /// LoadData and SetJMC fill them as top row, bottom row, left column and right column.
    /// </summary>
    internal class Client: GeoNearOptions, System.IComparable
    {
        // OFFSET	TYPE	FIELD
        //    0		INT2	Top
        //    2		INT2	Bottom
        //    4		INT2	Left
        //    6		INT2	Right
        //	 28		INT2	Flags
        //	 32		...		Strings and link data

        private int RecordId;
        /// <summary>
        /// Selects which of the URL, local file, UNC or current-workbook layouts follows the two
        /// leading strings, and sets bits 0x01 and 0x100 in LinkFlags.
        /// </summary>
        private FlexCel.Core.THyperLinkType LinkType;
        private string Description;
        private string TargetFrame;
        private string TextMark;
        /// <summary>
        /// Holds the URL, the file path or the UNC path, depending on LinkType; it stays empty for
        /// CurrentWorkbook links.
        /// </summary>
        private string LinkText;
        /// <summary>
        /// Null means the link has no hint. GetRawPosition creates it, updates it or drops it, and
        /// CreateFunction writes it after the hyperlink record.
        /// </summary>
        internal SeatAssignment XsrfCookieName;

        private Client(int aRecordId)
        {
            RecordId = aRecordId;
            XsrfCookieName = null;
        }

        private Client(int aRecordId, byte[] Data): this(aRecordId)
        {
            LoadData(Data);
        }

        /// <summary>
        /// Builds a link from the body bytes of a record; Data must hold at least the 32-byte fixed
        /// part.
        /// </summary>
        internal static Client CloneToken(int Id, byte[] Data)
        {
            return new Client(Id, Data);
        }

        internal int TestStream
        {
            get
            {
                return RecordId;
            }
        }

        /// <summary>
        /// Serves as both writer and size counter: with a null Writer every write is skipped, but
        /// Size still grows by the same amounts. DataSize and WriteData therefore always agree. The
        /// order of the strings here must match the order LoadData reads them in.
        /// </summary>
        internal void AssertJArray(LeafCmplx64 Writer, bool IncludeRange, out int Size)
        {
            if (Writer != null)
            {
                if (IncludeRange)
                {
                    Writer.SetMaxScan(EmailTextBox);
                    Writer.SetMaxScan(LineEndingMode);
                    Writer.TrickyCast3(LineBegin);
                    Writer.TrickyCast3(Segments);
                }

                // These constants are written unchanged for every link. LinkFlags then becomes the
                // Flags field that LoadData reads back at offset 28.
                Writer.PutConvention(2045430224);
                Writer.PutConvention(298760953);
                Writer.StackAnalysis(2852160140u);
                Writer.PutConvention(195644160);
                Writer.PutConvention(2);
                Writer.StackAnalysis(LinkFlags);
            }

            // Size starts at 32, the offset where the strings begin in the layout above, even when
            // IncludeRange is false and the range values are not written.
            Size = 32;
            WriteString(Writer, Description, ref Size);
            WriteString(Writer, TargetFrame, ref Size);

            switch (LinkType)
            {
                case FlexCel.Core.THyperLinkType.URL:
                    // A URL is preceded by its 16-byte id, which IsUrl looks for when reading. Its
                    // length is counted in bytes, because the unit is 1.
                    if (Writer != null) Writer.UnApply(UrlMonikerId, UrlMonikerId.Length);
                    Size += UrlMonikerId.Length;
                    WriteCountedString(Writer, LinkText, ref Size, 1);
                    break;

                case FlexCel.Core.THyperLinkType.LocalFile:
                    if (Writer != null) Writer.UnApply(FileMonikerId, FileMonikerId.Length);
                    Size += FileMonikerId.Length;
                    WriteLocalFile(Writer, LinkText, ref Size);
                    break;

                case FlexCel.Core.THyperLinkType.UNC:
                    WriteString(Writer, LinkText, ref Size);
                    break;

                case FlexCel.Core.THyperLinkType.CurrentWorkbook:
                    // Nothing is written here, and bit 0x01 stays clear, so ReadLink falls through
                    // to CurrentWorkbook on reading.
                    break;

                default:
                    // An unknown link type is passed to CurvesData.EnsureValue together with its
                    // number.
                    CurvesData.EnsureValue(XlsErr.ErrInvalidHyperLinkType, (int)LinkType);
                    break;
            }

            WriteString(Writer, TextMark, ref Size);
        }

        internal byte[] BuildObject()
        {
            using (CharConstant DataStream = new CharConstant())
            {
                WriteData(DataStream, false);
                return DataStream.ActiveFormTest();
            }
        }

        private void WriteData(LeafCmplx64 Writer, bool IncludeRange)
        {
            int Size;
            AssertJArray(Writer, IncludeRange, out Size);
        }

        private int DataSize()
        {
            int Size;
            AssertJArray(null, true, out Size);
            return Size;
        }

        /// <summary>
        /// Each bit here matches a mask tested on reading. For example, a URL with a description
        /// and no text mark gives 0x01 | 0x02 | 0x14 = 0x17. Strings that are null or empty leave
        /// their bit clear, just as WriteCountedString writes nothing for them.
        /// </summary>
        private uint LinkFlags
        {
            get
            {
                uint Result = 0;
                if (LinkType != FlexCel.Core.THyperLinkType.CurrentWorkbook) Result |= 0x01;
                if (IsAbsolute(LinkText)) Result |= 0x02;
                if (TextMark != null && TextMark.Length > 0) Result |= 0x08;
                if (Description != null && Description.Length > 0) Result |= 0x14;
                if (TargetFrame != null && TargetFrame.Length > 0) Result |= 0x80;
                if (LinkType == FlexCel.Core.THyperLinkType.UNC) Result |= 0x100;
                return Result;
            }
        }

        private bool IsAbsolute(string FileName)
        {
            // URL and UNC links always count as absolute and current-workbook links never do; only
            // local files depend on the path being rooted.
            if (LinkType == FlexCel.Core.THyperLinkType.URL || LinkType == FlexCel.Core.THyperLinkType.UNC) return true;
            if (LinkType == FlexCel.Core.THyperLinkType.CurrentWorkbook) return false;
            return System.IO.Path.IsPathRooted(FileName);
        }

        private void WriteString(LeafCmplx64 Writer, string s, ref int Size)
        {
            WriteCountedString(Writer, s, ref Size, 2);
        }

        /// <summary>
        /// Writes a 4-byte count, the UTF-16 bytes and a 2-byte zero terminator. The count includes
        /// the terminator and is measured in units of UnitSize bytes. For "ab" the 4 bytes give a
        /// count of (4 + 2) / 2 = 3 with unit 2, or 6 with unit 1, and Size grows by 4 + 4 + 2 =
        /// 10.
        /// </summary>
        private void WriteCountedString(LeafCmplx64 Writer, string s, ref int Size, int UnitSize)
        {
            if (s == null || s.Length == 0) return;

            byte[] Bytes = System.Text.Encoding.Unicode.GetBytes(s);
            if (Writer != null) Writer.StackAnalysis((uint)((Bytes.Length + 2) / UnitSize));
            Size += 4;
            if (Writer != null) Writer.UnApply(Bytes, Bytes.Length);
            Size += Bytes.Length;
            if (Writer != null) Writer.DefineParam(0);
            Size += 2;
        }

        private void WriteLocalFile(LeafCmplx64 Writer, string FileName, ref int Size)
        {
            // Leading "..\" prefixes are stripped and counted; UpLevel grows by 3 per prefix.
            // "..\..\a.xls" leaves "a.xls" and writes an up-level count of 6 / 3 = 2.
            int UpLevel = 0;
            while (UpLevel + 3 <= FileName.Length && FileName.Substring(UpLevel, 3) == "..\\")
            {
                UpLevel += 3;
            }
            FileName = FileName.Substring(UpLevel);

            bool IsCompressed = !SizeOf.SetAutoIncPK(FileName);
            int ExtraSize = 0;
            byte[] WideName = null;
            if (!IsCompressed)
            {
                WideName = System.Text.Encoding.Unicode.GetBytes(FileName);
                ExtraSize = 6 + WideName.Length;
            }

            // Counts the 2-byte up-level value, the 4-byte length, the name with its terminator,
            // 24 bytes for the fixed word plus 20 reserved bytes, and the 4-byte extra-size word.
            // A compressed "a.xls" gives 6 + 5 + 1 + 24 + 4 = 40.
            Size += 6 + FileName.Length + 1 + 24 + 4 + ExtraSize;
            if (Writer == null) return;

            Writer.DefineParam((ushort)(UpLevel / 3));
            Writer.StackAnalysis((uint)(FileName.Length + 1));
            byte[] ShortName = new byte[FileName.Length + 1];
            SizeOf.InvokeCommand(FileName, ShortName, 0);
            Writer.UnApply(ShortName, ShortName.Length);
            Writer.StackAnalysis(0xDEADFFFF);
            byte[] Reserved = new byte[20];
            Writer.UnApply(Reserved, Reserved.Length);

            // When SizeOf.SetAutoIncPK accepts the name, a zero extra-size word ends the entry.
            // Otherwise the extra block holds the byte length of the wide name, the value 3 and
            // the UTF-16 name, which ReadLocalFile prefers over the short name.
            if (IsCompressed)
            {
                Writer.PutConvention(0);
                return;
            }

            Writer.StackAnalysis((uint)(6 + WideName.Length));
            Writer.StackAnalysis((uint)WideName.Length);
            Writer.DefineParam(3);
            Writer.UnApply(WideName, WideName.Length);
        }

        private void LoadData(byte[] Data)
        {
            // The offsets follow the layout table: top at 0, bottom at 2, left at 4 and right at
            // 6.
            EmailTextBox = FlexCel.Core.QValue.Test1x0x0(Data, 0);
            LineEndingMode = FlexCel.Core.QValue.Test1x0x0(Data, 2);
            LineBegin = FlexCel.Core.QValue.Test1x0x0(Data, 4);
            Segments = FlexCel.Core.QValue.Test1x0x0(Data, 6);

            int Pos = 32;
            int Flags = FlexCel.Core.QValue.Test1x0x0(Data, 28);
            // Pos is shared by reference, so the strings must be read in the same order
            // AssertJArray writes them. Description needs both bits of mask 0x14.
            Description = ReadString(Data, Flags, ref Pos, 0x14, 2);
            TargetFrame = ReadString(Data, Flags, ref Pos, 0x80, 2);
            LinkText = ReadLink(Data, Flags, ref Pos, ref LinkType);
            TextMark = ReadString(Data, Flags, ref Pos, 0x08, 2);
        }

        private static string ReadString(byte[] Data, int Flags, ref int Pos, int Mask, int UnitSize)
        {
            // A Mask of 0 always passes this test, so link texts are read whatever the flags hold.
            if ((Flags & Mask) != Mask) return string.Empty;

            int Start = Pos;
            // The count covers the terminator, so the decoded text drops the last 2 bytes. For a
            // count of 3 with unit 2 at Pos 32, Pos moves to 42 and bytes 36 to 39 give two
            // characters. Anything after an embedded '\0' is cut off.
            Pos += 4 + (int)FlexCel.Core.QValue.AddPoint(Data, Pos) * UnitSize;
            string Result = System.Text.Encoding.Unicode.GetString(Data, Start + 4, Pos - (Start + 4) - 2);
            int NullPos = Result.IndexOf('\0');
            if (NullPos >= 0) return Result.Substring(0, NullPos);
            return Result;
        }

        private string ReadLocalFile(byte[] Data, ref int Pos)
        {
            System.Text.StringBuilder Result = new System.Text.StringBuilder();
            int UpLevel = FlexCel.Core.QValue.Test1x0x0(Data, Pos);
            for (int i = 0; i < UpLevel; i++)
            {
                Result.Append("..\\");
            }
            Pos += 2;

            int ShortLen = (int)FlexCel.Core.QValue.AddPoint(Data, Pos);
            // The stored length counts the terminator, so one is subtracted. A length of 0 is kept
            // as is.
            if (ShortLen > 0) ShortLen--;
            string ShortName = SizeOf.AsString(Data, Pos + 4, ShortLen);
            // This adds back the byte that was subtracted and skips the 24 fixed bytes, landing on
            // the extra-size word.
            Pos += 4 + ShortLen + 1 + 24;

            int ExtraSize = (int)FlexCel.Core.QValue.AddPoint(Data, Pos);
            Pos += 4;
            if (ExtraSize == 0)
            {
                Result.Append(ShortName);
                return Result.ToString();
            }

            int WideLen = (int)FlexCel.Core.QValue.AddPoint(Data, Pos);
            // Skips the 4-byte length and the 2-byte value written before the wide name.
            Pos += 6;
            Result.Append(System.Text.Encoding.Unicode.GetString(Data, Pos, WideLen));
            Pos += WideLen;
            return Result.ToString();
        }

        private static bool IsUrl(byte[] Data, int Flags, int Pos)
        {
            // Requires the link bit, no UNC bit, and QValue.SetHandler accepting the URL id at
            // Pos.
            return (Flags & 1) == 1 && (Flags & 256) == 0 && FlexCel.Core.QValue.SetHandler(UrlMonikerId, Data, Pos);
        }

        private static bool IsLocalFile(byte[] Data, int Flags, int Pos)
        {
            return (Flags & 1) == 1 && (Flags & 256) == 0 && FlexCel.Core.QValue.SetHandler(FileMonikerId, Data, Pos);
        }

        private static bool IsUnc(byte[] Data, int Flags, int Pos)
        {
            return (Flags & 1) == 1 && (Flags & 256) != 0;
        }

        /// <summary>
        /// The checks run in the order URL, local file, UNC. Anything that matches none of them is
        /// read as a current-workbook link with empty text. The two moniker cases skip the 16-byte
        /// id before reading.
        /// </summary>
        private string ReadLink(byte[] Data, int Flags, ref int Pos, ref FlexCel.Core.THyperLinkType aLinkType)
        {
            if (IsUrl(Data, Flags, Pos))
            {
                aLinkType = FlexCel.Core.THyperLinkType.URL;
                Pos += 16;
                return ReadString(Data, Flags, ref Pos, 0, 1);
            }

            if (IsLocalFile(Data, Flags, Pos))
            {
                aLinkType = FlexCel.Core.THyperLinkType.LocalFile;
                Pos += 16;
                return ReadLocalFile(Data, ref Pos);
            }

            if (IsUnc(Data, Flags, Pos))
            {
                aLinkType = FlexCel.Core.THyperLinkType.UNC;
                return ReadString(Data, Flags, ref Pos, 0, 2);
            }

            aLinkType = FlexCel.Core.THyperLinkType.CurrentWorkbook;
            return string.Empty;
        }

        internal static Client GetBehaviors(FlexCel.Core.TXlsCellRange CellRange, FlexCel.Core.THyperLink HLink)
        {
            // 440 becomes the record id that CreateFunction writes in the header.
            Client Result = new Client(440);
            Result.EmailTextBox = CellRange.Top;
            Result.LineBegin = CellRange.Left;
            Result.LineEndingMode = CellRange.Bottom;
            Result.Segments = CellRange.Right;
            Result.GetRawPosition(HLink);
            return Result;
        }

        /// <summary>
        /// The header size comes from a counting pass over the same AssertJArray code that
        /// WriteData then runs, so both match. The hint, if present, takes a copy of the link's
        /// current range before it writes itself.
        /// </summary>
        internal void CreateFunction(LeafCmplx64 DataStream, MarkerBookmark SaveData, int Row)
        {
            DataStream.AllTriggers((ushort)RecordId, (ushort)DataSize());

            WriteData(DataStream, true);

            if (XsrfCookieName != null)
            {
                XsrfCookieName.ColumnExpires = EmailTextBox;
                XsrfCookieName.Command3 = LineBegin;
                XsrfCookieName.Prepare3 = LineEndingMode;
                XsrfCookieName.VariableRole = Segments;
                XsrfCookieName.UpdateJobData(DataStream, SaveData, Row);
            }
        }

        internal void CompileScript(LeafCmplx64 DataStream, MarkerBookmark SaveData, FlexCel.Core.TXlsCellRange CellRange)
        {
            // Skips links that do not overlap CellRange. For example, a link on rows 5 to 7 and a
            // range on rows 8 to 10 fail because 7 < 8.
            if (EmailTextBox > CellRange.Bottom || LineEndingMode < CellRange.Top || LineBegin > CellRange.Right || Segments < CellRange.Left)
                return;

            CreateFunction(DataStream, SaveData, -1);
        }

        internal int ResizeCanvas(FlexCel.Core.TXlsCellRange CellRange)
        {
            if (EmailTextBox > CellRange.Bottom || LineEndingMode < CellRange.Top || LineBegin > CellRange.Right || Segments < CellRange.Left)
                return 0;

            // Gives 0 for links that CompileScript would skip, so the size and the written output
            // agree.
            return Equality5();
        }

        protected Client BasicDocument(FloorFixture SheetInfo)
        {
            // MemberwiseClone would share the hint object with the source, so the hint is replaced
            // by the result of CSharpLanguage.AsByteArray.
            Client Result = (Client)MemberwiseClone();
            if (XsrfCookieName != null)
            {
                Result.XsrfCookieName = (SeatAssignment)CSharpLanguage.AsByteArray(XsrfCookieName, SheetInfo);
            }
            return Result;
        }

        internal int Equality5()
        {
            // Adds 4 on top of the body size; VisitArrayType adds only the hint's Notify value and
            // not these 4.
            int Result = DataSize() + 4;
            if (XsrfCookieName != null)
            {
                Result += XsrfCookieName.TestNotEmpty();
            }
            return Result;
        }

        internal int VisitArrayType()
        {
            int Result = DataSize();
            if (XsrfCookieName != null)
            {
                Result += XsrfCookieName.Notify();
            }
            return Result;
        }

        internal FlexCel.Core.THyperLink IListCount()
        {
            FlexCel.Core.THyperLink Result = new FlexCel.Core.THyperLink();
            // Null strings become empty, so callers of the returned THyperLink never see null text
            // fields.
            Result.Description = NotNull(Description);
            Result.TargetFrame = NotNull(TargetFrame);
            Result.Text = NotNull(LinkText);
            Result.LinkType = LinkType;
            Result.TextMark = NotNull(TextMark);
            if (XsrfCookieName == null)
                Result.Hint = string.Empty;
            else
                Result.Hint = XsrfCookieName.NewSaltLength;
            return Result;
        }

        private string NotNull(string s)
        {
            if (s == null) return string.Empty;
            return s;
        }

        internal void GetRawPosition(FlexCel.Core.THyperLink HLink)
        {
            // A null HLink is treated as a default THyperLink instead of failing.
            if (HLink == null) HLink = new FlexCel.Core.THyperLink();

            LinkType = HLink.LinkType;
            Description = HLink.Description;
            TargetFrame = HLink.TargetFrame;
            LinkText = HLink.Text;
            TextMark = HLink.TextMark;

            if (HLink.Hint == null || HLink.Hint.Length == 0)
            {
                XsrfCookieName = null;
                return;
            }

            if (XsrfCookieName == null)
            {
                XsrfCookieName = SeatAssignment.GetContexts(HLink.Hint);
                return;
            }

            // An existing hint object is kept and only its text changes, so any other state it
            // holds stays.
            XsrfCookieName.NewSaltLength = HLink.Hint;
        }

        internal FlexCel.Core.TXlsCellRange DetokenizeUrl()
        {
            // The arguments go in top, left, bottom, right order, the reverse of what SetJMC
            // unpacks.
            return new FlexCel.Core.TXlsCellRange(EmailTextBox, LineBegin, LineEndingMode, Segments);
        }

        internal void SetJMC(FlexCel.Core.TXlsCellRange CellRange)
        {
            EmailTextBox = CellRange.Top;
            LineBegin = CellRange.Left;
            LineEndingMode = CellRange.Bottom;
            Segments = CellRange.Right;
        }

        internal void EatWhitespace(FlexCel.Core.TXlsCellRange SourceRange, int aRowCount, int aColCount, FloorFixture SheetInfo)
        {
            // Nothing is moved unless SpecOpts is non-negative and equal to DoUntil.
            if (SheetInfo.SpecOpts < 0 || SheetInfo.DoUntil != SheetInfo.SpecOpts) return;

            // Rows are shifted only when the link's columns lie inside SourceRange's columns, and
            // each edge is shifted only if it is at or below SourceRange.Top. With SourceRange.Top
            // 10, RowCount 5 and aRowCount -1, the offset is -5. A link top at 12 would then reach
            // 7, so the offset is clipped to -2 and the top stops at 10. Bottom edges are clipped
            // to Top - 1 instead.
            if (aRowCount != 0 && LineBegin >= SourceRange.Left && Segments <= SourceRange.Right)
            {
                if (EmailTextBox >= SourceRange.Top)
                {
                    int Offset = aRowCount * SourceRange.RowCount;
                    if (EmailTextBox + Offset < SourceRange.Top) Offset = SourceRange.Top - EmailTextBox;
                    XmlBamlReader.IListCopyTo(ref EmailTextBox, Offset, FlexCel.Core.FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
                }

                if (LineEndingMode >= SourceRange.Top)
                {
                    int Offset = aRowCount * SourceRange.RowCount;
                    if (LineEndingMode + Offset < SourceRange.Top - 1) Offset = SourceRange.Top - 1 - LineEndingMode;
                    XmlBamlReader.IListCopyTo(ref LineEndingMode, Offset, FlexCel.Core.FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
                }
            }

            // Columns follow the same rules as rows, using ColCount, Left and the column limit.
            if (aColCount != 0 && EmailTextBox >= SourceRange.Top && LineEndingMode <= SourceRange.Bottom)
            {
                if (LineBegin >= SourceRange.Left)
                {
                    int Offset = aColCount * SourceRange.ColCount;
                    if (LineBegin + Offset < SourceRange.Left) Offset = SourceRange.Left - LineBegin;
                    XmlBamlReader.IListCopyTo(ref LineBegin, Offset, FlexCel.Core.FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
                }

                if (Segments >= SourceRange.Left)
                {
                    int Offset = aColCount * SourceRange.ColCount;
                    if (Segments + Offset < SourceRange.Left - 1) Offset = SourceRange.Left - 1 - Segments;
                    XmlBamlReader.IListCopyTo(ref Segments, Offset, FlexCel.Core.FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
                }
            }
        }

        /// <summary>
        /// Moves the link in place and returns the same object, not a copy.
        /// </summary>
        internal Client WriteAsJson(int RowOffset, int ColOffset)
        {
            EmailTextBox += RowOffset;
            LineEndingMode += RowOffset;
            LineBegin += ColOffset;
            Segments += ColOffset;
            return this;
        }

        public string ReverseOrder
        {
            get
            {
                return Description;
            }
        }

        public string BodyHandler
        {
            get
            {
                return TextMark;
            }
        }

        public string LongPrimitiveN
        {
            get
            {
                return LinkText;
            }
        }

        public FlexCel.Core.THyperLinkType TableEndpoint
        {
            get
            {
                return LinkType;
            }
        }

        public int CompareTo(object obj)
        {
            Client Other = (Client)obj;
            // Sorts links by top row, then by left column; obj must be a Client.
            int Result = EmailTextBox.CompareTo(Other.EmailTextBox);
            if (Result == 0) return LineBegin.CompareTo(Other.LineBegin);
            return Result;
        }

        internal static Client GetSalt(Client Source, FloorFixture SheetInfo)
        {
            if (Source == null) return null;
            // A null source gives null, so callers can copy optional links without checking first.
            return Source.BasicDocument(SheetInfo);
        }

        /// <summary>
        /// Both 16-byte ids are written after the fixed header for their link type and matched at
        /// the same place on reading.
        /// </summary>
        private static readonly byte[] UrlMonikerId = new byte[] { 224, 201, 234, 121, 249, 186, 206, 17, 140, 130, 0, 170, 0, 75, 169, 11 };
        private static readonly byte[] FileMonikerId = new byte[] { 3, 3, 0, 0, 0, 0, 0, 0, 192, 0, 0, 0, 0, 0, 0, 70 };
    }
}
