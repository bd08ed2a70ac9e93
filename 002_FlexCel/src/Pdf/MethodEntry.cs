/*
 * Encodes text for a two-level composite font, giving each character a two-byte code. Each code
 * goes through NewObj, which writes it big-endian and records it in TextPos, against its text, and
 * in BlockBlob, against its QueryCommits value. LogRoute later writes these as the ToUnicode map
 * and the width entries, so only codes recorded before LogRoute appear. When the text carries
 * NodeList features and GenderLabel.Partial() allows, characters first pass through a GenClass
 * that GenderLabel processes, and the entries are cut into segments where positioning changes.
 * MultiModules reserves the object numbers that LogRoute and CreateMessage then use.
 */
using System;
using FlexCel.Core;


using System.Globalization;


namespace FlexCel.Pdf
{
    internal class MethodEntry: CheckpointTag
    {
        /// <summary>
        /// Receives each code with its QueryCommits value; InsertRecords writes its DW and W output
        /// into the descendant font.
        /// </summary>
        private readonly NetworkUser BlockBlob;

        /// <summary>
        /// Receives each code with its Attendee; LoadGeometry writes its map unless
        /// RouteTries.YyToken supplies one.
        /// </summary>
        private readonly TriggerType TextPos;

        #region private variables
        /// <summary>
        /// Object numbers from ScanAndOrder.JValueEquals: IsSubClass for the FontDescriptor
        /// reference, HashCodeMethod for the descendant font, ReplayMessages for the ToUnicode
        /// stream and Interpreter for that stream's length. FixedText and QueryTimeout are set only
        /// when subsetting and are passed to EmptyUrl.
        /// </summary>
        private int IsSubClass;
        private int HashCodeMethod;
        private int ReplayMessages;
        private int Interpreter;
        private int FixedText;
        private int QueryTimeout;

        /// <summary>
        /// True only for TFontSubset.Subset; it decides whether two extra numbers are reserved and
        /// is passed to AddEntities and EmptyUrl.
        /// </summary>
        private readonly bool FirstUpper;

        #endregion
        public MethodEntry(TUIFont PdfFont, int UniqueKey, TFontSubset fontSubset, bool notAString, bool baseLine, CustomerDTO extraData, TUIFontStyle pdfFontStyle, PoolFiber options)
            : base(PdfFont, UniqueKey, notAString, baseLine, extraData, pdfFontStyle, options)
        {
            BlockBlob = new NetworkUser();
            TextPos = new TriggerType();
            FirstUpper = fontSubset == TFontSubset.Subset;
        }

        private static string ConvertToUInt()
        {
            return CommandBinder.GetAccessToken(TPdfToken.IdentityHName);
        }

        #region Commands
        internal static void AddAsMaster(byte[] Repeatinterval, int OpenRecent, int IsFolded)
        {
            // Big-endian: value 0x1234 at offset 4 puts 0x12 at 4 and 0x34 at 5. Bits above the
            // low 16 are dropped by the byte casts.
            Repeatinterval[OpenRecent + 1] = (byte)IsFolded;
            Repeatinterval[OpenRecent] = (byte)(IsFolded >> 8);
        }

        #endregion Commands

        #region Overrides

        internal override CSharp542 TestTwoMinKeys(TokenRegistry Processes, int ActualName, int AString, bool HmacProvider)
        {
            // Falls back to the base-class path when no features are given or
            // GenderLabel.Partial() is false.
            if ((Processes.IsOpen == null) || (Processes.IsOpen.Length == 0) || (!GenderLabel.Partial()))
            {
                return NoSemiColon3(Processes, ActualName, AString, HmacProvider);
            }

            MyBinaryReader[] Values = DrawGradient(Processes.Hypothesis, ActualName, AString);

            return IsSeperator(Values, Processes.IsOpen, Processes.FirstPage);
        }

