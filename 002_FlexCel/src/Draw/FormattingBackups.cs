/*
 * Several separate helpers share this file: converting a GDI+ Blend into gradient stops, an
 * off-screen GDI+ bitmap that callers draw on, a color octree that reduces many colors to a small
 * palette, two lookup tables between shape types and their XML names, and a calc-engine function
 * that finds the minimum of a range. The octree is the only part with call-order rules: colors go
 * in through Add, then GetColorsLevel reduces the tree and numbers its leaves, and only after that
 * does Cardinality return valid palette indexes. OutputVisitor owns its bitmap until
 * RestartProcess hands it to an image wrapper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace FlexCel.Draw
{
	using FlexCel.Core;

	internal static class SomeSettings
	{
		/// <summary>
		/// Interpolates each channel linearly between the two colors. For example, AProportion 0
		/// gives AColor1, 1 gives AColor2, and 0.5 between R=0 and R=201 gives 100.5, which the
		/// byte cast truncates to 100.
		/// </summary>
		private static TUIColor ColorMix(TUIColor AColor1, TUIColor AColor2, double AProportion)
		{
			return TUIColor.FromArgb((byte)(AColor1.R + (AColor2.R - AColor1.R) * AProportion), (byte)(AColor1.G + (AColor2.G - AColor1.G) * AProportion), (byte)(AColor1.B + (AColor2.B - AColor1.B) * AProportion));
		}

		/// <summary>
		/// Builds one stop per native factor, but never fewer than two. Any stop past the end of
		/// the native arrays, or every stop after the first when an array has one entry or none,
		/// gets position 1 and factor 1, which means AColor2.
		/// </summary>
		public static TUIColorBlend ConvertToTColorBlend(System.Drawing.Drawing2D.Blend NativeBlend, TUIColor AColor1, TUIColor AColor2)
		{
			TUIColorBlend result = new TUIColorBlend(Math.Max(NativeBlend.Factors.Length, 2));

			double factor = 0.0;
			double position = 0.0;
			for (int i = 0; i < result.Count; i++)
			{
				// Example: Factors {0, 0.5, 1} with Positions {0, 0.3, 1} gives AColor1 at 0, the
				// midpoint mix at 0.3 and AColor2 at 1. With a single factor, the stops are
				// AColor1 at 0 and AColor2 at 1.
				if (NativeBlend.Factors.Length > 1 && i < NativeBlend.Factors.Length) factor = NativeBlend.Factors[i];
				if (NativeBlend.Positions.Length > 1 && i < NativeBlend.Positions.Length) position = NativeBlend.Positions[i];

				result[i] = new TUIGradientStop(position, ColorMix(AColor1, AColor2, factor));

				// From here on, the defaults for stops not covered by the native arrays are the
				// end color at the end position. Only index 0 falls back to 0.
				factor = 1;
				position = 1;
			}
			return result;
		}
	}

	/// <summary>
	/// Owns a 32-bit ARGB bitmap and the Graphics drawing on it. The bitmap resolution is AScale in
	/// both directions, and page units are set to points, so callers draw in points.
	/// </summary>
	internal class OutputVisitor: ReplDelegate
	{
		private Bitmap FBitmap;
		private Graphics FGraphics;

		internal OutputVisitor(double AScale, TUISmoothingMode ASmoothingMode, bool ATextRenderingHint, TUIInterpolationMode AInterpolationMode, TUIColor AClearColor, int AWidth, int AHeight)
		{
			FBitmap = GdipBitmapConstructor.CreateBitmap(AWidth, AHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb, AScale, AScale);
			FGraphics = Graphics.FromImage(FBitmap);
			if (!AClearColor.IsEmpty)
			{
				// The fill runs one unit past the width and height so the edges are covered. It
				// happens before PageUnit is switched to points, so these coordinates use the
				// Graphics object's initial unit.
				using (TUIBrush Brush = TUISolidBrush.Create(AClearColor))
				{
					FGraphics.FillRectangle(((IGdipUIBrush)Brush).Handle, 0, 0, AWidth + 1, AHeight + 1);
				}
			}
			// These direct enum casts depend on the TUI enums sharing numeric values with the
			// System.Drawing ones. The same holds for LockTime.
			FGraphics.SmoothingMode = (System.Drawing.Drawing2D.SmoothingMode)ASmoothingMode;
			FGraphics.InterpolationMode = (System.Drawing.Drawing2D.InterpolationMode)AInterpolationMode;
			// When the flag is false, the Graphics keeps its default text rendering hint.
			if (ATextRenderingHint) FGraphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
			FGraphics.PageUnit = GraphicsUnit.Point;
		}

		internal override GroupBy HtmlDecode()
		{
			return new FromDouble(FGraphics);
		}

		internal override TUIGraphics TestNotNull()
		{
			return new TGdipUIGraphics(FGraphics, false);
		}
	
		/// <summary>
		/// Hands the bitmap to the image wrapper and clears the field, so Dispose no longer
		/// disposes it. A second call would pass null.
		/// </summary>
		internal override TUIImage RestartProcess()
		{
			TGdipUIImage result = new TGdipUIImage(FBitmap, true);
			FBitmap = null;
			return result;
		}

		internal override TUISmoothingMode LockTime
		{
			get
			{
				return (TUISmoothingMode)FGraphics.SmoothingMode;
			}
			set
			{
				FGraphics.SmoothingMode = (System.Drawing.Drawing2D.SmoothingMode)value;
			}
		}

		/// <summary>
		/// Disposes the Graphics before the bitmap it draws on. Nulling both fields makes a
		/// repeated Dispose do nothing.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (FGraphics != null) FGraphics.Dispose();
				FGraphics = null;
				if (FBitmap != null) FBitmap.Dispose();
				FBitmap = null;
			}
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// A color octree. Each level splits on one bit from each of R, G and B, leaves sit at depth
	/// FBits, and Count is the number of leaves. Remove merges the deepest inner nodes first until
	/// the number of leaves is small enough.
	/// </summary>
	internal class MyEnum2
	{
		private LATextReader FRoot;
		private int FCount;

		/// <summary>
		/// Entry L selects bit 7-L of a channel byte, so level 0 looks at the most significant bit.
		/// </summary>
		private static readonly int[] bitMask = {
						 0x00000080,
						 0x00000040,
						 0x00000020,
						 0x00000010,
						 0x00000008,
						 0x00000004,
						 0x00000002,
						 0x00000001};
		
		/// <summary>
		/// Holds, for each level, the head of a singly linked list of inner nodes, chained through
		/// LATextReader.Parent. Remove pops from these lists.
		/// </summary>
		private LATextReader[] children;
		private int FBits;

		/// <summary>
		/// Caches the leaf that took the last key, so repeated identical keys skip the walk from
		/// the root.
		/// </summary>
		private LATextReader FCurrent;
		private int FLastKey;


		/// <summary>
		/// The root registers itself as the head of the level-0 list. If ABits is 0, the root is
		/// itself a leaf and Count starts at 1.
		/// </summary>
		public MyEnum2(int ABits)
		{
			FBits = ABits;
			FCount = 0;
			children = new LATextReader[9];
			FRoot = new LATextReader(0, FBits, this);
			FLastKey = 0;
			FCurrent = null;
		}

		/// <summary>
		/// A repeated key goes straight to the cached leaf. Any other key, or a repeat after Remove
		/// has cleared the cache, walks from the root, and the leaf reached there refreshes the
		/// cache.
		/// </summary>
		public void Add(int AValue)
		{
			if (FLastKey == AValue)
			{
				if (FCurrent == null)
				{
					FLastKey = AValue;
					FRoot.Add(AValue, FBits, 0, this);
				}
				else
				{
					FCurrent.AddKey(AValue);
				}
			}
			else
			{
				FLastKey = AValue;
				FRoot.Add(AValue, FBits, 0, this);
			}
		}
		/// <summary>
		/// Scans from level FBits-1 toward 1 for a non-empty list. If none is found, it stops at
		/// level 0, which is the root. It then pops that node and folds its children into it.
		/// </summary>
		public void Remove()
		{
			int key = FBits - 1;
			for (; key > 0 && children[key] == null; key--);

			LATextReader node = children[key];
			children[key] = node.Parent;
	
			// Merging n children into one new leaf removes n-1 leaves. For example, 3 children
			// lower Count by 2. The cached leaf may be one of the merged children, so the cache is
			// cleared.
			FCount -= node.Decrement();
			FCurrent = null;
		}

		public int Count
		{
			get
			{
				return FCount;
			}
			set
			{
				FCount = value;
			}
		}

		protected LATextReader[] Children
		{
			get
			{
				return children;
			}
		}

		protected void setCurrent(LATextReader Cur)
		{
			FCurrent = Cur;
		}

		/// <summary>
		/// Merges nodes until at most ALevel leaves remain. It then lists their average colors in
		/// child-index order, and each leaf's list position becomes its palette index.
		/// </summary>
		public List<TUIColor> GetColorsLevel(int ALevel)
		{
			while (Count > ALevel)
				Remove();

			List<TUIColor> result = new List<TUIColor>(Count);
			int index = 0;
			FRoot.GetColors(result, ref index);
			return result;
		}

		/// <summary>
		/// Follows Key's bits down to the leaf that holds it and returns that leaf's palette index.
		/// This is valid only after GetColorsLevel. A key whose path was never added raises an
		/// internal error.
		/// </summary>
		public int Cardinality(int Key)
		{
			return FRoot.GetColorDepth(Key, 0);
		}

		/// <summary>
		/// A node of the octree. Leaves accumulate channel sums and a hit count. Inner nodes hold 8
		/// children indexed by one bit each of R, G and B.
		/// </summary>
		protected class LATextReader
		{
			private bool FIsLeaf;
			private uint numOccurences;
			private ulong R;
			private ulong G;
			private ulong B;
			private LATextReader[] FChildren;
			private LATextReader FParent;
			private int FDepth;

			public LATextReader(int ALevel, int ABits, MyEnum2 ADict)
			{
				// A node at depth ABits is a leaf and adds one to the owner's leaf count. Deeper
				// nodes are pushed onto their level's list.
				FIsLeaf = ALevel == ABits;
				R = G = B = 0;
				numOccurences = 0;
				if (FIsLeaf)
				{
					ADict.Count++;
					FParent = null;
					FChildren = null;
				}
				else
				{
					FParent = ADict.Children[ALevel];
					ADict.Children[ALevel] = this;
					FChildren = new LATextReader[8];
				}
			}

			/// <summary>
			/// Descends one level per call and creates missing children on the way. The leaf that
			/// is reached records the key and becomes the owner's cached leaf. A node already
			/// turned into a leaf by Decrement absorbs the key at its own depth.
			/// </summary>
			public void Add(int AKey, int ABits, int ALevel, MyEnum2 ADict)
			{
				if (FIsLeaf)
				{
					AddKey(AKey);
					ADict.setCurrent(this);
				}
				else
				{
					int shift = 7 - ALevel;
					// The masked red bit ends at position 2, green at 1 and blue at 0, giving 0 to
					// 7. Example: key 0xFF8000 at level 0 gives 4|2|0 = 6, and at level 1 (mask
					// 0x40) R has the bit and G and B do not, giving 4.
					int index = ((AKey >> 16) & 0xff & bitMask[ALevel]) >> (shift - 2) |
									((AKey >> 8) & 0xff & bitMask[ALevel]) >> (shift - 1) |
									((AKey & 0xff & bitMask[ALevel])) >> shift;

					var node = FChildren[index];
					if (node == null)
					{
						node = new LATextReader(ALevel + 1, ABits, ADict);
						FChildren[index] = node;
					}
					node.Add(AKey, ABits, ALevel + 1, ADict);
				}
			}


			/// <summary>
			/// Holds the node that headed the same level's list before this one, not the tree
			/// parent.
			/// </summary>
			public LATextReader Parent { get { return FParent; } set { FParent = value; } }

			public LATextReader[] Children { get { return FChildren; } }

			/// <summary>
			/// Sums the children's channel totals and hit counts into this node, drops the children
			/// and turns the node into a leaf. It returns the number of children merged minus one.
			/// </summary>
			public int Decrement()
			{
				R = G = B = 0;
				int FIntegerBits = 0;
				for (int i = 0; i < 8; i++)
				{
					if (FChildren[i] != null)
					{
						R += FChildren[i].R;
						G += FChildren[i].G;
						B += FChildren[i].B;
						numOccurences += FChildren[i].numOccurences;
						FIntegerBits++;
						FChildren[i] = null;
					}
				}
				FIsLeaf = true;

				return FIntegerBits - 1;
			}


			/// <summary>
			/// Leaves are numbered in the order this depth-first walk reaches them, and that number
			/// is stored in FDepth. The average color is each sum divided by the hit count,
			/// truncated.
			/// </summary>
			public void GetColors(List<TUIColor> ResultColor, ref int Page)
			{
				if (FIsLeaf)
				{
					FDepth = Page++;
					ResultColor.Add(TUIColor.FromArgb((byte)(R / numOccurences), (byte)(G / numOccurences), (byte)(B / numOccurences)));
				}
				else
				{
					for (int i = 0; i < 8; i++)
					{
						if (FChildren[i] != null) FChildren[i].GetColors(ResultColor, ref Page);
					}
				}
			}

			/// <summary>
			/// Uses the same index computation as Add, so a key reaches the same leaf, or the
			/// merged ancestor that replaced it.
			/// </summary>
			public int GetColorDepth(int AKey, int ALevel)
			{
				int ADepth = FDepth;
				if (!FIsLeaf)
				{
					int shift = 7 - ALevel;
					int index = ((AKey >> 16) & 0xff & bitMask[ALevel]) >> (shift - 2) |
									((AKey >> 8) & 0xff & bitMask[ALevel]) >> (shift - 1) |
									((AKey & 0xff & bitMask[ALevel])) >> shift;

					if (FChildren[index] != null)
					{						
						ADepth = FChildren[index].GetColorDepth(AKey, ALevel + 1);
					}
					else
						FlxMessages.ThrowException(FlxErr.ErrInternal);
				}
				return ADepth;
			}

			/// <summary>
			/// Accumulates the channel values into 64-bit sums. For example, adding 0x102030 twice
			/// gives R=32, G=64, B=96 with a count of 2, which averages back to the same color.
			/// </summary>
			public void AddKey(int AKey)
			{
				numOccurences++;
				R += (byte)((AKey >> 16) & 0xff);
				G += (byte)((AKey >> 8) & 0xff);
				B += (byte)((AKey) & 0xff);
			}
		}
	}
}

namespace FlexCel.Core
{
	/// <summary>
	/// Static lookup tables between shape types and their XML names, one map in each direction.
	/// </summary>
	internal struct GameObject
	{
		/// <summary>
		/// Builds the reverse map from the forward one and skips types that have no XML name.
		/// </summary>
		private static Dictionary<string, TShapeType> MakeAnchor()
		{
			Dictionary<string, TShapeType> result = new Dictionary<string, TShapeType>();
			foreach (TShapeType st in StringMapper.GetBaseMembers(typeof(TShapeType)))
			{
				switch (st)
				{
					case TShapeType.NotPrimitive:
					case TShapeType.Arrow:
						// Arrow shares "rightArrow" with RightArrow, and Dictionary.Add would
						// throw on the duplicate key, so reverse lookup of that name gives
						// RightArrow.
						continue;
				}
				if (!PresentationToXmlString.ContainsKey(st)) continue;

				result.Add(PresentationToXmlString[st], st);
			}

			return result;
		}

		private static Dictionary<TShapeType, string> MakePresentationToXmlString()
		{
			Dictionary<TShapeType, string> result = new Dictionary<TShapeType, string>
			{
				{TShapeType.Line,"line"},
				{TShapeType.LineInv,"lineInv"},
				{TShapeType.IsocelesTriangle,"triangle"},
				{TShapeType.RightTriangle,"rtTriangle"},
				{TShapeType.Rectangle,"rect"},
				{TShapeType.Diamond,"diamond"},
				{TShapeType.Parallelogram,"parallelogram"},
				{TShapeType.Trapezoid2007,"trapezoid"},
				{TShapeType.NonIsoscelesTrapezoid,"nonIsoscelesTrapezoid"},
				{TShapeType.Pentagon,"pentagon"},
				{TShapeType.Hexagon,"hexagon"},
				{TShapeType.Heptagon,"heptagon"},
				{TShapeType.Octagon,"octagon"},
				{TShapeType.Decagon,"decagon"},
				{TShapeType.Dodecagon,"dodecagon"},
				{TShapeType.Seal4, "star4"},
				{TShapeType.Star,"star5"},
				{TShapeType.Star6, "star6"},
				{TShapeType.Star7, "star7"},
				{TShapeType.Seal8, "star8"},
				{TShapeType.Star10, "star10"},
				{TShapeType.Star12, "star12"},
				{TShapeType.Seal16, "star16"},
				{TShapeType.Seal24, "star24"},
				{TShapeType.Seal32, "star32"},
				{TShapeType.RoundRectangle,"roundRect"},
				{TShapeType.Round1Rect,"round1Rect"},
				{TShapeType.Round2SameRect,"round2SameRect"},
				{TShapeType.Round2DiagRect,"round2DiagRect"},
				{TShapeType.SnipRoundRect,"snipRoundRect"},
				{TShapeType.Snip1Rect,"snip1Rect"},
				{TShapeType.Snip2SameRect,"snip2SameRect"},
				{TShapeType.Snip2DiagRect,"snip2DiagRect"},
				{TShapeType.Plaque,"plaque"},
				{TShapeType.Ellipse,"ellipse"},
				{TShapeType.Teardrop,"teardrop"},
				{TShapeType.HomePlate,"homePlate"},
				{TShapeType.Chevron,"chevron"},
				{TShapeType.PieWedge,"pieWedge"},
				{TShapeType.Pie,"pie"},
				{TShapeType.BlockArc,"blockArc"},
				{TShapeType.Donut,"donut"},
				{TShapeType.NoSmoking,"noSmoking"},
				{TShapeType.Arrow,"rightArrow"},
				{TShapeType.RightArrow,"rightArrow"},
				{TShapeType.LeftArrow,"leftArrow"},
				{TShapeType.UpArrow,"upArrow"},
				{TShapeType.DownArrow,"downArrow"},
				{TShapeType.StripedRightArrow,"stripedRightArrow"},
				{TShapeType.NotchedRightArrow,"notchedRightArrow"},
				{TShapeType.BentUpArrow,"bentUpArrow"},
				{TShapeType.LeftRightArrow,"leftRightArrow"},
				{TShapeType.UpDownArrow,"upDownArrow"},
				{TShapeType.LeftUpArrow,"leftUpArrow"},
				{TShapeType.LeftRightUpArrow,"leftRightUpArrow"},
				{TShapeType.QuadArrow,"quadArrow"},
				{TShapeType.LeftArrowCallout,"leftArrowCallout"},
				{TShapeType.RightArrowCallout,"rightArrowCallout"},
				{TShapeType.UpArrowCallout,"upArrowCallout"},
				{TShapeType.DownArrowCallout,"downArrowCallout"},
				{TShapeType.LeftRightArrowCallout,"leftRightArrowCallout"},
				{TShapeType.UpDownArrowCallout,"upDownArrowCallout"},
				{TShapeType.QuadArrowCallout,"quadArrowCallout"},
				{TShapeType.BentArrow,"bentArrow"},
				{TShapeType.UturnArrow,"uturnArrow"},
				{TShapeType.CircularArrow,"circularArrow"},
				{TShapeType.LeftCircularArrow,"leftCircularArrow"},
				{TShapeType.LeftRightCircularArrow,"leftRightCircularArrow"},
				{TShapeType.CurvedRightArrow,"curvedRightArrow"},
				{TShapeType.CurvedLeftArrow,"curvedLeftArrow"},
				{TShapeType.CurvedUpArrow,"curvedUpArrow"},
				{TShapeType.CurvedDownArrow,"curvedDownArrow"},
				{TShapeType.SwooshArrow,"swooshArrow"},
				{TShapeType.Cube,"cube"},
				{TShapeType.Can,"can"},
				{TShapeType.LightningBolt,"lightningBolt"},
				{TShapeType.Heart,"heart"},
				{TShapeType.Sun,"sun"},
				{TShapeType.Moon,"moon"},
				{TShapeType.SmileyFace,"smileyFace"},
				{TShapeType.IrregularSeal1, "irregularSeal1"},
				{TShapeType.IrregularSeal2, "irregularSeal2"},
				{TShapeType.FoldedCorner,"foldedCorner"},
				{TShapeType.Bevel,"bevel"},
				{TShapeType.Frame,"frame"},
				{TShapeType.HalfFrame,"halfFrame"},
				{TShapeType.Corner,"corner"},
				{TShapeType.DiagStripe,"diagStripe"},
				{TShapeType.Chord,"chord"},
				{TShapeType.Arc,"arc"},
				{TShapeType.LeftBracket,"leftBracket"},
				{TShapeType.RightBracket,"rightBracket"},
				{TShapeType.LeftBrace,"leftBrace"},
				{TShapeType.RightBrace,"rightBrace"},
				{TShapeType.BracketPair,"bracketPair"},
				{TShapeType.BracePair,"bracePair"},
				{TShapeType.StraightConnector1,"straightConnector1"},
				{TShapeType.BentConnector2,"bentConnector2"},
				{TShapeType.BentConnector3,"bentConnector3"},
				{TShapeType.BentConnector4,"bentConnector4"},
				{TShapeType.BentConnector5,"bentConnector5"},
				{TShapeType.CurvedConnector2,"curvedConnector2"},
				{TShapeType.CurvedConnector3,"curvedConnector3"},
				{TShapeType.CurvedConnector4,"curvedConnector4"},
				{TShapeType.CurvedConnector5,"curvedConnector5"},
				{TShapeType.Callout1,"callout1"},
				{TShapeType.Callout2,"callout2"},
				{TShapeType.Callout3,"callout3"},
				{TShapeType.AccentCallout1,"accentCallout1"},
				{TShapeType.AccentCallout2,"accentCallout2"},
				{TShapeType.AccentCallout3,"accentCallout3"},
				{TShapeType.BorderCallout1,"borderCallout1"},
				{TShapeType.BorderCallout2,"borderCallout2"},
				{TShapeType.BorderCallout3,"borderCallout3"},
				{TShapeType.AccentBorderCallout1,"accentBorderCallout1"},
				{TShapeType.AccentBorderCallout2,"accentBorderCallout2"},
				{TShapeType.AccentBorderCallout3,"accentBorderCallout3"},
				{TShapeType.WedgeRectCallout,"wedgeRectCallout"},
				{TShapeType.WedgeRRectCallout,"wedgeRoundRectCallout"},
				{TShapeType.WedgeEllipseCallout,"wedgeEllipseCallout"},
				{TShapeType.CloudCallout,"cloudCallout"},
				{TShapeType.Cloud,"cloud"},
				{TShapeType.Ribbon,"ribbon"},
				{TShapeType.Ribbon2,"ribbon2"},
				{TShapeType.EllipseRibbon,"ellipseRibbon"},
				{TShapeType.EllipseRibbon2,"ellipseRibbon2"},
				{TShapeType.LeftRightRibbon,"leftRightRibbon"},
				{TShapeType.VerticalScroll,"verticalScroll"},
				{TShapeType.HorizontalScroll,"horizontalScroll"},
				{TShapeType.Wave,"wave"},
				{TShapeType.DoubleWave,"doubleWave"},
				{TShapeType.Plus,"plus"},
				{TShapeType.FlowChartProcess,"flowChartProcess"},
				{TShapeType.FlowChartDecision,"flowChartDecision"},
				{TShapeType.FlowChartInputOutput,"flowChartInputOutput"},
				{TShapeType.FlowChartPredefinedProcess,"flowChartPredefinedProcess"},
				{TShapeType.FlowChartInternalStorage,"flowChartInternalStorage"},
				{TShapeType.FlowChartDocument,"flowChartDocument"},
				{TShapeType.FlowChartMultidocument,"flowChartMultidocument"},
				{TShapeType.FlowChartTerminator,"flowChartTerminator"},
				{TShapeType.FlowChartPreparation,"flowChartPreparation"},
				{TShapeType.FlowChartManualInput,"flowChartManualInput"},
				{TShapeType.FlowChartManualOperation,"flowChartManualOperation"},
				{TShapeType.FlowChartConnector,"flowChartConnector"},
				{TShapeType.FlowChartPunchedCard,"flowChartPunchedCard"},
				{TShapeType.FlowChartPunchedTape,"flowChartPunchedTape"},
				{TShapeType.FlowChartSummingJunction,"flowChartSummingJunction"},
				{TShapeType.FlowChartOr,"flowChartOr"},
				{TShapeType.FlowChartCollate,"flowChartCollate"},
				{TShapeType.FlowChartSort,"flowChartSort"},
				{TShapeType.FlowChartExtract,"flowChartExtract"},
				{TShapeType.FlowChartMerge,"flowChartMerge"},
				{TShapeType.FlowChartOfflineStorage,"flowChartOfflineStorage"},
				{TShapeType.FlowChartOnlineStorage,"flowChartOnlineStorage"},
				{TShapeType.FlowChartMagneticTape,"flowChartMagneticTape"},
				{TShapeType.FlowChartMagneticDisk,"flowChartMagneticDisk"},
				{TShapeType.FlowChartMagneticDrum,"flowChartMagneticDrum"},
				{TShapeType.FlowChartDisplay,"flowChartDisplay"},
				{TShapeType.FlowChartDelay,"flowChartDelay"},
				{TShapeType.FlowChartAlternateProcess,"flowChartAlternateProcess"},
				{TShapeType.FlowChartOffpageConnector,"flowChartOffpageConnector"},
				{TShapeType.ActionButtonBlank,"actionButtonBlank"},
				{TShapeType.ActionButtonHome,"actionButtonHome"},
				{TShapeType.ActionButtonHelp,"actionButtonHelp"},
				{TShapeType.ActionButtonInformation,"actionButtonInformation"},
				{TShapeType.ActionButtonForwardNext,"actionButtonForwardNext"},
				{TShapeType.ActionButtonBackPrevious,"actionButtonBackPrevious"},
				{TShapeType.ActionButtonEnd,"actionButtonEnd"},
				{TShapeType.ActionButtonBeginning,"actionButtonBeginning"},
				{TShapeType.ActionButtonReturn,"actionButtonReturn"},
				{TShapeType.ActionButtonDocument,"actionButtonDocument"},
				{TShapeType.ActionButtonSound,"actionButtonSound"},
				{TShapeType.ActionButtonMovie,"actionButtonMovie"},
				{TShapeType.Gear6,"gear6"},
				{TShapeType.Gear9,"gear9"},
				{TShapeType.Funnel,"funnel"},
				{TShapeType.MathPlus,"mathPlus"},
				{TShapeType.MathMinus,"mathMinus"},
				{TShapeType.MathMultiply,"mathMultiply"},
				{TShapeType.MathDivide,"mathDivide"},
				{TShapeType.MathEqual,"mathEqual"},
				{TShapeType.MathNotEqual,"mathNotEqual"},
				{TShapeType.CornerTabs,"cornerTabs"},
				{TShapeType.SquareTabs,"squareTabs"},
				{TShapeType.PlaqueTabs,"plaqueTabs"},
				{TShapeType.ChartX,"chartX"},
				{TShapeType.ChartStar,"chartStar"},
				{TShapeType.ChartPlus,"chartPlus"},
			};

			return result;
		}

		/// <summary>
		/// Static fields initialize in textual order. This map must stay above AnchorTree, because
		/// MakeAnchor reads it.
		/// </summary>
		internal static Dictionary<TShapeType, string> PresentationToXmlString = MakePresentationToXmlString();
		internal static Dictionary<string, TShapeType> AnchorTree = MakeAnchor();
	}

	#region CalcEngine

	/// <summary>
	/// A calc-engine function that returns the minimum numeric value. None counts only real
	/// numbers. Green also treats booleans as numbers and strings as 0.
	/// </summary>
	internal class PolicyResponse: BasicBehavior
	{
		private bool FInRange;
		private PolicyResponse(bool InRange)
		{
			FInRange = InRange;
		}

		internal static readonly PolicyResponse None = new PolicyResponse(false);
		internal static readonly PolicyResponse Green = new PolicyResponse(true);

		/// <summary>
		/// Scans three nested index ranges and keeps the smallest number. It returns null when
		/// nothing numeric was found, or the first error when ValueIterator.Progress is false.
		/// </summary>
		internal override object AddPluralRule(CurvesDialog Table, int After, int HelperServer, int Prev, int Next, int Module, int Class, AttributeRoute ValueIterator, ImportsClause Stack)
		{
			// The bounds may be changed here, and everything below uses the adjusted values.
			BeforeMap(ref After, ref HelperServer, ref Prev, ref Next, ref Module, ref Class);

			double IsVariable;
			bool Mark = true;
			AXmlAttribute ActiveModel = new AXmlAttribute(After, HelperServer, Prev, Next, Module, Class, ValueIterator);
			MethodExpr Printer = (MethodExpr)(FInRange ? 2 : 3);
			// If ViewEngine reports a stored value for this range and mode, that value is returned
			// without scanning. Otherwise the scanned result is passed to GetQualifier with the
			// same key.
			if (Table.Disposed.EmptyRopeNode.ViewEngine(Printer, ActiveModel, out IsVariable))
				return IsVariable;
			IsVariable = 0;

			//For each cell, get the value and keep the minimum.
			for (int r = After; r <= HelperServer; r++)
			{
				int rowCount = Table.Disposed.GetRowCount(r);

				for (int c = Prev; c <= Next; c++)
				{
					if (c > rowCount)
						break; //avoid looping in tables bigger than the sheet.

					if (ValueIterator.AllLayouts && Table.Disposed.GetRowHidden(r, c))
						continue;

					// Walks stored entries backward from the last one at or before Class. Entries
					// with column 0 or past Class are skipped, and the walk stops once a column
					// falls below Module, which depends on columns decreasing as stackpos
					// decreases.
					for (int stackpos = Table.Disposed.ColToIndex(r, c, Class); stackpos > 0; stackpos--)
					{
						int col = Table.Disposed.ColFromIndex(r, c, stackpos);
						if (col > Class || col == 0) continue;
						if (col < Module) break;

						TCellType type;
						TFlxFormulaErrorValue error;
						double token = Table.Disposed.PopToken(r, c, col, stackpos, ValueIterator, Stack, out type, out error);
						// The code treats 255 as "no error". Any other value either skips the
						// entry or ends the scan, depending on ValueIterator.Progress.
						if (error !=
							(TFlxFormulaErrorValue)255)
						{
							if (ValueIterator.Progress)
								continue;
							else
								return error;
						}


						// Example for Green: TRUE counts as the number returned in token, and
						// "abc" counts as 0, so a range of {5, "abc"} gives 0. For None, both
						// entries are ignored and the result is 5.
						if (type == TCellType.Bool && FInRange) type = TCellType.Number;

						if (type == TCellType.String && FInRange)
						{
							token = 0;
							type = TCellType.Number;
						}

						if (type != TCellType.Number) continue;


						// Mark stays true until the first number, so the first number is taken
						// even when it is above the initial 0.
						if (Mark || token < IsVariable)
						{
							IsVariable = token;
							Mark = false;
						}
					}
				}
			}

			// When no number was found, nothing is passed to GetQualifier.
			if (Mark)
				return null;
			else
			{
				Table.Disposed.EmptyRopeNode.GetQualifier(Printer, ActiveModel, IsVariable);
				return IsVariable;
			}
		}

		/// <summary>
		/// Combines two partial results. An error in Undo wins over one in Last. A null side
		/// returns the other side unconverted. Otherwise both are converted with FTop, a failed
		/// conversion gives #VALUE!, and the smaller value is returned.
		/// </summary>
		internal override object SerializeValue(object Undo, object Last, bool FTop)
		{
			if (Undo is TFlxFormulaErrorValue) return Undo;
			if (Last is TFlxFormulaErrorValue) return Last;

			double x = 0;
			if (Undo == null) return Last;
			if (!CountComparer.Update3D(Undo, out x, FTop))
				return TFlxFormulaErrorValue.ErrValue;

			double y = 0;
			if (Last == null) return Undo;
			if (!CountComparer.Update3D(Last, out y, FTop))
				return TFlxFormulaErrorValue.ErrValue;

			return Math.Min(x, y);
		}

		/// <summary>
		/// Returns the smallest double in the array. Entries of any other type are ignored, and the
		/// result is null if there are none. For example, {{3, "a"}, {1, true}} gives 1.
		/// </summary>
		internal override object SetCursor(object[,] Next)
		{
			object IsVariable = null;
			for (int i = 0; i < Next.GetLength(0); i++)
			{
				for (int j = 0; j < Next.GetLength(1); j++)
				{
					if (Next[i, j] is double)
					{
						double t = (double)Next[i, j];
						if (IsVariable == null || (double)IsVariable > t)
						{
							IsVariable = t;
						}
					}
				}
			}
			return IsVariable;
		}
	}
	#endregion
}
