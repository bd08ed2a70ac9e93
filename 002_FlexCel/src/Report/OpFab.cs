/*
 * Two plain data holders: AFnImpl carries settings that start from the defaults given in its field
 * initializers, and ProxyMode groups three integers set by its constructor.
 */
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Report
{
    internal class AFnImpl
    {
		internal V2Loader ScoreThreshold = V2Loader.SslStream;
		internal double AwaitCapable = 1;
		internal int CmdLineArgsVar;
		internal bool Unreachable502 = true;
		internal TAutofitMerged TestSubject = TAutofitMerged.OnLastCell;
	}

    internal class ProxyMode
    {
        internal int SaveId;
        internal int MethodCount;
		internal int WhereWritten;

		internal ProxyMode(int saveId, int methodCount, int whereWritten)
		{
			this.SaveId = saveId;
			this.MethodCount = methodCount;
			this.WhereWritten = whereWritten;
		}
	}
}
