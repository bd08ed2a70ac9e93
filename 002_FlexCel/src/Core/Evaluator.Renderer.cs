/*
 * Gives DefaultImpl a single-column buffer: IsInputKey makes Output rows of one slot each, and
 * RouteWhatever stores each value at the given row.
 */
namespace FlexCel.Core
{
	sealed class Renderer : DefaultImpl
	{
		#region Constructor
		internal Renderer(int HttpCache, TParsedTokenKind Disposition, TFunctionAndCache CloseCount) :
			base(HttpCache, Disposition, CloseCount) {}
		#endregion

		protected override object[,] IsInputKey(int Output)
		{
			return new object[Output, 1];
		}

		protected override void RouteWhatever(object[,] DebugModule, int Surname, object ReaderStrategy)
		{
			DebugModule[Surname, 0] = ReaderStrategy;
		}
	}
}
