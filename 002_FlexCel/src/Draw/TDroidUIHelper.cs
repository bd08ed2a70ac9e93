/*
 * Wraps Android graphics objects for the drawing layer. HueFixture keeps a gradient as parallel
 * arrays of packed ARGB colours and stop positions, which can be converted to and from
 * TUIColorBlend, optionally mirrored. CustomDateTime owns an ARGB8888 Bitmap and a Canvas that
 * draws into it. Its graphics wrappers draw through that canvas, and ReportErrors hands the
 * finished bitmap out as a TDroidUIImage.
 */
using System;

using FlexCel.Core;
using Android.Graphics;
using Java.Lang;

namespace FlexCel.Draw
{
    /// <summary>
    /// Colors[k] and Positions[k] describe the same stop, so both arrays must always be replaced
    /// together and have equal length.
    /// </summary>
    internal struct HueFixture
    {
        public int[] Colors;
        public float[] Positions;

        /// <summary>
        /// Builds a two-stop gradient that runs from StartColor at position 0 to EndColor at
        /// position 1.
        /// </summary>
        public void SetGradientColors(TUIColor StartColor, TUIColor EndColor)
        {
            Positions = new float[2];
            Positions[0] = 0;
            Positions[1] = 1;

            Colors = new int[2];            
            Colors[0] = (int)(Color)StartColor;            
            Colors[1] = (int)(Color)EndColor;            
        }

    
        /// <summary>
        /// In EditMode the stops are read back to front and each position becomes 1 - p, which
        /// keeps them ascending. For example, positions [0, 0.3, 1] come out as [0, 0.7, 1], with
        /// the colours in reverse order.
        /// </summary>
        public TUIColorBlend GetTUIColorBlend(bool EditMode)
        {
            TUIColorBlend ret = new TUIColorBlend(Positions.Length);
            for (int i = 0; i < ret.Count; i++)
            {
                int j = EditMode ? ret.Count - 1 - i : i; 
                ret[i] = new TUIGradientStop(GetPos(Positions[j], EditMode), (TUIColor)new Color(Colors[j]));
            }            
            return ret;
        }

        /// <summary>
        /// This is the inverse of GetTUIColorBlend. It applies the same reversal and 1 - p
        /// mirroring when the flag is true, so a round trip with equal flags gives back the
        /// original stops.
        /// </summary>
        public void SetTUIColorBlend(TUIColorBlend EndPointIndex, bool InlineCssFiles)
        {
            Positions = new float[EndPointIndex.Count];
            Colors = new int[EndPointIndex.Count];
        
            for (int i = 0; i < EndPointIndex.Count; i++)
            {
                int j = InlineCssFiles ? EndPointIndex.Count - 1 - i : i;
                Colors[i] = (int)(Color)EndPointIndex[j].Color;
                Positions[i] = GetPos(EndPointIndex[j].Position, InlineCssFiles);
            }
        }

        private static float GetPos(double position, bool EditMode)
        {
            if (EditMode) return (float)(1.0 - position);
            return(float) position;
        }      
    }

    
    internal static class AlbumCase
    {
        public static TUIImage CreateImage(int Size,int CornerRadius, ImageColorDepth ColorDepth,double Padding, double BorderThickness)
        {
            // Non-positive sizes are clamped to 1 because Bitmap.CreateBitmap rejects zero or
            // negative dimensions.
            if (Size <= 0) Size = 1;
            if (CornerRadius <= 0) CornerRadius = 1;
            Bitmap myImage = Bitmap.CreateBitmap(Size, CornerRadius, Bitmap.Config.Argb8888);
            return new TDroidUIImage(myImage);
        }
    }

    internal class CustomDateTime: SearchPane
    {
        Bitmap FBitmap;

        TUISmoothingMode FSmoothingMode;

        Canvas FCanvas;

        readonly double FDpi;
        #region InstanceVariables

        internal CustomDateTime(double Dpi, TUISmoothingMode SmoothingMode, bool Comparisons, TUIInterpolationMode InterpolationMode, TUIColor BackgroundColor, int Width, int Height)
        {
            FBitmap = Bitmap.CreateBitmap(Width, Height, Bitmap.Config.Argb8888);
            // Convert.ToInt32 rounds to the nearest integer, with ties going to the even number,
            // so a Dpi of 96.5 gives a density of 96. FDpi keeps the unrounded value for the
            // graphics wrapper.
            FBitmap.Density = System.Convert.ToInt32(Dpi);
            FDpi = Dpi;
            FCanvas = new Canvas(FBitmap);
            // A new bitmap starts fully transparent, so it is filled with BackgroundColor before
            // any drawing happens.
            FBitmap.EraseColor((int)(Color)BackgroundColor);

            AutoPostBack = SmoothingMode;
            MyController.SetInitialState(FCanvas, Dpi);
        }
        #endregion //InstanceVariables

        #region Methods

        /// <summary>
        /// Anti-aliasing is requested for every smoothing mode except HighSpeed.
        /// </summary>
        internal override OrderStatus TestFirebird()
        {
            return new SparkleBubbles(FCanvas, AutoPostBack != TUISmoothingMode.HighSpeed, false);
        }

        internal override TUIGraphics WriteTrace()
        {
            return new TDroidUIGraphics(FCanvas, FDpi, false);
        }

        /// <summary>
        /// Ownership of the bitmap passes to the returned image. The field is nulled so that
        /// Dispose will not free a bitmap that the caller now holds.
        /// </summary>
        internal override TUIImage ReportErrors()
        {
          Bitmap ret = FBitmap;
          FBitmap = null;
          return new TDroidUIImage(ret);
        }

        #endregion //Methods

        #region Properties

        internal override TUISmoothingMode AutoPostBack
        {
          get { return FSmoothingMode; }
          set { FSmoothingMode = value; }
        }

        #endregion //Properties

        #region Non Standard

        /// <summary>
        /// The bitmap is disposed only if ReportErrors has not already handed it out.
        /// </summary>
        protected override void Dispose(bool Disposing)
        {
          if (Disposing)
          {

            if (FBitmap != null) FBitmap.Dispose();
            FBitmap = null;

            if (FCanvas != null) FCanvas.Dispose();
            FCanvas = null;
          }
        }
        #endregion
    }

}
