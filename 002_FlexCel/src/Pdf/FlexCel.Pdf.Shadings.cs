/*
 * Builds PDF gradient fills. BindingMixins turns a color blend and its geometry into a shading
 * pattern, and the TextTool subclasses are the PDF functions that map the gradient parameter to a
 * color. When Orders is HttpEncoder.Exporter the shading is type 2 (axial); otherwise it is type 3
 * (radial). Functions are looked up in a caller-owned sorted list, so equal gradients share one
 * function instance. Object numbers come lazily from DropModel.UnscheduleJobs the first time an
 * object is referenced. PutUserData sums glyph advances with optional kerning pairs.
 */
namespace FlexCel.Pdf
{
    using System.Collections.Generic;
    using System.Text;
    using System;
    using FlexCel.Core;
    using System.Globalization;

	/// <summary>
	/// A gradient pattern resource. CompareTo orders instances by every field that affects the
	/// written output, so equal patterns compare as 0.
	/// </summary>
	internal class BindingMixins : PosDouble, IComparable
	{
		/// <summary>
		/// Selects the shading type and the coordinate format. HttpEncoder.Exporter writes axial
		/// coords from ActionRunner; any other value writes radial coords from WholeBranch and
		/// Visual.
		/// </summary>
		readonly HttpEncoder Orders;
		/// <summary>
		/// When true, colors are written with one component (the R byte) in DeviceGray; when false,
		/// they use three components in DeviceRGB.
		/// </summary>
		readonly bool PapePolicies;
		[Borrower]
		readonly TextTool TimeStamp;
		/// <summary>
		/// Area that is painted, and the bounds used to size the outer circle of a radial gradient.
		/// </summary>
		readonly TUIRectangle Visual;
		/// <summary>
		/// For axial shadings, its Left, Top, Right and Bottom become the axis start and end
		/// points.
		/// </summary>
		readonly TUIRectangle ActionRunner;
		/// <summary>
		/// Center shared by both circles of a radial shading.
		/// </summary>
		readonly TPointF WholeBranch;
		/// <summary>
		/// Written verbatim as the pattern's Matrix entry.
		/// </summary>
		readonly string Match;

		/// <summary>
		/// DispatchIntent is the shared function cache and must stay sorted by TextTool.CompareTo.
		/// ArgTypes may be null.
		/// </summary>
		public BindingMixins(int NumberReturned, HttpEncoder AllTasks, bool TheItems, TUIColorBlend Sensors, TUIRectangle TargetElement, TPointF ActiveElements, TUIRectangle TrimWhiteSpace, string ToolBar, List<TextTool> DispatchIntent, ErrorStatus ArgTypes)
			: base(NumberReturned, TPdfToken.GradientPrefix)
		{

			Orders = AllTasks;
			PapePolicies = TheItems;

			//We need the adapted function to create the gradient, so we add it to the pdf only when needed.
			TimeStamp = TestFreeze(Sensors, DispatchIntent, ArgTypes, PapePolicies);

			WholeBranch = ActiveElements;
			Visual = TargetElement;
			ActionRunner = TrimWhiteSpace;
			Match = ToolBar;
		}


		/// <summary>
		/// Builds the function for the blend, then reuses an equal instance from the cache if one
		/// exists, so identical gradients end up pointing to one function object.
		/// </summary>
		TextTool TestFreeze(TUIColorBlend DatePlaced, List<TextTool> CorProcess, ErrorStatus LeaseId, bool SomeInt)
		{
			TextTool CreateInput = ColumnText(DatePlaced, CorProcess, SomeInt);

			// With a null comparer, BinarySearch falls back to the default comparer, which uses
			// IComparable.CompareTo. Inserting at ~Index, the complement of the insertion point,
			// keeps the list sorted for later searches.
			int Index = CorProcess.BinarySearch(0, CorProcess.Count, CreateInput, null);
			if (Index < 0)
				CorProcess.Insert(~Index, CreateInput);
			else
				CreateInput = CorProcess[Index]; //the object may be cached.

			// The function that is reported is the one actually kept, whether it came from the
			// cache or was just built.
			if (LeaseId != null)
				LeaseId.TestGreenInfo(CreateInput);
			return CreateInput;
		}

