/*
 * Parses a number-format text into at most four sections split by semicolons and, for a given
 * value, picks which section applies. The constructor scans the text once with MatchLdloc. That
 * scan stores each section's text, and the position of any bracketed comparison, in Protocol, and
 * the section count in Emit1StreamId. EnsureInit then sets the Initial flags, or moves a section
 * that passes the '@' check into slot 3. IfPost is the per-value entry point: GetLines3 tests each
 * section's condition through SkipEOL and AttachTokens, and falls back to TogglePause's sign-based
 * choice when none holds. All number parsing uses the culture given to the constructor.
 */
using System;
using System.Linq;
using System.Globalization;

namespace FlexCel.Core
{
    internal class PricingService
    {
        /// <summary>
        /// The raw format text; when it is null nothing is parsed and the section count stays at
        /// zero.
        /// </summary>
        internal string IsSynthetic;

        /// <summary>
        /// One entry per section slot: ColumnEntryId holds the section text, null for an empty
        /// section, and NetFxNotFound holds the index just after its '[' condition, or zero when it
        /// has none.
        /// </summary>
        internal ResolveFlags[] Protocol;
        /// <summary>
        /// Number of sections found, from 0 to 4; EnsureInit forces it to 4 when it moves a section
        /// into slot 3, and the loops and thresholds in GetLines3 and TogglePause depend on it.
        /// </summary>
        internal int Emit1StreamId;

        /// <summary>
        /// Per-slot flags set by EnsureInit; TogglePause avoids slots 1 to 3 when their flag is
        /// false, and IfPost reports TestClient true for a chosen slot whose flag is false.
        /// </summary>
        internal bool[] Initial;

        internal PricingService(CultureInfo DefaultCharset, string ResolutionUsec)
        {
            IsSynthetic = ResolutionUsec;
            // Both arrays are always sized 4 so that slot 3 exists even for shorter formats, since
            // EnsureInit can move a section there.
            Protocol = new ResolveFlags[4];
            Initial = new bool[4];

            // Must be assigned before MatchLdloc runs, because the parse passes it on to SkipEOL
            // to read condition numbers.
            StartLineKey = DefaultCharset;

            // With a null format IfPost always returns an empty string with Progress false:
            // GetLines3 then yields slot 0, and 0 is not below a count of zero.
            if (IsSynthetic != null)
                MatchLdloc(StartLineKey);
        }

        /// <summary>
        /// True when there are four sections and the fourth is not exactly "@", or when there is
        /// exactly one section, non-empty and other than "@", that passes the same
        /// ServiceElement.Unmap2 check that EnsureInit uses.
        /// </summary>
        internal bool Unassign()
        {
            if (Emit1StreamId >= 4 && Protocol[3].ColumnEntryId != "@") return true;
            if (Emit1StreamId == 1 && Protocol[0].ColumnEntryId != null && Protocol[0].ColumnEntryId != "@" && ServiceElement.Unmap2(Protocol[0].ColumnEntryId, '@')) return true;
            return false;
        }

