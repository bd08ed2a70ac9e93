using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;
#if MONOMAC
using UIColor = MonoMac.AppKit.NSColor;
using CGContext = MonoMac.CoreGraphics.CGContext;
using UIImage = MonoMac.AppKit.NSImage;
using CGContextPdfBoxBox = MonoMac.CoreGraphics.CGContextPdfBoxBox;
#else
#if MONOTOUCH
using UIColor = MonoTouch.UIKit.UIColor;
using CGContext = MonoTouch.CoreGraphics.CGContext;
using UIImage = MonoTouch.UIKit.UIImage;
using CGContextPdfBoxBox = MonoTouch.CoreGraphics.CGContextPdfBoxBox;
#endif
#endif

namespace FlexCel.Render
{
	/// <summary>
	/// An adapter class that finds out the area covered by the text drawn on it. 
	/// </summary>
	internal class SimpleAssign : StopHost
	{
		StopHost isContinue;
		double minX = -1;
		double minY = -1;
		double maxX = -1;
		double maxY = -1;
		bool hasBounds = false;
		double[] transform = new double[] {1,0,0,1,0,0};
		Stack<double[]> states = new Stack<double[]>();

		public SimpleAssign(StopHost resources)
		{
			this.isContinue = resources;
		}

		public TUIBrush ParentElement
		{
			get { return null; }
		}

		public TUIBrush SourceTypeID
		{
			get { return null; }
		}

		public TUIRectangle TagSet
		{
			get { return isContinue.TagSet; }
		}

		public int IsShiftMasked
		{
			get { return -1; }
		}

		public TUIPen EventStreamId
		{
			get { return null; }
		}

		public bool IsBase
		{
			get { return false; }
		}

		public void CheckSwitch(double x, double y, double w, double h, string text)
		{}

		public void TestServers(double x, double y, double w, double h, string text, string tip)
		{}

		public void ContainsAll(double x1, double y1, double x2, double y2, int kind, double w, double h)
		{}

		public void Process32First()
		{}

		public void GetMethodProps()
		{ }

		public void CreateBehavior(TUIPen pen, TUIBrush brush, TPointF[] points)
		{ }

		public void CreateLines(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle clip)
		{ }

		public void TestQueryIn(TUIPen pen, TUIBrush brush, TPointF[][] points, TClippingStyle clip)
		{ }

		public void GetStateAsync(TUIPen pen, TUIBrush brush, TPointF[] points)
		{ }

		public void ReadSignature(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle clip)
		{ }

		public void CompileQuery(TUIPen pen, TUIBrush brush, double x, double y, double width, double height)
		{ }

		public void CheckCount(TUIImage image, TUIRectangle destRect, TUIRectangle srcRect, long bmpLength, int bmpWidth, int bmpHeight, int planes, TUIColor imageAlphaColor, Stream stream)
		{}

		public void TestMoveTo(TUIPen pen, double x1, double y1, double x2, double y2)
		{ }

		public void BuildGraph(TUIPen pen, TPointF[] points)
		{ }

		public void PagesFromSize(TUIPen pen, double x, double y, double width, double height)
		{ }

		public void SetLoadedEvent(FieldFill str, TUIFont font, TUIBrush brush, ref double x, double y, bool advanceX, double auxValue, LeafVBClass format)
		{
			TUISize size = isContinue.InitObj1(str, font, format);
			TPointF p1 = new TPointF(x, y - size.Height);
			TPointF p2 = new TPointF(x, y);
			TPointF p3 = new TPointF(x + size.Width, y - size.Height);
			TPointF p4 = new TPointF(x + size.Width, y);

			p1 = StoreTrigger(p1);
			p2 = StoreTrigger(p2);
			p3 = StoreTrigger(p3);
			p4 = StoreTrigger(p4);

			double minX = Math.Min(Math.Min(Math.Min(p1.X, p2.X), p3.X), p4.X);
			double minY = Math.Min(Math.Min(Math.Min(p1.Y, p2.Y), p3.Y), p4.Y);
			double maxX = Math.Max(Math.Max(Math.Max(p1.X, p2.X), p3.X), p4.X);
			double maxY = Math.Max(Math.Max(Math.Max(p1.Y, p2.Y), p3.Y), p4.Y);

			if (!hasBounds)
			{
				hasBounds = true;
				this.minX = minX;
				this.minY = minY;
				this.maxX = maxX;
				this.maxY = maxY;
			}
			else
			{
				if (minX < this.minX) this.minX = minX;
				if (minY < this.minY) this.minY = minY;
				if (maxX > this.maxX) this.maxX = maxX;
				if (maxY > this.maxY) this.maxY = maxY;
			}

			if (advanceX) x += size.Width;
		}

