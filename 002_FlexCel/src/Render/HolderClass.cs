using System;
using System.Drawing;
using FlexCel.Core;

#if (WPF)
using System.Windows;
using System.Windows.Media;
using System.Drawing.Imaging;
#endif


namespace FlexCel.Render
{
    class HolderClass
    {
		CommandRunner Canvas;
        public HolderClass(CommandRunner aCanvas)
        {
			Canvas = aCanvas;
        }

        public void GetHosting(TUIRectangle Rec, ClientType IconSet, int IconIndex)
        {
            switch (IconSet)
            {
                case ClientType.QuoteName:
                    DrawArrows3(Rec, IconIndex);
                    break;
                case ClientType.TotalRecived:
                    DrawArrowsGray3(Rec, IconIndex);
                    break;
                case ClientType.EndtimeField:
                    DrawFlags3(Rec, IconIndex);
                    break;
                case ClientType.StartPoint:
                    DrawTrafficLights1(Rec, IconIndex);
                    break;
                case ClientType.DownloadUrl:
                    DrawTrafficLights2(Rec, IconIndex);
                    break;
                case ClientType.MdVirtual:
                    DrawSigns3(Rec, IconIndex);
                    break;
                case ClientType.Commits:
                    DrawSymbols3(Rec, IconIndex);
                    break;
                case ClientType.GroupExpansion:
                    DrawSymbols2(Rec, IconIndex);
                    break;
                case ClientType.IpRight:
                    DrawArrows4(Rec, IconIndex);
                    break;
                case ClientType.StringField4:
                    DrawArrowsGray4(Rec, IconIndex);
                    break;
                case ClientType.BoundingBox:
                    DrawRedToBlack4(Rec, IconIndex);
                    break;
                case ClientType.Rotate90CCW:
                    DrawRating4(Rec, IconIndex);
                    break;
                case ClientType.History:
                    DrawTrafficLights4(Rec, IconIndex);
                    break;
                case ClientType.PostBodyBox:
                    DrawArrows5(Rec, IconIndex);
                    break;
                case ClientType.YyRindex:
                    DrawArrowsGray5(Rec, IconIndex);
                    break;
                case ClientType.Wildcard:
                    DrawRating5(Rec, IconIndex);
                    break;
                case ClientType.CurIndent:
                    DrawQuarters5(Rec, IconIndex);
                    break;
                case ClientType.DrainSessions:
                    DrawTriangles3(Rec, IconIndex);
                    break;
                case ClientType.IsTopLevel:
                    DrawStars3(Rec, IconIndex);
                    break;
                case ClientType.AutoHideSize:
                    DrawBoxes5(Rec, IconIndex);
                    break;
            }
        }

        private void DrawArrows3(TUIRectangle Rec, int Index)
        {
            using (TUIBrush FFr = Brush3(Rec, Index))
                using (TUIPen FPr = Pen3(Index))
                {
                    DrawArrow3(Index, FPr, FFr, Rec);
    }
}

        private void DrawArrowsGray3(TUIRectangle Rec, int Index)
        {
            using (TUIBrush A = GrayBrush(Rec))
                using (TUIPen P = GrayPen())
                {
                    DrawArrow3(Index, P, A, Rec);
    }
}

        private void DrawFlags3(TUIRectangle Rec, int Index)
        {
            using (TUIBrush FF = Brush3(Rec, Index))
                using (TUIPen FP = Pen3(Index))
                {
                    DrawFlag(FP, FF, Rec);
    }
}

        private void DrawTrafficLights1(TUIRectangle Rec, int Index)
        {
            using (TUIBrush FFr = Brush3(Rec, Index))
                using (TUIPen FPr = Pen3(Index))
                {
                    DrawCircle(FPr, FFr, Rec);
    }
}

        private void DrawTrafficLights2(TUIRectangle Rec, int Index)
        {
            DrawTrafficLightBack(Canvas.Counts, Canvas.DateOnly, Rec);
            using (TUIBrush FFr = Brush3(Rec, Index))
                using (TUIPen FPr = Pen3(Index))
                {
                    DrawCircle(FPr, FFr, TUIRectangle.Inflate(Rec, -Rec.Width / 8, -Rec.Height / 8));
            }
    }

