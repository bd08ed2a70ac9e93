/*
 * Returns the value paired with the first true condition among condition/value argument pairs, or
 * #N/A when none is true. ReadChar finds where each argument starts, evaluates the first condition
 * and hands off to TokenizeNumber for a scalar condition or AddBaseTypes for an array one.
 * Evaluate and ReadResolution differ only in how the chosen value is evaluated.
 */
namespace FlexCel.Core
{
	internal sealed class TypeParameters: TFunctionToken
	{
		internal TypeParameters(int iaArgToEval, TParsedTokenKind IsVolatile, TFunctionAndCache AfterDeserialization)
			: base(iaArgToEval, IsVolatile, AfterDeserialization)
		{
		}

		internal override object Evaluate(TParsedTokenList arguments, TFormulaCellContext RowPath, TRangeAggregator jobType, TEvalState WwfObject, TEvaluationId functionType)
		{
			return ReadChar(arguments, RowPath, jobType, WwfObject, functionType, false);
		}
	
		private object ReadChar(TParsedTokenList methodResults, TFormulaCellContext TransactionsOpen, TRangeAggregator minimizedData, TEvalState IntrinsicsTable, TEvaluationId propFunc, bool pageAlias)
		{
			bool AIFattributes;
			int[] endOfInstance = PullWrapped(methodResults, out AIFattributes);
			// The position is saved and restored in finally, so the list is left where it started
			// whichever branch returns.
			int firstNormalProp = methodResults.AssignTest();
			try
			{
				if (AIFattributes) return TFlxFormulaErrorValue.ErrNA;

				//Remember the tokens are polish notation, so they are pushed in reverse order
				int l = endOfInstance.Length - 1;
				// The last index holds the first condition; pairs are walked downward with the
				// condition at i and its value at i-1, so four positions give i = 3, then i = 1.
				methodResults.FillProperties(endOfInstance[l]);

				object value = methodResults.EvaluateNext(TransactionsOpen, IntrinsicsTable, propFunc);
				if (value is TFlxFormulaErrorValue) return value;
				// A null condition counts as false.
				if (value == null) value = false;
				
				object[,] arrValue;
				if (TParsedToken.IsBaseProperty(value, out arrValue)) return AddBaseTypes(methodResults, TransactionsOpen, minimizedData, IntrinsicsTable, propFunc, endOfInstance, l, ref value, ref arrValue, pageAlias);

				return TokenizeNumber(methodResults, TransactionsOpen, minimizedData, IntrinsicsTable, propFunc, endOfInstance, l, ref value, pageAlias);

			}
			finally
			{
				methodResults.FillProperties(firstNormalProp);
			}
		}

		private static object TokenizeNumber(TParsedTokenList action, TFormulaCellContext ITransactionsOpen, TRangeAggregator Consolidate, TEvalState absSum1, TEvaluationId AllDay, int[] Month, int toExcel, ref object value, bool pageAlias)
		{
			// The first condition was already evaluated by ReadChar, so only later ones are
			// evaluated here.
			for (int i = toExcel; i > 0; i -= 2)
			{
				action.FillProperties(Month[i]);

				if (i != toExcel)
				{
					value = action.EvaluateNext(ITransactionsOpen, absSum1, AllDay);
					if (value is TFlxFormulaErrorValue) return value;
					if (value == null) value = false;

				}

				object IsBooleanSelected = PageRange.ColumnDouble(value);
				// Anything ColumnDouble does not turn into a boolean is returned as the result.
				if (!(IsBooleanSelected is bool)) return IsBooleanSelected;

				// Only the value of the first true pair is evaluated; later pairs are never
				// touched.
				if ((bool)IsBooleanSelected)
				{
					action.FillProperties(Month[i-1]);
					object result = pageAlias? action.TestMonthShift(ITransactionsOpen, absSum1, AllDay): action.EvaluateNextWith(ITransactionsOpen, Consolidate, absSum1, AllDay);
					action.FillProperties(Month[0]);
					return result;
				}
			}

			return TFlxFormulaErrorValue.ErrNA;
		}

