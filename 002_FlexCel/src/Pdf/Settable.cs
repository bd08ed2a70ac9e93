/*
 * A PDF tiling pattern that repeats one image. It holds the image as a _COR_IL_MAP, a tile width
 * and height taken from the image, and a six-number matrix. IsAltGr writes the operators that
 * select this pattern for filling in a content stream. InternalCancel writes the pattern object
 * and then the image object. The image's object numbers are assigned by VerifyInternal inside
 * InternalCancel, before ToHttpUrl writes the image.
 */
using System;
using System.Text;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Pdf
{
    internal class Settable : TypeContainer, System.IComparable
    {
        /// <summary>
        /// The tiled image, created with index 0 so the pattern's content stream can name it with
        /// the fixed suffix 0.
        /// </summary>
        _COR_IL_MAP NextItems;
        /// <summary>
        /// Tile width, truncated to a whole number from the image width.
        /// </summary>
        int Brfalse;
        /// <summary>
        /// Tile height, truncated the same way.
        /// </summary>
        int ANSIBStr;
        /// <summary>
        /// Pattern matrix, written as the Matrix entry and compared element by element in
        /// CompareTo.
        /// </summary>
        double[] StringTable;

        public Settable(int Normalize, FlexCel.Core.TUIImage SelectionBrush, double[] WindowSettings, bool Nullreal)
            : base(Normalize, TPdfToken.PatternPrefix)
        {
            Brfalse = (int)SelectionBrush.Width;
            ANSIBStr = (int)SelectionBrush.Height;
            this.StringTable = WindowSettings;
            // No stream is given and the colour key is -1, so the image is built from the TUIImage
            // alone. Nullreal decides whether its alpha is kept, and the rectangle is the tile
            // size.
            this.NextItems = new _COR_IL_MAP(SelectionBrush, 0, null, -1, false, Nullreal, new TUIRectangle(0, 0, Brfalse, this.ANSIBStr));
        }

        public void IsAltGr(LazyInit ImageSize)
        {
            // Writes the Pattern colour space selection, then the pattern name made from the
            // prefix and StatePaused, then the scn operator.
            VBLexer.OnErrorMethod(ImageSize, ConfirmOrder.GetResolver(TPdfToken.PatternName) + " " + ConfirmOrder.GetResolver(TPdfToken.Commandcs) + " " + ConfirmOrder.GetResolver(TPdfToken.PatternPrefix) + StatePaused.ToString(CultureInfo.InvariantCulture) +
                " " + ConfirmOrder.GetResolver(TPdfToken.Commandscn));
        }

        public void InternalCancel(LazyInit Maximize, CustomProfile1 HasConstraints)
        {
            // The content stream is built first because its length goes into the dictionary before
            // the bytes are written.
            byte[] s = ClassCleanup();
            SymWriter.ExpectedLength(HasConstraints, Maximize, EnvVar1Value);
            DelayedOption.VisitChildren(Maximize);
            // PatternType 1 is a tiling pattern, PaintType 1 means the tile supplies its own
            // colours, and TilingType 2 asks for no distortion.
            DelayedOption.YahooFinance(Maximize, TPdfToken.TypeName, TPdfToken.PatternName);
            DelayedOption.Within(Maximize, TPdfToken.PatternTypeName, "1");
            DelayedOption.Within(Maximize, TPdfToken.PaintTypeName, "1");
            DelayedOption.Within(Maximize, TPdfToken.TilingTypeName, "2");
            // The bounding box and both steps come from the same width and height, so tiles sit
            // edge to edge; a 20 by 10 image gives [0 0 20 10].
            DelayedOption.Within(Maximize, TPdfToken.BBoxName, string.Format(CultureInfo.InvariantCulture, "[0 0 {0} {1}]", Brfalse, ANSIBStr));
            DelayedOption.Within(Maximize, TPdfToken.XStepName, SimpleAnchor.ProcessSend(Brfalse));
            DelayedOption.Within(Maximize, TPdfToken.YStepName, SimpleAnchor.ProcessSend(ANSIBStr));
            DelayedOption.Within(Maximize, TPdfToken.MatrixName, SimpleAnchor.ReadX64Image(StringTable, true));
            DelayedOption.FindTool(Maximize, TPdfToken.LengthName, s.Length);
            VBLexer.OnErrorMethod(Maximize, ConfirmOrder.GetResolver(TPdfToken.ResourcesName));
            DelayedOption.VisitChildren(Maximize);
            VBLexer.OnErrorMethod(Maximize, ConfirmOrder.GetResolver(TPdfToken.XObjectName));
            DelayedOption.VisitChildren(Maximize);
            // Writes the image's resource entry and assigns its object numbers, which ToHttpUrl
            // below relies on.
            this.NextItems.VerifyInternal(Maximize, HasConstraints);
            // These three CloneContext calls match the three VisitChildren calls above, in reverse
            // order.
            DelayedOption.CloneContext(Maximize);
            DelayedOption.CloneContext(Maximize);
            DelayedOption.CloneContext(Maximize);

            BsonChunk.ReadInt16(Maximize);

            Maximize.RemoveFolding(s);

            BsonChunk.BogusReturn(Maximize);
            SymWriter.CreateTagSpans(Maximize);
            // The image object is written only after the pattern object is finished.
            NextItems.ToHttpUrl(Maximize, HasConstraints);
        }

        #region IComparable Members

        /// <summary>
        /// A non-Settable is ordered by comparing type names. Two Settables compare by matrix,
        /// element by element, and then by image.
        /// </summary>
        public int CompareTo(object NodeValue)
        {
            Settable s = NodeValue as Settable;
            if (s == null) return NodeValue.GetType().FullName.CompareTo(this.GetType().FullName);
            for (int i = 0; i < StringTable.Length; i++)
            {
                int result = StringTable[i].CompareTo(s.StringTable[i]);
                if (result != 0)
                    return result;
            }

            return NextItems.CompareTo(s.NextItems);
        }

        #endregion
        /// <summary>
        /// Content stream that scales the image to the tile. For a 20 by 10 tile it is "20 0 0 10 0
        /// 0 cm", then the image name with suffix 0, then the Do operator, encoded as UTF-8 bytes.
        /// </summary>
        private byte[] ClassCleanup()
        {
            string equivalent = string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5} cm", Brfalse, 0, 0, ANSIBStr, 0, 0);
            equivalent += " " + ConfirmOrder.GetResolver(TPdfToken.ImgPrefix) + "0 " + ConfirmOrder.GetResolver(TPdfToken.CommandDo);
            return System.Text.Encoding.UTF8.GetBytes(equivalent);
        }
    }
}
