/*
 * Parses report template text into a TOneCellValue: literal text and tags are split apart, each
 * tag is split into a verb and a parameter list, and each part is added as a node through
 * LoadTestModule. TestMix is the main loop. GetPrefixes is the character scanner that GetComplete,
 * OnFileActivity and TestMix use to find tag ends and parameter boundaries while skipping quoted
 * strings and parenthesised text. Known verbs go to the switch in TestMix. Other names are
 * resolved against the lookup tables held by MouseHover and FlexCelReport. Nested arguments are
 * evaluated by calling TestEndArray again, and the FolderErrors counter on MouseHover caps how
 * deep user-defined expressions may nest.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;
using System.Globalization;
using FlexCel.Report;
using FlexCel.XlsAdapter;

#pragma warning disable 0162 //Unreachable code detected
#pragma warning disable 1591 //Missing XML comment for publicly visible type or member

namespace FlexCel.Report
{
 /// <summary>
 /// Has no fields; every method works only on its arguments, so results depend only on the text,
 /// the workbook, the report and the MouseHover passed in.
 /// </summary>
 internal static class AtomController
 {
     /// <summary>
     /// Returns the smaller of two positions where a negative value means "not found", so a missing
     /// position never wins.
     /// </summary>
     internal static int CreatePoints(int LineId, int ExplicitWidth)
     {
         // With the first position missing, the second is returned whether or not it is present;
         // both missing gives -1.
         if (LineId < 0)
         {
             if (ExplicitWidth < 0)
             {
                 return -1;
             }
             
             return ExplicitWidth;
         }
         
         // Example: (6, -1) gives 6, because only the first position exists.
         if (ExplicitWidth < 0)
         {
             return LineId;
         }
         
         // Both positions were found, so the earlier one wins; for example, (6, 3) gives 3.
         return Math.Min(LineId, ExplicitWidth);
     }

     /// <summary>
     /// Emits the text between LinkMetaData and MoveLayerDown as a literal node and moves
     /// LinkMetaData to MoveLayerDown, so the next piece starts where this one ended.
     /// </summary>
     private static void GetSoundEx(object CardText, string BaseString, int MoveLayerDown, ref int LinkMetaData, TOneCellValue CurrentEntries)
     {
         // The substring is plain text taken from BaseString; the rich formatting is attached on
         // the next line only when the source was a TRichString.
         object C = BaseString.Substring(LinkMetaData, MoveLayerDown - LinkMetaData);
         TRichString RS = CardText as TRichString;
         // The offset LinkMetaData is passed so the new rich string can take the formatting runs
         // that start at that position in the source.
         if (RS != null) C = new TRichString((string)C, RS, LinkMetaData);
         CurrentEntries.LoadTestModule(new NodeData(CurrentEntries, C));
         
         // Advancing through the ref parameter is what lets the TestMix loop continue: pos moves
         // past the emitted literal.
         LinkMetaData = MoveLayerDown;
     }

     /// <summary>
     /// Moves RollbackCalled forward to the end of one item. When InStream is true, the scan stops
     /// at the close marker that balances the first open marker. When InStream is false, it stops
     /// at the first parameter delimiter found outside quotes, parentheses and nested tags. If
     /// neither is found, it stops at the end of the text. Unbalanced quotes, parentheses or open
     /// markers raise an error after the loop.
     /// </summary>
     internal static void GetPrefixes(string RemoteUsername, ref int RollbackCalled, bool InStream)
     {
         // openNum counts nested tag open markers, and ParenCount counts open parentheses. Both
         // are tracked only outside quoted strings.
         int openNum = 0;
         int ParenCount = 0;
         bool InString = false;

         while (RollbackCalled < RemoteUsername.Length)
         {
             // A quote either opens a string or, inside one, closes it. Two quotes in a row inside
             // a string are an escaped quote: the first is skipped here and the second is skipped
             // by the increment at the end of the loop.
             if (RemoteUsername[RollbackCalled] == ReportTag.StrQuote)
             {
                 if (!InString) InString = true;
                 else
                 { 
                     //If is already in string, we have to see if the next char is also a quote.
                     if (RollbackCalled + 1 < RemoteUsername.Length && RemoteUsername[RollbackCalled + 1] == ReportTag.StrQuote)
                     {
                         RollbackCalled++; //skip "
                     }
                     else
                     {
                         InString = false;
                     }
                 }
             }
             else if (!InString)
             {
                 // A close parenthesis with no open one is an immediate error that reports the
                 // character and its index.
                 if (RemoteUsername[RollbackCalled] == ReportTag.StrOpenParen) ParenCount++;
                 else if (RemoteUsername[RollbackCalled] == ReportTag.StrCloseParen)
                 {
                     ParenCount--;
                     if (ParenCount < 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, RemoteUsername[RollbackCalled], RollbackCalled, RemoteUsername);
                 }
                 else if (ParenCount == 0) //Nothing is processed when between parenthesis.
                 {
                     // The open marker is matched as a whole string at the current index, so
                     // markers longer than one character are recognised.
                     if (RemoteUsername.IndexOf(ReportTag.StrOpen, RollbackCalled, StringComparison.Ordinal) == RollbackCalled)
                     {
                         openNum++;
                     }
                     else if (RemoteUsername.IndexOf(ReportTag.StrClose, RollbackCalled, StringComparison.Ordinal) == RollbackCalled && openNum > 0)
                     {
                         openNum--;
                         // With InStream set, the scan stops with RollbackCalled on the first
                         // character of the balancing close marker; TestMix uses that index as
                         // endPos.
                         if (openNum == 0 && InStream)
                         {
                             break;
                         }
                         if (openNum < 0)
                         {
                             FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ReportTag.StrClose, RollbackCalled, RemoteUsername);
                         }
                     }
                     else if (openNum == 0 && RemoteUsername[RollbackCalled] == ReportTag.ParamDelim)
                     {
                         break; //The delimiter is handled by the caller.
                     }
                 }
             }

             // Reached for every character except the two break exits, so on a normal finish
             // RollbackCalled equals the text length.
             RollbackCalled++;
         }

         // An open quote, parenthesis or tag marker left at the end of the text means the template
         // is incomplete, and the whole text goes into the error.
         if (InString) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, RemoteUsername);
         if (ParenCount > 0) FlxMessages.ThrowException(FlxErr.ErrMissingParen, RemoteUsername);
         if (openNum > 0) FlxMessages.ThrowException(FlxErr.ErrMissingEOT, RemoteUsername);
     }


     /// <summary>
     /// Strips one pair of surrounding quotes, so an empty quoted value of exactly two quote
     /// characters gives the empty text.
     /// </summary>
     internal static TRichString RecordLogging(TRichString TheCookie)
     {
         if (TheCookie == null) return null;
         if (TheCookie.Length >= 2 && TheCookie[0] == ReportTag.StrQuote && TheCookie[TheCookie.Length - 1] == ReportTag.StrQuote)
             return TheCookie.Substring(1, TheCookie.Length - 2);
         return TheCookie;
     }

     /// <summary>
     /// Like RecordLogging, a quoted value comes back as its unquoted text. Any other text goes to
     /// the workbook's ConvertString, which can update DocComment through the ref parameter.
     /// Callers pass that updated value on to the next evaluation.
     /// </summary>
     internal static object DoneAsync(ExcelFile Expired, TRichString SigningHost, ref int DocComment)
     {
         if (SigningHost == null) return null;
         if (SigningHost.Length >= 2 && SigningHost[0] == ReportTag.StrQuote && SigningHost[SigningHost.Length - 1] == ReportTag.StrQuote)
             return SigningHost.Substring(1, SigningHost.Length - 2);
          // A null result is possible only for null input; unquoted text is always handed to the
          // workbook.
          return Expired.ConvertString(SigningHost, ref DocComment);
     }

     /// <summary>
     /// Splits tag text such as name(x) into the verb "NAME", which is trimmed and upper-cased, and
     /// the parameter text "x" found inside the outer parentheses.
     /// </summary>
     internal static void CreateWithTag(TRichString IsExecuting, out string OnceProperties, out TRichString SomeField1)
     {
         string S = IsExecuting.ToString();
         int ParenPos = S.IndexOf(ReportTag.StrOpenParen);
         // With no parenthesis, the whole text is the verb and the parameter text stays empty.
         if (ParenPos < 0) ParenPos = S.Length;
         
         // The verb is upper-cased with the invariant culture so that case-insensitive tag lookup
         // does not depend on the current culture.
         OnceProperties = S.Substring(0, ParenPos).Trim().ToUpperInvariant();
         SomeField1 = new TRichString();
         // If the parenthesis is the last character, nothing follows it, so the parameters stay
         // empty.
         if (ParenPos + 1 < S.Length)
         {
             SomeField1 = IsExecuting.Substring(ParenPos).Trim();
             // If the part after the first parenthesis does not end in a close parenthesis, the
             // text is not a call. The verb then becomes the whole original text, untrimmed and in
             // its original case, with no parameters.
             if (SomeField1[0] != ReportTag.StrOpenParen || SomeField1[SomeField1.Length - 1] != ReportTag.StrCloseParen)
             {
                 OnceProperties = S;
                 SomeField1 = new TRichString();
                 return;
             }
             // Drops only the outermost pair of parentheses; any inner parentheses stay in the
             // parameter text.
             SomeField1 = SomeField1.Substring(1, SomeField1.Length - 2);
         }
     }

     /// <summary>
     /// Returns true only if the verb is a known tag. When it is, WriteLineImpl receives the tag
     /// type; verb and parameters are output either way.
     /// </summary>
     private static bool AnyVerb(TRichString MockDatabase, out string VaryByType, out TRichString ContainerPath, ref TValueType WriteLineImpl)
     {
         CreateWithTag(MockDatabase, out VaryByType, out ContainerPath);
         return ReportTag.TryGetTag(VaryByType, out WriteLineImpl);
     }

     /// <summary>
     /// A strict split: the parameter count must exactly equal the array length.
     /// </summary>
     internal static void BuildTypes(TRichString HasFiles, TRichString TestAnswers, TRichString[] IsNewSlot)
     {
         GetComplete(HasFiles, TestAnswers, IsNewSlot, false);
     }

     /// <summary>
     /// Fills TokenResponse with one parameter per slot. Example with a 3-character text holding a
     /// delimiter at index 1: slot 0 gets [0,1) and p becomes 2; slot 1 gets [2,3) and p becomes 4.
     /// A third slot would find p past the end and report missing arguments, or, with IsOpen,
     /// return leaving it null.
     /// </summary>
     internal static void GetComplete(TRichString UriToNameData, TRichString OneTimeMode, TRichString[] TokenResponse, bool IsOpen)
     {
         int p = 0;
         // An empty parameter text still fills slot 0 with empty text, because the first scan
         // leaves p at 0, which is not past the end.
         for (int n = 0; n < TokenResponse.Length; n++)
         {
             int oldp = p;
             GetPrefixes(OneTimeMode.ToString(), ref p, false);
             // p goes past the length only after the previous parameter ended at the end of the
             // text and the increment moved it one beyond.
             if (p > OneTimeMode.Length) //the last parameter may be missing.
             {
                 if (IsOpen) return;
                 FlxMessages.ThrowException(FlxErr.ErrMissingArgs, UriToNameData.ToString());
             }
             TokenResponse[n] = OneTimeMode.Substring(oldp, p - oldp);
             // Skips the delimiter that GetPrefixes stopped on.
             p++;
         }

         // Text still left after the last slot means there were more parameters than slots.
         if (p < OneTimeMode.Length)
         {
             FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, UriToNameData.ToString());
         }
     }

     /// <summary>
     /// Splits every parameter into SignUpCommand with no count check. Empty text gives one empty
     /// item, and a trailing delimiter gives a final empty item.
     /// </summary>
     internal static void OnFileActivity(TRichString AssetsDir, TRichString TheString1, List<TRichString> SignUpCommand)
     {
         int p = 0;
         do
         {
             int oldP = p;
             GetPrefixes(TheString1.ToString(), ref p, false);
             if (p <= TheString1.Length) SignUpCommand.Add(TheString1.Substring(oldP, p - oldP));
             // Steps over the delimiter. After the last item, p is one past the length, which ends
             // the loop.
             p++;
         } while (p <= TheString1.Length);
     }


     /// <summary>
     /// Maps a range-type keyword, compared without regard to case, to a SeatQuantity value.
     /// SessionHandle is used only to report the tag text in the error.
     /// </summary>
     internal static SeatQuantity GoToDefinition(string LuisResult, string SessionHandle)  
     {
         if (string.Equals(LuisResult, ReportTag.ColFull1, StringComparison.OrdinalIgnoreCase)) return SeatQuantity.Dinosaur;
         if (string.Equals(LuisResult, ReportTag.RowFull1, StringComparison.OrdinalIgnoreCase)) return SeatQuantity.Senders;
         if (string.Equals(LuisResult, ReportTag.ColRange1, StringComparison.OrdinalIgnoreCase)) return SeatQuantity.DefaultParser; 
         if (string.Equals(LuisResult, ReportTag.RowRange1, StringComparison.OrdinalIgnoreCase)) return SeatQuantity.SkillMode; 
         if (string.Equals(LuisResult, ReportTag.StrDontInsertRanges, StringComparison.OrdinalIgnoreCase)) return SeatQuantity.Accents; 
         
         // Any keyword other than the five listed is an error.
         FlxMessages.ThrowException(FlxErr.ErrUnknownRangeType, LuisResult, SessionHandle);

         return SeatQuantity.Amount; //never like to return nothing on any code path.
     }



    /// <summary>
    /// Binds the arguments of a call to a user-defined expression. Each trimmed parameter name of
    /// the definition maps to the evaluated argument with the same index. The result is null when
    /// the definition has no parameters.
    /// </summary>
    private static ExecutionState HashAssemblies(FakeInput Posted, TRichString LogsDirectory, TRichString DefaultToken, ExcelFile MemoSaveFail, MouseHover RequestOptions, PanoramaTile VersionMinor, FlexCelReport ShowBaseTypes)
    {
        List<TRichString> l = new List<TRichString>();
        int sheetPos = -1;
        OnFileActivity(LogsDirectory, DefaultToken, l);
        ExecutionState CurrentGlobalSets = null;
        // The counts must match exactly: too few and too many arguments are separate errors.
        if (Posted.CchBuffer != null && Posted.CchBuffer.Length > 0)
        {
            CurrentGlobalSets = new ExecutionState();
            if (l.Count < Posted.CchBuffer.Length) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, LogsDirectory.ToString());
            if (l.Count > Posted.CchBuffer.Length) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, LogsDirectory.ToString());

            for(int n = 0; n < Posted.CchBuffer.Length; n++)
            {
                // sheetPos is shared across arguments, so whatever DoneAsync sets while converting
                // one argument is the starting value for the next.
                CurrentGlobalSets.Add(Posted.CchBuffer[n].Trim(), TestEndArray(DoneAsync(MemoSaveFail, l[n], ref sheetPos), MemoSaveFail, RequestOptions, sheetPos, VersionMinor, ShowBaseTypes));
            }
        }
        else if (DefaultToken.Trim().Length > 0)
        {
            // A definition without parameters accepts only blank argument text.
            FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, LogsDirectory);
        }
        return CurrentGlobalSets;
    }

    /// <summary>
    /// Evaluates a value with the defaults used everywhere except the top-level call: IsBuiltIn
    /// false and both counters zero.
    /// </summary>
    internal static TOneCellValue TestEndArray(object TestClient, ExcelFile Whatever, MouseHover EndLocation, int UnsafeToken, PanoramaTile FrameIndex, FlexCelReport AppSecret)
    {
       return TestMix(TestClient, Whatever, EndLocation, UnsafeToken, FrameIndex, AppSecret, false, 0, 0);
    }

    /// <summary>
    /// Builds the node list for one value. Non-string values become a single node. Strings are
    /// walked from pos, alternating literal runs and tags. Literal runs go through GetSoundEx. Tags
    /// are either known verbs handled by the switch or names resolved through the lookup tables.
    /// The loop ends once pos reaches the end of the text.
    /// </summary>
    internal static TOneCellValue TestMix(object UserValidator,
     ExcelFile ActionName, MouseHover  ExcludedDates, int SequentialId,
     PanoramaTile TagSets,
     FlexCelReport FilePattern, bool IsBuiltIn, int TabCount, int MyselfConst)
    {
        // The three report tables stay null without a report, so the name lookups that use them
        // are skipped.
        LeafVTShape Icons = null;
        if (FilePattern != null) Icons = FilePattern.UnreadChar;

        MongoIdentity dup = null;
        if (FilePattern != null) dup = FilePattern.DoNotAllow;


        MvxException DataSource = null;
        if (FilePattern != null) DataSource = FilePattern.Archive;

        // The row and column format fields are reset here, so only a FormatRow or FormatCol tag
        // later in this same text sets them.
        TOneCellValue TheResult = new TOneCellValue(ActionName);
        TheResult.OverheadValid = SequentialId;
        TheResult.GlobalMarkC = new ArrayPtr(null, null);
        TheResult.Oldest = new ArrayPtr(null, null);
        TheResult.CurComment = null;
        TheResult.InitMap = null;
        TheResult.WriteEncoding = null;
        TheResult.UpdateSubject = null;

        // Only text can hold tags; any other object, such as a number, is stored unchanged as the
        // only node.
        if (!(UserValidator is string) && !(UserValidator is TRichString))
        {
            TheResult.LoadTestModule(new NodeData(TheResult, UserValidator));
            return TheResult;
        }


        // The plain string is used for searching, and RStringValue is used for slicing tag text so
        // that formatting is kept.
        string StringValue = UserValidator.ToString();
        TRichString RStringValue = UserValidator as TRichString;
        if (RStringValue == null) RStringValue = new TRichString(StringValue);
        int pos = 0;
        do
        {
            int openPos = StringValue.IndexOf(ReportTag.StrOpen, pos, StringComparison.Ordinal);
            int DrilldownColumn = -1;
            // Passing -1 as the second argument makes the result the open marker position, or -1
            // when there is none.
            int DawgtreNode = CreatePoints(openPos, DrilldownColumn);

            // Text before the next tag is emitted first. Example: with the first marker at 6 and
            // pos at 0, characters 0 to 5 become a literal and pos becomes 6. With no marker left,
            // the rest of the text is emitted and the loop ends.
            if (DawgtreNode != pos)
            {
                if (DawgtreNode < 0) DawgtreNode = StringValue.Length;
                GetSoundEx(UserValidator, StringValue, DawgtreNode, ref pos, TheResult);
                continue;
            }
            
            int endPos = DawgtreNode;
            int PrefixTable = 0;
            int pShift = 0;
            if (DawgtreNode == openPos)
            {
                // endPos starts on the open marker, so the scan counts that marker and stops on
                // the close marker that balances it; an unbalanced tag throws inside.
                GetPrefixes(StringValue, ref endPos, true);
                pShift = 1;
                PrefixTable = ReportTag.StrOpen.Length;
                // A '#' right after the open marker is also skipped, so it is not part of the tag
                // text.
                if (DawgtreNode + ReportTag.StrOpen.Length < StringValue.Length && StringValue[DawgtreNode + ReportTag.StrOpen.Length] == '#') PrefixTable += 1;
            }
            else
            {
                endPos = StringValue.Length - 1;
                PrefixTable = 2; // }]
            }
            if (endPos < 0) //templates that don't begin with [#
            {
                GetSoundEx(UserValidator, StringValue, StringValue.Length, ref pos, TheResult);
                continue;
            }

            
            // Takes the text between the prefix and the close marker. Example: with pos at 6, a
            // prefix of 2 and the close marker at 12, the length is 12-8-1+1=4, which covers
            // characters 8 to 11.
            TRichString VRedef = RStringValue.Substring(pos + PrefixTable, endPos - (pos + PrefixTable) - pShift + 1);

            TRichString Prop = null;
            string verb = string.Empty;
            TValueType T = TValueType.Comment;
            // T starts as Comment, but AnyVerb overwrites it through the ref parameter when the
            // verb is found.
            if (AnyVerb(VRedef, out verb, out Prop, ref T))
            {
                
                switch (T)
                {
                    // These tags add no node, so they leave nothing in the output.
                    case TValueType.Comment:
                    case TValueType.Hyperlink:
                        break;

                    case TValueType.IF:
                        TheResult.LoadTestModule(RouteAttribute.GetThisValue(ActionName, ExcludedDates, SequentialId, TagSets, FilePattern, TheResult, VRedef, Prop));
                        break;

                    case TValueType.IFS:
                        TheResult.LoadTestModule(ParamModel.LogExtension(ActionName, ExcludedDates, SequentialId, TagSets, FilePattern, TheResult, VRedef, Prop));
                        break;

                    case TValueType.SWITCH:
                        TheResult.LoadTestModule(MisfireExample.GetFileBytes(ActionName, ExcludedDates, SequentialId, TagSets, FilePattern, TheResult, VRedef, Prop));
                        break;

                    case TValueType.Evaluate:
                        TheResult.LoadTestModule(GeoJsonObject.GetTypeCode(VRedef.ToString(), Prop, TheResult, ActionName, TagSets, FilePattern, ExcludedDates));
                        break;

                    case TValueType.Equal:
                        TheResult.LoadTestModule(RuntimeVersion.ToInt32(ActionName, ExcludedDates, SequentialId, TagSets, FilePattern, VRedef.ToString(), TheResult, Prop, -1));
                        break;

                    // Sets a flag on the result and adds no node.
                    case TValueType.Preprocess:
                        TheResult.UsingScopes = true;
                        break;

                    case TValueType.Defined:
                        TheResult.LoadTestModule(new FlexCel.Core.RatioOps(TheResult, VRedef, Prop, ExcludedDates, FilePattern, TagSets));
                        break;

                    case TValueType.DefinedFormat:
                        // This case and the other format tags need a report; without one, the tag
                        // is dropped with no node added.
                        if (FilePattern == null) break;
                        int sheetPos = -1;
                        // The parameter text is evaluated as a value of its own, so it may contain
                        // tags.
                        TOneCellValue exp = TestEndArray(Prop.ToString(), ActionName, ExcludedDates, sheetPos, TagSets, FilePattern);
                        ArrayPtr decompile = new ArrayPtr(FilePattern.XrdsNamespace, FilePattern.MaxRadix);
                        TheResult.LoadTestModule(RefsSample.CheckFloat(VRedef.ToString(), TheResult, exp, decompile));
                        break;

                    case TValueType.FormatCell:
                        if (FilePattern == null) break;
                        // The first argument is the format; any further arguments are evaluated
                        // into an array by VerifyReplace starting at index 1.
                        List<TRichString> l = new List<TRichString>();
                        OnFileActivity(VRedef, Prop, l);
                        if (l.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, VRedef.ToString());
                        sheetPos = -1;
                        TOneCellValue F = TestEndArray(l[0].ToString(), ActionName, ExcludedDates, sheetPos, TagSets, FilePattern);
                        TOneCellValue[] A = VerifyReplace(ActionName, ExcludedDates,  TagSets, FilePattern, l, 1);
                        ArrayPtr MCS = new ArrayPtr(FilePattern.XrdsNamespace, FilePattern.MaxRadix);
                        TheResult.LoadTestModule(NestedSource.CanSprite(VRedef.ToString(), TheResult, new EventReference(MCS, null, F, A, TabCount, MyselfConst)));
                        break;

                    case TValueType.Html:
                        TRichString[] sa = new TRichString[1];
                        BuildTypes(VRedef, Prop, sa);
                        bool r1c1 = false;
                        if (string.Equals(sa[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase)) r1c1 = true;
                        else if (!string.Equals(sa[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
                        {
                            FlxMessages.ThrowException(FlxErr.ErrInvalidHtmlParam, sa[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), TFormulaMessages.TokenString(TFormulaToken.fmTrue));
                        }
                        TheResult.LoadTestModule(new MockRealm(VRedef.ToString(), TheResult, r1c1));
                        break;

                    case TValueType.FormatRange:
                        if (FilePattern == null) break;
                        l = new List<TRichString>();
                        OnFileActivity(VRedef, Prop, l);
                        // A range format needs at least two leading arguments, the first and last
                        // values; extra arguments start at index 2.
                        if (l.Count < 2) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, VRedef.ToString());
                        sheetPos = -1;
                        F = TestEndArray(l[0].ToString(), ActionName, ExcludedDates, sheetPos, TagSets, FilePattern);
                        TOneCellValue L = TestEndArray(l[1].ToString(), ActionName, ExcludedDates, sheetPos, TagSets, FilePattern);
                        A = VerifyReplace(ActionName, ExcludedDates,  TagSets, FilePattern, l, 2);
                        MCS = new ArrayPtr(FilePattern.XrdsNamespace, FilePattern.MaxRadix); 
                        TheResult.LoadTestModule(new ClaimsRequest(VRedef.ToString(), TheResult, new EventReference(MCS, F, L, A, TabCount, MyselfConst)));
                        break;

                    case TValueType.FormatRow:
                        if (FilePattern == null) break;
                        l = new List<TRichString>();
                        OnFileActivity(VRedef, Prop, l);
                        if (l.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, VRedef.ToString());
                        sheetPos = -1;
                        F = TestEndArray(l[0].ToString(), ActionName, ExcludedDates, sheetPos, TagSets, FilePattern);
                        // Row formats are stored on the result fields, not in a node. The
                        // OAuthStrings node added below only records that the tag was present.
                        TheResult.CurComment = F;
                        TheResult.WriteEncoding = VerifyReplace(ActionName, ExcludedDates,  TagSets, FilePattern, l, 1);
                        MCS = new ArrayPtr(FilePattern.XrdsNamespace, FilePattern.MaxRadix);
                        TheResult.GlobalMarkC = MCS;
                        TheResult.LoadTestModule(new OAuthStrings(VRedef.ToString(), T, sheetPos));
                        break;

                    case TValueType.FormatCol:
                        if (FilePattern == null) break;
                        l = new List<TRichString>();
                        OnFileActivity(VRedef, Prop, l);
                        if (l.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, VRedef.ToString());
                        sheetPos = -1;
                        F = TestEndArray(l[0].ToString(), ActionName, ExcludedDates, sheetPos, TagSets, FilePattern);
                        // The column counterpart of the row case uses its own three fields, so a
                        // text can hold both a row and a column format.
                        TheResult.InitMap = F;
                        TheResult.UpdateSubject = VerifyReplace(ActionName, ExcludedDates, TagSets, FilePattern, l, 1);
                        MCS = new ArrayPtr(FilePattern.XrdsNamespace, FilePattern.MaxRadix);
                        TheResult.Oldest = MCS;

                        TheResult.LoadTestModule(new OAuthStrings(VRedef.ToString(), T, sheetPos));
                        break;

                        

                    case TValueType.RowHeight:
                        TRichString[] R = new TRichString[5];
                        // Up to five parameters are read. Because the split is open, trailing
                        // parameters that were not given stay null.
                        GetComplete(VRedef, Prop, R, true);
                        TheResult.LoadTestModule(new FooBarView(VRedef.ToString(), TheResult, R, ActionName, ExcludedDates, TagSets, FilePattern));
                        break;

                    case TValueType.ColumnWidth:
                        TRichString[] RR = new TRichString[5];
                        GetComplete(VRedef, Prop, RR, true);
                        TheResult.LoadTestModule(new CoreTick(VRedef.ToString(), TheResult, RR, ActionName, ExcludedDates, TagSets, FilePattern));
                        break;

                    case TValueType.SheetVisible:
                        TRichString[] V = new TRichString[1];
                        GetComplete(VRedef, Prop, V, false);
                        TheResult.LoadTestModule(new LogManager(VRedef.ToString(), TheResult, V, ActionName, ExcludedDates, TagSets, FilePattern));
                        break;


                    case TValueType.AutofitSettings:
                        TRichString[] T1 = new TRichString[5];
                        GetComplete(VRedef, Prop, T1, true);
                        // Slot 0 is always filled by GetComplete, even for empty parameter text,
                        // so calling ToString on it directly does not meet a null.
                        TheResult.LoadTestModule(new FlexCel.Core.NullCaseClause(VRedef.ToString(), TheResult,
                            T1[0].ToString().Trim(), FileInfoHelper.TestOneTwo(T1[1]).Trim(), FileInfoHelper.TestOneTwo(T1[2]).Trim(), FileInfoHelper.TestOneTwo(T1[3]).Trim(), FileInfoHelper.TestOneTwo(T1[4]).Trim()));
                        break;

                    case TValueType.DeleteRange:
                        sheetPos = -1; 
                        // Exactly two arguments are required: the range value and a range-type
                        // keyword that GoToDefinition checks.
                        TRichString[] aux2 = new TRichString[2];
                        BuildTypes(VRedef, Prop, aux2);
                        TheResult.LoadTestModule(new RunnerForm(VRedef.ToString(), TheResult,
                        new FileFormat(TestEndArray(aux2[0].ToString(), ActionName, ExcludedDates, sheetPos, TagSets, FilePattern),
                        GoToDefinition(aux2[1].ToString(), VRedef.ToString()), TabCount, MyselfConst)));

                        break;

                    case TValueType.DeleteRow:
                        // A full delete spans from 1 to one past FlxConsts.Max_Columns; the other
                        // mode takes the bounds from TagSets.GuidNull.Left and Right.
                        if (ParseCRegTest(VRedef, Prop))
                        {
                            TheResult.LoadTestModule(new NameModel(VRedef.ToString(), TheResult, 
                                new ContentFormat(0, 1, FlxConsts.Max_Columns + 1, 0)));
                        }
                        else
                        {
                            TheResult.LoadTestModule(new NameModel(VRedef.ToString(), TheResult,
                                new ContentFormat(0, TagSets.GuidNull.Left, TagSets.GuidNull.Right, 0)));
                        }
                        break;

                    case TValueType.DeleteCol:
                        // The column case mirrors the row case, using FlxConsts.Max_Rows and the
                        // Top and Bottom of TagSets.GuidNull.
                        if (ParseCRegTest(VRedef, Prop))
                        {
                            TheResult.LoadTestModule(new FlexCel.Core.MainProgram(VRedef.ToString(), TheResult,
                                new MockEndPoint(0, 1, FlxConsts.Max_Rows + 1, 0)));
                        }
                        else
                        {
                            TheResult.LoadTestModule(new FlexCel.Core.MainProgram(VRedef.ToString(), TheResult,
                                new MockEndPoint(0, TagSets.GuidNull.Top, TagSets.GuidNull.Bottom, 0)));
                        }
                        break;


                    case TValueType.MergeRange:
                        TRichString[] C = new TRichString[1];
                        BuildTypes(VRedef, Prop, C);
                        
                        TheResult.LoadTestModule(new ColorPoint(ActionName, ExcludedDates, TagSets, FilePattern, VRedef.ToString(), TheResult, C[0].ToString()));
                        break;

                    case TValueType.Formula:
                        TheResult.LoadTestModule(new NancyHandler(VRedef.ToString(), TheResult));
                        break;

                    // Every argument is passed on with no count check.
                    case TValueType.Ref:
                        l = new List<TRichString>();
                        OnFileActivity(VRedef, Prop, l);
                        TheResult.LoadTestModule(new NamespaceInfo(ActionName, ExcludedDates, TagSets, FilePattern, TheResult, VRedef.ToString(), l));
                        break;

                    case TValueType.ImgSize:
                        TheResult.LoadTestModule(FakeFile.EvalHsl(ActionName, ExcludedDates, TagSets, FilePattern, TheResult, VRedef, Prop));                      
                        break;
                    case TValueType.ImgPos:
                        TheResult.LoadTestModule(CustomLock.AttachedEvent(ActionName, ExcludedDates, TagSets, FilePattern, TheResult, VRedef, Prop));                      
                        break;
                    case TValueType.ImgFit:
                        TheResult.LoadTestModule(EffectData.SmokeTest(ActionName, ExcludedDates, TagSets, FilePattern, TheResult, VRedef, Prop));                      
                        break;

                    case TValueType.ImgDelete:
                        TheResult.LoadTestModule(new ClassWithGuid(FileInfoHelper.TestOneTwo(VRedef), TheResult));
                        break;

                    case TValueType.Lookup:
                        TheResult.LoadTestModule(TableConstants.ParseHexNumber(ActionName, ExcludedDates, TagSets, FilePattern, TheResult, VRedef, Prop));                      
                        break;

                    case TValueType.Array:
                        TheResult.LoadTestModule(TaggerUtil.GetFreeMemory(ActionName, ExcludedDates, TagSets, FilePattern, TheResult, VRedef, Prop));
                        break;
                        
                    case TValueType.Include:
                        // Without a report, the tag becomes the same generic node as an unhandled
                        // verb.
                        if (FilePattern == null) TheResult.LoadTestModule(new OAuthStrings(VRedef.ToString(), T, -1));
                        else TheResult.LoadTestModule(PersonRaw.TestSetHint(ActionName, ExcludedDates, TagSets, FilePattern, TheResult, VRedef, Prop));
                        break;

                    case TValueType.Regex:
                        TheResult.LoadTestModule(MongoMaxKey.AuthCodePrompt(ActionName, ExcludedDates, SequentialId, TagSets, FilePattern, TheResult, VRedef, Prop));
                        break;

                    case TValueType.HPageBreak:
                        TheResult.LoadTestModule(new StoreResponses(VRedef.ToString(), TheResult));
                        break;

                    case TValueType.VPageBreak:
                        TheResult.LoadTestModule(new DynamicUtils(VRedef.ToString(), TheResult));
                        break;

                    case TValueType.AutoPageBreaks:
                        TheResult.LoadTestModule(TakeClause.GetXPos(VRedef, TheResult, Prop));
                        break;

                    case TValueType.Aggregate:
                        TheResult.LoadTestModule(HashedSet.RemoveChild(ActionName, ExcludedDates, SequentialId, TheResult, VRedef, Prop, TagSets, FilePattern));
                        break;

                    case TValueType.List:
                        TheResult.LoadTestModule(TextCodec.Definitions(ActionName, ExcludedDates, SequentialId, TheResult, VRedef, Prop, TagSets, FilePattern));
                        break;

                    case TValueType.DbValue:
                        TheResult.LoadTestModule(TcpService.AddPutRoute(ActionName, ExcludedDates, SequentialId, TheResult, VRedef, Prop, TagSets, FilePattern));
                        break;

                    case TValueType.SwapChartSeries:
                        TheResult.LoadTestModule(ConnegMessage.StartRPC(ActionName, ExcludedDates, SequentialId, TheResult, VRedef, Prop, TagSets, FilePattern));
                        break;
                       

                    // Known verbs with no case here still leave a node, recording the tag text and
                    // its type.
                    default:
                        TheResult.LoadTestModule(new OAuthStrings(VRedef.ToString(), T, -1));
                        break;
                }

                // Moves one character past the index where the close marker starts.
                pos = endPos + 1;
    	        continue;
            }
               
            // The font of the first formatting run is kept only if that run starts at the first
            // character of the tag text; otherwise fmt stays -1.
            int fmt = -1;
            if (VRedef.RTFRunCount > 0 && VRedef.RTFRun(0).FirstChar == 0) fmt = VRedef.RTFRun(0).FontIndex;

            // A database separator without parentheses goes straight to the data path in the else
            // branch; all other tags are looked up as names first.
            int dbSepPos = VRedef.ToString().IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
            if (dbSepPos < 0 || Prop.Length > 0)
            {
                string VarName = verb;
                // Only the part before the first parameter delimiter is used as the lookup key.
                int varSep = VarName.IndexOf(ReportTag.ParamDelim);
                string varId =  varSep < 0? VarName: VarName.Substring(0, varSep);

                // Lookup order sets priority: names bound by the current expression call are
                // checked first, then user-defined expressions, then the UnreadChar table, then
                // the Archive table.
                if (ExcludedDates.Chosen != null && ExcludedDates.Chosen.ContainsKey(varId))
                {
                    TheResult.LoadTestModule(new RuntimeVersion(VRedef.ToString(), TheResult, ExcludedDates.Chosen[varId], fmt));
                }
                else if (dup != null && dup.ContainsKey(varId))
                {
                    // FolderErrors counts how deep user-defined expressions are nested. If it goes
                    // past the report's limit, the chain is treated as a circular reference.
                    ExcludedDates.FolderErrors++;
                    if (ExcludedDates.FolderErrors > FilePattern.ExpressionRecursionLimit)
                    {
                        FlxMessages.ThrowException(FlxErr.ErrCircularReference, varId);
                    }
                    
                    FakeInput o = dup[varId];
                    // Arguments are evaluated in the caller's scope; the body is then evaluated
                    // with a new MouseHover built from the current depth and those bindings.
                    ExecutionState Gls = HashAssemblies(o, VRedef, Prop, ActionName, ExcludedDates, TagSets, FilePattern);
                    TheResult.LoadTestModule(new RuntimeVersion(VRedef.ToString(), TheResult, TestEndArray(o.PartialCopy, ActionName, new MouseHover(ExcludedDates.FolderErrors, Gls), SequentialId, TagSets, FilePattern), fmt));
                    // Restores the depth after the body is evaluated, so sibling calls in the same
                    // text start at the same level.
                    ExcludedDates.FolderErrors--;
                }
                else if (Icons != null && Icons.ContainsKey(varId))
                {
                    TheResult.LoadTestModule(new ReaderChain(VRedef.ToString(), TheResult, Icons[varId], fmt));
                }

                
                else if (DataSource != null && DataSource.ContainsKey(varId))
                {
                    // A match in the Archive table is handed to TableQuery.InsertEntity along with
                    // the tag text, its parameters and the kept font.
                    TheResult.LoadTestModule(TableQuery.InsertEntity(ActionName, ExcludedDates, TagSets, FilePattern, DataSource[varId], TheResult, VRedef, Prop, fmt));
                }

                else if (varSep >= 0)
                {
                    TRichString UserMessage = VRedef.Substring(varSep + 1);
                    // The text after the delimiter is converted and evaluated as a value. Passing
                    // SequentialId by ref means any change it receives also applies to the later
                    // tags in this same text.
                    TheResult.LoadTestModule(new RuntimeVersion(VRedef.ToString(CultureInfo.InvariantCulture), TheResult, TestEndArray(DoneAsync(ActionName, UserMessage, ref SequentialId), ActionName, ExcludedDates, SequentialId, TagSets, FilePattern), fmt));
                }
                else if (dbSepPos > 0)
                {
                    // Reached when parameters are present and the name is not in any table but
                    // contains a database separator after its first character.
                    TheResult.LoadTestModule(CecilLoader.ListFromYaml(ActionName, ExcludedDates, SequentialId, TheResult, VRedef, TagSets, fmt, FilePattern, IsBuiltIn)); 
                }
                else FlxMessages.ThrowException(FlxErr.ErrPropertyNotFound, varId);
            }
            else
            {
                TheResult.LoadTestModule(CecilLoader.ListFromYaml(ActionName, ExcludedDates, SequentialId, TheResult, VRedef, TagSets, fmt, FilePattern, IsBuiltIn)); 
            }
            // Moves one character past the index where the close marker starts, then the next
            // piece begins there.
            pos = endPos + 1;
	      }
        while (pos < StringValue.Length);

        return TheResult;
    }

    private static TOneCellValue[] VerifyReplace(ExcelFile DateTime3, MouseHover WarningsCount, PanoramaTile Tagger, FlexCelReport HasBeenStopped, List<TRichString> IsDateTime, int ToStringHelper)
    {
        // Evaluates the items from index ToStringHelper onward. Example: four items with offset 1
        // give three values, taken from items 1 to 3.
        TOneCellValue[] A = new TOneCellValue[IsDateTime.Count - ToStringHelper];
        int p = -1;
        for (int it = 0; it < A.Length; it++)
        {
            // p is shared across items, so a position set while converting one item carries over
            // to the next.
            A[it] = TestEndArray(DoneAsync(DateTime3, IsDateTime[it + ToStringHelper], ref p), DateTime3, WarningsCount, p, Tagger, HasBeenStopped);
        }
        return A;
    }


    /// <summary>
    /// Returns true for a full delete and false for a relative one. No argument, a blank argument
    /// or the full keyword means full; the relative keyword, compared without case, means relative.
    /// </summary>
    private static bool ParseCRegTest(TRichString FloatRect, TRichString ReadWriteProp)
    {
        List<TRichString> l = new List<TRichString>();
        OnFileActivity(FloatRect, ReadWriteProp, l);
        bool IncludeFull = true;
        if (l.Count == 1)
        {
            string Sk = FileInfoHelper.TestOneTwo(l[0]);
            if (Sk == null || Sk.Trim().Length == 0 || string.Equals(Sk, ReportTag.StrFullDelete, StringComparison.OrdinalIgnoreCase))
            {
                IncludeFull = true;
            }
            else if (string.Equals(Sk, ReportTag.StrRelativeDelete, StringComparison.OrdinalIgnoreCase))
            {
                IncludeFull = false;
            }
            else
            {
                // Any other single word is an error that lists both accepted keywords.
                FlxMessages.ThrowException(FlxErr.ErrInvalidRowColDelete, Sk, ReportTag.StrRelativeDelete, ReportTag.StrFullDelete);
            }
        }
        else if (l.Count > 1)
        {
            // More than one argument is rejected.
            FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, FloatRect.ToString());
        }
        return IncludeFull;
    }
    }
}