        #region Private Methods
        /// <summary>
        /// One left-to-right pass. Text inside double quotes is skipped, and '*', '_' and '\' each
        /// skip themselves plus the next character, so a ';' or '[' after them neither splits a
        /// section nor starts a condition. Example: 0;\;x gives the two sections "0" and "\;x".
        /// </summary>
        private void MatchLdloc(CultureInfo KeepTemp)
        {
            bool IsInGroup = false;
            int ServiceIndex = 0;
            int SPos = 0;
            int i = 0;

            while (i < IsSynthetic.Length)
            {
                // The opening quote switches skipping on and is itself skipped; the closing quote
                // switches it off and then falls through as an ordinary character.
                if (IsSynthetic[i] == '"') IsInGroup = !IsInGroup;
                if (IsInGroup)
                {
                    i++;
                    continue;
                }

                if (IsSynthetic[i] == '*')
                {
                    i += 2;
                    continue;
                }

                if (IsSynthetic[i] == '_')
                {
                    i += 2;
                    continue;
                }

                if (IsSynthetic[i] == '\\')
                {
                    i += 2;
                    continue;
                }

                if (IsSynthetic[i] == '[') //detect color or condition
                {
                    // A condition is recorded only if SkipEOL can parse it, evaluated here against
                    // 0; the loop body runs at most once, acting as an if. Brackets that hold no
                    // '=', '<' or '>' comparison are just skipped, and a later condition in the
                    // same section overwrites an earlier one.
                    bool Dummy, LEGREATEREQUAL, GTEQUAL;
                    while (SkipEOL(KeepTemp, i + 1, 0, out Dummy, out GTEQUAL, out LEGREATEREQUAL))
                    {
                        Protocol[ServiceIndex].NetFxNotFound = i + 1;
                        break;
                    }

                    while (!(i >= IsSynthetic.Length || IsSynthetic[i] == ']')) i++;
                    // Steps past the ']'; when there is no ']' this leaves i one past the end of
                    // the text, which GetVirtualPath later clamps.
                    i++;
                    continue;
                }

                if (IsSynthetic[i] == ';')
                {
                    // An empty section, as between two adjacent ';', leaves ColumnEntryId null but
                    // still counts.
                    if (i > SPos) Protocol[ServiceIndex].ColumnEntryId = GetVirtualPath(IsSynthetic, SPos, i - SPos);
                    ServiceIndex++;
                    Emit1StreamId = ServiceIndex;
                    // The fourth ';' ends parsing: in a;b;c;d;e the text e is never stored and the
                    // count stays at 4.
                    if (ServiceIndex >= Protocol.Length)
                    {
                        EnsureInit();
                        return;
                    }
                    SPos = i + 1;
                }
                i++;
            }
            // Stores the last section; i can be Length+1 here after an escape or unclosed bracket
            // at the very end, so the length relies on GetVirtualPath's clamp. A trailing ';'
            // still counts one more section, left null: "a;" gives a count of 2.
            if (i > SPos) Protocol[ServiceIndex].ColumnEntryId = GetVirtualPath(IsSynthetic, SPos, i - SPos);
            ServiceIndex++;
            Emit1StreamId = ServiceIndex;
            EnsureInit();
        }

        /// <summary>
        /// Substring that cuts a length running past the end down to the rest of the string, since
        /// MatchLdloc can overshoot the end by one.
        /// </summary>
        private string GetVirtualPath(string TraceLevel, int Deselect, int Placement)
        {
            if (Deselect + Placement > TraceLevel.Length)
                return TraceLevel.Substring(Deselect);
            return TraceLevel.Substring(Deselect, Placement);
        }

        /// <summary>
        /// Looks at the first three sections in order. The first whose text passes
        /// ServiceElement.Unmap2 with '@' is copied to slot 3; it and the slots after it up to slot
        /// 2 are cleared, and the count becomes 4. Sections before it keep Initial true. Without a
        /// match, every parsed slot below 3 gets Initial true.
        /// </summary>
        private void EnsureInit()
        {
            for (int i = 0; i < Emit1StreamId; i++)
            {
                // Slot 3 is never flagged by this loop; it gets Initial only through the move
                // below.
                if (i >= 3) break;
                if (Protocol[i].ColumnEntryId != null && ServiceElement.Unmap2(Protocol[i].ColumnEntryId, '@'))
                {
                    Protocol[3] = Protocol[i];
                    Initial[3] = true; //prevents format from appearing (Initial means it should not appear).
                    for (int j = i; j < 3; j++)
                    {
                        Initial[j] = false;
                        Protocol[j] = default(ResolveFlags);
                    }
                    Emit1StreamId = 4;
                    return;
                }
                Initial[i] = true;
            }
        }

        /// <summary>
        /// Returns the text of the section chosen for the value. It returns empty with Progress
        /// false when no section applies, and empty with Progress true when the chosen section has
        /// no text. ModuleCompiled is passed through from GetLines3.
        /// </summary>
        internal string IfPost(double LastMessage, out bool Progress, out bool ModuleCompiled, out bool TestClient)
        {
            Progress = true;
            int i = GetLines3(StartLineKey, LastMessage, out ModuleCompiled);
            // TestClient is true when the chosen slot's Initial flag is false.
            TestClient = i >= Initial.Length || !Initial[i];
            // GetLines3 can return Emit1StreamId + 1, which is at most 5 and past the 4-entry
            // arrays. Initial[i] is read only when i is inside the array.
            if (i >= Emit1StreamId)
            {
                Progress = false;
                return String.Empty;
            }
            if (Protocol[i].ColumnEntryId == null) return String.Empty;
            return Protocol[i].ColumnEntryId;
        }

