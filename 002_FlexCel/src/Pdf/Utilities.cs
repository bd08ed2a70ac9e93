/*
 * These helpers write PDF syntax for a document writer: object headers and trailers, dictionaries
 * and key/value entries, structure elements, marked-content operators, stream headers, escaped
 * literal strings, encoded names and tiling patterns. DtoModel holds one cross-reference entry per
 * object number. LinearStraight.RenameFile fills an object's entry at the moment the object is
 * begun. At the end, LookupIndexers writes the entries as a classic xref table, or OnCreating
 * writes them as a cross-reference stream. OrderDTO then writes the trailer data and the startxref
 * pointer. Object numbers are 1-based and must be reserved through GetCallstack or HasHeader
 * before an object is begun, because entry n lives at list index n-1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;
using System.Text;
using System.Linq;
using System.Globalization;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Writes structure-element dictionaries as indirect objects into MainWindow and records each
    /// object in the LeafFlag cross-reference list.
    /// </summary>
    internal class BsonChunkPool
    {
        protected DtoModel LeafFlag;
        protected GenClass MainWindow;
        protected PdbLines ShouldHandle;

        protected BsonChunkPool(GenClass p, DtoModel xref, PdbLines PdfMapper)
        {
            this.MainWindow = p;
            this.LeafFlag = xref;
            this.ShouldHandle = PdfMapper;
        }

        /// <summary>
        /// Emits, in order: object header, "&lt;&lt;", /Type /StructElem, /P parent reference, /S
        /// tag, optional /Alt, the caller's extra entries, "&gt;&gt;" and the object footer. A
        /// Parent of zero or less means the parent number comes from ShouldHandle.GetThisValue, and
        /// ShouldHandle.ToDateTime(objNum) is called before that lookup.
        /// </summary>
        protected void Compose(int objNum, int Parent, string PDFTag, string RawAlt, Action req)
        {
            if (Parent <= 0)
                ShouldHandle.ToDateTime(objNum);

            LinearStraight.RenameFile(LeafFlag, MainWindow, objNum);
            RelationType.GetRouteInfo(MainWindow);
            RelationType.MyHandler(MainWindow, TPdfToken.TypeName, TPdfToken.StructElemName);
            int prod = Parent <= 0 ? ShouldHandle.GetThisValue(LeafFlag) : Parent;

            RelationType.TrySettingId(MainWindow, TPdfToken.PName, LinearStraight.OnClear(prod));
            // PDFTag must be a bare name without its slash, since one is prepended here; for
            // example "P" is written as "/P".
            RelationType.TrySettingId(MainWindow, TPdfToken.SName, "/" + PDFTag);

            // /Alt is written as an escaped literal string, and it is left out entirely when
            // RawAlt is null or empty.
            if (!string.IsNullOrEmpty(RawAlt)) RelationType.NameToCode(MainWindow, TPdfToken.AltName, RawAlt);

            // The callback runs while the dictionary is still open, so whatever it writes becomes
            // entries of this structure element.
            req();

            RelationType.DecompileEvent(MainWindow);
            LinearStraight.ChooseNextTest(MainWindow);
        }

        /// <summary>
        /// Reserves New consecutive object numbers and returns the first one, or -1 when New is
        /// zero or negative. For example, with 5 entries already present and New = 3, it returns 6
        /// and reserves 6, 7 and 8.
        /// </summary>
        public int GetObjectIds(int New)
        {
            return LeafFlag.HasHeader(New);
        }

        /// <summary>
        /// The child numbers in MoveEntries are handed to PdbLines.EndingWith inside the open
        /// dictionary. PathInfo follows the same non-positive rule as Compose's Parent.
        /// </summary>
        public void AddStructTag(int objNum, int PathInfo, IEnumerable<int> MoveEntries, string PDFTag, string Repositories)
        {
            Compose(objNum, PathInfo, PDFTag, Repositories, () =>
                PdbLines.EndingWith(MainWindow, MoveEntries)
                );
        }
    }

    /// <summary>
    /// Small writers for dictionary delimiters and key/value pairs. Values arrive already formatted
    /// as PDF text.
    /// </summary>
    internal class RelationType : BitSet
    {
        public static void GetRouteInfo(GenClass StringBuilder)
        {
            AddKeyAndValue(StringBuilder, KnownInfo.Handles(TPdfToken.StartDictionary));
        }

        public static void DecompileEvent(GenClass StringBuilder)
        {
            GetTextRun(StringBuilder, KnownInfo.Handles(TPdfToken.EndDictionary));
        }

        public static void TrySettingId(GenClass StringBuilder, TPdfToken XtraDevIpad, string QueryParameter)
        {
            // Joins key and value with a single space. The value is written as given, so
            // references, arrays and names must already be in PDF syntax.
            AddKeyAndValue(StringBuilder, KnownInfo.Handles(XtraDevIpad) + " " + QueryParameter);
        }

        /// <summary>
        /// The key is immediately followed by the open-string token. The text then goes through
        /// AddError, and the close-string token follows it.
        /// </summary>
        public static void NameToCode(GenClass StringBuilder, TPdfToken Startup, string QueryParameter)
        {
            AddKeyAndValue(StringBuilder, KnownInfo.Handles(Startup) + KnownInfo.Handles(TPdfToken.OpenString));
            AddError(StringBuilder, QueryParameter);
            AddKeyAndValue(StringBuilder, KnownInfo.Handles(TPdfToken.CloseString));
        }

        /// <summary>
        /// Formats an integer value with VenueSearch.GetEmptyString and writes it as a normal
        /// key/value pair.
        /// </summary>
        public static void ClearImpl(GenClass StringBuilder, TPdfToken DefaultValue, int scale)
        {
            TrySettingId(StringBuilder, DefaultValue, VenueSearch.GetEmptyString(scale));
        }

        /// <summary>
        /// A name value begins with '/', which already separates it from the key, so no space is
        /// added in that case (for example "/Type/Pattern"). Any other value gets a separating
        /// space.
        /// </summary>
        internal static void MyHandler(GenClass StringBuilder, TPdfToken ShouldHandle, TPdfToken thisRelation)
        {
            string key = KnownInfo.Handles(ShouldHandle);
            string value = KnownInfo.Handles(thisRelation);
            if (value[0] != '/')
                key += " ";

            AddKeyAndValue(StringBuilder, key + value);

        }
    }

    /// <summary>
    /// Cross-reference list: entry i describes object number i+1. An offset of -1 marks a number
    /// that was reserved but not yet written.
    /// </summary>
    internal class DtoModel : CompoundAssign
        {
        private List<VisitorPlugin> xrefs2;

        /// <summary>
        /// Output position (JobType) captured when the cross-reference section starts.
        /// NotOutputJson1 later prints it after startxref through WriterType.
        /// </summary>
        private long Size;
        internal DtoModel()
            {
            xrefs2 = new List<VisitorPlugin>();
            }

        /// <summary>
        /// Reserves a single new object number. The returned count equals that new number, because
        /// numbering starts at 1.
        /// </summary>
        internal int GetCallstack()
            {
            xrefs2.Add(new VisitorPlugin(-1));
            return xrefs2.Count;
            }

        internal int HasHeader(int Capacity)
            {
            if (Capacity <= 0) return -1;

            int res = xrefs2.Count;

            for (int i = 0; i < Capacity; i++)
                xrefs2.Add(new VisitorPlugin(-1));

            return res + 1;
            }

        /// <summary>
        /// Stores the writer's current JobType as a type-1 offset entry. RenameFile calls this just
        /// before it writes the "obj" header, so the offset points at that header.
        /// </summary>
        internal void BluePng(int obj, GenClass IndexCounters)
            {
            xrefs2[obj - 1] = new VisitorPlugin(IndexCounters.JobType);
            }

        /// <summary>
        /// Creates a type-2 entry (Binary = true). Per the cross-reference stream format, val is
        /// the number of the containing object stream and GenNum is the index inside it.
        /// </summary>
        internal void CoalesceTest(int obj, int val, int GenNum)
            {
            xrefs2[obj - 1] = new VisitorPlugin(val, (byte)GenNum);
            }

        public long WriterType
            {
            get { return Size; }
            }

        /// <summary>
        /// The number of object numbers handed out so far. /Size adds 1 to it to account for object
        /// 0.
        /// </summary>
        public int CryptoKey
            {
            get
                {
                return xrefs2.Count;
                }
            }

        /// <summary>
        /// Writes a classic xref table with a single subsection starting at 0 and containing
        /// count+1 entries. The first row is the free entry for object 0. Each later row is a
        /// 10-digit offset plus " 00000 n ". For example, offset 1234 becomes "0000001234 00000 n
        /// ".
        /// </summary>
        internal void LookupIndexers(GenClass p)
            {
            Size = p.JobType;
            string f = " 00000 n ";
            BitSet.GetTextRun(p, KnownInfo.Handles(TPdfToken.XRef));
            BitSet.GetTextRun(p, "0 " + (xrefs2.Count + 1).ToString(CultureInfo.InvariantCulture));

            int count = xrefs2.Count;

            BitSet.GetTextRun(p, "0000000000 65535 f ");
            for (int i = 0; i < count; i++)
                {
                // A -1 offset here means a reserved number whose object was never begun, and it is
                // reported as an internal error.
                if (xrefs2[i].SecondEventId < 0) PdfMessages.ThrowException(PdfErr.ErrInternal);
                BitSet.GetTextRun(p, xrefs2[i].SecondEventId.ToString("0000000000", CultureInfo.InvariantCulture) + f);
                }

            }
        /// <summary>
        /// Writes the cross-reference section as a stream object. Size is captured first so
        /// startxref points at this object. The stream takes the next new number, so its own entry
        /// is the last one in the list. Once RenameFile has recorded that entry, the field widths
        /// are computed from it.
        /// </summary>
        internal void OnCreating(GenClass Sql2, bool Calendar, int indexFields, int CountStart, string DfltCenturyStart)
            {
            Size = Sql2.JobType;
            int tempValue = GetCallstack();

            LinearStraight.RenameFile(this, Sql2, tempValue);
            RelationType.GetRouteInfo(Sql2);
            RelationType.MyHandler(Sql2, TPdfToken.TypeName, TPdfToken.XRefName);
            // sizeOffset 1 makes /Size equal to the entry count plus one, which covers object 0.
            // /Root, /Info and /ID are placed in this dictionary because no separate trailer is
            // written in this mode.
            OrderDTO.AddFormField(Sql2, this, 1, indexFields, CountStart, DfltCenturyStart);
            // With /W [1 n 1], each row is a 1-byte type, an n-byte second field and a 1-byte
            // third field. For example, n = 2 gives 4-byte rows.
            int IntendedFiles = IListClear();
            RelationType.TrySettingId(Sql2, TPdfToken.WName,
                KnownInfo.Handles(TPdfToken.OpenArray) +
                "1 " + IntendedFiles.ToString(CultureInfo.InvariantCulture) +
                " 1" +
                KnownInfo.Handles(TPdfToken.CloseArray));

            // The row data is built before /Length so the exact byte count can be written first.
            // Calendar selects the same path in both places: the /FlateDecode entry and
            // GetHosting's EncodedValue branch.
            byte[] toWrite = GetHosting(Calendar, IntendedFiles);

            RelationType.ClearImpl(Sql2, TPdfToken.LengthName, toWrite.Length);

            if (Calendar)
                RemoveFlags.FindFieldInfo(Sql2);

            RelationType.DecompileEvent(Sql2);

            RemoveFlags.AssertConstant(Sql2);
            // ModelBinders is switched off only while the raw stream bytes are written. The
            // finally block restores it even if the write throws.
            bool OldValue = Sql2.ModelBinders;
            try
                {
                Sql2.ModelBinders = false;
                Sql2.CheckedResolve(toWrite);
                }
            finally
                {
                Sql2.ModelBinders = OldValue;
                }

            RemoveFlags.TakeShouldTake(Sql2);

            LinearStraight.ChooseNextTest(Sql2);

            // Only startxref, the offset and the end marker follow. The stream dictionary above
            // already carries the trailer keys.
            OrderDTO.NotOutputJson1(Sql2, this);
            }

        /// <summary>
        /// Scans backwards for the last offset-type entry and sizes the second field from its
        /// value. It falls back to 2 bytes when every entry is type 2 or the list is empty.
        /// </summary>
        private int IListClear()
            {
            for (int i = xrefs2.Count - 1; i >= 0; i--)
                {
                if (!xrefs2[i].Binary) return Document(xrefs2[i].SecondEventId);
                }

            return 2;
            }

        /// <summary>
        /// Below 65535 uses 2 bytes, below 4294967295 uses 4 bytes, and anything else uses 8. For
        /// example, an offset of 70000 gives 4; a 3-byte width is never chosen.
        /// </summary>
        private int Document(long MotionUtil)
            {
            if (MotionUtil < ushort.MaxValue) return 2;
            if (MotionUtil < uint.MaxValue) return 4;
            return 8;

            }

        private byte[] GetHosting(bool WriteCount2, int AllPlans)
            {
            if (WriteCount2)
                return EndWritePages(AllPlans);

            return PutBlockImpl(AllPlans);
            }

        /// <summary>
        /// Builds the rows without any filter. The first row is the object-0 entry, made of
        /// CopyId+2 zero bytes: type 0, a zero field and a zero generation.
        /// </summary>
        private byte[] PutBlockImpl(int CopyId)
            {
            using (MemoryStream RemoteLocation = new MemoryStream())
                {
                for (int i = 0; i < CopyId + 2; i++)
                    RemoteLocation.WriteByte(0);

                int count = xrefs2.Count;

                for (int i = 0; i < count; i++)
                    {
                    if (xrefs2[i].SecondEventId < 0) PdfMessages.ThrowException(PdfErr.ErrInternal);

                    // Type 2 marks an entry inside an object stream and type 1 marks a plain file
                    // offset. This matches the constructor used for each entry.
                    if (xrefs2[i].Binary)
                        RemoteLocation.WriteByte(2);
                    else
                        RemoteLocation.WriteByte(1);

                    RemoteLocation.Write(SetMaxDistance(xrefs2[i].SecondEventId, CopyId), 0, CopyId);
                    // The last byte is 0 for offset entries and the stored index for object-stream
                    // entries.
                    RemoteLocation.WriteByte(xrefs2[i].ETagKey);
                    }

                return RemoteLocation.ToArray();
                }
            }

        /// <summary>
        /// Produces the same row layout as PutBlockImpl, but every chunk is passed through
        /// EncodedValue into Server. Server's contents after CheckContext are the result. This is
        /// the path used when /FlateDecode is declared.
        /// </summary>
        private byte[] EndWritePages(int IsDelegate)
        {
            byte[] SetModel = new byte[1];
            byte[] SessionData = new byte[] { 1 };
            byte[] Storage = new byte[] { 2 };
            using (FlexCel.Core.HashSet EncodedValue = new FlexCel.Core.HashSet())
            {
                using (MemoryStream Server = new MemoryStream())
                {
                    EncodedValue.AddDistinct();
                    int StyleClass = xrefs2.Count;

                    EncodedValue.EvaluateAll(new byte[IsDelegate + 2], 0, Server);

                    for (int i = 0; i < StyleClass; i++)
                    {
                        if (xrefs2[i].SecondEventId < 0) PdfMessages.ThrowException(PdfErr.ErrInternal);

                        if (xrefs2[i].Binary)
                            EncodedValue.PrimitiveType(Storage, 0, 1, Server);
                        else
                            EncodedValue.PrimitiveType(SessionData, 0, 1, Server);

                        EncodedValue.PrimitiveType(SetMaxDistance(xrefs2[i].SecondEventId, IsDelegate), 0, IsDelegate, Server);
                        // One single-byte buffer is reused for the third field of every row.
                        SetModel[0] = xrefs2[i].ETagKey;
                        EncodedValue.PrimitiveType(SetModel, 0, 1, Server);
                    }

                    EncodedValue.CheckContext(Server);
                    return Server.ToArray();
                }
            }
        }

        /// <summary>
        /// Returns the low IntendedFiles bytes of the value in big-endian order, and silently drops
        /// any higher bytes. For example, 1234 (0x04D2) with width 2 gives {0x04, 0xD2}.
        /// </summary>
        private byte[] SetMaxDistance(long CaConst, int IntendedFiles)
            {
            byte[] toWrite = new byte[IntendedFiles];
            for (int i = 0; i < IntendedFiles; i++)
                toWrite[IntendedFiles - i - 1] = (byte)(CaConst >> (i * 8));

            return toWrite;
            }

        }


    /// <summary>
    /// One cross-reference entry. The one-argument constructor makes an offset entry with a third
    /// field of 0. The two-argument constructor makes an object-stream entry.
    /// </summary>
    internal struct VisitorPlugin
        {
        public readonly long SecondEventId;
        public readonly byte ETagKey;
        public bool Binary;


        public VisitorPlugin(long nextEventId)
            {
            SecondEventId = nextEventId;
            ETagKey = 0;
            Binary = false;
            }

        public VisitorPlugin(long nextEventId, byte ETagKey)
            {
            SecondEventId = nextEventId;
            this.ETagKey = ETagKey;
            Binary = true;
            }
        }

    internal static class OrderDTO
        {
        /// <summary>
        /// Writes the classic trailer: the trailer keyword, a dictionary with /Size, /Root, /Info
        /// and /ID, and then the startxref block. It pairs with LookupIndexers, which must run
        /// first so WriterType holds the table's position.
        /// </summary>
        internal static void UseLogger(GenClass Sql2, DtoModel Instruments, int length, int CountStart, string PartitionCount)
            {
            BitSet.GetTextRun(Sql2, KnownInfo.Handles(TPdfToken.Trailer));
            RelationType.GetRouteInfo(Sql2);
            AddFormField(Sql2, Instruments, 1, length, CountStart, PartitionCount);
            RelationType.DecompileEvent(Sql2);
            NotOutputJson1(Sql2, Instruments);
            }

        public static void AddFormField(GenClass Sql2, DtoModel Instruments, int sizeOffset, int rootNum, int InfoNum, string FileId)
        {
            RelationType.ClearImpl(Sql2, TPdfToken.SizeName, Instruments.CryptoKey + sizeOffset);
            RelationType.TrySettingId(Sql2, TPdfToken.RootName, LinearStraight.OnClear(rootNum));
            RelationType.TrySettingId(Sql2, TPdfToken.InfoName, LinearStraight.OnClear(InfoNum));
            // The same FileId is used for both elements of the /ID array.
            RelationType.TrySettingId(Sql2, TPdfToken.IDName,
                KnownInfo.Handles(TPdfToken.OpenArray) +
                FileId + " " + FileId +
                KnownInfo.Handles(TPdfToken.CloseArray));
        }

        /// <summary>
        /// Prints the position saved by LookupIndexers or OnCreating. If neither has run, the
        /// printed value is 0.
        /// </summary>
        public static void NotOutputJson1(GenClass Sql2, DtoModel Instruments)
            {
            BitSet.GetTextRun( Sql2, KnownInfo.Handles(TPdfToken.StartXRef) );
            BitSet.GetTextRun( Sql2, Instruments.WriterType.ToString(CultureInfo.InvariantCulture) );
            BitSet.GetTextRun( Sql2, KnownInfo.Handles(TPdfToken.Eof) );
            }

        public static Guid DeleteNonce()
            {
            return Guid.NewGuid();
            }

        /// <summary>
        /// The GUID's 16 bytes are formatted by VenueSearch.AsInt32, with the second argument set
        /// to true.
        /// </summary>
        public static string ShowErrorImage(Guid FileID)
            {
            return VenueSearch.AsInt32(FileID.ToByteArray(), true);
            }
        }

    internal static class GroupBy
        {
        public static void TransformToCss(GenClass p, string v)
            {
            BitSet.GetTextRun(p, v);
            }
        }

    internal static class ExpandCssUrls
        {
        /// <summary>
        /// DestTag is written as a name with a '/' prepended. An ObjectType of 0 or more is written
        /// as /MCID, so 0 is a valid id and any negative value means none.
        /// </summary>
        internal static void ContainsPoint(GenClass StringBuilder, string DestTag, int ObjectType, string TextToWrite)
            {
            BitSet.AddKeyAndValue(StringBuilder, "/" + DestTag);
            // The property dictionary is written only if it has an MCID or extra text. Otherwise
            // just the tag precedes BMC.
            if (ObjectType >= 0 || !string.IsNullOrEmpty(TextToWrite)) RelationType.GetRouteInfo(StringBuilder);
            if (ObjectType >= 0)
                {
                BitSet.AddKeyAndValue(StringBuilder, KnownInfo.Handles(TPdfToken.MCIDName));
                BitSet.AddKeyAndValue(StringBuilder, " ");
                BitSet.AddKeyAndValue(StringBuilder, ObjectType.ToString(CultureInfo.InvariantCulture));
                }

            // TextToWrite is inserted verbatim inside the property dictionary, so it must already
            // be valid dictionary entries.
            if (!string.IsNullOrEmpty(TextToWrite))
                BitSet.AddKeyAndValue(StringBuilder, TextToWrite);
            if (ObjectType >= 0 || !string.IsNullOrEmpty(TextToWrite)) RelationType.DecompileEvent(StringBuilder);
            if (ObjectType >= 0 || !string.IsNullOrEmpty(TextToWrite))
                BitSet.GetTextRun(StringBuilder, KnownInfo.Handles(TPdfToken.CommandBDC));
            else
                BitSet.GetTextRun(StringBuilder, " BMC");
            }

        /// <summary>
        /// Closes the sequence opened by ContainsPoint. Every BDC or BMC written there needs
        /// exactly one matching call here.
        /// </summary>
        internal static void TestTimeToLive(GenClass StringBuilder)
            {
            BitSet.GetTextRun(StringBuilder, KnownInfo.Handles(TPdfToken.CommandEMC));
            }
        }

    internal static class RemoveFlags
    {
        public static void EndOfLine4(GenClass p, int Amount, bool Worklog)
        {
            ConvertNum(p, Amount, Worklog, null, null);
        }

        public static void ConvertNum(GenClass ms, int objNum, bool Props, TPdfToken[] FlushSoon, string[] Packages)
        {
            IsWrappedBy(ms, objNum, Props, FlushSoon, Packages, null);
        }

        /// <summary>
        /// /Length is written as an indirect reference, so length is the number of the object that
        /// will hold the stream's size, not the size itself. HaveById and BsonTypeValue are
        /// parallel arrays. When formInfo is given, a true element writes that value as a literal
        /// string rather than as raw text.
        /// </summary>
        public static void IsWrappedBy(GenClass PdfBuffer, int length, bool DisplayList, TPdfToken[] HaveById, string[] BsonTypeValue, bool[] formInfo)
        {
            RelationType.GetRouteInfo(PdfBuffer);
            BitSet.AddKeyAndValue(PdfBuffer, KnownInfo.Handles(TPdfToken.LengthName) + " ");
            LinearStraight.CreateModule(PdfBuffer, length);

            if (HaveById != null)
            {
                for (int i = 0; i < HaveById.Length; i++)
                {
                    if (formInfo == null || !formInfo[i])
                    {
                        RelationType.TrySettingId(PdfBuffer, HaveById[i], BsonTypeValue[i]);
                    }
                    else
                    {
                        RelationType.NameToCode(PdfBuffer, HaveById[i], BsonTypeValue[i]);
                    }
                }
            }

            // DisplayList adds /Filter /FlateDecode. The stream bytes written afterwards must
            // actually be compressed to match it.
            if (DisplayList) FindFieldInfo(PdfBuffer);

            RelationType.DecompileEvent(PdfBuffer);

            AssertConstant(PdfBuffer);
        }

        public static void FindFieldInfo(GenClass p)
        {
            RelationType.MyHandler(p, TPdfToken.FilterName, TPdfToken.FlateDecodeName);
        }

        public static void AssertConstant(GenClass p)
        {
            BitSet.GetTextRun(p, KnownInfo.Handles(TPdfToken.Stream));
        }

        /// <summary>
        /// KnownInfo.Ellipsized is written just before the endstream keyword, closing the data that
        /// AssertConstant opened.
        /// </summary>
        public static void TakeShouldTake(GenClass p)
        {
            BitSet.AddKeyAndValue(p, KnownInfo.Ellipsized);
            BitSet.GetTextRun(p, KnownInfo.Handles(TPdfToken.EndStream));
        }
    }

    internal static class LinearStraight
    {
        /// <summary>
        /// When p.InfoMessages is set, the object is handed to LoadOptions and recorded as a type-2
        /// entry, and no "obj" header is written. Otherwise the offset is recorded first and then
        /// the header is written. ChooseNextTest must be called under the same mode so headers and
        /// footers stay paired.
        /// </summary>
        public static void RenameFile(DtoModel Instruments, GenClass p, int objNum)
            {
            if (p.InfoMessages)
                {
                p.LoadOptions(Instruments, objNum);
                Instruments.CoalesceTest(objNum, p.CreateSocket(Instruments), p.NameSuffix);
                return;
                }
            else
                {
                Instruments.BluePng(objNum, p);
                }
            BitSet.GetTextRun(p, string.Format(CultureInfo.InvariantCulture, KnownInfo.Handles(TPdfToken.Obj), objNum));
            }

        public static void ChooseNextTest(GenClass p)
        {
            if (!p.InfoMessages)
                BitSet.GetTextRun(p, KnownInfo.Handles(TPdfToken.EndObj));
        }

        public static void CreateModule(GenClass p, int ObjStreamNum)
            {
            BitSet.GetTextRun(p, string.Format(CultureInfo.InvariantCulture, KnownInfo.Handles(TPdfToken.CallObj), ObjStreamNum));
            }

        /// <summary>
        /// Returns the same reference text that CreateModule writes, so it can be embedded inside
        /// other values.
        /// </summary>
        public static string OnClear(int objNum)
        {
            return string.Format(CultureInfo.InvariantCulture, KnownInfo.Handles(TPdfToken.CallObj), objNum);
        }

    }

    internal static class LeafPointer
    {
        public static byte[] TryParseEnum(byte[] s)
        {
            return FormatType(s, false);
        }

        /// <summary>
        /// Escapes bytes for a PDF literal string. Newline, form feed, carriage return and tab
        /// become the escape byte followed by n, f, r or t. The open, close and escape bytes
        /// themselves get the escape byte in front. For example, "a(b" becomes "a\(b". When cDATA
        /// is true, the result is also wrapped in the open and close tokens.
        /// </summary>
        public static byte[] FormatType(byte[] jsonBytes, bool cDATA)
        {
            // The initial capacity is only an estimate that allows for about 20% growth from
            // escapes; the stream grows further if needed.
            using (MemoryStream Tree = new MemoryStream((int)(jsonBytes.Length * 1.2)))
            {
                byte Child = (byte)(KnownInfo.Handles(TPdfToken.OpenString)[0]);
                byte Params = (byte)(KnownInfo.Handles(TPdfToken.CloseString)[0]);
                byte ViewPath = (byte)(KnownInfo.Handles(TPdfToken.EscapeString)[0]);

                if (cDATA)
                    Tree.WriteByte(Child);	//Add "(" to the beginning.
                for (int i = 0; i < jsonBytes.Length; i++)
                {
                    switch (jsonBytes[i])
                    {
                        case (byte)'\n':
                            Tree.WriteByte(ViewPath); Tree.WriteByte((byte)'n'); break;
                        case (byte)'\f':
                            Tree.WriteByte(ViewPath); Tree.WriteByte((byte)'f'); break;
                        case (byte)'\r':
                            Tree.WriteByte(ViewPath); Tree.WriteByte((byte)'r'); break;
                            case (byte)'\t':
                                Tree.WriteByte(ViewPath);
                                Tree.WriteByte((byte)'t');
                                break;
                            default:
                                if (jsonBytes[i] == Child || jsonBytes[i] == Params || jsonBytes[i] == ViewPath)
                                    Tree.WriteByte(ViewPath);
                                Tree.WriteByte(jsonBytes[i]);
                                break;
                    }
                }

                if (cDATA)
                    Tree.WriteByte(Params);	//Add ")" to the end.

                return Tree.ToArray();
            }
        }

        /// <summary>
        /// Writes a single run as a string in encoding enc, followed by gidLists. A null or empty
        /// run writes nothing, so zero-length runs produced at font switches are dropped.
        /// </summary>
        private static void MethodCalls(GenClass p, string token, RoundingMode enc, string gidLists)
            {
            if (token == null || token.Length == 0) return;
            BitSet.AddKeyAndValue(p, KnownInfo.Handles(TPdfToken.OpenString));
            BitSet.FormatSpeed(p, token, enc);
            BitSet.AddKeyAndValue(p, KnownInfo.Handles(TPdfToken.CloseString));
            BitSet.GetTextRun(p, gidLists);
            }

        /// <summary>
        /// Splits text into runs that share a font context and writes each run through MethodCalls.
        /// At every change of context, it writes gidCalt, lets the new context emit its selection
        /// through GetCellBox (which may update gidLists), and then writes gidIndexRunBefore.
        /// </summary>
        public static void EnsureDBSetup(GenClass p, string text, double Threshold, RoundingMode enc, ref string gidLists, string LocalOltpPath, string gidIndexRunBefore, string gidCalt, MINMAXINFO gid2cidDict)
            {
            RoundingMode context = enc;

            int last = 0;
            // The loop deliberately runs to i == n with newEnc left null. That always differs from
            // context, so the last pending run is flushed without selecting a new font.
            for (int i = 0, n = text.Length; i <= n; i++)
                {
                RoundingMode newEnc = null;
                if (i < n)
                    {
                    // Where SendNull is true, the character stays in the current run. Otherwise
                    // the context comes from enc.GetContext, with enc as the fallback when that
                    // returns null.
                    if (MongoDefaults.SendNull(text, i))
                        newEnc = context;
                    else
                        newEnc = enc.GetContext(MongoDefaults.Scavenge(text, i), 0);

                    if (newEnc == null) newEnc = enc;
                    }

                if (!ReferenceEquals(newEnc, context)) //The last character is always emitted, it can not be the 1st character of the new block, else it would have differenct newEnc and context.
                    {
                    // If the very first character already needs a different context, the substring
                    // here is empty and MethodCalls skips it.
                    MethodCalls(p, text.Substring(last, i - last), context, LocalOltpPath);
                    last = i;
                    if (newEnc != null)
                        {
                        BitSet.AddKeyAndValue(p, gidCalt);
                        newEnc.GetCellBox(p, Threshold, ref gidLists);
                        if (FlexCelTrace.LineCount && !ReferenceEquals(newEnc, enc))
                            {
                            // The pair key "enc;new" keeps the fallback-font trace to one report
                            // per font pair, however many runs use it.
                            if (!gid2cidDict.ContainsKey(enc.DBHost + ";" + newEnc.DBHost))
                                {
                                gid2cidDict.Add(enc.DBHost + ";" + newEnc.DBHost, string.Empty);
                                FlexCelTrace.TextInput(new TPdfUsedFallbackFontError(FlxMessages.GetString(FlxErr.ErrUsedFallbackFont, enc.DBHost, newEnc.DBHost), enc.DBHost, newEnc.DBHost));
                                }
                            }
                        BitSet.AddKeyAndValue(p, gidIndexRunBefore);
                        context = newEnc;
                        }
                    }
                }
            }


        /// <summary>
        /// Encodes text for use as a PDF name. Printable ASCII from 33 to 126 is copied as is,
        /// except for the delimiters listed and '#'. Other characters up to 255 become '#' plus two
        /// uppercase hex digits; for example, a space becomes "#20". Characters above 255 are
        /// dropped, and null or empty input gives "".
        /// </summary>
        internal static string FindLink(string url)
            {
            if (string.IsNullOrEmpty(url)) return "";

            StringBuilder Value2 = new StringBuilder(url.Length);
            for (int i = 0; i < url.Length; i++)
                {
                if (url[i] >= 33 && url[i] <= 126	//This characters are encoded because we use them as the start and end of a complex name / token.
                    && url[i] != '/' && url[i] != '(' && url[i] != ')' && url[i] != '<' && url[i] != '>' && url[i] != '[' && url[i] != ']'
                    && url[i] != '{' && url[i] != '}' && url[i] != '/' && url[i] != '%' && url[i] != '#')
                    {
                    Value2.Append(url[i]);
                    }
                else if (url[i] <= 255)
                    {
                    Value2.Append("#" + ((int)url[i]).ToString("X2"));
                    }
                }

            return Value2.ToString();
            }
        }

    internal struct BigInteger
        {
        public readonly byte[] BarDocPosition;
        public readonly string SYSCOMMAND;

        public BigInteger(byte[] ByteArray, string DateProperty)
            {
            this.BarDocPosition = ByteArray;
            this.SYSCOMMAND = DateProperty;
            }

        /// <summary>
        /// Escapes and parenthesises BarDocPosition again on every access through
        /// LeafPointer.FormatType; the result is not cached.
        /// </summary>
        public byte[] String1
            {
            get
                {
                return LeafPointer.FormatType(BarDocPosition, true);
                }
            }
        }

    internal struct FixedTextChunk
        {
        public readonly int Demand;
        public readonly long Scanners;

        public FixedTextChunk(int UTCOffsets, long Index)
            {
            this.Demand = UTCOffsets;
            this.Scanners = Index;
            }
        }

    internal class SyntaxError
        {
        public readonly int QuadPart;
        public readonly string MethodProps;
        public readonly AnnotationSym OrderId;

        public SyntaxError(int Port, string DestinationFileName, AnnotationSym annotationSym)
            {
            this.QuadPart = Port;
            this.MethodProps = DestinationFileName;
            this.OrderId = annotationSym;
            }

        public string CoreOutput
            {
            get
                {
                return DoLoadList(OrderId);
                }
            }

        /// <summary>
        /// AnnotationSym.Specials maps to "Chart", and every other value maps to "Figure".
        /// </summary>
        public static string DoLoadList(AnnotationSym sym)
            {
            switch (sym)
                {
                case AnnotationSym.Specials:
                    return "Chart";
                default:
                    return "Figure";
                }
            }
        }

    /// <summary>
    /// A tiling pattern that paints a single image. The pattern object is written by GetAssembly,
    /// and the image object is written after it through MailTarget.
    /// </summary>
    internal class CountedTagger : ViewModel2, IComparable
        {
        private MailTarget PatternImage;
        private int PatternWidth;
        private int PatternHeight;
        private double[] PatternMatrix;

        /// <summary>
        /// Image width and height are truncated to whole numbers. The same integer size is used for
        /// the image rectangle, the BBox, the steps and the content matrix.
        /// </summary>
        public CountedTagger(int objId, TUIImage image, double[] matrix, bool imageOption)
            : base(objId, TPdfToken.PatternPrefix)
            {
            PatternWidth = (int)image.Width;
            PatternHeight = (int)image.Height;
            PatternMatrix = matrix;
            PatternImage = new MailTarget(image, 0, null, -1, false, imageOption, new TUIRectangle(0, 0, PatternWidth, PatternHeight));
            }

        /// <summary>
        /// Writes a fill selection that sets the pattern color space and then selects this pattern
        /// by name, using PatternPrefix followed by GetterCache.
        /// </summary>
        public void NameConflict3(GenClass p)
            {
            BitSet.GetTextRun(p,
                KnownInfo.Handles(TPdfToken.PatternName) + " " +
                KnownInfo.Handles(TPdfToken.Commandcs) + " " +
                KnownInfo.Handles(TPdfToken.PatternPrefix) + GetterCache.ToString(CultureInfo.InvariantCulture) + " " +
                KnownInfo.Handles(TPdfToken.Commandscn));
            }

        public void GetAssembly(GenClass p, DtoModel xref)
            {
            byte[] content = GetPatternContent();

            LinearStraight.RenameFile(xref, p, AllLower);
            RelationType.GetRouteInfo(p);
            RelationType.MyHandler(p, TPdfToken.TypeName, TPdfToken.PatternName);
            RelationType.TrySettingId(p, TPdfToken.PatternTypeName, "1");
            RelationType.TrySettingId(p, TPdfToken.PaintTypeName, "1");
            RelationType.TrySettingId(p, TPdfToken.TilingTypeName, "2");
            RelationType.TrySettingId(p, TPdfToken.BBoxName,
                string.Format(CultureInfo.InvariantCulture, "[0 0 {0} {1}]", PatternWidth, PatternHeight));
            RelationType.TrySettingId(p, TPdfToken.XStepName, VenueSearch.SetCursor(PatternWidth));
            RelationType.TrySettingId(p, TPdfToken.YStepName, VenueSearch.SetCursor(PatternHeight));
            RelationType.TrySettingId(p, TPdfToken.MatrixName, VenueSearch.ReadBsonType(PatternMatrix, true));
            RelationType.ClearImpl(p, TPdfToken.LengthName, content.Length);

            BitSet.GetTextRun(p, KnownInfo.Handles(TPdfToken.ResourcesName));
            RelationType.GetRouteInfo(p);
            BitSet.GetTextRun(p, KnownInfo.Handles(TPdfToken.XObjectName));
            RelationType.GetRouteInfo(p);
            PatternImage.LiteralTest(p, xref);
            RelationType.DecompileEvent(p);
            RelationType.DecompileEvent(p);
            RelationType.DecompileEvent(p);

            RemoveFlags.AssertConstant(p);
            p.CheckedResolve(content);
            RemoveFlags.TakeShouldTake(p);
            LinearStraight.ChooseNextTest(p);

            PatternImage.VariadicArgs2(p, xref);
            }

        /// <summary>
        /// Orders patterns by matrix values first and then by image. An object of another type is
        /// ordered by comparing type full names.
        /// </summary>
        public int CompareTo(object obj)
            {
            CountedTagger other = obj as CountedTagger;
            if (other == null) return obj.GetType().FullName.CompareTo(GetType().FullName);

            for (int i = 0; i < PatternMatrix.Length; i++)
                {
                int cmp = PatternMatrix[i].CompareTo(other.PatternMatrix[i]);
                if (cmp != 0) return cmp;
                }

            return PatternImage.CompareTo(other.PatternImage);
            }

        /// <summary>
        /// "w 0 0 h 0 0 cm" scales the unit square to the image size, so "Do" draws the image
        /// exactly once per tile. For example, a 40 by 20 image gives "40 0 0 20 0 0 cm".
        /// </summary>
        private byte[] GetPatternContent()
            {
            string content = string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5} cm",
                PatternWidth, 0, 0, PatternHeight, 0, 0);
            content += " " + KnownInfo.Handles(TPdfToken.ImgPrefix) + "0 " + KnownInfo.Handles(TPdfToken.CommandDo);
            return Encoding.UTF8.GetBytes(content);
            }
        }
    }
