/*
 * Turns a shape's stored fill and line settings into drawing objects for rendering: solid,
 * gradient, texture/picture and hatch brushes, and pens with dashes, caps, joins and arrowheads.
 * Packed 32-bit color values are decoded by ParseTopLevel, either as direct RGB, as a palette
 * index, or through HiWord as a color derived from another shape option and then modified, with a
 * depth counter bounding the recursion. AddDevice picks the path: a DrawingML fill style goes to
 * UniqueElements, otherwise the legacy fillType option selects a picture, shade or solid builder.
 * The instance only stores the context passed to its constructor and forwards those fields to the
 * static builders. Static helpers at the end mirror rectangles and point arrays for horizontally
 * or vertically flipped shapes.
 */
using System;
using System.Text.RegularExpressions;
using FlexCel.Core;
using System.IO;



namespace FlexCel.Render
{
	/// <summary>
	/// Holds the drawing context for one shape so that the parameterless entry points (Optimize,
	/// PassThruList) can call the static builders without the caller passing every argument again.
	/// </summary>
	internal class SettingStatus
	{
		[Borrower]
		public CV_CFL_DATA CommentRegEx;
		[Borrower]
		public ExcelFile IsAdded;
		[Borrower]
		public TShapeProperties AwaitCapable;
		/// <summary>
		/// Its Indirect and PtClip members decide whether the shape itself or its shadow is being
		/// drawn, which changes the color source and which settings can suppress output.
		/// </summary>
		[Borrower]
		public RgbFunction FatalCounter;
		/// <summary>
		/// Target rectangle for brushes built through AddStatement; texture and gradient geometry
		/// are computed relative to it.
		/// </summary>
		public TUIRectangle ReferenceRegex;
		public readonly TUIRectangle FtCreationTime;
		public TClippingStyle PairSplitter;
		/// <summary>
		/// Zoom factor: multiplies the picture scale in Commit and the pen width in TearDownBase,
		/// and is stored on the pen as Zoom100.
		/// </summary>
		public double GetConnection;
		public bool AllCommands;

		/// <summary>
		/// Copies the arguments into the fields without validating them; a null shape properties
		/// object only fails later, when a builder dereferences ShapeOptions.
		/// </summary>
		public SettingStatus(CV_CFL_DATA IsInitOnly, ExcelFile BTreeLocations, TShapeProperties OhlohUser, RgbFunction Chrome, TUIRectangle IsJson, TUIRectangle TextAlignment, double PrimalityTest, TClippingStyle SelectLambda, bool RawJson)
		{
			CommentRegEx = IsInitOnly;
			IsAdded = BTreeLocations;
			AwaitCapable = OhlohUser;
			FatalCounter = Chrome;
			ReferenceRegex = IsJson;
			FtCreationTime = TextAlignment;
			GetConnection = PrimalityTest;
			PairSplitter = SelectLambda;
			AllCommands = RawJson;
		}

		/// <summary>
		/// Decodes the color and then, only when the opacity is below 1, replaces its alpha with
		/// the opacity scaled to 0..255 using Math.Round (for example 0.5 gives 127.5, which rounds
		/// to the even value 128). At 1 or above, the decoded alpha is kept unchanged.
		/// </summary>
		private static TUIColor GetILOffset(ExcelFile Notnull, TShapeProperties UsingToken, uint Favicon, double IsWriteable, bool ReturnToken, out bool PictureUrl, int NewEventStatus)
		{
			TUIColor Result = ParseTopLevel(Notnull, UsingToken, Favicon, ReturnToken, out PictureUrl, NewEventStatus);

			if (IsWriteable < 1)
						return TUIColor.FromArgb((int)Math.Round(IsWriteable * 255), Result.R, Result.G, Result.B);

			return Result;
		}

		/// <summary>
		/// The top byte of the value holds flags and the low three bytes hold data. The flags are
		/// tested in a fixed order, so bit 1 (RGB) wins over bit 8 (palette) and bit 16 (derived).
		/// A value with none of these bits falls through to the same RGB decoding. MaxRedirects
		/// selects white instead of black for indexes outside the palette and enables the
		/// one-past-the-end special case, which is reported through IsExpanded.
		/// </summary>
		private static TUIColor ParseTopLevel(ExcelFile CanTimeout, TShapeProperties ToolLayer, uint SourceVersion, bool MaxRedirects, out bool IsExpanded, int OnMissing) 
		{
			IsExpanded = false;
   
			// Isolates the flag byte; for example 0x080000FF gives 0x08.
			uint ColorType = (SourceVersion & 0xFF000000) >> 24;

			if ((ColorType & 1) != 0) //rgb
				return TUIColor.FromArgb((int) (SourceVersion & 0xFF), (int) ((SourceVersion & 0xFF00)>>8), (int) ((SourceVersion & 0xFF0000)>>16));

			if ((ColorType & 8) != 0) //Indexed
			{
				// Subtracting 7 maps a raw index of 8 to palette entry 1. Values of 7 or less give
				// zero or a negative index and fall through to the default colors below.
				int ColorIndex = (int)(SourceVersion & 0x0000FFFF) - 7;

				if (ColorIndex > 0 && ColorIndex <= CanTimeout.ColorPaletteCount)
					return CanTimeout.GetColorPalette(ColorIndex);

				if (ColorIndex == CanTimeout.ColorPaletteCount + 1 && MaxRedirects)  //Commonly used as "metapen"
				{
					IsExpanded = true;
					return TUIColor.FromArgb(255, 0, 0, 0);
				}
   
				if (MaxRedirects)
					return Colors.White;

				return Colors.Black;
			}
      
			// Passes the whole value, flag byte included, to HiWord with the current depth so that
			// derived colors can recurse.
			if ((ColorType & 16) != 0)
				return HiWord(CanTimeout, ToolLayer, SourceVersion, OnMissing);

			return TUIColor.FromArgb((int)(SourceVersion & 0xFF), (int)((SourceVersion & 0xFF00)>>8), (int) ((SourceVersion & 0xFF0000)>>16));
		}

		/// <summary>
		/// Maps the values 0 through 19 to fixed colors. Both 20 and any other value give
		/// TUIColor.Empty.
		/// </summary>
		private static TUIColor Report2(long Predecessors)
		{	
			switch (Predecessors)
			{
				case 0: return NonceDataTable.WindowCommands;
				case 1: return NonceDataTable.AstNodes;
				case 2: return NonceDataTable.IsInReplace;
				case 3: return NonceDataTable.Changes;
				case 4: return NonceDataTable.Accuracy;
				case 5: return NonceDataTable.SomeValue;
				case 6: return NonceDataTable.HotelTypes;
				case 7: return NonceDataTable.Anonymous;
				case 8: return NonceDataTable.DynInitHelper;
				case 9: return NonceDataTable.UniqueKey;
				case 10: return NonceDataTable.IsoDateUtc;
				case 11: return NonceDataTable.PointerAddress;
				case 12: return NonceDataTable.ValidationData;
				case 13: return NonceDataTable.Datetime;
				case 14: return NonceDataTable.CompletionTime;
				case 15: return NonceDataTable.MinCount;
				case 16: return NonceDataTable.ChainIndex;
				case 17: return NonceDataTable.DateTime3;
				case 18: return NonceDataTable.IsChildContext;
				case 19: return NonceDataTable.Extension;
				case 20: return TUIColor.Empty;

				default: return TUIColor.Empty;
			}
		}

		/// <summary>
		/// Adds a signed delta to a channel and clamps the result to 0..255; for example 200+100
		/// gives 255 and 10-30 gives 0.
		/// </summary>
		private static int AddConsumer(int PrivateData, int Uptime)
		{
			int Result = PrivateData + Uptime;
			if (Result < 0)
				Result = 0;
			if (Result > 255)
				Result = 255;

			return Result;
		}

		/// <summary>
		/// Shifts all three color channels by the same clamped delta and keeps the alpha; a
		/// positive delta brightens the color.
		/// </summary>
		private static TUIColor ToName(TUIColor HtmlAttributes, int NickNames)
		{
			return TUIColor.FromArgb(HtmlAttributes.A,
				AddConsumer(HtmlAttributes.R, NickNames),
				AddConsumer(HtmlAttributes.G, NickNames),
				AddConsumer(HtmlAttributes.B, NickNames));
		}


		/// <summary>
		/// Like ToName, but each channel gets its own delta; the 0x500 modifier uses this to
		/// subtract the base color from a gray.
		/// </summary>
		private static TUIColor TestIntValues(TUIColor IgnoreAreaUrl, int OnlyFor, int ReduceFunction, int OutputFiles)
		{
			return TUIColor.FromArgb(IgnoreAreaUrl.A,
				AddConsumer(IgnoreAreaUrl.R, OnlyFor),
				AddConsumer(IgnoreAreaUrl.G, ReduceFunction),
				AddConsumer(IgnoreAreaUrl.B, OutputFiles));
		}


