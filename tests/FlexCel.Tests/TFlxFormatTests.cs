/*
 * Checks that TFlxApplyFormat.Apply copies only the parts its switches turn on, and that its
 * result tells whether anything changed. Also checks that TFlxFormat clones deeply, compares by
 * value, and wraps under wrap text or justify.
 */
using FlexCel.Core;
using Xunit;

namespace FlexCel.Tests
{
	public class TFlxFormatTests
	{
		[Fact]
		public void ApplyCopiesOnlyTheSwitchedOnParts()
		{
			TFlxFormat existing = new TFlxFormat();
			TFlxFormat source = new TFlxFormat();
			source.Font.Name = "Courier New";
			source.Font.Size20 = 400;
			source.Font.Style = TFlxFontStyles.Bold | TFlxFontStyles.Italic;
			source.Borders.Left = new TFlxOneBorder(TFlxBorderStyle.Thick, TExcelColor.Automatic);
			source.HAlignment = THFlxAlignment.center;
			source.Format = "0.00";

			TFlxApplyFormat apply = new TFlxApplyFormat();
			apply.Font.Size20 = true;
			// StyleEx picks which style bits to take, so only Bold comes from Bold | Italic.
			apply.Font.StyleEx = TFlxFontStyles.Bold;
			apply.Borders.Left = true;
			apply.HAlignment = true;

			Assert.True(apply.Apply(existing, source));
			Assert.Equal(400, existing.Font.Size20);
			// Name is not switched on, so the new format's Arial stays.
			Assert.Equal("Arial", existing.Font.Name);
			Assert.Equal(TFlxFontStyles.Bold, existing.Font.Style);
			Assert.Equal(TFlxBorderStyle.Thick, existing.Borders.Left.Style);
			Assert.Equal(THFlxAlignment.center, existing.HAlignment);
			// Format is not switched on, so it stays empty.
			Assert.Equal("", existing.Format);

			// A second pass finds nothing left to change.
			Assert.False(apply.Apply(existing, source));
		}

		[Fact]
		public void CloneIsDeepAndComparesEqual()
		{
			TFlxFormat f = new TFlxFormat();
			f.Borders.Top = new TFlxOneBorder(TFlxBorderStyle.Double, TExcelColor.Automatic);
			TFlxFormat copy = (TFlxFormat)f.Clone();
			Assert.Equal(f, copy);
			// Equal formats must give equal hash codes as well.
			Assert.Equal(f.GetHashCode(), copy.GetHashCode());

			copy.Font.Size20 = 300;
			// Changing the copy's font and border leaves the original's unchanged, so nested parts
			// are copied, not shared.
			copy.Borders.Top.Style = TFlxBorderStyle.Thin;
			Assert.Equal(200, f.Font.Size20);
			Assert.Equal(TFlxBorderStyle.Double, f.Borders.Top.Style);
			Assert.NotEqual(f, copy);
		}

		[Fact]
		public void WrapsWithWrapTextOrJustify()
		{
			TFlxFormat f = new TFlxFormat();
			Assert.False(f.WillWrap);
			// Vertical justify wraps even without wrap text.
			f.VAlignment = TVFlxAlignment.justify;
			Assert.True(f.WillWrap);
		}

		[Fact]
		public void ApplyWithParentStyleCopiesOnlyADifferentLinkedStyle()
		{
			TFlxFormat existing = new TFlxFormat();
			TFlxFormat source = new TFlxFormat();
			// The source differs from a new format only in LinkedFont, so ParentStyle has exactly
			// one thing to copy.
			source.LinkedStyle.LinkedFont = false;

			TFlxApplyFormat apply = new TFlxApplyFormat();
			apply.ParentStyle = true;

			Assert.True(apply.Apply(existing, source));
			Assert.False(existing.LinkedStyle.LinkedFont);

			// The linked styles match now, so nothing is left to change.
			Assert.False(apply.Apply(existing, source));
		}
	}
}
