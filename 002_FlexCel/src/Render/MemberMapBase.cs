/*
 * Stands in for a drawing canvas without drawing anything. It keeps its own transform matrix and
 * grows a bounding box from the transformed corners of rectangles and text passed to it; ToPerson
 * reads the box back. Text and font measurements are delegated to the wrapped GroupBy canvas, and
 * the sizes it returns are run through the current matrix. Transforms change CurrentMatrix in
 * place: LogonUser saves a copy on MatrixStack and AddFieldRVA restores it, so those calls must be
 * paired. Most other drawing calls do nothing and leave the box unchanged.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.Render
{
    /// <summary>
    /// This class wraps an IFlxGraphics in a Matrix.
    /// </summary>
    internal class MemberMapBase: UpdateBuilder 
    {
        private readonly GroupBy Canvas;
        private double BoxLeft, BoxTop, BoxRight, BoxBottom; //bounding box
        /// <summary>
        /// False until the first AddPoints call; until then ToPerson returns an empty rectangle at
        /// 0, 0.
        /// </summary>
        private bool BoxSet; //the bounding box is set.
        /// <summary>
        /// Holds the six values a, b, c, d, e, f and starts as the identity. a to d carry scale and
        /// rotation and are changed by Script and MatrixRotate; e and f carry the translation and
        /// are changed by MatrixTranslate.
        /// </summary>
        private double[] CurrentMatrix = new double[] {1.0, 0, 0, 1.0, 0, 0}; //Translation Matrix
        private readonly Stack<double[]> MatrixStack = new Stack<double[]>();
 
        public MemberMapBase (GroupBy ObjectsLoaded)
        {
            Canvas = ObjectsLoaded;
            BoxLeft = 0;
            BoxRight = 0;
            BoxTop = 0;
            BoxBottom = 0;
            BoxSet = false; 
        }

        #region IFlxGraphics Members

        public override TUIRectangle Filters
        {
            get { return Canvas.Filters; }
        }

        public override bool OnMono
        {
            get { return false; }
        }

        public override void DrawBorder()
        {

        }

        public override void Test1x2x0()
        {

        }

        public override void OnConnected(TUIPen ResizeWithGrip, TUIBrush LocationImage, TPointF[][] UndoPrimitives, bool[] SpaSwedish, TClippingStyle PositionTagger)
        {
            //not implemented
        }

        public override void ClosePopup(TUIPen PreviousUrl, TUIBrush BaseIdentifier, TPointF[] ReservedSeats, TClippingStyle NewLineType)
        {
            //not implemented
        }

        /// <summary>
        /// Filled rectangles add their x, y, width and height area to the box; the pen and brush do
        /// not affect it.
        /// </summary>
        public override void CheckOut(TUIPen HtmlAttributes, TUIBrush ThisVariable, [NameSnippet] double DefaultLocator, [NameSnippet] double FooDependency, [NameSnippet] double ResultPath, [NameSnippet] double QualifiedName)
        {
            AddRectangle(new TUIRectangle(DefaultLocator, FooDependency, ResultPath, QualifiedName));
        }

        public override void SortChildren(TUIImage TcpPort, [NameSnippet] TUIRectangle LayoutProperty, [NameSnippet] TUIRectangle AddDupTask, long ShowLogo, int ReplicaSetName, int SpanColor, int JobDetail, TUIColor InlineResults, System.IO.Stream LastIndexSize)
        {

        }

        public override void GetSaveSize(TUIPen IsPartial, [NameSnippet] double InnerSteps, [NameSnippet] double DnsSafeHost, [NameSnippet] double IgnoredIfNull, [NameSnippet] double CanShutdown)
        {

        }

        public override void ToSpeakString(TUIPen TypeCount, TPointF[] LayoutName)
        {

        }

        /// <summary>
        /// Outlined rectangles count the same as filled ones; the pen width is not added to the
        /// area.
        /// </summary>
        public override void GetAtIndex(TUIPen NodeData, [NameSnippet] double RequestEmail, [NameSnippet] double ParentControls, [NameSnippet] double ServiceTypes, [NameSnippet] double LastMember)
        {
            AddRectangle(new TUIRectangle(RequestEmail, ParentControls, ServiceTypes, LastMember));
        }

        /// <summary>
        /// Measures the text with the wrapped canvas and adds the box that spans x to x + width and
        /// y - height to y. When CompletedTask is set, the ref x advances by the measured width, so
        /// consecutive calls lay runs end to end: x 10 with width 25 leaves x at 35.
        /// </summary>
        public override void ContainsTime(FragmentData SuperProp, TUIFont InnerSelector, TUITextDecoration CancelAdjust, TUIBrush RawImage, ref double Predecessor, double DateTimeUtc, bool CompletedTask, double MaxServerCount, TransformData MsDateLocal)
        {
            TUISize CurrentSize = Canvas.EditableRoot(SuperProp, InnerSelector, MsDateLocal);

            TPointF LeftBottom = new TPointF(Predecessor, DateTimeUtc - CurrentSize.Height);
            TPointF LeftTop = new TPointF(Predecessor, DateTimeUtc );
            TPointF RightBottom = new TPointF(Predecessor + CurrentSize.Width, DateTimeUtc - CurrentSize.Height);
            TPointF RightTop = new TPointF(Predecessor + CurrentSize.Width, DateTimeUtc);

            AddPoints(LeftBottom, LeftTop, RightBottom, RightTop);
            if (CompletedTask) Predecessor += CurrentSize.Width;

        }

        /// <summary>
        /// All four corners are transformed, not just two, because a rotated rectangle's extent
        /// depends on every corner.
        /// </summary>
        private void AddRectangle(TUIRectangle Rect)
        {
            TPointF LeftBottom = new TPointF(Rect.Left, Rect.Top);
            TPointF LeftTop = new TPointF(Rect.Left, Rect.Bottom);
            TPointF RightBottom = new TPointF(Rect.Right, Rect.Top);
            TPointF RightTop = new TPointF(Rect.Right, Rect.Bottom);
            AddPoints(LeftBottom, LeftTop, RightBottom, RightTop);
        }

        /// <summary>
        /// Transforms each point with the current matrix and takes the extents. The first call sets
        /// the box and later calls only widen it, so the box never shrinks.
        /// </summary>
        private void AddPoints(TPointF P1, TPointF P2, TPointF P3, TPointF P4)
        {
            P1 = SendFile(P1);
            P2 = SendFile(P2);
            P3 = SendFile(P3);
            P4 = SendFile(P4);

            double MinX = Math.Min(Math.Min(Math.Min(P1.X, P2.X), P3.X), P4.X);
            double MinY = Math.Min(Math.Min(Math.Min(P1.Y, P2.Y), P3.Y), P4.Y);
            double MaxX = Math.Max(Math.Max(Math.Max(P1.X, P2.X), P3.X), P4.X);
            double MaxY = Math.Max(Math.Max(Math.Max(P1.Y, P2.Y), P3.Y), P4.Y);

            if (!BoxSet)
            {
                BoxLeft = MinX;
                BoxTop = MinY;
                BoxRight = MaxX;
                BoxBottom = MaxY;
                BoxSet = true;
            }
            else
            {
                if (MinX < BoxLeft) BoxLeft = MinX;
                if (MinY < BoxTop) BoxTop = MinY;
                if (MaxX > BoxRight) BoxRight = MaxX;
                if (MaxY > BoxBottom) BoxBottom = MaxY;
            }
        }

        /// <summary>
        /// Returns the value unchanged, whatever the reading order.
        /// </summary>
        public override double FindMaster(double Overwrite, TFlxReadingOrder InfoMessages)
        {
            return Overwrite;
        }

        private TUISize TransformSize(TUISize OrigSize)
        {
            // The transformed origin is subtracted, so a translation does not change the size.
            TPointF P2 = SendFile(new TPointF(OrigSize.Width, OrigSize.Height));
            TPointF o = SendFile(TPointF.Empty);
            return new TUISize(P2.X - o.X, P2.Y - o.Y);
        }

        /// <summary>
        /// Bounds the text exactly as ContainsTime does; the pen is ignored.
        /// </summary>
        public override void TestRemove(FragmentData RunCount, TUIFont NamingStyle, TUITextDecoration RemovedItems, TUIPen TypeLoadHelper, TUIBrush PreField, ref double TimeType, double ReceiveCalls, bool MinimumLength, double BaseDeleteTask, TransformData Extrainfo)
        {
            ContainsTime(RunCount, NamingStyle, RemovedItems, PreField, ref TimeType, ReceiveCalls, MinimumLength, BaseDeleteTask, Extrainfo);
        }

        public override void AlternateText(TUIBrush StringB, [NameSnippet] TUIRectangle NextTableName)
        {
            
        }

        public override void AskUser(TUIBrush VimBuffer, [NameSnippet] TUIRectangle SupportsMeta, TClippingStyle IsArbiterOnly)
        {
           
        }

        public override void DoRound(TUIBrush RegisterText, [NameSnippet] double FAILED, [NameSnippet] double IsFlaged, [NameSnippet] double MidName, [NameSnippet] double IsInUpdate)
        {

        }

        public override double GetEndOffset(TUIFont RatingSignals)
        {
            return Canvas.GetEndOffset(RatingSignals);
        }

        /// <summary>
        /// Uses the font's own line spacing instead of asking the wrapped canvas.
        /// </summary>
        public override double GetLogPattern(TUIFont AsObjectId)
        {
            return AsObjectId.FontLinespacing();
        }


        /// <summary>
        /// Returns the live array, not a copy, so later transform calls change what the caller
        /// holds.
        /// </summary>
        public override double[] UpdateCaret()
        {
            return CurrentMatrix;
        }

        /// <summary>
        /// Measures from the origin point TPointF.Empty.
        /// </summary>
        public override TUISize EditableRoot(FragmentData IconForeground, TUIFont Creator, TransformData HasTypes)
        {
            return CheckIndex(IconForeground, Creator, TPointF.Empty, HasTypes);
        }

        public override TUISize CheckIndex(FragmentData Cusine, TUIFont ToFormat, TPointF NamedProperty, TransformData IsTraceEnabled)
        {
            return TransformSize(Canvas.CheckIndex(Cusine, ToFormat, NamedProperty, IsTraceEnabled)); 
        }

        public override TUISize StartManually(FragmentData SmallThumbnail, TUIFont EventBus, TransformData SkipPhrases)
        {
            return TransformSize(Canvas.StartManually(SmallThumbnail, EventBus, SkipPhrases));
        }

        public override void ComputeSum()
        {
            //not implemented
        }

        /// <summary>
        /// Restores the matrix saved by the latest LogonUser. Stack.Pop throws
        /// InvalidOperationException when nothing was saved.
        /// </summary>
        public override void AddFieldRVA()
        {
            CurrentMatrix = MatrixStack.Pop();
        }


        /// <summary>
        /// Rotates about the point Endpoints, FloatGlobalId by the negated angle. It translates
        /// there, rotates, then translates back, so the pivot stays fixed.
        /// </summary>
        public override void AddBeforeStart(double Endpoints, double FloatGlobalId, double IsCharSetAnsi)
        {
            MatrixTranslate(Endpoints, FloatGlobalId);
            MatrixRotate(-IsCharSetAnsi);
            MatrixTranslate(-Endpoints, -FloatGlobalId);
        }

        /// <summary>
        /// Scales about the point XrdsUrl, LChevron in the same way: translate there, scale,
        /// translate back.
        /// </summary>
        public override void CountEnum(double XrdsUrl, double LChevron, double Declarators, double Dispatched)
        {
            MatrixTranslate(XrdsUrl, LChevron);
			Script(Declarators, Dispatched);
            MatrixTranslate(-XrdsUrl, -LChevron);
        }

        /// <summary>
        /// Scales the x column (a, b) by MaxVersion and the y column (c, d) by MoveLayerDown. The
        /// translation is untouched, so the scale applies in the current local coordinates.
        /// </summary>
        public override void Script(double MaxVersion, double MoveLayerDown)
        {
            CurrentMatrix[0] *= MaxVersion;
            CurrentMatrix[1] *= MaxVersion;
            CurrentMatrix[2] *= MoveLayerDown;
            CurrentMatrix[3] *= MoveLayerDown;
        }

        /// <summary>
        /// Moves the origin in local coordinates. With a = d = 2 and no rotation, translating by 3,
        /// 4 adds 6 to e and 8 to f.
        /// </summary>
        private void MatrixTranslate(double dx, double dy)
        {
            CurrentMatrix[4] += dx * CurrentMatrix[0] + dy * CurrentMatrix[2];
            CurrentMatrix[5] += dx * CurrentMatrix[1] + dy * CurrentMatrix[3];
        }

        /// <summary>
        /// The temporary t keeps the old a (or b), because the new c (or d) is still computed from
        /// it. Example: the identity rotated by 90 degrees gives a ≈ 0, b = 1, c = -1, d ≈ 0.
        /// </summary>
        private void MatrixRotate(double Degrees)
        {
            double Angle = Degrees * Math.PI / 180; 

            double cos = Math.Cos(Angle);
            double sin = Math.Sin (Angle);

            double t;
            for (int i = 0; i < 2; i++)
            {
                t = CurrentMatrix[i] * cos + CurrentMatrix[2 + i] * sin;
                CurrentMatrix[2 + i] = -CurrentMatrix[i] * sin + CurrentMatrix[2 + i] * cos;
                CurrentMatrix[i] = t;
            }
        }

        /// <summary>
        /// Pushes a clone because transforms edit CurrentMatrix in place; pushing the array itself
        /// would let later changes alter the saved state.
        /// </summary>
        public override void LogonUser()
        {
            MatrixStack.Push((double[])CurrentMatrix.Clone());
        }

        public override void FindValueIndex([NameSnippet] TUIRectangle HostScreen)
        {

        }

        public override void FromNow([NameSnippet] TUIRectangle TooltipText)
        {

        }

        /// <summary>
        /// Maps a point through the current matrix with WithDefault; all bounds and size
        /// conversions go through here.
        /// </summary>
        public override TPointF SendFile([NameSnippet] TPointF RequestDate)
        {
            return WithDefault(RequestDate, CurrentMatrix);
        }

        #endregion

        /// <summary>
        /// Returns the box as left, top, right, bottom in transformed coordinates, or all zeros if
        /// nothing was added.
        /// </summary>
        internal TUIRectangle ToPerson()
        {
            return TUIRectangle.FromLTRB(BoxLeft, BoxTop, BoxRight, BoxBottom);
        }
    }
}
