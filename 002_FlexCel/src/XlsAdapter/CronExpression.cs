/*
 * Holds one data validation rule (data type, condition, flags, four prompt strings and up to two
 * parsed formulas) that applies to the list of cell ranges kept in the inherited InsertUtil. A
 * rule is loaded from a binary record by LoadStopped, which resets the fields with OnStepComplete
 * and then decodes them with ToFullUrl. It is also built from a public TDataValidationInfo by
 * TestNor, and RemoveAllLinks turns it back into one. TestIsNumber encodes the rule and either
 * writes it or, given no output, only measures it; the write and size methods repeat that encoding
 * for the ranges in InsertUtil. ShowErrorBox and its helpers decide whether a cell's current value
 * meets the rule by evaluating the formulas against the workbook.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
   /// <summary>
   /// Data validation info for a group of cell ranges, as stored in a file.
   /// </summary>
   class CronExpression: MatchUtil
   {
      private TDataValidationDataType fValidationType;
      private TDataValidationConditionType fConditionType;
      /// <summary>
      /// Parsed formula tokens, null when the rule has no such formula; DefineMethod decides which
      /// rules must have them.
      /// </summary>
      private MemberBookmark fFormula1;
      private MemberBookmark fFormula2;
      private bool fIgnoreEmptyCells;
      private bool fInCellDropDown;
      private bool fExplicitList;
      private bool fShowErrorBox;
      private string fErrorBoxCaption;
      private string fErrorBoxText;
      private bool fShowInputBox;
      private string fInputBoxCaption;
      private string fInputBoxText;
      private TDataValidationIcon fErrorIcon;
      private TDataValidationImeMode fIMEMode;
      /// <summary>
      /// Second length word of each formula as read by TestEndArray and written back as-is by
      /// TestIsNumber; TestNor and OnStepComplete never set these.
      /// </summary>
      private int fFormula1Len;
      private int fFormula2Len;

      internal CronExpression()
      {
         SetLogFactory();
      }

      private void SetLogFactory()
      {
         // The range holder must exist before OnStepComplete runs, since that method calls into
         // it; the constructor arguments are used as given.
         InsertUtil = new FlexCel.Core.LoggingLevel(432, true, true, true, true);

         OnStepComplete();
      }

      /// <summary>
      /// Resets the rule to defaults: any value, Between, no formulas, every flag off, information
      /// icon and no IME control. LoadStopped calls this before decoding so that nothing from a
      /// previous record stays behind. The two stored formula lengths are left alone here;
      /// ToFullUrl overwrites them.
      /// </summary>
      internal void OnStepComplete()
      {
         if (InsertUtil != null)
         {
            InsertUtil.AddUrlSegment();
         }

         fValidationType = TDataValidationDataType.AnyValue;
         fConditionType = TDataValidationConditionType.Between;
         fFormula1 = null;
         fFormula2 = null;
         fIgnoreEmptyCells = false;
         fInCellDropDown = false;
         fExplicitList = false;
         fShowErrorBox = false;
         fErrorBoxCaption = null;
         fErrorBoxText = null;
         fShowInputBox = false;
         fInputBoxCaption = null;
         fInputBoxText = null;
         fErrorIcon = TDataValidationIcon.Information;
         fIMEMode = TDataValidationImeMode.NoControl;
      }

      /// <summary>
      /// A List rule parses its first formula with the Ref return type and every other type with
      /// Value; TestNor uses this only for the first formula.
      /// </summary>
      private static TFmReturnType ElementSizeOf(TDataValidationDataType type)
      {
         if (type == TDataValidationDataType.List) return TFmReturnType.Ref;
         return TFmReturnType.Value;
      }

      /// <summary>
      /// Null or empty prompts become a single "\0" character, which MatchMembers maps back to null
      /// when reading, so an absent prompt survives a write and read. Longer strings are cut to
      /// maxLen characters: a 40-character caption with maxLen 32 keeps its first 32.
      /// </summary>
      private static MongoException MakeShared(string s, int maxLen)
      {
         if (s == null || s.Length == 0) s = "\0";
         return new MongoException(MvxStoreSetup.CurrentNSVar, s.Substring(0, Math.Min(s.Length, maxLen)), null, false);
      }

      /// <summary>
      /// A null string is written as one zero 16-bit word; otherwise a buffer of PutDefault() bytes
      /// is filled by GetImageUrl and appended.
      /// </summary>
      private static void WeakSeparator(OemSymbol a, MongoException strData)
      {
         if (strData == null)
         {
            a.AddRight((ushort)(0));
            return;
         }

         byte[] b = new byte[strData.PutDefault()];
         strData.GetImageUrl(b, 0);
         a.TestSQLite10(b, b.Length);
      }

      /// <summary>
      /// Returns the byte count WeakSeparator will write for the same value (2 for null, else
      /// PutDefault()), so the measured length and the written bytes stay in step.
      /// </summary>
      private static int DecompileEvent(MongoException wstr)
      {
         if (wstr == null) return 2;
         return wstr.PutDefault();
      }

      /// <summary>
      /// Encodes the whole rule. With arr null it only computes the byte length into max; otherwise
      /// it also writes it. Word a holds the type in bits 0-3, the icon in bits 4-6, the
      /// explicit-list flag in bit 7, ignore-empty in bit 8, and bit 9 set when the in-cell
      /// drop-down is off. For example type 3, icon 2 and no drop-down give 3 | 0x20 | 0x200 =
      /// 0x223.
      /// </summary>
      private void TestIsNumber(MvxTraceLevel SheetCtx, OemSymbol arr, out int max)
      {

         int a = 0;
         a |= (((int)fValidationType & 15) << 0);
         a |= (((int)fErrorIcon & 7) << 4);
         if (fExplicitList) a |= 1 << 7;
         if (fIgnoreEmptyCells) a |= 1 << 8;
         if (!fInCellDropDown) a |= 1 << 9;


         int b = 0;
         // The IME mode goes unmasked into word a at bit 11, the same place ToFullUrl reads with
         // recAtts >> 11.
         a |= ((int)fIMEMode << 11);

         // Word b holds show-input in bit 2, show-error in bit 3 and the condition in bits 4-7.
         if (fShowInputBox) b |= 1 << 2;
         if (fShowErrorBox) b |= 1 << 3;
         b |= (((int)fConditionType & 15) << 4);


         MongoException t = MakeShared(fInputBoxCaption, FlxConsts.Max_DvInputTitleLen);
         MongoException t1 = MakeShared(fErrorBoxCaption, FlxConsts.Max_DvErrorTitleLen);
         MongoException pr = MakeShared(fInputBoxText, FlxConsts.Max_DvInputTextLen);
         MongoException pr1 = MakeShared(fErrorBoxText, FlxConsts.Max_DvErrorTextLen);

         // The two constant 2s here and the two in recLen count the four 16-bit length words
         // written before each formula's bytes. Together with the 4 bytes of a and b, max equals
         // 12 plus the strings and both formula byte counts, which is exactly what the write path
         // emits.
         int strLengths = 2 +
         DecompileEvent(t) + DecompileEvent(t1) + DecompileEvent(pr) + DecompileEvent(pr1) + 2;

         // Validation runs before measuring, so even a pure length query through GetIntProperty
         // throws for a rule that lacks a required formula.
         DefineMethod();

         int dRefLen = 0;
         int loL = 0;
         byte[] f1 = null;
         if (fFormula1 != null)
         {
            // MapAliases returns the token bytes and, through loL, the value written as the first
            // length word of formula 1.
            f1 = MvxImageCache.MapAliases(SheetCtx, fFormula1, HomeEndpoint.BuildClient, out loL);
            dRefLen = f1.Length;
         }

         int f2L = 0;
         byte[] f2 = null;
         int f2Len = 0;
         if (fFormula2 != null)
         {
            f2 = MvxImageCache.MapAliases(SheetCtx, fFormula2, HomeEndpoint.BuildClient, out f2Len);
            f2L = f2.Length;
         }

         int recLen = 4 + strLengths + 2 + dRefLen + 2 + f2L;
         max = recLen;

         // Measuring only: nothing more is needed once max is known.
         if (arr == null) return;

         arr.AddRight((ushort)(a));
         arr.AddRight((ushort)(b));
         WeakSeparator(arr, t);
         WeakSeparator(arr,t1);
         WeakSeparator(arr, pr);
         WeakSeparator(arr, pr1);

         // Formula 1
         arr.AddRight((ushort)(loL));
         arr.AddRight((ushort)(fFormula1Len));
         if (f1 != null) arr.TestSQLite10(f1, f1.Length);

         // Formula 2
         arr.AddRight((ushort)(f2Len));
         arr.AddRight((ushort)(fFormula2Len));
         if (f2 != null) arr.TestSQLite10(f2, f2.Length);
      }

      /// <summary>
      /// Throws when a rule other than AnyValue has no first formula. It also throws when a Between
      /// or NotBetween rule of a type other than AnyValue, List or Custom has no second formula.
      /// For example WholeNumber Between with only formula 1 fails with ErrDataValidationFmla2Null,
      /// while WholeNumber GreaterThan with only formula 1 passes.
      /// </summary>
      private void DefineMethod()
      {
         if (fFormula1 == null && fValidationType != TDataValidationDataType.AnyValue)
            XlsMessages.ThrowException(XlsErr.ErrDataValidationFmla1Null);
         if (fFormula2 == null && fValidationType != TDataValidationDataType.AnyValue &&
            fValidationType != TDataValidationDataType.List && fValidationType != TDataValidationDataType.Custom && (fConditionType == TDataValidationConditionType.Between || fConditionType == TDataValidationConditionType.NotBetween))
            XlsMessages.ThrowException(XlsErr.ErrDataValidationFmla2Null);

      }

      /// <summary>
      /// Encoded rule length, computed without writing; callers take it once and reuse it for every
      /// record they write.
      /// </summary>
      private int GetIntProperty()
      {
         int result;
         TestIsNumber(null, null, out result);
         return result;
      }

      /// <summary>
      /// Reads one string at refOfs, moves refOfs past the bytes consumed and maps the "\0"
      /// placeholder from MakeShared back to null.
      /// </summary>
      private static string MatchMembers(byte[] RunIndex, ref int refOfs)
      {
         long encSeg;
         string str;
         QueueStats.EmitEquality(true, RunIndex, refOfs, false, 0, out str, out encSeg);
         refOfs += (int)encSeg;
         if (str == "\0") str = null;

         return str;
      }

      /// <summary>
      /// Reads two 16-bit words at er: the byte size of the formula tokens, then the length
      /// returned in fmlaLen. It then moves past those 4 bytes, and past the tokens when there are
      /// any. A size of 0 returns null, so the rule has no such formula.
      /// </summary>
      private static MemberBookmark TestEndArray(MvxTraceLevel SessionUserContext, byte[] vi, out int fmlaLen, ref int er, TypeRankPair Context)
      {
         MemberBookmark bm = null;

         int fmlaRecLen = FlexCel.Core.HexFixture.ApplyWith(vi, er);
         fmlaLen = FlexCel.Core.HexFixture.ApplyWith(vi, er + 2);
         er += 4;

         if (fmlaRecLen > 0)
         {
            BuildConfig fmlaParser = new BuildConfig();

            bm = fmlaParser.TestMix(SessionUserContext, -1, -1, vi, er, fmlaRecLen, true, Context);
            er += fmlaRecLen;
         }
         return bm;
      }

      /// <summary>
      /// Inverse of TestIsNumber: option words at offsets 0 and 2, the four prompts from offset 4,
      /// then both formulas. Length ends as the total bytes consumed, which LoadStopped passes on.
      /// </summary>
      internal void ToFullUrl(MvxTraceLevel SessionUserContext, byte[] vi, out int Length, TypeRankPair Context)
      {
         int recAtts = FlexCel.Core.HexFixture.ApplyWith(vi, 0);

         fValidationType = (TDataValidationDataType)(recAtts & 15);
         // 112 masks bits 4-6 (icon) and 240 below masks bits 4-7 (condition). With recAtts 0x223
         // this gives type 3, icon 2, and InCellDropDown false because bit 9 is set.
         fErrorIcon = (TDataValidationIcon)((recAtts & 112) >> 4);
         fIMEMode = (TDataValidationImeMode)(recAtts >> 11);
         fExplicitList = (recAtts & 128) != 0;
         fIgnoreEmptyCells = (recAtts & 256) != 0;
         fInCellDropDown = (recAtts & 512) == 0;

         int strAtts = FlexCel.Core.HexFixture.ApplyWith(vi, 2);
         fShowInputBox = (strAtts & 4) != 0;
         fShowErrorBox = (strAtts & 8) != 0;
         fConditionType = (TDataValidationConditionType)((strAtts & 240) >> 4);

         Length = 4;
         fInputBoxCaption = MatchMembers(vi, ref Length);
         fErrorBoxCaption = MatchMembers(vi, ref Length);
         fInputBoxText = MatchMembers(vi, ref Length);
         fErrorBoxText = MatchMembers(vi, ref Length);

         fFormula1 = TestEndArray(SessionUserContext, vi, out fFormula1Len, ref Length, Context);
         fFormula2 = TestEndArray(SessionUserContext, vi, out fFormula2Len, ref Length, Context);

      }

      /// <summary>
      /// Builds a rule from the public TDataValidationInfo. A formula longer than 255 characters
      /// throws. Each formula is parsed with an extra ParseBytes step for BIFF8 and moved to
      /// initialSheetAndCell's row and column when one is given. The fifth parser argument is false
      /// for BIFF8 or absolute R1C1 input.
      /// </summary>
      internal static CronExpression TestNor(TDataValidationInfo dv, TriggerBuilder xls, bool isBiff8, PinvokeMap initialSheetAndCell, bool absoluteR1C1)
      {
         CronExpression rec = new CronExpression();

         rec.fValidationType = dv.ValidationType;
         rec.fConditionType = dv.Condition;
         rec.fIgnoreEmptyCells = dv.IgnoreEmptyCells;
         rec.fInCellDropDown = dv.InCellDropDown;
         rec.fExplicitList = dv.ExplicitList;
         rec.fErrorIcon = dv.ErrorIcon;
         rec.fIMEMode = dv.ImeMode;
         rec.fShowErrorBox = dv.ShowErrorBox;
         rec.fErrorBoxCaption = dv.ErrorBoxCaption;
         rec.fErrorBoxText = dv.ErrorBoxText;
         rec.fShowInputBox = dv.ShowInputBox;
         rec.fInputBoxCaption = dv.InputBoxCaption;
         rec.fInputBoxText = dv.InputBoxText;

         if (!string.IsNullOrEmpty(dv.FirstFormula))
         {
            if (dv.FirstFormula.Length > 255) XlsMessages.ThrowException(XlsErr.ErrDataValidationFmla1TooLong, dv.FirstFormula);

            FlexCel.Core.SparkleRepo fmla = new FlexCel.Core.SparkleRepo(xls.RParToken, xls.RParToken.ActiveSheet, true, dv.FirstFormula, !(isBiff8 || absoluteR1C1), true, false, null, ElementSizeOf(dv.ValidationType), false);
            if (isBiff8)
            {
               fmla.ParseBytes(null);
               if (initialSheetAndCell != null) fmla.AddedOverload(initialSheetAndCell.TextView, initialSheetAndCell.WhereCriteria);
            }

            fmla.FindTreeNode();
            fmla.MethodCallTest();
            rec.fFormula1 = fmla.TestMaxKey();
         }

         if (!string.IsNullOrEmpty(dv.SecondFormula))
         {
            if (dv.SecondFormula.Length > 255) XlsMessages.ThrowException(XlsErr.ErrDataValidationFmla2TooLong, dv.SecondFormula);
            // The second formula always uses the Value return type, even for List rules.
            FlexCel.Core.SparkleRepo fmla = new FlexCel.Core.SparkleRepo(xls.RParToken, xls.RParToken.ActiveSheet, true, dv.SecondFormula, !(isBiff8 || absoluteR1C1), true, false, null, TFmReturnType.Value, false);
            if (isBiff8)
            {
               fmla.ParseBytes(null);
               if (initialSheetAndCell != null) fmla.AddedOverload(initialSheetAndCell.TextView, initialSheetAndCell.WhereCriteria);
            }

            fmla.FindTreeNode();
            fmla.MethodCallTest();
            rec.fFormula2 = fmla.TestMaxKey();

         }

         // Only non-BIFF8 rules are checked for required formulas here; BIFF8 rules are checked
         // when they are measured or written.
         if (!isBiff8) rec.DefineMethod();
         return rec;
      }

      /// <summary>
      /// Returns true only when every setting, prompt and formula matches; string != compares by
      /// value. The ranges in InsertUtil are not compared.
      /// </summary>
      internal bool IsInsert(CronExpression rec)
      {
         if (
           fValidationType != rec.fValidationType ||
           fConditionType != rec.fConditionType ||
           fIgnoreEmptyCells != rec.fIgnoreEmptyCells ||
           fInCellDropDown != rec.fInCellDropDown ||
           fExplicitList != rec.fExplicitList ||
           fErrorIcon != rec.fErrorIcon ||
           fIMEMode != rec.fIMEMode ||
           fShowErrorBox != rec.fShowErrorBox ||
           fErrorBoxCaption != rec.fErrorBoxCaption ||
           fErrorBoxText != rec.fErrorBoxText ||
           fShowInputBox != rec.fShowInputBox ||
           fInputBoxCaption != rec.fInputBoxCaption ||
           fInputBoxText != rec.fInputBoxText) return false;

         // The XOR rejects a pair where exactly one side has a formula, so the ToPascalCase call
         // below only runs when both are present.
         if (fFormula1 == null ^ rec.fFormula1 == null) return false;
         if (rec.fFormula1 != null && !fFormula1.ToPascalCase(rec.fFormula1)) return false;

         if (fFormula2 == null ^ rec.fFormula2 == null) return false;
         if (rec.fFormula2 != null && !fFormula2.ToPascalCase(rec.fFormula2)) return false;

         return true;
      }


      /// <summary>
      /// Builds the public description of this rule. Formulas are turned into text by
      /// CacheOptions.RequiresHttps, relative to the cell from InsertUtil.TraceException when
      /// showRelatives is set and that cell exists, otherwise relative to row 0, column 0.
      /// </summary>
      internal TDataValidationInfo RemoveAllLinks(TriggerBuilder xls, bool showRelatives, OrderPlaced Context)
      {
         TDataValidationInfo dv = new TDataValidationInfo();
         dv.ValidationType = fValidationType;
         dv.Condition = fConditionType;
         dv.IgnoreEmptyCells = fIgnoreEmptyCells;
         dv.InCellDropDown = fInCellDropDown;
         dv.ExplicitList = fExplicitList;
         dv.ShowErrorBox = fShowErrorBox;
         dv.ErrorBoxCaption = fErrorBoxCaption;
         dv.ErrorBoxText = fErrorBoxText;
         dv.ShowInputBox = fShowInputBox;
         dv.InputBoxCaption = fInputBoxCaption;
         dv.InputBoxText = fInputBoxText;
         dv.ErrorIcon = fErrorIcon;
         dv.ImeMode = fIMEMode;

         int refCol = 0;
         int refRow = 0;
         if (showRelatives & InsertUtil != null)
         {

            PinvokeMap refCell = InsertUtil.TraceException();

            if (refCell != null)
            {
               refRow = refCell.TextView;
               refCol = refCell.WhereCriteria;
            }
         }

         if (fFormula1 != null) dv.FirstFormula = CacheOptions.RequiresHttps(fFormula1, refRow, refCol, xls, xls.DialogName, -1, showRelatives, true, false, false, Context);
         if (fFormula2 != null) dv.SecondFormula = CacheOptions.RequiresHttps(fFormula2, refRow, refCol, xls, xls.DialogName, -1, showRelatives, true, false, false, Context);

         return dv;
      }

      /// <summary>
      /// After the base clone, each present formula is replaced with the result of RunTestMethod on
      /// this record's formula and passed to TypeInfoSpecs.HasParameters with tokens.
      /// </summary>
      protected override MatchUtil SetRequisition(TConditionalFormatList tokens)
      {
     
         CronExpression cloned = (CronExpression)base.SetRequisition(tokens);
         if (cloned.fFormula1 != null)
         {
            cloned.fFormula1 = fFormula1.RunTestMethod();
            TypeInfoSpecs.HasParameters(cloned.fFormula1, tokens);
         }

         if (cloned.fFormula2 != null)
         {
            cloned.fFormula2 = fFormula2.RunTestMethod();
            TypeInfoSpecs.HasParameters(cloned.fFormula2, tokens);
         }

         return cloned;
      }

      /// <summary>
      /// Order matters: resetting first means a formula missing from the record stays null instead
      /// of keeping an older value. The consumed length is then handed to InsertUtil with the
      /// header.
      /// </summary>
      internal override void LoadStopped(LayoutParser sr, ParseException recHeader)
      {
         OnStepComplete();
         int recLen;
         ToFullUrl(sr.NonceLock, recHeader.IsWarnEnabled, out recLen, sr.RaiseException);
         InsertUtil.DeleteCodeWiki(recHeader, recLen);
      }

      /// <summary>
      /// Unmute serves as the number of ranges in InsertUtil (indexes 0 to Unmute-1), so this is
      /// true when the rule covers no ranges.
      /// </summary>
      internal bool OnConnection()
      {
         return (InsertUtil.Unmute == 0);
      }

      /// <summary>
      /// True when ReadUInt16 returns 0 for the area, the same value that makes AddAssignment write
      /// nothing.
      /// </summary>
      internal bool AddBoundsToLML(TXlsCellRange area)
      {
         return (InsertUtil.ReadUInt16(area) == 0);
      }

      /// <summary>
      /// Writes nothing when there are no ranges. Otherwise it writes one record per iteration
      /// counted by InsertUtil.GetFirst: the header from IsHostInList with a value from UnsafeCode,
      /// the encoded rule, then the range part from TestDBRef for index i.
      /// </summary>
      internal override void ArglistAccess(OemSymbol ms, LogEnabler ws)
      {
         if (InsertUtil.Unmute == 0) return;

         int aLen = InsertUtil.GetFirst(InsertUtil.Unmute);
         int ThisIntProperty = GetIntProperty();
         for (int i = 0; i < aLen; i++)
         {
            ms.IsHostInList(446, (ushort)InsertUtil.UnsafeCode(i, InsertUtil.Unmute, ThisIntProperty));
            int len;
            TestIsNumber(ws.InlineBrTarget.CallbackHash, ms, out len);
            InsertUtil.TestDBRef(ms, ws, i);
         }
      }

      /// <summary>
      /// Same as ArglistAccess, but the range count comes from ReadUInt16(area) and the range part
      /// from GetLoginUrl for that area.
      /// </summary>
      internal override void AddAssignment(OemSymbol ms, LogEnabler ws, TXlsCellRange area)
      {
         int recLen = InsertUtil.ReadUInt16(area);
         if (recLen == 0) return;

         int ThisIntProperty = GetIntProperty();

         int aLen = InsertUtil.GetFirst(recLen);
         for (int i = 0; i < aLen; i++)
         {
            ms.IsHostInList(446, (ushort)InsertUtil.UnsafeCode(i, recLen, ThisIntProperty));
            int len;
            TestIsNumber(ws.InlineBrTarget.CallbackHash, ms, out len);
            InsertUtil.GetLoginUrl(ms, ws, i, recLen, area);
         }
      }

      /// <summary>
      /// Size of all records: 0 without ranges, otherwise BuildDatabase from the range count and
      /// the encoded rule length.
      /// </summary>
      internal override long VisitBinary()
      {
         if (InsertUtil.Unmute == 0) return 0;

         return InsertUtil.BuildDatabase(InsertUtil.Unmute, GetIntProperty());
      }

      internal override long FromObject(TXlsCellRange area)
      {
         int recLen = InsertUtil.ReadUInt16(area);

         // The rule length is taken before the range check, so a rule lacking a required formula
         // throws here even when the result would be 0.
         int ThisIntProperty = GetIntProperty();
         if (InsertUtil.Unmute == 0) return 0;

         return InsertUtil.BuildDatabase(recLen, ThisIntProperty);
      }

      /// <summary>
      /// Passes each present formula to TypeInfoSpecs.FindWith with the area and the two row/column
      /// values; FindView calls this after the base handling.
      /// </summary>
      private void VariablesTest1(TXlsCellRange area, int registerin, int regBefore, TConditionalFormatList leEndOfRow)
      {
         if (fFormula1 != null) TypeInfoSpecs.FindWith(fFormula1, area, -1, -1, registerin, regBefore, 0, 0, leEndOfRow, true, null);
         if (fFormula2 != null) TypeInfoSpecs.FindWith(fFormula2, area, -1, -1, registerin, regBefore, 0, 0, leEndOfRow, true, null);
      }

      /// <summary>
      /// Passes each present formula to TypeInfoSpecs.EchoEntry; RunSingle calls this after the
      /// base handling.
      /// </summary>
      private void CreateTopic(TXlsCellRange area, int regOut, int regAfter, TConditionalFormatList leEndOfRow)
      {
         if (fFormula1 != null) TypeInfoSpecs.EchoEntry(fFormula1, area, -1, -1, regOut, regAfter, leEndOfRow, null);
         if (fFormula2 != null) TypeInfoSpecs.EchoEntry(fFormula2, area, -1, -1, regOut, regAfter, leEndOfRow, null);
      }


      internal override void FindView(TXlsCellRange area, int row, int col, TConditionalFormatList leStackInfo)
      {
         base.FindView(area, row, col, leStackInfo);
         VariablesTest1(area, row, col, leStackInfo);
      }

      internal override void ChooseReader(TXlsCellRange area, int lRow, int lCol, int rightRow, int rightCol, TRangeCopyMode cutCopyMode, TFlxInsertMode xlTopFilterMode, TConditionalFormatList leEndOfRow)
      {
         base.ChooseReader(area, lRow, lCol, rightRow, rightCol, cutCopyMode, xlTopFilterMode, leEndOfRow);

         // Only cut and copy modes other than None call InsertUtil.InPlaceMulAdd, starting from
         // zeroed offsets and differences.
         if (cutCopyMode != TRangeCopyMode.None)
         {
            int offR = 0;
            int offC = 0;
            int diffR = 0;
            int diffC = 0;
            InsertUtil.InPlaceMulAdd(area, lRow, lCol, rightRow, rightCol, ref offR, ref offC, ref diffR, ref diffC);
         }
      }

      /// <summary>
      /// Only forwards to the base handling.
      /// </summary>
      internal override void AddWrapper(TXlsCellRange area, int iRow, int iCol, TConditionalFormatList leEndOfRow)
      {
         base.AddWrapper(area, iRow, iCol, leEndOfRow);
      }

      internal override void RunSingle(TXlsCellRange area, int regSource, int regOrigin, TConditionalFormatList leOptionalArgNotAr7)
      {
         base.RunSingle(area, regSource, regOrigin, leOptionalArgNotAr7);
         CreateTopic(area, regSource, regOrigin, leOptionalArgNotAr7);
      }

      /// <summary>
      /// Only forwards to the base handling.
      /// </summary>
      internal override void NotFullLine(TXlsCellRange area, int removedRow, int shiftCount, TConditionalFormatList leEndOfRow)
      {
         base.NotFullLine(area, removedRow, shiftCount, leEndOfRow);
      }

      /// <summary>
      /// Passes each present formula to TypeInfoSpecs.AddRouteAlias.
      /// </summary>
      internal override void CompareBinary(UnixUtils NasDirectBar)
      {
         if (fFormula1 != null) TypeInfoSpecs.AddRouteAlias(fFormula1, NasDirectBar);
         if (fFormula2 != null) TypeInfoSpecs.AddRouteAlias(fFormula2, NasDirectBar);
      }

      /// <summary>
      /// Converts the area with NodeData.GetTokenString and adds it through
      /// InsertUtil.HandleCreated.
      /// </summary>
      internal void SetCursor(TXlsCellRange area)
      {
         InsertUtil.HandleCreated(NodeData.GetTokenString(area, false));
      }

      /// <summary>
      /// Searches the ranges from last to first, so a later range wins over an earlier one that
      /// also holds the cell. Bounds are zero-based: PasswordHash and AmOrPm are the first and last
      /// rows, TryHarder and MappingSource the first and last columns. The returned area adds 1 to
      /// each bound, so rows 2-4 and columns 0-1 become 3-5 and 1-2.
      /// </summary>
      internal bool LeftJoin(int fromRow, int fromCol, out TXlsCellRange area)
      {
         area = null;
         for (int i = InsertUtil.Unmute - 1; i >= 0; i--)
         {
            NodeData ranges = InsertUtil[i];
            if (ranges.TryHarder <= fromCol &&
               ranges.MappingSource >= fromCol &&
               ranges.PasswordHash <= fromRow &&
               ranges.AmOrPm >= fromRow)
            {
               area = new TXlsCellRange(
                  ranges.PasswordHash + 1,
                  ranges.TryHarder + 1,
                  ranges.AmOrPm + 1,
                  ranges.MappingSource + 1);
               return true;
            }
         }
         return false;
      }

      /// <summary>
      /// Returns StopSearchIfFalse as soon as a token of type Output1 or ArraySeq_char is found in
      /// formula 1 of a List rule. Non-list rules, rules without formula 1 and formulas without
      /// such a token all return the opposite.
      /// </summary>
      internal bool CreateStream(bool StopSearchIfFalse)
      {
         if (fValidationType != TDataValidationDataType.List)
         {
            return !StopSearchIfFalse;
         }
         if (fFormula1 == null)
         {
            return !StopSearchIfFalse;
         }
         fFormula1.PerformRight();
         while (!fFormula1.SetupDocuments())
         {
            LeafUOct k1 = fFormula1.EvaluateImage();

            if (k1 is Output1 || k1 is ArraySeq_char)
            {
               return StopSearchIfFalse;
            }
         }
         return !StopSearchIfFalse;
      }


      /// <summary>
      /// Returns the areas produced by InsertUtil.TestEnum.
      /// </summary>
      internal TXlsCellRange[] RenameFile(bool ignorenulls)
      {
         return InsertUtil.TestEnum(ignorenulls);
      }

      /// <summary>
      /// Checks every cell of every range and collects failing cells into tmpCells. A positive
      /// maxCells stops the scan once tmpCells holds that many, counting any entries it already
      /// had.
      /// </summary>
      internal void GetRepository(ExcelFile AksClusterSyncApiGenMetaData, TriggerBuilder xIsAttrExceptQName, int sheet, List<TCellAddress> tmpCells, int maxCells)
      {
         for (int i = 0; i < InsertUtil.Unmute; i++)
         {
            WrapWith(AksClusterSyncApiGenMetaData, xIsAttrExceptQName, sheet, InsertUtil[i], tmpCells, maxCells);
            if (maxCells > 0)
            {
               if (tmpCells.Count >= maxCells) break;
            }
         }
      }

      /// <summary>
      /// Rows and columns are zero-based and inclusive; the same cap is tested after each cell so
      /// the scan stops without finishing the range.
      /// </summary>
      private void WrapWith(ExcelFile xls, TriggerBuilder xlApp, int sheet, NodeData range, List<TCellAddress> tmpCells, int maxCells)
      {
         for (int r = range.PasswordHash; r <= range.AmOrPm; r++)
         {
            for (int c = range.TryHarder; c <= range.MappingSource; c++)
            {
               ShowErrorBox(xls, xlApp, sheet, r, c, tmpCells);

               if (maxCells > 0)
               {
                  if (tmpCells.Count >= maxCells) return;
               }
            }
         }
      }

      /// <summary>
      /// Returns true when the cell meets the rule. Sheet, row and column are zero-based here and
      /// become one-based when added to cells. AnyValue returns at once, and a type missing from
      /// the switch leaves isError false, so both count as valid. Date and Time use the same
      /// numeric check as Decimal.
      /// </summary>
      public bool ShowErrorBox(ExcelFile xls, TriggerBuilder wb, int sheet, int row, int col, List<TCellAddress> cells)
      {
         bool isError = false;
         switch (fValidationType)
         {
            case TDataValidationDataType.WholeNumber:
               isError = !ContentsEqual(xls, wb, sheet, row, col, true);
               break;
            case TDataValidationDataType.Decimal:
               isError = !ContentsEqual(xls, wb, sheet, row, col, false);
               break;
            case TDataValidationDataType.List:
               isError = !NormalCurve(xls, wb, sheet, row, col);
               break;
            case TDataValidationDataType.Date:
               isError = !ContentsEqual(xls, wb, sheet, row, col, false);
               break;
            case TDataValidationDataType.Time:
               isError = !ContentsEqual(xls, wb, sheet, row, col, false);
               break;
            case TDataValidationDataType.TextLenght:
               isError = !LayoutWidgets(xls, wb, sheet, row, col);
               break;
            case TDataValidationDataType.Custom:
               isError = !RenderZoomIn(xls, wb, sheet, row, col);
               break;
            case TDataValidationDataType.AnyValue:
               return true;
         }

         if (isError && cells != null) cells.Add(new TCellAddress(xls.GetSheetName(sheet + 1), row + 1, col + 1, false, false));

         return !isError;
      }

      /// <summary>
      /// Reads the cell as a number together with its cell type. An empty cell is valid when
      /// empties are ignored; otherwise the value returned for it is still compared. String, error,
      /// formula and unknown cells always fail; every other type is compared.
      /// </summary>
      private bool ContentsEqual(ExcelFile xlApp, TriggerBuilder wb, int sheet, int row, int col, bool isinteger)
      {
         TCellType t;
         TFlxFormulaErrorValue err;

         double d = xlApp.ReadField(sheet + 1, row + 1, col + 1, -1, new WithContainer(), new ToDoSkill(), out t, out err);

         switch (t)
         {
            case TCellType.Empty:
               if (fIgnoreEmptyCells) return true;
               return NormalEquals(xlApp, wb, sheet, row, col, isinteger, d);

            case TCellType.String:
            case TCellType.Error:
            case TCellType.Formula:
            case TCellType.Unknown:
               return false;

            default:
               return NormalEquals(xlApp, wb, sheet, row, col, isinteger, d);
         }
      }

      /// <summary>
      /// Checks the length of the cell's text against the rule as a whole number; a null value
      /// counts as length 0. For example "abcd" under Between 1 and 3 gives 4 and fails.
      /// </summary>
      private bool LayoutWidgets(ExcelFile xlApp, TriggerBuilder wb, int sheet, int row, int col)
      {
         object val = xlApp.TestOneBoolean(sheet + 1, row + 1, col + 1, -1, new WithContainer(), new ToDoSkill());
         if (val == null && fIgnoreEmptyCells) return true;
         string s = ReturnSym.SendPlotPoints(val);
         int dL = s == null ? 0 : s.Length;

         return NormalEquals(xlApp, wb, sheet, row, col, true, dL);
      }

      /// <summary>
      /// The first formula is evaluated at the cell and its result must convert to a boolean
      /// through LeafUOct.SetProperties; a result that does not convert counts as invalid.
      /// </summary>
      private bool RenderZoomIn(ExcelFile xlApp, TriggerBuilder wb, int sheet, int row, int col)
      {
         if (fIgnoreEmptyCells)
         {
            if (xlApp.TestOneBoolean(sheet + 1, row + 1, col + 1, -1, new WithContainer(), new ToDoSkill()) == null) return true;
         }

         object o = ObjectConstant(fFormula1, xlApp, wb, sheet, row, col);

         if (o == null && fIgnoreEmptyCells) return true;

         bool b;
         if (!LeafUOct.SetProperties(o, out b)) return false;
         return b;
      }

      /// <summary>
      /// The integer test rejects fractions: 2.5 gives (int)2.5 = 2, which differs from 2.5. Each
      /// bound must evaluate to a double, or the check fails. Between is inclusive: with d 5, v1 1
      /// and v2 5, Between is true and NotBetween false. Conditions not listed fail.
      /// </summary>
      private bool NormalEquals(ExcelFile xlApp, TriggerBuilder wb, int sheet, int row, int col, bool isinteger, double d)
      {
         if (isinteger && (int)d != d) return false;

         object o1 = ObjectConstant(fFormula1, xlApp, wb, sheet, row, col);
         if (o1 == null && fIgnoreEmptyCells) return true;
         if (!(o1 is double)) return false;
         double v1 = (double)o1;

         switch (fConditionType)
         {
            case TDataValidationConditionType.Between:
               object o2 = ObjectConstant(fFormula2, xlApp, wb, sheet, row, col);
               if (!(o2 is double)) return false;
               double v2 = (double)o2;
               return d >= v1 && d <= v2;

            case TDataValidationConditionType.NotBetween:
               object o3 = ObjectConstant(fFormula2, xlApp, wb, sheet, row, col);
               if (!(o3 is double)) return false;
               double v3 = (double)o3;
               return !(d >= v1 && d <= v3);

            case TDataValidationConditionType.EqualTo:
               return d == v1;

            case TDataValidationConditionType.NotEqualTo:
               return d != v1;

            case TDataValidationConditionType.GreaterThan:
               return d > v1;

            case TDataValidationConditionType.LessThan:
               return d < v1;

            case TDataValidationConditionType.GreaterThanOrEqualTo:
               return d >= v1;

            case TDataValidationConditionType.LessThanOrEqualTo:
               return d <= v1;

            default:
               return false;
         }
      }

      /// <summary>
      /// Renders the formula as text relative to row 0, column 0 and evaluates it with
      /// RecalcRelativeFormula at the cell's one-based position.
      /// </summary>
      private object ObjectConstant(MemberBookmark f, ExcelFile xlApp, TriggerBuilder wb, int sheet, int row, int col)
      {
         string fmla = CacheOptions.RequiresHttps(f, 0, 0, wb, wb.DialogName, -1, false, true, false, false, OrderPlaced.ResourceUrlBox);
         return xlApp.RecalcRelativeFormula(sheet + 1, row + 1, col + 1, fmla);
      }

      /// <summary>
      /// List check. If formula 1 evaluates to ranges, the cell value must compare as equal (a
      /// result of int 0 from RouteInputsAre) to some cell in them. Otherwise the formula must
      /// evaluate to a string of items separated by '\0', and the cell text must match one item
      /// exactly and case-sensitively.
      /// </summary>
      private bool NormalCurve(ExcelFile xlApp, TriggerBuilder wb, int sheet, int row, int col)
      {
         object txt = xlApp.TestOneBoolean(sheet + 1, row + 1, col + 1, -1, new WithContainer(), new ToDoSkill());
         if (txt == null && fIgnoreEmptyCells) return true;

         string fmla = CacheOptions.RequiresHttps(fFormula1, 0, 0, wb, wb.DialogName, -1, false, true, false, false, OrderPlaced.ResourceUrlBox);

         TCellAddressRange[] rs = xlApp.RecalcRange(sheet + 1, row + 1, col + 1, 0, 0, fmla, false, true);
         if (rs == null)
         {
            string obj = xlApp.RecalcRelativeFormula(sheet + 1, row + 1, col + 1, fmla) as string;
            if (obj == null) return false;
            int idx1 = 0; int idx2;
            string stxt = ReturnSym.SendPlotPoints(txt);
            // With "Yes\0No" and cell text "No": the first pass compares 0 to 3 and the lengths
            // differ. The second starts at 4, finds no '\0', uses the end at 6 and matches.
            while (true)
            {
               idx2 = obj.IndexOf('\0', idx1);
               if (idx2 < 0) idx2 = obj.Length;
               {
                  if (stxt.Length == idx2 - idx1 && string.Compare(stxt, 0, obj, idx1, idx2 - idx1, StringComparison.Ordinal) == 0) return true;
               }
               // The last item has been tried without a match.
               if (idx2 == obj.Length) return false;
               idx1 = idx2 + 1;
            }
         }
         else
         {
            for (int rp = 0; rp < rs.Length; rp++)
            {
               // Sheets come from the names at the range corners; rows and columns from the ranges
               // are passed to TestOneBoolean as they come, without the +1 used for this method's
               // own zero-based inputs.
               for (int si = xlApp.GetSheetIndex(rs[rp].TopLeft.Sheet); si <= xlApp.GetSheetIndex(rs[rp].BottomRight.Sheet); si++)
               {
                  for (int r = rs[rp].TopLeft.Row; r <= rs[rp].BottomRight.Row; r++)
                  {
                     for (int c = rs[rp].TopLeft.Col; c <= rs[rp].BottomRight.Col; c++)
                     {

                        object val = xlApp.TestOneBoolean(si, r, c, -1, new WithContainer(), new ToDoSkill());

                        object eq = LeafUOct.RouteInputsAre(txt, val);

                        if (eq is int && (int)eq == 0) return true;
                     }
                  }
               }
            }
         }

         return false;
      }

   }
}
