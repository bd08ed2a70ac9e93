/*
 * Copies a range or array into a result that may be larger, filling the extra cells with a pad
 * value. Arguments are read from the list last first: an optional pad defaulting to ErrNA, an
 * optional column count, a row count, then the source. An empty (ValueParser) count keeps the
 * source's own size. The source must fit inside the requested size, or the result is ErrValue.
 */
namespace FlexCel.Core
{
	internal sealed class Sequential: TFunctionToken
	{
		internal Sequential(int ParentItem, TParsedTokenKind Sources, TFunctionAndCache Resident):base(ParentItem, Sources, Resident){}

		internal override object Evaluate(TParsedTokenList IsVariadic, TFormulaCellContext ReverseOrder, TRangeAggregator CommandTimeout, TEvalState IsInteger, TEvaluationId VaryByType)
		{
			object DefaultValue = TFlxFormulaErrorValue.ErrNA;
			if (ArgCount > 3) //Missing
			{
				// The pad is not checked, so an error value is accepted and copied into the
				// padding.
				DefaultValue = IsVariadic.EvaluateNext(ReverseOrder, IsInteger, VaryByType);
			}

			bool HasWidth = false;
			int Requests = 0;
			bool HasRequests = false;
			int Exposures = 0;
			if (ArgCount > 2) //Dims, ...
			{
				object Province = IsVariadic.EvaluateNext(ReverseOrder, IsInteger, VaryByType);
				if (Province is TFlxFormulaErrorValue) return Province;
				if (!(Province is ValueParser)) 
				{
					TFlxFormulaErrorValue current;
					if (!TParsedToken.SpecTestSub(Province, out Requests, out current)) return current;
					HasWidth = true;
				}
			} 

			object MessageHub2 = IsVariadic.EvaluateNext(ReverseOrder, IsInteger, VaryByType);
			if (MessageHub2 is TFlxFormulaErrorValue) return MessageHub2;
			if (!(MessageHub2 is ValueParser)) 
			{
				TFlxFormulaErrorValue BeAccountable;
				if (!TParsedToken.SpecTestSub(MessageHub2, out Exposures, out BeAccountable)) return BeAccountable;
				HasRequests = true;
			}


			TCellRef SFBox;
			TCellRef NoCicle;
			object[,] CartSize;
			TFlxFormulaErrorValue TrackingMaxPoint = TParsedToken.GetStackValue(IsVariadic, ReverseOrder, IsInteger, VaryByType
				, out SFBox, out NoCicle, out CartSize, TFlxFormulaErrorValue.ErrRef, true, true, false);
			if (TrackingMaxPoint != (TFlxFormulaErrorValue)255) return TrackingMaxPoint;

			int numBlocksRequired;
			int numBlocksProvided;
			object numBlocksResult;
			if (!TParsedToken.AddSort(SFBox, NoCicle, CartSize, out numBlocksRequired, out numBlocksProvided, out numBlocksResult, TFlxFormulaErrorValue.ErrRef))
				return numBlocksResult;

			// A source with no rows or no columns is rejected.
			if (numBlocksProvided <= 0 || numBlocksRequired <= 0) return TFlxFormulaErrorValue.ErrValue;

			if (!HasWidth) Requests = numBlocksProvided;
			if (!HasRequests) Exposures = numBlocksRequired;
			// Missing counts already equal the source size here, so this only fails for an
			// explicit count smaller than the source; for example, a 3-row source with 2 rows
			// asked gives ErrValue.
			if (numBlocksProvided > Requests || numBlocksRequired > Exposures) return TFlxFormulaErrorValue.ErrValue;

			// Because of the defaults just above, Down always equals Requests and Up always equals
			// Exposures.
			int Down = HasWidth? Requests: numBlocksProvided;
			int Up = HasRequests? Exposures: numBlocksRequired;

			object[,] result = new object[Up, Down];
			if (SFBox != null)
			{
				int startRow = SFBox.GetterRole;
				int startCol = SFBox.Scrollable;

				for (int i = 0; i < Up; i++)
				{
					for (int j = 0; j < Down; j++)
					{
						// A 2x2 source expanded to 3x3 copies its 2x2 block to the top left and
						// fills row 3 and column 3 with DefaultValue.
						if (i < numBlocksRequired && j < numBlocksProvided)
						{
							// Cells are read relative to the first corner's GetterRole and
							// Scrollable, through its ExcelFile.
							object value = SFBox.Defaulto.Adjust(SFBox.FireMethod, startRow + i, startCol + j, -1, IsInteger, VaryByType);
							result[i, j] = value;
						}
						else
						{
							result[i, j] = DefaultValue;
						}
					}
				}
			}
			else
			{
				for (int i = 0; i < Up; i++)
				{
					for (int j = 0; j < Down; j++)
					{
						if (i < numBlocksRequired && j < numBlocksProvided)
						{
							object value = CartSize[i, j];
							result[i, j] = value;
						}
						else
						{
							result[i, j] = DefaultValue;
						}
					}
				}
			}

			return result;
		}
	}
}
