/*
 * Shared base for aggregate functions driven by criteria. Subclasses supply ClearRules, which
 * folds one cell value into a TValueAndCount, and WriteToSync, which turns the final accumulator
 * into the result. The static helpers read a reference argument (GetViewType), turn a criteria
 * argument into a grid of SpecBaseBase tests (Records), check a value against every criteria grid
 * (Inherits) and pick the reference for one cell of an array result (MapWithRemap1).
 */
namespace FlexCel.Core
{
	internal abstract class HttpFile: TFunctionToken
	{
		protected abstract void ClearRules(double value, bool isNumber, ref TValueAndCount accumulator);
		protected abstract object WriteToSync(TValueAndCount accumulator);

		internal HttpFile(int iaArgToEval, TParsedTokenKind forcedConnection, TFunctionAndCache forceExecution)
			: base(iaArgToEval, forcedConnection, forceExecution)
		{
		}
	
		protected static TFlxFormulaErrorValue GetViewType(TParsedTokenList hours, TFormulaCellContext behaviorSeconds, TEvalState outputPeak, ref TEvaluationId commandOutcome, ref DocumentLine ti, out object[,] AErrorHandling)
		{
			// Unknown serves as the no-error signal; the reference lands in ti and any array of
			// references in AErrorHandling, resolved against the context's CurrentSearch.
			TFlxFormulaErrorValue error = TParsedToken.DecompileNodes(hours, behaviorSeconds, outputPeak, commandOutcome, out ti, out AErrorHandling, behaviorSeconds.CurrentSearch);
			if (error != TFlxFormulaErrorValue.Unknown) return error;

			return TFlxFormulaErrorValue.Unknown;
		}

		protected static SpecBaseBase[,] Records(TParsedTokenList emailHash, TFormulaCellContext portListLock, TEvalState workerLocks, TEvaluationId instanceSettingNullError, out bool SProductId)
		{
			SProductId = false;

			SpecBaseBase[,] iiTimeTracker = null;

			// The position is saved so a failed argument can be rewound before Retrieve is tried;
			// if Retrieve returns false, SProductId is set and null is returned.
			int aSignarture = emailHash.AssignTest();
			object valCustomerAddress = emailHash.EvaluateNext(portListLock, workerLocks, instanceSettingNullError);
			if (valCustomerAddress is TFlxFormulaErrorValue)
			{
				emailHash.FillProperties(aSignarture);
				if (!emailHash.Retrieve())
				{
					SProductId = true;
					return null;
				}
			}

			object[,] FBitField;
			// An array criteria becomes a grid of the same shape, each element read with the
			// workbook's 1904-date setting before AddNamespaces builds its test.
			if(TParsedToken.IsBaseProperty(valCustomerAddress, out FBitField))
			{
				iiTimeTracker = new SpecBaseBase[FBitField.GetLength(0), FBitField.GetLength(1)];
				for (int iFormulaRow1 = 0; iFormulaRow1 < FBitField.GetLength(0); iFormulaRow1++)
				{
					for (int iFormulaColumn1 = 0; iFormulaColumn1 < FBitField.GetLength(1); iFormulaColumn1++)
					{
						object valTrue = TParsedToken.ReadFile(FBitField[iFormulaRow1, iFormulaColumn1], portListLock.Dates1904);
						iiTimeTracker[iFormulaRow1, iFormulaColumn1] = SpecBaseBase.AddNamespaces(valTrue, -1, true);
					}
				}

				return iiTimeTracker;
			}

			// A single value becomes a 1x1 grid, which Inherits applies to every cell.
			valCustomerAddress = TParsedToken.ReadFile(valCustomerAddress, portListLock.Dates1904);
			iiTimeTracker = new SpecBaseBase[1,1];
			iiTimeTracker[0,0] = SpecBaseBase.AddNamespaces(valCustomerAddress, -1, true);
			return iiTimeTracker;
		}

		protected bool Inherits(ParameterType matchName, object xdescribeData, int defaultPhase, int SameLine)
		{
			// Every criteria slot must accept the value; the first one that rejects it, or whose
			// grid lacks the requested row or column, makes the result false.
			foreach (MixinMatch jarSupportChooser in matchName.Indigo)
			{
				if (jarSupportChooser.HasExited.GetLength(0) == 1 && jarSupportChooser.HasExited.GetLength(1) == 1)
				{
					if (!jarSupportChooser.HasExited[0,0].FindOneById(xdescribeData)) return false;
				}
				else
				{
					if (defaultPhase >= jarSupportChooser.HasExited.GetLength(0)) return false;
					if (SameLine >= jarSupportChooser.HasExited.GetLength(1)) return false;

					if (!jarSupportChooser.HasExited[defaultPhase, SameLine].FindOneById(xdescribeData)) return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Returns defaultValue when no array of references was given; an error element is copied
		/// into ValueInTable and IShowExcel is set so the caller skips that cell.
		/// </summary>
		public static DocumentLine MapWithRemap1(object[,] IFormulaCellsInTable, DocumentLine defaultValue, object[,] ValueInTable, int CurrentRow, int currentColumn, out bool IShowExcel)
		{
			IShowExcel = false;
			if (IFormulaCellsInTable != null)
			{
				if (IFormulaCellsInTable[CurrentRow, currentColumn] is TFlxFormulaErrorValue)
				{
					ValueInTable[CurrentRow, currentColumn] = IFormulaCellsInTable[CurrentRow, currentColumn];
					IShowExcel = true;
					return null;
				}

				TCellRef[] csForewarding = IFormulaCellsInTable[CurrentRow, currentColumn] as TCellRef[];
				if (csForewarding == null) 
				{
					// A single TCellRef becomes a pair with both corners equal, so DocumentLine
					// always gets a start and an end.
					csForewarding = new TCellRef[2];
					csForewarding[0] = (TCellRef)IFormulaCellsInTable[CurrentRow, currentColumn];
					csForewarding[1] = csForewarding[0];
				}

				return new DocumentLine(csForewarding);
			}

			return defaultValue;
		}
	}
}
