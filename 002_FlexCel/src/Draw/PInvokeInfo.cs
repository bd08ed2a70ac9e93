/*
 * Converts between FlexCel's drawing types and System.Drawing types, and provides an off-screen
 * GDI+ drawing surface and an octree-style color quantizer. The conversion helpers copy arrays
 * element by element, and any null input array becomes an empty result. HeapNode owns a bitmap and
 * the Graphics drawn on it until ForMethod hands the bitmap to an image object. TreeSet takes
 * pixel colors one at a time through ReadNamedArg, merges tree nodes until the leaf count fits the
 * palette size in GetTooltip, and then maps colors to palette indices with LoadLibrary.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace FlexCel.Draw
{
	internal static class PInvokeInfo
	{
		#region FlexCel Helper functions
		/// <summary>
		/// Passes each point to RouteParameter.TestPut by reference, so the caller's array may be
		/// changed. It returns null when every call succeeded, and otherwise the float copy of all
		/// the points.
		/// </summary>
		public static PointF[] RemoveAccent(TPointF[] points)
		{
			bool allValid = true;
			PointF[] ret = new PointF[points.Length];

			for (int i = 0; i < points.Length; i++)
			{
				if (!RouteParameter.TestPut(ref points[i])) allValid = false;
				ret[i] = new PointF((float)points[i].X, (float)points[i].Y);
			}

			return allValid? null: ret;
		}
		#endregion

		#region Units

		/// <summary>
		/// Widens each float to a double; a null input gives an empty array instead of null.
		/// </summary>
		internal static double[] InsertAfter(float[] numbers)
		{
			if (numbers == null) return new double[0];

			double[] ret = new double[numbers.Length];
			for (int i = 0; i < numbers.Length; i++)
				ret[i] = numbers[i];

			return ret;
		}

		#endregion

		#region Color

		/// <summary>
		/// Converts each color with the explicit TUIColor-to-Color cast; a null input gives an
		/// empty array.
		/// </summary>
		internal static Color[] ArrayEnum(TUIColor[] colors)
		{
			if (colors == null) return new Color[0];

			Color[] ret = new Color[colors.Length];
			for (int i = 0; i < colors.Length; i++) ret[i] = (Color)colors[i]; 
			return ret;
		}

		internal static TUIColor[] SpecifiedTest(Color[] dotNetValues)
		{
			if (dotNetValues == null) return new TUIColor[0];

			TUIColor[] ret = new TUIColor[dotNetValues.Length];
			for (int i = 0; i < dotNetValues.Length; i++)
				ret[i] = (TUIColor)dotNetValues[i];
			return ret;
		}

		/// <summary>
		/// Copies each gradient stop into the matching slot of a GDI+ ColorBlend, narrowing
		/// positions to float.
		/// </summary>
		internal static ColorBlend MetadataHeaps(TUIColorBlend blend)
		{
			ColorBlend ret = new ColorBlend(blend.Count);
			for (int i = 0; i < blend.Count; i++)
			{
				ret.Positions[i] = (float)blend[i].Position;
				ret.Colors[i] = (Color)blend[i].Color;
			}
			return ret;
		}

		internal static TUIColorBlend CloseAsync(ColorBlend dotNet)
		{
			TUIColorBlend ret = new TUIColorBlend(dotNet.Positions.Length);
			for (int i = 0; i < dotNet.Positions.Length; i++)
			{
				ret[i] = new TUIGradientStop(dotNet.Positions[i], (TUIColor)dotNet.Colors[i]);
			}
			return ret;
		}
		#endregion
	}

	internal static class BehaviorNode
	{
		/// <summary>
		/// Interpolates each RGB channel linearly by a. For example, R values 0 and 200 with a =
		/// 0.5 give 100.
		/// </summary>
		private static TUIColor WriteReadWrite(TUIColor c1, TUIColor c2, double a)
		{
			return TUIColor.FromArgb((int)(byte)(c1.R + (c2.R - c1.R) * a), (int)(byte)(c1.G + (c2.G - c1.G) * a), (int)(byte)(c1.B + (c2.B - c1.B) * a));
		}

		/// <summary>
		/// Turns a GDI+ Blend of factors into explicit color stops. Each factor picks a color
		/// between minColor and maxColor.
		/// </summary>
		public static TUIColorBlend SimpleCast(Blend blend, TUIColor minColor, TUIColor maxColor)
		{
			// At least two stops are always produced, so an empty or single-factor Blend still
			// gives a full gradient.
			TUIColorBlend ret = new TUIColorBlend(Math.Max(blend.Factors.Length, 2));
			double factor = 0;
			double position = 0;
			for (int i = 0; i < ret.Count; i++)
			{
				// With one factor or none, stop 0 keeps factor 0 and position 0, and later stops
				// fall back to 1. That gives a plain minColor-to-maxColor gradient.
				if (blend.Factors.Length > 1 && i < blend.Factors.Length) factor = blend.Factors[i];
				if (blend.Positions.Length > 1 && i < blend.Positions.Length) position = blend.Positions[i];

				ret[i] = new TUIGradientStop(position, WriteReadWrite(minColor, maxColor, factor));
				factor = 1;
				position = 1;
			}

			return ret;
		}
	}

	/// <summary>
	/// Off-screen 32-bit ARGB bitmap with a Graphics, drawing in points at the given resolution.
	/// </summary>
	internal class HeapNode: PostalCode
	{
		private Bitmap bmpMem;
		private Graphics mainGraph;

		internal HeapNode(double prmHRes, TUISmoothingMode prmSmoothingMode, bool prmTextContrast, TUIInterpolationMode prmInterpolationMode, TUIColor prmBackground, int prmWidth, int prmHeight)
		{
			bmpMem = GdipBitmapConstructor.CreateBitmap(prmWidth, prmHeight, PixelFormat.Format32bppArgb, prmHRes, prmHRes);

			mainGraph = Graphics.FromImage(bmpMem);
			if (!prmBackground.IsEmpty)
			{
				// The fill runs before PageUnit is switched to points, so this rectangle is
				// measured in the Graphics' default units. It is one unit larger than the bitmap
				// on each side.
				using (TUIBrush brush = TUISolidBrush.Create(prmBackground))
					mainGraph.FillRectangle(((IGdipUIBrush)(object)brush).Handle, 0, 0, prmWidth + 1, prmHeight + 1);
			}
			mainGraph.SmoothingMode = (SmoothingMode)prmSmoothingMode;
			mainGraph.InterpolationMode = (InterpolationMode)prmInterpolationMode;
			if (prmTextContrast) mainGraph.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
			mainGraph.PageUnit = GraphicsUnit.Point;
		}

		internal override FlexCel.Core.GuidGenerator TransEnd()
		{
			return new ReferencedList(mainGraph);
		}

		internal override FlexCel.Core.TUIGraphics StressTest()
		{
			return new TGdipUIGraphics(mainGraph, false);
		}

		/// <summary>
		/// Hands the bitmap to the returned image and clears the field, so Dispose no longer frees
		/// it. A second call gets a null bitmap.
		/// </summary>
		internal override TUIImage ForMethod()
		{
			TUIImage ret = new TGdipUIImage(bmpMem, true);
			bmpMem = null;
			return ret;
		}

		/// <summary>
		/// Relies on TUISmoothingMode and SmoothingMode sharing numeric values for the casts.
		/// </summary>
		internal override TUISmoothingMode NestingLevel
		{
			get
			{
				return (TUISmoothingMode)mainGraph.SmoothingMode;
			}
			set
			{
				mainGraph.SmoothingMode = (SmoothingMode)value;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (mainGraph != null) mainGraph.Dispose();
				mainGraph = null;
				if (bmpMem != null) bmpMem.Dispose();
				bmpMem = null;
			}
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// Octree color quantizer whose depth is channelCount. Each level uses one bit of R, G and B to
	/// pick one of 8 children.
	/// </summary>
	internal class TreeSet
	{
		private SliceQualifier trie;
		private static readonly int[] BitMask = new int[] { 128, 64, 32, 16, 8, 4, 2, 1 }; //To retrieve an specific bit from an integer.
		private SliceQualifier last;
		private int lastValue;
		/// <summary>
		/// One linked list per level of non-leaf nodes that can still be merged, chained through
		/// OriginalBar.
		/// </summary>
		private SliceQualifier[] roots;
		private int channelCount;
		private int numColors;

		public TreeSet(int nChannels)
		{
			this.channelCount = nChannels;
			this.numColors = 0;
			this.roots = new SliceQualifier[9];

			this.trie = new SliceQualifier(0, channelCount, this);

			lastValue = 0;
			last = null;
		}

	#region Public
		/// <summary>
		/// Adds one pixel color. When a color repeats the previous one and that leaf is cached in
		/// last, it is counted there directly without walking the tree.
		/// </summary>
		public void ReadNamedArg(int clrCode)
		{
			if (lastValue == clrCode)
			{
				if (last != null)
				{
					//There is not much to do here.
					last.GetFirst(clrCode);
					return;
				}
				else
				{
					lastValue = clrCode;
					trie.ForMember(clrCode, channelCount, 0, this);
					return;
				}
			}

			lastValue = clrCode;
			trie.ForMember(clrCode, channelCount, 0, this);
		}

		/// <summary>
		/// Merges the children of one node at the deepest level that has a reducible node. The leaf
		/// count drops by children minus one.
		/// </summary>
		public void TestNear()
		{
			int i = channelCount - 1;
			while (i > 0 && roots[i] == null) i--;
			SliceQualifier el = roots[i];
			roots[i] = el.OriginalBar;
			numColors -= el.TestTwoInt64s();
			// The cached leaf may have just been merged away, so the fast path in ReadNamedArg is
			// turned off.
			last = null;
		}

		public int ConfigManager
		{
			get
			{
				return numColors;
			}
			set
			{
				numColors = value;
			}
		}

		protected SliceQualifier[] RChevron
		{
			get {return roots;}
		}
		protected void GetIndexName(SliceQualifier el)
		{
			last = el;
		}
		#endregion
 
		/// <summary>
		/// Reduces the tree until it has at most maxColors leaves. It then numbers the leaves in
		/// depth-first child order, which also sets the indices that LoadLibrary returns.
		/// </summary>
		public List<TUIColor> GetTooltip(int maxColors)
		{
			while (ConfigManager > maxColors) TestNear();

			List<TUIColor> colors = new List<TUIColor>(ConfigManager);

			int colorIndex = 0;
			trie.TestOrNoArgs(colors, ref colorIndex);

			return colors;
		}


		/// <summary>
		/// Valid only after GetTooltip has assigned palette indices. It throws an internal error if
		/// the color's path reaches a missing child.
		/// </summary>
		public int LoadLibrary(int clrCode)
		{
			return trie.GetVersion(clrCode, 0);
		}

	#region Private classes
		protected class SliceQualifier
		{
			bool isLeaf;

			uint pixelCount;

			ulong redSum;
			ulong greenSum;
			ulong blueSum;

			SliceQualifier[] children;
			SliceQualifier nextReducible;
			int paletteIndex;

			public SliceQualifier(int renderIndex, int parentIndex, TreeSet tree)
			{
				// A node is a leaf when it sits at the tree depth. Creating a leaf raises the
				// tree's color count, and a non-leaf is pushed onto its level's reducible list.
				isLeaf = (renderIndex == parentIndex);
				pixelCount = 0;

				redSum = greenSum = blueSum = 0;

				if (isLeaf)
				{
					tree.ConfigManager++;		//leaf node
					nextReducible = null;
					children = null;
				}
				else
				{
					nextReducible = tree.RChevron[renderIndex];
					tree.RChevron[renderIndex] = this;
					children = new SliceQualifier[8];
				}
			}
	#region Add, recurse and collect

			public void ForMember(int clrCode, int parentIndex, int level, TreeSet rootUI)
			{
				if (isLeaf)
				{
					GetFirst(clrCode);
					rootUI.GetIndexName(this);
					return;
				}

				int shift = 7 - level;
				// Builds a 3-bit child index from bit (7 - level) of R (bit 2), G (bit 1) and B
				// (bit 0). For example, at level 0, 0xFF8000 gives 4 | 2 | 0 = 6.
				int index = (clrCode >> 16 & 0xff & BitMask[level]) >> shift - 2 | (clrCode >> 8 & 0xff & BitMask[level]) >> shift - 1 | (clrCode & 0xff & BitMask[level]) >> shift;

				SliceQualifier child = children[index];
				if (child == null)
				{
					child = new SliceQualifier(level + 1, parentIndex, rootUI);
					this.children[index] = child;
				}

				child.ForMember(clrCode, parentIndex, level + 1, rootUI);
			}

			public SliceQualifier OriginalBar
			{
				get {return nextReducible;}
				set {nextReducible = value;}
			}

			public SliceQualifier[] Artists
			{
				get {return children;}
			}
	#endregion

	#region Remove

			/// <summary>
			/// Folds the children's sums and counts into this node and turns it into a leaf.
			/// pixelCount is added to, not reset.
			/// </summary>
			public int TestTwoInt64s()
			{
				redSum = greenSum = blueSum = 0;
				int childCount = 0;
				for (int i = 0; i < 8; i++)
				{
					if (children[i] != null)
					{
						redSum += children[i].redSum;
						greenSum += children[i].greenSum;
						blueSum += children[i].blueSum;
						pixelCount += children[i].pixelCount;

						childCount++;
						children[i] = null;
					}
				}
				isLeaf = true;
				return childCount - 1;
			}
	#endregion

			public void TestOrNoArgs(List<TUIColor> colors, ref int colorIndex)
			{
				if (isLeaf)
				{
					paletteIndex = colorIndex++;
					// Each leaf got at least one pixel when it was created on an insert path, so
					// the average of its sums has a nonzero divisor. For example, 0x102030 and
					// 0x304050 average to R 0x20.
					colors.Add(TUIColor.FromArgb((int)(redSum / pixelCount), (int)(greenSum / pixelCount), (int)(blueSum / pixelCount)));
				}
				else
				{
					for (int i = 0; i < 8; i++)
					{
						if (children[i] != null)
						{
							children[i].TestOrNoArgs(colors, ref colorIndex);
						}
					}
				}
			}

			public int GetVersion(int clrCode, int level)
			{
				int retVal = paletteIndex;
				if (!isLeaf)
				{
					int shift = 7 - level;
					int index = (clrCode >> 16 & 0xff & BitMask[level]) >> shift - 2 | (clrCode >> 8 & 0xff & BitMask[level]) >> shift - 1 | (clrCode & 0xff & BitMask[level]) >> shift;
					if (children[index] != null)
					{
						retVal = children[index].GetVersion(clrCode, level + 1);
					}
					else
						FlxMessages.ThrowException(FlxErr.ErrInternal);
				}
				return retVal;
			}

			/// <summary>
			/// Counts one pixel and adds its 8-bit R, G and B channels to the running sums.
			/// </summary>
			public void GetFirst(int clrCode)
			{
				pixelCount++;

				redSum += (ulong)(clrCode >> 16 & 0xff);
				greenSum += (ulong)(clrCode >> 8 & 0xff);
				blueSum += (ulong)(clrCode & 0xff);
			}
		}
	#endregion
	}
}
