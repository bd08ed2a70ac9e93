/*
 * Draws a set of preset shapes (a cut-corner octagon, a pointed hexagon, a pentagon, a notched
 * cross, a cylinder, a 3D box, a bevel, a folded page, a face and a ring) into the rectangle
 * Coords, and returns the rectangle where the shape's text goes. Each drawing method reads its
 * size from the adjustValue shape option on a 21600-unit scale and builds vertex or Bezier arrays.
 * It hands those arrays to OnViewCreate, then draws them with the brush and pen from IsConvertible
 * and Unmap2 under the current Clipping style. Shaded faces use GetMonitorInfo or SplitLines,
 * which make lighter or darker solid brushes through Duplicate; the caller owns each such brush
 * and disposes it in finally. ShadowPass.Mode decides whether that shading is applied.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render;

internal partial class TShapeRenderer : TBaseObjectRenderer
{internal TUIRectangle WithCookie()
 {
  // The cut at each corner is adjustValue (default 6171) on a 21600 scale of the shorter side, so
  // both legs of every cut are equal. For a 200 by 100 box, adj = 6171 * 100 / 21600 ≈ 28.6. Above
  // 10800 the cuts on the short side would pass each other.
  double s = Math.Min(Coords.Width, Coords.Height);double adj = ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 6171) * s / 21600d;
  // Eight vertices run clockwise from the top edge, two per side, each set back adj from its
  // corner.
  TPointF[] points = new TPointF[8];points[0] = new TPointF(Coords.Left + adj, Coords.Top);
points[1] = new TPointF(Coords.Right - adj, Coords.Top);
points[2] = new TPointF(Coords.Right, Coords.Top + adj);points[3] = new TPointF(Coords.Right, Coords.Bottom - adj);
points[4] = new TPointF(Coords.Right - adj, Coords.Bottom);
points[5] = new TPointF(Coords.Left + adj, Coords.Bottom);
points[6] = new TPointF(Coords.Left, Coords.Bottom - adj);points[7] = new TPointF(Coords.Left, Coords.Top + adj);
// Each vertex array in these methods is passed by ref to OnViewCreate with Coords and
// ShapeProperties before drawing, so whatever it leaves in the array is what gets drawn.
OnViewCreate(ref points, Coords, ShapeProperties);
// The brush and pen are disposed by the using blocks as soon as drawing ends.
using (var brush = IsConvertible())using (var pen = Unmap2())
 {
  Canvas.DrawAndFillPolygon(pen, brush, points, Clipping);
 }
// The text area is inset adj/2 on every side. SelectCalendar receives it by ref and may change it
// before it is returned.
var textRect = new TUIRectangle(Coords.Left + adj/2, Coords.Top + adj/2, Coords.Width - adj, Coords.Height - adj);
SelectCalendar(ref textRect, Coords, ShapeProperties);
return textRect;}

internal TUIRectangle SmartFormat(long adjustValue)
 {
  // Here adj scales with Width only, and the caller supplies the default used when no adjustValue
  // is set. For example, a caller default of 5400 on a 120-wide box gives adj = 30.
  double adj = ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adjustValue) * Coords.Width / 21600d;
  // Six vertices: the top and bottom edges are set back adj from each side, and the left and right
  // points sit at half height, giving pointed ends.
  TPointF[] points = new TPointF[6];points[0] = new TPointF(Coords.Left + adj, Coords.Top);
points[1] = new TPointF(Coords.Right - adj, Coords.Top);points[2] = new TPointF(Coords.Right, Coords.Top + Coords.Height/2);
points[3] = new TPointF(Coords.Right - adj, Coords.Bottom);points[4] = new TPointF(Coords.Left + adj, Coords.Bottom);
points[5] = new TPointF(Coords.Left, Coords.Top + Coords.Height/2);
OnViewCreate(ref points, Coords, ShapeProperties);
using (var brush = IsConvertible())using (var pen = Unmap2())
 {
  Canvas.DrawAndFillPolygon(pen, brush, points, Clipping);
 }
var textRect = new TUIRectangle(Coords.Left + adj/2, Coords.Top + adj/2, Coords.Width - adj, Coords.Height - adj);
SelectCalendar(ref textRect, Coords, ShapeProperties);
return textRect;}

internal TUIRectangle WriteAsync()
 {
  // This shape uses fixed proportions with no adjustValue: the side vertices sit 3/8 of the height
  // down, and the bottom vertices sit 6/31 of the width in from each side.
  double dy1 = Coords.Height * 3/8;
double dx1 = Coords.Width * 6/31;
TPointF[] points = new TPointF[5];points[0] = new TPointF(Coords.Left + Coords.Width/2, Coords.Top);
points[1] = new TPointF(Coords.Right, Coords.Top + dy1);points[2] = new TPointF(Coords.Right - dx1, Coords.Bottom);
points[3] = new TPointF(Coords.Left + dx1, Coords.Bottom);points[4] = new TPointF(Coords.Left, Coords.Top + dy1);
OnViewCreate(ref points, Coords, ShapeProperties);
using (var brush = IsConvertible())using (var pen = Unmap2())
 {
  Canvas.DrawAndFillPolygon(pen, brush, points, Clipping);
 }

// The text box starts two thirds of dy1 down, which is a quarter of the height, and is narrowed by
// dx1 on both sides. For a 310 by 160 box, dx1 = dy1 = 60, giving a 190 by 120 box that starts 40
// down.
var textRect = new TUIRectangle(Coords.Left + dx1, Coords.Top + dy1 * 2/3, Coords.Width - 2 * dx1, Coords.Height - dy1 * 2/3);
SelectCalendar(ref textRect, Coords, ShapeProperties);
return textRect;}

internal TUIRectangle FindOneAs()
 {
  double s = Math.Min(Coords.Width, Coords.Height);
// The arm inset defaults to 5400, a quarter of the shorter side.
double adj = ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * s / 21600d;
// Twelve vertices trace the outline notch by notch, leaving out an adj-sized square at each
// corner.
TPointF[] points = new TPointF[12];points[0] = new TPointF(Coords.Left + adj, Coords.Top);
points[1] = new TPointF(Coords.Right - adj, Coords.Top);
points[2] = new TPointF(Coords.Right - adj, Coords.Top + adj);points[3] = new TPointF(Coords.Right, Coords.Top + adj);
points[4] = new TPointF(Coords.Right, Coords.Bottom - adj);points[5] = new TPointF(Coords.Right - adj, Coords.Bottom - adj);
points[6] = new TPointF(Coords.Right - adj, Coords.Bottom);points[7] = new TPointF(Coords.Left + adj, Coords.Bottom);
points[8] = new TPointF(Coords.Left + adj, Coords.Bottom - adj);points[9] = new TPointF(Coords.Left, Coords.Bottom - adj);
points[10] = new TPointF(Coords.Left, Coords.Top + adj);points[11] = new TPointF(Coords.Left + adj, Coords.Top + adj);
OnViewCreate(ref points, Coords, ShapeProperties);
using (var brush = IsConvertible())using (var pen = Unmap2())
 {
  Canvas.DrawAndFillPolygon(pen, brush, points, Clipping);
 }
// Text goes in the central square between the four notches.
var textRect = new TUIRectangle(Coords.Left + adj, Coords.Top + adj, Coords.Width - 2 * adj, Coords.Height - 2 * adj);
SelectCalendar(ref textRect, Coords, ShapeProperties);
return textRect;}

internal TUIRectangle ReadObjectId(Boolean withCookie)
 {
  // adj is the full height of the end ellipse and scales with Height only; the ellipse radii are
  // Width/2 and adj/2.
  double adj = ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * Coords.Height / 21600d;
// The index offsets show that each AddLineAndCorner fills six entries and each AddCorner fills
// three, so the 19 slots hold the start point plus side line, two quarter arcs, the other side
// line and two more quarter arcs.
TPointF[] points = new TPointF[19];points[0] = new TPointF(Coords.X, Coords.Bottom - adj/2);
BezierUtil.AddLineAndCorner(points, 1, Coords.Width/2, adj/2, 0, 0, -(Coords.Height - adj));
BezierUtil.AddCorner(points, 7, Coords.Width/2, adj/2, 1);BezierUtil.AddLineAndCorner(points, 10, Coords.Width/2, adj/2, 2, 0, Coords.Height - adj);
BezierUtil.AddCorner(points, 16, Coords.Width/2, adj/2, 3);OnViewCreate(ref points, Coords, ShapeProperties);
// points2 is the whole top ellipse: a start at the right edge plus four three-point quarter arcs.
TPointF[] points2 = new TPointF[13];
points2[0] = new TPointF(Coords.Right, Coords.Top + adj / 2);
BezierUtil.AddCorner(points2, 1, Coords.Width / 2, adj / 2, 2);
BezierUtil.AddCorner(points2, 4, Coords.Width / 2, adj / 2, 3);
BezierUtil.AddCorner(points2, 7, Coords.Width / 2, adj / 2, 0);
BezierUtil.AddCorner(points2, 10, Coords.Width / 2, adj / 2, 1);
OnViewCreate(ref points2, Coords, ShapeProperties);
using (var brush = IsConvertible())using (var pen = Unmap2())
 {
  // The body is filled first so that the top ellipse is painted over it.
  Canvas.DrawAndFillBeziers(pen, brush, points, true, Clipping);
  // With withCookie, the top ellipse gets its own brush from SaveAsync, which is disposed right
  // after use. Otherwise the ellipse is only outlined, and only when DateTimeTest returns true for
  // whether the body had a brush.
  if (withCookie)
  {
   using (var cookieBrush = SaveAsync(false, FlexCel.Core.CodeReader.NumRefires))
    Canvas.DrawAndFillBeziers(pen, cookieBrush, points2, true, Clipping);
  }
  else if (DateTimeTest(brush != null)) Canvas.DrawAndFillBeziers(pen, null, points2, true, Clipping);
 }

// The text area starts below the top ellipse and stops adj/2 short of the bottom: for height 100
// and adj 25, it is 62.5 high and starts 25 down.
var textRect = new TUIRectangle(Coords.Left, Coords.Top + adj, Coords.Width, Coords.Height - adj * 3/2);
SelectCalendar(ref textRect, Coords, ShapeProperties);
return textRect;}

internal static int Duplicate(int v, int color)
{
  // Any color value other than 2, 1, -1 and -2 leaves v as it is, apart from clamping.
  int res = v;
  switch (color)
  {
     // Levels 2 and 1 lighten and -1 and -2 darken. For v = 200: case 2 gives round(222.43) = 222,
     // case 1 gives ceil(210) = 210, case -1 gives round(160.73) = 161 and case -2 gives
     // round(119.88) = 120.
     case 2:res = (int)Math.Round(101.49 + v * .6047);   break;
    case 1:res = (int) Math.Ceiling(v + 50 - (v / 5d));  break;
    case -1:res = (int)Math.Round(.1113 + v * .8031);   break;
    case -2:res = (int)Math.Round(-.1184 + v * .6);     break;
  }
  // The result is clamped to 0..255; for example, case 2 with v = 255 gives round(255.69) = 256,
  // which becomes 255.
  if (res > 255) return 255;
  if (res < 0) return 0;
  return res;
}
      
 /// <summary>
 /// Same as GetMonitorInfo, but the TShadowMode argument is fixed to TShadowMode.Invariant.
 /// </summary>
 private static TUIBrush SplitLines(TUIBrush b, ref TUIBrush out2, int t1)
 {
  return GetMonitorInfo(b, ref out2, t1, TShadowMode.Invariant);
 }
 
 private static TUIBrush GetMonitorInfo(TUIBrush b, ref TUIBrush lineBrush, int c, TShadowMode mp)
 {
  // Any non-zero shadow mode returns b as is and leaves lineBrush untouched, so no shading happens
  // in that pass.
  if (mp != 0)
   return b;
   
  // Only solid brushes are shaded; other brush kinds are returned unchanged without setting
  // lineBrush.
  var s = b as TUISolidBrush;
  if (s != null)
  {
   var col = s.Color;   
   // Alpha is kept, and R, G and B each go through Duplicate with level c. The new brush is stored
   // in lineBrush because the caller owns it and must dispose it; the brush passed in is not
   // disposed here.
   lineBrush = TUISolidBrush.Create(TUIColor.FromArgb(col.A, Duplicate(col.R, c), Duplicate(col.G, c), Duplicate(col.B, c)));
   return lineBrush;
  }   
  return b;
 }

internal TUIRectangle TestSerialize2()
 {
  double s = Math.Min(Coords.Width, Coords.Height);
double adj = ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * s / 21600d;
// The front face is the box minus a strip adj deep along the top and right.
TPointF[] points = new TPointF[4];points[0] = new TPointF(Coords.Left, Coords.Top + adj);
points[1] = new TPointF(Coords.Right - adj, Coords.Top + adj);
points[2] = new TPointF(Coords.Right - adj, Coords.Bottom);points[3] = new TPointF(Coords.Left, Coords.Bottom);
OnViewCreate(ref points, Coords, ShapeProperties);
// The top face joins the front face's top edge to the outer top edge, slanted adj to the right;
// the right face below joins the front face's right edge to the outer right edge.
TPointF[] topPoints = new TPointF[4];topPoints[0] = new TPointF(Coords.Left, Coords.Top + adj);
topPoints[1] = new TPointF(Coords.Right - adj, Coords.Top + adj);topPoints[2] = new TPointF(Coords.Right, Coords.Top);
topPoints[3] = new TPointF(Coords.Left + adj, Coords.Top);OnViewCreate(ref topPoints, Coords, ShapeProperties);
TPointF[] rightPoints2 = new TPointF[4];rightPoints2[0] = new TPointF(Coords.Right - adj, Coords.Top + adj);
rightPoints2[1] = new TPointF(Coords.Right, Coords.Top);rightPoints2[2] = new TPointF(Coords.Right, Coords.Bottom - adj);
rightPoints2[3] = new TPointF(Coords.Right - adj, Coords.Bottom);
OnViewCreate(ref rightPoints2, Coords, ShapeProperties);using (var brush = IsConvertible()) using (var pen = Unmap2())
 {Canvas.DrawAndFillPolygon(pen, brush, points, Clipping);
// Each derived brush is held in an owner variable and disposed in finally, so it is released even
// if drawing throws. When the original brush comes back, the owner stays null and the using block
// keeps ownership.
TUIBrush topOwner = null;
try
 {
  // The top face uses level 1 (lighter) and the right face uses level -1 (darker), both gated on
  // ShadowPass.Mode.
  var linebrush = GetMonitorInfo(brush, ref topOwner, 1, ShadowPass.Mode);
  Canvas.DrawAndFillPolygon(pen, linebrush, topPoints, Clipping);
 }
finally
 {
  if (topOwner != null) topOwner.Dispose();
 }

TUIBrush rightOwner = null;
try
 {
  var linebrush = GetMonitorInfo(brush, ref rightOwner, -1, ShadowPass.Mode);
  Canvas.DrawAndFillPolygon(pen, linebrush, rightPoints2, Clipping);
 }
finally
 {
  if (rightOwner != null) rightOwner.Dispose();
 }
 }

var textRect = new TUIRectangle(Coords.Left, Coords.Top + adj, Coords.Width - adj, Coords.Height - adj);
SelectCalendar(ref textRect, Coords, ShapeProperties);
return textRect;}

internal TUIRectangle IsStaticClass()
 {
  double s = Math.Min(Coords.Width, Coords.Height);
// The bevel width defaults to 2700, an eighth of the shorter side.
double adj = ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 2700) * s / 21600d;
// Bevel faces are drawn only when the shadow mode is 0; any other mode draws just the outer
// rectangle with the original brush.
if (ShadowPass.Mode == 0)
 {
    // The inner face is inset adj on all sides; each of the four trapezoids after it joins one
    // inner edge to the matching outer edge.
    TPointF[] points = new TPointF[4];points[0] = new TPointF(Coords.Left + adj, Coords.Top + adj);
  points[1] = new TPointF(Coords.Right - adj, Coords.Top + adj);points[2] = new TPointF(Coords.Right - adj, Coords.Bottom - adj);
  points[3] = new TPointF(Coords.Left + adj, Coords.Bottom - adj);
  OnViewCreate(ref points, Coords, ShapeProperties);
  TPointF[] topPoints = new TPointF[4];
  topPoints[0] = new TPointF(Coords.Left, Coords.Top);topPoints[1] = new TPointF(Coords.Right, Coords.Top);
  topPoints[2] = new TPointF(Coords.Right - adj, Coords.Top + adj);topPoints[3] = new TPointF(Coords.Left + adj, Coords.Top + adj);
  OnViewCreate(ref topPoints, Coords, ShapeProperties);
  TPointF[] rightPoints = new TPointF[4];rightPoints[0] = new TPointF(Coords.Right, Coords.Top);
  rightPoints[1] = new TPointF(Coords.Right, Coords.Bottom);
  rightPoints[2] = new TPointF(Coords.Right - adj, Coords.Bottom - adj);rightPoints[3] = new TPointF(Coords.Right - adj, Coords.Top + adj);
  OnViewCreate(ref rightPoints, Coords, ShapeProperties);
  TPointF[] bottomPoints = new TPointF[4];
  bottomPoints[0] = new TPointF(Coords.Right, Coords.Bottom);bottomPoints[1] = new TPointF(Coords.Left, Coords.Bottom);
  bottomPoints[2] = new TPointF(Coords.Left + adj, Coords.Bottom - adj);bottomPoints[3] = new TPointF(Coords.Right - adj, Coords.Bottom - adj);
  OnViewCreate(ref bottomPoints, Coords, ShapeProperties);
  TPointF[] leftPoints = new TPointF[4];leftPoints[0] = new TPointF(Coords.Left, Coords.Bottom);
  leftPoints[1] = new TPointF(Coords.Left, Coords.Top);leftPoints[2] = new TPointF(Coords.Left + adj, Coords.Top + adj);
  leftPoints[3] = new TPointF(Coords.Left + adj, Coords.Bottom - adj);
  OnViewCreate(ref leftPoints, Coords, ShapeProperties);
  using (var brush = IsConvertible()) using (var pen = Unmap2())
   {Canvas.DrawAndFillPolygon(pen, brush, points, Clipping);
  TUIBrush topOwner = null;
  try
   {
    // Shading levels per edge are top 1, right -2, bottom -1 and left 2. Top and right pass
    // ShadowPass.Mode, which is 0 in this branch, while bottom and left go through SplitLines with
    // TShadowMode.Invariant.
    var linebrush = GetMonitorInfo(brush, ref topOwner, 1, ShadowPass.Mode);
    Canvas.DrawAndFillPolygon(pen, linebrush, topPoints, Clipping);
   }
  finally
   {
    if (topOwner != null) topOwner.Dispose();
   }

  TUIBrush rightOwner = null;
  try
   {
    var linebrush = GetMonitorInfo(brush, ref rightOwner, -2, ShadowPass.Mode);
    Canvas.DrawAndFillPolygon(pen, linebrush, rightPoints, Clipping);
   }
  finally
   {
    if (rightOwner != null) rightOwner.Dispose();
   }
  
  TUIBrush bottomOwner = null;
  try
   {
    var linebrush = SplitLines(brush, ref bottomOwner, -1);
    Canvas.DrawAndFillPolygon(pen, linebrush, bottomPoints, Clipping);
   }
  finally
   {
    if (bottomOwner != null) bottomOwner.Dispose();
   }

  TUIBrush leftOwner = null;
  try
   {
    var linebrush = SplitLines(brush, ref leftOwner, 2);
    Canvas.DrawAndFillPolygon(pen, linebrush, leftPoints, Clipping);
   }
  finally
   {
    if (leftOwner != null) leftOwner.Dispose();
   }
  }
 }
else
 {
TPointF[] extPoints = new TPointF[4];
extPoints[0] = new TPointF(Coords.Left, Coords.Top);
extPoints[1] = new TPointF(Coords.Right, Coords.Top);extPoints[2] = new TPointF(Coords.Right, Coords.Bottom);
extPoints[3] = new TPointF(Coords.Left, Coords.Bottom);
using (var brush = IsConvertible())using (var pen = Unmap2())
 {
  Canvas.DrawAndFillPolygon(pen, brush, extPoints, Clipping);
 }
 }
 
// The text area is the inner face in both branches.
var textRect = new TUIRectangle(Coords.Left + adj, Coords.Top + adj, Coords.Width - 2 * adj, Coords.Height - 2 * adj);
SelectCalendar(ref textRect, Coords, ShapeProperties);
return textRect;}

internal TUIRectangle FindWord3()
 {
  // The fold size is a fraction of each side: the default 18900 gives 1 - 18900/21600 = 0.125, so
  // a 160 by 80 box folds 20 by 10.
  double divAdj = 1 - ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 18900) / 21600d;
double adjX = divAdj * Coords.Width;double adjY = divAdj * Coords.Height;
// The page outline has five vertices, with the bottom-right corner cut from (Right, Bottom - adjY)
// to (Right - adjX, Bottom).
TPointF[] points = new TPointF[5];points[0] = new TPointF(Coords.Left, Coords.Top);
points[1] = new TPointF(Coords.Right, Coords.Top);points[2] = new TPointF(Coords.Right, Coords.Bottom - adjY);
points[3] = new TPointF(Coords.Right - adjX, Coords.Bottom);points[4] = new TPointF(Coords.Left, Coords.Bottom);
OnViewCreate(ref points, Coords, ShapeProperties);
// The fold is a Bezier path: a start point and two three-point segments. Because shine[4] copies
// shine[3] and shine[6] copies shine[5], the second segment's control points sit on its ends and
// it draws as a straight line to the cut corner.
TPointF[] shine = new TPointF[7];shine[0] = new TPointF(Coords.Right, Coords.Bottom - adjY);
shine[1] = new TPointF(Coords.Right - adjX*2/4, Coords.Bottom - adjY*3/4);
shine[2] = new TPointF(Coords.Right - adjX*3/4, Coords.Bottom - adjY*7/8);shine[3] = new TPointF(Coords.Right - adjX*3/4, Coords.Bottom - adjY);
shine[4] = shine[3];shine[5] = new TPointF(Coords.Right - adjX, Coords.Bottom);
shine[6] = shine[5];OnViewCreate(ref shine, Coords, ShapeProperties);
using (var brush = IsConvertible())using (var pen = Unmap2())
 {
  Canvas.DrawAndFillPolygon(pen, brush, points, Clipping);
  // The fold is drawn only when DateTimeTest returns true, using the -1 darkened brush, which is
  // disposed in finally.
  if (DateTimeTest(brush != null))
   {TUIBrush linebrushOwner = null;
   try
    {
     var linebrush = SplitLines(brush, ref linebrushOwner, -1);
     Canvas.DrawAndFillBeziers(pen, linebrush, shine, true, Clipping);
    }
   finally
    {
     if (linebrushOwner != null) linebrushOwner.Dispose();
    }
  }
 }

var textRect = new TUIRectangle(Coords.Left, Coords.Top, Coords.Width, Coords.Height - adjY);
SelectCalendar(ref textRect, Coords, ShapeProperties);
return textRect;}

internal TUIRectangle GetPoints2()
 {
  // adj is centred on 16500 and scaled to the height by 1/10000. The default 17400 gives 0.09 *
  // Height, and any value below 16500 makes adj negative.
  double adj = (ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 17400) - 16500)/10000d*Coords.Height;
var halfX = Coords.Width/2;var halfY = Coords.Height/2;
// GetOval is called here with a top-left corner and the half sizes as radii, so the outer oval
// fills the box.
TPointF[] points = BezierUtil.GetOval(Coords.X, Coords.Y, halfX, halfY);
// Each small oval has radii 2/17 of the outer oval's radii.
double x1 = halfX*2/17; double y1 = halfY*2/17;
TPointF[] points2 = BezierUtil.GetOval(Coords.X + Coords.Width * 0.2903225806451613, Coords.Y + Coords.Height * 0.29411764705882354, x1, y1);
TPointF[] points2b = new TPointF[points2.Length];
// The second small oval mirrors the first across the vertical centre line: x becomes Left + Right
// - x, so with Left 0 and Right 100, a point at 30 maps to 70.
for (int i = 0; i < points2.Length; i++) points2b[i] = new TPointF(Coords.Left + Coords.Right - points2[i].X, points2[i].Y);
OnViewCreate(ref points2, Coords, ShapeProperties);OnViewCreate(ref points2b, Coords, ShapeProperties);
double shineY = Coords.Width/4;
// The sign of adj picks the side the curve starts on, a quarter width in from the left or right,
// and which pair of corners AddCorner builds; the curve depth is |adj|.
double chordX = adj < 0 ? Coords.Left + shineY : Coords.Right - shineY;
TPointF[] shine = new TPointF[7];shine[0] = new TPointF(chordX, Coords.Top + Coords.Height*3/4);
int cp1 = adj < 0 ? 0 : 2;int cp2 = adj < 0 ? 1 : 3;
BezierUtil.AddCorner(shine, 1, Coords.Width/2 - shineY, Math.Abs(adj), cp1);
BezierUtil.AddCorner(shine, 4, Coords.Width/2 - shineY, Math.Abs(adj), cp2);
// Copying the end points onto their neighbouring control points flattens the curve's tangents at
// both ends.
shine[1]   = shine[0];shine[shine.Length - 2] = shine[shine.Length - 1];
OnViewCreate(ref shine, Coords, ShapeProperties);using (var brush = IsConvertible())using (var pen = Unmap2())
 {
  // The outer oval is filled first. When DateTimeTest returns true, the curve is stroked open with
  // no brush, and both small ovals share one -1 darkened brush that is disposed in finally.
  Canvas.DrawAndFillBeziers(pen, brush, points, true, Clipping);
  if (DateTimeTest(brush != null))
   {
    Canvas.DrawAndFillBeziers(pen, null, shine, false, Clipping);
    TUIBrush linebrushOwner = null;
    try
    {
     var linebrush = SplitLines(brush, ref linebrushOwner, -1);
     Canvas.DrawAndFillBeziers(pen, linebrush, points2, true, Clipping);
     Canvas.DrawAndFillBeziers(pen, linebrush, points2b, true, Clipping);
    }
    finally
    {
     if (linebrushOwner != null) linebrushOwner.Dispose();
    }
  }
 }
// The text box is inset a sixth of the width and of the height on each side, and it is returned
// without passing through SelectCalendar.
return new TUIRectangle(Coords.X + halfX/3, Coords.Y + halfY/3, Coords.Width - halfX*2/3, Coords.Height - halfY*2/3);}

internal TUIRectangle GetCodePage()
 {var hx = Coords.Width/2;var hy = Coords.Height/2;
// The hole radii are (0.5 - adjustValue/21600) of the sizes. The default 5400 gives 0.25, a hole
// half as wide and high as the ring and centred in it.
double divAdj = 0.5 - ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) / 21600d;
double adjX = (divAdj) * Coords.Width;
double adjY = (divAdj) * Coords.Height;
TPointF[] points = BezierUtil.GetOval(Coords.X, Coords.Y, hx, hy);
TPointF[] points2 = BezierUtil.GetOval(Coords.X + hx - adjX, Coords.Y + hy - adjY, adjX, adjY);

using (var brush = IsConvertible())using (var pen = Unmap2())
 {
 switch(Clipping)
 {
  // When an include clip is being built, the outer oval is added and the inner one is then
  // excluded, leaving a ring-shaped region.
  case TClippingStyle.Include: 
   Canvas.DrawAndFillBeziers(pen, brush, points, true, Clipping);
   Canvas.DrawAndFillBeziers(pen, brush, points2, true, TClippingStyle.Exclude);
   break;
   
  case TClippingStyle.Exclude:    
   break;
   
  // For plain drawing, the hole is excluded before the outer oval is filled so that the fill skips
  // it. SaveState and RestoreState in try/finally drop that exclusion even if drawing fails, and
  // only afterwards is the hole outlined with no brush so that its edge shows.
  default:Canvas.SaveState();
   try
   {
    Canvas.DrawAndFillBeziers(pen, brush, points2, true, TClippingStyle.Exclude);
    Canvas.DrawAndFillBeziers(pen, brush, points, true, Clipping);
   }
   finally
   {
    Canvas.RestoreState();
   }
   Canvas.DrawAndFillBeziers(pen, null, points2, true, Clipping);
   break;
 }
 }
 
// As with the face shape, the text box is inset a sixth of each size per side and is not passed
// through SelectCalendar.
return new TUIRectangle(Coords.X + hx/3, Coords.Y + hy/3, Coords.Width - hx*2/3, Coords.Height - hy*2/3);}
}
