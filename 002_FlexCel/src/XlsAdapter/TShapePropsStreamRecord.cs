/*
 * Decodes a chart record holding DrawingML shape properties: a context code at 12, a checksum at
 * 16, and an XML stream whose length is at 20 and whose data starts at 24. Each public getter
 * first runs Recalculate once, which parses the stream into Metadata and notes whether a fill and
 * a line style were found. The context code is mapped to series, axis or shape context enums, and
 * the parsed line and fill are returned directly or merged into marker options.
 */
using System;
using System.IO;
using System.Linq;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	internal class TShapePropsStreamRecord : TChartDataRecord
	{
		public TShapePropsStreamRecord(int maxStack, byte[] expressionArray, TContinueRecord table)
			: base(maxStack, expressionArray, table)
		{
		}

		/// <summary>
		/// Recalculate sets this first, so it marks that parsing has already run.
		/// </summary>
		private bool NeedRecalculation;
		internal int LogVer;
		public TSeriesPropsContext VoidTest(FlexCel.Core.ExcelFile xls)
		{
			if (!NeedRecalculation)
				Recalculate(xls);
			// Example: code 1 gives ElementEnd; any code other than 0 or 1 gives StreamDeleted.
			switch(LogVer)
			{
				case 0: return TSeriesPropsContext.SlotAttribute;
				case 1: return TSeriesPropsContext.ElementEnd;
			}
			return TSeriesPropsContext.StreamDeleted;
		}
		private bool ClipboardAllocated;
		private bool SortingSeeds;
		private TObjectProperties Metadata;
		public TAxisPropsContext TestQueryNotIn(FlexCel.Core.ExcelFile xls)
		{
			if (!NeedRecalculation)
				Recalculate(xls);
			switch(LogVer)
			{
				case 0: return TAxisPropsContext.AxisLine;
				case 1: return TAxisPropsContext.MajorGridlines;
				case 2: return TAxisPropsContext.MinorGridlines;
				case 3: return TAxisPropsContext.WallsOrFloor;
			}
			return TAxisPropsContext.Other;
		}

		public TShapePropsContext IsEmptyString(FlexCel.Core.ExcelFile xls)
		{
			if (!NeedRecalculation)
				Recalculate(xls);
			switch(LogVer)
			{
				case 0: return TShapePropsContext.DivAssign;
				case 1: return TShapePropsContext.MaskExprClass;
				case 2: return TShapePropsContext.RBracket;
				case 3: return TShapePropsContext.TypeScope;
			}
			return TShapePropsContext.ReadRequestId;
		}


		public bool InitializeTest(FlexCel.Core.ExcelFile xls)
		{
			if (!NeedRecalculation)
				Recalculate(xls);
			return ClipboardAllocated;
		}

		public bool EnumConstant(FlexCel.Core.ExcelFile xls)
		{
			if (!NeedRecalculation)
				Recalculate(xls);
			return SortingSeeds;
		}
		public TObjectProperties LoadPostData(FlexCel.Core.ExcelFile xls)
		{
			if (!NeedRecalculation)
				Recalculate(xls);
			return Metadata;
		}

		private void Recalculate(FlexCel.Core.ExcelFile xls)
		{
			NeedRecalculation = true;

			// A record shorter than 16 bytes has no context code: LogVer keeps its value, both
			// flags stay false and Metadata stays null.
			if (RecordData.Length < 12+4)
				return;

			LogVer = GenericEnum(12);
			// Both flags start true, meaning no fill or no line style. They stay true when there
			// is no XML stream to read.
			ClipboardAllocated = true;
			SortingSeeds = true;
			Metadata = null;

			// The stream needs the length at 20 and at least one byte at 24.
			if (RecordData.Length < 12+12+1)
				return;
			
			int length = GenericEnum(12+8);

			// The declared length is clipped to the bytes present. For example, with 100 bytes of
			// record data and a length of 200, the stream covers 76 bytes from offset 24.
			using (MemoryStream ms = new MemoryStream(RecordData, 24, Math.Min(RecordData.Length - 24, length)))
			{
				using (TOpenXmlReader parser = TOpenXmlReader.OperatorIs(ms, false))
				{
					parser.CreateFrom();

					TDrawingMLReader mvh = new TDrawingMLReader(parser, xls, null, null);
					// The nested shape properties and option list are created before reading, so
					// TryMoveFocus has objects to fill.
					Metadata = new TObjectProperties();
					Metadata.LpszClass = new TShapeProperties();
					Metadata.LpszClass.ShapeOptions = new TShapeOptionList();
					mvh.TryMoveFocus(Metadata, ProcSym32.SessionAware);
					ClipboardAllocated = Metadata.ShapeFill == null 
						|| Metadata.ShapeFill.FillStyle == null;
					SortingSeeds = Metadata.LayoutHeight == null 
						|| Metadata.LayoutHeight.LineStyle == null;
				}
			}
		}

		internal TLineStyle EndExecute(ExcelFile xls)
		{
			if (LoadPostData(xls) == null) return null;
			if (Metadata.LayoutHeight == null) return null;
			return Metadata.LayoutHeight.LineStyle;
		}

		internal TFillStyle FindDetail(ExcelFile xls)
		{
			if (LoadPostData(xls) == null) return null;
			if (Metadata.FnDo15 == null) return null;
			return Metadata.FnDo15.GetFill(xls);
		}

		internal void GetExecutor(ChartSeriesMarkerOptions markerOptions, ExcelFile xls)
		{
			if (markerOptions == null) return;
			if (LoadPostData(xls) == null) return;

			if (Metadata.LayoutHeight != null)
			{
				TLineStyle ls = EndExecute(xls);
				if (ls != null)
					markerOptions.LineFormat = new ChartLineOptions(new TShapeLine((ls != null), ls));
			}

			if (Metadata.FnDo15 != null && Metadata.FnDo15.HasFill)
			{
				// When both fills are pictures, the picture data and DPI come from the marker's
				// own fill, while rotation, source rectangle and fill mode come from the stream's
				// fill. Otherwise the stream's fill replaces the marker fill.
				if (markerOptions.Fill != null && markerOptions.Fill.FillStyleType == TFillStyleType.Blip && Metadata.FnDo15.FillStyle.FillStyleType == TFillStyleType.Blip)
				{
					TBlipFill defaultFormat = (TBlipFill)Metadata.FnDo15.FillStyle;
					TBlipFill sourceText = (TBlipFill)markerOptions.Fill;
					markerOptions.Fill = new TBlipFill(sourceText.Dpi, defaultFormat.RotateWithShape, new TBlip(sourceText.Blip.CompressionState, sourceText.Blip.PictureData, sourceText.Blip.ImageFileName, 
						sourceText.Blip.ContentType, sourceText.Blip.Transforms, sourceText.Blip.BgEffects, sourceText.Blip.Extensions, sourceText.Blip.SVGBlip), 
						defaultFormat.SourceRect, defaultFormat.FillMode);
				}
				else
					markerOptions.Fill = Metadata.FnDo15.FillStyle;
			}
		}

		public bool TableTraffic(byte[] key)
		{
			// The uint at 16 must equal the checksum of key, started from 0.
			return (uint)TryPeekAnyOf(16) == SharpenEffect.GetBlockIdList(0, key);
		}
	}

	/// <summary>
	/// Computes a checksum over a byte array, most significant byte first, using a 256-entry table
	/// that SetFocus builds once.
	/// </summary>
	internal static class SharpenEffect
	{
		public static uint GetBlockIdList(uint input, byte[] inputBuffer)
		{
			uint crc = input;
			for (int i = 0; i < inputBuffer.Length; ++i)
			{
				// The top byte of the running value, XORed with the next input byte, selects the
				// table entry. The value is then shifted left one byte and XORed with that entry.
				byte index = (byte)((crc ^ ((uint)inputBuffer[i] << 24)) >> 24);
				crc = (uint)(crc << 8);
				crc = (uint)(crc ^ CrcTable[index]);
			} 
			return crc;
		}

		private static uint[] SetFocus()
		{
			uint[] result = new uint[256];

			for (uint i = 0; i < 256; ++i)
			{
				uint val= (i<<24);
				for(byte k = 0;k<8;k++)
				{
					// Each of the eight steps shifts left and XORs in the constant when the top
					// bit was set before the shift. Only the low 16 bits of each entry are kept.
					if((val & 0x8000_0000) != 0)
					{
						val <<= 1;
						val ^= 0xAF;
					}
					else
						val <<= 1;
				}
				val &= 65535;
				result[i]=val;
			}
			return result;
		}

		private static readonly uint[] CrcTable = SetFocus();
	}
}
