/*
 * Builds a PDF gradient pattern from a color blend, a bounding rectangle, an optional center point
 * and a matrix string. The constructor turns the blend into a color function and shares it through
 * a sorted list, so equal functions are reused. GetBlobName writes the pattern object with its
 * shading dictionary inline, and UnionWith picks axial or radial coordinates from the kind value.
 * IDString and AddSubClassMap produce content-stream text that selects this pattern.
 * PatternResource supplies the resource entry and assigns the object number the first time it is
 * called. CompareTo orders patterns so that duplicates can be detected.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Pdf
{
	internal class FetchResponse : MethodDefSig, IComparable
	{
		private readonly ColorFixture IsTestClass;
		private readonly ResourceLoader PackTriangle;
		private readonly TUIRectangle PermCoverage;
		private readonly TUIRectangle AssignToken;
		private readonly TPointF SiteName;
		private readonly string MaxHeightField;

		/// <summary>
		/// The function is built here, before any writing, so PackTriangle always refers to the
		/// shared instance taken from ActiveArgument.
		/// </summary>
		public FetchResponse(int IsIdentity, ColorFixture ModifierType, TUIColorBlend HmacProvider, TUIRectangle RotateZoom, TPointF TagName, TUIRectangle IncludeMdc, string MarkerBrush, List<ResourceLoader> ActiveArgument, UIntConstant JumpList)
			: base(IsIdentity, TPdfToken.GradientPrefix)
		{
			IsTestClass = ModifierType;
			PackTriangle = AddArrayToSelf(HmacProvider, ActiveArgument, JumpList);
			SiteName = TagName;
			AssignToken = RotateZoom;
			PermCoverage = IncludeMdc;
			MaxHeightField = MarkerBrush;
		}
		
		/// <summary>
		/// Picks the function form from the color count and spacing. One color gives a flat
		/// function. Two colors give a single function from color 1 to color 0. Evenly spaced stops
		/// give a sampled table. Any other spacing gives a stitched set of per-segment functions.
		/// Colors are taken in reverse order throughout because positions are later mapped as 1 -
		/// Position.
		/// </summary>
		private ResourceLoader SetRVA(TUIColorBlend CoreOutput, List<ResourceLoader> TypeOfToken)
		{
			if (CoreOutput.Count == 1) 
			{
				// Both endpoints use the same color, so the result is solid; channels are scaled
				// from 0..255 to 0..1.
				ResourceLoader Result = new WindowActions(new double[]{0, 1.0}, null, new double[]{
				             CoreOutput[0].Color.R/255.0,
				             CoreOutput[0].Color.G/255.0,
				             CoreOutput[0].Color.B/255.0}, new double[]{
				             CoreOutput[0].Color.R/255.0,
				             CoreOutput[0].Color.G/255.0,
				             CoreOutput[0].Color.B/255.0},
				                                        1);
				return Result;
			}
			if (CoreOutput.Count==2)
			{
				ResourceLoader Result = new WindowActions(new double[]{0, 1.0}, null, new double[]{
				             CoreOutput[1].Color.R/255.0,
				             CoreOutput[1].Color.G/255.0,
				             CoreOutput[1].Color.B/255.0}, new double[]{
				             CoreOutput[0].Color.R/255.0,
				             CoreOutput[0].Color.G/255.0,
				             CoreOutput[0].Color.B/255.0},
				                                        1);
				return Result;
			}

			if (AsLine(CoreOutput))
			{
				// A sampled table with 8 bits per channel and one sample per color. The domain is
				// 0..1 and three 0..1 ranges are given, one each for R, G and B.
				return new CorSymVarFlag(new double[]{0, 1.0}, new double[] {0,1.0, 0,1.0, 0,1.0},
				                       WriteToTargets(CoreOutput), 8, new int[]{CoreOutput.Count});
			}

			// A stitched function built from per-segment functions, inner bounds and encode pairs.
			return new Channel(new double[]{0, 1.0}, null, ImportTypeBase(CoreOutput, TypeOfToken),
			                        GetWindowTitle(CoreOutput), ParseFontStyle(CoreOutput));
		}

		private ResourceLoader AddArrayToSelf(TUIColorBlend SerializerType, List<ResourceLoader> PreField, UIntConstant UpdatedTime)
		{
			ResourceLoader Result = SetRVA(SerializerType,PreField);

			// BinarySearch needs PreField to stay sorted; inserting at ~iP keeps that order. An
			// equal function already in the list is returned instead of the new one, so patterns
			// share it.
			int iP = PreField.BinarySearch(Result);
			if (iP<0) PreField.Insert(~iP, Result);
			else
				Result = PreField[iP];

			if (UpdatedTime!=null) UpdatedTime.InvokeCancel(Result);
			return Result;
		}
		
		private static bool AsLine(TUIColorBlend JobFactory)
		{			
			// Returns true when every gap between consecutive stop positions matches the first gap
			// within 0.0005, and always when there are two colors or fewer. For example, 0, 0.5, 1
			// passes, while 0, 0.3, 1 fails.
			var Colors = JobFactory.Count;
			if (Colors<=2) return true;

			var Delta = JobFactory[1].Position-JobFactory[0].Position;
			for(var I=2; I<Colors; I++)
			{
				var Posi = JobFactory[I].Position-JobFactory[I-1].Position;
				if (!DeltaEqualsDelta(Delta, Posi))
					return false;
			}

			return true;
		}
		
		/// <summary>
		/// Packs three bytes (R, G, B) per color, walking from the last color to the first to match
		/// the reversed position mapping.
		/// </summary>
		private static byte[] WriteToTargets(TUIColorBlend AllTargets)
		{
			var Colors=AllTargets.Count;
			var Result = new byte[Colors*3];
			var J = 0;
			for(var I=0; I<Colors; I++)
			{
				var c = AllTargets[Colors-1-I].Color;
				Result[J]=c.R;
				J++;
				Result[J]=c.G;
				J++;
				Result[J]=c.B;
				J++;
			}
			return Result;
		}

		private static double[] GetWindowTitle(TUIColorBlend LineItems)
		{
			// Inner bounds for the stitched function, excluding the first and last stops. For
			// example, positions 0, 0.25, 0.6, 1 give I=2, so Result[0]=1-0.6=0.4, then I=1, so
			// Result[1]=1-0.25=0.75; the bounds come out ascending.
			var Result = new double[LineItems.Count-2];
			for (var I=LineItems.Count-2; I>0;I--)
				Result[Result.Length-I]=1-LineItems[I].Position;
			return Result;
		}

		private double[] ParseFontStyle(TUIColorBlend Candidates)
		{
			var Colors = Candidates.Count-1;
			// The encode array repeats the pair 0 1 once per segment. For example, 3 colors give 2
			// segments, so the array is [0 1 0 1].
			var Result = new double [2*Colors];
			for (var I=1; I<Result.Length; I+=2)
				Result[I]=1;

			return Result;
		}
		
		private static ResourceLoader[] ImportTypeBase(TUIColorBlend CanWrite, List<ResourceLoader> OpenFileImpl)
		{
			var Colors = CanWrite.Count-1;
			var Result = new ResourceLoader[Colors];
			for (var I = 1; I<=Colors; I++)
			{
				ResourceLoader Sf = new WindowActions(new double[]{0, 1.0}, null,
				                                      new double[]{CanWrite[I].Color.R/255.0, CanWrite[I].Color.G/255.0, CanWrite[I].Color.B/255.0}, 
				                                      new double[]{CanWrite[I-1].Color.R/255.0, CanWrite[I-1].Color.G/255.0, CanWrite[I-1].Color.B/255.0}, 1);
				
				var iP = OpenFileImpl.BinarySearch(Sf);
				if (iP<0) OpenFileImpl.Insert(~iP, Sf);
				else
					Sf = OpenFileImpl[iP];
				
				Result[Colors-I]=Sf;
			}			
			
			return Result;
		}

		private static bool DeltaEqualsDelta(double A0, double Ai)
		{
			const double CtMargin = 0.0005;
			return Math.Abs(A0-Ai)< CtMargin;
		}

		private string VerifyAccess()
		{
			// Writes the axial coordinates as an array of the coverage rectangle's Left, Top,
			// Right and Bottom.
			var R = new StringBuilder();
			R.Append(FnMode.IsModule(TPdfToken.OpenArray));
			R.Append(ValueParser.RecoverJobs(PermCoverage.Left));
			R.Append(" ");
			R.Append(ValueParser.RecoverJobs(PermCoverage.Top));
			R.Append(" ");
			R.Append(ValueParser.RecoverJobs(PermCoverage.Right));
			R.Append(" ");
			R.Append(ValueParser.RecoverJobs(PermCoverage.Bottom));
			R.Append(FnMode.IsModule(TPdfToken.CloseArray));

			return R.ToString();
		}

		private string RunXap()
		{
			var R = new StringBuilder();

			var Cx = SiteName.X;
			var Cy = SiteName.Y;

			// Starting from the rectangle's location, each coordinate is moved to the opposite
			// edge when the center lies nearer the near edge, so L ends up at the farthest corner.
			// For example, with a rectangle 0..100 by 0..50 and center (30,10), L becomes (100,50)
			// and R0 = sqrt(70²+40²) ≈ 80.6. The gradient therefore reaches every corner of the
			// rectangle.
			TPointF L = AssignToken.Location;
			if (Math.Abs(SiteName.X-AssignToken.X)<Math.Abs(SiteName.X-AssignToken.Right)) L.X = (AssignToken.Right);
			if (Math.Abs(SiteName.Y-AssignToken.Y)<Math.Abs(SiteName.Y-AssignToken.Bottom)) L.Y = (AssignToken.Bottom);
			
			var R0 = Math.Sqrt(Math.Pow(L.X-SiteName.X, 2) + Math.Pow(L.Y-SiteName.Y, 2));

			// Radial coordinates give the same center twice: an inner circle of radius 0 and an
			// outer circle of radius R0.
			R.Append(FnMode.IsModule(TPdfToken.OpenArray));
			R.Append(ValueParser.RecoverJobs(Cx));
			R.Append(" ");
			R.Append(ValueParser.RecoverJobs(Cy));
			R.Append(" ");
			R.Append(ValueParser.RecoverJobs(0d));
			R.Append(" ");		
			R.Append(ValueParser.RecoverJobs(Cx));
			R.Append(" ");
			R.Append(ValueParser.RecoverJobs(Cy));
			R.Append(" ");		
			R.Append(ValueParser.RecoverJobs(R0));
			R.Append(" ");		
				
			R.Append(FnMode.IsModule(TPdfToken.CloseArray));

			return R.ToString();
		}

		private void UnionWith(TraceTarget WriteSymbols, StringsFixture Counter7)
		{
			// Writes the Shading key and an inline dictionary. Kind value 0 selects shading type 2
			// with rectangle coordinates; any other value selects type 3 with circle coordinates.
			BaseObject.InfoFormat(WriteSymbols, FnMode.IsModule(TPdfToken.ShadingName));
			
			TypeNameList.AnalyzeLambda(WriteSymbols);

			if ((int)IsTestClass == 0)
				TypeNameList.HandleInvite(WriteSymbols, TPdfToken.ShadingTypeName, "2");
			else
				TypeNameList.HandleInvite(WriteSymbols, TPdfToken.ShadingTypeName, "3");
			TypeNameList.RemoveMapFor(WriteSymbols, TPdfToken.ColorSpaceName, TPdfToken.DeviceRGBName);
			// Both Extend flags are true, so the end colors continue past the start and end of the
			// gradient.
			TypeNameList.HandleInvite(WriteSymbols, TPdfToken.ExtendName, FnMode.IsModule(TPdfToken.OpenArray) + "true " + "true" + FnMode.IsModule(TPdfToken.CloseArray));
			if ((int)IsTestClass == 0)
				TypeNameList.HandleInvite(WriteSymbols, TPdfToken.CoordsName, VerifyAccess());
			else
				TypeNameList.HandleInvite(WriteSymbols, TPdfToken.CoordsName, RunXap());
			
			// The function is processed before the Function entry is written, and that entry then
			// refers to the function through its NameSpace.
			PackTriangle.ReadTextFrom(Counter7);
			TypeNameList.HandleInvite(WriteSymbols, TPdfToken.FunctionName, KeyMapping.LookupAll(PackTriangle.NameSpace));
			TypeNameList.AddType(WriteSymbols);
		}
		
		public void GetBlobName(TraceTarget Filename, StringsFixture NewImageWidth)
		{
			// Starts the pattern object under Filter2. The pattern dictionary holds Type,
			// PatternType 2 and Matrix, then the shading dictionary nested inside it.
			KeyMapping.OnCodeChanged(NewImageWidth, Filename, Filter2);
			TypeNameList.AnalyzeLambda(Filename);

			TypeNameList.RemoveMapFor(Filename, TPdfToken.TypeName, TPdfToken.PatternName);
			TypeNameList.HandleInvite(Filename, TPdfToken.PatternTypeName, "2");
			TypeNameList.HandleInvite(Filename, TPdfToken.MatrixName, MaxHeightField);
			UnionWith(Filename, NewImageWidth);
			TypeNameList.AddType(Filename);

			KeyMapping.GetDialogUrl(Filename);
		}

		public void IDString(TraceTarget Int64Property)
		{
			// Emits content-stream text that selects the Pattern color space and then this pattern
			// by its prefixed name.
			BaseObject.InfoFormat(Int64Property, FnMode.IsModule(TPdfToken.PatternName) + " " +
			                   FnMode.IsModule(TPdfToken.Commandcs) + " " +
			                   FnMode.IsModule(TPdfToken.GradientPrefix) + StringTable.ToString(CultureInfo.InvariantCulture)  + " " +
			                   FnMode.IsModule(TPdfToken.Commandscn));
		}

		/// <summary>
		/// Builds the same pattern selection as IDString, then fills AssignToken as a rectangle.
		/// The result is paired with PatternResource so that the caller can also obtain the
		/// resource entry.
		/// </summary>
		internal CurvesDialog AddSubClassMap()
		{
			var Sf = new StringBuilder();
			Sf.Append(FnMode.IsModule(TPdfToken.PatternName));
			Sf.Append(" ");
			Sf.Append(FnMode.IsModule(TPdfToken.Commandcs));
			Sf.Append(" ");
			Sf.Append(FnMode.IsModule(TPdfToken.GradientPrefix));
			Sf.Append(Convert.ToString(StringTable, CultureInfo.InvariantCulture));
			Sf.Append(" ");
			Sf.Append(FnMode.IsModule(TPdfToken.Commandscn));
			Sf.Append(" ");
			Sf.Append(ValueParser.DoSquare(AssignToken, false));
			Sf.Append(" ");
			Sf.Append(FnMode.IsModule(TPdfToken.CommandRectangle));
			Sf.Append(" ");
			Sf.Append(FnMode.IsModule(TPdfToken.CommandFillPath));

			return new CurvesDialog(Sf.ToString(), PatternResource);
		}

		private string PatternResource(TraceTarget ElementNames, StringsFixture MapValue)
		{
			// The object number is assigned only once, on the first call; later calls and
			// GetBlobName reuse it.
			if (Filter2 <= 0)
				Filter2 = MapValue.TestQtz259();
			return FnMode.IsModule(TPdfToken.PatternName) + FnMode.IsModule(TPdfToken.StartDictionary) + FnMode.IsModule(TPdfToken.GradientPrefix) + 
				Convert.ToString(StringTable, CultureInfo.InvariantCulture) + " " + KeyMapping.LookupAll(Filter2)
				+ FnMode.IsModule(TPdfToken.EndDictionary);
		}

		public int CompareTo(object Inputs)
		{
			var Sf = Inputs as FetchResponse;
			// Any object that is not a FetchResponse sorts before this one.
			if (Sf==null) return -1;

			int CComp;

			CComp = IsTestClass.CompareTo(Sf.IsTestClass);
			if (CComp!=0) return CComp;

			CComp = CompareRectangles(AssignToken , Sf.AssignToken);
			if (CComp!=0) return CComp;

			CComp = CompareRectangles(PermCoverage , Sf.PermCoverage);
			if (CComp!=0) return CComp;
				

			// The center point takes part in the comparison only for this one kind value.
			if (IsTestClass == ColorFixture.EqualityMask)
			{
				CComp = SiteName.X.CompareTo(Sf.SiteName.X);
				if (CComp!=0) return CComp;

				CComp = SiteName.Y.CompareTo(Sf.SiteName.Y);
				if (CComp!=0) return CComp;
			}

			CComp = PackTriangle.CompareTo(Sf.PackTriangle);
			if (CComp!=0) return CComp;
		
			// The matrix string is compared last and ordinally, so only an exact text match counts
			// as equal.
			CComp = string.Compare(MaxHeightField, Sf.MaxHeightField, StringComparison.Ordinal);
			if (CComp!=0) return CComp;
				
			return 0;
		}

		/// <summary>
		/// Orders rectangles by Left, then Top, then Right, then Bottom.
		/// </summary>
		private static int CompareRectangles(TUIRectangle BucketColumn, TUIRectangle IssuedUtc)
		{
			int Cd;

			Cd= BucketColumn.Left.CompareTo(IssuedUtc.Left);	
			if (Cd!=0) return Cd;

			Cd= BucketColumn.Top.CompareTo(IssuedUtc.Top);	
			if (Cd!=0) return Cd;

			Cd= BucketColumn.Right.CompareTo(IssuedUtc.Right);	
			if (Cd!=0) return Cd;

			Cd= BucketColumn.Bottom.CompareTo(IssuedUtc.Bottom);	
			if (Cd!=0) return Cd;

			return 0;
		}
	}
}
