/*
 * Turns the renderer's brush objects into SVG definition elements and hands back an id for each
 * one. Linear and radial gradients, texture brushes and hatch brushes each become a
 * SimpleBehavior: one outer element plus a list of child nodes (gradient stops, an image, or
 * rectangles and lines). TranslateSkip registers that definition, giving an equal definition the
 * same id again, and keeps the distinct ones in insertion order. Callers can walk them with
 * MapReduce and the indexer. AlphaFixture is the node type and gives nodes value equality on their
 * name and attribute list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using System.IO;

namespace FlexCel.Render
{	
	#region RegSym
	/// <summary>
	/// Used to convert the generic calls to proper svg calls. 
	/// </summary>
	internal class RegSym
	{
		/// <summary>
		/// Prefix put in front of every generated id; a null constructor argument becomes an empty
		/// prefix.
		/// </summary>
		private readonly string InputLength;

		/// <summary>
		/// Maps each registered definition to its 1-based number, so an equal definition seen again
		/// gets the same id instead of a new entry.
		/// </summary>
		private Dictionary<SimpleBehavior, int> CurrentTabPage = new Dictionary<SimpleBehavior, int>();
		/// <summary>
		/// Distinct definitions in the order they were first registered; position N here holds the
		/// definition whose id number is N + 1.
		/// </summary>
		private List<SimpleBehavior> RouteResolver = new List<SimpleBehavior>();

		internal RegSym(string TypeExpression)
		{
			if (TypeExpression == null)
			{
				InputLength = "";
			}
			else
			{
				InputLength = TypeExpression;
			}
		}

		/// <summary>
		/// Number of distinct definitions registered so far.
		/// </summary>
		public int MapReduce { get { return RouteResolver.Count; } }

		/// <summary>
		/// Zero-based access to the registered definitions, so the definition at index 0 is the one
		/// whose id ends in "fill01".
		/// </summary>
		public SimpleBehavior this[int Translator]
		{
			get
			{
				return RouteResolver[Translator];
			}
		}

		/// <summary>
		/// Returns the id for a definition, registering it first if it is new. Numbers start at 1
		/// and grow by one per new definition. A second request with an equal definition gets the
		/// old number back and leaves the list unchanged.
		/// </summary>
		private string TranslateSkip(SimpleBehavior EmployerIds)
		{
			int I;
			if (CurrentTabPage.TryGetValue(EmployerIds, out I))
			{
				return ResolveMember(I);
			}
			RouteResolver.Add(EmployerIds);
			// The number is stored after the Add, so it equals the new Count and is 1-based. The
			// first definition is 1, which gives "fill01".
			CurrentTabPage[EmployerIds] = RouteResolver.Count;
			return ResolveMember(RouteResolver.Count);
		}

		#region Gradients
		/// <summary>
		/// Builds one "stop" node per blend entry with its offset, colour and opacity. The opacity
		/// is alpha / 255, so an alpha of 255 gives 1 and an alpha of 0 gives 0.
		/// </summary>
		private AlphaFixture[] GetFieldType(TUIColorBlend MessageBuilder)
		{
			AlphaFixture[] Stops = new AlphaFixture[MessageBuilder.Count];
			for (int I = 0; I < Stops.Length; I++)
			{
				Stops[I] = new AlphaFixture();
				Stops[I].FNaked = "stop";
				Stops[I].ContextName = new TSVGAttribute[3];
				Stops[I].ContextName[0] = new TSVGAttribute("offset", Reflection.CreateFromType(MessageBuilder[I].Position));
				Stops[I].ContextName[1] = new TSVGAttribute("stop-color", Reflection.Complete1(MessageBuilder[I].Color));
				Stops[I].ContextName[2] = new TSVGAttribute("stop-opacity", Reflection.CreateFromType(MessageBuilder[I].Color.A / 255d));
			}
			return Stops;
		}

		/// <summary>
		/// True when the six-element affine matrix differs from the identity (1, 0, 0, 1, 0, 0).
		/// The array must hold at least six values.
		/// </summary>
		private bool ColumnText16(double[] TokenPosition)
		{
			return TokenPosition[0] != 1 || TokenPosition[1] != 0 || TokenPosition[2] != 0 || TokenPosition[3] != 1 || TokenPosition[4] != 0 || TokenPosition[5] != 0;
		}

		/// <summary>
		/// Formats the values as an SVG transform, with spaces between them; for example 1, 0, 0,
		/// 1, 10, 20 gives "matrix(1 0 0 1 10 20)".
		/// </summary>
		private string AddHeader(double[] ClientState)
		{
			StringBuilder SB = new StringBuilder("matrix(");
			for (int I = 0; I < ClientState.Length; I++)
			{
				if (I > 0) SB.Append(" ");
				SB.Append(Reflection.CreateFromType(ClientState[I]));
			}
			SB.Append(")");
			return SB.ToString();
		}


		/// <summary>
		/// Builds a linearGradient definition with stops taken from the brush's interpolation
		/// colours and returns its id. Coordinates are in user space, so they are the brush
		/// rectangle's own values, not fractions of the filled shape.
		/// </summary>
		internal string TestPushTwice(TUILinearGradientBrush MaxServerCount)
		{
			SimpleBehavior SW = new SimpleBehavior();
			SW.NistTypeUri = new AlphaFixture();
			SW.NistTypeUri.FNaked = "linearGradient";

			// The gradient runs along the rectangle's horizontal centre line in user space, and a
			// matrix other than the identity is applied on top.
			if (ColumnText16(MaxServerCount.TransformElements))
			{
				SW.NistTypeUri.ContextName = new TSVGAttribute[6];
				double Middle = (MaxServerCount.Rectangle.Top + MaxServerCount.Rectangle.Bottom) / 2;
				SW.NistTypeUri.ContextName[0] = new TSVGAttribute("x1", Reflection.CreateFromType(MaxServerCount.Rectangle.Left));
				SW.NistTypeUri.ContextName[1] = new TSVGAttribute("y1", Reflection.CreateFromType(Middle));
				SW.NistTypeUri.ContextName[2] = new TSVGAttribute("x2", Reflection.CreateFromType(MaxServerCount.Rectangle.Right));
				SW.NistTypeUri.ContextName[3] = new TSVGAttribute("y2", Reflection.CreateFromType(Middle));
				SW.NistTypeUri.ContextName[4] = new TSVGAttribute("gradientTransform", AddHeader(MaxServerCount.TransformElements));
				SW.NistTypeUri.ContextName[5] = new TSVGAttribute("gradientUnits", "userSpaceOnUse");
			}
			else
			{
				// With an identity matrix the transform attribute is left out, so the array is one
				// shorter.
				SW.NistTypeUri.ContextName = new TSVGAttribute[5];
				double Middle = (MaxServerCount.Rectangle.Top + MaxServerCount.Rectangle.Bottom) / 2;
				SW.NistTypeUri.ContextName[0] = new TSVGAttribute("x1", Reflection.CreateFromType(MaxServerCount.Rectangle.Left));
				SW.NistTypeUri.ContextName[1] = new TSVGAttribute("y1", Reflection.CreateFromType(Middle));
				SW.NistTypeUri.ContextName[2] = new TSVGAttribute("x2", Reflection.CreateFromType(MaxServerCount.Rectangle.Right));
				SW.NistTypeUri.ContextName[3] = new TSVGAttribute("y2", Reflection.CreateFromType(Middle));
				SW.NistTypeUri.ContextName[4] = new TSVGAttribute("gradientUnits", "userSpaceOnUse");
			}

			SW.Description = GetFieldType(MaxServerCount.InterpolationColors);
			return TranslateSkip(SW);
		}

		/// <summary>
		/// Builds a radialGradient definition that carries only the stops from the brush's
		/// interpolation colours, with no attributes on the element, and returns its id.
		/// </summary>
		internal string TestSizeAndAll(TUIPathGradientBrush IsUnicodeClass)
		{
			SimpleBehavior SW = new SimpleBehavior();
			SW.NistTypeUri = new AlphaFixture();
			SW.NistTypeUri.FNaked = "radialGradient";

			if (ColumnText16(IsUnicodeClass.TransformElements))
			{
				SW.NistTypeUri.ContextName = new TSVGAttribute[0];
			}
			else
			{
				SW.NistTypeUri.ContextName = new TSVGAttribute[0];
			}

			SW.Description = GetFieldType(IsUnicodeClass.InterpolationColors);
			return TranslateSkip(SW);
		}
		#endregion

		#region Brushes

		/// <summary>
		/// Builds a pattern definition one image in size, holding that image at the origin, and
		/// returns its id.
		/// </summary>
		internal string StartSSH(TUITextureBrush Queues)
		{
			SimpleBehavior SW = new SimpleBehavior();
			SW.NistTypeUri = new AlphaFixture();
			SW.NistTypeUri.FNaked = "pattern";
			// The array is sized before slots 0 to 4 are filled, so that slot 5 can hold the
			// transform only when the matrix is not the identity.
			if (ColumnText16(Queues.TransformElements))
			{
				SW.NistTypeUri.ContextName = new TSVGAttribute[6];
				SW.NistTypeUri.ContextName[5] = new TSVGAttribute("patternTransform", AddHeader(Queues.TransformElements));
			}
			else
			{
				SW.NistTypeUri.ContextName = new TSVGAttribute[5];
			}
			SW.NistTypeUri.ContextName[0] = new TSVGAttribute("x", Reflection.CreateFromType(0d));
			SW.NistTypeUri.ContextName[1] = new TSVGAttribute("y", Reflection.CreateFromType(0d));
			SW.NistTypeUri.ContextName[2] = new TSVGAttribute("width", Reflection.CreateFromType(Queues.Image.Width));
			SW.NistTypeUri.ContextName[3] = new TSVGAttribute("height", Reflection.CreateFromType(Queues.Image.Height));
			SW.NistTypeUri.ContextName[4] = new TSVGAttribute("patternUnits", "userSpaceOnUse");

			

			// The single child node is created up front but only gets a name and attributes when
			// the image yields a path.
			SW.Description = new AlphaFixture[1];
			SW.Description[0] = new AlphaFixture();
			
			string Path = Reflection.RawClone(Queues.Image, null, -1L, false);
			if (Path != null)
			{
				SW.Description[0].FNaked = "image";
				SW.Description[0].ContextName = new TSVGAttribute[5];

				SW.Description[0].ContextName[0] = new TSVGAttribute("x", Reflection.CreateFromType(0d));
				SW.Description[0].ContextName[1] = new TSVGAttribute("y", Reflection.CreateFromType(0d));
				SW.Description[0].ContextName[2] = new TSVGAttribute("width", Reflection.CreateFromType(Queues.Image.Width));
				SW.Description[0].ContextName[3] = new TSVGAttribute("height", Reflection.CreateFromType(Queues.Image.Height));
				// The href attribute is written in the XLink namespace, which SVG uses for image
				// references.
				SW.Description[0].ContextName[4] = new TSVGAttribute("href", Path, @"http://www.w3.org/1999/xlink");
			}

			return TranslateSkip(SW);
		}

		/// <summary>
		/// Builds a pattern definition for a hatch brush and returns its id. The tile size and the
		/// drawn shapes come from AtomHat1.
		/// </summary>
		internal string ParseFontStyle(TUIHatchBrush PrimaryColor)
		{
			SimpleBehavior SW = new SimpleBehavior();
			SW.NistTypeUri = new AlphaFixture();
			SW.NistTypeUri.FNaked = "pattern";
			SW.Description = AtomHat1(PrimaryColor.HatchStyle, PrimaryColor.ForegroundColor, PrimaryColor.BackgroundColor);

			SW.NistTypeUri.ContextName = new TSVGAttribute[5];
			SW.NistTypeUri.ContextName[0] = new TSVGAttribute("patternUnits", "userSpaceOnUse");
			// The first child is always the background rectangle. Its x, y, width and height
			// (attributes 0 to 3) are copied into the pattern, so the tile is exactly that square;
			// for DarkHorizontal that means 0, 0, 4, 4.
			AlphaFixture Background = SW.Description[0];
			for (int I = 0; I < 4; I++)
			{
				SW.NistTypeUri.ContextName[1 + I] = Background.ContextName[I];
			}

			return TranslateSkip(SW);
		}

		/// <summary>
		/// Appends a filled rectangle node to the list.
		/// </summary>
		private void Disconnect(List<AlphaFixture> OptionKeyword, TUIColor Endpoints, TUIRectangle TryEnd)
		{
			AlphaFixture XField = ReadEntry(Endpoints, TryEnd);
			OptionKeyword.Add(XField);
		}

		/// <summary>
		/// Creates a rect node with the given colour as fill. The fill opacity is taken from the
		/// colour's alpha.
		/// </summary>
		private static AlphaFixture ReadEntry(TUIColor CurrentContent, TUIRectangle IsFrozen)
		{
			AlphaFixture Node;
			Node = new AlphaFixture();
			Node.FNaked = "rect";
			Node.ContextName = new TSVGAttribute[6];
			Node.ContextName[0] = new TSVGAttribute("x", Reflection.CreateFromType(IsFrozen.X));
			Node.ContextName[1] = new TSVGAttribute("y", Reflection.CreateFromType(IsFrozen.Y));
			Node.ContextName[2] = new TSVGAttribute("width", Reflection.CreateFromType(IsFrozen.Width));
			Node.ContextName[3] = new TSVGAttribute("height", Reflection.CreateFromType(IsFrozen.Height));
			Node.ContextName[4] = new TSVGAttribute("fill", Reflection.Complete1(CurrentContent));
			Node.ContextName[5] = new TSVGAttribute("fill-opacity", Reflection.CreateFromType(CurrentContent.A / 255d));

			return Node;
		}

		/// <summary>
		/// Appends a line node to the list.
		/// </summary>
		private void EndOfLine5(List<AlphaFixture> InnerStream, TUIColor BeepCount, int FirstSegment, int ExternalHttpIp, int InsertSQL, int NamingStyle)
		{
			AlphaFixture XLine = GetContructor(BeepCount, FirstSegment, ExternalHttpIp, InsertSQL, NamingStyle);
			InnerStream.Add(XLine);
		}

		/// <summary>
		/// Creates a line node from (x1, y1) to (x2, y2) with a 1.5-unit stroke in the given colour
		/// and that colour's alpha as stroke opacity.
		/// </summary>
		private static AlphaFixture GetContructor(TUIColor SelectedText, int ReorderEvents, int CommandName, int LeaseDuration, int TimedOut)
		{
			AlphaFixture Node;
			Node = new AlphaFixture();
			Node.FNaked = "line";
			Node.ContextName = new TSVGAttribute[7];
			Node.ContextName[0] = new TSVGAttribute("x1", Reflection.CreateFromType(ReorderEvents));
			Node.ContextName[1] = new TSVGAttribute("y1", Reflection.CreateFromType(CommandName));
			Node.ContextName[2] = new TSVGAttribute("x2", Reflection.CreateFromType(LeaseDuration));
			Node.ContextName[3] = new TSVGAttribute("y2", Reflection.CreateFromType(TimedOut));
			Node.ContextName[4] = new TSVGAttribute("stroke-width", Reflection.CreateFromType(1.5));
			Node.ContextName[5] = new TSVGAttribute("stroke", Reflection.Complete1(SelectedText));
			Node.ContextName[6] = new TSVGAttribute("stroke-opacity", Reflection.CreateFromType(SelectedText.A / 255d));

			return Node;
		}


		/// <summary>
		/// Returns the child nodes of a hatch pattern: a background square in the back colour
		/// first, then the foreground rectangles or lines. SizeYs is the tile's side length. Styles
		/// listed without shapes, and any style not listed at all, keep the default side of 2 and
		/// get only the background.
		/// </summary>
		private AlphaFixture[] AtomHat1(TUIHatchStyle Threads, TUIColor Reporting, TUIColor PrivateSetter)
		{
			List<AlphaFixture> TableIsModule = new List<AlphaFixture>();
			int SizeYs = 2;
			switch (Threads)
			{
				// 1×1 tile: I = 0 gives a half-unit square at (0, 0) and I = 1 gives one at (0.5,
				// 0.5), a checkerboard at half-unit scale.
				case TUIHatchStyle.Percent50:
					SizeYs = 1;
					for (int I = 0; I < 2; I++)
					{
						Disconnect(TableIsModule, Reporting, new TUIRectangle(0.5f * (I % 2), 0.5f * I, 0.5f, 0.5f));
					}
					break;
				case TUIHatchStyle.Percent75:
					SizeYs = 2;
					for (int I = 0; I < 2; I++)
					{
						Disconnect(TableIsModule, Reporting, new TUIRectangle(0.5f, I, 1.5f, 0.5f));
					}

					for (int I = 0; I < 2; I++)
					{
						Disconnect(TableIsModule, Reporting, new TUIRectangle(0f, 0.5f + I, 1f, 0.5f));
						Disconnect(TableIsModule, Reporting, new TUIRectangle(1.5f, 0.5f + I, .6f, 0.6f));
					}
					break;

				// 2×2 tile with half-unit squares at (0, 0), (1, 0.5), (0, 1) and (1, 1.5).
				case TUIHatchStyle.Percent25:
					SizeYs = 2;
					for (int I = 0; I < 4; I++)
					{
						Disconnect(TableIsModule, Reporting, new TUIRectangle(I % 2, 0.5f * I, .5f, .5f));
					}
					break;
				case TUIHatchStyle.DarkHorizontal:
					SizeYs = 4;
					Disconnect(TableIsModule, Reporting, new TUIRectangle(0, 0, 5, 2));
					break;

				case TUIHatchStyle.DarkVertical:
					SizeYs = 4;
					Disconnect(TableIsModule, Reporting, new TUIRectangle(0, 0, 2, 5));
					break;


				// The three parallel lines start 4 units apart in x, which equals the tile size.
				// They reach past the tile so that, once cut at its edges, each stripe meets the
				// stripe in the next tile.
				case TUIHatchStyle.DarkUpwardDiagonal:
					SizeYs = 4;
					EndOfLine5(TableIsModule, Reporting, -4, -4, 8, 8);
					EndOfLine5(TableIsModule, Reporting, -8, -4, 4, 8);
					EndOfLine5(TableIsModule, Reporting, 0, -4, 12, 8);
					break;

				case TUIHatchStyle.DarkDownwardDiagonal:
					SizeYs = 4;
					EndOfLine5(TableIsModule, Reporting, -8, 8, 4, -4);
					EndOfLine5(TableIsModule, Reporting, -4, 8, 8, -4);
					EndOfLine5(TableIsModule, Reporting, 0, 8, 12, -4);
					break;

				// 4×4 tile: I = 0 gives a 2×2 square at (0, 0) and I = 1 gives one at (2, 2).
				case TUIHatchStyle.SmallCheckerBoard:
					SizeYs = 4;
					for (int I = 0; I < 2; I++)
					{
						Disconnect(TableIsModule, Reporting, new TUIRectangle(2 * (I % 2), 2 * I, 2, 2));
					}
					break;

				case TUIHatchStyle.Percent70:
					SizeYs = 2;
					for (int I = 0; I < 2; I++)
					{
						Disconnect(TableIsModule, Reporting, new TUIRectangle(0.5f, I, 1.5f, 0.5f));
					}

					for (int I = 0; I < 2; I++)
					{
						Disconnect(TableIsModule, Reporting, new TUIRectangle(0f, 0.5f + I, 1f, 0.5f));
						Disconnect(TableIsModule, Reporting, new TUIRectangle(1.5f, 0.5f + I, .6f, 0.6f));
					}
					break;

				case TUIHatchStyle.LightHorizontal:
					SizeYs = 4;
					Disconnect(TableIsModule, Reporting, new TUIRectangle(0, 0, 5, 1));
					break;

				case TUIHatchStyle.LightVertical:
					SizeYs = 4;
					Disconnect(TableIsModule, Reporting, new TUIRectangle(0, 0, 1, 5));
					break;

				case TUIHatchStyle.LightUpwardDiagonal:
					SizeYs = 4;
					EndOfLine5(TableIsModule, Reporting, -4, -4, 8, 8);
					EndOfLine5(TableIsModule, Reporting, -8, -4, 4, 8);
					EndOfLine5(TableIsModule, Reporting, 0, -4, 12, 8);
					break;

				case TUIHatchStyle.LightDownwardDiagonal:
					SizeYs = 4;
					EndOfLine5(TableIsModule, Reporting, -8, 8, 4, -4);
					EndOfLine5(TableIsModule, Reporting, -4, 8, 8, -4);
					EndOfLine5(TableIsModule, Reporting, 0, 8, 12, -4);
					break;

				case TUIHatchStyle.SmallGrid:
					SizeYs = 4;
					Disconnect(TableIsModule, Reporting, new TUIRectangle(0, 0, 5, 1));
					Disconnect(TableIsModule, Reporting, new TUIRectangle(0, 0, 1, 5));
					break;

				// The three upward lines of the diagonal styles plus one downward line, drawn over
				// the same 4×4 tile.
				case TUIHatchStyle.Percent60:
					SizeYs = 4;
					EndOfLine5(TableIsModule, Reporting, -4, -4, 8, 8);
					EndOfLine5(TableIsModule, Reporting, -8, -4, 4, 8);
					EndOfLine5(TableIsModule, Reporting, 0, -4, 12, 8);
					EndOfLine5(TableIsModule, Reporting, -4, 8, 8, -4);
					break;
				// 2×2 tile with half-unit squares at (0, 0) and (1, 1).
				case TUIHatchStyle.Percent10:
					SizeYs = 2;
					for (int I = 0; I < 2; I++)
					{
						Disconnect(TableIsModule, Reporting, new TUIRectangle(I % 2, I, .5f, .5f));
					}
					break;
				// 4×4 tile with half-unit squares at (0, 0), (2, 1), (0, 2) and (2, 3).
				case TUIHatchStyle.Percent05:
					SizeYs = 4;

					for (int I = 0; I < 4; I++)
					{
						Disconnect(TableIsModule, Reporting, new TUIRectangle((I % 2) * 2, I, .5f, .5f));
					}
					break;

				case TUIHatchStyle.Percent20:
				case TUIHatchStyle.Percent30:
				case TUIHatchStyle.Percent40:
				case TUIHatchStyle.Percent80:
				case TUIHatchStyle.Percent90:
				case TUIHatchStyle.WideDownwardDiagonal:
				case TUIHatchStyle.WideUpwardDiagonal:
				case TUIHatchStyle.NarrowVertical:
				case TUIHatchStyle.NarrowHorizontal:

					break;
			}

			// The background goes at index 0, after the switch has fixed SizeYs. SVG paints
			// children in order, so it lies under the foreground shapes, and ParseFontStyle reads
			// its size from this slot.
			TableIsModule.Insert(0, ReadEntry(PrivateSetter, new TUIRectangle(0, 0, SizeYs, SizeYs)));

			return TableIsModule.ToArray();
		}
		#endregion

		/// <summary>
		/// Builds an id from the prefix, "fill" and the number padded to at least two digits; 7
		/// gives "fill07", while 123 stays "fill123".
		/// </summary>
		internal string ResolveMember(int FontSize)
		{
			return InputLength + "fill" + FontSize.ToString("00");
		}

	}
	#endregion RegSym

	#region SVGNode
	/// <summary>
	/// One SVG element: its name in FNaked and its attributes, in order, in ContextName. Two nodes
	/// count as equal only when the name, the attribute count and every attribute match position by
	/// position.
	/// </summary>
	internal struct AlphaFixture
	{
		public string FNaked;
		public TSVGAttribute[] ContextName;

		/// <summary>
		/// Attribute order matters. The same attributes in a different order make the nodes
		/// unequal.
		/// </summary>
		public static bool operator == (AlphaFixture SignReturnTo, AlphaFixture IsPartial)
		{
			if (SignReturnTo.FNaked != IsPartial.FNaked) return false;
			if (SignReturnTo.ContextName.Length != IsPartial.ContextName.Length) return false;

			for (int I = 0; I < SignReturnTo.ContextName.Length; I++)
			{
				if (SignReturnTo.ContextName[I] != IsPartial.ContextName[I]) return false;
			}
			return true;
		}

		public static bool operator != (AlphaFixture SignReturnTo, AlphaFixture IsPartial)
		{
			return !(SignReturnTo == IsPartial);
		}
		/// <summary>
		/// Boxed values of any other type are never equal, so the cast below cannot fail.
		/// </summary>
		public override bool Equals(object SizeOnDisk)
		{
			if (!(SizeOnDisk is AlphaFixture)) return false;
			return (AlphaFixture)SizeOnDisk == this;
		}

		/// <summary>
		/// Combines the name's hash with a hash of the attribute array, so nodes that are equal
		/// under == are meant to hash alike when used as dictionary keys.
		/// </summary>
		public override int GetHashCode()
		{
			return UInt16Enum.DrawRectangle(new int[]{FNaked.GetHashCode(), UInt16Enum.TranslateCount(ContextName)});
		}
	}
	#endregion
}
