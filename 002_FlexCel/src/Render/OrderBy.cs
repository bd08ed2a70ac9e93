using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
#if (MONOTOUCH )
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using CoreGraphics;
using RectangleF = CoreGraphics.CGRect;
using PointF = CoreGraphics.CGPoint;
using Color = UIKit.UIColor;
using Font = UIKit.UIFont;
using ColorConverter = FlexCel.Core.UIColorConverter;
using Bitmap = UIKit.UIImage;
using System.Xml;
using FlexCel.Mdx;
using FlexCel.Pdf;
#elif (MONOANDROID )
using System.Xml;
using FlexCel.Mdx;
using FlexCel.Pdf;
#else
using System.Xml;
#endif
#pragma warning disable 1591

namespace FlexCel.Render
{
    #region DrawObjects
	internal class OrderBy
	{

        #region Variables
		private readonly ExcelFile FXls;
		private readonly SC_ACTION_TYPE FCommands;
		private readonly FindByCommand FPos;
		private readonly double FScaleRatio;
		private readonly THidePrintObjects FHidePrintObjects;
		private readonly bool FPrinting;
		private readonly SearchPane FFind;
		#endregion

		internal OrderBy(ExcelFile aXls, SC_ACTION_TYPE aCommands, FindByCommand aPos, double aScaleRatio, THidePrintObjects aHidePrintObjects, bool aPrinting, SearchPane aFind)
		{
			FXls = aXls;
			FCommands = aCommands;
			FPos = aPos;
			FScaleRatio = aScaleRatio;
			FHidePrintObjects = aHidePrintObjects;
			FPrinting = aPrinting;
			FFind = aFind;
		}

		internal const double FnDo6 = 5.0;

        #region Draw Shapes
        private static bool RotateIfVertical(ref TUIRectangle aRect, double rot)
		{
			for(; rot < 0; rot += 360);
			rot = rot % 360;
			if ((rot >= 45 && rot < 135) || (rot >= 225 && rot < 315))
			{
				double cX = aRect.X + aRect.Width / 2;
				double cY = aRect.Y + aRect.Height / 2;
				double w2 = aRect.Width / 2;
				double h2 = aRect.Height / 2;

				aRect.X = cX - h2;
				aRect.Y = cY - w2;
                double tmp = aRect.Width;
				aRect.Width = aRect.Height;
				aRect.Height = tmp;
				return true;
			}
			return false;
		}

		private bool TryGetObjectRect(TClientAnchor aAnchor, TXlsCellRange clipRange, TUIRectangle objectRect, double Rotation, out TUIRectangle pageRect)
		{
			pageRect = TUIRectangle.Empty;
			TClientAnchor anc = aAnchor;
			if (anc.ChartCoords)
			{
				pageRect = TUIRectangle.FromLTRB(objectRect.Left + FnDo6 + (objectRect.Width-FnDo6*2)*anc.Col1/4000.0, objectRect.Top + FnDo6 + (objectRect.Height-FnDo6*2)*anc.Row1/4000.0, objectRect.Left + FnDo6 + (objectRect.Width-FnDo6*2)*anc.Col2/4000.0, objectRect.Top + FnDo6 + (objectRect.Height-FnDo6*2)*anc.Row2/4000.0);
			}
			else
			{
				if (anc.Col1 > clipRange.Right || anc.Row1 > clipRange.Bottom) return false;
				if (anc.Col2 < clipRange.Left || anc.Row2 < clipRange.Top) return false;
				pageRect = FFind.ShortenThis(clipRange, objectRect, anc);
			}
			pageRect = aAnchor.CalcChildRect(pageRect);
			RotateIfVertical(ref pageRect, Rotation);
			return true;
		}

	    public void ReadAux(IEmbeddedObjects images, ReaderBase reader, TXlsCellRange selectRange, TUIRectangle clientRect, bool isPrinting)
	    {
	        if ((FHidePrintObjects & THidePrintObjects.Images) != 0) return;

	        for (int i = 0; i < reader.ImageLoader; i++)
	        {
	            TShapeProperties shape = reader[i];
	            int index = shape.Capture;

	            if ((shape.Print || isPrinting) && shape.Visible && shape.ObjectType != TObjectType.Comment)
	            {
	                FCommands.MinusEq(GetStatementForObject(shape.ObjectType), shape.GetAlternateText());
	                bool clipStarted = false;
	                bool shadowClipStarted = false;
	                try
	                {
	                    OrderDTO drawPass = new OrderDTO(BehaviorSpec.GroupLocked, 1);
	                    DrawShape(images, index, shape, selectRange, clientRect, drawPass, TClippingStyle.Exclude, TUIRectangle.Empty, false, ref clipStarted, isPrinting, false);

	                    drawPass.LineBottom = BehaviorSpec.CorPublish;
	                    HostSettings shadowType = HostSettings.ErrorOccurred;
	                    if (shape.ShapeOptions != null) shadowType = (HostSettings)shape.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
	                    if (shadowType == HostSettings.AssemblyRefOS || shadowType == HostSettings.UserName)
	                    {
	                        drawPass.StartPos = 2;
	                        DrawShape(images, index, shape, selectRange, clientRect, drawPass, TClippingStyle.None, TUIRectangle.Empty, false, ref shadowClipStarted, isPrinting, false);
	                    }
	                    drawPass.StartPos = 1;
	                    DrawShape(images, index, shape, selectRange, clientRect, drawPass, TClippingStyle.None, TUIRectangle.Empty, false, ref shadowClipStarted, isPrinting, false);
	                }
	                finally
	                {
	                    if (clipStarted) FCommands.BlockAndBail();
	                }

	                bool drawHyperlinks = (FHidePrintObjects & THidePrintObjects.Hyperlynks) == 0;
	                DrawShape(images, index, shape, selectRange, clientRect, new OrderDTO(BehaviorSpec.MissCount, 1), TClippingStyle.None, TUIRectangle.Empty, false, ref shadowClipStarted, isPrinting, drawHyperlinks);
	                FCommands.GetNodeSeq();
	            }
	        }
        }

