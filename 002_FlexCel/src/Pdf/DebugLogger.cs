#if (WPF)
namespace FlexCel.Pdf
{
#else
namespace FlexCel.Pdf
{
#endif
#if (WPF)
	internal static class DebugLogger
#else
	internal static class DebugLogger
#endif
	{
        internal static void TestIsEmpty(AbstractParser IsCovariant, TPdfVersion ResponseFlag)
		{
			if (IsCovariant.Persistence || ResponseFlag == TPdfVersion.v17)
			{
				FamilyDetails.ReadFor(IsCovariant, CommandBinder.GetAccessToken(TPdfToken.Header17));
			}
			else
			{
				if (ResponseFlag == TPdfVersion.v16)
				{
					FamilyDetails.ReadFor(IsCovariant, CommandBinder.GetAccessToken(TPdfToken.Header16));
				}
				else
				{
					FamilyDetails.ReadFor(IsCovariant, CommandBinder.GetAccessToken(TPdfToken.Header14));
				}
			}

			byte[] CommentLine = new byte[] {0x25, 0xE0, 0xE1, 0xE8, 0xE9, 0x0A, 0x25};
			IsCovariant.GetPredicate(CommentLine);
			ChaserCaughtUp.EmitDispose(IsCovariant, CommandBinder.GetAccessToken(TPdfToken.HeaderComment));
		}
	}
}