		/// <summary>
		/// Picks a PDF function shape by stop count and spacing. The blend is sorted first, so
		/// every stop index below refers to its sorted order.
		/// </summary>
		TextTool ColumnText(TUIColorBlend WindowTitle, List<TextTool> IsLastPage, bool IndexLocals)
		{
			//2 colors should not happen (2 posGradient should do it with less overhead) but if so, convert it to linear.
			WindowTitle.SortAscending();
			if (WindowTitle.Count == 1)
			{ //There should be no 1 color gradients, but just in case fall back to linear.
				// Both ends use stop 0, which gives a flat color across the 0..1 domain.
				return new FieldsDocument(new[] { 0.0, 1.0 }, null, CreateSpecs(WindowTitle, 0, IndexLocals), CreateSpecs(WindowTitle, 0, IndexLocals), 1.0);
			}
			else if (WindowTitle.Count == 2)
			{
				// C0 takes stop 1 and C1 takes stop 0, so t = 0 maps to the later stop. The other
				// branches reverse the stops in the same way.
				return new FieldsDocument(new[] { 0.0, 1.0 }, null, CreateSpecs(WindowTitle, 1, IndexLocals), CreateSpecs(WindowTitle, 0, IndexLocals), 1.0); //endcolor firs
			}
			else if (FireIn(WindowTitle))
			{
				// Evenly spaced stops become one sampled function with 8 bits per component and
				// one sample per stop. The range has one { 0, 1 } pair per color component: one pair
				// in gray mode, three for color.
				return new NotifyChange(new[] { 0.0, 1.0 }, IndexLocals ? new[] {0.0, 1.0} : new[] {0.0, 1.0, 0.0, 1.0, 0.0, 1.0}, DetectNetFx(WindowTitle, IndexLocals), 8, new[] { WindowTitle.Count });
			}
			else
			{
				// Three or more unevenly spaced stops become a stitching function: one linear
				// piece per gap, with Bounds and Encode built below.
				return new AddressDetails(new[] { 0.0, 1.0 }, null, IsNamedAssign(WindowTitle, IsLastPage, IndexLocals), CreateArray(WindowTitle), RemoveTask(WindowTitle));
			}
		}

		/// <summary>
		/// Makes one linear function per adjacent pair of stops, each going from stop i down to
		/// stop i-1, and stores them last-first. For example, with 4 stops, i = 3 lands in
		/// Result[0] as c3→c2, and i = 1 lands in Result[2] as c1→c0. Each piece is also
		/// deduplicated against the shared cache.
		/// </summary>
		static TextTool[] IsNamedAssign(TUIColorBlend PasswordHash, List<TextTool> AString, bool ResourceLoader)
		{
			int FileCount = PasswordHash.Count - 1;
			TextTool[] Result = new TextTool[FileCount];

			for (int i = 1; i <= FileCount; i++)
			{
				TextTool tt = new FieldsDocument(new[] { 0.0, 1.0 }, null, CreateSpecs(PasswordHash, i, ResourceLoader), CreateSpecs(PasswordHash, i - 1, ResourceLoader), 1.0);
				int Index = AString.BinarySearch(0, AString.Count, tt, null);
				if (Index < 0)
					AString.Insert(~Index, tt);
				else
					tt = AString[Index]; //the object may be cached.
				Result[FileCount - i] = tt;
			}
			return Result;
		}

		/// <summary>
		/// Computes stitching Bounds in the reversed parameter. For example, positions 0, 0.2, 0.7,
		/// 1 give i = 2 → BStrip[0] = 0.3 and i = 1 → BStrip[1] = 0.8, so the bounds are [0.3 0.8]
		/// in ascending order. The first and last positions are omitted.
		/// </summary>
		static double[] CreateArray(TUIColorBlend Decimal2)
		{
			double[] BStrip = new double[Decimal2.Count - 2];

			for (int i = Decimal2.Count - 2; i > 0; i--)
			{
                BStrip[BStrip.Length - i] = 1.0 - Decimal2[i].Position;
			}

			return BStrip;
		}

		/// <summary>
		/// Encode array: one 0,1 pair for each sub-function, so each piece spans its whole 0..1
		/// range. For example, 3 stops give [0 1 0 1].
		/// </summary>
		double[] RemoveTask(TUIColorBlend TotalTime)
		{
			int Count = TotalTime.Count - 1;
			double[] Result = new double[2 * Count];
			for (int i = 1; i < Result.Length; i += 2)
			{
				Result[i] = 1.0;
			}

			return Result;
		}

		static bool FireIn(TUIColorBlend AccelGroup)
		{
			int Count = AccelGroup.Count;
			// With two or fewer stops there is at most one gap, so the spacing counts as even.
			if (Count <= 2) return true;

			// Every gap is compared with the first gap. For example, positions 0, 0.5, 1 pass, but
			// 0, 0.4, 1 fail because 0.4 differs from 0.6.
			double D1 = AccelGroup[1].Position - AccelGroup[0].Position;

			for (int i = 2; i < Count; i++)
			{
				double D2 = AccelGroup[i].Position - AccelGroup[i - 1].Position;
				if (!GetFirst(D1, D2)) return false;
			}
			return true;
		}

