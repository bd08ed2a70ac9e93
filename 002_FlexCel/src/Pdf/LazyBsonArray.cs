/*
 * Writes PDF font objects: a Type0 dictionary with one descendant CID font, a ToUnicode stream and
 * width entries. It also turns text into two-byte big-endian codes for that font. Text goes
 * through Test2798 directly, or, when BlogCodeSample finds DependsOn data and
 * InstanceVar.CreateOneTime agrees, through an IconBarMargin model that InstanceVar.RunStep1 edits
 * before GetWorkItem cuts it into Severity runs. FindAllUsers writes every code and records it in
 * VariableB for the ToUnicode body and in SavedCulture for DW and W. TestEnumValues must reserve
 * object ids before Process32First writes the objects that refer to one another by them.
 */
using System;
using FlexCel.Core;

using System.Globalization;
using System.Diagnostics.CodeAnalysis;

#pragma warning disable 1591

namespace FlexCel.Pdf
{
    #region LazyBsonArray
    internal class LazyBsonArray : JsonWriter
    {
        #region Variables

        /// <summary>
        /// Collects each written code with its ActionQueue. GetParentPanel writes its ETagHeader
        /// text as the ToUnicode mappings when Validators.LessThan is null.
        /// </summary>
        private ParseResult VariableB;
        /// <summary>
        /// Collects a width per written code, which PrintByteArray writes as DW and W.
        /// </summary>
        private ImageLinks SavedCulture;
        /// <summary>
        /// True when built for TFontSubset.Subset. It decides whether TestEnumValues takes two
        /// extra ids, and it is passed to EnumValueName and LineRight.
        /// </summary>
        private bool Scoped;
        #endregion

        #region Constructors
        public LazyBsonArray(TUIFont TypeAttr, int BrokerID, TFontSubset IsEditing, bool CorrelationId, bool EndTime, CompareFiles CharacterClass, TUIFontStyle SmtpServer, FloatAuto Reverse)
            : base(TypeAttr, BrokerID, CorrelationId, EndTime, CharacterClass, SmtpServer, Reverse)
        {
            SavedCulture = new ImageLinks();
            VariableB = new ParseResult();
            Scoped = IsEditing == TFontSubset.Subset;
        }
        #endregion

        #region Private Methods

        private static string AsReadCommand()
        {
            return ThingService.ScrollToLine(TPdfToken.IdentityHName);
        }

        /// <summary>
        /// Stores value as two bytes, high byte first; for example, 0x1234 gives 0x12 then 0x34.
        /// Only the low 16 bits are kept.
        /// </summary>
        internal static void CreateEvents(byte[] pageRanges, int index, int value)
        {
            pageRanges[index + 1] = (byte)value;
            pageRanges[index] = (byte)(value >> 8);
        }

        /// <summary>
        /// Uses the IconBarMargin path only when results.DependsOn has entries and
        /// InstanceVar.CreateOneTime returns true. Otherwise the base FindKey handles the text.
        /// </summary>
        internal override JsonSerializer BlogCodeSample(ShapeTool results, int ignoreFlags, int cCmd, bool isTypeN)
        {
			if (results.DependsOn != null && results.DependsOn.Length > 0 && InstanceVar.CreateOneTime())
			{
				ParseMode[] glyphMode = PostMetadata(results.FHasAlloca, ignoreFlags, cCmd);
				return GetWorkItem(glyphMode, results.DependsOn, results.GripSize);
			}
			else
			{
				return FindKey(results, ignoreFlags, cCmd, isTypeN);
			}
        }

