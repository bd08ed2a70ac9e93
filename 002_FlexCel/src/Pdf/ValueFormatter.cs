/*
 * Represents a PDF gradient fill as a shading pattern object, together with the content-stream
 * text that paints with it. The constructor turns the color blend into a shading function, reusing
 * an equal one from a shared sorted list, so identical functions are written once. TestRoundTrip
 * writes the pattern object, and WriteShading nests the shading, its coordinates and a reference
 * to that function. VisitSubquery and EndingDailyAt produce operators that select the pattern by
 * name, and GetPatternReference supplies the resource entry mapping that name to the pattern's
 * object number.
 */
using System;
using System.Globalization;
using FlexCel.Core;
using System.Collections.Generic;


namespace FlexCel.Pdf
{
	internal class ValueFormatter:TFChunkManager, IComparable
	{
        private readonly Changing GradientType;
		private readonly bool IsGray;
		[Borrower]
        private readonly CsvQuotingMode ShadingFunction;
		private readonly TUIRectangle FillRect;
		private readonly TUIRectangle AxisRect;
		private readonly TPointF CenterPoint;
		private readonly string PatternMatrix;

        public ValueFormatter(int id, Changing gradientType, bool isGray, TUIColorBlend blend, TUIRectangle fillRect, TPointF center, TUIRectangle axisRect, string matrix, List<CsvQuotingMode> functionList, PpidGeneration functionTracker) : base(id, TPdfToken.GradientPrefix)
		{
            GradientType = gradientType;
            IsGray = isGray;
            ShadingFunction = GetFunction(blend, functionList, functionTracker, IsGray);

            CenterPoint = center;
            FillRect = fillRect;
			AxisRect = axisRect;
			PatternMatrix = matrix;
		}

		private CsvQuotingMode GetFunction(TUIColorBlend blend, List<CsvQuotingMode> functionList, PpidGeneration functionTracker, bool gray)
		{
			var tmp = CreateFunction(blend, functionList, gray);

			// BinarySearch with a null comparer uses CompareTo, so functionList must stay sorted
			// by it. A miss returns the complement of the insertion point, which keeps the list
			// sorted; a hit swaps in the existing equal function.
			int tmpPos = functionList.BinarySearch(0, functionList.Count, tmp, null);
			if (tmpPos < 0)
			{
				functionList.Insert(~tmpPos, tmp);
			}
			else
			{
				tmp = functionList[tmpPos];
			}

			if (functionTracker != null) functionTracker.EvenSecondDate(tmp);
			return tmp;
		}


		private CsvQuotingMode CreateFunction(TUIColorBlend blend, List<CsvQuotingMode> functionList, bool gray)
		{
		    // Stops are read by index below, so they must be in position order first.
		    blend.SortAscending();

		    switch (blend.Count)
		    {
		        case 1:
		            // One stop gives a flat function with the same color at both ends.
		            return new AnnotationSym(new[] {0.0, 1.0}, null, GetColor(blend, 0, gray), GetColor(blend, 0, gray), 1.0);

		        // With two stops, C0 takes the later stop's color, so input 0 maps to the end of
		        // the blend. The segments, bounds and samples below follow the same reversed
		        // direction.
		        case 2:
		            return new AnnotationSym(new[] { 0.0, 1.0 }, null, GetColor(blend, 1, gray), GetColor(blend, 0, gray), 1.0);

		    }

		    // Evenly spaced stops become a sample table with one entry per stop; otherwise a
		    // stitching function with one segment per gap is used.
		    if (IsEvenlySpaced(blend))
            {
                return new PutUserData(new[] { 0.0, 1.0 }, gray ? new[] { 0.0, 1.0 } : new[] { 0.0, 1.0, 0.0, 1.0, 0.0, 1.0 }, GetSamples(blend, gray), 8, new[] { blend.Count });
            }
            return new MongoMaxKey(new[] { 0.0, 1.0 }, null, GetStitchedFunctions(blend, functionList, gray), GetBounds(blend), GetEncode(blend));
		    
		}

