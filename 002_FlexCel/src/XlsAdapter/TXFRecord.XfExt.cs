/*
 * Writes the extended properties of a format (colors of the fill, borders and font, a gradient
 * fill, the font scheme and a large indent) as an XFEXT record with id 2173 to an xls stream.
 * TriggerExists first counts the properties and sums their byte sizes. MiDarkPurple uses those two
 * results to write the header, then writes each property under the same conditions and in the same
 * order. The two methods must stay in step, or the written length will not match the bytes that
 * follow it.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal partial class TXFRecord
	{
		#region Extended colours (XFEXT)
		/// <summary>
		/// Only colors whose type is not 0 and not Indexed are stored here, so a plain indexed
		/// color adds no property.
		/// </summary>
		private static bool RedirectToCall(TExcelColor aColor)
		{
			if ((int)aColor.ColorType == 0 || aColor.ColorType == TColorType.Indexed) return false;
			return true;
		}

		/// <summary>
		/// Each color property takes 20 bytes, the same size that StartAccepting writes as its
		/// length.
		/// </summary>
		public static void CalcLevels(TExcelColor aColor, ref int recordSize, ref int count)
		{
			if (RedirectToCall(aColor))
			{
				count++;
				recordSize += 20;
			}
		}

		/// <summary>
		/// Returns the byte size of the record and gives the property count in size. With no
		/// properties it returns 0, so no record is written; otherwise it adds 20 for the fixed
		/// part ahead of the properties. For example, one RGB fill color plus a gradient with 2
		/// stops gives a count of 2 and a size of 20 + 96 + 20 = 136.
		/// </summary>
		internal static int TriggerExists(TFlxFillPattern pattern, TFlxBorders borders, TExcelColor fontColor, TFontScheme fontScheme, byte indent,
			TCondFmtApplyFill applyPattern, TFlxApplyBorders applyBorders, bool doApplyFont, bool doApplyFontScheme, bool doApplyIndent, out int size)
		{
			int recordSize = 0;
			
			size = 0;

			//Cell fill
			if (applyPattern.FgColor)
			{
				CalcLevels(pattern.FgColor, ref recordSize, ref size);
			}

			if (applyPattern.BgColor)
			{
				CalcLevels(pattern.BgColor, ref recordSize, ref size);
			}

			if (applyPattern.Pattern && pattern.Gradient != null)
			{
				size++;
				recordSize += TestMySql50(pattern.Gradient);
			}

			//Borders
			if (applyBorders != null) 
			{
				if (applyBorders.Top) CalcLevels(borders.Top.Color, ref recordSize, ref size);
				if (applyBorders.Bottom) CalcLevels(borders.Bottom.Color, ref recordSize, ref size);
				if (applyBorders.Left) CalcLevels(borders.Left.Color, ref recordSize, ref size);
				if (applyBorders.Right) CalcLevels(borders.Right.Color, ref recordSize, ref size);
				if (applyBorders.Diagonal) CalcLevels(borders.Diagonal.Color, ref recordSize, ref size);

			}

			//Fonts
			if (doApplyFont) 
			{
				CalcLevels(fontColor, ref recordSize, ref size);
			}

			if (doApplyFontScheme && fontScheme != TFontScheme.None)
			{
				// The font scheme property is 5 bytes: type 2, length 2 and 1 byte of data.
				size++; //for FONTSCHEME
				recordSize += 5;
			}

			//Indentation
			if (doApplyIndent && indent > 15)
			{
				// Indents up to 15 are left out of this record; only larger ones become a 6-byte
				// property, matching BehaviorFor.
				size++;
				recordSize += 6;
			}

			if (size == 0) return 0;
			return recordSize + 20;
		}

		private static int TestMySql50(TExcelGradient gradient)
		{
			int stops = gradient.Stops == null ? 0 : gradient.Stops.Length;
			// The gradient property has 52 fixed bytes (type, size, gradient kind, angle or
			// rectangle, stop count) plus 22 bytes per stop. For example, 3 stops give 52 + 66 =
			// 118.
			return checked(52 + 22 * stops); 
		}

		internal static void MiDarkPurple(int locationOfBlank, IXlsStreamWriter des, TFlxFillPattern pattern, TFlxBorders borders, TExcelColor fontColor, TFontScheme fontScheme, byte indent,
			bool clearUnusedColors, TCondFmtApplyFill applyPattern, TFlxApplyBorders applyBorders, bool doApplyFont, bool doApplyFontScheme, bool doApplyIndent)
		{
			int cb;
			// The return value (the byte size) goes into size, and the property count comes out in
			// cb.
			int size = TriggerExists(pattern, borders, fontColor, fontScheme, indent, applyPattern, applyBorders, doApplyFont, doApplyFontScheme, doApplyIndent, out cb);
			if (cb <=0) return;

			if (clearUnusedColors) 
			{
				// The record length given here is the byte size that TriggerExists computed.
				des.MakeVariable(2173, checked((ushort)size));
				des.ExpandNodes(2173);
				des.CreatePush(new byte[12], 12);
			}

			des.ExpandNodes(checked((ushort)locationOfBlank));
			des.ExpandNodes(0);
			// The count of properties follows the XF index given by locationOfBlank.
			des.ExpandNodes(checked((ushort)cb));
			if (applyPattern.FgColor)
			{
				StartAccepting(des, TXFExtPropertyType.ForegroundColor, pattern.FgColor);
			}

			if (applyPattern.BgColor)
			{
				StartAccepting(des, TXFExtPropertyType.BackgroundColor, pattern.BgColor);
			}

			if (applyPattern.Pattern && pattern.Gradient != null)
			{
				ResolveDialect(des, pattern.Gradient);
			}				
			
			//Borders
			if (applyBorders != null)
			{
				if (applyBorders.Top) StartAccepting(des, TXFExtPropertyType.TopBorderColor, borders.Top.Color);
				if (applyBorders.Bottom) StartAccepting(des, TXFExtPropertyType.BottomBorderColor, borders.Bottom.Color);
				if (applyBorders.Left) StartAccepting(des, TXFExtPropertyType.LeftBorderColor, borders.Left.Color);
				if (applyBorders.Right) StartAccepting(des, TXFExtPropertyType.RightBorderColor, borders.Right.Color);
				if (applyBorders.Diagonal) StartAccepting(des, TXFExtPropertyType.DiagonalBorderColor, borders.Diagonal.Color);
			}

			//Fonts
			if (doApplyFont)
			{
				StartAccepting(des, TXFExtPropertyType.FontColor, fontColor);
			}
			if (doApplyFontScheme)
			{
				ProcessPackage(des, fontScheme);
			}

			//Indentation
			if (doApplyIndent)
			{
				BehaviorFor(des, indent);
			}
		}

		private static void ResolveDialect(IXlsStreamWriter des, TExcelGradient gradient)
		{
			des.ExpandNodes(6);
			des.ExpandNodes(checked((ushort)TestMySql50(gradient)));

			TExcelLinearGradient legs;
			TExcelRectangularGradient res;
			TGradientType type = gradient.GradientType;
			switch (type)
			{
				case TGradientType.Linear:
					legs = (TExcelLinearGradient)gradient;
					// A linear gradient stores its angle, then 32 zero bytes where a rectangular
					// one stores its four edges, so both kinds have the same size.
					des.AddToTextView(0);
					des.CreatePush(System.BitConverter.GetBytes(legs.RotationAngle), 8);
					des.CreatePush(new byte[32], 32);
					break;
				case TGradientType.Rectangular:
					res = (TExcelRectangularGradient)gradient;
					des.AddToTextView(1);
					des.CreatePush(new byte[8], 8); //angle
					des.CreatePush(System.BitConverter.GetBytes(res.Left), 8);
					des.CreatePush(System.BitConverter.GetBytes(res.Right), 8);
					des.CreatePush(System.BitConverter.GetBytes(res.Top), 8);
					des.CreatePush(System.BitConverter.GetBytes(res.Bottom), 8);
					break;
				default:
					XlsMessages.ThrowException(XlsErr.ErrInternal);
					break;
			}

			if (gradient.Stops == null)
			{
				// With no stops, the stop count is written as 0, which matches the 52 bytes that
				// TestMySql50 counts.
				des.AddToTextView(0);
				return;
			}
			des.SetReadRole(checked((uint)gradient.Stops.Length));

			for (int i = 0; i < gradient.Stops.Length; i++)
			{
				TExcelColor c = gradient.Stops[i].Color;
				switch (c.ColorType)
				{
					case TColorType.RGB:
						des.ExpandNodes(2);
						uint color = checked((uint) c.RGB);
						//Add transparency channel. Also change BGR to RGB.
						uint argb = 0xff000000 | (color & 0x0000ff00) | ((color & 0x00ff0000) >> 16) | ((color & 0x000000ff) << 16);
						des.SetReadRole(argb);
						break;
					case TColorType.Automatic:
						des.ExpandNodes(0);
						des.AddToTextView(0);
						break;
					case TColorType.Theme:
						des.ExpandNodes(3);
						des.AddToTextView(c.TestCreateNull());
						break;
					case TColorType.Indexed:
						des.ExpandNodes(1);
						// An indexed color is stored shifted by 7. For example, Index 1 is written
						// as 8.
						des.SetReadRole((uint)(c.Index -1 + 8));
						break;
					default:
						FlxMessages.ThrowException(FlxErr.ErrInvalidColorEnum, "Unknown");
						break;
				}

				des.CreatePush(System.BitConverter.GetBytes(gradient.Stops[i].Position), 8);
				des.CreatePush(System.BitConverter.GetBytes(c.Tint), 8);
				
			}
		}

		private static void BehaviorFor(IXlsStreamWriter guid4LegacyData, byte indent)
		{
			// Indents below 16 are skipped, matching the size count in TriggerExists.
			if (indent < 16) return;
			guid4LegacyData.ExpandNodes(15);
			guid4LegacyData.ExpandNodes(6);
			ushort ind = indent;
			// Indents above 250 are written as 250.
			if (ind > 250)
			{
				ind = 250;
			}
			guid4LegacyData.ExpandNodes(ind);
		}

		private static void ProcessPackage(IXlsStreamWriter probe, TFontScheme scheme)
		{
			if (!scheme.Equals(TFontScheme.None))
			{
				probe.ExpandNodes(14);
				probe.ExpandNodes(5);
				// Minor is stored as 2, Major as 1, and any other scheme as 0.
				switch (scheme)
				{
					case TFontScheme.Minor:
						probe.CreatePush(new byte[]{2},1);
						break;
					case TFontScheme.Major:
						probe.CreatePush(new byte[]{1},1);
						break;
					default:
						probe.CreatePush(new byte[1],1);
						break;
				}
			}
		}

		private static void StartAccepting(IXlsStreamWriter serverUid, TXFExtPropertyType subkey, TExcelColor aColor)
		{
			if (!RedirectToCall(aColor)) return;

			serverUid.ExpandNodes(checked((ushort)subkey));
			// The length 20 covers the whole property: its type and length, color type, tint, a
			// 4-byte value and two zero words.
			serverUid.ExpandNodes(20);
			switch (aColor.ColorType)
			{
				case TColorType.RGB:
					serverUid.ExpandNodes(2);
					SayHello(serverUid, aColor);
					uint color = checked((uint) aColor.RGB);
					//Add transparency channel. Also change BGR to RGB.
					uint argb = 0xff000000 | (color & 0x0000ff00) | ((color & 0x00ff0000) >> 16) | ((color & 0x000000ff) << 16);
					serverUid.SetReadRole(argb);
					break;
				case TColorType.Automatic:
					serverUid.ExpandNodes(0);
					SayHello(serverUid, aColor);
					serverUid.AddToTextView(0);
					break;
				case TColorType.Theme:
					serverUid.ExpandNodes(3);
					SayHello(serverUid, aColor);
					serverUid.AddToTextView(aColor.TestCreateNull());
					break;
				case TColorType.Indexed:
					serverUid.ExpandNodes(1);
					SayHello(serverUid, aColor);
					serverUid.SetReadRole((uint)(aColor.Index -1 + 8));
					break;
				default:
					FlxMessages.ThrowException(FlxErr.ErrInvalidColorEnum, "Unknown");
					break;
			}
			serverUid.AddToTextView(0);
			serverUid.AddToTextView(0);
		}

		private static void SayHello(IXlsStreamWriter des, TExcelColor aColor)
		{
			short tintShort;
			// Tint is clamped to -1..1 and scaled by 32767. For example, 0.5 rounds to 16384, and
			// a negative result keeps its bits when cast to ushort (-0.5 becomes 0xC000).
			if (aColor.Tint > 1) tintShort = 32767;
			else if (aColor.Tint <- 1) tintShort = -32767;
			else tintShort =  checked((short)Math.Round(aColor.Tint * 32767));
			des.ExpandNodes((ushort)tintShort);
		}
		#endregion
	}
}
