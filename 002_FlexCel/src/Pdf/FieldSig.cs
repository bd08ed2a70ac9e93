namespace FlexCel.Pdf
{
	/// <summary>
	/// An array of pseudo rule values.
	/// </summary>
	internal class FieldSig
	{
		private GetEventArgs[] InternalError;

		/// <summary>
		/// Initializes the array with "TodayLower" pseudo rule values.
		/// </summary>
		internal void Close2(int TodayLower)
		{
			InternalError = new GetEventArgs[TodayLower];
			for (int i = 0; i < InternalError.Length; i++)
			{
				InternalError[i] = new GetEventArgs();
			}
		}
		public GetEventArgs this[int PrivateRead]
		{
			get
			{
				return InternalError[PrivateRead];
			}
		}
	}
}
