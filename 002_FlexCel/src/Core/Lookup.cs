/*
 * Evaluates two kinds of worksheet formula functions over cell ranges. MemberList reads a
 * reference plus row and column offsets and optional extents, builds a shifted rectangle, and then
 * returns it as a reference, reads its cells into an array, or passes it to a range aggregator.
 * GroupByInfo reads a lookup value, a range or array, a row count and an optional flag, then
 * dispatches to one of four abstract search hooks. Simple implements those hooks by searching the
 * first row with either a linear scan or a binary search, then reading the value a given number of
 * rows down. Arguments are popped from the token list last first, so the order of EvaluateNext
 * calls must match the argument positions.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	#region MemberList
	/// <summary>
	/// Function token that moves a reference by row and column offsets and can resize it; Collect
	/// does all argument handling, and both Evaluate and ReadResolution rely on it.
	/// </summary>
	class MemberList: TFunctionToken
	{
		internal MemberList(int hasStackTrace, TParsedTokenKind startMode, TFunctionAndCache serverVariable)
			: base(hasStackTrace, startMode, serverVariable)
		{
		}

		/// <summary>
		/// Pops up to five arguments, last first, and computes the target rectangle. On success it
		/// returns null and fills the ref parameters with the sheets of both corners and the corner
		/// rows and columns; otherwise it returns the error to give back. Both out files are set to
		/// null first, so every early return still assigns them.
		/// </summary>
		private object Collect(TParsedTokenList components, TFormulaCellContext isFullTrust, TEvalState secondsRunning, TEvaluationId joinExpression, 
			out ExcelFile externalHttpIp, out ExcelFile interfaceName,
			ref int completeCalled, ref int metaObject, ref int theBool2, ref int workersHandler, ref int allAfter, ref int originalEvent)
		{
			externalHttpIp = null;
			interfaceName = null;

			TFlxFormulaErrorValue err;
			int rFromIdx=0;
			// Only with five arguments is there a trailing extent, which is later applied to
			// columns; zero gives ErrRef, and an MdbReader value leaves it at zero so the end
			// column comes from the reference itself.
			if (FArgCount > 4)
			{
				object oRowsIdx = components.EvaluateNext(isFullTrust, secondsRunning, joinExpression);
				if (oRowsIdx is TFlxFormulaErrorValue) return oRowsIdx;
				if (! (oRowsIdx is MdbReader))
				{
					if (!TParsedToken.SpecTestSub(oRowsIdx, out rFromIdx, out err)) return err;
					if (rFromIdx == 0) return TFlxFormulaErrorValue.ErrRef;
				}
			}

			int cFromIdx = 0;
			// With four or more arguments the next popped value is the extent later applied to
			// rows, through cFrom; the same zero and MdbReader rules hold.
			if (FArgCount > 3)
			{
				object oColsIdx = components.EvaluateNext(isFullTrust, secondsRunning, joinExpression);
				if (oColsIdx is TFlxFormulaErrorValue) return oColsIdx;
				if (! (oColsIdx is MdbReader))
				{
					if (!TParsedToken.SpecTestSub(oColsIdx, out cFromIdx, out err)) return err;
					if (cFromIdx == 0) return TFlxFormulaErrorValue.ErrRef;
				}
			}

			// The column offset comes next on the stack; when an array is supplied, only its
			// top-left element is used.
			object oR = components.EvaluateNext(isFullTrust, secondsRunning, joinExpression);
			if (oR is TFlxFormulaErrorValue) return oR;
			object[,] arR = oR as object[,];
			if (arR != null && arR.GetLength(0) > 0 && arR.GetLength(1) > 0) oR = arR[0,0];
			int rFrom;
			if (!TParsedToken.SpecTestSub(oR, out rFrom, out err)) return err;

			// The row offset is the argument right after the reference, so it is the last one
			// popped before the reference.
			object oC = components.EvaluateNext(isFullTrust, secondsRunning, joinExpression);
			if (oC is TFlxFormulaErrorValue) return oC;
			object[,] arC = oC as object[,];
			if (arC != null && arC.GetLength(0) > 0 && arC.GetLength(1) > 0) oC = arC[0,0];
			int cFrom;
			if (!TParsedToken.SpecTestSub(oC, out cFrom, out err)) return err;

			// A negative extent makes the rectangle end at the offset cell and grow back toward
			// lower columns. With offset 5 and extent -3, rFrom becomes 5 - 3 + 1 = 3 and the
			// extent 3, covering offsets 3 to 5.
			if (rFromIdx < 0)
			{
				rFrom += rFromIdx + 1;
				rFromIdx = Math.Abs(rFromIdx);
			}

			// Same shift for a negative row extent, so the block ends at the offset row.
			if (cFromIdx < 0)
			{
				cFrom += cFromIdx + 1;
				cFromIdx = Math.Abs(cFromIdx);
			}

			TCellRef pr1 = null;
			TCellRef pr2 = null;
			object[,] values = null;
			// The reference is popped last; any result other than Unknown means it could not be
			// used as a reference.
			TFlxFormulaErrorValue exitType = TParsedToken.ShortDateTest(components, isFullTrust, secondsRunning, joinExpression, out pr1, out pr2, out values, false);
			if (exitType != TFlxFormulaErrorValue.Unknown) return exitType;

			// The top row is the first corner's row plus the row offset; anything below 1 or above
			// Max_Rows + 1 gives ErrRef.
			theBool2 = pr1.GetterRole + cFrom;
			if (theBool2 < 1 || theBool2 > FlxConsts.Max_Rows + 1) return TFlxFormulaErrorValue.ErrRef;

			workersHandler = pr1.Scrollable + rFrom;
			if (workersHandler < 1 || workersHandler > FlxConsts.Max_Columns + 1) return TFlxFormulaErrorValue.ErrRef;

			// Without an extent, the bottom row is the second corner shifted by the same offset,
			// which keeps the original height. With one, it is the new top row plus the extent
			// minus one, so top 10 and extent 4 give 13.
			allAfter = pr2.GetterRole + cFrom;
			if (cFromIdx != 0) allAfter = theBool2 + cFromIdx - 1;  //cFromIndex well be the deviation.
			if (allAfter < 1 || allAfter > FlxConsts.Max_Rows + 1) return TFlxFormulaErrorValue.ErrRef;

			originalEvent = pr2.Scrollable + rFrom;
			if (rFromIdx != 0) originalEvent = workersHandler + rFromIdx - 1;  //rFromIndex well be the deviation.
			if (originalEvent < 1 || originalEvent > FlxConsts.Max_Columns + 1) return TFlxFormulaErrorValue.ErrRef;


			// Files and sheets are taken unchanged from the two corners; only rows and columns
			// move.
			externalHttpIp = pr1.Defaulto;
			interfaceName = pr2.Defaulto;
			completeCalled = pr1.FireMethod;
			metaObject = pr2.FireMethod;
			return null;
		}

		/// <summary>
		/// Resolves the rectangle with Collect, then either builds a value array from its cells or
		/// hands the rectangle to the aggregator. Corners in different files give ErrValue.
		/// </summary>
		internal override object Evaluate(TParsedTokenList networkWrites, TFormulaCellContext endpointOrder, TRangeAggregator anotherInt, TEvalState thisParam, TEvaluationId indentLevel)
		{
			TFormulaCellContext asString2;
			ExcelFile from, to;
			int rows, cols;
			int rFrom, cFrom, rTo, cTo;
			rows = cols = rFrom = cFrom = rTo = cTo = Int32.ReadingMode;
			object err1 = Collect(networkWrites, endpointOrder, thisParam, indentLevel, out from, out to, ref rows, ref cols, ref rFrom, ref cFrom, ref rTo, ref cTo);
			if (err1 != null) return err1;

			if (from != to) return TFlxFormulaErrorValue.ErrValue;

			if (endpointOrder.CurrentSearch && !(anotherInt is CallStackPanel))  //According to the spec, Only the second form is array entered.
			{
				// Reading cells into an array needs a single sheet, so a rectangle spanning sheets
				// gives ErrValue here.
				if (rows != cols) return TFlxFormulaErrorValue.ErrValue;

				TParsedToken.BitwiseNot(ref rows, ref cols, ref rFrom, ref cFrom, ref rTo, ref cTo);
				var vals = new object[rTo - rFrom + 1, cTo - cFrom + 1];
				for (int r=0; r < vals.GetLength(0); r++)
				{
					for (int c = 0; c < vals.GetLength(1); c++)
					{
						vals[r, c] = from.Adjust(rows, rFrom + r, cFrom + c, -1, thisParam, indentLevel);
						// Checked after every cell read, so a state raised while reading any cell
						// turns the whole result into ErrNA.
						if (thisParam.LockedToETag) return TFlxFormulaErrorValue.ErrNA;
					}
				}
				return TParsedToken.SetFullName(vals);
			}

			// Otherwise a context obtained from XorOperator is set to the first corner's sheet and
			// file. The aggregator then receives it along with the full rectangle and an empty
			// string.
			asString2 = endpointOrder.XorOperator(); 
			asString2.Sheet = rows;

			asString2.StackAnalysis(from);

			return anotherInt.OnFailed(asString2, String.Empty, rows, cols, rFrom, cFrom, rTo, cTo, thisParam, indentLevel);
		}

		/// <summary>
		/// Returns the moved reference instead of values. That is one TCellRef when both corners
		/// are the same cell on the same sheet and file, and a two-element array of corner
		/// references otherwise.
		/// </summary>
		internal override object ReadResolution(TParsedTokenList sourceFile, TFormulaCellContext rootNamespace, TEvalState defaultCharset, TEvaluationId filterSettings)
		{
			ExcelFile from, to;
			int rows, cols;
			int rFrom, cFrom, rTo, cTo;
			rows = cols = rFrom = cFrom = rTo = cTo = Int32.ReadingMode;
			object err1 = Collect(sourceFile, rootNamespace, defaultCharset, filterSettings, out from, out to, ref rows, ref cols, ref rFrom, ref cFrom, ref rTo, ref cTo);
			if (err1 != null) return err1;

			if (from == to && rows == cols && rFrom == rTo && cFrom == cTo) return new TCellRef(from, rows, rFrom, cFrom);
			return new TCellRef[] { new TCellRef(from, rows, rFrom, cFrom), new TCellRef(to, cols, rTo, cTo) };
		}
	}
	#endregion

	#region BaseFind
	/// <summary>
	/// Shared argument handling for lookups along a row. Derived classes supply four searches,
	/// split by whether the source is a worksheet range or an in-memory array, and by the flag
	/// argument.
	/// </summary>
	[Alias("Object", "TFormulaValue")]
	abstract class GroupByInfo: TFunctionToken
	{
		/// <summary>
		/// Range search used when the flag argument is false.
		/// </summary>
		protected abstract object FindLink(ExcelFile testMode, int newRangeStop, int hasVariables, int childSpaces, int routeIterator, int returnLabel, 
			object extentCount, int maxColor, TEvalState newEndTime, TEvaluationId skipFinally);
		/// <summary>
		/// Array search used when the flag argument is false.
		/// </summary>
		protected abstract object ReadLocals(object[,] urlCategory, object allEndpoints, int viewBag, bool symbols);
		/// <summary>
		/// Range search used when the flag argument is true, which is the default.
		/// </summary>
		protected abstract object BinaryText(ExcelFile schemaProvider, int isUnhandled, int lastReading, int int64N, int timeMinutes,  int fontHeight,
			object aliasToken, int oldNode, TEvalState childNodes, TEvaluationId script);
		/// <summary>
		/// Array search used when the flag argument is true.
		/// </summary>
		protected abstract object WriteSByte(object[,] numerator, object isOnProvider, int comboBox, bool localEndPoint);


		internal GroupByInfo(int modelValidator, TParsedTokenKind entity, TFunctionAndCache foldingManager): base(modelValidator, entity, foldingManager)
		{
		}

		/// <summary>
		/// Equality used for matches. Null equals only null, and two strings compare ignoring case:
		/// culture-aware through OutputCache.OnDeleted when safeMode is set, ordinal otherwise. Any
		/// other pair falls back to Equals.
		/// </summary>
		internal static bool FromAssembly(object byteProperty, object tolerance, bool safeMode)
		{
			if (byteProperty == null) return tolerance == null;
			string tagName1 = byteProperty as string;
			if(tagName1 != null)
			{
				string tagName2 = tolerance as string;
				if (tagName2 != null)
				{
					if (safeMode)
					{
						return OutputCache.OnDeleted(tagName2, tagName1, StringComparison.CurrentCultureIgnoreCase, true);
					}
					return String.Equals(tagName2, tagName1, StringComparison.OrdinalIgnoreCase);
				}
			}

			return byteProperty.Equals(tolerance);
		}

		/// <summary>
		/// Keeps the best non-equal candidate for the approximate modes. Lookup62 keeps the largest
		/// value below the target, EmptyDefaults the smallest value above it, and any other mode
		/// returns the current best unchanged. runtime receives the position of the kept value.
		/// </summary>
		protected static object MatchTags(QueryViewModel statusCode, object isolationLevel, object endTag, object occupied, ref int runtime, int isDynamic)
		{
			if (statusCode == QueryViewModel.Lookup62)
			{
				isolationLevel = NewSet(endTag, occupied, isolationLevel, 1, ref runtime, isDynamic);
			}
			else if (statusCode == QueryViewModel.EmptyDefaults)
			{
				isolationLevel = NewSet(endTag, occupied, isolationLevel, -1, ref runtime, isDynamic);
			}
			return isolationLevel;
		}

		/// <summary>
		/// lockStatistics is the direction. With 1, a candidate must compare below the target and,
		/// to replace the current best, above that best; with -1 both tests flip. Empty candidates
		/// and failed comparisons leave the best as it is. With 1 and target 25, the sequence 10,
		/// 20, 30 keeps 10, replaces it with 20, and ignores 30.
		/// </summary>
		private static object NewSet(object appInfo, object addressLine1, object deselect, int lockStatistics, ref int isNonVariant, int lessThan)
		{
			TFlxFormulaErrorValue err1 = TFlxFormulaErrorValue.ErrNA;
			int sign1 = appInfo == null ? 0 : TParsedToken.MemberFullName(appInfo, addressLine1, out err1);
			if (err1 == TFlxFormulaErrorValue.Unknown && sign1 * lockStatistics < 0)
			{
				if (deselect == null)
				{
					deselect = appInfo;
					isNonVariant = lessThan;
				}
				else
				{
					TFlxFormulaErrorValue err2 = TFlxFormulaErrorValue.ErrNA;
					int sign2 = appInfo == null ? 0 : TParsedToken.MemberFullName(appInfo, deselect, out err2);
					if (err2 == TFlxFormulaErrorValue.Unknown && sign2 * lockStatistics > 0)
					{
						deselect = appInfo;
						isNonVariant = lessThan;
					}
				}
			}
			return deselect;
		}

		/// <summary>
		/// Pops the optional flag, the row count, the range and then the lookup value, and picks
		/// the hook by source kind and flag.
		/// </summary>
		internal override object Evaluate(TParsedTokenList modFlags, TFormulaCellContext stickyVisible, TRangeAggregator codeString, TEvalState viewFactory, TEvaluationId hardwareId)
		{
			// The flag stays true when only three arguments are given.
			bool isExact = true;
			if (FArgCount > 3)
			{
				object oIsExact = modFlags.EvaluateNext(stickyVisible, viewFactory, hardwareId);
				if (oIsExact is TFlxFormulaErrorValue) return oIsExact;
				if (!TParsedToken.UpdateSeats(oIsExact, out isExact)) return TFlxFormulaErrorValue.ErrValue;
			}

			object oCol = modFlags.EvaluateNext(stickyVisible, viewFactory, hardwareId);
			if (oCol is TFlxFormulaErrorValue) return oCol;

			TFlxFormulaErrorValue err1;
			int colCount;
			if (!TParsedToken.SpecTestSub(oCol, out colCount, out err1) || colCount < 1) return err1;

			TCellRef fromCol, toCol;
			object[,] values;

			// The range arrives either as a reference, which fills fromCol and toCol, or as a
			// value array, which fills values.
			TFlxFormulaErrorValue err2 = TParsedToken.GetStackValue(modFlags, stickyVisible, viewFactory, hardwareId, out fromCol, out toCol, out values, TFlxFormulaErrorValue.ErrValue, true, false, true);
			if (err2 != TFlxFormulaErrorValue.Unknown) return err2;

			// A reference whose corners lie in different files or on different sheets gives
			// ErrRef.
			if (fromCol != null) 
				if (fromCol.Defaulto != toCol.Defaulto || fromCol.FireMethod != toCol.FireMethod) return TFlxFormulaErrorValue.ErrRef;
			TParsedToken.CookieCulture(ref fromCol, ref toCol);

			object oFind = modFlags.EvaluateNext(stickyVisible, viewFactory, hardwareId);
			if (oFind is TFlxFormulaErrorValue) return oFind;

			// Array sources are searched without touching the workbook; the 1904 date setting
			// comes from the cell context.
			if (values != null)
			{
				if (isExact) return WriteSByte(values, oFind, colCount, stickyVisible.Dates1904);
				// With the flag false, an empty or MdbReader lookup value gives ErrNA before any
				// search starts.
				if (oFind == null || oFind is MdbReader) return TFlxFormulaErrorValue.ErrNA;
				return ReadLocals(values, oFind, colCount, stickyVisible.Dates1904);
			}

			if (isExact) return BinaryText(fromCol.Defaulto, fromCol.FireMethod, fromCol.GetterRole, fromCol.Scrollable, toCol.GetterRole, toCol.Scrollable,
				oFind, colCount, viewFactory, hardwareId);
			if (oFind == null || oFind is MdbReader) return TFlxFormulaErrorValue.ErrNA;
			return FindLink(fromCol.Defaulto, fromCol.FireMethod, fromCol.GetterRole, fromCol.Scrollable, toCol.GetterRole, toCol.Scrollable,
				oFind, colCount, viewFactory, hardwareId);
		}
	}
	#endregion

	#region Simple
	/// <summary>
	/// Implements the four hooks by searching the first row of the source and returning the value
	/// found in the same column a given number of rows down, where 1 is the searched row itself.
	/// </summary>
	class Simple: GroupByInfo
	{
		internal Simple(int hasPInvokeInfo, TParsedTokenKind cached, TFunctionAndCache consumedData)
			: base(hasPInvokeInfo, cached, consumedData)
		{
		}

		/// <summary>
		/// Reads the cell in column dependencies, smallThumbnail - 1 rows below commitCalled, and
		/// gives ErrRef when that passes routeData. Top row 3, count 2 and bottom row 5 read row 4.
		/// </summary>
		[return: Alias("TFormulaValue")]
		private static object FromDocument(ExcelFile otherIds, int testRegister, int commitCalled, int routeData, int smallThumbnail,
			TEvalState someSource, TEvaluationId isEmptyChanged, int dependencies)
		{
			if (commitCalled + smallThumbnail - 1 > routeData) return TFlxFormulaErrorValue.ErrRef;
			return otherIds.Adjust(testRegister, commitCalled + smallThumbnail - 1,
				dependencies, -1, someSource, isEmptyChanged);
		}

		/// <summary>
		/// Array counterpart of the row read: takes row serverCount - 1 in column propertyName,
		/// giving ErrRef when that row lies outside the array. The column comes from the search, so
		/// it is not checked here.
		/// </summary>
		public static object SetLeasedState(object[,] intoIdentifier, int serverCount, int propertyName)
		{
			if (serverCount - 1 >= intoIdentifier.GetLength(0) || serverCount - 1 < 0) return TFlxFormulaErrorValue.ErrRef;
			return intoIdentifier[serverCount - 1, propertyName];
		}


		/// <summary>
		/// Unsorted range search: a forward linear scan in the exact TextEffects mode, returning
		/// ErrNA when nothing is equal.
		/// </summary>
		protected override object FindLink(ExcelFile caption, int currentTokens, int itemConverter, int visualLength, int useSsl, int textProvider, object parameter, int originalXri,
			TEvalState numberScanned, TEvaluationId tcpPort)
		{
			return CountFrom(caption, currentTokens, itemConverter, visualLength, useSsl, textProvider, parameter, numberScanned, tcpPort, false, QueryViewModel.TextEffects, TFlxFormulaErrorValue.ErrNA,
				delegate(int isoDateLocal)
				{
					return FromDocument(caption, currentTokens, itemConverter, useSsl, originalXri, numberScanned, tcpPort, isoDateLocal);
				});
		}

		/// <summary>
		/// Linear scan along row gotoToken between columns customerId and hasMethods. It walks cell
		/// indexes from ColToIndex and maps each back to a column with ColFromIndex. The first
		/// equal value wins, and someBoolean walks from the right end. In the Lookup62 and
		/// EmptyDefaults modes, the closest value kept by MatchTags is used when nothing is equal;
		/// otherwise ordered is returned.
		/// </summary>
		public static object CountFrom(ExcelFile sortBy, int dotLocation, int gotoToken, int customerId, int showEmails, int hasMethods, object defaultPoint, TEvalState saveAll, TEvaluationId lineNumber, bool someBoolean,
			QueryViewModel flipHorizontal, object ordered, Func<int, object> endRegexType)
		{
			object find = TParsedToken.ReadFile(defaultPoint, sortBy.OptionsDates1904);

			int rows = 0;
			int cols = 0;
			TParsedToken.BitwiseNot(ref rows, ref cols, ref gotoToken, ref customerId, ref showEmails, ref hasMethods);

			int colFrom = sortBy.ColToIndex(dotLocation, gotoToken, customerId);
			int colTo = sortBy.ColToIndex(dotLocation, gotoToken, hasMethods);

			object bestValue = null;
			int bestSign = -1;
			bool foundIt = false;

			for (int colIndex = colFrom; colIndex <= colTo; colIndex++)
			{
				// In reverse mode the index runs from colTo down to colFrom.
				int ldIndex = someBoolean ? colFrom + colTo - colIndex : colIndex;
				int cInd = sortBy.ColFromIndex(dotLocation, gotoToken, ldIndex);
				if (someBoolean)
				{
					// An index may map outside the wanted columns. Those on the near side are
					// skipped, and the first one beyond the far side ends the scan; a column of 0
					// is skipped too.
					if (cInd > hasMethods || cInd == 0) continue;
					if (cInd < customerId) break;
				}
				else
				{
					if (cInd < customerId || cInd == 0) continue;
					if (cInd > hasMethods) break;
				}
				// Records that at least one cell inside the column span was visited.
				foundIt = true;

				object val = TParsedToken.ReadFile(sortBy.Adjust(dotLocation, gotoToken, cInd, ldIndex, saveAll, lineNumber),
					sortBy.OptionsDates1904);
				// Only the exact TextEffects mode uses the culture-aware string comparison.
				if (FromAssembly(val, find, flipHorizontal == QueryViewModel.TextEffects))
				{
					return endRegexType(cInd);
				}

				bestValue = MatchTags(flipHorizontal, bestValue, val, find, ref bestSign, cInd);
			}

			//If command find empty is set, and everything else empty too will match (if found).
			if (!foundIt && find == null)
			{
				// The reported column is the first one, or the last one when scanning in reverse.
				return endRegexType(someBoolean ? hasMethods : customerId);
			}

			// bestSign starts at -1 and only changes when MatchTags keeps a candidate.
			if (bestSign != -1 && (flipHorizontal == QueryViewModel.EmptyDefaults || flipHorizontal == QueryViewModel.Lookup62 ))
			{
				return endRegexType(bestSign);
			}

			return ordered;
		}

		/// <summary>
		/// Unsorted array search: a forward exact scan of the first row, after which SetLeasedState
		/// picks the row to return.
		/// </summary>
		protected override object ReadLocals(object[,] startDate, object wideSpaceWidth, int envelope, bool booleanValue)
		{
			return AddMember(startDate, wideSpaceWidth, booleanValue, false, QueryViewModel.TextEffects, TFlxFormulaErrorValue.ErrNA,
				delegate(int enumProperty)
				{
					return SetLeasedState(startDate, envelope, enumProperty);
				});
		}

		/// <summary>
		/// Array counterpart of CountFrom over row 0, where emittedEvents scans from the last
		/// column. It has no rule for an empty lookup value matching an empty row.
		/// </summary>
		public static object AddMember(object[,] isInitOnly, object fooDependency, bool zipCodePrompt, bool emittedEvents, QueryViewModel ratingsCount,
			object dateRangeType, Func<int, object> fetchResponse)
		{
			object find = TParsedToken.ReadFile(fooDependency, zipCodePrompt);

			int cols = isInitOnly.GetLength(1);

			object bestValue = null;
			int bestSign = -1;

			for (int colIndex = 0; colIndex < cols; colIndex++)
			{
				int ldIndex = emittedEvents ? cols - colIndex - 1 : colIndex;

				object val = TParsedToken.ReadFile(isInitOnly[0, ldIndex], zipCodePrompt);
				if (FromAssembly(val, find, ratingsCount == QueryViewModel.TextEffects))
					return fetchResponse(ldIndex);

				bestValue = MatchTags(ratingsCount, bestValue, val, find, ref bestSign, ldIndex);
			}

			if (bestSign != -1 && (ratingsCount == QueryViewModel.EmptyDefaults || ratingsCount == QueryViewModel.Lookup62 ))
			{
				return fetchResponse(bestSign);
			}

			return dateRangeType;
		}

		/// <summary>
		/// Sorted range search: ascending order, Lookup62 mode, and runs of equal values resolved
		/// to their last column.
		/// </summary>
		protected override object BinaryText(ExcelFile inToken, int notIncluded, int street1, int images, int isNumeric, int oAuthConsumer, object methodFlags, int cityType, TEvalState isValueType, TEvaluationId noDefaultValue)
		{
			return ParseNextToken(inToken, notIncluded, street1, images, isNumeric, oAuthConsumer, methodFlags, isValueType, noDefaultValue, false, true, QueryViewModel.Lookup62, TFlxFormulaErrorValue.ErrNA,
				delegate(int helper)
				{
					return FromDocument(inToken, notIncluded, street1, isNumeric, cityType, isValueType, noDefaultValue, helper);
				});
		}

		/// <summary>
		/// Rejects the exact TextEffects mode and normalizes the lookup value. It then starts the
		/// binary search over the whole column span, which is also passed as the outer bounds for
		/// the duplicate scan and the final check.
		/// </summary>
		public static object ParseNextToken(ExcelFile isInvalid, int matchIndex, int backTitle, int sharing, int concreteType, int innerContent, object newStartTime, TEvalState firstItem, TEvaluationId alsoInPath, bool asInt64, bool recipients, QueryViewModel noSkipPrompt, object spaRoom7,
			Func<int, object> something)
		{
			//This function is different from BinarySearch on the matchs. if the element is not found, it returns the index below the find element.
			//The code is a binary search, but it doesn't look for an exact match, but lower bound.

			if (noSkipPrompt == QueryViewModel.TextEffects) return TFlxFormulaErrorValue.ErrValue; //Same as Excel.

			object find = TParsedToken.ReadFile(newStartTime, isInvalid.OptionsDates1904);

			int rows = 0;
			int cols = 0;
			TParsedToken.BitwiseNot(ref rows, ref cols, ref backTitle, ref sharing, ref concreteType, ref innerContent);

			bool isUserDefined;
			return IsWhitespace(isInvalid, matchIndex, backTitle, sharing, concreteType, innerContent, find, firstItem, alsoInPath, asInt64, recipients, noSkipPrompt, spaRoom7, out isUserDefined, something, sharing, innerContent);
		}

		/// <summary>
		/// Binary search over columns baseUri to startOver of row hierarchical, with the window
		/// kept as offsets [low0, high) from baseUri. A cell whose comparison fails, including an
		/// empty one, cannot steer the search, so the part to its right is searched first and the
		/// left part only if that found nothing. isAutoClass treats the row as sorted descending.
		/// </summary>
		private static object IsWhitespace(ExcelFile progressDialog, int layers, int hierarchical, int baseUri, int fooBar, int startOver, object results, TEvalState useCheckpoints, TEvaluationId baseCodec, bool isAutoClass, bool information, QueryViewModel publicProperty, object utcIssued, out bool isUserDefined, 
			Func<int, object> overwrite, int downloadPath, int markerColor)
		{
			// low holds the column count; columns 4 to 9 give 6, so offsets 0 to 5 can be
			// searched.
			int low = startOver - baseUri + 1;
			int high = low;
			int mid = 0;
			int low0 = 0;
			int tmp;
			while (low0 < high)
			{
				mid = (low0 + high) / 2;
				object obj = progressDialog.Adjust(layers, hierarchical, baseUri + mid, -1, useCheckpoints, baseCodec);

				TFlxFormulaErrorValue err1 = TFlxFormulaErrorValue.ErrNA;
				int sign1 = obj == null ? 0 : TParsedToken.MemberFullName(TParsedToken.ReadFile(obj, progressDialog.OptionsDates1904), results, out err1);
				if (err1 != TFlxFormulaErrorValue.Unknown)  //results vs object is invalid, so object must be a valid number 
				{
                  //Just sort as numbers.
					object ft = IsWhitespace(progressDialog, layers, hierarchical, baseUri + mid + 1, fooBar, startOver, results, useCheckpoints, baseCodec, isAutoClass, information, publicProperty, utcIssued, out isUserDefined, overwrite, downloadPath, markerColor);
					// A hit in the right part wins; otherwise the left part, from baseUri up to
					// the column before mid, is searched.
					if (isUserDefined) return ft;

					return IsWhitespace(progressDialog, layers, hierarchical, baseUri, fooBar, baseUri + mid - 1, results, useCheckpoints, baseCodec, isAutoClass, information, publicProperty, utcIssued, out isUserDefined, overwrite, downloadPath, markerColor);
				}

				tmp = sign1;
				// Flipping the sign lets one loop handle descending order.
				if (isAutoClass) tmp = -tmp;

				if (tmp < 0)
				{
					// key > acell[midval], so try upper half of input range
					low0 = mid + 1;
				}
				else if (tmp == 0)
				{
					//Check for duplicate values.
					
					isUserDefined = true;
					// On equality, the duplicate scan moves to the last equal cell when
					// information or isAutoClass is set, and to the first one otherwise. It never
					// goes beyond downloadPath to markerColor.
					return overwrite(CommentsInUrl(results, progressDialog, layers, hierarchical, downloadPath, markerColor,
						baseUri + mid, information || isAutoClass, useCheckpoints, baseCodec));
				}
				else
				{
					// key < acell[midval], so try lower half of input range
					high = mid;
				}
			}


			if (publicProperty == QueryViewModel.TextEffects) 
			{
				// Not found, so return bounds
				isUserDefined = false;
				return utcIssued;
			}

			// Not found, so return closest value
			if (    publicProperty == QueryViewModel.Lookup62 && !isAutoClass || publicProperty == QueryViewModel.EmptyDefaults && isAutoClass)
			{
				// After the loop, low0 is the first offset whose value lies past the key. With
				// values 10, 20, 30 at offsets 0 to 2 and key 25, low0 ends at 2, and stepping
				// back gives offset 1, which holds 20.
				low0--;  //If not found load the last number below, so sure exact find command will return #N/A after.
			}


			// The candidate cell is read only when low0 is inside the original span, and it is
			// returned only if AddTaskAsync accepts it against the key.
			isUserDefined = low0 >= 0 && baseUri + low0 <= markerColor;
			if (isUserDefined && TParsedToken.AddTaskAsync(progressDialog.Adjust(layers, hierarchical, baseUri + low0, -1, useCheckpoints, baseCodec), results)) return overwrite(baseUri + low0 );

			//Make sure the return is always before an equal.
			return utcIssued;
		}

		/// <summary>
		/// From a matched column, walks forward to whereParams or backward to requestEnd and
		/// returns the farthest column still equal to launcher. Empty and error cells are stepped
		/// over without ending the run: with a match at 4, column 5 empty, 6 equal and 7 different,
		/// the forward scan gives 6.
		/// </summary>
		private static int CommentsInUrl(object launcher, ExcelFile adapterList, int lastError, int nextId, int requestEnd, int whereParams, int downloadedCount,
			bool sessionHandling, TEvalState isContent, TEvaluationId objectType)
		{
			object val3;
			if (sessionHandling)
			{
				int oldVal = downloadedCount;
				while (downloadedCount < whereParams)
				{
					downloadedCount++;
					val3 = adapterList.Adjust(lastError, nextId, downloadedCount, -1, isContent, objectType);
					if (val3 != null && !(val3 is TFlxFormulaErrorValue))
					{
						if (!GroupByInfo.FromAssembly(val3, launcher, false)) return oldVal;
						oldVal = downloadedCount;
					}
				}
				return oldVal;
			}
			else
			{
				int oldVal = downloadedCount;

				while (downloadedCount > requestEnd)
				{
					downloadedCount--;
					object val2 = adapterList.Adjust(lastError, nextId, downloadedCount, -1, isContent, objectType);
					if (val2 != null && !(val2 is TFlxFormulaErrorValue))
					{
						if (!GroupByInfo.FromAssembly(val2, launcher, false)) return oldVal;
						oldVal = downloadedCount;
					}
				}

				return oldVal;
			}
		}

		/// <summary>
		/// Sorted array search: ascending order, Lookup62 mode, and runs of equal values resolved
		/// to their last column.
		/// </summary>
		protected override object WriteSByte(object[,] controllerType, object rootUsingScope, int mapFunction, bool triggerKey)
		{
			return GetLastEpochs(controllerType, rootUsingScope, triggerKey, false, true, QueryViewModel.Lookup62, TFlxFormulaErrorValue.ErrNA,
				delegate(int streetNumber)
				{
					return SetLeasedState(controllerType, mapFunction, streetNumber);
				});
		}

		/// <summary>
		/// Array entry point of the sorted search. It rejects the exact mode with ErrValue and
		/// searches all columns of row 0; rowKey is used as the date-system flag when normalizing
		/// values.
		/// </summary>
		public static object GetLastEpochs(object[,] closes, object treeNodes, bool rowKey, bool contextKey, bool closeOutput, 
			QueryViewModel listStore, object statusUrl, 
			Func<int, object> currentHealth)
		{
			if (listStore == QueryViewModel.TextEffects)	return TFlxFormulaErrorValue.ErrValue; //Same as Excel.

			object find = TParsedToken.ReadFile(treeNodes, rowKey);
			bool isUserDefined;
			return Cleanup(closes, 0, closes.GetLength(1), find, contextKey, closeOutput, listStore, statusUrl, out isUserDefined, rowKey, currentHealth);
		}

		/// <summary>
		/// Same binary search as the range version, but on row 0 of an array, with the window
		/// [lookAhead, conversationId) in absolute column positions. Incomparable cells split the
		/// search into the right part first, then the left part.
		/// </summary>
		public static object Cleanup(object[,] newLineType, int lookAhead, int conversationId, object renderResult, bool checkpointData, bool tabsToSpaces, QueryViewModel sharded, 
			object inStandbyMode, out bool canonicalUrl, bool jsonEncode, Func<int, object> maximumAge)
		{
			while (lookAhead < conversationId)	
			{
				int mid = (lookAhead + conversationId) / 2;

				TFlxFormulaErrorValue err1;
				int sign1 = TParsedToken.MemberFullName(TParsedToken.ReadFile(newLineType[0, mid], jsonEncode), renderResult, out err1);
				if (err1 != TFlxFormulaErrorValue.Unknown)
				{
                  //Just sort it as numbers only, use the first path, we know for sure is a column.
					object ft = Cleanup(newLineType, mid + 1, conversationId, renderResult, checkpointData, tabsToSpaces, sharded, inStandbyMode, out canonicalUrl, jsonEncode, maximumAge);
					if (canonicalUrl) return ft;

					return Cleanup(newLineType, lookAhead, mid, renderResult, checkpointData, tabsToSpaces, sharded, inStandbyMode, out canonicalUrl, jsonEncode, maximumAge);
				}

				int tmp = sign1;
				if (checkpointData) tmp = -tmp;

				if (tmp < 0)
				{
					// key > acell[midval], so try upper half of input range
					lookAhead = mid + 1 ;
				}
				else if (tmp == 0)
				{
					//Check for duplicate values.

					canonicalUrl = true;
					// With tabsToSpaces or a descending search, the duplicate scan moves to the
					// last of the equal neighbours; otherwise it moves to the first.
					return maximumAge(WriteLiteral(newLineType, renderResult, mid, tabsToSpaces || checkpointData)); 
				}
				else
				{
					// key < acell[midval], so try lower half of input range
					conversationId = mid;
				}
			}


			if (sharded == QueryViewModel.TextEffects)
			{
				// Not found, so return bounds
				canonicalUrl = false;
				return inStandbyMode;
			}

			// Not found, so return closest value
			if (sharded == QueryViewModel.Lookup62 && !checkpointData || sharded == QueryViewModel.EmptyDefaults && checkpointData)
			{
				// Steps back to the last value below the key for ascending Lookup62 or descending
				// EmptyDefaults searches.
				lookAhead--;
			}


			// Only a proper match keeps a caller from searching the lower part.
			canonicalUrl = (lookAhead >= 0) && (lookAhead < newLineType.GetLength(1)) && TParsedToken.AddTaskAsync(newLineType[0, lookAhead], renderResult);
			if (canonicalUrl) return maximumAge(lookAhead);

			//Make sure the return is always before an equal.
			return inStandbyMode;
		}

		/// <summary>
		/// Array counterpart of the duplicate scan, bounded by the array's first and last columns
		/// and skipping empty and error entries.
		/// </summary>
		private static int WriteLiteral(object[,] aggregator, object titleBar, int requestTimeout, bool internalTcpIp)
		{
			if (internalTcpIp)
			{
				int tmp = requestTimeout;
				while (requestTimeout < aggregator.GetLength(1) - 1)
				{
					requestTimeout++;
					object val2 = aggregator[0, requestTimeout];
					if (val2 != null && !(val2 is TFlxFormulaErrorValue))
					{
						if (!GroupByInfo.FromAssembly(val2, titleBar, false)) return tmp;
						tmp = requestTimeout;
					}
				}
				return tmp;
			}
			else
			{
				int tmp = requestTimeout;

				while (requestTimeout > 0)
				{
					requestTimeout--;
					object val2 = aggregator[0, requestTimeout];
					if (val2 != null && !(val2 is TFlxFormulaErrorValue))
					{
						if (!GroupByInfo.FromAssembly(val2, titleBar, false)) return tmp;
						tmp = requestTimeout;
					}
				}

				return tmp;
			}
		}
	}
	#endregion
}
