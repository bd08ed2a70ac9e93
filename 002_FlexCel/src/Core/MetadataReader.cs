/*
 * Picks a result by matching an expression against value/result pairs, with an optional trailing
 * default. CanCutOrCopy locates the argument positions via PullWrapped and evaluates the
 * expression. It then hands off to ReceiveNull for a scalar or JoinKeywordFor for an array.
 * Evaluate and ReadResolution share this path; they differ in the aggregator and in whether
 * results come from TestMonthShift or EvaluateNextWith.
 */
using System;
using System.Linq;

namespace FlexCel.Core
{
	#region UInt16
	internal sealed class MetadataReader: TFunctionToken
	{
		private const TFlxFormulaErrorValue ErrUnknownState = (TFlxFormulaErrorValue)255;

		internal MetadataReader(int HasExternalField, TParsedTokenKind IsPrivate, TFunctionAndCache AccumCond) : base (HasExternalField, IsPrivate, AccumCond){}

		#region Methods
		internal override object Evaluate(TParsedTokenList NextField, TFormulaCellContext CachePath, TRangeAggregator IsChanging, TEvalState IsQueued, TEvaluationId PropertyType)
		{
			return CanCutOrCopy(NextField, CachePath, IsChanging, IsQueued, PropertyType, false);
		}

		private object CanCutOrCopy(TParsedTokenList RootNames, TFormulaCellContext AppdomainId, TRangeAggregator CaseList, TEvalState MethodList, TEvaluationId Context2, bool IsUserSettable)
		{
			bool fContainsArray;
			// keywildcard holds one token-list position per argument. With four entries, [3] is
			// the expression, [2] a value, [1] its result and [0] the default.
			int[] keywildcard = PullWrapped(RootNames, out fContainsArray);

			int apoll = RootNames.AssignTest();
			// The finally block returns the list to the position saved by AssignTest, whichever
			// branch returns or throws.
			try
			{
				if (fContainsArray)
					return TFlxFormulaErrorValue.ErrNA;

				int jobname = keywildcard.Length - 1; //first is the last item

				RootNames.FillProperties(keywildcard[jobname]);
				object preventDefaults = RootNames.EvaluateNext(AppdomainId, MethodList, Context2);
				if (preventDefaults is TFlxFormulaErrorValue) 
					return (TFlxFormulaErrorValue)preventDefaults;

				// A null expression value is compared as false.
				if (preventDefaults == null)
					preventDefaults = false;

				object[,] callbackprefix;
				if (TParsedToken.IsBaseProperty(preventDefaults, out callbackprefix))
					return JoinKeywordFor(RootNames, AppdomainId, CaseList, MethodList, Context2, keywildcard, jobname, ref preventDefaults, ref callbackprefix, IsUserSettable);
				else
					return ReceiveNull(RootNames, AppdomainId, CaseList, MethodList, Context2, keywildcard,  jobname, ref preventDefaults, IsUserSettable);
			}
			finally
			{
				RootNames.FillProperties(apoll);
			}
		}



		/// <summary>
		/// Scalar path: walks positions from Hindex - 1 down in steps of two, evaluating and
		/// comparing each value, and evaluates only the result of the first match. Reaching index 0
		/// returns that entry as the default. An even number of entries after the expression means
		/// no default, so unmatched input ends in #N/A.
		/// </summary>
		private static object ReceiveNull(TParsedTokenList IsRegister, TFormulaCellContext typeIdsPath, TRangeAggregator HasProject, TEvalState IsAdapterFunction, TEvaluationId SubstrMatches, int[] LongeName, int Hindex, ref object IfPointer, bool DisablePercentage)
		{
			for (int RootName = Hindex - 1; RootName >= 0; RootName-=2)
			{
				IsRegister.FillProperties(LongeName[RootName]);
				object CatchName = RootName > 0 ? IsRegister.EvaluateNext(typeIdsPath, IsAdapterFunction, SubstrMatches) : DisablePercentage ? IsRegister.TestMonthShift(typeIdsPath, IsAdapterFunction, SubstrMatches) : IsRegister.EvaluateNextWith(typeIdsPath, HasProject, IsAdapterFunction, SubstrMatches);
				if (RootName == 0)
					return CatchName;


				if (CatchName is TFlxFormulaErrorValue)
					return (TFlxFormulaErrorValue)CatchName;

				object test = PageRange.ColumnDouble(TimeDecode(IfPointer, CatchName));
                
				if (!(test is bool))				//if its error, its error, else is no match, try next
					return test;

				if ((bool)test) 
				{
					IsRegister.FillProperties(LongeName[RootName - 1]);
					object ReSharperSettingsProvider = DisablePercentage ? IsRegister.TestMonthShift(typeIdsPath, IsAdapterFunction, SubstrMatches) : IsRegister.EvaluateNextWith(typeIdsPath, HasProject, IsAdapterFunction, SubstrMatches);
					IsRegister.FillProperties(LongeName[0]);

					return ReSharperSettingsProvider;
				}
			}

			return TFlxFormulaErrorValue.ErrNA;
		}

