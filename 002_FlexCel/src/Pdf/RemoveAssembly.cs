/*
 * Prepares text for PDF content streams. WriteFile escapes bytes for a literal string and
 * RelocateSymURL escapes characters for a name. DeserializeUTC splits a span of text into runs
 * where the chosen IdMap4 changes, a GetLCID character appears or a run grows too long. It hands
 * each run to GetParent, which writes the run's pieces using PutConvention and Substitute12. The
 * position and offset accumulators pass by ref through every GetParent call, so each run continues
 * from where the last one ended.
 */
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;
using System.IO;

#nullable disable

namespace FlexCel.Pdf
{
    internal static class RemoveAssembly
    {
        /// <summary>
        /// Escapes the whole array without surrounding delimiters.
        /// </summary>
        public static byte[] IsWindow(byte[] InsideBehavior)
        {
            return DecodeRot13(InsideBehavior, false);
        }

        public static byte[] DecodeRot13(byte[] Namespaces, bool LocalIndex)
        {
            return WriteFile(Namespaces, LocalIndex, 0, Namespaces.Length);
        }

        /// <summary>
        /// Escapes LineTotal bytes starting at Attendees into a new array, and only reads the
        /// input. The escape, open and close bytes are the first character of their token strings.
        /// </summary>
        public static byte[] WriteFile(byte[] Callstack, bool MeetingLink, int Attendees, int LineTotal)
        {
            // This is an initial capacity only: 100 input bytes reserve 120 and the stream grows
            // as needed. Each escape adds one byte, so the output is at most twice the input plus
            // two delimiters.
            using (var result = new MemoryStream((int)(Callstack.Length * 1.2)))
            {
                byte StartDictionary = (byte)TPdfTokens.GetString(TPdfToken.OpenString)[0];
                byte EndDictionary = (byte)TPdfTokens.GetString(TPdfToken.CloseString)[0];
                byte EscapeString = (byte)TPdfTokens.GetString(TPdfToken.EscapeString)[0];

                if (MeetingLink) result.WriteByte(StartDictionary);
                for (int i = Attendees; i < Attendees + LineTotal; i++)
                {
                    byte c = Callstack[i];
                    switch (c)
                    {
                        // The control bytes 10, 12, 13 and 9 are never written raw. Each becomes
                        // the escape byte followed by one fixed letter byte.
                        case 10:
                            result.WriteByte(EscapeString);
                            result.WriteByte(110);
                            break;
                        case 12:
                            result.WriteByte(EscapeString);
                            result.WriteByte(102);
                            break;
                        case 13:
                            result.WriteByte(EscapeString);
                            result.WriteByte(114);
                            break;
                        case 9:
                            result.WriteByte(EscapeString);
                            result.WriteByte(116);
                            break;
                        default:
                            // The delimiters and the escape byte itself get an escape byte in
                            // front. Because of this, a byte equal to the close delimiter cannot
                            // end the string early.
                            if (c == StartDictionary ||
                                c == EndDictionary ||
                                c == EscapeString)
                            {
                                result.WriteByte(EscapeString);
                            }

                            result.WriteByte(c);
                            break;
                    }
                }
                if (MeetingLink) result.WriteByte(EndDictionary);
                return result.ToArray();
            }
        }