        private void DrawSigns3(TUIRectangle Rec, int Index)
        {
            using (TUIBrush FF = Brush3(Rec, Index))
                using (TUIPen FP = Pen3(Index))
                {
                    DrawSign(Index, FP, FF, Rec);
    }
}

        private void DrawSymbols3(TUIRectangle Rec, int Index)
        {
            using (TUIBrush AA = Brush3(Rec, Index))
                using (TUIPen AP = Pen3(Index))
                {
                    DrawSymbolInCircle(Index, AP, AA, Rec);
    }
}

        private void DrawSymbols2(TUIRectangle Rec, int Index)
        {
            using (TUIBrush AA = Brush3(Rec, Index))
                using (TUIPen AP = Pen3(Index))
                {
                    DrawSymbol(Index, AP, AA, Rec);
    }
}

        private void DrawArrows4(TUIRectangle Rec, int Index)
        {
            using (TUIBrush SSr = Brush4(Rec, Index))
                using (TUIPen SSp = Pen4(Index))
                {
                    DrawArrow4(Index, SSp, SSr, Rec);
    }
}

        private void DrawArrowsGray4(TUIRectangle Rec, int Index)
        {
            using (TUIBrush FF = GrayBrush(Rec))
                using (TUIPen FP = GrayPen())
                {
                    DrawArrow4(Index, FP, FF, Rec);
    }
}

        private void DrawRedToBlack4(TUIRectangle Rec, int Index)
        {
            using (TUIBrush FF = RedToBlackBrush(Index))
                using (TUIPen FP = RedToBlackPen(Index))
                {
                    DrawCircle(FP, FF, Rec);
    }
}

        private void DrawRating4(TUIRectangle Rec, int Index)
        {
            using (TUIPen Pr = BluePen())
                using (TUIPen Pl = LightGrayPen())
                    using (TUIBrush Brr2 = BlueBrush(Rec))
                        using (TUIBrush Brl2 = LightGrayBrush())
                        {
                            DrawRatingBars(Rec, Index+1, Pr, Pl, Brr2, Brl2);
            }
    }

        private void DrawTrafficLights4(TUIRectangle Rec, int Index)
        {
            using (TUIBrush FF = Brush4Black(Rec, Index))
                using (TUIPen FP = Pen4Black(Index))
                {
                    DrawCircle(FP, FF, Rec);
    }
}

        private void DrawArrows5(TUIRectangle Rec, int Index)
        {
            using (TUIBrush AA = Brush5(Rec, Index))
                using (TUIPen AP = Pen5(Index))
                {
                    DrawArrow5(Index, AP, AA, Rec);
    }
}

        private void DrawArrowsGray5(TUIRectangle Rec, int Index)
        {
            using (TUIBrush FF = GrayBrush(Rec))
                using (TUIPen FP = GrayPen())
                {
                    DrawArrow5(Index, FP, FF, Rec);
    }
}

        private void DrawRating5(TUIRectangle Rec, int Index)
        {
            using (TUIPen Pr = BluePen())
                using (TUIPen Pl = LightGrayPen())
                    using (TUIBrush Brr2 = BlueBrush(Rec))
                        using (TUIBrush Brl2 = LightGrayBrush())
                        {
                            DrawRatingBars(Rec, Index, Pr, Pl, Brr2, Brl2);
            }
    }

        private void DrawQuarters5(TUIRectangle Rec, int Index)
        {
            switch (Index) {
                case 0:
                    DrawCircle(Canvas.Counts, Canvas.KindName, Rec);
                    break;
				case 1:
					DrawCircle(Canvas.Counts, Canvas.KindName, Rec);
					DrawPie(Canvas.Counts, Canvas.DateOnly, Rec, -Math.PI/2, 0);
                    break;
				case 2:
					DrawCircle(Canvas.Counts, Canvas.KindName, Rec);
					DrawPie(Canvas.Counts, Canvas.DateOnly, Rec, -Math.PI/2, Math.PI/2);
                    break;
				case 3:
					DrawCircle(Canvas.Counts, Canvas.KindName, Rec);
					DrawPie(Canvas.Counts, Canvas.DateOnly, Rec, -Math.PI/2, Math.PI);
					break;
				case 4:
                    DrawCircle(Canvas.Counts, Canvas.DateOnly, Rec);
                    break;
			} 
    }