        /// <summary>
        /// Sample bytes for the sampled function, taken from the last stop to the first so they
        /// match the reversed parameter. Three stops give 9 bytes in RGB and 3 bytes in gray, where
        /// only R is kept.
        /// </summary>
        static byte[] DetectNetFx(TUIColorBlend CleanShutdown, bool IndentString)
		{
			int Count = CleanShutdown.Count;
			int Order = IndentString ? 1 : 3;
			byte[] k = new byte[Count * Order];

			int p = 0;
			for (int i = 0; i < Count; i++)
			{
				TUIColor cl = CleanShutdown[Count - i - 1].Color;
				k[p++] = cl.R;
				if (IndentString) continue;
				k[p++] = cl.G;
				k[p++] = cl.B;
			}

			return k;
		}

        /// <summary>
        /// Converts one stop color to components in the 0..1 range. For example, R = 51 becomes
        /// 0.2; gray mode keeps only R.
        /// </summary>
        static double[] CreateSpecs(TUIColorBlend TextEditor, int TrueExpr, bool IsInDesignTime)
		{
			TUIColor cl = TextEditor[TrueExpr].Color;
			if (IsInDesignTime)
				return new[] { cl.R / 255.0 };
			return new[] { cl.R / 255.0, cl.G / 255.0, cl.B / 255.0 };
		}

        static bool GetFirst(double QueueCount, double PaintBrushes)
		{
            // Treats gaps as equal within 0.0005. For example, 0.3333 and 0.333 match.
            return 
				Math.Abs(QueueCount - PaintBrushes) < 0.0005;
		}

		/// <summary>
		/// Coords for an axial shading as [x0 y0 x1 y1], so the axis runs from (Left, Top) to
		/// (Right, Bottom).
		/// </summary>
		string CreateEval()
		{
			StringBuilder Result = new StringBuilder();
			Result.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
			Result.Append(RandomClass.GetResultsAs(ActionRunner.Left));
			Result.Append(' ');
			Result.Append(RandomClass.GetResultsAs(ActionRunner.Top));
			Result.Append(' ');
			Result.Append(RandomClass.GetResultsAs(ActionRunner.Right));
			Result.Append(' ');
			Result.Append(RandomClass.GetResultsAs(ActionRunner.Bottom));
			Result.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
			return Result.ToString();
		}

		/// <summary>
		/// Coords for a radial shading: two circles centered at WholeBranch, one with radius 0 and
		/// one with radius R2, written as [x y 0 x y R2 ].
		/// </summary>
		string ReadInternal()
		{
			StringBuilder Result = new StringBuilder();


			double BitPos = WholeBranch.X;
			double ImageDepth = WholeBranch.Y;

			// EndP ends up at the corner of Visual farthest from the center, so the outer circle
			// covers the whole area. For example, with area (0,0)-(100,50) and center (20,10),
			// EndP is (100,50) and R2 = √(80²+40²) ≈ 89.44.
			TPointF EndP = Visual.Location;

			if (Math.Abs(WholeBranch.X - Visual.X) < Math.Abs(WholeBranch.X - Visual.Right))
				EndP.X = Visual.Right; //should never happen, but just in case

			if (Math.Abs(WholeBranch.Y - Visual.Y) < Math.Abs(WholeBranch.Y - Visual.Bottom))
				EndP.Y = Visual.Bottom; //should never happen, but just in case

			double R2 = Math.Sqrt(Math.Pow(EndP.X - WholeBranch.X, 2) + Math.Pow(EndP.Y - WholeBranch.Y, 2)); //REMOVES R1, CALC EXTERNALLY.

			Result.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
			Result.Append(RandomClass.GetResultsAs(BitPos));
			Result.Append(' ');
			Result.Append(RandomClass.GetResultsAs(ImageDepth));
			Result.Append(' ');
			Result.Append(RandomClass.GetResultsAs(0.0));
			Result.Append(' ');

			Result.Append(RandomClass.GetResultsAs(BitPos));
			Result.Append(' ');
			Result.Append(RandomClass.GetResultsAs(ImageDepth));
			Result.Append(' ');
			Result.Append(RandomClass.GetResultsAs(R2));
			Result.Append(' ');

			Result.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
			return Result.ToString();
		}

		/// <summary>
		/// Writes the inline shading dictionary: type, color space, Extend, Coords, and a reference
		/// to the function. Extend [true true] keeps the end colors beyond both ends of the axis or
		/// radius.
		/// </summary>
		void StringEscaping(CronTrigger LogOnType, DropModel JobFactory)
		{
			HttpResponse.ParseTens(LogOnType, TPdfTokens.GetString(TPdfToken.ShadingName));
			Topics.LoadResource(LogOnType);

			if (Orders == HttpEncoder.Exporter)
				Topics.LoadDefault(LogOnType, TPdfToken.ShadingTypeName, "2");
			else
				Topics.LoadDefault(LogOnType, TPdfToken.ShadingTypeName, "3");

			if (PapePolicies)
			{
				Topics.GetNamedValue(LogOnType, TPdfToken.ColorSpaceName, TPdfToken.DeviceGrayName);
			}
			else
			{
				Topics.GetNamedValue(LogOnType, TPdfToken.ColorSpaceName, TPdfToken.DeviceRGBName);
			}

			Topics.LoadDefault(LogOnType, TPdfToken.ExtendName, TPdfTokens.GetString(TPdfToken.OpenArray) + "true true"+ TPdfTokens.GetString(TPdfToken.CloseArray));

			if (Orders == HttpEncoder.Exporter)
				Topics.LoadDefault(LogOnType, TPdfToken.CoordsName, CreateEval());
			else
				Topics.LoadDefault(LogOnType, TPdfToken.CoordsName, ReadInternal());

			// Makes sure the function has an object number before its reference is written, so the
			// reference is never 0.
			TimeStamp.GetBase(JobFactory);
			Topics.LoadDefault(LogOnType, TPdfToken.FunctionName, FakeProducer.OnProcessExit(TimeStamp.Foreground));

			Topics.GetLogger(LogOnType);
		}


