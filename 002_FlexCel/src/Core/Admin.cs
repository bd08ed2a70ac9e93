/*
 * Implements text-handling formula functions as token classes, each returning either a result
 * value or a TFlxFormulaErrorValue. The small classes override one per-string or per-number hook
 * of their base (LineManager, ScopeWrapper or TUnaryNumberFunction), so they only map one input to
 * one result. The TFunctionToken classes override Evaluate and pull their own arguments from a
 * TParsedTokenList with EvaluateNext, reading optional trailing arguments before the required
 * ones; any error value read with EvaluateNext is returned at once. Several classes hand argument
 * collection to DeployElevated, giving it default values and argument kinds, and get the converted
 * values back in SetPinvokeMap. HostExpr moves the list's reading position with FillProperties and
 * puts it back before it returns a joined string.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace FlexCel.Core
{
    /// <summary>
    /// Keeps the first Queues characters of the text, or the whole text when it is no longer than
    /// that; for example "Hello" with 3 gives "Hel".
    /// </summary>
    internal sealed class SampleService : ScopeWrapper
    {
        internal SampleService(int Opener, TParsedTokenKind RotationX, TFunctionAndCache BaseMarkTask) : base(Opener, RotationX, BaseMarkTask) { }
        internal override object HasColumn(string Contents, int Queues)
        {
            if (Contents.Length > Queues) return Contents.Substring(0, Queues);
            return Contents;
        }
    }
    /// <summary>
    /// Keeps the last Schedule characters of the text, or the whole text when it is no longer than
    /// that; for example "Hello" with 3 gives "llo".
    /// </summary>
    internal sealed class DynInitHelper : ScopeWrapper
    {
        internal DynInitHelper(int SelectionBrush, TParsedTokenKind UseV1MD5, TFunctionAndCache NewAction) : base(SelectionBrush, UseV1MD5, NewAction) { }
        internal override object HasColumn(string ExitKind, int Schedule)
        {
            if (ExitKind.Length > Schedule) return ExitKind.Substring(ExitKind.Length - Schedule, Schedule);
            return ExitKind;
        }
    }
    /// <summary>
    /// Returns the number of UTF-16 characters in the text as a double, so a surrogate pair counts
    /// as two.
    /// </summary>
    internal sealed class SchemaHelper : LineManager
    {
        internal SchemaHelper(TParsedTokenKind MainModule, TFunctionAndCache ModelValidator) : base(MainModule, ModelValidator) { }
        protected override object Substitute14(string InQueryString, bool GoToFileReturn)
        {
            return (double)InQueryString.Length;
        }
    }
    /// <summary>
    /// Lower-cases the text with string.ToLower(), which follows the current culture's casing
    /// rules.
    /// </summary>
    internal sealed class Router1 : LineManager
    {
        internal Router1(TParsedTokenKind KeyContainer, TFunctionAndCache Indexed) : base(KeyContainer, Indexed) { }
        protected override object Substitute14(string Interceptor, bool StrictMode)
        {
            return Interceptor.ToLower();
        }
    }
    /// <summary>
    /// Upper-cases the text with string.ToUpper(), which follows the current culture's casing
    /// rules.
    /// </summary>
    internal sealed class JobRunShell : LineManager
    {
        internal JobRunShell(TParsedTokenKind ImplicitAuth, TFunctionAndCache StartsWithAny) : base(ImplicitAuth, StartsWithAny) { }
        protected override object Substitute14(string Translation, bool CapturedScopes)
        {
            return Translation.ToUpper();
        }
    }
    /// <summary>
    /// Capitalises words: a character that follows a letter is lower-cased, and any other character
    /// is upper-cased.
    /// </summary>
    internal sealed class FileWrapper : LineManager
    {
        internal FileWrapper(TParsedTokenKind IsCacheValid, TFunctionAndCache NewImageHeight) : base(IsCacheValid, NewImageHeight) { }

        protected override object Substitute14(string NullableDouble, bool DataUnitType)
        {
            char[] ResultBuffer = NullableDouble.ToCharArray();
            for (int i = 0; i < ResultBuffer.Length; i++)
            {
                // Only the previous character being a letter matters, and changing its case does
                // not change that, so "hELLO o'neil" becomes "Hello O'Neil" because the apostrophe
                // starts a new word.
                if (i > 0 && char.IsLetter(ResultBuffer[i - 1])) ResultBuffer[i] = char.ToLower(ResultBuffer[i]);
                else ResultBuffer[i] = char.ToUpper(ResultBuffer[i]);
            }
            return new string(ResultBuffer);
        }
    }
    /// <summary>
    /// Trims text: leading and trailing spaces are dropped and each run of inner spaces shrinks to
    /// one. Only the space character counts; tabs and other whitespace are kept.
    /// </summary>
    internal sealed class IdMap4 : LineManager
    {
        internal IdMap4(TParsedTokenKind OfType, TFunctionAndCache GREETING) : base(OfType, GREETING) { }
        protected override object Substitute14(string DeltaSinceLast, bool MenuOrder)
        {
            StringBuilder SomethingChanged = new StringBuilder(DeltaSinceLast.Length);
            // Stays true until the first non-space character is copied, so every leading space is
            // skipped.
            bool UseXXX2 = true;
            for (int i = 0; i < DeltaSinceLast.Length; i++)
            {
                // A space is copied only after text has started and when the character before it
                // is not a space; tracing "  a  b " gives "a b " here, and the trailing space is
                // removed below.
                if (DeltaSinceLast[i] != ' ' || !this.TryReadFirst(DeltaSinceLast, i, UseXXX2))
                {
                    UseXXX2 = false;
                    SomethingChanged.Append(DeltaSinceLast[i]);
                }
            }
            if (SomethingChanged.Length > 0 && SomethingChanged[SomethingChanged.Length - 1] == ' ')
            {
                SomethingChanged.Remove(SomethingChanged.Length - 1, 1);
            }
            return SomethingChanged.ToString();
        }
        /// <summary>
        /// Tells whether a space at this position should be skipped. While Columns is true the
        /// index is never read, so position 0 (which has no previous character) cannot reach the
        /// index-1 lookup.
        /// </summary>
        private bool TryReadFirst(string OnCommitted, int ShowModuleName, bool Columns)
        {
            if (Columns) return true;
            return OnCommitted[ShowModuleName - 1] == ' ';
        }
    }
    /// <summary>
    /// Turns a code between 1 and 255 into the one-character string that InsertedNode.ReadOperator
    /// maps it to; CSharpLanguage searches the same table in reverse.
    /// </summary>
    internal sealed class OAuthUtilities : TUnaryNumberFunction
    {
        internal OAuthUtilities(TParsedTokenKind ValueDouble, TFunctionAndCache FormsService) : base(ValueDouble, FormsService) { }
        protected override object MinusKey1(double StartYear, bool EditMode)
        {
            TFlxFormulaErrorValue ErrorValue;
            int ColWidths;
            // The number is converted to an int first, and a conversion failure returns the error
            // that ApplyInputType reports.
            if (!TParsedToken.ApplyInputType(StartYear, out ColWidths, out ErrorValue)) return ErrorValue;
            if (ColWidths < 1 || ColWidths > 255) return TFlxFormulaErrorValue.ErrValue;
            return InsertedNode.ReadOperator((byte)ColWidths).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
    /// <summary>
    /// Returns the text as it is.
    /// </summary>
    internal sealed class SimpleName : LineManager
    {
        internal SimpleName(TParsedTokenKind FastMod, TFunctionAndCache CreatedForm) : base(FastMod, CreatedForm) { }

        protected override object Substitute14(string NodeValue, bool ToolTip)
        {
            return NodeValue;
        }
    }
    internal sealed class CSharpLanguage : LineManager
    {
        internal CSharpLanguage(TParsedTokenKind NameCache, TFunctionAndCache TypeMap) : base(NameCache, TypeMap) { }
        protected override object Substitute14(string ContentMD5, bool StrokeText)
        {
            // Empty text is #VALUE!. Only the first byte of the encoded text is returned, in the
            // Windows ANSI code page that CHAR reads (the system's default is UTF-8 under Mono), and
            // a character the code page lacks is '?'.
            if (ContentMD5 == null || ContentMD5.Length <= 0) return TFlxFormulaErrorValue.ErrValue;
            // Scans all 256 byte values in order, so when several bytes map to the same character
            // the smallest one is returned.
            for (int b = 0; b < 256; b++) if (InsertedNode.ReadOperator((byte)b) == ContentMD5[0]) return (double)b;
            return (double)'?';
        }
    }
    /// <summary>
    /// Returns the Unicode code point of the first character. A surrogate pair is combined, so the
    /// pair for U+1F600 gives 128512 rather than the value of its high half.
    /// </summary>
    internal sealed class EllipseTool : LineManager
    {
        internal EllipseTool(TParsedTokenKind CompletionList, TFunctionAndCache AccessToken) : base(CompletionList, AccessToken) { }
        protected override object Substitute14(string FileSize, bool CurrentDomain)
        {
            if (FileSize == null || FileSize.Length <= 0) return TFlxFormulaErrorValue.ErrValue;
            return (double)char.ConvertToUtf32(FileSize, 0);
        }
    }
    /// <summary>
    /// Turns a Unicode code point into its string. Zero and values outside 0..0x10FFFF give
    /// #VALUE!, while surrogates, private-use code points and noncharacters give #N/A.
    /// </summary>
    internal sealed class StreamConsumer : TUnaryNumberFunction
    {
        internal StreamConsumer(TParsedTokenKind Forwarders, TFunctionAndCache ImExplicit) : base(Forwarders, ImExplicit) { }
        protected override object MinusKey1(double TablePrefix, bool TimeType)
        {
            // Zero is rejected separately from the range check that follows.
            if (TablePrefix == 0) return TFlxFormulaErrorValue.ErrValue;
            if (TablePrefix < 0 || TablePrefix > 0x10FFFF) return TFlxFormulaErrorValue.ErrValue;
            if (TablePrefix >= 0xD800 && TablePrefix <= 0xDFFF) return TFlxFormulaErrorValue.ErrNA;
            if (this.GeoNearAs(TablePrefix)) return TFlxFormulaErrorValue.ErrNA;
            if (this.AfterTestRun((long)TablePrefix)) return TFlxFormulaErrorValue.ErrNA;
            // A fractional value is truncated by the int cast, so 65.7 gives "A"; values above
            // 0xFFFF come back as a two-character surrogate pair.
            return char.ConvertFromUtf32((int)TablePrefix);
        }
        /// <summary>
        /// Detects Unicode noncharacters: the block U+FDD0..U+FDEF, and the last two code points of
        /// every plane, since masking with 0xFFFE matches both xFFFE and xFFFF (0x1FFFE and 0x1FFFF
        /// both return true).
        /// </summary>
        private bool AfterTestRun(long YieldToken)
        {
            if (YieldToken >= 0xFDD0 && YieldToken <= 0xFDEF) return true;
            if ((YieldToken & 0xFFFE) == 0xFFFE || (YieldToken & 0xFFFF) == 0xFFFF) return true;
            return false;
        }
        /// <summary>
        /// Detects the private-use areas: U+E000..U+F8FF in the basic plane and planes 15 and 16 up
        /// to their last usable code points.
        /// </summary>
        private bool GeoNearAs(double RegisterMap)
        {
            if (RegisterMap >= 0xE000 && RegisterMap <= 0xF8FF) return true;
            if (RegisterMap >= 0xF0000 && RegisterMap <= 0xFFFFD) return true;
            if (RegisterMap >= 0x100000 && RegisterMap <= 0x10FFFD) return true;
            return false;
        }
    }
    /// <summary>
    /// Replaces a span of text by position: it takes the original text, a 1-based start, a length
    /// and the new text, with exactly four arguments set in the constructor.
    /// </summary>
    internal sealed class ColumnMapper : TFunctionToken
    {
        internal ColumnMapper(TParsedTokenKind KnownTypeCode, TFunctionAndCache TotalAmount) : base(4, KnownTypeCode, TotalAmount) { }
        internal override object Evaluate(TParsedTokenList MobilePhone, TFormulaCellContext TheInt2, TRangeAggregator Yellow, TEvalState ListItemValue, TEvaluationId OfficeLocation)
        {
            // These defaults fix the types SetPinvokeMap casts to: slots 0 and 3 are strings and
            // slots 1 and 2 are ints, so the kinds passed next must line up with them.
            object[] ArgumentIndex = { string.Empty, 0, 0, string.Empty };
            return this.DeployElevated(MobilePhone, TheInt2, ListItemValue, OfficeLocation, this.FArgCount, ref ArgumentIndex, new TArrayArgKind[] { TArrayArgKind.HttpPortJson, TArrayArgKind.OVERRIDE, TArrayArgKind.OVERRIDE, TArrayArgKind.HttpPortJson }, false);
        }

        protected override object SetPinvokeMap(TFormulaCellContext IsThis, object[] MsgTypeId)
        {
            string OldText = (string)MsgTypeId[0];
            int StartPos = (int)MsgTypeId[1];
            int Len = (int)MsgTypeId[2];
            string NewText = (string)MsgTypeId[3];
            if (StartPos <= 0) return TFlxFormulaErrorValue.ErrValue;
            if (Len < 0) return TFlxFormulaErrorValue.ErrValue;
            // A start past the end keeps the whole original text, so the new text is appended.
            string First = StartPos - 1 < OldText.Length ? OldText.Substring(0, StartPos - 1) : OldText;
            // Worked example: "abcdef", start 3, length 2, "XY" gives First "ab" and Last "ef",
            // and the result is "abXYef". A span that reaches past the end leaves Last empty.
            string Last = StartPos - 1 + Len < OldText.Length ? OldText.Substring(StartPos - 1 + Len) : string.Empty;
            return First + NewText + Last;
        }
    }

    /// <summary>
    /// Substitutes text. With three arguments every occurrence of the search text is replaced; with
    /// a fourth, only the occurrence with that 1-based number is replaced.
    /// </summary>
    internal sealed class TimerMessage : TFunctionToken
    {
        internal TimerMessage(int IsUnmanaged, TParsedTokenKind TheBool1, TFunctionAndCache FindBy) : base(IsUnmanaged, TheBool1, FindBy) { }
        internal override object Evaluate(TParsedTokenList HasParameters, TFormulaCellContext ContextKey, TRangeAggregator UsingToken, TEvalState SpaRoom5, TEvaluationId ReadWindow)
        {
            int Sets = 0;
            object Object;
            string OldText;
            string SearchFor;
            string ReplaceWith;
            int Start;

            // The optional instance number is read before the three text arguments. It must
            // convert to an int greater than zero.
            if (this.FArgCount > 3)
            {
                Object = HasParameters.EvaluateNext(ContextKey, SpaRoom5, ReadWindow);
                if (Object is TFlxFormulaErrorValue) return Object;
                TFlxFormulaErrorValue Error;
                if (!TParsedToken.ApplyInputType(Object, out Sets, out Error)) return Error;
                if (Sets <= 0) return TFlxFormulaErrorValue.ErrValue;
            }

            Object = HasParameters.EvaluateNext(ContextKey, SpaRoom5, ReadWindow);
            if (Object is TFlxFormulaErrorValue) return Object;
            ReplaceWith = ReactiveList.ValueToText(Object);

            Object = HasParameters.EvaluateNext(ContextKey, SpaRoom5, ReadWindow);
            if (Object is TFlxFormulaErrorValue) return Object;
            SearchFor = ReactiveList.ValueToText(Object);

            Object = HasParameters.EvaluateNext(ContextKey, SpaRoom5, ReadWindow);
            if (Object is TFlxFormulaErrorValue) return Object;
            OldText = ReactiveList.ValueToText(Object);

            // Empty text to search for changes nothing (string.Replace would throw). With no instance
            // number, every occurrence is replaced.
            if (SearchFor.Length == 0) return OldText;
            if (this.FArgCount <= 3) return OldText.Replace(SearchFor, ReplaceWith);
            Start = -1;
            // Each search starts one character after the previous match, so matches can overlap:
            // in "aaa", occurrence 2 of "aa" is found at index 1, which gives "a" plus the
            // replacement.
            for (int i = 0; i < Sets; i++)
            {
                Start = OldText.IndexOf(SearchFor, Start + 1, StringComparison.Ordinal);
                // If there are fewer occurrences than the requested number, the text is returned
                // unchanged.
                if (Start < 0) return OldText;
            }
            if (Start >= 0)
            {
                return OldText.Substring(0, Start) + ReplaceWith + OldText.Substring(Start + SearchFor.Length);
            }
            else return OldText;
        }

    }

    /// <summary>
    /// Finds text inside text with an ordinal, case-sensitive search and returns the 1-based
    /// position of the match. The optional third argument gives the 1-based starting position and
    /// defaults to 1.
    /// </summary>
    internal sealed class MongoSymbol : TFunctionToken
    {
        internal MongoSymbol(int TestRegister, TParsedTokenKind PhotoId, TFunctionAndCache Gearboxratios) : base(TestRegister, PhotoId, Gearboxratios) { }

        internal override object Evaluate(TParsedTokenList PInvokeInfo, TFormulaCellContext InStream, TRangeAggregator ArgumentTypes, TEvalState Messaging, TEvaluationId ConferenceName)
        {
            int InitialPos;
            object Object;
            string WhereToSearch;
            string WhatToSearch;

            if (this.FArgCount > 2)
            {
                object InitialPosO = PInvokeInfo.EvaluateNext(InStream, Messaging, ConferenceName);
                if (InitialPosO is TFlxFormulaErrorValue) return InitialPosO;
                TFlxFormulaErrorValue Error;
                if (!TParsedToken.ApplyInputType(InitialPosO, out InitialPos, out Error)) return Error;
            }
            else InitialPos = 1;

            Object = PInvokeInfo.EvaluateNext(InStream, Messaging, ConferenceName);
            if (Object is TFlxFormulaErrorValue) return Object;
            // GetNamedValue is applied before the value is turned into text, for both the text
            // being searched and the text to find.
            WhereToSearch = ReactiveList.ValueToText(TParsedToken.GetNamedValue(Object));

            Object = PInvokeInfo.EvaluateNext(InStream, Messaging, ConferenceName);
            if (Object is TFlxFormulaErrorValue) return Object;
            WhatToSearch = ReactiveList.ValueToText(TParsedToken.GetNamedValue(Object));

            // Valid starts run from 1 to the length plus one, so searching an empty text from 1 is
            // allowed.
            if (InitialPos - 1 < 0 || InitialPos - 1 > WhereToSearch.Length) return TFlxFormulaErrorValue.ErrValue;
            // An empty search text matches at once and returns the starting position itself.
            if (WhatToSearch.Length == 0) return (double)InitialPos;

            // Worked example: "banana", "an", start 3 searches from index 2, finds index 3, and
            // returns 4.
            int Start = WhereToSearch.IndexOf(WhatToSearch, InitialPos - 1, StringComparison.Ordinal);
            if (Start >= 0) return (double)(Start + 1);
            else return TFlxFormulaErrorValue.ErrValue;
        }
    }

    /// <summary>
    /// Base for functions that also expose ParseResponse, which builds a string from a MemberCore
    /// and reports through its out flag whether it succeeded. MediaBubbling5 returns true for every
    /// subclass.
    /// </summary>
    internal abstract class ATransientMap : TFunctionToken
    {
        internal ATransientMap(int CacheControl, TParsedTokenKind IsFiltering, TFunctionAndCache LabelIndent) : base(CacheControl, IsFiltering, LabelIndent) { }
        public abstract string ParseResponse(MemberCore SyncingFolder, out bool ScheduledItems);
        internal override bool MediaBubbling5() { return true; }
    }

    internal sealed class Watcher : ATransientMap
    {
        internal Watcher(int UniversalTime, TParsedTokenKind EndDateTime, TFunctionAndCache LastStatus) : base(UniversalTime, EndDateTime, LastStatus) { }

        /// <summary>
        /// Merges the last BufferState quoted strings given by IsProcessing, which are the indexes
        /// Documentation-BufferState through Documentation-1. If every entry is quoted, the joined
        /// text is returned, BaseURI(BufferState) is called and JustAInt32 is set to true.
        /// </summary>
        static public string IsCongruent(int BufferState, Func<int, string> IsProcessing, int Documentation, Action<int> BaseURI, bool GrantType, out bool JustAInt32)
        {
            JustAInt32 = false;

            StringBuilder Output = new StringBuilder();
            for (int i = 0; i < BufferState; i++)
            {
                string LexValueStr = IsProcessing(Documentation - BufferState + i);
                // Each entry must be at least two characters long and both start and end with a
                // double quote. Only the outer quotes are stripped, so any quotes inside the entry
                // are kept as they are.
                if (LexValueStr.Length >= 2 && LexValueStr[0] == '\"' && LexValueStr[LexValueStr.Length - 1] == '\"') LexValueStr = LexValueStr.Substring(1, LexValueStr.Length - 2);
                else return "";
                Output.Append(LexValueStr);
            }
            BaseURI(BufferState);
            JustAInt32 = true;
            // For example, entries "ab" and "c", each wrapped in quotes, give "abc" wrapped in
            // quotes when GrantType is true, or bare abc when it is false.
            if (GrantType) return "\"" + Output.ToString() + "\"";
            else return Output.ToString();
        }

        public override string ParseResponse(MemberCore InnerSteps, out bool IsAbstract)
        {
            // Merges FArgCount entries from the MemberCore and always asks for the result to be
            // quoted.
            return Watcher.IsCongruent(this.FArgCount, InnerSteps.RegexRange, InnerSteps.InKeyword, InnerSteps.AbortCopyImpl, true, out IsAbstract);
        }

        internal override object Evaluate(TParsedTokenList IsGuid, TFormulaCellContext ThrowToken, TRangeAggregator BufferedEvents, TEvalState Border, TEvaluationId KeepFileOpen)
        {
            // Every argument is collected as text with an empty-string default, and SetPinvokeMap
            // joins the converted values in argument order.
            object[] PropertiesIndex = new object[this.FArgCount];
            TArrayArgKind[] Types = new TArrayArgKind[this.FArgCount];
            for (int i = 0; i < Types.Length; i++)
            {
                Types[i] = TArrayArgKind.HttpPortJson;
                PropertiesIndex[i] = string.Empty;
            }

            return this.DeployElevated(IsGuid, ThrowToken, Border, KeepFileOpen, this.FArgCount, ref PropertiesIndex, Types, false);
        }

        protected override object SetPinvokeMap(TFormulaCellContext ThreadCount, object[] PropertyMap)
        {
            StringBuilder Ret = new StringBuilder();

            for (int i = 0; i < PropertyMap.Length; i++)
            {
                Ret.Append(ReactiveList.ValueToText(PropertyMap[i]));
            }

            return Ret.ToString();
        }
    }

    /// <summary>
    /// Joins all its arguments in order, with nothing between them, in the same way as Watcher but
    /// without the quoted-string merge.
    /// </summary>
    internal sealed class FooCommand : TFunctionToken
    {
        internal FooCommand(int Orientation, TParsedTokenKind SecretType, TFunctionAndCache Inches) : base(Orientation, SecretType, Inches) { }
        internal override object Evaluate(TParsedTokenList Sender, TFormulaCellContext EmailValidator, TRangeAggregator CurLength, TEvalState AutoReload, TEvaluationId RatingsCount)
        {
            object[] Arguments = new object[this.FArgCount];
            TArrayArgKind[] Types = new TArrayArgKind[this.FArgCount];
            for (int i = 0; i < Types.Length; i++)
            {
                Types[i] = TArrayArgKind.HttpPortJson;
                Arguments[i] = string.Empty;
            }

            return this.DeployElevated(Sender, EmailValidator, AutoReload, RatingsCount, this.FArgCount, ref Arguments, Types, false);
        }

        protected override object SetPinvokeMap(TFormulaCellContext IsBackground, object[] CairoColor)
        {
            StringBuilder Ret = new StringBuilder();

            for (int i = 0; i < CairoColor.Length; i++)
            {
                Ret.Append(ReactiveList.ValueToText(CairoColor[i]));
            }

            return Ret.ToString();
        }
    }
    /// <summary>
    /// Joins arguments into one string. When CurrentEncoder is false, the first two arguments are
    /// the delimiter list and a flag for skipping empty pieces, and the text pieces follow them.
    /// When it is true, every argument is a piece and no delimiter is used.
    /// </summary>
    internal sealed class HostExpr : TFunctionToken
    {
        private readonly bool CurrentEncoder;
        internal HostExpr(int DBHost, TParsedTokenKind IsReplicaSet, TFunctionAndCache FirstRun, bool TakeCount) : base(DBHost, IsReplicaSet, FirstRun) { this.CurrentEncoder = TakeCount; }
        internal override object Evaluate(TParsedTokenList FirstName, TFormulaCellContext ParentNode, TRangeAggregator ReplyEmails, TEvalState CurrentSize, TEvaluationId IsCool)
        {
            // Starts from an empty delimiter list, which is the list used when CurrentEncoder is
            // true.
            string[] TableModelContext = ValidateResult.GetStringIndex<string>();
            bool UseOldNames = true;
            object[,] Object = null;

            bool Halt;
            // PullWrapped returns the list positions of the arguments. InDevelopment reads
            // argument i at index FArgCount-1-i, so the last stored position belongs to the first
            // argument.
            int[] Implements = this.PullWrapped(FirstName, out Halt);
            if (Halt) return TFlxFormulaErrorValue.ErrNA;

            // The current reading position is saved so that it can be restored once the pieces
            // have been read out of order.
            int ACCEEPT = FirstName.AssignTest();
            if (!this.CurrentEncoder)
            {
                if (Implements.Length < 3)
                {
                    return TFlxFormulaErrorValue.ErrNA;
                }
                else
                {
                    // This jumps to the second argument (the skip-empty flag). The delimiter
                    // argument is read right after it.
                    FirstName.FillProperties(Implements[Implements.Length - 2]);

                    UseOldNames = true;
                    // The flag may come back as a single bool in UseOldNames or as an array in
                    // Object. An array makes the result an array too, joined once per flag value.
                    object ArrayError = TParsedToken.ReplaceChar3(FirstName, ParentNode, CurrentSize, IsCool, ref UseOldNames, out Object);
                    if (ArrayError != null) return ArrayError;

                    TCellRef HeaderFile = null;
                    TCellRef HeaderFile2 = null;
                    object[,] TableOptions = null;

                    TFlxFormulaErrorValue Error = TParsedToken.GetStackValue(FirstName, ParentNode, CurrentSize, IsCool,
                        out HeaderFile, out HeaderFile2, out TableOptions, TFlxFormulaErrorValue.ErrValue, true, true, false);
                    if (Error != (TFlxFormulaErrorValue)255) return Error;

                    if (TableOptions != null)
                    {
                        TableModelContext = this.HashWith(TableOptions);
                    }
                    else
                    {
                        if (HeaderFile == null || HeaderFile2 == null) return TFlxFormulaErrorValue.ErrNA;
                        // Both corners of the delimiter range must have the same Defaulto value;
                        // otherwise the result is #REF!.
                        if (HeaderFile.Defaulto != HeaderFile2.Defaulto) return TFlxFormulaErrorValue.ErrRef;

                        TableModelContext = this.ReaderPeek(HeaderFile, HeaderFile2, CurrentSize, IsCool);
                    }
                }
            }

            if (Object == null)
            {
                // With a single flag, the result is one joined string.
                return this.InDevelopment(FirstName, ParentNode, CurrentSize, IsCool, TableModelContext, UseOldNames, Implements, ACCEEPT);
            }

            object[,] Ret = new object[Object.GetLength(0), Object.GetLength(1)];
            for (int i = 0; i < Object.GetLength(0); i++)
            {
                for (int j = 0; j < Object.GetLength(1); j++)
                {
                    if (Object[i, j] is TFlxFormulaErrorValue)
                    {
                        Ret[i, j] = Object[i, j];
                    }
                    else
                    {
                        bool CheckSheet;
                        // A flag cell that cannot be read as a bool gives #VALUE! in that cell
                        // only. Error cells are copied through unchanged.
                        if (!TParsedToken.UpdateSeats(Object[i, j], out CheckSheet))
                        {
                            Ret[i, j] = TFlxFormulaErrorValue.ErrValue;
                        }
                        else
                        {
                            Ret[i, j] = this.InDevelopment(FirstName, ParentNode, CurrentSize, IsCool, TableModelContext, CheckSheet, Implements, ACCEEPT);
                        }
                    }
                }
            }

            return Ret;
        }

        /// <summary>
        /// Evaluates each text piece and appends it to the result, placing a delimiter from
        /// PasswordHash between pieces. DoubleProperty says whether empty pieces are skipped. The
        /// reading position is restored to AttributeCount before returning a string or the length
        /// error.
        /// </summary>
        private object InDevelopment(TParsedTokenList Value2, TFormulaCellContext MessageHandler, TEvalState IsAsync, TEvaluationId EmailAddress, string[] SchemaProvider, bool DoubleProperty, int[] IsMasterResult, int AttributeCount)
        {
            UnixNewLine PasswordHash = new UnixNewLine(SchemaProvider, DoubleProperty);
            // Pieces start at argument 2 when the delimiter and flag arguments are present, and at
            // argument 0 otherwise.
            int StartIndex = this.CurrentEncoder ? 0 : 2;
            StringBuilder Ret = new StringBuilder();
            string StringVectorS = "";
            int LastLength = 0;
            for (int i = StartIndex; i < this.FArgCount; i++)
            {
                // The next separator is taken only after the output has grown, so a list of
                // separators moves on one step per piece actually written. When empty pieces
                // count, every piece after the first takes one.
                if (Ret.Length > LastLength || (!DoubleProperty && i > StartIndex))
                {
                    StringVectorS = PasswordHash.ResetsDefaults();
                    LastLength = Ret.Length;
                }
                // Moves the reader to argument i, so the pieces are read in argument order even
                // though their positions are stored in reverse.
                Value2.FillProperties(IsMasterResult[this.FArgCount - 1 - i]);
                object Object = Value2.EvaluateNextWith(MessageHandler, PasswordHash, IsAsync, EmailAddress);
                object[,] SubEval = Object as object[,];
                // An array result is passed to PasswordHash.Test1747Case2 before the error check
                // and the conversion to text.
                if (SubEval != null) Object = PasswordHash.Test1747Case2(SubEval);

                if (Object is TFlxFormulaErrorValue) return Object;
                string s = ReactiveList.ValueToText(Object);

                // Worked example with delimiter "," and pieces "a", "", "b": when skipping
                // empties, no delimiter is added before "" and the result is "a,b"; without
                // skipping, the result is "a,,b".
                if (Ret.Length > 0 && s.Length > 0 || !DoubleProperty)
                {
                    if (i > 0) Ret.Append(StringVectorS);
                }
                Ret.Append(s);
                // Pieces stop as soon as the joined text passes 32767 characters. The check after
                // the loop applies the same limit.
                if (Ret.Length > 32767) { Value2.FillProperties(AttributeCount); return TFlxFormulaErrorValue.ErrValue; }
            }


            Value2.FillProperties(AttributeCount);
            if (Ret.Length > 32767) return TFlxFormulaErrorValue.ErrValue;
            return Ret.ToString();
        }

        /// <summary>
        /// Reads every cell between the two corners into a flat array of text. The loop over
        /// FireMethod is the outermost and the loop over Scrollable is the innermost, and the array
        /// size is the product of the three spans.
        /// </summary>
        private string[] ReaderPeek(TCellRef DefaultLocator, TCellRef GetIsSpecified, TEvalState StreetNumber, TEvaluationId Advanced)
        {
            string[] TableModelContext = new string[(GetIsSpecified.Scrollable - DefaultLocator.Scrollable + 1) * (GetIsSpecified.GetterRole - DefaultLocator.GetterRole + 1) * (GetIsSpecified.FireMethod - DefaultLocator.FireMethod + 1)];
            int TableName = 0;

            for (int i = DefaultLocator.FireMethod; i <= GetIsSpecified.FireMethod; i++)
            {
                for (int j = DefaultLocator.GetterRole; j <= GetIsSpecified.GetterRole; j++)
                {
                    for (int k = DefaultLocator.Scrollable; k <= GetIsSpecified.Scrollable; k++)
                    {
                        TableModelContext[TableName] = ReactiveList.ValueToText(DefaultLocator.Defaulto.Adjust(i, j, k, -1, StreetNumber, Advanced));
                        TableName++;
                    }
                }
            }
            return TableModelContext;
        }

        /// <summary>
        /// Flattens a 2D array of values into text row by row, so element [i, j] goes to index
        /// i*columns+j.
        /// </summary>
        private string[] HashWith(object[,] LeftExpression)
        {
            string[] TableModelContext = new string[LeftExpression.GetLength(0) * LeftExpression.GetLength(1)];
            int TableName = 0;

            for (int i = 0; i < LeftExpression.GetLength(0); i++)
            {
                for (int j = 0; j < LeftExpression.GetLength(1); j++)
                {
                    TableModelContext[TableName] = ReactiveList.ValueToText(LeftExpression[i, j]);
                    TableName++;
                }
            }
            return TableModelContext;
        }

    }

    /// <summary>
    /// Compares two values as text with exact, case-sensitive string equality and returns a bool.
    /// </summary>
    internal sealed class PerfUtils : TFunctionToken
    {
        internal PerfUtils(TParsedTokenKind DownloadedPath, TFunctionAndCache ExternalTcpIp) : base(2, DownloadedPath, ExternalTcpIp) { }

        internal override object Evaluate(TParsedTokenList Nullreal, TFormulaCellContext Studio, TRangeAggregator ValueInt, TEvalState ApprovedScope, TEvaluationId LogToConsole)
        {
            object Object = Nullreal.EvaluateNext(Studio, ApprovedScope, LogToConsole);
            if (Object is TFlxFormulaErrorValue) return Object;

            object Object2 = Nullreal.EvaluateNext(Studio, ApprovedScope, LogToConsole);
            if (Object2 is TFlxFormulaErrorValue) return Object2;

            string s1 = ReactiveList.ValueToText(Object);
            // A bool is turned into the TRUE or FALSE token text from TFormulaMessages, so a
            // logical value equals text that is spelled the same as that token.
            if (Object is bool)
            {
                if ((bool)Object) s1 = TFormulaMessages.TokenString(TFormulaToken.fmTrue);
                else s1 = TFormulaMessages.TokenString(TFormulaToken.fmFalse);
            }
            string s2 = ReactiveList.ValueToText(Object2);
            if (Object2 is bool)
            {
                if ((bool)Object2) s2 = TFormulaMessages.TokenString(TFormulaToken.fmTrue);
                else s2 = TFormulaMessages.TokenString(TFormulaToken.fmFalse);
            }

            return s1 == s2;
        }
    }
    /// <summary>
    /// Repeats a text a given number of times. The count is read before the text, must convert to
    /// an int and must not be negative.
    /// </summary>
    internal sealed class OptionsDialog : TFunctionToken
    {
        internal OptionsDialog(TParsedTokenKind UserFlags, TFunctionAndCache OpenMethods) : base(2, UserFlags, OpenMethods) { }

        internal override object Evaluate(TParsedTokenList Closes, TFormulaCellContext WholeSalePrice, TRangeAggregator TabStrip, TEvalState PreComments, TEvaluationId Insertions)
        {
            object Object = Closes.EvaluateNext(WholeSalePrice, PreComments, Insertions);
            if (Object is TFlxFormulaErrorValue) return Object;
            TFlxFormulaErrorValue Error;
            int Times;
            if (!TParsedToken.ApplyInputType(Object, out Times, out Error)) return Error;
            if (Times < 0) return TFlxFormulaErrorValue.ErrValue;


            object Object2 = Closes.EvaluateNext(WholeSalePrice, PreComments, Insertions);
            if (Object2 is TFlxFormulaErrorValue) return Object2;

            string Contents = ReactiveList.ValueToText(Object2);
            // The product is computed as a long so that a large count cannot overflow int and slip
            // under the 32767-character limit; a count of 0 returns an empty string.
            if ((long)Contents.Length * Times > 32767) return TFlxFormulaErrorValue.ErrValue;
            System.Text.StringBuilder Ret = new System.Text.StringBuilder(Contents.Length * Times + 1);
            for (int i = 0; i < Times; i++) Ret.Append(Contents);
            return Ret.ToString();
        }
    }

    /// <summary>
    /// Formats a number as text with a given number of decimals (2 by default). An optional third
    /// argument, when true, leaves out the group separators.
    /// </summary>
    internal sealed class SeatTypeName : TFunctionToken
    {
        internal SeatTypeName(int DrawChart, TParsedTokenKind Squirrel, TFunctionAndCache ImagePathName) : base(DrawChart, Squirrel, ImagePathName) { }
        internal override object Evaluate(TParsedTokenList ImageFormats, TFormulaCellContext FormatVersion, TRangeAggregator FileID, TEvalState IDoWork, TEvaluationId AverageRating)
        {
            bool AlwaysComma = false;

            if (this.FArgCount > 2)
            {
                object ObjectAC = ImageFormats.EvaluateNext(FormatVersion, IDoWork, AverageRating);
                if (ObjectAC is TFlxFormulaErrorValue) return ObjectAC;
                if (!TParsedToken.UpdateSeats(ObjectAC, out AlwaysComma))
                    return TFlxFormulaErrorValue.ErrValue;
            }

            int Decimals = 2;
            if (this.FArgCount > 1)
            {
                object ObjectDec = ImageFormats.EvaluateNext(FormatVersion, IDoWork, AverageRating);
                if (ObjectDec is TFlxFormulaErrorValue) return ObjectDec;
                TFlxFormulaErrorValue Error;
                // Decimals may be negative. Only values above 127 are rejected.
                if (!TParsedToken.SpecTestSub(ObjectDec, out Decimals, out Error)) return Error;
            }
            if (Decimals > 127) return TFlxFormulaErrorValue.ErrValue;

            object Object = ImageFormats.EvaluateNext(FormatVersion, IDoWork, AverageRating);
            if (Object is TFlxFormulaErrorValue) return Object;

            double Number;
            // The value is converted to a double with TryHandleChar, which takes the workbook's
            // 1904 date setting into account.
            if (!TParsedToken.TryHandleChar(Object, out Number, FormatVersion.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

            // .NET format strings are used here with only 0 to 15 decimals; any decimals beyond 15
            // are added as literal zeros after formatting.
            int Decimals2 = Decimals;
            if (Decimals2 < 0) Decimals2 = 0;
            if (Decimals2 > 15) Decimals2 = 15;

            // Rounding uses the unclamped Decimals, so a negative count rounds to the left of the
            // decimal point before the clamped count of 0 is applied.
            Number = TParsedToken.GetComment(Number, Decimals);

            // "N" formats with the current culture's group separators and "F" formats without
            // them.
            string Precission = AlwaysComma ? "F" : "N";

            string Ret = Number.ToString(Precission + Decimals2.ToString(System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.CurrentCulture);

            // A negative value that rounds to zero can format as "-0", which is replaced with "0".
            if (Ret == "-0") Ret = "0";
            // For example, Decimals 17 formats with "N15" and then appends "00".
            if (Decimals > Decimals2) Ret += new string('0', Decimals - Decimals2);

            return Ret;
        }
    }

    /// <summary>
    /// Formats a number as currency text with the current culture. Decimals default to 2 and follow
    /// the same range and rounding rules as SeatTypeName.
    /// </summary>
    internal sealed class EmittedStream : TFunctionToken
    {
        internal EmittedStream(int RBraceToken, TParsedTokenKind IsUnrealized, TFunctionAndCache ThreadStack) : base(RBraceToken, IsUnrealized, ThreadStack) { }

        internal override object Evaluate(TParsedTokenList Object2, TFormulaCellContext EqualsSign, TRangeAggregator EmployerIds, TEvalState Fulltrack, TEvaluationId Restarted)
        {
            int Decimals = 2;
            if (this.FArgCount > 1)
            {
                object ObjectDec = Object2.EvaluateNext(EqualsSign, Fulltrack, Restarted);
                if (ObjectDec is TFlxFormulaErrorValue) return ObjectDec;
                TFlxFormulaErrorValue Error;
                if (!TParsedToken.SpecTestSub(ObjectDec, out Decimals, out Error)) return Error;
            }
            if (Decimals > 127) return TFlxFormulaErrorValue.ErrValue;

            object Object = Object2.EvaluateNext(EqualsSign, Fulltrack, Restarted);
            if (Object is TFlxFormulaErrorValue) return Object;

            double Number;
            if (!TParsedToken.TryHandleChar(Object, out Number, EqualsSign.Dates1904)) return TFlxFormulaErrorValue.ErrValue;



            int Decimals2 = Decimals;
            if (Decimals2 < 0) Decimals2 = 0;
            if (Decimals2 > 15) Decimals2 = 15;


            Number = TParsedToken.GetComment(Number, Decimals);

            // The current culture is cloned so that the change below affects only this call and
            // the clone can be modified.
            System.Globalization.CultureInfo nfi = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.CurrentCulture.Clone();
            if (FlxConsts.Definition == TExcelVersion.v97_2003)
            {
                // The negative currency pattern is overridden only when FlxConsts.Definition is
                // v97_2003.
                nfi.NumberFormat.CurrencyNegativePattern = 12;
            }
            string Ret = Number.ToString("C" + Decimals2.ToString(System.Globalization.CultureInfo.InvariantCulture), nfi);

            if (Decimals > Decimals2) Ret += new string('0', Decimals - Decimals2);


            return Ret;
        }
    }

    /// <summary>
    /// Removes every character below the space character, which covers the control characters 0 to
    /// 31; for example "a\tb" becomes "ab".
    /// </summary>
    internal sealed class PersonTwo : LineManager
    {
        internal PersonTwo(TParsedTokenKind AllNames, TFunctionAndCache UnderlyingList) : base(AllNames, UnderlyingList) { }
        protected override object Substitute14(string IsBound, bool Dashboard)
        {
            StringBuilder Ret = new StringBuilder(IsBound);
            // Going backwards keeps the remaining indexes valid after each removal.
            for (int i = IsBound.Length - 1; i >= 0; i--)
            {
                if (Ret[i] < ' ') Ret.Remove(i, 1);
            }
            return Ret.ToString();
        }
    }
    /// <summary>
    /// Finds text inside text without regard to case, using the current culture, and returns the
    /// 1-based position. Any argument given as an array makes the result an array, computed cell by
    /// cell.
    /// </summary>
    internal sealed class Topics : TFunctionToken
    {
        internal Topics(int IsAttribute, TParsedTokenKind KeyToken, TFunctionAndCache CardText) : base(IsAttribute, KeyToken, CardText) { }
        internal override object Evaluate(TParsedTokenList CursorPosition, TFormulaCellContext IsInCallback, TRangeAggregator BookPrice, TEvalState Statistics, TEvaluationId PreviousTool)
        {
            object[,] InitialPosO = null;
            object[,] WhereToSearchO = null;
            object[,] WhatToSearchO = null;

            int InitialPos = 0;
            if (this.FArgCount > 2)
            {
                // The optional start position is read first. Commands2 returns either a single int
                // in InitialPos or an array in InitialPosO.
                object ErrorObj = TParsedToken.Commands2(CursorPosition, IsInCallback, Statistics, PreviousTool, ref InitialPos, out InitialPosO);
                if (ErrorObj != null) return ErrorObj;
            }
            else
            {
                InitialPos = 1;
            }

            string WhereToSearch = string.Empty;
            object ErrorObj2 = TParsedToken.EndClearPages(CursorPosition, IsInCallback, Statistics, PreviousTool, ref WhereToSearch, out WhereToSearchO);
            if (ErrorObj2 != null) return ErrorObj2;

            string WhatToSearch = string.Empty;
            ErrorObj2 = TParsedToken.EndClearPages(CursorPosition, IsInCallback, Statistics, PreviousTool, ref WhatToSearch, out WhatToSearchO);
            if (ErrorObj2 != null) return ErrorObj2;

            if (InitialPosO != null || WhereToSearchO != null || WhatToSearchO != null)
            {
                //Do Vector
                object[,] Ret;
                // Populate makes the result array from the argument arrays and the single values.
                // A single value is used for every cell.
                TParsedToken.Populate(ref InitialPosO, ref WhereToSearchO, ref WhatToSearchO, InitialPos, WhereToSearch, WhatToSearch, out Ret);

                for (int i = 0; i < Ret.GetLength(0); i++)
                {
                    for (int j = 0; j < Ret.GetLength(1); j++)
                    {
                        // A cell gets a result only when its start, search text and text to find
                        // are all read successfully for that cell; otherwise the cell keeps what
                        // the helpers left in Ret.
                        if (TParsedToken.RemovePair(ref Ret, ref InitialPosO, i, j, out InitialPos)
                            && TParsedToken.ResolveCref(ref Ret, ref WhereToSearchO, i, j, out WhereToSearch)
                            && TParsedToken.ResolveCref(ref Ret, ref WhatToSearchO, i, j, out WhatToSearch))
                            Ret[i, j] = FatalTest(WhatToSearch, WhereToSearch, InitialPos);
                    }
                }
                return TParsedToken.SetFullName(Ret);
            }
            else
            {
                return FatalTest(WhatToSearch, WhereToSearch, InitialPos);
            }
        }

        /// <summary>
        /// Checks the start in the same way as MongoSymbol: from 1 to the length plus one, with an
        /// empty search text returning the start. ExportSym.IsSatisfiedBy does the search from the
        /// 0-based start without regard to case.
        /// </summary>
        private static object FatalTest(string LogEvent, string MinRange, int SequenceNumber)
        {
            if (SequenceNumber - 1 < 0 || SequenceNumber - 1 > MinRange.Length) return TFlxFormulaErrorValue.ErrValue;
            if (LogEvent.Length == 0) return (double)SequenceNumber;
            int Start = ExportSym.IsSatisfiedBy(LogEvent, MinRange, SequenceNumber - 1, StringComparison.CurrentCultureIgnoreCase);
            if (Start >= 0) return (double)(Start + 1);
            else return TFlxFormulaErrorValue.ErrValue;
        }
    }
}