        /// <summary>
        /// Writes one run through NullableLogLevel, each piece as a delimited string via GetNames.
        /// A piece whose SelectVarCount disagrees with the tracked y closes the block and moves via
        /// Substitute12; when BuildGraph is true, every piece does this. A piece whose start
        /// disagrees with FallMode opens an array block with numeric adjustments. The ref values
        /// hold the current point (IsTParam, IsInterface), the advance since the last move
        /// (IdentityResult, IsEmpty), the last x (FallMode) and the last moved-to point (IsStore,
        /// IsAccessForbidden).
        /// </summary>
        private static void GetParent(Widget1 Information, SkipClause NotImplementedException, int NonAnonymous, int ObjectType2, IdMap4 NullableLogLevel, double ConcurrentOperations, bool RuntimeLogLevel, ref double IsTParam, ref double IsInterface, ref double IdentityResult, ref double IsEmpty, ref double FallMode, ref double IsStore, ref double IsAccessForbidden)
        {
            // DeserializeUTC flushes with a zero length before any IdMap4 is chosen. This early
            // return keeps a null NullableLogLevel from being used.
            if (NotImplementedException.IsOriginalFile == null || ObjectType2 <= 0) return;

            LeafReal32 Me = NullableLogLevel.GetIsEnabled(NotImplementedException, NonAnonymous, ObjectType2, RuntimeLogLevel);
            if (Me.SomeValue.Count == 0) return;

            bool InlineEnd = false;
            UserService lastStyle;
            for (int i = 0; i < Me.SomeValue.Count; i++)
            {
                UserService s = Me.SomeValue[i];
                // Example: with IsAccessForbidden 0, IsEmpty 10 and SelectVarCount -10, the test
                // gives -10 + 10 - 0 = 0, so the piece stays in the block. Any nonzero result
                // forces a move. The comparison is exact, with no tolerance.
                if (NullableLogLevel.BuildGraph() || ClearLog(s.SelectVarCount, IsEmpty, IsAccessForbidden))
                {
                    if (i > 0)
                    {
                        //Update leading of prev block.
                        PutConvention(Information, InlineEnd);
                    }

                    InlineEnd = false;
                    Substitute12(Information, s.Cres3, s.SelectVarCount, IsStore, IsAccessForbidden, IdentityResult, IsEmpty, ref IsTParam, ref IsInterface, 1e-3 * ConcurrentOperations, NullableLogLevel);

                    IdentityResult = 0;
                    IsEmpty = 0;

                    FallMode = s.Cres3;
                    IsStore = s.Cres3;
                    IsAccessForbidden = s.SelectVarCount;
                }
                else if (InlineDefaults(Me, i, FallMode))
                {
                    // Only the first mismatched piece opens the array. Later pieces join it until
                    // PutConvention closes it with the kerning write.
                    if (!InlineEnd)
                    {
                        //Update leading of prev block.
                        if (i > 0)
                        {
                            PutConvention(Information, InlineEnd);
                        }
                        InlineEnd = true;
                        LeafEnumerate.TestUsername(Information, TPdfTokens.GetString(TPdfToken.OpenArray));
                    }
                }
                else if (i > 0 && !InlineEnd)
                {
                    //Update leading of prev block.
                    PutConvention(Information, InlineEnd);
                }

                if (InlineEnd)
                {
                    double t = s.Cres3;
                    if (i > 0) t += Me.SomeValue[i - 1].ShortInlineVar;
                    // Example: FallMode 100, this Cres3 120 and the previous ShortInlineVar 5 give
                    // t = 125, so -25 is written before the string. FallMode then becomes 120,
                    // without the ShortInlineVar.
                    LeafEnumerate.TestUsername(Information, LeafSkip.IfUrlContains(-(t - FallMode)));
                    FallMode = s.Cres3;
                }

                LeafEnumerate.TestUsername(Information, TPdfTokens.GetString(TPdfToken.OpenString));
                Information.GetNames(s.ShiftLeft);
                LeafEnumerate.TestUsername(Information, TPdfTokens.GetString(TPdfToken.CloseString));

                IdentityResult += s.IsLast;
                IsEmpty += s.ReadRole;
            }

            //Update leading of last block.
            PutConvention(Information, InlineEnd);

            lastStyle = Me.SomeValue[Me.SomeValue.Count - 1];

            // When the last piece has a positive SuperClassMap or ShortInlineVar, the position
            // moves to it once more and the accumulators reset.
            if (lastStyle.SuperClassMap > 0 || lastStyle.ShortInlineVar > 0)
            {
                Substitute12(Information, lastStyle.Cres3, lastStyle.SelectVarCount, IsStore, IsAccessForbidden, IdentityResult, IsEmpty, ref IsTParam, ref IsInterface, 1e-3 * ConcurrentOperations, NullableLogLevel);
                IdentityResult = 0;
                IsEmpty = 0;
                FallMode = lastStyle.Cres3;
                IsStore = lastStyle.Cres3;
                IsAccessForbidden = lastStyle.SelectVarCount;
            }
        }

        /// <summary>
        /// Array form closes with CloseArray followed by CommandTextKerningWrite. Plain form writes
        /// only CommandTextWrite.
        /// </summary>
        private static void PutConvention(Widget1 EmitEnabled, bool InternalTcpIp)
        {
            if (InternalTcpIp)
            {
                LeafEnumerate.VisitChoice(EmitEnabled, TPdfTokens.GetString(TPdfToken.CloseArray) + TPdfTokens.GetString(TPdfToken.CommandTextKerningWrite));
            }
            else
            {
                LeafEnumerate.VisitChoice(EmitEnabled, TPdfTokens.GetString(TPdfToken.CommandTextWrite));
            }
        }