		/// <summary>
		/// Writes the pattern object with PatternType 2, the Matrix and the embedded shading. This
		/// method reads EventPosition but never assigns it; HandleCommand or IsMemberMatch fills
		/// it, so one of them must run first.
		/// </summary>
		public void WithParentKey(CronTrigger Inline, DropModel UsingStatement)
		{
			FakeProducer.MaxLinesTest(UsingStatement, Inline, EventPosition);

			Topics.LoadResource(Inline);
			Topics.GetNamedValue(Inline, TPdfToken.TypeName, TPdfToken.PatternName);
			Topics.LoadDefault(Inline, TPdfToken.PatternTypeName, "2");

			Topics.LoadDefault(Inline, TPdfToken.MatrixName, Match);

			StringEscaping(Inline, UsingStatement);

			Topics.GetLogger(Inline);
			FakeProducer.GetMvid(Inline);
		}

		/// <summary>
		/// Writes the pattern color-space name with the cs operator, then this pattern's resource
		/// name (prefix plus ConfigsDescr) with the scn operator, so that later fills paint with
		/// the gradient.
		/// </summary>
		public void TestFileExists(CronTrigger PictureUrl)
		{
			HttpResponse.ParseTens(PictureUrl, TPdfTokens.GetString(TPdfToken.PatternName) + " "+ TPdfTokens.GetString(TPdfToken.Commandcs) + " "+
				TPdfTokens.GetString(TPdfToken.GradientPrefix) + ConfigsDescr.ToString(CultureInfo.InvariantCulture) + " "+ TPdfTokens.GetString(TPdfToken.Commandscn));
		}

		/// <summary>
		/// Builds content that selects the pattern, adds Visual as a rectangle and fills it. The
		/// result is returned with IsMemberMatch, which supplies the matching resource entry.
		/// </summary>
		internal DebugTarget LastLine()
		{
			StringBuilder BaseHost = new StringBuilder();
			BaseHost.Append(TPdfTokens.GetString(TPdfToken.PatternName));
			BaseHost.Append(' ');
			BaseHost.Append(TPdfTokens.GetString(TPdfToken.Commandcs));
			BaseHost.Append(' ');
			BaseHost.Append(TPdfTokens.GetString(TPdfToken.GradientPrefix));
			BaseHost.Append(Convert.ToString(ConfigsDescr, CultureInfo.InvariantCulture));
			BaseHost.Append(' ');
			BaseHost.Append(TPdfTokens.GetString(TPdfToken.Commandscn));
			BaseHost.Append(' ');

			BaseHost.Append(RandomClass.ListTables(Visual, false));
			BaseHost.Append(' ');

			BaseHost.Append(TPdfTokens.GetString(TPdfToken.CommandRectangle));
			BaseHost.Append(' ');
			BaseHost.Append(TPdfTokens.GetString(TPdfToken.CommandFillPath));

			return new DebugTarget(BaseHost.ToString(), IsMemberMatch);
		}

		/// <summary>
		/// Returns a Pattern resource dictionary that maps this pattern's name to its object
		/// reference. The object number is assigned on the first call.
		/// </summary>
		string IsMemberMatch(CronTrigger IsCompound, DropModel IndentCaseBody)
		{
			if (EventPosition <= 0)
				EventPosition = IndentCaseBody.UnscheduleJobs();

			return
				TPdfTokens.GetString(TPdfToken.PatternName) +
				TPdfTokens.GetString(TPdfToken.StartDictionary) +
				TPdfTokens.GetString(TPdfToken.GradientPrefix) + Convert.ToString(ConfigsDescr, CultureInfo.InvariantCulture) + " " +
				FakeProducer.OnProcessExit(EventPosition) +
				TPdfTokens.GetString(TPdfToken.EndDictionary);
		}

