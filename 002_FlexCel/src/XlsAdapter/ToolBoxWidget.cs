/*
 * Turns a token list back into formula text by replaying it as reverse Polish notation. Each token
 * either pushes a text fragment onto a string stack, or pops operands and pushes their
 * combination; the top entry left at the end becomes the result. Ordering and InsertComments fill
 * in defaults and pass control to ReadBlob, which walks the tokens and hands each one to
 * PrepareMessage. PrepareMessage picks a helper by token type; helpers render constants, cell and
 * area references in A1 or R1C1 form, sheet prefixes, names, tables and function calls. Pending
 * whitespace lives on the stack object and goes in front of most pushed fragments, and nested
 * formula tokens recurse back into InsertComments.
 */
using System;
using System.Linq;
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Declares no fields. The only mutable state is the MethodPattern stack that ReadBlob creates
    /// for each call and passes down to every helper.
    /// </summary>
    internal static class ToolBoxWidget
    {
        /// <summary>
        /// Entry point with defaults. The IsNotPartial context comes from IsSecondary.ScanInterval
        /// when IsSecondary is given; otherwise it is null, and the name and sheet helpers then
        /// push placeholders such as " &lt;Name&gt; " or " &lt;Ref&gt; ". NameStyle -1 turns off
        /// the string-constant length limit, because IsPlural only checks when the limit is above
        /// zero. KeepRule false keeps the start-formula prefix unless a token clears it.
        /// </summary>
        internal static string Ordering(FlexCel.Core.ChangePassword NumberToSkip, int VenuePage, int Formats, TChartFontIndexRecord IsSecondary, ProductsModule ResourceFiles)
        {
            IsNotPartial XlSheet = null;
            if (IsSecondary != null) XlSheet = IsSecondary.ScanInterval;
            return InsertComments(
                NumberToSkip, VenuePage, Formats, IsSecondary,
                XlSheet,
                -1, false,
                ResourceFiles);
        }

        /// <summary>
        /// Forwards to ReadBlob with CookieName, MainRuleSet and LeftMost all false. Substitute12
        /// calls back here to render a nested token list with the same context.
        /// </summary>
        internal static string InsertComments(FlexCel.Core.ChangePassword MidName, int NewLineType, int SelectedIndex, TChartFontIndexRecord CleanShutdown,
            IsNotPartial IdeTokenCache, int NameStyle, bool KeepRule, ProductsModule CanAdd)
        {
            return ReadBlob(MidName, NewLineType, SelectedIndex, CleanShutdown, IdeTokenCache, NameStyle, KeepRule, false, false, false, CanAdd);
        }


        /// <summary>
        /// Renders one token list. A fresh stack collects fragments while PrepareMessage handles
        /// the tokens in list order. At the end the result is the start-formula text followed by
        /// the top stack entry. LeftMost or Battery drops the prefix, and Battery also keeps loc
        /// false.
        /// </summary>
        internal static string ReadBlob(FlexCel.Core.ChangePassword IsUnreachable, int CamelCaseText, int AcceptTypes, TChartFontIndexRecord TraceLog, IsNotPartial WriteCount3, int FileSuffix, bool Battery, bool CookieName, bool MainRuleSet, bool LeftMost, ProductsModule NLogDir)
        {
            // The prefix is kept in a local so that PrepareMessage can clear it by ref when a
            // nested-formula or table token is met.
            string Formula = TcpRemoteEndPoint(TFormulaToken.fmStartFormula);

            // One stack per call, so a recursive render through Substitute12 works on its own
            // stack and pushes only its final text onto the outer one.
            FlexCel.Core.MethodPattern RPN = new FlexCel.Core.MethodPattern();
            bool loc = false;
            // loc is the reference-style switch handed to every reference helper; when true they
            // take the R1C1 branches that use the fmR1C1 tokens. It is read from
            // NLogDir.BuildNumber only when a TChartFontIndexRecord is present and Battery is
            // false; otherwise it stays false.
            if (TraceLog != null && !Battery) loc = (Boolean)NLogDir.BuildNumber;
            // The value read here before iteration is handed back to WriteLabelList in the finally
            // block, so that call runs even when a token handler throws, for example ErrBadToken
            // on an unknown token.
            int count = IsUnreachable.GetCredentials();
            try
            {
                IsUnreachable.PassThruArray();
                // PassThruArray runs first; the loop then pulls tokens with GetWebRoot until
                // GetCurFile returns true.
                while (!IsUnreachable.GetCurFile())
                {
                    NotFound Op = IsUnreachable.GetWebRoot();
                    // The token type read from Geography selects the branch in PrepareMessage; the
                    // token object itself goes along for its payload.
                    OAuthProvider token = Op.Geography;
                    PrepareMessage(Op, loc, CamelCaseText, AcceptTypes, token, IsUnreachable, TraceLog, WriteCount3, RPN, ref Formula, FileSuffix, Battery, CookieName, MainRuleSet, NLogDir);
                }
            }
            finally
            {
                IsUnreachable.WriteLabelList(count);
            }

            // Clearing here, after the loop, overrides any prefix that survived the tokens.
            if (LeftMost || Battery) Formula = string.Empty;

            // A Checksum of zero means nothing is on the stack, for example when the list holds
            // only tokens that push no text. The prefix is then not returned either.
            if (RPN.Checksum == 0) return string.Empty;

            // Only the top entry is taken; any entries below it are dropped.
            return Formula + RPN.TopIntent();
        }

        /// <summary>
        /// Maps a token kind to its display text through TFormulaMessages. Every operator, bracket,
        /// separator and marker written by this class comes from here.
        /// </summary>
        private static string TcpRemoteEndPoint(TFormulaToken Nester)
        {
            return TFormulaMessages.TokenString(Nester);
        }

        /// <summary>
        /// Applies one token to the stack. Operators pop their operands and push the combined text;
        /// operands push their rendering with the pending PopupHeight text in front. DateTimeN is
        /// the caller's prefix, passed by ref so that nested-formula and table tokens can clear it.
        /// OnFound and DockItem are the row and column arguments for the reference lookups and the
        /// R1C1 renderers. CursorIds is the string-constant length limit. TileWidth, IsConstant and
        /// SessionMode are passed through to helpers. Kinds listed near the end push nothing, and
        /// any other unknown kind throws ErrBadToken.
        /// </summary>
        private static void PrepareMessage(NotFound HasSet, bool LowestSeqNo, int OnFound, int DockItem, OAuthProvider EndCount, FlexCel.Core.ChangePassword Insertions, TChartFontIndexRecord HasStrongName, IsNotPartial RequestUri,
            FlexCel.Core.MethodPattern ParsedName, ref string DateTimeN, int CursorIds, bool TileWidth, bool IsConstant,
            bool SessionMode,
            ProductsModule Shopping)
        {
            string Right;
            string Left;

            switch (EndCount)
            {
                // Nested formula: Substitute12 renders it recursively and pushes it as one
                // operand, and the outer start-formula prefix is cleared.
                case OAuthProvider.AssemblyOS:
                    Substitute12(HasSet, OnFound, DockItem, HasStrongName, RequestUri, ParsedName, CursorIds, TileWidth, Shopping);
                    DateTimeN = string.Empty;
                    break;
                // Table token: ForEachFormat pushes the table expression or a placeholder, and the
                // prefix is cleared as for nested formulas.
                case OAuthProvider.IgnoredObject:
                    ForEachFormat(LowestSeqNo, HasSet, HasStrongName, ParsedName);
                    DateTimeN = string.Empty;
                    break;

                case OAuthProvider.Exists:
                    // Binary operators pop twice. The first pop returns the operand pushed last,
                    // so it is the right-hand side even though it lands in Left. The output is
                    // Right, then the pending whitespace, then the operator, then Left. Example:
                    // for tokens 1, 2, minus, Left gets "2" and Right gets "1", so the pushed text
                    // is 1, the pending whitespace, the minus text, then 2.
                    Left = ParsedName.TopIntent();
                    Right = ParsedName.TopIntent();

                    ParsedName.ParseQRegTest(Right + ParsedName.PopupHeight + TcpRemoteEndPoint(TFormulaToken.fmPlus) + Left);
                    break;
                case OAuthProvider.PendingEvents:
                    Left = ParsedName.TopIntent();
                    Right = ParsedName.TopIntent();

                    ParsedName.ParseQRegTest(Right + ParsedName.PopupHeight + TcpRemoteEndPoint(TFormulaToken.fmMinus) + Left);
                    break;
                case OAuthProvider.StackDepth:

                    Left = ParsedName.TopIntent();
                    Right = ParsedName.TopIntent();

                    ParsedName.ParseQRegTest(Right + ParsedName.PopupHeight + TcpRemoteEndPoint(TFormulaToken.fmMul) + Left);
                    break;
                case OAuthProvider.ResourceXsd:

                    Left = ParsedName.TopIntent();
                    Right = ParsedName.TopIntent();

                    ParsedName.ParseQRegTest(Right + ParsedName.PopupHeight + TcpRemoteEndPoint(TFormulaToken.fmDiv) + Left);
                    break;

                case OAuthProvider.LineUp:

                    Left = ParsedName.TopIntent();
                    Right = ParsedName.TopIntent();

                    ParsedName.ParseQRegTest(Right + ParsedName.PopupHeight + TcpRemoteEndPoint(TFormulaToken.fmPower) + Left);
                    break;
                case OAuthProvider.Credentials:
                    Left = ParsedName.TopIntent();
                    Right = ParsedName.TopIntent();

                    ParsedName.ParseQRegTest(Right + ParsedName.PopupHeight + TcpRemoteEndPoint(TFormulaToken.fmAnd) + Left);
                    break;
                case OAuthProvider.NeedsIndent:
                    Left = ParsedName.TopIntent();
                    Right = ParsedName.TopIntent();

                    ParsedName.ParseQRegTest(Right + ParsedName.PopupHeight + TcpRemoteEndPoint(TFormulaToken.fmLT) + Left);
                    break;
                case OAuthProvider.NoRecipients:
                    Left = ParsedName.TopIntent();
                    Right = ParsedName.TopIntent();

                    ParsedName.ParseQRegTest(Right + ParsedName.PopupHeight + TcpRemoteEndPoint(TFormulaToken.fmLE) + Left);
                    break;
                case OAuthProvider.InputType:
                    Left = ParsedName.TopIntent();
                    Right = ParsedName.TopIntent();

                    ParsedName.ParseQRegTest(Right + ParsedName.PopupHeight + TcpRemoteEndPoint(TFormulaToken.fmEQ) + Left);
                    break;
                case OAuthProvider.LastChain:
                    Left = ParsedName.TopIntent();
                    Right = ParsedName.TopIntent();

                    ParsedName.ParseQRegTest(Right + ParsedName.PopupHeight + TcpRemoteEndPoint(TFormulaToken.fmGE) + Left);
                    break;
                case OAuthProvider.MetadataSystem:
                    Left = ParsedName.TopIntent();
                    Right = ParsedName.TopIntent();

                    ParsedName.ParseQRegTest(Right + ParsedName.PopupHeight + TcpRemoteEndPoint(TFormulaToken.fmGT) + Left);
                    break;
                case OAuthProvider.StateExpanded:

                    Left = ParsedName.TopIntent();
                    Right = ParsedName.TopIntent();

                    ParsedName.ParseQRegTest(Right + ParsedName.PopupHeight + TcpRemoteEndPoint(TFormulaToken.fmNE) + Left);
                    break;

                // Intersection, union and range separator are written like the arithmetic
                // operators: the operator text sits between the two popped operands.
                case OAuthProvider.GetterCache:
                    Left = ParsedName.TopIntent();
                    Right = ParsedName.TopIntent();

                    ParsedName.ParseQRegTest(Right + ParsedName.PopupHeight + TcpRemoteEndPoint(TFormulaToken.fmIntersect) + Left);
                    break;

                case OAuthProvider.NullableOfT:

                    Left = ParsedName.TopIntent();
                    Right = ParsedName.TopIntent();

                    ParsedName.ParseQRegTest(Right + ParsedName.PopupHeight + TcpRemoteEndPoint(TFormulaToken.fmUnion) + Left);
                    break;
                case OAuthProvider.Hometown:

                    Left = ParsedName.TopIntent();
                    Right = ParsedName.TopIntent();

                    ParsedName.ParseQRegTest(Right + ParsedName.PopupHeight + TcpRemoteEndPoint(TFormulaToken.fmRangeSep) + Left);
                    break;

                // Unary plus and minus pop one operand and put the pending whitespace and the
                // operator text in front of it.
                case OAuthProvider.AliasManager:

                    Right = ParsedName.TopIntent();

                    ParsedName.ParseQRegTest(ParsedName.PopupHeight + TcpRemoteEndPoint(TFormulaToken.fmPlus) + Right);
                    break;
                case OAuthProvider.OpenListType:
                    Right = ParsedName.TopIntent();

                    ParsedName.ParseQRegTest(ParsedName.PopupHeight + TcpRemoteEndPoint(TFormulaToken.fmMinus) + Right);
                    break;

                // Percent is postfix, so the pending whitespace falls between the operand and the
                // percent text.
                case OAuthProvider.KeyValueForm:

                    Right = ParsedName.TopIntent();

                    ParsedName.ParseQRegTest(Right + ParsedName.PopupHeight + TcpRemoteEndPoint(TFormulaToken.fmPercent));
                    break;
                // Parentheses wrap the popped operand. Escape is the whitespace after the opening
                // bracket and DataSource the whitespace before the closing one; Chained fills
                // both.
                case OAuthProvider.Reserved2:

                    Right = ParsedName.TopIntent();

                    ParsedName.ParseQRegTest(ParsedName.Escape + TcpRemoteEndPoint(TFormulaToken.fmOpenParen) + Right + ParsedName.DataSource + TcpRemoteEndPoint(TFormulaToken.fmCloseParen));
                    break;
                // Pushes only the pending whitespace. This adds an entry with no text of its own,
                // and later operators or argument lists still count it.
                case OAuthProvider.TextViewImpl:
                    ParsedName.ParseQRegTest(ParsedName.PopupHeight);
                    break;
                // String constant: IsPlural doubles the double quotes in the payload text and
                // checks it against the CursorIds limit, then the text is wrapped in string
                // delimiters.
                case OAuthProvider.STATIC:

                    ParsedName.ParseQRegTest(ParsedName.PopupHeight + TcpRemoteEndPoint(TFormulaToken.fmStr) + IsPlural(((FlexCel.Core.ProxyMode)HasSet).IsLabel(), CursorIds) + TcpRemoteEndPoint(TFormulaToken.fmStr));
                    break;
                // Chained may only add to the pending whitespace, or it may also wrap the top
                // operand in a function call.
                case OAuthProvider.FakeDnsIpsEnv:
                    Chained(HasSet, ParsedName);
                    break;
                case OAuthProvider.DefinesEnv:
                    // Error constants are written through the same error-text table used for #N/A
                    // and #REF! elsewhere in this class.
                    ParsedName.ParseQRegTest(ParsedName.PopupHeight + ClearOrderBy(((FlexCel.Core.ConsoleSpinner)HasSet).MatchString()));
                    break;
                case OAuthProvider.CaretDisplay:
                    ParsedName.ParseQRegTest(ParsedName.PopupHeight + NoMoreSegments(((StringSeq)HasSet).ForOutput()));
                    break;
                case OAuthProvider.ReadAsString:

                    ParsedName.ParseQRegTest(ParsedName.PopupHeight + TFormulaMessages.FloatToString(((FlexCel.Core.MethodEntry)HasSet).IsKnownPath()));
                    break;
                case OAuthProvider.Platform:
                    ParsedName.ParseQRegTest(ParsedName.PopupHeight + TFormulaMessages.FloatToString(((FlexCel.Core.TArithmeticToken)HasSet).AtomDigits()));
                    break;
                case OAuthProvider.Nternal:
                    // Array constant, rendered element by element by StoreNonce with the same
                    // length limit as string constants.
                    ParsedName.ParseQRegTest(ParsedName.PopupHeight + StoreNonce(((MockLambda)HasSet).SearchFor, CursorIds));
                    break;
                case OAuthProvider.Func:
                case OAuthProvider.NotADateTime:
                    {
                        // Function call. BindInt returns the function text, the argument count in
                        // Params, and in Exists whether one more stack entry belongs to the call.
                        // Arguments are popped last-first and inserted at the front of Fns, so
                        // they come out in source order with separators between them.
                        StringBuilder Fns = new StringBuilder();
                        CSDemo fs = (CSDemo)HasSet;

                        bool NotTable = false;
                        Right = ParsedName.PopupHeight + TimeOfDay.BindInt(fs, out int Params, TileWidth, out bool Exists);

                        // The first pop is the last argument, at zero-based position Params - 1,
                        // and the loop covers Params - 2 down to 0. Example: with 3 arguments,
                        // MyEquals checks positions 2, 1 and 0 in that order.
                        if (Params > 0)
                        {
                            string Fn = ParsedName.TopIntent();
                            Fns.Append(Fn);
                            if (MyEquals(fs, Params - 1, Fn)) NotTable = true;
                        }
                        for (int i = 2; i <= Params; i++)
                        {
                            Left = ParsedName.TopIntent();
                            if (MyEquals(fs, Params - i, Left)) NotTable = true;
                            Fns.Insert(0, Left + TcpRemoteEndPoint(TFormulaToken.fmFunctionSep));
                        }

                        // The extra entry is popped after all arguments and passed through
                        // TestFreeze, which may swap it for a looked-up name. It is appended
                        // straight after the function text.
                        if (Exists) Right += TestFreeze(RequestUri, ParsedName.TopIntent());



                        // If any reference argument is #N/A, the whole call collapses to #N/A. The
                        // return comes after every pop, so the stack loses the same entries either
                        // way.
                        if (NotTable)
                        {
                            ParsedName.ParseQRegTest(ParsedName.PopupHeight + TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrNA));
                            return;
                        }

                        // With Params zero the parentheses are empty apart from the Escape and
                        // DataSource whitespace.
                        ParsedName.ParseQRegTest(Right + TcpRemoteEndPoint(TFormulaToken.fmOpenParen) + ParsedName.Escape + Fns.ToString() + ParsedName.DataSource + TcpRemoteEndPoint(TFormulaToken.fmCloseParen));
                        break;
                    }
                case OAuthProvider.Divide:
                    // Name reference: the one-based index from Chunk3 goes to GetFieldIndex, with
                    // -1 as the other index.
                    ParsedName.ParseQRegTest(ParsedName.PopupHeight + GetFieldIndex(((NLogger)HasSet).Chunk3, -1, RequestUri, TileWidth));
                    break;

                case OAuthProvider.RootNode:
                case OAuthProvider.HandledEof:
                    // Single cell reference, in A1 or R1C1 form depending on LowestSeqNo.
                    ParsedName.ParseQRegTest(ParsedName.PopupHeight + TestCase(LowestSeqNo, (FlexCel.Core.RootAuto)HasSet, OnFound, DockItem));
                    break;
                case OAuthProvider.Target:
                case OAuthProvider.TcpEnvelope:
                    // Area reference. GetFile may shorten it to a whole-row or whole-column form.
                    ParsedName.ParseQRegTest(ParsedName.PopupHeight + GetFile(LowestSeqNo, (FlexCel.Core.NoopConsumer)HasSet, OnFound, DockItem));
                    break;

                case OAuthProvider.JobtypeField:
                    // Both of these kinds render as #REF! with no lookup.
                    ParsedName.ParseQRegTest(ParsedName.PopupHeight + TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef));
                    break;
                case OAuthProvider.DefaultSource:
                    ParsedName.ParseQRegTest(ParsedName.PopupHeight + TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef));
                    break;

                case OAuthProvider.LabelToCfNode:
                    // Name rendered by EndReply, with a sheet prefix in front of the name.
                    ParsedName.ParseQRegTest(ParsedName.PopupHeight + EndReply((CShellLink)HasSet, RequestUri, TileWidth, IsConstant));
                    break;
                case OAuthProvider.ScriptPacks:
                    // 3D cell reference. SegmentLength below does the same with Object1 true and
                    // -1 for both lookup arguments, which turns the cell part into #REF! after the
                    // sheet prefix.
                    ParsedName.ParseQRegTest(ParsedName.PopupHeight + FindNode(LowestSeqNo, (FlexCel.Core.ConfigGraph)HasSet, OnFound, DockItem,
                        RequestUri, false, TileWidth, IsConstant, SessionMode));
                    break;
                case OAuthProvider.Paused:
                    // 3D area reference. Committed below passes ParentId true, which gives the
                    // sheet prefix followed by #REF!.
                    ParsedName.ParseQRegTest(ParsedName.PopupHeight + GetFloatValue(LowestSeqNo, (FlexCel.Core.SessionState)HasSet, OnFound, DockItem,
                        RequestUri, false, TileWidth, IsConstant, SessionMode));
                    break;
                case OAuthProvider.SegmentLength:
                    ParsedName.ParseQRegTest(ParsedName.PopupHeight + FindNode(LowestSeqNo, (FlexCel.Core.ConfigGraph)HasSet, -1, -1, RequestUri,
                        true, TileWidth, IsConstant, SessionMode));
                    break;
                case OAuthProvider.Committed:
                    ParsedName.ParseQRegTest(ParsedName.PopupHeight + GetFloatValue(LowestSeqNo, (FlexCel.Core.SessionState)HasSet, OnFound, DockItem,
                        RequestUri, true, TileWidth, IsConstant, SessionMode));
                    break;

                case OAuthProvider.Fragments:
                    ParsedName.ParseQRegTest(ParsedName.PopupHeight + Compound((FlexCel.Core.ColdObservable)HasSet, RequestUri, TileWidth, IsConstant));
                    break;
                case OAuthProvider.MultiThread:
                    ParsedName.ParseQRegTest(ParsedName.PopupHeight + KeyDown5((OrderConfirmed)HasSet));
                    break;

                case OAuthProvider.MemberRole:
                case OAuthProvider.PaymentId:
                    // These kinds render themselves through AdjustUrlPath and receive only the
                    // TileWidth flag.
                    ParsedName.ParseQRegTest(ParsedName.PopupHeight + ((FlexCel.Core.ListBlobEntry)HasSet).AdjustUrlPath(TileWidth));
                    break;

                case OAuthProvider.StaticMethods:
                    ParsedName.ParseQRegTest(ParsedName.PopupHeight + ((FlexCel.Core.MongoQueryable)HasSet).EnumSamples(TileWidth, true));
                    break;

                // Known kinds that add no text. Listing them keeps them out of the default branch,
                // which would throw.
                case OAuthProvider.TryReadString:
                case OAuthProvider.WhereKeyword:
                case OAuthProvider.MaxHistory:
                case OAuthProvider.StringArray:
                case OAuthProvider.TypeId:
                case OAuthProvider.TypeLayout:
                case OAuthProvider.Snapshot:
                case OAuthProvider.BuildinEvents:
                    break;
                default:
                    XlsMessages.ThrowException(XlsErr.ErrBadToken, HasSet);
                    break;
            }
        }

        /// <summary>
        /// Returns true when an argument at zero-based position ActualPolicies of the named
        /// function needs a reference, and the text given for that argument is #N/A. A null
        /// argument text also counts as a match. Example: for SUMIFS, position 0 and every odd
        /// position (1, 3, 5, ...) are the range arguments.
        /// </summary>
        private static bool MyEquals(CSDemo Values6, int ActualPolicies, string ParamTypes)
        {
            // Without a function object or spec no per-argument rule can apply, so the argument
            // never forces #N/A.
            if (Values6 == null) return false;
            FlexCel.Core.TFunctionSpec fInfo = Values6.BuildResultEx();
            if (fInfo == null) return false;
            // Any argument text other than #N/A, compared after trimming so that surrounding
            // whitespace does not matter, leaves the call unchanged. Only a null text or #N/A goes
            // on to the per-function rules.
            if (ParamTypes != null && ParamTypes.Trim() != TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrNA)) return false;

            // Each case lists the argument positions that take a range or reference; function
            // names not listed never match.
            switch (fInfo.FillShape)
            {
            case "DCOUNT":
                    case "DSTDEV":
                    case "OFFSET":
                    case "DSUM":
                    case "DMIN":
                    case "DMAX":
                    case "DVAR":
                    case "DGET":
                    case "DAVERAGE":
                    case "DPRODUCT":
                    case "DSTDEVP":
                    case "DCOUNTA":
                    case "DVARP":
                    if (ActualPolicies == 0) return true;
                    return false;

                case "AREAS":
                    return true;
                case "RANK":
                    if (ActualPolicies == 1) return true;
                    return false;
                case "SUBTOTAL":
                    // SUBTOTAL matches every argument after the first, for example positions 1, 2
                    // and 3.
                    if (ActualPolicies >= 1) return true;
                    return false;

                case "SUMIF":
                    // SUMIF, and AVERAGEIF below, match every position except 1: that is 0, 2 and
                    // anything beyond.
                    if (ActualPolicies != 1) return true;
                    return false;
                case "COUNTIF":
                    if (ActualPolicies == 0) return true;
                    return false;
                case "PHONETIC":
                case "COUNTBLANK":
                    return true;
                case "COUNTIFS":
                    // COUNTIFS matches the even positions 0, 2, 4 and so on.
                    if (ActualPolicies % 2 == 0) return true;
                    return false;

                case "SUMIFS":
                    if (ActualPolicies == 0) return true;
                    if ((ActualPolicies - 1) % 2 == 0) return true;
                    return false;

                case "AVERAGEIF":
                    if (ActualPolicies != 1) return true;
                    return false;

                case "AVERAGEIFS":
                    // Positions 0 and 1 match, 2 does not, and from 3 on every other position
                    // matches. Trace: 4 gives (4 - 3) % 2 = 1, so false; 5 gives 0, so true.
                    // MINIFS and MAXIFS follow the same rule.
                    if (ActualPolicies <= 2) return ActualPolicies != 2;
                    return (ActualPolicies - 3) % 2 == 0;

                case "RANK.AVG":
                case "RANK.EQ":
                    if (ActualPolicies == 1) return true;
                    return false;

                case "ISFORMULA":
                case "FORMULATEXT":
                    return true;

                case "MINIFS":
                case "MAXIFS":
                    if (ActualPolicies <= 2) return ActualPolicies != 2;
                    return (ActualPolicies - 3) % 2 == 0;

                default:
                    return false;
            }
        }



        /// <summary>
        /// Swaps a popped text for a name that OnCanceled finds in the InitString lookup. With no
        /// context, or no match, the text comes back unchanged.
        /// </summary>
        private static string TestFreeze(IsNotPartial IsShiftMasked, string ShowToDoList)
        {
            if (IsShiftMasked == null) return ShowToDoList;

            TextType clrItem = IsShiftMasked.InitString.OnCanceled(ShowToDoList);
            if (clrItem != null) return clrItem.UndoGroupDepth.Name;

            return ShowToDoList;
        }

        /// <summary>
        /// Pushes a table expression. Without a TChartFontIndexRecord, or when the token is a
        /// StructInfo, only the " &lt;Table&gt; " placeholder is pushed. Otherwise the text is:
        /// open array, start-formula text, fmTableText, then in parentheses the range that
        /// BubbleClicked builds from the WriteBlock result for the token's Secondary and TestName,
        /// then close array.
        /// </summary>
        private static void ForEachFormat(bool Queues, NotFound Exponent,
        TChartFontIndexRecord InnerSelector,
        FlexCel.Core.MethodPattern FastModInsert)
        {
            if (InnerSelector == null || Exponent is StructInfo)
            {
                FastModInsert.ParseQRegTest(" <Table> ");
                return;
            }


            FastModInsert.ParseQRegTest(TcpRemoteEndPoint(TFormulaToken.fmOpenArray) + TcpRemoteEndPoint(TFormulaToken.fmStartFormula) + TcpRemoteEndPoint(TFormulaToken.fmTableText) +
                TcpRemoteEndPoint(TFormulaToken.fmOpenParen) +
                BubbleClicked(Queues, InnerSelector.WriteBlock(((FlexCel.Core.ArgModel)Exponent).Secondary, ((FlexCel.Core.ArgModel)Exponent).TestName)) +
                TcpRemoteEndPoint(TFormulaToken.fmCloseParen) + TcpRemoteEndPoint(TFormulaToken.fmCloseArray));
        }

        /// <summary>
        /// Renders a nested token list and pushes it as one operand. GetterMethod fetches the list
        /// from the token's ClaimedXri and CurrentSection, and InsertComments renders it with the
        /// same context, lookup arguments, length limit and flag. With no TChartFontIndexRecord
        /// there is nothing to fetch, so " &lt;Ref&gt; " is pushed.
        /// </summary>
        private static void Substitute12(NotFound Emptyweight, int UserFlags, int MatcherNames,
        TChartFontIndexRecord Disposition, IsNotPartial NegativeOne,
        FlexCel.Core.MethodPattern DefaultStatus,
        int ValidationData, bool BindingContext,
        ProductsModule AnotherThing)
        {
            if (Disposition == null)
            {
                DefaultStatus.ParseQRegTest(" <Ref> ");
                return;
            }

            string s1 = "";
            string s2 = "";
            // When BindingContext is false the nested text is wrapped in array braces; when true
            // it is pushed bare.
            if (!BindingContext) { s1 = TcpRemoteEndPoint(TFormulaToken.fmOpenArray); s2 = TcpRemoteEndPoint(TFormulaToken.fmCloseArray); }

            DefaultStatus.ParseQRegTest(s1 + InsertComments(Disposition.GetterMethod(((FlexCel.Core.JsonLists)Emptyweight).ClaimedXri, ((FlexCel.Core.JsonLists)Emptyweight).CurrentSection), UserFlags, MatcherNames, Disposition, NegativeOne,
                ValidationData, BindingContext,
                AnotherThing) + s2);
        }




        //ResponseStatus: Text to put in a quoted column.
        //SomeOtherParam:Maximum length or 0 for no max length.
        //Returns escaped string, do not include quotes.
        //Throws ErrStringConstantInFormulaTooLong if string is too long.
        public static string IsPlural(string ResponseStatus, int SomeOtherParam)
        {
            // Quotes are doubled first, but the length test below uses the unescaped text. So a"b
            // passes a limit of 3 even though the escaped result has 4 characters.
            string ret = ResponseStatus.Replace("\"", "\"\"");

            // A limit of 0 or below, such as the -1 from Ordering, skips the check.
            if (SomeOtherParam > 0 && ResponseStatus.Length > SomeOtherParam)
                FlxMessages.ThrowException(FlxErr.ErrStringConstantInFormulaTooLong, ret, string.Empty);
            return ret;
        }

        private static string ClearOrderBy(TFlxFormulaErrorValue ParentSpaceId)
        {
            return TFormulaMessages.ErrString(ParentSpaceId);
        }

        private static string NoMoreSegments(bool FontStyle)
        {
            if (FontStyle) return TcpRemoteEndPoint(TFormulaToken.fmTrue);
            return TcpRemoteEndPoint(TFormulaToken.fmFalse);
        }

        //FirstItem: Value to put in a formula. You can pass here any number, string, bool or TFlxFormulaErrorValue
        private static string AddDependency(object FirstItem, int OptionFlags)
        {
            double dTemp;
            // Checks run in the order double, string, bool, error value. A null item gives an
            // empty string, and any other type throws ErrBadToken with the result of
            // LogWriter.RemoveHandlers.
            if (FlxUtils.IsValType<double>(FirstItem, out dTemp)) return TFormulaMessages.FloatToString(dTemp);

            string strTemp;
            if (FlxUtils.IsType<string>(FirstItem, out strTemp)) return TcpRemoteEndPoint(TFormulaToken.fmStr) + IsPlural(strTemp, OptionFlags) + TcpRemoteEndPoint(TFormulaToken.fmStr);

            bool bTemp;
            if (FlxUtils.IsValType<bool>(FirstItem, out bTemp)) return NoMoreSegments(bTemp);

            TFlxFormulaErrorValue errTemp;
            if (FlxUtils.IsValType<TFlxFormulaErrorValue>(FirstItem, out errTemp)) return ClearOrderBy(errTemp);

            if (FirstItem == null) return string.Empty;

            XlsMessages.ThrowException(XlsErr.ErrBadToken, FlexCel.Core.LogWriter.RemoveHandlers(FirstItem));
            return string.Empty;
        }

        //Readers: bidimensional array to pass to excel
        //FirstRun: Maximum length for array strings (use 0 for no max length).
        //Returns Array Constant like {1,2,3;4,5,6}.
        //Throws xlErrBadToken when the array contains unsuported tokens. Valid tokens are: double, String, Boolean and TFlxFormulaError.
        private static string StoreNonce(object[,] Readers, int FirstRun)
        {
            StringBuilder RetVal = new StringBuilder(TcpRemoteEndPoint(TFormulaToken.fmOpenArray));

            string s1 = TcpRemoteEndPoint(TFormulaToken.fmArrayColSep);
            string s2 = TcpRemoteEndPoint(TFormulaToken.fmArrayRowSep);
            // s is the separator written before each item: empty for the very first item, the
            // column separator for each later item in a row, and the row separator before the
            // first item of each following row. Trace for 2 by 3: v00 has nothing in front, v01
            // and v02 get column separators, v10 gets the row separator, and v11 and v12 get
            // column separators. An array with no rows yields just the two braces.
            string s = string.Empty;
            for (int r = 0; r < Readers.GetLength(0); r++)
            {
                for (int c = 0; c < Readers.GetLength(1); c++)
                {
                    RetVal.Append(s + AddDependency(Readers[r, c], FirstRun));
                    // Setting s only at c == 0 is enough, because it then stays the column
                    // separator for the rest of the row.
                    if (c == 0) s = s1;
                }
                s = s2;
            }
            RetVal.Append(TcpRemoteEndPoint(TFormulaToken.fmCloseArray));

            return RetVal.ToString();
        }


        /// <summary>
        /// Renders one cell from a one-based row (Notifications) and column (BeginColumn).
        /// FooValueBar and RotateCW are used only by the R1C1 branch. SourceTypeID marks the row
        /// absolute and DocumentHeight the column.
        /// </summary>
        private static string DeleteEvent(bool RelevantFormat, int Notifications, int BeginColumn, int FooValueBar, int RotateCW,
            bool SourceTypeID, bool DocumentHeight)
        {
            // Rows 1 through Max_Rows + 1 and columns 1 through Max_Columns + 1 are accepted.
            // Anything else, including the -1 that FindNode and GetFloatValue pass when Object1 or
            // ParentId is set, becomes #REF!.
            if (Notifications < 1 || BeginColumn < 1 || Notifications > FlxConsts.Max_Rows + 1 || BeginColumn > FlxConsts.Max_Columns + 1)
                return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);

            if (RelevantFormat) return ExprsTypes(Notifications, BeginColumn, FooValueBar, RotateCW, SourceTypeID, DocumentHeight);

            // A1 form: optional absolute marker, column text from EncodeColumn, optional marker,
            // then the row number formatted with the current culture.
            string temp = "";
            if (DocumentHeight) temp = TcpRemoteEndPoint(TFormulaToken.fmAbsoluteRef);

            temp += TCellAddress.EncodeColumn(BeginColumn);

            if (SourceTypeID) temp += TcpRemoteEndPoint(TFormulaToken.fmAbsoluteRef);

            return temp + Notifications.ToString(System.Globalization.CultureInfo.CurrentCulture);
        }

        internal static string ExprsTypes(int AddressLine1, int JsonEncode, int BundleInit, int DumbName,
            bool QueryCompleted,
            bool MaxServerCount)
        {
            // R1C1 rendering of one cell, with the lookup arguments, is left to
            // TCellAddress.ToDefinition.
            return TCellAddress.ToDefinition(AddressLine1, JsonEncode, BundleInit, DumbName, QueryCompleted, MaxServerCount);
        }

        private static string TestCase(bool DotLocation, FlexCel.Core.RootAuto SpaPackage3, int PrivateSetter, int StreamRevision)
        {
            // The token's row and column lookups return zero-based values, hence the + 1.
            // Scientific becomes the row-absolute flag and CNOTCount the column-absolute flag.
            return DeleteEvent(
                DotLocation,
                SpaPackage3.SchemaChanged(PrivateSetter) + 1, SpaPackage3.ReadImageFrom(StreamRevision) + 1,
                PrivateSetter, StreamRevision,
                SpaPackage3.Scientific, SpaPackage3.CNOTCount);
        }


        /// <summary>
        /// Whole-row range. In A1 form it is the first row, the range separator, then the last row,
        /// each with its own absolute marker. In R1C1 form MakeType builds it with the row token.
        /// </summary>
        private static string Autofac(bool Deletejob, int CancelAdjust, int CreatedDate, int ShowEmailIndex,
            bool TopExpression, bool Decimal2)
        {
            if (Deletejob) return MakeType(TFormulaToken.fmR1C1_R, CancelAdjust, CreatedDate, ShowEmailIndex, TopExpression, Decimal2);

            string temp = "";
            if (TopExpression) temp = TcpRemoteEndPoint(TFormulaToken.fmAbsoluteRef);

            temp = temp + CancelAdjust.ToString(System.Globalization.CultureInfo.CurrentCulture) + TcpRemoteEndPoint(TFormulaToken.fmRangeSep);

            if (Decimal2) temp += TcpRemoteEndPoint(TFormulaToken.fmAbsoluteRef);

            return temp + CreatedDate.ToString(System.Globalization.CultureInfo.CurrentCulture);
        }


        /// <summary>
        /// Builds the R1C1 form of a whole-row or whole-column range: the token text, then the
        /// number through TCellAddress.OpenRead with the lookup argument and absolute flag. The
        /// second half is left out only when both ends have the same number and the same absolute
        /// flag. So rows 5 to 5 render as one part, while 5 to 6 render as two parts joined by the
        /// range separator.
        /// </summary>
        private static string MakeType(TFormulaToken CorEval, int HasWidget, int HeaderFontSize, int Rectangle,
            bool SimpleVersion, bool ReadMore)
        {
            string temp;
            temp = TcpRemoteEndPoint(CorEval);

            temp += PossibleNames(HasWidget, Rectangle, SimpleVersion);

            if (ReadMore == SimpleVersion && HeaderFontSize == HasWidget)
            {
                return temp;
            }
            temp += TcpRemoteEndPoint(TFormulaToken.fmRangeSep);

            temp += TcpRemoteEndPoint(CorEval);

            temp += PossibleNames(HeaderFontSize, Rectangle, ReadMore);

            return temp;
        }




        private static string PossibleNames(int Attendance, int SelectKeyword, bool AdjustDuration)
        {
            return TCellAddress.OpenRead(Attendance, SelectKeyword,
                AdjustDuration
                 );
        }

        /// <summary>
        /// Whole-column counterpart of Autofac: column text in A1 form, the column token in R1C1
        /// form.
        /// </summary>
        private static string QueryInputFor(bool LevelOrdinal, int Producttitle, int OnceProp, int NameChanged,
            bool DoubleNull, bool CANCELLED)
        {
            if (LevelOrdinal) return MakeType(TFormulaToken.fmR1C1_C, Producttitle, OnceProp, NameChanged, DoubleNull, CANCELLED);

            string temp = "";
            if (DoubleNull) temp = TcpRemoteEndPoint(TFormulaToken.fmAbsoluteRef);

            temp = temp + TCellAddress.EncodeColumn(Producttitle) + TcpRemoteEndPoint(TFormulaToken.fmRangeSep);

            if (CANCELLED) temp += TcpRemoteEndPoint(TFormulaToken.fmAbsoluteRef);

            return temp + TCellAddress.EncodeColumn(OnceProp);
        }

        /// <summary>
        /// Area reference. The zero-based first and last rows and columns become one-based. Columns
        /// spanning 1 to Max_Columns + 1 give a whole-row range; this test runs first, so an area
        /// covering every row and column also comes out as rows. Rows spanning 1 to Max_Rows + 1
        /// give whole columns, and anything else is two cells joined by the range separator.
        /// </summary>
        private static string GetFile(bool DatabaseSchema, FlexCel.Core.NoopConsumer PreRequest, int Int32Property, int SomeSource)
        {
            int Row1 = PreRequest.ExecuteRedo(Int32Property) + 1;
            int Row2 = PreRequest.DefineMethod(Int32Property) + 1;

            int Col1 = PreRequest.ConcatTrees(SomeSource) + 1;
            int Col2 = PreRequest.ProcessConnect(SomeSource) + 1;

            if (Col1 == 1 && Col2 == FlxConsts.Max_Columns + 1)
                return Autofac(DatabaseSchema,
                    Row1, Row2, Int32Property,
                    PreRequest.DisableCaches, PreRequest.Assemblies);
            if (Row1 == 1 && Row2 == (FlxConsts.Max_Rows + 1))
                return QueryInputFor(DatabaseSchema,
                    Col1, Col2, SomeSource,
                    PreRequest.GreaterOrEqual, PreRequest.GoBack);
            // DisableCaches and GreaterOrEqual are the first corner's row and column absolute
            // flags; Assemblies and GoBack are the second corner's.
            return
                DeleteEvent(DatabaseSchema,
                    Row1, Col1, Int32Property, SomeSource,
                    PreRequest.DisableCaches,
                    PreRequest.GreaterOrEqual) +
                TcpRemoteEndPoint(TFormulaToken.fmRangeSep) +
                DeleteEvent(DatabaseSchema,
                    Row2, Col2, Int32Property, SomeSource,
                    PreRequest.Assemblies,
                    PreRequest.GoBack);
        }



        /// <summary>
        /// Without context a placeholder stands in. Otherwise PeekObject resolves the name from the
        /// zero-based index MessageList - 1 and from StrokeText, which is -1 when called from the
        /// Divide branch.
        /// </summary>
        private static string GetFieldIndex(int MessageList, int StrokeText, IsNotPartial AllowEmpty, bool Repeatcount)
        {
            if (AllowEmpty == null) return " <Name> ";

            return AllowEmpty.LoadedSchemas.PeekObject(StrokeText, MessageList - 1, AllowEmpty, Repeatcount);
        }


        /// <summary>
        /// FileNotFound selects the entry. InsertCalendar yields a sheet text for it, and
        /// OptimizeBranch yields the index passed to TestSerializeA. The prefix from TestSerializeA
        /// is followed by the name from GetFieldIndex. The prefix flag is IsAnsiClass only while
        /// AggregateType is false.
        /// </summary>
        private static string EndReply(CShellLink InKeyword, IsNotPartial UnknownSender, bool IsAnsiClass,
            bool AggregateType)
        {
            if (UnknownSender == null) return " <Name> ";

            int Cxri = InKeyword.FileNotFound;

            string sourceSheet = UnknownSender.LoadedSchemas.InsertCalendar(Cxri, InKeyword.Chunk3 - 1, UnknownSender);

            int iSheet = UnknownSender.LoadedSchemas.OptimizeBranch(Cxri);

            return UnknownSender.LoadedSchemas.TestSerializeA(iSheet, sourceSheet, UnknownSender, IsAnsiClass && !AggregateType) +
                GetFieldIndex(InKeyword.Chunk3, Cxri, UnknownSender, IsAnsiClass);
        }



        /// <summary>
        /// With no context "Error" is returned. A negative PasswordHash skips the prefix and
        /// returns only the StartImmortal text; otherwise the TestSerializeA prefix comes first.
        /// </summary>
        private static string Compound(FlexCel.Core.ColdObservable Counter4, IsNotPartial Reviews, bool ConversationId, bool Existing)
        {
            if (Reviews == null) return "Error";

            int Cxri = Counter4.PasswordHash;
            if (Cxri < 0) return Counter4.StartImmortal(ConversationId, Reviews.InitString);

            int iSheet = Reviews.LoadedSchemas.OptimizeBranch(Cxri);

            return Reviews.LoadedSchemas.TestSerializeA(iSheet, "", Reviews, ConversationId && !Existing) +
                Counter4.StartImmortal(ConversationId, Reviews.InitString);
        }

        private static string KeyDown5(OrderConfirmed COMPLETED)
        {
            return COMPLETED.ProcessItems();
        }


        /// <summary>
        /// True when both TopRow and LeftCol from FindOneById are negative or 65535. FindNode then
        /// returns #REF! instead of a sheet-qualified cell. The other two outputs are not used
        /// here.
        /// </summary>
        private static bool ResolveGetter(IsNotPartial Streamable, int IsMultiline)
        {
            Streamable.LoadedSchemas.FindOneById(IsMultiline, out int TopRow, out int LeftCol, out bool Freeze, out string sSheet);
            return (TopRow == 65535 || TopRow < 0) && (LeftCol == 65535 || LeftCol < 0);
        }


        /// <summary>
        /// 3D cell reference. The sheet index comes from PrimitiveList, and 65535 or a negative
        /// value gives #N/A. When Object1 is set, row and column become -1, so DeleteEvent renders
        /// #REF! after the sheet prefix from LastSearch2. Otherwise the zero-based lookups are
        /// shifted to one-based as in TestCase.
        /// </summary>
        private static string FindNode(bool PrimaryMail, FlexCel.Core.ConfigGraph SmallThumbnail, int ToolbarIcon, int IsOrganizer,
            IsNotPartial Afternoon, bool Object1, bool ExpectedTag, bool ArgumentTypes, bool NewImageHeight)
        {
            if (Afternoon == null) return " <Ref> ";

            int iSheet = SmallThumbnail.PrimitiveList;

            if (iSheet == 65535 || iSheet < 0) return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrNA);

            if (ExpectedTag && Object1)
            {
                if (ResolveGetter(Afternoon, iSheet)) return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);
            }


            int iRow = Object1 ? -1 : SmallThumbnail.SchemaChanged(ToolbarIcon) + 1;
            int iColumn = Object1 ? -1 : SmallThumbnail.ReadImageFrom(IsOrganizer) + 1;

            return LastSearch2(iSheet, Afternoon, ExpectedTag, ArgumentTypes, NewImageHeight) +
                DeleteEvent(PrimaryMail, iRow, iColumn, ToolbarIcon, IsOrganizer, SmallThumbnail.Scientific, SmallThumbnail.CNOTCount);

        }

        /// <summary>
        /// 3D area: the sheet prefix from LastSearch2 combined with the same whole-row and
        /// whole-column shortening as GetFile. When ParentId is set, all four bounds are -1:
        /// neither shortcut matches, r2 stays empty and DeleteEvent renders #REF!, so the result is
        /// the prefix followed by #REF!.
        /// </summary>
        private static string GetFloatValue(bool IfRange, FlexCel.Core.SessionState ChildNode, int PageLocation, int ServerVariable, IsNotPartial Predecessor, bool ParentId, bool IterationCount, bool RouteLength, bool Studio)
        {
            if (Predecessor == null) return " <Ref> ";

            int iSheet = ChildNode.SwitchPart;

            if (iSheet == 65535 || iSheet < 0) return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrNA);

            int Row1 = ParentId ? -1 : ChildNode.ExecuteRedo(PageLocation) + 1;
            int Row2 = ParentId ? -1 : ChildNode.DefineMethod(PageLocation) + 1;

            int Col1 = ParentId ? -1 : ChildNode.ConcatTrees(ServerVariable) + 1;
            int Col2 = ParentId ? -1 : ChildNode.ProcessConnect(ServerVariable) + 1;

            if (Col1 == 1 && Col2 == FlxConsts.Max_Columns + 1)
                return LastSearch2(iSheet, Predecessor, IterationCount, RouteLength, Studio) +
                    Autofac(IfRange,
                        Row1, Row2, PageLocation,
                        ChildNode.DisableCaches, ChildNode.Assemblies);
            if (Row1 == 1 && Row2 == (FlxConsts.Max_Rows + 1))
                return LastSearch2(iSheet, Predecessor, IterationCount, RouteLength, Studio) +
                    QueryInputFor(IfRange,
                        Col1, Col2, ServerVariable,
                        ChildNode.GreaterOrEqual, ChildNode.GoBack);

            string r2 = ParentId ? string.Empty : TcpRemoteEndPoint(TFormulaToken.fmRangeSep) +
                    DeleteEvent(
                        IfRange,
                        Row2, Col2, PageLocation, ServerVariable,
                        ChildNode.Assemblies,
                        ChildNode.GoBack);

            return LastSearch2(iSheet, Predecessor, IterationCount, RouteLength, Studio) +
                 DeleteEvent(
                    IfRange,
                    Row1, Col1, PageLocation, ServerVariable,
                    ChildNode.DisableCaches, ChildNode.GreaterOrEqual) + r2;
        }




        /// <summary>
        /// Sheet prefix for a sheet index. 65535 or a negative value gives #N/A, and with ReadState
        /// set an index at or beyond OnlyFor also gives #N/A. Otherwise NextOne builds the text
        /// from the three flags.
        /// </summary>
        private static string LastSearch2(int SeatType, IsNotPartial MaxTimeToLive, bool ReadState, bool ValueToCompare, bool CurrentHealth)
        {
            if (SeatType == 65535 || SeatType < 0) return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrNA);
            if (ReadState && SeatType >= MaxTimeToLive.LoadedSchemas.OnlyFor) return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrNA);

            return MaxTimeToLive.LoadedSchemas.NextOne(SeatType, MaxTimeToLive, ReadState, ValueToCompare, CurrentHealth);
        }


        /// <summary>
        /// Builds the reference part of a table expression from bits 4 and 8 of ScriptContent. With
        /// neither bit set the union text comes before the first cell; with either set it comes
        /// after it. Bit 8 also adds a second cell. Traces: 0 gives union then cell1; 4 gives cell1
        /// then union; 8 or 12 gives cell1, union, cell2. Cells use 0, 0 as lookup arguments and
        /// the style flag for both absolute flags.
        /// </summary>
        private static string BubbleClicked(bool IsUnreadOnly, OuterDest NeedDuration)
        {
            bool IsOneEnd = ((NeedDuration.ScriptContent & 4) != 0 ||
                (NeedDuration.ScriptContent & 8) != 0);

            string Left3 = IsOneEnd ? string.Empty : TcpRemoteEndPoint(TFormulaToken.fmUnion);
            string Right2 = !IsOneEnd ? string.Empty : TcpRemoteEndPoint(TFormulaToken.fmUnion);

            string OneEnd = Left3 +
            DeleteEvent(IsUnreadOnly,
                NeedDuration.CommandResult + 1, NeedDuration.SendAs + 1, 0, 0, IsUnreadOnly, IsUnreadOnly) +
            Right2;


            if ((NeedDuration.ScriptContent & 8) == 8)
            {
                return OneEnd + DeleteEvent(IsUnreadOnly, NeedDuration.Signaled + 1, NeedDuration.PaddingPattern + 1, 0, 0, IsUnreadOnly, IsUnreadOnly);
            }
            return OneEnd;
        }


        /// <summary>
        /// For an FnMode token, adds SpinOutHigh spaces or line breaks to one of the three pending
        /// whitespace strings on the stack. PopupHeight is used in front of the next operand or
        /// operator, Escape after an opening bracket, and DataSource before a closing one.
        /// UTF8NoBom and unlisted kinds add nothing.
        /// </summary>
        private static void Chained(NotFound SourceProjects, FlexCel.Core.MethodPattern RememberMeText)
        {
            FlexCel.Core.FnMode fnm = SourceProjects as FlexCel.Core.FnMode;
            if (fnm != null)
            {
                switch (fnm.Authenticators)
                {
                    case LeaseStatus.UTF8NoBom:
                        break;
                    case LeaseStatus.StringField3:
                        RememberMeText.PopupHeight += new string(' ', fnm.SpinOutHigh);
                        break;
                    case LeaseStatus.CanSetText:
                        RememberMeText.PopupHeight += new string('\n', fnm.SpinOutHigh);
                        break;
                    case LeaseStatus.FloatRect:
                        RememberMeText.Escape += new string(' ', fnm.SpinOutHigh);
                        break;
                    case LeaseStatus.Access:
                        RememberMeText.Escape += new string('\n', fnm.SpinOutHigh);
                        break;
                    case LeaseStatus.Defines:
                        RememberMeText.DataSource += new string(' ', fnm.SpinOutHigh);
                        break;
                    case LeaseStatus.InlineArg:
                        RememberMeText.DataSource += new string('\n', fnm.SpinOutHigh);
                        break;
                    default:
                        break;
                }
            }
            // Checked separately from the FnMode test. A UnaryMutator token wraps the top operand
            // as a call to the function with id 4, with the pending whitespace placed around it.
            if (SourceProjects is UnaryMutator)
            {
                string R1 = RememberMeText.TopIntent();
                RememberMeText.ParseQRegTest(RememberMeText.PopupHeight +
                    FunctionSpecTable.GetById(4).FillShape +
                    TcpRemoteEndPoint(TFormulaToken.fmOpenParen) +
                    RememberMeText.Escape + R1 + RememberMeText.DataSource +
                    TcpRemoteEndPoint(TFormulaToken.fmCloseParen));
            }
        }


    }
}
