/*
 * Reads and writes a color from named values. UnpackPointer takes the first of auto, theme, rgb
 * and indexed that is present, and Contact writes the form that matches the color's type.
 */
using FlexCel.Core;
using System;

namespace FlexCel.XlsAdapter
{
	internal static class _COR_VERSION
	{
		internal static TExcelColor UnpackPointer(PortableServer InlineResults, TAutomaticColor DataTypeId)
		{
			double num = InlineResults.DeepEquals("tint", 0);
			if (InlineResults.ExecuteGit("auto", false))
			{
				return TExcelColor.FromAutomatic(DataTypeId);
			}
			int num1 = InlineResults.InferInPhases("theme", -1);
			// Theme numbers not defined in TPrimaryThemeColor fall through to the rgb check.
			if (num1 >= 0 && Enum.IsDefined(typeof(TPrimaryThemeColor), num1))
			{
				return TExcelColor.FromTheme((TThemeColor)num1, num);
			}
			long num2 = InlineResults.ValidateHour("rgb", -1);
			if (num2 >= 0)
			{
				return TExcelColor.FromArgb(unchecked((int)num2), num);
			}
			int num3 = InlineResults.InferInPhases("indexed", -1);
			if (num3 >= 0)
			{
				// Stored indexes are offset by 7: indexed 10 becomes FromIndex(3), and Contact
				// writes 3 + 7 back.
				return TExcelColor.FromIndex(num3 - 7);
			}
			return TExcelColor.FromAutomatic(DataTypeId);
		}

		internal static void Contact(IFlexCelPalette WriteState, MasterWithList StartOver, TExcelColor MessageVersion, bool HasConstraints)
		{
			// Tint is written only when nonzero, matching the 0 default used when reading.
			if (MessageVersion.Tint != 0)
			{
				StartOver.AttachEvents("tint", MessageVersion.Tint);
			}
			TColorType colorType = MessageVersion.ColorType;
			switch (colorType)
			{
				case TColorType.RGB:
				{
					StartOver.PushObject("rgb", MessageVersion.RGB, true);
					break;
				}
				case TColorType.Theme:
				{
					StartOver.ReadLeb128("theme", MessageVersion.FlushTest());
					break;
				}
				case TColorType.Indexed:
				{
					// With HasConstraints, an indexed color is written as its rgb resolved through
					// the palette instead of as an index.
					if (HasConstraints)
					{
						StartOver.PushObject("rgb", unchecked((uint)MessageVersion.ToColor(WriteState, Colors.Black).ToArgb()), true);
					}
					else
					{
						StartOver.ReadLeb128("indexed", MessageVersion.CorValue + 7);
					}
					break;
				}
				default:
				{
					StartOver.AddExtension("auto", true, false);
					break;
				}
			}
		}
	}
}