		private static CsvQuotingMode[] GetStitchedFunctions(TUIColorBlend blend, List<CsvQuotingMode> functionList, bool gray)
		{
			int c = blend.Count - 1;
			CsvQuotingMode[] Functions = new CsvQuotingMode[c];
			// Segment i runs from stop i's color to stop i-1's and is stored at c - i, so the
			// array is reversed. With stops A, B, C the result is [C to B, B to A]. Each segment
			// is deduplicated through functionList.
			for (int i = 1; i <= c; i++)
			{
				CsvQuotingMode tmp = new AnnotationSym(new[] { 0.0, 1.0 }, null, GetColor(blend, i, gray), GetColor(blend, i - 1, gray), 1.0);
				
				int tmpPos = functionList.BinarySearch(0, functionList.Count, tmp, null);
				if (tmpPos < 0)
				{
					functionList.Insert(~tmpPos, tmp);
				}
				else
				{
					tmp = functionList[tmpPos];
				}

				Functions[c - i] = tmp;
			}
			return Functions;
		}

		private static double[] GetBounds(TUIColorBlend blend)
		{
			double[] Bounds = new double[blend.Count - 2];
			for (int i = blend.Count - 2; i > 0; i--)
			{
				// Inner stops are mirrored and written in ascending order. For positions 0, 0.2,
				// 0.5, 1 this gives Bounds [0.5, 0.8].
				Bounds[Bounds.Length - i] = 1 - blend[i].Position;
			}
			return Bounds;
		}

        private double[] GetEncode(TUIColorBlend blend)
        {
            int c = blend.Count - 1;
            double[] Domain = new double[2 * c];
            // Each segment maps its piece onto a full 0 to 1 input, so for three stops Encode is
            // [0, 1, 0, 1].
            for (int i = 1; i < Domain.Length; i = i + 2) Domain[i] = 1;

            return Domain;
        }

		private static bool IsEvenlySpaced(TUIColorBlend blend)
		{
			int c = blend.Count;
			if (c <= 2) return true;
			double diff = blend[1].Position - blend[0].Position;

			for (int i = 2; i < c; i++)
			{
				double diff2 = blend[i].Position - blend[i - 1].Position;
				// Gaps differing by less than 0.0005 count as equal, so positions 0, 0.5, 1 pass
				// and 0, 0.3, 1 fail.
				if (!SameDistance(diff, diff2)) return false;
			}

			return true;
		}


		private static byte[] GetSamples(TUIColorBlend blend, bool gray)
		{
			int c = blend.Count;
		    int p = gray ? 1 : 3;
			byte[] Encode = new byte[c * p];
			int z = 0;
			for (int i = 0; i < c; i++)
			{
				// Colors are taken from the last stop to the first, and gray writes only the red
				// byte, so three gray stops give [R2, R1, R0].
				TUIColor cl = blend[c - i - 1].Color;
				Encode[z] = cl.R;
				z++;

			    if (gray) continue;

                Encode[z] = cl.G;
                z++;
                Encode[z] = cl.B;
                z++;
                
			}
			return Encode;
		}

		private static double[] GetColor(TUIColorBlend blend, int index, bool gray)
		{
		    TUIColor cl = blend[index].Color;

		    // Components are scaled from 0-255 to 0-1, so 255 becomes 1.0; gray uses only the red
		    // component.
		    if (gray)
		    {
		        return new[]
		        {
		            cl.R/255.0
		        };
		    }

            return new[] 
					{
                         cl.R / 255.0, cl.G / 255.0, cl.B / 255.0
					};
		}

		private static bool SameDistance(double distance1, double distance2)
		{
			return Math.Abs(distance1 - distance2) < 0.0005;
		}

		private string GetAxialCoords()
		{
            var sb = new System.Text.StringBuilder();

			sb.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
			sb.Append(PairingHeap.Conditions(AxisRect.Left));
			sb.Append(' ');
			sb.Append(PairingHeap.Conditions(AxisRect.Top));
			sb.Append(' ');
			sb.Append(PairingHeap.Conditions(AxisRect.Right));
			sb.Append(' ');
			sb.Append(PairingHeap.Conditions(AxisRect.Bottom));
			sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
			return sb.ToString();
		}

