namespace FlexCel.Core
{
	/// <summary>
	/// One array argument of MAP (ModelType): the two corners of the reference it was given as,
	/// or, when it was given as a value or array, the array itself.
	/// </summary>
	internal struct FooViewModel
	{
		/// <summary>
		/// First corner of the reference, or null when the argument is not a reference.
		/// </summary>
		public TCellRef EmSize;

		/// <summary>
		/// Second corner of the reference, or null when the argument is not a reference.
		/// </summary>
		public TCellRef TargetHost;

		/// <summary>
		/// The values when the argument is an array and not a reference.
		/// </summary>
		public object[,] MissingLog;
	}
}
