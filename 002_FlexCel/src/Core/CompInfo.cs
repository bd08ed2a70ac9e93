/*
 * Supplies typed value matchers and boolean conditions for the formula engine. Each SpecBaseBase
 * subclass holds one constant (a bool, double, error value or string) and answers two questions
 * about a candidate object. SetGitConfig writes an ordering into its ref argument and returns
 * whether the candidate could be ordered at all. ReadToEnd reports whether the candidate equals
 * the constant. The EventField subclasses answer ExitProcess either with a fixed false, or by
 * evaluating a stored token list in a reused context whose Committed2 is reset on every call.
 */
using System;

namespace FlexCel.Core
{
    internal abstract class Entity
    {
        /// <summary>
        /// Implementers decide a bool from a workbook, evaluation state, evaluation id and two
        /// integers.
        /// </summary>
        internal abstract bool ExitProcess(ExcelFile EmployeeId, TEvalState IsLoaded, TEvaluationId WebSiteName, int RequestLimit, int HalfAnHour);
    }

    internal class ReadEventsBody : SpecBaseBase
    {
        private readonly bool CatchScope;
        internal ReadEventsBody(RelationType ImageUrl, int NoOptimization, bool CurLength) : base(ImageUrl, NoOptimization)
        {
            this.CatchScope = CurLength;
        }
        /// <summary>
        /// Only a bool candidate is ordered, and false sorts before true. With the stored value
        /// false and the candidate true, HasAutoIncPK becomes negative. Any other type leaves
        /// HasAutoIncPK untouched and returns false.
        /// </summary>
        internal override bool SetGitConfig(object CounterName, ref int HasAutoIncPK)
        {
            if (CounterName is bool b)
            {
                HasAutoIncPK = CatchScope.CompareTo(b);
                return true;
            }
            return false;
        }
        internal override bool ReadToEnd(object AreChanged)
        {
            return AreChanged is bool b && this.CatchScope.CompareTo(b) == 0;
        }
    }

    internal class SecureData : SpecBaseBase
    {
        private readonly double LineEndingMode;
        internal SecureData(RelationType FieldProps, int IsInMemory, double CounterHelp) : base(FieldProps, IsInMemory)
        {
            this.LineEndingMode = CounterHelp;
        }
        internal override bool SetGitConfig(object VimBufferData, ref int InToken)
        {
            if (VimBufferData is double d)
            {
                InToken = this.LineEndingMode.CompareTo(d);
                return true;
            }
            return false;
        }
        internal override bool ReadToEnd(object IsBsonArray)
        {
            // A double candidate must match exactly, and a double that differs returns false
            // without taking the text path. Any other value, such as the string "3", is turned
            // into text and parsed with the current culture. It matches when the parsed number
            // equals the stored one, and a failed parse means no match.
            if (IsBsonArray is double b)
            {
                if (b == this.LineEndingMode) return true;
            }
            else
            {
                double Uri = 0; if (BaseType.TryParseNumber(ReactiveList.ValueToText(IsBsonArray), System.Globalization.CultureInfo.CurrentCulture, out Uri) && Uri == this.LineEndingMode) return true;
            }
            return false;
        }
    }

    internal class AlphaFunction : SpecBaseBase
    {
        private readonly TFlxFormulaErrorValue TransStart;
        internal AlphaFunction(RelationType RelevantFormat, int AddressFamily, TFlxFormulaErrorValue DateOfBirth) : base(RelevantFormat, AddressFamily)
        {
            this.TransStart = DateOfBirth;
        }
        internal override bool SetGitConfig(object IsDoubleColon, ref int CustomerÆøå)
        {
            if (IsDoubleColon is TFlxFormulaErrorValue s)
            {
                // Error values are ordered by their integer codes, so the order follows the enum's
                // numeric values rather than their display text.
                CustomerÆøå = ((int)this.TransStart).CompareTo((int)s);
                return true;
            }
            return false;
        }
        internal override bool ReadToEnd(object UpdateDelay)
        {
            if (UpdateDelay is TFlxFormulaErrorValue e && e == this.TransStart) return true;
            return false;
        }
    }

    internal class ParserLocation : SpecBaseBase
    {
        private readonly string Layout;
        internal ParserLocation(RelationType References, int ShowNext, string Palette) : base(References, ShowNext)
        {
            this.Layout = Palette;
        }
        internal override bool SetGitConfig(object LoadedJobs, ref int IndentLevel)
        {
            if (LoadedJobs is string Nick)
            {
                // Ordering accepts only strings and uses culture-aware, case-insensitive
                // comparison. Equality in ReadToEnd turns any value into text and compares
                // ordinally, ignoring case. A number can therefore equal the stored string while
                // still not being orderable against it.
                IndentLevel = string.Compare(this.Layout, Nick, System.StringComparison.CurrentCultureIgnoreCase);
                return true;
            }
            return false;
        }
        internal override bool ReadToEnd(object BindableWidth)
        {
            return string.Equals(ReactiveList.ValueToText(BindableWidth), this.Layout, System.StringComparison.OrdinalIgnoreCase);
        }
    }

