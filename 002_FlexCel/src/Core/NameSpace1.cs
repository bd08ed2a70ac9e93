/*
 * Defines formula-token classes that a parsed token list evaluates. They include index-based
 * tokens resolved through the workbook, literal and list nodes, named-value tokens, and function
 * tokens whose Evaluate moves through the shared token list by saving and restoring its position.
 * Many classes override GetCursorPos the same way: they call the base version first, cast the
 * other token to their own type and compare their own fields, so two tokens match only when every
 * level agrees. TestNoLock returns either a fresh copy or, for instances with nothing to vary, the
 * same object. In MvxStopWatch and DummyNamespace an error from fetching an argument is returned
 * unchanged.
 */
using System;

namespace FlexCel.Core
{
    #region BuiltIn Types
    /// <summary>
    /// Token keeping an index (JavaLegacy) that, together with the inherited Ldflda,
    /// Workbook.OpenAsync resolves into a token list, an external name, an address, a second
    /// integer and range/reference flags. ColorCompare and DetectNetFx each repeat that lookup.
    /// </summary>
    internal class BuiltInTypes : NullableValues
    {
        /// <summary>
        /// Set from the constructor's filename argument and read or written through LineEnding;
        /// GetCursorPos compares it.
        /// </summary>
        internal int JavaLegacy;

        /// <summary>
        /// The kind f and tokenizer go to the base; only filename is kept here.
        /// </summary>
        internal BuiltInTypes(TParsedTokenKind f, int filename, int tokenizer) : base(f, tokenizer)
        {
            JavaLegacy = filename;
        }

        #region Coloring
        /// <summary>
        /// Uses only the isRange flag from the lookup; every other output is discarded.
        /// </summary>
        internal override bool ColorCompare(TFormulaCellContext Details)
        {
            string extName, address;
            int address2;
            bool isRange, isRef;

            Details.Workbook.OpenAsync(JavaLegacy, Ldflda, out extName, out address, out address2, out isRange, out isRef);
            return isRange;
        }
        #endregion

        /// <summary>
        /// Resolves the stored index and picks a value for filter. Every path except the last
        /// returns false, with filter holding an error or a computed value. The last path (no
        /// address and a non-empty token list) returns true with filter set to true. Ver always
        /// receives the token list from OpenAsync, even on paths that ignore it.
        /// </summary>
        protected override bool DetectNetFx(TParsedTokenList Receipt, TFormulaCellContext WorkingDir, TRangeAggregator SchemaLocation, out object filter, out TParsedTokenList Ver, TEvalState OrOperator, TEvaluationId AppLocale)
        {
            string extName, address;
            int address2;
            bool isRange, isRef;

            Ver = WorkingDir.Workbook.OpenAsync(JavaLegacy, Ldflda, out extName, out address, out address2, out isRange, out isRef);
            // A reference-flagged entry yields ErrNA before the address is looked at.
            if (isRef)
            {
                filter = TFlxFormulaErrorValue.ErrNA;
                return false;
            }

            if (address != null)
            {
                if (isRange)
                {
                    // A name found workbook-wide (sheet 0) or on the current sheet stops the
                    // function lookup. GetScore still records a missing function, but its result
                    // is replaced by ErrRef.
                    if (WorkingDir.Workbook.FindNamedRange(address, 0) >= 0 || WorkingDir.Workbook.FindNamedRange(address, WorkingDir.Sheet) >= 0)
                    {
                        GetScore(WorkingDir, TUnsupportedFormulaErrorType.MissingFunction, address);
                        filter = TFlxFormulaErrorValue.ErrRef;
                        return false;
                    }

                    // A name that is neither a range nor a defined function returns whatever
                    // GetScore gives for a missing function.
                    if (!WorkingDir.Workbook.IsDefinedFunction(address))
                    {
                        filter = GetScore(WorkingDir, TUnsupportedFormulaErrorType.MissingFunction, address);
                        return false;
                    }

                    // For a defined function the value comes from WordFromBlank, and the method
                    // still returns false.
                    filter = WordFromBlank(address, WorkingDir, OrOperator, AppLocale);
                    return false;
                }

                // When the entry is not a range, the external name must resolve through IsGlobal;
                // otherwise filter gets the GetScore result for an external reference.
                var exportOptions = WorkingDir.Workbook.IsGlobal(extName);
                if (exportOptions != null)
                {
                    int pos = exportOptions.FindNamedRange(address, address2);
                    // A negative position clears extName, so the check below turns a name missing
                    // from that book into ErrRef.
                    if (pos < 0)
                    {
                        extName = null;
                        address2 = -1;
                    }

                    if (extName == null)
                    {
                        filter = TFlxFormulaErrorValue.ErrRef;
                        return false;
                    }

                    // The context from XorOperator, not WorkingDir itself, is pointed at the
                    // external book with GetItemById before TestSave evaluates entry pos with
                    // address2.
                    TFormulaCellContext of = WorkingDir.XorOperator();
                    var savedBook = WorkingDir.Workbook.IsGlobal(extName);
                    if (savedBook == null)
                    {
                        filter = TFlxFormulaErrorValue.ErrRef;
                        return false;
                    }

                    of.GetItemById(savedBook);
                    filter = of.Workbook.TestSave(pos, address2, SchemaLocation, OrOperator, AppLocale);
                    return false;
                }

                filter = GetScore(WorkingDir, TUnsupportedFormulaErrorType.ExternalReference, extName);
                return false;
            }
            else if (Ver == null || Ver.IsEmpty)
            {
                filter = TFlxFormulaErrorValue.ErrName;
                return false;
            }
            else
            {
                // This is the only path that returns true.
                filter = true;
                return true;
            }

        }