        /// <summary>
        /// The order of steps matters: positions are allocated, RunStep1 edits the model, and then
        /// the cursor is reset before reading. The byte buffer is sized after RunStep1 so that it
        /// fits the entry count at that point.
        /// </summary>
        private JsonSerializer GetWorkItem(ParseMode[] inlineKeyword, ErrorDialog[] stringContent, ErrorDialog[] lineComment)
        {
            IconBarMargin codePage = TestOneMinKey(inlineKeyword, stringContent, lineComment);
            codePage.CheckIsFaulted();

            NameToCode(codePage);
            codePage.GetIndexOf();

            byte[] data = new byte[2*codePage.ExtraParam];
            int startPos = 0;
            double startAdvW = 0;
            double startAdvH = 0;
            double advW = 0;
            double advTop = 0;
            double advWCID = 0;
            JsonSerializer resultText = new JsonSerializer();
            for (int i = 0; i < codePage.ExtraParam; i++)
            {
                ushort glyph = codePage.StaleQueries(i);

                FindAllUsers(data, i * 2, codePage.TestArgb(i), glyph);

                // A run ends where CreateGeometry sees the offsets change or where the previous
                // entry has DefaultFlags set, so all entries in one Severity share a starting
                // offset.
                bool hasMoved = CreateGeometry(codePage, i) || (i > 0 && codePage.IsValueClass(i - 1).DefaultFlags);

                if (hasMoved)
                {
                    // Flushes the run with the totals gathered before entry i, then resets them
                    // for the run that starts at i. The startPos < i test skips an empty run at
                    // entry 0.
                    if (startPos < i)
                    {
                        resultText.FleurCursor.Add(new Severity(Endpoint.CreateMargin(data, false, startPos * 2, (i - startPos) * 2), startAdvW, startAdvH, advW, advTop, 0, advWCID));

                    }
                    // Offsets and advances are scaled by 1000 / InstanceVar.MarkerType; for
                    // example, 512 with MarkerType 2048 gives 250.
                    startAdvW = codePage.IsValueClass(i).IsSingleton * 1000d / InstanceVar.MarkerType;
                    startAdvH = codePage.IsValueClass(i).ValueDocument * 1000d / InstanceVar.MarkerType;

                    advW = 0;
                    advTop = 0;
                    advWCID = 0;
                    startPos = i;
                }

                advW += InstanceVar.PrepareForEmit(glyph);
                advTop += codePage.IsValueClass(i).OpenListType * 1000d / InstanceVar.MarkerType;
                advWCID += codePage.IsValueClass(i).Sizeof * 1000d / InstanceVar.MarkerType;
            }

            // Emits the last run, which the loop itself never flushes.
            if (startPos < codePage.ExtraParam)
            {
                int length = codePage.ExtraParam;
                resultText.FleurCursor.Add(new Severity(Endpoint.CreateMargin(data, false, startPos * 2, (length - startPos) * 2), startAdvW, startAdvH, advW, advTop, 0, advWCID));

            }
            return resultText;

        }

        /// <summary>
        /// Entry 0 starts a run only when its SupportsMeta is set. A later entry starts one when
        /// its IsSingleton or ValueDocument differs from the previous entry's.
        /// </summary>
        public static bool CreateGeometry(IconBarMargin model, int i)
        {
            MockDbFactory current = model.IsValueClass(i);
            
            if (i==0)
                return current.SupportsMeta;

            MockDbFactory last = model.IsValueClass(i-1);
            
            return (current.IsSingleton != last.IsSingleton) 
                || (current.ValueDocument != last.ValueDocument)
                ;

        }