		public double CollectNodes(double x, TFlxReadingOrder readingOrder)
		{
			return x;
		}

		private TUISize TransformSize(TUISize xyzbox)
		{
			TPointF p = StoreTrigger(new TPointF(xyzbox.Width, xyzbox.Height));
			TPointF o = StoreTrigger(TPointF.Empty);
			return new TUISize(p.X - o.X, p.Y - o.Y);
		}

		public void PrintModifiers(FieldFill str, TUIFont font, TUIPen pen, TUIBrush brush, ref double x, double y, bool advanceX, double auxValue, LeafVBClass format)
		{
			SetLoadedEvent(str, font, brush, ref x, y, advanceX, auxValue, format);
		}

		public void GetFunctions(TUIBrush brush, TUIRectangle rect)
		{ }

		public void ReadChars(TUIBrush brush, TUIRectangle rect, TClippingStyle clip)
		{ }

		public void TestSetByIndex(TUIBrush brush, double x, double y, double width, double height)
		{ }

		public double UpdateMetadata(TUIFont font)
		{
			return font.FontDescent();
		}

		public double ClassNameTest(TUIFont font)
		{
			return font.FontLinespacing();
		}

		public double[] GetParent()
		{
			return transform;
		}

		public TUISize InitObj1(FieldFill str, TUIFont font, LeafVBClass format)
		{
			return GetFieldsImpl(str, font, TPointF.Empty, format);
		}

		public TUISize GetFieldsImpl(FieldFill str, TUIFont font, TPointF stringOrigin, LeafVBClass format)
		{
			return TransformSize(isContinue.GetFieldsImpl(str, font, stringOrigin, format));
		}

		public TUISize CreateClassMap(FieldFill str, TUIFont font, LeafVBClass format)
		{
			return TransformSize(isContinue.CreateClassMap(str, font, format));
		}

		public void WithUsingScope()
		{}

		public void EmitLong()
		{}

		public void NilIsNull()
		{
			OnClickDock();
		}

		public void OnClickDock()
		{
			transform = states.Pop();
		}

		public void HandleProvider(double x, double y, double angle)
		{
			ConcatTransform(x, y);
			Rotate(-angle);
			ConcatTransform(-x, -y);
		}

		private void ConcatTransform(double dx, double dy)
		{
			transform[4] += dx * transform[0] + dy * transform[2];
			transform[5] += dx * transform[1] + dy * transform[3];
		}

		private void Rotate(double angle)
		{
			double rangle = angle * Math.PI / 180;
			double s = Math.Cos(rangle);
			double c = Math.Sin(rangle);
			double t; int i;
			for (i = 0; i < 2; i++)
			{
				t = transform[i] * s + transform[2 + i] * c;
				transform[2 + i] = -transform[i] * c + transform[2 + i] * s;
				transform[i] = t;
			}
		}

		public void ParseType()
		{
			states.Push((double[]) transform.Clone());
		}

		public void CheckState()
		{
			ParseType();
		}

		public void SetFieldValue(double sx, double sy)
		{
			transform[0] *= sx;
			transform[1] *= sx;
			transform[2] *= sy;
			transform[3] *= sy;
		}

		public void Unregister(TUIRectangle rect)
		{
		}

		public void EmitMain(TUIRectangle rect)
		{
		}

		public void HiWord(int first, int second)
		{ }

		public void SetTest(TableInfo tableInfo, string text)
		{ }

		public void MixedMethod()
		{ }

		public void GetByNumber(int first, int second)
		{ }

		public TPointF StoreTrigger(TPointF p)
		{
			return BatchInsert(p, transform);
		}

		public TPointF BatchInsert(TPointF p, double[] matrix)
		{
			return new TPointF(matrix[0] * p.X + matrix[2] * p.Y + matrix[4], matrix[1] * p.X + matrix[3] * p.Y + matrix[5]);
		}

		internal TUIRectangle GetLargestRgn()
		{
			return TUIRectangle.FromLTRB(minX, minY, maxX, maxY);
		}
	}
}