		/// <summary>
		/// Scales a channel by a factor, truncates toward zero and clamps; for example 200*0.6
		/// gives 120.
		/// </summary>
		private static int GetFromCache(int SubjectFormat, double PathResolver)
		{
			int Result = (int)(SubjectFormat * PathResolver);
			if (Result < 0)
				return 0;

			if (Result > 255)
				return 255;

			return Result;
		}

		/// <summary>
		/// Darkens a color by scaling each channel toward 0. For example, a factor of 0.6 turns a
		/// channel of 100 into 60.
		/// </summary>
		private static TUIColor BaseType(TUIColor NumPages, double StartLocation)
		{
			return TUIColor.FromArgb(NumPages.A,
				GetFromCache(NumPages.R, StartLocation),
				GetFromCache(NumPages.G, StartLocation),
				GetFromCache(NumPages.B, StartLocation));
		}

		/// <summary>
		/// Lightens a color by scaling each channel's distance from white. With a factor of 0.6 and
		/// a channel of 100, the distance 155 becomes 93, so the channel becomes 255-93=162.
		/// </summary>
		private static TUIColor RemoveTrigger(TUIColor DataSize, double InvalidSlug)
		{
			return TUIColor.FromArgb(DataSize.A,
				255 - GetFromCache(255 - DataSize.R, InvalidSlug),
				255 - GetFromCache(255 - DataSize.G, InvalidSlug),
				255 - GetFromCache(255 - DataSize.B, InvalidSlug));
		}
		
		/// <summary>
		/// Resolves a derived color. The low byte picks the base color: a fixed color from Report2,
		/// or 0xF0..0xF7, which read another shape option through GetILOffset at depth+1, or 0xFF,
		/// which builds RGB from the upper bytes. Bit 0x8000 forces gray. Bits 0xF00 then choose a
		/// modifier whose parameter is bits 16..23. Bits 0x4000 and 0x2000 are applied last. Any
		/// depth above 20 gives Empty, which stops option colors that refer back to each other.
		/// </summary>
		private static TUIColor HiWord(ExcelFile Checkout, TShapeProperties Bookmark, long GreaterThan, int TestCollection)
		{
			if (TestCollection > 20)
				return TUIColor.Empty;

			// A value of 20 or less is a plain index into the fixed colors; anything larger
			// carries flags and a parameter byte.
			if (GreaterThan <= 20)
				return Report2(GreaterThan);

			TUIColor Initial = TUIColor.Empty;
			if ((GreaterThan & 0xFF) <= 20)
				Initial = Report2((GreaterThan & 0xFF));

			if ((GreaterThan & 0x8000) != 0)
				Initial = Colors.Gray;    //For some reason they wrote 0x8000 for Gray

			// Parameter byte for the modifiers below. For example, 0x108001F0 has low byte 0xF0
			// (fill color), modifier 0x100 (darken) and parameter 0x80, so a channel of 200
			// becomes (int)(200*128/255.0)=100.
			int FactorOrAlpha = (int)(((GreaterThan & 0x00FF0000) >> 16));

			bool IsExpanded;
			switch (GreaterThan & 0xFF)
			{
				// Each option-based case passes TestCollection+1 so that an option pointing at
				// another derived color stays within the depth limit.
				case 0xF0:Initial = GetILOffset(Checkout, Bookmark, (uint) Bookmark.ShapeOptions.AsLong(TShapeOption.fillColor, 0), Bookmark.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out IsExpanded, TestCollection+1); break;
				// When the flag read by AsBool for fNoLineDrawDash is false, this case uses the
				// fill color. Otherwise it uses the line color, which defaults to 0x808080 when
				// the line color option is absent.
				case 0xF1:Initial = !Bookmark.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, true, 3) 
									   ? GetILOffset(Checkout, Bookmark, (uint) Bookmark.ShapeOptions.AsLong(TShapeOption.fillColor, 0), Bookmark.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out IsExpanded, TestCollection + 1)
							    	   : GetILOffset(Checkout, Bookmark, (uint) Bookmark.ShapeOptions.AsLong(TShapeOption.lineColor, 0x808080), Bookmark.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out IsExpanded, TestCollection + 1);
									break;
				case 0xF2: Initial = GetILOffset(Checkout, Bookmark, (uint) Bookmark.ShapeOptions.AsLong(TShapeOption.lineColor, 0), Bookmark.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out IsExpanded, TestCollection + 1); break;
				case 0xF3: Initial = GetILOffset(Checkout, Bookmark, (uint) Bookmark.ShapeOptions.AsLong(TShapeOption.shadowColor, 0), Bookmark.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out IsExpanded, TestCollection + 1); break;
				case 0xF5: Initial = GetILOffset(Checkout, Bookmark, (uint) Bookmark.ShapeOptions.AsLong(TShapeOption.fillBackColor, 0), Bookmark.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1), true, out IsExpanded, TestCollection + 1); break;
				case 0xF6: Initial = GetILOffset(Checkout, Bookmark, (uint) Bookmark.ShapeOptions.AsLong(TShapeOption.lineBackColor, 0), 1, true, out IsExpanded, TestCollection + 1); break;
				case 0xF7: Initial = GetILOffset(Checkout, Bookmark, (uint) Bookmark.ShapeOptions.AsLong(TShapeOption.fillColor, 0), Bookmark.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out IsExpanded, TestCollection + 1); break;

				// Red comes from bits 8..15, green from 16..23 and blue from the top byte.
				case 0xFF: Initial = TUIColor.FromArgb((int)((GreaterThan & 0xFF00)>>8),
													(int)((GreaterThan & 0xFF0000)>>16),
													(int)((GreaterThan & 0xFF000000)>>24));
					break;
			}

			// The 0x100 and 0x200 modifiers turn the parameter into a factor between 0 and 1. The
			// 0x300 and 0x400 modifiers use the raw parameter as an additive delta.
			switch (GreaterThan & 0xF00)
			{
				case 0x100:Initial = BaseType(Initial, FactorOrAlpha/255.0); break;
				case 0x200:Initial = RemoveTrigger(Initial, FactorOrAlpha/255.0); break;
				case 0x300:Initial = ToName(Initial, FactorOrAlpha); break;
				case 0x400:Initial = ToName(Initial, -FactorOrAlpha); break;
				// 0x500 builds a gray from the parameter and takes the base color's channels from it,
				// clamped to 0; the result is always fully opaque.
				case 0x500:Initial = TestIntValues(TUIColor.FromArgb(FactorOrAlpha, FactorOrAlpha, FactorOrAlpha), -Initial.R, -Initial.G, -Initial.B); break;
				// Threshold: each channel below the parameter becomes 0, otherwise 255, so a
				// parameter of 128 turns (100,200,50) into (0,255,0) with the alpha kept.
				case 0x600:
					int R = Initial.R < FactorOrAlpha ? 0 : 255;
					int G = Initial.G < FactorOrAlpha ? 0 : 255;
					int B = Initial.B < FactorOrAlpha ? 0 : 255;
					Initial = TUIColor.FromArgb(Initial.A, R, G, B);
					break;
			}
			
			// XOR with 0x80 moves each channel by half the range, so 0x10 becomes 0x90 and 0xC0
			// becomes 0x40.
			if ((GreaterThan & 0x4000) != 0)  //Negate colors
				Initial = TUIColor.FromArgb(Initial.R ^ 0x80, Initial.G ^ 0x80, Initial.B ^ 0x80);

			if ((GreaterThan & 0x2000) != 0)   //Invert colors
				Initial = TUIColor.FromArgb(255 - Initial.R, 255 - Initial.G, 255 - Initial.B);
			
