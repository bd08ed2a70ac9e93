using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A call of a function, built-in or user-defined. Its arguments are the
	/// <see cref="ArgumentCount"/> operands before it in the list.
	/// </summary>
	public class TTokenFunction: TToken
	{
		#region Variables
		private string FFunctionName;
		private int FArgumentCount;
		private bool FIsAddin;
		#endregion

		#region Constructor
		/// <summary>
		/// Creates a call of a built-in function.
		/// </summary>
		/// <param name="aFunctionName">Name of the function, as in formula text.</param>
		/// <param name="aArgumentCount">Number of arguments of the call.</param>
		public TTokenFunction(string aFunctionName, int aArgumentCount)
			: this(aFunctionName, aArgumentCount, false)
		{
		}

		/// <summary>
		/// Creates a call of a function.
		/// </summary>
		/// <param name="aFunctionName">Name of the function, as in formula text.</param>
		/// <param name="aArgumentCount">Number of arguments of the call.</param>
		/// <param name="aIsAddin">True when the function is not built in: a user-defined or add-in function, called by name.</param>
		public TTokenFunction(string aFunctionName, int aArgumentCount, bool aIsAddin)
			: base(TTokenType.FunctionToken)
		{
			FFunctionName = aFunctionName;
			FArgumentCount = aArgumentCount;
			FIsAddin = aIsAddin;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Name of the function, as in formula text.
		/// </summary>
		public string FunctionName { get { return FFunctionName; } set { FFunctionName = value; } }

		/// <summary>
		/// Number of arguments of the call.
		/// </summary>
		public int ArgumentCount { get { return FArgumentCount; } set { FArgumentCount = value; } }

		/// <summary>
		/// True when the function is not built in: a user-defined or add-in function, called by name.
		/// </summary>
		public bool IsAddin { get { return FIsAddin; } set { FIsAddin = value; } }
		#endregion
	}
}
