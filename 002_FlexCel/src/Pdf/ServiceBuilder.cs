/*
 * Turns an image into a PDF tiling pattern. The constructor wraps the image in a ClientMessage
 * numbered 0, with no transparent colour, at its own pixel size. ConsoleOutTest writes the
 * commands that select this pattern as the fill colour. LogProc writes the pattern object, whose
 * resources name the image and whose content paints it once per tile, and then the image objects
 * themselves. Its object number comes from HelperResult.ArrayFloat, so that must run first.
 * CompareTo orders patterns by matrix and then by image.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Represents a tiling pattern made from an image. 
    /// </summary>
    internal class ServiceBuilder : SQLiteCommand, IComparable
    {
        #region Variables
        private readonly double[] PatternMatrix;

        private readonly ClientMessage Image;
        private readonly int ImageWidth;
        private readonly int ImageHeight;
        #endregion

        #region Constructor
        /// <summary>
        /// Creates a new <see cref="ServiceBuilder"/>.
        /// </summary>
        /// <param name="id">Number to be used to reference this drawing in the page.</param>
        /// <param name="image"></param>
        /// <param name="pattern"></param>
        /// <param name="allowOneBitImg"></param>
        public ServiceBuilder(int id, TUIImage image, double[] pattern, bool allowOneBitImg)
            : base(id, TPdfToken.PatternPrefix)
        {
            ImageWidth = (int)image.Width;
            ImageHeight = (int)image.Height;
            PatternMatrix = pattern;

            // The constructor's allowOneBitImg value is passed on as ClientMessage's flate flag,
            // and the destination covers the whole image.
            Image = new ClientMessage(image, 0, null, -1, false, allowOneBitImg, new TUIRectangle(0, 0, ImageWidth, ImageHeight));
        }
        #endregion

        #region Code
        public void ConsoleOutTest(Widget1 sw)
        {
            // Sets the fill colour space to Pattern and selects this pattern by its prefix and id.
            LeafEnumerate.VisitChoice(sw, TPdfTokens.GetString(TPdfToken.PatternName) + " " + TPdfTokens.GetString(TPdfToken.Commandcs) + " " + TPdfTokens.GetString(TPdfToken.PatternPrefix) + StateFocused.ToString(CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.Commandscn));
        }

        public void LogProc(Widget1 sw, DifferentItem2 io)
        {
            byte[] image = GetPatternContent();

            // Version1MD5 is assigned by ArrayFloat, which must be called before this.
            IconCache.GoNext(io, sw, Version1MD5);

            OAuthChannel.UpdatePosition(sw);
            OAuthChannel.LoadSettings(sw, TPdfToken.TypeName, TPdfToken.PatternName);
            OAuthChannel.EditSeat(sw, TPdfToken.PatternTypeName, "1");
            OAuthChannel.EditSeat(sw, TPdfToken.PaintTypeName, "1");
            OAuthChannel.EditSeat(sw, TPdfToken.TilingTypeName, "2");
            // The bounding box and both steps equal the image size, so the tiles touch without
            // gaps or overlap.
            OAuthChannel.EditSeat(sw, TPdfToken.BBoxName, string.Format(CultureInfo.InvariantCulture, "[0 0 {0} {1}]", ImageWidth, ImageHeight));
            OAuthChannel.EditSeat(sw, TPdfToken.XStepName, LeafSkip.IfUrlContains(ImageWidth));
            OAuthChannel.EditSeat(sw, TPdfToken.YStepName, LeafSkip.IfUrlContains(ImageHeight));
            OAuthChannel.EditSeat(sw, TPdfToken.MatrixName, LeafSkip.WithinCircle(PatternMatrix, true));

            OAuthChannel.ExistingEvent(sw, TPdfToken.LengthName, image.Length);

            // Opens a Resources dictionary holding an XObject dictionary, where CloseInternal adds
            // the image's name and reference.
            LeafEnumerate.VisitChoice(sw, TPdfTokens.GetString(TPdfToken.ResourcesName));
            OAuthChannel.UpdatePosition(sw);
            LeafEnumerate.VisitChoice(sw, TPdfTokens.GetString(TPdfToken.XObjectName));
            OAuthChannel.UpdatePosition(sw);

            // Allocates the image's object numbers here, so the reference is written before
            // OnDelete emits those objects below.
            Image.CloseInternal(sw, io);

            // The three closes match the XObject, Resources and pattern dictionaries, innermost
            // first.
            OAuthChannel.ShiftByte(sw);
            OAuthChannel.ShiftByte(sw);
            OAuthChannel.ShiftByte(sw);

            XmlMockAdapter.AssertArgument(sw);
            sw.GetNames(image);
            XmlMockAdapter.RowSeparator(sw);

            IconCache.TestFalse(sw);

            // The image objects are written after the pattern object ends, using the numbers
            // CloseInternal assigned.
            Image.OnDelete(sw, io);
        }
        #endregion

        #region Equals
        /// <summary>
        /// Non-pattern objects are ordered by full type name. Patterns compare matrix values in
        /// order, then defer to ClientMessage.CompareTo.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is not ServiceBuilder sd)
            {
				int c1 = string.CompareOrdinal(obj.GetType().FullName, this.GetType().FullName);
				return c1;
            }
            
			for (int i = 0; i < PatternMatrix.Length; i++)
			{
				int c = PatternMatrix[i].CompareTo(sd.PatternMatrix[i]);
				if (c != 0) return c;
			}

            return Image.CompareTo(sd.Image);
        }
        #endregion

        private byte[] GetPatternContent()
        {
            // Scales the unit square to the image size and paints the image named with number 0,
            // the number given to ClientMessage in the constructor. Example: a 40 by 20 image
            // gives the matrix 40 0 0 20 0 0.
            string img = string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5} cm", ImageWidth, 0, 0, ImageHeight, 0, 0);

            img += " " + TPdfTokens.GetString(TPdfToken.ImgPrefix) + "0" + " " + TPdfTokens.GetString(TPdfToken.CommandDo);

            return System.Text.Encoding.UTF8.GetBytes(img);
        }

    }
}
