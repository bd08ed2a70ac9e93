/*
 * Turns template text that mixes literal text with tag expressions into an ordered list of pieces
 * held by a TOneCellValue. GetClient finds each opening tag and copies the literal text before it
 * through WriteObject. It then uses CreateForIL to find the matching close, splits the tag into a
 * name and a parameter list with LoadMembers, and either dispatches on the tag type from
 * ReportTag.TryGetTag or resolves the name as a variable, named range, named format, named
 * expression or database field. Parameter lists are split by CreateForIL through GetForeignKey
 * (fixed count) or DelayedRaise (any count). Nested arguments are parsed again through AtomHat1,
 * which recurses into GetClient, and ClassName.IsScavenged counts named-range nesting across those
 * calls.
 */
using global::System;
using global::System.Collections.Generic;
using global::System.Globalization;
using global::System.Linq;
using global::System.Text;
using global::System.IO;
using global::System.Drawing;
using global::FlexCel.Core;
using global::FlexCel.Render;

namespace FlexCel.Report 
{
	/// <summary>
	/// Holds no fields: every method works only on its parameters, so the methods can be called in
	/// any order.
	/// </summary>
	internal static class TextboxHelper
	{
		/// <summary>
		/// Picks the earlier of two candidate positions, ignoring negative ones: (5, 3) gives 3,
		/// (5, -1) gives 5, and (-1, -1) gives -1, which means neither candidate matched.
		/// </summary>
		internal static int LoadClass(int ReadingMode, int Synthesized)
		{
			if (ReadingMode >= 0)
			{
				if (Synthesized >= 0)
                    return Math.Min(ReadingMode, Synthesized);

				return ReadingMode;
			}

			if (Synthesized >= 0)
				return Synthesized;

			return -1;
		}

        /// <summary>
        /// Emits MaxEvents from ItemConverter up to but not including InstructFile as one literal
        /// piece, then moves ItemConverter to InstructFile. For example, "ab" followed by a tag at
        /// 2, with ItemConverter 0 and InstructFile 2, emits "ab" and leaves ItemConverter at 2.
        /// </summary>
        static void WriteObject(object TitlebarHeight, string MaxEvents, int InstructFile, ref int ItemConverter, TOneCellValue MINUTE)
        {
            object s1 = MaxEvents.Substring(ItemConverter, InstructFile - ItemConverter);
            TRichString rtfValue = TitlebarHeight as TRichString;
            if (rtfValue != null)
            {
                //If resulting output is a rtf object, use the copied text properties                        
                s1 = new TRichString((string)s1, rtfValue, ItemConverter);
            }
            // The piece, plain string or rich text, is wrapped in a ValueFormatter and appended to
            // MINUTE in the order it was found.
            MINUTE.GetHeaderSize(new FlexCel.Core.ValueFormatter(MINUTE, s1));
            // Advancing the shared start index is what lets GetClient's loop make progress past
            // the copied text.
            ItemConverter = InstructFile;
        }


        /// <summary>
        /// Scans forward from RotateCCW, tracking quoted strings, parentheses and tag nesting. It
        /// stops at a parameter delimiter that is outside any string, parenthesis or tag, or, when
        /// HasGetHashCode is true, at the start of the close tag that balances the first open tag.
        /// Otherwise RotateCCW ends at OptionOne.Length, and callers compare it with the length to
        /// tell "stopped at a delimiter" from "ran to the end".
        /// </summary>
        internal static void CreateForIL(string OptionOne, ref int RotateCCW, bool HasGetHashCode)        
		{
			int OpenCount = 0;
            int ParenCount = 0;
            bool InString = false;
            while (RotateCCW < OptionOne.Length)
			{
                // A doubled quote inside a string is an escaped quote, so the second one is
                // skipped and the string stays open.
                if (OptionOne[RotateCCW] == ReportTag.StrQuote)
				{
					if (!InString)
						InString = true;
					else if ((RotateCCW + 1 < OptionOne.Length) && OptionOne[RotateCCW + 1] == ReportTag.StrQuote)
                        RotateCCW++;
                    else
						InString = false;
				}
				else
				{
					if (!InString)
					{				
                        // Parentheses count only outside strings; a close paren with no matching
                        // open paren throws at once with its position.
                        if (OptionOne[RotateCCW] == ReportTag.StrOpenParen)
						{
                            ParenCount++;
						}
                        else if (OptionOne[RotateCCW] == ReportTag.StrCloseParen)
						{
                            ParenCount--;
                            if (ParenCount < 0)
                                FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, OptionOne[RotateCCW], RotateCCW, OptionOne);
						}
						else if (ParenCount == 0)
						{
                            // IndexOf starting here and returning here is a case-insensitive "text
                            // starts at this position" test.
                            if (OptionOne.IndexOf(ReportTag.StrOpen, RotateCCW, StringComparison.OrdinalIgnoreCase) == RotateCCW)
							{
								OpenCount++;
							}
                            else if ((OptionOne.IndexOf(ReportTag.StrClose, RotateCCW, StringComparison.OrdinalIgnoreCase) == RotateCCW) && (OpenCount > 0))
							{
								OpenCount--;
								if (OpenCount == 0 && HasGetHashCode)
									break;

								if (OpenCount < 0)
                                    FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ReportTag.StrClose, RotateCCW, OptionOne);
							}
                            else if (OpenCount == 0 && OptionOne[RotateCCW] == ReportTag.ParamDelim)
							{
								break;
							}
						}
					}
				}
                // Advances one character even after matching a multi-character tag, so the rest of
                // that tag text is scanned as ordinary characters.
                RotateCCW++;
			}