        /// <summary>
        /// Sections with a condition are tested in order, and the first that holds wins, with
        /// EventBus taken from RemoveSuffix. A parsed but false condition still fills its
        /// Subscription slot; a missing or unparseable one leaves it null, and TogglePause then
        /// picks by sign. If that pick carries a condition, that condition has already failed, so
        /// Emit1StreamId + 1 signals that no section applies.
        /// </summary>
        private int GetLines3(CultureInfo Events, double IsImportant, out bool EventBus)
        {
            
            //Contains true if we were able to evaluate the condition.
            //False if there was a type error.
            //True By default if it is the "otherwise" Condition.
            EffectsActions[] Subscription = new EffectsActions[4]; 

            for (int i = 0; i < Emit1StreamId; i++)
            {
             
                //1) Determine if each condition is true.
                if (Protocol[i].NetFxNotFound <= 0) continue;
                bool Dummy, GTEQUAL, LEGREATEREQUAL;
                if (SkipEOL(Events, Protocol[i].NetFxNotFound, IsImportant, out Dummy, out GTEQUAL, out LEGREATEREQUAL))
                {
                    // Recorded even when the condition is false, so TogglePause treats this
                    // section as conditioned rather than as a plain sign section.
                    Subscription[i] = new EffectsActions(GTEQUAL, LEGREATEREQUAL, !Dummy);
                    if (Dummy)
                    {
                        EventBus = RemoveSuffix(Subscription, Emit1StreamId, i, IsImportant);
                        return i;
                    }
                }
                
            }

            //Actually, unless the format is assuming a hidden "otherwise" > 0 condition, something is not working and we can totally ignore results.
            //but we'll try to handle it better.
            int Chosen = -1;
            EventBus = TogglePause(Subscription, Initial, Emit1StreamId, ref Chosen, IsImportant);
            // Example: [>0]a;[<0]b with value 0, where EnsureInit found no '@' section. Both
            // conditions fail, TogglePause picks slot 2, whose Initial flag is false, so the
            // choice falls back to 0. Slot 0 has a condition, so 3 is returned and IfPost reports
            // no section.
            if (Protocol[Chosen].NetFxNotFound > 0) return Emit1StreamId + 1;
            return Chosen;
        }

        /// <summary>
        /// A null entry means that section has no usable condition and acts as a sign section. Slot
        /// 0 takes positive values, zero when there are at most two sections, and everything when
        /// there is one. Slot 1 takes negatives, or everything when there are at most two sections,
        /// but only if its Initial flag is set. Otherwise slot 2, or 3 when slot 2 is conditioned,
        /// falls back to 0 if that slot's flag is false. Example: 0;-0;z gives slot 1 for -5 and
        /// slot 2 for 0.
        /// </summary>
        private static bool TogglePause(EffectsActions[] IsInUpdate, bool[] CompensationId, int Evaluating, ref int JobKey, double IfNoneMatch)
        {
            if (IsInUpdate[0] == null)
            {
                if (IfNoneMatch > 0 || Evaluating <= 1 || (IfNoneMatch == 0 && Evaluating <= 2))
                {
                    JobKey = 0;
                    return false;
                }
            }
            if (IsInUpdate[1] == null)
            {
                if (IfNoneMatch < 0 || Evaluating <= 2)
                {
                    if (CompensationId[1])
                    {
                        JobKey = 1;
                        // False only when there are two sections, slot 0 is conditioned and its
                        // result is not KeyMap.
                        return (Evaluating != 2 || IsInUpdate[0] == null || IsInUpdate[0].KeyMap);
                    }
                }
            }
            if (IsInUpdate[2] == null)
            {
                JobKey = 2;
            }
            else
            {
                JobKey = 3;
            }
            if (!CompensationId[JobKey]) JobKey = 0;
            return false;
        }

        /// <summary>
        /// If the matched section has a result, its SafeBStrArray is returned. Otherwise true only
        /// when exactly one result and at most one null appear among the sections, and that one
        /// result is KeyMap.
        /// </summary>
        private static bool RemoveSuffix(EffectsActions[] CurrentSize, int EncodedMacKey, int SmtpUserName, double Footer)
        {
            if (CurrentSize[SmtpUserName] != null)
                return CurrentSize[SmtpUserName].SafeBStrArray;

            int NotNullCount = 0;
            int NullCount = 0;
            EffectsActions NotNull = null;
            for (int i = 0; i < EncodedMacKey; i++)
            {
                if (CurrentSize[i] != null)
                {
                    NotNullCount++;
                    if (NotNullCount > 1) return false;
                    NotNull = CurrentSize[i];
                }
                else
                {
                    NullCount++;
                    if (NullCount > 1) return false;
                }
            }

            return NotNull != null && NotNull.KeyMap;
        }

        /// <summary>
        /// Distance from TypeExpression to the next IsVirtualCall, usable as a Substring length;
        /// when nothing is found, IndexOf's -1 makes it negative. Example: "[&gt;=10]x" searched
        /// for "]" from 3 gives 5 - 3 = 2.
        /// </summary>
        private static int MediaBubbling5(string IsVirtualCall, string Mapped3, int TypeExpression)
        {
            return Mapped3.IndexOf(IsVirtualCall, TypeExpression, StringComparison.Ordinal) - TypeExpression;
        }