		/// <summary>
		/// Decides each cell of an array result separately: a cell takes the value of the first
		/// pair whose condition element there is true, and cells that no condition makes true stay
		/// #N/A. The grid takes the first condition's shape.
		/// </summary>
		private static object AddBaseTypes(TParsedTokenList key, TFormulaCellContext objectType, TRangeAggregator Tt_flags, TEvalState updateMap, TEvaluationId parSearchable1, int[] ExperiencedOnly, int toPublicType, ref object DCPartialMatch, ref object[,] webAppFolderOrNull, bool partitionWith)
		{
			object[,] trueValue = new object[webAppFolderOrNull.GetLength(0), webAppFolderOrNull.GetLength(1)];
			bool[,] hasTrueInArray = new bool[webAppFolderOrNull.GetLength(0), webAppFolderOrNull.GetLength(1)];
			// itemsLeft counts undecided cells, so the loops stop once every cell is settled.
			int itemsLeft = webAppFolderOrNull.GetLength(0)*webAppFolderOrNull.GetLength(1);
			
			for (int r = 0; r < trueValue.GetLength(0); r++)
				for (int c = 0; c < trueValue.GetLength(1); c++)
					trueValue[r,c] = TFlxFormulaErrorValue.ErrNA;

			object[,] templateArray;
			templateArray = webAppFolderOrNull;
			for (int i = toPublicType; i > 0; i-=2)
			{
				key.FillProperties(ExperiencedOnly[i]);

				if (i != toPublicType)
				{
					DCPartialMatch = key.EvaluateNext(objectType, updateMap, parSearchable1);
					if (DCPartialMatch is TFlxFormulaErrorValue) return DCPartialMatch;
					if (DCPartialMatch == null) DCPartialMatch = false;

					templateArray = Test3Keys(DCPartialMatch);
				}

				key.FillProperties(ExperiencedOnly[i-1]);
				object result = null;
				bool resultDefined = false;
				for (int r = 0; r < trueValue.GetLength(0); r++)
					for (int c = 0; c < trueValue.GetLength(1); c++)
					{
						if (!hasTrueInArray[r,c])
						{
							object IsBooleanSelected = PageRange.ColumnDouble(TParsedToken.EnumDiff(templateArray, r, c));
							if (IsBooleanSelected is bool)
							{
								if ((bool)IsBooleanSelected) 
								{
									// The value expression is evaluated at most once per pair, and
									// only if some cell needs it.
									if (!resultDefined) 
									{
										resultDefined = true;
										result = partitionWith? key.TestMonthShift(objectType, updateMap, parSearchable1): key.EvaluateNextWith(objectType, Tt_flags, updateMap, parSearchable1);
									}

									// An array value gives its element at this cell's position; a
									// scalar fills every chosen cell.
									object[,] resultArray = result as object[,];
									if (resultArray != null) 
										trueValue[r,c] = TParsedToken.EnumDiff(resultArray, r, c);
									else
										trueValue[r,c] = result;
									
									hasTrueInArray[r,c] = true;
									itemsLeft--;
									if (itemsLeft <= 0) return TParsedToken.SetFullName(trueValue);
								}
							}
							else
							{
								// A condition element that is not a boolean settles the cell,
								// which keeps #N/A.
								hasTrueInArray[r,c] = true;
								itemsLeft--;
								if (itemsLeft <= 0) return TParsedToken.SetFullName(trueValue);
							}
						}
					}
			}

			return TParsedToken.SetFullName(trueValue);
		}
		private static object[,] Test3Keys(object Localization)
		{
			object[,] arr2 = Localization as object[,];
			TParsedToken.SetName(ref arr2, Localization);
			return arr2;
		}

		/// <summary>
		/// Same selection as Evaluate, but the chosen value goes through TestMonthShift, with
		/// ContinueType.NextPos as the aggregator.
		/// </summary>
		internal override object ReadResolution(TParsedTokenList myParamPointer, TFormulaCellContext subClasses, TEvalState IsTraceEnabled, TEvaluationId renewal)
		{
			return ReadChar(myParamPointer, subClasses, ContinueType.NextPos, IsTraceEnabled, renewal, true);
		}
	}
}
