/*
 * Emits a gradient pattern and its shading, either linear (ProcessRunner.Thens) or radial. The
 * constructor builds the colour function from the blend and shares it through contentDictionary,
 * so equal functions appear once. TestIsNumber and IgnoreMethods write the operators that select
 * the pattern, and IgnoreMethods also hands back GetPatternResource. RunCommandRaw writes the
 * pattern dictionary with its shading. GetPatternResource sets PtMaxPosition, and RunCommandRaw
 * passes it on.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using FlexCel.Pdf;

namespace FlexCel.Pdf
{
    internal class HttpCompleted: LogEnabler, IComparable
	{
		private readonly ProcessRunner FDistribution; // Linear, Radial.
		private readonly ResetPassword FGradient;
		private readonly TUIRectangle FBoundingBox;
		/// <summary>
		/// Rectangle whose Left, Top, Right and Bottom become the four linear Coords values.
		/// </summary>
		private readonly TUIRectangle FSpotColor;

		/// <summary>
		/// Centre of the radial gradient; used only when FDistribution is not ProcessRunner.Thens.
		/// </summary>
		private readonly TPointF FPoint;
		private readonly string FStringAngleUnits;

		public HttpCompleted(int maxHeight, ProcessRunner direction, TUIColorBlend blend,
			TUIRectangle boundingBox, TPointF point1, TUIRectangle point2, string angleUnits,
			List<ResetPassword> contentDictionary, ChainImported userData)
			: base(maxHeight, TPdfToken.GradientPrefix)
		{
			this.FDistribution = direction;
			this.FGradient = GetFunction(blend, contentDictionary, userData);
			this.FPoint = point1;
			this.FBoundingBox = boundingBox;
			this.FSpotColor = point2;
			this.FStringAngleUnits = angleUnits;
		}

		/// <summary>
		/// contentDictionary is kept sorted by inserting at ~n, and BinarySearch with a null
		/// comparer orders items through their own CompareTo. An equal function already present
		/// replaces the new one; userData is told which instance was kept.
		/// </summary>
		private ResetPassword GetFunction(TUIColorBlend blend, List<ResetPassword> contentDictionary, ChainImported userData)
		{
			ResetPassword function = BuildSampleFunction(blend, contentDictionary);
			int n = contentDictionary.BinarySearch(0, contentDictionary.Count, function, null);
			if (n < 0)
			{
				contentDictionary.Insert(~n, function);
			}
			else
			{
				function = contentDictionary[n];
			}
			if (userData != null) { userData.SetContext(function); } 
			return function;
		}

		private ResetPassword BuildSampleFunction(TUIColorBlend blend, List<ResetPassword> contentDictionary)
		{
			// One stop gives a function with that colour at both ends. Two stops put stop 1 in C0
			// and stop 0 in C1, the same reversed order used below.
			if (blend.Count == 1) return new ActionCallSpec(new double[] { 0, 1 }, null, GetComponents(blend, 0), GetComponents(blend, 0), 1);
			if (blend.Count == 2) return new ActionCallSpec(new double[] { 0, 1 }, null, GetComponents(blend, 1), GetComponents(blend, 0), 1);

			// Evenly spaced stops become one sampled function: 8 bits per value, one RGB triple
			// per stop, three 0..1 ranges. Uneven stops need one sub-function per segment. A blend
			// with no stops also lands here, since HaveFixedStep accepts any count up to 2.
			if (HaveFixedStep(blend))
			{
				return new Sentinel(new double[] { 0, 1 }, new double[] { 0, 1, 0, 1, 0, 1 },
					BuildStreamData(blend), 8, new int[] { blend.Count });
			}

			return new DtoSubObject(new double[] { 0, 1 }, null, GetSubFunctions(blend, contentDictionary), GetBlendPositions(blend), GetEncode(blend));
		}

		/// <summary>
		/// One function per pair of neighbouring stops, each shared through contentDictionary as in
		/// GetFunction. Segment i goes to slot functionCount - i, so with three stops the pair 1-2
		/// lands in slot 0 and the pair 0-1 in slot 1.
		/// </summary>
		private static ResetPassword[] GetSubFunctions(TUIColorBlend blend, List<ResetPassword> contentDictionary)
		{
			int functionCount = blend.Count - 1;
			ResetPassword[] subFunctions = new ResetPassword[functionCount];
			for (int i = 1; i <= functionCount; i++)
			{
				ResetPassword fun = new ActionCallSpec(new double[] { 0, 1 }, null, GetComponents(blend, i), GetComponents(blend, i - 1), 1);
				int n = contentDictionary.BinarySearch(0, contentDictionary.Count, fun, null);
				if (n < 0)
				{
					contentDictionary.Insert(~n, fun);
				}
				else
				{
					fun = contentDictionary[n];
				}
				subFunctions[functionCount - i] = fun;
			}
			return subFunctions;
		}

		/// <summary>
		/// Bounds are the interior stops in reverse, measured from the end: stops at 0, 0.25, 0.6
		/// and 1 give [0.4, 0.75].
		/// </summary>
		private static double[] GetBlendPositions(TUIColorBlend blend)
		{
			double[] allModules = new double[blend.Count - 2];
			for (int i = blend.Count - 2; i > 0; i--) 
				allModules[allModules.Length - i] = 1 - blend[i].Position;
			return allModules;
		}

		/// <summary>
		/// One 0 1 pair per segment, so each sub-function spans its whole input; three stops give
		/// [0 1 0 1].
		/// </summary>
		private double[] GetEncode(TUIColorBlend blend)
		{
			int functionCount = blend.Count - 1;
			double[] domains = new double[2 * functionCount];
			for (int i = 1; i < domains.Length; i += 2) domains[i] = 1;
			return domains;
		}

		/// <summary>
		/// True when every gap between stops equals the first within SameStep's 5e-4; positions 0,
		/// 0.5, 1 pass, but 0, 0.3, 1 do not.
		/// </summary>
		private static bool HaveFixedStep(TUIColorBlend blend)
		{
			int n = blend.Count;
			if (n <= 2) return true;
			double step = blend[1].Position - blend[0].Position;
			for (int i = 2; i < n; i++)
			{
				double curStep = blend[i].Position - blend[i - 1].Position;
				if (!SameStep(step, curStep)) return false;
			}

			return true;
		}

		/// <summary>
		/// Three bytes per stop in R, G, B order, last stop first, matching the reversed order of
		/// the other functions.
		/// </summary>
		private static byte[] BuildStreamData(TUIColorBlend blend)
		{
			int n = blend.Count;
			byte[] ret = new byte[n * 3];
			int j = 0;
			for (int i = 0; i < n; i++)
			{
				TUIColor c = blend[n - i - 1].Color;
				ret[j] = c.R; ++j;
				ret[j] = c.G; ++j;
				ret[j] = c.B; ++j;
			}
			return ret;
		}

		private static double[] GetComponents(TUIColorBlend blend, int pos)
		{
			TUIColor c = blend[pos].Color;
            // Channels scale from 0..255 to 0..1, so 255 becomes 1 and 51 becomes 0.2.
            return new[] { c.R / 255d, c.G / 255d, c.B / 255d };
		}

		private static bool SameStep(double first, double second)
		{
			return Math.Abs(first - second) < 5e-4;
		}

		private string GetLinearCoords()
		{
			StringBuilder ret = new StringBuilder();
			ret.Append(TPdfTokens.GetString(TPdfToken.OpenArray));

			ret.Append(TableJoin.ConfigureProxy(FSpotColor.Left));
			ret.Append(" ");
			ret.Append(TableJoin.ConfigureProxy(FSpotColor.Top));
			ret.Append(" ");

			ret.Append(TableJoin.ConfigureProxy(FSpotColor.Right));
			ret.Append(" ");
			ret.Append(TableJoin.ConfigureProxy(FSpotColor.Bottom));

			ret.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
			return ret.ToString();
		}

		/// <summary>
		/// Both circles share the centre FPoint. The inner radius is 0, and the outer reaches the
		/// box corner farthest from the centre, picked per axis. A box from (0,0) to (100,50) with
		/// centre (20,10) picks (100,50), so r = sqrt(80² + 40²) ≈ 89.44.
		/// </summary>
		private string GetRadialCoords()
		{
			StringBuilder ret = new StringBuilder();
			double x1 = FPoint.X;
			double y1 = FPoint.Y;

			TPointF pt = FBoundingBox.Location;
			if (Math.Abs(FPoint.X - FBoundingBox.X) < Math.Abs(FPoint.X - FBoundingBox.Right)) pt.X = FBoundingBox.Right;
			if (Math.Abs(FPoint.Y - FBoundingBox.Y) < Math.Abs(FPoint.Y - FBoundingBox.Bottom)) pt.Y = FBoundingBox.Bottom;

			double r = Math.Sqrt(Math.Pow(pt.X - FPoint.X, 2) + Math.Pow(pt.Y - FPoint.Y, 2));
			ret.Append(TPdfTokens.GetString(TPdfToken.OpenArray));

			ret.Append(TableJoin.ConfigureProxy(x1));
			ret.Append(" ");
			ret.Append(TableJoin.ConfigureProxy(y1));
			ret.Append(" ");
			ret.Append(TableJoin.ConfigureProxy(0d));
			ret.Append(" ");

			ret.Append(TableJoin.ConfigureProxy(x1));
			ret.Append(" ");
			ret.Append(TableJoin.ConfigureProxy(y1));
			ret.Append(" ");
			ret.Append(TableJoin.ConfigureProxy(r));
			ret.Append(" ");

			ret.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
			return ret.ToString();
		}

		private void WriteShading(ExitKind mm, Destructor rs)
		{
			Vector.GetPattern(mm, TPdfTokens.GetString(TPdfToken.ShadingName));
			JsonTextWriter.SetDeleteRoles(mm);
				// Thens gets ShadingType 2 with the four linear coordinates; any other
				// distribution gets 3 with the six radial values.
				if (FDistribution == ProcessRunner.Thens)
			JsonTextWriter.ReadLeb128(mm, TPdfToken.ShadingTypeName, "2");
			else
			JsonTextWriter.ReadLeb128(mm, TPdfToken.ShadingTypeName, "3");

				JsonTextWriter.EnableShutdown(mm, TPdfToken.ColorSpaceName, TPdfToken.DeviceRGBName);
			JsonTextWriter.ReadLeb128(mm, TPdfToken.ExtendName, TPdfTokens.GetString(TPdfToken.OpenArray) + "true true" + TPdfTokens.GetString(TPdfToken.CloseArray));

			if (FDistribution == ProcessRunner.Thens)
			 	JsonTextWriter.ReadLeb128(mm, TPdfToken.CoordsName, GetLinearCoords());
			else
			 	JsonTextWriter.ReadLeb128(mm, TPdfToken.CoordsName, GetRadialCoords());

			this.FGradient.NewNonceRow(rs);
			JsonTextWriter.ReadLeb128(mm, TPdfToken.FunctionName, RedFixture.ParsePaths(FGradient.Edges));
			JsonTextWriter.TestFindById(mm);
		}


		/// <summary>
		/// PtMaxPosition, the same value GetPatternResource fills, goes to InNamespace; the shading
		/// is written before the dictionary is closed.
		/// </summary>
		public void RunCommandRaw(ExitKind mm, Destructor rs)
		{
			RedFixture.InNamespace(rs, mm, PtMaxPosition);
			JsonTextWriter.SetDeleteRoles(mm);
			JsonTextWriter.EnableShutdown(mm, TPdfToken.TypeName, TPdfToken.PatternName);
			JsonTextWriter.ReadLeb128(mm, TPdfToken.PatternTypeName, "2");
			JsonTextWriter.ReadLeb128(mm, TPdfToken.MatrixName, FStringAngleUnits);
			this.WriteShading(mm, rs);
			JsonTextWriter.TestFindById(mm);
			RedFixture.SetToolTip(mm);
		}

		public void TestIsNumber(ExitKind mm)
		{
			Vector.GetPattern(mm, TPdfTokens.GetString(TPdfToken.PatternName) + " " +
				TPdfTokens.GetString(TPdfToken.Commandcs) + " " +
				TPdfTokens.GetString(TPdfToken.GradientPrefix) + Convert.ToString(PartitionKeys, CultureInfo.InvariantCulture) + " " +
				TPdfTokens.GetString(TPdfToken.Commandscn));
		}

		/// <summary>
		/// Returns drawing text plus a callback. The text selects the pattern, then the bounding
		/// box with the rectangle and fill-path commands. GetPatternResource supplies the matching
		/// resource entry when invoked.
		/// </summary>
		internal TransformData IgnoreMethods()
		{
			StringBuilder ret = new StringBuilder();
			ret.Append(TPdfTokens.GetString(TPdfToken.PatternName));
			ret.Append(" ");
			ret.Append(TPdfTokens.GetString(TPdfToken.Commandcs));
			ret.Append(" ");
			ret.Append(TPdfTokens.GetString(TPdfToken.GradientPrefix));
			ret.Append(Convert.ToString(PartitionKeys, CultureInfo.InvariantCulture));
			ret.Append(" ");
			ret.Append(TPdfTokens.GetString(TPdfToken.Commandscn));
			ret.Append(" ");

			ret.Append(TableJoin.CloseDocument(FBoundingBox, false));
			ret.Append(" ");
			ret.Append(TPdfTokens.GetString(TPdfToken.CommandRectangle));
			ret.Append(" ");
			ret.Append(TPdfTokens.GetString(TPdfToken.CommandFillPath));

			return new TransformData(ret.ToString(), GetPatternResource);
		}
		private string GetPatternResource(ExitKind mm, Destructor rs)
		{
			// Taken from rs only while not positive, so repeated calls reuse one value.
			if (PtMaxPosition <= 0) PtMaxPosition = rs.SetStrictMode();
			return TPdfTokens.GetString(TPdfToken.PatternName) + TPdfTokens.GetString(TPdfToken.StartDictionary) +
				TPdfTokens.GetString(TPdfToken.GradientPrefix) + Convert.ToString(PartitionKeys, CultureInfo.InvariantCulture) +
				" " + RedFixture.ParsePaths(PtMaxPosition) + TPdfTokens.GetString(TPdfToken.EndDictionary);
		}
		#region IComparable Members

		public int CompareTo(object obj)
		{
            HttpCompleted p = obj as HttpCompleted;
			// Returns -1 for null or any other type. Otherwise fields are compared in a fixed
			// order, and the angle string last, ordinally, so case matters.
			if (p == null) return -1;

			int cmp = FDistribution.CompareTo(p.FDistribution);
			if (cmp != 0) return cmp;

			cmp = CompareTo(FBoundingBox, p.FBoundingBox);
			if (cmp != 0) return cmp;

			cmp = CompareTo(FSpotColor, p.FSpotColor);
			if (cmp != 0) return cmp;

			// Centre-point coordinates are compared only for the radial kind. For ProcessRunner.Thens
			// they do not take part in ordering.
			if (FDistribution != ProcessRunner.Thens)
			{
				cmp = FPoint.X.CompareTo(p.FPoint.X);
				if (cmp != 0) return cmp;

				cmp = FPoint.Y.CompareTo(p.FPoint.Y);
				if (cmp != 0) return cmp;
			}

			cmp = FGradient.CompareTo(p.FGradient);
			if (cmp != 0) return cmp;

			cmp = string.Compare(FStringAngleUnits, p.FStringAngleUnits, StringComparison.Ordinal);
			if (cmp != 0) return cmp;

			return 0;
		}

		private static int CompareTo(TUIRectangle r1, TUIRectangle r2)
		{
			int cmp = r1.Left.CompareTo(r2.Left);
			if (cmp != 0) return cmp;
			cmp = r1.Top.CompareTo(r2.Top);
			if (cmp != 0) return cmp;
			cmp = r1.Right.CompareTo(r2.Right);
			if (cmp != 0) return cmp;
			cmp = r1.Bottom.CompareTo(r2.Bottom);
			if (cmp != 0) return cmp;
			return 0;
		}
		#endregion
	}
}
