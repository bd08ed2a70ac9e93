/*
 * Represents an image used as a PDF tiling pattern. The constructor wraps the whole image in a
 * DynamicErasure. IsVarArg writes the commands that select this pattern as the fill color. Reshow
 * writes the pattern object, whose stream draws the image scaled to the cell, followed by the
 * image object itself. CompareTo orders patterns so OneSettings can keep them sorted.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using System.Drawing;
using System.Globalization;

namespace FlexCel.Pdf
{
    class SpritedImage : ToolBoxWidget, IComparable
    {
        private readonly DynamicErasure mask;
        private readonly int width;
        private readonly int height;
        private readonly double[] Colors;

        public SpritedImage(int ImageIndex, TUIImage Image, double[] Colors, bool saveAlpha)
            :base(ImageIndex, TPdfToken.PatternPrefix)
		{
            // The cast truncates, so a width of 40.7 becomes 40.
            width = (int)Image.Width;
			height = (int)Image.Height;
            this.Colors = Colors;

            mask = new DynamicErasure(Image, 0, null, -1, false, saveAlpha, new TUIRectangle(0,0,width,height));
        }


        public void IsVarArg(SimpleObjectC Stream)
        {
            TableItem.FindModelType(Stream, TPdfTokens.GetString(TPdfToken.PatternName) + " "
                    + TPdfTokens.GetString(TPdfToken.Commandcs) + " "
                    + TPdfTokens.GetString(TPdfToken.PatternPrefix) + OpenIdBox.ToString(CultureInfo.InvariantCulture) + " "
                    + TPdfTokens.GetString(TPdfToken.Commandscn));

        }


        public void Reshow(SimpleObjectC Stream, ArraySeq_bool XRefStm)
        {
            byte[] Pattern = GetResultsAs();


            CV_fldattr.SetIsChecked(XRefStm, Stream, Importer);
            ReplayStorage.InferWithType(Stream);

            //Dictionary
            ReplayStorage.CreateEventA(Stream, TPdfToken.TypeName, TPdfToken.PatternName);
            ReplayStorage.ShowNodes(Stream, TPdfToken.PatternTypeName, "1");
            ReplayStorage.ShowNodes(Stream, TPdfToken.PaintTypeName, "1");
            // In the PDF format, PatternType 1 is a tiling pattern, PaintType 1 is colored and
            // TilingType 2 means no distortion. The cell and the steps equal the image size, and
            // Colors is written as the pattern Matrix.
            ReplayStorage.ShowNodes(Stream, TPdfToken.TilingTypeName, "2");
            ReplayStorage.ShowNodes(Stream, TPdfToken.BBoxName, string.Format(CultureInfo.InvariantCulture, "[0 0 {0} {1}]", width, height));
            ReplayStorage.ShowNodes(Stream, TPdfToken.XStepName, OAuthProvider.FindBundle(width));
            ReplayStorage.ShowNodes(Stream, TPdfToken.YStepName, OAuthProvider.FindBundle(height));
            ReplayStorage.ShowNodes(Stream, TPdfToken.MatrixName, OAuthProvider.IsMember(Colors, true));
            ReplayStorage.MultiLanguage(Stream, TPdfToken.LengthName, Pattern.Length);


            //Write Resources
            TableItem.FindModelType(Stream, TPdfTokens.GetString(TPdfToken.ResourcesName)); //Resources
            ReplayStorage.InferWithType(Stream);

            TableItem.FindModelType(Stream, TPdfTokens.GetString(TPdfToken.XObjectName));
            ReplayStorage.InferWithType(Stream);
            // The mask writes its entry inside the XObject dictionary. The three ForwardEmail
            // calls then close XObject, Resources and the pattern dictionary, in that order.
            mask.BuildCookie(Stream, XRefStm);
            ReplayStorage.ForwardEmail(Stream);
            ReplayStorage.ForwardEmail(Stream);
            ReplayStorage.ForwardEmail(Stream);
            FieldAccessor.ColumnText(Stream);
            Stream.GetRuleSet(Pattern);
            FieldAccessor.AddOnce(Stream);
            CV_fldattr.TestBookmark(Stream);
            // The image object itself is written after the pattern stream.
            mask.GetLocalVarSig(Stream, XRefStm);
        }

        /// <summary>
        /// Objects of another type are ordered by type name. Patterns compare Colors element by
        /// element, where the first difference decides, and then compare their masks. A result of 0
        /// makes OneSettings treat the pattern as already present.
        /// </summary>
        public int CompareTo(object Wanted)
        {
            if (!(Wanted is SpritedImage)) return Wanted.GetType().FullName.CompareTo(GetType().FullName);

            SpritedImage Realm = (SpritedImage)Wanted;
            for (int i = 0; i < Colors.Length; i++)
            {
                int res = Colors[i].CompareTo(Realm.Colors[i]);
                if (res != 0) return res;
            }

            return mask.CompareTo(Realm.mask);
        }


        /// <summary>
        /// Builds the cell content: cm scales the unit image to width by height, then Do paints it.
        /// A 40 by 30 image gives "40 0 0 30 0 0 cm".
        /// </summary>
        byte[] GetResultsAs()
        {
            String FirstSchedule = string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5} cm", width, 0, 0, height,
                0, 0);
            FirstSchedule += " " + TPdfTokens.GetString(TPdfToken.ImgPrefix) + 0.ToString(CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.CommandDo);


            return Encoding.UTF8.GetBytes(FirstSchedule);
        }



    }
}
