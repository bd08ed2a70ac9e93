/*
 * Writes a PDF tiling pattern whose single tile paints one image. The constructor records the
 * image size and pattern matrix and builds a TokenHelpers for the image. AddSegment emits the
 * pattern stream object with its resources and content, then passes control back to that helper.
 * HasMoreData emits the command that selects the pattern as fill colour, and CompareTo orders
 * patterns by matrix, then by image helper.
 */
using System;
using System.Globalization;
using System.Text;
using System.IO;
using FlexCel.Core;
using System.Data;
namespace FlexCel.Pdf
{
    /// <summary>
    /// Abstract base that only forwards the parent id and container token to LookupGroup.
    /// </summary>
    internal abstract class ReadAllEvents: LookupGroup
    {
        protected ReadAllEvents(int aParent, TPdfToken aContainerName): base(aParent, aContainerName)
        {
        }
    }

    internal class UserPromptKind : ReadAllEvents, IComparable
    {
        private readonly TokenHelpers ObjectToID;
        private readonly int ScrollStart;
        private readonly int UnknownFailure;
        private readonly double[] Syncing;

        public UserPromptKind(int aParent, TUIImage Img, double[] Matrix, bool AutoPdfCompliance)
            : base(aParent, TPdfToken.PatternPrefix)
        {
            // The checked casts throw OverflowException when a dimension is beyond int range,
            // rather than wrapping.
            ScrollStart = checked((int)Img.Width);
            UnknownFailure = checked((int)Img.Height);
            Syncing = Matrix;
            // The helper gets a rectangle covering the whole image, from 0,0 to width,height.
            ObjectToID = new TokenHelpers(Img, 0, null, -1, false, AutoPdfCompliance, new TUIRectangle(0, 0, ScrollStart, UnknownFailure));
        }


        public void HasMoreData(SecondChrome w)
        {
            // Sets the pattern colour space and selects this pattern, named from PatternPrefix
            // plus NoAction, as the fill colour.
            HtmlOptions.AddUnwrapper(w, TPdfTokens.GetString(TPdfToken.PatternName) + " " + TPdfTokens.GetString(TPdfToken.Commandcs) + " " + TPdfTokens.GetString(TPdfToken.PatternPrefix) + NoAction.ToString(CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.Commandscn));
        }

        public void AddSegment(SecondChrome w, PopType aPopType)
        {
            // Built first so that the Length entry matches the exact bytes later written into the
            // stream body.
            byte[] CommandString = TestMapInt16();
            BodyExpr.ErrorMessage4(aPopType, w, OpenCurlyBrace);
            NLogApiMerger.GetTokenSecret(w);

            NLogApiMerger.HandleCreated(w, TPdfToken.TypeName, TPdfToken.PatternName);
            NLogApiMerger.Intercept(w, TPdfToken.PatternTypeName, "1");
            NLogApiMerger.Intercept(w, TPdfToken.PaintTypeName, "1");
            NLogApiMerger.Intercept(w, TPdfToken.TilingTypeName, "2");
            // The BBox and both steps equal the image size, so tiles repeat with no gap; a 100x50
            // image gives [0 0 100 50] with XStep 100 and YStep 50.
            NLogApiMerger.Intercept(w, TPdfToken.BBoxName, String.Format(CultureInfo.InvariantCulture, "[0 0 {0} {1}]", ScrollStart, UnknownFailure));
            NLogApiMerger.Intercept(w, TPdfToken.XStepName, PdfConvert.CoordToString(ScrollStart));
            NLogApiMerger.Intercept(w, TPdfToken.YStepName, PdfConvert.CoordToString(UnknownFailure));
            NLogApiMerger.Intercept(w, TPdfToken.MatrixName, PdfConvert.ArrayToString(Syncing, true));
            NLogApiMerger.SetEnd(w, TPdfToken.LengthName, CommandString.Length);

            HtmlOptions.AddUnwrapper(w, TPdfTokens.GetString(TPdfToken.ResourcesName));
            NLogApiMerger.GetTokenSecret(w);

            HtmlOptions.AddUnwrapper(w, TPdfTokens.GetString(TPdfToken.XObjectName));
            NLogApiMerger.GetTokenSecret(w);

            ObjectToID.WriteRsrc(w, aPopType);

            NLogApiMerger.AddFieldLayout(w); //XObject Dict
            NLogApiMerger.AddFieldLayout(w); //Resources Dict
            NLogApiMerger.AddFieldLayout(w); //Stream Dict

            GuidUtil.GetTokenName(w);
            w.TryGetBySecond(CommandString);
            GuidUtil.GetLambda(w);
            BodyExpr.SetUnchecked(w);

            // Called only after the pattern stream has been closed.
            ObjectToID.ReverseString(w, aPopType);
        }

        /// <summary>
        /// A partial pattern command
        /// </summary>
        /// <returns></returns>
        private byte[] TestMapInt16()
        {
            // The cm operator scales the unit square to the image size, so a 100x50 image gives
            // "100 0 0 50 0 0 cm" and the following Do draws image resource 0 at full size.
            string CommandString = String.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5} cm", ScrollStart, 0, 0, UnknownFailure, 0, 0);
            CommandString += " " + TPdfTokens.GetString(TPdfToken.ImgPrefix) + "0 " + TPdfTokens.GetString(TPdfToken.CommandDo);
            return Encoding.UTF8.GetBytes(CommandString);
        }

        public int CompareTo(object obj)
        {
            if (obj == null) return 1;
            UserPromptKind p = obj as UserPromptKind;
            if (p == null)
                return string.CompareOrdinal(obj.GetType().FullName, this.GetType().FullName);

            // Matrices are compared element by element, and the first difference decides the
            // order.
            for (int i = 0; i < Syncing.Length; i++)
            {
                int SyncingCompare = Syncing[i].CompareTo(p.Syncing[i]);
                if (SyncingCompare != 0)
                {
                    return SyncingCompare;
                }

            }

            // Equal matrices fall back to the image helper's own ordering.
            return ObjectToID.CompareTo(p.ObjectToID);
        }
    }
}
