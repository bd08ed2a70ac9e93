/*
 * Wraps a TUIImage with a target THtmlImageFormat so the OcticonPath base can have it written out.
 * The override saves the image to the given stream in the format that BreakOrigin.RemoveEffect
 * picks for that setting.
 */
using System.IO;
using System.Drawing.Imaging;
using FlexCel.Core;
using System.Drawing.Drawing2D;

namespace FlexCel.Render
{
    #region Symbol
    internal class Symbol : OcticonPath
    {
        [Borrower]
        private readonly TUIImage LocalMarkC;
        private readonly THtmlImageFormat SourceLevel;

        internal Symbol(TUIImage Master, THtmlImageFormat CopyFrom)
        {
            LocalMarkC = Master;
            SourceLevel = CopyFrom;
        }

        protected override void Test2x1x2(Stream TileWidth)
        {
            LocalMarkC.Save(TileWidth, BreakOrigin.RemoveEffect(SourceLevel));
        }

    }

    #endregion
}