			return Initial;
		}

		/// <summary>
		/// True when FatalCounter.Indirect is zero, or when the argument is false.
		/// </summary>
		protected bool IsCorStepper(bool Declarators)
		{
			return FatalCounter.Indirect == 0 || !Declarators;
		}
		
		/// <summary>
		/// Mirrors a blend around the position HasContent, producing 2n-1 stops. For example, with
		/// stops A at 0, B at 1 and HasContent 0.5, the result is B at 0, A at 0.5 and B at 1.
		/// Index n-1 is written by both statements in the last iteration, and the second write
		/// wins.
		/// </summary>
		private static TUIColorBlend GetColor(TUIColorBlend SendCallbacks, double HasContent)
		{
			int ColorBlendCount = SendCallbacks.Count;

			TUIColorBlend Result = new TUIColorBlend(ColorBlendCount * 2 - 1);
			for (int i = 0; i < ColorBlendCount; i++)
			{
				// Reverses the order and compresses the stops into 0..HasContent, so the first
				// input stop lands at the focus.
				Result[i] = new TUIGradientStop((1 - SendCallbacks[ColorBlendCount - i - 1].Position) * HasContent, SendCallbacks[ColorBlendCount - 1 - i].Color);
				// Compresses the stops into HasContent..1 in their original order, the mirror
				// image of the previous line.
				Result[ColorBlendCount * 2 - 2 - i] = new TUIGradientStop(HasContent + SendCallbacks[ColorBlendCount - i - 1].Position * (1 - HasContent), SendCallbacks[ColorBlendCount - 1 - i].Color);
			}

			return Result;
		}

		
		/// <summary>
		/// Builds a legacy shade blend from a byte array with a 6-byte header followed by 8-byte
		/// entries; for example, 22 bytes give 2 entries. Each entry supplies a color and a
		/// position. Each stop's alpha is either interpolated between the two opacities or taken
		/// from the per-stop alpha array. Ends are then forced to the given colors, the blend is
		/// optionally inverted, and it is mirrored when a focus lies strictly between 0 and 1.
		/// </summary>
		private static TUIColorBlend OnAgeChanged(ExcelFile GitRepoRoot, TShapeProperties ParentControl, byte[] Thumbnail, double InitString, double Extent, byte[] EpochPosition, double AnyChar, bool IsOnProvider, bool Placement, TUIColor UnsafeToken, TUIColor AdapterType, bool BucketColumn)
		{
			int Count = 0;
			if (Thumbnail != null && Thumbnail.Length != 0)
				Count = (Thumbnail.Length - 6) / 8;

			TUIColorBlend Result = new TUIColorBlend(Count);
			int Index = 6;

			for (int i = 0; i < Count; i++)
			{
				double ColorBlendPos;
				// The alpha array is used only when it has exactly one byte per stop. Otherwise
				// the opacity moves linearly from InitString to Extent; for example, with 3 stops
				// and opacities 1 and 0 the stops get 1, 0.5 and 0.
				if (EpochPosition == null || EpochPosition.Length != Count)
					ColorBlendPos = InitString + (Extent - InitString) * i/(Count - 1.0);
				else
					ColorBlendPos = EpochPosition[i]/255.0;

				bool IsExpanded;
				// The computed opacity reaches GetILOffset as the opacity argument, so it replaces
				// the alpha of the decoded color.
				TUIColor ColorBlendColor = GetILOffset(GitRepoRoot, ParentControl, BitConverter.ToUInt32(Thumbnail, Index), ColorBlendPos, true, out IsExpanded, 0);
				// Reads the 16 bits starting at offset 5 of the entry and divides by 256 to get
				// the stop position.
				double Where = BitConverter.ToUInt16(Thumbnail, Index + 5)/256.0;

				// In reversed mode each stop goes to the mirrored slot with position 1-Where, so
				// the stored order stays ascending.
				if (BucketColumn)
					Result[Count - 1 - i] = new TUIGradientStop(1 - Where, ColorBlendColor);
				else
					Result[i] = new TUIGradientStop(Where, ColorBlendColor);

				Index += 8;
			}

			// When the colors were swapped by the caller, the end colors are swapped back here,
			// and the whole blend is inverted below.
			TUIColor ColorBlendMin = IsOnProvider ? AdapterType : UnsafeToken;
			TUIColor ColorBlendMax = IsOnProvider ? UnsafeToken : AdapterType;

			Result.EnsureMinimumAndMaximum(ColorBlendMin, ColorBlendMax);
      
			if (IsOnProvider)
				Result.InvertColorBlend();

			// A focus of exactly 0 or 1 leaves the blend as it is. The mirror side comes from
			// Placement, toggled again when the blend was inverted.
			if (AnyChar > 0 && AnyChar < 1)
			{
				bool FlipFocus = Placement;
				if (IsOnProvider)
					FlipFocus = !FlipFocus;
			    double HasContent = FlipFocus ? AnyChar : 1 - AnyChar;
				Result = GetColor(Result, HasContent);
			}

			return Result;
		}

		/// <summary>
		/// Builds a legacy gradient brush from shape options. It returns a linear brush for all
		/// shade types except ShadeCenter and ShadeShape, which get a path brush centered on the
		/// fillToLeft/fillToTop point. Opacities and colors come from the fill and back fill
		/// options. Focus and angle decide whether the two colors are swapped before the blend is
		/// built.
		/// </summary>
		internal static TUIBrush DeleteAlice(ExcelFile ExpiresIn, TShapeProperties IgnoreFailures, TUIRectangle EventEntryHTML, TFillType SymbolFile)
		{
			TUIRectangle FocusRect = EventEntryHTML;

			// When the flag read by AsBool for fNoFillHitTest is true, the explicit fill rectangle
			// stored in the options replaces the shape rectangle.
			if (IgnoreFailures.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, false, 1))
			{
				FocusRect = TUIRectangle.FromLTRB(IgnoreFailures.ShapeOptions.AsInt32(TShapeOption.fillRectLeft, 0), 
					IgnoreFailures.ShapeOptions.AsInt32(TShapeOption.fillRectTop, 0),
					IgnoreFailures.ShapeOptions.AsInt32(TShapeOption.fillRectRight, 0),
					IgnoreFailures.ShapeOptions.AsInt32(TShapeOption.fillRectBottom, 0));

			}

			// A zero or negative size produces no brush at all, rather than a degenerate gradient.
			if (FocusRect.Width <= 0 || FocusRect.Height <= 0)
				return null;

			bool IsExpanded;
			double Opacity1 = IgnoreFailures.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
			TUIColor Color1 = GetILOffset(ExpiresIn, IgnoreFailures, IgnoreFailures.ShapeOptions.Bitpos(TShapeOption.fillColor, 0xFFFFFFFFu), Opacity1, true, out IsExpanded, 0);
			double Opacity2 = IgnoreFailures.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1);
			TUIColor Color2 = GetILOffset(ExpiresIn, IgnoreFailures, IgnoreFailures.ShapeOptions.Bitpos(TShapeOption.fillBackColor, 0xFFFFFFFFu), Opacity2, true, out IsExpanded, 0);

			// The center and shape shades ignore the fill angle and start unflipped; the linear
			// shades start with Flip set.
			bool ShouldFlipColors = SymbolFile == TFillType.ShadeCenter || SymbolFile == TFillType.ShadeShape;
			double Angle = ShouldFlipColors ? 0 : IgnoreFailures.ShapeOptions.As1616(TShapeOption.fillAngle, 0);

			// Brings the angle into the range -360 < angle < 360; for example, 450 becomes 90 and
			// -720 becomes 0.
			while (Angle <= -360)
				Angle += 360;
			while (Angle >= 360)
				Angle -= 360;

			//Fill Focus
			double Focus = IgnoreFailures.ShapeOptions.AsInt32(TShapeOption.fillFocus, 0);
			bool Flip = !ShouldFlipColors;
			bool ColorBlendFlip = false;
			// Focus is clamped to -100..100, and negative values are shifted up by 100 with both
			// flip flags toggled. It is then converted to 1-Focus/100. For example, 50 gives 0.5,
			// -50 gives 0.5 with both flips toggled, and 100 gives 0. A result of 1 (input 0)
			// becomes 0 with Flip toggled again.
			if (Focus < -100)
				Focus = -100;
			if (Focus > 100)
				Focus = 100;

			if (Focus < 0)
			{
				Focus += 100;
				Flip = !Flip;
				ColorBlendFlip = !ColorBlendFlip;
			}

			Focus = 1 - Focus/100;
			if (Focus >= 1)
			{
				Focus = 0;
				Flip = !Flip;
			}

			// A negative angle reverses the direction, so the colors are exchanged instead of
			// rotating further.
			if (Angle < 0)
				Flip = !Flip;

			// Swapping keeps each opacity paired with its own color.
			if (Flip)
				Swap(ref Opacity1, ref Color1, ref Opacity2, ref Color2);

			byte[] ColorBlendArray = IgnoreFailures.ShapeOptions.AsByteArray(TShapeOption.fillShadeColors);
			byte[] AlphaBlendArray = IgnoreFailures.ShapeOptions.GetGradientStopAlpha();
			bool UseShapeRotation = true;

			switch (SymbolFile)
			{
				default:
				{
					// Because UseShapeRotation is true, CreateOne returns -Angle-90 unchanged; for
					// example, a fill angle of 0 gives -90.
					double CorrectedAngle = CreateOne(IgnoreFailures, UseShapeRotation, -Angle - 90);

					TUILinearGradientBrush Brush = TUILinearGradientBrush.Create(FocusRect, Color1, Color2, CorrectedAngle, SymbolFile == TFillType.ShadeScale); 
					// A custom blend is built when shade colors exist or the focus is nonzero.
					// Otherwise a plain two-color ramp from GetNextRVA is used.
					if ((ColorBlendArray != null && ColorBlendArray.Length != 0) || Focus != 0) //includes colorblend, focus and "use f default"
						Brush.InterpolationColors = ASeqIEnumWorks(OnAgeChanged(ExpiresIn, IgnoreFailures, ColorBlendArray, Opacity1, Opacity2, AlphaBlendArray, Focus, Flip, ColorBlendFlip, Color1, Color2, ShouldFlipColors));
					else
						Brush.InterpolationColors = GetNextRVA(Color1, Color2, 0, 1);
		
		
					return Brush;
				}

				case TFillType.ShadeCenter:
				{
					double FocusX = IgnoreFailures.ShapeOptions.As1616(TShapeOption.fillToLeft, 0);
					double FocusY = IgnoreFailures.ShapeOptions.As1616(TShapeOption.fillToTop, 0);
					// The focus point is placed inside the original shape rectangle, not the
					// explicit fill rectangle. For example, fillToLeft 0.5 with Left 10 and Width
					// 100 gives X=60.
					TPointF Focus1 = new TPointF(EventEntryHTML.Left + FocusX * EventEntryHTML.Width, EventEntryHTML.Top + FocusY * EventEntryHTML.Height);
  	  
					TUIPathGradientBrush Brush = TUIPathGradientBrush.InsertAsRight(true, FocusRect, Focus1);
  					Brush.CenterColor = Color1;
					Brush.SurroundColor = Color2;

					if ((ColorBlendArray != null && ColorBlendArray.Length != 0) || Focus != 0) //includes colorblend, focus and "use f default"
						Brush.InterpolationColors = ASeqIEnumWorks(OnAgeChanged(ExpiresIn, IgnoreFailures, ColorBlendArray, Opacity1, Opacity2, AlphaBlendArray, Focus, Flip, ColorBlendFlip, Color1, Color2, ShouldFlipColors));
					else
						Brush.InterpolationColors = GetNextRVA(Color2, Color1, 0, 1);
		
					return Brush;
				}

				case TFillType.ShadeShape:
				{
					double FocusX = IgnoreFailures.ShapeOptions.As1616(TShapeOption.fillToLeft, 0);
					double FocusY = IgnoreFailures.ShapeOptions.As1616(TShapeOption.fillToTop, 0);
					TPointF Focus1 = new TPointF(EventEntryHTML.Left + FocusX * EventEntryHTML.Width, EventEntryHTML.Top + FocusY * EventEntryHTML.Height);

					TUIPathGradientBrush Brush = TUIPathGradientBrush.InsertAsRight(true, FocusRect, Focus1);
					Brush.CenterColor = Color1;
					Brush.SurroundColor = Color2;

					if ((ColorBlendArray != null && ColorBlendArray.Length != 0) || Focus != 0) //includes colorblend, focus and "use f default"
						Brush.InterpolationColors = ASeqIEnumWorks(OnAgeChanged(ExpiresIn, IgnoreFailures, ColorBlendArray, Opacity1, Opacity2, AlphaBlendArray, Focus, Flip, ColorBlendFlip, Color1, Color2, ShouldFlipColors));
					else
						Brush.InterpolationColors = GetNextRVA(Color2, Color1, 0, 1);
		
					return Brush;
				}
			}
		}

		/// <summary>
		/// When a shape is given and rotation is not inherited, subtracts the shape's rotation from
		/// the angle. The rotation is negated when exactly one of FlipH and FlipV is set. For
		/// example, angle 90 with rotation 30 and only FlipH gives 120.
		/// </summary>
		private static double CreateOne(TShapeProperties Object2, bool RChevronToken, double UnexpectedType)
		{
			if (Object2 != null && !RChevronToken)
			{
				double Rotation = Object2.ShapeOptions.As1616(TShapeOption.Rotation, 0);
   
				if (Object2.FlipH ^ Object2.FlipV)
					Rotation = -Rotation;

				return UnexpectedType - Rotation;
			}
   
			return UnexpectedType;
		}

		/// <summary>
		/// Exchanges the two colors and the two opacities, so each opacity stays with its color.
		/// </summary>
		private static void Swap(ref double EndpointOrder, ref TUIColor DoToken, ref double ErrorSubcode, ref TUIColor Images)
		{
			TUIColor Temp = DoToken;
			DoToken = Images;
			Images = Temp;

			double Temp2 = ErrorSubcode;
			ErrorSubcode = EndpointOrder;
			EndpointOrder = Temp2;
		}

		/// <summary>
		/// Asks the shape for the picture stream, the image attributes and the target size. A null
		/// stream gives null. The returned size is scaled by the zoom; when either scaled dimension
		/// is zero, the image's own size in points replaces both. Pattern fills are recolored with
		/// the back and fore colors, while other fills only receive transparency when the fill
		/// opacity is below 1.
		/// </summary>
		internal static TUIImage GetStackRange(ExcelFile SerializedData, TShapeProperties IntProperty, TFillType SomeOtherParam, out TUIImageAttributes SomeValuefff, out double AverageRating, out double ArgumentTypes, double InnerValidator)
		{
			using (Stream S = IntProperty.ParseObject(SerializedData, SomeOtherParam, out SomeValuefff, out AverageRating, out ArgumentTypes))
			{
				if (S == null)
					return null;

				TUIImage Result = TUIImage.FromStream(S);

				ArgumentTypes *= InnerValidator;
				AverageRating *= InnerValidator;

				if (AverageRating == 0 || ArgumentTypes == 0)
				{
					AverageRating = Result.WidthInPoints;
					ArgumentTypes = Result.HeightInPoints;
				}

				double Opacity1 = IntProperty.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);

				if (SomeOtherParam == TFillType.Pattern)
				{
					bool IsExpanded;
					// Both pattern colors use the fill opacity; the back fill opacity is not read
					// here.
					TUIColor Color2 = GetILOffset(SerializedData, IntProperty, IntProperty.ShapeOptions.Bitpos(TShapeOption.fillBackColor, 0xFFFFFFFFu), Opacity1, true, out IsExpanded, 0);
					TUIColor Color1 = GetILOffset(SerializedData, IntProperty, IntProperty.ShapeOptions.Bitpos(TShapeOption.fillColor, 0xFFFFFFFFu), Opacity1, true, out IsExpanded, 0);
					TUIImageAttributes.ColorImage(ref SomeValuefff, Color2, Color1);
				}
				else if (Opacity1 < 1)
					TUIImageAttributes.MakeTransparent(ref SomeValuefff, Opacity1);
	

				return Result;
			}
		}

		/// <summary>
		/// Builds a texture brush from the picture or pattern of a legacy fill. The finally block
		/// disposes the decoded image and its attributes whether the brush is built, null is
		/// returned, or an exception is thrown. Result2 is disposed when its using block ends,
		/// after TUITextureBrush.Create has returned.
		/// </summary>
		internal static TUIBrush MoveSelection(CV_CFL_DATA CreatedOn, ExcelFile Permanant, TShapeProperties RequestGender, TFillType EventLogHTML, TUIRectangle LogOnText, double LParToken)
		{
			TUIImage Result = null;
			TUIImageAttributes ResultAttributes = null;
			try
			{
				double ArgumentTypes;
				double AverageRating;
				Result = GetStackRange(Permanant, RequestGender, EventLogHTML, out ResultAttributes, out AverageRating, out ArgumentTypes, LParToken);
  
				if (Result == null)
					return null;

				using (TUIImage Result2 = Result.AttachTokens(ResultAttributes))
				{
					double[] Values = Commit(EventLogHTML, ref LogOnText, LParToken, Result2);
		
					return TUITextureBrush.Create(Result2, Values, CreatedOn.GetStatus());
				}
			}
				finally
			{
				if (Result != null) Result.Dispose();
				if (ResultAttributes != null) ResultAttributes.Dispose();
			}
		}

		/// <summary>
		/// Returns six numbers: index 4 and 5 are the rectangle's left and top, and index 0 and 3
		/// are the horizontal and vertical scale; index 1 and 2 stay 0. A Picture fill stretches
		/// the image to the rectangle, so a 200x100 rectangle with a 50x50 image gives 4 and 2.
		/// Other fill types use the zoom, and a Picture with an empty image or rectangle uses 1.
		/// The rectangle is passed by reference but is not changed.
		/// </summary>
		public static double[] Commit(TFillType Component1, ref TUIRectangle TcpPort, double HasPublicKey, TUIImage RecentData)
		{
			double[] Result = new double[6];

			Result[4] = TcpPort.Left;
			Result[5] = TcpPort.Top;

			if (Component1 == TFillType.Picture && RecentData.Width > 0 && RecentData.Height > 0 && TcpPort.Height > 0 && TcpPort.Width > 0)
			{
				Result[0] = TcpPort.Width/RecentData.Width;
				Result[3] = TcpPort.Height/RecentData.Height;
			}
			else if (Component1 != TFillType.Picture)
			{
				Result[0] = HasPublicKey;
				Result[3] = HasPublicKey;
			}
			else
			{
				Result[0] = 1;
				Result[3] = 1;
			}

   
			return Result;
		}

		/// <summary>
		/// Builds a solid brush from the fill color, or from the shadow color when Indirect is
		/// nonzero. The palette "metapen" case returns null, except when the fill color is decoded
		/// with Indirect equal to Commiting. The final color then goes through IsUsingLine, which
		/// may reject it or lighten or darken it.
		/// </summary>
		internal static TUIBrush TestQtz259Lw(ExcelFile IsRetryable, TShapeProperties IsComplete, RgbFunction StringProperty, HoistedField ExplicitHeight)
		{
			double Opacity1 = IsComplete.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
			bool IsExpanded;
			TUIColor IsAssemblyResolvePath = GetILOffset(IsRetryable, IsComplete, IsComplete.ShapeOptions.Bitpos(TShapeOption.fillColor, 0xFFFFFFFFu), Opacity1, true, out IsExpanded, 0);

			if (StringProperty.Indirect != ProcessEntry32.Commiting && IsExpanded)
				return null;

			if ((int)StringProperty.Indirect != 0)
			{
				// A PtClip of 1 or less selects the first shadow color option; a larger value
				// selects the second one.
				TShapeOption ColorPropID = StringProperty.PtClip <= 1 ? (TShapeOption) TShapeOption.shadowColor : (TShapeOption) TShapeOption.shadowColor2;
				IsAssemblyResolvePath = GetILOffset(IsRetryable, IsComplete, (uint) IsComplete.ShapeOptions.AsLong(ColorPropID, 0x808080), IsComplete.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out IsExpanded, 0);

				if (IsExpanded)
					return null;
			}

			if (!IsUsingLine(ref IsAssemblyResolvePath, ExplicitHeight))
				return null;

			return TUISolidBrush.Create(IsAssemblyResolvePath);
		}

		/// <summary>
		/// Adjusts a color for the requested variant. NamedArguments returns false, meaning no
		/// brush. FnDo3 and RightOperand lighten by 0.6 and 0.8, and FCVTCIL and MustOverride
		/// darken by 0.6 and 0.8. Any other value leaves the color unchanged and returns true.
		/// </summary>
		private static bool IsUsingLine(ref TUIColor IsStaticCall, HoistedField RequireSsl)
		{
			switch (RequireSsl)
			{
				case HoistedField.NamedArguments:return false;
				case HoistedField.FnDo3:IsStaticCall = RemoveTrigger(IsStaticCall, 0.6); break;
				case HoistedField.RightOperand:IsStaticCall = RemoveTrigger(IsStaticCall, 0.8); break;
				case HoistedField.FCVTCIL:IsStaticCall = BaseType(IsStaticCall, 0.6); break;
				case HoistedField.MustOverride:IsStaticCall = BaseType(IsStaticCall, 0.8); break;
			}

			return true;
		}
			

		/// <summary>
		/// Entry point that reads the fill brush from the stored fields, passing false and
		/// COMMITTING down through ClassInit and AddStatement.
		/// </summary>
		internal TUIBrush Optimize()
		{
			return ClassInit(false);
		}


		#region Brushes
		internal TUIBrush ClassInit(bool RequestOptions)
		{
			return AddStatement(RequestOptions, HoistedField.COMMITTING);
		}

		internal TUIBrush AddStatement(bool PositionMode, HoistedField TokenPosition)
		{
			return AddDevice(CommentRegEx, IsAdded, this.ReferenceRegex, AwaitCapable, FatalCounter, GetConnection, PositionMode, TokenPosition);
		}

		/// <summary>
		/// Chooses the brush builder. Missing options give null. A DrawingML fill takes priority
		/// and is handled by UniqueElements, or gives null when it has no fill. Otherwise the
		/// legacy fillType option picks the picture builder, the shade builder, or the solid
		/// builder.
		/// </summary>
		protected static TUIBrush AddDevice(CV_CFL_DATA FirstExtent, ExcelFile CodeString, TUIRectangle SiteUrl, TShapeProperties IsAuthorized, RgbFunction JobInstance, double WorkersHandler, bool IsNLogPresent, HoistedField ControllerType)
		{
			if (IsAuthorized.ShapeOptions == null)
				return null;

			if (IsAuthorized.ShapeFill != null)
			{
				if (!IsAuthorized.ShapeFill.HasFill)
					return null;

				TFillStyle Fs = IsAuthorized.ShapeFill.GetFill(CodeString);
				return UniqueElements(SiteUrl, FirstExtent, CodeString, Fs, WorkersHandler, ControllerType, IsAuthorized);

			}

			// The && binds tighter than ||, so the fill flag is checked when Indirect is 0, or
			// when it is LineItems and IsNLogPresent is false. The flag's default is
			// !IsNLogPresent.
			if (JobInstance.Indirect == 0 || JobInstance.Indirect == ProcessEntry32.LineItems && !IsNLogPresent)
			{
				if (!IsAuthorized.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, !IsNLogPresent, 4))
					return null;
			}

			// Fill types only apply to the shape itself; any nonzero Indirect, and any fill type
			// not listed, ends in the solid brush below.
			if (JobInstance.Indirect == 0)
			{
				int FillType = IsAuthorized.ShapeOptions.AsInt32(TShapeOption.fillType, 0);
				switch ((TFillType)FillType)
				{
					case TFillType.Pattern:
					case TFillType.Texture:
					case TFillType.Picture:
						return MoveSelection(FirstExtent, CodeString, IsAuthorized, (TFillType)FillType, SiteUrl, WorkersHandler);

					case TFillType.Shade:
					case TFillType.ShadeCenter:
					case TFillType.ShadeShape:
					case TFillType.ShadeScale:
					case TFillType.ShadeTitle:
						return DeleteAlice(CodeString, IsAuthorized, SiteUrl, (TFillType)FillType);
				}
			}

			return TestQtz259Lw(CodeString, IsAuthorized, JobInstance, ControllerType);
		}
		#region Picture Brushes



		/// <summary>
		/// Convenience overload that builds a brush from a fill style with the COMMITTING variant.
		/// </summary>
		public static TUIBrush Positive(TUIRectangle DataTypeId, CV_CFL_DATA PreProperty, ExcelFile SUCCEEDED, TFillStyle IsRoot, double AsLocalTime, TShapeProperties MobilePhone)
		{
			return UniqueElements(DataTypeId, PreProperty, SUCCEEDED, IsRoot, AsLocalTime, HoistedField.COMMITTING, MobilePhone);
		}

		/// <summary>
		/// Builds a brush from a DrawingML fill style. Solid fills go through IsUsingLine;
		/// gradients need a non-empty rectangle and at least one stop. Blip fills are decoded from
		/// the picture data, tile mode gives Texture scaling and other modes stretch as Picture.
		/// NoFill, Group and unknown types give null.
		/// </summary>
		public static TUIBrush UniqueElements(TUIRectangle FilterChain, CV_CFL_DATA Values4, ExcelFile RequestQueue, TFillStyle InlineResults, double Existing, HoistedField Caching, TShapeProperties BreakBefore)
		{
			if (InlineResults == null)
				return null;

			TFillStyleType FillType = InlineResults.FillStyleType;
			switch (FillType)
			{
				case TFillStyleType.NoFill: 	
				{
					return null;
				}

				case TFillStyleType.Solid:
				{
					TDrawingColor Color1 = ((TSolidFill)InlineResults).Color;
					TUIColor SolidColor = Color1.ToColor(RequestQueue);

					if (!IsUsingLine(ref SolidColor, Caching))
						return null;

					return TUISolidBrush.Create(SolidColor);
				}

				case TFillStyleType.Gradient:
				{
					if (FilterChain.Width == 0 || FilterChain.Height == 0)
						return null;

					TGradientFill Gradient = (TGradientFill)InlineResults;
					TUIRectangle ActualRect = FilterChain;
					bool TurnUpsideDown = false;
					TDrawingRelativeRect? FillRect = Gradient.TileRect;


					TDrawingLinearGradient GradLinear = Gradient.GradientDef as TDrawingLinearGradient;
					TDrawingGradientStop[] Stops = Gradient.GradientStops;

					if (Stops == null || Stops.Length < 1)
						return null;

					if (GradLinear != null)
					{
						TDrawingColor Color1 = Stops[0].Color;
						TUIColor ColorBlendMin = Color1.ToColor(RequestQueue);
						Color1 = Stops[Stops.Length-1].Color;
						TUIColor ColorBlendMax = Color1.ToColor(RequestQueue);

						// CreateOne subtracts the shape's rotation only when RotateWithShape is
						// false.
						double Angle = CloneStampTool.TomorrowAt(CreateOne(BreakBefore, Gradient.RotateWithShape, GradLinear.Angle), 360);

						TUILinearGradientBrush Brush = TUILinearGradientBrush.Create(ActualRect, ColorBlendMin, ColorBlendMax, Angle, GradLinear.Scaled);
 
						// The end colors come from the first and last stops. A full blend is built
						// only when TUIColorBlend.HasInterpolationColors reports that the stops
						// need it; otherwise a two-color ramp is used.
						if (TUIColorBlend.HasInterpolationColors(Stops))
							Brush.InterpolationColors = ASeqIEnumWorks(OpenBrace(Stops, RequestQueue, false, ColorBlendMin, ColorBlendMax));
						else
							Brush.InterpolationColors = GetNextRVA(ColorBlendMin, ColorBlendMax, 0, 1);
		
		
						return Brush;
					}

					bool UseFormatter = true;
					TDrawingPathGradient GradPath = Gradient.GradientDef as TDrawingPathGradient;
					if (GradPath != null)
					{
						// A non-circular path, or no path definition at all, passes true as the
						// first argument of TUIPathGradientBrush.InsertAsRight.
						UseFormatter = GradPath.Path != TPathShadeType.Circle;
					}

					TPointF F1 = new TPointF(FilterChain.Left, FilterChain.Top);

					if (GradPath != null)
					{
						// When FillToRect is set, its left and top fractions place the center
						// point inside the rectangle. Otherwise the center stays at the
						// rectangle's top-left corner.
						FillRect = GradPath.FillToRect;
						if (FillRect != null)
						{
							double FillToLeft = FillRect.Value.Left;
							double FillToTop = FillRect.Value.Top;

							F1 = new TPointF(FilterChain.Left + FillToLeft * FilterChain.Width, FilterChain.Top + FillToTop * FilterChain.Height);
						}
					}

					TUIPathGradientBrush Path = TUIPathGradientBrush.InsertAsRight(UseFormatter, ActualRect, F1);
					TDrawingColor ColorPath = Stops[0].Color;
					TUIColor CenterColor = ColorPath.ToColor(RequestQueue);
					ColorPath = Stops[Stops.Length-1].Color;
					TUIColor SurroundColor = ColorPath.ToColor(RequestQueue);

					// Stops are reversed with Assistant=true because path blends run from surround
					// to center, which is also why the surround color is passed as the minimum.
					Path.InterpolationColors = ASeqIEnumWorks(OpenBrace(Stops, RequestQueue, true, SurroundColor, CenterColor));

					return Path; 
				}

				case TFillStyleType.Blip:
				{
					TBlipFill Blip = (TBlipFill)InlineResults;
  
					using (TUIImage Picture = GetOnUnix(Blip.Blip.PictureData))
					{
						if (Picture == null)
							return null;

						TBlipFillMode Mode = Blip.FillMode;
						// Tiled blips use Texture scaling (the zoom), while stretched blips use
						// Picture scaling (fit to the rectangle).
						int FillType2 = (Mode is TBlipFillTile) ? (int)TFillType.Texture : (int)TFillType.Picture;

						using (TUIImageAttributes ImageAttributes = DoSquare(Blip.Blip.FileSummaries))
						{
							using (TUIImage Picture2 = Picture.AttachTokens(ImageAttributes))
							{
								double[] Values = Commit((TFillType)FillType2, ref FilterChain, Existing, Picture2);

								return TUITextureBrush.Create(Picture2, Values, Values4.GetStatus());
							}
						}
					}
				}

				case TFillStyleType.Pattern: 
				{
					TPatternFill PatternFill = (TPatternFill)InlineResults;

					TUIHatchStyle Style = ListQueuesImpl(PatternFill.Pattern);
					TUIColor ColorFg = PatternFill.FgColor.ToColor(RequestQueue);
					TUIColor ColorBg = PatternFill.BgColor.ToColor(RequestQueue);
					return TUIHatchBrush.Create(Style, ColorFg, ColorBg);
				}

				case TFillStyleType.Group: 
				{
					return null;
				}
			}

			return null;
		}

		/// <summary>
		/// Multiplies every AlphaModFix alpha in the transform list and ignores other transform
		/// types; for example, 0.5 and 0.5 give 0.25. Attributes are created only when the product
		/// is at least 0 and below 1. A null list, or a product of 1 or more, returns null.
		/// </summary>
		private static TUIImageAttributes DoSquare(TBlipTransformList IsoDateLocal)
		{
			TUIImageAttributes Result = null;

			if (IsoDateLocal == null)
				return Result;

			double Opacity = 1;
			for (int i = 0; i < IsoDateLocal.Length; i++)
			{
				TBlipTransformType Ty = IsoDateLocal[i].TransformType;
				switch (Ty)
				{
					case TBlipTransformType.AlphaModFix:
						Opacity *= ((TAlphaModFixBlipTransform)IsoDateLocal[i]).Alpha;
						break;
				}
			}

			if (Opacity >= 0 && Opacity < 1)
				TUIImageAttributes.MakeTransparent(ref Result, Opacity);

			return Result;
		}

		/// <summary>
		/// Decodes an image from a byte array, or returns null for a null array; the memory stream
		/// is disposed once FromStream returns.
		/// </summary>
		private static TUIImage GetOnUnix(byte[] HadErrors)
		{
			if (HadErrors == null)
				return null;

			using (MemoryStream MemStream = new MemoryStream(HadErrors))
			{
				return TUIImage.FromStream(MemStream);
			}
		}


		/// <summary>
		/// Several patterns share a hatch style: dnDiag and dkDnDiag both give
		/// DarkDownwardDiagonal, and lgGrid gives Cross like cross. Any pattern not listed falls
		/// back to Percent90.
		/// </summary>
		private static TUIHatchStyle ListQueuesImpl(TDrawingPattern Transaction)
		{
			switch (Transaction)
			{
				case TDrawingPattern.pct5: return TUIHatchStyle.Percent05;
				case TDrawingPattern.pct10: return TUIHatchStyle.Percent10;
				case TDrawingPattern.pct20: return TUIHatchStyle.Percent20;
				case TDrawingPattern.pct25: return TUIHatchStyle.Percent25;
				case TDrawingPattern.pct30: return TUIHatchStyle.Percent30;
				case TDrawingPattern.pct40: return TUIHatchStyle.Percent40;
				case TDrawingPattern.pct50: return TUIHatchStyle.Percent50;
				case TDrawingPattern.pct60: return TUIHatchStyle.Percent60;
				case TDrawingPattern.pct70: return TUIHatchStyle.Percent70;
				case TDrawingPattern.pct75: return TUIHatchStyle.Percent75;
				case TDrawingPattern.pct80: return TUIHatchStyle.Percent80;
				case TDrawingPattern.pct90: return TUIHatchStyle.Percent90;
				case TDrawingPattern.horz: return TUIHatchStyle.Horizontal;
				case TDrawingPattern.vert: return TUIHatchStyle.Vertical;
				case TDrawingPattern.ltHorz: return TUIHatchStyle.LightHorizontal;
				case TDrawingPattern.ltVert: return TUIHatchStyle.LightVertical;
				case TDrawingPattern.dkHorz: return TUIHatchStyle.DarkHorizontal;
				case TDrawingPattern.dkVert: return TUIHatchStyle.DarkVertical;
				case TDrawingPattern.narHorz: return TUIHatchStyle.NarrowHorizontal;
				case TDrawingPattern.narVert: return TUIHatchStyle.NarrowVertical;
				case TDrawingPattern.dashHorz: return TUIHatchStyle.DashedHorizontal;
				case TDrawingPattern.dashVert: return TUIHatchStyle.DashedVertical;
				case TDrawingPattern.cross: return TUIHatchStyle.Cross;
				case TDrawingPattern.dnDiag: return TUIHatchStyle.DarkDownwardDiagonal;
				case TDrawingPattern.upDiag: return TUIHatchStyle.DarkUpwardDiagonal;
				case TDrawingPattern.ltDnDiag: return TUIHatchStyle.LightDownwardDiagonal;
				case TDrawingPattern.ltUpDiag: return TUIHatchStyle.LightUpwardDiagonal;
				case TDrawingPattern.dkDnDiag: return TUIHatchStyle.DarkDownwardDiagonal;
				case TDrawingPattern.dkUpDiag: return TUIHatchStyle.DarkUpwardDiagonal;
				case TDrawingPattern.wdDnDiag: return TUIHatchStyle.WideDownwardDiagonal;
				case TDrawingPattern.wdUpDiag: return TUIHatchStyle.WideUpwardDiagonal;
				case TDrawingPattern.dashDnDiag: return TUIHatchStyle.DashedDownwardDiagonal;
				case TDrawingPattern.dashUpDiag: return TUIHatchStyle.DashedUpwardDiagonal;
				case TDrawingPattern.diagCross: return TUIHatchStyle.DiagonalCross;
				case TDrawingPattern.smCheck: return TUIHatchStyle.SmallCheckerBoard;
				case TDrawingPattern.lgCheck: return TUIHatchStyle.LargeCheckerBoard;
				case TDrawingPattern.smGrid: return TUIHatchStyle.SmallGrid;
				case TDrawingPattern.lgGrid: return TUIHatchStyle.Cross;
				case TDrawingPattern.dotGrid: return TUIHatchStyle.DottedGrid;
				case TDrawingPattern.smConfetti: return TUIHatchStyle.SmallConfetti;
				case TDrawingPattern.lgConfetti: return TUIHatchStyle.LargeConfetti;
				case TDrawingPattern.horzBrick: return TUIHatchStyle.HorizontalBrick;
				case TDrawingPattern.diagBrick: return TUIHatchStyle.DiagonalBrick;
				case TDrawingPattern.solidDmnd: return TUIHatchStyle.SolidDiamond;
				case TDrawingPattern.openDmnd: return TUIHatchStyle.OutlinedDiamond;
				case TDrawingPattern.dotDmnd: return TUIHatchStyle.DottedDiamond;
				case TDrawingPattern.plaid: return TUIHatchStyle.Plaid;
				case TDrawingPattern.sphere: return TUIHatchStyle.Sphere;
				case TDrawingPattern.weave: return TUIHatchStyle.Weave;
				case TDrawingPattern.divot: return TUIHatchStyle.Divot;
				case TDrawingPattern.shingle: return TUIHatchStyle.Shingle;
				case TDrawingPattern.wave: return TUIHatchStyle.Wave;
				case TDrawingPattern.trellis: return TUIHatchStyle.Trellis;
				case TDrawingPattern.zigZag: return TUIHatchStyle.ZigZag;
			}

			return TUIHatchStyle.Percent90;
		}

		/// <summary>
		/// Converts drawing stops into a blend of the same length. With Assistant set, positions
		/// are mirrored and the order reversed so they stay ascending; for example, 0, 0.3 and 1
		/// become 0, 0.7 and 1. The ends are then forced to the two given colors.
		/// </summary>
		private static TUIColorBlend OpenBrace(TDrawingGradientStop[] BodyString, ExcelFile FirstItem, bool Assistant, TUIColor AlwaysVisible, TUIColor IsIterator)
		{
			TUIColorBlend Result = new TUIColorBlend(BodyString.Length);
			for (int i = 0; i < BodyString.Length; i++)
			{
				double Position = Assistant ? 1 - BodyString[i].Position : BodyString[i].Position;
				int ToUse = Assistant ? BodyString.Length - i - 1 : i;
				Result[ToUse] = new TUIGradientStop(Position, BodyString[i].Color.ToColor(FirstItem));
			}

			Result.EnsureMinimumAndMaximum(AlwaysVisible, IsIterator);

			return Result;
		}

		/// <summary>
		/// Expands short blends into dense ramps. Blends with fewer than 2 stops, or that
		/// UseFormatter rejects, are returned unchanged. Each adjacent pair becomes a GetNextRVA
		/// ramp, and the ramps are concatenated in order. For example, stops at 0, 0.5 and 1 give
		/// 128+128=256 stops, with position 0.5 appearing twice.
		/// </summary>
		private static TUIColorBlend ASeqIEnumWorks(TUIColorBlend RChevron)
		{
			if  (RChevron.Count < 2 || !UseFormatter(RChevron))
				return RChevron;

			int TotalItems = 0;

			TUIColorBlend[] Transformations = new TUIColorBlend[RChevron.Count-1];
			for (int i = 0; i < Transformations.Length; i++)
			{
				Transformations[i] = GetNextRVA(RChevron[i].Color, RChevron[i+1].Color, RChevron[i].Position, RChevron[i+1].Position);
				TotalItems += Transformations[i].Count;
			}

			TUIColorBlend Result = new TUIColorBlend(TotalItems);

			int InsertCount = 0;
			for (int i = 0; i < Transformations.Length; i++)
			{
				for (int j = 0; j < Transformations[i].Count; j++)
				{
					Result[InsertCount] = Transformations[i][j];
					InsertCount++;
				}
			}
			return Result;
		}

		/// <summary>
		/// Accepts exactly 2 stops, or 3 stops whose first and last colors are equal. It is only
		/// reached with at least 2 stops, so the indexing of stop 2 only happens when there are 3.
		/// </summary>
		private static bool UseFormatter(TUIColorBlend TimeMinutes)
		{
			if (TimeMinutes.Count == 2) 
				return true;

			if (TimeMinutes.Count > 3) 
				return false;

			return TimeMinutes[0].Color == TimeMinutes[2].Color;
		}

		/// <summary>
		/// Produces (int)(256*span) stops between the two positions, so a span of 0..1 gives 256
		/// stops and a span below 1/256 gives none. Each channel c/255 is mapped to 1-sqrt(1-c),
		/// interpolated linearly, and mapped back with 2d-d², which undoes the first mapping, so
		/// the ends reproduce the inputs up to truncation. For example, from black to white the
		/// midpoint channel is (int)(0.75*255)=191 rather than 127.
		/// </summary>
		private static TUIColorBlend GetNextRVA(TUIColor CultureService, TUIColor Participant, double MaximumSize, double NotBetween)
		{
			TUIColorBlend Result = new TUIColorBlend((int)(256 * (NotBetween - MaximumSize)));

			double DA1 = 1 - Math.Sqrt(1 - CultureService.A/255.0);
			double DR1 = 1 - Math.Sqrt(1 - CultureService.R/255.0);
			double DG1 = 1 - Math.Sqrt(1 - CultureService.G/255.0);
			double DB1 = 1 - Math.Sqrt(1 - CultureService.B/255.0);
			double DA2 = 1 - Math.Sqrt(1 - Participant.A/255.0);
			double DR2 = 1 - Math.Sqrt(1 - Participant.R/255.0);
			double DG2 = 1 - Math.Sqrt(1 - Participant.G/255.0);
			double DB2 = 1 - Math.Sqrt(1 - Participant.B/255.0);

			for (int i = 0; i < Result.Count; i++)
			{
				// A single stop uses d=0 so the division by Count-1 never divides by zero.
				double d = Result.Count > 1 ? i/(Result.Count - 1.0) : 0;
				double da = DA1 + d*(DA2 - DA1);
				double dr = DR1 + d*(DR2 - DR1);
				double dg = DG1 + d*(DG2 - DG1);
				double db = DB1 + d*(DB2 - DB1);

				Result[i] = new TUIGradientStop(MaximumSize + d*(NotBetween - MaximumSize), TUIColor.FromArgb((int)((-da*da + 2*da)*255), (int)((-dr*dr + 2*dr)*255), (int)((-dg*dg + 2*dg)*255), (int)((-db*db + 2*db)*255)));
			}

			return Result;
		}

		#endregion


		#region Pen Brushes
		/// <summary>
		/// Entry point that builds the line pen from the stored fields, passing true down through
		/// TestStringCtor.
		/// </summary>
		internal TUIPen PassThruList()
		{
			return TestStringCtor(true);
		}

		internal TUIPen TestStringCtor(bool SQLite)
		{
			return TearDownBase(IsAdded, AwaitCapable, FatalCounter, SQLite, GetConnection);
		}

		/// <summary>
		/// Builds the outline pen. A hidden line gives null unless Indirect is Commiting, and
		/// shadows take their color from the shadow options. The default width 9525 divided by
		/// 12700 gives 0.75 at zoom 1. Dashing comes from the legacy options. Cap, join, miter
		/// limit and arrows start from defaults and legacy options, then are overridden by the
		/// DrawingML line when one exists.
		/// </summary>
		internal static TUIPen TearDownBase(ExcelFile EncodedName, TShapeProperties MinusOne, RgbFunction TypeFullName, bool IsElevated, double CanGet)
		{
			uint BorderColorPropID = MinusOne.ShapeOptions.Bitpos(TShapeOption.lineColor, 0xff000000);
			if (TypeFullName.Indirect != ProcessEntry32.Commiting && !MinusOne.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, IsElevated, 3))
			{
				return null;
			}

			double LineWidth = MinusOne.ShapeOptions.AsLong(TShapeOption.lineWidth, 9525);

			bool IsExpanded;
			// The color is decoded at full opacity and with MaxRedirects false, so palette indexes
			// outside the palette give black rather than white.
			TUIColor Result = GetILOffset(EncodedName, MinusOne, BorderColorPropID, 1, false, out IsExpanded, 0);

			if (TypeFullName.Indirect != ProcessEntry32.Commiting && IsExpanded)
				return null;

			if ((int)TypeFullName.Indirect != 0)
			{
				TShapeOption ColorPropID = TypeFullName.PtClip <= 1 ? (TShapeOption) TShapeOption.shadowColor : (TShapeOption) TShapeOption.shadowColor2;
				Result = GetILOffset(EncodedName, MinusOne, (uint) MinusOne.ShapeOptions.AsLong(ColorPropID, 0x808080), MinusOne.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out IsExpanded, 0);
				if (IsExpanded)
					return null;

			}

			// From here until the pen is returned, any exception disposes the pen and rethrows, so
			// the caller never receives a partly configured pen and none is left undisposed.
			TUIPen Result2 = TUIPen.Create(Result, LineWidth/12700*CanGet);
			try
			{
				// The legacy dash setting is applied only when the option exists and its
				// UseDBLocks flag is set.
				GuidList LineDashing = MinusOne.ShapeOptions[TShapeOption.lineDashing];
				if (LineDashing != null && LineDashing.UseDBLocks)
					Result2.DashStyle = ProcessCore((TLineDashing)LineDashing.JobTitle);

				Result2.Zoom100 = CanGet;

				Result2.HeadArrow = EndOfLine4(MinusOne);
				Result2.TailArrow = Enqueue(MinusOne);

                Result2.LineCap = TLineCap.Flat;
                Result2.LineJoin = TLineJoin.Round;

				TShapeLine Line = MinusOne.ShapeLine;
				if (Line != null)
				{
					TLineCap EndCap = Line.GetCap(EncodedName);
  					Result2.LineCap = EndCap;

					TLineJoin LineJoin = Line.GetJoin(EncodedName);
					Result2.LineJoin = LineJoin;

					// A missing line style and a missing miter limit both end as -1.
					double? MiterLim = Line.LineStyle == null ? -1 : Line.LineStyle.MiterLim;
					if (MiterLim != null)
						Result2.MiterLimit = MiterLim.Value;
					else
						Result2.MiterLimit = -1;

					Result2.HeadArrow = Line.GetHeadArrow(EncodedName);
					Result2.TailArrow = Line.GetTailArrow(EncodedName);
				}
			}
			catch
			{
				Result2.Dispose();
				throw;
			}


   
			return Result2;
		}

		/// <summary>
		/// Builds the start arrowhead. Arrow style 0 gives TLineArrow.None. Otherwise the length
		/// and width codes default to 1, which maps to Medium.
		/// </summary>
		private static TLineArrow EndOfLine4(TShapeProperties SelectedFont)
		{
			TArrowStyle LineStart = (TArrowStyle) (int) SelectedFont.ShapeOptions.AsLong(TShapeOption.lineStartArrowhead, 0);
			if ((int)LineStart != 0)
			{
				long LineStartLength = SelectedFont.ShapeOptions.AsLong(TShapeOption.lineStartArrowLength, 1);
				long LineStartWidth = SelectedFont.ShapeOptions.AsLong(TShapeOption.lineStartArrowWidth, 1);
				return new TLineArrow(LineStart, GetDropTarget(LineStartLength), AskForName(LineStartWidth));
			}

			return TLineArrow.None;
		}

		/// <summary>
		/// Same as EndOfLine4, but for the end arrowhead and its own length and width options.
		/// </summary>
		private static TLineArrow Enqueue(TShapeProperties Intent)
		{
			TArrowStyle LineEnd = (TArrowStyle) (int) Intent.ShapeOptions.AsLong(TShapeOption.lineEndArrowhead, 0);
			if ((int)LineEnd != 0)
			{
				long LineEndLength = Intent.ShapeOptions.AsLong(TShapeOption.lineEndArrowLength, 1);
				long LineEndWidth = Intent.ShapeOptions.AsLong(TShapeOption.lineEndArrowWidth, 1);
				return new TLineArrow(LineEnd, GetDropTarget(LineEndLength), AskForName(LineEndWidth));
			}

			return TLineArrow.None;
		}

		/// <summary>
		/// Codes 0, 1 and 2 give Small, Medium and Large; any other code gives Medium.
		/// </summary>
		private static TArrowLen GetDropTarget(long Rulers)
		{
			switch (Rulers)
			{
				case 0: return TArrowLen.Small;
				case 1: return TArrowLen.Medium;
				case 2: return TArrowLen.Large;
			}

			return TArrowLen.Medium;
		}

		/// <summary>
		/// Codes 0, 1 and 2 give Small, Medium and Large; any other code gives Medium.
		/// </summary>
		private static TArrowWidth AskForName(long Updates)
		{
			switch (Updates)
			{
				case 0: return TArrowWidth.Small;
				case 1: return TArrowWidth.Medium;
				case 2: return TArrowWidth.Large;
			}

			return TArrowWidth.Medium;
		}

		/// <summary>
		/// Several dash settings share a style: DashSys and DotGEL both give SmallDash, and
		/// DashDotSys and DashDotGEL both give DashDot. Unlisted values give Solid.
		/// </summary>
		public static TUIDashStyle ProcessCore(TLineDashing Downloadurl)
		{
			switch (Downloadurl)
			{
				case TLineDashing.DashDotDotSys: return TUIDashStyle.LongDashDotDot;
				case TLineDashing.DashDotSys: return TUIDashStyle.DashDot;
				case TLineDashing.DashGEL: return TUIDashStyle.Dash;
				case TLineDashing.DashSys: return TUIDashStyle.SmallDash;
				case TLineDashing.DotGEL: return TUIDashStyle.SmallDash;
				case TLineDashing.DotSys: return TUIDashStyle.Dot;
				case TLineDashing.LongDashDotDotGEL: return TUIDashStyle.LongDashDotDot;
				case TLineDashing.LongDashDotGEL: return TUIDashStyle.LongDashDot;
				case TLineDashing.LongDashGEL: return TUIDashStyle.LongDash;
				case TLineDashing.DashDotGEL: return TUIDashStyle.DashDot;
				default: return TUIDashStyle.Solid;
			}
		}

		#endregion
