#if (SILVERLIGHT_BUILD)
using FlexCel.XlsAdapterSilverlight;
#else
using FlexCel.XlsAdapter;
#endif

namespace FlexCel.Core
{
	internal static class RedirectReport
	{
		internal static long OnRowDeleting(int Section, int LabelCreation)
		{
			return ((long)Section << 16) + LabelCreation;
		}


		internal static void RecoverJobs(long ThisKey, out int CodeMnemonics, out int ThumbnailProxyQuality)
		{
			ThumbnailProxyQuality = (int)(ThisKey & 0x0000FFFF);
			CodeMnemonics = (int)(ThisKey >> 16);
		}
	}
}