        /// <summary>
        /// Matches only another BuiltInTypes with the same JavaLegacy, and only after the base
        /// comparison passes.
        /// </summary>
        internal override bool GetCursorPos(TParsedToken ClientTiming)
        {
            if (!base.GetCursorPos(ClientTiming)) return false;

            BuiltInTypes t = ClientTiming as BuiltInTypes;

            if (t == null) return false;

            if (t.JavaLegacy != JavaLegacy) return false;

            return true;
        }

        /// <summary>
        /// Exposes JavaLegacy directly; setting it changes what later lookups and GetCursorPos use.
        /// </summary>
        internal override int LineEnding
        {
            get
            {
                return JavaLegacy;
            }
            set
            {
                JavaLegacy = value;
            }
        }
    }

    #endregion

    /// <summary>
    /// Token of kind Calltype holding the row and column arguments in Divide and ColorInHigh.
    /// Evaluating it gives ErrNA whatever the inputs are.
    /// </summary>
    internal class TiltBehavior : TParsedToken
    {
        internal int Divide;
        internal int ColorInHigh;

        internal TiltBehavior(int row, int col) : base(0)
        {
            Divide = row;
            ColorInHigh = col;
        }

        internal override TParsedTokenKind TokenKind
        {
            get
            {
                return TParsedTokenKind.Calltype;
            }
        }

        internal override bool GetCursorPos(TParsedToken ShowFiles)
        {
            if (!base.GetCursorPos(ShowFiles)) return false;

            TiltBehavior cr = ShowFiles as TiltBehavior;

            if (cr == null) return false;

            if (cr.Divide != Divide || cr.ColorInHigh != ColorInHigh) return false;

            return true;
        }

        internal override object Evaluate(TParsedTokenList IsVisible, TFormulaCellContext ClassInfo, TRangeAggregator Zip, TEvalState HasMessagePassword, TEvaluationId ConfirmDelete)
        {
            return TFlxFormulaErrorValue.ErrNA;
        }
    }

    /// <summary>
    /// Base for nodes that compute nothing themselves: Evaluate, ReadResolution and RemoveCalendar
    /// each hand the work to the token list passed in.
    /// </summary>
    internal abstract class TimeZoneUtil : TParsedToken
    {
        protected TimeZoneUtil(int i) : base(i)
        {
        }

        #region Function
        override
        internal object Evaluate(TParsedTokenList modified, TFormulaCellContext OnCellChanged, TRangeAggregator SecondPage, TEvalState OIDs, TEvaluationId MustOse)
        {
            return modified.EvaluateNextWith(OnCellChanged, SecondPage, OIDs, MustOse);
        }

        override
        internal object ReadResolution(TParsedTokenList tokens, TFormulaCellContext IncludedObjects, TEvalState PasswordPage, TEvaluationId ReportEvents)
        {
            return tokens.TestMonthShift(IncludedObjects, PasswordPage, ReportEvents);
        }

        override
        internal bool RemoveCalendar(TParsedTokenList Text)
        {
            // Asks the list for VerifyBlobMD5 and calls that token's RemoveCalendar with the same
            // list.
            return Text.VerifyBlobMD5().RemoveCalendar(Text);
        }

        #endregion
    }

    /// <summary>
    /// Kind MaxIterCnt with the single shared instance ConfirmNo; the private constructor prevents
    /// any other instance.
    /// </summary>
    internal class BlobEntity : TimeZoneUtil
    {
        private BlobEntity() : base(0)
        {
        }

        static internal readonly BlobEntity ConfirmNo = new BlobEntity();

        internal override TParsedTokenKind TokenKind
        {
            get
            {
                return TParsedTokenKind.MaxIterCnt;
            }
        }

        /// <summary>
        /// Copying returns the shared instance itself, since it has no fields that could differ.
        /// </summary>
        internal override TParsedToken TestNoLock()
        {
            return this;
        }
    }

    /// <summary>
    /// Node of kind ValidTypes identified by a layer and an id; two such nodes match only when both
    /// values are equal.
    /// </summary>
    internal class SampleWcf : TimeZoneUtil
    {

        internal int HmacSha384;
        internal int Anonymous;

        internal SampleWcf(int layer, int id) : base(0)
        {
            HmacSha384 = layer;
            Anonymous = id;
        }

        internal override TParsedTokenKind TokenKind
        {
            get
            {
                return TParsedTokenKind.ValidTypes;
            }
        }

        internal override bool GetCursorPos(TParsedToken SelectEntries)
        {
            if (!base.GetCursorPos(SelectEntries)) return false;

            SampleWcf i = SelectEntries as SampleWcf;

            if (i == null) return false;

            if (i.HmacSha384 != HmacSha384 || i.Anonymous != Anonymous) return false;

            return true;
        }
    }

    /// <summary>
    /// Value type of four integers used as the element type of Notification.EpochTime.
    /// </summary>
    internal struct DelayedOption
    {
        internal int CurSize;
        internal int ResponseCache;
        internal int Started;
        internal int PauseAtStart;

