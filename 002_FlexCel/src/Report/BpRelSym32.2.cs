/*
 * Builds and evaluates report tag expressions as nodes derived from BpRelSym32. Each node has a
 * static factory that splits the tag text with QueryDocument and compiles the parts into LineRange
 * or TOneCellValue objects. At report time the overridden SetCreated receives four ints and a
 * ByLengthHasher, writes the computed value into its TimesTriggered and usually copies TfPosition
 * into WriteLong. The node kinds are an aggregate over a data source, an array of values,
 * first-match condition/value pairs, a single evaluated expression, an include of another range, a
 * cell reference and a defined-format check. Nodes that own compiled sub-expressions release them
 * in Dispose before calling the base Dispose.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Shared base for the aggregate node: holds the data source, an optional column index, an
	/// optional value expression and an optional filter expression, and gives derived classes
	/// per-record value and filter helpers.
	/// </summary>
	internal abstract class CustomMap : BpRelSym32
    {


        /// <summary>
        /// Column index in the source, or a negative value when no column applies; GetFileSystem
        /// adds the resolver offset only when this is zero or more.
        /// </summary>
        protected int DefaultResult;
        protected LastfmBase TheRoute;
        protected LineRange Canvas;
        protected LineRange EventPosition;
        /// <summary>
        /// Filter text kept only for the error message thrown when the filter does not yield a
        /// boolean.
        /// </summary>
        protected string Trials;
        protected CustomMap(string showExpander, TOneCellValue topExpression, LastfmBase noSpellCheck, int jobInstance, LineRange flowDirection, LineRange clustered, string tabIndex, TValueType birthdayDT):base(showExpander, birthdayDT, -1)
        {
            DefaultResult = jobInstance;
            TheRoute = noSpellCheck;
            Canvas = flowDirection;
            EventPosition = clustered;
            Trials = tabIndex;
        }

        /// <summary>
        /// Gets the value for the current record. If a value expression was compiled it is
        /// evaluated with the resolver's ViewEngines and InlineVar; otherwise the column at the
        /// offset index is read from the source through MakePost.
        /// </summary>
        protected object RemoveInstance(IdMap2 subProperty1, int traceEventType, int isPrimary, int component1, int myChild, ByLengthHasher isBsonSymbol)
        {
            if (Canvas != null) return Canvas.OnRenamed(traceEventType, isPrimary, component1, myChild, isBsonSymbol.ViewEngines, isBsonSymbol.InlineVar);

            int i = GetFileSystem(isBsonSymbol);
            return subProperty1.MakePost(i);
        }

		/// <summary>
		/// With DefaultResult 3 and InlineVar 10 this gives 13; with DefaultResult -1 it stays -1
		/// whatever the offset.
		/// </summary>
		protected int GetFileSystem(ByLengthHasher responseLength)
		{
            return DefaultResult >= 0 ? DefaultResult + responseLength.InlineVar : DefaultResult;
		}

		/// <summary>
		/// Returns true when the current record must be skipped. With no filter every record is
		/// kept.
		/// </summary>
		protected bool BuildCommit(IdMap2 tryToken, int sqlDbType, int offsetLayer, int escaped, int startDate, ByLengthHasher emitCount)
		{
			if (EventPosition == null) return false;

            bool isError;
            // When ControlCTrap converts the filter result, its out value is negated, so a filter
            // giving true returns false and the record is aggregated; a filter giving false
            // returns true and the caller skips the record.
            if (GoogleGraph.ControlCTrap(EventPosition.OnRenamed(sqlDbType, offsetLayer, escaped, startDate, emitCount.ViewEngines, emitCount.InlineVar), out isError)) return !isError;

            // Reached only when the filter result could not be converted; the filter text goes
            // into the message.
            FlxMessages.ThrowException(FlxErr.ErrAggFilterMustReturnABooleanValue, Trials);
			return false;
		}

	}

    /// <summary>
    /// Aggregate node that applies Sum, Average, Max or Min to a column or a value expression over
    /// every record of a source, optionally restricted by a filter.
    /// </summary>
    internal class LoadFileFn : CustomMap
    {

        private TAggregateType ContentBox;
        /// <summary>
        /// Holds the last result stored by RunDecodeTest; Elemtype is set alongside it.
        /// </summary>
        private object StringType;
        private bool Elemtype;
        /// <summary>
        /// Passed to GetJMCStatus when converting each value; it comes from the workbook's 1904
        /// date setting.
        /// </summary>
        private bool DelegateTypes;
		private LoadFileFn(string openRecent, TOneCellValue doubleProperty, LastfmBase isOriginalFile, int isAbsolute, LineRange testStreamName, LineRange isExtension, string opCounters, TAggregateType handlerName, TValueType indexLocals, bool surrounding):base(openRecent, doubleProperty, isOriginalFile, isAbsolute, testStreamName, isExtension, opCounters, indexLocals)
		{
            ContentBox = handlerName;
			DelegateTypes = surrounding;
		}

		/// <summary>
		/// Splits the tag into four parts: aggregate name, source spec, filter text and value text.
		/// A filter or value part that is null or only whitespace is left uncompiled (null).
		/// </summary>
		internal static BpRelSym32 GetState(ExcelFile hasInterfaces, NewInitialize translationKey, int markerColor, TOneCellValue bodyOnly, TRichString endpointOrder, TRichString argumentTypes, LastfmBase logOnText, FlexCelReport namespaceCount)
		{
			TRichString[] subExpressions = new TRichString[4];
            QueryDocument.Refresh(endpointOrder, argumentTypes, subExpressions, true);

            TAggregateType aggFunction = AutoFromLoMdHi(PersonList.AcceptJson(subExpressions[0]));
			string nextEvent;
			string typeName;
            TRichString valueFmt;
            // The source spec yields the name used to look up the source and the field name used
            // for the column index; the flag tells the parser whether a filter part exists.
            RawBsonArray.VisualMode1(subExpressions[1], out nextEvent, out typeName, out valueFmt, subExpressions[2] != null);

            LastfmBase root2 = namespaceCount.Remember(logOnText, nextEvent, (string)endpointOrder);

			LineRange compiledFilter = null;
			if (subExpressions[2] != null && subExpressions[2].ToString().Trim().Length > 0)
			{
				compiledFilter = new LineRange(subExpressions[2].ToString(), hasInterfaces, root2, namespaceCount, translationKey);
			}

			LineRange compiledValue = null;
			if (subExpressions[3] != null && subExpressions[3].ToString().Trim().Length > 0)
			{
				compiledValue = new LineRange(subExpressions[3].ToString(), hasInterfaces, root2, namespaceCount, translationKey);
			}

			int field = -1;
			// The column index is looked up only when there is no filter. With a filter it stays
			// -1.
			if (compiledFilter == null) field = root2.IsFatalEnabled.OnPostHalt(typeName);

			return new LoadFileFn(Convert.ToString((string)endpointOrder, CultureInfo.CurrentCulture), bodyOnly, root2, field, compiledFilter, compiledValue, PersonList.AcceptJson(subExpressions[2]), aggFunction, TValueType.Aggregate, hasInterfaces.OptionsDates1904);
		}

		/// <summary>
		/// Matches the aggregate name case-insensitively against the four known tags and throws
		/// ErrInvalidAggParameter for anything else.
		/// </summary>
		private static TAggregateType AutoFromLoMdHi(string isInvalid)
		{
			if (string.Equals(isInvalid, ReportTag.StrAggSum, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Sum;
			if (string.Equals(isInvalid, ReportTag.StrAggAvg, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Average;
			if (string.Equals(isInvalid, ReportTag.StrAggMax, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Max;
			if (string.Equals(isInvalid, ReportTag.StrAggMin, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Min;

			FlxMessages.ThrowException(FlxErr.ErrInvalidAggParameter, PersonList.AcceptJson(isInvalid));
			return TAggregateType.Sum;
		}
        /// <summary>
        /// Computes the aggregate. A direct source-side computation is tried first, and if it is
        /// not taken the records are walked one by one.
        /// </summary>
        protected override void SetCreated(int pingWindow, int targetElement, int isMasterResult, int textBackground, ByLengthHasher typeResolver)
		{
            typeResolver.WriteLong = TfPosition;

			if (AreNotEqual())
			{
				typeResolver.TimesTriggered = StringType;
				return;
			}

            IdMap2 wrapper = TheRoute.IsFatalEnabled;
            double? resultValue;
            // The source may compute the aggregate itself over the column only when there is
            // neither a value expression nor a filter. A null result from it becomes a null value.
            if (Canvas == null && EventPosition == null && wrapper.NestedLambda2(ContentBox, GetFileSystem(typeResolver), out resultValue))
            {
                if (!resultValue.HasValue) typeResolver.TimesTriggered = null;
                else typeResolver.TimesTriggered = resultValue.Value;
				RunDecodeTest(typeResolver.TimesTriggered);
				return;
			}

			double ret = 0;
            // Positions the source before the loop. ItemQuestion1 advances it in the finally
            // block, so skipped records and early continues still move to the next record.
            wrapper.GetCtorArgs();
			int count = 0;
			bool first = true;
            while (!wrapper.GetSplitValues())
            {
				try
				{
                    if (BuildCommit(wrapper, pingWindow, targetElement, isMasterResult, textBackground, typeResolver))
					{
						continue;
					}
					// The count is taken before the value is read, so records whose value
					// AsWithEndCount skips still count toward the Average divisor. For example,
					// values 2 and 4 plus one skipped record give a count of 3, a sum of 6 and an
					// average of 2.
					count++;

                    object val = RemoveInstance(wrapper, pingWindow, targetElement, isMasterResult, textBackground, typeResolver);

					if (SimpleObject.AsWithEndCount(val)) continue;

					double quantity;
					if (!GoogleGraph.GetJMCStatus(val, out quantity, DelegateTypes))
					{
						// A value that cannot be converted to a number ends the aggregate at once
						// with #NUM!, and RunDecodeTest is not called for it.
						typeResolver.TimesTriggered = TFlxFormulaErrorValue.ErrNum;
						return;
					}

					switch (ContentBox)
					{
						case TAggregateType.Sum:
						case TAggregateType.Average:
							ret += quantity;
							break;
						case TAggregateType.Min:
							// The first converted value seeds Min and Max so that 0 is not taken
							// as a starting bound. For Max over 3, 7 and 5 the seed is 3, then 7
							// replaces it, and 5 does not.
							if (first)
							{
								ret = quantity;
								first = false;
							}
							if (quantity < ret)
							{
								ret = quantity;
							}
							break;
						case TAggregateType.Max:
							if (first)
							{
								ret = quantity;
								first = false;
							}
							if (quantity > ret)
							{
								ret = quantity;
							}
							break;
					}
				}
				finally
				{
                    wrapper.ItemQuestion1();
				}

			}

			// Sum, Min and Max over no records give 0, but Average over zero counted records gives
			// #DIV/0!.
			if (ContentBox == TAggregateType.Average)
			{
				if (count <= 0)
				{
					typeResolver.TimesTriggered = TFlxFormulaErrorValue.ErrDiv0;
					RunDecodeTest(typeResolver.TimesTriggered);
					return;
				}

				ret /= count;
			}
		    
			typeResolver.TimesTriggered = ret;
			RunDecodeTest(typeResolver.TimesTriggered);
		}

		private bool AreNotEqual()
		{
			return false;
		}

		private void RunDecodeTest(object yieldToken)
		{
			StringType = yieldToken;
			Elemtype = true;
		}
	}

    /// <summary>
    /// Array node that evaluates a list of sub-expressions and returns their results as an object
    /// array in the same order.
    /// </summary>
    internal class CSharpParser : BpRelSym32
    {

        internal TOneCellValue[] ColumnsDefault;
        internal CSharpParser(string isOnProvider, TOneCellValue backTitle, TOneCellValue[] pushedToken) : base(isOnProvider, TValueType.Array, -1)
        {
            ColumnsDefault = pushedToken;
        }

        /// <summary>
        /// Splits the tag into sub-expressions and compiles each one. firstOcurrence starts at -1
        /// and is passed by ref through every TryGetMethod call, so each call sees the position
        /// left by the previous one.
        /// </summary>
        internal static CSharpParser TestCode(ExcelFile isDelegate, NewInitialize theTextBox, LastfmBase finders, FlexCelReport customerId, TOneCellValue isCompiling, TRichString outputCount, TRichString isNumeric)
        {
            List<TRichString> subexpressions = new List<TRichString>();
            int firstOcurrence = -1;
            QueryDocument.TestWhereBIsC(outputCount, isNumeric, subexpressions);
            TOneCellValue[] arrayExpressions = new TOneCellValue[subexpressions.Count];
            for (int i = 0; i < arrayExpressions.Length; i++)
            {
                arrayExpressions[i] = QueryDocument.TestAndNoArgs(QueryDocument.TryGetMethod(isDelegate, subexpressions[i], ref firstOcurrence), isDelegate, theTextBox, firstOcurrence, finders, customerId);
            }

            return new CSharpParser(outputCount.ToString(), isCompiling, arrayExpressions);
        }
        protected override void SetCreated(int idCodeKey, int hasChildren, int afterRequest, int nIndexesWas, ByLengthHasher assignToken)
        {
            // One result slot is created per compiled element, and a single ByLengthHasher is
            // reused for all of them.
            object[] arrayValue = new object[ColumnsDefault.Length];
            ByLengthHasher singleResult = new ByLengthHasher();
            for (int i = 0; i < arrayValue.Length; i++)
            {
                // Called on the shared resolver before each element is evaluated. The outer
                // resolver's ViewEngines is then copied in so every element sees the same context.
                singleResult.MapWithRemap4();
                singleResult.ViewEngines = assignToken.ViewEngines;

                ColumnsDefault[i].NotOperator(idCodeKey, hasChildren, afterRequest, nIndexesWas, singleResult);

                arrayValue[i] = singleResult.TimesTriggered;
            }
            assignToken.TimesTriggered = arrayValue;
            assignToken.WriteLong = TfPosition;
        }
    }

    /// <summary>
    /// IFS node made of condition/value pairs; evaluation returns the value of the first condition
    /// that holds.
    /// </summary>
    internal class Association: BpRelSym32
    {
        private TBandSet[] ReturnValues;
        internal Association(string universalTime, TOneCellValue checkedToken, TBandSet[] sendFailureIn) : base(universalTime, TValueType.IFS, -1)
        {
            ReturnValues = sendFailureIn;
        }

        /// <summary>
        /// Requires at least two parts and an even count. Six parts give three pairs: pair i takes
        /// part 2i as its condition text, kept both raw and compiled, and part 2i+1 as its value
        /// expression.
        /// </summary>
        internal static Association IsFatRange(ExcelFile downloadurl, NewInitialize threeSection, int isDead, LastfmBase acceptLanguage, FlexCelReport formattingType, TOneCellValue lastFinished, TRichString protected1, TRichString isPassive)
        {
            List<TRichString> subexpressions = new List<TRichString>();
            QueryDocument.TestWhereBIsC(protected1, isPassive, subexpressions);
            if (subexpressions.Count < 2) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, protected1.ToString());
            if (subexpressions.Count % 2 != 0) FlxMessages.ThrowException(FlxErr.ErrArgsMustBeEven, protected1.ToString());

            TBandSet[] retVal = new TBandSet[subexpressions.Count / 2];
            for (int i = 0; i < retVal.Length; i++)
            {
                retVal[i].SecondEvent = subexpressions[i * 2].ToString();
                retVal[i].DefaultWeight = new LineRange(subexpressions[i * 2].ToString(), downloadurl, acceptLanguage, formattingType, threeSection);
                // firstOcurrence is reset to isDead for every pair, so one pair's value
                // compilation does not carry its position into the next pair.
                int firstOcurrence = isDead;
                retVal[i].ChildBody = QueryDocument.TestAndNoArgs(QueryDocument.TryGetMethod(downloadurl, subexpressions[i * 2 + 1], ref firstOcurrence), downloadurl, threeSection, firstOcurrence, acceptLanguage, formattingType);
            }

            return new Association(protected1.ToString(), lastFinished, retVal);
        }

		/// <summary>
		/// Disposes each compiled value expression; the base Dispose runs in finally even if one of
		/// them throws.
		/// </summary>
		protected override void Dispose(bool isDisposing)
		{
			try
			{
				if (isDisposing && ReturnValues != null)
				{
					for (int i = 0; i < ReturnValues.Length; i++)
					{
						if (ReturnValues[i].ChildBody != null) ReturnValues[i].ChildBody.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(isDisposing);
			}
		}

        /// <summary>
        /// After the base step, evaluates the value of the first matching pair into the same
        /// resolver. When no condition matches the result is #N/A.
        /// </summary>
        protected override void SetCreated(int imageType, int maxHeight, int maxWidth, int interpolationMode, ByLengthHasher imageResolver)
        {
            base.SetCreated(imageType, maxHeight, maxWidth, interpolationMode, imageResolver);
            TOneCellValue lc = WithOptional(imageType, maxHeight, maxWidth, interpolationMode, imageResolver.ViewEngines, imageResolver.InlineVar);
            if (lc == null)
            {
                imageResolver.TimesTriggered = TFlxFormulaErrorValue.ErrNA;
                return;
            }
            lc.NotOperator(imageType, maxHeight, maxWidth, interpolationMode, imageResolver);
        }

        /// <summary>
        /// Checks the pairs in declaration order and stops at the first one whose condition holds.
        /// The matched condition text is reported to a non-null reporter before its value
        /// expression is returned.
        /// </summary>
        internal override TOneCellValue WithOptional(int m00, int m01, int m10, int m11, CompileSym reporter, int unusedPackedDoubleXRefToken)
        {
            for (int i = 0; i < ReturnValues.Length; i++)
            {
                if (ReturnValues[i].DefaultWeight.IsMappedByChar(m00, m01, m10, m11, reporter, unusedPackedDoubleXRefToken))
                {
                    if (reporter != null) reporter.ConvertEntity(ReturnValues[i].SecondEvent, true);
                    return ReturnValues[i].ChildBody;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Node that evaluates a single compiled expression with the resolver's context and stores the
    /// result.
    /// </summary>
    internal class AttributesBag : BpRelSym32
    {
        private LineRange SENTINEL;
        internal AttributesBag(string objectCount, TOneCellValue boolean2, LineRange openFailed) : base(objectCount, TValueType.Evaluate, -1)
        {
            SENTINEL = openFailed;
        }

        protected override void SetCreated(int manufacture, int inputItems, int newLine, int bookPrice, ByLengthHasher posted)
        {
			posted.TimesTriggered = SENTINEL.OnRenamed(manufacture, inputItems, newLine, bookPrice, posted.ViewEngines, posted.InlineVar);
            posted.WriteLong = TfPosition;
        }
        
        /// <summary>
        /// Returns the compiled expression's own AboutClicked result.
        /// </summary>
        internal override TOneCellValue GetLong()
        {
            return SENTINEL.AboutClicked();
        }
    }

    /// <summary>
    /// Include node: loads the included data when the tag is built and, when evaluated, queues it
    /// for insertion at the current position.
    /// </summary>
    internal class SpecialOpCode : BpRelSym32
    {
        /// <summary>
        /// Owned by this node and disposed with it; Dispose sets it to null afterwards.
        /// </summary>
        internal ReturnOrigin IsOriginalFile;

        private bool ImplAttributes;
        private bool Joins;
        internal SpecialOpCode(string duration, TOneCellValue localInfo, ReturnOrigin lastTag, bool expectedType, bool zoomCollection) : base(duration, TValueType.Include, -1)
        {
            IsOriginalFile = lastTag;

            ImplAttributes = expectedType;
            Joins = zoomCollection;
        }

        /// <summary>
        /// Reads up to five parts. The first three are required, and a missing one throws with its
        /// index in the message, such as "&lt;#include&gt;[1]".
        /// </summary>
        internal static SpecialOpCode IsNextToMargin(ExcelFile dateTimeField, NewInitialize publicKey, LastfmBase leafChildren, FlexCelReport secret, TOneCellValue builtinTypes, TRichString viewportHeight, TRichString maxTimeToLive)
        {
            TRichString[] subExpressions = new TRichString[5];
            QueryDocument.Refresh(viewportHeight, maxTimeToLive, subExpressions, true);

            for (int i = 0; i < 3; i++)
            {
                if (subExpressions[i] == null) FlxMessages.ThrowException(FlxErr.ErrNullParameter, "<#include>[" + i.ToString(CultureInfo.InvariantCulture) + "]");
                // Each of the first three parts that compiles to an expression is evaluated once
                // with zero coordinates, and its result, as current-culture text, replaces the
                // part.
                TOneCellValue expr = QueryDocument.TestAndNoArgs(subExpressions[i].ToString(), dateTimeField, publicKey, -1, leafChildren, secret);
                if (expr != null)
                {
                    ByLengthHasher resolver = new ByLengthHasher();
                    expr.NotOperator(0, 0, 0, 0, resolver);
                    if (resolver != null)
                    {
                        subExpressions[i] = new TRichString(Convert.ToString(resolver.TimesTriggered, CultureInfo.CurrentCulture));
                    }
                }
            }

            GetIncludeEventArgs ea = new GetIncludeEventArgs(dateTimeField, subExpressions[0].ToString(), null);
            // The GetInclude handler may supply the data itself. If it does not, the data is
            // loaded from the file named in part 0; if it does, the file name is cleared.
            secret.OnGetInclude(ea);
            if (ea.IncludeData == null) ea.IncludeData = ReturnOrigin.FindBaseMember(ea, dateTimeField);
            else ea.FileName = string.Empty;

            string staticStr = subExpressions[3] == null ? string.Empty : subExpressions[3].ToString(CultureInfo.InvariantCulture);
            bool staticVal = string.Equals(staticStr, ReportTag.StrStaticInclude, StringComparison.OrdinalIgnoreCase);
            // An empty mode part counts as dynamic; any text other than the static or dynamic tag
            // throws ErrInvalidIncludeStatic.
            bool dynamicVal = staticStr.Length == 0 || string.Equals(staticStr, ReportTag.StrDynamicInclude, StringComparison.OrdinalIgnoreCase);
            if (!staticVal && !dynamicVal) FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeStatic, staticStr, ReportTag.StrStaticInclude, ReportTag.StrDynamicInclude);

            string copyStr = subExpressions[4] == null ? string.Empty : subExpressions[4].ToString(CultureInfo.InvariantCulture);
            bool copyRows = string.Equals(copyStr, ReportTag.StrCopyRows, StringComparison.OrdinalIgnoreCase);
            bool copyCols = string.Equals(copyStr, ReportTag.StrCopyCols, StringComparison.OrdinalIgnoreCase);
            bool copyBoth = string.Equals(copyStr, ReportTag.StrCopyRowsAndCols, StringComparison.OrdinalIgnoreCase);
            // The copy part may be empty or one of three tags. The combined tag sets both the row
            // and the column flag passed to the constructor.
            if (copyStr.Length > 0 && !copyRows && !copyCols && !copyBoth) FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeRowCol, copyStr, ReportTag.StrCopyRows, ReportTag.StrCopyCols, ReportTag.StrCopyRowsAndCols);

            // The new ReturnOrigin gets a level one higher than the report's BuildingEngine, along
            // with whether part 2 matches the whole tag text through ObjectEquals.
            return new SpecialOpCode(viewportHeight.ToString(), builtinTypes, new ReturnOrigin(ea.IncludeData, subExpressions[1].ToString(), QueryDocument.ObjectEquals(subExpressions[2].ToString(), viewportHeight.ToString()), leafChildren, maxTimeToLive.ToString(), secret.BuildingEngine + 1, secret.GetConversion(), ea.FileName, staticVal, secret), copyRows || copyBoth, copyCols || copyBoth);
            
        }

		protected override void Dispose(bool isDisposing)
		{
			try
			{
				if (isDisposing)
				{
					if (IsOriginalFile != null) IsOriginalFile.Dispose();
					IsOriginalFile = null;
				}
			}
			finally
			{
				base.Dispose(isDisposing);
			}
		}


        /// <summary>
        /// Only when the resolver has a SumFlushSize target is a StartHost queued. It carries the
        /// first two coordinates plus one and the two copy flags.
        /// </summary>
        protected override void SetCreated(int width, int height, int startingX, int startingY, ByLengthHasher doc)
        {
            base.SetCreated(width, height, startingX, startingY, doc);

            if (doc.SumFlushSize != null)
            {
                doc.SumFlushSize.ConstructUri(new StartHost(IsOriginalFile, width + 1, height + 1, ImplAttributes, Joins));
            }
        }
	}

    /// <summary>
    /// Reference node that yields a cell reference, either as row/column offsets from the current
    /// cell or relative to a named range.
    /// </summary>
    internal class MethodEntry : BpRelSym32
    {
        private int AsKeywordRole;
        private int SendStream;
        /// <summary>
        /// Indexed by the name's sheet index, with room for SheetCount + 1 entries. Entry 0 is the
        /// fallback used when the active sheet has no entry.
        /// </summary>
        private TCellAddress[] HorizJoins;
        private string OtherMethods;
        private bool HasQuery;
        private bool CbBlock;
        internal MethodEntry(Core.ExcelFile parameters, TOneCellValue inCollection, string fullyTrusted, List<Core.TRichString> breakBefore)
            : base(fullyTrusted, TValueType.Ref, -1)
        {
            // Accepts one argument (range name), two (row and column offsets) or three (range name
            // plus absolute-row and absolute-column flags).
            if (breakBefore.Count <= 0) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, fullyTrusted);
            if (breakBefore.Count > 3) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, fullyTrusted);
            AsKeywordRole = 0;
            SendStream = 0;
            HorizJoins = null;
            OtherMethods = string.Empty;
            if (breakBefore.Count == 1 || breakBefore.Count == 3)
            {
                OtherMethods = PersonList.AcceptJson(breakBefore[0]);
                HorizJoins = new TCellAddress[parameters.SheetCount + 1];
                bool found = false;
                // Every named range whose name matches, compared case-insensitively in the current
                // culture, fills its sheet slot. When none matches, ErrInvalidRefTag is thrown.
                for (int i = 1; i <= parameters.NamedRangeCount; i++)
                {
                    TXlsNamedRange nr = parameters.GetNamedRange(i);
                    if (string.Equals(OtherMethods, nr.Name, StringComparison.CurrentCultureIgnoreCase))
                    {
                        HorizJoins[nr.NameSheetIndex] = new TCellAddress(parameters.GetSheetName(nr.SheetIndex), nr.Top, nr.Left, false, false);
                        found = true;
                    }
                }
                if (!found) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, OtherMethods);

                if (breakBefore.Count == 3)
                {
                    string sAbsoluteRow = PersonList.AcceptJson(breakBefore[1]).Trim();
                    // Each flag must be the text of the formula true or false token, compared
                    // case-insensitively; any other text throws ErrInvalidRefTag3.
                    if (string.Equals(sAbsoluteRow, TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase)) HasQuery = true;
                    else if (!string.Equals(sAbsoluteRow, TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
                    {
                        FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag3, sAbsoluteRow, TFormulaMessages.TokenString(TFormulaToken.fmTrue), TFormulaMessages.TokenString(TFormulaToken.fmFalse));
                    }

                    sAbsoluteRow = PersonList.AcceptJson(breakBefore[2]).Trim();
                    if (string.Equals(sAbsoluteRow, TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase)) CbBlock = true;
                    else if (!string.Equals(sAbsoluteRow, TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
                    {
                        FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag3, sAbsoluteRow, TFormulaMessages.TokenString(TFormulaToken.fmTrue), TFormulaMessages.TokenString(TFormulaToken.fmFalse));
                    }
                }
            }

            if (breakBefore.Count == 2)
            {
                double doubleRow = 0;
                // Offsets are parsed with the invariant culture and floored, so "2.7" gives 2 and
                // "-0.5" gives -1.
                if (!SimpleObject.SetIdMember(PersonList.AcceptJson(breakBefore[0]).Trim(), CultureInfo.InvariantCulture, out doubleRow))
                {
                    FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, PersonList.AcceptJson(breakBefore[0]));
                }
                AsKeywordRole = (int)Math.Floor(doubleRow);


                double doubleColumn = 0;
                if (!SimpleObject.SetIdMember(PersonList.AcceptJson(breakBefore[1]).Trim(), CultureInfo.InvariantCulture, out doubleColumn))
                {
                    FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, PersonList.AcceptJson(breakBefore[1]));
                }
                SendStream = (int)Math.Floor(doubleColumn);                
            }
        }
        protected override void SetCreated(int cameraID, int userID, int objectID, int requestID, ByLengthHasher formQuery)
        {
            formQuery.WriteLong = TfPosition;

            TCellAddress addr;
            if (HorizJoins == null)
            {
                // Offset form: each coordinate adds its two ints, the stored offset and 1. For
                // example 4 + 2 + 1 + 1 gives row 8.
                addr = new TCellAddress(cameraID + objectID + AsKeywordRole + 1, userID + requestID + SendStream + 1);
            }
            else
            {
                // Named form: uses the entry for the active sheet, then entry 0, and throws when
                // neither exists.
                TCellAddress rf = HorizJoins[formQuery.Starting.ActiveSheet];
                if (rf == null) rf = HorizJoins[0];
                if (rf == null) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, OtherMethods);

                string destSheetName = string.Empty;
                // The sheet name is put into the reference only when the target sheet differs from
                // the current one.
                if (!string.Equals(rf.Sheet, formQuery.Starting.SheetName, StringComparison.CurrentCultureIgnoreCase)) destSheetName = rf.Sheet;
                // An absolute row drops the current row offset and marks the row absolute. With
                // the range at row 5 and an offset of 3, the row is 8 when relative and 5 when
                // absolute.
                int newRow = HasQuery? 0 : objectID;
                int newCol = CbBlock ? 0 : requestID;
                addr = new TCellAddress(destSheetName, newRow + rf.Row, newCol + rf.Col, HasQuery, CbBlock);
            }
            formQuery.TimesTriggered = addr.CellRef;
        }
    }

    /// <summary>
    /// Node that evaluates an expression, converts its result to text and returns whether the
    /// defined-format object accepts that text.
    /// </summary>
    internal class Input3 : BpRelSym32
    {
        private TOneCellValue ConfigsDescr;

        private WeeklyCalendar Locked;

        private Input3(string droppedDups, TOneCellValue camelCase, TOneCellValue standalone, WeeklyCalendar rotatorParent) : base(droppedDups, TValueType.DefinedFormat, -1)
        {
            ConfigsDescr = standalone;
            Locked = rotatorParent;
        }

        /// <summary>
        /// Forwards its arguments to the private constructor.
        /// </summary>
        internal static Input3 IsAliasUsed(string chunks, TOneCellValue extrainfo, TOneCellValue comboBox, WeeklyCalendar dialect)
		{
            return new Input3(chunks, extrainfo, comboBox, dialect);
        }

        protected override void SetCreated(int repeatcount, int paddingRight, int northing, int textView, ByLengthHasher hometown)
		{      
            ByLengthHasher booleanResult = new ByLengthHasher();
            // A fresh resolver is used so the inner evaluation does not write into the caller's
            // result.
            ConfigsDescr.NotOperator(repeatcount, paddingRight, northing, textView, booleanResult);

            bool loadLine = Locked.IsLoadLine(PersonList.AcceptJson(booleanResult.TimesTriggered));  

		    hometown.WriteLong = TfPosition;
		    hometown.TimesTriggered = loadLine;
		}
	}

    /// <summary>
    /// Holder for two arrays of compiled values. TargetPos is an index kept alongside them.
    /// </summary>
    internal class StatController : IDisposable
    {
        internal TOneCellValue[] UnaryNegation;
        internal int TargetPos;
        internal TOneCellValue[] ClassType;

        /// <summary>
        /// Disposes every non-null element of both arrays; null arrays and null elements are
        /// skipped.
        /// </summary>
        public void Dispose()
        {
            if (UnaryNegation != null)
            {
                foreach (TOneCellValue t in UnaryNegation)
                {
                    if (t != null) t.Dispose();
                }                
            }

            if (ClassType != null)
            {
                foreach (TOneCellValue t in ClassType)
                {
                    if (t != null) t.Dispose();
                }                
            }

            GC.SuppressFinalize(this);
        }
    }

}
