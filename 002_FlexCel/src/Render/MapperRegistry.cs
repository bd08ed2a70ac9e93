using System;
using System.Data;
using System.Collections.Generic;
using FlexCel.Core;
using System.Xml;
using System.IO;
using System.Text;
using System.Collections;

namespace FlexCel.Render
{
	internal class MapperRegistry
	{
		#region Private Fields

		/// <summary>
		/// Workbook used for theme fonts, rich text and object lookup. The IEmbeddedObjects passed
		/// to the drawing methods is a separate value and can be a chart.
		/// </summary>
		private ExcelFile Workbook;
		/// <summary>
		/// Receives every drawing call, transform and grouping call made here. One instance is
		/// shared through the whole recursion into group children and charts.
		/// </summary>
		private EmittedLinkTo DestProcessor;
		private OtherSource EnvHelper;
		/// <summary>
		/// Scale factor that multiplies shadow offsets in GetFilenameFor and is handed to every
		/// shape and text drawer.
		/// </summary>
		private double Zoom;
		/// <summary>
		/// Read in BaseCtorCall: the Images flag suppresses every shape, and the Hyperlynks flag
		/// stops links being written.
		/// </summary>
		private THidePrintObjects HidePrintObjects;
		private bool MeasureCharacters;
		/// <summary>
		/// Turns a cell range plus an anchor into a rectangle in CalcAnchorRect, and is also handed
		/// to the control and text drawers.
		/// </summary>
		private TChartStyleElement CellMapper;

		#endregion Private Fields 

		#region Constructors

		/// <summary>
		/// Only stores its arguments; nothing is drawn until BaseCtorCall runs.
		/// </summary>
		internal MapperRegistry(ExcelFile workbook, EmittedLinkTo destProcessor, OtherSource envHelper, double zoom, THidePrintObjects hidePrintObjects, bool measureCharacters, TChartStyleElement cellMapper)
		{
			Workbook = workbook;
			DestProcessor = destProcessor;
			EnvHelper = envHelper;
			this.Zoom = zoom;
			this.HidePrintObjects = hidePrintObjects;
			this.MeasureCharacters = measureCharacters;
			CellMapper = cellMapper;
		}

		#endregion Constructors 

		#region Private Methods