        private CSharp542 IsSeperator(MyBinaryReader[] PaintBrushes, NodeList[] UnixEpoch, NodeList[] KeysAsStrings)
        {
            // Order matters: EventsOfType sizes the per-entry slots before GenderLabel.GetLog
            // fills them, and EndOfLine2 then resets the cursor to 0, so the loop's offsets i act
            // as absolute indexes.
            GenClass Gh = TestNotRegex(PaintBrushes, UnixEpoch, KeysAsStrings);

            Gh.EventsOfType();
            MyCommand(Gh);
            Gh.EndOfLine2();

            // Two code bytes per entry, filled in step by NewObj.
            byte[] Cid = new byte[2 * Gh.TaggerFactory];

            int LastIndex = 0;
            double LastWidth = 0;
            double LastCharSpacing = 0;

            double YEqual = 0;
            double CopyAsText = 0;
            double ContentType = 0;

            CSharp542 Result = new CSharp542();
            for (int i = 0; i < Gh.TaggerFactory; i++)
            {
                ushort CurrentGlyph = Gh.AddNewChunk(i);

                NewObj(Cid, i * 2, Gh.ReadValue(i), CurrentGlyph);


                // A segment ends before entry i when TestNullKey reports a change or the previous
                // entry's Phones flag is set; at i 0 nothing is flushed, because LastIndex equals
                // i.
                if (TestNullKey(Gh, i) || (i > 0 && Gh.GenerateMethod(i - 1).Phones))
                {
                    if (LastIndex < i)
                    {
                        Result.CustomPath.Add(new LogDelegate(PropertyKey.IsSafeFilePath(Cid, false, LastIndex * 2, (i - LastIndex) * 2),
                            LastWidth, LastCharSpacing, YEqual, CopyAsText, 0, ContentType));
                    }

                    // Scaled by 1000 / KeyValue; for example, LastToken 500 with KeyValue 2000
                    // gives 250.
                    LastWidth = Gh.GenerateMethod(i).LastToken * 1000d / GenderLabel.KeyValue;  //In pdf width ranges from 0 to 1000
                    LastCharSpacing = Gh.GenerateMethod(i).CurveR * 1000d / GenderLabel.KeyValue;
                    YEqual = 0;
                    CopyAsText = 0;
                    ContentType = 0;
                    LastIndex = i;
                }

                // Running totals for the open segment, reset when a new one starts; YEqual adds
                // the raw QueryCommits value, while the other two are scaled like the widths.
                YEqual += GenderLabel.QueryCommits(CurrentGlyph);
                CopyAsText += Gh.GenerateMethod(i).FindStore * 1000d / GenderLabel.KeyValue;
                ContentType += Gh.GenerateMethod(i).GetterCache * 1000d / GenderLabel.KeyValue;
            }

            // Flushes the last segment from LastIndex to the end; with zero entries nothing is
            // emitted.
            if (LastIndex < Gh.TaggerFactory)
            {
                int j = Gh.TaggerFactory;
                Result.CustomPath.Add(new LogDelegate(PropertyKey.IsSafeFilePath(Cid, false, LastIndex * 2, (j - LastIndex) * 2),
                    LastWidth, LastCharSpacing, YEqual, CopyAsText, 0, ContentType));
            }

            return Result;

        }

        /// <summary>
        /// Entry 0 starts a segment only if its TodayLower flag is set; a later entry starts one
        /// when its LastToken or CurveR differs from the previous entry's.
        /// </summary>
        public static bool TestNullKey(GenClass Bindings, int BoolPrimitiveN)
        {
            ThreadScope GenerateMethod = Bindings.GenerateMethod(BoolPrimitiveN);
            if (BoolPrimitiveN == 0) { return GenerateMethod.TodayLower; }

            ThreadScope Reader = Bindings.GenerateMethod(BoolPrimitiveN - 1);
            return ((GenerateMethod.LastToken != Reader.LastToken) || (GenerateMethod.CurveR != Reader.CurveR));
        }

        private GenClass TestNotRegex(MyBinaryReader[] Principal, NodeList[] MasterStatus, NodeList[] TopLeftPoint)
        {
            // ToResult runs before the GenClass exists, and AnyVerb runs after, receiving the new
            // instance.
            GenderLabel.ToResult();

            GenClass Retval = new GenClass(Principal, MasterStatus, TopLeftPoint);

            GenderLabel.AnyVerb(Retval);
            return Retval;

        }

