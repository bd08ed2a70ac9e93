/*
 * Holds static helpers that fold evaluated arguments into a DockPosition total, and that pair two
 * arrays element by element for means, squared-deviation sums and cross-product sums. The pairing
 * helpers share one walk: both arrays are read from their last element backward in row-major
 * order. So the k-th element of one meets the k-th of the other whatever their shapes, and only
 * pairs where both sides are doubles count. DerivedPerson calls AddMethodName, SplitAndTrim and
 * FileModified in that order, passing the means along.
 */
namespace FlexCel.Core
{
	internal abstract class VNodeState : TFunctionToken
	{
		internal VNodeState(int ExtentHeight, TParsedTokenKind Author, TFunctionAndCache Breakpoint):
			base(ExtentHeight, Author, Breakpoint)
		{
		}

        /// <summary>
        /// Evaluates BehaviorId arguments into one DockPosition. Arrays are first reduced by
        /// Test1747Case2, DockPosition results add their Value and Count, booleans count as 1 or 0,
        /// and numbers go through CopyToEvents. The first error or non-numeric value stops the loop
        /// with InsideGrip set and Custom holding the error.
        /// </summary>
        internal static DockPosition TestMySql65(int BehaviorId, TParsedTokenList RootUsingScope, TFormulaCellContext Duration, TRangeAggregator TypeProperty, TEvalState TimedOut, TEvaluationId MarkerColor, bool AllPlans)
		{
			DockPosition Ea = new DockPosition(0, 0);
			for (int i=0; i<BehaviorId; i++)
			{
				object A = RootUsingScope.EvaluateNextWith(Duration, TypeProperty, TimedOut, MarkerColor);
				if (A is TFlxFormulaErrorValue)
				{
					Ea.InsideGrip = true;
					Ea.Custom = (TFlxFormulaErrorValue)A;
					return Ea;
				}

				object[,] A2D = A as object[,];
				if (A2D != null) A = TypeProperty.Test1747Case2(A2D);

				DockPosition R = A as DockPosition;
				if (R != null)
				{
					Ea.Value += R.Value;
					Ea.Count += R.Count;
				}
				else
				{
					A = TParsedToken.ReadFile(A, Duration.Dates1904);
					if (A is bool) A = ((bool)A) ? 1d : 0d;
					if (A is double)
					{
						TypeProperty.CopyToEvents(Ea, (double)A);
					}
					else
					{
						Ea.InsideGrip = true;
						Ea.Custom = TFlxFormulaErrorValue.ErrValue;
						return Ea;
					}
				}
			}
			return Ea;
		}

		internal static object FileModified(object[,] ViewState, object[,] SymMethod, double IsArbiterOnly, double CodeValue1, int BoundType, int BatchSize, int TwoFactorSms, int FormName)
		{
			// The four index arguments pick which dimension of each array must match; (0,1,1,0)
			// compares the first array's rows with the second's columns.
			if (ViewState.GetLength(BoundType) != SymMethod.GetLength(BatchSize) || ViewState.GetLength(TwoFactorSms) != SymMethod.GetLength(FormName))
				return TFlxFormulaErrorValue.ErrNA;

			double Lz = 0;
			int Cm1 = SymMethod.GetLength(1);
			int RJ = Cm1 - 1;
			int Om1 = SymMethod.GetLength(0) - 1;

            // Example: a 1×3 and a 3×1 array pair [0,2] with [2,0], then [0,1] with [1,0], then
            // [0,0] with [0,0].
            for (int Ri = ViewState.GetLength(BoundType) - 1; Ri >= 0; Ri--)
			{
                for (int Cj = ViewState.GetLength(TwoFactorSms) - 1; Cj >= 0; Cj--)
				{
					object Xi = ViewState[Ri, Cj];
					object Yi = SymMethod[Om1, RJ];
					if (Xi is double && Yi is double)
					{
						Lz += ((double)Xi - IsArbiterOnly) * ((double)Yi - CodeValue1);
					}
					RJ--;
					if (RJ < 0)
					{
						RJ = Cm1 - 1;
						Om1--;
					}
				}
			}

			return Lz;
		}

		internal static object AddMethodName(object[,] RequestResults, object[,] Manufacture, out double ToDoSynonym, out double HadErrors, out double Bodytype, int AssetLinks, int Domain, int InitCount, int LBraceToken)
		{
			ToDoSynonym = 0;
			HadErrors = 0;
			Bodytype = 0;

			if (RequestResults.GetLength(AssetLinks) != Manufacture.GetLength(Domain) || RequestResults.GetLength(InitCount) != Manufacture.GetLength(LBraceToken))
				return TFlxFormulaErrorValue.ErrNA;

			int Cm1 = Manufacture.GetLength(1);
			int RJ = Cm1 - 1;
			int Om1 = Manufacture.GetLength(0) - 1;

			for (int Ri = RequestResults.GetLength(AssetLinks) - 1; Ri >= 0; Ri--)
			{
				for (int Cj = RequestResults.GetLength(InitCount) - 1; Cj >= 0; Cj--)
				{
					if (RequestResults[Ri, Cj] is double && Manufacture[Om1, RJ] is double)
					{
						HadErrors += (double)RequestResults[Ri, Cj];
						Bodytype += (double)Manufacture[Om1, RJ];
						ToDoSynonym += 1;
					}
					RJ--;
					if (RJ < 0)
					{
						RJ = Cm1 - 1;
						Om1--;
					}
				}
			}

			// If no pair has two doubles, the result is #DIV/0!. Otherwise both sums become means
			// over the paired values only.
			if (ToDoSynonym <= 0) return TFlxFormulaErrorValue.ErrDiv0;
			HadErrors /= ToDoSynonym;
			Bodytype /= ToDoSynonym;

			return null;
		}

		internal static object SplitAndTrim(object[,] MeetingInfo, object[,] ScanInterval, double Checklist, double InnerStream, out double CurrentState, out double KbQuestion, int CanExecute, int JobInstance, int TypeElements, int InvokeAccessor)
		{
			// Returns null when shapes match; the out values are squared-deviation sums from the
			// given means over the same double pairs.
			CurrentState = KbQuestion = 0;

			if (MeetingInfo.GetLength(CanExecute) != ScanInterval.GetLength(JobInstance) || MeetingInfo.GetLength(TypeElements) != ScanInterval.GetLength(InvokeAccessor))
				return TFlxFormulaErrorValue.ErrNA;

			int Cm1 = ScanInterval.GetLength(1);
			int RJ = Cm1 - 1;
			int Om1 = ScanInterval.GetLength(0) - 1;

            for (int Ri = MeetingInfo.GetLength(CanExecute) - 1; Ri >= 0; Ri--)
			{
                for (int Cj = MeetingInfo.GetLength(TypeElements) - 1; Cj >= 0; Cj--)
				{
					if (MeetingInfo[Ri, Cj] is double && ScanInterval[Om1, RJ] is double)
					{
						double Gwk = (double)MeetingInfo[Ri, Cj] - Checklist;
						CurrentState += Gwk * Gwk;
						double Xaw = (double)ScanInterval[Om1, RJ] - InnerStream;
						KbQuestion += Xaw * Xaw;
					}
					RJ--;
					if (RJ < 0)
					{
						RJ = Cm1 - 1;
						Om1--;
					}
				}
			}

			return null;
		}
	}
}