        private void DrawTriangles3(TUIRectangle Rec, int Index)
        {
            using (TUIBrush FF = Brush3(Rec, Index))
                using (TUIPen FP = Pen3(Index))
                {
                    DrawTriangle3(Index, FP, FF, Rec);
    }
}

        private void DrawStars3(TUIRectangle Rec, int Index)
        {
            using (TUIBrush FF = YellowBrush(Rec))
                using (TUIPen FPr = YellowPen())
                    using (TUIPen FPl = LightGrayPen())
                    {
                        DrawStar(Index, FPl, FPr, FF, Rec);
            }
    }

        private void DrawBoxes5(TUIRectangle Rec, int Index)
        {
            using (TUIPen Pr = BluePen())
                using (TUIPen Pl = LightGrayPen())
                    using (TUIBrush Brr2 = BlueBrush(Rec))
                        using (TUIBrush Brl2 = LightGrayBrush())
                        {
                            DrawBoxes(Rec, Index, Pr, Pl, Brr2, Brl2);
            }
    }

        private TUIBrush BlackBrush(TUIRectangle Rec)
        {
			return TUILinearGradientBrush.Create(Rec, TUIColor.FromArgb(85, 85, 85), TUIColor.FromArgb(0, 0, 0), -45, false);
        }

        private TUIPen BlackPen()
        {
			return TUIPen.Create(TUIColor.FromArgb(0, 0, 0));
        }

		TUIBrush BlueBrush(TUIRectangle Rec)
		{
			return TUILinearGradientBrush.Create(Rec, TUIColor.FromArgb(122, 152, 183), TUIColor.FromArgb(48, 94, 142), -45, false);
		}
		
		TUIPen BluePen()
		{
			return TUIPen.Create(TUIColor.FromArgb(0, 46, 95));
		}
		
		TUIPen GrayPen()
		{
			return TUIPen.Create(TUIColor.FromArgb(64, 64, 64));
		}
		
		TUIBrush GrayBrush(TUIRectangle Rec)
		{
			return TUILinearGradientBrush.Create(Rec, TUIColor.FromArgb(190, 190, 190), TUIColor.FromArgb(150, 150, 150), -45, false);
		}
		
		TUIPen LightGrayPen()
		{
			return TUIPen.Create(TUIColor.FromArgb(162, 162, 162));
		}
		
		TUIBrush LightGrayBrush()
		{
			return TUISolidBrush.Create(TUIColor.FromArgb(213, 213, 213));
		}

		TUIPen RedPen()
		{
			return TUIPen.Create(TUIColor.FromArgb(144, 39, 27));
		}
		
		TUIBrush RedBrush(TUIRectangle Rec)
		{
			return TUILinearGradientBrush.Create(Rec, TUIColor.FromArgb(250, 170, 170), TUIColor.FromArgb(240, 100, 100), -45, false);
		}
		
		TUIPen GreenPen()
		{
			return TUIPen.Create(TUIColor.FromArgb(35, 95, 30));
		}

		TUIBrush GreenBrush(TUIRectangle Rec)
		{
			return TUILinearGradientBrush.Create(Rec, TUIColor.FromArgb(120, 200, 140), TUIColor.FromArgb(70, 180, 100), -45, false);
		}

		TUIPen YellowPen()
		{
			return TUIPen.Create(TUIColor.FromArgb(216, 115, 3));
		}
		
		TUIBrush YellowBrush(TUIRectangle Rec)
		{
			return TUILinearGradientBrush.Create(Rec, TUIColor.FromArgb(255, 235, 180), TUIColor.FromArgb(255, 215, 75), -45, false);
		}