		private string GetRadialCoords()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			double x1 = CenterPoint.X;
			double y1 = CenterPoint.Y;
		    var cop = FillRect.Location;
			// For each axis, the fill rectangle edge farther from the center is chosen, so r
			// reaches the farthest corner and the circle covers the rectangle. For center (10, 10)
			// in a rectangle from (0, 0) to (100, 50), the corner is (100, 50) and r is about
			// 98.49.
			if (Math.Abs(CenterPoint.X - FillRect.X) <  Math.Abs(CenterPoint.X - FillRect.Right)) cop.X = FillRect.Right;
			if (Math.Abs(CenterPoint.Y - FillRect.Y) <  Math.Abs(CenterPoint.Y - FillRect.Bottom)) cop.Y = FillRect.Bottom;

		    double x2 = cop.X;
		    double y2 = cop.Y;
			double r = Math.Sqrt(Math.Pow(x2 - CenterPoint.X, 2) + Math.Pow(y2 - CenterPoint.Y, 2));
			sb.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
			sb.Append(PairingHeap.Conditions(x1));
			sb.Append(' ');
			sb.Append(PairingHeap.Conditions(y1));
			sb.Append(' ');

			// Both circles share the center, and the start radius is 0.
			sb.Append(PairingHeap.Conditions(0.0));
			sb.Append(' ');
			sb.Append(PairingHeap.Conditions(x1));
			sb.Append(' ');
			sb.Append(PairingHeap.Conditions(y1));
			sb.Append(' ');
			sb.Append(PairingHeap.Conditions(r));
			sb.Append(' ');

			sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
			return sb.ToString();
		}

		private void WriteShading(BaseSource dataStream, AnyActionMatch xref)
		{
			BoxedDateTime.SetProcedures(dataStream, TPdfTokens.GetString(TPdfToken.ShadingName));
			TypeDefTable.RunAsPrompt(dataStream);
			// The default gradient type writes shading type 2, axial; any other value writes type
			// 3, radial.
			if (GradientType == default(Changing)) TypeDefTable.StopService(dataStream, TPdfToken.ShadingTypeName, "2"); else TypeDefTable.StopService(dataStream, TPdfToken.ShadingTypeName, "3");
			if (IsGray)	TypeDefTable.ToNative(dataStream, TPdfToken.ColorSpaceName, TPdfToken.DeviceGrayName); else TypeDefTable.ToNative(dataStream, TPdfToken.ColorSpaceName, TPdfToken.DeviceRGBName);
			
			// Extend true true continues the end colors past both ends of the axis or circle.
			TypeDefTable.StopService(dataStream, TPdfToken.ExtendName, TPdfTokens.GetString(TPdfToken.OpenArray) + "true true" + TPdfTokens.GetString(TPdfToken.CloseArray));
			
            if (GradientType == default(Changing))
                TypeDefTable.StopService(dataStream, TPdfToken.CoordsName, GetAxialCoords());
			else 
				TypeDefTable.StopService(dataStream, TPdfToken.CoordsName, GetRadialCoords());
						
			// Assigns the function an object number if needed, so the Function entry can reference
			// it before the function object is written.
			ShadingFunction.GetCaller(xref);
						
			TypeDefTable.StopService(dataStream, TPdfToken.FunctionName, TagController.SwitchOverBool(ShadingFunction.CommentTags));
			TypeDefTable.IsNegative(dataStream);
		}

		public void TestRoundTrip(BaseSource dataStream, AnyActionMatch xref)
		{
			TagController.UploadTextFile(xref, dataStream, MultiView);
			TypeDefTable.RunAsPrompt(dataStream);
			
            TypeDefTable.ToNative(dataStream, TPdfToken.TypeName, TPdfToken.PatternName);
			// Pattern type 2 is a shading pattern, whose shading WriteShading writes inline.
			TypeDefTable.StopService(dataStream, TPdfToken.PatternTypeName, "2");
			TypeDefTable.StopService(dataStream, TPdfToken.MatrixName, PatternMatrix);
			WriteShading(dataStream, xref);
			TypeDefTable.IsNegative(dataStream);
			TagController.IsInvocable(dataStream);
		}