        private Statement GetStatementForObject(TObjectType aObjectType)
	    {
	        switch(aObjectType)
	        {
	            case TObjectType.Chart:
                    return Statement.SubFactories;
	                
	            default:
                    return Statement.SingleThread;
	        }
	    }

        private void CalcShapeRect(TXlsCellRange clipRange, TUIRectangle clientRect, TShapeProperties shape, TUIRectangle aPrintRect, bool printRectSet, out TUIRectangle rect, out double rot, out bool hasAnchor, out bool addRot, out bool flip)
		{
			addRot = false;
			flip = false;
			rect = new TUIRectangle();
			rot = 0;

			if (shape.ShapeOptions != null)
			{
				rot = shape.ShapeOptions.As1616(TShapeOption.Rotation, 0);
				if (shape.FlipH ^ shape.FlipV) rot = -rot;
			}

			hasAnchor = false;
            if (shape.Anchor != null)
            {
                if (printRectSet)
                {
                    hasAnchor = true;
                    rect = aPrintRect;
                    rect = shape.Anchor.CalcChildRect(rect);
                    RotateIfVertical(ref rect, rot);
                }
                else
                {
                    hasAnchor = TryGetObjectRect(shape.Anchor, clipRange, clientRect, rot, out rect);
                }
            }
			if (hasAnchor)
			{
				if (rot != 0) addRot = true;
				if (shape.FlipH || shape.FlipV) flip = true;
			}
		}

        private void ApplyTransform(TUIRectangle objTextRect, double rot, bool flipH, bool flipV)
        {
            FCommands.AndTest();
            double cX = (objTextRect.Left + objTextRect.Right) / 2;
            double cY = (objTextRect.Top + objTextRect.Bottom) / 2;
            if (rot != 0) FCommands.EqualityTests(cX, cY, -rot);
			if (flipH)
			{
				if (flipV)
				{
					FCommands.GetScopeProps(cX, cY, -1, -1);
					return;
				}
				FCommands.GetScopeProps(cX, cY, -1, 1);
				return;
			}

			if (flipV)
			{
				FCommands.GetScopeProps(cX, cY, 1, -1);
			}

        }

        private static TUIRectangle GetTransformedBounds(TUIRectangle objTextRect, SC_ACTION_TYPE aCommands)
        {
            TPointF topLeft = aCommands.IndexOfItem(new TPointF(objTextRect.Left, objTextRect.Top));
            TPointF topRight = aCommands.IndexOfItem(new TPointF(objTextRect.Right, objTextRect.Top));
            TPointF bottomLeft = aCommands.IndexOfItem(new TPointF(objTextRect.Left, objTextRect.Bottom));
            TPointF bottomRight = aCommands.IndexOfItem(new TPointF(objTextRect.Right, objTextRect.Bottom));

            double left = Math.Min(Math.Min(Math.Min(topLeft.X, topRight.X), bottomLeft.X), bottomRight.X);
            double right = Math.Max(Math.Max(Math.Max(topLeft.X, topRight.X), bottomLeft.X), bottomRight.X);
            double top = Math.Min(Math.Min(Math.Min(topLeft.Y, topRight.Y), bottomLeft.Y), bottomRight.Y);
            double bottom = Math.Max(Math.Max(Math.Max(topLeft.Y, topRight.Y), bottomLeft.Y), bottomRight.Y);

            return TUIRectangle.FromLTRB(left, top, right, bottom);
        }

		internal static void ToQueryString(double aScale, TShapeProperties aShape, ref TUIRectangle aObjTextRect, int aStep)
		{
		    HostSettings shadowType = (HostSettings)aShape.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
		    int shadowOffsetX = (int)aShape.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetX, 25400);
		    int shadowOffsetY = (int)aShape.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetY, 25400);

