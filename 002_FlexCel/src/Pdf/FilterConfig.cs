/*
 * Describes one gradient fill as a PDF shading pattern. The constructor turns the color blend into
 * a function object and stores the geometry; when an equal function is already in a shared sorted
 * list, that one is reused instead. DefineCtor writes the pattern object with an inline shading
 * dictionary. Its Coords come from CoordsRect for linear gradients and from Center and Rect
 * otherwise. AttachTokens and AsCombination build page-content text that selects the pattern as
 * the fill color, and PagesFromSize supplies the resource entry, reserving the object number on
 * first use.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Globalization;
using System.Text;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Represents a color gradient that defines a transition between two or more colors across an area.
    /// </summary>
	internal class FilterConfig : MvxStoreColor, IComparable
    {
		/// <summary>
		/// IndexOrder.Linear writes shading type 2 with linear Coords; any other value writes type
		/// 3 with radial Coords.
		/// </summary>
		private readonly IndexOrder GradientType;
		/// <summary>
		/// Selects DeviceGray, keeping only the red channel of each color, instead of DeviceRGB
		/// with three components.
		/// </summary>
		private readonly bool IsGray;
		/// <summary>
		/// May be an instance shared with other gradients; only its reference is written here.
		/// </summary>
		[Borrower]
		private readonly MARGINS Function;
		private readonly TUIRectangle Rect;
		private readonly TUIRectangle CoordsRect;
		private readonly TPointF Center;
		private readonly string Matrix;

		/// <summary>
		/// Functions must already be sorted by MARGINS.CompareTo, because the shared-function
		/// lookup binary-searches it and inserts into it.
		/// </summary>
		public FilterConfig(int Id, IndexOrder aGradientType, bool GrayScale, TUIColorBlend Blend, TUIRectangle aRect, TPointF aCenter, TUIRectangle aCoordsRect, string aMatrix, List<MARGINS> Functions, AuthFlow Usage) : base (Id, TPdfToken.GradientPrefix)
		{
			GradientType = aGradientType;
			IsGray = GrayScale;
			Function = GetSharedFunction(Blend, Functions, Usage, IsGray);
			Center = aCenter;
			Rect = aRect;
			CoordsRect = aCoordsRect;
			Matrix = aMatrix;
		}

		/// <summary>
		/// If an equal function is already in the list, that instance replaces the new one, so
		/// identical blends end up as one PDF object. Otherwise the new one is inserted at the
		/// position that keeps the list sorted.
		/// </summary>
		private MARGINS GetSharedFunction(TUIColorBlend Blend, List<MARGINS> Functions, AuthFlow Usage, bool GrayScale)
		{
			MARGINS Result = CreateFunction(Blend, Functions, GrayScale);

			int BufferPos = Functions.BinarySearch(0, Functions.Count, Result, null);

			// ~BufferPos turns a negative search result into the insertion index, e.g. -3 gives 2.
			if (BufferPos < 0) Functions.Insert(~BufferPos, Result);
			else Result = Functions[BufferPos];

			if (Usage != null) Usage.MarkReachable(Result);
			return Result;
		}

		private MARGINS CreateFunction(TUIColorBlend Blend, List<MARGINS> Functions, bool GrayScale)
		{
			// Sorts the caller's blend in place. The function runs from the last stop at 0 to the
			// first stop at 1, so the branches below reverse the stop order.
			Blend.SortAscending();
			if (Blend.Count == 1)  return new GenericImpl(new double[]{0,1}, null, GetColor(Blend, 0, GrayScale), GetColor(Blend, 0, GrayScale), 1);
			if (Blend.Count == 2) return new GenericImpl(new double[]{0,1}, null, GetColor(Blend, 1, GrayScale), GetColor(Blend, 0, GrayScale), 1);
			
			// Evenly spaced stops fit one sample table of Count entries, passed with 8 and a 0..1
			// range pair per component (one pair for gray, three for RGB).
			if (IsEvenlySpaced(Blend)) return new XshdRule(new double[]{0, 1}, GrayScale ? new double[] {0, 1} : new double[] {0, 1, 0, 1, 0, 1}, GetSampleColors(Blend, GrayScale), 8, new int[]{Blend.Count});

			return new AliasManager(new double[]{0,1}, null, CreateStitchedFunctions(Blend, Functions, GrayScale), GetBounds(Blend), GetEncode(Blend));
		}


		/// <summary>
		/// Pieces are stored in reverse, so piece 0 covers the last gap: with 4 stops, j = 1 (stops
		/// 1 to 0) lands in slot 2 and j = 3 (stops 3 to 2) lands in slot 0.
		/// </summary>
		private static MARGINS[] CreateStitchedFunctions(TUIColorBlend Blend, List<MARGINS> Functions, bool GrayScale)
		{
			int FunctionCount = Blend.Count - 1;
			MARGINS[] Result = new MARGINS[FunctionCount];
			for (int j = 1; j <= FunctionCount; j++)
			{
				MARGINS Func = new GenericImpl(new double[]{0,1},null, GetColor(Blend, j, GrayScale), GetColor(Blend, j - 1, GrayScale),1);
				int BufferPos = Functions.BinarySearch(0, Functions.Count, Func, null);

				if (BufferPos < 0) Functions.Insert(~BufferPos, Func);
				else Func = Functions[BufferPos];

				Result[FunctionCount - j] = Func;
			}			
			return Result;
		}

		/// <summary>
		/// Inner break points, mirrored as 1 - position and listed ascending: positions 0, 0.2,
		/// 0.5, 1 give Bounds[0] = 0.5 (from i = 2) and Bounds[1] = 0.8 (from i = 1).
		/// </summary>
		private static double[] GetBounds(TUIColorBlend Blend)
		{
			double[] Bounds = new double[Blend.Count - 2];
			for (int i = Blend.Count - 2; i > 0; i--)
				Bounds[Bounds.Length - i] = 1 - Blend[i].Position;

			return Bounds;
		}

		/// <summary>
		/// One 0,1 pair per piece, so each piece maps its sub-interval onto 0..1; 3 pieces give
		/// 0,1,0,1,0,1.
		/// </summary>
		private double[] GetEncode(TUIColorBlend  Blend)
		{
			int FunctionCount = Blend.Count - 1;
			double[] Encode = new double[2 * FunctionCount];
			for (int i = 1; i < Encode.Length; i += 2)
				Encode[i] =1;

			return Encode;
		}

		/// <summary>
		/// Positions 0, 0.5, 1 pass with gaps 0.5 and 0.5; positions 0, 0.2, 0.5, 1 fail on 0.2
		/// against 0.3.
		/// </summary>
		private static bool IsEvenlySpaced(TUIColorBlend  Blend)
		{
			int Count = Blend.Count;
			if (Count <= 2) return true;

			double FirstDistance = Blend[1].Position - Blend[0].Position;
			for (int i = 2; i < Count; i++)
			{
				double Distance = Blend[i].Position - Blend[i - 1].Position;
				if (!SameDistance(FirstDistance, Distance)) return false;
			}

			return true;
		}

		/// <summary>
		/// Raw 0-255 bytes, taken from the last stop to the first; 3 RGB stops give 9 bytes.
		/// </summary>
		private static byte[] GetSampleColors(TUIColorBlend Blend, bool GrayScale)
		{
			int Count = Blend.Count;
			int ComponentCount = GrayScale ? 1 : 3;
			byte[] Samples = new byte[Count * ComponentCount];
			int Pos = 0;
			for (int r = 0; r < Count; r++)
			{
				TUIColor Color = Blend[Count - r - 1].Color;
				Samples[Pos] = Color.R;
				Pos += 1;
				if (GrayScale == false)
				{
					Samples[Pos] = Color.G;
					Pos += 1;
					Samples[Pos] = Color.B;
					Pos += 1;

				}
			}

			return Samples;
		}

		private static double[] GetColor(TUIColorBlend Blend, int Index, bool GrayScale)
		{
			TUIColor Color = Blend[Index].Color;
			if (GrayScale) return new double[]{Color.R / 255.0};
			return new double[]{Color.R / 255.0, Color.G / 255.0, Color.B / 255.0};
		}

		/// <summary>
		/// A tolerance of 0.0005, so tiny rounding in stop positions does not force the stitched
		/// form.
		/// </summary>
		private static bool SameDistance(double Distance1, double Distance2)
		{
			return Math.Abs(Distance1 - Distance2) < 0.0005;
		}

		private string GetLinearCoords()
		{
			StringBuilder b = new StringBuilder();
			b.Append(CommandBinder.GetAccessToken(TPdfToken.OpenArray));

			b.Append(PInvoke.SplitValues(CoordsRect.Left));
			b.Append(" ");
			b.Append(PInvoke.SplitValues(CoordsRect.Top));
			b.Append(" ");
			b.Append(PInvoke.SplitValues(CoordsRect.Right));
			b.Append(" ");
			b.Append(PInvoke.SplitValues(CoordsRect.Bottom));
			b.Append(CommandBinder.GetAccessToken(TPdfToken.CloseArray));
			return b.ToString();
		}

		/// <summary>
		/// Two circles centered on Center, with radius 0 and radius r2, where r2 reaches the corner
		/// of Rect farthest from Center.
		/// </summary>
		private string GetRadialCoords()
		{
			StringBuilder r = new StringBuilder();
			double X0 = Center.X;
			double Y0 = Center.Y;

			TPointF P1 = Rect.Location;

			// Rect (0,0)-(100,50) with Center (20,10) picks X = 100 and Y = 50, so r2 = sqrt(80*80
			// + 40*40) ≈ 89.44.
			if (Math.Abs(Center.X - Rect.X) < Math.Abs(Center.X - Rect.Right)) P1.X = Rect.Right;
			if (Math.Abs(Center.Y - Rect.Y) < Math.Abs(Center.Y - Rect.Bottom)) P1.Y = Rect.Bottom;

			double r2 = Math.Sqrt(Math.Pow(P1.X - Center.X, 2) + Math.Pow(P1.Y - Center.Y, 2));

			r.Append(CommandBinder.GetAccessToken(TPdfToken.OpenArray));
			r.Append(PInvoke.SplitValues(X0));
			r.Append(" ");
			r.Append(PInvoke.SplitValues(Y0));
			r.Append(" ");
			r.Append(PInvoke.SplitValues(0));
			r.Append(" ");
			r.Append(PInvoke.SplitValues(X0));
			r.Append(" ");
			r.Append(PInvoke.SplitValues(Y0));
			r.Append(" ");
			r.Append(PInvoke.SplitValues(r2));
			r.Append(" ");
			r.Append(CommandBinder.GetAccessToken(TPdfToken.CloseArray));
			return r.ToString();
		}

		private void WriteShading(AbstractParser DataStream, LayerActions XRef)
		{
			ChaserCaughtUp.EmitDispose(DataStream, CommandBinder.GetAccessToken(TPdfToken.ShadingName));
			NamingStyle.GetPort(DataStream);

			if (GradientType == IndexOrder.Linear) NamingStyle.WriteName(DataStream, TPdfToken.ShadingTypeName, "2");
			else NamingStyle.WriteName(DataStream, TPdfToken.ShadingTypeName, "3");

			if (IsGray) NamingStyle.GetBlobStorage(DataStream, TPdfToken.ColorSpaceName, TPdfToken.DeviceGrayName);
			else NamingStyle.GetBlobStorage(DataStream, TPdfToken.ColorSpaceName, TPdfToken.DeviceRGBName);
			
			// Extend true true continues the end colors beyond both ends of the axis or circles.
			NamingStyle.WriteName(DataStream, TPdfToken.ExtendName, CommandBinder.GetAccessToken(TPdfToken.OpenArray) + "true true" + CommandBinder.GetAccessToken(TPdfToken.CloseArray));

			if (GradientType == IndexOrder.Linear) NamingStyle.WriteName(DataStream, TPdfToken.CoordsName, GetLinearCoords());
			else NamingStyle.WriteName(DataStream, TPdfToken.CoordsName, GetRadialCoords());

			// Gives the function an object number before its reference is written; the function
			// object itself is not written here.
			Function.BindSetMember(XRef);
			NamingStyle.WriteName(DataStream, TPdfToken.FunctionName, Refund.Selector(Function.LastPartition));
			NamingStyle.AddParameter(DataStream);
		}

		public void DefineCtor(AbstractParser DataStream, LayerActions XRef)
		{
			// GreaterThan is the inherited object number; PagesFromSize is where this class
			// assigns it.
			Refund.EndBreakLease(XRef, DataStream, GreaterThan);
			NamingStyle.GetPort(DataStream);

			NamingStyle.GetBlobStorage(DataStream, TPdfToken.TypeName, TPdfToken.PatternName);
			// PatternType 2 is a shading pattern; the shading dictionary follows inline.
			NamingStyle.WriteName(DataStream, TPdfToken.PatternTypeName, "2");
			
			NamingStyle.WriteName(DataStream, TPdfToken.MatrixName, Matrix);
			WriteShading(DataStream, XRef);

			NamingStyle.AddParameter(DataStream);
			Refund.SpeedTest(DataStream);
		}

		public void AttachTokens(AbstractParser DataStream)
		{
			// Switches the fill color space to Pattern and selects this gradient by its prefixed
			// id.
			ChaserCaughtUp.EmitDispose(DataStream,
				CommandBinder.GetAccessToken(TPdfToken.PatternName) + " " +
				CommandBinder.GetAccessToken(TPdfToken.Commandcs) + " " +
				CommandBinder.GetAccessToken(TPdfToken.GradientPrefix) + CurrentValue.ToString(CultureInfo.InvariantCulture) + " " +
				CommandBinder.GetAccessToken(TPdfToken.Commandscn));
		}

		/// <summary>
		/// Selects the gradient as the fill and fills Rect. The text is returned with
		/// PagesFromSize, which supplies the matching resource entry.
		/// </summary>
		internal ChainSearch AsCombination()
		{
			StringBuilder b = new StringBuilder();

			b.Append(CommandBinder.GetAccessToken(TPdfToken.PatternName));
			b.Append(" ");
			b.Append(CommandBinder.GetAccessToken(TPdfToken.Commandcs));
			b.Append(" ");
			b.Append(CommandBinder.GetAccessToken(TPdfToken.GradientPrefix));
			b.Append(Convert.ToString(CurrentValue, CultureInfo.InvariantCulture));
			b.Append(" ");
			b.Append(CommandBinder.GetAccessToken(TPdfToken.Commandscn));
			b.Append(" ");
			b.Append(PInvoke.TestEndOfFile(Rect, false));
			b.Append(" ");
			b.Append(CommandBinder.GetAccessToken(TPdfToken.CommandRectangle));
			b.Append(" ");
			b.Append(CommandBinder.GetAccessToken(TPdfToken.CommandFillPath));

			return new ChainSearch(b.ToString(), PagesFromSize);
		}

		private string PagesFromSize(AbstractParser DataStream, LayerActions XRef)
		{
			// Reserves the pattern's object number on the first call, so later calls and
			// DefineCtor use the same number.
			if (GreaterThan <= 0) GreaterThan = XRef.JValueEquals();

			return CommandBinder.GetAccessToken(TPdfToken.PatternName) +
				CommandBinder.GetAccessToken(TPdfToken.StartDictionary) +
				CommandBinder.GetAccessToken(TPdfToken.GradientPrefix) + Convert.ToString(CurrentValue, CultureInfo.InvariantCulture) + " " +
				Refund.Selector(GreaterThan) + CommandBinder.GetAccessToken(TPdfToken.EndDictionary);
		}

		/// <summary>
		/// Returns -1 for anything that is not a FilterConfig. Otherwise compares type, gray flag,
		/// Rect, CoordsRect, Center (only for IndexOrder.Loaded), Function and Matrix, in that
		/// order.
		/// </summary>
		public int CompareTo(Object obj)
		{
			FilterConfig OtherLinearGradient = obj as FilterConfig;
			if (OtherLinearGradient == null) return -1;

			int v = ((int)GradientType).CompareTo((int)OtherLinearGradient.GradientType);
			if (v != 0) return v;

			v = IsGray.CompareTo(OtherLinearGradient.IsGray);
			if (v != 0) return v;
										
			v = CompareRect(Rect, OtherLinearGradient.Rect);
			if (v != 0) return v;
										
			v = CompareRect(CoordsRect, OtherLinearGradient.CoordsRect);
			if (v != 0) return v;
			
			if (GradientType == IndexOrder.Loaded)
			{
                v = Convert.ToDouble(Center.X).CompareTo(OtherLinearGradient.Center.X);
				if (v != 0) return v;

				v = Convert.ToDouble(Center.Y).CompareTo(OtherLinearGradient.Center.Y);
				if (v != 0) return v;
			}

			// MARGINS.CompareTo compares content, so distinct but equal functions compare 0.
			v = Function.CompareTo(OtherLinearGradient.Function);
			if (v != 0) return v;

			v = String.Compare(Matrix, OtherLinearGradient.Matrix, StringComparison.Ordinal);
			if (v != 0) return v;

			return 0;
		}

		/// <summary>
		/// Compares Left, Top, Right and Bottom in that order, stopping at the first difference.
		/// </summary>
		private static int CompareRect(TUIRectangle ImageSize, TUIRectangle InstanceCache)
		{
			int v = ImageSize.Left.CompareTo(InstanceCache.Left);
			if (v != 0) return v;

			v = ImageSize.Top.CompareTo(InstanceCache.Top);
			if (v != 0) return v;

			v = ImageSize.Right.CompareTo(InstanceCache.Right);
			if (v != 0) return v;

			v = ImageSize.Bottom.CompareTo(InstanceCache.Bottom);
			if (v != 0) return v;

			return 0;
		}
    }
}
