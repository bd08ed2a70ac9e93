using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Drawing;
using System.Runtime.InteropServices;
#if COREFX
#else
using System.Security;
#endif
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Drawing.Drawing2D;


namespace FlexCel.Draw
{
internal static class DynamicErasure
{
	/// <summary>
	/// It is safe to call this method as it does not modify the array.
	/// </summary>
	public static PointF[] TestAsDateTime(TPointF[] aa)
	{
		bool allEmpty = true;
		PointF[] Result = new PointF[aa.Length];
		for (int i = 0; i < aa.Length; i++)
		{

			if (!ByteEnum.AddObject(ref aa[i])) allEmpty = false;
			Result[i] = new PointF((float)aa[i].X, (float)aa[i].Y);
		}

		if (allEmpty) return null;

		return Result;
	}

	#region Float

	/// <summary>
	/// It is safe to call this method as it does not modify the array.
	/// </summary>
	internal static double[] MultiModules(float[] aa)
	{
		if (aa == null) return new double[0];

		double[] Result = new double[aa.Length];
		for (int i = 0; i < aa.Length; i++)
		{
			Result[i] = aa[i];
		}

		return Result;
	}

	#endregion

	#region Colors

	/// <summary>
	/// It is safe to call this method as it does not modify the array.
	/// </summary>
	internal static Color[] BehaviorToEnd(TUIColor[] aa)
	{
		if (aa == null) return new Color[0];

		Color[] Result = new Color[aa.Length];
		for (int i = 0; i < aa.Length; i++)
		{
			Result[i] = (Color)aa[i];
		}

		return Result;
	}

	/// <summary>
	/// It is safe to call this method as it does not modify the array.
	/// </summary>
	internal static TUIColor[] GetMessageImpl(Color[] aa)
	{
		if (aa == null) return new TUIColor[0];

		TUIColor[] Result = new TUIColor[aa.Length];
		for (int i = 0; i < aa.Length; i++)
		{
			Result[i] = (TUIColor)aa[i];
		}

		return Result;
	}

	internal static ColorBlend WarnFormat(TUIColorBlend aa)
	{
		ColorBlend Result = new ColorBlend(aa.Count);
		for (int i = 0; i < aa.Count; i++)
		{
			Result.Positions[i] = (float)aa[i].Position;
			Result.Colors[i] = (Color)aa[i].Color;
		}

		return Result;
	}

	internal static TUIColorBlend ToString2(ColorBlend aa)
	{
		TUIColorBlend Result = new TUIColorBlend(aa.Positions.Length);

		for (int i = 0; i < aa.Positions.Length; i++)
		{
			Result[i] = new TUIGradientStop(aa.Positions[i], (TUIColor)aa.Colors[i]);
		}

		return Result;
	}
	#endregion

}

internal class Binding: IDisposable
{
	public readonly PrivateFontCollection DataSource;
	public readonly IntPtr ScrollMode;
	private bool disposed;

	[SecurityCritical]
	public Binding(byte[] fontBytes)
	{
		this.DataSource = new PrivateFontCollection();

		this.ScrollMode = Marshal.AllocCoTaskMem(fontBytes.Length);
		Marshal.Copy(fontBytes, 0, ScrollMode, fontBytes.Length);
		DataSource.AddMemoryFont(ScrollMode, fontBytes.Length);
	}

	protected virtual void Dispose(bool disposing)
	{
		if (!disposed)
		{
			if (disposing) DataSource.Dispose();

			if (ScrollMode != IntPtr.Zero) Marshal.FreeCoTaskMem(ScrollMode);
			disposed = true;
		}
	}

	~Binding()
	{
		Dispose(false);
	}

	#region IDisposable Members

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
	#endregion

}

internal static class HasBytes
{
	private static Dictionary<byte[], Binding> fontCollections = new Dictionary<byte[], Binding>(new CloseFn());
	private static object syncRoot = new object();

	[SecurityCritical]
	public static FontCollection WaitForDestroy(byte[] fontBytes)
	{
		lock(syncRoot)
		{
			Binding pfc;
			if (fontCollections.TryGetValue(fontBytes, out pfc)) return pfc.DataSource;

			pfc = new Binding(fontBytes);
			fontCollections.Add(fontBytes, pfc);
			return pfc.DataSource;
		}
	}
}

internal static class Slink32
{
	private static TUIColor LinearInterpolateColor(TUIColor fromColor, TUIColor toColor, double t)
	{
		return TUIColor.FromArgb((byte)(fromColor.R + (toColor.R - fromColor.R) * t),
			(byte)(fromColor.G + (toColor.G - fromColor.G) * t),
			(byte)(fromColor.B + (toColor.B - fromColor.B) * t));
	}