		public int CompareTo(object TokenNotFound)
		{
			BindingMixins ss = TokenNotFound as BindingMixins;
			// An object that is not a BindingMixins always sorts after this one.
			if (ss == null)
				return -1;

			int Result = Orders.CompareTo(ss.Orders);
			if (Result != 0)
				return Result;

			Result = PapePolicies.CompareTo(ss.PapePolicies);
			if (Result != 0)
				return Result;

			Result = SetFullName(Visual, ss.Visual);
			if (Result != 0)
				return Result;

			Result = SetFullName(ActionRunner, ss.ActionRunner);
			if (Result != 0)
				return Result;

			// The center is compared only for HttpEncoder.Plugins; for any other Orders value,
			// WholeBranch does not affect the ordering.
			if (Orders == HttpEncoder.Plugins)
			{
				Result = WholeBranch.X.CompareTo(ss.WholeBranch.X);
				if (Result != 0)
					return Result;

				Result = WholeBranch.Y.CompareTo(ss.WholeBranch.Y);
				if (Result != 0)
					return Result;
			}

			Result = TimeStamp.CompareTo(ss.TimeStamp);
			if (Result != 0)
				return Result;

			Result = String.Compare(Match, ss.Match, StringComparison.Ordinal);
			if (Result != 0)
				return Result;

			return 0;
		}

		/// <summary>
		/// Compares two rectangles field by field in the order Left, Top, Right, Bottom.
		/// </summary>
		static int SetFullName(TUIRectangle AspectRatio, TUIRectangle SetupState)
		{
			int Result = AspectRatio.Left.CompareTo(SetupState.Left);
			if (Result != 0)
				return Result;

            Result = AspectRatio.Top.CompareTo(SetupState.Top);
			if (Result != 0)
				return Result;

			Result = AspectRatio.Right.CompareTo(SetupState.Right);
			if (Result != 0)
				return Result;

			Result = AspectRatio.Bottom.CompareTo(SetupState.Bottom);
			if (Result != 0)
				return Result;

			return 0;
		}
	}

	/// <summary>
	/// Base for PDF functions. CompareTo, Equals and GetHashCode let equal functions be found in a
	/// sorted cache and shared.
	/// </summary>
	internal abstract class TextTool:  IComparable
	{
		/// <summary>
		/// PDF FunctionType. The shown subclasses use 0 (sampled), 2 (exponential) and 3
		/// (stitching).
		/// </summary>
		protected readonly int NotAllowed;
		/// <summary>
		/// Object number; it stays 0 until GetBase assigns one.
		/// </summary>
		public int Foreground;
		/// <summary>
		/// Domain array; it may be null, in which case it is not written.
		/// </summary>
		protected double[] OptionWidth;
		/// <summary>
		/// Range array; it may be null, in which case it is not written.
		/// </summary>
		protected double[] Foldings;

		protected abstract void CreateUserData(CronTrigger Temperature, DropModel IsShutdown, bool Reputation);

		protected TextTool(int RouteUrl, double[] ChildrenTokens, double[] DeviceId)
		{
			NotAllowed = RouteUrl;
			OptionWidth = ChildrenTokens;
			Foldings = DeviceId;
		}

		public virtual int CompareTo(Object ContinueKind)
		{
			TextTool fn = ContinueKind as TextTool;
			// Any object that is not a TextTool sorts before this one.
			if (fn == null) return 1;

			int Result = NotAllowed.CompareTo(fn.NotAllowed);
			if (Result != 0) return Result;

			// Type is compared first. Subclasses rely on this: once types match, the other object
			// has the same subclass.
			Result = FlxUtils.CompareArray(OptionWidth, fn.OptionWidth);
			if (Result != 0) return Result;

			Result = FlxUtils.CompareArray(Foldings, fn.Foldings);
			if (Result != 0) return Result;

			return 0;
		}

        /// <summary>
        /// Equality is defined through CompareTo, so equal keys are detected consistently with the
        /// ordering used by BinarySearch.
        /// </summary>
        public override bool Equals(object CustomErrors)
        {
            return CompareTo(CustomErrors) == 0;
        }

		/// <summary>
		/// Array hash that starts at the length and folds each element as h*31 + hash, wrapping on
		/// overflow because of unchecked. A null array hashes to 0. For example, [0.0] gives 1*31 +
		/// 0 = 31.
		/// </summary>
		protected static int SetReplayData(double[] CaseToken)
		{
			if (CaseToken == null) return 0;
			int Result = CaseToken.Length;
			foreach (double d in CaseToken) Result = unchecked(Result * 31 + d.GetHashCode());
			return Result;
		}

		public override int GetHashCode()
		{
            return SimpleList.CreatePipeline(NotAllowed.GetHashCode(), SetReplayData(OptionWidth), SetReplayData(Foldings));
		}