        private static bool ClearLog(double StatusId, double IsAbsolute, double IsNotPublic)
        {
            return !(StatusId + IsAbsolute - IsNotPublic == 0);
        }

        /// <summary>
        /// True when this piece's Cres3, plus the previous piece's ShortInlineVar if there is one,
        /// differs exactly from ImportAction.
        /// </summary>
        private static bool InlineDefaults(LeafReal32 IsWildcard, int NumberUpdated, double ImportAction)
        {
            double x = IsWildcard.SomeValue[NumberUpdated].Cres3;
            if (NumberUpdated > 0) x += IsWildcard.SomeValue[NumberUpdated - 1].ShortInlineVar;

            return !(x - ImportAction == 0);
        }

        private static void Substitute12(Widget1 IsCharSetAuto, double Editing, double Methodk, double BirthdayDT, double CorObjectValue, double Called, double ZipCodePrompt,
            ref double UseCheckpoints, ref double NewImageHeight, double Artist, IdMap4 InStandbyMode)
        {
            // Example: Editing 500, Called 0, BirthdayDT 200 and Artist 0.012 (from
            // ConcurrentOperations 12) give dx = 300 * 0.012 = 3.6. EmitCleanup gets the new and
            // the old point, then the position advances.
            double dx = (Editing + Called - BirthdayDT) * Artist;
            double dy = (Methodk + ZipCodePrompt - CorObjectValue) * Artist;
            InStandbyMode.EmitCleanup(IsCharSetAuto, UseCheckpoints + dx, NewImageHeight + dy, UseCheckpoints, NewImageHeight);
            UseCheckpoints += dx;
            NewImageHeight += dy;
        }

        /// <summary>
        /// Splits the EmployeeId chars starting at ExpiresUtc into runs and writes each one through
        /// GetParent. The loop runs one step past the end with no IdMap4 chosen, which forces the
        /// final run out. Each newly picked IdMap4 runs WriteToAsync, and Reject then receives
        /// JsonConvert, QualifiedName and actLeft.
        /// </summary>
        public static void DeserializeUTC(Widget1 RouteIterator, SkipClause EqualsSign, int ExpiresUtc, int EmployeeId, double CurrentExtents, IdMap4 ExplicitHeight,
                                            ref LogWriterUtils InputItems, ViewInput BreakToken, bool QuotedName, ref double EndPointIndex, ref double XrdsUrl, bool ComboBox, TUIPen JsonConvert, TUIBrush QualifiedName, System.Action<TUIPen, TUIBrush, double> Reject)
        {
            IdMap4 OldFontSond = null;
            int StreamSearch = ExpiresUtc;
            double IsLine = 0;
            double IsEnum = 0;
            double IsPointer = 0;
            double IsFixed = 0;
            double IsNotRef = 0;
            for (int i = 0; i <= EmployeeId; i++)
            {
                IdMap4 ThreadId2 = null;

                bool Foreign = false;
                if (i < EmployeeId)
                {
                    // A GetLCID character breaks the run and is skipped, because StreamSearch is
                    // set one past it below.
                    Foreign = GetLCID(EqualsSign.IsOriginalFile[i + ExpiresUtc]);
                    if (!Foreign)
                    {
                        // When PosConverter.GetFileSet is true, the previous IdMap4 is kept.
                        // Otherwise ExplicitHeight.TypeForward3 picks one from
                        // PosConverter.SwitchMode2's value, and ExplicitHeight is used when that
                        // gives null.
                        if (PosConverter.GetFileSet(EqualsSign.IsOriginalFile, i + ExpiresUtc, StreamSearch))
                        {
                            ThreadId2 = OldFontSond;
                        }
                        else
                        {
                            ThreadId2 = ExplicitHeight.TypeForward3(PosConverter.SwitchMode2(EqualsSign.IsOriginalFile, i + ExpiresUtc), 0);
                        }
                        if (ThreadId2 == null) ThreadId2 = ExplicitHeight;
                    }
                }


                int FDsplitVal = ExpiresUtc + i - StreamSearch;
                // FDsplitVal is the length of the current run. A flush happens on an IdMap4
                // change, on a GetLCID char, or when NoReturnValue says to cut here. NoReturnValue
                // is tested only when the first two are false.
                if ((ThreadId2 != OldFontSond) ||
                    Foreign ||
                    NoReturnValue(FDsplitVal, EqualsSign.IsOriginalFile, StreamSearch))
                {
                    GetParent(RouteIterator, EqualsSign, StreamSearch, FDsplitVal, OldFontSond, CurrentExtents, QuotedName,
                                   ref EndPointIndex, ref XrdsUrl, ref IsLine, ref IsEnum, ref IsPointer, ref IsNotRef, ref IsFixed);

                    StreamSearch = ExpiresUtc + i;
                    if (Foreign) ++StreamSearch;
                    if (ThreadId2 != null)
                    {
                        ThreadId2.WriteToAsync(RouteIterator, CurrentExtents, ref InputItems, ComboBox, out double actLeft);
                        Reject.Invoke(JsonConvert, QualifiedName, actLeft);
                        // Each primary and fallback pair is reported once per BreakToken, keyed by
                        // both Venues values joined with ';'. This happens only while listeners
                        // exist.
                        if (FlexCelTrace.HasListeners && !ReferenceEquals(ThreadId2, ExplicitHeight) && !BreakToken.ContainsKey(ExplicitHeight.Venues + ";" + ThreadId2.Venues))
                        {
                            BreakToken.Add(ExplicitHeight.Venues + ";" + ThreadId2.Venues, string.Empty);
                            FlexCelTrace.Write(new TPdfUsedFallbackFontError(FlxMessages.GetString(FlxErr.ErrUsedFallbackFont, ExplicitHeight.Venues, ThreadId2.Venues), ExplicitHeight.Venues, ThreadId2.Venues));
                        }
                        OldFontSond = ThreadId2;
                    }
                }
            }
        }

