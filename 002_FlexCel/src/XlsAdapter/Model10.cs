namespace FlexCel.XlsAdapter
{
	#region Using Directives
	using FlexCel.Core;
	#endregion //Using Directives

	/// <summary>
	/// Holds two integer values set together by the constructor; no other logic is attached.
	/// </summary>
	internal struct Model10
	{
		/// <summary>
		/// Function to initialize the struct with arguments.
		///
		/// </summary>
		internal Model10(int _IMUsed, int _BaseUriLis)
		{
            IMUsed = _IMUsed ;
            BaseUriList = _BaseUriLis ;
		}
		
		internal int IMUsed;
		internal int BaseUriList;
	}
}
