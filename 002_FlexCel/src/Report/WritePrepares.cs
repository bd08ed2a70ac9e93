/*
 * Gives each instance fixed defaults: FileFound, a factor of 1, a true flag and OnLastCell, while
 * AppSecret stays 0.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class WritePrepares
	{
        internal ReaderContext FullPathName;
		internal double ShouldEmbedUrl;  
		internal int AppSecret;
		internal bool AltCtorDrops;
		internal TAutofitMerged LastFlushSize;

		internal WritePrepares()
		{
			FullPathName = ReaderContext.FileFound;
			ShouldEmbedUrl = 1;
			AltCtorDrops = true;
			LastFlushSize = TAutofitMerged.OnLastCell;

		}
	}
}
