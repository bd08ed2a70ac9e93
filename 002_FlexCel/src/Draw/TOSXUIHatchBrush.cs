using System;
using System.Drawing;
using FlexCel.Core; using FlexCel.Draw;
#if MONOMAC
using MonoMac.CoreGraphics;
using MonoMac.Foundation;
#else
using CoreGraphics;
using Foundation;
#endif

namespace FlexCel.Draw 
{
	/// <summary>
	/// Defines a rectangular brush with a hatch style, a foreground color, and a background color.
	/// </summary>
	public class TOSXUIHatchBrush: TUIHatchBrush
	{
		private CGPattern FBrush;
		private TUIHatchStyle HStyle;
		private TUIColor FColor;
		private TUIColor BColor;
		bool NeedsDispose;
		CGPattern.DrawPattern CallBack;
		
		internal TOSXUIHatchBrush(TUIHatchStyle aHatchStyle, TUIColor aColorFg, TUIColor aColorBg)
		{
			NeedsDispose = true;
			FColor = aColorFg;
			BColor = aColorBg;
			HStyle = aHatchStyle;
			double MatrixSize;
			TUIHatchDef ptt = TUIHatchFactory.GetHatch(aHatchStyle);
			double Scale = 1;
			CallBack = GetCallBack(ptt, Scale, out MatrixSize);
			FBrush = new CGPattern(new CGRect(0, 0, MatrixSize, MatrixSize), CGAffineTransform.MakeIdentity(), (float)MatrixSize, (float)MatrixSize, CGPatternTiling.NoDistortion, false, CallBack);
		}

		private CGPattern.DrawPattern GetCallBack(TUIHatchDef Patt, double Scale, out double  MatrixSize)
		{
			MatrixSize = Patt.MatrixSize * Scale;
			
			return delegate(CGContext ctx)
			{
				for (int i = 0; i < Patt.Command.Length; i++)
				{
					TUIHatchCommand cmd = Patt.Command[i];					
					switch (cmd.Action)
					{
						case TUIHatchAction.Rectangle:
							ctx.FillRect(new CGRect(cmd.Rect.Left * Scale, cmd.Rect.Top * Scale, cmd.Rect.Width * Scale, cmd.Rect.Height * Scale));
							break;
						case TUIHatchAction.Line:
							ctx.SetLineWidth((float)(cmd.LineWidth * Scale));
							ctx.BeginPath();
							ctx.MoveTo((float)(cmd.Rect.Left * Scale), (float)(cmd.Rect.Top * Scale));
							ctx.AddLineToPoint((float)(cmd.Rect.Width * Scale), (float)(cmd.Rect.Height*Scale));
							ctx.StrokePath();
							break;
					}
				}
			};
		}

		/// <summary>
		/// Gets the <see cref="TUIColor"/> of the foreground color of this HatchBrush.
		/// </summary>
		public override TUIColor ForegroundColor
		{
			get{return FColor;}
		}

		/// <summary>
		/// Gets the background color of this HatchBrush.
		/// </summary>
		public override TUIColor BackgroundColor
		{
			get{return BColor;}
		}

		/// <summary>
		/// Gets the hatch style of this HatchBrush.
		/// </summary>
		public override TUIHatchStyle HatchStyle
		{
			get{return HStyle;}
		}

		/// <summary>
		/// Gets or sets the handle used by this object when drawing a path.
		/// </summary>
		public object Handle
		{
			get{return FBrush;}
		}

		protected override void Dispose(bool disposing) 
		{
			if (disposing && FBrush != null && NeedsDispose) FBrush.Dispose();
		}

		internal void DrawPath(CGContext Canvas, CGPathDrawingMode dmode)
		{
			Canvas.SaveState();

			if (!BColor.IsEmpty)
			{
				using (CGPath p = Canvas.CopyPath())
				{
					using (CGColor cgc = CGUtils.CreateColor(BColor))
					{
						Canvas.SetFillColor(cgc);
					}
					Canvas.FillPath();
					Canvas.AddPath(p);
				}
				using (CGColorSpace rootCSpace = CGColorSpace.CreateDeviceRGB())
				using (CGColorSpace CSpace = CGColorSpace.CreatePattern(rootCSpace))
				{
					Canvas.SetFillColorSpace(CSpace);
				}
			}
			Canvas.SetFillPattern(FBrush, CGUtils.GetColor(FColor));
			Canvas.DrawPath(dmode);
			Canvas.RestoreState();
		}
    }
}
