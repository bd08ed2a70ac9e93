/*
 * Immutable pair of two integers, both set once in the constructor.
 */
using FlexCel.Core;

#pragma warning disable 108 // new keyword hiding
#pragma warning disable 162 // unreachable code
#pragma warning disable 219
#pragma warning disable 219 // unused variables
#pragma warning disable 414 // unused private members
#pragma warning disable 168 // declared but unused variables
namespace FlexCel.Render
{
	internal struct ProactiveModel
	{
		#region Variables
		public readonly int OnSuccess;
		public readonly int Verbatim;
		#endregion

		#region Construction
		/// <summary>
		/// col is stored in OnSuccess and id in Verbatim.
		/// </summary>
		public ProactiveModel(int col, int id)
		{
    		OnSuccess = col;
		    Verbatim = id;
		}
		#endregion
	}
}//end of namespace