		private TUIPen Pen3(int Index)
		{
			switch (Index) {
				case 0:
					return RedPen();
				case 1:
					return YellowPen();
					default:
					return GreenPen();
			} 
		}
		
		private TUIBrush Brush3(TUIRectangle Rec, int Index)
		{
			switch (Index) {
				case 0:
					 return RedBrush(Rec);
				case 1:
					return YellowBrush(Rec);
					default:
					return GreenBrush(Rec);
			} 
		}
		
		private TUIPen Pen4(int Index)
		{
			switch (Index) {
				case 0:
					return RedPen();
				case 1:
				case 2:
					return YellowPen();
					default:
					return GreenPen();
			} 
		}
		
		private TUIBrush Brush4(TUIRectangle Rec, int Index)
		{
			
			switch (Index) {
				case 0:
					 return RedBrush(Rec);
				case 1:
				case 2:
					return YellowBrush(Rec);
					default:
					return GreenBrush(Rec);
			} 
		}
		
		private TUIPen Pen4Black(int Index)
		{
			switch (Index) {
				case 0:
					return BlackPen();
				case 1:
					return RedPen();
				case 2:
					return YellowPen();
					default:
					return GreenPen();
			} 
		}
		
		private TUIBrush Brush4Black(TUIRectangle Rec, int Index)
		{
			switch (Index) {
				case 0:
					return BlackBrush(Rec);
				case 1:
					return RedBrush(Rec);
				case 2:
					return YellowBrush(Rec);
					default:
					return GreenBrush(Rec);
			} 
		}
		
		private TUIPen Pen5(int Index)
		{
			switch (Index) {
				case 0:
					return RedPen();
				case 1:
				case 2:
				case 3:
					return YellowPen();
					default:
					return GreenPen();
			} 
		}
		
		private TUIBrush Brush5(TUIRectangle Rec, int Index)
		{
			
			switch (Index) {
				case 0:
					 return RedBrush(Rec);
				case 1:
				case 2:
				case 3:
					return YellowBrush(Rec);
					default:
					return GreenBrush(Rec);
			} 
		}
		
		private TUIBrush RedToBlackBrush(int Index)
        {
            switch (Index)
            {
                case 0:
                    return TUISolidBrush.Create(Colors.Black);
                case 1:
                    return TUISolidBrush.Create(TUIColor.FromArgb(191, 191, 191));
                case 2:
                    return TUISolidBrush.Create(TUIColor.FromArgb(255, 141, 137));
                default:
                    return TUISolidBrush.Create(TUIColor.FromArgb(255, 0, 0));
}
}

		private TUIPen RedToBlackPen(int Index)
        {
            return null;
}

		

        static readonly int[] CheckPoints = new int[] { 0, 5, 1, 4, 3, 5, 5, 0, 8, 0, 3, 8 };
        private static TPointF[] ScalePoints(TUIRectangle Rec, int[] Coords, double Scale)
        {
            TPointF[] Result = new TPointF[Coords.Length / 2];

            for (int i = 0; i < Result.Length; i++)
            {
                double X = Rec.Left + Coords[i * 2] * Rec.Width / Scale;

                Result[i] = new TPointF(X, Rec.Top + Coords[i * 2 + 1] * Rec.Height / Scale);
            }

            return Result;
}

		static readonly int[] CrossPoints = new int[] { 0, 3, 3, 0, 8, 5, 13, 0, 16, 3, 11, 8, 16, 13, 13, 16, 8, 11, 3, 16, 0, 13, 5, 8 };
        private static TPointF[] HalfStarPoints(TUIRectangle Rec, int[] Coords, double Scale, bool Mirrored)
        {
            TPointF[] Result = new TPointF[Coords.Length / 2 + 2];


            for (int i = 0; i < Result.Length - 2; i++)
            {
                double X = Mirrored ? Rec.Right - Coords[i * 2] * Rec.Width / Scale : Rec.Left + Coords[i * 2] * Rec.Width / Scale;

                Result[i] = new TPointF(X, Rec.Top + Coords[i * 2 + 1] * Rec.Height / Scale);
            }

            Result[Result.Length - 2] = Result[0];
            Result[Result.Length - 1] = new TPointF(Result[0].X, Rec.Top + Rec.Height / 2);
            return Result;

		}

