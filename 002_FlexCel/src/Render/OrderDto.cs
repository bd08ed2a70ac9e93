/*
 * Collects the fill definitions of an SVG document, namely linear and radial gradients, image
 * patterns and hatch patterns, and hands out an id for each. Each Add method builds a
 * CaseInputModel whose DeltaBackoff is the outer element, with its tag in GradientOutput and its
 * attributes in Indented, and whose Suffix holds child elements such as stops, rects, lines or an
 * image. GetGId stores each new model once, numbers it from 1 and returns prefix + "fill" +
 * number; a model already in the dictionary gets its earlier id back. Count and the indexer let
 * the writer walk the stored models.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// A class that contains all gradients used in a document.
    /// </summary>
    internal class OrderDto
    {
        /// <summary>
        /// Prepended to every id from GetFillId; a null prefix is stored as an empty string.
        /// </summary>
        private readonly string prefix;

        internal OrderDto(string prefix)
        {
            if (prefix == null) this.prefix = "";
            else
                this.prefix = prefix;
        }

        /// <summary>
        /// Maps each stored model to its 1-based number, its index in all plus one; lookups rely on
        /// CaseInputModel's own equality and hashing.
        /// </summary>
        private readonly Dictionary<CaseInputModel, int> lst = new Dictionary<CaseInputModel, int>();
        /// <summary>
        /// Models in insertion order; position n-1 holds the model whose id number is n.
        /// </summary>
        private readonly List<CaseInputModel> all = new List<CaseInputModel>();

        /// <summary>
        /// Number of paths.
        /// </summary>
        public int Count
        {
            get { return all.Count; }
        }

        /// <summary>
        /// Example: the first model makes all.Count 1 and returns prefix + "fill01"; adding an
        /// equal model afterwards returns fill01 again and Count stays 1.
        /// </summary>
        private string GetGId(CaseInputModel lingrad)
        {
            int c;
            if (lst.TryGetValue(lingrad, out c))
                return GetFillId((int)c);

            all.Add(lingrad);
            lst[lingrad] = all.Count;

            return GetFillId((int)all.Count);
        }

        /// <summary>
        /// Builds one stop per blend color with offset, stop-color and stop-opacity (alpha/255, so
        /// A = 128 gives about 0.502). With reverse, offsets become 1 - position and the array
        /// fills back to front, so offsets still ascend: positions 0, 0.3, 1 become stops at 0,
        /// 0.7, 1 carrying the colors of 1, 0.3 and 0.
        /// </summary>
        private ViewModel1[] GetGradients(TUIColorBlend interpolationColors, bool reverse)
        {
            ViewModel1[] ret = new ViewModel1[interpolationColors.Count];

            for (int i = 0; i < ret.Length; i++)
            {
                int index = reverse ? ret.Length - i - 1 : i;

                ret[index] = new ViewModel1();
                ret[index].GradientOutput = "stop";

                ret[index].Indented = new BinderKiller[3];
                double pp = reverse ? 1 - (double)interpolationColors[i].Position : (double)interpolationColors[i].Position;
                ret[index].Indented[0] = new BinderKiller(InkSketchData.Noconstruct, pp);
                ret[index].Indented[1] = new BinderKiller(InkSketchData.VanityUriSsl, interpolationColors[i].Color);
                ret[index].Indented[2] = new BinderKiller(InkSketchData.InheritedMaps, interpolationColors[i].Color.A / 255d);
            }

            return ret;
        }

        /// <summary>
        /// True only for the identity transform, read in the order a b c d e f = 1 0 0 1 0 0; the
        /// array needs at least six elements.
        /// </summary>
        private static bool IsNormalMatrix(double[] matrix)
        {
            return matrix[0] == 1 && matrix[1] == 0 && matrix[2] == 0 && matrix[3] == 1 && matrix[4] == 0 && matrix[5] == 0;
        }

        /// <summary>
        /// Writes every element space-separated inside matrix(...), each number's text coming from
        /// Resource.LoadBitmap.
        /// </summary>
        private static string GetMatrixText(double[] matrix)
        {
            StringBuilder sb = new StringBuilder("matrix(");

            for (int i = 0; i < matrix.Length; i++)
            {
                if (i > 0)
                    sb.Append(" ");

                sb.Append(Resource.LoadBitmap(matrix[i]));
            }

            sb.Append(")");
            return sb.ToString();
        }

        /// <summary>
        /// Registers a linear gradient and returns its fill id; its stops keep the blend's order.
        /// </summary>
        internal string AddGradient(TUILinearGradientBrush linearGrad)
        {
            CaseInputModel lingrad = new CaseInputModel();
            lingrad.DeltaBackoff = new ViewModel1();

            lingrad.DeltaBackoff.GradientOutput = "linearGradient";
            // With an identity transform no matrix is written.
            if (!IsNormalMatrix(linearGrad.TransformElements)) //If there is a normal matrix, we don't need to write it down, it is the same as gradientUnits="userSpaceOnUse". Just adds up to the file size.
            {
                lingrad.DeltaBackoff.Indented = new BinderKiller[6];
                // The gradient line runs from the rectangle's Left to its Right at its vertical
                // center, e.g. Top 10 and Bottom 30 give y1 = y2 = 20. A non-identity transform
                // adds gradientTransform at slot 4 and moves gradientUnits to slot 5.
                double yCenter = (linearGrad.Rectangle.Top + linearGrad.Rectangle.Bottom) / 2;

                lingrad.DeltaBackoff.Indented[0] = new BinderKiller(InkSketchData.Clauses, linearGrad.Rectangle.Left);
                lingrad.DeltaBackoff.Indented[1] = new BinderKiller(InkSketchData.Consumers, yCenter);
                lingrad.DeltaBackoff.Indented[2] = new BinderKiller(InkSketchData.Writing, linearGrad.Rectangle.Right);
                lingrad.DeltaBackoff.Indented[3] = new BinderKiller(InkSketchData.InvokeAccessor, yCenter);
                lingrad.DeltaBackoff.Indented[4] = new BinderKiller(InkSketchData.ContentControl, GetMatrixText(linearGrad.TransformElements));
                lingrad.DeltaBackoff.Indented[5] = new BinderKiller(InkSketchData.DockablePane, "userSpaceOnUse");
            }
            else
            {
                lingrad.DeltaBackoff.Indented = new BinderKiller[5];
                double yCenter = (linearGrad.Rectangle.Top + linearGrad.Rectangle.Bottom) / 2;
                lingrad.DeltaBackoff.Indented[0] = new BinderKiller(InkSketchData.Clauses, linearGrad.Rectangle.Left);
                lingrad.DeltaBackoff.Indented[1] = new BinderKiller(InkSketchData.Consumers, yCenter);
                lingrad.DeltaBackoff.Indented[2] = new BinderKiller(InkSketchData.Writing, linearGrad.Rectangle.Right);
                lingrad.DeltaBackoff.Indented[3] = new BinderKiller(InkSketchData.InvokeAccessor, yCenter);
                lingrad.DeltaBackoff.Indented[4] = new BinderKiller(InkSketchData.DockablePane, "userSpaceOnUse");
            }

            lingrad.Suffix = GetGradients(linearGrad.InterpolationColors, false);
            return GetGId(lingrad);
        }

        /// <summary>
        /// Registers a radial gradient from a path brush and returns its fill id; its stops are the
        /// blend reversed, as GetGradients describes.
        /// </summary>
        internal string AddGradient(TUIPathGradientBrush pathGrad)
        {
            CaseInputModel radgrad = new CaseInputModel();
            radgrad.DeltaBackoff = new ViewModel1();

            radgrad.DeltaBackoff.GradientOutput = "radialGradient";
            if (!IsNormalMatrix(pathGrad.TransformElements)) //If there is a normal matrix, we don't need to write it down, it is the same as gradientUnits="userSpaceOnUse". Just adds up to the file size.
            {
                radgrad.DeltaBackoff.Indented = new BinderKiller[0];
            }
            else
            {
                radgrad.DeltaBackoff.Indented = new BinderKiller[0];
            }

            radgrad.Suffix = GetGradients(pathGrad.InterpolationColors, true);

            return GetGId(radgrad);
        }

        /// <summary>
        /// Builds a pattern tile at 0,0 the size of the brush image in user space, whose single
        /// child is an image of the same size that carries the data from Resource.GetTaskType in
        /// href.
        /// </summary>
        internal string AddTextureJson(TUITextureBrush txtBrush)
        {
            CaseInputModel ptrn = new CaseInputModel();
            ptrn.DeltaBackoff = new ViewModel1();

            ptrn.DeltaBackoff.GradientOutput = "pattern";

            if (!IsNormalMatrix(txtBrush.TransformElements)) //If there is a normal matrix, we don't need to write it down, it is the same as gradientUnits="userSpaceOnUse". Just adds up to the file size.
            {
                // Six slots only when patternTransform goes into slot 5; this test and the one
                // below use the same expression, so array size and slot 5 stay in step.
                ptrn.DeltaBackoff.Indented = new BinderKiller[6];
            }
            else
            {
                ptrn.DeltaBackoff.Indented = new BinderKiller[5];
            }

            ptrn.DeltaBackoff.Indented[0] = new BinderKiller(InkSketchData.RESERVERD, 0f);
            ptrn.DeltaBackoff.Indented[1] = new BinderKiller(InkSketchData.DefaultShown, 0.0f);
            ptrn.DeltaBackoff.Indented[2] = new BinderKiller(InkSketchData.PropertyMaps, txtBrush.Image.Width);
            ptrn.DeltaBackoff.Indented[3] = new BinderKiller(InkSketchData.Accelerometer, txtBrush.Image.Height);
            ptrn.DeltaBackoff.Indented[4] = new BinderKiller(InkSketchData.LogsDefault, "userSpaceOnUse");
            if (!IsNormalMatrix(txtBrush.TransformElements))
                ptrn.DeltaBackoff.Indented[5] = new BinderKiller(InkSketchData.ReturnLabel, GetMatrixText(txtBrush.TransformElements));

            ptrn.Suffix = new ViewModel1[1];
            ptrn.Suffix[0] = new ViewModel1();
			string imgData = Resource.GetTaskType(txtBrush.Image, null, -1, false);

			// When Resource.GetTaskType returns null, the child keeps its default fields, with no
			// tag or attributes set.
			if (imgData != null)
			{
				ptrn.Suffix[0].GradientOutput = "image";
				ptrn.Suffix[0].Indented = new BinderKiller[5];
				ptrn.Suffix[0].Indented[0] = new BinderKiller(InkSketchData.RESERVERD, 0f);
				ptrn.Suffix[0].Indented[1] = new BinderKiller(InkSketchData.DefaultShown, 0.0f);
				ptrn.Suffix[0].Indented[2] = new BinderKiller(InkSketchData.PropertyMaps, txtBrush.Image.Width);
				ptrn.Suffix[0].Indented[3] = new BinderKiller(InkSketchData.Accelerometer, txtBrush.Image.Height);
				ptrn.Suffix[0].Indented[4] = new BinderKiller(InkSketchData.CancelButton, imgData);
			}

            return GetGId(ptrn);
        }

        /// <summary>
        /// Builds a hatch pattern whose children come from CreatePatternRectangles and whose tile
        /// takes the bounds of that array's first element.
        /// </summary>
        internal string AddPatternJson(TUIHatchBrush hBrush)
        {
            CaseInputModel ptrn = new CaseInputModel();
            ptrn.DeltaBackoff = new ViewModel1();

            ptrn.DeltaBackoff.GradientOutput = "pattern";

            ptrn.Suffix = CreatePatternRectangles(hBrush.HatchStyle, hBrush.ForegroundColor, hBrush.BackgroundColor);

            ptrn.DeltaBackoff.Indented = new BinderKiller[5];
            ptrn.DeltaBackoff.Indented[0] = new BinderKiller(InkSketchData.LogsDefault, "userSpaceOnUse");
            // Slot 0 of the result is always the background square, so its first four attributes,
            // x, y, width and height, become the pattern's own; for Percent50 that gives 0, 0, 1,
            // 1.
            ViewModel1 firstRect = ptrn.Suffix[0];
            for (int i = 0; i < 4; i++)
                ptrn.DeltaBackoff.Indented[1 + i] = firstRect.Indented[i];

            return GetGId(ptrn);
        }


        private void AppendRect(List<ViewModel1> rectStore, TUIColor colBg, TUIRectangle r)
        {
            ViewModel1 rect = CreateRectangle(colBg, r);
            rectStore.Add(rect);
        }

        /// <summary>
        /// A rect filled with the color, with fill-opacity set to alpha/255; the x, y, width,
        /// height order is what AddPatternJson copies.
        /// </summary>
        private static ViewModel1 CreateRectangle(TUIColor bgColor, TUIRectangle r)
        {
            ViewModel1 rect = new ViewModel1();
            rect.GradientOutput = "rect";

            rect.Indented = new BinderKiller[6];
            rect.Indented[0] = new BinderKiller(InkSketchData.RESERVERD, r.X);
            rect.Indented[1] = new BinderKiller(InkSketchData.DefaultShown, r.Y);   
            rect.Indented[2] = new BinderKiller(InkSketchData.PropertyMaps, r.Width);
            rect.Indented[3] = new BinderKiller(InkSketchData.Accelerometer, r.Height);
            rect.Indented[4] = new BinderKiller(InkSketchData.Indices, bgColor);
            rect.Indented[5] = new BinderKiller(InkSketchData.TargetSize, bgColor.A/255d);

            return rect;
        }
		private void AppendLine(List<ViewModel1> rectStore, TUIColor colBg, int x1, int y1, int x2, int y2)
		{
			ViewModel1 rect = CreateLine(colBg, x1,y1,x2,y2);
			rectStore.Add(rect);
		}

		/// <summary>
		/// A line stroked 1.5 wide in the color, with stroke-opacity set to alpha/255; the int
		/// coordinates are widened to double.
		/// </summary>
		private static ViewModel1 CreateLine(TUIColor bgColor, int x1, int y1, int x2, int y2)
		{
			ViewModel1 rect = new ViewModel1();
			rect.GradientOutput = "line";

			rect.Indented = new BinderKiller[7];
            rect.Indented[0] = new BinderKiller(InkSketchData.Clauses, (double)x1);
            rect.Indented[1] = new BinderKiller(InkSketchData.Consumers, (double)y1);
            rect.Indented[2] = new BinderKiller(InkSketchData.Writing, (double)x2);
            rect.Indented[3] = new BinderKiller(InkSketchData.InvokeAccessor, (double)y2);

            rect.Indented[4] = new BinderKiller(InkSketchData.ContextMock, 1.5f);
            rect.Indented[5] = new BinderKiller(InkSketchData.Awaiters, bgColor);
            rect.Indented[6] = new BinderKiller(InkSketchData.VariableB, bgColor.A / 255d);

            return rect;
		}


        /// <summary>
        /// Returns the tile's shapes, with the background square of side width first and then
        /// foreground rects or lines in tile units; any style whose case leaves width alone keeps a
        /// tile of side 2.
        /// </summary>
        private ViewModel1[] CreatePatternRectangles(TUIHatchStyle hatchStyle, TUIColor colFg, TUIColor colBg)
        {
            List<ViewModel1> rectStore = new List<ViewModel1>();
            int width = 2;

            switch (hatchStyle)
            {
                case TUIHatchStyle.Percent50:
                    width = 1;
                    // i = 0 gives a 0.5 square at 0,0 and i = 1 one at 0.5,0.5, a checkerboard in
                    // a 1 by 1 tile.
                    for (int i = 0; i < 2; i++)
                        AppendRect(rectStore, colFg, new TUIRectangle((i % 2) * 0.5f, (i) * 0.5f, 0.5, 0.5));
                    break;

                case TUIHatchStyle.Percent75:
                    width = 2;
                    // Two 1.5-wide strips at x 0.5 on rows 0 and 1; then, on rows 0.5 and 1.5, a
                    // 1-wide strip from x 0 and a 0.6 square at x 1.5.
                    for (int i = 0; i < 2; i++)
                        AppendRect(rectStore, colFg, new TUIRectangle((0.5f), (i), 1.5, 0.5));
                    for (int i = 0; i < 2; i++)
                    {
                        AppendRect(rectStore, colFg, new TUIRectangle(0, (float)i + 0.5F, 1f, 0.5f));
                        AppendRect(rectStore, colFg, new TUIRectangle(1.5f, (float)i + 0.5F, 0.6f, 0.6f));
                    }
                    break;

                case TUIHatchStyle.Percent25:
                    width = 2;
                    // x alternates 0, 1, 0, 1 and y steps 0, 0.5, 1, 1.5, giving four 0.5 squares
                    // in the 2 by 2 tile.
                    for (int i = 0; i < 4; i++)
                        AppendRect(rectStore, colFg, new TUIRectangle(i % 2, i * 0.5, 0.5, 0.5));
                    break;

                case TUIHatchStyle.DarkHorizontal:
                    width = 4;
                    AppendRect(rectStore, colFg, new TUIRectangle(0, 0, 5, 2));
                    break;

                case TUIHatchStyle.DarkVertical:
                    width = 4;
                    AppendRect(rectStore, colFg, new TUIRectangle(0, 0, 2, 5));
                    break;

                case TUIHatchStyle.DarkUpwardDiagonal:
                    width = 4;
                    AppendLine(rectStore, colFg, -4,-4,8,8);
				    AppendLine(rectStore, colFg, -8,-4,4,8);
				    AppendLine(rectStore, colFg, 0,-4,12,8);
                    break;

                case TUIHatchStyle.DarkDownwardDiagonal:
                    width = 4;
                    AppendLine(rectStore, colFg, -8,8,4,-4);
				    AppendLine(rectStore, colFg, -4,8,8,-4);
				    AppendLine(rectStore, colFg, 0,8,12,-4);
                    break;

                case TUIHatchStyle.SmallCheckerBoard:
                    width = 4;
                    // Integer arithmetic: i = 0 gives (0, 0, 2, 2) and i = 1 gives (2, 2, 2, 2),
                    // two opposite quarters of the 4 by 4 tile.
                    for (int i = 0; i < 2; i++)
                        AppendRect(rectStore, colFg, new TUIRectangle((i % 2) * 4 / 2, (i) * 4 / 2, 4 / 2, 4 / 2));

                    break;

                case TUIHatchStyle.Percent70:
                    width = 2;
                    // Same shapes as Percent75.
                    for (int i = 0; i < 2; i++)
                        AppendRect(rectStore, colFg, new TUIRectangle((0.5f), (i), 1.5, 0.5));
                    for (int i = 0; i < 2; i++)
                    {
                        AppendRect(rectStore, colFg, new TUIRectangle(0, (float)i + 0.5F, 1f, 0.5f));
                        AppendRect(rectStore, colFg, new TUIRectangle(1.5f, (float)i + 0.5F, 0.6f, 0.6f));
                    }

                    break;

                case TUIHatchStyle.LightHorizontal:
                    width = 4;
                    AppendRect(rectStore, colFg, new TUIRectangle(0, 0, 5, 1));
                    break;

                case TUIHatchStyle.LightVertical:
                    width = 4;
                    AppendRect(rectStore, colFg, new TUIRectangle(0, 0, 1, 5));
                    break;

                case TUIHatchStyle.LightUpwardDiagonal:
                    width = 4;
				    AppendLine(rectStore, colFg, -4,-4,8,8);
				    AppendLine(rectStore, colFg, -8,-4,4,8);
				    AppendLine(rectStore, colFg, 0,-4,12,8);

                    break;
				case TUIHatchStyle.LightDownwardDiagonal:
                    width = 4;
				    AppendLine(rectStore, colFg, -8,8,4,-4);
				    AppendLine(rectStore, colFg, -4,8,8,-4);
				    AppendLine(rectStore, colFg, 0,8,12,-4);
					break;

                case TUIHatchStyle.SmallGrid:
                    width = 4;
                    AppendRect(rectStore, colFg, new TUIRectangle(0, 0, 5, 1));
                    AppendRect(rectStore, colFg, new TUIRectangle(0, 0, 1, 5));
                    break;

                case TUIHatchStyle.Percent60:
                    width = 4;
				    // The three upward lines of DarkUpwardDiagonal plus one downward line from
				    // (-4, 8) to (8, -4).
				    AppendLine(rectStore, colFg, -4,-4,8,8);
				    AppendLine(rectStore, colFg, -8,-4,4,8);
				    AppendLine(rectStore, colFg, 0,-4,12,8);
				    AppendLine(rectStore, colFg, -4,8,8,-4);
                    break;

                case TUIHatchStyle.Percent10:
                    width = 2;
                    // Two 0.5 squares, at (0, 0) and (1, 1), in a 2 by 2 tile.
                    for (int i = 0; i < 2; i++)
                        AppendRect(rectStore, colFg, new TUIRectangle((i % 2) * 1, (i) * 1, 0.5, 0.5));
                    break;

                case TUIHatchStyle.Percent05:
                    width = 4;
                    // x alternates 0 and 2 while y steps 0 to 3, giving four 0.5 squares in a 4 by
                    // 4 tile.
                    for (int i = 0; i < 4; i++)
                        AppendRect(rectStore, colFg, new TUIRectangle((i % 2) * 2, (i), 0.5, 0.5));
                    break;

                case TUIHatchStyle.Percent20:
                    break;
                
                case TUIHatchStyle.Percent30:
                    break;
                
                case TUIHatchStyle.Percent40:
                    break;
                
                case TUIHatchStyle.Percent80:
                    break;
                
                case TUIHatchStyle.Percent90:
                    break;
                
                case TUIHatchStyle.WideDownwardDiagonal:
                    break;
                
                case TUIHatchStyle.WideUpwardDiagonal:
                    break;
                
                case TUIHatchStyle.NarrowVertical:
                    break;
                
                case TUIHatchStyle.NarrowHorizontal:
                    break;
            }

            // Inserted last, at index 0, so it is the first child and is painted beneath the
            // foreground shapes, and AddPatternJson finds it at slot 0.
            rectStore.Insert(0, CreateRectangle(colBg, new TUIRectangle(0, 0, width, width)));
            return rectStore.ToArray();
        }

        /// <summary>
        /// The number has at least two digits: 1 gives fill01, 12 gives fill12, 123 gives fill123.
        /// </summary>
        internal string GetFillId(int i)
        {
            return prefix + "fill" + i.ToString("00");
        }

        /// <summary>
        /// Indexer to get each unique Pattern.
        /// </summary>
        public CaseInputModel this[int index]
        {
            // Zero-based while ids start at 1, so this[0] is the model named fill01.
            get { return all[index]; }
        }
    }
}