        protected override byte[] AllHeaderKeys(string PreviousLevel, int IndexBounds, int ParsedOperator)
        {
            // Sized for one code per char. A two-char unit detected by EventSourced.GetLookupName
            // yields one code from EventSourced.Cached and advances h by 2. For example, three
            // chars whose first two form such a unit fill 4 of 6 bytes, and the array is trimmed
            // to 4.
            byte[] Result = new byte[2 * ParsedOperator];
            int h = IndexBounds;
            int j = 0;
            while (h < IndexBounds + ParsedOperator)
            {
                if (EventSourced.GetLookupName(PreviousLevel, h))
                {
                    int Char = EventSourced.Cached(PreviousLevel, h);


                    int CheckValid = GenderLabel.GetJobNames(Char, true, Deserializers, RequestTimeout);

                    NewObj(Result, j, new Attendee(Char), CheckValid);

                    j += 2;
                    h += 2;
                }
                else
                {
                    int CheckValid = GenderLabel.GetJobNames(PreviousLevel[h], true, Deserializers, RequestTimeout);

                    NewObj(Result, j, new Attendee(PreviousLevel[h]), CheckValid);

                    j += 2;
                    h += 1;
                }


            }

            if (j < Result.Length) { System.Array.Resize(ref Result, j); }

            return Result;
        }

        private void NewObj(byte[] StorageSize, int OnCommitted, Attendee IndentLengths, int MinimumItems)
        {
            // The code written is whatever RouteTries.TestDbMetadata returns for the glyph and
            // text, and that same code keys TextPos and BlockBlob, so the bytes, the map and the
            // widths agree.
            int SelectedIndex = RouteTries.TestDbMetadata(MinimumItems, IndentLengths);
            AddAsMaster(StorageSize, OnCommitted, SelectedIndex);

            TextPos.ReplaceItem(SelectedIndex, IndentLengths);
            BlockBlob.SwitchChunk((ushort)SelectedIndex, GenderLabel.QueryCommits(MinimumItems));
        }

        private MyBinaryReader[] DrawGradient(string DateTimeUtc, int ItemBox, int FileSize)
        {
            // Same walk as AllHeaderKeys, but each step yields a MyBinaryReader of glyph and char
            // code; at most FileSize of the 2 * FileSize slots are filled, so any non-empty range
            // is trimmed.
            MyBinaryReader[] Result = new MyBinaryReader[2 * FileSize];
            int h = ItemBox;
            int j = 0;
            while (h < ItemBox + FileSize)
            {
                if (EventSourced.GetLookupName(DateTimeUtc, h))
                {
                    int Char = EventSourced.Cached(DateTimeUtc, h);


                    int CheckValid = GenderLabel.GetJobNames(Char, true, Deserializers, RequestTimeout);
                    Result[j] = new MyBinaryReader((ushort)CheckValid, Char);

                    j++;
                    h += 2;
                }
                else
                {
                    int CheckValid = GenderLabel.GetJobNames(DateTimeUtc[h], true, Deserializers, RequestTimeout);
                    Result[j] = new MyBinaryReader((ushort)CheckValid, DateTimeUtc[h]);

                    j++;
                    h += 1;
                }
            }

            if (j < Result.Length) { System.Array.Resize(ref Result, j); }

            return Result;
        }

        private void MyCommand(GenClass Configurates)
        {
            GenderLabel.GetLog(Configurates);
        }

        public override double StopEditing(TokenRegistry CloseCount, bool Distance, int IntProperty2, int ParentItem)
        {
            // In the feature branch, the non-null characters are collected and shaped through the
            // same GenClass sequence as IsSeperator. Their summed FindStore amounts are added to
            // the GetPacks result, and Nulls stays all false. Otherwise each character maps
            // straight to a glyph, and null ones are marked in Nulls with glyph 0.
            bool[] Nulls = new bool[ParentItem];
            int[] Gindex;
            double ExtraXatend = 0;
            if ((CloseCount.IsOpen != null) && (CloseCount.IsOpen.Length > 0))
            {
                int arrNonNullLen = 0;

                MyBinaryReader[] Cids = new MyBinaryReader[ParentItem];
                for (int i = 0; i < ParentItem; i++)
                {
                    if (!(EventSourced.ArrangeCore(CloseCount.Hypothesis, i, IntProperty2)))
                    {
                        int CurrentGlyph = EventSourced.Cached(CloseCount.Hypothesis, IntProperty2 + i);
                        Cids[arrNonNullLen] = new MyBinaryReader((ushort)GenderLabel.GetJobNames(CurrentGlyph, true, Deserializers, RequestTimeout), (int)CurrentGlyph);

                        arrNonNullLen += 1;
                    }
                }

                if (arrNonNullLen < Cids.Length) { System.Array.Resize(ref Cids, arrNonNullLen); }

                GenClass Gh = TestNotRegex(Cids, CloseCount.IsOpen, CloseCount.FirstPage);

                Gh.EventsOfType();
                MyCommand(Gh);
                Gh.EndOfLine2();

                for (int i = 0; i < Gh.TaggerFactory; i++)
                {
                    ExtraXatend += Gh.GenerateMethod(i).FindStore * 1000d / GenderLabel.KeyValue;
                }

                Gindex = new int[Gh.TaggerFactory];
                for (int i = 0; i < Gindex.Length; i++) { Gindex[i] = Gh.AddNewChunk(i); }
            }
            else
            {
                Gindex = new int[ParentItem];
                for (int i = 0; i < ParentItem; i++)
                {
                    if (EventSourced.ArrangeCore(CloseCount.Hypothesis, IntProperty2 + i, 0))
                    {
                        Nulls[i] = true;
                        Gindex[i] = 0;
                    }
                    else
                    {
                        int CurrentGlyph = EventSourced.Cached(CloseCount.Hypothesis, IntProperty2 + i);
                        Gindex[i] = GenderLabel.GetJobNames(CurrentGlyph, true, Deserializers, RequestTimeout);
                    }
                }
            }
            double RetVal = ExtraXatend + GenderLabel.GetPacks(Gindex, Distance, Nulls);
            return RetVal;
        }


