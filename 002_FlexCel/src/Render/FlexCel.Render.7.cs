/*
 * Turns brushes into SVG paint-server definitions and returns id strings that refer to them.
 * TcpType builds an element description for a linear, path, texture or hatch brush. Each
 * description is a SecondChrome holding a tag name and NancySparkView attributes. TcpType adds
 * child elements such as gradient stops or pattern shapes, wraps everything in a ZoomBlurData and
 * registers it through Reload, which reuses the id of an equal earlier definition. Ids are a
 * prefix, "fill" and a 1-based padded number, and the indexer and RouteName give the registered
 * definitions back in order. Each NancySparkView keeps one payload (a number, a colour or a
 * string) and reports its SVG attribute name, namespace and formatted value.
 */
namespace FlexCel.Render
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Text;

	using FlexCel.Core;

	#endregion


	/// <summary>
	/// Pairs an int with an array of doubles; the constructor stores the array reference as passed.
	/// </summary>
	internal struct AnEvent
	{

		public int QueryUri;
		public double[] DocKey;


		public AnEvent(int PendingInvite, double[] JobTitle)
		{
			QueryUri = PendingInvite;
			DocKey = JobTitle;
		}



	}

	/// <summary>
	/// Holds a record, a clipping style and one or more point arrays; the second constructor wraps
	/// a single array as a one-element jagged array, so both shapes share the equality code.
	/// </summary>
	internal struct FetchResponse
	{
		public FeedbackRecord Clauses;
		public TClippingStyle Commiting;
		public TPointF[][] Executors;

		public FetchResponse(FeedbackRecord RegisterUrl, TClippingStyle TimeMinutes, TPointF[][] NodeData)
		{
			Clauses = RegisterUrl;
			Commiting = TimeMinutes;
			Executors = NodeData;
		}

		public FetchResponse(FeedbackRecord BindingCreator, TClippingStyle KeyMaker, TPointF[] LineEnd)
			: this(BindingCreator, KeyMaker, new TPointF[][] { LineEnd }){}


		#region Comparing
		/// <summary>
		/// Checks the record, then each point array in turn. Inner arrays are compared with array
		/// !=, which in C# is reference identity, so two responses built from separately allocated
		/// but identical point arrays are not equal. The clipping style takes no part in the
		/// comparison.
		/// </summary>
		public static bool operator ==(FetchResponse LParToken, FetchResponse LocalSettings)
		{
			if (LParToken.Clauses != LocalSettings.Clauses) return false;
			if (LParToken.Executors.Length != LocalSettings.Executors.Length) return false;
			for (int i = 0; i < LParToken.Executors.Length; i++)
				if (LParToken.Executors[i] != LocalSettings.Executors[i]) return false;
			return true;
		}

		public static bool operator !=(FetchResponse LParToken, FetchResponse LocalSettings)
		{
			return !(LParToken == LocalSettings);
		}

		public override bool Equals(object Employees)
		{
			if (!(Employees is FetchResponse))
				return false;

			return ((FetchResponse)Employees) == this;
		}

		/// <summary>
		/// Combines a value derived from the point arrays with the record cast to int, the same two
		/// fields that equality inspects.
		/// </summary>
		public override int GetHashCode()
		{
			object[] a = Executors;
			return LeafLabel.IsUniqueName(LeafLabel.GetBitArray(a), (int)Clauses);
		}

		#endregion

	}

	/// <summary>
	/// Collects SVG fill definitions for one output, numbering them and reusing numbers for
	/// repeated definitions. IsFrozen maps each definition to its 1-based number and IsOriginalFile
	/// keeps them in insertion order; Reload is the only place that updates both together.
	/// </summary>
	internal class TcpType
	{
		private readonly string StartMode;

		private readonly Dictionary<ZoomBlurData, int> IsFrozen = new Dictionary<ZoomBlurData, int>();
		private readonly List<ZoomBlurData> IsOriginalFile = new List<ZoomBlurData>();
		/// <summary>
		/// A null prefix is stored as empty, so ids still come out as "fill01" and so on.
		/// </summary>
		internal TcpType(string Studio)
		{
			if (Studio == null)
			{
				StartMode = "";
			}
			else
			{
				StartMode = Studio;
			}
		}

		/// <summary>
		/// Number of distinct definitions registered so far, which is also the highest number
		/// handed out.
		/// </summary>
		public int RouteName
		{
			get
			{
				return IsOriginalFile.Count;
			}
		}

		/// <summary>
		/// Returns the id of an equal definition already registered. Otherwise it appends the
		/// definition and numbers it with the new list count, so the first definition becomes
		/// number 1 with an id ending in "fill01". Whether two definitions match depends on
		/// ZoomBlurData's equality and hash.
		/// </summary>
		private string Reload(ZoomBlurData LanguageParser)
		{
			if (IsFrozen.TryGetValue(LanguageParser, out int res))
			{
				return TypesEqual(res);
			}

			IsOriginalFile.Add(LanguageParser);
			IsFrozen[LanguageParser] = IsOriginalFile.Count;
			return TypesEqual(IsOriginalFile.Count);
		}

		/// <summary>
		/// Builds one "stop" element per colour-blend entry with offset, stop-color and
		/// stop-opacity (alpha over 255). When reversed, positions become 1 - Position and are
		/// written from the end backwards, so offsets still rise: positions 0, 0.3, 1 give offsets
		/// 0 (from 1), 0.7 (from 0.3) and 1 (from 0).
		/// </summary>
		private SecondChrome[] AttackOnValue(TUIColorBlend SelectKeyword, bool FormattedPhone)
		{
			SecondChrome[] Result = new SecondChrome[SelectKeyword.Count];
			for (int i = 0; i < Result.Length; i++)
			{
				int r = FormattedPhone ? (Result.Length - i - 1) : i;
				Result[r] = default(SecondChrome);
				Result[r].StateData = "stop";
				Result[r].ImagePath = new NancySparkView[3];
				double t = FormattedPhone ? (1 - SelectKeyword[i].Position) : SelectKeyword[i].Position;
				Result[r].ImagePath[0] = new NancySparkView(ContainsADest.SubFactories, t);
				Result[r].ImagePath[1] = new NancySparkView(ContainsADest.IsPersistent, SelectKeyword[i].Color);
				Result[r].ImagePath[2] = new NancySparkView(ContainsADest.YieldBlock, SelectKeyword[i].Color.A / 255.0);
			}

			return Result;
		}

		/// <summary>
		/// True unless the first six elements are the identity matrix 1 0 0 1 0 0, which lets
		/// callers leave out a transform attribute that would change nothing; the array needs at
		/// least six elements.
		/// </summary>
		private bool Constantify(double[] TestServer)
		{
			return (TestServer[0] != 1 || TestServer[1] != 0 || TestServer[2] != 0 || TestServer[3] != 1 || TestServer[4] != 0 || TestServer[5] != 0);
		}

		/// <summary>
		/// Writes the elements space-separated inside "matrix(...)", each formatted by
		/// TcpMessage.HandleCreated, so six elements a to f give "matrix(a b c d e f)".
		/// </summary>
		private string ShowToDoCard(double[] PropertyMaps)
		{
			StringBuilder Result = new StringBuilder("matrix(");

			for (int i = 0; i < PropertyMaps.Length; i++)
			{
				if (i > 0) Result.Append(" ");
				Result.Append(TcpMessage.HandleCreated(PropertyMaps[i]));
			}

			Result.Append(")");

			return Result.ToString();
		}

		/// <summary>
		/// Builds a linearGradient with x1, y1, x2, y2, an optional gradientTransform and
		/// gradientUnits, adds stops from the interpolation colours in their given order, and
		/// registers it. The two branches differ only in inserting gradientTransform before
		/// gradientUnits.
		/// </summary>
		internal string EntryPoint(TUILinearGradientBrush TenantId)
		{
			ZoomBlurData Data = default(ZoomBlurData);
			Data.Committed = default(SecondChrome);
			Data.Committed.StateData = "linearGradient";
			// The gradient runs left to right across the brush rectangle at its vertical middle,
			// in user space. Only a non-identity transform is written.
			if (Constantify(TenantId.TransformElements))
			{
				Data.Committed.ImagePath = new NancySparkView[6];
				double y = (TenantId.Rectangle.Top + TenantId.Rectangle.Bottom) / 2;
				Data.Committed.ImagePath[0] = new NancySparkView(ContainsADest.Operation, TenantId.Rectangle.Left);
				Data.Committed.ImagePath[1] = new NancySparkView(ContainsADest.UsedVariables, y);
				Data.Committed.ImagePath[2] = new NancySparkView(ContainsADest.ModeKindImpl, TenantId.Rectangle.Right);
				Data.Committed.ImagePath[3] = new NancySparkView(ContainsADest.Platform, y);
				Data.Committed.ImagePath[4] = new NancySparkView(ContainsADest.TypesGoHere, ShowToDoCard(TenantId.TransformElements));
				Data.Committed.ImagePath[5] = new NancySparkView(ContainsADest.IndentString, "userSpaceOnUse");
			}
			else
			{
				Data.Committed.ImagePath = new NancySparkView[5];
				double y = (TenantId.Rectangle.Top + TenantId.Rectangle.Bottom) / 2;
				Data.Committed.ImagePath[0] = new NancySparkView(ContainsADest.Operation, TenantId.Rectangle.Left);
				Data.Committed.ImagePath[1] = new NancySparkView(ContainsADest.UsedVariables, y);
				Data.Committed.ImagePath[2] = new NancySparkView(ContainsADest.ModeKindImpl, TenantId.Rectangle.Right);
				Data.Committed.ImagePath[3] = new NancySparkView(ContainsADest.Platform, y);
				Data.Committed.ImagePath[4] = new NancySparkView(ContainsADest.IndentString, "userSpaceOnUse");
			}
			Data.TextEffects = AttackOnValue(TenantId.InterpolationColors, false);

			return Reload(Data);
		}

		/// <summary>
		/// Builds a radialGradient with gradientUnits, cx and cy at the brush center point, r from
		/// EnumSamples, and gradientTransform in slot 4 when not identity; the array size chosen
		/// first decides whether slot 4 exists. Stops are reversed, so the colour at position 0
		/// ends up at offset 1, the circle's rim.
		/// </summary>
		internal string KeyEquals(TUIPathGradientBrush MojePrezime)
		{
			ZoomBlurData Data;
			Data = default(ZoomBlurData);
			Data.Committed = default(SecondChrome);
			Data.Committed.StateData = "radialGradient";
			if (Constantify(MojePrezime.TransformElements))
			{
				Data.Committed.ImagePath = new NancySparkView[5];
				Data.Committed.ImagePath[4] = new NancySparkView(ContainsADest.TypesGoHere, ShowToDoCard(MojePrezime.TransformElements));
			}
			else
			{
				Data.Committed.ImagePath = new NancySparkView[4];
			}
			Data.Committed.ImagePath[0] = new NancySparkView(ContainsADest.IndentString, "userSpaceOnUse");
			Data.Committed.ImagePath[1] = new NancySparkView(ContainsADest.LineNode, MojePrezime.CenterPoint.X);
			Data.Committed.ImagePath[2] = new NancySparkView(ContainsADest.AutoContinue, MojePrezime.CenterPoint.Y);
			double r = EnumSamples(MojePrezime);

			Data.Committed.ImagePath[3] = new NancySparkView(ContainsADest.UrlRegex, r);

			Data.TextEffects = AttackOnValue(MojePrezime.InterpolationColors, true);

			return Reload(Data);
		}

		/// <summary>
		/// Finds the radius that reaches the far corner of the brush rectangle from the center
		/// point. It takes half the width plus the horizontal distance of the center point from the
		/// rectangle's middle, does the same vertically, and returns the hypotenuse. For a 100 by
		/// 50 rectangle at the origin with center point (70, 25): nx = 50 + 20 = 70, ny = 25, r =
		/// sqrt(4900 + 625) ≈ 74.3.
		/// </summary>
		private static double EnumSamples(TUIPathGradientBrush ScopeCompleted)
		{
			TUIRectangle r = ScopeCompleted.Rectangle;
			TPointF CenterPoint = new TPointF(r.X + r.Width / 2, r.Y + r.Height / 2);
			double nx = r.Width / 2 + Math.Abs(CenterPoint.X - ScopeCompleted.CenterPoint.X), ny = r.Height / 2 + Math.Abs(CenterPoint.Y - ScopeCompleted.CenterPoint.Y);

			return Math.Sqrt(Math.Pow(nx, 2) + Math.Pow(ny, 2));
		}

		/// <summary>
		/// Builds a pattern the size of the image at 0,0 in user space, with patternTransform in
		/// slot 5 when not identity. The pattern holds one image element of the same size whose
		/// href comes from TcpMessage.CanDeserialize.
		/// </summary>
		internal string AddFolder(TUITextureBrush BaseText)
		{
			ZoomBlurData Data = new ZoomBlurData();
			Data.Committed = new SecondChrome();
			Data.Committed.StateData = "pattern";
			if (Constantify(BaseText.TransformElements))
			{
				Data.Committed.ImagePath = new NancySparkView[6];
				Data.Committed.ImagePath[5] = new NancySparkView(ContainsADest.IsNonUserCode, ShowToDoCard(BaseText.TransformElements));
			}
			else
			{
				Data.Committed.ImagePath = new NancySparkView[5];
			}

			Data.Committed.ImagePath[0] = new NancySparkView(ContainsADest.Initiated, 0);
			Data.Committed.ImagePath[1] = new NancySparkView(ContainsADest.MaxQueueSize, 0);
			Data.Committed.ImagePath[2] = new NancySparkView(ContainsADest.PARAMS, BaseText.Image.Width);
			Data.Committed.ImagePath[3] = new NancySparkView(ContainsADest.Scopes, BaseText.Image.Height);
			Data.Committed.ImagePath[4] = new NancySparkView(ContainsADest.HtmlMeta, "userSpaceOnUse");

			Data.TextEffects = new SecondChrome[1];
			Data.TextEffects[0] = new SecondChrome();
			string ImageSource = TcpMessage.CanDeserialize(false, BaseText.Image, null, -1, false);
			// When no source string comes back, the single child stays a default element with no
			// name and no attributes.
			if (ImageSource != null)
			{
				Data.TextEffects[0].StateData = "image";
				Data.TextEffects[0].ImagePath = new NancySparkView[5];
				Data.TextEffects[0].ImagePath[0] = new NancySparkView(ContainsADest.Initiated, 0);
				Data.TextEffects[0].ImagePath[1] = new NancySparkView(ContainsADest.MaxQueueSize, 0);
				Data.TextEffects[0].ImagePath[2] = new NancySparkView(ContainsADest.PARAMS, BaseText.Image.Width);
				Data.TextEffects[0].ImagePath[3] = new NancySparkView(ContainsADest.Scopes, BaseText.Image.Height);
				Data.TextEffects[0].ImagePath[4] = new NancySparkView(ContainsADest.InlineTok, ImageSource);
			}

			return Reload(Data);
		}

		/// <summary>
		/// Builds a pattern whose children are drawn by DefaultProfile. Attributes 1 to 4 (x, y,
		/// width, height) are copied from the first child, the background square, so the tile
		/// matches that square.
		/// </summary>
		internal string OnPointPicked(TUIHatchBrush ResetPeriod)
		{
			ZoomBlurData Data = new ZoomBlurData();
			Data.Committed = new SecondChrome();
			Data.Committed.StateData = "pattern";
			// DefaultProfile has to run before the copy loop below, which reads its first element.
			Data.TextEffects = DefaultProfile(ResetPeriod.HatchStyle, ResetPeriod.ForegroundColor, ResetPeriod.BackgroundColor);

			Data.Committed.ImagePath = new NancySparkView[5];
			Data.Committed.ImagePath[0] = new NancySparkView(ContainsADest.HtmlMeta, "userSpaceOnUse");

			SecondChrome AddstyleTag = Data.TextEffects[0];
			for (int i = 0; i < 4; i++)
				Data.Committed.ImagePath[1 + i] = AddstyleTag.ImagePath[i];

			return Reload(Data);
		}

		private void GetMethods(List<SecondChrome> PortType, TUIColor FormatMessage, TUIRectangle NaughtyStuff)
		{
			SecondChrome Result = SetHoleState(FormatMessage, NaughtyStuff);
			PortType.Add(Result);
		}

		/// <summary>
		/// Builds a rect element with x, y, width, height, a fill colour and fill-opacity from the
		/// colour's alpha over 255.
		/// </summary>
		private static SecondChrome SetHoleState(TUIColor JobStoreType, TUIRectangle TypeUnderTest)
		{
			SecondChrome Result;
			Result = default(SecondChrome);
			Result.StateData = "rect";
			Result.ImagePath = new NancySparkView[6];
			Result.ImagePath[0] = new NancySparkView(ContainsADest.Initiated, TypeUnderTest.X);
			Result.ImagePath[1] = new NancySparkView(ContainsADest.MaxQueueSize, TypeUnderTest.Y);
			Result.ImagePath[2] = new NancySparkView(ContainsADest.PARAMS, TypeUnderTest.Width);
			Result.ImagePath[3] = new NancySparkView(ContainsADest.Scopes, TypeUnderTest.Height);
			Result.ImagePath[4] = new NancySparkView(ContainsADest.IsSynthetic, JobStoreType);
			Result.ImagePath[5] = new NancySparkView(ContainsADest.NoMessageBody, JobStoreType.A / 255.0);
			return Result;
		}

		private void RemapToken(List<SecondChrome> Int64N, TUIColor MatcherNames, double LoadedJobs, double TestCollection, double LastExtentSize, double BehaviorType, double ShowLogo)
		{
			SecondChrome Result = GetPopDelta(MatcherNames, LoadedJobs, TestCollection, LastExtentSize, BehaviorType, ShowLogo);
			Int64N.Add(Result);
		}

		/// <summary>
		/// Builds a line element: the argument after the colour is the stroke width, the next four
		/// are x1, y1, x2, y2, then come the stroke colour and stroke-opacity.
		/// </summary>
		private static SecondChrome GetPopDelta(TUIColor ActualUri, double NLogDir, double AllValues, double ChunkNumber, double Modulo, double RichStatus)
		{
			SecondChrome Result;
			Result = default(SecondChrome);
			Result.StateData = "line";
			Result.ImagePath = new NancySparkView[7];
			Result.ImagePath[0] = new NancySparkView(ContainsADest.Operation, AllValues);
			Result.ImagePath[1] = new NancySparkView(ContainsADest.UsedVariables, ChunkNumber);
			Result.ImagePath[2] = new NancySparkView(ContainsADest.ModeKindImpl, Modulo);
			Result.ImagePath[3] = new NancySparkView(ContainsADest.Platform, RichStatus);
			Result.ImagePath[4] = new NancySparkView(ContainsADest.CurrentTarget, NLogDir);
			Result.ImagePath[5] = new NancySparkView(ContainsADest.LogFinal, ActualUri);
			Result.ImagePath[6] = new NancySparkView(ContainsADest.IsInString, ActualUri.A / 255.0);
			return Result;
		}

		/// <summary>
		/// Turns the hatch map into rect and line children scaled by 0.8, with y values flipped
		/// against Map.BeginLine; entries of other kinds are skipped. The background square of side
		/// BeginLine * 0.8 goes in at index 0, so it is painted first under the hatch shapes, and
		/// OnPointPicked reads it from there.
		/// </summary>
		private SecondChrome[] DefaultProfile(TUIHatchStyle ItemsInflight, TUIColor PathAndQuery, TUIColor BehaviorTypes)
		{
			var Result = new List<SecondChrome>();
			DatabaseRunner Map = ConsoleLogger.MakeReadOnly(ItemsInflight);
			double m = 0.8;
			double size = Map.BeginLine * m;

			foreach (IndexEventArgs s in Map.Precedence)
			{
				switch (s.ValidUsername)
				{
					case PanoramaGroup.ScriptEngine:
						// With BeginLine 8, a rectangle at Y 2 of height 1 gets top (8 - 2 - 1) *
						// 0.8 = 4 and height 0.8.
						GetMethods(Result, PathAndQuery, new TUIRectangle(s.KeyValueRegex.X * m, (Map.BeginLine - s.KeyValueRegex.Y - s.KeyValueRegex.Height) * m, s.KeyValueRegex.Width * m, s.KeyValueRegex.Height * m));
						break;
					case PanoramaGroup.NoCode:
						// Uses the four rectangle fields as x1 = Left, y1 = BeginLine - Top, x2 =
						// Width, y2 = BeginLine - Height, all multiplied by 0.8, with YySindex as
						// the stroke width.
						RemapToken(Result, PathAndQuery, s.YySindex * m, s.KeyValueRegex.Left * m, (Map.BeginLine - s.KeyValueRegex.Top) * m, s.KeyValueRegex.Width * m, (Map.BeginLine - s.KeyValueRegex.Height) * m);
						break;
				}
			}


			Result.Insert(0, SetHoleState(BehaviorTypes, new TUIRectangle(0, 0, size, size)));
			return Result.ToArray();
		}

		/// <summary>
		/// Joins the prefix, "fill" and the number padded to at least two digits: 7 gives "fill07",
		/// 123 gives "fill123".
		/// </summary>
		internal string TypesEqual(int TheGuid2)
		{
			return StartMode + "fill" + TheGuid2.ToString("00");
		}

		/// <summary>
		/// Zero-based while ids are one-based, so the definition whose id ends in "fill03" is at
		/// index 2.
		/// </summary>
		public ZoomBlurData this[int IncludeGym]
		{
			get
			{
				return IsOriginalFile[IncludeGym];
			}
		}
	}

	/// <summary>
	/// One SVG attribute: its kind plus one payload (colour, number or string) chosen by the
	/// constructor; the other payload fields stay at Empty, 0 or null.
	/// </summary>
	internal struct NancySparkView
	{
		public readonly ContainsADest JoinType;
		public readonly TUIColor Stdout;
		public readonly double MD5Size;
		public readonly string SnSectionHdr;

		public NancySparkView(ContainsADest ChildProperty, TUIColor ExceptionType)
		{
			JoinType = ChildProperty;
			Stdout = ExceptionType;
			MD5Size = 0;
			SnSectionHdr = null;
		}

		public NancySparkView(ContainsADest CurrentValue, double SomeField1)
		{
			JoinType = CurrentValue;
			Stdout = TUIColor.Empty;
			MD5Size = SomeField1;
			SnSectionHdr = null;
		}

		public NancySparkView(ContainsADest Values4, string ImageSource)
		{
			JoinType = Values4;
			Stdout = TUIColor.Empty;
			MD5Size = 0;
			SnSectionHdr = ImageSource;
		}

		#region Comparing
		/// <summary>
		/// All four fields take part, so two attributes of the same kind are equal only when built
		/// with the same constructor and value.
		/// </summary>
		public static bool operator ==(NancySparkView IsChildContext, NancySparkView SessionState)
		{
			return IsChildContext.JoinType == SessionState.JoinType
				&& IsChildContext.Stdout == SessionState.Stdout
				&& IsChildContext.MD5Size == SessionState.MD5Size
				&& IsChildContext.SnSectionHdr == SessionState.SnSectionHdr;
		}

		public static bool operator !=(NancySparkView IsChildContext, NancySparkView SessionState)
		{
			return !(IsChildContext == SessionState);
		}

		public override bool Equals(object Business)
		{
			if (!(Business is NancySparkView))
				return false;

			return ((NancySparkView)Business) == this;
		}

		public override int GetHashCode()
		{
			int h2 = SnSectionHdr == null ? 0 : SnSectionHdr.GetHashCode();
			return LeafLabel.CreateClassMap(((int)JoinType).GetHashCode(),
				Stdout.GetHashCode(),
				MD5Size.GetHashCode(),
				h2);
		}
		#endregion

		/// <summary>
		/// Maps the kind to its SVG attribute name; an unlisted kind raises an internal error. A
		/// new kind needs a case here and in TablesHeap.
		/// </summary>
		internal string GetAllValues()
		{
			switch (JoinType)
			{
				case ContainsADest.SubFactories:
					return "offset";
				case ContainsADest.IsPersistent:
					return "stop-color";
				case ContainsADest.YieldBlock:
					return "stop-opacity";

				case ContainsADest.Initiated:
					return "x";
				case ContainsADest.MaxQueueSize:
					return "y";

				case ContainsADest.Operation:
					return "x1";
				case ContainsADest.UsedVariables:
					return "y1";
				case ContainsADest.ModeKindImpl:
					return "x2";
				case ContainsADest.Platform:
					return "y2";

				case ContainsADest.TypesGoHere:
					return "gradientTransform";
				case ContainsADest.IndentString:
					return "gradientUnits";
				case ContainsADest.IsNonUserCode:
					return "patternTransform";

				case ContainsADest.PARAMS:
					return "width";
				case ContainsADest.Scopes:
					return "height";
				case ContainsADest.HtmlMeta:
					return "patternUnits";
				case ContainsADest.InlineTok:
					return "href";

				case ContainsADest.IsSynthetic:
					return "fill";
				case ContainsADest.NoMessageBody:
					return "fill-opacity";

				case ContainsADest.CurrentTarget:
					return "stroke-width";
				case ContainsADest.LogFinal:
					return "stroke";
				case ContainsADest.IsInString:
					return "stroke-opacity";

				case ContainsADest.LineNode:
					return "cx";
				case ContainsADest.AutoContinue:
					return "cy";
				case ContainsADest.UrlRegex:
					return "r";
				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					return null;
			}
		}

		/// <summary>
		/// Only href is placed in the XLink namespace; null means the attribute has no namespace.
		/// </summary>
		internal string GetBottomPt()
		{
			if (JoinType == ContainsADest.InlineTok) return "http://www.w3.org/1999/xlink";
			return null;
		}

		/// <summary>
		/// Formats the payload that matches the kind: numbers through HandleCreated, colours
		/// through AddIndexer, strings as stored. The grouping must match the constructor used at
		/// each call site; stop-color, for example, is built from a colour, so reading MD5Size
		/// there would give 0.
		/// </summary>
		internal string TablesHeap()
		{
			switch (JoinType)
			{
				case ContainsADest.SubFactories:
				case ContainsADest.YieldBlock:
				case ContainsADest.Initiated:
				case ContainsADest.MaxQueueSize:
				case ContainsADest.Operation:
				case ContainsADest.UsedVariables:
				case ContainsADest.ModeKindImpl:
				case ContainsADest.Platform:
				case ContainsADest.PARAMS:
				case ContainsADest.Scopes:
				case ContainsADest.NoMessageBody:
				case ContainsADest.CurrentTarget:
				case ContainsADest.IsInString:
				case ContainsADest.LineNode:
				case ContainsADest.AutoContinue:
				case ContainsADest.UrlRegex:
					return TcpMessage.HandleCreated(MD5Size);
				case ContainsADest.IsPersistent:
				case ContainsADest.IsSynthetic:
				case ContainsADest.LogFinal:
					return TcpMessage.AddIndexer(Stdout);
				case ContainsADest.TypesGoHere:
				case ContainsADest.IndentString:
				case ContainsADest.IsNonUserCode:
				case ContainsADest.HtmlMeta:
				case ContainsADest.InlineTok:
					return SnSectionHdr;
				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					return null;
			}
		}
	}

	/// <summary>
	/// An SVG element: a tag name and its attributes in write order.
	/// </summary>
	internal struct SecondChrome
	{
		public string StateData;
		public NancySparkView[] ImagePath;

		#region Comparing
		/// <summary>
		/// Equal when the tag matches, the attribute counts match and each attribute equals the one
		/// in the same position, so attribute order matters.
		/// </summary>
		public static bool operator ==(SecondChrome CtorInfo, SecondChrome BlobType)
		{
			if (CtorInfo.StateData != BlobType.StateData) return false;
			if (CtorInfo.ImagePath.Length != BlobType.ImagePath.Length) return false;
			for (int i = 0; i < CtorInfo.ImagePath.Length; i++)
				if (CtorInfo.ImagePath[i] != BlobType.ImagePath[i]) return false;
			return true;
		}

		public static bool operator !=(SecondChrome CtorInfo, SecondChrome BlobType)
		{
			return !(CtorInfo == BlobType);
		}

		public override bool Equals(object ParsedName)
		{
			if (!(ParsedName is SecondChrome))
				return false;

			return ((SecondChrome)ParsedName) == this;
		}

		/// <summary>
		/// Hashes the tag together with the attributes, which are copied to an object array for the
		/// helper; it covers the same fields as equality.
		/// </summary>
		public override int GetHashCode()
		{
			object[] hashItems = new object[ImagePath.Length];
			System.Array.Copy(ImagePath, hashItems, ImagePath.Length);
			return LeafLabel.IsUniqueName(((object)StateData).GetHashCode(), LeafLabel.GetBitArray(hashItems));
		}
		#endregion
	}

}
