/*
 * Measures and, when given a writer, emits the records for conditional-format entries. ShowStores
 * passes each entry to GetCalendar, which uses EndInit and GetJobKeys to choose between a simple
 * and a full layout. GetCalendar then either totals the byte size or writes a header per block
 * followed by one record per rule. Rules that need a follow-up record are gathered as HtmlElement
 * items in a shared list and handled by Substitute8 only after every entry is done, so those
 * records come last. A null RenderStatus means size-only, and GetBoolValue is the size-only entry
 * point.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal static class CV_CFL_CODE
    {
        /// <summary>
        /// Returns the byte total in size-only mode. When writing, GetCalendar contributes 0, so
        /// the result is only the follow-up sizes from Substitute8.
        /// </summary>
        internal static int ShowStores(UserError PrivateWrite, RenderStatus TcpSecEndPoint, BsonInfo ToolToolBar, TXlsCellRange PortType)
        {
            int TheLength = 0;
            List<HtmlElement> ProccesedTests = new List<HtmlElement>();
            // Running counter passed by ref. In write mode GetCalendar advances it once per block,
            // and its value is stored on each follow-up item so Substitute8 can refer back to the
            // same block.
            int KeysTotal = 1;

            for (int i = 0; i < PrivateWrite.ReadTimeout; i++)
            {
                TheLength += GetCalendar(PrivateWrite[i], ref KeysTotal, TcpSecEndPoint, ToolToolBar, PortType, ProccesedTests);
            }

            // Must run after the first loop, because GetCalendar fills ProccesedTests as it goes.
            for (int i = 0; i < ProccesedTests.Count; i++)
            {
                TheLength += Substitute8(ProccesedTests[i], TcpSecEndPoint, ToolToolBar);
            }

            return TheLength;
        }

        /// <summary>
        /// Handles one entry and returns 0 when it has no rules or covers zero cells. When Antonym
        /// is given, the length comes from SpinCpu and the ranges are written by LoadCodeFor, both
        /// with that range; otherwise ActionMethod and GetSystemMenu are used.
        /// </summary>
        private static int GetCalendar(RejectOrder MyProperty, ref int RotationX, RenderStatus HostFactories,
            BsonInfo InstructFile, TXlsCellRange Antonym, List<HtmlElement> CaretBlinkTime)
        {
            if (MyProperty.Attendance == null || MyProperty.Attendance.Length == 0)
                return 0;

            int LineLength = Antonym == null ? MyProperty.Values4.ActionMethod : MyProperty.Values4.SpinCpu(Antonym);
            if (LineLength == 0) return 0;

            // Rows is the number of header blocks this entry needs, and every block repeats the
            // rule records.
            int Rows = MyProperty.Values4.ParseTo(LineLength);

            // Simple is true only when every rule passes GetJobKeys. It selects record id 0x879
            // and a cell size 12 bytes larger, instead of 0x1B0.
            bool Simple = EndInit(InstructFile.PersonName.StopOnEof, MyProperty.Attendance, MyProperty.Values4);

            ushort FontIndex = Simple ? (ushort)0x879 : (ushort)0x1B0;
            int CellSize = 4 + SignInStrings.AStringArray;
            if (Simple) CellSize += 12;

            if (HostFactories == null)
            {
                // Size-only total per block is 4, plus 4+AStringArray when Simple, plus
                // 4+AStringArray, plus the rule records, plus 2. This is multiplied by Rows, and
                // AStringArray is added once per cell. For example, a non-simple entry with rule
                // records of 20, Rows 2 and LineLength 3 gives (4+4+AStringArray+20+2)*2 +
                // 3*AStringArray = 60 + 5*AStringArray.
                int Result = 4;
                if (Simple)
                    Result += 4 + SignInStrings.AStringArray;

                Result += 4 + SignInStrings.AStringArray;

                HtmlElement UnderSymbol = null;
                if (Simple)
                    Result += NameConflict2(MyProperty.Attendance, MyProperty.Values4, HostFactories, InstructFile);
                else
                    Result += LOWORD(MyProperty.Attendance, MyProperty.Values4, HostFactories, InstructFile, out UnderSymbol);

                // The first block's follow-up item gets the current counter. Later blocks get a
                // copy made by AssignSetting with offsets 1 to Rows-1, so each block has its own
                // item.
                FromStrings(MyProperty, RotationX, CaretBlinkTime, UnderSymbol);


                for (int i = 1; i < Rows; i++)
                {
                    if (UnderSymbol != null)
                        FromStrings(MyProperty, RotationX + i, CaretBlinkTime, UnderSymbol.AssignSetting());
                }

                Result += 2; //footer
                Result *= Rows;
                Result += SignInStrings.AStringArray * LineLength;

                return Result;
            }
            else
            {
                // ReSharper disable RedundantAssignment
                int FieldType = ExportKey(InstructFile.PersonName.StopOnEof, MyProperty.Attendance, MyProperty.Values4, Simple);
                // ReSharper restore RedundantAssignment
                
                for (int r = 0; r < Rows; r++)
                {
                    // The header length for this block comes from IsNtlm. The checked cast throws
                    // OverflowException when it exceeds 65535.
                    ushort Mul = checked((ushort)MyProperty.Values4.IsNtlm(r, LineLength,  CellSize));
                    UrlRequired(MyProperty, RotationX, HostFactories, Simple, FontIndex, FieldType, Mul);


                    if (Antonym == null)
                        MyProperty.Values4.GetSystemMenu(HostFactories, InstructFile, r);
                    else
                        MyProperty.Values4.LoadCodeFor(HostFactories, InstructFile, r, LineLength, Antonym);

                    HtmlElement UnderSymbol = null;
                    // Rule records are written again for every block. The sizes returned here are
                    // discarded because write mode returns 0.
                    if (Simple)
                        NameConflict2(MyProperty.Attendance, MyProperty.Values4, HostFactories, InstructFile);
                    else
                        LOWORD(MyProperty.Attendance, MyProperty.Values4, HostFactories, InstructFile, out UnderSymbol);

                    FromStrings(MyProperty, RotationX, CaretBlinkTime, UnderSymbol);

                    // Advanced per written block so the next header and the next follow-up item
                    // use a new number.
                    RotationX++;
                }
                return 0;
            }
        }

        /// <summary>
        /// Ties a follow-up item to its entry and counter and queues it. A null item, meaning no
        /// rule needed one, is ignored.
        /// </summary>
        private static void FromStrings(RejectOrder AppConfig, int FilterString, List<HtmlElement> OwnerName, HtmlElement Desription)
        {
            if (Desription != null)
            {
                Desription.ParamForceKey = FilterString;
                Desription.ConnProto = AppConfig;
                OwnerName.Add(Desription);
            }
        }

        /// <summary>
        /// Writes a block header: the record id and length via ParseComment, then for simple
        /// entries the value 0x879, a 1 and the AStringArray bytes of TestUnaryPlus(true). It then
        /// writes the rule count, the counter doubled, and those bytes again. The checked casts
        /// throw OverflowException when the count exceeds 65535 or the counter reaches 32768.
        /// </summary>
        private static void UrlRequired(RejectOrder SystemState, int PossiblyEmpty, RenderStatus ParentControl, bool KbQuestion, ushort ValueString, int LuisResult, ushort AliasToken)
        {
            ParentControl.ParseComment(ValueString, AliasToken);

            if (KbQuestion)
            {
                ParentControl.CalcChunkNum(0x879);
                ParentControl.CalcChunkNum(1);
                ParentControl.ExceptionTest1(SystemState.ScrollTarget.TestUnaryPlus(true), SignInStrings.AStringArray);
            }

            ParentControl.CalcChunkNum(checked((ushort)LuisResult));
            ParentControl.CalcChunkNum(checked((ushort)(PossiblyEmpty << 1)));
            ParentControl.ExceptionTest1(SystemState.ScrollTarget.TestUnaryPlus(true), SignInStrings.AStringArray);
        }

        /// <summary>
        /// Sorts a copy so the caller's rule order is kept. Array.Sort without a comparer needs
        /// BigIntOps to be comparable.
        /// </summary>
        private static int LOWORD(BigIntOps[] Mapped3, TwistData ILRanges, RenderStatus GitCommitId, BsonInfo CartSuppliers, out HtmlElement UseInlinePath)
        {
            BigIntOps[] Mapped4 = new BigIntOps[Mapped3.Length];
            Array.Copy(Mapped3, Mapped4, Mapped3.Length);
            Array.Sort(Mapped4);

            return TestPushEach(ILRanges, GitCommitId, CartSuppliers, Mapped4, out UseInlinePath);
        }

        /// <summary>
        /// Only rules that fail GetJobKeys, and for which ProcessBuffers reports a nonzero size,
        /// get a record here. Each one is stored in LayoutProperty at slot 0, 1 or 2 and adds 4
        /// plus its size. A fourth such rule ends the loop, leaving it and any later rules out of
        /// the total. LayoutProperty stays null when no rule qualifies.
        /// </summary>
        private static int TestPushEach(TwistData AddNewLines, RenderStatus HasScopes, BsonInfo HasAutoIncPK, BigIntOps[] CharacterClass, out HtmlElement LayoutProperty)
        {
            LayoutProperty = null;
            int TheReturn = 0;
            int WCount = 0;
            for (int i = 0; i < CharacterClass.Length; i++)
            {
                if (!GetJobKeys(HasAutoIncPK.PersonName.StopOnEof, CharacterClass[i], AddNewLines))
                {
                    int WSize;
                    byte[] Mapped28 = SymmetricJson.ProcessBuffers(
                        HasAutoIncPK.PersonName.StreamDelete, HasAutoIncPK.PersonName.StopOnEof, CharacterClass[i],
                        AddNewLines, HasAutoIncPK.PersonName.AccessCode, HasAutoIncPK.PERCENT, HasAutoIncPK.PERCENT == null, out WSize);

                    if (WSize != 0)
                    {
                        if (WCount >= 3) return TheReturn; //In xlsx 3 equality CFs are allowed

                        if (LayoutProperty == null)
                            LayoutProperty = new HtmlElement();

                        LayoutProperty.OperatorNV(WCount, CharacterClass[i]);

                        TheReturn += 4 + WSize;
                        if (HasScopes != null)
                        {
                            HasScopes.ParseComment(0x1B1, checked((ushort)Mapped28.Length));
                            HasScopes.ExceptionTest1(Mapped28, Mapped28.Length);
                        }
                        WCount++;

                    }
                }
            }
            return TheReturn;
        }

        /// <summary>
        /// Adds 4 to each rule's size from GetSpaces. Unlike TestPushEach, it has no cap and no
        /// GetJobKeys filter.
        /// </summary>
        private static int NameConflict2(BigIntOps[] MethodInfos, TwistData InitLocals, RenderStatus GotDefault, BsonInfo ConversationId)
        {
            int TheReturn = 0;
            for (int j = 0; j < MethodInfos.Length; j++)
            {
                int WSize2 = GetSpaces(MethodInfos[j], InitLocals, GotDefault, ConversationId);

                TheReturn += 4 + WSize2; //CF
            }
            return TheReturn;
        }
        /// <summary>
        /// Returns the size reported by EnsureLoaded, not the array length. It writes the bytes
        /// under id 0x87A only when a writer is given, and the last boolean argument tells
        /// EnsureLoaded whether PERCENT is null.
        /// </summary>
        private static int GetSpaces(BigIntOps IsPublished, TwistData ZoomCollection, RenderStatus HttpPort, BsonInfo DbAccessor)
        {
            int WSize;
            byte[] Mapped29 = FixedStatement.EnsureLoaded(DbAccessor.PersonName.StreamDelete, DbAccessor.PersonName.StopOnEof, IsPublished, ZoomCollection, DbAccessor.PersonName.AccessCode, DbAccessor.PERCENT, DbAccessor.PERCENT == null, out WSize);

            if (HttpPort != null)
            {
                HttpPort.ParseComment(0x87A, checked((ushort)Mapped29.Length));
                HttpPort.ExceptionTest1(Mapped29, Mapped29.Length);
            }

            return WSize;
        }

        private static int ExportKey(Secret VisualLineMode, BigIntOps[] TestDataPath, TwistData CommandSuffix, bool Encyclopedia)
        {
            //Simple CFs only need the count of formulas, we don't need to recalc them,
            //so let's use an optimized path.
            //We also will be optimistic here, and only detect assumed formulas AFTER we detect the common formula is larger than 3
            //We won't be validating formulas here.
            if (Encyclopedia)
            {
                return TestDataPath.Length;
            }

            // For five non-simple rules where the first, third and fourth fail GetJobKeys, the
            // count reaches 3 at the fourth rule and 3 is returned without checking the fifth.
            int TheReturn = 0;
            for (int i = 0; i < TestDataPath.Length; i++)
            {
                if (!GetJobKeys(VisualLineMode, TestDataPath[i], CommandSuffix))
                {
                    TheReturn++;
                }

                //XlsX allows more formatting. Let's say we are writing an 3007 file if we have more than 3 equal formulae here.
                if (TheReturn >= 3)
                {
                    return 3;
                }
            }
            return TheReturn;
        }

        /// <summary>
        /// Returns true when every rule passes GetJobKeys, including for an empty array. The first
        /// failure returns false.
        /// </summary>
        private static bool EndInit(Secret ReduceFunction, BigIntOps[] PreviousLine, TwistData Charset)
        {
            for (int i = 0; i < PreviousLine.Length; i++)
            {
                if (!GetJobKeys(ReduceFunction, PreviousLine[i], Charset))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Border kinds pass when ActionMethod is anything but 1. With 1, and for any kind not
        /// listed, the answer comes from SetHoleState on Placement.
        /// </summary>
        private static bool GetJobKeys(Secret Placement, BigIntOps DataSubtype, TwistData ContentMD5)
        {
            switch (DataSubtype.CtUnion)
            {
                case TConditionalFormatKind.FontColorChanged:
                case TConditionalFormatKind.FillBackgroundChanged:
                case TConditionalFormatKind.FillPatternChanged:
                    return true; //these can be always negative
                case TConditionalFormatKind.BorderTopChanged:
                case TConditionalFormatKind.BorderBottomChanged:
                case TConditionalFormatKind.BorderLeftChanged:
                case TConditionalFormatKind.BorderRightChanged:
                case TConditionalFormatKind.BorderNumPenPatternChanged:
                case TConditionalFormatKind.BorderDiagUpChanged:
                case TConditionalFormatKind.BorderDiagDownChanged:
                case TConditionalFormatKind.BorderLeftColorChanged:
                case TConditionalFormatKind.BorderRightColorChanged:
                case TConditionalFormatKind.BorderTopColorChanged:
                case TConditionalFormatKind.BorderBottomColorChanged:
                case TConditionalFormatKind.BorderDiagonalColorChanged:
                    if (ContentMD5.ActionMethod != 1) return true;
                    break;
            }

            if (DataSubtype.SetHoleState(Placement)) return true;

            return false;
        }

        /// <summary>
        /// Emits follow-up records for every rule of the item's entry, not only the rules stored in
        /// it. PreOrder gives a value per rule, and a negative value sets IsLegacy for GetSlice.
        /// </summary>
        private static int Substitute8(HtmlElement OnceProp, RenderStatus AXFormats, BsonInfo MacKey)
        {
            int TheReturn = 0;
            RejectOrder Mapped33 = OnceProp.ConnProto;
            for (int j = 0; j < Mapped33.Attendance.Length; j++)
            {
                int ExtraNeeded = OnceProp.PreOrder(Mapped33.Attendance[j]);
                bool IsLegacy = ExtraNeeded < 0;
                TheReturn += GetSlice(Mapped33.Attendance[j], Mapped33.ScrollTarget, Mapped33.Values4, AXFormats, MacKey, IsLegacy, OnceProp.ParamForceKey, ExtraNeeded);
            }

            return TheReturn;
        }

        /// <summary>
        /// The size is EmitScanField's reported size plus 4. With IsLegacy it also adds GetSpaces'
        /// size plus 4, and in write mode GetSpaces writes its record right after the 0x87B one.
        /// For example, 30 with legacy and a GetSpaces size of 40 gives 30+4+40+4 = 78.
        /// </summary>
        private static int GetSlice(BigIntOps KeepRule, SignInStrings WMajority, TwistData RecentData,
            RenderStatus ArgumentTypes, BsonInfo ErrorImagePath, bool WarningsCount, int DummyDataTable, int Upsert)
        {
            int WSize2;
            byte[] Mapped33 = UserData.EmitScanField(ErrorImagePath.PERCENT, ErrorImagePath.PersonName.StopOnEof, KeepRule, WMajority,
                ArgumentTypes == null, WarningsCount, DummyDataTable, Upsert, out WSize2);

            if (ArgumentTypes != null)
            {
                ArgumentTypes.ParseComment(0x87B, checked((ushort)Mapped33.Length));
                ArgumentTypes.ExceptionTest1(Mapped33, Mapped33.Length);
            }

            WSize2 += 4; //CF header
            if (WarningsCount)
            {
                WSize2 += GetSpaces(KeepRule, RecentData, ArgumentTypes, ErrorImagePath);
                WSize2 += 4; //CF extra
            }

            return WSize2;
        }

        /// <summary>
        /// Size-only entry point. It passes no writer and a BsonInfo built from PropertyList with
        /// Excel2003 and all error actions, so nothing is written and only the byte total comes
        /// back.
        /// </summary>
        internal static long GetBoolValue(UserError PrimaryMail, TXlsCellRange Translator, MongoIndex PropertyList)
        {
            return ShowStores(PrimaryMail, null, new BsonInfo(null, null, PropertyList, TXlsBiffVersion.Excel2003, TExcelFileErrorActions.All), Translator);
        }
    }
}