        /// <summary>
        /// Writes the function object. The dictionary entries come first, then the subclass
        /// entries, then the dictionary is closed, and only after that AsJavaScript writes any
        /// stream. Stream data must follow the closed dictionary.
        /// </summary>
        public void TestDistinctS(CronTrigger SecurePassword, DropModel CompletionList, bool ImageFormats)
		{
			GetBase(CompletionList);

			FakeProducer.MaxLinesTest(CompletionList, SecurePassword, Foreground);

			Topics.LoadResource(SecurePassword);
			Topics.DoBothEdges(SecurePassword, TPdfToken.FunctionTypeName, NotAllowed);

			if (OptionWidth != null)
				Topics.LoadDefault(SecurePassword, TPdfToken.DomainName, RandomClass.DoReads(OptionWidth, true));

			if (Foldings != null)
				Topics.LoadDefault(SecurePassword, TPdfToken.RangeName, RandomClass.DoReads(Foldings, true));

			CreateUserData(SecurePassword, CompletionList, ImageFormats);

			Topics.GetLogger(SecurePassword);

			AsJavaScript(SecurePassword, CompletionList, ImageFormats);

            FakeProducer.GetMvid(SecurePassword);
		}

		/// <summary>
		/// By default a function writes no stream; sampled functions override this.
		/// </summary>
		protected virtual void AsJavaScript(CronTrigger TokenLength, DropModel FlipVertical, bool BrushWidth)
		{
		}

        /// <summary>
        /// Assigns an object number only once, so repeated calls return the same reference.
        /// </summary>
        internal void GetBase(DropModel TenantName)
		{
			if (Foreground == 0) Foreground = TenantName.UnscheduleJobs();
		}
	}

	/// <summary>
	/// Defines the stretch function of h(t) = c(t) in the gradient.
	/// </summary>
	internal class NotifyChange : TextTool
	{
		/// <summary>
		/// Raw sample bytes. Equality is based on these bytes.
		/// </summary>
		readonly byte[] JobRunTime;
		/// <summary>
		/// Alternate bytes produced by CronTrigger.SwitchMode2 from the raw samples; used when
		/// ToRgbColor allows it.
		/// </summary>
		readonly byte[] KeyWhitelist;
		/// <summary>
		/// BitsPerSample. ColumnText passes 8.
		/// </summary>
		readonly int HttpPost;
		/// <summary>
		/// Size array; ColumnText passes one entry equal to the stop count.
		/// </summary>
		readonly int[] DarkBlue;


        internal NotifyChange(double[] IsCacheValid, double[] Response, byte[] NullableDate, int Symmetry, int[] HeaderView)
			: base(0, IsCacheValid, Response)
		{
			JobRunTime = NullableDate;
            KeyWhitelist = CronTrigger.SwitchMode2(NullableDate);

			HttpPost = Symmetry;
			DarkBlue = HeaderView;
		}

		public override int CompareTo(Object FloatRect)
		{
			int Result = base.CompareTo(FloatRect);
			if (Result != 0) return Result;

			// base.CompareTo already matched the type, and of the classes here only NotifyChange
			// uses type 0, so this cast yields a NotifyChange.
			NotifyChange str = FloatRect as NotifyChange;

			Result = FlxUtils.CompareArray(JobRunTime, str.JobRunTime);
			if (Result != 0) return Result;

			Result = FlxUtils.CompareArray(DarkBlue, str.DarkBlue);
			if (Result != 0) return Result;

			Result = HttpPost.CompareTo(str.HttpPost);

			return Result;
		}

		/// <summary>
		/// Hashes only the sample length, not the bytes. Objects that are equal still have equal
		/// lengths, so they still get equal hashes.
		/// </summary>
		public override int GetHashCode()
		{
			return SimpleList.StopService(NotAllowed.GetHashCode(), SetReplayData(OptionWidth), SetReplayData(Foldings), JobRunTime.Length, HttpPost.GetHashCode());
		}

		byte[] IsBaseEvent(bool NameCache)
		{
			return ToRgbColor(NameCache) ? KeyWhitelist : JobRunTime;
		}

		/// <summary>
		/// The alternate bytes are used only when the flag is set and they save more than 30 bytes.
		/// For example, 100 raw bytes against 60 alternate bytes uses the alternate; against 75 it
		/// keeps the raw bytes.
		/// </summary>
		bool ToRgbColor(bool LocalInfo)
		{
			return LocalInfo && JobRunTime.Length > KeyWhitelist.Length + 30;
		}

		protected override void CreateUserData(CronTrigger SourceFilePath, DropModel TheInt2, bool ConfigPath)
		{
			// Length and the written bytes both come from IsBaseEvent with the same flag, so the
			// declared length matches the stream.
			Topics.LoadDefault(SourceFilePath, TPdfToken.LengthName, IsBaseEvent(ConfigPath).Length.ToString(CultureInfo.InvariantCulture));
			if (ToRgbColor(ConfigPath))
				ScopeDocument.ParseHundreds(SourceFilePath);

			Topics.LoadDefault(SourceFilePath, TPdfToken.SizeName, RandomClass.NoContinuation(DarkBlue, true));
			Topics.DoBothEdges(SourceFilePath, TPdfToken.BitsPerSampleName, HttpPost);
		}