        /// <summary>
        /// Returns a field-by-field copy of this value.
        /// </summary>
        internal DelayedOption ReleaseLock()
        {
            return (DelayedOption)MemberwiseClone();
        }
    }


    #region Nodes
    #region Static Node

    /// <summary>
    /// Node whose kind is stored per instance in TestEndMarker instead of being fixed, plus the
    /// integer MaxCopyTime. Matching compares both.
    /// </summary>
    internal class Artists : TimeZoneUtil
    {
        private TParsedTokenKind TestEndMarker;

        internal int MaxCopyTime;

        internal Artists(TParsedTokenKind source, int endIndex) : base(0)
        {
            TestEndMarker = source;
            MaxCopyTime = endIndex;
        }

        internal override TParsedTokenKind TokenKind
        {
            get
            {
                return TestEndMarker;
            }
        }

        /// <summary>
        /// Changes the kind in place and returns the same object, so every holder of this token
        /// sees the new kind. The cache argument is ignored.
        /// </summary>
        internal override TParsedToken ForController(TParsedTokenKind newToken, TTokenCache newErrorIndex)
        {
            TestEndMarker = newToken;
            return this;
        }

        internal override bool GetCursorPos(TParsedToken SelectList)
        {
            if (!base.GetCursorPos(SelectList)) return false;

            Artists of = SelectList as Artists;
            if (of == null) return false;

            if (of.TestEndMarker != TestEndMarker || MaxCopyTime != of.MaxCopyTime) return false;

            return true;
        }
    }
    #endregion

    #region List Node
    /// <summary>
    /// List node carrying an array of DelayedOption entries; matching checks kind, MaxCopyTime and
    /// array length only.
    /// </summary>
    internal class Notification : Artists
    {
        internal DelayedOption[] EpochTime;

        internal Notification(TParsedTokenKind token, DelayedOption[] valueArray, int valueData)
            : base(token, valueData)
        {
            EpochTime = valueArray;
        }

        /// <summary>
        /// The array is cloned as well, so writes to the copy's EpochTime entries do not reach the
        /// original. Because DelayedOption is a struct, the cloned array holds copies of the values
        /// and no shared objects.
        /// </summary>
        internal override TParsedToken TestNoLock()
        {
            Notification n = (Notification)MemberwiseClone();
            n.EpochTime = (DelayedOption[])EpochTime.Clone();
            return n;
        }

        internal override bool GetCursorPos(TParsedToken Info2)
        {
            if (!base.GetCursorPos(Info2)) return false;

            Notification ln = Info2 as Notification;

            if (ln == null) return false;

            if (ln.EpochTime.Length != EpochTime.Length) return false;

            //don't check for item length here, since this can change depending on the reference and we don't want to recalculate when the list to compare against changes.
            return true;
        }
    }

    /// <summary>
    /// Node that also carries an error value, which must be equal for two nodes to match.
    /// </summary>
    internal class MvxTraceLevel : Artists
    {
        internal TFlxFormulaErrorValue ValueToString;

        internal MvxTraceLevel(TParsedTokenKind token, TFlxFormulaErrorValue errorValue, int itemData) : base(token, itemData)
        {
            ValueToString = errorValue;
        }

        internal override bool GetCursorPos(TParsedToken ProvideEntry)
        {
            if (!base.GetCursorPos(ProvideEntry)) return false;

            MvxTraceLevel el = ProvideEntry as MvxTraceLevel;

            if (el == null) return false;
            if (el.ValueToString != ValueToString) return false;

            return true;
        }
    }

    #endregion
    #endregion


    /// <summary>
    /// BaseEntity, JoinType, CodeIssue and ClassMapBase add nothing to Artists.
    /// Artists.GetCursorPos casts with "as Artists" and does not compare the concrete subclass
    /// itself.
    /// </summary>
    internal class BaseEntity : Artists
    {
        internal BaseEntity(TParsedTokenKind Subarray, int SubIndex) : base(Subarray, SubIndex)
        {
        }
    }

    internal class JoinType : Artists
    {
        internal JoinType(TParsedTokenKind Subarray, int SubIndex) : base(Subarray, SubIndex)
        {
        }
    }

    internal class CodeIssue : Artists
    {
        internal CodeIssue(TParsedTokenKind Subarray, int SubIndex) : base(Subarray, SubIndex)
        {
        }
    }

    internal class ClassMapBase : Artists
    {
        internal ClassMapBase(TParsedTokenKind Subarray, int SubIndex) : base(Subarray, SubIndex)
        {
        }
    }

    /// <summary>
    /// Abstract base whose subclasses here all report kind ShowHelpEnv, since none of them
    /// overrides TokenKind.
    /// </summary>
    internal abstract class ObjExpr : TimeZoneUtil
    {
        internal ObjExpr(int i) : base(0)
        {
        }

        #region Properties

        internal override TParsedTokenKind TokenKind
        {
            get
            {
                return TParsedTokenKind.ShowHelpEnv;
            }
        }
        #endregion
    }

    /// <summary>
    /// Shared instance Position; copying returns the same object.
    /// </summary>
    internal sealed class DbiModuleInfo : ObjExpr
    {
        static internal readonly DbiModuleInfo Position = new DbiModuleInfo();

