/*
 * Turns brushes into SVG paint-server definitions (linearGradient, radialGradient, pattern) and
 * removes duplicates among them. Each brush becomes a Computer value: one root element descriptor
 * plus its child element descriptors. Hashed then looks that value up in a dictionary that
 * compares by structure, and appends new values to an ordered list. The returned id is the prefix,
 * then "fill", then the value's 1-based position, so structurally equal brushes share one id. The
 * list is read back through ZoomOut and the indexer, and hatch brushes become small pattern tiles
 * built from rect and line elements.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Render
{
	#region Internal Classes


	/// <summary>
	/// A root element (DoKeywordRole) with its ordered child elements (Lambda); both the operators
	/// and GetHashCode read Lambda.Length, so Lambda must be set before comparing or hashing.
	/// </summary>
	internal struct Computer
	{
		public DynamicUtils DoKeywordRole;
		public DynamicUtils[] Lambda;

		/// <summary>
		/// Two values are equal only when the roots match and the child arrays have the same length
		/// with equal elements at each index, so the same children in a different order count as
		/// different.
		/// </summary>
		public static bool operator ==(Computer IsLaunchingNew, Computer NotifyChange)
		{
			if (IsLaunchingNew.DoKeywordRole != NotifyChange.DoKeywordRole) return false;
			if (IsLaunchingNew.Lambda.Length != NotifyChange.Lambda.Length) return false;

			for (int i = 0; i < IsLaunchingNew.Lambda.Length; i++)
				if (IsLaunchingNew.Lambda[i] != NotifyChange.Lambda[i]) return false;

			return true;
		}

		public static bool operator !=(Computer IsLaunchingNew, Computer NotifyChange)
		{
			return !(IsLaunchingNew == NotifyChange);
		}

		/// <summary>
		/// Sends the comparison to ==, so the Dictionary in Model11 uses structural equality
		/// together with GetHashCode.
		/// </summary>
		public override bool Equals(Object Incoming)
		{
			if (!(Incoming is Computer))
				return false;

			return (Computer)Incoming == this;
		}

		/// <summary>
		/// The children are copied into an object array for DropTarget.DeleteMessage, and that
		/// result is combined with the root's hash; both inputs depend only on the fields ==
		/// compares, so equal values hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			object[] hashItems = new object[Lambda.Length];
			System.Array.Copy(Lambda, hashItems, Lambda.Length);
			return DropTarget.PutSetting(DoKeywordRole.GetHashCode(), DropTarget.DeleteMessage(hashItems));
		}
	}

	/// <summary>
	/// One element: its tag name (SecureConfig) and its attributes (VresizeCursor), in order.
	/// </summary>
	internal struct DynamicUtils
	{
		public string SecureConfig;
		public TSVGAttribute[] VresizeCursor;

		/// <summary>
		/// Tags are compared as string values, and attributes index by index with TSVGAttribute's
		/// own != operator.
		/// </summary>
		public static bool operator ==(DynamicUtils NestingLevel, DynamicUtils RegisterUrl)
		{
			if (NestingLevel.SecureConfig != RegisterUrl.SecureConfig) return false;
			if (NestingLevel.VresizeCursor.Length != RegisterUrl.VresizeCursor.Length) return false;

			for (int i = 0; i < NestingLevel.VresizeCursor.Length; i++)
				if (NestingLevel.VresizeCursor[i] != RegisterUrl.VresizeCursor[i]) return false;

			return true;
		}

		public static bool operator !=(DynamicUtils NestingLevel, DynamicUtils RegisterUrl)
		{
			return !(NestingLevel == RegisterUrl);
		}

		public override bool Equals(Object IsInt32)
		{
			if (!(IsInt32 is DynamicUtils))
				return false;

			return (DynamicUtils)IsInt32 == this;
		}

		public override int GetHashCode()
		{
			object[] hashItems = new object[VresizeCursor.Length];
			System.Array.Copy(VresizeCursor, hashItems, VresizeCursor.Length);
			return DropTarget.PutSetting(SecureConfig.GetHashCode(), DropTarget.DeleteMessage(hashItems));
		}
	}

	#endregion

	/// <summary>
	/// Collects the distinct definitions for one output and hands out the id that refers to each.
	/// </summary>
	internal class Model11
	{
		/// <summary>
		/// Prefix placed before every id; a null constructor argument becomes "".
		/// </summary>
		private string ContextFactory;

		/// <summary>
		/// Maps each registered definition to its 1-based position in TheTracedNode; Hashed grows
		/// both together, so they stay in step.
		/// </summary>
		private Dictionary<Computer, int> Anchor = new Dictionary<Computer, int>();
		private List<Computer> TheTracedNode = new List<Computer>();
		#region Methods
		internal Model11(string FoldingManager)
		{
			if (FoldingManager == null)
			{
				ContextFactory = "";
				return;
			}

			ContextFactory = FoldingManager;
		}

		public int ZoomOut
		{
			get { return TheTracedNode.Count; }
		}

		/// <summary>
		/// Zero-based, while ids are 1-based: the definition with id "fill01" is this[0].
		/// </summary>
		public Computer this[int IsChecked]
		{
			get
			{
				return TheTracedNode[IsChecked];
			}
		}

		/// <summary>
		/// Worked example: the first brush is not found, so it is added, Count becomes 1, Anchor
		/// stores 1, and the method returns prefix + "fill01". An equal brush later finds 1 and
		/// gets the same id. The Add must come before Count is read so the stored number is the new
		/// position.
		/// </summary>
		private string Hashed(Computer RequiresSSL)
		{
			int structCount;
			if (Anchor.TryGetValue(RequiresSSL, out structCount))
				return ReadJavaScript(structCount);

			TheTracedNode.Add(RequiresSSL);
			Anchor[RequiresSSL] = TheTracedNode.Count;
			return ReadJavaScript(TheTracedNode.Count);
		}

		/// <summary>
		/// Builds one "stop" element per colour. When flipped, both order and offsets are mirrored:
		/// positions 0, 0.4 and 1 land at indexes 2, 1 and 0 with offsets 1, 0.6 and 0, so offsets
		/// still rise along the array. Opacity is alpha/255, so A = 255 gives 1.
		/// </summary>
		private DynamicUtils[] DefineProperty(TUIColorBlend Patterns, bool FlipHorizontal)
		{
			DynamicUtils[] NewStops = new DynamicUtils[Patterns.Count];

			for (int i = 0; i < NewStops.Length; i++)
			{
				int di = FlipHorizontal? NewStops.Length - i - 1: i;
				NewStops[di] = new DynamicUtils();
				NewStops[di].SecureConfig = "stop";
				NewStops[di].VresizeCursor = new[]
				{
					new TSVGAttribute("offset", ETagTuple.PrecedenceTest(FlipHorizontal? 1 - Patterns[i].Position: Patterns[i].Position)),
					new TSVGAttribute("stop-color", ETagTuple.AddIfNotNull(Patterns[i].Color)),
					new TSVGAttribute("stop-opacity", ETagTuple.PrecedenceTest(Patterns[i].Color.A/255.0)),
				};
			}

			return NewStops;
		}

		/// <summary>
		/// True when the six transform values differ from the identity [1, 0, 0, 1, 0, 0]; the
		/// array needs at least six elements.
		/// </summary>
		private bool HandleTake(double[] WrappedMap)
		{
			return WrappedMap[0] != 1 || WrappedMap[1] != 0 || WrappedMap[2] != 0 || WrappedMap[3] != 1 || WrappedMap[4] != 0 || WrappedMap[5] != 0;
		}

		/// <summary>
		/// Writes "matrix(" followed by every value, each formatted by ETagTuple.PrecedenceTest and
		/// separated by single spaces, then ")".
		/// </summary>
		private string DoResolveBase(double[] WorkerThreads)
		{
			StringBuilder SB = new StringBuilder("matrix(");
			for (int i = 0; i < WorkerThreads.Length; i++)
			{
				if (i > 0) SB.Append(" ");
				SB.Append(ETagTuple.PrecedenceTest(WorkerThreads[i]));
			}
			SB.Append(")");

			return SB.ToString();
		}

		/// <summary>
		/// The gradient runs horizontally across the brush rectangle at its vertical middle: Top 10
		/// and Bottom 30 give y1 = y2 = 20, from x1 = Left to x2 = Right, in user-space units.
		/// </summary>
		internal string FocusNode(TUILinearGradientBrush OnFailure)
		{
			Computer Brush = new Computer();
			Brush.DoKeywordRole = new DynamicUtils();
			Brush.DoKeywordRole.SecureConfig = "linearGradient";
			// The geometry spans the brush rectangle; the transform is written only when it is not
			// the identity.
			if (HandleTake(OnFailure.TransformElements))
			{
				Brush.DoKeywordRole.VresizeCursor = new[]
				{
					new TSVGAttribute("x1", ETagTuple.PrecedenceTest(OnFailure.Rectangle.Left)),
					new TSVGAttribute("y1", ETagTuple.PrecedenceTest((OnFailure.Rectangle.Top + OnFailure.Rectangle.Bottom)/2)),
					new TSVGAttribute("x2", ETagTuple.PrecedenceTest(OnFailure.Rectangle.Right)),
					new TSVGAttribute("y2", ETagTuple.PrecedenceTest((OnFailure.Rectangle.Top + OnFailure.Rectangle.Bottom)/2)),
					new TSVGAttribute("gradientTransform", DoResolveBase(OnFailure.TransformElements)),
					new TSVGAttribute("gradientUnits", "userSpaceOnUse")
				};
			}
			else
			{
				Brush.DoKeywordRole.VresizeCursor = new[]
				{
					new TSVGAttribute("x1", ETagTuple.PrecedenceTest(OnFailure.Rectangle.Left)),
					new TSVGAttribute("y1", ETagTuple.PrecedenceTest((OnFailure.Rectangle.Top + OnFailure.Rectangle.Bottom)/2)),
					new TSVGAttribute("x2", ETagTuple.PrecedenceTest(OnFailure.Rectangle.Right)),
					new TSVGAttribute("y2", ETagTuple.PrecedenceTest((OnFailure.Rectangle.Top + OnFailure.Rectangle.Bottom)/2)),
					new TSVGAttribute("gradientUnits", "userSpaceOnUse")
				};
			}

			// Stops keep their original order here (no flip).
			Brush.Lambda = DefineProperty(OnFailure.InterpolationColors, false);

			return Hashed(Brush);
		}

		/// <summary>
		/// Writes a radialGradient with no attributes. Its stops are mirrored through
		/// DefineProperty with the flip set.
		/// </summary>
		internal string WriteNewEpoch(TUIPathGradientBrush Between)
		{
			Computer Brush = new Computer();
			Brush.DoKeywordRole = new DynamicUtils();
			Brush.DoKeywordRole.SecureConfig = "radialGradient";
			if (HandleTake(Between.TransformElements))
			{
				Brush.DoKeywordRole.VresizeCursor = new TSVGAttribute[0];
			}
			else
			{
				Brush.DoKeywordRole.VresizeCursor = new TSVGAttribute[0];
			}

			Brush.Lambda = DefineProperty(Between.InterpolationColors, true);

			return Hashed(Brush);
		}

		/// <summary>
		/// The pattern tile starts at 0,0 and has the image's size. Its single child is an image
		/// element of the same size, whose href comes from ETagTuple.FormatRange and is written in
		/// the xlink namespace.
		/// </summary>
		internal string ToCookie(TUITextureBrush DeclaringType)
		{
			Computer Brush = new Computer();
			Brush.DoKeywordRole = new DynamicUtils();
			Brush.DoKeywordRole.SecureConfig = "pattern";
			if (HandleTake(DeclaringType.TransformElements))
			{
				// Slot 5 is filled first because only this branch has it; slots 0 to 4 are filled
				// below for both array sizes.
				Brush.DoKeywordRole.VresizeCursor = new TSVGAttribute[6];
				Brush.DoKeywordRole.VresizeCursor[5] = new TSVGAttribute("patternTransform", DoResolveBase(DeclaringType.TransformElements));
			}
			else
			{
				Brush.DoKeywordRole.VresizeCursor = new TSVGAttribute[5];
			}

			Brush.DoKeywordRole.VresizeCursor[0] = new TSVGAttribute("x", ETagTuple.PrecedenceTest(0));
			Brush.DoKeywordRole.VresizeCursor[1] = new TSVGAttribute("y", ETagTuple.PrecedenceTest(0));
			Brush.DoKeywordRole.VresizeCursor[2] = new TSVGAttribute("width", ETagTuple.PrecedenceTest(DeclaringType.Image.Width));
			Brush.DoKeywordRole.VresizeCursor[3] = new TSVGAttribute("height", ETagTuple.PrecedenceTest(DeclaringType.Image.Height));
			Brush.DoKeywordRole.VresizeCursor[4] = new TSVGAttribute("patternUnits", "userSpaceOnUse");

			Brush.Lambda = new DynamicUtils[1];
			Brush.Lambda[0] = new DynamicUtils();
			var image = ETagTuple.FormatRange(DeclaringType.Image, null, -1, false);
			if (image != null)
			{
				Brush.Lambda[0].SecureConfig = "image";
				Brush.Lambda[0].VresizeCursor = new[]
				{
					new TSVGAttribute("x", ETagTuple.PrecedenceTest(0)),
					new TSVGAttribute("y", ETagTuple.PrecedenceTest(0)),
					new TSVGAttribute("width", ETagTuple.PrecedenceTest(DeclaringType.Image.Width)),
					new TSVGAttribute("height", ETagTuple.PrecedenceTest(DeclaringType.Image.Height)),
					new TSVGAttribute("href", image, "http://www.w3.org/1999/xlink"), //For firefox
				};
			}

			return Hashed(Brush);
		}

		/// <summary>
		/// The tile's size comes from the hatch's background rect: attributes 1 to 4 copy x, y,
		/// width and height from Lambda[0]. For DarkHorizontal this gives a 0, 0, 4, 4 tile.
		/// </summary>
		internal string FromUnixTime(TUIHatchBrush ForeachToken)
		{
			Computer Brush = new Computer();
			Brush.DoKeywordRole = new DynamicUtils();
			Brush.DoKeywordRole.SecureConfig = "pattern";

			// Must come before the attribute copy below, which reads Lambda[0].
			Brush.Lambda = OnLeaveScript(ForeachToken.HatchStyle, ForeachToken.ForegroundColor, ForeachToken.BackgroundColor);

			Brush.DoKeywordRole.VresizeCursor = new TSVGAttribute[5];
			Brush.DoKeywordRole.VresizeCursor[0] = new TSVGAttribute("patternUnits", "userSpaceOnUse");

			var v0 = Brush.Lambda[0];
			// Copies exactly the first four attributes of the background rect, which CreateWriter
			// always writes as x, y, width, height.
			for (int i = 0; i < 4; i++)
			{
				Brush.DoKeywordRole.VresizeCursor[i+1] = v0.VresizeCursor[i];
			}

			return Hashed(Brush);
		}

		private void IsInMemory(List<DynamicUtils> GameObject, TUIColor IsLarge, TUIRectangle ShowTitleBar)
		{
			DynamicUtils rect = CreateWriter(IsLarge, ShowTitleBar);
			GameObject.Add(rect);
		}

		/// <summary>
		/// A filled rectangle whose fill-opacity is alpha/255.
		/// </summary>
		private static DynamicUtils CreateWriter(TUIColor WriterType, TUIRectangle IsUnpausing)
		{
			DynamicUtils rect = new DynamicUtils();
			rect.SecureConfig = "rect";
			rect.VresizeCursor = new[]
			{
				new TSVGAttribute("x", ETagTuple.PrecedenceTest(IsUnpausing.X)),
				new TSVGAttribute("y", ETagTuple.PrecedenceTest(IsUnpausing.Y)),
				new TSVGAttribute("width", ETagTuple.PrecedenceTest(IsUnpausing.Width)),
				new TSVGAttribute("height", ETagTuple.PrecedenceTest(IsUnpausing.Height)),
				new TSVGAttribute("fill", ETagTuple.AddIfNotNull(WriterType)),
				new TSVGAttribute("fill-opacity", ETagTuple.PrecedenceTest(WriterType.A/255.0)),
			};
			return rect;
		}

		private void TestMix(List<DynamicUtils> WholeSalePrice, TUIColor ModifierType, int RandomBytes, int IsInfoEnabled, int Secondary, int HasBeenStopped)
		{
			DynamicUtils line = HandleKeyPress(ModifierType, RandomBytes, IsInfoEnabled, Secondary, HasBeenStopped);
			WholeSalePrice.Add(line);
		}

		/// <summary>
		/// A line from (x1,y1) to (x2,y2) with stroke width 1.5 and stroke-opacity alpha/255.
		/// </summary>
		private static DynamicUtils HandleKeyPress(TUIColor PushedToken, int Active, int TypeCharacter, int NameChanged, int DirectionToken)
		{
			DynamicUtils line = new DynamicUtils();
			line.SecureConfig = "line";
			line.VresizeCursor = new[]
			{
				new TSVGAttribute("x1", ETagTuple.PrecedenceTest(Active)),
				new TSVGAttribute("y1", ETagTuple.PrecedenceTest(TypeCharacter)),
				new TSVGAttribute("x2", ETagTuple.PrecedenceTest(NameChanged)),
				new TSVGAttribute("y2", ETagTuple.PrecedenceTest(DirectionToken)),

				new TSVGAttribute("stroke-width", ETagTuple.PrecedenceTest(1.5)),
				new TSVGAttribute("stroke", ETagTuple.AddIfNotNull(PushedToken)),
				new TSVGAttribute("stroke-opacity", ETagTuple.PrecedenceTest(PushedToken.A/255.0)),
			};
			return line;
		}

		/// <summary>
		/// Chooses a tile size and the foreground shapes for a hatch style. The styles listed with
		/// a bare break, and any style the switch does not name, get no shapes and keep the default
		/// size 2. The background rect is added at the end.
		/// </summary>
		private DynamicUtils[] OnLeaveScript(TUIHatchStyle DelegateToken, TUIColor InnerException, TUIColor AllEvents1)
		{
			List<DynamicUtils> avo = new List<DynamicUtils>();
			int Size = 2;

			switch (DelegateToken)
			{
				case TUIHatchStyle.Percent20:
					break;
				case TUIHatchStyle.Percent30:
					break;
				case TUIHatchStyle.Percent40:
					break;
				case TUIHatchStyle.Percent80:
					break;
				case TUIHatchStyle.Percent90:
					break;
				case TUIHatchStyle.WideDownwardDiagonal:
					break;
				case TUIHatchStyle.WideUpwardDiagonal:
					break;
				case TUIHatchStyle.NarrowVertical:
					break;
				case TUIHatchStyle.NarrowHorizontal:
					break;

				// Tile 1: i = 0 gives a square at (0,0) and i = 1 one at (0.5,0.5), each 0.5 wide,
				// which forms a diagonal checker.
				case TUIHatchStyle.Percent50:
					Size = 1;
					for (int i = 0; i < 2; i++)
						IsInMemory(avo, InnerException, new TUIRectangle(0.5f * (i % 2), i * 0.5f, 0.5, 0.5));
					break;
				case TUIHatchStyle.Percent75:
					Size = 2;
					for (int i = 0; i < 2; i++)
						IsInMemory(avo, InnerException, new TUIRectangle(0.5, i, 1.5, 0.5));
					for (int i = 0; i < 2; i++)
					{
						IsInMemory(avo, InnerException, new TUIRectangle(0, i + 0.5f, 1, 0.5));
						IsInMemory(avo, InnerException, new TUIRectangle(1.5, i + 0.5f, 0.6f, 0.6f));
					}
					break;
				// In a 2 tile, the 0.5 squares sit at (0,0), (1,0.5), (0,1) and (1,1.5).
				case TUIHatchStyle.Percent25:
					Size = 2;
					for (int i = 0; i < 4; i++)
						IsInMemory(avo, InnerException, new TUIRectangle(i % 2, i * 0.5f, 0.5, 0.5));
					break;
				case TUIHatchStyle.DarkHorizontal:
					Size = 4;
					IsInMemory(avo, InnerException, new TUIRectangle(0, 0, 5, 2));
					break;
				case TUIHatchStyle.DarkVertical:
					Size = 4;
					IsInMemory(avo, InnerException, new TUIRectangle(0, 0, 2, 5));
					break;
				// Three parallel lines, each rising 12 units per 12 units across. At y = -4 they
				// start at x = -8, -4 and 0, so they are 4 apart and meet up across tile edges.
				case TUIHatchStyle.DarkUpwardDiagonal:
					Size = 4;
					TestMix(avo, InnerException, -4, -4, 8, 8);
					TestMix(avo, InnerException, -8, -4, 4, 8);
					TestMix(avo, InnerException, 0, -4, 12, 8);
					break;
				// The mirror of the upward case: each line runs from (x,8) to (x+12,-4), with x =
				// -8, -4 and 0.
				case TUIHatchStyle.DarkDownwardDiagonal:
					Size = 4;
					TestMix(avo, InnerException, -8, 8, 4, -4);
					TestMix(avo, InnerException, -4, 8, 8, -4);
					TestMix(avo, InnerException, 0, 8, 12, -4);
					break;
				// Two 2×2 squares at (0,0) and (2,2) in a 4 tile.
				case TUIHatchStyle.SmallCheckerBoard:
					Size = 4;
					for (int i = 0; i < 2; i++)
						IsInMemory(avo, InnerException, new TUIRectangle(2*(i % 2), i*2, 2, 2));
					break;
				// Draws the same shapes as Percent75.
				case TUIHatchStyle.Percent70:
					Size = 2;
					for (int i = 0; i < 2; i++)
						IsInMemory(avo, InnerException, new TUIRectangle(0.5, i, 1.5, 0.5));
					for (int i = 0; i < 2; i++)
					{
						IsInMemory(avo, InnerException, new TUIRectangle(0, i + 0.5f, 1, 0.5));
						IsInMemory(avo, InnerException, new TUIRectangle(1.5, i + 0.5f, 0.6f, 0.6f));
					}
					break;
				case TUIHatchStyle.LightHorizontal:
					Size = 4;
					IsInMemory(avo, InnerException, new TUIRectangle(0, 0, 5, 1));
					break;
				case TUIHatchStyle.LightVertical:
					Size = 4;
					IsInMemory(avo, InnerException, new TUIRectangle(0, 0, 1, 5));
					break;
				case TUIHatchStyle.LightUpwardDiagonal:
					Size = 4;
					TestMix(avo, InnerException, -4, -4, 8, 8);
					TestMix(avo, InnerException, -8, -4, 4, 8);
					TestMix(avo, InnerException, 0, -4, 12, 8);

					break;
				case TUIHatchStyle.LightDownwardDiagonal:
					Size = 4;
					TestMix(avo, InnerException, -8, 8, 4, -4);
					TestMix(avo, InnerException, -4, 8, 8, -4);
					TestMix(avo, InnerException, 0, 8, 12, -4);
					break;
				case TUIHatchStyle.SmallGrid:
					Size = 4;
					IsInMemory(avo, InnerException, new TUIRectangle(0, 0, 5, 1));
					IsInMemory(avo, InnerException, new TUIRectangle(0, 0, 1, 5));
					break;
				// The three upward lines plus one downward line that crosses them.
				case TUIHatchStyle.Percent60:
					Size = 4;
					TestMix(avo, InnerException, -4, -4, 8, 8);
					TestMix(avo, InnerException, -8, -4, 4, 8);
					TestMix(avo, InnerException, 0, -4, 12, 8);
					TestMix(avo, InnerException, -4, 8, 8, -4);
					break;
				// Squares of side 0.5 at (0,0) and (1,1) in a 2 tile.
				case TUIHatchStyle.Percent10:
					Size = 2;
					for (int i = 0; i < 2; i++)
						IsInMemory(avo, InnerException, new TUIRectangle(i % 2, i, 0.5, 0.5));
					break;
				// In a 4 tile, i % 2 * 2 alternates x between 0 and 2 while y steps 0 to 3.
				case TUIHatchStyle.Percent05:
					Size = 4;
					for (int i = 0; i < 4; i++)
						IsInMemory(avo, InnerException, new TUIRectangle(i % 2 * 2, i, 0.5, 0.5));
					break;
			}

			// Inserted at index 0 so it is drawn below the shapes; FromUnixTime reads its size
			// from that first slot.
			avo.Insert(0, CreateWriter(AllEvents1, new TUIRectangle(0, 0, Size, Size)));

			return avo.ToArray();
		}

		/// <summary>
		/// The "00" format pads to at least two digits: 3 gives "fill03" and 123 gives "fill123",
		/// both after the prefix.
		/// </summary>
		internal string ReadJavaScript(int Template)
		{
			return ContextFactory + "fill" + Template.ToString("00");
		}
		#endregion
	}
}