	public static TUIColorBlend TryReadNull(Blend b, TUIColor fromColor, TUIColor toColor)
	{
		TUIColorBlend cb = new TUIColorBlend(Math.Max(b.Factors.Length, 2));

		double f = 0; double p = 0;

		for (int i = 0; i < cb.Count; i++)
		{
			if (b.Factors.Length > 1 && i < b.Factors.Length) f = b.Factors[i];
			if (b.Positions.Length > 1 && i < b.Positions.Length) p = b.Positions[i];

			cb[i] = new TUIGradientStop(p, LinearInterpolateColor(fromColor, toColor, f));

			f = 1; p = 1;
		}

		return cb;
	}

}

internal class Parsers : AdapterBase
{
	private Bitmap bmp;
	private Graphics g;

	internal Parsers(double dpi, TUISmoothingMode SmoothingMode, bool TextRenderingAntiAlias, TUIInterpolationMode InterpolationMode, TUIColor BackColor, int width, int height)
	{
		bmp = GdipBitmapConstructor.CreateBitmap(width, height, PixelFormat.Format32bppArgb, dpi, dpi);
		
		g = Graphics.FromImage(bmp);
		if (!BackColor.IsEmpty)
		{
			using (TUIBrush brush = TUISolidBrush.Create(BackColor))
			{
				g.FillRectangle(((IGdipUIBrush)brush).Handle, 0, 0, width + 1, height + 1);
			}
		}

		g.SmoothingMode = (System.Drawing.Drawing2D.SmoothingMode)SmoothingMode;
		g.InterpolationMode = (System.Drawing.Drawing2D.InterpolationMode)InterpolationMode;
		if (TextRenderingAntiAlias) g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
		g.PageUnit = GraphicsUnit.Point;
	}

	#region Overrides
	internal override ScaleFactor DeleteFromSEL()
	{
		return new PixelateEffect(g);
	}

	internal override TUIGraphics ReadDateTime()
	{
		return new TGdipUIGraphics(g, false);
	}

	internal override TUIImage PropertyTests()
	{
		TGdipUIImage Result = new TGdipUIImage(bmp, true);
		bmp = null;
		return Result;
	}

	internal override TUISmoothingMode HasSymbols
	{
		get
		{
			return (TUISmoothingMode)g.SmoothingMode;
		}
		set
		{
			g.SmoothingMode = (System.Drawing.Drawing2D.SmoothingMode)value;
		}
	}
	#endregion

	#region Dispose
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (g != null) g.Dispose(); g = null;
			if (bmp != null) bmp.Dispose(); bmp = null;
		}

		base.Dispose(disposing);
	}
	#endregion

}





internal class ResourceBuffer
{
	#region Index Helpers
	static readonly int[] masks = new int[] {0x80, 0x40, 0x20, 0x10, 0x08, 0x04, 0x02, 0x01 };
	#endregion

	protected class Topics
	{
		private bool isLeaf;

		private uint Count;

		private ulong sumr;
		private ulong sumg;
		private ulong sumb;

		private Topics Parent;
		private Topics[] children;

		private int paletteIndex;

		public Topics(int Level, int maxLevel, ResourceBuffer octree)
		{
			isLeaf = (Level == maxLevel);
			sumr = sumg = sumb = 0;
			Count = 0;

			if (isLeaf)
			{
				octree.UseRegex++;
				Parent = null;
				children = null;
			}
			else
			{
				Parent = octree.IsShuttingDown[Level];
				octree.IsShuttingDown[Level] = this;
				children = new Topics[8];
			}
		}

		#region Public Methods
		public void TextSpecBasics(int C, int maxLevel, int level, ResourceBuffer octree)
		{
			if (isLeaf)
			{
				TestMapField(C);

				octree.DllMethod(this);
				return;
			}
			
			// Get the index at the current level
			int Shift = 7 - level;
			int index =
				((((C >> 16) & 0xff) & masks[level]) >> Shift << 2) |
				((((C >> 8) & 0xff) & masks[level]) >> Shift << 1) |
				((((C >> 0) & 0xff) & masks[level]) >> (Shift));

			// Get the child
			Topics child = children[index];

			// If the child doesn't exist, create it
			if (child == null)
			{
				child = new Topics(level + 1, maxLevel, octree);
				children[index] = child;
			}

			// Add the color to the child
			child.TextSpecBasics(C, maxLevel, level + 1, octree);
		}