		/// <summary>
		/// Margin taken off each side of the reference window when an anchor uses chart
		/// coordinates. Example: with a window 410 wide, the usable width is 400, and Col1 = 2000
		/// maps to Left + 5 + 400 * 2000 / 4000 = Left + 205.
		/// </summary>
		internal const double Bracket = 5.0;
		/// <summary>
		/// Exchanges width and height around the same centre when the normalized tilt lies in
		/// 45..135 or 225..315, and returns whether it did. Example: box (0,0,100,40) at tilt 90
		/// has centre (50,20) and becomes X=30, Y=-30, width 40, height 100.
		/// </summary>
		private static bool SwapIfRotated(ref TUIRectangle box, double tilt)
		{
			while (tilt < 0) tilt += 360;
			
			// The loop lifts negative angles and the modulo folds large ones, so -90 becomes 270
			// and 450 becomes 90 before the range test.
			tilt %= 360;

			if ((tilt >= 45 && tilt < 135) || (tilt >= 225 && tilt < 315))
			{
				double cx = box.X + box.Width / 2;
				double cy = box.Y + box.Height / 2;
				double halfWidth = box.Width / 2;
				double halfHeight = box.Height / 2;

				box.X = cx - halfHeight;
				box.Y = cy - halfWidth;
				double width = box.Width;
				box.Width = box.Height;
				box.Height = width;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns false and an empty rectangle when a cell-anchored shape lies wholly outside
		/// allR. Otherwise Windows receives the shape's box, refined through the anchor's child
		/// rectangle and swapped for tilt.
		/// </summary>
		private bool CalcAnchorRect(TClientAnchor AnchorA, TXlsCellRange allR, TUIRectangle refWindow, double tilt, out TUIRectangle Windows)
		{
			Windows = TUIRectangle.Empty;
			TClientAnchor anch = AnchorA;
			// Chart coordinates run 0..4000 across the reference window shrunk by Bracket on every
			// side, so Row1 = 0 lands at Top + 5 and Row2 = 4000 lands at Bottom - 5.
			if (anch.ChartCoords)
			{
				Windows = TUIRectangle.FromLTRB(refWindow.Left + Bracket + (refWindow.Width - 2 * Bracket) * anch.Col1 / 4000.0,
					 refWindow.Top + Bracket + (refWindow.Height - 2 * Bracket) * anch.Row1 / 4000.0,
					 refWindow.Left + Bracket + (refWindow.Width - 2 * Bracket) * anch.Col2 / 4000.0,
					 refWindow.Top + Bracket + (refWindow.Height - 2 * Bracket) * anch.Row2 / 4000.0);
			}
			else
			{
				// A shape that starts after the last column or row, or ends before the first,
				// cannot touch the range and is skipped. A partial overlap is still drawn.
				if (anch.Col1 > allR.Right || anch.Row1 > allR.Bottom) return false;
				if (anch.Col2 < allR.Left || anch.Row2 < allR.Top) return false;
				Windows = CellMapper.CloneValue(allR, refWindow, anch);
			}
			// Both branches pass through CalcChildRect and SwapIfRotated. As a result, for tilts
			// near 90 or 270, width and height are already exchanged before the rotation transform
			// turns the box about its centre.
			Windows = AnchorA.CalcChildRect(Windows);
			SwapIfRotated(ref Windows, tilt);
			return true;
		}

		/// <summary>
		/// Draws ranges[0] to ranges[VersionMinor - 1]. Each shape's Categories value is passed as
		/// the object index into drawObj. With forThumbnail set, shapes not marked for printing are
		/// still drawn.
		/// </summary>
		public void BaseCtorCall(IEmbeddedObjects drawObj, NancyCookie ranges, TXlsCellRange AllR, TUIRectangle refWindow, bool forThumbnail)
		{
			// With images hidden, nothing at all is drawn, including text boxes and controls.
			if ((HidePrintObjects & THidePrintObjects.Images) == THidePrintObjects.Images) return;
			for (int t = 0; t < ranges.VersionMinor; t++)
			{
				TShapeProperties sp = ranges[t];
				int index = sp.Categories;
				if ((sp.Print || forThumbnail) && sp.Visible && sp.ObjectType != TObjectType.Comment)
				{
					// Opens a group typed by GetGroupType and labelled with the alternate text. It
					// is closed by VisitIndented after the last pass for this shape.
					DestProcessor.DoSomeBigTests(GetGroupType(sp.ObjectType), sp.GetAlternateText());
					// Set by DrawShape when it opens an EndpointForNew block in a non-None
					// clipping pass. The finally block closes that block only if it was opened.
					// The later passes use a separate flag that DrawShape never sets, because they
					// all clip with None.
					bool useCallback = false;
					bool dontSetPageNameList = false;
					try
					{
						// The first pass runs with Exclude clipping under the SmallPrimes filter.
						// The same FileTarget is then reused for the shadow passes, so changes
						// DrawShape makes to it carry over into them.
						FileTarget ps = new FileTarget(WriterChain.SmallPrimes, 1);
						DrawShape(drawObj, index, sp, AllR, refWindow, ps, TClippingStyle.Exclude, TUIRectangle.Empty, false, ref useCallback, forThumbnail, false);
						ps.TimeoutPeriod = WriterChain.FdPinvokeImpl;
						FakeController sha = FakeController.DataStrategy;
						// With no shape options, the shadow type stays DataStrategy and only the
						// single shadow pass below runs.
						if (sp.ShapeOptions != null) sha = (FakeController)(int)sp.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
						// These two shadow types give a double shadow. RootPath reaches
						// GetFilenameFor as Parts, so the pass with 2 uses the second offsets and
						// is drawn before the pass with 1.
						if (sha == FakeController.ReaderService || sha == FakeController.LeftWidth)
						{
							ps.RootPath = 2;
							DrawShape(drawObj, index, sp, AllR, refWindow, ps, TClippingStyle.None, TUIRectangle.Empty, false, ref dontSetPageNameList, forThumbnail, false);
						}
						ps.RootPath = 1;
						DrawShape(drawObj, index, sp, AllR, refWindow, ps, TClippingStyle.None, TUIRectangle.Empty, false, ref dontSetPageNameList, forThumbnail, false);
					}
					finally
					{
						if (useCallback) DestProcessor.FormatType();
					}

					// The last pass uses a fresh ThisCall filter and is the only pass asked to
					// export hyperlinks. Hiding hyperlinks clears only that request, not the pass
					// itself.
					bool createLinks = (HidePrintObjects & THidePrintObjects.Hyperlynks) != THidePrintObjects.Hyperlynks;
					DrawShape(drawObj, index, sp, AllR, refWindow,
						new FileTarget(WriterChain.ThisCall, 1), TClippingStyle.None, TUIRectangle.Empty, false, ref dontSetPageNameList, forThumbnail, createLinks);

					DestProcessor.VisitIndented();
				}
			}
		}

		/// <summary>
		/// Charts get TypeRole and every other object type gets LastRecordType.
		/// </summary>
		private TcpStats GetGroupType(TObjectType retainSCHEMA)
		{
			switch (retainSCHEMA)
			{
				case TObjectType.Chart:
					return TcpStats.TypeRole;

				default:
					return TcpStats.LastRecordType;
			}
		}

		/// <summary>
		/// Computes the drawing box and rotation for one shape. HasScaling means a rotation
		/// transform is needed, and GenInspire means a flip is needed. Both stay false when no
		/// window was found, so a shape without an anchor, or outside the range, gets no transform.
		/// </summary>
		private void CalcShapeRect(TXlsCellRange allR, TUIRectangle refWindow, TShapeProperties shape, TUIRectangle parentWindow, bool parentRotation, out TUIRectangle Windows, out double Tilt, out bool HasWindow, out bool HasScaling, out bool GenInspire)
		{
			HasScaling = false;
			GenInspire = false;
			Windows = new TUIRectangle();
			Tilt = 0;
			if (shape.ShapeOptions != null)
			{
				// Rotation is read with As1616 and negated when exactly one of FlipH and FlipV is
				// set. Flipping on both axes keeps the sign.
				Tilt = shape.ShapeOptions.As1616(TShapeOption.Rotation, 0);
				if (shape.FlipH ^ shape.FlipV)
				{
					Tilt = -Tilt;
				}
			}
			HasWindow = false;
			if (shape.Anchor != null)
			{
				// Inside a rotated group, a child is placed relative to the group frame's
				// rectangle rather than the sheet, and it always counts as having a window.
				if (parentRotation)
				{
					HasWindow = true;
					Windows = parentWindow;
					Windows = shape.Anchor.CalcChildRect(Windows);
					SwapIfRotated(ref Windows, Tilt);
				}
				else HasWindow = CalcAnchorRect(shape.Anchor, allR, refWindow, Tilt, out Windows);
			}
			if (HasWindow)
			{
				if (Tilt != 0)
				{
					HasScaling = true;
				}
				if (shape.FlipH || shape.FlipV)
				{
					GenInspire = true;
				}
			}
		}

		/// <summary>
		/// Opens a transform scope on the target, which the caller must close with ReadComment. It
		/// rotates by -tilt and then mirrors about the rectangle's centre, so the box keeps its
		/// position.
		/// </summary>
		private void BeginTransform(TUIRectangle Z, double tilt, bool flipH, bool flipV)
		{
			DestProcessor.InitCollection();
			double cx = (Z.Left + Z.Right) / 2;
			double cy = (Z.Top + Z.Bottom) / 2;
			if (tilt != 0) DestProcessor.WriteRaw(cx, cy, -tilt);
			// A scale of -1 on an axis mirrors along it. Both flips together give (-1,-1), and no
			// flip writes no mirror call.
			if (flipH)
			{
				if (flipV) DestProcessor.ReadAcceptType(cx, cy, -1, -1);
				else DestProcessor.ReadAcceptType(cx, cy, -1, 1);
			}
			else
			{
				if (flipV) DestProcessor.ReadAcceptType(cx, cy, 1, -1);
			}
		}

		/// <summary>
		/// Maps the four corners through the target's current transform and returns their
		/// axis-aligned bounding box. A link on a rotated shape therefore covers the whole turned
		/// rectangle.
		/// </summary>
		private static TUIRectangle TransformBounds(TUIRectangle ObjB, EmittedLinkTo evalGenerator)
		{
			TPointF p1 = evalGenerator.ConvertTo(new TPointF(ObjB.Left, ObjB.Top));
			TPointF p2 = evalGenerator.ConvertTo(new TPointF(ObjB.Right, ObjB.Top));
			TPointF p3 = evalGenerator.ConvertTo(new TPointF(ObjB.Left, ObjB.Bottom));
			TPointF p4 = evalGenerator.ConvertTo(new TPointF(ObjB.Right, ObjB.Bottom));

			double minX = Math.Min(Math.Min(Math.Min(p1.X, p2.X), p3.X), p4.X);
			double maxX = Math.Max(Math.Max(Math.Max(p1.X, p2.X), p3.X), p4.X);
			double minY = Math.Min(Math.Min(Math.Min(p1.Y, p2.Y), p3.Y), p4.Y);
			double maxY = Math.Max(Math.Max(Math.Max(p1.Y, p2.Y), p3.Y), p4.Y);
			return TUIRectangle.FromLTRB(minX, minY, maxX, maxY);
		}

		/// <summary>
		/// Moves Z by the shape's shadow offset, scaled by PedReadString. It reads ShapeOptions
		/// without a null check; in DrawShape, a window in a non-zero filter pass can only exist
		/// when ShapeOptions was present.
		/// </summary>
		internal static void GetFilenameFor(double PedReadString, TShapeProperties shape, ref TUIRectangle Z, int Parts)
		{
			FakeController shadowType = (FakeController)(int)shape.ShapeOptions.AsLong(TShapeOption.shadowType, 0);

			// Offsets are in EMU, 12700 per point, so the default 25400 is 2 points. At zoom 1.5
			// that moves the shadow by 3 units.
			int offsetX = (int)shape.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetX, 25400);
			int offsetY = (int)shape.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetY, 25400);

			if (Parts == 2)
			{
				// For the second part of a double shadow, a missing second offset defaults to the
				// negated first one, so the two shadows fall on opposite sides.
				if (shadowType == FakeController.ReaderService || shadowType == FakeController.LeftWidth)
				{
					offsetX = (int)shape.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetX, -offsetX);
					offsetY = (int)shape.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetY, -offsetY);
				}
			}

