/*
 * Holds one conditional-format style record and converts it between objects and a binary record
 * body. The record carries fill, font, border and alignment values, each paired with flag fields
 * that say which values are actually set. BIDivide walks those flags in a fixed order and emits
 * one property per set value. A null stream only counts properties and bytes, so the same routine
 * gives both the size and the written bytes. DeleteBlobImpl reads the same property layout back,
 * setting each value together with its flag. Equality, hashing and the merge helpers look only at
 * flagged values.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;
using System.Text;
using System.Drawing;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Record object whose fields come in value/flag pairs: a value only counts for output,
    /// comparison and merging when its companion flag is set.
    /// </summary>
    internal class WriteCommit:OrderDtoString
    {
        #region Fields
        /// <summary>
        /// Font values, with BlankBuffer holding the flags that say which of them apply; LengthIs60
        /// creates the two together.
        /// </summary>
        public TFlxFont Checkpoints;
        public TFlxApplyFont BlankBuffer;

        /// <summary>
        /// Written as property 38 (a string cut to 255 characters) plus property 41 (a 16-bit
        /// number); DeleteBlobImpl rebuilds it only when both are present.
        /// </summary>
        public MemberName IteratorScopes;

        /// <summary>
        /// Fill values and their flags in Folder; fill properties are emitted only when
        /// IllegalAsync finds at least one Folder flag set.
        /// </summary>
        public TFlxFillPattern SpacesPath;
        public TCondFmtApplyFill Folder;

        /// <summary>
        /// Alignment values, and FromIdProperty flags selecting which of properties 15 to 22 and 42
        /// are written from them.
        /// </summary>
        public LeafIndex Skydrive;
        public BsonTimestamp FromIdProperty;

        /// <summary>
        /// Border sides with their per-side flags in Initial; BeforeSelf creates both together.
        /// </summary>
        public TFlxBorders MeetingRoom;
        public TFlxApplyBorders Initial;

        /// <summary>
        /// Holds the values and flags for properties 11 and 12, which BIDivide writes just after
        /// the border sides.
        /// </summary>
        public BsonChunk LazyCollection;

        /// <summary>
        /// Value pair for properties 43 and 44; Family holds the flags that select which of them
        /// are written.
        /// </summary>
        public LocatedToken NotCapable;
        public LocatedToken Family;

        /// <summary>
        /// Filled by AddHwndHook and carried through copy, Equals and GetHashCode; BIDivide does
        /// not write it.
        /// </summary>
        internal FloodTool Pencil;
        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of the WriteCommit class.
        /// </summary>
        public WriteCommit()
        {
            // Default vertical alignment; it is written as property 16 only if
            // FromIdProperty.Invoking gets set.
            Skydrive.PrepareTimeout = TVFlxAlignment.bottom;
            // Default for the property 43 value; it is written only when Family.Granted is set,
            // and a read record with property 43 overwrites it.
            NotCapable.Granted = true;
        }

        /// <summary>
        /// Runs the default constructor first, so these defaults apply before DeleteBlobImpl
        /// overwrites whatever the record body contains; the int argument is not used.
        /// </summary>
        internal WriteCommit(int ignored, byte[] data) : this()
        {
            DeleteBlobImpl(data);
        }
        #endregion

        #region Publics
        /// <summary>
        /// Creates the font and its flag set as a pair only when the font is missing, so values
        /// already read are kept when later properties call this again.
        /// </summary>
        internal void LengthIs60()
        {
            if (Checkpoints == null)
            {
                Checkpoints = new TFlxFont();
                BlankBuffer = new TFlxApplyFont();
            }
        }

        /// <summary>
        /// Tests Initial, not MeetingRoom, so it can leave MeetingRoom null while creating the flag
        /// set and LazyCollection.
        /// </summary>
        internal void CreateViews()
        {
            if (Initial == null)
            {
                Initial = new TFlxApplyBorders();
                LazyCollection = new BsonChunk();
            }
        }
        /// <summary>
        /// When MeetingRoom is null it also creates new Initial and LazyCollection objects,
        /// replacing any already present; afterwards all three exist for the border readers.
        /// </summary>
        internal void BeforeSelf()
        {
            if (MeetingRoom == null)
            {
                MeetingRoom = new TFlxBorders();
                Initial = new TFlxApplyBorders();
                LazyCollection  = new BsonChunk();
            }
        }

        internal void CreateEntry(MemberName range)
        {
            IteratorScopes = range;
        }

        internal void TestAppend(TFlxFillPattern fill, TCondFmtApplyFill applyFill)
        {
            SpacesPath = fill;
            Folder = applyFill;
        }

        /// <summary>
        /// Hands the Pencil field to FloodTool by reference together with the stream, so FloodTool
        /// can replace the field.
        /// </summary>
        internal void AddHwndHook(ChunkedSeq stream)
        {
            FloodTool.SaveStreamHead(ref Pencil, stream);
        }
        #endregion

        /// <summary>
        /// Builds an independent copy. The font, font flags, borders, border flags and
        /// LazyCollection go through Clone or OutputTypes. The flag structs and alignment values
        /// are assigned as they are. IteratorScopes is passed through WithDefault together with the
        /// list argument.
        /// </summary>
        protected override OrderDtoString ASeqIEnumWorks(TConditionalFormatList rootDivName)
        {
            WriteCommit fCopy = new WriteCommit();
            if (Checkpoints != null)
                fCopy.Checkpoints = (TFlxFont)Checkpoints.Clone();
            if (BlankBuffer != null)
                fCopy.BlankBuffer = (TFlxApplyFont)BlankBuffer.Clone();

            fCopy.IteratorScopes = (MemberName) WithDefault(IteratorScopes, rootDivName);
            // Clone is called on SpacesPath without a null test, unlike the font and border fields
            // above.
            fCopy.SpacesPath = SpacesPath.Clone();
            fCopy.Folder = Folder;
            fCopy.Skydrive = Skydrive;
            fCopy.FromIdProperty = FromIdProperty;

            if (MeetingRoom != null)
                fCopy.MeetingRoom = (TFlxBorders)MeetingRoom.Clone();
            if (Initial != null)
                fCopy.Initial = (TFlxApplyBorders)Initial.Clone();

            if (LazyCollection != null)
                fCopy.LazyCollection = LazyCollection.OutputTypes();

            fCopy.NotCapable = NotCapable;
            fCopy.Family = Family;


            // Pencil is copied through FloodTool rather than assigned.
            fCopy.Pencil = FloodTool.GetXmlRoot (Pencil);


            return fCopy;
        }

        /// <summary>
        /// Returns the record id that AddRange also writes as the first value of the body.
        /// </summary>
        internal override int Callstack
        {
            get
            {
                return 0x88D;
            }
        }

        /// <summary>
        /// Runs BIDivide twice: first without a stream, to learn the property count and total size
        /// for the header, then with the stream to write the properties. Both runs see the same
        /// fields, so the header matches what follows.
        /// </summary>
        internal override void AddRange(OemSymbol stream, LogEnabler iStream, int index)
        {
            int size;

            //we need to calculate the size, so we do the whole code.);
            int count;
            BIDivide(null, null, out count, out size);

            // The record id and the size from the dry run go first; the body then starts with the
            // id again.
            stream.IsHostInList(0x88D, (UInt16)size);
            stream.AddRight(0x88D);
            // The header fills exactly the starting 18 bytes that BIDivide counts: 2 for the id,
            // 10 zero bytes, then three 16-bit values, the last being the property count.
            // DeleteBlobImpl reads that count back at offset 16.
            stream.TestSQLite10(new byte[10], 10);
            stream.AddRight(3);
            stream.AddRight(0); //_capabilities
            stream.AddRight((UInt16)count);
            // The second run gets the real palette, so colors are encoded; in the dry run
            // CtorNullString returns zero bytes of the same length, which keeps the size equal.
            BIDivide(iStream.ReuseSlot, stream, out count, out size);
        }

        /// <summary>
        /// Walks every set flag in a fixed id order and emits one property per value through the
        /// writer helpers. Each helper increases chkSz by one and cchSz by the property's full
        /// length, including its 4-byte id-and-length prefix. A null rOri skips all writing, which
        /// is how AddRange and SetFlag get sizes.
        /// </summary>
        private void BIDivide(FlexCel.Core.IFlexCelPalette palette, OemSymbol rOri, out int  chkSz, out int  cchSz)
        {
            chkSz = 0;
            // 18 is the fixed body header written by AddRange before the first property.
            cchSz = 18;

            if (IllegalAsync())
            {
                // A gradient fill is written as property 3 followed by one property 4 per stop, in
                // array order; the pattern and color flags are not consulted in that case.
                if (SpacesPath.Pattern == TFlxPatternStyle.Gradient)
                {
                    AddInstance (rOri, 3, GetHttpHandler (SpacesPath.Gradient), 0, ref chkSz, ref cchSz); //gradient start
                    for (int i = 0; i < SpacesPath.Gradient.Stops.Length; i++)
                    {
                        AddInstance(rOri, 4, EvaluateTest (palette, SpacesPath.Gradient.Stops[i], i), 0, ref chkSz, ref cchSz); //gradient stop
                    }
                }
                else
                {
                    // Pattern, foreground and background are written separately, each only if its
                    // own flag is set.
                    if (Folder.Pattern) MakeSafe(rOri, 0, TestScope (SpacesPath.Pattern), ref chkSz, ref cchSz); //fnPattern
                    if (Folder.FgColor) ParseStatement(palette, rOri, 1, SpacesPath.FgColor, TAutomaticColor.DefaultForeground, ref chkSz, ref cchSz); //fnFgColor
                    if (Folder.BgColor) ParseStatement(palette, rOri, 2, SpacesPath.BgColor, TAutomaticColor.DefaultBackground, ref chkSz, ref cchSz); //fnBgColor
                }
            }


            if (BlankBuffer != null)
            {
                // Property 5 takes its color from the font, matching DeleteBlobImpl, which stores
                // property 5 in Checkpoints.Color.
                if (BlankBuffer.Color) ParseStatement(palette, rOri, 5, Checkpoints.Color, TAutomaticColor.DefaultForeground, ref chkSz, ref cchSz); //fnBorderColor
            }

            if (Initial != null)
            {
                // Each border side costs 4 + 8 color bytes + 2 style bytes = 14 bytes; CSharpName
                // passes the 2 extra style bytes as extraLen and writes them after the color.
                if (Initial.Top) CSharpName (palette, rOri, 6, MeetingRoom.Top, ref chkSz, ref cchSz) ; //bn
                if (Initial.Bottom) CSharpName(palette, rOri, 7, MeetingRoom.Bottom, ref chkSz, ref cchSz); //bs
                if (Initial.Left) CSharpName(palette, rOri, 8, MeetingRoom.Left, ref chkSz, ref cchSz); //be
                if(Initial.Right)CSharpName(palette, rOri, 9, MeetingRoom.Right, ref chkSz, ref cchSz); //bw
                if (Initial.Diagonal) CSharpName(palette, rOri, 10, MeetingRoom.Diagonal, ref chkSz, ref cchSz); //d
                if (Initial.DiagonalStyle) { } //dd
            }

            if (LazyCollection != null)
            {
                if (LazyCollection.NoTasksInList) CSharpName(palette, rOri, 11, LazyCollection.Offline, ref chkSz, ref cchSz); //dgObsolete
                if (LazyCollection.Graph1) CSharpName(palette, rOri, 12, LazyCollection.Vectors, ref chkSz, ref cchSz); //dg
            }

            //fnNumFmt unsupported by Excel 97
            //fnAlignment everyone supports this
            
            //fnHorizAlign
            if (FromIdProperty.Triggers) MakeSafe(rOri, 15, (Byte)Skydrive.ReleaseAccess, ref chkSz, ref cchSz);
            //fnVertAlign
            if (FromIdProperty.Invoking) MakeSafe(rOri, 16, (Byte)Skydrive.PrepareTimeout, ref chkSz, ref cchSz);
            //fnTextRotation
            if (FromIdProperty.CharsLine) MakeSafe(rOri, 17, Skydrive.OrderID , ref chkSz, ref cchSz); 
            //fnIndentLevel
            if (FromIdProperty.CleanList) SyncUpBase(rOri, 18, Skydrive.TextName , ref chkSz, ref cchSz);
            //fnShrinkToFit
            if (FromIdProperty.Categories) MakeSafe(rOri, 19, Skydrive.CSByte, ref chkSz, ref cchSz); 
            //fnMergeCell
            if (FromIdProperty.LogFinal) MakeSafe(rOri, 20, CopyDivRem(Skydrive.JobtypeField), ref chkSz, ref cchSz);
            //force align left when continuous
            if (FromIdProperty.Triggers && Skydrive.ReleaseAccess == THFlxAlignment.distributed) MakeSafe(rOri, 21, 1, ref chkSz, ref cchSz);
            //fnReadingOrder
            if (FromIdProperty.TokenParameter) MakeSafe(rOri, 22, CopyDivRem(Skydrive.BindingModes), ref chkSz, ref cchSz);
            

            // The font name is limited to 32 characters; other font values are emitted only when
            // their own flag or style bit is set.
            if (BlankBuffer != null)
            {
                if (BlankBuffer.Name) ProcessAccept(rOri, 24, Checkpoints.Name, 32 , ref chkSz, ref cchSz);
                // Weight is written as 700 or 400, and DeleteBlobImpl treats only 700 as bold.
                if((BlankBuffer.StyleEx & TFlxFontStyles.Bold) != 0) SyncUpBase(rOri, 25, UseFormatter((Checkpoints.Style & TFlxFontStyles.Bold) != 0), ref chkSz, ref cchSz);
                if (BlankBuffer.Underline) SyncUpBase(rOri, 26, FindByCode(Checkpoints.Underline), ref chkSz, ref cchSz);
                // Subscript and superscript share property 27; one flag bit of the pair is enough
                // to write the combined value.
                if ((BlankBuffer.StyleEx & TFlxFontStyles.Subscript) != 0 || (BlankBuffer.StyleEx & TFlxFontStyles.Superscript) != 0) SyncUpBase(rOri, 27, AsyncNewObject(Checkpoints.Style), ref chkSz, ref cchSz);
                if ((BlankBuffer.StyleEx & TFlxFontStyles.Italic) != 0) MakeSafe(rOri, 28, CopyDivRem((Checkpoints.Style & TFlxFontStyles.Italic) != 0), ref chkSz, ref cchSz);
                if ((BlankBuffer.StyleEx & TFlxFontStyles.StrikeOut) != 0) MakeSafe(rOri, 29, CopyDivRem((Checkpoints.Style & TFlxFontStyles.StrikeOut) != 0), ref chkSz, ref cchSz);
                if ((BlankBuffer.StyleEx & TFlxFontStyles.Outline) != 0) MakeSafe(rOri, 30, CopyDivRem((Checkpoints.Style & TFlxFontStyles.Outline) != 0), ref chkSz, ref cchSz);
                if ((BlankBuffer.StyleEx & TFlxFontStyles.Shadow) != 0) MakeSafe(rOri, 31, CopyDivRem((Checkpoints.Style & TFlxFontStyles.Shadow) != 0), ref chkSz, ref cchSz);
                if ((BlankBuffer.StyleEx & TFlxFontStyles.Condense) != 0) MakeSafe(rOri, 32, CopyDivRem((Checkpoints.Style & TFlxFontStyles.Condense) != 0), ref chkSz, ref cchSz);
                if ((BlankBuffer.StyleEx & TFlxFontStyles.Extend) != 0) MakeSafe(rOri, 33, CopyDivRem((Checkpoints.Style & TFlxFontStyles.Extend) != 0), ref chkSz, ref cchSz);
                if (BlankBuffer.CharSet) MakeSafe(rOri, 34, Checkpoints.CharSet, ref chkSz, ref cchSz) ;
                if (BlankBuffer.Family) MakeSafe(rOri, 35, Checkpoints.Family , ref chkSz, ref cchSz);
                if (BlankBuffer.Size20) CreateString(rOri, 36, (UInt32)Checkpoints.Size20, ref chkSz, ref cchSz);
                if (BlankBuffer.Scheme) MakeSafe(rOri, 37, GetResultData (Checkpoints.Scheme), ref chkSz, ref cchSz);
            }
            // Both parts are written together whenever IteratorScopes exists, so a reader always
            // gets the name and the number as a pair.
            if (IteratorScopes != null)
            {
                ProcessAccept(rOri, 38, IteratorScopes.IsWrapper , 255, ref chkSz, ref cchSz);
                SyncUpBase(rOri, 41, (UInt16)IteratorScopes.RequiredList , ref chkSz, ref cchSz);
            }
            if (FromIdProperty.NElectrons)
            {
                SyncUpBase(rOri, 42, (UInt16)Skydrive.H0123Terms , ref chkSz, ref cchSz);
            }
            // Property 44 is written before 43; the reader does not depend on property order.
            if (Family.GenericAll) MakeSafe(rOri, 44, CopyDivRem(NotCapable.GenericAll), ref chkSz, ref cchSz);
            if (Family.Granted) MakeSafe(rOri, 43, CopyDivRem (NotCapable.Granted ), ref chkSz, ref cchSz);
        }


        /// <summary>
        /// Builds the 18-byte body of a gradient stop: the stop index at offset 0, the position as
        /// a double at 2, and the 8-byte color at 10. DeleteBlobImpl reads only the position and
        /// color, taking stop order from record order.
        /// </summary>
        private Byte[] EvaluateTest(FlexCel.Core.IFlexCelPalette palette, TGradientStop TGradientStop, int position)
        {
            Byte[] data = new byte[18];
            FlexCel.Core.HexFixture.OnLeaveScript (data, 0, (UInt16) position);
            Array.Copy(BitConverter.GetBytes(TGradientStop.Position), 0, data, 2, 8);
            Array.Copy(CtorNullString(palette, TGradientStop.Color, TAutomaticColor.DefaultBackground), 0, data, 10, 8);

            return data;
        }

        /// <summary>
        /// Builds the 44-byte gradient header. The type goes at offset 0, 0 for linear and 1 for
        /// rectangular. A linear gradient stores its angle as a double at 4. A rectangular one
        /// stores Left, Right, Top and Bottom at 12, 20, 28 and 36. Any other gradient type raises
        /// an internal error.
        /// </summary>
        private Byte[] GetHttpHandler (TExcelGradient gradient)
        {
            Byte[] data = new byte[44];
            switch (gradient.GradientType)
            {
                case TGradientType.Linear:
                    TExcelLinearGradient lg = (TExcelLinearGradient)gradient;
                    FlexCel.Core.HexFixture.OnLeaveScript(data, 0, (UInt16)0);
                    Array.Copy(BitConverter.GetBytes(lg.RotationAngle), 0, data, 4, 8);
                    break;

                case TGradientType.Rectangular:
                    TExcelRectangularGradient rg = (TExcelRectangularGradient)gradient;
                    FlexCel.Core.HexFixture.OnLeaveScript(data, 0, (UInt16)1);
                    Array.Copy(BitConverter.GetBytes(rg.Left), 0, data, 12, 8);
                    Array.Copy(BitConverter.GetBytes(rg.Right), 0, data, 4 + 8 + 8, 8);
                    Array.Copy(BitConverter.GetBytes(rg.Top), 0, data, 4 + 16 + 8, 8);
                    Array.Copy(BitConverter.GetBytes(rg.Bottom), 0, data, 4 + 24 + 8, 8);
                    break;

                default:
                    XlsMessages.ThrowException(XlsErr.ErrInternal);
                    break;
            }
            return data;
        }

        

        /// <summary>
        /// Reads a gradient header at offset i by its first byte. Type 0 reads the angle at i + 4.
        /// Type 1 passes the doubles at i + 28, i + 12, i + 36 and i + 20 to the constructor in
        /// that order. Any other value yields null, and DeleteBlobImpl then leaves the stop list
        /// unassigned.
        /// </summary>
        private TExcelGradient TestQuantize(byte[] data, int i)
        {
            switch (data[i])
            {
                case 0:
                    return new TExcelLinearGradient(null, BitConverter.ToDouble(data, i + 4));

                case 1:
                    return new TExcelRectangularGradient(null, BitConverter.ToDouble(data, i + 4 + 24), BitConverter.ToDouble(data, i + 4 + 8), BitConverter.ToDouble(data, i + 4 + 32), BitConverter.ToDouble(data, i + 4 + 16));

                default:
                    return null;
            }
        }

        /// <summary>
        /// Maps font schemes to stored bytes: None 0, Major 1, Minor 2, anything else 0xFF. AddMap
        /// reverses this and turns unknown bytes into None.
        /// </summary>
        private Byte GetResultData (TFontScheme fFontScheme)
        {
            switch (fFontScheme)
            {
                case TFontScheme.None:
                    return 0;

                case TFontScheme.Minor:
                    return 2;

                case TFontScheme.Major:
                    return 1;

                default:
                    return 0xFF;
            }
        }

        private TFontScheme AddMap (byte arr)
        {
            switch (arr)
            {
                case 0:
                    return TFontScheme.None;

                case 2:
                    return TFontScheme.Minor;

                case 1:
                    return TFontScheme.Major;
                  
                default:
                    return TFontScheme.None;
            }
        }

        /// <summary>
        /// When both bits are set, superscript wins and 1 is written, so reading it back gives only
        /// superscript.
        /// </summary>
        private UInt16 AsyncNewObject (TFlxFontStyles Style)
        {
            if ((Style & TFlxFontStyles.Superscript) != 0) return 0x1;
            if ((Style & TFlxFontStyles.Subscript) != 0) return 0x2;
            return 0;
        }

        private TFlxFontStyles EmitContainer (UInt16 r)
        {
            switch (r)
            {
                case 0x1:
                    return TFlxFontStyles.Superscript;

                case 0x2:
                    return TFlxFontStyles.Subscript;

                default:
                    return TFlxFontStyles.None;
            }
        }

        /// <summary>
        /// Encodes the bold flag as a weight of 700 or 400.
        /// </summary>
        private UInt16 UseFormatter (bool bold)
        {
            if (bold) return 700;
            return 400;
        }

        /// <summary>
        /// Underline codes are 0, 1, 2, 21 and 22; an unknown style is written as 0, and MakeResult
        /// maps unknown codes back to None.
        /// </summary>
        private UInt16 FindByCode (TFlxUnderline u)
        {
            switch (u)
            {
                case TFlxUnderline.None:
                    return 0;

                case TFlxUnderline.Single:
                    return 1;

                case TFlxUnderline.Double:
                    return 2;

                case TFlxUnderline.SingleAccounting:
                    return 21;
                    
                case TFlxUnderline.DoubleAccounting:
                    return 22;
                    
                default:
                    return 0;
            }
        }

        private TFlxUnderline MakeResult (int code)
        {
            switch (code)
            {
                case 0:
                    return TFlxUnderline.None;

                case 1:
                    return TFlxUnderline.Single;

                case 2:
                    return TFlxUnderline.Double;

                case 21:
                    return TFlxUnderline.SingleAccounting;

                case 22:
                    return TFlxUnderline.DoubleAccounting;

                default:
                    return TFlxUnderline.None;
            }
        }

        /// <summary>
        /// Truncates to maxLen characters before encoding as UTF-16, so the byte count is twice the
        /// kept length; for example, a 40-character name with maxLen 32 gives 64 bytes.
        /// </summary>
        private Byte [] CreateOutRec (string s, int maxLen)
        {
            return Encoding.Unicode.GetBytes(s.Substring(0, Math.Min(maxLen, s.Length)));
        }

        private Byte CopyDivRem(bool b)
        {
            return (byte)(b ? 1 : 0);
        }

        /// <summary>
        /// Stores the pattern enum value minus one, and the reader in case 0 adds the one back.
        /// Results outside 0..255 are stored as 0.
        /// </summary>
        private Byte TestScope (TFlxPatternStyle p)
        {
            int val = (int)p - 1;
            if (val < 00) return 0;
            if (val > 0xFF) return 0;
            return (byte)val;
        }


        /// <summary>
        /// Builds the 8-byte color block: byte 0 is 1 with the color kind shifted left by one, byte
        /// 1 an index, bytes 2-3 the tint and bytes 4-7 the color value. Without a palette it
        /// returns eight zero bytes, which only the size-counting runs use.
        /// </summary>
        private Byte [] CtorNullString(IFlexCelPalette CanToggle, TExcelColor testFlags, TAutomaticColor defaultAuto)
        {
            Byte[] data = new Byte[8];
            if (CanToggle == null) return data;

            TColorType type = testFlags.ColorType;

            // Only the kind written in byte 0 changes here; the switch below still branches on the
            // original ColorType, so an automatic color with another fill type is flagged as
            // indexed but gets its index from the automatic branch.
            if (type == TColorType.Automatic && testFlags.AutomaticFillType != TAutomaticColor.DefaultForeground)
                type = TColorType.Indexed;

            data[0] = (Byte)(1 | (SetFixture (type) << 1));
            switch (testFlags.ColorType)
            {
                case TColorType.RGB:
                    break;

                case TColorType.Theme:
                    if (testFlags.Theme >= 0 ) data[1] = ((TExcelColor )testFlags).ErrorMessage3();
                    break;

                case TColorType.Indexed:
                    // Stored index is the color index plus 7; for example, index 1 is stored as 8.
                    data[1] = (Byte)(testFlags.Index - 1 + 8);
                    break;

                case TColorType.Automatic:
                    int index = testFlags.Substring (CanToggle, defaultAuto);
                    // An automatic index of 0xFF or more is replaced by 64 so it fits one byte
                    // without colliding with 0xFF.
                    if (index >= 0xFF) index = 64;
                    data[1] = (Byte)index;
                    break;

                default:
                    data[1] = 0xFF;
                    break;
            }

            short tint;
            // Tint is clamped to -1..1 and scaled to 16 bits; for example, 0.5 gives
            // Math.Round(16383.5) = 16384 and 2.0 gives 32767.
            if (testFlags.Tint > 1) tint = 32767;
            else if (testFlags.Tint < -1) tint = -32767;
            else tint = (short)Math.Round(testFlags.Tint * 32767.0);
            FlexCel.Core.HexFixture.OnLeaveScript(data, 2, (UInt16)tint);

            UInt32 col = (UInt32)testFlags.ToColor(CanToggle).ToArgb();
            // Swaps the red and blue bytes and drops alpha; for example, ARGB 0xFF112233 becomes
            // 0x00332211.
            UInt32 col2 = (col & 0xFF00) | ((col & 0xFF0000) >> 16) | ((col & 0xFF) << 16);
            if (type != TColorType.RGB) col2 |= 0xFF000000; //set non RGB flag when it is not used. PPT2007 + newer Excel will see this and read the first part of the array.
            FlexCel.Core.HexFixture.SetLifetime(data, 4, col2);


            return data;
        }

        /// <summary>
        /// Color kind codes stored in byte 0: automatic 0, indexed 1, RGB 2, theme 3, others 4;
        /// IfPost reads the kind back by shifting byte 0 right by one.
        /// </summary>
        private int SetFixture (TColorType type)
        {
            switch (type)
            {
                case TColorType.Automatic:
                    return 0;
                case TColorType.RGB:
                    return 2;
                case TColorType.Theme:
                    return 3;
                case TColorType.Indexed:
                    return 1;
                default:
                    return 4;
            }
        }

        private UInt16 DelayBind(TFlxBorderStyle p)
        {
            return (UInt16)p;
        }


        /// <summary>
        /// One-byte property: 2 bytes id, 2 bytes length, 1 byte value, so length 5 in both the
        /// count and the stream.
        /// </summary>
        private void MakeSafe(OemSymbol stream, int id, Byte data, ref int chkSz, ref int cchSz)
        {
            chkSz++;
            cchSz += 5;
            if (stream != null)
            {
                stream.AddRight ((UInt16)id);
                stream.AddRight (5);
                stream.TestSQLite10(new Byte[] { data }, sizeof(Byte));
            }
        }
        /// <summary>
        /// Two-byte property, total length 6.
        /// </summary>
        private void SyncUpBase(OemSymbol stream, int id, ushort data, ref int chkSz, ref int cchSz)
        {
            chkSz++;
            cchSz += 6;
            if (stream != null)
            {
                stream.AddRight((UInt16)id);
                stream.AddRight(6);
                stream.AddRight(data);
            }
        }
        /// <summary>
        /// Four-byte property, total length 8; only the font size uses it.
        /// </summary>
        private void CreateString(OemSymbol stream, int id, UInt32 data, ref int chkSz, ref int cchSz)
        {
            chkSz++;
            cchSz += 8;
            if (stream != null)
            {
                stream.AddRight((UInt16)id);
                stream.AddRight(8);
                stream.ResolveCurrent(data);
            }
        }

        private void ParseStatement(FlexCel.Core.IFlexCelPalette palette, OemSymbol rOri, int id, TExcelColor cWithAlpha, TAutomaticColor defaultAuto, ref int chkSz, ref int cchSz)
        {
            AddInstance (rOri, id, CtorNullString (palette, cWithAlpha, defaultAuto), 0, ref chkSz, ref cchSz);
        }
        /// <summary>
        /// The length passed to AddInstance includes the 2 style bytes that are appended only after
        /// AddInstance has written the color.
        /// </summary>
        private void CSharpName(FlexCel.Core.IFlexCelPalette palette, OemSymbol rOri, int id, TFlxOneBorder borderA, ref int chkSz, ref int cchSz)
        {
            AddInstance (rOri, id, CtorNullString (palette, borderA.Color, TAutomaticColor.DefaultForeground), 2, ref chkSz, ref cchSz);
            if (rOri != null) rOri.AddRight(DelayBind (borderA.Style));
        }
        /// <summary>
        /// String property. For "Arial", the data is 10 bytes of UTF-16, so lenFn = 4 + 10 + 2 =
        /// 16. The character count 5 goes before the text, which is how DeleteBlobImpl reads it
        /// back.
        /// </summary>
        private void ProcessAccept(OemSymbol rOri, int fn, string s, int maxLen, ref int chkSz, ref int cchSz)
        {
            chkSz++;
            Byte[] data = CreateOutRec(s, maxLen);
               
            int lenFn = 4 + data.Length + 2;
            cchSz += lenFn; //4 for fn and lenght, + string + length of the string
            if (rOri != null)
            {
                rOri.AddRight((UInt16)fn);
                rOri.AddRight((UInt16)lenFn);
                rOri.AddRight((UInt16)(data.Length / 2));
                rOri.TestSQLite10(data, data.Length);
            }
        }


        /// <summary>
        /// Generic property writer. lenFn counts the 4-byte prefix, the data and any bytes the
        /// caller writes afterwards, so the stored length always covers the whole property and
        /// readers can skip it.
        /// </summary>
        private void AddInstance(OemSymbol stream, int fn, Byte[] data, int extraLen, ref int chkSz, ref int cchSz)
        {
            chkSz++;
            int lenFn = 4 + data.Length + extraLen;
            cchSz += lenFn;
            if (stream != null)
            {
                stream.AddRight((UInt16)fn);
                stream.AddRight((UInt16)lenFn);
                stream.TestSQLite10(data, data.Length);
            }
        }

        #region Properties
        /// <summary>
        /// Adds 4 to the body size from SetFlag for the record id and length that precede the body.
        /// </summary>
        internal override int OnToolAdded()
        {
            return SetFlag() + 4;
        }

        /// <summary>
        /// Size-only run of BIDivide: no palette and no stream, so nothing is written and only the
        /// byte total is kept.
        /// </summary>
        internal override int SetFlag()
        {
            int size;
            int chk;
            BIDivide(null, null, out chk, out size);
            return size;
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Parses a record body. The property count is at offset 16 and properties start at 18,
        /// after the same fixed header AddRange writes. Each property is a 16-bit id, a 16-bit
        /// total length and data. Values set their matching flag, and gradient stops and the
        /// name/position pair are gathered and assigned after the loop.
        /// </summary>
        private void DeleteBlobImpl(Byte [] data)
        {
            int count = FlexCel.Core.HexFixture.ApplyWith(data, 0x10);
            SpacesPath.Pattern = TFlxPatternStyle.Solid; //Fonts may have only bgColor but no pattern set.
            string str = null;

            List<TGradientStop> gst = new List<TGradientStop>() ;
            int gradPos = -1;


            int pos = 18;

            for (int i = 0; i < count; i++)
            {
                // pos points at the id; after adding 4 it points at the data, which is where every
                // case below reads.
                int fn = FlexCel.Core.HexFixture.ApplyWith(data, pos);
                int len = FlexCel.Core.HexFixture.ApplyWith(data, pos + 2);
                pos += 4;

                switch (fn)
                {
                    case 0x0: //fnPattern
                        // Adds one back to the stored value to get the pattern enum, the reverse
                        // of TestScope.
                        SpacesPath.Pattern = (TFlxPatternStyle)data[pos] + 1;
                        Folder.Pattern = true;
                        break;

                    case 0x1: //fnFgColor
                        SpacesPath.FgColor = IfPost (data, pos);
                        Folder.FgColor = true;
                        break;

                    case 0x2: //fnBgColor
                        SpacesPath.BgColor = IfPost (data, pos);
                        Folder.BgColor = true;
                        break;

                    // Sets the pattern to gradient even when TestQuantize returns null; the stops
                    // are then not attached, because of the null test after the loop.
                    case 0x3: //fnGradient
                        SpacesPath.Gradient = TestQuantize(data, pos);
                        SpacesPath.Pattern = TFlxPatternStyle.Gradient;
                        Folder.Pattern = true;
                        break;

                    case 0x4: //fnGradientStop
                        // Stop position at pos + 2 and color at pos + 10 skip the 2-byte index
                        // that EvaluateTest writes first.
                        gst.Add(new TGradientStop(BitConverter.ToDouble(data, pos + 2), IfPost(data, pos + 10)));                        
                        break;

                    case 0x05: //fnBorderColor
                        LengthIs60();
                        Checkpoints.Color = IfPost (data, pos);
                        BlankBuffer.Color = true;
                        break;

                    case 0x06: //fnBorderTop
                        BeforeSelf();
                        MeetingRoom.Top = AddBoxing(data, pos);
                        Initial.Top = true;
                        break;

                    case 0x07: //fnBorderBottom
                        BeforeSelf();
                        MeetingRoom.Bottom = AddBoxing(data, pos);
                        Initial.Bottom = true;
                        break;
                        
                    case 0x08: //fnBorderLeft
                        BeforeSelf();
                        MeetingRoom.Left = AddBoxing(data, pos);
                        Initial.Left = true;
                        break;

                    case 0x09: //fnBorderRight
                        BeforeSelf();
                        MeetingRoom.Right = AddBoxing(data, pos);
                        Initial.Right = true;
                        break;

                    case 0x0A: //fnBorderDiagonal
                        BeforeSelf();
                        MeetingRoom.Diagonal = AddBoxing(data, pos);
                        Initial.Diagonal = true;
                        break;

                    case 0x0B: //fnBorderObsolete
                        BeforeSelf();
                        LazyCollection.Offline = AddBoxing(data, pos);
                        LazyCollection.NoTasksInList = true;
                        break;

                    case 0x0C: //fnBorderDiagonal
                        BeforeSelf();
                        LazyCollection.Vectors = AddBoxing(data, pos);
                        LazyCollection.Graph1 = true;
                        break;

                    case 15: //fnAlignHoriz
                        Skydrive.ReleaseAccess = (THFlxAlignment)data[pos];
                        FromIdProperty.Triggers = true;
                        break;

                    case 16: //fnAlignVert
                        Skydrive.PrepareTimeout = (TVFlxAlignment)data[pos];
                        FromIdProperty.Invoking = true;
                        break;

                    case 17: //fnTextRotation
                        Skydrive.OrderID = data[pos];
                        FromIdProperty.CharsLine = true;
                        break;

                    case 18: //fnIndent
                        Skydrive.TextName = data[pos];
                        FromIdProperty.CleanList = true;
                        break;

                    case 19: //fnShrink
                        Skydrive.CSByte = data[pos];
                        FromIdProperty.Categories = true;
                        break;

                    case 20: //fnMerge
                        Skydrive.JobtypeField = AddImpl(data[pos]);
                        FromIdProperty.LogFinal = true;
                        break;


                    case 22: //fnReadingOrder
                        Skydrive.BindingModes = AddImpl(data[pos]);
                        FromIdProperty.TokenParameter = true;
                        break;

                    case 24: //fnFontName
                        LengthIs60();
                        int nameLen = FlexCel.Core.HexFixture.ApplyWith(data, pos);
                        Checkpoints.Name = Encoding.Unicode.GetString(data, pos + 2, nameLen * 2);
                        BlankBuffer.Name = true;
                        break;

                    case 25: //fnWeight
                        LengthIs60();
                        int weight = FlexCel.Core.HexFixture.ApplyWith(data, pos);
                        // Any weight other than 700 clears bold, so a stored 400 or an unusual
                        // value both mean not bold.
                        if (weight == 700) // keep previous ones.
                            Checkpoints.Style |= TFlxFontStyles.Bold;
                        else
                            Checkpoints.Style &= ~TFlxFontStyles.Bold;
                        BlankBuffer.StyleEx |= TFlxFontStyles.Bold;
                        break;

                    case 26: //fnUlStyle
                        LengthIs60();
                        Checkpoints.Underline = MakeResult(FlexCel.Core.HexFixture.ApplyWith(data, pos));
                        BlankBuffer.Underline = true;
                        break;

                    case 27: //fnSsStyle
                        LengthIs60();
                        // Both bits are flagged, even if the stored value sets only one or neither
                        // style.
                        BlankBuffer.StyleEx |= TFlxFontStyles.Superscript | TFlxFontStyles.Subscript;
                        Checkpoints.Style |= EmitContainer (data[pos]);
                        break;

                    case 28:
                        ReadBig(data, pos, TFlxFontStyles.Italic);
                        break;

                    case 29:
                        ReadBig(data, pos, TFlxFontStyles.StrikeOut);
                        break;

                    case 30:
                        ReadBig(data, pos, TFlxFontStyles.Outline);
                        break;

                    case 31:
                        ReadBig(data, pos, TFlxFontStyles.Shadow);
                        break;

                    case 32:
                        ReadBig(data, pos, TFlxFontStyles.Condense);
                        break;

                    case 33:
                        ReadBig(data, pos, TFlxFontStyles.Extend);
                        break;

                    case 34: //fnCharSet
                        LengthIs60();
                        Checkpoints.CharSet = data[pos];
                        BlankBuffer.CharSet = true;
                        break;

                    case 35: //fnFontFamily
                        LengthIs60();
                        Checkpoints.Family = data[pos];
                        BlankBuffer.Family = true;

                        break;

                    case 36: //fnFontSize
                        LengthIs60();
                        Checkpoints.Size20 = FlexCel.Core.HexFixture.CloseInput(data, pos);
                        BlankBuffer.Size20 = true;
                        break;

                    case 37: //fnFontScheme
                        LengthIs60();
                        Checkpoints.Scheme = AddMap (data[pos]);
                        BlankBuffer.Scheme = true;
                        break;

                    case 38: //name
                        int strLen = FlexCel.Core.HexFixture.ApplyWith(data, pos);
                        // The stored character count is doubled because the text is UTF-16.
                        str = Encoding.Unicode.GetString(data, pos + 2, strLen * 2);
                        break;

                    case 41: //pos in array
                        gradPos = FlexCel.Core.HexFixture.ApplyWith(data, pos);
                        break;


                    case 42:
                        Skydrive.H0123Terms = FlexCel.Core.HexFixture.ApplyWith(data, pos);
                        FromIdProperty.NElectrons = true;
                        break;

                    case 43:
                        NotCapable.Granted = AddImpl (data[pos]);
                        Family.Granted = true;
                        break;

                    case 44:
                        NotCapable.GenericAll = AddImpl(data[pos]);
                        Family.GenericAll = true;
                        break;
                }

                // Skips to the next property using the stored length. Ids with no case, such as
                // 21, are passed over without error, and a length larger than the data read keeps
                // the reader aligned.
                pos += len - 4;
            }

            // Stops are attached only when a gradient header was read, so stop properties without
            // one are dropped.
            if (SpacesPath.Pattern == TFlxPatternStyle.Gradient && SpacesPath.Gradient != null) SpacesPath.Gradient.Stops = gst.ToArray ();

            // Both the name and a non-negative position must have been seen; either one alone
            // leaves IteratorScopes unchanged.
            if (!string.IsNullOrEmpty (str) && gradPos >= 0)
                IteratorScopes = new MemberName (str, gradPos, false, string.Empty);
        }

        /// <summary>
        /// Sets or clears one style bit from a stored byte and always marks that bit as applied, so
        /// a stored 0 still counts as an explicit off.
        /// </summary>
        private void ReadBig(Byte[] data, int pos, TFlxFontStyles style)
        {
            LengthIs60();
            if (AddImpl (data[pos]))
                Checkpoints.Style |= style;
            else
                Checkpoints.Style &= ~style;

            BlankBuffer.StyleEx |= style;

        }

        /// <summary>
        /// Only the byte 1 counts as true; 0 and every other value read as false.
        /// </summary>
        private bool AddImpl (byte b)
        {
            if (b == 1) return true;
        
            return false;
        }


        /// <summary>
        /// A border property holds the 8-byte color first and the 16-bit style at offset 8,
        /// matching what CSharpName writes.
        /// </summary>
        private TFlxOneBorder AddBoxing(byte[] data, int pos)
        {
            return new TFlxOneBorder(Extends (data, pos + 8), IfPost(data, pos)) ;
        }

        private TFlxBorderStyle Extends (byte[] data, int pos)
        {
            return (TFlxBorderStyle )FlexCel.Core.HexFixture.ApplyWith (data, pos);
        }



        /// <summary>
        /// Decodes the 8-byte color block: the kind comes from byte 0 shifted right by one, and the
        /// offsets passed point at the tint (pos + 2), the color value (pos + 4) and the index (pos
        /// + 1).
        /// </summary>
        private TExcelColor IfPost(Byte[] data, int pos)
        {
            return TExcelColor.AddActionFor(data, -1, pos + 2, pos + 4, pos + 1, true, (TColorType)(data[pos] >> 1));
        }

        /// <summary>
        /// Compares the font, scopes, fill, alignment, borders, LazyCollection, the value/flag
        /// pairs and Pencil, stopping at the first difference. Helpers treat a null flag set like
        /// an empty one, so two records differing only in that still compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            WriteCommit b = obj as WriteCommit;
            if (b == null) return false;
            if (!IsDataRecord (b)) return false;

            if (!Equals(IteratorScopes, b.IteratorScopes)) return false;

            if (!CompleteTypes (b)) return false;


            if (Skydrive != b.Skydrive) return false;
            
            if (FromIdProperty != b.FromIdProperty) return false;
            

            if (!ReleaseObject (b)) return false;
            
            if (!Equals(Initial, b.Initial)) return false;
            
            if (!WriteEnum(b)) return false;
            
            if (NotCapable != b.NotCapable) return false;

            if (Family != b.Family) return false;

            if (!Equals (Pencil, b.Pencil)) return false;

            return true;
        }

        /// <summary>
        /// A null or empty border flag set on one side matches only a null or empty one on the
        /// other; otherwise the flag sets are compared with Equals.
        /// </summary>
        private bool GetFlashPolicy(WriteCommit f)
        {
            if (Initial == null || Initial.IsEmpty)
            {
                if (f.Initial != null && !f.Initial.IsEmpty) return false;
                return true;
            }
            else
            {
                if (f.Initial == null || Initial.IsEmpty) return false;

                return Initial.Equals(f.Initial);
            }
        }

        /// <summary>
        /// Compares flags first, then only the border sides that the other record flags.
        /// </summary>
        private bool ReleaseObject(WriteCommit brd)
        {
            if (!GetFlashPolicy(brd)) return false;

            if (MeetingRoom == null)
            {
                return brd.MeetingRoom == null;
            }
            return TryGetViewData (brd.MeetingRoom, brd.Initial);
        }
        /// <summary>
        /// A missing LazyCollection equals one for which AndOperator returns true, and GetHashCode
        /// uses the same rule, so such records hash alike.
        /// </summary>
        private bool WriteEnum(WriteCommit fmtR)
        {
            if (LazyCollection == null) return (fmtR.LazyCollection == null || fmtR.LazyCollection.AndOperator());
            if (fmtR.LazyCollection == null) return LazyCollection.AndOperator();
            return LazyCollection.Equals(fmtR.LazyCollection);
        }
        /// <summary>
        /// Fill flags must match exactly before the fill values are compared through RangesChanged.
        /// </summary>
        private bool CompleteTypes(WriteCommit fmtR)
        {
            if (Folder != fmtR.Folder) return false;

            return RangesChanged(fmtR.SpacesPath, fmtR.Folder);
        }

        /// <summary>
        /// Same null-versus-empty rule as GetFlashPolicy, applied to the font flags.
        /// </summary>
        private bool EventCallTest(WriteCommit fmtR)
        {
            if (BlankBuffer == null || BlankBuffer.IsEmpty)
            {
                if (fmtR.BlankBuffer != null && !fmtR.BlankBuffer.IsEmpty)
                    return false;

                return true;
            }
            else
            {
                if (fmtR.BlankBuffer == null || BlankBuffer.IsEmpty) return false;

                return BlankBuffer.Equals(fmtR.BlankBuffer);
            }
        }

        private bool IsDataRecord(WriteCommit fmtR)
        {
            if (!EventCallTest(fmtR)) return false;

            if (Checkpoints == null) return fmtR.Checkpoints == null;

            return SetRhc(fmtR.Checkpoints, BlankBuffer );
        }

        /// <summary>
        /// Compares only flagged font attributes. If any style bit is flagged, the whole Style
        /// value must match. A null flag set makes any fonts equal.
        /// </summary>
        internal bool SetRhc(FlexCel.Core.TFlxFont f, TFlxApplyFont applyFont)
        {
            if (applyFont == null) return true;
            if (applyFont.Name && Checkpoints.Name != f.Name) return false;
            if (applyFont.Size20 && Checkpoints.Size20 != f.Size20) return false;
            if (applyFont.Color && Checkpoints.Color != f.Color) return false;
            if (applyFont.StyleEx != 0 && Checkpoints.Style != f.Style) return false;

            if (applyFont.Underline && Checkpoints.Underline != f.Underline) return false;
            if (applyFont.Family && Checkpoints.Family != f.Family) return false;
            if (applyFont.CharSet && Checkpoints.CharSet != f.CharSet) return false;
            if (applyFont.Scheme && Checkpoints.Scheme != f.Scheme) return false;
            return true;
        }


        /// <summary>
        /// Hash counterpart of SetRhc. Each unflagged attribute contributes a fixed constant
        /// instead of its value, so fonts equal under SetRhc get the same hash.
        /// </summary>
        internal int BuildSpec(TFlxApplyFont applyFont)
        {
            if (applyFont == null || applyFont.IsEmpty)
                return 55633;

            unchecked
            {
                int nameHash = applyFont.Name && Checkpoints.Name != null ? Checkpoints.Name.GetHashCode() : 81527;
                int sizeHash = applyFont.Size20 ? Checkpoints.Size20.GetHashCode() : 66377;
                int colorHash = applyFont.Color ? Checkpoints.Color.GetHashCode() : 54959;
                int styleHash = applyFont.StyleEx != 0 ? Checkpoints.Style.GetHashCode() : 39301;
                int underlineHash = applyFont.Underline ? Checkpoints.Underline.GetHashCode() : 32993;
                int familyHash = applyFont.Family ? Checkpoints.Family.GetHashCode() : 101599;
                int charSetHash = applyFont.CharSet ? Checkpoints.CharSet.GetHashCode() : 91381;
                int schemeHash = applyFont.Scheme ? Checkpoints.Scheme.GetHashCode() : 16349;
                return FlexCel.Core.QSimCNOT.BitwiseOr(nameHash, sizeHash, colorHash, styleHash, underlineHash, familyHash, charSetHash, schemeHash);
            }
        }

        /// <summary>
        /// Compares fills under the given flags. If this pattern is None, only the other pattern
        /// matters. Gradients compare only the gradient. When both are solid the background color
        /// is ignored. For example, two solid fills with the same foreground but different
        /// background compare equal.
        /// </summary>
        internal bool RangesChanged(TFlxFillPattern fill, TCondFmtApplyFill applyFill)
        {
            bool bothSolid = false;
            if (applyFill.Pattern)
            {
                // Returns before the color checks, so colors never matter for a None pattern.
                if (SpacesPath.Pattern == TFlxPatternStyle.None) return fill.Pattern == TFlxPatternStyle.None;
                bothSolid = SpacesPath.Pattern == TFlxPatternStyle.Solid && fill.Pattern == TFlxPatternStyle.Solid;

                if (fill.Pattern != SpacesPath.Pattern) return false;
                if (fill.Pattern == TFlxPatternStyle.Gradient)
                    return Equals(fill.Gradient, SpacesPath.Gradient);
            }

            if (applyFill.FgColor && fill.FgColor != SpacesPath.FgColor) return false;
            if (!bothSolid && applyFill.BgColor && fill.BgColor != SpacesPath.BgColor) return false;

            return true;
        }

        /// <summary>
        /// Hash counterpart of RangesChanged. It returns early for a None pattern and skips the
        /// background color for solid patterns, so fills that compare equal also hash equal.
        /// </summary>
        internal int ToEntry(TCondFmtApplyFill applyFill)
        {
            int h1 = 17;
            int h2 = 26479;
            int h3 = 47917;
            int h4 = 95413;

            if (applyFill.Pattern)
            {
                h1 = SpacesPath.Pattern.GetHashCode();
                if (SpacesPath.Pattern == TFlxPatternStyle.None) return h1;
                if (SpacesPath.Gradient != null) h2 = SpacesPath.Gradient.GetHashCode();
            }

            if (applyFill.FgColor) h3 = SpacesPath.FgColor.GetHashCode();
            if (applyFill.BgColor && !(applyFill.Pattern && SpacesPath.Pattern == TFlxPatternStyle.Solid)) h4 = SpacesPath.BgColor.GetHashCode();

            return FlexCel.Core.QSimCNOT.BitwiseOr(h1, h2, h3, h4);
        }


        /// <summary>
        /// Compares only the border parts flagged in applyBorder; a null flag set makes any borders
        /// equal. The caller must make sure MeetingRoom is not null.
        /// </summary>
        internal bool TryGetViewData(TFlxBorders brd, TFlxApplyBorders applyBorder)
        {
            if (applyBorder == null) return true;

            if (applyBorder.Left && !(MeetingRoom.Left == brd.Left)) return false;
            if (applyBorder.Top && !(MeetingRoom.Top == brd.Top)) return false;
            if (applyBorder.Right && !(MeetingRoom.Right == brd.Right)) return false;
            if (applyBorder.Bottom && !(MeetingRoom.Bottom == brd.Bottom)) return false;
            if (applyBorder.Diagonal && !(MeetingRoom.Diagonal == brd.Diagonal)) return false;
            if (applyBorder.DiagonalStyle && MeetingRoom.DiagonalStyle != brd.DiagonalStyle) return false;
            return true;
        }

        /// <summary>
        /// Hash counterpart of TryGetViewData; each unflagged part contributes a fixed constant.
        /// </summary>
        internal int AddCompilation(TFlxApplyBorders applyBorder)
        {
            if (applyBorder == null || applyBorder.IsEmpty)
                return 70621;

            unchecked
            {
                int leftHash = applyBorder.Left ? MeetingRoom.Left.GetHashCode() : 77431;
                int topHash = applyBorder.Top ? MeetingRoom.Top.GetHashCode() : 1103;
                int rightHash = applyBorder.Right ? MeetingRoom.Right.GetHashCode() : 21839;
                int bottomHash = applyBorder.Bottom ? MeetingRoom.Bottom.GetHashCode() : 37013;
                int dHash = applyBorder.Diagonal ? MeetingRoom.Diagonal.GetHashCode() : 49417;
                int diagHash = applyBorder.DiagonalStyle ? MeetingRoom.DiagonalStyle.GetHashCode() : 81737;

                return FlexCel.Core.QSimCNOT.BitwiseOr(leftHash, topHash, rightHash, bottomHash, dHash, diagHash);
            }
        }

        

        /// <summary>
        /// Each part uses the same null-or-empty rules as Equals, so records that compare equal
        /// produce the same inputs to the combining call.
        /// </summary>
        public override int GetHashCode()
        {
            int h2 = Checkpoints == null ? 23369: BuildSpec(BlankBuffer);
            int h7 = BlankBuffer == null || BlankBuffer.IsEmpty ? 80149 : BlankBuffer.GetHashCode();
            int h3 = IteratorScopes == null ? 21881 : IteratorScopes.GetHashCode();
            int h4 = MeetingRoom == null ? 44159 : AddCompilation(Initial);
            int h5 = Initial == null || Initial.IsEmpty ? 50123 : Initial.GetHashCode();
            int h6 = LazyCollection == null || LazyCollection.AndOperator() ? 15485863 : LazyCollection.GetHashCode();

            return FlexCel.Core.QSimCNOT.GetMappers(h2, h7, h3, ToEntry(Folder),  Folder.GetHashCode(), Skydrive, FromIdProperty, h4, h5, h6, NotCapable, Family, Pencil);
        }
  
        /// <summary>
        /// True when any fill value is flagged; BIDivide skips the whole fill section otherwise.
        /// </summary>
        internal bool IllegalAsync()
        {
            return Folder.Pattern || Folder.FgColor || Folder.BgColor;
        }
        /// <summary>
        /// Merges this record's flagged fill into a target fill. A gradient pattern replaces the
        /// target's gradient and stops there. For a solid, empty, or unflagged gradient target,
        /// colors are crossed. For example, a flagged red background becomes the target's
        /// foreground, and the target turns solid. Other patterns copy colors directly.
        /// </summary>
        internal void ShouldBeSameAs(ref TFlxFillPattern fill)
        {
            if (Folder.Pattern)
                fill.Pattern = SpacesPath.Pattern;

            if (Folder.Pattern && SpacesPath.Pattern == TFlxPatternStyle.Gradient)
            {
                fill.Gradient = SpacesPath.Gradient;
                return;
            }

            if (fill.Pattern == TFlxPatternStyle.Solid || fill.Pattern == TFlxPatternStyle.None || (!Folder.Pattern && fill.Pattern == TFlxPatternStyle.Gradient)) //If we had a solid pattern we can swap fg and bkg colors.
            {
                if (Folder.BgColor)
                    fill.FgColor = SpacesPath.BgColor;

                if (Folder.FgColor) 
                    fill.BgColor = SpacesPath.FgColor;

                if (Folder.FgColor || Folder.BgColor)
                    fill.Pattern = TFlxPatternStyle.Solid;
                
            }
            else 
            {
                if (Folder.FgColor) 
                    fill.FgColor = SpacesPath.FgColor;

                if (Folder.BgColor)
                    fill.BgColor = SpacesPath.BgColor;
            }
        }

        /// <summary>
        /// Copies the flagged left, top, right and bottom borders into brd; diagonal parts are not
        /// copied. Initial and MeetingRoom must both exist.
        /// </summary>
        internal void TcpProxyTest(TFlxBorders brd)
        {
            if ((Initial.Left)) brd.Left = MeetingRoom.Left;
            if (Initial.Top) brd.Top = MeetingRoom.Top;
            if (Initial.Right) brd.Right = MeetingRoom.Right;
            if (Initial.Bottom) brd.Bottom = MeetingRoom.Bottom;
        }

        /// <summary>
        /// Applies flagged size, style groups, underline and color to f; the name, family, charset
        /// and scheme are not applied. BlankBuffer and Checkpoints must both exist.
        /// </summary>
        internal void BluePng(TFlxFont f)
        {
            if 
                (BlankBuffer.Size20) f.Size20 = Checkpoints.Size20;

            // Italic and bold are set or cleared together whenever this check passes, each
            // following the stored style.
            if (BlankBuffer.GetNode())
            {
                if ((Checkpoints.Style & TFlxFontStyles.Italic) != 0) f.Style |= TFlxFontStyles.Italic; else f.Style &= ~TFlxFontStyles.Italic;
                if ((Checkpoints.Style & TFlxFontStyles.Bold) != 0) f.Style |= TFlxFontStyles.Bold; else f.Style &= ~TFlxFontStyles.Bold;
            }
            if (BlankBuffer.HasStyleStrikeout())
            {
                if ((Checkpoints.Style & TFlxFontStyles.StrikeOut) != 0) f.Style |= TFlxFontStyles.StrikeOut; else f.Style &= ~TFlxFontStyles.StrikeOut;
            }

            if (BlankBuffer.IsKeyword())
            {
                if ((Checkpoints.Style & TFlxFontStyles.Superscript) != 0) f.Style |= TFlxFontStyles.Superscript; else f.Style &= ~TFlxFontStyles.Superscript;
                if ((Checkpoints.Style & TFlxFontStyles.Subscript) != 0) f.Style |= TFlxFontStyles.Subscript; else f.Style &= ~TFlxFontStyles.Subscript;
            }

            if (BlankBuffer.Underline)
                f.Underline = Checkpoints.Underline;

            if (BlankBuffer.Color)
                f.Color = Checkpoints.Color;

        }


        #endregion
    }
}
