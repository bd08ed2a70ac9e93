/*
 * Owns a CorMethodAttr, a SparkleChange and the AlbumCase taken from that SparkleChange, and calls
 * CreateProvider on the AlbumCase right after creating it. Dispose reverses this: it calls
 * TryParseEnum on the AlbumCase first, then disposes the SparkleChange and the CorMethodAttr.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class GetSubstring:IDisposable
	{
        public readonly CorMethodAttr BInheritHandle;
        private readonly SparkleChange MeasureImage;
        public readonly AlbumCase LoggerCache;

		internal GetSubstring()
		{
            BInheritHandle = new CorMethodAttr();
            MeasureImage = SparkleChange.Decompress(FlxConsts.MODIFIER, TUISmoothingMode.Default, true, TUIInterpolationMode.Default, TUIColor.Empty, 1, 1);
			LoggerCache = MeasureImage.SerializeList();

            LoggerCache.CreateProvider();
		}

        public void Dispose()
        {
            LoggerCache.TryParseEnum();
            MeasureImage.Dispose();
            BInheritHandle.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
