/*
 * Abstract chart base that keeps the chart sheet it works on, the owning workbook, the workbook's
 * sheet ID at construction time and a cell list used for linked cells. It builds the five default
 * chart fonts and passes image and shape calls on to the chart sheet. Image and object members
 * take 1-based indexes, check them against ImageCount or ObjectCount, and pass index - 1 to
 * PixAutoHide or PixAutoHide.NonceLock. The font properties return null until DoAfterConstruction
 * has run.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Base class for Biff8 and BiffH Charts.
	/// </summary>
	public abstract class XlsBaseChart: ExcelChart
	{
		#region Variables

		[Borrower]
		internal readonly TChartSheet PixAutoHide;

		[Borrower]
		protected readonly ExcelFile Workbook;

		/// <summary>
		/// Read from xls.SheetID in the constructor. AddImage, AddImageAlternate, AddAutoShape and
		/// SetShapeLinkedCell turn it back into a sheet index with GetSheetIndexFromID each time
		/// they use it.
		/// </summary>
		protected Guid CurrentSheet;

		internal readonly TCellList MonthMap;

		protected TFlxChartFont FDefaultFont;
		protected TFlxChartFont FDefaultLabelFont;
		protected TFlxChartFont FDefaultAxisFont;
		protected TFlxChartFont FDefaultTitleFont;
		protected TFlxChartFont FDefaultAxisTitleFont;

		/// <summary>
		/// The constructor sets both scalings to 1.0, and nothing in this class changes them.
		/// </summary>
		protected double FVerticalFontScaling;
		protected double FHorizontalFontScaling;
		#endregion

		#region Constructores
		internal XlsBaseChart(ExcelFile xls, TChartSheet pixAutoHide, TCellList monthMap)
		{
			PixAutoHide = pixAutoHide;
			Workbook = xls;
			CurrentSheet = xls.SheetID;
			MonthMap = monthMap;
			FHorizontalFontScaling = 1.0;
			FVerticalFontScaling = 1.0;
		}

		/// <summary>
		/// Only fonts that are still null get a default, so a font a subclass set earlier is kept.
		/// The order matters: the label and title fonts clone FDefaultFont, and the axis title font
		/// clones FDefaultAxisFont, so both of those are built first.
		/// </summary>
		protected void DoAfterConstruction(bool IsXlsxChart)
		{
			if (FDefaultFont == null)
			{
				FDefaultFont = new TFlxChartFont();
				FDefaultFont.Font.Size20 = 200;
				TThemeFont minor = Workbook.GetThemeFont(TFontScheme.Minor);
				// The theme font name and scheme are applied only when the workbook has a minor
				// theme font. Otherwise the font keeps the name it had when created.
				if (minor != null)
				{
					FDefaultFont.Font.Name = minor.Latin.TypefaceName(Workbook);
					FDefaultFont.Font.Scheme = TFontScheme.Minor;
				}

				FDefaultFont.Font.Style = TFlxFontStyles.None;
				FDefaultFont.Font.Color = (TExcelColor)Workbook.GetColorTheme(TThemeColor.Dark1).ToColor(Workbook);
				FDefaultFont.Scale = 1;
			}

			if (FDefaultLabelFont == null)
			{
				FDefaultLabelFont = (TFlxChartFont)FDefaultFont.Clone();
			}

			if (FDefaultAxisFont == null)
			{
				FDefaultAxisFont = new TFlxChartFont();
				FDefaultAxisFont.Scale = 1;
				// For xls charts, the axis font is the font of the workbook's format 0.
				if (!IsXlsxChart)
				{
					FDefaultAxisFont.Font = Workbook.GetFormat(0).Font;
				}
				else
				{
					// This replaces the chart font created a few lines above with a new chart font
					// that holds a fresh TFlxFont. If the theme has no minor font, that TFlxFont
					// keeps its initial values.
					FDefaultAxisFont = new TFlxChartFont();
					FDefaultAxisFont.Font = new TFlxFont();
					{
						TThemeFont minor = Workbook.GetThemeNoClone().Elements.FontScheme.MinorFont;
						if (minor != null)
						{
							FDefaultAxisFont.Font.Name = minor.Latin.TypefaceName(Workbook);
							FDefaultAxisFont.Font.Size20 = 200;
							FDefaultAxisFont.Font.Scheme = TFontScheme.Minor;
							FDefaultAxisFont.Font.Style = TFlxFontStyles.None;
							FDefaultAxisFont.Font.Color = (TExcelColor)Workbook.GetColorTheme(TThemeColor.Dark1).ToColor(Workbook);
						}
					}
				}
				// Scale is set again because the xlsx branch replaced the object whose Scale was
				// set before it.
				FDefaultAxisFont.Scale = 1;

			}

			if (FDefaultTitleFont == null)
			{
				FDefaultTitleFont = (TFlxChartFont)FDefaultFont.Clone();
				// Xlsx titles are bold and get Size20 360 instead of the 200 they cloned from the
				// default font. Xls titles stay as clones of the default font.
				if (IsXlsxChart)
				{
					FDefaultTitleFont.Font.Size20 = 360;
					FDefaultTitleFont.Font.Style = TFlxFontStyles.Bold;
				}
			}

			if (FDefaultAxisTitleFont == null)
			{
				FDefaultAxisTitleFont = (TFlxChartFont)FDefaultAxisFont.Clone();
				if (IsXlsxChart)
				{
					FDefaultAxisTitleFont.Font.Style = TFlxFontStyles.Bold;
				}
			}
		}
		#endregion

		#region Misc
		protected void CheckConnected()
		{
			// Image, linked-cell and path members call this first, so they throw ErrNotConnected
			// when no chart sheet was given.
			if (PixAutoHide == null) FlxMessages.ThrowException(FlxErr.ErrNotConnected);
		}

		protected static void CheckRange(int val, int lowest, int highest, FlxParam paramName)
		{
			ExcelFile.EnumValueName(val, lowest, highest, paramName);
		}

		protected static void CheckRangeObjPath(string ObjPath, int val, int lowest, int highest, FlxParam paramName)
		{
			ExcelFile.ShortName(ObjPath, val, lowest, highest, paramName);
		}

		/// <summary>
		/// usesObjectIndex decides which check runs. When true, the index is checked against 1 and
		/// ObjectCount, with objectPath. When false, it is checked against 1 and ImageCount.
		/// </summary>
		protected void CheckRangeObjPathOrImageIndex(int imageIndex, bool usesObjectIndex, string objectPath)
		{
			if (usesObjectIndex)
				CheckRangeObjPath(objectPath, imageIndex, 1, ObjectCount, FlxParam.ImageIndex);
			else
				CheckRange(imageIndex, 1, ImageCount, FlxParam.ImageIndex);
		}

		/// <summary>
		/// COPY NOT NEEDED. It's used by the overload. All callers will get a copy. OnlyTheCallerIsOwningThisClass.
		/// </summary>
		public override TImageProperties GetImageProperties(int imageIndex, bool usesObjectIndex, string objectPath)
		{
			CheckConnected();
			CheckRangeObjPathOrImageIndex(imageIndex, usesObjectIndex, objectPath);
			// The public index is 1-based and the chart sheet's index is 0-based. For example,
			// imageIndex 1 is passed as 0.
			return PixAutoHide.NonceLock.FromXmlString(Workbook, imageIndex - 1, usesObjectIndex, objectPath).IncNoCopy();
		}

		public override bool HasImageAlternate(int imageIndex, string objectPath, bool usesObjectIndex)
		{
			CheckConnected();
			CheckRangeObjPathOrImageIndex(imageIndex, usesObjectIndex, objectPath);
			return PixAutoHide.NonceLock.FixRootDest(imageIndex - 1, objectPath, usesObjectIndex);
		}

		#endregion

		#region Properties

		public override TFlxChartFont DefaultFont
		{
			get
			{
				return FDefaultFont;

			}
			set
			{
				throw new Exception("Setting the default font is not supported in xls files.");
			}
		}

		public override TFlxChartFont DefaultLabelFont
		{
			get
			{
				return FDefaultLabelFont;
			}
		}

		public override TFlxChartFont DefaultAxisFont
		{
			get
			{
				return FDefaultAxisFont;
			}
		}

		public override TFlxChartFont DefaultAxisTitleFont
		{
			get
			{
				return FDefaultAxisTitleFont;
			}
		}

		public override TFlxChartFont DefaultTitleFont
		{
			get
			{
				return FDefaultTitleFont;
			}
		}
		#endregion

		#region ImageManagement

		public override int ImageCount
		{
			get
			{
				CheckConnected();
				return PixAutoHide.NonceLock.ImageCount;
			}
		}

		public override void AddImage(byte[] data, TXlsImgType imageType, TImageProperties imageProperties)
		{
			CheckConnected();
			// The sheet index comes from CurrentSheet, the orientation is read from the image
			// bytes, and no SVG blip is attached.
			PixAutoHide.PopLast(Workbook, data, imageType, imageProperties.Dec(), false, imageProperties.ShapeName, Workbook.GetSheetIndexFromID(CurrentSheet), null, false, ImageUtils.GetJPEGOrientation(data), TSVGBlip.Empty);
		}

		public override void AddImageAlternate(byte[] PNGData, TImageProperties imageProperties, TSVGBlip aSVGBlip)
		{
			CheckConnected();
			// The image type is always Png, and the given SVG blip is stored with the PNG data.
			PixAutoHide.PopLast(Workbook, PNGData, TXlsImgType.Png, imageProperties.Dec(), false, imageProperties.ShapeName, Workbook.GetSheetIndexFromID(CurrentSheet), null, false, ImageUtils.GetJPEGOrientation(PNGData), aSVGBlip);
		}

		public override void DeleteImage(int imageIndex, bool usesObjectIndex, string objectPath)
		{
			CheckConnected();
			CheckRangeObjPathOrImageIndex(imageIndex, usesObjectIndex, objectPath);
			PixAutoHide.OnPromptAsync(imageIndex - 1, usesObjectIndex, objectPath);
		}

		public override void ClearImage(int imageIndex, bool usesObjectIndex, string objectPath)
		{
			CheckConnected();
			CheckRangeObjPathOrImageIndex(imageIndex, usesObjectIndex, objectPath);
			PixAutoHide.NonceLock.GetDomainBase(imageIndex - 1, usesObjectIndex, objectPath);
		}

		#endregion

		#region StreamManagement
		public override int AddAutoShape(TShapeProperties shapeOptions)
		{
			PixAutoHide.HasView(Workbook, Workbook.GetSheetIndexFromID(CurrentSheet), shapeOptions, null);
			// The value returned is ObjectCount, read after the shape has been added.
			return PixAutoHide.NonceLock.ObjectCount;
		}

		public override void SetShapeLinkedCell(int objectIndex, string objectPath, string linkedCell)
		{
			CheckConnected();
			CheckRangeObjPath(objectPath, objectIndex, 1, ObjectCount, FlxParam.ObjectIndex);
			PixAutoHide.NonceLock.ForwardRequest(Workbook, Workbook.GetSheetIndexFromID(CurrentSheet), linkedCell, objectIndex - 1, objectPath);
		}

		public override string GetShapeLinkedCell(int objectIndex, string objectPath)
		{
			CheckConnected();
			CheckRangeObjPath(objectPath, objectIndex, 1, ObjectCount, FlxParam.ObjectIndex);
			// The cell list MonthMap and its LinkedCellOptions are passed along to produce the
			// linked-cell text.
			return PixAutoHide.NonceLock.UploadTextFile(objectIndex - 1, objectPath, MonthMap, MonthMap.LinkedCellOptions);
		}

		public override string ImageIndexToObjectPath(int imageIndex)
		{
			CheckConnected();
			CheckRange(imageIndex, 1, ImageCount, FlxParam.ImageIndex);
			// Returns the object path of the image at the 0-based position imageIndex - 1.
			return PixAutoHide.NonceLock.DoSomeBigTests(imageIndex - 1);
		}
		#endregion
	}
}
