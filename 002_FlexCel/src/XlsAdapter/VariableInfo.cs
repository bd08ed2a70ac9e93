/*
 * Holds the settings of one data-validation rule and moves them between three forms: a binary
 * record body, the public TDataValidationInfo, and a pass/fail check of live cell values.
 * CreateTest decodes a body into the fields. TestCountOne encodes the fields, or only measures
 * them when given a null writer; NameConflict3 uses that to size records before they are written.
 * The cell blocks the rule covers live in OffPad, which the constructor creates. The write, size
 * and range-scan methods loop over OffPad's entries, and the formula-shifting overrides rewrite
 * rawf and raws when the sheet changes.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Xml;
using System.Xml.Schema;
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.Pdf;
using FlexCel.Image;


namespace FlexCel.XlsAdapter
{
    #region VariableInfo

    /// <summary>
    /// One data-validation rule. The scalar fields mirror TDataValidationInfo, rawf and raws hold
    /// the parsed formulas, and the inherited OffPad holds the covered cells.
    /// </summary>
    internal class VariableInfo: DestinationDto
    {
		private TDataValidationDataType type;
		private TDataValidationConditionType cond;
		/// <summary>
		/// Parsed first formula, or null when the rule has none; list, custom and single-bound
		/// checks all read only this one.
		/// </summary>
		private LoggingLevel rawf;
		/// <summary>
		/// Parsed second formula, or null; it is read only for Between and NotBetween comparisons.
		/// </summary>
		private LoggingLevel raws;
		private bool ignoreEmptyCells;
		private bool inCellDropDown;
		private bool explicitList;
		private bool showErrorBox;
		private string errorBoxCaption;
		private string errorBoxText;
		private bool showInputBox;
		private string inputBoxCaption;
		private string inputBoxText;
		private TDataValidationIcon errorIcon;
		private TDataValidationImeMode imeMode;
	    /// <summary>
	    /// f1 and f2 are read from the record next to each formula's size by CreateTest and written
	    /// back unchanged by TestCountOne; nothing else in this class sets them.
	    /// </summary>
	    private int f1;
        private int f2;

		/// <summary>
		/// Every new instance starts with a fresh OffPad and the default settings from AddEdge.
		/// </summary>
		internal VariableInfo()
		{
			SetCultureInfo();
		}

		private void SetCultureInfo()
		{
            // The arguments to TFunctionSpec are passed as they stand; AddEdge then calls
            // SubscribeToAll on this new instance.
            this.OffPad = new FlexCel.Core.TFunctionSpec(432, true, true, true, true);
		    AddEdge();
		}

		/// <summary>
		/// Resets every setting to the defaults of an unrestricted rule: AnyValue, Between,
		/// Information icon, no IME control, no texts and no formulas. AddTab calls it before
		/// decoding so that nothing from an earlier load survives. f1 and f2 are not touched here.
		/// </summary>
		internal void AddEdge()
		{
			if (this.OffPad != null) this.OffPad.SubscribeToAll();

			this.type = TDataValidationDataType.AnyValue;
			this.cond = TDataValidationConditionType.Between;
			this.rawf = null;
			this.raws = null;
			this.ignoreEmptyCells = false;
			this.inCellDropDown = false;
			this.explicitList = false;
			this.showErrorBox = false;
			this.errorBoxCaption = null;
			this.errorBoxText = null;
			this.showInputBox = false;
			this.inputBoxCaption = null;
			this.inputBoxText = null;
			this.errorIcon = TDataValidationIcon.Information;
			this.imeMode = TDataValidationImeMode.NoControl;
		}

        /// <summary>
        /// Null and empty texts become a single "\0" so the record always carries a string, and
        /// TestExcept turns that marker back into null. Longer texts are cut to maxSize characters:
        /// with maxSize 32, a 40-character caption keeps its first 32.
        /// </summary>
        private static OpenImagesPad BuildTypes(string s, int maxSize)
        {
            if (s == null || s.Length == 0) s = "\0";
            return new OpenImagesPad(TNameUsageMap.MaskType, s.Substring(0, Math.Min(s.Length, maxSize)), (TRTFRun[])null, false);
        }

        /// <summary>
        /// Writes one caption or text in its byte form. A null string writes a single zero value,
        /// which matches the size of 2 that TestBsonInt64 reports for null.
        /// </summary>
        private static void InternalUpdate(DailyCalendar bw, OpenImagesPad ss)
        {
            if (ss == null)
            {
                bw.SetSummary(0);
                return;
            }
            // IsSwitchMode gives the byte length; AddSort fills the buffer from offset 0, and the
            // whole buffer is then written.
            byte[] buff = new byte[ss.IsSwitchMode()];
            ss.AddSort(buff, 0);
            bw.RemoveField(buff, buff.Length);
        }

        /// <summary>
        /// Size counterpart of InternalUpdate. The two must agree, or the length TestCountOne
        /// predicts will differ from the bytes it writes.
        /// </summary>
        private static int TestBsonInt64(OpenImagesPad ss)
        {
            if (ss == null) return 2;
            return ss.IsSwitchMode();
        }

        /// <summary>
        /// Both measures and writes the record body. ExpBodyCount is always computed; bytes go out
        /// only when bw is not null. Bits 0-3 hold the type, bits 4-6 the icon, bit 7 the explicit
        /// list flag, bit 8 ignore-empty, and bit 9 is set when the drop-down is off. Example: a
        /// type of value 3, icon 2, an explicit list and the drop-down shown give 3 + 32 + 128 =
        /// 163.
        /// </summary>
        private void TestCountOne(PrepareFlags isRoot, DailyCalendar bw, out int ExpBodyCount)
        {
            int flags = 0;
            flags |= unchecked((int)type) & 15;
            flags |= ((int)errorIcon & 7) << 4;
            if (explicitList) flags |= 1 << 7;
            if (ignoreEmptyCells) flags |= 1 << 8;
            if (!inCellDropDown) flags |= 1 << 9;
            // flags2 holds bit 2 (input box), bit 3 (error box) and the condition in bits 4-7;
            // imeMode is shifted into flags from bit 11.
            int flags2 = 0;
            flags |= (int)imeMode << 11;
            if (showInputBox) flags2 |= 1 << 2;
            if (showErrorBox) flags2 |= 1 << 3;
            flags2 |= ((int)cond & 15) << 4;
            OpenImagesPad s1 = BuildTypes(inputBoxCaption, FlxConsts.Max_DvInputTitleLen);
            OpenImagesPad s2 = BuildTypes(errorBoxCaption, FlxConsts.Max_DvErrorTitleLen);
            OpenImagesPad s3 = BuildTypes(inputBoxText, FlxConsts.Max_DvInputTextLen);
            OpenImagesPad s4 = BuildTypes(errorBoxText, FlxConsts.Max_DvErrorTextLen);
            // Four bytes for the two flag words, then the four strings, then four bytes for the
            // rawf1/f1 pair ahead of the first formula. Example: strings of 5 bytes each give 4 +
            // 20 + 4 = 28.
            int f1Len = 4 + TestBsonInt64(s1) + TestBsonInt64(s2) + TestBsonInt64(s3) + TestBsonInt64(s4) + 4;

            // Missing formulas are reported through BatchImpl before any formula is encoded or any
            // byte is written.
            CheckFormulas();

            int r1Size = 0;
            int rawf1 = 0;
            byte[] r1 = null;
            if (rawf != null)
            {
                // AppendIndexer returns the encoded first formula; rawf1 is written as the word
                // just before f1.
                r1 = InformationDto.AppendIndexer(isRoot, rawf, MockRealm.FlagSealed, out rawf1);
                r1Size = r1.Length;
            }

            // Adds the first formula and the four-byte header of the second. Continuing the
            // example, a 10-byte first formula and no second give 28 + 10 + 4 = 42.
            int f2Len = f1Len + r1Size + 4;
            int r2Size = 0;
            int rawf2 = 0;
            byte[] r2 = null;
            if (raws != null)
            {
                r2 = InformationDto.AppendIndexer(isRoot, raws, MockRealm.FlagSealed, out rawf2);
                r2Size = r2.Length;
            }

            ExpBodyCount = f2Len + r2Size;

            // A null writer means size only, which is how NameConflict3 calls this method.
            if (bw == null) return;

            // The write order must match the read order in CreateTest exactly: the two flag words,
            // four strings, size/f1, first formula, size/f2, second formula.
            bw.SetSummary(unchecked((ushort)flags));
            bw.SetSummary(unchecked((ushort)flags2));
            InternalUpdate(bw, s1);
            InternalUpdate(bw, s2);
            InternalUpdate(bw, s3);
            InternalUpdate(bw, s4);
            bw.SetSummary(unchecked((ushort)rawf1));
            bw.SetSummary(unchecked((ushort)f1));
            if (r1 != null) bw.RemoveField(r1, r1.Length);
            bw.SetSummary(unchecked((ushort)rawf2));
            bw.SetSummary(unchecked((ushort)f2));
            if (r2 != null) bw.RemoveField(r2, r2.Length);
        }

        /// <summary>
        /// Every type except AnyValue needs a first formula. A second one is required only for
        /// Between or NotBetween, and never for List or Custom, which use only one formula.
        /// </summary>
        private void CheckFormulas()
        {
            if (rawf == null && type != TDataValidationDataType.AnyValue)
            {
                WebApiConfig.BatchImpl(XlsErr.ErrDataValidationFmla1Null);
            }

            if (raws == null && type != TDataValidationDataType.AnyValue && type != TDataValidationDataType.List && type != TDataValidationDataType.Custom)
            {
                if (cond == TDataValidationConditionType.Between || cond == TDataValidationConditionType.NotBetween) WebApiConfig.BatchImpl(XlsErr.ErrDataValidationFmla2Null);
            }
        } 

        /// <summary>
        /// Body length without writing anything. It is computed once before the record loops, since
        /// each repetition writes the same body.
        /// </summary>
        private int NameConflict3()
        {
            int table;
            TestCountOne(null, null, out table);
            return table;
        }

        /// <summary>
        /// KeyFrameBlock decodes a string at pos and reports how far it read, and pos advances by
        /// that amount so the next field starts right after. The "\0" placeholder written by
        /// BuildTypes comes back as null.
        /// </summary>
        private static string TestExcept(byte[] buff, ref int pos)
        {
            string ret;
            long charsRead;

            ArraySeq_bool.KeyFrameBlock(true, buff, pos, false, 0, out ret, out charsRead);
            pos += (int)charsRead;
            if (ret == "\0") ret = null;
            return ret;
        }

        /// <summary>
        /// Reads a formula header: a size at pos and a second value at pos + 2, which goes to pos2.
        /// pos then moves past the 4-byte header and, when the size is above 0, past the formula
        /// bytes. A size of 0 gives a null formula and moves pos by 4 only.
        /// </summary>
        private static LoggingLevel AddDeclarator(PrepareFlags searchFor, byte[] data, out int pos2, ref int pos, MethodProps isOverride)
        {
            LoggingLevel raw = null;
            int fSize = SparkleLink.PrintInteger(data, pos);
            pos2 = SparkleLink.PrintInteger(data, pos + 2);
            pos += 4;
            if (fSize > 0)
            {
                NancyOwinHost rpn = new NancyOwinHost();
                raw = rpn.HexValue(searchFor, -1, -1, data, pos, fSize, true, isOverride);
                pos += fSize;
            }
            return raw;
        }

        /// <summary>
        /// Mirror of TestCountOne's layout. fTableEndPos returns the offset just past the second
        /// formula, where AddTab has OffPad read its range data.
        /// </summary>
        internal void CreateTest(PrepareFlags searchFor, byte[] data, out int fTableEndPos, MethodProps isOverride)
        {
            int flags1 = SparkleLink.PrintInteger(data, 0);
            type = (TDataValidationDataType)(flags1 & 15);
            // 112 masks bits 4-6, the icon, before the shift.
            errorIcon = (TDataValidationIcon)((flags1 & 112) >> 4);
            imeMode = (TDataValidationImeMode)(flags1 >> 11);
            explicitList = (flags1 & (1 << 7)) != 0;
            ignoreEmptyCells = (flags1 & (1 << 8)) != 0;
            // Bit 9 is stored inverted, so a clear bit means the drop-down is shown.
            inCellDropDown = (flags1 & (1 << 9)) == 0;

            int flags2 = SparkleLink.PrintInteger(data, 2);
            showInputBox = (flags2 & (1 << 2)) != 0;
            showErrorBox = (flags2 & (1 << 3)) != 0;
            cond = (TDataValidationConditionType)((flags2 & 240) >> 4);

            int pos = 4;
            inputBoxCaption = TestExcept(data, ref pos);
            errorBoxCaption = TestExcept(data, ref pos);
            inputBoxText = TestExcept(data, ref pos);
            errorBoxText = TestExcept(data, ref pos);

            rawf = AddDeclarator(searchFor, data, out f1, ref pos, isOverride);
            raws = AddDeclarator(searchFor, data, out f2, ref pos, isOverride);

            fTableEndPos = pos;
        }

        /// <summary>
        /// Builds a rule from the public settings. Each non-empty formula is limited to 255
        /// characters and parsed into tokens, and missing or too-long formulas are reported through
        /// BatchImpl. When copyFormula is set, the tokens are passed through PlaceOnNewLine and, if
        /// ow is given, OfType with its NamespaceID and BsonValue. Formula validation is then
        /// skipped.
        /// </summary>
        internal static VariableInfo MakeType(TDataValidationInfo dv, VisualStates vars, bool copyFormula, CronTrigger ow, bool fromC5)
        {
            VariableInfo result = new VariableInfo();
            result.type = dv.ValidationType;
            result.cond = dv.Condition;
            result.ignoreEmptyCells = dv.IgnoreEmptyCells;
            result.inCellDropDown = dv.InCellDropDown;
            result.explicitList = dv.ExplicitList;
            result.errorIcon = dv.ErrorIcon;
            result.imeMode = dv.ImeMode;
            result.showErrorBox = dv.ShowErrorBox;
            result.errorBoxCaption = dv.ErrorBoxCaption;
            result.errorBoxText = dv.ErrorBoxText;
            result.showInputBox = dv.ShowInputBox;
            result.inputBoxCaption = dv.InputBoxCaption;
            result.inputBoxText = dv.InputBoxText;

            // A null or empty formula leaves the matching token field null, which CheckFormulas
            // later reports if the type needs it.
            if (!string.IsNullOrEmpty(dv.FirstFormula))
            {
                if (dv.FirstFormula.Length > 255)
                {
                    WebApiConfig.BatchImpl(XlsErr.ErrDataValidationFmla1TooLong, dv.FirstFormula);
                }
                // DeleteIndices lets a List rule's first formula return a reference, so it can
                // name a range of cells.
                ClipType fTokens = new ClipType(
                    vars.AllTargets, vars.AllTargets.ActiveSheet,
                    true, dv.FirstFormula,
                    !(copyFormula || fromC5),
                    true, false, (string)null, DeleteIndices(dv.ValidationType), false);
                if (copyFormula)
                {
                    fTokens.PlaceOnNewLine(null);
                    if (ow != null) fTokens.OfType(ow.NamespaceID, ow.BsonValue);
                }

                fTokens.SwapPoints();
                fTokens.CreateIsFalse();
                result.rawf = fTokens.EnsureIndexes();
            }
            if (!string.IsNullOrEmpty(dv.SecondFormula))
            {
                if (dv.SecondFormula.Length > 255)
                {
                    WebApiConfig.BatchImpl(XlsErr.ErrDataValidationFmla2TooLong, dv.SecondFormula);
                }
                // The second formula is always parsed for a plain value.
                ClipType fTokens = new ClipType(
                       vars.AllTargets, vars.AllTargets.ActiveSheet,
                       true, dv.SecondFormula,
                       !(copyFormula || fromC5),
                       true, false, (string)null, TFmReturnType.Value, false);
                   if (copyFormula)
                   {
                       fTokens.PlaceOnNewLine(null);
                       if (ow != null) fTokens.OfType(ow.NamespaceID, ow.BsonValue);
                   }

                   fTokens.SwapPoints();
                fTokens.CreateIsFalse();
                result.raws = fTokens.EnsureIndexes();
            }

            // Copied rules skip the missing-formula check; freshly built ones are checked here.
            if (!copyFormula) result.CheckFormulas();

            return result;
        }

        /// <summary>
        /// Only List rules get a reference return type; every other type gets Value.
        /// </summary>
        private static TFmReturnType DeleteIndices(TDataValidationDataType dataValidationDataType)
        {
            if (dataValidationDataType == TDataValidationDataType.List) return TFmReturnType.Ref;
            return TFmReturnType.Value;
        }


        /// <summary>
        /// True when both rules have the same settings, texts and formulas. OffPad's ranges and
        /// f1/f2 are not compared. String fields compare by value, and a formula present on only
        /// one side makes the rules differ.
        /// </summary>
        internal bool OnCollapsing(VariableInfo o)
        {
            if (type != o.type
                || cond != o.cond 
                || ignoreEmptyCells != o.ignoreEmptyCells 
                || inCellDropDown != o.inCellDropDown 
                || explicitList != o.explicitList
                || errorIcon != o.errorIcon
                || imeMode != o.imeMode
                || showErrorBox != o.showErrorBox
                || errorBoxCaption != o.errorBoxCaption 
                || errorBoxText != o.errorBoxText
                || showInputBox != o.showInputBox 
                || inputBoxCaption != o.inputBoxCaption 
                || inputBoxText != o.inputBoxText) return false;

            // The XOR is true when exactly one side is null; ParseGetAcl is only reached when both
            // formulas exist.
            if (raws == null ^ o.raws == null) return false;
            if (o.raws != null && !raws.ParseGetAcl(o.raws)) return false;

            if (rawf == null ^ o.rawf == null) return false;
            if (o.rawf != null && !rawf.ParseGetAcl(o.rawf)) return false;

            return true;
        }

        /// <summary>
        /// Converts back to the public settings and renders both formulas as text. In R1C1 mode the
        /// formulas are rendered relative to the row and column of OffPad's ReportError entry, and
        /// otherwise relative to 0, 0.
        /// </summary>
        internal TDataValidationInfo CanUse(VisualStates allVars, bool asR1C1, InfoModule daysExcluded)
        {
            TDataValidationInfo result = new TDataValidationInfo();
            result.ValidationType = type;
            result.Condition = cond;
            result.IgnoreEmptyCells = ignoreEmptyCells;
            result.InCellDropDown = inCellDropDown;
            result.ExplicitList = explicitList;
            result.ShowErrorBox = showErrorBox;
            result.ErrorBoxCaption = errorBoxCaption;
            result.ErrorBoxText = errorBoxText;
            result.ShowInputBox = showInputBox;
            result.InputBoxCaption = inputBoxCaption;
            result.InputBoxText = inputBoxText;
            result.ErrorIcon = errorIcon;
            result.ImeMode = imeMode;

            int extRow = 0;
            int extCol = 0;
            if (asR1C1 && OffPad != null)
            {
                CronTrigger dep = OffPad.ReportError();
                if (dep != null)
                {
                    extRow = dep.NamespaceID;
                    extCol = dep.BsonValue;
                }
            }

            if (rawf != null) result.FirstFormula = AttrManyRegSym.AfterRender(rawf, extRow, extCol, allVars, allVars.TypeExpression, -1, asR1C1, true, false, false, daysExcluded);
            if (raws != null) result.SecondFormula = AttrManyRegSym.AfterRender(raws, extRow, extCol, allVars, allVars.TypeExpression, -1, asR1C1, true, false, false, daysExcluded);

            return result;
        }

        /// <summary>
        /// Clone used when the rule is copied. Each formula on the result is replaced with
        /// GenCode's result from this instance's formula and then passed with notify to
        /// VerifyAccess.
        /// </summary>
        override protected DestinationDto GetViewEngines(TDrawingGroupCache notify)
        {
            VariableInfo result = (VariableInfo)base.GetViewEngines(notify);
            if (result.raws != null)
            {
                result.raws = raws.GenCode();
                UIRequestTools.VerifyAccess(result.raws, notify);
            }
            if (result.rawf != null)
            {
                result.rawf = rawf.GenCode();
                UIRequestTools.VerifyAccess(result.rawf, notify);
            }
            return result;
        }

        /// <summary>
        /// Loads a rule from a stored record. AddEdge runs first, then the body is decoded, then
        /// OffPad reads its data starting where the body ended.
        /// </summary>
        internal override void AddTab(RAMJobStore un, CultureChange cf)
        {
            AddEdge();
            int fTableEnds;
            CreateTest(un.Operator, cf.TypeNamePrefix, out fTableEnds, un.NewText);
            this.OffPad.HasAssignment(cf, fTableEnds);
        }

        /// <summary>
        /// True when OffPad's ReportedError count is 0.
        /// </summary>
        internal bool ForceAbort()
        {
            return this.OffPad.ReportedError == 0;
        }

        /// <summary>
        /// True when EmitExposers finds no entries for the bound range.
        /// </summary>
        internal bool EnsureType(TXlsCellRange bound)
        {
            return this.OffPad.EmitExposers(bound) == 0;
        }

        /// <summary>
        /// Writes nothing when OffPad has no entries. Otherwise it writes RemoveItem's count of
        /// records, each with a header from OnLeave whose value GetJsonWrite derives from the
        /// shared body size. The header is followed by the same body and then RunIteration's part
        /// for that index.
        /// </summary>
        internal override void MatchEvent(DailyCalendar bw, HttpHeader pad)
        {
            if (this.OffPad.ReportedError == 0) return;

            int c = this.OffPad.RemoveItem(this.OffPad.ReportedError);
            int ExpBodyCount = NameConflict3();
            for (int i = 0; i < c; i++)
            {
                bw.OnLeave(446, (ushort)this.OffPad.GetJsonWrite(i, this.OffPad.ReportedError, ExpBodyCount));
                int be2;
                TestCountOne(pad.HalfBlock.FinallyBlock, bw, out be2);
                this.OffPad.RunIteration(bw, pad, i);
            }
        }

        /// <summary>
        /// Same record loop as MatchEvent, but limited to the entries EmitExposers finds inside
        /// exp. When it finds none, nothing is written.
        /// </summary>
        internal override void ExampleWith(DailyCalendar bw, HttpHeader pad, TXlsCellRange exp)
        {
            int beginAddress = this.OffPad.EmitExposers(exp);
            if (beginAddress == 0) return;

            int be = NameConflict3();
            int objs = this.OffPad.RemoveItem(beginAddress);
            for (int i = 0; i < objs; i++)
            {
                bw.OnLeave(446, (ushort)this.OffPad.GetJsonWrite(i, beginAddress, be));
                int be2;
                TestCountOne(pad.HalfBlock.FinallyBlock, bw, out be2);
                this.OffPad.AddMetadata(bw, pad, i, beginAddress, exp);
            }
        }

        /// <summary>
        /// Byte total for MatchEvent's output, 0 when there are no entries. SetAutoIncPK combines
        /// the entry count with the body size.
        /// </summary>
        internal override long SelectNode()
        {
            if (this.OffPad.ReportedError == 0) return 0;
            else return this.OffPad.SetAutoIncPK(this.OffPad.ReportedError, NameConflict3());
        }

        /// <summary>
        /// Size counterpart of ExampleWith for range exp.
        /// </summary>
        internal override long PassThruArray(TXlsCellRange exp)
        {
            int beginAddress = this.OffPad.EmitExposers(exp);
            int be = NameConflict3();
            if (this.OffPad.ReportedError == 0) return 0;
            else return this.OffPad.SetAutoIncPK(beginAddress, be);
        }

        /// <summary>
        /// Applies sheetShift and colShift to both formulas through Subscribe.
        /// </summary>
        private void ReadJavaScript(TXlsCellRange r, int sheetShift, int colShift, TDrawingGroupCache notifier)
        {
            if (raws != null)
                UIRequestTools.Subscribe(raws, r, -1, -1, sheetShift, colShift, 0, 0, notifier, true, null);
            if (rawf != null)
                UIRequestTools.Subscribe(rawf, r, -1, -1, sheetShift, colShift, 0, 0, notifier, true, null);
        }

        /// <summary>
        /// Applies rowShift and shift to both formulas through TestInt32RefId.
        /// </summary>
        private void ReadLocals(TXlsCellRange r, int rowShift, int shift, TDrawingGroupCache notifier)
        {
            if (raws != null) UIRequestTools.TestInt32RefId(raws, r, -1, -1, rowShift, shift, notifier, null);
            if (rawf != null) UIRequestTools.TestInt32RefId(rawf, r, -1, -1, rowShift, shift, notifier, null);
        }

        internal override void PopPosition(TXlsCellRange r, int sheetShift, int colShift, TDrawingGroupCache notifier)
        {
            base.PopPosition(r, sheetShift, colShift, notifier);
            ReadJavaScript(r, sheetShift, colShift, notifier);
        }

        /// <summary>
        /// On a copy, Forward5 runs on OffPad with zeroed shift counters, and the counters it fills
        /// are not used afterwards.
        /// </summary>
        internal override void ReplyStatus(TXlsCellRange r, int r1, int c1, int r2, int c2, TRangeCopyMode copyMode, TFlxInsertMode insertMode, TDrawingGroupCache notifier)
        {
            base.ReplyStatus(r, r1, c1, r2, c2, copyMode, insertMode, notifier);
            if (copyMode != TRangeCopyMode.None)
            {
                int rowDif = 0; int colDif = 0; int sheetDif = 0; int sheetDif2 = 0;

                this.OffPad.Forward5(r, r1, c1, r2, c2, ref rowDif, ref colDif, ref sheetDif, ref sheetDif2);
            }
        }

        internal override void EmitAttribute(TXlsCellRange r, int rowShift, int shift, TDrawingGroupCache notifier)
        {
            base.EmitAttribute(r, rowShift, shift, notifier);
        }

        internal override void TestLength8(TXlsCellRange r, int rowShift, int shift, TDrawingGroupCache notifier)
        {
            base.TestLength8(r, rowShift, shift, notifier);
            ReadLocals(r, rowShift, shift, notifier);
        }

        internal override void GenerateClass(TXlsCellRange r, int sheetShift, int colShift, TDrawingGroupCache notifier)
        {
            base.GenerateClass(r, sheetShift, colShift, notifier);
        }

        /// <summary>
        /// Passes both formulas, when present, to LoadPackage with iccPatch.
        /// </summary>
        internal override void ShowErrorBox(ScanMode iccPatch)
        {
            if (raws != null) UIRequestTools.LoadPackage(raws, iccPatch);
            if (rawf != null) UIRequestTools.LoadPackage(rawf, iccPatch);
        }

        /// <summary>
        /// Adds the single cell, converted by JsonToken.OnDragEnter, to OffPad.
        /// </summary>
        internal void GenericEnum(TXlsCellRange cell)
        {
            this.OffPad.TestMovePoint(JsonToken.OnDragEnter(cell, false));
        }

        /// <summary>
        /// Searches OffPad from the last entry back, so later entries win, for one whose
        /// ZoneNumeric..CachePosition span holds matchingRow and whose BtnClose..InlineField span
        /// holds sheet. The match comes back as a 1-based range. Example: 4..9 and 2..2 with row 5
        /// and sheet 2 give TXlsCellRange(3, 5, 3, 10).
        /// </summary>
        internal bool ExampleWithout(int sheet, int matchingRow, out TXlsCellRange result)
        {
            result = null;
            for (int i = this.OffPad.ReportedError - 1; i >= 0; i--)
            {
                JsonToken tk = this.OffPad[i];
                if (tk.ZoneNumeric <= matchingRow && tk.CachePosition >= matchingRow && tk.BtnClose <= sheet && tk.InlineField >= sheet)
                {
                    result = new TXlsCellRange(tk.BtnClose + 1, tk.ZoneNumeric + 1, tk.InlineField + 1, tk.CachePosition + 1);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns i only for a List rule whose first formula contains a RegExNode or TypeSpec
        /// token, and !i in every other case.
        /// </summary>
        internal bool SaveChanges(bool i)
        {
            if (type != TDataValidationDataType.List) return !i;
            if (rawf == null) return !i;
            rawf.HttpContext();
            // HttpContext is called before the loop, and tokens are then read with GetDatabases
            // until EditSeat returns true.
            while (!rawf.EditSeat())
            {
                GoogleGraph o = rawf.GetDatabases();
                if (o is RegExNode || o is TypeSpec)
                {
                    return i;
                }
            }
            return !i;
        }

        internal TXlsCellRange[] GetMembersImpl(bool excludeHidden)
        {
            return this.OffPad.IsCommandFor(excludeHidden);
        }

        /// <summary>
        /// Gathers cells that fail the rule across all of OffPad's entries. A maxItems of 0 or less
        /// means no limit; otherwise the scan stops once the list holds maxItems cells.
        /// </summary>
        internal void FormCulture(ExcelFile wb, VisualStates vars, int letterNumber, List<TCellAddress> cells, int maxItems)
        {
            for (int i = 0; i < this.OffPad.ReportedError; i++)
            {
                TestInt32RefId2(wb, vars, letterNumber, this.OffPad[i], cells, maxItems);
                if (maxItems > 0 && cells.Count >= maxItems) break;
            }
        }

        /// <summary>
        /// Walks each pair in the entry, with the outer loop over BtnClose..InlineField and the
        /// inner loop over ZoneNumeric..CachePosition, and returns as soon as the list is full.
        /// </summary>
        private void TestInt32RefId2(ExcelFile wb, VisualStates vars, int letterNumber, JsonToken tk, List<TCellAddress> cellList, int maxItems)
        {
            for (int c = tk.BtnClose; c <= tk.InlineField; c++)
            {
                for (int r = tk.ZoneNumeric; r <= tk.CachePosition; r++)
                {
                    GetPixel(wb, vars, letterNumber, c, r, cellList);
                    if (maxItems > 0 && cellList.Count >= maxItems) return;
                }
            }
        }

        /// <summary>
        /// Checks one cell given with 0-based indices and returns true when it passes. Failing
        /// cells are added to cellList, when one is given, with a 1-based address. AnyValue and any
        /// type not listed here always pass.
        /// </summary>
        public bool GetPixel(ExcelFile wb, VisualStates vars, int sheetIndex, int rowIndex, int colIndex, List<TCellAddress> cellList)
        {
            bool toRemove = false;
            switch(type)
            {
                case TDataValidationDataType.WholeNumber:
                    toRemove = !DoCheck(wb, vars, sheetIndex, rowIndex, colIndex, true);
                    break;
                case TDataValidationDataType.Decimal:
                    toRemove = !DoCheck(wb, vars, sheetIndex, rowIndex, colIndex, false);
                    break;
                case TDataValidationDataType.List:
                    toRemove = !InARange(wb, vars, sheetIndex, rowIndex, colIndex);
                    break;
                case TDataValidationDataType.Date:
                    // Date and Time use the same numeric bound check as Decimal, with no
                    // whole-number test.
                    toRemove = !DoCheck(wb, vars, sheetIndex, rowIndex, colIndex, false);
                    break;
                case TDataValidationDataType.Time:
                    toRemove = !DoCheck(wb, vars, sheetIndex, rowIndex, colIndex, false);
                    break;
                case TDataValidationDataType.TextLenght:
                    toRemove = !DoCheckLength(wb, vars, sheetIndex, rowIndex, colIndex);
                    break;
                case TDataValidationDataType.Custom:
                    toRemove = !CheckFormula(wb, vars, sheetIndex, rowIndex, colIndex);
                    break;
                case TDataValidationDataType.AnyValue:
                    toRemove = false;
                    break;
            }

            if (toRemove && cellList != null) cellList.Add(new TCellAddress(wb.GetSheetName(sheetIndex + 1), rowIndex + 1, colIndex + 1, false, false));
            return !toRemove;
        }

        private bool DoCheck(ExcelFile wb, VisualStates vars, int sheet, int row, int col, bool isInteger)
        {
            TCellType ct;
            TFlxFormulaErrorValue err;
            // The cell is read with 1-based indices; ct tells how the returned double should be
            // treated.
            double val = wb.Children(sheet + 1, row + 1, col + 1, -1, new Int128(), default(SearchPanel), out ct, out err);

            switch (ct)
            {
                case TCellType.Empty:
                    // An empty cell passes when empties are ignored. Otherwise it falls through
                    // and its returned number is checked like any other value.
                    if (ignoreEmptyCells) return true;
                    break;

                case TCellType.String:
                case TCellType.Error:
                case TCellType.Formula:
                case TCellType.Unknown:
                    return false;
            }
            
            return CheckValue(wb, vars, sheet, row, col, isInteger, val);
        }

        /// <summary>
        /// Checks the length of the cell's text as a whole number against the bounds. An empty cell
        /// that is not ignored counts as length 0. Example: "abc" under Between 1 and 5 gives 3 and
        /// passes.
        /// </summary>
        private bool DoCheckLength(ExcelFile wb, VisualStates vars, int sheet, int row, int col)
        {
            object val = wb.OnMoveCaret(sheet + 1, row + 1, col + 1, -1, new Int128(), default(SearchPanel));

            if (val == null && ignoreEmptyCells) return true;

            string s = PersonList.AcceptJson(val);
            int len = s == null ? 0 : s.Length;
            return CheckValue(wb, vars, sheet, row, col, true, len);
        }

        /// <summary>
        /// A custom rule passes when its first formula, evaluated at this cell, yields a boolean
        /// true. A result that ControlCTrap cannot read as a boolean fails.
        /// </summary>
        private bool CheckFormula(ExcelFile wb, VisualStates vars, int sheet, int row, int col)
        {
            if (ignoreEmptyCells)
            {
                object val = wb.OnMoveCaret(sheet + 1, row + 1, col + 1, -1, new Int128(), default(SearchPanel));
                if (val == null) return true;
            }

            object retVal = GetOneVal(rawf, wb, vars, sheet, row, col);
            if (retVal == null && ignoreEmptyCells) return true;

            bool result;
            if (!GoogleGraph.ControlCTrap(retVal, out result)) return false;
            return result;
        }

        private bool CheckValue(ExcelFile wb, VisualStates vars, int sheet, int row, int col, bool isInteger, double value)
        {
            // The whole-number test fails a fraction: for 2.5, (int)2.5 is 2, which is not equal
            // to 2.5.
            if (isInteger && (int)value != value) return false;
            object o1 = GetOneVal(rawf, wb, vars, sheet, row, col);
            if (o1 == null && ignoreEmptyCells) return true;

            // A bound that does not evaluate to a number fails the check instead of being
            // compared.
            if (!(o1 is double)) return false;
            double v1 = (double)o1;

            switch (cond)
            {
                // Between and NotBetween are the only conditions that evaluate the second formula,
                // and both bounds are inclusive. With bounds 1 and 10, the value 10 passes Between
                // and fails NotBetween.
                case TDataValidationConditionType.Between:
                    object o2 = GetOneVal(raws, wb, vars, sheet, row, col);
                    if (!(o2 is double)) return false;
                    double v2 = (double)o2;

                    return value >= v1 && value <= v2;

                case TDataValidationConditionType.NotBetween:
                    o2 = GetOneVal(raws, wb, vars, sheet, row, col);
                    if (!(o2 is double)) return false;
                    v2 = (double)o2;
                    return !(value >= v1 && value <= v2);

                case TDataValidationConditionType.EqualTo:
                    return value == v1;

                case TDataValidationConditionType.NotEqualTo:
                    return value != v1;

                case TDataValidationConditionType.GreaterThan:
                    return value > v1;

                case TDataValidationConditionType.LessThan:
                    return value < v1;

                case TDataValidationConditionType.GreaterThanOrEqualTo:
                    return value >= v1;

                case TDataValidationConditionType.LessThanOrEqualTo:
                    return value <= v1;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Renders the formula as A1 text relative to 0, 0 and evaluates it relative to the target
        /// cell, so relative references resolve from that cell.
        /// </summary>
        private object GetOneVal(LoggingLevel rpn, ExcelFile wb, VisualStates vars, int sheet, int row, int col)
        {
            string sFormula = AttrManyRegSym.AfterRender(rpn, 0,0,vars,vars.TypeExpression,-1, false, true, false, false, InfoModule.PagesUsed);
            return wb.RecalcRelativeFormula(sheet + 1, row + 1, col + 1, sFormula);
        }

        /// <summary>
        /// List check. If the first formula resolves to ranges, the value must equal some cell in
        /// them. Otherwise the formula is evaluated to a string and treated as items separated by
        /// '\0'.
        /// </summary>
        private bool InARange(ExcelFile wb, VisualStates vars, int sheet, int row, int col)
        {
            object value = wb.OnMoveCaret(sheet + 1, row + 1, col + 1, -1, new Int128(), default(SearchPanel));
            if (value == null && ignoreEmptyCells) return true;

            string s = AttrManyRegSym.AfterRender(rawf, 0, 0, vars, vars.TypeExpression, -1, false, true, false, false, InfoModule.PagesUsed);

            TCellAddressRange[] rng = wb.RecalcRange(sheet + 1, row + 1, col + 1, 0, 0, s, false, true);
            if (rng == null)
            {
                string evals = wb.RecalcRelativeFormula(sheet + 1, row + 1, col + 1, s) as string;
                if (evals == null) return false;
                int p0 = 0;
                string q = PersonList.AcceptJson(value);
                while (true)
                {
                    // Each item runs from p0 to the next '\0' or to the end. Example: in
                    // "a\0b\0c", the value "b" matches the item at 2..3.
                    int p1 = evals.IndexOf('\0', p0);
                    if (p1 < 0) p1 = evals.Length;

                    // The length check stops prefix matches. Compare with a count only looks at
                    // that many characters, so "ab" would otherwise match the item "a".
                    if (q.Length == p1 - p0 && string.Compare(q, 0, evals, p0, p1-p0, StringComparison.CurrentCulture) == 0) return true;
                    // The last item has been tried with no match.
                    if (p1 == evals.Length) return false;
                    p0 = p1 + 1;
                }
            }
            else
            {
                for(int ir = 0; ir < rng.Length; ir++)
                {
                    // Covers every sheet, row and column of each range; the range's sheet names
                    // are turned into indices through GetSheetIndex.
                    for (int s0 = wb.GetSheetIndex(rng[ir].TopLeft.Sheet); s0 <= wb.GetSheetIndex(rng[ir].BottomRight.Sheet); s0++)
                    {
                        for (int r = rng[ir].TopLeft.Row; r <= rng[ir].BottomRight.Row; r++)
                        {
                            for (int c = rng[ir].TopLeft.Col; c <= rng[ir].BottomRight.Col; c++)
                            {
                                object o1 = wb.OnMoveCaret(s0, r, c, -1, new Int128(), default(SearchPanel));
                                object b = GoogleGraph.AreEqual(value, o1);
                                // AreEqual returning the int 0 means the value matches this cell.
                                if (b is int && ((int)b) == 0) return true;
                            }
                        }
                    }
                }
                return false;
            }
        }
    }

    #endregion
}
