/*
 * Describes PDF gradient shadings and the functions that colour them, and writes both into PDF
 * output. MouseHover is the base for the colour functions: QSimCNOT interpolates between two
 * colours, and Quoted holds a table of sampled colour bytes. DestItem turns a colour blend into
 * one of these functions, or into a POSTAttribute built from several QSimCNOT segments. Each new
 * function is looked up in a sorted shared list and reused when an equal one is already there.
 * DestItem writes the pattern and its shading dictionary, which refer to the function through its
 * lazily assigned QueueNotFound number. Functions write themselves separately through TestMonOnly.
 */
using System;
using System.Text;
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Base class for the functions used by shadings.
	/// </summary>
	internal abstract class MouseHover: IComparable
	{
		/// <summary>
		/// Function type code, fixed by each subclass (2 for QSimCNOT, 0 for Quoted). It is
		/// compared first in CompareTo and written as FunctionType.
		/// </summary>
		protected readonly int InsertSql;
		/// <summary>
		/// Object number of the function; 0 means none has been assigned yet. ParseInt fills it the
		/// first time the function is written or referenced.
		/// </summary>
		public int QueueNotFound;
		/// <summary>
		/// Domain array, written only when not null.
		/// </summary>
		protected double[] BannerStyle;
		/// <summary>
		/// Range array; QSimCNOT instances built here pass null, so no Range entry is written for
		/// them.
		/// </summary>
		protected double[] ExcludeAll;

		#region Abstract methods
		/// <summary>
		/// Writes the entries specific to the subclass inside the function dictionary, after Domain
		/// and Range and before AddFieldLayout.
		/// </summary>
		protected abstract void ShortDateTest(SecondChrome ex, PopType lex, bool unchecked64);
		#endregion

		#region Constructors
		protected MouseHover(int functionType, double[] domain, double[] range)
		{
			this.InsertSql = functionType;
			this.BannerStyle = domain;
			this.ExcludeAll = range;
		}
		#endregion 

		#region IComparable Members
		/// <summary>
		/// Orders by type, then domain, then range, so equal functions sort next to each other in
		/// the registry list. Any object that is not a MouseHover sorts before this one.
		/// </summary>
		public virtual int CompareTo(object? obj)
		{
			MouseHover? d = obj as MouseHover;
			if (d == null) return 1;

			int r = InsertSql.CompareTo(d.InsertSql);
			if (r != 0) return r;

			r = FlxUtils.CompareArray(BannerStyle, d.BannerStyle);
			if (r != 0) return r;

			r = FlxUtils.CompareArray(ExcludeAll, d.ExcludeAll);
			if (r != 0) return r;

			return 0;
		}
		#endregion

		#region Polimorphism
		public override bool Equals(object? obj)
		{
			return CompareTo(obj) == 0;
		}

		/// <summary>
		/// Seeds the hash with the length and folds in each element times 31, without overflow
		/// checks. Null and an empty array both hash to 0.
		/// </summary>
		protected static int GetSPPRounds(double[]? a)
		{
			if (a == null) return 0;
			int Result = a.Length;
			foreach (double d in a) Result = unchecked(Result * 31 + d.GetHashCode());
			return Result;
		}

		public override int GetHashCode()
		{
			return HashCombiner.ExtractIconEx(InsertSql.GetHashCode(), GetSPPRounds(BannerStyle), GetSPPRounds(ExcludeAll));
		}
		#endregion

		#region Writing
		/// <summary>
		/// The number is assigned first because ErrorMessage4 needs it. Subclass entries go inside
		/// the dictionary bracket, and NameStartsWith runs only after the dictionary is closed by
		/// AddFieldLayout.
		/// </summary>
		public void TestMonOnly(SecondChrome evaluatorEx, PopType lex, bool greaterThan)
		{
			ParseInt(lex);
			BodyExpr.ErrorMessage4(lex, evaluatorEx, QueueNotFound);
			NLogApiMerger.GetTokenSecret(evaluatorEx);
			NLogApiMerger.SetEnd(evaluatorEx, TPdfToken.FunctionTypeName, InsertSql);
			if (BannerStyle != null) NLogApiMerger.Intercept(evaluatorEx, TPdfToken.DomainName, PdfConvert.ArrayToString(BannerStyle, true));
			if (ExcludeAll != null) NLogApiMerger.Intercept(evaluatorEx, TPdfToken.RangeName, PdfConvert.ArrayToString(ExcludeAll, true));
			ShortDateTest(evaluatorEx, lex, greaterThan);
			NLogApiMerger.AddFieldLayout(evaluatorEx);

			NameStartsWith(evaluatorEx, lex, greaterThan);
			BodyExpr.SetUnchecked(evaluatorEx);
		}
		#endregion


		/// <summary>
		/// By default nothing follows the dictionary; Quoted overrides this to emit its sample
		/// bytes.
		/// </summary>
		protected virtual void NameStartsWith(SecondChrome evaluatorEx, PopType lex, bool unchecked64)
		{

		}
		/// <summary>
		/// Asks lex for a number only once, so every later reference uses the same number.
		/// </summary>
		internal void ParseInt(PopType lex)
		{
			if(QueueNotFound == 0) QueueNotFound = lex.TestFunctions();
		}
	}

	/// <summary>
	/// Function of type 2 holding the start colour (TypeMapCache), the end colour (Parentheses) and
	/// the exponent (ConsumerKeyBox).
	/// </summary>
	internal class QSimCNOT : MouseHover
	{
		#region Tables
		private readonly double[] TypeMapCache;
		private readonly double[] Parentheses;
		private readonly double ConsumerKeyBox;
		#endregion

		#region Constructors
		internal QSimCNOT(double[] domain, double[] range, double[] c0, double[] c1, double nValue)
			: base(2, domain, range)
		{
			TypeMapCache = c0;
			Parentheses = c1;
			ConsumerKeyBox = nValue;
		}
		#endregion

		#region IComparable Members
		public override int CompareTo(object? obj)
		{
			// A nonzero result from the base covers a different type, domain or range; only ties
			// reach the C0, C1 and N checks.
			int r = base.CompareTo(obj);
			if (r != 0) return r;
			
			QSimCNOT? crt = obj as QSimCNOT;

			r = FlxUtils.CompareArray(TypeMapCache, crt!.TypeMapCache);
			if (r != 0) return r;

			r = FlxUtils.CompareArray(Parentheses, crt.Parentheses);
			if (r != 0) return r;

			r = ConsumerKeyBox.CompareTo(crt.ConsumerKeyBox);			
			return r;
		}
		#endregion

		#region Polimorphism
		public override int GetHashCode()
		{
			return HashCombiner.Substitute5(InsertSql, GetSPPRounds(BannerStyle), GetSPPRounds(ExcludeAll), GetSPPRounds(TypeMapCache), GetSPPRounds(Parentheses), ConsumerKeyBox.GetHashCode());
		}

		/// <summary>
		/// Writes C0, C1 and N as PDF arrays and a number.
		/// </summary>
		protected override void ShortDateTest(SecondChrome basicEx, PopType lex, bool unchecked64)
		{
			NLogApiMerger.Intercept(basicEx, TPdfToken.C0Name, PdfConvert.ArrayToString(TypeMapCache, true));
			NLogApiMerger.Intercept(basicEx, TPdfToken.C1Name, PdfConvert.ArrayToString(Parentheses, true));
			NLogApiMerger.Intercept(basicEx, TPdfToken.NName, PdfConvert.DoubleToString(ConsumerKeyBox));
		}
		#endregion


	}
	/// <summary>
	/// Function of type 0 holding 8-bit colour samples (ShardRouter) together with an encoded copy
	/// of them (TopPadding).
	/// </summary>
	internal class Quoted : MouseHover
	{
		#region Tables
		private readonly byte[] ShardRouter;
		private readonly byte[] TopPadding;

		private readonly int VALUETYPE;
		private readonly int[] MdSpecialName;
		#endregion

		#region Constructors
		internal Quoted(double[] domain, double[] range, byte[] c0, int bitsPerComp, int[] size)
			:base(0, domain, range)
		{
			this.ShardRouter = c0;
			// The encoded copy is made eagerly in the constructor, even though it may never be
			// written.
			this.TopPadding = SecondChrome.AddTypeDefs(c0);
			this.VALUETYPE = bitsPerComp;
			this.MdSpecialName = size;
		}
		#endregion

		#region IComparable Members
		public override int CompareTo(object? obj)
		{
			int r = base.CompareTo(obj);
			if (r != 0) return r;
			
			Quoted? sfst = obj as Quoted;

			r = FlxUtils.CompareArray(ShardRouter, sfst!.ShardRouter);
			if (r != 0) return r;

			r = FlxUtils.CompareArray(MdSpecialName, sfst.MdSpecialName);
			if (r != 0) return r;

			r = VALUETYPE.CompareTo(sfst.VALUETYPE);
			return r;
		}
		#endregion

		#region Polimorphism
		public override int GetHashCode()
		{
			// Hashes only the sample count, not the bytes. This stays consistent with CompareTo,
			// since equal arrays have equal lengths.
			return HashCombiner.CompareTypeTo(InsertSql.GetHashCode(),GetSPPRounds(BannerStyle), GetSPPRounds(ExcludeAll), ShardRouter.Length, VALUETYPE.GetHashCode());
		}
		#endregion

		private byte[] VisitField(bool canInferType)
		{
			// Picks the bytes that are actually written, so the Length entry and the stream always
			// describe the same array.
			if (StartWebHost(canInferType)) return TopPadding;
			return ShardRouter;
		}

		private bool StartWebHost(bool conciseNumbers)
		{
			// The encoded form is used only when it saves more than 30 bytes. For example, 100 raw
			// bytes against 60 encoded gives 100 > 90, so it is used. Against 75 encoded, 100 >
			// 105 is false, so the raw bytes are kept.
			return conciseNumbers && ShardRouter.Length > TopPadding.Length + 30;
		}

		#region Writing
		protected override void ShortDateTest(SecondChrome ex, PopType lex, bool unchecked64)
		{
			NLogApiMerger.Intercept(ex, TPdfToken.LengthName, VisitField(unchecked64).Length.ToString(System.Globalization.CultureInfo.InvariantCulture)); //Even though length is also on the dict as token, we need it here because we are encoding the string.
			// This extra call happens only in the encoded case, under the same test that chose the
			// bytes.
			if (StartWebHost(unchecked64)) GuidUtil.ReadMapping(ex);
            NLogApiMerger.Intercept(ex, TPdfToken.SizeName, PdfConvert.IntArrayToString(MdSpecialName, true));
            // BitsPerSample is the value the function was built with.
            NLogApiMerger.SetEnd(ex, TPdfToken.BitsPerSampleName, VALUETYPE);
		}

		#endregion
		/// <summary>
		/// Writes the selected bytes after the dictionary, between GuidUtil.GetTokenName and
		/// GuidUtil.GetLambda.
		/// </summary>
		protected override void NameStartsWith(SecondChrome ex, PopType lex, bool unchecked64)
		{
			GuidUtil.GetTokenName(ex);
			ex.TryGetBySecond(VisitField(unchecked64));
			GuidUtil.GetLambda(ex);
		}
	}

	/// <summary>
	/// Gradient pattern: an axial shading when ByValueDict is the default value, otherwise a radial
	/// shading centred on NiCompiler.
	/// </summary>
	internal class DestItem : LookupGroup, IComparable
	{
		/// <summary>
		/// Chooses ShadingType 2 or 3 and which Coords are written.
		/// </summary>
		readonly IntLiteral ByValueDict;
		/// <summary>
		/// True writes DeviceGray and uses only the R channel of every colour.
		/// </summary>
		readonly bool Prepare;
		[Borrower]
		readonly MouseHover LoopWhile;
		/// <summary>
		/// Shading rectangle. It is drawn by OnTokenChanged and bounds the radial radius.
		/// </summary>
		readonly TUIRectangle? ContainsAll;
		/// <summary>
		/// Rectangle whose Left, Top, Right and Bottom become the axial Coords.
		/// </summary>
		readonly TUIRectangle? SourceSpan;
		readonly TPointF NiCompiler;
		/// <summary>
		/// Written verbatim as the pattern Matrix.
		/// </summary>
		readonly string Photos;


		public DestItem(int shapingType, IntLiteral shaderType, bool gray, TUIColorBlend screenColors, TUIRectangle colorShading, TPointF commitPoint, TUIRectangle screenShading, string functionString, List<MouseHover> regList, KayakRegistry hostFactory)
			: base(shapingType, TPdfToken.GradientPrefix)
		{
			this.ByValueDict = shaderType;
			this.Prepare = gray;

			// regList must already be sorted by MouseHover.CompareTo, because ToEditSpan
			// binary-searches and inserts into it.
			LoopWhile = ToEditSpan(screenColors, regList, hostFactory, Prepare);

			this.NiCompiler = commitPoint;
			this.ContainsAll = colorShading;
			this.SourceSpan = screenShading;
			Photos = functionString;
		}

		private MouseHover ToEditSpan(TUIColorBlend colorStops, List<MouseHover> anchorRegistry, KayakRegistry registryNew, bool gray)
		{
			MouseHover newEntry = GetCommitPoint(colorStops, anchorRegistry, gray);

			// A null comparer makes BinarySearch use MouseHover.CompareTo.
			int i = anchorRegistry.BinarySearch(0, anchorRegistry.Count, newEntry, null);
			if (i < 0)
			{
				// ~i is the insertion point that keeps the list sorted.
				anchorRegistry.Insert(~i, newEntry);
			}
			else
			{
				// Reuses the stored instance, so equal functions share one object and one object
				// number.
				newEntry = anchorRegistry[i];
			}

			if (registryNew != null)
			{
				// The chosen function is passed on whether it is new or reused.
				registryNew.DistinctBy(newEntry);
			}

			return newEntry;
		}

		private MouseHover GetCommitPoint(TUIColorBlend colorStops, List<MouseHover> anchorRegistry, bool gray)
		{
			// Sorting changes the caller's blend in place; every later index into colorStops
			// relies on ascending positions.
			colorStops.SortAscending();

			// One stop gives a constant function, with C0 and C1 both set to that colour.
			if (colorStops.Count == 1) return new QSimCNOT(new double[] { 0, 1 }, null, RemoveChain(colorStops, 0, gray), RemoveChain(colorStops, 0, gray), 1);
			// C0 is the later stop and C1 the earlier one, so the function runs from the last stop
			// to the first.
			if (colorStops.Count == 2) return new QSimCNOT(new double[] { 0, 1 }, null, RemoveChain(colorStops, 1, gray), RemoveChain(colorStops, 0, gray), 1);
			// Evenly spaced stops fit one sampled table with one 8-bit sample per stop. Range has
			// 2 entries for gray or 6 for RGB.
			if (SetQueue(colorStops)) return new Quoted(new double[] { 0, 1 }, gray ? new double[] { 0, 1 } : new double[] { 0, 1, 0, 1, 0, 1 }, FromAssemblies(colorStops, gray), 8, new int[] { colorStops.Count });

			// Uneven stops are split into one QSimCNOT per gap, with bounds and a 0/1 pair per
			// segment.
			return new POSTAttribute(new double[] { 0, 1 }, null, OnInvertCase(colorStops, anchorRegistry, gray), ProcessRecord(colorStops), ProcessLogin(colorStops));
		}

		/// <summary>
		/// Builds count-1 segments, each going from stop i to stop i-1, stored in reverse. With 4
		/// stops, i=1 fills slot 2 and i=3 fills slot 0. Each segment is registered like a
		/// top-level function.
		/// </summary>
		private static MouseHover[] OnInvertCase(TUIColorBlend colorStops, List<MouseHover> anchorRegistry, bool gray)
		{
			int l = colorStops.Count - 1;
			MouseHover[] hf = new MouseHover[l];

			for (int i = 1; i <= l; i++)
			{
				MouseHover newEntry = new QSimCNOT(new double[] { 0, 1 }, null, RemoveChain(colorStops, i, gray), RemoveChain(colorStops, i - 1, gray), 1);
				int pos = anchorRegistry.BinarySearch(0, anchorRegistry.Count, newEntry, null);
				if (pos < 0)
				{
					anchorRegistry.Insert(~pos, newEntry);
				}
				else
				{
					newEntry = anchorRegistry[pos];
				}
				hf[l - i] = newEntry;
			}
			return hf;
		}

		/// <summary>
		/// Inner positions become mirrored bounds, in ascending order. For positions 0, 0.2, 0.7
		/// and 1: i=2 gives bounds[0]=0.3 and i=1 gives bounds[1]=0.8. The last stop is skipped
		/// too.
		/// </summary>
		private static double[] ProcessRecord(TUIColorBlend colorStops)
		{
			double[] bounds = new double[colorStops.Count - 2];
			for (int i = colorStops.Count - 2; i > 0; i--) //Color 0 is discarded.
			{
				bounds[bounds.Length - i] = 1 - colorStops[i].Position;
			}

			return bounds;
		}

		/// <summary>
		/// One 0/1 pair per segment; 4 stops give [0 1 0 1 0 1].
		/// </summary>
		private double[] ProcessLogin(TUIColorBlend colorStops)
		{
			int n = colorStops.Count - 1;
			double[] range = new double[2 * n];
			for (int i = 1; i < range.Length; i += 2)
			{
				range[i] = 1;
			}
			return range;
		}

		/// <summary>
		/// True when every gap matches the first gap within 0.0005. For example, 0, 0.5, 1 passes,
		/// while 0, 0.2, 1 fails.
		/// </summary>
		private static bool SetQueue(TUIColorBlend si)
		{
			int n = si.Count;
			if (n <= 2) return true;

			double dif1 = si[1].Position - si[0].Position;
			for (int i = 2; i < n; i++)
			{
				double dif2 = si[i].Position - si[i - 1].Position;
				if (!ReplaceText(dif1, dif2)) return false;
			}
			return true;

		}
		/// <summary>
		/// Stops are packed in reverse order, matching the mirrored direction of the other
		/// functions. Gray packs 1 byte per stop and RGB packs 3.
		/// </summary>
		private static byte[] FromAssemblies(TUIColorBlend uv, bool gray)
		{
			int count = uv.Count;
			int colorComps = gray ? 1 : 3;
			byte[] c = new byte[count * colorComps];
			int k = 0;
			for (int i = 0; i < count; i++)
			{
				TUIColor cl = uv[count - i - 1].Color;
				c[k] = cl.R;
				k++;
				if (!gray)
				{
					c[k] = cl.G;
					k++;
					c[k] = cl.B;
					k++;
				}
			}
			return c;
		}

		/// <summary>
		/// Scales each 0..255 channel to 0..1; for example, R=51 gives 0.2.
		/// </summary>
		private static double[]? RemoveChain(TUIColorBlend cs, int n, bool gray)
		{
			TUIColor color = cs[n].Color;

			if (gray)
			{
				return new double[] { color.R / (double)255 };
			}

			return new double[] { color.R / (double)255, color.G / (double)255, color.B / (double)255 };
		}

		private static bool ReplaceText(double d1, double d2)
		{
			return Math.Abs(d1 - d2) < 0.0005;
		}

		#region Writing
		/// <summary>
		/// Selects this pattern as the fill colour, naming it as GradientPrefix followed by
		/// NoAction.
		/// </summary>
		public void ToUInt32LE(SecondChrome ex)
		{
			HtmlOptions.AddUnwrapper(ex, TPdfTokens.GetString(TPdfToken.PatternName) + " " + TPdfTokens.GetString(TPdfToken.Commandcs) + " " + TPdfTokens.GetString(TPdfToken.GradientPrefix) + NoAction.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " +
			  TPdfTokens.GetString(TPdfToken.Commandscn));
		}

		/// <summary>
		/// Sets the pattern as the colour, then fills ContainsAll as a rectangle. DoMaxima supplies
		/// the matching resource entry.
		/// </summary>
		internal QueryScript OnTokenChanged()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(TPdfTokens.GetString(TPdfToken.PatternName));
			sb.Append(' ');
			sb.Append(TPdfTokens.GetString(TPdfToken.Commandcs));
			sb.Append(' ');
			sb.Append(TPdfTokens.GetString(TPdfToken.GradientPrefix));
			sb.Append(Convert.ToString(NoAction, System.Globalization.CultureInfo.InvariantCulture));
			sb.Append(' ');
			sb.Append(TPdfTokens.GetString(TPdfToken.Commandscn));
			sb.Append(' ');
			sb.Append(PdfConvert.RectSizeToString(ContainsAll!, false));
			sb.Append(' ');
			sb.Append(TPdfTokens.GetString(TPdfToken.CommandRectangle));
			sb.Append(' ');
			sb.Append(TPdfTokens.GetString(TPdfToken.CommandFillPath));
			return new QueryScript(sb.ToString(), DoMaxima);
		}

		private string DoMaxima(SecondChrome wbex, PopType seb)
		{
			// Assigns the pattern's object number the first time the resource is needed, so
			// AssertPoint later writes under that same number.
			if (OpenCurlyBrace <= 0) OpenCurlyBrace = seb.TestFunctions();
			return TPdfTokens.GetString(TPdfToken.PatternName) + TPdfTokens.GetString(TPdfToken.StartDictionary) + TPdfTokens.GetString(TPdfToken.GradientPrefix) + Convert.ToString(NoAction, System.Globalization.CultureInfo.InvariantCulture) + " " +
				 BodyExpr.NameContains(OpenCurlyBrace) + TPdfTokens.GetString(TPdfToken.EndDictionary) ;
		}

		/// <summary>
		/// Writes the shading pattern.
		/// </summary>
		public void AssertPoint(SecondChrome wbex, PopType seb)
		{
			BodyExpr.ErrorMessage4(seb, wbex, OpenCurlyBrace);

			NLogApiMerger.GetTokenSecret(wbex);
			NLogApiMerger.HandleCreated(wbex, TPdfToken.TypeName, TPdfToken.PatternName);
			// PatternType 2 marks a shading pattern; the shading itself is written inline by
			// TransformFor.
			NLogApiMerger.Intercept(wbex, TPdfToken.PatternTypeName, "2");
			NLogApiMerger.Intercept(wbex, TPdfToken.MatrixName, Photos);
			
			TransformFor( wbex, seb);

			NLogApiMerger.AddFieldLayout(wbex);
			BodyExpr.SetUnchecked(wbex);
		}

		/// <summary>
		/// Axial coordinates taken from SourceSpan as [Left Top Right Bottom].
		/// </summary>
		private string MapType()
		{
			StringBuilder sb =new StringBuilder();
			sb.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
			sb.Append(PdfConvert.CoordToString(this.SourceSpan!.Left));
			sb.Append(' ');
			sb.Append(PdfConvert.CoordToString(this.SourceSpan.Top));
			sb.Append(' ');
			sb.Append(PdfConvert.CoordToString(this.SourceSpan.Right));
			sb.Append(' ');
			sb.Append(PdfConvert.CoordToString(this.SourceSpan.Bottom));
			sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
			return sb.ToString();
		}

		/// <summary>
		/// Radial circles share the NiCompiler centre: the start radius is 0 and the end radius is
		/// the distance to the rectangle corner farthest from the centre.
		/// </summary>
		private string DumpApiDocs()
		{
			StringBuilder? sb = new StringBuilder();

			double ax = NiCompiler.X;
			double ay = NiCompiler.Y;

			TPointF bRadius=ContainsAll!.Location;
			// Each axis takes the farther edge. For rectangle X 0..100, Y 0..50 with centre
			// (30,10), the corner is (100,50), so r2 = sqrt(70²+40²) ≈ 80.62.
			if (Math.Abs(NiCompiler.X - ContainsAll.X) < Math.Abs(NiCompiler.X - ContainsAll.Right))
				bRadius.X = ContainsAll.Right;

			if (Math.Abs(NiCompiler.Y - ContainsAll.Y) < Math.Abs(NiCompiler.Y - ContainsAll.Bottom))
				bRadius.Y = ContainsAll.Bottom;

			double r1 = 0;
			double r2 = Math.Sqrt(Math.Pow(bRadius.X - NiCompiler.X, 2) + Math.Pow(bRadius.Y - NiCompiler.Y, 2));
			sb.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
			sb.Append(PdfConvert.CoordToString(ax));
			sb.Append(' ');
			sb.Append(PdfConvert.CoordToString(ay));
			sb.Append(' ');
			sb.Append(PdfConvert.CoordToString(r1));
			sb.Append(' ');
			sb.Append(PdfConvert.CoordToString(ax));
			sb.Append(' ');
			sb.Append(PdfConvert.CoordToString(ay));
			sb.Append(' ');
			sb.Append(PdfConvert.CoordToString(r2));
			sb.Append(' ');
			sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
			return sb.ToString();
		}
		#endregion

		private void TransformFor(SecondChrome wbex, PopType seb)
		{
			HtmlOptions.AddUnwrapper(wbex, TPdfTokens.GetString(TPdfToken.ShadingName));

			NLogApiMerger.GetTokenSecret(wbex);
			// The default shader type gives an axial shading (2); any other value gives a radial
			// one (3).
			if (ByValueDict == default(IntLiteral))
			{
				NLogApiMerger.Intercept(wbex, TPdfToken.ShadingTypeName, "2");
			}
			else
			{
				NLogApiMerger.Intercept(wbex, TPdfToken.ShadingTypeName, "3");
			}

			if (this.Prepare)
			{
				NLogApiMerger.HandleCreated(wbex, TPdfToken.ColorSpaceName, TPdfToken.DeviceGrayName);
			}
			else
			{
				NLogApiMerger.HandleCreated(wbex, TPdfToken.ColorSpaceName, TPdfToken.DeviceRGBName);
			}

			// Extends the colours past both ends, so the area beyond the coordinates takes the
			// first or last colour.
			NLogApiMerger.Intercept(wbex, TPdfToken.ExtendName, TPdfTokens.GetString(TPdfToken.OpenArray) + "true true" + TPdfTokens.GetString(TPdfToken.CloseArray));


			if (ByValueDict == default(IntLiteral))
			{
				NLogApiMerger.Intercept(wbex, TPdfToken.CoordsName, MapType());
			}
			else
			{
				NLogApiMerger.Intercept(wbex, TPdfToken.CoordsName, DumpApiDocs());
			}

			// Makes sure the function has a number before it is referenced here; its own object is
			// written separately through TestMonOnly.
			LoopWhile.ParseInt(seb);
			NLogApiMerger.Intercept(wbex, TPdfToken.FunctionName, BodyExpr.NameContains(LoopWhile.QueueNotFound));
			NLogApiMerger.AddFieldLayout(wbex);
		}

		#region IComparable Members

		public int CompareTo(object? obj)
		{
			DestItem? p = obj as DestItem;
			// Non-DestItem objects sort after this one, the opposite of MouseHover.CompareTo.
			if (p == null) return -1;

			int r = ((int)ByValueDict).CompareTo((int)p.ByValueDict);
			if (r != 0) return r;

			r = Prepare.CompareTo(p.Prepare);
			if (r != 0) return r;

			r = FetchHostKey(ContainsAll!, p.ContainsAll!);
			if (r != 0) return r;

			r = FetchHostKey(SourceSpan!, p.SourceSpan!);
			if (r != 0) return r;


			// The centre point takes part in ordering only for this shader type.
			if (ByValueDict == IntLiteral.CommentRegex)
			{
				r = NiCompiler.X.CompareTo(p.NiCompiler.X);
				if (r != 0) return r;

				r = NiCompiler.Y.CompareTo(p.NiCompiler.Y);
				if (r != 0) return r;
			}

			r = LoopWhile.CompareTo(p.LoopWhile);
			if (r != 0) return r;

			r = string.Compare(this.Photos, p.Photos, StringComparison.Ordinal);
			if (r != 0) return r;

			return 0;
		}

		/// <summary>
		/// Orders rectangles lexicographically by Left, Top, Right, then Bottom.
		/// </summary>
		private static int FetchHostKey(TUIRectangle r1, TUIRectangle r2)
		{
			int r = r1.Left.CompareTo(r2.Left);
			if (r != 0) return r;

			r = r1.Top.CompareTo(r2.Top);
			if (r != 0) return r;

			r = r1.Right.CompareTo(r2.Right);
			if (r != 0) return r;

			r = r1.Bottom.CompareTo(r2.Bottom);
			if (r != 0) return r;

			return 0;
		}

		#endregion
	}
}
