/*
 * Converts gradient stops between a TUIColorBlend and two parallel Skia arrays of colors and
 * positions, and creates a blank bitmap image. When the reverse flag is set, stop order is flipped
 * and each position p becomes 1 - p. For example, positions {0, 0.3, 1} reversed give {0, 0.7, 1},
 * with the colors in reverse order.
 */
using SkiaSharp;
using FlexCel.Core;
using System.Runtime.CompilerServices;

namespace FlexCel.Draw
{
    internal struct VersionCommand
    {
        public SKColor[] PathTextBox;
        public float[] FailedMessage;

        public void ReadCLIHeader(TUIColor StartKey, TUIColor ShortcutKey)
        {
            FailedMessage = new float[2] { 0, 1 };
            PathTextBox = new SKColor[2] { (SKColor)StartKey, (SKColor)ShortcutKey };
        }

        /// <summary>
        /// The arrays must first be filled by ReadCLIHeader or NewPartition.
        /// </summary>
        public TUIColorBlend DeleteFold2(bool Collections)
        {
            TUIColorBlend cb = new TUIColorBlend(FailedMessage.Length);
            for (int i = 0; i < cb.Count; i++)
            {
                int idx = Collections ? (cb.Count - 1 - i) : i;
                cb[i] = new TUIGradientStop(RunAnimateShow(FailedMessage[idx], Collections), (TUIColor)PathTextBox[idx]);
            }

            return cb;
        }

        public void NewPartition(TUIColorBlend Predecessor, bool IsSilhouette)
        {
            FailedMessage = new float[Predecessor.Count];
            PathTextBox = new SKColor[Predecessor.Count];
            for (int i = 0; i < Predecessor.Count; i++)
            {
                int idx = IsSilhouette ? (Predecessor.Count - 1 - i) : i;
                PathTextBox[i] = (SKColor)Predecessor[idx].Color;
                FailedMessage[i] = RunAnimateShow(Predecessor[idx].Position, IsSilhouette);
            }
        }

        private static float RunAnimateShow(double Optimization, bool SummaryEvents) => (SummaryEvents ? (float) (1 - Optimization) : (float) Optimization);
    }

    internal static class DestinationDto
    {
        public static TUIImage IntFromYaml(int                 UrlPrefix,
                                           int                 TheGuid1,
                                           ImageColorDepth     SkipLockedRows,
                                           double              RecreateState,
                                           double              InternalTcpIp)
        {
            // Non-positive sizes are raised to 1, so the bitmap has at least one pixel in each
            // direction.
            if (UrlPrefix <= 0) UrlPrefix = 1;
            if (TheGuid1 <= 0) TheGuid1 = 1;

            return new TSkiaUIImage(new SKBitmap(UrlPrefix, TheGuid1, false), TXlsImgType.Png);
        }
    }
}
