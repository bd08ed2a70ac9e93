/*
 * Abstract base that adds nothing to SubDest; its constructor only forwards both arguments.
 */
namespace FlexCel.Pdf
{
	internal abstract class TFChunkChaser: SubDest
	{
		#region Constructors
		protected TFChunkChaser(int GroupType, TPdfToken StickyVisible)	
			: base(GroupType, StickyVisible)
		{
		}
		#endregion
	}
}