        /// <summary>
        /// Matches Unicode zero-width and bidirectional formatting marks, plus tab and line feed.
        /// </summary>
        private static bool GetLCID(char TargetForm)
        {
            return ((TargetForm >= 0x200c) && (TargetForm <= 0x200f)) ||
                ((TargetForm >= 0x202a) && (TargetForm <= 0x202e)) ||
                (TargetForm == 0x061c) ||
                ((TargetForm >= 0x2066) && (TargetForm <= 0x2069)) ||
                (TargetForm == '\t') ||
                (TargetForm == '\n');
        }

        /// <summary>
        /// A run under 8000 is never cut. From 8000 it is cut before a whitespace char, above 8900
        /// also where ODataStyleUrl is false, and above 9000 always. So 8950 before a non-space
        /// char with ODataStyleUrl true keeps growing.
        /// </summary>
        private static bool NoReturnValue(int Value2, string HasReturnLabel, int MeetingInfo)
        {
            if (Value2 < 8000) return false;
            if (char.IsWhiteSpace(HasReturnLabel[MeetingInfo + Value2])) return true;
            if ((Value2 > 8900) && (!PosConverter.ODataStyleUrl(HasReturnLabel, MeetingInfo + Value2))) return true;

            if (Value2 > 9000) return true;
            return false;
        }

        /// <summary>
        /// Escapes text for a PDF name. Printable ASCII other than the listed delimiters is kept,
        /// other chars up to 255 become '#' plus two uppercase hex digits, and chars above 255 are
        /// dropped. For example, "a b/c" becomes "a#20b#2Fc".
        /// </summary>
        internal static string RelocateSymURL(string TrueStatement)
        {
            if (string.IsNullOrEmpty(TrueStatement)) return "";
            System.Text.StringBuilder sb = new System.Text.StringBuilder(TrueStatement.Length);
            for (int i = 0; i < TrueStatement.Length; i++)
            {
                if ((TrueStatement[i] >= '!' && TrueStatement[i] <= '~' && //ascii printable chars
                    TrueStatement[i] != '/' &&//name start separator. Use a name object if needed instead of this.
                    TrueStatement[i] != '(' && //string start separator
                    TrueStatement[i] != ')' && //string end separator
                    TrueStatement[i] != '<' && //hex or dictionary string start separator
                    TrueStatement[i] != '>' && //hex or dictionary string end separator
                    TrueStatement[i] != '[' && //array start separator
                    TrueStatement[i] != ']' && //array end separator
                    TrueStatement[i] != '{' && //proc start separator
                    TrueStatement[i] != '}' && //proc end separator
                    TrueStatement[i] != '/' && //name start separator
                    TrueStatement[i] != '%' && //comment start.
                    TrueStatement[i] != '#')) //escape start.
                {
                    sb.Append(TrueStatement[i]);
                }
                else if (TrueStatement[i] <= 255) sb.Append("#" + ((int)TrueStatement[i]).ToString("X2"));
            }

            return sb.ToString();
        }
    }
}
