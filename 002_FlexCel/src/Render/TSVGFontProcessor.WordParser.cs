/*
 * Turns brushes into deduplicated SVG paint definitions and gives each one an id. ToSteps,
 * GetPoints1, CheckResult and ConvertBody each build a ClusterInfoDto whose root is a
 * linearGradient, radialGradient or pattern element and whose children are stops, an image, or
 * hatch rects and lines, then pass it to PopLast. PopLast looks the value up in Effect and either
 * returns the existing id or appends it to Variable under the next number. AreaName and the
 * indexer then let a caller walk the stored definitions in first-seen order, matching the ids
 * built by InsertAfter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class WordParser
	{
		/// <summary>
		/// Maps each stored definition to its 1-based number, relying on ClusterInfoDto value
		/// equality and hashing.
		/// </summary>
		private readonly Dictionary<ClusterInfoDto, int> Effect = new Dictionary<ClusterInfoDto, int>();
		/// <summary>
		/// Definitions in the order they were first added; number N sits at index N - 1.
		/// </summary>
		private readonly List<ClusterInfoDto> Variable = new List<ClusterInfoDto>();
		private readonly string TheContainer;
		internal WordParser(string PeopleCustom)
		{
			if (PeopleCustom == null) TheContainer = "";
			else TheContainer = PeopleCustom;
		}

		public int AreaName
		{
			get { return Variable.Count; }
		}

		/// <summary>
		/// Returns the id for a definition, registering it first if no equal one exists. With an
		/// empty prefix, the first definition gets "fill01" and any later equal one reuses that id.
		/// </summary>
		private string PopLast(ClusterInfoDto HashAlgorithm)
		{
			int Index;
			if (Effect.TryGetValue(HashAlgorithm, out Index)) return InsertAfter(Index);

			Variable.Add(HashAlgorithm);
			Effect[HashAlgorithm] = Variable.Count;
			return InsertAfter(Variable.Count);
		}

		/// <summary>
		/// Builds one stop element per blend entry with position, color and opacity attributes.
		/// When reversed, entry i lands at index Count - 1 - i with position 1 - p, so positions 0,
		/// 0.3, 1 become stops at 0, 0.7, 1, still ascending, with the colors in reverse order.
		/// </summary>
		static GoogleClient[] VerifyMatches(TUIColorBlend SelectedText, bool CatchClauses)
		{
			GoogleClient[] Result = new GoogleClient[SelectedText.Count];
			for (int i = 0; i < Result.Length; i++)
			{
				int Index = CatchClauses ? Result.Length - i - 1 : i;
				Result[Index] = new GoogleClient();
				Result[Index].Lifted = "stop";
				Result[Index].PostRequest = new TSVGFillAttribute[3];

				double Position = CatchClauses ? 1 - SelectedText[i].Position : SelectedText[i].Position;

				Result[Index].PostRequest[0] = new TSVGFillAttribute(TFChunkReader.CommandResult, Position);
				Result[Index].PostRequest[1] = new TSVGFillAttribute(TFChunkReader.JobName, SelectedText[i].Color);
				// Alpha 0 to 255 maps to opacity 0 to 1, so A = 128 gives about 0.502.
				Result[Index].PostRequest[2] = new TSVGFillAttribute(TFChunkReader.NestedScope, SelectedText[i].Color.A / 255.0);
			}

			return Result;
		}


		/// <summary>
		/// True when the first six values differ from the identity matrix 1 0 0 1 0 0; the array
		/// needs at least six items.
		/// </summary>
		static bool CreateApp(double[] OAuthChannel)
		{
			return OAuthChannel[0] != 1 ||
				OAuthChannel[1] != 0 ||
				OAuthChannel[2] != 0 ||
				OAuthChannel[3] != 1 ||
				OAuthChannel[4] != 0 ||
				OAuthChannel[5] != 0;
		}

		/// <summary>
		/// Writes "matrix(", then every value formatted by TraceTarget.IsMustOverride and separated
		/// by single spaces, then ")".
		/// </summary>
		static string RunAsync(double[] IsRequired)
		{
			StringBuilder Result = new StringBuilder("matrix(");
			for (int i = 0; i < IsRequired.Length; i++)
			{
				if (i > 0) Result.Append(' ');
				Result.Append(TraceTarget.IsMustOverride(IsRequired[i]));
			}
			Result.Append(')');
			return Result.ToString();
		}

		/// <summary>
		/// The gradient line runs from the rectangle's left edge to its right edge at its vertical
		/// middle, so Top 10 and Bottom 30 put both ends at 20.
		/// </summary>
		internal string ToSteps(TUILinearGradientBrush EqualsKeyword)
		{
			ClusterInfoDto ResultXml = new ClusterInfoDto();
			ResultXml.ASCENDING.Lifted = "linearGradient";
			// A non-identity transform adds one matrix attribute before the units value, giving
			// six attributes instead of five.
			if (CreateApp(EqualsKeyword.TransformElements))
			{
				ResultXml.ASCENDING.PostRequest = new TSVGFillAttribute[6];
				double Middle = (EqualsKeyword.Rectangle.Top + EqualsKeyword.Rectangle.Bottom) / 2;
				ResultXml.ASCENDING.PostRequest[0] = new TSVGFillAttribute(TFChunkReader.PreIncrement, EqualsKeyword.Rectangle.Left);
				ResultXml.ASCENDING.PostRequest[1] = new TSVGFillAttribute(TFChunkReader.NoMatches, Middle);
				ResultXml.ASCENDING.PostRequest[2] = new TSVGFillAttribute(TFChunkReader.MinPosition, EqualsKeyword.Rectangle.Right);
				ResultXml.ASCENDING.PostRequest[3] = new TSVGFillAttribute(TFChunkReader.ClassPattern, Middle);
				ResultXml.ASCENDING.PostRequest[4] = new TSVGFillAttribute(TFChunkReader.MockContext, RunAsync(EqualsKeyword.TransformElements));
				ResultXml.ASCENDING.PostRequest[5] = new TSVGFillAttribute(TFChunkReader.RuntimeMode, "userSpaceOnUse");
			}
			else
			{
				ResultXml.ASCENDING.PostRequest = new TSVGFillAttribute[5];
				double Middle = (EqualsKeyword.Rectangle.Top + EqualsKeyword.Rectangle.Bottom) / 2;
				ResultXml.ASCENDING.PostRequest[0] = new TSVGFillAttribute(TFChunkReader.PreIncrement, EqualsKeyword.Rectangle.Left);
				ResultXml.ASCENDING.PostRequest[1] = new TSVGFillAttribute(TFChunkReader.NoMatches, Middle);
				ResultXml.ASCENDING.PostRequest[2] = new TSVGFillAttribute(TFChunkReader.MinPosition, EqualsKeyword.Rectangle.Right);
				ResultXml.ASCENDING.PostRequest[3] = new TSVGFillAttribute(TFChunkReader.ClassPattern, Middle);
				ResultXml.ASCENDING.PostRequest[4] = new TSVGFillAttribute(TFChunkReader.RuntimeMode, "userSpaceOnUse");
			}

			// Stops keep the blend's own order here, unlike the radial case.
			ResultXml.TrueOrFalse = VerifyMatches(EqualsKeyword.InterpolationColors, false);

			return PopLast(ResultXml);
		}

		/// <summary>
		/// The circle is centered on the brush's center point with a radius from FormatJson, and
		/// its stops are built in reverse.
		/// </summary>
		internal string GetPoints1(TUIPathGradientBrush FSNormalize)
		{
			ClusterInfoDto ResultXml = new ClusterInfoDto();
			ResultXml.ASCENDING.Lifted = "radialGradient";
			// The matrix goes in the last slot so the units, center and radius keep slots 0 to 3
			// in both branches.
			if (CreateApp(FSNormalize.TransformElements))
			{
				ResultXml.ASCENDING.PostRequest = new TSVGFillAttribute[5];
				ResultXml.ASCENDING.PostRequest[4] = new TSVGFillAttribute(TFChunkReader.MockContext, RunAsync(FSNormalize.TransformElements));
			}
			else
			{
				ResultXml.ASCENDING.PostRequest = new TSVGFillAttribute[4];
			}

			ResultXml.ASCENDING.PostRequest[0] = new TSVGFillAttribute(TFChunkReader.RuntimeMode, "userSpaceOnUse");
			ResultXml.ASCENDING.PostRequest[1] = new TSVGFillAttribute(TFChunkReader.SignedExpiry, FSNormalize.CenterPoint.X);
			ResultXml.ASCENDING.PostRequest[2] = new TSVGFillAttribute(TFChunkReader.Variables, FSNormalize.CenterPoint.Y);
			double R = FormatJson(FSNormalize);
			ResultXml.ASCENDING.PostRequest[3] = new TSVGFillAttribute(TFChunkReader.FixedYear, R);


			ResultXml.TrueOrFalse = VerifyMatches(FSNormalize.InterpolationColors, true);

			return PopLast(ResultXml);
		}

		/// <summary>
		/// Returns the distance from the center point to the farthest corner of the rectangle, so
		/// the circle covers the whole rectangle. For a 100 by 50 rectangle at the origin with
		/// center (70, 25), Rx is 50 + 20 = 70 and Ry is 25, giving about 74.3.
		/// </summary>
		private static double FormatJson(TUIPathGradientBrush ObjectsToParse)
		{
			TUIRectangle Rect = ObjectsToParse.Rectangle;
			TPointF Middle = new TPointF(Rect.X + Rect.Width / 2, Rect.Y + Rect.Height / 2);
			double Rx = Rect.Width / 2 + Math.Abs(Middle.X - ObjectsToParse.CenterPoint.X);
			double Ry = Rect.Height / 2 + Math.Abs(Middle.Y - ObjectsToParse.CenterPoint.Y);
			return Math.Sqrt(Math.Pow(Rx, 2) + Math.Pow(Ry, 2));
		}

		/// <summary>
		/// Makes a tile the size of the image, placed at 0, 0, that holds one image child of the
		/// same size.
		/// </summary>
		internal string CheckResult(TUITextureBrush GameObject)
		{
			ClusterInfoDto ResultXml = new ClusterInfoDto();
			ResultXml.ASCENDING.Lifted = "pattern";
			if (CreateApp(GameObject.TransformElements))
			{
				ResultXml.ASCENDING.PostRequest = new TSVGFillAttribute[6];
				// The transform uses a different attribute key here than in the gradients.
				ResultXml.ASCENDING.PostRequest[5] = new TSVGFillAttribute(TFChunkReader.VerFEBuild, RunAsync(GameObject.TransformElements));
			}
			else
			{
				ResultXml.ASCENDING.PostRequest = new TSVGFillAttribute[5];
			}

			ResultXml.ASCENDING.PostRequest[0] = new TSVGFillAttribute(TFChunkReader.EnvVarKey, 0.0);
			ResultXml.ASCENDING.PostRequest[1] = new TSVGFillAttribute(TFChunkReader.LastFrameSize, 0.0);
			ResultXml.ASCENDING.PostRequest[2] = new TSVGFillAttribute(TFChunkReader.YySindex, GameObject.Image.Width);
			ResultXml.ASCENDING.PostRequest[3] = new TSVGFillAttribute(TFChunkReader.Minfos, GameObject.Image.Height);
			ResultXml.ASCENDING.PostRequest[4] = new TSVGFillAttribute(TFChunkReader.Insert, "userSpaceOnUse");

			ResultXml.TrueOrFalse = new GoogleClient[1];
			ResultXml.TrueOrFalse[0] = new GoogleClient();


			// When this returns null, the single child stays a default value with no element name
			// and no attributes.
			string IdPrefix = TraceTarget.PartialReset(false, GameObject.Image, null, -1, false);
			if (IdPrefix != null)
			{
				ResultXml.TrueOrFalse[0].Lifted = "image";
				ResultXml.TrueOrFalse[0].PostRequest = new TSVGFillAttribute[5];
				ResultXml.TrueOrFalse[0].PostRequest[0] = new TSVGFillAttribute(TFChunkReader.EnvVarKey, 0.0);
				ResultXml.TrueOrFalse[0].PostRequest[1] = new TSVGFillAttribute(TFChunkReader.LastFrameSize, 0.0);
				ResultXml.TrueOrFalse[0].PostRequest[2] = new TSVGFillAttribute(TFChunkReader.YySindex, GameObject.Image.Width);
				ResultXml.TrueOrFalse[0].PostRequest[3] = new TSVGFillAttribute(TFChunkReader.Minfos, GameObject.Image.Height);
				ResultXml.TrueOrFalse[0].PostRequest[4] = new TSVGFillAttribute(TFChunkReader.OverloadViewer, IdPrefix);
			}

			return PopLast(ResultXml);
		}

		/// <summary>
		/// The tile size is taken from the background rect that RouteInputFor puts first.
		/// </summary>
		internal string ConvertBody(TUIHatchBrush Configurates)
		{
			ClusterInfoDto ResultXml = new ClusterInfoDto();
			ResultXml.ASCENDING.Lifted = "pattern";
			ResultXml.TrueOrFalse = RouteInputFor(Configurates.HatchStyle, Configurates.ForegroundColor, Configurates.BackgroundColor);
			ResultXml.ASCENDING.PostRequest = new TSVGFillAttribute[5];
			ResultXml.ASCENDING.PostRequest[0] = new TSVGFillAttribute(TFChunkReader.Insert, "userSpaceOnUse");
			GoogleClient Rect = ResultXml.TrueOrFalse[0];
			// Slots 0 to 3 of that rect hold its x, y, width and height, which are copied into the
			// pattern's slots 1 to 4 after the units value.
			for (int i = 0; i < 4; i++)
			{
				ResultXml.ASCENDING.PostRequest[1 + i] = Rect.PostRequest[i];
			}

			return PopLast(ResultXml);
		}

		private static void TimeFind(List<GoogleClient> PreRequest, TUIColor CaseLabels, TUIRectangle IsMain)
		{
			GoogleClient M = ComputeCtor(CaseLabels, IsMain);
			PreRequest.Add(M);
		}

		/// <summary>
		/// Builds a rect with position, size, fill color and an opacity of alpha / 255.
		/// </summary>
		private static GoogleClient ComputeCtor(TUIColor IsOnce, TUIRectangle GroupType)
		{
			GoogleClient M;
			M = new GoogleClient();
			M.Lifted = "rect";
			M.PostRequest = new TSVGFillAttribute[6];
			M.PostRequest[0] = new TSVGFillAttribute(TFChunkReader.EnvVarKey, GroupType.X);
			M.PostRequest[1] = new TSVGFillAttribute(TFChunkReader.LastFrameSize, GroupType.Y);
			M.PostRequest[2] = new TSVGFillAttribute(TFChunkReader.YySindex, GroupType.Width);
			M.PostRequest[3] = new TSVGFillAttribute(TFChunkReader.Minfos, GroupType.Height);
			M.PostRequest[4] = new TSVGFillAttribute(TFChunkReader.OBJECT, IsOnce);
			M.PostRequest[5] = new TSVGFillAttribute(TFChunkReader.IsInType, IsOnce.A / 255.0);
			return M;
		}

		/// <summary>
		/// The argument order differs from the element layout: EscChar becomes the scaled line
		/// width, and the next four values become the two endpoints.
		/// </summary>
		private static void MissingMemeber(List<GoogleClient> OrderBy, TUIColor ProxyUri, double EscChar, double DataTypeId, double NamespaceName, double UsingScopes, double CommitStampEnd)
		{
			GoogleClient N = ConvertToBson(ProxyUri, EscChar, DataTypeId, NamespaceName, UsingScopes, CommitStampEnd);
			OrderBy.Add(N);
		}

		private static GoogleClient ConvertToBson(TUIColor EffectiveName, double MyChild, double TheString2, double Valuefff, double IsReusable, double IsWriteable)
		{
			GoogleClient N;
			N = new GoogleClient();
			N.Lifted = "line";
			N.PostRequest = new TSVGFillAttribute[7];
			// Endpoint coordinates take slots 0 to 3, the width slot 4, and the color with its
			// alpha / 255 opacity slots 5 and 6.
			N.PostRequest[0] = new TSVGFillAttribute(TFChunkReader.PreIncrement, TheString2);
			N.PostRequest[1] = new TSVGFillAttribute(TFChunkReader.NoMatches, Valuefff);
			N.PostRequest[2] = new TSVGFillAttribute(TFChunkReader.MinPosition, IsReusable);
			N.PostRequest[3] = new TSVGFillAttribute(TFChunkReader.ClassPattern, IsWriteable);
			N.PostRequest[4] = new TSVGFillAttribute(TFChunkReader.ButtonOk, MyChild);
			N.PostRequest[5] = new TSVGFillAttribute(TFChunkReader.CsDemo1, EffectiveName);
			N.PostRequest[6] = new TSVGFillAttribute(TFChunkReader.Reader, EffectiveName.A / 255.0);
			return N;
		}

		/// <summary>
		/// Builds the children of a hatch tile: commands drawn in the foreground color over a
		/// background rect that covers the whole tile.
		/// </summary>
		private static GoogleClient[] RouteInputFor(TUIHatchStyle KeysPerIndex, TUIColor IsInternalCall, TUIColor CurrentQueue)
		{
			List<GoogleClient> Result = new List<GoogleClient>();
			TUIHatchDef Hatch = TUIHatchFactory.GetHatch(KeysPerIndex);
			// Every coordinate is scaled by 0.8, so an 8-unit hatch matrix gives a 6.4-unit tile.
			double PenWidthScale = 0.8;
			double MatrixSize = Hatch.MatrixSize * PenWidthScale;
			for (int i = 0; i < Hatch.Command.Length; i++)
			{
				TUIHatchCommand D = Hatch.Command[i];
				switch (D.Action)
				{
					case TUIHatchAction.Rectangle:
						// Y is flipped within the matrix: for MatrixSize 8, a rect at Y 1 with
						// height 2 starts at (8 - 1 - 2) * 0.8 = 4.
						TimeFind(Result, IsInternalCall, new TUIRectangle(D.Rect.X * PenWidthScale, (Hatch.MatrixSize - D.Rect.Y - D.Rect.Height) * PenWidthScale, D.Rect.Width * PenWidthScale, D.Rect.Height * PenWidthScale));
						break;
					case TUIHatchAction.Line:
						// The rect's Width and Height fields serve as the second endpoint's x and
						// y, and both y values are flipped as MatrixSize minus the value. Actions
						// other than Rectangle and Line add nothing.
						MissingMemeber(Result, IsInternalCall, D.LineWidth * PenWidthScale, D.Rect.Left * PenWidthScale, (Hatch.MatrixSize - D.Rect.Top) * PenWidthScale, D.Rect.Width * PenWidthScale, (Hatch.MatrixSize - D.Rect.Height) * PenWidthScale);
						break;
				}

			}

			// Inserted at index 0 so it is drawn first, under the hatch strokes, and so
			// ConvertBody can read the tile size from it.
			Result.Insert(0, ComputeCtor(CurrentQueue, new TUIRectangle(0, 0, MatrixSize, MatrixSize)));
			return Result.ToArray();
		}

		/// <summary>
		/// Formats the 1-based number with at least two digits, so 7 gives "fill07" and 100 gives
		/// "fill100".
		/// </summary>
		internal string InsertAfter(int IsLiteral)
		{
			return TheContainer + "fill" + IsLiteral.ToString("00");
		}

		/// <summary>
		/// Zero-based, so the definition with id number N is this[N - 1].
		/// </summary>
		public ClusterInfoDto this[int ListItemText]
		{
			get { return Variable[ListItemText]; }
		}
	}
}
