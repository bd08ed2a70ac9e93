/*
 * Measures the area that a series of drawing calls would cover, without drawing anything. It keeps
 * its own affine matrix, which the rotate, scale and translate overrides update in place and which
 * ParseDecimal and AddToTextView push and pop. Rectangles, filled areas and text boxes are passed
 * through that matrix corner by corner and merged into the Bounds fields, and OpenText returns the
 * result. Text sizes and font metrics come from Inner. Lines, paths, polygons, images and clipping
 * add nothing to the bounds.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using FlexCel.Core;

namespace FlexCel.Render
{
	#region Tail8
	/// <summary>
	/// Measuring canvas: it receives the same calls as the PDF canvas but only accumulates extents.
	/// </summary>
	internal class NoRetry : AutoHideBox
	{
		/// <summary>
		/// Supplies text measurement, font descent and IsEditable; it is never drawn on.
		/// </summary>
		private readonly SeatQuantity Inner;

		private double BoundsLeft;
		private double BoundsTop;
		private double BoundsRight;
		private double BoundsBottom;
		/// <summary>
		/// False until the first shape, so the first extent replaces the zero bounds instead of
		/// being merged with them. Without it the origin would always be inside the result.
		/// </summary>
		private bool HasBounds;
		
		/// <summary>
		/// Matrix {a, b, c, d, e, f} maps x' = a*x + c*y + e and y' = b*x + d*y + f, as
		/// TranslateMatrix shows; it starts as the identity.
		/// </summary>
		private double[] CurrentMatrix = new double[] {1, 0, 0, 1, 0, 0};
		/// <summary>
		/// Saved copies of CurrentMatrix, one for each ParseDecimal not yet matched by
		/// AddToTextView.
		/// </summary>
		private readonly Stack<double[]> MatrixStack = new Stack<double[]>();


		public NoRetry(SeatQuantity DefaultKey)
		{
			Inner = DefaultKey;
			BoundsLeft = 0;
			BoundsRight = 0;
			BoundsTop = 0;
			BoundsBottom = 0;
			HasBounds = false;
		}

		#region Misc
		public override TUIRectangle IsEditable
		{
			get
			{
				return Inner.IsEditable;
			}
		}

		public override bool IdCodeKey
		{
			get
			{
				return false;
			}
		}

		public override void ListEvents()
		{
		}

		public override void GetInt32()
		{
		}
		#endregion

		#region Paths

		public override void GetVisualChild(TUIPen IsStartTag, TUIBrush ThreadId, TPointF[][] Fronttrack, bool[] IntendedFiles, TClippingStyle OutputFiles)
		{
		}

		public override void RelativeUrls(TUIPen Int32Value, TUIBrush QueryHost, TPointF[] CancelAdjust, TClippingStyle IdentityInsert)
		{
		}

		/// <summary>
		/// The rectangle counts even when the pen or brush is null.
		/// </summary>
		public override void IndexExists(TUIPen Statuses, TUIBrush Performers, [MemberMapBase] double BoolProperty, [MemberMapBase] double MessageVersion, [MemberMapBase] double BackingField, [MemberMapBase] double ThisParameter)
		{
			AddRectangle(new TUIRectangle(BoolProperty, MessageVersion, BackingField, ThisParameter));
		}
		#endregion

		#region Images

		public override void VerifyNotRegex(TUIImage AuthorAge, [MemberMapBase] TUIRectangle BaseUri, [MemberMapBase] TUIRectangle HasVariables, long SomeValue, int ItemsInflight, int Reviews, int IsPolymorphic, TUIColor RecentData, Stream DaysExcluded, Stream Brands)
		{
		}

		#endregion

		#region Z-Order

		public override void TestLength8(TUIPen HeaderTemplate, [MemberMapBase] double MINUTE, [MemberMapBase] double Sensors, [MemberMapBase] double EventType, [MemberMapBase] double StepExpression)
		{
		}

		public override void BuildTree(TUIPen Creator, TPointF[] SymDocuments)
		{
		}

		public override void ReadAux(TUIPen LastReading, [MemberMapBase] double IsValueType, [MemberMapBase] double SpanColor, [MemberMapBase] double ModelValidator, [MemberMapBase] double OnMissing)
		{
			AddRectangle(new TUIRectangle(IsValueType, SpanColor, ModelValidator, OnMissing));
		}

		#endregion

		#region Text

		/// <summary>
		/// Treats the y value as the baseline, so the box reaches up by the text height: x = 10, y
		/// = 50 and size 30 by 12 give corners (10, 38) to (40, 50). The size comes untransformed
		/// from Inner and is transformed afterwards in AddPoints.
		/// </summary>
		public override void NotOutputJson1(DefRangeSym PublicProperty, TUIFont InputStream, TUITextDecoration NativeType, TUIBrush TenantId, ref double Counter7, double QueueCount, bool Statements, double SASToken, Shorthand RequiresSSL)
		{
			var Size = Inner.TransformLock(PublicProperty, InputStream, RequiresSSL);
			var TopLeft = new TPointF(Counter7, QueueCount - Size.Height);
			var BottomLeft = new TPointF(Counter7, QueueCount);
			var TopRight = new TPointF(Counter7 + Size.Width, QueueCount - Size.Height);
			var BottomRight = new TPointF(Counter7 + Size.Width, QueueCount);
			AddPoints(TopLeft, BottomLeft, TopRight, BottomRight);

			if (Statements)
			{
				Counter7 += Size.Width;
			}
		}

		private void AddRectangle(TUIRectangle Rect)
		{
			var TopLeft = new TPointF(Rect.Left, Rect.Top);
			var BottomLeft = new TPointF(Rect.Left, Rect.Bottom);
			var TopRight = new TPointF(Rect.Right, Rect.Top);
			var BottomRight = new TPointF(Rect.Right, Rect.Bottom);
			AddPoints(TopLeft, BottomLeft, TopRight, BottomRight);
		}

		/// <summary>
		/// All four corners are transformed because after a rotation any of them can be the extreme
		/// one. Under a 90 degree rotation the left and top of the result come from different
		/// corners.
		/// </summary>
		private void AddPoints(TPointF P1, TPointF P2, TPointF P3, TPointF P4)
		{
			P1 = BeginRemoval(P1);
			P2 = BeginRemoval(P2);
			P3 = BeginRemoval(P3);
			P4 = BeginRemoval(P4);

			double MinX = Math.Min(Math.Min(Math.Min(P1.X, P2.X), P3.X), P4.X);
			double MinY = Math.Min(Math.Min(Math.Min(P1.Y, P2.Y), P3.Y), P4.Y);
			double MaxX = Math.Max(Math.Max(Math.Max(P1.X, P2.X), P3.X), P4.X);
			double MaxY = Math.Max(Math.Max(Math.Max(P1.Y, P2.Y), P3.Y), P4.Y);

			if (!HasBounds)
			{
				BoundsLeft = MinX;
				BoundsTop = MinY;
				BoundsRight = MaxX;
				BoundsBottom = MaxY;
				HasBounds = true; 
				return;
			}

			if (MinX < BoundsLeft) BoundsLeft = MinX;
			if (MinY < BoundsTop) BoundsTop = MinY;
			if (MaxX > BoundsRight) BoundsRight = MaxX;
			if (MaxY > BoundsBottom) BoundsBottom = MaxY;
		}
		#endregion

		#region Metrics

		public override double AddOptional(double BaseReader, TFlxReadingOrder Dockerfile)
		{
			return BaseReader;
		}

		/// <summary>
		/// Transforms the size as a vector, so the translation part of the matrix is not added to
		/// the width and height.
		/// </summary>
		private TUISize TransformSize(TUISize Size)
		{
			// Subtracting the transformed origin removes the offset: with only e = 100, (30, 12)
			// maps to (130, 12), and minus (100, 0) it gives back (30, 12).
			var Transformed = BeginRemoval(new TPointF(Size.Width, Size.Height));
			var o = BeginRemoval(TPointF.Empty);
			return new TUISize(Transformed.X - o.X, Transformed.Y - o.Y);
		}

		/// <summary>
		/// The pen is ignored, so outlined text has the same bounds as filled text.
		/// </summary>
		public override void ToTypeSystem(DefRangeSym SecondId, TUIFont DateTime3, TUITextDecoration CONFUSED, TUIPen MyString, TUIBrush IntentName, ref double RBraceToken, double ArrayRank, bool Employees, double RemovePrefix, Shorthand UnderlyingName)
		{
			NotOutputJson1(SecondId, DateTime3, CONFUSED, IntentName, ref RBraceToken, ArrayRank, Employees, RemovePrefix, UnderlyingName);
		}

		/// <summary>
		/// Counted even when the brush is null.
		/// </summary>
		public override void GetEndOfRun(TUIBrush IsFull, [MemberMapBase] TUIRectangle AutoDetect)
		{
			AddRectangle(AutoDetect);
		}

		/// <summary>
		/// The clipping style is ignored, so a clip rectangle also widens the bounds.
		/// </summary>
		public override void LoadTestModule(TUIBrush SmtpUserName, [MemberMapBase] TUIRectangle Question, TClippingStyle ProxyFormat)
		{
			AddRectangle(Question);
		}

		public override void FromObjectRaw(TUIBrush DeltaSinceLast, [MemberMapBase] double IsTryCast, [MemberMapBase] double Adapter, [MemberMapBase] double AlphaBlending, [MemberMapBase] double IntoVariable)
		{
			AddRectangle(new TUIRectangle(IsTryCast, Adapter, AlphaBlending, IntoVariable));
		}

		public override double ApplyFilter(TUIFont NextTableName)
		{
			return Inner.ApplyFilter(NextTableName);
		}

		public override double RunTask(TUIFont AddToDo)
		{
			// Uses the font's own line spacing, not Inner.
			return AddToDo.FontLinespacing();
		}
		#endregion

		#region Matrix Transformations

		/// <summary>
		/// Returns the live array and not a copy, so changes made by the caller alter the matrix.
		/// </summary>
		public override double[] AddProfile()
		{
			return CurrentMatrix;
		}

		/// <summary>
		/// Measures with an empty origin through ToFullPath, which already transforms the size
		/// once.
		/// </summary>
		public override TUISize TransformLock(DefRangeSym Requires, TUIFont FullLength, Shorthand IsAccepted)
		{
			return ToFullPath(Requires, FullLength, TPointF.Empty, IsAccepted);
		}

		public override TUISize ToFullPath(DefRangeSym IsGroupJoin, TUIFont ResizeWithGrip, TPointF ProviderHelper, Shorthand Int32Property)
		{
			return TransformSize(Inner.ToFullPath(IsGroupJoin, ResizeWithGrip, ProviderHelper, Int32Property));
		}

		public override TUISize TestInstance(DefRangeSym TestServer, TUIFont OfType, Shorthand DownloadPath)
		{
			return TransformSize(Inner.TestInstance(TestServer, OfType, DownloadPath));
		}

		public override void GetCommitPoint()
		{
		}
		
		/// <summary>
		/// Must follow a ParseDecimal; popping an empty Stack throws InvalidOperationException.
		/// </summary>
		public override void AddToTextView()
		{
			CurrentMatrix = MatrixStack.Pop();
		}

		/// <summary>
		/// Rotates around (BaseClassValue, DispatchIntent) by moving the origin there, rotating by
		/// the negated angle and moving it back.
		/// </summary>
		public override void CreateCodeWiki(double BaseClassValue, double DispatchIntent, double LeaseDuration)
		{
			TranslateMatrix(BaseClassValue, DispatchIntent);
			RotateMatrix(-LeaseDuration);
			TranslateMatrix(-BaseClassValue, -DispatchIntent);

		}

		/// <summary>
		/// Scales around a point in the same way as CreateCodeWiki rotates around one.
		/// </summary>
		public override void Inclusive(double Detector, double NoCallback, double SecretColumn, double SecurePassword)
		{
			TranslateMatrix(Detector, NoCallback);	
			Recalculate(SecretColumn, SecurePassword);
			TranslateMatrix(-Detector, -NoCallback);

		}

		/// <summary>
		/// Scales the x column by the first factor and the y column by the second, leaving the
		/// offset as it is: the identity with (2, 3) becomes {2, 0, 0, 3, 0, 0}.
		/// </summary>
		public override void Recalculate(double DisplayFlags, double IsBsonMaxKey)
		{
			CurrentMatrix[0] *= DisplayFlags;
			CurrentMatrix[1] *= DisplayFlags;

			CurrentMatrix[2] *= IsBsonMaxKey;
			CurrentMatrix[3] *= IsBsonMaxKey;
		}

		/// <summary>
		/// The offset is given in current coordinates, so it passes through the linear part: with a
		/// = 2, Dx = 5 adds 10 to e.
		/// </summary>
		private void TranslateMatrix(double Dx, double Dy)
		{
			CurrentMatrix[4] += Dx * CurrentMatrix[0] + Dy * CurrentMatrix[2];
			CurrentMatrix[5] += Dx * CurrentMatrix[1] + Dy * CurrentMatrix[3];
		}

		/// <summary>
		/// Angle in degrees. Temp keeps the new value until the old one has been used; 90 degrees
		/// turns the identity into {0, 1, -1, 0}.
		/// </summary>
		private void RotateMatrix(double Angle)
		{
			double Radians = Angle * Math.PI / 180;
			double COS = Math.Cos(Radians);
			double SIN = Math.Sin(Radians);

			for (int i = 0; i < 2; i++)
			{
				double Temp = CurrentMatrix[i] * COS + CurrentMatrix[i + 2] * SIN;
				CurrentMatrix[i + 2] = -CurrentMatrix[i] * SIN + CurrentMatrix[i + 2] * COS;
				CurrentMatrix[i] = Temp;
			}
		}

		public override void ParseDecimal()
		{
			// Cloned because the transform methods change CurrentMatrix in place, which would
			// otherwise alter the saved entry.
			MatrixStack.Push((double[])CurrentMatrix.Clone());
		}
		#endregion

		#region Clip Region
		/// <summary>
		/// Clipping does not reduce the measured bounds.
		/// </summary>
		public override void FinalCleanup([MemberMapBase] TUIRectangle Writers)
		{
		}

		public override void SearchMulti([MemberMapBase] TUIRectangle Minimum)
		{
		}

		#endregion

		#region Result

		/// <summary>
		/// Maps the point through CurrentMatrix using the inherited TestWhereBNot.
		/// </summary>
		public override TPointF BeginRemoval([MemberMapBase] TPointF SkipPhrases)
		{
			return TestWhereBNot(SkipPhrases, CurrentMatrix);
		}

		/// <summary>
		/// Union of everything added so far; it is all zeros if nothing was added.
		/// </summary>
		internal TUIRectangle OpenText()
		{
			return TUIRectangle.FromLTRB(BoundsLeft, BoundsTop, BoundsRight, BoundsBottom);
		}
		#endregion
	}
	#endregion
}
