using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// A rich text together with the reading order of the place it is shown in, and what the renderer needs to know
/// about its direction.
/// </summary>
public partial class TTextAndUnicodeInfo
{
	private readonly TRichString FText;
	private readonly TFlxReadingOrder FContextReadingOrder;
	private TFlxReadingOrder FComputedReadingOrder; //Context means not yet computed.

	/// <summary>
	/// Creates the information of a text.
	/// </summary>
	/// <param name="aText">The text.</param>
	/// <param name="aContextReadingOrder">Reading order of the cell or shape. Context means that the text decides it.</param>
	public TTextAndUnicodeInfo(TRichString aText, TFlxReadingOrder aContextReadingOrder)
	{
		FText = aText;
		FContextReadingOrder = aContextReadingOrder;
	}

	/// <summary>
	/// The text.
	/// </summary>
	public TRichString Text => FText;

	/// <summary>
	/// Reading order of the place the text is shown in.
	/// </summary>
	public TFlxReadingOrder ContextReadingOrder => FContextReadingOrder;

	/// <summary>
	/// Length of the text; 0 when there is none.
	/// </summary>
	public int Length => FText == null ? 0 : FText.Length;

	/// <summary>
	/// The reading order the text is shown with: the one of the context when it is given, else right to left when
	/// the first character with a strong direction is a right to left one.
	/// </summary>
	public TFlxReadingOrder ReadingOrder
	{
		get
		{
			if (FContextReadingOrder != TFlxReadingOrder.Context) return FContextReadingOrder;
			if (FComputedReadingOrder == TFlxReadingOrder.Context)
			{
				FComputedReadingOrder = FText != null && IsTextRightToLeft(FText.Value, false) ? TFlxReadingOrder.RightToLeft : TFlxReadingOrder.LeftToRight;
			}
			return FComputedReadingOrder;
		}
	}

	/// <summary>
	/// Same as <see cref="ReadingOrder"/>.
	/// </summary>
	public TFlxReadingOrder DefinedReadingOrder()
	{
		return ReadingOrder;
	}

	/// <summary>
	/// True when the first character of the text with a strong direction is right to left. Digits don't decide it.
	/// </summary>
	public bool TextStartsRightToLeft => FText != null && IsTextRightToLeft(FText.Value, true);

	/// <summary>
	/// True when the text is shown right to left.
	/// </summary>
	public bool IsRightToLeft => ReadingOrder == TFlxReadingOrder.RightToLeft;

	/// <summary>
	/// True when the first character of s with a strong direction is written right to left (Hebrew, Arabic, Syriac,
	/// Thaana and the other right to left scripts). With digitsAreNeutral false, a digit before any letter makes
	/// the text left to right.
	/// </summary>
	public static bool IsTextRightToLeft(string s, bool digitsAreNeutral)
	{
		if (s == null) return false;
		for (int i = 0; i < s.Length; i++)
		{
			char c = s[i];
			if (IsRightToLeftChar(c)) return true;
			if (Char.IsLetter(c)) return false;
			if (!digitsAreNeutral && Char.IsDigit(c)) return false;
		}
		return false;
	}

	private static bool IsRightToLeftChar(char c)
	{
		return (c >= '\u0590' && c <= '\u08FF') || (c >= '\uFB1D' && c <= '\uFDFF') || (c >= '\uFE70' && c <= '\uFEFF');
	}

	/// <summary>
	/// Part of the text, with the same context reading order.
	/// </summary>
	public TTextAndUnicodeInfo Substring(int start, int length)
	{
		return new TTextAndUnicodeInfo(FText.Substring(start, length), FContextReadingOrder);
	}

	/// <summary>
	/// The text without the white space at its end, with the same context reading order.
	/// </summary>
	public TTextAndUnicodeInfo RightTrim()
	{
		return new TTextAndUnicodeInfo(FText.RightTrim(), FContextReadingOrder);
	}

	/// <summary>
	/// Returns the text.
	/// </summary>
	public override string ToString()
	{
		return FText == null ? String.Empty : FText.ToString();
	}

	/// <summary>
	/// The text "Mg", left to right, used to measure the height of a line.
	/// </summary>
	public static readonly TTextAndUnicodeInfo Mg = new TTextAndUnicodeInfo(new TRichString("Mg"), TFlxReadingOrder.LeftToRight);

	/// <summary>
	/// The text "M", left to right, used to measure the width of a character.
	/// </summary>
	public static readonly TTextAndUnicodeInfo M = new TTextAndUnicodeInfo(new TRichString("M"), TFlxReadingOrder.LeftToRight);
}