	    public void VisitSubquery(BaseSource dataStream)
	    {
            BoxedDateTime.SetProcedures(dataStream, TPdfTokens.GetString(TPdfToken.PatternName) + " " + TPdfTokens.GetString(TPdfToken.Commandcs) + " " + TPdfTokens.GetString(TPdfToken.GradientPrefix) + Identifiers.ToString(CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.Commandscn));
	    }

        internal StartOption EndingDailyAt()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder(1000);
			
			sb.Append(TPdfTokens.GetString(TPdfToken.PatternName));
			sb.Append(' ');
			sb.Append(TPdfTokens.GetString(TPdfToken.Commandcs));
			sb.Append(' ');
			sb.Append(TPdfTokens.GetString(TPdfToken.GradientPrefix));
			sb.Append(Convert.ToString(Identifiers, CultureInfo.InvariantCulture));
			sb.Append(' ');
			sb.Append(TPdfTokens.GetString(TPdfToken.Commandscn));
			sb.Append(' ');
			sb.Append(PairingHeap.GetLCID(FillRect, false));
			sb.Append(' ');
			sb.Append(TPdfTokens.GetString(TPdfToken.CommandRectangle));
			sb.Append(' ');
			sb.Append(TPdfTokens.GetString(TPdfToken.CommandFillPath));
			// The paint operators fill FillRect with the pattern, and GetPatternReference travels
			// with them to produce the matching resource entry.
			return new StartOption(sb.ToString(), GetPatternReference);
		}

		private string GetPatternReference(BaseSource dataStream, AnyActionMatch xref)
		{
			// Assigns the pattern's object number on first use; TestRoundTrip passes the same
			// MultiView to TagController.UploadTextFile.
			if (MultiView <= 0) MultiView = xref.PeekUpperChar();
			return TPdfTokens.GetString(TPdfToken.PatternName) + TPdfTokens.GetString(TPdfToken.StartDictionary) + TPdfTokens.GetString(TPdfToken.GradientPrefix) + Convert.ToString(Identifiers, CultureInfo.InvariantCulture) + " " + TagController.SwitchOverBool(MultiView) + TPdfTokens.GetString(TPdfToken.EndDictionary);
        }

		#region IComparable Members

        public int CompareTo(object obj)
        {
            var Compare = obj as ValueFormatter;
            // A null or non-gradient obj returns -1. Identifiers is not compared, so gradients
            // differing only in id compare equal.
            if (Compare == null) return -1;
            var res = GradientType.CompareTo(Compare.GradientType);
            if (res != 0) return res;
			res = IsGray.CompareTo(Compare.IsGray);
			if (res != 0) return res;
            res = CompareRects(FillRect, Compare.FillRect);
			if (res != 0) return res;
            res = CompareRects(AxisRect, Compare.AxisRect);
			if (res != 0) return res;
            // The center point counts only for BlankBuffer gradients.
            if (GradientType == Changing.BlankBuffer)
			{
				res = CenterPoint.X.CompareTo(Compare.CenterPoint.X);
				if (res != 0) return res;
				res = CenterPoint.Y.CompareTo(Compare.CenterPoint.Y);
				if (res != 0) return res;
			}
			res = ShadingFunction.CompareTo(Compare.ShadingFunction);
			if (res != 0) return res;
			res = string.Compare(PatternMatrix, Compare.PatternMatrix, StringComparison.Ordinal);
			if (res != 0) return res;
			return 0;
        }

		private static int CompareRects(TUIRectangle rect1, TUIRectangle rect2)
	    {
	        var res = rect1.Left.CompareTo(rect2.Left);
	        if (res != 0) return res;
	        res = rect1.Top.CompareTo(rect2.Top);
	        if (res != 0) return res;
	        res = rect1.Right.CompareTo(rect2.Right);
	        if (res != 0) return res;
	        res = rect1.Bottom.CompareTo(rect2.Bottom);
	        if (res != 0) return res;
	        return 0;
	    }
	    #endregion
	}
}
