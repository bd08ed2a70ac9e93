/*
 * Abstract record read entry by entry through SafeCombine and ShouldBe; BrushSize is the shared
 * entry counter and IsVirtualCall is the ActionToken passed in.
 */
namespace FlexCel.XlsAdapter
{
    ///<summary>
    ///ListBuilder
    /// </summary>
    internal abstract class ListBuilder:ToplevelBlock
	{
		/// <summary>
		/// Actual font entry
		/// </summary>
		protected int BrushSize = 0;
		[FlexCel.Core.Borrower]
		protected ActionToken IsVirtualCall;

		internal ListBuilder(int identifier, byte[] buff, ActionToken alias, TFormulaChain data):base(identifier, buff, data)
		{
			IsVirtualCall = alias;
		}


		internal abstract bool SafeCombine();
		internal abstract Immortal ShouldBe();
	}
}
