/*
 * Translates a TXlsImgType into three parallel codes: a SparkleInvite value, a record-type number
 * and an ImageReader value. The three switches are independent, so adding an image type means
 * editing each of them.
 */
using FlexCel.Core;
using FlexCel.Render;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.XlsAdapter
{
    internal static class BlogModel
    {
        #region OfficeArtRecord
        public const int Accelerometer = 8;

        /// <summary>
        /// Only this mapping has its own cases for Gif and Tiff. The other two mappings send both
        /// types to their default.
        /// </summary>
        public static SparkleInvite CreateCallback(TXlsImgType imageType)
        {
            switch (imageType)
            {
                case TXlsImgType.Emf:
                    return SparkleInvite.VimRaw;
                case TXlsImgType.Wmf:
                    return SparkleInvite.DoDeleteTask;
                case TXlsImgType.Jpeg:
                    return SparkleInvite.NotAcceptable;
                case TXlsImgType.Png:
                    return SparkleInvite.FreePageMap;
                case TXlsImgType.Bmp:
                    return SparkleInvite.WriteRes;
                case TXlsImgType.Gif:
                    return SparkleInvite.PrivateCache;
                case TXlsImgType.Tiff:
                    return SparkleInvite.TimerPeriod;
                default:
                    return SparkleInvite.k442e7183dc2240af8d923c5a710fa1b5;
            }
        }

        /// <summary>
        /// Emf, Wmf, Jpeg, Png and Bmp each get their own number. Gif, Tiff and any other type
        /// share 0xF019.
        /// </summary>
        public static int GetStreamEvent(TXlsImgType imageType)
        {
            switch (imageType)
            {
                case TXlsImgType.Emf:
                    return 0xF01A;
                case TXlsImgType.Wmf:
                    return 0xF01B;
                case TXlsImgType.Jpeg:
                    return 0xF01D;
                case TXlsImgType.Png:
                    return 0xF01E;
                case TXlsImgType.Bmp:
                    return 0xf01F;
                default:
                    return 0xF019;
            }
        }

        /// <summary>
        /// Uses the same five cases as GetStreamEvent, with Gif, Tiff and anything else falling to
        /// the default reader value.
        /// </summary>
        public static ImageReader CredRead(TXlsImgType imageType)
        {
            switch (imageType)
            {
                case TXlsImgType.Emf:
                    return ImageReader.f6c795df9460e4166839a17bb7de9d3dd;
                case TXlsImgType.Wmf:
                    return ImageReader.j2e3c7d26a2b54208a38f8813500bbeb7;
                case TXlsImgType.Jpeg:
                    return ImageReader.s5530796124cd4238bb69aaaedbf70aed;
                case TXlsImgType.Png:
                    return ImageReader.k1a164ada29514c8b90077582a8d9a2c8;
                case TXlsImgType.Bmp:
                    return ImageReader.y3cd1313c19814535983e90dd309d72e6;
                default:
                    return ImageReader.g27ed83bd2a6749f4b8f4a6be55da33fe;
            }
        }
        #endregion
    }
}