        public override void MultiModules(AbstractParser Identifiers, LayerActions ScanAndOrder)
        {
            base.MultiModules(Identifiers, ScanAndOrder);
            // Once IsSubClass is positive, later calls keep the numbers already reserved, so every
            // object is written under one set.
            if (IsSubClass > 0) { return; }

            IsSubClass = ScanAndOrder.JValueEquals();
            HashCodeMethod = ScanAndOrder.JValueEquals();
            ReplayMessages = ScanAndOrder.JValueEquals();
            Interpreter = ScanAndOrder.JValueEquals();
            // Two more numbers only when subsetting.
            if (FirstUpper)
            {
                FixedText = ScanAndOrder.JValueEquals();
                QueryTimeout = ScanAndOrder.JValueEquals();
            }
        }


        private void InsertRecords(AbstractParser FormattedPhone)
        {
            NamingStyle.CreateTypeface(FormattedPhone, TPdfToken.DWName, BlockBlob.FillFromStatic());
            NamingStyle.WriteName(FormattedPhone, TPdfToken.WName, BlockBlob.RepeatMagic());
        }


        public override void LogRoute(AbstractParser IndentSize, LayerActions QuotedValue)
        {
            Refund.EndBreakLease(QuotedValue, IndentSize, CloseText);

            NamingStyle.GetPort(IndentSize);
            NamingStyle.GetBlobStorage(IndentSize, TPdfToken.TypeName, TPdfToken.FontName);
            NamingStyle.GetBlobStorage(IndentSize, TPdfToken.SubtypeName, TPdfToken.Type0Name);
            NamingStyle.WriteName(IndentSize, TPdfToken.BaseFontName, AddEntities(true, FirstUpper));
            NamingStyle.WriteName(IndentSize, TPdfToken.EncodingName, ConvertToUInt());
            // DescendantFonts is an array holding the reference to object HashCodeMethod, which is
            // written next under that number.
            NamingStyle.WriteName(IndentSize, TPdfToken.DescendantFontsName,
                CommandBinder.GetAccessToken(TPdfToken.OpenArray) + Refund.Selector(HashCodeMethod) + CommandBinder.GetAccessToken(TPdfToken.CloseArray));
            NamingStyle.WriteName(IndentSize, TPdfToken.ToUnicodeName, Refund.Selector(ReplayMessages));
            NamingStyle.AddParameter(IndentSize);
            Refund.SpeedTest(IndentSize);


            // Second object, the descendant font; its BaseFont matches the first object's.
            Refund.EndBreakLease(QuotedValue, IndentSize, HashCodeMethod);
            NamingStyle.GetPort(IndentSize);
            NamingStyle.GetBlobStorage(IndentSize, TPdfToken.TypeName, TPdfToken.FontName);

            // Subtype depends on NumberToLimit: CIDFontType0 when it is set, CIDFontType2 when it is not.
            TPdfToken SubIndex = NumberToLimit ? TPdfToken.CIDFontType0Name : TPdfToken.CIDFontType2Name;

            NamingStyle.GetBlobStorage(IndentSize, TPdfToken.SubtypeName, SubIndex);
            NamingStyle.WriteName(IndentSize, TPdfToken.BaseFontName, AddEntities(true, FirstUpper));


            // CIDSystemInfo and CIDToGIDMap are emitted as fixed token text.
            ChaserCaughtUp.EmitDispose(IndentSize, CommandBinder.GetAccessToken(TPdfToken.CIDSystemInfo));
            ChaserCaughtUp.EmitDispose(IndentSize, CommandBinder.GetAccessToken(TPdfToken.CIDToGIDMap));

            InsertRecords(IndentSize);


            NamingStyle.WriteName(IndentSize, TPdfToken.FontDescriptorName, Refund.Selector(IsSubClass));
            NamingStyle.AddParameter(IndentSize);
            Refund.SpeedTest(IndentSize);

            IndentSize.SetupBase(QuotedValue);

            CreateMessage(IndentSize, QuotedValue);



            // The two subset numbers are still 0 when FirstUpper is false, since MultiModules
            // never assigns them.
            EmptyUrl(IndentSize, IsSubClass, FixedText, QueryTimeout, QuotedValue, true, FirstUpper);

        }

