/*
 * These tests check TAdaptativeFormats, which keeps separator positions inside formatted text. The
 * separators move when text is inserted or removed before them, and Substring cuts out a range and
 * rebases the separator and wildcard positions to that range.
 */
using FlexCel.Core;
using Xunit;

namespace FlexCel.Tests
{
	public class TAdaptativeFormatsTests
	{
		[Fact]
		public void SeparatorsFollowInsertedAndRemovedText()
		{
			// "_)" in a number format leaves a space as wide as ")": "12 " with the space at 2.
			var f = new TAdaptativeFormats();
			f.AddSeparator("0_)", 2, 2);
			Assert.False(f.IsEmpty);
			Assert.Equal("12)", f.ApplySeparators("12 "));

			f.LowerCaseTest(0); // "-12 "
			Assert.Equal("-12)", f.ApplySeparators("-12 "));

			// After LoadMaps(0, 2) the separator sits at 1, so the two leading characters no
			// longer count before it.
			f.LoadMaps(0, 2); // "2 "
			Assert.Equal("2)", f.ApplySeparators("2 "));

			// With the only separator removed, the list is empty.
			f.LoadMaps(1, 1); // the space itself is removed
			Assert.True(f.IsEmpty);
		}

		[Fact]
		public void SubstringKeepsOnlyThePartsInside()
		{
			var f = new TAdaptativeFormats();
			f.AddSeparator("?", 1);
			f.AddSeparator("?", 5);
			f.WildcardPos = 3;

			// Positions 2 to 5 are kept. The separator at 1 is dropped, 5 becomes 3 and the
			// wildcard 3 becomes 1.
			var part = TAdaptativeFormats.Substring(f, 2, 4);
			Assert.Single(part.Separators);
			Assert.Equal(3, part.Separators[0].Pos);
			Assert.Equal(1, part.WildcardPos);
			Assert.Null(TAdaptativeFormats.Substring(null, 0, 1));
		}
	}
}
