/*
 * Writes a tiling pattern that repeats one image as PDF objects. TFChunkManager names a resource
 * by its token prefix plus Identifiers and gets an object number for it on first use. SetOperation
 * builds on CsrfToken and uses the inherited Identifiers and MultiView. OnSizeChanged emits the
 * commands that select the pattern in a content stream. DeclareLocal writes the pattern object and
 * then the image object it draws. CompareTo orders patterns by matrix and then by image.
 */
#region Using Directives

using System;
using System.Text;
using FlexCel.Core;
using System.Globalization;

#endregion //Using Directives

namespace FlexCel.Pdf
{
    internal abstract class TFChunkManager
    {
        protected int Identifiers;
        /// <summary>
        /// Object number for this resource; zero or less means it has not been assigned yet.
        /// </summary>
        protected int MultiView;
        private readonly TPdfToken KeepCursor;

        protected TFChunkManager(int imageNo, TPdfToken key)
        {
            this.Identifiers = imageNo;
            this.KeepCursor = key;
        }

        public void BubbleClicked(BaseSource ms, AnyActionMatch p)
        {
            BoxedDateTime.SetStartMode(ms, TPdfTokens.GetString(KeepCursor) + Identifiers.ToString(CultureInfo.InvariantCulture) + " ");
            // Assigned only once, so later calls reuse the same object number.
            if (MultiView <=0) MultiView = p.PeekUpperChar();

            TagController.AsReadCommand(ms, MultiView);
        }
    }

    internal class SetOperation:  CsrfToken, IComparable
    {
        private readonly TableMapping InvalidMinute;
        private readonly int SizeFactor;
        private readonly int Controller;
        private readonly double[] GreenChannel;

        public SetOperation(int patternNum, TUIImage img, double[] patMatrix, bool patternFilled): base(patternNum, TPdfToken.PatternPrefix)
        {
            // Width and height are truncated to whole units and become the tile size.
            this.SizeFactor = (int)img.Width;
            this.Controller = (int)img.Height;
            this.GreenChannel = patMatrix;

            // A stencil key of -1 means no colour-key mask is built; patternFilled decides whether
            // the image's mask is kept.
            InvalidMinute = new TableMapping(img, 0,  null, -1, false, patternFilled, new TUIRectangle(0, 0, SizeFactor, Controller));
        }


        public void OnSizeChanged(BaseSource ms)
        {
            BoxedDateTime.SetProcedures(ms, TPdfTokens.GetString(TPdfToken.PatternName) + " " + TPdfTokens.GetString(TPdfToken.Commandcs) + " " + TPdfTokens.GetString(TPdfToken.PatternPrefix) + Identifiers.ToString(CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.Commandscn));
        }


        public void DeclareLocal(BaseSource ms, AnyActionMatch p)
        {
            // The content is built first because its byte count is needed for the Length entry.
            byte[] buf = SingleProperty();

            TagController.UploadTextFile(p, ms, MultiView);
            // Opens the pattern dictionary; Resources and XObject open nested ones at 184 and 186,
            // and the three IsNegative calls close them innermost first.
            TypeDefTable.RunAsPrompt(ms);

            TypeDefTable.ToNative(ms, TPdfToken.TypeName, TPdfToken.PatternName);
            TypeDefTable.StopService(ms, TPdfToken.PatternTypeName, "1");
            TypeDefTable.StopService(ms, TPdfToken.PaintTypeName, "1");
            TypeDefTable.StopService(ms, TPdfToken.TilingTypeName, "2");

            // BBox and both steps equal the image size, so tiles abut without gaps or overlap.
            TypeDefTable.StopService(ms, TPdfToken.BBoxName, String.Format(CultureInfo.InvariantCulture, "[0 0 {0} {1}]", SizeFactor, Controller));
            TypeDefTable.StopService(ms, TPdfToken.XStepName, PairingHeap.Conditions(SizeFactor));
            TypeDefTable.StopService(ms, TPdfToken.YStepName, PairingHeap.Conditions(Controller));

            TypeDefTable.StopService(ms, TPdfToken.MatrixName, PairingHeap.ParseUndefined(GreenChannel, true));

            TypeDefTable.GetLeaseId(ms, TPdfToken.LengthName, buf.Length);

            BoxedDateTime.SetProcedures(ms, TPdfTokens.GetString(TPdfToken.ResourcesName));
            TypeDefTable.RunAsPrompt(ms);
            BoxedDateTime.SetProcedures(ms, TPdfTokens.GetString(TPdfToken.XObjectName));
            TypeDefTable.RunAsPrompt(ms);
            InvalidMinute.LiftResult(ms, p);
            TypeDefTable.IsNegative(ms);
            TypeDefTable.IsNegative(ms);
            TypeDefTable.IsNegative(ms);

            KVPair.StartingWith(ms);
            ms.SetMemberValue(buf);
            KVPair.PrintVersion(ms);
            TagController.IsInvocable(ms);

            // The image object follows the pattern stream that refers to it.
            InvalidMinute.VariablesNames(ms, p);
        }

        public int CompareTo(object serializationManager)
        {
            SetOperation pt = serializationManager as SetOperation;
            // An object of another type is ordered by its full type name instead.
            if (pt == null) return serializationManager.GetType().FullName.CompareTo(GetType().FullName);

            // Both matrices are indexed by this one's length.
            for (int i = 0; i < GreenChannel.Length; i++)
            {
                int result = GreenChannel[i].CompareTo(pt.GreenChannel[i]);
                if (result != 0) return result;
            }
            return InvalidMinute.CompareTo(pt.InvalidMinute);
        }

        private byte[] SingleProperty()
        {
            // Scales the unit square to the image size, for example 40 by 20 gives "40 0 0 20 0 0
            // cm", and then draws image 0.
            string tempValue = String.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5} cm", SizeFactor, 0, 0, Controller, 0, 0);
            tempValue = tempValue + " " + TPdfTokens.GetString(TPdfToken.ImgPrefix) + "0 " + TPdfTokens.GetString(TPdfToken.CommandDo);
            return Encoding.UTF8.GetBytes(tempValue);
        }

    }
}
