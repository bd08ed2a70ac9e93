using System;

namespace FlexCel.Core
{
	/// <summary>
	/// An argument left empty in a function call, as the second one in SUM(1,,2).
	/// </summary>
	public class TTokenMissingArgument: TToken
	{
		#region Constructor
		/// <summary>
		/// Creates a new TTokenMissingArgument.
		/// </summary>
		public TTokenMissingArgument()
			: base(TTokenType.MissingArgument)
		{
		}
		#endregion
	}
}
