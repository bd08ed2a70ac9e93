/*
 * Builds gradient, texture and hatch fill definitions as trees of NewLineNode entries and returns
 * a string id for each. The node names (linearGradient, radialGradient, pattern, stop, rect, line)
 * and the matrix(...) text follow SVG. Each builder (PageData, TestInitialize, GetModuleKind,
 * RemoveFolder) fills a ReaderTick with a head node and child nodes, then passes it to GetBrushId.
 * GetBrushId reuses the id of an equal definition already stored, or appends the new one. Ids are
 * the constructor prefix plus "fill" and a 1-based number, while IndexName and the indexer expose
 * the stored list 0-based, so id fillN is entry N-1.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using System.Runtime.InteropServices;


namespace FlexCel.Render
{
    internal class ACCESS_MASK
    {
        /// <summary>
        /// Prefix put before every id; it is never null after construction, because a null argument
        /// becomes an empty string.
        /// </summary>
        private string IdPrefix = null;

        #region Ctor
        internal ACCESS_MASK(string WrittenEvents)
        {
            if (WrittenEvents == null)
            {
                IdPrefix = "";
                return;
            }
            
             IdPrefix = WrittenEvents;
        }
        #endregion
        //Styles
        private readonly Dictionary<ReaderTick, int> BrushIds = new Dictionary<ReaderTick, int>();
        /// <summary>
        /// Brushes keeps the definitions in insertion order, and BrushIds maps each definition to
        /// its 1-based position. GetBrushId always grows the two together, so a definition's number
        /// is its list index plus one.
        /// </summary>
        private readonly List<ReaderTick> Brushes = new List<ReaderTick>();


        #region Public

        /// <summary>
        /// Number of distinct definitions stored so far, which is also the highest number
        /// SerializeArray has handed out.
        /// </summary>
        public int IndexName
        {
            get { return Brushes.Count; }
        }

        /// <summary>
        /// Looks the definition up by ReaderTick equality and hashing, so two builders that produce
        /// identical nodes share one id. A new definition is appended first and then numbered with
        /// the new count: the first gets fill01, the second fill02.
        /// </summary>
        private string GetBrushId(ReaderTick Brush)
        {
            int i;
            if (BrushIds.TryGetValue(Brush, out i))
            {
                return SerializeArray(i);
            }

            Brushes.Add(Brush);
            BrushIds[Brush] = Brushes.Count;
            return SerializeArray(Brushes.Count);
        }

        /// <summary>
        /// Turns each blend entry into a stop node with its position, color and opacity (alpha /
        /// 255, so 128 gives about 0.502). With Reverse, position p becomes 1 - p and the entry is
        /// written at the mirrored index, so the stops still ascend: positions 0, 0.3 and 1 become
        /// 0 at index 0, 0.7 at index 1 and 1 at index 2.
        /// </summary>
        private NewLineNode[] GetStops(TUIColorBlend Blend, bool Reverse)
        {
            NewLineNode[] Stops = new NewLineNode[Blend.Count];
            for (int i = 0; i < Stops.Length; i++)
            {
                int n = Reverse ? Stops.Length - i - 1 : i;

                Stops[n] = new NewLineNode();
                Stops[n].PowerAssign = "stop";
                Stops[n].NeedsIndent = new DateTimeEx[3];
                double Pos = Reverse ? 1 - Blend[i].Position : Blend[i].Position;
                Stops[n].NeedsIndent[0] = new DateTimeEx(CV_real.ComImport, Pos);
                Stops[n].NeedsIndent[1] = new DateTimeEx(CV_real.NewSlot, Blend[i].Color);
                Stops[n].NeedsIndent[2] = new DateTimeEx(CV_real.Dynamic, Blend[i].Color.A / 255.0);
            }

            return Stops;
        }

        /// <summary>
        /// True unless the six values are exactly the identity 1, 0, 0, 1, 0, 0, and the array must
        /// hold at least six elements. The builders use this to leave out a matrix entry that would
        /// change nothing.
        /// </summary>
        private bool IsTransformed(double[] Matrix)
        {
            return Matrix[0] != 1 ||
                   Matrix[1] != 0 ||
                   Matrix[2] != 0 ||
                   Matrix[3] != 1 ||
                   Matrix[4] != 0 ||
                   Matrix[5] != 0;
        }

        /// <summary>
        /// Writes the values space-separated inside matrix(...), each formatted by
        /// RequestTrace.ToTitleCase, so six values give matrix(a b c d e f).
        /// </summary>
        private string GetMatrixText(double[] Matrix)
        {
            StringBuilder Result = new StringBuilder("matrix(");
            for (int i = 0; i < Matrix.Length; i++)
            {
                if (i > 0) Result.Append(" ");
                Result.Append(RequestTrace.ToTitleCase(Matrix[i]));
            }
            Result.Append(")");
            return Result.ToString();
        }

        /// <summary>
        /// Linear gradient across the brush rectangle in user-space units, running from the left
        /// edge to the right edge at the vertical middle (top 10 and bottom 30 give y 20 at both
        /// ends). A non-identity transform adds the matrix entry, which moves the units entry from
        /// slot 4 to slot 5. Stops keep the blend order.
        /// </summary>
        internal string PageData(TUILinearGradientBrush CollectionType)
        {
            ReaderTick Data = new ReaderTick();
            Data.CLSCompliant = new NewLineNode();
            Data.CLSCompliant.PowerAssign = "linearGradient";
            if (IsTransformed(CollectionType.TransformElements))
            {
                Data.CLSCompliant.NeedsIndent = new DateTimeEx[6];

                double Middle = (CollectionType.Rectangle.Top + CollectionType.Rectangle.Bottom) / 2;
                Data.CLSCompliant.NeedsIndent[0] = new DateTimeEx(CV_real.Extern, CollectionType.Rectangle.Left);
                Data.CLSCompliant.NeedsIndent[1] = new DateTimeEx(CV_real.SliceSize, Middle);
                Data.CLSCompliant.NeedsIndent[2] = new DateTimeEx(CV_real.CssUrlRegex, CollectionType.Rectangle.Right);
                Data.CLSCompliant.NeedsIndent[3] = new DateTimeEx(CV_real.CheckLinked, Middle);
                Data.CLSCompliant.NeedsIndent[4] = new DateTimeEx(CV_real.ParamCount, GetMatrixText(CollectionType.TransformElements));
                Data.CLSCompliant.NeedsIndent[5] = new DateTimeEx(CV_real.PrefixElement, "userSpaceOnUse");
            }
            else
            {
                Data.CLSCompliant.NeedsIndent = new DateTimeEx[5];
                double Middle = (CollectionType.Rectangle.Top + CollectionType.Rectangle.Bottom) / 2;
                Data.CLSCompliant.NeedsIndent[0] = new DateTimeEx(CV_real.Extern, CollectionType.Rectangle.Left);
                Data.CLSCompliant.NeedsIndent[1] = new DateTimeEx(CV_real.SliceSize, Middle);
                Data.CLSCompliant.NeedsIndent[2] = new DateTimeEx(CV_real.CssUrlRegex, CollectionType.Rectangle.Right);
                Data.CLSCompliant.NeedsIndent[3] = new DateTimeEx(CV_real.CheckLinked, Middle);
                Data.CLSCompliant.NeedsIndent[4] = new DateTimeEx(CV_real.PrefixElement, "userSpaceOnUse");
            }
            Data.CchBuffer = GetStops(CollectionType.InterpolationColors, false);
            return GetBrushId(Data);
        }

        /// <summary>
        /// Radial gradient in user-space units, centred on the brush CenterPoint, with the radius
        /// from GetRadius. Stops are built with Reverse, so blend position p is written at 1 - p.
        /// </summary>
        internal string TestInitialize(TUIPathGradientBrush AutoPostBack)
        {
            ReaderTick Data = new ReaderTick();
            Data.CLSCompliant = new NewLineNode();
            Data.CLSCompliant.PowerAssign = "radialGradient";

            if (IsTransformed(AutoPostBack.TransformElements))
            {
                // The matrix goes in the last slot so the units, center and radius keep slots 0
                // to 3 in both branches.
                Data.CLSCompliant.NeedsIndent = new DateTimeEx[5];
                Data.CLSCompliant.NeedsIndent[4] = new DateTimeEx(CV_real.ParamCount, GetMatrixText(AutoPostBack.TransformElements));
            }
            else
            {
                Data.CLSCompliant.NeedsIndent = new DateTimeEx[4];
            }

            Data.CLSCompliant.NeedsIndent[0] = new DateTimeEx(CV_real.PrefixElement, "userSpaceOnUse");
            Data.CLSCompliant.NeedsIndent[1] = new DateTimeEx(CV_real.KnownTypeTable, AutoPostBack.CenterPoint.X);
            Data.CLSCompliant.NeedsIndent[2] = new DateTimeEx(CV_real.HeadRequest, AutoPostBack.CenterPoint.Y);
            double Dist = GetRadius(AutoPostBack);
            Data.CLSCompliant.NeedsIndent[3] = new DateTimeEx(CV_real.EndOfDocument, Dist);
            Data.CchBuffer = GetStops(AutoPostBack.InterpolationColors, true);
            return GetBrushId(Data);
        }

        /// <summary>
        /// Example: rectangle 0, 0, 100, 50 has its middle at 50, 25. A centre point at 70, 25
        /// gives dx = 50 + 20 = 70 and dy = 25 + 0 = 25, so the radius is sqrt(4900 + 625), about
        /// 74.3. Moving the centre away from the middle only ever enlarges the radius.
        /// </summary>
        private static double GetRadius(TUIPathGradientBrush Brush)
        //Finds the distance from the center point to the farthest corner of the ellipse bounding box.
        {
            TUIRectangle R = Brush.Rectangle;
            TPointF Center = new TPointF(R.X + R.Width / 2, R.Y + R.Height / 2);
            double dx = R.Width / 2 + Math.Abs(Center.X - Brush.CenterPoint.X);
            double dy = R.Height / 2 + Math.Abs(Center.Y - Brush.CenterPoint.Y);

            return Math.Sqrt(Math.Pow(dx, 2) + Math.Pow(dy, 2));
        }

        /// <summary>
        /// Texture pattern whose tile is the image size with origin 0, 0, in user-space units; a
        /// non-identity transform goes in slot 5. The single child is an image node of the same
        /// size, carrying the text that RequestTrace.IsTask returns for the image. When that call
        /// returns null, the child stays a NewLineNode with no name and no entries.
        /// </summary>
        internal string GetModuleKind(TUITextureBrush WaitingForLock)
        {
            ReaderTick Data = new ReaderTick();
            Data.CLSCompliant = new NewLineNode();
            Data.CLSCompliant.PowerAssign = "pattern";

            if (IsTransformed(WaitingForLock.TransformElements))
            {
                Data.CLSCompliant.NeedsIndent = new DateTimeEx[6];
                Data.CLSCompliant.NeedsIndent[5] = new DateTimeEx(CV_real.ServerName, GetMatrixText(WaitingForLock.TransformElements));
            }
            else
            {
                Data.CLSCompliant.NeedsIndent = new DateTimeEx[5];
            }

            Data.CLSCompliant.NeedsIndent[0] = new DateTimeEx(CV_real.UriHttps, 0);
            Data.CLSCompliant.NeedsIndent[1] = new DateTimeEx(CV_real.FieldMarshals, 0);
            Data.CLSCompliant.NeedsIndent[2] = new DateTimeEx(CV_real.ExcludeAll, WaitingForLock.Image.Width);
            Data.CLSCompliant.NeedsIndent[3] = new DateTimeEx(CV_real.SourceSpanKey, WaitingForLock.Image.Height);
            Data.CLSCompliant.NeedsIndent[4] = new DateTimeEx(CV_real.CompleteOnEOF, "userSpaceOnUse");

            Data.CchBuffer = new NewLineNode[1];
            Data.CchBuffer[0] = new NewLineNode();

            string ImageData = RequestTrace.IsTask(WaitingForLock.Image, null, -1, false);
            if (ImageData != null)
            {
                Data.CchBuffer[0].PowerAssign = "image";
                Data.CchBuffer[0].NeedsIndent = new DateTimeEx[5];
                Data.CchBuffer[0].NeedsIndent[0] = new DateTimeEx(CV_real.UriHttps, 0);
                Data.CchBuffer[0].NeedsIndent[1] = new DateTimeEx(CV_real.FieldMarshals, 0);
                Data.CchBuffer[0].NeedsIndent[2] = new DateTimeEx(CV_real.ExcludeAll, WaitingForLock.Image.Width);
                Data.CchBuffer[0].NeedsIndent[3] = new DateTimeEx(CV_real.SourceSpanKey, WaitingForLock.Image.Height);
                Data.CchBuffer[0].NeedsIndent[4] = new DateTimeEx(CV_real.CneHasValue, ImageData);
            }

            return GetBrushId(Data);
        }

        /// <summary>
        /// Hatch pattern in user-space units. GetHatchNodes must run before the entries are filled,
        /// because the pattern size is read from its first child. That child is the background
        /// rect, so its x, y, width and height entries (0, 0, Size, Size) are copied into slots 1
        /// to 4 after the units entry, and the tile matches the background square.
        /// </summary>
        internal string RemoveFolder(TUIHatchBrush FilePattern)
        {
            ReaderTick Data = new ReaderTick();
            Data.CLSCompliant = new NewLineNode();
            Data.CLSCompliant.PowerAssign = "pattern";

            Data.CchBuffer = GetHatchNodes(FilePattern.HatchStyle, FilePattern.ForegroundColor, FilePattern.BackgroundColor);

            Data.CLSCompliant.NeedsIndent = new DateTimeEx[5];
            Data.CLSCompliant.NeedsIndent[0] = new DateTimeEx(CV_real.CompleteOnEOF, "userSpaceOnUse");
            NewLineNode Nc = Data.CchBuffer[0];
            for (int j = 0; j < 4; j++) Data.CLSCompliant.NeedsIndent[1 + j] = Nc.NeedsIndent[j];

            return GetBrushId(Data);
        }

        private void AddRect(List<NewLineNode> Nodes, TUIColor Color, TUIRectangle Rect)
        {
            NewLineNode NewR = CreateRect(Color, Rect);
            Nodes.Add(NewR);
        }

        /// <summary>
        /// Builds a rect node at the rectangle's position and size, filled with Color at opacity
        /// alpha / 255.
        /// </summary>
        private static NewLineNode CreateRect(TUIColor Color, TUIRectangle Rect)
        {
            NewLineNode NewR = new NewLineNode();
            NewR.PowerAssign = "rect";
            NewR.NeedsIndent = new DateTimeEx[6];
            NewR.NeedsIndent[0] = new DateTimeEx(CV_real.UriHttps, Rect.X);
            NewR.NeedsIndent[1] = new DateTimeEx(CV_real.FieldMarshals, Rect.Y);
            NewR.NeedsIndent[2] = new DateTimeEx(CV_real.ExcludeAll, Rect.Width);
            NewR.NeedsIndent[3] = new DateTimeEx(CV_real.SourceSpanKey, Rect.Height);
            NewR.NeedsIndent[4] = new DateTimeEx(CV_real.IsStatic, Color);
            NewR.NeedsIndent[5] = new DateTimeEx(CV_real.LastPublished, Color.A / 255.0);
            return NewR;
        }

        private void AddLine(List<NewLineNode> Nodes, TUIColor Color, double Width, double x1, double y1, double x2, double y2)
        {
            NewLineNode NewR = CreateLine(Color, Width, x1, y1, x2, y2);
            Nodes.Add(NewR);
        }

        /// <summary>
        /// Builds a line node from x1, y1 to x2, y2 with the given stroke width and color, at
        /// opacity alpha / 255.
        /// </summary>
        private static NewLineNode CreateLine(TUIColor Color, double Width, double x1, double y1, double x2, double y2)
        {
            NewLineNode NewR = new NewLineNode();
            NewR.PowerAssign = "line";
            NewR.NeedsIndent = new DateTimeEx[7];
            NewR.NeedsIndent[0] = new DateTimeEx(CV_real.Extern, x1);
            NewR.NeedsIndent[1] = new DateTimeEx(CV_real.SliceSize, y1);
            NewR.NeedsIndent[2] = new DateTimeEx(CV_real.CssUrlRegex, x2);
            NewR.NeedsIndent[3] = new DateTimeEx(CV_real.CheckLinked, y2);
            NewR.NeedsIndent[4] = new DateTimeEx(CV_real.OldParameter, Width);
            NewR.NeedsIndent[5] = new DateTimeEx(CV_real.RetType, Color);
            NewR.NeedsIndent[6] = new DateTimeEx(CV_real.EndColor, Color.A / 255.0);
            return NewR;
        }


        /// <summary>
        /// Builds the child nodes for one hatch style from the layout returned by
        /// Input1CheckerA.LinkClicked. Coordinates are flipped vertically against the layout size
        /// and scaled by 0.8, and the tile side is the layout size times 0.8. Only GradientOutput
        /// items (filled rects) and Weight items (lines) produce nodes; any other kind is skipped.
        /// </summary>
        private NewLineNode[] GetHatchNodes(TUIHatchStyle Style, TUIColor ForeColor, TUIColor BackColor)
        {
            List<NewLineNode> RL = new List<NewLineNode>();
            FromString m = Input1CheckerA.LinkClicked(Style);

            double Scale = 0.8; //to look more like windows.
            double Size = m.NewLineChars * Scale;

            for (int i = 0; i < m.Content.Length; i++)
            {
                ReadOnlySet HS = m.Content[i];
                switch (HS.BaseDir)
                {
                    // The rect's y is flipped: with layout size 8, Y 2 and height 1 it becomes (8
                    // - 2 - 1) * 0.8 = 4.
                    case Target1.GradientOutput:
                        AddRect(RL, ForeColor, new TUIRectangle(
                            HS.UsedNamespaces.X * Scale,
                            (m.NewLineChars - HS.UsedNamespaces.Y - HS.UsedNamespaces.Height) * Scale,
                            HS.UsedNamespaces.Width * Scale,
                            HS.UsedNamespaces.Height * Scale));
                        break;
                    // For line items the rectangle fields hold endpoints: Left and Top give the
                    // start, Width and Height the end, each flipped and scaled. OldAliases gives
                    // the stroke width.
                    case Target1.Weight:
                        AddLine(RL, ForeColor, HS.OldAliases * Scale,
                                                            HS.UsedNamespaces.Left * Scale,
                                                            (m.NewLineChars - HS.UsedNamespaces.Top) * Scale,
                                                            HS.UsedNamespaces.Width * Scale,
                                                            (m.NewLineChars - HS.UsedNamespaces.Height) * Scale);
                        break;
                }
            }

            // The background square is inserted at index 0 after the loop, so it comes before
            // every hatch mark and RemoveFolder can read the tile size from element 0.
            RL.Insert(0, CreateRect(BackColor, new TUIRectangle(0, 0, Size, Size)));
            return RL.ToArray();
        }

        /// <summary>
        /// Format "00" pads to at least two digits after the prefix: 3 gives fill03 and 123 gives
        /// fill123.
        /// </summary>
        internal string SerializeArray(int MaxDepth)
        {
            return IdPrefix + "fill" + MaxDepth.ToString("00");
        }
        #endregion
        
        /// <summary>
        /// Zero-based, unlike the ids: the definition named fill01 is at index 0.
        /// </summary>
        public ReaderTick this[int SpaDuration]
        {
            get { return Brushes[SpaDuration]; }
        }
    }

  
    /// <summary>
    /// A fill definition made of a head node plus child nodes, used as the dictionary key in
    /// ACCESS_MASK so that equal definitions get one id. Equality checks the heads, then the child
    /// count, then each pair of children in order, and both CchBuffer arrays must be non-null. The
    /// hash combines the head hash with the hash of the child array through RgbFixture.
    /// </summary>
    internal struct ReaderTick
    {
        public NewLineNode CLSCompliant;
        public NewLineNode[] CchBuffer;
        
        #region Equality Members

        public static bool operator ==(ReaderTick NonceStore, ReaderTick MarkerColor)
        {
            if (NonceStore.CLSCompliant != MarkerColor.CLSCompliant)
            {
                return false;
            }
            if  (NonceStore.CchBuffer.Length != MarkerColor.CchBuffer.Length)
            {
                return false;
            }
            for (int i = 0; i < NonceStore.CchBuffer.Length; i++)
            {
                if (NonceStore.CchBuffer[i] != MarkerColor.CchBuffer[i])
                {
                    return false;
                }
            }

            return true;

        }

        public static bool operator !=(ReaderTick NonceStore, ReaderTick MarkerColor)
        {
            return !(NonceStore == MarkerColor);
        }

        public override bool Equals(object NewRangeStart)
        {
            if (!(NewRangeStart is ReaderTick))
                return false;

            // A boxed ReaderTick is unboxed and compared with ==; any other object, including
            // null, is unequal.
            return ((ReaderTick)NewRangeStart) == this;
        }

        public override int GetHashCode()
        {
            return RgbFixture.Uncache(new int[] { CLSCompliant.GetHashCode(), RgbFixture.ParseNumberNaN(CchBuffer) });
        }
        #endregion
    }
    
}
