using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A constant value: a number, a string, a boolean or an error.
	/// </summary>
	public class TTokenData: TToken
	{
		#region Variables
		private object FData;
		#endregion

		#region Constructor
		/// <summary>
		/// Creates a new TTokenData.
		/// </summary>
		/// <param name="aData">The value.</param>
		public TTokenData(object aData)
			: base(TTokenType.Data)
		{
			FData = aData;
		}
		#endregion

		#region Properties
		/// <summary>
		/// The value.
		/// </summary>
		public object Data { get { return FData; } set { FData = value; } }
		#endregion
	}
}
