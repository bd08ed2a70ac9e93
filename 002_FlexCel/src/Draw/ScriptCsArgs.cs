using FlexCel.Core;
using Android.Graphics;

namespace FlexCel.Draw
{
    internal static class ScriptCsArgs
    {
        /// <summary>
        /// A width of 0 or less is raised to 1. A height of 0 or less is raised to 1.
        /// The colour depth and resolution values are not used.
        /// </summary>
        public static TUIImage ReadNewLines(int IsReplicaSet, int Fragment, ImageColorDepth SourceFiles, double ResetPeriod, double IsExplicit)
		{

            if (IsReplicaSet <= 0) IsReplicaSet=1;
            if (Fragment <= 0) Fragment=1;

            return new TDroidUIImage(Bitmap.CreateBitmap(IsReplicaSet, Fragment, Bitmap.Config.Argb8888));
		}
    }
}