        static readonly int[] StarShape = new int[] { 16, 2, 12, 13, 1, 13, 10, 20, 6, 31, 16, 24 };
        private static TPointF[] StarPoints(TUIRectangle Rec,int[] Coords,double Scale)
        {
            TPointF[] Result = new TPointF[Coords.Length - 2];
            for (int i = 0; i < Coords.Length / 2; i++)
            {
                double X = Rec.Left + Coords[i * 2] * Rec.Width / Scale;

                Result[i] = new TPointF(X, Rec.Top + Coords[i * 2 + 1] * Rec.Height / Scale);
}

            for (int i = 1; i < Coords.Length / 2 - 1; i++)
            {
                double X = Rec.Right - Coords[i * 2] * Rec.Width / Scale;

                Result[Result.Length - i] = new TPointF(X, Rec.Top + Coords[i * 2 + 1] * Rec.Height / Scale);
            }
            return Result;
        }






		private void DrawArrowDown(TUIPen P, TUIBrush B, TUIRectangle Rec)
		{
			Canvas.GetReader(P, B, ArrowDownPoints(Rec));
		}


        private static TPointF[] ArrowDownPoints(TUIRectangle Rec)
        {
			return new TPointF[] { new TPointF(Rec.Left + Rec.Width/4, Rec.Top),
                new TPointF(Rec.Right - Rec.Width/4, Rec.Top),
                new TPointF(Rec.Right - Rec.Width/4, Rec.Top + Rec.Height/2),
                new TPointF(Rec.Right, Rec.Top + Rec.Height/2), 
                new TPointF(Rec.Left + Rec.Width/2, Rec.Bottom), 
                new TPointF(Rec.Left, Rec.Top + Rec.Height/2), 
                new TPointF(Rec.Left + Rec.Width/4, Rec.Top + Rec.Height/2)};
			
        }


		private void DrawArrowUp(TUIPen P,TUIBrush B,TUIRectangle R)
		{
			
			Canvas.GetReader(P, B, new TPointF[] {new TPointF(R.Left + R.Width/4, R.Bottom),
                new TPointF(R.Right - R.Width/4, R.Bottom),
                new TPointF(R.Right - R.Width/4, R.Top + R.Height/2),
                new TPointF(R.Right, R.Top + R.Height/2), 
                new TPointF(R.Left + R.Width/2, R.Top), 
                new TPointF(R.Left, R.Top + R.Height/2), 
                new TPointF(R.Left + R.Width/4, R.Top + R.Height/2)});
		}

		private void DrawArrowRight(TUIPen P, TUIBrush B, 
		                                TUIRectangle R)
		{
			Canvas.GetReader(P, B, new TPointF[] {new TPointF(R.Left, R.Top + R.Height/4),
                new TPointF(R.Left, R.Bottom - R.Height/4),
                new TPointF(R.Left + R.Width/2, R.Bottom - R.Height/4),
                new TPointF(R.Left + R.Width/2, R.Bottom), 
                new TPointF(R.Right, R.Top + R.Height/2), 
                new TPointF(R.Left + R.Width/2, R.Top), 
                new TPointF(R.Left + R.Width/2, R.Top + R.Height/4)});
		}

		private void DrawArrowRotated(TUIPen P, TUIBrush B, TUIRectangle Rec, double Angle)
		{
			TPointF[] r = ArrowDownPoints(Rec);

			double CosA = Math.Cos(Angle * Math.PI / 180);
			double SinA = Math.Sin(Angle * Math.PI / 180);
			double cx = Rec.Left + Rec.Width / 2;
			double cy = Rec.Top + Rec.Height / 2;

			TPointF[] ret = new TPointF[r.Length];
			for (int i = 0; i < r.Length; i++)
			{
				double x = r[i].X;
				double y = r[i].Y;

				double nx = x - cx;
				double ny = y - cy;

				ret[i] = new TPointF(cx + nx * CosA - ny * SinA, cy + nx * SinA + ny * CosA);

			}
			Canvas.GetReader(P, B, ret);
		}