			// These checks run after the loop, so an unclosed string or parenthesis is reported
			// whether the scan broke early or reached the end.
			if (InString)
                FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, OptionOne);

			if (ParenCount > 0)
                FlxMessages.ThrowException(FlxErr.ErrMissingParen, OptionOne);


			// Open tags are still counted only if the scan reached the end without finding the
			// balancing close tag.
			if (OpenCount > 0)
                FlxMessages.ThrowException(FlxErr.ErrMissingEOT, OptionOne);
		}

		/// <summary>
		/// Removes the quotes for a command only if it is quoted (i.e. "foo.bar" is converted to foo.bar, but "foo".bar stays the same "foo".bar).
		/// </summary>
		/// <param name="MaxServerCount"></param>
		/// <returns></returns>
		internal static TRichString SendLocation(TRichString MaxServerCount)
		{
			// Null passes straight through, so callers get null back rather than an exception.
			if (MaxServerCount == null) return MaxServerCount;

            // A quote at both ends is required. A string that is only two quotes gives the empty
            // text.
            if (MaxServerCount.Length >= 2
                && MaxServerCount[0] == ReportTag.StrQuote
                && MaxServerCount[MaxServerCount.Length - 1] == ReportTag.StrQuote)
			{
				// For example, "\"a.b\"" becomes a.b and "\"\"" becomes empty text; the inner text
				// keeps its rich formatting.
				return MaxServerCount.Substring(1, MaxServerCount.Length - 2);
			}
			return MaxServerCount;
		}


		/// <summary>
		/// Returns quoted text as a literal without its quotes and leaves GitRepoRoot untouched;
		/// any other text goes to RotateZoom.ConvertString, which can also update GitRepoRoot
		/// through the ref parameter.
		/// </summary>
		internal static object GetMaster(ExcelFile RotateZoom, TRichString BusinessPhones, ref int GitRepoRoot)
		{
			if (BusinessPhones == null) return null;

            if (BusinessPhones.Length >= 2
                && BusinessPhones[0] == ReportTag.StrQuote
                && BusinessPhones[BusinessPhones.Length - 1] == ReportTag.StrQuote)
			{
				return BusinessPhones.Substring(1, BusinessPhones.Length - 2);
			}

			return RotateZoom.ConvertString(BusinessPhones, ref GitRepoRoot);
		}

        /// <summary>
        /// Loads a command from a string like "CommandName(ParamList)"
        /// </summary>
        /// <param name="LocalInfo"></param>
        /// <param name="DeleteEmails"></param>
        /// <param name="PackageName"></param>
        internal static void LoadMembers(TRichString LocalInfo, out string DeleteEmails, out TRichString PackageName)
		{
			// The plain string is used for searching and naming, while LocalInfo is sliced for the
			// parameters so that their rich-text formatting is kept.
			string QCommand = LocalInfo.ToString();
            int paramStart = QCommand.IndexOf(ReportTag.StrOpenParen);
			if (paramStart < 0) paramStart = QCommand.Length;
			// The name is everything before the first open paren, trimmed and upper-cased
			// invariantly: "foo(x)" gives FOO with parameters x, and "foo" gives FOO with empty
			// parameters.
			DeleteEmails = QCommand.Substring(0, paramStart).Trim().ToUpperInvariant();
			PackageName = new TRichString();
			// "foo(" also gives FOO with empty parameters, because nothing follows the paren.
			if (paramStart + 1 < QCommand.Length)
			{
				PackageName = LocalInfo.Substring(paramStart).Trim();
                // If text follows the closing paren, as in "foo(x) y", the whole original string
                // becomes the name, untrimmed and not upper-cased, and the parameters are empty.
                if (PackageName[0] != ReportTag.StrOpenParen
                    || PackageName[PackageName.Length - 1] != ReportTag.StrCloseParen)
				{
					DeleteEmails = QCommand;
					PackageName = new TRichString();
					return;
				}
				PackageName = PackageName.Substring(1, PackageName.Length - 2);
			}

		}


        /// <summary>
        /// Both out values are filled even when the lookup fails, and GetClient relies on them in
        /// its variable-lookup branch. Returns true only when the upper-cased name is a known tag,
        /// with its type set through IsCacheValid.
        /// </summary>
        private static bool InitKeyAsync(TRichString IsListening, out string DataType, out TRichString ContextFactory, ref TValueType IsCacheValid)
		{
			LoadMembers(IsListening, out DataType, out ContextFactory);
			return ReportTag.TryGetTag(DataType, out IsCacheValid);
		}

		/// <summary>
		/// A strict split: IsCustom must receive exactly its length in arguments, and fewer or more
		/// both throw.
		/// </summary>
		internal static void AmIHealthyFork(TRichString OkCommand, TRichString Telescope, TRichString[] IsCustom)
		{
			GetForeignKey(OkCommand, Telescope, IsCustom, false);
		}

		/// <summary>
		/// Splits Combine into exactly ParentGroup.Length raw, untrimmed arguments. With D as the
		/// delimiter, "aDb" into two slots gives "a" (scan stops at 1, Start becomes 2) and "b"
		/// (scan reaches 3, Start becomes 4). With three slots, the third scan starts at 4 and
		/// stays there; because 4 &gt; 3, it throws for missing arguments, or, when Formats is
		/// true, stops and leaves the third slot null.
		/// </summary>
		internal static void GetForeignKey(TRichString Forename, TRichString Combine, TRichString[] ParentGroup, bool Formats)
		{
			int Start = 0;
			for (int i = 0; i < ParentGroup.Length; i++)
			{
				int StartIndex = Start;
				CreateForIL(Combine.ToString(), ref Start, false);
				// Start can exceed the length only when the previous argument already consumed the
				// end of the text.
				if (Start > Combine.Length)
				{
					if (Formats) break;

                    FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Forename.ToString());
				}

				ParentGroup[i] = Combine.Substring(StartIndex, Start - StartIndex);
                // Moves past the delimiter; after the last argument this makes Start one past the
                // end.
                Start++; //skip the delimiter
			}

			// Start still inside the text after every slot is filled means more delimiters remain,
			// so there are too many arguments.
			if (Start < Combine.Length)
                FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, Forename.ToString());
		}

		/// <summary>
		/// Appends as many arguments as the text holds. Empty text yields one empty argument, and
		/// "aD" yields "a" followed by an empty argument, because the scan starting at the end
		/// still adds the empty tail.
		/// </summary>
		internal static void DelayedRaise(TRichString Property3, TRichString BoolPrimitiveN, List<TRichString> DataSubtypeId)
		{
			int ParamStart = 0;
			do
			{
				int StartIndex = ParamStart;
				TextboxHelper.CreateForIL(BoolPrimitiveN.ToString(), ref ParamStart, false);
                if (ParamStart <= BoolPrimitiveN.Length)
					DataSubtypeId.Add(BoolPrimitiveN.Substring(StartIndex, ParamStart - StartIndex));
                ParamStart++; //skip the delimiter
			}
            while (ParamStart <= BoolPrimitiveN.Length);
		}

		/// <summary>
		/// Maps a range-type keyword, compared case-insensitively, to a GlowBlendOp. Any other
		/// keyword throws with both the keyword and the whole tag text OldState in the message.
		/// </summary>
		internal static GlowBlendOp GetInt(string JobStoreClass, string OldState)
		{
			if (string.Equals(JobStoreClass, ReportTag.ColFull1, StringComparison.OrdinalIgnoreCase))
                return GlowBlendOp.SetterCache;
			if (string.Equals(JobStoreClass, ReportTag.RowFull1, StringComparison.OrdinalIgnoreCase))
                return GlowBlendOp.Todoist;
			if (string.Equals(JobStoreClass, ReportTag.ColRange1, StringComparison.OrdinalIgnoreCase))
                return GlowBlendOp.LogsDirectory;
			if (string.Equals(JobStoreClass, ReportTag.RowRange1, StringComparison.OrdinalIgnoreCase))
                return GlowBlendOp.PRIME2;
			if (string.Equals(JobStoreClass, ReportTag.StrDontInsertRanges, StringComparison.OrdinalIgnoreCase))
                return GlowBlendOp.Prepayment;
            FlxMessages.ThrowException(FlxErr.ErrUnknownRangeType, JobStoreClass, OldState);
			return GlowBlendOp.HostServer;
		}
        
        /// <summary>
        /// Binds a call's arguments to a named range's declared parameter names. Each trimmed name
        /// maps to its argument, which is evaluated through GetMaster (quoted text stays literal)
        /// and then AtomHat1. The argument count must equal the parameter count exactly. A range
        /// without parameters returns null and accepts only blank argument text.
        /// </summary>
        private static BindingProxy GetEventLog(ATransientSet IsCovariant, TRichString Divide, TRichString DefaultCharset, ExcelFile TrueBool, CInt32Id CurrentHeader, Sprite Supported, FlexCelReport IsAssembly)
		{
			List<TRichString> List = new List<TRichString>();
			// One token variable is shared by all arguments, so a value ConvertString writes for
			// one argument is what the next argument starts with.
			int cellToken = -1;
			DelayedRaise(Divide, DefaultCharset, List);

			BindingProxy Res = null;

			if ((IsCovariant.SeqNoComparer != null) && (IsCovariant.SeqNoComparer.Length > 0))
			{
				Res = new BindingProxy();
				if (List.Count < IsCovariant.SeqNoComparer.Length)
                    FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Divide.ToString());
				if (List.Count > IsCovariant.SeqNoComparer.Length)
                    FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, Divide.ToString());

				for (int i = 0; i < IsCovariant.SeqNoComparer.Length; i++)
					Res.Add(IsCovariant.SeqNoComparer[i].Trim(), TextboxHelper.AtomHat1(TextboxHelper.GetMaster(TrueBool, List[i], ref cellToken), TrueBool, CurrentHeader, cellToken, Supported, IsAssembly));
			}
			else
			{
				if (DefaultCharset.Trim().Length > 0)
                    FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, Divide);
			}
			return Res;
		}

        /// <summary>
        /// A shortcut into GetClient with Outputs false and both trailing offsets zero.
        /// </summary>
        internal static TOneCellValue AtomHat1(object Slider, ExcelFile ImageAlign, CInt32Id BackgroundFill, int DataType, Sprite CurrentResults, FlexCelReport ActiveText)
		{
			return GetClient(Slider, ImageAlign, BackgroundFill, DataType, CurrentResults, ActiveText, false, 0, 0);
		}

        /// <summary>
        /// Main parser. Each pass either copies literal text up to the next opening tag or consumes
        /// one whole tag, appending the result to Res through GetHeaderSize. Tag arguments that
        /// hold values are parsed recursively through AtomHat1.
        /// </summary>
        internal static TOneCellValue GetClient(object Magenta, ExcelFile SignReturnTo, CInt32Id ClassName, int LBracketToken, Sprite PreviousChar, FlexCelReport IsWrapper, bool Outputs, int Throttle, int RotationX)
		{
			// These three lookups stay null when there is no report, so the named-format,
			// named-range and named-expression branches below are skipped.
			CreateBug NamedFormats = null;
			if (IsWrapper != null)
				NamedFormats = IsWrapper.UnitTest;
			
			XmlCodec NamedRanges = null;
			if (IsWrapper != null)
				NamedRanges = IsWrapper.DarkBlue;

            FindAllByTask NamedExpressions = null;
            if (IsWrapper != null)
                NamedExpressions = IsWrapper.LineNumber;

			TOneCellValue Res = new TOneCellValue(SignReturnTo);
		
			// All format-related slots start empty; only the FormatRow and FormatCol cases fill
			// them.
			Res.Radius = LBracketToken;
			Res.Launch = new UriElement(null, null);
			Res.RemoveBraces = new UriElement(null, null);
			Res.LockerObj = null;
			Res.StringField4 = null;
			Res.TaskContentML = null;
			Res.BufferQ = null;
            // Values that are not text, such as numbers, become a single piece and are never
            // scanned for tags.
            if (!(Magenta is string) && !(Magenta is TRichString))
			{
				Res.GetHeaderSize(new FlexCel.Core.ValueFormatter(Res, Magenta));
				return Res;
			}
	
			// Fmt is searched as a plain string, while Formula1 is sliced so that tag contents
			// keep their rich formatting.
			string Fmt = Magenta.ToString();
            TRichString Formula1 = Magenta as TRichString;

            if (Formula1 == null)
                Formula1 = new TRichString(Fmt);

			int Start = 0;
			do
			{

                int TextFound = Fmt.IndexOf(ReportTag.StrOpen, Start, StringComparison.OrdinalIgnoreCase);		
				int ModuleFound = -1;
                // ModuleFound stays -1, so LoadClass yields TextFound, or -1 when no opening tag
                // remains.
                int oCloseFile = TextboxHelper.LoadClass(TextFound, ModuleFound);

				// With no tag at Start, the literal text up to the tag, or to the end when there
				// is none, is emitted. The continue then re-checks the loop condition; once Start
				// reaches Fmt.Length, the loop ends.
				if (oCloseFile != Start) //an error, or some data behind.
				{
					if  (oCloseFile < 0) 
                        oCloseFile = Fmt.Length;

                    WriteObject(Magenta, Fmt, oCloseFile, ref Start, Res);
					continue;
				}

                int eot = oCloseFile;
				int StartCount = 0;
				int closes = 0;

				if (oCloseFile == TextFound)
				{
					// Leaves eot at the first character of the balancing close tag; a missing
					// close tag throws inside CreateForIL.
					TextboxHelper.CreateForIL(Fmt, ref eot, true);
					closes = 1;
                    StartCount = ReportTag.StrOpen.Length;
                    // One '#' directly after the opening tag is skipped as well, after checking
                    // that it lies within the text.
                    if (oCloseFile + ReportTag.StrOpen.Length < Fmt.Length
                        && Fmt[oCloseFile + ReportTag.StrOpen.Length] == '#')
						StartCount++;
				}
				else 
				{
					eot = Fmt.Length - 1;
					StartCount = 2;
				}

				if (eot < 0)
				{
					WriteObject(Magenta, Fmt, Fmt.Length, ref Start, Res);
					continue;
				}

				// With Start s, skip k and eot e, the content runs from s+k to e-1. For example,
				// s=0, k=2 and e=7 take 5 characters, from 2 to 6.
				TRichString cellFormula = Formula1.Substring(Start + StartCount, eot - (Start + StartCount) - closes + 1);
                TRichString mVarValue = null;
				string c;
                // Comment is only the starting value; it matters only if TryGetTag returns true
                // without changing the type.
                TValueType TypeHash = TValueType.Comment;

                if (TextboxHelper.InitKeyAsync(cellFormula, out c, out mVarValue, ref TypeHash))
                {
					switch (TypeHash)
					{
						// A comment tag adds no piece to the output.
						case TValueType.Comment: break;
						case TValueType.IF:
                            Res.GetHeaderSize(MiniLexer.ServerStatus(SignReturnTo, ClassName, LBracketToken, PreviousChar, IsWrapper, Res, cellFormula, mVarValue));
							break;
						case TValueType.IFS:
							Res.GetHeaderSize(Type1Point3.ProcessEntry(SignReturnTo, ClassName, LBracketToken, PreviousChar, IsWrapper, Res, cellFormula, mVarValue));
							break;
						case TValueType.SWITCH:
                            Res.GetHeaderSize(CorSymAddrKind.Split2(SignReturnTo, ClassName, LBracketToken, PreviousChar, IsWrapper, Res, cellFormula, mVarValue));
							break;
						case TValueType.Evaluate:
                            Res.GetHeaderSize(SsaBlock.LoadMenu(cellFormula.ToString(), mVarValue, Res, SignReturnTo, PreviousChar, IsWrapper, ClassName));
							break;
						case TValueType.Equal:
                            Res.GetHeaderSize(EventsModule.TryAddRule(SignReturnTo, ClassName, LBracketToken, PreviousChar, IsWrapper, cellFormula.ToString(), Res, mVarValue, ModuleFound));
							break;
						case TValueType.Preprocess:
                            // Preprocess only sets a flag on the result and adds no piece.
                            Res.LuisResultKey = true;
							break;
						case TValueType.Defined:
							Res.GetHeaderSize(new CodeMappings(Res, cellFormula, mVarValue, ClassName, IsWrapper, PreviousChar));
							break;
						case TValueType.DefinedFormat:
							// Without a report nothing is added. Otherwise the parameter text is
							// parsed as a nested value and paired with formats taken from the
							// report.
							if (IsWrapper != null)
							{
                                int cellToken = ModuleFound;
								TOneCellValue value1 = TextboxHelper.AtomHat1(mVarValue.ToString(), SignReturnTo, ClassName, cellToken, PreviousChar, IsWrapper);
								UriElement formats1 = new UriElement(IsWrapper.Three, IsWrapper.AtomServiceDoc);
								Res.GetHeaderSize(IconLoader.BaseDirTest(cellFormula.ToString(), Res, value1, formats1));
							}
							break;
						case TValueType.FormatCell:
							// The first argument is the value to format, and every later argument
							// is evaluated into the format array; both offsets are passed through.
							if (IsWrapper != null)
							{
								List<TRichString> args1 = new List<TRichString>();
								TextboxHelper.DelayedRaise(cellFormula, mVarValue, args1);
								if (args1.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, new object[] { cellFormula.ToString() });
                                int cellToken = ModuleFound;
								TOneCellValue value2 = TextboxHelper.AtomHat1(args1[0].ToString(), SignReturnTo, ClassName, cellToken, PreviousChar, IsWrapper);
                                TOneCellValue[] formats1 = TryWriteLock(SignReturnTo, ClassName, PreviousChar, IsWrapper, args1, 1);
								UriElement formats2 = new UriElement(IsWrapper.Three, IsWrapper.AtomServiceDoc);
								Res.GetHeaderSize(Resizer.IsDBNull(cellFormula.ToString(), Res, new DisplayHelper(formats2, null, value2, formats1, Throttle, RotationX)));
							}
							break;
						case TValueType.Html:
							// Exactly one argument is allowed, and it must match the formula token
							// for true or false, ignoring case; anything else throws.
							TRichString[] param1 = new TRichString[1];
							TextboxHelper.AmIHealthyFork(cellFormula, mVarValue, param1);
							bool isHtml = false;
							if (string.Equals(param1[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
								isHtml = true;
							else if (!string.Equals(param1[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
                                FlxMessages.ThrowException(FlxErr.ErrInvalidHtmlParam, param1[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), TFormulaMessages.TokenString(TFormulaToken.fmTrue));

							Res.GetHeaderSize(new DualConverter(cellFormula.ToString(), Res, isHtml));
							break;

						case TValueType.FormatRange:
							// Needs at least two arguments, the range's two values, before the
							// trailing format arguments.
							if (IsWrapper != null)
							{
								List<TRichString> args1 = new List<TRichString>();
								TextboxHelper.DelayedRaise(cellFormula, mVarValue, args1);
								if (args1.Count < 2) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, new object[] { cellFormula.ToString() });
                                int cellToken = ModuleFound;
								TOneCellValue value2 = TextboxHelper.AtomHat1(args1[0].ToString(), SignReturnTo, ClassName, cellToken, PreviousChar, IsWrapper);
								TOneCellValue value3 = TextboxHelper.AtomHat1(args1[1].ToString(), SignReturnTo, ClassName, cellToken, PreviousChar, IsWrapper);
                                TOneCellValue[] formats1 = TryWriteLock(SignReturnTo, ClassName, PreviousChar, IsWrapper, args1, 2);
								UriElement formats2 = new UriElement(IsWrapper.Three, IsWrapper.AtomServiceDoc);
								Res.GetHeaderSize(new MockDbFactory(cellFormula.ToString(), Res, new DisplayHelper(formats2, value2, value3, formats1, Throttle, RotationX)));
							}
							break;
						case TValueType.FormatRow:
							// The row value, its formats and the report formats are stored on Res
							// itself, and the added piece carries only the tag text and its type.
							if (IsWrapper != null)
							{
								List<TRichString> args1 = new List<TRichString>();
								TextboxHelper.DelayedRaise(cellFormula, mVarValue, args1);
								if (args1.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, new object[] { cellFormula.ToString() });
                                int cellToken = ModuleFound;
								TOneCellValue value2 = TextboxHelper.AtomHat1(args1[0].ToString(), SignReturnTo, ClassName, cellToken, PreviousChar, IsWrapper);
								Res.LockerObj = value2;
								Res.TaskContentML = TryWriteLock(SignReturnTo, ClassName, PreviousChar, IsWrapper, args1, 1);
								UriElement formats1 = new UriElement(IsWrapper.Three, IsWrapper.AtomServiceDoc);
								Res.Launch = formats1;

                                Res.GetHeaderSize(new ResolveOptions(cellFormula.ToString(), TypeHash, -1));
							}
							break;
						case TValueType.FormatCol:
							// The column counterpart of FormatRow, filling the separate column
							// slots on Res.
							if (IsWrapper != null)
							{
								List<TRichString> args1 = new List<TRichString>();
								TextboxHelper.DelayedRaise(cellFormula, mVarValue, args1);
								if (args1.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, new object[] { cellFormula.ToString() });
                                int cellToken = ModuleFound;
								TOneCellValue value2 = TextboxHelper.AtomHat1(args1[0].ToString(), SignReturnTo, ClassName, cellToken, PreviousChar, IsWrapper);
								Res.StringField4 = value2;
								Res.BufferQ = TryWriteLock(SignReturnTo, ClassName, PreviousChar, IsWrapper, args1, 1);
								UriElement formats1 = new UriElement(IsWrapper.Three, IsWrapper.AtomServiceDoc);
								Res.RemoveBraces = formats1;

                                Res.GetHeaderSize(new ResolveOptions(cellFormula.ToString(), TypeHash, -1));
							}
							break;
						case TValueType.RowHeight:
							// Up to five arguments are accepted; with GetForeignKey's lenient
							// mode, missing trailing ones stay null.
							TRichString[] param2 = new TRichString[5];
							TextboxHelper.GetForeignKey(cellFormula, mVarValue, param2, true);
							Res.GetHeaderSize(new TraceLog(cellFormula.ToString(), Res, param2, SignReturnTo, ClassName, PreviousChar, IsWrapper));
							break;
						case TValueType.ColumnWidth:
							TRichString[] param3 = new TRichString[5];
							TextboxHelper.GetForeignKey(cellFormula, mVarValue, param3, true);
							Res.GetHeaderSize(new FlexCel.Core.ParserState(cellFormula.ToString(), Res, param3, SignReturnTo, ClassName, PreviousChar, IsWrapper));
							break;
						case TValueType.AutofitSettings:
							TRichString[] param4 = new TRichString[5];
							TextboxHelper.GetForeignKey(cellFormula, mVarValue, param4, true);					
							// Slot 0 is always filled, because the first scan starts at 0 and
							// never exceeds the length; only slots 1 to 4 can be null.
							Res.GetHeaderSize(new SubDestination(cellFormula.ToString(), Res, param4[0].ToString().Trim(), Native32.LastSearch2(param4[1]).Trim(), Native32.LastSearch2(param4[2]).Trim(), Native32.LastSearch2(param4[3]).Trim(), Native32.LastSearch2(param4[4]).Trim()));
							break;
						case TValueType.DeleteRange:
							// Exactly two arguments: a nested value for the range, and a keyword
							// that GetInt turns into a range type.
							int theToken = -1;
							TRichString[] param5 = new TRichString[2];
							TextboxHelper.AmIHealthyFork(cellFormula, mVarValue, param5);
							Res.GetHeaderSize(new CacheManager(cellFormula.ToString(), Res, new NotAService(TextboxHelper.AtomHat1(param5[0].ToString(), SignReturnTo, ClassName, theToken, PreviousChar, IsWrapper), TextboxHelper.GetInt(param5[1].ToString(), cellFormula.ToString()), Throttle, RotationX)));
							break;
						case TValueType.DeleteRow:
							// Full deletion spans column bounds 1 to Max_Columns+1; relative
							// deletion uses the Left and Right bounds from PreviousChar.TimeHours.
							if (TextboxHelper.CtorGoodXri(cellFormula, mVarValue))
								Res.GetHeaderSize(new GreenFoo(cellFormula.ToString(), Res, new SpecificWriter(0, 1, FlxConsts.Max_Columns + 1, 0)));
							else
								Res.GetHeaderSize(new GreenFoo(cellFormula.ToString(), Res, new SpecificWriter(0, PreviousChar.TimeHours.Left, PreviousChar.TimeHours.Right, 0)));
							break;
						case TValueType.DeleteCol:
							// The same choice as DeleteRow, but with row bounds 1 to Max_Rows+1,
							// or the Top and Bottom bounds from PreviousChar.TimeHours.
							if (TextboxHelper.CtorGoodXri(cellFormula, mVarValue))
								Res.GetHeaderSize(new ManProcSymMips(cellFormula.ToString(), Res, new ConfigGraph(0, 1, FlxConsts.Max_Rows + 1, 0)));
							else
								Res.GetHeaderSize(new ManProcSymMips(cellFormula.ToString(), Res, new ConfigGraph(0, PreviousChar.TimeHours.Top, PreviousChar.TimeHours.Bottom, 0)));
							break;
						case TValueType.MergeRange:
							TRichString[] param6 = new TRichString[1];
							TextboxHelper.AmIHealthyFork(cellFormula, mVarValue, param6);
							Res.GetHeaderSize(new OffOnConverter(SignReturnTo, ClassName, PreviousChar, IsWrapper, cellFormula.ToString(), Res, param6[0].ToString()));
							break;
						case TValueType.Formula:
							Res.GetHeaderSize(new GenericItem(cellFormula.ToString(), Res));
							break;
						case TValueType.Ref:
							// Ref takes any number of arguments, passed on unevaluated.
							List<TRichString> args = new List<TRichString>();
							TextboxHelper.DelayedRaise(cellFormula, mVarValue, args);
							Res.GetHeaderSize(new MedianEffect(SignReturnTo, ClassName, PreviousChar, IsWrapper, Res, cellFormula.ToString(), args));
							break;
						case TValueType.ImgSize:
							Res.GetHeaderSize(BulkReadResult.NextStage(SignReturnTo, ClassName, PreviousChar, IsWrapper, Res, cellFormula, mVarValue));
							break;
						case TValueType.ImgPos:
							Res.GetHeaderSize(Controller1.NoRulesTest(SignReturnTo, ClassName, PreviousChar, IsWrapper, Res, cellFormula, mVarValue));
							break;
						case TValueType.ImgFit:
							Res.GetHeaderSize(PersonForXml.TestNull(SignReturnTo, ClassName, PreviousChar, IsWrapper, Res, cellFormula, mVarValue));
							break;
						case TValueType.ImgDelete:
							Res.GetHeaderSize(new FlexCel.Core.LeafList(Native32.LastSearch2(cellFormula), Res));
							break;
						case TValueType.Lookup:
							Res.GetHeaderSize(GeoJsonPolygon.GetDbProvider(SignReturnTo, ClassName, PreviousChar, IsWrapper, Res, cellFormula, mVarValue));
							break;
						case TValueType.Array:
							Res.GetHeaderSize(Foreach.QueryableGroup(SignReturnTo, ClassName, PreviousChar, IsWrapper, Res, cellFormula, mVarValue));
							break;
						case TValueType.Include:
							// Without a report, Include falls back to the same generic piece as
							// unhandled tags.
							if (IsWrapper != null)
								Res.GetHeaderSize(PartialFactory.RemovePair(SignReturnTo, ClassName, PreviousChar, IsWrapper, Res, cellFormula, mVarValue));
							else
								Res.GetHeaderSize(new ResolveOptions(cellFormula.ToString(), TypeHash, -1));
							break;
						case TValueType.Regex:
							Res.GetHeaderSize(ImageLinks.DoCompare(SignReturnTo, ClassName, LBracketToken, PreviousChar, IsWrapper, Res, cellFormula, mVarValue));
							break;
						case TValueType.HPageBreak:
							Res.GetHeaderSize(new PrepareFlags(cellFormula.ToString(), Res));
							break;
						case TValueType.VPageBreak:
							Res.GetHeaderSize(new FieldTreeNode(cellFormula.ToString(), Res));
							break;
						case TValueType.AutoPageBreaks:
							Res.GetHeaderSize(QnAMakerDialog.StartOf(cellFormula, Res, mVarValue));
							break;
						case TValueType.Aggregate:
                            Res.GetHeaderSize(NameSnippet.ExecuteRedo(SignReturnTo, ClassName, LBracketToken, Res, cellFormula, mVarValue, PreviousChar, IsWrapper));
							break;
						case TValueType.List:
							Res.GetHeaderSize(DockItemStatus.ToJsonBytes(SignReturnTo, ClassName, LBracketToken, Res, cellFormula, mVarValue, PreviousChar, IsWrapper));
							break;
						case TValueType.DbValue:
							Res.GetHeaderSize(LengthAdapter.FormatList(SignReturnTo, ClassName, LBracketToken, Res, cellFormula, mVarValue, PreviousChar, IsWrapper));
							break;

						default:
                            // Tag types without their own handling add a piece that records only
                            // the text and the type.
                            Res.GetHeaderSize(new ResolveOptions(cellFormula.ToString(), TypeHash, -1));
							break;
					}
				}
				else
				{
					// Keeps the font of the first rich-text run, but only if that run starts at
					// the first character of the tag; otherwise it stays -1.
					int predefinedTextFormat = -1;
					if (cellFormula.RTFRunCount > 0 && cellFormula.RTFRun(0).FirstChar == 0) 
						predefinedTextFormat = cellFormula.RTFRun(0).FontIndex;

					int splitPoint = cellFormula.ToString().IndexOf(ReportTag.DbSeparator, StringComparison.OrdinalIgnoreCase);
					// Without a separator, or when parentheses supplied parameters, the name is
					// looked up in this order: OutIdx, named ranges, named formats, named
					// expressions, then an inline delimited value. A separator with no parameters
					// always means a database field.
					if (splitPoint < 0 || mVarValue.Length > 0)
					{
                        string varName = c;
						// c is the upper-cased name from LoadMembers. Only its part before the
						// first delimiter is used as the lookup key.
						int doubleQuote = varName.IndexOf(ReportTag.ParamDelim);
						string varFirstChunk = doubleQuote < 0 ? varName : varName.Substring(0, doubleQuote);
                        if ((object)ClassName.OutIdx != null && ClassName.OutIdx.ContainsKey(varFirstChunk))
						{
							Res.GetHeaderSize(new EventsModule(cellFormula.ToString(), Res, ClassName.OutIdx[varFirstChunk], predefinedTextFormat));
						}
                        else if ((object)NamedRanges != null && NamedRanges.ContainsKey(varFirstChunk))
						{   
							// IsWrapper is non-null here because NamedRanges was only set from it.
							// The depth counter rises for each nested range expansion, and once it
							// passes the report's recursion limit a circular reference is
							// reported.
							ClassName.IsScavenged++;
							if (ClassName.IsScavenged > IsWrapper.ExpressionRecursionLimit)
                                FlxMessages.ThrowException(FlxErr.ErrCircularReference, varFirstChunk);

							ATransientSet range = NamedRanges[varFirstChunk];
                            BindingProxy referenceTokens = TextboxHelper.GetEventLog(range, cellFormula, mVarValue, SignReturnTo, ClassName, PreviousChar, IsWrapper);
                            // The range body is parsed recursively with a fresh CInt32Id that
                            // carries the current depth and the bound parameter values.
                            Res.GetHeaderSize(new EventsModule(cellFormula.ToString(), Res, TextboxHelper.AtomHat1(range.FloorTypeName, SignReturnTo, new CInt32Id(ClassName.IsScavenged, referenceTokens), LBracketToken, PreviousChar, IsWrapper), predefinedTextFormat));
							ClassName.IsScavenged--;
						}
						else if ((object)NamedFormats != null && NamedFormats.ContainsKey(varFirstChunk))
						{
							Res.GetHeaderSize(new ThemeManager(cellFormula.ToString(), Res, NamedFormats[varFirstChunk], predefinedTextFormat));
                        }
                        else if ((object)NamedExpressions != null && NamedExpressions.ContainsKey(varFirstChunk))
                        {
                            Res.GetHeaderSize(ColorPair.EndNode(SignReturnTo, ClassName, PreviousChar, IsWrapper, NamedExpressions[varFirstChunk], Res, cellFormula, mVarValue, predefinedTextFormat));
                        }
						else if (doubleQuote >= 0)
						{
							// The text after the first delimiter becomes the value, through
							// GetMaster. LBracketToken is passed by ref, so the token that
							// conversion produces is the one handed to AtomHat1.
							TRichString cell = cellFormula.Substring(doubleQuote + 1);
							Res.GetHeaderSize(new EventsModule(cellFormula.ToString(CultureInfo.InvariantCulture), Res, TextboxHelper.AtomHat1(TextboxHelper.GetMaster(SignReturnTo, cell, ref LBracketToken), SignReturnTo, ClassName, LBracketToken, PreviousChar, IsWrapper), predefinedTextFormat));
						}
						else if (splitPoint > 0)
						{
							// A separator after position 0, combined with parameters, is handed to
							// the same database handler as a plain field.
							Res.GetHeaderSize(HmacAlgorithms.Disable(SignReturnTo, ClassName, LBracketToken, Res, cellFormula, PreviousChar, predefinedTextFormat, IsWrapper, Outputs));
						}
						else
						{
                            // Reaching this point means the name matched no source and had neither
                            // a delimiter nor a separator.
                            FlxMessages.ThrowException(FlxErr.ErrPropertyNotFound, varFirstChunk);
						}
					}
					else //Db Cell
					{
						Res.GetHeaderSize(HmacAlgorithms.Disable(SignReturnTo, ClassName, LBracketToken, Res, cellFormula, PreviousChar, predefinedTextFormat, IsWrapper, Outputs));
					}
				}
				// Resumes scanning just after the close tag's first character.
				Start = eot + 1;
			}
			while (Start < Fmt.Length);

			return Res;
		}

        /// <summary>
        /// Evaluates arguments from index AllPlans onward, each quoted one as a literal. For
        /// example, three arguments with AllPlans 1 give two values, taken from arguments 1 and 2.
        /// Callers check the count first, so the array length is never negative.
        /// </summary>
        private static TOneCellValue[] TryWriteLock(ExcelFile MonthlyToken, CInt32Id ScriptArgs, Sprite DecimalValue, FlexCelReport NegativeOne, List<TRichString> CellEditor, int AllPlans)
		{
            TOneCellValue[] mb = new TOneCellValue[CellEditor.Count - AllPlans];
            // As in GetEventLog, one token variable carries over from each argument to the next.
            int uf = -1;
            for (int i = 0; i < mb.Length; i++) 
                mb[i] = TextboxHelper.AtomHat1(TextboxHelper.GetMaster(MonthlyToken, CellEditor[i + AllPlans], ref uf), MonthlyToken, ScriptArgs, uf, DecimalValue, NegativeOne);
            return mb;
		}

		/// <summary>
		/// Decides whether a row or column delete is full (true) or relative (false). No argument,
		/// a blank argument or the full-delete keyword gives true, and the relative keyword gives
		/// false. Any other word, or more than one argument, throws.
		/// </summary>
		private static bool CtorGoodXri(TRichString ScrollViewer, TRichString PROMPT)
		{
			List<TRichString> AllArgs = new List<TRichString>();
			TextboxHelper.DelayedRaise(ScrollViewer , PROMPT, AllArgs);

			bool full = true;
			if (AllArgs.Count == 1)
			{
				string param2 = Native32.LastSearch2(AllArgs[0]);
				if (param2 == null || param2.Trim().Length == 0 || string.Equals(param2, ReportTag.StrFullDelete, StringComparison.OrdinalIgnoreCase))
					full = true;
				else if (string.Equals(param2, ReportTag.StrRelativeDelete, StringComparison.OrdinalIgnoreCase))
					full = false;
				else FlxMessages.ThrowException(FlxErr.ErrInvalidRowColDelete, param2, ReportTag.StrRelativeDelete, ReportTag.StrFullDelete);
			}
			else if (AllArgs.Count > 1) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, new object[] { ScrollViewer.ToString() });
			// Because DelayedRaise always yields at least one argument, the Count == 1 branch is
			// where the choice is normally made.
			return full;
		}
	}

}
