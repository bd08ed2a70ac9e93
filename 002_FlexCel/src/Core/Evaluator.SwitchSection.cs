/*
 * Gives ListLayoutAuto an IsKeyDown that returns its first argument unchanged and ignores the
 * second.
 */
namespace FlexCel.Core
{
	sealed class SwitchSection : ListLayoutAuto
	{
		#region Constructor
		internal SwitchSection(int Border, TParsedTokenKind IsDocumentType, TFunctionAndCache CompiledRegex) :
			base(Border, IsDocumentType, CompiledRegex) {}
		#endregion

		protected override int IsKeyDown(int SkipFrames, int EventStreamId)
		{
			return SkipFrames;
		}
	}
}
