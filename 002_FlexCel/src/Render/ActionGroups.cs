/*
 * Turns a shape's stored geometry into drawn outlines and fills, and works out the rectangle the
 * shape's text should use. IsCorlib sets up one scaled reference rectangle and one fresh Guid, and
 * every coordinate evaluation in the file receives those same two values. For each path,
 * UnsetPrimary asks ExecuteUndo for point lists. ExecuteUndo writes every segment as cubic Bezier
 * points: each line, arc and quadratic segment is turned into control points plus an end point.
 * UnsetPrimary then maps the lists into drawing space and fills and strokes them.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render 
{
	#region ActionGroups
	internal class ActionGroups: AddHtml
	{
		public ActionGroups( AlbumCase cellDataProvider, ExcelFile workbook, TShapeProperties captionMemento, ExecuteMethod itemProvider, TUIRectangle dStart, double rotation, TClippingStyle clippingStyle ):
			base( cellDataProvider,workbook,captionMemento,itemProvider,dStart,rotation,clippingStyle )
		{
		}
		internal TUIRectangle IsCorlib()
		{
			GetResult shp = this.StateBusy.ParseUseMaster;

			// The reference rectangle is Secondary with each side multiplied by 12700. Every
			// coordinate below is evaluated against this rectangle.
			TDrawingRelativeRect gNormR = new TDrawingRelativeRect(Secondary.Left * 12700, Secondary.Top * 12700, Secondary.Right * 12700, Secondary.Bottom * 12700);
			Guid gSeed = Guid.NewGuid();

			foreach (StartCore sr in shp.ChunkFile)
			{
				UnsetPrimary(shp, sr, gNormR, gSeed);				
			}

			// If Coeff is null there is no separate text rectangle, so the shape's own rectangle
			// is returned unchanged.
			if (shp.Coeff == null) return Secondary;

			// Left and right are evaluated with BackquotesWork and top and bottom with
			// BaseCtorCall, against the same rectangle and seed as the paths. EnableMenuItem then
			// adjusts the result.
			TUIRectangle bounds = TUIRectangle.FromLTRB(shp.Coeff.OperatorsUnary.BackquotesWork(gNormR, gSeed, 0), shp.Coeff.DoubleColon.BaseCtorCall(gNormR, gSeed, 0), shp.Coeff.GroupLocked.BackquotesWork(gNormR, gSeed, 0), shp.Coeff.StateFocused.BaseCtorCall(gNormR, gSeed, 0));
			EnableMenuItem(ref bounds, Secondary, this.StateBusy);
			return bounds;
		}

		private void UnsetPrimary(GetResult shp, StartCore sr, TDrawingRelativeRect gNormR, Guid gSeed)
		{
			List<List<TPointF>> gPoints = new List<List<TPointF>>();
			
			//Lines and Curves.
			bool gIsCurve = ExecuteUndo(sr, gPoints, gNormR, gSeed);

			using (TUIBrush gBrush = PopLast(false, sr.CbRange))
			{
				using (TUIPen gPen = ConvertArray())
				{
					// The pen is used only when sr.ConsumerKey is set, and the brush only when
					// CbRange is not UIntLiteral.InvokeBuilder. A null pen or brush is passed to
					// TestAccess in place of the skipped one.
					TUIPen gOutlinePen = (sr.ConsumerKey ? gPen : null);
					TUIBrush gFillB = (sr.CbRange != UIntLiteral.InvokeBuilder ? gBrush : null);

					foreach (List<TPointF> gPointList in gPoints)
					{
						TPointF[] gP = gPointList.ToArray();
						GetChild(ref gP, Secondary, this.StateBusy);					

						CompilerType.TestAccess(gOutlinePen, gFillB, gP, CntUsage);

						// The extra IsMaxima stroke is skipped whenever ExecuteUndo met a
						// close-figure command anywhere in this path.
						if (gOutlinePen != null && !gIsCurve)
						{
							StepOutCommand.IsMaxima(CompilerType, gPen, this.StateBusy, gP, CntUsage);
						}
					}
				}
			}
		}

		/// <summary>
		/// Every command except moveto extends gPointList. gPointList starts null, so those
		/// commands need a moveto before them. The result is true if any close-figure command was
		/// met.
		/// </summary>
		private static bool ExecuteUndo(StartCore shp, List<List<TPointF>> gPoints, TDrawingRelativeRect gNormR, Guid gSeed)
		{
			bool gCurveStart = false;
			List<TPointF> gPointList = null;

			foreach (ProductShort apc in shp.AccessDenied)
			{
				switch(apc.ShowHelpCmd)
				{
					case Sprite.NotOverridable://close figure
						// The last point is duplicated, the first point is added, and the first
						// point is duplicated again. This forms a cubic segment whose control
						// points sit on its ends, so the figure is closed with a straight edge.
						GetText(gPointList);
						gPointList.Add(gPointList[0]);
						GetText(gPointList);
						gCurveStart = true;
						break;

					case Sprite.Querystring: //moveto
						gPoints.Add(new List<TPointF>());
						gPointList = gPoints[gPoints.Count - 1];
						AppSettings moveto = (AppSettings)apc;
						gPointList.Add(new TPointF(moveto.ChunksCount.C0Table.BackquotesWork(gNormR, gSeed, shp.FAsyncEH), moveto.ChunksCount.HashVal.BaseCtorCall(gNormR, gSeed, shp.BlueChannel)));
						break;

					case Sprite.IgnoreCase: //lineto
						KnownLayer RelativeLineTo = (KnownLayer)apc;
						// A line is written as the cubic (last, last, new, new). For example, from
						// (0,0) to (5,5) this appends (0,0), (5,5), (5,5).
						GetText(gPointList);
						gPointList.Add(new TPointF(RelativeLineTo.Separators.C0Table.BackquotesWork(gNormR, gSeed, shp.FAsyncEH), RelativeLineTo.Separators.HashVal.BaseCtorCall(gNormR, gSeed, shp.BlueChannel)));
						GetText(gPointList);
						break;

					case Sprite.DeclaringType: //arcto
						AjaxError ah = (AjaxError)apc;
						TPointF pPt = gPointList[gPointList.Count - 1];

						double w = ah.Scheduler.ObtainLock(gNormR, gSeed, shp.FAsyncEH, gNormR.Width);
						double h = ah.Salt1.ObtainLock(gNormR, gSeed, shp.BlueChannel, gNormR.Height);

						double fromAngle = SetOnInsert(ah.TheRouteValues.BeginAbortCopy(0, gNormR, gSeed));
						double swAngle = SetOnInsert(ah.SqlDbType.BeginAbortCopy(0, gNormR, gSeed));
						double toAngle = fromAngle + swAngle;
						bool hasNeg = swAngle < 0;
						double minAngle = hasNeg ? toAngle : fromAngle;
						double maxAngle = hasNeg ? fromAngle : toAngle;
					
						// comp1 and real2 give the ellipse's polar radius at fromAngle. With w =
						// h, real2 equals w. The zero check stops a division by zero when both
						// radii are zero.
						double comp1 = Math.Sqrt(h * h * Math.Cos(fromAngle) * Math.Cos(fromAngle) + w * w * Math.Sin(fromAngle) * Math.Sin(fromAngle));
						double real2 = comp1 == 0 ? 0 : w * h / comp1;

						TPointF[] gArcPts = TPathPoint.AddRequired(pPt.X - real2 * Math.Cos(fromAngle), pPt.Y - real2 * Math.Sin(fromAngle), w, h, 0, minAngle, maxAngle);
						// For a negative sweep the points are computed from the smaller angle and
						// then reversed, so they still run from fromAngle. The first point is
						// skipped because the list already ends at the arc's start.
						if (hasNeg) Array.Reverse(gArcPts);
						for (int i = 1; i < gArcPts.Length; i++) gPointList.Add(gArcPts[i]);

						break;

					case Sprite.Change: //curveto
						Scenarios RelativeCurveTo = (Scenarios)apc;
						foreach (AccessorFn sub in RelativeCurveTo.LogEnabled)
						{
							gPointList.Add(new TPointF(sub.C0Table.BackquotesWork(gNormR, gSeed, shp.FAsyncEH), sub.HashVal.BaseCtorCall(gNormR, gSeed, shp.BlueChannel)));
						}
						break;

					case Sprite.KeySelector: //quadto
						ArrayCreation Quadraticby = (ArrayCreation)apc;
						TPointF[] gQPts = new TPointF[3];

						gQPts[0] = gPointList[gPointList.Count - 1];
						// LogEnabled[0] is the control point and LogEnabled[1] is the end point.
						for (int i = 0; i < 2; i++)
						{
							gQPts[i + 1] = new TPointF(Quadraticby.LogEnabled[i].C0Table.BackquotesWork(gNormR, gSeed, shp.FAsyncEH), Quadraticby.LogEnabled[i].HashVal.BaseCtorCall(gNormR, gSeed, shp.BlueChannel));
						}

						//we use (2/3)*ctrlpt+(1/3)*endpts as the middle control point.
						gPointList.Add(GetIndentLevel(TestMapInt32(gQPts[0], 1/3.0), TestMapInt32(gQPts[1], 2/3.0)));
						// This is the second cubic control point, P2/3 + 2Q/3. For example, with
						// P0 = (0,0), Q = (3,3) and P2 = (6,0), the points added are (2,2), (4,2),
						// (6,0).
						gPointList.Add(GetIndentLevel(TestMapInt32(gQPts[2], 1/3.0), TestMapInt32(gQPts[1], 2/3.0)));
						gPointList.Add(gQPts[2]);
						break;
				}
			}
			return gCurveStart;
		}

		/// <summary>
		/// Converts a value in 60000ths of a degree to radians. For example, 5400000 gives 90
		/// degrees, which is π/2.
		/// </summary>
		private static double SetOnInsert(double ChildNode)
		{
			return ChildNode/60000.0 * Math.PI/180.0;
		}

		private static TPointF GetIndentLevel(TPointF Minimum, TPointF FriendId)
		{
			return new TPointF(Minimum.X + FriendId.X, Minimum.Y + FriendId.Y);
		}

		private static TPointF TestMapInt32(TPointF HasMethods, double BytesCopied)
		{
			return new TPointF(HasMethods.X * BytesCopied, HasMethods.Y * BytesCopied);
		}

		/// <summary>
		/// Repeats the list's last point. The list must not be empty.
		/// </summary>
		private static void GetText(List<TPointF> Documentation)
		{
			Documentation.Add(Documentation[Documentation.Count - 1]);
		}
	}
	#endregion
}
