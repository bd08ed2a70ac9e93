namespace FlexCel.Core
{
	#region CultureInfoDTO
	/// <summary>
	/// A function to return the spread between the smallest and largest value divided by the count of values.
	/// </summary>
	internal sealed class CultureInfoDTO : CV_prop
	{
		internal CultureInfoDTO(SeatUpdated KeyName, Formatting ThisParameter)
			: base(3, KeyName, ThisParameter)
		{
		}

		/// <summary>
		/// DoubleNull holds count, minimum and maximum in that order. Example: values 2, 5, 11 give
		/// (11 - 2) / 3 = 3.
		/// </summary>
		protected override object ClearSelection(double[] DoubleNull)
		{
			double count = DoubleNull[0];
			// No values means no spread, reported as #NUM!.
			if (count <= 0) return TFlxFormulaErrorValue.ErrNum;

			double min = DoubleNull[1];
			double max = DoubleNull[2];

			return (max - min) / count;
		}
	}
	#endregion CultureInfoDTO
}
