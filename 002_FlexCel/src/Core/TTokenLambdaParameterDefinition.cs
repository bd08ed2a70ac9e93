using System;

namespace FlexCel.Core
{
	/// <summary>
	/// The definition of a parameter of a lambda.
	/// </summary>
	public class TTokenLambdaParameterDefinition: TToken
	{
		#region Variables
		private string FParameterName;
		private bool FIsOptional;
		#endregion

		#region Constructor
		/// <summary>
		/// Creates a new TTokenLambdaParameterDefinition.
		/// </summary>
		/// <param name="aParameterName">Name of the parameter.</param>
		/// <param name="aIsOptional">True if the parameter was written in square brackets and can be omitted.</param>
		public TTokenLambdaParameterDefinition(string aParameterName, bool aIsOptional)
			: base(TTokenType.LambdaParameterDefinition)
		{
			FParameterName = aParameterName;
			FIsOptional = aIsOptional;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Name of the parameter.
		/// </summary>
		public string ParameterName { get { return FParameterName; } set { FParameterName = value; } }

		/// <summary>
		/// True if the parameter was written in square brackets and can be omitted.
		/// </summary>
		public bool IsOptional { get { return FIsOptional; } set { FIsOptional = value; } }
		#endregion
	}
}