        /// <summary>
        /// Parses the text between LocalIndex and the next ']' with BaseType.TryParseNumber in the
        /// given culture. IndentEnumBody is true with a result of 0 when there is no ']', and
        /// otherwise true exactly when parsing fails.
        /// </summary>
        private static double AttachTokens(CultureInfo Transport, string HasLoadError, int LocalIndex, out bool IndentEnumBody)
        {
            IndentEnumBody = true;
            int EndBracket = MediaBubbling5("]", HasLoadError, LocalIndex);
            if (EndBracket < 0) return 0;
            string Condition = HasLoadError.Substring(LocalIndex, EndBracket);

            double Value = 0;
            IndentEnumBody = !BaseType.TryParseNumber(Condition, Transport, out Value);
            return Value;
        }

        /// <summary>
        /// Reads the comparison that starts at LineNumbers, just past a '[', and compares HadErrors
        /// with its number; it returns whether the comparison could be parsed, and LogOnType
        /// receives the comparison's outcome. The two-character operators are tested before plain
        /// '&lt;' and '&gt;', whose number starts one character earlier. CurrentNode and SchedName
        /// depend only on the operator and bound: [&lt;=0] sets both true, [&gt;5] both false.
        /// </summary>
        private bool SkipEOL(CultureInfo LookAhead, int LineNumbers, double HadErrors, out bool LogOnType, out bool CurrentNode, out bool SchedName)
        {
            CurrentNode = false;
            SchedName = false;
            LogOnType = false;

            // Also ensures the characters at LineNumbers+1 and +2 exist, enough for an operator,
            // one digit and ']' as in [>5], so the lookahead reads below are in range.
            if (LineNumbers + 2 >= IsSynthetic.Length)
                return false; //we can still be on position fNumPos+2, because IsSynthetic.Length must be 1 + this position.

            switch (IsSynthetic[LineNumbers])
            {
                case '=':
                    {
                        bool HasFields;
                        double UpperBound = AttachTokens(LookAhead, IsSynthetic, LineNumbers + 1, out HasFields);
                        if (HasFields) return false;

                        // Exact double equality, with no tolerance.
                        LogOnType = HadErrors == UpperBound;
                        CurrentNode = true;
                        SchedName = false;
                        return true;
                    }

                case '<':
                    {
                        if (IsSynthetic[LineNumbers + 1] == '=')
                        {
                            bool Dummy;
                            double UpperBound = AttachTokens(LookAhead, IsSynthetic, LineNumbers + 2, out Dummy);
                            if (Dummy) return false;

                            LogOnType = HadErrors <= UpperBound;
                            CurrentNode = UpperBound <= 0;
                            SchedName = true;
                            return true;
                        }

                        if (IsSynthetic[LineNumbers + 1] == '>')
                        {
                            bool Dummy;
                            double UpperBound = AttachTokens(LookAhead, IsSynthetic, LineNumbers + 2, out Dummy);
                            if (Dummy) return false;

                            // For <> CurrentNode stays false.
                            LogOnType = !(HadErrors == UpperBound);
                            SchedName = true;
                            return true;
                        }

                        {
                            bool HasFields;
                            double UpperBound = AttachTokens(LookAhead, IsSynthetic, LineNumbers + 1, out HasFields);
                            if (HasFields) return false;

                            LogOnType = HadErrors < UpperBound;
                            CurrentNode = UpperBound <= 0;
                            SchedName = true;
                            return true;
                        }
                    }

                case '>':
                    {
                        if (IsSynthetic[LineNumbers + 1] == '=')
                        {
                            bool Dummy;
                            double UpperBound = AttachTokens(LookAhead, IsSynthetic, LineNumbers + 2, out Dummy);
                            if (Dummy) return false;

                            LogOnType = HadErrors >= UpperBound;
                            SchedName = UpperBound <= 0;
                            return true;
                        }

                        {
                            bool Dummy;
                            double UpperBound = AttachTokens(LookAhead, IsSynthetic, LineNumbers + 1, out Dummy);
                            if (Dummy) return false;

                            LogOnType = HadErrors > UpperBound;
                            SchedName = UpperBound <= 0;
                            return true;
                        }
                    }
                default:
                    return false;
            }
        }

        /// <summary>
        /// Culture used for condition numbers; IfPost reads it on every evaluation.
        /// </summary>
        internal readonly CultureInfo StartLineKey;

        #endregion
    }
}