		protected override void AsJavaScript(CronTrigger ChildObject, DropModel ControlWorkQ, bool SkillIds)
		{
			ScopeDocument.RemoveHandlers(ChildObject);

			ChildObject.WriteAsJson(IsBaseEvent(SkillIds));

			ScopeDocument.SetSelected(ChildObject);
		}
	}

	internal class FieldsDocument : TextTool
	{
		readonly double[] HttpGet;
		readonly double[] Loadsize;
		/// <summary>
		/// Exponent N. ColumnText and IsNamedAssign pass 1.0, which makes the interpolation between
		/// C0 and C1 linear.
		/// </summary>
		readonly double HasThis;

        internal FieldsDocument(double[] Members, double[] ParamType, double[] CorModule, double[] ProfileValues, double ILOffset)
			: base(2, Members, ParamType)
		{
			HttpGet = CorModule;
			Loadsize = ProfileValues;
			HasThis = ILOffset;
		}

		public override int CompareTo(Object TextForeground)
		{
			int Result = base.CompareTo(TextForeground);
			if (Result != 0) return Result;

			// The types were already equal in base.CompareTo, and only FieldsDocument uses type 2
			// here.
			FieldsDocument VisibleDays = TextForeground as FieldsDocument;

			Result = FlxUtils.CompareArray(HttpGet, VisibleDays.HttpGet);
			if (Result != 0) return Result;

			Result = FlxUtils.CompareArray(Loadsize, VisibleDays.Loadsize);
			if (Result != 0) return Result;

			Result = HasThis.CompareTo(VisibleDays.HasThis);

			return Result;
		}

		public override int GetHashCode()
		{
			return SimpleList.OnSave(NotAllowed, SetReplayData(OptionWidth), SetReplayData(Foldings), SetReplayData(HttpGet), SetReplayData(Loadsize), HasThis.GetHashCode());
		}

		protected override void CreateUserData(CronTrigger ConstructorMap, DropModel FnMode, bool ReflectionEx)
		{
			Topics.LoadDefault(ConstructorMap, TPdfToken.C0Name, RandomClass.DoReads(HttpGet, true));
			Topics.LoadDefault(ConstructorMap, TPdfToken.C1Name, RandomClass.DoReads(Loadsize, true));
			Topics.LoadDefault(ConstructorMap, TPdfToken.NName, RandomClass.TestNewSyntax(HasThis));
		}
	}


	/// <summary>
	/// A stitching style function
	/// </summary>
	internal class AddressDetails : TextTool
	{
		/// <summary>
		/// Sub-functions in stitching order; each is deduplicated against the shared cache.
		/// </summary>
		readonly TextTool[] LinePos;
		/// <summary>
		/// Bounds: the inner split points, one fewer than the number of sub-functions.
		/// </summary>
		readonly double[] Receiving;
		/// <summary>
		/// Encode: one pair per sub-function.
		/// </summary>
		readonly double[] StartY;

        internal AddressDetails(double[] AdapterType, double[] IsLast, TextTool[] ParentItem, double[] Energy, double[] RoutePattern)
			: base(3, AdapterType, IsLast)
		{
			LinePos = ParentItem;
			Receiving = Energy;
			StartY = RoutePattern;
		}

		public override int CompareTo(Object SymbolStream)
		{
			int Result = base.CompareTo(SymbolStream);
			if (Result != 0) return Result;

			AddressDetails StringList = SymbolStream as AddressDetails;

			// Sub-function counts are compared before their elements, so the loop below never
			// indexes past the shorter array.
			Result = LinePos.Length.CompareTo(StringList.LinePos.Length);
			if (Result != 0) return Result;

			for (int i = 0; i < LinePos.Length; i++)
			{
				Result = LinePos[i].CompareTo(StringList.LinePos[i]);
				if (Result != 0) return Result;
			}

			Result = FlxUtils.CompareArray(Receiving, StringList.Receiving);
			if (Result != 0) return Result;

			Result = FlxUtils.CompareArray(StartY, StringList.StartY);

			return Result;
		}

		public override int GetHashCode()
		{
			return SimpleList.OnSave(NotAllowed, SetReplayData(OptionWidth), SetReplayData(Foldings), LinePos.Length, SetReplayData(Receiving), SetReplayData(StartY));
		}

		protected override void CreateUserData(CronTrigger MyselfConst, DropModel MoveLayerDown, bool MidName)
		{
			Topics.LoadDefault(MyselfConst, TPdfToken.FunctionsName, TPdfTokens.GetString(TPdfToken.OpenArray)+ GetVisualPos(MyselfConst, MoveLayerDown)+ TPdfTokens.GetString(TPdfToken.CloseArray));
			Topics.LoadDefault(MyselfConst, TPdfToken.BoundsName, RandomClass.DoReads(Receiving, true));
			Topics.LoadDefault(MyselfConst, TPdfToken.EncodeName, RandomClass.DoReads(StartY, true));
		}

