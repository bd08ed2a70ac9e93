/*
 * Base for two-argument statistics over paired x and y ranges. CurrentSearch1 returns the count,
 * the means and the centred sums through out parameters. ShowMailList returns its value unchanged,
 * and StartService returns its second parameter and ignores the first.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
#pragma warning disable 1591

	internal abstract class ExceptionData: VaryByResource
	{
		protected ExceptionData(TParsedTokenKind op, TFunctionAndCache children): base(2, op, children, true) {}

		protected override double ShowMailList(double XList)
		{
			return XList;
		}

		protected override double StartService(double StartPoint, double MenuCategory)
		{
			return MenuCategory;
		}

		//Performs the shared calculation of both correl and pearson, then each class
		//using it's own scalar will have it's own output. 
		//This way we can share the same logic.
		internal object CurrentSearch1(TParsedTokenList context, TFormulaCellContext args, TEvalState culture, TEvaluationId xArgs, out double count, out double sumSqY, out double sumSqX, out double sumXY, out double meanY, out double meanX)
		{
			count = 0;
			sumSqY = 0;
			sumSqX = 0;
			sumXY = 0;
			meanY = 0;
			meanX = 0;

			double[,] xValues = null;
			double[,] yValues = null;
			bool[,] errors = null;

			// Process32First fills the error mask and the y and x matrices. A non-null return is a
			// formula error and ends the calculation before any array is read.
			object err = Process32First(context, args, culture, xArgs, ref errors, ref yValues, ref xValues, true);
			if (err != null) return err;

			int rows = yValues.GetLength(0);
			int cols = yValues.GetLength(1);
			
			count = 0;
			// The method makes two passes: means first, then sums of deviations from those means.
			// Cells flagged in errors are skipped in both passes. Example: x = 1,2,3 and y = 2,4,6
			// give means 2 and 4, sumXY = 4, sumSqX = 2 and sumSqY = 8.
			for (int i = 0; i < rows; i++)
			{
				for (int j = 0; j < cols; j++)
				{
					if (!errors[i, j])
					{
						meanX += xValues[i,j];
						meanY += yValues[i,j];
						count++;
					}
				}
			}

			if (count == 0) return TFlxFormulaErrorValue.ErrValue;
			meanY /= count;
			meanX /= count;

			for (int i = 0; i < rows; i++)
			{
				for (int j = 0; j < cols; j++)
				{
					if (!errors[i, j])
					{
						sumXY += (xValues[i, j] - meanX) * (yValues[i, j] - meanY);

						double diffY = yValues[i, j] - meanY;
						sumSqY += diffY * diffY;

						double diffX = xValues[i, j] - meanX;
						sumSqX += diffX * diffX;
					}
				}
			}
            
			if (Double.IsInfinity(sumXY)) return TFlxFormulaErrorValue.ErrDiv0;

			// Null signals success, with the results left in the out parameters.
			return null;
		}
	}
#pragma warning restore 1591
}
