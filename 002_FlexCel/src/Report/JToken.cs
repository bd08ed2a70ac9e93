/*
 * Turns the text of a template cell into a TOneCellValue whose nodes, appended through PerformCopy
 * in text order, are literal pieces and tag nodes. MakeMemberName scans for tag openers and hands
 * the text between tags to AddLiteral. For each tag it uses IsJsonType to find the matching
 * closer, and FormatCommas to split the tag into an upper-cased name and the text inside its
 * parentheses. Known names are dispatched to node builders; other names are resolved against the
 * context fields, the owner's expressions, variables and functions, a default after the parameter
 * delimiter, or a data-set lookup. Parameter lists are split by KeySet (fixed count) or
 * RandomShuffle (any count), both of which rely on IsJsonType to skip quoted text and nested
 * parentheses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using FlexCel.Core;

namespace FlexCel.Report
{
    /// <summary>
    /// This class is only to be used from FlexCelReport code, it contains internal methods to parse the tags in a cell value
    /// and build a tree of TOneCellValue nodes.
    /// </summary>
	internal static class JToken
	{
        #region static

        /// <summary>
        /// Picks the nearer of two IndexOf results, treating negative values as "not found". (5, 3)
        /// gives 3, (5, -1) gives 5, (-1, 4) gives 4, and (-1, -1) gives -1.
        /// </summary>
        internal static int AdjustTag(int First, int Second)
        {
            if (First >= 0)
            {
                if (Second >= 0)
                {
                    return Math.Min(First, Second);
                }

                return First;
            }

            if (Second >= 0)
            {
                return Second;
            }

            return -1;

        }

        /// <summary>
        /// Appends Text[Position..EndPos) to Cell as a plain value node, then moves Position to
        /// EndPos so the caller's scan resumes after the piece. When Source is a TRichString, the
        /// piece is rebuilt from that rich source and the start offset, so it stays tied to the
        /// matching range of the rich text.
        /// </summary>
        private static void AddLiteral(object Source, string Text, int EndPos, ref int Position, TOneCellValue Cell)
        {
            object Literal = Text.Substring(Position, EndPos - Position);
            TRichString RichSource = Source as TRichString;
            if (RichSource != null) Literal = new TRichString((string)Literal, RichSource, Position);
            Cell.PerformCopy(new ProdTypeA(Cell, Literal));
            Position = EndPos;
        }


        #endregion static
        /// <summary>
        /// Advances Position to the end of the current parameter, or to the end of the tag when StopAtTagEnd is true.
        /// </summary>
        /// <param name="Position"></param>
        /// <param name="StopAtTagEnd"></param>
        internal static void IsJsonType(string Expression, ref int Position, bool StopAtTagEnd)
        {
            // Count is the nesting depth of tag openers, Paren the depth of parentheses, and
            // InString whether the scan is inside quotes. Only text outside strings changes the
            // two depths.
            int Count = 0;
            int Paren = 0;
            bool InString = false;
            // On a break, Position is not advanced, so it is left on the delimiter or on the first
            // character of the closing tag. If no break happens, Position ends equal to
            // Expression.Length. For example, with "a,(b,c),d" and a start of 0, the scan stops at
            // 1; from 2 it skips the comma inside the parentheses and stops at 7.
            while (Position < Expression.Length)
            {
                // A quote opens a string, and the next quote closes it, unless that quote is
                // immediately followed by another. The doubled pair is an escaped quote: the extra
                // one is skipped, so text like "a""b" stays one string.
                if (Expression[Position] == ReportTag.StrQuote)
                {
                    if (!InString)
                        InString = true;
                    else if (Position + 1 < Expression.Length && Expression[Position + 1] == ReportTag.StrQuote)
                        Position++;
                    else
                        InString = false;
                }
                else if (!InString)
                {
                    // A close parenthesis with no open one before it, as in "a)b", makes Paren
                    // negative and throws at once.
                    if (Expression[Position] == ReportTag.StrOpenParen)
                        Paren++;
                    else if (Expression[Position] == ReportTag.StrCloseParen)
                    {
                        Paren--;
                        if (Paren < 0)
                            FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, Expression[Position], Position, Expression);
                    }
                    else if (Paren == 0) //paren not part of the expresion. Note that they are not the actual tags ( <#.....>), going inside would cause an error.
                    {
                        // IndexOf(..., Position) == Position tests whether the opener or closer
                        // string starts exactly here. A closer only counts while a tag is open, so
                        // a stray closer at depth 0 is plain text. A parameter delimiter ends the
                        // parameter only at depth 0 for both tags and parentheses.
                        if (Expression.IndexOf(ReportTag.StrOpen, Position, StringComparison.Ordinal) == Position)
                            Count++;
                        else if (Expression.IndexOf(ReportTag.StrClose, Position, StringComparison.Ordinal) == Position && Count > 0)
                        {
                            Count--;
                            // With StopAtTagEnd, the scan ends on the closer that balances the
                            // first opener. A closer that merely returns a nested tag to depth 1
                            // keeps the scan going.
                            if (Count == 0 && StopAtTagEnd)
                                break;

                            if (Count < 0)
                                FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ReportTag.StrClose, Position, Expression);
                        }
                        else if (Count == 0 && Expression[Position] == ReportTag.ParamDelim)
                            break;
                    }
                }

                Position++;
            }

            // After the loop, an unterminated string, an unmatched open parenthesis or an unclosed
            // tag each raise their own error. This happens even if a delimiter break ended the
            // scan early.
            if (InString)
                FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, Expression);

            if (Paren > 0)
                FlxMessages.ThrowException(FlxErr.ErrMissingParen, Expression);

            if (Count > 0)
                FlxMessages.ThrowException(FlxErr.ErrMissingEOT, Expression);
        }

        /// <summary>
        /// Returns the content of a string without quotation marks.
        /// If Value is not a quoted string, returns Value.
        /// </summary>
        /// <param name="Value"></param>
        internal static object TypeAttribute(TRichString Value)
        {
            // A null value is returned unchanged. The quoted check needs at least two characters,
            // so a single quote character is returned as it stands. Only the outer pair is
            // removed: doubled quotes inside are not collapsed.
            if (Value == null) return Value;
            // A bare pair of quotes gives the empty text.
            if (Value.Length >= 2 && Value[0] == ReportTag.StrQuote && Value[Value.Length - 1] == ReportTag.StrQuote)
                return Value.Substring(1, Value.Length - 2);
            return Value;
        }

        /// <summary>
        /// Returns the text inside the quotes if the value is quoted; otherwise converts it with the given workbook.
        /// </summary>
        /// <param name="Workbook">The workbook used to convert the text.</param>
        /// <param name="Text">The string to convert.</param>
        /// <param name="XF">Format index, updated by the conversion.</param>
        internal static object Donate(ExcelFile Workbook, TRichString Text, ref int XF)
        {
            // Quoted text becomes a literal string and XF is left untouched. Any other text goes
            // to Workbook.ConvertString, which may change XF through the ref parameter; callers
            // then parse the result with that XF.
            if (Text.Length >= 2 && Text[0] == ReportTag.StrQuote && Text[Text.Length - 1] == ReportTag.StrQuote)
                return Text.Substring(1, Text.Length - 2);
            return Workbook.ConvertString(Text, ref XF);
        }

        /// <summary>
        /// Splits a tag body at its first open parenthesis. For example, "Format( a , b )" gives
        /// TagName "FORMAT" and TagParams " a , b ". Only the name is trimmed; the parameters keep
        /// their inner spaces.
        /// </summary>
        internal static void FormatCommas(TRichString Tag, out string TagName, out TRichString TagParams)
        {
            string StringWithParam = Tag.ToString();
            int IndexParen = StringWithParam.IndexOf(ReportTag.StrOpenParen);
            // With no parenthesis, the whole body is the name and TagParams stays empty.
            if (IndexParen < 0) IndexParen = StringWithParam.Length;

            TagName = StringWithParam.Substring(0, IndexParen).Trim().ToUpperInvariant();

            TagParams = new TRichString();
            // The check needs at least one character after the parenthesis. So "X(" leaves
            // TagParams empty, while "X()" gives an empty parameter text.
            if (IndexParen + 1 < StringWithParam.Length)
            {
                TagParams = Tag.Substring(IndexParen).Trim();
                // After trimming, the parameter part must also end in a close parenthesis. So
                // "X(a) b" throws because its last character is 'b'.
                if (TagParams[0] != ReportTag.StrOpenParen || TagParams[TagParams.Length - 1] != ReportTag.StrCloseParen)
                    FlxMessages.ThrowException(FlxErr.ErrMissingParen, TagParams);

                TagParams = TagParams.Substring(1, TagParams.Length - 2);
            }
        }

        /// <summary>
        /// FormatCommas always fills TagName and TagParams, even when the name is not a known tag.
        /// The value-replacement path in MakeMemberName depends on both of them.
        /// </summary>
        private static bool TryGetTagType(TRichString Tag, out string TagName, out TRichString TagParams, ref TValueType TagType)
        {
            FormatCommas(Tag, out TagName, out TagParams);
            return ReportTag.TryGetTag(TagName, out TagType);
        }


        /// <summary>
        /// Requires exactly Result.Length arguments: fewer or more both throw.
        /// </summary>
        internal static void ShowBalloon(TRichString Tag, TRichString Params, TRichString[] Result)
        {
            KeySet(Tag, Params, Result, false);
        }

        /// <summary>
        /// Fills Result with consecutive top-level arguments of Params; each piece is untrimmed and
        /// includes its surrounding spaces. For example, with "a,b" and two slots, the scan stops
        /// at 1 ("a"), then at 3, which is the end ("b"); Position becomes 4, which is not below 3,
        /// so no excess error occurs. With three slots, the third scan starts at 4, beyond the end,
        /// and reports missing arguments. Empty Params still yields one empty argument.
        /// </summary>
        internal static void KeySet(TRichString Tag, TRichString Params, TRichString[] Result, bool AllowMissing)
        {
            int Position = 0;

            for (int i = 0; i < Result.Length; i++)
            {
                int Start = Position;
                IsJsonType(Params.ToString(), ref Position, false);
                // Once the previous argument ended at the end of Params, Position is Length + 1,
                // and IsJsonType returns it unchanged. With AllowMissing, the remaining slots stay
                // null, while slot 0 is always filled.
                if (Position > Params.Length)
                {
                    if (AllowMissing) return;
                    FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Tag);
                }
                Result[i] = Params.Substring(Start, Position - Start);
                Position++;
            }

            if (Position < Params.Length)
                FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, Tag);
        }


        /// <summary>
        /// Appends every top-level argument of Params to Result, however many there are. Empty
        /// Params gives one empty piece, and a trailing delimiter adds an empty last piece: "a,b,"
        /// gives "a", "b" and "".
        /// </summary>
        internal static void RandomShuffle(TRichString Tag, TRichString Params, List<TRichString> Result)
        {
            int Position = 0;
            do
            {
                int Start = Position;
                IsJsonType(Params.ToString(), ref Position, false);
                if (Position <= Params.Length)
                    Result.Add(Params.Substring(Start, Position - Start));

                Position++;
            } while (Position <= Params.Length);
        }


        /// <summary>
        /// Maps a range type name, compared without regard to case, to one of four DMDSLBase
        /// values. Any other name raises ErrUnknownRangeType, with the name and the tag in the
        /// message.
        /// </summary>
        internal static DMDSLBase GetBaseMethod(string RangeTypeName, string Tag)
        {
            if (string.Equals(RangeTypeName, ReportTag.ColFull1, StringComparison.OrdinalIgnoreCase))
                return DMDSLBase.NextMsgId;
            if (string.Equals(RangeTypeName, ReportTag.RowFull1, StringComparison.OrdinalIgnoreCase))
                return DMDSLBase.TheParent;
            if (string.Equals(RangeTypeName, ReportTag.ColRange1, StringComparison.OrdinalIgnoreCase))
                return DMDSLBase.TokenCookieKey;
            if (string.Equals(RangeTypeName, ReportTag.RowRange1, StringComparison.OrdinalIgnoreCase))
                return DMDSLBase.ProvRsaFull;

            FlxMessages.ThrowException(FlxErr.ErrUnknownRangeType, RangeTypeName, Tag);
            return DMDSLBase.Int32Null;
        }


        /// <summary>
        /// Binds the arguments of a user expression call to the expression's declared parameter
        /// names (Versions). The argument count must match exactly. Each name is trimmed and mapped
        /// to its argument, which passes through Donate (quoted text stays literal) and then
        /// ParseNew, so an argument may itself hold tags. If the expression declares no names, any
        /// non-blank parameter text throws, and the result is null.
        /// </summary>
        private static EventSpec ParseExpressionParams(ReflectBlendOp Expression, TRichString Tag, TRichString Params, ExcelFile Workbook, TransformToSsa Context, AddressOne Range, FlexCelReport Owner)
        {
            List<TRichString> Args = new List<TRichString>();
            // XF starts at -1 and is passed by ref through every Donate call, so a format picked
            // up while converting one argument carries into the later ones.
            int XF = -1;
            RandomShuffle(Tag, Params, Args);

            EventSpec Result = null;
            if (Expression.Versions != null && Expression.Versions.Length > 0)
            {
                Result = new EventSpec();
                // Because RandomShuffle always yields at least one piece, a one-parameter
                // expression called with empty parentheses gets a single empty argument rather
                // than a missing-argument error.
                if (Args.Count < Expression.Versions.Length) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Tag);
                if (Args.Count > Expression.Versions.Length) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, Tag);

                for (int i = 0; i < Expression.Versions.Length; i++)
                {
                    Result.Add(Expression.Versions[i].Trim(), ParseNew(Donate(Workbook, Args[i], ref XF), Workbook, Context, XF, Range, Owner));
                }
            }
            else if (Params.Trim().Length > 0) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, Tag);

            return Result;
        }

        #region Parse
        /// <summary>
        /// Entry point for nested values such as tag parameters and expression bodies; Option is
        /// always false on this path.
        /// </summary>
        internal static TOneCellValue ParseNew(object Value, ExcelFile Workbook, TransformToSsa Context, int XF, AddressOne Range, FlexCelReport Owner)
        {
            return MakeMemberName(Value, Workbook, Context, XF, Range, Owner, false);
        }


        /// <summary>
        /// Option is used only when a tag falls through to the data-set lookup at the end. Range
        /// must be non-null for the relative row and column delete cases, which read
        /// Range.TestClient.
        /// </summary>
        internal static TOneCellValue MakeMemberName(object CellValue, ExcelFile Workbook, TransformToSsa Context, int XF, AddressOne Range, FlexCelReport Owner, bool Option)
        {
            // These four owner tables are read once per call. With no Owner, all of them are null:
            // format tags add nothing, and name lookups skip straight to the later fallbacks.
            NullExpression Formats = null;
            if (Owner != null) Formats = Owner.MajorVersion;

            ModelDto3 Variables = null;
            if (Owner != null) Variables = Owner.HelpInvoked;

            TriggerUtils Expressions = null;
            if (Owner != null) Expressions = Owner.DefaultValue;

            LeafLong Functions = null;
            if (Owner != null) Functions = Owner.StackDepth;

            // The element starts with the caller's XF and with no row or column format attached.
            // Only the FormatRow and FormatCol tags set those fields.
            TOneCellValue Element = new TOneCellValue(Workbook);
            Element.SafeSettlement = XF;
            Element.Isinst = null;
            Element.Calls = null;
            Element.CheckGreen = null;
            Element.CreateHandler = null;

            // Values that are not text, including null, become a single value node with no tag
            // parsing.
            if (!(CellValue is string) && !(CellValue is TRichString))
            {
                Element.PerformCopy(new ProdTypeA(Element, CellValue));
                return Element;
            }

            // Output is the plain text used to find positions; Textual is the rich form that tag
            // bodies are cut from, so rich runs stay available for the FontIndex lookup.
            string Output = CellValue.ToString();
            TRichString Textual = CellValue as TRichString;
            if (Textual == null) Textual = new TRichString(Output);

            int Offset = 0;
            // Each pass either emits the literal text up to the next opener or consumes one whole
            // tag, and Offset always moves forward. Because the loop is a do-while, an empty text
            // still runs once and yields one empty literal.
            do
            {
                int Open = Output.IndexOf(ReportTag.StrOpen, Offset, StringComparison.Ordinal);

                int Close = -1; //we don't want the closing ">", closing ">" are only searched when a formula is to be parsed.

                // Close is always -1 here, so Start is the next opener position, or -1 when none
                // is left.
                int Start = AdjustTag(Open, Close);

                // If the next opener is not at Offset, the text from Offset to that opener (or to
                // the end when none is left) becomes a literal. For example, with seven characters
                // before the first opener, the first pass emits those seven and sets Offset to 7.
                // The next pass then finds Start equal to Offset and parses the tag.
                if (Start != Offset)
                {
                    if (Start < 0) Start = Output.Length;
                    AddLiteral(CellValue, Output, Start, ref Offset, Element);
                }
                else
                {
                    int End = Start;
                    int NumStart = 0;
                    int LinesRead = 0;

                    // IsJsonType with StopAtTagEnd leaves End on the first character of the
                    // balancing closer, and LinesRead = 1 keeps that character out of the body.
                    // NumStart skips the opener, plus one '#' right after it when present. A
                    // missing closer throws ErrMissingEOT inside IsJsonType.
                    if (Start == Open)
                    {
                        IsJsonType(Output, ref End, true);
                        LinesRead = 1;
                        NumStart = ReportTag.StrOpen.Length;
                        if (Start + ReportTag.StrOpen.Length < Output.Length && Output[Start + ReportTag.StrOpen.Length] == '#') NumStart++;
                    }
                    else
                    {//Close
                        End = Output.Length - 1;
                        NumStart = 2;
                    }

                    if (End < 0)
                    {
                        AddLiteral(CellValue, Output, Output.Length, ref Offset, Element);
                    }
                    else
                    {
                        // The body runs from Offset + NumStart up to End - 1. For example, with
                        // Offset 10, NumStart 2 and End 15, it starts at 12 with length 15 - 12 -
                        // 1 + 1 = 3.
                        TRichString Substring = Textual.Substring(Offset + NumStart, End - (Offset + NumStart) - LinesRead + 1);

                        TRichString TagParams = null;
                        string TagName = string.Empty;
                        TValueType TagType = TValueType.Comment;

                        #region Variables and collections map
                        // A known tag name is dispatched by type. A Comment tag adds no node, so
                        // the tag disappears from the output.
                        if (TryGetTagType(Substring, out TagName, out TagParams, ref TagType))
                        {
                            switch (TagType)
                            {
                                case TValueType.Comment:
                                    break;

                                case TValueType.IF:
                                    Element.PerformCopy(RefCmp.ColumnDouble(Workbook, Context, XF, Range, Owner, Element, Substring, TagParams));
                                    break;

                                case TValueType.Evaluate:
                                    Element.PerformCopy(new TextLayer(Substring.ToString(), Element, new QueryWrapper(TagParams.ToString(), Workbook, Range, Owner, Context)));
                                    break;

                                case TValueType.Equal:
                                    Element.PerformCopy(DirtyFlagMap.SetSnapshot(Workbook, Context, XF, Range, Owner, Substring.ToString(), Element, TagParams, -1));
                                    break;

                                // Preprocess only sets a flag on the element and emits no node.
                                case TValueType.Preprocess:
                                    Element.SiteUrl = true;
                                    break;

                                #region Variable Declarations
                                case TValueType.Defined:
                                    Element.PerformCopy(new LeafVBClass(Element, Substring, TagParams, Context, Owner, Range));
                                    break;

                                case TValueType.DefinedFormat:
                                    // Without an owner format table, this tag is silently dropped.
                                    // The parameter is parsed with XF -1, so it can contain tags
                                    // of its own but does not inherit the cell's format.
                                    if (Formats == null) break;
                                    {
                                        int IndexedNew = -1;
                                        TOneCellValue FormatValue = ParseNew(TagParams.ToString(), Workbook, Context, IndexedNew, Range, Owner);
                                        Element.PerformCopy(DebugModeFlag.PushFront(Substring.ToString(), Element, FormatValue, Formats));
                                    }
                                    break;

                                case TValueType.FormatCell:
                                    if (Formats == null) break;
                                    {
                                        int IndexedNew = -1;
                                        TOneCellValue FormatValue = ParseNew(TagParams.ToString(), Workbook, Context, IndexedNew, Range, Owner);
                                        Element.PerformCopy(LoggerImpl.ToArgb(Substring.ToString(), Element, new TableAttribute(Formats, null, FormatValue)));
                                    }
                                    break;

                                // Exactly one argument is required. It is compared, without
                                // trimming and without regard to case, to the formula tokens for
                                // true and false, so surrounding spaces make it invalid.
                                case TValueType.Html:
                                    TRichString[] HtmlParams = new TRichString[1];
                                    ShowBalloon(Substring, TagParams, HtmlParams);
                                    bool IsHtml = false;
                                    if (string.Equals(HtmlParams[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase)) IsHtml = true;
                                    else if (!string.Equals(HtmlParams[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
                                        FlxMessages.ThrowException(FlxErr.ErrInvalidHtmlParam, HtmlParams[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), TFormulaMessages.TokenString(TFormulaToken.fmTrue));

                                    Element.PerformCopy(new RouteBuilder(Substring.ToString(), Element, IsHtml));
                                    break;

                                case TValueType.FormatRange:
                                    if (Formats == null) break;
                                    {
                                        // Exactly two arguments are required; each one is parsed
                                        // separately with XF -1.
                                        TRichString[] FormatParams = new TRichString[2];
                                        ShowBalloon(Substring, TagParams, FormatParams);
                                        int IndexedNew = -1;
                                        TOneCellValue Width = ParseNew(FormatParams[0].ToString(), Workbook, Context, IndexedNew, Range, Owner);
                                        TOneCellValue Height = ParseNew(FormatParams[1].ToString(), Workbook, Context, IndexedNew, Range, Owner);
                                        Element.PerformCopy(new RefValueExpr(Substring.ToString(), Element, new TableAttribute(Formats, Width, Height)));
                                    }
                                    break;

                                // Instead of wrapping the value, the parsed row format and the
                                // format table are stored on the element, and a plain TableResult
                                // marks the tag's place. FormatCol below does the same with the
                                // column fields.
                                case TValueType.FormatRow:
                                    if (Formats == null) break;
                                    {
                                        int IndexedNew = -1;
                                        TOneCellValue RowFormat = ParseNew(TagParams.ToString(), Workbook, Context, IndexedNew, Range, Owner);
                                        Element.CheckGreen = RowFormat;
                                        Element.Isinst = Formats;
                                        Element.PerformCopy(new TableResult(Substring.ToString(), TagType, -1));
                                    }
                                    break;

                                case TValueType.FormatCol:
                                    if (Formats == null) break;
                                    {
                                        int IndexedNew = -1;
                                        TOneCellValue ColFormat = ParseNew(TagParams.ToString(), Workbook, Context, IndexedNew, Range, Owner);
                                        Element.CreateHandler = ColFormat;
                                        Element.Calls = Formats;
                                        Element.PerformCopy(new TableResult(Substring.ToString(), TagType, -1));
                                    }
                                    break;

                                // Up to five arguments are accepted, and slots after the last one
                                // given stay null.
                                case TValueType.RowHeight:
                                    TRichString[] RowHeightParams = new TRichString[5];
                                    KeySet(Substring, TagParams, RowHeightParams, true);
                                    Element.PerformCopy(new FlexCel.Core.NodeHelper(Substring.ToString(), Element, RowHeightParams));
                                    break;

                                case TValueType.ColumnWidth:
                                    TRichString[] ColumnWidthParams = new TRichString[4];
                                    KeySet(Substring, TagParams, ColumnWidthParams, true);
                                    Element.PerformCopy(new Planerator(Substring.ToString(), Element, ColumnWidthParams));
                                    break;

                                case TValueType.AutofitSettings:
                                    // Slot 0 is always filled, because KeySet never runs past the
                                    // end on its first scan. That is why only it is read directly,
                                    // while slots 1 to 4 go through CheckText.
                                    TRichString[] AutofitParams = new TRichString[5];
                                    KeySet(Substring, TagParams, AutofitParams, true);
                                    Element.PerformCopy(new QuartzThread(Substring.ToString(), Element, AutofitParams[0].ToString().Trim(), KnownTypeCache.CheckText(AutofitParams[1]).Trim(), KnownTypeCache.CheckText(AutofitParams[2]).Trim(), KnownTypeCache.CheckText(AutofitParams[3]).Trim(), KnownTypeCache.CheckText(AutofitParams[4]).Trim()));
                                    break;

                                // The first argument is parsed as a value. The second is a range
                                // type name checked by GetBaseMethod, which throws on an unknown
                                // name.
                                case TValueType.DeleteRange:
                                    int IndexedDel = -1;
                                    TRichString[] DeleteParams = new TRichString[2];
                                    ShowBalloon(Substring, TagParams, DeleteParams);
                                    Element.PerformCopy(new Logging(Substring.ToString(), Element, new JsonTextWriter(ParseNew(DeleteParams[0].ToString(), Workbook, Context, IndexedDel, Range, Owner), GetBaseMethod(DeleteParams[1].ToString(), Substring.ToString()))));
                                    break;

                                case TValueType.DeleteRow:
                                    // A full delete spans from 1 to Max_Columns + 1. A relative
                                    // delete is limited to Left and Right of Range.TestClient, so
                                    // Range must be non-null. DeleteCol mirrors this with rows and
                                    // Top and Bottom.
                                    bool Relative = IsFullDelete(Substring, TagParams);
                                    if (Relative)
                                        Element.PerformCopy(new ReturnOrigin(Substring.ToString(), Element, new Layout(0, 1, FlxConsts.Max_Columns + 1)));
                                    else
                                        Element.PerformCopy(new ReturnOrigin(Substring.ToString(), Element, new Layout(0, Range.TestClient.Left, Range.TestClient.Right)));
                                    break;

                                case TValueType.DeleteCol:
                                    bool Relative2 = IsFullDelete(Substring, TagParams);
                                    if (Relative2)
                                        Element.PerformCopy(new EntryThisSym(Substring.ToString(), Element, new ProfileFields(0, 1, FlxConsts.Max_Rows + 1)));
                                    else
                                        Element.PerformCopy(new EntryThisSym(Substring.ToString(), Element, new ProfileFields(0, Range.TestClient.Top, Range.TestClient.Bottom)));
                                    break;

                                case TValueType.MergeRange:
                                    TRichString[] MergeParams = new TRichString[1];
                                    ShowBalloon(Substring, TagParams, MergeParams);
                                    Element.PerformCopy(new SettingsModule(Workbook, Context, Range, Owner, Substring.ToString(), Element, MergeParams[0].ToString()));
                                    break;

                                case TValueType.Formula:
                                    Element.PerformCopy(new BoolParser(Substring.ToString(), Element));
                                    break;

                                case TValueType.Ref:
                                    // Ref accepts any number of arguments, all passed untrimmed.
                                    List<TRichString> RefParams = new List<TRichString>();
                                    RandomShuffle(Substring, TagParams, RefParams);
                                    Element.PerformCopy(new FlexCel.Core.GeoNearHits(Workbook, Element, Substring.ToString(), RefParams));
                                    break;

                                case TValueType.ImgSize:
                                    Element.PerformCopy(GeneralDTO.AddBaseTypes(Workbook, Context, Range, Owner, Element, Substring, TagParams));
                                    break;

                                case TValueType.ImgPos:
                                    Element.PerformCopy(ImageActions.AppendRow(Workbook, Context, Range, Owner, Element, Substring, TagParams));
                                    break;

                                case TValueType.ImgFit:
                                    Element.PerformCopy(CompileResult.MoveOffsetTo(Workbook, Context, Range, Owner, Element, Substring, TagParams));
                                    break;

                                case TValueType.ImgDelete:
                                    Element.PerformCopy(new AsExpression(KnownTypeCache.CheckText(Substring), Element));
                                    break;

                                case TValueType.Lookup:
                                    Element.PerformCopy(KeyType.SetIsAssigned(Workbook, Context, Range, Owner, Element, Substring, TagParams));
                                    break;
                                #endregion

                                #region Repeaters & sets
                                case TValueType.Array:
                                    Element.PerformCopy(GroupByBuilder.SkipFormatter(Workbook, Context, Range, Owner, Element, Substring, TagParams));
                                    break;

                                case TValueType.Include:
                                    // Without an owner, Include leaves only a TableResult marker.
                                    if (Owner != null)
                                        Element.PerformCopy(UniqueInput.NotEncoded(Workbook, Context, Range, Owner, Element, Substring, TagParams));
                                    else
                                        Element.PerformCopy(new TableResult(Substring.ToString(), TagType, -1));

                                    break;

                                case TValueType.Regex:
                                    Element.PerformCopy(CStringId.SumOfQueries(Workbook, Context, XF, Range, Owner, Element, Substring, TagParams));
                                    break;
                                #endregion

                                #region Page breaks
                                case TValueType.HPageBreak:
                                    Element.PerformCopy(new AttributeValue(Substring.ToString(), Element));
                                    break;

                                case TValueType.VPageBreak:
                                    Element.PerformCopy(new PipelineItem(Substring.ToString(), Element));
                                    break;

                                case TValueType.AutoPageBreaks:
                                    Element.PerformCopy(ClassWithTitle.IsPartialOnly(Substring, Element, TagParams));
                                    break;
                                #endregion

                                #region Other
                                case TValueType.Aggregate:
                                    Element.PerformCopy(Attributable.AddIncludeFile(Workbook, Context, XF, Element, Substring, TagParams, Range, Owner));
                                    break;

                                case TValueType.List:
                                    Element.PerformCopy(HistogramRgb.SwitchMode5(Workbook, Context, XF, Element, Substring, TagParams, Range, Owner));
                                    break;

                                case TValueType.DbValue:
                                    Element.PerformCopy(JsPack.OnSend(Workbook, Context, XF, Element, Substring, TagParams, Range, Owner));
                                    break;
                                #endregion
                                // Known tags with no case of their own become a TableResult
                                // carrying their tag type.
                                default:
                                    Element.PerformCopy(new TableResult(Substring.ToString(), TagType, -1));
                                    break;

                            }
                        }
                        #endregion
                        else
                        {
                            #region Value replacement
                            // A font index is taken only when the first rich run starts at the
                            // very first character of the tag body; otherwise it stays -1.
                            int FontIndex = -1;
                            if (Substring.RTFRunCount > 0 && Substring.RTFRun(0).FirstChar == 0)
                                FontIndex = Substring.RTFRun(0).FontIndex;

                            // The name path is used when the body has no data-set separator or the
                            // tag had parentheses. Any other body, a separator with no
                            // parentheses, goes to the data-set lookup.
                            if (Substring.ToString().IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal) < 0 || TagParams.Length > 0)
                            {
                                string StrSubstring = Substring.ToString();
                                // DbField is the body up to the first parameter delimiter, keeping
                                // its case and any parenthesised part. Field and variable lookups
                                // use DbField, while expressions and functions use the upper-cased
                                // TagName. The order is: context fields, expressions, variables,
                                // functions, the default after the delimiter, and finally
                                // ErrPropertyNotFound.
                                int FirstParam = StrSubstring.IndexOf(ReportTag.ParamDelim);
                                string DbField = FirstParam < 0 ? StrSubstring : StrSubstring.Substring(0, FirstParam);
                                if (Context.Field3 != null && Context.Field3.ContainsKey(DbField))
                                {
                                    Element.PerformCopy(new DirtyFlagMap(Substring.ToString(), Element, Context.Field3[DbField], FontIndex));
                                }
                                else if (Expressions != null && Expressions.ContainsKey(TagName))
                                {
                                    // While an expression body is being parsed, its name sits in
                                    // StreamContents, and that collection is handed to the nested
                                    // context. Reaching the same name again before it is removed
                                    // raises ErrCircularReference instead of recursing without
                                    // end.
                                    if (Context.StreamContents.ContainsKey(TagName))
                                        FlxMessages.ThrowException(FlxErr.ErrCircularReference, TagName);

                                    Context.StreamContents.Add(TagName, TagName);

                                    ReflectBlendOp Expression = Expressions[TagName];
                                    EventSpec ExpressionParams = ParseExpressionParams(Expression, Substring, TagParams, Workbook, Context, Range, Owner);

                                    // The expression body (Finders) is parsed in a fresh context
                                    // built from the shared name set and the bound parameters, and
                                    // it keeps this cell's XF.
                                    Element.PerformCopy(new DirtyFlagMap(Substring.ToString(), Element, ParseNew(Expression.Finders, Workbook, new TransformToSsa(Context.StreamContents, ExpressionParams), XF, Range, Owner), FontIndex));

                                    Context.StreamContents.Remove(TagName);
                                }
                                else if (Variables != null && Variables.ContainsKey(DbField))
                                {
                                    Element.PerformCopy(new GsaslSession(Substring.ToString(), Element, Variables[DbField], FontIndex));
                                }
                                else if (Functions != null && Functions.ContainsKey(TagName))
                                {
                                    Element.PerformCopy(FubuMode.ContentsEqual(Workbook, Context, Range, Owner, Functions[TagName], Element, Substring, TagParams, FontIndex));
                                }
                                else if (FirstParam >= 0)
                                {
                                    //Use the value written after the delimiter.
                                    TRichString TagText = Substring.Substring(FirstParam + 1);

                                    // The default text goes through Donate: quoted text stays
                                    // literal, and anything else is converted and may change XF
                                    // before the nested parse.
                                    Element.PerformCopy(new DirtyFlagMap(Substring.ToString(), Element, ParseNew(Donate(Workbook, TagText, ref XF), Workbook, Context, XF, Range, Owner), FontIndex));
                                }
                                else FlxMessages.ThrowException(FlxErr.ErrPropertyNotFound, DbField);
                            }
                            else
                            {
                                // Option reaches only this call.
                                Element.PerformCopy(SQLiteDelegate.SetCreated(Workbook, Context, XF, Element, Substring, Range, FontIndex, Owner, Option));
                            }
                            #endregion
                        }

                        // Scanning resumes right after position End, where the closer started.
                        Offset = End + 1;
                    }
                }
            } while (Offset < Output.Length);

            return Element;
        }
        #endregion

        /// <summary>
        /// Returns true (full) when there are no real arguments, or when the single argument is
        /// blank or equals StrFullDelete. It returns false for StrRelativeDelete and throws on any
        /// other word or on more than one argument. Empty parentheses give one empty piece from
        /// RandomShuffle, so they count as full. The words are compared without trimming, although
        /// the blank check does trim.
        /// </summary>
        private static bool IsFullDelete(TRichString Tag, TRichString Params)
        {
            List<TRichString> Args = new List<TRichString>();
            RandomShuffle(Tag, Params, Args);
            bool Relative = true;
            if (Args.Count == 1)
            {
                string S = KnownTypeCache.CheckText(Args[0]);
                if (S == null || S.Trim().Length == 0 || string.Equals(S, ReportTag.StrFullDelete, StringComparison.OrdinalIgnoreCase))
                    Relative = true;
                else if (string.Equals(S, ReportTag.StrRelativeDelete, StringComparison.OrdinalIgnoreCase))
                    Relative = false;
                else
                    FlxMessages.ThrowException(FlxErr.ErrInvalidRowColDelete, S, ReportTag.StrRelativeDelete, ReportTag.StrFullDelete);
            }
            else if (Args.Count > 1)
                FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, Tag.ToString());

            return Relative;
        }
	}
}
