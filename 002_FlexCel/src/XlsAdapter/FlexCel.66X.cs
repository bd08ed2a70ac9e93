/*
 * A record built from bytes: BuildTrie copies the inherited TestLogger into a nested field of
 * EmitEnabled, and InitMembers writes a header with 17 and 2 through MediaMixin2, then 1 or 0 for
 * LineEnding through CreateGeometry.
 */
namespace FlexCel.XlsAdapter
{
	internal class CheckpointTag: OpenIdTextBox
		{
		internal CheckpointTag(int IncludeLength, byte[] RetryText) : base(RetryText) 
			{
			}

		internal override void BuildTrie(ActionCall EmitEnabled, HttpStatusCode RegisterText, EmbossData IsWin32, ref EmittedStream EpochNumber)
			{
			EmitEnabled.IsGenerated.FoldingSection.OriginalValue = TestLogger;
			}

		internal static void InitMembers(TypeTuple PointerAddress, bool LineEnding)
			{
			PointerAddress.MediaMixin2(17, 2);
			if (LineEnding)
				{
				PointerAddress.CreateGeometry(1);
				}
			else
				{
				PointerAddress.CreateGeometry(0);
				}
			}
		}
}
