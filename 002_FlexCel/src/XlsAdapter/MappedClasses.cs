/*
 * MetaExpr wraps a byte record, GroupName. Offset 0 holds a value, read by ListViews, that counts
 * the extra string entries. A head string starts at offset 2 and the extra entries follow it, each
 * read or written through ThreadSafeList. The static builders encode a path with GetLastEpoch and
 * lay out a new record, and ViewState, ReadAndResolve and EndComment decode the stored link back
 * into a path. OnDrop, SetDropDups and ToCairoColor build a larger array and swap it in as
 * GroupName. GetEmptyString and ToCairoColor share one numbering in which the head is skipped, so
 * extra entry n is the (n+1)th string read after it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;
using System.Text;

namespace FlexCel.XlsAdapter
{
    #region MetaExpr
    internal class MetaExpr : UnaryPixelOp
    {
        /// <summary>
        /// Set through ReadXml, and rebuilt by OneExtension.ToNumber when DoRead copies the record.
        /// </summary>
        internal OneExtension PostcodeRow;
        /// <summary>
        /// Created in the main constructor, which every other constructor chains to. DoRead gives
        /// each copy a fresh instance filled through ParseHundreds.
        /// </summary>
        internal RpcType PropertyCustom;
        /// <summary>
        /// Stays null until GetListOfTags first needs it. DoRead copies it with
        /// CompoundAssign.ToUint, which keeps null slots at the same indexes.
        /// </summary>
        internal CompoundAssign TargetChain;


        #region Constructors
        internal MetaExpr(int BiffVersion, byte[] VariableData, PendingEvent MyExtraData)
            : base(BiffVersion, VariableData, MyExtraData)
        {
            PropertyCustom = new RpcType();
        }
        /// <summary>
        /// Builds a fixed four-byte record: the two bytes BitConverter gives for DefaultPos cast to
        /// UInt16, then 1 and 4. Values4 requires a length of exactly 4, so Passivate only accepts
        /// records shaped like this. Values above 65535 lose their high bits in the cast.
        /// </summary>
        internal MetaExpr(int DefaultPos)
            : this(430, null, null)
        {
        

            byte[] Chunk = BitConverter.GetBytes((UInt16)DefaultPos);
            byte[] Source = {Chunk[0], Chunk[1], 1, 4};
            GroupName = Source;

        }

     
        /// <summary>
        /// Builds the four-byte record 1, 0, 1, ':'. The character ':' is 0x3A, and LuisResult
        /// tests for a length of 4 with 0x3A01 at offset 2.
        /// </summary>
        internal static MetaExpr RenderBody()
        {

            return new MetaExpr(430, new byte[] { 1, 0, 1, (byte)':' }, null);
        }

		#endregion


        #region Static Methods


        /// <summary>
        /// The head entry is the encoded EntireSurface. When ModulesFolder is not empty, one extra
        /// entry normalized by ListComparer.GetDirective follows it. For example, a 20-byte head
        /// and a 10-byte folder entry give 2 + 20 + 10 = 32 bytes.
        /// </summary>
        internal static MetaExpr MyEquals(string EntireSurface, string ModulesFolder)
        {
            ThreadSafeList mObject = new ThreadSafeList(HolderClass.RolesAttribute, GetLastEpoch(EntireSurface), null, false);

            bool IsLink = String.IsNullOrEmpty(ModulesFolder);
            ThreadSafeList SpecialData = null;
            int SpecialDatalength = 0;
            if (!IsLink)
            {
                ModulesFolder = ListComparer.GetDirective(ModulesFolder);
                SpecialData = new ThreadSafeList(HolderClass.RolesAttribute, ModulesFolder, null, false);
                SpecialDatalength = SpecialData.RotateLeft();
            }

            byte[] VariableData = new byte[2 + mObject.RotateLeft() + SpecialDatalength];
            // Offset 0 gets the number of extra entries after the head: 0 without a folder, 1 with
            // one.
            if (IsLink) FlexCel.Core.MetroImage.UnpackPointer(VariableData, 0, 0);
            else FlexCel.Core.MetroImage.UnpackPointer(VariableData, 0, 1);
            mObject.DeSerialize(VariableData, 2);
            // The extra entry starts right after the head, at 2 plus the head's byte length.
            if (SpecialData != null) SpecialData.DeSerialize(VariableData, 2 + mObject.RotateLeft());

            return new MetaExpr(430, VariableData, null);
        }

        /// <summary>
        /// The head is ServerVersion and the encoded ReadRole joined by \x03, the separator
        /// ViewState splits on. The first two bytes stay zero from the allocation, so the record
        /// has no extra entries and passes ViewState's check at offset 0.
        /// </summary>
        internal static MetaExpr TestIsColor(string ServerVersion, string ReadRole)
        {
            ThreadSafeList mObject = new ThreadSafeList(HolderClass.RolesAttribute, ServerVersion + "\x03" + GetLastEpoch(ReadRole), null, false);

            byte[] VariableData = new byte[2 + mObject.RotateLeft()];

            mObject.DeSerialize(VariableData, 2);
            return new MetaExpr(430, VariableData, null);
        }
        #endregion


        /// <summary>
        /// Both checks require exactly four bytes, so a record that carries string data is neither
        /// kind.
        /// </summary>
        internal bool Values4 { get { return GroupName.Length == 4 && EscapeFunction(2) == 0x0401; } }
        internal bool LuisResult { get { return GroupName.Length == 4 && EscapeFunction(2) == 0x3A01; } }
        /// <summary>
        /// Decodes the head into url, \x03 and path. It returns null when the value at offset 2,
        /// used as the string length, is outside 1..255. It also returns null when offset 0 is
        /// nonzero, or when the string is empty or starts below \x03. Without \x03 the raw string
        /// is returned. After \x03, a path tagged \x00 or \x02 becomes empty, and one tagged \x01
        /// goes through EndComment.
        /// </summary>
        internal string ViewState
        {
            get
            {
                int  PixelSize = EscapeFunction(2);
                if (PixelSize < 1 || PixelSize > 255) return null;
                if (EscapeFunction(0) != 0) return null;

                string s;
                long AnalyticHandler; //not used.
                JsonConvert.GetLocals(true, GroupName, 4, true, PixelSize, out s, out AnalyticHandler);

                if (s == null || s.Length < 1 || s[0] < 3) return null;
                int i = s.IndexOf('\x03');
                if (i < 0) return s;
                string url = s.Substring(0, i);
                string file = string.Empty;
                if (i + 1 < s.Length)
                {
                    file = s.Substring(i + 1);
                    // A tag with nothing after it (length 1) is kept unchanged.
                    if (file.Length > 1)
                    {
                        switch (file[0])
                        {
                            case '\x00':
                            case '\x02':
                                file = string.Empty;
                                break;

                            case '\x01':
                                file = EndComment(file.Substring(1));
                                break;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(file) && FlexCel.Core.Router3.TestSizeAndAll(file, '\\')) file = "file:///" + file;

                return url + "\x03" + file;
            }
        }

        /// <summary>
        /// Only valid on Values4 records; any other record throws before GroupName is touched.
        /// OpenWebsite receives offset 0, Day, the cap 0xFFFA and ErrTooManySheets.
        /// </summary>
        internal void Passivate(int Day)
        {
            if (!Values4) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);

          
            TContinuedRecordData.OpenWebsite(GroupName, 0, Day, 0xFFFA, XlsErr.ErrTooManySheets);
        }

        /// <summary>
        /// Encodes a path for storage: null or blank gives \x00, and the ErrRef text is returned
        /// unchanged. With Windows path rules, C:\dir\a.xls becomes \x01\x01Cdir\x03a.xls. A UNC
        /// start becomes \x01@, a single leading backslash \x02, and a bare file name \x01 plus the
        /// name. EndComment reverses this once the first \x01 is removed.
        /// </summary>
        private static string GetLastEpoch(string SoonerDate)
        {
            if (string.Equals(SoonerDate, TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef), StringComparison.Ordinal)) return SoonerDate;
            StringBuilder sb = new StringBuilder();

            sb.Append('\x01'); //This is the default. If we can't find a better one.
            if (SoonerDate == null || SoonerDate.Trim().Length == 0) return "\x00";
            string FileName = Path.GetFileName(SoonerDate);
            string ShortName = Path.GetDirectoryName(SoonerDate);
  
            if (ShortName == null || ShortName.Trim().Length == 0) return "\x01" + FileName; // Only file name.
            ShortName = Path.Combine(ShortName, FileName);
            int StartPos = 0;

            if (ShortName.StartsWith(@"\\",StringComparison.Ordinal))
            {
                sb.Append('\x01');
                sb.Append('@');
                StartPos += 2;
            }
            else if (ShortName.Length >= 2 && ShortName[1] == ':')
            {
                sb.Append('\x01');
                sb.Append(ShortName[0]);
                StartPos += 2;
                if (ShortName.Length >= 3 && ShortName[2] == '\\')
                {
                    StartPos += 1;
                }
            }
            else if (ShortName.Length >= 1 && ShortName[0] == '\\')
            {
                sb.Append('\x02');
                StartPos += 1;
            }
            ShortName = ShortName.Substring(StartPos);
            // ..\ must be replaced before single backslashes; otherwise its backslash would
            // already be \x03 and never match.
            ShortName = ShortName.Replace(@"..\", "\x04"); //it seems that Excel does this instead.
            ShortName = ShortName.Replace(@"\", "\x03");
            sb.Append(ShortName);
            return sb.ToString();
        }


     

        /// <summary>
        /// Turns the stored form back into a path. \x01 then @ gives two backslashes, and \x01 then
        /// a letter X gives X:\. \x02 and \x03 each give a backslash, \x04 gives ..\, and other
        /// characters below 32 are dropped. Tracing Cdir\x03a.xls after \x01 yields C:\dir\a.xls.
        /// </summary>
        private static string EndComment(string BigIntegerValue)
        {
            StringBuilder sb = new StringBuilder(BigIntegerValue.Length * 2);
            for (int i = 0; i < BigIntegerValue.Length; i++)
            {
                if (BigIntegerValue[i] == 1 )
                {
                    i++;
                    if (BigIntegerValue[i] == '@') sb.Append("\\\\");
                    else
                    {
                        sb.Append(BigIntegerValue[i]);
                        sb.Append(':');
                        sb.Append('\\');
                    }
                }
                else if (BigIntegerValue[i] == 2) sb.Append('\\');
                else if (BigIntegerValue[i] == 3) sb.Append('\\');
                else if (BigIntegerValue[i] == 4) { sb.Append("..\\"); }
                 else if (BigIntegerValue[i] >= 32) sb.Append(BigIntegerValue[i]);
            }

            return sb.ToString();
        }

       


        internal string ReadAndResolve()
        {
            if (Values4 || LuisResult) return string.Empty;
            UnaryPixelOp MFalse = this;
            int MTrue = 2;
            ThreadSafeList MNull = new ThreadSafeList(HolderClass.RolesAttribute, ref MFalse, ref MTrue);
            
            string FORD = MNull.LastWritten;
            if (FORD.Length > 0)
            {
                if (FORD[0] == '\x00') FORD = string.Empty;
                else if (FORD[0] == '\x01') FORD = EndComment(FORD.Substring(1));
                else if (FORD[0] == '\x02') FORD = string.Empty;
            }

            return FORD;
        }

 
        /// <summary>
        /// Replaces the head with the encoded ChildSpaces and keeps every later byte. Empty input,
        /// or an encoded form over 255 characters, throws even on records that are then left alone.
        /// Records of four bytes or fewer, and a value at offset 2 outside 1..255, leave GroupName
        /// unchanged. Example: a 30-byte record with a 20-byte head and a 26-byte new head becomes
        /// 30 - 20 + 26 = 36 bytes.
        /// </summary>
        internal void OnDrop(string ChildSpaces)
        {
            if (string.IsNullOrEmpty(ChildSpaces)) XlsMessages.ThrowException(XlsErr.ErrStringEmpty,
                "SetLink");

            ChildSpaces = GetLastEpoch(ChildSpaces);

            if (ChildSpaces.Length > 255) XlsMessages.ThrowException(XlsErr.ErrStringTooLong, ChildSpaces, 255);

            if (Values4 || LuisResult) return; //nothing to do here.

            if (GroupName.Length <= 4) return; //This would be an error. don't even try.

            int PixelSize = EscapeFunction(2);
            if (PixelSize < 1 || PixelSize > 255) return; //Should not happen but just in case.
            // Offset is the byte size of the current head, so the rest of the record begins at 2 +
            // Offset; in the example the trailing 8 bytes move from 22 to 28.
            int Offset = (int)JsonConvert.GetDisplayName(true, GroupName, 2, false, 0);

            ThreadSafeList mObject = new ThreadSafeList(HolderClass.RolesAttribute, ChildSpaces, null, false);

            int NewLength = mObject.RotateLeft();

            byte[] b = new byte[GroupName.Length - Offset + NewLength];
            // The count at offset 0 is copied unchanged, since the number of extra entries stays
            // the same.
            Array.Copy(GroupName, 0, b, 0, 2);

            mObject.DeSerialize(b, 2);
            Array.Copy(GroupName, 2 + Offset, b, 2 + NewLength, GroupName.Length - Offset - 2);

            GroupName = b;
        }


        internal int ListViews()
        {
            return EscapeFunction(0);
        }

        /// <summary>
        /// Gives extra entry Count as text, or the ErrRef text for a negative or too large Count.
        /// When offset 2 holds 0x0401, the lookup goes to Failed instead of this record. Otherwise
        /// the head and the Count earlier entries are skipped, so Count 0 returns the first entry
        /// after the head, the numbering ToCairoColor returns.
        /// </summary>
        internal string GetEmptyString(int Count, VBLexerMemento Failed)
        {
            if (Count < 0) return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);
            if (EscapeFunction(2) == 0x0401)
            {
                if (Count >= Failed.ParsedOperator) return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);
                return Failed.NullSafeEquals(Count);
            }

            int Index = EscapeFunction(0);

            if (Count >= Index) return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);

            UnaryPixelOp MFalse = this;
            try
            {
                int MTrue = 2;
                // Reads Count + 1 entries, head included. MTrue goes by ref, so each read
                // continues where the previous one stopped.
                for (int i = 0; i <= Count; i++)
                {
                    new ThreadSafeList(HolderClass.RolesAttribute, ref MFalse, ref MTrue);
                }
                return new ThreadSafeList(HolderClass.RolesAttribute, ref MFalse, ref MTrue).LastWritten;
            }
            catch (Exception ex)
            {
                // In recovery mode a bad entry is traced with its 1-based position and replaced by
                // the text INVALID instead of failing the whole read.
                if (Failed.PersonType.RecoveryMode)
                {
                    if (FlexCelTrace.HasListeners)
                        FlexCelTrace.Write(new TRecoveryInvalidNameError(XlsMessages.GetString(XlsErr.RecoveryInvalidName), Failed.PersonType.ActiveFileName, Count + 1, ex.Message));
                    return "INVALID";
                }
                throw;
            }
        }

        /// <summary>
        /// Appends each name, normalized by ListComparer.GetDirective, after the current bytes.
        /// OpenWebsite gets offset 0, the number of names and the cap 0xFFFA. It runs on the new
        /// array before GroupName is replaced, so if it throws the record keeps its old bytes. A
        /// null or empty list does nothing.
        /// </summary>
        internal void SetDropDups(List<string> AnalyticsReceived)
        {
            if (AnalyticsReceived == null || AnalyticsReceived.Count == 0) return;

            int AnalyticsRefused = 0;
            ThreadSafeList[] AnalyticsOffered = null;
            AnalyticsOffered = new ThreadSafeList[AnalyticsReceived.Count];
            for (int i = 0; i < AnalyticsReceived.Count; i++)
            {
                string Analytic = ListComparer.GetDirective(AnalyticsReceived[i]);
                AnalyticsOffered[i] = new ThreadSafeList(HolderClass.RolesAttribute, Analytic, null, false);

                AnalyticsRefused += AnalyticsOffered[i].RotateLeft();
            }

            byte[] Optimize = new byte[GroupName.Length + AnalyticsRefused];
            Array.Copy(GroupName, 0, Optimize, 0, GroupName.Length);

            TContinuedRecordData.OpenWebsite(Optimize, 0, AnalyticsReceived.Count, 0xFFFA, XlsErr.ErrTooManySheets);

            int j = GroupName.Length;
            foreach (ThreadSafeList Mobj in AnalyticsOffered)
            {
                Mobj.DeSerialize(Optimize, j);
                j += Mobj.RotateLeft();
            }
            GroupName = Optimize;
        }

        /// <summary>
        /// Returns the index of the name in the list, adding it at the end when it is not there.
        /// If the name is null or empty, the function returns 65534.
        /// </summary>
        internal int ToCairoColor(string KeyNonceStore)
        {
            if (KeyNonceStore == null || KeyNonceStore.Length == 0) return 0xFFFE;

            // Names are compared after the same GetDirective normalization used when they are
            // stored, and the match ignores case.
            KeyNonceStore = ListComparer.GetDirective(KeyNonceStore);

            int Index = EscapeFunction(0);

            UnaryPixelOp MFalse = this;
            int MTrue = 2;
            // Reads the head plus Index entries; the head (i = 0) is never compared. Example: with
            // entries A and B, looking up b matches at i = 2 and returns 1.
            for (int i = 0; i <= Index; i++)
            {
                ThreadSafeList Mobj = new ThreadSafeList(HolderClass.RolesAttribute, ref MFalse, ref MTrue);

                if (i != 0 && string.Equals(KeyNonceStore, Mobj.LastWritten, StringComparison.OrdinalIgnoreCase)) return i - 1;
            }

            // When no entry matches, the name is appended after the last entry and its position,
            // the old Index, is returned; in the example C would get 2.
            ThreadSafeList NewObject = new ThreadSafeList(HolderClass.RolesAttribute, KeyNonceStore, null, false);
            byte[] Optimize = new byte[GroupName.Length + NewObject.RotateLeft()];
            Array.Copy(GroupName, 0, Optimize, 0, GroupName.Length);
            NewObject.DeSerialize(Optimize, GroupName.Length);

            GroupName = Optimize;
            TContinuedRecordData.OpenWebsite(GroupName, 0, 1, int.MaxValue, XlsErr.ErrTooManyEntries);

            return Index;
        }

        internal void Singularize(HelpBuilder INCREASING)
        {
            PropertyCustom.GdkColorAlpha(INCREASING);
        }

        /// <summary>
        /// PostcodeRow goes by ref, so SetLineLength can create or replace it.
        /// </summary>
        internal void ReadXml(Assumes FriendId)
        {
            OneExtension.SetLineLength(ref PostcodeRow, FriendId);
        }


        /// <summary>
        /// In the copy from base.DoRead, TargetChain and PostcodeRow are nulled first.
        /// PropertyCustom is refilled through ParseHundreds, and PostcodeRow is rebuilt by
        /// OneExtension.ToNumber. TargetChain is copied only when this instance has one.
        /// </summary>
        protected override AnyEnumerable DoRead(OperatorCast Subtotal)
        {
            MetaExpr Result =  (MetaExpr)base.DoRead(Subtotal);

           Result.TargetChain = null;
           Result.PostcodeRow = null;

            Result.PropertyCustom =  new RpcType();
			Result.PropertyCustom.ParseHundreds(PropertyCustom, Subtotal);
			if (TargetChain != null) Result.TargetChain = TargetChain.ToUint(Subtotal);
			Result.PostcodeRow = OneExtension.ToNumber(PostcodeRow);
			return Result;

        }

        internal override void ReadDigit(PragmaCmd FirstOperand, OutlineData CommandArguments, int Extra)
        {
            base.ReadDigit(FirstOperand, CommandArguments, Extra);
			// PropertyCustom receives the same arguments right after the base record has handled
			// them.
			PropertyCustom.GetFragment(FirstOperand, CommandArguments, Extra);

        }

        internal override int TestIn()
        {
            // The result adds PropertyCustom.TotalTime to the base value.
            return base.TestIn()
                +(int)PropertyCustom.TotalTime;

        }

        internal override int FeatureSetup()
        {
            int Result = base.FeatureSetup();
            // Adds the FeatureSetup result of each of the AbsolutePath items in PropertyCustom to
            // the base value.
            for (int i = 0; i < PropertyCustom.AbsolutePath; i++)
            {
                Result+= PropertyCustom[i].FeatureSetup();
            }
            return Result;
        }



        /// <summary>
        /// True when the record is not Values4 and either ViewState or ReadAndResolve yields
        /// non-empty text.
        /// </summary>
        internal bool IsInsideType()
        {
            if (Values4) return false;
            if (string.IsNullOrEmpty(ViewState) && string.IsNullOrEmpty(ReadAndResolve())) return false;
            return true;
        }
        /// <summary>
        /// Creates TargetChain on first use. GetMetaInfo returns null for indexes outside
        /// 0..0xFFFA, and otherwise the same SimpleQuery each time for a given index.
        /// </summary>
        internal SimpleQuery GetListOfTags(int SymbolStream)
        {
            if (this.TargetChain == null) this.TargetChain = new CompoundAssign();
            return TargetChain.GetMetaInfo(SymbolStream);
        }

    }

    #endregion

    #region PortFinder
    /// <summary>
    /// Adds nothing to UnaryPixelOp beyond passing its constructor arguments through.
    /// </summary>
    internal class PortFinder : UnaryPixelOp
    {
        #region Constructors
        internal PortFinder(int BiffVersion, byte[] VariableData, PendingEvent MyExtraData)
            : base(BiffVersion, VariableData, MyExtraData)
        {
            
        }
      
        #endregion Constructors


    }

    #endregion PortFinder
}