		/// <summary>
		/// Gives each sub-function an object number and writes their references separated by
		/// spaces, including a trailing space before the closing bracket.
		/// </summary>
		string GetVisualPos(CronTrigger QueryString, DropModel IsUnmanaged)
		{
			StringBuilder Result = new StringBuilder(LinePos.Length * 10);
			foreach (TextTool fn in LinePos)
			{
				fn.GetBase(IsUnmanaged);
				Result.Append(FakeProducer.OnProcessExit(fn.Foreground));
				Result.Append(' ');
			}
			return Result.ToString();
		}
	}

	internal static class PutUserData
	{
		/// <summary>
		/// Packs two glyph indices into one key as (a &lt;&lt; 16) + b. For example, 3 and 5 give
		/// 196613.
		/// </summary>
		public static uint  TestUsername(long Workspace, long Numerator)
		{
			return (uint)((Workspace << 16) + Numerator);
		}

		/// <summary>
		/// Clamps the index into the table. For example, index 10 with 4 entries reads entry 3. An
		/// empty table turns the index into -1, then 0, and the final check returns 0.
		/// </summary>
		public static int MakeRegion(int IsResolved, int[] LoginRequired)
		{
			if (IsResolved >= LoginRequired.Length)
				IsResolved = LoginRequired.Length - 1;
			if (IsResolved < 0)
				IsResolved = 0;

			if (IsResolved >= LoginRequired.Length) return 0;
			return LoginRequired[IsResolved];
		}

		/// <summary>
		/// Sums glyph widths scaled by 1000 / JustADecimal. When IconFile is true and Typeface has
		/// the pair, kerning for each adjacent pair is added. DepartureTime must have at least as
		/// many entries as SubProperName. For example, two glyphs of width 500 at scale 1000 with a
		/// kerning of -50 total 950.
		/// </summary>
		public static double EndOperation(int[] SubProperName, bool IconFile, int[] SendEmail, LeafCobol0 Typeface, double JustADecimal, bool[] DepartureTime)
		{
			double Consecutive = 0;
			if (SubProperName.Length == 0) return Consecutive;

			int ts = SubProperName[0];
			if (!DepartureTime[0])
				Consecutive += MakeRegion(ts, SendEmail) * 1000.0 / JustADecimal;
			for (int i = 1; i < SubProperName.Length; i++)
			{
				int t1 = SubProperName[i];
				double Increment = 0; //This is for users who don't use x1000 but other scale. If they have explicit kerning pairs, we need the increment to use the pair value.

				uint UsePair = TestUsername(ts, t1);
				int IncrVal;
				if (IconFile && Typeface != null && Typeface.TryGetValue(UsePair, out IncrVal))
				{
					Increment = IncrVal * 1000.0 / JustADecimal;
				}

				// A flagged glyph adds neither its width nor the kerning for the pair it ends.
				if (!DepartureTime[i])
					Consecutive += MakeRegion(t1, SendEmail) * 1000.0 / JustADecimal + Increment;
				// ts advances even for skipped glyphs, so the next pair key always uses the glyph
				// just before it.
				ts = t1;
			}
			return Consecutive;
		}
	}

    /// <summary>
    /// Base for numbered page resources. It holds the number used in the resource name and a lazily
    /// assigned object number.
    /// </summary>
    internal abstract class PosDouble
    {
        /// <summary>
        /// Resource number appended to the name prefix.
        /// </summary>
        protected int ConfigsDescr;
        /// <summary>
        /// Object number; values of 0 or below mean it has not been assigned yet.
        /// </summary>
        protected int EventPosition;

        private readonly TPdfToken ExtensionsOnly;

        protected PosDouble(int Schema, TPdfToken EnableSsl)
        {
            ConfigsDescr = Schema;
            ExtensionsOnly = EnableSsl;
        }

        /// <summary>
        /// Writes the prefixed resource name, then the object reference, assigning the object
        /// number on first use.
        /// </summary>
        public void HandleCommand(CronTrigger FireTimestamp, DropModel UserId)
        {
            HttpResponse.TestTryCatch(FireTimestamp, TPdfTokens.GetString(ExtensionsOnly) + ConfigsDescr.ToString(CultureInfo.InvariantCulture) + " ");
            if (EventPosition <= 0)
                EventPosition = UserId.UnscheduleJobs();
            FakeProducer.CreateMono(FireTimestamp, EventPosition);
        }
    }

    /// <summary>
    /// Adds nothing to PosDouble beyond forwarding the constructor arguments.
    /// </summary>
    internal abstract class TcpAuthRequest : PosDouble
    {
        protected TcpAuthRequest(int NumberToReturn, TPdfToken ResponseText)
            : base(NumberToReturn, ResponseText)
        {
        }
    }
}
