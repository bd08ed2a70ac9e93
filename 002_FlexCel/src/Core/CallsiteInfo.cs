/*
 * Pairs an optional name with a LogEnabler and caches one double computed from it, keyed by a
 * Guid. BeginChange fills the cache through Compiler.TestMoveTo. EchoTableEntry, DetectLoops and
 * IsUnfixed read through that cache, rescale the value and divide by 12700. GetCodeBlocks stores a
 * value directly, and ODataStyleUrl builds a copy against a MapperRegistry, looking the name up
 * first.
 */
#nullable disable
using System;
using System.Globalization;

namespace FlexCel.Core
{
    internal class CallsiteInfo
    {
        internal string LoginName;
        internal LogEnabler Compiler;
        internal double DayOfMonth;
        internal Guid IsForced;

        internal CallsiteInfo(string CorAppDomain2, LogEnabler PasswordHash)
        {
            LoginName = CorAppDomain2;
            Compiler = PasswordHash;
        }

        internal double BeginChange(int Payload, TDrawingRelativeRect ParentFolder, Guid OpenWindows)
        {
            // The cache is keyed only by the Guid: Payload and ParentFolder are ignored on a hit,
            // so a caller that changes the rectangle must pass a new Guid to get a fresh value.
            if (IsForced == OpenWindows) return DayOfMonth;

            DayOfMonth = Compiler.TestMoveTo(Payload, ParentFolder, OpenWindows);
            IsForced = OpenWindows;
            return DayOfMonth;
        }

        internal double EchoTableEntry(TDrawingRelativeRect HasOverrides, Guid HttpGone, double RemovalLength, double BaseDirectory)
        {
            double Result = BeginChange(0, HasOverrides, HttpGone);
            // Example: cached 25400, BaseDirectory 2 and RemovalLength 4 give 12700, returned as
            // 1. A zero RemovalLength skips the scaling.
            if (RemovalLength != 0) Result = BaseDirectory * Result / RemovalLength;
            return Result / 12700.0;
        }

        internal double DetectLoops(TDrawingRelativeRect MemberFinder, Guid IsComplete, double SpaManiPedi)
        {
            double Result = BeginChange(0, MemberFinder, IsComplete);
            if (SpaManiPedi != 0) Result = MemberFinder.Width * Result / SpaManiPedi;
            // Left 12700, Width 25400, cached 500 and SpaManiPedi 1000 give 12700 + 12700,
            // returned as 2. IsUnfixed does the same with Top and Height.
            return (MemberFinder.Left + Result) / 12700.0;
        }

        internal double IsUnfixed(TDrawingRelativeRect TestServer, Guid ThreadLocks, double Dialogs)
        {
            double Result = BeginChange(0, TestServer, ThreadLocks);
            if (Dialogs != 0) Result = TestServer.Height * Result / Dialogs;
            return (TestServer.Top + Result) / 12700.0;
        }

        internal string DoAsserts()
        {
            if (LoginName != null) return LoginName;
            // Calls TestMoveTo directly with an empty rectangle, so the cache is left untouched,
            // and formats the result with the invariant culture.
            return Convert.ToString(Compiler.TestMoveTo(0, new TDrawingRelativeRect(0, 0, 0, 0), Guid.NewGuid()), CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return "[" + LoginName + ": (" + Compiler.ToString() + ")] ";
        }

        public override bool Equals(object ActiveDocument)
        {
            CallsiteInfo TSource = ActiveDocument as CallsiteInfo;
            if (TSource == null) return false;

            if (!object.Equals(LoginName, TSource.LoginName)) return false;
            if (!object.Equals(Compiler, TSource.Compiler)) return false;
            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public CallsiteInfo ODataStyleUrl(MapperRegistry SymbolStream)
        {
            CallsiteInfo r;
            if (LoginName != null && SymbolStream.TestBadInsert(LoginName, false, out r)) return r;
            // The new instance gets only the name and the converted LogEnabler; its cached value
            // and Guid start unset.
            return new CallsiteInfo(LoginName, Compiler == null ? null : Compiler.AddKeyAndValue(SymbolStream));
        }

        public void GetCodeBlocks(Guid ILRanges, double Collections)
        {
            IsForced = ILRanges;
            DayOfMonth = Collections;
        }
    }
}