#endregion

		/// <summary>
		/// Mirrors a rectangle inside a reference rectangle: horizontally when the shape has FlipH,
		/// then vertically when it has FlipV.
		/// </summary>
		internal static void IgnoreResponse(ref TUIRectangle CartIdReprompt, TUIRectangle ReflectionName, TShapeProperties LoginRequired)
		{
			if (LoginRequired.FlipH)
				OnKeyUp(ref CartIdReprompt, ref ReflectionName);
		
			if (LoginRequired.FlipV)
				ProcessOptions(ref CartIdReprompt, ref ReflectionName);
		}

		/// <summary>
		/// X' = Right-(X-Left)-Width, so the gap to the right edge becomes the old gap to the left
		/// edge. For example, with a reference from 0 to 100 and X=10, Width=20, X becomes 70.
		/// </summary>
		private static void OnKeyUp(ref TUIRectangle InternalHttpIp, ref TUIRectangle AccessTokenUrl)
		{
			InternalHttpIp.X = AccessTokenUrl.Right - (InternalHttpIp.X - AccessTokenUrl.Left) - InternalHttpIp.Width;
		}

		/// <summary>
		/// Same mirroring along Y: Y' = Bottom-(Y-Top)-Height.
		/// </summary>
		private static void ProcessOptions(ref TUIRectangle CurrentDomain, ref TUIRectangle AllowDropOrder)
		{
			CurrentDomain.Y = AllowDropOrder.Bottom - (CurrentDomain.Y - AllowDropOrder.Top) - CurrentDomain.Height;
		}


		/// <summary>
		/// Mirrors every point in place inside the rectangle, horizontally for FlipH and vertically
		/// for FlipV. Unlike rectangles, points need no size term.
		/// </summary>
		internal static void TryDestruct(ref TPointF[] ThreadStack, TUIRectangle FacebookName, TShapeProperties SettingName)
		{
			if (SettingName.FlipH)
				ComputeFuture(ref ThreadStack, FacebookName);
		
			if (SettingName.FlipV)
				TestMapMember(ref ThreadStack, FacebookName);
		}

		/// <summary>
		/// Y' = Bottom-(Y-Top); for example, with Top 0 and Bottom 50, Y=5 becomes 45.
		/// </summary>
		protected static void TestMapMember(ref TPointF[] XmlEncode, TUIRectangle RequestLimit)
		{
			for (int i = 0; i < XmlEncode.Length; i++)
			{
				XmlEncode[i].Y = RequestLimit.Bottom -(XmlEncode[i].Y - RequestLimit.Top);
			}
		}

		/// <summary>
		/// X' = Right-(X-Left); for example, with Left 0 and Right 100, X=10 becomes 90.
		/// </summary>
		private static void ComputeFuture(ref TPointF[] ModuleType, TUIRectangle IsUnreachable)
		{
			for (int i = 0; i < ModuleType.Length; i++)
			{
				ModuleType[i].X = IsUnreachable.Right - (ModuleType[i].X - IsUnreachable.Left);
			}
		}

		/// <summary>
		/// Returns the shape type of the stored shape properties; it throws if that object is null.
		/// </summary>
		public TShapeType SuggestedState 
		{
			get 
			{
				return AwaitCapable.ShapeType; 
			}
		}

	}
}