        private void DrawArrow3(int Index, TUIPen P, TUIBrush B, TUIRectangle R)
        {
            switch (Index) {
				case 0:
                    DrawArrowDown(P, B, R);
                    break;
				case 1:
                    DrawArrowRight(P, B, R);
                    break;
                case 2:
                    DrawArrowUp(P, B, R);
                    break;
			}
}

		


		private void DrawArrow4(int Index, TUIPen P, TUIBrush B, TUIRectangle R)
		{
			switch (Index) {

				case 0:
					DrawArrowDown(P, B, R);
					break;
				case 1:
					DrawArrowRotated(P, B, R, -45);
					break;
				case 2:
					DrawArrowRotated(P, B, R, -135);
					break;
				case 3:
					DrawArrowUp(P, B, R);
					break;
		}
		}

        private void DrawArrow5(int Index, TUIPen P, TUIBrush B, TUIRectangle R)
        {
            switch (Index) {
                case 0:
                    DrawArrowDown(P, B, R);
                    break;
                case 1:
                    DrawArrowRotated(P, B, R, -45);
                    break;
                case 2:
                    DrawArrowRight(P, B, R);
                    break;
                case 3:
                    DrawArrowRotated(P, B, R, -135);
                    break;
                case 4:
                    DrawArrowUp(P, B, R);
                    break;
            }
        }

		private void DrawFlag(TUIPen FXr, TUIBrush FXp, TUIRectangle FXq)
        {
            double eX = FXq.Width / 8;
            double eY = FXq.Height / 8;

            using (TUIPen FP = GrayPen())
                Canvas.MediaBubbling6(FP, FXq.Left + eX, FXq.Top + eY, FXq.Left + 2 * eX, FXq.Bottom - eY);

            Canvas.EndOfWord3(FXr, FXp, new TPointF[] { new TPointF(FXq.Left + eX, FXq.Top + eY),
                new TPointF(FXq.Left + 2 * eX, FXq.Top + eY / 2),
                new TPointF(FXq.Left + 5 * eX, FXq.Top + 3 * eY / 2),
                new TPointF(FXq.Right - 2 * eX, FXq.Top + 2 * eY),
                new TPointF(FXq.Left + 5 * eX, FXq.Top + 7 * eY / 2),
                new TPointF(FXq.Left + 2 * eX, FXq.Top + 5 * eY / 2),
                new TPointF(FXq.Left + 3 * eX / 2, FXq.Top + 9 * eY / 2)});
        }

		private void DrawCircle(TUIPen P, TUIBrush B, TUIRectangle R)
        {
			double sx = R.Width / 2;
			double sy = R.Height / 2;

			TPointF[] p = TFunctionToken.BitwiseAnd(R.Left + sx, R.Top + sy, sx, sy, 0, 0, 2 * Math.PI);

			Canvas.EndOfWord3(P, B, p);
}


		 private void DrawPie(TUIPen P, TUIBrush B, TUIRectangle R, double StartAngle, double EndAngle)
		 {
			 double sx = R.Width / 2;
			 double sy = R.Height / 2;
			 TPointF[] p = TFunctionToken.BitwiseAnd(R.Left + sx, R.Top + sy, sx, sy, 0, StartAngle, EndAngle);
			 Array.Resize(ref p, p.Length + 3);
			 p[p.Length - 3] = p[p.Length - 4];
			 p[p.Length - 2] = new TPointF(R.Left + sx, R.Top + sy);
			 p[p.Length - 1] = new TPointF(R.Left + sx, R.Top + sy);
			 Canvas.EndOfWord3(P, B, p);
}

