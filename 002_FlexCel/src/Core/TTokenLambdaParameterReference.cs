using System;

namespace FlexCel.Core
{
	/// <summary>
	/// The use of a parameter inside the body of a lambda.
	/// </summary>
	public class TTokenLambdaParameterReference: TToken
	{
		#region Variables
		private string FParameterName;
		#endregion

		#region Constructor
		/// <summary>
		/// Creates a new TTokenLambdaParameterReference.
		/// </summary>
		/// <param name="aParameterName">Name of the parameter.</param>
		public TTokenLambdaParameterReference(string aParameterName)
			: base(TTokenType.LambdaParameterReference)
		{
			FParameterName = aParameterName;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Name of the parameter.
		/// </summary>
		public string ParameterName { get { return FParameterName; } set { FParameterName = value; } }
		#endregion
	}
}
