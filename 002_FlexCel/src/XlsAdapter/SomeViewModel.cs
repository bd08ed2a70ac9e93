/*
 * Represents one cell style: a name, the index of its format, a built-in id and level, two flags,
 * a category and optional extra bytes. A style is read from a record's bytes or built by the
 * factory methods, and is later written out. A built-in id from 0 to 9 uses the short form of
 * record 0x293 with no name, and other styles write their name. A second record, 2194, holding
 * flags, category, id, level and the UTF-16 name, is added when the id is above 9 or extra bytes
 * are set. GetAction and PullWrapped report sizes that match what GetImports writes.
 */
using System;
using System.Text;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
    internal class SomeViewModel: StartReader, IComparable
    {
        private string StyleName;
        internal int PackManager;
        internal int WithEvents;
        internal int ColumnPriority;

        internal bool AuthPrompt;
        internal bool FHotPatch;
        private TStyleCategory Category;
        internal byte[] PRIVATE;
        internal bool InputDatabase;

        internal TCodeNameRecord AppId;

        #region Private
        internal SomeViewModel(string methodName, int nameId, int alias, int memberOfTypeId, bool descriptionId, bool BlockEmpty, TStyleCategory descriptionIsPublic)
        {
            this.StyleName = TestStructName(methodName, true);
            this.PackManager = nameId;
            this.WithEvents = alias;
            this.ColumnPriority = memberOfTypeId;
            this.AuthPrompt = descriptionId;
            this.FHotPatch = BlockEmpty;
            this.Category = descriptionIsPublic;
        }

        internal SomeViewModel(int drawingOffset, byte[] ManyTimes, ConsoleTarget TextNodeMap, Encoding Encoding2)
        {
            // The low 12 bits of the first two bytes hold the format index, mapped through
            // TextNodeMap when given. Bit 7 of byte 1 marks a built-in style whose bytes 2 and 3
            // are the id and the level, with level 255 stored as -1; other styles carry their name
            // from byte 2.
            this.PackManager = AXmlContainer.EndOfLine4(ManyTimes, 0) & 0xFFF;
            if (TextNodeMap != null) this.PackManager = TextNodeMap.GetRawValue(this.PackManager);

            if ((ManyTimes[1] & 0x80) != 0)
            {
                this.WithEvents = ManyTimes[2];
                this.ColumnPriority = ManyTimes[3];
                if (ColumnPriority >= 255) ColumnPriority = -1;
                this.StyleName = BinderWrapper.NullNotInEnum(ManyTimes[2], ManyTimes[3]);
            }
            else
            {
                this.WithEvents = -1;
                this.ColumnPriority = -1;
                if (Encoding2 != null)
                    this.StyleName = ScreenFunction.BindProperty(false, ManyTimes, 2, Encoding2);
                else
                {
                    string title; long date; ScreenFunction.GetSummary(true, ManyTimes, 2, false, 0, out title, out date);
                    this.StyleName = title;
                }
            }
        }

        internal void ZoomIn(MethodAction Message)
        {
            // Applies extension data only to the style with the same name; the id is cleared to -1
            // when the message has no id flag, and the extra bytes are kept as given.
            if (StyleName != Message.Counter8) return;
            AuthPrompt = Message.SpaceId;
            FHotPatch = Message.AfterRequest;

            Category = (TStyleCategory)Message.ExtentWidth;
            if (Message.IsAllDay)
                WithEvents = Message.TopFrames;
            else WithEvents = -1;

            PRIVATE = Message.MenuOrder;

        }
        #endregion

        #region Publics

        internal string ChangeSets
        {
            get
            {
                return StyleName;
            }
            set
            {
                TestStructName(value, true);
                StyleName = value;
            }
        }

        internal void ListFromYaml(RoundFixture EnumIndex)
        {
            TCodeNameRecord.DelayBind(ref AppId, EnumIndex);
        }
        #endregion

        #region Constructors

        internal int DBPassword
        {
            get
            {
                // Level used for writing: a stored -1 becomes 255.
                if (ColumnPriority >= 0) return ColumnPriority;
                return 255;
            }
        }

        internal static SomeViewModel WithFallback(int memberOfAdminGroup, int IDCheck, int id)
        {
            // Built-in style: the name and the category are derived from the id, and both flags
            // start false.
            return new SomeViewModel(BinderWrapper.NullNotInEnum((byte)memberOfAdminGroup, id), IDCheck, memberOfAdminGroup, id, false, false, BinderWrapper.HybridGcd((int)memberOfAdminGroup));
        }

        internal static SomeViewModel ListAreas(string methodName, int nameId, bool descriptionId)
        {
            return new SomeViewModel(methodName, nameId, -1, -1, descriptionId, false, TStyleCategory.Custom);
        }

        internal static SomeViewModel IncludeMethods(string name, int Alias, int AliasKind, int Version, bool GenSignature, bool CheckNodeText)
        {
            TStyleCategory category = BinderWrapper.HybridGcd(AliasKind);
            return new SomeViewModel(ToEntry(AliasKind, name, Version), Alias, AliasKind, Version, GenSignature, CheckNodeText, category);
        }

        /// <summary>
        /// Rejects null, empty and names over 255 characters; with throwException false each such
        /// case returns null instead. IsSingleControlChar cannot be true for an empty string, so
        /// every empty name is rejected.
        /// </summary>
        internal static string TestStructName(string sHyperlink, bool throwException)
        {
            if (sHyperlink == null)
                if (throwException) FlxMessages.ThrowException(FlxErr.ErrInvalidEmptyName);
                else return null;
            if (sHyperlink.Length == 0 && !IsSingleControlChar(sHyperlink))
                if (throwException) FlxMessages.ThrowException(FlxErr.ErrInvalidEmptyName);
                else return null;
            if (sHyperlink.Length > 255)
                if (throwException) FlxMessages.ThrowException(FlxErr.ErrNameTooLong, 255);
                else return null;

            return sHyperlink;
        }
        #endregion

        private static bool IsSingleControlChar(string Text)
        {
            return Text.Length == 1 && Text[0] < ' ';
        }

        protected override StartReader GetVimCatalog(ClientMap placeholder)
        {
            // MemberwiseClone is shallow, so the copy shares the PRIVATE array and AppId with this
            // style.
            return (SomeViewModel)this.MemberwiseClone();
        }

        #region Searialization
        internal override int SubValue
        {
            get
            {
                return 0x293;
            }

        }

        internal bool RotateZoom
        {
            get
            {
                // Only ids 0 to 9 take the short built-in form; -1 and larger ids write the name
                // instead.
                return WithEvents >= 0 && WithEvents <= 9;
            }
        }

        internal static string ToEntry(int PreviousChar, string Throttle, int RotationX)
        {
            // A non-negative id gives the derived built-in name; -1 keeps the given name.
            return PreviousChar >= 0 ? BinderWrapper.NullNotInEnum((byte)PreviousChar, RotationX) : Throttle;
        }

        #region Streaming
        internal override void GetImports(FileActions DataStream, InstanceProxy SaveData, int Index)
        {
            if (InputDatabase) return;
            DataStream.AddSubClassMap(0x293, (ushort)StyleRecordLength());

            // The stored format index is remapped through SaveData before it is written.
            int i = SaveData.RaiseException[PackManager];

            OrderDao.IfDelete(i);

            // Bit 15 marks the built-in form. E.g. index 15 with id 3 writes 0x800F and then
            // 0xFF03, since only ids 1 and 2 put their level in the high byte; id 1 at level 2
            // writes 0x0201.
            int c = RotateZoom ? 0x8000 : 0;

            DataStream.TestFloat((ushort)(i | c));
            if (RotateZoom)
            {
                ushort info = RotateZoom ? (ushort)WithEvents : (ushort)0xFFFF;
                if (WithEvents == 1 || WithEvents ==2)
                    info = (ushort)(info | (DBPassword << 8));
                else
                    info = (ushort)(info | 0xFF00);
            
                DataStream.TestFloat(info);
            }
            else
            {
                EventField efSummary = new EventField(CommandWrapper.TheFlashObject, StyleName);
                byte[] buf = new byte[efSummary.TestInstances()];
                efSummary.GenerateInc(buf, 0);
                DataStream.DeleteFromSEL(buf, buf.Length);
            }
            if (CleanShutdown) WriteStyleExtension(DataStream);

        }

        internal bool CleanShutdown
        {
            get
            {
                // An extension is written for ids past 9 or when extra bytes are present.
                return WithEvents > 9 || PRIVATE != null;
            }
        }



        private void WriteStyleExtension(FileActions DataStream)
        {
            // The record length is HashBitLength, so the fields written below must match the bytes
            // that HashBitLength counts.
            DataStream.AddSubClassMap(2194, (ushort)HashBitLength);
            DataStream.TestFloat(0x0892);
            DataStream.DeleteFromSEL(new byte[10], 10);

            DataStream.TestFloat((ushort)(AXmlContainer.AuthCodePrompt(new bool[]{CreateTestPlan(), AuthPrompt, FHotPatch}) | (int)Category << 8));
            // With no built-in id this word is 0xFFFF, since -1 OR'd with any level stays -1
            // before the cast.
            DataStream.TestFloat((ushort)(WithEvents | (DBPassword << 8)));

            // Written as a count of UTF-16 characters, half the byte count, followed by the bytes
            // themselves.
            byte[] sumRec = Encoding.Unicode.GetBytes(StyleName);

            DataStream.TestFloat((ushort)(sumRec.Length / 2));
            DataStream.DeleteFromSEL(sumRec, sumRec.Length);

            if (PRIVATE != null)
                DataStream.DeleteFromSEL(PRIVATE, PRIVATE.Length);
            else DataStream.RunQueries(new byte[4],0, 4);
        }

        internal int BrushWidth
        {
            get
            {
                // Adds the four-byte record header.
                return HashBitLength + 4;
            }
        }
        
        internal int HashBitLength
        {
            get
            {
                // Adds 18 fixed bytes: the 0x0892 word, ten zero bytes, and the flag, id/level and
                // length words. E.g. the name "Good" with no extra bytes gives 18 + 8 + 4 = 30.
                int SummaryKeywordsLen = PRIVATE == null ? 4 : PRIVATE.Length;

                int wLen = Encoding.Unicode.GetByteCount(StyleName);
           
                return 0x12 + wLen + SummaryKeywordsLen;
            }
        }
        private int StyleRecordLength()
        {
            // The built-in form is the index word plus the id/level word; otherwise it is the
            // index word plus the encoded name.
            if (RotateZoom) return 4;

            EventField efSummary = new EventField(CommandWrapper.TheFlashObject, StyleName);

            return 2 + efSummary.TestInstances();
        }

        #endregion

        internal override int GetAction()
        {
            if (InputDatabase) return 0;
            // Total with both record headers; PullWrapped gives the same sizes without the
            // headers, and both are 0 when InputDatabase suppresses writing.
            return StyleRecordLength() + 4 + (CleanShutdown ? BrushWidth : 0);
        }

        internal override int PullWrapped()
        {
            if (InputDatabase) return 0;
            return StyleRecordLength() + (CleanShutdown ? HashBitLength : 0);
        }
        #region IComparable
        public int CompareTo(object obj)
        {
            // Null or any other type sorts before this style; styles are ordered by name, ignoring
            // case, with the invariant culture.
            SomeViewModel D = obj as SomeViewModel;
            if (D == null) return 1;

            return string.Compare(ChangeSets, D.ChangeSets, StringComparison.InvariantCultureIgnoreCase);
        }
        #endregion

        #endregion
        internal bool CreateTestPlan()
        {
            // True when a built-in id is set; it is passed to AuthCodePrompt first, ahead of the
            // two flags.
            return WithEvents >= 0;
        }
    }
}