        private DbiModuleInfo() : base(0)
        { }

        internal override TParsedToken TestNoLock()
        {
            return this;
        }
    }

    /// <summary>
    /// All three fields are readonly, so TestNoLock can return this instance instead of a copy.
    /// Matching needs the same flag, the same integer and a GuidList that is not != to this one.
    /// </summary>
    internal class WindowShell : ObjExpr
    {
        internal readonly bool Underline;
        internal readonly GuidList EndFinally;
        internal readonly int Catalog;

        internal WindowShell(GuidList theArea, int LocalR1C1, bool SameNestedR1C1) : base(0)
        {
            EndFinally = theArea;
            Catalog = LocalR1C1;
            Underline = SameNestedR1C1;
        }

        internal override bool GetCursorPos(TParsedToken PackageGuid)
        {
            if (!base.GetCursorPos(PackageGuid)) return false;

            WindowShell i = PackageGuid as WindowShell;

            if (i == null) return false;

            if (i.Underline != Underline || i.Catalog != Catalog || i.EndFinally != EndFinally) return false;

            return true;
        }

        internal override TParsedToken TestNoLock()
        {
            return this;
        }
    }

    /// <summary>
    /// Holds one integer, CheckBlue, which must be equal for two nodes to match; Montgomery
    /// inherits the field and this comparison unchanged.
    /// </summary>
    internal class BsonBuffer : ObjExpr
    {
        internal int CheckBlue;

        internal BsonBuffer(int fptr) : base(0)
        {
            CheckBlue = fptr;
        }

        internal override bool GetCursorPos(TParsedToken RuleSet)
        {
            if (!base.GetCursorPos(RuleSet)) return false;

            BsonBuffer r1c = RuleSet as BsonBuffer;

            if (r1c == null) return false;
            if (r1c.CheckBlue != CheckBlue) return false;

            return true;
        }
    }

    internal class Montgomery : BsonBuffer
    {
        internal Montgomery(int iReader) : base(iReader)
        {
        }
    }

    /// <summary>
    /// Matching compares the int arrays element by element. Two null arrays match, a null and a
    /// non-null array do not, and arrays of different length differ before any element is read.
    /// </summary>
    internal class TableItem : ObjExpr
    {
        internal int[] ToolbarTop;

        internal TableItem(int[] valueArray) : base(0)
        {
            ToolbarTop = valueArray;
        }