        private void DrawTrafficLightBack(TUIPen P, TUIBrush B, TUIRectangle R)
        {
            FooConnection.Diagnostics(Canvas, R, TClippingStyle.None, 0.2, B, P);
        }

        private void DrawTriangle(TUIPen P, TUIBrush B, TUIRectangle R)
        {
			double height = R.Width * Math.Sqrt(3) / 2;
			double offset = (R.Height - height) / 2;
			
			Canvas.GetReader(P, B, new TPointF[] {
                new TPointF(R.Left + R.Width/2, R.Top + offset),
                new TPointF(R.Left, R.Bottom - offset),
                new TPointF(R.Right, R.Bottom - offset)});
		}
		
		private void DrawTriangleUp(TUIPen P, TUIBrush B, TUIRectangle R)
		{
			double height = R.Width /2;
			double offset = (R.Height - height) / 2;

			Canvas.GetReader(P, B, new TPointF[] {
                new TPointF(R.Left + R.Width/2, R.Top + offset),
                new TPointF(R.Left, R.Bottom - offset),
                new TPointF(R.Right, R.Bottom - offset)});
		}

		private void DrawTriangleDown(TUIPen P, TUIBrush B, TUIRectangle R)
        {
			double height = R.Width /2;
			double offset = (R.Height - height) / 2;

			Canvas.GetReader(P, B, new TPointF[] {
                new TPointF(R.Left + R.Width/2, R.Bottom - offset),
                new TPointF(R.Left, R.Top + offset),
                new TPointF(R.Right, R.Top + offset)});
		}

		private void DrawDiamond(TUIPen D_P, TUIBrush D_B, TUIRectangle D_R)
        {
			Canvas.GetReader(D_P, D_B, new TPointF[] 
			          {
			          	new TPointF(D_R.Left + D_R.Width/2, D_R.Top),
                        new TPointF(D_R.Left, D_R.Top + D_R.Height/2),
                        new TPointF(D_R.Left + D_R.Width/2, D_R.Bottom),
                        new TPointF(D_R.Right, D_R.Top + D_R.Height/2)});
		}

		private void DrawCheck(TUIPen H_P, TUIBrush H_B, TUIRectangle H_R)
		{
			Canvas.GetReader(H_P, H_B, ScalePoints(H_R, CheckPoints, 8));
		}

		private void DrawExclamation(TUIPen H_P, TUIBrush H_B, TUIRectangle H_R)
		{
			Canvas.IocConstruct(H_P, H_B, H_R.Left + H_R.Width * 3 / 8, H_R.Top, H_R.Width * 2 / 8, H_R.Height * 4.5 / 8);
			Canvas.IocConstruct(H_P, H_B, H_R.Left + H_R.Width * 3 / 8, H_R.Top + H_R.Height * 6 / 8, H_R.Width * 2 / 8, H_R.Height * 2 / 8);
		}

        private void DrawCross(TUIPen P, TUIBrush B, TUIRectangle R)
        {
            Canvas.GetReader(P, B, ScalePoints(R, CrossPoints, 16));
        }

        private void DrawSign(int Index, TUIPen PP, TUIBrush PB, TUIRectangle PRs)
        {
	        switch (Index) {
                case 0:
                    DrawDiamond(PP, PB, PRs);
                    break;
                case 1:
                    DrawTriangle(PP, PB, PRs);
                    break;
                case 2:
                    DrawCircle(PP, PB, PRs);
                    break;
            }
        }


        private void DrawSymbolInCircle(int Index, TUIPen S_P, TUIBrush S_B, TUIRectangle S_R)
        {
			DrawCircle(S_P, S_B, S_R);
			
			using (TUIBrush WH = TUISolidBrush.Create(Colors.White))
				using (TUIPen BL = TUIPen.Create(S_P.Color, S_P.Width/4))
			{
				switch (Index) {
					case 0:
						DrawCross(BL, WH, TUIRectangle.Inflate(S_R, -S_R.Width/6, -S_R.Height/6));
						break;
					case 1:
						DrawExclamation(BL, WH, TUIRectangle.Inflate(S_R, -S_R.Width/8, -S_R.Height/8));
						break;
					case 2:
						DrawCheck(BL, WH, TUIRectangle.Inflate(S_R, -S_R.Width/8, -S_R.Height/8));
						break;
				}
			}
}