		/// <summary>
		/// Converts the int from IsSame into equality, returning any error other than the sentinel
		/// instead.
		/// </summary>
		private static object TimeDecode(object ParentId, object Conid)
		{
            TFlxFormulaErrorValue ErrVal;
			int isSame = TParsedToken.IsSame(ParentId, Conid, out ErrVal);
			if (ErrVal != ErrUnknownState) return ErrVal;
			return isSame == 0;
		}



		/// <summary>
		/// Array path: every FailOver cell starts as #N/A, Enter marks settled cells, and pending
		/// counts the rest so the method returns once all are decided. Each pair compares the
		/// expression array cell by cell with the value. The result is evaluated at most once per
		/// pair, on the first matching cell, and its same-position cell (or the scalar) fills each
		/// match.
		/// </summary>
		private static object JoinKeywordFor(TParsedTokenList IsLocalConnection, TFormulaCellContext IsWalkBlocked, TRangeAggregator RegistryKey, TEvalState RawXml, TEvaluationId RequestType, int[] ReplyCode, int MoreResults, ref object bottomSpan, ref object[,] topSpan, bool name)
		{
			object[,] FailOver = new object[topSpan.GetLength(0), topSpan.GetLength(1)];
			bool[,] Enter = new bool[topSpan.GetLength(0), topSpan.GetLength(1)];
			int pending = topSpan.GetLength(0) * topSpan.GetLength(1);

			for (int cycles = 0; cycles < FailOver.GetLength(0); cycles++)
				for (int General = 0; General < FailOver.GetLength(1); General++)
					FailOver[cycles, General] = TFlxFormulaErrorValue.ErrNA;

			for (int HasInnerCatch = MoreResults - 1; HasInnerCatch >= 0; HasInnerCatch -= 2) 
			{
				IsLocalConnection.FillProperties(ReplyCode[HasInnerCatch]);

				object[,] doneChecker;

				if (HasInnerCatch > 0)
				{
					bottomSpan = IsLocalConnection.EvaluateNext(IsWalkBlocked, RawXml, RequestType);

					if (bottomSpan is TFlxFormulaErrorValue)
						return (TFlxFormulaErrorValue)bottomSpan;

					IsLocalConnection.FillProperties(ReplyCode[HasInnerCatch - 1]);
					doneChecker = TestQuartz640(bottomSpan);
				}
				else
				{
					// At index 0 the expression array is compared with itself, so each remaining
					// cell is tested against its own value when the default is reached.
					doneChecker = topSpan;
				}

				object test = null;
				bool subset = false;

				for (int Clazz = 0; Clazz < FailOver.GetLength(0); Clazz++)
					for (int GetName = 0; GetName < FailOver.GetLength(1); GetName++)
						if (!Enter[Clazz, GetName])
						{
							object ChildrenManager = PageRange.ColumnDouble(TimeDecode(TParsedToken.EnumDiff(topSpan, Clazz, GetName), TParsedToken.EnumDiff(doneChecker, Clazz, GetName)));
                            
							if (ChildrenManager is bool)	//if its error, its error, else is no match, try next
							{
								if ((bool)ChildrenManager) 
								{
									if (!subset)
									{
										subset = true;

										if (name)
											test = IsLocalConnection.TestMonthShift(IsWalkBlocked, RawXml, RequestType);
										else
											test = IsLocalConnection.EvaluateNextWith(IsWalkBlocked, RegistryKey, RawXml, RequestType);
									}

									if (test is object[,] Copy)
										FailOver[Clazz, GetName] = TParsedToken.EnumDiff(Copy, Clazz, GetName);
									else
										FailOver[Clazz, GetName] = test;

									Enter[Clazz, GetName] = true; pending--; if (pending <= 0) return TParsedToken.SetFullName(FailOver);
								}
							}
							else
							{
								// A comparison that does not give a bool settles the cell, leaving
								// it at #N/A.
								Enter[Clazz, GetName] = true; pending--; if (pending <= 0) return TParsedToken.SetFullName(FailOver);
							}
						}
			}


            return TParsedToken.SetFullName(FailOver);
		}

		/// <summary>
		/// Casts the value to an array and lets TParsedToken.SetName see both that cast, which is
		/// null for a scalar, and the original value.
		/// </summary>
		private static object[,] TestQuartz640(object LoadConfig10)
		{
		    object[,] ArrayBm373 = LoadConfig10 as object[,];
		    TParsedToken.SetName(ref ArrayBm373, LoadConfig10);
		    return ArrayBm373;
		}


		#endregion
	
		#region Other
		/// <summary>
		/// Same path as Evaluate, but with ContinueType.NextPos as aggregator and results evaluated
		/// through TestMonthShift.
		/// </summary>
		internal override object ReadResolution(TParsedTokenList LoadUserExtensions, TFormulaCellContext DeselectAllSubtag, TEvalState MarkDecode, TEvaluationId TimezoneParameters)
		{
			return CanCutOrCopy( LoadUserExtensions,  DeselectAllSubtag, ContinueType.NextPos, MarkDecode, TimezoneParameters, true);
		}	
		#endregion
	}
	#endregion
}