		    if (aStep == 2)
		    {
		        if (shadowType == HostSettings.AssemblyRefOS || shadowType == HostSettings.UserName)
		        {
                    shadowOffsetX = (int)aShape.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetX, -shadowOffsetX);
                    shadowOffsetY = (int)aShape.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetY, -shadowOffsetY);
                }
			}

			if (shadowType == HostSettings.StateEdit)
			{
				double shadowScaleXToX = aShape.ShapeOptions.As1616(TShapeOption.shadowScaleXToX, 1);
				double shadowScaleYToY = aShape.ShapeOptions.As1616(TShapeOption.shadowScaleYToY, 1);

				double xOffset = shadowOffsetX / 12700.0 * aScale;
				double yOffset = shadowOffsetY / 12700.0 * aScale;

                if (aShape.ShapeOptions.As1616(TShapeOption.shadowOriginX, 0) != -0.5) xOffset += aObjTextRect.Width * (1 - shadowScaleXToX);
                if (aShape.ShapeOptions.As1616(TShapeOption.shadowOriginY, 0) != -0.5) yOffset += aObjTextRect.Height * (1 - shadowScaleYToY);

				aObjTextRect.X += xOffset;
				aObjTextRect.Y += yOffset;
				aObjTextRect.Width = aObjTextRect.Width*shadowScaleXToX;
				aObjTextRect.Height = aObjTextRect.Height*shadowScaleYToY;
			}
			else
			{
				aObjTextRect.X += shadowOffsetX / 12700.0 * aScale;
				aObjTextRect.Y += shadowOffsetY / 12700.0 * aScale;
			}
		}

		private void DrawShape(IEmbeddedObjects images, int index, TShapeProperties shape, TXlsCellRange clipRange, TUIRectangle clientRect, OrderDTO drawPass, TClippingStyle clipping, TUIRectangle printRect, bool printRectSet, ref bool clipStarted, bool aNativePrint, bool drawHyperlinks)
		{
			TUIRectangle objTextRect = new TUIRectangle(0, 0, 0, 0);
			TUIRectangle nextPrintRect;

			bool hasRect = false;
			double rot = 0;
            bool hasRotation = false;
            bool flip = false;
            bool update = true;
			if (drawPass.LineBottom == BehaviorSpec.MissCount || (shape.ShapeOptions != null && shape.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 1)))
			{
			    CalcShapeRect(clipRange, clientRect, shape, printRect, printRectSet, out objTextRect, out rot, out hasRect, out hasRotation, out flip);
			}

			if (hasRect && drawPass.LineBottom != BehaviorSpec.MissCount)
			{
				if (clipping == TClippingStyle.None) ToQueryString(FScaleRatio, shape, ref objTextRect, drawPass.StartPos);
			    if (shape.ShapeOptions != null && IsShadowObscured(shape))
                    drawPass.LineBottom = BehaviorSpec.GroupLocked;
                else
                    update = clipping == TClippingStyle.None;

			}

			if (hasRotation) ApplyTransform(objTextRect, rot, false, false);
			nextPrintRect = objTextRect;
			try
			{
			    if (hasRect && update)
			    {
			        if (!clipStarted && clipping != TClippingStyle.None)
			        {
			            clipStarted = true;
                        FCommands.GetMemberMap();
			        }
			        if (shape.ShapeType >= TShapeType.TextPlainText && shape.ShapeType <= TShapeType.TextCanDown)
			        {
			            Action2 wordArt = new Action2(FCommands, FXls, shape, drawPass, objTextRect, FScaleRatio, clipping);
                        wordArt.TraceTransfer();
			        }

			        if (shape.ShapeType != TShapeType.PictureFrame && shape.ShapeType != TShapeType.HostControl && shape.AsBytes != null)
			        {
                        HostBase ob = new HostBase(FCommands, FXls, shape, drawPass, objTextRect, FScaleRatio, clipping);
			            nextPrintRect = ob.ColumnName16();
			        }
			        else
			        {
			            DrawShapeByType(images, index, shape, drawPass, clipping, aNativePrint, ref objTextRect, ref nextPrintRect);
			        }

			        if (drawHyperlinks && drawPass.LineBottom == BehaviorSpec.MissCount && shape.ShapeOptions != null)
			        {
			            THyperLink aLink = shape.ShapeOptions.AsHyperLink(TShapeOption.pihlShape, null);
			            if (aLink != null)
			            {
			                TUIRectangle cRect = GetTransformedBounds(objTextRect, FCommands);
			                if (aLink.LinkType != THyperLinkType.CurrentWorkbook && aLink.Text != null && aLink.Text.Length > 0)
			                    FCommands.TryAddRule(cRect.X, cRect.Y, cRect.Width, cRect.Height, aLink.Text, aLink.Hint);
			            }
			        }
			    }
			    if (shape.ChildrenCount > 0)
			    {
			        TUIRectangle firstChildPrintRect;
			        bool firstChildHasRect = false;
					double firstChildRotation = 0;
					bool firstChildRotated = false;
                    bool firstChildFlipped = false;
			        try
			        {
			            if (shape.ChildrenCount > 1 && shape.Children(1).ShapeType == TShapeType.NotPrimitive)
			            {
			                CalcShapeRect(clipRange, clientRect, shape.Children(1), printRect, printRectSet, out firstChildPrintRect, out firstChildRotation, out firstChildHasRect, out firstChildRotated, out firstChildFlipped);
			                if (firstChildRotated || firstChildFlipped) ApplyTransform(firstChildPrintRect, firstChildRotation, shape.Children(1).FlipH, shape.Children(1).FlipV);
			                printRect = firstChildPrintRect;
			                printRectSet = true;
			            }
			            for (int i = 2; i <= shape.ChildrenCount; i++)
			            {
			                TShapeProperties child = shape.Children(i);
			                DrawShape(images, index, child, clipRange, clientRect, drawPass, clipping, printRect, printRectSet, ref clipStarted, aNativePrint, drawHyperlinks);
			            }

			        }
			        finally
			        {
			            if (firstChildRotated || firstChildFlipped) FCommands.Test0x0();
			        }
			    }
                if (hasRect && drawPass.LineBottom == BehaviorSpec.MissCount && shape.RotateTextWithShape)
                {
                    GenResult(shape, nextPrintRect);
                }
			}
			finally
			{
			    if (hasRotation) FCommands.Test0x0();
			}

			if (hasRect && drawPass.LineBottom == BehaviorSpec.MissCount && !shape.RotateTextWithShape)
            {
                GenResult(shape, nextPrintRect);
            }
		}

        private bool IsShadowObscured(TShapeProperties shape)
		{
			return shape.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 0);
		}

		private void DrawShapeByType(IEmbeddedObjects images, int index, TShapeProperties shape, OrderDTO drawPass, TClippingStyle clipping, bool nativePrint, ref TUIRectangle objRect, ref TUIRectangle printRect)
		{
            OptionsDialog shapeDrawer = new OptionsDialog(FCommands, FXls, shape, drawPass, objRect, FScaleRatio, clipping);
            if(DrawBasicShape(images, shapeDrawer, index, nativePrint, ref printRect)) return;
            DrawOtherShape(images, shapeDrawer, index, nativePrint, ref printRect);
		}

        private bool DrawBasicShape(IEmbeddedObjects images, OptionsDialog shapeDrawer, int index, bool nativePrint, ref TUIRectangle printRect)
        {
            switch (shapeDrawer.ComboBox)
            {
                case TShapeType.PictureFrame:
                    shapeDrawer.OnEndRequest(images, index);
                    break;

                case TShapeType.Rectangle:
                case TShapeType.FlowChartProcess:
                case TShapeType.TextBox:
                    shapeDrawer.ReadProperty();
                    break;

                case TShapeType.RoundRectangle:
                case TShapeType.FlowChartAlternateProcess:
                    printRect = shapeDrawer.QueryFormatter();
                    break;

                case TShapeType.Ellipse:
                case TShapeType.FlowChartConnector:
                    printRect = shapeDrawer.CreateNullable();
                    break;

                case TShapeType.IsocelesTriangle:
                case TShapeType.FlowChartExtract:
                    printRect = shapeDrawer.GetJobBuilder();
                    break;

                case TShapeType.RightTriangle:
                    printRect = shapeDrawer.BuildStatement();
                    break;

                case TShapeType.Line:
                case TShapeType.StraightConnector1:
                    printRect = shapeDrawer.MoreParens();
                    break;

                case TShapeType.Diamond:
                case TShapeType.FlowChartDecision:
                    printRect = shapeDrawer.ExtractDate();
                    break;

                case TShapeType.Parallelogram:
                    printRect = shapeDrawer.HandleOrderBy(5400);
                    break;

                case TShapeType.FlowChartInputOutput:
                    printRect = shapeDrawer.HandleOrderBy(4320);
                    break;

                case TShapeType.Trapezoid:
                    printRect = shapeDrawer.ParseSpan(5400, false);
                    break;

                case TShapeType.FlowChartManualOperation:
                    printRect = shapeDrawer.ParseSpan(4320, false);
                    break;

                case TShapeType.Octagon:
                    printRect = shapeDrawer.TestReverse();
                    break;

                case TShapeType.Hexagon:
                    printRect = shapeDrawer.CloseBlock(5400);
                    break;

                case TShapeType.FlowChartPreparation:
                    printRect = shapeDrawer.CloseBlock(4320);
                    break;

                case TShapeType.Pentagon:
                    printRect = shapeDrawer.Serializers();
                    break;

                case TShapeType.Plus:
                    printRect = shapeDrawer.SetCapped();
                    break;

                case TShapeType.Can:
                case TShapeType.FlowChartMagneticDisk:
                    printRect = shapeDrawer.HasWildcards();
                    break;

                case TShapeType.Cube:
                    printRect = shapeDrawer.SetBoundary();
                    break;

                case TShapeType.Bevel:
                    printRect = shapeDrawer.SpeedTest();
                    break;

                case TShapeType.FoldedCorner:
                    printRect = shapeDrawer.ShowMenu();
                    break;

                case TShapeType.SmileyFace:
                    printRect = shapeDrawer.BusyTimeout();
                    break;

                case TShapeType.Donut:
                    printRect = shapeDrawer.SendMsgMessage();
                    break;

                case TShapeType.NoSmoking:
                    printRect = shapeDrawer.BogusOneInput();
                    break;

                case TShapeType.Heart:
                    printRect = shapeDrawer.Commands1();
                    break;

                case TShapeType.LightningBolt:
                    printRect = shapeDrawer.GenerateCall();
                    break;

                case TShapeType.Sun:
                    printRect = shapeDrawer.MediaBubbling2();
                    break;

                case TShapeType.Moon:
                    printRect = shapeDrawer.AddBefore();
                    break;

                case TShapeType.Arc:
                    printRect = shapeDrawer.NextLeaf();
                    break;

                case TShapeType.BracketPair:
                    printRect = shapeDrawer.QueryFormatter();
                    break;

                case TShapeType.Plaque:
                    printRect = shapeDrawer.ArrayULong();
                    break;

                default:
                    return false;
            }
	        return true;
        }

        private void DrawOtherShape(IEmbeddedObjects images, OptionsDialog shapeDrawer, int index, bool nativePrint, ref TUIRectangle printRect)
        {
            switch (shapeDrawer.ComboBox)
            {
                #region Callout

                case TShapeType.WedgeRectCallout:
                    printRect = shapeDrawer.ToName(false);
                    break;

                case TShapeType.WedgeRRectCallout:
                    printRect = shapeDrawer.ToName(true);
                    break;

                case TShapeType.WedgeEllipseCallout:
                    printRect = shapeDrawer.CreateNullable();
                    break;
                #endregion

                #region Arrows
                case TShapeType.Arrow:
                    printRect = shapeDrawer.ResolveSetter(false);
                    break;

                case TShapeType.LeftArrow:
                   printRect = shapeDrawer.ResolveSetter(true);
                    break;

                case TShapeType.UpArrow:
                   printRect = shapeDrawer.TranslatedAdd(true);
                    break;

                case TShapeType.DownArrow:
                   printRect = shapeDrawer.TranslatedAdd(false);
                    break;

                case TShapeType.LeftRightArrow:
                   printRect = shapeDrawer.AsNumberValue();
                    break;

                case TShapeType.UpDownArrow:
                   printRect = shapeDrawer.GetCookieName();
                    break;

                case TShapeType.QuadArrow:
                case TShapeType.QuadArrowCallout:
                   printRect = shapeDrawer.IsAccessibleAs();
                    break;

                case TShapeType.NotchedRightArrow:
                   printRect = shapeDrawer.TestBit();
                    break;

                case TShapeType.StripedRightArrow:
                   printRect = shapeDrawer.Invariants();
                    break;

                case TShapeType.HomePlate:
                   printRect = shapeDrawer.GetBodyBytes();
                    break;

                case TShapeType.Chevron:
                   printRect = shapeDrawer.EmptyIndexer();
                    break;
                #endregion

                #region Seals
                case TShapeType.Seal4:
                   printRect = shapeDrawer.LocateOrder(1, 8000);
                    break;

                case TShapeType.Seal8:
                   printRect = shapeDrawer.LocateOrder(2, 2800);
                    break;

                case TShapeType.Seal16:
                   printRect = shapeDrawer.LocateOrder(4, 2800);
                    break;

                case TShapeType.Seal24:
                   printRect = shapeDrawer.LocateOrder(6, 2800);
                    break;

                case TShapeType.Seal32:
                   printRect = shapeDrawer.LocateOrder(8, 2800);
                    break;

                case TShapeType.Star:
                   printRect = shapeDrawer.DumpObject();
                    break;

                case TShapeType.IrregularSeal1:
                   printRect = shapeDrawer.FuncForWrapper();
                    break;

                case TShapeType.IrregularSeal2:
                   printRect = shapeDrawer.CompareType();
                    break;
                #endregion

                #region Flowchart
                case TShapeType.FlowChartTerminator:
                    printRect = shapeDrawer.IsEvaluator();
                    break;

                case TShapeType.FlowChartManualInput:
                    printRect = shapeDrawer.TryGetByFirst();
                    break;

                case TShapeType.FlowChartPunchedCard:
                    printRect = shapeDrawer.RemoveCalendar();
                    break;

                case TShapeType.FlowChartSummingJunction:
                    printRect = shapeDrawer.IdForType();
                    break;

                case TShapeType.FlowChartOr:
                    printRect = shapeDrawer.AppendMessage();
                    break;

                case TShapeType.FlowChartCollate:
                    printRect = shapeDrawer.TestIndexOf();
                    break;

                case TShapeType.FlowChartSort:
                    printRect = shapeDrawer.SearchMulti();
                    break;

                case TShapeType.FlowChartMerge:
                    printRect = shapeDrawer.DoSend();
                    break;

                case TShapeType.FlowChartOnlineStorage:
                    printRect = shapeDrawer.RunUpdate();
                    break;

                case TShapeType.FlowChartDelay:
                    printRect = shapeDrawer.JsonAndHtml();
                    break;

                case TShapeType.FlowChartOffpageConnector:
                    printRect = shapeDrawer.GetCaretPoint();
                    break;

                case TShapeType.FlowChartDisplay:
                    printRect = shapeDrawer.GetIndent();
                    break;

                case TShapeType.FlowChartPredefinedProcess:
                    printRect = shapeDrawer.TestDivideInt();
                    break;

                case TShapeType.FlowChartInternalStorage:
                    printRect = shapeDrawer.AssertMapping();
                    break;
                #endregion
                case TShapeType.HostControl:
                    printRect = DrawControl(images, shapeDrawer, index, FPos, nativePrint);
                    break;

                default:
                    printRect = shapeDrawer.JobsResumed();
                    break;
            }
        }

        private TUIRectangle DrawControl(IEmbeddedObjects images, OptionsDialog shapeDrawer, int index, FindByCommand aPos, bool nativePrint)
        {
            switch (shapeDrawer.ProcID.ObjectType)
            {
                case TObjectType.Chart:
                    TypeListEquals(new AttrRegSym(shapeDrawer), index, aPos, nativePrint);
                    return shapeDrawer.OnStage;

                case TObjectType.CheckBox:
                    shapeDrawer.OnEndRequest(images, index);
                    return shapeDrawer.IsInRole(index);

                case TObjectType.OptionButton:
                    shapeDrawer.OnEndRequest(images, index);
                    return shapeDrawer.EnumWindows(index);

                case TObjectType.GroupBox:
                    return shapeDrawer.FindBaseEvents(index);

                case TObjectType.Button:
                    shapeDrawer.OnEndRequest(images, index);
                    return shapeDrawer.BuildEvent();

                case TObjectType.ComboBox:
                    shapeDrawer.OnEndRequest(images, index);
                    return shapeDrawer.StringRepeat(index, FPos, FPrinting, FFind);

                case TObjectType.ListBox:
                    shapeDrawer.OnEndRequest(images, index);
                    return shapeDrawer.SignRequest(index, FPos, FPrinting, FFind);

                case TObjectType.Spinner:
                    shapeDrawer.OnEndRequest(images, index);
                    return shapeDrawer.CheckField(index, FPos, FPrinting, FFind);

                case TObjectType.ScrollBar:
                    shapeDrawer.OnEndRequest(images, index);
                    return shapeDrawer.GetNamedColor(index, FPos, FPrinting, FFind);

                default:
                    shapeDrawer.OnEndRequest(images, index);
                    return shapeDrawer.OnStage;
            }
        }


        /// <summary>
        /// Do not use it with non chart objects.
        /// </summary>
        public void TypeListEquals(
            AttrRegSym aTag, int index, FindByCommand aPos, bool aPrinting)
        {
            ExcelChart aChart = aTag.MaxAgeToken.GetChart(index, aTag.ProcID.ObjectPathAbsolute);
            if (aChart == null || aChart.SeriesCount == 0) return;

            aTag.Pluralize(aChart, aPos);
            ReaderBase chartObjects = new ReaderBase();
            for (int iShape = 1; iShape <= aChart.ObjectCount; iShape++)
            {
                TShapeProperties sp = aChart.GetObjectProperties(iShape,true);
                sp.Capture = iShape;
                chartObjects.GetPrevNode(sp);
            }
            if (chartObjects.ImageLoader > 0) ReadAux(aChart, chartObjects, new TXlsCellRange(1, 1, 1, 1), aTag.OnStage, aPrinting);
        }

        #endregion

        #region DrawTextBox

        internal void GenResult(TShapeProperties shape, TUIRectangle rect)
		{
		    if (shape.Text == null || shape.Text.Length == 0) return;
			FCommands.GetMemberMap();
			try
			{
				double marginLeft = shape.ShapeOptions.AsSignedLong(TShapeOption.dxTextLeft, 91440) / 12700.0;
				double marginRight = shape.ShapeOptions.AsSignedLong(TShapeOption.dxTextRight, 91440) / 12700.0;
				double marginTop = shape.ShapeOptions.AsSignedLong(TShapeOption.dyTextTop, 45720) / 12700.0;
				double marginBottom = shape.ShapeOptions.AsSignedLong(TShapeOption.dyTextBottom, 45720) / 12700.0;

				if (shape.ShapeOptions.AsBool(TShapeOption.fFitTextToShape, false, 3))
                {
                    marginLeft = 1.44;
                    marginRight = 0;
                    marginTop = 1.80;
                    marginBottom = 0;
                }

				TUIRectangle insideMargins = new TUIRectangle(rect.Left + marginLeft, rect.Top + marginTop, rect.Width - marginLeft - marginRight, rect.Height - marginTop - marginBottom);

                bool wrapText = true;
                THFlxAlignment horAlign = THFlxAlignment.left;
                TVFlxAlignment verAlign = TVFlxAlignment.top;
				HtmlStylizer anchoring = HtmlStylizer.NButton;
				Errors orientation = Errors.AutoHideDelay;
				switch ((shape.TextFlags & 0x70) >> 4)
				{
					case 2:
						orientation = Errors.Position1;
						verAlign = TVFlxAlignment.center;
						break;
					case 3:
						orientation = Errors.PositionStack;
						verAlign = TVFlxAlignment.bottom;
						break;
					case 4:
						orientation = Errors.AutoHideDelay;
						verAlign = TVFlxAlignment.justify;
						break;
				}
				switch ((shape.TextFlags & 0x0E) >> 1)
				{
					case 2:
						anchoring = HtmlStylizer.Event7;
						horAlign = THFlxAlignment.center;
						break;
					case 3:
						anchoring = HtmlStylizer.XamlNamespace;
						horAlign = THFlxAlignment.right;
						break;
					case 4:
						anchoring = HtmlStylizer.NButton;
						horAlign = THFlxAlignment.justify;
						break;
				}

				double rotation = 0;
				bool stackedVertical = false;

				switch (shape.TextRotation)
				{
					case 1:
						stackedVertical = true;
						break;
					case 2:
						rotation = 90;
						break;
					case 3:
						rotation = -90;
						break;

				}

				TUIColor textColor = FlexCel.Core.Colors.Black;
				TFlxFont textFont = new TFlxFont();
				textFont.Name = "Arial";
				textFont.Size20 = 200;

				if (shape.ShapeThemeFont != null)
				{
					TThemeFontScheme fontScheme = FXls.GetThemeNoClone().Elements.FontScheme;
					TThemeFont themeFontUsed  = null;
					switch (shape.ShapeThemeFont.ThemeScheme)
					{
						case TFontScheme.None:
							themeFontUsed = null;
							break;

						case TFontScheme.Minor:
							themeFontUsed = fontScheme.MinorFont;
							break;

						case TFontScheme.Major:
							themeFontUsed = fontScheme.MajorFont;
							break;
					}

					if (themeFontUsed != null)
					{
						textFont.Name = themeFontUsed.Latin.TypefaceName(FXls);
						textColor = shape.ShapeThemeFont.ThemeColor.ToColor(FXls);
					}
				}


                MyWrapper f = new MyWrapper(TFlxFontStyles.None);
				FCommands.MinusEq(FlexCel.Core.Statement.ProcessName, null);
                Create ms = new Create(TestEvalNoArgs(shape.TextAsRichString(FXls)), TFlxReadingOrder.Context);

				TextEngine.ImplicitCast(FXls, FCommands, FPos, FScaleRatio, FPrinting, FFind, -1, -1, ref insideMargins, ref rect, null, true, false, 0, wrapText, false, 
                    horAlign, verAlign, rotation, stackedVertical, textFont, ref textColor, ref f, ref anchoring, orientation, 0, ms, false, true, 
                    0, null, false, false);
				FCommands.GetNodeSeq();
			}
			finally
			{
				FCommands.BlockAndBail();
			}
		}

        internal static TRichString TestEvalNoArgs(TRichString s)
        {
            return s.Replace("\t", "        ");
        }

        #endregion

        #region Interface Functions
        public static TUIImage OnNewRequest(ExcelFile aXls, double dpi, TUISmoothingMode smoothingMode, bool antiAlias, TUIInterpolationMode interpolationMode, int objectIndex, TShapeProperties shapeProperties, bool returnImage, TUIColor backgroundColor, double scaleRatio, out TPointF origin, out TUIRectangle imageRect, out TUISize imageSize)
		{
			TShapeProperties shape = shapeProperties;
			origin = TPointF.Empty;
			imageRect = TUIRectangle.Empty;
			imageSize = TUISize.Empty;
			if (shape.ObjectType == TObjectType.Comment) return null;

			if (shape.ObjectPathAbsolute.Length > 2 && shape.ObjectPathAbsolute.EndsWith("\\0")) shape = aXls.GetObjectProperties(-1, shape.ObjectPathAbsolute.Substring(0,shape.ObjectPathAbsolute.Length - 2), true);

			TClientAnchor anchor = shape.NestedAnchor;
			if (anchor == null) return null;

			ReaderBase reader = new ReaderBase();

			shape.Capture = objectIndex;
			reader.GetPrevNode(shape);

			double width, height;
			int pixelWidth, pixelHeight;
		    double offsetX, offsetY;
		    TUIRectangle pageRect;
			if (!CalcImageSize(aXls, dpi, scaleRatio, shape, ref origin, ref imageRect, ref imageSize, anchor, out width, out height, out pageRect, out pixelWidth, out pixelHeight, out offsetX, out offsetY)) return null;
			if (!returnImage) return null;

			using (AssemblyToken img = AssemblyToken.TestOneDouble(dpi, smoothingMode, antiAlias, interpolationMode, backgroundColor, pixelWidth, pixelHeight))
			{
				using (FindByCommand aPos = new FindByCommand())
				{
					SC_ACTION_TYPE aCommands = img.Containing();
					aCommands.BindConvert();
					try
					{
						EditActions aFind = new EditActions(new TUIRectangle(offsetX, offsetY, width, height), scaleRatio);
						OrderBy pl = new OrderBy(aXls, aCommands, aPos, scaleRatio, THidePrintObjects.None, false, aFind);
						pl.ReadAux(aXls, reader, TXlsCellRange.FullRange(), pageRect, true);
					}
					finally
					{
						aCommands.Shorthand();
					}
				}
				return img.SerializeList();
			}
		}

        private static bool CalcImageSize(ExcelFile aXls, double dpi, double scaleRatio, TShapeProperties shape, ref TPointF origin, ref TUIRectangle imageRect, ref TUISize imageSize, TClientAnchor anchor, out double width, out double height, out TUIRectangle pageRect, out int pixelWidth, out int pixelHeight, out double offsetX, out double offsetY)
		{
			pageRect = TUIRectangle.Empty;
			pixelWidth = 0;
			pixelHeight = 0;
			offsetX = 0;
			offsetY = 0;
			double rot = 0;
			if (shape.ShapeOptions != null)
			{
				rot = shape.ShapeOptions.As1616(TShapeOption.Rotation, 0);
				if (shape.FlipH ^ shape.FlipV) rot = -rot;
			}

			width = 0;
			height = 0;
			TClientAnchor anc = anchor;
			TUISize scale = new TUISize(1,1);
			string absPath = shape.ObjectPathAbsolute;
			if (anc.ChildAnchor != null || NeedsChildAnchorScaling(absPath))
			{
				if (!GetAnchorForPath(aXls, absPath, ref anc, ref scale)) return false;
			}
			anc.CalcImageCoordsInPoints(ref height, ref width, aXls);
			height = height * scale.Height;
			width = width * scale.Width;
			if (width < 0 || height < 0) return false;

			if (width == 0 && height == 0) return false;

			imageRect = new TUIRectangle(0, 0, width*scaleRatio, height*scaleRatio);
			bool rotated = RotateIfVertical(ref imageRect, rot);
			pageRect = CalcBoundingRect(imageRect.Height, imageRect.Width, shape, rot);

			pixelWidth = (int)Math.Ceiling(pageRect.Width*dpi/72) + 1;
			pixelHeight = (int)Math.Ceiling(pageRect.Height*dpi/72) + 1;
			imageSize = new TUISize(pixelWidth, pixelHeight);

			imageRect = new TUIRectangle(pageRect.Left, pageRect.Top, pixelWidth * 72.0/dpi, pixelHeight * 72.0/dpi);
			offsetX = rotated ? (height - width) / 2 - pageRect.X : -pageRect.X;
			offsetY = rotated ? -(height - width) / 2 - pageRect.Y : -pageRect.Y;

			origin = new TPointF(anc.Dx1Points(aXls) - offsetX, anc.Dy1Points(aXls) - offsetY);
			return true;
		}

        private static bool NeedsChildAnchorScaling(string ap)
        {
            if (string.IsNullOrEmpty(ap)) return false;
            return ap.Substring(1).Contains("\\");
        }

        private static bool GetAnchorForPath(ExcelFile aXls, string ap, ref TClientAnchor anc, ref TUISize scale)
        {
            string apc = ap;
            if (!apc.StartsWith("\\")) return false;
            apc = apc.Substring(1);

            int p = apc.IndexOf("\\");
            if (p < 0) p = apc.Length;

            if (p <= 0) return false;
            apc = apc.Substring(0, p);

            int firstObjectIndex;
            if (!Int32.TryParse(apc, out firstObjectIndex)) return false;

            TShapeProperties sp = aXls.GetObjectProperties(firstObjectIndex, true);
            anc = sp.NestedAnchor;
            p++;
            while(p + 1 < ap.Length)
            {
                int p2 = ap.IndexOf("\\", p + 1);
                if (p2 < 0) p2 = ap.Length;
                int child;
                if (!Int32.TryParse(ap.Substring(p + 1, p2 - p - 1), out child)) return false;
                if (child < 0 || child >= sp.ChildrenCount) return false;

                sp = sp.Children(child + 1);
                if (sp.NestedAnchor == null || sp.NestedAnchor.ChildAnchor == null) return false;
                TChildAnchor ca = sp.NestedAnchor.ChildAnchor;

                scale.Width *= ca.Dx2 - ca.Dx1;
                if (scale.Width < 0) return false;
                scale.Height *= ca.Dy2 - ca.Dy1;
                if (scale.Height < 0) return false;

                p = p2;
            }
            return true;
        }

        private static TUIRectangle CalcBoundingRect(double height, double width, TShapeProperties shapeProperties, double angle)
        {
            TUIRectangle r = new TUIRectangle(0, 0, width, height);
            TUIRectangle toReturn = r;
            AddRotationAndShadow(shapeProperties, r, ref toReturn, angle);
            return toReturn;
        }

        private static void AddRotationAndShadow(TShapeProperties shape, TUIRectangle rect, ref TUIRectangle newRect, double angle)
        {
            RotateBounds(shape, newRect, ref newRect, angle);
            if (shape.ShapeOptions != null && shape.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 1)) //needs to be calculated after rotation
            {
                int max = 1;
                HostSettings shadowType = HostSettings.ErrorOccurred;
                if (shape.ShapeOptions != null) shadowType = (HostSettings)shape.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
                if (shadowType == HostSettings.AssemblyRefOS || shadowType == HostSettings.UserName) max = 2;
                for (int j = 0; j < max; j++)
                {
                    TUIRectangle rect2 = rect;
                    ToQueryString(1, shape, ref rect2, j + 1);
                    rect2.MakePositive();

                    RotateBounds(shape, rect2, ref rect2, angle);
                    newRect = TUIRectangle.Union(rect2, newRect);
                }
            }
        }

        private static void RotateX(TPointF origin, double sin, double cos, ref TPointF point)
        {
            point.X = origin.X + (point.X - origin.X) * cos - (origin.Y - point.Y) * sin;
        }

        private static void RotateY(TPointF origin, double sin, double cos, ref TPointF point)
        {
            point.Y = origin.Y - ((point.X - origin.X) * sin + (origin.Y - point.Y) * cos);
        }

        private static void RotateBounds(TShapeProperties shape, TUIRectangle rect, ref TUIRectangle newRect, double angle)
        {
            if (angle == 0) return;
            double angle2 = -angle;
            for (; angle2 < 0; angle2 += 360);
            angle2 = angle2 % 360;

            bool switchPoints = !((angle2 < 90) || ((angle2 > 180) && (angle2 < 270)));

            TPointF pointA = new TPointF(newRect.Right, newRect.Bottom);
            TPointF pointB = new TPointF(newRect.Left, newRect.Top);
            TPointF pointC = new TPointF(newRect.Right, newRect.Top);
            TPointF pointD = new TPointF(newRect.Left, newRect.Bottom);

            if (switchPoints)
            {
                TPointF tmp = pointA;
                pointA = pointC;
                pointC = tmp;

                TPointF tmp2 = pointB;
                pointB = pointD;
                pointD = tmp2;
            }

            TPointF center = new TPointF((rect.Left + rect.Right) / 2, (rect.Top + rect.Bottom) / 2);
            double angleRad = angle2 * Math.PI / 180;
            double cos = Math.Cos(angleRad);
            double sin = Math.Sin(angleRad);

            RotateX(center, sin, cos, ref pointA);
            RotateX(center, sin, cos, ref pointB);
            RotateY(center, sin, cos, ref pointC);
            RotateY(center, sin, cos, ref pointD);

            newRect = TUIRectangle.FromLTRB(Math.Min(pointA.X, pointB.X), Math.Min(pointC.Y, pointD.Y), Math.Max(pointA.X, pointB.X), Math.Max(pointC.Y, pointD.Y));
        }

		internal static string GetValueText(System.IO.Stream aStream, ExcelFile aXls, int aObjectIndex, TShapeProperties aShape, TUIColor aBackgroundColor, double aScaleRatio, TSVGExportType aExportType, string aName, string aTitle, string aDescription, IEnumerable<TSVGAttribute> aExtraAttributes, Encoding aEncoding, out TPointF aOrigin, out TUIRectangle aImageRect)
		{
            aOrigin = TPointF.Empty;
            aImageRect = TUIRectangle.Empty;
		    TUISize imageSize = TUISize.Empty;
			if (aShape.ObjectType == TObjectType.Comment) return null;


			TClientAnchor anchor = aShape.NestedAnchor;
			if (anchor == null) return null;

			ReaderBase aReader = new ReaderBase();

			aShape.Capture = aObjectIndex;
			aReader.GetPrevNode(aShape);

		    double width;
		    double height;
		    int pixelWidth;
		    int pixelHeight;
		    double offsetX;
		    double offsetY;
		    TUIRectangle pageRect;
			if (!CalcImageSize(aXls, 90, aScaleRatio, aShape, ref aOrigin, ref aImageRect, ref imageSize, anchor, out width, out height, out pageRect, out pixelWidth, out pixelHeight, out offsetX, out offsetY)) return null;

		    StringBuilder sb = new StringBuilder();
		    XmlWriterSettings settings = new XmlWriterSettings();
            if (aEncoding != null) settings.Encoding = aEncoding;

		    settings.OmitXmlDeclaration = aExportType != TSVGExportType.FullDoc;

            XmlWriter writer = aStream == null ?
                XmlWriter.Create(sb, settings) :
                XmlWriter.Create(aStream, settings);

		    try
		    {
		        using (FindByCommand aPos = new FindByCommand())
		        {
		            if (aExportType == TSVGExportType.FullDoc)
		            {
		                string encoding = aEncoding == null ? "utf-8" : aEncoding.WebName;

		                writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"" + encoding + "\" standalone = \"no\"");
		            }

		            SearchScope svgW = new SearchScope(writer, aName, false);
                    svgW.TestDbMetadata(aTitle, aDescription, new TUISize(width, height), aExtraAttributes);
		            svgW.BindConvert();
		            try
		            {
		                EditActions aFind = new EditActions(new TUIRectangle(offsetX, offsetY, width, height), aScaleRatio);
		                OrderBy pl = new OrderBy(aXls, svgW, aPos, aScaleRatio, THidePrintObjects.None, false, aFind);
		                pl.ReadAux(aXls, aReader, TXlsCellRange.FullRange(), pageRect, true);
		            }
		            finally
		            {
		                svgW.Shorthand();
		            }
                    svgW.PhaseTwo();
                    writer.WriteEndDocument();
		        }
		    }
		    finally
		    {
                writer.Close();
		    }
		    return sb.ToString();
		}
		#endregion

	}
    #endregion
}