        private void DrawSymbol(int Index, TUIPen Q_P, TUIBrush Q_B, TUIRectangle Q_R)
        {
            switch (Index) {
				case 0:
					DrawCross(Q_P, Q_B, TUIRectangle.Inflate(Q_R, -Q_R.Width/16, -Q_R.Height/16));
					break;
				case 1:
					DrawExclamation(Q_P, Q_B, TUIRectangle.Inflate(Q_R, -Q_R.Width/16, -Q_R.Height/16));
					break;
				case 2:
					DrawCheck(Q_P, Q_B, TUIRectangle.Inflate(Q_R, -Q_R.Width/16, -Q_R.Height/16));
					break;
			}
}

		private void DrawRatingBars(TUIRectangle Rec,int FilledCount, TUIPen P2,TUIPen P3, TUIBrush Brr2, TUIBrush Brl2)
		{
	   		double B = Rec.Width / 4;
			double Bgap = Rec.Width / 20;
			double Height = Rec.Height/4;
			
			
			for (int i = 0; i <4; i++)
			{
				var B1 = i < FilledCount? Brr2 : Brl2;
				var P1 = i < FilledCount? P2 : P3;
		
		 		Canvas.IocConstruct (P1, B1, Rec.Left + B * i + Bgap, Rec.Top + (3-i) * Height, B-2*Bgap, (i + 1) * Height);
			}
		}

		private void DrawBoxes(TUIRectangle Rec, int FilledCount, TUIPen a1,TUIPen a2, TUIBrush Brr2, TUIBrush Brl2)
        {
            double B = Rec.Width / 2;
			double Bgap = Rec.Width / 20;
			double Height = Rec.Height/2;
			double  Hgapt = Rec.Height/20;
			
			for (int i = 0; i < 4; i++)
			{
				   var B1 = i < FilledCount ? Brr2 : Brl2;
				   var P1 = i < FilledCount ? a1 : a2;
				   Canvas.IocConstruct(P1, B1, Rec.Left + B * (i % 2) + Bgap, Rec.Bottom - (i/2 + 1)*Height + Hgapt, B - 2 * Bgap, Height - 2*Hgapt);
			}
}

		private void DrawTriangle3(int Index, TUIPen FAS_P, TUIBrush FAS_B, TUIRectangle FAS_R)
		{
			switch (Index) {
				case 0:
					DrawTriangleDown(FAS_P, FAS_B, FAS_R);
					break;
				case 1:
					Canvas.IocConstruct(FAS_P, FAS_B, FAS_R.Left, FAS_R.Top + FAS_R.Height * 3 / 8, FAS_R.Width, FAS_R.Height * 2 / 8);
					break;
				case 2:
					DrawTriangleUp(FAS_P, FAS_B, FAS_R);
					break;

			}
}

		

        private void DrawStar(int Index, TUIPen EmptyPen, TUIPen FullPen, TUIBrush FullBrush, TUIRectangle Rec)
		{
			switch (Index) {
				case 0:
					DrawFullStar(EmptyPen, Canvas.KindName, Rec);
					break;
				case 1:
					DrawHalfStar(EmptyPen, Canvas.KindName, Rec, true);
					DrawHalfStar(FullPen, FullBrush, Rec, false);
					break;
				default:
					DrawFullStar(FullPen, FullBrush, Rec);
					break;
}
		}

		private void DrawHalfStar(TUIPen P, TUIBrush B,
			TUIRectangle R, bool Mirrored)
		{
			Canvas.GetReader(P, B, HalfStarPoints(R, StarShape, 32, Mirrored));
		}

        private void DrawFullStar(TUIPen EP, TUIBrush EB, TUIRectangle ER)
        {
            Canvas.GetReader(EP, EB, StarPoints(ER, StarShape, 32));
        }
	}
}
