/*
 * Measures where text would land under an affine transform without drawing anything. It wraps
 * another FileScanJob that supplies untransformed text sizes, and every shape, image and fill call
 * here is empty. MatchLdloca, and NeedsEscaping, which forwards to it, sends the four corners of
 * each text box through the current matrix and widens a running bounding box. The matrix is
 * changed by the rotate, scale and translate methods, and is saved and restored as a stack through
 * InstallService and StaticMembers, which must be called in pairs. OnWarning returns the
 * accumulated box.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.Render
{
	internal class Css3Fixture: FileScanJob
	{
		/// <summary>
		/// Canvas that answers the untransformed measurement calls and supplies NoInlining.
		/// </summary>
		private FileScanJob InnerCanvas;
		/// <summary>
		/// Union of all transformed text boxes so far; each edge holds -1 until the first text box
		/// arrives.
		/// </summary>
		private double BoundsLeft, BoundsTop, BoundsRight, BoundsBottom;
		private bool BoundsSet;

		
		#region Transformation

		#region auto generated
		/// <summary>
		/// Affine matrix laid out as [a, b, c, d, e, f]: a point (x, y) maps to (a*x + c*y + e, b*x
		/// + d*y + f); it starts as identity.
		/// </summary>
		private double[] Transform = new double[] { 1, 0, 0, 1, 0, 0 };

		/// <summary>
		/// Each entry is a clone pushed by InstallService, so later edits to Transform do not alter
		/// a saved state.
		/// </summary>
		private Stack<double[]> SavedTransforms = new Stack<double[]>();
		#endregion

		public Css3Fixture(FileScanJob Canvas)
		{
			this.InnerCanvas = Canvas;
			BoundsLeft = -1; BoundsTop = -1; BoundsRight = -1; BoundsBottom = -1;
		}

		#endregion

		#region InterceptingTextDevice members
		public TUIBrush XapFile
		{
			get { return null; }
		}
		public TUIBrush BirthYear
		{
			get { return null; }
		}

		public TUIRectangle NoInlining
		{
			get { return InnerCanvas.NoInlining; }
		}
		public int AdditionalKeys
		{
			get { return -1; }
		}
		#endregion

		public TUIPen ReadState
		{
			get { return null; }
		}

		public bool HasError
		{
			get { return false; }
		}

		public void GetBlobName(double X, double Y, double Width, double Height, string Text)
		{
			//Do not do stuff with text.
		}

		public void TestSQLite10(double X, double Y, double Width, double Height, string Text, string Link)
		{
			//Do not do stuff with text.
		}

		public void ReplyTryAgain(double X, double Y, double Width, double Height, int Mode, double Angle1, double Angle2)
		{
			//Not used.
		}

		public void ExistingEvent()
		{
			//Not used.
		}

		public void GetFileSystem()
		{
			//Not used
		}

		public void MultiQualifier(TUIPen Pen, TUIBrush Brush, TPointF[] Points)
		{
			//Do not draw.
		}

		public void ProcessEvent(TUIPen Pen, TUIBrush Brush, TPointF[] Points, TClippingStyle Clipping)
		{
			//Do not draw.
		}

		public void FromNewFormat(TUIPen Pen, TUIBrush Brush, TPointF[][] Paths, TClippingStyle Clipping)
		{
			//Do not draw.
		}

		public void ResolveFile(TUIPen Pen, TUIBrush Brush, TPointF[] Points)
		{
			//Do not draw.
		}

		public void Forward4(TUIPen Pen, TUIBrush Brush, TPointF[] Points, TClippingStyle Clipping)
		{
			//Do not draw.
		}

		public void GetMetaData(TUIPen Pen, TUIBrush Brush, double X, double Y, double Width, double Height)
		{
			//Do not draw.
		}

		public void DoEscapeTest(TUIImage Image, TUIRectangle DestRect, TUIRectangle SourceRect, long ImageFlags, int Brightness, int Contrast, int Saturation, TUIColor ColorKey, System.IO.Stream ImageData)
		{
			//Do not draw.
		}

		public void MetadataHeaps(TUIPen Pen, double X1, double Y1, double X2, double Y2)
		{
			//Do not draw.
		}

		public void TestInsertAt(TUIPen Pen, TPointF[] Points)
		{
			//Do not draw.
		}

		public void TypesEqual(TUIPen Pen, double X, double Y, double Width, double Height)
		{
			//Do not draw.
		}


		/// <summary>
		/// Records the area of one text run: the size comes from the inner canvas untransformed,
		/// the box spans from Y upward by the text height, and its corners go through Transform
		/// because a rotated box is no longer axis-aligned.
		/// </summary>
		public void MatchLdloca(FirstClass Text, TUIFont Font, TUITextDecoration Decoration, TUIBrush Brush, ref double X, double Y, bool AdvanceX, double Size, FilterItems Options)
		{
			//uses transforms, cannot use MeasureText.

			TUISize sz = InnerCanvas.KeyDown(Text, Font, Options);

			TPointF P1 = new TPointF(X, Y - sz.Height);
			TPointF P2 = new TPointF(X, Y);
			TPointF P3 = new TPointF(X + sz.Width, Y - sz.Height);
			TPointF P4 = new TPointF(X + sz.Width, Y);

			// All four corners are needed under rotation, since after a 90 degree turn any corner
			// can end up as the leftmost point.
			P1 = EnsureEditable(P1);
			P2 = EnsureEditable(P2);
			P3 = EnsureEditable(P3);
			P4 = EnsureEditable(P4);

			double nLeft = Math.Min(Math.Min(Math.Min(P1.X, P2.X), P3.X), P4.X);
			double nTop = Math.Min(Math.Min(Math.Min(P1.Y, P2.Y), P3.Y), P4.Y);
			double nRight = Math.Max(Math.Max(Math.Max(P1.X, P2.X), P3.X), P4.X);
			double nBottom = Math.Max(Math.Max(Math.Max(P1.Y, P2.Y), P3.Y), P4.Y);

			// The first box replaces the -1 placeholders rather than being merged with them;
			// otherwise a box at positive coordinates would keep -1 as its left and top.
			if (!BoundsSet)
			{
				BoundsSet = true;
				BoundsLeft = nLeft; BoundsTop = nTop; BoundsRight = nRight; BoundsBottom = nBottom;
			}
			else
			{
				if (nLeft < BoundsLeft) BoundsLeft = nLeft;
				if (nTop < BoundsTop) BoundsTop = nTop;
				if (nRight > BoundsRight) BoundsRight = nRight;
				if (nBottom > BoundsBottom) BoundsBottom = nBottom;
			}

			// Only X moves, by the unrotated width, so the next run starts after this one in local
			// coordinates.
			if (AdvanceX) X = X + sz.Width;
		}

		public double GenTypedArg(double X, TFlxReadingOrder ReadingOrder)

		{
			return X;
		}

		/// <summary>
		/// This translates to the current distance whatever was calculated under Identity transformation.
		/// </summary>
		/// <param name="sz"></param>
		/// <returns></returns>
		private TUISize ReadOver(TUISize sz)
		{
			// The size is passed through the linear part of the matrix only, so the translation
			// terms e and f are not added.
			return new TUISize(Transform[0] * sz.Width + Transform[2] * sz.Height, Transform[1] * sz.Width + Transform[3] * sz.Height);
		}

		public void NeedsEscaping(FirstClass Text, TUIFont Font, TUITextDecoration Decoration, TUIPen Pen, TUIBrush Brush, ref double X, double Y, bool AdvanceX, double Size, FilterItems Options)
		{
			MatchLdloca(Text, Font, Decoration, Brush, ref X, Y, AdvanceX, Size, Options);
		}

		public void ScanTypes(TUIBrush Brush, TUIRectangle Rect)
		{
			//cannot draw
		}

		public void Start4(TUIBrush Brush, TUIRectangle Rect, TClippingStyle Clipping)
		{
			//cannot draw
		}

		public void IsCorStepper(TUIBrush Brush, double X, double Y, double Width, double Height)
		{
			//cannot draw
		}

		public double SyncBookmarks(TUIFont Font)
		{
			return Font.FontDescent();
		}

		public double ExistsImpl(TUIFont Font)
		{
			return Font.FontLinespacing();
		}

		/// <summary>
		/// Returns the live matrix array, not a copy, so a caller writing into it changes later
		/// transforms here.
		/// </summary>
		public double[] AddIndexer()
		{
			return Transform;
		}


		/// <summary>
		/// Inner sizes are mapped through the linear part of the matrix only, so a scale of 2
		/// doubles width and height and a rotation mixes them.
		/// </summary>
		public TUISize KeyDown(FirstClass Text, TUIFont Font, FilterItems Options)
		{
			return ReadOver(InnerCanvas.LogError(Text, Font, TPointF.Empty, Options));
		}

		public TUISize LogError(FirstClass Text, TUIFont Font, TPointF Point, FilterItems Options)
		{
			return ReadOver(InnerCanvas.LogError(Text, Font, Point, Options));
		}

		public TUISize DeleteJobs(FirstClass Text, TUIFont Font, FilterItems Options)
		{
			return ReadOver(InnerCanvas.DeleteJobs(Text, Font, Options));
		}

		public void GetChunkFor()
		{
			//not needed.
		}

		public void VisitPredicate()
		{
			//not needed
		}
		#region ICanvas Members

		public void TestAll()
		{
			StaticMembers();
		}

		public void StaticMembers()
		{
			// Pop throws on an empty stack, so every restore needs an earlier InstallService.
			Transform = SavedTransforms.Pop();
		}

		#endregion

		#region IMatrix3D
		/// <summary>
		/// Rotates by -Angle about (X, Y) in local coordinates. From identity with X=10, Y=0 and
		/// Angle=90, the result is a=0, b=-1, c=1, d=0, e=10, f=10, and (10, 0) still maps to (10,
		/// 0).
		/// </summary>
		public void UnsafeError(double X, double Y, double Angle)
		{
			TranslateMatrix(X, Y);
			RotateMatrix(-Angle);
			TranslateMatrix(-X, -Y);
		}

		public void NumberCast(double X, double Y, double ScaleX, double ScaleY)
		{
			TranslateMatrix(X, Y);
			GetUsers(ScaleX,  ScaleY);
			TranslateMatrix(-X, -Y);
		}
		
		/// <summary>
		/// Scales the local axes: a and b carry the x axis and c and d the y axis, while e and f
		/// are untouched, so scaling is about the current local origin.
		/// </summary>
		public void GetUsers(double ScaleX, double ScaleY)
		{
			Transform[0] *= ScaleX; Transform[1] *= ScaleX; Transform[2] *= ScaleY; Transform[3] *= ScaleY;
		}

		/// <summary>
		/// The offset is passed through the linear part before it is added to e and f, so it moves
		/// along the current local axes.
		/// </summary>
		void TranslateMatrix(double X, double Y)
		{
			Transform[4] += X * Transform[0] + Y * Transform[2];
			Transform[5] += X * Transform[1] + Y * Transform[3];
		}

		void RotateMatrix(double Angle)
		{
			double a = Angle * Math.PI / 180;
			double c1 = Math.Cos(a);
			double s1 = Math.Sin(a);
			double tmp1;

			for (int i = 0; i < 2 ; i++)
			{
				// tmp1 holds the new value because Transform[i] is still needed to compute
				// Transform[2 + i]; i=0 updates a and c, and i=1 updates b and d.
				tmp1 = Transform[i] * c1 + Transform[2 + i] * s1;
				Transform[2 + i] = -Transform[i] * s1 + Transform[2 + i] * c1;
				Transform[i] = tmp1;
			}
		}

		#endregion

		public void InstallService()
		{
			SavedTransforms.Push((double[])Transform.Clone());
		}

		public void IsValidLambda()
		{
			InstallService();
		}

		public void GetTranslation(TUIRectangle Rect)
		{
		}

		public void TestMySql10(TUIRectangle Rect)
		{
		}

		public void SwitchMode7(int First, int Second)
		{
		}

		public void CtorNullSigner(CaretData Data, string Text)
		{
		}

		public void TryReadNull()
		{
		}

		public void PerformHome(int First, int Second)
		{
		}

		public TPointF EnsureEditable(TPointF Point)
		{
			return ReadUndefined(Point, Transform);
		}

		public TPointF ReadUndefined(TPointF Point, double[] Matrix)
		{
			return new TPointF(Matrix[0] * Point.X + Matrix[2] * Point.Y + Matrix[4],
				Matrix[1] * Point.X + Matrix[3] * Point.Y + Matrix[5]);
		}

		/// <summary>
		/// Before any text has been measured, this is the rectangle (-1, -1, -1, -1).
		/// </summary>
		internal TUIRectangle OnWarning()
		{
			return TUIRectangle.FromLTRB(BoundsLeft, BoundsTop, BoundsRight, BoundsBottom);
		}
	}
}