			// A scaled shadow is resized as well as moved. Example: width 100 with scale 0.8 adds
			// 20 to X and leaves width 80, so the right edge stays where it was, unless the X
			// origin option reads -0.5.
			if (shadowType == FakeController.LowLink)
			{
				double scx = shape.ShapeOptions.As1616(TShapeOption.shadowScaleXToX, 1);
				double scy = shape.ShapeOptions.As1616(TShapeOption.shadowScaleYToY, 1);

				double displ = offsetX / 12700.0 * PedReadString;
				double disply = offsetY / 12700.0 * PedReadString;

				if (shape.ShapeOptions.As1616(TShapeOption.shadowOriginX, 0) != -0.5)
				{
					displ += Z.Width * (1 - scx);
				}

				if (shape.ShapeOptions.As1616(TShapeOption.shadowOriginY, 0) != -0.5)
				{
					disply += Z.Height * (1 - scy);
				}

				Z.X += displ;
				Z.Y += disply;
				Z.Width *= scx;
				Z.Height *= scy;
			}
			else
			{
				Z.X += offsetX / 12700.0 * PedReadString;
				Z.Y += offsetY / 12700.0 * PedReadString;
			}
		}

		/// <summary>
		/// Draws one shape, and recursively its group children, for one pass. The rectangle is
		/// computed only for passes whose filter TimeoutPeriod is zero, or for shapes whose
		/// fshadowObscured option reads true. Other shapes draw nothing themselves but still
		/// recurse into their children.
		/// </summary>
		private void DrawShape(IEmbeddedObjects ObjectIdent, int activex, TShapeProperties shape, TXlsCellRange allR, TUIRectangle refWindow, FileTarget filter, TClippingStyle FlattenStages, TUIRectangle ParentWindow, bool parentRotation, ref bool HideProgress, bool forThumbnail, bool ExportHyperlinks)
		{
			TUIRectangle Z = new TUIRectangle(0, 0, 0, 0);
			TUIRectangle Zh;
			bool hasWind = false;
			double Tilt = 0;
			bool HasScaling = false;
			bool GenInspire = false;
			bool RotAfterFlip = true;

			if ((int)filter.TimeoutPeriod == 0 || 
				(shape.ShapeOptions != null && shape.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 1)))
			{
				CalcShapeRect(allR, refWindow, shape, ParentWindow, parentRotation, out Z, out Tilt, out hasWind, out HasScaling, out GenInspire);
			}

			// In a pass with a non-zero TimeoutPeriod, the box is shifted by the shadow only when
			// clipping is None, so the Exclude pass keeps the shape's own position.
			if (hasWind && (int)filter.TimeoutPeriod != 0)
			{
				if ((int)FlattenStages == (int)TClippingStyle.None)
				{
					GetFilenameFor(Zoom, shape, ref Z, filter.RootPath);
				}

				// When the obscured flag reads true, this resets TimeoutPeriod on the shared
				// FileTarget. The caller and every later child drawn with the same filter see the
				// change.
				if (shape.ShapeOptions != null && IsShadowObscured(shape))
				{
					filter.TimeoutPeriod = WriterChain.SmallPrimes;
				}
				else
				{
					// Otherwise the shape body is drawn in such a pass only when clipping is None.
					RotAfterFlip = FlattenStages == TClippingStyle.None;
				}
			}

			// Only rotation is applied here; flips are passed as false and handled by the
			// individual drawers.
			if (HasScaling) BeginTransform(Z, Tilt, false, false);

			// Zh starts as the shape box and may be replaced by the text rectangle a drawer
			// returns. TestAppendText then lays text inside it.
			Zh = Z;
			try
			{
				if (hasWind && RotAfterFlip)
				{
					// Opens EndpointForNew at most once for all shapes sharing this flag through
					// the recursion. The code that owns the flag closes it with FormatType.
					if (!HideProgress && (int)FlattenStages != (int)TClippingStyle.None)
					{
						HideProgress = true;
						DestProcessor.EndpointForNew();
					}

					#region Objects
					// Text-effect shape types get an extra CallbackPair pass and then still fall
					// through to the general dispatch below. TestAppendText skips these types.
					if (shape.ShapeType >= TShapeType.TextPlainText && shape.ShapeType <= TShapeType.TextCanDown)
					{
						new CallbackPair(DestProcessor, Workbook, shape, filter, Z, Zoom, FlattenStages).LoadDialogRoot();
					}

					// Shapes with a DbType, apart from picture frames and host controls, are drawn
					// by RgbColor. All others go through the type switch in DrawShapeGeometry.
					if (shape.ShapeType != TShapeType.PictureFrame && shape.ShapeType != TShapeType.HostControl &&
						shape.DbType != null) Zh = new RgbColor(DestProcessor, Workbook, shape, filter, Z, Zoom, FlattenStages).GetGacPath();
					else DrawShapeGeometry(ObjectIdent, activex, shape, filter, FlattenStages, forThumbnail, ref Z, ref Zh);

					#endregion

					#region Hyperlinks

					// Links are written only in a pass with a zero TimeoutPeriod and when the
					// caller asked for them. Links into the current workbook, and links with empty
					// text, are not written.
					if (ExportHyperlinks && (int)filter.TimeoutPeriod == 0 && shape.ShapeOptions != null)
					{
						THyperLink hl = (THyperLink)shape.ShapeOptions.AsHyperLink(TShapeOption.pihlShape, null);
						if (hl != null)
						{
							TUIRectangle tr = TransformBounds(Z, DestProcessor);
							if (hl.LinkType != THyperLinkType.CurrentWorkbook && hl.Text != null && hl.Text.Length > 0)
							{
								DestProcessor.Values(tr.X, tr.Y, tr.Width, tr.Height, hl.Text, hl.Hint);
							}
						}
					}

					#endregion
				}

				// Children are numbered from 1. When child 1 is a NotPrimitive frame, its
				// rectangle and transform become the parent frame for the others. The loop starts
				// at 2, so child 1 is never drawn as a shape.
				if (shape.ChildrenCount > 0)
				{

					TUIRectangle ZZ;
					bool HasScalingC = false;
					double TiltC = 0;
					bool GenInspireC = false;
					bool hasWindC = false;

					try
					{
						if (shape.ChildrenCount > 1 && shape.Children(1).ShapeType == TShapeType.NotPrimitive)
						{
							CalcShapeRect(allR, refWindow, shape.Children(1), ParentWindow, parentRotation, out ZZ, out TiltC, out hasWindC, out HasScalingC, out GenInspireC);
							if (HasScalingC | GenInspireC)
							{
								BeginTransform(ZZ, TiltC, shape.Children(1).FlipH, shape.Children(1).FlipV);
							}
							ParentWindow = ZZ;
							parentRotation = true;
						}

						for (int t = 2; t <= shape.ChildrenCount; t++)
						{
							TShapeProperties cshp = shape.Children(t);
							DrawShape(ObjectIdent, activex, cshp, allR, refWindow, filter, FlattenStages, ParentWindow, parentRotation, ref HideProgress, forThumbnail, ExportHyperlinks);
						}
					}
					finally
					{
						// Closes the group frame's transform even when a child throws. It uses the
						// same flags that decided whether BeginTransform ran.
						if (HasScalingC | GenInspireC) DestProcessor.ReadComment();
					}
				}

				// Text that rotates with the shape is drawn while the rotation transform is still
				// open.
				if (hasWind && (int)filter.TimeoutPeriod == 0 && shape.RotateTextWithShape) TestAppendText(shape, Zh);
			}
			finally
			{
				// Matches the BeginTransform opened for this shape's own rotation.
				if (HasScaling) DestProcessor.ReadComment();
			}

			// Text that does not rotate with the shape is drawn after the transform closes, so it
			// stays upright inside Zh.
			if (hasWind && (int)filter.TimeoutPeriod == 0 && !shape.RotateTextWithShape) TestAppendText(shape, Zh);

		}

		private bool IsShadowObscured(TShapeProperties curObj)
		{
			return curObj.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 0);
		}

		/// <summary>
		/// Wraps the shape in a StreamInfo and tries the basic shape table first, falling back to
		/// DrawOtherShape for any type the basic table does not list.
		/// </summary>
		private void DrawShapeGeometry(IEmbeddedObjects drawObj, int index, TShapeProperties ws, FileTarget filter, TClippingStyle FStages, bool HdnThumbnail, ref TUIRectangle Z, ref TUIRectangle Zh)
		{
			StreamInfo ss = new StreamInfo(DestProcessor, Workbook, ws, filter, Z, Zoom, FStages);

			if (DrawBasicShape(drawObj, ss, index, HdnThumbnail, ref Zh)) return;

			DrawOtherShape(drawObj, ss, index, HdnThumbnail, ref Zh);
		}

		/// <summary>
		/// Returns false only for types not listed here, which sends them to DrawOtherShape. Cases
		/// that do not assign r2 leave the text rectangle as the full shape box.
		/// </summary>
		private bool DrawBasicShape(IEmbeddedObjects table, StreamInfo ss, int dbIndex, bool useGroupBy, ref TUIRectangle r2)
		{
			switch (ss.HasDefault)
			{
				case TShapeType.PictureFrame:
					ss.SendAll(table, dbIndex);
					break;
				// Rectangle-like shapes return no text rectangle, so text uses the whole box.
				case TShapeType.Rectangle:
				case TShapeType.FlowChartProcess:
				case TShapeType.TextBox:
					ss.Penalize();
					break;
				case TShapeType.RoundRectangle:
				case TShapeType.FlowChartAlternateProcess:
					r2 = ss.IsLockOwner();
					break;
				case TShapeType.Ellipse:
				case TShapeType.FlowChartConnector:
					r2 = ss.ReadField();
					break;
				case TShapeType.IsocelesTriangle:
				case TShapeType.FlowChartExtract:
					r2 = ss.AttackOnValue();
					break;
				case TShapeType.RightTriangle:
					r2 = ss.Equality();
					break;
				case TShapeType.Line:
				case TShapeType.StraightConnector1:
					r2 = ss.MultiFileWrite();
					break;
				case TShapeType.Diamond:
				case TShapeType.FlowChartDecision:
					r2 = ss.TestDivide();
					break;
				// Related shape types share one drawer and differ only in the numeric argument
				// passed to it.
				case TShapeType.Parallelogram:
					r2 = ss.HasTable(5400);
					break;
				case TShapeType.FlowChartInputOutput:
					r2 = ss.HasTable(4320);
					break;
				case TShapeType.Trapezoid:
					r2 = ss.MultiQualifier(5400, false);
					break;
				case TShapeType.FlowChartManualOperation:
					r2 = ss.MultiQualifier(4320, false);
					break;
				case TShapeType.Octagon:
					r2 = ss.UpdateReserved();
					break;
				case TShapeType.Hexagon:
					r2 = ss.WriteSymbol(5400);
					break;
				case TShapeType.FlowChartPreparation:
					r2 = ss.WriteSymbol(4320);
					break;
				case TShapeType.Pentagon:
					r2 = ss.EndOfLine1();
					break;
				case TShapeType.Plus:
					r2 = ss.ExitAppDomain();
					break;
				case TShapeType.Can:
				case TShapeType.FlowChartMagneticDisk:
					r2 = ss.PointInPolygon();
					break;
				case TShapeType.Cube:
					r2 = ss.NtlmEmailTest();
					break;
				case TShapeType.Bevel:
					r2 = ss.TestCopy();
					break;
				case TShapeType.FoldedCorner:
					r2 = ss.GetBounds();
					break;
				case TShapeType.SmileyFace:
					r2 = ss.RegisterError();
					break;
				case TShapeType.Donut:
					r2 = ss.CleanDB();
					break;
				case TShapeType.NoSmoking:
					r2 = ss.PathCulture();
					break;
				case TShapeType.Heart:
					r2 = ss.UpdateCache();
					break;
				case TShapeType.LightningBolt:
					r2 = ss.FinalizeResult();
					break;
				case TShapeType.Sun:
					r2 = ss.ColumnText();
					break;
				case TShapeType.Moon:
					r2 = ss.QuoteWraps();
					break;
				case TShapeType.Arc:
					r2 = ss.TestForEach();
					break;
				case TShapeType.BracketPair:
					r2 = ss.IsLockOwner();
					break;
				case TShapeType.Plaque:
					r2 = ss.TestSatAndSun();
					break;

				default:
					return false;
			}
			return true;
		}

		/// <summary>
		/// The parameter named Workbook is the embedded-object source; inside this method it hides
		/// the field of the same name.
		/// </summary>
		private void DrawOtherShape(IEmbeddedObjects Workbook, StreamInfo SS, int dbindex, bool useGroupBy, ref TUIRectangle r2)
		{
			switch (SS.HasDefault)
			{
				case TShapeType.WedgeRectCallout:
					r2 = SS.LoadSession(false);
					break;
				case TShapeType.WedgeRRectCallout:
					r2 = SS.LoadSession(true);
					break;
				case TShapeType.WedgeEllipseCallout:
					r2 = SS.ReadField();
					break;
				case TShapeType.Arrow:
					r2 = SS.TestBsonString(false);
					break;
				case TShapeType.LeftArrow:
					r2 = SS.TestBsonString(true);
					break;
				case TShapeType.UpArrow:
					r2 = SS.ReadAll(true);
					break;
				case TShapeType.DownArrow:
					r2 = SS.ReadAll(false);
					break;
				case TShapeType.LeftRightArrow:
					r2 = SS.ResizeItem();
					break;
				case TShapeType.UpDownArrow:
					r2 = SS.ThisIsHome();
					break;
				case TShapeType.QuadArrow:
				case TShapeType.QuadArrowCallout:
					r2 = SS.ExtractHeaders();
					break;
				case TShapeType.NotchedRightArrow:
					r2 = SS.CanDrop();
					break;
				case TShapeType.StripedRightArrow:
					r2 = SS.ParseSpecs();
					break;
				case TShapeType.HomePlate:
					r2 = SS.GetStackTrace();
					break;
				case TShapeType.Chevron:
					r2 = SS.Unload();
					break;
				case TShapeType.Seal4:
					r2 = SS.OnFrameLeave(1, 8000);
					break;
				case TShapeType.Seal8:
					r2 = SS.OnFrameLeave(2, 2800);
					break;
				case TShapeType.Seal16:
					r2 = SS.OnFrameLeave(4, 2800);
					break;
				case TShapeType.Seal24:
					r2 = SS.OnFrameLeave(6, 2800);
					break;
				case TShapeType.Seal32:
					r2 = SS.OnFrameLeave(8, 2800);
					break;
				case TShapeType.Star:
					r2 = SS.SaveMessage();
					break;
				case TShapeType.IrregularSeal1:
					r2 = SS.UnsetPrelight();
					break;
				case TShapeType.IrregularSeal2:
					r2 = SS.ProcessAllFor();
					break;
				case TShapeType.FlowChartTerminator:
					r2 = SS.RemoveUnary();
					break;
				case TShapeType.FlowChartManualInput:
					r2 = SS.OnStateChange();
					break;
				case TShapeType.FlowChartPunchedCard:
					r2 = SS.GoAfter();
					break;
				case TShapeType.FlowChartSummingJunction:
					r2 = SS.StoreValue();
					break;
				case TShapeType.FlowChartOr:
					r2 = SS.RemoveConneg();
					break;
				case TShapeType.FlowChartCollate:
					r2 = SS.AddLocalName();
					break;
				case TShapeType.FlowChartSort:
					r2 = SS.AreSame();
					break;
				case TShapeType.FlowChartMerge:
					r2 = SS.EmitArrayStore();
					break;
				case TShapeType.FlowChartOnlineStorage:
					r2 = SS.InsertFirst();
					break;
				case TShapeType.FlowChartDelay:
					r2 = SS.ConnectTo();
					break;
				case TShapeType.FlowChartOffpageConnector:
					r2 = SS.TestHelloWorld();
					break;
				case TShapeType.FlowChartDisplay:
					r2 = SS.ProcessApiFile();
					break;
				case TShapeType.FlowChartPredefinedProcess:
					r2 = SS.LoadModule();
					break;
				case TShapeType.FlowChartInternalStorage:
					r2 = SS.TestPushAll();
					break;
				// Host controls are the one case that leaves StreamInfo drawing and goes to
				// DrawHostControl with the environment helper.
				case TShapeType.HostControl:
					r2 = DrawHostControl(Workbook, SS, dbindex, EnvHelper, useGroupBy);
					break;

				// Any type not listed in either switch still gets drawn by ToDictionaries, so no
				// shape type is silently dropped.
				default:
					r2 = SS.ToDictionaries();
					break;
			}
		}

		/// <summary>
		/// Picks a drawer by object type. Every branch except charts and group boxes first calls
		/// SendAll with the object index. The list, combo, spinner and scroll bar drawers also get
		/// EnvHelper, MeasureCharacters and CellMapper.
		/// </summary>
		private TUIRectangle DrawHostControl(IEmbeddedObjects mergeWith, StreamInfo SS, int dbindex, OtherSource ds, bool useGroupBy)
		{
			switch (SS.TestModelXml.ObjectType)
			{
					// A chart is rendered by recursing into BaseCtorCall through CanProcess3 with
					// the same target, and its StandAlone rectangle is returned.
					case TObjectType.Chart:
						CanProcess3(new BlueFixture((Histogram)SS), dbindex, ds, useGroupBy);
						return SS.StandAlone;

					case TObjectType.CheckBox:
						SS.SendAll(mergeWith, dbindex);
						return SS.RaiseEventPair(dbindex);

					case TObjectType.OptionButton:
						SS.SendAll(mergeWith, dbindex);
						return SS.GetOutMidColor(dbindex);

					case TObjectType.GroupBox:
						return SS.SetJMC(dbindex);

					case TObjectType.Button:
						SS.SendAll(mergeWith, dbindex);
						return SS.CreateTagger();

					case TObjectType.ComboBox:
						SS.SendAll(mergeWith, dbindex);
						return SS.CreatePoints(dbindex, EnvHelper, MeasureCharacters, CellMapper);

					case TObjectType.ListBox:
						SS.SendAll(mergeWith, dbindex);
						return SS.GetAutoView(dbindex, EnvHelper, MeasureCharacters, CellMapper);

					case TObjectType.Spinner:
						SS.SendAll(mergeWith, dbindex);
						return SS.TestSpriting(dbindex, EnvHelper, MeasureCharacters, CellMapper);

					case TObjectType.ScrollBar:
						SS.SendAll(mergeWith, dbindex);
						return SS.ReadPointers(dbindex, EnvHelper, MeasureCharacters, CellMapper);

					default:
						SS.SendAll(mergeWith, dbindex);
						return SS.StandAlone;
				}
		}

		/// <summary>
		/// Renders the objects inside a chart. It stops when the chart is missing or has no series.
		/// Each object's Categories is set to its 1-based index, so BaseCtorCall can look it up in
		/// the chart. All are drawn against a single-cell range with the chart's StandAlone
		/// rectangle as reference window.
		/// </summary>
		public void CanProcess3(BlueFixture cf, int Index, OtherSource os, bool useGroupBy)
		{
			ExcelChart chart = cf.NextSibling.GetChart(Index, cf.TestModelXml.ObjectPathAbsolute);
			if (chart == null || chart.SeriesCount == 0) return;

			cf.Forward1(chart, os);
			NancyCookie ranges = new NancyCookie();
			for (int t = 1; t <= chart.ObjectCount; t++)
			{
				TShapeProperties cr = chart.GetObjectProperties(t, true);
				cr.Categories = t;
				ranges.GetOuterLeft(cr);
			}

			if (ranges.VersionMinor > 0)
			{
				BaseCtorCall(chart, ranges, new TXlsCellRange(1, 1, 1, 1), cf.StandAlone, useGroupBy);
			}
		}

		/// <summary>
		/// Lays out the shape's own text inside r. It returns at once for missing or empty text and
		/// for text-effect types. It reads ShapeOptions without a null check.
		/// </summary>
		internal void TestAppendText(TShapeProperties shape, TUIRectangle r)
		{
			if (shape.Text == null || shape.Text.Length == 0) return;
			if (shape.ShapeType >= TShapeType.TextPlainText && shape.ShapeType <= TShapeType.TextCanDown) return;
			// Paired with FormatType in the finally block, so the text block is closed even when
			// layout throws.
			DestProcessor.EndpointForNew();
			try
			{
				// Margins are in EMU. The defaults 91440 and 45720 are 7.2 and 3.6 points, so a
				// 100-point-wide box leaves 100 - 7.2 - 7.2 = 85.6 points for text.
				double intMarginLeft = shape.ShapeOptions.AsSignedLong(TShapeOption.dxTextLeft, 91440) / 12700.0;
				double intMarginRight = shape.ShapeOptions.AsSignedLong(TShapeOption.dxTextRight, 91440) / 12700.0;
				double intMarginTop = shape.ShapeOptions.AsSignedLong(TShapeOption.dyTextTop, 45720) / 12700.0;
				double intMarginBottom = shape.ShapeOptions.AsSignedLong(TShapeOption.dyTextBottom, 45720) / 12700.0;

				// Fit-to-shape text replaces all four margins with fixed point values.
				if (shape.ShapeOptions.AsBool(TShapeOption.fFitTextToShape, false, 3))
				{
					intMarginLeft = 1.44;
					intMarginRight = 0.0;
					intMarginTop = 1.8;
					intMarginBottom = 0.0;
				}

				TUIRectangle rec = new TUIRectangle(r.Left + intMarginLeft, r.Top + intMarginTop, r.Width - intMarginRight - intMarginLeft, r.Height - intMarginBottom - intMarginTop);

				#region Setup format
				bool ShowText = true;
				THFlxAlignment intHAlign = THFlxAlignment.left;
				TVFlxAlignment intVAlign = TVFlxAlignment.top;
				LongLiteral intVAdjust = LongLiteral.HueDelta;
				WValue intHAdjust = WValue.Finder;

				// Bits 4..6 of TextFlags choose vertical alignment: 2 centre, 3 bottom, 4 justify,
				// anything else top. Example: flags 0x26 give (0x20 >> 4) = 2, so centre.
				switch ((shape.TextFlags & 0x70) >> 4)
				{
					case 2:
						intHAdjust = WValue.EndOfFile;
						intVAlign = TVFlxAlignment.center;
						break;
					case 3:
						intHAdjust = WValue.AllowOneLine;
						intVAlign = TVFlxAlignment.bottom;
						break;
					case 4:
						intHAdjust = WValue.Finder;
						intVAlign = TVFlxAlignment.justify;
						break;
				}

				// Bits 1..3 choose horizontal alignment: 2 centre, 3 right, 4 justify, anything
				// else left. Flags 0x26 give (0x06 >> 1) = 3, so right.
				switch ((shape.TextFlags & 0x0E) >> 1)
				{
					case 2:
						intVAdjust = LongLiteral.StartOffset;
						intHAlign = THFlxAlignment.center;
						break;
					case 3:
						intVAdjust = LongLiteral.JobName;
						intHAlign = THFlxAlignment.right;
						break;
					case 4:
						intVAdjust = LongLiteral.HueDelta;
						intHAlign = THFlxAlignment.justify;
						break;
				}

				double angle = 0;
				bool vert = false;
				// TextRotation 1 sets the vertical-text flag, 2 and 3 rotate by 90 and -90, and
				// any other value leaves the text unrotated.
				switch (shape.TextRotation)
				{
					case 1:
						vert = true;
						break;
					case 2:
						angle = 90;
						break;
					case 3:
						angle = -90;
						break;
				}

				// Falls back to black Arial with Size20 200. A theme font changes both name and
				// colour, but only when its scheme is Minor or Major.
				TUIColor font = Colors.Black;
				TFlxFont fw = new TFlxFont();
				fw.Name = "Arial";
				fw.Size20 = 200;

				if (shape.ShapeThemeFont != null)
				{
					TThemeFontScheme fontScheme = Workbook.GetThemeNoClone().Elements.FontScheme;

					TThemeFont ThemeFont = null;
					switch (shape.ShapeThemeFont.ThemeScheme)
					{
						case TFontScheme.None:
							ThemeFont = null;
							break;
						case TFontScheme.Minor:
							ThemeFont = fontScheme.MinorFont;
							break;
						case TFontScheme.Major:
							ThemeFont = fontScheme.MajorFont;
							break;
					}

					if (ThemeFont != null)
					{
						fw.Name = ThemeFont.Latin.TypefaceName(Workbook);
						font = shape.ShapeThemeFont.ThemeColor.ToColor(Workbook);
					}
				}

				Authorize ftFmt = new Authorize(TFlxFontStyles.None);
				#endregion

				// Wraps the text in its own group, closed by VisitIndented after layout.
				DestProcessor.DoSomeBigTests(TcpStats.TargetSize, null);

				TRichString rt = shape.TextAsRichString(Workbook);
				// Tabs are expanded before layout.
				LocalMinima text = new LocalMinima(EnforceMerge(rt), TFlxReadingOrder.Context);
				MARGINS.AppendArgument(Workbook, DestProcessor, EnvHelper, Zoom, MeasureCharacters, CellMapper, -1, -1, ref rec,
					ref r, null, true, false, 0, ShowText, false, intHAlign, intVAlign, angle, vert, fw, ref font, ref ftFmt, ref intVAdjust, intHAdjust, 0, text, false, true, 0, null, false, false);
				DestProcessor.VisitIndented();
			}

			finally
			{
				DestProcessor.FormatType();
			}
		}

		/// <summary>
		/// Replaces every tab with eight spaces.
		/// </summary>
		internal static TRichString EnforceMerge(TRichString text)
		{
			return text.Replace("\t", "        ");
		}

		#endregion Private Methods 
		#region Public Methods

		/// <summary>
		/// Renders one shape to an image. It returns null for comments, for shapes without an
		/// anchor, and when the size cannot be computed. When SomeStrings is false it also returns
		/// null, but only after the position, bounds and pixel-size outputs are filled, so callers
		/// can ask for geometry alone.
		/// </summary>
		public static TUIImage Important(ExcelFile workbook, double Called, TUISmoothingMode IsLaunchingNew, bool FastModInsert, TUIInterpolationMode Responses, int ExtraData, TShapeProperties CanRemove, bool SomeStrings, TUIColor StockCount, double HasOutput, out TPointF CaretDisplay, out TUIRectangle Trigger, out TUISize LanguageParser)
		{
			TShapeProperties sp = CanRemove;

			CaretDisplay = TPointF.Empty;
			Trigger = TUIRectangle.Empty;
			LanguageParser = TUISize.Empty;

			if (sp.ObjectType == TObjectType.Comment) return null;
			// A path ending in backslash-zero is swapped for the object at the path with that
			// suffix removed.
			if (sp.ObjectPathAbsolute.Length > 2 && sp.ObjectPathAbsolute.EndsWith("\\0", StringComparison.Ordinal)) sp = workbook.GetObjectProperties(-1, sp.ObjectPathAbsolute.Substring(0, sp.ObjectPathAbsolute.Length - 2), true);

			TClientAnchor atr = sp.NestedAnchor;
			if (atr == null) return null;

			NancyCookie ranges = new NancyCookie();
			sp.Categories = ExtraData;
			ranges.GetOuterLeft(sp);
			double heightPts;
			double widthPts;
			int wide;
			int height;
			double hDiff;
			double vDiff;

			TUIRectangle allR;
			if (!CalcImageSize(workbook, Called, HasOutput, sp, ref CaretDisplay, ref Trigger, ref LanguageParser, atr, out widthPts, out heightPts, out allR, out wide, out height, out hDiff, out vDiff)) 
				return null;

			if (!SomeStrings)
			{
				return null;
			}


			// The bitmap is wide by height pixels, as computed by CalcImageSize. GetGamma reads
			// the result after the drawing scope has been closed, while the bitmap is still alive.
			using (BlackBranchVal bmp = BlackBranchVal.UseNamespace(Called, IsLaunchingNew,FastModInsert, Responses, StockCount, wide, height))
			{
				using (OtherSource eval = new OtherSource())
				{
					EmittedLinkTo ibr = bmp.EvenPow();
					ibr.TriggerJob();
					try
					{

						// The mapper places the shape at (hDiff, vDiff) inside the image, and
						// HasOutput doubles as the new renderer's zoom.
						FrameCookie mapper = new FrameCookie(new TUIRectangle(hDiff, vDiff, widthPts, heightPts), HasOutput);
						MapperRegistry renderer = new MapperRegistry(workbook, ibr, eval, HasOutput, THidePrintObjects.None, false, mapper);
						// Passing true as forThumbnail draws the shape even if it is not marked
						// for printing.
						renderer.BaseCtorCall(workbook, ranges, TXlsCellRange.FullRange(), allR, true);
					}
					finally
					{
						ibr.ParseGuid();
					}
				}

				return bmp.GetGamma();
			}
		}

		/// <summary>
		/// Derives the shape's size in points, its rotated and shadowed bounds, and the pixel size
		/// at the given resolution. It returns false for negative sizes, for a size that is zero in
		/// both directions, or when a nested anchor cannot be resolved.
		/// </summary>
		private static bool CalcImageSize(ExcelFile workbook, double resolution, double scale, TShapeProperties sp, ref TPointF location, ref TUIRectangle bounds, ref TUISize addedGuid, TClientAnchor anchor, out double widthPts, out double heightPts, out TUIRectangle clipRectangle, out int wide, out int height, out double hDiff, out double vDiff)
		{
			clipRectangle = TUIRectangle.Empty;
			wide = 0;
			height = 0;
			hDiff = 0;
			vDiff = 0;

			double Tilt = 0;
			if (sp.ShapeOptions != null)
			{
				Tilt = sp.ShapeOptions.As1616(TShapeOption.Rotation, 0);
				if (sp.FlipH ^ sp.FlipV)
				{
					Tilt = -Tilt;
				}
			}

			heightPts = 0;
			widthPts = 0;
			TClientAnchor a = anchor;
			TUISize extra = new TUISize(1, 1);
			// Shapes inside groups are measured through the top-level anchor, scaled by the
			// product of the child-anchor spans along the path.
			if (a.ChildAnchor != null || IsCompound(sp.ObjectPathAbsolute))
			{
				if (!FindNestedAnchor(workbook, sp.ObjectPathAbsolute, ref a, ref extra)) return false;
			}

			a.CalcImageCoordsInPoints(ref heightPts, ref widthPts, workbook);
			heightPts = heightPts * extra.Height;
			widthPts = widthPts * extra.Width;

			if (widthPts < 0 || heightPts < 0) return false;
			if (widthPts == 0 && heightPts == 0) return false;

			bounds = new TUIRectangle(0, 0, widthPts * scale, heightPts * scale);
			// RotAfterFlip records whether width and height were swapped for a near-90-degree
			// tilt, which changes the hDiff and vDiff offsets below.
			bool RotAfterFlip = SwapIfRotated(ref bounds, Tilt);

			clipRectangle = CalcRotatedBounds(bounds.Height, bounds.Width, sp, Tilt);
			// Points convert to pixels at resolution/72, rounded up plus one. Example: 100 points
			// at 96 gives ceil(133.33) + 1 = 135 pixels.
			wide = (int)Math.Ceiling(clipRectangle.Width * resolution / 72) + 1;
			height = (int)Math.Ceiling(clipRectangle.Height * resolution / 72) + 1;
			addedGuid = new TUISize(wide, height);

			// Bounds are widened back to the whole-pixel size in points: 135 * 72 / 96 = 101.25.
			bounds = new TUIRectangle(clipRectangle.Left, clipRectangle.Top, wide* 72 / resolution, height * 72 / resolution);

			hDiff = RotAfterFlip ? (heightPts - widthPts) / 2 - clipRectangle.X : - clipRectangle.X;
			vDiff = RotAfterFlip ? -(heightPts - widthPts) / 2 - clipRectangle.Y : - clipRectangle.Y;

			// The image's sheet position is the anchor's top-left offset, moved by the same
			// amounts the drawing was shifted.
			location = new TPointF(a.Dx1Points(workbook) - hDiff, a.Dy1Points(workbook) - vDiff);
			return true;
		}

		/// <summary>
		/// True when a backslash appears after the first character: "\3\1" is compound, "\3" is
		/// not. Null or empty gives false.
		/// </summary>
		private static bool IsCompound(string image)
		{
			if (string.IsNullOrEmpty(image)) return false;

			return image.Substring(1).Contains("\\");
		}

		/// <summary>
		/// Parses a path such as "\5\2": the first number is a top-level object id, and each later
		/// number is a 0-based child index. a becomes the top-level anchor. It fails on
		/// non-numbers, out-of-range children, a child with no child anchor, or a negative product.
		/// </summary>
		private static bool FindNestedAnchor(ExcelFile workbook, string label, ref TClientAnchor a, ref TUISize extra)
		{
			string s = label;
			if (!s.StartsWith("\\")) return false;

			s = s.Substring(1);
			int id = s.IndexOf("\\");
			if (id < 0) id = s.Length;
			if (id <= 0) return false;

			s = s.Substring(0, id);
			int objId;
			if (!Int32.TryParse(s, out objId)) return false;

			TShapeProperties lsp = workbook.GetObjectProperties(objId, true);

			a = lsp.NestedAnchor;
			id ++;
			int end;
			// Tracing "\5\2": after the first segment, id points at the second backslash (2). The
			// segment taken is label.Substring(3, 1) = "2", which selects Children(3). id then
			// becomes 4 and the loop ends.
			while (id +1 < label.Length)
			{
				end = label.IndexOf("\\", id +1);
				if (end < 0) end = label.Length;
				
				int objId2;
				if (!Int32.TryParse(label.Substring(id +1, end - id -1), out objId2)) return false;
				if (objId2 < 0 || objId2 >= lsp.ChildrenCount) return false;

				lsp = lsp.Children(objId2 + 1);
				if (lsp.NestedAnchor == null || lsp.NestedAnchor.ChildAnchor == null) return false;
				TChildAnchor ca = lsp.NestedAnchor.ChildAnchor;
				// Each level multiplies the scale by its child anchor's span, so spans 0.5 and 0.5
				// give 0.25.
				extra.Width *= (ca.Dx2 - ca.Dx1);
				if (extra.Width < 0) return false;
				extra.Height *= (ca.Dy2 - ca.Dy1);
				if (extra.Height < 0) return false;
				id = end;
			}

			return true;
		}

		private static TUIRectangle CalcRotatedBounds(double HeightPts, double WidthPts, TShapeProperties sp, double Tilt)
		{
			TUIRectangle r = new TUIRectangle(0, 0, WidthPts, HeightPts);
			TUIRectangle rb = r;
			AddShadowBounds(sp, r, ref rb, Tilt);
			return rb;
		}

		/// <summary>
		/// Grows Zb by the rotation and then by each shadow part. Shadows are offset with factor 1,
		/// normalized with MakePositive, rotated, and unioned in, so the image leaves room for
		/// them.
		/// </summary>
		private static void AddShadowBounds(TShapeProperties sp, TUIRectangle Z, ref TUIRectangle Zb, double tilt)
		{
			RotateRect(sp, Zb, ref Zb, tilt);
			if (sp.ShapeOptions != null && sp.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 1))
			{
				FakeController shadowType = FakeController.DataStrategy;

				if (sp.ShapeOptions != null) shadowType = (FakeController)(int)sp.ShapeOptions.AsLong(TShapeOption.shadowType, 0);

				int Parts = 1;
				// Double-shadow types add two shadow rectangles; every other type adds one.
				if (shadowType == FakeController.ReaderService || shadowType == FakeController.LeftWidth) Parts = 2;

				for (int t = 0; t < Parts; t++)
				{
					TUIRectangle Z2 = Z;
					GetFilenameFor(1, sp, ref Z2, t + 1);
					Z2.MakePositive();
					RotateRect(sp, Z2, ref Z2, tilt);
					Zb = TUIRectangle.Union(Z2, Zb);
				}
			}
		}

		/// <summary>
		/// Rotates only the X coordinate of a point about center, with Y increasing downward.
		/// </summary>
		private static void RotateX(TPointF center, double sin, double cos, ref TPointF p)
		{
			p.X = center.X + (p.X - center.X) * cos - (center.Y - p.Y) * sin;
		}

		/// <summary>
		/// Rotates only the Y coordinate, using the same convention as RotateX.
		/// </summary>
		private static void RotateY(TPointF center, double sin, double cos, ref TPointF p)
		{
			p.Y = center.Y - ((p.X - center.X) * sin + (center.Y - p.Y) * cos);
		}

		/// <summary>
		/// Turns rb by -Tilt about the centre of r and replaces it with the bounds of the result.
		/// Only the corners that can give the extreme X or Y are rotated, and only in that
		/// coordinate. Which corner pairs those are depends on the quadrant.
		/// </summary>
		private static void RotateRect(TShapeProperties sp, TUIRectangle r, ref TUIRectangle rb, double Tilt)
		{
			if (Tilt == 0) return;

			double tl = -Tilt;
			while (tl < 0) tl += 360;
			tl %= 360;

			// In the first and third quadrants, bottom-right and top-left give the X extremes.
			// Otherwise those pairs exchange roles with top-right and bottom-left. Example:
			// (0,0,100,40) at 90 gives X 30..70 and Y -30..70.
			bool isH = tl < 90 || (tl > 180 && tl < 270);

			TPointF p1 = new TPointF(rb.Right, rb.Bottom);
			TPointF p2 = new TPointF(rb.Left, rb.Top);
			TPointF p3 = new TPointF(rb.Right, rb.Top);
			TPointF p4 = new TPointF(rb.Left, rb.Bottom);
			if (!isH)
			{
				TPointF tt = p1;
				p1 = p3;
				p3 = tt;
				tt = p2;
				p2 = p4;
				p4 = tt;
			}

			TPointF center = new TPointF((r.Left + r.Right) / 2, (r.Top + r.Bottom) / 2);
			double ang = tl * Math.PI / 180;
			double cos = Math.Cos(ang);
			double sin = Math.Sin(ang);
			RotateX(center, sin, cos, ref p1);
			RotateX(center, sin, cos, ref p2);
			RotateY(center, sin, cos, ref p3);
			RotateY(center, sin, cos, ref p4);

			rb = TUIRectangle.FromLTRB(Math.Min(p1.X, p2.X),
									   Math.Min(p3.Y, p4.Y),
									   Math.Max(p1.X, p2.X),
									   Math.Max(p3.Y, p4.Y));
		}

		/// <summary>
		/// Renders one shape as XML through a FloatParser at resolution 90, with iRow as scale.
		/// Output goes to outStream when it is given; otherwise it is built in memory and returned
		/// as a string. It returns null for comments, missing anchors and sizes that cannot be
		/// computed.
		/// </summary>
		internal static string PercentEncode(Stream outStream, ExcelFile workbook, int ap, TShapeProperties sp, TUIColor QPlaceHolder, double iRow, TSVGExportType Thing, string Namespace, string XmlId, string xmlPath, IEnumerable<TSVGAttribute> extraAttributes, Encoding enc, out TPointF XlsPoints, out TUIRectangle XlsRect)
		{
			XlsPoints = TPointF.Empty;
			XlsRect = TUIRectangle.Empty;
			TUISize addedGuid = TUISize.Empty;

			if (sp.ObjectType == TObjectType.Comment) return null;
			
			TClientAnchor atr = sp.NestedAnchor;
			if (atr == null) return null;

			NancyCookie ranges = new NancyCookie();
			sp.Categories = ap;
			ranges.GetOuterLeft(sp);
			double heightPts;
			double widthPts;
			int wide;
			int height;
			double hDiff;
			double vDiff;
			TUIRectangle allR;
			if (!CalcImageSize(workbook, 90, iRow, sp, ref XlsPoints, ref XlsRect, ref addedGuid, atr, out widthPts, out heightPts, out allR, out wide, out height, out hDiff, out vDiff))
				return null;

			StringBuilder sb = new StringBuilder();
			XmlWriterSettings xws = new XmlWriterSettings();
			if (enc != null)
			{
				xws.Encoding = enc;
			}

			// The writer's automatic declaration is turned off for every export type. For
			// Everything, a declaration carrying the encoding's WebName, or utf-8 when no encoding
			// is given, is written by hand instead.
			xws.OmitXmlDeclaration = Thing != TSVGExportType.Everything;
			XmlWriter xw = outStream == null ? XmlWriter.Create(sb, xws) : XmlWriter.Create(outStream, xws);
			try
			{
				using (OtherSource eval = new OtherSource())
				{
					if (Thing == TSVGExportType.Everything)
					{
						string enc1 = (enc == null ? "utf-8" : enc.WebName);
						xw.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"" + enc1 +"\" standalone = \"no\"");
					}

					// TypeChar writes the root with the shape size in points. TriggerJob and
					// ParseGuid bracket the drawing, and AsyncCall then runs before the document
					// is ended.
					FloatParser li = new FloatParser(xw, Namespace, false);
					li.TypeChar(XmlId, xmlPath, new TUISize(widthPts, heightPts), extraAttributes);
					li.TriggerJob();
					try
					{

						FrameCookie mapper = new FrameCookie(new TUIRectangle(hDiff, vDiff, widthPts, heightPts), iRow );
						MapperRegistry renderer = new MapperRegistry(workbook, li, eval, iRow, THidePrintObjects.None, false, mapper);
						renderer.BaseCtorCall(workbook, ranges, TXlsCellRange.FullRange(), allR, true);
					}
					finally
					{
						li.ParseGuid();
					}
					li.AsyncCall();
					xw.WriteEndDocument();

				}
			}
			finally
			{
				// Closing the writer flushes everything written to the stream or the string
				// builder.
				xw.Close();
			}

			// When outStream was given, the builder received nothing and the returned string has
			// no content.
			return sb.ToString();
		}

		#endregion Public Methods 
	}
}
