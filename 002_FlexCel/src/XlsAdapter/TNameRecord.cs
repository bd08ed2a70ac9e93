/*
 * Reads, holds and writes the defined-name records of a binary workbook stream, plus a companion
 * 2196 record whose two strings are parsed but which copies as null and saves no bytes. A name
 * record is parsed from raw bytes by the private constructor, built from a named range, or created
 * from explicit values. Each instance carries the formula tokens, option flags, a 0-based sheet
 * index and up to four extra strings. Editing methods pass the token list to PixelateEffect
 * helpers and turn token failures into a bad-name error that carries the name. Saving first
 * measures the record with TotalDataSize, then writes the layout the parsing constructor reads,
 * followed by a 2196 record with the name and comment when a comment is set; SaveToPxl writes a
 * shorter variant.
 */
using System;
using System.Text;
using System.Globalization;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Holds the two strings of a 2196 record, the same id TNameRecord.SaveToStream uses for a
    /// name's comment. It only takes part in loading: DoCopy returns null, SaveToStream writes
    /// nothing and both size methods report zero.
    /// </summary>
    internal class StoreResponse : TBaseRecord
    {

        #region Variables
        public string BusyWatch;

        public string PreJitDeny;

        #endregion Variables


        #region Constructors

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        internal StoreResponse(int formulaError, byte[] cryptorLog)
        {
            long bytesRead;
            // The two string lengths are 16-bit values at bytes 12 and 14, and the strings start
            // at byte 16, with the first one read into PreJitDeny.
            TRecordStrings.GetSession(true, cryptorLog, 16, true, ByteArrayConverter.GetUInt16(cryptorLog, 12), out this.PreJitDeny, out bytesRead);

            // The second string starts where the first ended, so the bytesRead from the first call
            // sets its offset; checked throws OverflowException rather than wrapping on a huge
            // count.
            TRecordStrings.GetSession(true, cryptorLog, checked(16 + (int)bytesRead), true, ByteArrayConverter.GetUInt16(cryptorLog, 14), out this.BusyWatch, out bytesRead);
        }

        #endregion Constructors

        #region XlsResult Members

        protected override TBaseRecord DoCopy(TCopyContext workflow)
        {
            return null;
        }

        internal override void SaveToStream(IXlsStreamWriter alias, TSaveData mvxable, int difference)
        {
        }

        internal override int TotalStreamSize()
        {
            return 0;
        }

        internal override int RecordId
        {
            get { return 2196; }
        }

        internal override int TotalDataSize()
        {
            return 0;
        }

        #endregion
    }

    internal class TNameRecord : TBaseRecord
    {

        #region Variables
        /// <summary>
        /// Record id reported by RecordId and written as the header id in SaveToStream; parsed
        /// records keep the id they were read with.
        /// </summary>
        private readonly int LineOffset;

        /// <summary>
        /// Formula tokens of the name; an empty list, never null in the shown constructors except
        /// when a caller passes null, means the name has no formula.
        /// </summary>
        internal TParsedTokenList RefKeywordRole;

        private string Eventbox;

        internal int CallConvWinapi;

        /// <summary>
        /// Option flags, written back unchanged by SaveToStream; bits 0x2 and 0x8 together mark a
        /// macro function.
        /// </summary>
        private readonly int XmlnsProperty;

        #region EProject flags
        /// <summary>
        /// One-character string taken from byte 2 when that byte is non-zero; it is written back
        /// only if it is a single ASCII letter.
        /// </summary>
        internal readonly string TheFilter;
        #endregion
        #region External Workbook flags
        /// <summary>
        /// 0-based sheet index, -1 for a global name; the stream holds this value plus one.
        /// </summary>
        internal int MachineHash;
        /// <summary>
        /// The four optional strings have their lengths packed one per byte at offsets 10 to 13 and
        /// are stored after the formula.
        /// </summary>
        internal readonly string SmallPrimes;
        internal readonly string EndElement;
        internal readonly string AwaitRole;
        internal readonly string MetadataSystem;
        /// <summary>
        /// Comment of the name; when non-empty, saving emits an extra 2196 record and the size
        /// methods count it.
        /// </summary>
        private string AssemblyRef;
        #endregion
        #endregion Variables

        #region Constructors
        /// <summary>
        /// Parses a name record body: flags at bytes 0-1, display character at byte 2, name length
        /// at byte 3, formula length at bytes 4-5, sheet index plus one at bytes 8-9, and the four
        /// string lengths at bytes 10-13. Variable data starts at byte 14 in the order name,
        /// formula, then the four strings. size2 counts the bytes consumed past byte 14, so each
        /// later read starts at 14 + size2.
        /// </summary>
        private TNameRecord(TNameList properties, int size, byte[] array, TTokenCache nonce)
        {
            // The caller's record id is kept so that RecordId and SaveToStream reproduce it
            // instead of a constant.
            this.LineOffset = size;

            this.XmlnsProperty = ByteArrayConverter.GetUInt16(array, 0);
            if (array[2] != 0)
            {
                TheFilter = Convert.ToString((char)array[2], System.Globalization.CultureInfo.InvariantCulture);
            }

            long bytesRead = 0;
            int size2 = 0;

            //Read Name
            if (array[3] > 0) TRecordStrings.GetSession(false, array, 14, true, array[3], out this.Eventbox, out bytesRead);
            // When the name length byte is zero no read happens and bytesRead stays 0, so the
            // formula is looked for right at byte 14.
            size2 = checked((int)(size2 + bytesRead));

            if (14 + size2 >= array.Length) //This is the case where there is no reference in the Rec.
                this.RefKeywordRole = new TParsedTokenList(null);
            else
            {
                bool okWarning;
                bool importPrecaution;
                // The token length from bytes 4-5 limits the parse; the two out flags are not used
                // further.
                this.RefKeywordRole = PixelateEffect.TestJavaScript(properties, -1, -1, array, 14 + size2, ByteArrayConverter.GetUInt16(array, 4), true, nonce, out okWarning, out importPrecaution);
            }

            // The formula length is added even when no formula was parsed, so the offset for the
            // optional strings follows the declared layout.
            size2 = checked(size2 + ByteArrayConverter.GetUInt16(array, 4));

            //Read Hash
            MachineHash = checked(ByteArrayConverter.GetUInt16(array, 8) - 1);

            //Read first length
            if ((14 + size2) < array.Length && array[10] > 0)
            {
                // Each optional string is read only if bytes remain and its length byte is
                // non-zero; a record that ends early leaves this string and the later ones null.
                TRecordStrings.GetSession(false, array, 14 + size2, true, array[10], out this.SmallPrimes, out bytesRead);
                size2 = checked((int)(size2 + bytesRead));
            }

            //Read second length
            if ((14 + size2) < array.Length && array[11] > 0)
            {
                TRecordStrings.GetSession(false, array, 14 + size2, true, array[11], out this.EndElement, out bytesRead);
                size2 = checked((int)(size2 + bytesRead));
            }

            //Read third length
            if ((14 + size2) < array.Length && array[12] > 0)
            {
                TRecordStrings.GetSession(false, array, 14 + size2, true, array[12], out this.AwaitRole, out bytesRead);
                size2 = checked((int)(size2 + bytesRead));
            }

            //Read fourth length
            if ((14 + size2) < array.Length && array[13] > 0)
            {
                TRecordStrings.GetSession(false, array, 14 + size2, true, array[13], out this.MetadataSystem, out bytesRead);
                size2 = checked((int)(size2 + bytesRead));
            }
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        internal static TNameRecord TestBlobSAS(TNameList properties, int size, byte[] array, TTokenCache nonce)
        {
            return new TNameRecord(properties, size, array, nonce);
        }

        /// <summary>
        /// Creates a new name record containing all the elements from a TXlsNamedRange.
        /// </summary>
        /// <param name="name">Range to convert.</param>
        /// <param name="xls">ExcelFile where the range exists.</param>
        internal TNameRecord(TXlsNamedRange name, ExcelFile xls, TWorkbookGlobals pos)
        {
            // 24 is also the id given by GetTemplate and GetUnixTime and the first byte written by
            // SaveToPxl; the display character and the four extra strings stay null here.
            this.LineOffset = 24;

            //Read Reference
            RefKeywordRole  = name.TestTryCatch(xls, 0);

            //Read Options
            XmlnsProperty = (int)name.OptionFlags;

            //Read Hash: the sheet the name is local to, 0-based (-1 for a global name) from the 1-based NameSheetIndex
            MachineHash = name.NameSheetIndex - 1;

            //Read First Name
            Eventbox = name.Name;

            //Comment
            AssemblyRef = name.Comment;
        }


        /// <summary>
        /// Creates a new name record based on defined parameters.
        /// </summary>
        internal TNameRecord(int size, TParsedTokenList refers, int hash, 
            string name, string first, int diffOffset, string second, string third, 
            string fourth, string description, string comment)
        {
            this.LineOffset = size;
            RefKeywordRole = refers;
            // The parameter named hash fills the option flags and diffOffset fills the sheet
            // index; GetTemplate, GetUnixTime, WriteReadWrite and DoCopy pass their values in that
            // order.
            XmlnsProperty = hash;
            Eventbox = name;
            TheFilter = first;
            MachineHash = diffOffset;

            SmallPrimes = second;
            EndElement = third;
            AwaitRole = fourth;
            MetadataSystem = description;
            AssemblyRef = comment;
        }

        /// <summary>
        /// Builds a name with id 24, no formula and zero flags, whose sheet-index slot receives xf
        /// (-1 would make it global).
        /// </summary>
        internal static TNameRecord GetTemplate(string alias, int xf)
        {
            TParsedTokenList tokens = new TParsedTokenList(null);
            return new TNameRecord(24, tokens, 0, alias, null, xf, null, null, null, null, null);
        }

        internal static TNameRecord GetUnixTime(string chartName, bool protectProjectWindow)
        {
            TParsedTokenList refKeyWord = null;
            // The local named size is passed as option flags: 14 without protection, 11 with it.
            // Both values have bits 0x2 and 0x8 set, so IsMacroFunction is true either way; only
            // the protected form gets a formula made of a single #NAME? error token.
            int size = 14;
            if (protectProjectWindow)
            {
                refKeyWord = new TParsedTokenList(new TParsedToken[]{new FlexCel.Core.TErrorConstToken(TFlxFormulaErrorValue.ErrName)});
                size = 11;
            }
            else
            {
                refKeyWord = new TParsedTokenList(null);
            }

            // A sheet index of -1 makes the name global, which SaveToStream writes as 0.
            return new TNameRecord(24, refKeyWord, size, chartName, null, -1, null, null, null, null, null);
        }

        #endregion Constructors

        #region Properties
        internal override int RecordId
        {
            get { return LineOffset; }
        }


        /// <summary>
        /// Moves the sheet index by size when it is at or after first: with MachineHash 3, first 2
        /// and size 2 the index becomes 5. A global -1 stays put for any non-negative first, and
        /// the value 65535 is never shifted.
        /// </summary>
        internal void SetExpandedSql(int first, int size)
        {
            if (MachineHash != 65535 && MachineHash >= first)
            {
                MachineHash = checked(MachineHash + size);
                // Indexes above 65531 raise ErrTooManySheets, so the value plus one that
                // SaveToStream writes stays inside 16 bits.
                if (MachineHash > 65535 - 4) XlsMessages.ThrowException(XlsErr.ErrTooManySheets, MachineHash, 65535 - 4);
            }
        }

        #endregion

        #region Utils

        /// <summary>
        /// Shared by ToPercent and CreateMarker. Passes the tokens and range to
        /// PixelateEffect.AddAcceptType and reports an ETokenException as ErrBadName with this name
        /// and the failing token, so the error says which name could not be adjusted.
        /// </summary>
        private void CreateUserData(TXlsCellRange address, int skipCount, int noCalc, int hash, int line, TCopyContext startMethods)
        {
            try
            {
                PixelateEffect.AddAcceptType(RefKeywordRole, address, -1, -1, skipCount, noCalc, hash, line, startMethods, true, null);
            }
            catch (ETokenException ex)
            {
                XlsMessages.ThrowException(XlsErr.ErrBadName, this.Name, ex.Token);
            }


        }


        internal void ToPercent(TXlsCellRange address, int skipCount, int noCalc, TCopyContext ntp)
        {
            CreateUserData(address, skipCount, noCalc, 0, 0, ntp);
        }

        internal void CreateMarker(int hash, int line, TCopyContext ntp)
        {
            // An empty range (0,0,-1,-1) with zero counts, so only hash and line carry information
            // to AddAcceptType.
            CreateUserData(new TXlsCellRange(0,0,-1,-1), 0, 0, hash, line, ntp);
        }


        /// <summary>
        /// Same error translation as CreateUserData, wrapped around PixelateEffect.ShiftLeftTest.
        /// </summary>
        private void Remove1(TXlsCellRange address,  int hash, int line,  TCopyContext workflow)
        {
            try
            {
                PixelateEffect.ShiftLeftTest(RefKeywordRole, address, -1, -1, hash, line, workflow, null);
            }
            catch (ETokenException ex)
            {
                XlsMessages.ThrowException(XlsErr.ErrBadName, this.Name, ex.Token);
            }
        }

        internal void AddCandidate(TXlsCellRange address, int skipCount, int noCalc, TCopyContext workflow)
        {
            // skipCount and noCalc land in Remove1's hash and line parameters.
            Remove1(address, skipCount, noCalc, workflow);
        }



        internal void TestAccess(string xlsSheetName, string worksheetName)
        {
            RefKeywordRole.RemoveTail(xlsSheetName, worksheetName);
        }

        internal void BuildResult(TNameUsageMap editOverrides)
        {
            try
            {
                // Errors from ConvertAlias are reported as ErrBadName carrying this name, the same
                // way as in the other token helpers.
                PixelateEffect.ConvertAlias(RefKeywordRole, editOverrides);
            }
            catch (ETokenException ex)
            {
                XlsMessages.ThrowException(XlsErr.ErrBadName, this.Name, ex.Token);
            }
        }
        /// <summary>
        /// Works on a copy made by CopyOrNull, so this record's sheet index is not touched. The
        /// copy gets first as its sheet index, and CreateMarker then runs on the copy's tokens with
        /// skipCount and noCalc as hash and line.
        /// </summary>
        internal TNameRecord ParseIf(int first, int skipCount, int noCalc, TCopyContext workflow)
        {
            TNameRecord rec = (TNameRecord)TBaseRecord.CopyOrNull(this, workflow);

            rec.MachineHash = first;
            rec.CreateMarker(skipCount, noCalc, workflow);

            return rec;
        }

        /// <summary>
        /// Writes, after the base data: id 24, only bit 0 of the flags, the name length in UTF-16
        /// units, the formula size, the sheet index plus one, the UTF-16 name, and then the
        /// converted formula bytes.
        /// </summary>
        internal override void SaveToPxl(TPxlStream hexTable, int q, TPxlSaveData isAInitialized)
        {
            base.SaveToPxl(hexTable, q, isAInitialized);

            SparkleSetup page = new SparkleSetup();
            int size = 0;
            CountComparer objectCount = page.StrongConnect(TFormulaEncoder.Encode(
                    isAInitialized.Drvdcls.Names, RefKeywordRole, TFormulaKind.Watches, out size),
                0, isAInitialized.Drvdcls, isAInitialized.Drvdcls.ExternalReferences);

            // A non-null result is the token the conversion stopped at: the method returns before
            // writing any name bytes, so nothing after the base data is written in that case.
            if (objectCount != null) return;

            hexTable.WriteByte(24);
            hexTable.WriteUInt16((ushort)(this.OptionFlags & 1));

            byte[] eventName = System.Text.Encoding.Unicode.GetBytes(this.Name);
            // A name longer than 255 UTF-16 units makes the checked byte cast throw
            // OverflowException.
            hexTable.WriteByte(checked((byte)((eventName.Length / 2))));

            //RefersTo
            int elementContent = page.d2ce17fc77c4e4fe68f0725186397bd4d;
            hexTable.WriteUInt16(checked((ushort)elementContent));

            ushort attributeAccess = checked((ushort)(this.MachineHash + 1));
            // A global -1 gives 0, which is written as 0xFFFF instead; sheet 2 is written as 3.
            if (attributeAccess == 0) attributeAccess = 0xFFFF;
            hexTable.WriteUInt16(attributeAccess);

            hexTable.Write(eventName, 0, eventName.Length);

            byte[] elemContentNames = new byte[elementContent];

            // The buffer has exactly the formula size read from page, and AddAfterStop fills it
            // from offset 0.
            page.AddAfterStop( elemContentNames, 0);
            hexTable.Write(elemContentNames, 0, elementContent);
        }


        /// <summary>
        /// Never returns null, because a missing name reads as empty; NameLength and the writers
        /// rely on this.
        /// </summary>
        internal string Name
        {
            get
            {
                if (this.Eventbox == null) return string.Empty;
                return this.Eventbox;
            }
            set
            {
                // A new value that differs only in letter case is ignored, so renaming "Total" to
                // "TOTAL" keeps "Total".
                if (string.Equals(Name, value, StringComparison.OrdinalIgnoreCase)) return;

                this.Eventbox = value;
            }
        }

        internal string Comment
        {
            get
            {
                return this.AssemblyRef;
            }
            set
            {
                AssemblyRef = value;
            }
        }
        internal int NameLength
        {
            get
            {
                return Name.Length;
            }
        }

        internal int OptionFlags
        {
            get
            {
                return this.XmlnsProperty;
            }
        }

        internal bool IsMacroFunction
        {
            get
            {
                // Bits 0x2 and 0x8 must both be set: flags 0x0A or 0x0E qualify, while 0x02 alone
                // does not.
                return (OptionFlags & 0xA) == 0xA;
            }
        }

        /// <summary>
        /// True for a macro function name, under the name the names list reads it by when it copies names
        /// between sheets (those are never copied).
        /// </summary>
        internal bool ObjectModel => IsMacroFunction;

        /// <summary>
        /// True when the name has a formula, under the name the names list reads it by: a name with a formula
        /// is kept when the unused names are removed.
        /// </summary>
        internal bool MicrocodeOff => HasTokens;

        /// <summary>
        /// The error text of the first external name error that matched this name (see TNameList.AddError).
        /// </summary>
        internal string ErrorValue;

        internal TParsedTokenList FormulaData
        {
            get
            {
                return this.RefKeywordRole;
            }
            set
            {
                RefKeywordRole = value;
            }
        }

        #region Members used under their hash names
        // Each stands for the member named in its body.
        /// <summary>The formula tokens, as the xlsx reader sets them once every name is known.</summary>
        internal TParsedTokenList v7283bcc6acff4ac2be981eddd9ba8ba0
        {
            get { return FormulaData; }
            set { FormulaData = value; }
        }

        /// <summary>The option flags, as the xlsx writer writes hidden, function, vbProcedure, xlm and the function group.</summary>
        internal int v46875ad594254f19bdd3c367c76ff068 => OptionFlags;

        /// <summary>The comment, as the xlsx writer writes it.</summary>
        internal string ke6b0da79ef0a4d6aa5e6046161d0c36a => Comment;

        /// <summary>
        /// True for a macro (add-in) function name: the xlsx writer writes no defined name for it, a formula
        /// calling the function finds its name by it, and it stays global when names are copied.
        /// </summary>
        internal bool bb11599936ab64487b4dfc8c2200d4379 => IsMacroFunction;
        #endregion

        internal bool HasTokens
        {
            get
            {
                // Parsed records without formula bytes and names from GetTemplate get an empty
                // list, so this returns false for them.
                return this.RefKeywordRole.Count > 0;
            }
        }

        /// <summary>
        /// Copies every field except the formula, which becomes an empty token list.
        /// </summary>
        internal TNameRecord WriteReadWrite()
        {
            return new TNameRecord(this.LineOffset, new TParsedTokenList(null),
                this.OptionFlags,  this.Name, this.TheFilter, this.MachineHash,
                this.SmallPrimes, this.EndElement, this.AwaitRole, this.MetadataSystem, this.AssemblyRef);
        }


        /// <summary>
        /// Adjusts the tokens through PixelateEffect.SetBoundary, reporting a token failure as
        /// ErrBadName, then sets the sheet index to workflow.GotoRemoval. It changes and returns
        /// this same instance, not a copy.
        /// </summary>
        internal TNameRecord GetAncestors(TCopyContext workflow)
        {
            try
            {
                PixelateEffect.SetBoundary(RefKeywordRole, workflow);
            }
            catch (ETokenException ex)
            {
                XlsMessages.ThrowException(XlsErr.ErrBadName, this.Name, ex.Token);
            }

            this.MachineHash = workflow.GotoRemoval;

            return this;
        }

        /// <summary>
        /// Evaluates the formula and reads the result as references. A single TCellRef fills every
        /// output, using the same cell for both ends. Exactly two refs fill the first-end values
        /// from the first ref and the last-end values from the second. Any other result sets all
        /// five outputs to -1.
        /// </summary>
        internal void UnloadModule(ExcelFile xls, out int formulaPosition, out int formulaComment,  out int nameSheetIndex, out int localNameIndex, out int localSheetIndex)
        {
           object t = RefKeywordRole.DoNotLog(new TFormulaCellContext(xls, 0,0,0,0,0,0,0,false), new TEvalState(), default(TEvaluationId));
           TCellRef twoScalars = t as TCellRef;

           if (twoScalars != null)
           {
               // The reference fields are 1-based and are turned 0-based by subtracting one.
               formulaPosition = checked(twoScalars.FireMethod - 1);
               formulaComment = checked(twoScalars.GetterRole - 1);
               nameSheetIndex = checked(twoScalars.Scrollable - 1);
               localNameIndex = checked(twoScalars.GetterRole - 1);
               localSheetIndex = checked(twoScalars.Scrollable - 1);
               return;
           }

           TCellRef[] twoNames = t as TCellRef[];

            if (twoNames == null || twoNames.Length != 2)
            {
                formulaPosition = -1;
                formulaComment = -1;
                localNameIndex = -1;
                nameSheetIndex = -1;
                localSheetIndex = -1;
                return;
            }

            // formulaPosition is kept only when both ends share FireMethod: values 3 and 3 give 2,
            // while 3 and 4 give -1.
            if (twoNames[0].FireMethod == twoNames[1].FireMethod)
            {
                formulaPosition = checked(twoNames[0].FireMethod - 1);
            }
            else
            {
                formulaPosition = -1;
            }

            formulaComment = checked(twoNames[0].GetterRole - 1);
            nameSheetIndex = checked(twoNames[0].Scrollable - 1);
            localNameIndex = checked(twoNames[1].GetterRole - 1);
            localSheetIndex = checked(twoNames[1].Scrollable - 1);
        }

        /// <summary>
        /// Runs the full evaluation and keeps only formulaPosition, so the result is -1 unless the
        /// formula gives one reference, or two whose ends share FireMethod.
        /// </summary>
        internal int Described(ExcelFile xls)
        {
            int formulaPosition, formulaComment, nameSheetIndex, localSheetIndex, localNameIndex;

            UnloadModule(xls, out formulaPosition, out formulaComment, out nameSheetIndex, out localNameIndex, out localSheetIndex);

            return formulaPosition;
        }

        internal bool ParseNew(TExternalReferences internals)
        {
            return PixelateEffect.TestTwoSymbols(RefKeywordRole, internals);
        }

        #endregion

        #region XlsResult Members

        /// <summary>
        /// Counts the body, its 4-byte header and, when a comment is set, the whole 2196 record
        /// measured by CanSetIP.
        /// </summary>
        internal override int TotalStreamSize()
        {
            return checked(TotalDataSize() + 4 + this.CanSetIP());
        }

        /// <summary>
        /// 14 fixed bytes (flags through the packed string lengths), plus the encoded formula size,
        /// plus each string without its length byte. SaveToStream writes this value as the record
        /// length, so it has to match the bytes written after the header.
        /// </summary>
        internal override int TotalDataSize()
        {
            return checked(14 + PixelateEffect.Test2x0(this.RefKeywordRole, TFormulaKind.Watches) +
                AddColumns(Eventbox) + AddColumns(SmallPrimes) + AddColumns(EndElement) + AddColumns(AwaitRole) + AddColumns(MetadataSystem));

        }

        /// <summary>
        /// Adds the comment record's 4-byte header to its body size; returns zero without a
        /// comment, matching SaveToStream, which writes that record only for a non-empty comment.
        /// </summary>
        private int CanSetIP()
        {
            if (this.AssemblyRef == null || this.AssemblyRef.Length == 0) return 0;
            return checked(4 + this.SimulateData());
        }

        /// <summary>
        /// Body of the comment record: 16 fixed bytes (the repeated id, ten zero bytes and the
        /// packed lengths), plus the name and the comment clipped to 255 characters, both without
        /// length prefixes.
        /// </summary>
        private int SimulateData()
        {
            if (this.AssemblyRef == null || this.AssemblyRef.Length == 0) return 0;
            return checked(
                8 + 8 + TNameRecord.TestFreeze(TNameRecord.ReadHeader(this.AssemblyRef)) + TNameRecord.TestFreeze(this.Eventbox));
        }

        private static string ReadHeader(string bufferElement)
        {
            // Comments are cut to 255 characters when measured and written.
            if (bufferElement == null || bufferElement.Length <= 255) return bufferElement;

            return bufferElement.Substring(0, 255);
        }

        /// <summary>
        /// Bytes a string takes once its one-byte length prefix is removed; null and empty count
        /// zero, matching WndProc, which writes nothing for them.
        /// </summary>
        private static int AddColumns(string func)
        {
            if (func == null || func.Length == 0) return 0;

            TXlsString mapGetter = new TXlsString(TStringLengthType.OneByte, func, null, false);

            return checked(mapGetter.OpenReadAsync() - 1);

        }

        /// <summary>
        /// Same measure built with a two-byte length type, so two bytes are subtracted instead of
        /// one.
        /// </summary>
        private static int TestFreeze(string func)
        {
            if (func == null || func.Length == 0) return 0;

            TXlsString mapGetter = new TXlsString(TStringLengthType.TwoBytes, func, null, false);

            return checked(mapGetter.OpenReadAsync() - 2);

        }
        /// <summary>
        /// Adds a string's length into hash at bit offset index, one byte per string. A string over
        /// 255 characters raises ErrNameTooLong instead of spilling into the next byte. Example:
        /// lengths 2 and 3 at offsets 0 and 16 give 2 + 196608 = 196610.
        /// </summary>
        private static void Precalculate(ref uint hash, string s, int index)
        {
            if (s == null || s.Length == 0) return;

            if (s.Length > 0xFF) FlxMessages.ThrowException(FlxErr.ErrNameTooLong, 0xFF);

            hash = checked(hash + ((uint)s.Length << index));
        }

        /// <summary>
        /// Writes the string bytes without their length prefix, because the lengths are already
        /// packed into the fixed fields; null or empty writes nothing.
        /// </summary>
        private static void WndProc(IXlsStreamWriter alias, string s)
        {
            if (s == null || s.Length == 0) return;

            TXlsString mapGetter = new TXlsString(TStringLengthType.OneByte, s, null, false);

            byte[] ptg = new byte[checked(mapGetter.OpenReadAsync() - 1)];
            mapGetter.ReadCustomMod(ptg, 0, false);
            alias.CreatePush(ptg, ptg.Length);
        }

        /// <summary>
        /// Writes the header with TotalDataSize as its length, then the fixed fields in the order
        /// the parsing constructor reads them: flags, display character with name length, formula
        /// size, a zero word, sheet index plus one, and the packed string lengths. After them come
        /// the name, the formula and the four strings.
        /// </summary>
        internal override void SaveToStream(IXlsStreamWriter alias, TSaveData mvxable, int difference)
        {
            alias.MakeVariable(checked((ushort)this.LineOffset), checked((ushort)TotalDataSize()));
            alias.ExpandNodes((ushort)this.XmlnsProperty);
            // Checked before the name length is shifted into the high byte of a 16-bit value,
            // where more than 255 would not fit.
            if (this.NameLength > 0xFF) FlxMessages.ThrowException(FlxErr.ErrNameTooLong, 0xFF);

            byte displayChar = 0;
            // Only a single ASCII letter is kept as the display character; anything else writes 0,
            // which the parsing constructor treats as no character.
            if (this.TheFilter != null && this.TheFilter.Length == 1)
            {
                char d = this.TheFilter[0];

                if ((d >= 'A' && d <= 'Z') || (d >= 'a' && d <= 'z'))
                {
                    displayChar = (byte)d;
                }

            }

            alias.ExpandNodes(checked((ushort)(displayChar + (this.NameLength << 8))));

            int size;
            byte[] tableBucked = TFormulaEncoder.Encode(mvxable.EndXPos.Names,
               this.RefKeywordRole, TFormulaKind.Watches, out size);

            alias.ExpandNodes(checked((ushort)size));
            alias.ExpandNodes(0);
            // Unchecked cast: a global -1 writes 0, which the parsing constructor turns back into
            // -1.
            alias.ExpandNodes((ushort)(this.MachineHash + 1));

            uint hash = 0;
            // The packed lengths occupy the bytes the parsing constructor reads as array[10] to
            // array[13].
            Precalculate(ref hash, this.SmallPrimes, 0);
            Precalculate(ref hash, this.EndElement, 8);
            Precalculate(ref hash, this.AwaitRole, 16);
            Precalculate(ref hash, this.MetadataSystem, 24);
            alias.SetReadRole(hash);

            TNameRecord.WndProc(alias, this.Name);

            // The formula goes between the name and the extra strings, the same order the parsing
            // constructor reads.
            alias.CreatePush(tableBucked, tableBucked.Length);

            TNameRecord.WndProc(alias, this.SmallPrimes);
            TNameRecord.WndProc(alias, this.EndElement);
            TNameRecord.WndProc(alias, this.AwaitRole);
            TNameRecord.WndProc(alias, this.MetadataSystem);

            // A non-empty comment adds a separate 2196 record, sized by SimulateData and already
            // counted in TotalStreamSize. Its packed lengths put the name length at bit 0 and the
            // clipped comment length at bit 16.
            if (this.AssemblyRef != null && this.AssemblyRef.Length > 0)
            {
                alias.MakeVariable(2196, checked((ushort)SimulateData()));
                alias.ExpandNodes(2196);

                alias.CreatePush(new byte[10], 10);

                hash = 0;
                Precalculate(ref hash, this.Eventbox, 0);
                Precalculate(ref hash, TNameRecord.ReadHeader(this.AssemblyRef), 16);
                alias.SetReadRole(hash);

                TNameRecord.WndProc(alias, this.Name);
                TNameRecord.WndProc(alias, TNameRecord.ReadHeader(this.AssemblyRef));
            }
        }
        #endregion

        #region XlsResult Members


        protected override TBaseRecord DoCopy(TCopyContext workflow)
        {
            // Unlike WriteReadWrite, this keeps the formula, passing the token list through
            // Reshow.
            return new TNameRecord(this.LineOffset, this.RefKeywordRole.Reshow(),
                this.OptionFlags, this.Name, this.TheFilter, this.MachineHash,
                this.SmallPrimes, this.EndElement, this.AwaitRole, this.MetadataSystem, this.AssemblyRef);
        }
        #endregion
    }
}
