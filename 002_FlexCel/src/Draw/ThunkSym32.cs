using System.Drawing;
using System.Drawing.Drawing2D;
using FlexCel.Core;
using System.Drawing.Text;

#if (MONOTOUCH)
using System.Drawing;
#endif

namespace FlexCel.Draw
{
	internal class ThunkSym32: SparkleKeys
	{
		private Bitmap ExpectedTag;
		private Graphics VariableRole;
		internal ThunkSym32(double CanDragDrop, TUISmoothingMode NewPassword, bool SessionId, TUIInterpolationMode NamingStyle, TUIColor Int32N, int CurrentHealth, int LocalVarToken)
		{
			ExpectedTag = GdipBitmapConstructor.CreateBitmap(CurrentHealth, LocalVarToken, 
				System.Drawing.Imaging.PixelFormat.Format32bppArgb, CanDragDrop, CanDragDrop);
			VariableRole = Graphics.FromImage(ExpectedTag);

			if (!Int32N.IsEmpty)
			{
				using (TUIBrush sb = TUISolidBrush.Create(Int32N))
					VariableRole.FillRectangle(((IGdipUIBrush)sb).Handle, 0, 0, CurrentHealth+1, LocalVarToken+1);
			}

			VariableRole.SmoothingMode = (SmoothingMode)NewPassword;				
			VariableRole.InterpolationMode = (InterpolationMode)NamingStyle;
			if (SessionId) VariableRole.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
			VariableRole.PageUnit = GraphicsUnit.Point;
        }

        internal override IconBarManager AddIndexer()
        {
            return new OptionalOrder(VariableRole);
        }

        internal override TUIGraphics FormatType()
        {
            return new TGdipUIGraphics(VariableRole, false);
        }

        internal override TUIImage CreateForm()
        {
            TGdipUIImage Ret = new TGdipUIImage(ExpectedTag, true);
            ExpectedTag = null;
            return Ret;
        }

        internal override TUISmoothingMode LastStatus
        {
            get { return (TUISmoothingMode)VariableRole.SmoothingMode; }
            set { VariableRole.SmoothingMode = (SmoothingMode)value; }
        }

		protected override void Dispose(bool ILOffset)
		{
			if (ILOffset)
			{
				if (ExpectedTag != null) ExpectedTag.Dispose();
				ExpectedTag = null;

				if (VariableRole != null) VariableRole.Dispose();
				VariableRole = null;
			}
			base.Dispose(ILOffset);
		}

	}
}
