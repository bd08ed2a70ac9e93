using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;
using System.Drawing;

#if (WPF)
using System.Windows;
#endif

#if (WINFORMS)
using System.Drawing.Imaging;
#endif

#if MONOMAC
using MonoMac.CoreGraphics;
#endif
#if (XAMARINMAC || XAMARINIOS || XAMARINANDROID)
using CoreGraphics;
#endif

namespace FlexCel.Render
{
	internal class AsymmetricJson : CsvColumn
	{
		public AsymmetricJson(IFlxGraphics ToolItem, ExcelFile People, TShapeProperties OperationId, BirthDate EqualsSign, TUIRectangle RootElement, TUIRectangle Durable, double OnlyInC, TClippingStyle ShortValue, bool IsInt32, bool WindowCommands, bool StepRanges)
			: base(ToolItem, People, OperationId, EqualsSign, RootElement, Durable, OnlyInC, ShortValue, IsInt32, WindowCommands, StepRanges)
		{
		}

		#region Image

		/// <summary>
		/// Draws an image.
		/// </summary>
		/// <param name="graphics">Graphics object to draw on.</param>
		/// <param name="cropArea">Cropped area.</param>
		/// <param name="transparent">Transparent color.</param>
		/// <param name="brightness">Brightness level of the picture.</param>
		/// <param name="contrast">Contrast level of the picture.</param>
		/// <param name="gamma">Gamma level of the picture.</param>
		/// <param name="forceColor">Color passed to the graphics object when drawing the image.</param>
		/// <param name="biLevel">If true the image is converted to black and white.</param>
		/// <param name="grayscale">If true the image is converted to grayscale.</param>
		/// <param name="bounds">Bounds of the shape measured in points (1/72 inch)</param>
		/// <param name="imageData">Image data.</param>
		/// <param name="imageExtraData">Extra image data.</param>
		/// <param name="flipH">Flip Horizontal</param>
		/// <param name="flipV">Flip Vertical</param>
		internal static void IsCollection(IFlxGraphics graphics, TCropArea cropArea, long transparent, int brightness, int contrast, int gamma, TUIColor forceColor, bool biLevel, bool grayscale, TUIRectangle bounds, MemoryStream imageData, MemoryStream imageExtraData, bool flipH, bool flipV)
		{
			imageData.Position = 0;
			if (imageExtraData != null) imageExtraData.Position = 0;
			using (TUIImage imgOrig = RedirectToCall(imageData, bounds))
			{
				try 
				{
					bool cropValid;
					TUIRectangle srcRect = DivisionByZero(cropArea, new TUIRectangle(0, 0, imgOrig.Width, imgOrig.Height), out cropValid);
					
					if (cropValid && srcRect.Width > 0 && srcRect.Height > 0)
					{
						TUIImage img = imgOrig;
						try
						{
							if (grayscale) 
							{
								img = imgOrig.ConvertToGrayscale();
								imageData = null;
							}
							
							if (biLevel) 
							{
								imageData = null;
								TUIImage imgBiLevel = img;
								try
								{
									imgBiLevel = img.ConvertToBiLevel();
								}
								finally
								{
									if (img != imgOrig) img.Dispose();
								}
								img = imgBiLevel;
							}
						
							TUIRectangle dest2 = EndAddMessage(graphics, bounds, flipH, flipV);
							try
							{
								graphics.DrawImage(img, dest2, srcRect, transparent, brightness, contrast, gamma, forceColor, imageData, imageExtraData);
							}
							finally
							{
								if (flipH | flipV) graphics.RestoreState();
							}
						}
						finally
						{
							if (img != imgOrig) 
							{
								img.Dispose();
								img = null;
							}
						}
					}
				}
				catch (System.Runtime.InteropServices.ExternalException ex)
				{
					//We do not want to raise errors for corrupt images. just skip the image draw.
					if (FlexCelTrace.HasListeners) FlexCelTrace.Write(new TRenderCorruptImageError(ex.Message));
				}
				catch (FlexCelException ex)
				{
					//We do not want to raise errors for corrupt images. just skip the image draw.
					if (FlexCelTrace.HasListeners) FlexCelTrace.Write(new TRenderCorruptImageError(ex.Message));
				}
			}
		}

		private static TUIRectangle DivisionByZero(TCropArea cropArea, TUIRectangle orig, out bool isValid)
		{
			isValid = true;
			if (cropArea.CropFromLeft != 0 || cropArea.CropFromRight != 0 || cropArea.CropFromTop != 0 || cropArea.CropFromBottom != 0)
			{
				double heightPerUnit = orig.Height/65536;
				double widthPerUnit = orig.Width/65536;

				double left = cropArea.CropFromLeft*widthPerUnit;
				double top = cropArea.CropFromTop*heightPerUnit;
				double right = orig.Width-cropArea.CropFromRight*widthPerUnit;
				double bottom = orig.Height-cropArea.CropFromBottom*heightPerUnit;

				if (left > orig.Width) isValid = false;
				if (top > orig.Height) isValid = false;
				if (right < left) isValid = false;
				if (bottom < top) isValid = false;
				return new TUIRectangle(left, top, right - left, bottom - top);
			}
			else
				return orig;
		}

		private static TUIRectangle EndAddMessage(IFlxGraphics graphics, TUIRectangle bounds, bool flipH, bool flipV)
		{
			if (!flipH && !flipV) return bounds;

			graphics.SaveState();

			TPointF pLoc;
			if (flipH)
			{
				if (flipV)
				{
					graphics.Scale(-1, -1);
					double[] m = {-1, 0, 0, -1, 0, 0};
					pLoc = graphics.Transform(new TPointF(bounds.Right, bounds.Bottom), m);
				}
				else
				{
					graphics.Scale(-1, 1);
					double[] m = {-1, 0, 0, 1, 0, 0};
					pLoc = graphics.Transform(new TPointF(bounds.Right, bounds.Top), m);
				}
			}
			else //FlipV only
			{
				graphics.Scale(1, -1);
				double[] m = {1, 0, 0, -1, 0, 0};
				pLoc = graphics.Transform(new TPointF(bounds.Left, bounds.Bottom), m);
			}

			return new TUIRectangle(pLoc.X, pLoc.Y, bounds.Width, bounds.Height);
		}

		private static TUIImage RedirectToCall(MemoryStream imageData, TUIRectangle Bound)
		{
			TUIImage img = TUIImage.FromStream(imageData);
			try
			{
				if (img.Width <= 0 || img.Height <= 0) return img;

				//We have found that abusive metafiles that have points 32000+x32000 make GDI completely useless, so we do manually resize them if necessary.
				if (img.IsMetafile && (img.Width > Bound.Width * 2 || img.Height > Bound.Height * 2)) 
				{
					try
					{
						return img.RasterMetafile(Bound);
					}
					finally
					{
						img.Dispose();
						img = null;
					}
				}
			}
			catch
			{
				if (img != null) img.Dispose();
				throw;
			}
			return img;
		}

		private static TCropArea TestOneSymbol(TShapeOptionList Options)
		{
			TCropArea ca = new TCropArea();
			
			PropertyTarget p = Options[TShapeOption.cropFromRight];
			if (p != null) ca.CropFromRight = (int)p.BytesSent;

			p = Options[TShapeOption.cropFromTop];
			if (p != null) ca.CropFromTop = (int)p.BytesSent;
			
			p = Options[TShapeOption.cropFromLeft];
			if (p != null) ca.CropFromLeft = (int)p.BytesSent;

			p = Options[TShapeOption.cropFromBottom];
			if (p != null) ca.CropFromBottom = (int)p.BytesSent;

			return ca;
		}

