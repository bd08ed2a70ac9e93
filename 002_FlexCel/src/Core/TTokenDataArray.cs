using System;

namespace FlexCel.Core
{
	/// <summary>
	/// An array constant, as {1,2;3,4}. Each item is a number, a string, a boolean or an error.
	/// </summary>
	public class TTokenDataArray: TToken
	{
		#region Variables
		private object[,] FData;
		#endregion

		#region Constructor
		/// <summary>
		/// Creates a new TTokenDataArray.
		/// </summary>
		/// <param name="aData">Items of the array, indexed [row, column].</param>
		public TTokenDataArray(object[,] aData)
			: base(TTokenType.DataArray)
		{
			FData = aData;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Items of the array, indexed [row, column].
		/// </summary>
		public object[,] Data { get { return FData; } set { FData = value; } }
		#endregion

		#region Methods
		/// <summary>
		/// Returns a copy of the token with its own copy of the array.
		/// </summary>
		public override TToken Clone()
		{
			return new TTokenDataArray(FData == null ? null : (object[,])FData.Clone());
		}
		#endregion
	}
}
