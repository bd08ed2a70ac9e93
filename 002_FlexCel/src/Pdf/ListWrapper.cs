/*
 * Turns a color blend into a PDF shading pattern and writes it out. The pattern is axial (type 2)
 * when ShadingType is Normal and radial (type 3) otherwise. The constructor builds the color
 * function once and deduplicates it against the caller's sorted Functions list. ReadEnum writes
 * the pattern object with its shading inlined. OnResponse and TestSaturation emit content-stream
 * text that selects the pattern; TestSaturation also fills BoundingRect and defers the resource
 * entry to GetPatternResource. CompareTo orders patterns field by field.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using FlexCel.Core;
   
namespace FlexCel.Pdf
{
    internal class ListWrapper: MixinCall, IComparable
    {
        private SimpleType ShadingType;
        private MethodInput ShadingFunction;
        private TUIRectangle BoundingRect;
        private TUIRectangle LinearCoords;
        private TPointF RadialCenter;
        private string PatternMatrix;

        public ListWrapper(int aId, SimpleType aShadingType, TUIColorBlend aBlend, TUIRectangle aBoundingRect, TPointF aCenter, TUIRectangle aLinearCoords, string aMatrix, List<MethodInput> Functions, EmptySelection FunctionTracker): base(aId, TPdfToken.GradientPrefix)
        {
            ShadingType = aShadingType;
            // Functions is searched with BinarySearch, so it must already be sorted by
            // MethodInput's default ordering, and AddFunction keeps it sorted.
            ShadingFunction = AddFunction(aBlend, Functions, FunctionTracker);
            RadialCenter = aCenter;
            BoundingRect = aBoundingRect;
            LinearCoords = aLinearCoords;
            PatternMatrix = aMatrix;
        }

        /// <summary>
        /// If Funcs already holds a function that compares equal, that one is returned and the new
        /// one is dropped; otherwise the new one is inserted. Either way the result goes to
        /// FunctionTracker when that is not null.
        /// </summary>
        private MethodInput AddFunction(TUIColorBlend c, List<MethodInput> Funcs, EmptySelection FunctionTracker)
        {
            MethodInput newFuncFI = CreateFunction(c, Funcs);
            int SearchFunctionFI = Funcs.BinarySearch(0, Funcs.Count, newFuncFI, null);
            if (SearchFunctionFI < 0)
            {
                // A negative search result is the complement of the insertion point, so -3 means
                // insert at index 2.
                Funcs.Insert(~SearchFunctionFI, newFuncFI);
            }
            else
            {
                newFuncFI = Funcs[SearchFunctionFI];
            }
            if (FunctionTracker != null) FunctionTracker.GetVisualColor(newFuncFI);

            return newFuncFI;
        }

        /// <summary>
        /// Picks the function form by stop count: one color, two colors, a sample table for evenly
        /// spaced stops, or otherwise stitched two-color segments with bounds and encode arrays.
        /// </summary>
        private MethodInput CreateFunction(TUIColorBlend UiColors, List<MethodInput> Functions)
        {
            TypeCast sampleFunctionFI;

            // A single color is passed as both endpoints, giving a flat fill over the domain 0 to
            // 1.
            if (UiColors.Count == 1)
            {
                sampleFunctionFI = new TypeCast((new[] { 0d, 1 }), null, GetColor(UiColors, 0), GetColor(UiColors, 0), 1);
                return sampleFunctionFI;
            }
            if (UiColors.Count == 2)
            {
                // Colors go last-first here, as in GetSamples and CreateStitchedFunctions, and
                // GetBounds mirrors positions with 1 - Position to match.
                sampleFunctionFI = new TypeCast((new[] { 0d, 1 }), null, GetColor(UiColors, 1), GetColor(UiColors, 0), 1);
                return sampleFunctionFI;
            }
            // This branch is reached only with three or more stops. Equal spacing lets the colors
            // be a table of UiColors.Count RGB samples with no bounds.
            if (IsEvenlySpaced(UiColors))
            {
                var exStitchingFunctionFI = new DHParameters((new[] { 0d, 1 }), new[] { 0, 1d, 0, 1, 0, 1 }, GetSamples(UiColors), 8, new[] { UiColors.Count });
                return exStitchingFunctionFI;
            }
            CV_int StitchingFunctionFI;
            StitchingFunctionFI = new CV_int((new[] { 0.0, 1 }), null, CreateStitchedFunctions(UiColors, Functions), GetBounds(UiColors), GetEncode(UiColors));
            return StitchingFunctionFI;
        }

        /// <summary>
        /// Builds Count - 1 segments, each running from stop i back to stop i - 1, and reuses equal
        /// functions from Functions. Storing at n - i reverses the order: with four stops, segment
        /// 2-3 lands at index 0 and segment 0-1 at index 2.
        /// </summary>
        private static MethodInput[] CreateStitchedFunctions(TUIColorBlend UiColors, List<MethodInput> Functions)
        {
            var n = UiColors.Count - 1;
            var funcs = new MethodInput[n];

            int newIndex;

            for (var i = 1; i <= n; i++)
            {
                MethodInput newFuncFI;

                newFuncFI = new TypeCast((new[] { 0.0, 1 }), null, GetColor(UiColors, i), GetColor(UiColors, i - 1), 1);

                newIndex = Functions.BinarySearch(0, Functions.Count, newFuncFI, null);
                if (newIndex < 0)
                {
                    Functions.Insert(~newIndex, newFuncFI);
                }
                else
                {
                    newFuncFI = Functions[newIndex];
                }

                funcs[n - i] = newFuncFI;
            }
            return funcs;
        }

        /// <summary>
        /// Gives the Count - 2 inner bounds, mirrored. For positions 0, 0.2, 0.7, 1: i = 2 gives
        /// bounds[0] = 0.3 and i = 1 gives bounds[1] = 0.8. The outer stops are skipped because the
        /// domain already ends at 0 and 1.
        /// </summary>
        private static double[] GetBounds(TUIColorBlend c)
        {
            var n = c.Count - 2;
            var bounds = new double[n];
            for (var i = c.Count - 2; i > 0; i--)
            {
                bounds[bounds.Length - i] = 1 - c[i].Position;
            }
            return bounds;
        }

        /// <summary>
        /// Gives each segment the pair 0, 1, so three segments give 0, 1, 0, 1, 0, 1. The even
        /// slots keep the default 0.
        /// </summary>
        private double[] GetEncode(TUIColorBlend c)
        {
            var n = c.Count - 1;
            var encode = new double[n * 2];
            for (var i = 1; i < encode.Length; i += 2)
            {
                encode[i] = 1;
            }
            return encode;
        }

        /// <summary>
        /// Compares every gap with the first one within SameDistance's tolerance. For example, 0,
        /// 0.5, 1 passes and 0, 0.3, 1 fails.
        /// </summary>
        private static bool IsEvenlySpaced(TUIColorBlend c)
        {
            int Count = c.Count;
            if (Count <= 2) return true;
            var dist = c[1].Position - c[0].Position;
            for (int i = 2; i < Count; i++)
            {
                var dist2 = c[i].Position - c[i - 1].Position;
                if (!SameDistance(dist, dist2)) return false;
            }
            return true;
        }

        /// <summary>
        /// Packs R, G, B bytes per stop, last stop first, so red then blue gives 0, 0, 255, 255, 0,
        /// 0.
        /// </summary>
        private static byte[] GetSamples(TUIColorBlend c)
        {
            int l = c.Count;
            var col = new byte[l * 3];
            int i = 0;
            for (int j = 0; j < l; j++)
            {
                TUIColor Color = c[l - j - 1].Color;
                col[i] = Color.R;
                i++;
                col[i] = Color.G;
                i++;
                col[i] = Color.B;
                i++;
            }
            return col;
        }

        /// <summary>
        /// Scales each byte to the range 0 to 1, so R 51 becomes 0.2.
        /// </summary>
        private static double[] GetColor(TUIColorBlend c, int n)
        {
            var col = c[n].Color;
            return (new[] { col.R / 255.0, col.G / 255.0, col.B / 255.0 });
        }

        /// <summary>
        /// Gaps within 0.0005 of each other count as equal, so small rounding in positions does not
        /// force stitching.
        /// </summary>
        private static bool SameDistance(double d, double d2)
        {
            return Math.Abs(d - d2) < 0.0005;
        }

        /// <summary>
        /// Writes the LinearCoords values in Left, Top, Right, Bottom order as the Coords array.
        /// </summary>
        private string GetLinearCoords()
        {
            StringBuilder coords = new StringBuilder();

            coords.Append(PdbLine.CloseInternal(TPdfToken.OpenArray));
            coords.Append(Attendee.ParseAsset(LinearCoords.Left));
            coords.Append(" ");
            coords.Append(Attendee.ParseAsset(LinearCoords.Top));
            coords.Append(" ");

            coords.Append(Attendee.ParseAsset(LinearCoords.Right));
            coords.Append(" ");
            coords.Append(Attendee.ParseAsset(LinearCoords.Bottom));

            coords.Append(PdbLine.CloseInternal(TPdfToken.CloseArray));

            return coords.ToString();
        }

        /// <summary>
        /// Both circles are centered on RadialCenter. The first has radius 0 and the second reaches
        /// the corner of BoundingRect farthest from the center, so the gradient covers the whole
        /// rectangle.
        /// </summary>
        private string GetRadialCoords()
        {
            StringBuilder coords = new StringBuilder();
            
            double deltaX = RadialCenter.X;
            double deltaY = RadialCenter.Y;

            TPointF p = BoundingRect.Location;

            // Each axis takes the edge farther from the center. For a rectangle 0..100 by 0..50
            // with center (20, 10), the corner is (100, 50) and the radius is sqrt(80² + 40²) ≈
            // 89.44.
            if (Math.Abs(RadialCenter.X - BoundingRect.X) < Math.Abs(RadialCenter.X - BoundingRect.Right)) p.X = BoundingRect.Right;
            if (Math.Abs(RadialCenter.Y - BoundingRect.Y) < Math.Abs(RadialCenter.Y - BoundingRect.Bottom)) p.Y = BoundingRect.Bottom;
            
            var d2 = Math.Sqrt(Math.Pow(p.X - RadialCenter.X, 2) + Math.Pow(p.Y - RadialCenter.Y, 2));

            coords.Append(PdbLine.CloseInternal(TPdfToken.OpenArray));
            coords.Append(Attendee.ParseAsset(deltaX));
            coords.Append(" ");
            coords.Append(Attendee.ParseAsset(deltaY));
            coords.Append(" ");
            coords.Append(Attendee.ParseAsset(0));
            coords.Append(" ");

            coords.Append(Attendee.ParseAsset(deltaX));
            coords.Append(" ");
            coords.Append(Attendee.ParseAsset(deltaY));
            coords.Append(" ");
            coords.Append(Attendee.ParseAsset(d2));
            coords.Append(" ");

            coords.Append(PdbLine.CloseInternal(TPdfToken.CloseArray));

            return coords.ToString();
        }

        private void WriteShading(MethodExpr DataStream, Notify Resources)
        {
            QueueMessage.TestAsGuid(DataStream, PdbLine.CloseInternal(TPdfToken.ShadingName));
            ScopeFixture.WriteChars(DataStream);
            if (this.ShadingType == SimpleType.Normal)
            {
                ScopeFixture.NotNullCheck(DataStream, TPdfToken.ShadingTypeName, "2");
            }
            else
            {
                ScopeFixture.NotNullCheck(DataStream, TPdfToken.ShadingTypeName, "3");
            }
            ScopeFixture.SetProperty(DataStream, TPdfToken.ColorSpaceName, TPdfToken.DeviceRGBName);

            // Extend true true carries the end colors on past both ends of the axis or circles.
            ScopeFixture.NotNullCheck(DataStream, TPdfToken.ExtendName, PdbLine.CloseInternal(TPdfToken.OpenArray) + "true true" + PdbLine.CloseInternal(TPdfToken.CloseArray));
            if (this.ShadingType == SimpleType.Normal)
            {
                ScopeFixture.NotNullCheck(DataStream, TPdfToken.CoordsName, GetLinearCoords());
            }
            else
            {
                ScopeFixture.NotNullCheck(DataStream, TPdfToken.CoordsName, GetRadialCoords());
            }
            // GetChildByRole runs before InsideGrip is formatted for the Function entry, so keep
            // that order.
            ShadingFunction.GetChildByRole(Resources);
            ScopeFixture.NotNullCheck(DataStream, TPdfToken.FunctionName, SeatQuantity.GuessHintType(ShadingFunction.InsideGrip));

            ScopeFixture.WrapMessage(DataStream);
        }

        /// <summary>
        /// Writes the pattern as object RowComparer between GenericUri and AddReader. The object is
        /// a shading pattern (type 2) with PatternMatrix written as given, followed by the inline
        /// shading dictionary.
        /// </summary>
        public void ReadEnum(MethodExpr DataStream, Notify Resources)
        {
            SeatQuantity.GenericUri(Resources, DataStream, RowComparer);
            ScopeFixture.WriteChars(DataStream);
            ScopeFixture.SetProperty(DataStream, TPdfToken.TypeName, TPdfToken.PatternName);
            ScopeFixture.NotNullCheck(DataStream, TPdfToken.PatternTypeName, "2");
            ScopeFixture.NotNullCheck(DataStream, TPdfToken.MatrixName, PatternMatrix);
            WriteShading(DataStream, Resources);
            ScopeFixture.WrapMessage(DataStream);
            SeatQuantity.AddReader(DataStream);
        }

        /// <summary>
        /// Selects the pattern color space and then calls scn with the name built from
        /// GradientPrefix and IsVisible. The name is formatted with the invariant culture so the
        /// digits never depend on locale.
        /// </summary>
        public void OnResponse(MethodExpr DataStream)
        {
            QueueMessage.TestAsGuid(DataStream, PdbLine.CloseInternal(TPdfToken.PatternName) + " " + PdbLine.CloseInternal(TPdfToken.Commandcs) + " " + PdbLine.CloseInternal(TPdfToken.GradientPrefix) + IsVisible.ToString(CultureInfo.InvariantCulture) + " " + PdbLine.CloseInternal(TPdfToken.Commandscn));
        }

        /// <summary>
        /// Uses the same selection text as OnResponse, then adds BoundingRect, the rectangle
        /// operator and the fill operator. The resource entry comes later through
        /// GetPatternResource.
        /// </summary>
        internal GroupBy TestSaturation()
        {
            StringBuilder common = new StringBuilder();
            common.Append(PdbLine.CloseInternal(TPdfToken.PatternName));
            common.Append(" ");
            common.Append(PdbLine.CloseInternal(TPdfToken.Commandcs));
            common.Append(" ");
            common.Append(PdbLine.CloseInternal(TPdfToken.GradientPrefix));
            common.Append(Convert.ToString(IsVisible, CultureInfo.InvariantCulture));
            common.Append(" ");
            common.Append(PdbLine.CloseInternal(TPdfToken.Commandscn));
            common.Append(" ");
            common.Append(Attendee.GetFileContent(BoundingRect, false));
            common.Append(" ");
            common.Append(PdbLine.CloseInternal(TPdfToken.CommandRectangle));
            common.Append(" ");
            common.Append(PdbLine.CloseInternal(TPdfToken.CommandFillPath));
            return new GroupBy(common.ToString(), GetPatternResource);
        }

        /// <summary>
        /// Takes an object number from Resources.TestCount() only while RowComparer is not
        /// positive, so later calls reuse the same number. The returned text maps the pattern name
        /// to that reference.
        /// </summary>
        string GetPatternResource(MethodExpr DataStream, Notify Resources)
        {
            if (RowComparer <= 0) RowComparer = Resources.TestCount();

            return PdbLine.CloseInternal(TPdfToken.PatternName) + PdbLine.CloseInternal(TPdfToken.StartDictionary) + PdbLine.CloseInternal(TPdfToken.GradientPrefix) + Convert.ToString(IsVisible, CultureInfo.InvariantCulture) +
                    " " + SeatQuantity.GuessHintType(RowComparer) + PdbLine.CloseInternal(TPdfToken.EndDictionary);
        }

        /// <summary>
        /// Null or any other type compares as -1; otherwise the first field that differs decides
        /// the order.
        /// </summary>
        public int CompareTo(object obj)
        {
            ListWrapper scw = obj as ListWrapper;
            if (scw == null) return -1;

            int Res = ShadingType.CompareTo(scw.ShadingType);
            if (Res != 0) return Res;

            Res = CompareRects(BoundingRect, scw.BoundingRect);
            if (Res != 0) return Res;

            Res = CompareRects(LinearCoords, scw.LinearCoords);
            if (Res != 0) return Res;

            // RadialCenter is compared only for IteratorRole, so two shadings of another type that
            // differ only in center compare equal.
            if (ShadingType == SimpleType.IteratorRole)
            {
                double c0 = RadialCenter.X;
                Res = c0.CompareTo(scw.RadialCenter.X);
                if (Res != 0) return Res;

                Res = RadialCenter.Y.CompareTo(scw.RadialCenter.Y);
                if (Res != 0) return Res;
            }

            Res = ShadingFunction.CompareTo(scw.ShadingFunction);
            if (Res != 0) return Res;

            Res = String.Compare(PatternMatrix, scw.PatternMatrix, StringComparison.Ordinal);
            if (Res != 0) return Res;

            return 0;
        }

        /// <summary>
        /// Compares Left, Top, Right and Bottom in that order, and the first difference decides.
        /// </summary>
        private static int CompareRects(TUIRectangle r1, TUIRectangle r2)
        {
            int n;

            var c0 = r1.Left;
            var c01 = r2.Left;
            n = c0.CompareTo(c01);
            if (n != 0) return n;

            var c = r1.Top;
            var c1 = r2.Top;
            n = c.CompareTo(c1);
            if (n != 0) return n;

            var c2 = r1.Right;
            var c3 = r2.Right;
            n = c2.CompareTo(c3);
            if (n != 0) return n;

            var c4 = r1.Bottom;
            var c5 = r2.Bottom;
            n = c4.CompareTo(c5);
            if (n != 0) return n;

            return 0;
        }
    }
}
