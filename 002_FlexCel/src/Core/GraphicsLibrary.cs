using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.Report;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;


namespace FlexCel.Core
{
#region helper classes
    /// <summary>
    /// Class used to pass a command to create a hatch style bitmap.
    /// </summary>
    [Keep]
    internal struct TUIHatchCommand
    {

        public readonly TUIHatchAction Action;
        public readonly TUIRectangle Rect;
        public readonly double LineWidth;

        /// <summary>
        /// A command built this way has a LineWidth of zero; use the other constructor when the
        /// action needs a stroke width.
        /// </summary>
        public TUIHatchCommand(TUIHatchAction aAction, double x, double y, double w, double h)
        {
            Action = aAction;
            Rect = new TUIRectangle(x, y, w, h);
            LineWidth = 0;
        }

        public TUIHatchCommand(TUIHatchAction aAction, double aLineWidth, double x, double y, double w, double h)
        {
            Action = aAction;
            Rect = new TUIRectangle(x, y, w, h);
            LineWidth = aLineWidth;
        }
    }

    /// <summary>
    /// Class used to pass the list of commands to create a hatch style bitmap.
    /// </summary>
    [Keep]
    internal class TUIHatchDef
    {
        /// <summary>
        /// Side length of the grid the command rectangles are laid out in; the commands are stored
        /// as given and not checked against it.
        /// </summary>
        public readonly int MatrixSize;
        public readonly TUIHatchCommand[] Command;


        public TUIHatchDef(int aMatrixSize, TUIHatchCommand[] aCommand)
        {
            Command = aCommand;
            MatrixSize = aMatrixSize;
        }
    }

    /// <summary>
    /// Abstract class, derived from IDisposable, that will accumulate saved images as a multi page tiff.
    /// </summary>
    public abstract class TUIMultiPageSaver : IDisposable
    {
        /// <summary>
        /// Adds an image to a multipage file.
        /// </summary>
        /// <param name="imageToAdd"></param>
        public abstract void SaveAdd(TUIImage imageToAdd);


        /// <summary>
        /// Ends a multipage tiff.
        /// </summary>
        public abstract void SaveEnd();

        #region IDisposable Members

        /// <summary>
        /// Standard dispose pattern: derived savers release their resources in Dispose(bool), and
        /// finalization is suppressed once that has run.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Holds nothing to release at this level; overrides free whatever the subclass owns.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        #endregion

    }



    /// <summary>
    /// UIGraphicsCreator is a helper class that will create a TUIGraphics and a compatible TUIGraphicsController.
    /// You must keep a reference to UIGraphicsCreator to take the created image, as when the object is freed it will dispose the UIGraphics object.
    /// </summary>
    [Keep]
    internal abstract class TUIGraphicsCreator: IDisposable
	{

		[Keep]
		internal static TUIGraphicsCreator Create(double Dpi, TUISmoothingMode aSmoothingMode, bool AntiAliased, TUIInterpolationMode aInterpolationMode, TUIColor BackgroundColor, int wPix, int hPix)
		{
            // This build draws with GDI+ (System.Drawing) on every platform.
            return new FlexCel.Draw.GdipUIGraphicsCreator(Dpi, aSmoothingMode, AntiAliased, aInterpolationMode, BackgroundColor, wPix, hPix);
		}

		/// <summary>
		/// Unwraps a TUIGraphics into a canvas over its native handle. The object cast lets the
		/// conversion to the engine-specific type compile.
		/// </summary>
		internal static IFlxGraphics GetNativeCanvas(TUIGraphics imgData)
		{
            // imgData comes from the GDI+ creator of Create.
            return new FlexCel.Draw.GdipUIGraphicsResolver(((FlexCel.Draw.TGdipUIGraphics)(object)imgData).Handle);
		}

		[Keep]
		internal abstract TUISmoothingMode SmoothingMode { get; set; }