        private void CreateMessage(AbstractParser TypeId, LayerActions OptionalValue)
        {
            // The stream's length goes into a separate object, Interpreter, because it is known
            // only after the data has been written.
            Refund.EndBreakLease(OptionalValue, TypeId, ReplayMessages);

            TwitterStream.MakeSingular(TypeId, Interpreter, MongoDefault);

            // The positions before and after the data give its length; for example, OnFailure 1200
            // before and 1530 after writes 330.
            long TmpPos = TypeId.OnFailure;
            bool Wrapper = TypeId.Wrapper;
            // Wrapper is set to MongoDefault only while the data is written and is restored in
            // finally, so an exception still leaves it as it was.
            try
            {
                TypeId.Wrapper = MongoDefault;
                LoadGeometry(TypeId);
            }
            finally
            {
                TypeId.Wrapper = Wrapper;
            }
            long PdfToUnicodeLenPos = TypeId.OnFailure;

            TwitterStream.SetFullName(TypeId);
            Refund.SpeedTest(TypeId);

            Refund.EndBreakLease(OptionalValue, TypeId, Interpreter);
            ChaserCaughtUp.EmitDispose(TypeId, (PdfToUnicodeLenPos - TmpPos).ToString(System.Globalization.CultureInfo.InvariantCulture));
            Refund.SpeedTest(TypeId);

        }

        private void LoadGeometry(AbstractParser Utilities)
        {
            // Carriage returns are removed from both token texts, so the written text has none,
            // however the tokens are stored.
            string PdfToUnicode = CommandBinder.GetAccessToken(TPdfToken.ToUnicodeData).Replace("\r", "");

            ChaserCaughtUp.EmitDispose(Utilities, PdfToUnicode);

            //Need to save the cmap without converting it to string, because otherwise the objs won't match.
            if (RouteTries.YyToken == null)
            {
               ChaserCaughtUp.EmitDispose(Utilities, TextPos.OutputXml());
            }
            else
            {
                ChaserCaughtUp.EmitDispose(Utilities, RouteTries.YyToken.HscalespinRed.OutputXml());
            }
            PdfToUnicode = CommandBinder.GetAccessToken(TPdfToken.ToUnicodeData2).Replace("\r", "");
            ChaserCaughtUp.EmitDispose(Utilities, PdfToUnicode);
        }

        #endregion

        public override byte[] Open16()
        {
            // Builds a bit mask with the first HasParams bits set, most significant bit first. For
            // example, HasParams 10 gives two bytes: 255, then (byte)(255 << 6) = 0xC0. HasParams
            // 8 gives one 255. HasParams 0 gives one zero byte, because (-1) / 8 truncates to 0
            // and LastByte is 0.
            byte[] Retval = new byte[(RouteTries.YyToken.HasParams - 1) / 8 + 1];
            for (int i = 0; i < Retval.Length - 1; i++)
            {
                Retval[i] = 255;
            }

            int LastByte = (RouteTries.YyToken.HasParams - 1) % 8 + 1;
            Retval[Retval.Length - 1] = (byte)(255 << (8 - LastByte));

            return Retval;
        }

    }

}
