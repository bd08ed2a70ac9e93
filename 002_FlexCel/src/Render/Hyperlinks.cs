/*
 * Renders a shape from its custom geometry paths, and draws a shape's text stretched to fill its
 * bounds. UserData walks each path's commands and turns them into point lists. Lines, closes and
 * quadratic curves each add three points to a list. DrawPath then fills and outlines each list as
 * a polygon. GetPercentile also evaluates an optional text rectangle from the same geometry.
 * Subscription reads the shape's text and font options, splits the text into lines, measures them,
 * scales them to the shape bounds and draws each line centred.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;



namespace FlexCel.Render
{
    /// <summary>
    /// Draws a shape defined by custom geometry paths.
    /// </summary>
    internal class UserData: QueryScript
	{
		/// <summary>
		/// Creates a UserData.
		/// </summary>
		/// <param name="app">Owner object.</param>
		/// <param name="positives">XlsFile.</param>
		/// <param name="data">ShapePorperties.</param>
		/// <param name="child">Current printer.</param>
		/// <param name="shapeBounds">Shape rectangle.</param>
		/// <param name="zoom">Zoom factor.</param>
		/// <param name="antiAliasGraphics">Clipping style.</param>
		public UserData(Something app, ExcelFile positives, TShapeProperties data, JsonProcessor child, TUIRectangle shapeBounds, double zoom, TClippingStyle antiAliasGraphics)
            : base(app, positives, data, child, shapeBounds, zoom, antiAliasGraphics)
		{
		}

        /// <summary>
        /// Draws every path of the geometry, then returns the rectangle evaluated from CatchScope
        /// when the geometry has one, or the unchanged NextTask bounds otherwise.
        /// </summary>
        internal TUIRectangle GetPercentile()
        {
     
            var view = XamlNamespace.ErrorStream;
            // The shape bounds with each coordinate multiplied by 12700; every guide value in this
            // call is evaluated against this rectangle.
            var def = new TDrawingRelativeRect(NextTask.Left*12700, NextTask.Top*12700, NextTask.Right*12700, NextTask.Bottom*12700);
            // One Guid is created per call and passed to every evaluation below, so all paths and
            // the text rectangle share the same session value.
            Guid session = Guid.NewGuid();
                    
            foreach (DestObject texHyperlink in view.CompletionList)
            	DrawPath(view, texHyperlink, def, session);
                    
            if (view.CatchScope != null)
            {
                // Left and right use EqualsNullSafe and top and bottom use ToFullUrl, the same X/Y
                // split used for path points; CreateILAst then maps the result using NextTask.
                TUIRectangle ret = TUIRectangle.FromLTRB(
                    view.CatchScope.MemberName.EqualsNullSafe(def, session, 0),
                    view.CatchScope.InlineString.ToFullUrl(def, session, 0),
                    view.CatchScope.Handler.EqualsNullSafe(def, session, 0),
					view.CatchScope.WasDragged.ToFullUrl(def, session, 0));
                	CreateILAst(ref ret, NextTask, XamlNamespace);
                return ret;
            }
            return NextTask;
        }
      

        /// <summary>
        /// Builds the point lists of one path and draws each sublist as a separate polygon with the
        /// same pen and brush; both are disposed after the loop.
        /// </summary>
        private void DrawPath(ViewModel4 output, DestObject texHyperlink, TDrawingRelativeRect currRect, Guid session)
        {
			List<List<TPointF>> polyPoints = new List<List<TPointF>>();
            bool noFill = Create2(texHyperlink, polyPoints, currRect, session);

			using (TUIBrush brush = GdkColorAlpha(false, texHyperlink.ChildNodes))
			using (TUIPen pen = Entity())
			{	

				// The outline is drawn only when the path's REGION flag is set, and no fill brush
				// is used when ChildNodes equals LambdaMethod.BufferIndex.
				TUIPen drawPen = texHyperlink.REGION ? pen : null;
				TUIBrush fillBrush = texHyperlink.ChildNodes != LambdaMethod.BufferIndex? brush : null;

				foreach (List<TPointF> points in polyPoints)
				{
					TPointF[] p = points.ToArray();
					// WriteChars rewrites the points in place, using NextTask and XamlNamespace,
					// before they are drawn.
					WriteChars(ref p, NextTask, XamlNamespace);

					DefaultExpr.WhenOther(drawPen, fillBrush, p, ClaimedXri);
                
					// The second stroke through SetMaxSize happens only when there is a pen and
					// Create2 met no close command.
					if (drawPen != null && !noFill) MvxVerbs.SetMaxSize(DefaultExpr, pen, XamlNamespace, p, ClaimedXri);
				}
			}	
        }

        /// <summary>
        /// Converts the commands of texHyperlink into point lists in ret, one sublist per Errors
        /// command, and returns true if any HorzPadding command closed a figure. X values use
        /// EqualsNullSafe with PocoProperty, Y values use ToFullUrl with EventNumber.
        /// </summary>
        private static bool Create2(DestObject texHyperlink, List<List<TPointF>> ret, TDrawingRelativeRect currRect, Guid session)
        {
            bool noFill = false;
            // Stays null until the first Errors command, so every other command relies on one
            // having come before it.
            List<TPointF> polyPoints = null;

            foreach (TypeReference tex in texHyperlink.TableNotFound)
            {
                switch (tex.DarkResource)
                {
                        // Closes the figure with a straight segment back to the sublist's first
                        // point, written as three points: last point, first point, first point.
                        case PropertySig.HorzPadding:
                            CreateCommand(polyPoints);
                            polyPoints.Add(polyPoints[0]);
                            CreateCommand(polyPoints);

                            noFill = true;
                            break;
                        case PropertySig.Errors:
                            // Starts a new figure: a fresh sublist whose only point is the
                            // command's point.
                            ret.Add(new List<TPointF>());
                            polyPoints = ret[ret.Count-1];
                            ExitProcessor l = (ExitProcessor)tex;

                            polyPoints.Add(new TPointF(l.Insert.Always.EqualsNullSafe(currRect,session,texHyperlink.PocoProperty), l.Insert.AssemblyTask.ToFullUrl(currRect,session,texHyperlink.EventNumber)));
                            break;
                        case PropertySig.Fragments:
                            AccountCreated a = (AccountCreated)tex;

                            // A straight line becomes three points (previous point, target,
                            // target), the same three-point form the close and quadratic cases
                            // use.
                            CreateCommand(polyPoints);
                            polyPoints.Add(new TPointF(a.ResourceUrlBox.Always.EqualsNullSafe(currRect,session,texHyperlink.PocoProperty), a.ResourceUrlBox.AssemblyTask.ToFullUrl(currRect,session,texHyperlink.EventNumber)));
                            CreateCommand(polyPoints);
                            break;
                        case PropertySig.MultiThread:
                            Function m = (Function)tex;
                            TPointF last = polyPoints[polyPoints.Count - 1];

                            // The two radii are evaluated with the shape width and height as extra
                            // arguments.
                            double bextRA = m.Deleted.CanReadMore(currRect, session, texHyperlink.PocoProperty, currRect.Width);
                            double bextRB = m.DataStore.CanReadMore(currRect, session, texHyperlink.EventNumber, currRect.Height);

                            // Angles are given in 60000ths of a degree and converted to radians by
                            // Alternating.
                            double bextStartAngle = Alternating(m.Declare.EmptyValueTest(0, currRect, session));
                            double bextSwingAngle = Alternating(m.CallvirtSetter.EmptyValueTest(0, currRect, session));

                            double bextAbsSwingAngle = bextStartAngle + bextSwingAngle;

                            // A negative swing runs the arc the other way; start and end are then
                            // swapped so OnNewLine gets the smaller angle first, and the points
                            // are reversed afterwards.
                            bool isCounterClockWise = bextSwingAngle < 0;

                            double bext3dStartAngle = isCounterClockWise? bextAbsSwingAngle: bextStartAngle;
                            double bext3dEndAngle = isCounterClockWise? bextStartAngle: bextAbsSwingAngle;

                            // Radius of the ellipse at the start angle, r = RA*RB / sqrt(RB²cos² +
                            // RA²sin²); the centre is placed r back along that angle from the
                            // current point so the arc begins there. Example: RA = RB = 100 gives
                            // r = 100 at any angle. A zero denominator yields r = 0 instead of a
                            // division by zero.
                            double ibext3dResRA = Math.Sqrt(bextRB * bextRB * Math.Cos(bextStartAngle) * Math.Cos(bextStartAngle) + bextRA * bextRA * Math.Sin(bextStartAngle) * Math.Sin(bextStartAngle));
                            double dibext3dResRA = ibext3dResRA <=0? 0: (bextRA * bextRB) / ibext3dResRA;
                            TPointF[] arc = ResourceBuffer.OnNewLine(last.X - dibext3dResRA * Math.Cos(bextStartAngle), last.Y - dibext3dResRA * Math.Sin(bextStartAngle), bextRA, bextRB, 0, bext3dStartAngle, bext3dEndAngle);

                            if (isCounterClockWise) Array.Reverse(arc);

                            // The first arc point lies on the current point, because the centre
                            // was chosen that way, so it is skipped.
                            for (int i = 1; i < arc.Length; i++)
                                polyPoints.Add(arc[i]);

                            break;
                        case PropertySig.Shards:
                            WriteDelete w = (WriteDelete)tex;
                            // Points are appended as given, with no duplication.
                            foreach (PatternMatcher point in w.SysInfo)
                            polyPoints.Add(new TPointF(point.Always.EqualsNullSafe(currRect,session,texHyperlink.PocoProperty), point.AssemblyTask.ToFullUrl(currRect,session,texHyperlink.EventNumber)));
                            break;
                        case PropertySig.ImportedTypes:
                            HeapNode d = (HeapNode)tex;                        
                            // Quadratic to cubic conversion: with start P0, control P1 and end P2,
                            // the cubic controls are P0/3 + 2P1/3 and P2/3 + 2P1/3. Example: P0 =
                            // (0,0), P1 = (3,3), P2 = (6,0) gives (2,2) and (4,2).
                            TPointF[] controlPoints = new TPointF[3];
                            controlPoints[0] = polyPoints[polyPoints.Count - 1];
                            for (int i = 0; i < 2; i++) controlPoints[i + 1] = new TPointF(d.SysInfo[i].Always.EqualsNullSafe(currRect,session,texHyperlink.PocoProperty), d.SysInfo[i].AssemblyTask.ToFullUrl(currRect,session,texHyperlink.EventNumber));

                            polyPoints.Add(KillCursor(ParseAstType(controlPoints[0], 0.3333333333333333), ParseAstType(controlPoints[1], 0.6666666666666666)));
                            polyPoints.Add(KillCursor(ParseAstType(controlPoints[2], 0.3333333333333333), ParseAstType(controlPoints[1], 0.6666666666666666)));
                            polyPoints.Add(controlPoints[2]);

                            break;
                    }
                }
            return noFill;
        }

        private static double Alternating(double StartColor)
        {
            // Converts 60000ths of a degree to radians; 5400000 gives 90 degrees, about 1.5708.
            return StartColor / 60000.0 * Math.PI / 180;
        }

        private static TPointF KillCursor(TPointF RemotePath, TPointF Initializer)
        {
            // Point addition, used with ParseAstType to build the weighted sums of the quadratic
            // conversion.
            return new TPointF(RemotePath.X + Initializer.X, RemotePath.Y + Initializer.Y);
        }

        private static TPointF ParseAstType(TPointF IsResuming, double RegisterText)
        {
            return new TPointF(IsResuming.X * RegisterText, IsResuming.Y * RegisterText);
        }

        private static void CreateCommand(List<TPointF> Unlucky)
        {
            // Repeats the last point; the list must not be empty.
            Unlucky.Add(Unlucky[Unlucky.Count-1]);
        }
    }
	


    /// <summary>
    /// Creates a ShapeText with the parameters passed as parameters.
    /// </summary>
    internal class Subscription: QueryScript
	{
		/// <summary>
		/// Creates a ShapeText.
		/// </summary>
		/// <param name="app">Owner object.</param>
		/// <param name="positives">XlsFile.</param>
		/// <param name="data">ShapePorperties.</param>
		/// <param name="child">Current printer.</param>
		/// <param name="shapeBounds">Shape rectangle.</param>
		/// <param name="zoom">Zoom factor.</param>
		/// <param name="antiAliasGraphics">Clipping style.</param>
		public Subscription(Something app, ExcelFile positives, TShapeProperties data, JsonProcessor child, TUIRectangle shapeBounds, double zoom, TClippingStyle antiAliasGraphics)
            : base(app, positives, data, child, shapeBounds, zoom, antiAliasGraphics)
		{
		}

        /// <summary>
        /// Returns the Unicode text option, else the RTF one, else an empty string, so the result
        /// is never null.
        /// </summary>
        internal static string GetBlob(TShapeProperties BaseUri)
        {
            if (BaseUri.ShapeOptions == null)
                return string.Empty;

            //it can be UNICODE o rtf.
            string text = BaseUri.ShapeOptions.AsUnicodeString(TShapeOption.gtextUNICODE, null);
            if (text != null)
                return text;

            text = BaseUri.ShapeOptions.AsUnicodeString(TShapeOption.gtextRTF, null);
            if (text != null)
                return text;

            return string.Empty;
        }

        /// <summary>
        /// Arial 10 when the shape has no options; otherwise gtextSize (default 36) and gtextFont
        /// (default Arial), with Bold and Italic read from two flags of gtextFStrikethrough
        /// selected by 5 and 4.
        /// </summary>
        internal static TUIFont StaleQueries(TShapeProperties NLogDir)
        {
            if (NLogDir.ShapeOptions == null)
                return TUIFont.Create("Arial",10.0);

                Double size = NLogDir.ShapeOptions.As1616(TShapeOption.gtextSize, 36);
                string font = NLogDir.ShapeOptions.AsUnicodeString(TShapeOption.gtextFont, "Arial");
                TUIFontStyle style = TUIFontStyle.Regular;
                if (NLogDir.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 5)) style |= TUIFontStyle.Bold;
                if (NLogDir.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 4)) style |= TUIFontStyle.Italic;

                return ExcelFont.CreateFont(font, size, style);
        }

        /// <summary>
        /// Draws the shape text stretched to fill NextTask: the lines are measured, their combined
        /// size is scaled to the bounds, and each line is centred horizontally.
        /// </summary>
        internal void SetSize()
        {
            string versionStr = GetBlob(XamlNamespace);
            if (versionStr == null)
                return;

            //Maybe it allows higher lines, but it is utterly undocumented
            versionStr = versionStr.Replace("\n", string.Empty);
            string[] names = versionStr.Split('\r');

            if (names == null || names.Length <=0)
                return;

            // A trailing carriage return leaves an empty last piece that is not counted;
            // "AB\rCD\r" splits into three pieces but gives two lines.
            int numLines = names[names.Length - 1].Length == 0? names.Length - 1: names.Length;
            if (numLines <= 0)
                return;

            using(TUIFont font = StaleQueries(XamlNamespace))
            using(TUIPen pen = Entity())
            {
                // Test2793 is paired with BeginingOfLine in the finally block, so BeginingOfLine
                // runs after the scaling set by RollbackTo on every exit, including the early
                // return.
                DefaultExpr.Test2793();
                try
                {
                    double lh = DefaultExpr.InsertRow(font);
                    TUISize[] wAndh = new TUISize[numLines];

                    wAndh[0] = DefaultExpr.RenderRect(names[0], font);
                    // Only the first line loses lh, because drawing starts at lY = lh below; the
                    // other heights are summed as measured.
                    wAndh[0].Height -= lh;

                    TUISize res = wAndh[0];

                    for (int i = 1; i < numLines; i++)
                    {
                        wAndh[i] = DefaultExpr.RenderRect(names[i], font);

                        if (wAndh[i].Width > res.Width)
                            res.Width = wAndh[i].Width;

                        res.Height += wAndh[i].Height;
                    }

                    //If no text, it will not show.
                    if (res.Width <= 0 || res.Height <= 0 || NextTask.Width <= 0 || NextTask.Height <= 0)
                        return;

                    // Separate X and Y factors stretch the text to the bounds. Text of 100x25 in a
                    // 200x50 shape gives factors of 2 and 2. Positions below are divided by these
                    // factors because drawing happens in the scaled space.
                    double zoomX = NextTask.Width / res.Width;
                    double zoomY = NextTask.Height / res.Height;

                    DefaultExpr.RollbackTo(zoomX, zoomY);

                    using (TUIBrush shadow = QueryScript.PutAsString(DefaultExpr, AndHasValue, new TUIRectangle(NextTask.Left / zoomX, NextTask.Top / zoomY, res.Width, res.Height), XamlNamespace, Readonly, PInvokes, false, LambdaMethod.Redundancies))
                    {
                        double lY = lh;
                        for (int i = 0; i < numLines; i++)
                        {
                            // lY is advanced before drawing, so each line is placed at the bottom
                            // of its own height.
                            lY += wAndh[i].Height;
                            double lX = (res.Width - wAndh[i].Width) / 2f;

                            DefaultExpr.OnInlineType(names[i], font, pen, shadow, NextTask.Left / zoomX + lX, NextTask.Top / zoomY + lY);
                        }
                    }
                }
                finally
                {
                    DefaultExpr.BeginingOfLine();
                }
            }
        }
	}
}
