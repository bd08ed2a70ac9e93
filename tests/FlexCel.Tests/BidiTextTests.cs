using System;
using System.Reflection;
using Xunit;

namespace FlexCel.Tests
{
	/// <summary>
	/// Right-to-left text as the renderer lays it out: the bidi algorithm (TrackedSegment) gives the visual
	/// order of a line, and the Arabic shaper (TArabicShaper) picks the joined form of each letter.
	/// The classes are internal, so they are created by name.
	/// </summary>
	public class BidiTextTests
	{
		private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
		private static readonly Assembly FlexCelAssembly = typeof(FlexCel.Core.ExcelFile).Assembly;

		/// <summary>
		/// The text as shown, left to right, for a paragraph level (-1 takes it from the text).
		/// </summary>
		private static string Visual(string text, sbyte paragraphLevel)
		{
			Type bidi = FlexCelAssembly.GetType("FlexCel.Core.TrackedSegment", true);
			object b = Activator.CreateInstance(bidi, Any, null, new object[] { text, paragraphLevel }, null);
			int[] order = (int[])bidi.GetMethod("NestedGenerics", Any).Invoke(b, new object[] { new int[] { text.Length } });
			char[] result = new char[order.Length];
			for (int i = 0; i < order.Length; i++) result[i] = text[order[i]];
			return new string(result);
		}

		private static string Shape(string text, int options)
		{
			Type shaper = FlexCelAssembly.GetType("FlexCel.Render.TArabicShaper", true);
			object s = Activator.CreateInstance(shaper, Any, null, new object[] { options }, null);
			return (string)shaper.GetMethod("Shape", Any).Invoke(s, new object[] { text });
		}

		[Fact]
		public void RightToLeftRunsAreReversedInsideLeftToRightText()
		{
			// Hebrew letters in English text: only the Hebrew run turns around; numbers between two
			// Hebrew runs keep their digit order.
			Assert.Equal("abc \u05d2\u05d1\u05d0 def", Visual("abc \u05d0\u05d1\u05d2 def", -1));
			Assert.Equal("car is \u05d4\u05d3 123 \u05d2\u05d1\u05d0.", Visual("car is \u05d0\u05d1\u05d2 123 \u05d3\u05d4.", 0));
		}

		[Fact]
		public void ParagraphLevelComesFromTheFirstStrongCharacter()
		{
			// A Hebrew first letter makes the paragraph right to left: the bracketed number goes
			// with its neighbours and the whole line turns around.
			Assert.Equal("\u05d2 )12( \u05d1\u05d0", Visual("\u05d0\u05d1 (12) \u05d2", -1));
			// Latin text in a right-to-left paragraph stays in its order.
			Assert.Equal("abc", Visual("abc", 1));
		}

		[Fact]
		public void IsolatedRightToLeftTextDoesNotMoveItsNeighbours()
		{
			// RLI..PDI: the isolate is one neutral unit of the outer left-to-right text, so the
			// numbers after it stay after it.
			string text = "a\u2067\u05d0\u05d1\u2069 12";
			string visual = Visual(text, 0);
			Assert.Equal("a\u2067\u05d1\u05d0\u2069 12", visual);
		}

		[Fact]
		public void ArabicLettersTakeTheirJoinedForms()
		{
			// MEEM initial, REH final (it joins only to the right), HAH initial, BEH medial, ALEF final.
			Assert.Equal("\uFEE3\uFEAE\uFEA3\uFE92\uFE8E", Shape("\u0645\u0631\u062d\u0628\u0627", 8));
			// LAM + ALEF becomes one ligature; a letter alone takes its isolated form.
			Assert.Equal("\uFEFB \uFE8F", Shape("\u0644\u0627 \u0628", 8));
			// Marks between two letters do not break the join.
			Assert.Equal("\uFE91\u064E\uFE90", Shape("\u0628\u064E\u0628", 8));
		}

		[Fact]
		public void ShaperWithoutTheLetterOptionLeavesTextAlone()
		{
			Assert.Equal("\u0645\u0631", Shape("\u0645\u0631", 0));
			Assert.Equal("abc", Shape("abc", 8));
		}
	}
}