        internal override bool GetCursorPos(TParsedToken Mno)
        {
            if (!base.GetCursorPos(Mno)) return false;

            TableItem ln = Mno as TableItem;

            if (ln == null) return false;

            if (ToolbarTop == null)
            {
                return ln.ToolbarTop == null;
            }
            if (ln.ToolbarTop == null) return false;

            if (ToolbarTop.Length != ln.ToolbarTop.Length) return false;

            for (int i = 0; i < ToolbarTop.Length; i++)
            {
                if (ToolbarTop[i] != ln.ToolbarTop[i]) return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Shared instance ProfileRead, built with fixed BsonMemberMap arguments that include the
    /// function entry from WorksheetFunctionTable.GetById(4).
    /// </summary>
    internal class BehaviorChain : BsonMemberMap
    {
        internal static readonly BehaviorChain ProfileRead = new BehaviorChain();
        private BehaviorChain() : base(1, TParsedTokenKind.ShowHelpEnv, new TFunctionAndCache(WorksheetFunctionTable.GetById(4), null))
        {
        }

        /// <summary>
        /// Ignores the requested kind and cache and returns the shared instance unchanged.
        /// </summary>
        internal override TParsedToken ForController(TParsedTokenKind FromAssetPath, TTokenCache HmacProvider)
        {
            return this;
        }
    }


    /// <summary>
    /// Token of kind HandlePadding that refers to a value by the name in Binders. The two static
    /// helpers turn the value into a result for Evaluate or into a reference for ReadResolution.
    /// </summary>
    internal abstract class JsonModule : TParsedToken
    {
        protected readonly string Binders;
        internal JsonModule(string AType) : base(0)
        {
            Binders = AType;
        }

        #region Function
        /// <summary>
        /// A TXls3DRange is evaluated through schemaLocation.OnFailed with its file name, both
        /// sheets and its four bounds; any other value, null included, is returned as given. An
        /// empty FileName uses theToken as it is. A named file must be found by IsGlobal, or the
        /// result is ErrRef; the context from XorOperator is then switched to that book.
        /// </summary>
        protected static object GetStats(TFormulaCellContext theToken, TRangeAggregator schemaLocation, TEvalState mOrFunction, TEvaluationId appLocale, [Alias("TFormulaValue")] object Name)
        {
            //Handle Local and external 3d range.
            TXls3DRange key3d = Name as TXls3DRange;
            if (key3d != null)
            {
                TFormulaCellContext of = string.IsNullOrEmpty(key3d.FileName) ? theToken : theToken.XorOperator();
                if (!string.IsNullOrEmpty(key3d.FileName))
                {
                    var savedBook = theToken.Workbook.IsGlobal(key3d.FileName);
                    if (savedBook == null)
                    {
                        return TFlxFormulaErrorValue.ErrRef;
                    }
                    of.GetItemById(savedBook);
                }
                return schemaLocation.OnFailed(of, key3d.FileName, key3d.Sheet1, key3d.Sheet2, key3d.Top, key3d.Left, key3d.Bottom, key3d.Right, mOrFunction, appLocale);
            }

            return Name;
        }

        /// <summary>
        /// Resolves the book the same way as GetStats, but turns a 3D range into two TCellRef
        /// corners: Sheet1 with Top and Left, and Sheet2 with Bottom and Right. Values that are
        /// already TCellRef[] or LuisEntities pass through; anything else, null included, gives
        /// ErrRef.
        /// </summary>
        protected static object OffsetPolygons(TFormulaCellContext formulaCell, [Alias("TFormulaValue")] object startIndex)
        {
            //Handle Local and external 3d range.
            TXls3DRange key3d = startIndex as TXls3DRange;
            if (key3d != null)
            {
                TFormulaCellContext of = string.IsNullOrEmpty(key3d.FileName) ? formulaCell : formulaCell.XorOperator();
                if (!string.IsNullOrEmpty(key3d.FileName))
                {
                    var savedBook = formulaCell.Workbook.IsGlobal(key3d.FileName);
                    if (savedBook == null)
                    {
                        return TFlxFormulaErrorValue.ErrRef;
                    }
                    of.GetItemById(savedBook);
                }

                return new TCellRef[] { new TCellRef(of.Workbook, null, key3d.Sheet1, key3d.Top, key3d.Left), new TCellRef(of.Workbook, null, key3d.Sheet2, key3d.Bottom, key3d.Right) };
            }

            if (!(startIndex is TCellRef[]) && !(startIndex is LuisEntities))
            {
                return TFlxFormulaErrorValue.ErrRef;
            }

            return startIndex;
        }

        #endregion
        /// <summary>
        /// Names are compared with string ==, which is an exact, case-sensitive ordinal comparison.
        /// </summary>
        internal override bool GetCursorPos(TParsedToken LanguageChar)
        {
            if (!base.GetCursorPos(LanguageChar)) return false;

            JsonModule s = LanguageChar as JsonModule;
            if (s == null) return false;

            return s.Binders == Binders;
        }


        internal override TParsedTokenKind TokenKind
        {
            get
            {
                return TParsedTokenKind.HandlePadding;
            }
        }

        /// <summary>
        /// With b true the name gets the "_xlpm." prefix, so Binders "x" gives "_xlpm.x"; otherwise
        /// the bare name is returned.
        /// </summary>
        public string SanityTest(bool b)
        {
            if (b)
            {
                return "_xlpm." + Binders;
            }

            return Binders;
        }
    }

    /// <summary>
    /// Name token that looks up its value at evaluation time in the VersionField of the TEvalState.
    /// TestInit can swap it for a HostStartMode that carries the value directly.
    /// </summary>
    [Alias("Object", "TFormulaValue")]
    internal sealed class Language : JsonModule
    {
        internal Language(string ivalue) : base(ivalue)
        {
        }

        /// <summary>
        /// Names contained in comments, and empty names, stay as a fresh Language copy. A name that
        /// tin.GetIndexName finds becomes a HostStartMode holding the found value. A name it does
        /// not find also stays a copy.
        /// </summary>
        internal TParsedToken TestInit(System.Collections.Generic.HashSet<string> comments, Foreach tin)
        {
            if (comments.Contains(Binders) || string.IsNullOrEmpty(Binders))
            {
                return TestNoLock();
            }

            object value;
            if (tin.GetIndexName(Binders, out value))
            {
                return new HostStartMode(Binders, value);
            }

            return TestNoLock();
        }

        #region Calculate

        override internal object Evaluate(TParsedTokenList DateTime, TFormulaCellContext ServerTab, TRangeAggregator TabOrder, TEvalState StyleID, TEvaluationId ObjAEvent)
        {
            // The boolean from GetIndexName is discarded; GetStats receives the out value in every
            // case.
            StyleID.VersionField.GetIndexName(Binders, out object value);

            return JsonModule.GetStats(ServerTab, TabOrder, StyleID, ObjAEvent, value);
        }

        override internal object ReadResolution(TParsedTokenList TabsUIWidgetFilter, TFormulaCellContext TextSpan, TEvalState SlugColors, TEvaluationId MaxParallels)
        {
            SlugColors.VersionField.GetIndexName(Binders, out object value);
            return JsonModule.OffsetPolygons(TextSpan, value);
        }

        /// <summary>
        /// Reports Processing for both DataWorkQ and TenantName, where HostStartMode reports
        /// FStatement.
        /// </summary>
        override internal TParsedTokenKind DataWorkQ
        {
            get
            {
                return TParsedTokenKind.Processing;
            }
        }

        override internal TParsedTokenKind TenantName
        {
            get
            {
                return TParsedTokenKind.Processing;
            }
        }

        /// <summary>
        /// The copy keeps only the name, so each evaluation of it looks the value up again.
        /// </summary>
        override internal TParsedToken TestNoLock()
        {
            return new Language(Binders);
        }
        #endregion
    }

    /// <summary>
    /// Name token whose value is fixed at construction, so evaluation never consults the state's
    /// VersionField.
    /// </summary>
    internal sealed class HostStartMode : JsonModule
    {
        [Alias("TFormulaValue")]
        readonly object StandAloneSig;
        internal HostStartMode(string Imports, object Output) : base(Imports)
        {
            StandAloneSig = Output;
        }

        #region Calculate
        override internal object Evaluate(TParsedTokenList tokens, TFormulaCellContext formulaCell, TRangeAggregator evaluator, TEvalState options, TEvaluationId mode)
        {
            return JsonModule.GetStats(formulaCell, evaluator, options, mode, StandAloneSig);
        }

        override internal object ReadResolution(TParsedTokenList tokens, TFormulaCellContext formulaCell, TEvalState options, TEvaluationId mode)
        {
            return JsonModule.OffsetPolygons(formulaCell, StandAloneSig);
        }
        #endregion
        /// <summary>
        /// StandAloneSig is typed object, so == compares references: two separately boxed equal
        /// numbers do not match.
        /// </summary>
        internal override bool GetCursorPos(TParsedToken DisposeWith)
        {
            if (!base.GetCursorPos(DisposeWith)) return false;

            HostStartMode cr1c = DisposeWith as HostStartMode;
            if (cr1c == null) return false;

            return cr1c.StandAloneSig == StandAloneSig;
        }

        #region Properties
        override internal TParsedTokenKind DataWorkQ
        {
            get
            {
                return TParsedTokenKind.FStatement;
            }
        }

        override internal TParsedTokenKind TenantName
        {
            get
            {
                return TParsedTokenKind.FStatement;
            }
        }
        #endregion

        /// <summary>
        /// The copy shares the same stored value object.
        /// </summary>
        override internal TParsedToken TestNoLock()
        {
            return new HostStartMode(Binders, StandAloneSig);
        }
    }

    /// <summary>
    /// Function token that turns name/value argument pairs into GetCommand entries and hands them
    /// to the state's VersionField. It then evaluates the argument at positions[0] in a context
    /// from XorOperator.
    /// </summary>
    internal class CustomPolicy : TFunctionToken
    {
        internal CustomPolicy(int i, TParsedTokenKind t, TFunctionAndCache VirtualPaths)
            : base(i, t, VirtualPaths)
        {
        }

        override internal object Evaluate(TParsedTokenList scalar, TFormulaCellContext Visits, TRangeAggregator DataSetId, TEvalState AddIns, TEvaluationId Serializer)
        {
            // One slot for each of the Location arguments.
            int[] positions = new int[Location];

            //Record the positions of all arguments.
            for (int i = 0; i < positions.Length; i++)
            {
                positions[i] = scalar.AssignTest();
                // A position is read before each GetCairoColor call, and endPos after the last
                // one. Both return paths inside the try restore endPos.
                scalar.GetCairoColor();
            }

            //Save current position.
            int endPos = scalar.AssignTest();

            // Arguments after positions[0] form pairs: with Location 5 there are (5 - 1) / 2 = 2
            // entries. The loop reads position 4 as the name and 3 as the value for ls[1], then 2
            // and 1 for ls[0], leaving positions[0] for the final expression.
            GetCommand[] ls = new GetCommand[(Location - 1) / 2];
            // The array is handed over before it is filled. The finally block calls GetSessionID,
            // so that call follows NullSafeTrim whether evaluation returns or throws.
            AddIns.VersionField.NullSafeTrim(ls);
            try
            {
                int j = positions.Length - 1;
                for (int i = ls.Length - 1; i >= 0; i--)
                {
                    scalar.FillProperties(positions[j]);
                    j--;
                    //Evaluate name.
                    string name = scalar.EvaluateNext(Visits, AddIns, Serializer) as string;
                    // A name that does not evaluate to a non-empty string ends evaluation with
                    // ErrNA, after the list position is restored.
                    if (string.IsNullOrEmpty(name))
                    {
                        scalar.FillProperties(endPos);
                        return TFlxFormulaErrorValue.ErrNA;
                    }

                    //Evaluate value
                    scalar.FillProperties(positions[j]);
                    j--;
                    // The value goes through GetValidators with the context's Dates1904 setting
                    // before it is stored.
                    object o = TParsedToken.GetValidators(scalar.EvaluateNextWith(Visits, EventC.Deleted, AddIns, Serializer), true, Visits.Dates1904);

                    ls[i] = new GetCommand(name, o);
                }

                scalar.FillProperties(positions[0]);
                // The expression is evaluated in the context from XorOperator with T1CommitPos
                // set, not in Visits itself.
                TFormulaCellContext of = Visits.XorOperator();
                of.T1CommitPos = true;
                object result = scalar.EvaluateNext(of, AddIns, Serializer);

                scalar.FillProperties(endPos);
                return result;
            }
            finally
            {
                AddIns.VersionField.GetSessionID();
            }
        }
    }

    /// <summary>
    /// Picks one cell out of a reference using the formula cell's position. A single cell is read
    /// directly. A reference one wide in Scrollable takes the entry at Emails + 1 along GetterRole,
    /// and one one wide in GetterRole takes Serializer + 1 along Scrollable. Anything wider on both
    /// gives ErrValue.
    /// </summary>
    internal class MvxStopWatch : TFunctionToken
    {
        internal MvxStopWatch(int firstArg, TParsedTokenKind functionName, TFunctionAndCache gtt)
            : base(firstArg, functionName, gtt)
        { }

        override internal object Evaluate(TParsedTokenList tokens, TFormulaCellContext formulaCell, TRangeAggregator genericValues, TEvalState order, TEvaluationId TaxCode)
        {
            //Get the ranges.
            TCellRef r1 = null;
            TCellRef r2 = null;
            object?[,]? v = null;
            // SetFontFamily fills r1 and r2 or the array v; any result other than
            // ProtectedMemoryOffsetCrash is returned unchanged.
            TFlxFormulaErrorValue ic = TParsedToken.SetFontFamily(tokens, formulaCell, order, TaxCode, out r1, out r2, out v, TFlxFormulaErrorValue.ErrValue, true);
            if (ic != TFlxFormulaErrorValue.ProtectedMemoryOffsetCrash) return ic;

            if (r1 != null)
            {
                if (!ReferenceEquals(r1.Defaulto, r2.Defaulto) || r1.FireMethod != r2.FireMethod)
                {
                    //Either the sheets are not in the same workbook or we are asking for multichunk range. 
                    return TFlxFormulaErrorValue.ErrRef;
                }

                if (r1.Scrollable == r2.Scrollable)
                {
                    if (r1.GetterRole == r2.GetterRole)
                    {
                        return r1.Defaulto.Adjust(r1.FireMethod, r1.GetterRole, r1.Scrollable, -1, order, TaxCode);
                    }

                    // Example: GetterRole 2 to 6 with Emails 3 gives col 4, read at r1.Scrollable;
                    // Emails 9 gives col 10, which is outside the range, so ErrValue.
                    int col = formulaCell.Emails + 1;
                    if (col < r1.GetterRole || col > r2.GetterRole)
                    {
                        return TFlxFormulaErrorValue.ErrValue;
                    }

                    return r1.Defaulto.Adjust(r1.FireMethod, col, r1.Scrollable, -1, order, TaxCode);
                }

                if (r1.GetterRole == r2.GetterRole)
                {
                    // The same check on the other axis: Scrollable 10 to 12 with Serializer 10
                    // gives row 11, read at the shared GetterRole.
                    int row = formulaCell.Serializer + 1;
                    if (row < r1.Scrollable || row > r2.Scrollable)
                    {
                        return TFlxFormulaErrorValue.ErrValue;
                    }
                    return r1.Defaulto.Adjust(r1.FireMethod, r1.GetterRole, row, -1, order, TaxCode);
                }

                return TFlxFormulaErrorValue.ErrValue;
            }

            // Without a reference, a non-empty array yields its top-left element; an empty or
            // missing array gives ErrRef.
            if (v != null && v.GetLength(0) > 0 && v.GetLength(1) > 0)
            {
                return v[0, 0];
            }

            return TFlxFormulaErrorValue.ErrRef;
        }

        #region Dynamic arrays
        /// <summary>
        /// Makes the same choice as Evaluate but returns a TCellRef instead of the cell's value. It
        /// sets order.MapDefined on the single-cell and GetterRole-equal paths. An array argument
        /// gives ErrRef here instead of its first element.
        /// </summary>
        override internal object ReadResolution(TParsedTokenList tokens, TFormulaCellContext formulaCell, TEvalState order, TEvaluationId TaxCode)
        {
            //Get the ranges.
            TCellRef r1 = null;
            TCellRef r2 = null;
            object?[,]? v = null;

            TFlxFormulaErrorValue ic = TParsedToken.SetFontFamily(tokens, formulaCell, order, TaxCode, out r1, out r2, out v, TFlxFormulaErrorValue.ErrValue, true);
            if (ic != TFlxFormulaErrorValue.ProtectedMemoryOffsetCrash) return ic;

            if (r1 != null)
            {
                if (!ReferenceEquals(r1.Defaulto, r2.Defaulto) || r1.FireMethod != r2.FireMethod)
                {
                    //Either the sheets are not in the same workbook or we are asking for multichunk range. 
                    return TFlxFormulaErrorValue.ErrRef;
                }

                if (r1.Scrollable == r2.Scrollable)
                {
                    if (r1.GetterRole == r2.GetterRole)
                    {
                        order.MapDefined = true;
                        return r1;
                    }

                    int col = formulaCell.Emails + 1;
                    if (col < r1.GetterRole || col > r2.GetterRole)
                    {
                        return TFlxFormulaErrorValue.ErrValue;
                    }

                    // The new reference keeps the book, FireMethod and shared Scrollable and takes
                    // the chosen col.
                    return new TCellRef(r1.Defaulto, r1.FireMethod, col, r1.Scrollable);
                }

                if (r1.GetterRole == r2.GetterRole)
                {
                    int row = formulaCell.Serializer + 1;
                    if (row < r1.Scrollable || row > r2.Scrollable)
                    {
                        return TFlxFormulaErrorValue.ErrValue;
                    }

                    order.MapDefined = true;
                    return new TCellRef(r1.Defaulto, r1.FireMethod, r1.GetterRole, row);
                }

                return TFlxFormulaErrorValue.ErrValue;
            }

            return TFlxFormulaErrorValue.ErrRef;
        }
        #endregion
    }

    /// <summary>
    /// Stacks its arguments vertically into one array. Each argument adds its row count, the width
    /// is that of the widest argument, and shorter rows are padded with ErrNA.
    /// </summary>
    internal class DummyNamespace : TFunctionToken
    {
        internal DummyNamespace(int firstArg, TParsedTokenKind functionName, TFunctionAndCache gtt)
            : base(firstArg, functionName, gtt)
        { }

        override internal object Evaluate(TParsedTokenList tokens, TFormulaCellContext formulaCell, TRangeAggregator genericValues, TEvalState order, TEvaluationId TaxCode)
        {
            var matrixes = new object[Location][,];
            var rows = 0;
            var cols = 0;
            var stays = new TCellRef[Location];
            var ends = new TCellRef[Location];

            for (int i = 0; i < Location; i++)
            {
                // Each argument is either a reference pair (stays and ends) or a matrix; if
                // neither comes back the result is ErrValue.
                TFlxFormulaErrorValue ic = TParsedToken.GetStackValue(tokens, formulaCell, order, TaxCode, out stays[i], out ends[i], out matrixes[i], TFlxFormulaErrorValue.ErrRef, true, true, false);
                if (ic != TFlxFormulaErrorValue.ProtectedMemoryOffsetCrash) return ic;

                if (stays[i] != null)
                {
                    if (!ReferenceEquals(stays[i].Defaulto, ends[i].Defaulto))
                    {
                        return TFlxFormulaErrorValue.ErrRef;
                    }

                    // The width of a reference is its Scrollable span: Scrollable 3 to 5 gives 3
                    // columns in either order, thanks to Abs.
                    int newCols1 = System.Math.Abs(stays[i].Scrollable - ends[i].Scrollable) + 1;

                    if (newCols1 > cols)
                    {
                        cols = newCols1;
                    }

                    int newRows1 = System.Math.Abs(stays[i].GetterRole - ends[i].GetterRole) + 1;
                    // A reference spanning several FireMethod values counts its GetterRole span
                    // once per value: GetterRole 4 to 5 over FireMethod 1 to 2 adds 2 * 2 = 4
                    // rows.
                    if (stays[i].FireMethod != ends[i].FireMethod)
                    {
                        newRows1 *= System.Math.Abs(stays[i].FireMethod - ends[i].FireMethod) + 1;
                    }

                    rows += newRows1;
                }
                else if (matrixes[i] != null)
                {
                    // A 1 by 1 matrix holding a ServiceAdded value is rejected with ErrValue.
                    if (matrixes[i].GetLength(0) == 1 && matrixes[i].GetLength(1) == 1 && matrixes[i][0, 0] is ServiceAdded)
                    {
                        return TFlxFormulaErrorValue.ErrValue;
                    }

                    rows += matrixes[i].GetLength(0);
                    if (matrixes[i].GetLength(1) > cols)
                    {
                        cols = matrixes[i].GetLength(1);
                    }
                }
                else return TFlxFormulaErrorValue.ErrValue;
            }

            // With nothing to stack the result is ErrNA.
            if (cols <= 0 || rows <= 0) return TFlxFormulaErrorValue.ErrNA;

            var ret = new object[rows, cols];
            var offset = 0;
            // Filling runs from the argument read last to the one read first, so the argument read
            // last lands in the top rows; offset holds the next free row.
            for (int i = Location - 1; i >= 0; i--)
            {
                if (matrixes[i] != null)
                {
                    for (int j = 0; j < matrixes[i].GetLength(0); j++)
                    {
                        for (int k = 0; k < matrixes[i].GetLength(1); k++)
                        {
                            ret[offset + j, k] = matrixes[i][j, k];
                        }

                        // Example: with cols 3, a row of a 1 by 2 matrix gets ErrNA in column 2.
                        for (int k = matrixes[i].GetLength(1); k < cols; k++)
                        {
                            ret[offset + j, k] = TFlxFormulaErrorValue.ErrNA;
                        }
                    }

                    offset += matrixes[i].GetLength(0);
                }
                else
                {
                    // Each FireMethod value in the range gives a block of GetterRole rows, filled
                    // from Defaulto.Adjust at (chunk, GetterRole, Scrollable). This matches how
                    // the first loop counted rows and columns.
                    int minChunk = Math.Min(stays[i].FireMethod, ends[i].FireMethod);
                    int maxChunk = Math.Max(stays[i].FireMethod, ends[i].FireMethod);
                    for (int cnk = minChunk; cnk <= maxChunk; cnk++)
                    {
                        int minu = Math.Min(stays[i].Scrollable, ends[i].Scrollable);
                        int maxu = Math.Max(stays[i].Scrollable, ends[i].Scrollable);
                        int minu2 = Math.Min(stays[i].GetterRole, ends[i].GetterRole);
                        int maxu2 = Math.Max(stays[i].GetterRole, ends[i].GetterRole);
                        for (int u = minu2; u <= maxu2; u++)
                        {
                            for (int v = minu; v <= maxu; v++)
                            {
                                ret[offset + u - minu2, v - minu] = stays[i].Defaulto.Adjust(cnk, u, v, -1, order, TaxCode);
                            }

                            // References narrower than cols are padded with ErrNA the same way as
                            // matrices.
                            for (int v = maxu - minu + 1; v < cols; v++)
                            {
                                ret[offset + u - minu2, v] = TFlxFormulaErrorValue.ErrNA;
                            }
                        }
                        offset += (maxu2 - minu2 + 1);
                    }
                }
            }

            return ret;

        }
    }
}