		#endregion

		#region Properties
		public Topics EventFilter 
		{
			get { return Parent; }
			set { Parent = value; }
		}
		public Topics[] ErrorType
		{
			get { return children; }
		}
		#endregion

		#region Private methods
		public int PageLeft()
		{
			sumb = sumg = sumr = 0;
			Int32 Result = 0;

			for (int i = 0; i < 8; i++)
			{
				if (children[i] != null)
				{
					sumr += children[i].sumr;
					sumg += children[i].sumg;
					sumb += children[i].sumb;

					Count += children[i].Count;

					++Result;

					children[i] = null;
				}
			}

			isLeaf = true;
			return Result - 1;
		}

		public void AwaitAwait(List<TUIColor> nodeColors, ref int Index)
		{
			if (isLeaf)
			{
				paletteIndex = Index++;
				nodeColors.Add(TUIColor.FromArgb((int)(sumr / Count), (int)(sumg / Count), (int)(sumb / Count)));
			}
			else
			{
				for (int i = 0; i < 8; ++i)
				{
					if (children[i] != null)
						children[i].AwaitAwait(nodeColors, ref Index);
				}
			}
		}

		public int EndPeekMessage(int C, int level)
		{
			int Result = paletteIndex;
			if (!isLeaf)
			{
				int Shift = 7 - level;
				int index =
					((((C >> 16) & 0xff) & masks[level]) >> Shift << 2) |
					((((C >> 8) & 0xff) & masks[level]) >> Shift << 1) |
					((((C >> 0) & 0xff) & masks[level]) >> (Shift));

				if (children[index] != null)
					Result = children[index].EndPeekMessage(C, level + 1);
				else
					FlxMessages.ThrowException(FlxErr.ErrInternal);
			}

			return Result;
		}

		public void TestMapField(int C)
		{
			Count++;
			sumr += (uint)((C >> 16) & 0xff);
			sumg += (uint)((C >> 8) & 0xff);
			sumb += (uint)((C >> 0) & 0xff);
		}
		#endregion

	}

	#region Fields
	private Topics root;
	private int leafCount;

	private Topics[] reducibleNodes;
	private int MaxLevel;
	private Topics activeNode;
	private int cachedC;
	#endregion

	#region Constructors

	public ResourceBuffer(int aMaxLevel)
	{
		MaxLevel = aMaxLevel;
		leafCount = 0;

		reducibleNodes = new Topics[9];

		root = new Topics(0, MaxLevel, this);

		cachedC = 0;
		activeNode = null;
	}
	#endregion

	#region Public Methods

	public void AddConstant(int C)
	{
		if (cachedC == C)
		{
			if (activeNode == null)
			{
				cachedC = C;
				root.TextSpecBasics(C, MaxLevel, 0, this);
			}
			else
				activeNode.TestMapField(C);
		}
		else
		{
			cachedC = C;
			root.TextSpecBasics(C, MaxLevel, 0, this);
		}
	}

	public void TestSetAll()
	{
		int Index = MaxLevel - 1;
		while (Index > 0 && reducibleNodes[Index] == null) Index--;

		Topics node = reducibleNodes[Index];
		reducibleNodes[Index] = node.EventFilter;

		leafCount -= node.PageLeft();
		activeNode = null;
	}

	public List<TUIColor> GetOccurrences(int minLeafCount)
	{
		while (UseRegex > minLeafCount)
		{
			TestSetAll();
		}

		List<TUIColor> Result = new List<TUIColor>(UseRegex);
		int Index = 0;
		root.AwaitAwait(Result, ref Index);
		return Result;
	}

	public int Different(int cC)
	{
		return root.EndPeekMessage(cC, 0);
	}
	#endregion

	#region Properties

	public int UseRegex
	{
		get { return leafCount; }
		set { leafCount = value; }
	}

	#endregion

	#region Side dependant code
	protected Topics[] IsShuttingDown
	{
		get { return reducibleNodes; }
	}


	protected void DllMethod(Topics node)
	{
		activeNode = node;
	}
	#endregion
}

}