    internal class CaptureNetwork : SpecBaseBase
    {
        private readonly string Constant;
        private readonly bool Smiley;
        private readonly bool MessageLength;
        internal CaptureNetwork(RelationType Visitor, int MaxBatchSize, string Cookie, bool PauseRequested) : base(Visitor, MaxBatchSize)
        {
            this.Constant = Cookie;
            // AppendType is evaluated once for the pattern, and both matching methods reuse the
            // result for every candidate.
            this.Smiley = TParsedToken.AppendType(Cookie);
            this.MessageLength = PauseRequested;
        }
        internal override bool SetGitConfig(object IntoIdentifier, ref int ResultUrl)
        {
            // When the pattern is empty and Smiley is false, ordering is refused with -1 before
            // the candidate's type is even checked.
            if (string.IsNullOrEmpty(this.Constant) && !this.Smiley) { ResultUrl = -1; return false; }

            if (IntoIdentifier is string Nick)
            {
                ResultUrl = string.Compare(this.Constant, Nick, System.StringComparison.CurrentCultureIgnoreCase);
                return true;
            }
            return false;
        }
        internal override bool ReadToEnd(object SecondOne)
        {
            // A null candidate never matches when MessageLength is set. Otherwise it matches only
            // an empty pattern whose Smiley flag is false.
            if (SecondOne == null) { if (this.MessageLength) return false; return string.IsNullOrEmpty(this.Constant) && !this.Smiley; }
            if (SecondOne is string Nick)
            {
                // The pattern is passed twice, together with Smiley. A candidate matches only when
                // GetResource returns 0 and reports the error code 255.
                int x = TParsedToken.GetResource(Nick, this.Constant, this.Constant, this.Smiley, true, false, out var error);
                return error == (TFlxFormulaErrorValue)255 && x == 0;
            }
            return false;
        }
        /// <summary>
        /// TestIsPixel is the exact negation of ReadToEnd, so a null candidate with MessageLength
        /// set passes here.
        /// </summary>
        internal override bool TestIsPixel(object OkCommand) { return !ReadToEnd(OkCommand); }
    }

    internal class DockGroupType : EventField
    {
        internal override bool ExitProcess(ExcelFile ControlWorkQ, TEvalState SnapshotTime, TEvaluationId NewReference, int LastMessage, int IsComplex)
        {
            // The result is always false, whatever the arguments.
            return false;
        }
    }

    internal sealed class Scenarios : EventField
    {
        private readonly TParsedTokenList Definition;
        private readonly TFormulaCellContext MinRevision;
        private readonly int Remote;
        internal Scenarios(TParsedTokenList Attendance, ExcelFile AsDateTime, int LogOnProvider, SuperKlass AddedItems, int EventMinute)
        {
            Definition = Attendance;
            // The context is built once from the workbook, LogOnProvider and four members of
            // AddedItems, with the remaining values fixed at 0, 0 and false. Every ExitProcess
            // call on this instance mutates and reuses it.
            MinRevision = new TFormulaCellContext(AsDateTime, LogOnProvider, AddedItems.ColumnBucket, AddedItems.Initialized, AddedItems.CacheControl, AddedItems.TokenCache, 0, 0, false);
            // ExitProcess subtracts this value. With EventMinute 4 and SelectionPath 12,
            // Committed2 becomes 12 - 5 = 7.
            Remote = EventMinute + 1;
        }
        internal override bool ExitProcess(ExcelFile Streams, TEvalState ConnectionId, TEvaluationId TheProperty, int ShowError, int SelectionPath)
        {
            MinRevision.Committed2 = SelectionPath - Remote;
            // The token list is evaluated in the updated context and its result is converted by
            // UpdateSeats. If that conversion fails, the condition is false rather than an error.
            if (TParsedToken.UpdateSeats(Definition.Primitives2(MinRevision, ConnectionId, TheProperty), out bool TemplateInfo)) return TemplateInfo; return false;
        }
    }

    internal class UacHelper : BaseAuto
    {
        /// <summary>
        /// Finders and CsrfHookName start at 0, and CommonShPaths starts as true.
        /// </summary>
        internal double Finders, CsrfHookName; internal bool CommonShPaths = true;
    }
}
