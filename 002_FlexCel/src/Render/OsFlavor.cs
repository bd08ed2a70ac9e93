/*
 * Builds SVG-style fill definitions (linear and radial gradients, image patterns and hatch
 * patterns) from brushes and returns an id string for each. Each builder fills a PdbFile with a
 * root tag and its child tags, then passes it to IsRegexSegment. IsRegexSegment reuses the id of
 * an equal definition already stored, or appends the new one. The dictionary and the list are kept
 * in step, so id n names the list entry at index n-1, which the indexer reads back. Ids combine
 * the constructor's prefix, the word fill and the 1-based number.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Render
{
	internal class OsFlavor
	{
		/// <summary>
		/// Prefix put in front of every id; a null constructor argument is stored as an empty
		/// string.
		/// </summary>
		private readonly string KeepConnection;
		/// <summary>
		/// Maps each stored definition to its 1-based id, so an equal definition asked for again
		/// gets the same id instead of a new entry.
		/// </summary>
		private readonly Dictionary<PdbFile, int> PtReserved = new Dictionary<PdbFile, int>();
		private readonly List<PdbFile> SourceLevel = new List<PdbFile>();
		
		internal OsFlavor(string ItemChanged)
		{
			if (ItemChanged == null)
				KeepConnection = "";
			else
				KeepConnection = ItemChanged;
		}

		/// <summary>
		/// Number of distinct definitions stored, which is also the highest id handed out so far.
		/// </summary>
		public int IsLastPage
		{
			get
			{
				return SourceLevel.Count;
			}
		}

		/// <summary>
		/// On a miss it appends the definition and records the new list count as its id, so the
		/// first gets 1 and the second 2. An equal repeat gets its old id back without growing the
		/// list.
		/// </summary>
		private string IsRegexSegment(PdbFile IsCancel)
		{
			int existingId;
			if (PtReserved.TryGetValue(IsCancel, out existingId))
				return AssertGlobal(existingId);

			SourceLevel.Add(IsCancel);
			PtReserved[IsCancel] = SourceLevel.Count;

			return AssertGlobal(SourceLevel.Count);
		}

		/// <summary>
		/// Builds one stop tag per blend entry, with offset, colour, and an opacity equal to alpha
		/// divided by 255. With IDontWork set, entry k goes to slot Count-1-k and position p
		/// becomes 1-p, so stops still rise. For positions 0, 0.4 and 1, the slots get 0, 0.6 and
		/// 1.
		/// </summary>
		private static QiskitDriver[] RefreshHandler(TUIColorBlend SecretKey, bool IDontWork)
		{
			QiskitDriver[] IsBaseAttr = new QiskitDriver[SecretKey.Count];
			for (int NotationType = 0; NotationType < IsBaseAttr.Length; NotationType++)
			{
				int IntValues = IDontWork ? IsBaseAttr.Length - NotationType - 1 : NotationType;
				IsBaseAttr[IntValues] = new QiskitDriver();
				IsBaseAttr[IntValues].TileSize = "stop";
				IsBaseAttr[IntValues].NextPos = new TSVGFillAttribute[3];
				double AwaitData = IDontWork ? 1 - SecretKey[NotationType].Position : SecretKey[NotationType].Position;
				IsBaseAttr[IntValues].NextPos[0] = new TSVGFillAttribute(ProxyData.AwaitData, AwaitData);
				IsBaseAttr[IntValues].NextPos[1] = new TSVGFillAttribute(ProxyData.RefValue, SecretKey[NotationType].Color);
				IsBaseAttr[IntValues].NextPos[2] = new TSVGFillAttribute(ProxyData.SeatsInfo, SecretKey[NotationType].Color.A/255.0);
			}

			return IsBaseAttr;
		}

		/// <summary>
		/// Returns false only for exactly 1, 0, 0, 1, 0, 0, the identity transform, so callers can
		/// skip the transform attribute. The array needs at least six elements or the indexing
		/// throws.
		/// </summary>
		private static bool ReadCache(double[] PackageVersion)
		{
			return !(
				(PackageVersion[0] == 1 && PackageVersion[1] == 0 && PackageVersion[2] == 0
				&& PackageVersion[3] == 1 && PackageVersion[4] == 0 && PackageVersion[5] == 0));
		}

		/// <summary>
		/// Writes the elements space-separated inside matrix(...), each formatted by
		/// SampleWcf2.SyncDown; six elements give matrix(a b c d e f).
		/// </summary>
		private static string TestRgbPercent(double[] ShouldIgnore)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("matrix(");
			for (int i = 0; i < ShouldIgnore.Length; i++)
			{
				if (i > 0) sb.Append(' ');
				sb.Append(SampleWcf2.SyncDown(ShouldIgnore[i]));
			}

			sb.Append(')');
			return sb.ToString();
		}


		/// <summary>
		/// The gradient runs horizontally from the left to the right edge at the vertical middle of
		/// the rectangle. With an identity transform it gets no transform attribute.
		/// </summary>
		internal string ToFloat64(TUILinearGradientBrush IsFooBarred)
		{
			PdbFile IsBase;

			IsBase = new PdbFile();
			IsBase.SyncingUp = new QiskitDriver();
			IsBase.SyncingUp.TileSize = "linearGradient";
			// A sixth slot exists only for a non-identity transform, so the five fixed attributes
			// below take slots 0 to 4 in both cases.
			if (ReadCache(IsFooBarred.TransformElements))
			{
				IsBase.SyncingUp.NextPos = new TSVGFillAttribute[6];
				IsBase.SyncingUp.NextPos[5] = new TSVGFillAttribute(ProxyData.ParseButton, TestRgbPercent(IsFooBarred.TransformElements));
			}
			else
			{
				IsBase.SyncingUp.NextPos = new TSVGFillAttribute[5];
			}

			// Both y attributes use the vertical midpoint; Top 10 and Bottom 30 give 20.
			double NoRows = (IsFooBarred.Rectangle.Top + IsFooBarred.Rectangle.Bottom) / 2;
			IsBase.SyncingUp.NextPos[0] = new TSVGFillAttribute(ProxyData.Isrestrict, IsFooBarred.Rectangle.Left);
			IsBase.SyncingUp.NextPos[1] = new TSVGFillAttribute(ProxyData.InternalName, NoRows);
			IsBase.SyncingUp.NextPos[2] = new TSVGFillAttribute(ProxyData.IsInChar, IsFooBarred.Rectangle.Right);
			IsBase.SyncingUp.NextPos[3] = new TSVGFillAttribute(ProxyData.TargetUri, NoRows);
			IsBase.SyncingUp.NextPos[4] = new TSVGFillAttribute(ProxyData.SpinInHigh, "userSpaceOnUse");

			// Passing false keeps the blend's positions and order unreversed.
			IsBase.ApproveOnSetup = RefreshHandler(IsFooBarred.InterpolationColors, false);

			return IsRegexSegment(IsBase);
		}

		/// <summary>
		/// Four slots are always written, plus a fifth for the transform when one exists. Stops are reversed
		/// because the blend runs from the edge inward while a radial gradient runs from the centre
		/// outward.
		/// </summary>
		internal string TestDistinct(TUIPathGradientBrush NavigateToData)
		{
			PdbFile IsBase;
			IsBase = new PdbFile();
			IsBase.SyncingUp = new QiskitDriver();
			IsBase.SyncingUp.TileSize = "radialGradient";
			if (ReadCache(NavigateToData.TransformElements))
			{
				IsBase.SyncingUp.NextPos = new TSVGFillAttribute[5];
				IsBase.SyncingUp.NextPos[4] = new TSVGFillAttribute(ProxyData.ParseButton, TestRgbPercent(NavigateToData.TransformElements));
			}
			else
			{
				IsBase.SyncingUp.NextPos = new TSVGFillAttribute[4];
			}

			IsBase.SyncingUp.NextPos[0] = new TSVGFillAttribute(ProxyData.SpinInHigh, "userSpaceOnUse");
			IsBase.SyncingUp.NextPos[1] = new TSVGFillAttribute(ProxyData.TrackedCommits, NavigateToData.CenterPoint.X);
			IsBase.SyncingUp.NextPos[2] = new TSVGFillAttribute(ProxyData.Idxtype, NavigateToData.CenterPoint.Y);
			// The radius reaches the rectangle corner farthest from the centre point, so the
			// circle contains the whole rectangle.
			double PrecedesRepeatLen = OnClick(NavigateToData);
			IsBase.SyncingUp.NextPos[3] = new TSVGFillAttribute(ProxyData.WriteEvents, PrecedesRepeatLen);

			IsBase.ApproveOnSetup = RefreshHandler(NavigateToData.InterpolationColors, true);

			return IsRegexSegment(IsBase);
		}

		/// <summary>
		/// Adds half the width and half the height to the centre point's distance from the
		/// rectangle's middle on each axis, then takes the hypotenuse. For a 100 by 50 rectangle at
		/// 0,0 with centre point 20,25, the middle is 50,25. The legs are 80 and 25, so the result
		/// is about 83.8, the distance to the corners at x 100.
		/// </summary>
		private static double OnClick(TUIPathGradientBrush MoveLayerDown)
		{
			TUIRectangle Rect = MoveLayerDown.Rectangle;

			TPointF Center = new TPointF(Rect.X + Rect.Width / 2, Rect.Y + Rect.Height / 2);
			double NewPeptide =  Rect.Width / 2 + Math.Abs(Center.X - MoveLayerDown.CenterPoint.X);
			double DataItem =  Rect.Height / 2 + Math.Abs(Center.Y - MoveLayerDown.CenterPoint.Y);

			return Math.Sqrt(Math.Pow(NewPeptide, 2) + Math.Pow(DataItem, 2));
		}

		/// <summary>
		/// Builds a pattern whose tile is the image's size from 0,0, holding one child that draws
		/// the image over the same area.
		/// </summary>
		internal string AddOptional(TUITextureBrush TypeRequested)
		{
			PdbFile IsBase;
			IsBase = new PdbFile();
			IsBase.SyncingUp = new QiskitDriver();
			IsBase.SyncingUp.TileSize = "pattern";
			// As with the gradients, the transform takes the last slot only when it is not the
			// identity, here under a different attribute key.
			if (ReadCache(TypeRequested.TransformElements))
			{
				IsBase.SyncingUp.NextPos = new TSVGFillAttribute[6];
				IsBase.SyncingUp.NextPos[5] = new TSVGFillAttribute(ProxyData.ExcludeDays, TestRgbPercent(TypeRequested.TransformElements));
			}
			else
			{
				IsBase.SyncingUp.NextPos = new TSVGFillAttribute[5];
			}

			IsBase.SyncingUp.NextPos[0] = new TSVGFillAttribute(ProxyData.TableIndex, 0d);
			IsBase.SyncingUp.NextPos[1] = new TSVGFillAttribute(ProxyData.MimeType, 0d);
			IsBase.SyncingUp.NextPos[2] = new TSVGFillAttribute(ProxyData.CommandOffset, TypeRequested.Image.Width);
			IsBase.SyncingUp.NextPos[3] = new TSVGFillAttribute(ProxyData.Addend, TypeRequested.Image.Height);
			IsBase.SyncingUp.NextPos[4] = new TSVGFillAttribute(ProxyData.TextProperty, "userSpaceOnUse");

			IsBase.ApproveOnSetup = new QiskitDriver[1];
			IsBase.ApproveOnSetup[0] = new QiskitDriver();
			// The child gets its tag and attributes only when this call returns a string, which
			// becomes its fifth attribute.
			string IsRef = SampleWcf2.MatchTags(false, TypeRequested.Image, null, -1, false);
			if (IsRef != null)
			{
				IsBase.ApproveOnSetup[0].TileSize = "image";
				IsBase.ApproveOnSetup[0].NextPos = new TSVGFillAttribute[5];
				IsBase.ApproveOnSetup[0].NextPos[0] = new TSVGFillAttribute(ProxyData.TableIndex, 0d);
				IsBase.ApproveOnSetup[0].NextPos[1] = new TSVGFillAttribute(ProxyData.MimeType, 0d);
				IsBase.ApproveOnSetup[0].NextPos[2] = new TSVGFillAttribute(ProxyData.CommandOffset, TypeRequested.Image.Width);
				IsBase.ApproveOnSetup[0].NextPos[3] = new TSVGFillAttribute(ProxyData.Addend, TypeRequested.Image.Height);
				IsBase.ApproveOnSetup[0].NextPos[4] = new TSVGFillAttribute(ProxyData.StaticMethods, IsRef);
			}

			return IsRegexSegment(IsBase);
		}


		/// <summary>
		/// The first child from Logical1 is the background square. Its first four attributes, the
		/// position and size written by Shorthands, are copied into slots 1 to 4, so the pattern
		/// tile matches that square.
		/// </summary>
		internal string GetTypeInfo(TUIHatchBrush ItemsAdded)
		{
			PdbFile IsBase;

			IsBase = new PdbFile();
			IsBase.SyncingUp = new QiskitDriver();
			IsBase.SyncingUp.TileSize = "pattern";
			IsBase.ApproveOnSetup = Logical1(ItemsAdded.HatchStyle, ItemsAdded.ForegroundColor, ItemsAdded.BackgroundColor);

			IsBase.SyncingUp.NextPos = new TSVGFillAttribute[5];

			IsBase.SyncingUp.NextPos[0] = new TSVGFillAttribute(ProxyData.TextProperty, "userSpaceOnUse");
			// Relies on Shorthands writing position and size into slots 0 to 3; reordering them
			// there changes the pattern's tile.
			QiskitDriver IsRef = IsBase.ApproveOnSetup[0];
			for (int i = 0; i < 4; i++)
				IsBase.SyncingUp.NextPos[1 + i] = IsRef.NextPos[i];

			return IsRegexSegment(IsBase);
		}

		private static void AsDictionary(List<QiskitDriver> SpriteImage, TUIColor IsParams, TUIRectangle StockCount)
		{
			QiskitDriver tag = Shorthands(IsParams, StockCount);
			SpriteImage.Add(tag);

		}

		/// <summary>
		/// Rect tag with position, size, colour and an opacity of alpha divided by 255.
		/// </summary>
		private static QiskitDriver Shorthands(TUIColor PresetValues, TUIRectangle AbsolutePath)
		{
			QiskitDriver tag = new QiskitDriver();
			tag.TileSize = "rect";
			tag.NextPos = new TSVGFillAttribute[6];
			tag.NextPos[0] = new TSVGFillAttribute(ProxyData.TableIndex, AbsolutePath.X);
			tag.NextPos[1] = new TSVGFillAttribute(ProxyData.MimeType, AbsolutePath.Y);
			tag.NextPos[2] = new TSVGFillAttribute(ProxyData.CommandOffset, AbsolutePath.Width);
			tag.NextPos[3] = new TSVGFillAttribute(ProxyData.Addend, AbsolutePath.Height);
			tag.NextPos[4] = new TSVGFillAttribute(ProxyData.LinkRegex, PresetValues);
			tag.NextPos[5] = new TSVGFillAttribute(ProxyData.KeyRole, PresetValues.A / 255.0);
			return tag;
		}

		private static void GetEndOfRun(List<QiskitDriver> RecurMismatch, TUIColor FullyTrusted, double Flatten, double CurrentPath, double KeepFileOpen, double Studio, double CaseToken)
		{
			QiskitDriver tag = SetOut(FullyTrusted, Flatten, CurrentPath, KeepFileOpen, Studio, CaseToken);
			RecurMismatch.Add(tag);
		}

		/// <summary>
		/// Line tag: the four coordinates come first, then the stroke width, colour and opacity,
		/// unlike the parameter order.
		/// </summary>
		private static QiskitDriver SetOut(TUIColor Install, double ShowEmailIndex, double Unloaded, double ObjectCount, double OpenImpl, double ReadOnlyProxy)
		{
			QiskitDriver tag = new QiskitDriver();
			tag.TileSize = "line";
			tag.NextPos = new TSVGFillAttribute[7];
			tag.NextPos[0] = new TSVGFillAttribute(ProxyData.Isrestrict, Unloaded);
			tag.NextPos[1] = new TSVGFillAttribute(ProxyData.InternalName, ObjectCount);
			tag.NextPos[2] = new TSVGFillAttribute(ProxyData.IsInChar, OpenImpl);
			tag.NextPos[3] = new TSVGFillAttribute(ProxyData.TargetUri, ReadOnlyProxy);
			tag.NextPos[4] = new TSVGFillAttribute(ProxyData.PARTIAL, ShowEmailIndex);
			tag.NextPos[5] = new TSVGFillAttribute(ProxyData.LastFileName, Install);
			tag.NextPos[6] = new TSVGFillAttribute(ProxyData.Inequality, Install.A / 255.0);
			return tag;
		}

		/// <summary>
		/// Turns the hatch commands into foreground-coloured shapes scaled by 0.8 and flipped
		/// vertically against the matrix size. Then it puts a background-coloured square of side
		/// MatrixSize*0.8 in front of them. Actions other than Rectangle and Line add nothing.
		/// </summary>
		private static QiskitDriver[] Logical1(TUIHatchStyle AppInfo, TUIColor IsRejected, TUIColor MsgTypeId)
		{
			List<QiskitDriver> eletagsadd = new List<QiskitDriver>();

			TUIHatchDef hatch = TUIHatchFactory.GetHatch(AppInfo);
			double MatrixRatio = 0.8;
			double MatrixSizeLDVersion = hatch.MatrixSize * MatrixRatio;

			for (int i = 0; i < hatch.Command.Length; i++)
			{
				TUIHatchCommand cmd = hatch.Command[i];
				switch (cmd.Action)
				{
					case TUIHatchAction.Rectangle:
						// Y is measured from the matrix bottom: MatrixSize 8, Y 1 and Height 2
						// give (8-1-2)*0.8 = 4.
						AsDictionary(eletagsadd, IsRejected, new TUIRectangle(cmd.Rect.X * MatrixRatio, (hatch.MatrixSize - cmd.Rect.Y - cmd.Rect.Height) * MatrixRatio,
							cmd.Rect.Width * MatrixRatio, cmd.Rect.Height * MatrixRatio));
						break;

					case TUIHatchAction.Line:
						// The command rectangle carries both line ends: Left and Top give one
						// point, Width and Height the other. Each y is flipped as MatrixSize minus
						// the value, and every value, line width included, is scaled by 0.8.
						GetEndOfRun(eletagsadd, IsRejected, cmd.LineWidth * MatrixRatio, cmd.Rect.Left * MatrixRatio, (hatch.MatrixSize - cmd.Rect.Top) * MatrixRatio,
							cmd.Rect.Width * MatrixRatio, (hatch.MatrixSize - cmd.Rect.Height) * MatrixRatio);

						break;
				}
			}

			// Inserted at index 0 after the loop, so the background is listed before, and painted
			// beneath, the hatch shapes, and GetTypeInfo finds it first.
			eletagsadd.Insert(0, Shorthands(MsgTypeId, new TUIRectangle(0, 0, MatrixSizeLDVersion, MatrixSizeLDVersion)));
			return eletagsadd.ToArray();
		}


		/// <summary>
		/// Pads the number to at least two digits: 3 gives fill03, 123 gives fill123.
		/// </summary>
		internal string AssertGlobal(int Fragment)
		{
			return KeepConnection + "fill" + Fragment.ToString("00");
		}

		/// <summary>
		/// Zero-based, so the definition with id n is at this[n-1].
		/// </summary>
		public PdbFile this[int HasCoordinates]
		{
			get
			{
				return SourceLevel[HasCoordinates];
			}
		}
	}
}
