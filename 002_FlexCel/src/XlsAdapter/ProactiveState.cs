/*
 * Turns a stored formula token sequence into formula text by walking the tokens in order and
 * treating result as a stack. Literals and references are stored as text pieces. Operators and
 * function calls take their operands back out and store the combined text. StaleQueries runs the
 * walk; the private helpers render one token kind each. Any whitespace the tokens describe is kept
 * in result's EventDeleted, StepComplete and Directories and spliced in front of the next piece or
 * inside parentheses. When a dialect and a Model4 are supplied, references and names are resolved
 * through them; without them, fixed placeholder text is emitted.
 */
using System;
using System.Globalization;
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region Utility Class

	internal static class ProactiveState
	{
		#region Cuts
		/// <summary>
		/// Entry point with default options: the Model4 is taken from spf when spf is present. A
		/// strictParam of -1 turns off the string-length check in MoveSelection, which only runs
		/// for a positive maximum.
		/// </summary>
		internal static string CutRange(BaseClass SpanElementDr, int analysis, int Recurse, ShellService spf, FlexCel.Core.BotServices type)
		{
			Model4 ddms = null;
			if (spf != null) ddms = spf.EncodeMessage;
            return TimeEncode(SpanElementDr, analysis, Recurse, spf, ddms, -1, false, type);
		}

        /// <summary>
        /// Passes false for the three remaining flags of StaleQueries, so the start-of-formula
        /// token is only dropped when InferredNulls is set or a table or reference token is met.
        /// </summary>
        internal static string TimeEncode(BaseClass CultureName, int AdjustLocation, int Version2, ShellService dialect, Model4 pil, int strictParam, bool InferredNulls, FlexCel.Core.BotServices recalcForFields)
		{
			return StaleQueries(CultureName, AdjustLocation, Version2, dialect, pil, strictParam, InferredNulls, false, false, false, recalcForFields);
		}

		/// <summary>
		/// Walks the tokens of RootCA from the start until Unmap1 reports the end. Each recognised
		/// token stores a piece of text in result, and the top piece is returned with the
		/// start-formula prefix unless that prefix was cleared. The caller's position in RootCA is
		/// put back afterwards, even when a token throws.
		/// </summary>
		internal static string StaleQueries(BaseClass RootCA, int rlevel, int QspnId, ShellService dialect, Model4 pil, int strictParam, bool InferredNulls, bool SkipAutomaticMembers, bool ValueOne, bool IsAtLineBegin, FlexCel.Core.BotServices RecalcForFileds)
		{
			// Prefix for the final text; it is emptied by table and reference tokens, by
			// InferredNulls and by IsAtLineBegin.
			string ch = VisitColor(TFormulaToken.fmStartFormula);
			AddressOne result = new AddressOne();
			bool autoArray = false;
			// autoArray is passed as the first flag of the reference helpers. When true,
			// GetBoundaries renders through FixupData with the formula's own row and column
			// instead of plain A1 text.
			if (dialect != null && !InferredNulls) autoArray = RecalcForFileds.Subtract;
			// Saved before GetSentences3 moves the cursor, so the finally block can restore it
			// with TryMoveToAnyOf.
			int NodeCount = RootCA.Collect();
			try
			{
                RootCA.GetSentences3();

                while (!RootCA.Unmap1())
				{
					CheckIdWindow crr = RootCA.GetMonthNumber();
                    SortHelpers t = crr.TenantName;

					switch (t)
					{
						// The nested reference renders its own token list by recursion, with its
						// own prefix, so the outer prefix is dropped to avoid doubling it.
						case SortHelpers.ValidTypes: 
                            GetRawValue(crr, rlevel, QspnId, dialect, pil, result, strictParam, InferredNulls, RecalcForFileds);
							ch = string.Empty;
							break;																	
						case SortHelpers.Calltype: 
							GetValidator(autoArray, crr, dialect, result);
							ch = string.Empty;
							break;
						// Binary operators take the right operand first because it was stored
						// last. Tokens A, B, Plus give right = B and left = A, then store A +
						// pending whitespace + plus token + B. Every binary case below follows
						// this pattern with its own token.
						case SortHelpers.GoogleBase: // Plus
							string rightSide = result.RemoveNodes();
							string leftSide = result.RemoveNodes();
							result.SetAssigned(leftSide + result.EventDeleted + VisitColor(TFormulaToken.fmPlus) + rightSide);
							break;
						case SortHelpers.EventMessage: // Minus
							rightSide = result.RemoveNodes();
							leftSide = result.RemoveNodes();
							result.SetAssigned(leftSide + result.EventDeleted + VisitColor(TFormulaToken.fmMinus) + rightSide);
							break;
						case SortHelpers.Field0: // 'Multiply'
							rightSide = result.RemoveNodes();
							leftSide = result.RemoveNodes();
							result.SetAssigned(leftSide + result.EventDeleted + VisitColor(TFormulaToken.fmMul) + rightSide);
							break;
						case SortHelpers.RouteData: // 'Divide'
							rightSide = result.RemoveNodes();
							leftSide = result.RemoveNodes();
							result.SetAssigned(leftSide + result.EventDeleted + VisitColor(TFormulaToken.fmDiv) + rightSide);
							break;
						case SortHelpers.DefaultMod: // 'Power'
							rightSide = result.RemoveNodes();
							leftSide = result.RemoveNodes();
							result.SetAssigned(leftSide + result.EventDeleted + VisitColor(TFormulaToken.fmPower) + rightSide);
							break;
						case SortHelpers.Handler2Mock: // 'And'
							rightSide = result.RemoveNodes();
							leftSide = result.RemoveNodes();
							result.SetAssigned(leftSide + result.EventDeleted + VisitColor(TFormulaToken.fmAnd) + rightSide);
							break;
						case SortHelpers.FrozenBit: // '<'
							rightSide = result.RemoveNodes();
							leftSide = result.RemoveNodes();
							result.SetAssigned(leftSide + result.EventDeleted + VisitColor(TFormulaToken.fmLT) + rightSide);
							break;
						case SortHelpers.INTERR: // '<='
							rightSide = result.RemoveNodes();
							leftSide = result.RemoveNodes();
							result.SetAssigned(leftSide + result.EventDeleted + VisitColor(TFormulaToken.fmLE) + rightSide);
							break;
						case SortHelpers.InequalityRole: // '='
							rightSide = result.RemoveNodes();
							leftSide = result.RemoveNodes();
							result.SetAssigned(leftSide + result.EventDeleted + VisitColor(TFormulaToken.fmEQ) + rightSide);
							break;
						case SortHelpers.ResponseFlags: // '>='
							rightSide = result.RemoveNodes();
							leftSide = result.RemoveNodes();
							result.SetAssigned(leftSide + result.EventDeleted + VisitColor(TFormulaToken.fmGE) + rightSide);
							break;
						case SortHelpers.ObjectCache: // '>'
							rightSide = result.RemoveNodes();
							leftSide = result.RemoveNodes();
							result.SetAssigned(leftSide + result.EventDeleted + VisitColor(TFormulaToken.fmGT) + rightSide);
							break;
						case SortHelpers.PendingEvents: // '<>'
							rightSide = result.RemoveNodes();
							leftSide = result.RemoveNodes();
							result.SetAssigned(leftSide + result.EventDeleted + VisitColor(TFormulaToken.fmNE) + rightSide);
							break;
						case SortHelpers.Configs: // Intersection ' '
							rightSide = result.RemoveNodes();
							leftSide = result.RemoveNodes();
							result.SetAssigned(leftSide + result.EventDeleted + VisitColor(TFormulaToken.fmIntersect) + rightSide);
							break;
						case SortHelpers.CausedByTag: //Union
							rightSide = result.RemoveNodes();
							leftSide = result.RemoveNodes();
							result.SetAssigned(leftSide + result.EventDeleted + VisitColor(TFormulaToken.fmUnion) + rightSide);
							break;
						case SortHelpers.SelfId: //Range Sep
							rightSide = result.RemoveNodes();
							leftSide = result.RemoveNodes();
							result.SetAssigned(leftSide + result.EventDeleted + VisitColor(TFormulaToken.fmRangeSep) + rightSide);
							break;
						// Unary prefix operators wrap only the top piece. The pending whitespace
						// goes before the operator, not between the operator and the operand.
						case SortHelpers.FalseBlock: // unary plus
							string op = result.RemoveNodes();
							result.SetAssigned(result.EventDeleted + VisitColor(TFormulaToken.fmPlus) + op);
							break;
						case SortHelpers.ReplaceWith: // unary minus
							op = result.RemoveNodes();
							result.SetAssigned(result.EventDeleted + VisitColor(TFormulaToken.fmMinus) + op);
							break;
						// Percent is postfix: the operand comes first, then the whitespace and the
						// percent token.
						case SortHelpers.CopyIdMismatch: // unary percent
							op = result.RemoveNodes();
							result.SetAssigned(op + result.EventDeleted + VisitColor(TFormulaToken.fmPercent));
							break;
						// Parentheses carry their own inner whitespace: StepComplete goes after
						// the opening token and Directories before the closing one.
						case SortHelpers.MaxIterCnt:
							op = result.RemoveNodes();
							result.SetAssigned(result.StepComplete + VisitColor(TFormulaToken.fmOpenParen) + op + result.Directories + VisitColor(TFormulaToken.fmCloseParen));							
							break;
						// Stores an entry made only of the pending whitespace, so later pops still
						// find one entry for this token.
						case SortHelpers.Milestone:
							result.SetAssigned(result.EventDeleted);					
							break;
						case SortHelpers.Cnested: //String
							// The string is quoted and its quotes are doubled. strictParam is used
							// as the maximum length, so values of 0 or below skip the check.
							result.SetAssigned(result.EventDeleted + VisitColor(TFormulaToken.fmStr) + MoveSelection(((ScopeWrapper)crr).DeleteJob(), strictParam) + VisitColor(TFormulaToken.fmStr));
							break;
						// Whitespace tokens change result's whitespace fields, and a BehaviorChain
						// token also wraps the top piece. See SetConsoleMode.
						case SortHelpers.ShowHelpEnv:
							SetConsoleMode(crr, result);
							break;
						case SortHelpers.HandlePadding: //FormulaError
							result.SetAssigned(result.EventDeleted + Route5(((FileReader)crr).ConvertToChar())); 
							break;
						case SortHelpers.EofHandler: //Bool
                            result.SetAssigned(result.EventDeleted + CredDelete(((SparkleShare)crr).InvokeMethod()));
							break;
						case SortHelpers.IsDropped: //Double
                            result.SetAssigned(result.EventDeleted + TFormulaMessages.FloatToString(((ErrorPipeline)crr).AddOrOverwrite()));
							break;
						case SortHelpers.OriginalAssets:
                            result.SetAssigned(result.EventDeleted + TFormulaMessages.FloatToString(((PropertyCase)crr).ResetMode()));
							break;
						case SortHelpers.Project:
                            // Inline array constant, rendered row by row through StructureMap with
                            // the same length limit as string constants.
                            result.SetAssigned(result.EventDeleted + StructureMap(((StatsContainer)crr).OnDeserialized, strictParam));
							break;
						// Function call. The first piece taken out is the last argument, so the
						// arguments are rebuilt from right to left.
						case SortHelpers.Func:
						case SortHelpers.MasterColumn:
							StringBuilder sb = new StringBuilder();
                            Evaluator fcr = (Evaluator)crr;
							bool raw = false;
							string addOn;
							{

                                // colcount is the argument count. rawString means one more piece,
                                // stored before the arguments, follows the function text and is
                                // resolved through ResetSelection.
                                string s = CaseLabel.FindNext(fcr, out int colcount, InferredNulls, out bool rawString);
                                addOn = result.EventDeleted + s;
								// With colcount 0, no piece is taken, and only the name and
								// parentheses are emitted.
								if (colcount > 0)
								{
									string operand =  result.RemoveNodes();
									sb.Append(operand);
									// The last argument has index colcount - 1. If GetOrCreate
									// accepts any argument, the whole call is replaced by the #N/A
									// text further down.
									if (GetOrCreate(fcr, colcount - 1, operand)) raw = true;
								}
								// With colcount 3 and stored pieces a, b, c: first sb = "c", then
								// i = 2 takes b with index 1 and gives "b,c", then i = 3 takes a
								// with index 0 and gives "a,b,c", using the function separator
								// token.
								for (int i = 2;i <= colcount; i++)
								{
									op = result.RemoveNodes();
									if (GetOrCreate(fcr, colcount - i, op)) raw = true;
									sb.Insert(0, op + VisitColor(TFormulaToken.fmFunctionSep));
								}
								// Taken out after all arguments, so this is the piece below them.
								if (rawString) addOn += ResetSelection(pil, result.RemoveNodes());
							}
							// Arguments have already been taken out either way, so the stack stays
							// balanced when the call collapses to #N/A.
							if (raw)
							{
								result.SetAssigned(result.EventDeleted + TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrNA));
							}
							else
							{
								result.SetAssigned(addOn + VisitColor(TFormulaToken.fmOpenParen) + result.StepComplete + sb.ToString() + result.Directories + VisitColor(TFormulaToken.fmCloseParen));
							}
							break;
						// Passes -1 as the second index to GroupContains; the token's
						// DefaultLocale is turned from 1-based to 0-based there.
						case SortHelpers.GotoStatements:
                            result.SetAssigned(result.EventDeleted + GroupContains(((ColorFunction)crr).DefaultLocale, -1, pil, InferredNulls));
							break;
						// Single-cell reference, resolved against the formula's position rlevel
						// and QspnId.
						case SortHelpers.Indent:
						case SortHelpers.TimezoneEvent:
                            result.SetAssigned(result.EventDeleted + AssignSeat(autoArray, (NulloResponse)crr, rlevel, QspnId));
							break;
						// Area reference; see TestAsInt64 for the full-row and full-column
						// shortcuts.
						case SortHelpers.InTransit:
						case SortHelpers.IsDBNullMethod:
							result.SetAssigned(result.EventDeleted + TestAsInt64(autoArray, (DynamicDrop)crr, rlevel, QspnId));
							break;
						// These two token kinds always render as the #REF! error text, with no
						// operand taken out.
						case SortHelpers.SetterCache:
                            result.SetAssigned(result.EventDeleted + TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef));
                            break;
						case SortHelpers.BufferIndex:
							result.SetAssigned(result.EventDeleted + TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef));
							break;
						// Name that carries a book or sheet part, built by DoAssert.
						case SortHelpers.TextWithId:
							result.SetAssigned(result.EventDeleted + DoAssert((BuiltInTypes)crr, pil, InferredNulls, SkipAutomaticMembers));
							break;
                        // For a Navigator token, the formula position is passed. For the HeapList
                        // case below, -1 is passed with mdFlg true, and the cell part then becomes
                        // #REF! in GetBoundaries.
                        case SortHelpers.Navigator:
                            result.SetAssigned(result.EventDeleted + LoadXshd(autoArray, (FakeEnvelope)crr, rlevel, QspnId, pil, false, InferredNulls, SkipAutomaticMembers, ValueOne));
							break;
						// Same pairing as above, for areas: NoEdit uses mdFlg false, and DataSet
						// uses mdFlg true.
						case SortHelpers.NoEdit:
                            result.SetAssigned(result.EventDeleted + CreateRSA(autoArray, (FactoryHelper)crr, rlevel, QspnId, pil, false, InferredNulls, SkipAutomaticMembers, ValueOne));
							break;
						case SortHelpers.HeapList:
                            result.SetAssigned(result.EventDeleted + LoadXshd(autoArray, (FakeEnvelope)crr, -1, -1, pil, true, InferredNulls, SkipAutomaticMembers, ValueOne));
							break;
						case SortHelpers.DataSet:
                            result.SetAssigned(result.EventDeleted + CreateRSA(autoArray, (FactoryHelper)crr, rlevel, QspnId, pil, true, InferredNulls, SkipAutomaticMembers, ValueOne));
							break;
						// Name or reference with an optional book prefix; see ClearMessages.
						case SortHelpers.Address:
							result.SetAssigned(result.EventDeleted + ClearMessages((LatLng)crr, pil, InferredNulls, SkipAutomaticMembers));
							break;
						case SortHelpers.Cancelled:
							result.SetAssigned(result.EventDeleted + IsExpired((DatabaseOpener)crr));
							break;
						case SortHelpers.FStatement:
						case SortHelpers.Processing:
							result.SetAssigned(result.EventDeleted + ((JsonModule)crr).SanityTest(InferredNulls));
							break;
                        case SortHelpers.TextLoader:
                            result.SetAssigned(result.EventDeleted + ((AudienceScope)crr).GetFieldValue(InferredNulls, true));
							break;
						// These token kinds are skipped: nothing is stored or taken out.
						case SortHelpers.AllEvents:
						case SortHelpers.IndentString:
						case SortHelpers.WuQuantizer:
						case SortHelpers.FilterMethod:
						case SortHelpers.ReadKey:
						case SortHelpers.LockObject:
						case SortHelpers.LastFlushSize:
						case SortHelpers.ForwardTimeout:
							break;
						// Any other token kind throws ErrBadToken with the token.
						default:
							XlsMessages.ThrowException(XlsErr.ErrBadToken, crr);
							break;
					}
				}

			}
			finally
			{
                RootCA.TryMoveToAnyOf(NodeCount);
			}

			// The non-short-circuit | evaluates both flags; either one removes the prefix.
			if (InferredNulls | IsAtLineBegin) ch = string.Empty;

			// With no stored pieces the result is empty, without even the prefix. Otherwise only
			// the top piece is returned.
			if (result.IsSecure == 0) return string.Empty; 
			return ch + result.RemoveNodes();
		}

		/// <summary>
		/// Maps a formula token to its text through TFormulaMessages.
		/// </summary>
		private static string VisitColor(TFormulaToken Session) 
		{
			return TFormulaMessages.TokenString(Session);
		}

		/// <summary>
		/// Decides whether a function call collapses to #N/A. This holds when argument op, counted
		/// from 0 on the left, is the #N/A text or null, and that position is one listed for the
		/// function. For example, SUMIF matches indexes 0 and 2, and COUNTIFS matches even indexes.
		/// </summary>
		private static bool GetOrCreate(Evaluator col, int op, string seg)
		{
			if (col == null) return false;
            FlexCel.Core.TWorksheetFunctionInfo fceFunction = col.IsGeneral();
			if (fceFunction == null) return false;

            // Any argument text other than #N/A, after trimming, never triggers the collapse. A
            // null argument goes on to the function check.
            if (seg != null && seg.Trim() != TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrNA)) return false;
			switch(fceFunction.ResourceFiles)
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
                    if (op == 0) return true;
					break;
				case "AREAS":
					return true;					
				case "RANK":
					if (op == 1) return true;
					break;
				// For SUBTOTAL, every argument after the first one counts.
				case "SUBTOTAL":
					if (op >= 1) return true;
					break;
				case "SUMIF":
				if (op != 1) return true;
					break;
				case "COUNTIF":
					if (op == 0) return true;
					break;
				case "PHONETIC":
				case "COUNTBLANK":
					return true;
				case "COUNTIFS":
					if (op % 2 == 0) return true;
					break;
				case "SUMIFS":
					if (op == 0) return true;
					// For SUMIFS, index 0 and every odd index count. (op-1) % 2 == 0 holds for op
					// = 1, 3, 5 and so on.
					if ((op-1) % 2 == 0) return true;
					break;
				case "AVERAGEIF":
					if (op != 1) return true;
					break;
				case "AVERAGEIFS":
					// AVERAGEIFS gives true for index 0 and 1, false for 2, and then true for 3,
					// 5, 7 and so on. MINIFS and MAXIFS below use the same rule.
					if (op <= 2) return op != 2;
					return ((op - 3) % 2) == 0;
				case "RANK.AVG":
				case "RANK.EQ":
					if (op == 1) return true;
					break;
				case "ISFORMULA":
				case "FORMULATEXT":
					return true;

                case "MINIFS":
                case "MAXIFS":
					if (op <= 2) return op != 2;
					return ((op - 3) % 2) == 0;
				default:
					break;
			}
			return false;
		}

        /// <summary>
        /// Looks the text up through ddms.CreatingStream.SynErr and returns the found entry's name.
        /// Without a Model4 or a match, the input text is returned unchanged.
        /// </summary>
        private static string ResetSelection(Model4 ddms, string ch)
		{
			if (ddms == null) return ch;
            ServiceFactory LoadAvg = ddms.CreatingStream.SynErr(ch);
			if (LoadAvg != null) return LoadAvg.Constants.Name;
			return ch;
		}

		/// <summary>
		/// Renders a table token as array-open, start-formula, table text and a parenthesised
		/// reference list from ExistsAsync, then array-close.
		/// </summary>
		private static void GetValidator(bool removeHidden, CheckIdWindow rAsBase, ShellService formulaDialect, AddressOne result)
		{
			// Without a dialect, and for any TiltBehavior token, only a placeholder can be stored.
			if (formulaDialect == null || rAsBase is TiltBehavior)
			{
				result.SetAssigned(" <Table> ");
				return;
			}
			result.SetAssigned(VisitColor(TFormulaToken.fmOpenArray) + VisitColor(TFormulaToken.fmStartFormula) + VisitColor(TFormulaToken.fmTableText) + VisitColor(TFormulaToken.fmOpenParen) + ExistsAsync(removeHidden, formulaDialect.AddMethods(((FavoriteSite)rAsBase).Inherit, ((FavoriteSite)rAsBase).NewThreadState)) + VisitColor(TFormulaToken.fmCloseParen) + VisitColor(TFormulaToken.fmCloseArray));
		}

        /// <summary>
        /// Parameter names do not match the caller's order: rlevel here receives the caller's
        /// strictParam, and strictMode receives QspnId. They are passed on in the same positions to
        /// TimeEncode.
        /// </summary>
        private static void GetRawValue(CheckIdWindow entries, int prevEntries, int strictMode, ShellService formulaDialect, Model4 orNullInt, AddressOne result, int rlevel, bool isCondition, FlexCel.Core.BotServices recalcForFormulas)
		{
			if (formulaDialect == null)
			{
				result.SetAssigned(" <Ref> ");
				return;
			}

			string startArray = "";
			string endArray = "";
			// Array braces are added only when isCondition is false. The recursive call also adds
			// its own start-formula token unless isCondition is true.
			if (!isCondition)
			{
				startArray = VisitColor(TFormulaToken.fmOpenArray);
				endArray = VisitColor(TFormulaToken.fmCloseArray);
			}

			result.SetAssigned(startArray + TimeEncode(formulaDialect.AddTypeDefs(((SampleWcf)entries).HmacSha384, ((SampleWcf)entries).Anonymous), prevEntries, strictMode, formulaDialect, orNullInt, rlevel, isCondition, recalcForFormulas) + endArray);
		}

        /// <summary>
        /// Returns the string with its quotes doubled, so it can be used inside a string constant in a formula.
        /// </summary>
		public static string MoveSelection(string str, int MaxLength)
		{
			// The length check uses the original length, not the doubled one. For example, the
			// three characters a"b pass a limit of 3 even though the result has four.
			string res = str.Replace("\"", "\"\"");
		 
			if (MaxLength > 0 && str.Length > MaxLength)
			{
				FlxMessages.ThrowException(FlxErr.ErrStringConstantInFormulaTooLong, new object[]{res, string.Empty});
			}

			return res;
		}

        private static string Route5(TFlxFormulaErrorValue ClassType)
		{
			return TFormulaMessages.ErrString(ClassType);
		}

		private static string CredDelete(bool bool_float)
		{
			if (bool_float) return VisitColor(TFormulaToken.fmTrue);
			else return VisitColor(TFormulaToken.fmFalse);
		}

		/// <summary>
		/// Renders one array element by its runtime type: number, string, bool or error value. A
		/// null element gives empty text, and any other type throws ErrBadToken.
		/// </summary>
		private static string SortProperties(object arr, int cellsize)
		{
			double d;
			if(FlxUtils.IsValType<double>(arr, out d)) return TFormulaMessages.FloatToString(d);

			string s;
			if(FlxUtils.IsType<string>(arr, out s)) return VisitColor(TFormulaToken.fmStr) + MoveSelection(s, cellsize) + VisitColor(TFormulaToken.fmStr);

			bool b;
			if(FlxUtils.IsValType<bool>(arr, out b)) return CredDelete(b);

			TFlxFormulaErrorValue err;
			if(FlxUtils.IsValType<TFlxFormulaErrorValue>(arr, out err)) return Route5(err);

            if (arr == null) return string.Empty;

			XlsMessages.ThrowException(XlsErr.ErrBadToken, Anchor.LoadLayout(arr));
			return string.Empty;
		}

		/// <summary>
		/// Elements are joined with the column separator inside a row and the row separator between
		/// rows. For a 2x2 array the order is a, column separator, b, row separator, c, column
		/// separator, d, all inside array-open and array-close.
		/// </summary>
		private static string StructureMap(object[,] objarr, int cellsize)
		{
			System.Text.StringBuilder cba = new System.Text.StringBuilder(VisitColor(TFormulaToken.fmOpenArray));
			string sep1 = VisitColor(TFormulaToken.fmArrayColSep);
			string sep2 = VisitColor(TFormulaToken.fmArrayRowSep);

			string s = string.Empty;

			for (int r = 0; r < objarr.GetLength(0); r++)
			{
				for (int i = 0; i < objarr.GetLength(1); i++)
				{
					cba.Append(s + SortProperties(objarr[r, i], cellsize));
					// After the first element of a row, the separator switches back to the column
					// separator. This also replaces the row separator that prefixed that element.
					if (i == 0) s = sep1;
				}

				s = sep2;
			}

			cba.Append(VisitColor(TFormulaToken.fmCloseArray));
			return cba.ToString();
		}

		/// <summary>
		/// RC1 and CC1 are 1-based. Values outside 1 to the maximum plus one give #REF!, so the -1
		/// passed by the mdFlg paths always ends here.
		/// </summary>
		private static string GetBoundaries(bool explicitSheet, int RC1, int CC1, int RC, int CC, bool relativeR, bool relativeC)
		{
            if (RC1 < 1 || CC1 < 1 || RC1 > FlxConsts.Max_Rows + 1 || CC1 > FlxConsts.Max_Columns + 1) return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);
			// When explicitSheet is true, the formula's position RC and CC and both flags go to
			// TCellAddress.Complete1 instead of A1 text.
			if (explicitSheet) return FixupData(RC1, CC1, RC, CC, relativeR, relativeC);

			string ch = "";
			// A true relativeC puts the absolute-reference token before the column, and a true
			// relativeR puts it before the row number.
			if (relativeC) ch = VisitColor(TFormulaToken.fmAbsoluteRef);
			ch += TCellAddress.EncodeColumn(CC1);
			if (relativeR) ch += VisitColor(TFormulaToken.fmAbsoluteRef);
			return ch + RC1.ToString(CultureInfo.CurrentCulture);
		}

		internal static string FixupData(int row, int col, int RowOffset, int ColOffset, bool FixedRow, bool FixedCol)
		{
			return TCellAddress.Complete1(row, col, RowOffset, ColOffset, FixedRow, FixedCol);
		}

		/// <summary>
		/// The token's row and column are 0-based, hence the + 1. They are resolved against the
		/// formula position ri and strictParam.
		/// </summary>
		private static string AssignSeat(bool removeHiddenRows, NulloResponse zc1, int ri, int strictParam)
		{
			return GetBoundaries(removeHiddenRows, zc1.TestCeil(ri) + 1, zc1.AppendMany(strictParam) + 1, ri, strictParam, zc1.Counter, zc1.RealTrace);
		}

		/// <summary>
		/// Renders a whole-row range. r1 and c1 are the first and last 1-based rows, and the marker
		/// flags work as in GetBoundaries. When absolute is true, the row tokens from PopContext
		/// are used instead.
		/// </summary>
		private static string Process1(bool absolute, int r1, int c1, int sheet, bool relativeRow, bool relativeCol)
		{
			if (absolute) return PopContext(TFormulaToken.fmR1C1_R, r1, c1, sheet, relativeRow, relativeCol);

			string s = "";
			if (relativeRow) s = VisitColor(TFormulaToken.fmAbsoluteRef);
			s = s + r1.ToString(CultureInfo.CurrentCulture) + VisitColor(TFormulaToken.fmRangeSep);
			if (relativeCol) s += VisitColor(TFormulaToken.fmAbsoluteRef);
			return s + c1.ToString(CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Writes one row or column part. A second part follows only when the end differs from the
		/// start or the two flags differ; a range with the same start and end and equal flags gives
		/// a single part.
		/// </summary>
		private static string PopContext(TFormulaToken type, int r1, int r2, int c, bool relRows, bool relCols)
		{
			string ch = VisitColor(type);
			ch += ExecuteScalar(r1, c, relRows);
			if (relCols == relRows && r2 == r1) return  ch;

			ch += VisitColor(TFormulaToken.fmRangeSep);
			ch += VisitColor(type);
			ch += ExecuteScalar(r2, c, relCols);
			return ch;
		}

		private static string ExecuteScalar(int i, int Idx, bool relative)
		{
			return TCellAddress.DllMethod(i, Idx, relative);
		}

		/// <summary>
		/// Column counterpart of Process1. worksheet and r1 are the first and last 1-based columns,
		/// encoded with TCellAddress.EncodeColumn.
		/// </summary>
		private static string TestEnum(bool absolute, int worksheet, int r1, int r2, bool relativeSheet, bool relativeR1R2)
		{
			if (absolute) return PopContext(TFormulaToken.fmR1C1_C, worksheet, r1, r2, relativeSheet, relativeR1R2);

			string s = "";
			if (relativeSheet) s = VisitColor(TFormulaToken.fmAbsoluteRef);
			s = s + TCellAddress.EncodeColumn(worksheet) + VisitColor(TFormulaToken.fmRangeSep);
			if (relativeR1R2) s += VisitColor(TFormulaToken.fmAbsoluteRef);
			return s + TCellAddress.EncodeColumn(r1);
		}

		/// <summary>
		/// As the GetBoundaries calls below show, r1 and c1 hold the first and last row, and r2 and
		/// c2 hold the first and last column, all 1-based.
		/// </summary>
		private static string TestAsInt64(bool absolute, DynamicDrop rf, int pp, int pc)
		{
			int r1 = 1 + rf.ShouldExist(pp);
			int c1 = 1 + rf.VerifyFileHash(pp);
			int r2 = 1 + rf.FindTypeOrNull(pc);
			int c2 = 1 + rf.AcceptJson(pc);

			// The first column is 1 and the last is the maximum column plus one, so the area spans
			// whole rows and is written as rows only.
			if (r2 == 1 && c2 == 1 + FlxConsts.Max_Columns) return Process1(absolute, r1, c1, pp, rf.OverloadViewer, rf.Ldvirtftn);
			// Likewise, rows spanning 1 to the maximum row plus one are written as columns only.
			if (r1 == 1 && c1 == 1 + FlxConsts.Max_Rows) return TestEnum(absolute, r2, c2, pc, rf.KeyField, rf.KillCursors);
			// Otherwise the area is the top-left corner, the range separator, then the
			// bottom-right corner.
			return GetBoundaries(absolute, r1, r2, pp, pc, rf.OverloadViewer, rf.KeyField) + VisitColor(TFormulaToken.fmRangeSep) + GetBoundaries(absolute, c1, c2, pp, pc, rf.Ldvirtftn, rf.KillCursors);
		}

		/// <summary>
		/// Without a Model4, a placeholder is returned. The name index i is 1-based and is passed
		/// as 0-based.
		/// </summary>
		private static string GroupContains(int i, int j, Model4 orNullInt, bool IsAcrossWorksheet)
		{
			if (orNullInt == null) return " <Name> ";
			return orNullInt.IncludeFiles.RunEmbedded(j, i - 1, orNullInt, IsAcrossWorksheet);

		} 

		/// <summary>
		/// Builds the book and sheet prefix through IncludeFiles from the token's JavaLegacy index,
		/// then appends the name from GroupContains.
		/// </summary>
		private static string DoAssert(BuiltInTypes NamesE, Model4 orNullInt, bool checkoutRowCount, bool IsRuleBasedNode)
		{
			if (orNullInt == null) return " <Name> ";

			int kov = NamesE.JavaLegacy;
			string SheetName = orNullInt.IncludeFiles.ToMont(kov, NamesE.DefaultLocale - 1, orNullInt);
			int BookIndex = orNullInt.IncludeFiles.CheckChecksum(kov);

            // The last flag is true only when checkoutRowCount is set and IsRuleBasedNode is not.
            string Name = orNullInt.IncludeFiles.SaveTextAs(BookIndex, SheetName, orNullInt, (checkoutRowCount & !IsRuleBasedNode));
			return Name + GroupContains(NamesE.DefaultLocale, kov, orNullInt, checkoutRowCount);
		}

		/// <summary>
		/// A negative Endpoints value means no book prefix is built, and only WriteEnd's text is
		/// returned.
		/// </summary>
		private static string ClearMessages(LatLng MCH, Model4 orNullInt, bool selfSigned, bool isTransient)
		{
			if (orNullInt == null) return "Error";
			int kov = MCH.Endpoints;			

			if (kov < 0)
			{
				return MCH.WriteEnd(selfSigned, orNullInt.CreatingStream);
			}
			int BookIndex = orNullInt.IncludeFiles.CheckChecksum(kov);
            string Name = orNullInt.IncludeFiles.SaveTextAs(BookIndex, "", orNullInt, (selfSigned & !isTransient));
			return Name + MCH.WriteEnd(selfSigned, orNullInt.CreatingStream);
		}

		private static string IsExpired(DatabaseOpener BSN)
		{
			return BSN.ClearOptions();
		}


		#endregion

		#region VariableId

		/// <summary>
		/// True only when both first values from TestSetFields are 65535 or negative.
		/// </summary>
		private static bool BetterFunction(Model4 orNullInt, int flg)
		{
			int ChFormatRowFormat; int IsRelative_1; bool IsRelative_2; string IDFormula;
			orNullInt.IncludeFiles.TestSetFields(flg, out ChFormatRowFormat, out IsRelative_1, out IsRelative_2, out IDFormula);

			// 65535 is handled the same as a negative value, as in LoadXshd, CreateRSA and
			// CommitNext.
			return (ChFormatRowFormat == 65535 || ChFormatRowFormat < 0) && (IsRelative_1 == 65535 || IsRelative_1 < 0);
		}


        /// <summary>
        /// Renders a cell reference with a book or sheet prefix from CommitNext. With mdFlg true,
        /// the cell part always becomes #REF!, because GetBoundaries rejects -1.
        /// </summary>
        private static string LoadXshd(bool clearFields, FakeEnvelope ibases, int QspnId, int qspnId2, Model4 orNullInt, bool mdFlg, bool checkSkipped, bool PlacehoderKind, bool checkSkippedFormula)
		{
			if (orNullInt == null) return " <Ref> ";
			int flg = ibases.DataFlowTasks;

			// An index of 65535 or below 0 gives #N/A before any lookup.
			if (flg == 65535 || flg < 0) return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrNA);
			// The #REF! check applies only when checkSkipped and mdFlg are both set and
			// BetterFunction finds both values invalid.
			if (checkSkipped & mdFlg && BetterFunction(orNullInt, flg)) return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);
			int r1 = mdFlg ? -1 : 1 + ibases.TestCeil(QspnId);
			int c1 = mdFlg? -1 : 1 + ibases.AppendMany(qspnId2);
			return CommitNext(flg, orNullInt, checkSkipped, PlacehoderKind, checkSkippedFormula) + GetBoundaries(clearFields, r1, c1, QspnId, qspnId2, ibases.Counter, ibases.RealTrace);
		}

		/// <summary>
		/// Area counterpart of LoadXshd. r1 and r2 are the first and last rows, and c1 and c2 are
		/// the first and last columns. The same whole-row and whole-column shortcuts apply as in
		/// TestAsInt64.
		/// </summary>
		private static string CreateRSA(bool removeHiddenRows, FactoryHelper nc, int rAsRoot, int cAsMember, Model4 orNullInt, bool mdFlg, bool checkSkipped, bool PlacehoderKind, bool checkSkippedFormula)
		{
			if (orNullInt == null) return " <Ref> ";
			int flg = nc.QueueHash;

			if (flg == 65535 || flg < 0) return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrNA);
            int r1 = mdFlg ? -1 : 1 + nc.ShouldExist(rAsRoot);
            int r2 = mdFlg ? -1 : 1 + nc.VerifyFileHash(rAsRoot);
			int c1 = mdFlg ? -1 :  1 + nc.FindTypeOrNull(cAsMember);
			int c2 = mdFlg ? -1 : 1 + nc.AcceptJson(cAsMember);

			if (c1 == 1 && c2 == 1 + FlxConsts.Max_Columns) return CommitNext(flg, orNullInt, checkSkipped, PlacehoderKind, checkSkippedFormula) + Process1(removeHiddenRows, r1, r2, rAsRoot, nc.OverloadViewer, nc.Ldvirtftn);
			if (r1 == 1 && r2 == 1 + FlxConsts.Max_Rows) return CommitNext(flg, orNullInt, checkSkipped, PlacehoderKind, checkSkippedFormula) + TestEnum(removeHiddenRows, c1, c2, cAsMember, nc.KeyField, nc.KillCursors);
			// With mdFlg set, every bound is -1, so neither shortcut matches, the second corner is
			// left out, and only the prefix and #REF! remain.
			string retVal = mdFlg ? string.Empty : VisitColor(TFormulaToken.fmRangeSep) + GetBoundaries(removeHiddenRows, r2, c2, rAsRoot, cAsMember, nc.Ldvirtftn, nc.KillCursors);
        
			return CommitNext(flg, orNullInt, checkSkipped, PlacehoderKind, checkSkippedFormula) + GetBoundaries(removeHiddenRows, r1, c1, rAsRoot, cAsMember, nc.OverloadViewer, nc.KeyField) + retVal;
		}

		/// <summary>
		/// Looks up the prefix text for index intUsing through BindBlob. When applyBold is set, an
		/// index at or past LastTag gives #N/A.
		/// </summary>
		private static string CommitNext(int intUsing, Model4 ServerCert_Min, bool applyBold, bool isModalDialog, bool ExcludeSubRows)
		{
			if (intUsing == 65535 || intUsing < 0) return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrNA);
			if (applyBold && intUsing >= ServerCert_Min.IncludeFiles.LastTag) return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrNA);
            return ServerCert_Min.IncludeFiles.BindBlob(intUsing, ServerCert_Min, applyBold, isModalDialog, ExcludeSubRows);
		}

		#region Special Formulas
        /// <summary>
        /// Renders the one or two cell references of a table token. Bits 4 and 8 of AdalConfig
        /// choose where the union separator goes, and bit 8 adds a second reference. With value 0
        /// the text is the separator then the first cell; with 4 it is the first cell then the
        /// separator; with 8 it is the first cell, the separator and the second cell.
        /// </summary>
        private static string ExistsAsync(bool iff1, MutableClass me)
		{
			bool uR_is_single = ((me.AdalConfig & 4) != 0 || (me.AdalConfig & 8) != 0);
			string sep1 = uR_is_single ? string.Empty : VisitColor(TFormulaToken.fmUnion);
			string sep2 = !uR_is_single ? string.Empty : VisitColor(TFormulaToken.fmUnion);
            // checked makes the + 1 on the stored indexes throw OverflowException rather than wrap
            // around.
            string ret = sep1 + checked(GetBoundaries(iff1, me.MdHideBySig + 1, me.LineNode + 1, 0, 0, iff1, iff1)) + sep2;
			if ((me.AdalConfig & 8) == 8)
			{
				return ret + checked(GetBoundaries(iff1, me.Repository + 1, me.MotionTimer + 1, 0, 0, iff1, iff1));
			}
			return ret;
		}

		#endregion
		/// <summary>
		/// Whitespace tokens add Catalog spaces or newlines to one of the three whitespace fields.
		/// Those fields are then spliced into the next stored piece or around parentheses. Unlisted
		/// kinds change nothing.
		/// </summary>
		private static void SetConsoleMode(CheckIdWindow scr, AddressOne result)
		{
			if (scr is WindowShell)
			{
                switch (((WindowShell)scr).EndFinally)
				{
					case GuidList.SafeSettlement:
						break;
					case GuidList.IndexHint:
                        result.EventDeleted = result.EventDeleted + new string(' ', ((WindowShell)scr).Catalog);
						break;
					case GuidList.CookieName:
                        result.EventDeleted = result.EventDeleted + new string('\n', ((WindowShell)scr).Catalog);
						break;
					case GuidList.Improved:
                        result.StepComplete = result.StepComplete + new string(' ', ((WindowShell)scr).Catalog);
						break;
					case GuidList.FileExtension:
                        result.StepComplete = result.StepComplete + new string('\n', ((WindowShell)scr).Catalog);
						break;
					case GuidList.IsAccessor:
                        result.Directories = result.Directories + new string(' ', ((WindowShell)scr).Catalog);
						break;
					case GuidList.CallvirtGetter:
                        result.Directories = result.Directories + new string('\n', ((WindowShell)scr).Catalog);
						break;
					
				}
			}

			// Checked separately from the WindowShell branch. It wraps the top piece in a call to
			// the function with id 4, keeping the pending whitespace and the inner parenthesis
			// whitespace.
			if (scr is BehaviorChain)
			{
                string opx = result.RemoveNodes();
                result.SetAssigned(result.EventDeleted + FlexCel.Core.WorksheetFunctionTable.GetById(4).ResourceFiles + VisitColor(TFormulaToken.fmOpenParen) + result.StepComplete + opx + result.Directories + VisitColor(TFormulaToken.fmCloseParen));
			}
		}
		#endregion
	}
	#endregion
}