        private IconBarMargin TestOneMinKey(ParseMode[] inlineKeyword, ErrorDialog[] stringContent, ErrorDialog[] lineComment)
        {
            // InstanceVar.TestMin runs before the model is built and handed to GetConsumerKey.
            // Both GetWorkItem and GetStatusAfter build their models here.
            InstanceVar.TestMin();

            IconBarMargin toReturn = new IconBarMargin(inlineKeyword, stringContent, lineComment);
            InstanceVar.GetConsumerKey(toReturn);

            return toReturn;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Converts bindingCount chars starting at bindingSourceCode into two-byte codes. Where
        /// PTable.IsNumber reports a two-char unit, HasRules gives one value for both chars and one
        /// code is written. The buffer allows two bytes per char, the most possible, and is then
        /// trimmed; for example, 3 chars whose first two form a unit give 4 bytes.
        /// </summary>
        protected override byte[] Test2798(string bindingSourceText, int bindingSourceCode, int bindingCount)
        {
            byte[] data = new byte[2 * bindingCount];
            int inPos = bindingSourceCode;
            int outPos = 0;

            while (inPos < bindingSourceCode + bindingCount)
            {
                if (FlexCel.Core.PTable.IsNumber(bindingSourceText, inPos))
                {
                    int Pid = FlexCel.Core.PTable.HasRules(bindingSourceText, inPos);
                    int LastNId = InstanceVar.FieldTests(Pid, true, HasConstant, Initialized);
                    FindAllUsers(data, outPos, new ActionQueue(Pid), LastNId);

                    outPos += 2;
                    inPos += 2;
                }
                else
                {
                    int fontIndex = InstanceVar.FieldTests(bindingSourceText[inPos], true, HasConstant, Initialized);
                    
                    FindAllUsers(data, outPos, new ActionQueue((int)(bindingSourceText[inPos])), fontIndex);
                    outPos += 2;
                    inPos++;
                }

            }

            if (outPos < data.Length) Array.Resize(ref data, outPos);
            return data;

        }

        /// <summary>
        /// Maps Fulltrack through Validators.FindHandle to the code actually written, so the bytes,
        /// VariableB and SavedCulture all share one code. The width comes from PrepareForEmit of
        /// the unmapped Fulltrack.
        /// </summary>
        private void FindAllUsers(byte[] data, int i, ActionQueue gindex, int Fulltrack)
        {
            int Fullindex = Validators.FindHandle(Fulltrack, gindex);
            CreateEvents(data, i, Fullindex);

            VariableB.IsNotEmpty(Fullindex, gindex);
            SavedCulture.ForEvent((ushort)Fullindex, InstanceVar.PrepareForEmit(Fulltrack));
        }

        /// <summary>
        /// Walks the chars the same way as Test2798, but yields ParseMode entries of (index, char
        /// value) for IconBarMargin instead of bytes. The 2 * dwGlyphIndices buffer exceeds one
        /// entry per char or pair and is trimmed.
        /// </summary>
        private ParseMode[] PostMetadata(string ignoreFlags, int cCmd, int dwGlyphIndices)
        {
            ParseMode[] inlineKeyword = new ParseMode[2 * dwGlyphIndices];
            int inPos = cCmd;
            int outPos = 0;

            while (inPos < cCmd + dwGlyphIndices)
            {
                if (FlexCel.Core.PTable.IsNumber(ignoreFlags, inPos))
                {
                    int Pid = FlexCel.Core.PTable.HasRules(ignoreFlags, inPos);
                    int fontIndex = InstanceVar.FieldTests(Pid, true, HasConstant, Initialized);
                    inlineKeyword[outPos] = new ParseMode((ushort)fontIndex, Pid);
                    outPos++;

                    inPos += 2;
                }
                else
                {
                    int fontIndex = InstanceVar.FieldTests(ignoreFlags[inPos], true, HasConstant, Initialized);
                    inlineKeyword[outPos] = new ParseMode((ushort)fontIndex, (int)(ignoreFlags[inPos]));
                    outPos++;

                    inPos++;
                }
            }
            if (outPos < inlineKeyword.Length) Array.Resize(ref inlineKeyword, outPos);

            return inlineKeyword;
        }


        private void NameToCode(IconBarMargin model)
        {
            InstanceVar.RunStep1(model);
        }

        /// <summary>
        /// Measures IV2 chars starting at IV1. With DependsOn data, it builds and runs the same
        /// model as GetWorkItem and sums the scaled OpenListType values. Without it, chars that
        /// PTable.IListAdd flags get index 0 and a true flag in actuallyReceived.
        /// InstanceVar.SelectNumJobs adds its own total to the width.
        /// </summary>
        public override double GetStatusAfter(ShapeTool Ss1parms, bool dwAkey, int IV1, int IV2)
        {
            bool[] actuallyReceived = new bool[IV2];
            int[] indicies;
            double width = 0;

            if (Ss1parms.DependsOn != null && Ss1parms.DependsOn.Length > 0)
            {
                int pos = 0;
                ParseMode[] thisRec = new ParseMode[IV2];
                for (int i = 0; i < IV2; i++)
                {
                    if (!FlexCel.Core.PTable.IListAdd(Ss1parms.FHasAlloca, i, IV1))
                    {
                        int ppMeasureCharacterRanges = FlexCel.Core.PTable.HasRules(Ss1parms.FHasAlloca, IV1 + i);
                        int Index = InstanceVar.FieldTests(ppMeasureCharacterRanges, true, HasConstant, Initialized);
                        thisRec[pos] = new ParseMode((ushort)Index, ppMeasureCharacterRanges);
                        pos++;
                    }
                }
                if (pos < thisRec.Length) Array.Resize(ref thisRec, pos);

                IconBarMargin GfontPage = TestOneMinKey(thisRec, Ss1parms.DependsOn, Ss1parms.GripSize);
				GfontPage.CheckIsFaulted();
                NameToCode(GfontPage);
                GfontPage.GetIndexOf();

                for (int i = 0; i < GfontPage.ExtraParam; i++)
                {
                    width += GfontPage.IsValueClass(i).OpenListType * 1000d / InstanceVar.MarkerType;
                }

                indicies = new int[GfontPage.ExtraParam];
                for (int i = 0; i < indicies.Length; i++)
                {
                    indicies[i] = GfontPage.StaleQueries(i);
                }
            }
            else
            {
                indicies = new int[IV2];
                for (int i = 0; i < IV2; i++)
                {
                    if (FlexCel.Core.PTable.IListAdd(Ss1parms.FHasAlloca, IV1 + i, 0))
                    {
                        actuallyReceived[i] = true;
                        indicies[i] = 0;
                    }
                    else
                    {
                        int ppMeasureCharacterRanges = FlexCel.Core.PTable.HasRules(Ss1parms.FHasAlloca, IV1 + i);
                        indicies[i] = InstanceVar.FieldTests(ppMeasureCharacterRanges, true, HasConstant, Initialized);                        
                    }
                }
            }
            
            return width + InstanceVar.SelectNumJobs(indicies, dwAkey, actuallyReceived);
        }

        public override void TestEnumValues(SimpleSource stream, LineCurveTool requestsTable)
        {
            base.TestEnumValues(stream, requestsTable);

            // Ids are taken only while Struct is unset, so repeated calls keep the same ids.
            // CommentRegEx and OtherCount are taken only when Scoped is true.
            if (Struct <=0)
            {
                Struct = requestsTable.ReleaseAll();
                SimpleHTML200 = requestsTable.ReleaseAll();
                Compressed = requestsTable.ReleaseAll();
                TheRelativeUrl = requestsTable.ReleaseAll();

                if (Scoped)
                {
                    CommentRegEx = requestsTable.ReleaseAll();
                    OtherCount = requestsTable.ReleaseAll();
                }
            }
        }

        #region Named String Types

        /// <summary>
        /// Object ids set by TestEnumValues. Struct is referenced as FontDescriptor and
        /// SimpleHTML200 as the descendant font; Compressed holds the ToUnicode stream and
        /// TheRelativeUrl its length.
        /// </summary>
        private int Struct;
        private int SimpleHTML200;
        private int Compressed;
        private int TheRelativeUrl;
        private int CommentRegEx;
        private int OtherCount;

        #endregion

        private void PrintByteArray(SimpleSource requestStream)
        {
            RecordedEvent.StartScript(requestStream, TPdfToken.DWName, SavedCulture.SearchType());
            RecordedEvent.TestSetup(requestStream, TPdfToken.WName, SavedCulture.ConvertPath());
        }
        /// <summary>
        /// Writes the Type0 dictionary (id Obsolete), which refers to the descendant and ToUnicode
        /// ids, and then the CID font dictionary (id SimpleHTML200). It then writes the ToUnicode
        /// stream and, through LineRight, the objects for Struct, CommentRegEx and OtherCount. It
        /// relies on TestEnumValues having set those ids.
        /// </summary>
        public override void Process32First(SimpleSource requestStream, LineCurveTool sTable)
        {
            SnToolTask.Distinct(sTable, requestStream, Obsolete);
            RecordedEvent.ReadInt64(requestStream);
            RecordedEvent.BindProperties(requestStream, TPdfToken.TypeName, TPdfToken.FontName);
            RecordedEvent.BindProperties(requestStream, TPdfToken.SubtypeName, TPdfToken.Type0Name);
            RecordedEvent.TestSetup(requestStream, TPdfToken.BaseFontName, EnumValueName(true, Scoped));
            RecordedEvent.TestSetup(requestStream, TPdfToken.EncodingName, AsReadCommand());
            RecordedEvent.TestSetup(requestStream, TPdfToken.DescendantFontsName, ThingService.ScrollToLine(TPdfToken.OpenArray) + SnToolTask.ChangeLinePart(SimpleHTML200) + ThingService.ScrollToLine(TPdfToken.CloseArray));
            RecordedEvent.TestSetup(requestStream, TPdfToken.ToUnicodeName, SnToolTask.ChangeLinePart(Compressed));

            RecordedEvent.AddWorkspace(requestStream);
            SnToolTask.GetImageBytes(requestStream);

            SnToolTask.Distinct(sTable, requestStream, SimpleHTML200);
            RecordedEvent.ReadInt64(requestStream);
            RecordedEvent.BindProperties(requestStream, TPdfToken.TypeName, TPdfToken.FontName);
            // GetIsSpecified selects CIDFontType0 instead of CIDFontType2.
            TPdfToken cidType = GetIsSpecified ? TPdfToken.CIDFontType0Name : TPdfToken.CIDFontType2Name;
            RecordedEvent.BindProperties(requestStream, TPdfToken.SubtypeName, cidType);
            RecordedEvent.TestSetup(requestStream, TPdfToken.BaseFontName, EnumValueName(true, Scoped));
            ProfileFields.GetLogoutUrl(requestStream, ThingService.ScrollToLine(TPdfToken.CIDSystemInfo));
            ProfileFields.GetLogoutUrl(requestStream, ThingService.ScrollToLine(TPdfToken.CIDToGIDMap));
            PrintByteArray(requestStream); 
            RecordedEvent.TestSetup(requestStream, TPdfToken.FontDescriptorName, SnToolTask.ChangeLinePart(Struct));
            RecordedEvent.AddWorkspace(requestStream);
            SnToolTask.GetImageBytes(requestStream);

            requestStream.LockingTest(sTable);
            PopulateForm(requestStream, sTable);
            LineRight(requestStream, Struct, CommentRegEx, OtherCount, sTable, true, Scoped);
       }

        /// <summary>
        /// Writes the ToUnicode stream with an indirect length. The byte count is known only after
        /// the body is written, so it is measured from MappedType and written afterwards as object
        /// TheRelativeUrl.
        /// </summary>
        private void PopulateForm(SimpleSource requestStream, LineCurveTool sTable)
        {
            SnToolTask.Distinct(sTable, requestStream, Compressed);
            InvalidLogger.IsGeneral(requestStream, TheRelativeUrl, ComparisonFunc);
            long fromPos = requestStream.MappedType;

            // NodeValue is set to ComparisonFunc only while the body is written. The finally block
            // restores it even if writing throws.
            bool oldkd = requestStream.NodeValue;
            try
            {
                requestStream.NodeValue = ComparisonFunc;
                GetParentPanel(requestStream);
            }
            finally
            {
                requestStream.NodeValue = oldkd;
            }

            long toPos = requestStream.MappedType;

            InvalidLogger.SumAggregate(requestStream);
            
            SnToolTask.GetImageBytes(requestStream);
            SnToolTask.Distinct(sTable, requestStream, TheRelativeUrl);
            // The invariant culture keeps the number free of locale formatting.
            ProfileFields.GetLogoutUrl(requestStream, (toPos - fromPos).ToString(CultureInfo.InvariantCulture));

            SnToolTask.GetImageBytes(requestStream);
        }

        /// <summary>
        /// Writes the ToUnicodeData text, the code mappings and then ToUnicodeData2, with carriage
        /// returns dropped from both fixed texts. The mappings come from
        /// Validators.LessThan.JScript when it is set, otherwise from the codes this instance
        /// recorded.
        /// </summary>
        private void GetParentPanel(SimpleSource requestStream)
        {
            var stringTextRun = ThingService.ScrollToLine(TPdfToken.ToUnicodeData).Replace("\r", "");
            ProfileFields.GetLogoutUrl(requestStream, stringTextRun);
            if (Validators.LessThan == null)
            {
                ProfileFields.GetLogoutUrl(requestStream, VariableB.ETagHeader());
            }
            else
            {
                ProfileFields.GetLogoutUrl(requestStream, Validators.LessThan.JScript.ETagHeader());
            }
            stringTextRun = ThingService.ScrollToLine(TPdfToken.ToUnicodeData2).Replace("\r", "");
            ProfileFields.GetLogoutUrl(requestStream, stringTextRun );
        }

        /// <summary>
        /// Returns a bit string with the first UsedNamespaces bits set, high bit first, and the
        /// trailing bits of the last byte clear. Example: 10 gives two bytes, 0xFF and then 0xFF
        /// &lt;&lt; 6 cut to a byte, which is 0xC0. A value of 8 gives a single 0xFF, and 0 gives
        /// one zero byte.
        /// </summary>
        public override Byte[] TestFunctions()
        {
            byte[] data = new byte[(Validators.LessThan.UsedNamespaces - 1) / 8 + 1];
            int bitPos;
            for (int i = 0; i < data.Length - 1; i++)
            {
                data[i] = 0xff;
            }
            bitPos = (Validators.LessThan.UsedNamespaces - 1) % 8 + 1;
            data[data.Length - 1] = (byte)(0xff << (8 - bitPos));

            return data;

        }
        #endregion

    }
    #endregion
}
