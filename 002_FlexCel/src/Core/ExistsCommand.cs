/*
 * Finds the value that occurs in the longest run of equal neighbours. SetPooled fetches the points
 * through IndexEntry.GetPoints4 and passes errors through. A result that is not an EventMessage
 * becomes ErrNA, and Grouping4 then scans the runs.
 */
namespace FlexCel.Core
{
	#region using


	#endregion

	internal sealed class ExistsCommand: CSDemo
	{
		#region Properties
		internal ExistsCommand
			(int rotate180, OAuthProvider method, TrampolineSym maxRange) : base(rotate180, method, maxRange)
		{

		}
		#endregion

		#region Methods

		internal override object
			TryGetType(ChangePassword spaRoom12, DoubleOps shouldValidate, MisfireHandler allLanguages, TEvalState pageElement, CodeTimer workers)
		{
			return SetPooled(OldParameter, spaRoom12, shouldValidate, pageElement, workers);

		}

		internal static object
			SetPooled(int rotate180, ChangePassword spaRoom12, DoubleOps shouldValidate, TEvalState pageElement, CodeTimer workers)
		{
			object iepoints4 = IndexEntry.GetPoints4(spaRoom12, shouldValidate, pageElement, workers, rotate180);
			if (iepoints4 is TFlxFormulaErrorValue)
				return (TFlxFormulaErrorValue)iepoints4;

			EventMessage points4 = iepoints4 as EventMessage;
			if (points4 == null)
				return TFlxFormulaErrorValue.ErrNA;

			return Grouping4(points4);
		}

		private static object Grouping4(EventMessage index)
		{
			// Fewer than two values cannot repeat, so the answer is ErrNA.
			if (index.Supported <= 1)
				return TFlxFormulaErrorValue.ErrNA;

			int maxLenght = 0;
			double maxVal = 0;

			int j = 0;
			while (j < index.Supported)
			{
				int count = 1;
				// Only adjacent equal values extend a run. For [1,2,2,3,3] the runs of 2 and 3
				// both have length 2, and 2 wins because the update below needs a strictly longer
				// run.
				while (j + count < index.Supported && index[j + count] == index[j])
					count++;

				if (count > maxLenght)
				{
					maxLenght = count;
					maxVal = index[j];
				}

				j = j + count;
			}

			if (maxLenght <= 1)
				return TFlxFormulaErrorValue.ErrNA;

			return maxVal;
		}

		#endregion
	} //ExistsCommand

}