		internal abstract IFlxGraphics GetCanvas();
		internal abstract TUIGraphics GetGraphics();
		/// <summary>
		/// Hands the drawn image back to the caller.
		/// </summary>
		internal abstract TUIImage UnlockImage();

        #region IDisposable Members

        /// <summary>
        /// Disposing the creator disposes the graphics it made, so keep a reference to the creator
        /// until the image has been taken.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        #endregion
    }
    #endregion

    [constexpr]
    [Keep]
    internal static class TUISystemColors
    {

        /// <summary>
        /// Each property reads the current System.Drawing value on every access instead of caching
        /// it, so changes to the system color scheme are picked up and a stored copy can go stale.
        /// The values come from the operating system's interface theme.
        /// </summary>
        public static TUIColor ControlDarkDark { get { return System.Drawing.SystemColors.ControlDarkDark; } }
        public static TUIColor ControlLight { get { return System.Drawing.SystemColors.ControlLight; } }
        public static TUIColor ActiveBorder { get { return System.Drawing.SystemColors.ActiveBorder; } }
        public static TUIColor ActiveCaption { get { return System.Drawing.SystemColors.ActiveCaption; } }
        public static TUIColor AppWorkspace { get { return System.Drawing.SystemColors.AppWorkspace; } }
        public static TUIColor Control { get { return System.Drawing.SystemColors.Control; } }
        public static TUIColor ButtonFace { get { return System.Drawing.SystemColors.ButtonFace; } }
        public static TUIColor ButtonHighlight { get { return System.Drawing.SystemColors.ButtonHighlight; } }
        public static TUIColor ButtonShadow { get { return System.Drawing.SystemColors.ButtonShadow; } }
        public static TUIColor ControlText { get { return System.Drawing.SystemColors.ControlText; } }
        public static TUIColor ActiveCaptionText { get { return System.Drawing.SystemColors.ActiveCaptionText; } }
        public static TUIColor GradientActiveCaption { get { return System.Drawing.SystemColors.GradientActiveCaption; } }
        public static TUIColor GradientInactiveCaption { get { return System.Drawing.SystemColors.GradientInactiveCaption; } }
        public static TUIColor GrayText { get { return System.Drawing.SystemColors.GrayText; } }
        public static TUIColor Highlight { get { return System.Drawing.SystemColors.Highlight; } }
        public static TUIColor HighlightText { get { return System.Drawing.SystemColors.HighlightText; } }
        public static TUIColor ControlLightLight { get { return System.Drawing.SystemColors.ControlLightLight; } }
        public static TUIColor InactiveBorder { get { return System.Drawing.SystemColors.InactiveBorder; } }
        public static TUIColor InactiveCaption { get { return System.Drawing.SystemColors.InactiveCaption; } }
        public static TUIColor InactiveCaptionText { get { return System.Drawing.SystemColors.InactiveCaptionText; } }
        public static TUIColor Info { get { return System.Drawing.SystemColors.Info; } }
        public static TUIColor InfoText { get { return System.Drawing.SystemColors.InfoText; } }
        public static TUIColor Menu { get { return System.Drawing.SystemColors.Menu; } }
        public static TUIColor MenuBar { get { return System.Drawing.SystemColors.MenuBar; } }
        public static TUIColor MenuHighlight { get { return System.Drawing.SystemColors.MenuHighlight; } }
        public static TUIColor MenuText { get { return System.Drawing.SystemColors.MenuText; } }
        public static TUIColor ScrollBar { get { return System.Drawing.SystemColors.ScrollBar; } }
        public static TUIColor Window { get { return System.Drawing.SystemColors.Window; } }
        public static TUIColor WindowFrame { get { return System.Drawing.SystemColors.WindowFrame; } }
        public static TUIColor WindowText { get { return System.Drawing.SystemColors.WindowText; } }

        /// <summary>
        /// Gets the color that is the shadow color of a 3-D element.
        /// </summary>
        public static TUIColor ControlDark
        {
            get
            {
                return System.Drawing.SystemColors.ControlDark;
            }
        }
    }
}