		internal void CredRead(IEmbeddedObjects SkipDbVerify, int RouteLength, bool PackageVersion)
		{
			TXlsImgType type = TXlsImgType.Unknown;
			using (MemoryStream im = new MemoryStream())
			{
				using (MemoryStream im2 = new MemoryStream())
				{
					MemoryStream im0 = im;
					MemoryStream im1 = im2;
					try
					{
						if (InitOnly)
						{
							SkipDbVerify.GetImage(RouteLength, AcceptLanguage.ObjectPath, ref type, im0, true);
							im1 = null;
						}
						else
						{
							SkipDbVerify.GetImageAlternate(RouteLength, AcceptLanguage.ObjectPath, out type, im1, true);
							if (type == TXlsImgType.Svg)
							{
								SkipDbVerify.GetImage(RouteLength, AcceptLanguage.ObjectPath, ref type, im0, true);
							}
							else
							{
								im0 = im1;
								im1 = null;
							}
						}
						im0.Position = 0;

						using (TUIPen pLines = GetSoundEx(false))
						using (TUIBrush fillBrush = SystemType(PackageVersion))
						{
							TCropArea CA = TestOneSymbol(this.AcceptLanguage.ShapeOptions);

							if (this.PrettyBody.HttpPrefixes == ConnectionMode.ShowHelpJson)
							{
								if (fillBrush != null) StateLocked.FillRectangle(fillBrush, this.Forwarders);
								if (type != TXlsImgType.Unknown)
								{
									IsCollection(StateLocked, CA,
										this.AcceptLanguage.ShapeOptions.AsLong(TShapeOption.pictureTransparent, -1),
										this.AcceptLanguage.ShapeOptions.AsInt32(TShapeOption.pictureBrightness, 0),
										this.AcceptLanguage.ShapeOptions.AsInt32(TShapeOption.pictureContrast, 65536),
										this.AcceptLanguage.ShapeOptions.AsInt32(TShapeOption.pictureGamma, 0),
										TUIColor.Empty,
										this.AcceptLanguage.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 1),
										this.Explicit || this.AcceptLanguage.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 2),
										this.Forwarders,
										im0, im1,
										AcceptLanguage.FlipH, AcceptLanguage.FlipV);
								}
								if (pLines != null) StateLocked.DrawRectangle(pLines, this.Forwarders.Left, this.Forwarders.Top, this.Forwarders.Width, this.Forwarders.Height);
							}
							else if (pLines != null)
							{
								StateLocked.FillRectangle(fillBrush, this.Forwarders);
							}
							else if (type != TXlsImgType.Unknown)
							{
								TUIColor c = Colors.Gray;
								TUISolidBrush s = fillBrush as TUISolidBrush;
								if (s != null) c = s.Color;

								IsCollection(StateLocked, TestOneSymbol(this.AcceptLanguage.ShapeOptions),
									this.AcceptLanguage.ShapeOptions.AsLong(TShapeOption.pictureTransparent, -1),
									this.AcceptLanguage.ShapeOptions.AsInt32(TShapeOption.pictureBrightness, 0),
									this.AcceptLanguage.ShapeOptions.AsInt32(TShapeOption.pictureContrast, 65536),
									this.AcceptLanguage.ShapeOptions.AsInt32(TShapeOption.pictureGamma, 0),
									c,
									this.AcceptLanguage.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 1),
									this.Explicit || this.AcceptLanguage.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 2),
									this.Forwarders,
									im0, im1,
									AcceptLanguage.FlipH, AcceptLanguage.FlipV);
							}
						}
					}
					catch (FileNotFoundException ex)
					{
						//We do not want to raise errors for missing images. just skip the image draw.
						if (FlexCelTrace.HasListeners) FlexCelTrace.Write(new TRenderErrorDrawingImageError(ex.Message));
					}
				}
			}
		}
		#endregion
		
		#region DrawRectangle

		internal void TestIsString()
		{
			using (TUIBrush b = TestMod())
			{
				if (b != null) StateLocked.FillRectangle(b, Forwarders, Password);
			}
			using (TUIPen p = TryCombine())
			{
				if (p != null && Password == TClippingStyle.None) StateLocked.DrawRectangle(p, Forwarders.X, Forwarders.Y, Forwarders.Width, Forwarders.Height);
			}
		}
		#endregion DrawRectangle		
		
		#region DrawArrowLine
		/// <summary>
		/// Draws an arrow (if the style indicates it) and shortens the line to the edge of the cell.
		/// </summary>
		public void GetTop(TUIRectangle IsArray, TPointF YieldToken)
		{
			using(TUIPen p = TryCombine())
				if (p != null && Password == TClippingStyle.None)
				{
					p.TailArrow = new TLineArrow(TArrowStyle.Normal, TArrowLen.Small, TArrowWidth.Small);
					p.Width = 0.5;
					p.DashStyle = TUIDashStyle.Solid;
					double x2 = (Forwarders.X + Forwarders.Width/2 >= YieldToken.X) ? Forwarders.X : Forwarders.Right;
					double y2 = (Forwarders.Y + Forwarders.Height/2 >= YieldToken.Y) ? Forwarders.Y : Forwarders.Bottom;
					double x1 = YieldToken.X;
					double y1 = YieldToken.Y;

					TUIRectangle r = IsArray;
					r.Inflate(UiDispatcher*20, UiDispatcher*20);
					if (PointOutside.CheckLine(r, ref x2, ref y2, ref x1, ref y1)) return;

					StateLocked.DrawLine(p, x2, y2, x1, y1);
				}
		}
		#endregion

		#region RoundRectangle

		internal TUIRectangle BeginLoadState()
		{
			double adjust = AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 3424) / 10800.0;
			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
				return Requires(StateLocked, Forwarders, Password, adjust, brush, pen);
		}

		public static TUIRectangle Requires(IFlxGraphics graphics, TUIRectangle bounds, TClippingStyle clippingStyle, double roundFactor, TUIBrush brush, TUIPen pen)
		{
			double radius = Math.Min(bounds.Width, bounds.Height) / 2 * roundFactor;
			TPointF[] pts = new TPointF[4 * 6 + 1];

			pts[0] = new TPointF(bounds.X + radius, bounds.Y);
			BezierUtil.AddLineAndCorner(pts, 1, radius, 1, bounds.Width - 2 * radius, 0);
			BezierUtil.AddLineAndCorner(pts, 7, radius, 2, 0, bounds.Height - 2 * radius);
			BezierUtil.AddLineAndCorner(pts, 13, radius, 3, -(bounds.Width - 2 * radius), 0);
			BezierUtil.AddLineAndCorner(pts, 19, radius, 0, 0, -(bounds.Height - 2 * radius));

			graphics.DrawAndFillBeziers(pen, brush, pts, true, clippingStyle);

			return new TUIRectangle(bounds.X + radius / 3, bounds.Y + radius / 3, bounds.Width - 2 * radius / 3, bounds.Height - 2 * radius / 3);
		}
		#endregion

		#region Triangles

		internal void ReadPIMapping(double offset)
		{
			ScrollDown(offset, false);
		}

		internal void ScrollDown(double offset, bool invertVertical)
		{
			TPointF[] pts = new TPointF[3];
			double left = AcceptLanguage.FlipH ? Forwarders.Right : Forwarders.Left;
			double right = AcceptLanguage.FlipH ? Forwarders.Left : Forwarders.Right;
			double top = AcceptLanguage.FlipV ^ invertVertical ? Forwarders.Bottom : Forwarders.Top;
			double bottom = AcceptLanguage.FlipV ^ invertVertical ? Forwarders.Top : Forwarders.Bottom;
			double dx = AcceptLanguage.FlipH ? -offset : offset;

			pts[0] = new TPointF(left + dx, top);
			pts[1] = new TPointF(left, bottom);
			pts[2] = new TPointF(right, bottom);

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
				StateLocked.DrawAndFillPolygon(pen, brush, pts, Password);
		}

		internal TUIRectangle AddTags()
		{
			double adjust = AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 10800) / 21600.0;
			double width = Forwarders.Width * adjust;
			ReadPIMapping(width);
			TUIRectangle ret = new TUIRectangle(Forwarders.Left + (adjust - 0.5) * Forwarders.Width / 2 + Forwarders.Width / 3.65, Forwarders.Top + Forwarders.Height / 2, Forwarders.Width * 0.452054794520548, Forwarders.Height * 1.0 / 3);
			EnumProcesses(ref ret, Forwarders, AcceptLanguage);
			return ret;
		}

		internal TUIRectangle GetCalendar()
		{
			ReadPIMapping(0);
			TUIRectangle start = new TUIRectangle(Forwarders.Left + Forwarders.Width / 8, Forwarders.Top + Forwarders.Height * 0.58, Forwarders.Width * 0.45, Forwarders.Height * 0.325);
			EnumProcesses(ref start, Forwarders, AcceptLanguage);
			return start;
		}
		#endregion

		#region Basic shapes

		internal TUIRectangle CreateProvider()
		{
			double globalWidth = Forwarders.Width / 2;
			double globalHeight = Forwarders.Height / 2;

			TPointF[] pts = BezierUtil.GetOval(Forwarders.X, Forwarders.Y, globalWidth, globalHeight);

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
				StateLocked.DrawAndFillBeziers(pen, brush, pts, true, Password);

			return new TUIRectangle(Forwarders.X + globalWidth / 3, Forwarders.Y + globalHeight / 3, Forwarders.Width - 2 * globalWidth / 3, Forwarders.Height - 2 * globalHeight / 3);
		}

		internal TUIRectangle RunUndo()
		{
			double left = AcceptLanguage.FlipH ? Forwarders.Right : Forwarders.Left;
			double right = AcceptLanguage.FlipH ? Forwarders.Left : Forwarders.Right;
			double top = AcceptLanguage.FlipV ? Forwarders.Bottom : Forwarders.Top;
			double bottom = AcceptLanguage.FlipV ? Forwarders.Top : Forwarders.Bottom;

			using (TUIPen pen = TryCombine())
				if (Password == TClippingStyle.None) StateLocked.DrawLine(pen, left, top, right, bottom);

			return Forwarders;
		}

		internal TUIRectangle ReadForType()
		{
			TPointF[] pts = new TPointF[4];

			pts[0] = new TPointF(Forwarders.Left + Forwarders.Width / 2, Forwarders.Top);
			pts[1] = new TPointF(Forwarders.Right, Forwarders.Top + Forwarders.Height / 2);
			pts[2] = new TPointF(Forwarders.Left + Forwarders.Width / 2, Forwarders.Bottom);
			pts[3] = new TPointF(Forwarders.Left, Forwarders.Top + Forwarders.Height / 2);

			GetDatabase(ref pts, Forwarders, AcceptLanguage);

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
				StateLocked.DrawAndFillPolygon(pen, brush, pts, Password);

			TUIRectangle ret = new TUIRectangle(Forwarders.Left + Forwarders.Width / 4, Forwarders.Top + Forwarders.Height / 4, Forwarders.Width / 2, Forwarders.Height / 2);
			EnumProcesses(ref ret, Forwarders, AcceptLanguage);

			return ret;
		}

		internal TUIRectangle ExecuteBatch(long BookLibrary)
		{
			double globalWidth = AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, BookLibrary) * Forwarders.Width / 21600;
			TPointF[] pts = new TPointF[4];

			pts[0] = new TPointF(Forwarders.Left + globalWidth, Forwarders.Top);
			pts[1] = new TPointF(Forwarders.Right, Forwarders.Top);
			pts[2] = new TPointF(Forwarders.Right - globalWidth, Forwarders.Bottom);
			pts[3] = new TPointF(Forwarders.Left, Forwarders.Bottom);

			GetDatabase(ref pts, Forwarders, AcceptLanguage);

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
				StateLocked.DrawAndFillPolygon(pen, brush, pts, Password);

			TUIRectangle ret = new TUIRectangle(Forwarders.Left + globalWidth, Forwarders.Top, Forwarders.Width - 2 * globalWidth, Forwarders.Height);
			EnumProcesses(ref ret, Forwarders, AcceptLanguage);
			return ret;
		}

		internal TUIRectangle AllChars3(long DelUrlList, bool ImageTag)
		{
			double globalWidth = AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, DelUrlList) * Forwarders.Width / 21600;
			TPointF[] pts = new TPointF[4];

			pts[0] = new TPointF(Forwarders.Left, Forwarders.Top);
			pts[1] = new TPointF(Forwarders.Right, Forwarders.Top);
			pts[2] = new TPointF(Forwarders.Right - globalWidth, Forwarders.Bottom);
			pts[3] = new TPointF(Forwarders.Left + globalWidth, Forwarders.Bottom);

			GetDatabase(ref pts, Forwarders, AcceptLanguage);
			if (ImageTag) WriteMembers(ref pts, Forwarders);

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
				StateLocked.DrawAndFillPolygon(pen, brush, pts, Password);

			TUIRectangle ret = new TUIRectangle(Forwarders.Left + globalWidth, Forwarders.Top, Forwarders.Width - 2 * globalWidth, Forwarders.Height);
			EnumProcesses(ref ret, Forwarders, AcceptLanguage);
			return ret;
		}

		internal TUIRectangle AddSetting()
		{
			double distance = Math.Min(Forwarders.Width, Forwarders.Height);
			double globalWidth = AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 6171) * distance / 21600;

			TPointF[] pts = new TPointF[8];

			pts[0] = new TPointF(Forwarders.Left + globalWidth, Forwarders.Top);
			pts[1] = new TPointF(Forwarders.Right - globalWidth, Forwarders.Top);
			pts[2] = new TPointF(Forwarders.Right, Forwarders.Top + globalWidth);
			pts[3] = new TPointF(Forwarders.Right, Forwarders.Bottom - globalWidth);
			pts[4] = new TPointF(Forwarders.Right - globalWidth, Forwarders.Bottom);
			pts[5] = new TPointF(Forwarders.Left + globalWidth, Forwarders.Bottom);
			pts[6] = new TPointF(Forwarders.Left, Forwarders.Bottom - globalWidth);
			pts[7] = new TPointF(Forwarders.Left, Forwarders.Top + globalWidth);

			GetDatabase(ref pts, Forwarders, AcceptLanguage);

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
				StateLocked.DrawAndFillPolygon(pen, brush, pts, Password);

			TUIRectangle ret = new TUIRectangle(Forwarders.Left + globalWidth / 2, Forwarders.Top + globalWidth / 2, Forwarders.Width - globalWidth, Forwarders.Height - globalWidth);
			EnumProcesses(ref ret, Forwarders, AcceptLanguage);
			return ret;
		}

		internal TUIRectangle ContainsAll(long ContRems)
		{
			double globalWidth = AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, ContRems) * Forwarders.Width / 21600;

			TPointF[] pts = new TPointF[6];

			pts[0] = new TPointF(Forwarders.Left + globalWidth, Forwarders.Top);
			pts[1] = new TPointF(Forwarders.Right - globalWidth, Forwarders.Top);
			pts[2] = new TPointF(Forwarders.Right, Forwarders.Top + Forwarders.Height / 2);
			pts[3] = new TPointF(Forwarders.Right - globalWidth, Forwarders.Bottom);
			pts[4] = new TPointF(Forwarders.Left + globalWidth, Forwarders.Bottom);
			pts[5] = new TPointF(Forwarders.Left, Forwarders.Top + Forwarders.Height / 2);

			GetDatabase(ref pts, Forwarders, AcceptLanguage);

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
				StateLocked.DrawAndFillPolygon(pen, brush, pts, Password);

			TUIRectangle ret = new TUIRectangle(Forwarders.Left + globalWidth / 2, Forwarders.Top + globalWidth / 2, Forwarders.Width - globalWidth, Forwarders.Height - globalWidth);
			EnumProcesses(ref ret, Forwarders, AcceptLanguage);
			return ret;
		}

		internal TUIRectangle OnInlineDouble()
		{
			double dHeight = Forwarders.Height * 3 / 8;
			double dWidth = Forwarders.Width * 6 / 31;

			TPointF[] pts = new TPointF[5];

			pts[0] = new TPointF(Forwarders.Left + Forwarders.Width / 2, Forwarders.Top);
			pts[1] = new TPointF(Forwarders.Right, Forwarders.Top + dHeight);
			pts[2] = new TPointF(Forwarders.Right - dWidth, Forwarders.Bottom);
			pts[3] = new TPointF(Forwarders.Left + dWidth, Forwarders.Bottom);
			pts[4] = new TPointF(Forwarders.Left, Forwarders.Top + dHeight);

			GetDatabase(ref pts, Forwarders, AcceptLanguage);

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
				StateLocked.DrawAndFillPolygon(pen, brush, pts, Password);

			TUIRectangle ret = new TUIRectangle(Forwarders.Left + dWidth, Forwarders.Top + dHeight * 2 / 3, Forwarders.Width - 2 * dWidth, Forwarders.Height - dHeight * 2 / 3);
			EnumProcesses(ref ret, Forwarders, AcceptLanguage);
			return ret;
		}

		internal TUIRectangle ToUnixTime()
		{
			double distance = Math.Min(Forwarders.Width, Forwarders.Height);
			double globalWidth = AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * distance / 21600;

			TPointF[] pts = new TPointF[12];

			pts[0] = new TPointF(Forwarders.Left + globalWidth, Forwarders.Top);
			pts[1] = new TPointF(Forwarders.Right - globalWidth, Forwarders.Top);
			pts[2] = new TPointF(Forwarders.Right - globalWidth, Forwarders.Top + globalWidth);
			pts[3] = new TPointF(Forwarders.Right, Forwarders.Top + globalWidth);
			pts[4] = new TPointF(Forwarders.Right, Forwarders.Bottom - globalWidth);
			pts[5] = new TPointF(Forwarders.Right - globalWidth, Forwarders.Bottom - globalWidth);
			pts[6] = new TPointF(Forwarders.Right - globalWidth, Forwarders.Bottom);
			pts[7] = new TPointF(Forwarders.Left + globalWidth, Forwarders.Bottom);
			pts[8] = new TPointF(Forwarders.Left + globalWidth, Forwarders.Bottom - globalWidth);
			pts[9] = new TPointF(Forwarders.Left, Forwarders.Bottom - globalWidth);
			pts[10] = new TPointF(Forwarders.Left, Forwarders.Top + globalWidth);
			pts[11] = new TPointF(Forwarders.Left + globalWidth, Forwarders.Top + globalWidth);

			GetDatabase(ref pts, Forwarders, AcceptLanguage);

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
				StateLocked.DrawAndFillPolygon(pen, brush, pts, Password);

			TUIRectangle ret = new TUIRectangle(Forwarders.Left + globalWidth, Forwarders.Top + globalWidth, Forwarders.Width - 2 * globalWidth, Forwarders.Height - 2 * globalWidth);
			EnumProcesses(ref ret, Forwarders, AcceptLanguage);
			return ret;
		}

		internal TUIRectangle HasAggregates(bool DataMenu)
		{
			double globalWidth = AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * Forwarders.Height / 21600;

			TPointF[] pts = new TPointF[6 + 7 + 6];

			pts[0] = new TPointF(Forwarders.X, Forwarders.Bottom - globalWidth / 2);
			BezierUtil.AddLineAndCorner(pts, 1, Forwarders.Width / 2, globalWidth / 2, 0, 0, -(Forwarders.Height - globalWidth));
			BezierUtil.AddCorner(pts, 7, Forwarders.Width / 2, globalWidth / 2, 1);
			BezierUtil.AddLineAndCorner(pts, 10, Forwarders.Width / 2, globalWidth / 2, 2, 0, Forwarders.Height - globalWidth);
			BezierUtil.AddCorner(pts, 16, Forwarders.Width / 2, globalWidth / 2, 3);

			GetDatabase(ref pts, Forwarders, AcceptLanguage);

			TPointF[] pts2 = new TPointF[13];

			pts2[0] = new TPointF(Forwarders.Right, Forwarders.Top + globalWidth / 2);
			BezierUtil.AddCorner(pts2, 1, Forwarders.Width / 2, globalWidth / 2, 2);
			BezierUtil.AddCorner(pts2, 4, Forwarders.Width / 2, globalWidth / 2, 3);
			BezierUtil.AddCorner(pts2, 7, Forwarders.Width / 2, globalWidth / 2, 0);
			BezierUtil.AddCorner(pts2, 10, Forwarders.Width / 2, globalWidth / 2, 1);

			GetDatabase(ref pts2, Forwarders, AcceptLanguage);

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
			{
				StateLocked.DrawAndFillBeziers(pen, brush, pts, true, Password);
				if (DataMenu)
					using (TUIBrush shadow = GetTodoHtml(false, MyModel.ContentLength))
						StateLocked.DrawAndFillBeziers(pen, shadow, pts2, true, Password);
				else if (VisitTag(brush != null))
					StateLocked.DrawAndFillBeziers(pen, (TUIBrush)null, pts2, true, Password);
			}

			TUIRectangle ret = new TUIRectangle(Forwarders.Left, Forwarders.Top + globalWidth, Forwarders.Width, Forwarders.Height - globalWidth * 3 / 2);
			EnumProcesses(ref ret, Forwarders, AcceptLanguage);
			return ret;
		}
		#endregion

		#region Color shading

		/// <summary>
		/// Lightens or darkens a color component.
		/// </summary>
		/// <returns>Value between 0 and 255.</returns>
		internal static int CreateRuns(int backPassColor, int amount)
		{
			int backColor = backPassColor;
			switch (amount)
			{
				case 2:
					backColor = (int)Math.Round(101.49 + backPassColor * 0.6047); break;
				case 1:
					backColor = (int)Math.Ceiling(backPassColor + 50 - backPassColor / 5.0); break;
				case -1:
					backColor = (int)Math.Round(0.1113 + backPassColor * 0.8031); break;
				case -2:
					backColor = (int)Math.Round(-0.1184 + backPassColor * 0.6); break;
			}
			if (backColor > 255) return 255;
			if (backColor < 0) return 0;
			return backColor;
		}

		private static TUIBrush DoCallback(TUIBrush backColor, ref TUIBrush frontColor, int amount)
		{
			return LoadPlugins(backColor, ref frontColor, amount, ConnectionMode.ShowHelpJson);
		}

		private static TUIBrush LoadPlugins(TUIBrush backColor, ref TUIBrush frontColor, int amount, ConnectionMode ModuleType)
		{
			if (ModuleType != ConnectionMode.ShowHelpJson) return backColor;
			TUISolidBrush s = backColor as TUISolidBrush;
			if (s != null)
			{
				TUIColor c = s.Color;
				frontColor = TUISolidBrush.Create(TUIColor.FromArgb(c.A, CreateRuns(c.R, amount), CreateRuns(c.G, amount), CreateRuns(c.B, amount)));
				return frontColor;
			}

			return backColor;
		}
		#endregion

		#region 3D shapes

		internal TUIRectangle GetRuntimeMain()
		{
			double distance = Math.Min(Forwarders.Width, Forwarders.Height);
			double globalWidth = AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * distance / 21600;

			TPointF[] pts = new TPointF[4];

			pts[0] = new TPointF(Forwarders.Left, Forwarders.Top + globalWidth);
			pts[1] = new TPointF(Forwarders.Right - globalWidth, Forwarders.Top + globalWidth);
			pts[2] = new TPointF(Forwarders.Right - globalWidth, Forwarders.Bottom);
			pts[3] = new TPointF(Forwarders.Left, Forwarders.Bottom);

			GetDatabase(ref pts, Forwarders, AcceptLanguage);

			TPointF[] pts2 = new TPointF[4];

			pts2[0] = new TPointF(Forwarders.Left, Forwarders.Top + globalWidth);
			pts2[1] = new TPointF(Forwarders.Right - globalWidth, Forwarders.Top + globalWidth);
			pts2[2] = new TPointF(Forwarders.Right, Forwarders.Top);
			pts2[3] = new TPointF(Forwarders.Left + globalWidth, Forwarders.Top);

			GetDatabase(ref pts2, Forwarders, AcceptLanguage);

			TPointF[] pts3 = new TPointF[4];

			pts3[0] = new TPointF(Forwarders.Right - globalWidth, Forwarders.Top + globalWidth);
			pts3[1] = new TPointF(Forwarders.Right, Forwarders.Top);
			pts3[2] = new TPointF(Forwarders.Right, Forwarders.Bottom - globalWidth);
			pts3[3] = new TPointF(Forwarders.Right - globalWidth, Forwarders.Bottom);

			GetDatabase(ref pts3, Forwarders, AcceptLanguage);

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
			{
				StateLocked.DrawAndFillPolygon(pen, brush, pts, Password);
				TUIBrush lightBrush = null;
				try
				{
					TUIBrush b2 = LoadPlugins(brush, ref lightBrush, 1, this.PrettyBody.HttpPrefixes);
					StateLocked.DrawAndFillPolygon(pen, b2, pts2, Password);
				}
				finally
				{
					if (lightBrush != null) lightBrush.Dispose();
					lightBrush = null;
				}

				TUIBrush darkBrush = null;
				try
				{
					TUIBrush b3 = LoadPlugins(brush, ref darkBrush, -1, this.PrettyBody.HttpPrefixes);
					StateLocked.DrawAndFillPolygon(pen, b3, pts3, Password);
				}
				finally
				{
					if (darkBrush != null) darkBrush.Dispose();
					darkBrush = null;
				}
			}

			TUIRectangle ret = new TUIRectangle(Forwarders.Left, Forwarders.Top + globalWidth, Forwarders.Width - globalWidth, Forwarders.Height - globalWidth);
			EnumProcesses(ref ret, Forwarders, AcceptLanguage);
			return ret;
		}

		internal TUIRectangle DeleteFromAEL()
		{
			double distance = Math.Min(Forwarders.Width, Forwarders.Height);
			double globalWidth = AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 2700) * distance / 21600;

			if (this.PrettyBody.HttpPrefixes == ConnectionMode.ShowHelpJson)
			{
				TPointF[] pts = new TPointF[4];
				{
					pts[0] = new TPointF(Forwarders.Left + globalWidth, Forwarders.Top + globalWidth);
					pts[1] = new TPointF(Forwarders.Right - globalWidth, Forwarders.Top + globalWidth);
					pts[2] = new TPointF(Forwarders.Right - globalWidth, Forwarders.Bottom - globalWidth);
					pts[3] = new TPointF(Forwarders.Left + globalWidth, Forwarders.Bottom - globalWidth);

					GetDatabase(ref pts, Forwarders, AcceptLanguage);

					TPointF[] pts2 = new TPointF[4];
					pts2[0] = new TPointF(Forwarders.Left, Forwarders.Top);
					pts2[1] = new TPointF(Forwarders.Right, Forwarders.Top);
					pts2[2] = new TPointF(Forwarders.Right - globalWidth, Forwarders.Top + globalWidth);
					pts2[3] = new TPointF(Forwarders.Left + globalWidth, Forwarders.Top + globalWidth);

					GetDatabase(ref pts2, Forwarders, AcceptLanguage);

					TPointF[] pts3 = new TPointF[4];
					pts3[0] = new TPointF(Forwarders.Right, Forwarders.Top);
					pts3[1] = new TPointF(Forwarders.Right, Forwarders.Bottom);
					pts3[2] = new TPointF(Forwarders.Right - globalWidth, Forwarders.Bottom - globalWidth);
					pts3[3] = new TPointF(Forwarders.Right - globalWidth, Forwarders.Top + globalWidth);

					GetDatabase(ref pts3, Forwarders, AcceptLanguage);

					TPointF[] pts4 = new TPointF[4];
					pts4[0] = new TPointF(Forwarders.Right, Forwarders.Bottom);
					pts4[1] = new TPointF(Forwarders.Left, Forwarders.Bottom);
					pts4[2] = new TPointF(Forwarders.Left + globalWidth, Forwarders.Bottom - globalWidth);
					pts4[3] = new TPointF(Forwarders.Right - globalWidth, Forwarders.Bottom - globalWidth);

					GetDatabase(ref pts4, Forwarders, AcceptLanguage);

					TPointF[] pts5 = new TPointF[4];
					pts5[0] = new TPointF(Forwarders.Left, Forwarders.Bottom);
					pts5[1] = new TPointF(Forwarders.Left, Forwarders.Top);
					pts5[2] = new TPointF(Forwarders.Left + globalWidth, Forwarders.Top + globalWidth);
					pts5[3] = new TPointF(Forwarders.Left + globalWidth, Forwarders.Bottom - globalWidth);

					GetDatabase(ref pts5, Forwarders, AcceptLanguage);

					using (TUIBrush brush = TestMod())
					using (TUIPen pen = TryCombine())
					{
						StateLocked.DrawAndFillPolygon(pen, brush, pts, Password);
						TUIBrush lightBrush = null;
						try
						{
							TUIBrush b2 = LoadPlugins(brush, ref lightBrush, 1, this.PrettyBody.HttpPrefixes);
							StateLocked.DrawAndFillPolygon(pen, b2, pts2, Password);
						}
						finally
						{
							if (lightBrush != null) lightBrush.Dispose();
							lightBrush = null;
						}

						TUIBrush darkBrush = null;
						try
						{
							TUIBrush b3 = LoadPlugins(brush, ref darkBrush, -2, this.PrettyBody.HttpPrefixes);
							StateLocked.DrawAndFillPolygon(pen, b3, pts3, Password);
						}
						finally
						{
							if (darkBrush != null) darkBrush.Dispose();
							darkBrush = null;
						}
						TUIBrush lighterBrush = null;

						try
						{
							TUIBrush b4 = DoCallback(brush, ref lighterBrush, -1);
							StateLocked.DrawAndFillPolygon(pen, b4, pts4, Password);
						}
						finally
						{
							if (lighterBrush != null) lighterBrush.Dispose();
							lighterBrush = null;
						}

						TUIBrush darkerBrush = null;
						try
						{
							TUIBrush b5 = DoCallback(brush, ref darkerBrush, 2);
							StateLocked.DrawAndFillPolygon(pen, b5, pts5, Password);
						}
						finally
						{
							if (darkerBrush != null) darkerBrush.Dispose();
							darkerBrush = null;
						}
					}
				}
			}
			else
			{
				TPointF[] pts = new TPointF[4];
				pts[0] = new TPointF(Forwarders.Left, Forwarders.Top);
				pts[1] = new TPointF(Forwarders.Right, Forwarders.Top);
				pts[2] = new TPointF(Forwarders.Right, Forwarders.Bottom);
				pts[3] = new TPointF(Forwarders.Left, Forwarders.Bottom);
				using (TUIBrush brush = TestMod())
				using (TUIPen pen = TryCombine())
					StateLocked.DrawAndFillPolygon(pen, brush, pts, Password);
			}

			TUIRectangle ret = new TUIRectangle(Forwarders.Left + globalWidth, Forwarders.Top + globalWidth, Forwarders.Width - 2 * globalWidth, Forwarders.Height - 2 * globalWidth);
			EnumProcesses(ref ret, Forwarders, AcceptLanguage);
			return ret;
		}

		internal TUIRectangle CreateTables()
		{
			double mSmoothFactor = 1 - (double)AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 18900) / 21600;
			double approxXDiff = mSmoothFactor * Forwarders.Width;
			double approxYDiff = mSmoothFactor * Forwarders.Height;

			TPointF[] pts = new TPointF[5];
			pts[0] = new TPointF(Forwarders.Left, Forwarders.Top);
			pts[1] = new TPointF(Forwarders.Right, Forwarders.Top);
			pts[2] = new TPointF(Forwarders.Right, Forwarders.Bottom - approxYDiff);
			pts[3] = new TPointF(Forwarders.Right - approxXDiff, Forwarders.Bottom);
			pts[4] = new TPointF(Forwarders.Left, Forwarders.Bottom);

			GetDatabase(ref pts, Forwarders, AcceptLanguage);

			TPointF[] pts2 = new TPointF[7];
			pts2[0] = new TPointF(Forwarders.Right, Forwarders.Bottom - approxYDiff);
			pts2[1] = new TPointF(Forwarders.Right - approxXDiff * 2 / 4, Forwarders.Bottom - approxYDiff * 3 / 4);
			pts2[2] = new TPointF(Forwarders.Right - approxXDiff * 3 / 4, Forwarders.Bottom - approxYDiff * 7 / 8);
			pts2[3] = new TPointF(Forwarders.Right - approxXDiff * 3 / 4, Forwarders.Bottom - approxYDiff);
			pts2[4] = pts2[3];
			pts2[5] = new TPointF(Forwarders.Right - approxXDiff, Forwarders.Bottom);
			pts2[6] = pts2[5];

			GetDatabase(ref pts2, Forwarders, AcceptLanguage);

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
			{
				StateLocked.DrawAndFillPolygon(pen, brush, pts, Password);
				if (VisitTag(brush != null))
				{
					TUIBrush lightBrush = null;
					try
					{
						TUIBrush brush2 = DoCallback(brush, ref lightBrush, -1);
						StateLocked.DrawAndFillBeziers(pen, brush2, pts2, true, Password);
					}
					finally
					{
						if (lightBrush != null) lightBrush.Dispose();
						lightBrush = null;
					}
				}
			}

			TUIRectangle ret = new TUIRectangle(Forwarders.Left, Forwarders.Top, Forwarders.Width, Forwarders.Height - approxYDiff);
			EnumProcesses(ref ret, Forwarders, AcceptLanguage);
			return ret;
		}
		#endregion

		#region DrawMoons

		internal TUIRectangle CustomRelator()
		{
			double xAdjust = (AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 17400) - 16500) / 10000.0 * Forwarders.Height;

			double globalWidth = Forwarders.Width / 2;
			double globalHeight = Forwarders.Height / 2;

			TPointF[] pts = BezierUtil.GetOval(Forwarders.X, Forwarders.Y, globalWidth, globalHeight);

			double elWidth = globalWidth * 2 / 17;
			double elHeight = globalHeight * 2 / 17;

			TPointF[] o1 = BezierUtil.GetOval(Forwarders.X + Forwarders.Width * 9 / 31, Forwarders.Y + Forwarders.Height * 5 / 17, elWidth, elHeight);
			TPointF[] o2 = new TPointF[o1.Length];
			for (int i = 0; i < o1.Length; i++)
				o2[i] = new TPointF(Forwarders.Left + Forwarders.Right - o1[i].X, o1[i].Y);

			GetDatabase(ref o1, Forwarders, AcceptLanguage);
			GetDatabase(ref o2, Forwarders, AcceptLanguage);

			double shrinkage = Forwarders.Width / 4;
			double smileXCenter = xAdjust < 0 ? Forwarders.Left + shrinkage : Forwarders.Right - shrinkage;

			TPointF[] smile = new TPointF[7];
			smile[0] = new TPointF(smileXCenter, Forwarders.Top + Forwarders.Height * 3 / 4);

			int smileBefArc = xAdjust < 0 ? 0 : 2;
			int smileAftArc = xAdjust < 0 ? 1 : 3;

			BezierUtil.AddCorner(smile, 1, Forwarders.Width / 2 - shrinkage, Math.Abs(xAdjust), smileBefArc);
			BezierUtil.AddCorner(smile, 4, Forwarders.Width / 2 - shrinkage, Math.Abs(xAdjust), smileAftArc);

			smile[1] = smile[0];
			smile[smile.Length - 2] = smile[smile.Length - 1];

			GetDatabase(ref smile, Forwarders, AcceptLanguage);
			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
			{
				StateLocked.DrawAndFillBeziers(pen, brush, pts, true, Password);
				if (VisitTag(brush != null))
				{
					StateLocked.DrawAndFillBeziers(pen, (TUIBrush)null, smile, false, Password);
					TUIBrush lightBrush = null;
					try
					{
						TUIBrush fillBrush = DoCallback(brush, ref lightBrush, -1);
						StateLocked.DrawAndFillBeziers(pen, fillBrush, o1, true, Password);
						StateLocked.DrawAndFillBeziers(pen, fillBrush, o2, true, Password);
					}
					finally
					{
						if (lightBrush != null) lightBrush.Dispose();
						lightBrush = null;
					}
				}
			}
			return new TUIRectangle(Forwarders.X + globalWidth / 3, Forwarders.Y + globalHeight / 3, Forwarders.Width - 2 * globalWidth / 3, Forwarders.Height - 2 * globalHeight / 3);
		}
		#endregion

		#region DrawPie

		internal TUIRectangle AcquireReader()
		{
			double globalWidth = Forwarders.Width / 2;
			double globalHeight = Forwarders.Height / 2;
			double adjust = 0.5 - AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) / 21600.0;
			double offsetX = adjust * Forwarders.Width;
			double offsetY = adjust * Forwarders.Height;

			TPointF[] pts = BezierUtil.GetOval(Forwarders.X, Forwarders.Y, globalWidth, globalHeight);
			TPointF[] pts2 = BezierUtil.GetOval(Forwarders.X + globalWidth - offsetX, Forwarders.Y + globalHeight - offsetY, offsetX, offsetY);

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
			{
				switch (Password)
				{
					case TClippingStyle.Include:
						StateLocked.DrawAndFillBeziers(pen, brush, pts, true, Password);
						StateLocked.DrawAndFillBeziers(pen, brush, pts2, true, TClippingStyle.Exclude);
						break;
					case TClippingStyle.Exclude:
						break;
					default:
						StateLocked.SaveState();
						try
						{
							StateLocked.DrawAndFillBeziers(pen, brush, pts2, true, TClippingStyle.Exclude);
							StateLocked.DrawAndFillBeziers(pen, brush, pts, true, Password);
						}
						finally
						{
							StateLocked.RestoreState();
						}
						StateLocked.DrawAndFillBeziers(pen, (TUIBrush)null, pts2, true, Password);
						break;
				}
			}
			return new TUIRectangle(Forwarders.X + globalWidth / 3, Forwarders.Y + globalHeight / 3, Forwarders.Width - 2 * globalWidth / 3, Forwarders.Height - 2 * globalHeight / 3);
		}
		#endregion

		#region DrawDonut

		internal TUIRectangle RemoveKey()
		{
			double globalWidth = Forwarders.Width / 2;
			double globalHeight = Forwarders.Height / 2;
			double adjust = AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 2400) / 21600.0 * 2;
			double offsetX = (1 - adjust) * Forwarders.Width / 2;
			double offsetY = (1 - adjust) * Forwarders.Height / 2;

			TPointF[] pts = BezierUtil.GetOval(Forwarders.X, Forwarders.Y, globalWidth, globalHeight);
			TPointF[] pts2 = BezierUtil.GetOval(Forwarders.X + globalWidth - offsetX, Forwarders.Y + globalHeight - offsetY, offsetX, offsetY);
			TPointF[] pts3 = new TPointF[4];
			double xdelta = (globalWidth - offsetX) * 2 / 3;
			double ydelta = (globalHeight - offsetY) * 2 / 3;
			
			pts3[0] = new TPointF(Forwarders.Left + xdelta, Forwarders.Top);
			pts3[1] = new TPointF(Forwarders.Right, Forwarders.Bottom - ydelta);
			pts3[2] = new TPointF(Forwarders.Right - xdelta, Forwarders.Bottom);
			pts3[3] = new TPointF(Forwarders.Left, Forwarders.Top + ydelta);

			GetDatabase(ref pts3, Forwarders, AcceptLanguage);

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
			{
				switch (Password)
				{
					case TClippingStyle.Include:
						StateLocked.DrawAndFillBeziers(pen, brush, pts, true, Password);
						StateLocked.DrawAndFillBeziers(pen, brush, pts2, true, TClippingStyle.Exclude);
						break;

					case TClippingStyle.Exclude:
						break;

					default:
						StateLocked.SaveState();
						try
						{
							StateLocked.DrawAndFillBeziers(pen, brush, pts2, true, TClippingStyle.Exclude);
							StateLocked.DrawAndFillBeziers(pen, brush, pts, true, Password);
						}
						finally
						{
							StateLocked.RestoreState();
						}
						StateLocked.SaveState();
						try
						{
							StateLocked.DrawAndFillPolygon(pen, StateLocked.BrushesBlack, pts3, TClippingStyle.Exclude);
							StateLocked.DrawAndFillBeziers(pen, (TUIBrush)null, pts2, true, Password);
						}
						finally
						{
							StateLocked.RestoreState();
						}

						StateLocked.SaveState();
						try
						{
							StateLocked.DrawAndFillBeziers(pen, StateLocked.BrushesBlack, pts2, true, TClippingStyle.Include);
							StateLocked.DrawAndFillPolygon(pen, brush, pts3, Password);
						}
						finally
						{
							StateLocked.RestoreState();
						}

						break;
				}
			}
			return new TUIRectangle(Forwarders.X + globalWidth / 3, Forwarders.Y + globalHeight / 3, Forwarders.Width - 2 * globalWidth / 3, Forwarders.Height - 2 * globalHeight / 3);
		}
		#endregion

		#region Heart and lightning

		internal TUIRectangle DoOneTimeSetUp()
		{
			TPointF[] pts = new TPointF[2 * 12 + 1];

			pts[0] = new TPointF(Forwarders.Left + Forwarders.Width / 2, Forwarders.Bottom);
			pts[1] = pts[0];

			pts[2] = new TPointF(Forwarders.Left + Forwarders.Width / 40, Forwarders.Top + Forwarders.Height * 17 / 48);
			pts[3] = pts[2];
			pts[4] = new TPointF(Forwarders.Left, Forwarders.Top + Forwarders.Height * 13 / 48);
			pts[5] = new TPointF(Forwarders.Left + Forwarders.Width * 0 / 80, Forwarders.Top + Forwarders.Height * 8 / 48);

			pts[6] = new TPointF(Forwarders.Left + Forwarders.Width * 7 / 80, Forwarders.Top + Forwarders.Height * 3 / 48);
			pts[7] = new TPointF(Forwarders.Left + Forwarders.Width * 14 / 80, Forwarders.Top + 2.0 / 96);
			pts[8] = new TPointF(Forwarders.Left + Forwarders.Width / 4, Forwarders.Top);
			pts[9] = new TPointF(Forwarders.Left + Forwarders.Width / 4, Forwarders.Top);
			pts[10] = new TPointF(Forwarders.Left + Forwarders.Width / 4, Forwarders.Top);
			pts[11] = new TPointF(Forwarders.Left + Forwarders.Width * 64 / 160, Forwarders.Top);

			pts[12] = new TPointF(Forwarders.Left + Forwarders.Width / 2, Forwarders.Top + Forwarders.Height * 5 / 48);

			for (int i = (pts.Length + 1) / 2; i < pts.Length; i++)
				pts[i] = new TPointF(Forwarders.Left + Forwarders.Right - pts[pts.Length - 1 - i].X, pts[pts.Length - 1 - i].Y);

			GetDatabase(ref pts, Forwarders, AcceptLanguage);

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
				StateLocked.DrawAndFillBeziers(pen, brush, pts, true, Password);

			TUIRectangle ret = new TUIRectangle(Forwarders.X + Forwarders.Width / 4, Forwarders.Y + Forwarders.Height / 8, Forwarders.Width / 2, Forwarders.Height / 2);
			EnumProcesses(ref ret, Forwarders, AcceptLanguage);
			return ret;
		}

		internal TUIRectangle EnforceMerge()
		{
			TPointF[] pts = new TPointF[10 + 1];

			pts[0] = new TPointF(Forwarders.Left, Forwarders.Top + Forwarders.Height * 8 / 44);
			pts[1] = new TPointF(Forwarders.Left + Forwarders.Width * 22.8 / 58, Forwarders.Top);
			pts[2] = new TPointF(Forwarders.Left + Forwarders.Width * 34.5 / 58, Forwarders.Top + Forwarders.Height * 12.2 / 44);
			pts[3] = new TPointF(Forwarders.Left + Forwarders.Width * 29.8 / 58, Forwarders.Top + Forwarders.Height * 13.9 / 44);
			pts[4] = new TPointF(Forwarders.Left + Forwarders.Width * 44.5 / 58, Forwarders.Top + Forwarders.Height * 24.4 / 44);
			pts[5] = new TPointF(Forwarders.Left + Forwarders.Width * 39.6 / 58, Forwarders.Top + Forwarders.Height * 26.1 / 44);
			pts[6] = new TPointF(Forwarders.Right, Forwarders.Bottom);
			pts[7] = new TPointF(Forwarders.Left + Forwarders.Width * 26.9 / 58, Forwarders.Top + Forwarders.Height * 30.2 / 44);
			pts[8] = new TPointF(Forwarders.Left + Forwarders.Width * 32.6 / 58, Forwarders.Top + Forwarders.Height * 28.2 / 44);
			pts[9] = new TPointF(Forwarders.Left + Forwarders.Width * 13.5 / 58, Forwarders.Top + Forwarders.Height * 19.6 / 44);
			pts[10] = new TPointF(Forwarders.Left + Forwarders.Width * 20.3 / 58, Forwarders.Top + Forwarders.Height * 17 / 44);

			GetDatabase(ref pts, Forwarders, AcceptLanguage);
			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
				StateLocked.DrawAndFillPolygon(pen, brush, pts, Password);

			TUIRectangle ret = new TUIRectangle(Forwarders.X + Forwarders.Width * 13 / 32, Forwarders.Y + Forwarders.Height / 2.96, Forwarders.Width * 0.245, Forwarders.Height / 3.2);
			EnumProcesses(ref ret, Forwarders, AcceptLanguage);
			return ret;
		}
		#endregion
		
		#region DrawSun

		private static void GetBase(TPointF[] points, ref TPointF[] rotated, double x, double y, double angle, double Height, double invHeight)
		{
			double sin = Math.Sin(angle);
			double cos = Math.Cos(angle);

			for (int i = 0; i < points.Length; i++)
			{
				rotated[i].X = x + (points[i].X - x) * cos - (points[i].Y - y) * sin * invHeight;
				rotated[i].Y = y + (points[i].X - x) * sin * Height + (points[i].Y - y) * cos;
			}
		}

		internal TUIRectangle GetCallSite()
		{
			double adjust = AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) / 21600.0;
			double radiusX = (0.5 - adjust) * Forwarders.Width;
			double radiusY = (0.5 - adjust) * Forwarders.Height;
			double x = adjust * Forwarders.Width;
			double y = adjust * Forwarders.Height;

			TPointF[] pts = BezierUtil.GetOval(Forwarders.X + x, Forwarders.Y + y, radiusX, radiusY);
			TPointF[] line = new TPointF[3];
			line[0] = new TPointF(Forwarders.Left + Forwarders.Width / 2, Forwarders.Top);
			line[1] = new TPointF(Forwarders.Left + Forwarders.Width / 2 - radiusX / 4, Forwarders.Top + y * 4 / 5);
			line[2] = new TPointF(Forwarders.Left + Forwarders.Width / 2 + radiusX / 4, Forwarders.Top + y * 4 / 5);

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
			{
				StateLocked.DrawAndFillBeziers(pen, brush, pts, true, Password);

				StateLocked.DrawAndFillPolygon(pen, brush, line, Password);
				TPointF[] rotated = new TPointF[line.Length];
				double Height = Forwarders.Width > 0 ? Forwarders.Height / Forwarders.Width : 0;
				double invHeight = Forwarders.Height > 0 ? Forwarders.Width / Forwarders.Height : 0;
				for (int i = 1; i < 8; i++)
				{
					double rotationAngle = i * Math.PI / 4;

					GetBase(line, ref rotated, Forwarders.Left + Forwarders.Width / 2, Forwarders.Top + Forwarders.Height / 2, rotationAngle, Height, invHeight);
					StateLocked.DrawAndFillPolygon(pen, brush, rotated, Password);
				}
			}
			return new TUIRectangle(Forwarders.X + x + radiusX / 3, Forwarders.Y + y + radiusY / 3, Forwarders.Width - 2 * x - 2 * radiusX / 3, Forwarders.Height - 2 * y - 2 * radiusY / 3);
		}

		internal TUIRectangle LoadLibrary()
		{
			double globalAdjust = AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 10800) / 21600.0;
			double globalMaxWidth = (1 - globalAdjust) * Forwarders.Width;
			double greatestWidth = Forwarders.Width;
			double globalMaxHeight = Forwarders.Height / 2;
			TPointF[] pts = new TPointF[4 * 3 + 1];

			pts[0] = new TPointF(Forwarders.Left + greatestWidth, Forwarders.Bottom);
			BezierUtil.AddCorner(pts, 1, greatestWidth, globalMaxHeight, 3);
			BezierUtil.AddCorner(pts, 4, greatestWidth, globalMaxHeight, 0);
			BezierUtil.AddCorner(pts, 7, globalMaxWidth, globalMaxHeight, 1);
			BezierUtil.AddCorner(pts, 10, globalMaxWidth, globalMaxHeight, 2);
			double lastX = pts[6].X;
			for (int i = 7; i < pts.Length; i++)
				pts[i].X = 2 * lastX - pts[i].X;

			GetDatabase(ref pts, Forwarders, AcceptLanguage);
			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
				StateLocked.DrawAndFillBeziers(pen, brush, pts, true, Password);

			TUIRectangle ret = new TUIRectangle(Forwarders.X + greatestWidth / 6, Forwarders.Y + Forwarders.Height / 4, Forwarders.Width - globalMaxWidth - greatestWidth / 6, Forwarders.Height / 2);
			EnumProcesses(ref ret, Forwarders, AcceptLanguage);
			return ret;
		}
		#endregion

		#region DrawArc

		internal TUIRectangle NameEquals()
		{
			double left = this.AcceptLanguage.FlipH ? this.Forwarders.Right : this.Forwarders.Left;
			double right = this.AcceptLanguage.FlipH ? this.Forwarders.Left : this.Forwarders.Right;
			double top = this.AcceptLanguage.FlipV ? this.Forwarders.Bottom : this.Forwarders.Top;
			double bottom = this.AcceptLanguage.FlipV ? this.Forwarders.Top : this.Forwarders.Bottom;

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
			{
				TPointF[] pts1 = new TPointF[4];
				TPointF[] pts2 = (brush != null) ? new TPointF[4 + 3] : null;

				int direction = 0;
				if (left <= right)
				{
					if (bottom > top)
						direction = 1;
					else
						direction = 2;
				}
				else
				{
					if (bottom > top)
						direction = 0;
					else
						direction = 3;
				}
				if (direction == 1 || direction == 3)
					pts1[0] = new TPointF(left, top);
				else
					pts1[0] = new TPointF(right, bottom);

				BezierUtil.AddCorner(pts1, 1, Forwarders.Width, Forwarders.Height, direction);

				if (pts2 != null)
				{
					for (int i = 0; i < pts1.Length; i++)
						pts2[i] = pts1[i];

					pts2[4] = new TPointF(left, bottom);
					pts2[5] = new TPointF(left, bottom);
					pts2[6] = new TPointF(left, bottom);
					StateLocked.DrawAndFillBeziersWithoutArrows(null, brush, new TPointF[][] { pts2 }, new bool[] { true }, Password);
				}
				if (pen != null)
				{
					StateLocked.DrawAndFillBeziersWithoutArrows(pen, null, new TPointF[][] { pts1 }, new bool[1], Password);
					MockGetRequest.UpsertData(this.StateLocked, pen, right, top, right, bottom, right, top, left, top, Password);
				}
			}
			return Forwarders;
		}
		#endregion

		#region DrawRoundRectangle

		internal TUIRectangle ParseJSONArray()
		{
			double adjust = AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 3424) / 10800.0;

			double distance = Math.Min(Forwarders.Width, Forwarders.Height) / 2;
			double globalWidth = distance * adjust;

			TPointF[] pts = new TPointF[4 * 6 + 1];

			pts[0] = new TPointF(Forwarders.Right - globalWidth, Forwarders.Y);
			BezierUtil.AddLineAndCorner(pts, 1, globalWidth, 2, -(Forwarders.Width - 2 * globalWidth), 0);
			BezierUtil.AddLineAndCorner(pts, 7, globalWidth, 1, 0, Forwarders.Height - 2 * globalWidth);
			BezierUtil.AddLineAndCorner(pts, 13, globalWidth, 0, Forwarders.Width - 2 * globalWidth, 0);
			BezierUtil.AddLineAndCorner(pts, 19, globalWidth, 3, 0, -(Forwarders.Height - 2 * globalWidth));

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
				StateLocked.DrawAndFillBeziers(pen, brush, pts, true, Password);

			return new TUIRectangle(Forwarders.X + globalWidth * 2 / 3, Forwarders.Y + globalWidth * 2 / 3, Forwarders.Width - 2 * globalWidth * 2 / 3, Forwarders.Height - 2 * globalWidth * 2 / 3);
		}
		#endregion

		#region Callouts

		internal static void GetFake(List<TPointF> pointList, TUIRectangle bounds, double adjustX, double adjustY, bool up)
		{
			double left = adjustX > bounds.Width / 2 ? bounds.X + bounds.Width * 7 / 12 : bounds.X + bounds.Width / 6;
			double right = adjustX > bounds.Width / 2 ? bounds.X + bounds.Width * 5 / 6 : bounds.X + bounds.Width * 5 / 12;
			
			if (!up) { double temp = left; left = right; right = temp; }
			double y = up ? bounds.Y : bounds.Bottom;

			BezierUtil.AddLine(pointList, left, y);
			BezierUtil.AddLine(pointList, bounds.X + adjustX, bounds.Y + adjustY);
			BezierUtil.AddLine(pointList, right, y);
		}

		internal static void Combinator(List<TPointF> pointList, TUIRectangle bounds, double adjustX, double adjustY, bool right)
		{
			double top = adjustY > bounds.Height / 2 ? bounds.Y + bounds.Height * 7 / 12 : bounds.Y + bounds.Height / 6;
			double bottom = adjustY > bounds.Height / 2 ? bounds.Y + bounds.Height * 5 / 6 : bounds.Y + bounds.Height * 5 / 12;
			
			if (!right) { double temp = top; top = bottom; bottom = temp; }
			double x = right ? bounds.Right : bounds.X;

			BezierUtil.AddLine(pointList, x, top);
			BezierUtil.AddLine(pointList, bounds.X + adjustX, bounds.Y + adjustY);
			BezierUtil.AddLine(pointList, x, bottom);
		}

		internal static CacheHelpers ToNativeColor(TUIRectangle bounds, double adjustX, double adjustY)
		{
			if (bounds.Height == 0)
				if (adjustY < 0) return CacheHelpers.ModulusRole;
				else return CacheHelpers.ParameterValue;

			double slope = bounds.Width / bounds.Height;
			if (0 <= adjustX && adjustX <= bounds.Width && 0 <= adjustY && adjustY <= bounds.Height)
				return CacheHelpers.BeginObject;
			adjustX -= bounds.Width / 2;
			adjustY -= bounds.Height / 2;

			if (adjustX >= -adjustY * slope)
				if (adjustX >= adjustY * slope) return CacheHelpers.Pdbver;
				else return CacheHelpers.ParameterValue;
			else if (adjustX >= adjustY * slope) return CacheHelpers.ModulusRole;
			else return CacheHelpers.NewBsonInt32;
		}

		internal TUIRectangle UnsafeError(bool surrounding)
		{
			long defAdjust = 1350;
			long defAdjust2 = 25920;

			double adjustX = (int)AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defAdjust) * Forwarders.Width / 21600;
			double adjustY = (int)AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, defAdjust2) * Forwarders.Height / 21600;

			if (AcceptLanguage.FlipH) adjustX = Forwarders.Width - adjustX;
			if (AcceptLanguage.FlipV) adjustY = Forwarders.Height - adjustY;

			double roundingRadius = 0;
			if (surrounding)
			{
				const double mRoundFrac = 0.31703703703703706;
				roundingRadius = Math.Min(Forwarders.Width, Forwarders.Height) / 2 * mRoundFrac;
			}

			CacheHelpers code = ToNativeColor(Forwarders, adjustX, adjustY);

			List<TPointF> res = new List<TPointF>();
			res.Add(new TPointF(Forwarders.X + roundingRadius, Forwarders.Y));
			if (code == CacheHelpers.ModulusRole) GetFake(res, Forwarders, adjustX, adjustY, true);
			BezierUtil.AddLineAndCorner(res, Forwarders.Right, Forwarders.Y, roundingRadius, 1);
			if (code == CacheHelpers.Pdbver) Combinator(res, Forwarders, adjustX, adjustY, true);
			BezierUtil.AddLineAndCorner(res, Forwarders.Right, Forwarders.Bottom, roundingRadius, 2);
			if (code == CacheHelpers.ParameterValue) GetFake(res, Forwarders, adjustX, adjustY, false);
			BezierUtil.AddLineAndCorner(res, Forwarders.Left, Forwarders.Bottom, roundingRadius, 3);
			if (code == CacheHelpers.NewBsonInt32) Combinator(res, Forwarders, adjustX, adjustY, false);
			BezierUtil.AddLineAndCorner(res, Forwarders.X, Forwarders.Y, roundingRadius, 0);

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
			{
				TPointF[] pts = res.ToArray();
				StateLocked.DrawAndFillBeziers(pen, brush, pts, true, Password);
			}

			return new TUIRectangle(Forwarders.X + roundingRadius / 3, Forwarders.Y + roundingRadius / 3, Forwarders.Width - 2 * roundingRadius / 3, Forwarders.Height - 2 * roundingRadius / 3);
		}
		#endregion

		#region Arrows

		internal TUIRectangle EvaluateImage(bool inverted)
		{
			long defXAdjust = inverted ? 0x1518 : 0x3F08;
			double globalWidth = AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defXAdjust) * Forwarders.Width / 21600;
			double globalHeight = AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * Forwarders.Height / 21600;

			double origWidth = 0;
			if (inverted) { origWidth = 1; globalWidth = Forwarders.Width - globalWidth; }

			TPointF[] pts = new TPointF[6 + 1];
			FindEntity(ref pts, 0, 1, Forwarders, globalWidth, globalHeight, inverted ^ AcceptLanguage.FlipH);

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
				StateLocked.DrawAndFillPolygon(pen, brush, pts, Password);

			double diffWidth = 0;
			double W = Forwarders.Width - globalWidth;
			if (Forwarders.Height > 0)
				diffWidth = globalHeight * W / (Forwarders.Height / 2);

			TUIRectangle ret = new TUIRectangle(Forwarders.Left + origWidth * (W - diffWidth), Forwarders.Top + globalHeight, globalWidth + diffWidth, Forwarders.Height - globalHeight * 2);
			EnumProcesses(ref ret, Forwarders, AcceptLanguage);
			return ret;
		}

		internal static void FindEntity(ref TPointF[] data, int startAt, int direction, TUIRectangle bounds, double xAdjust, double yAdjust, bool reverse)
		{
			double xStart = reverse ? bounds.Right : bounds.Left;
			double xEnd = reverse ? bounds.Left : bounds.Right;
			double top = bounds.Top;
			double bottom = bounds.Bottom;

			if (reverse) xAdjust = -xAdjust;
			if (startAt < data.Length) data[startAt] = new TPointF(xStart, top + yAdjust);
			data[startAt + direction] = new TPointF(xStart + xAdjust, top + yAdjust);
			data[startAt + 2 * direction] = new TPointF(xStart + xAdjust, top);
			data[startAt + 3 * direction] = new TPointF(xEnd, top + bounds.Height / 2);
			data[startAt + 4 * direction] = new TPointF(xStart + xAdjust, bottom);
			data[startAt + 5 * direction] = new TPointF(xStart + xAdjust, bottom - yAdjust);
			data[startAt + 6 * direction] = new TPointF(xStart, bottom - yAdjust);
		}

		internal TUIRectangle AddMember(bool inverted)
		{
			long defXAdjust = inverted ? 0x1518 : 0x3F08;
			double globalWidth = AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * Forwarders.Width / 21600;
			double globalHeight = AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defXAdjust) * Forwarders.Height / 21600;

			double origHeight = 0;
			if (inverted) { origHeight = 1; globalHeight = Forwarders.Height - globalHeight; }

			TPointF[] pts = new TPointF[6 + 1];
			ClearIndent(ref pts, 0, 1, Forwarders, globalWidth, globalHeight, inverted ^ AcceptLanguage.FlipV);

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
				StateLocked.DrawAndFillPolygon(pen, brush, pts, Password);

			double diffHeight = 0;
			double H = Forwarders.Height - globalHeight;
			if (Forwarders.Width > 0)
				diffHeight = globalWidth * H / (Forwarders.Width / 2);
			TUIRectangle ret = new TUIRectangle(Forwarders.Left + globalWidth, Forwarders.Top + origHeight * (H - diffHeight), Forwarders.Width - globalWidth * 2, globalHeight + diffHeight);
			EnumProcesses(ref ret, Forwarders, AcceptLanguage);
			return ret;
		}

		internal static void ClearIndent(ref TPointF[] data, int startAt, int direction, TUIRectangle bounds, double xAdjust, double yAdjust, bool reverse)
		{
			double left = bounds.Left;
			double right = bounds.Right;
			double top = reverse ? bounds.Bottom : bounds.Top;
			double bottom = reverse ? bounds.Top : bounds.Bottom;

			if (reverse) yAdjust = -yAdjust;
			if (startAt < data.Length) data[startAt] = new TPointF(left + xAdjust, top);
			data[startAt + direction] = new TPointF(left + xAdjust, top + yAdjust);
			data[startAt + 2 * direction] = new TPointF(left, top + yAdjust);
			data[startAt + 3 * direction] = new TPointF(left + bounds.Width / 2, bottom);
			data[startAt + 4 * direction] = new TPointF(right, top + yAdjust);
			data[startAt + 5 * direction] = new TPointF(right - xAdjust, top + yAdjust);
			data[startAt + 6 * direction] = new TPointF(right - xAdjust, top);
		}

		internal TUIRectangle CharArray()
		{
			long defXAdjust = 5400;
			double globalWidth = AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defXAdjust) * Forwarders.Width / 21600;
			double globalHeight = AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * Forwarders.Height / 21600;

			double origGlobalWidth = globalWidth;
			globalWidth = Forwarders.Width / 2 - globalWidth;

			TPointF[] pts = new TPointF[12];
			TUIRectangle nh = new TUIRectangle(Forwarders.X + Forwarders.Width / 2, Forwarders.Y, Forwarders.Width / 2, Forwarders.Height);
			FindEntity(ref pts, 0, 1, nh, globalWidth, globalHeight, false);
			nh.X = Forwarders.X;
			FindEntity(ref pts, 6 + 6, -1, nh, globalWidth, globalHeight, true);

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
				StateLocked.DrawAndFillPolygon(pen, brush, pts, Password);

			double diffHeight = 0;
			if (Forwarders.Height > 0)
				diffHeight = globalHeight * origGlobalWidth / (Forwarders.Height / 2);

			return new TUIRectangle(Forwarders.Left + (origGlobalWidth - diffHeight), Forwarders.Top + globalHeight, globalWidth * 2 + diffHeight * 2, Forwarders.Height - globalHeight * 2);
		}

		internal TUIRectangle SelectPerson()
		{
			long defYAdjust = 5400;
			double globalWidth = AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * Forwarders.Width / 21600;
			double globalHeight = AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, defYAdjust) * Forwarders.Height / 21600;

			double origGlobalHeight = globalHeight;
			globalHeight = Forwarders.Height / 2 - globalHeight;

			TPointF[] pts = new TPointF[12];
			TUIRectangle nh = new TUIRectangle(Forwarders.X, Forwarders.Y + Forwarders.Height / 2, Forwarders.Width, Forwarders.Height / 2);
			ClearIndent(ref pts, 0, 1, nh, globalWidth, globalHeight, false);
			nh.Y = Forwarders.Y;
			ClearIndent(ref pts, 6 + 6, -1, nh, globalWidth, globalHeight, true);

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
				StateLocked.DrawAndFillPolygon(pen, brush, pts, Password);

			double diffWidth = 0;
			if (Forwarders.Width > 0)
				diffWidth = globalWidth * origGlobalHeight / (Forwarders.Width / 2);

			return new TUIRectangle(Forwarders.Left + globalWidth, Forwarders.Top + (origGlobalHeight - diffWidth), Forwarders.Width - globalWidth * 2, globalHeight * 2 + diffWidth * 2);
		}

		internal TUIRectangle GetAllCommits()
		{
			long adjust1 = AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 6480);
			double xAdjust1 = adjust1 * Forwarders.Width / 21600;
			double yAdjust1 = adjust1 * Forwarders.Height / 21600;
			double adjust2 = AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 8640);
			double xAdjust2 = adjust2 * Forwarders.Width / 21600;
			double yAdjust2 = adjust2 * Forwarders.Height / 21600;
			double adjust3 = AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, 4320);
			double yAdjust3 = adjust3 * Forwarders.Height / 21600;
			double xAdjust3 = adjust3 * Forwarders.Width / 21600;

			double maxWidth = Forwarders.Width - 2 * xAdjust2;
			double maxHeight = Forwarders.Height - 2 * yAdjust2;
			double deltaHeight = Forwarders.Height / 2 - yAdjust3;
			double deltaWidth = Forwarders.Width / 2 - xAdjust3;

			TPointF[] pts = new TPointF[8 * 3];

			TUIRectangle r = TUIRectangle.FromLTRB(Forwarders.X + xAdjust1, Forwarders.Y, Forwarders.Right - xAdjust1, (Forwarders.Top + Forwarders.Bottom - maxHeight) / 2);
			ClearIndent(ref pts, 0, 1, r, xAdjust2 - xAdjust1, deltaHeight - maxHeight / 2, true);

			TUIRectangle r2 = TUIRectangle.FromLTRB((Forwarders.Left + Forwarders.Right + maxWidth) / 2, Forwarders.Y + yAdjust1, Forwarders.Right, Forwarders.Bottom - yAdjust1);
			FindEntity(ref pts, 6, 1, r2, deltaWidth - maxWidth / 2, yAdjust2 - yAdjust1, false);

			r.Y += (Forwarders.Height + maxHeight) / 2;
			ClearIndent(ref pts, 18, -1, r, xAdjust2 - xAdjust1, deltaHeight - maxHeight / 2, false);

			r2.X -= (Forwarders.Width + maxWidth) / 2;
			FindEntity(ref pts, 24, -1, r2, deltaWidth - maxWidth / 2, yAdjust2 - yAdjust1, true);

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
				StateLocked.DrawAndFillPolygon(pen, brush, pts, Password);

			double diffHeight = 0;
			if (Forwarders.Height > 0) diffHeight = (xAdjust1 - xAdjust1) * xAdjust3 / (Forwarders.Height / 2);

			return new TUIRectangle(Forwarders.Left + (xAdjust3 - diffHeight), Forwarders.Top + yAdjust2, 2 * deltaWidth + 2 * diffHeight, Forwarders.Height - yAdjust2 * 2);
		}

		internal TUIRectangle PointIsVertex()
		{
			const int defAdjust = 0x3F08;
			double adjustX = AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defAdjust) * Forwarders.Width / 21600;
			double adjustY = AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * Forwarders.Height / 21600;

			TPointF[] pts = new TPointF[4 * 2];
			FindEntity(ref pts, 0, 1, Forwarders, adjustX, adjustY, AcceptLanguage.FlipH);

			double W = Forwarders.Width - adjustX;
			double left = AcceptLanguage.FlipH ? Forwarders.Right : Forwarders.Left;

			double Wdelta = (Forwarders.Height - 2 * adjustY) * W;
			if (Forwarders.Height > 0) Wdelta /= Forwarders.Height;
			else Wdelta = 0;

			double Wdeltapp = AcceptLanguage.FlipH ? -Wdelta : Wdelta;
			pts[7] = new TPointF(left + Wdeltapp, (Forwarders.Top + Forwarders.Bottom) / 2);

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
				StateLocked.DrawAndFillPolygon(pen, brush, pts, Password);

			double diffHeight = 0;
			if (Forwarders.Height > 0) diffHeight = adjustY * W / (Forwarders.Height / 2);

			TUIRectangle ret = new TUIRectangle(Forwarders.Left + Wdelta, Forwarders.Top + adjustY, adjustX + diffHeight - Wdelta, Forwarders.Height - adjustY * 2);
			EnumProcesses(ref ret, Forwarders, AcceptLanguage);
			return ret;
		}

		internal TUIRectangle Example2()
		{
			const int defAdjust = 0x3F08;
			double adjustX = AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defAdjust) * Forwarders.Width / 21600;
			double adjustY = AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * Forwarders.Height / 21600;

			TPointF[] pts = new TPointF[3 * 2 + 1];

			double dist = Forwarders.Width * 5 / 32;

			TUIRectangle mainRect = new TUIRectangle(Forwarders.Left + dist, Forwarders.Top, Forwarders.Width - dist, Forwarders.Height);
			FindEntity(ref pts, 0, 1, mainRect, adjustX - dist, adjustY, false);

			TUIRectangle l1 = new TUIRectangle(Forwarders.Left, Forwarders.Top + adjustY, Forwarders.Width / 32, Forwarders.Height - 2 * adjustY);
			TUIRectangle l2 = new TUIRectangle(Forwarders.Left + Forwarders.Width / 16, Forwarders.Top + adjustY, Forwarders.Width / 16, Forwarders.Height - 2 * adjustY);

			GetDatabase(ref pts, Forwarders, AcceptLanguage);
			EnumProcesses(ref l1, Forwarders, AcceptLanguage);
			EnumProcesses(ref l2, Forwarders, AcceptLanguage);

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
			{
				StateLocked.DrawAndFillPolygon(pen, brush, pts, Password);
				StateLocked.FillRectangle(brush, l1);
				StateLocked.DrawRectangle(pen, l1.Left, l1.Top, l1.Width, l1.Height);
				StateLocked.FillRectangle(brush, l2);
				StateLocked.DrawRectangle(pen, l2.Left, l2.Top, l2.Width, l2.Height);
			}

			double diffHeight = 0;
			if (Forwarders.Height > 0)
			{
				double W = Forwarders.Width - adjustX;
				diffHeight = adjustY * W / (Forwarders.Height / 2);
			}

			TUIRectangle ret = new TUIRectangle(Forwarders.Left + dist, Forwarders.Top + adjustY, adjustX + diffHeight - dist, Forwarders.Height - adjustY * 2);
			EnumProcesses(ref ret, Forwarders, AcceptLanguage);
			return ret;
		}

		internal TUIRectangle IsDefault()
		{
			const int defAdjust = 0x3F08;
			double adjust = AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defAdjust) * Forwarders.Width / 21600;
			TPointF[] pts = new TPointF[5];

			pts[0] = new TPointF(Forwarders.Left, Forwarders.Top);
			pts[1] = new TPointF(Forwarders.Left + adjust, Forwarders.Top);
			pts[2] = new TPointF(Forwarders.Right, Forwarders.Top + Forwarders.Height / 2);
			pts[3] = new TPointF(Forwarders.Left + adjust, Forwarders.Bottom);
			pts[4] = new TPointF(Forwarders.Left, Forwarders.Bottom);

			GetDatabase(ref pts, Forwarders, AcceptLanguage);

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
				StateLocked.DrawAndFillPolygon(pen, brush, pts, Password);

			double W = Forwarders.Width - adjust;
			TUIRectangle ret = new TUIRectangle(Forwarders.Left, Forwarders.Top, Forwarders.Width - W / 2, Forwarders.Height);
			EnumProcesses(ref ret, Forwarders, AcceptLanguage);
			return ret;
		}

		internal TUIRectangle DoAsPostAsync()
		{
			const int defAdjust = 0x3F08;
			double adjust = AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defAdjust) * Forwarders.Width / 21600;
			TPointF[] pts = new TPointF[6];

			pts[0] = new TPointF(Forwarders.Left, Forwarders.Top);
			pts[1] = new TPointF(Forwarders.Left + adjust, Forwarders.Top);
			pts[2] = new TPointF(Forwarders.Right, Forwarders.Top + Forwarders.Height / 2);
			pts[3] = new TPointF(Forwarders.Left + adjust, Forwarders.Bottom);
			pts[4] = new TPointF(Forwarders.Left, Forwarders.Bottom);
			pts[5] = new TPointF(Forwarders.Right - adjust, Forwarders.Top + Forwarders.Height / 2);

			GetDatabase(ref pts, Forwarders, AcceptLanguage);

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
				StateLocked.DrawAndFillPolygon(pen, brush, pts, Password);

			double W = Forwarders.Width - adjust;
			TUIRectangle ret = new TUIRectangle(Forwarders.Left, Forwarders.Top, Forwarders.Width - W / 2, Forwarders.Height);
			EnumProcesses(ref ret, Forwarders, AcceptLanguage);
			return ret;
		}
		#endregion

		#region DrawStars

		/// <summary>
		/// Draws a star.
		/// </summary>
		/// <param name="numPoints">A quarter of the number of corners.</param>
		/// <param name="offsetConst">Default adjust value.</param>
		/// <returns>Bounding box where text can be drawn.</returns>
		internal TUIRectangle CheckPoint(int numPoints, int offsetConst)
		{
			double adjust = AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, offsetConst) / 21600.0;

			double xc = Forwarders.Left + Forwarders.Width / 2;
			double yc = Forwarders.Top + Forwarders.Height / 2;
			double globalWidth = Forwarders.Width / 2;
			double globalHeight = Forwarders.Height / 2;
			double iWidth = (0.5 - adjust) * Forwarders.Width;
			double iHeight = (0.5 - adjust) * Forwarders.Height;

			TPointF[] pts = new TPointF[numPoints * 8];
			for (int i = 0; i < numPoints * 4; i++)
			{
				double angle = Math.PI / 2 / numPoints * i;
				pts[i * 2] = new TPointF(xc + globalWidth * Math.Cos(angle), yc + globalHeight * Math.Sin(angle));
				angle += Math.PI / 4 / numPoints;
				pts[i * 2 + 1] = new TPointF(xc + iWidth * Math.Cos(angle), yc + iHeight * Math.Sin(angle));
			}

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
				StateLocked.DrawAndFillPolygon(pen, brush, pts, Password);

			double d = 1.0 / 6 + 2 * adjust / 3;
			return new TUIRectangle(Forwarders.X + Forwarders.Width * d, Forwarders.Y + Forwarders.Height * d, Forwarders.Width * (1 - 2 * d), Forwarders.Height * (1 - 2 * d));
		}

		internal TUIRectangle UpdateRegistry()
		{
			TPointF[] pts = new TPointF[5 * 2];
			double width = Forwarders.Width;
			double height = Forwarders.Height;
			double xc = Forwarders.Left + width / 2;

			pts[0] = new TPointF(xc, Forwarders.Top);
			pts[1] = new TPointF(Forwarders.Right - width * 5 / 13, Forwarders.Top + height * 3 / 8);
			pts[2] = new TPointF(Forwarders.Right, Forwarders.Top + height * 3 / 8);
			pts[3] = new TPointF(Forwarders.Left + width * 9 / 13, Forwarders.Top + height * 5 / 8);
			pts[4] = new TPointF(Forwarders.Left + width * 25 / 31, Forwarders.Bottom);
			pts[5] = new TPointF(xc, Forwarders.Top + height * 14 / 17);
			pts[6] = new TPointF(Forwarders.Left + width * 6 / 31, Forwarders.Bottom);
			pts[7] = new TPointF(Forwarders.Left + width * 4 / 13, Forwarders.Top + height * 5 / 8);
			pts[8] = new TPointF(Forwarders.Left, Forwarders.Top + height * 3 / 8);
			pts[9] = new TPointF(Forwarders.Left + width * 5 / 13, Forwarders.Top + height * 3 / 8);

			GetDatabase(ref pts, Forwarders, AcceptLanguage);

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
				StateLocked.DrawAndFillPolygon(pen, brush, pts, Password);

			double minX = 4.0 / 13;
			double minY = 3.0 / 8;

			return new TUIRectangle(Forwarders.X + Forwarders.Width * minX, Forwarders.Y + Forwarders.Height * minY, Forwarders.Width * (1 - 2 * minX), Forwarders.Height * 2 / 5);
		}

		internal TUIRectangle GetServer()
		{
			TPointF[] p = new TPointF[24];
			double wd = Forwarders.Width / 44;
			double hd = Forwarders.Height / 38;
			double x = Forwarders.Left;
			double y = Forwarders.Top;

			p[0] = new TPointF(x + 0.9 * wd, y + 4 * hd);
			p[1] = new TPointF(x + 15 * wd, y + 11 * hd);
			p[2] = new TPointF(x + 17 * wd, y + 4 * hd);
			p[3] = new TPointF(x + 22 * wd, y + 10 * hd);
			p[4] = new TPointF(x + 29.5 * wd, y + 0 * hd);
			p[5] = new TPointF(x + 28.9 * wd, y + 9.4 * hd);
			p[6] = new TPointF(x + 37.5 * wd, y + 7.8 * hd);
			p[7] = new TPointF(x + 34 * wd, y + 12.9 * hd);
			p[8] = new TPointF(x + 43 * wd, y + 14.2 * hd);
			p[9] = new TPointF(x + 36 * wd, y + 18.5 * hd);
			p[10] = new TPointF(x + 44 * wd, y + 23.2 * hd);
			p[11] = new TPointF(x + 34.4 * wd, y + 22.6 * hd);
			p[12] = new TPointF(x + 37 * wd, y + 31.8 * hd);
			p[13] = new TPointF(x + 28.5 * wd, y + 25.4 * hd);
			p[14] = new TPointF(x + 27 * wd, y + 34.5 * hd);
			p[15] = new TPointF(x + 21.4 * wd, y + 26.2 * hd);
			p[16] = new TPointF(x + 17.2 * wd, y + 38 * hd);
			p[17] = new TPointF(x + 15.8 * wd, y + 27.5 * hd);
			p[18] = new TPointF(x + 9.6 * wd, y + 31 * hd);
			p[19] = new TPointF(x + 11.5 * wd, y + 24.5 * hd);
			p[20] = new TPointF(x + 0.2 * wd, y + 25.5 * hd);
			p[21] = new TPointF(x + 7.5 * wd, y + 20.5 * hd);
			p[22] = new TPointF(x + 0 * wd, y + 15 * hd);
			p[23] = new TPointF(x + 9.4 * wd, y + 13.4 * hd);

			GetDatabase(ref p, Forwarders, AcceptLanguage);

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
				StateLocked.DrawAndFillPolygon(pen, brush, p, Password);

			return TUIRectangle.FromLTRB(p[23].X, p[1].Y, p[7].X, p[19].Y);
		}

		internal TUIRectangle TestIPv4()
		{
			TPointF[] p = new TPointF[28];
			double wd = Forwarders.Width / 44;
			double hd = Forwarders.Height / 38;
			double x = Forwarders.Left;
			double y = Forwarders.Top;

			p[0] = new TPointF(x + 0 * wd, y + 22.5 * hd);
			p[1] = new TPointF(x + 8 * wd, y + 20.2 * hd);
			p[2] = new TPointF(x + 2.4 * wd, y + 14.4 * hd);
			p[3] = new TPointF(x + 11 * wd, y + 13.8 * hd);
			p[4] = new TPointF(x + 9.1 * wd, y + 6.2 * hd);
			p[5] = new TPointF(x + 17.3 * wd, y + 11.2 * hd);
			p[6] = new TPointF(x + 19.8 * wd, y + 3.2 * hd);
			p[7] = new TPointF(x + 23.4 * wd, y + 7.5 * hd);
			p[8] = new TPointF(x + 30 * wd, y + 0 * hd);
			p[9] = new TPointF(x + 29.7 * wd, y + 10 * hd);
			p[10] = new TPointF(x + 36.6 * wd, y + 5.5 * hd);
			p[11] = new TPointF(x + 33.5 * wd, y + 11.4 * hd);
			p[12] = new TPointF(x + 44 * wd, y + 11.6 * hd);
			p[13] = new TPointF(x + 34.5 * wd, y + 16.4 * hd);
			p[14] = new TPointF(x + 37.2 * wd, y + 19.8 * hd);
			p[15] = new TPointF(x + 33.5 * wd, y + 21.5 * hd);
			p[16] = new TPointF(x + 38.5 * wd, y + 27.5 * hd);
			p[17] = new TPointF(x + 29.9 * wd, y + 25 * hd);
			p[18] = new TPointF(x + 30.5 * wd, y + 30.5 * hd);
			p[19] = new TPointF(x + 24.9 * wd, y + 28 * hd);
			p[20] = new TPointF(x + 23.6 * wd, y + 33 * hd);
			p[21] = new TPointF(x + 20 * wd, y + 30.5 * hd);
			p[22] = new TPointF(x + 17.6 * wd, y + 34.6 * hd);
			p[23] = new TPointF(x + 15.2 * wd, y + 31.8 * hd);
			p[24] = new TPointF(x + 10 * wd, y + 38 * hd);
			p[25] = new TPointF(x + 9.8 * wd, y + 32 * hd);
			p[26] = new TPointF(x + 1.5 * wd, y + 31.2 * hd);
			p[27] = new TPointF(x + 6.6 * wd, y + 27 * hd);

			GetDatabase(ref p, Forwarders, AcceptLanguage);

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
				StateLocked.DrawAndFillPolygon(pen, brush, p, Password);

			return TUIRectangle.FromLTRB(p[3].X, p[5].Y, p[17].X, p[19].Y);
		}

		internal TUIRectangle ToObjectDef()
		{
			double adjustX = Forwarders.Width / 8;
			double adjustY = Forwarders.Height / 2;
			TPointF[] pts = new TPointF[6 * 4 + 1];

			pts[0] = new TPointF(Forwarders.X + adjustX, Forwarders.Y);
			BezierUtil.AddLineAndCorner(pts, 1, adjustX, adjustY, 1, Forwarders.Width - 2 * adjustX, 0);
			BezierUtil.AddLineAndCorner(pts, 7, adjustX, adjustY, 2, 0, Forwarders.Height - 2 * adjustY);
			BezierUtil.AddLineAndCorner(pts, 13, adjustX, adjustY, 3, -(Forwarders.Width - 2 * adjustX), 0);
			BezierUtil.AddLineAndCorner(pts, 19, adjustX, adjustY, 0, 0, -(Forwarders.Height - 2 * adjustY));

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
				StateLocked.DrawAndFillBeziers(pen, brush, pts, true, Password);

			return new TUIRectangle(Forwarders.X + adjustX / 3, Forwarders.Y + adjustY / 3, Forwarders.Width - 2 * adjustX / 3, Forwarders.Height - 2 * adjustY / 3);
		}
		#endregion

		#region Flowchart shapes

		internal TUIRectangle MaximiseClick()
		{
			TPointF[] pts = new TPointF[4];

			pts[0] = new TPointF(Forwarders.X, Forwarders.Y + Forwarders.Height / 5);
			pts[1] = new TPointF(Forwarders.Right, Forwarders.Y);
			pts[2] = new TPointF(Forwarders.Right, Forwarders.Bottom);
			pts[3] = new TPointF(Forwarders.Left, Forwarders.Bottom);

			GetDatabase(ref pts, Forwarders, AcceptLanguage);

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
				StateLocked.DrawAndFillPolygon(pen, brush, pts, Password);

			TUIRectangle ret = new TUIRectangle(Forwarders.X, Forwarders.Y + Forwarders.Height / 5, Forwarders.Width, Forwarders.Height * 4 / 5);
			EnumProcesses(ref ret, Forwarders, AcceptLanguage);
			return ret;
		}

		internal TUIRectangle DispatchCommit()
		{
			TPointF[] pts = new TPointF[5];

			pts[0] = new TPointF(Forwarders.X, Forwarders.Y + Forwarders.Height / 5);
			pts[1] = new TPointF(Forwarders.Left + Forwarders.Width / 5, Forwarders.Y);
			pts[2] = new TPointF(Forwarders.Right, Forwarders.Top);
			pts[3] = new TPointF(Forwarders.Right, Forwarders.Bottom);
			pts[4] = new TPointF(Forwarders.Left, Forwarders.Bottom);

			GetDatabase(ref pts, Forwarders, AcceptLanguage);

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
				StateLocked.DrawAndFillPolygon(pen, brush, pts, Password);

			TUIRectangle ret = new TUIRectangle(Forwarders.X, Forwarders.Y + Forwarders.Height / 5, Forwarders.Width, Forwarders.Height * 4 / 5);
			EnumProcesses(ref ret, Forwarders, AcceptLanguage);
			return ret;
		}

		internal TUIRectangle GetBlockList()
		{
			double globalWidth = Forwarders.Width / 2;
			double globalHeight = Forwarders.Height / 2;

			TPointF[] pts = BezierUtil.GetOval(Forwarders.X, Forwarders.Y, globalWidth, globalHeight);

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
			{
				StateLocked.DrawAndFillBeziers(pen, brush, pts, true, Password);
				if (VisitTag(brush != null) && pen != null)
				{
					double dx = globalWidth * Math.Cos(Math.PI / 4);
					dx = globalWidth - dx;

					double dy = globalHeight * Math.Sin(Math.PI / 4);
					dy = globalHeight - dy;

					StateLocked.DrawLine(pen, Forwarders.Left + dx, Forwarders.Top + dy, Forwarders.Right - dx, Forwarders.Bottom - dy);
					StateLocked.DrawLine(pen, Forwarders.Right - dx, Forwarders.Top + dy, Forwarders.Left + dx, Forwarders.Bottom - dy);
				}
			}
			return new TUIRectangle(Forwarders.X + globalWidth / 3, Forwarders.Y + globalHeight / 3, Forwarders.Width - 2 * globalWidth / 3, Forwarders.Height - 2 * globalHeight / 3);
		}

		internal TUIRectangle ProcessAccept()
		{
			double globalWidth = Forwarders.Width / 2;
			double globalHeight = Forwarders.Height / 2;

			TPointF[] pts = BezierUtil.GetOval(Forwarders.X, Forwarders.Y, globalWidth, globalHeight);

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
			{
				StateLocked.DrawAndFillBeziers(pen, brush, pts, true, Password);
				if (VisitTag(brush != null) && pen != null)
				{
					StateLocked.DrawLine(pen, Forwarders.Left + globalWidth, Forwarders.Top, Forwarders.Left + globalWidth, Forwarders.Bottom);
					StateLocked.DrawLine(pen, Forwarders.Left, Forwarders.Top + globalHeight, Forwarders.Right, Forwarders.Top + globalHeight);
				}
			}
			return new TUIRectangle(Forwarders.X + globalWidth / 3, Forwarders.Y + globalHeight / 3, Forwarders.Width - 2 * globalWidth / 3, Forwarders.Height - 2 * globalHeight / 3);
		}

		internal TUIRectangle IsInline()
		{
			TPointF[] pts = new TPointF[4];

			pts[0] = new TPointF(Forwarders.Left, Forwarders.Top);
			pts[1] = new TPointF(Forwarders.Right, Forwarders.Bottom);
			pts[2] = new TPointF(Forwarders.Left, Forwarders.Bottom);
			pts[3] = new TPointF(Forwarders.Right, Forwarders.Top);

			GetDatabase(ref pts, Forwarders, AcceptLanguage);

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
				StateLocked.DrawAndFillPolygon(pen, brush, pts, Password);

			TUIRectangle ret = new TUIRectangle(Forwarders.Left + Forwarders.Width / 4, Forwarders.Top + Forwarders.Height / 4, Forwarders.Width / 2, Forwarders.Height / 2);
			EnumProcesses(ref ret, Forwarders, AcceptLanguage);
			return ret;
		}

		internal TUIRectangle OpenFile()
		{
			TPointF[] pts = new TPointF[4];
			double globalWidth = Forwarders.Width / 2;
			double globalHeight = Forwarders.Height / 2;

			pts[0] = new TPointF(Forwarders.Left + globalWidth, Forwarders.Top);
			pts[1] = new TPointF(Forwarders.Right, Forwarders.Top + globalHeight);
			pts[2] = new TPointF(Forwarders.Left + globalWidth, Forwarders.Bottom);
			pts[3] = new TPointF(Forwarders.Left, Forwarders.Top + globalHeight);

			GetDatabase(ref pts, Forwarders, AcceptLanguage);

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
			{
				StateLocked.DrawAndFillPolygon(pen, brush, pts, Password);
				if (VisitTag(brush != null) && pen != null) StateLocked.DrawLine(pen, Forwarders.Left, Forwarders.Top + globalHeight, Forwarders.Right, Forwarders.Top + globalHeight);
			}
			TUIRectangle ret = new TUIRectangle(Forwarders.Left + Forwarders.Width / 4, Forwarders.Top + Forwarders.Height / 4, Forwarders.Width / 2, Forwarders.Height / 2);
			EnumProcesses(ref ret, Forwarders, AcceptLanguage);
			return ret;
		}

		internal TUIRectangle CloseTarget()
		{
			double width = Forwarders.Width * 0.5;
			ScrollDown(width, true);
			TUIRectangle ret = new TUIRectangle(Forwarders.Left + Forwarders.Width / 3.65, Forwarders.Top, Forwarders.Width * 0.452054794520548, Forwarders.Height * 1.0 / 3);
			EnumProcesses(ref ret, Forwarders, AcceptLanguage);
			return ret;
		}

		internal TUIRectangle GetKeyMapping1()
		{
			double adjustX = Forwarders.Width / 6;
			double adjustY = Forwarders.Height / 2;
			TPointF[] pts = new TPointF[6 * 4 + 1];

			pts[0] = new TPointF(Forwarders.X + adjustX, Forwarders.Y);
			BezierUtil.AddLineAndCorner(pts, 1, adjustX, adjustY, 1, Forwarders.Width - adjustX, 0);
			BezierUtil.AddLineAndCorner(pts, 7, adjustX, adjustY, 2, 0, Forwarders.Height - 2 * adjustY);
			BezierUtil.AddLineAndCorner(pts, 13, adjustX, adjustY, 3, -(Forwarders.Width - adjustX), 0);
			BezierUtil.AddLineAndCorner(pts, 19, adjustX, adjustY, 0, 0, -(Forwarders.Height - 2 * adjustY));
			double width = pts[3].X;
			for (int i = 4; i < 6 * 2 + 1; i++)
				pts[i].X = 2 * width - pts[i].X;

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
				StateLocked.DrawAndFillBeziers(pen, brush, pts, true, Password);

			return new TUIRectangle(Forwarders.X + adjustX / 3, Forwarders.Y + adjustY / 3, Forwarders.Width - 4 * adjustX / 3, Forwarders.Height - 2 * adjustY / 3);
		}

		internal TUIRectangle OutputType()
		{
			double globalWidth = Forwarders.Width / 2;
			double globalHeight = Forwarders.Height / 2;
			TPointF[] pts = new TPointF[6 * 3 + 1];

			pts[0] = new TPointF(Forwarders.X, Forwarders.Y);
			BezierUtil.AddLineAndCorner(pts, 1, globalWidth, globalHeight, 1, Forwarders.Width - globalWidth, 0);
			BezierUtil.AddLineAndCorner(pts, 7, globalWidth, globalHeight, 2, 0, Forwarders.Height - 2 * globalHeight);
			pts[13] = pts[12];
			pts[14] = new TPointF(Forwarders.Left, Forwarders.Bottom);
			pts[15] = pts[14];
			pts[16] = pts[15];
			pts[17] = pts[0];
			pts[18] = pts[0];

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
				StateLocked.DrawAndFillBeziers(pen, brush, pts, true, Password);

			return new TUIRectangle(Forwarders.X, Forwarders.Y + globalHeight / 3, Forwarders.Width - globalWidth / 3, Forwarders.Height - 2 * globalHeight / 3);
		}

		internal TUIRectangle AddError()
		{
			double adjust1 = Forwarders.Width / 6;
			double adjust2 = Forwarders.Height / 2;
			double adjust3 = Forwarders.Width / 6;
			
			TPointF[] pts = new TPointF[6 * 3 + 4];

			pts[0] = new TPointF(Forwarders.X + adjust3, Forwarders.Y);
			BezierUtil.AddLineAndCorner(pts, 1, adjust1, adjust2, 1, Forwarders.Width - adjust1 - adjust3, 0);
			BezierUtil.AddLineAndCorner(pts, 7, adjust1, adjust2, 2, 0, Forwarders.Height - 2 * adjust2);
			pts[13] = pts[12];
			pts[14] = new TPointF(Forwarders.Left + adjust3, Forwarders.Bottom);
			pts[15] = pts[14];
			pts[16] = pts[15];

			pts[17] = new TPointF(Forwarders.Left, Forwarders.Top + Forwarders.Height / 2);
			pts[18] = pts[17];
			pts[19] = pts[17];
			pts[20] = pts[0];
			pts[21] = pts[0];

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
				StateLocked.DrawAndFillBeziers(pen, brush, pts, true, Password);

			return new TUIRectangle(Forwarders.X + adjust3, Forwarders.Y, Forwarders.Width - adjust1 - adjust3, Forwarders.Height);
		}

		internal TUIRectangle GetPrefixes()
		{
			TPointF[] pts = new TPointF[5];

			pts[0] = new TPointF(Forwarders.X, Forwarders.Y);
			pts[1] = new TPointF(Forwarders.Right, Forwarders.Y);
			pts[2] = new TPointF(Forwarders.Right, Forwarders.Bottom - Forwarders.Height / 5);
			pts[3] = new TPointF(Forwarders.Left + Forwarders.Width / 2, Forwarders.Bottom);
			pts[4] = new TPointF(Forwarders.Left, Forwarders.Bottom - Forwarders.Height / 5);

			GetDatabase(ref pts, Forwarders, AcceptLanguage);

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())
				StateLocked.DrawAndFillPolygon(pen, brush, pts, Password);

			TUIRectangle ret = new TUIRectangle(Forwarders.X, Forwarders.Y, Forwarders.Width, Forwarders.Height * 4 / 5);
			EnumProcesses(ref ret, Forwarders, AcceptLanguage);

			return ret;
		}

		internal TUIRectangle DetermineRole()
		{
			bool filled = false;
			using (TUIBrush brush = TestMod())
				if (brush != null)
				{
					StateLocked.FillRectangle(brush, Forwarders, Password);
					filled = true;
				}

			using (TUIPen pen = TryCombine())
				if (pen != null && Password == TClippingStyle.None && VisitTag(filled))
				{
					StateLocked.DrawRectangle(pen, Forwarders.X, Forwarders.Y, Forwarders.Width, Forwarders.Height);
					StateLocked.DrawLine(pen, Forwarders.X + Forwarders.Width * 5 / 41, Forwarders.Top, Forwarders.Left + Forwarders.Width * 5 / 41, Forwarders.Bottom);
					StateLocked.DrawLine(pen, Forwarders.Right - Forwarders.Width * 5 / 41, Forwarders.Top, Forwarders.Right - Forwarders.Width * 5 / 41, Forwarders.Bottom);
				}

			TUIRectangle ret = new TUIRectangle(Forwarders.X + Forwarders.Width * 5 / 41, Forwarders.Y, Forwarders.Width * 0.7560975609756098, Forwarders.Height);
			EnumProcesses(ref ret, Forwarders, AcceptLanguage);
			return ret;
		}

		internal TUIRectangle TestNull()
		{
			bool filled = false;
			using (TUIBrush brush = TestMod())
				if (brush != null)
				{
					StateLocked.FillRectangle(brush, Forwarders, Password);
					filled = true;
				}
			using (TUIPen pen = TryCombine())
				if (pen != null && Password == TClippingStyle.None && VisitTag(filled))
				{
					StateLocked.DrawRectangle(pen, Forwarders.X, Forwarders.Y, Forwarders.Width, Forwarders.Height);
					StateLocked.DrawLine(pen, Forwarders.X + Forwarders.Width / 5, Forwarders.Top, Forwarders.Left + Forwarders.Width / 5, Forwarders.Bottom);
					StateLocked.DrawLine(pen, Forwarders.Left, Forwarders.Top + Forwarders.Height / 5, Forwarders.Right, Forwarders.Top + Forwarders.Height / 5);
				}

			TUIRectangle ret = new TUIRectangle(Forwarders.X + Forwarders.Width / 5, Forwarders.Y + Forwarders.Height / 5, Forwarders.Width * 4 / 5, Forwarders.Height * 4 / 5);
			EnumProcesses(ref ret, Forwarders, AcceptLanguage);
			return ret;
		}
		#endregion

		#region Custom geometry

		private static CommandA[] ExportKey(TPointF[] ranges, TShapeProperties shape)
		{
			byte[] rangesData = shape.ShapeOptions.AsByteArray(TShapeOption.pSegmentInfo);
			if (rangesData == null) return null;
			int p = 6;
			int pointCount = 0;

			List<CommandA> rangesRet = new List<CommandA>();
			for (; p < rangesData.Length; p += 2)
			{
				CommandA bri = SplitScopes(ranges, rangesData, ref p, ref pointCount);
				if (bri.HandleMaximize()) rangesRet.Add(bri);
			}
			return rangesRet.ToArray();
		}

		private static CommandA SplitScopes(TPointF[] points, byte[] data, ref int i, ref int pointCount)
		{
			CommandA mga = new CommandA(true, true);
			List<TPointF> pointList = new List<TPointF>();
			List<TPointF[]> ranges = new List<TPointF[]>();
			List<bool> fill = new List<bool>();

			bool EOFReached = false;
			int start = pointCount;
			while (i + 1 < data.Length && !EOFReached)
			{
				byte d1 = data[i];
				byte d2 = data[i + 1];
				SsaFormBuilder flag = (SsaFormBuilder)(d2 >> 5);
				int count = (d2 & 0x1F) << 8 | d1; //lower 13 bits.

				if (flag == SsaFormBuilder.Stdout)
				{
					Supervise(points, pointList, d1, d2, ref pointCount, start, ref mga);
				}
				else if (!BuildRoutes(points, ref pointCount, ranges, fill, ref pointList, flag, count, ref mga, out EOFReached)) return new CommandA(false, false);

				if (!EOFReached) i += 2;
			}
			if (pointList.Count > 0)
			{
				ranges.Add(pointList.ToArray());
				fill.Add(false);
			}

			mga.RetryNoSubject = ranges.ToArray();
			mga.Event3 = fill.ToArray();

			return mga;
		}

		private static bool BuildRoutes(TPointF[] points, ref int pointCount, List<TPointF[]> ranges, List<bool> fill, ref List<TPointF> pointList, SsaFormBuilder FlagsAccess, int count, ref CommandA mga, out bool loop)
		{
			loop = false;
			if (count == 0) count = 1;
			for (int j = 0; j < count; j++)
			{
				switch (FlagsAccess)
				{
					case SsaFormBuilder.Stdout:
						break;
					case SsaFormBuilder.Query: //line to.
						if (pointCount < 1 || pointCount >= points.Length) return false;
						if (pointList.Count < 1) return false;
						pointList.Add(pointList[pointList.Count - 1]);
						pointList.Add(points[pointCount]);
						pointList.Add(points[pointCount]);
						pointCount += 1;
						break;
					case SsaFormBuilder.ImageProperty: //curve to.
						if (pointCount < 1 || pointCount + 2 >= points.Length) return false;
						pointList.Add(points[pointCount]);
						pointList.Add(points[pointCount + 1]);
						pointList.Add(points[pointCount + 2]);
						pointCount += 3;
						break;
					case SsaFormBuilder.Aggregates: //move to
						if (pointCount >= points.Length) return false;
						pointList.Add(points[pointCount]);
						pointCount += 1;
						break;

					case SsaFormBuilder.SessionField: //path end
						if (pointList.Count > 0)
						{
							ranges.Add(pointList.ToArray());
							pointList = new List<TPointF>();
							fill.Add(true);
						}
						break;
					case SsaFormBuilder.IsFrozen: //path end no fill.
						loop = true;
						if (pointList.Count > 0)
						{
							ranges.Add(pointList.ToArray());
							fill.Add(false);
							pointList = new List<TPointF>();
						}
						break;

					default: return false;
				}
			}
			return true;
		}

		private static bool Supervise(TPointF[] points, List<TPointF> pointList, byte d1, byte d2, ref int pointCount, int start, ref CommandA mga)
		{
			SqliteDialect Instance = (SqliteDialect)(d2 & 0x1F);
			int count = d1;

			switch (Instance)
			{
				case SqliteDialect.UnknownType:
					pointCount += count;
					break;
				case SqliteDialect.OpenIdCategory:
					pointCount += count;
					break;
				case SqliteDialect.LoopUntil:
					pointCount += count;
					break;
				case SqliteDialect.Deflate: //Ellipse
					for (int j = 0; j < count / 4; j++)
					{
						if (pointCount < 0 || pointCount + 3 >= points.Length) return false;
						GetDbMetadata(points, pointList, pointCount, false);
						pointCount += 4;
					}
					break;

				case SqliteDialect.PipeLocal: //Ellipse To
					for (int j = 0; j < count / 4; j++)
					{
						if (pointCount < 0 || pointCount + 3 >= points.Length) return false;
						GetDbMetadata(points, pointList, pointCount, false);
						pointCount += 4;
					}
					break;

				case SqliteDialect.LeasedValue: //Clockwise Arc
					for (int j = 0; j < count / 4; j++)
					{
						if (pointCount < 0 || pointCount + 3 >= points.Length) return false;
						GetDbMetadata(points, pointList, pointCount, true);
						pointCount += 4;
					}
					break;

				case SqliteDialect.ViewLocator: //Clockwise Arc To
					for (int j = 0; j < count / 4; j++)
					{
						if (pointCount < 0 || pointCount + 3 >= points.Length) return false;
						GetDbMetadata(points, pointList, pointCount, true);
						pointCount += 4;
					}
					break;

				case SqliteDialect.Filename:
					pointCount += count;
					break; //treated as noop

				case SqliteDialect.KeyColumns:
					pointCount += count;
					break; //treated as noop

				case SqliteDialect.UserEmail:
					for (int j = 0; j < count && pointCount + j < points.Length; j++)
						pointList.Add(points[pointCount + j]);

					pointCount += count;
					break;
				case SqliteDialect.UndoStack: mga.Account = false; break;
				case SqliteDialect.InvertedList: mga.FakeControl = false; break;
				default:
					pointCount += count; break;
			}
			return true;
		}

		private static void GetDbMetadata(TPointF[] points, List<TPointF> pointList, int pointIndex, bool useClockwise)
		{
			double xc = (points[pointIndex].X + points[pointIndex + 1].X) / 2;
			double yc = (points[pointIndex].Y + points[pointIndex + 1].Y) / 2;
			double width = Math.Abs(points[pointIndex].X - xc);
			double height = Math.Abs(points[pointIndex].Y - yc);
			double a1 = Math.Atan2(points[pointIndex + 2].Y - yc, points[pointIndex + 2].X - xc);
			double a2 = Math.Atan2(points[pointIndex + 3].Y - yc, points[pointIndex + 3].X - xc);

			double sa = useClockwise ? a1 : a2;
			double ea = useClockwise ? a2 : a1;

			TPointF[] pts = ReactiveList.ReadTask(xc, yc, width, height, 0, sa, ea);
			if (!useClockwise) Array.Reverse(pts);

			if (pointList.Count > 0)
			{
				pointList.Add(pointList[pointList.Count - 1]);
				pointList.Add(pointList[pointList.Count - 1]);
			}
			else
			{
				pointList.AddRange(pts);
				return;
			}

			pointList.AddRange(pts);
		}

		internal TUIRectangle OperName()
		{
			double left = AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.geoLeft, 0);
			double right = AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.geoRight, 21600);
			double top = AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.geoTop, 0);
			double bottom = AcceptLanguage.ShapeOptions.AsSignedLong(TShapeOption.geoBottom, 21600);
			double geoWidth = right - left;
			double geoHeight = bottom - top;

			byte[] PathInfoArr = AcceptLanguage.ShapeOptions.AsByteArray(TShapeOption.pVertices);
			if (PathInfoArr == null || geoWidth == 0 || geoHeight == 0 || PathInfoArr.Length <= 6) return Forwarders;

			int pointSize = BitConverter.ToUInt16(PathInfoArr, 4); //measured in bytes, not fixed16

			byte[] guides = AcceptLanguage.ShapeOptions.AsByteArray(TShapeOption.pGuides);

			int vertexCount = BitConverter.ToInt16(PathInfoArr, 0);
			if (vertexCount < 0) return Forwarders;
			TPointF[] pts = new TPointF[vertexCount];
			for (int i = 0; i < pts.Length; i++)
			{
				TPoint p = MethodSpec(PathInfoArr, i, pointSize);
				pts[i] = new TPointF(Forwarders.Left + Forwarders.Width * (ApplyAndSwap(p.X, guides, 0, AcceptLanguage, Forwarders, geoWidth, geoHeight) - left) / geoWidth,
					Forwarders.Top + Forwarders.Height * (ApplyAndSwap(p.Y, guides, 0, AcceptLanguage, Forwarders, geoWidth, geoHeight) - top) / geoHeight);
			}
			GetDatabase(ref pts, Forwarders, AcceptLanguage);

			using (TUIBrush brush = TestMod())
			using (TUIPen pen = TryCombine())

				switch ((ServiceControl)(int)AcceptLanguage.ShapeOptions.AsLong(TShapeOption.shapePath, 4))
				{
					case ServiceControl.Visitor:
						if (Password == TClippingStyle.None) StateLocked.DrawLines(pen, pts);
						if (brush != null) StateLocked.DrawAndFillPolygon((TUIPen)null, brush, pts, Password);
						break;

					case ServiceControl.IsReference:
						StateLocked.DrawAndFillPolygon(pen, brush, pts, Password);
						break;

					case ServiceControl.NonScheduled:
						StateLocked.DrawAndFillBeziers(pen, brush, pts, false, Password);
						break;

					case ServiceControl.QuestionMark:
						StateLocked.DrawAndFillBeziers(pen, brush, pts, true);
						break;

					case ServiceControl.LogWriteError:
						CommandA[] rangesArr = ExportKey(pts, AcceptLanguage);
						if (rangesArr == null) return Forwarders;
						for (int i = 0; i < rangesArr.Length; i++)
						{
							CommandA r = rangesArr[i];
							TUIPen p = r.FakeControl ? pen : null;
							TUIBrush b = r.Account ? brush : null;
							if (r.RetryNoSubject == null) return Forwarders;
							StateLocked.DrawAndFillBeziers(p, b, r.RetryNoSubject, r.Event3, Password);
						}
						break;
				}
			return Forwarders;
		}

		private static double ApplyAndSwap(int data, byte[] guides, int recursionDepth, TShapeProperties shape, TUIRectangle Bounds, double geoWidth, double geoHeight)
		{
			if (recursionDepth > 128) return 0; //avoid recursion loop

			uint n = unchecked((uint)data);

			if (n < 2147483648 || n > 2147483775)
				return data;

			n -= 2147483648;
			if (guides == null) return 0;

			int index = (int)(6 + n * 8);
			if (index + 8 > guides.Length) return 0;

			ushort info = BitConverter.ToUInt16(guides, index);
			EdgeSide func = (EdgeSide)(info & 0x1FFF);
			bool p1IsFormula = (((info >> 13) & 1) != 0);
			bool p2IsFormula = (((info >> 14) & 1) != 0);
			bool p3IsFormula = (((info >> 15) & 1) != 0);

			double p1 = SetQuery(BitConverter.ToUInt16(guides, index + 2), p1IsFormula, guides, recursionDepth, shape, Bounds, geoWidth, geoHeight);
			double p2 = SetQuery(BitConverter.ToUInt16(guides, index + 4), p2IsFormula, guides, recursionDepth, shape, Bounds, geoWidth, geoHeight);
			double p3 = SetQuery(BitConverter.ToUInt16(guides, index + 6), p3IsFormula, guides, recursionDepth, shape, Bounds, geoWidth, geoHeight);

			switch (func)
			{
				case EdgeSide.XmlIdentifier: return p1 + p2 - p3;

				case EdgeSide.NetType:
					if (p3 == 0) return 0;
					return (p1 * p2) / p3;

				case EdgeSide.SchemaName: return (p1 + p2)/2;

				case EdgeSide.Enabled: return Math.Abs(p1);

				case EdgeSide.CheckpointByte: return Math.Min(p1, p2);

				case EdgeSide.SeqRange1: return Math.Max(p1, p2);

				case EdgeSide.Current:
					if (p1 > 0) return p2;
					else return p3;

				case EdgeSide.Position2: return Math.Sqrt((p1 * p1) + (p2 * p2) + (p3 * p3));

				case EdgeSide.Implicit: return Math.Atan2(ListTest(p2), ListTest(p1));

				case EdgeSide.BundlePipeline: return p1 * Math.Sin(ListTest(p2));

				case EdgeSide.AllFactories: return p1 * Math.Cos(ListTest(p2));

				case EdgeSide.AcceptCharset: return p1 * Math.Cos(Math.Atan2(ListTest(p3), ListTest(p2)));

				case EdgeSide.ChunkEdge: return p1 * Math.Sin(Math.Atan2(ListTest(p3), ListTest(p2)));

				case EdgeSide.Birthday: return Math.Sqrt(p1);

				case EdgeSide.Propery: return p1 + p2 * 65536 - p3 * 65536;

				case EdgeSide.LimitSizeInt: return p3 * Math.Sqrt(1 - Math.Pow(p1 / p2, 2));

				case EdgeSide.DbghdrSize: return p1 * Math.Tan(ListTest(p2));

				default: return 0;
			}
		}

		private static double ListTest(double angle)
		{
			return TShapeOptionList.TestJSMode((long)angle) * Math.PI / 180;
		}

		private static double SetQuery(ushort wrappedMap, bool formula, byte[] guides, int recursionDepth, TShapeProperties shape, TUIRectangle Bounds, double geoWidth, double geoHeight)
		{
			if (!formula) return wrappedMap;

			double val = 0;
			switch (wrappedMap)
			{
				case 320: return geoWidth / 2;	//Width / 2
				case 321: return geoHeight / 2;	//height /2
				case 322: return geoWidth;		//width
				case 323: return geoHeight;	//height

				case 327: return shape.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0);
				case 328: return shape.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 0);
				case 329: return shape.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, 0);
				case 330: return shape.ShapeOptions.AsSignedLong(TShapeOption.adjust4Value, 0);
				case 331: return shape.ShapeOptions.AsSignedLong(TShapeOption.adjust5Value, 0);
				case 332: return shape.ShapeOptions.AsSignedLong(TShapeOption.adjust6Value, 0);
				case 333: return shape.ShapeOptions.AsSignedLong(TShapeOption.adjust7Value, 0);
				case 334: return shape.ShapeOptions.AsSignedLong(TShapeOption.adjust8Value, 0);

				case 339: return shape.ShapeOptions.AsSignedLong(TShapeOption.xLimo, 2147483648);
				case 340: return shape.ShapeOptions.AsSignedLong(TShapeOption.yLimo, 2147483648);

				case 508: return val;
				case 1271: return val;
				case 1272: return Bounds.Width / (96.0 / 72);
				default:
					if (wrappedMap >= 1024 && wrappedMap <= 1024 + 127)
						return ApplyAndSwap(unchecked((int)(2147483648L + (wrappedMap - 1024))), guides, recursionDepth + 1, shape, Bounds, geoWidth, geoHeight);
					
					return 0;
			}
		}

		private static TPoint MethodSpec(byte[] data, int index, int size)
		{
			switch (size)
			{
				case 2:
					if (index < 0 || 6 + index * 2 + 2 > data.Length) return new TPoint(0, 0);
					return new TPoint((sbyte)data[6 + index * 2], (sbyte)data[6 + index * 2 + 1]);
				case 0xFFF0:
					if (index < 0 || 6 + index * 4 + 4 > data.Length) return new TPoint(0, 0);
					return new TPoint(BitConverter.ToUInt16(data, 6 + index * 4), BitConverter.ToUInt16(data, 6 + index * 4 + 2));

				case 4:
					if (index < 0 || 6 + index * 4 + 4 > data.Length) return new TPoint(0, 0);
					return new TPoint(BitConverter.ToInt16(data, 6 + index * 4), BitConverter.ToInt16(data, 6 + index * 4 + 2));

				case 8:
					if (index < 0 || 6 + index * 8 + 8 > data.Length) return new TPoint(0, 0);
					return new TPoint(BitConverter.ToInt32(data, 6 + index * 8), BitConverter.ToInt32(data, 6 + index * 8 + 4));

				default: return new TPoint(0, 0);
			}
		}
		#endregion

		#region DrawChecked
		/// <summary>
		/// Draws a check mark at the starting point.
		/// </summary>
		/// <returns>Space that should be left between check mark and text.</returns>
		public TUIRectangle Encode(int Unit)
		{
			double size = 4.5 * UiDispatcher;
			double size2 = 2 * size;
			double cutSize = size / 2.5;
			double cutSize2 = size / 2;
			double penWidth = 0.72 * UiDispatcher;

			double y = (Forwarders.Top + Forwarders.Bottom) / 2 - penWidth;
			double x = Forwarders.Left + 3 * UiDispatcher;

			TCheckboxState s = RegisterMap.GetCheckboxState(Unit, AcceptLanguage.ObjectPath);

			using (TUIBrush brush = HasExplicit(s))
			using (TUIPen pen = IntMinValue(Colors.Black, UiDispatcher))
			{
				//draw checkBox
				StateLocked.DrawAndFillRectangle(pen, brush, x, y - size, size2, size2);
			}

			//draw check
			if (s == TCheckboxState.Checked)
				using (TUIPen checkPen = IntMinValue(Colors.Black, 1.5 * UiDispatcher))
					StateLocked.DrawLines(checkPen,
						new TPointF[]{
					new TPointF(x + cutSize, y),
					new TPointF(x + size, y + cutSize2),
					new TPointF(x + size2 - cutSize, y - cutSize2)
					});

			double wd = 4 * UiDispatcher + size2;
			return new TUIRectangle(Forwarders.Left + wd, Forwarders.Top, Forwarders.Width, Forwarders.Height - 2 * penWidth);
		}

		private static TUIBrush HasExplicit(TCheckboxState state)
		{
			if (state == TCheckboxState.Indeterminate)
				return TUIHatchBrush.Create(TUIHatchStyle.Percent50, Colors.Black, Colors.White);
			else
				return TUISolidBrush.Create(Colors.White);
		}
		#endregion DrawChecked

		#region DrawRadioButton

		/// <summary>
		/// Draws a radiobutton at the starting point.
		/// </summary>
		/// <returns>Space that should be left between check mark and text.</returns>
		public TUIRectangle ParseString(int BaseHeight)
		{
			double size = 4.5 * UiDispatcher;
			double penWidth = 0.72 * UiDispatcher;

			double y = (Forwarders.Top + Forwarders.Bottom) / 2 - penWidth;
			double x = Forwarders.Left + 3 * UiDispatcher + size;

			bool check = RegisterMap.GetRadioButtonState(BaseHeight, AcceptLanguage.ObjectPath);

			TPointF[] outerArc = ReactiveList.ReadTask(x, y, size, size, 0, 0, 2 * Math.PI);

			using (TUIPen pen = IntMinValue(Colors.Black, UiDispatcher))
			{
				//draw checkBox
				StateLocked.DrawAndFillBeziers(pen, StateLocked.BrushesWhite, outerArc, true);
				//draw check
				if (check)
				{
					double size2 = size / 2;
					TPointF[] inArc = ReactiveList.ReadTask(x, y, size2, size2, 0, 0, 2 * Math.PI);
					StateLocked.DrawAndFillBeziers(pen, StateLocked.BrushesBlack, inArc, true);
				}
			}

			double wd = 4 * UiDispatcher + 2 * size;
			return new TUIRectangle(Forwarders.Left + wd, Forwarders.Top, Forwarders.Width, Forwarders.Height - 2 * penWidth);
		}
		#endregion DrawRadioButton

		#region DrawTextBox

		/// <summary>
		/// Paint a text shape in text mode.
		/// </summary>
		/// <returns>Remaining bounding box for this shape.</returns>
		public TUIRectangle BoundingBox(int ActiveFormula)
		{
			if (AcceptLanguage.Text == null || AcceptLanguage.Text.Length == 0)
			{
				using (TUIPen pen = GetSoundEx(true))
					StateLocked.DrawRectangle(pen, Forwarders.Left, Forwarders.Top, Forwarders.Width, Forwarders.Height);
				return Forwarders;
			}

			string fontName = "Arial";
			double fontSize = 10.0;

			if (AcceptLanguage.Text.ParagraphCount > 0 && AcceptLanguage.Text.Paragraph(0).TextRunCount > 0)
			{
				TDrawingTextProperties tp = AcceptLanguage.Text.Paragraph(0).TextRun(0).TextProperties;
				if (tp.Attributes.Size != null && (int)tp.Attributes.Size > 0)
					fontSize = (int)tp.Attributes.Size / 100.0;
				if (tp.Latin != null)
					fontName = tp.Latin.Value.TypefaceName(RegisterMap);
			}
			using (TUIFont f = TUIFont.Create(fontName, fontSize))
			{
				double insets = 5;
				TTextAndUnicodeInfo bounds = new TTextAndUnicodeInfo((TRichString)AcceptLanguage.Text.ToString(), TFlxReadingOrder.Context);
				TUISize sz = StateLocked.MeasureString(bounds, f, (TUIInfo)null);

				TUIRectangle ret = new TUIRectangle(Forwarders.Left + insets * UiDispatcher, Forwarders.Top - (sz.Height + insets / 2) / 2 * UiDispatcher, (sz.Width + 2 * insets) * UiDispatcher, (sz.Height + 2 * insets) * UiDispatcher);

				using (TUIPen pen = GetSoundEx(false))
				{
					StateLocked.DrawLine(pen, Forwarders.Left, Forwarders.Bottom, Forwarders.Right, Forwarders.Bottom);
					StateLocked.DrawLine(pen, Forwarders.Left, Forwarders.Bottom, Forwarders.Left, Forwarders.Top);
					StateLocked.DrawLine(pen, Forwarders.Right, Forwarders.Bottom, Forwarders.Right, Forwarders.Top);

					StateLocked.DrawLine(pen, Forwarders.Left, Forwarders.Top, ret.Left, Forwarders.Top);
					StateLocked.DrawLine(pen, ret.Right, Forwarders.Top, Forwarders.Right, Forwarders.Top);
				}
				return ret;
			}
		}

		#endregion DrawTextBox

		#region DrawComboBox
		/// <summary>
		/// Draws a combo box with the selected value.
		/// </summary>
		public TUIRectangle AddNamespaces(int MasterName, OAuthReporting NoMatch, Conference MaxValueCount)
		{
			TUIRectangle ret;
			using (TUIPen pen = IntMinValue(Colors.Silver, UiDispatcher))
			{
				StateLocked.DrawAndFillRectangle(pen, StateLocked.BrushesWhite, Forwarders.Left, Forwarders.Top, Forwarders.Width, Forwarders.Height);
				double margin = Forwarders.Height;
				if (Forwarders.Width < margin) margin = Forwarders.Width;

				ret = TestMin(StateLocked, UiDispatcher, Forwarders, pen, margin, false, false);
			}

			int curRow = RegisterMap.GetObjectSelection(MasterName, AcceptLanguage.ObjectPath);
			if (curRow <= 0) return Forwarders;
			TCellAddressRange rg = RegisterMap.GetObjectInputRange(MasterName, AcceptLanguage.ObjectPath);
			if (rg == null) return Forwarders;

			int firstRow = rg.TopLeft.Row;
			int lastRow = rg.BottomRight.Row;
			int topRow = firstRow + curRow - 1;
			if (topRow > lastRow) return Forwarders;

			int xf = -1;
			TRichString value = (TRichString)TFlxNumberFormat.FormatValue(RegisterMap.GetCellValue((string.IsNullOrEmpty(rg.TopLeft.Sheet)) ? RegisterMap.ActiveSheet : RegisterMap.GetSheetIndex(rg.TopLeft.Sheet), topRow, rg.TopLeft.Col, ref xf), RegisterMap.GetFormat(xf).Format, RegisterMap);
			if (value == null) return ret;

			GetCecilObject(StateLocked, RegisterMap, UiDispatcher, NoMatch, ProbingMode, MaxValueCount, ref ret, value);
			return ret;
		}

		private static void GetCecilObject(IFlxGraphics graphics, ExcelFile workbook, double zoom, OAuthReporting reporting, bool probingMode, Conference conference, ref TUIRectangle bounds, TRichString text)
		{
			text = new TRichString(Anchor.LoadLayout(text));

			TTextAndUnicodeInfo textInfo = new TTextAndUnicodeInfo(text, TFlxReadingOrder.Context);

			graphics.SaveState();
			try
			{
				TUIColor black = Colors.Black;
				TFlxFont font = new TFlxFont();
				font.Name = "Tahoma";
				font.Size20 = 160;
				Model3 fontStyle = new Model3(TFlxFontStyles.None);
				MatchResult cache = MatchResult.SharedCache;
				AttachedEvent locatingMode = AttachedEvent.UriRegex;

				PluginFixture.RequestImage(workbook, graphics, reporting, zoom, probingMode, conference, -1, -1, ref bounds, ref bounds, null, true, false, 0, false, false,
					THFlxAlignment.left, TVFlxAlignment.center, 0, false, font, ref black, ref fontStyle, ref cache, locatingMode, 0, textInfo, false, true, 0,
					null, false, false);
			}
			finally
			{
				graphics.RestoreState();
			}
		}

		#endregion

		#region DrawListBox
		/// <summary>
		/// Draws a list box with the visible rows of its input range.
		/// </summary>
		public TUIRectangle GetRope(int TypeSelect, OAuthReporting ErrorNumber, Conference ReferrerImg)
		{
			using (TUIPen pen = IntMinValue(Colors.Silver, UiDispatcher))
				StateLocked.DrawAndFillRectangle(pen, StateLocked.BrushesWhite, Forwarders.Left, Forwarders.Top, Forwarders.Width, Forwarders.Height);

			int maxRow = RegisterMap.GetObjectSelection(TypeSelect, AcceptLanguage.ObjectPath);
			TCellAddressRange rg = RegisterMap.GetObjectInputRange(TypeSelect, AcceptLanguage.ObjectPath);
			if (rg == null) return Forwarders;

			double textSize = 9.5;
			int rowsVisible = (int)Math.Truncate(Forwarders.Height / textSize);

			int firstRow = rg.TopLeft.Row;
			int lastRow = rg.BottomRight.Row;

			int curRow = maxRow - rowsVisible;
			if (curRow < 0) curRow = 0;

			int lastVisibleRow = firstRow + maxRow - 1;

			TUIRectangle textRect = new TUIRectangle(Forwarders.Left + 5 * UiDispatcher, Forwarders.Top, Forwarders.Width - 10 * UiDispatcher, textSize);

			for (int rIndx = firstRow + curRow; rIndx < Math.Min(lastRow + 1, firstRow + curRow + rowsVisible); rIndx++)
			{
				if (rIndx == lastVisibleRow && !Explicit)
					using (TUISolidBrush br = TUISolidBrush.Create(Colors.LightBlue))
						StateLocked.DrawAndFillRectangle(null, br, textRect.X - 5 * UiDispatcher, textRect.Y, textRect.Width + 10 * UiDispatcher, textRect.Height);

				int xf = -1;
				TUIColor backColor = TUIColor.Empty;
				TRichString value = TFlxNumberFormat.FormatValue(RegisterMap.GetCellValue((string.IsNullOrEmpty(rg.TopLeft.Sheet)) ? RegisterMap.ActiveSheet : RegisterMap.GetSheetIndex(rg.TopLeft.Sheet), rIndx, rg.TopLeft.Col, ref xf), RegisterMap.GetFormat(xf).Format, ref backColor, RegisterMap);
				if (!string.IsNullOrEmpty((string)value))
				{
					GetCecilObject(StateLocked, RegisterMap, UiDispatcher, ErrorNumber, ProbingMode, ReferrerImg, ref textRect, value);
				}
				textRect.Y += textSize;
			}
			return Forwarders;
		}
		#endregion

		#region DrawScrollBar
		/// <summary>
		/// Draws the two arrow buttons of a scroll control.
		/// </summary>
		public TUIRectangle UpdateClient(int Ino, OAuthReporting Size, Conference UsersRemoved)
		{
			using (TUIPen pen = IntMinValue(Colors.Silver, UiDispatcher))
			{
				double width = Forwarders.Width;
				TestMin(StateLocked, UiDispatcher, new TUIRectangle(Forwarders.Left, Forwarders.Top, width, Forwarders.Height / 2), pen, width, true, false);
				TestMin(StateLocked, UiDispatcher, new TUIRectangle(Forwarders.Left, Forwarders.Top + Forwarders.Height / 2, width, Forwarders.Height / 2), pen, width, false, false);
			}
			return Forwarders;
		}
		#endregion

		#region DrawSpinner
		public TUIRectangle GetInt16(int TypeProperties, OAuthReporting FilterParser, Conference LastRetries)
		{
			using (TUIPen pen = IntMinValue(Colors.Silver, UiDispatcher))
			{
				StateLocked.DrawAndFillRectangle(pen, StateLocked.BrushesWhite, Forwarders.Left, Forwarders.Top, Forwarders.Width, Forwarders.Height);

				TSpinProperties sp = RegisterMap.GetObjectSpinProperties(TypeProperties, AcceptLanguage.ObjectPath);
				bool Horizontal = sp.IsHorizontal;

				double sp1 = Horizontal ? Forwarders.Height : Forwarders.Width;
				double sp2 = Horizontal ? Forwarders.Width : Forwarders.Height;

				if (Horizontal)
				{
					TestMin(StateLocked, UiDispatcher, new TUIRectangle(Forwarders.Left, Forwarders.Top, sp1, sp1), pen, sp1, true, Horizontal);
					TestMin(StateLocked, UiDispatcher, new TUIRectangle(Forwarders.Right - sp1, Forwarders.Top, sp1, sp1), pen, sp1, false, Horizontal);
				}
				else
				{
					TestMin(StateLocked, UiDispatcher, new TUIRectangle(Forwarders.Left, Forwarders.Top, sp1, sp1), pen, sp1, true, Horizontal);
					TestMin(StateLocked, UiDispatcher, new TUIRectangle(Forwarders.Left, Forwarders.Bottom - sp1, sp1, sp1), pen, sp1, false, Horizontal);
				}

				double min = sp.Min;
				double max = sp.Max;
				double value = RegisterMap.GetObjectSpinValue(TypeProperties, AcceptLanguage.ObjectPath);
				double arrow = 2 * UiDispatcher;
				double start = (Horizontal ? Forwarders.Left : Forwarders.Top) + sp1 + arrow;
				if (max - min > 0 && value >= min && value <= max)
				{
					start += (sp2 - 2 * sp1 - 2 * arrow) * (value - min) / (max - min);
					using (TUIBrush brush = TUISolidBrush.Create(Explicit ? Colors.Black : Colors.Azure))
					{
						if (Horizontal) StateLocked.DrawAndFillRectangle(pen, brush, start - arrow, Forwarders.Top, 2 * arrow, Forwarders.Height);
						else StateLocked.DrawAndFillRectangle(pen, brush, Forwarders.Left, start - arrow, Forwarders.Width, 2 * arrow);
					}
				}
			}
			return Forwarders;
		}

		private static TUIRectangle TestMin(IFlxGraphics Reject, double AdminDistrict, TUIRectangle Aggregator, TUIPen BagType, double Jobtype, bool HasOutput, bool OverflowAction)
		{
			double sign = HasOutput ? -8 : 8;
			using (TUIBrush brush = TUISolidBrush.Create(Colors.Gainsboro))
			{
				if (OverflowAction) Reject.DrawAndFillRectangle(BagType, brush, Aggregator.Left, Aggregator.Bottom - Jobtype, Aggregator.Height, Jobtype);
				else Reject.DrawAndFillRectangle(BagType, brush, Aggregator.Right - Jobtype, Aggregator.Top, Jobtype, Aggregator.Height);
			}

			if (OverflowAction)
			{
				using (TUIPen arrowPen = TUIPen.Create(Colors.Black, AdminDistrict))
					Reject.DrawAndFillPolygon(arrowPen, Reject.BrushesBlack, new TPointF[]{
					new TPointF((Aggregator.Left + Aggregator.Right)/2 - Jobtype / sign, Aggregator.Bottom - Jobtype * 3 / 4), 
					new TPointF((Aggregator.Left + Aggregator.Right)/2 - Jobtype / sign, Aggregator.Bottom - Jobtype / 4),
					new TPointF((Aggregator.Left + Aggregator.Right)/2 + Jobtype / sign, Aggregator.Bottom - Jobtype / 2),
				});

				return new TUIRectangle(Aggregator.Left, Aggregator.Top + 5 * AdminDistrict, Aggregator.Width, Aggregator.Height - Jobtype - 10 * AdminDistrict);
			}

			using (TUIPen arrowPen = TUIPen.Create(Colors.Black, AdminDistrict))
				Reject.DrawAndFillPolygon(arrowPen, Reject.BrushesBlack, new TPointF[]{
					new TPointF(Aggregator.Right - Jobtype * 3 / 4, (Aggregator.Top + Aggregator.Bottom)/2 - Jobtype / sign), 
					new TPointF(Aggregator.Right - Jobtype / 4, (Aggregator.Top + Aggregator.Bottom)/2 - Jobtype / sign),
					new TPointF(Aggregator.Right - Jobtype / 2, (Aggregator.Top + Aggregator.Bottom)/2 + Jobtype / sign),
				});
			return new TUIRectangle(Aggregator.Left + 5 * AdminDistrict, Aggregator.Top, Aggregator.Width - Jobtype - 10 * AdminDistrict, Aggregator.Height);
		}
		#endregion

		#region DrawRoundedFrame
		/// <summary>
		/// Draws a white rounded rectangle with a black border.
		/// </summary>
		public TUIRectangle CreateReader()
		{
			using (TUIPen pen = IntMinValue(Colors.Black, UiDispatcher))
				return Requires(StateLocked, Forwarders, TClippingStyle.None, 0.1, StateLocked.BrushesWhite, pen);
		}
		#endregion
	}
}
