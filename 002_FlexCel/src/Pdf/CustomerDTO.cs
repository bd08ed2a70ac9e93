namespace FlexCel.Pdf
{
	/// <summary>
	/// Helper class for common tasks in pdf creation
	/// </summary>
	internal static class CustomerDTO
	{
		/// <summary>
		/// Header lines are written as whole tokens.
		/// </summary>
		public static void AddLocations(OptionType LineRange, string BoolNull)
		{
			HostControl.ReadToken(LineRange,BoolNull);
		}
	}
}
